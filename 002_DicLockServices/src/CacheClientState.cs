/*
 * Defines combinable bit flags for a cache client's registration and update state, plus a
 * per-dictionary cache status.
 */
using System;

namespace DicLockServices
{
    [Flags]
    public enum CacheClientState
    {
        NothingRegistered   = 1 << 0,
        UpdatesRegistered   = 1 << 1,
        UpdatesInProgress   = 1 << 2,
        SystemIsCurrent     = 1 << 3
    }
    public enum CacheDicStatus
    {
        Current,
        UpdateRequired,
        DeleteRequired
    }
}
