/*
 * Provides the shared command-line shell for the document converters. A subclass supplies ShowHelp
 * and may extend CreateOptionSet, then calls ParseCmdLine, which fills the protected path and
 * format fields that later conversion steps read. Parsing must happen before any of those fields
 * are used, since they all start null. Errors go through OutputError, to a file when --errfile was
 * given and to standard error otherwise, and ExitValue gives the process codes a subclass can
 * return. The static helpers detect a Unix-like platform, test for empty strings and decide
 * whether text contains anything worth translating.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Reflection;
using NDesk.Options;

namespace DocConvert
{
    /// <summary>
    /// Signals bad command-line input; Run in Program catches it separately so it maps to the usage
    /// exit code rather than the generic one.
    /// </summary>
    public class UsageException : Exception
    {
        public UsageException() : base() { }
        public UsageException(string message) : base(message) { }
        public UsageException(string message, Exception innerException) : base(message, innerException) { }
    }

    public abstract class Converter
    {
        protected enum ExitValue
        {
            SUCCESS = 0,
            USAGE_ERROR = 1,
            FILE_NOT_FOUND = 2,
            GENERIC_ERROR = 3,
            FORMAT_ERROR = 10
        }

        /// <summary>
        /// Error file path from --errfile; while null, OutputError writes to standard error.
        /// </summary>
        protected string errFile = null;
        /// <summary>
        /// Input, output and optional third path, filled by ParseCmdLine in the order they appear
        /// among the non-option arguments.
        /// </summary>
        protected string ipath = null;
        protected string opath = null;
        protected string tpath = null;
        protected string format = null;

        protected abstract void ShowHelp();

        public static Stream GetLicense()
        {
            // GetManifestResourceStream returns null when the named resource is not embedded, and
            // callers then skip the license call.
            Assembly assembly = Assembly.GetExecutingAssembly();
            // "Aspose.Total.Net.lic" is an embedded resource.
            return assembly.GetManifestResourceStream("DocConvert.Aspose.Total.Net.lic");
        }

        public static bool IsLinux()
        {
            PlatformID pid = Environment.OSVersion.Platform;
            // Besides Unix and MacOSX, the raw platform value 128 also counts as Unix-like.
            return pid == PlatformID.Unix || pid == PlatformID.MacOSX || (int)pid == 128;
        }

        public static bool IsEmpty(string str)
        {
            return str == null || str.Length < 1;
        }

        public static bool IsTranslatable(string str)
        {
            // Returns true at the first character that is non-ASCII or an ASCII letter, so "Hello"
            // qualifies while "12 - 34", null and "" do not.
            if (IsEmpty(str))
            {
                return false;
            }
            for (int i = 0; i < str.Length; i++)
            {
                char c = str[i];
                if (c < 0 || c > 127)
                {
                    return true;
                }
                if (('A' <= c && c <= 'Z') || ('a' <= c && c <= 'z'))
                {
                    return true;
                }
            }
            return false;
        }

        protected virtual OptionSet CreateOptionSet()
        {
            // Handlers run while Parse walks the arguments, so help calls ShowHelp immediately and
            // a repeated option keeps its last trimmed value.
            OptionSet options = new OptionSet() {
                { "h|?|help",           v => ShowHelp() },
                { "format=",            v => format = v.Trim() },
                { "errfile=",           v => errFile = v.Trim() }
            };
            return options;
        }

        protected void ParseCmdLine(string[] args)
        {
            OptionSet options = CreateOptionSet();
            // Parse strips recognised options and returns the rest, which must be INFILE, OUTFILE
            // and at most one more path.
            List<string> extra = options.Parse(args);
            if (extra.Count < 2)
            {
                throw new UsageException("Invalid arguments. An input and output file are required.");
            }
            if (extra.Count > 3)
            {
                throw new UsageException("Invalid arguments. Too many files supplied.");
            }
            // On non-Unix systems forward slashes become backslashes, so "out/a.pdf" is used as
            // "out\a.pdf".
            if (IsLinux())
            {
                ipath = extra[0];
                opath = extra[1];
                tpath = extra.Count > 2 ? extra[2] : null;
            }
            else
            {
                ipath = extra[0].Replace('/', '\\');
                opath = extra[1].Replace('/', '\\');
                tpath = (extra.Count > 2 ? extra[2].Replace('/', '\\') : null);
            }
            // check inputfile able to access
            if (!File.Exists(ipath))
            {
                throw new UsageException("Input file not found.");
            }
            // get file extention from output file name
            if (format == null && opath.LastIndexOf('.') >= 0)
            {
                // An explicit --format wins; otherwise the text after the last dot is lowercased,
                // so "deck.PDF" gives "pdf", and a name without a dot leaves format null.
                format = opath.Substring(opath.LastIndexOf('.') + 1).ToLower();
            }
        }

        protected void OutputError(string message)
        {
            if (errFile != null)
            {
                try
                {
                    // The file is overwritten rather than appended, so only the latest message
                    // survives; if writing fails, the failure note and then the message go to
                    // standard error.
                    TextWriter tw = new StreamWriter(errFile, false, Encoding.UTF8);
                    tw.WriteLine(message);
                    tw.Close();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("Failed to write error file: " + e.Message);
                    Console.Error.WriteLine(message);
                }
            }
            else
            {
                Console.Error.WriteLine(message);
            }
        }
    }
}
