// Stand-in for SharpSvn's enums, written for this project (the served SharpSvn is a Windows
// mixed-mode assembly that does not load here). SvnStatus and SvnErrorCode carry the numbers of
// Subversion's own C API (svn_wc_status_kind, svn_error_codes.h), which the `svn` command line prints;
// SvnWindowsErrorCode names the operating system error behind an `svn` failure (None when there is none).
using System;

namespace SharpSvn
{
    public enum SvnDepth
    {
        Unknown = -2,
        Empty = 0,
        Children = 2,
        Infinity = 3,
    }

    public enum SvnNodeKind
    {
        None = 0,
        File = 1,
        Directory = 2,
        Unknown = 3,
    }

    public enum SvnStatus
    {
        Zero = 0,
        None = 1,
        NotVersioned = 2,
        Normal = 3,
        Added = 4,
        Missing = 5,
        Deleted = 6,
        Replaced = 7,
        Modified = 8,
        Merged = 9,
        Conflicted = 10,
        Ignored = 11,
        Obstructed = 12,
        External = 13,
        Incomplete = 14,
    }

    public enum SvnChangeAction
    {
        None = 0,
        Add,
        Delete,
        Modify,
        Replace,
    }

    public enum SvnDiffKind
    {
        Normal = 0,
        Added,
        Modified,
        Deleted,
    }

    public enum SvnAccept
    {
        Postpone = 0,
        Merged,
        MineFull,
        TheirsFull,
    }

    public enum SvnErrorCode
    {
        None = 0,
        SVN_ERR_IO_UNIQUE_NAMES_EXHAUSTED = 135003,
        SVN_ERR_WC_OBSTRUCTED_UPDATE = 155000,
        SVN_ERR_WC_NOT_WORKING_COPY = 155007,
        SVN_ERR_WC_PATH_NOT_FOUND = 155010,
        SVN_ERR_WC_NOT_UP_TO_DATE = 155011,
        SVN_ERR_WC_CLEANUP_REQUIRED = 155037,
        SVN_ERR_FS_NOT_FOUND = 160013,
        SVN_ERR_CLIENT_UNRELATED_RESOURCES = 195012,
    }

    public enum SvnWindowsErrorCode
    {
        None = 0,
        ERROR_ACCESS_DENIED = 5,
        WSAECONNREFUSED = 10061,
        WSAEHOSTUNREACH = 10065,
    }
}
