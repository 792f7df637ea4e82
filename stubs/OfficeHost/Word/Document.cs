// Part of the in-memory Word stand-in (Microsoft.Office.Interop.Word): the application, its
// documents and windows. A host program creates it (new Application()), adds or opens documents
// (Documents.Add(), Documents.Open(path)) and hands it to the add-in. Documents are saved to and
// opened from the stand-in's text form, one paragraph per line. Every edit of a document's main
// text can be undone (a custom undo record undoes as one step); with TrackRevisions on, the
// edits since tracking began are one revision set that AcceptAll keeps and RejectAll takes back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Office.Core;
using Microsoft.Vbe.Interop;

namespace Microsoft.Office.Interop.Word
{
    public abstract class _Application
    {
        public Application Application => (Application)this;
    }

    public class Application : _Application
    {
        internal Range Clipboard;

        public Application()
        {
            Documents = new Documents(this);
            VBE = new VBE("Document1");
            UndoRecord = new UndoRecord(this);
        }

        public Documents Documents { get; }
        public VBE VBE { get; }
        public UndoRecord UndoRecord { get; }
        public Options Options { get; } = new Options();
        public Dialogs Dialogs => new Dialogs(this);
        public bool ScreenUpdating { get; set; } = true;
        public bool Visible { get; set; } = true;
        public WdAlertLevel DisplayAlerts { get; set; } = WdAlertLevel.wdAlertsAll;
        public int Width { get; set; } = 1024;
        public int Height { get; set; } = 768;
        /// <summary>The Office version this stand-in answers as (Office 2016 and later).</summary>
        public string Version => "16.0";

        internal Document Active { get; set; }

        /// <summary>The host's error when no document is open.</summary>
        public Document ActiveDocument => Active ?? throw new COMException("This command is not available because no document is open.");
        public Window ActiveWindow => ActiveDocument.ActiveWindow;
        public Selection Selection => Active?.ActiveWindow.Selection;

        /// <summary>As Excel's Run: finds the macro; the stand-in has no VBA engine to run it.</summary>
        public dynamic Run(string MacroName, params object[] Args)
        {
            string procedure = MacroName.Substring(MacroName.LastIndexOf('.') + 1);
            // Only the active document's components are searched, by matching Sub or Function
            // lines in their text; Word also finds macros in attached templates and loaded
            // add-ins, even with no document open.
            bool found = Active != null && Active.VBProject.VBComponents.Cast<VBComponent>().Any(c =>
                System.Text.RegularExpressions.Regex.IsMatch(c.CodeModule.get_Lines(1, c.CodeModule.CountOfLines),
                    @"^\s*(Public\s+|Private\s+)?(Sub|Function)\s+" + System.Text.RegularExpressions.Regex.Escape(procedure) + @"\b",
                    System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Multiline));
            if (!found)
            {
                throw new COMException("Unable to run the specified macro: " + MacroName);
            }
            throw new NotSupportedException("The stand-in host does not run VBA: " + MacroName);
        }

        public void Quit(object SaveChanges = null, object OriginalFormat = null, object RouteDocument = null)
        {
            // Closing the documents is all Quit does here, so the Application object stays usable
            // afterwards, while Word's Quit ends the application.
            foreach (Document doc in Documents.Cast<Document>().ToList())
            {
                doc.Close(SaveChanges);
            }
        }
    }

    public class Documents : IEnumerable
    {
        private readonly Application _app;
        private readonly List<Document> _items = new List<Document>();
        private int _created;

        internal Documents(Application app)
        {
            _app = app;
        }

        public int Count => _items.Count;

        internal void Remove(Document doc)
        {
            _items.Remove(doc);
            if (_app.Active == doc)
            {
                _app.Active = _items.LastOrDefault();
            }
        }

        private Document Register(Document doc, bool visible)
        {
            _items.Add(doc);
            if (visible)
            {
                _app.Active = doc;
            }
            return doc;
        }

        /// <summary>A new empty document; it becomes the active document.</summary>
        public Document Add(object Template = null, object NewTemplate = null, object DocumentType = null, object Visible = null)
        {
            // Template, NewTemplate and DocumentType are ignored, so the document starts empty
            // instead of taking a template's text and styles as it would in Word.
            return Register(new Document(_app, "Document" + ++_created, null), Range.IsMissing(Visible) || Convert.ToBoolean(Visible));
        }

