/*
 * Takes a list of function definitions, checks all of them, then runs each one against the Excel
 * host. ParseAndFunctionCalling validates every entry first. It then switches on FuncId and hands
 * each entry's argument map to an Invoke helper. The helper reads the named arguments, calls a
 * worker that returns a (success, code) pair, and reports through a FuncCallResultModel out
 * parameter. Ids without a dedicated case fall back on FuncType: formula content is applied to a
 * range, and VBA macro code runs only once the host trusts VBA project access. A macro callback is
 * re-raised as the MacroFunctionExecuted event.
 */
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Office.Interop.Excel;
using Microsoft.Vbe.Interop;
using Newtonsoft.Json;
using CyroTra;
using CyroTra.Controls;
using Serilog;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;
using FontStyle = System.Drawing.FontStyle;
using Range = Microsoft.Office.Interop.Excel.Range;

namespace GarroZa
{
    public partial class ExcelFunctions
    {
        /// <summary>
        /// Reads "src_range" and "result_range" from the map. A missing key, a null field or an
        /// empty value leaves that address as "", so the worker always gets non-null strings. If
        /// anything throws, the result keeps FuncCallError and the method returns false.
        /// </summary>
        private bool InvokeConvertToChineseMoney(Dictionary<string, FuncArgFields> args, out FuncCallResultModel callResult)
        {
            bool success = false;
            RespErrorCode errCode = RespErrorCode.FuncCallError;
            FuncCallResultModel callResultVar = new FuncCallResultModel();
            callResultVar.Code = errCode;
            // The out parameter and the local point to the same object. Setting callResult.Code
            // later therefore updates what the caller sees, and the caller still gets a result if
            // an exception skips that line.
            callResult = callResultVar;
            try
            {
                string srcRange = "";
                string resultRange = "";
                if (null != args && args.Count > 0)
                {
                    if (args.TryGetValue("src_range", out var srcArgField))
                    {
                        string sValue = srcArgField?.ArgValue?.ToString();
                        if (!string.IsNullOrEmpty(sValue))
                        {
                            srcRange = sValue;
                        }
                    }
                    if (args.TryGetValue("result_range", out var reslArgField))
                    {
                        string sValue = reslArgField?.ArgValue?.ToString();
                        if (!string.IsNullOrEmpty(sValue))
                        {
                            resultRange = sValue;
                        }
                    }
                }
                (success, errCode) = FuncConvertToChineseMoney(srcRange, resultRange);
                callResult.Code = errCode;
            }
            catch (Exception e)
            {
                _AppLogger.Error(e, "invoke now time function  failed");
            }
            return success;
        }

        /// <summary>
        /// Applies a formula string to the range named by "result_range". Unlike the money
        /// conversion, a null ArgValue is passed on as null rather than "". The message is set
        /// after the try block, so it is filled even when an exception occurred: a fixed success
        /// text, or the failure text with formula_content inserted.
        /// </summary>
        private bool InvokeApplyFormulaContent(string formula_content, Dictionary<string, FuncArgFields> args, out FuncCallResultModel callResult)
        {
            bool success = false;
            RespErrorCode errCode = RespErrorCode.FuncCallError;
            FuncCallResultModel callResultVar = new FuncCallResultModel();
            callResultVar.Code = errCode;
            callResult = callResultVar;
            try
            {
                string rangeAddress = "";
                if (null != args && args.Count > 0 && args.TryGetValue("result_range", out var rangeArgField))
                {
                    string sValue = rangeArgField?.ArgValue?.ToString();
                    rangeAddress = sValue;
                }
                (success, errCode) = FuncApplyFormulaContent(formula_content, rangeAddress);
                callResult.Code = errCode;
            }
            catch (Exception e)
            {
                _AppLogger.Error(e, "invoke ApplyFormulaContent failed");
            }
            if (success)
            {
                callResult.Message = Properties.Resources.ApplyItemFormulaSuccess;
            }
            else
            {
                callResult.Message = string.Format(Properties.Resources.ApplyItemFormulaFailed, formula_content);
            }
            return success;
        }

