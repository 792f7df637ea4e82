/*
 * Holds worksheet commands that change cell text and numbers. Extract/remove validates the
 * selection, saves its state for undo, and opens a non-modal dialog that does the work. Rounding
 * asks for a precision if none is given, then rewrites each non-zero numeric cell in place. Both
 * commands save range data before changing anything. In their finally blocks they update the
 * change record and register the undo event, which runs on every exit, early returns included.
 */
using System;
using System.Collections.Generic;

using Excel = Microsoft.Office.Interop.Excel;
using win = System.Windows.Forms;
using GarroZa.WinFormUI;

namespace GarroZa
{
    public partial class ExcelFunctions
    {
        /// <summary>
        /// Removes the last highlight applied to the worksheet.
        /// </summary>
        public void HideHighLight(HighLightCellsArgs focusLightArgs)
        {
            try
            {
                // Exceptions from restoring the highlight are swallowed, so hiding it never
                // reaches the caller as an error.
                RestoreLastHighLight(null, focusLightArgs);
            }
            catch (Exception)
            {
            }
        }

        public void ShowHighLightSameCells(Excel.Worksheet sheet, Excel.Range Target, HighLightSameCellsArgs args)
        {
        }

        public void HideHighLightSameCells()
        {
        }


        /// <summary>
        /// This method extracts string from and removes string from the text in cells. 
        /// Supports extract/remove words from a source text string.
        /// </summary>
        /// <param name="operation"></param>
        /// <param name="extractionOptions"></param>
        /// <param name="dstRange"></param>
        public bool ExtractRemoveString(EnumExtractRemoveStringOperation operation, 
            List<EnumExtractionOptions> extractionOptions,
            string dstRange)
        {
            bool bRes = false;
            try
            {
                // Selection comes back untyped through the dynamic binder and may be a non-range
                // object such as a chart, in which case the cast yields null.
                Excel.Range selection = ((dynamic)_thisExcelApp).Selection as Excel.Range;
                if (selection == null || selection.Cells.Count <= 0)
                {
                    win.MessageBox.Show(Properties.Resources.NoCellsSelected);
                    return false;
                }
                // The first cell's displayed text must be non-empty, because the dialog needs a
                // sample string to work from.
                if (selection.Cells[1, 1].Text == null || string.IsNullOrEmpty(selection.Cells[1, 1].Text))
                {
                    win.MessageBox.Show(Properties.Resources.FirstCellIsEmpty);
                    return false;
                }

                // State is captured before the dialog opens so that later edits can be undone
                // against it.
                SaveLastRangeData(""); // Save current state for undo

                ExtractRemoveStringDlgContext dlgCtx = 
                    new ExtractRemoveStringDlgContext()
                    {
                        Operation = operation,
                        SourceRange = selection.Address[false, false, Excel.XlReferenceStyle.xlA1],
                    };

                // Options are replaced only when the caller passes at least one; a null or empty
                // list keeps whatever the context starts with.
                if (extractionOptions?.Count > 0)
                {
                    dlgCtx.Options = extractionOptions;
                }

                dlgCtx.DestRange = dstRange;

                // The handlers are subscribed before the form is shown, so the form's processing
                // can call back into this class before and after it runs.
                dlgCtx.PreProcessEvent += OnDlgPreProcessEvent;
                dlgCtx.PostProcessEvent += OnDlgPostProcessEvent;
                // Show is non-modal, so this method returns true as soon as the form opens, before
                // any text has been extracted or removed.
                new FrmExtractRemoveString(_thisExcelApp, _AppCtx, _RangeHelper, dlgCtx).Show();
                bRes = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "extract/remove text failed.");
            }
            finally
            {
                UpdateActualChangeRecord();

                RegisterAppUndoEvent();
            }
            return bRes;
        }

