/*
 * Runs the pptconv.exe tool as a separate process on a small presentation built for each test. The
 * tests then read its output XML, or the rewritten .pptx, back with the OpenXML SDK. The
 * constructor writes in.pptx before every test. Edited turns an extract into a translation file
 * where every txn is "New " plus its org, so replace tests can see that each text reached its own
 * place. Bodies and Runs read the slides back for the assertions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using Xunit;
using A = DocumentFormat.OpenXml.Drawing;
using P = DocumentFormat.OpenXml.Presentation;

namespace DocConvert.Tests
{
    /// <summary>
    /// Runs pptconv.exe under mono on a presentation built here: slide 1 holds a title placeholder,
    /// a two-run text box, an untranslatable "123" box and a group with a box, notes and a comment;
    /// slide 2 one box; the master a title placeholder.
    /// </summary>
    public class PptConvTests : IDisposable
    {
        private readonly Run r = new Run();

        public PptConvTests()
        {
            Build(r.P("in.pptx"));
        }

        public void Dispose()
        {
            r.Dispose();
        }

        private int Start(params string[] args)
        {
            // The tests compare the returned value with the tool's exit codes 0, 1 and 2.
            return r.Start("017_DocConvert", "pptconv.exe", args);
        }

        [Fact]
        public void ExtractListsTranslatableTextInWalkOrder()
        {
            // Extract walks each slide's notes, comments, shapes and then placeholders. So the
            // title comes after the body and grouped text although it is first on the slide, and
            // "123" is left out.
            Assert.Equal(0, Start("--convert", "extract", "in.pptx", "out.xml"));
            Assert.Equal(new[] { "Slide one notes", "A comment", "Body text", "Grouped text", "Hello title", "Second slide" },
                Orgs("out.xml"));
            // Extract writes txn equal to org, so an unedited file replaces every text with
            // itself.
            Assert.Equal(Orgs("out.xml"), XDocument.Load(r.P("out.xml")).Root.Elements("Text").Select(t => (string)t.Element("txn")));
        }

        [Fact]
        public void ReplaceWritesEditedTextBack()
        {
            Edited("extract");
            Assert.Equal(0, Start("--convert", "replace", "texts.xml", "in.pptx", "new.pptx"));
            // The "123" box was never extracted and keeps its text.
            Assert.Equal(new[] { "New Hello title", "New Body text", "123", "New Grouped text", "New Second slide" }, Bodies("new.pptx"));
            // The 13-character translation is split over the two runs: the first, originally 3 of
            // 9 characters, gets "New " and the second gets the rest.
            Assert.Equal(new[] { "New ", "Body text" }, Runs("new.pptx").Select(x => x.Text.Text));
            using (PresentationDocument doc = PresentationDocument.Open(r.P("new.pptx"), false))
            {
                SlidePart slide = Slides(doc).First();
                Assert.Equal("New Slide one notes", slide.NotesSlidePart.NotesSlide.Descendants<A.Paragraph>().First().InnerText);
                Assert.Equal("New A comment", slide.SlideCommentsPart.CommentList.Descendants<P.Text>().First().Text);
            }
            // a translation shorter than the original is still shared out whole over the runs
            XDocument xml = XDocument.Load(r.P("texts.xml"));
            xml.Root.Elements("Text").Single(t => (string)t.Element("org") == "Body text").Element("txn").Value = "Leib";
            xml.Save(r.P("texts.xml"));
            Assert.Equal(0, Start("--convert", "replace", "texts.xml", "in.pptx", "short.pptx"));
            Assert.Equal("Leib", Bodies("short.pptx")[1]);
        }

        /// <summary>
        /// An absolute size, a negative step and a percentage applied to the 20pt runs: 24 gives
        /// 2400, -5 gives 1500 and 150% gives 3000, in hundredths of a point.
        /// </summary>
        [Theory]
        [InlineData("24", 2400)]
        [InlineData("-5", 1500)]
        [InlineData("150%", 3000)]
        public void ReplaceSetsFontSize(string option, int size)
        {
            Edited("extract");
            // No output path is given, so the tool rewrites in.pptx in place, and that is the file
            // the assertion reads.
            Assert.Equal(0, Start("--convert", "replace", "--fontsize", option, "texts.xml", "in.pptx"));
            Assert.All(Runs("in.pptx"), x => Assert.Equal(size, x.RunProperties.FontSize.Value));
        }

        [Fact]
        public void BothTextJoinsOriginalAndTranslation()
        {
            Edited("extract");
            // --bothtext puts original, separator and translation into one text.
            Assert.Equal(0, Start("--convert", "replace", "--bothtext", " / ", "texts.xml", "in.pptx"));
            Assert.Equal("Body text / New Body text", Bodies("in.pptx")[1]);
        }

        [Fact]
        public void BothBlockAddsColouredTranslationPortion()
        {
            Edited("extract");
            // The option holds a size in points and a # colour. The original runs stay as they
            // were, and a new run carries a newline plus the translation at 14pt in that colour.
            Assert.Equal(0, Start("--convert", "replace", "--bothblock", "14 #FF0000", "texts.xml", "in.pptx"));
            List<A.Run> runs = Runs("in.pptx");
            Assert.Equal(new[] { "Bod", "y text", "\nNew Body text" }, runs.Select(x => x.Text.Text));
            Assert.Equal(1400, runs[2].RunProperties.FontSize.Value);
            Assert.Equal("FF0000", runs[2].RunProperties.GetFirstChild<A.SolidFill>().RgbColorModelHex.Val.Value);
        }

        [Fact]
        public void XExtractListsTranslatableFrames()
        {
            Assert.Equal(0, Start("--convert", "xextract", "in.pptx", "out.xml"));
            // xextract lists whole text frames, placeholders in slide order among them. It leaves
            // out "123", notes and comments.
            Assert.Equal(new[] { "Hello title", "Body text", "Grouped text", "Second slide" }, Orgs("out.xml"));
        }

        // An untranslatable frame ("123") before translatable ones must not shift later entries.
        [Fact]
        public void XReplaceKeepsEntriesInStepPastUntranslatableFrame()
        {
            Edited("xextract");
            Assert.Equal(0, Start("--convert", "xreplace", "texts.xml", "in.pptx"));
            Assert.Equal(new[] { "New Hello title", "New Body text", "123", "New Grouped text", "New Second slide" }, Bodies("in.pptx"));
        }

        [Fact]
        public void DebugExtractMarksEachSection()
        {
            Assert.Equal(0, Start("--convert", "debugextract", "in.pptx", "out.xml"));
            // Joining with '|' keeps empty entries visible as adjacent bars.
            string all = string.Join("|", Orgs("out.xml"));
            Assert.StartsWith("========== 1.slide ==========|---------- 1.header & footer ----------|||"
                + "---------- 1.notes ----------|Slide one notes|---------- 1.comments ----------|A comment|"
                + "---------- 1.shapes ----------|Body text|123|Grouped text|---------- 1.holders ----------|Hello title|"
                + "========== 2.slide ==========|", all);
            // The master follows the slides under its own marker, has no notes section, and lists
            // its title placeholder under holders.
            Assert.EndsWith("|~~~~~~~~~~~~~~~~ MASTER ~~~~~~~~~~~~~~~~~~|========== 1.slide ==========|"
                + "---------- 1.header & footer ----------|||---------- 1.comments ----------|---------- 1.shapes ----------|"
                + "---------- 1.holders ----------|Master title", all);
        }

        [Fact]
        public void ConvertsPptNamedPackageToPptx()
        {
            // Only the name differs, since the file is still an OpenXML package. Without
            // --convert, the tool writes it out to the .pptx path.
            File.Copy(r.P("in.pptx"), r.P("in.ppt"));
            Assert.Equal(0, Start("in.ppt", "out.pptx"));
            Assert.Equal(Bodies("in.pptx"), Bodies("out.pptx"));
        }

        [Theory]
        [InlineData(2, "File not found:", "--convert", "replace", "texts.xml", "missing.pptx")]
        [InlineData(1, "Format option is not valid.", "in.pptx", "out.doc")]
        [InlineData(1, "FONTSIZE option is not valid.", "--fontsize", "0", "in.pptx", "out.pptx")]
        [InlineData(1, "COLOR option is not valid.", "--bothblock", "#FF00", "in.pptx", "out.pptx")]
        public void ErrorsExitWithCodeAndMessage(int code, string message, params string[] args)
        {
            // texts.xml exists but holds no entries, so only the problem named in each case makes
            // the run fail.
            File.WriteAllText(r.P("texts.xml"), "<ArrayOfText />");
            Assert.Equal(code, Start(args));
            Assert.Contains(message, r.Stderr);
        }

        /// <summary>
        /// Runs the given extract command into texts.xml and rewrites every txn as "New " + org.
        /// </summary>
        private void Edited(string extract)
        {
            Assert.Equal(0, Start("--convert", extract, "in.pptx", "texts.xml"));
            XDocument xml = XDocument.Load(r.P("texts.xml"));
            foreach (XElement t in xml.Root.Elements("Text"))
            {
                t.Element("txn").Value = "New " + (string)t.Element("org");
            }
            xml.Save(r.P("texts.xml"));
        }

        private List<string> Orgs(string xml)
        {
            // A Text without org counts as an empty string, which keeps blank entries in their
            // places.
            return XDocument.Load(r.P(xml)).Root.Elements("Text").Select(t => (string)t.Element("org") ?? "").ToList();
        }

        private static IEnumerable<SlidePart> Slides(PresentationDocument doc)
        {
            PresentationPart pp = doc.PresentationPart;
            // Slides come in presentation order, found through each SlideId's relationship.
            return pp.Presentation.SlideIdList.Elements<P.SlideId>().Select(id => (SlidePart)pp.GetPartById(id.RelationshipId));
        }

        /// <summary>
        /// The text of every text body on the slides, in document order.
        /// </summary>
        private List<string> Bodies(string path)
        {
            using (PresentationDocument doc = PresentationDocument.Open(r.P(path), false))
            {
                // InnerText joins all runs of a body, so split runs compare as one string.
                return Slides(doc).SelectMany(s => s.Slide.Descendants<P.TextBody>()).Select(b => b.InnerText).ToList();
            }
        }

        /// <summary>
        /// The runs of the text box "Body text" (second text body on slide 1).
        /// </summary>
        private List<A.Run> Runs(string path)
        {
            using (PresentationDocument doc = PresentationDocument.Open(r.P(path), false))
            {
                // Cloned so the returned runs are detached from the document, which closes on
                // return.
                return Slides(doc).First().Slide.Descendants<P.TextBody>().ElementAt(1).Descendants<A.Run>()
                    .Select(r => (A.Run)r.CloneNode(true)).ToList();
            }
        }

        /// <summary>
        /// Builds the master and its layout first, with the layout linked back to the master. Next
        /// come the presentation's master list, then the slides, each linked to the layout.
        /// </summary>
        private static void Build(string path)
        {
            using (PresentationDocument doc = PresentationDocument.Create(path, PresentationDocumentType.Presentation))
            {
                PresentationPart pp = doc.AddPresentationPart();
                SlideMasterPart master = pp.AddNewPart<SlideMasterPart>("rIdM");
                master.SlideMaster = new P.SlideMaster(Tree(Shape(2, P.PlaceholderValues.Title, "Master title")));
                SlideLayoutPart layout = master.AddNewPart<SlideLayoutPart>();
                layout.SlideLayout = new P.SlideLayout(Tree());
                layout.AddPart(master);
                pp.Presentation = new P.Presentation(
                    new P.SlideMasterIdList(new P.SlideMasterId() { Id = 2147483648U, RelationshipId = "rIdM" }), new P.SlideIdList());

                // The body is built from two runs so replace tests can see how a translation is
                // split over them; "123" is the box the tool leaves untranslated.
                SlidePart one = AddSlide(pp, layout, 256, Shape(2, P.PlaceholderValues.Title, "Hello title"),
                    Shape(3, null, "Bod", "y text"), Shape(4, null, "123"),
                    new P.GroupShape(new P.NonVisualGroupShapeProperties(new P.NonVisualDrawingProperties() { Id = 5U, Name = "Group" },
                        new P.NonVisualGroupShapeDrawingProperties(), new P.ApplicationNonVisualDrawingProperties()),
                        new P.GroupShapeProperties(), Shape(6, null, "Grouped text")));
                // Notes and a comment exist on slide one only, which is what the section checks in
                // debugextract expect.
                one.AddNewPart<NotesSlidePart>().NotesSlide = new P.NotesSlide(Tree(Shape(2, P.PlaceholderValues.Body, "Slide one notes")));
                one.AddNewPart<SlideCommentsPart>().CommentList = new P.CommentList(
                    new P.Comment(new P.Position() { X = 0, Y = 0 }, new P.Text("A comment")) { AuthorId = 0U, Index = 1U });
                AddSlide(pp, layout, 257, Shape(2, null, "Second slide"));
            }
        }

        /// <summary>
        /// Adds the slide part, links it to the layout and appends its ID, so slide order is the
        /// order of these calls.
        /// </summary>
        private static SlidePart AddSlide(PresentationPart pp, SlideLayoutPart layout, uint id, params OpenXmlElement[] shapes)
        {
            SlidePart slide = pp.AddNewPart<SlidePart>();
            slide.Slide = new P.Slide(Tree(shapes));
            slide.AddPart(layout);
            pp.Presentation.SlideIdList.AppendChild(new P.SlideId() { Id = id, RelationshipId = pp.GetIdOfPart(slide) });
            return slide;
        }

        private static P.CommonSlideData Tree(params OpenXmlElement[] shapes)
        {
            // Every shape tree starts with its own group properties, with the shapes appended
            // after them.
            P.ShapeTree tree = new P.ShapeTree(new P.NonVisualGroupShapeProperties(new P.NonVisualDrawingProperties() { Id = 1U, Name = "" },
                new P.NonVisualGroupShapeDrawingProperties(), new P.ApplicationNonVisualDrawingProperties()), new P.GroupShapeProperties());
            tree.Append(shapes);
            return new P.CommonSlideData(tree);
        }

        /// <summary>
        /// A shape with one paragraph of 20pt runs; a placeholder of the given type unless null.
        /// </summary>
        private static P.Shape Shape(uint id, P.PlaceholderValues? type, params string[] runs)
        {
            P.ApplicationNonVisualDrawingProperties nv = new P.ApplicationNonVisualDrawingProperties();
            if (type != null)
            {
                nv.AppendChild(new P.PlaceholderShape() { Type = type.Value });
            }
            // FontSize 2000 is 20pt, the size the font size tests start from.
            return new P.Shape(new P.NonVisualShapeProperties(new P.NonVisualDrawingProperties() { Id = id, Name = "Shape " + id },
                new P.NonVisualShapeDrawingProperties(), nv), new P.ShapeProperties(),
                new P.TextBody(new A.BodyProperties(), new A.ListStyle(),
                    new A.Paragraph(runs.Select(t => new A.Run(new A.RunProperties() { FontSize = 2000 }, new A.Text(t))))));
        }
    }
}
