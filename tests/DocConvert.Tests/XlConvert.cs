/*
 * Runs the xlconvert tool as a separate process on input files that each test writes, and checks
 * the files and exit codes it produces. The tests cover round trips between CSV, TSV, XLSX and
 * ODS, selecting and ordering columns by language, header handling, text encoding, and error
 * cases. Each test opens a Run in a using block, writes its input, calls Start with the part and
 * executable names followed by the tool's arguments, and reads the result back through Read or
 * OdsContent.
 */
using System.IO;
using System.IO.Compression;
using System.Text;
using Xunit;

namespace DocConvert.Tests
{
    /// <summary>
    /// xlconvert (019) run under mono on files the tests write.
    /// </summary>
    public class XlConvert
    {
        private const string Part = "019_NDesk";
        private const string Exe = "xlconvert.exe";
        /// <summary>
        /// Input shared by several tests: a header of id, two lang: columns and pos, then two data
        /// rows, all ending in CRLF. The round-trip test expects this exact text back, so the CSV
        /// the tool writes must keep the same quoting and line ends.
        /// </summary>
        private const string Langs = "id,lang:en,lang:ja,pos\r\n1,dog,inu,n\r\n2,run,hashiru,v\r\n";

        private static string Read(Run r, string name)
        {
            // A leading U+FEFF left in the decoded text is dropped, so comparisons do not depend
            // on whether the tool wrote a byte order mark.
            return File.ReadAllText(r.P(name)).TrimStart('\uFEFF');
        }

        private static string OdsContent(Run r, string name)
        {
            // An ODS file is a zip, and only its content.xml entry is returned; GetEntry gives
            // null when that entry is absent, so such a file makes this call throw instead of
            // returning text.
            using (ZipArchive zip = ZipFile.OpenRead(r.P(name)))
            using (StreamReader reader = new StreamReader(zip.GetEntry("content.xml").Open()))
            {
                return reader.ReadToEnd();
            }
        }

        [Fact]
        public void CsvToXlsxToCsv()
        {
            using (Run r = new Run())
            {
                File.WriteAllText(r.P("in.csv"), Langs);
                // Only file names are passed, so the tool picks the input and output formats from
                // them; XLSX is the intermediate format here.
                Assert.Equal(0, r.Start(Part, Exe, "in.csv", "mid.xlsx"));
                Assert.Equal(0, r.Start(Part, Exe, "mid.xlsx", "out.csv"));
                Assert.Equal(Langs, Read(r, "out.csv"));
            }
        }

        [Fact]
        public void TsvToOdsToCsv()
        {
            using (Run r = new Run())
            {
                // The second field contains a comma and a space, and the second row's value is
                // wrapped in double quotes.
                File.WriteAllText(r.P("in.tsv"), "a\tb, c\r\n1.5\t\"q\"\r\n");
                Assert.Equal(0, r.Start(Part, Exe, "in.tsv", "mid.ods"));
                Assert.Equal(0, r.Start(Part, Exe, "mid.ods", "out.csv"));
                // After the round trip through ODS, "b, c" is quoted because it contains a comma,
                // the quotes around q are gone, and 1.5 keeps its written form.
                Assert.Equal("a,\"b, c\"\r\n1.5,q\r\n", Read(r, "out.csv"));
            }
        }

        /// <summary>
        /// The name "Second" and the index "1" must pick the same table, so worksheet indexes count
        /// from zero: First is 0 and Second is 1.
        /// </summary>
        [Theory]
        [InlineData("Second")]
        [InlineData("1")]
        public void WorksheetByNameOrIndex(string worksheet)
        {
            using (Run r = new Run())
            {
                // A minimal ODS containing only content.xml, with two tables; each has a lang:en
                // header row and one value row, one and two.
                using (ZipArchive zip = ZipFile.Open(r.P("in.ods"), ZipArchiveMode.Create))
                using (StreamWriter w = new StreamWriter(zip.CreateEntry("content.xml").Open()))
                {
                    w.Write("<office:document-content xmlns:office=\"urn:oasis:names:tc:opendocument:xmlns:office:1.0\" "
                        + "xmlns:table=\"urn:oasis:names:tc:opendocument:xmlns:table:1.0\" xmlns:text=\"urn:oasis:names:tc:opendocument:xmlns:text:1.0\">"
                        + "<office:body><office:spreadsheet>"
                        + "<table:table table:name=\"First\"><table:table-row><table:table-cell office:value-type=\"string\"><text:p>lang:en</text:p></table:table-cell></table:table-row>"
                        + "<table:table-row><table:table-cell office:value-type=\"string\"><text:p>one</text:p></table:table-cell></table:table-row></table:table>"
                        + "<table:table table:name=\"Second\"><table:table-row><table:table-cell office:value-type=\"string\"><text:p>lang:en</text:p></table:table-cell></table:table-row>"
                        + "<table:table-row><table:table-cell office:value-type=\"string\"><text:p>two</text:p></table:table-cell></table:table-row></table:table>"
                        + "</office:spreadsheet></office:body></office:document-content>");
                }
                Assert.Equal(0, r.Start(Part, Exe, "--worksheet", worksheet, "--languages", "en", "in.ods", "out.ods"));
                string content = OdsContent(r, "out.ods");
                Assert.Contains("table:name=\"Second\"", content);
                // The name First must not appear anywhere, so only the selected sheet is written
                // to the output.
                Assert.DoesNotContain("First", content);
                Assert.Contains("<text:p>two</text:p>", content);
            }
        }

