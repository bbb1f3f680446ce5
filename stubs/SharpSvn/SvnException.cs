// Stand-in for SharpSvn's exceptions, written for this project (the served SharpSvn is a Windows
// mixed-mode assembly that does not load here). An SvnException is built from the error chain that
// Debian's `svn` command line prints on stderr ("svn: E155007: message", warnings as "W155007"): the
// first line is the exception, each further line its InnerException, the last one the RootCause.
// The subclass follows the error's category (working copy 155xxx, file system 160xxx). An operating
// system error in the chain (E000111 = errno 111) is named by WindowsErrorCode and numbered as APR
// numbers it on Windows (720000 + the Windows code), the form the callers compare with.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace SharpSvn
{
    public class SvnException : Exception
    {
        private static readonly Dictionary<int, SvnWindowsErrorCode> s_osErrors = new Dictionary<int, SvnWindowsErrorCode>
        {
            { 13, SvnWindowsErrorCode.ERROR_ACCESS_DENIED },     // EACCES
            { 111, SvnWindowsErrorCode.WSAECONNREFUSED },        // ECONNREFUSED
            { 113, SvnWindowsErrorCode.WSAEHOSTUNREACH },        // EHOSTUNREACH
        };

        internal SvnException(string message) : this(message, 0, null)
        {
        }

        protected SvnException(string message, int code, Exception inner) : base(message, inner)
        {
            SvnWindowsErrorCode windows;
            if (code < 120000 && s_osErrors.TryGetValue(code, out windows))
            {
                OwnWindowsErrorCode = windows;
                code = 720000 + (int)windows;
            }
            SubversionErrorCode = code;
        }

        public int SubversionErrorCode { get; private set; }

        public SvnErrorCode SvnErrorCode
        {
            get { return (SvnErrorCode)SubversionErrorCode; }
        }

        public int AprErrorCode
        {
            get { return SubversionErrorCode; }
        }

        private SvnWindowsErrorCode OwnWindowsErrorCode { get; set; }

        public SvnWindowsErrorCode WindowsErrorCode
        {
            get
            {
                for (Exception e = this; e != null; e = e.InnerException)
                {
                    var svn = e as SvnException;
                    if (svn != null && svn.OwnWindowsErrorCode != SvnWindowsErrorCode.None)
                        return svn.OwnWindowsErrorCode;
                }
                return SvnWindowsErrorCode.None;
            }
        }

        public Exception RootCause
        {
            get
            {
                Exception e = this;
                while (e.InnerException != null)
                    e = e.InnerException;
                return e;
            }
        }

        /// <summary>Builds the exception chain from the stderr of a failed `svn` run.</summary>
        internal static SvnException FromStandardError(string stderr)
        {
            var lines = new List<KeyValuePair<int, string>>();
            foreach (Match m in Regex.Matches(stderr ?? string.Empty, @"^svn: (?:warning: )?[EW](\d{6}): (.*)$", RegexOptions.Multiline))
                lines.Add(new KeyValuePair<int, string>(int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture), m.Groups[2].Value.TrimEnd('\r')));
            if (lines.Count == 0)
                return new SvnException(string.IsNullOrWhiteSpace(stderr) ? "svn failed" : stderr.Trim());
            SvnException inner = null;
            for (int i = lines.Count - 1; i >= 0; i--)
                inner = Create(lines[i].Value, lines[i].Key, inner);
            return inner;
        }

        private static SvnException Create(string message, int code, SvnException inner)
        {
            if (code == (int)SvnErrorCode.SVN_ERR_WC_OBSTRUCTED_UPDATE)
                return new SvnObstructedUpdateException(message, code, inner);
            if (code == (int)SvnErrorCode.SVN_ERR_WC_PATH_NOT_FOUND)
                return new SvnWorkingCopyPathNotFoundException(message, code, inner);
            if (code >= 155000 && code < 160000)
                return new SvnWorkingCopyException(message, code, inner);
            if (code >= 160000 && code < 165000)
                return new SvnFileSystemException(message, code, inner);
            return new SvnException(message, code, inner);
        }
    }

    public class SvnWorkingCopyException : SvnException
    {
        internal SvnWorkingCopyException(string message, int code, Exception inner) : base(message, code, inner)
        {
        }
    }

    public class SvnObstructedUpdateException : SvnWorkingCopyException
    {
        internal SvnObstructedUpdateException(string message, int code, Exception inner) : base(message, code, inner)
        {
        }
    }

    public class SvnWorkingCopyPathNotFoundException : SvnWorkingCopyException
    {
        internal SvnWorkingCopyPathNotFoundException(string message, int code, Exception inner) : base(message, code, inner)
        {
        }
    }

    public class SvnFileSystemException : SvnException
    {
        internal SvnFileSystemException(string message, int code, Exception inner) : base(message, code, inner)
        {
        }
    }
}
