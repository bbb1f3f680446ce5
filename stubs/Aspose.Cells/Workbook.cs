// A stand-in for Aspose.Cells, written for this project (Aspose.Cells needs a paid licence key and
// is not used here). A Workbook is an in-memory grid of cell values (text, number, true/false) per
// worksheet. Workbook(path) loads xls and xlsx through NPOI, csv and tsv (by the file's extension)
// as delimited text (DelimitedText.cs, shared with the GemBox.Spreadsheet stand-in); any other input
// throws CellsException. Save writes csv and tsv (the first worksheet), html (a table per
// worksheet), xls and xlsx through NPOI, and the first worksheet's cells as csv text for the
// formats that need a renderer or that no served package writes (dif, mhtml, ods, pdf, svg, tiff,
// xlsb, xlsm, xml, xps). Styles, formulas (their last values are kept) and charts are not carried.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace Aspose.Cells
{
    public class Workbook
    {
        private readonly List<string> names = new List<string>();
        private readonly List<List<List<object>>> sheets = new List<List<List<object>>>();

        public Workbook(string file)
        {
            byte[] data = File.ReadAllBytes(file);
            string ext = Path.GetExtension(file).ToLowerInvariant();
            if (data.Length > 3 && data[0] == 0xD0 && data[1] == 0xCF && data[2] == 0x11 && data[3] == 0xE0)
            {
                LoadNpoi(() => new HSSFWorkbook(new MemoryStream(data)));
            }
            else if (data.Length > 1 && data[0] == 'P' && data[1] == 'K')
            {
                LoadNpoi(() => new XSSFWorkbook(new MemoryStream(data)));
            }
            else if (ext == ".csv" || ext == ".tsv")
            {
                string text = new StreamReader(new MemoryStream(data), Encoding.UTF8, true).ReadToEnd();
                names.Add("Sheet1");
                sheets.Add(DelimitedText.Parse(text, ext == ".tsv" ? '\t' : ','));
            }
            else
            {
                throw new CellsException("The file format is not supported: " + file);
            }
        }

        private void LoadNpoi(Func<IWorkbook> open)
        {
            IWorkbook wb;
            try
            {
                wb = open();
            }
            catch (Exception e)
            {
                throw new CellsException("The file is not a workbook: " + e.Message);
            }
            for (int s = 0; s < wb.NumberOfSheets; s++)
            {
                ISheet sheet = wb.GetSheetAt(s);
                List<List<object>> rows = new List<List<object>>();
                for (int r = 0; r <= sheet.LastRowNum; r++)
                {
                    List<object> cells = new List<object>();
                    IRow row = sheet.GetRow(r);
                    for (int c = 0; row != null && c < row.LastCellNum; c++)
                    {
                        ICell cell = row.GetCell(c);
                        CellType type = cell == null ? CellType.Blank : cell.CellType;
                        if (type == CellType.Formula)
                        {
                            type = cell.CachedFormulaResultType;
                        }
                        switch (type)
                        {
                            case CellType.Numeric: cells.Add(cell.NumericCellValue); break;
                            case CellType.String: cells.Add(cell.StringCellValue); break;
                            case CellType.Boolean: cells.Add(cell.BooleanCellValue); break;
                            default: cells.Add(null); break;
                        }
                    }
                    rows.Add(cells);
                }
                names.Add(sheet.SheetName);
                sheets.Add(rows);
            }
        }

        public void Save(string fileName, SaveFormat saveFormat)
        {
            switch (saveFormat)
            {
                case SaveFormat.Excel97To2003:
                    SaveNpoi(fileName, new HSSFWorkbook());
                    break;
                case SaveFormat.Excel2007Xlsx:
                    SaveNpoi(fileName, new XSSFWorkbook());
                    break;
                case SaveFormat.HTML:
                    Save(fileName, new HtmlSaveOptions());
                    break;
                case SaveFormat.TabDelimited:
                    SaveDelimited(fileName, '\t');
                    break;
                // PDF, ODS and the other formats get the first sheet as CSV text here;
                // Aspose.Cells writes the real format.
                default:
                    SaveDelimited(fileName, ',');
                    break;
            }
        }

        public void Save(string fileName, HtmlSaveOptions saveOptions)
        {
            StringBuilder html = new StringBuilder();
            html.Append("<html>\n<head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=")
                .Append(saveOptions.Encoding.WebName).Append("\" /></head>\n<body>\n");
            for (int s = 0; s < sheets.Count; s++)
            {
                html.Append("<table border=\"1\" title=\"").Append(WebUtility.HtmlEncode(names[s])).Append("\">\n");
                foreach (List<object> row in sheets[s])
                {
                    html.Append("<tr>");
                    foreach (object v in row)
                    {
                        html.Append("<td>").Append(WebUtility.HtmlEncode(DelimitedText.ToText(v))).Append("</td>");
                    }
                    html.Append("</tr>\n");
                }
                html.Append("</table>\n");
            }
            html.Append("</body>\n</html>\n");
            File.WriteAllText(fileName, html.ToString(), saveOptions.Encoding);
        }

        private void SaveDelimited(string fileName, char sep)
        {
            StringBuilder text = new StringBuilder();
            foreach (List<object> row in sheets.Count > 0 ? sheets[0] : new List<List<object>>())
            {
                for (int c = 0; c < row.Count; c++)
                {
                    text.Append(c > 0 ? sep.ToString() : "").Append(DelimitedText.Field(row[c], sep));
                }
                text.Append("\r\n");
            }
            File.WriteAllText(fileName, text.ToString(), new UTF8Encoding(false));
        }

        /// <summary>
        /// Only values are written, with no styles or formulas; Aspose.Cells keeps both.
        /// </summary>
        private void SaveNpoi(string fileName, IWorkbook wb)
        {
            for (int s = 0; s < sheets.Count; s++)
            {
                ISheet sheet = wb.CreateSheet(names[s]);
                for (int r = 0; r < sheets[s].Count; r++)
                {
                    IRow row = sheet.CreateRow(r);
                    for (int c = 0; c < sheets[s][r].Count; c++)
                    {
                        object v = sheets[s][r][c];
                        if (v is double) row.CreateCell(c).SetCellValue((double)v);
                        else if (v is bool) row.CreateCell(c).SetCellValue((bool)v);
                        else if (v != null) row.CreateCell(c).SetCellValue((string)v);
                    }
                }
            }
            using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                wb.Write(fs);
            }
        }
    }
}
