/*
 * Statistics commands for the Excel add-in, all returning a success flag with an error code.
 * FuncExtractUnique reads every non-empty cell of a source range and writes each distinct value
 * once, down one column starting at a result range; if the result address does not resolve, it
 * asks the user for one. The sum, average, count, blank-count, max and min commands each pass a
 * name and a formula template to OneRangeExpressionFormula. FuncExtractUnique calls
 * UpdateActualChangeRecord and then RegisterAppUndoEvent on every exit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CSharp;
using Microsoft.Office.Interop.Excel;
using Microsoft.Vbe.Interop;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using Microsoft.Office.Tools.Excel;
using System.Net.Http;
using System.Net.Http.Headers;
using Microsoft.Office.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;
using GarroZa.Properties;
using static GarroZa.ThisAddIn;
using CyroTra;
using Excel = Microsoft.Office.Interop.Excel;
using Serilog;


using System.Collections.Concurrent;

namespace GarroZa
{
    public partial class ExcelFunctions
    {
        /// <summary>
        /// Starts as a failure with UncatchableError; only a completed run switches to success with
        /// RespErrorCode.None.
        /// </summary>
        public (bool, RespErrorCode) FuncExtractUnique(string srcRangeAddress, string setResultRangeAddress)
        {
            bool success = false;
            RespErrorCode errorCode = RespErrorCode.UncatchableError;

            try
            {

                Range srcRange = _RangeHelper.GetValidSourceRange(_thisExcelApp, srcRangeAddress);

                // The null-conditional makes a null Cells compare as not greater than zero, so it
                // is rejected like an empty range.
                if (srcRange == null || !(srcRange.Cells?.Count > 0))
                {
                    _AppLogger.Error("UniqueItems function failed, srcRangeAddress is null or empty.");
                    return (false, errorCode);
                }


                Range setResultRange = _RangeHelper.GetValidSourceRange(_thisExcelApp, setResultRangeAddress);

                if (setResultRange == null)
                {
                    // Prompt default is the current selection without dollar signs, so "$A$1:$B$3"
                    // becomes "A1:B3", or an empty string when nothing is selected.
                    var actionBarInitiaValue = (_thisExcelApp?.Selection?.Address ?? "")?.Replace("$", "");

                    var userInputAddress = _RangeHelper.GetUserInputRange(_thisExcelApp, Resources.TypeResultRangePrompt, "", actionBarInitiaValue);

                    // A cancelled prompt returns failure, though the finally block still runs.
                    if (userInputAddress == null)
                    {
                        return (false, errorCode);

                    }

                    // Address[false, false] yields a relative address, which is then resolved
                    // again.
                    setResultRangeAddress = userInputAddress.Address[false, false].Trim();
                    setResultRange = _RangeHelper.GetValidSourceRange(_thisExcelApp, setResultRangeAddress);

                }

                if (setResultRange == null)
                {
                    _AppLogger.Error("UniqueItems function failed, setResultRangeObject is null.");
                    return (false, errorCode);
                }

                var list = new List<object>();

                // Cells are scanned row by row, left to right, so values are kept in order of
                // first appearance: A1=1, B1=2, A2=2, B2 empty gives [1, 2].
                for (int i = 1; i <= srcRange.Rows.Count; i++)
                {
                    for (int j = 1; j <= srcRange.Columns.Count; j++)
                    {
                        var item = srcRange.Cells[i, j].Value2;

                        // Contains compares boxed values with Equals, so the number 1 and the text
                        // "1" count as different items.
                        if (item != null && !list.Contains(item))
                        {
                            list.Add(item);
                        }
                    }
                }

                // When every cell is empty nothing is written, yet the call still reports success.
                if (list.Count > 0)
                {
                    // Keeps the top-left cell of the result range and makes it one column tall
                    // enough for all items, so three values anchored at C1 fill C1:C3.
                    var resultRange = setResultRange.Resize[list.Count, 1];
                    // Called just before the result cells are overwritten.
                    SaveLastRangeData("");

                    for (int i = 0; i < list.Count; i++)
                    {
                        resultRange.Cells[i + 1, 1].Value2 = list[i];
                    }

                }

                success = true;
                errorCode = RespErrorCode.None;
                return (success: true, errorCode: RespErrorCode.None);
            }
            catch (Exception ex)
            {
                // Only the stack trace is logged, and the method falls through to return the
                // initial failure values.
                _AppLogger.Error(ex.StackTrace);
            }
            finally
            {
                // Runs on every path, including the early returns and the success return.
                UpdateActualChangeRecord();
                RegisterAppUndoEvent();
            }
            return (success, errorCode);
        }


        /// <summary>
        /// These wrappers differ only in the name and the formula template, whose {0} placeholder
        /// is passed to the shared helper.
        /// </summary>
        public (bool, RespErrorCode) FuncSum(string srcRangeAddress, string setResultRangeAddress) => OneRangeExpressionFormula("sum", "=SUM({0})", srcRangeAddress, setResultRangeAddress);
        public (bool, RespErrorCode) FuncAverage(string srcRangeAddress, string setResultRangeAddress) => OneRangeExpressionFormula("average", "=AVERAGE({0})", srcRangeAddress, setResultRangeAddress);
        public (bool, RespErrorCode) FuncCount(string srcRangeAddress, string setResultRangeAddress) => OneRangeExpressionFormula("count", "=COUNT({0})", srcRangeAddress, setResultRangeAddress);
        public (bool, RespErrorCode) FuncCountBlank(string srcRangeAddress, string setResultRangeAddress) => OneRangeExpressionFormula("countblank", "=CountBlank({0})", srcRangeAddress, setResultRangeAddress);
        public (bool, RespErrorCode) FuncMax(string srcRangeAddress, string setResultRangeAddress) => OneRangeExpressionFormula("max", "=MAX({0})", srcRangeAddress, setResultRangeAddress);
        public (bool, RespErrorCode) FuncMin(string srcRangeAddress, string setResultRangeAddress) => OneRangeExpressionFormula("min", "=MIN({0})", srcRangeAddress, setResultRangeAddress);


    }
}
