/*
 * Applies number formats to Excel ranges, writes one formula into a result range, and opens the
 * batch picture-insert dialog. The formatting methods share one path. They resolve the target
 * through _RangeHelper.GetValidSourceRange and stop on a null or empty range. They fetch a
 * template from NumberFormatClass.NumberFormatDict, may ask the user through Excel's InputBox to
 * fill a placeholder, and call SaveLastRangeData("") before assigning NumberFormatLocal. All
 * methods with a try block end in a finally block that calls UpdateActualChangeRecord and then
 * RegisterAppUndoEvent, so that pair runs on every exit, including early returns and caught
 * exceptions. Exceptions inside the try blocks are logged and reported as a false result, not
 * rethrown.
 */
using GarroZa;
using GarroZa.WinFormUI;
using Microsoft.Office.Interop.Excel;
using Newtonsoft.Json;
using CyroTra;
using Serilog;
using System;
using System.Linq;
using System.Text;

namespace GarroZa
{
    public partial class ExcelFunctions
    {
        /// <summary>
        /// 修改数字格式为数字
        /// </summary>
        /// <param name="formatType"></param>
        /// <param name="dstRangeAddress"></param>
        /// <returns></returns>
        public bool FixedNumberFormat(EnumNumberFormatType formatType, String dstRangeAddress = null)
        {
            var operatorResult = false;
            try
            {
                Range dstRange = _RangeHelper.GetValidSourceRange(this._thisExcelApp, dstRangeAddress, true, true);
                // A null range is only logged, while a range with no cells also shows the
                // NoCellsSelected message box to the user.
                if (dstRange == null)
                {
                    _AppLogger.Error("Rounding source range is null.");
                    return false;
                }
                if (dstRange == null || dstRange.Cells.Count <= 0)
                {
                    System.Windows.Forms.MessageBox.Show(Properties.Resources.NoCellsSelected);
                    return false;
                }
                var numberFmt = "";
                switch (formatType)
                {
                    case EnumNumberFormatType.Chinese1:
                        numberFmt = Properties.Resources.ChineseNumberFmt1Tip;
                        break;
                    case EnumNumberFormatType.Chinese2:
                        numberFmt = Properties.Resources.ChineseNumberFmt2Tip;
                        break;
                    case EnumNumberFormatType.Latitude:
                        numberFmt = Properties.Resources.LatitudeNumberFmtTip;
                        break;
                }
                if (!String.IsNullOrEmpty(numberFmt))
                {//=== 设置单元格格式
                    String setFormatRangeAddress = String.Format(Properties.Resources.SelectionNumberFormatAsPrompt, numberFmt);
                }
                //开启手工设置与Undo对应的日志记录(1)
                string numberFormat = "";
                // A format type without an entry in NumberFormatDict ends here with false, before
                // SaveLastRangeData runs and before the range is touched.
                if (!NumberFormatClass.NumberFormatDict.TryGetValue(formatType, out numberFormat))
                {
                    return false;
                }
                // The snapshot is taken immediately before the assignment, so it precedes the
                // change that UpdateActualChangeRecord records later in the finally block.
                SaveLastRangeData("");
                // NumberFormatLocal reads the code in the user's language settings, so the
                // dictionary templates must be written in that local form, not in the English
                // NumberFormat form.
                dstRange.NumberFormatLocal = numberFormat;
                return true;
            }
            catch (Exception exception)
            {
                // After logging, control falls through to the final return, so an exception yields
                // false.
                _AppLogger.Error(exception, "DecimalNumberFormatLocal failed.");
            }
            finally
            {
                // The finally block runs on every path, including the validation returns above
                // where no snapshot was taken.
                UpdateActualChangeRecord();//保存真正的修改记录供后面Undo     
                RegisterAppUndoEvent();//登记Excel应用的Undo事件 
            }
            return operatorResult;
        }

