/*
 * Connects the Excel add-in to the chat service. Before a chat message is sent,
 * ChatInputDataValidate collects workbook metadata: the active sheet name, the selected ranges,
 * column headers when they are due, and optionally the sheet contents. It also rewrites bracketed
 * column titles in the text into range addresses. After the AI replies,
 * PostChatOutputExecFuncsPreInit returns one status per requested function, and
 * PostChatOutputExecFuncsCallback passes the list to ExcelFunctions to run. The add-in and the
 * Excel application are captured once in the constructor and shared by every call. The remaining
 * classes are plain data holders for macro events, cell highlighting and undo snapshots of the
 * last modified range.
 */
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools.Ribbon;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using Newtonsoft.Json;
using CyroTra;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Excel = Microsoft.Office.Interop.Excel;
using Office = Microsoft.Office.Core;

namespace GarroZa
{
    public class ExcelCommonOfficeService : IOfficeService
    {
        /// <summary>
        /// Taken from Globals.ThisAddIn in the constructor, so the add-in must already be
        /// initialised when this service is built; every API method then works on this one
        /// Application instance.
        /// </summary>
        private ThisAddIn _MyThisAddin = null;
        private Excel.Application _thisExcelApp = null;

        private readonly AppBaseCtx _AppCtx;
        private readonly IniOperations _IniOp;
        private readonly Serilog.ILogger _AppLogger;
        private readonly ExcelFunctions _MyExcelFuncs = null;
        private readonly RangeHelper _MyRangeHelper = null;

        /// <summary>
        /// IOfficeService
        /// </summary>
        public IOfficeWordService WordService => throw new NotSupportedException();
        public IOfficeExcelService ExcelService { get; }
        /// <summary>
        /// appCtx must be non-null, because IniOp and AppLogger are read from it straight away and
        /// a null would throw here.
        /// </summary>
        public ExcelCommonOfficeService(AppBaseCtx appCtx,
            ExcelFunctions excelFuncs,
            RangeHelper rangeHelper,
            IOfficeExcelService excelService)
        {
            _AppCtx = appCtx;
            _IniOp = appCtx.IniOp;
            _AppLogger = appCtx.AppLogger;

            _MyThisAddin = Globals.ThisAddIn;
            _thisExcelApp = _MyThisAddin.Application;
            _MyExcelFuncs = excelFuncs;
            _MyRangeHelper = rangeHelper;
            ExcelService = excelService;
        }

        #region office服务API

        //主动推送文本到宿主，这里是推送到Excel的工作表
        public void ExportContentToHost(string text)
        {
        }