        [Fact]
        public void LanguagesReorderAndDropColumns()
        {
            using (Run r = new Run())
            {
                File.WriteAllText(r.P("in.csv"), Langs);
                // Columns follow the order given in --languages, with lang:ja before lang:en, and
                // the id and pos columns are left out.
                Assert.Equal(0, r.Start(Part, Exe, "--languages", "ja,en", "in.csv", "out.csv"));
                Assert.Equal("lang:ja,lang:en\r\ninu,dog\r\nhashiru,run\r\n", Read(r, "out.csv"));
                // a space after the comma separates as the comma does
                Assert.Equal(0, r.Start(Part, Exe, "--languages", "ja, en", "in.csv", "out2.csv"));
                Assert.Equal(Read(r, "out.csv"), Read(r, "out2.csv"));
            }
        }

        [Fact]
        public void NoReorderKeepsOriginalOrder()
        {
            using (Run r = new Run())
            {
                File.WriteAllText(r.P("in.csv"), Langs);
                // A bracketed name selects a column by its plain header, pos, which has no lang:
                // prefix.
                Assert.Equal(0, r.Start(Part, Exe, "--noreorder", "--languages", "ja,[pos]", "in.csv", "out.csv"));
                Assert.Equal("lang:ja,pos\r\ninu,n\r\nhashiru,v\r\n", Read(r, "out.csv"));
            }
        }

        [Fact]
        public void OptionalMissingLanguageKeepsOnlyTheFoundOnes()
        {
            using (Run r = new Run())
            {
                File.WriteAllText(r.P("in.csv"), "lang:en,lang:ja\r\nhello,konnichiwa\r\n");
                // With --optional the missing fr column is skipped and the exit code is still 0;
                // MissingLanguageGoesToErrfile shows the same request failing without it.
                Assert.Equal(0, r.Start(Part, Exe, "--optional", "--languages", "fr,ja", "in.csv", "out.csv"));
                Assert.Equal("lang:ja\r\nkonnichiwa\r\n", Read(r, "out.csv"));
            }
        }

        [Fact]
        public void HeaderIsAddedWhenTheInputHasNone()
        {
            using (Run r = new Run())
            {
                File.WriteAllText(r.P("in.csv"), "hello,konnichiwa\r\n");
                // The input's first row holds no lang: names, so it is kept as data and a
                // lang:en,lang:ja header is put above it; the requested pos column does not appear
                // in the output.
                Assert.Equal(0, r.Start(Part, Exe, "--languages", "en,ja,[pos]", "in.csv", "out.csv"));
                Assert.Equal("lang:en,lang:ja\r\nhello,konnichiwa\r\n", Read(r, "out.csv"));
            }
        }

        [Fact]
        public void NoHeaderRemovesTheHeaderRow()
        {
            using (Run r = new Run())
            {
                File.WriteAllText(r.P("in.csv"), Langs);
                // Only the en values remain; the header row is removed.
                Assert.Equal(0, r.Start(Part, Exe, "--noheader", "--languages", "en", "in.csv", "out.csv"));
                Assert.Equal("dog\r\nrun\r\n", Read(r, "out.csv"));
            }
        }

        [Fact]
        public void CsvHeaderIsStyledInOds()
        {
            using (Run r = new Run())
            {
                File.WriteAllText(r.P("in.csv"), Langs);
                // When CSV is written to ODS, the header row gets bold text and a background
                // colour, and columns are given widths.
                Assert.Equal(0, r.Start(Part, Exe, "--languages", "en,ja", "in.csv", "out.ods"));
                string content = OdsContent(r, "out.ods");
                Assert.Contains("fo:font-weight=\"bold\"", content);
                Assert.Contains("fo:background-color=\"#99ccff\"", content);
                Assert.Contains("style:column-width", content);
            }
        }

        [Fact]
        public void EncodingOptionReadsAndWritesThatEncoding()
        {
            using (Run r = new Run())
            {
                // Encoding.Unicode is UTF-16 little endian, and GetBytes writes no byte order
                // mark, so the tool learns the encoding only from --encoding.
                File.WriteAllBytes(r.P("in.csv"), Encoding.Unicode.GetBytes("lang:en,lang:ja\r\ncat,\u732B\r\n"));
                Assert.Equal(0, r.Start(Part, Exe, "--encoding", "utf-16", "--languages", "ja", "in.csv", "out.csv"));
                // The output is decoded as UTF-16 too, so the option applies to writing as well as
                // reading.
                Assert.Equal("lang:ja\r\n\u732B\r\n", File.ReadAllText(r.P("out.csv"), Encoding.Unicode).TrimStart('\uFEFF'));
            }
        }

        [Fact]
        public void UnknownWorksheetIsUsageError()
        {
            using (Run r = new Run())
            {
                File.WriteAllText(r.P("in.csv"), Langs);
                // A worksheet that cannot be found ends with exit code 1, and the message on
                // standard error names the value that was given.
                Assert.Equal(1, r.Start(Part, Exe, "--worksheet", "Nope", "--languages", "en", "in.csv", "out.csv"));
                Assert.Contains("Cannot find worksheet with specified name or index: Nope", r.Stderr);
            }
        }

        [Fact]
        public void MissingLanguageGoesToErrfile()
        {
            using (Run r = new Run())
            {
                File.WriteAllText(r.P("in.csv"), Langs);
                Assert.Equal(1, r.Start(Part, Exe, "--errfile", "err.txt", "--languages", "fr,ja", "in.csv", "out.csv"));
                Assert.Contains("required languages not found: fr", Read(r, "err.txt"));
                // The error text goes to the file named by --errfile, and no output file is
                // created.
                Assert.False(File.Exists(r.P("out.csv")));
            }
        }

        [Fact]
        public void HelpExitsWithUsageCode()
        {
            using (Run r = new Run())
            {
                // Help uses exit code 1, the same code as the usage errors above.
                Assert.Equal(1, r.Start(Part, Exe, "--help"));
            }
        }
    }
}
