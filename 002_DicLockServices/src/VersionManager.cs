using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.IO;

namespace DicLockServices
{
    /// <summary>
    /// Tracks the state of each dictionary and the cache state of each connected client. Dictionary updates are
    /// applied straight away when possible, otherwise they are held as pending until the clients that are cache
    /// updating the dictionary have finished.
    /// </summary>
    public class VersionManager : DebugTrace
    {
        /// <summary>
        /// Simple predicate class used as a matching template for iterating through lists of dictionary IDs (DID).
        /// </summary>
        private class IsMatchDID
        {
            private int mComparison;

            public IsMatchDID(int aDID)
            {
                mComparison = aDID;
            }

            /// <summary>
            /// Matches a DID equal to the last one compared, then remembers the given DID. On a sorted list this
            /// matches the compared DID and any repeated entries.
            /// </summary>
            public bool Equals(int aDID)
            {
                // The comparison is stateful: each call moves the remembered DID forward, so one
                // instance must be used for a single pass over one list only.
                bool isMatch = mComparison == aDID;
                mComparison = aDID;
                return isMatch;
            }

            public bool GreaterThanEqual(int aDID)
            {
                // Used with FindIndex on a sorted list to locate the first entry not below the
                // DID, which is where a new DID is inserted.
                return aDID >= mComparison;
            }
        }

        /// <summary>
        /// Internal class for giving the EventReactor a context when processing dictionary related events
        /// </summary>
        internal class DicErrorDetails
        {
            public IClient mClient;
            public int mDID;
            public string mError;

            public DicErrorDetails(IClient aClient, int aDID, string aError)
            {
                mClient = aClient;
                mDID = aDID;
                mError = aError;
            }
        }

        /// <summary>
        /// Holds the details of each Enabler client that is connected
        /// </summary>
        private class ClientInfo
        {
            internal readonly string mUpdateId = VersionManager.GetNextUpdateId();
            internal CacheClientState mCacheState = CacheClientState.NothingRegistered;
            internal int[] mUpdateDic = new int[8];

            /// <summary>
            /// Adds an interest in a dictionary by updating a clients interest table
            /// </summary>
            /// <param name="aDID">The dictionary ID which must be cache updated</param>
            internal void AddInterest(int aDID)
            {
                mCacheState = CacheClientState.UpdatesRegistered;

                int i = 0;
                // Finds the first free slot; a zero entry marks an empty slot, so DID 0 can never
                // be recorded as an interest.
                for (; i < mUpdateDic.Length && mUpdateDic[i] != 0; i++) { }

                // When every slot is taken the table doubles, e.g. 8 to 16 slots, with the old
                // entries copied to the front and the new slot at index 8.
                if (i == mUpdateDic.Length)
                {
                    int[] updateDic = new int[mUpdateDic.Length * 2];
                    Array.Copy(mUpdateDic, updateDic, mUpdateDic.Length);
                    mUpdateDic = updateDic;
                }

                mUpdateDic[i] = aDID;
            }
        }

        /// <summary>
        /// Simple internal class to hold a client computer and the total number of times the Enabler clients running on
        /// the computer have connected and when last one did.
        /// </summary>
        private class ClientComputerDetails
        {
            internal DateTime mLastSeen;
            internal int mTotalConnections;
            internal List<int> mDicRemovals = new List<int>();
        }

        private static long mMasterUpdateId = DateTime.Now.Ticks;
        private Dictionary<IClient, ClientInfo> mCurrClients = new Dictionary<IClient, ClientInfo>(100);
        private Dictionary<int, DictionaryVersionInfo> mDicVersions = new Dictionary<int, DictionaryVersionInfo>(10000);
        private Dictionary<string, ClientComputerDetails> mClientComputers = new Dictionary<string, ClientComputerDetails>();        

        public VersionManager()
            : base("VERSIONS")
        {
            if (Configuration.Instance.AlwaysForceCacheUpdate)
            {
                Console.WriteLine("  +-------------------------------------------------------------+\n" +
                                  "  |  !! FORCING CACHE UPDATE ON ALL SERVERS ON ALL REQUESTS !!  |\n" +
                                  "  |     tsdiclock.ini [debug] alwaysForceCacheUpdate = true     |\n" +
                                  "  +-------------------------------------------------------------+\n");
            }
            
            SetupIncomingDirectory();
        }

