// Part of the in-memory Excel stand-in (Microsoft.Office.Interop.Excel): the fill of cells
// (Interior), conditional formats and data validation lists. Colours are the host's numbers,
// red + green*256 + blue*65536.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.Excel
{
    public class Interior
    {
        private const double NoFillColor = 16777215;
        private readonly Range _range;
        private object _ownFill;

        internal Interior(Range range)
        {
            _range = range;
        }

        private object Fill
        {
            get
            {
                if (_range == null)
                {
                    return _ownFill;
                }
                List<object> fills = _range.FormatsOf("Fill").Distinct().Take(2).ToList();
                return fills.Count == 1 ? fills[0] : null;
            }
            set
            {
                if (_range == null)
                {
                    _ownFill = value;
                }
                else
                {
                    _range.SetFormat("Fill", value);
                }
            }
        }

        /// <summary>xlNone removes the fill; reading an unfilled cell gives white, as in the host.</summary>
        public dynamic Color
        {
            // Cells with differing fills read as no fill here, so Color gives white, where Excel
            // gives null for such a range.
            get => Fill == null ? NoFillColor : Convert.ToDouble(Fill);
            set => Fill = Convert.ToInt32(value) == (int)Constants.xlNone ? null : (object)Convert.ToInt32(value);
        }

        /// <summary>An index into the host's standard 56-colour palette; xlNone when unfilled.</summary>
        public dynamic ColorIndex
        {
            get
            {
                if (Fill == null)
                {
                    return (int)Constants.xlNone;
                }
                int color = Convert.ToInt32(Fill);
                int Distance(int i) => Math.Abs((Palette[i] & 0xFF) - (color & 0xFF)) + Math.Abs(((Palette[i] >> 8) & 0xFF) - ((color >> 8) & 0xFF)) + Math.Abs((Palette[i] >> 16) - (color >> 16));
                return Enumerable.Range(0, Palette.Length).OrderBy(Distance).First() + 1;
            }
            set
            {
                int index = Convert.ToInt32(value);
                Fill = index == (int)Constants.xlNone || index == (int)XlColorIndex.xlColorIndexAutomatic ? null : (object)Palette[index - 1];
            }
        }

        // The host's default palette, as red + green*256 + blue*65536.
        private static readonly int[] Palette = new[]
        {
            0x000000, 0xFFFFFF, 0xFF0000, 0x00FF00, 0x0000FF, 0xFFFF00, 0xFF00FF, 0x00FFFF,
            0x800000, 0x008000, 0x000080, 0x808000, 0x800080, 0x008080, 0xC0C0C0, 0x808080,
            0x9999FF, 0x993366, 0xFFFFCC, 0xCCFFFF, 0x660066, 0xFF8080, 0x0066CC, 0xCCCCFF,
            0x000080, 0xFF00FF, 0xFFFF00, 0x00FFFF, 0x800080, 0x800000, 0x008080, 0x0000FF,
            0x00CCFF, 0xCCFFFF, 0xCCFFCC, 0xFFFF99, 0x99CCFF, 0xFF99CC, 0xCC99FF, 0xFFCC99,
            0x3366FF, 0x33CCCC, 0x99CC00, 0xFFCC00, 0xFF9900, 0xFF6600, 0x666699, 0x969696,
            0x003366, 0x339966, 0x003300, 0x333300, 0x993300, 0x993366, 0x333399, 0x333333
        }.Select(rgb => (rgb >> 16) | (rgb & 0xFF00) | ((rgb & 0xFF) << 16)).ToArray();
    }

    /// <summary>The conditional formats that apply to a range, in the order they were added.</summary>
    public class FormatConditions : IEnumerable
    {
        private readonly Range _range;

        internal FormatConditions(Range range)
        {
            _range = range;
        }

        private List<FormatCondition> Items =>
            _range.Sheet.Conditions.Where(f => f.AppliesTo.Any(a => _range.AreaList.Any(a.Intersects))).ToList();

        public int Count => Items.Count;

        public FormatCondition this[object Index] => Items[Convert.ToInt32(Index) - 1];

        public FormatCondition Add(XlFormatConditionType Type, object Operator = null, object Formula1 = null, object Formula2 = null)
        {
            // A Formula1 or Formula2 passed as a number rather than a string is kept as null here,
            // while Excel accepts a number.
            var condition = new FormatCondition(_range.AreaList, Type, Operator, Formula1 as string, Formula2 as string);
            _range.Sheet.Conditions.Add(condition);
            return condition;
        }

        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public class FormatCondition
    {
        internal readonly Area[] AppliesTo;

        internal FormatCondition(Area[] appliesTo, XlFormatConditionType type, object op, string formula1, string formula2)
        {
            AppliesTo = appliesTo;
            Type = type;
            Operator = op;
            Formula1 = formula1;
            Formula2 = formula2;
        }

        /// <summary>
        /// These four are internal here, so the add-in cannot read them, while Excel exposes Type,
        /// Operator and both formulas as public read-only properties.
        /// </summary>
        internal XlFormatConditionType Type { get; }
        internal object Operator { get; }
        internal string Formula1 { get; }
        internal string Formula2 { get; }
        public Interior Interior { get; } = new Interior(null);
        public bool StopIfTrue { get; set; }
    }

    /// <summary>A range's data validation; the stand-in keeps list validation (xlValidateList) only.</summary>
    public class Validation
    {
        private const int xlValidateList = 3;
        private readonly Range _range;

        internal Validation(Range range)
        {
            _range = range;
        }

        /// <summary>The first cell's list, its items separated by commas; null when it has none.</summary>
        public string Formula1 => _range.FormatsOf("Validation").First() as string;

        /// <summary>
        /// AlertStyle, Operator and Formula2 are ignored here, while Excel applies them to the new
        /// validation.
        /// </summary>
        public void Add(object Type, object AlertStyle = null, object Operator = null, object Formula1 = null, object Formula2 = null)
        {
            if (Convert.ToInt32(Type) != xlValidateList)
            {
                throw new NotSupportedException("The stand-in keeps list validation only.");
            }
            _range.SetFormat("Validation", Convert.ToString(Formula1));
        }

        public void Delete()
        {
            _range.SetFormat("Validation", null);
        }
    }
}
