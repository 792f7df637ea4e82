// Part of the in-memory Excel stand-in (Microsoft.Office.Interop.Excel): the application, its
// window, worksheet functions and events. A host program creates it (new Application()), adds or
// opens workbooks (Workbooks.Add(), Workbooks.Open(path)) and hands it to the add-in.
// InputBox asks on the console: it prints the prompt and reads the answer from standard input
// (end of input is Cancel).
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Vbe.Interop;

namespace Microsoft.Office.Interop.Excel
{
    public delegate void AppEvents_SheetSelectionChangeEventHandler(object Sh, Range Target);

    public delegate void AppEvents_WorkbookActivateEventHandler(Workbook Wb);

    public abstract class _Application
    {
        public Application Application => (Application)this;
    }

    public class Application : _Application
    {
        private Workbook _activeWorkbook;
        private string _undoText, _undoProcedure;

        public Application()
        {
            Workbooks = new Workbooks(this);
            VBE = new VBE("Book1");
            ActiveWindow = new Window();
        }

        public Workbooks Workbooks { get; }
        public VBE VBE { get; }
        public WorksheetFunction WorksheetFunction { get; } = new WorksheetFunction();
        public bool ScreenUpdating { get; set; } = true;
        public bool EnableEvents { get; set; } = true;
        public XlCalculation Calculation { get; set; } = XlCalculation.xlCalculationAutomatic;

        /// <summary>The stand-in has no main window, so no window handle.</summary>
        public int Hwnd => 0;
        /// <summary>The Office version this stand-in answers as (Office 2016 and later).</summary>
        public string Version => "16.0";

        public Workbook ActiveWorkbook
        {
            get => _activeWorkbook;
            internal set => _activeWorkbook = value;
        }

        public dynamic ActiveSheet => ActiveWorkbook?.ActiveSheetObject;
        public dynamic Selection => ActiveWorkbook?.ActiveSheetObject.SelectionRange;
        public Window ActiveWindow { get; }
        public Sheets Worksheets => (ActiveWorkbook ?? throw Xl.Error()).Worksheets;

        /// <summary>Range["A1:B2"] on the active sheet, or Range["Sheet2!A1"] on a named sheet of the active workbook.</summary>
        public RangeIndexer Range => new RangeIndexer((cell1, cell2) =>
        {
            Worksheet sheet = ActiveWorkbook?.ActiveSheetObject ?? throw Xl.Error();
            if (cell1 is string text)
            {
                Xl.Parse(text, out string sheetName);
                if (sheetName != null)
                {
                    sheet = (Worksheet)ActiveWorkbook.Sheets[sheetName];
                    cell1 = text.Substring(text.LastIndexOf('!') + 1);
                }
            }
            return sheet.GetRange(cell1, cell2);
        });

        public event AppEvents_SheetSelectionChangeEventHandler SheetSelectionChange;
        public event AppEvents_WorkbookActivateEventHandler WorkbookActivate;

        internal void RaiseSheetSelectionChange(Worksheet sheet, Range target)
        {
            if (EnableEvents)
            {
                SheetSelectionChange?.Invoke(sheet, target);
            }
        }

        internal void RaiseWorkbookActivate(Workbook workbook)
        {
            if (EnableEvents)
            {
                WorkbookActivate?.Invoke(workbook);
            }
        }

        /// <summary>
        /// Asks the user on the console. Type 1 wants a number, 2 text, 4 a logical value, 8 a
        /// range address; an answer of the wrong kind is asked again. An empty answer takes
        /// Default; end of input is Cancel and gives false.
        /// </summary>
        public dynamic InputBox(string Prompt, object Title = null, object Default = null, object Left = null, object Top = null, object HelpFile = null, object HelpContextID = null, object Type = null)
        {
            int type = Xl.IsMissing(Type) ? 2 : Convert.ToInt32(Type);
            while (true)
            {
                string title = Xl.IsMissing(Title) ? "" : Convert.ToString(Title);
                Console.Write((title.Length > 0 ? title + ": " : "") + Prompt + (Xl.IsMissing(Default) ? "" : " [" + Default + "]") + " ");
                string answer = Console.In.ReadLine();
                if (answer == null)
                {
                    Console.WriteLine();
                    return false;
                }
                answer = answer.Length == 0 && !Xl.IsMissing(Default) ? Convert.ToString(Default) : answer;
                try
                {
                    switch (type)
                    {
                        case 1:
                            return double.Parse(answer, System.Globalization.CultureInfo.InvariantCulture);
                        case 4:
                            return bool.Parse(answer);
                        case 8:
                            return Range[answer];
                        default:
                            return answer;
                    }
                }
                catch (Exception ex) when (ex is FormatException || ex is COMException)
                {
                    Console.WriteLine("Invalid answer.");
                }
            }
        }

        /// <summary>Records the entry the host's Undo command would offer.</summary>
        public void OnUndo(string Text, string Procedure)
        {
            _undoText = Text;
            _undoProcedure = Procedure;
        }

        /// <summary>
        /// Finds the macro ("Module.Procedure" or "Procedure") in the active workbook's VBA project.
        /// The stand-in has no VBA engine: a macro it finds cannot run and raises NotSupportedException.
        /// </summary>
        public dynamic Run(object Macro, params object[] Args)
        {
            string name = Convert.ToString(Macro);
            string module = name.Contains(".") ? name.Substring(0, name.LastIndexOf('.')) : null;
            string procedure = name.Substring(name.LastIndexOf('.') + 1);
            bool found = ActiveWorkbook != null && ActiveWorkbook.VBProject.VBComponents.Cast<VBComponent>()
                .Where(c => module == null || string.Equals(c.Name, module, StringComparison.OrdinalIgnoreCase))
                .Any(c => System.Text.RegularExpressions.Regex.IsMatch(c.CodeModule.get_Lines(1, c.CodeModule.CountOfLines),
                    @"^\s*(Public\s+|Private\s+)?(Sub|Function)\s+" + System.Text.RegularExpressions.Regex.Escape(procedure) + @"\b",
                    System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Multiline));
            if (!found)
            {
                throw Xl.Error("Cannot run the macro '" + name + "'. The macro may not be available in this workbook.");
            }
            throw new NotSupportedException("The stand-in host does not run VBA: " + name);
        }

        /// <summary>Closes every workbook.</summary>
        public void Quit()
        {
            Workbooks.CloseAll();
        }
    }

    /// <summary>The document window; positions are turned from points into screen pixels at 96 dpi.</summary>
    public class Window
    {
        private static int _lastHwnd;

        /// <summary>The window's handle: each window of the stand-in gets its own number.</summary>
        public int Hwnd { get; } = System.Threading.Interlocked.Increment(ref _lastHwnd);

        public int PointsToScreenPixelsX(double Points) => (int)Math.Round(Points * 96 / 72);

        public int PointsToScreenPixelsY(double Points) => (int)Math.Round(Points * 96 / 72);
    }

    public class WorksheetFunction
    {
        /// <summary>Counts the non-empty cells of ranges and the non-empty other arguments.</summary>
        public double CountA(params object[] Args)
        {
            double count = 0;
            foreach (object arg in Args.Where(a => !Xl.IsMissing(a)))
            {
                count += arg is Range range
                    ? range.Sheet.Store.Keys.Count(k => range.AreaList.Any(a => a.Contains((int)(k >> 15), (int)(k & 0x7FFF))))
                    : 1;
            }
            return count;
        }
    }
}