        /// <summary>
        /// Sets up the incoming directory for the temporary files just after the server has started.
        /// </summary>
        private void SetupIncomingDirectory()
        {
            // Taking an id here makes the log show where ids for this run begin, so files named
            // with earlier ids can be told apart.
            string updateId = GetNextUpdateId();

            if (!Directory.Exists(Configuration.Instance.DictionaryUpdatePath))
            {
                Trace(DEBUG_LEVEL.INFO, "Creating the incoming directory");

                try
                {
                    Directory.CreateDirectory(Configuration.Instance.DictionaryUpdatePath);
                }
                catch (Exception ex)
                {
                    Trace(DEBUG_LEVEL.BHV_BREAK, "Unable to create the incoming directory. " + ex.Message);
                    // The server cannot accept updates without an incoming directory, so a failure
                    // to create it stops start-up.
                    throw new FatalException("Unable to create the incoming directory. " + ex.Message);
                }
            }
            else
            {
                Trace(DEBUG_LEVEL.INFO, "Cleaning the existing incoming directory");
                string message = string.Empty;

                foreach (string file in Directory.GetFiles(Configuration.Instance.DictionaryUpdatePath))
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch (Exception ex)
                    {
                        Trace(DEBUG_LEVEL.BHV_BREAK, "Failed to delete file from incoming directory. " + ex.Message);
                        // Failures are collected and reported once in the event log so the rest of
                        // the directory is still cleaned.
                        message = message + ex.Message + "\r\n";
                    }
                }

                foreach (string directory in Directory.GetDirectories(Configuration.Instance.DictionaryUpdatePath))
                {
                    try
                    {
                        Directory.Delete(directory, true);
                    }
                    catch (Exception ex)
                    {
                        Trace(DEBUG_LEVEL.BHV_BREAK, "Failed to delete directory from incoming directory. " + ex.Message);
                        message = message + ex.Message + "\r\n";
                    }
                }

                if (!string.IsNullOrEmpty(message))
                {
                    Trace(DEBUG_LEVEL.BHV_BREAK, "Unable to clean the incoming directory");
                    DebugTraceService.WriteEventLog(DEBUG_LEVEL.BHV_BREAK, "Unable to delete existing files from the incoming directory.\r\n\r\n" + message + "\r\nNew dictionary entries start from: " + updateId);
                }
            }
            Trace(DEBUG_LEVEL.INFO, "New dictionary entries start from: " + updateId);
        }

        /// <summary>
        /// Registers a client with the version manager and gives it a new update id. A computer seen for the first
        /// time takes over the outstanding dictionary removals known for all other computers.
        /// </summary>
        /// <param name="aClient"></param>
        public void RegisterClient(IClient aClient)
        {
            try
            {
                ClientInfo client = new ClientInfo();
                aClient.UpdateId = client.mUpdateId;
                // Adding a client that is already registered throws, which surfaces as
                // InvalidClientException.
                mCurrClients.Add(aClient, client);

                ClientComputerDetails computer;
                if (!mClientComputers.TryGetValue(aClient.Computer, out computer))
                {
                    computer = new ClientComputerDetails();

                    // A new computer has never cached anything, so it takes over every removal
                    // outstanding for any known computer. Duplicates from several computers are
                    // removed below.
                    foreach (KeyValuePair<string, ClientComputerDetails> other in mClientComputers)
                    {
                        computer.mDicRemovals.AddRange(other.Value.mDicRemovals);
                    }
                    computer.mDicRemovals.Sort();
                    // The predicate starts by comparing against 0 and then remembers each DID it
                    // sees, so on the sorted list it removes any zero entries and every repeated
                    // DID after its first copy. Sorting first is what makes the repeats adjacent.
                    computer.mDicRemovals.RemoveAll(new IsMatchDID(0).Equals);
                    mClientComputers.Add(aClient.Computer, computer);
                }

                computer.mLastSeen = DateTime.Now;
                computer.mTotalConnections++;

                Trace(DEBUG_LEVEL.INFO, "{0} {1} registered, using update ID of {2}", aClient.RequestId, aClient, aClient.UpdateId);
            }
            catch
            {
                throw new InvalidClientException();
            }
        }
        
