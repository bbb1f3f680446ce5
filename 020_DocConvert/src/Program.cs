/*
 * Converts one spreadsheet file to another format from the command line. Main calls Run, which
 * uses the base class's ParseCmdLine to fill ipath, opath and format, maps the format to an
 * Aspose.Cells SaveFormat, applies the embedded license if it exists, then loads and saves the
 * workbook. Every run ends in Environment.Exit with an ExitValue code, and errors go through
 * OutputError instead of being rethrown.
 */
using System;
using System.IO;
using System.Drawing.Imaging;
using Aspose.Cells;

namespace DocConvert {
	class Program : Converter {
		public static void Main(string[] args) {
			new Program().Run(args);
		}
		
		/// <summary>
		/// The option parser calls this for -h, -? or --help, and it exits with USAGE_ERROR, so no
		/// conversion follows.
		/// </summary>
		protected override void ShowHelp() { 
			Console.WriteLine("Usage: xlsconv [OPTIONS] INFILE OUTFILE");
			Console.WriteLine();
			Console.WriteLine(" --format FORMAT");
			Console.WriteLine("     Convert the INFILE to the specified FORMAT.");
			Console.WriteLine("     FORMAT: csv, dif, html, mhtml, ods, pdf, svg, tiff, ");
			Console.WriteLine("             tsv, xls, xlsb, xlsm, xlsx, xml, xps");
			Console.WriteLine();
			Console.WriteLine(" --errfile FILE");
			Console.WriteLine("     Output error messages to this file.");
			Console.WriteLine();

			Environment.Exit((int) Converter.ExitValue.USAGE_ERROR);
		}
		
		public static SaveFormat ToSaveFormat(string v) {
			// Trimming and lowercasing let "PDF " match "pdf"; null, empty or unlisted values fall
			// to SaveFormat.Unknown, which Run rejects as a usage error.
			v = (v == null ? "" : v.Trim().ToLower());
			switch(v) {
				case "csv" : return SaveFormat.CSV;
				case "dif" : return SaveFormat.DIF;
				case "html": return SaveFormat.HTML;
				case "mhtml": return SaveFormat.MHTML;
				case "ods": return SaveFormat.ODS;
				case "pdf": return SaveFormat.PDF;
				case "svg": return SaveFormat.SVG;
				case "tiff": return SaveFormat.TIFF;
				case "tsv": return SaveFormat.TabDelimited;
				case "xml": return SaveFormat.SpreadsheetML;
				case "xls": return SaveFormat.Excel97To2003;
				case "xlsb": return SaveFormat.Xlsb;
				case "xlsm": return SaveFormat.Excel2007Xlsm;
				case "xlsx": return SaveFormat.Excel2007Xlsx;
				case "xps": return SaveFormat.XPS;
				default: return SaveFormat.Unknown; 
			}
		}
	
		private void Run(string[] args) {
			// Starts as GENERIC_ERROR so that only a finished save reports SUCCESS.
			ExitValue ev = ExitValue.GENERIC_ERROR;
			try {
				ParseCmdLine(args);
				SaveFormat sf = ToSaveFormat(this.format);
				if (sf == SaveFormat.Unknown) {
					throw new UsageException("Invalid arguments. Format option is not valid."); 
				}

				//Workbook set license
				Stream license = GetLicense();
				// When the resource is missing, the stream is null and conversion continues
				// without a license.
				if (license != null){
					Aspose.Cells.License lic = new Aspose.Cells.License();
					lic.SetLicense(license);
				}
				if (IsLinux()) {
 					CellsHelper.FontDir = "/usr/share/fonts/msttcorefonts"; // aspose specific font info
				}
				 
				Workbook wkb = new Workbook(ipath);

				// HTML needs explicit options to get UTF-8 text and PNG chart images; other
				// formats save with default options.
				if (sf == SaveFormat.HTML) {
					HtmlSaveOptions option = new HtmlSaveOptions();
					option.Encoding = System.Text.Encoding.UTF8;
					option.ExportChartImageFormat = System.Drawing.Imaging.ImageFormat.Png;
					wkb.Save(opath, option);
				} else {
					wkb.Save(this.opath, sf);
				}
				ev = ExitValue.SUCCESS;
			} catch (UsageException e) {
				OutputError(e.Message);
				ev = ExitValue.USAGE_ERROR;
			} catch (FileNotFoundException e) {
				OutputError("File not found: "+e.FileName);
				ev = ExitValue.FILE_NOT_FOUND;
			} catch (CellsException e) {
				OutputError("Convert error: "+e.Message);
				ev = ExitValue.FORMAT_ERROR;
			} catch (Exception e) { // Don't throw, keep silence, always return an error code.
				OutputError(e.ToString());
				ev = ExitValue.GENERIC_ERROR;
			}
			Environment.Exit((int)ev);
		}
	}
}
