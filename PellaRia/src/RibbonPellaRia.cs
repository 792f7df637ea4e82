/*
 * Supplies Word's ribbon with its XML markup and answers the callbacks that markup names: labels,
 * images, visibility and button clicks. Office first calls GetCustomUI for the markup, then
 * invokes the public methods here by name as controls load or are pressed. Many click handlers
 * fill a FuncIdChatSendToAIPanelArgs and pass it to the add-in's
 * ActiveDocumentFuncIdChatSendtoAIPanel. The chat input is often a slash command such as
 * "/weekly_report:" followed by an optional prompt. Document-based handlers first fetch a system
 * tip and the document text through GetFuncIdChatBaseInfo, and stop quietly when that text is
 * empty. The add-in, app context and logger are set by InitRibbon and shared by every handler, so
 * InitRibbon must run before any click arrives.
 */
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CyroTra;
using CyroTra.Controls;
using CyroTra.DocLayouts;
using CyroTra.Services;
using Serilog;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Forms;

namespace PellaRia
{
    /// <summary>
    /// Office reaches ribbon callbacks through COM late binding, so the class must be COM-visible
    /// or GetCustomUI and the named callbacks cannot be called.
    /// </summary>
    [ComVisible(true)]

    /// <summary>
    /// The class run as stated by the Ribbon View.
    /// Controls in RibbonPellaRia.xml call the functions here.
    /// </summary>
    public class RibbonPellaRia : IRibbonExtensibility
    {
        #region Private Properties
        /// <summary>
        /// Application context taken from the add-in's service provider in InitRibbon. The
        /// user-prompt and layout handlers read their INI settings through its IniOp.
        /// </summary>
        private CyroTra.AppBaseCtx _AppCtx { get; set; }
        /// <summary>
        /// Ribbon UI handle that Office passes to Ribbon_Load.
        /// </summary>
        private IRibbonUI ribbon;
        /// <summary>
        /// The running add-in, set in InitRibbon. Nearly every click handler dereferences it, so it
        /// must be assigned before the first click.
        /// </summary>
        private ThisAddIn MyThisAddin;
        /// <summary>
        /// Logger copied from the app context in InitRibbon. It stays null if InitRibbon fails
        /// before that assignment.
        /// </summary>
        private ILogger _AppLogger = null;
        #endregion

        #region IRibbonExtensibility Members

        public RibbonPellaRia()
        {
        }

        /// <summary>
        /// Office passes the ribbon ID of the host window here. The ID is ignored, and the same
        /// embedded XML is returned for every window.
        /// </summary>
        public string GetCustomUI(string ribbonID)
        {
            // The name must match the manifest resource name of the embedded XML. GetResourceText
            // compares it case-insensitively and returns null if nothing matches.
            return GetResourceText("PellaRia.RibbonPellaRia.xml");
        }

        #endregion

        #region Callback Methods
        /// <summary>
        /// Wires this instance to the running add-in. The logger is read before the context, so a
        /// failure on the later line still leaves a usable logger behind.
        /// </summary>
        public void InitRibbon()
        {
            try
            {
                MyThisAddin = Globals.ThisAddIn;
                _AppLogger = MyThisAddin.AppServiceProvider.AppCtx.AppLogger;
                _AppCtx = MyThisAddin.AppServiceProvider.AppCtx;
            }
            catch (Exception e)
            {
                // The null-conditional call covers a failure before _AppLogger was assigned, for
                // example when Globals.ThisAddIn or its service provider is not ready yet. In that
                // case the error is dropped silently.
                _AppLogger?.Error(e, "InitRibbon error");
            }
            // This runs whether or not initialisation succeeded. It logs nothing when the logger
            // could not be obtained.
            _AppLogger?.Debug("Ribbon1 is loaded");
        }