        /// <summary>
        /// Registers the client's interest in a dictionary and indicates the status of that dictionary in the
        /// client's cache.
        /// </summary>
        /// <param name="aClient"></param>
        /// <param name="aDID"></param>
        /// <returns></returns>
        public CacheDicStatus RegisterInterest(IClient aClient, int aDID)
        {
            ClientInfo client = GetClientInfo(aClient, CacheClientState.NothingRegistered | CacheClientState.UpdatesRegistered);
            
            CacheDicStatus status;
            DictionaryVersionInfo dictionary = GetVersionInfo(aDID);

            // A dictionary in creation has no content to refresh yet, so the client is told it is
            // current and takes no lock.
            if (dictionary.mState == DICSTATE.Creating)
            {
                Trace(DEBUG_LEVEL.VIOLATION, "{0} {1} DID {2} is still being created", aClient.RequestId, aClient, aDID);
                status = CacheDicStatus.Current;
            }
            else if (dictionary.mState == DICSTATE.Deleted)
            {
                Trace(DEBUG_LEVEL.VIOLATION, "{0} {1} DID {2} has been deleted", aClient.RequestId, aClient, aDID);
                status = CacheDicStatus.DeleteRequired;
                // The interest is recorded so that the later cache update holds a lock on the
                // deleted dictionary as well.
                client.AddInterest(aDID);
            }
            else if (dictionary.NeedCacheUpdate(aClient))
            {
                Trace(DEBUG_LEVEL.VIOLATION, "{0} {1} DID {2} needs updating on {3}", aClient.RequestId, aClient, aDID, aClient.Computer);
                status = CacheDicStatus.UpdateRequired;
                client.AddInterest(aDID);
            }
            else
            {
                Trace(DEBUG_LEVEL.VIOLATION, "{0} {1} DID {2} is current on {3}", aClient.RequestId, aClient, aDID, aClient.Computer);
                status = CacheDicStatus.Current;
            }
            
            return status;
        }

        /// <summary>
        /// Retrieves the clients outstanding dictionary removals, at most five at a time
        /// </summary>
        /// <param name="aClient">The client retreiving the dictionary removals</param>
        /// <returns>An array of dictionary ids</returns>
        public int[] GetCacheRemovals(IClient aClient)
        {
            ClientComputerDetails computer = mClientComputers[aClient.Computer];
            if (computer.mDicRemovals.Count == 0)
            {
                // An empty list gives null rather than an empty array.
                return null;
            }

            // At most five removals are handed out per call; entries only leave the list once the
            // matching cache update completes, so later calls return the next ones.
            if (computer.mDicRemovals.Count > 5)
            {
                int[] removals = new int[5];
                for (int i = 0; i < removals.Length; i++)
                {
                    removals[i] = computer.mDicRemovals[i];
                }
                return removals;
            }

            return computer.mDicRemovals.ToArray();
        }

        /// <summary>
        /// Informs the version manager that the cache update process has finished, either to indicate that the cache is completely
        /// up to date or so that the manager can being processing the updates, depending upon the registration made by a client
        /// before calling RegisterInterest.
        /// </summary>
        /// <param name="aClient"></param>
        /// <returns></returns>
        public CacheClientState StartCacheUpdates(IClient aClient)
        {
            ClientInfo client = GetClientInfo(aClient,
                                              CacheClientState.NothingRegistered | CacheClientState.UpdatesRegistered);
            // A client that registered no interests skips straight to current; otherwise every
            // recorded DID gets a cache update lock.
            if (client.mCacheState == CacheClientState.NothingRegistered)
            {
                Trace(DEBUG_LEVEL.INFO, "{0} {1} has no cache updates required", aClient.RequestId, aClient);
                client.mCacheState = CacheClientState.SystemIsCurrent;
            }
            else
            {
                Trace(DEBUG_LEVEL.INFO, "{0} {1} has started cache updates", aClient.RequestId, aClient);
                client.mCacheState = CacheClientState.UpdatesInProgress;

                for (int i = 0; i < client.mUpdateDic.Length; i++)
                {
                    int id = client.mUpdateDic[i];
                    // Zero entries are empty slots left by AddInterest or by completed updates.
                    if (id != 0)
                    {
                        Trace(DEBUG_LEVEL.VIOLATION, "{0} {1} locking DID {2} for cache update on {3}", aClient.RequestId, aClient, id, aClient.Computer);
                        DictionaryVersionInfo dicInfo = mDicVersions[id];
                        dicInfo.AddCacheUpdateLock(aClient);
                    }
                }
            }

            return client.mCacheState;
        }
        
