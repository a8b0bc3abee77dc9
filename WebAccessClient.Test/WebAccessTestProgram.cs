/*
 * Console test program that reads a server URL, points one shared static client at it and runs a
 * fixed sequence of requests, printing results and times. Run sets the base address first, then
 * checks the connection, sets credentials, queries server info and locations, and calls
 * TestBatches. TestBatches turns the batches into records with parsed dates, keeps the two latest
 * arrivals per location and prints the overall time range they cover. The other helpers time
 * key-value history queries and per-location key-value queries sent in parallel.
 */
using ObbeTix.Tools;
using ObbeTix.Tools.QueryFilters;
using ObbeTix.Tools.WAObjects;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace WebAccessClient.Test
{
  public class WebAccessTestProgram
  {
    /// <summary>
    /// Every method sends its requests through this one instance, so the address, credentials and
    /// version set in Run apply to all later calls.
    /// </summary>
    static WAClient client = new WAClient();

    [STAThread]
    public static void Main()
    {
      Console.WriteLine("WebClient uno:");
      Console.WriteLine("--------------");
      Console.WriteLine("Key in the url to request (must be wa enabled!):");
      string url = Console.ReadLine();

      if(string.IsNullOrWhiteSpace(url))
      {
        Console.WriteLine("The url is empty. Press any key to exit...");
        Console.ReadKey();
        return;
      }

      // Wait blocks Main until the whole async sequence ends; an exception thrown inside Run
      // arrives here wrapped in an AggregateException.
      Run(url).Wait();
    }
    private static async Task Run(string url)
    {
      Stopwatch watch = new Stopwatch();

      watch.Start();

      try
      {
        client.SetBaseAddress(url);
      }
      catch(UriFormatException exc)
      {
        // Returning here skips every request, because no base address is set.
        Console.WriteLine("The url is invalid. {0}\nPress any key to exit...", exc.Message);
        return;
      }

      Console.Write("Testing connection to server, ...");
      // The program goes on after printing "offline", so the requests below still run.
      Console.WriteLine((await client.TestConnectionAsync(true))  ? "online" : "offline");

      System.Security.SecureString securePwd = new System.Security.SecureString();
      // An empty SecureString is passed as the password together with the fixed user name.
      client.SetAuth("admin", securePwd);

      Console.WriteLine("\n\nQuerying wa name...");
      await client.QueryInfoAsync();
      // The watch is never restarted in Run, so each elapsed value printed here is the total time
      // since Run began.
      Console.WriteLine("Name: {0} .... elapsed: {1}", client.FarmName, watch.Elapsed.ToString());

      client.WAVersion = 2;

      Console.Write("Get locations: ");
      // The returned list is discarded; this call only measures time, and TestBatches fetches the
      // locations again.
      await client.GetLocationsAsync();
      Console.WriteLine(" .... elapsed: {0}",  watch.Elapsed.ToString());

      await TestBatches(watch);

      Console.WriteLine("Press any key to exit...");
      Console.ReadKey();
    }
    private static async Task TestBatches(Stopwatch watch)
    {
      List<WAOLocation>  locationQuery = await client.GetLocationsAsync();
      List<WAOBatch> batches = await client.GetBatchesAsync(null);

      // A null list counts as a failed query, and the client's last status code and server message
      // are printed instead.
      if(locationQuery == null || batches == null)
      {
        Console.WriteLine("Query failed: [{0}] {1}", client.LastStatusCode, client.LastServerMessage);
        return;
      }

      Console.WriteLine("Locations: {0}", locationQuery.Count);
      Console.WriteLine("Batches  : {0}", batches.Count);

      // Select is deferred, so each enumeration of Q below, the print loop and each location's
      // filter, parses the date strings through ToDT again.
      var Q = batches.Select(b => new
      {
        Id = b.Id,
        Location = b.Location,
        AnimalArrival = ToDT(b.AnimalArrival),
        EndTime = ToDT(b.EndTime),
        StartTime = ToDT(b.StartTime),
        DayNo = b.DayNo,
        State = b.State
      });
      
      foreach(var b in Q)
      {
        Console.WriteLine("Batch: {0}", b.Location);
      }

      List<object> bQ = new List<object>();

      foreach(WAOLocation loc in locationQuery)
      {
        Console.WriteLine("Location: {0}", loc.Id);
        // Example: three batches at one location that arrived on Jan 1, Feb 1 and Mar 1 leave Mar
        // 1 and Feb 1; an arrival that fails to parse becomes DateTime.MinValue and sorts last.
        var fQ = Q
          .Where(b => b.Location == loc.Id)
          .OrderByDescending(b => b.AnimalArrival)
          .Take(2)
          ;
        // The anonymous-type records can only be stored as object, which is why the loop below
        // reads them through dynamic.
        bQ.AddRange(fQ);
      }

      if(bQ.Count == 0)
      {
        Console.WriteLine("No batches found!");
        return;
      }

      // The range starts from opposite extremes, so the first batch always sets the start and
      // usually the end.
      DateTime earliestStart = DateTime.MaxValue;
      DateTime latestEnd = DateTime.MinValue;

      foreach(dynamic b in bQ)
      {
        if(b.AnimalArrival < earliestStart)
        {
          earliestStart = b.AnimalArrival;
        }

        // An unfinished batch has its end estimated as arrival plus DayNo days, e.g. arrival Mar 1
        // with DayNo 10 gives Mar 11; a finished batch uses its recorded EndTime.
        if (b.State != "BatchFinished")
        {
          var altE = b.AnimalArrival.AddDays(b.DayNo);

          if(altE > latestEnd)
          {
            latestEnd = altE;
          }
        }
        else
        {
          if(b.EndTime > latestEnd)
          {
            latestEnd = b.EndTime;
          }
        }
      }

      // If no batch moves latestEnd, for instance finished batches with blank end times, the
      // printed end is DateTime.MinValue.
      Console.WriteLine("Determined batch range is: " + earliestStart + " to " + latestEnd);
    }

    private static async Task TestKeyvalueHistory(Stopwatch watch)
    {
      Console.WriteLine("Preparing query: ");

      // The cast to the WA1 filter type gives access to Location, Category and Name; the WA2
      // filter below carries its location in the path string instead.
      KeyvalueHistoryQueryWA1Filter filterWa1 = IKeyvalueHistoryQueryFilter
        .ForWA1() as KeyvalueHistoryQueryWA1Filter;
      IKeyvalueHistoryQueryFilter filterWa2 = IKeyvalueHistoryQueryFilter
        .ForWA2("wa/2/keyvalues/locations/ccf86d9e-b3bb-4fe5-87e8-2f85d0858e52/history");

      filterWa1.Start = new DateTimeOffset(2017, 1, 1, 0, 0, 0, TimeSpan.Zero);
      filterWa1.End = DateTimeOffset.Now;
      filterWa1.MaxSamples = 100;
      filterWa1.Location = "e95eeff8-dbe2-4f6d-80fe-4758bfd3a498/0";
      filterWa1.Category = "BroilerProdCategory";
      filterWa1.Name = "WaterMeterPerDay1";

      filterWa2.Start = new DateTimeOffset(2017, 1, 1, 0, 0, 0, TimeSpan.Zero);
      filterWa2.End = DateTimeOffset.Now;
      filterWa2.MaxSamples = 100;

      // After Restart the second elapsed value covers both history requests, not just the second
      // one.
      watch.Restart();
      Console.Write("Get keyvalues history: ");
      var hist = await client.GetKeyvaluesHistoryAsync(filterWa1);
      Console.WriteLine(" .... elapsed: {0}",  watch.Elapsed.ToString());

      Console.Write("\n\nGet keyvalues history 2: ");
      var hist2 = await client.GetKeyvaluesHistoryAsync(filterWa2);
      Console.WriteLine(" .... elapsed: {0}",  watch.Elapsed.ToString());
    }

    /// <summary>
    /// A ver of 1 runs the WA1 filter and any other value runs the WA2 filter; each prints how far
    /// the first and last returned timestamps lie from the requested start and end.
    /// </summary>
    private static async Task TestKeyvalueHistoryAccuracy(Stopwatch watch, int ver)
    {
      Console.WriteLine("Preparing query: ");

      if (ver == 1)
      {
        KeyvalueHistoryQueryWA1Filter filterWa1 = IKeyvalueHistoryQueryFilter
        .ForWA1() as KeyvalueHistoryQueryWA1Filter;
        filterWa1.Start = new DateTimeOffset(2017, 1, 1, 0, 0, 0, TimeSpan.Zero);
        filterWa1.End = DateTimeOffset.Now;
        filterWa1.MaxSamples = 100;
        filterWa1.Location = "e95eeff8-dbe2-4f6d-80fe-4758bfd3a498/0";
        filterWa1.Category = "BroilerProdCategory";
        filterWa1.Name = "WaterMeterPerDay1";

        watch.Restart();
        Console.Write("Get keyvalues history: ");

        var hist = await client.GetKeyvaluesHistoryAsync(filterWa1);
        Console.WriteLine(" .... elapsed: {0}", watch.Elapsed.ToString());
        DateTimeOffset qStart = hist.Timestamps.First();
        TimeSpan startDiff = qStart.Subtract(filterWa1.Start.Value);

        Console.WriteLine("Start time diff: {0}", startDiff.ToString());

        DateTimeOffset qEnd = hist.Timestamps.Last();
        TimeSpan endDiff = qEnd.Subtract(filterWa1.End.Value.DateTime);

        Console.WriteLine("End time diff: {0}", endDiff.ToString());
      }
      else
      {
        IKeyvalueHistoryQueryFilter filterWa2 = IKeyvalueHistoryQueryFilter
          .ForWA2("wa/2/keyvalues/locations/ccf86d9e-b3bb-4fe5-87e8-2f85d0858e52/history");

        filterWa2.Start = new DateTimeOffset(2017, 1, 1, 0, 0, 0, TimeSpan.Zero);
        filterWa2.End = DateTimeOffset.Now;
        filterWa2.MaxSamples = 100;

        watch.Restart();

        Console.Write("\n\nGet keyvalues history 2: ");
        var hist2 = await client.GetKeyvaluesHistoryAsync(filterWa2);
        Console.WriteLine(" .... elapsed: {0}", watch.Elapsed.ToString());
        DateTimeOffset qStart = hist2.Timestamps.First();
        TimeSpan startDiff = qStart.Subtract(filterWa2.Start.Value);

        Console.WriteLine("Start time diff: {0}", startDiff.ToString());

        DateTimeOffset qEnd = hist2.Timestamps.Last();
        TimeSpan endDiff = qEnd.Subtract(filterWa2.End.Value.DateTime);

        Console.WriteLine("End time diff: {0}", endDiff.ToString());
      }
    }
    private static async Task TestKeyvalues(Stopwatch watch, List<WAOLocation> locations)
    {
      watch.Restart();

      Console.Write("Get keyvalues: ");
      List<WAOKeyvalue> keyvalues = await client.GetKeyvaluesAsync(null);

      Console.WriteLine(" .... (total={1}) elapsed: {0}",  watch.Elapsed.ToString(), keyvalues.Count);

      // Farm locations are skipped, and the count sizes the task array; q is enumerated again in
      // the loop in the same order.
      var q = locations.Where(l => l.Type != "Farm");
      int count = q.Count();

      watch.Restart();

      Task<List<WAOKeyvalue>>[] tasks = new Task<List<WAOKeyvalue>>[count];
      int n = 0;

      foreach(var l in q)
      {
        Console.WriteLine("Get keyvalues: {0} [{1}]", l.IdForWAQuery, l.Name);

        var filter = KeyvalueQueryFilter.ForWA2();
        filter.Locations.Add(l.IdForWAQuery);
        // Each request is started without await, so all per-location queries run at the same time.
        Task<List<WAOKeyvalue>> result = client.GetKeyvaluesAsync(filter);
        tasks[n++] = result;
      }

      try
      {
        // WaitAll throws once any task fails; the exception is dropped so the loop below can
        // report each task on its own.
        Task.WaitAll(tasks);
      }
      catch(AggregateException)
      {
      }

      Console.WriteLine(" .... elapsed: {0}", watch.Elapsed.ToString());

      n = 0;
      foreach(var t in tasks)
      {
        if(t.IsFaulted)
        {
          Console.WriteLine(" task {0} is error", n);
        }
        else
        {
          Console.WriteLine(" task {0}: total = {1} ", n, t.Result.Count);
        }
        n++;
      }
    }

    /// <summary>
    /// A blank string gives DateTime.MinValue; text that fails to parse under the current UI
    /// culture also ends as DateTime.MinValue, because TryParse sets its out value on failure.
    /// </summary>
    public static DateTime ToDT(string dt)
    {
      if(string.IsNullOrWhiteSpace(dt))
        return DateTime.MinValue;

      DateTime result = DateTime.Now;

      DateTime.TryParse(dt, System.Globalization.CultureInfo.CurrentUICulture, System.Globalization.DateTimeStyles.None, out result);

      return result;
    }
  }
}
