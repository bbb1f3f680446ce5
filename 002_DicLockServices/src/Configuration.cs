/*
 * Reads the service's INI settings into one process-wide Configuration object: the file location,
 * the dictionary repository with its Incoming and Backup subfolders, the listen address, process
 * priority, four timeouts, external hook commands, logging and a debug switch. Load runs the full
 * constructor. It resolves the install and data roots from environment variables on Unix-like
 * systems or from the registry on Windows, applies each INI section in a fixed order, and then
 * creates the needed directories. ReloadConfiguration builds a fresh object from the current one,
 * keeping the paths and listen endpoint but re-reading the other settings, and swaps it in as
 * Instance. Invalid values surface as FatalException. The object can also write its settings to
 * the trace log, or as an HTML table for a status page.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Net;
using System.IO;
using System.Diagnostics;
using Microsoft.Win32;

namespace DicLockServices
{
    /// <summary>
    /// Holds one loaded set of settings. Every field is written only from the constructors, so a
    /// reload produces a new object rather than changing this one.
    /// </summary>
    public class Configuration : DebugTrace
    {
        /// <summary>
        /// Captured when the object is created. The reload constructor copies it from the original,
        /// so the uptime in GetStats counts from the last full Load rather than the last reload.
        /// </summary>
        public readonly DateTime Started = DateTime.Now;

        private string mRootInstallPath = string.Empty;
        private string mRootDataPath = string.Empty;
        private string mDictionaryRepositoryPath = string.Empty;
        private string mDictionaryUpdatePath = string.Empty;
        private string mDictionaryBackupPath = string.Empty;
        private string mConfigFile = string.Empty;
        /// <summary>
        /// Loopback and port 12002 match the defaults SetListenAddress uses when the INI keys are
        /// absent.
        /// </summary>
        private IPAddress mListenIP = IPAddress.Loopback;
        private int mListenPort = 12002;
        private int mHolaTimeoutSecs = 5;
        private int mTickTimeoutSecs = 10;
        /// <summary>
        /// Timeouts are held in seconds: 5400 is 90 minutes and 900 is 15 minutes, matching the
        /// defaults passed to GetTimeout.
        /// </summary>
        private int mLockTimeoutSecs = 5400;
        private int mIdleTimeoutSecs = 900;
        private string mClientIdFile = string.Empty;
        /// <summary>
        /// Each hook is null when not configured; otherwise it is a two-element array of executable
        /// path and argument string, built by SetHook.
        /// </summary>
        private string[] mHookCreate;
        private string[] mHookUpdate;
        private string[] mHookDelete;
        /// <summary>
        /// Unlike the other timeouts, this one is in milliseconds.
        /// </summary>
        private int mHookTimeoutMillis = 5000;
        private int mLogLevel;
        private string mLogFile;
        private bool mLogAutoFlush = false;
        private string mCommandLogFile;
        private bool mCommandLogAutoFlush = false;
        private bool mAlwaysForceCacheUpdate = false;
        private ProcessPriorityClass mServicePriority = ProcessPriorityClass.High;
        /// <summary>
        /// Matches a leading integer and the first unit letter. "90 mins" yields 90 and "m", "2h"
        /// yields 2 and "h", and any text after the letter is ignored.
        /// </summary>
        private Regex mTimeoutRegex = new Regex(@"^(\d+)\s*([hms])");

        /// <summary>
        /// Unix and MacOSX both take the non-Windows branch, and every platform check in this class
        /// goes through here.
        /// </summary>
        public static bool IsLinux()
        {
            return (Environment.OSVersion.Platform == PlatformID.Unix || Environment.OSVersion.Platform == PlatformID.MacOSX);
        }

        /// <summary>
        /// Until Load is called, this returns the parameterless instance, whose paths are empty
        /// strings and whose other settings are the field defaults.
        /// </summary>
        public static Configuration Instance
        {
            get { return mInstance; }
        }

        /// <summary>
        /// Builds and validates a complete configuration before replacing Instance. If the
        /// constructor throws, the previous instance stays in place.
        /// </summary>
        public static void Load(string aConfigFile)
        {
            mInstance = new Configuration(aConfigFile);
        }

        private static Configuration mInstance = new Configuration();

        private Configuration() : base("CONFIG")
        {
        }

        /// <summary>
        /// The order matters. The root paths must be set before SetConfigFile and
        /// SetDictionaryRepositoryPaths use them, SetRuntimeFiles needs the repository path on
        /// Windows, and CreateDirectories runs last because it reads every path.
        /// </summary>
        private Configuration(string aConfigFile) : base("CONFIG")
        {
            mRootInstallPath = GetRootPath(RootPath.INSTALL);
            mRootDataPath = GetRootPath(RootPath.DATA);
            SetConfigFile(aConfigFile);
            IniFileReader iniFile = LoadIniFile();
            SetLogging(iniFile);
            SetDictionaryRepositoryPaths(iniFile);
            SetListenAddress(iniFile);
            SetPriority(iniFile);
            SetTimeouts(iniFile);
            SetHooks(iniFile);
            SetDebugValues(iniFile);
            SetRuntimeFiles();
            CreateDirectories();
        }

        /// <summary>
        /// Called from ReloadConfiguration. It re-reads the INI file at the original's path, and
        /// the copied repository path must be in place before SetRuntimeFiles and CreateDirectories
        /// read it.
        /// </summary>
        private Configuration(Configuration aOriginal) : base("CONFIG")
        {
            mRootInstallPath = aOriginal.mRootInstallPath;
            mRootDataPath = aOriginal.mRootDataPath;
            mConfigFile = aOriginal.mConfigFile;
            Started = aOriginal.Started;

            IniFileReader iniFile = LoadIniFile();
            SetLogging(iniFile);
            // A reload only refreshes some settings
            mDictionaryRepositoryPath = aOriginal.mDictionaryRepositoryPath;
            mDictionaryUpdatePath = aOriginal.mDictionaryUpdatePath;
            mDictionaryBackupPath = aOriginal.mDictionaryBackupPath;
            mListenIP = aOriginal.mListenIP;
            mListenPort = aOriginal.mListenPort;
            // Priority is read again on reload.
            SetPriority(iniFile);
            SetTimeouts(iniFile);
            SetHooks(iniFile);
            SetDebugValues(iniFile);
            SetRuntimeFiles();
            CreateDirectories();
        }

        /// <summary>
        /// An explicit path is used as given, without checking that it exists. Otherwise, Unix-like
        /// systems try a fixed system path and fall back to a versioned directory. Windows tries
        /// the install root's config folder, then the directory holding this assembly. The last
        /// candidate is not checked here, so a missing file only shows up when LoadIniFile fails.
        /// </summary>
        private void SetConfigFile(String aConfigFile)
        {
            mConfigFile = aConfigFile;
            if (!String.IsNullOrEmpty(mConfigFile))
            {
                return;
            }
            if (IsLinux())
            {
                mConfigFile = "/etc/opt/tserver/tsdiclock.ini";
                if (!File.Exists(mConfigFile))
                {
                  mConfigFile = "/etc/opt/tserver/4.7.2/tsdiclock.ini";
                }
                return;
            }
            mConfigFile = Path.Combine(Path.Combine(mRootInstallPath, "config"), "tsdiclock.ini");
            if (File.Exists(mConfigFile))
            {
                return;
            }
            mConfigFile = Path.Combine(GetCurrentModulePath(), "tsdiclock.ini");
#pragma warning disable 0168
            bool fileExists = File.Exists(mConfigFile);
#pragma warning restore 0168
        }

        /// <summary>
        /// Any exception from creating the reader becomes a FatalException carrying the original
        /// message.
        /// </summary>
        private IniFileReader LoadIniFile()
        {
            try
            {
                return new IniFileReader(mConfigFile);
            }
            catch (Exception ex)
            {
                throw new FatalException("Failed to load configuration file. " + ex.Message);
            }

        }
        /// <summary>
        /// Resolves the repository from [diclock] dictionaryPath, where "default" or an empty value
        /// means the data root's UserDic folder. Every failure, including the checks below, is
        /// rethrown as one FatalException naming the configuration file, so an inner FatalException
        /// survives only as message text.
        /// </summary>
        private void SetDictionaryRepositoryPaths(IniFileReader aData)
        {
            try
            {
                string uncOrLocal = aData.GetString("diclock", "dictionaryPath", "default");
                if (uncOrLocal == "default")
                {
                    uncOrLocal = "";
                }
                if (string.IsNullOrEmpty(uncOrLocal))
                {
                    uncOrLocal = Path.Combine(mRootDataPath, "UserDic");
                }
                // On Windows the path handed back must start with a drive letter, colon and
                // backslash, such as "D:\dic"; anything else is rejected below.
                uncOrLocal = NetworkDrive.Instance.Connect(uncOrLocal);
                // On Unix-like systems only a leading slash is needed. On Windows a UNC form such
                // as "\\server\share" fails because its first character is not a letter.
                if (IsLinux() ? !uncOrLocal.StartsWith("/") :
                    uncOrLocal.Length < 3 ||
                    !Char.IsLetter(uncOrLocal[0]) ||
                    uncOrLocal[1] != ':' ||
                    uncOrLocal[2] != '\\')
                {
                    throw new FatalException("Not an absolute path: " + uncOrLocal);
                }

                // Only the first character names the drive. The type check is skipped on Unix-like
                // systems, so only Windows rejects drives that are neither fixed nor network, such
                // as removable ones.
                DriveInfo drive = new DriveInfo(uncOrLocal.Substring(0, 1));
                if (!IsLinux() &&
                    drive.DriveType != DriveType.Fixed &&
                    drive.DriveType != DriveType.Network)
                {
                    throw new FatalException("Invalid drive type: " + uncOrLocal);
                }

                mDictionaryRepositoryPath = uncOrLocal;
                // The update and backup folders are always subfolders of the repository, so
                // changing dictionaryPath moves all three.
                mDictionaryUpdatePath = Path.Combine(mDictionaryRepositoryPath, "Incoming");
                mDictionaryBackupPath = Path.Combine(mDictionaryRepositoryPath, "Backup");
            }
            catch (Exception e)
            {
                throw new FatalException(string.Format("Invalid value for tsdata.ini [diclock] dictionaryPath. Configuration file = {0}. {1}", ConfigFile, e.Message));
            }
        }

        private void SetListenAddress(IniFileReader aData)
        {
            try
            {
                // The literal "all" binds to every interface; anything else must parse as an IP
                // address.
                string ip = aData.GetString("diclock", "listenIP", "127.0.0.1");
                if (ip == "all")
                {
                    mListenIP = IPAddress.Any;
                }
                else
                {
                    mListenIP = IPAddress.Parse(ip);
                }
                mListenPort = aData.GetNumber("diclock", "listenPort", 12002);
                // Built only to validate the port: IPEndPoint throws for ports outside 0 to 65535,
                // and the catch turns that into FatalException.
                new IPEndPoint(IPAddress.Loopback, mListenPort);
            }
            catch
            {
                throw new FatalException("Invalid service IP address or port. Using configuration file: " + ConfigFile);
            }
        }

        private void SetTimeouts(IniFileReader aData)
        {
            mHolaTimeoutSecs = GetTimeout(aData, "timeout", "hola", "5 secs");
            mTickTimeoutSecs = GetTimeout(aData, "timeout", "tick", "10 secs");
            mLockTimeoutSecs = GetTimeout(aData, "timeout", "lock", "90 mins");
            mIdleTimeoutSecs = GetTimeout(aData, "timeout", "idle", "15 mins");
        }

        /// <summary>
        /// Makes at most two passes: first the configured text, then the default if that text does
        /// not match the pattern, so a malformed value silently falls back. A matched number too
        /// large for Int32.Parse throws, and that ends in FatalException, just like a default that
        /// also fails to match. For example, "1h" gives 1 * 60 * 60 = 3600 and "15 mins" gives 900.
        /// </summary>
        private int GetTimeout(IniFileReader aData, string aSection, string aKey, string aDefault)
        {
            try
            {
                string input = aData.GetString(aSection, aKey, aDefault);
                for (int i = 0; i < 2; ++i)
                {
                    // Trimming and lowercasing first means " 5 SECS" is read the same as "5 secs".
                    Match m = mTimeoutRegex.Match(input.Trim().ToLowerInvariant());
                    if (!m.Success)
                    {
                        input = aDefault;
                        continue;
                    }
                    int val = Int32.Parse(m.Groups[1].Value);
                    switch (m.Groups[2].Value)
                    {
                        case "s":
                            return val;
                        case "m":
                            return val * 60;
                        case "h":
                            return val * 60 * 60;
                    }
                }
            }
            catch
            {
            }
            throw new FatalException("Invalid timeout value for " + aKey + ". Using configuration file: " + ConfigFile);
        }

        /// <summary>
        /// Accepts normal, abovenormal, high and realtime in any letter case. Any other value
        /// leaves the field at its initializer value of High, since every load starts from a fresh
        /// object.
        /// </summary>
        private void SetPriority(IniFileReader aData)
        {
            string val = aData.GetString("diclock", "priority", "high").ToLowerInvariant();
            if (val == "normal")
            {
                mServicePriority = ProcessPriorityClass.Normal;
            }
            if (val == "abovenormal")
            {
                mServicePriority = ProcessPriorityClass.AboveNormal;
            }
            if (val == "high")
            {
                mServicePriority = ProcessPriorityClass.High;
            }
            if (val == "realtime")
            {
                mServicePriority = ProcessPriorityClass.RealTime;
            }
        }

        /// <summary>
        /// Relative log file names are resolved against the log root, which on Windows is the temp
        /// directory, so "diclock.log" becomes a full path inside temp. An empty name stays empty
        /// and is later skipped by CreateDirectory.
        /// </summary>
        private void SetLogging(IniFileReader aData)
        {
            mLogLevel = DebugTraceService.ParseLogLevel(aData.GetString("logging", "logLevel", "OFF"));
            mLogFile = aData.GetString("logging", "logFile", string.Empty);
            if (!String.IsNullOrEmpty(mLogFile) && !Path.IsPathRooted(mLogFile))
            {
                mLogFile = Path.GetFullPath(Path.Combine(GetRootPath(RootPath.LOG), mLogFile));
            }
            mLogAutoFlush = aData.GetBool("logging", "alwaysFlushLog", false);
            mCommandLogFile = aData.GetString("logging", "commandLogFile", string.Empty);
            if (!String.IsNullOrEmpty(mCommandLogFile) && !Path.IsPathRooted(mCommandLogFile))
            {
                mCommandLogFile = Path.GetFullPath(Path.Combine(GetRootPath(RootPath.LOG), mCommandLogFile));
            }
            mCommandLogAutoFlush = aData.GetBool("logging", "alwaysFlushCommandLog", false);
        }

        /// <summary>
        /// GetStats shows a red warning block while this switch is on.
        /// </summary>
        private void SetDebugValues(IniFileReader aData)
        {
            mAlwaysForceCacheUpdate = aData.GetBool("debug", "alwaysForceCacheUpdate", false);
        }

        /// <summary>
        /// Strips one pair of quotes only when the same character both opens and closes the string.
        /// A lone quote, or a string shorter than two characters, is returned unchanged.
        /// </summary>
        private static string TrimMatchingQuotes(string input, char quote)
        {
            if ((input.Length >= 2) &&
                (input[0] == quote) &&
                (input[input.Length - 1] == quote))
            {
                return input.Substring(1, input.Length - 2);
            }
            return input;
        }

        /// <summary>
        /// Turns spaces outside double quotes into newlines, splits on newline and drops empty
        /// pieces. It stops once argc reaches max, so with max 2 everything after the first
        /// unquoted space stays whole. For example, "\"C:\My Tools\t.exe\" -v x" gives "C:\My
        /// Tools\t.exe" and "-v x". A max below 1 means no limit. Surrounding double or single
        /// quotes are then removed from each piece.
        /// </summary>
        private static string[] ParseArguments(string commandLine, int max)
        {
            if (max < 1)
            {
                max = Int32.MaxValue;
            }
            char[] parmChars = commandLine.ToCharArray();
            bool inQuote = false;
            int argc = 1;
            for (int index = 0; index < parmChars.Length; index++)
            {
                if (parmChars[index] == '"')
                    inQuote = !inQuote;
                if (!inQuote && parmChars[index] == ' ')
                {
                    parmChars[index] = '\n';
                    argc += 1;
                    if (argc >= max)
                    {
                        break;
                    }
                }
            }
            commandLine = new string(parmChars);
            string[] args = commandLine.Split(new Char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < argc && i < args.Length; i++)
            {
                args[i] = TrimMatchingQuotes(args[i], '"');
                args[i] = TrimMatchingQuotes(args[i], '\'');
            }
            return args;
        }
        private void SetHooks(IniFileReader aData)
        {
            mHookCreate = SetHook(aData, "create");
            mHookUpdate = SetHook(aData, "update");
            mHookDelete = SetHook(aData, "delete");
            mHookTimeoutMillis = aData.GetNumber("hooks", "timeout", 5000);
        }

        /// <summary>
        /// An empty value disables the hook and returns null. Otherwise the command is split once,
        /// and the executable must exist at load time or loading fails. The result always has
        /// exactly two entries, the second being "" when no arguments follow.
        /// </summary>
        private string[] SetHook(IniFileReader aData, string aType)
        {
            string cmd = aData.GetString("hooks", aType, "");
            if (String.IsNullOrEmpty(cmd))
            {
                return null;
            }
            string[] exeAndArgs = ParseArguments(cmd, 2);
            if (!File.Exists(exeAndArgs[0]))
            {
                throw new FatalException(string.Format("Invalid executable specified for hook type '{0}'. Supplied hook file does not exist: {1}", aType, exeAndArgs[0]));
            }
            return new string[] { exeAndArgs[0], exeAndArgs.Length > 1 ? exeAndArgs[1] : "" };
        }

        /// <summary>
        /// Formats a hook for the log and the status page; null, meaning no hook, prints as an
        /// empty string.
        /// </summary>
        private string HookCmd(string[] aHook)
        {
            if (aHook == null)
            {
                return "";
            }
            return string.Format("Executable: {0}, Arguments: {1}", aHook[0], aHook[1]);
        }
        /// <summary>
        /// On Windows the client ID file sits in the repository folder, so the repository path must
        /// already be set.
        /// </summary>
        private void SetRuntimeFiles()
        {
            if (IsLinux())
            {
                mClientIdFile = "/var/run/cldiclock.clientid";
                return;
            }
            mClientIdFile = Path.Combine(mDictionaryRepositoryPath, "cldiclock.clientid");
        }

        private enum RootPath
        {
            INSTALL, DATA, LOG, ETCOPT, TEMP
        }

        /// <summary>
        /// On Unix-like systems, INSTALL and DATA use their environment variable when it is
        /// non-empty, LOG and ETCOPT are fixed paths, and any other type maps to a fixed temp
        /// folder. On Windows, LOG and TEMP use the temp path, DATA reads the DataPath registry
        /// value, and every other type reads InstallPath.
        /// </summary>
        private string GetRootPath(RootPath aType)
        {
            if (IsLinux())
            {
                if (aType == RootPath.INSTALL)
                {
                    string root = Environment.GetEnvironmentVariable("TSERVER_ROOT");
                    if (!String.IsNullOrEmpty(root))
                    {
                        return root;
                    }
                    return "/opt/tserver/4.7.2";
                }
                if (aType == RootPath.DATA)
                {
                    string root = Environment.GetEnvironmentVariable("TSDATA_ROOT");
                    if (!String.IsNullOrEmpty(root))
                    {
                        return root;
                    }
                    return "/var/opt/tserver";
                }
                if (aType == RootPath.LOG)
                {
                    return "/var/log/tserver/4.7.2";
                }
                if (aType == RootPath.ETCOPT)
                {
                    return "/etc/opt/tserver/4.7.2";
                }
                return "/tmp/tserver-4.7.2";
            }
            // Windows
            if (aType == RootPath.TEMP || aType == RootPath.LOG)
            {
                return Path.GetTempPath();
            }
            string subKey = aType == RootPath.DATA ? "DataPath" : "InstallPath";
            // Four keys are tried in order: the 32-bit view with version, the 32-bit view without,
            // then the native view with and without version. The first non-empty string wins, and
            // a missing key or a non-string value gives null and moves on.
            string strRootPath = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\ObreRel\\TranslationServer\\4.7.2", subKey, null) as string;
            if (!String.IsNullOrEmpty(strRootPath))
            {
                return strRootPath;
            }
            strRootPath = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\ObreRel\\TranslationServer", subKey, null) as string;
            if (!String.IsNullOrEmpty(strRootPath))
            {
                return strRootPath;
            }
            strRootPath = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\ObreRel\\TranslationServer\\4.7.2", subKey, null) as string;
            if (!String.IsNullOrEmpty(strRootPath))
            {
                return strRootPath;
            }
            strRootPath = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\ObreRel\\TranslationServer", subKey, null) as string;
            if (!String.IsNullOrEmpty(strRootPath))
            {
                return strRootPath;
            }
            // With no registry entry, separate folders under Program Files are assumed for data
            // and install.
            strRootPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            if (aType == RootPath.DATA)
            {
                return Path.Combine(strRootPath, @"ObreRel\TranslationServer\Data");
            }
            return Path.Combine(strRootPath, @"ObreRel\TranslationServer\4.7.2");
        }
        private string GetCurrentModulePath()
        {
            // C# application is byte-compiled into a temp directory, so we need CodeBase
            string serverPath = System.Reflection.Assembly.GetCallingAssembly().CodeBase;
            Uri aUrl = new Uri(serverPath);
            // Only a file URI has a usable local path, so any other code base is fatal.
            if (!aUrl.IsFile)
            {
                throw new FatalException("Unable to get current executable directory");
            }
            return Path.GetDirectoryName(aUrl.LocalPath);
        }

        /// <summary>
        /// Repository, Incoming and Backup are created as folders. For the client ID file and both
        /// logs, only the parent folder is created.
        /// </summary>
        private void CreateDirectories()
        {
            CreateDirectory(DictionaryRepositoryPath, false);
            CreateDirectory(DictionaryUpdatePath, false);
            CreateDirectory(DictionaryBackupPath, false);
            CreateDirectory(ClientIdFile, true);
            CreateDirectory(LogFile, true);
            CreateDirectory(CommandLogFile, true);
        }

        /// <summary>
        /// Null or empty paths, such as an unset log file, are skipped. Failures are written to the
        /// console and rethrown, so they abort Load and make ReloadConfiguration return false.
        /// </summary>
        private void CreateDirectory(string aPath, bool aIsFile)
        {
            if (String.IsNullOrEmpty(aPath))
            {
                return;
            }
            if (aIsFile)
            {
                aPath = Path.GetDirectoryName(aPath);
            }
            try
            {
                if (!Directory.Exists(aPath))
                {
                    Directory.CreateDirectory(aPath);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Directory doesn't exist and directory creation failed. " + ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Picks the largest whole unit. 7200 gives "2 hours", 5400 gives "90 minutes" because 5400
        /// % 3600 is 1800, and 45 gives "45 seconds". Zero or negative values always print in
        /// seconds.
        /// </summary>
        private string DisplayTimeout(int aSeconds)
        {
            if (aSeconds > 0)
            {
                if (aSeconds % 3600 == 0)
                {
                    return string.Format("{0} hours", aSeconds / 3600);
                }
                if (aSeconds % 60 == 0)
                {
                    return string.Format("{0} minutes", aSeconds / 60);
                }
            }
            return string.Format("{0} seconds", aSeconds);
        }

        /// <summary>
        /// Writes every setting to the trace at info level; the priority line is written only on
        /// Windows.
        /// </summary>
        public void LogConfiguration()
        {
            Trace(CLINFO, "Loaded: " + this.ConfigFile);
            Trace(CLINFO, "Root Install Path            = {0}", RootInstallPath);
            Trace(CLINFO, "Root Data Path               = {0}", RootDataPath);
            Trace(CLINFO, "[diclock] dictionaryPath     = {0}", DictionaryRepositoryPath);
            Trace(CLINFO, "Dictionary Backup Path       = {0}", DictionaryBackupPath);
            Trace(CLINFO, "Dictionary Update Path       = {0}", DictionaryUpdatePath);
            Trace(CLINFO, "Client ID File               = {0}", ClientIdFile);
            Trace(CLINFO, "[diclock] listenIP           = {0}", ListenIP);
            Trace(CLINFO, "[diclock] listenPort         = {0}", ListenPort);
            if (!IsLinux())
            {
                Trace(CLINFO, "[diclock] priority           = {0}", ServicePriority);
            }
            Trace(CLINFO, "[timeout] hola               = {0}", DisplayTimeout(HolaTimeoutSecs));
            Trace(CLINFO, "[timeout] tick               = {0}", DisplayTimeout(TickTimeoutSecs));
            Trace(CLINFO, "[timeout] lock               = {0}", DisplayTimeout(LockTimeoutSecs));
            Trace(CLINFO, "[timeout] idle               = {0}", DisplayTimeout(IdleTimeoutSecs));
            Trace(CLINFO, "[hooks] create               = {0}", HookCmd(HookCreate));
            Trace(CLINFO, "[hooks] update               = {0}", HookCmd(HookUpdate));
            Trace(CLINFO, "[hooks] delete               = {0}", HookCmd(HookDelete));
            Trace(CLINFO, "[logging] logLevel           = {0}", LevelName[LogLevel]);
            Trace(CLINFO, "[logging] logFile            = {0}", LogFile);
            Trace(CLINFO, "[logging] alwaysFlushLog     = {0}", LogAutoFlush);
            Trace(CLINFO, "[logging] commandLogFile     = {0}", CommandLogFile);
            Trace(CLINFO, "[logging] alwaysFlushCommandLog = {0}", CommandLogAutoFlush);
        }

        /// <summary>
        /// Appends an HTML table of the settings, the uptime and a link to the reload URL. When the
        /// current Instance forces cache updates, a red warning block follows the table.
        /// </summary>
        internal void GetStats(StringBuilder sb)
        {
            sb.Append("<h2>Configuration</h2><table id='config' class='left'>");
            sb.AppendFormat("<tr><th>Server Version</th><td>{0} R{1}</td></tr>", "4.7.2", "52475");
            sb.AppendFormat("<tr><th>Configuration File:</th><td>{0}</td></tr>", this.ConfigFile);
            sb.AppendFormat("<tr><th>Listen IP:</th><td>{0}</td></tr>", this.ListenIP);
            sb.AppendFormat("<tr><th>Listen Port:</th><td>{0}</td></tr>", this.ListenPort);
            sb.AppendFormat("<tr><th>HOLA Timeout:</th><td>{0}</td></tr>", DisplayTimeout(HolaTimeoutSecs));
            sb.AppendFormat("<tr><th>TICK Timeout:</th><td>{0}</td></tr>", DisplayTimeout(TickTimeoutSecs));
            sb.AppendFormat("<tr><th>LOCK Timeout:</th><td>{0}</td></tr>", DisplayTimeout(LockTimeoutSecs));
            sb.AppendFormat("<tr><th>IDLE Timeout:</th><td>{0}</td></tr>", DisplayTimeout(IdleTimeoutSecs));
            TimeSpan uptime = DateTime.Now.Subtract(this.Started);
            sb.AppendFormat("<tr><th>Uptime:</th><td>{0}</td></tr>", Client.FormatTimeSpan(uptime));
            sb.AppendFormat("<tr><th>Root Install Path:</th><td>{0}</td></tr>", this.RootInstallPath);
            sb.AppendFormat("<tr><th>Root Data Path:</th><td>{0}</td></tr>", this.RootDataPath);
            sb.AppendFormat("<tr><th>Dictionary Repository Path:</th><td>{0}</td></tr>", this.DictionaryRepositoryPath);
            sb.AppendFormat("<tr><th>Dictionary Backup Path:</th><td>{0}</td></tr>", this.DictionaryBackupPath);
            sb.AppendFormat("<tr><th>Dictionary Update Path:</th><td>{0}</td></tr>", this.DictionaryUpdatePath);
            if (!IsLinux())
            {
                sb.AppendFormat("<tr><th>Service Priority:</th><td>{0}</td></tr>", this.ServicePriority);
            }
            sb.AppendFormat("<tr><th>Force Cache Update:</th><td>{0}</td></tr>", this.AlwaysForceCacheUpdate);
            sb.AppendFormat("<tr><th>Client ID File:</th><td>{0}</td></tr>", this.ClientIdFile);
            sb.AppendFormat("<tr><th>Create Hook:</th><td>{0}</td></tr>", HookCmd(this.HookCreate));
            sb.AppendFormat("<tr><th>Update Hook:</th><td>{0}</td></tr>", HookCmd(this.HookUpdate));
            sb.AppendFormat("<tr><th>Delete Hook:</th><td>{0}</td></tr>", HookCmd(this.HookDelete));
            sb.AppendFormat("<tr><th>Log Level:</th><td>{0}</td></tr>", LevelName[this.LogLevel]);
            sb.AppendFormat("<tr><th>Log File:</th><td>{0}</td></tr>", this.LogFile);
            sb.AppendFormat("<tr><th>Log AutoFlush:</th><td>{0}</td></tr>", this.LogAutoFlush);
            sb.AppendFormat("<tr><th>Command Log File:</th><td>{0}</td></tr>", this.CommandLogFile);
            sb.AppendFormat("<tr><th>Command Log AutoFlush:</th><td>{0}</td></tr>", this.CommandLogAutoFlush);
            sb.AppendFormat("<tr><td colspan=2><a href='/reloadconfig/'>Reload Log Config</a></td></tr>");
            sb.Append("</table>");
            if (Instance.AlwaysForceCacheUpdate)
            {
                sb.AppendFormat("<div style='background: red; border: black solid; padding: 1em;'><p>!! FORCING CACHE UPDATE ON ALL SERVERS ON ALL REQUESTS !!</p><p>tsdiclock.ini [debug] alwaysForceCacheUpdate = true</p></div>");
            }
        }

        /// <summary>
        /// Builds a new object from this one, publishes it as Instance, then restarts tracing and
        /// logs the settings. Any exception returns false. A failure inside the constructor leaves
        /// Instance untouched, but one in StartTracing or LogConfiguration happens after the swap,
        /// so the new object stays in place.
        /// </summary>
        public bool ReloadConfiguration()
        {
            try
            {
                Configuration x = new Configuration(this);
                mInstance = x;
                DebugTraceService.StartTracing();
                LogConfiguration();
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public string RootInstallPath
        {
            get
            {
                return mRootInstallPath;
            }
        }

        public string RootDataPath
        {
            get
            {
                return mRootDataPath;
            }
        }

        public string DictionaryRepositoryPath
        {
            get
            {
                return mDictionaryRepositoryPath;
            }
        }

        public string DictionaryUpdatePath
        {
            get
            {
                return mDictionaryUpdatePath;
            }
        }

        public string DictionaryBackupPath
        {
            get
            {
                return mDictionaryBackupPath;
            }
        }

        public string ConfigFile
        {
            get
            {
                return mConfigFile;
            }
        }

        public IPAddress ListenIP
        {
            get
            {
                return mListenIP;
            }
        }

        public int ListenPort
        {
            get
            {
                return mListenPort;
            }
        }

        public int HolaTimeoutSecs
        {
            get
            {
                return mHolaTimeoutSecs;
            }
        }

        public int TickTimeoutSecs
        {
            get
            {
                return mTickTimeoutSecs;
            }
        }

        public int LockTimeoutSecs
        {
            get
            {
                return mLockTimeoutSecs;
            }
        }

        public int IdleTimeoutSecs
        {
            get
            {
                return mIdleTimeoutSecs;
            }
        }

        public string ClientIdFile
        {
            get
            {
                return mClientIdFile;
            }
        }

        public string[] HookCreate
        {
            get
            {
                return mHookCreate;
            }
        }

        public string[] HookUpdate
        {
            get
            {
                return mHookUpdate;
            }
        }

        public string[] HookDelete
        {
            get
            {
                return mHookDelete;
            }
        }

        public int HookTimeoutMillis
        {
            get
            {
                return mHookTimeoutMillis;
            }
        }

        public int LogLevel
        {
            get
            {
                return mLogLevel;
            }
        }

        public string LogFile
        {
            get
            {
                return mLogFile;
            }
        }

        public bool LogAutoFlush
        {
            get
            {
                return mLogAutoFlush;
            }
        }

        public string CommandLogFile
        {
            get
            {
                return mCommandLogFile;
            }
        }

        public bool CommandLogAutoFlush
        {
            get
            {
                return mCommandLogAutoFlush;
            }
        }

        public bool AlwaysForceCacheUpdate
        {
            get
            {
                return mAlwaysForceCacheUpdate;
            }
        }

        public ProcessPriorityClass ServicePriority
        {
            get
            {
                return mServicePriority;
            }
        }
    }
}
