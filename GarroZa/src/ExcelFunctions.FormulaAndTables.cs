/*
 * Writes a formula into a worksheet range and inserts generated tables, either all on the active
 * sheet or one table per worksheet. Both methods resolve their target, call SaveLastRangeData
 * before editing, and in their finally blocks call UpdateActualChangeRecord and then
 * RegisterAppUndoEvent, so both calls run whether the edit succeeds, fails or is cancelled.
 * Outcomes come back as a (success, RespErrorCode) pair instead of as exceptions. The table method
 * also turns off screen updating and sets calculation to manual while it runs.
 */
using Microsoft.Office.Interop.Excel;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CyroTra;
using CyroTra.Controls;
using Serilog;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;


namespace GarroZa
{
    public partial class ExcelFunctions
    {

        /// <summary>
        /// Resolves setResultRangeAddress, and if that fails asks the user for a range, then
        /// assigns formula_content to the range's Formula. Cancelling the prompt returns
        /// OperationCanceled, an unresolvable range returns InvalidParameter, and only a successful
        /// assignment returns Success.
        /// </summary>
        public ValueTuple<bool, RespErrorCode> FuncApplyFormulaContent(string formula_content, string setResultRangeAddress)
        {
            bool success = false;
            RespErrorCode respErrorCode = RespErrorCode.InvalidParameter;
            try
            {
                var setResultRangeObject = _RangeHelper.GetValidSourceRange(_thisExcelApp, setResultRangeAddress, true);
                if (setResultRangeObject == null)
                {
                    // With no application or selection this falls back to an empty string, so the
                    // prompt opens with no default.
                    var cellInfo = _thisExcelApp?.Selection?.Address ?? "";
                    cellInfo = cellInfo?.Replace("$", "");  // 移除行列号中美元符号，减少不必要的干扰
                    var respSelRange = _RangeHelper.GetUserInputRange(_thisExcelApp, Properties.Resources.TypeResultRangePrompt, "", cellInfo);
                    if (respSelRange == null)
                    {
                        // The finally block still runs on this return, so the change record and
                        // undo registration happen even on cancel.
                        return new ValueTuple<bool, RespErrorCode>(false, RespErrorCode.OperationCanceled);
                    }
                    // Address[false, false] yields a relative address such as "B2" instead of
                    // "$B$2".
                    setResultRangeAddress = respSelRange.Address[false, false].Trim();

                    // The re-resolved range can still be null, which the check below handles.
                    setResultRangeObject = _RangeHelper.GetValidSourceRange(_thisExcelApp, setResultRangeAddress, true);


                }
                if (setResultRangeObject == null)
                {
                    _AppLogger.Error("Apply formula failed, setResultRangeObject is null.");
                    return new ValueTuple<bool, RespErrorCode>(false, respErrorCode);
                }

                SaveLastRangeData("");
            
                try
                {
                    // An invalid formula makes this assignment throw, and the inner catch logs it,
                    // leaving success false and the code InvalidParameter.
                    setResultRangeObject.Formula = formula_content;
                    success = true;
                    respErrorCode = RespErrorCode.Success;
                }
                catch
                {
                    _AppLogger.Error("Apply formula failed, invalid formula:" + formula_content);
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
            finally
            {
                UpdateActualChangeRecord();
                RegisterAppUndoEvent();

            }
            return new ValueTuple<bool, RespErrorCode>(success, respErrorCode);
        }

        /// <summary>
        /// Inserts the tables, either one per worksheet or all through a single
        /// ActiveSheetBatchInsertTable call. Calculation is set back to automatic at the end,
        /// whatever mode it had before.
        /// </summary>
        public ValueTuple<bool, RespErrorCode> FuncBatchGenerateTable(List<TableDataModel> tableDataList, string startRangeAddress, InsertTablesDlgContext dlgCtx)
        {
            bool Func_Result = false;
            RespErrorCode respErrorCode = RespErrorCode.InvalidParameter;

            // Turn off screen updating
            _thisExcelApp.ScreenUpdating = false;
            _thisExcelApp.Calculation = XlCalculation.xlCalculationManual;

            try
            {
                SaveLastRangeData("");
                // In multi-table mode every table is placed at the same startRangeAddress on its
                // own sheet.
                if (dlgCtx.IsInsertAsMultiTable == true)  // 创建多个sheet页 文件
                {
                    // insert table into each sheet
                    int exsit_sheets = _thisExcelApp.ActiveWorkbook.Sheets.Count;
                    int max_sheets = tableDataList.Count;

                    // add new sheets if not enough
                    if (exsit_sheets < max_sheets)
                    {
                        // Sheets are added only when short. For example, with 2 existing sheets
                        // and 5 tables, 3 sheets are appended after the last one.
                        for (int i = exsit_sheets; i < max_sheets; i++)
                        {
                            _thisExcelApp.ActiveWorkbook.Sheets.Add(After: _thisExcelApp.ActiveWorkbook.Sheets[_thisExcelApp.ActiveWorkbook.Sheets.Count]);
                        }
                    }

                    for (int i = 0; i < max_sheets; i++)
                    {
                        try
                        {
                            // The Sheets collection is 1-based, so table i goes to sheet i + 1.
                            var sheet = _thisExcelApp.ActiveWorkbook.Sheets[i + 1] as Excel.Worksheet;
                            // Selecting and activating make this sheet the active one before its
                            // table is inserted.
                            sheet.Select(Type.Missing);
                            sheet.Activate();

                            List<TableDataModel> tableDataList_one = new List<TableDataModel>() { tableDataList[i] };
                            (bool sub_success, RespErrorCode sub_respErrorCode) = ActiveSheetBatchInsertTable(tableDataList_one, startRangeAddress, dlgCtx);
                            // The overall result is true if any sheet succeeds, and a later
                            // failure does not reset it. The code returned is the one from the
                            // last successful sheet, or InvalidParameter if none succeed.
                            if (sub_success == true)
                            {
                                Func_Result = sub_success;
                                respErrorCode = sub_respErrorCode;
                            }
                        }
                        catch (Exception ex)
                        {
                            // An exception on one sheet is logged and the loop moves on to the
                            // next table.
                            _AppLogger.Error(ex.StackTrace, "insert table exception.");
                        }

                    }
                }
                else
                {
                    (bool success, RespErrorCode  respErrorCode) exec_result = ActiveSheetBatchInsertTable(tableDataList, startRangeAddress, dlgCtx);
                    // In single-sheet mode the whole list goes through one call, and that call's
                    // result is returned unchanged.
                    Func_Result = exec_result.success;
                    respErrorCode = exec_result.respErrorCode;

                }

            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
            finally
            {
                UpdateActualChangeRecord();
                RegisterAppUndoEvent();

                // Turn screen updating back on
                _thisExcelApp.ScreenUpdating = true;
                _thisExcelApp.Calculation = XlCalculation.xlCalculationAutomatic;
            }
            return new ValueTuple<bool, RespErrorCode>(Func_Result, respErrorCode);
        }
    }
}
