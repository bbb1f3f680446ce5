/*
 * Abstract base for command-line document converters. It turns option flags and two or three
 * positional paths into the input, output, optional third path and format fields, and reports
 * errors to a file or to standard error. Subclasses supply ShowHelp and may extend
 * CreateOptionSet, and ParseCmdLine must run before those fields are read.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using NDesk.Options;



namespace DocConvert
{
	public abstract class Converter
	{
		protected string errFile;

		protected enum ExitValue {
			SUCCESS				= 0,
			USAGE_ERROR			= 1,
			FILE_NOT_FOUND		= 2,
			GENERIC_ERROR		= 3,
			FORMAT_ERROR		= 10
		}

		protected string ipath;
		protected string opath;
		protected string tpath;
		protected string format;
		
		protected abstract void ShowHelp ();

		public static Stream GetLicense ()
		{
			Assembly assembly = Assembly.GetExecutingAssembly();
			// Returns the license embedded as a manifest resource in this assembly.
			return assembly.GetManifestResourceStream ("DocConvert.Aspose.Total.Net.lic");
		}

		public static bool IsLinux()
		{
			int p = (int)Environment.OSVersion.Platform;
			return (p == 4) || (p == 6) || (p == 128);
		}
	
        public static bool IsEmpty(string str)
		{
            return (str == null || str.Length < 1);
		}

        /// <summary>
        /// Returns true at the first character that is non-ASCII or an ASCII letter, so "12-3"
        /// gives false and "12a" gives true.
        /// </summary>
        public static bool IsTranslatable(string str)
		{
            if(IsEmpty(str))
                return false;

            for(int i=0;i<str.Length;i++)
			{
                char c = str[i];
                if(((int)c) < 0 || ((int)c) > 127)
                    return true; //Anything non ascii is considered translatable, this is a CJK cheat.
            
                //Unicode ranges for english upper/lower used to filter and bypass non-text things
                if((c>0x40 && c<0x5B)||(c>0x60 && c<0x7B))
                    return true;
			}

			return false;
		}

        /// <summary>
        /// Subclasses can override this to add options to this base set.
        /// </summary>
        protected virtual OptionSet CreateOptionSet ()
		{
			OptionSet p = new OptionSet ()
			.Add ("h|?|help",				v => ShowHelp ())
			.Add ("format=",                v => format = v.Trim ())
			.Add ("errfile=",               v => errFile = v.Trim ());

			return p;
		}

		protected void ParseCmdLine (string[] args)
		{
			OptionSet p = CreateOptionSet ();

			List<string> extraArgs = p.Parse (args);

			// Only two or three leftover arguments are accepted: input, output and an optional
			// third path.
			if (extraArgs.Count < 2) {
				throw new UsageException ("Invalid arguments. An input and output file are required.");
			} else if (extraArgs.Count > 3) {
				throw new UsageException ("Invalid arguments. Too many files supplied.");
			}

			if (IsLinux ()) {
				ipath = extraArgs [0];
				opath = extraArgs [1];
				tpath = (extraArgs.Count > 2 ? extraArgs [2] : null);
			} else {
				// Off Linux, forward slashes become backslashes.
				ipath = extraArgs [0].Replace ('/', '\\');
				opath = extraArgs [1].Replace ('/', '\\');
				tpath = (extraArgs.Count > 2 ? extraArgs [2].Replace ('/', '\\') : null);
			}

			if (!File.Exists (ipath)) {
				throw new UsageException ("Input file not found.");
			}

			// An explicit --format wins; otherwise "out/Report.PDF" gives "pdf", and an output
			// path without a dot leaves format null.
			if (format == null && opath.LastIndexOf ('.') >= 0) {
				format = (opath.Substring (opath.LastIndexOf ('.') + 1)).ToLower ();
			}
		}

		protected void OutputError (string message)
		{
			// The error file is overwritten, and if writing it fails, the message still goes to
			// standard error.
			if (errFile != null) {
				try {
					TextWriter writer = new StreamWriter (errFile, false, System.Text.Encoding.UTF8);
					writer.WriteLine (message);
					writer.Close ();
					return;
				} catch (Exception e) {
					Console.Error.WriteLine ("Failed to write error file: " + e.Message);
				}
			}
			Console.Error.WriteLine (message);
		}
	}

}
