/*
 * Carries out document operations for the add-in on the active Word document.
 * BatchModifyPictureSize resizes, aligns and rotates every inline picture. ParseAndFunctionCalling
 * first checks a whole list of function definitions and then runs each one through a switch that
 * picks a handler by FUNCTION_ID. A VBA macro definition falls through to InvokeVbaMacroCode. Each
 * handler's result model is passed back, and missing messages are filled in from resources. Macro
 * callbacks are relayed to the MacroFunctionExecuted event, the layout-template dialogs are
 * forwarded to _LayoutTemplatesManger, and the file also holds static lookup tables and JSON
 * models for translation arguments.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Microsoft.Office.Interop.Word;
using CyroTra;
using PellaRia.Properties;
using Newtonsoft.Json;

namespace PellaRia
{
    public partial class WordFunctions
    {
        /// <summary>
        /// Public, mutable list of style names. It covers heading levels, body text, an inline
        /// picture style, and parts of an official-document layout such as the issuing authority,
        /// document number, signer and issue date.
        /// </summary>
        public static string[] gStyleNames = new string[]
        {
            "主标题",
            "正文",
            "一级标题",
            "二级标题",
            "三级标题",
            "默认标题样式",
            "公司名/单位名",
            "日期",
            "内嵌图片",
            "发文机关红头",
            "发文字号",
            "签发人",
            "公文标题",
            "主送机关",
            "Content",
            "发文机关署名",
            "发文日期",
            "联系人",
            "印发机关",
            "印发日期",
            "印发份数"
        };

        /// <summary>
        /// Width and height are in points, as Word's InlineShape uses them, and rotation is in
        /// degrees added to the current angle. Only shapes of picture type are touched. Returns
        /// true whenever no exception occurs, including when there is no active document or it has
        /// no pictures. Any exception stops the loop partway, leaving some pictures changed and
        /// others not.
        /// </summary>
        public bool BatchModifyPictureSize(int width, int height, WdParagraphAlignment alignment, int rotation)
        {
            bool flag = false;
            Document activeDocument = null;
            try
            {
                activeDocument = Globals.ThisAddIn.Application.ActiveDocument;
                if (activeDocument != null)
                {
                    // Each picture becomes a floating shape in order to rotate it, so the
                    // InlineShapes collection shrinks while this loop walks it. Walking it from
                    // the end keeps the indices of the pictures still to visit valid.
                    for (int i = activeDocument.InlineShapes.Count; i >= 1; i--)
                    {
                        InlineShape inlineShape = activeDocument.InlineShapes[i];
                        if (inlineShape.Type == WdInlineShapeType.wdInlineShapePicture)
                        {
                            // Word's COM interface uses -1 for true, so the picture's paragraph is
                            // kept on one page.
                            inlineShape.Range.ParagraphFormat.KeepTogether = -1;
                            Range range = inlineShape.Range;
                            inlineShape.Width = width;
                            inlineShape.Height = height;
                            // Alignment and size are set while the picture is still inline,
                            // because the next call turns it into a floating shape. Even a
                            // rotation of 0 still performs that conversion.
                            inlineShape.Range.ParagraphFormat.Alignment = alignment;
                            inlineShape.ConvertToShape().IncrementRotation(rotation);
                        }
                    }
                }
                flag = true;
            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex, "batch modify picture size failed.");
            }
            finally
            {
                OfficeCommon.ReleaseCOMObject(activeDocument);
            }
            return flag;
        }

        /// <summary>
        /// Either every definition passes the checks before any handler runs, or none runs at all.
        /// callResult starts as RespLocalException, so that code is what the caller sees if an
        /// exception is thrown before a handler replaces it.
        /// </summary>
        public bool ParseAndFunctionCalling(List<FunctionDefine> funcList, out FuncCallResultModel callResult)
        {
            bool result = false;
            callResult = new FuncCallResultModel
            {
                Code = RespErrorCode.RespLocalException
            };
            bool flag = false;
            try
            {
                // A null or empty list is rejected with RespFunctionListInvalid and nothing runs.
                if (funcList == null || funcList.Count == 0)
                {
                    callResult.Code = RespErrorCode.RespFunctionListInvalid;
                    callResult.Message = "function list is empty.";
                    result = false;
                }
                else
                {
                    foreach (FunctionDefine func in funcList)
                    {
                        if (func == null)
                        {
                            callResult.Code = RespErrorCode.RespFunctionIdInvalid;
                            callResult.Message = Resources.EmptyFunctionInfo;
                            result = false;
                            return result;
                        }
                        // The first invalid entry ends the call. An invalid id gets a message
                        // naming the raw id. Any other failure code gets the generic failure text
                        // with the function's title, or with the enum name if no title is found.
                        // The offending definition is logged as JSON.
                        RespErrorCode respErrorCode = this.MyFunctionCalling.IsValidFunction(func);
                        if (respErrorCode != RespErrorCode.RespSuccess)
                        {
                            callResult.Code = respErrorCode;
                            if (respErrorCode == RespErrorCode.RespFunctionIdInvalid)
                            {
                                callResult.Message = string.Format(Resources.InvalidFunctionId, func.FuncId);
                            }
                            else
                            {
                                string funcTitle = FunctionsHelper.GetFuncTitleFromFuncId(func.FuncId);
                                if (string.IsNullOrEmpty(funcTitle))
                                {
                                    funcTitle = func.FuncId.ToString();
                                }
                                string message = string.Format(Resources.CallFuncFailedDefault, funcTitle);
                                callResult.Message = message;
                            }
                            this._AppLogger.Error(string.Format("invalid function: {0}, respCode: {1}", func.ToJson(), respErrorCode));
                            result = false;
                            return result;
                        }
                    }
                    // Definitions run in list order. Each handler replaces callResult through its
                    // out parameter, and flag is reassigned each time, so the method's result is
                    // the flag of the last function in the list.
                    foreach (FunctionDefine functionDefine in funcList)
                    {
                        FUNCTION_ID funcId = functionDefine.FuncId;
                        Dictionary<string, FuncArgFields> args = functionDefine.Args;
                        switch (funcId)
                        {
                            case FUNCTION_ID.IDS_TIP_FUNC_INSERT_SYMBOL:
                                flag = this.InvokeInsertSymbol(args, out callResult);
                                break;
                            case FUNCTION_ID.IDS_TIP_FUNC_CHECKGRAMMERANDSPELLING:
                                flag = this.InvokeCheckGrammarAndSpelling(args, out callResult);
                                break;
                            case FUNCTION_ID.IDS_TIP_FUNC_INSERTCOLUMNBREAK:
                                flag = this.InvokeInsertColumnBreakBeforeTable(args, out callResult);
                                break;
                            case FUNCTION_ID.IDS_TIP_FUNC_REMOVERAUTOFORMAT:
                                flag = this.InvokeRemoveAutoFormatHyperlinks(args, out callResult);
                                break;
                            case FUNCTION_ID.IDS_TIP_FUNC_REMOVEEXTRALINEBREAK:
                                flag = this.InvokeRemoveExtraLineBreaks(args, out callResult);
                                break;
                            case FUNCTION_ID.IDS_TIP_FUNC_REMOVESELECTIONFORMAT:
                                flag = this.InvokeRemoveSelectionFormat(args, out callResult);
                                break;
                            case FUNCTION_ID.IDS_TIP_FUNC_REMOVEHEADERFOOTERLINE:
                                flag = this.InvokeRemoveHeaderFooterLine(args, out callResult);
                                break;
                            case FUNCTION_ID.IDS_TIP_FUNC_REPEATHEADERROW:
                                flag = this.InvokeRepeatTableHeader(args, out callResult);
                                break;
                            case FUNCTION_ID.IDS_TIP_FUNC_SETBACKGROUNDCOLOR:
                                flag = this.InvokeSetBackgroundColor(args, out callResult);
                                break;
                            case FUNCTION_ID.IDS_TIP_FUNC_SETBACKGROUNDPICTURE:
                                flag = this.InvokeSetBackgroundPicture(args, out callResult);
                                break;
                            case FUNCTION_ID.IDS_TIP_FUNC_SELECTALLTABLES:
                                flag = this.InvokeSelectAllTables(args, out callResult);
                                break;
                            case FUNCTION_ID.IDS_TIP_FUNC_TABLES_AUTODOCUMENTWINDOW:
                                flag = this.InvokeTablesAutoDocument(args, out callResult);
                                break;
                            case FUNCTION_ID.IDS_TIP_FUNC_REMOVELASTBLANKPAGE:
                                flag = this.InvokeRemoveLastBlankPage(args, out callResult);
                                break;
                            case FUNCTION_ID.IDS_TIP_FUNC_CELLINSETRTPICTURE:
                                flag = this.InvokeCellInsertPicture(args, out callResult);
                                break;
                            case FUNCTION_ID.IDS_TIP_FUNC_CONVERTPUNCTUATIONCNEN:
                                flag = this.InvokeConvertPunctuationCNEN(args, out callResult, true);
                                break;
                            case FUNCTION_ID.IDS_TIP_FUNC_CONVERTPUNCTUATIONENCN:
                                flag = this.InvokeConvertPunctuationCNEN(args, out callResult, false);
                                break;
                            case FUNCTION_ID.IDS_TIP_FUNC_REPLACEINVISIBLECHARACTERS:
                                flag = this.InvokeReplaceInvisibleCharacters(args, out callResult);
                                break;
                            case FUNCTION_ID.IDS_TIP_FUNC_DOCUMENT_UNDO:
                                flag = this.InvokeDocumentUndo(args, out callResult);
                                break;
                            case FUNCTION_ID.IDS_TIP_FUNC_INSERTTABLE:
                                flag = this.InvokeInsertTable(args, out callResult);
                                break;
                            case FUNCTION_ID.IDS_TIP_FUNC_WORD_BATCHFINDANDREPLACE:
                                flag = this.InvokeWordBatchFindAndReplace(args, out callResult);
                                break;
                            case FUNCTION_ID.IDS_TIP_FUNC_PROOFREADING:
                            case FUNCTION_ID.IDS_TIP_FUNC_PROOFREADING_STANDARD:
                                flag = this.InvokeProofreading(args, out callResult);
                                break;
                            case FUNCTION_ID.IDS_TIP_FUNC_ARTICLEOPTIMIZATION:
                                flag = this.InvokeArticleOptimizationV2(args, out callResult);
                                break;
                            case FUNCTION_ID.IDS_TIP_FUNC_ARTICLECONTINUITION:
                                flag = this.InvokeArticleContinuation(args, out callResult);
                                break;
                            case FUNCTION_ID.IDS_TIP_FUNC_ARTICLELAYOUT:
                                flag = this.InvokeArticleLayout(args, out callResult);
                                break;
                            case FUNCTION_ID.IDS_TIP_FUNC_ARTICLELAYOUT_V2:
                                flag = this.InvokeArticleLayoutV2(args, out callResult);
                                break;
                            case FUNCTION_ID.IDS_TIP_FUNC_TRANSLATE:
                                flag = this.InvokeTranslate(args, out callResult);
                                break;
                            default:
                                {
                                    // A definition that is not a VBA macro, or whose FuncTag is
                                    // not a RespMacroCodesModel, runs nothing. flag and callResult
                                    // then keep what the previous function left; for the first
                                    // item that means false and the initial model.
                                    if (functionDefine.FuncType == FunctionType.VBAMacroCode)
                                    {
                                        RespMacroCodesModel respMacroCodesModel = functionDefine.FuncTag as RespMacroCodesModel;
                                        if (respMacroCodesModel != null)
                                        {
                                            flag = this.InvokeVbaMacroCode(respMacroCodesModel, out callResult);
                                        }
                                    }
                                    break;
                                }
                        }
                        // A default message is only added when the handler returned neither an
                        // interaction window nor a message of its own.
                        if (((callResult != null) ? callResult.InteractionWindow : null) == null)
                        {
                            if (string.IsNullOrEmpty((callResult != null) ? callResult.Message : null))
                            {
                                if (!flag)
                                {
                                    string funcTitle = FunctionsHelper.GetFuncTitleFromFuncId(functionDefine.FuncId);
                                    if (string.IsNullOrEmpty(funcTitle))
                                    {
                                        funcTitle = functionDefine.FuncId.ToString();
                                    }
                                    callResult.Message = string.Format(Resources.CallFuncFailedDefault, funcTitle);
                                    this._AppLogger.Error(callResult.Message);
                                }
                                else
                                {
                                    // The success tip is looked up by the numeric id: a FuncId
                                    // with value 12 reads key CallFuncSuccessTip_12. The text is
                                    // used only when it is non-empty and is not simply the key
                                    // echoed back. Otherwise the message stays empty.
                                    string tipKey = string.Format("CallFuncSuccessTip_{0}", (int)functionDefine.FuncId);
                                    string tip = Resources.ResourceManager.GetString(tipKey);
                                    if (!string.IsNullOrEmpty(tip) && tip != tipKey)
                                    {
                                        callResult.Message = tip;
                                    }
                                }
                            }
                        }
                    }
                    result = flag;
                }
            }
            catch (Exception ex)
            {
                // Only the stack trace is logged. result stays false, and callResult keeps
                // whatever it held when the exception was thrown.
                this._AppLogger.Error(ex.StackTrace);
            }
            return result;
        }

        /// <summary>
        /// Passes macro output to MacroFunctionExecuted subscribers. The int is cast to
        /// EnumMacroCallbackDataType without a range check, because C# enum casts accept any value.
        /// Exceptions, including those thrown by subscribers, are logged rather than passed up.
        /// </summary>
        public void HYOfficeAI_ExecuteMacroCallback(int dataType, object data)
        {
            try
            {
                if (this.MacroFunctionExecuted != null)
                {
                    MacrosExecutedEventArgs macrosExecutedEventArgs = new MacrosExecutedEventArgs();
                    macrosExecutedEventArgs.DataType = (EnumMacroCallbackDataType)dataType;
                    macrosExecutedEventArgs.Data = data;
                    this.MacroFunctionExecuted(this, macrosExecutedEventArgs);
                }
            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex.StackTrace);
            }
        }

        public void ShowLayoutTemplatesManagerDialog()
        {
            // Opens the template manager with a title from resources and the add-in's service
            // provider.
            this._LayoutTemplatesManger.ShowLayoutTemplatesManagerDialog(Resources.LayoutTemplatesManagerTitle, Globals.ThisAddIn.AppServiceProvider);
        }

        public string ShowSelectLayoutTemplateDialogAndGetSelectedTemplate()
        {
            // Returns whatever string the selection dialog in _LayoutTemplatesManger hands back
            // for the chosen template.
            return this._LayoutTemplatesManger.ShowSelectLayoutTemplatesDialog(Resources.ArticleLayoutSelectDlgTitle, Globals.ThisAddIn.AppServiceProvider);
        }

        /// <summary>
        /// Matches invisible Unicode format characters. These are zero-width space, non-joiner and
        /// joiner, the left-to-right and right-to-left marks (U+200B–U+200F), the bidirectional
        /// embedding and override controls (U+202A–U+202E), the word joiner and invisible operators
        /// (U+2060–U+2063), and the byte order mark U+FEFF. The regex is built once as a static,
        /// compiled instance.
        /// </summary>
        private static readonly Regex ZeroWidthRegex = new Regex("[\\u200B-\\u200F\\u202A-\\u202E\\u2060-\\u2063\\uFEFF]", RegexOptions.Compiled);

        /// <summary>
        /// Plain holder with two public integer fields and no behavior.
        /// </summary>
        public class ContinuationPreviewContext
        {
            public int StartPosition;

            public int EndPosition;
        }

        /// <summary>
        /// Full-width punctuation that pairs by position with englishPunctuations; both arrays have
        /// 16 entries. For example, index 1 holds 。 and ., and index 14 holds …… and .... Only the
        /// opening curly quotes are listed. The two-character ellipsis and dash map to entries of
        /// different length, so swapping them changes the text length.
        /// </summary>
        private static string[] chinesePunctuations = new string[]
        {
            "，",
            "。",
            "！",
            "？",
            "；",
            "：",
            "“",
            "‘",
            "（",
            "）",
            "【",
            "】",
            "《",
            "》",
            "……",
            "——"
        };
        /// <summary>
        /// Must stay in the same order and count as chinesePunctuations, or the pairs shift. Index
        /// 15 maps —— to a single hyphen.
        /// </summary>
        private static string[] englishPunctuations = new string[]
        {
            ",",
            ".",
            "!",
            "?",
            ";",
            ":",
            "\"",
            "'",
            "(",
            ")",
            "[",
            "]",
            "<",
            ">",
            "...",
            "-"
        };

        /// <summary>
        /// Newtonsoft JSON model whose JsonProperty attributes map the keys ArgDesc, ArgName,
        /// ArgValue and ArgType onto these snake_case properties for both reading and writing.
        /// </summary>
        public class TranslateSegments
        {
            [JsonProperty("ArgDesc")]
            public string arg_desc { get; set; }

            [JsonProperty("ArgName")]
            public string arg_name { get; set; }

            /// <summary>
            /// A dictionary keyed by int. Newtonsoft writes its keys as JSON object property names
            /// such as "0" and "1", and parses them back to int when reading.
            /// </summary>
            [JsonProperty("ArgValue")]
            public WordFunctions.TranslateArgValue arg_value { get; set; }

            [JsonProperty("ArgType")]
            public string arg_type { get; set; }
        }

        /// <summary>
        /// Adds no members to Dictionary&lt;int, string&gt;. It gives the argument value its own
        /// named type for the JSON model.
        /// </summary>
        public class TranslateArgValue : Dictionary<int, string>
        {

        }
    }
}
