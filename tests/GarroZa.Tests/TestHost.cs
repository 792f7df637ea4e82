using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Office.Tools.Ribbon;
using Excel = Microsoft.Office.Interop.Excel;

namespace GarroZa.Tests
{
    /// <summary>
    /// Starts the add-in as Excel does, in the stand-in Excel (stubs/OfficeHost) with one empty
    /// workbook and its data under a temporary ProgramData, and finds controls by their names.
    /// </summary>
    internal static class TestHost
    {
        internal static ThisAddIn StartAddIn(Excel.Application app)
        {
            Environment.SetEnvironmentVariable("ProgramData", Path.Combine(Path.GetTempPath(), "GarroZaTests_" + Guid.NewGuid().ToString("N")));
            app.Workbooks.Add();
            var addIn = new ThisAddIn(new Microsoft.Office.Tools.Excel.ApplicationFactory(), app);
            addIn.RunStartup();
            return addIn;
        }

        internal static RibbonControl RibbonControl(ThisAddIn addIn, string name)
        {
            return ((RibbonBase)addIn.Ribbons[0]).FindControl(name);
        }

        internal static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// Types an address into the range picker named ctlName.
        /// </summary>
        internal static void SetRange(Control form, string ctlName, string address)
        {
            Find<TextBox>(Find<Control>(form, ctlName), "RangeTxt").Text = address;
        }

        internal static void Click(Control form, string buttonName)
        {
            Find<Button>(form, buttonName).PerformClick();
        }
    }
}
