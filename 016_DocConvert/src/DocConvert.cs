using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using NDesk.Options;

using Aspose.Pdf.Text;
using Aspose.Pdf.Exceptions;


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
			return assembly.GetManifestResourceStream ("DocConvert.Aspose.Total.Net.lic");
		}

		public static bool IsLinux()
		{
			// These are the PlatformID values 4, 6 and 128 as integers, so the check still
			// compiles against enums that lack the named members.
			int p = (int)Environment.OSVersion.Platform;
			return (p == 4) || (p == 6) || (p == 128);
		}
	
        public static bool IsEmpty(string str)
		{
            return (str == null || str.Length < 1);
		}

        public static bool IsTranslatable(string str)
		{
            if(IsEmpty(str))
                return false;

            for(int i=0;i<str.Length;i++)
			{
                char c = str[i];
                // A char is never below zero, so only the upper bound matters here.
                if(((int)c) < 0 || ((int)c) > 127)
                    return true; //Anything non ascii is considered translatable, this is a CJK cheat.
            
                //Unicode ranges for english upper/lower used to filter and bypass non-text things
                if((c>0x40 && c<0x5B)||(c>0x60 && c<0x7B))
                    return true;
			}

			return false;
		}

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

			// Two or three positional paths are accepted; the optional third one is stored in
			// tpath.
			if (extraArgs.Count < 2) {
				throw new UsageException ("Invalid arguments. An input and output file are required.");
			} else if (extraArgs.Count > 3) {
				throw new UsageException ("Invalid arguments. Too many files supplied.");
			}

			// Outside the platform values 4, 6 and 128, forward slashes in all paths are turned
			// into backslashes.
			if (IsLinux ()) {
				ipath = extraArgs [0];
				opath = extraArgs [1];
				tpath = (extraArgs.Count > 2 ? extraArgs [2] : null);
			} else {
				ipath = extraArgs [0].Replace ('/', '\\');
				opath = extraArgs [1].Replace ('/', '\\');
				tpath = (extraArgs.Count > 2 ? extraArgs [2].Replace ('/', '\\') : null);
			}

			if (!File.Exists (ipath)) {
				throw new UsageException ("Input file not found.");
			}

			// An explicit --format wins; otherwise the text after the last dot of the output path
			// is used, e.g. "out/report.DOCX" gives "docx". With no dot, format stays null and is
			// later rejected as invalid.
			if (format == null && opath.LastIndexOf ('.') >= 0) {
				format = (opath.Substring (opath.LastIndexOf ('.') + 1)).ToLower ();
			}
		}

		protected void OutputError (string message)
		{
			// When the error file cannot be written, the failure reason and then the original
			// message both go to stderr.
			if (errFile != null) {
				try {
					// The error file is overwritten, so it only ever holds the last message.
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

	class Program : Converter {

		protected bool fixedLayout = false;
		protected bool flowMode = false;
		protected bool bullets = false;
		 
		protected float proximity = -1;
		protected bool toText = false;

		public static void Main (string[] args)
		{
			new Program ().Run (args);
		}

		protected override void ShowHelp ()
		{
			Console.WriteLine ("Usage: pdfconv [OPTIONS] INFILE OUTFILE");
			Console.WriteLine ();
			Console.WriteLine (" --format FORMAT");
			Console.WriteLine ("     Convert the INFILE to the specified FORMAT.");
			Console.WriteLine ("     FORMAT: doc, docx, html, txt, tex, xml, xps");
			Console.WriteLine ();
			Console.WriteLine (" --fixed");
			Console.WriteLine ("     Set HtmlSaveOptions.FixedLayout = true");
			Console.WriteLine ();
			Console.WriteLine (" --flow");
			Console.WriteLine ("     Set DocSaveOptions.Mode = Flow");
			Console.WriteLine ();
			Console.WriteLine (" --bullets");
			Console.WriteLine ("     Set DocSaveOptions.RecognizeBullets = true");
			Console.WriteLine ();
			Console.WriteLine (" --proximity PROXIMITY");
			Console.WriteLine ("     Set DocSaveOptions.RelativeHorizontalProximity = PROXIMITY");
			Console.WriteLine ();
			Console.WriteLine (" --errfile FILE");
			Console.WriteLine ("     Output error messages to this file.");
			Console.WriteLine ();
			// Help always exits with USAGE_ERROR, even when requested directly, and does so during
			// option parsing before any file is checked.
			Environment.Exit ((int) ExitValue.USAGE_ERROR);
		}

		protected override OptionSet CreateOptionSet ()
		{
			OptionSet p = new OptionSet ()
			.Add ("h|?|help",				v => ShowHelp ())
			.Add ("format=",                v => format = v.Trim ())
			.Add ("errfile=",               v => errFile = v.Trim ())
			.Add ("proximity=",				v => proximity = float.Parse (v.Trim ()))
			.Add ("fixed",					v => fixedLayout = (v != null))
			.Add ("flow",					v => flowMode = (v != null))
			.Add ("bullets",				v => bullets = (v != null));

			return p;
		}

		public Aspose.Pdf.SaveFormat ToSaveFormat (string v) {
			v = v == null ? "" : v.Trim().ToLower();
			switch (v) {
				case "doc":
					return Aspose.Pdf.SaveFormat.Doc;
				case "docx":
					return Aspose.Pdf.SaveFormat.DocX;
				case "html":
					return Aspose.Pdf.SaveFormat.Html;
				case "txt":
				case "text":
					toText = true;
					return Aspose.Pdf.SaveFormat.Pdf;
				case "tex":
					return Aspose.Pdf.SaveFormat.TeX;
				case "xml":
					return Aspose.Pdf.SaveFormat.Xml;
				case "xps":
					return Aspose.Pdf.SaveFormat.Xps;
				default:
					return Aspose.Pdf.SaveFormat.Pdf;
			}
		}

		private void Run (string[] args)
		{
			// Starts as GENERIC_ERROR and becomes SUCCESS only after the save completes; every
			// path ends in Environment.Exit with this status.
			ExitValue status = ExitValue.GENERIC_ERROR;
			try {
				ParseCmdLine (args);

				Aspose.Pdf.SaveFormat sFormat = ToSaveFormat (format);

				// ToSaveFormat maps "txt"/"text" and every unknown name alike to Pdf, so toText is
				// what tells a text request apart from an unsupported format; only the latter is
				// rejected here.
				if (sFormat == Aspose.Pdf.SaveFormat.Pdf && !toText) {
					throw new UsageException ("Invalid arguments. Format option is not valid.");
				}

				// A missing license resource is tolerated and the library runs unlicensed.
				Stream license = GetLicense ();
				if (license != null) {
					new Aspose.Pdf.License().SetLicense (license);
				}

				Aspose.Pdf.Document doc = new Aspose.Pdf.Document(ipath);

				// Text output bypasses doc.Save entirely; the absorbed page text is written to
				// opath as UTF-8.
				if (toText) {
					extractText (doc);
				} else if (sFormat == Aspose.Pdf.SaveFormat.Html) {
					Aspose.Pdf.HtmlSaveOptions options = new Aspose.Pdf.HtmlSaveOptions ();
					options.DocumentType = Aspose.Pdf.HtmlDocumentType.Xhtml;
					options.FixedLayout = fixedLayout;
					doc.Save(opath, options);
				} else if (sFormat == Aspose.Pdf.SaveFormat.Doc) {
					Aspose.Pdf.DocSaveOptions options = new Aspose.Pdf.DocSaveOptions ();
					options.RecognizeBullets = bullets;
					// Proximity defaults to -1, so any value at or below zero leaves the library
					// default in place.
					if (proximity > 0) {
						options.RelativeHorizontalProximity = proximity;
					}
					// Without --flow the Doc output uses Textbox recognition mode.
					options.Mode = flowMode ? Aspose.Pdf.DocSaveOptions.RecognitionMode.Flow : Aspose.Pdf.DocSaveOptions.RecognitionMode.Textbox;
					doc.Save(opath, options);
				} else {
					doc.Save(opath, sFormat);
				}

				status = ExitValue.SUCCESS;
			} catch (UsageException e) {
				OutputError (e.Message);
				status = ExitValue.USAGE_ERROR;
			} catch (FileNotFoundException e) {
				OutputError ("File not found: " + e.FileName);
				status = ExitValue.FILE_NOT_FOUND;
			} catch (InvalidPdfFileFormatException e) {
				OutputError ("Invalid file format: " + e.Message);
				status = ExitValue.FORMAT_ERROR;
			} catch (Exception e) {
				OutputError (e.ToString ());
				status = ExitValue.GENERIC_ERROR;
			}
			Environment.Exit ((int)status);
		}

		protected void extractText(Aspose.Pdf.Document doc) {

			TextAbsorber textAbsorber = new TextAbsorber ();
			doc.Pages.Accept(textAbsorber);
			string text = textAbsorber.Text;

			TextWriter writer = new StreamWriter (opath, false, System.Text.Encoding.UTF8);
			writer.WriteLine (text);
			writer.Close ();

		}
	}
}
