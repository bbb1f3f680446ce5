using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;
using Xunit;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace DocConvert.Tests
{
    /// <summary>
    /// Runs a built converter program (bin/CONFIG/net48 of its part folder) under mono in a fresh
    /// folder of its own; collects exit code and stderr.
    /// </summary>
    public class Run : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "docconv-tests-" + Guid.NewGuid().ToString("N"));
        public string Stderr;

        public Run()
        {
            Directory.CreateDirectory(Dir);
        }

        public string P(string name)
        {
            return Path.Combine(Dir, name);
        }

        public static string Exe(string part, string exe)
        {
            // The trailing separator is removed so Parent is the folder above the output folder;
            // that folder's name is used as the build configuration.
            DirectoryInfo bin = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\'));
            DirectoryInfo root = bin;
            // Walks up to the first folder holding Directory.Build.props; if no ancestor has it,
            // root becomes null and the next FullName throws.
            while (!File.Exists(Path.Combine(root.FullName, "Directory.Build.props")))
            {
                root = root.Parent;
            }
            // E.g. tests run from root/tests/X/bin/Release/net48 resolve to
            // root/003_DocConvert/bin/Release/net48/docconv.exe.
            return Path.Combine(root.FullName, part, "bin", bin.Parent.Name, "net48", exe);
        }

        public int Start(string part, string exe, params string[] args)
        {
            // Each argument is wrapped in quotes so a path with spaces stays one argument.
            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Exe(part, exe) + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")));
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardError = true;
            // Relative file names in the arguments resolve inside this run's own folder.
            psi.WorkingDirectory = Dir;
            using (Process p = Process.Start(psi))
            {
                // Output is read to the end before WaitForExit so the child is not left waiting on
                // a full redirected pipe; stdout is discarded.
                p.StandardOutput.ReadToEnd();
                Stderr = p.StandardError.ReadToEnd();
                p.WaitForExit();
                return p.ExitCode;
            }
        }

        public void Dispose()
        {
            // Deletes everything the converter wrote during the test.
            Directory.Delete(Dir, true);
        }
    }

    public class Converters
    {
        [Fact]
        public void DocconvTxtToHtmlByExtension()
        {
            using (Run r = new Run())
            {
                // The ampersand must come out escaped, and each input line must become its own
                // paragraph.
                File.WriteAllText(r.P("in.txt"), "Fish & chips\nSecond");
                Assert.Equal(0, r.Start("003_DocConvert", "docconv.exe", "in.txt", "out.html"));
                string html = File.ReadAllText(r.P("out.html"));
                Assert.Contains("<p>Fish &amp; chips</p>", html);
                Assert.Contains("<p>Second</p>", html);
            }
        }

        [Fact]
        public void DocconvDocxToTxtByFormatOption()
        {
            using (Run r = new Run())
            {
                using (WordprocessingDocument doc = WordprocessingDocument.Create(r.P("in.docx"), DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
                {
                    doc.AddMainDocumentPart().Document = new W.Document(new W.Body(
                        new W.Paragraph(new W.Run(new W.Text("Erste Zeile"))), new W.Paragraph(new W.Run(new W.Text("zweite")))));
                }
                // --format txt overrides the .dat extension of the output name.
                Assert.Equal(0, r.Start("003_DocConvert", "docconv.exe", "--format", "txt", "in.docx", "out.dat"));
                Assert.Equal(new[] { "Erste Zeile", "zweite" }, File.ReadAllLines(r.P("out.dat")));
            }
        }

        private static void MakePdf(string path, string text)
        {
            PdfDocumentBuilder builder = new PdfDocumentBuilder();
            PdfDocumentBuilder.AddedFont font = builder.AddStandard14Font(Standard14Font.Helvetica);
            // A 595 x 842 point page (A4), with 12 pt text placed at (50, 700).
            builder.AddPage(595, 842).AddText(text, 12, new UglyToad.PdfPig.Core.PdfPoint(50, 700), font);
            File.WriteAllBytes(path, builder.Build());
        }

        [Fact]
        public void PdfconvPdfToTxt()
        {
            using (Run r = new Run())
            {
                MakePdf(r.P("in.pdf"), "Hello PDF world");
                Assert.Equal(0, r.Start("016_DocConvert", "pdfconv.exe", "in.pdf", "out.txt"));
                Assert.Contains("Hello PDF world", File.ReadAllText(r.P("out.txt")));
            }
        }

        [Fact]
        public void PdfconvPdfToDocx()
        {
            using (Run r = new Run())
            {
                MakePdf(r.P("in.pdf"), "Page text");
                Assert.Equal(0, r.Start("016_DocConvert", "pdfconv.exe", "in.pdf", "out.docx"));
                using (WordprocessingDocument doc = WordprocessingDocument.Open(r.P("out.docx"), false))
                {
                    Assert.Contains("Page text", doc.MainDocumentPart.Document.Body.InnerText);
                }
            }
        }

        [Fact]
        public void XlsconvCsvToXlsxAndBack()
        {
            using (Run r = new Run())
            {
                // A quoted field containing a comma must survive both conversions byte for byte,
                // CRLF line ends included.
                File.WriteAllText(r.P("in.csv"), "name,qty\r\n\"Smith, J\",12\r\n");
                Assert.Equal(0, r.Start("020_DocConvert", "xlsconv.exe", "in.csv", "mid.xlsx"));
                Assert.Equal(0, r.Start("020_DocConvert", "xlsconv.exe", "mid.xlsx", "out.csv"));
                Assert.Equal("name,qty\r\n\"Smith, J\",12\r\n", File.ReadAllText(r.P("out.csv")));
            }
        }

        [Theory]
        [InlineData("003_DocConvert", "docconv.exe", "in.txt")]
        [InlineData("016_DocConvert", "pdfconv.exe", "in.pdf")]
        [InlineData("020_DocConvert", "xlsconv.exe", "in.csv")]
        public void UnknownFormatIsUsageError(string part, string exe, string input)
        {
            using (Run r = new Run())
            {
                File.WriteAllText(r.P(input), "a");
                // Exit code 1 means a usage error; the .abc output extension matches no known
                // format.
                Assert.Equal(1, r.Start(part, exe, input, "out.abc"));
                Assert.Contains("Format option is not valid.", r.Stderr);
            }
        }

        [Theory]
        [InlineData("003_DocConvert", "docconv.exe", "in.doc", "out.txt", "Unsupported file format")]
        [InlineData("016_DocConvert", "pdfconv.exe", "in.pdf", "out.txt", "Invalid file format")]
        [InlineData("020_DocConvert", "xlsconv.exe", "in.xls", "out.csv", "Convert error")]
        public void UnreadableInputIsFormatError(string part, string exe, string input, string output, string message)
        {
            using (Run r = new Run())
            {
                File.WriteAllBytes(r.P(input), new byte[] { 0, 1, 2, 3, 0xFF, 0xFE, 7, 0 });
                // Exit code 10 means the input could not be read as its format; the message
                // differs per converter.
                Assert.Equal(10, r.Start(part, exe, input, output));
                Assert.Contains(message, r.Stderr);
            }
        }

        [Fact]
        public void MissingInputIsUsageErrorInErrfile()
        {
            using (Run r = new Run())
            {
                Assert.Equal(1, r.Start("020_DocConvert", "xlsconv.exe", "--errfile", "err.txt", "none.csv", "out.xlsx"));
                // The error file may start with a BOM and end with a newline, so both are trimmed
                // before comparing.
                Assert.Equal("Input file not found.", File.ReadAllText(r.P("err.txt")).Trim('\uFEFF', '\r', '\n'));
                // With --errfile set, nothing is written to stderr.
                Assert.Equal("", r.Stderr);
            }
        }

        [Fact]
        public void HelpExitsWithUsageCode()
        {
            using (Run r = new Run())
            {
                // --help exits with the same code 1 as usage errors.
                Assert.Equal(1, r.Start("016_DocConvert", "pdfconv.exe", "--help"));
            }
        }
    }
}
