using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IQAPSVNService;
using MiroMex.DataModel;
using MiroMex.Def.common;
using Xunit;

namespace SVNService.Tests
{
    /// <summary>015 SVNServiceManager's working-copy jobs against repository 1 of the https server.</summary>
    [Collection("svn")]
    public class SVNServiceManagerTests
    {
        private const uint OK = 1u;
        private readonly SvnServerFixture m_server;

        public SVNServiceManagerTests(SvnServerFixture server)
        {
            m_server = server;
        }

        /// <summary>
        /// A port of 0 means the fixture's server. The third argument selects repository 1.
        /// </summary>
        private SVNServiceManager Manager(int port = 0)
        {
            return new SVNServiceManager("localhost", port == 0 ? m_server.Port : port, 1);
        }

        /// <summary>Checks out repository 1 (depth empty, as the client does) into a new folder.</summary>
        private string CheckOut(SVNServiceManager manager, string name)
        {
            string wc = Path.Combine(m_server.Dir, name);
            uint rc;
            Assert.True(manager.CheckOut(wc, out rc));
            Assert.Equal(OK, rc);
            Assert.True(Directory.Exists(Path.Combine(wc, ".svn")));
            return wc;
        }

        /// <summary>Writes relative file "folder/file" in the working copy, adds the folder or the file and commits.</summary>
        private long AddAndCommit(SVNServiceManager manager, string wc, string relative, string content)
        {
            string file = Path.Combine(wc, relative);
            string folder = Path.GetDirectoryName(file);
            bool newFolder = !Directory.Exists(folder);
            // newFolder is read before the folder is created. Otherwise a new folder would never
            // be seen as new.
            Directory.CreateDirectory(folder);
            File.WriteAllText(file, content);
            uint rc;
            // A new folder is added and committed as a whole, with its file inside it. In an
            // existing folder only the file is added and committed. The relative path also serves
            // as the log message.
            Assert.True(manager.AddFile(newFolder ? folder : file, out rc));
            long revision;
            Assert.True(manager.CommitFile(new List<string> { newFolder ? folder : file }, relative, out revision, out rc));
            Assert.Equal(OK, rc);
            return revision;
        }

        [Fact]
        public void CheckOutAddCommitAndRevisions()
        {
            var manager = Manager();
            uint rc;
            Assert.True(manager.CheckSVNConnection(out rc));
            string wc = CheckOut(manager, "wc-commit");
            long revision = AddAndCommit(manager, wc, "commit/a.txt", "one");
            Assert.True(revision > 0);

            long repo, work;
            Assert.True(manager.GetRepoFileRevision("commit/a.txt", out repo, out rc));
            Assert.Equal(revision, repo);
            Assert.True(manager.GetWorkAreaFileRevision(wc, "commit/a.txt", out work, out rc));
            Assert.Equal(revision, work);
            int status;
            File.WriteAllText(Path.Combine(wc, "commit", "a.txt"), "changed");
            Assert.True(manager.GetStatus(Path.Combine(wc, "commit", "a.txt"), out status, out rc));
            Assert.Equal(8, status); // SvnStatus.Modified

            // With the cache on, the repository revision is not asked again after a new commit.
            manager.ResetCacheSettings(SvnServiceManagerCache.GetRepoFileRevision);
            // This call fills the cache with the current revision, so the call after the next
            // commit gets that same value back.
            Assert.True(manager.GetRepoFileRevision("commit/a.txt", out repo, out rc));
            long next;
            Assert.True(manager.CommitFile(new List<string> { Path.Combine(wc, "commit", "a.txt") }, "two", out next, out rc));
            Assert.True(manager.GetRepoFileRevision("commit/a.txt", out repo, out rc));
            Assert.Equal(revision, repo);
            // 0 turns caching off, so the next call asks the server and sees the newer revision.
            manager.ResetCacheSettings(0);
            Assert.True(manager.GetRepoFileRevision("commit/a.txt", out repo, out rc));
            Assert.Equal(next, repo);

            // A second checkout into the same working copy is accepted; the other repository's is refused.
            Assert.True(manager.CheckOut(wc, out rc));
            // A manager for repository 2 must not take over a working copy checked out from
            // repository 1.
            Assert.False(new SVNServiceManager("localhost", m_server.Port, 2).CheckOut(wc, out rc));
            Assert.Equal(33554452u, rc); // RESULTCODE_ERROR_SVN_FOLDER_ALREADY_EXIST_ANOTHER
        }