        /// <summary>
        /// 分数格式处理
        /// </summary>
        /// <param name="dstRangeAddress"></param>
        /// <returns></returns>
        public bool DenominatorsNumberFormat(String dstRangeAddress = null)
        {
            // Receives the integer the user types, which then replaces the "[1]" placeholder in
            // the template.
            var decimalPlaces = 0;
            var operatorResult = false;
            try
            {
                Range dstRange = _RangeHelper.GetValidSourceRange(this._thisExcelApp, dstRangeAddress, true, true);
                if (dstRange == null)
                {
                    _AppLogger.Error("Rounding source range is null.");
                    return false;
                }
                if (dstRange == null || dstRange.Cells.Count <= 0)
                {
                    System.Windows.Forms.MessageBox.Show(Properties.Resources.NoCellsSelected);
                    return false;
                }
                //=== 设置数字格式
                var numberFmtLocalTip = Properties.Resources.DenominatorsNumberFmtTip;
                // The prompt is built from the denominator tip and becomes the InputBox title.
                String setFormatRangeAddress = String.Format(Properties.Resources.SelectionNumberFormatAsPrompt, numberFmtLocalTip);
                String numberFormatLocal;
                if (!NumberFormatClass.NumberFormatDict.TryGetValue(EnumNumberFormatType.Denominators, out numberFormatLocal))
                {
                    return false;
                }

                // Excel's InputBox with Type 1 accepts only numbers and offers 100 as the preset
                // value. The Type.Missing arguments skip left, top, help file and help context.
                Object inputResult = this._thisExcelApp.InputBox(String.Format(Properties.Resources.TypeDenominatorsPrompt, 1),
                                                      setFormatRangeAddress, 100,
                                                      Type.Missing, Type.Missing, Type.Missing,
                                                      Type.Missing, 1);
                // Cancel makes InputBox return the Boolean False, which is taken as abandoning the
                // change.
                if (inputResult is Boolean)
                {
                    return false;
                }

                // A numeric InputBox hands back a double, so its text must parse as an integer.
                // Input 16 passes, while 2.5 fails and returns false without touching the range.
                if (!int.TryParse(inputResult?.ToString(), out decimalPlaces))
                {
                    return false;
                }
                // For example, with input 16 every "[1]" in the template becomes "16"; a template
                // without "[1]" is applied unchanged.
                numberFormatLocal = numberFormatLocal.Replace("[1]", decimalPlaces.ToString());
                SaveLastRangeData("");
                dstRange.NumberFormatLocal = numberFormatLocal;
                return true;
            }
            catch (Exception exception)
            {
                _AppLogger.Error(exception, "DecimalNumberFormatLocal failed.");
            }
            finally
            {
                UpdateActualChangeRecord();//保存真正的修改记录供后面Undo     
                RegisterAppUndoEvent();//登记Excel应用的Undo事件 
            }
            return operatorResult;
        }


        /// <summary>
        /// 设置单元格格式加前后缀是系统自定义的!
        /// </summary>
        /// <param name="dstRangeAddress"></param>
        /// <param name="fixStr"></param>
        /// <returns></returns>
        public bool PresuffixNumberFormatLocal(EnumNumberFormatType formatType, String dstRangeAddress = null, string fixStr = null)
        {
            var operatorResult = false;
            try
            {
                Range dstRange = _RangeHelper.GetValidSourceRange(this._thisExcelApp, dstRangeAddress, true, true);
                if (dstRange == null)
                {
                    _AppLogger.Error("Rounding source range is null.");
                    return false;
                }
                if (dstRange == null || dstRange.Cells.Count <= 0)
                {
                    System.Windows.Forms.MessageBox.Show(Properties.Resources.NoCellsSelected);
                    return false;
                }
                //=== 设置数字格式
                var numberFmtLocalTip = Properties.Resources.PrefixNumberFmtTip;
                // The prompt is kept as a resource name and fetched through ResourceManager. Any
                // formatType other than Suffix keeps the prefix tip and prefix prompt.
                var inputPrompt = "TypePrefixPrompt";
                if (formatType == EnumNumberFormatType.Suffix)
                {
                    numberFmtLocalTip = Properties.Resources.SuffixNumberFmtTip;
                    inputPrompt = "TypeSuffixPrompt";
                }
                String setFormatRangeAddress = String.Format(Properties.Resources.SelectionNumberFormatAsPrompt, numberFmtLocalTip);
                String numberFormatLocal;
                if (!NumberFormatClass.NumberFormatDict.TryGetValue(formatType, out numberFormatLocal))
                {
                    return false;
                }
                // A non-empty fixStr skips the dialog entirely and is inserted as given, without
                // trimming.
                if (string.IsNullOrEmpty(fixStr))
                {
                    // Type 2 limits the InputBox to text, with an empty string as the default.
                    Object inputResult = this._thisExcelApp.InputBox(Properties.Resources.ResourceManager.GetString(inputPrompt),
                                                          setFormatRangeAddress, "",
                                                          Type.Missing, Type.Missing, Type.Missing,
                                                          Type.Missing, 2);
                    if (inputResult is Boolean)
                    {
                        return false;
                    }
                    // Trimming means input made only of spaces counts as empty and returns false,
                    // leaving the range untouched.
                    var inputFix = inputResult?.ToString()?.Trim();
                    if (string.IsNullOrEmpty(inputFix))
                    {
                        return false;
                    }
                    // Every "[fix]" occurrence in the template is replaced; input "kg" turns each
                    // "[fix]" into "kg".
                    numberFormatLocal = numberFormatLocal.Replace("[fix]", inputFix);
                }
                else
                {
                    numberFormatLocal = numberFormatLocal.Replace("[fix]", fixStr);
                }
                SaveLastRangeData("");
                // If Excel rejects the resulting code, the assignment throws and the catch block
                // logs it, so the method returns false.
                dstRange.NumberFormatLocal = numberFormatLocal;
                return true;
            }
            catch (Exception exception)
            {
                _AppLogger.Error(exception, "DecimalNumberFormatLocal failed.");
            }
            finally
            {
                UpdateActualChangeRecord();//保存真正的修改记录供后面Undo     
                RegisterAppUndoEvent();//登记Excel应用的Undo事件 
            }
            return operatorResult;
        }

