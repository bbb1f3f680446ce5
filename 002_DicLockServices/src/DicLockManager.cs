using System;
using System.Net.Sockets;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace DicLockServices
{
	#region class DictionaryVersionInfo

	class DictionaryVersionInfo
	{
		// Dictionary state
		internal DICSTATE mState;
		public DICSTATE State { get { return mState; } }

		// The version the dictionary will be in when we apply the update
		// controlled by manager class.
		// null means "nothing pending"
		internal DictionaryVersion mPendingUpdate;

		// version counter of the current dictionary
		int mServerVersion = 1;
		internal int ServerVersion { get { return mServerVersion; } }

		// version number inside local engine directories
		SortedList<String, int> mLocalVersion = new SortedList<String, int>();

		// for each dictionary the client is using, mark that we can not 
		// update it because the client may exist
		List<IClient> mUpdateLocks = new List<IClient>();


		// Check if a computer needs new cache. Raise the version
		internal bool NeedCacheUpdate(IClient aClient)
		{
			if (Configuration.Instance.AlwaysForceCacheUpdate)
				return true;

			// If we have no version, it means API engine does not have any cache
			int lNowVersion;
			// A computer with no recorded version has never received a cache, so it always needs
			// one.
			if (!mLocalVersion.TryGetValue(aClient.Computer, out lNowVersion))
				return true;

			// Example: server version 3 and a recorded local version of 2 means the cache is
			// stale; equal values mean it is current.
			return (lNowVersion < mServerVersion);
		}


		// Mark that we are running an ongoing dictionary session, so it is
		// not safe to install a new version.
		// This is called from the normalize() call
		internal void AddCacheUpdateLock(IClient aClient)
		{
			// Locks are keyed by computer name, not by client object, so a second session from the
			// same computer is rejected even over a new connection.
			foreach (var lClient in mUpdateLocks)
				if (aClient.Computer == lClient.Computer)
					throw new Exception("Cannot add two locks for the same computer");

			mUpdateLocks.Add(aClient);
		}


		// Mark that we are no longer running a session
		// This is called from the endsession
		internal void RemoveCacheUpdateLock(IClient aClient)
		{
			// Removal matches the same client instance that was added; a different object for the
			// same computer leaves the lock in place.
			mUpdateLocks.Remove(aClient);
		}


		// Update cache version for this computer.
		// This is called from the normalize() when a cache file is sent
		internal void UpdateCacheVersion(IClient aClient)
		{
			mLocalVersion[aClient.Computer] = mServerVersion;
		}


		// Check if we can apply an update now, Called from the timer tick()
		internal bool CanApplyUpdateNow()
		{
			// An update may be applied only while no session holds a lock on this dictionary.
			return (mUpdateLocks.Count == 0);
		}


		// Called when the version is updated
		internal void OnUpdated(DictionaryVersion aVersion)
		{
			// Raising the server version makes every other computer's recorded version stale, so
			// each one gets a new cache on its next normalize.
			mServerVersion++;

			// Since we know that all the normalizations will go to the new directory
			// The server version = local version
			UpdateCacheVersion(aVersion.mClient);

			if (aVersion.GetType() == typeof(RemoveDictionaryVersion))
				mState = DICSTATE.Deleted;
		}

		// Called when tocket is closed (crash or exit), the next
		// time the computer normalizes it should get the new cache
		// file.
		internal void ResetVersion(string aComputer)
		{
			// A null computer clears every entry, forcing all computers to fetch a new cache.
			if (aComputer == null)
				mLocalVersion.Clear();
			else
				mLocalVersion.Remove(aComputer);
		}
	}


	#endregion
}

namespace DicLockServices
{
		#region base class DictionaryVersion

		public abstract class DictionaryVersion : DebugTrace
		{
			public readonly IClient mClient;
			public readonly int mDID;

			protected DictionaryVersion(IClient aClient, int aDID) : base("DICVER")
			{
				mClient = aClient;
				mDID = aDID;
			}

			// called to apply the version after the update
			// returns false if apply failed
			public abstract bool ApplyVersion(out string aError);

			// called when we no longer need the version
			public void RemoveVersion()
			{
				String lPath = VersionManager.GetIncomingDictionaryPath(mClient, mDID);
				RemoveDir("incoming", lPath);
			}

