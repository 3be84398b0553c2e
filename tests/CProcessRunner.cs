using System;
using System.Diagnostics;
using System.Text;

namespace Tests
{
    /// <summary>
    /// Runs a program as its user would: each input is typed once the output shows its prompt,
    /// and the process is ended once the output shows the last text awaited.
    /// </summary>
    internal static class CProcessRunner
    {
        /// <param name="steps">prompt, input, prompt, input, ..., the last text awaited</param>
        public static string Run(ProcessStartInfo start, params string[] steps)
        {
            start.RedirectStandardInput = true;
            start.RedirectStandardOutput = true;
            start.StandardOutputEncoding = Encoding.UTF8;
            var output = new StringBuilder();
            var buffer = new char[4096];
            using (var process = Process.Start(start))
            {
                try
                {
                    int from = 0;
                    for (int i = 0; i < steps.Length; i += 2)
                    {
                        int found;
                        while ((found = output.ToString().IndexOf(steps[i], from, StringComparison.Ordinal)) < 0)
                        {
                            var read = process.StandardOutput.ReadAsync(buffer, 0, buffer.Length);
                            if (!read.Wait(TimeSpan.FromSeconds(60)) || read.Result == 0)
                            {
                                throw new TimeoutException("\"" + steps[i] + "\" never came:\n" + output);
                            }
                            output.Append(buffer, 0, read.Result);
                        }
                        from = found + steps[i].Length;
                        if (i + 1 < steps.Length)
                        {
                            process.StandardInput.Write(steps[i + 1]);
                            process.StandardInput.Flush();
                        }
                    }
                }
                finally
                {
                    process.Kill(true);
                }
            }
            return output.ToString();
        }

        /// <summary>
        /// Starts a program that the tests reference, from the folder it is built to.
        /// </summary>
        public static ProcessStartInfo Dotnet(string program)
        {
            var start = new ProcessStartInfo("dotnet");
            start.ArgumentList.Add(System.IO.Path.Combine(AppContext.BaseDirectory, program + ".dll"));
            return start;
        }
    }
}
