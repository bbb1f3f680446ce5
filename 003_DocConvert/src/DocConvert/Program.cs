/*
 * Command-line document converter: Main creates a Program and passes the arguments to Run. Run
 * parses them through the inherited Converter members and maps the requested format name to an
 * Aspose.Words SaveFormat. It then applies a license if one is available, loads the input document
 * and saves it in the target format. Failures go to OutputError and are turned into an ExitValue
 * that becomes the process exit code.
 */
using System;
using System.IO;
using System.Text;
using Aspose.Words;
using Aspose.Words.Saving;
using NDesk.Options;

namespace DocConvert
{
    class Program : Converter
    {
        public static void Main(String[] args)
        {
            var p = new Program();
            p.Run(args);
        }

        /// <summary>
        /// Prints usage and ends the process with exit code 1, so execution never continues past
        /// this call.
        /// </summary>
        protected override void ShowHelp()
        {
            Console.WriteLine("Usage: docconv [OPTIONS] INFILE OUTFILE");
            Console.WriteLine();
            Console.WriteLine(" --format FORMAT");
            Console.WriteLine("     Convert the INFILE to the specified FORMAT.");
            Console.WriteLine("     FORMAT: bmp, doc, dot, docx, docm, dotx, dotm, emf, html, jpeg, ");
            Console.WriteLine("             mhtml, odt, ott, pdf, png, rtf, svg, swf, txt, tiff, xps");
            Console.WriteLine();
            Console.WriteLine(" --errfile FILE");
            Console.WriteLine("     Output error messages to this file.");
            Console.WriteLine();
            Environment.Exit(1);
        }

        /// <summary>
        /// Trims and lower-cases the name, so " PDF " becomes "pdf" and maps to SaveFormat.Pdf;
        /// null is treated as an empty string.
        /// </summary>
        public static SaveFormat ToSaveFormat(String v)
        {
            v = (v == null ? "" : v.Trim().ToLower());
            switch (v)
            {
                case "bmp":
                    return SaveFormat.Bmp;
                case "doc":
                    return SaveFormat.Doc;
                case "dot":
                    return SaveFormat.Dot;
                case "docx":
                    return SaveFormat.Docx;
                case "docm":
                    return SaveFormat.Docm;
                case "dotx":
                    return SaveFormat.Dotx;
                case "dotm":
                    return SaveFormat.Dotm;
                case "emf":
                    return SaveFormat.Emf;
                case "html":
                    return SaveFormat.Html;
                case "jpeg":
                    return SaveFormat.Jpeg;
                case "mhtml":
                    return SaveFormat.Mhtml;
                case "odt":
                    return SaveFormat.Odt;
                case "ott":
                    return SaveFormat.Ott;
                case "pdf":
                    return SaveFormat.Pdf;
                case "png":
                    return SaveFormat.Png;
                case "rtf":
                    return SaveFormat.Rtf;
                case "svg":
                    return SaveFormat.Svg;
                case "swf":
                    return SaveFormat.Swf;
                // The name "txt" maps to SaveFormat.Text, not to a member named after the
                // extension.
                case "txt":
                    return SaveFormat.Text;
                case "tiff":
                    return SaveFormat.Tiff;
                case "xps":
                    return SaveFormat.Xps;
            }
            // Null, blank or unrecognised names fall through to 0, which Run rejects as an invalid
            // format.
            return 0;
        }

        private void Run(String[] args)
        {
            // Starts as a generic error, so any path that skips the success assignment exits with
            // a failure code.
            ExitValue exitCode = ExitValue.GENERIC_ERROR;
            try
            {
                // Parsing runs first; format, ipath and opath are only read after it.
                ParseCmdLine(args);
                SaveFormat savefmt = ToSaveFormat(format);
                if (savefmt == 0) throw new UsageException("Invalid arguments. Format option is not valid.");
                Stream s = GetLicense();
                // Licensing is skipped when no stream is returned; otherwise the license is
                // applied before the document is opened.
                if (s != null)
                {
                    License lic = new License();
                    lic.SetLicense(s);
                }
                Document doc = new Document(ipath);
                // HTML and plain text get explicit save options so their output is encoded as
                // UTF-8; every other format uses the library's defaults.
                if (savefmt == SaveFormat.Html)
                {
                    HtmlSaveOptions opts = new HtmlSaveOptions();
                    opts.Encoding = Encoding.UTF8;
                    doc.Save(opath, opts);
                }
                else if (savefmt == SaveFormat.Text)
                {
                    TxtSaveOptions opts = new TxtSaveOptions();
                    opts.Encoding = Encoding.UTF8;
                    doc.Save(opath, opts);
                }
                else
                {
                    doc.Save(opath, savefmt);
                }
                // Reached only when both loading and saving completed without throwing.
                exitCode = ExitValue.SUCCESS;
            }
            catch (UsageException e)
            {
                // The specific handlers come before the general Exception handler, so each known
                // failure keeps its own exit code.
                OutputError(e.Message);
                exitCode = ExitValue.USAGE_ERROR;
            }
            catch (FileNotFoundException e)
            {
                OutputError("File not found: " + e.FileName);
                exitCode = ExitValue.FILE_NOT_FOUND;
            }
            catch (UnsupportedFileFormatException e)
            {
                OutputError("Unsupported file format: " + e.Message);
                exitCode = ExitValue.FORMAT_ERROR;
            }
            catch (Exception e)
            {
                // Unexpected failures report the full exception text, not just the message.
                OutputError(e.ToString());
                exitCode = ExitValue.GENERIC_ERROR;
            }
            // The chosen ExitValue is cast to int and becomes the process exit code.
            Environment.Exit((int)exitCode);
        }
    }
}