        /// <summary>
        /// Informs the VersionManager that an individual cache update has completed. If all dictionaries the client expected to
        /// be cache updating have been completed then the state is set to "System is Current".
        /// </summary>
        /// <param name="aClient"></param>
        /// <param name="aDID"></param>
        /// <returns></returns>
        public CacheClientState CacheUpdateCompleted(IClient aClient, int aDID)
        {
            ClientInfo client = GetClientInfo(aClient, CacheClientState.UpdatesInProgress);

            Trace(DEBUG_LEVEL.INFO, "{0} {1} completed cache update of DID {2} on {3}", aClient.RequestId, aClient, aDID, aClient.Computer);

            
            // check if the client was told to update this dictionary
            //
            int i = 0;
            for (; i < client.mUpdateDic.Length; i++)
            {
                if (aDID == client.mUpdateDic[i])
                {
                    Trace(DEBUG_LEVEL.VIOLATION, "{0} {1} unlocking DID {2} from cache lock on {3}", aClient.RequestId, aClient, aDID, aClient.Computer);
                    client.mUpdateDic[i] = 0;
                    
                    // and update it's version in the version manager
                    //
                    DictionaryVersionInfo dicInfo = mDicVersions[aDID];
                    // The cache version is recorded before the lock is released so that a pending
                    // update applied next sees this computer as current.
                    dicInfo.UpdateCacheVersion(aClient);
                    dicInfo.RemoveCacheUpdateLock(aClient);
                    // Releasing this lock may leave the dictionary with no locks, so a held
                    // create, update or delete is applied straight away.
                    ProcessPendingUpdate(dicInfo);

                    // Only a deleted dictionary has a removal entry to clear; for any other state
                    // the loop is left here.
                    if (dicInfo.State != DICSTATE.Deleted)
                    {
                        break;
                    }

                    // The dictionary was deleted, so once this computer has refreshed it the
                    // removal no longer needs to be handed out for this computer.
                    mClientComputers[aClient.Computer].mDicRemovals.RemoveAll(delegate(int did) { return did == aDID; });
                    break;
                }
            }

            // this shouldn't ever happen
            //
            if (i == client.mUpdateDic.Length)
            {
                string dicUpdateError = string.Format("client is not responsible for DID {0}", aDID);
                Trace(DEBUG_LEVEL.BHV_BREAK, "{0} {1} {2}", aClient.RequestId, aClient, dicUpdateError);
                throw new DictionaryUpdateException(dicUpdateError);
            }

            // determine if the client is now current (only when all locks have been released)
            //
            i = 0;
            // The client is current only when every slot in its table is back to zero.
            for (; i < client.mUpdateDic.Length; i++)
            {
                if (client.mUpdateDic[i] != 0)
                {
                    break;
                }
            }
            
            if (i == client.mUpdateDic.Length)
            {
                Trace(DEBUG_LEVEL.INFO, "{0} {1} has completed cache updates", aClient.RequestId, aClient);
                client.mCacheState = CacheClientState.SystemIsCurrent;
            }

            return client.mCacheState;
        }
        
