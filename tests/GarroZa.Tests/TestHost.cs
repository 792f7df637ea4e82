using System.Windows.Forms;
using CyroTra;
using Excel = Microsoft.Office.Interop.Excel;

namespace GarroZa.Tests
{
    /// <summary>
    /// A stand-in Excel (stubs/OfficeHost) with one empty workbook, the add-in context the dialogs
    /// read, and lookups of the dialogs' controls by their designer names.
    /// </summary>
    internal static class TestHost
    {
        internal static Excel.Application NewExcel()
        {
            var app = new Excel.Application();
            app.Workbooks.Add();
            return app;
        }

        internal static AppBaseCtx NewAppCtx()
        {
            return new AppBaseCtx("Excel", "16.0");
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
