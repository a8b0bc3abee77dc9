using System;
using System.Diagnostics;
using System.IO;
using ObbeTix.Tools;
using ObbeTix.Tools2;

namespace Export.Tests
{
    /// <summary>
    /// Starts the WebAccess stand-in (stubs/WebAccess, built with the solution) under mono on a free
    /// localhost port with its farm.json, and stops it on Dispose. Use it as IClassFixture.
    /// </summary>
    public class WebAccessStubFixture : IDisposable
    {
        /// <summary>Base URL, e.g. http://localhost:40123/</summary>
        public string Url { get; private set; }

        /// <summary>A user of farm.json that has a password; admin with an empty password works too.</summary>
        public string User { get; } = "export";

        public string Password { get; } = "Export-2024";

        /// <summary>Id and name of the farm in farm.json.</summary>
        public string FarmId { get; } = "farm1";

        public string FarmName { get; } = "Demo Farm";

        Process process;

        public WebAccessStubFixture()
        {
            // <root>/tests/Export.Tests/bin/<Configuration>/net48/Export.Tests.dll -> <root>/stubs/WebAccess/bin/<Configuration>/net48/
            var dir = Path.GetDirectoryName(new Uri(typeof(WebAccessStubFixture).Assembly.CodeBase).LocalPath);
            var configuration = Path.GetFileName(Path.GetDirectoryName(dir));
            var exe = Path.GetFullPath(Path.Combine(dir, "..", "..", "..", "..", "..", "stubs", "WebAccess", "bin", configuration, "net48", "WebAccess.exe"));
            if (!File.Exists(exe))
                throw new FileNotFoundException("Build the solution first: the WebAccess stand-in is missing", exe);

            for (var attempt = 0; attempt < 3 && Url == null; attempt++)
            {
                var port = ExportServiceFixture.FreePort();
                process = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" {port}")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                });
                var line = process.StandardOutput.ReadLineAsync();
                if (line.Wait(TimeSpan.FromSeconds(30)) && line.Result != null && line.Result.Contains("listening"))
                    Url = $"http://localhost:{port}/";
                else
                    Stop();
            }
            if (Url == null)
                throw new InvalidOperationException("The WebAccess stand-in did not start");
        }

        /// <summary>A WAClient pointed at the stand-in, logged in as User.</summary>
        public WAClient NewClient(string user = null, string password = null)
        {
            var client = new WAClient();
            client.SetBaseAddress(Url);
            client.SetAuth(user ?? User, (password ?? Password).ToSecureString());
            return client;
        }

        void Stop()
        {
            try
            {
                if (!process.HasExited)
                {
                    process.Kill();
                    process.WaitForExit(10000);
                }
            }
            catch (InvalidOperationException)
            {
            }
            process.Dispose();
        }

        public void Dispose()
        {
            if (process != null)
                Stop();
        }
    }
}
