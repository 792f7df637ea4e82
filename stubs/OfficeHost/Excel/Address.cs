// Part of the in-memory Excel stand-in (Microsoft.Office.Interop.Excel): cell addresses. An area
// is a rectangle of cells; addresses are read and written in the host's A1 and R1C1 forms.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Keeps a cell rectangle with its corners put in order and checked against the sheet limits;
    /// Xl reads A1-style address text into such rectangles and writes them back in A1 or R1C1 form,
    /// and every bad address raises the host's COMException with code 0x800A03EC.
    /// </summary>
    internal struct Area
    {
        public const int MaxRow = 1048576;
        public const int MaxColumn = 16384;

        public readonly int R1, C1, R2, C2;

        public Area(int r1, int c1, int r2, int c2)
        {
            R1 = Math.Min(r1, r2);
            R2 = Math.Max(r1, r2);
            C1 = Math.Min(c1, c2);
            C2 = Math.Max(c1, c2);
            if (R1 < 1 || C1 < 1 || R2 > MaxRow || C2 > MaxColumn)
            {
                throw Xl.Error();
            }
        }

        public int Rows => R2 - R1 + 1;
        public int Columns => C2 - C1 + 1;
        public long CellCount => (long)Rows * Columns;
        public bool WholeRows => C1 == 1 && C2 == MaxColumn;
        public bool WholeColumns => R1 == 1 && R2 == MaxRow;

        public bool Contains(int r, int c) => r >= R1 && r <= R2 && c >= C1 && c <= C2;

        public bool Intersects(Area o) => o.R1 <= R2 && o.R2 >= R1 && o.C1 <= C2 && o.C2 >= C1;

        public static Area Bounds(Area a, Area b) =>
            new Area(Math.Min(a.R1, b.R1), Math.Min(a.C1, b.C1), Math.Max(a.R2, b.R2), Math.Max(a.C2, b.C2));
    }

    internal static class Xl
    {
        /// <summary>The error the host raises for a bad address or a failed call.</summary>
        public static COMException Error(string message = "Exception from HRESULT: 0x800A03EC")
        {
            return new COMException(message, unchecked((int)0x800A03EC));
        }

        public static bool IsMissing(object o) => o == null || o is System.Reflection.Missing;

        public static string ColumnLetters(int column)
        {
            string s = "";
            for (int n = column; n > 0; n = (n - 1) / 26)
            {
                s = (char)('A' + (n - 1) % 26) + s;
            }
            return s;
        }

        public static int ColumnNumber(string letters)
        {
            int n = 0;
            foreach (char ch in letters.ToUpperInvariant())
            {
                n = n * 26 + (ch - 'A' + 1);
            }
            return n;
        }

        private static readonly Regex CellRef = new Regex(@"^\$?([A-Za-z]{1,3})\$?(\d{1,7})$");
        private static readonly Regex ColRef = new Regex(@"^\$?([A-Za-z]{1,3})$");
        private static readonly Regex RowRef = new Regex(@"^\$?(\d{1,7})$");

        /// <summary>
        /// Reads "A1", "$A$1:B3", "A:C", "2:5" or a comma list of them, each optionally after
        /// "Sheet!" or "'Sheet name'!". Throws the host's error for anything else.
        /// </summary>
        public static List<Area> Parse(string text, out string sheetName)
        {
            sheetName = null;
            var areas = new List<Area>();
            if (string.IsNullOrWhiteSpace(text))
            {
                throw Error();
            }
            foreach (string rawPart in text.Split(','))
            {
                string part = rawPart.Trim();
                int bang = part.LastIndexOf('!');
                if (bang >= 0)
                {
                    string name = part.Substring(0, bang).Trim();
                    if (name.Length > 1 && name[0] == '\'' && name[name.Length - 1] == '\'')
                    {
                        name = name.Substring(1, name.Length - 2).Replace("''", "'");
                    }
                    name = Regex.Replace(name, @"^\[[^\]]*\]", "");
                    if (sheetName != null && !string.Equals(sheetName, name, StringComparison.OrdinalIgnoreCase))
                    {
                        throw Error();
                    }
                    sheetName = name;
                    part = part.Substring(bang + 1);
                }
                string[] ends = part.Split(':');
                if (ends.Length == 1)
                {
                    Match m = CellRef.Match(ends[0]);
                    if (!m.Success)
                    {
                        throw Error();
                    }
                    int r = int.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture);
                    int c = ColumnNumber(m.Groups[1].Value);
                    areas.Add(new Area(r, c, r, c));
                }
                else if (ends.Length == 2)
                {
                    Match a = CellRef.Match(ends[0]), b = CellRef.Match(ends[1]);
                    if (a.Success && b.Success)
                    {
                        areas.Add(new Area(int.Parse(a.Groups[2].Value, CultureInfo.InvariantCulture), ColumnNumber(a.Groups[1].Value),
                            int.Parse(b.Groups[2].Value, CultureInfo.InvariantCulture), ColumnNumber(b.Groups[1].Value)));
                    }
                    else if (ColRef.IsMatch(ends[0]) && ColRef.IsMatch(ends[1]))
                    {
                        areas.Add(new Area(1, ColumnNumber(ColRef.Match(ends[0]).Groups[1].Value),
                            Area.MaxRow, ColumnNumber(ColRef.Match(ends[1]).Groups[1].Value)));
                    }
                    else if (RowRef.IsMatch(ends[0]) && RowRef.IsMatch(ends[1]))
                    {
                        areas.Add(new Area(int.Parse(RowRef.Match(ends[0]).Groups[1].Value, CultureInfo.InvariantCulture), 1,
                            int.Parse(RowRef.Match(ends[1]).Groups[1].Value, CultureInfo.InvariantCulture), Area.MaxColumn));
                    }
                    else
                    {
                        throw Error();
                    }
                }
                else
                {
                    throw Error();
                }
            }
            return areas;
        }

        /// <summary>One area in A1 form ("$A$1:$B$2", "$1:$3", "$A:$C") or R1C1 form.</summary>
        public static string Format(Area a, bool rowAbs, bool colAbs, bool r1c1, int relRow, int relCol)
        {
            string Row(int r) => r1c1 ? (rowAbs ? "R" + r : (r == relRow ? "R" : "R[" + (r - relRow) + "]")) : (rowAbs ? "$" : "") + r;
            string Col(int c) => r1c1 ? (colAbs ? "C" + c : (c == relCol ? "C" : "C[" + (c - relCol) + "]")) : (colAbs ? "$" : "") + ColumnLetters(c);
            if (a.WholeRows)
            {
                return r1c1 ? Row(a.R1) + (a.Rows > 1 ? ":" + Row(a.R2) : "") : Row(a.R1) + ":" + Row(a.R2);
            }
            if (a.WholeColumns)
            {
                return r1c1 ? Col(a.C1) + (a.Columns > 1 ? ":" + Col(a.C2) : "") : Col(a.C1) + ":" + Col(a.C2);
            }
            string first = r1c1 ? Row(a.R1) + Col(a.C1) : Col(a.C1) + Row(a.R1);
            if (a.R1 == a.R2 && a.C1 == a.C2)
            {
                return first;
            }
            return first + ":" + (r1c1 ? Row(a.R2) + Col(a.C2) : Col(a.C2) + Row(a.R2));
        }

        /// <summary>A sheet name as it stands before "!", quoted where it needs quotes.</summary>
        public static string SheetPrefix(string workbookName, string sheetName)
        {
            string name = (workbookName != null ? "[" + workbookName + "]" : "") + sheetName;
            return Regex.IsMatch(name, @"^[A-Za-z0-9_\[\]\.]+$") ? name + "!" : "'" + name.Replace("'", "''") + "'!";
        }
    }
}
