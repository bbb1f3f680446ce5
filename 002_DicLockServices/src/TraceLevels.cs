namespace DicLockServices
{
    /// <summary>
    /// Level names that EventReactor traces with; NORMAL+1 and NORMAL+2 step to the INFO and DEBUG
    /// levels of DebugTrace.
    /// </summary>
    public static class LOG
    {
        public const int ALWAYS = DebugTrace.CLFATAL;
        public const int ERROR = DebugTrace.CLERROR;
        public const int STRANGE = DebugTrace.CLWARN;
        public const int NORMAL = DebugTrace.CLWARN;
    }

    /// <summary>
    /// Level names that VersionManager traces with, on the levels of DebugTrace.
    /// </summary>
    public static class DEBUG_LEVEL
    {
        public const int BHV_BREAK = DebugTrace.CLERROR;
        public const int INFO = DebugTrace.CLINFO;
        public const int VIOLATION = DebugTrace.CLDEBUG;
    }
}

namespace DicLockBase
{
    // The namespace LockManager names in its using directive; the level names it traces with
    // (TRACE_*) are members of DebugTrace.
}
