/*
 * Grants dictionary locks to clients from one dedicated thread and keeps the counters that
 * GetStats reports. Public calls take mLock, change the request queue or the granted-lock map, and
 * then set mHaveChanges. The Run loop expires overdue requests, waits for a signal or for the
 * nearest deadline, and then retries every queued request. Grants and timeouts reach clients
 * through callbacks queued on EventReactor.Instance. Each calls into mVersionManager is made while
 * holding mLock. Start must run before any other member is used, because Instance stays null until
 * then.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;
using System.Security.Principal;

using DicLockBase;

namespace DicLockServices
{
    /// <summary>
    /// One instance exists at a time, created by Start and cleared by Stop. Callers reach it
    /// through Instance.
    /// </summary>
    public class LockManager : DebugTrace
    {
        #region data
        /// <summary>
        /// Set by Start and reset to null by Stop, so Instance is null before Start and after Stop.
        /// </summary>
        private static LockManager          mInstance;
        public static LockManager           Instance { get { return mInstance; } }

        /// <summary>
        /// Guards mLockRequests, mLocksByDID, every counter, and each call into mVersionManager
        /// made from this class.
        /// </summary>
        private object mLock = new object(); // the mutex
        private bool mContinue = true;  // set to false to exit thread
        /// <summary>
        /// An AutoResetEvent, so several Set calls made before Run waits produce one wake-up.
        /// Nothing is lost by this, because TryLockAllRequests rescans the whole queue each time it
        /// runs.
        /// </summary>
        private AutoResetEvent mHaveChanges = new AutoResetEvent(false);

        // processing queue of lock requests not yet resolved
        private LinkedList<DicLockRequest> mLockRequests 
            = new LinkedList<DicLockRequest>();

        // list of locks granted - locked by mLock
        private Dictionary<int, List<DicLock>> mLocksByDID
            = new Dictionary<int, List<DicLock>>();

        // Instance and code that manages dictionary version update
        private VersionManager  mVersionManager = new VersionManager();
        #endregion

        #region statistics
        /// <summary>
        /// The thread runs Run. Stop joins it before clearing mInstance.
        /// </summary>
        private Thread  mThread;            // set on Start()

        // locks statistics are managed with mLock
        private long    mCountRequests;     // count of lock requests
        /// <summary>
        /// RequestLocks adds to this count only when a requested type is LOCKTYPE.READ.
        /// </summary>
        private long    mCountReadLocks;    // count of dictionaries requested READ/READ_EXCLUSIVE
        /// <summary>
        /// Every requested type other than LOCKTYPE.READ adds to this count.
        /// </summary>
        private long    mCountWriteLocks;   // count of dictionaries requested WRITE
        /// <summary>
        /// Incremented once for each request that TryLockClientRequest grants completely.
        /// </summary>
        private long    mCountGrants;       // count of locks granted
        private long    mCountTimeouts;     // count of timeouts
        /// <summary>
        /// ReleaseLocks adds to this count, or to mCountAborts, only when it finds a granted lock
        /// or a queued request for the client.
        /// </summary>
        private long    mCountReleases;     // count of clients releasing locks
        private long    mCountAborts;       // count of clients aborting locks
        /// <summary>
        /// Indexed by the number of dictionaries in a request. A 3-dictionary request adds to
        /// element 3, and an empty request adds to element 0.
        /// </summary>
        private long[]  mCountRequestSize = new long[5];    // count of 0, 1, 2, 3, 4...1 dictionaries requested
        /// <summary>
        /// Requests with mCountRequestSize.Length (5) or more dictionaries land here. A
        /// 7-dictionary request is one example.
        /// </summary>
        private long    mCountRequestSuperSize; // count of 5...n dictionaries requested
        /// <summary>
        /// Counted per granted dictionary. When StartCacheUpdates reports SystemIsCurrent, every
        /// dictionary in the request is counted here.
        /// </summary>
        private long    mCountDictonariesCacheCurrent;  // count of dictionaries client has current
        private long    mCountDictonariesCacheUpdate;   // count of dictionaries client needs to update
        private long    mCountDictonariesCacheDelete;   // count of dictionaries client needs to delete
        /// <summary>
        /// Incremented by CacheUpdateCompleted. GetStats compares it with the sum of the update and
        /// delete counts.
        /// </summary>
        private long    mCountCacheUpdateCompleted;     // count of cache updated completed
        /// <summary>
        /// Each grant adds the time from request creation to grant. Dividing by mCountGrants gives
        /// the average shown in GetStats.
        /// </summary>
        private TimeSpan mTotalWaitTime;    // total time spent waiting before locks are granted
        private TimeSpan mMaxWaitTime;      //  maximum time spent on a single request
        #endregion
        
        /// <summary>
        /// The constructor is private, so Start is the only way to create the instance. It passes
        /// "LOCKS" to the DebugTrace base.
        /// </summary>
        private LockManager() : base("LOCKS") {}

        #region external
        /// <summary>
        /// Creates the singleton and launches the Run thread. Calling it again replaces mInstance,
        /// and the earlier thread keeps running.
        /// </summary>
        public static void Start()
        {
            // Clears the shutdown flag that Stop sets.
            SystemStatus.ShuttingDown = false;
            mInstance = new LockManager();
            mInstance.Trace(TRACE_INFO, "LockManager startup begin");
            // The thread starts only after mInstance is assigned, because Run is bound to that
            // instance.
            mInstance.mThread = new Thread(new ThreadStart(mInstance.Run));
            mInstance.mThread.Name = "LockManager";
            // A foreground thread, so the process keeps running until Stop ends the loop.
            mInstance.mThread.IsBackground = false;
            mInstance.mThread.Start();
            // Yields the caller's time slice. It does not wait for Run to reach its loop.
            Thread.Sleep(0);  // allow thread to launch
            mInstance.Trace(TRACE_INFO, "LockManager startup completed");
        }

        /// <summary>
        /// Requires an earlier Start, because every step goes through mInstance. Returns only after
        /// the Run thread has exited.
        /// </summary>
        public static void Stop()
        {
            SystemStatus.ShuttingDown = true;
            mInstance.Trace(TRACE_INFO, "LockManager shutdown begin");
            // Clearing mContinue alone is not enough, because Run may be blocked in an infinite
            // WaitOne.
            mInstance.mContinue = false;
            // Wakes Run so it checks mContinue again and leaves the loop.
            mInstance.mHaveChanges.Set();
            // Blocks until Run returns. mInstance is cleared only after that, so Run never sees it
            // set to null.
            mInstance.mThread.Join();
            mInstance.Trace(TRACE_INFO, "LockManager shutdown completed");
            mInstance = null;
        }

        /// <summary>
        /// Appends HTML tables of counters, outstanding requests, current locks, and then the
        /// version manager's own stats. Everything is read under mLock, so the figures come from
        /// one consistent moment.
        /// </summary>
        public void GetStats(StringBuilder sb)
        {
            lock (mLock)
            {
                sb.Append("<h2>LockManager</h2><h3>General</h3><table>");
                sb.AppendFormat("<tr><th>Total requests:</th><td>{0}</td><td></td></tr>", mCountRequests);
                // Percentages are taken against the request count. For example, 2 grants out of 3
                // requests gives 66.67, which prints as "67".
                if (mCountRequests > 0)
                {
                    sb.AppendFormat("<tr><th>Locks granted:</th><td>{0}</td><td>{1}%</td></tr>",
                        mCountGrants, (100d * mCountGrants / mCountRequests).ToString("F0"));
                    sb.AppendFormat("<tr><th>Locks timeout:</th><td>{0}</td><td>{1}%</td></tr>",
                        mCountTimeouts, (100d * mCountTimeouts / mCountRequests).ToString("F0"));
                    sb.AppendFormat("<tr><th>Locks released:</th><td>{0}</td><td>{1}%</td></tr>",
                        mCountReleases, (100d * mCountReleases / mCountRequests).ToString("F0"));
                    sb.AppendFormat("<tr><th>Locks aborted:</th><td>{0}</td><td>{1}%</td></tr>",
                        mCountAborts, (100d * mCountAborts / mCountRequests).ToString("F0"));
                }

                sb.Append("</table><h3>Dictionaries</h3><table>");
                // Dictionary-level percentages use the total number of dictionaries requested, not
                // the number of requests.
                long totalDics = mCountReadLocks + mCountWriteLocks;
                if (totalDics > 0)
                {
                    sb.AppendFormat("<tr><th>Dictionaries requested:</th><td>{0}<td></td></tr>", totalDics);
                    sb.AppendFormat("<tr><th>Requests for read locks:</th><td>{0}</td><td>{1}%</td></tr>",
                        mCountReadLocks, (100d * mCountReadLocks / totalDics).ToString("F0"));
                    sb.AppendFormat("<tr><th>Requests for write locks:</th><td>{0}</td><td>{1}%</td></tr>",
                        mCountWriteLocks, (100d * mCountWriteLocks / totalDics).ToString("F0"));
                }
                if (mCountRequests > 0)
                {
                    // Rows 0 to 4 come from mCountRequestSize. The row after the loop covers
                    // larger requests.
                    for (int ix = 0; ix < mCountRequestSize.Length; ix++)
                    {
                        sb.AppendFormat("<tr><th>{0} dictionaries in request:</th><td>{1}</td><td>{2}%</td></tr>",
                            ix, mCountRequestSize[ix], (100d * mCountRequestSize[ix] / mCountRequests).ToString("F0"));
                    }
                    sb.AppendFormat("<tr><th>5+ dictionaries in request:</th><td>{0}</td><td>{1}%</td></tr>",
                        mCountRequestSuperSize, (100d * mCountRequestSuperSize / mCountRequests).ToString("F0"));
                }

                sb.Append("</table><h3>Cache</h3><table>");
                if (totalDics > 0)
                {
                    sb.AppendFormat("<tr><th>Dictionaries cache current:</th><td>{0}</td><td>{1}%</td></tr>",
                        mCountDictonariesCacheCurrent, (100d * mCountDictonariesCacheCurrent / totalDics).ToString("F0"));
                    sb.AppendFormat("<tr><th>Dictionaries cache update:</th><td>{0}</td><td>{1}%</td></tr>",
                        mCountDictonariesCacheUpdate, (100d * mCountDictonariesCacheUpdate / totalDics).ToString("F0"));
                    sb.AppendFormat("<tr><th>Dictionaries cache delete:</th><td>{0}</td><td>{1}%</td></tr>",
                        mCountDictonariesCacheDelete, (100d * mCountDictonariesCacheDelete / totalDics).ToString("F0"));
                }
                long totalUpdates = mCountDictonariesCacheUpdate + mCountDictonariesCacheDelete;
                if (totalUpdates > 0)
                {
                    sb.AppendFormat("<tr><th>Cache updates completed:</th><td>{0}</td><td>{1}%</td></tr>",
                        mCountCacheUpdateCompleted, (100d * mCountCacheUpdateCompleted / totalUpdates).ToString("F0"));
                }


                sb.Append("</table><h3>Timing</h3><table>");
                // Guarded because the average divides by mCountGrants.
                if (mCountGrants > 0)
                {
                    sb.AppendFormat("<tr><th>Average time before grant:</th><td>{0} ms\r\n", 
                        (mTotalWaitTime.TotalMilliseconds / mCountGrants).ToString("F1"));
                    sb.AppendFormat("<tr><th>Maximum time before grant:</th><td>{0} ms\r\n",
                        (mMaxWaitTime.TotalMilliseconds).ToString("F1"));
                }

                sb.Append("</table><h3>Outstanding Requests</h3><table class='lefttop'>");
                sb.Append("<tr><th>Client</th><th>Requested Locks</th></tr>\r\n");
                foreach (DicLockRequest request in mLockRequests)
                {
                    StringBuilder locks = new StringBuilder();
                    foreach (LockRequest lr in request.mLocks)
                    {
                        locks.AppendFormat("{0} = {1}<br />", lr.DID, lr.Lock);
                    }
                    sb.AppendFormat("<tr><td>{0} ({1})</td><td>{2}</td></tr>\r\n",
                        request.mClient.ID, request.mClient.Endpoint, locks.ToString());
                }
                sb.AppendFormat("<tr><th>Total</th><th>{0}</th></tr>\r\n", mLockRequests.Count);
                sb.Append("</table>");

                sb.Append("</table><h3>Current Locks</h3><table class='lefttop'>");
                sb.Append("<tr><th>DID</th><th>Client List</th></tr>\r\n");
                int cc = 0;
                // Lists stay in mLocksByDID after their locks are removed, so empty entries are
                // skipped. cc counts only locks actually held.
                foreach (KeyValuePair<int, List<DicLock>> kvpair in mLocksByDID)
                {
                    if (kvpair.Value.Count > 0)
                    {
                        StringBuilder clients = new StringBuilder();
                        foreach (DicLock dicLock in kvpair.Value)
                        {
                            clients.AppendFormat("{0} ({1}) = {2}<br />", 
                                dicLock.mClient.ID, dicLock.mClient.Endpoint, dicLock.mLock);
                        }
                        sb.AppendFormat("<tr><td>{0}</td><td>{1}</td></tr>\r\n",
                            kvpair.Key, clients.ToString());
                        cc += kvpair.Value.Count;
                    }
                }
                sb.AppendFormat("<tr><th>Total</th><th>{0}</th></tr>\r\n", cc);
                sb.Append("</table>");

                mVersionManager.GetStats(sb);
            }
        }

        /// <summary>
        /// Queues one request per client. A client that already has a queued request or holds a
        /// lock is rejected with InvalidClientStateException. Granting happens later on the Run
        /// thread, never inside this call.
        /// </summary>
        public void RequestLocks(IClient aClient, LockRequest[] aLocks, int aTimeout)
        {
            Trace(TRACE_DEBUG, "{0} RegisterLockRequest({1}, {2} items, {3} ms timeout)", 
                aClient.RequestId, aClient, aLocks.Length, aTimeout);

            DateTime now = DateTime.Now;
            // Deadlines are at least 1 ms away. A timeout of 0 or less becomes now + 1 ms, and
            // 5000 becomes now + 5 s.
            DateTime timeout = now.AddMilliseconds((aTimeout < 1) ? 1 : aTimeout);

            lock (mLock)
            {
                // Checked under mLock, so two calls from the same client cannot both get past this
                // check.
                if (HasLocks(aClient)) 
                { 
                    throw new InvalidClientStateException("locks have already been requested");
                }

                // update statistics
                mCountRequests++;
                // 4 locks go to mCountRequestSize[4], and 5 locks go to mCountRequestSuperSize.
                if (aLocks.Length < mCountRequestSize.Length)
                {
                    mCountRequestSize[aLocks.Length]++;
                }
                else
                {
                    mCountRequestSuperSize++;
                }
                // Only LOCKTYPE.READ is counted as a read lock.
                foreach (LockRequest lr in aLocks)
                {
                    if (lr.Lock == LOCKTYPE.READ) { mCountReadLocks++; }
                    else { mCountWriteLocks++; }
                }

                // add it to the tail of the request queue
                mLockRequests.AddLast(new DicLockRequest(aClient, aLocks, timeout));
            }

            // inform the main loop of changes
            mHaveChanges.Set();
        }

        /// <summary>
        /// Reports that the client finished updating its cache for aDID and downgrades that
        /// client's READ_EXCLUSIVE lock to READ. The downgrade lets same-computer readers through
        /// on the next retry. The mLocksByDID indexer throws KeyNotFoundException when aDID has no
        /// entry. When the entry exists but the client holds no lock in it,
        /// DictionaryUpdateException is thrown.
        /// </summary>
        public CacheClientState CacheUpdateCompleted(IClient aClient, int aDID)
        {
            lock (mLock)
            {
                CacheClientState cs = mVersionManager.CacheUpdateCompleted(aClient, aDID);
                // downgrade the lock to READ for the client
                List<DicLock> dlist = mLocksByDID[aDID];
                // Only the client's first lock in the list is examined. The completion counter
                // rises even when that lock was not READ_EXCLUSIVE.
                foreach (DicLock d in dlist)
                {
                    if (d.mClient == aClient)
                    {
                        if (d.mLock == LOCKTYPE.READ_EXCLUSIVE)
                        {
                            d.mLock = LOCKTYPE.READ;
                            // Wakes Run, because a lock is now weaker and a waiting READ on the
                            // same computer may succeed.
                            mHaveChanges.Set();
                        }
                        mCountCacheUpdateCompleted++;
                        return cs;
                    }
                }
            }
            // Reached only when the client holds no lock on aDID. The throw happens after mLock
            // has been released.
            string msg = string.Format("client is not responsible for DID {0}", aDID);
            Trace(TRACE_ERROR , "{0} {1} {2}", aClient.RequestId, aClient, msg);
            throw new DictionaryUpdateException(msg);
        }

        /// <summary>
        /// For Prepare, a CREATE lock is first taken on aDID for the client. Every other action
        /// goes straight to the version manager, still under mLock.
        /// </summary>
        public void DictionaryUpdate(UpdateType aAction, 
            IClient aClient, int aDID)
        {
            lock (mLock)
            {
                // A duplicate Prepare is reported through the queued OnError event. The method
                // then returns without calling the version manager, and the caller gets no
                // exception.
                if (aAction == UpdateType.Prepare)
                {
                    // The first PREPARE for a DID stores a CREATE lock. Dictionary.Add throws on
                    // an existing key, which is how a second PREPARE is detected. An empty list
                    // left by an earlier lock holds no lock, so it is dropped first.
                    List<DicLock> held;
                    if (mLocksByDID.TryGetValue(aDID, out held) && held.Count == 0) mLocksByDID.Remove(aDID);
                    try
                    { // this is the first Prepare for a dictionary
                        List<DicLock> dlist = new List<DicLock>();
                        dlist.Add(new DicLock(aClient, LOCKTYPE.CREATE));
                        mLocksByDID.Add(aDID, dlist);
                    }
                    catch (ArgumentException)
                    { // this is the 2nd+ Prepare for a dictionary, fail it!
                        Trace(TRACE_ERROR, "prepare failed, dictionary lock already exists");
                        EventReactor.Instance.Queue("dicionary update error",
                            VersionManager.OnError,
                            new VersionManager.DicErrorDetails(aClient, aDID, "Dictionary exists"));
                        return;
                    }
                }
                // Reached for every non-Prepare action and for a Prepare that stored its CREATE
                // lock.
                mVersionManager.DictionaryUpdate(aAction, aClient, aDID);
            }
        }

        /// <summary>
        /// Normal release. Granted locks are removed without resetting the client's cache version.
        /// </summary>
        public void ReleaseLocks(IClient aClient)
        {
            Trace(TRACE_INFO, "{0} {1} releasing locks normally", aClient.RequestId, aClient);
            ReleaseLocks(aClient, true);
        }

        /// <summary>
        /// Abort. Same removal as a release, but every DID the client held has its cache version
        /// reset for the client's computer.
        /// </summary>
        public void AbortLocks(IClient aClient)
        {
            Trace(TRACE_INFO, "{0} {1} aborting locks", aClient.RequestId, aClient);
            ReleaseLocks(aClient, false);
        }

        /// <summary>
        /// Granted locks are checked first. Only if the client held none is the queue searched,
        /// because HasLocks lets a client have either a queued request or granted locks, not both.
        /// A client with neither changes no counter and triggers no signal.
        /// </summary>
        private void ReleaseLocks(IClient aClient, bool aNormalExit)
        {
            lock (mLock)
            {
                // ReleaseLocksByClient also deregisters the client from the version manager, even
                // when no lock is found.
                if (ReleaseLocksByClient(aClient, aNormalExit))
                {
                    if (aNormalExit) mCountReleases++; else mCountAborts++;
                    mHaveChanges.Set();
                    return;
                }
                // check to see if the lock was queued, not granted
                for (var reqNode = mLockRequests.First;
                   reqNode != null; reqNode = reqNode.Next)
                {
                    // At most one queued request exists per client, so the search stops at the
                    // first match. The removed request gets no timeout callback.
                    if (reqNode.Value.mClient == aClient)
                    {
                        if (aNormalExit) mCountReleases++; else mCountAborts++;
                        mLockRequests.Remove(reqNode);
                        mHaveChanges.Set();
                        return;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// The lock thread. Each pass expires overdue requests, computes the wait until the next
        /// deadline, and waits for a change. When signalled, it retries every queued request. Any
        /// exception ends the loop for good, after which nothing more is granted or timed out.
        /// </summary>
        private void Run()
        {
            Trace(TRACE_DEBUG, "Lock manager starting");
            try
            {
                // Each pass starts with TimeoutRequests, so requests that expired during the
                // previous wait are removed before the retry.
                while (mContinue)
                {
                    TimeSpan timeout = TimeoutRequests();
                    // -1 ms means no request is waiting. WaitOne treats that value as an infinite
                    // wait.
                    if (timeout.TotalMilliseconds == -1)
                    {
                        Trace(TRACE_DEBUG, "Waiting for new lock request");
                    }
                    else
                    {
                        Trace(TRACE_DEBUG,
                            "Waiting for lock changes (timeout = {0} ms)",
                            timeout.TotalMilliseconds);
                    }
                    // Stop may have cleared mContinue during TimeoutRequests. Leaving here avoids
                    // one more wait.
                    if (!mContinue) break;
                    // A timeout result does not retry requests. The loop returns to
                    // TimeoutRequests, which removes the expired one.
                    if (mHaveChanges.WaitOne(timeout, false))
                    {
                        Trace(TRACE_DEBUG, "Lock requests have changed");
                        TryLockAllRequests();
                    }
                    else
                    {
                        Trace(TRACE_DEBUG, "Timeout waiting for changes");
                    }
                }
            }
            catch (Exception ex)
            {
                // The message is traced at CLFATAL level, and the thread then returns.
                String msg = "Exception thrown during LockManager loop. Exiting. ";
                Trace(CLFATAL, msg + ex.Message);
            }
            Trace(TRACE_DEBUG, "Lock manager exiting");
        }

        #region internal
        /// <summary>
        /// Wraps a client so that its Equals method can be passed to List.RemoveAll as a Predicate.
        /// The == on IClient is reference equality.
        /// </summary>
        private class ClientMatch
        {
            private IClient mClient;
            public ClientMatch(IClient aClient) 
            { 
                mClient = aClient; 
            }
            /// <summary>
            /// Matches locks owned by the same client object, whatever the lock type.
            /// </summary>
            public bool Equals(DicLock aLock)
            {
                return aLock.mClient == mClient;
            }
        }

        /// <summary>
        /// One queued lock request. It stays in mLockRequests until it is granted, times out or is
        /// released.
        /// </summary>
        private class DicLockRequest
        {
            public readonly IClient mClient;    // client making request
            public LockRequest[] mLocks;        // list of dictionary locks requested
            /// <summary>
            /// Set when the request is built, which is inside RequestLocks. The wait-time
            /// statistics measure from this point.
            /// </summary>
            public readonly DateTime mCreated   // time lock request received
                = DateTime.Now;
            public readonly DateTime mTimeout;  // expiry time
            /// <summary>
            /// Rebuilt on every grant attempt. It is set to null when the whole system cache is
            /// current, and the client callback receives that null.
            /// </summary>
            public CacheDicStatus[] mStatus;    // cache status of dictionaries requested

            public DicLockRequest(IClient aClient, LockRequest[] aLocks, DateTime aTimeout)
            {
                mClient = aClient;
                mLocks = aLocks;
                mTimeout = aTimeout;
            }
        }

        /// <summary>
        /// One granted lock on one DID, held in the lists of mLocksByDID.
        /// </summary>
        private class DicLock
        {
            public readonly IClient mClient;
            /// <summary>
            /// Mutable so CacheUpdateCompleted can downgrade READ_EXCLUSIVE to READ in place.
            /// </summary>
            public LOCKTYPE mLock;
            
            public DicLock(IClient aClient, LOCKTYPE aLock)
            {
                mClient = aClient;
                mLock = aLock;
            }
        }

        // true if the client has a queued request or holds any lock
        private bool HasLocks(IClient aClient)
        {
            // Caller holds mLock. Both the queue and every DID list are scanned, so the cost grows
            // with the total number of locks held.
            foreach (DicLockRequest request in mLockRequests)
            {
                if (request.mClient == aClient) return true;
            }
            foreach (KeyValuePair<int, List<DicLock>> kvpair in mLocksByDID)
            {
                foreach (DicLock dicLock in kvpair.Value)
                {
                    if (dicLock.mClient == aClient) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// remove any lock requests that have expired
        /// </summary>
        /// <returns>timespan until the next timeout</returns>
        private TimeSpan TimeoutRequests()
        {
            Trace(TRACE_DEBUG, "TimeoutRequests() entry");
            // A single "now" is used for the whole scan, so every request is judged against the
            // same instant.
            DateTime now = DateTime.Now;

            // Stays at MaxValue when no request remains, which signals an infinite wait.
            DateTime nexttimeout = DateTime.MaxValue;
            lock (mLock)
            {
                var node = mLockRequests.First;
                while (node != null)
                {
                    DicLockRequest dlr = node.Value;
                    // A deadline equal to now counts as expired.
                    if (dlr.mTimeout <= now)
                    {
                        // The next node is taken before removal, because a removed node's Next is
                        // null.
                        var temp = node;
                        node = node.Next;
                        mLockRequests.Remove(temp);
                        Trace(TRACE_DEBUG, "{0} TimeoutRequests() removed {1}", dlr.mClient.RequestId, dlr.mClient);
                        // The client is told through EventReactor, so no client code runs while
                        // this thread holds mLock.
                        EventReactor.Instance.Queue("lock request timeout", OnLockRequestTimeout, dlr);
                        mCountTimeouts++;
                        
                    }
                    else
                    {
                        // Tracks the earliest deadline among the requests that remain.
                        if (dlr.mTimeout < nexttimeout) nexttimeout = dlr.mTimeout;
                        node = node.Next;
                    }
                }
                Trace(TRACE_DEBUG, "TimeoutRequests() queue = {0} items", mLockRequests.Count);
            }
            // -1 ms tells WaitOne to wait until signalled.
            if (nexttimeout == DateTime.MaxValue) return new TimeSpan(0, 0, 0, 0, -1);
            
            // Measured against a fresh clock, because time has passed since the scan.
            TimeSpan delta = nexttimeout.Subtract(DateTime.Now);
            // The nearest deadline has already passed. Waiting zero makes the next pass remove it
            // at once.
            if (delta.Ticks <= 0) return new TimeSpan(0);

            // Waits of less than 2 ms are raised to 2 ms. A deadline 1.5 ms away waits 2 ms.
            if (delta.TotalMilliseconds < 2) return new TimeSpan(0, 0, 0, 0, 2);

            return delta;
        }

        // loop through all requests, try to grant locks
        // remove requests that are granted
        private void TryLockAllRequests()
        {
            Trace(TRACE_DEBUG, "TryLock for all requests");
            // temp holds a granted node until the walk has moved past it.
            LinkedListNode<DicLockRequest> node, temp;
            lock (mLock)
            {
                // Requests are tried in arrival order. A later request can still be granted while
                // an earlier one keeps waiting.
                node = mLockRequests.First;
                while (node != null)
                {
                    temp = null;
                    // Each attempt either grants every lock in the request or leaves the client
                    // with none.
                    if (TryLockClientRequest(node.Value))
                    {
                        temp = node;
                    }
                    // The node advances before temp is removed, because removing a node clears its
                    // Next.
                    node = node.Next;
                    if (temp != null)
                    {
                        mLockRequests.Remove(temp);
                    }
                }
            }
        }

        /// <summary>
        /// Called under mLock. It grants every lock in the request, or releases whatever it took
        /// and returns false so the request stays queued. On success it also takes READ locks for
        /// extra DIDs named by GetCacheRemovals, starts cache updates, queues the granted callback
        /// and updates the counters.
        /// </summary>
        private bool TryLockClientRequest(DicLockRequest aRequest)
        {
            Trace(TRACE_DEBUG, "{0} {1} Attempt lock for all dictionaries in request",
                aRequest.mClient.RequestId, aRequest.mClient);
            // Registered on every attempt. A failed attempt deregisters through
            // ReleaseLocksByClient.
            mVersionManager.RegisterClient(aRequest.mClient);

            // attempt to lock all the dictionaries for this client
            aRequest.mStatus = new CacheDicStatus[aRequest.mLocks.Length];
            // The status for each DID goes into the matching slot of mStatus, in request order.
            for (int ix = 0; ix < aRequest.mLocks.Length; ix++)
            {
                if (!TryLockDictionary(aRequest.mClient, 
                    aRequest.mLocks[ix], out aRequest.mStatus[ix]))
                {
                    Trace(TRACE_DEBUG,
                        "{0} {1} Unable to get all locks so cancelling current request", 
                        aRequest.mClient.RequestId, aRequest.mClient);
                    // This rollback passes true, so no cache version is reset and the release and
                    // abort counters do not change.
                    ReleaseLocksByClient(aRequest.mClient, true);
                    return false;
                }
            }

            // handle any update cache removals
            int[] removals = mVersionManager.GetCacheRemovals(aRequest.mClient);
            // Extra DIDs the client must also lock are appended as READ locks. DIDs already in the
            // request are skipped.
            if (removals != null)
            {
                // Request DIDs {10, 20} with removals {20, 30, 40}: 20 is zeroed, leaving 2
                // unlocked. The arrays grow to 4, and slots 2 and 3 become READ locks on 30 and
                // 40.
                int origlen = aRequest.mLocks.Length;
                int unlocked = removals.Length;
                // A matched removal is overwritten with 0. The copy loop below skips zeros, so 0
                // serves as the "already requested" marker.
                for (int ix1 = 0; ix1 < removals.Length; ix1++)
                {
                    for (int ix2 = 0; ix2 < aRequest.mLocks.Length; ix2++)
                    {
                        if (removals[ix1] == aRequest.mLocks[ix2].DID)
                        {
                            removals[ix1] = 0;
                            unlocked--;
                        }
                    }
                }
                // The arrays are replaced, not resized. The existing entries keep their positions
                // and the new ones follow.
                if (unlocked > 0)
                {
                    // allocate new requests and status arrays
                    LockRequest[] nreqs = new LockRequest[origlen + unlocked];
                    // Replacing mLocks means the granted callback reports the extended list,
                    // including the added READ locks.
                    Array.Copy(aRequest.mLocks, nreqs, origlen);
                    aRequest.mLocks = nreqs;
                    CacheDicStatus[] ncds = new CacheDicStatus[origlen + unlocked];
                    Array.Copy(aRequest.mStatus, ncds, origlen);
                    aRequest.mStatus = ncds;

                    // ix3 fills the new slots in order, using only the nonzero removals.
                    int ix3 = origlen;
                    for (int ix4 = 0; ix4 < removals.Length; ix4++)
                    {
                        if (removals[ix4] != 0)
                        {
                            aRequest.mLocks[ix3].DID = removals[ix4];
                            aRequest.mLocks[ix3].Lock = LOCKTYPE.READ;
                            ix3++;
                        }
                    }
                    // Only the new slots are locked here, because the original ones were locked
                    // above.
                    for (int ix5 = origlen; ix5 < aRequest.mLocks.Length; ix5++)
                    {
                        if (!TryLockDictionary(aRequest.mClient,
                            aRequest.mLocks[ix5], out aRequest.mStatus[ix5]))
                        {
                            Trace(TRACE_ERROR,
                                "{0} {1} GetCacheRemovals resulted in a lock failure!",
                                aRequest.mClient.RequestId, aRequest.mClient);
                            // Rolls back every lock the client holds, including the ones granted
                            // in the first loop.
                            ReleaseLocksByClient(aRequest.mClient, true);
                            return false;
                        }
                    }
                }
            }

            Trace(TRACE_DEBUG, "{0} {1} Locked all dictionaries in request, promising updates to version manager",
                aRequest.mClient.RequestId, aRequest.mClient);
            // Called only after every lock is held. Its result decides how the granted
            // dictionaries are counted.
            CacheClientState cs = mVersionManager.StartCacheUpdates(aRequest.mClient);
            // The whole request counts as cache-current, and the client gets a null status array.
            if (cs == CacheClientState.SystemIsCurrent)
            {
                mCountDictonariesCacheCurrent += aRequest.mStatus.Length;
                // This null reaches the client through OnLockRequestGranted.
                aRequest.mStatus = null;
            }
            else
            {
                // Statuses other than Current, UpdateRequired and DeleteRequired add to no
                // counter.
                foreach (CacheDicStatus cds in aRequest.mStatus)
                {
                    switch (cds)
                    {
                        case CacheDicStatus.Current: mCountDictonariesCacheCurrent++; break;
                        case CacheDicStatus.UpdateRequired: mCountDictonariesCacheUpdate++; break;
                        case CacheDicStatus.DeleteRequired: mCountDictonariesCacheDelete++; break;
                    }
                }
            }
            // The client is notified on the EventReactor queue, after this method has returned
            // under mLock.
            EventReactor.Instance.Queue("lock request granted", OnLockRequestGranted, aRequest);
            mCountGrants++;
            
            // The wait counts from request creation, so it includes every earlier failed attempt.
            TimeSpan timetaken = DateTime.Now.Subtract(aRequest.mCreated);
            mTotalWaitTime += timetaken;
            if (timetaken > mMaxWaitTime) mMaxWaitTime = timetaken;

            // report success
            return true;
        }

        /// <summary>
        /// Runs from the EventReactor queue with the expired request and passes its locks to the
        /// client.
        /// </summary>
        private void OnLockRequestTimeout(Object aContext)
        {
            DicLockRequest req = (DicLockRequest)aContext;
            req.mClient.OnLockRequestTimeout(req.mLocks);
        }

        /// <summary>
        /// Passes the granted locks and their cache statuses, which may be null, to the client.
        /// </summary>
        private void OnLockRequestGranted(Object aContext)
        {
            DicLockRequest req = (DicLockRequest)aContext;
            req.mClient.OnLockRequestGranted(req.mLocks, req.mStatus);
        }

        /// <summary>
        /// Tries to add one lock for aClient to the DID's list. A READ becomes READ_EXCLUSIVE when
        /// the client's cached copy is not current. Returns true only when the lock was added.
        /// Every request type other than READ, READ_EXCLUSIVE and WRITE fails, so CREATE locks come
        /// only from DictionaryUpdate.
        /// </summary>
        private bool TryLockDictionary(IClient aClient, 
            LockRequest aRequest, out CacheDicStatus aDicStatus)
        {
            List<DicLock> dlist;
            // Sets the out parameter before the first statement that can throw.
            aDicStatus = CacheDicStatus.DeleteRequired;

            // A DID seen for the first time gets an empty list. That list stays in the map even
            // when this attempt fails.
            if (!mLocksByDID.TryGetValue(aRequest.DID, out dlist))
            {
                dlist = new List<DicLock>();
                mLocksByDID[aRequest.DID] = dlist;
            }

            // The version manager is told of the client's interest even when the lock check below
            // fails.
            aDicStatus = mVersionManager.RegisterInterest(aClient, aRequest.DID);
            
            DicLock l = new DicLock(aClient, aRequest.Lock);

            // An out-of-date READ is upgraded, so no other lock on the same computer may be held
            // while the client refreshes. CacheUpdateCompleted later downgrades it.
            if ((aDicStatus != CacheDicStatus.Current) && (l.mLock == LOCKTYPE.READ))
            {
                Trace(TRACE_DEBUG, "{0} {1} dictionary is out of date, READ lock upgraded to READ_EXCLUSIVE",
                    aClient.RequestId, aClient);
                l.mLock = LOCKTYPE.READ_EXCLUSIVE;
            }

            // A READ on computer A can coexist with READ locks anywhere and with a WRITE held on
            // computer B. It fails on any CREATE, or on a READ_EXCLUSIVE or WRITE held on computer
            // A.
            if (l.mLock == LOCKTYPE.READ)
            {
                // fail if a CREATE lock exists, or a non-READ lock on the same computer
                foreach (DicLock tc in dlist)
                {
                    if (tc.mLock == LOCKTYPE.CREATE)
                    {
                        Trace(TRACE_DEBUG,
                            "{0} {1} Attempted {2} lock of DID {3} failed: {4} lock exists",
                            aClient.RequestId, aClient, l.mLock, aRequest.DID, tc.mLock);
                       return false;
                    }
                    // Compares the Computer of each holder with the requester's. Other clients on
                    // the same computer count too.
                    if ((tc.mClient.Computer == aClient.Computer)
                        && (tc.mLock != LOCKTYPE.READ))
                    {
                        Trace(TRACE_DEBUG, 
                            "{0} {1} Attempted {2} lock of DID {3} failed: {4} lock exists on same computer",
                            aClient.RequestId, aClient, l.mLock, aRequest.DID, tc.mLock);
                        return false;
                    }
                }
            }
            else if (l.mLock == LOCKTYPE.READ_EXCLUSIVE)
            {
                // check to see if anybody else has a lock on the same computer
                foreach (DicLock tc in dlist)
                {
                    // READ_EXCLUSIVE fails on any CREATE lock and on any lock of any type held on
                    // the same computer. Locks held on other computers do not block it.
                    if (tc.mLock == LOCKTYPE.CREATE)
                    {
                        Trace(TRACE_DEBUG,
                            "{0} {1} Attempted {2} lock of DID {3} failed: {4} lock exists",
                            aClient.RequestId, aClient, l.mLock, aRequest.DID, tc.mLock);
                        return false;
                    }
                    // Even a plain READ held on the same computer blocks it.
                    if (tc.mClient.Computer == aClient.Computer)
                    {
                        Trace(TRACE_DEBUG,
                            "{0} {1} Attempted {2} lock of DID {3} failed: lock exists on same computer",
                            aClient.RequestId, aClient, l.mLock, aRequest.DID);
                        return false;
                    }
                }
            }
            else if (l.mLock == LOCKTYPE.WRITE)
            {
                // check to see if anybody has a lock
                foreach (DicLock tc in dlist)
                {
                    // WRITE fails on any WRITE or CREATE lock on any computer, and on any lock
                    // held on the same computer. READ and READ_EXCLUSIVE locks held on other
                    // computers do not block it.
                    if ((tc.mLock == LOCKTYPE.WRITE) || (tc.mLock == LOCKTYPE.CREATE))
                    {
                        Trace(TRACE_DEBUG,
                            "{0} {1} Attempted {2} lock of DID {3} failed: {4} lock exists",
                            aClient.RequestId, aClient, l.mLock, aRequest.DID, tc.mLock);
                        return false;
                    }
                    // Reached only for READ or READ_EXCLUSIVE holders, since WRITE and CREATE were
                    // rejected above.
                    if (tc.mClient.Computer == aClient.Computer)
                    {
                        Trace(TRACE_DEBUG,
                            "{0} {1} Attempted {2} lock of DID {3} failed: lock exists on same computer",
                            aClient.RequestId, aClient, l.mLock, aRequest.DID);
                        return false;
                    }
                }
            }
            else
            { // unknown request type
                // The DID's list was still created and the version manager still received
                // RegisterInterest before this return.
                return false;
            }
            
            // The lock is added with its possibly upgraded type. Nothing is removed on later
            // failures in the same request until the caller rolls back.
            dlist.Add(l);

            Trace(TRACE_DEBUG, "{0} {1} Attempted {2} lock of DID {3} succeeded",
                aClient.RequestId, aClient, l.mLock, aRequest.DID);
            return true;
        }

        /// <summary>
        /// Called for release, abort and rollback of a partial grant. It returns true only when the
        /// client held a lock; otherwise ReleaseLocks goes on to the queued-request search. An
        /// InvalidClientException from deregistration is ignored so that removing locks still proceeds.
        /// </summary>
        private bool ReleaseLocksByClient(IClient aClient, bool aNormalExit)
        {
            // aNormalExit is true for release but false for abort
            bool found = false;

            // Deregistration comes first and always runs. A client the version manager does not
            // know raises InvalidClientException, which is swallowed.
            try
            {
                mVersionManager.DeregisterClient(aClient);
            }
            catch (InvalidClientException)
            {
            }

            // loop over all dictionaries and remove lock if it exists for this client
            foreach (KeyValuePair<int, List<DicLock>> kvpair in mLocksByDID)
            {
                // Removes every lock the client holds in this DID's list, CREATE locks included.
                // The emptied list stays in the map.
                int cc = kvpair.Value.RemoveAll(new ClientMatch(aClient).Equals);
                if (cc != 0)
                {
                    found = true;
                    // Only an abort resets the cache version, and only for DIDs where a lock was
                    // actually removed.
                    if (aNormalExit)
                    {
                        Trace(TRACE_DEBUG, "{0} {1} Removed client lock on DID {2}",
                            aClient.RequestId, aClient, kvpair.Key);
                    }
                    else
                    {
                        Trace(TRACE_DEBUG, "{0} {1} Removed client lock on DID {2} and reset cache",
                            aClient.RequestId, aClient, kvpair.Key);
                        // The reset is keyed by the client's computer, not by the client.
                        mVersionManager.ResetCacheVersion(aClient.Computer, kvpair.Key);
                    }
                }
            }
            // false means no DID list held a lock for the client. ReleaseLocks then searches the
            // queue.
            return found;
        }

        // Register one or more ResetCache requests
        // aWhat = "THIS" | "ALL" | "60001551-4056-45B9-8379-D8F233D435E5" (computer GUID)
        internal void ResetCacheStatus(IClient aClient, string aWhat)
        {
            // Any value other than "THIS" or "ALL" is passed through unchanged as the computer
            // identifier.
            string computer = aWhat;
            // "THIS" uses the caller's computer. "ALL" passes null to the version manager.
            if (aWhat == "THIS") { computer = aClient.Computer; }
            else if (aWhat == "ALL") { computer = null; }
            // Taken so the version manager call is serialized with the grant attempts on the Run
            // thread.
            lock (mLock)
            {
                 mVersionManager.ResetCacheVersion(computer);
            }
        }
        #endregion

        private enum UpdateStatus
        {
            Complete,
            Locked,
            Error
        }
    }
}
