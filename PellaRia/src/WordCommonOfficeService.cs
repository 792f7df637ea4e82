using Newtonsoft.Json.Linq;
using CyroTra;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Word = Microsoft.Office.Interop.Word;

namespace PellaRia
{
    /// <summary>
    /// Service implementation for Word operations
    /// </summary>
    public class WordCommonOfficeService : IOfficeService
    {
        /// <summary>
        /// This addin
        /// </summary>
        private ThisAddIn _MyThisAddin;

        /// <summary>
        /// This word app
        /// </summary>
        private Word.Application _thisWordApp;

        /// <summary>
        /// Application context
        /// </summary>
        private readonly AppBaseCtx _AppCtx;

        /// <summary>
        /// Ini file operations
        /// </summary>
        private readonly IniOperations _IniOp;

        /// <summary>
        /// application logging instance
        /// </summary>
        private readonly ILogger _AppLogger;

        /// <summary>
        /// The word functions
        /// </summary>
        private readonly WordFunctions _MyWordFuncs;

        /// <summary>
        /// Word service interface
        /// </summary>
        public IOfficeWordService WordService { get; }

        /// <summary>
        /// Excel service interface, not available in Word
        /// </summary>
        public IOfficeExcelService ExcelService => null;

        /// <summary>
        /// Initializes a new instance of the <see cref="WordCommonOfficeService"/> class
        /// </summary>
        /// <param name="appCtx">Application context</param>
        /// <param name="wordFuncs">Word functions instance</param>
        /// <param name="wordService">Word service implementation</param>
        public WordCommonOfficeService(AppBaseCtx appCtx, WordFunctions wordFuncs, IOfficeWordService wordService)
        {
            // The add-in and Word application are taken from the global add-in instance, so this
            // service must be created after the add-in has started.
            _AppCtx = appCtx;
            _IniOp = appCtx.IniOp;
            _AppLogger = appCtx.AppLogger;
            _MyThisAddin = Globals.ThisAddIn;
            _thisWordApp = _MyThisAddin.Application;
            _MyWordFuncs = wordFuncs;
            WordService = wordService;
        }

        /// <summary>
        /// Export content to host application
        /// </summary>
        /// <param name="text">Content to export</param>
        /// <remarks>
        /// Content may include text, code, formatted table
        /// </remarks>
        public void ExportContentToHost(string text)
        {
            // Both COM references are released in finally, even on early return or failure.
            Word.Selection oSel = null;
            Word.Document thisDoc = null;
            try
            {
                thisDoc = _thisWordApp.ActiveDocument;
                if (thisDoc == null)
                {
                    return;
                }
                oSel = thisDoc.Application?.Selection;
                if (oSel == null)
                {
                    return;
                }

                // The content is pasted from the clipboard at the current selection; the text
                // parameter itself is not used. Any COM failure, such as a protected document, is
                // swallowed.
                oSel.Paste();
            }
            catch (System.Exception)
            {
                // catch block remains empty. do nothing.
            }
            finally
            {
                OfficeCommon.ReleaseCOMObject(oSel);
                OfficeCommon.ReleaseCOMObject(thisDoc);
            }

            return;
        }

