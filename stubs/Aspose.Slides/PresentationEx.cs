// A stand-in for Aspose.Slides, written for this project: PresentationEx and its text frames
// (TextFrameEx), and SlideUtil.GetAllTextFrames, as pptconv's xextract/xreplace call them. They
// read and write the text bodies of an OOXML presentation package through DocumentFormat.OpenXml.
using System.Collections.Generic;
using System.Linq;
using Aspose.Slides.Export;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using P = DocumentFormat.OpenXml.Presentation;

namespace Aspose.Slides.Pptx
{
    public class PresentationEx
    {
        private readonly PackageFile file;

        public PresentationEx(string path)
        {
            file = new PackageFile(path);
        }

        internal PackageFile File { get { return file; } }

        public void Save(string path, SaveFormat format)
        {
            file.Save(path, format);
        }
    }

    /// <summary>
    /// The text body of a shape; Text is its paragraphs joined by "\n", and setting it writes one
    /// paragraph per line.
    /// </summary>
    public class TextFrameEx
    {
        private readonly OpenXmlElement body;

        internal TextFrameEx(OpenXmlElement body)
        {
            this.body = body;
        }

        public string Text
        {
            get { return PackageFile.GetText(body); }
            set { PackageFile.SetText(body, value); }
        }
    }
}

namespace Aspose.Slides.Util
{
    using Aspose.Slides.Pptx;

    public static class SlideUtil
    {
        /// <summary>
        /// The text frames of every shape (placeholders and group members included) of each slide
        /// in order, then, when withMasters is set, of each slide master.
        /// </summary>
        public static TextFrameEx[] GetAllTextFrames(PresentationEx presentation, bool withMasters)
        {
            IEnumerable<OpenXmlPart> parts = presentation.File.SlideParts.Cast<OpenXmlPart>();
            if (withMasters)
            {
                parts = parts.Concat(presentation.File.MasterParts);
            }
            List<TextFrameEx> frames = new List<TextFrameEx>();
            foreach (OpenXmlPart part in parts)
            {
                P.ShapeTree tree = PackageFile.ShapeTree(part);
                if (tree != null)
                {
                    frames.AddRange(tree.Descendants<P.TextBody>().Select(b => new TextFrameEx(b)));
                }
            }
            return frames.ToArray();
        }
    }
}
