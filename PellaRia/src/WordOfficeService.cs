/*
 * Connects the chat workflow to Word: it turns chat input into a conversation request, gathers
 * document text for chat-output functions, hands those functions to WordFunctions for execution,
 * and pastes content into the active document. ChatInputDataValidate reads a function from the
 * input's prefix, pulls selection or document text through WordFunctions, normalizes line breaks
 * and packs the requirement and outline data into the request. PostChatOutputExecFuncsPreInit
 * collects proofreading text per function into a result list, while
 * PostChatOutputExecFuncsCallback delegates execution to WordFunctions. Each of the four
 * operations catches exceptions and reports failure through a false return or, for pasting, a
 * silent exit.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Office = Microsoft.Office.Core;
using System.Windows.Forms;
using System.Windows.Documents;
using System.Windows.Interop;
using Newtonsoft.Json.Linq;
using System.Linq;
using CyroTra;
using WinFormControls = System.Windows.Forms;
using Word = Microsoft.Office.Interop.Word;


namespace PellaRia
{    
    /// <summary>
    /// Word adapter for different Word version
    /// </summary>
    public class WordOfficeService : IOfficeService
    {
        private ThisAddIn _MyThisAddin;                
        private Word.Application _thisWordApp;

        private readonly AppBaseCtx _AppCtx;
        private readonly IniOperations _IniOp;
        private readonly Serilog.ILogger _AppLogger;
        private readonly WordFunctions _MyWordFuncs;

        public WordOfficeService(AppBaseCtx appCtx, WordFunctions wordFuncs)
        {
            _AppCtx = appCtx;
            _IniOp = appCtx.IniOp;
            _AppLogger = appCtx.AppLogger;

            // The Word application is read once from the add-in global and reused by every call,
            // while WordFunctions supplies all text and outline reads.
            _MyThisAddin = Globals.ThisAddIn;
            _thisWordApp = _MyThisAddin.Application;

            _MyWordFuncs = wordFuncs;
        }

        /// <summary>
        /// Pastes the clipboard's current content at the active document's selection. It returns
        /// without effect when there is no active document or selection, and it swallows any COM
        /// error.
        /// </summary>
        public void ExportContentToHost(string text)
        {
            Word.Selection selection = null;
            Word.Document thisDocument = null;

            try
            {
                thisDocument = _thisWordApp.ActiveDocument;

                if (thisDocument == null)
                {
                    return;
                }

                selection = thisDocument.Application?.Selection;

                if (selection == null)
                {
                    return;
                }
                selection.Paste();
                return;
            }
            catch (Exception ex)
            {
                return;
            }
            finally
            {
                // Both COM references are released on every exit path, including the early
                // returns, so release is called even when a reference is still null.
                OfficeCommon.ReleaseCOMObject(selection);
                OfficeCommon.ReleaseCOMObject(thisDocument);
            }
        }

        /// <summary>
        /// Returns true with a filled request when the input can be sent. It returns false with
        /// outData.ErrorMsg set when text retrieval fails or content creation lacks a requirement,
        /// and false with no message when an exception is logged.
        /// </summary>
        public bool ChatInputDataValidate(ChatInputDataValidateInArgs ChatInputArgs
            , out ReqConversationModel conversationReq
            , out ChatInputDataValidateCallBackResult outData)
        {
            bool retVal = false;
            // Defaults to a plain question-and-answer request with an empty Args dictionary, which
            // is also what the caller holds if validation fails partway.
            conversationReq = new ReqConversationModel()
            {
                FunctionId = FUNCTION_ID.FUNC_COMM_QA,
                Args = new Dictionary<string, object>(),
                Content = ""
            };

            outData = new ChatInputDataValidateCallBackResult();
            string chatInput = ChatInputArgs.ChatInputText;
            int requestTokenSizeLimit = ChatInputArgs.RequestTokenSizeLimit;

            try
            {
                FUNCTION_ID functionId = FunctionsHelper.GetFuncIdFromStringPrefix(chatInput);

                // Plain questions send the whole input unchanged and never touch the document.
                if (functionId == FUNCTION_ID.FUNC_COMM_QA)
                {
                    conversationReq.Content = chatInput;
                    retVal = true;
                    return retVal;
                }

                // Splits at the first colon: for "abc:x:y", functionName is "abc:" and
                // rawRequirement is "x:y". With no colon, IndexOf gives -1, so functionName
                // becomes empty and rawRequirement is the whole input.
                string functionName = chatInput.Substring(0, chatInput.IndexOf(":", StringComparison.Ordinal) + 1);
                string rawRequirement = chatInput.Substring(chatInput.IndexOf(":", StringComparison.Ordinal) + 1);

                string plainText = "";
                string errorMsg = "";

                // Summary-style functions take the selection or the full document as the selection
                // type allows, while outline rewrite always takes the full document. Any function
                // not listed keeps empty text and no error.
                switch (functionId)
                {
                    case FUNCTION_ID.FUNC_TEXT_SUMMARY:
                    case FUNCTION_ID.FUNC_TEXT_CONTINUATION:
                    case FUNCTION_ID.FUNC_EXPLANATION:
                    case FUNCTION_ID.FUNC_TONE_ADJUSTMENT:
                    case FUNCTION_ID.FUNC_TEXT_REWRITE:
                    case FUNCTION_ID.FUNC_PARAGRAPH_OUTLINE:
                    case FUNCTION_ID.FUNC_Revise_Expand:
                    case FUNCTION_ID.FUNC_Revise_Short:
                        plainText = _MyWordFuncs.GetWordSelectionPlainText(EnumSelectionType.SelectedOrFullDocument,
                            requestTokenSizeLimit, out errorMsg, 5);
                        break;

                    case FUNCTION_ID.FUNC_OUTLINE_REWRITE:
                        plainText = _MyWordFuncs.GetWordSelectionPlainText(EnumSelectionType.FullDocument,
                            requestTokenSizeLimit, out errorMsg, 5);
                        break;
                    //Content creation can work without the content in the document.
                    //No Need to get plain text from a document selection. 
                    case FUNCTION_ID.FUNC_CONTENT_CREATION:
                    case FUNCTION_ID.FUNC_AFREEHAND_CREATION:                    
                        errorMsg = "";
                        plainText = "";
                        break;
                }

                if (!string.IsNullOrEmpty(errorMsg))
                {
                    outData.ErrorMsg = errorMsg;
                    return retVal;
                }
                
                // Normalizes line breaks: "a\r\nb" and "a\rb" both become "a\nb". A lone \r is
                // only converted when no \n exists, so "a\r\nb\rc" ends as "a\nb\rc".
                if (!string.IsNullOrEmpty(plainText))
                {
                    //尝试修正较少频繁出现的
                    //1.用\r\n 表示换行的情况，处理
                    plainText = plainText.Replace("\r\n", "\n");
                    //把所有剩余的\r表示的换行符替换为\n
                    if (!plainText.Contains("\n"))
                    {
                        plainText = plainText.Replace("\r", "\n");
                    }
                }

                switch (functionId)
                {
                    // Content creation needs no document text, but it does need a requirement
                    // after the colon; without one, the resource message is returned as the error.
                    case FUNCTION_ID.FUNC_CONTENT_CREATION:
                        if (string.IsNullOrEmpty(rawRequirement))
                        {
                            string errMsg = PellaRia.Properties.Resources.ContentGenerationRequire;
                            outData.ErrorMsg = errMsg;
                            return retVal;
                        }
                        break;
                    case FUNCTION_ID.FUNC_OUTLINE_REWRITE:
                        {
                            // The flat outline is attached as metadata only when it has nodes, and
                            // MetaData is created on demand.
                            List<DocFlatOutlineNode> docOutline = _MyWordFuncs.GetFlatDocumentOutline();
                            if (docOutline?.Count > 0)
                            {
                                if (conversationReq.MetaData == null)
                                {
                                    conversationReq.MetaData = new ReqConversationMetaData();
                                }

                                conversationReq.MetaData.DocumentLayoutData = new DocumentLayoutMetaData()
                                {
                                    OutlineData = docOutline
                                };
                            }
                            break;
                        }
                }

                conversationReq.FunctionId = functionId;

                // The cast holds because Args was created as a Dictionary above, and the
                // requirement is only added when it is non-empty.
                if (!string.IsNullOrEmpty(rawRequirement))
                {
                    ((Dictionary<string, object>)conversationReq.Args).Add("requirements", rawRequirement);
                }

                conversationReq.Content = plainText;
                
                retVal = true;
            }
            catch (Exception ex)
            {
                // On an exception, the request keeps whatever fields were set before the failure,
                // and false is returned.
                _AppLogger.Error(ex, "ThisAddin_SendChatInputCallBack: failed at send chat input callback");
            }

            return retVal;
        }

        /// <summary>
        /// Produces one result item per function, in list order, until a failure occurs. It returns
        /// false with a single WaifForDocSelection item when Word has no open documents, and false
        /// with an empty list for a null or empty function list.
        /// </summary>
        public bool PostChatOutputExecFuncsPreInit(
            List<FunctionDefine> funcList
            , out List<FuncCallPreInitResult> PreInitResult)
        {
            bool retVal = false;

            PreInitResult = new List<FuncCallPreInitResult>();

            try
            {
                if (_thisWordApp?.Documents?.Count < 1)
                {
                    FuncCallPreInitResult preInitItem = new FuncCallPreInitResult()
                    {
                        Code = RespErrorCode.WaifForDocSelection,
                        Message = PellaRia.Properties.Resources.NoDocumentOpened,
                        Data = null
                    };

                    PreInitResult.Add(preInitItem);
                    return false;
                }

                if (funcList == null || funcList.Count < 1)
                {
                    return retVal;
                }

                foreach (FunctionDefine func in funcList)
                {
                    FUNCTION_ID funcId = func.FuncId;
                    FuncCallPreInitResult preInitItem = new FuncCallPreInitResult()
                    {
                        Code = RespErrorCode.Succeed,
                        Message = "",
                        Data = null
                    };

                    switch (funcId)
                    {
                        case FUNCTION_ID.FUNC_PROOF_READING_SINGLE:
                        case FUNCTION_ID.FUNC_PROOF_READING:
                            {
                                // Single-item proofreading reads the selected paragraph and full
                                // proofreading reads the whole document, each with a limit of 128
                                // * 1024 = 131072 passed to WordFunctions.
                                EnumSelectionType selectionType = funcId == FUNCTION_ID.FUNC_PROOF_READING_SINGLE
                                    ? EnumSelectionType.SeletedParagraph
                                    : EnumSelectionType.FullDocument;

                                string selectionText, errorMsg;
                                selectionText = _MyWordFuncs.GetWordSelectionPlainText(
                                    selectionType,
                                    128 * 1024, out errorMsg, 1
                                );
                                //1.Document has less than 1 para, Error happened
                                if (!string.IsNullOrEmpty(errorMsg))
                                {
                                    // A failed read stops the loop: items already added stay in
                                    // the list, this error item is appended, and later functions
                                    // get no entry.
                                    preInitItem.Code = RespErrorCode.NoDocOrSelection;
                                    preInitItem.Message = errorMsg;
                                    PreInitResult.Add(preInitItem);
                                    retVal = false;
                                    return retVal;
                                }

                                preInitItem.Code = RespErrorCode.Succeed;
                                preInitItem.Message = "";
                                // The retrieved text reaches the caller through Data.
                                preInitItem.Data = selectionText;
                                break;
                            }
                        // Other functions need no preparation and get a Succeed item with null
                        // Data.
                        default:
                            break;
                    }

                    PreInitResult.Add(preInitItem);
                }

                retVal = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "failed at post chat output exec funcs pre init");
            }

            return retVal;
        }

        /// <summary>
        /// Returns false with the preset InvokeFunctionException result for a null or empty list.
        /// Otherwise, both the result and the return value come from
        /// WordFunctions.ParseAndFunctionCalling.
        /// </summary>
        public bool PostChatOutputExecFuncsCallback(List<FunctionDefine> funcList, out FuncCallResultModel callResult)
        {
            bool retVal = false;
            callResult = new FuncCallResultModel()
            {
                Code = RespErrorCode.InvokeFunctionException,
                Message = "invoke function exception"
            };

            try
            {
                if (funcList == null || funcList.Count < 1)
                {
                    return retVal;
                }

                return _MyWordFuncs.ParseAndFunctionCalling(funcList, out callResult);
            }
            catch (Exception ex)
            {
                // A thrown exception is logged and reported as false.
                _AppLogger.Error(ex, "ThisAddin_PostChatOutputCallback: failed at post chat output callback");
            }

            return retVal;
        }
    }
}
