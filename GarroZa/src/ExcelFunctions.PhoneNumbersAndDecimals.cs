/*
 * Runs spreadsheet commands on Excel ranges: it opens an ID-card dialog, rewrites phone numbers
 * cell by cell with a separator or a mask, fills a column with random phone numbers, and applies a
 * number format with a chosen count of decimal places. Each command resolves its target through
 * _RangeHelper.GetValidSourceRange, where a null address means the current selection. When an
 * argument is missing, the command asks for it through Excel's InputBox, and a bool result is read
 * as cancel. Each command calls SaveLastRangeData before writing. In a finally block, every
 * command calls UpdateActualChangeRecord and then RegisterAppUndoEvent, even when it returns early
 * or throws.
 */
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools.Ribbon;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using Microsoft.Win32;
using Newtonsoft.Json;
using CyroTra;
using Serilog;
using System;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using Process = System.Diagnostics.Process;
using Rectangle = System.Drawing.Rectangle;
using Window = System.Windows.Window;

namespace GarroZa
{    /// <summary>
     /// 提供 Excel 操作相关的函数功能
     /// </summary>
    public partial class ExcelFunctions
    {
        /// <summary>
        /// 打开身份证信息操作窗口
        /// </summary>
        public (bool, RespErrorCode) FuncIDCardExtractInfo(EnumIDCardOperationType operationType, string srcRangeAddress = null, string dstRangeAddress = null)
        {
            // respCode starts as the failure code, so the catch path and any path that skips the
            // success assignment report IDCardValidation.
            bool isOk = false;
            RespErrorCode respCode = RespErrorCode.IDCardValidation;
            try
            {
                // The snapshot is taken before the dialog exists, so the change record and undo
                // registration in the finally block compare against the state at the moment the
                // dialog opened.
                SaveLastRangeData();

                var dlgContext = new IDCardOperationsDlgContext
                {
                    OperationType = operationType,
                    SourceRange = srcRangeAddress,
                    DestRange = dstRangeAddress
                };
                // The dialog raises these events around its own processing, and the handlers run
                // in this class with access to its Excel state.
                dlgContext.PreProcessEvent += OnDlgPreProcessEvent;
                dlgContext.PostProcessEvent += OnDlgPostProcessEvent;

                GarroZa.WinFormUI.FrmIDCardOperations cardExtractInfoFrm = new GarroZa.WinFormUI.FrmIDCardOperations(_thisExcelApp, _AppCtx, _RangeHelper, dlgContext);
                // Show opens the form modelessly and returns at once, so a true result only means
                // the window opened, not that any ID card was processed.
                cardExtractInfoFrm.Show();
                isOk = true;

                respCode = RespErrorCode.Success;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "IDCardValidation failed.");
                respCode = RespErrorCode.IDCardValidation;
            }
            finally
            {
                UpdateActualChangeRecord();
                RegisterAppUndoEvent();
            }
            return (isOk, respCode);
        }

