// A stand-in for Aspose.Slides, written for this project: the presentation file underneath
// Presentation and PresentationEx. It opens an OOXML presentation package (pptx and its kin; a file
// named .ppt or .pps is read as the same kind of package, as no served package reads the binary
// format) in memory through DocumentFormat.OpenXml and saves it as a package of the asked type.
// Formats that need a renderer (html, odp, pdf, tiff, xps) are written as the slides' text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Aspose.Slides.Export;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using A = DocumentFormat.OpenXml.Drawing;
using P = DocumentFormat.OpenXml.Presentation;

namespace Aspose.Slides
{
    internal class PackageFile
    {
        private readonly MemoryStream stream = new MemoryStream();
        private readonly PresentationDocument document;

        public PackageFile(string path)
        {
            byte[] bytes = File.ReadAllBytes(path);
            stream.Write(bytes, 0, bytes.Length);
            document = PresentationDocument.Open(stream, true);
        }

        public IEnumerable<SlidePart> SlideParts
        {
            get
            {
                PresentationPart part = document.PresentationPart;
                P.SlideIdList list = part.Presentation.SlideIdList;
                return list == null ? Enumerable.Empty<SlidePart>()
                    : list.Elements<P.SlideId>().Select(id => (SlidePart)part.GetPartById(id.RelationshipId));
            }
        }

        public IEnumerable<SlideMasterPart> MasterParts
        {
            get
            {
                PresentationPart part = document.PresentationPart;
                P.SlideMasterIdList list = part.Presentation.SlideMasterIdList;
                return list == null ? Enumerable.Empty<SlideMasterPart>()
                    : list.Elements<P.SlideMasterId>().Select(id => (SlideMasterPart)part.GetPartById(id.RelationshipId));
            }
        }

        public void Save(string path, SaveFormat format)
        {
            PresentationDocumentType type;
            switch (format)
            {
                case SaveFormat.Ppt:
                case SaveFormat.Pptx: type = PresentationDocumentType.Presentation; break;
                case SaveFormat.Pptm: type = PresentationDocumentType.MacroEnabledPresentation; break;
                case SaveFormat.Potx: type = PresentationDocumentType.Template; break;
                case SaveFormat.Potm: type = PresentationDocumentType.MacroEnabledTemplate; break;
                case SaveFormat.Ppsx: type = PresentationDocumentType.Slideshow; break;
                case SaveFormat.Ppsm: type = PresentationDocumentType.MacroEnabledSlideshow; break;
                case SaveFormat.Unknown: throw new ArgumentException("Unknown save format.");
                default:
                    File.WriteAllText(path, SlidesText(), Encoding.UTF8);
                    return;
            }
            if (document.DocumentType != type)
            {
                document.ChangeDocumentType(type);
            }
            document.Dispose();
            File.WriteAllBytes(path, stream.ToArray());
        }

        /// <summary>
        /// Every text body of every slide in document order, a blank line between slides.
        /// </summary>
        private string SlidesText()
        {
            StringBuilder sb = new StringBuilder();
            foreach (SlidePart slide in SlideParts)
            {
                foreach (P.TextBody body in ShapeTree(slide).Descendants<P.TextBody>())
                {
                    sb.AppendLine(GetText(body));
                }
                sb.AppendLine();
            }
            return sb.ToString();
        }

        public static P.ShapeTree ShapeTree(OpenXmlPart part)
        {
            P.CommonSlideData data = part.RootElement == null ? null : part.RootElement.GetFirstChild<P.CommonSlideData>();
            return data == null ? null : data.ShapeTree;
        }

        public static P.PlaceholderShape GetPlaceholder(OpenXmlElement shape)
        {
            OpenXmlElement nv = shape.FirstChild;
            P.ApplicationNonVisualDrawingProperties props =
                nv == null ? null : nv.GetFirstChild<P.ApplicationNonVisualDrawingProperties>();
            return props == null ? null : props.GetFirstChild<P.PlaceholderShape>();
        }

        /// <summary>
        /// The text of a paragraph: its runs only, so it always equals the sum of its portions.
        /// </summary>
        public static string GetText(A.Paragraph paragraph)
        {
            return string.Concat(paragraph.Elements<A.Run>().Select(r => r.Text == null ? "" : r.Text.Text));
        }

        /// <summary>
        /// The paragraphs of a text body joined by "\n".
        /// </summary>
        public static string GetText(OpenXmlElement body)
        {
            return string.Join("\n", body.Elements<A.Paragraph>().Select(p => GetText(p)));
        }

        /// <summary>
        /// Writes one paragraph per "\n"-separated line. Each kept paragraph keeps its first run (and
        /// so its formatting) holding the whole line; extra lines copy the last paragraph, and
        /// paragraphs past the last line are removed.
        /// </summary>
        public static void SetText(OpenXmlElement body, string value)
        {
            List<A.Paragraph> paras = body.Elements<A.Paragraph>().ToList();
            string[] lines = (value ?? "").Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                A.Paragraph p;
                if (i < paras.Count)
                {
                    p = paras[i];
                }
                else
                {
                    p = paras.Count > 0 ? (A.Paragraph)paras[paras.Count - 1].CloneNode(true) : new A.Paragraph();
                    body.AppendChild(p);
                }
                SetText(p, lines[i]);
            }
            for (int i = lines.Length; i < paras.Count; i++)
            {
                paras[i].Remove();
            }
        }

        private static void SetText(A.Paragraph paragraph, string text)
        {
            A.Run first = paragraph.GetFirstChild<A.Run>();
            foreach (OpenXmlElement e in paragraph.ChildElements.Where(e => e is A.Run || e is A.Break || e is A.Field).ToList())
            {
                if (e != first)
                {
                    e.Remove();
                }
            }
            if (first == null)
            {
                first = new A.Run(new A.Text());
                AddRun(paragraph, first);
            }
            if (first.Text == null)
            {
                first.AppendChild(new A.Text());
            }
            first.Text.Text = text;
        }

        /// <summary>
        /// Appends a run before the paragraph's end properties, where the schema wants it.
        /// </summary>
        public static void AddRun(A.Paragraph paragraph, A.Run run)
        {
            A.EndParagraphRunProperties end = paragraph.GetFirstChild<A.EndParagraphRunProperties>();
            if (end != null)
            {
                end.InsertBeforeSelf(run);
            }
            else
            {
                paragraph.AppendChild(run);
            }
        }
    }
}
