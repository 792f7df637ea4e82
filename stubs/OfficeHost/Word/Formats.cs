// Part of the in-memory Word stand-in (Microsoft.Office.Interop.Word): fonts, paragraph formats
// and styles. A character's format is its own setting, else its character style's, else its
// paragraph style's (and that style's base), else the host's default. Reading a format over
// characters that differ gives the host's "undefined" value 9999999.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Word
{
    internal static class Fmt
    {
        public const int Undefined = 9999999;

        public static readonly Dictionary<string, object> Defaults = new Dictionary<string, object>
        {
            ["Name"] = "Calibri", ["Size"] = 11f, ["Bold"] = 0, ["Italic"] = 0, ["Underline"] = WdUnderline.wdUnderlineNone,
            ["StrikeThrough"] = 0, ["Color"] = WdColor.wdColorAutomatic,
            ["P.Alignment"] = WdParagraphAlignment.wdAlignParagraphLeft, ["P.LineSpacing"] = 12f, ["P.LineSpacingRule"] = WdLineSpacing.wdLineSpaceSingle,
            ["P.SpaceBefore"] = 0f, ["P.SpaceAfter"] = 0f, ["P.SpaceBeforeAuto"] = 0, ["P.SpaceAfterAuto"] = 0,
            ["P.FirstLineIndent"] = 0f, ["P.CharacterUnitFirstLineIndent"] = 0f, ["P.CharacterUnitLeftIndent"] = 0f, ["P.CharacterUnitRightIndent"] = 0f,
            ["P.OutlineLevel"] = 10, ["P.KeepTogether"] = 0, ["P.LineUnitBefore"] = 0f, ["P.LineUnitAfter"] = 0f,
            ["P.Border" + (int)WdBorderType.wdBorderBottom] = WdLineStyle.wdLineStyleNone, ["P.Border" + (int)WdBorderType.wdBorderTop] = WdLineStyle.wdLineStyleNone,
            ["P.Border" + (int)WdBorderType.wdBorderLeft] = WdLineStyle.wdLineStyleNone, ["P.Border" + (int)WdBorderType.wdBorderRight] = WdLineStyle.wdLineStyleNone
        };

        public static T To<T>(object value)
        {
            if (typeof(T).IsEnum)
            {
                return (T)Enum.ToObject(typeof(T), Convert.ToInt32(value));
            }
            return (T)Convert.ChangeType(value, typeof(T));
        }
    }

    /// <summary>Where a font or paragraph format reads and writes: a range's characters, a style, or a bag of its own.</summary>
    public abstract class FormatTarget
    {
        private protected readonly Range TargetRange;
        private protected readonly Style TargetStyle;
        private protected readonly Dictionary<string, object> Bag;

        private protected FormatTarget(Range range, Style style, Dictionary<string, object> bag)
        {
            TargetRange = range;
            TargetStyle = style;
            Bag = bag;
        }

        /// <summary>The characters (fonts) or paragraph marks (paragraph formats) a range format covers.</summary>
        private protected abstract IEnumerable<int> Positions();

        private protected T Get<T>(string key)
        {
            if (TargetRange == null)
            {
                return Fmt.To<T>((TargetStyle != null ? TargetStyle.Resolve(key) : Bag.TryGetValue(key, out object v) ? v : null) ?? Fmt.Defaults[key]);
            }
            List<object> values = Positions().Select(i => Resolve(TargetRange, i, key)).Distinct().Take(2).ToList();
            return Fmt.To<T>(values.Count == 1 ? values[0] : Fmt.Undefined);
        }

        private static object Resolve(Range range, int i, string key)
        {
            Dictionary<string, object> own = range.S.Props[i];
            if (own.TryGetValue(key, out object v))
            {
                return v;
            }
            if (own.TryGetValue("CStyle", out object cs) && ((Style)cs).Resolve(key) is object fromChar && !((Style)cs).Deleted)
            {
                return fromChar;
            }
            return range.S.Doc.ParagraphStyle(range.S, i).Resolve(key) ?? Fmt.Defaults[key];
        }

        private protected void Set(string key, object value)
        {
            if (TargetRange == null)
            {
                (TargetStyle?.Props ?? Bag)[key] = value;
                return;
            }
            TargetRange.S.Doc.BeforeChange(TargetRange.S);
            foreach (int i in Positions())
            {
                TargetRange.S.Props[i][key] = value;
            }
        }

        /// <summary>
        /// Copies the other format's settings of this kind (font or paragraph) here, as assigning
        /// a Font or ParagraphFormat object does; a setting that differs over the other's text is
        /// left as it is.
        /// </summary>
        internal void CopyFrom(FormatTarget other)
        {
            bool paragraph = this is ParagraphFormat;
            foreach (string key in Fmt.Defaults.Keys.Where(k => k.StartsWith("P.") == paragraph))
            {
                object value = other.Get<object>(key);
                if (!(value is int i && i == Fmt.Undefined))
                {
                    Set(key, value);
                }
            }
        }

        private protected void Clear(Func<string, bool> which)
        {
            if (TargetRange == null)
            {
                Dictionary<string, object> bag = TargetStyle?.Props ?? Bag;
                foreach (string key in bag.Keys.Where(which).ToList())
                {
                    bag.Remove(key);
                }
                return;
            }
            TargetRange.S.Doc.BeforeChange(TargetRange.S);
            foreach (int i in Positions())
            {
                foreach (string key in TargetRange.S.Props[i].Keys.Where(which).ToList())
                {
                    TargetRange.S.Props[i].Remove(key);
                }
            }
        }
    }

    public class Font : FormatTarget
    {
        internal Font(Range range) : base(range, null, null)
        {
        }

        internal Font(Style style) : base(null, style, null)
        {
        }

        internal Font(Dictionary<string, object> bag) : base(null, null, bag)
        {
        }

        internal Dictionary<string, object> Settings => Bag;

        private protected override IEnumerable<int> Positions() =>
            TargetRange.End > TargetRange.Start ? Enumerable.Range(TargetRange.Start, TargetRange.End - TargetRange.Start) : new[] { TargetRange.Start };

        public string Name { get => Get<string>("Name"); set => Set("Name", value); }
        public float Size { get => Get<float>("Size"); set => Set("Size", value); }
        public int Bold { get => Get<int>("Bold"); set => Set("Bold", value); }
        public int Italic { get => Get<int>("Italic"); set => Set("Italic", value); }
        public WdUnderline Underline { get => Get<WdUnderline>("Underline"); set => Set("Underline", value); }
        public int StrikeThrough { get => Get<int>("StrikeThrough"); set => Set("StrikeThrough", value); }
        public WdColor Color { get => Get<WdColor>("Color"); set => Set("Color", value); }

        /// <summary>The text colour as red + green*256 + blue*65536 (the same setting as Color).</summary>
        public ColorFormat TextColor => new ColorFormat(() => (int)Color, rgb => Color = (WdColor)rgb);

        public FillFormat Fill => new FillFormat(TextColor);

        /// <summary>Removes the characters' own font settings, leaving their styles'.</summary>
        public void Reset() => Clear(k => !k.StartsWith("P.") && k != "CStyle");
    }

    public class ParagraphFormat : FormatTarget
    {
        internal ParagraphFormat(Range range) : base(range, null, null)
        {
        }

        internal ParagraphFormat(Style style) : base(null, style, null)
        {
        }

        private protected override IEnumerable<int> Positions() =>
            TargetRange.S.ParagraphSpans(TargetRange.Start, TargetRange.End).Select(p => TargetRange.S.MarkAt(p.start));

        public WdParagraphAlignment Alignment { get => Get<WdParagraphAlignment>("P.Alignment"); set => Set("P.Alignment", value); }
        public float LineSpacing { get => Get<float>("P.LineSpacing"); set => Set("P.LineSpacing", value); }
        public WdLineSpacing LineSpacingRule { get => Get<WdLineSpacing>("P.LineSpacingRule"); set => Set("P.LineSpacingRule", value); }
        public float SpaceBefore { get => Get<float>("P.SpaceBefore"); set => Set("P.SpaceBefore", value); }
        public float SpaceAfter { get => Get<float>("P.SpaceAfter"); set => Set("P.SpaceAfter", value); }
        public int SpaceBeforeAuto { get => Get<int>("P.SpaceBeforeAuto"); set => Set("P.SpaceBeforeAuto", value); }
        public int SpaceAfterAuto { get => Get<int>("P.SpaceAfterAuto"); set => Set("P.SpaceAfterAuto", value); }
        public float FirstLineIndent { get => Get<float>("P.FirstLineIndent"); set => Set("P.FirstLineIndent", value); }
        public float CharacterUnitFirstLineIndent { get => Get<float>("P.CharacterUnitFirstLineIndent"); set => Set("P.CharacterUnitFirstLineIndent", value); }
        public float CharacterUnitLeftIndent { get => Get<float>("P.CharacterUnitLeftIndent"); set => Set("P.CharacterUnitLeftIndent", value); }
        public float CharacterUnitRightIndent { get => Get<float>("P.CharacterUnitRightIndent"); set => Set("P.CharacterUnitRightIndent", value); }
        public int OutlineLevel { get => Get<int>("P.OutlineLevel"); set => Set("P.OutlineLevel", value); }
        public int KeepTogether { get => Get<int>("P.KeepTogether"); set => Set("P.KeepTogether", value); }
        public float LineUnitBefore { get => Get<float>("P.LineUnitBefore"); set => Set("P.LineUnitBefore", value); }
        public float LineUnitAfter { get => Get<float>("P.LineUnitAfter"); set => Set("P.LineUnitAfter", value); }
        public Borders Borders => new Borders(key => Get<WdLineStyle>(key), (key, v) => Set(key, v));

        /// <summary>The paragraph style of the first paragraph (or the style itself).</summary>
        public object Style
        {
            get => TargetStyle ?? TargetRange?.get_Style();
            set => TargetRange?.set_Style(value);
        }

        /// <summary>Removes the paragraphs' own settings, leaving their style's.</summary>
        public void Reset() => Clear(k => k.StartsWith("P.") && k != "P.Style");
    }

    public class Borders
    {
        private readonly Func<string, WdLineStyle> _get;
        private readonly Action<string, WdLineStyle> _set;

        internal Borders(Func<string, WdLineStyle> get, Action<string, WdLineStyle> set)
        {
            _get = get;
            _set = set;
        }

        public Border this[WdBorderType Index] => new Border(() => _get("P.Border" + (int)Index), v => _set("P.Border" + (int)Index, v));

        /// <summary>1 when all four borders are drawn; setting it draws (1) or removes (0) them all.</summary>
        public int Enable
        {
            get => Enum.GetValues(typeof(WdBorderType)).Cast<WdBorderType>().All(t => this[t].LineStyle != WdLineStyle.wdLineStyleNone) ? 1 : 0;
            set
            {
                foreach (WdBorderType t in Enum.GetValues(typeof(WdBorderType)))
                {
                    this[t].LineStyle = value != 0 ? WdLineStyle.wdLineStyleSingle : WdLineStyle.wdLineStyleNone;
                }
            }
        }
    }

    public class Border
    {
        private readonly Func<WdLineStyle> _get;
        private readonly Action<WdLineStyle> _set;

        internal Border(Func<WdLineStyle> get, Action<WdLineStyle> set)
        {
            _get = get;
            _set = set;
        }

        public WdLineStyle LineStyle { get => _get(); set => _set(value); }
    }

    /// <summary>A colour as red + green*256 + blue*65536.</summary>
    public class ColorFormat
    {
        private readonly Func<int> _get;
        private readonly Action<int> _set;

        internal ColorFormat(Func<int> get, Action<int> set)
        {
            _get = get;
            _set = set;
        }

        public int RGB { get => _get(); set => _set(value); }
    }

    /// <summary>A fill: its colour, visibility, picture and transparency.</summary>
    public class FillFormat
    {
        private int _color = 16777215;

        internal FillFormat(ColorFormat foreColor = null)
        {
            ForeColor = foreColor ?? new ColorFormat(() => _color, v => _color = v);
        }

        public ColorFormat ForeColor { get; }
        public MsoTriState Visible { get; set; } = MsoTriState.msoFalse;
        public float Transparency { get; set; }
        internal string PicturePath { get; private set; }

        public void Solid()
        {
            PicturePath = null;
            Visible = MsoTriState.msoTrue;
        }

        public void UserPicture(string PictureFile)
        {
            if (!System.IO.File.Exists(PictureFile))
            {
                throw new COMException("The picture file was not found: " + PictureFile);
            }
            PicturePath = PictureFile;
            Visible = MsoTriState.msoTrue;
        }
    }

    public class Style
    {
        internal readonly Dictionary<string, object> Props = new Dictionary<string, object>();
        internal readonly Style BaseStyle;
        internal readonly Styles Owner;
        internal bool Deleted;

        internal Style(Styles owner, string name, WdStyleType type, Style baseStyle)
        {
            Owner = owner;
            NameLocal = name;
            Type = type;
            BaseStyle = baseStyle;
        }

        public string NameLocal { get; set; }
        public WdStyleType Type { get; }
        public bool BuiltIn => Owner.IsBuiltIn(this);
        public Font Font => new Font(this);
        public ParagraphFormat ParagraphFormat => new ParagraphFormat(this);

        internal object Resolve(string key) => Props.TryGetValue(key, out object v) ? v : BaseStyle?.Resolve(key);

        /// <summary>Removes the style; text in it falls back to Normal. Built-in styles cannot be deleted.</summary>
        public void Delete()
        {
            if (BaseStyle == null || Owner.IsBuiltIn(this))
            {
                throw new COMException("A built-in style cannot be deleted");
            }
            Deleted = true;
            Owner.Remove(this);
        }
    }

    public class Styles : IEnumerable
    {
        private readonly List<Style> _items = new List<Style>();
        private readonly List<Style> _builtIn = new List<Style>();

        internal Styles()
        {
            Style normal = new Style(this, "Normal", WdStyleType.wdStyleTypeParagraph, null);
            _builtIn.Add(normal);
            for (int level = 1; level <= 9; level++)
            {
                var heading = new Style(this, "Heading " + level, WdStyleType.wdStyleTypeParagraph, normal);
                heading.Props["Bold"] = -1;
                heading.Props["Size"] = (float)Math.Max(11, 17 - level);
                heading.Props["P.OutlineLevel"] = level;
                heading.Props["P.SpaceBefore"] = 12f;
                _builtIn.Add(heading);
            }
            _items.AddRange(_builtIn);
        }

        public int Count => _items.Count;

        internal bool IsBuiltIn(Style style) => _builtIn.Contains(style);

        internal void Remove(Style style) => _items.Remove(style);

        /// <summary>By style, by name or by built-in style number.</summary>
        public Style this[object Index]
        {
            get
            {
                switch (Index)
                {
                    case Style style:
                        return style;
                    case string name:
                        return _items.FirstOrDefault(s => string.Equals(s.NameLocal, name, StringComparison.OrdinalIgnoreCase))
                            ?? throw new COMException("The requested member of the collection does not exist.");
                    default:
                        // Only Normal and Heading 1 to 9 are built in here, so a built-in style
                        // number finds a style only from -1 (Normal) to -10 (Heading 9), and any
                        // other number, such as the one for the title style, throws; Word returns
                        // each built-in style it defines.
                        int builtIn = -Convert.ToInt32(Index) - 1;
                        return builtIn >= 0 && builtIn < _builtIn.Count ? _builtIn[builtIn] : throw new COMException("The requested member of the collection does not exist.");
                }
            }
        }

        public Style Add(string Name, object Type = null)
        {
            if (_items.Any(s => string.Equals(s.NameLocal, Name, StringComparison.OrdinalIgnoreCase)))
            {
                throw new COMException("This style name already exists.");
            }
            var style = new Style(this, Name, Range.IsMissing(Type) ? WdStyleType.wdStyleTypeParagraph : (WdStyleType)Convert.ToInt32(Type), _builtIn[0]);
            _items.Add(style);
            return style;
        }

        public IEnumerator GetEnumerator() => _items.ToList().GetEnumerator();
    }
}