        /// <summary>
        /// Shared body of the proofreading buttons. It accepts only the two proofreading function
        /// IDs, takes the article-scope text of the active document, and sends it to the chat page
        /// with auto-send on. requiredContent is appended after the slash command; the strict-mode
        /// button passes a resource prompt, and the other buttons pass null.
        /// </summary>
        private void AIProofreadingDocument(CyroTra.FUNCTION_ID functionId, string requiredContent)
        {
            try
            {
                // Any other ID shows a message box and returns before any document text is read.
                if (functionId != CyroTra.FUNCTION_ID.AI_PROOFREADING && functionId != CyroTra.FUNCTION_ID.AI_PROOFREADING1)
                {
                    System.Windows.Forms.MessageBox.Show(string.Format("functionId:{0} is not supported.", functionId), "AI Proofreading failed.", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }

                string sysTip = Properties.Resources.AIProofreadingSysTip;

                // The returned tuple holds the system tip text in Item1 and the selected article
                // text in Item2.
                var result = MyThisAddin.GetFuncIdChatBaseInfo(functionId, sysTip, CyroTra.EnumSelectionType.selectionTypeArticle);
                string sysTipText = result.Item1;
                string contentText = result.Item2;
                // Empty text ends the command with no message, so nothing is sent for an empty
                // selection or document.
                if (string.IsNullOrEmpty(contentText))
                {
                    return;
                }

                // AI_PROOFREADING maps to "/ai_proofreading:" and AI_PROOFREADING1 maps to
                // "/ai_proofreading1:". For example, the strict-mode button produces
                // "/ai_proofreading:" followed directly by the strict prompt text.
                string content = (functionId == CyroTra.FUNCTION_ID.AI_PROOFREADING) ? "/ai_proofreading:" : "/ai_proofreading1:";
                if (!string.IsNullOrEmpty(requiredContent))
                {
                    content += requiredContent;
                }

                MyThisAddin.ActiveDocumentFuncIdChatSendtoAIPanel(new FuncIdChatSendToAIPanelArgs()
                {
                    NavPageIdx = EnumNavPageIdx.ChatPage,
                    ChatFuncId = functionId,
                    SystemTipText = sysTipText,
                    HasContent = true,
                    Content = contentText,
                    ChatInputText = content,
                    InvokeAIPanelFunctions = null,
                    AutoSendChat = true
                });
            }
            catch (Exception e)
            {
                // Only the stack trace is logged, not the exception message.
                _AppLogger.Error(e.StackTrace);
            }
        }

        /// <summary>
        /// Office calls this when the ribbon loads. The handle is kept in a field.
        /// </summary>
        public void Ribbon_Load(IRibbonUI ribbonUI)
        {
            this.ribbon = ribbonUI;
        }

        /// <summary>
        /// Image callback that looks the name up in the CommonResources resource table. The cast
        /// returns null when no object has that name, and throws if the object is not an Image.
        /// </summary>
        public Image GetImage(string ImageName)
        {
            return (Image)Properties.CommonResources.ResourceManager.GetObject(ImageName);
        }

        /// <summary>
        /// Label callback keyed on the control's Id. A missing resource yields null and falls back
        /// to the Id itself, and so does any exception from the lookup. Either way the control
        /// always gets a non-null label.
        /// </summary>
        public string GetLabelById(IRibbonControl control)
        {
            string displayLabel = String.Empty;
            try
            {
                displayLabel = Properties.Resources.ResourceManager.GetString(control.Id);
                if (displayLabel == null)
                    displayLabel = control.Id;
            }
            catch
            {
                return control.Id;
            }
            return displayLabel;
        }

        /// <summary>
        /// Label callback keyed on the control's Tag. A control with no Tag makes GetString receive
        /// null, which throws ArgumentNullException. The catch then returns the control Id. A Tag
        /// with no matching resource also falls back to the Id.
        /// </summary>
        public string GetLabelByTag(IRibbonControl control)
        {
            string displayLabel = String.Empty;
            try
            {
                displayLabel = Properties.Resources.ResourceManager.GetString(control?.Tag);
                if (displayLabel == null)
                    displayLabel = control.Id;
            }
            catch
            {
                return control.Id;
            }
            return displayLabel;
        }

        /// <summary>
        /// Visibility callback. Only the control with Id "button1" is hidden; every other control
        /// that uses this callback is shown.
        /// </summary>
        public bool GetControlVisibleById(IRibbonControl control)
        {
            bool res = true;
            if (control.Id == "button1")
            {
                res = false;
            }
            return res;
        }

        /// <summary>
        /// Shows the add-in's custom task pane. The lock on this instance serialises overlapping
        /// calls on the same ribbon object. IsOnlyActiveOnce is set before
        /// InitAndShowHideItemCustomPane so that the call sees the flag already true.
        /// </summary>
        public void PanelShowBtn_Click(IRibbonControl control)
        {
            lock (this)
            {
                MyThisAddin.IsOnlyActiveOnce = true;

                MyThisAddin.InitAndShowHideItemCustomPane(true);
            }
        }

        /// <summary>
        /// Opens the global settings page of the settings dialog. It sends no content and no chat
        /// text to the AI panel. Instead it asks the panel to navigate to the authentication page
        /// and run OPEN_SETTING_DIALOG with a page_index argument. This handler has no try/catch,
        /// so exceptions go back to the ribbon.
        /// </summary>
        public void MnuSettingBtn_Click(IRibbonControl control)
        {
            MyThisAddin.ActiveDocumentFuncIdChatSendtoAIPanel(new FuncIdChatSendToAIPanelArgs()
            {
                NavPageIdx = EnumNavPageIdx.AuthenPage,
                ChatFuncId = FUNCTION_ID.UNDEFINED,
                SystemTipText = "",
                HasContent = false,
                Content = "",
                ChatInputText = "",
                InvokeAIPanelFunctions = new List<AiPanelFunctionDefine>() {
                    new AiPanelFunctionDefine(){ FuncId = AIPanel_FUNCTION_ID.OPEN_SETTING_DIALOG, Args = new Dictionary<string, CyroTra.FuncArgFields>() {
                            {"page_index", new FuncArgFields(){ ArgValue = EnumSettingPageIdx.GlobalSetting } }
                        }
                    }
                },
            });
        }
        public void MnuCheckUpdateBtn_Click(IRibbonControl control)
        {
        }

        public void ContactUsBtn_Click(IRibbonControl control)
        {
        }

        /// <summary>
        /// Sends one of four canned prompts as an AI_ASK chat, with no document content attached.
        /// </summary>
        public void WhatCanIDoBtn_Click(IRibbonControl control)
        {
            try
            {
                string sysTipText = "";
                // Random.Next(1, 5) excludes the upper bound, so idx is 1 to 4. The keys looked up
                // are therefore FuncWhatCanIDoTip1 to FuncWhatCanIDoTip4. If a key is missing,
                // userInput becomes null and is sent as is.
                int idx = new Random().Next(1, 5);
                string userInput = Properties.Resources.ResourceManager.GetString(string.Format("FuncWhatCanIDoTip{0}", idx));
                MyThisAddin.ActiveDocumentFuncIdChatSendtoAIPanel(new FuncIdChatSendToAIPanelArgs()
                {
                    NavPageIdx = EnumNavPageIdx.ChatPage,
                    ChatFuncId = FUNCTION_ID.AI_ASK,
                    SystemTipText = sysTipText,
                    HasContent = false,
                    Content = null,
                    ChatInputText = userInput,
                    AutoSendChat = true
                });
            }
            catch (Exception e)
            {
                _AppLogger.Error(e.StackTrace);
            }
        }

        /// <summary>
        /// Builds a weekly report from the whole document rather than the article selection, the
        /// only summary-style button to use selectionTypeAll. It adds a user-customised prompt from
        /// the INI file after the slash command.
        /// </summary>
        public void WeeklyReportBtn_Click(IRibbonControl control)
        {
            try
            {
                string sysTip = Properties.Resources.WeeklyReportSysTip;
                var result = MyThisAddin.GetFuncIdChatBaseInfo(FUNCTION_ID.WEEKLY_REPORT, sysTip, CyroTra.EnumSelectionType.selectionTypeAll);
                string sysTipText = result.Item1;
                string contentText = result.Item2;
                if (string.IsNullOrEmpty(contentText)) return;

                string errStr;
                // The prompt is stored encoded under section UserCustom, key WeeklyReportPrompt.
                // Only the returned string is checked; errStr is never examined.
                string reportPromptText = _AppCtx.IniOp.ReadEncodedString("UserCustom", "WeeklyReportPrompt", out errStr);
                // A null or empty prompt becomes "". The command then reduces to "/weekly_report:"
                // with nothing after the colon.
                if (string.IsNullOrEmpty(reportPromptText))
                {
                    reportPromptText = "";
                }
                string content = "/weekly_report:" + reportPromptText;

                MyThisAddin.ActiveDocumentFuncIdChatSendtoAIPanel(new FuncIdChatSendToAIPanelArgs()
                {
                    NavPageIdx = EnumNavPageIdx.ChatPage,
                    ChatFuncId = FUNCTION_ID.WEEKLY_REPORT,
                    SystemTipText = sysTipText,
                    HasContent = true,
                    Content = contentText,
                    ChatInputText = content,
                    InvokeAIPanelFunctions = null,
                    AutoSendChat = true
                });
            }
            catch (Exception e)
            {
                _AppLogger.Error(e, "weeklyreport error");
            }
        }
        /// <summary>
        /// Same flow as the weekly report, but it reads the article selection and the
        /// MeetingSummaryPrompt key. The command sent is "/meeting_summary:" plus that prompt.
        /// </summary>
        public void MeetingSummaryBtn_Click(IRibbonControl control)
        {
            try
            {
                string sysTip = Properties.Resources.MeetingSummarySysTip;
                var result = MyThisAddin.GetFuncIdChatBaseInfo(FUNCTION_ID.MEETING_SUMMARY, sysTip, CyroTra.EnumSelectionType.selectionTypeArticle);
                string sysTipText = result.Item1;
                string contentText = result.Item2;
                if (string.IsNullOrEmpty(contentText)) return;

                string errStr;
                // A missing or unreadable prompt ends up as "" through the check below. The
                // command is then just "/meeting_summary:".
                string meetingPromptText = _AppCtx.IniOp.ReadEncodedString("UserCustom", "MeetingSummaryPrompt", out errStr);
                if (string.IsNullOrEmpty(meetingPromptText))
                {
                    meetingPromptText = "";
                }
                string content = "/meeting_summary:" + meetingPromptText;

                MyThisAddin.ActiveDocumentFuncIdChatSendtoAIPanel(new FuncIdChatSendToAIPanelArgs()
                {
                    NavPageIdx = EnumNavPageIdx.ChatPage,
                    ChatFuncId = FUNCTION_ID.MEETING_SUMMARY,
                    SystemTipText = sysTipText,
                    HasContent = true,
                    Content = contentText,
                    ChatInputText = content,
                    InvokeAIPanelFunctions = null,
                    AutoSendChat = true
                });
            }
            catch (Exception e)
            {
                _AppLogger.Error(e.StackTrace);
            }
        }

        /// <summary>
        /// Summarises the article selection. The chat input is "/content_summary:" followed by the
        /// user's ContentSummaryPrompt from the INI file, or nothing if that key is empty.
        /// </summary>
        public void ContentSummaryBtn_Click(IRibbonControl control)
        {
            try
            {
                string sysTip = Properties.Resources.ContentSummarySysTip;
                var result = MyThisAddin.GetFuncIdChatBaseInfo(FUNCTION_ID.CONTENT_SUMMARY, sysTip, CyroTra.EnumSelectionType.selectionTypeArticle);
                string sysTipText = result.Item1;
                string contentText = result.Item2;
                if (string.IsNullOrEmpty(contentText)) return;

                string errStr;
                string contentSummaryPrompt = _AppCtx.IniOp.ReadEncodedString("UserCustom", "ContentSummaryPrompt", out errStr); ;
                if (string.IsNullOrEmpty(contentSummaryPrompt))
                {
                    contentSummaryPrompt = "";
                }
                string content = "/content_summary:" + contentSummaryPrompt;

                MyThisAddin.ActiveDocumentFuncIdChatSendtoAIPanel(new FuncIdChatSendToAIPanelArgs()
                {
                    NavPageIdx = EnumNavPageIdx.ChatPage,
                    ChatFuncId = FUNCTION_ID.CONTENT_SUMMARY,
                    SystemTipText = sysTipText,
                    HasContent = true,
                    Content = contentText,
                    ChatInputText = content,
                    InvokeAIPanelFunctions = null,
                    AutoSendChat = true
                });
            }
            catch (Exception e)
            {
                _AppLogger.Error(e.StackTrace);
            }
        }

        /// <summary>
        /// Starts a content generation chat without reading the document. The resource string is
        /// sent as the system tip, despite the variable's name, and the chat input is only the bare
        /// command. AutoSendChat is not set, so it keeps the default that
        /// FuncIdChatSendToAIPanelArgs gives it.
        /// </summary>
        public void ContentGenerationBtn_Click(IRibbonControl control)
        {
            try
            {
                string userInput = Properties.Resources.ContentGenerationSysTip;
                MyThisAddin.ActiveDocumentFuncIdChatSendtoAIPanel(new FuncIdChatSendToAIPanelArgs()
                {
                    NavPageIdx = EnumNavPageIdx.ChatPage,
                    ChatFuncId = FUNCTION_ID.CONTENT_GENERATION,
                    SystemTipText = userInput,
                    HasContent = false,
                    Content = null,
                    ChatInputText = "/content_generation:",
                    InvokeAIPanelFunctions = null,
                });
            }
            catch (Exception e)
            {
                _AppLogger.Error(e.StackTrace);
            }
        }

        /// <summary>
        /// Continues the article selection. The command is "/article_continuation:" plus the
        /// ArticleContinuationPrompt from the INI file. The rest follows the same pattern as the
        /// summary buttons: empty text returns early, and a non-empty text is auto-sent.
        /// </summary>
        public void ArticleContinuationBtn_Click(IRibbonControl control)
        {
            try
            {
                string sysTip = Properties.Resources.ArticleContinuationSysTip;
                var result = MyThisAddin.GetFuncIdChatBaseInfo(FUNCTION_ID.ARTICLE_CONTINUATION, sysTip, CyroTra.EnumSelectionType.selectionTypeArticle);
                string sysTipText = result.Item1;
                string contentText = result.Item2;
                if (string.IsNullOrEmpty(contentText)) return;

                string errStr;
                string ArticleContinuationPrompt = _AppCtx.IniOp.ReadEncodedString("UserCustom", "ArticleContinuationPrompt", out errStr); ;
                if (string.IsNullOrEmpty(ArticleContinuationPrompt))
                {
                    ArticleContinuationPrompt = "";
                }
                string content = "/article_continuation:" + ArticleContinuationPrompt;

                MyThisAddin.ActiveDocumentFuncIdChatSendtoAIPanel(new FuncIdChatSendToAIPanelArgs()
                {
                    NavPageIdx = EnumNavPageIdx.ChatPage,
                    ChatFuncId = FUNCTION_ID.ARTICLE_CONTINUATION,
                    SystemTipText = sysTipText,
                    HasContent = true,
                    Content = contentText,
                    ChatInputText = content,
                    InvokeAIPanelFunctions = null,
                    AutoSendChat = true
                });
            }
            catch (Exception e)
            {
                _AppLogger.Error(e.StackTrace);
            }
        }

        /// <summary>
        /// Hands a fixed string straight to the add-in's InvokeArticleOptimization. No panel
        /// arguments are built here.
        /// </summary>
        public void ArticleOptimizationBtn_Click(IRibbonControl control)
        {
            MyThisAddin.InvokeArticleOptimization("已弃用");
        }
        /// <summary>
        /// Same request shape as the global settings button. It stays on the chat page instead of
        /// the authentication page, and opens the settings dialog at the optimization page.
        /// </summary>
        public void ArticleOptimizationSettingMenuBtn_Click(IRibbonControl control)
        {
            MyThisAddin.ActiveDocumentFuncIdChatSendtoAIPanel(new FuncIdChatSendToAIPanelArgs()
            {
                NavPageIdx = EnumNavPageIdx.ChatPage,
                ChatFuncId = FUNCTION_ID.UNDEFINED,
                SystemTipText = "",
                HasContent = false,
                Content = "",
                ChatInputText = "",
                InvokeAIPanelFunctions = new List<AiPanelFunctionDefine>() {
                    new AiPanelFunctionDefine(){ FuncId = AIPanel_FUNCTION_ID.OPEN_SETTING_DIALOG, Args = new Dictionary<string, CyroTra.FuncArgFields>() {
                            {"page_index", new FuncArgFields(){ ArgValue = EnumSettingPageIdx.OptimizationSetting } }
                        }
                    }
                },
            });
        }

        /// <summary>
        /// Default proofreading button. It sends "/ai_proofreading:" with no extra prompt.
        /// </summary>
        public void AIProofreadingBtn_Click(IRibbonControl control)
        {

            AIProofreadingDocument(FUNCTION_ID.AI_PROOFREADING, null);

        }

        /// <summary>
        /// Strict proofreading. The strict-mode prompt resource is appended after
        /// "/ai_proofreading:".
        /// </summary>
        public void AIProofreadinStrictModeBtn_Click(IRibbonControl control)
        {

            string prompt = Properties.Resources.AIProofreadingStrictModePrompt;

            AIProofreadingDocument(FUNCTION_ID.AI_PROOFREADING, prompt);

        }

        /// <summary>
        /// Smart mode passes the same arguments as the default proofreading button, so the two
        /// requests are identical.
        /// </summary>
        public void AIProofreadinSmartModeBtn_Click(IRibbonControl control)
        {
            AIProofreadingDocument(FUNCTION_ID.AI_PROOFREADING, null);

        }

        /// <summary>
        /// Context-menu variant. AI_PROOFREADING1 selects the "/ai_proofreading1:" command.
        /// </summary>
        public void RightMnuAIProofreadingBtn_Click(IRibbonControl control)
        {
            AIProofreadingDocument(FUNCTION_ID.AI_PROOFREADING1, null);

        }

        /// <summary>
        /// Shared body of the four translate buttons. It reads the article selection, appends
        /// promptText to "/article_translate:" and forwards autoSend as AutoSendChat. Empty
        /// document text returns before anything is sent.
        /// </summary>
        private void TranslateWithPrompt(string promptText, bool autoSend)
        {
            try
            {
                // The system tip is built from two resource strings joined without a separator, so
                // any spacing between them must come from the resources.
                string sysTip = Properties.Resources.TranslateSysTip + Properties.Resources.TranslateSysTip1;

                var result = MyThisAddin.GetFuncIdChatBaseInfo(FUNCTION_ID.ARTICLE_TRANSLATE, sysTip, CyroTra.EnumSelectionType.selectionTypeArticle);
                string sysTipText = result.Item1;
                string contentText = result.Item2;
                if (string.IsNullOrEmpty(contentText)) return;

                string content = "/article_translate:" + promptText;

                MyThisAddin.ActiveDocumentFuncIdChatSendtoAIPanel(new FuncIdChatSendToAIPanelArgs()
                {
                    NavPageIdx = EnumNavPageIdx.ChatPage,
                    ChatFuncId = FUNCTION_ID.ARTICLE_TRANSLATE,
                    SystemTipText = sysTipText,
                    HasContent = true,
                    Content = contentText,
                    ChatInputText = content,
                    InvokeAIPanelFunctions = null,
                    AutoSendChat = autoSend
                });
            }
            catch (Exception e)
            {
                _AppLogger.Error(e.StackTrace);
            }
        }

        /// <summary>
        /// Smart translation that auto-sends the SmartTranslateTip prompt.
        /// </summary>
        public void TranslateBtn_Click(IRibbonControl control)
        {

            string promptText = Properties.Resources.SmartTranslateTip;

            TranslateWithPrompt(promptText, true);
        }

        /// <summary>
        /// Chinese-to-English translation. The CN2EN resource becomes the text after the command,
        /// and the message is auto-sent.
        /// </summary>
        public void CN2ENTranslateBtn_Click(IRibbonControl control)
        {

            string promptText = Properties.Resources.CN2EN;

            TranslateWithPrompt(promptText, true);


        }

        /// <summary>
        /// English-to-Chinese translation. It sends the EN2CN resource after the command.
        /// </summary>
        public void EN2CNTranslateBtn_Click(IRibbonControl control)
        {

            string promptText = Properties.Resources.EN2CN;

            TranslateWithPrompt(promptText, true);
        }

        /// <summary>
        /// The only translate caller that passes autoSend false. The custom prompt is put in the
        /// chat input without being auto-sent.
        /// </summary>
        public void CustomTranslateBtn_Click(IRibbonControl control)
        {

            string promptText = Properties.Resources.CustomTranslatePrompt;

            TranslateWithPrompt(promptText, false);
        }

        /// <summary>
        /// Image-to-text request with no document content. The chat input is the command followed
        /// by the attachment resource text. The panel is asked to run OPEN_FILE_BROWSER with no
        /// arguments, so the image comes from a file the user picks. AutoSendChat is left at its
        /// default.
        /// </summary>
        public void Image2TextBtn_Click(IRibbonControl control)
        {
            try
            {
                string sysTip = Properties.Resources.Image2TextSysTip;
                var attachment_image2text = Properties.Resources.AttachmentImage2Text;

                string content = "/image_to_text:" + attachment_image2text;

                MyThisAddin.ActiveDocumentFuncIdChatSendtoAIPanel(new FuncIdChatSendToAIPanelArgs()
                {
                    NavPageIdx = EnumNavPageIdx.ChatPage,
                    ChatFuncId = FUNCTION_ID.IMAGE_TO_TEXT,
                    SystemTipText = sysTip,
                    HasContent = false,
                    Content = null,
                    ChatInputText = content,
                    InvokeAIPanelFunctions = new List<CyroTra.AiPanelFunctionDefine>() {
                        new AiPanelFunctionDefine(){ FuncId = AIPanel_FUNCTION_ID.OPEN_FILE_BROWSER, Args = null }
                    },
                });

            }
            catch (Exception e)
            {
                _AppLogger.Error(e.StackTrace);
            }

        }

        /// <summary>
        /// One-click layout. It takes the whole document text, picks a layout template, makes it
        /// the active template, and then auto-sends "/ai_layout:" with the text. No system tip
        /// resource is supplied.
        /// </summary>
        public void OnekeyDocumentLayoutBtn_Click(IRibbonControl control)
        {
            try
            {
                var result = MyThisAddin.GetFuncIdChatBaseInfo(FUNCTION_ID.INSERT_LAYOUT, "", CyroTra.EnumSelectionType.selectionTypeAll);
                string sysTipText = result.Item1;
                string contentText = result.Item2;

                // An empty document returns before templates are counted or reset.
                if (string.IsNullOrEmpty(contentText))
                {
                    return;
                }

                // When no templates exist, the defaults are restored first. That lets the list
                // fetched next be non-empty on a fresh setup.
                if (MyThisAddin.MyWordFuncs.CountDocLayoutTemplates() < 1)
                {
                    MyThisAddin.MyWordFuncs.ResetDefaultLayoutTemplates();
                }

                List<DocLayoutTemplateBaseInfo> optionLayoutTemplates = MyThisAddin.MyWordFuncs.GetDocLayoutTemplates();
                // This covers the case where even the reset left no templates. The user gets a
                // message and nothing is sent.
                if (optionLayoutTemplates == null || optionLayoutTemplates.Count == 0)
                {
                    System.Windows.Forms.MessageBox.Show(Properties.Resources.ArticleLayoutNoTemplates, Globals.ThisAddIn.GetAppTitle(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }

                string theLayoutId = String.Empty;
                // A stored default is used only if it names a template still in the list. For
                // example, a stored ID "x" with no template "x" in the list leaves theLayoutId
                // empty, so the selection dialog is shown instead.
                string defaultLayoutTemplateId = _AppCtx.IniOp.ReadString("AppSetting", "DocLayoutDefaultTemplateId", "");
                if (!string.IsNullOrEmpty(defaultLayoutTemplateId) &&
                    optionLayoutTemplates.Exists(t => t.TemplateId == defaultLayoutTemplateId) == true)
                {
                    theLayoutId = defaultLayoutTemplateId;
                }

                if (string.IsNullOrEmpty(theLayoutId))
                {
                    theLayoutId = MyThisAddin.MyWordFuncs.ShowSelectLayoutTemplateDialogAndGetSelectedTemplate();
                }
                // An empty result from the dialog, for example a cancelled selection, ends the
                // command here.
                if (string.IsNullOrEmpty(theLayoutId)) return;

                // The ID can be valid while its definition fails to load. A null definition shows
                // the no-content message and stops.
                LayoutTemplateDef layoutTemplateDef = MyThisAddin.MyWordFuncs.GetLayoutTemplate(theLayoutId);
                if (layoutTemplateDef == null)
                {
                    System.Windows.Forms.MessageBox.Show(PellaRia.Properties.Resources.ArticleLayoutNoTemplateContent, Globals.ThisAddIn.GetAppTitle(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }

                // The active template is set before the chat is sent, so it is already in place by
                // the time the panel handles "/ai_layout:".
                MyThisAddin.MyWordFuncs.SetActiveDocLayoutTemplate(layoutTemplateDef);

                MyThisAddin.ActiveDocumentFuncIdChatSendtoAIPanel(new FuncIdChatSendToAIPanelArgs()
                {
                    NavPageIdx = EnumNavPageIdx.ChatPage,
                    ChatFuncId = FUNCTION_ID.INSERT_LAYOUT,
                    SystemTipText = sysTipText,
                    HasContent = true,
                    Content = contentText,
                    ChatInputText = "/ai_layout:",
                    InvokeAIPanelFunctions = null,
                    AutoSendChat = true
                });
            }
            catch (Exception e)
            {
                _AppLogger.Error(e.StackTrace);
            }
        }

        /// <summary>
        /// Opens the layout template manager dialog. Exceptions are logged instead of reaching
        /// Office.
        /// </summary>
        public void DocumentFormatViewLayoutTemplatesBtn_Click(IRibbonControl control)
        {
            try
            {
                MyThisAddin.MyWordFuncs.ShowLayoutTemplatesManagerDialog();
            }
            catch (Exception e)
            {
                _AppLogger.Error(e.StackTrace);
            }
        }

        /// <summary>
        /// The control's Tag must hold the gallery index as a decimal integer; int.Parse throws on
        /// anything else. This format uses Word's simplified-Chinese numeral style with the level
        /// format "%1、", where %1 is Word's placeholder for the level-1 number.
        /// </summary>
        public void ListGallerySetListFormat1_ButtonClick(IRibbonControl control)
        {
            string galleryId = control.Tag;
            if (galleryId != null)
            {
                int galleryIdInt = int.Parse(galleryId);
                MyThisAddin.MyWordFuncs.SetListGalleryLevel1ListFormat(WdListNumberStyle.wdListNumberStyleSimpChinNum3, "%1、", galleryIdInt);
            }
        }

        /// <summary>
        /// Same numeral style as the first list format. The number is placed inside full-width
        /// parentheses through the level format "（%1）".
        /// </summary>
        public void ListGallerySetListFormat2_ButtonClick(IRibbonControl control)
        {
            string galleryId = control.Tag;
            if (galleryId != null)
            {
                int galleryIdInt = int.Parse(galleryId);
                MyThisAddin.MyWordFuncs.SetListGalleryLevel1ListFormat(WdListNumberStyle.wdListNumberStyleSimpChinNum3, "（%1）", galleryIdInt);
            }
        }

        /// <summary>
        /// Arabic numbering with "%1." as the level format, so the first three items read "1.",
        /// "2.", "3.".
        /// </summary>
        public void ListGallerySetListFormat3_ButtonClick(IRibbonControl control)
        {
            string galleryId = control.Tag;
            if (galleryId != null)
            {
                int galleryIdInt = int.Parse(galleryId);
                MyThisAddin.MyWordFuncs.SetListGalleryLevel1ListFormat(WdListNumberStyle.wdListNumberStyleArabic, "%1.", galleryIdInt);
            }
        }

        /// <summary>
        /// Arabic numbering inside full-width parentheses, giving "（1）", "（2）" and so on.
        /// </summary>
        public void ListGallerySetListFormat4_ButtonClick(IRibbonControl control)
        {
            string galleryId = control.Tag;
            if (galleryId != null)
            {
                int galleryIdInt = int.Parse(galleryId);
                MyThisAddin.MyWordFuncs.SetListGalleryLevel1ListFormat(WdListNumberStyle.wdListNumberStyleArabic, "（%1）", galleryIdInt);
            }
        }

        /// <summary>
        /// Character cleanup gallery. The Tag is a text key mapped to a function ID and a prompt
        /// resource. Only the two quote-swap keys also carry find and replace arguments. The chosen
        /// function is sent in MetaData.ClientExpectFunction along with the chat input.
        /// </summary>
        public void CharactersOptGallery_ButtonClick(IRibbonControl control)
        {
            try
            {
                // A missing or empty Tag returns without logging. An unrecognised key is logged
                // further down and also sends nothing.
                if (control.Tag == null) return;
                string funcKey = control.Tag.ToString();
                if (string.IsNullOrEmpty(funcKey)) return;

                string sysTipText = "";
                string userInput = "";
                FUNCTION_ID funcId = default(FUNCTION_ID);
                Dictionary<string, FuncArgFields> args = new Dictionary<string, FuncArgFields>();

                if (funcKey == "char_cn2en")
                {
                    userInput = Properties.Resources.FuncChinesePunctuationToEnglishTip;
                    funcId = FUNCTION_ID.CHINESE_TO_ENGLISH_CHARS;
                }
                else if (funcKey == "char_en2cn")
                {
                    userInput = Properties.Resources.FuncEnglishPunctuationToChineseTip;
                    funcId = FUNCTION_ID.ENGLISH_TO_CHINESE_CHARS;
                }
                else if (funcKey == "del_invisible")
                {
                    userInput = Properties.Resources.FuncReplaceInvisibleCharactersTip;
                    funcId = FUNCTION_ID.REMOVE_INVISIBLE_CHARS;
                }
                else if (funcKey == "char_cndouble2cnsingle")
                {
                    // Both quote-swap branches fill the same format resource and argument names.
                    // The only difference is which character pair goes to find and which goes to
                    // replace.
                    string find = "“”";
                    string replace = "‘’";
                    userInput = string.Format(Properties.Resources.FuncWordBatchFindAndReplace, find, replace);
                    funcId = FUNCTION_ID.WORD_BATCH_FIND_AND_REPLACE;
                    args.Add("find", new FuncArgFields() { ArgName = "find", ArgType = "string", ArgValue = find, ArgDesc = "要替换的字符" });
                    args.Add("replace", new FuncArgFields() { ArgName = "replace", ArgType = "string", ArgValue = replace, ArgDesc = "替换后的字符" });
                }
                else if (funcKey == "char_cnsingle2cndouble")
                {
                    string find = "‘’";
                    string replace = "“”";
                    userInput = string.Format(Properties.Resources.FuncWordBatchFindAndReplace, find, replace);
                    funcId = FUNCTION_ID.WORD_BATCH_FIND_AND_REPLACE;
                    args.Add("find", new FuncArgFields() { ArgName = "find", ArgType = "string", ArgValue = find, ArgDesc = "要替换的字符" });
                    args.Add("replace", new FuncArgFields() { ArgName = "replace", ArgType = "string", ArgValue = replace, ArgDesc = "替换后的字符" });
                }
                else
                {
                    _AppLogger.Information("unknown func name:" + funcKey);
                    return;
                }

                FuncIdChatSendtoAIPanelMetaData metaData = new FuncIdChatSendtoAIPanelMetaData()
                {
                    ClientExpectFunction = new FunctionDefine()
                    {
                        FuncId = funcId,
                        FunctionName = "",
                        Args = null
                    }
                };
                // Args stays null unless a branch added entries. In the code shown, that happens
                // only for the two batch find-and-replace keys.
                if (args.Count > 0) metaData.ClientExpectFunction.Args = args;

                MyThisAddin.ActiveDocumentFuncIdChatSendtoAIPanel(new FuncIdChatSendToAIPanelArgs()
                {
                    NavPageIdx = EnumNavPageIdx.ChatPage,
                    ChatFuncId = funcId,
                    SystemTipText = sysTipText,
                    HasContent = false,
                    Content = null,
                    ChatInputText = userInput,
                    AutoSendChat = true,
                    MetaData = metaData
                });
            }
            catch (Exception e)
            {
                _AppLogger.Error(e.StackTrace);
            }
        }

        /// <summary>
        /// Requests a column break next to a table by sending fixed arguments: position 0, which
        /// the argument description gives as before the table, and tableIndex -1.
        /// </summary>
        public void InsertColumnBreakBeforeTableBtn_Click(IRibbonControl control)
        {
            try
            {
                string sysTipText = "";
                string userInput = Properties.Resources.FuncTip_4;
                FUNCTION_ID funcId = FUNCTION_ID.INSERT_COLUMN_BREAK_BEFORE_TABLE;
                Dictionary<string, FuncArgFields> args = new Dictionary<string, FuncArgFields>()
                {
                        {"position", new FuncArgFields(){ ArgName="position",ArgType="int",ArgValue=0,ArgDesc="position: 0: before table，1: after table" } },
                        {"tableIndex", new FuncArgFields(){ ArgName="tableIndex",ArgType="int",ArgValue=-1,ArgDesc="table index" } }
                };

                FuncIdChatSendtoAIPanelMetaData metaData = new FuncIdChatSendtoAIPanelMetaData()
                {
                    ClientExpectFunction = new FunctionDefine()
                    {
                        FuncId = funcId,
                        FunctionName = "",
                        Args = args
                    }
                };

                MyThisAddin.ActiveDocumentFuncIdChatSendtoAIPanel(new FuncIdChatSendToAIPanelArgs()
                {
                    NavPageIdx = EnumNavPageIdx.ChatPage,
                    ChatFuncId = funcId,
                    SystemTipText = sysTipText,
                    HasContent = false,
                    Content = null,
                    ChatInputText = userInput,
                    AutoSendChat = true,
                    MetaData = metaData
                });
            }
            catch (Exception e)
            {
                _AppLogger.Error(e.StackTrace);
            }
        }

        /// <summary>
        /// Requests header-row repetition for tables, with no arguments and no system tip.
        /// </summary>
        public void RepeatTableHeaderBtn_Click(IRibbonControl control)
        {
            try
            {
                string sysTipText = "";
                string userInput = Properties.Resources.FuncTip_9;
                FUNCTION_ID funcId = FUNCTION_ID.REPEAT_TABLE_HEADER;
                FuncIdChatSendtoAIPanelMetaData metaData = new FuncIdChatSendtoAIPanelMetaData()
                {
                    ClientExpectFunction = new FunctionDefine()
                    {
                        FuncId = funcId,
                        FunctionName = "",
                        Args = null
                    }
                };

                MyThisAddin.ActiveDocumentFuncIdChatSendtoAIPanel(new FuncIdChatSendToAIPanelArgs()
                {
                    NavPageIdx = EnumNavPageIdx.ChatPage,
                    ChatFuncId = funcId,
                    SystemTipText = sysTipText,
                    HasContent = false,
                    Content = null,
                    ChatInputText = userInput,
                    AutoSendChat = true,
                    MetaData = metaData
                });
            }
            catch (Exception e)
            {
                _AppLogger.Error(e.StackTrace);
            }
        }

        /// <summary>
        /// Asks the panel to run the select-all-tables function, with the FuncTip_12 resource as
        /// the chat input.
        /// </summary>
        public void SelectAllTablesBtn_Click(IRibbonControl control)
        {
            try
            {
                string sysTipText = "";
                string userInput = Properties.Resources.FuncTip_12;
                FUNCTION_ID funcId = FUNCTION_ID.SELECT_ALL_TABLES;
                FuncIdChatSendtoAIPanelMetaData metaData = new FuncIdChatSendtoAIPanelMetaData()
                {
                    ClientExpectFunction = new FunctionDefine()
                    {
                        FuncId = funcId,
                        FunctionName = "",
                        Args = null
                    }
                };

                MyThisAddin.ActiveDocumentFuncIdChatSendtoAIPanel(new FuncIdChatSendToAIPanelArgs()
                {
                    NavPageIdx = EnumNavPageIdx.ChatPage,
                    ChatFuncId = funcId,
                    SystemTipText = sysTipText,
                    HasContent = false,
                    Content = null,
                    ChatInputText = userInput,
                    AutoSendChat = true,
                    MetaData = metaData
                });
            }
            catch (Exception e)
            {
                _AppLogger.Error(e.StackTrace);
            }
        }

        /// <summary>
        /// Requests removal of the document's last blank page. It follows the same metadata pattern
        /// as the table buttons, with no arguments.
        /// </summary>
        public void RemoveTableRemoveLastBlankPage_Click(IRibbonControl control)
        {
            try
            {
                string sysTipText = "";
                string userInput = Properties.Resources.FuncTip_13;
                FUNCTION_ID funcId = FUNCTION_ID.REMOVE_LAST_BLANK_PAGE;
                FuncIdChatSendtoAIPanelMetaData metaData = new FuncIdChatSendtoAIPanelMetaData()
                {
                    ClientExpectFunction = new FunctionDefine()
                    {
                        FuncId = funcId,
                        FunctionName = "",
                        Args = null
                    }
                };

                MyThisAddin.ActiveDocumentFuncIdChatSendtoAIPanel(new FuncIdChatSendToAIPanelArgs()
                {
                    NavPageIdx = EnumNavPageIdx.ChatPage,
                    ChatFuncId = funcId,
                    SystemTipText = sysTipText,
                    HasContent = false,
                    Content = null,
                    ChatInputText = userInput,
                    AutoSendChat = true,
                    MetaData = metaData
                });
            }
            catch (Exception e)
            {
                _AppLogger.Error(e.StackTrace);
            }
        }

        /// <summary>
        /// Cell picture insertion. It is the only table button here that supplies a system tip
        /// resource alongside the chat input.
        /// </summary>
        public void CellInsertPictureBtn_Click(IRibbonControl control)
        {
            try
            {
                string sysTipText = Properties.Resources.FuncCellInsertPictureSysTip;
                string userInput = Properties.Resources.FuncTip_14;
                FUNCTION_ID funcId = FUNCTION_ID.CELL_INSERT_PICTURE;
                FuncIdChatSendtoAIPanelMetaData metaData = new FuncIdChatSendtoAIPanelMetaData()
                {
                    ClientExpectFunction = new FunctionDefine()
                    {
                        FuncId = funcId,
                        FunctionName = "",
                        Args = null
                    }
                };

                MyThisAddin.ActiveDocumentFuncIdChatSendtoAIPanel(new FuncIdChatSendToAIPanelArgs()
                {
                    NavPageIdx = EnumNavPageIdx.ChatPage,
                    ChatFuncId = funcId,
                    SystemTipText = sysTipText,
                    HasContent = false,
                    Content = null,
                    ChatInputText = userInput,
                    AutoSendChat = true,
                    MetaData = metaData
                });
            }
            catch (Exception e)
            {
                _AppLogger.Error(e.StackTrace);
            }
        }

        /// <summary>
        /// Requests the tables auto-document function, with an empty system tip and no arguments.
        /// </summary>
        public void TablesAutoDocumentBtn_Click(IRibbonControl control)
        {
            try
            {
                string userInput = Properties.Resources.FuncTablesAutoDocumentTip;
                FUNCTION_ID funcId = FUNCTION_ID.TABLES_AUTO_DOCUMENT;
                FuncIdChatSendtoAIPanelMetaData metaData = new FuncIdChatSendtoAIPanelMetaData()
                {
                    ClientExpectFunction = new FunctionDefine()
                    {
                        FuncId = funcId,
                        FunctionName = "",
                        Args = null
                    }
                };

                MyThisAddin.ActiveDocumentFuncIdChatSendtoAIPanel(new FuncIdChatSendToAIPanelArgs()
                {
                    NavPageIdx = EnumNavPageIdx.ChatPage,
                    ChatFuncId = funcId,
                    SystemTipText = "",
                    HasContent = false,
                    Content = null,
                    ChatInputText = userInput,
                    AutoSendChat = true,
                    MetaData = metaData
                });
            }
            catch (Exception e)
            {
                _AppLogger.Error(e.StackTrace);
            }
        }

        /// <summary>
        /// Background gallery. The Tag must parse as a FUNCTION_ID name, and only ADD_BACKGROUND
        /// and ADD_BACKGROUND_PICTURE proceed. For example, a Tag of "ADD_BACKGROUND" sends
        /// FuncTip_10. Any other parsed value, or a Tag that fails to parse, returns with nothing
        /// sent and nothing logged.
        /// </summary>
        public void BackgroundSetGallery_ButtonClick(IRibbonControl control)
        {
            try
            {
                var ctrl = control;
                if (ctrl == null || ctrl.Tag == null)
                {
                    return;
                }
                string tag = ctrl.Tag;

                // Enum.TryParse is case-sensitive in this overload. It also accepts numeric
                // strings, which then fall through to the silent return below unless they equal
                // one of the two IDs.
                if (!string.IsNullOrEmpty(tag) && Enum.TryParse(tag, out FUNCTION_ID funcId))
                {
                    string sysTipText = "";
                    string userInput = "";
                    if (funcId == FUNCTION_ID.ADD_BACKGROUND)
                    {
                        userInput = Properties.Resources.FuncTip_10;
                    }
                    else if (funcId == FUNCTION_ID.ADD_BACKGROUND_PICTURE)
                    {
                        userInput = Properties.Resources.FuncSetBackgroundPictureTip;
                    }
                    else
                    {
                        return;
                    }
                    FuncIdChatSendtoAIPanelMetaData metaData = new FuncIdChatSendtoAIPanelMetaData()
                    {
                        ClientExpectFunction = new FunctionDefine()
                        {
                            FuncId = funcId,
                            FunctionName = "",
                            Args = null
                        }
                    };

                    MyThisAddin.ActiveDocumentFuncIdChatSendtoAIPanel(new FuncIdChatSendToAIPanelArgs()
                    {
                        NavPageIdx = EnumNavPageIdx.ChatPage,
                        ChatFuncId = funcId,
                        SystemTipText = sysTipText,
                        HasContent = false,
                        Content = null,
                        ChatInputText = userInput,
                        AutoSendChat = true,
                        MetaData = metaData
                    });
                }
            }
            catch (Exception e)
            {
                _AppLogger.Error(e.StackTrace);
            }

        }

        /// <summary>
        /// Format-removal gallery. The Tag is parsed as a FUNCTION_ID, and a switch picks the
        /// matching prompt resource. Only spelling-check removal adds arguments. A Tag that parses
        /// to any other value, including a numeric string such as "999", is logged and sends
        /// nothing.
        /// </summary>
        public void RemoveFormatsGallery_ButtonClick(IRibbonControl control)
        {
            try
            {
                string tag = control.Tag;
                if (tag != null && Enum.TryParse(tag, out FUNCTION_ID funcId))
                {
                    string sysTipText = "";
                    string userInput = "";
                    Dictionary<string, FuncArgFields> args = null;
                    switch (funcId)
                    {
                        case FUNCTION_ID.REMOVE_TABLE_FORMAT:
                            userInput = Properties.Resources.FuncTip_6;
                            break;
                        case FUNCTION_ID.REMOVE_PICTURE_FORMAT:
                            userInput = Properties.Resources.FuncTip_7;
                            break;
                        case FUNCTION_ID.REMOVE_HYPERLINK_FORMAT:
                            userInput = Properties.Resources.FuncTip_5;
                            break;
                        // The spelling-check case sends enable=false and globalset=false as
                        // booleans with the function definition.
                        case FUNCTION_ID.REMOVE_SPELLING_CHECK_FORMAT:
                            userInput = Properties.Resources.FuncTip_3;
                            args = new Dictionary<string, FuncArgFields>() {
                                { "enable",  new FuncArgFields(){ ArgName="enable",ArgType="bool",ArgValue=false,ArgDesc= "check grammar" }},
                                { "globalset", new FuncArgFields(){ ArgName="globalset",ArgType="bool",ArgValue=false,ArgDesc= "check spelling" }}
                            };
                            break;
                        case FUNCTION_ID.REMOVE_HEADERS_AND_FOOTERS_FORMAT:
                            userInput = Properties.Resources.FuncTip_8;
                            break;
                        default:
                            _AppLogger.Information(string.Format("unknown func id:{0}", funcId));
                            return;
                    }

                    FuncIdChatSendtoAIPanelMetaData metaData = new FuncIdChatSendtoAIPanelMetaData()
                    {
                        ClientExpectFunction = new FunctionDefine()
                        {
                            FuncId = funcId,
                            FunctionName = "",
                            Args = args
                        }
                    };

                    MyThisAddin.ActiveDocumentFuncIdChatSendtoAIPanel(new FuncIdChatSendToAIPanelArgs()
                    {
                        NavPageIdx = EnumNavPageIdx.ChatPage,
                        ChatFuncId = funcId,
                        SystemTipText = sysTipText,
                        HasContent = false,
                        Content = null,
                        ChatInputText = userInput,
                        AutoSendChat = true,
                        MetaData = metaData
                    });
                }
            }
            catch (Exception e)
            {
                _AppLogger.Error(e.StackTrace);
            }
        }

        public void button1_Click(IRibbonControl control)
        {


        }

        #endregion

        #region Helpers

        /// <summary>
        /// Reads the text of an embedded resource by scanning every manifest resource name in this
        /// assembly. It returns the first name that matches case-insensitively, so
        /// "pellaria.ribbonpellaria.xml" would also find the ribbon XML. It returns null when no
        /// name matches.
        /// </summary>
        private static string GetResourceText(string resourceName)
        {
            Assembly asm = Assembly.GetExecutingAssembly();
            string[] resourceNames = asm.GetManifestResourceNames();
            for (int i = 0; i < resourceNames.Length; ++i)
            {
                if (string.Compare(resourceName, resourceNames[i], StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // The using block disposes the reader and its stream after the text is read,
                    // including on the early return.
                    using (StreamReader resourceReader = new StreamReader(asm.GetManifestResourceStream(resourceNames[i])))
                    {
                        if (resourceReader != null)
                        {
                            return resourceReader.ReadToEnd();
                        }
                    }
                }
            }
            return null;
        }



        #endregion
    }

}
