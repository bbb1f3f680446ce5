// Stand-in for SharpSvn's SvnClient, written for this project (the served SharpSvn is a Windows
// mixed-mode assembly that does not load here). Every command runs Debian's `svn` command line client
// (package subversion) and reads its `--xml` output where it has one: info, status, list, log,
// propget, proplist and diff --summarize; checkout, update, commit, add, delete, copy, move, lock,
// unlock, resolve, revert, cleanup, relocate, export and propset run the command of the same name.
// The credentials set in Authentication.DefaultCredentials are passed on each run (--no-auth-cache);
// when svn does not trust the server certificate, the failures it names go to the
// SslServerTrustHandlers, and only failures they accept are passed over (--trust-server-cert-failures). A failed run throws the SvnException built from svn's error chain (see SvnException.cs).
// Working copy paths are handed on as full paths of this machine.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using SharpSvn.Security;

namespace SharpSvn
{
    public class SvnClient : IDisposable
    {
        private readonly SvnAuthentication m_authentication = new SvnAuthentication();
        private string m_trust;
        private string m_directory;

        public SvnAuthentication Authentication
        {
            get { return m_authentication; }
        }

        #region information

        public bool GetInfo(SvnTarget target, out SvnInfoEventArgs info)
        {
            if (target == null)
                throw new ArgumentNullException("target");
            info = ReadInfo((XmlElement)RunXml("info", "--xml", target.SvnArgument).SelectSingleNode("/info/entry"));
            return true;
        }

        public Uri GetRepositoryRoot(string path)
        {
            SvnInfoEventArgs info;
            return TryInfo(new SvnPathTarget(path), out info) ? info.RepositoryRoot : null;
        }

        public Uri GetUriFromWorkingCopy(string path)
        {
            SvnInfoEventArgs info;
            return TryInfo(new SvnPathTarget(path), out info) ? info.Uri : null;
        }

        public string GetWorkingCopyRoot(string path)
        {
            // The working copy root is the nearest folder holding the administrative area.
            for (string dir = Path.GetFullPath(path); dir != null; dir = Path.GetDirectoryName(dir))
            {
                if (Directory.Exists(Path.Combine(dir, ".svn")))
                    return dir;
            }
            return null;
        }

        public bool TryGetRepositoryId(string path, out Guid id)
        {
            return TryGetRepositoryId(new SvnPathTarget(path), out id);
        }

        public bool TryGetRepositoryId(Uri uri, out Guid id)
        {
            return TryGetRepositoryId(new SvnUriTarget(uri), out id);
        }

        private bool TryGetRepositoryId(SvnTarget target, out Guid id)
        {
            SvnInfoEventArgs info;
            id = TryInfo(target, out info) ? info.RepositoryId : Guid.Empty;
            return id != Guid.Empty;
        }

        private bool TryInfo(SvnTarget target, out SvnInfoEventArgs info)
        {
            try
            {
                return GetInfo(target, out info);
            }
            catch (SvnException)
            {
                info = null;
                return false;
            }
        }

        public bool GetStatus(string path, out Collection<SvnStatusEventArgs> statuses)
        {
            statuses = new Collection<SvnStatusEventArgs>();
            foreach (XmlElement entry in RunXml("status", "--xml", P(path)).SelectNodes("/status/target/entry"))
            {
                var wc = (XmlElement)entry.SelectSingleNode("wc-status");
                statuses.Add(new SvnStatusEventArgs
                {
                    FullPath = entry.GetAttribute("path"),
                    LocalNodeStatus = Status(wc.GetAttribute("item")),
                    Conflicted = wc.GetAttribute("item") == "conflicted" || wc.GetAttribute("props") == "conflicted" || wc.GetAttribute("tree-conflicted") == "true",
                });
            }
            return true;
        }

        public bool GetList(SvnTarget target, out Collection<SvnListEventArgs> list)
        {
            return GetList(target, new SvnListArgs(), out list);
        }

