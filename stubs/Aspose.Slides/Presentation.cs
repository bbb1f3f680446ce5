// A stand-in for Aspose.Slides, written for this project: License, Presentation and its slides,
// masters, notes, comments and header/footer, as pptconv calls them. A slide wraps a slide (or
// slide master) part of an OOXML package read through DocumentFormat.OpenXml; text read and written
// here is the package's own. License.SetLicense grants nothing.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Aspose.Slides.Export;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using P = DocumentFormat.OpenXml.Presentation;

namespace Aspose.Slides
{
    /// <summary>
    /// Takes a licence stream and grants nothing: the stand-in works the same with or without it.
    /// </summary>
    public class License
    {
        public void SetLicense(Stream stream)
        {
        }
    }

    public class Presentation
    {
        private readonly PackageFile file;
        private readonly SlideCollection slides;
        private readonly SlideCollection masters;

        public Presentation(string path)
        {
            file = new PackageFile(path);
            slides = new SlideCollection(file.SlideParts.Select((p, i) => new Slide(p, i + 1)));
            masters = new SlideCollection(file.MasterParts.Select((p, i) => new Slide(p, i + 1)));
        }

        public SlideCollection Slides { get { return slides; } }

        public SlideCollection Masters { get { return masters; } }

        public void Save(string path, SaveFormat format)
        {
            file.Save(path, format);
        }
    }

    public class SlideCollection
    {
        private readonly List<Slide> slides;

        internal SlideCollection(IEnumerable<Slide> slides)
        {
            this.slides = slides.ToList();
        }

        public int Count { get { return slides.Count; } }

        public Slide this[int index] { get { return slides[index]; } }
    }

    /// <summary>
    /// A slide or a slide master. Shapes holds every shape of the shape tree (groups keep their
    /// children); Placeholders holds the placeholder shapes, which carry their text there.
    /// </summary>
    public class Slide
    {
        private readonly OpenXmlPart part;
        private readonly int position;
        private readonly ShapeCollection shapes;
        private readonly PlaceholderCollection placeholders;
        private readonly Notes notes;
        private readonly CommentCollection comments;

        internal Slide(OpenXmlPart part, int position)
        {
            this.part = part;
            this.position = position;
            List<Placeholder> holders = new List<Placeholder>();
            P.ShapeTree tree = PackageFile.ShapeTree(part);
            shapes = new ShapeCollection(tree == null ? Enumerable.Empty<OpenXmlElement>() : tree.ChildElements, holders);
            placeholders = new PlaceholderCollection(holders);
            SlidePart slidePart = part as SlidePart;
            if (slidePart != null && slidePart.NotesSlidePart != null)
            {
                notes = new Notes(slidePart.NotesSlidePart);
            }
            comments = new CommentCollection(slidePart == null ? null : slidePart.SlideCommentsPart);
        }

        public int SlidePosition { get { return position; } }

        public ShapeCollection Shapes { get { return shapes; } }

        public PlaceholderCollection Placeholders { get { return placeholders; } }

        public Notes Notes { get { return notes; } }

        public CommentCollection SlideComments { get { return comments; } }

        public HeaderFooter HeaderFooter
        {
            get { return new HeaderFooter(HolderText(P.PlaceholderValues.Header), HolderText(P.PlaceholderValues.Footer)); }
        }

        private string HolderText(P.PlaceholderValues type)
        {
            for (int i = 0; i < placeholders.Count; i++)
            {
                TextHolder holder = placeholders[i] as TextHolder;
                if (holder != null && holder.Type == type)
                {
                    return holder.Text;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// The text of the notes page's body placeholder, one "\n" between paragraphs.
    /// </summary>
    public class Notes
    {
        private readonly P.TextBody body;

        internal Notes(NotesSlidePart part)
        {
            P.ShapeTree tree = PackageFile.ShapeTree(part);
            if (tree != null)
            {
                foreach (P.Shape shape in tree.Elements<P.Shape>())
                {
                    P.PlaceholderShape ph = PackageFile.GetPlaceholder(shape);
                    if (ph != null && ph.Type != null && ph.Type.Value == P.PlaceholderValues.Body && shape.TextBody != null)
                    {
                        body = shape.TextBody;
                        break;
                    }
                }
            }
        }

        public string Text
        {
            get { return body == null ? "" : PackageFile.GetText(body); }
            set
            {
                if (body != null)
                {
                    PackageFile.SetText(body, value);
                }
            }
        }
    }

    public class HeaderFooter
    {
        private readonly string header;
        private readonly string footer;

        internal HeaderFooter(string header, string footer)
        {
            this.header = header;
            this.footer = footer;
        }

        public string HeaderText { get { return header; } }

        public string FooterText { get { return footer; } }
    }

    /// <summary>
    /// A comment of the slide's comments part (p:cm), its text in p:text.
    /// </summary>
    public class Comment
    {
        private readonly P.Comment comment;

        internal Comment(P.Comment comment)
        {
            this.comment = comment;
        }

        public string Text
        {
            get
            {
                P.Text text = comment.GetFirstChild<P.Text>();
                return text == null ? "" : text.Text;
            }
            set
            {
                P.Text text = comment.GetFirstChild<P.Text>();
                if (text == null)
                {
                    text = comment.AppendChild(new P.Text());
                }
                text.Text = value;
            }
        }
    }

    public class CommentCollection : IEnumerable
    {
        private readonly List<Comment> comments = new List<Comment>();

        internal CommentCollection(SlideCommentsPart part)
        {
            if (part != null && part.CommentList != null)
            {
                comments.AddRange(part.CommentList.Elements<P.Comment>().Select(c => new Comment(c)));
            }
        }

        public int Count { get { return comments.Count; } }

        public Comment this[int index] { get { return comments[index]; } }

        public IEnumerator GetEnumerator()
        {
            return comments.GetEnumerator();
        }
    }
}