        /// <summary>
        /// 用户在聊天输入框输入文本并发送后的回调
        /// </summary>
        /// <param name="ChatInputArgs">In,用户在聊天输入框中输入的文本</param>
        /// <param name="outData">Out,Add-in返回给office的数据结构</param>
        /// <returns></returns>
        public bool ChatInputDataValidate(ChatInputDataValidateInArgs ChatInputArgs,
            out ReqConversationModel conversationReq,
            out ChatInputDataValidateCallBackResult outData)
        {
            bool bRet = false;
            // Content starts empty and only receives the rewritten text when at least one column
            // title was replaced; FunctionId is always DEF_CHAT.
            conversationReq = new ReqConversationModel() { FunctionId = FUNCTION_ID.DEF_CHAT, Args = new Dictionary<string, object>(), Content = "" };
            // ReplaceChatText stays at its default unless a replacement happens below.
            outData = new ChatInputDataValidateCallBackResult();
            bool bDataTextReplace = false;

            string originContent = ChatInputArgs.ChatInputText;

            try
            {
                _MyThisAddin.LoadUndoManager();

                List<string> selectRangesAddr = _MyExcelFuncs.GetSelectedRanges(_thisExcelApp);
                // The null-conditional chain with ?? yields an empty string when there is no
                // application or active sheet, so the name is never null when used as a dictionary
                // key later.
                var activeSheetName = _thisExcelApp?.ActiveSheet?.Name ?? "";
                if (string.IsNullOrEmpty(activeSheetName))
                {
                    activeSheetName = "";
                }
                var wbMetaData = new WorkbookMetaData()
                {
                    ActiveSheetName = activeSheetName,
                    SelectedRanges = selectRangesAddr,
                    SheetHeaders = new Dictionary<string, List<SheetHeadersModel>>()
                };
                if (conversationReq.MetaData == null)
                {
                    conversationReq.MetaData = new ReqConversationMetaData();
                }
                bool hasRangeValues = false;
                // If header detection fails, the request still carries the sheet name and
                // selection without headers, and the method returns true so the chat can continue.
                if (!_MyRangeHelper.UpdateRangeColumnsTitle(_thisExcelApp, out hasRangeValues))
                {
                    _AppLogger.Error("UpdateRangeColumnsTitle failed, not found any table headers info.");
                    conversationReq.MetaData.ExcelData = new ExcelMetaData() { WorkbookMetaData = wbMetaData };
                    return true;
                }

                // Headers are re-read only when the range has values or the cache has expired;
                // refreshing the expiry time afterwards lets later calls inside that window skip
                // the read.
                if (hasRangeValues || _MyRangeHelper.IsColumnTitleCacheExpired())
                {
                    List<SheetHeadersModel> sheetTables;
                    if (_MyRangeHelper.GetSheetHeaders(activeSheetName, out sheetTables))
                    {
                        wbMetaData.SheetHeaders[activeSheetName] = sheetTables;
                    }
                    _MyRangeHelper.UpdateColumnTitleCacheExpireTime();
                }

                if (ChatInputArgs.IsDeepConnect)
                {
                    // Token budget left for sheet content, for example a limit of 8000 with 2000
                    // reserved passes 6000 as the maximum length.
                    var maxActiveSheetContentLength = ChatInputArgs.RequestTokenSizeLimit - ChatInputArgs.DeepConnectReservedTokenSize;
                    var sheetTables = _MyExcelFuncs.GetActiveWorkbookSheetsContent(maxActiveSheetContentLength);
                    // The lifted comparison is false for a null list, so SheetItems stays unset
                    // when nothing was read.
                    if (sheetTables?.Count > 0)
                    {
                        wbMetaData.SheetItems = sheetTables;
                    }
                }

                conversationReq.MetaData.ExcelData = new ExcelMetaData() { WorkbookMetaData = wbMetaData };

                //replace chat text with re translation
                Dictionary<string, string> textReplacements = new Dictionary<string, string>();
                // For each returned entry, the key is the text to replace in the message and the
                // value is the column title to look up.
                var metadataSearch = Common.ExtractTextBetweenBrackets(originContent);
                if (metadataSearch?.Count > 0)
                {
                    // findout and cache real range data strings, such as A1:C100
                    foreach (var cols in metadataSearch)
                    {
                        string role = cols.Value;
                        string column = cols.Key;
                        var address = _MyRangeHelper.FindRangeAddressByColumnTitleName(_thisExcelApp, role);
                        // Titles that match no range are skipped, so that fragment stays in the
                        // text exactly as typed.
                        if (string.IsNullOrEmpty(address))
                        {
                            continue;
                        }

                        // Uses the indexer rather than Add, so a repeated key overwrites the
                        // earlier address instead of throwing.
                        textReplacements[column] = address;
                    }
                }

                foreach (var kvp in textReplacements)
                {
                    // string.Replace swaps every occurrence; for example, key X with address
                    // A1:C100 turns each X in the message into A1:C100.
                    originContent = originContent.Replace(kvp.Key, kvp.Value);
                    // Set as soon as the dictionary has any entry.
                    bDataTextReplace = true;
                }

                // 输出结果
                if (bDataTextReplace)
                {
                    conversationReq.Content = originContent;
                    outData.ReplaceChatText = bDataTextReplace;
                }

                // Reached only when nothing threw; on an exception the error is logged and false
                // is returned, with both out values keeping their defaults.
                bRet = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "ThisAddin_SendChatInputCallBack: failed at send chat input callback");
            }

            return bRet;
        }


        /// <summary>
        /// AI输出Json推理调用
        /// </summary>
        /// <returns></returns>
        public bool PostChatOutputExecFuncsPreInit(List<FunctionDefine> funcList, out List<FuncCallPreInitResult> PreInitResult)
        {
            Boolean bRet = false;
            PreInitResult = new List<FuncCallPreInitResult>();
            try
            {
                //if no file opened, no need to run excel functions
                if (_thisExcelApp?.Workbooks?.Count < 1)
                {
                    var preResult = new FuncCallPreInitResult()
                    {
                        Code = RespErrorCode.DEF_ERR_NO_WORKBOOK_OPENED,
                        Message = Properties.Resources.NoWorkbookOpened,
                        Data = null,
                    };
                    PreInitResult.Add(preResult);
                    // Returns false with a single error entry, whatever funcList contains.
                    return false;
                }

                // A null or empty list returns false with an empty result list.
                if (funcList == null || funcList.Count < 1)
                {
                    return bRet;
                }

                // Adds one DEF_ERR_OK entry per function in list order, without checking any
                // function, so the result count equals the input count.
                foreach (var func in funcList)
                {
                    var funcId = func.FuncId;

                    var preResult = new FuncCallPreInitResult()
                    {
                        Code = RespErrorCode.DEF_ERR_OK,
                        Message = "",
                        Data = null,
                    };
                    PreInitResult.Add(preResult);
                }

                bRet = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "failed at post chat output exec funcs pre init");
            }