        public Document Add(ref object Template, ref object NewTemplate, ref object DocumentType, ref object Visible) =>
            Add(Template, NewTemplate, DocumentType, Visible);

        /// <summary>Opens a document saved in the stand-in's text form (one paragraph per line).</summary>
        public Document Open(object FileName, object ConfirmConversions = null, object ReadOnly = null, object AddToRecentFiles = null,
            object PasswordDocument = null, object PasswordTemplate = null, object Revert = null, object WritePasswordDocument = null,
            object WritePasswordTemplate = null, object Format = null, object Encoding = null, object Visible = null, object OpenAndRepair = null,
            object DocumentDirection = null, object NoEncodingDialog = null, object XMLTransform = null)
        {
            string path = Path.GetFullPath(Convert.ToString(FileName));
            byte[] bytes = File.ReadAllBytes(path);
            if (bytes.Length > 1 && bytes[0] == 'P' && bytes[1] == 'K')
            {
                throw new NotSupportedException("The stand-in opens documents in its own text form, not Office files: " + path);
            }
            var doc = new Document(_app, Path.GetFileName(path), path) { ReadOnly = !Range.IsMissing(ReadOnly) && Convert.ToBoolean(ReadOnly) };
            string text = System.Text.Encoding.UTF8.GetString(bytes).Replace("\r\n", "\n").TrimEnd('\n').Replace('\n', '\r');
            doc.Main.Insert(0, text);
            // As in Word, an opened document has the cursor at its start.
            doc.SelectionRange.SetRange(0, 0);
            doc.ResetHistory();
            return Register(doc, Range.IsMissing(Visible) || Convert.ToBoolean(Visible));
        }

        public IEnumerator GetEnumerator() => _items.ToList().GetEnumerator();
    }

    public class Document
    {
        internal readonly Story Main;
        internal readonly Range SelectionRange;
        internal readonly List<Table> TableList = new List<Table>();
        internal readonly List<Shape> ShapeList = new List<Shape>();
        internal readonly List<InlineShape> InlineShapeList = new List<InlineShape>();
        internal readonly List<Field> FieldList = new List<Field>();
        internal readonly Dictionary<string, Range> BookmarkList = new Dictionary<string, Range>();
        internal readonly List<(Range range, object editor)> EditableRanges = new List<(Range range, object editor)>();
        private readonly Stack<(string, List<Dictionary<string, object>>)> _undo = new Stack<(string, List<Dictionary<string, object>>)>();
        private (string, List<Dictionary<string, object>>)? _revisionBase;
        internal int RevisionCount;
        internal bool InCustomRecord;
        private bool _customRecordSaved;

        internal Document(Application app, string name, string fullName)
        {
            Application = app;
            Name = name;
            FullName = fullName ?? name;
            Main = new Story(this);
            SelectionRange = new Range(Main, 0, 0);
            Styles = new Styles();
            ActiveWindow = new Window(this);
            Sections = new Sections(this);
            Revisions = new Revisions(this);
            VBProject = new VBProject();
            VBProject.VBComponents.AddDocument("ThisDocument");
            Saved = true;
        }

        public Application Application { get; }
        public string Name { get; }
        public string FullName { get; }
        public bool ReadOnly { get; internal set; }
        public bool Saved { get; set; }
        public Window ActiveWindow { get; }
        public Styles Styles { get; }
        public Sections Sections { get; }
        public Revisions Revisions { get; }
        public VBProject VBProject { get; }
        private readonly PageSetup _pageSetup = new PageSetup();

        /// <summary>Setting it copies another page setup's settings to the document's.</summary>
        public PageSetup PageSetup { get => _pageSetup; set => _pageSetup.CopyFrom(value); }
        public Background Background { get; } = new Background();
        public WdProtectionType ProtectionType { get; set; } = WdProtectionType.wdNoProtection;
        public bool TrackRevisions { get; set; }
        public bool ShowRevisions { get; set; } = true;
        public bool ShowGrammaticalErrors { get; set; } = true;
        public bool ShowSpellingErrors { get; set; } = true;
        public bool GrammarChecked { get; set; }
        public bool SpellingChecked { get; set; }

        public Range Content => new Range(Main, 0, Main.Length);

