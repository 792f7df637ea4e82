using System;
using System.Collections.Generic;
using System.Linq;

namespace GarroZa
{
    using Microsoft.Office.Interop.Excel;
    using CyroTra;
    using Serilog;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Handle Range Adderss and Data
    /// </summary>
    public class RangeHelper
    {
        /// <summary>
        /// Log object
        /// </summary>
        private ILogger _AppLogger { get; set; }

        /// <summary>
        /// sheetRowIndex-column headers values-list
        /// </summary>
        private Dictionary<string, List<SheetHeadersModel>> _SheetHeaders { get; set; } = new Dictionary<string, List<SheetHeadersModel>>();

        /// <summary>
        /// _SheetHeaders expire time.
        /// </summary>
        private DateTime _SheetHeadersExpireTime { get; set; } = DateTime.Now;

        /// <summary>
        /// Init
        /// </summary>
        /// <param name="logger"></param>
        public RangeHelper(ILogger logger)
        {
            // The logger receives the informational and error messages from the header-caching
            // methods; nothing here checks it for null.
            _AppLogger = logger;
        }

        #region == internal program helper ==

        /// <summary>
        /// 获取行标题
        /// </summary>
        /// <param name="activeSheet"></param>
        /// <param name="rowIndex"></param>
        /// <param name="outConstantCellsRange"></param>
        /// <returns></returns>
        private bool GetRowHeadersRange(Worksheet activeSheet, int rowIndex, out Range outConstantCellsRange)
        {
            // The out value and the result start as null and false, so every early return leaves
            // the caller with no range, including the one for a row with fewer than two filled
            // cells.
            outConstantCellsRange = null;
            bool isGotResult = false;
            Range targetRowRange = null;
            try
            {
                // activeSheet.Rows[rowIndex] is the whole sheet row, so CountA and SpecialCells
                // below look at every column and not just the used range.
                targetRowRange = activeSheet.Rows[rowIndex];
                // A header row needs at least two non-empty cells; a row with one title or none is
                // rejected before SpecialCells is tried.
                if (activeSheet.Application.WorksheetFunction.CountA(targetRowRange) < 2)
                {
                    return false;
                }
                object preOutRange = null;
                try
                {
                    // SpecialCells with xlCellTypeConstants keeps only cells that hold typed
                    // values, dropping formulas and blanks, and the result can have several Areas,
                    // one per contiguous block. Any exception here is swallowed and leaves
                    // preOutRange null.
                    Range constantsRange = targetRowRange.SpecialCells(XlCellType.xlCellTypeConstants);
                    if (constantsRange != null)
                    {
                        int maxRangeCount = 0;
                        // Keeps the largest block, and the first one on ties: with constants in
                        // A1:C1 and E1:H1 the areas count 3 and 4, so E1:H1 is chosen and the
                        // shorter block is ignored.
                        foreach (Range item in constantsRange.Areas)
                        {
                            if (item.Count > maxRangeCount)
                            {
                                maxRangeCount = item.Count;
                                preOutRange = item.Cells;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                }

                // The chosen block must itself span at least two cells, so a row whose constants
                // are all isolated single cells fails here even though CountA passed.
                if (preOutRange == null || (preOutRange as Range).Count < 2)
                {
                    return isGotResult;
                }
                outConstantCellsRange = (Range)preOutRange;
                isGotResult = true;
            }
            catch (Exception exCell)
            {
                Console.WriteLine(exCell.Message);
            }
            finally
            {
                // Runs on every return path, including the early returns inside the try. Only the
                // whole-row range is released; the returned block belongs to the caller.
                if (targetRowRange != null)
                {
                    OfficeCommon.ReleaseCOMObject(targetRowRange);
                }
            }
            return isGotResult;
        }

        /// <summary>
        /// 自动查找工作表中所有的列标题
        /// </summary>
        /// <param name="excelApp"></param>
        private void FindAllColumnTitlesAndCache(Application excelApp)
        {
            try
            {
                // Works only on the active sheet of the given application, whatever sheet a caller
                // has in mind.
                Worksheet worksheet = excelApp.ActiveSheet;
                string sheetName = worksheet.Name;
                //clear cache of this sheet
                _SheetHeaders.Remove(sheetName);
                Range sheetRange = worksheet.UsedRange;
                // This is the last used row, not a count: UsedRange B3:F10 gives 3 + 8 - 1 = 10.
                // The scan starts at row 1 rather than UsedRange.Row, so it also visits the rows
                // above the used block; those are empty and fail GetRowHeadersRange.
                int rows = worksheet.UsedRange.Row + worksheet.UsedRange.Rows.Count - 1;
                // A sheet whose last used row is 1 cannot have a header with a row under it. The
                // cache entry was already removed above, so the sheet ends up with no cached
                // headers.
                if (rows < 2)
                {
                    _AppLogger.Information("sheet {0} has less than 2 rows.", sheetName);
                    return;
                }

                // Stops one row short of the last used row, so the row j + 1 tested below always
                // lies inside the used range.
                for (int j = 1; j <= rows - 1; j++)
                {
                    Range constantCellsRange;
                    if (GetRowHeadersRange(worksheet, j, out constantCellsRange))
                    {
                        int thCount = constantCellsRange.Count;
                        // The row directly under the candidate must contain something; a header
                        // followed by a blank row is not taken.
                        Range testNextRow = worksheet.Rows[j + 1];


                        //not header for empty rows
                        //testNextRow.CountA == 0研判为空行
                        if (worksheet.Application.WorksheetFunction.CountA(testNextRow) > 0)
                        {
                            int hitStringCount = 0;
                            foreach (Range item in constantCellsRange)
                            {
                                Range itemSub = testNextRow.Cells[1, item.Column];
                                if (itemSub.Value != null)
                                {
                                    hitStringCount += 1;
                                }
                            }

                            // This is the share of header columns whose cell in the next row holds
                            // any value. Four header cells with three filled below give 0.75 and
                            // are accepted; two of four give 0.5, and the scan moves on to the
                            // next row.
                            double matchPercent = (double)hitStringCount / (double)constantCellsRange.Count;
                            if (matchPercent >= 0.75)
                            {
                                // Only the first qualifying row is cached, because the break ends
                                // the scan. A sheet with several header blocks therefore gets at
                                // most one entry from this method.
                                CacheRowColumnsTitle(sheetName, constantCellsRange);
                                _AppLogger.Information("Found header row in sheet {0}: {1} (matching {2:P} of columns)",
                                     sheetName, constantCellsRange.Address[ReferenceStyle: XlReferenceStyle.xlA1], matchPercent);
                                j += 1;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, and whatever was cached before the failure
                // stays in place.
                _AppLogger.Error(ex, "FindAllColumnTitlesAndCache");
            }
        }

        /// <summary>
        /// 刷新当前工作表的列标题缓存，注意，请先判断数据是否有变化，避免对结果产生影响
        /// </summary>
        private bool RefreshColumnTitleCache(Worksheet activeSheet)
        {
            // Compares each cached header cell with the sheet and, if any text differs, re-reads
            // every cached header row in place. UpdateRangeColumnsTitle calls it only after
            // IsSheetColumnHeadersMoved has ruled out a shift.
            bool IsChanged = false;
            try
            {
                string sheetName = activeSheet.Name;
                // Here the raw row count of the used range is tested, unlike the last-row index
                // used in FindAllColumnTitlesAndCache.
                int rows = activeSheet.UsedRange.Rows.Count;
                if (rows < 2)
                {
                    _AppLogger.Information("sheet {0} has less than 2 rows.", sheetName);
                    return IsChanged;
                }

                // With no cached entry there is nothing to compare, so the result is false and no
                // rebuild happens here; UpdateRangeColumnsTitle handles the missing case itself.
                if (!_SheetHeaders.ContainsKey(sheetName))
                {
                    return IsChanged;
                }

                foreach (SheetHeadersModel sheetHeader in _SheetHeaders[sheetName])
                {
                    foreach (HeaderCellDefModel cellModel in sheetHeader.Headers)
                    {
                        Range cellCheck = activeSheet.Range[cellModel.CellPos];
                        if (cellCheck != null)
                        {
                            // Value2 is compared as text with the cached string. A cell that
                            // became empty gives null, which differs from every cached value
                            // because only non-empty texts are stored. The first mismatch ends
                            // both loops.
                            if (cellCheck.Value2?.ToString() != cellModel.CellValue)
                            {
                                IsChanged = true;
                                break;
                            }
                        }
                    }
                    if (IsChanged)
                    {
                        break;
                    }
                }

                if (IsChanged)
                {
                    int colCount = activeSheet.UsedRange.Columns.Count;
                    //deep copy
                    Dictionary<string, List<SheetHeadersModel>> oldDict = new Dictionary<string, List<SheetHeadersModel>>();
                    // The rows to re-read are copied into a separate list because
                    // CacheRowColumnsTitle removes and adds models in _SheetHeaders[sheetName],
                    // and enumerating the live list while it changes would throw. Only the list is
                    // copied; the model objects themselves are shared.
                    oldDict[sheetName] = new List<SheetHeadersModel>();
                    oldDict[sheetName].AddRange(_SheetHeaders[sheetName]);

                    foreach (SheetHeadersModel sheetheaderModel in oldDict[sheetName])
                    {
                        try
                        {
                            // Each cached row index is read again. If a row no longer qualifies,
                            // its old model stays in the cache unchanged, and an exception on one
                            // row does not stop the others.
                            if (GetRowHeadersRange(activeSheet, sheetheaderModel.RowIndex, out Range constantCellsRange))
                            {
                                CacheRowColumnsTitle(sheetName, constantCellsRange);
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "RefreshColumnTitleCache");
            }
            return IsChanged;
        }

        /// <summary>
        /// 从常量形式的行标题Range, 将内容缓存到dict[sheetName]=List[SheetHeaderModel]
        /// </summary>
        /// <param name="rowConstantCellsRange"></param>
        /// <returns></returns>
        private bool CacheRowColumnsTitle(string sheetName, Range rowConstantCellsRange)
        {
            // Builds one SheetHeadersModel from a contiguous header block, replaces any cached
            // model for the same row, and records the address of the data block below it. Returns
            // true only when at least one header text was stored.
            bool isUpdated = false;
            try
            {
                int positionRow = rowConstantCellsRange.Row;
                if (!_SheetHeaders.ContainsKey(sheetName))
                {
                    _SheetHeaders.Add(sheetName, new List<SheetHeadersModel>());
                }
                SheetHeadersModel headerModel = new SheetHeadersModel();
                headerModel.RowIndex = positionRow;
                //headers
                int startCol = rowConstantCellsRange.Column;
                // The column span assumes a contiguous block, as GetRowHeadersRange returns: B2:E2
                // gives start 2, count 4 and end 5.
                int endCol = startCol + rowConstantCellsRange.Count - 1;
                headerModel.StartColumnIndex = startCol;
                headerModel.EndColumnIndex = endCol;
                List<HeaderCellDefModel> headerList = new List<HeaderCellDefModel>();
                foreach (Range header in rowConstantCellsRange)
                {
                    //此处不校验空格，避免空空格影响行位移判断
                    if (header?.Value2 != null)
                    {
                        // A numeric header is stored as the ToString text of its Value2, which is
                        // how later lookups compare it.
                        string val = header.Value2.ToString();  // 转换为字符串
                        if (!string.IsNullOrEmpty(val))
                        {
                            // 获取单元格类型
                            object testTypeVal = ((Range)header.Offset[1, 0]).Value2;
                            // The column type is the .NET type name of the value in the cell just
                            // below the header, for example Double for a number or String for
                            // text, and is empty when that cell is blank. Only the first data row
                            // is sampled.
                            string cellDataType = "";
                            if (testTypeVal != null)
                            {
                                cellDataType = testTypeVal.GetType().Name;
                            }

                            // Addresses are stored in relative A1 form such as B2, so later
                            // worksheet.Range lookups resolve them directly.
                            headerList.Add(new HeaderCellDefModel()
                            {
                                CellPos = header.Address[false, false, XlReferenceStyle.xlA1],
                                CellValue = val,
                                ColumnType = cellDataType
                            });
                        }
                    }
                }

                // Count is the number of headers kept, which can be smaller than EndColumnIndex -
                // StartColumnIndex + 1 when some cells in the block yield no text.
                // IsSheetColumnHeadersMoved resizes its check by this Count.
                headerModel.Count = headerList.Count;
                if (headerList.Count > 0)
                {
                    headerModel.Headers = headerList;
                    //clear existed
                    _SheetHeaders[sheetName].RemoveAll(x => x.RowIndex == positionRow);

                    // The model is added before RangeAddress is filled in; because the list holds
                    // the same object, the address set below is visible through the cache.
                    _SheetHeaders[sheetName].Add(headerModel);

                    // 写入数据体的行位置和RangeAddress
                    int lastRowIndex = rowConstantCellsRange.get_End(
                        XlDirection.xlDown).Row;

                    // The data block runs from the header row down to the row that End(xlDown)
                    // reaches from the header range, across the header's columns, header row
                    // included. For example, headers in B2:E2 with data ending at row 40 give
                    // B2:E40.
                    Worksheet sheet = rowConstantCellsRange.Worksheet;
                    string fullRangeAddress = sheet.Range[
                        sheet.Cells[positionRow, startCol],
                        sheet.Cells[lastRowIndex, endCol]
                    ].Address[false, false, XlReferenceStyle.xlA1];

                    headerModel.RangeAddress = fullRangeAddress;
                    isUpdated = true;
                }
            }
            catch (Exception ex)
            {
                // On an exception the method returns false, but a model already added above stays
                // in the cache.
                _AppLogger.Error(ex, "CacheRowColumnsTitle");
            }

            return isUpdated;
        }

        #endregion ==internal program helper==

        #region ===public interface===

        /// <summary>
        /// 清空缓存
        /// </summary>
        public void ClearColumnTitleCache()
        {
            // Drops every sheet's headers but leaves the expiry time as it is.
            _SheetHeaders.Clear();
        }

        /// <summary>
        /// 手动输入范围
        /// </summary>
        /// <param name="areaRange"></param>
        /// <returns></returns>
        public bool ManualCacheRangeColumnsTitle(Range areaRange)
        {
            // Treats every distinct row number in the given address as a candidate header row, and
            // returns true if at least one of them was cached.
            bool isOK = false;
            try
            {
                if (areaRange == null) return false;
                // Letters are removed and colons turned into commas, leaving only row numbers.
                // B2:D5 becomes 2,5, giving rows {2, 5}, and A1:C1,A3:C3 becomes 1,1,3,3, giving
                // {1, 3}. Only the boundary rows of each area are tried, not the rows between
                // them.
                string rowsDefinition = Regex.Replace(areaRange.Address[false, false, XlReferenceStyle.xlA1], "[A-Za-z]+", "").Replace(":", ",").Trim();
                HashSet<int> validRows = new HashSet<int>();
                foreach (var rowItem in rowsDefinition.Split(','))
                {
                    int row;
                    if (!string.IsNullOrEmpty(rowItem) && int.TryParse(rowItem, out row))
                    {
                        validRows.Add(row);
                    }
                }

                // A column-only address such as A:C leaves just a comma and no numbers, so row 1
                // is tried instead.
                if (validRows.Count < 1)
                {
                    validRows.Add(1);
                }
                Worksheet worksheet = areaRange.Worksheet;
                string sheetName = worksheet.Name;
                int columns = worksheet.UsedRange.Columns.Count;

                // Rows are handled one at a time and a failure in one is swallowed, so the other
                // rows can still be cached. Existing entries for other rows of the sheet are kept.
                foreach (int rowIndex in validRows)
                {
                    try
                    {
                        if (GetRowHeadersRange(worksheet, rowIndex, out Range constantCellsRange))
                        {
                            bool isSuccess = CacheRowColumnsTitle(sheetName, constantCellsRange);
                            if (!isOK)
                            {
                                isOK = isSuccess;
                            }
                        }
                    }
                    catch
                    {

                    }
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "manual add cache failed.");
            }
            return isOK;
        }

        /// <summary>
        /// Data header key pair cache expired ?
        /// </summary>
        /// <returns></returns>
        public bool IsColumnTitleCacheExpired()
        {
            // The expiry starts at construction time, so the cache counts as expired from the
            // first check until UpdateColumnTitleCacheExpireTime is called. Only the time is
            // checked, never the cache contents.
            bool isExpired = false;
            try
            {
                if (_SheetHeadersExpireTime < DateTime.Now)
                {
                    isExpired = true;
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "IsColumnTitleCacheExpired");
            }
            return isExpired;
        }

        /// <summary>
        /// Update expired time.
        /// </summary>
        public void UpdateColumnTitleCacheExpireTime()
        {
            try
            {
                // Expiry is set 24 hours from now on the local clock; UpdateRangeColumnsTitle
                // calls this after each rebuild or detected change.
                _SheetHeadersExpireTime = DateTime.Now.AddHours(24);
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "UpdateColumnTitleCacheExpireTime");
            }
        }

        /// <summary>
        /// 确保数据缓存是最新
        /// </summary>
        /// <param name="excelApp"></param>
        /// <param name="IsChanged"></param>
        /// <returns></returns>
        public bool UpdateRangeColumnsTitle(Application excelApp, out bool IsChanged)
        {
            // Returns false only when an exception reaches the outer catch. IsChanged tells the
            // caller whether headers were rebuilt or re-read, and it is also set when a rebuild
            // finds no header at all.
            bool succ = false;
            IsChanged = false;
            try
            {
                Worksheet workSheet = excelApp.ActiveSheet;
                string sheetName = workSheet.Name;
                int columns = workSheet.UsedRange.Columns.Count;

                // Whether the active sheet's name has cached headers decides the path: with none,
                // a full scan runs; otherwise a shift check chooses between a full scan and
                // re-reading the known rows.
                if (_SheetHeaders.ContainsKey(sheetName) && _SheetHeaders[sheetName].Count >= 1)
                {
                    //更新数据缓存
                    if (IsSheetColumnHeadersMoved(workSheet, _SheetHeaders[sheetName]))
                    {
                        // A detected shift makes FindAllColumnTitlesAndCache discard the sheet's
                        // entry and search again from row 1, since the cached row numbers no
                        // longer point at the headers.
                        FindAllColumnTitlesAndCache(excelApp);
                        UpdateColumnTitleCacheExpireTime();
                        IsChanged = true;
                        succ = true;
                        return succ;
                    }
                    else
                    {
                        // With no shift, only the cached rows are compared and, if their text
                        // changed, re-read in place. The expiry moves only when something changed.
                        IsChanged = RefreshColumnTitleCache(workSheet);
                        if (IsChanged)
                        {
                            UpdateColumnTitleCacheExpireTime();
                        }
                        succ = true;
                    }
                }
                else
                {
                    // FindAllColumnTitlesAndCache logs its own errors, so a failed scan still
                    // reports success with IsChanged set.
                    FindAllColumnTitlesAndCache(excelApp);
                    UpdateColumnTitleCacheExpireTime();
                    IsChanged = true;
                    succ = true;
                    return succ;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            return succ;
        }

        /// <summary>
        /// 检查当前选区的行标题是否已经发生了移动，以便刷新缓存
        /// </summary>
        /// <param name="sheetHeaders"></param>
        /// <returns></returns>
        private bool IsSheetColumnHeadersMoved(Worksheet workSheet, List<SheetHeadersModel> sheetHeaders)
        {
            // Reports a shift in two stages: either a cached header row is now completely empty
            // or, failing that, no cached header cell anywhere still holds its cached text. An
            // empty or null list counts as not moved.
            bool IsMoved = false;
            try
            {
                if (sheetHeaders?.Count > 0)
                {
                    //行位移检查
                    foreach (SheetHeadersModel headers in sheetHeaders)
                    {
                        Range sheetHeadersRange = workSheet.Cells[headers.RowIndex, headers.StartColumnIndex];

                        // The check covers Count columns from the first header column, where Count
                        // is the number of stored headers. A CountA of zero there means the row
                        // has gone blank.
                        sheetHeadersRange = sheetHeadersRange.Resize[1, headers.Count];
                        if (workSheet.Application.WorksheetFunction.CountA(sheetHeadersRange) < 1)
                        {
                            IsMoved = true;
                            return IsMoved;
                        }
                    }

                    //列位移检查，行位移不变的情况下，某些行的列移动了
                    foreach (SheetHeadersModel headers in sheetHeaders)
                    {
                        // The first cached cell found with its old text ends the method with
                        // false, so a single surviving header in any cached row is enough to count
                        // as unmoved. A model with no match sets true and the loop continues, so
                        // true is returned only when no cell in any model matches.
                        foreach (HeaderCellDefModel cellModel in headers.Headers)
                        {
                            Range cellCheck = workSheet.Range[cellModel.CellPos];
                            if (cellCheck != null)
                            {
                                if (cellCheck.Value2?.ToString() == cellModel.CellValue)
                                {
                                    IsMoved = false;
                                    return IsMoved;
                                }
                            }
                        }
                        IsMoved = true;
                    }
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "process ColumnHeadersMoved exception.");
            }
            return IsMoved;
        }


        /// <summary>
        /// 获取当前工作表的列标题缓存
        /// </summary>
        /// <param name="sheetName"></param>
        /// <param name="headersList"></param>
        /// <returns></returns>
        public bool GetSheetHeaders(string sheetName, out List<SheetHeadersModel> headersList)
        {
            // The returned list is the cache's own list object, so changes made by the caller
            // change the cache. A sheet with no entry still returns true, with headersList null.
            bool succ = false;
            headersList = null;
            try
            {
                if (_SheetHeaders.ContainsKey(sheetName))
                {
                    headersList = _SheetHeaders[sheetName];
                }
                succ = true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            return succ;
        }

        /// <summary>
        /// 判断字符串是否包含单元格地址,只要包含就说明是需要读取内容的
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public bool HasCellAddress(string text)
        {

            bool found = false;
            try
            {
                if (string.IsNullOrEmpty(text))
                {
                    return false;
                }

                // Removes the two-character sequence backslash-n, not newline characters, so an
                // escaped line break followed by digits, as in \n1, is not read as the cell n1.
                string textToCheck = text.Replace("\\n", "");

                // Excel 单元格地址通用正则表达式
                string cellAddressPattern = @"\$?[A-Za-z]+\d+(?::\$?[A-Za-z]+\d+)?|\$?[A-Za-z]+:\$?[A-Za-z]+";

                // 使用 IsMatch 检查是否包含单元格地址
                if (Regex.IsMatch(textToCheck, cellAddressPattern))
                {
                    // The pattern accepts A1, $A$1, A1:B9 and whole-column forms like A:C anywhere
                    // in the text. Any letters directly followed by digits, such as Q3 or abc123,
                    // or two words joined by a colon, therefore also count as an address.
                    found = true;
                }
            }
            catch (Exception ex)
            {
            }

            return found;
        }


        /// <summary>
        /// 根据Title定位Range(只支持单列)
        /// </summary>
        /// <returns></returns>
        public string FindRangeAddressByColumnTitleName(Application excelApp, string columnTitleName)
        {
            // Looks only in the cache and never scans the sheet, so the title must already be
            // cached for the active sheet. The result is an empty string when the title is not
            // found or anything fails.
            string matchedRangeAddress = "";
            try
            {
                Range foundCell = null;
                Worksheet activeSheet = excelApp.ActiveSheet;

                int columnCount = activeSheet.UsedRange.Columns.Count;
                string sheetName = activeSheet.Name;

                if (_SheetHeaders.TryGetValue(sheetName, out var headerList))
                {
                    foreach (var headerItem in headerList)
                    {
                        foreach (var headerCell in headerItem.Headers)
                        {
                            // Uses exact, case-sensitive string equality with the cached text; the
                            // first match in cache order wins, across all header rows of the
                            // sheet.
                            if (headerCell.CellValue == columnTitleName)
                            {
                                try
                                {
                                    foundCell = activeSheet.Range[headerCell.CellPos];
                                    break;
                                }
                                catch
                                {

                                }
                            }
                        }
                        if (foundCell != null)
                        {
                            break;
                        }
                    }
                }

                if (foundCell != null)
                {
                    // 缩小到数据区域并偏移行
                    string currentColLetter = ExcelCommon.ColumnNumberToLetter(foundCell.Column);
                    int currentRowIndex = foundCell.Row;
                    Range tmpRange = GetRangeByAddress(
                                foundCell.Address[false, false, XlReferenceStyle.xlA1],
                                activeSheet);
                    // tmpRange is the header cell itself, and FixSingleRangeAddress uses it only
                    // to reach its worksheet.
                    if (tmpRange != null)
                    {
                        // FixSingleRangeAddress receives only the column letters, so it takes its
                        // column-only branch. With a header Amount at C3, empty cells above it and
                        // data down to C20, it returns C1:C20; the bottom C20 is then joined with
                        // the row under the header to give C4:C20.
                        string fixTopRangeAddress = FixSingleRangeAddress(tmpRange, currentColLetter);
                        string bottomAddress = fixTopRangeAddress.Contains(":") ?
                            fixTopRangeAddress.Split(':')[1] : fixTopRangeAddress;
                        matchedRangeAddress = $"{currentColLetter}{currentRowIndex + 1}:{bottomAddress}";
                    }
                }
            }
            catch (Exception ex)
            {
                // 忽略异常
            }
            return matchedRangeAddress;
        }


        /// <summary>
        /// 获取有效的原数据范围
        /// </summary>
        /// <param name="excelApp"></param>
        /// <param name="srcRangeAddress"></param>
        /// <param name="fixRange"></param>
        /// <param name="UseSelectionIfNotValid"></param>
        /// <returns></returns>
        public Range GetValidSourceRange(Application excelApp, string srcRangeAddress, bool fixRange = true, bool UseSelectionIfNotValid = true, bool bExcludeOneValidCell = false, bool allowMultipleSelection = false)
        {

            // Resolves the address against the application first, falls back to the current
            // selection when allowed, and optionally normalises the result through
            // FixSingleRangeAddress. Any exception gives null.
            Range srcRange = null;
            try
            {
                srcRange = GetActiveSheetRangeByAddress(excelApp, srcRangeAddress);
                if (srcRange == null)
                {
                    if (UseSelectionIfNotValid)
                    {
                        // The selection may be something other than a range, such as a chart or
                        // shape; the as-cast then yields null, and null is returned.
                        srcRange = excelApp.Selection as Range;
                    }
                }
                if (srcRange != null)
                {
                    if (fixRange)
                    {
                        // The relative address carries no sheet name and is resolved on the
                        // range's own sheet. Normalising keeps only the first area of a multi-area
                        // selection and completes column- or row-only addresses, so A:A becomes A1
                        // down to the last data row.
                        srcRange = GetRangeByAddress(
                            srcRange.Address[false, false, XlReferenceStyle.xlA1],
                            srcRange.Worksheet, fixRange);
                    }
                }
            }
            catch
            {
                srcRange = null;
                Console.WriteLine("get source range failed.");
            }
            return srcRange;
        }

        /// <summary>
        /// 获取用户输入的范围
        /// </summary>
        /// <param name="excelApp"></param>
        /// <param name="title"></param>
        /// <param name="prompt"></param>
        /// <param name="localAddress"></param>
        /// <returns></returns>
        public Range GetUserInputRange(Application excelApp, string title, string prompt, string localAddress)
        {
            Range defaultRange = null;
            try
            {
                // Type 8 makes Excel's InputBox return a Range; Cancel returns the Boolean False,
                // which the is bool test below catches.
                var utInput = excelApp.InputBox(
                    Prompt: prompt,
                    Title: title,
                    Default: localAddress, // 默认为当前选区
                    Type: 8);        // 8 表示返回 Range 类型

                // 处理用户取消操作
                if (utInput is bool) // 用户点击"取消"
                {
                    return null;
                }
                if (utInput is Range userRange)
                {
                    return userRange;
                }
            }
            catch (Exception)
            {
                // 忽略异常
            }
            // Any other result, or an exception, gives null, the same as Cancel.
            return defaultRange;
        }

        /// <summary>
        /// 根据地址获取Range, 包含表名如sheet1!A1:B3
        /// </summary>
        /// <param name="excelApp"></param>
        /// <param name="rangeAddress"></param>
        /// <returns></returns>
        public Range GetActiveSheetRangeByAddress(Application excelApp, string rangeAddress)
        {
            Range curRange = null;
            try
            {
                // Application.Range resolves an unqualified address on the active sheet and a
                // sheet-qualified one, like Sheet1!A1:B3, on that sheet. An invalid address throws
                // and yields null.
                if (string.IsNullOrEmpty(rangeAddress)) return null;
                curRange = excelApp.Range[rangeAddress];
            }
            catch (Exception)
            {
                // 忽略异常
            }
            return curRange;
        }


        /// <summary>
        /// 根据地址获取Range
        /// </summary>
        /// <param name="rangeAddress"></param>
        /// <param name="worksheet"></param>
        /// <returns></returns>
        public Range GetRangeByAddress(string rangeAddress, Worksheet worksheet)
        {
            Range curRange = null;
            try
            {
                // Unlike the three-argument overload, the address is used as given, so A:A stays a
                // whole column.
                curRange = worksheet.Range[rangeAddress];
            }
            catch (Exception)
            {
                // 忽略异常
            }
            return curRange;
        }

        /// <summary>
        /// 根据地址获取Range, 可选择先修正地址再获取
        /// </summary>
        /// <param name="rangeAddress"></param>
        /// <param name="worksheet"></param>
        /// <param name="isFixed"></param>
        /// <returns></returns>
        public Range GetRangeByAddress(string rangeAddress, Worksheet worksheet, bool isFixed)
        {
            Range curRange = null;
            try
            {
                if (isFixed)
                {
                    // The address is first resolved as given, so an invalid address throws before
                    // any normalising. The original text, not the range's own address, is what
                    // gets normalised.
                    rangeAddress = FixSingleRangeAddress(worksheet.Range[rangeAddress], rangeAddress);
                }
                // FixSingleRangeAddress returns null or an empty string when it cannot normalise,
                // which leaves the result null.
                if (!string.IsNullOrEmpty(rangeAddress))
                {
                    curRange = worksheet.Range[rangeAddress];
                }
            }
            catch (Exception)
            {
                // 忽略异常
            }
            return curRange;
        }

        /// <summary>
        /// 修正单个范围字符串: Format of a specified range. This is done by using the "Top:Bottom" syntax 
        /// </summary>
        /// <param name="inputRange"></param>
        /// <param name="rangeAddress"></param>
        /// <returns></returns>
        public string FixSingleRangeAddress(Range inputRange, string rangeAddress)
        {
            // Normalises one address to a concrete Top:Bottom form in three cases: a full cell
            // reference is kept, a column-only reference gets row 1 and a last data row, and a
            // row-only reference gets column A and a last data column. Empty input gives null;
            // anything that fits none of the cases, including $-absolute references, gives an
            // empty string.
            string validRange = string.Empty;
            try
            {
                rangeAddress = rangeAddress.Trim();
                if (string.IsNullOrEmpty(rangeAddress))
                {
                    return null;
                }

                // 去除工作表名
                if (rangeAddress.Contains("!"))
                {
                    // Keeps the text after the first !, so Sheet1!B2:C4 becomes B2:C4.
                    rangeAddress = rangeAddress.Split('!')[1];
                }
                // 逗号机制支持连续单元格选择,优先使用第一个部分
                if (rangeAddress.Contains(","))
                {
                    // Multi-area addresses keep only their first area: A1:B2,D1:D9 becomes A1:B2.
                    rangeAddress = rangeAddress.Split(',')[0];
                }

                string startPos, endPos;
                if (rangeAddress.Contains(":"))
                {
                    var parts = rangeAddress.Split(':');
                    startPos = parts[0];
                    endPos = parts[1];
                }
                else
                {
                    startPos = rangeAddress;
                    endPos = rangeAddress;
                }

                // 判断地址是否完整的正则表达式，支持A1,B2 AB33 之类的地址
                string regex = @"^[a-zA-Z]+\d+$";
                // Only the start is checked here, and the end passes through unchanged. B2:D9 is
                // returned as is, and B2:B2 collapses to B2.
                if (Regex.IsMatch(startPos, regex))
                {
                    validRange = startPos == endPos ? startPos : $"{startPos}:{endPos}";
                    return validRange;
                }
                // 检查A, BB, CC之类只有字母列的情况
                else if (Regex.IsMatch(startPos, "^[a-zA-Z]+$"))
                {
                    // 构造默认起始，一般来说一列的内容从第1行开始，要不然没有意义.但存在标题和数据合并情况
                    string startRangeAdr = startPos + "1";

                    // 获取该列的推荐结束行
                    List<string> columnList = new List<string> { startPos };
                    // The end row is the greatest last data row among the start and end columns.
                    // For C:E with data ending at row 12 in C and row 30 in E, the result is
                    // C1:E30; columns between them are not examined.
                    if (startPos != endPos)
                    {
                        columnList.Add(endPos);
                    }
                    int recomendEndRow = GetRangeLastRowIndex(inputRange, columnList);
                    // A column with no data gives 0, which is raised to 1, so C alone becomes C1
                    // rather than C0.
                    if (recomendEndRow < 1) recomendEndRow = 1;
                    string endRowAddress = endPos + $"{recomendEndRow}";
                    validRange = startRangeAdr == endRowAddress ? startRangeAdr : $"{startRangeAdr}:{endRowAddress}";
                    return validRange;
                }
                // 检查 1 或者 1:1 之类只有数字行的情况
                else if (Regex.IsMatch(startPos, @"^\d+$"))
                {
                    // 构造默认起始列，一般来说一行的内容从第1列开始，要不然没有意义.但存在标题和数据合并情况
                    string startRangeAdr = "A" + startPos;
                    // In the row-only case, 3:5 with rows 3 and 5 ending in columns D and F gives
                    // A3:F5, and rows between them are not examined. The endColCell lookup only
                    // turns the column index back into letters.
                    int startRow = int.Parse(startPos);

                    // 获取行的推荐结束列
                    List<int> rowList = new List<int> { startRow };
                    int endRow = int.Parse(endPos);
                    if (startPos != endPos)
                    {
                        rowList.Add(endRow);
                    }
                    int recomendEndCol = GetRangeLastColumnIndex(inputRange, rowList);
                    Range endColCell = inputRange.Worksheet.Cells[endRow, recomendEndCol];
                    string endColAddress = string.Concat(ExcelCommon.ColumnNumberToLetter(endColCell.Column), endPos);
                    validRange = startRangeAdr + ":" + endColAddress;
                    return validRange;
                }
            }
            catch (Exception)
            {
                // 忽略异常
            }
            return validRange;
        }

        /// <summary>
        /// 获取范围最后一列的列索引
        /// </summary>
        /// <param name="inputRange"></param>
        /// <param name="rowList"></param>
        /// <returns></returns>
        private int GetRangeLastColumnIndex(Range inputRange, List<int> rowList)
        {
            // Returns the largest column reached across the given rows, or 0 when every row is
            // empty or an exception occurs.
            int targetLastColIndex = 0;
            try
            {
                Worksheet curSheet = inputRange.Worksheet;
                // This is the last used column as an index: UsedRange C1:H20 gives 3 + 6 - 1 = 8,
                // and the search for the first filled cell stops there.
                int sheetTotalColumnCount = curSheet.UsedRange.Column + curSheet.UsedRange.Columns.Count - 1;
                foreach (int rowItem in rowList)
                {
                    Range tmpCell = curSheet.Cells[rowItem, 1];
                    int tmpStartColumnIndex = tmpCell.Column;
                    // A merged block starting in column A is skipped, so a title merged over A1:C1
                    // makes the search start at column 4.
                    if (tmpCell.MergeCells)
                    {
                        tmpStartColumnIndex += tmpCell.MergeArea.Columns.Count;
                    }
                    //取第一个有内容的
                    Range findNoneEmptyCell = null;
                    for (int col = tmpStartColumnIndex; col <= sheetTotalColumnCount; col++)
                    {
                        Range tmpEndCell = curSheet.Cells[rowItem, col];
                        if (tmpEndCell.Value2 != null)
                        {
                            findNoneEmptyCell = tmpEndCell;
                            break;
                        }
                    }
                    if (findNoneEmptyCell != null)
                    {
                        // From the first filled cell, End(xlToRight) moves as Ctrl+Right would:
                        // values in D5:H5 give column 8 for that row. The largest value over all
                        // rows is kept.
                        Range cellEnd = findNoneEmptyCell.get_End(XlDirection.xlToRight);
                        if (cellEnd == null)
                        {
                            targetLastColIndex = findNoneEmptyCell.Column > targetLastColIndex ? findNoneEmptyCell.Column : targetLastColIndex;
                        }
                        else
                        {
                            targetLastColIndex = cellEnd.Column > targetLastColIndex ? cellEnd.Column : targetLastColIndex;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return targetLastColIndex;
        }

        /// <summary>
        /// 获取范围最后一行的行索引
        /// </summary>
        /// <param name="inputRange"></param>
        /// <param name="columnList"></param>
        /// <returns></returns>
        private int GetRangeLastRowIndex(Range inputRange, List<string> columnList)
        {
            // Follows the same approach by column: each listed column is scanned from row 1 for
            // its first filled cell, End(xlDown) is followed from there, and the largest row is
            // kept. A result of 0 means no data or an exception.
            int targetLastRowIndex = 0;
            try
            {
                Worksheet curSheet = inputRange.Worksheet;
                int sheetTotalRowCount = curSheet.UsedRange.Row + curSheet.UsedRange.Rows.Count - 1;
                foreach (string colItem in columnList)
                {
                    // The scan stops at the last row of the used range, counted from row 1.
                    Range rangeCheck = curSheet.Range[colItem + "1", colItem + sheetTotalRowCount.ToString()];
                    //跳过合并的起始单元格
                    int tmpStartRowIndex = 1;
                    // rangeCheck starts at row 1, so its Cells[row, 1] is sheet row row. A merged
                    // block at the top, such as a title over B1:B2, moves the start to row 3.
                    Range tmpCell = rangeCheck.Cells[1, 1];
                    if (tmpCell.MergeCells)
                    {
                        tmpStartRowIndex += tmpCell.MergeArea.Rows.Count;
                    }
                    //取第一个有内容的
                    Range findNoneEmptyCell = null;
                    for (int row = tmpStartRowIndex; row <= sheetTotalRowCount; row++)
                    {
                        Range tmpEndCell = rangeCheck.Cells[row, 1];
                        if (tmpEndCell.Value2 != null)
                        {
                            findNoneEmptyCell = tmpEndCell;
                            break;
                        }
                    }
                    if (findNoneEmptyCell != null)
                    {
                        // For example, column B with data in B3:B40 gives 40.
                        Range cellEnd = findNoneEmptyCell.get_End(XlDirection.xlDown);
                        if (cellEnd == null)
                        {
                            targetLastRowIndex = findNoneEmptyCell.Row > targetLastRowIndex ? findNoneEmptyCell.Row : targetLastRowIndex;
                        }
                        else
                        {
                            targetLastRowIndex = cellEnd.Row > targetLastRowIndex ? cellEnd.Row : targetLastRowIndex;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return targetLastRowIndex;
        }
        #endregion

    }
}
