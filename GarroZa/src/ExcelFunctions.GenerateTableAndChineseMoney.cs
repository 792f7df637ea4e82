/*
 * Writes a list of string rows into a worksheet block and can shade it with alternating row
 * colors. It also turns numeric cells into Chinese-money text written down one result column.
 * FuncGenerateTable fills a resized target range in one array assignment, autofits it, and can
 * hand the range to ApplyZebraStyle, which adds two conditional-format rules keyed on row parity.
 * FuncConvertToChineseMoney resolves its source and result ranges from the given addresses,
 * falling back to a prompt seeded with the current selection. It then flattens the source row by
 * row into the result column. Both methods return a success flag with RespErrorCode.Success, or
 * RespErrorCode.Others on failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;
using Excel = Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools.Excel;
using Office = Microsoft.Office.Core;
using Microsoft.Office.Tools.Ribbon;
using CyroTra;
using Serilog;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using Action = System.Action;
using TaskStatus = System.Threading.Tasks.TaskStatus;
using Font = System.Drawing.Font;
using System.Security.Policy;
using System.Windows.Media;
using Color = System.Drawing.Color;
using MessageBox = System.Windows.Forms.MessageBox;
using System.Threading.Tasks;

namespace GarroZa
{
    /// <summary>
    /// excel内置函数、方法在这里执行
    /// </summary>
    public partial class ExcelFunctions
    {
        /// <summary>
        /// Returns (true, Success) only when every requested cell is written. rowCount and colCount
        /// must not exceed tableData's dimensions: an out-of-range tableData[i][j] throws into the
        /// inner catch and yields (false, Others).
        /// </summary>
        private (bool, RespErrorCode) FuncGenerateTable(List<List<string>> tableData, Excel.Range dstRange, int rowCount, int colCount, bool applyTableStyle)
        {
            bool succeed = false;
            RespErrorCode errorCode = RespErrorCode.Others;
            try
            {
                if ((tableData?.Count ?? 0) == 0)
                {
                    _AppLogger.Error("InsertTable function failed, tableData is null or empty.");
                    return (succeed, errorCode);
                }

                // Resize keeps dstRange's top-left cell and makes the block exactly rowCount by
                // colCount, so the array below maps one-to-one onto it.
                dstRange = dstRange.Resize[rowCount, colCount];
                //直接写入二维数组效率最高
                try
                {
                    // Filling an object[,] and assigning Value2 once writes the whole block in a
                    // single call instead of one call per cell.
                    object[,] datas = new object[rowCount, colCount];
                    for (int i = 0; i < rowCount; i++)
                    {
                        for (int j = 0; j < colCount; j++)
                        {
                            datas[i, j] = tableData[i][j];
                        }
                    }
                    dstRange.Value2 = datas;
                    dstRange.EntireColumn.AutoFit();
                    dstRange.EntireRow.AutoFit();

                    // Passing 1 as startRow makes the shading parity follow the worksheet row
                    // number itself.
                    if (applyTableStyle)
                        ApplyZebraStyle(dstRange, 1);
                    succeed = true;
                    errorCode = RespErrorCode.Success;
                }
                catch
                {
                    _AppLogger.Error("InsertTable failed, invalid data.");
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }

            return (succeed, errorCode);

        }

        public void ApplyZebraStyle(Excel.Range dataRange, int startRow)
        {

            try
            {
                // With startRow 1, row 2 gives MOD(2,2)=0, so formula1 matches and the row gets
                // RowColors[0]. Row 3 gives MOD(3,2)=1 and gets RowColors[1]. ROW() is the sheet
                // row, not the position inside the range.
                string formula1 = string.Format("=MOD(ROW()-{0}+1,2)=0", startRow);
                string formula2 = string.Format("=MOD(ROW()-{0}+1,2)=1", startRow);
                // Clears any fixed fill so only the conditional colors show.
                dataRange.Interior.ColorIndex = Excel.XlColorIndex.xlColorIndexNone;
                dataRange.FormatConditions.Add(Excel.XlFormatConditionType.xlExpression, Excel.XlFormatConditionOperator.xlGreaterEqual, formula1)
                         .Interior.Color = RowColors[0];
                dataRange.FormatConditions.Add(Excel.XlFormatConditionType.xlExpression, Excel.XlFormatConditionOperator.xlGreaterEqual, formula2)
                         .Interior.Color = RowColors[1];
                // StopIfTrue on both rules makes Excel skip later rules once one of them matches a
                // cell.
                dataRange.FormatConditions[1].StopIfTrue = true;
                dataRange.FormatConditions[2].StopIfTrue = true;
            }
            catch (Exception ex)
            {
                // Failures are only logged and not rethrown, so FuncGenerateTable still reports
                // success even if the styling did not apply.
                _AppLogger.Error(ex, "apply style failed.");
            }
        }

        /// <summary>
        /// setResultRangeAddress may be null; in that case the user is prompted for where the
        /// results go.
        /// </summary>
        public (bool succued, RespErrorCode errCode) FuncConvertToChineseMoney(string srcRangeAddress, string setResultRangeAddress = null)
        {
            bool succeed = false;
            RespErrorCode errorCode = RespErrorCode.Others;

            try
            {
                Excel.Range srcRangeObject = _RangeHelper.GetValidSourceRange(_thisExcelApp, srcRangeAddress, true, true);
                // When the given address yields no cells, the selection address with its $ signs
                // stripped (for example $A$1:$A$5 becomes A1:A5) is offered as the default in an
                // input prompt. Cancelling the prompt returns (false, Others).
                if (srcRangeObject == null || (srcRangeObject?.Cells.Count ?? 0) == 0)
                {
                    string rangeAddress = "";
                    if (!string.IsNullOrEmpty(_thisExcelApp?.Selection?.Address))
                    {
                        rangeAddress = _thisExcelApp.Selection.Address;
                    }
                    rangeAddress = rangeAddress.Replace("$", "");
                    var rangeInput = _RangeHelper.GetUserInputRange(_thisExcelApp, Properties.Resources.ConvertToChineseMoneyTip, Properties.Resources.SrcRange, rangeAddress);
                    if (rangeInput == null)
                    {
                        return (false, errorCode);
                    }
                    srcRangeObject = rangeInput;
                }

                if (srcRangeObject == null || srcRangeObject.Cells.Count < 1)
                {
                    _AppLogger.Error("Convert2chinesemoney function failed, srcRangeObject is null.");
                    return (succeed, errorCode);
                }

                var setResultRangeObject = _RangeHelper.GetValidSourceRange(_thisExcelApp, setResultRangeAddress, true, false);
                if (setResultRangeObject == null)
                {
                    dynamic rangeAddressObject = _thisExcelApp?.Selection?.Address ?? "";
                    string rangeAddress = rangeAddressObject?.Replace("$", "");
                    var setResultRangeInput = _RangeHelper.GetUserInputRange(_thisExcelApp, Properties.Resources.ConvertToChineseMoneyTip, Properties.Resources.TypeResultRangePrompt, rangeAddress);
                    if (setResultRangeInput == null)
                    {
                        return (false, errorCode);
                    }
                    // Address[false, false] gives the relative form, such as B2. That address is
                    // then resolved through GetValidSourceRange the same way as a caller-supplied
                    // one.
                    setResultRangeAddress = setResultRangeInput.Address[false, false].Trim();
                    setResultRangeObject = _RangeHelper.GetValidSourceRange(_thisExcelApp, setResultRangeAddress, true, false);

                }
                if (setResultRangeObject == null)
                {
                    _AppLogger.Error("Convert2chinesemoney function failed, setResultRangeObject is null.");
                    return (succeed, errorCode);
                }

                //计算修饰区域大小
                var targetRangeObject = setResultRangeObject.Resize[srcRangeObject.Count, 1];
                // Called before any result cell is written.
                SaveLastRangeData("");
                //遍历选区单元格
                for (int i = 1; i <= srcRangeObject.Rows.Count; i++)
                {
                    for (int j = 1; j <= srcRangeObject.Columns.Count; j++)
                    {
                        // Empty source cells are skipped and leave their result cell unchanged.
                        dynamic cellValue = srcRangeObject.Cells[i, j].Value;
                        if (cellValue != null)
                        {
                            // Errors are caught per cell, so a value that cannot be converted to
                            // decimal or money text leaves only that result cell unwritten and the
                            // loop continues.
                            try
                            {
                                decimal money = Convert.ToDecimal(cellValue);
                                // Source cells are flattened row by row into one column. For a
                                // 2-row, 3-column source, cell (2, 1) goes to result row (2-1)*3+1
                                // = 4.
                                targetRangeObject.Cells[(i - 1) * srcRangeObject.Columns.Count + j, 1].Value2 = NumberToChineseMoney.Convert(money);
                            }
                            catch
                            {

                            }
                        }
                    }
                }
                succeed = true;
                errorCode = RespErrorCode.Success;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
            finally
            {
                // Runs on every exit, including the early returns after a cancelled prompt, so the
                // change record and undo hook are updated even when nothing was written.
                UpdateActualChangeRecord();
                RegisterAppUndoEvent();
            }

            return (succeed, errorCode);
        }
    }
}
