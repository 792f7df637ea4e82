/*
 * Connects a chat core library to the Excel host. Before a chat request, the validation callback
 * builds a conversation request from the active sheet name, the selected ranges, any refreshed
 * column headers and, optionally, workbook content. It also rewrites bracketed column titles in
 * the user's text into range addresses. After the model replies with functions, pre-init checks
 * that a workbook is open and reports a result per function, and the callback passes the list to
 * ExcelFunctions to run. Every entry point logs exceptions and returns false instead of throwing.
 */
using CyroTra;
using Serilog;
using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;
using Application = Microsoft.Office.Interop.Excel.Application;

namespace GarroZa
{
    /// <summary>
    /// 提供给office core回调用，在一些回调事件发生时call back core library
    /// </summary>
    public class ExcelOfficeService : IOfficeService
    {
        /// <summary>
        /// Taken from Globals.ThisAddIn at construction and used to load the undo manager before
        /// each chat request.
        /// </summary>
        private ThisAddIn _MyThisAddin = null;
        /// <summary>
        /// Host application captured once; every sheet, selection and workbook query below goes
        /// through it.
        /// </summary>
        private Application _thisExcelApp = null;
        private readonly AppBaseCtx _AppCtx;
        private readonly IniOperations _IniOp;
        private readonly ILogger _AppLogger;
        private readonly ExcelFunctions _MyExcelFuncs;
        private readonly RangeHelper _MyRangeHelper;                //extra info handler, update sheet header infos

        /// <summary>
        /// Dereferences Globals.ThisAddIn immediately, so the add-in global must already be set, or
        /// this throws a NullReferenceException.
        /// </summary>
        public ExcelOfficeService(AppBaseCtx appCtx, ExcelFunctions excelFuncs, RangeHelper rangeHelper)
        {
            _AppCtx = appCtx;
            _IniOp = appCtx.IniOp;
            _AppLogger = appCtx.AppLogger;
            _MyThisAddin = Globals.ThisAddIn;
            _thisExcelApp = _MyThisAddin.Application;

            _MyExcelFuncs = excelFuncs;
            _MyRangeHelper = rangeHelper;
        }

        //core library callback to export content to the integrated host app when user click on apply button
        public void ExportContentToHost(string text)
        {
        }

        /// <summary>
        /// Returns true even when no headers are found, and false only after an exception.
        /// conversationReq.Content stays empty unless a bracket replacement happened.
        /// </summary>
        public bool ChatInputDataValidate(ChatInputDataValidateInArgs ChatInputArgs, out ReqConversationModel conversationReq, out ChatInputDataValidateCallBackResult outData)
        {
            bool IsOK = false;
            conversationReq = new ReqConversationModel
            {
              FunctionId = FUNCTION_ID.FN_CHAT_COMMON,
              Args = new Dictionary<string, object>(),
              Content = ""
            };
            outData = new ChatInputDataValidateCallBackResult();
            bool needChatTextReplace = false;
            string newChatText = ChatInputArgs.ChatInputText;
            int pageIndex = ChatInputArgs.PageIndex;

            try
            {
                _MyThisAddin.LoadUndoManager();

                List<string> selectedRangesString = _MyExcelFuncs.GetSelectedRanges(_thisExcelApp);

                var thisSheetName = _thisExcelApp?.ActiveSheet?.Name;
                // A null or empty name becomes "" so it can still be used as a dictionary key when
                // headers are stored below, where a null key would throw.
                if (string.IsNullOrEmpty(thisSheetName))
                {
                    thisSheetName = "";
                }

                WorkbookMetaData wbMetaData = new WorkbookMetaData
                {
                    ActiveSheetName = (string)thisSheetName,
                    SelectedRanges = selectedRangesString,
                    SheetHeaders = new Dictionary<string, List<SheetHeadersModel>>()
                };
                if (conversationReq.MetaData == null)
                {
                    conversationReq.MetaData = new ReqConversationMetaData();
                }

                bool titleUpdated = false;
                // When no headers are found, the request carries only the sheet name and
                // selection, and deep-connect content and bracket replacement are skipped.
                bool bOK = _MyRangeHelper.UpdateRangeColumnsTitle(_thisExcelApp, out titleUpdated);
                if (!bOK)
                {
                    _AppLogger.Error("UpdateRangeColumnsTitle failed, not found any table headers info.");
                    conversationReq.MetaData.ExcelData = new ExcelMetaData
                    {
                        WorkbookMetaData = wbMetaData
                    };

                    IsOK = true;
                    return IsOK;
                }
                // Headers are attached only when titles changed or the cache expired, so requests
                // inside the cache window send an empty SheetHeaders dictionary. The expiry is
                // then pushed forward whether or not the headers were read.
                if (titleUpdated || _MyRangeHelper.IsColumnTitleCacheExpired())
                {
                    //update table headers of current worksheet saves to metadata if then column title info updated
                    List<SheetHeadersModel> _SheetHeaders;
                    bool gotHeaders = _MyRangeHelper.GetSheetHeaders(thisSheetName, out _SheetHeaders);
                    if (gotHeaders)
                    {
                        wbMetaData.SheetHeaders[thisSheetName] = _SheetHeaders;
                    }

                    _MyRangeHelper.UpdateColumnTitleCacheExpireTime();
                }

                if (ChatInputArgs.IsDeepConnect)
                {
                    // The reserved size is subtracted from the request limit. For example, 8000
                    // minus 2000 passes 6000 as the content limit.
                    int dataCharLimit = ChatInputArgs.RequestTokenSizeLimit - ChatInputArgs.DeepConnectReservedTokenSize;
                    Dictionary<string, SheetItemModel> sheetsInfo = _MyExcelFuncs.GetActiveWorkbookSheetsContent(dataCharLimit);
                    // A null or empty result leaves SheetItems unset rather than empty.
                    if (sheetsInfo?.Count > 0)                          //found sheet content
                    {
                        wbMetaData.SheetItems = sheetsInfo;
                    }
                }

                conversationReq.MetaData.ExcelData = new ExcelMetaData
                {
                    WorkbookMetaData = wbMetaData
                };

                var replaceItems = new Dictionary<string, string>();
                // Each entry maps the matched text (Key) to the column title inside it (Value).
                // Titles with no matching range are left in the text unchanged.
                var userBrackets = CyroTra.Common.ExtractTextBetweenBrackets(newChatText);
                if (userBrackets?.Count > 0)
                {
                    foreach (var data in userBrackets)
                    {
                        string columnTitle = data.Value;
                        string matchStr = data.Key;

                        string rangeAddr = _MyRangeHelper.FindRangeAddressByColumnTitleName(_thisExcelApp, columnTitle);
                        if (!string.IsNullOrEmpty(rangeAddr))
                        {
                            replaceItems[matchStr] = rangeAddr;
                        }
                    }
                }

                // Every occurrence of each key is replaced. If a key's title resolves to C2:C10,
                // the text gets C2:C10 everywhere that key appeared.
                foreach (var item in replaceItems)
                {
                    newChatText = newChatText.Replace(item.Key, item.Value);
                    needChatTextReplace = true;
                }

                // If nothing was replaced, ReplaceChatText keeps its default and the host sees no
                // rewritten text.
                if (needChatTextReplace)
                {
                    conversationReq.Content = newChatText;
                    outData.ReplaceChatText = needChatTextReplace;
                }
                IsOK = true;
            }
            catch (Exception ex)
            {
                // On failure the out values keep whatever was built before the exception, and the
                // method returns false.
                _AppLogger.Error(ex, "ThisAddin_SendChatInputCallBack: failed at send chat input callback");
            }
            return IsOK;
        }

