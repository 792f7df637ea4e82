// Part of the in-memory Excel stand-in (Microsoft.Office.Interop.Excel): a range, one or more
// rectangles (areas) of a worksheet's cells. What is written through it is stored in the sheet;
// what is read is what the sheet holds. Host indexed properties (Address[..], Offset[..],
// Resize[..], End[..]) are properties returning a small object with an indexer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.Excel
{
    public class Range : IEnumerable
    {
        /// <summary>What the range's items are: cells, rows (Range.Rows) or columns (Range.Columns).</summary>
        internal enum Kind
        {
            Cells,
            Rows,
            Columns
        }

        internal readonly Worksheet Sheet;
        internal readonly Area[] AreaList;
        private readonly Kind _kind;

        internal Range(Worksheet sheet, Area area) : this(sheet, new[] { area })
        {
        }

        internal Range(Worksheet sheet, Area[] areas, Kind kind = Kind.Cells)
        {
            Sheet = sheet;
            AreaList = areas;
            _kind = kind;
        }

        private Area First => AreaList[0];

        private IEnumerable<(int r, int c)> CellsOf(Area a)
        {
            for (int r = a.R1; r <= a.R2; r++)
            {
                for (int c = a.C1; c <= a.C2; c++)
                {
                    yield return (r, c);
                }
            }
        }

        private IEnumerable<(int r, int c)> AllCells => AreaList.SelectMany(CellsOf);

        public Application Application => Sheet.Application;
        public Worksheet Worksheet => Sheet;
        public dynamic Parent => Sheet;
        public int Row => First.R1;
        public int Column => First.C1;

        /// <summary>Cells in all areas; for Rows or Columns, the rows or columns of the first area.</summary>
        public int Count => checked(_kind == Kind.Rows ? First.Rows : _kind == Kind.Columns ? First.Columns : (int)AreaList.Sum(a => a.CellCount));

        public Range Cells => new Range(Sheet, AreaList);
        public Range Rows => new Range(Sheet, AreaList, Kind.Rows);
        public Range Columns => new Range(Sheet, AreaList, Kind.Columns);
        public Range EntireRow => new Range(Sheet, AreaList.Select(a => new Area(a.R1, 1, a.R2, Area.MaxColumn)).ToArray());
        public Range EntireColumn => new Range(Sheet, AreaList.Select(a => new Area(1, a.C1, Area.MaxRow, a.C2)).ToArray());
        public Areas Areas => new Areas(AreaList.Select(a => new Range(Sheet, a)).ToList());

        /// <summary>
        /// An item relative to the range's top left: Cells[row, column], Cells[n] (row by row),
        /// Rows[n] or Columns[n]. Setting it sets the item's value.
        /// </summary>
        public dynamic this[object RowIndex, object ColumnIndex = null]
        {
            get => ItemAt(RowIndex, ColumnIndex);
            set => ItemAt(RowIndex, ColumnIndex).Value = value;
        }

        private Range ItemAt(object rowIndex, object columnIndex)
        {
            int i = Convert.ToInt32(rowIndex);
            if (_kind == Kind.Rows && Xl.IsMissing(columnIndex))
            {
                return new Range(Sheet, new Area(First.R1 + i - 1, First.C1, First.R1 + i - 1, First.C2));
            }
            if (_kind == Kind.Columns && Xl.IsMissing(columnIndex))
            {
                return new Range(Sheet, new Area(First.R1, First.C1 + i - 1, First.R2, First.C1 + i - 1));
            }
            int r, c;
            if (Xl.IsMissing(columnIndex))
            {
                r = First.R1 + (i - 1) / First.Columns;
                c = First.C1 + (i - 1) % First.Columns;
            }
            else
            {
                r = First.R1 + i - 1;
                c = First.C1 + Convert.ToInt32(columnIndex) - 1;
            }
            return new Range(Sheet, new Area(r, c, r, c));
        }

        public IEnumerator GetEnumerator()
        {
            foreach (Area a in AreaList)
            {
                if (_kind == Kind.Rows)
                {
                    for (int r = a.R1; r <= a.R2; r++)
                    {
                        yield return new Range(Sheet, new Area(r, a.C1, r, a.C2));
                    }
                }
                else if (_kind == Kind.Columns)
                {
                    for (int c = a.C1; c <= a.C2; c++)
                    {
                        yield return new Range(Sheet, new Area(a.R1, c, a.R2, c));
                    }
                }
                else
                {
                    foreach (var (r, c) in CellsOf(a))
                    {
                        yield return new Range(Sheet, new Area(r, c, r, c));
                    }
                }
            }
        }

        // ---- contents ----

        /// <summary>A single cell's value, or a 1-based two-dimensional array for the first area.</summary>
        private object Grid(Func<int, int, object> cell)
        {
            if (First.Rows == 1 && First.Columns == 1)
            {
                return cell(First.R1, First.C1);
            }
            var grid = (object[,])Array.CreateInstance(typeof(object), new[] { First.Rows, First.Columns }, new[] { 1, 1 });
            foreach (var (r, c) in CellsOf(First))
            {
                grid[r - First.R1 + 1, c - First.C1 + 1] = cell(r, c);
            }
            return grid;
        }

        /// <summary>
        /// Writes a value into every cell, or an array position by position into each area (cells
        /// beyond the array get #N/A, as in the host). A formula written to several cells has its
        /// relative references moved along, as in the host.
        /// </summary>
        private void Fill(object value)
        {
            foreach (Area a in AreaList)
            {
                if (value is Array array && array.Rank == 2)
                {
                    int r0 = array.GetLowerBound(0), c0 = array.GetLowerBound(1);
                    foreach (var (r, c) in CellsOf(a))
                    {
                        int ar = r0 + r - a.R1, ac = c0 + c - a.C1;
                        Sheet.Write(r, c, ar <= array.GetUpperBound(0) && ac <= array.GetUpperBound(1) ? array.GetValue(ar, ac) : "#N/A");
                    }
                }
                else if (value is string text && text.Length > 1 && text[0] == '=')
                {
                    foreach (var (r, c) in CellsOf(a))
                    {
                        Sheet.Write(r, c, Calc.Shift(text, r - a.R1, c - a.C1));
                    }
                }
                else if (Xl.IsMissing(value) || (value is string empty && empty.Length == 0))
                {
                    foreach (long key in Sheet.Store.Keys.Where(k => a.Contains((int)(k >> 15), (int)(k & 0x7FFF))).ToList())
                    {
                        Sheet.Write((int)(key >> 15), (int)(key & 0x7FFF), null);
                    }
                }
                else
                {
                    foreach (var (r, c) in CellsOf(a))
                    {
                        Sheet.Write(r, c, value);
                    }
                }
            }
        }

        public dynamic Value
        {
            get => Grid((r, c) => Sheet.Read(r, c, false));
            set => Fill(value);
        }

        public dynamic Value2
        {
            get => Grid((r, c) => Sheet.Read(r, c, true));
            set => Fill(value);
        }

        /// <summary>Value2 under the name the add-in's late-bound call uses (the host's names are case-blind).</summary>
        public dynamic value2 => Value2;

        /// <summary>The text a cell shows, formatted by its number format; null when the cells differ.</summary>
        public dynamic Text => Uniform(AllCells.Select(p => Calc.Display(Sheet.Read(p.r, p.c, false), Sheet.GetFormat(p.r, p.c, "NumberFormat") as string)));

        public dynamic Formula
        {
            get => Grid((r, c) => Sheet.FormulaAt(r, c) ?? Calc.Display(Sheet.Read(r, c, false), null));
            set => Fill(value);
        }

        /// <summary>Only plain values or formulas without cell references can be written in R1C1 form here.</summary>
        public dynamic FormulaR1C1
        {
            get => Grid((r, c) => Sheet.FormulaAt(r, c) ?? Calc.Display(Sheet.Read(r, c, false), null));
            set
            {
                if (value is string text && text.StartsWith("=") && System.Text.RegularExpressions.Regex.IsMatch(text, @"[RC]\[?-?\d"))
                {
                    throw new NotSupportedException("The stand-in does not translate R1C1 references.");
                }
                Fill(value);
            }
        }

        public dynamic HasFormula => Uniform(AllCells.Select(p => (object)(Sheet.FormulaAt(p.r, p.c) != null)));

        public dynamic NumberFormat
        {
            get => Uniform(AllCells.Select(p => Sheet.GetFormat(p.r, p.c, "NumberFormat") ?? "General"));
            set => SetFormat("NumberFormat", Convert.ToString(value));
        }

        public dynamic NumberFormatLocal
        {
            get => NumberFormat;
            set => NumberFormat = value;
        }

        /// <summary>The one value all items share, or null when they differ (as the host answers).</summary>
        private static object Uniform(IEnumerable<object> values)
        {
            object first = null;
            bool any = false;
            foreach (object v in values)
            {
                if (!any)
                {
                    first = v;
                    any = true;
                }
                else if (!Equals(first, v))
                {
                    return null;
                }
            }
            return first;
        }

        internal void SetFormat(string prop, object value)
        {
            foreach (Area a in AreaList)
            {
                Sheet.SetFormat(a, prop, value);
            }
        }

        internal IEnumerable<object> FormatsOf(string prop) => AllCells.Select(p => Sheet.GetFormat(p.r, p.c, prop));

        public Interior Interior => new Interior(this);
        public FormatConditions FormatConditions => new FormatConditions(this);
        public Validation Validation => new Validation(this);

        /// <summary>Nothing the add-ins call merges cells, so no cell of the stand-in is merged.</summary>
        public dynamic MergeCells => false;
        public Range MergeArea => this;

        // ---- geometry (points) ----

        internal const double DefaultColumnWidth = 8.43;
        internal const double DefaultRowHeight = 15;

        private double WidthOfColumn(int c) => Convert.ToDouble(Sheet.GetFormat(1, c, "ColumnWidth") ?? DefaultColumnWidth);
        private double HeightOfRow(int r) => Convert.ToDouble(Sheet.GetFormat(r, 1, "RowHeight") ?? DefaultRowHeight);

        // A column width counts characters of the standard font: 7 pixels each plus 5 of padding.
        private static double Points(double width) => width <= 0 ? 0 : (Math.Truncate(width * 7 + 0.5) + 5) * 0.75;

        public dynamic ColumnWidth
        {
            get => Uniform(Enumerable.Range(First.C1, First.Columns).Select(c => (object)WidthOfColumn(c)));
            set
            {
                foreach (Area a in AreaList)
                {
                    Sheet.SetFormat(new Area(1, a.C1, Area.MaxRow, a.C2), "ColumnWidth", Convert.ToDouble(value));
                }
            }
        }

        public dynamic RowHeight
        {
            get => Uniform(Enumerable.Range(First.R1, First.Rows).Select(r => (object)HeightOfRow(r)));
            set
            {
                foreach (Area a in AreaList)
                {
                    Sheet.SetFormat(new Area(a.R1, 1, a.R2, Area.MaxColumn), "RowHeight", Convert.ToDouble(value));
                }
            }
        }

        public dynamic Left => Enumerable.Range(1, First.C1 - 1).Sum(c => Points(WidthOfColumn(c)));
        public dynamic Top => Enumerable.Range(1, First.R1 - 1).Sum(r => HeightOfRow(r));
        public dynamic Width => Enumerable.Range(First.C1, First.Columns).Sum(c => Points(WidthOfColumn(c)));
        public dynamic Height => Enumerable.Range(First.R1, First.Rows).Sum(r => HeightOfRow(r));

        /// <summary>
        /// Fits whole columns to their longest shown text and whole rows to their line count; the
        /// host allows AutoFit on whole rows or columns only.
        /// </summary>
        public void AutoFit()
        {
            foreach (Area a in AreaList)
            {
                bool columns = _kind == Kind.Columns || (a.WholeColumns && _kind != Kind.Rows);
                if (!columns && !(a.WholeRows || _kind == Kind.Rows))
                {
                    throw Xl.Error("AutoFit method of Range class failed");
                }
                var texts = Sheet.Store.Keys
                    .Select(k => (r: (int)(k >> 15), c: (int)(k & 0x7FFF)))
                    .Where(p => columns ? p.c >= a.C1 && p.c <= a.C2 : p.r >= a.R1 && p.r <= a.R2)
                    .Select(p => (p.r, p.c, text: Calc.Display(Sheet.Read(p.r, p.c, false), Sheet.GetFormat(p.r, p.c, "NumberFormat") as string)));
                foreach (var group in texts.GroupBy(t => columns ? t.c : t.r))
                {
                    if (columns)
                    {
                        double chars = group.Max(t => t.text.Split('\n').Max(l => l.Length));
                        Sheet.SetFormat(new Area(1, group.Key, Area.MaxRow, group.Key), "ColumnWidth", Math.Max(chars + 0.71, 0.71));
                    }
                    else
                    {
                        int lines = group.Max(t => t.text.Split('\n').Length);
                        Sheet.SetFormat(new Area(group.Key, 1, group.Key, Area.MaxColumn), "RowHeight", DefaultRowHeight * lines);
                    }
                }
            }
        }

        // ---- addressing ----

        public RangeAddress Address => new RangeAddress(this);

        public string get_Address(object RowAbsolute = null, object ColumnAbsolute = null, object ReferenceStyle = null, object External = null, object RelativeTo = null)
        {
            bool Flag(object o, bool dflt) => Xl.IsMissing(o) ? dflt : Convert.ToBoolean(o);
            bool rowAbs = Flag(RowAbsolute, true), colAbs = Flag(ColumnAbsolute, true);
            bool r1c1 = !Xl.IsMissing(ReferenceStyle) && (XlReferenceStyle)Convert.ToInt32(ReferenceStyle) == XlReferenceStyle.xlR1C1;
            var relative = RelativeTo as Range;
            string text = string.Join(",", AreaList.Select(a => Xl.Format(a, rowAbs, colAbs, r1c1, relative?.Row ?? 1, relative?.Column ?? 1)));
            return Flag(External, false) ? Xl.SheetPrefix(Sheet.Book.Name, Sheet.Name) + text : text;
        }

        /// <summary>The range moved by rows and columns: Offset[rows, columns].</summary>
        public RangeIndexer Offset => new RangeIndexer((dr, dc) =>
        {
            int r = Xl.IsMissing(dr) ? 0 : Convert.ToInt32(dr), c = Xl.IsMissing(dc) ? 0 : Convert.ToInt32(dc);
            return new Range(Sheet, AreaList.Select(a => new Area(a.R1 + r, a.C1 + c, a.R2 + r, a.C2 + c)).ToArray(), _kind);
        });

        /// <summary>The first area resized from its top left: Resize[rows, columns].</summary>
        public RangeIndexer Resize => new RangeIndexer((rows, cols) =>
            new Range(Sheet, new Area(First.R1, First.C1,
                First.R1 + (Xl.IsMissing(rows) ? First.Rows : Convert.ToInt32(rows)) - 1,
                First.C1 + (Xl.IsMissing(cols) ? First.Columns : Convert.ToInt32(cols)) - 1)));

        public RangeIndexer End => new RangeIndexer((direction, unused) => get_End((XlDirection)Convert.ToInt32(direction)));

        /// <summary>
        /// The cell Ctrl+arrow reaches from the top-left cell: the end of the run of filled cells,
        /// or the next filled cell past a gap, or the sheet's edge.
        /// </summary>
        public Range get_End(XlDirection Direction)
        {
            int dr = Direction == XlDirection.xlDown ? 1 : Direction == XlDirection.xlUp ? -1 : 0;
            int dc = Direction == XlDirection.xlToRight ? 1 : Direction == XlDirection.xlToLeft ? -1 : 0;
            int r = First.R1, c = First.C1;
            bool Inside(int rr, int cc) => rr >= 1 && rr <= Area.MaxRow && cc >= 1 && cc <= Area.MaxColumn;
            if (Inside(r + dr, c + dc))
            {
                if (Sheet.HasContent(r, c) && Sheet.HasContent(r + dr, c + dc))
                {
                    while (Inside(r + dr, c + dc) && Sheet.HasContent(r + dr, c + dc))
                    {
                        r += dr;
                        c += dc;
                    }
                }
                else
                {
                    do
                    {
                        r += dr;
                        c += dc;
                    }
                    while (Inside(r + dr, c + dc) && !Sheet.HasContent(r, c));
                }
            }
            return new Range(Sheet, new Area(r, c, r, c));
        }

        /// <summary>The cells holding constants (or formulas), as row runs; the host's error when none.</summary>
        public Range SpecialCells(XlCellType Type, object Value = null)
        {
            if (Type != XlCellType.xlCellTypeConstants && Type != XlCellType.xlCellTypeFormulas)
            {
                throw new NotSupportedException("The stand-in finds constants and formulas only.");
            }
            bool formulas = Type == XlCellType.xlCellTypeFormulas;
            var found = Sheet.Store
                .Where(kv => (kv.Value.Formula != null) == formulas)
                .Select(kv => (r: (int)(kv.Key >> 15), c: (int)(kv.Key & 0x7FFF)))
                .Where(p => AreaList.Any(a => a.Contains(p.r, p.c)))
                .OrderBy(p => p.r).ThenBy(p => p.c).ToList();
            if (found.Count == 0)
            {
                throw Xl.Error("No cells were found.");
            }
            var runs = new List<Area>();
            int start = 0;
            for (int i = 1; i <= found.Count; i++)
            {
                if (i == found.Count || found[i].r != found[i - 1].r || found[i].c != found[i - 1].c + 1)
                {
                    runs.Add(new Area(found[start].r, found[start].c, found[i - 1].r, found[i - 1].c));
                    start = i;
                }
            }
            return new Range(Sheet, runs.ToArray());
        }

        /// <summary>Makes this range the selection of its sheet, which must be the active one.</summary>
        public void Select()
        {
            Application app = Sheet.Application;
            if (app.ActiveWorkbook != Sheet.Book || Sheet.Book.ActiveSheetObject != Sheet)
            {
                throw Xl.Error("Select method of Range class failed");
            }
            Sheet.SelectionRange = this;
            app.RaiseSheetSelectionChange(Sheet, this);
        }
    }

    public class Areas : IEnumerable
    {
        private readonly List<Range> _items;

        internal Areas(List<Range> items)
        {
            _items = items;
        }

        public int Count => _items.Count;

        public Range this[int Index] => _items[Index - 1];

        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    /// <summary>A host indexed property that takes up to two arguments and gives a range.</summary>
    public class RangeIndexer
    {
        private readonly Func<object, object, Range> _get;

        internal RangeIndexer(Func<object, object, Range> get)
        {
            _get = get;
        }

        public Range this[object Arg1, object Arg2 = null] => _get(Arg1, Arg2);
    }

    /// <summary>
    /// Range.Address: Address[rowAbsolute, columnAbsolute, referenceStyle, external, relativeTo].
    /// Read without arguments (late bound) it is the absolute A1 address.
    /// </summary>
    public class RangeAddress
    {
        private readonly Range _range;

        internal RangeAddress(Range range)
        {
            _range = range;
        }

        public string this[object RowAbsolute = null, object ColumnAbsolute = null, object ReferenceStyle = null, object External = null, object RelativeTo = null] =>
            _range.get_Address(RowAbsolute, ColumnAbsolute, ReferenceStyle, External, RelativeTo);

        public static implicit operator string(RangeAddress address) => address?.ToString();

        public override string ToString() => _range.get_Address();

        /// <summary>The string call the add-in makes on the late-bound address.</summary>
        public string Replace(string oldValue, string newValue) => ToString().Replace(oldValue, newValue);
    }
}
