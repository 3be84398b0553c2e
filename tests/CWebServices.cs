using System;
using System.Diagnostics;
using System.Net.Http;
using System.Threading;

namespace Tests
{
    /// <summary>
    /// Starts the web-service stand-in of stubs/ once, and ends it with the tests.
    /// </summary>
    internal static class CWebServices
    {
        private static readonly Lazy<bool> _started = new Lazy<bool>(() =>
        {
            // Where a stand-in already listens on the port, this one stops at once and that one serves.
            var start = CProcessRunner.Dotnet("WebServices");
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            var process = Process.Start(start);
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => process.Kill();
            using (var client = new HttpClient())
            {
                for (int i = 0; i < 100; i++)
                {
                    try
                    {
                        client.GetAsync("http://localhost:8000/Json/SELDAREX_GetVersion").Result.EnsureSuccessStatusCode();
                        return true;
                    }
                    catch (Exception)
                    {
                        Thread.Sleep(100);
                    }
                }
            }
            throw new TimeoutException("the web-service stand-in does not answer");
        });

        public static void Start()
        {
            _ = _started.Value;
        }
    }
}