        /// <summary>
        /// Updates a dictionary on the master, either straight away or once no client holds a cache lock on it.
        /// </summary>
        /// <param name="aAction"></param>
        /// <param name="aClient"></param>
        /// <param name="aDID"></param>
        public void DictionaryUpdate(UpdateType aAction, IClient aClient, int aDID)
        {
            Trace(DEBUG_LEVEL.INFO, "{0} {1} attempting to {2} DID {3}", aClient.RequestId, aClient, aAction, aDID);

            DictionaryVersionInfo info = GetVersionInfo(aDID);

            if (aAction == UpdateType.Prepare)
            {
                // Prepare is accepted only for a dictionary that does not exist, and moves it to
                // the creating state so that a later Create is allowed.
                if (info.mState != DICSTATE.Deleted)
                {
                    Trace(DEBUG_LEVEL.BHV_BREAK, "{0} {1} prepare failed as DID {2} already exists", aClient.RequestId, aClient, aDID);
                    EventReactor.Instance.Queue("dictionary update error", OnError,
                        new DicErrorDetails(aClient, aDID, "Dictionary exists"));
                }
                else
                {
                    info.mState = DICSTATE.Creating;
                    EventReactor.Instance.Queue("dictionary update completed", OnCompleted, 
                        new DicErrorDetails(aClient, aDID, null));
                }
                return;
            }

            DictionaryVersion dicVersion = null;
            try
            {
                if (aAction == UpdateType.Create)
                {
                    dicVersion = new CreateDictionaryVersion(aClient, aDID);
                    
                    // The new version is built before the state is checked, so on a wrong state it
                    // must be removed again to leave nothing behind.
                    if (info.mState != DICSTATE.Creating)
                    {
                        Trace(DEBUG_LEVEL.BHV_BREAK, "{0} {1} create failed as DID {2} already exists", aClient.RequestId, aClient, aDID);
                        dicVersion.RemoveVersion();
                        EventReactor.Instance.Queue("dictionary update error", OnError,
                            new DicErrorDetails(aClient, aDID, "invalid dictionary"));
                        return;
                    }
                }
                else if (aAction == UpdateType.Update)
                {
                    dicVersion = new UpdateDictionaryVersion(aClient, aDID);
                    
                    // Update is allowed only on a dictionary in the normal state; a deleted or
                    // creating dictionary is rejected.
                    if (info.mState != DICSTATE.Normal)
                    {
                        Trace(DEBUG_LEVEL.BHV_BREAK, "{0} {1} update failed as DID {2} doesn't exist", aClient.RequestId, aClient, aDID);
                        dicVersion.RemoveVersion();
                        EventReactor.Instance.Queue("dictionary update error", OnError,
                            new DicErrorDetails(aClient, aDID, "invalid dictionary"));
                        return;
                    }
                }
                else if (aAction == UpdateType.Delete)
                {
                    dicVersion = new RemoveDictionaryVersion(aClient, aDID);
                }
            }
            catch (DictionaryUpdateException err)
            {
                EventReactor.Instance.Queue("dictionary update error", OnError,
                    new DicErrorDetails(aClient, aDID, err.Message));
                return;
            }

            // While any client holds a cache update lock the change is held as pending; it is
            // applied when the last lock is released.
            if (info.CanApplyUpdateNow())
            {
                ApplyDictionaryUpdate(info, dicVersion);
            }
            else
            {
                Trace(DEBUG_LEVEL.VIOLATION, "{0} {1} setting {2} as pending for DID {3}", aClient.RequestId, aClient, dicVersion, aDID);
                // Only one update is held per dictionary, so a later request replaces any earlier
                // pending one.
                if (info.mPendingUpdate != null)
                {
                    info.mPendingUpdate.RemoveVersion();
                    EventReactor.Instance.Queue("dictionary update error", OnError,
                        new DicErrorDetails(info.mPendingUpdate.mClient, aDID, "superseded by a later update"));
                }
                info.mPendingUpdate = dicVersion;
            }
        }
        
        /// <summary>
        /// Resets the cache version file injecting a new empty version file.
        /// </summary>
        /// <param name="aComputer"></param>
        /// <param name="aDID"></param>
        public void ResetCacheVersion(string aComputer, int aDID)
        {
            DictionaryVersionInfo dicInfo = GetVersionInfo(aDID);
            dicInfo.ResetVersion(aComputer);
        }

        /// <summary>
        /// Resets the cache version file injecting a new empty version file.
        /// </summary>
        /// <param name="aComputer"></param>
        public void ResetCacheVersion(string aComputer)
        {          
            foreach (KeyValuePair<int, DictionaryVersionInfo> dic in mDicVersions)
            {
                dic.Value.ResetVersion(aComputer);
            }
        }