			// move directory
			protected bool MoveDirectory(string aFromType, string aFromDir, string aToType, string aToDir)
			{
				Trace(CLINFO, "{0} MoveDirectory, DID {1}, from {2} '{3}' to {4} '{5}'", mClient.RequestId, mDID, aFromType, aFromDir, aToType, aToDir);

				// Only the parent is created; the target itself must not exist yet, because
				// Directory.Move fails if it does.
				string lToDir = Path.GetDirectoryName(aToDir);

				try
				{
					Directory.CreateDirectory(lToDir);
				}
				catch (Exception lExc)
				{
					string lText = string.Format("{0} CreateDirectory failed, DID {1}, {2} parent '{3}'. {4}", mClient.RequestId, mDID, aToType, lToDir, lExc.Message);
					Trace(CLERROR, lText);
					DebugTraceService.WriteEventLog(DebugTrace.CLWARN, lText);
					return false;
				}

				// move the incoming directory to the actual location
				try
				{
					Directory.Move(aFromDir, aToDir);
				}
				catch (Exception lExc)
				{
					string lText = string.Format("{0} MoveDirectory failed, DID {1}, from {2} '{3}' to {4} '{5}'. {6}", mClient.RequestId, mDID, aFromType, aFromDir, aToType, aToDir, lExc.Message);
					Trace(CLERROR, lText);
					DebugTraceService.WriteEventLog(DebugTrace.CLWARN, lText);
					return false;
				}

				return true;
			}


			// Remove a directory
			protected void RemoveDir(string aType, string aPath)
			{
				Trace(CLINFO, "{0} RemoveDir, DID {1}, {2} '{3}'", mClient.RequestId, mDID, aType, aPath);

				try
				{
					Directory.Delete(aPath, recursive: true);
				}
				catch (DirectoryNotFoundException)
				{
				}
				catch (Exception lExc)
				{
					string lText = string.Format("{0} RemoveDir failed, DID {1}, {2} '{3}'. {4}", mClient.RequestId, mDID, aType, aPath, lExc.Message);
					Trace(CLERROR, lText);
					DebugTraceService.WriteEventLog(DebugTrace.CLWARN, lText);
				}
			}

			protected void RemoveParentDir(int aDID)
			{
				try
				{
					string lParentDir = VersionManager.GetActualParentDictionaryPath(aDID);
					// Non-recursive delete removes the parent only when it is empty; any failure,
					// including a non-empty parent, is ignored.
					Directory.Delete(lParentDir, false);
				}
				catch
				{
				}
			}

			// Execute a hook
			protected void ExecuteHook(IClient aClient, string[] aHook, int aDID, string aOldVersion, string aNewVersion)
			{
				// A null hook means none is configured. Index 0 is the command and index 1 the
				// argument template.
				if (aHook == null)
					return;

				try
				{
					// Build the arguments
					string lArgs = aHook[1];
					lArgs = lArgs.Replace("{did}", aDID.ToString());
					lArgs = lArgs.Replace("{newpath}", aNewVersion);
					lArgs = lArgs.Replace("{oldpath}", aOldVersion);

					// Start the process
					Trace(CLDEBUG, "{0} Executing hook process. Command: {1}, Args: {2}", aClient.RequestId, aHook[0], lArgs);
					using (var lProcess = System.Diagnostics.Process.Start(aHook[0], lArgs))
					{
						// Wait for the process to end
						if (!lProcess.WaitForExit(Configuration.Instance.HookTimeoutMillis))
						{
							Trace(CLFATAL, "{0} Killing hook process. Failed to exit within {1} milliseconds. Command: {2}, Args: {3}", aClient.RequestId, Configuration.Instance.HookTimeoutMillis, aHook[0], lArgs);
							lProcess.Kill();
							return;
						}

						// Check the exit code
						if (lProcess.ExitCode != 0)
						{
							Trace(CLERROR, "{0} Hook process failed with exit code {1}. Command: {2}, Args: {3}", aClient.RequestId, lProcess.ExitCode, aHook[0], lArgs);
						}
					}
				}
				catch (Exception lExc)
				{
					Trace(CLERROR, "{0} Exception during hook processing: {1}. Command: {2}, Args: {3}", aClient.RequestId, lExc.ToString(), aHook[0], aHook[1]);
				}
			}
		}
		#endregion


		#region class CreateDictionaryVersion

		public class CreateDictionaryVersion : DictionaryVersion
		{
			public override string ToString()
			{
				return "CREATE";
			}

