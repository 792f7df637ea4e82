/*
 * Inserts a list of two-dimensional string tables into the active worksheet, stacking them
 * downward from a starting cell. If the given address does not resolve to a range, it starts at A1
 * on a blank sheet, or otherwise asks the user for a range with the current selection as the
 * default. Each non-empty table goes to FuncGenerateTable with its row and column counts and the
 * dialog's table-style flag, and the anchor then moves below it. The returned pair says whether at
 * least one table was built and gives the code from the last successful build.
 */
using Microsoft.Office.Interop.Excel;
using CyroTra.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTra;

namespace GarroZa
{
    public partial class ExcelFunctions
    {
        private (bool, RespErrorCode) ActiveSheetBatchInsertTable(
            List<TableDataModel> tableDataList,
            string startRangeAddress,
            InsertTablesDlgContext dlgCtx)
        {
            bool result = false;
            // Stays InvalidInput when no table is generated, so a list holding only empty tables
            // returns (false, InvalidInput).
            RespErrorCode errorCode = RespErrorCode.InvalidInput;

            try
            {
                Microsoft.Office.Interop.Excel.Range startRange = _RangeHelper.GetValidSourceRange(
                    _thisExcelApp, 
                    startRangeAddress, 
                    allowMultipleSelection: true);

                if (startRange == null) 
                {
                    dynamic activeSheet = _thisExcelApp?.ActiveWorkbook?.ActiveSheet;
                    var existingData = activeSheet?.UsedRange;

                    // A null UsedRange means no sheet was reachable, and this is reported as a
                    // cancel.
                    if (existingData == null)
                    {
                        errorCode = RespErrorCode.OperationCancelled;
                        return (result, errorCode);
                    }
                    else
                    {
                        var usedRows = existingData?.Rows?.Count ?? 0;
                        var usedCols = existingData?.Columns?.Count ?? 0;

                        // A used range of at most one cell with no value means the sheet is blank,
                        // so tables start at A1 without prompting.
                        if (usedRows <= 1 && usedCols <= 1 && existingData.value2 == null)
                            startRangeAddress = "A1";
                        else
                        {
                            var selectionAddress = _thisExcelApp?.Selection?.Address ?? "";
                            // Dollar signs are stripped so the prompt's default shows B3 rather
                            // than $B$3.
                            selectionAddress = selectionAddress?.Replace("$", "");

                            dynamic setResultRangeObject = _RangeHelper.GetUserInputRange(
                                _thisExcelApp,
                                GarroZa.Properties.Resources.TypeResultRangePrompt,
                                "",
                                selectionAddress);
                            if (setResultRangeObject == null)
                            {
                                errorCode = RespErrorCode.OperationCancelled;
                                return (result, errorCode);
                            }

                            // Address[false, false] gives the relative form, matching the
                            // dollar-free address used for the default.
                            startRangeAddress = setResultRangeObject.Address[false, false].Trim();
                        }
                    }

                    startRange = _RangeHelper.GetValidSourceRange(
                    _thisExcelApp, startRangeAddress, allowMultipleSelection: true);
                }

                if (startRange is not Range)            
                {
                    _AppLogger.Error("Apply insert table failed, setResultRangeObject is not Range.");
                    errorCode = RespErrorCode.InvalidRange;
                    return (result, errorCode);
                }

                Range currentStartRange = startRange;
                foreach (var tableData in tableDataList)
                {
                    if ((tableData?.TableData?.Count ?? 0) > 0)
                    {
                        List<List<string>> tableDataList2d = tableData?.TableData ?? new List<List<string>>();
                        int rows = tableDataList2d.Count;
                        int cols = tableDataList2d.Max(x => x.Count);

                        // If every row is an empty list, cols is 0 and the table is skipped
                        // without moving the anchor.
                        if (rows == 0 || cols == 0) continue;

                        (bool ret, RespErrorCode error) = this.FuncGenerateTable(tableDataList2d,
                            currentStartRange,
                             rows,
                             cols,
                             dlgCtx.IsApplyTableStyle);

                        // Only a success updates the code, so a later failed table does not
                        // replace an earlier success.
                        if (ret) 
                        {
                            errorCode = error;
                            result = true;
                        }
                        // Moves down rows + 1, leaving one blank row between tables; a 4-row table
                        // at A1 puts the next one at A6. The move happens even when generation
                        // failed.
                        currentStartRange = currentStartRange.Offset[rows + 1, 0];
                    }
                }
            }
            catch (Exception ex)
            {
                // Tables inserted before the exception stay, and result may still be true when the
                // accumulated pair is returned.
                _AppLogger.Error(ex, $"active sheet batch insert table failed.");
            }
            return (result, errorCode);
        }
    }
}