        public Range Range(object Start = null, object End = null) =>
            new Range(Main, Word.Range.IsMissing(Start) ? 0 : Convert.ToInt32(Start), Word.Range.IsMissing(End) ? Main.Length : Convert.ToInt32(End));

        public Paragraphs Paragraphs => Content.Paragraphs;
        public Tables Tables => Content.Tables;
        public InlineShapes InlineShapes => Content.InlineShapes;
        public Shapes Shapes => new Shapes(this, Main);
        public Fields Fields => Content.Fields;
        public Bookmarks Bookmarks => new Bookmarks(this);
        public Hyperlinks Hyperlinks => new Hyperlinks();

        internal Style ParagraphStyle(Story story, int i)
        {
            object style = story.Props[story.MarkAt(i)].TryGetValue("P.Style", out object s) ? s : null;
            return style is Style st && !st.Deleted ? st : Styles[WdBuiltinStyle.wdStyleNormal];
        }

        /// <summary>Called before any edit: keeps what undo and rejecting revisions go back to.</summary>
        internal void BeforeChange(Story story)
        {
            Saved = false;
            // Edits of other stories mark the document unsaved but leave no undo step and no
            // revision, whereas Word undoes and tracks them as well.
            if (story != Main)
            {
                return;
            }
            if (TrackRevisions)
            {
                _revisionBase = _revisionBase ?? Main.Snapshot();
                RevisionCount++;
            }
            if (!InCustomRecord || !_customRecordSaved)
            {
                _undo.Push(Main.Snapshot());
                _customRecordSaved = InCustomRecord;
            }
        }

        internal void BeginCustomRecord()
        {
            InCustomRecord = true;
            _customRecordSaved = false;
        }

        internal void ResetHistory()
        {
            _undo.Clear();
            Saved = true;
        }

        internal void AcceptRevisions()
        {
            _revisionBase = null;
            RevisionCount = 0;
        }

        internal void RejectRevisions()
        {
            if (_revisionBase != null)
            {
                Main.Restore(_revisionBase.Value);
            }
            AcceptRevisions();
        }

        /// <summary>Takes back the last edits (one custom undo record counts as one).</summary>
        public bool Undo(object Times = null)
        {
            int times = Word.Range.IsMissing(Times) ? 1 : Convert.ToInt32(Times);
            bool any = false;
            for (int i = 0; i < times && _undo.Count > 0; i++)
            {
                Main.Restore(_undo.Pop());
                any = true;
            }
            return any;
        }

        /// <summary>Takes back the grants to edit (of the given editor, or all).</summary>
        public void DeleteAllEditableRanges(object EditorID = null)
        {
            EditableRanges.RemoveAll(g => Word.Range.IsMissing(EditorID) || Equals(g.editor, EditorID));
        }

        /// <summary>
        /// Selects the ranges the editor may edit. The stand-in's selection is one span, so it
        /// runs from the first editable range to the end of the last.
        /// </summary>
        public void SelectAllEditableRanges(object EditorID = null)
        {
            var ranges = EditableRanges.Where(g => g.range.S == Main && (Word.Range.IsMissing(EditorID) || Equals(g.editor, EditorID))).Select(g => g.range).ToList();
            if (ranges.Count > 0)
            {
                Activate();
                SelectionRange.SetRange(ranges.Min(r => r.Start), ranges.Max(r => r.End));
            }
        }

        /// <summary>
        /// Statistic is ignored: any statistic gives the count of non-whitespace characters in the
        /// main text, whereas Word counts words, lines, pages and the others separately.
        /// </summary>
        public int ComputeStatistics(WdStatistic Statistic, object IncludeFootnotesAndEndnotes = null) =>
            Main.Text.ToString().Count(ch => !char.IsWhiteSpace(ch) && ch != '\u0001');

        public void Activate()
        {
            Application.Active = this;
        }

        /// <summary>Writes the text form to the document's file; a document never saved has no file.</summary>
        public void Save()
        {
            // Where Word would open the Save As dialog for a new or read-only document, this
            // throws.
            if (ReadOnly || !FullName.Contains(Path.DirectorySeparatorChar.ToString()))
            {
                throw new COMException("The document has no file to save to, or is read-only.");
            }
            // Only the main text is written, one paragraph per line, so formatting, tables, shapes
            // and bookmarks are lost, unlike a save in Word's own formats.
            File.WriteAllText(FullName, Main.Text.ToString(0, Main.Length - 1).Replace("\r", Environment.NewLine) + Environment.NewLine, new UTF8Encoding(false));
            Saved = true;
        }

