// Stand-in for SharpSvn's *Args classes, written for this project (the served SharpSvn is a Windows
// mixed-mode assembly that does not load here). Each holds the options of one SvnClient command;
// SvnClient turns them into the matching options of Debian's `svn` command line.
namespace SharpSvn
{
    public abstract class SvnClientArgs
    {
    }

    public class SvnLogArgs : SvnClientArgs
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

        public SvnRevision Start { get; set; }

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

    public class SvnCheckOutArgs : SvnClientArgs
    {
        public SvnCheckOutArgs()
        {
            Depth = SvnDepth.Infinity;
        }

        public SvnDepth Depth { get; set; }
    }

    public class SvnUpdateArgs : SvnClientArgs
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

    public class SvnSetPropertyArgs : SvnClientArgs
    {
        public SvnSetPropertyArgs()
        {
            Depth = SvnDepth.Empty;
        }

        public SvnDepth Depth { get; set; }
    }

    public class SvnLockArgs : SvnClientArgs
    {
        public string Comment { get; set; }
    }

    public class SvnDeleteArgs : SvnClientArgs
    {
        public bool Force { get; set; }

        public bool KeepLocal { get; set; }
    }

    public class SvnCopyArgs : SvnClientArgs
    {
        public bool AlwaysCopyAsChild { get; set; }

        public bool CreateParents { get; set; }
    }

    public class SvnMoveArgs : SvnClientArgs
    {
        public string LogMessage { get; set; }
    }

    public class SvnCommitArgs : SvnClientArgs
    {
        public string LogMessage { get; set; }
    }

    public class SvnResolveArgs : SvnClientArgs
    {
        public SvnResolveArgs()
        {
            Depth = SvnDepth.Empty;
        }

        public SvnDepth Depth { get; set; }
    }

    public class SvnRevertArgs : SvnClientArgs
    {
        public SvnRevertArgs()
        {
            Depth = SvnDepth.Empty;
        }

        public SvnDepth Depth { get; set; }
    }

    public class SvnExportArgs : SvnClientArgs
    {
        public bool Overwrite { get; set; }
    }

    public class SvnListArgs : SvnClientArgs
    {
        public SvnListArgs()
        {
            Depth = SvnDepth.Children;
        }

        public SvnDepth Depth { get; set; }
    }
}
