using System;
using System.IO;
using System.Threading;
using Xunit;

namespace DicLockServices.Tests
{
    /// <summary>
    /// One test per job of the lock server, each talking TCP to the running server. Every test uses
    /// its own DIDs, as all clients come from the same computer.
    /// </summary>
    public class ProtocolTests : IClassFixture<ServerFixture>
    {
        readonly ServerFixture mServer;

        public ProtocolTests(ServerFixture aServer) { mServer = aServer; }

        Conn Connect() { return new Conn(mServer.Port); }

        Conn Hola()
        {
            var c = Connect();
            Assert.StartsWith("ALOHA ", c.Ask("HOLA"));
            return c;
        }

        /// <summary>LOCK one DID as the only holder with a stale cache: COPY, DONE, LOCKED.</summary>
        Conn Locked(int aDID, string aType, out string aUpdateId)
        {
            var c = Hola();
            // The first LOCK argument is how long to wait; a short wait answers TIMEOUT while
            // another client holds the lock.
            Assert.Equal("COPY " + aDID, c.Ask("LOCK 5000 " + aDID + " " + aType));
            string locked = c.Ask("DONE " + aDID);
            Assert.StartsWith("LOCKED ", locked);
            // "LOCKED " is 7 characters; the rest is the update id.
            aUpdateId = locked.Substring(7);
            return c;
        }

        string Admin(string aLine)
        {
            using (var c = Connect())
            {
                c.Send(aLine);
                return c.ReadToEnd();
            }
        }

        [Fact]
        public void HolaAnswersAloha()
        {
            using (var c = Connect())
            {
                Assert.Matches(@"^ALOHA \d+ id$", c.Ask("HOLA"));
            }
        }

        [Fact]
        public void LockWithStaleCacheCopiesThenLocks()
        {
            mServer.MakeDic(20001);
            string id;
            using (var c = Locked(20001, "R", out id))
            {
                Assert.NotEqual("", id);
            }
        }

        [Fact]
        public void PrepareAndCreatedMoveIncomingAndRunHook()
        {
            using (var c = Hola())
            {
                // LOCK without a DID still answers "LOCKED <id>"; the id names the upload folder
                // Incoming\<id>-<did>.
                string id = c.Ask("LOCK 5000").Substring(7);
                Assert.Equal("OK", c.Ask("PREPARE 30001"));
                string incoming = Path.Combine(mServer.Dic, "Incoming", id + "-30001");
                Directory.CreateDirectory(incoming);
                File.WriteAllText(Path.Combine(incoming, "a.dic"), "x");
                Assert.Equal("OK", c.Ask("CREATED 30001"));
                // DID 30001 lands in 30\30001 under the dictionary root.
                Assert.True(File.Exists(Path.Combine(mServer.Dic, "30", "30001", "a.dic")));
                Assert.False(Directory.Exists(incoming));
                // The hook writes the DID and the new path to created.txt.
                Assert.StartsWith("30001 " + Path.Combine(mServer.Dic, "30", "30001"),
                    File.ReadAllText(Path.Combine(mServer.Dir, "created.txt")));
            }
        }

        [Fact]
        public void UpdatedReplacesDictionary()
        {
            string actual = mServer.MakeDic(40001);
            File.WriteAllText(Path.Combine(actual, "old.dic"), "x");
            string id;
            using (var c = Locked(40001, "W", out id))
            {
                string incoming = Path.Combine(mServer.Dic, "Incoming", id + "-40001");
                Directory.CreateDirectory(incoming);
                File.WriteAllText(Path.Combine(incoming, "new.dic"), "y");
                Assert.Equal("OK", c.Ask("UPDATED 40001"));
                Assert.True(File.Exists(Path.Combine(actual, "new.dic")));
                Assert.False(File.Exists(Path.Combine(actual, "old.dic")));
                // No backup named after the DID is left behind.
                Assert.Empty(Directory.GetDirectories(Path.Combine(mServer.Dic, "Backup"), "40001-*"));
            }
        }

        [Fact]
        public void UpdateHeldBehindACopyIsSupersededByALaterOne()
        {
            string actual = mServer.MakeDic(45001);
            using (var a = Hola())
            using (var b = Hola())
            using (var c = Hola())
            {
                // a's copy holds a cache update lock, so both updates are held as pending
                Assert.Equal("COPY 45001", a.Ask("LOCK 5000 45001 R"));
                foreach (var (conn, file) in new[] { (b, "b.dic"), (c, "c.dic") })
                {
                    string incoming = Path.Combine(mServer.Dic, "Incoming", conn.Ask("LOCK 5000").Substring(7) + "-45001");
                    Directory.CreateDirectory(incoming);
                    File.WriteAllText(Path.Combine(incoming, file), "x");
                    conn.Send("UPDATED 45001");
                    // The pause lets b's update be queued before c's, so c's counts as the later
                    // one.
                    Thread.Sleep(200);
                }
                // b is refused at once, while c gets its OK only after a's DONE releases the copy.
                Assert.Equal("ERROR superseded by a later update", b.Read());
                Assert.StartsWith("LOCKED ", a.Ask("DONE 45001"));
                Assert.Equal("OK", c.Read());
                Assert.True(File.Exists(Path.Combine(actual, "c.dic")));
            }
        }

        [Fact]
        public void DeletedRemovesDictionary()
        {
            string actual = mServer.MakeDic(50001);
            string id;
            using (var c = Locked(50001, "W", out id))
            {
                Assert.Equal("OK", c.Ask("DELETED 50001"));
                Assert.False(Directory.Exists(actual));
            }
        }

