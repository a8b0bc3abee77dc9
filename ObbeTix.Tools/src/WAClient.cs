/*
 * Wraps an HttpClient to talk to a web API that answers in two dialects, version 1 and version 2,
 * and turns its JSON into WAO objects. A caller sets the base address and Basic credentials, then
 * calls QueryInfoAsync, which probes the server, records the farm name and settles WAVersion. Each
 * Get method snapshots WAVersion, builds a relative URI behind relativePathPrepend, and parses the
 * body with the branch for that version. Each method records the outcome in the Last* properties.
 * Transport failures are logged and turned into null or false, except in the history query, which
 * rethrows them.
 */
using ObbeTix.Tools.DTO;
using ObbeTix.Tools.QueryFilters;
using ObbeTix.Tools.WAObjects;
using ObbeTix.Tools2;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security;
using System.Text;
using System.Threading.Tasks;

namespace ObbeTix.Tools
{
    public class WAClient : IDisposable
    {
        /// <summary>
        /// Static, so every WAClient instance writes to the same logger.
        /// </summary>
        private static WALogger Log { get; } = new WALogger();

        /// <summary>
        /// Created in the constructor and set to null by Dispose, so no member can reach the server
        /// after disposal.
        /// </summary>
        private HttpClient client = null;

        /// <summary>
        /// The client is built with disposeHandler true, so disposing the client also disposes this
        /// handler. Redirects are followed, and gzip or deflate bodies are decompressed before any
        /// JSON parsing.
        /// </summary>
        private HttpClientHandler httpClientHandler = new HttpClientHandler()
        {
            AllowAutoRedirect = true,
            AutomaticDecompression = DecompressionMethods.Deflate | DecompressionMethods.GZip,
            ClientCertificateOptions = ClientCertificateOption.Automatic
        };

        private string relativePathPrepend = string.Empty;

        /// <summary>
        /// Starts at 2. QueryInfoAsync may lower it to 1, or let Helper.CheckApiVersion adjust it.
        /// The URL and the parser branch of the Get methods depend on it.
        /// </summary>
        public int WAVersion { get; set; } = 2;
        public string FarmName { get; private set; } = string.Empty;

        /// <summary>
        /// Each call overwrites it, on success or failure, with the reason phrase or the exception
        /// message. It describes only the most recent call.
        /// </summary>
        public string LastServerMessage { get; private set; } = null;
        /// <summary>
        /// Written on HTTP replies; some paths write it only on failure. A transport exception
        /// leaves the previous value in place.
        /// </summary>
        public HttpStatusCode LastStatusCode { get; private set; } = HttpStatusCode.OK;

        /// <summary>
        /// Written only from caught exceptions. No path sets it back to Success, so it reflects the
        /// last transport failure seen.
        /// </summary>
        public WebExceptionStatus LastExceptionCode { get; private set; } = WebExceptionStatus.Success;

        /// <summary>
        /// Reads and writes the live HttpClient timeout. It applies to every later request made
        /// through this instance.
        /// </summary>
        public TimeSpan Timeout
        {
            get => client.Timeout;
            set
            {
                // After disposal the client is null, so the setter returns quietly and does not
                // dereference it.
                if (disposedValue) return;
                // HttpClient rejects changes to Timeout once it has sent a request, even when the
                // value is the same. Skipping an unchanged value lets callers reassign it
                // harmlessly.
                if (client.Timeout != value)
                {
                    client.Timeout = value;
                }
            }
        }

        /// <summary>
        /// Builds the client on the shared handler, so every request carries the handler's
        /// redirect, decompression and certificate settings.
        /// </summary>
        public WAClient()
        {
            client = new HttpClient(handler: httpClientHandler, disposeHandler: true);
            // Adds a default User-Agent of "Mozilla/5.0" to every request sent by this client.
            client.DefaultRequestHeaders.UserAgent.Add(new ProductInfoHeaderValue("Mozilla", "5.0"));
        }

        /// <summary>
        /// Ends the instance for good. Requests still in flight end as canceled tasks, which the
        /// async methods catch as TaskCanceledException. After this call the client is null.
        /// </summary>
        public void Stop()
        {
            // Cancelling has to come before Dispose, because Dispose sets the client to null.
            client.CancelPendingRequests();
            Dispose();
        }

