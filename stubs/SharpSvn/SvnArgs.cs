// Stand-in for SharpSvn's *Args classes, written for this project (the served SharpSvn is a Windows
// mixed-mode assembly that does not load here). Each holds the options of one SvnClient command;
// SvnClient turns them into the matching options of Debian's `svn` command line.
namespace SharpSvn
{
    public class SvnLogArgs
    {
        public SvnLogArgs()
        {
            Start = SvnRevision.None;
            End = SvnRevision.None;
        }

        public SvnLogArgs(SvnRevisionRange range) : this()
        {
            Range = range;
        }

        public int Limit { get; set; }

        /// <summary>
        /// Internal here; SharpSvn's SvnLogArgs exposes Start publicly.
        /// </summary>
        internal SvnRevision Start { get; set; }

        public SvnRevision End { get; set; }

        public SvnRevisionRange Range
        {
            get { return new SvnRevisionRange(Start, End); }
            set
            {
                Start = value == null ? SvnRevision.None : value.StartRevision;
                End = value == null ? SvnRevision.None : value.EndRevision;
            }
        }
    }

    public class SvnCheckOutArgs
    {
        public SvnCheckOutArgs()
        {
            Depth = SvnDepth.Infinity;
        }

        public SvnDepth Depth { get; set; }
    }

    public class SvnUpdateArgs
    {
        public SvnUpdateArgs()
        {
            Depth = SvnDepth.Unknown;
        }

        public SvnDepth Depth { get; set; }

        public bool KeepDepth { get; set; }

        public bool AllowObstructions { get; set; }

        public bool AddsAsModifications { get; set; }
    }

    public class SvnSetPropertyArgs
    {
        public SvnSetPropertyArgs()
        {
            Depth = SvnDepth.Empty;
        }

        public SvnDepth Depth { get; set; }
    }

    /// <summary>
    /// No options here; SharpSvn's SvnLockArgs has Comment and StealLock.
    /// </summary>
    public class SvnLockArgs
    {
    }

    public class SvnDeleteArgs
    {
        public bool Force { get; set; }

        public bool KeepLocal { get; set; }
    }

    public class SvnCopyArgs
    {
        public bool AlwaysCopyAsChild { get; set; }

        public bool CreateParents { get; set; }
    }

    public class SvnMoveArgs
    {
        public string LogMessage { get; set; }
    }

    public class SvnCommitArgs
    {
        public string LogMessage { get; set; }
    }

    public class SvnResolveArgs
    {
        public SvnResolveArgs()
        {
            Depth = SvnDepth.Empty;
        }

        public SvnDepth Depth { get; set; }
    }

    public class SvnRevertArgs
    {
        public SvnRevertArgs()
        {
            Depth = SvnDepth.Empty;
        }

        public SvnDepth Depth { get; set; }
    }

    public class SvnExportArgs
    {
        public bool Overwrite { get; set; }
    }

    public class SvnListArgs
    {
        public SvnListArgs()
        {
            Depth = SvnDepth.Children;
        }

        public SvnDepth Depth { get; set; }
    }
}