        /// <summary>
        /// Updates the status page with the relevant statistics.
        /// </summary>
        /// <param name="sb"></param>
        public void GetStats(StringBuilder sb)
        {
            sb.Append("<h2>VersionManager</h2>");
            sb.Append("<table>");
            sb.AppendFormat("<tr><th>CurrClients Count:</th><td>{0}</td></tr>", mCurrClients.Count);
            sb.AppendFormat("<tr><th>DicVersions Count:</th><td>{0}</td></tr>", mDicVersions.Count);
            sb.AppendFormat("<tr><th>Client Count:</th><td>{0}</td></tr>", mClientComputers.Count);
            sb.Append("</table>");

            if (mClientComputers.Count > 0)
            {
                sb.Append(
                    "<table class='left' id='version'><tr><th>Client IP</th><th>Total Connections</th><th>Last Seen</th></tr>");

                DateTime now = DateTime.Now;
                ClientComputerDetails computerDetails;
                TimeSpan timeGap;

                foreach (KeyValuePair<string, ClientComputerDetails> computer in mClientComputers)
                {
                    computerDetails = computer.Value;
                    timeGap = now.Subtract(computerDetails.mLastSeen);

                    sb.AppendFormat("<tr><td>{0}</td><td>{1}</td><td>{2}</td></tr>", computer.Key,
                                    computerDetails.mTotalConnections, Client.FormatTimeSpan(timeGap));

                    if(computerDetails.mDicRemovals.Count > 0)
                    {
                        sb.AppendFormat("<tr><th colspan='2'>Outstanding dictionary removals (DID):</th><td>{0}<td></tr>", computerDetails.mDicRemovals.Count);

                        sb.Append("<tr><td colspan='3'>");
                        foreach (int removal in computerDetails.mDicRemovals)
                        {
                            sb.AppendFormat("{0} ", removal);
                        }

                        sb.Append("</td></tr>");
                    }
                }

                sb.Append("</table>");
            }

            sb.Append(
                "<h3>Cache Reset</h3><p>You can force the diclock server to reset the known dictionaries for a client. This will force the client to update it's copy of a dictionary the next time it requests it. There is usually no need to do this, however it has no negative effects other than causing some extra network traffic as the client updates the dictionaries.</p><p>Reset the cache for:<ul><li><a href='/reset/THIS'>your current client</a></li><li><a href='/reset/ALL'>all clients</a></li><li><a href='/' onclick=\"document.location='/reset/' + document.getElementById('ip').value; return false;\">a specified client</a>: <input id='ip' type='text' value='0.0.0.0' /> (must be an IP address)</li></ul>");
        }

        /// <summary>
        /// Retrieves a dictionary directory
        /// </summary>
        /// <param name="aDID"></param>
        /// <returns></returns>
        public static string GetActualDictionaryPath(int aDID)
        {
            // Dictionaries are grouped into folders of a thousand, e.g. DID 12345 lives under 12
            // in a folder named 12345.
            return Path.Combine(Configuration.Instance.DictionaryRepositoryPath,
                                string.Format("{0}{1}{2}", aDID / 1000, Path.DirectorySeparatorChar, aDID));
        }

        public static string GetActualParentDictionaryPath(int aDID)
        {
            return Path.Combine(Configuration.Instance.DictionaryRepositoryPath, (aDID / 1000).ToString());
        }

        public static string GetBackupDictionaryPath(IClient aClient, int aDID)
        {
            // The update id in the name keeps backups of the same dictionary from different
            // clients apart.
            return Path.Combine(Configuration.Instance.DictionaryBackupPath, aDID + "-" + aClient.UpdateId);
        }

        public static string GetIncomingDictionaryPath(IClient aClient, int aDID)
        {
            return Path.Combine(Configuration.Instance.DictionaryUpdatePath, aClient.UpdateId + "-" + aDID); 
        }
        
        /// <summary>
        /// Notifies the client that its dictionary update has failed.
        /// </summary>
        /// <param name="aContext"></param>
        internal static void OnError(object aContext)
        {
            DicErrorDetails info = (DicErrorDetails) aContext;
            info.mClient.OnDictionaryUpdateError(info.mDID, info.mError);
        }