        /// <summary>
        /// Rewrites each non-empty cell of the range as a phone number joined by splitChar. If
        /// splitChar is empty, the user is asked for one. Returns false on cancel, empty input, no
        /// range or an exception.
        /// </summary>
        public bool FormatPhoneNum(string splitChar, string srcRangeAddress = null)
        {
            bool isOk = false;

            try
            {
                // 获取当前选定范围
                var srcRange = _RangeHelper.GetValidSourceRange(_thisExcelApp, srcRangeAddress);
                // A null range is only logged, with no message to the user, so the count check
                // below covers only a range that resolved but holds no cells.
                if (srcRange == null)
                {
                    _AppLogger.Error("Rounding source range is null.");
                    return false;
                }
                if (null == srcRange || srcRange.Cells.Count <= 0)
                {
                    System.Windows.Forms.MessageBox.Show(Properties.Resources.NoCellsSelected);
                    return false;
                }

                // The InputBox default is "-". Excel returns the bool False when the box is
                // cancelled, which is why the result is type-tested before conversion.
                if (string.IsNullOrEmpty(splitChar))
                {
                    // 弹出对话框输入切割字符
                    var resultAsSplitChar = _thisExcelApp.InputBox(Properties.Resources.TypeSplitCharPrompt, "", "-");
                    if (resultAsSplitChar is bool)
                    {
                        return false; // 用户取消输入
                    }

                    // 注意使用动态类型转换为 string
                    splitChar = resultAsSplitChar?.ToString();
                }

                // An empty entry aborts before SaveLastRangeData runs, but the finally block still
                // records and registers undo.
                if (string.IsNullOrEmpty(splitChar))
                {
                    return false;
                }

                SaveLastRangeData();

                // 遍历选定范围的所有单元格
                int rowCount = srcRange.Rows.Count;
                int colCount = srcRange.Columns.Count;

                // The indices are 1-based and relative to the range's top-left cell, so Cells[1,1]
                // is the first selected cell, not A1.
                for (int i = 1; i <= rowCount; i++)
                {
                    for (int j = 1; j <= colCount; j++)
                    {
                        Microsoft.Office.Interop.Excel.Range cell = srcRange.Cells[i, j];
                        // Text is the value as displayed, so the cell's number format decides what
                        // gets formatted. A number shown in scientific notation arrives in that
                        // form, not as its digits.
                        var cellValue = cell.Text?.Trim();


                        // 检查单元格是否包含文本或数字
                        if (!string.IsNullOrEmpty(cellValue))
                        {
                            string formatted = PhoneNumberProcessMethods.FormatPhoneNumber(splitChar, cellValue);

                            // 只设置变化了的格式化结果，如果源已经是带-等情况
                            if (!string.IsNullOrEmpty(formatted) && cellValue != formatted)
                            {
                                cell.Value = formatted;
                            }

                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "UserNameMasking failed.");
            }
            finally
            {
                UpdateActualChangeRecord();
                RegisterAppUndoEvent();
            }
            // This line is reached only after the catch block logs an exception, since every other
            // path returns earlier, so it returns false.
            return isOk;
        }
        /// <summary>
        /// Masks each non-empty cell of the range with PhoneNumberProcessMethods.MaskPhoneNumber,
        /// following the same range checks and per-cell write rule as FormatPhoneNum.
        /// </summary>
        public bool PhoneNumMasking(string srcRangeAddress = null)
        {
            bool isOk = false;

            try
            {
                // 获取当前选定范围
                var srcRange = _RangeHelper.GetValidSourceRange(_thisExcelApp, srcRangeAddress);
                if (srcRange == null)
                {
                    _AppLogger.Error("Rounding source range is null.");
                    return false;
                }
                if (null == srcRange || srcRange.Cells.Count <= 0)
                {
                    System.Windows.Forms.MessageBox.Show(Properties.Resources.NoCellsSelected);
                    return false;
                }   

                // The label passed here tags the saved snapshot for this operation, unlike the
                // parameterless calls in the other commands.
                SaveLastRangeData("部分变星(*)");

                // 遍历选定范围的所有单元格
                int rowCount = srcRange.Rows.Count;
                int colCount = srcRange.Columns.Count;

                for (int i = 1; i <= rowCount; i++)
                {
                    for (int j = 1; j <= colCount; j++)
                    {
                        Microsoft.Office.Interop.Excel.Range cell = srcRange.Cells[i, j];
                        var cellValue = cell.Text?.Trim();


                        // 检查单元格是否包含文本或数字
                        if (!string.IsNullOrEmpty(cellValue))
                        {
                            string masked = PhoneNumberProcessMethods.MaskPhoneNumber(cellValue);

                            // 只设置变化了的格式化结果，如果源已经是带-等情况
                            if (!string.IsNullOrEmpty(masked) && cellValue != masked)
                            {
                                // This writes only masked values that are non-empty and changed,
                                // so re-masking a masked cell leaves it untouched.
                                cell.Value = masked;
                            }

                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "PhoneNumMasking failed.");
            }
            finally
            {
                UpdateActualChangeRecord();
                RegisterAppUndoEvent();
            }
            return isOk;

        }


        /// <summary>
        /// Writes count random phone numbers down the first column of the range, starting at its
        /// top cell. A count below 1 makes it ask the user, offering the selection's row count as
        /// the default.
        /// </summary>
        public bool GenerateRandomPhoneNumber(int count, string srcRangeAddress = null)
        {
            bool isOk = false;

            try
            {
                // 获取当前选定范围
                var srcRange = _RangeHelper.GetValidSourceRange(_thisExcelApp, srcRangeAddress);
                if (srcRange == null)
                {
                    _AppLogger.Error("Rounding source range is null.");
                    return false;
                }

                if (count < 1)
                {
                    // 弹出对话框输入数字
                    var resultAsCountStr = _thisExcelApp.InputBox(Properties.Resources.TypeRandomPhoneCountPrompt, "", srcRange.Rows.Count, Type: 1);
                    if (resultAsCountStr is bool)
                    {
                        return false; // 用户取消输入
                    }

                    // 注意使用动态类型转换为 string
                    if (!int.TryParse(resultAsCountStr?.ToString()?.Trim(), out count))
                    {
                        return false;
                    }
                }

                var refColLetter = ExcelCommon.ColumnNumberToLetter(srcRange.Column);
                var refRow = srcRange.Row;
                // The target is rebuilt from the range's top-left cell. A selection starting at C4
                // with count 3 gives "C4:C6", so any further selected columns are ignored and the
                // block may extend past the original selection.
                var newAddress = $"{refColLetter}{refRow}:{refColLetter}{refRow + count - 1}";

                srcRange = _RangeHelper.GetValidSourceRange(_thisExcelApp, newAddress);
                if (srcRange == null)
                {
                    _AppLogger.Error("Rounding source range is null.");
                    return false;
                }

                SaveLastRangeData();

                // 遍历选定范围的所有单元格
                int rowCount = srcRange.Rows.Count;
                int baseRow = srcRange.Row;

                // The loop runs count times over the rebuilt single-column range, so cell i is row
                // baseRow + i - 1.
                for (int i = 1; i <= count; i++)
                {
                    string newPhoneNum = PhoneNumberProcessMethods.GenerateRandomPhoneNumber();
                    if (!string.IsNullOrEmpty(newPhoneNum))
                    {
                        try
                        {
                            Microsoft.Office.Interop.Excel.Range cell = srcRange.Cells[i, 1];
                            // The text format "@" is applied before the value is written, so Excel
                            // keeps the number as a string instead of converting it to a numeric
                            // value.
                            cell.NumberFormatLocal = "@";
                            cell.Value = newPhoneNum;
                        }
                        catch (System.Exception ex)
                        {
                            // A failure on one cell is printed to the console and the loop goes
                            // on, so the method can still return true with some cells unwritten.
                            Console.WriteLine(ex.Message);
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "GenerateRandomPhoneNumber failed.");
            }
            finally
            {
                UpdateActualChangeRecord();
                RegisterAppUndoEvent();
            }
            return isOk;

        }


        /// <summary>
        /// 按指定格式类型和小数位数设置数字格式
        /// </summary>
        public bool DecimalNumberFormatLocal(EnumNumberFormatType formatType, string dstRangeAddress = null, int decimalPlaces = -1, int defaultDecimalPlaces = 2, int minDecimalPlaces = 0)
        {
            // Applies the number-format template mapped to formatType. A decimalPlaces of -1 means
            // the user is asked, and only when the template has a decimal placeholder.
            // defaultDecimalPlaces fills the prompt and minDecimalPlaces is the lowest accepted
            // answer.
            bool isOk = false;
            try
            {
                // 获取当前选定范围
                var dstRange = _RangeHelper.GetValidSourceRange(_thisExcelApp, dstRangeAddress);
                if (dstRange == null)
                {
                    _AppLogger.Error("Rounding source range is null.");
                    return false;
                }
                if (null == dstRange || dstRange.Cells.Count <= 0)
                {
                    System.Windows.Forms.MessageBox.Show(Properties.Resources.NoCellsSelected);
                    return false;
                }

                string formatAsTip = "";
                string inputPrompt = "";
                // Types without a case leave formatAsTip empty, so inputPrompt stays empty and the
                // InputBox title is blank.
                switch (formatType)
                {
                    case EnumNumberFormatType.QianFen:
                        formatAsTip = Properties.Resources.QianFenNumberFmtTip;
                        break;
                    case EnumNumberFormatType.Yuan:
                        formatAsTip = Properties.Resources.YuanNumberFmtTip;
                        break;
                    case EnumNumberFormatType.M2:
                        formatAsTip = Properties.Resources.M2NumberFmtTip;
                        break;
                    case EnumNumberFormatType.NormalNumber:
                        formatAsTip = Properties.Resources.NormalNumberFmtTip;
                        break;
                    case EnumNumberFormatType.Arrows:
                        formatAsTip = Properties.Resources.ArrowsNumberFmtTip;
                        break;
                }
                if (!string.IsNullOrEmpty(formatAsTip))
                {
                    inputPrompt = string.Format(Properties.Resources.SelectionNumberFormatAsPrompt, formatAsTip);
                }


                // A format type missing from NumberFormatDict aborts before any snapshot or change
                // is made.
                if (!NumberFormatClass.NumberFormatDict.TryGetValue(formatType, out string outerFormat))
                {
                    return false;
                }

                // 检查是否需要获取小数位数
                string decimalFormatTag = "[.0]";
                // The "[.0]" tag marks where the decimal part goes. An explicit decimalPlaces
                // skips the prompt even when the tag is present.
                if (-1 == decimalPlaces && outerFormat.Contains(decimalFormatTag))
                {
                    // The prompt repeats until it gets an integer no lower than minDecimalPlaces,
                    // and cancel is the only other way out.
                    do
                    {
                        // 弹出对话框输入小数位数
                        var resultAsDecimal = _thisExcelApp.InputBox(string.Format(Properties.Resources.TypeDecimalPlacesPrompt, minDecimalPlaces),
                                                                        inputPrompt, defaultDecimalPlaces, Type: 1);
                        if (resultAsDecimal is bool)
                        {
                            return false; // 用户取消输入
                        }

                        // 注意使用动态类型转换为 string
                        if (int.TryParse(resultAsDecimal?.ToString(), out decimalPlaces) &&
                            decimalPlaces >= minDecimalPlaces)
                        {
                            break;
                        }
                    } while (true);
                }

                string decimalValue = "";
                // For example, 3 gives ".000". Zero, or a -1 left over when the template has no
                // tag, gives an empty string, which removes the placeholder.
                if (decimalPlaces > 0)
                {
                    decimalValue = "." + new string('0', decimalPlaces);
                }

                // A template such as "#,##0[.0]" with 2 places becomes "#,##0.00". When the tag is
                // absent, Replace leaves the template unchanged.
                outerFormat = outerFormat.Replace(decimalFormatTag, decimalValue);

                SaveLastRangeData();

                // NumberFormatLocal reads the format in the user's locale syntax, and the format
                // is applied to the whole range in one call.
                dstRange.NumberFormatLocal = outerFormat;

                return true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "DecimalNumberFormatLocal failed.");
            }
            finally
            {
                UpdateActualChangeRecord();
                RegisterAppUndoEvent();
            }
            return isOk;

        }


    }
}
