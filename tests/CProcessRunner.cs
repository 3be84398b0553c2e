using System;
using System.Diagnostics;
using System.Text;
using System.Threading.Tasks;

namespace Tests
{
    /// <summary>
    /// Runs a program as its user would: each input is typed once the output shows its prompt and
    /// the program waits, and the process is ended once the output shows the last text awaited.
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
                    int answered = 0;
                    Task<int> read = null;
                    for (int i = 0; i < steps.Length; i += 2)
                    {
                        int found;
                        while (true)
                        {
                            var text = output.ToString();
                            // Answers each cursor position request as a terminal does.
                            for (int requests = text.Split("\u001b[6n").Length - 1; answered < requests; answered++)
                            {
                                process.StandardInput.Write("\u001b[1;1R");
                                process.StandardInput.Flush();
                            }
                            found = text.IndexOf(steps[i], from, StringComparison.Ordinal);
                            read = read ?? process.StandardOutput.ReadAsync(buffer, 0, buffer.Length);
                            // Once the prompt is shown, the input is typed when the program has gone quiet.
                            if (!read.Wait(found < 0 ? 60000 : 500) || read.Result == 0)
                            {
                                if (found < 0)
                                {
                                    throw new TimeoutException("\"" + steps[i] + "\" never came:\n" + output);
                                }
                                break;
                            }
                            output.Append(buffer, 0, read.Result);
                            read = null;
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
            start.ArgumentList.Add(Dll(program));
            return start;
        }

        /// <summary>
        /// Starts a program that the tests reference in a terminal of its own, as util-linux
        /// script gives one, for a program that reads keys.
        /// </summary>
        public static ProcessStartInfo Terminal(string program)
        {
            var start = new ProcessStartInfo("script");
            start.ArgumentList.Add("-qfec");
            start.ArgumentList.Add("dotnet '" + Dll(program) + "'");
            start.ArgumentList.Add("/dev/null");
            return start;
        }

        private static string Dll(string program)
        {
            return System.IO.Path.Combine(AppContext.BaseDirectory, program + ".dll");
        }
    }
}