        [Fact]
        public void UnlockReleasesTheLock()
        {
            mServer.MakeDic(60001);
            string id;
            using (var a = Locked(60001, "W", out id))
            using (var b = Hola())
            {
                // a holds a W lock, so b gets TIMEOUT after the short wait.
                Assert.Equal("TIMEOUT", b.Ask("LOCK 300 60001 W"));
                Assert.Equal("OK", a.Ask("UNLOCK"));
                Assert.StartsWith("LOCKED ", b.Ask("LOCK 5000 60001 W"));
            }
        }

        [Fact]
        public void AbortClosesAndResetsTheCache()
        {
            mServer.MakeDic(70001);
            string id;
            using (var a = Locked(70001, "R", out id))
            {
                a.Send("ABORT");
                // ABORT closes the connection; Read then returns null.
                Assert.Null(a.Read());
            }
            // after an abort the cache of this computer counts as stale again
            using (var b = Hola())
            {
                Assert.Equal("COPY 70001", b.Ask("LOCK 5000 70001 R"));
            }
        }

        [Fact]
        public void StatsAnswersStatusPage()
        {
            // The same port answers a plain STATS line and an HTTP GET with the status page.
            foreach (string cmd in new[] { "STATS", "GET / HTTP/1.0" })
            {
                string page = Admin(cmd);
                Assert.StartsWith("HTTP/1.0 200 OK", page);
                Assert.Contains("Listen Port:</th><td>" + mServer.Port, page);
                Assert.Contains("<h2>LockManager</h2>", page);
            }
            Assert.StartsWith("HTTP/1.0 404", Admin("GET /nothing HTTP/1.0"));
        }

        [Fact]
        public void DisconnectClosesTheClient()
        {
            using (var c = Connect())
            {
                // The second word of ALOHA is the client id used by DISCONNECT.
                string id = c.Ask("HOLA").Split(' ')[1];
                // Admin commands answer with an HTTP 302 redirect.
                Assert.StartsWith("HTTP/1.0 302 Found", Admin("DISCONNECT " + id));
                Assert.Null(c.Read());
            }
        }

        [Fact]
        public void ResetMakesTheCacheStale()
        {
            mServer.MakeDic(80001);
            string id;
            using (var c = Locked(80001, "R", out id))
            {
                Assert.Equal("OK", c.Ask("UNLOCK"));
                // RESET THIS comes over a separate admin connection while c stays connected.
                Assert.StartsWith("HTTP/1.0 302 Found", Admin("RESET THIS"));
                Assert.Equal("COPY 80001", c.Ask("LOCK 5000 80001 R"));
            }
        }

        [Fact]
        public void ReloadConfigReadsTheIniAgain()
        {
            mServer.WriteIni(20);
            Assert.StartsWith("HTTP/1.0 302 Found", Admin("GET /reloadconfig/ HTTP/1.0"));
            // The ini written with 20 shows up as a 20-second TICK timeout.
            Assert.Contains("TICK Timeout:</th><td>20 seconds", Admin("STATS"));
            // the restarted command log moved the old one aside under a time stamp
            Assert.NotEmpty(Directory.GetFiles(mServer.Dir, "*-*.command.log"));
        }

        [Fact]
        public void CommandsOutOfPlaceAnswerError()
        {
            using (var c = Hola())
            {
                // A command out of place is answered with ERROR, and the server closes the
                // connection.
                Assert.Equal("ERROR command UNLOCK is not valid now", c.Ask("UNLOCK"));
                Assert.Null(c.Read());
            }
            using (var c = Connect())
            {
                Assert.Equal("ERROR invalid did", c.Ask("LOCK 5000 99 R"));
            }
        }

        [Fact]
        public void QueuedLockOfDisconnectedClientIsDropped()
        {
            mServer.MakeDic(90001);
            string id;
            using (var a = Locked(90001, "W", out id))
            using (var b = Connect())
            {
                // a queued client is not read from, so it is dropped through DISCONNECT
                string bid = b.Ask("HOLA").Split(' ')[1];
                // Send, not Ask: no answer comes while the lock is queued, and the pause lets the
                // server queue it.
                b.Send("LOCK 60000 90001 W");
                Thread.Sleep(200);
                Assert.StartsWith("HTTP/1.0 302 Found", Admin("DISCONNECT " + bid));
                Assert.Null(b.Read());
                Assert.Equal("OK", a.Ask("UNLOCK"));
            }
            using (var c = Hola())
            {
                // The lock is free once a unlocks, so the dropped client's queued request is gone.
                Assert.StartsWith("LOCKED ", c.Ask("LOCK 3000 90001 W"));
            }
        }

        [Fact]
        public void OnceLockedDidCanBePrepared()
        {
            using (var c = Hola())
            {
                // A DID with no dictionary on the server answers REMOVE instead of COPY.
                Assert.Equal("REMOVE 95001", c.Ask("LOCK 5000 95001 R"));
                Assert.StartsWith("LOCKED ", c.Ask("DONE 95001"));
                Assert.Equal("OK", c.Ask("UNLOCK"));
                Assert.StartsWith("LOCKED ", c.Ask("LOCK 5000"));
                // PREPARE is accepted for a DID that was locked once.
                Assert.Equal("OK", c.Ask("PREPARE 95001"));
            }
        }
    }
}
