/*
 * Command-line presentation tool that either converts a slide file to another Aspose.Slides save
 * format or moves its text out to an XML list and back in. Run parses the options into fields,
 * loads a license if one is found, and picks one path by the convert value. Extraction walks a
 * presentation in a fixed order and appends each translatable text to the texts list, which
 * XmlSerializer writes as Text entries holding org and txn. Replacement reads that list back and
 * walks the target presentation in the same order, taking entries in turn, so the nth entry
 * returns to the nth text found. For .ppt files the paras list records paragraphs already visited,
 * and both walks share it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Aspose.Slides;
using Aspose.Slides.Export;
using Aspose.Slides.Pptx;
using Aspose.Slides.Util;
using System.Drawing;
using NDesk.Options;

namespace DocConvert
{
    /// <summary>
    /// Converter supplies ipath, opath, tpath, format, errFile, ParseCmdLine, GetLicense,
    /// IsTranslatable and OutputError, which this class uses but does not declare; the fields below
    /// hold the options that only text replacement needs.
    /// </summary>
    class Program : Converter
    {
        /// <summary>
        /// How the --fontsize value is applied to each rewritten portion: ABSOLUTE sets the height,
        /// RELATIVE adds a signed offset, RATE scales by a percentage.
        /// </summary>
        protected enum FontSizeOption
        {
            ABSOLUTE, RELATIVE, RATE
        }

        /// <summary>
        /// What replacement writes: NONE puts only the translation, TEXT writes original, separator
        /// and translation, BLOCK adds the translation beside the original.
        /// </summary>
        protected enum BothType
        {
            NONE, TEXT, BLOCK
        }

        /// <summary>
        /// Value of --convert; null or empty selects plain format conversion in Run.
        /// </summary>
        protected string convert = null;
        /// <summary>
        /// Parsed --fontsize number; zero means the option was not given, since SetFontSize rejects
        /// results below 1 before any sign is applied. It is negative only for a RELATIVE decrease.
        /// </summary>
        protected short fontsize = 0;
        protected FontSizeOption fontopt = FontSizeOption.ABSOLUTE;
        /// <summary>
        /// Separator placed between original and translation in TEXT mode.
        /// </summary>
        protected string bothText = null;
        protected BothType bothType = BothType.NONE;
        /// <summary>
        /// Font height for the appended BLOCK portion; zero leaves the portion's default height.
        /// </summary>
        protected short bothFont = 0;
        /// <summary>
        /// Color for the appended BLOCK portion; stays Color.Empty when --bothblock has no #RRGGBB
        /// token.
        /// </summary>
        protected Color bothColor = Color.Empty;

        public static void Main(string[] args)
        {
            // Run never returns normally: it ends the process with an exit code.
            new Program().Run(args);
        }

        /// <summary>
        /// Prints usage and exits with USAGE_ERROR at once, so no options after -h are parsed.
        /// </summary>
        protected override void ShowHelp()
        {
            Console.WriteLine("Usage: pptconv [OPTIONS] INFILE OUTFILE");
            Console.WriteLine();
            Console.WriteLine(" --format FORMAT");
            Console.WriteLine("     Convert the INFILE to the specified FORMAT.");
            // Acceptable formats http://www.aspose.com/products/slides/supported-document-formats.aspx
            Console.WriteLine("     FORMAT: html, odp, pdf, potm, potx, pps, ppsm, ");
            Console.WriteLine("             ppt, pptm, ppsx, pptx, tiff, xps");
            Console.WriteLine();
            Console.WriteLine(" --convert OPTION");
            Console.WriteLine("     OPTION: ");
            Console.WriteLine("       extract - Extract txt from ppt to xml.");
            Console.WriteLine("       replace - Replace text from xml to ppt.");
            Console.WriteLine();
            Console.WriteLine(" --fontsize (+|-)SIZE(%)");
            Console.WriteLine();
            Console.WriteLine(" --bothtext TEXT");
            Console.WriteLine();
            Console.WriteLine(" --bothblock FONT(##pt) COLOR(#FFFFFF)");
            Console.WriteLine();
            Console.WriteLine(" --errfile FILE");
            Console.WriteLine("     Output error messages to this file.");
            Console.WriteLine();
            Environment.Exit((int)ExitValue.USAGE_ERROR);
        }

        protected override OptionSet CreateOptionSet()
        {
            // Each key ending in = takes a required value, and the handlers run during parsing, so
            // a bad --fontsize or --bothblock raises UsageException from inside ParseCmdLine.
            // format and errFile are inherited fields. When both --bothtext and --bothblock are
            // given, the last one sets bothType.
            OptionSet options = new OptionSet() {
                { "h|?|help",           v => ShowHelp() },
                { "format=",            v => format = v.Trim() },
                { "convert=",           v => convert = v.Trim() },
                { "fontsize=",          v => SetFontSize(v.Trim()) },
                { "bothtext=",          v => SetBothText(v) },
                { "bothblock=",         v => SetBothBlock(v.Trim()) },
                { "errfile=",           v => errFile = v.Trim() }
            };
            return options;
        }

        /// <summary>
        /// The value is kept untrimmed, unlike the other options, so spaces around the separator
        /// stay in the output.
        /// </summary>
        protected void SetBothText(string v)
        {
            bothType = BothType.TEXT;
            bothText = v;
        }

        protected void SetBothBlock(string v)
        {
            bothType = BothType.BLOCK;
            // Tokens are separated by single spaces; a token starting with # is read as a color,
            // any other as a size, and a later token of the same kind overwrites an earlier one.
            string[] sp = v.Split(new char[] { ' ' });
            foreach (string s in sp)
            {
                if (s[0] == '#')
                {
                    // color
                    string s2 = s.Substring(1);
                    // The color must be exactly six hex digits after the #; for example #FF8000
                    // gives r=255, g=128, b=0.
                    if (s2.Length != 6)
                    {
                        throw new UsageException("Invalid arguments. COLOR option is not valid.");
                    }
                    foreach (char c in s2)
                    {
                        if ((c < '0' || c > '9') && (c < 'a' || c > 'f') && (c < 'A' || c > 'F'))
                        {
                            throw new UsageException("Invalid arguments. COLOR option is not valid.");
                        }
                    }
                    int r = System.Convert.ToInt32(s2.Substring(0, 2), 16);
                    int g = System.Convert.ToInt32(s2.Substring(2, 2), 16);
                    int b = System.Convert.ToInt32(s2.Substring(4, 2), 16);
                    bothColor = Color.FromArgb(r, g, b);
                }
                else
                {
                    // size
                    try
                    {
                        // The size is parsed as a double and truncated to short, e.g. 10.9 gives
                        // 10; anything under 1 is raised to 1 rather than rejected.
                        bothFont = (short) System.Convert.ToDouble(s);
                        if (bothFont < 1)
                        {
                            bothFont = 1;
                        }
                    }
                    catch (FormatException)
                    {
                        throw new UsageException("Invalid arguments. --bothblock FONTSIZE option is not valid.");
                    }
                }
            }
        }

        protected void SetFontSize(string v)
        {
            // Accepted forms are N (absolute), +N or -N (relative) and N% (rate); empty input is
            // rejected.
            if (v.Length < 1)
            {
                throw new UsageException("Invalid arguments. FONTSIZE option is not valid.");
            }
            bool isMinus = false;
            if (v[v.Length - 1] == '%')
            {
                fontopt = FontSizeOption.RATE;
                v = v.Substring(0, v.Length - 1);
            }
            else if (v[0] == '+')
            {
                fontopt = FontSizeOption.RELATIVE;
                v = v.Substring(1);
            }
            else if (v[0] == '-')
            {
                isMinus = true;
                fontopt = FontSizeOption.RELATIVE;
                v = v.Substring(1);
            }
            else
            {
                fontopt = FontSizeOption.ABSOLUTE;
            }
            try
            {
                // The number is truncated to short and must be at least 1 before the sign is
                // applied: -4 yields RELATIVE -4, while 0.5 truncates to 0 and is rejected. The
                // UsageException thrown here is not a FormatException, so it passes the catch
                // unchanged.
                fontsize = (short) System.Convert.ToDouble(v);
                if (fontsize < 1)
                {
                    throw new UsageException("Invalid arguments. FONTSIZE option is not valid.");
                }
                if (isMinus)
                {
                    fontsize = (short) (-fontsize);
                }
            }
            catch (FormatException)
            {
                throw new UsageException("Invalid arguments. FONTSIZE option is not valid.");
            }
        }
        
        /// <summary>
        /// Case and surrounding spaces are ignored and null is treated as empty; any name not
        /// listed returns SaveFormat.Unknown, which each caller here turns into a usage error.
        /// </summary>
        public static SaveFormat ToSaveFormat(string v)
        {
            v = (v == null ? "" : v.Trim().ToLower());
            switch (v)
            {
                case "html": return SaveFormat.Html;
                case "odp":  return SaveFormat.Odp;
                case "pdf":  return SaveFormat.Pdf;
                case "potm": return SaveFormat.Potm;
                case "potx": return SaveFormat.Potx;
                case "pps":  return SaveFormat.Ppt;
                case "ppsm": return SaveFormat.Ppsm;
                case "ppt":  return SaveFormat.Ppt;
                case "pptm": return SaveFormat.Pptm;
                case "ppsx": return SaveFormat.Ppsx;
                case "pptx": return SaveFormat.Pptx;
                case "tiff": return SaveFormat.Tiff;
                case "xps":  return SaveFormat.Xps;
                default:     return SaveFormat.Unknown;
            }
        }

        private void Run(string[] args)
        {
            // Starts as GENERIC_ERROR and becomes SUCCESS only after the chosen path finishes;
            // each catch reports through OutputError and maps the failure to its own exit code.
            ExitValue v = ExitValue.GENERIC_ERROR;
            try
            {
                // Options must be parsed first, because their handlers fill format, convert and
                // the paths used below.
                ParseCmdLine(args);

                // license
                Stream stream = GetLicense();
                // The license is applied only when GetLicense returns a stream; otherwise the
                // library runs without one.
                if (stream != null)
                {
                    Aspose.Slides.License license = new Aspose.Slides.License();
                    license.SetLicense(stream);
                }

                // Dispatch compares only the start of the value, so extract, ex or e all select
                // ExtractPpt; de selects the debug dump, and xe and xr select the .pptx paths.
                if (convert == null || convert.Length < 1)
                {
                    // --format convert from infile to outfile.
                    SaveFormat saveFormat = ToSaveFormat(format);
                    if (saveFormat == SaveFormat.Unknown)
                    {
                        throw new UsageException("Invalid arguments. Format option is not valid.");
                    }
                    // Plain conversion loads INFILE and saves it to OUTFILE in the requested
                    // format.
                    Aspose.Slides.Pptx.PresentationEx presentation = new Aspose.Slides.Pptx.PresentationEx(ipath);
                    presentation.Save(opath, saveFormat);
                } 
                else if (convert.StartsWith("e"))
                {
                    // --convert extract from ppt to plain text.
                    ExtractPpt();
                }
                else if (convert.StartsWith("r"))
                {
                    // --convert replace from plain text to ppt.
                    ReplacePpt();
                }
                else if (convert.StartsWith("de"))
                {
                    // --convert debugextract from ppt to plain text.
                    DebugExtractPpt();
                }
                else if (convert.StartsWith("xe"))
                {
                    // --convert extract from pptx to plain text.
                    ExtractPptx();
                }
                else if (convert.StartsWith("xr"))
                {
                    // --convert replace from plain text to pptx.
                    ReplacePptx();
                }
                else
                {
                    throw new UsageException("Invalid arguments. [convert] option is not valid.");
                }

                v = ExitValue.SUCCESS;
            } 
            catch (UsageException e)
            {
                OutputError(e.Message);
                v = ExitValue.USAGE_ERROR;
            } 
            catch (FileNotFoundException e)
            {
                OutputError("File not found: " + e.FileName);
                v = ExitValue.FILE_NOT_FOUND;
            } 
            catch (Exception e)
            {
                // Any other failure is reported with its full exception text, stack trace
                // included.
                OutputError(e.ToString());
                v = ExitValue.GENERIC_ERROR;
            }
            Environment.Exit((int) v);
        }

        /// <comment>
        /// Text list.
        /// </comment>
        private List<Text> texts = new List<Text>();

        /// <summary>
        /// Each new entry starts with txn equal to org, so an extracted XML file round-trips
        /// unchanged until its txn values are edited.
        /// </summary>
        private void AddText(string str)
        {
            Text p = new Text();
            p.org = str;
            p.txn = str;
            texts.Add(p);
        }

        private void ExtractPptx()
        {
            // display all text frames using TextFrameCollectionEx in a presentation.
            TextWriter tw = new StreamWriter(opath, false, Encoding.UTF8);
            // .pptx extraction takes the text of each whole frame, not each paragraph, and keeps
            // only the frames IsTranslatable accepts, in the order GetAllTextFrames returns them.
            Aspose.Slides.Pptx.PresentationEx pptxPresent = new Aspose.Slides.Pptx.PresentationEx(ipath);

            //Get all text frames using Util and add them in TextFrameCollectionEx .
            Aspose.Slides.Pptx.TextFrameEx[] textframes = SlideUtil.GetAllTextFrames(pptxPresent, false); 

            //Iterate through all text frames.
            for (int frame = 0; frame < textframes.Length; frame++)
            {
                if (IsTranslatable(textframes[frame].Text))
                {
                    AddText(textframes[frame].Text);
                }
            }

            // write extracted text into xml file.
            XmlSerializer serializer = new XmlSerializer(texts.GetType());
            // The whole list is written as one UTF-8 XML document, replacing any existing file at
            // opath.
            serializer.Serialize(tw, texts);
            tw.Close();
        }

        private void ReplacePptx()
        {
            // get output format
            SaveFormat saveFormat = ToSaveFormat(format);
            // The format is checked before any file is read, so a bad --format fails without
            // opening the files.
            if (saveFormat == SaveFormat.Unknown)
            {
                throw new UsageException("Invalid arguments. Format option is not valid.");
            }

            // read extracted text from xml file.
            TextReader tr = new StreamReader(ipath, Encoding.UTF8);
            XmlReaderSettings XMLReadStt = new XmlReaderSettings();
            // Character checking is turned off so that text holding characters XML does not allow
            // still deserializes.
            XMLReadStt.CheckCharacters = false;
            XmlReader rd = XmlReader.Create(tr, XMLReadStt);
            XmlSerializer serializer = new XmlSerializer(this.texts.GetType());
            // The deserialized list replaces texts; on this path ipath is the XML file and opath
            // is the presentation to change.
            this.texts = (List<Text>)serializer.Deserialize(rd);
            tr.Close();

            //Instantiate Presentation class that represents a presentation file.
            Aspose.Slides.Pptx.PresentationEx pptxPresent = new Aspose.Slides.Pptx.PresentationEx(opath);

            //Get all text frames using Util and add them in TextFrameCollectionEx.
            Aspose.Slides.Pptx.TextFrameEx[] textframes = SlideUtil.GetAllTextFrames(pptxPresent, false);

            // Entries are matched in order over the translatable frames, as ExtractPptx lists them.
            // Frames past the end of the list keep their text.
            int entry = 0;
            for (int text = 0; text < textframes.Length; text++)
            {
                if (entry >= texts.Count)
                {
                    break;
                }
                if (IsTranslatable(textframes[text].Text))
                {
                    // Only txn is written, so bothType and the font size options are not applied
                    // on the .pptx path.
                    textframes[text].Text = texts[entry++].txn;
                }
            }

            // Save output
            pptxPresent.Save(tpath == null ? opath : tpath, saveFormat);
        }

        /* ****************************** */
        /* extract text from source file. */
        /* ****************************** */

        private void ExtractPptParagraphs(ParagraphCollection paragraphs)
        {
            // A paragraph is taken only if IsTranslatable accepts its text and it is not yet in
            // paras; recording it in paras keeps the placeholder pass from extracting a paragraph
            // already met among the shapes.
            if (paragraphs != null)
            {
                foreach (Paragraph paragraph in paragraphs)
                {
                    if (paragraph != null && 
                        IsTranslatable(paragraph.Text) && !paras.Contains(paragraph))
                    {
                        AddText(paragraph.Text);
                        paras.Add(paragraph);
                    }
                }
            }
        }

        private void AddPptParagraphs(ParagraphCollection paragraphs)
        { // get exists but untranslatable.
            // Marks the paragraphs of master text holders as visited without extracting them, so
            // the later placeholder pass skips any that the shape pass already saw, whatever their
            // text.
            if (paragraphs != null)
            {
                foreach (Paragraph paragraph in paragraphs)
                {
                    if (paragraph != null)
                    {
                        paras.Add(paragraph);
                    }
                }
            }
        }

        private void ExtractPptShapes(ShapeCollection shapes)
        {
            // Group shapes are walked recursively, depth first, so nested text is listed in the
            // group's own order; shapes with no text frame are skipped.
            for (int i = 0; i < shapes.Count; i++)
            {
                Aspose.Slides.Shape shape = shapes[i];

                if (shape is GroupShape)
                {
                    GroupShape gs = (GroupShape)shape;
                    ExtractPptShapes(gs.Shapes);
                }
                else if (shape.TextFrame != null)
                {
                    // Master text holders only mark their paragraphs as seen; all other text
                    // frames are extracted.
                    if (shape.IsMasterTextHolder)
                    {
                        AddPptParagraphs(shape.TextFrame.Paragraphs);
                    }
                    else
                    {
                        ExtractPptParagraphs(shape.TextFrame.Paragraphs);
                    }
                }
            }
        }

        private void ExtractPptTextboxes(Slide slide)
        {
            PlaceholderCollection holders = slide.Placeholders;
            if (holders != null)
            {
                // about 8tr limit.
                int trHolders = (holders.Count < 8 ? 8 : holders.Count);
                for (int i = 0; i < trHolders; i++)
                {
                    // Each placeholder that is a non-null ITextBox goes through the same paragraph
                    // filter, and paras prevents repeats.
                    if (holders[i] != null &&
                        holders[i] is ITextBox)
                    {
                        ITextBox textBox = (ITextBox)holders[i];
                        ExtractPptParagraphs(textBox.Paragraphs);
                    }
                }
            }
        }

        private void ExtractPptSlides(SlideCollection slides)
        {
            if (slides == null)
            {
                return;
            }
            // For each slide the order is notes, comments, shapes, then placeholders;
            // ReplacePptSlide walks in the same order, which is what lets the nth entry return to
            // the nth text.
            for (int i = 0; i < slides.Count; i++)
            {
                Slide slide = slides[i];

                // notes.
                if (slide.Notes != null &&
                    IsTranslatable(slide.Notes.Text))
                {
                    AddText(slide.Notes.Text);
                }

                // comments.
                CommentCollection comments = slide.SlideComments;
                if (slide.SlideComments != null)
                {
                    foreach (Comment comment in slide.SlideComments)
                    {
                        if (IsTranslatable(comment.Text))
                        {
                            AddText(comment.Text);
                        }
                    }
                }

                // shapes in slide.
                ExtractPptShapes(slide.Shapes);

                // holders in slide.
                ExtractPptTextboxes(slide);
            }
        }

        private void ExtractPpt()
        {
            TextWriter tw = new StreamWriter(opath, false, Encoding.UTF8);
            // .ppt extraction covers only presentation.Slides; masters are not walked on this
            // path.
            Presentation presentation = new Presentation(ipath);

            ExtractPptSlides(presentation.Slides);

            // write extracted text into xml file.
            XmlSerializer serializer = new XmlSerializer(texts.GetType());
            // Output goes to opath as a UTF-8 XML list of Text entries, the file that ReplacePpt
            // reads back as its input.
            serializer.Serialize(tw, texts);
            tw.Close();
        }

        /* ********************************* */
        /* debug for extract text sequence. */
        /* ********************************* */

        private void DebugExtractPptShapes(ShapeCollection shapes)
        {
            // Unlike ExtractPptShapes, nothing is filtered here: master text holders,
            // untranslatable paragraphs and repeated paragraphs are all listed, and paras is not
            // used.
            for (int i = 0; i < shapes.Count; i++)
            {
                Aspose.Slides.Shape shape = shapes[i];

                if (shape is GroupShape)
                {
                    GroupShape gs = (GroupShape)shape;
                    DebugExtractPptShapes(gs.Shapes);
                }
                else if (shape.TextFrame != null)
                {
                    // A frame's text is taken per paragraph when it has any paragraphs, otherwise
                    // as whole frame text, and otherwise the shape's AlternativeText is listed.
                    if (shape.TextFrame.Paragraphs != null &&
                        shape.TextFrame.Paragraphs.Count > 0)
                    {
                        foreach (Paragraph paragraph in shape.TextFrame.Paragraphs)
                        {
                            if (paragraph != null)
                            {
                                AddText(paragraph.Text);
                            }
                        }
                    } 
                    else if (shape.TextFrame.Text != null &&
                        shape.TextFrame.Text.Length > 0)
                    {
                        AddText(shape.TextFrame.Text);
                    }
                    else
                    { // image shape.
                        AddText(shape.AlternativeText);
                    }
                }
            }
        }

        private void DebugExtractPptSlides(SlideCollection slides)
        {
            // Each slide starts with a marker entry carrying SlidePosition, and each part that is
            // present gets its own heading, so the output shows where every text came from.
            for (int i = 0; i < slides.Count; i++)
            {
                Slide slide = slides[i];

                AddText(string.Format("========== {0}.slide ==========", slide.SlidePosition));

                // header & footer
                if (slide.HeaderFooter != null)
                {
                    AddText(string.Format("---------- {0}.header & footer ----------", slide.SlidePosition));

                    AddText(slide.HeaderFooter.HeaderText);
                    AddText(slide.HeaderFooter.FooterText);
                }

                // for notes.
                if (slide.Notes != null)
                {
                    AddText(string.Format("---------- {0}.notes ----------", slide.SlidePosition));
                    AddText(slide.Notes.Text);
                }

                // comments.
                CommentCollection comments = slide.SlideComments;
                if (slide.SlideComments != null)
                {
                    AddText(string.Format("---------- {0}.comments ----------", slide.SlidePosition));
                    foreach (Comment comment in slide.SlideComments)
                    {
                        AddText(comment.Text);
                    }
                }

                // for shapes in slide.
                if (slide.Shapes != null && slide.Shapes.Count > 0)
                {
                    AddText(string.Format("---------- {0}.shapes ----------", slide.SlidePosition));
                    DebugExtractPptShapes(slide.Shapes);
                }

                // for holders in slide.
                PlaceholderCollection holders = slide.Placeholders;
                if (holders != null)
                {
                    AddText(string.Format("---------- {0}.holders ----------", slide.SlidePosition));
                    // about 8tr limit.
                    int trHolders = (holders.Count < 8 ? 8 : holders.Count);
                    for (int j = 0; j < trHolders; j++)
                    {
                        Placeholder holder = holders[j];
                        // Placeholder paragraphs are listed in full, even when the shape pass
                        // already listed them.
                        if (holder != null && holder is ITextBox)
                        {
                            ITextBox textBox = (ITextBox)holder;

                            foreach (Paragraph paragraph in textBox.Paragraphs)
                            {
                                if (paragraph != null)
                                {
                                    AddText(paragraph.Text);
                                }
                            }
                        }
                    }
                }
            }
        }

        private void DebugExtractPpt()
        {
            TextWriter tw = new StreamWriter(opath, false, Encoding.UTF8);
            Presentation presentation = new Presentation(ipath);

            // for debug.
            DebugExtractPptSlides(presentation.Slides);
            // A marker entry separates slide texts from master texts, and the masters go through
            // the same dump. Because of the heading entries, this list does not line up with the
            // order ReplacePpt consumes.
            AddText("~~~~~~~~~~~~~~~~ MASTER ~~~~~~~~~~~~~~~~~~");
            DebugExtractPptSlides(presentation.Masters);

            // write extracted text into xml file.
            XmlSerializer serializer = new XmlSerializer(texts.GetType());
            serializer.Serialize(tw, texts);
            tw.Close();
        }

        /* ********************************* */
        /* replace text into output file.    */
        /* ********************************* */

        private List<Paragraph> paras = new List<Paragraph>();

        private void ReplacePptParagraphs(ParagraphCollection paragraphs)
        {
            if (paragraphs == null)
            {
                return;
            }

            foreach (Paragraph paragraph in paragraphs)
            {
                // Uses the same filter and paras check as ExtractPptParagraphs, so paragraphs are
                // met in the extraction order. The paragraph is recorded in paras before the list
                // is checked, and an empty list ends the call.
                if (paragraph != null && 
                    IsTranslatable(paragraph.Text) && !paras.Contains(paragraph))
                {
                    paras.Add(paragraph);

                    if (texts.Count < 1)
                    {
                        return;
                    }
                    // Entries are consumed from the front, so texts shrinks by one for each
                    // paragraph replaced.
                    Text txt = texts[0];
                    texts.RemoveAt(0);

                    // BLOCK keeps the existing portions and appends one more portion holding a
                    // line break and the translation, styled with bothFont and bothColor; fontsize
                    // is not applied to it.
                    if (bothType == BothType.BLOCK)
                    {
                        // overwrite all portion.

                        Portion p1 = new Portion();
                        p1.Text = "\n" + txt.txn;
                        if (bothFont > 0)
                        {
                            p1.FontHeight = bothFont;
                        }
                        p1.FontColor = bothColor;
                        paragraph.Portions.Add(p1);

                    }
                    else
                    {
                        string text = txt.txn;
                        if (bothType == BothType.TEXT)
                        {
                            // TEXT mode writes original, separator and translation as one string;
                            // e.g. org Hello, separator " / " and txn Bonjour give "Hello /
                            // Bonjour".
                            text = txt.org + bothText + txt.txn;
                        }


                        // balance text length in multi portion.

                        int orgLength = 0;
                        // orgLength is the total original length of all portions, used to share
                        // the new text out in proportion.
                        foreach (Portion p in paragraph.Portions)
                        {
                            orgLength += p.Text.Length;
                        }
                        int begIdx = 0;
                        int orgBeg = 0;

                        foreach (Portion p in paragraph.Portions)
                        {
                            if (begIdx < text.Length)
                            {
                                // Each portion's share ends at the portion's original end offset
                                // scaled by new length over old length, with integer division.
                                // E.g. portions of 4 and 6 characters (orgLength 10) with a
                                // 15-character text: the first endIdx is 4*15/10 = 6, taking 0..6;
                                // the second is 10*15/10 = 15, taking 6..15.
                                int endIdx = ((orgBeg + p.Text.Length) * text.Length / orgLength);
                                // The original offset moves on by the portion's original length,
                                // before the portion gets its share of the new text.
                                orgBeg += p.Text.Length;
                                // Each portion gets at least one character while text remains, and
                                // endIdx is capped at the text length, so a short text fills the
                                // first portions one character each.
                                if (endIdx <= begIdx)
                                {
                                    endIdx = begIdx + 1;
                                }
                                if (endIdx > text.Length)
                                {
                                    endIdx = text.Length;
                                }
                                p.Text = text.Substring(begIdx, endIdx - begIdx);

                                // fontsize 0 means --fontsize was not given, so heights are left
                                // as they are; only portions that receive text are resized.
                                if (fontsize != 0)
                                {
                                    switch (fontopt)
                                    {
                                        case FontSizeOption.ABSOLUTE:
                                            {
                                                p.FontHeight = fontsize;
                                                break;
                                            }
                                        case FontSizeOption.RELATIVE:
                                            {
                                                // RELATIVE adds the signed offset and clamps at 1,
                                                // e.g. height 10 with -12 becomes 1.
                                                if ((p.FontHeight + fontsize) < 1)
                                                {
                                                    p.FontHeight = 1;
                                                }
                                                else
                                                {
                                                    p.FontHeight += fontsize;
                                                }
                                                break;
                                            }
                                        case FontSizeOption.RATE:
                                            {
                                                // RATE treats fontsize as a percentage with integer
                                                // division: height 20 at 150 gives 30, and 3 at 20
                                                // gives 0, which is raised to 1.
                                                int sz = (p.FontHeight * fontsize / 100);
                                                p.FontHeight = (sz < 1 ? (short)1 : (short)sz);
                                                break;
                                            }
                                    }
                                }

                                begIdx = endIdx;
                            }
                            else
                            {
                                // Portions left over after the text is used up get a single space
                                // instead of the empty string.
                                p.Text = " "; // can't empty
                            }
                        }
                    }
                }
            }
        }

        private void ReplacePptShapes(ShapeCollection shapes)
        {
            // Mirrors ExtractPptShapes step for step, so shapes are visited in extraction order
            // and master text holders again only mark their paragraphs as seen.
            for (int i = 0; i < shapes.Count; i++)
            {
                Aspose.Slides.Shape shape = shapes[i];

                if (shape is GroupShape)
                {
                    GroupShape gs = (GroupShape)shape;
                    ReplacePptShapes(gs.Shapes);
                }
                else if (shape.TextFrame != null)
                {
                    if (shape.IsMasterTextHolder)
                    {
                        AddPptParagraphs(shape.TextFrame.Paragraphs);
                    }
                    else
                    {
                        ReplacePptParagraphs(shape.TextFrame.Paragraphs);
                    }
                }
            }
        }

        private void ReplacePptTextboxes(Slide slide)
        {
            PlaceholderCollection holders = slide.Placeholders;
            if (holders != null)
            {
                // about 8tr limit.
                int trHolders = (holders.Count < 8 ? 8 : holders.Count);
                for (int i = 0; i < trHolders; i++)
                {
                    // Placeholders are visited as in ExtractPptTextboxes; paras skips paragraphs
                    // already replaced through the shapes.
                    if (holders[i] != null &&
                        holders[i] is ITextBox)
                    {
                        ITextBox textBox = (ITextBox)holders[i];
                        ReplacePptParagraphs(textBox.Paragraphs);
                    }
                }
            }
        }


        private string GetTxnText(Text text)
        {
            // Builds the replacement for notes and comments from the head of the list. TEXT joins
            // original, separator and translation; BLOCK joins original and translation with " -
            // ", since these texts have no portions to append to; otherwise only the translation
            // is used.
            switch (bothType)
            {
                case BothType.TEXT: return texts[0].org + bothText + texts[0].txn;
                case BothType.BLOCK: return texts[0].org + " - " + texts[0].txn;
                default: return texts[0].txn;
            }
        }

        private void ReplacePptSlide(SlideCollection slides)
        {
            if (slides == null)
            {
                return;
            }

            for (int i = 0; i < slides.Count; i++)
            {
                Slide slide = slides[i];

                // notes.
                if (slide.Notes != null &&
                    IsTranslatable(slide.Notes.Text))
                {
                    // Running out of entries at the notes ends the whole walk and skips later
                    // slides, while running out in the comments only leaves the comment loop.
                    if (texts.Count < 1) { return; }
                    // The notes text is replaced whole and the entry removed, matching the single
                    // notes entry that extraction makes.
                    slide.Notes.Text = GetTxnText(texts[0]);
                    texts.RemoveAt(0);
                }

                // comments.
                CommentCollection comments = slide.SlideComments;
                for (int j = 0; j < comments.Count; j++)
                {
                    Comment comment = comments[j];
                    // Comments pass the same IsTranslatable test as in extraction, so each
                    // accepted comment consumes exactly one entry.
                    if (IsTranslatable(comment.Text))
                    {
                        if (texts.Count < 1) { break; }
                        comment.Text = GetTxnText(texts[0]);
                        texts.RemoveAt(0);
                    }
                }

                // shapes in slide.
                ReplacePptShapes(slide.Shapes);

                // holders in slide.
                ReplacePptTextboxes(slide);
            }
        }

        private void ReplacePpt()
        {
            // The format is checked before reading, so a bad --format gives a usage error before
            // any file is opened.
            SaveFormat saveFormat = ToSaveFormat(format);
            if (saveFormat == SaveFormat.Unknown)
            {
                throw new UsageException("Invalid arguments. Format option is not valid.");
            }

            // read extracted text from xml file.
            TextReader tr = new StreamReader(ipath, Encoding.UTF8);
            XmlReaderSettings XMLReadStt = new XmlReaderSettings();
            // As on the .pptx path, characters XML does not allow are accepted while the list is
            // read.
            XMLReadStt.CheckCharacters = false;
            XmlReader rd = XmlReader.Create(tr, XMLReadStt); 
            XmlSerializer serializer = new XmlSerializer(this.texts.GetType());
            this.texts = (List<Text>)serializer.Deserialize(rd);
            tr.Close();

            // opath is the presentation to fill; the result goes to tpath when it is non-null, and
            // otherwise opath is overwritten in the chosen format.
            Presentation presentation = new Presentation(opath);
            // Only the slides are walked, matching ExtractPpt; entries left in texts afterwards
            // are not used.
            ReplacePptSlide(presentation.Slides);
            presentation.Save(tpath == null ? opath : tpath, saveFormat);
        }
    }
}