        /// <summary>
        /// 设置单元格万、亿格式
        /// </summary>
        /// <param name="dstRangeAddress"></param>
        /// <param name="decimalPlaces"></param>
        /// <returns></returns>
        public bool BigWanNumberFormatLocal(EnumNumberFormatType formatType, String dstRangeAddress, int decimalPlaces, int defaultDecimalPlaces, int minDecimalPlaces)
        {
            // Starts at 1 but is overwritten by int.TryParse before it is read.
            var wanType = 1;//EnumNumberFormatType.BigWan
            var operatorResult = false;
            try
            {
                Range dstRange = _RangeHelper.GetValidSourceRange(this._thisExcelApp, dstRangeAddress, true, true);
                if (dstRange == null)
                {
                    _AppLogger.Error("Rounding source range is null.");
                    return false;
                }
                if (dstRange == null || dstRange.Cells.Count <= 0)
                {
                    System.Windows.Forms.MessageBox.Show(Properties.Resources.NoCellsSelected);
                    return false;
                }
                //=== 选择万还是亿
                Object inputResult = this._thisExcelApp.InputBox(Properties.Resources.SelectBigWanTypePrompt,
                                                      "", 1,
                                                      Type.Missing, Type.Missing, Type.Missing,
                                                      Type.Missing, 1);
                // As with the other prompts, Cancel returns Boolean False and ends the call.
                if (inputResult is Boolean)
                {
                    return false;
                }
                // Fractional input such as 1.5 fails to parse and aborts without changing the
                // range.
                if(!int.TryParse(inputResult?.ToString(), out wanType))
                {
                    return false;
                }

                //=== 设置单元格格式               
                String numberFormatLocal;
                // Only the value 1 selects BigWan. Any other integer, such as 2 or 0, selects
                // BigYi, replacing whatever formatType the caller passed.
                formatType = wanType == 1 ? EnumNumberFormatType.BigWan : EnumNumberFormatType.BigYi;
                if (!NumberFormatClass.NumberFormatDict.TryGetValue(formatType, out numberFormatLocal))
                {
                    return false;
                }
                SaveLastRangeData("");
                dstRange.NumberFormatLocal = numberFormatLocal;
                return true;
            }
            catch (Exception exception)
            {
                _AppLogger.Error(exception, "DecimalNumberFormatLocal failed.");
            }
            finally
            {
                UpdateActualChangeRecord();//保存真正的修改记录供后面Undo     
                RegisterAppUndoEvent();//登记Excel应用的Undo事件 
            }
            return operatorResult;
        }