        /// <summary>
        /// Call this before the first request: HttpClient refuses a base address change once it has
        /// started sending. A blank string clears the base address but leaves relativePathPrepend
        /// as it was.
        /// </summary>
        public void SetBaseAddress(string uri)
        {
            if (disposedValue) return;
            if (string.IsNullOrWhiteSpace(uri))
            {
                client.BaseAddress = null;
            }
            else
            {
                // The helper's result must form an absolute URI, or the Uri constructor throws,
                // and this method does not catch that.
                uri = Helper.EnsureUriValid(uri);
                client.BaseAddress = new Uri(uri);
                if (client.BaseAddress.AbsolutePath.Length > 0)
                {
                    relativePathPrepend = client.BaseAddress.AbsolutePath;
                }
            }
        }

        /// <summary>
        /// Sets Basic authentication on the default headers, so every later request carries it
        /// until it is set again.
        /// </summary>
        public void SetAuth(string username, SecureString pwd)
        {
            if (disposedValue) return;
            var pwdmem = pwd.ToPlainString();
            // Builds "username:password" and Base64-encodes its ASCII bytes. For example, "a:b"
            // becomes "YTpi". Encoding.ASCII replaces non-ASCII characters with '?', so such
            // passwords are sent altered.
            var credentials = Convert.ToBase64String(Encoding.ASCII.GetBytes($"{username}:{pwdmem}"));

            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", credentials);
        }

        /// <summary>
        /// Blocks on the async version. An exception the async method does not catch comes out of
        /// Wait wrapped in an AggregateException.
        /// </summary>
        public bool TestConnection(bool general = true)
        {
            var task = TestConnectionAsync(general);
            task.Wait();
            return task.Result;
        }

        /// <summary>
        /// Sends a HEAD to "/", which resolves from the host root and ignores relativePathPrepend.
        /// Returns true on a 2xx reply; with general false the reply must also offer the WebAccess
        /// scheme. Any failure returns false and is recorded in the Last* properties.
        /// </summary>
        public async Task<bool> TestConnectionAsync(bool general = true)
        {
            // Dereferences BaseAddress, so SetBaseAddress must have been given a non-blank URI
            // first, or this throws before the try block.
            Log.Debug($"TestConnectionAsync {client.BaseAddress.ToString()}");
            try
            {
                var response = await client.SendAsync(new HttpRequestMessage(HttpMethod.Head, "/"));

                if (response.IsSuccessStatusCode)
                {
                    Log.Debug($"{client.BaseAddress.ToString()} replied");
                    // The check goes through AuthenticationHeaderValue equality, so it matches
                    // only an entry with scheme WebAccess and no parameter.
                    return general ? true : response.Headers.WwwAuthenticate.Contains(new AuthenticationHeaderValue("WebAccess"));
                }
                else
                {
                    // Only a failing status is stored. A successful probe leaves LastStatusCode
                    // unchanged.
                    LastStatusCode = response.StatusCode;
                    Log.Warn($"Error querying {client.BaseAddress.ToString()}, status: [{LastStatusCode}]");
                }
            }
            catch (WebException ex)
            {
                LastExceptionCode = ex.Status;
                LastServerMessage = ex.Message;
                Log.Warn($"Error query: [{ex.HResult}] {ex.Message}");
            }
            catch (HttpRequestException ex)
            {
                // HttpRequestException carries the transport cause as an inner exception. Its
                // WebException status is used when present, and ConnectFailure otherwise.
                LastExceptionCode = (ex.InnerException as WebException)?.Status ?? WebExceptionStatus.ConnectFailure;
                LastServerMessage = ex.Message;
                Log.Warn($"Error query: [{ex.HResult}] {ex.Message}");
            }
            catch (TaskCanceledException ex)
            {
                // Raised when the Timeout expires or Stop cancels pending requests. No status code
                // is recorded in that case.
                LastServerMessage = ex.Message;
                Log.Warn($"Query timeout: [{ex.HResult}] {ex.Message} ... task status: {ex.Task?.Status}");
            }
            return false;
        }