        /// <summary>
        /// Runs a macro only if VBA project access is trusted. The trust check uses the host's
        /// version for Microsoft Office and "12.0" for other hosts. When access is not trusted, a
        /// helper is launched from the install path and the user is asked a Yes/No question. Yes
        /// quits Office and returns with the XtraReservedError code and no message. No returns
        /// RequireRebootApplication with the reboot message.
        /// </summary>
        private bool InvokeVbaMacroCode(RespMacroCodesModel vbacodeModel, out FuncCallResultModel callResult)
        {
            bool success = false;
            callResult = new FuncCallResultModel
            {
                Code = RespErrorCode.XtraReservedError
            };
            try
            {
                bool isTrustedVBA =
                    Common.IsTrustVBA(_AppCtx.HostInfo.IsMicrosoftOffice ? _AppCtx.HostInfo.HostVersion : "12.0", _AppCtx.HostInfo.HostName);
                if (!isTrustedVBA)
                {
                    Common.ShellSetTrustVBAApp(_AppCtx.InstallPath);
                    Thread.Sleep(100);
                    string caption = Properties.Resources.TrustVbaTitle;
                    bool userConsent = false;
                    DialogResult result = MessageBox.Show(Properties.Resources.TrustVbaContent, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (result == DialogResult.Yes)
                    {
                        userConsent = true;
                    }
                    if (userConsent)
                    {
                        if (_AppCtx.HostInfo.IsMicrosoftOffice)
                        {
                            MyThisAddin.Application.Quit();
                        }
                        return false;
                    }
                    callResult.Code = RespErrorCode.RequireRebootApplication;
                    callResult.Message = Properties.Resources.NeedRebootOffice;
                    return false;
                }
                // Runs before the macro, with the model's Description.
                SaveLastRangeData(vbacodeModel.Description);
                // Replaces the whole result object, so the XtraReservedError default set above no
                // longer applies on this path.
                callResult = ExecuteVbaMacroCode(vbacodeModel);
                if (RespErrorCode.Success == callResult.Code)
                {
                    // A successful macro that produced no message of its own reports its
                    // Description instead.
                    if (string.IsNullOrEmpty(callResult.Message) && !string.IsNullOrEmpty(vbacodeModel.Description))
                    {
                        callResult.Message = vbacodeModel.Description;
                    }
                    success = true;
                }
            }
            catch (Exception e)
            {
                _AppLogger.Error(e, "execute vba function code failed");
            }
            finally
            {
                // Sits in finally, so it runs after every path, including the early trust-check
                // returns and exceptions.
                UpdateActualChangeRecord();
                RegisterAppUndoEvent();
            }
            return success;
        }

        /// <summary>
        /// Works in two passes. The first rejects the whole list on the first null or invalid
        /// entry, so nothing runs unless every entry passes. The second runs the entries in order
        /// and does not stop when one fails. callResult is overwritten by each call, so the caller
        /// sees only the last function's result and status.
        /// </summary>
        public bool ParseAndFunctionCalling(List<FunctionDefine> funcList, out FuncCallResultModel callResult)
        {
            bool success = false;
            callResult = new FuncCallResultModel()
            {
                Code = RespErrorCode.XtraReservedError
            };
            bool subFunctionOk = false;
            try
            {
                if (null == funcList || 0 == funcList.Count)
                {
                    callResult.Code = RespErrorCode.InvalidParameters;
                    callResult.Message = "function list is empty.";
                    return false;
                }
                foreach (var func in funcList)
                {
                    if (null == func)
                    {
                        callResult.Code = RespErrorCode.XtraFunctionIdNotExisted;
                        callResult.Message = Properties.Resources.EmptyFunctionInfo;
                        return false;
                    }
                    // IsValidFunction decides validity. Any code other than Success ends the
                    // validation pass and is reported as the failure code.
                    RespErrorCode checkResp = MyFunctionCalling.IsValidFunction(func);
                    if (RespErrorCode.Success != checkResp)
                    {
                        callResult.Code = checkResp;
                        if (RespErrorCode.XtraFunctionIdNotExisted == checkResp)
                        {
                            callResult.Message = string.Format(Properties.Resources.InvalidFunctionId, func.FuncId);
                        }
                        else
                        {
                            // Looks for a function-specific failure tip. This key interpolates
                            // FuncId as is, while the success key further down casts it to int
                            // first.
                            string callFuncFailedTempTip = $"CallFuncFailedTip_{func.FuncId}";
                            string tipString = Properties.Resources.ResourceManager.GetString(callFuncFailedTempTip);

                            // GetString returns null for a missing key. Comparing with the key
                            // also rejects a resource whose value is just its own name. Either
                            // case falls back to the default text, using the function's title or,
                            // if that is empty, the raw id.
                            if (string.IsNullOrEmpty(tipString) || callFuncFailedTempTip == tipString)
                            {
                                string funcTitle = FunctionsHelper.GetFuncTitleFromFuncId(func.FuncId);
                                if (string.IsNullOrEmpty(funcTitle))
                                {
                                    funcTitle = func.FuncId.ToString();
                                }
                                tipString = string.Format(Properties.Resources.CallFuncFailedDefault, funcTitle);
                            }
                            callResult.Message = tipString;
                        }
                        // Logs the rejected entry serialized as JSON, along with the code.
                        _AppLogger.Error($"invalid function: {func.ToJson()}, respCode: {checkResp}");
                        return false;
                    }
                }
                //至此，已经对function合规检查完毕，下面开始进入具体的调用和执行流程
                foreach (var func in funcList)
                {
                    // The six aggregate ids below share one invoker and differ only in the worker
                    // method passed to it. The other known ids each have their own Invoke method.
                    var funcId = func.FuncId;
                    var argsMap = func.Args;
                    switch (funcId)
                    {
                        case FUNCTION_ID.XT_FUNC_SUM:
                            subFunctionOk = InvokeOneRangeExpressionFormula(FuncSum, argsMap, out callResult);
                            break;

                        case FUNCTION_ID.XT_FUNC_AVERAGE:
                            subFunctionOk = InvokeOneRangeExpressionFormula(FuncAverage, argsMap, out callResult);
                            break;

                        case FUNCTION_ID.XT_FUNC_COUNT:
                            subFunctionOk = InvokeOneRangeExpressionFormula(FuncCount, argsMap, out callResult);
                            break;

                        case FUNCTION_ID.XT_FUNC_COUNTBLANK:
                            subFunctionOk = InvokeOneRangeExpressionFormula(FuncCountBlank, argsMap, out callResult);
                            break;

                        case FUNCTION_ID.XT_FUNC_MAX:
                            subFunctionOk = InvokeOneRangeExpressionFormula(FuncMax, argsMap, out callResult);
                            break;

                        case FUNCTION_ID.XT_FUNC_MIN:
                            subFunctionOk = InvokeOneRangeExpressionFormula(FuncMin, argsMap, out callResult);
                            break;

                        case FUNCTION_ID.XT_FUNC_EXTRACTUNQUE:
                            subFunctionOk = InvokeExtractUnique(argsMap, out callResult);
                            break;

                        case FUNCTION_ID.XT_FUNC_SETRANGEWIDTHHEIGHT:
                            subFunctionOk = InvokeSetRangeWidthHeight(argsMap, out callResult);
                            break;

                        case FUNCTION_ID.XT_FUNC_INSERTPICTURE:
                            subFunctionOk = InvokeBatchInsertPictures(argsMap, out callResult);
                            break;

                        case FUNCTION_ID.XT_FUNC_NOW:
                            subFunctionOk = InvokeNow(argsMap, out callResult);
                            break;

                        case FUNCTION_ID.XT_FUNC_GENERATETABLE:
                            subFunctionOk = InvokeGenerateTable(argsMap, out callResult);
                            break;

                        case FUNCTION_ID.XT_FUNC_IDCARD_EXTRACT:
                            subFunctionOk = InvokeIDCardExtractInfo(argsMap, out callResult);
                            break;

                        case FUNCTION_ID.XT_FUNC_CONVERTTO_CHINESEMONEY:
                            subFunctionOk = InvokeConvertToChineseMoney(argsMap, out callResult);
                            break;

                        default:
                            // handle dynamic function calling
                            if (!string.IsNullOrEmpty(func.FuncContent) && FunctionType.FormulaContent == func.FuncType)
                            {
                                subFunctionOk = InvokeApplyFormulaContent(func.FuncContent, argsMap, out callResult);
                            }
                            else if (FunctionType.VbaMacroCode == func.FuncType)
                            {
                                RespMacroCodesModel macroFunc = func.FuncTag as RespMacroCodesModel;
                                if (null != macroFunc)
                                {
                                    subFunctionOk = InvokeVbaMacroCode(macroFunc, out callResult);
                                }
                            }
                            break;
                    }
                    // Adds a default message only when the sub-call supplied neither an
                    // interaction window nor its own message, so specific texts are never
                    // overwritten.
                    if (null == callResult.InteractionWindow && string.IsNullOrEmpty(callResult.Message))
                    {
                        if (!subFunctionOk)
                        {
                            // The failure text formats FuncId directly, not the function title
                            // used in the validation pass.
                            callResult.Message = string.Format(Properties.Resources.CallFuncFailedDefault, func.FuncId);
                            _AppLogger.Error(callResult.Message);
                        }
                        else
                        {
                            //尝试使用更精确的提示
                            string callFuncSuccessTip = $"CallFuncSuccessTip_{(int)func.FuncId}";
                            // The key uses the numeric id, so an id of 5 looks up
                            // "CallFuncSuccessTip_5". If no such resource exists, the message
                            // stays empty.
                            string tipString = Properties.Resources.ResourceManager.GetString(callFuncSuccessTip);
                            if (!string.IsNullOrEmpty(tipString) && tipString != callFuncSuccessTip)
                            {
                                callResult.Message = tipString;
                            }
                        }
                    }
                }
                // Overall success is the last executed entry's status, not a combined result of
                // all entries.
                success = subFunctionOk;
            }
            catch (Exception e)
            {
                // Only the stack trace is logged. The method returns false, with callResult
                // holding whatever the last completed step left there.
                _AppLogger.Error(e.StackTrace);
            }
            return success;
        }

        /// <summary>
        /// Casts the integer data type to EnumMacroCallbackDataType without checking its range and
        /// passes data through unchanged. Exceptions thrown by event handlers are logged and do not
        /// reach the caller.
        /// </summary>
        public void HYOfficeAI_ExecuteMacroCallback(int dataType, object data)
        {
            try
            {
                MacroFunctionExecuted?.Invoke(this, new MacrosExecutedEventArgs
                {
                    DataType = (EnumMacroCallbackDataType)dataType,
                    Data = data
                });
            }
            catch (Exception e)
            {
                _AppLogger.Error(e.StackTrace);
            }
        }
        /// <summary>
        /// Holds the cell error strings. The default HashSet comparer makes lookups exact and
        /// case-sensitive, so "#n/a" does not match "#N/A".
        /// </summary>
        static HashSet<string> CellErrorTypes = new HashSet<string>()
        {
                "#N/A",
                "#VALUE!",
                "#REF!",
                "#DIV/0!",
                "#NUM!",
                "#NAME?",
                "#NULL!",
                "#CALC!",
                "#CELL!",
                "#ERR!"
        };
        /// <summary>
        /// As a struct, this is copied on assignment. Changing a copy's properties does not affect
        /// the stored value.
        /// </summary>
        private struct SheetItemResult
        {
            public int ContentSize { get; set; }
            public SheetItemModel Data { get; set; }
            public int CellsCount { get; set; }
        }
        /// <summary>
        /// readonly stops the array field from being reassigned, but its two elements can still be
        /// changed.
        /// </summary>
        private static readonly XlRgbColor[] RowColors = new XlRgbColor[]
        {
            Excel.XlRgbColor.rgbLightGray,
            Excel.XlRgbColor.rgbWhite
        };
    }
}
