// A stand-in for Aspose.Cells' SaveFormat, HtmlSaveOptions, CellsHelper, License and
// CellsException, written for this project. Workbook.Save decides what each format writes; the
// font folder and the chart image format are kept and change nothing (no rendering is done);
// SetLicense reads nothing and grants nothing.
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Text;

namespace Aspose.Cells
{
    public enum SaveFormat
    {
        Unknown, CSV, DIF, HTML, MHTML, ODS, PDF, SVG, TIFF, TabDelimited, SpreadsheetML, Excel97To2003, Xlsb, Excel2007Xlsm, Excel2007Xlsx, XPS
    }

    public class HtmlSaveOptions
    {
        public Encoding Encoding { get; set; } = Encoding.UTF8;

        public ImageFormat ExportChartImageFormat { get; set; }
    }

    public static class CellsHelper
    {
        public static string FontDir { get; set; }
    }

    public class License
    {
        public void SetLicense(Stream stream)
        {
        }
    }

    /// <summary>
    /// Thrown by Workbook(path) for a file that is not a workbook or delimited text.
    /// </summary>
    public class CellsException : Exception
    {
        public CellsException(string message) : base(message)
        {
        }
    }
}