        public bool GetList(SvnTarget target, SvnListArgs args, out Collection<SvnListEventArgs> list)
        {
            // svn list first: a missing path fails there as in the library (SVN_ERR_FS_NOT_FOUND).
            // Like the library, the list starts with the target itself (Path "").
            XmlDocument entries = RunXml("list", "--xml", "--depth", Depth(args.Depth), target.SvnArgument);
            SvnInfoEventArgs info;
            GetInfo(target, out info);
            string basePath = "/" + Uri.UnescapeDataString(info.Uri.AbsoluteUri.Substring(info.RepositoryRoot.AbsoluteUri.Length - 1)).Trim('/');
            list = new Collection<SvnListEventArgs>();
            list.Add(new SvnListEventArgs
            {
                Path = string.Empty,
                Name = basePath.Substring(basePath.LastIndexOf('/') + 1),
                BasePath = basePath,
                Entry = new SvnDirEntry { NodeKind = info.NodeKind },
            });
            if (info.NodeKind != SvnNodeKind.Directory)
                return true;
            foreach (XmlElement entry in entries.SelectNodes("/lists/list/entry"))
            {
                string name = entry.SelectSingleNode("name").InnerText;
                list.Add(new SvnListEventArgs
                {
                    Path = name,
                    Name = name.Substring(name.LastIndexOf('/') + 1),
                    BasePath = basePath,
                    Entry = new SvnDirEntry { NodeKind = Kind(entry.GetAttribute("kind")) },
                });
            }
            return true;
        }

        public bool GetLog(Uri target, out Collection<SvnLogEventArgs> logItems)
        {
            return GetLog(target, new SvnLogArgs(), out logItems);
        }

        public bool GetLog(Uri target, SvnLogArgs args, out Collection<SvnLogEventArgs> logItems)
        {
            return GetLog(new SvnUriTarget(target), args, out logItems);
        }

        public bool GetLog(string targetPath, SvnLogArgs args, out Collection<SvnLogEventArgs> logItems)
        {
            return GetLog(new SvnPathTarget(targetPath), args, out logItems);
        }

        private bool GetLog(SvnTarget target, SvnLogArgs args, out Collection<SvnLogEventArgs> logItems)
        {
            var arguments = new List<string> { "log", "--xml", "--verbose", "-r", Range(args.Start, args.End, target.IsUri ? "HEAD" : "BASE", "0") };
            if (args.Limit > 0)
                arguments.AddRange(new[] { "--limit", args.Limit.ToString(CultureInfo.InvariantCulture) });
            arguments.Add(target.SvnArgument);
            logItems = new Collection<SvnLogEventArgs>();
            foreach (XmlElement entry in RunXml(arguments.ToArray()).SelectNodes("/log/logentry"))
            {
                var log = new SvnLogEventArgs
                {
                    Revision = Number(entry.GetAttribute("revision")),
                    Time = Date(Text(entry, "date")),
                    LogMessage = Text(entry, "msg"),
                    ChangedPaths = new Collection<SvnChangeItem>(),
                };
                foreach (XmlElement path in entry.SelectNodes("paths/path"))
                {
                    log.ChangedPaths.Add(new SvnChangeItem
                    {
                        Path = path.InnerText,
                        Action = Action(path.GetAttribute("action")),
                        NodeKind = Kind(path.GetAttribute("kind")),
                        CopyFromPath = path.HasAttribute("copyfrom-path") ? path.GetAttribute("copyfrom-path") : null,
                        CopyFromRevision = path.HasAttribute("copyfrom-rev") ? Number(path.GetAttribute("copyfrom-rev")) : -1,
                    });
                }
                logItems.Add(log);
            }
            return true;
        }

        public bool GetFileVersions(SvnTarget target, out Collection<SvnFileVersionEventArgs> list)
        {
            // The versions of the file from the one its working copy holds up to HEAD.
            SvnInfoEventArgs info;
            GetInfo(target, out info);
            list = new Collection<SvnFileVersionEventArgs>();
            foreach (XmlElement entry in RunXml("log", "--xml", "--quiet", "-r", info.LastChangeRevision.ToString(CultureInfo.InvariantCulture) + ":HEAD", info.Uri.AbsoluteUri + "@HEAD").SelectNodes("/log/logentry"))
                list.Add(new SvnFileVersionEventArgs { Revision = Number(entry.GetAttribute("revision")) });
            return true;
        }

