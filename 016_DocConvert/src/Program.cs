using System;
using System.IO;
using NDesk.Options;

using Aspose.Pdf.Text;
using Aspose.Pdf.Exceptions;

namespace DocConvert
{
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
