using System.Collections.Generic;
using System.IO;
using IQAPSVNServerService;
using Xunit;

namespace SVNService.Tests
{
    /// <summary>014 SVNServerServices against the https server (repository 2, so 015's tests keep repository 1).</summary>
    [Collection("svn")]
    public class SVNServerServicesTests
    {
        private readonly SvnServerFixture m_server;

        public SVNServerServicesTests(SvnServerFixture server)
        {
            m_server = server;
        }

        /// <summary>
        /// Checks out repository 2 into wc014 on the first call and reuses it after that. Each call
        /// rewrites the same file and commits it, so every call adds exactly one revision. The file
        /// name holds '%' and '#' so that the export must handle characters that need escaping in
        /// URLs.
        /// </summary>
        private long Commit(string content)
        {
            string wc = Path.Combine(m_server.Dir, "wc014");
            if (!Directory.Exists(wc))
                m_server.Svn("checkout", m_server.Url("fenreVia2"), wc);
            Directory.CreateDirectory(Path.Combine(wc, "dir"));
            File.WriteAllText(Path.Combine(wc, "dir", "a%#.txt"), content);
            // --force lets the add succeed on the second call, when the folder and the file are
            // already versioned.
            m_server.Svn("add", "--force", wc);
            m_server.Svn("commit", "-m", content, wc);
            // Updating brings the working copy to the new head before the next commit is made from
            // it.
            m_server.Svn("update", wc);
            long revision;
            Assert.True(new SVNServerServices().GetLastedRevision(2, out revision));
            return revision;
        }

        [Fact]
        public void GetLastedRevisionAndExportAtRevision()
        {
            long first = Commit("one");
            long second = Commit("two");
            Assert.Equal(first + 1, second);

            string target = Path.Combine(m_server.Dir, "export014");
            Directory.CreateDirectory(target);
            var files = new List<string> { "/dir/a%#.txt" };
            Assert.True(new SVNServerServices().ExportFileFromSVN(files, target, first, 2));
            Assert.Equal("one", File.ReadAllText(Path.Combine(target, "a%#.txt")));
            Assert.True(new SVNServerServices().ExportFileFromSVN(files, target, second, 2, true));
            // With the extra true argument, the export goes into a subfolder "1" of the target
            // instead of the target itself.
            Assert.Equal("two", File.ReadAllText(Path.Combine(target, "1", "a%#.txt")));
        }

        [Fact]
        public void AcceptsCertificateOfUnknownAuthority()
        {
            // 014's trust handler accepts the self-made certificate even where svn does not trust its CA.
            string home = System.Environment.GetEnvironmentVariable("HOME");
            try
            {
                // This HOME has no .subversion/servers, so svn has no ssl-authority-files entry
                // for the test CA.
                System.Environment.SetEnvironmentVariable("HOME", Path.Combine(m_server.Dir, "untrusting-home"));
                long revision;
                Assert.True(new SVNServerServices().GetLastedRevision(2, out revision));
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("HOME", home);
            }
        }

        [Fact]
        public void UnreachableServerOrMissingFileFails()
        {
            long revision;
            string target = Path.Combine(m_server.Dir, "export014-missing");
            Directory.CreateDirectory(target);
            Assert.False(new SVNServerServices().ExportFileFromSVN(new List<string> { "/no/such.txt" }, target, 1, 2));
            try
            {
                // Nothing listens on port 1. The finally block restores the fixture's port so that
                // later tests in the collection still reach the server.
                SvnServerFixture.SetServerPort(1);
                Assert.False(new SVNServerServices().GetLastedRevision(2, out revision));
                // A failed query sets the revision to -1.
                Assert.Equal(-1L, revision);
            }
            finally
            {
                SvnServerFixture.SetServerPort(m_server.Port);
            }
        }
    }
}