        public bool GetDiffSummary(SvnTarget from, SvnTarget to, out Collection<SvnDiffSummaryEventArgs> list)
        {
            list = new Collection<SvnDiffSummaryEventArgs>();
            string fromPrefix = from.SvnArgument;
            if (fromPrefix.Contains("@"))
                fromPrefix = fromPrefix.Substring(0, fromPrefix.LastIndexOf('@'));
            fromPrefix = Uri.UnescapeDataString(fromPrefix.TrimEnd('/')) + "/";
            foreach (XmlElement path in RunXml("diff", "--summarize", "--xml", "--old=" + from.SvnArgument, "--new=" + to.SvnArgument).SelectNodes("/diff/paths/path"))
            {
                string text = Uri.UnescapeDataString(path.InnerText);
                list.Add(new SvnDiffSummaryEventArgs
                {
                    Path = text.StartsWith(fromPrefix, StringComparison.Ordinal) ? text.Substring(fromPrefix.Length) : text,
                    DiffKind = path.GetAttribute("item") == "added" ? SvnDiffKind.Added : path.GetAttribute("item") == "deleted" ? SvnDiffKind.Deleted
                             : path.GetAttribute("item") == "modified" ? SvnDiffKind.Modified : SvnDiffKind.Normal,
                });
            }
            return true;
        }

        #endregion

        #region properties

        public bool GetProperty(SvnTarget target, string propertyName, out string value)
        {
            value = ReadProperty(RunXmlAllowMissingProperty("propget", "--xml", propertyName, target.SvnArgument));
            return true;
        }

        public bool GetRevisionProperty(SvnTarget target, SvnRevision revision, string propertyName, out string value)
        {
            string url = target.SvnArgument;
            if (target.IsUri && target.Revision.IsSet)
                url = url.Substring(0, url.LastIndexOf('@'));
            value = ReadProperty(RunXmlAllowMissingProperty("propget", "--xml", "--revprop", "-r", revision.SvnArgument, propertyName, url));
            return true;
        }

        public bool SetProperty(string target, string propertyName, string value)
        {
            return SetProperty(target, propertyName, value, new SvnSetPropertyArgs());
        }

        public bool SetProperty(string target, string propertyName, string value, SvnSetPropertyArgs args)
        {
            Run("propset", "--depth", Depth(args.Depth), propertyName, value ?? string.Empty, P(target));
            return true;
        }

        public bool GetInheritedPropertyList(string target, out Collection<SvnInheritedPropertyListEventArgs> list)
        {
            list = new Collection<SvnInheritedPropertyListEventArgs>();
            // Each entry gets only its Path in this stub, while SharpSvn also fills in the
            // Properties found at that path.
            foreach (XmlElement node in RunXml("proplist", "--xml", "--show-inherited-props", P(target)).SelectNodes("/properties/target"))
                list.Add(new SvnInheritedPropertyListEventArgs { Path = node.GetAttribute("path") });
            return true;
        }

        private static string ReadProperty(XmlDocument xml)
        {
            var node = xml == null ? null : xml.SelectSingleNode("/properties//property");
            return node == null ? null : node.InnerText;
        }

        #endregion

        #region working copy

        public bool CheckOut(SvnUriTarget url, string path, SvnCheckOutArgs args)
        {
            Run("checkout", "--depth", Depth(args.Depth), url.SvnArgument, P(path));
            return true;
        }

        public bool Update(string path)
        {
            return Update(new[] { path }, new SvnUpdateArgs());
        }

        public bool Update(ICollection<string> paths)
        {
            return Update(paths, new SvnUpdateArgs());
        }