        public void Close(object SaveChanges = null, object OriginalFormat = null, object RouteDocument = null)
        {
            // With SaveChanges missing, unsaved changes are dropped without the prompt Word shows
            // by default.
            if (!Word.Range.IsMissing(SaveChanges) && (WdSaveOptions)Convert.ToInt32(SaveChanges) == WdSaveOptions.wdSaveChanges)
            {
                Save();
            }
            Application.Documents.Remove(this);
        }

        public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument) => Close(SaveChanges, OriginalFormat, RouteDocument);
    }

    public class Window
    {
        private static int _lastHwnd;
        private readonly Document _doc;

        internal Window(Document doc)
        {
            _doc = doc;
            Selection = new Selection(doc);
        }

        /// <summary>The window's handle: each window of the stand-in gets its own number.</summary>
        public int Hwnd { get; } = System.Threading.Interlocked.Increment(ref _lastHwnd);
        public Selection Selection { get; }
        public View View { get; } = new View();
        public bool DocumentMap { get; set; }
    }

    public class View
    {
        public WdViewType Type { get; set; } = WdViewType.wdPrintView;
        public bool DisplayBackgrounds { get; set; }
    }

    public class Options
    {
        public bool CheckGrammarAsYouType { get; set; } = true;
        public bool CheckSpellingAsYouType { get; set; } = true;
    }

    /// <summary>Groups edits into one undo step of the active document.</summary>
    public class UndoRecord
    {
        private readonly Application _app;

        internal UndoRecord(Application app)
        {
            _app = app;
        }

        public void StartCustomRecord(string Name = "")
        {
            _app.Active?.BeginCustomRecord();
        }

        public void EndCustomRecord()
        {
            if (_app.Active != null)
            {
                _app.Active.InCustomRecord = false;
            }
        }
    }

    public class Dialogs
    {
        private readonly Application _app;

        internal Dialogs(Application app)
        {
            _app = app;
        }

        public Dialog this[WdWordDialog Index] => new Dialog(_app, Index);
    }

    /// <summary>A built-in dialog, asked on the console: the Insert Symbol dialog reads the symbol to type.</summary>
    public class Dialog
    {
        private readonly Application _app;
        private readonly WdWordDialog _kind;

        internal Dialog(Application app, WdWordDialog kind)
        {
            _app = app;
            _kind = kind;
        }

        /// <summary>-1 for OK, 0 for Cancel (end of input).</summary>
        public int Show(object TimeOut = null)
        {
            Console.Write(_kind + ": ");
            string answer = Console.In.ReadLine();
            if (answer == null)
            {
                Console.WriteLine();
                return 0;
            }
            // Whatever kind of dialog was asked for, the console answer is typed at the selection.
            _app.Selection.TypeText(answer);
            return -1;
        }
    }

    public class PageSetup
    {
        public float PageWidth { get; set; } = 595.3f;
        public float PageHeight { get; set; } = 841.9f;
        public float TopMargin { get; set; } = 72f;
        public float BottomMargin { get; set; } = 72f;
        public float LeftMargin { get; set; } = 90f;
        public float RightMargin { get; set; } = 90f;
        public float CharsLine { get; set; } = 39;
        public float LinesPage { get; set; } = 44;
        public WdLayoutMode LayoutMode { get; set; } = WdLayoutMode.wdLayoutModeDefault;
        public int OddAndEvenPagesHeaderFooter { get; set; }

        internal void CopyFrom(PageSetup other)
        {
            foreach (var property in typeof(PageSetup).GetProperties())
            {
                property.SetValue(this, property.GetValue(other));
            }
        }
    }

    public class Background
    {
        public FillFormat Fill { get; } = new FillFormat();
    }

    public class Revisions
    {
        private readonly Document _doc;

        internal Revisions(Document doc)
        {
            _doc = doc;
        }

        /// <summary>
        /// Count is the number of edits made while tracking was on, not Word's count of separate
        /// insertions, deletions and format changes.
        /// </summary>
        public int Count => _doc.RevisionCount;

        public void AcceptAll() => _doc.AcceptRevisions();

        public void RejectAll() => _doc.RejectRevisions();
    }
}
