using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using DicLockServices;

namespace DicLockServices.Tests
{
    /// <summary>
    /// Starts the server once through its service class, on a free loopback port with a temporary
    /// dictionary folder and a test ini whose create hook writes created.txt.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        /// <summary>
        /// Subclass only to reach the protected OnStart and OnStop, so tests run the real service
        /// start and stop in this process.
        /// </summary>
        class TestService : DicLockWindowsService
        {
            public void Start(string aIni) { OnStart(new[] { aIni }); }
            public void Halt() { OnStop(); }
        }

        readonly TestService mService = new TestService();
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "diclock-" + Guid.NewGuid().ToString("N"));
        public string Dic { get { return Path.Combine(Dir, "dic"); } }
        public string Ini { get { return Path.Combine(Dir, "tsdiclock.ini"); } }
        public readonly int Port;

        public ServerFixture()
        {
            Directory.CreateDirectory(Dir);
            // The create hook is given {did} and {newpath}, so created.txt ends up holding those
            // two values separated by a space.
            File.WriteAllText(Path.Combine(Dir, "hook.sh"), "echo \"$1 $2\" > " + Path.Combine(Dir, "created.txt") + "\n");
            // Port 0 lets the OS pick a free loopback port; the listener is stopped again so the
            // server can bind that port itself.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            Port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            // The ini must exist before Start, because the service reads it from the path passed
            // as its argument; the tick starts at 10 secs.
            WriteIni(10);
            mService.Start(Ini);
        }

        public void WriteIni(int aTickSecs)
        {
            File.WriteAllText(Ini, string.Join("\n",
                "[diclock]", "dictionaryPath = " + Dic, "listenIP = 127.0.0.1", "listenPort = " + Port,
                "[timeout]", "tick = " + aTickSecs + " secs",
                "[hooks]", "create = /bin/sh " + Path.Combine(Dir, "hook.sh") + " {did} {newpath}",
                "[logging]", "commandLogFile = " + Path.Combine(Dir, "command.log"), ""));
        }

        /// <summary>Makes the repository folder of an existing dictionary.</summary>
        public string MakeDic(int aDID)
        {
            // Layout is dic/<DID / 1000>/<DID> with integer division, e.g. DID 12345 gives
            // dic/12/12345.
            string path = Path.Combine(Dic, (aDID / 1000).ToString(), aDID.ToString());
            Directory.CreateDirectory(path);
            return path;
        }

        public void Dispose()
        {
            mService.Halt();
            // Cleanup errors are swallowed so Dispose never throws after the server has stopped.
            try { Directory.Delete(Dir, true); } catch { }
        }
    }

    /// <summary>A client connection speaking the line protocol.</summary>
    public class Conn : IDisposable
    {
        readonly TcpClient mTcp;
        readonly StreamReader mReader;

        public Conn(int aPort)
        {
            mTcp = new TcpClient("127.0.0.1", aPort);
            // In milliseconds; a reply that never comes fails the read after 10 s instead of
            // hanging the test.
            mTcp.ReceiveTimeout = 10000;
            mReader = new StreamReader(mTcp.GetStream());
        }

        public void Send(string aLine)
        {
            // Each command line is sent as UTF-8 and ended with CRLF.
            byte[] b = System.Text.Encoding.UTF8.GetBytes(aLine + "\r\n");
            mTcp.GetStream().Write(b, 0, b.Length);
        }

        public string Read() { return mReader.ReadLine(); }

        public string Ask(string aLine) { Send(aLine); return Read(); }

        /// <summary>
        /// Returns only once the server closes the connection.
        /// </summary>
        public string ReadToEnd() { return mReader.ReadToEnd(); }

        public void Dispose() { mTcp.Close(); }
    }
}
