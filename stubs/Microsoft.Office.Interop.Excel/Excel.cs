// Stand-in for Microsoft.Office.Interop.Excel: Excel is a host program that can't be had here.
// Only the members CExcelHelper calls. Cells are kept in memory; SaveAs writes the sheet name and then one
// "row<TAB>column<TAB>text" line per filled cell, which Workbooks.Open reads back. Formatting is kept but not saved.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlHAlign { xlHAlignCenter }
    public enum XlLineStyle { xlContinuous, xlDouble }
    public enum XlBorderWeight { xlThin }
    public enum XlColorIndex { xlColorIndexAutomatic }
    public enum XlBordersIndex { xlEdgeTop, xlEdgeBottom }

    public class Application
    {
        public bool DisplayAlerts { get; set; }
        public Workbooks Workbooks { get; } = new Workbooks();
        /// <summary>
        /// Quit does nothing in this stub; in Excel it ends the Excel application.
        /// </summary>
        public void Quit() { }
    }

    public class Workbooks
    {
        public Workbook Add(object template)
        {
            Workbook book = new Workbook();
            book.Worksheets.Add(new Worksheet { Name = "Sheet1" });
            return book;
        }

        public Workbook Open(string fileName)
        {
            string[] lines = File.ReadAllLines(fileName);
            Worksheet sheet = new Worksheet { Name = lines[0] };
            foreach (string[] cell in lines.Skip(1).Select(l => l.Split(new[] { '\t' }, 3)))
                sheet.Values[Tuple.Create(int.Parse(cell[0]), int.Parse(cell[1]))] = cell[2];
            Workbook book = new Workbook();
            book.Worksheets.Add(sheet);
            return book;
        }
    }

    public interface _Workbook
    {
        void Close(object saveChanges, object fileName, object routeWorkbook);
    }

    public class Workbook : _Workbook
    {
        public Sheets Worksheets { get; } = new Sheets();
        /// <summary>
        /// Close ignores its arguments and saves nothing, whereas Excel closes the workbook and can
        /// save it first.
        /// </summary>
        public void Close(object saveChanges, object fileName, object routeWorkbook) { }
    }

    /// <summary>1-based, as in Excel.</summary>
    public class Sheets : List<Worksheet>
    {
        public new Worksheet this[int index] => base[index - 1];
    }

    /// <summary>An indexed property: Worksheet.Range[a, b] and Range.Offset[r, c].</summary>
    public class Indexer
    {
        private readonly Func<object, object, Range> get;
        public Indexer(Func<object, object, Range> get) { this.get = get; }
        public Range this[object a, object b] => get(a, b);
    }

    public interface _Worksheet
    {
        string Name { get; set; }
        Range Cells { get; }
        Indexer Range { get; }
        void SaveAs(string fileName);
    }

    public class Worksheet : _Worksheet
    {
        internal readonly Dictionary<Tuple<int, int>, object> Values = new Dictionary<Tuple<int, int>, object>();
        public string Name { get; set; }
        /// <summary>
        /// Cells is only A1 here, unlike Excel's whole sheet: indexing from it still matches Excel,
        /// but setting its Value2 fills one cell instead of every cell.
        /// </summary>
        public Range Cells => new Range(this, 1, 1, 1, 1);

        // Addresses such as "A3" to ("H3").
        public Indexer Range => new Indexer((a, b) =>
        {
            int[] p = Address((string)a), q = Address((string)b);
            return new Range(this, p[0], p[1], q[0] - p[0] + 1, q[1] - p[1] + 1);
        });

        private static int[] Address(string address)
        {
            string letters = new string(address.TakeWhile(char.IsLetter).ToArray()).ToUpperInvariant();
            return new[] { int.Parse(address.Substring(letters.Length)), letters.Aggregate(0, (n, c) => n * 26 + c - 'A' + 1) };
        }

        public void SaveAs(string fileName)
        {
            File.WriteAllLines(fileName, new[] { Name }.Concat(Values.Where(v => v.Value != null)
                .Select(v => v.Key.Item1 + "\t" + v.Key.Item2 + "\t" + Convert.ToString(v.Value))));
        }
    }

    public class Range
    {
        private readonly Worksheet sheet;
        private readonly int row, column, rows, columns;

        internal Range(Worksheet sheet, int row, int column, int rows, int columns)
        {
            this.sheet = sheet; this.row = row; this.column = column; this.rows = rows; this.columns = columns;
        }

        public Range Cells => this;

        // Cells[r, c] is the cell r rows and c columns in from this range's first cell (1-based).
        public dynamic this[object r, object c]
        {
            get { return new Range(sheet, row + (int)r - 1, column + (int)c - 1, 1, 1); }
            set { new Range(sheet, row + (int)r - 1, column + (int)c - 1, 1, 1).Value2 = value; }
        }

        public Indexer Offset => new Indexer((r, c) => new Range(sheet, row + (int)r, column + (int)c, rows, columns));

        // Setting fills every cell of the range; reading gives the first cell.
        public object Value2
        {
            // For a range of more than one cell, Excel returns a two-dimensional array instead.
            get
            {
                object value;
                sheet.Values.TryGetValue(Tuple.Create(row, column), out value);
                return value;
            }
            set
            {
                for (int r = row; r < row + rows; r++)
                    for (int c = column; c < column + columns; c++)
                        sheet.Values[Tuple.Create(r, c)] = value;
            }
        }

        public object Text => Convert.ToString(Value2);
        public object HorizontalAlignment { get; set; }
        public Interior Interior { get; } = new Interior();
        public Font Font { get; } = new Font();
        public Borders Borders { get; } = new Borders();
        /// <summary>
        /// Merge and BorderAround change nothing here, whereas Excel merges the cells and draws the
        /// border.
        /// </summary>
        public void Merge(object across) { }
        public void BorderAround(object lineStyle, XlBorderWeight weight, XlColorIndex colorIndex, object color) { }
    }

    public class Interior { public object Color { get; set; } }
    public class Font { public object Bold { get; set; } }
    public class Border { public object LineStyle { get; set; } }

    public class Borders : Border
    {
        private readonly Dictionary<XlBordersIndex, Border> edges = new Dictionary<XlBordersIndex, Border>();
        public Border this[XlBordersIndex index] => edges.ContainsKey(index) ? edges[index] : edges[index] = new Border();
    }
}