        public bool Update(ICollection<string> paths, SvnUpdateArgs args)
        {
            var arguments = new List<string> { "update", "--accept", "postpone" };
            if (args.Depth != SvnDepth.Unknown)
                arguments.AddRange(new[] { args.KeepDepth ? "--set-depth" : "--depth", Depth(args.Depth) });
            if (args.AllowObstructions)
                arguments.Add("--force");
            if (args.AddsAsModifications)
                arguments.Add("--adds-as-modification");
            // svn's command line refuses a path named like its administrative area (E200025), which the
            // library updates as any path the repository does not hold: svn gets it as "." from inside it.
            string admin = paths.FirstOrDefault(p => Path.GetFileName(Path.GetFullPath(p).TrimEnd(Path.DirectorySeparatorChar)) == ".svn");
            arguments.AddRange(paths.Select(p => p == admin ? "." : P(p)));
            m_directory = admin == null ? null : Path.GetFullPath(admin);
            try
            {
                Run(arguments.ToArray());
            }
            finally
            {
                m_directory = null;
            }
            return true;
        }

        public bool Add(string path, SvnDepth depth)
        {
            if (depth == SvnDepth.Unknown)
                Run("add", P(path));
            else
                Run("add", "--depth", Depth(depth), P(path));
            return true;
        }

        public bool Delete(string path)
        {
            return Delete(path, new SvnDeleteArgs());
        }

        public bool Delete(string path, SvnDeleteArgs args)
        {
            var arguments = new List<string> { "delete" };
            if (args.Force)
                arguments.Add("--force");
            if (args.KeepLocal)
                arguments.Add("--keep-local");
            arguments.Add(P(path));
            Run(arguments.ToArray());
            return true;
        }

        public bool Copy(SvnTarget source, string toPath, SvnCopyArgs args)
        {
            if (args.CreateParents)
                Run("copy", "--parents", source.SvnArgument, P(toPath));
            else
                Run("copy", source.SvnArgument, P(toPath));
            return true;
        }

        /// <summary>
        /// args is not used in this stub, so CreateParents and the other move options have no
        /// effect, unlike SharpSvn, which applies them.
        /// </summary>
        public bool Move(string sourcePath, string toPath, SvnMoveArgs args)
        {
            Run("move", P(sourcePath), P(toPath));
            return true;
        }

        /// <summary>
        /// Only LogMessage is taken from args here, while SharpSvn also applies its other move
        /// options, such as CreateParents.
        /// </summary>
        public bool RemoteMove(Uri sourceUri, Uri toUri, SvnMoveArgs args)
        {
            Run("move", "-m", args.LogMessage ?? string.Empty, sourceUri.AbsoluteUri, toUri.AbsoluteUri);
            return true;
        }

        public bool Commit(ICollection<string> paths, SvnCommitArgs args, out SvnCommitResult result)
        {
            var arguments = new List<string> { "commit", "-m", args.LogMessage ?? string.Empty };
            arguments.AddRange(paths.Select(P));
            Match committed = Regex.Match(Run(arguments.ToArray()), @"Committed revision (\d+)\.");
            // Nothing to commit gives no result, as in the library.
            result = committed.Success ? new SvnCommitResult { Revision = Number(committed.Groups[1].Value) } : null;
            return true;
        }

        public bool Resolve(string path, SvnAccept choice)
        {
            return Resolve(path, choice, new SvnResolveArgs());
        }

        public bool Resolve(string path, SvnAccept choice, SvnResolveArgs args)
        {
            Run("resolve", "--accept", Accept(choice), "--depth", Depth(args.Depth), P(path));
            return true;
        }

        public bool Revert(ICollection<string> paths)
        {
            return Revert(paths, new SvnRevertArgs());
        }

        public bool Revert(ICollection<string> paths, SvnRevertArgs args)
        {
            var arguments = new List<string> { "revert", "--depth", Depth(args.Depth) };
            arguments.AddRange(paths.Select(P));
            Run(arguments.ToArray());
            return true;
        }

        public bool CleanUp(string path)
        {
            Run("cleanup", P(path));
            return true;
        }

