/*
 * Reads names from source cells and writes their parts into destination rows. On load, the
 * captions are set first and then the two range pickers and the separator box are filled from the
 * context. Confirm checks three things in order: the separator, the source range and then the
 * destination range. It then stores them in the context, raises the pre-process event, writes the
 * cells, raises the post-process event and closes. Any exception in these steps is only logged,
 * and the form stays open.
 */
using GarroZa.Properties;
using CyroTra;
using Serilog;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;

namespace GarroZa.WinFormUI
{
    /// <summary>
    /// Splits the names in each source cell at the separator (UserNameProcessMethods.ExtractName)
    /// and writes them side by side, one name per cell, from the destination's top-left cell:
    /// one destination row per source cell.
    /// </summary>
    public partial class FrmExtractNames : Form
    {
        private AppBaseCtx _AppCtx { get; set; }
        private Excel.Application _ExcelApp;
        private ILogger _AppLogger;
        private RangeHelper _RangeHelper { get; set; }
        private ExtractUserNameDlgContext _DlgCtx { get; set; }

        public FrmExtractNames(Excel.Application excelApp, AppBaseCtx appCtx, RangeHelper rangeHelper, ExtractUserNameDlgContext dlgCtx)
        {
            this._AppCtx = appCtx;
            this._ExcelApp = excelApp;
            this._AppLogger = this._AppCtx.AppLogger;
            this._RangeHelper = rangeHelper;
            this._DlgCtx = dlgCtx;

            InitializeComponent();
        }

        private void init_language()
        {
            try
            {
                this.Text = Resources.RibbonCNNameFmtExtract;
                this.SplitLbl.Text = Resources.TypeSplitCharPrompt;
                this.ConfirmBtn.Text = Resources.Confirm;
            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex, "init language failed.");
            }
        }

        private void init_ui()
        {
            try
            {
                this.SplitTxt.Text = _DlgCtx.SplitStr;
                // Without a destination the names go to the columns right of the source.
                string dstText = _DlgCtx.DestRange;
                Excel.Range srcRange = _RangeHelper.GetActiveSheetRangeByAddress(_ExcelApp, _DlgCtx.SourceRange);
                // For a source of A1:B3, Offset[0, 2] gives C1:D3. This happens only when no
                // destination is stored and the source address resolves; otherwise dstText is left
                // as stored.
                if (string.IsNullOrEmpty(dstText) && srcRange != null)
                    dstText = srcRange.Offset[0, srcRange.Columns.Count].Address[false, false, Excel.XlReferenceStyle.xlA1];
                this.SrcSelectRangeCtl.InitControl(_ExcelApp, _RangeHelper, _DlgCtx.SourceRange, Resources.SelectRangePrompt, Resources.SrcRange);
                this.DstSelectRangeCtl.InitControl(_ExcelApp, _RangeHelper, dstText, Resources.SelectRangePrompt, Resources.DestRange);
            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex, "init ui failed.");
            }
        }

        private void ConfirmBtn_Click(object sender, EventArgs e)
        {
            try
            {
                // ExtractName splits at one character: the first one typed.
                string splitStr = this.SplitTxt.Text;
                if (string.IsNullOrEmpty(splitStr))
                {
                    MessageBox.Show(Resources.TypeSplitCharPrompt);
                    return;
                }
                string srcAddr = SrcSelectRangeCtl.GetSelectedRange(true);
                Excel.Range srcRange = _RangeHelper.GetActiveSheetRangeByAddress(_ExcelApp, srcAddr);
                if (srcRange == null)
                {
                    MessageBox.Show(Resources.IvalidSourceRange);
                    return;
                }
                string dstAddr = DstSelectRangeCtl.GetSelectedRange(true);
                Excel.Range dstRange = _RangeHelper.GetActiveSheetRangeByAddress(_ExcelApp, dstAddr);
                if (dstRange == null)
                {
                    MessageBox.Show(Resources.IvalidDestionRange);
                    return;
                }
                // The context is updated only after all three checks pass, so a rejected attempt
                // keeps the earlier values.
                _DlgCtx.SplitStr = splitStr;
                _DlgCtx.SourceRange = srcAddr;
                _DlgCtx.DestRange = dstAddr;

                // The event runs before any cell is written and receives the destination range. If
                // a later write throws, the post-process event is skipped.
                _DlgCtx.OnPreProcessEvent(this, new DlgPreProcessEventArgs() { DataRangeObject = dstRange });

                UserNameProcessMethods unm = new UserNameProcessMethods();
                Excel.Worksheet ws = dstRange.Worksheet;
                int rows = srcRange.Rows.Count;
                int columns = srcRange.Columns.Count;
                // Source cells are taken row by row; cell (i, j) fills destination row
                // (i - 1) * columns + j, so a one-column source keeps its rows.
                for (int i = 1; i <= rows; i++)
                {
                    for (int j = 1; j <= columns; j++)
                    {
                        // Text is the cell's displayed text. A blank cell writes nothing, but its
                        // destination row is still reserved, because dstRow comes from i and j.
                        string text = ((Excel.Range)srcRange.Cells[i, j]).Text?.Trim();
                        if (string.IsNullOrEmpty(text))
                            continue;
                        // For a 2x2 source with the destination starting at row 5, cells (1,1),
                        // (1,2), (2,1) and (2,2) go to rows 5, 6, 7 and 8.
                        int dstRow = dstRange.Row + (i - 1) * columns + j - 1;
                        List<string> names = unm.ExtractName(text, splitStr[0]);
                        // Only the destination's top-left cell counts. Name k goes to column
                        // dstRange.Column + k, however many columns the chosen range has.
                        for (int k = 0; k < names.Count; k++)
                        {
                            ((Excel.Range)ws.Cells[dstRow, dstRange.Column + k]).Value = names[k];
                        }
                    }
                }
                // The post-process handlers get null event args.
                _DlgCtx.OnPostProcessEvent(this, null);

                this.Close();
            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex, "extract names failed.");
            }
        }

        private void FrmExtractNames_Load(object sender, EventArgs e)
        {
            // Each step catches its own exceptions, so a caption failure still lets the range
            // pickers be filled.
            this.init_language();
            this.init_ui();
        }
    }
}
