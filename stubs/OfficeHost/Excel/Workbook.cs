// Part of the in-memory Excel stand-in (Microsoft.Office.Interop.Excel): the workbooks of an
// application, a workbook and its sheets. Workbooks are saved to and opened from the stand-in's
// text form: "#sheet Name" lines, each followed by that sheet's rows of tab-separated cells
// (a plain tab-separated file opens as a workbook of one sheet).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Vbe.Interop;

namespace Microsoft.Office.Interop.Excel
{
    public class Workbooks : IEnumerable
    {
        private readonly Application _app;
        private readonly List<Workbook> _items = new List<Workbook>();
        private int _created;

        internal Workbooks(Application app)
        {
            _app = app;
        }

        public int Count => _items.Count;

        /// <summary>A new workbook with one empty sheet; it becomes the active workbook.</summary>
        public Workbook Add(object Template = null)
        {
            var workbook = new Workbook(_app, "Book" + ++_created, null);
            workbook.AddSheet(null);
            _items.Add(workbook);
            workbook.Activate();
            return workbook;
        }

        /// <summary>
        /// Opens a workbook saved in the stand-in's text form; it becomes the active workbook,
        /// except an add-in workbook (.xlam, .xla), which opens hidden as in the host.
        /// </summary>
        public Workbook Open(string Filename, object UpdateLinks = null, object ReadOnly = null)
        {
            string path = Path.GetFullPath(Filename);
            byte[] bytes = File.ReadAllBytes(path);
            if (bytes.Length > 1 && bytes[0] == 'P' && bytes[1] == 'K')
            {
                throw new NotSupportedException("The stand-in opens workbooks in its own text form, not Office files: " + path);
            }
            var workbook = new Workbook(_app, Path.GetFileName(path), path) { ReadOnly = !Xl.IsMissing(ReadOnly) && Convert.ToBoolean(ReadOnly) };
            Worksheet sheet = null;
            int row = 0;
            foreach (string line in Encoding.UTF8.GetString(bytes).Replace("\r\n", "\n").Split('\n'))
            {
                if (line.StartsWith("#sheet "))
                {
                    sheet = workbook.AddSheet(line.Substring(7));
                    row = 0;
                    continue;
                }
                sheet = sheet ?? workbook.AddSheet(null);
                sheet.ReadRow(++row, line);
            }
            if (sheet == null)
            {
                workbook.AddSheet(null);
            }
            workbook.ActiveSheetObject = workbook.SheetList[0];
            workbook.Saved = true;
            _items.Add(workbook);
            if (!new[] { ".xlam", ".xla" }.Contains(Path.GetExtension(path).ToLowerInvariant()))
            {
                workbook.Activate();
            }
            return workbook;
        }

        /// <summary>Closes every workbook, as the host does when it quits.</summary>
        internal void CloseAll()
        {
            _items.Clear();
            _app.ActiveWorkbook = null;
        }

        public IEnumerator GetEnumerator() => _items.ToList().GetEnumerator();
    }

    public class Workbook
    {
        internal readonly List<Worksheet> SheetList = new List<Worksheet>();
        internal Worksheet ActiveSheetObject;

        internal Workbook(Application app, string name, string fullName)
        {
            Application = app;
            Name = name;
            FullName = fullName ?? name;
            VBProject = new VBProject();
            VBProject.VBComponents.AddDocument("ThisWorkbook");
            Sheets = new Sheets(this);
        }

        public Application Application { get; }
        public string Name { get; private set; }

        /// <summary>The file path once saved or opened; the bare name before that, as in the host.</summary>
        public string FullName { get; private set; }
        public string Path => FullName.Contains(System.IO.Path.DirectorySeparatorChar.ToString()) ? System.IO.Path.GetDirectoryName(FullName) : "";
        public bool ReadOnly { get; internal set; }
        public bool Saved { get; set; }
        public bool HasPassword => false;
        public bool EnableAutoRecover { get; set; } = true;
        public bool ProtectWindows => false;
        public VBProject VBProject { get; }
        public bool HasVBProject => VBProject.VBComponents.Cast<VBComponent>().Any(c => c.CodeModule.CountOfLines > 0);
        public Sheets Sheets { get; }
        public Sheets Worksheets => Sheets;
        public dynamic ActiveSheet => ActiveSheetObject;

        internal Worksheet AddSheet(string name)
        {
            int n = SheetList.Count + 1;
            while (name == null || SheetList.Any(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase)))
            {
                name = "Sheet" + n++;
            }
            var sheet = new Worksheet(this, name);
            SheetList.Add(sheet);
            ActiveSheetObject = ActiveSheetObject ?? sheet;
            return sheet;
        }

        public void Activate()
        {
            if (Application.ActiveWorkbook != this)
            {
                Application.ActiveWorkbook = this;
                Application.RaiseWorkbookActivate(this);
            }
        }

        /// <summary>Writes a copy in the stand-in's text form; the workbook itself stays as it is.</summary>
        public void SaveCopyAs(object Filename)
        {
            using (var writer = new StreamWriter(Convert.ToString(Filename), false, new UTF8Encoding(false)))
            {
                foreach (Worksheet sheet in SheetList)
                {
                    sheet.WriteTo(writer);
                }
            }
        }
    }

    public class Sheets : IEnumerable
    {
        private readonly Workbook _book;

        internal Sheets(Workbook book)
        {
            _book = book;
        }

        public int Count => _book.SheetList.Count;

        /// <summary>By 1-based position or by name (any case); the host's error when there is none.</summary>
        public dynamic this[object Index]
        {
            get
            {
                Worksheet sheet = Index is string name
                    ? _book.SheetList.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase))
                    : Convert.ToInt32(Index) >= 1 && Convert.ToInt32(Index) <= Count ? _book.SheetList[Convert.ToInt32(Index) - 1] : null;
                return sheet ?? throw new COMException("Subscript out of range", unchecked((int)0x8002000B));
            }
        }

        /// <summary>A new empty sheet before or after the given one (before the active one by default); it becomes active.</summary>
        public dynamic Add(object Before = null, object After = null, object Count = null, object Type = null)
        {
            Worksheet sheet = _book.AddSheet(null);
            _book.SheetList.Remove(sheet);
            int at = !Xl.IsMissing(After) ? _book.SheetList.IndexOf((Worksheet)After) + 1
                : _book.SheetList.IndexOf(!Xl.IsMissing(Before) ? (Worksheet)Before : _book.ActiveSheetObject);
            _book.SheetList.Insert(Math.Max(0, at), sheet);
            sheet.Activate();
            return sheet;
        }

        public IEnumerator GetEnumerator() => _book.SheetList.ToList().GetEnumerator();
    }
}