        public bool Relocate(string path, Uri from, Uri to)
        {
            Run("relocate", from.AbsoluteUri, to.AbsoluteUri, P(path));
            return true;
        }

        /// <summary>
        /// args is not used in this stub, so no lock comment or lock stealing reaches svn, unlike
        /// SharpSvn, which applies SvnLockArgs' Comment and StealLock.
        /// </summary>
        public bool Lock(ICollection<string> paths, SvnLockArgs args)
        {
            var arguments = new List<string> { "lock" };
            arguments.AddRange(paths.Select(P));
            Run(arguments.ToArray());
            return true;
        }

        public bool Unlock(string path)
        {
            return Unlock(new[] { path });
        }

        public bool Unlock(ICollection<string> paths)
        {
            var arguments = new List<string> { "unlock" };
            arguments.AddRange(paths.Select(P));
            Run(arguments.ToArray());
            return true;
        }

        public bool Export(SvnTarget from, string toPath)
        {
            return Export(from, toPath, new SvnExportArgs());
        }

        public bool Export(SvnTarget from, string toPath, SvnExportArgs args)
        {
            if (from == null)
                throw new ArgumentNullException("from");
            // A path ending in a separator names the folder to export into.
            if (toPath.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                Directory.CreateDirectory(toPath);
            if (args.Overwrite)
                Run("export", "--force", from.SvnArgument, P(toPath));
            else
                Run("export", from.SvnArgument, P(toPath));
            return true;
        }

        #endregion

        #region svn command line

        private XmlDocument RunXml(params string[] arguments)
        {
            var xml = new XmlDocument();
            xml.LoadXml(Run(arguments));
            return xml;
        }

        private XmlDocument RunXmlAllowMissingProperty(params string[] arguments)
        {
            try
            {
                return RunXml(arguments);
            }
            catch (SvnException ex)
            {
                // W200017: the property is not set, which the library reports as a null value.
                if (ex.SubversionErrorCode == 200017)
                    return null;
                throw;
            }
        }

        private string Run(params string[] arguments)
        {
            string output, error;
            if (TryRun(arguments, out output, out error))
                return output;
            // A certificate svn does not trust (E230001) is offered to the trust handlers once with
            // the failures svn names; what they accept is passed over from then on.
            Match certificate = Regex.Match(error, @"E230001: Server SSL certificate verification failed: (.*)$", RegexOptions.Multiline);
            if (certificate.Success && m_trust == null)
            {
                m_trust = m_authentication.TrustArgument(certificate.Groups[1].Value);
                if (m_trust != null && TryRun(arguments, out output, out error))
                    return output;
            }
            throw SvnException.FromStandardError(error);
        }

        private bool TryRun(string[] arguments, out string output, out string error)
        {
            var args = new StringBuilder("--non-interactive --no-auth-cache");
            var credential = m_authentication.DefaultCredentials as NetworkCredential;
            if (credential != null)
                args.Append(" --username ").Append(Quote(credential.UserName)).Append(" --password ").Append(Quote(credential.Password));
            if (m_trust != null)
                args.Append(' ').Append(m_trust);
            foreach (var argument in arguments)
                args.Append(' ').Append(Quote(argument));

            var start = new ProcessStartInfo("svn", args.ToString())
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = Encoding.UTF8,
                StandardErrorEncoding = Encoding.UTF8,
            };
            if (m_directory != null)
                start.WorkingDirectory = m_directory;
            // svn's messages in English (read here), its file names in the machine's own character set.
            string all = start.EnvironmentVariables["LC_ALL"];
            if (!string.IsNullOrEmpty(all) && string.IsNullOrEmpty(start.EnvironmentVariables["LC_CTYPE"]))
                start.EnvironmentVariables["LC_CTYPE"] = all;
            start.EnvironmentVariables.Remove("LC_ALL");
            start.EnvironmentVariables["LC_MESSAGES"] = "C";
            using (var process = Process.Start(start))
            {
                var errorTask = process.StandardError.ReadToEndAsync();
                output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                error = errorTask.Result;
                // svn reports some failures (status of a folder outside a working copy) as warnings
                // with exit code 0; the library throws for them.
                return process.ExitCode == 0 && !Regex.IsMatch(error, @"^svn: (warning: )?[EW]\d{6}:", RegexOptions.Multiline);
            }
        }