        /// <summary>
        /// Chats the input data validate call back. To implement processing AI chat panel's input
        /// data,
        /// delegate function integrity and validation.
        /// </summary>
        /// <param name="ChatInputArgs">Chat input arguments</param>
        /// <param name="conversationReq">Conversation request data</param>
        /// <param name="outData">Output data containing error information</param>
        /// <returns>true: posting request false: vice versa</returns>
        public bool ChatInputDataValidate(ChatInputDataValidateInArgs ChatInputArgs,
                                         out ReqConversationModel conversationReq,
                                         out ChatInputDataValidateCallBackResult outData)
        {
            bool ret = false;
            conversationReq = new ReqConversationModel()
            {
                FunctionId = FUNCTION_ID.DefFuncNull,
                Args = new Dictionary<string, object>(),
                Content = ""
            };
            outData = new ChatInputDataValidateCallBackResult();
            string ChatTextInput = ChatInputArgs.ChatInputText;
            int TokenSizeLimit = ChatInputArgs.RequestTokenSizeLimit;

            try
            {
                // if caller explicitly tells the user request functionid, then parse the input data otherwise by AI panel's common format
                FUNCTION_ID fid = ChatInputArgs.UserRequestFunctionId;
                if (fid == FUNCTION_ID.DefFuncNull)
                {
                    // No function id from the caller, so it is read from a prefix on the chat
                    // text; with no recognised prefix the text goes out as a plain chat message
                    // and nothing is read from the document.
                    fid = FunctionsHelper.GetFuncIdFromStringPrefix(ChatTextInput);
                    if (fid == FUNCTION_ID.DefFuncNull)
                    {
                        conversationReq.Content = ChatTextInput;
                        ret = true;
                        return ret;
                    }
                }
                // The prefix up to and including the first colon is discarded; only the text after
                // it is kept as the user's requirements. With no colon, IndexOf gives -1, so the
                // prefix is empty and the whole input becomes the requirements.
                _ = ChatTextInput.Substring(0, ChatTextInput.IndexOf(":", StringComparison.Ordinal) + 1);// according to chat input customized layout predefined for word addin solution
                string UserRequirements = ChatTextInput.Substring(ChatTextInput.IndexOf(":", StringComparison.Ordinal) + 1);
                string mysuggest = "";
                string myInputSelectionText = "";

                switch (fid)
                {
                    case FUNCTION_ID.WriteHeadlineQuestion:
                    case FUNCTION_ID.WriteParagraphContinue:
                    case FUNCTION_ID.ExplanationQuestions:
                    case FUNCTION_ID.GeneralQuestionsChatAssist:
                    case FUNCTION_ID.QuestionsBasedOnPatternExample:
                    case FUNCTION_ID.TranslationQuestions:
                    case FUNCTION_ID.FixQuestionsBugs:
                    case FUNCTION_ID.MakeQuestionsPythonProfessional:
                        // Question style functions work on the current selection, bounded by the
                        // caller's token limit. A non-empty suggestion from this call stops the
                        // request below and is shown to the user instead.
                        myInputSelectionText = _MyWordFuncs.GetWordSelectionPlainText(EnumSelectionType.EST_SELECTION, TokenSizeLimit, out mysuggest, 5);
                        break;

                    case FUNCTION_ID.ContentSummaryFunction:
                        myInputSelectionText = _MyWordFuncs.GetWordSelectionPlainText(EnumSelectionType.EST_WHOLE_DOC, TokenSizeLimit, out mysuggest, 5);
                        break;
                    case FUNCTION_ID.ContentOptimizeFunction:
                        // Optimisation needs layout rules: the template attached to the active
                        // document is preferred, and the last used template id is the fallback.
                        // The result is dereferenced without a null check, so a failed lookup ends
                        // in the catch block and the method returns false.
                        CyroTra.DocLayouts.LayoutTemplateDef myLayoutTemplateDef = _MyWordFuncs.GetActiveDocLayoutTemplate();
                        if (myLayoutTemplateDef == null)
                        {
                            // As on the layout page, an empty template store (a fresh install)
                            // is first filled with the default templates.
                            if (_MyWordFuncs.CountDocLayoutTemplates() < 1)
                            {
                                _MyWordFuncs.ResetDefaultLayoutTemplates();
                            }
                            var templateId = _MyWordFuncs.GetLastLayoutTemplateId();
                            myLayoutTemplateDef = _MyWordFuncs.GetLayoutTemplate(templateId);
                        }

                        List<Dictionary<string, string>> args = myLayoutTemplateDef.GetLayoutRequestArgs();
                        // Rules are added only when the template yields at least one entry, so the
                        // request carries no "rules" key rather than an empty list.
                        if (args != null && args.Count > 0)
                        {
                            conversationReq.Args.Add("rules", args);
                        }

                        myInputSelectionText = _MyWordFuncs.GetWordSelectionPlainText(EnumSelectionType.EST_CURSOR, TokenSizeLimit, out mysuggest, 5);
                        break;
                    // These functions take no document text. Clearing both values keeps the
                    // suggestion check below from stopping them.
                    case FUNCTION_ID.ContentGenerationFunction:
                    case FUNCTION_ID.DocQuestionBasedOnContext:
                        mysuggest = "";
                        myInputSelectionText = "";
                        break;
                }

                // A suggestion means the document read could not produce usable input. The request
                // is not posted, ret is still false, and the message goes back through outData.
                if (!string.IsNullOrEmpty(mysuggest))
                {
                    outData.ErrorMsg = mysuggest;
                    return ret;
                }

                // Line endings are normalised to "\n". Bare "\r" is converted only when no "\n"
                // exists after the CRLF pass, which is the usual case for Word paragraph marks;
                // text with mixed endings keeps its lone "\r".
                if (!string.IsNullOrEmpty(myInputSelectionText))
                {
                    myInputSelectionText = myInputSelectionText.Replace("\r\n", "\n");
                    if (!myInputSelectionText.Contains("\n"))
                    {
                        myInputSelectionText = myInputSelectionText.Replace("\r", "\n");
                    }
                }

                switch (fid)
                {
                    case FUNCTION_ID.ContentGenerationFunction:
                        // Content generation has no document input, so a missing requirement after
                        // the colon would leave the request empty. The user gets a prompt instead.
                        if (string.IsNullOrEmpty(UserRequirements))
                        {
                            mysuggest = Properties.Resources.ContentGenerationRequire;
                            outData.ErrorMsg = mysuggest;
                            return ret;
                        }
                        break;
                    case FUNCTION_ID.ContentOptimizeFunction:
                    case FUNCTION_ID.ContentSummaryFunction:
                        // Summary and optimisation also send the flat outline as metadata. It is
                        // attached only when the outline has entries; a null list fails the
                        // "?.Count > 0" test.
                        List<DocFlatOutlineNode> docOutlineList = _MyWordFuncs.GetFlatDocumentOutline();
                        if (docOutlineList?.Count > 0)
                        {
                            if (conversationReq.MetaData == null)
                            {
                                conversationReq.MetaData = new ReqConversationMetaData();
                            }
                            conversationReq.MetaData.DocumentLayoutData = new DocumentLayoutMetaData() { OutlineData = docOutlineList };
                        }
                        break;
                }

                // The function id and requirements are set only after every check has passed, so
                // an early return always leaves FunctionId as DefFuncNull.
                conversationReq.FunctionId = fid;
                if (!string.IsNullOrEmpty(UserRequirements))
                {
                    conversationReq.Args.Add("requirements", UserRequirements);
                }
                conversationReq.Content = myInputSelectionText;
                ret = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "ThisAddin_SendChatInputCallBack: failed at send chat input callback");
            }

