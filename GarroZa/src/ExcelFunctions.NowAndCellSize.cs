/*
 * Provides two worksheet actions that each return a success flag and a response code. One writes a
 * NOW() formula into a target range and asks the user for a range when the given address does not
 * resolve. The other sets column width and row height on a range. Both start with
 * ApiNotImplemented, so every failure path, including a caught exception, reports that code with
 * false. Only the formula writer updates the change record and registers undo.
 */
using System;
using GarroZa.Properties;

namespace GarroZa
{
    public partial class ExcelFunctions
    {
        #region Function FuncNow
        public (bool, CyroTra.RespErrorCode) FuncNow(string setResultRangeAddress)
        {
            bool suc = false;
            // Stays ApiNotImplemented on every failure path, including a user cancel; only a
            // completed formula write changes it to Success.
            CyroTra.RespErrorCode errCode = CyroTra.RespErrorCode.ApiNotImplemented;
            try
            {
                var setResultRangeObject = _RangeHelper.GetValidSourceRange(_thisExcelApp, setResultRangeAddress, true, false);

                if (setResultRangeObject == null)  //如果无效提示用户选择
                {
                    var srcRangeAddress = _thisExcelApp?.Selection?.Address ?? "";
                    // Strips absolute-reference markers so the prompt's default shows, for
                    // example, A1 instead of $A$1.
                    srcRangeAddress = srcRangeAddress?.Replace("$", "");
                    var setResultRange = _RangeHelper.GetUserInputRange(_thisExcelApp, Resources.TypeResultRangePrompt, "", srcRangeAddress);
                    if (setResultRange == null)
                    {
                        //取消返回
                        return (false, errCode);
                    }

                    // Re-resolves the picked range through the same helper, so a typed address and
                    // a picked range are validated the same way.
                    setResultRangeAddress = setResultRange.Address[false, false].Trim();
                    setResultRangeObject = _RangeHelper.GetValidSourceRange(_thisExcelApp, setResultRangeAddress, true, false);
                }

                if (setResultRangeObject == null)
                {
                    _AppLogger.Error("now function failed, setResultRangeObject is null.");
                    return (false, errCode);
                }

                SaveLastRangeData("");
                setResultRangeObject.Formula = "=NOW()";

                suc = true;
                errCode = CyroTra.RespErrorCode.Success;
            }
            catch (Exception exp)
            {
                _AppLogger.Error(exp.StackTrace);
            }
            finally
            {
                // Runs even after the early returns inside try, so change tracking and undo
                // registration also happen after a cancel or failure.
                UpdateActualChangeRecord();
                RegisterAppUndoEvent();
            }

            return (suc, errCode);

        }
        #endregion

        #region 函数 SetRangeWidthHeight
        public (bool, CyroTra.RespErrorCode) FuncSetRangeWidthHeight(string srcRangeAddress, int colWidth, float rowHeight)
        {
            //如果无效，则尝试使用所选区域
            bool suc = false;
            CyroTra.RespErrorCode errCode = CyroTra.RespErrorCode.ApiNotImplemented;
            try
            {
                var srcRangeObject = _RangeHelper.GetValidSourceRange(_thisExcelApp, srcRangeAddress, true, true);

                if (srcRangeObject == null || !(srcRangeObject.Cells?.Count > 0))
                {
                    _AppLogger.Error("SetRangeWidthHeight function failed, srcRangeAddress is null or empty.");
                    return (false, errCode);
                }

                // Zero or negative values leave that dimension unchanged, so passing 0 for
                // colWidth sets only the row height.
                if (colWidth > 0)
                {
                    srcRangeObject.ColumnWidth = colWidth;
                }

                if (rowHeight > 0)
                {
                    srcRangeObject.RowHeight = rowHeight;
                }

                suc = true;
                errCode = CyroTra.RespErrorCode.Success;
            }
            catch (Exception exp)
            {
                _AppLogger.Error(exp.StackTrace);
            }

            return (suc, errCode);
        }
        #endregion
    }
}