        private static string Quote(string value)
        {
            return "\"" + (value ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        private static string P(string path)
        {
            return new SvnPathTarget(path).SvnArgument;
        }

        private static string Depth(SvnDepth depth)
        {
            switch (depth)
            {
                case SvnDepth.Empty: return "empty";
                case SvnDepth.Children: return "immediates";
                default: return "infinity";
            }
        }

        private static string Range(SvnRevision start, SvnRevision end, string defaultStart, string defaultEnd)
        {
            return (start.IsSet ? start.SvnArgument : defaultStart) + ":" + (end.IsSet ? end.SvnArgument : defaultEnd);
        }

        private static string Accept(SvnAccept choice)
        {
            switch (choice)
            {
                case SvnAccept.Merged: return "working";
                case SvnAccept.MineFull: return "mine-full";
                case SvnAccept.TheirsFull: return "theirs-full";
                default: return "postpone";
            }
        }

        private static SvnInfoEventArgs ReadInfo(XmlElement entry)
        {
            var commit = (XmlElement)entry.SelectSingleNode("commit");
            var root = entry.SelectSingleNode("repository/root");
            var uuid = entry.SelectSingleNode("repository/uuid");
            return new SvnInfoEventArgs(Number(entry.GetAttribute("revision")))
            {
                Uri = new Uri(Text(entry, "url")),
                NodeKind = Kind(entry.GetAttribute("kind")),
                RepositoryRoot = root == null ? null : new Uri(root.InnerText.TrimEnd('/') + "/"),
                RepositoryId = uuid == null ? Guid.Empty : new Guid(uuid.InnerText),
                LastChangeRevision = commit == null ? -1 : Number(commit.GetAttribute("revision")),
                Conflicted = entry.SelectSingleNode(".//conflict|.//tree-conflict") != null,
            };
        }

        private static string Text(XmlNode node, string path)
        {
            var child = node.SelectSingleNode(path);
            return child == null ? null : child.InnerText;
        }

        private static long Number(string text)
        {
            long value;
            return long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : -1;
        }

        private static DateTime Date(string text)
        {
            return text == null ? DateTime.MinValue : DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        }

        private static SvnNodeKind Kind(string kind)
        {
            return kind == "file" ? SvnNodeKind.File : kind == "dir" ? SvnNodeKind.Directory : kind == "none" ? SvnNodeKind.None : SvnNodeKind.Unknown;
        }

        private static SvnChangeAction Action(string action)
        {
            return action == "A" ? SvnChangeAction.Add : action == "D" ? SvnChangeAction.Delete
                 : action == "M" ? SvnChangeAction.Modify : action == "R" ? SvnChangeAction.Replace : SvnChangeAction.None;
        }

        private static SvnStatus Status(string item)
        {
            switch (item)
            {
                case "none": return SvnStatus.None;
                case "unversioned": return SvnStatus.NotVersioned;
                case "normal": return SvnStatus.Normal;
                case "added": return SvnStatus.Added;
                case "missing": return SvnStatus.Missing;
                case "deleted": return SvnStatus.Deleted;
                case "replaced": return SvnStatus.Replaced;
                case "modified": return SvnStatus.Modified;
                case "merged": return SvnStatus.Merged;
                case "conflicted": return SvnStatus.Conflicted;
                case "ignored": return SvnStatus.Ignored;
                case "obstructed": return SvnStatus.Obstructed;
                case "external": return SvnStatus.External;
                case "incomplete": return SvnStatus.Incomplete;
                default: return SvnStatus.Zero;
            }
        }

        #endregion

        /// <summary>
        /// Dispose does nothing in this stub, while SharpSvn's SvnClient frees its native
        /// Subversion resources here.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
