/*
 * Excel commands that work on cells holding personal names and ID card numbers: they mask or align
 * names in place, and open dialogs that extract names, mask ID numbers or validate ID numbers.
 * Most commands resolve a source range through _RangeHelper.GetValidSourceRange and call
 * SaveLastRangeData before any cell changes. The dialog commands then hand a context object, wired
 * to OnDlgPreProcessEvent and OnDlgPostProcessEvent, to a form. Each command ends in a finally
 * block that calls UpdateActualChangeRecord and then RegisterAppUndoEvent, so both run even on an
 * early return or a caught exception.
 */
using Excel = Microsoft.Office.Interop.Excel;
using System.Windows.Forms;
using Microsoft.Office.Tools.Excel;
using Microsoft.Office.Tools.Ribbon;
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;
using System;
using static GarroZa.RangeHelper;

namespace GarroZa
{
    public partial class ExcelFunctions
    {
        /// <summary>
        /// Rewrites each non-empty cell of the source range with the result of
        /// _UserNameProcessMethods.MaskUserName. Returns true only when the whole loop finishes,
        /// and false on cancel, invalid choice, rejected range or a logged exception.
        /// </summary>
        public bool UserNameMasking(EnumMaskUserNameType maskType, string srcRangeAddress = null)
        {
            bool result = false;
            try
            {
                // 1.让用户选择掩码的类型: 显示姓、或者显示名
                if (maskType == EnumMaskUserNameType.AskUserSelect)
                {
                    int iChoice = 0;
                    // Type: 1 makes Excel accept only a number, with 1 as the default. Excel's
                    // InputBox returns the boolean false when the user cancels and the entered
                    // value otherwise.
                    object objSelect = _thisExcelApp.InputBox(
                        Properties.Resources.SelectMaskNameTypePrompt,
                        Properties.Resources.SelectMaskNameType,
                        1,
                        Type: 1);
                    if (objSelect is bool)       // false是用户取消输入 .. 好复杂的接口啊. :-(
                        return false;
                    if (int.TryParse(objSelect.ToString(), out iChoice) == false)   // 非数值类型
                        return false;
                    // For example, entering 2 selects LastName, while entering 3 returns false
                    // before the sheet is touched; the finally block still runs.
                    if (iChoice == 1)
                        maskType = EnumMaskUserNameType.FirstName;
                    else if (iChoice == 2)
                        maskType = EnumMaskUserNameType.LastName;
                    else
                        return false;
                }
                // 纠正之前: 检测选择区域/指定的选择是否合法
                Excel.Range srcRange = _RangeHelper.GetValidSourceRange(
                    _thisExcelApp, srcRangeAddress, bExcludeOneValidCell: true);
                // A null range means the address or selection was rejected, so the method returns
                // before any snapshot is taken.
                if (srcRange == null)
                    return false;

                // The snapshot is taken before the loop writes anything, so it holds the range as
                // it was before the command.
                SaveLastRangeData("部分变星(*)");

                // 3.执行掩码
                int rowCount = srcRange.Rows.Count;
                int colCount = srcRange.Columns.Count;
                // Cells is 1-based and relative to the range's top-left cell. For example, for
                // B2:C3 rowCount and colCount are both 2, Cells[1,1] is B2 and Cells[2,2] is C3.
                for (int rowIdx = 1; rowIdx <= rowCount; rowIdx++)
                {
                    for (int colIdx = 1; colIdx <= colCount; colIdx++)
                    {
                        Excel.Range oneCell = srcRange.Cells[rowIdx, colIdx];
                        // Value is null for an empty cell, so cellText is null and the cell is
                        // skipped; numbers and dates become their string form.
                        var cellText = oneCell.Value?.ToString();

                        if (!string.IsNullOrEmpty(cellText))
                        {
                            var userNameNew = _UserNameProcessMethods.MaskUserName(
                                maskType, cellText);
                            // Cells are written only when the masked text differs, so an unchanged
                            // numeric cell is not replaced by its text form.
                            if (userNameNew != cellText)
                            {
                                oneCell.Value = userNameNew;
                            }
                        }
                    }
                }

                result = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "UserNameMasking failed.");
            }
            finally
            {
                // 命令执行完后: 将脱敏记录, 替换为实际发生的操作.
                UpdateActualChangeRecord();

                // 注册取消事件.
                RegisterAppUndoEvent();
            }

