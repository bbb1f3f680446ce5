// A stand-in for Aspose.Slides, written for this project: shapes, group shapes and placeholders of a
// slide, as pptconv calls them. Each wraps an element of the slide's shape tree in an OOXML package
// (DocumentFormat.OpenXml). A placeholder shape's text is reached through Placeholders (a TextHolder,
// which is an ITextBox), so its Shape has no TextFrame; other shapes with a text body have one.
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using P = DocumentFormat.OpenXml.Presentation;

namespace Aspose.Slides
{
    public class Shape
    {
        private readonly OpenXmlElement element;
        private readonly bool placeholder;
        private readonly TextFrame textFrame;

        internal Shape(OpenXmlElement element)
        {
            this.element = element;
            placeholder = PackageFile.GetPlaceholder(element) != null;
            P.Shape sp = element as P.Shape;
            if (!placeholder && sp != null && sp.TextBody != null)
            {
                textFrame = new TextFrame(sp.TextBody);
            }
        }

        public TextFrame TextFrame { get { return textFrame; } }

        /// <summary>
        /// True for a placeholder shape: its text follows the master's text holder.
        /// </summary>
        public bool IsMasterTextHolder { get { return placeholder; } }

        /// <summary>
        /// The shape's description (descr of its non-visual drawing properties).
        /// </summary>
        public string AlternativeText
        {
            get
            {
                OpenXmlElement nv = element.FirstChild;
                P.NonVisualDrawingProperties props = nv == null ? null : nv.GetFirstChild<P.NonVisualDrawingProperties>();
                return props == null || props.Description == null ? "" : props.Description.Value;
            }
        }
    }

    public class GroupShape : Shape
    {
        private readonly ShapeCollection shapes;

        internal GroupShape(P.GroupShape element, List<Placeholder> holders) : base(element)
        {
            shapes = new ShapeCollection(element.ChildElements, holders);
        }

        public ShapeCollection Shapes { get { return shapes; } }
    }

    /// <summary>
    /// The shapes of a shape tree or group in document order. Placeholder shapes met on the way are
    /// added to the slide's placeholder list.
    /// </summary>
    public class ShapeCollection
    {
        private readonly List<Shape> shapes = new List<Shape>();

        internal ShapeCollection(IEnumerable<OpenXmlElement> elements, List<Placeholder> holders)
        {
            foreach (OpenXmlElement e in elements)
            {
                if (e is P.GroupShape)
                {
                    shapes.Add(new GroupShape((P.GroupShape)e, holders));
                }
                else if (e is P.Shape || e is P.Picture || e is P.GraphicFrame || e is P.ConnectionShape)
                {
                    shapes.Add(new Shape(e));
                    P.PlaceholderShape ph = PackageFile.GetPlaceholder(e);
                    if (ph != null)
                    {
                        P.Shape sp = e as P.Shape;
                        holders.Add(sp != null && sp.TextBody != null ? new TextHolder(ph, sp.TextBody) : new Placeholder(ph));
                    }
                }
            }
        }

        public int Count { get { return shapes.Count; } }

        public Shape this[int index] { get { return shapes[index]; } }
    }

    public interface ITextBox
    {
        ParagraphCollection Paragraphs { get; }
    }

    public class Placeholder
    {
        private readonly P.PlaceholderShape ph;

        internal Placeholder(P.PlaceholderShape ph)
        {
            this.ph = ph;
        }

        internal P.PlaceholderValues Type
        {
            get { return ph.Type == null ? P.PlaceholderValues.Object : ph.Type.Value; }
        }
    }

    /// <summary>
    /// A placeholder that holds text.
    /// </summary>
    public class TextHolder : Placeholder, ITextBox
    {
        private readonly TextFrame frame;

        internal TextHolder(P.PlaceholderShape ph, P.TextBody body) : base(ph)
        {
            frame = new TextFrame(body);
        }

        public ParagraphCollection Paragraphs { get { return frame.Paragraphs; } }

        internal string Text { get { return frame.Text; } }
    }

    /// <summary>
    /// The slide's placeholders in document order; an index past the end gives null.
    /// </summary>
    public class PlaceholderCollection
    {
        private readonly List<Placeholder> holders;

        internal PlaceholderCollection(List<Placeholder> holders)
        {
            this.holders = holders;
        }

        public int Count { get { return holders.Count; } }

        public Placeholder this[int index] { get { return index < holders.Count ? holders[index] : null; } }
    }
}