        /// <summary>
        /// Returns false with an empty result list when funcList is null or empty, and true with
        /// one SUCCESS result per function otherwise.
        /// </summary>
        public bool PostChatOutputExecFuncsPreInit(List<FunctionDefine> funcList, out List<FuncCallPreInitResult> PreInitResult)
        {
            bool IsOK = false;
            PreInitResult = new List<FuncCallPreInitResult>();
            try
            {
                int? wbCnt = _thisExcelApp?.Workbooks?.Count;
                // If the application or Workbooks is null, wbCnt is null, and null < 1 is false in
                // C#, so execution continues past this check.
                if (wbCnt < 1)
                {
                    // A single NotFound entry tells the caller why execution is refused, instead
                    // of giving per-function results.
                    var oneInitResult = new FuncCallPreInitResult
                    {
                        Code = RespErrorCode.NotFound,
                        Message = Properties.Resources.NoWorkbookOpened,
                        Data = null
                    };
                    PreInitResult.Add(oneInitResult);
                    return false;                           //no exec function allowed when no any open workbook
                }


                if (funcList == null || funcList.Count < 1)
                {
                    return IsOK;
                }

                // Results are added in funcList order, so index i of PreInitResult matches index i
                // of funcList.
                foreach (var item in funcList)        //func pre init
                {
                    string fnName = item.FuncId;
                    var oneInitResult = new FuncCallPreInitResult
                    {
                        Code = RespErrorCode.SUCCESS,
                        Message = "",
                        Data = null
                    };
                    PreInitResult.Add(oneInitResult);
                }

                IsOK = true;
            } 
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "failed at post chat output exec funcs pre init");
            }
            return IsOK;
        }

        /// <summary>
        /// 大模型返回的文本可执行，这个回调函数处理这种情况下的交互途径
        /// return ok true OK; false ERROR
        /// </summary>
        /// <param name="funcList"></param>
        /// <param name="callResult"></param>
        /// <returns></returns>
        public bool PostChatOutputExecFuncsCallback(List<FunctionDefine> funcList, out FuncCallResultModel callResult)
        {
            bool IsOK = false;
            // Preset to EXCEPTION so a null or empty list returns false with this result already
            // filled in.
            callResult = new FuncCallResultModel
            {
                Code = RespErrorCode.EXCEPTION,
                Message = "invoke function exception",
            };
            try
            {
                if (funcList == null || funcList.Count < 1)
                {
                    return IsOK;
                }

                // Both the return value and callResult come from ExcelFunctions whenever the list
                // is non-empty.
                return _MyExcelFuncs.ParseAndFunctionCalling(funcList, out callResult);
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "ThisAddin_PostChatOutputCallback: failed at post chat output callback");
            }
            return IsOK;
        }
    }
}
