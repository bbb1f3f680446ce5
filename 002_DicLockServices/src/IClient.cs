using System.Net.Sockets;
using System.Timers;

namespace DicLockServices
{
    /// <summary>
    /// CREATE takes a database write lock so a cache update can run.
    /// </summary>
    public enum LOCKTYPE
    {
        READ,               // Acquire a read lock
        WRITE,              // Acquire a write lock
        READ_EXCLUSIVE,     // Acquire a read lock that no-one else can read
        CREATE              // Acquire a database write lock to allow cache update
    };

    public interface IClient
    {
        int ID
        {
            get;
        }

        string Computer
        {
            get;
        }

        string Endpoint
        {
            get;
        }

        string UpdateId
        {
            get;
            set;
        }

        string Details
        {
            get;
        }

        string RequestId
        {
            get;
        }

        /// <summary>
        /// Both callbacks receive the whole batch of requests at once.
        /// </summary>
        void OnLockRequestTimeout(LockRequest[] aRequest);

        /// <summary>
        /// The status array carries one entry for each granted request.
        /// </summary>
        void OnLockRequestGranted(LockRequest[] aRequest, CacheDicStatus[] aStatus);

        void OnDictionaryUpdateCompleted(int aDID);

        void OnDictionaryUpdateError(int aDID, string aError);

        void OnForceShutdown();
    }
}
