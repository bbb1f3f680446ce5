// A stand-in for Aspose.Words, written for this project (Aspose.Words needs a paid licence key and
// is not used here). It keeps a document as its list of paragraph texts: Document(path) loads a
// .docx/.docm/.dotx/.dotm package through DocumentFormat.OpenXml, or a plain UTF-8 text file (one
// paragraph a line); anything else throws UnsupportedFileFormatException. Save writes Word
// packages through OpenXml, text in the options' encoding, HTML one paragraph to a <p>; formats
// that need a page renderer (pdf, images, xps, swf, doc, rtf, odt ...) are written as the
// document's plain text. No formatting, images or tables are carried over.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Aspose.Words.Saving;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
    public class Document
    {
        private readonly List<string> paragraphs = new List<string>();

        public Document(string fileName)
        {
            byte[] data = File.ReadAllBytes(fileName);
            if (data.Length > 1 && data[0] == 'P' && data[1] == 'K')
            {
                try
                {
                    using (WordprocessingDocument doc = WordprocessingDocument.Open(new MemoryStream(data), false))
                    {
                        foreach (W.Paragraph p in doc.MainDocumentPart.Document.Body.Descendants<W.Paragraph>())
                        {
                            paragraphs.Add(p.InnerText);
                        }
                    }
                }
                catch (Exception e)
                {
                    throw new UnsupportedFileFormatException("Not a Word document: " + e.Message);
                }
                return;
            }
            string text;
            try
            {
                text = new UTF8Encoding(false, true).GetString(data);
            }
            catch (DecoderFallbackException)
            {
                throw new UnsupportedFileFormatException("The file format is not supported.");
            }
            if (text.Length > 0 && text[0] == '\uFEFF')
            {
                text = text.Substring(1);
            }
            if (text.Any(c => c < ' ' && c != '\t' && c != '\r' && c != '\n' && c != '\f'))
            {
                throw new UnsupportedFileFormatException("The file format is not supported.");
            }
            paragraphs.AddRange(text.Replace("\r\n", "\n").TrimEnd('\n').Split('\n'));
        }

        public void Save(string fileName, SaveFormat format)
        {
            Write(fileName, format, Encoding.UTF8);
        }

        public void Save(string fileName, SaveOptions options)
        {
            Write(fileName, options.SaveFormat, options.Encoding);
        }

        private void Write(string fileName, SaveFormat format, Encoding encoding)
        {
            switch (format)
            {
                case SaveFormat.Docx:
                    WritePackage(fileName, WordprocessingDocumentType.Document);
                    break;
                case SaveFormat.Docm:
                    WritePackage(fileName, WordprocessingDocumentType.MacroEnabledDocument);
                    break;
                case SaveFormat.Dotx:
                    WritePackage(fileName, WordprocessingDocumentType.Template);
                    break;
                case SaveFormat.Dotm:
                    WritePackage(fileName, WordprocessingDocumentType.MacroEnabledTemplate);
                    break;
                case SaveFormat.Html:
                    StringBuilder html = new StringBuilder();
                    html.Append("<html>\n<head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=")
                        .Append(encoding.WebName).Append("\" /></head>\n<body>\n");
                    foreach (string p in paragraphs)
                    {
                        html.Append("<p>").Append(WebUtility.HtmlEncode(p)).Append("</p>\n");
                    }
                    html.Append("</body>\n</html>\n");
                    File.WriteAllText(fileName, html.ToString(), encoding);
                    break;
                default:
                    File.WriteAllText(fileName, string.Join(Environment.NewLine, paragraphs) + Environment.NewLine, encoding);
                    break;
            }
        }

        private void WritePackage(string fileName, WordprocessingDocumentType type)
        {
            using (WordprocessingDocument doc = WordprocessingDocument.Create(fileName, type))
            {
                MainDocumentPart main = doc.AddMainDocumentPart();
                W.Body body = new W.Body();
                foreach (string p in paragraphs)
                {
                    body.AppendChild(new W.Paragraph(new W.Run(new W.Text(p) { Space = SpaceProcessingModeValues.Preserve })));
                }
                main.Document = new W.Document(body);
                main.Document.Save();
            }
        }
    }
}
