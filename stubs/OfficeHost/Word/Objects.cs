// Part of the in-memory Word stand-in (Microsoft.Office.Interop.Word): sections with their
// headers and footers, fields, pictures and shapes, bookmarks, and the collections of tables,
// comments and hyperlinks. Tables are made by Tables.Add; nothing the add-in calls creates a
// comment or hyperlink, so those collections of the stand-in's documents stay empty.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Word
{
    public class Sections : IEnumerable
    {
        private readonly List<Section> _items;

        internal Sections(Document doc)
        {
            _items = new List<Section> { new Section(doc, 1) };
        }

        public int Count => _items.Count;
        public Section this[int Index] => _items[Index - 1];

        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    /// <summary>The stand-in's documents have one section.</summary>
    public class Section
    {
        internal Section(Document doc, int index)
        {
            Index = index;
            _pageSetup = doc.PageSetup;
            Headers = new HeadersFooters(doc);
            Footers = new HeadersFooters(doc);
        }

        private readonly PageSetup _pageSetup;

        public int Index { get; }

        /// <summary>Setting it copies another page setup's settings to the section's.</summary>
        public PageSetup PageSetup { get => _pageSetup; set => _pageSetup.CopyFrom(value); }
        public HeadersFooters Headers { get; }
        public HeadersFooters Footers { get; }
    }

    public class HeadersFooters : IEnumerable
    {
        private readonly Dictionary<WdHeaderFooterIndex, HeaderFooter> _items;

        internal HeadersFooters(Document doc)
        {
            _items = Enum.GetValues(typeof(WdHeaderFooterIndex)).Cast<WdHeaderFooterIndex>()
                .ToDictionary(i => i, i => new HeaderFooter(doc, i == WdHeaderFooterIndex.wdHeaderFooterPrimary));
        }

        public HeaderFooter this[WdHeaderFooterIndex Index] => _items[Index];

        public IEnumerator GetEnumerator() => _items.Values.GetEnumerator();
    }

    /// <summary>A header or footer: a story of its own.</summary>
    public class HeaderFooter
    {
        private readonly Document _doc;
        internal readonly Story Story;

        internal HeaderFooter(Document doc, bool exists)
        {
            _doc = doc;
            Story = new Story(doc);
            Exists = exists;
        }

        public bool Exists { get; set; }
        public Range Range => new Range(Story, 0, Story.Length);
        public Shapes Shapes => new Shapes(_doc, Story);
        public PageNumbers PageNumbers => new PageNumbers(this);
    }

    public class PageNumbers
    {
        private readonly HeaderFooter _owner;

        internal PageNumbers(HeaderFooter owner)
        {
            _owner = owner;
        }

        /// <summary>The page-number fields in the header or footer.</summary>
        public int Count => _owner.Range.Fields.Cast<Field>().Count(f => f.Type == WdFieldType.wdFieldPage);
        public bool RestartNumberingAtSection { get; set; }
    }

    public class Fields : IEnumerable
    {
        private readonly Range _range;

        internal Fields(Range range)
        {
            _range = range;
        }

        private List<Field> Items => _range.S.Doc.FieldList
            .Where(f => f.Result.S == _range.S && f.Result.Start >= _range.Start && f.Result.End <= _range.End).OrderBy(f => f.Result.Start).ToList();

        public int Count => Items.Count;
        public Field this[int Index] => Items[Index - 1];

        /// <summary>
        /// Puts a field where the range is; its result (a page number or the page count: the
        /// stand-in lays no pages out, so both are 1) becomes the range's text.
        /// </summary>
        public Field Add(Range Range, object Type = null, object Text = null, object PreserveFormatting = null)
        {
            var type = Word.Range.IsMissing(Type) ? WdFieldType.wdFieldEmpty : (WdFieldType)Convert.ToInt32(Type);
            // A field type other than page or page count gets no keyword in its code, and its
            // result is 1, or nothing for an empty field; Word instead writes the type's keyword
            // and updates the field. PreserveFormatting is not used, so no \* MERGEFORMAT switch
            // is added, although Word adds one when that argument is true.
            string code = (type == WdFieldType.wdFieldPage ? "PAGE" : type == WdFieldType.wdFieldNumPages ? "NUMPAGES" : "") + (Word.Range.IsMissing(Text) ? "" : " " + Text);
            Range.Text = type == WdFieldType.wdFieldEmpty ? "" : "1";
            var field = new Field(Range.S.Doc, type, code, Range.Duplicate);
            Range.S.Doc.FieldList.Add(field);
            return field;
        }

        /// <summary>
        /// Walks the fields by index, as the host does: deleting the current field moves the next
        /// one to its index, so the walk skips that one.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            for (int i = 1; i <= Count; i++)
            {
                yield return this[i];
            }
        }
    }

    public class Field
    {
        private readonly Document _doc;
        private readonly Story _code;

        internal Field(Document doc, WdFieldType type, string code, Range result)
        {
            _doc = doc;
            Type = type;
            _code = new Story(doc);
            _code.Insert(0, " " + code + " ");
            Result = result;
        }

        public WdFieldType Type { get; }
        public Range Code => new Range(_code, 0, _code.Length - 1);
        public Range Result { get; }

        public void Select() => Result.Select();

        /// <summary>Removes the field and its result text.</summary>
        public void Delete()
        {
            Result.Text = "";
            _doc.FieldList.Remove(this);
        }

        /// <summary>Keeps the result as plain text.</summary>
        public void Unlink() => _doc.FieldList.Remove(this);
    }

    public class Bookmarks : IEnumerable
    {
        private readonly Document _doc;

        internal Bookmarks(Document doc)
        {
            _doc = doc;
        }

        public int Count => _doc.BookmarkList.Count;

        /// <summary>
        /// Index is always turned into a name, so a number such as 1 looks for a bookmark named "1"
        /// rather than giving the first bookmark, as Word does.
        /// </summary>
        public Bookmark this[object Index] => _doc.BookmarkList.ContainsKey(Convert.ToString(Index))
            ? new Bookmark(_doc, Convert.ToString(Index))
            : throw new COMException("The requested member of the collection does not exist.");

        public bool Exists(string Name) => _doc.BookmarkList.ContainsKey(Name);

        public object Add(string Name, object Range = null)
        {
            // Any name is accepted here, where Word rejects a name that breaks its naming rules,
            // such as one with a space. The name is returned instead of the Bookmark object that
            // Word returns.
            _doc.BookmarkList[Name] = ((Range as Range) ?? _doc.SelectionRange).Duplicate;
            return Name;
        }

        public IEnumerator GetEnumerator() => _doc.BookmarkList.Keys.ToList().Select(name => new Bookmark(_doc, name)).GetEnumerator();
    }

    /// <summary>A named range of the document; it follows the text as the document is edited.</summary>
    public class Bookmark
    {
        private readonly Document _doc;

        internal Bookmark(Document doc, string name)
        {
            _doc = doc;
            Name = name;
        }

        public string Name { get; }
        public Range Range => _doc.BookmarkList[Name];

        /// <summary>Removes the bookmark; its text stays.</summary>
        public void Delete() => _doc.BookmarkList.Remove(Name);
    }

    public class Tables : IEnumerable
    {
        private readonly List<Table> _items;

        internal Tables(IEnumerable<Table> items)
        {
            _items = items.ToList();
        }

        public int Count => _items.Count;
        public Table this[int Index] => _items[Index - 1];

        /// <summary>
        /// A new empty table in place of the range's text: each cell and each row's end is a
        /// paragraph mark followed by the host's cell mark (\a).
        /// </summary>
        public Table Add(Range Range, int NumRows, int NumColumns, object DefaultTableBehavior = null, object AutoFitBehavior = null)
        {
            string cells = string.Concat(Enumerable.Repeat("\r\a", NumRows * (NumColumns + 1)));
            Range.Text = cells;
            var table = new Table(Range.Duplicate, NumRows, NumColumns);
            if (!Word.Range.IsMissing(AutoFitBehavior))
            {
                table.AutoFitBehavior((WdAutoFitBehavior)Convert.ToInt32(AutoFitBehavior));
            }
            Range.S.Doc.TableList.Add(table);
            return table;
        }

        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    public class Table
    {
        internal Table(Range range, int rows, int columns)
        {
            Range = range;
            Rows = new Rows(rows, columns, this);
            Columns = new Columns(columns);
        }

        private readonly Dictionary<string, WdLineStyle> _borders = new Dictionary<string, WdLineStyle>();

        public Range Range { get; }
        public Rows Rows { get; }
        public Columns Columns { get; }
        public Borders Borders => new Borders(key => _borders.TryGetValue(key, out WdLineStyle v) ? v : WdLineStyle.wdLineStyleNone, (key, v) => _borders[key] = v);
        internal WdAutoFitBehavior AutoFit { get; private set; }

        /// <summary>
        /// A row or column out of range throws a .NET ArgumentOutOfRangeException from the list
        /// here, where Word raises a COMException.
        /// </summary>
        public Cell Cell(int Row, int Column) => Rows[Row].Cells.Cast<Cell>().ElementAt(Column - 1);

        public void AutoFitBehavior(WdAutoFitBehavior Behavior) => AutoFit = Behavior;

        public void Delete()
        {
            Range.Text = "";
            Range.S.Doc.TableList.Remove(this);
        }
    }

    public class Rows
    {
        private readonly List<Row> _items;

        internal Rows(int rows, int columns, Table table)
        {
            _items = Enumerable.Range(0, rows).Select(r => new Row(r, columns, table)).ToList();
        }

        public int Count => _items.Count;
        public Row this[int Index] => _items[Index - 1];
    }

    public class Row
    {
        internal Row(int row, int columns, Table table)
        {
            Cells = new Cells(Enumerable.Range(0, columns).Select(c => new Cell(table, row * (columns + 1) + c)).ToList());
        }

        public Cells Cells { get; }
        public int HeadingFormat { get; set; }
    }

    public class Columns
    {
        internal Columns(int count)
        {
            Count = count;
        }

        public int Count { get; }
    }

    public class Cells : IEnumerable
    {
        private readonly List<Cell> _items;

        internal Cells(List<Cell> items)
        {
            _items = items;
        }

        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    /// <summary>The index-th cell of its table, counting each row's end as one (as the table's text does).</summary>
    public class Cell
    {
        private readonly Table _table;
        private readonly int _index;

        internal Cell(Table table, int index)
        {
            _table = table;
            _index = index;
        }

        /// <summary>The cell's text with its end marks ("\r\a"), found in the table's text as it is now.</summary>
        public Range Range
        {
            get
            {
                Range table = _table.Range;
                string text = table.S.Text.ToString();
                int start = table.Start;
                for (int i = 0; i < _index; i++)
                {
                    start = text.IndexOf('\a', start) + 1;
                }
                return new Range(table.S, start, text.IndexOf('\a', start) + 1);
            }
        }
    }

    public class Comments : IEnumerable
    {
        private readonly List<Comment> _items = new List<Comment>();

        public int Count => _items.Count;
        public Comment this[int Index] => _items[Index - 1];

        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    public class Comment
    {
        private Comment()
        {
        }

        public Range Range { get; }
        public Range Scope { get; }

        /// <summary>
        /// Does nothing, unlike Word, which removes the comment.
        /// </summary>
        public void Delete()
        {
        }
    }

    /// <summary>The stand-in's documents hold no links: nothing the add-ins call makes one.</summary>
    public class Hyperlinks : IEnumerable
    {
        public int Count => 0;
        /// <summary>
        /// Throws ArgumentOutOfRangeException for every index, where Word raises a COMException for
        /// an index out of range.
        /// </summary>
        public Hyperlink this[int Index] => throw new ArgumentOutOfRangeException(nameof(Index));

        public IEnumerator GetEnumerator() => Enumerable.Empty<Hyperlink>().GetEnumerator();
    }

    public class Hyperlink
    {
        private Hyperlink()
        {
        }

        /// <summary>Removes the link; its text stays.</summary>
        public void Delete()
        {
        }
    }

    public class InlineShapes : IEnumerable
    {
        private readonly Range _range;

        internal InlineShapes(Range range)
        {
            _range = range;
        }

        private List<InlineShape> Items => _range.S.Doc.InlineShapeList
            .Where(s => s.Range.S == _range.S && s.Range.Start >= _range.Start && s.Range.Start < Math.Max(_range.End, _range.Start + 1)).ToList();

        public int Count => Items.Count;
        public InlineShape this[int Index] => Items[Index - 1];

        /// <summary>Puts the picture in the text (as the character 1, as the host's text shows it) at its natural size.</summary>
        public InlineShape AddPicture(string FileName, object LinkToFile = null, object SaveWithDocument = null, object Range = null)
        {
            Range at = (Range as Range) ?? _range;
            float width, height;
            // A missing or unreadable picture file throws whatever .NET exception System.Drawing
            // raises, where Word raises a COMException. LinkToFile and SaveWithDocument are not
            // used.
            using (var image = System.Drawing.Image.FromFile(FileName))
            {
                width = image.Width * 72f / image.HorizontalResolution;
                height = image.Height * 72f / image.VerticalResolution;
            }
            at.Text = "\u0001";
            var shape = new InlineShape(at.Duplicate, FileName) { Width = width, Height = height };
            at.S.Doc.InlineShapeList.Add(shape);
            return shape;
        }

        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public class InlineShape
    {
        private readonly string _file;

        internal InlineShape(Range range, string file)
        {
            Range = range;
            _file = file;
        }

        public Range Range { get; }
        public float Width { get; set; }
        public float Height { get; set; }
        public WdInlineShapeType Type => WdInlineShapeType.wdInlineShapePicture;

        public void Delete()
        {
            Range.S.Doc.InlineShapeList.Remove(this);
            Range.Text = "";
        }

        /// <summary>Takes the picture out of the text and floats it where its paragraph is.</summary>
        public Shape ConvertToShape()
        {
            var shape = new Shape(Range.S.Doc, MsoShapeType.msoPicture, Range.Duplicate) { Width = Width, Height = Height };
            Delete();
            shape.Anchor.Collapse(WdCollapseDirection.wdCollapseStart);
            Range.S.Doc.ShapeList.Add(shape);
            return shape;
        }
    }

    public class Shapes : IEnumerable
    {
        private readonly Document _doc;
        private readonly Story _story;

        internal Shapes(Document doc, Story story)
        {
            _doc = doc;
            _story = story;
        }

        private List<Shape> Items => _doc.ShapeList.Where(s => s.Anchor.S == _story).ToList();

        public int Count => Items.Count;

        public Shape AddPicture(string FileName, object LinkToFile = null, object SaveWithDocument = null, object Left = null, object Top = null, object Width = null, object Height = null, object Anchor = null)
        {
            if (!System.IO.File.Exists(FileName))
            {
                throw new COMException("The picture file was not found: " + FileName);
            }
            // A Left, Top, Width or Height that is left out becomes 0 here, where Word places the
            // picture at its natural size. The file is only checked for existence and is never
            // read.
            return Add(MsoShapeType.msoPicture, Anchor, Left, Top, Width, Height);
        }

        public Shape AddLine(float BeginX, float BeginY, float EndX, float EndY, object Anchor = null) =>
            Add(MsoShapeType.msoLine, Anchor, BeginX, BeginY, EndX - BeginX, EndY - BeginY);

        private Shape Add(MsoShapeType type, object anchor, object left, object top, object width, object height)
        {
            float F(object o) => Range.IsMissing(o) ? 0f : Convert.ToSingle(o);
            var shape = new Shape(_doc, type, ((anchor as Range) ?? new Range(_story, 0, 0)).Duplicate)
            {
                // The name is the enum member's name and the document's shape count plus one; with
                // two shapes already present, the name is msoPicture 3. Word gives names such as
                // Picture 3.
                Left = F(left), Top = F(top), Width = F(width), Height = F(height), Name = type + " " + (_doc.ShapeList.Count + 1)
            };
            _doc.ShapeList.Add(shape);
            return shape;
        }

        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public class ShapeRange : IEnumerable
    {
        private readonly List<Shape> _items;

        internal ShapeRange(IEnumerable<Shape> items)
        {
            _items = items.ToList();
        }

        public int Count => _items.Count;

        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    /// <summary>A floating shape: a picture, a line, or a text box with text of its own.</summary>
    public class Shape
    {
        private readonly Document _doc;

        internal Shape(Document doc, MsoShapeType type, Range anchor)
        {
            _doc = doc;
            Type = type;
            Anchor = anchor;
            TextFrame = new TextFrame(doc);
        }

        internal Range Anchor { get; }
        public MsoShapeType Type { get; }
        public string Name { get; set; }
        public float Left { get; set; }
        public float Top { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
        public float Rotation { get; private set; }
        public MsoTriState Visible { get; set; } = MsoTriState.msoTrue;
        public MsoTriState LockAspectRatio { get; set; } = MsoTriState.msoTrue;
        public WdRelativeHorizontalPosition RelativeHorizontalPosition { get; set; }
        public WdRelativeVerticalPosition RelativeVerticalPosition { get; set; }
        public LineFormat Line { get; } = new LineFormat();
        public PictureFormat PictureFormat { get; } = new PictureFormat();
        public WrapFormat WrapFormat { get; } = new WrapFormat();
        public TextFrame TextFrame { get; }
        internal MsoZOrderCmd Order { get; private set; } = MsoZOrderCmd.msoBringToFront;

        public void IncrementRotation(float Increment) => Rotation = (Rotation + Increment) % 360;

        public void ZOrder(MsoZOrderCmd ZOrderCmd) => Order = ZOrderCmd;

        public void Delete() => _doc.ShapeList.Remove(this);
    }

    public class LineFormat
    {
        public MsoTriState Visible { get; set; } = MsoTriState.msoTrue;
        public float Weight { get; set; } = 0.75f;
        public MsoLineDashStyle DashStyle { get; set; } = MsoLineDashStyle.msoLineSolid;
        public ColorFormat ForeColor { get; } = new FillFormat().ForeColor;
    }

    public class PictureFormat
    {
        public int TransparencyColor { get; set; }
        public MsoTriState TransparentBackground { get; set; } = MsoTriState.msoFalse;
    }

    public class WrapFormat
    {
        public WdWrapType Type { get; set; } = WdWrapType.wdWrapSquare;
    }

    public class TextFrame
    {
        private readonly Story _story;

        internal TextFrame(Document doc)
        {
            _story = new Story(doc);
        }

        /// <summary>-1 (true) when the frame holds text, as the host answers.</summary>
        public int HasText => _story.Length > 1 ? -1 : 0;
        public Range TextRange => new Range(_story, 0, _story.Length);
    }
}
