// A stand-in for GemBox.Spreadsheet's ExcelFile, written for this project (GemBox.Spreadsheet is
// not served by any registry). The workbook is an in-memory grid (see ExcelWorksheet.cs). CSV and
// TSV are read and written here: quoted fields as in RFC 4180, a number written in its plain form
// becomes a number; SaveCsv writes the first worksheet and closes the writer. XLS and XLSX are read
// and written through NPOI (NpoiFormat.cs), ODS as an OpenDocument package (OdsFormat.cs).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace GemBox.Spreadsheet
{
    public class ExcelFile
    {
        private readonly ExcelWorksheetCollection worksheets = new ExcelWorksheetCollection();

        public ExcelWorksheetCollection Worksheets
        {
            get { return worksheets; }
        }

        public void LoadCsv(TextReader reader, CsvType csvType)
        {
            string text = reader.ReadToEnd();
            reader.Close();
            worksheets.Clear();
            ExcelWorksheet ws = worksheets.Add("Sheet1");
            char sep = csvType == CsvType.TabDelimited ? '\t' : ',';
            StringBuilder field = new StringBuilder();
            bool quoted = false;
            int row = 0, col = 0;
            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];
                if (quoted)
                {
                    if (ch == '"' && i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
                    else if (ch == '"') quoted = false;
                    else field.Append(ch);
                }
                else if (ch == '"') quoted = true;
                else if (ch == sep) { ws.Cells[row, col++].Value = ToValue(field.ToString()); field.Clear(); }
                else if (ch == '\n' || ch == '\r')
                {
                    if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                    ws.Cells[row++, col].Value = ToValue(field.ToString());
                    field.Clear();
                    col = 0;
                }
                else field.Append(ch);
            }
            if (field.Length > 0 || col > 0)
            {
                ws.Cells[row, col].Value = ToValue(field.ToString());
            }
        }

        private static object ToValue(string s)
        {
            double d;
            if (s.Length == 0)
            {
                return null;
            }
            if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d) && ToText(d) == s)
            {
                return d;
            }
            return s;
        }

        internal static string ToText(object v)
        {
            if (v is double)
            {
                return ((double)v).ToString("R", CultureInfo.InvariantCulture);
            }
            if (v is bool)
            {
                return (bool)v ? "TRUE" : "FALSE";
            }
            return v == null ? "" : v.ToString();
        }

        public void SaveCsv(TextWriter writer, CsvType csvType)
        {
            char sep = csvType == CsvType.TabDelimited ? '\t' : ',';
            if (worksheets.Count > 0)
            {
                ExcelWorksheet ws = worksheets[0];
                for (int r = 0; r < ws.Rows.Count; r++)
                {
                    List<ExcelCell> cells = ws.Rows[r].CellList;
                    for (int c = 0; c < cells.Count; c++)
                    {
                        string s = ToText(cells[c].Value);
                        if (s.IndexOf(sep) >= 0 || s.IndexOf('"') >= 0 || s.IndexOf('\n') >= 0 || s.IndexOf('\r') >= 0)
                        {
                            s = "\"" + s.Replace("\"", "\"\"") + "\"";
                        }
                        writer.Write(c > 0 ? sep + s : s);
                    }
                    writer.Write("\r\n");
                }
            }
            writer.Close();
        }

        public void LoadXls(string fileName, XlsOptions options)
        {
            NpoiFormat.Load(this, fileName, false);
        }

        public void LoadXlsx(string fileName, XlsxOptions options)
        {
            NpoiFormat.Load(this, fileName, true);
        }

        public void LoadOds(string fileName, OdsOptions options)
        {
            OdsFormat.Load(this, fileName);
        }

        public void SaveXls(string fileName)
        {
            NpoiFormat.Save(this, fileName, false);
        }

        public void SaveXlsx(string fileName)
        {
            NpoiFormat.Save(this, fileName, true);
        }

        public void SaveOds(string fileName)
        {
            OdsFormat.Save(this, fileName);
        }
    }
}