            return bRet;
        }


        /// <summary>
        /// AI输出Json推理调用
        /// </summary>
        /// <returns></returns>
        public bool PostChatOutputExecFuncsCallback(List<FunctionDefine> funcList, out FuncCallResultModel callResult)
        {
            Boolean bRet = false;
            // This exception result is what the caller gets if the list is empty or an exception
            // occurs before ParseAndFunctionCalling assigns its own result.
            callResult = new FuncCallResultModel()
            {
                Code = RespErrorCode.DEF_ERR_INVOKE_FUNCTION_EXCEPTION,
                Message = "invoke function exception"
            };
            try
            {
                if (funcList == null || funcList.Count < 1)
                {
                    return bRet;
                }

                // Both the success flag and callResult come straight from
                // ExcelFunctions.ParseAndFunctionCalling.
                bRet = _MyExcelFuncs.ParseAndFunctionCalling(funcList, out callResult);
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "ThisAddin_PostChatOutputCallback: failed at post chat output callback");
            }

            return bRet;
        }

        public void ActiveFuncIdChatSendtoAIPanel(FuncIdChatSendToAIPanelArgs roleChatSendToAiPanelArgs)
        {
            // Forwarding a function chat to the AI panel is not available in Excel, so any call
            // throws.
            throw new NotSupportedException();
        }
        #endregion
    }

    /// <summary>
    /// Pairs a type tag with an untyped Data payload, which defaults to null, so readers must check
    /// DataType before casting Data.
    /// </summary>
    public class MacrosExecutedEventArgs : EventArgs
    {
        public EnumMacroCallbackDataType DataType { get; set; }
        public object Data { get; set; } = null;
    }


    /// <summary>
    /// One cell position with its value, also used to record cell colours in HighLightCellsArgs.
    /// </summary>
    public class RangeRowColData
    {
        public int Row { get; set; }
        public int Col { get; set; }
        public object Value { get; set; }
    }
    /// <summary>
    /// Font flags plus a colour held as an integer.
    /// </summary>
    public class FontSetting
    {
        public Boolean Bold { get; set; }
        public Boolean Italic { get; set; }
        public Boolean Strikethrough { get; set; }
        public int Color { get; set; }
    }

    /// <summary>
    /// Highlight state: the sheet and range highlighted last, and the colours recorded for their
    /// cells; the highlight colour defaults to LightGray.
    /// </summary>
    public class HighLightCellsArgs
    {
        public Boolean IsShow { get; set; }
        public EnumHighlightCellShowStyle ShowStyle { get; set; }
        public System.Drawing.Color Color { get; set; } = System.Drawing.Color.LightGray;
        public string LastWorkSheetName { get; set; }
        public Excel.Range LastRange { get; set; }
        public List<RangeRowColData> LastEntireCellsColors { get; set; } = new List<RangeRowColData>();
    }

    public class HighLightSameCellsArgs
    {
        public Boolean IsShow { get; set; }
        /// <summary>
        /// Stored as an ARGB integer, defaulting to orange, unlike the System.Drawing.Color used in
        /// HighLightCellsArgs.
        /// </summary>
        public int Color { get; set; } = System.Drawing.Color.Orange.ToArgb();
        public Excel.Range LastRange { get; set; }
        /// <summary>
        /// Held as object, so whatever colour value was read from the last range is kept without
        /// conversion.
        /// </summary>
        public object LastRangeColor { get; set; }
    }

    /// <summary>
    /// Snapshot of the last modified range, located by workbook, sheet and address, which all
    /// default to empty strings; DataType selects which of the payload fields below hold data.
    /// </summary>
    public class LastModiRangeArgs
    {
        public string WorkSheetName { get; set; } = "";
        public string WorkBookName { get; set; } = "";
        public string RangeAddress { get; set; } = "";

        //for undo re-active, must set the datatype first
        public EnumLastRangeDataType DataType { get; set; }

        public object[,] RangeArrayData { get; set; }    //for modify all cell values

        public object CellData { get; set; }    //for modify one cell value

        public int CellsFormatDataCount { get; set; }    //0 for all, 1 for one
        public object[,] CellsFormatData { get; set; }    //cell/range style

        public int CellsFormulasDataCount { get; set; }    //0 or 1
        public object[,] CellsFormulasData { get; set; }    //cell/range formula
    }

}
