using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using FENREVIAServerLogic;
using MiroMex.DataModel;
using SVNService.Tests;
using Xunit;

namespace ServerLogic.Tests
{
    /// <summary>
    /// Shares one SvnServerFixture with the other "svn" classes.
    /// </summary>
    [Collection("svn")]
    public class SvnJobsTests
    {
        private readonly SvnServerFixture m_svn;

        public SvnJobsTests(SvnServerFixture svn)
        {
            m_svn = svn;
        }

        private long Commit(string wc, string message)
        {
            // Takes N from svn's "Committed revision N" output. If nothing was committed the group
            // is empty and long.Parse throws.
            return long.Parse(Regex.Match(m_svn.Svn("commit", wc, "-m", message), @"Committed revision (\d+)").Groups[1].Value);
        }

        [Fact]
        public void AnalyzeRevisionLogInfoFromTagFiles_ReadsCommittedTagFilesAtRevision()
        {
            // A fresh working copy under a random name avoids clashing with checkouts left by
            // earlier runs.
            string dir = Path.Combine(m_svn.Dir, "wc" + Guid.NewGuid().ToString("N"));
            m_svn.Svn("checkout", m_svn.Url("fenreVia2"), dir);
            Directory.CreateDirectory(Path.Combine(dir, "log"));
            File.WriteAllBytes(Path.Combine(dir, "log", "a.fenrevia"), ServerFixture.ClientTagFile("first.gx3"));
            File.WriteAllBytes(Path.Combine(dir, "log", "b.fenrevia"), ServerFixture.ClientTagFile("other.gx3"));
            m_svn.Svn("add", Path.Combine(dir, "log"));
            long first = Commit(dir, "tags");
            // Only a.fenrevia changes, so b.fenrevia is identical at both revisions.
            File.WriteAllBytes(Path.Combine(dir, "log", "a.fenrevia"), ServerFixture.ClientTagFile("second.gx3"));
            long second = Commit(dir, "rename");

            // Repository paths, rooted with a leading slash.
            var paths = new List<string> { "/log/a.fenrevia", "/log/b.fenrevia" };
            List<ObjectOutline> outlines;
            // This manager is separate from ServerFixture's and ignores PGPORT.
            using (var logic = new ServerLogicManager(5432, 2))
            {
                // Reading at the first revision must give the old name, showing content is taken
                // at the requested revision.
                Assert.True(logic.AnalyzeRevisionLogInfoFromTagFiles(paths, first, out outlines));
                Assert.Equal(new[] { "first.gx3", "other.gx3" }, outlines.Select(o => o.ObjectName));
                Assert.Equal("GX Works3", outlines[0].DisplayObjectType);
                Assert.True(logic.AnalyzeRevisionLogInfoFromTagFiles(paths, second, out outlines));
                Assert.Equal(new[] { "second.gx3", "other.gx3" }, outlines.Select(o => o.ObjectName));
            }
        }

        [Fact]
        public void AnalyzeRevisionLogInfoFromTagFiles_UnreachableServerOrNoPaths_False()
        {
            List<ObjectOutline> outlines;
            using (var logic = new ServerLogicManager(5432, 2))
            {
                // An empty path list returns false.
                Assert.False(logic.AnalyzeRevisionLogInfoFromTagFiles(new List<string>(), 1, out outlines));
                try
                {
                    // Points the SVN port at one nobody listens on. The finally restores it,
                    // because the setting is shared and later svn tests would fail otherwise.
                    SvnServerFixture.SetServerPort(SvnServerFixture.FreePort());
                    Assert.False(logic.AnalyzeRevisionLogInfoFromTagFiles(new List<string> { "/log/a.fenrevia" }, 1, out outlines));
                    // On failure outlines is empty, not null.
                    Assert.Empty(outlines);
                }
                finally
                {
                    SvnServerFixture.SetServerPort(m_svn.Port);
                }
            }
        }
    }
}
