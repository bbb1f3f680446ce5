using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Microsoft.Win32;
using Xunit;

namespace SVNService.Tests
{
    /// <summary>
    /// Starts the https SVN server of svnserver.sh (apache2 + mod_dav_svn) on a free localhost port for
    /// the tests, with the repositories fenreVia (id 1) and fenreVia2 (id 2), and sets up this machine as
    /// the code expects it: the VisualSVN ServerPort in the registry (MONO_REGISTRY_PATH), the password
    /// files under CommonApplicationData (server and client, line index 4) and the server's CA trusted by
    /// svn (HOME/.subversion/servers). Reused by other test projects: link this file and svnserver.sh.
    /// </summary>
    public sealed class SvnServerFixture : IDisposable
    {
        public const string Password = "Ab3dEf7h";

        public readonly int Port;
        public readonly string Dir;

        public SvnServerFixture()
        {
            Dir = Path.Combine(Path.GetTempPath(), "svnserver-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            Port = FreePort();
            StartServer(Dir, Port, false, "fenreVia", "fenreVia2");

            // outside Dir: Mono keeps the first registry folder for the process, and later fixtures write there too
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "svnserver-tests-registry"));
            SetServerPort(Port);
            WritePassword("Server", Password);
            WritePassword("Client", Password);
            string home = Path.Combine(Dir, "home");
            Directory.CreateDirectory(Path.Combine(home, ".subversion"));
            File.WriteAllText(Path.Combine(home, ".subversion", "servers"), "[global]\nssl-authority-files = " + Path.Combine(Dir, "ca.pem") + "\n");
            Environment.SetEnvironmentVariable("HOME", home);
        }

        public string Url(string repository = "fenreVia")
        {
            return "https://localhost:" + Port + "/svn/" + repository;
        }

        public static void SetServerPort(int port)
        {
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\VisualSVN\VisualSVN Server"))
                key.SetValue("ServerPort", port.ToString());
        }

        /// <summary>Writes the password file of "Server" or "Client" as the code reads it (last 8 characters of line index 4).</summary>
        public static void WritePassword(string side, string password)
        {
            string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"ELVIVIA\iQAppPortal\Data\" + side + @"\iQAppPortal.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllLines(file, new[] { "0", "1", "2", "3", "MAPUSER:" + password });
        }

        /// <summary>Runs svn as MAPUSER against the test server (to prepare or check repository content).</summary>
        public string Svn(params string[] args)
        {
            return Run("svn", "--non-interactive --no-auth-cache --username MAPUSER --password " + Password + " " + string.Join(" ", Array.ConvertAll(args, a => "\"" + a + "\"")));
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>Starts a server in dir (https, or plain http when http is set) serving the given repositories.</summary>
        public static void StartServer(string dir, int port, bool http, params string[] repositories)
        {
            Run("bash", Script + " start \"" + dir + "\" " + port + " " + Password + " " + string.Join(" ", repositories), http);
        }

        public static void StopServer(string dir)
        {
            Run("bash", Script + " stop \"" + dir + "\"");
        }

        private static string Script
        {
            get { return "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "svnserver.sh") + "\""; }
        }

        private static string Run(string program, string arguments, bool http = false)
        {
            var start = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            if (http)
                start.EnvironmentVariables["SVNSERVER_HTTP"] = "1";
            using (var process = Process.Start(start))
            {
                var error = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new InvalidOperationException(program + " " + arguments + ": " + error.Result);
                return output;
            }
        }

        public void Dispose()
        {
            StopServer(Dir);
            try { Directory.Delete(Dir, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }
    }

    [CollectionDefinition("svn")]
    public class SvnCollection : ICollectionFixture<SvnServerFixture>
    {
    }
}