        /// <summary>
        /// 单目范围表达式函数值计算:不同化简就单个范围表达式:如果setResultRangeAddress为空取当前范围(不去选择表达式结果范围)
        /// </summary>
        /// <param name="formulaName">公式名称</param>
        /// <param name="formulaFormat">公式格式</param>
        /// <param name="srcRangeAddress">源范围地址</param>
        /// <param name="setResultRangeAddress">计算结果范围地址，为空取用户当前表达式选中范围</param>
        /// <returns></returns>
        private (bool, RespErrorCode) OneRangeExpressionFormula(string formulaName, string formulaFormat,
                                           String srcRangeAddress, String setResultRangeAddress)
        {
            var operatorResult = false;
            // InvalidSourceRange is the code returned on every failure path; only a successful
            // formula assignment switches it to Success.
            var errorCode = RespErrorCode.InvalidSourceRange;
            try
            {
                //参数检查
                if (string.IsNullOrEmpty(srcRangeAddress))
                {
                    _AppLogger.Error(formulaName + " function failed, " + "srcRangeAddress is null or empty.");
                    return (false, errorCode);
                }

                Range setResultRangeObject = _RangeHelper.GetValidSourceRange(this._thisExcelApp, setResultRangeAddress, true, false);

                // When the given result address doesn't resolve to a range, the user is asked to
                // pick one, with the current selection offered as the default.
                if (setResultRangeObject == null)
                {//如果setResultRangeAddress为空，取用户选中设置范围
                    // With no application or selection the default is an empty string, so the
                    // prompt opens blank.
                    string userActiveCellAddress = this._thisExcelApp?.Selection?.Address ?? "";
                    // Removing "$" turns an absolute address such as "$B$2:$C$4" into "B2:C4" for
                    // the prompt's default text.
                    userActiveCellAddress = userActiveCellAddress?.Replace("$", "");
                    var inputResult = _RangeHelper.GetUserInputRange(this._thisExcelApp, Properties.Resources.TypeResultRangePrompt,
                                                              "", userActiveCellAddress);
                    // A null result from the range prompt is treated as a cancel and returns
                    // failure.
                    if (inputResult == null)
                    {
                        return (false, errorCode);
                    }
                    // get_Address(false, false, xlA1) gives the picked range in relative A1 form,
                    // such as "B2:C4". That address is then resolved again through the helper, so
                    // both routes produce the range the same way.
                    setResultRangeAddress = inputResult.get_Address(false, false, Microsoft.Office.Interop.Excel.XlReferenceStyle.xlA1).Trim();
                    setResultRangeObject = _RangeHelper.GetValidSourceRange(this._thisExcelApp, setResultRangeAddress, true, false);
                }
                if (setResultRangeObject == null)
                {
                    _AppLogger.Error(formulaName + " function failed, " + "setResultRangeObject is null.");
                    return (false, errorCode);
                }
                // Any {0} in formulaFormat takes the source address; "=SUM({0})" with "A1:A10"
                // gives "=SUM(A1:A10)".
                var formula = String.Format(formulaFormat, srcRangeAddress);
                SaveLastRangeData("");
                // The inner try catches a formula Excel rejects. It is logged together with the
                // formula text, and the method returns false with InvalidSourceRange instead of
                // reaching the outer handler.
                try
                {
                    // Assigning one formula to a multi-cell range writes it into each of its
                    // cells.
                    setResultRangeObject.Formula = formula;
                    operatorResult = true;
                    errorCode = RespErrorCode.Success;
                }
                catch (Exception)
                {
                    _AppLogger.Error(formulaName + " function failed, " + "setResultRangeObject.Formula = " + formula);
                }

            }
            catch (Exception ex)
            {
                // Only the stack trace is logged here, not the exception message.
                _AppLogger.Error(ex.StackTrace);
            }
            finally
            {
                UpdateActualChangeRecord();//保存真正的修改记录供后面Undo     
                RegisterAppUndoEvent();//登记Excel应用的Undo事件 
            }
            return (operatorResult, errorCode);
        }

        /// <summary>
        /// 批量图片插入
        /// </summary>
        public (bool, RespErrorCode) FuncBatchInsertPictures(BatchInsertPictureDlgContext dlgContext)
        {
            var operatorResult = false;
            var errorCode = RespErrorCode.InvalidSourceRange;
            try
            {
                // A null context returns failure, but the finally block still runs the
                // change-record and undo calls.
                if(dlgContext == null)
                {
                    return (false, errorCode);
                }
                // The snapshot is taken before the dialog opens, because the changes happen later
                // inside the form.
                SaveLastRangeData("");
                FrmBatchInsertPictures paramForm
                            = new FrmBatchInsertPictures(this._thisExcelApp, this._AppCtx, this._RangeHelper, dlgContext);
                // Show opens the form modelessly, so the method returns at once. Success here
                // means the dialog was opened, not that any picture was inserted, and the finally
                // block runs while the form is still open.
                paramForm.Show();

                operatorResult = true;
                errorCode = RespErrorCode.Success;
            }
            catch (Exception ex)
            {
                // As above, only the stack trace is logged.
                _AppLogger.Error(ex.StackTrace);
            }
            finally
            {
                UpdateActualChangeRecord();//保存真正的修改记录供后面Undo     
                RegisterAppUndoEvent();//登记Excel应用的Undo事件 
            }
            return (operatorResult, errorCode);
        }

        /// <summary>
        /// 重复值标记
        /// </summary>
        /// <returns></returns>
        public (bool, RespErrorCode) FuncFormatDuplicateRange(String setResultRangeAddress, FontSetting fontSetting)
        {
            var operatorResult = false;
            var errorCode = RespErrorCode.InvalidSourceRange;

            return (operatorResult, errorCode);
        }
    }
}
