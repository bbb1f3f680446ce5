/*
 * Enumerates four update kinds: prepare, create, update and delete.
 */
using System;

using DWORD = System.UInt32;

namespace DicLockServices
{
    public enum UpdateType
    {
        Prepare,
        Create,
        Update,
        Delete
    }
}
