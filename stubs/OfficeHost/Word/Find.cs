// Part of the in-memory Word stand-in (Microsoft.Office.Interop.Word): find and replace over a
// range, and the selection. Find understands the host's codes ^p (paragraph mark), ^t (tab),
// ^l (line break), ^m (page break) and ^^; a replacement's ^& is the found text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Word
{
    public class Find
    {
        private readonly Func<Range> _range;

        internal Find(Func<Range> range)
        {
            _range = range;
        }

        public string Text { get; set; } = "";
        public Replacement Replacement { get; } = new Replacement();
        public bool Forward { get; set; } = true;
        public WdFindWrap Wrap { get; set; } = WdFindWrap.wdFindStop;
        public bool MatchCase { get; set; }
        public bool MatchWholeWord { get; set; }
        public bool Format { get; set; }
        public Font Font { get; } = new Font(new Dictionary<string, object>());
        public bool Found { get; private set; }

        public void ClearFormatting()
        {
            Font.Settings.Clear();
            Format = false;
        }

        internal static string Codes(string text) =>
            (text ?? "").Replace("^^", "\u0000").Replace("^p", "\r").Replace("^t", "\t").Replace("^l", "\v").Replace("^m", "\f").Replace("\u0000", "^");

        /// <summary>
        /// Looks for the text in the range (to the story's end when the range is collapsed or Wrap
        /// continues). Without Replace the range becomes the first match; with wdReplaceOne the
        /// match is replaced and the range covers the replacement; with wdReplaceAll every match
        /// is replaced and the range keeps its extent, so the same Find can run again over it.
        /// </summary>
        public bool Execute(object FindText = null, object MatchCase = null, object MatchWholeWord = null, object MatchWildcards = null,
            object MatchSoundsLike = null, object MatchAllWordForms = null, object Forward = null, object Wrap = null, object Format = null,
            object ReplaceWith = null, object Replace = null, object MatchKashida = null, object MatchDiacritics = null,
            object MatchAlefHamza = null, object MatchControl = null)
        {
            // MatchKashida .. MatchControl concern Arabic and Hebrew text options; the stand-in matches characters as they are.
            if (!Range.IsMissing(FindText)) Text = Convert.ToString(FindText);
            if (!Range.IsMissing(MatchCase)) this.MatchCase = Convert.ToBoolean(MatchCase);
            if (!Range.IsMissing(MatchWholeWord)) this.MatchWholeWord = Convert.ToBoolean(MatchWholeWord);
            if (!Range.IsMissing(Forward)) this.Forward = Convert.ToBoolean(Forward);
            if (!Range.IsMissing(Wrap)) this.Wrap = (WdFindWrap)Convert.ToInt32(Wrap);
            if (!Range.IsMissing(Format)) this.Format = Convert.ToBoolean(Format);
            if (!Range.IsMissing(ReplaceWith)) Replacement.Text = Convert.ToString(ReplaceWith);
            var replace = Range.IsMissing(Replace) ? WdReplace.wdReplaceNone : (WdReplace)Convert.ToInt32(Replace);

            Range range = _range();
            Story story = range.S;
            int from = range.Start, to = range.End > range.Start && this.Wrap == WdFindWrap.wdFindStop ? range.End : story.Length;
            int start = range.Start, end = range.End;
            string pattern = Regex.Escape(Codes(Text));
            if (this.MatchWholeWord)
            {
                pattern = @"(?<![\w])" + pattern + @"(?![\w])";
            }
            var regex = new Regex(pattern, this.MatchCase ? RegexOptions.None : RegexOptions.IgnoreCase);
            Found = false;
            int at = from;
            while (Text.Length > 0)
            {
                Match m = regex.Match(story.Text.ToString(0, to), at);
                if (!m.Success || m.Index + m.Length > to)
                {
                    break;
                }
                if (this.Format && Font.Settings.Count > 0 && !Font.Settings.All(kv => Enumerable.Range(m.Index, m.Length).All(i => Equals(story.Props[i].TryGetValue(kv.Key, out object v) ? v : null, kv.Value))))
                {
                    at = m.Index + 1;
                    continue;
                }
                Found = true;
                range.SetRange(m.Index, m.Index + m.Length);
                if (replace == WdReplace.wdReplaceNone)
                {
                    return true;
                }
                string with = Codes(Replacement.Text).Replace("^&", m.Value);
                range.Text = with;
                if (this.Format)
                {
                    foreach (var kv in Replacement.Font.Settings)
                    {
                        for (int i = range.Start; i < range.End; i++)
                        {
                            story.Props[i][kv.Key] = kv.Value;
                        }
                    }
                }
                to += with.Length - m.Length;
                end += m.Index < end ? with.Length - m.Length : 0;
                at = range.End;
                if (replace == WdReplace.wdReplaceOne)
                {
                    break;
                }
            }
            if (Found && replace == WdReplace.wdReplaceAll)
            {
                range.SetRange(start, end);
            }
            return Found;
        }
    }

    public class Replacement
    {
        public string Text { get; set; } = "";
        public Font Font { get; } = new Font(new Dictionary<string, object>());

        public void ClearFormatting() => Font.Settings.Clear();
    }

    /// <summary>The selection of the active document: a range the user (or the add-in) has selected.</summary>
    public class Selection
    {
        private readonly Document _doc;
        private Find _find;

        internal Selection(Document doc)
        {
            _doc = doc;
        }

        public Range Range => _doc.SelectionRange;
        public int Start { get => Range.Start; set => Range.Start = value; }
        public int End { get => Range.End; set => Range.End = value; }
        public string Text { get => Range.Text; set => Range.Text = value; }
        /// <summary>Setting it copies another font's settings to the selected text.</summary>
        public Font Font { get => Range.Font; set => Range.Font.CopyFrom(value); }
        /// <summary>Setting it copies another paragraph format's settings to the selected paragraphs.</summary>
        public ParagraphFormat ParagraphFormat { get => Range.ParagraphFormat; set => Range.ParagraphFormat.CopyFrom(value); }
        public Paragraphs Paragraphs => Range.Paragraphs;
        public Tables Tables => Range.Tables;
        public InlineShapes InlineShapes => Range.InlineShapes;
        public Find Find => _find ?? (_find = new Find(() => Range));
        public bool ExtendMode { get; set; }
        public WdSelectionType Type => Range.Start == Range.End ? WdSelectionType.wdSelectionIP : WdSelectionType.wdSelectionNormal;

        public object get_Style() => Range.get_Style();

        /// <summary>Removes the selected text's own character and paragraph settings.</summary>
        public void ClearFormatting()
        {
            Range.Font.Reset();
            Range.ParagraphFormat.Reset();
        }

        public void Collapse(object Direction = null) => Range.Collapse(Direction);

        /// <summary>Moves to the start of the story (wdStory) or of the paragraph.</summary>
        public int HomeKey(object Unit = null, object Extend = null)
        {
            int old = Range.Start;
            int home = !Range.IsMissing(Unit) && (WdUnits)Convert.ToInt32(Unit) == WdUnits.wdStory ? 0 : Range.S.ParagraphSpans(Range.Start, Range.Start).First().start;
            Range.SetRange(home, Convert.ToBoolean(Extend is System.Reflection.Missing ? null : Extend) ? Range.End : home);
            return old - home;
        }

        public void InsertBreak(object Type = null) => Range.InsertBreak(Type);

        /// <summary>Pastes over the selection and leaves the insertion point after the pasted text.</summary>
        public void Paste()
        {
            Range.Paste();
            Range.Collapse(WdCollapseDirection.wdCollapseEnd);
        }

        /// <summary>Types over the selection and leaves the insertion point after the text.</summary>
        public void TypeText(string Text)
        {
            Range.Text = Text;
            Range.Collapse(WdCollapseDirection.wdCollapseEnd);
        }
    }
}