            return result;
        }

        /// <summary>
        /// Collects the A1-style address of each area in the current Excel selection, read from
        /// Globals.ThisAddIn.Application. The addresses are absolute by default, so a selection of
        /// A1:B2 plus D4 gives "$A$1:$B$2" and "$D$4".
        /// </summary>
        public List<string> GetSelectedRanges(Excel.Application excelApp)
        {
            List<string> ranges = new List<string>();

            try
            {
                // 检查当前选择区域是否有多块. 类似ctrl+A全选的...
                Excel.Range selectedRange = Globals.ThisAddIn.Application.Selection;
                // A single contiguous block has one area, so that case adds the whole selection's
                // address once.
                if (selectedRange.Areas.Count > 1)
                {
                    foreach (Excel.Range range in selectedRange.Areas)
                    {
                        ranges.Add(range.Address[Type.Missing, Type.Missing, Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing]);
                    }
                }
                else
                {
                    ranges.Add(selectedRange.Address[Type.Missing, Type.Missing, Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing]);
                }

            }
            catch (Exception ex)
            {
                // On an exception only the message is printed, and the list returned holds
                // whatever addresses were added before the failure, possibly none.
                Console.WriteLine(ex.Message);
            }

            return ranges;
        }

        /// <summary>
        /// Runs the same cell loop as name masking, but passes trimmed text to
        /// _UserNameProcessMethods.AlignUserName and asks the user nothing.
        /// </summary>
        public bool UserNameAlign(string srcRangeAddress = null)
        {
            bool result = false;
            try
            {
                    // 纠正之前: 检测选择区域/指定的选择是否合法
                    Excel.Range srcRange = _RangeHelper.GetValidSourceRange(
                        _thisExcelApp, srcRangeAddress, bExcludeOneValidCell: true);
                    if (srcRange == null)
                        return false;

                    SaveLastRangeData();

                    // 3.执行对齐
                    int rowCount = srcRange.Rows.Count;
                    int colCount = srcRange.Columns.Count;
                    for (int rowIdx = 1; rowIdx <= rowCount; rowIdx++)
                    {
                        for (int colIdx = 1; colIdx <= colCount; colIdx++)
                        {
                            Excel.Range oneCell = srcRange.Cells[rowIdx, colIdx];
                            // The comparison below uses this trimmed text, so a cell is rewritten
                            // only when AlignUserName changes the trimmed content.
                            var cellText = oneCell.Value?.ToString().Trim();

                            if (!string.IsNullOrEmpty(cellText))
                            {
                                var userNameNew = _UserNameProcessMethods.AlignUserName(cellText);
                                if (userNameNew != cellText)
                                {
                                    oneCell.Value = userNameNew;
                                }
                            }
                        }
                    }

                    result = true;
            }
            catch(Exception ex)
            {
                _AppLogger.Error(ex, "UserNameMasking failed.");
            }
            finally
            {
                // 命令执行完后: 将脱敏记录, 替换为实际发生的操作.
                UpdateActualChangeRecord();

                // 注册取消事件.
                RegisterAppUndoEvent();
            }

            return result;
        }

