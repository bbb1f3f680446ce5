using System;
using System.Collections.Generic;
using System.IO;
using IQAPSVNService;
using MiroMex.DataModel;

namespace SVNServiceExample
{
    /// <summary>
    /// Example for 015_IQAPSVNService: works on repository 1 of an https SVN server the way the desktop
    /// client does: connect, check out, add, commit, lock, unlock, update and read the folder's log.
    /// Usage: SVNServiceExample.exe SERVER PORT WORKFOLDER
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            // Exit codes: 2 for wrong usage, 1 for a failed step (see Check), 0 when every step
            // succeeds.
            if (args.Length != 3)
            {
                Console.Error.WriteLine("usage: SVNServiceExample.exe SERVER PORT WORKFOLDER");
                return 2;
            }
            // Repository 1 is fixed here; a non-numeric PORT makes int.Parse throw before any
            // connection is tried.
            var manager = new SVNServiceManager(args[0], int.Parse(args[1]), 1);
            string wc = Path.GetFullPath(args[2]);
            string file = Path.Combine(wc, "example", "hello.txt");
            uint rc;
            long revision;

            Check("CheckSVNConnection", manager.CheckSVNConnection(out rc), rc);
            Check("CheckOut " + manager.GetSVNRepository() + " to " + wc, manager.CheckOut(wc, out rc), rc);
            // This must be tested before the append, because AppendAllText creates the file. Only
            // a new file goes through AddFile; an existing one is just modified.
            bool isNew = !File.Exists(file);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.AppendAllText(file, "hello at " + DateTime.Now.ToString("s") + Environment.NewLine);
            if (isNew)
                Check("AddFile example", manager.AddFile(Path.GetDirectoryName(file), out rc), rc);
            // The folder holding the file is committed, and revision receives the number of the
            // new revision.
            Check("CommitFile", manager.CommitFile(new List<string> { Path.GetDirectoryName(file) }, "example commit", out revision, out rc), rc);
            Console.WriteLine("  committed revision " + revision);
            // Lock and unlock run back to back. If the lock succeeds and the unlock fails, the
            // program exits with the file still locked.
            Check("LockFiles", manager.LockFiles(new List<string> { file }, out rc), rc);
            Check("UnlockFiles", manager.UnlockFiles(new List<string> { file }, out rc), rc);
            Check("UpdateFileData", manager.UpdateFileData(new List<string> { file }, out rc), rc);

            List<ObjectLogInfo> logs;
            Check("GetFolderLogs example", manager.GetFolderLogs("example", -1, out logs, out rc), rc);
            foreach (var log in logs)
                Console.WriteLine("  r" + log.Revision + " " + log.Action + " " + log.Time.ToString("s") + " " + log.LogMessage);
            return 0;
        }

        /// <summary>
        /// On any failed step the process ends with exit code 1, so no later step runs; the result
        /// code is printed only on failure.
        /// </summary>
        private static void Check(string job, bool result, uint resultCode)
        {
            Console.WriteLine(job + ": " + (result ? "OK" : "failed, result code " + resultCode));
            if (!result)
                Environment.Exit(1);
        }
    }
}
