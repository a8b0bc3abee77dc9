// Stand-in for the WebAccess farm server, which cannot be had here. A small HTTP server that
// answers the requests of 006's WAClient (see the README) with answers computed from the farm in
// farm.json: Basic auth against its users, keyvalue filters, history cut to the asked range and
// thinned to max. Start: mono WebAccess.exe PORT [data file]; it listens on http://localhost:PORT/.
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace WebAccessStub
{
    public static class Program
    {
        static JObject farm;

        public static int Main(string[] args)
        {
            if (args.Length < 1 || !int.TryParse(args[0], out var port))
            {
                Console.Error.WriteLine("usage: mono WebAccess.exe PORT [data file]");
                return 2;
            }
            var file = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "farm.json");
            farm = JObject.Parse(File.ReadAllText(file));

            var listener = new HttpListener();
            listener.Prefixes.Add($"http://localhost:{port}/");
            listener.Start();
            Console.WriteLine($"WebAccess stand-in listening on http://localhost:{port}/ ({file})");
            while (true)
            {
                var ctx = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        static void Handle(HttpListenerContext ctx)
        {
            var res = ctx.Response;
            var status = 200;
            object answer = null;
            try
            {
                var path = ctx.Request.Url.AbsolutePath.Trim('/');
                var query = (ctx.Request.Url.Query.TrimStart('?')).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(p => p.Split(new[] { '=' }, 2))
                    .ToLookup(p => Uri.UnescapeDataString(p[0]).ToLowerInvariant(), p => p.Length > 1 ? Uri.UnescapeDataString(p[1]) : string.Empty);
                if (path.Length == 0)
                {
                    res.AddHeader("WWW-Authenticate", "WebAccess");
                }
                else if (!Authorized(ctx.Request.Headers["Authorization"]))
                {
                    status = 401;
                    res.AddHeader("WWW-Authenticate", "Basic realm=\"WebAccess\"");
                }
                else
                {
                    answer = Answer(path, query);
                    status = answer == null ? 404 : 200;
                }
            }
            catch (Exception ex)
            {
                status = 400;
                answer = ex.Message;
            }
            var body = Encoding.UTF8.GetBytes(ctx.Request.HttpMethod == "HEAD" ? string.Empty : answer?.ToString() ?? string.Empty);
            try
            {
                res.StatusCode = status;
                res.ContentType = answer is JToken ? "application/json; charset=utf-8" : "text/plain; charset=utf-8";
                res.ContentLength64 = body.Length;
                res.OutputStream.Write(body, 0, body.Length);
                res.Close();
            }
            catch (Exception ex) when (ex is HttpListenerException || ex is IOException || ex is ObjectDisposedException)
            {
                // the client went away
            }
        }

        static bool Authorized(string header)
        {
            if (header == null || !header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
                return false;
            string[] pair;
            try
            {
                pair = Encoding.ASCII.GetString(Convert.FromBase64String(header.Substring(6).Trim())).Split(new[] { ':' }, 2);
            }
            catch (FormatException)
            {
                return false;
            }
            return pair.Length == 2 && farm["users"].Any(u => (string)u["name"] == pair[0] && ((string)u["password"] ?? string.Empty) == pair[1]);
        }

        static object Answer(string path, ILookup<string, string> query)
        {
            const string historyPrefix = "wa/2/keyvalues/locations/";
            switch (path)
            {
                case "wa/info":
                    return new JObject(((JObject)farm["info"]).Properties());
                case "wa/1/info/name":
                    return (string)farm["info"]["name"];
                case "wa/2/applications":
                    return Items(farm["applications"].Select(a => new JObject(
                        new JProperty("id", a["id"]), new JProperty("name", a["name"]), new JProperty("type", a["type"]),
                        new JProperty("origin", farm["info"]["id"]), new JProperty("locations", a["locations"]))));
                case "wa/2/batches":
                    return Items(farm["batches"].Where(b => Match(query, "location", (string)b["location"])).Select(Batch));
                case "wa/2/locations":
                    return Items(farm["locations"].Select(Location));
                case "wa/2/keyinfos/locations":
                    return Items(farm["keyinfos"].Select((k, i) => new { k, i })
                        .Where(x => !HasValueAsked(query) || Keyvalues().Any(kv => (string)kv["keyinfo"] == KeyinfoId(x.k) && kv["actual"]["value"].Type != JTokenType.Null))
                        .Select(x => Keyinfo(x.k, x.i)));
                case "wa/2/keyvalues/locations":
                    return Items(Keyvalues().Where(kv =>
                        Match(query, "relatedto", (string)kv["relatedto"])
                        && Match(query, "category", ((string)kv["keyinfo"]).Split('/')[0])
                        && Match(query, "name", ((string)kv["keyinfo"]).Split('/')[1])
                        && (!HasValueAsked(query) || kv["actual"]["value"].Type != JTokenType.Null)));
            }
            if (path.StartsWith(historyPrefix) && path.EndsWith("/history"))
            {
                var id = path.Substring(historyPrefix.Length, path.Length - historyPrefix.Length - "/history".Length);
                var source = farm["keyvalues"].FirstOrDefault(kv => KeyvalueId(kv) == id && kv["history"] != null);
                return source == null ? null : History(source, query);
            }
            return null;
        }

        static JObject Items(IEnumerable<JObject> items)
        {
            var list = items.ToList();
            return new JObject(new JProperty("items", new JArray(list)), new JProperty("count", list.Count),
                new JProperty("total", list.Count), new JProperty("page", 1), new JProperty("pagecount", 1));
        }

        static bool Match(ILookup<string, string> query, string key, string value) => !query[key].Any() || query[key].Contains(value);

        static bool HasValueAsked(ILookup<string, string> query) => query["hasvalue"].Any(v => v.Equals("true", StringComparison.OrdinalIgnoreCase));

        static string Time(DateTimeOffset t) => t.ToLocalTime().ToString("yyyy-MM-dd'T'HH:mm:sszzz", CultureInfo.InvariantCulture);

        static DateTimeOffset DaysAgo(JToken days) => new DateTimeOffset(DateTime.Today).AddDays(-(double)days);

        static JObject Batch(JToken b)
        {
            var now = DateTimeOffset.Now;
            var arrival = DaysAgo(b["arrivalDaysAgo"]);
            var start = DaysAgo(b["startDaysAgo"]);
            var end = b["endDaysAgo"] == null ? (DateTimeOffset?)null : DaysAgo(b["endDaysAgo"]);
            var state = end != null ? "BatchFinished" : arrival <= now ? "BatchAnimalsArrived" : start <= now ? "BatchStarted" : "BatchPlanned";
            var dayno = state == "BatchFinished" ? (end.Value - arrival).Days : state == "BatchAnimalsArrived" ? (DaysAgo(0) - arrival).Days : 0;
            return new JObject(new JProperty("id", b["id"]), new JProperty("name", b["name"]), new JProperty("location", b["location"]),
                new JProperty("generationtime", Time(start)), new JProperty("starttime", Time(start)),
                new JProperty("endtime", end == null ? null : Time(end.Value)), new JProperty("animalarrival", Time(arrival)),
                new JProperty("state", state), new JProperty("dayno", dayno));
        }

        static JObject Location(JToken l) => new JObject(
            new JProperty("id", l["id"]), new JProperty("name", l["name"]), new JProperty("type", l["type"]), new JProperty("parent", l["parent"]),
            new JProperty("children", new JArray(farm["locations"].Where(c => (string)c["parent"] == (string)l["id"]).Select(c => c["id"]))),
            new JProperty("origin", farm["info"]["id"]), new JProperty("maxanimalscount", l["maxanimalscount"]),
            new JProperty("production", l["production"] ?? new JArray()));

        static JValue Number(double value, int precision) => precision == 0 ? new JValue((long)value) : new JValue(value);

        static string KeyinfoId(JToken k) => $"{k["category"]}/{k["name"]}";

        static JObject Keyinfo(JToken k, int order) => new JObject(
            new JProperty("id", KeyinfoId(k)), new JProperty("category", k["category"]), new JProperty("group", k["group"]), new JProperty("name", k["name"]),
            new JProperty("display", new JObject(new JProperty("category", k["category"]), new JProperty("group", k["group"]),
                new JProperty("name", k["display"]), new JProperty("description", k["description"]))),
            new JProperty("keyicon", null), new JProperty("groupicon", null), new JProperty("categoryicon", null),
            new JProperty("valuetype", k["valuetype"]), new JProperty("keyvaluetype", k["keyvaluetype"]), new JProperty("isreadonly", true),
            new JProperty("advanced", false), new JProperty("steppoint", null), new JProperty("defaultvalue", null), new JProperty("required", false),
            new JProperty("multiline", false), new JProperty("order", order), new JProperty("parent", null), new JProperty("line", k["line"]));

        static string KeyvalueId(JToken kv) => $"{kv["relatedto"]}.{((string)kv["keyinfo"]).Replace('/', '.')}";

        static JToken KeyinfoOf(JToken kv) => farm["keyinfos"].First(k => KeyinfoId(k) == (string)kv["keyinfo"]);

        /// <summary>The samples of a keyvalue's history rule up to now, oldest first.</summary>
        static List<Tuple<DateTimeOffset, double>> Samples(JToken kv)
        {
            var rule = kv["history"];
            var precision = (int)KeyinfoOf(kv)["precision"];
            var step = TimeSpan.FromMinutes((double)rule["stepMinutes"]);
            var now = DateTimeOffset.UtcNow;
            var last = new DateTimeOffset(now.Ticks - now.Ticks % step.Ticks, TimeSpan.Zero);
            var count = (int)(TimeSpan.FromDays((double)rule["days"]).Ticks / step.Ticks);
            var first = last - TimeSpan.FromTicks(step.Ticks * (count - 1));
            return Enumerable.Range(0, count).Select(i => first + TimeSpan.FromTicks(step.Ticks * i)).Select(t => Tuple.Create(t, Math.Round(
                (double)rule["base"] + (double)rule["perDay"] * (t - first).TotalDays + (double)rule["amplitude"] * Math.Sin(2 * Math.PI * t.TimeOfDay.TotalHours / 24),
                precision))).ToList();
        }

        static IEnumerable<JObject> Keyvalues() => farm["keyvalues"].Select(kv =>
        {
            var ki = KeyinfoOf(kv);
            var location = farm["locations"].First(l => (string)l["id"] == (string)kv["relatedto"]);
            var latest = kv["history"] == null ? null : Samples(kv).Last();
            var value = latest == null ? kv["value"] : Number(latest.Item2, (int)ki["precision"]);
            var display = value.Type == JTokenType.Null ? "-" : $"{((double)value).ToString("F" + (int)ki["precision"], CultureInfo.InvariantCulture)} {ki["unit"]}";
            return new JObject(
                new JProperty("id", KeyvalueId(kv)), new JProperty("origin", farm["info"]["id"]), new JProperty("relatedto", kv["relatedto"]),
                new JProperty("keyinfo", kv["keyinfo"]),
                new JProperty("actual", new JObject(new JProperty("display", display), new JProperty("value", value), new JProperty("unit", ki["unit"]),
                    new JProperty("typedescriptor", ki["valuetype"]), new JProperty("precision", ki["precision"]), new JProperty("isreadonly", true))),
                new JProperty("min", kv["min"]), new JProperty("max", kv["max"]),
                new JProperty("timestamp", Time(latest?.Item1 ?? new DateTimeOffset(DateTime.Now.Date.AddHours(DateTime.Now.Hour)))),
                new JProperty("color", kv["color"]), new JProperty("icon", null), new JProperty("description", ki["description"]),
                new JProperty("history", kv["history"] == null ? null : $"wa/2/keyvalues/locations/{KeyvalueId(kv)}/history"),
                new JProperty("registrations", null),
                new JProperty("nodetype", new JObject(new JProperty("type", location["type"]), new JProperty("parent", location["parent"]))));
        });

        static JObject History(JToken kv, ILookup<string, string> query)
        {
            var ki = KeyinfoOf(kv);
            var start = query["start"].Any() ? DateTimeOffset.Parse(query["start"].First(), CultureInfo.InvariantCulture) : DateTimeOffset.MinValue;
            var end = query["end"].Any() ? DateTimeOffset.Parse(query["end"].First(), CultureInfo.InvariantCulture) : DateTimeOffset.MaxValue;
            var samples = Samples(kv).Where(s => s.Item1 >= start && s.Item1 <= end).ToList();
            var max = query["max"].Any() ? Math.Max(1, int.Parse(query["max"].First(), CultureInfo.InvariantCulture)) : samples.Count;
            if (samples.Count > max)
            {
                // evenly spread, the last sample always kept (max = 1 gives the latest)
                var n = samples.Count;
                samples = Enumerable.Range(0, max).Select(j => samples[max == 1 ? n - 1 : (int)Math.Round(j * (n - 1.0) / (max - 1))]).ToList();
            }
            var result = new JObject(
                new JProperty("id", KeyvalueId(kv)), new JProperty("origin", farm["info"]["id"]), new JProperty("keyinfo", kv["keyinfo"]),
                new JProperty("relatedto", kv["relatedto"]), new JProperty("unit", ki["unit"]), new JProperty("precision", ki["precision"]),
                new JProperty("timestamps", new JArray(samples.Select(s => Time(s.Item1)))),
                new JProperty("values", new JArray(samples.Select(s => Number(s.Item2, (int)ki["precision"])))));
            if (query["iscolor"].Any(v => v.Equals("true", StringComparison.OrdinalIgnoreCase)))
                result.Add("colors", new JArray(samples.Select(s => kv["color"])));
            return result;
        }
    }
}