        public bool Rounding(EnumRoundingMode roundMode, int decimals, string srcRangeAddress = null)
        {
            bool bRes = false;
            try
            {
                // Only five modes get a title; the integer modes leave it empty, and it is used
                // only as the input box caption.
                string title = "";
                switch (roundMode)
                {
                    case EnumRoundingMode.RoundHalfEven:
                        title = Properties.Resources.RoundHalfEven;
                        break;
                    case EnumRoundingMode.RoundUp:
                        title = Properties.Resources.RoundUp;
                        break;
                    case EnumRoundingMode.RoundDown:
                        title = Properties.Resources.RoundDown;
                        break;
                    case EnumRoundingMode.RoundBankers:
                        title = Properties.Resources.RoundBankers;
                        break;
                    case EnumRoundingMode.RoundHalfUp:
                        title = Properties.Resources.RoundHalfUp;
                        break;
                }
                // Zero decimals means "ask the user". The input box defaults to 2, and type 1
                // restricts input to numbers.
                if (decimals == 0)
                {
                    var val = _thisExcelApp.InputBox(Properties.Resources.RoundKeepDecimals, title, 2, Type.Missing, Type.Missing, Type.Missing, Type.Missing, 1);
                    // Excel's InputBox returns the boolean False when the user cancels, which
                    // aborts the whole command.
                    if (val is bool)
                    {
                        return false;
                    }
                    decimals = (int)val;
                }

                // An explicit address takes precedence; the current selection is used only when no
                // range resolves from it.
                Excel.Range selection = _RangeHelper.GetActiveSheetRangeByAddress(_thisExcelApp, srcRangeAddress);
                if (selection == null)
                {
                    selection = ((dynamic)_thisExcelApp).Selection as Excel.Range;
                }
                if (selection == null)
                {
                    _AppLogger.Error($"Rounding source range is null.");
                    return false;
                }
                if (selection == null || selection.Cells.Count <= 0)
                {
                    win.MessageBox.Show(Properties.Resources.NoCellsSelected);
                    return false;
                }

                // Cell values are saved for undo before the loop overwrites any of them.
                SaveLastRangeData(""); // Save current state for undo

                // Builds a fixed-decimal display format, for example decimals = 3 gives "0.000".
                string format = "0.";
                for (int i = 0; i < decimals; i++)
                {
                    format += "0";
                }

                int rows = selection.Rows.Count;
                int cols = selection.Columns.Count;

                // Excel range cells are 1-based, so both loops run from 1 to the count inclusive.
                for (int i = 1; i <= rows; i++)
                {
                    for(int j = 1; j <= cols; j++)
                    {
                        object value = selection.Cells[i, j].Value;
                        double number = 0;
                        try
                        {
                            // A blank cell converts to 0. A non-numeric string throws and is
                            // mapped to 0, so both kinds of cell are skipped by the check below,
                            // along with genuine zeros.
                            number = Convert.ToDouble(value);
                        }
                        catch (Exception)
                        {
                            number = 0;
                        }

                        if (number != 0)
                        {
                            double val = 0;
                            switch (roundMode)
                            {
                                case EnumRoundingMode.RoundHalfEven:
                                    val = RoundingMethods.RoundHalfEven(number, decimals);
                                    break;
                                case EnumRoundingMode.RoundUp:
                                    val = RoundingMethods.RoundUp(number, decimals);
                                    break;
                                case EnumRoundingMode.RoundDown:
                                    val = RoundingMethods.RoundDown(number, decimals);
                                    break;
                                case EnumRoundingMode.RoundBankers:
                                    val = RoundingMethods.RoundBankers(number, decimals);
                                    break;
                                case EnumRoundingMode.RoundHalfUp:
                                    val = RoundingMethods.RoundHalfUp(number, decimals);
                                    break;
                                // Rounds to zero decimals and writes an int, so no decimal number
                                // format is applied. For example, 3.6 gives 4 if the helper rounds
                                // half up as its name implies.
                                case EnumRoundingMode.RoundInt:
                                    val = RoundingMethods.RoundHalfUp(number, 0);
                                    selection.Cells[i, j].Value = (int)val;
                                    break;
                                // Keeps only the fractional digits as text. For example, -12.345
                                // becomes "-0.345", while 7 has no '.' and is left unchanged.
                                case EnumRoundingMode.RoundStripInt:
                                    string strVal = number.ToString(System.Globalization.CultureInfo.InvariantCulture);
                                    int dec = strVal.IndexOf('.');
                                    if (dec > 0)
                                    {
                                        strVal = (number < 0 ? "-0." : "0.") + strVal.Substring(dec + 1);
                                        selection.Cells[i, j].Value = strVal;
                                    }
                                    break;
                                default:
                                    val = number;
                                    break;
                            }
                            // The format and value are written only when rounding actually changed
                            // the number. A cell that is already at the target precision keeps its
                            // existing display format.
                            if (roundMode != EnumRoundingMode.RoundInt 
                                && roundMode != EnumRoundingMode.RoundStripInt && val != number)
                            {
                                selection.Cells[i, j].NumberFormat = format;
                                selection.Cells[i, j].Value = val;
                            }
                        }
                    }
                }

                // Returning here still runs the finally block, so the change record and undo
                // registration follow every successful pass.
                return true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "extract/remove text failed.");
            }
            finally
            {
                UpdateActualChangeRecord();

                RegisterAppUndoEvent();
            }
            return bRes;
        }
    }
}
