// A stand-in for GemBox.Spreadsheet's ExcelFile, written for this project (GemBox.Spreadsheet is
// not served by any registry). The workbook is an in-memory grid (see ExcelWorksheet.cs). CSV and
// TSV are read and written here (DelimitedText.cs: quoted fields as in RFC 4180, a number written in
// its plain form becomes a number); SaveCsv writes the first worksheet and closes the writer. XLS
// and XLSX are read and written through NPOI (NpoiFormat.cs), ODS as an OpenDocument package
// (OdsFormat.cs).
using System.Collections.Generic;
using System.IO;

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
            List<List<object>> rows = DelimitedText.Parse(text, csvType == CsvType.TabDelimited ? '\t' : ',');
            for (int r = 0; r < rows.Count; r++)
            {
                for (int c = 0; c < rows[r].Count; c++)
                {
                    ws.Cells[r, c].Value = rows[r][c];
                }
            }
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
                        string s = DelimitedText.Field(cells[c].Value, sep);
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
