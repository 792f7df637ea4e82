/*
 * Restores recorded cell values, extracts the active workbook's sheet contents as size-limited row
 * lists, and paints a row/column highlight around a target range while keeping the fills it
 * covers. GetActiveWorkbookSheetsContent orders sheets by used row count, gives each a share of
 * the remaining character budget, and calls ParseSheetData for each one. ShowHighLight first calls
 * RestoreLastHighLight, then SaveCurrentHighLight, then paints. The caller's HighLightCellsArgs
 * carries the last range, its sheet name and the saved fills from one call to the next.
 * BulkRestore writes each entry of _currentChanges back into the currently active sheet.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using CyroTra;
using Newtonsoft.Json;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using System.Windows;
using Window = System.Windows.Window;

namespace GarroZa
{
    public partial class ExcelFunctions
    {
        public event EventHandler<MacrosExecutedEventArgs> MacroFunctionExecuted;

        // 批量恢复

        public void BulkRestore()
        {
            // Screen updating is off and calculation is manual while cells are written, so each
            // write does not trigger a redraw or recalculation; the finally block always turns
            // both back on and leaves calculation automatic, whatever the mode was before.
            var excelApp = Globals.ThisAddIn.Application;
            excelApp.ScreenUpdating = false;
            excelApp.Calculation = XlCalculation.xlCalculationManual;

            try
            {
                foreach (var change in _currentChanges)
                {
                    // Each cell has its own try, so one failed write is logged and the loop goes
                    // on with the remaining changes.
                    try
                    {
                        excelApp.ActiveSheet.Cells[change.Row, change.Column].Value2 = change.OldValue;
                    }
                    catch (Exception ex)
                    {
                        _AppLogger.Error($"BulkRestore failed, row:{change.Row}, col:{change.Column}, error:{ex.Message}");
                    }
                }
            }
            finally
            {
                excelApp.ScreenUpdating = true;
                excelApp.Calculation = XlCalculation.xlCalculationAutomatic;
            }
        }

        #region 工作表

        /// <summary>
        /// Returns a map from sheet name to parsed content, or an empty map when there is no active
        /// workbook or an exception occurs before any sheet is added. maxContentSize is a character
        /// budget for all sheets together.
        /// </summary>
        public Dictionary<string, SheetItemModel> GetActiveWorkbookSheetsContent(int maxContentSize)
        {
            Dictionary<string, SheetItemModel> sheetsContent = new Dictionary<string, SheetItemModel>();
            _thisExcelApp.ScreenUpdating = false;
            _thisExcelApp.EnableEvents = false;
            Workbook activeWorkbook = null;
            try
            {
                activeWorkbook = Globals.ThisAddIn.Application.ActiveWorkbook;
                if (activeWorkbook == null)
                {
                    return sheetsContent;
                }

                var t0 = DateTime.Now;



                var sheetsWithRange = new List<(Worksheet sheet, int usedRows)>();

                foreach (Worksheet sheet in activeWorkbook.Sheets)
                {
                    var  usedRowsLength = sheet.UsedRange?.Rows?.Count ?? 0;
                    if (usedRowsLength > 0)
                    {
                        int usedRows = sheet.UsedRange.Rows.Count;                       
                  
                        sheetsWithRange.Add((sheet, usedRows));
                    }
                }

                // Smallest sheets come first, so they fit inside their share and whatever they
                // leave unused passes to the larger sheets that follow.
                var sortedSheetList = sheetsWithRange
                    .OrderBy(t => t.usedRows)
                    .Select(t => t.sheet)
                    .ToList();

                var contentSize = maxContentSize;

                var totalSheets = sortedSheetList.Count;
                var parsedCellCount = 0;

                foreach (var (sheet, sheetIndex) in sortedSheetList.Select((s, i) => (s, i)))
                {
                    // idx counts the sheets still to parse, from totalSheets down to 1, so the
                    // remaining budget is split evenly among them. Example: with a budget of 1000
                    // and 3 sheets, the first gets 1000/3 = 333; if it uses 300, the second gets
                    // 700/2 = 350; the last gets all that is left.
                    int idx = totalSheets - sheetIndex;
                    int sheetContentLength = (idx != 0) ? (contentSize / idx) : contentSize;

                    var (error, sheetItemResult) = ParseSheetData(sheet, 0, sheetContentLength);

                    // A sheet that fails, or that yields no rows, is skipped and uses none of the
                    // budget.
                    if (!string.IsNullOrEmpty(error))
                    {
                        _AppLogger.Error("get item sheet data failed. sheet:" + sheet?.Name + ", err:" + error);
                        continue;
                    }

                    var sheetItemModel = sheetItemResult.Data;

                    if (sheetItemModel == null || sheetItemModel.Data == null || sheetItemModel.Data.Count == 0)
                    {
                        continue;
                    }

                    parsedCellCount += sheetItemResult.CellsCount;

                    sheetsContent.Add(sheet.Name, sheetItemModel);

                    // Parsing stops once the budget is used up, so larger sheets later in the
                    // order may be left out entirely.
                    contentSize -= sheetItemResult.ContentSize;

                    if (contentSize <= 0)
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "GetWorkbookSheetsContent failed.");
            }
            finally
            {
                // Runs on the early return as well, so events and screen updating are turned back
                // on in every case.
                OfficeCommon.ReleaseCOMObject(activeWorkbook);
                _thisExcelApp.ScreenUpdating = true;
                _thisExcelApp.EnableEvents = true;
            }

            return sheetsContent;
        }

        /// <summary>
        /// totalContentSize is added to the running size in the per-cell limit check, and the
        /// caller passes 0. A non-empty error is returned only for a null worksheet; empty or
        /// failed parses return "" with Data still null, which the caller treats as "skip".
        /// </summary>
        private (string error, SheetItemResult sheetItemResult) ParseSheetData(Worksheet worksheet, int totalContentSize, int maxContentSize)
        {
            var contentSize = 0;
            var cellsCount = 0;

            var sheetItemResult = new SheetItemResult { ContentSize = 0, Data = null, CellsCount = 0 };

            Range usedRange = null;
            Range cell = null;

            try
            {
                if (worksheet == null)
                {
                    _AppLogger.Error("parse sheet data failed");
                    return ("parse sheet data failed", sheetItemResult);
                }

                usedRange = worksheet.UsedRange;

                if (usedRange == null)
                {
                    return ("", sheetItemResult);
                }

                if (usedRange.Rows.Count == 0 || usedRange.Columns.Count == 0)
                {
                    return ("", sheetItemResult);
                }

                // For a used range of one cell, Value2 is a single value rather than an array, so
                // such a sheet gives an empty result. The array Excel returns is 1-based, which is
                // why both loops start at 1.
                if (!(usedRange.Value2 is object[,] data))
                {
                    return ("", sheetItemResult);
                }

                _AppLogger.Information($"parse sheet data start. now:{DateTime.Now}");

                int rowCount = data.GetLength(0);
                int colCount = data.GetLength(1);

                bool escaped = false;

                var sheetContent = new List<object>(rowCount);



                for (int r = 1; r <= rowCount; r++)
                {
                    if (contentSize >= maxContentSize)
                        break;

                    // Slot 0 holds the row label; it stays "" unless the row turns out to have
                    // content.
                    var rowList = new List<object>(colCount+1) { "" };
                    for (int c = 1; c <= colCount; c++)
                    {
                        object value = data[r, c];
                        string cellValue = "";

                        if (value != null && value != DBNull.Value && !string.IsNullOrEmpty(value.ToString()))
                        {
                            cellValue = value.ToString();
                        }

                        // For formats other than General or Text, the displayed Text replaces the
                        // raw value; for example, 0.5 with format "0%" becomes "50%". Text that
                        // starts with "#" keeps the raw value unless it appears in CellErrorTypes,
                        // in which case the cell becomes empty.
                        if (value != null && value != DBNull.Value && !string.IsNullOrEmpty(value.ToString()))
                        {
                            cell = usedRange.Cells[r, c];
                            cellsCount += 1;
                            if (cell != null)
                            {
                                try
                                {
                                    var numberFormat = cell.NumberFormat;
                                    if (numberFormat != null)
                                    {
                                        var numberFormatString = numberFormat.ToString();
                                        if (!numberFormatString.Contains("General") && !numberFormatString.Contains("Text"))
                                        {
                                            var f = cell.Text;
                                            if (f != null)
                                            {
                                                var s = f.ToString();
                                                if (!s.StartsWith("#"))
                                                {
                                                    cellValue = s;
                                                }
                                                else if (CellErrorTypes.Contains(s))
                                                {
                                                    cellValue = "";
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    _AppLogger.Error(e, "get cell value failed.");
                                }
                            }
                        }

                        rowList.Add(cellValue);

                        // Each cell costs its length plus 4, including empty cells, and each kept
                        // row costs another 4. Example: a row of "ab" and "" costs 2+4+0+4+4 = 14.
                        contentSize += cellValue.Length;
                        contentSize += 4;

                        // When the limit is crossed partway through a row, that partial row is
                        // dropped, but its cost stays in contentSize.
                        if (contentSize + totalContentSize > maxContentSize)
                        {
                            escaped = true;
                            break;
                        }
                    }

                    if (escaped) break;

                   
                    // Rows with no non-empty cell are left out. The label r is the position inside
                    // the used range, not the sheet row: if the used range starts at row 3, label
                    // "1" means sheet row 3.
                    if (rowList.Any(x => !string.IsNullOrEmpty(x.ToString())))
                    {
                        rowList[0] = r.ToString();
                        sheetContent.Add(rowList.ToArray());
                        contentSize += 4;
                    }
                }

                var sheetItemModel = new SheetItemModel
                {
                    StartColumn = usedRange.Columns.Column,
                    Data = sheetContent,
                    Meta = null,
                };

                sheetItemResult.ContentSize = contentSize;
                sheetItemResult.Data = sheetItemModel;
                sheetItemResult.CellsCount = cellsCount;

                if (escaped)
                {
                    _AppLogger.Information("content size over max size. ignore it.");
                }

                return ("", sheetItemResult);
            }
            catch (Exception ex)
            {
                // Exceptions are logged here and return an empty error, so the caller treats a
                // failed sheet as empty rather than logging it a second time.
                _AppLogger.Error(ex, "parse sheet data failed.");
                return ("", sheetItemResult);
            }
            finally
            {
                OfficeCommon.ReleaseCOMObject(cell);
                OfficeCommon.ReleaseCOMObject(usedRange);
            }
        }
        #endregion

        #region 高亮
        private RangeHelper _RangeHelper { get; set; }

        private string _VbeWindowTitle { get; set; }


        





        private bool _IsUndoMgrAddinLoaded { get; set; }

        /// <summary>
        /// Sets up the change list and helper objects, then takes the logger and ini access from
        /// the context and caches the Excel Application used by the other methods.
        /// </summary>
        public ExcelFunctions(AppBaseCtx appCtx, RangeHelper rangeHelper)
        {
            _currentChanges = new List<CellChange>();
            _UserNameProcessMethods = new UserNameProcessMethods();
            _UserIDCardProcessMethods = new UserIDCardProcessMethods();
            _LastModiRangeArgs = new LastModiRangeArgs();

            _AppCtx = appCtx;
            _IniOp = appCtx.IniOp;
            _AppLogger = appCtx.AppLogger;
            MyThisAddin = Globals.ThisAddIn;
            _thisExcelApp = MyThisAddin.Application;

            _RangeHelper = rangeHelper;

            MyFunctionCalling = new FunctionCalling(appCtx);
            _MacrosCallingMgr = new MacrosCalling(appCtx);

        }

        /// <summary>
        /// Does nothing unless a previous highlight was saved. It then clears the fill on the whole
        /// rows and columns of the last range and puts back the saved fills. Afterwards it clears
        /// the state, so a second call has no effect.
        /// </summary>
        private void RestoreLastHighLight(Worksheet sheet, HighLightCellsArgs focusLightArgs)
        {
            try
            {
                if (focusLightArgs.LastRange != null)
                {
                    // The stored name is lowercase, so the current sheet's name is lowercased
                    // before comparing; on a mismatch the sheet is looked up by the stored name.
                    if (sheet == null || sheet.Name.ToLower() != focusLightArgs.LastWorkSheetName)
                    {
                        sheet = _thisExcelApp.Worksheets[focusLightArgs.LastWorkSheetName];
                    }

                    if (sheet == null)
                    {
                        _AppLogger.Error(@"restore last highlight failed, sheet name: " + focusLightArgs.LastWorkSheetName + " not found.");
                        return;
                    }

                    var lastRange = focusLightArgs.LastRange;
                    lastRange.EntireRow.Interior.ColorIndex = Constants.xlNone;
                    lastRange.EntireColumn.Interior.Color = Constants.xlNone;

                    // Only cells inside the used range that had a fill were saved; any other cell
                    // in those rows and columns ends up with no fill.
                    foreach (RangeRowColData lastEntireCellsColor in focusLightArgs.LastEntireCellsColors)
                    {
                        dynamic lastCellsToRestore = sheet.Cells[lastEntireCellsColor.Row, lastEntireCellsColor.Col];
                        lastCellsToRestore.Interior.Color = lastEntireCellsColor.Value;
                    }

                    focusLightArgs.LastRange = null;
                    focusLightArgs.LastEntireCellsColors.Clear();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Records the target, the lowercased sheet name, and the fill colour of every filled cell
        /// in the used range that shares a row or a column with the target. Example: for target
        /// B2:C3, E3 qualifies through its row and B10 through its column. This visits every cell
        /// of the used range.
        /// </summary>
        private void SaveCurrentHighLight(Worksheet sheet, Range Target, HighLightCellsArgs focusLightArgs)
        {
            try
            {
                focusLightArgs.LastWorkSheetName = sheet.Name.ToLower();
                focusLightArgs.LastRange = Target;
                focusLightArgs.LastEntireCellsColors.Clear();

                int targetStartRow = Target.Row;
                int targetEndRow = Target.Row + Target.Rows.Count - 1;
                int targetStartCol = Target.Column;
                int targetEndCol = Target.Column + Target.Columns.Count - 1;

                foreach (dynamic row in sheet.UsedRange.Rows)
                {
                    foreach (Range cell in row.Cells)
                    {
                        int currRow = cell.Row;
                        int currCol = cell.Column;
                        bool isRightHighlightRowOrCol = (currRow >= targetStartRow && currRow <= targetEndRow) ||
                                                        (currCol >= targetStartCol && currCol <= targetEndCol);

                        if (isRightHighlightRowOrCol)
                        {
                            // Cells with no fill are not recorded, because clearing the rows and
                            // columns in RestoreLastHighLight already brings them back.
                            if ((int)cell.Interior.ColorIndex != (int)Constants.xlNone)
                            {
                                var lastEntireCellsColor = new RangeRowColData
                                {
                                    Row = currRow,
                                    Col = currCol,
                                    Value = cell.Interior.Color
                                };
                                focusLightArgs.LastEntireCellsColors.Add(lastEntireCellsColor);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sets the locale-dependent number format; a null range is ignored and errors are
        /// swallowed.
        /// </summary>
        private void SetNumberFormatLocal(Range range, string format)
        {
            try
            {
                if (range != null)
                {
                    range.NumberFormatLocal = format;
                }
            }
            catch (Exception)
            {
            }
        }

        public void ShowHighLight(Worksheet sheet, Range Target, HighLightCellsArgs focusLightArgs)
        {
            try
            {
                // Only the same Range reference counts as unchanged; a repeat call with it returns
                // without repainting.
                if (focusLightArgs.LastRange == Target)
                {
                    return;
                }

                // The old highlight is removed before the new fills are saved, so the saved
                // colours are the cells' own fills and not the previous highlight colour.
                RestoreLastHighLight(sheet, focusLightArgs);
                SaveCurrentHighLight(sheet, Target, focusLightArgs);

                switch (focusLightArgs.ShowStyle)
                {
                    case EnumHighlightCellShowStyle.RowOnly:
                        // ColorTranslator.ToOle turns the configured System.Drawing.Color into the
                        // OLE colour value that Interior.Color takes.
                        Target.EntireRow.Interior.Color = System.Drawing.ColorTranslator.ToOle(focusLightArgs.Color);
                        break;
                    case EnumHighlightCellShowStyle.ColumnOnly:
                        Target.EntireColumn.Interior.Color = System.Drawing.ColorTranslator.ToOle(focusLightArgs.Color);
                        break;
                    // Any style other than RowOnly or ColumnOnly paints both the rows and the
                    // columns.
                    default:
                        Target.EntireRow.Interior.Color = System.Drawing.ColorTranslator.ToOle(focusLightArgs.Color);
                        Target.EntireColumn.Interior.Color = System.Drawing.ColorTranslator.ToOle(focusLightArgs.Color);
                        break;
                }

                // The target cells themselves are left without a fill so they stand out inside the
                // crossing band; any fill they had inside the used range was saved with their rows
                // and is put back by the next restore.
                Target.Interior.ColorIndex = Constants.xlNone;
            }
            catch (Exception)
            {
            }
        }
        #endregion



    }
}
