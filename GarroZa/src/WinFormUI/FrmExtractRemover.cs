using CyroTra;
using Excel = Microsoft.Office.Interop.Excel;

namespace GarroZa.WinFormUI
{
    /// <summary>
    /// The ribbon's extract/filter dialog: FrmExtractRemoveString on the selected cells, with the
    /// character types and the operation asked for in the dialog. The excelFuncs snapshot is
    /// taken before the cells are written and compared after, as ExcelFunctions does for its own
    /// dialogs; the ranges used are written back into the passed context.
    /// </summary>
    public class FrmExtractRemover : FrmExtractRemoveString
    {
        public FrmExtractRemover(Excel.Application excelApp, AppBaseCtx appCtx, RangeHelper rangeHelper,
            ExcelFunctions excelFuncs, ExtractRemoverDlgContext dlgCtx)
            : base(excelApp, appCtx, rangeHelper, NewExtractRemoveStringDlgContext(excelApp, excelFuncs, dlgCtx))
        {
        }

        private static ExtractRemoveStringDlgContext NewExtractRemoveStringDlgContext(Excel.Application excelApp,
            ExcelFunctions excelFuncs, ExtractRemoverDlgContext dlgCtx)
        {
            // Without a source in the context the selected cells are the source.
            string srcRange = dlgCtx.SourceRange;
            if (string.IsNullOrEmpty(srcRange))
            {
                var selection = ((dynamic)excelApp).Selection as Excel.Range;
                srcRange = selection?.Address[false, false, Excel.XlReferenceStyle.xlA1];
            }
            ExtractRemoveStringDlgContext strCtx = new ExtractRemoveStringDlgContext()
            {
                SourceRange = srcRange,
                DestRange = dlgCtx.DestRange,
            };
            strCtx.PreProcessEvent += (sender, e) =>
            {
                excelFuncs.SaveLastRangeData();
                dlgCtx.OnPreProcessEvent(sender, e);
            };
            strCtx.PostProcessEvent += (sender, e) =>
            {
                dlgCtx.SourceRange = strCtx.SourceRange;
                dlgCtx.DestRange = strCtx.DestRange;
                excelFuncs.UpdateActualChangeRecord();
                dlgCtx.OnPostProcessEvent(sender, e);
            };
            return strCtx;
        }
    }
}