            return ret;
        }

        /// <summary>
        /// Posts the chat output execute delegate functions pre-initialization. It's intended to
        /// prepare
        /// data for delegate function processing when the integrity or validation of input depends
        /// on host application e.g ticket session for javascript run or latest user selection text
        /// to process.
        /// </summary>
        /// <param name="funcList">Function list</param>
        /// <param name="PreInitResult">Pre-initialization results</param>
        /// <returns>true: posting request false: vice versa</returns>
        public bool PostChatOutputExecFuncsPreInit(List<FunctionDefine> funcList,
                                                   out List<FuncCallPreInitResult> PreInitResult)
        {
            bool ret = false;
            PreInitResult = new List<FuncCallPreInitResult>();

            try
            {
                // With Documents null, the lifted comparison is false, so a missing application
                // object falls through to the checks below instead of reporting that no document
                // is open.
                if (_thisWordApp?.Documents?.Count < 1)
                {
                    FuncCallPreInitResult rr = new FuncCallPreInitResult()
                    {
                        Code = RespErrorCode.result_no_document_opened,
                        Message = Properties.Resources.NoDocumentOpened,
                        Data = null
                    };
                    PreInitResult.Add(rr);
                    return false;
                }

                // An empty or null function list returns false with no results, unlike the
                // no-document case, which adds an error entry.
                if (funcList == null || funcList.Count < 1)
                {
                    return ret;
                }

                foreach (FunctionDefine tempFunc in funcList)
                {
                    FUNCTION_ID fid = tempFunc.FuncId;
                    FuncCallPreInitResult result = new FuncCallPreInitResult()
                    {
                        Code = RespErrorCode.result_ok,
                        Message = "",
                        Data = null
                    };

                    switch (fid)
                    {
                        case FUNCTION_ID.WordEditExplain:
                        case FUNCTION_ID.WordRefineSelection:
                            {
                                // prefetch the range text to help verify user selection in validation callback
                                EnumSelectionType sel_type = fid == FUNCTION_ID.WordEditExplain ? EnumSelectionType.EST_WHOLE_DOC : EnumSelectionType.EST_SELECTED_TEXT;
                                string myText = _MyWordFuncs.GetWordSelectionPlainText(
                                                sel_type,
                                                131072,
                                                out string errMsg,
                                                1);
                                // The first failing function stops the loop. Results gathered for
                                // earlier functions stay in the list, and this failing entry is
                                // the last one.
                                if (!string.IsNullOrEmpty(errMsg))
                                {
                                    result.Code = RespErrorCode.result_error_validation;
                                    result.Message = errMsg;
                                    PreInitResult.Add(result);
                                    ret = false;
                                    return ret;
                                }
                                else
                                {
                                    result.Code = RespErrorCode.result_ok;
                                    result.Message = "";
                                    result.Data = myText;
                                }
                                break;
                            }
                        //otherwise return default error code
                        default:
                            break;
                    }
                    // Functions without pre-init work still get a result_ok entry, so
                    // PreInitResult has one entry per function when the method succeeds.
                    PreInitResult.Add(result);
                }

                ret = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "failed at post chat output exec funcs pre init");
            }

