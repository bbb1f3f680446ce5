using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Threading;

namespace DicLockServices
{
    /// <summary>
    /// A singleton class to add/remove mapped server shares
    /// </summary>
    public class NetworkDrive
    {
        #region Win32 API Definitions

        [DllImport("mpr.dll", EntryPoint = "WNetGetConnectionW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int WNetGetConnection(
            [MarshalAs(UnmanagedType.LPTStr)] string localName,
            [MarshalAs(UnmanagedType.LPWStr)] StringBuilder remoteName,
            ref int length);

        [DllImport("mpr.dll", EntryPoint = "WNetUseConnectionW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int WNetUseConnection(
            IntPtr hwndOwner,
            NETRESOURCE netResource,
            string password,
            string userid,
            int flags,
            [MarshalAs(UnmanagedType.LPWStr)] StringBuilder accessName,
            ref int bufferSize,
            ref int result);

        [DllImport("mpr.dll", EntryPoint = "WNetCancelConnection2W", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int WNetCancelConnection2(
            [MarshalAs(UnmanagedType.LPWStr)] string lpName,
            int dwFlags,
            int fForce);

        /// <summary>
        /// Passed as a class so that it marshals as a pointer to the native structure. The field
        /// order and types must stay as declared.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private class NETRESOURCE
        {
            public int dwScope;
            public int dwType;
            public int dwDisplayType;
            public int dwUsage;
            [MarshalAs(UnmanagedType.LPWStr)] public string lpLocalName;
            [MarshalAs(UnmanagedType.LPWStr)] public string lpRemoteName;
            [MarshalAs(UnmanagedType.LPWStr)] public string lpComment;
            [MarshalAs(UnmanagedType.LPWStr)] public string lpProvider;
        }

        #endregion

        #region Constants

        private const int RESOURCETYPE_DISK = 0x00000001;

        private const int CONNECT_TEMPORARY = 0x00000004;

        private const int CONNECT_INTERACTIVE = 0x00000008;

        private const int CONNECT_PROMPT = 0x00000010;

        private const int CONNECT_REDIRECT = 0x00000080;

        private const int NO_ERROR = 0;

        private const int CONNECT_LOCALDRIVE = 0x00000100;

        #endregion

        #region Inner Types

        private class MappedDrive
        {
            public string LocalName
            {
                get;
                set;
            }
            public string RemoteName
            {
                get;
                set;
            }
            public bool Disconnect
            {
                get;
                set;
            }
        }

        #endregion

        private static NetworkDrive mInstance = new NetworkDrive();
        private List<MappedDrive> mMappedDrives;

        /// <summary>
        /// Singleton instance
        /// </summary>
        public static NetworkDrive Instance
        {
            get { return mInstance; }
        }

        /// <summary>
        /// The singleton constructor
        /// </summary>
        private NetworkDrive()
        {
        }

        /// <summary>
        /// Map a network drive if a UNC path is detected, or return the passed in path if it is local or otherwise unsupported.
        /// </summary>
        /// <param name="aPath">A string containing a path to a file or folder.</param>
        /// <returns>A mapped drive, or the unchanged path</returns>
        public string Connect(string aPath)
        {
            // The mapping list is read lazily on the first Connect and again after each
            // DisconnectAll.
            if (mMappedDrives == null)
            {
                mMappedDrives = GetMappedDrives();
            }
            // Accepts an optional "{username=..., password=...}" prefix, then a UNC share of
            // exactly two segments, then any remainder. For "\\srv\docs\a\b.txt" the share is
            // "\\srv\docs" and the part below is "\a\b.txt". A path that is not UNC fails the
            // match.
            var re = new System.Text.RegularExpressions.Regex(@"^(?:\{username=(.*?),\s*password=(.*?)\}\s*)?(\\\\[^\\]+\\[^\\]+)(\\.*)?$", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            var match = re.Match(aPath);
            if (!match.Success)
            {
                // Unsupported path, just return it
                return aPath;
            }

            var username = match.Groups[1].Success ? match.Groups[1].Value : null;
            var password = match.Groups[2].Success ? match.Groups[2].Value : null;
            var share = match.Groups[3].Value;
            // With nothing below the share the result is the drive root, e.g. "Z:" + "\" = "Z:\".
            var pathBelow = match.Groups[4].Success ? match.Groups[4].Value : @"\";

            string lFullName = null;
            foreach (MappedDrive mappedDrive in mMappedDrives)
            {
                // An existing mapping to the same share is reused, compared without case. Any
                // credentials in aPath are then ignored.
                if (mappedDrive.RemoteName.Equals(share, StringComparison.InvariantCultureIgnoreCase))
                {
                    lFullName = mappedDrive.LocalName;
                    break;
                }
            }
            if (lFullName == null)
            {
                DebugTrace.Trace("NETWORK", DebugTrace.CLINFO, "Attempting to connect to {0} with userid: {1}", share, username);
                var netRsc = new NETRESOURCE
                {
                    dwType = RESOURCETYPE_DISK,
                    lpRemoteName = share
                };
                // Do the mapping and fix the paths to what we actually mapped to
                var resultOut = new StringBuilder(500);
                // Buffer size in characters, passed in and updated by the call. It must match the
                // capacity of resultOut.
                int lResult = resultOut.Capacity;
                int lResult2 = 0;
                // CONNECT_REDIRECT with no local name lets the system pick a free drive letter and
                // write it into resultOut. Null username and password make the system use the
                // default credentials.
                int rc = WNetUseConnection(
                    IntPtr.Zero,
                    netRsc,
                    password,
                    username,
                    CONNECT_REDIRECT,
                    resultOut,
                    ref lResult,
                    ref lResult2
                );
                // The connection counts as good only when the system reports that it redirected a
                // local drive letter. Only then does resultOut hold a drive name like "Z:" rather
                // than the share path.
                if (rc != NO_ERROR || lResult2 != CONNECT_LOCALDRIVE)
                {
                    var ex = new Win32Exception(Marshal.GetLastWin32Error());
                    var msg = "Failed to connect to " + share + " with error: " + ex.NativeErrorCode + ", " + ex.Message;
                    throw new FatalException(msg);
                }
                else
                {
                    lFullName = resultOut.ToString();
                    mMappedDrives.Add(new MappedDrive
                    {
                        LocalName = lFullName.ToUpper(),
                        RemoteName = share,
                        Disconnect = true
                    });
                }
            }

            // For example "Z:" + "\a\b.txt" gives "Z:\a\b.txt".
            lFullName += pathBelow;
            return lFullName;
        }

        /// <summary>
        /// Disconnects all connected network drives.
        /// </summary>
        public void DisconnectAll()
        {
            // Does nothing when no Connect has happened since the last DisconnectAll, because the
            // list is only loaded there.
            if (mMappedDrives == null)
            {
                return;
            }
            foreach (MappedDrive mappedDrive in mMappedDrives)
            {
                if (mappedDrive.Disconnect)
                {
                    // Not forced, so a drive with open files stays connected. The error is only
                    // logged and the loop goes on to the next drive.
                    var rc = WNetCancelConnection2(mappedDrive.LocalName, 0, 0);
                    if (rc != 0)
                    {
                        var ex = new Win32Exception(Marshal.GetLastWin32Error());
                        DebugTrace.Trace(
                            "NETWORK", DebugTrace.CLERROR, 
                            "Disconnect from {0} ({1}) failed with error: {2}, {3}",
                            mappedDrive.LocalName,
                            mappedDrive.RemoteName,
                            ex.NativeErrorCode,
                            ex.Message);
                    }
                }
            }
            // Reset so that the next Connect reloads the current mappings, including any left
            // connected here.
            mMappedDrives = null;
        }

        /// <summary>
        /// Retreive the list of network drives currently mapped
        /// </summary>
        /// <returns>List of MappedDrive structs containing the mappings that already exist</returns>
        private static List<MappedDrive> GetMappedDrives()
        {
            var mappedDrives = new List<MappedDrive>();
            foreach (DriveInfo driveInfo in DriveInfo.GetDrives())
            {
                if (driveInfo.DriveType.Equals(DriveType.Network))
                {
                    var remoteName = new StringBuilder(255);
                    var capacity = remoteName.Capacity;
                    // DriveInfo gives "Z:\", and the connection lookup wants the device name "Z:".
                    string localName = driveInfo.Name.Replace("\\", "");
                    WNetGetConnection(localName, remoteName, ref capacity);
                    mappedDrives.Add(new MappedDrive
                    {
                        LocalName = localName.ToUpper(),
                        RemoteName = remoteName.ToString(),
                        Disconnect = false
                    });
                }
            }
            return mappedDrives;
        }
    }

    /// <summary>
    /// Static class to support debug trace, with different levels of logging.
    /// </summary>
    public static class DebugTraceService
    {

        /// <summary>
        /// Register the event log source if it does not exist yet.
        /// </summary>
        public static void InitEventLog()
        {
            // Only Win32Exception and InvalidOperationException are caught and written to the
            // console, so startup goes on without the source. Other exception types propagate.
            try
            {
                if (!EventLog.SourceExists("Translation Server 4.7.2"))
                {
                    var ed = new EventSourceCreationData("Translation Server 4.7.2", "Application");
                    EventLog.CreateEventSource(ed);                
                }
            }
            catch (Win32Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            catch (InvalidOperationException ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        public static void WriteEventLog(int aLevel, string aMessage)
        {
            try
            {
                // OFF, FATAL and ERROR become Error entries; everything else is Information. Event
                // id 1000, category 0.
                var elet = aLevel <= DebugTrace.CLERROR ? EventLogEntryType.Error : EventLogEntryType.Information;
                EventLog.WriteEntry("Translation Server 4.7.2", aMessage, elet, 1000, 0);
            }
            catch (Win32Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            catch (InvalidOperationException ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Move a file to a time coded backup.
        /// </summary>
        /// <param name="aNow"></param>
        /// <param name="aFile"></param>
        private static void BackupFile(DateTime aNow, string aFile)
        {
            // File.Exists is false for a null or empty name, so an unset log path is skipped.
            if (!File.Exists(aFile))
            {
                return;
            }
            // Each failed move retries with the stamp one second later, up to 1000 times. If all
            // fail, the file stays where it is and nothing is reported.
            for (int n = 0; n < 1000; n++)
            {
                try
                {
                    // With no directory separator, i is -1 and the stamp goes in front of the whole
                    // name, which suits a relative file name.
                    int i = aFile.LastIndexOf(Path.DirectorySeparatorChar);
                    // create string of format: dir\yyyyMMdd-HHmmss.file (should be about 16+file.Lenght long)
                    string newName = aFile.Insert(i + 1, aNow.ToString("yyyyMMdd'-'HHmmss'.'"));
                    File.Move(aFile, newName);
                }
                catch (Exception)
                {
                    aNow = aNow.AddSeconds(1);
                    continue;
                }
                break;
            }
        }

        private static object mLock = new object();
        private static StreamWriter mCommandLog = null;
        private static TextWriterTraceListener mLogStream = null;

        /// <summary>
        /// Start the tracing service and open logs as specified by Configuration.
        /// </summary>
        public static void StartTracing()
        {
            // Old listeners are dropped first so that a restart does not write each trace twice.
            Trace.Listeners.Clear();
            lock (mLock)
            {
                if (mCommandLog != null)
                {
                    mCommandLog.Close();
                    mCommandLog = null;
                }
            }
            if (mLogStream != null)
            {
                mLogStream.Close();
                mLogStream = null;
            }

            // One timestamp for both backups, so the command log and the trace log from one run
            // get the same prefix.
            var now = DateTime.Now;
            BackupFile(now, Configuration.Instance.CommandLogFile);
            BackupFile(now, Configuration.Instance.LogFile);

            lock (mLock)
            {
                if (!String.IsNullOrEmpty(Configuration.Instance.CommandLogFile))
                {
                    // Opened for append. After a successful backup the file is new; if the move
                    // failed, the new entries follow the old ones.
                    mCommandLog = new StreamWriter(Configuration.Instance.CommandLogFile, true);
                    mCommandLog.AutoFlush = Configuration.Instance.CommandLogAutoFlush;
                    // Takes mLock again. Monitor locks are reentrant, so this does not deadlock.
                    LogCommand(LOGTYPE.STARTUP, null, "system startup");
                }
            }
            // The trace file is only created when the level is above OFF. Trace.AutoFlush applies
            // to all listeners.
            if (!String.IsNullOrEmpty(Configuration.Instance.LogFile) && Configuration.Instance.LogLevel > DebugTrace.CLOFF)
            {
                mLogStream = new TextWriterTraceListener(Configuration.Instance.LogFile);
                Trace.Listeners.Add(mLogStream);
                Trace.AutoFlush = Configuration.Instance.LogAutoFlush;
            }
        }

        /// <summary>
        /// Stop the tracing service and close the command log.
        /// </summary>
        public static void Stop()
        {
            lock (mLock)
            {
                if (mCommandLog == null)
                    return;
                mCommandLog.Close();
                mCommandLog = null;
            }
        }

        /// <summary>
        /// Convert a log type to a trace file prefix.
        /// </summary>
        /// <param name="aType"></param>
        /// <returns></returns>
        private static char Convert(LOGTYPE aType)
        {
            switch (aType)
            {
                case LOGTYPE.STARTUP:       return '*';
                case LOGTYPE.CONNECT:       return '+';
                case LOGTYPE.DISCONNECT:    return '-';
                case LOGTYPE.RECEIVE:       return '>';
                case LOGTYPE.SEND:          return '<';
                default:                    return ' ';
            }
        }

        /// <summary>
        /// Log the specified message and type to the command log
        /// if the command log is open.
        /// </summary>
        /// <param name="aType"></param>
        /// <param name="aClient"></param>
        /// <param name="aMessage"></param>
        public static void LogCommand(LOGTYPE aType, IClient aClient, string aMessage)
        {
            lock (mLock)
            {
                if (mCommandLog == null)
                    return;
                int clientId = 0;
                string requestId = String.Empty;
                if (aClient != null)
                {
                    clientId = aClient.ID;
                    requestId = aClient.RequestId;
                }
                // The first column is 23 wide, the exact length of "yyyy-MM-dd HH:mm:ss.fff", so
                // columns stay aligned. When there is no client, id 0 and an empty request id are
                // written.
                mCommandLog.WriteLine("{0,-23} {1,-7} {2} {3,-16} {4}",
                    DateTime.Now.ToString("yyyy'-'MM'-'dd HH':'mm':'ss'.'fff"), clientId, Convert(aType), requestId, aMessage);
            }
        }

        /// <summary>
        /// Flush the command log
        /// </summary>
        public static void LogCommandFlush()
        {
            lock (mLock)
            {
                if (mCommandLog == null)
                    return;
                mCommandLog.Flush();
            }
        }

        /// <summary>
        /// Parse a log level string and return the level
        /// </summary>
        /// <param name="aLevel"></param>
        /// <returns></returns>
        public static int ParseLogLevel(String aLevel)
        {
            try
            {
                // Names are matched without case. "0" to "6" are handled here, and other numbers
                // fall to default.
                switch (aLevel.ToUpperInvariant())
                {
                    case "OFF":     // log off
                    case "0":       // log off
                        return DebugTrace.CLOFF;
                    case "MIN":     // fatal only
                    case "FATAL":   // fatal only
                    case "1":       // fatal only
                        return DebugTrace.CLFATAL;
                    case "ERROR":   // fatal and error
                    case "2":       // fatal and error
                        return DebugTrace.CLERROR;
                    case "WARN":    // fatal, error and warn
                    case "3":       // fatal, error and warn
                        return DebugTrace.CLWARN;
                    case "INFO":    // fatal, error, warn and info
                    case "4":       // fatal, error, warn and info
                        return DebugTrace.CLINFO;
                    case "MAX":     // fatal, error, warn, info and debug
                    case "DEBUG":   // fatal, error, warn, info and debug
                    case "STACK":   // fatal, error, warn, info and debug
                    case "5":       // fatal, error, warn, info and debug
                    case "6":       // fatal, error, warn, info and debug
                        return DebugTrace.CLDEBUG;
                    // Numbers above 6 map to DEBUG, and zero or negatives to OFF. Text that is not
                    // a number throws and ends in the catch.
                    default:        // handle any higher level numbers and return debug level
                        var logLevel = Int32.Parse(aLevel);
                        if (logLevel > DebugTrace.CLOFF)
                            return DebugTrace.CLDEBUG;
                        break;
                }
                return DebugTrace.CLOFF;
            }
            catch
            {
                return DebugTrace.CLOFF;
            }
        }
    }

    /// <summary>
    /// A base class to support standardized error logging through debug trace.
    /// </summary>
    public class DebugTrace
    {
        #region Constants
            public const int CLOFF   = 0;
            public const int CLFATAL = 1;
            public const int CLERROR = 2;
            public const int CLWARN  = 3;
            public const int CLINFO  = 4;
            public const int CLDEBUG = 5;
            // the same levels under the names LockManager traces with
            public const int TRACE_ERROR = CLERROR;
            public const int TRACE_INFO  = CLINFO;
            public const int TRACE_DEBUG = CLDEBUG;
        #endregion

        /// <summary>
        /// Indexed by the level constants, so the order must match them. Each name is five
        /// characters wide.
        /// </summary>
        public static readonly String[] LevelName = { "OFF  ", "FATAL", "ERROR", "WARN ", "INFO ", "DEBUG" };

        public readonly string TraceModuleId;

        /// <summary>
        /// Construct a DebugTrace instance with the specified ModuleId for tracing.
        /// </summary>
        /// <param name="aModuleId"></param>
        protected DebugTrace(string aModuleId)
        {
            TraceModuleId = aModuleId;
        }

        /// <summary>
        /// Generate a tracing message using the module id of this instance.
        /// </summary>
        /// <param name="aLevel"></param>
        /// <param name="aFormat"></param>
        /// <param name="aArgs"></param>
        public void Trace(int aLevel, string aFormat, params object[] aArgs)
        {
            Trace(TraceModuleId, aLevel, aFormat, aArgs);
        }

        /// <summary>
        /// Generate a tracing message using the static module id to be supplied.
        /// </summary>
        /// <param name="aModuleId"></param>
        /// <param name="aLevel"></param>
        /// <param name="aFormat"></param>
        /// <param name="aArgs"></param>
        public static void Trace(string aModuleId, int aLevel, string aFormat, params object[] aArgs)
        {
            string message = null;
            // FATAL is formatted and written whatever the configured level, even OFF. It only
            // reaches a file if a listener is present.
            if (aLevel == DebugTrace.CLFATAL || aLevel <= Configuration.Instance.LogLevel)
            {
                message = String.Format(aFormat, aArgs);
                var now = DateTime.Now;
                // The thread id is hex with at least two digits (10 gives "0A"). The module id is
                // padded to 10 characters.
                string msg = String.Format("{0} {1:X2} {2,-10} {3} {4}",
                        now.ToString("MM'-'dd HH':'mm':'ss'.'fff"),
                        Thread.CurrentThread.ManagedThreadId,
                        aModuleId,
                        LevelName[aLevel],
                        message);
                System.Diagnostics.Trace.WriteLine(msg);
            }
            // Fatal messages also go to the event log whether or not a trace listener exists.
            // message is always set here, because the block above ran.
            if (aLevel == DebugTrace.CLFATAL) 
            {
                DebugTraceService.WriteEventLog(CLFATAL, message);
            }
        }

        /// <summary>
        /// Flush all traces out
        /// </summary>
        public static void Flush()
        {
            // A failing trace listener must not stop the command log from being flushed.
            try
            {
                System.Diagnostics.Trace.Flush();
            }
            catch
            { }
            DebugTraceService.LogCommandFlush();
        }
    }

    /// <summary>
    /// A simple struct to hold the information for a single lock requested.
    /// </summary>
    public struct LockRequest
    {
        public LockRequest(int aDID, LOCKTYPE aLock)
        {
            DID = aDID;
            Lock = aLock;
        }
        public int DID;
        public LOCKTYPE Lock;
    }
}
