// Part of the stand-in for GemBox.Spreadsheet, written for this project: reads and writes XLS and
// XLSX through NPOI. Values (text, numbers, true/false; formulas as their last values), bold, solid
// fill colours and thin borders are carried both ways; column widths set by AutoFit are written.
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace GemBox.Spreadsheet
{
    internal static class NpoiFormat
    {
        internal static void Load(ExcelFile file, string fileName, bool xlsx)
        {
            IWorkbook wb;
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                wb = xlsx ? (IWorkbook)new XSSFWorkbook(fs) : new HSSFWorkbook(fs);
            }
            file.Worksheets.Clear();
            for (int s = 0; s < wb.NumberOfSheets; s++)
            {
                ISheet sheet = wb.GetSheetAt(s);
                ExcelWorksheet ws = file.Worksheets.Add(sheet.SheetName);
                for (int r = 0; r <= sheet.LastRowNum; r++)
                {
                    IRow row = sheet.GetRow(r);
                    for (int c = 0; row != null && c < row.LastCellNum; c++)
                    {
                        ICell cell = row.GetCell(c);
                        if (cell == null)
                        {
                            continue;
                        }
                        ExcelCell ec = ws.Cells[r, c];
                        CellType type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
                        if (type == CellType.Numeric) ec.Value = cell.NumericCellValue;
                        else if (type == CellType.String) ec.Value = cell.StringCellValue;
                        else if (type == CellType.Boolean) ec.Value = cell.BooleanCellValue;
                        ReadStyle(wb, cell.CellStyle, ec);
                    }
                }
            }
        }

        private static void ReadStyle(IWorkbook wb, ICellStyle st, ExcelCell ec)
        {
            if (st.GetFont(wb).IsBold)
            {
                ec.Style.Font.Weight = 700;
            }
            if (st.FillPattern == FillPattern.SolidForeground)
            {
                ec.Style.FillPattern.SetSolid(ToColor(wb, st.FillForegroundColorColor, st.FillForegroundColor));
            }
            if (st.BorderTop == BorderStyle.Thin && st.BorderBottom == BorderStyle.Thin && st.BorderLeft == BorderStyle.Thin && st.BorderRight == BorderStyle.Thin)
            {
                IColor border = st is XSSFCellStyle ? ((XSSFCellStyle)st).TopBorderXSSFColor : null;
                ec.Style.BorderColor = ToColor(wb, border, st.TopBorderColor);
            }
        }

        private static Color ToColor(IWorkbook wb, IColor color, short index)
        {
            byte[] rgb = color == null ? null : color.RGB;
            if (rgb == null && wb is HSSFWorkbook)
            {
                NPOI.HSSF.Util.HSSFColor c = ((HSSFWorkbook)wb).GetCustomPalette().GetColor(index);
                rgb = c == null ? null : c.RGB;
            }
            return rgb == null ? Color.Black : Color.FromArgb(rgb[0], rgb[1], rgb[2]);
        }

        internal static void Save(ExcelFile file, string fileName, bool xlsx)
        {
            IWorkbook wb = xlsx ? (IWorkbook)new XSSFWorkbook() : new HSSFWorkbook();
            Dictionary<string, ICellStyle> styles = new Dictionary<string, ICellStyle>();
            foreach (ExcelWorksheet ws in file.Worksheets)
            {
                ISheet sheet = wb.CreateSheet(ws.Name);
                for (int r = 0; r < ws.RowList.Count; r++)
                {
                    IRow row = sheet.CreateRow(r);
                    List<ExcelCell> cells = ws.RowList[r].CellList;
                    for (int c = 0; c < cells.Count; c++)
                    {
                        ExcelCell ec = cells[c];
                        if (ec.Value == null && !ec.HasStyle)
                        {
                            continue;
                        }
                        ICell cell = row.CreateCell(c);
                        if (ec.Value is double) cell.SetCellValue((double)ec.Value);
                        else if (ec.Value is bool) cell.SetCellValue((bool)ec.Value);
                        else if (ec.Value != null) cell.SetCellValue(ec.Value.ToString());
                        if (ec.HasStyle)
                        {
                            ICellStyle st;
                            if (!styles.TryGetValue(ec.Style.Key, out st))
                            {
                                st = CreateStyle(wb, ec.Style);
                                styles.Add(ec.Style.Key, st);
                            }
                            cell.CellStyle = st;
                        }
                    }
                }
                for (int c = 0; c < ws.Widths.Count; c++)
                {
                    if (ws.Widths[c] > 0)
                    {
                        sheet.SetColumnWidth(c, (int)(System.Math.Min(ws.Widths[c], 255) * 256));
                    }
                }
            }
            using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                wb.Write(fs);
            }
        }

        private static ICellStyle CreateStyle(IWorkbook wb, CellStyle style)
        {
            ICellStyle st = wb.CreateCellStyle();
            if (style.Font.Weight >= 700)
            {
                IFont font = wb.CreateFont();
                font.IsBold = true;
                st.SetFont(font);
            }
            if (style.FillPattern.Color.HasValue)
            {
                Color c = style.FillPattern.Color.Value;
                st.FillPattern = FillPattern.SolidForeground;
                if (st is XSSFCellStyle)
                {
                    ((XSSFCellStyle)st).SetFillForegroundColor(new XSSFColor(new byte[] { c.R, c.G, c.B }));
                }
                else
                {
                    st.FillForegroundColor = ((HSSFWorkbook)wb).GetCustomPalette().FindSimilarColor(c.R, c.G, c.B).Indexed;
                }
            }
            if (style.BorderColor.HasValue)
            {
                Color c = style.BorderColor.Value;
                st.BorderTop = st.BorderBottom = st.BorderLeft = st.BorderRight = BorderStyle.Thin;
                if (st is XSSFCellStyle)
                {
                    XSSFColor xc = new XSSFColor(new byte[] { c.R, c.G, c.B });
                    XSSFCellStyle xst = (XSSFCellStyle)st;
                    xst.SetTopBorderColor(xc);
                    xst.SetBottomBorderColor(xc);
                    xst.SetLeftBorderColor(xc);
                    xst.SetRightBorderColor(xc);
                }
                else
                {
                    short index = ((HSSFWorkbook)wb).GetCustomPalette().FindSimilarColor(c.R, c.G, c.B).Indexed;
                    st.TopBorderColor = st.BottomBorderColor = st.LeftBorderColor = st.RightBorderColor = index;
                }
            }
            return st;
        }
    }
}