            return ret;
        }

        /// <summary>
        /// Posts the chat output delegate functions to host callback. To implement delegate function
        /// processing code.
        /// </summary>
        /// <param name="funcList">Function list</param>
        /// <param name="callResult">Function call result</param>
        /// <returns>true: further process false: done</returns>
        public bool PostChatOutputExecFuncsCallback(List<FunctionDefine> funcList,
                                                    out FuncCallResultModel callResult)
        {
            bool ret = false;
            // The default result reports a processing error. It is replaced only when
            // ParseAndFunctionCalling runs, so an empty list or an exception thrown before that
            // call returns this error.
            callResult = new FuncCallResultModel()
            {
                Code = RespErrorCode.result_error_function_processing,
                Message = "invoke function exception",
            };

            try
            {
                if (funcList == null || funcList.Count < 1)
                {
                    return ret;
                }
                ret = _MyWordFuncs.ParseAndFunctionCalling(funcList, out callResult);
                return ret;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "ThisAddin_PostChatOutputCallback: failed at post chat output callback");
            }

            return ret;
        }

        /// <summary>
        /// Active funcid chat panel triggered by host app
        /// </summary>
        /// <param name="roleChatSendToAiPanelArgs">Chat panel arguments</param>
        public void ActiveFuncIdChatSendtoAIPanel(FuncIdChatSendToAIPanelArgs roleChatSendToAiPanelArgs)
        {
            Globals.ThisAddIn.ActiveDocumentFuncIdChatSendtoAIPanel(roleChatSendToAiPanelArgs);
        }
    }
}
