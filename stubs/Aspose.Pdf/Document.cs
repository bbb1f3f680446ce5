// A stand-in for Aspose.Pdf, written for this project (Aspose.Pdf needs a paid licence key and is
// not used here). Document(path) reads a real PDF through PdfPig and keeps the text of each page
// (PdfPig's content-order text extractor); a file that PdfPig cannot open throws
// InvalidPdfFileFormatException. Pages.Accept(TextAbsorber) hands that text on. Save writes the
// text, one paragraph a line: docx through DocumentFormat.OpenXml, html as an XHTML page of <p>
// elements, and plain UTF-8 text for the formats that need a layout engine (doc, tex, xml, xps).
// The layout options (FixedLayout, Mode, RecognizeBullets, RelativeHorizontalProximity) are kept
// but change nothing: no layout is carried over.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Aspose.Pdf.Exceptions;
using Aspose.Pdf.Text;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using UglyToad.PdfPig;
using UglyToad.PdfPig.DocumentLayoutAnalysis.TextExtractor;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Pdf
{
    public class Document
    {
        private readonly PageCollection pages = new PageCollection();

        public Document(string filename)
        {
            byte[] data = File.ReadAllBytes(filename);
            try
            {
                using (PdfDocument pdf = PdfDocument.Open(data))
                {
                    foreach (UglyToad.PdfPig.Content.Page page in pdf.GetPages())
                    {
                        pages.Texts.Add(ContentOrderTextExtractor.GetText(page));
                    }
                }
            }
            catch (Exception e)
            {
                throw new InvalidPdfFileFormatException("Not a PDF file: " + e.Message);
            }
        }

        public PageCollection Pages
        {
            get { return pages; }
        }

        public void Save(string outputFileName, SaveOptions options)
        {
            Save(outputFileName, options.SaveFormat);
        }

        public void Save(string outputFileName, SaveFormat format)
        {
            string[] lines = string.Join("\n", pages.Texts).Replace("\r\n", "\n").Split('\n');
            if (format == SaveFormat.DocX)
            {
                using (WordprocessingDocument doc = WordprocessingDocument.Create(outputFileName, WordprocessingDocumentType.Document))
                {
                    MainDocumentPart main = doc.AddMainDocumentPart();
                    W.Body body = new W.Body();
                    foreach (string line in lines)
                    {
                        body.AppendChild(new W.Paragraph(new W.Run(new W.Text(line) { Space = SpaceProcessingModeValues.Preserve })));
                    }
                    main.Document = new W.Document(body);
                    main.Document.Save();
                }
            }
            else if (format == SaveFormat.Html)
            {
                StringBuilder html = new StringBuilder();
                html.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<html xmlns=\"http://www.w3.org/1999/xhtml\">\n<head><title></title></head>\n<body>\n");
                foreach (string line in lines)
                {
                    html.Append("<p>").Append(WebUtility.HtmlEncode(line)).Append("</p>\n");
                }
                html.Append("</body>\n</html>\n");
                File.WriteAllText(outputFileName, html.ToString(), new UTF8Encoding(false));
            }
            else
            {
                File.WriteAllText(outputFileName, string.Join(Environment.NewLine, lines) + Environment.NewLine, Encoding.UTF8);
            }
        }
    }

    /// <summary>
    /// The pages of a Document, as the text read from each.
    /// </summary>
    public class PageCollection
    {
        internal readonly List<string> Texts = new List<string>();

        public void Accept(TextAbsorber visitor)
        {
            visitor.Text = string.Join(Environment.NewLine, Texts);
        }
    }

    public enum SaveFormat
    {
        Pdf, Doc, DocX, Html, TeX, Xml, Xps
    }

    public class License
    {
        // Reads nothing and grants nothing: there is no licensed mode here.
        public void SetLicense(Stream licenseStream)
        {
        }
    }
}
