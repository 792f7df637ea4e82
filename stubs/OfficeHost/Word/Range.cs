// Part of the in-memory Word stand-in (Microsoft.Office.Interop.Word): a range, a span of
// characters of a story, with the text, paragraphs, characters and formats it covers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Word
{
    public class Range
    {
        internal readonly Story S;
        internal int StartPos, EndPos;

        internal Range(Story story, int start, int end)
        {
            S = story;
            StartPos = Math.Max(0, Math.Min(start, story.Length));
            EndPos = Math.Max(StartPos, Math.Min(end, story.Length));
            story.Track(this);
        }

        public int Start
        {
            get => StartPos;
            set => SetRange(value, Math.Max(value, EndPos));
        }

        public int End
        {
            get => EndPos;
            set => SetRange(Math.Min(StartPos, value), value);
        }

        public Document Document => S.Doc;
        public Application Application => S.Doc.Application;
        public Range Duplicate => new Range(S, StartPos, EndPos);

        public void SetRange(int Start, int End)
        {
            StartPos = Math.Max(0, Math.Min(Start, S.Length));
            EndPos = Math.Max(StartPos, Math.Min(End, S.Length));
        }

        /// <summary>As in Word, "\r\n", "\n" and "\r" in text given to a range are paragraph marks.</summary>
        private static string Marks(string text) => (text ?? "").Replace("\r\n", "\r").Replace('\n', '\r');

        /// <summary>Setting the text replaces the span, which then covers the new text.</summary>
        public string Text
        {
            get => S.Text.ToString(StartPos, EndPos - StartPos);
            set
            {
                int start = StartPos;
                string text = Marks(value);
                S.Remove(start, EndPos - start);
                S.Insert(start, text);
                SetRange(start, start + text.Length);
            }
        }

        /// <summary>The text with its formats; setting it copies another range's text and formats here.</summary>
        public Range FormattedText
        {
            get => Duplicate;
            set
            {
                string text = value.Text;
                var props = value.S.Props.GetRange(value.StartPos, value.EndPos - value.StartPos).Select(p => new Dictionary<string, object>(p)).ToList();
                int start = StartPos;
                S.Remove(start, EndPos - start);
                S.Insert(start, text, props);
                SetRange(start, start + text.Length);
            }
        }

        /// <summary>The range grows to hold the new text.</summary>
        public void InsertAfter(string Text) => S.Insert(EndPos, Marks(Text));

        /// <summary>The range grows to hold the new text.</summary>
        public void InsertBefore(string Text) => S.Insert(StartPos, Marks(Text));

        public void InsertParagraphAfter() => InsertAfter("\r");

        /// <summary>A column break is the character 14, a page break 12, as in the host's text.</summary>
        public void InsertBreak(object Type = null)
        {
            string mark = !IsMissing(Type) && (WdBreakType)Convert.ToInt32(Type) == WdBreakType.wdColumnBreak ? "\u000E" : "\u000C";
            Text = mark;
            Collapse(WdCollapseDirection.wdCollapseEnd);
        }

        public void Collapse(object Direction = null)
        {
            if (!IsMissing(Direction) && (WdCollapseDirection)Convert.ToInt32(Direction) == WdCollapseDirection.wdCollapseEnd)
            {
                StartPos = EndPos;
            }
            else
            {
                EndPos = StartPos;
            }
        }

        public void Collapse(ref object Direction) => Collapse(Direction);

        /// <summary>Deletes the span, or the next character when the range is collapsed; gives the count.</summary>
        public int Delete(object Unit = null, object Count = null)
        {
            int length = EndPos > StartPos ? EndPos - StartPos : 1;
            int before = S.Length;
            S.Remove(StartPos, length);
            return before - S.Length;
        }

        public int Delete(ref object Unit, ref object Count) => Delete(Unit, Count);

        /// <summary>Moves the end by characters (the default unit) or to the end of the story.</summary>
        public int MoveEnd(object Unit = null, object Count = null)
        {
            int count = IsMissing(Count) ? 1 : Convert.ToInt32(Count);
            int old = EndPos;
            EndPos = !IsMissing(Unit) && (WdUnits)Convert.ToInt32(Unit) == WdUnits.wdStory ? S.Length : Math.Max(StartPos, Math.Min(S.Length, EndPos + count));
            return EndPos - old;
        }

        public int MoveEnd(ref object Unit, object Count = null) => MoveEnd(Unit, Count);

        public void Select()
        {
            S.Doc.SelectionRange.SetRange(StartPos, EndPos);
        }

        /// <summary>
        /// Puts the text on the system clipboard, as Word does, and keeps a copy of it with its
        /// formats, which Paste gives back while the clipboard still holds that text.
        /// </summary>
        public void Copy()
        {
            var copy = new Story(S.Doc)
            {
                Text = new System.Text.StringBuilder(Text + "\r"),
                Props = S.Props.GetRange(StartPos, EndPos - StartPos).Select(p => new Dictionary<string, object>(p)).Append(new Dictionary<string, object>()).ToList()
            };
            Application.Clipboard = new Range(copy, 0, EndPos - StartPos);
            System.Windows.Forms.Clipboard.SetDataObject(Text.Replace("\r", "\r\n"), true);
        }

        /// <summary>Pastes what the system clipboard holds (with its formats when Copy put it there).</summary>
        public void Paste()
        {
            string text = Marks(System.Windows.Forms.Clipboard.GetText());
            Range own = Application.Clipboard;
            if (own != null && own.Text == text)
            {
                FormattedText = own;
            }
            else
            {
                Text = text.Length > 0 ? text : throw new System.Runtime.InteropServices.COMException("The clipboard is empty");
            }
        }

        public void PasteAndFormat(WdRecoveryType Type) => Paste();

        public object get_Information(WdInformation Type)
        {
            switch (Type)
            {
                case WdInformation.wdWithInTable:
                    return S.Doc.TableList.Any(t => t.Range.S == S && t.Range.StartPos <= StartPos && StartPos < t.Range.EndPos);
                default:
                    // Lines are laid out from the top margin, one per paragraph, at the paragraph's line spacing.
                    float top = S.Doc.PageSetup.TopMargin;
                    foreach (var (start, end) in S.ParagraphSpans(0, StartPos).Where(p => p.end <= StartPos))
                    {
                        top += new Range(S, start, end).ParagraphFormat.LineSpacing;
                    }
                    return top;
            }
        }

        /// <summary>Setting it copies another font's settings to the range's characters.</summary>
        public Font Font { get => new Font(this); set => new Font(this).CopyFrom(value); }
        public ParagraphFormat ParagraphFormat => new ParagraphFormat(this);
        public Paragraphs Paragraphs => new Paragraphs(S, S.ParagraphSpans(StartPos, EndPos).ToList());
        public Characters Characters => new Characters(this);
        private Find _find;
        public Find Find => _find ?? (_find = new Find(() => this));
        public ListFormat ListFormat => new ListFormat(this);

        /// <summary>The paragraph style of the first paragraph, or the range's character style.</summary>
        public object get_Style()
        {
            return S.Props[StartPos].TryGetValue("CStyle", out object cs) ? cs : S.Props[S.MarkAt(StartPos)].TryGetValue("P.Style", out object ps) ? ps : S.Doc.Styles[WdBuiltinStyle.wdStyleNormal];
        }

        /// <summary>A paragraph style goes to the paragraphs, a character style to the characters.</summary>
        public void set_Style(object Style)
        {
            Style style = S.Doc.Styles[Style];
            S.Doc.BeforeChange(S);
            if (style.Type == WdStyleType.wdStyleTypeCharacter)
            {
                for (int i = StartPos; i < EndPos; i++)
                {
                    S.Props[i]["CStyle"] = style;
                }
                return;
            }
            foreach (var (start, _) in S.ParagraphSpans(StartPos, EndPos))
            {
                Dictionary<string, object> mark = S.Props[S.MarkAt(start)];
                foreach (string key in mark.Keys.Where(k => k.StartsWith("P.")).ToList())
                {
                    mark.Remove(key);
                }
                mark["P.Style"] = style;
            }
        }

        public Fields Fields => new Fields(this);
        public Tables Tables => new Tables(S.Doc.TableList.Where(t => t.Range.S == S && t.Range.StartPos < EndPos && t.Range.EndPos > StartPos));
        public InlineShapes InlineShapes => new InlineShapes(this);
        public ShapeRange ShapeRange => new ShapeRange(S.Doc.ShapeList.Where(s => s.Anchor != null && s.Anchor.S == S && s.Anchor.StartPos >= StartPos && s.Anchor.StartPos <= EndPos));
        public Bookmarks Bookmarks => new Bookmarks(S.Doc);
        public Comments Comments => new Comments();
        public Revisions Revisions => S.Doc.Revisions;
        public Editors Editors => new Editors(this);
        public TextRetrievalMode TextRetrievalMode { get; } = new TextRetrievalMode();

        internal static bool IsMissing(object o) => o == null || o is System.Reflection.Missing;
    }

    /// <summary>Which text Range.Text gives; the stand-in's text has no hidden field codes.</summary>
    public class TextRetrievalMode
    {
        public bool IncludeFieldCodes { get; set; }
        public bool IncludeHiddenText { get; set; }
    }

    /// <summary>
    /// Users allowed to edit a range of a protected document. Each grant is kept by the document
    /// as an editable range.
    /// </summary>
    public class Editors
    {
        private readonly Range _range;

        internal Editors(Range range)
        {
            _range = range;
        }

        private IEnumerable<(Range range, object editor)> Grants =>
            _range.S.Doc.EditableRanges.Where(g => g.range.S == _range.S && g.range.StartPos == _range.StartPos && g.range.EndPos == _range.EndPos);

        public int Count => Grants.Count();

        public object Add(object EditorID)
        {
            _range.S.Doc.EditableRanges.Add((_range.Duplicate, EditorID));
            return EditorID;
        }
    }

    /// <summary>
    /// The paragraphs a range covers when the collection is taken; each one's range follows the
    /// edits made after that (as the host's paragraph objects do), so a paragraph deleted while
    /// walking the collection does not shift the ones after it.
    /// </summary>
    public class Paragraphs : IEnumerable
    {
        private readonly Story _story;
        private readonly List<Range> _ranges;

        internal Paragraphs(Story story, List<(int start, int end)> spans)
        {
            _story = story;
            _ranges = spans.Select(p => new Range(story, p.start, p.end)).ToList();
        }

        public int Count => _ranges.Count;
        public Paragraph this[int Index] => new Paragraph(_ranges[Index - 1].Duplicate);
        public Paragraph First => this[1];
        public Paragraph Last => this[Count];

        public IEnumerator GetEnumerator() => Enumerable.Range(1, Count).Select(i => this[i]).GetEnumerator();

        private ParagraphFormat Format => new ParagraphFormat(new Range(_story, _ranges[0].Start, _ranges[Count - 1].End));

        public WdParagraphAlignment Alignment { get => Format.Alignment; set => Format.Alignment = value; }
        public float LineSpacing { get => Format.LineSpacing; set => Format.LineSpacing = value; }
        public WdLineSpacing LineSpacingRule { get => Format.LineSpacingRule; set => Format.LineSpacingRule = value; }
        public float SpaceBefore { get => Format.SpaceBefore; set => Format.SpaceBefore = value; }
        public float SpaceAfter { get => Format.SpaceAfter; set => Format.SpaceAfter = value; }
        public float FirstLineIndent { get => Format.FirstLineIndent; set => Format.FirstLineIndent = value; }
        public float CharacterUnitFirstLineIndent { get => Format.CharacterUnitFirstLineIndent; set => Format.CharacterUnitFirstLineIndent = value; }
        public float CharacterUnitLeftIndent { get => Format.CharacterUnitLeftIndent; set => Format.CharacterUnitLeftIndent = value; }
        public float CharacterUnitRightIndent { get => Format.CharacterUnitRightIndent; set => Format.CharacterUnitRightIndent = value; }
    }

    public class Paragraph
    {
        internal Paragraph(Range range)
        {
            Range = range;
        }

        public Range Range { get; }

        /// <summary>Setting it copies another paragraph format's settings to this paragraph.</summary>
        public ParagraphFormat Format { get => Range.ParagraphFormat; set => Range.ParagraphFormat.CopyFrom(value); }
        public WdParagraphAlignment Alignment { get => Format.Alignment; set => Format.Alignment = value; }
        public float LineSpacing { get => Format.LineSpacing; set => Format.LineSpacing = value; }
        public WdLineSpacing LineSpacingRule { get => Format.LineSpacingRule; set => Format.LineSpacingRule = value; }
        public float SpaceAfter { get => Format.SpaceAfter; set => Format.SpaceAfter = value; }
        public float CharacterUnitFirstLineIndent { get => Format.CharacterUnitFirstLineIndent; set => Format.CharacterUnitFirstLineIndent = value; }
        public float CharacterUnitLeftIndent { get => Format.CharacterUnitLeftIndent; set => Format.CharacterUnitLeftIndent = value; }
        public float CharacterUnitRightIndent { get => Format.CharacterUnitRightIndent; set => Format.CharacterUnitRightIndent = value; }

        public object get_Style() => Range.get_Style();

        public void set_Style(object Style) => Range.set_Style(Style);
    }

    public class Characters : IEnumerable
    {
        private readonly Range _range;

        internal Characters(Range range)
        {
            _range = range;
        }

        public int Count => _range.End - _range.Start;
        public Range this[int Index] => new Range(_range.S, _range.Start + Index - 1, _range.Start + Index);

        public IEnumerator GetEnumerator() => Enumerable.Range(1, Count).Select(i => this[i]).GetEnumerator();
    }

    /// <summary>List numbering of the paragraphs; the stand-in's paragraphs carry no list numbers unless given one.</summary>
    public class ListFormat
    {
        private readonly Range _range;

        internal ListFormat(Range range)
        {
            _range = range;
        }

        private object Mark(string key) => _range.S.Props[_range.S.MarkAt(_range.Start)].TryGetValue(key, out object v) ? v : null;

        public WdListType ListType => (WdListType)(Mark("P.ListType") ?? WdListType.wdListNoNumbering);
        public string ListString => (string)Mark("P.ListString") ?? "";
        public int ListValue => (int)(Mark("P.ListValue") ?? 0);
        public object List => ListType == WdListType.wdListNoNumbering ? null : Mark("P.ListType");
        public object ListTemplate => List;

        public void RemoveNumbers(object NumberType = null)
        {
            foreach (var (start, _) in _range.S.ParagraphSpans(_range.Start, _range.End))
            {
                foreach (string key in new[] { "P.ListType", "P.ListString", "P.ListValue" })
                {
                    _range.S.Props[_range.S.MarkAt(start)].Remove(key);
                }
            }
        }

        public void RemoveNumbers(ref object NumberType) => RemoveNumbers(NumberType);
    }
}
