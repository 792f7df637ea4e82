// Part of the in-memory Excel stand-in (Microsoft.Office.Interop.Excel): a worksheet, a sparse
// store of cells (value or formula) with its formats, shapes and selection.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Keeps a sheet's cells sparsely in a dictionary keyed by row and column, each cell a stored
    /// value or a formula worked out only when read. Formats are a list of layers searched from the
    /// newest, so the last one set over a cell wins. Saving writes every row and column from A1 up
    /// to the used range's far corner. Loading passes each cell through Write, so text that reads
    /// as a number comes back as a number.
    /// </summary>
    public class Worksheet
    {
        internal sealed class Cell
        {
            public object Value;
            public string Formula;
        }

        internal sealed class Layer
        {
            public Area Area;
            public string Prop;
            public object Value;
        }

        internal readonly Dictionary<long, Cell> Store = new Dictionary<long, Cell>();
        internal readonly List<Layer> Layers = new List<Layer>();
        internal readonly List<FormatCondition> Conditions = new List<FormatCondition>();
        internal Range SelectionRange;

        internal Worksheet(Workbook workbook, string name)
        {
            Book = workbook;
            Name = name;
            Shapes = new Shapes(this);
            SelectionRange = new Range(this, new Area(1, 1, 1, 1));
        }

        internal Workbook Book { get; }

        public Application Application => Book.Application;
        public dynamic Parent => Book;
        /// <summary>
        /// Any name is accepted here, unlike Excel, which throws for a sheet name that is too long,
        /// holds a forbidden character or repeats another sheet's name.
        /// </summary>
        public string Name { get; set; }
        public Shapes Shapes { get; }

        private static readonly Area All = new Area(1, 1, Area.MaxRow, Area.MaxColumn);

        public Range Cells => new Range(this, All);
        public Range Rows => new Range(this, new[] { All }, Microsoft.Office.Interop.Excel.Range.Kind.Rows);
        public Range Columns => new Range(this, new[] { All }, Microsoft.Office.Interop.Excel.Range.Kind.Columns);

        /// <summary>Range["A1:B2"], Range["A1", "C3"] or Range[cell1, cell2].</summary>
        public RangeIndexer Range => new RangeIndexer((a, b) => GetRange(a, b));

        /// <summary>The smallest rectangle holding every cell with content or a cell format; A1 when none.</summary>
        public Range UsedRange
        {
            get
            {
                int r1 = int.MaxValue, c1 = int.MaxValue, r2 = 0, c2 = 0;
                void Add(int ra, int ca, int rb, int cb)
                {
                    r1 = Math.Min(r1, ra); c1 = Math.Min(c1, ca); r2 = Math.Max(r2, rb); c2 = Math.Max(c2, cb);
                }
                foreach (long key in Store.Keys)
                {
                    Add((int)(key >> 15), (int)(key & 0x7FFF), (int)(key >> 15), (int)(key & 0x7FFF));
                }
                foreach (Layer layer in Layers.Where(l => !l.Area.WholeRows && !l.Area.WholeColumns))
                {
                    Add(layer.Area.R1, layer.Area.C1, layer.Area.R2, layer.Area.C2);
                }
                return r2 == 0 ? new Range(this, new Area(1, 1, 1, 1)) : new Range(this, new Area(r1, c1, r2, c2));
            }
        }

        public void Select(object Replace = null)
        {
            // Replace is ignored here, unlike Excel, where false adds this sheet to the sheets
            // already selected instead of replacing them.
            Activate();
        }

        public void Activate()
        {
            Book.Activate();
            Book.ActiveSheetObject = this;
        }

        internal Range GetRange(object cell1, object cell2)
        {
            Area first = AreaOf(cell1, out List<Area> areas);
            if (Xl.IsMissing(cell2))
            {
                return new Range(this, areas.ToArray());
            }
            return new Range(this, Area.Bounds(first, AreaOf(cell2, out _)));
        }

        private Area AreaOf(object cell, out List<Area> areas)
        {
            if (cell is Range range)
            {
                areas = range.AreaList.ToList();
            }
            else if (cell is string text)
            {
                areas = Xl.Parse(text, out string sheetName);
                if (sheetName != null && !string.Equals(sheetName, Name, StringComparison.OrdinalIgnoreCase))
                {
                    throw Xl.Error();
                }
            }
            else
            {
                throw Xl.Error();
            }
            return areas[0];
        }

        internal static long Key(int row, int column) => ((long)row << 15) | (uint)column;

        internal bool HasContent(int row, int column) => Store.ContainsKey(Key(row, column));

        internal string FormulaAt(int row, int column) =>
            Store.TryGetValue(Key(row, column), out Cell cell) ? cell.Formula : null;

        /// <summary>What a cell holds: the stored value, or the result of its formula.</summary>
        internal object Read(int row, int column, bool value2)
        {
            if (!Store.TryGetValue(Key(row, column), out Cell cell))
            {
                return null;
            }
            object value = cell.Formula != null ? Calc.Evaluate(this, cell.Formula) : cell.Value;
            return value2 && value is DateTime date ? date.ToOADate() : value;
        }

        /// <summary>
        /// Writes a cell as the host does: null or "" empties it, text starting with "=" is a
        /// formula, text that reads as a number becomes a number unless the cell is formatted as
        /// text ("@"), and every number is kept as a double.
        /// </summary>
        internal void Write(int row, int column, object value)
        {
            long key = Key(row, column);
            Book.Saved = false;
            if (Xl.IsMissing(value) || value is DBNull || (value is string empty && empty.Length == 0))
            {
                Store.Remove(key);
                return;
            }
            if (value is string text)
            {
                if (text.Length > 1 && text[0] == '=')
                {
                    Store[key] = new Cell { Formula = text };
                    return;
                }
                if (!"@".Equals(GetFormat(row, column, "NumberFormat"))
                    && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double number))
                {
                    value = number;
                }
            }
            else if (value is Enum || (value is IConvertible && !(value is bool) && !(value is DateTime)))
            {
                value = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            else if (!(value is bool) && !(value is DateTime))
            {
                throw new ArgumentException("The host cannot store a value of type " + value.GetType().Name);
            }
            Store[key] = new Cell { Value = value };
        }

        /// <summary>The cell's format property: the last one set over it, or null.</summary>
        internal object GetFormat(int row, int column, string prop)
        {
            for (int i = Layers.Count - 1; i >= 0; i--)
            {
                if (Layers[i].Prop == prop && Layers[i].Area.Contains(row, column))
                {
                    return Layers[i].Value;
                }
            }
            return null;
        }

        internal void SetFormat(Area area, string prop, object value)
        {
            Book.Saved = false;
            Layers.RemoveAll(l => l.Prop == prop && l.Area.Equals(area));
            Layers.Add(new Layer { Area = area, Prop = prop, Value = value });
        }

        /// <summary>Writes the sheet's cells in the stand-in's text form: rows of tab-separated cells.</summary>
        internal void WriteTo(TextWriter writer)
        {
            writer.WriteLine("#sheet " + Name);
            if (Store.Count == 0)
            {
                return;
            }
            Range used = UsedRange;
            Area a = used.AreaList[0];
            for (int r = 1; r <= a.R2; r++)
            {
                var row = new List<string>();
                for (int c = 1; c <= a.C2; c++)
                {
                    Store.TryGetValue(Key(r, c), out Cell cell);
                    object v = cell == null ? null : cell.Formula ?? cell.Value;
                    string s = v is double d ? d.ToString("R", CultureInfo.InvariantCulture) : v is bool b ? (b ? "TRUE" : "FALSE") : Convert.ToString(v, CultureInfo.InvariantCulture) ?? "";
                    row.Add(s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", ""));
                }
                writer.WriteLine(string.Join("\t", row).TrimEnd('\t'));
            }
        }

        /// <summary>Fills the sheet from one row of the stand-in's text form.</summary>
        internal void ReadRow(int row, string line)
        {
            string[] cells = line.Split('\t');
            for (int c = 0; c < cells.Length; c++)
            {
                string s = cells[c].Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\");
                Write(row, c + 1, s == "TRUE" ? (object)true : s == "FALSE" ? (object)false : s);
            }
        }
    }

    public class Shapes
    {
        private readonly Worksheet _sheet;
        private readonly List<Shape> _items = new List<Shape>();

        internal Shapes(Worksheet sheet)
        {
            _sheet = sheet;
        }

        /// <summary>Places a picture file on the sheet at the given position (points).</summary>
        public Shape AddPicture(string Filename, MsoTriState LinkToFile, MsoTriState SaveWithDocument, double Left, double Top, double Width, double Height)
        {
            if (!File.Exists(Filename))
            {
                throw new FileNotFoundException("The picture file was not found", Filename);
            }
            // Width and Height are not kept and the file is only checked for existence, unlike
            // Excel, which loads the picture and sizes it from them.
            var shape = new Shape { Left = (float)Left, Top = (float)Top };
            _items.Add(shape);
            return shape;
        }
    }

    public class Shape
    {
        public float Left { get; set; }
        public float Top { get; set; }
        public XlPlacement Placement { get; set; } = XlPlacement.xlMoveAndSize;
    }
}