        /// <summary>
        /// Blocking form of QueryInfoAsync. Its bool result is discarded, so callers must read
        /// FarmName and WAVersion afterwards. Exceptions are logged and rethrown as they reach
        /// Wait, wrapped in an AggregateException.
        /// </summary>
        public void QueryInfo()
        {
            try
            {
                Log.Debug($"Querying wa name...");
                QueryInfoAsync().Wait();
            }
            catch (Exception ex)
            {
                Log.Debug($"Querying wa name..." + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Probes in two stages. The version 2 wa/info endpoint is tried first; if its HTTP call
        /// fails or returns non-2xx, wa/1/info/name is tried. Returns false only when both fail. A
        /// body that fails to deserialize throws out of this method instead of falling back.
        /// </summary>
        public async Task<bool> QueryInfoAsync()
        {
            // The log line shows the base address plus "wa/info", while the request itself goes to
            // relativePathPrepend plus "wa/info".
            Log.Debug($"Querying wa ... {client.BaseAddress.ToString()}wa/info");
            try
            {
                var response = await client.GetAsync($"{relativePathPrepend}wa/info");

                LastStatusCode = response.StatusCode;
                LastServerMessage = response.ReasonPhrase;

                if (response.IsSuccessStatusCode)
                {
                    var cresponse = await response.Content.ReadAsStringAsync();
                    Log.Debug($"Content:\n{cresponse}");
                    // The JSON is expected to carry name and apis, which set FarmName and the
                    // version check below.
                    var resp = JsonConvert.DeserializeObject<WA2InfoResponse>(cresponse);
                    Log.Debug($"Name: {resp.name}");
                    FarmName = resp.name;

                    // A property cannot be passed by ref, so the version goes through a local and
                    // is written back after the helper may have changed it.
                    var version = WAVersion;
                    Helper.CheckApiVersion(resp.apis, ref version);
                    WAVersion = version;
                    return true;
                }
                else
                {
                    Log.Warn($"Error query: {response.StatusCode.ToString()}");
                }
            }
            catch (WebException ex)
            {
                LastExceptionCode = ex.Status;
                Log.Warn($"Error query: [{ex.HResult}] {ex.Message}");
            }
            catch (HttpRequestException ex)
            {
                // HttpClient reports a server it cannot reach this way
                Log.Warn($"Error query: [{ex.HResult}] {ex.Message}");
            }
            catch (TaskCanceledException ex)
            {
                Log.Warn($"Query timeout: [{ex.HResult}] {ex.Message} ... task status: {ex.Task?.Status}");
            }

            // Reached only when the first probe returned non-2xx or threw one of the three caught
            // exceptions.
            Log.Debug("Querying wa 1 ...");
            try
            {
                // The version 1 endpoint returns the name as the raw body, not JSON.
                var response = await client.GetAsync($"{relativePathPrepend}wa/1/info/name");

                LastStatusCode = response.StatusCode;
                LastServerMessage = response.ReasonPhrase;

                if (response.IsSuccessStatusCode)
                {
                    var name = await response.Content.ReadAsStringAsync();
                    // A 2xx reply alone selects version 1. A blank body still counts as success,
                    // but FarmName keeps its earlier value.
                    WAVersion = 1;
                    if (!string.IsNullOrWhiteSpace(name))
                    {
                        FarmName = name;
                        Log.Debug($"Name (wa/1): {name}");
                    }
                    return true;
                }
                else
                {
                    Log.Error("Error query: cannot get wa/1 name");
                }
            }
            catch (WebException ex)
            {
                LastExceptionCode = ex.Status;
                Log.Error($"Error query: [{ex.HResult}] {ex.Message}");
            }
            catch (HttpRequestException ex)
            {
                Log.Error($"Error query: [{ex.HResult}] {ex.Message}");
            }
            catch (TaskCanceledException ex)
            {
                Log.Error($"Query timeout: [{ex.HResult}] {ex.Message} ... task status: {ex.Task?.Status}");
            }
            return false;
        }

        /// <summary>
        /// Returns the applications list, an empty list when the version 2 body has no values, or
        /// null on a non-2xx reply or a caught transport failure.
        /// </summary>
        public async Task<List<WAOApplication>> GetApplicationsAsync()
        {
            // Snapshot so the URL and the parser branch agree even if WAVersion changes while this
            // call awaits.
            var waVersion = WAVersion;
            // Example: prepend "/" and version 2 give "/wa/2/applications".
            Uri uri = new Uri($"{relativePathPrepend}wa/{waVersion}/applications", UriKind.Relative);

            Log.Debug($"Querying {uri}");
            try
            {
                var response = await client.GetAsync(uri);

                if (response.IsSuccessStatusCode)
                {
                    string cresponse = await response.Content.ReadAsStringAsync();
                    List<WAOApplication> t = new List<WAOApplication>();
                    if (waVersion > 1)
                    {
                        JToken resp = JToken.Parse(cresponse);
                        // An empty JSON object has no values, so this yields an empty list instead
                        // of reading items.
                        if (resp.HasValues)
                        {
                            // Select is lazy. The JSON is read when AddRange enumerates it, and a
                            // malformed item throws there, outside the caught exception types.
                            var x = resp["items"].Select(p =>
                                        new WAOApplication
                                        {
                                            Id = (string)p["id"],
                                            Name = (string)p["name"],
                                            Type = (string)p["type"],
                                            Origin = (string)p["origin"],
                                            Locations = p["locations"].Values<string>().Select(l => Helper.DirectParseWA2ToWA1Location(l, false)).ToArray(),
                                            LocationsForWAQuery = p["locations"].Values<string>().ToArray()
                                        });
                            t.AddRange(x);
                        }
                    }
                    else
                    {
                        // A version 1 body is a top-level array with PascalCase keys and no id or
                        // origin. Both location arrays are filled from the same raw values.
                        var x = JArray.Parse(cresponse).Select(p =>
                                    new WAOApplication
                                    {
                                        Name = (string)p["Name"],
                                        Type = (string)p["Type"],
                                        Locations = p["Locations"].Values<string>().ToArray(),
                                        LocationsForWAQuery = p["Locations"].Values<string>().ToArray()
                                    });
                        t.AddRange(x);
                    }
                    // Set only after parsing succeeds, so a parse exception leaves the values of
                    // the previous call.
                    LastStatusCode = response.StatusCode;
                    LastServerMessage = response.ReasonPhrase;
                    return t;
                }
                else
                {
                    LastStatusCode = response.StatusCode;
                    LastServerMessage = response.ReasonPhrase;
                    Log.Debug($"Error query: {response.StatusCode.ToString()}");
                }
            }
            catch (WebException ex)
            {
                LastExceptionCode = ex.Status;
                Log.Error($"Error query: [{ex.HResult}] {ex.Message}");
            }
            catch (HttpRequestException ex)
            {
                Log.Error($"Error query: [{ex.HResult}] {ex.Message}");
            }
            catch (TaskCanceledException ex)
            {
                Log.Error($"Query timeout: [{ex.HResult}] {ex.Message} ... task status: {ex.Task?.Status}");
            }
            // Null, as opposed to an empty list, is what tells the caller the query failed.
            return null;
        }

        /// <summary>
        /// Same result contract as GetApplicationsAsync: a list, an empty list, or null on failure.
        /// An optional location narrows the batches.
        /// </summary>
        public async Task<List<WAOBatch>> GetBatchesAsync(string location = null)
        {
            var waVersion = WAVersion;

            string locationquery = $"wa/{waVersion}/batches";
            if (!string.IsNullOrWhiteSpace(location))
            {
                // The location is inserted as given, without escaping. Example: "L1" gives
                // "wa/2/batches?location=L1".
                locationquery += $"?location={location}";
            }
            var uri = new Uri($"{relativePathPrepend}{locationquery}", UriKind.Relative);

            Log.Debug($"Querying {uri}");
            try
            {
                var response = await client.GetAsync(uri);

                if (response.IsSuccessStatusCode)
                {
                    var cresponse = await response.Content.ReadAsStringAsync();
                    var t = new List<WAOBatch>();
                    if (waVersion > 1)
                    {
                        // DateTimeOffset parsing keeps the offsets written in the JSON instead of
                        // converting dates to DateTime.
                        var resp = JsonConvert.DeserializeObject<JToken>(cresponse, new JsonSerializerSettings { DateParseHandling = DateParseHandling.DateTimeOffset });
                        if (resp.HasValues)
                        {
                            var x = resp["items"].Select(p =>
                                        new WAOBatch
                                        {
                                            Id = (string)p["id"],
                                            Name = (string)p["name"],
                                            Relatedto = Helper.DirectParseWA2ToWA1Location((string)p["location"], true),
                                            RelatedtoIdForWAQuery = (string)p["location"],
                                            GenTime = (string)p["generationtime"],
                                            StartTime = (string)p["starttime"],
                                            EndTime = (string)p["endtime"],
                                            AnimalArrival = (string)p["animalarrival"],
                                            State = (string)p["state"],
                                            DayNo = (int)p["dayno"]
                                        });
                            t.AddRange(x);
                        }
                    }
                    else
                    {
                        // The version 1 root is an array; Select walks its elements. Its key names
                        // differ from version 2: BatchId, Starttime and FinishTime map to Id,
                        // StartTime and EndTime.
                        var resp = JsonConvert.DeserializeObject<JToken>(cresponse, new JsonSerializerSettings { DateParseHandling = DateParseHandling.DateTimeOffset });
                        var x = resp.Select(p =>
                                    new WAOBatch
                                    {
                                        Id = (string)p["BatchId"],
                                        Name = (string)p["Name"],
                                        Relatedto = (string)p["Location"],
                                        RelatedtoIdForWAQuery = (string)p["Location"],
                                        GenTime = (string)p["GenerationTime"],
                                        StartTime = (string)p["Starttime"],
                                        EndTime = (string)p["FinishTime"],
                                        AnimalArrival = (string)p["AnimalArrival"],
                                        State = (string)p["State"],
                                        DayNo = (int)p["DayNo"]
                                    });
                        t.AddRange(x);
                    }
                    LastStatusCode = response.StatusCode;
                    LastServerMessage = response.ReasonPhrase;
                    return t;
                }
                else
                {
                    LastStatusCode = response.StatusCode;
                    LastServerMessage = response.ReasonPhrase;
                    Log.Debug($"Error query: {response.StatusCode.ToString()}");
                }
            }
            catch (WebException ex)
            {
                LastExceptionCode = ex.Status;
                Log.Error($"Error query: [{ex.HResult}] {ex.Message}");
            }
            catch (HttpRequestException ex)
            {
                Log.Error($"Error query: [{ex.HResult}] {ex.Message}");
            }
            catch (TaskCanceledException ex)
            {
                Log.Error($"Query timeout: [{ex.HResult}] {ex.Message} ... task status: {ex.Task?.Status}");
            }
            return null;
        }

        /// <summary>
        /// Returns a flat location list, or null on a non-2xx reply or a caught transport failure.
        /// Version 2 reads an items array; version 1 reads nested entries and flattens them through
        /// a helper.
        /// </summary>
        public async Task<List<WAOLocation>> GetLocationsAsync()
        {
            var waVersion = WAVersion;

            Uri uri = new Uri($"{relativePathPrepend}wa/{waVersion}/locations", UriKind.Relative);

            Log.Debug($"Querying {uri}");
            try
            {
                var response = await client.GetAsync(uri);

                if (response.IsSuccessStatusCode)
                {
                    var cresponse = await response.Content.ReadAsStringAsync();
                    var t = new List<WAOLocation>();
                    if (waVersion > 1)
                    {
                        // Each item keeps its raw id and parent for later queries, next to their
                        // version 1 forms.
                        foreach (var l in JsonConvert.DeserializeObject<WA2AllLocationsResponse>(cresponse).items)
                        {
                            t.Add(
                                new WAOLocation
                                {
                                    Id = Helper.DirectParseWA2ToWA1Location(l.id, false),
                                    IdForWAQuery = l.id,
                                    Name = l.name,
                                    Type = l.type,
                                    Parent = (l.parent == null || l.type.Equals("Farm")) ? l.parent : Helper.DirectParseWA2ToWA1Location(l.parent, false),
                                    ParentIdForWAQuery = l.parent,
                                    Children = l.children,
                                    Farm = l.origin
                                }
                            );
                        }
                    }
                    else
                    {
                        // Each top-level entry is handed, along with the result list, to
                        // Helper.RecursiveAddWA1Locations, which fills t.
                        foreach (var l in JsonConvert.DeserializeObject<WA1AllLocationsResponse>(cresponse))
                        {
                            Helper.RecursiveAddWA1Locations(t, l);
                        }
                    }
                    LastStatusCode = response.StatusCode;
                    LastServerMessage = response.ReasonPhrase;
                    return t;
                }
                else
                {
                    // The order here is immaterial: the status fields are set before the method
                    // returns null.
                    Log.Error($"Error query: {response.StatusCode.ToString()}");
                    LastStatusCode = response.StatusCode;
                    LastServerMessage = response.ReasonPhrase;
                }
            }
            catch (WebException ex)
            {
                LastExceptionCode = ex.Status;
                Log.Error($"Error query: [{ex.HResult}] {ex.Message}");
            }
            catch (HttpRequestException ex)
            {
                Log.Error($"Error query: [{ex.HResult}] {ex.Message}");
            }
            catch (TaskCanceledException ex)
            {
                Log.Error($"Query timeout: [{ex.HResult}] {ex.Message} ... task status: {ex.Task?.Status}");
            }
            return null;
        }

        /// <summary>
        /// Returns key infos, optionally filtered by whether they have a value, or null on failure.
        /// Version 2 asks for the keyinfos/locations resource; version 1 asks for keyinfos.
        /// </summary>
        public async Task<List<WAOKeyinfo>> GetKeyinfosAsync(bool? hasValue = null)
        {
            var waVersion = WAVersion;

            Uri uri = null;
            // bool formats as "True" or "False". Example: true, version 2 and prepend "/" give
            // "/wa/2/keyinfos/locations?hasvalue=True"; null adds no filter.
            var filter = hasValue.HasValue ? $"?hasvalue={hasValue.Value}" : string.Empty;
            if (waVersion > 1)
            {
                uri = new Uri($"{relativePathPrepend}wa/{waVersion}/keyinfos/locations{filter}", UriKind.Relative);
            }
            else
            {
                uri = new Uri($"{relativePathPrepend}wa/{waVersion}/keyinfos{filter}", UriKind.Relative);
            }

            Log.Debug($"Querying {uri}");
            try
            {
                var response = await client.GetAsync(uri);

                if (response.IsSuccessStatusCode)
                {
                    var cresponse = await response.Content.ReadAsStringAsync();
                    var t = new List<WAOKeyinfo>();
                    if (waVersion > 1)
                    {
                        foreach (var ki in JsonConvert.DeserializeObject<WA2KeyinfoResponse>(cresponse).items)
                        {
                            // The display and line sub-objects must be present, or reading them
                            // throws. Units and Precision are not filled on this path.
                            var k = new WAOKeyinfo
                            {
                                Id = ki.id,
                                Name = ki.name,
                                Category = ki.category,
                                DisplayName = ki.display.name,
                                DisplayCategory = ki.display.category,
                                DisplayGroup = ki.display.group,
                                Description = ki.display.description,
                                Type = ki.keyvaluetype,
                                Advanced = ki.advanced,
                                ValueType = ki.valuetype,
                                LineColor = ki.line.color,
                                LineDraw = ki.line.style,
                                LineType = ki.line.type
                            };
                            t.Add(k);
                        }
                    }
                    else
                    {
                        var x = JsonConvert.DeserializeObject<WA1AllKeyinfoResponse>(cresponse);
                        foreach (var ki in x)
                        {
                            var k = new WAOKeyinfo
                            {
                                Id = $"{ki.Category}/{ki.Name}",
                                Name = ki.Name,
                                Category = ki.Category,
                                DisplayName = ki.DisplayName,
                                DisplayCategory = ki.DisplayCategory,
                                DisplayGroup = ki.DisplayGroup,
                                Description = ki.Description,
                                Type = ki.ValueType,
                                Advanced = ki.Advanced.AsBool(),
                                Units = ki.Unit,
                                Precision = ki.Precision,
                                LineColor = ki.Line.Color,
                                LineDraw = ki.Line.Draw,
                                LineType = ki.Line.Type
                            };
                            t.Add(k);
                        }
                    }
                    LastStatusCode = response.StatusCode;
                    LastServerMessage = response.ReasonPhrase;
                    return t;
                }
                else
                {
                    LastStatusCode = response.StatusCode;
                    LastServerMessage = response.ReasonPhrase;
                    Log.Error($"Error query: {response.StatusCode.ToString()}");
                }
            }
            catch (WebException ex)
            {
                LastExceptionCode = ex.Status;
                Log.Error($"Error query: [{ex.HResult}] {ex.Message}");
            }
            catch (HttpRequestException ex)
            {
                Log.Error($"Error query: [{ex.HResult}] {ex.Message}");
            }
            catch (TaskCanceledException ex)
            {
                Log.Error($"Query timeout: [{ex.HResult}] {ex.Message} ... task status: {ex.Task?.Status}");
            }
            return null;
        }

        /// <summary>
        /// Returns key values, optionally filtered, or null on failure. Version 2 asks for
        /// keyvalues/locations; version 1 asks for keyvalues.
        /// </summary>
        public async Task<List<WAOKeyvalue>> GetKeyvaluesAsync(KeyvalueQueryFilter query = null)
        {
            var waVersion = WAVersion;

            string keyvaluequery = null;
            if (waVersion > 1)
            {
                keyvaluequery = $"wa/{waVersion}/keyvalues/locations";
            }
            else
            {
                keyvaluequery = $"wa/{waVersion}/keyvalues";
            }
            if (query != null)
            {
                // The filter's string form is appended directly, so it must supply its own query
                // separators.
                keyvaluequery += query.ToString();
            }
            var uri = new Uri($"{relativePathPrepend}{keyvaluequery}", UriKind.Relative);

            Log.Debug($"Querying {uri}");
            try
            {
                var response = await client.GetAsync(uri);

                if (response.IsSuccessStatusCode)
                {
                    var cresponse = await response.Content.ReadAsStringAsync();
                    var t = new List<WAOKeyvalue>();
                    if (waVersion > 1)
                    {
                        foreach (var kv in JsonConvert.DeserializeObject<WA2AllKeyvalueResponse>(cresponse).items)
                        {
                            WAOKeyvalue k = new WAOKeyvalue
                            {
                                Id = kv.id,
                                Origin = kv.origin,
                                Relatedto = Helper.DirectParseWA2ToWA1Location(kv.relatedto, true),
                                RelatedtoIdForWAQuery = kv.relatedto,
                                Keyinfo = kv.keyinfo,
                                Description = kv.description,
                                ActualDisplay = kv.actual.display,
                                ActualPrecision = kv.actual.precision,
                                ActualReadonly = kv.actual.isreadonly,
                                ActualTypeDescriptor = kv.actual.typedescriptor,
                                ActualUnit = kv.actual.unit,
                                ActualValue = kv.actual.value,
                                Color = kv.color,
                                History = kv.history,
                                Max = kv.max,
                                Min = kv.min,
                                Timestamp = kv.timestamp
                            };
                            // The keyinfo id is split into Category and Name only when it holds
                            // exactly one slash. "A/B" gives "A" and "B"; "A/B/C" leaves both
                            // unset.
                            var tt = k.Keyinfo.Split('/');
                            if (tt.Length == 2)
                            {
                                k.Category = tt[0];
                                k.Name = tt[1];
                            }
                            t.Add(k);
                        }
                    }
                    else
                    {
                        // Version 1 has no origin or id. Origin and both related-to fields all
                        // take the Location value, and Version is set to 1 only on this branch.
                        var r = JArray.Parse(cresponse).Select(p =>
                                    new WAOKeyvalue
                                    {
                                        Version = 1,
                                        Origin = (string)p["Location"],
                                        Relatedto = (string)p["Location"],
                                        RelatedtoIdForWAQuery = (string)p["Location"],
                                        Name = (string)p["Keyinfo"]["Name"],
                                        Category = (string)p["Keyinfo"]["Category"],
                                        Keyinfo = $"{(string)p["Keyinfo"]["Category"]}/{(string)p["Keyinfo"]["Name"]}",
                                        Description = (string)p["Description"],
                                        Color = (string)p["Color"],
                                        ActualValue = p["Value"].ToNetObject(),
                                        History = ((string)p["ValueType"] != "Actual") ? "yes" : null,
                                        Timestamp = (DateTime)p["TimeStamp"]
                                    });
                        t.AddRange(r);
                    }
                    LastStatusCode = response.StatusCode;
                    LastServerMessage = response.ReasonPhrase;
                    return t;
                }
                else
                {
                    LastStatusCode = response.StatusCode;
                    LastServerMessage = response.ReasonPhrase;
                    Log.Error($"Error query: {response.StatusCode.ToString()}");
                }
            }
            catch (WebException ex)
            {
                LastExceptionCode = ex.Status;
                Log.Error($"Error query: [{ex.HResult}] {ex.Message}");
            }
            catch (HttpRequestException ex)
            {
                Log.Error($"Error query: [{ex.HResult}] {ex.Message}");
            }
            catch (TaskCanceledException ex)
            {
                Log.Error($"Query timeout: [{ex.HResult}] {ex.Message} ... task status: {ex.Task?.Status}");
            }
            return null;
        }


        /// <summary>
        /// Runs a prebuilt history query and returns the parsed series. Returns null for a null
        /// query, a non-2xx reply or a version 1 body without exactly one element. Unlike the other
        /// Get methods, transport and parse failures are logged and rethrown.
        /// </summary>
        public async Task<WAOKeyvalueHistory> GetKeyvaluesHistoryAsync(IKeyvalueHistoryQueryFilter query)
        {
            if (query == null) return null;
            // The version comes from the query, not from WAVersion, so the URL the query builds
            // and the parser branch always match.
            var waVersion = query.Version;

            // Drops one leading slash so the path joins cleanly onto the prepend. Example:
            // "/wa/2/x" with prepend "/" becomes "/wa/2/x", not "//wa/2/x".
            var str = query.ToString().StartsWith("/") ? query.ToString().Substring(1) : query.ToString();
            var uri = new Uri(relativePathPrepend + str, UriKind.Relative);

            Log.Debug($"Querying {uri}");
            WAOKeyvalueHistory t = null;
            try
            {
                // The request is sent as HTTP/1.0, unlike the other calls, which use the client's
                // default version.
                var request = new HttpRequestMessage(HttpMethod.Get, uri) { Version = HttpVersion.Version10 };
                var response = await client.SendAsync(request);

                if (response.IsSuccessStatusCode)
                {
                    var cresponse = await response.Content.ReadAsStringAsync();

                    if (waVersion > 1)
                    {
                        using (var reader = new StringReader(cresponse))
                        using (var jsonReader = new JsonTextReader(reader) { DateParseHandling = DateParseHandling.DateTimeOffset })
                        {
                            try
                            {
                                // The reader set up above reads dates as DateTimeOffset, so the
                                // timestamps keep their offsets.
                                var resp = JToken.ReadFrom(jsonReader);
                                t = new WAOKeyvalueHistory
                                {
                                    Id = (string)resp["id"],
                                    Origin = (string)resp["origin"],
                                    Keyinfo = (string)resp["keyinfo"],
                                    Category = ((string)resp["keyinfo"]).Split('/')[0],
                                    Name = ((string)resp["keyinfo"]).Split('/')[1],
                                    Relatedto = Helper.DirectParseWA2ToWA1Location((string)resp["relatedto"], true),
                                    RelatedtoIdForWAQuery = (string)resp["relatedto"],
                                    Unit = (string)resp["unit"],
                                    Precision = (int)resp["precision"],
                                    Timestamps = resp["timestamps"]?.Values<DateTimeOffset>().ToList(),
                                    Values = resp["values"]?.Values<double>().ToList(),
                                    Colors = resp["colors"]?.Values<string>().ToList()
                                };
                            } catch (Exception ex)
                            {
                                Log.Error($"ERROR: {ex.Message}\n{cresponse}");
                                // The raw body is logged first, so a parse failure can be traced
                                // to the exact reply.
                                throw;
                            }
                        }
                    }
                    else
                    {
                        using (var reader = new StringReader(cresponse))
                        using (var jsonReader = new JsonTextReader(reader) { DateParseHandling = DateParseHandling.DateTimeOffset })
                        {
                            try
                            {
                                var resp = JToken.ReadFrom(jsonReader);
                                // The version 1 reply is an array; only a single-element array is
                                // parsed. Zero or several elements leave t null.
                                if (resp.Count() == 1)
                                {
                                    JToken r0 = resp[0];
                                    t = new WAOKeyvalueHistory
                                    {
                                        Version = 1,
                                        Relatedto = (string)r0["Location"],
                                        RelatedtoIdForWAQuery = (string)r0["Location"],
                                        Name = (string)r0["Keyinfo"]["Name"],
                                        Category = (string)r0["Keyinfo"]["Category"],
                                        Keyinfo = $"{(string)r0["Keyinfo"]["Category"]}/{(string)r0["Keyinfo"]["Name"]}",
                                        Unit = (string)r0["Keyinfo"]["Unit"],
                                        Precision = (int)r0["Keyinfo"]["Precision"],
                                        Timestamps = r0["TimeStamps"]?.Values<DateTimeOffset>().ToList(),
                                        Values = r0["Values"]?.Values<double>().ToList()
                                    };
                                }
                            } catch (Exception ex)
                            {
                                Log.Error($"ERROR: {ex.Message}\n{cresponse}");
                                throw;
                            }
                        }
                    }
                }
                else
                {
                    // The status fields are not written here, and t is still null when it is
                    // returned.
                    Log.Error($"Error query: [{response.StatusCode.ToString()}]{response.ReasonPhrase}, uri: {uri}");
                }
            }
            catch (WebException ex)
            {
                LastExceptionCode = ex.Status;
                Log.Error($"Error query: [{ex.HResult}] {ex.Message} (uri: {uri})");
                // A bare throw keeps the original stack trace, so the caller sees the real
                // transport failure.
                throw;
            }
            catch (TaskCanceledException ex)
            {
                Log.Error($"Query timeout: [{ex.HResult}] {ex.Message} ... task status: {ex.Task?.Status} (uri: {uri})");
                throw;
            }
            catch (HttpRequestException ex)
            {
                Log.Error($"    Request failed: [{ex.HResult}] {ex.Message} ... uri: {uri}");
                throw;
            }
            // Null here means the server answered but gave nothing usable.
            return t;
        }

        #region IDisposable Support
        /// <summary>
        /// Checked by the Timeout setter, SetBaseAddress and SetAuth, which become no-ops after
        /// disposal.
        /// </summary>
        private bool disposedValue = false; 

        /// <summary>
        /// Only the first call does any work. With disposing true it disposes the client, which
        /// also disposes the handler, and clears the reference.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    client.Dispose();
                    client = null;
                }

                disposedValue = true;
            }
        }

        /// <summary>
        /// Public entry point. Stop also ends here after cancelling pending requests.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
