/*
 * Removes a dictionary as one kind of dictionary version: applying it runs the configured delete
 * hook, then deletes the dictionary's actual, backup and incoming directories, and finally its
 * parent directory, reporting success with no error.
 */
using System.IO;

namespace DicLockServices
{
    public class RemoveDictionaryVersion : DictionaryVersion
    {
        public override string ToString()
        {
            // Label for this kind of version.
            return "REMOVE";
        }
        /////////////////////////////////////////////////////////////
        public RemoveDictionaryVersion(
            IClient aClient,
            int aDID
        )
            : base(aClient, aDID)
        {
        }
        /////////////////////////////////////////////////////////////
        public override bool ApplyVersion(
            out string aError)
        {
            // The actual path depends only on the dictionary ID, while the backup and incoming
            // paths also depend on the client.
            string actualPath = VersionManager.GetActualDictionaryPath(mDID);
            string backupPath = VersionManager.GetBackupDictionaryPath(mClient, mDID);
            string incomingPath = VersionManager.GetIncomingDictionaryPath(mClient, mDID);
            // The hook receives the actual path before any directory is removed.
            aError = null;
            // aufruf von Delete-Hook
            ExecuteHook(mClient, Configuration.Instance.HookDelete, mDID, actualPath, "");
            // Actual-Directory löschen
            RemoveDir("actual", actualPath);
            // Backup-Directory löschen
            RemoveDir("backup", backupPath);
            // Incoming-Directory löschen
            RemoveDir("incoming", incomingPath);
            // Parent removal runs last, after the three dictionary directories.
            RemoveParentDir(mDID);
            // Success is returned whatever the hook or the removals did.
            return true;
        }
        /////////////////////////////////////////////////////////////
        /////////////////////////////////////////////////////////////
    }
}