        private static void OnCompleted(object aContext)
        {
            DictionaryVersion version;
            // The context is either the details queued by Prepare or the DictionaryVersion queued
            // after an applied update.
            if (aContext.GetType() == typeof(DicErrorDetails))
            {
                DicErrorDetails info = (DicErrorDetails)aContext;
                info.mClient.OnDictionaryUpdateCompleted(info.mDID);
            }
            else 
            {
                version = (DictionaryVersion)aContext;
                version.mClient.OnDictionaryUpdateCompleted(version.mDID);
            }
        }

        private void ApplyDictionaryUpdate(DictionaryVersionInfo aInfo, DictionaryVersion aVersion)
        {
            Trace(DEBUG_LEVEL.VIOLATION, "{0} {1} applying {2} for DID {3}", aVersion.mClient.RequestId, aVersion.mClient,aVersion, aVersion.mDID);

            String error;
            bool success = aVersion.ApplyVersion(out error);

            if (!success)
            {
                Trace(DEBUG_LEVEL.BHV_BREAK, "{0} {1} {2} failed as DID {3}: {4}", aVersion.mClient.RequestId, aVersion.mClient, aVersion, aVersion.mDID, error);

                // The failed version is removed so its files do not stay behind, and the client is
                // told through the event queue.
                aVersion.RemoveVersion();
                EventReactor.Instance.Queue("dictionary update error", OnError,
                    new DicErrorDetails(aVersion.mClient, aVersion.mDID, error));
                return;
            }

            // Only a create changes the state on success; exact type checks mean a subclass of
            // these versions would not match.
            if (aVersion.GetType() == typeof(CreateDictionaryVersion))
            {
                aInfo.mState = DICSTATE.Normal;
            }
            else if (aVersion.GetType() == typeof(RemoveDictionaryVersion))
            {
                IsMatchDID match;
                List<int> removals;
                int index;

                foreach (KeyValuePair<string, ClientComputerDetails> computer in mClientComputers)
                {
                    // A fresh predicate for each computer, holding the removed DID for GreaterThanEqual.
                    match = new IsMatchDID(aVersion.mDID);
                    removals = computer.Value.mDicRemovals;

                    // the computer that removed the dictionary has no outstanding removal for it
                    //
                    if (computer.Key == aVersion.mClient.Computer)
                    {
                        // This drops every entry equal to the removed DID.
                        removals.RemoveAll(delegate(int did) { return did == aVersion.mDID; });
                    }
                    // otherwise add the removal, keeping the list sorted
                    //
                    else
                    {
                        // The removal lists are kept in ascending order; the first entry at or
                        // above the DID is the insertion point, e.g. inserting 15 into [10, 20]
                        // goes at index 1 giving [10, 15, 20].
                        index = removals.FindIndex(match.GreaterThanEqual);
                        if (index >= 0)
                        {
                            // An equal entry means the removal is already recorded, so nothing is
                            // inserted and the list keeps no duplicates.
                            if (removals[index] != aVersion.mDID)
                            {
                                removals.Insert(index, aVersion.mDID);
                            }
                        }
                        else
                        {
                            // No entry is at or above the DID, so it belongs at the end of the
                            // list.
                            removals.Add(aVersion.mDID);
                        }
                    }
                }
            }

            // set the VersionInfo to point at the new version
            //
            Trace(DEBUG_LEVEL.INFO, "{0} {1} succeeded to {2} DID {3}", aVersion.mClient.RequestId, aVersion.mClient, aVersion, aVersion.mDID);
            // The dictionary info is moved to the new version before the completion event is
            // queued.
            aInfo.OnUpdated(aVersion);
            EventReactor.Instance.Queue("dictionary update completed", OnCompleted, aVersion);
        }