        /// <summary>
        /// return false for cancel and errors
        /// </summary>
        /// <param name="splitText">姓名分割符</param>
        /// <param name="srcRangeAddress">源范围地址</param>
        /// <param name="dstRangeAddress">目的范围地址</param>
        /// <returns></returns>
        public bool ExtractUserNames(string splitText, string srcRangeAddress, string dstRangeAddress = null)
        {
            // True here only means the dialog was opened, because the extraction itself is done by
            // the form.
            bool result = false;

            try
            {
                // 纠正之前地址, 适当地排除一些无效的单元格, 即只有一个单元格合法的情况.
                Excel.Range srcRange = _RangeHelper.GetValidSourceRange(
                    _thisExcelApp, srcRangeAddress, bExcludeOneValidCell: true);
                if (srcRange == null)
                    return false;

                // 由窗口负责文字变更应用
                SaveLastRangeData();

                // The source address is stored without $ signs, for example "B2:B10". DestRange
                // stays null when no destination was given.
                ExtractUserNameDlgContext dlgCtx = new ExtractUserNameDlgContext()
                {
                    SplitStr = splitText,
                    SourceRange = srcRange.Address[false, false, Excel.XlReferenceStyle.xlA1],
                    DestRange = dstRangeAddress,
                };

                // pre/post process event body.
                dlgCtx.PreProcessEvent += OnDlgPreProcessEvent;
                dlgCtx.PostProcessEvent += OnDlgPostProcessEvent;

                WinFormUI.FrmExtractNames frmStats = new WinFormUI.FrmExtractNames(
                    _thisExcelApp, this._AppCtx, _RangeHelper, dlgCtx);
                // Show opens the form modelessly and returns at once, so the finally block below
                // runs before the user works in the dialog.
                frmStats.Show();
                

                result = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "UserNameMasking failed.");
            }
            finally
            {
                // 命令执行完后: 将脱敏记录, 替换为实际发生的操作.
                UpdateActualChangeRecord();

                // 注册取消事件.
                RegisterAppUndoEvent();
            }

            return result;
        }

        /// <summary>
        /// Unlike the name commands, this one passes no bExcludeOneValidCell flag and does not
        /// return on a null range.
        /// </summary>
        public bool IDCardMasking(EnumMaskIDCardType maskType, string srcRangeAddress = null)
        {
            bool result = false;
            try
            {
                // 0.检测选择区域/指定的选择是否合法
                Excel.Range srcRange = _RangeHelper.GetValidSourceRange(
                    _thisExcelApp, srcRangeAddress);

                // With no valid range, srcRangeAddress becomes null and the dialog still opens
                // with a null SourceRange.
                srcRangeAddress = srcRange?.Address[false, false, Excel.XlReferenceStyle.xlA1];

                SaveLastRangeData("部分变星(*)");


                IDCardMaskingDlgContext dlgCtx = new IDCardMaskingDlgContext()
                {
                    MaskType = maskType,
                    SourceRange = srcRangeAddress
                };

                // pre/post process event body.
                dlgCtx.PreProcessEvent += OnDlgPreProcessEvent;
                dlgCtx.PostProcessEvent += OnDlgPostProcessEvent;

                WinFormUI.FrmIDCardMasking frmMasking = new WinFormUI.FrmIDCardMasking(
                    _thisExcelApp, this._AppCtx, _RangeHelper, dlgCtx);
                frmMasking.Show();
                

                result = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "UserNameMasking failed.");
            }
            finally
            {
                // 命令执行完后: 将脱敏记录, 替换为实际发生的操作.
                UpdateActualChangeRecord();

                // 注册取消事件.
                RegisterAppUndoEvent();
            }

            return result;
        }

        /// <summary>
        /// Opens the ID card dialog in Verify mode. The source and destination addresses are passed
        /// through exactly as given, including null, without being resolved here.
        /// </summary>
        public bool IDCardValidation(string srcRangeAddress = null, string dstRangeAddress = null)
        {
            bool result = false;

            try
            {
                // 验证身份证号, 不需要多余的变更记录
                SaveLastRangeData();

                IDCardOperationsDlgContext dlgCtx = new IDCardOperationsDlgContext()
                {
                    OperationType = EnumIDCardOperationType.Verify,
                    SourceRange = srcRangeAddress,
                    DestRange = dstRangeAddress,
                };

                dlgCtx.PreProcessEvent += OnDlgPreProcessEvent;
                dlgCtx.PostProcessEvent += OnDlgPostProcessEvent;

                var frmIdVerify = new WinFormUI.FrmIDCardOperations(
                    _thisExcelApp, this._AppCtx, _RangeHelper, dlgCtx);
                // As with the other dialogs, this is modeless, so result becomes true as soon as
                // the form is shown.
                frmIdVerify.Show();
                result = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "IDCardValidation failed.");
            }
            finally
            {
                // 命令执行完后: 将脱敏记录, 替换为实际发生的操作.
                UpdateActualChangeRecord();

                // 注册取消事件.
                RegisterAppUndoEvent();
            }

            return result;
        }
    }
}
