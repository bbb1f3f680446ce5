// Part of the stand-in for GemBox.Spreadsheet, written for this project: reads and writes ODS
// (OpenDocument spreadsheet: a zip package with mimetype, META-INF/manifest.xml and content.xml).
// Reading takes each table's cell values (float, percentage, currency as numbers, boolean, the
// rest as the cell's text); writing also writes bold, solid fill, thin borders and column widths.
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace GemBox.Spreadsheet
{
    internal static class OdsFormat
    {
        private static readonly XNamespace Office = "urn:oasis:names:tc:opendocument:xmlns:office:1.0";
        private static readonly XNamespace Table = "urn:oasis:names:tc:opendocument:xmlns:table:1.0";
        private static readonly XNamespace Text = "urn:oasis:names:tc:opendocument:xmlns:text:1.0";
        private static readonly XNamespace Style = "urn:oasis:names:tc:opendocument:xmlns:style:1.0";
        private static readonly XNamespace Fo = "urn:oasis:names:tc:opendocument:xmlns:xsl-fo-compatible:1.0";
        private static readonly XNamespace Manifest = "urn:oasis:names:tc:opendocument:xmlns:manifest:1.0";

        internal static void Load(ExcelFile file, string fileName)
        {
            XDocument content;
            using (ZipArchive zip = ZipFile.OpenRead(fileName))
            using (Stream s = zip.GetEntry("content.xml").Open())
            {
                content = XDocument.Load(s);
            }
            file.Worksheets.Clear();
            foreach (XElement table in content.Descendants(Table + "table"))
            {
                ExcelWorksheet ws = file.Worksheets.Add((string)table.Attribute(Table + "name"));
                int r = 0;
                foreach (XElement row in table.Descendants(Table + "table-row"))
                {
                    int rowRepeat = (int?)row.Attribute(Table + "number-rows-repeated") ?? 1;
                    List<object> values = new List<object>();
                    foreach (XElement cell in row.Elements().Where(e => e.Name == Table + "table-cell" || e.Name == Table + "covered-table-cell"))
                    {
                        object v = ReadValue(cell);
                        int repeat = (int?)cell.Attribute(Table + "number-columns-repeated") ?? 1;
                        // Blank cells repeated to the sheet's last column are no data: they are cut below.
                        repeat = v == null ? System.Math.Min(repeat, 1024) : repeat;
                        for (int i = 0; i < repeat; i++)
                        {
                            values.Add(v);
                        }
                    }
                    while (values.Count > 0 && values[values.Count - 1] == null)
                    {
                        values.RemoveAt(values.Count - 1);
                    }
                    if (values.Count == 0)
                    {
                        // Empty rows count only where a later row has values.
                        r += rowRepeat;
                        continue;
                    }
                    for (int n = 0; n < rowRepeat; n++, r++)
                    {
                        for (int c = 0; c < values.Count; c++)
                        {
                            ws.Cells[r, c].Value = values[c];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Date and time cells come back here as their text; GemBox.Spreadsheet reads them as
        /// DateTime values.
        /// </summary>
        private static object ReadValue(XElement cell)
        {
            string type = (string)cell.Attribute(Office + "value-type");
            if (type == null)
            {
                return null;
            }
            if (type == "float" || type == "percentage" || type == "currency")
            {
                return double.Parse((string)cell.Attribute(Office + "value"), CultureInfo.InvariantCulture);
            }
            if (type == "boolean")
            {
                return (string)cell.Attribute(Office + "boolean-value") == "true";
            }
            return string.Join("\n", cell.Elements(Text + "p").Select(p => p.Value));
        }

        internal static void Save(ExcelFile file, string fileName)
        {
            XElement styles = new XElement(Office + "automatic-styles");
            Dictionary<string, string> cellStyles = new Dictionary<string, string>();
            XElement spreadsheet = new XElement(Office + "spreadsheet");
            int columnStyles = 0;
            foreach (ExcelWorksheet ws in file.Worksheets)
            {
                XElement table = new XElement(Table + "table", new XAttribute(Table + "name", ws.Name));
                int columns = System.Math.Max(ws.CalculateMaxUsedColumns(), ws.Widths.Count);
                for (int c = 0; c < columns; c++)
                {
                    XElement column = new XElement(Table + "table-column");
                    if (c < ws.Widths.Count && ws.Widths[c] > 0)
                    {
                        string name = "co" + (++columnStyles);
                        styles.Add(new XElement(Style + "style", new XAttribute(Style + "name", name), new XAttribute(Style + "family", "table-column"),
                            new XElement(Style + "table-column-properties", new XAttribute(Style + "column-width", (ws.Widths[c] * 0.22).ToString("0.###", CultureInfo.InvariantCulture) + "cm"))));
                        column.Add(new XAttribute(Table + "style-name", name));
                    }
                    table.Add(column);
                }
                foreach (ExcelRow row in ws.RowList)
                {
                    XElement tr = new XElement(Table + "table-row");
                    foreach (ExcelCell cell in row.CellList)
                    {
                        XElement tc = new XElement(Table + "table-cell");
                        if (cell.HasStyle)
                        {
                            tc.Add(new XAttribute(Table + "style-name", CellStyleName(cell.Style, styles, cellStyles)));
                        }
                        if (cell.Value is double)
                        {
                            tc.Add(new XAttribute(Office + "value-type", "float"), new XAttribute(Office + "value", DelimitedText.ToText(cell.Value)));
                        }
                        else if (cell.Value is bool)
                        {
                            tc.Add(new XAttribute(Office + "value-type", "boolean"), new XAttribute(Office + "boolean-value", (bool)cell.Value ? "true" : "false"));
                        }
                        else if (cell.Value != null)
                        {
                            tc.Add(new XAttribute(Office + "value-type", "string"));
                        }
                        if (cell.Value != null)
                        {
                            tc.Add(new XElement(Text + "p", DelimitedText.ToText(cell.Value)));
                        }
                        tr.Add(tc);
                    }
                    if (row.CellList.Count == 0)
                    {
                        tr.Add(new XElement(Table + "table-cell"));
                    }
                    table.Add(tr);
                }
                spreadsheet.Add(table);
            }
            XDocument content = new XDocument(new XElement(Office + "document-content",
                new XAttribute(XNamespace.Xmlns + "office", Office), new XAttribute(XNamespace.Xmlns + "table", Table),
                new XAttribute(XNamespace.Xmlns + "text", Text), new XAttribute(XNamespace.Xmlns + "style", Style),
                new XAttribute(XNamespace.Xmlns + "fo", Fo), new XAttribute(Office + "version", "1.2"),
                styles, new XElement(Office + "body", spreadsheet)));
            XDocument manifest = new XDocument(new XElement(Manifest + "manifest",
                new XAttribute(XNamespace.Xmlns + "manifest", Manifest), new XAttribute(Manifest + "version", "1.2"),
                new XElement(Manifest + "file-entry", new XAttribute(Manifest + "full-path", "/"),
                    new XAttribute(Manifest + "version", "1.2"), new XAttribute(Manifest + "media-type", "application/vnd.oasis.opendocument.spreadsheet")),
                new XElement(Manifest + "file-entry", new XAttribute(Manifest + "full-path", "content.xml"), new XAttribute(Manifest + "media-type", "text/xml"))));

            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
            using (ZipArchive zip = ZipFile.Open(fileName, ZipArchiveMode.Create))
            {
                // The mimetype entry comes first and uncompressed, so the type can be read without unzipping.
                using (StreamWriter w = new StreamWriter(zip.CreateEntry("mimetype", CompressionLevel.NoCompression).Open(), new UTF8Encoding(false)))
                {
                    w.Write("application/vnd.oasis.opendocument.spreadsheet");
                }
                using (Stream s = zip.CreateEntry("META-INF/manifest.xml").Open())
                {
                    manifest.Save(s);
                }
                using (Stream s = zip.CreateEntry("content.xml").Open())
                {
                    content.Save(s);
                }
            }
        }

        private static string CellStyleName(CellStyle style, XElement styles, Dictionary<string, string> names)
        {
            string name;
            if (names.TryGetValue(style.Key, out name))
            {
                return name;
            }
            name = "ce" + (names.Count + 1);
            names.Add(style.Key, name);
            XElement cellProps = new XElement(Style + "table-cell-properties");
            if (style.FillPattern.Color.HasValue)
            {
                cellProps.Add(new XAttribute(Fo + "background-color", Hex(style.FillPattern.Color.Value)));
            }
            if (style.BorderColor.HasValue)
            {
                cellProps.Add(new XAttribute(Fo + "border", "0.06pt solid " + Hex(style.BorderColor.Value)));
            }
            XElement s = new XElement(Style + "style", new XAttribute(Style + "name", name), new XAttribute(Style + "family", "table-cell"), cellProps);
            if (style.Font.Weight >= 700)
            {
                s.Add(new XElement(Style + "text-properties", new XAttribute(Fo + "font-weight", "bold")));
            }
            styles.Add(s);
            return name;
        }

        private static string Hex(Color c)
        {
            return "#" + c.R.ToString("x2") + c.G.ToString("x2") + c.B.ToString("x2");
        }
    }
}