			public CreateDictionaryVersion(IClient aClient, int aDID) : base(aClient, aDID)
			{
				String lActual = VersionManager.GetActualDictionaryPath(mDID);
				String lIncoming = VersionManager.GetIncomingDictionaryPath(mClient, mDID);

				// Checks are done when the version is created so a bad request fails at once
				// instead of later in the timer.
				if (!Directory.Exists(lIncoming))
				{
					string lText = string.Format("incoming directory for new DID {0} does not exist. Expected: {1}", mDID, lIncoming);
					Trace(CLERROR, "{0} {1} {2}", mClient.RequestId, mClient, lText);
					throw new DictionaryUpdateException(lText);
				}

				if (Directory.Exists(lActual))
				{
					string lText = string.Format("dictionary directory for new DID {0} already exists", mDID);
					Trace(CLERROR, "{0} {1} {2}", mClient.RequestId, mClient, lText);
					// The incoming copy is discarded here because it can never be installed while
					// the target exists.
					RemoveDir("incoming", lIncoming);
					throw new DictionaryUpdateException(lText);
				}
			}

			// This is done via timer to not cause clients to wait for
			// the file-move to complete
			public override bool ApplyVersion(out string aError)
			{
				String lActual = VersionManager.GetActualDictionaryPath(mDID);
				String lIncoming = VersionManager.GetIncomingDictionaryPath(mClient, mDID);
				aError = null;

				// move the incoming directory to the actual location
				if (!MoveDirectory("incoming", lIncoming, "actual", lActual))
				{
					aError = "disk error moving incoming directory to actual directory for DID " + mDID;
					Trace(CLERROR, "{0} Failed to create DID {1}", mClient.RequestId, mDID);

					// better remove files
					RemoveDir("incoming", lIncoming);
					RemoveDir("actual", lActual);
					RemoveParentDir(mDID);
					return false;
				}

				// A new dictionary has no previous version, so the old path is passed as an empty
				// string.
				ExecuteHook(mClient, Configuration.Instance.HookCreate, mDID, "", lActual);
				return true;
			}
		}
		#endregion


		#region class UpdateDictionaryVersion

		public class UpdateDictionaryVersion : DictionaryVersion
		{
			public override string ToString()
			{
				return "UPDATE";
			}

			public UpdateDictionaryVersion(IClient aClient, int aDID) : base(aClient, aDID)
			{
				String lActual = VersionManager.GetActualDictionaryPath(mDID);
				String lIncoming = VersionManager.GetIncomingDictionaryPath(mClient, mDID);

				if (!Directory.Exists(lIncoming))
				{
					string lText = string.Format("incoming directory for updated DID {0} does not exist", mDID);
					Trace(CLERROR, "{0} {1} {2}", mClient.RequestId, mClient, lText);
					throw new DictionaryUpdateException(lText);
				}

				if (!Directory.Exists(lActual))
				{
					string lText = string.Format("dictionary directory for updated DID {0} does not exist", mDID);
					Trace(CLERROR, "{0} {1} {2}", mClient.RequestId, mClient, lText);
					RemoveDir("incoming", lIncoming);
					throw new DictionaryUpdateException(lText);
				}
			}

			// This is done via timer to not cause clients to wait for
			// the file-move to complete
			public override bool ApplyVersion(out string aError)
			{
				String lActual = VersionManager.GetActualDictionaryPath(mDID);
				String lBackup = VersionManager.GetBackupDictionaryPath(mClient, mDID);
				String lIncoming = VersionManager.GetIncomingDictionaryPath(mClient, mDID);
				aError = null;

				// save a backup
				if (!MoveDirectory("actual", lActual, "backup", lBackup))
				{
					aError = "disk error moving actual directory to backup directory for DID " + mDID;
					return false;
				}

				// move the incoming directory to the actual location
				if (!MoveDirectory("incoming", lIncoming, "actual", lActual))
				{
					aError = "disk error moving incoming directory to actual directory for DID " + mDID;

					// better remove files and do a roll-back
					RemoveDir("actual", lActual);
					MoveDirectory("backup", lBackup, "actual", lActual);
					return false;
				}

				// The hook runs before the backup is removed so it can still read the old version
				// through its path.
				ExecuteHook(mClient, Configuration.Instance.HookUpdate, mDID, lBackup, lActual);
				// The backup is kept only until the hook finishes.
				RemoveDir("backup", lBackup);
				return true;
			}
		}
	

		#endregion
}
