using System;
using System.Diagnostics;

namespace DBService.Tests
{
    /// <summary>
    /// psql as a superuser role of the current OS user (PGPORT picks the port); also linked into the
    /// ServerLogic and WCFService tests.
    /// </summary>
    public static class PsqlRunner
    {
        public static string Psql(string arguments)
        {
            var start = new ProcessStartInfo("psql", "-X -q -t -A -v ON_ERROR_STOP=1 " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (var process = Process.Start(start))
            {
                var error = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new InvalidOperationException("psql " + arguments + ": " + error.Result);
                return output.Trim();
            }
        }
    }
}
