using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using NDesk.Options;

namespace DocConvert {
	/// <summary>
	/// Base for the converter tools: parses the command line into input, output and template paths
	/// plus format, and reports errors to a file or stderr.
	/// </summary>
	public abstract class Converter {
		protected enum ExitValue {
			SUCCESS = 0,
			USAGE_ERROR = 1,
			FILE_NOT_FOUND = 2,
			GENERIC_ERROR = 3,
			/// <summary>
			/// Codes below 10 are shared by every converter; a driver adds its own from 10 up.
			/// </summary>
			FORMAT_ERROR = 10 // return values greater than 9 are driver specific
		}		
		protected string errFile; // this is the name of the file to send converver error messages to
		protected string ipath; // the path of the input file.
		protected string opath; // path of output file
		protected string tpath; // the path of the Microsoft templates files directory eg. "C:\Program Files\Microsoft Office\Templates"
		protected string format; // the output format

		protected abstract void ShowHelp();

		public static Stream GetLicense(){
			Assembly ass = Assembly.GetExecutingAssembly();
			// Returns null when the resource is absent; callers must check before use.
			return ass.GetManifestResourceStream("DocConvert.Aspose.Total.Net.lic");
		}

		public static bool IsLinux() {
			int p = (int) Environment.OSVersion.Platform;
			// Values 4, 6 and 128 cover the Unix-like platform codes the runtime has reported.
			return (4 == p) || (6 == p) || (128 == p);
		}

		public static bool IsEmpty(string str) {
			return str == null || str.Length < 1;
		}

		public static bool IsTranslatable(string str) {
			if (IsEmpty(str)) {
				return false;
			}
			//it's possible that the translated text is full of punctuations or numbers
			//or simple nouns such as 'one','two','three'
			//however, WE CANNOT TRANSLATE THE TEXT
			//there's no way to make difference between nouns and verbs
			//and the user of this program is responsible for the output
			for (int i = 0; i < str.Length; i++) {
				char c = str[i];
				// Any char above 0x7f counts as translatable; the lower test can never be true for
				// a char.
				if ((c < '\x0000') || (c > '\x007f')) {
					return true;
				}
				else {
					if (c >= 'A' && c <= 'Z' || c >= 'a' && c <= 'z') {
						return true;
					}
				}
			}
			// Reached only when every char is ASCII and none is a letter, e.g. "12.5 %".
			return false;
		}		
		protected virtual OptionSet CreateOptionSet() {
			OptionSet opts = new OptionSet() {
				{ "h|?|help", v => ShowHelp() },
				{ "format=", v => format = v.Trim() },
				{ "errfile=", v => errFile = v.Trim() },
			};
			return opts;
		}
		
		// Parse the command line.
		protected void ParseCmdLine(string[] args) {
			// Switch values are assigned as a side effect of parsing; the help switch exits the
			// process immediately.
			OptionSet opts = CreateOptionSet();	
			List<string> others = opts.Parse(args);		

			//Handle non-switch arguments: Non switch args must be <input_file> <output_file> [<template_file>]
			//
			if (others.Count < 2) {
				throw new UsageException("Invalid arguments. An input and output file are required.");
			}
			if (others.Count > 3) {
				throw new UsageException("Invalid arguments. Too many files supplied.");
			}
			
			// On Windows forward slashes become backslashes; on Linux paths pass through
			// unchanged.
			if (IsLinux()) {
				ipath = others[0];
				opath = others[1];
				tpath = others.Count>2?others[2] : null;
			}
			else {
				ipath = others[0].Replace('/', '\\');
				opath = others[1].Replace('/', '\\');
				tpath = others.Count > 2 ? others[2].Replace('/', '\\') : null;
			}
		
			//Check if required files exist.
			if (!File.Exists(ipath)){
				// Only the input is checked; the output and template paths may not exist yet.
				throw new UsageException("Input file not found.");
			}
			
			//No output format is provided, use files' extension instead.
			if ((format == null) && (opath.LastIndexOf('.') >= 0)){
				// An explicit --format wins. A path without a dot leaves format null, which later
				// maps to an unknown format. Example: "out.Report.PDF" gives "pdf".
				format = opath.Substring(opath.LastIndexOf('.') + 1).ToLower();
			}			 				
		}	

		// throwing an exception would be better for separation, but throwing an exception would require a 
		// file path, which isn't always available at this point in the code (exception handler is going to write file)
		// significant if we are to write to stdout, which is a troblesome 
		protected void OutputError(string message) {
			if (errFile != null) {
				try {
					// The error file is overwritten, not appended, so it holds only the last
					// message.
					TextWriter tw =  new StreamWriter(errFile, false, System.Text.Encoding.UTF8);
					tw.WriteLine(message);
					tw.Close();
				} 
				catch (Exception e)	{
					// If the file cannot be written, the message still reaches stderr.
					Console.Error.WriteLine("Failed to write error file: "+e.Message);
					Console.Error.WriteLine(message);
				}
			} 
			else {
				Console.Error.WriteLine(message);
			}
	
		}		
	}
}