        [Fact]
        public void UpdateConflictResolveAndRevert()
        {
            var a = Manager();
            var b = Manager();
            string wcA = CheckOut(a, "wc-conflict-a");
            string wcB = CheckOut(b, "wc-conflict-b");
            AddAndCommit(a, wcA, "conflict/c.txt", "base");
            string fileB = Path.Combine(wcB, "conflict", "c.txt");
            uint rc;
            // wcB was checked out before the file was committed. It needs UpdateInfo and then
            // UpdateFileData before fileB holds "base".
            Assert.True(b.UpdateInfo(wcB, out rc));
            Assert.Equal(OK, rc);
            Assert.True(b.UpdateFileData(new List<string> { fileB }, out rc));
            Assert.Equal("base", File.ReadAllText(fileB));

            string fileA = Path.Combine(wcA, "conflict", "c.txt");
            File.WriteAllText(fileA, "theirs");
            long revision;
            Assert.True(a.CommitFile(new List<string> { fileA }, "theirs", out revision, out rc));
            List<string> conflicts;
            File.WriteAllText(fileB, "mine");
            // fileB is edited locally on a base older than the repository head. It is listed as a
            // conflict and the check returns false.
            Assert.False(b.CheckFileRevision(new List<string> { fileB }, out conflicts, out rc));
            Assert.Equal(new[] { fileB }, conflicts);
            // UpdateLocal takes paths relative to the working copy root, not full paths.
            Assert.True(b.UpdateLocal(wcB, new List<string> { Path.Combine("conflict", "c.txt") }, out rc));

            int status;
            bool isConflict;
            Assert.True(b.GetStatus(fileB, out status, out rc));
            Assert.Equal(10, status); // SvnStatus.Conflicted
            Assert.True(b.IsConflictFile(fileB, out isConflict, out rc));
            Assert.True(isConflict);
            // Here choice 1 keeps the repository's text, "theirs". After resolving, the revision
            // check passes again.
            Assert.True(b.Resolve(new List<string> { fileB }, 1, out rc));
            Assert.Equal("theirs", File.ReadAllText(fileB));
            Assert.True(b.CheckFileRevision(new List<string> { fileB }, out conflicts, out rc));

            File.WriteAllText(fileB, "local edit");
            // Reverting with false puts the committed text back over the local edit.
            Assert.True(b.Revert(new List<string> { fileB }, false, out rc));
            Assert.Equal("theirs", File.ReadAllText(fileB));
        }

