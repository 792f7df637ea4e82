// Host example for the Excel add-in (GarroZa): it does the part of Excel and the VSTO runtime
// and no more. It opens a workbook in the stand-in Excel (stubs/OfficeHost), creates the add-in's
// ThisAddIn with it, runs its startup (which builds the ribbon), selects a range, clicks ribbon
// controls by name (an exception in a handler is printed and the host goes on), and prints the
// cells afterwards: text, number format, fill colour and validation list. Excel's input boxes
// read their answers from standard input.
//
// Usage: ExcelHost <workbook file> <range to select> <ribbon control name>...
// The workbook file is the stand-in's text form: "#sheet Name" lines, then rows of tab-separated cells.
using System;
using System.Linq;
using Microsoft.Office.Tools.Ribbon;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelHost
{
    class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: ExcelHost <workbook file> <range to select> <ribbon control name>...");
                return 2;
            }
            var app = new Excel.Application();
            app.Workbooks.Open(args[0]);
            var addIn = new GarroZa.ThisAddIn(new Microsoft.Office.Tools.Excel.ApplicationFactory(), app);
            addIn.RunStartup();
            var ribbon = (RibbonBase)addIn.Ribbons.Single();

            ((Excel.Worksheet)app.ActiveSheet).Range[args[1]].Select();
            if (!RibbonClicks.Run(ribbon, args.Skip(2)))
            {
                return 1;
            }
            foreach (Excel.Worksheet sheet in app.ActiveWorkbook.Worksheets)
            {
                Console.WriteLine("#sheet " + sheet.Name);
                foreach (Excel.Range cell in sheet.UsedRange.Cells)
                {
                    string text = cell.Text, format = cell.NumberFormat, list = cell.Validation.Formula1;
                    bool filled = cell.Interior.ColorIndex != (int)Excel.Constants.xlNone;
                    if (text.Length > 0 || format != "General" || filled || list != null)
                        Console.WriteLine(cell.Address[false, false] + "\t" + text + (format != "General" ? "\t[" + format + "]" : "")
                            + (filled ? "\tfill " + System.Drawing.ColorTranslator.ToHtml(System.Drawing.ColorTranslator.FromOle((int)cell.Interior.Color)) : "")
                            + (list != null ? "\tlist " + list : ""));
                }
            }
            addIn.RunShutdown();
            return 0;
        }
    }
}
