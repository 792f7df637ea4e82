// Part of the in-memory Word stand-in (Microsoft.Office.Interop.Word): a story, the text of a
// document (or of a header, footer or field code) with a property bag per character. Paragraph
// marks ("\r") also carry the paragraph's properties under "P." keys. Ranges over a story move
// with its edits, as in the host.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Microsoft.Office.Interop.Word
{
    internal sealed class Story
    {
        internal readonly Document Doc;
        internal StringBuilder Text = new StringBuilder("\r");
        internal List<Dictionary<string, object>> Props = new List<Dictionary<string, object>> { new Dictionary<string, object>() };
        private readonly List<WeakReference<Range>> _ranges = new List<WeakReference<Range>>();

        internal Story(Document doc)
        {
            Doc = doc;
        }

        internal int Length => Text.Length;

        internal void Track(Range range)
        {
            _ranges.Add(new WeakReference<Range>(range));
        }

        private IEnumerable<Range> Live()
        {
            _ranges.RemoveAll(w => !w.TryGetTarget(out _));
            return _ranges.Select(w => w.TryGetTarget(out Range r) ? r : null).Where(r => r != null).ToList();
        }

        /// <summary>The paragraph mark that ends the paragraph holding this position.</summary>
        internal int MarkAt(int pos)
        {
            for (int i = Math.Max(0, pos); i < Text.Length; i++)
            {
                if (Text[i] == '\r')
                {
                    return i;
                }
            }
            return Text.Length - 1;
        }

        /// <summary>
        /// Inserts text; each new character takes the given properties, or the character
        /// properties of its neighbour (a new paragraph mark also copies the paragraph's).
        /// </summary>
        internal void Insert(int pos, string text, IList<Dictionary<string, object>> props = null)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            Doc.BeforeChange(this);
            pos = Math.Max(0, Math.Min(pos, Text.Length - 1));
            Dictionary<string, object> neighbour = Props[pos > 0 ? pos - 1 : pos];
            Dictionary<string, object> mark = Props[MarkAt(pos)];
            var added = new List<Dictionary<string, object>>();
            for (int i = 0; i < text.Length; i++)
            {
                var bag = props != null && i < props.Count
                    ? new Dictionary<string, object>(props[i])
                    : neighbour.Where(kv => !kv.Key.StartsWith("P.")).ToDictionary(kv => kv.Key, kv => kv.Value);
                if (props == null && text[i] == '\r')
                {
                    foreach (var kv in mark.Where(kv => kv.Key.StartsWith("P.")))
                    {
                        bag[kv.Key] = kv.Value;
                    }
                }
                added.Add(bag);
            }
            Text.Insert(pos, text);
            Props.InsertRange(pos, added);
            foreach (Range r in Live())
            {
                if (r.StartPos > pos)
                {
                    r.StartPos += text.Length;
                }
                if (r.EndPos >= pos)
                {
                    r.EndPos += text.Length;
                }
            }
        }

        /// <summary>Removes text; the story's last paragraph mark always stays.</summary>
        internal void Remove(int pos, int length)
        {
            length = Math.Min(length, Text.Length - 1 - pos);
            if (length <= 0)
            {
                return;
            }
            Doc.BeforeChange(this);
            Text.Remove(pos, length);
            Props.RemoveRange(pos, length);
            foreach (Range r in Live())
            {
                r.StartPos = r.StartPos >= pos + length ? r.StartPos - length : Math.Min(r.StartPos, pos);
                r.EndPos = r.EndPos >= pos + length ? r.EndPos - length : Math.Min(r.EndPos, pos);
            }
        }

        internal (string text, List<Dictionary<string, object>> props) Snapshot() =>
            (Text.ToString(), Props.Select(p => new Dictionary<string, object>(p)).ToList());

        internal void Restore((string text, List<Dictionary<string, object>> props) snapshot)
        {
            Text = new StringBuilder(snapshot.text);
            Props = snapshot.props;
            foreach (Range r in Live())
            {
                r.StartPos = Math.Min(r.StartPos, Text.Length);
                r.EndPos = Math.Min(r.EndPos, Text.Length);
            }
        }

        /// <summary>
        /// The start and end (after the mark) of each paragraph touching [start, end). A table
        /// cell's or row's end mark (\a) ends the paragraph whose mark it follows.
        /// </summary>
        internal IEnumerable<(int start, int end)> ParagraphSpans(int start, int end)
        {
            int from = 0;
            for (int i = 0; i < Text.Length; i++)
            {
                if (Text[i] != '\r')
                {
                    continue;
                }
                int next = i + 1 < Text.Length && Text[i + 1] == '\a' ? i + 2 : i + 1;
                if (next > start && (from < end || (start == end && from <= start)))
                {
                    yield return (from, next);
                }
                from = next;
                if (from >= end && from > start)
                {
                    yield break;
                }
            }
        }
    }
}