        [Fact]
        public void LockAndUnlock()
        {
            var a = Manager();
            var b = Manager();
            string wcA = CheckOut(a, "wc-lock-a");
            string wcB = CheckOut(b, "wc-lock-b");
            AddAndCommit(a, wcA, "lock/l.txt", "x");
            string fileA = Path.Combine(wcA, "lock", "l.txt");
            string fileB = Path.Combine(wcB, "lock", "l.txt");
            uint rc;
            Assert.True(b.UpdateFileData(new List<string> { fileB }, out rc));

            Assert.True(a.LockFiles(new List<string> { fileA }, out rc));
            // A's lock on the server blocks B until A unlocks.
            Assert.False(b.LockFiles(new List<string> { fileB }, out rc));
            Assert.True(a.UnlockFiles(new List<string> { fileA }, out rc));
            Assert.True(b.LockFiles(new List<string> { fileB }, out rc));
            Assert.True(b.UnlockFiles(new List<string> { fileB }, out rc));

            bool versioned, needUpdate;
            Assert.False(a.IsFileLockedByAnotherProcess(fileA, out versioned));
            // FileShare.None keeps an exclusive handle open, and that is what the check detects.
            // The file is versioned and already at head, so it needs no update.
            using (new FileStream(fileA, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                Assert.True(a.IsFileLockedByAnotherProcess(fileA, out versioned, out needUpdate));
                Assert.True(versioned);
                Assert.False(needUpdate);
            }
        }

        [Fact]
        public void CopyMoveDeleteAndRemoteMove()
        {
            var manager = Manager();
            string wc = CheckOut(manager, "wc-copy");
            AddAndCommit(manager, wc, "copy/a.txt", "a");
            uint rc;
            long revision;
            string b = Path.Combine(wc, "copy", "b.txt");
            string c = Path.Combine(wc, "copy", "c.txt");
            // The source is a repository-relative path, while the destination is a working copy
            // path.
            Assert.True(manager.CopyFile("copy/a.txt", b, false, out rc));
            Assert.True(manager.MoveFile(b, c, out rc));
            // Committing the folder sends the copy and the move together.
            Assert.True(manager.CommitFile(new List<string> { Path.Combine(wc, "copy") }, "copy", out revision, out rc));
            Assert.True(manager.DeleteFile(c, out rc));
            Assert.True(manager.CommitFile(new List<string> { Path.Combine(wc, "copy") }, "delete", out revision, out rc));
            // RemoteMove works on the repository directly, without the working copy, and commits
            // with "rename" as the log message.
            Assert.True(manager.RemoteMove("copy/a.txt", "copy/d.txt", "rename", out rc));

            bool exists;
            List<string> paths;
            Assert.True(manager.ExistsFile("copy/d.txt", out exists, out rc));
            Assert.True(exists);
            Assert.True(manager.ExistsFile("copy/a.txt", out exists, out rc));
            Assert.False(exists);
            Assert.True(manager.GetList("copy", false, out paths, out rc));
            Assert.Equal(new[] { "d.txt" }, paths);
            // revision still holds the delete commit's number, when copy/ held only a.txt.
            Assert.True(manager.GetList("copy", true, revision, out paths, out rc));
            Assert.Equal(new[] { "a.txt" }, paths);
            // The repository listing returns backslash paths rooted at the repository, unlike the
            // bare names that GetList returns.
            Assert.True(manager.GetRepoFileList("copy", true, 1, out paths, out rc));
            Assert.Equal(new[] { @"\copy\d.txt" }, paths);
            Assert.True(manager.GetRepoFileList("", false, 2, out paths, out rc));
            Assert.Contains(@"\copy", paths);
            SvnGetInfo info;
            Assert.True(manager.GetInfo("copy", out info, out rc));
            Assert.Equal(SvnGetInfo.NodeKindType.Directory, info.NodeKind);
            long latest;
            Assert.True(manager.GetLatestRepositoryRevision(out latest, out rc));
            // The remote move is the last commit, so the folder's latest change is also the
            // repository's latest revision.
            Assert.True(manager.GetLastedRevisionOfFolder("copy", out revision, out rc));
            Assert.Equal(latest, revision);
        }

        [Fact]
        public void GetLocalChangePath()
        {
            var manager = Manager();
            string wc = CheckOut(manager, "wc-local");
            AddAndCommit(manager, wc, "local/m.txt", "m");
            AddAndCommit(manager, wc, "local/d.txt", "d");
            string folder = Path.Combine(wc, "local");
            File.WriteAllText(Path.Combine(folder, "m.txt"), "modified");
            File.Delete(Path.Combine(folder, "d.txt"));
            File.WriteAllText(Path.Combine(folder, "n.txt"), "new");
            List<string> deleted, added, edited;
            // A versioned file missing from disk counts as deleted, an unversioned file as added
            // and a changed file as edited.
            manager.GetLocalChangePath(folder, out deleted, out added, out edited);
            Assert.Equal(new[] { Path.Combine(folder, "d.txt") }, deleted);
            Assert.Equal(new[] { Path.Combine(folder, "n.txt") }, added);
            Assert.Equal(new[] { Path.Combine(folder, "m.txt") }, edited);
        }

        [Fact]
        public void PropertiesAndExport()
        {
            var manager = Manager();
            string wc = CheckOut(manager, "wc-prop");
            long first = AddAndCommit(manager, wc, "prop/p.txt", "first");
            string file = Path.Combine(wc, "prop", "p.txt");
            uint rc;
            long revision;
            Assert.True(manager.SetProperty(file, "fenrevia:state", "1", out rc));
            // Depth infinity also puts the property on the files below the folder, which is how
            // p.txt gets "fenrevia:tree".
            Assert.True(manager.SetProperty_DepthInfinity(Path.Combine(wc, "prop"), "fenrevia:tree", "t", out rc));
            File.WriteAllText(file, "second");
            Assert.True(manager.CommitFile(new List<string> { Path.Combine(wc, "prop") }, "props", out revision, out rc));

            string value;
            Assert.True(manager.GetProperty("prop/p.txt", "fenrevia:state", out value, out rc));
            Assert.Equal("1", value);
            Assert.True(manager.GetProperty("prop/p.txt", "fenrevia:tree", out value, out rc));
            Assert.Equal("t", value);
            // An empty path with a revision reads a revision property. svn:log holds that commit's
            // message.
            Assert.True(manager.GetRevisionProperty("", revision, "svn:log", out value, out rc));
            Assert.Equal("props", value);

            string output = Path.Combine(m_server.Dir, "export015");
            Directory.CreateDirectory(output);
            Assert.True(manager.Export("prop/p.txt", output, first, false, out rc));
            Assert.Equal("first", File.ReadAllText(Path.Combine(output, "p.txt")));
            // -1 exports the head revision and overwrites the earlier export.
            Assert.True(manager.Export("prop/p.txt", output, -1, false, out rc));
            Assert.Equal("second", File.ReadAllText(Path.Combine(output, "p.txt")));
        }

        [Fact]
        public void Logs()
        {
            var manager = Manager();
            string wc = CheckOut(manager, "wc-log");
            long added = AddAndCommit(manager, wc, "log/o.fenrevia", "v1");
            string file = Path.Combine(wc, "log", "o.fenrevia");
            File.WriteAllText(file, "v2");
            uint rc;
            long modified;
            Assert.True(manager.CommitFile(new List<string> { file }, "modify", out modified, out rc), "CommitFile");

            System.Collections.ObjectModel.Collection<SharpSvn.SvnLogEventArgs> logs;
            Assert.True(manager.GetLog("log", added, out logs, out rc), "GetLog");
            // The log comes back newest first and stops at the given start revision.
            Assert.Equal(new[] { modified, added }, logs.Select(l => l.Revision));

            List<ObjectLogInfo> objectLogs;
            Assert.True(manager.GetObjectLogs("/log/o.fenrevia", new ObjectDetail(), -1, 0, out objectLogs, out rc), "GetObjectLogs");
            // Actions are reported as capitalised words, newest first.
            Assert.Equal(new[] { "Modify", "Add" }, objectLogs.Select(l => l.Action));
            Assert.Equal("modify", objectLogs[0].LogMessage);

            List<ObjectLogInfo> folderLogs;
            Assert.True(manager.GetFolderLogs("log", -1, out folderLogs, out rc), "GetFolderLogs");
            Assert.Equal(new[] { modified, added }, folderLogs.Select(l => l.Revision));
            Assert.True(manager.GetFolderDetailLogs("log", added, out folderLogs, out rc), "GetFolderDetailLogs");
            // The entries are sorted before comparing, so only the set of paths is checked, not
            // their order.
            Assert.Equal(new[] { "/log", "/log/o.fenrevia" }, folderLogs.Select(l => l.Path).OrderBy(p => p));

            List<string> conflicts;
            Assert.True(manager.CheckFenreviaRevision(new List<string> { file }, out conflicts, out rc), "CheckFenreviaRevision");

            string source, target;
            List<ObjectLogInfo> diff;
            Assert.True(manager.GetSVNVerifyResult(added, modified, out source, out target, out diff, out rc), "GetSVNVerifyResult");
            Assert.Equal("log", source);
            // A change within the verified range is reported as "1_Modify".
            Assert.Equal(new[] { "1_Modify" }, diff.Where(d => d.Path == "/log/o.fenrevia").Select(d => d.Action));
        }

        [Fact]
        public void CleanUpAndPureSvnCommit()
        {
            var manager = Manager();
            string wc = CheckOut(manager, "wc-clean");
            AddAndCommit(manager, wc, "clean/k.txt", "k");
            uint rc;
            Assert.True(manager.CleanUp(wc, out rc));
            Assert.True(manager.TryCleanUp(out rc));
            File.WriteAllText(Path.Combine(wc, "clean", "unversioned.txt"), "u");
            // Unlike CleanUp, CleanUpSVN also deletes unversioned files.
            Assert.True(manager.CleanUpSVN(wc, out rc));
            Assert.False(File.Exists(Path.Combine(wc, "clean", "unversioned.txt")));

            // PureSVN (internal) commits through the svn program itself.
            File.WriteAllText(Path.Combine(wc, "clean", "k.txt"), "pure");
            // PureSVN is internal, so it is created and called through reflection. true allows its
            // non-public constructor.
            Type pure = typeof(SVNServiceManager).Assembly.GetType("IQAPSVNService.PureSVN");
            using (var svn = (IDisposable)Activator.CreateInstance(pure, true))
            {
                // The last element is the out result code, which Invoke writes back into args.
                object[] args = { new List<string> { Path.Combine(wc, "clean", "k.txt") }, "pure", 0u };
                Assert.True((bool)pure.GetMethod("Commit").Invoke(svn, args));
                Assert.Equal(OK, (uint)args[2]);
            }
            long revision;
            Assert.True(manager.GetRepoFileRevision("clean/k.txt", out revision, out rc));
            string value;
            Assert.True(manager.GetRevisionProperty("", revision, "svn:log", out value, out rc));
            Assert.Equal("pure", value);
        }

        [Fact]
        public void RelocateHttpWorkingCopyToHttps()
        {
            // A working copy made over http is moved to https on the same server address.
            string dir = Path.Combine(m_server.Dir, "relocate-server");
            int port = SvnServerFixture.FreePort();
            // true serves plain http, so the checkout records an http URL.
            SvnServerFixture.StartServer(dir, port, true, "fenreVia");
            string wc = Path.Combine(m_server.Dir, "wc-relocate");
            string http = "http://localhost:" + port + "/svn/fenreVia";
            try
            {
                m_server.Svn("checkout", http, wc);
                SvnServerFixture.StopServer(dir);
                // The http server's folder has no certificates. The main server's CA and key pair
                // are copied in so that the https restart on the same port is trusted through the
                // ca.pem that HOME already names.
                File.Copy(Path.Combine(m_server.Dir, "ca.pem"), Path.Combine(dir, "ca.pem"), true);
                foreach (string name in new[] { "ca.key", "server.pem", "server.key" })
                    File.Copy(Path.Combine(m_server.Dir, name), Path.Combine(dir, name), true);
                SvnServerFixture.StartServer(dir, port, false, "fenreVia");
                var manager = Manager();
                // Relocate gets the old http URL. The working copy ends up on https with a
                // trailing slash.
                manager.Relocate(wc, http);
                string url;
                manager.GetRepositoryUrl(wc, out url);
                Assert.Equal("https://localhost:" + port + "/svn/fenreVia/", url);
            }
            finally
            {
                SvnServerFixture.StopServer(dir);
            }
        }

        [Fact]
        public void ErrorPaths()
        {
            uint rc;
            // An unreachable server.
            Assert.False(Manager(SvnServerFixture.FreePort()).CheckSVNConnection(out rc));
            Assert.Equal(33554433u, rc); // RESULTCODE_ERROR_NETWORK
            // A path outside any working copy.
            string outside = Path.Combine(m_server.Dir, "not-a-wc");
            Directory.CreateDirectory(outside);
            Assert.False(Manager().UpdateFileData(new List<string> { Path.Combine(outside, "f.txt") }, out rc));
            Assert.Equal(33554455u, rc); // RESULTCODE_ERROR_SVN_NOT_WORKING_COPY
            // For a folder that is not a working copy, CleanUp gives a warning code, while
            // UpdateFileData gives an error code.
            Assert.False(Manager().CleanUp(outside, out rc));
            Assert.Equal(16777239u, rc); // RESULTCODE_WARNING_SVN_NOT_WORKING_COPY
            // A wrong password.
            try
            {
                // The client reads its password from this file. A wrong one is reported with the
                // same network code as an unreachable server.
                SvnServerFixture.WritePassword("Client", "Wr0ngPwd");
                Assert.False(Manager().CheckSVNConnection(out rc));
                Assert.Equal(33554433u, rc);
            }
            finally
            {
                SvnServerFixture.WritePassword("Client", SvnServerFixture.Password);
            }
            // A server certificate the machine does not trust is refused by the client's trust handler.
            string home = Environment.GetEnvironmentVariable("HOME");
            try
            {
                // outside has no .subversion folder, so svn is given no trusted CA.
                Environment.SetEnvironmentVariable("HOME", outside);
                Assert.False(Manager().CheckSVNConnection(out rc));
            }
            finally
            {
                Environment.SetEnvironmentVariable("HOME", home);
            }
        }
    }
}
