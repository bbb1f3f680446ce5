// Stand-in for SharpSvn's result classes (*EventArgs, SvnChangeItem, SvnCommitResult), written for
// this project (the served SharpSvn is a Windows mixed-mode assembly that does not load here). They
// carry what SvnClient reads from the `--xml` output of Debian's `svn` command line.
using System;
using System.Collections.ObjectModel;

namespace SharpSvn
{
    public class SvnInfoEventArgs : EventArgs
    {
        internal SvnInfoEventArgs(long revision)
        {
            Revision = revision;
        }

        internal Uri Uri { get; set; }

        public long Revision { get; private set; }

        public SvnNodeKind NodeKind { get; internal set; }

        internal Uri RepositoryRoot { get; set; }

        internal Guid RepositoryId { get; set; }

        public long LastChangeRevision { get; internal set; }

        public bool Conflicted { get; internal set; }
    }

    public class SvnLogEventArgs : EventArgs
    {
        public long Revision { get; internal set; }

        public DateTime Time { get; internal set; }

        public string LogMessage { get; internal set; }

        public Collection<SvnChangeItem> ChangedPaths { get; internal set; }
    }

    public class SvnChangeItem
    {
        public string Path { get; internal set; }

        public SvnChangeAction Action { get; internal set; }

        public SvnNodeKind NodeKind { get; internal set; }

        public string CopyFromPath { get; internal set; }

        public long CopyFromRevision { get; internal set; }
    }

    public class SvnStatusEventArgs : EventArgs
    {
        public string FullPath { get; internal set; }

        public SvnStatus LocalNodeStatus { get; internal set; }

        /// <summary>
        /// Both this and LocalTextStatus give the node status here, whereas SharpSvn reports the
        /// text status separately from the node status.
        /// </summary>
        public SvnStatus LocalContentStatus
        {
            get { return LocalNodeStatus; }
        }

        public SvnStatus LocalTextStatus
        {
            get { return LocalNodeStatus; }
        }

        public bool Conflicted { get; internal set; }
    }

    public class SvnDirEntry
    {
        public SvnNodeKind NodeKind { get; internal set; }
    }

    public class SvnListEventArgs : EventArgs
    {
        public string Path { get; internal set; }

        public string Name { get; internal set; }

        public string BasePath { get; internal set; }

        public SvnDirEntry Entry { get; internal set; }
    }

    public class SvnInheritedPropertyListEventArgs : EventArgs
    {
        internal string Path { get; set; }
    }

    public class SvnDiffSummaryEventArgs : EventArgs
    {
        public string Path { get; internal set; }

        public SvnDiffKind DiffKind { get; internal set; }
    }

    public class SvnFileVersionEventArgs : EventArgs
    {
        internal long Revision { get; set; }
    }

    public class SvnCommitResult
    {
        public long Revision { get; internal set; }
    }
}
