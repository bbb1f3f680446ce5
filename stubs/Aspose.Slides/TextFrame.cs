// A stand-in for Aspose.Slides, written for this project: text frames, paragraphs and portions, as
// pptconv calls them. They wrap a shape's text body (p:txBody), its paragraphs (a:p) and runs (a:r)
// in an OOXML package through DocumentFormat.OpenXml, so what they read and write is the package's
// own text, size (a:rPr sz, in hundredths of a point) and colour (a:solidFill/a:srgbClr).
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DocumentFormat.OpenXml;
using A = DocumentFormat.OpenXml.Drawing;

namespace Aspose.Slides
{
    public class TextFrame
    {
        private readonly OpenXmlElement body;
        private readonly ParagraphCollection paragraphs;

        internal TextFrame(OpenXmlElement body)
        {
            this.body = body;
            paragraphs = new ParagraphCollection(body.Elements<A.Paragraph>().Select(p => new Paragraph(p)));
        }

        public ParagraphCollection Paragraphs { get { return paragraphs; } }

        /// <summary>
        /// The paragraphs' text, one "\n" between paragraphs.
        /// </summary>
        public string Text { get { return PackageFile.GetText(body); } }
    }

    public class ParagraphCollection : IEnumerable
    {
        private readonly List<Paragraph> paragraphs;

        internal ParagraphCollection(IEnumerable<Paragraph> paragraphs)
        {
            this.paragraphs = paragraphs.ToList();
        }

        public int Count { get { return paragraphs.Count; } }

        public IEnumerator GetEnumerator()
        {
            return paragraphs.GetEnumerator();
        }
    }

    public class Paragraph
    {
        private readonly A.Paragraph paragraph;
        private readonly PortionCollection portions;

        internal Paragraph(A.Paragraph paragraph)
        {
            this.paragraph = paragraph;
            portions = new PortionCollection(paragraph);
        }

        /// <summary>
        /// The text of the paragraph's runs, so always the sum of its portions' text.
        /// </summary>
        public string Text { get { return PackageFile.GetText(paragraph); } }

        public PortionCollection Portions { get { return portions; } }
    }

    public class PortionCollection : IEnumerable
    {
        private readonly A.Paragraph paragraph;
        private readonly List<Portion> portions;

        internal PortionCollection(A.Paragraph paragraph)
        {
            this.paragraph = paragraph;
            portions = paragraph.Elements<A.Run>().Select(r => new Portion(r)).ToList();
        }

        /// <summary>
        /// Appends the portion's run at the end of the paragraph.
        /// </summary>
        public void Add(Portion portion)
        {
            PackageFile.AddRun(paragraph, portion.Run);
            portions.Add(portion);
        }

        public IEnumerator GetEnumerator()
        {
            return portions.GetEnumerator();
        }
    }

    /// <summary>
    /// A run of text with one formatting.
    /// </summary>
    public class Portion
    {
        /// <summary>
        /// The height a run without its own size is shown at (the package default of 18 points).
        /// </summary>
        private const short DefaultHeight = 18;

        private readonly A.Run run;

        public Portion() : this(new A.Run(new A.RunProperties(), new A.Text()))
        {
        }

        internal Portion(A.Run run)
        {
            this.run = run;
        }

        internal A.Run Run { get { return run; } }

        public string Text
        {
            get { return run.Text == null ? "" : run.Text.Text; }
            set
            {
                if (run.Text == null)
                {
                    run.AppendChild(new A.Text());
                }
                run.Text.Text = value;
            }
        }

        /// <summary>
        /// The size in whole points.
        /// </summary>
        public short FontHeight
        {
            get
            {
                A.RunProperties props = run.RunProperties;
                return props == null || props.FontSize == null ? DefaultHeight : (short)(props.FontSize.Value / 100);
            }
            set { Properties().FontSize = value * 100; }
        }

        /// <summary>
        /// The solid fill colour; Color.Empty when the run has none, and setting Color.Empty removes
        /// it.
        /// </summary>
        public Color FontColor
        {
            get
            {
                A.RunProperties props = run.RunProperties;
                A.SolidFill fill = props == null ? null : props.GetFirstChild<A.SolidFill>();
                A.RgbColorModelHex rgb = fill == null ? null : fill.RgbColorModelHex;
                if (rgb == null || rgb.Val == null)
                {
                    return Color.Empty;
                }
                int v = int.Parse(rgb.Val.Value, System.Globalization.NumberStyles.HexNumber);
                return Color.FromArgb((v >> 16) & 0xFF, (v >> 8) & 0xFF, v & 0xFF);
            }
            set
            {
                A.RunProperties props = Properties();
                foreach (OpenXmlElement e in props.ChildElements.Where(e => e is A.NoFill || e is A.SolidFill
                    || e is A.GradientFill || e is A.BlipFill || e is A.PatternFill || e is A.GroupFill).ToList())
                {
                    e.Remove();
                }
                if (value.IsEmpty)
                {
                    return;
                }
                A.SolidFill fill = new A.SolidFill(new A.RgbColorModelHex() { Val = string.Format("{0:X2}{1:X2}{2:X2}", value.R, value.G, value.B) });
                A.Outline line = props.GetFirstChild<A.Outline>();
                if (line != null)
                {
                    line.InsertAfterSelf(fill);
                }
                else
                {
                    props.PrependChild(fill);
                }
            }
        }

        private A.RunProperties Properties()
        {
            if (run.RunProperties == null)
            {
                run.PrependChild(new A.RunProperties());
            }
            return run.RunProperties;
        }
    }
}