        /// <summary>
        /// Indicates that a client is no longer running and removes it's interest tables and makes it's dictionaries
        /// available for update.
        /// </summary>
        /// <param name="aClient"></param>
        public void DeregisterClient(IClient aClient)
        {
            ClientInfo client = GetClientInfo(aClient, CacheClientState.NothingRegistered | 
                                                       CacheClientState.UpdatesRegistered | 
                                                       CacheClientState.UpdatesInProgress | 
                                                       CacheClientState.SystemIsCurrent);

            if (client.mCacheState == CacheClientState.UpdatesInProgress)
            {
                // if the client doesn't properly cache update the version manager will
                // effectively deadlock the dictionary
                //
                for (int i = 0; i < client.mUpdateDic.Length; i++)
                {
                    int id = client.mUpdateDic[i];
                    if (id != 0)
                    {
                        DictionaryVersionInfo dicInfo = mDicVersions[id];
                        dicInfo.RemoveCacheUpdateLock(aClient);
                        // Removing the departed client's lock may free a held update, which is
                        // applied here rather than waiting for the next completion.
                        ProcessPendingUpdate(dicInfo);

                        // A dictionary still being created when its creating client goes away goes
                        // back to the deleted state, so a later prepare can start again.
                        if(DICSTATE.Creating == dicInfo.mState)
                        {
                            dicInfo.mState = DICSTATE.Deleted;
                        }
                    }
                }
            }

            // The update id is cleared so the departed client cannot be matched to incoming or
            // backup paths built from it.
            aClient.UpdateId = string.Empty;
            mCurrClients.Remove(aClient);
            Trace(DEBUG_LEVEL.INFO, "{0} {1} deregistered", aClient.RequestId, aClient);
        }

        private static bool DictionaryDirectoryExists(int aDID)
        {
            string path = GetActualDictionaryPath(aDID);
            return Directory.Exists(path);
        }

        /// <summary>
        /// Retrieves the version details of a dictionary, adding them when the dictionary is first seen.
        /// </summary>
        /// <param name="aDID"></param>
        /// <returns></returns>
        private DictionaryVersionInfo GetVersionInfo(int aDID)
        {
            DictionaryVersionInfo info;
            if (!mDicVersions.TryGetValue(aDID, out info))
            {
                info = new DictionaryVersionInfo();
                // A dictionary first seen here takes its state from whether its directory exists
                // in the repository.
                info.mState = DictionaryDirectoryExists(aDID) ? DICSTATE.Normal : DICSTATE.Deleted;
                mDicVersions.Add(aDID, info);
            }
            return info;
        }

        /// <summary>
        /// Retrieves a registered client and checks that it is in one of the expected states.
        /// </summary>
        /// <param name="aClient"></param>
        /// <param name="aExpectedState"></param>
        /// <returns></returns>
        private ClientInfo GetClientInfo(IClient aClient, CacheClientState aExpectedState)
        {
            ClientInfo client;
            if (aClient == null || !mCurrClients.TryGetValue(aClient, out client))
            {
                throw new InvalidClientException();
            }

            // The expected state is a set of flags; the client's current state must be one of
            // them, otherwise the call is out of order.
            if ((aExpectedState & client.mCacheState) != client.mCacheState)
            {
                throw new InvalidClientStateException();
            }

            return client;
        }

        /// <summary>
        /// Applies a pending update to the dictionary once it is no longer locked.
        /// </summary>
        /// <param name="aInfo"></param>
        private void ProcessPendingUpdate(DictionaryVersionInfo aInfo)
        {
            if (aInfo.mPendingUpdate != null && aInfo.CanApplyUpdateNow())
            {
                ApplyDictionaryUpdate(aInfo, aInfo.mPendingUpdate);
                // The pending update is cleared only after it has been applied, failed or not, so
                // it is never applied twice.
                aInfo.mPendingUpdate = null;
            }
        }

        /// <summary>
        /// Generates the next unique update id as a string of capital letters.
        /// </summary>
        /// <returns></returns>
        private static string GetNextUpdateId()
        {
            // Ids are built from a counter seeded with the start time in ticks, so they differ
            // between server runs, and Interlocked keeps them unique across threads.
            long id = Interlocked.Increment(ref mMasterUpdateId);
            char[] letters = new char[20];
            int start = letters.Length;
            // The counter is written in base 26 with A as zero, most significant letter first;
            // e.g. 27 gives "BB". Twenty letters are enough for any positive long.
            for (; id > 0; id /= 26)
            {
                letters[--start] = (char)('A' + id % 26);
            }
            return new string(letters, start, letters.Length - start);
        }
    }
}
