// A stand-in for Aspose.Pdf's TextAbsorber and InvalidPdfFileFormatException, written for this
// project. Document.Pages.Accept fills Text with the text PdfPig read from every page.
using System;

namespace Aspose.Pdf.Text
{
    public class TextAbsorber
    {
        public string Text { get; internal set; }
    }
}

namespace Aspose.Pdf.Exceptions
{
    /// <summary>
    /// Thrown by Document(path) for a file that is not a readable PDF.
    /// </summary>
    public class InvalidPdfFileFormatException : Exception
    {
        public InvalidPdfFileFormatException(string message) : base(message)
        {
        }
    }
}
