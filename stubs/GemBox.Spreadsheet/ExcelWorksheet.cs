// A stand-in for GemBox.Spreadsheet's worksheet model, written for this project (GemBox.Spreadsheet
// is not served by any registry). A worksheet is a list of rows, each a list of cells (value and
// style); reading a cell by position allocates it and the cells before it. Rows and columns can be
// inserted, copied and deleted; AutoFit sets a column's width (in characters) from its longest text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace GemBox.Spreadsheet
{
    public class ExcelWorksheetCollection : IEnumerable<ExcelWorksheet>
    {
        internal readonly List<ExcelWorksheet> List = new List<ExcelWorksheet>();

        public int Count
        {
            get { return List.Count; }
        }

        public ExcelWorksheet this[int index]
        {
            get { return List[index]; }
        }

        /// <summary>
        /// Null when no worksheet has that name.
        /// </summary>
        public ExcelWorksheet this[string name]
        {
            get { return List.Find(w => w.Name == name); }
        }

        /// <summary>
        /// Internal in this stub, whereas GemBox's ExcelWorksheetCollection.Add is public, so only
        /// code inside the stub can add worksheets here.
        /// </summary>
        internal ExcelWorksheet Add(string name)
        {
            ExcelWorksheet ws = new ExcelWorksheet(this, name);
            List.Add(ws);
            return ws;
        }

        internal void Clear()
        {
            List.Clear();
        }

        public IEnumerator<ExcelWorksheet> GetEnumerator()
        {
            return List.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ExcelWorksheet
    {
        private readonly ExcelWorksheetCollection parent;
        internal readonly List<ExcelRow> RowList = new List<ExcelRow>();
        // Column widths in characters; 0 keeps the default width.
        internal readonly List<double> Widths = new List<double>();

        internal ExcelWorksheet(ExcelWorksheetCollection parent, string name)
        {
            this.parent = parent;
            Name = name;
        }

        public string Name { get; private set; }

        public ExcelRowCollection Rows
        {
            get { return new ExcelRowCollection(this); }
        }

        public ExcelColumnCollection Columns
        {
            get { return new ExcelColumnCollection(this); }
        }

        public ExcelCellCollection Cells
        {
            get { return new ExcelCellCollection(this); }
        }

        public void Delete()
        {
            parent.List.Remove(this);
        }

        public int CalculateMaxUsedColumns()
        {
            int max = 0;
            foreach (ExcelRow r in RowList)
            {
                max = Math.Max(max, r.CellList.Count);
            }
            return max;
        }
    }

    public class ExcelRowCollection
    {
        private readonly ExcelWorksheet ws;

        internal ExcelRowCollection(ExcelWorksheet ws)
        {
            this.ws = ws;
        }

        public int Count
        {
            get { return ws.RowList.Count; }
        }

        public ExcelRow this[int index]
        {
            get
            {
                while (ws.RowList.Count <= index)
                {
                    ws.RowList.Add(new ExcelRow(ws));
                }
                return ws.RowList[index];
            }
        }
    }

    public class ExcelRow
    {
        private readonly ExcelWorksheet ws;
        internal readonly List<ExcelCell> CellList = new List<ExcelCell>();

        internal ExcelRow(ExcelWorksheet ws)
        {
            this.ws = ws;
        }

        public CellRange AllocatedCells
        {
            get { return new CellRange(CellList); }
        }

        internal ExcelCell Cell(int column)
        {
            while (CellList.Count <= column)
            {
                CellList.Add(new ExcelCell());
            }
            return CellList[column];
        }

        /// <summary>
        /// Inserts count empty rows before this one.
        /// </summary>
        public void InsertEmpty(int count)
        {
            int index = ws.RowList.IndexOf(this);
            for (int i = 0; i < count; i++)
            {
                ws.RowList.Insert(index, new ExcelRow(ws));
            }
        }

        public void Delete()
        {
            ws.RowList.Remove(this);
        }
    }

    public class CellRange : IEnumerable<ExcelCell>
    {
        private readonly List<ExcelCell> cells;

        internal CellRange(List<ExcelCell> cells)
        {
            this.cells = cells;
        }

        public int Count
        {
            get { return cells.Count; }
        }

        public ExcelCell this[int index]
        {
            get { return cells[index]; }
        }

        public IEnumerator<ExcelCell> GetEnumerator()
        {
            return cells.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ExcelCellCollection
    {
        private readonly ExcelWorksheet ws;

        internal ExcelCellCollection(ExcelWorksheet ws)
        {
            this.ws = ws;
        }

        public ExcelCell this[int row, int column]
        {
            get { return ws.Rows[row].Cell(column); }
        }
    }

    public class ExcelColumnCollection
    {
        private readonly ExcelWorksheet ws;

        internal ExcelColumnCollection(ExcelWorksheet ws)
        {
            this.ws = ws;
        }

        public ExcelColumn this[int index]
        {
            get { return new ExcelColumn(ws, index); }
        }
    }

    public class ExcelColumn
    {
        private readonly ExcelWorksheet ws;
        private readonly int index;

        internal ExcelColumn(ExcelWorksheet ws, int index)
        {
            this.ws = ws;
            this.index = index;
        }

        /// <summary>
        /// The width comes from the character count of the longest text plus two; fonts and cell
        /// styles play no part, unlike GemBox, which measures the rendered text.
        /// </summary>
        public void AutoFit()
        {
            int width = 0;
            foreach (ExcelRow r in ws.RowList)
            {
                if (r.CellList.Count > index)
                {
                    width = Math.Max(width, DelimitedText.ToText(r.CellList[index].Value).Length);
                }
            }
            while (ws.Widths.Count <= index)
            {
                ws.Widths.Add(0);
            }
            ws.Widths[index] = width + 2;
        }

        /// <summary>
        /// Inserts count copies (values and styles) of the source column before this one.
        /// </summary>
        public void InsertCopy(int count, ExcelColumn source)
        {
            int from = source.index;
            double width = from < ws.Widths.Count ? ws.Widths[from] : 0;
            foreach (ExcelRow r in ws.RowList)
            {
                ExcelCell src = from < r.CellList.Count ? r.CellList[from] : null;
                if (src == null && r.CellList.Count <= index)
                {
                    continue;
                }
                while (r.CellList.Count < index)
                {
                    r.CellList.Add(new ExcelCell());
                }
                for (int i = 0; i < count; i++)
                {
                    r.CellList.Insert(index, src == null ? new ExcelCell() : src.Copy());
                }
            }
            while (ws.Widths.Count < index)
            {
                ws.Widths.Add(0);
            }
            for (int i = 0; i < count; i++)
            {
                ws.Widths.Insert(index, width);
            }
        }

        public void Delete()
        {
            foreach (ExcelRow r in ws.RowList)
            {
                if (r.CellList.Count > index)
                {
                    r.CellList.RemoveAt(index);
                }
            }
            if (ws.Widths.Count > index)
            {
                ws.Widths.RemoveAt(index);
            }
        }
    }

    public class ExcelCell
    {
        private CellStyle style;

        /// <summary>
        /// Text, a number (double), true/false or null.
        /// </summary>
        public object Value { get; set; }

        public CellStyle Style
        {
            get { return style ?? (style = new CellStyle()); }
        }

        internal bool HasStyle
        {
            get { return style != null && style.Key != CellStyle.DefaultKey; }
        }

        /// <summary>
        /// Here multipleBorders and lineStyle are ignored and the cell only records lineColor,
        /// which NpoiFormat writes as thin borders on all four sides. GemBox sets just the sides
        /// named in multipleBorders, in the given line style.
        /// </summary>
        public void SetBorders(MultipleBorders multipleBorders, Color lineColor, LineStyle lineStyle)
        {
            Style.BorderColor = lineColor;
        }

        internal ExcelCell Copy()
        {
            ExcelCell c = new ExcelCell();
            c.Value = Value;
            if (style != null)
            {
                c.Style.Font.Weight = style.Font.Weight;
                c.Style.FillPattern.Color = style.FillPattern.Color;
                c.Style.BorderColor = style.BorderColor;
            }
            return c;
        }
    }

    /// <summary>
    /// Bold (font weight 700 and up), a solid fill colour and thin outside borders in one colour.
    /// </summary>
    public class CellStyle
    {
        internal const string DefaultKey = "400//";
        private readonly ExcelFont font = new ExcelFont();
        private readonly ExcelFillPattern fill = new ExcelFillPattern();
        internal Color? BorderColor;

        public ExcelFont Font
        {
            get { return font; }
        }

        public ExcelFillPattern FillPattern
        {
            get { return fill; }
        }

        internal string Key
        {
            get
            {
                return (font.Weight >= 700 ? 700 : 400) + "/" + (fill.Color.HasValue ? fill.Color.Value.ToArgb().ToString() : "")
                    + "/" + (BorderColor.HasValue ? BorderColor.Value.ToArgb().ToString() : "");
            }
        }
    }

    public class ExcelFont
    {
        public int Weight { get; set; } = 400;
    }

    public class ExcelFillPattern
    {
        internal Color? Color;

        public void SetSolid(Color fillColor)
        {
            Color = fillColor;
        }
    }
}
