/*
 * Builds a Word ribbon tab and turns each button click into a request for the add-in's AI panel.
 * InitializeComponent creates the controls and wires their Click events. InitRibbon then caches
 * the add-in, Word application, context and logger, and relabels controls from Resources. Most
 * handlers read text through MyThisAddin.GetFuncIdChatBaseInfo, whose Item1 is used as tip text
 * and Item2 as content. They fill a FuncIdChatSendToAIPanelArgs with a page index, function id,
 * chat input prefix and optional metadata or panel functions, then pass it to
 * ActiveDocumentFuncIdChatSendtoAIPanel. Handlers that read _AppCtx or _AppLogger depend on
 * InitRibbon having run first.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Newtonsoft.Json;
using Microsoft.Office.Tools.Ribbon;
using System.Drawing;
using PellaRia.Properties;
using CyroTra;
using Serilog;
using System.IO;
using CyroTra.Services;

namespace PellaRia
{
    public partial class RibbonPellaRiaV2 : RibbonBase
    {
        /// <summary>
        /// Application context taken from the add-in's service provider; it supplies the logger,
        /// the IniOp settings store, UserProgramDataDir and AppLanguage. Only InitRibbon assigns
        /// it, so it is null until then.
        /// </summary>
        private CyroTra.AppBaseCtx _AppCtx { get; set; }
        /// <summary>
        /// User manager handed in through InitRibbon.
        /// </summary>
        private CyroTra.UserManager _UserMgr { get; set; }
        /// <summary>
        /// The add-in instance through which every handler reaches Word and the AI panel. Both the
        /// Load event and InitRibbon assign it, so either may run first.
        /// </summary>
        private ThisAddIn MyThisAddin;
        /// <summary>
        /// Logger copied from _AppCtx in InitRibbon; it stays null until that step is reached.
        /// </summary>
        private Serilog.ILogger _AppLogger;
        /// <summary>
        /// Word application cached by InitRibbon; ExampleBtn_Click opens the copied sample document
        /// through it.
        /// </summary>
        private Microsoft.Office.Interop.Word.Application _WordApp;
        /// <summary>
        /// Designer container; Dispose releases it only on the managed (disposing == true) path.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// The single ribbon tab; InitializeComponent adds robotGroup, mainGroup and settingsGroup
        /// to it in that order, which is their left-to-right order on screen.
        /// </summary>
        internal RibbonTab tabCalnoMex;
        internal RibbonGroup mainGroup;
        internal RibbonGroup settingsGroup;
        internal RibbonGroup robotGroup;

        /// <summary>
        /// The ribbon factory from Globals.Factory is handed to the base class, and
        /// InitializeComponent creates every control through this.Factory, so construction depends
        /// on that factory being available.
        /// </summary>
        public RibbonPellaRiaV2()
            : base(Globals.Factory.GetRibbonFactory())
        {
            InitializeComponent();
        }

        /// <summary>
        /// Standard dispose pattern: the container is disposed only when called from Dispose()
        /// rather than a finalizer, and the base class is always given its turn.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Looks the name up in CommonResources and casts the result to Image; an unknown name
        /// yields null, while a resource of another type makes the cast throw InvalidCastException.
        /// </summary>
        public Image GetImage(string ImageName)
        {
            return (Image)Properties.CommonResources.ResourceManager.GetObject(ImageName);
        }

        /// <summary>
        /// Resolves a display label from Resources and falls back to the key itself, so a caller
        /// always gets non-null text. For example, "RibbonAbout" returns its resource text, while
        /// an unknown key such as "Foo" returns "Foo".
        /// </summary>
        public string GetLabel(string name)
        {
            try
            {
                string s = Resources.ResourceManager.GetString(name);
                // ResourceManager.GetString returns null for a missing key; that case is turned
                // into the key here, and a lookup exception is handled the same way in the catch.
                if (s == null)
                {
                    s = name;
                }
                return s;
            }
            catch
            {
                return name;
            }
        }

        /// <summary>
        /// Visibility callback keyed on the control id. Only the id "button1" is hidden; every
        /// other id, including all the controls named in this class, reports visible.
        /// </summary>
        public bool GetControlVisibleById(Microsoft.Office.Core.IRibbonControl control)
        {
            if (control.Id == "button1")
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Runs when the ribbon loads and caches the add-in so handlers can use it even before
        /// InitRibbon.
        /// </summary>
        private void RibbonPellaRiaV2_Load(object sender, RibbonUIEventArgs e)
        {
            this.MyThisAddin = Globals.ThisAddIn;
        }

        /// <summary>
        /// Completes setup once the add-in is ready. The order matters: the add-in comes first
        /// because the Word app and context come from it, and the logger comes before
        /// LoadRibbonLang because that method's catch logs through it. Any exception in these steps
        /// is caught and logged if the logger already exists.
        /// </summary>
        public void InitRibbon(CyroTra.UserManager usrMgr)
        {
            try
            {
                if (MyThisAddin == null)
                {
                    this.MyThisAddin = Globals.ThisAddIn;
                }
                this._WordApp = this.MyThisAddin.Application;
                _AppCtx = this.MyThisAddin.AppServiceProvider.AppCtx;
                _AppLogger = _AppCtx.AppLogger;
                _UserMgr = usrMgr;
                // Labels are replaced only after every dependency is cached;
                // InitRibbonGroupControls follows as the last step.
                LoadRibbonLang();
                InitRibbonGroupControls();
            }
            catch (Exception ex)
            {
                // The null-conditional call covers failures that happen before _AppLogger is
                // assigned, for example while reading the add-in's Application or
                // AppServiceProvider.
                _AppLogger?.Error(ex, "InitRibbon error");
            }
            _AppLogger.Debug("Ribbon1 is loaded");
        }

        /// <summary>
        /// Enables or disables controls in bulk. It walks every tab, each group in it, and each
        /// direct item of each group, setting Enabled by reflection so that any control type
        /// exposing that property is covered without per-type casts. Items nested inside menus such
        /// as RibbonToolbox are not in group.Items, so they are not visited.
        /// </summary>
        private void SetRibbonSubControlState(bool state)
        {
            try
            {
                foreach (RibbonTab item in base.Tabs)
                {
                    foreach (RibbonGroup group in item.Groups)
                    {
                        foreach (RibbonControl control in group.Items)
                        {
                            // GetProperty returns null for a type with no public Enabled property,
                            // and such controls are skipped instead of throwing.
                            var enableProp = control.GetType().GetProperty("Enabled");
                            if (enableProp != null)
                            {
                                enableProp.SetValue(control, state);
                            }
                        }
                    }
                }
            }
            catch (Exception er)
            {
                // Errors go to the console, which does not depend on _AppLogger having been set.
                Console.WriteLine(er);
            }
        }

        private void InitRibbonGroupControls()
        {

        }

        /// <summary>
        /// Overwrites the designer's hard-coded labels with Resources strings for the current UI
        /// culture. Controls not listed here, such as CnDoubleDot2CnSingleDotBtn or TestBtn, keep
        /// their designer labels. All assignments share one try, so an exception at one line leaves
        /// every later label unchanged.
        /// </summary>
        private void LoadRibbonLang()
        {
            try
            {
                this.PanelShowBtn.Label = Resources.UniversalAssistant;
                this.RibbonProofreading.Label = Resources.RibbonCalibrate;
                this.RibbonOptimization.Label = Resources.RibbonPolish;
                this.RibbonLayout.Label = Resources.RibbonTypeset;
                this.RibbonContinuation.Label = Resources.RibbonContinuation;
                this.RibbonWriting.Label = Resources.RibbonWriting;
                this.RibbonTranslate.Label = Resources.RibbonTranslate;
                this.RibbonToolbox.Label = Resources.RibbonToolbox;
                this.ContentSummaryBtn.Label = Resources.ContentSummary;
                this.WeeklyReportBtn.Label = Resources.WeeklyReport;
                this.MeetingSummaryBtn.Label = Resources.MeetingSummary;
                // The menu's label key CharactersOptGallery_Label matches the Tag the designer
                // puts on CharacterTranslate.
                this.CharacterTranslate.Label = Resources.CharactersOptGallery_Label;
                this.CharEn2CnBtn.Label = Resources.CharEn2CnBtn;
                this.CharCn2EnBtn.Label = Resources.CharCn2EnBtn;
                this.DelInVisibleChatBtn.Label = Resources.DelInVisibleChatBtn;
                this.RemoveFormatsGallery.Label = Resources.RemoveFormatsGallery_Label;
                this.RemoveExtraBlankLinesBtn.Label = Resources.RemoveExtraBlankLinesBtn;
                this.RemoveSelectionFormatBtn.Label = Resources.RemoveSelectionFormatBtn;
                this.RemoveAutoFormatHyperLinksBtn.Label = Resources.RemoveAutoFormatHyperLinksBtn;
                this.CheckGrammarAndSpellingBtn.Label = Resources.CheckGrammarAndSpellingBtn;
                this.RemoveHeaderFooterLineBtn.Label = Resources.RemoveHeaderFooterLineBtn;
                this.TableOperation.Label = Resources.TableOpGroupInWord;
                this.InsertColumnBreakBeforeTableBtn.Label = Resources.InsertColumnBreakBeforeTableBtn_Label;
                this.RepeatTableHeaderBtn.Label = Resources.RepeatTableHeaderBtn_Label;
                this.SelectAllTablesBtn.Label = Resources.SelectAllTablesBtn_Label;
                this.RemoveTableRemoveLastBlankPage.Label = Resources.RemoveTableRemoveLastBlankPage_Label;
                this.CellInsertPictureBtn.Label = Resources.CellInsertPictureBtn_Label;
                this.TablesAutoDocumentBtn.Label = Resources.TablesAutoDocumentBtn_Label;
                this.BackgroundSetGallery.Label = Resources.BackgroundSetGallery_Label;
                this.SetWordBackgroundColorBtn.Label = Resources.SetWordBackgroundColorBtn;
                this.SetBackgroundPictureBtn.Label = Resources.SetBackgroundPictureBtn;
                this.RibbonCollection.Label = Resources.RibbonCollection;
                this.Settings.Label = Resources.RibbonSettings;
                this.About.Label = Resources.RibbonAbout;
                this.ExampleBtn.Label = Resources.RibbonExamDocBtn;
            }
            catch (Exception ee)
            {
                // Reached only after InitRibbon has set _AppLogger, because InitRibbon is the only
                // caller shown.
                _AppLogger.Error(ee, "load ribbon language failed");
            }
        }

        /// <summary>
        /// Wired to RibbonWriting. It reads nothing from the document; it opens the QA chat page
        /// with the function id FUNC_ContentGeneration and pre-fills the input with
        /// "/content_generation:". AutoSendChat is not set here.
        /// </summary>
        public void ContentGenerationBtn_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                var systemTips = Resources.ContentGenerationSysTip;
                MyThisAddin.ActiveDocumentFuncIdChatSendtoAIPanel(new FuncIdChatSendToAIPanelArgs
                {
                    NavPageIdx = EnumNavPageIdx.PAGE_QaChat,
                    ChatFuncId = FUNCTION_ID.FUNC_ContentGeneration,
                    SystemTipText = "",
                    HasContent = false,
                    Content = null,
                    ChatInputText = "/content_generation:",
                });
            }
            catch (Exception ex)
            {
                // Only the stack trace string is logged, without the exception message or type;
                // most handlers below follow the same pattern.
                _AppLogger.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// Wired to RibbonContinuation. The selection, or the whole document when nothing is
        /// selected, is fetched only as a guard: an empty result aborts. The request itself carries
        /// no content and asks the panel to run one panel function with a "msg" argument, with
        /// AutoSendChat false.
        /// </summary>
        public void ArticleContinuationBtn_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                var chatInfo = MyThisAddin.GetFuncIdChatBaseInfo(FUNCTION_ID.FUNC_ArticleContinuation, "", EnumSelectionType.SelectionOrFullDocument);
                // Item2 of the returned tuple is the text to work on; other handlers use Item1 as
                // the system tip text.
                var content = chatInfo.Item2;
                if (string.IsNullOrEmpty(content))
                {
                    return;
                }
                MyThisAddin.ActiveDocumentFuncIdChatSendtoAIPanel(new FuncIdChatSendToAIPanelArgs
                {
                    NavPageIdx = EnumNavPageIdx.PAGE_Functions,
                    ChatFuncId = FUNCTION_ID.FUNC_ArticleContinuation,
                    SystemTipText = "",
                    HasContent = false,
                    Content = "",
                    ChatInputText = "",
                    InvokeAIPanelFunctions = new List<AiPanelFunctionDefine>
                    {
                        new AiPanelFunctionDefine
                        {
                            // Translate, proofreading and optimization reuse this same panel
                            // function id and differ only in their function id and the "msg"
                            // value.
                            FuncId = AIPanel_FUNCTION_ID.FUNC_NAV_PROOFREADING,
                            Args = new Dictionary<string, FuncArgFields>
                            {
                                { "msg",new FuncArgFields { ArgName="msg", ArgType= "string", ArgValue="call proofreading agent"} }
                            }
                        }
                    },
                    AutoSendChat = false,
                });
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// Expects a RibbonButton whose Tag is a NavFuncItemModel. Any other sender or tag returns
        /// silently. Otherwise the item's CustomPrompt is passed to the add-in's
        /// InvokeArticleOptimization, which bypasses the chat request used by the other handlers.
        /// </summary>
        public void ArticleOptimizationBtn_Click(object sender, RibbonControlEventArgs e)
        {
            RibbonButton rb = sender as RibbonButton;
            if (rb is null)
            {
                return;
            }
            var itemInfo = rb.Tag as NavFuncItemModel;
            if (itemInfo is null)
            {
                return;
            }

            var requiredByUser = itemInfo.CustomPrompt;
            // A null prompt is normalised to "" so InvokeArticleOptimization never receives null.
            if (string.IsNullOrEmpty(requiredByUser))
            {
                requiredByUser = "";
            }
            MyThisAddin.InvokeArticleOptimization(requiredByUser);
        }

        /// <summary>
        /// Wired to RibbonTranslate and built on the same pattern as the continuation handler. An
        /// empty selection or document aborts, and otherwise the panel is asked for its panel
        /// function with the msg "call translate agent".
        /// </summary>
        private void RibbonTranslate_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                var chatInfo = MyThisAddin.GetFuncIdChatBaseInfo(FUNCTION_ID.FUNC_ArticleTranslateCommon, "", EnumSelectionType.SelectionOrFullDocument);
                var content = chatInfo.Item2;
                if (string.IsNullOrEmpty(content))
                {
                    return;
                }
                MyThisAddin.ActiveDocumentFuncIdChatSendtoAIPanel(new FuncIdChatSendToAIPanelArgs
                {
                    NavPageIdx = EnumNavPageIdx.PAGE_Functions,
                    ChatFuncId = FUNCTION_ID.FUNC_ArticleTranslateCommon,
                        SystemTipText = "",
                        HasContent = false,
                        Content = "",
                        ChatInputText = "",
                        InvokeAIPanelFunctions = new List<AiPanelFunctionDefine>
                        {
                            new AiPanelFunctionDefine
                            {
                                FuncId = AIPanel_FUNCTION_ID.FUNC_NAV_PROOFREADING,
                                Args = new Dictionary<string, FuncArgFields>
                                {
                                    { "msg",new FuncArgFields { ArgName="msg", ArgType= "string", ArgValue="call translate agent"} }
                                }
                            }
                        },
                        AutoSendChat = false,
                    });
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// Wired to RibbonProofreading. It uses the same guard-then-invoke pattern, but reads text
        /// in the SelectionOrFullDocumentParagraphs mode rather than SelectionOrFullDocument.
        /// </summary>
        private void RibbonProofreading_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                var chatInfo = MyThisAddin.GetFuncIdChatBaseInfo(FUNCTION_ID.FUNC_ArticleProofreading, "", EnumSelectionType.SelectionOrFullDocumentParagraphs);
                var content = chatInfo.Item2;
                if (string.IsNullOrEmpty(content))
                {
                    return;
                }

                MyThisAddin.ActiveDocumentFuncIdChatSendtoAIPanel(new FuncIdChatSendToAIPanelArgs
                {
                    NavPageIdx = EnumNavPageIdx.PAGE_Functions,
                    ChatFuncId = FUNCTION_ID.FUNC_ArticleProofreading,
                    SystemTipText = "",
                    HasContent = false,
                    Content = "",
                    ChatInputText = "",
                    InvokeAIPanelFunctions = new List<AiPanelFunctionDefine>
                        {
                            new AiPanelFunctionDefine
                            {
                                FuncId = AIPanel_FUNCTION_ID.FUNC_NAV_PROOFREADING,
                                Args = new Dictionary<string, FuncArgFields>
                                {
                                    { "msg",new FuncArgFields { ArgName="msg", ArgType= "string", ArgValue="call proofreading agent"} }
                                }
                            }
                        },
                    AutoSendChat = false,
                });
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
        }


        /// <summary>
        /// Wired to RibbonOptimization. Like proofreading it reads text in paragraph mode, and it
        /// sends the msg "call article_optimization agent" with FUNC_ArticleOptimization as the
        /// chat function id.
        /// </summary>
        private void RibbonOptimization_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                var chatInfo = MyThisAddin.GetFuncIdChatBaseInfo(FUNCTION_ID.FUNC_ArticleOptimization, "", EnumSelectionType.SelectionOrFullDocumentParagraphs);
                var content = chatInfo.Item2;
                if (string.IsNullOrEmpty(content))
                {
                    return;
                }
                MyThisAddin.ActiveDocumentFuncIdChatSendtoAIPanel(new FuncIdChatSendToAIPanelArgs
                {
                    NavPageIdx = EnumNavPageIdx.PAGE_Functions,
                    ChatFuncId = FUNCTION_ID.FUNC_ArticleOptimization,
                    SystemTipText = "",
                    HasContent = false,
                    Content = "",
                    ChatInputText = "",
                    InvokeAIPanelFunctions = new List<AiPanelFunctionDefine>
                    {
                        new AiPanelFunctionDefine
                        {
                            FuncId = AIPanel_FUNCTION_ID.FUNC_NAV_PROOFREADING,
                            Args = new Dictionary<string, FuncArgFields>
                            {
                                { "msg",new FuncArgFields { ArgName="msg", ArgType= "string", ArgValue="call article_optimization agent"} }
                            }
                        }
                    },
                    AutoSendChat = false,
                });
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// Runs a template-based AI layout of the whole document. It checks that the document has
        /// text, makes sure at least one layout template exists, then picks one: the stored default
        /// if it is still present, otherwise the one the user chooses in a dialog. It records the
        /// choice, activates that template and auto-sends a FUNC_AiLayout_V2 request carrying the
        /// full text.
        /// </summary>
        public void OnekeyDocumentLayoutBtn_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                // FullDocument ignores any selection, so layout always covers the entire document.
                var chatInfo = MyThisAddin.GetFuncIdChatBaseInfo(FUNCTION_ID.FUNC_AiLayout, "", EnumSelectionType.FullDocument);
                var tipText = chatInfo.Item1;
                var content = chatInfo.Item2;
                if (string.IsNullOrEmpty(content))
                {
                    return;
                }

                // An empty template store is reset to the defaults first, so the check at the next
                // step only fails if the reset also produced nothing.
                if (MyThisAddin.MyWordFuncs.CountDocLayoutTemplates() < 1)
                {
                    MyThisAddin.MyWordFuncs.ResetDefaultLayoutTemplates();
                }
                var templates = MyThisAddin.MyWordFuncs.GetDocLayoutTemplates();
                if (templates == null || templates.Count == 0)
                {
                    MessageBox.Show(Resources.ArticleLayoutNoTemplates, Globals.ThisAddIn.GetAppTitle(),
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                // 使用默认样式
                var selectedTempalteId = string.Empty;
                // The default comes from the ini key AppSetting/DocLayoutDefaultTemplateId and
                // counts only if an existing template has that TemplateId. For example, a stored
                // "t2" with templates t1 and t2 skips the dialog, while a stored "t9" falls
                // through to the dialog.
                var defaultLayoutTemplateId = _AppCtx.IniOp.ReadString("AppSetting", "DocLayoutDefaultTemplateId", "");
                if (!string.IsNullOrEmpty(defaultLayoutTemplateId) && templates.Exists(t => t.TemplateId == defaultLayoutTemplateId))
                {
                    selectedTempalteId = defaultLayoutTemplateId;
                }
                if (string.IsNullOrEmpty(selectedTempalteId))
                {
                    selectedTempalteId = MyThisAddin.MyWordFuncs.ShowSelectLayoutTemplateDialogAndGetSelectedTemplate();
                }
                // An empty id means the dialog was dismissed without a choice, so nothing is sent.
                if (string.IsNullOrEmpty(selectedTempalteId))
                {
                    return;
                }
                // The id is remembered before the template is loaded, so it is kept even when
                // GetLayoutTemplate then returns null; FastDocumentLayoutBtn_Click reads it back
                // through GetLastLayoutTemplateId.
                MyThisAddin.MyWordFuncs.SetLastLayoutTemplateId(selectedTempalteId);
                var template = MyThisAddin.MyWordFuncs.GetLayoutTemplate(selectedTempalteId);
                if (template == null)
                {
                    MessageBox.Show(Resources.ArticleLayoutNoTemplateContent, Globals.ThisAddIn.GetAppTitle(),
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                // The active template is set before the auto-sent chat request is issued.
                MyThisAddin.MyWordFuncs.SetActiveDocLayoutTemplate(template);
                MyThisAddin.ActiveDocumentFuncIdChatSendtoAIPanel(new FuncIdChatSendToAIPanelArgs
                {
                    NavPageIdx = EnumNavPageIdx.PAGE_Functions,
                    ChatFuncId = FUNCTION_ID.FUNC_AiLayout_V2,
                    SystemTipText = tipText,
                    HasContent = true,
                    Content = content,
                    ChatInputText = "/ai_layout_v2: " + Resources.OnekeyLayoutChatText,
                    AutoSendChat = true,
                });
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// Repeats a layout with the last remembered template id without reading the document or
        /// showing a dialog. It targets the DocLayout page with the literal content "layout" and
        /// passes the id in ExtendArgs under "id". Errors go to the console, not the logger.
        /// </summary>
        public void FastDocumentLayoutBtn_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                // This can be whatever GetLastLayoutTemplateId returns when no layout has run yet;
                // it is forwarded unchecked.
                var selectedTempalteId = MyThisAddin.MyWordFuncs.GetLastLayoutTemplateId();
                MyThisAddin.ActiveDocumentFuncIdChatSendtoAIPanel(new FuncIdChatSendToAIPanelArgs
                {
                    NavPageIdx = EnumNavPageIdx.PAGE_DocLayout,
                    ChatFuncId = FUNCTION_ID.FUNC_None,
                    SystemTipText = "",
                    HasContent = true,
                    Content = "layout",
                    ChatInputText = "",
                    AutoSendChat = true,

                    ExtendArgs = new Dictionary<string, object>()
                    {
                        {"id", selectedTempalteId }
                    }
                });
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Wired to RibbonLayout. It opens the template edit page with the placeholder content
        /// "Content" and the same "/ai_layout_v2: " input as the one-key layout, auto-sent, without
        /// reading the document.
        /// </summary>
        public void DocumentLayoutManagerBtn_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                MyThisAddin.ActiveDocumentFuncIdChatSendtoAIPanel(new FuncIdChatSendToAIPanelArgs
                {
                    NavPageIdx = EnumNavPageIdx.PAGE_DocLayoutTemplateEdit,
                    ChatFuncId = FUNCTION_ID.FUNC_AiLayout_V2,
                    SystemTipText = "",
                    HasContent = true,
                    Content = "Content",
                    ChatInputText = "/ai_layout_v2: " + Resources.OnekeyLayoutChatText,
                    AutoSendChat = true
                });
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
        }


        /// <summary>
        /// Uses the same Tag contract as ArticleOptimizationBtn_Click: a RibbonButton carrying a
        /// NavFuncItemModel. It always proofreads with FUNC_AIProofreading and appends the item's
        /// CustomPrompt, or "" when there is none.
        /// </summary>
        public void AIProofreadinSubMenus_Click(object sender, RibbonControlEventArgs e)
        {
            RibbonButton rb = sender as RibbonButton;
            if (rb is null)
            {
                return;
            }
            var itemInfo = rb.Tag as NavFuncItemModel;
            if (itemInfo is null)
            {
                return;
            }

            var requiredByUser = itemInfo.CustomPrompt;
            if (string.IsNullOrEmpty(requiredByUser))
            {
                requiredByUser = "";
            }
            AIProofreadingDocument(FUNCTION_ID.FUNC_AIProofreading, requiredByUser);
        }

        /// <summary>
        /// Accepts only FUNC_ArticleProofreading and FUNC_AIProofreading; any other id shows a
        /// message box and stops. The selection or whole document becomes the content, and the chat
        /// input is a per-id prefix followed by the user requirement. For example,
        /// FUNC_AIProofreading with "check dates" yields "/ai_proofreading1:check dates",
        /// auto-sent.
        /// </summary>
        private void AIProofreadingDocument(FUNCTION_ID functionId, string requiredContent)
        {
            try
            {
                if (functionId != FUNCTION_ID.FUNC_ArticleProofreading && functionId != FUNCTION_ID.FUNC_AIProofreading)
                {
                    MessageBox.Show(string.Format("functionId:{0} is not supported.", functionId), "AI Proofreading failed.", MessageBoxButtons.OK, MessageBoxIcon.Information);

                    return;
                }

                var systemTips = Resources.AIProofreadingSysTip;
                // The resource system tip goes in, and the tip text to send comes back as Item1.
                var chatInfo = MyThisAddin.GetFuncIdChatBaseInfo(functionId, systemTips, EnumSelectionType.SelectionOrFullDocument);
                var tipText = chatInfo.Item1;
                var content = chatInfo.Item2;
                if (string.IsNullOrEmpty(content))
                {
                    return;
                }

                // The two accepted ids map to two distinct prefixes, so the receiver can tell the
                // modes apart.
                var chatInputText = functionId == FUNCTION_ID.FUNC_ArticleProofreading ? "/ai_proofreading:" : "/ai_proofreading1:";
                if (!string.IsNullOrEmpty(requiredContent))
                {
                    chatInputText += requiredContent;
                }

                MyThisAddin.ActiveDocumentFuncIdChatSendtoAIPanel(new FuncIdChatSendToAIPanelArgs
                {
                    NavPageIdx = EnumNavPageIdx.PAGE_Functions,
                    ChatFuncId = functionId,
                    SystemTipText = tipText,
                    HasContent = true,
                    Content = content,
                    ChatInputText = chatInputText,
                    AutoSendChat = true
                });
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// Sends the selection, or the whole document, for translation with a free-form
        /// instruction. The system tip is two resource strings joined together. The prompt is
        /// trimmed and appended to "/article_translate:", so "  to English " becomes
        /// "/article_translate:to English". A null prompt makes Trim throw, and the catch logs it.
        /// </summary>
        private void TranslateWithPrompt(string promptText, bool autoSend)
        {
            try
            {
                var systemTips = Resources.TranslateSysTip + Resources.TranslateSysTip1;
                // In this C# literal "\\r\\n" is the four characters backslash, r, backslash, n,
                // so escaped line breaks stored as text in the resources become real newlines.
                systemTips = systemTips.Trim().Replace("\\r\\n", Environment.NewLine);
                promptText = promptText.Trim();
                var chatInfo = MyThisAddin.GetFuncIdChatBaseInfo(FUNCTION_ID.FUNC_ArticleTranslateCommon, systemTips, EnumSelectionType.SelectionOrFullDocument);
                var tipText = chatInfo.Item1;
                var content = chatInfo.Item2;
                if (string.IsNullOrEmpty(content))
                {
                    return;
                }
                // An empty instruction turns off auto-send, so a request with no instruction is
                // never sent by itself.
                if (string.IsNullOrEmpty(promptText))
                {
                    autoSend = false;
                }
                MyThisAddin.ActiveDocumentFuncIdChatSendtoAIPanel(new FuncIdChatSendToAIPanelArgs
                {
                    NavPageIdx = EnumNavPageIdx.PAGE_Functions,
                    ChatFuncId = FUNCTION_ID.FUNC_ArticleTranslateCommon,
                    SystemTipText = tipText,
                    HasContent = true,
                    Content = content,
                    ChatInputText = "/article_translate:" + promptText,
                    AutoSendChat = autoSend,
                });
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// Summarises the selection or the whole document. It appends the user's custom prompt,
        /// read from the ini key UserCustom/ContentSummaryPrompt, to "/content_summary:" and
        /// auto-sends the request. A missing prompt leaves the bare prefix.
        /// </summary>
        public void ContentSummaryBtn_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                var systemTips = Resources.ContentSummarySysTip;
                var chatInfo = MyThisAddin.GetFuncIdChatBaseInfo(FUNCTION_ID.FUNC_ContentSummary, systemTips, EnumSelectionType.SelectionOrFullDocument);
                var tipText = chatInfo.Item1;
                var content = chatInfo.Item2;
                if (string.IsNullOrEmpty(content))
                {
                    return;
                }
                // ReadEncodedString's extra out value is discarded; only the returned string
                // matters, and null becomes "" below.
                var prompt = _AppCtx.IniOp.ReadEncodedString("UserCustom", "ContentSummaryPrompt", out _);
                if (string.IsNullOrEmpty(prompt))
                {
                    prompt = "";
                }
                MyThisAddin.ActiveDocumentFuncIdChatSendtoAIPanel(new FuncIdChatSendToAIPanelArgs
                {
                    NavPageIdx = EnumNavPageIdx.PAGE_Functions,
                    ChatFuncId = FUNCTION_ID.FUNC_ContentSummary,
                    SystemTipText = tipText,
                    HasContent = true,
                    Content = content,
                    ChatInputText = "/content_summary:" + prompt,
                    AutoSendChat = true
                });
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// Same flow as the content summary, but it always reads the full document and takes its
        /// custom prompt from UserCustom/WeeklyReportPrompt.
        /// </summary>
        public void WeeklyReportBtn_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                var systemTips = Resources.WeeklyReportSysTip;
                var chatInfo = MyThisAddin.GetFuncIdChatBaseInfo(FUNCTION_ID.FUNC_WeeklyReportAsst, systemTips, EnumSelectionType.FullDocument);
                var tipText = chatInfo.Item1;
                var content = chatInfo.Item2;
                if (string.IsNullOrEmpty(content))
                {
                    return;
                }
                var prompt = _AppCtx.IniOp.ReadEncodedString("UserCustom", "WeeklyReportPrompt", out _);
                if (string.IsNullOrEmpty(prompt))
                {
                    prompt = "";
                }
                MyThisAddin.ActiveDocumentFuncIdChatSendtoAIPanel(new FuncIdChatSendToAIPanelArgs
                {
                    NavPageIdx = EnumNavPageIdx.PAGE_Functions,
                    ChatFuncId = FUNCTION_ID.FUNC_WeeklyReportAsst,
                    SystemTipText = tipText,
                    HasContent = true,
                    Content = content,
                    ChatInputText = "/weekly_report:" + prompt,
                    AutoSendChat = true
                });
            }
            catch (Exception ex)
            {
                // Unlike its siblings, this passes the whole exception and a message to the logger
                // rather than only the stack trace.
                _AppLogger.Error(ex, "weeklyreport error");
            }
        }

        /// <summary>
        /// Same flow as the content summary, using the selection or the whole document, the custom
        /// prompt from UserCustom/MeetingSummaryPrompt and the prefix "/meeting_summary:".
        /// </summary>
        public void MeetingSummaryBtn_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                var systemTips = Resources.MeetingSummarySysTip;
                var chatInfo = MyThisAddin.GetFuncIdChatBaseInfo(FUNCTION_ID.FUNC_MeetingNotesAgent, systemTips, EnumSelectionType.SelectionOrFullDocument);
                var tipText = chatInfo.Item1;
                var content = chatInfo.Item2;
                if (string.IsNullOrEmpty(content))
                {
                    return;
                }
                var prompt = _AppCtx.IniOp.ReadEncodedString("UserCustom", "MeetingSummaryPrompt", out _);
                if (string.IsNullOrEmpty(prompt))
                {
                    prompt = "";
                }
                MyThisAddin.ActiveDocumentFuncIdChatSendtoAIPanel(new FuncIdChatSendToAIPanelArgs
                {
                    NavPageIdx = EnumNavPageIdx.PAGE_Functions,
                    ChatFuncId = FUNCTION_ID.FUNC_MeetingNotesAgent,
                    SystemTipText = tipText,
                    HasContent = true,
                    Content = content,
                    ChatInputText = "/meeting_summary:" + prompt,
                    AutoSendChat = true
                });
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// Starts an image-to-text chat without reading the document. It sends the vision function
        /// id with a resource system tip and input text, and asks the panel to run
        /// FUNC_SEND_FILES_CLICKED with no arguments.
        /// </summary>
        public void Image2TextBtn_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                var systemTips = Resources.Image2TextSysTip;
                var imageToText = Resources.AttachmentImage2Text;
                MyThisAddin.ActiveDocumentFuncIdChatSendtoAIPanel(new FuncIdChatSendToAIPanelArgs
                {
                    NavPageIdx = EnumNavPageIdx.PAGE_Functions,
                    ChatFuncId = FUNCTION_ID.FUNC_GPT_VISION_ChatImages,
                    SystemTipText = systemTips,
                    HasContent = false,
                    Content = null,
                    ChatInputText = "/image_to_text:" + imageToText,
                    InvokeAIPanelFunctions = new List<AiPanelFunctionDefine>
                    {
                        new AiPanelFunctionDefine
                        {
                            FuncId = AIPanel_FUNCTION_ID.FUNC_SEND_FILES_CLICKED,
                        }
                    },
                });
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// Shared Click handler for the five buttons in the CharacterTranslate menu; the button's
        /// Tag string selects the function. The three conversions carry no arguments, and the two
        /// quote swaps carry find and replace arguments. An unknown tag is logged at Information
        /// level and nothing is sent. A sender that is not a RibbonButton makes the cast throw, and
        /// the catch logs it.
        /// </summary>
        public void CharactersOptGallery_ButtonClick(object sender, RibbonControlEventArgs e)
        {
            try
            {
                var clickButton = (RibbonButton)sender;
                if (clickButton.Tag == null)
                {
                    return;
                }
                var tag = clickButton.Tag.ToString();
                if (string.IsNullOrEmpty(tag))
                {
                    return;
                }
                var systemTips = "";
                var chatInputText = "";
                FUNCTION_ID functionId = FUNCTION_ID.FUNC_None;

                // The dictionary starts empty and stays so for every branch except the two quote
                // swaps.
                Dictionary<string, FuncArgFields> args = new Dictionary<string, FuncArgFields>();
                if (tag == "char_cn2en")
                {
                    chatInputText = Resources.FuncChinesePunctuationToEnglishTip;
                    functionId = FUNCTION_ID.FUNC_ChinesePunctuationToEnglish;// 15
                }
                else if (tag == "char_en2cn")
                {
                    chatInputText = Resources.FuncEnglishPunctuationToChineseTip;
                    functionId = FUNCTION_ID.FUNC_EnglishPunctuationToChinese; // 16
                }
                else if (tag == "del_invisible")
                {
                    chatInputText = Resources.FuncReplaceInvisibleCharactersTip;
                    functionId = FUNCTION_ID.FUNC_Replace_InvisibleCharacters; // 17
                }
                else if (tag == "char_cndouble2cnsingle")
                {
                    // Swaps Chinese double curly quotes for single ones through
                    // FUNC_Inside_Replace. The resource format string takes find as {0} and
                    // replace as {1} for the chat text, and the same pair is sent as typed
                    // arguments.
                    string find = "“”";
                    string replace = "‘’";
                    chatInputText = string.Format(Resources.FuncWordBatchFindAndReplace, find, replace);
                    functionId = FUNCTION_ID.FUNC_Inside_Replace;
                    args.Add("find", new FuncArgFields { ArgName = "find", ArgType = "string", ArgValue = find, ArgDesc = "要替换的字符" });
                    args.Add("replace", new FuncArgFields { ArgName = "replace", ArgType = "string", ArgValue = replace, ArgDesc = "替换后的字符" });
                }
                else if (tag == "char_cnsingle2cndouble")
                {
                    // The mirror image of the previous branch: single curly quotes become double
                    // ones.
                    string find = "‘’";
                    string replace = "“”";
                    chatInputText = string.Format(Resources.FuncWordBatchFindAndReplace, find, replace);
                    functionId = FUNCTION_ID.FUNC_Inside_Replace;
                    args.Add("find", new FuncArgFields { ArgName = "find", ArgType = "string", ArgValue = find, ArgDesc = "要替换的字符" });
                    args.Add("replace", new FuncArgFields { ArgName = "replace", ArgType = "string", ArgValue = replace, ArgDesc = "替换后的字符" });
                }
                else
                {
                    _AppLogger.Information("unknown func name:" + tag);
                    return;
                }

                // The metadata names the client-side function the panel should run. Args start as
                // null and are filled only when the branch added entries, so most tags send no
                // argument map at all.
                var funcMeta = new FuncIdChatSendtoAIPanelMetaData()
                {
                    ClientExpectFunction = new FunctionDefine
                    {
                        FuncId = functionId,
                        FunctionName = "",
                        Args = null,
                    },
                };

                if (args.Count > 0)
                {
                    funcMeta.ClientExpectFunction.Args = args;
                }

                // Goes to the QA chat page with no document content and is auto-sent.
                MyThisAddin.ActiveDocumentFuncIdChatSendtoAIPanel(new FuncIdChatSendToAIPanelArgs
                {
                    NavPageIdx = EnumNavPageIdx.PAGE_QaChat,
                    ChatFuncId = functionId,
                    SystemTipText = systemTips,
                    HasContent = false,
                    Content = null,
                    ChatInputText = chatInputText,
                    AutoSendChat = true,
                    MetaData = funcMeta,
                });
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// Requests a column break relative to a table through client metadata. It always sends
        /// position 0, which its description says means before the table, and tableIndex -1, and is
        /// auto-sent on the Functions page.
        /// </summary>
        public void InsertColumnBreakBeforeTableBtn_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                var tipText = "";
                var chatInputText = Resources.FuncTip_4;
                var functionId = FUNCTION_ID.FUNC_InsertColumnBreakBeforeTable;
                Dictionary<string, FuncArgFields> args = new Dictionary<string, FuncArgFields>()
                {
                    { "position",new FuncArgFields { ArgName="position", ArgType= "int", ArgValue=0, ArgDesc= "position: 0: before table，1: after table"} },
                    { "tableIndex",new FuncArgFields { ArgName="tableIndex", ArgType= "int", ArgValue=-1, ArgDesc= "table index"} }
                };
                var funcMeta = new FuncIdChatSendtoAIPanelMetaData()
                {
                    ClientExpectFunction = new FunctionDefine
                    {
                        FuncId = functionId,
                        FunctionName = "",
                        Args = args,
                    },
                };

                MyThisAddin.ActiveDocumentFuncIdChatSendtoAIPanel(new FuncIdChatSendToAIPanelArgs
                {
                    NavPageIdx = EnumNavPageIdx.PAGE_Functions,
                    ChatFuncId = functionId,
                    SystemTipText = tipText,
                    HasContent = false,
                    Content = null,
                    ChatInputText = chatInputText,
                    AutoSendChat = true,
                    MetaData = funcMeta,
                });
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// Built on the same template as the following table handlers: a resource chat text, one
        /// function id, metadata without arguments, no document content and auto-send on the
        /// Functions page.
        /// </summary>
        public void RepeatTableHeaderBtn_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                var tipText = "";
                var chatInputText = Resources.FuncTip_9;
                var functionId = FUNCTION_ID.FUNC_RepeatTableHeader;
                var funcMeta = new FuncIdChatSendtoAIPanelMetaData()
                {
                    ClientExpectFunction = new FunctionDefine
                    {
                        FuncId = functionId,
                        FunctionName = "",
                        Args = null,
                    },
                };

                MyThisAddin.ActiveDocumentFuncIdChatSendtoAIPanel(new FuncIdChatSendToAIPanelArgs
                {
                    NavPageIdx = EnumNavPageIdx.PAGE_Functions,
                    ChatFuncId = functionId,
                    SystemTipText = tipText,
                    HasContent = false,
                    Content = null,
                    ChatInputText = chatInputText,
                    AutoSendChat = true,
                    MetaData = funcMeta,
                });
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// Same template as RepeatTableHeaderBtn_Click, with FUNC_SelectAllTables and its own
        /// resource text.
        /// </summary>
        public void SelectAllTablesBtn_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                var tipText = "";
                var chatInputText = Resources.FuncTip_12;
                var functionId = FUNCTION_ID.FUNC_SelectAllTables;
                var funcMeta = new FuncIdChatSendtoAIPanelMetaData()
                {
                    ClientExpectFunction = new FunctionDefine
                    {
                        FuncId = functionId,
                        FunctionName = "",
                        Args = null,
                    },
                };

                MyThisAddin.ActiveDocumentFuncIdChatSendtoAIPanel(new FuncIdChatSendToAIPanelArgs
                {
                    NavPageIdx = EnumNavPageIdx.PAGE_Functions,
                    ChatFuncId = functionId,
                    SystemTipText = tipText,
                    HasContent = false,
                    Content = null,
                    ChatInputText = chatInputText,
                    AutoSendChat = true,
                    MetaData = funcMeta,
                });
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// Same template, with FUNC_RemoveTableLastBlankPage.
        /// </summary>
        public void RemoveTableRemoveLastBlankPage_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                var tipText = "";
                var chatInputText = Resources.FuncTip_13;
                var functionId = FUNCTION_ID.FUNC_RemoveTableLastBlankPage;
                var funcMeta = new FuncIdChatSendtoAIPanelMetaData()
                {
                    ClientExpectFunction = new FunctionDefine
                    {
                        FuncId = functionId,
                        FunctionName = "",
                        Args = null,
                    },
                };

                MyThisAddin.ActiveDocumentFuncIdChatSendtoAIPanel(new FuncIdChatSendToAIPanelArgs
                {
                    NavPageIdx = EnumNavPageIdx.PAGE_Functions,
                    ChatFuncId = functionId,
                    SystemTipText = tipText,
                    HasContent = false,
                    Content = null,
                    ChatInputText = chatInputText,
                    AutoSendChat = true,
                    MetaData = funcMeta,
                });
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// Same template, except that a resource system tip is also sent alongside
        /// FUNC_CellInsertPicture.
        /// </summary>
        public void CellInsertPictureBtn_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                var tipText = Resources.FuncCellInsertPictureSysTip;
                var chatInputText = Resources.FuncTip_14;
                var functionId = FUNCTION_ID.FUNC_CellInsertPicture;
                var funcMeta = new FuncIdChatSendtoAIPanelMetaData()
                {
                    ClientExpectFunction = new FunctionDefine
                    {
                        FuncId = functionId,
                        FunctionName = "",
                        Args = null,
                    },
                };

                MyThisAddin.ActiveDocumentFuncIdChatSendtoAIPanel(new FuncIdChatSendToAIPanelArgs
                {
                    NavPageIdx = EnumNavPageIdx.PAGE_Functions,
                    ChatFuncId = functionId,
                    SystemTipText = tipText,
                    HasContent = false,
                    Content = null,
                    ChatInputText = chatInputText,
                    AutoSendChat = true,
                    MetaData = funcMeta,
                });
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// Same template, using FUNC_AutoDocument and an empty system tip.
        /// </summary>
        public void TablesAutoDocumentBtn_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                var chatInputText = Resources.FuncTablesAutoDocumentTip;
                var functionId = FUNCTION_ID.FUNC_AutoDocument;
                var funcMeta = new FuncIdChatSendtoAIPanelMetaData()
                {
                    ClientExpectFunction = new FunctionDefine
                    {
                        FuncId = functionId,
                        FunctionName = "",
                        Args = null,
                    },
                };

                MyThisAddin.ActiveDocumentFuncIdChatSendtoAIPanel(new FuncIdChatSendToAIPanelArgs
                {
                    NavPageIdx = EnumNavPageIdx.PAGE_Functions,
                    ChatFuncId = functionId,
                    SystemTipText = "",
                    HasContent = false,
                    Content = null,
                    ChatInputText = chatInputText,
                    AutoSendChat = true,
                    MetaData = funcMeta,
                });
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// Shared handler for the RemoveFormatsGallery buttons. Their designer tags are numeric
        /// strings such as "6" or "3". Enum.TryParse accepts a numeric string even when no member
        /// has that value, so each tag becomes whichever FUNCTION_ID has that underlying number.
        /// The switch then decides whether it is handled, and tags that fail to parse send nothing.
        /// </summary>
        public void RemoveFormatsGallery_ButtonClick(object sender, RibbonControlEventArgs e)
        {
            try
            {
                // The cast throws for a sender that is not a RibbonButton, and the catch logs it;
                // a non-string Tag becomes null and is ignored at the next check.
                string tag = ((RibbonButton)sender).Tag as string;

                if (tag != null && Enum.TryParse(tag, out FUNCTION_ID id))
                {
                    string systemTips = "";
                    string chatInputText = "";
                    Dictionary<string, FuncArgFields> args = null;
                    switch (id)
                    {
                        case FUNCTION_ID.FUNC_RemoveBlankLines:
                            {
                                chatInputText = Resources.FuncTip_6;
                                break;
                            }
                        case FUNCTION_ID.FUNC_RemoveFormattingSelection:
                            {
                                chatInputText = Resources.FuncTip_7;
                                break;
                            }
                        case FUNCTION_ID.FUNC_DisableHyperlinks:
                            {
                                chatInputText = Resources.FuncTip_5;
                                break;
                            }
                        // The only case in this handler that sends arguments: both enable and
                        // globalset are false.
                        case FUNCTION_ID.FUNC_AutoCheckSpellingGrammer:
                            {
                                chatInputText = Resources.FuncTip_3;
                                args = new Dictionary<string, FuncArgFields>()
                                {
                                    {"enable", new FuncArgFields{ ArgName="enable",ArgType= "bool", ArgValue=false, ArgDesc="check grammar"} },
                                    {"globalset", new FuncArgFields{ ArgName="globalset",ArgType= "bool", ArgValue=false, ArgDesc="check spelling"} }
                                };
                                break;
                            }
                        case FUNCTION_ID.FUNC_Remove_Header_Footer_Line:
                            {
                                chatInputText = Resources.FuncTip_8;
                                break;
                            }
                        // Covers defined ids outside this gallery and undefined numeric values
                        // alike: the id is logged and nothing is sent.
                        default:
                            {
                                _AppLogger.Information(string.Format("unknown func id:{0}", id));
                                return;
                            }
                    }
                    var funcMeta = new FuncIdChatSendtoAIPanelMetaData()
                    {
                        ClientExpectFunction = new FunctionDefine
                        {
                            FuncId = id,
                            FunctionName = "",
                            Args = args,
                        },
                    };
                    // Results go to the QA chat page, auto-sent, with the chosen id both as the
                    // chat function and as the client function.
                    MyThisAddin.ActiveDocumentFuncIdChatSendtoAIPanel(new FuncIdChatSendToAIPanelArgs
                    {
                        NavPageIdx = EnumNavPageIdx.PAGE_QaChat,
                        ChatFuncId = id,
                        SystemTipText = systemTips,
                        HasContent = false,
                        Content = null,
                        ChatInputText = chatInputText,
                        AutoSendChat = true,
                        MetaData = funcMeta,
                    });
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// Handles the two background buttons, whose tags "10" and "11" parse to FUNCTION_ID
        /// values. Only the colour and picture ids are accepted; any other parsed id returns
        /// without logging. Casting a null sender yields null, which the first check catches.
        /// </summary>
        public void BackgroundSetGallery_ButtonClick(object sender, RibbonControlEventArgs e)
        {
            try
            {
                RibbonButton button = (RibbonButton)sender;
                if (button == null || button.Tag == null)
                {
                    return;
                }

                string tag = button.Tag as string;

                if (tag != null && Enum.TryParse(tag, out FUNCTION_ID id))
                {
                    string systemTips = "";
                    string chatInputText = "";
                    if (id == FUNCTION_ID.FUNC_Background_Set_Word_Background_Color)
                    {
                        chatInputText = Resources.FuncTip_10;
                    }
                    else if (id == FUNCTION_ID.FUNC_Background_Set_Word_Background_Picture)
                    {
                        chatInputText = Resources.FuncSetBackgroundPictureTip;
                    }
                    else
                    {
                        return;
                    }

                    var funcMeta = new FuncIdChatSendtoAIPanelMetaData()
                    {
                        ClientExpectFunction = new FunctionDefine
                        {
                            FuncId = id,
                            FunctionName = "",
                            Args = null,
                        },
                    };
                    MyThisAddin.ActiveDocumentFuncIdChatSendtoAIPanel(new FuncIdChatSendToAIPanelArgs
                    {
                        NavPageIdx = EnumNavPageIdx.PAGE_QaChat,
                        ChatFuncId = id,
                        SystemTipText = systemTips,
                        HasContent = false,
                        Content = null,
                        ChatInputText = chatInputText,
                        AutoSendChat = true,
                        MetaData = funcMeta,
                    });
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// Wired to the Settings button. It opens the settings page and asks the panel to run
        /// FUNC_NAV_SETTING with page_index set to the basic settings page. There is no try/catch
        /// here, so any exception reaches the ribbon event.
        /// </summary>
        public void MnuSettingBtn_Click(object sender, RibbonControlEventArgs e)
        {
            var settingsPageFunctions = new List<AiPanelFunctionDefine>
            {
                new AiPanelFunctionDefine
                {
                    FuncId=AIPanel_FUNCTION_ID.FUNC_NAV_SETTING,
                    Args = new Dictionary<string, FuncArgFields>
                    {
                        {
                            "page_index", new FuncArgFields{ ArgValue = CyroTra.Controls.EnumSettingPageIdx.Settting_BasicSetting, }
                        }
                    }
                }
            };

            MyThisAddin.ActiveDocumentFuncIdChatSendtoAIPanel(new FuncIdChatSendToAIPanelArgs
            {
                NavPageIdx = EnumNavPageIdx.PAGE_Setting,
                ChatFuncId = FUNCTION_ID.FUNC_NavSetting,
                SystemTipText = "",
                HasContent = false,
                Content = "",
                ChatInputText = "",
                InvokeAIPanelFunctions = settingsPageFunctions
            });
        }

        public void ContactUsBtn_Click(object sender, RibbonControlEventArgs e)
        {
            // Wired to the About button. The dialog needs _AppCtx, so InitRibbon must have run;
            // ShowDialog blocks the handler until the form is closed.
            CyroTra.WinFormUI.FormAbout form = new CyroTra.WinFormUI.FormAbout(_AppCtx, _AppLogger, _AppCtx.AppLanguage);
            form.ShowDialog();
        }

        /// <summary>
        /// Opens a throwaway copy of the readme document from UserProgramDataDir, so the stored
        /// original is never edited. The copy gets a random temp name such as
        /// PellaRia_&lt;random&gt;.docx.
        /// </summary>
        private void ExampleBtn_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                var randomTxt = Path.GetRandomFileName();
                var destFilePath = Path.Combine(Path.GetTempPath(), "PellaRia_" + randomTxt + ".docx");
                // A name collision is unlikely, but any existing file is deleted first because
                // File.Copy without overwrite throws when the target exists.
                if (File.Exists(destFilePath))
                {
                    CyroTra.Common.TryDeleteFile(destFilePath);
                }
                // If the delete did not remove the file, the copy is skipped and the existing file
                // at that path is opened instead.
                if (!File.Exists(destFilePath))
                {
                    File.Copy(Path.Combine(_AppCtx.UserProgramDataDir, "OfficeAI_Readme.docx"), destFilePath);
                }
                _WordApp.Documents.Open(destFilePath);

            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
        }

        private void PanelShowBtn_Click(object sender, RibbonControlEventArgs e)
        {
            // The lock serialises re-entrant clicks, so the flag is set before the pane is created
            // or toggled.
            lock (this)
            {
                this.MyThisAddin.IsOnlyActiveOnce = true;
                this.MyThisAddin.InitAndShowHideItemCustomPane(true);
            }
        }

        private void HighlightCellToggleBtn_Click(object sender, RibbonControlEventArgs e)
        {

        }

        private void GenderFastTypeBtn_Click(object sender, RibbonControlEventArgs e)
        {
            Dictionary<string, string> labelValues = new Dictionary<string, string>
            {
                { "1", "男" },
                { "2", "女" }
            };
        }

        private void TickCrossFastTypeBtn_Click(object sender, RibbonControlEventArgs e)
        {
            Dictionary<string, string> labelValues = new Dictionary<string, string>
            {
                { "1", "√" },
                { "2", "×" }
            };
        }

        private void YesNoFastTypeGallery_ButtonClick(object sender, RibbonControlEventArgs e)
        {
            Dictionary<string, string> labelValues = new Dictionary<string, string>();
            string Unqi = "";
            RibbonButton button = sender as RibbonButton;
            if (button == null)
                return;

            if (button.Tag == null) { return; }
            switch (button.Tag.ToString())
            {
                case "1":
                    labelValues.Add("1", "是");
                    labelValues.Add("2", "否");
                    Unqi = "TypeYesNo";
                    break;
                case "2":
                    labelValues.Add("1", "现金");
                    labelValues.Add("2", "信用卡");
                    labelValues.Add("3", "借记卡");
                    labelValues.Add("4", "支付宝");
                    labelValues.Add("5", "微信支付");
                    labelValues.Add("6", "其它");
                    Unqi = "TypePayMode";
                    break;
                case "3":
                    labelValues.Add("1", "S");
                    labelValues.Add("2", "M");
                    labelValues.Add("3", "L");
                    labelValues.Add("4", "XL");
                    Unqi = "TypeSize";
                    break;
                case "4":
                    labelValues.Add("1", "初级");
                    labelValues.Add("2", "中级");
                    labelValues.Add("3", "高级");
                    Unqi = "TypeLevelRating";
                    break;

                default:
                    Unqi = string.Empty;
                    break;

            }
            if (Unqi != string.Empty)
            {
            }
        }

        private void ExtractRemoveTxtGallery_ButtonClick(object sender, RibbonControlEventArgs e)
        {
        }

        private void RoundSplitBtn_Click(object sender, RibbonControlEventArgs e)
        {

        }

        private void RoundUpBtn_Click(object sender, RibbonControlEventArgs e)
        {
        }

        private void RoundDownBtn_Click(object sender, RibbonControlEventArgs e)
        {
        }

        private void RoundBankersBtn_Click(object sender, RibbonControlEventArgs e)
        {
        }

        private void RoundIntBtn_Click(object sender, RibbonControlEventArgs e)
        {
        }

        private void RoundStripIntBtn_Click(object sender, RibbonControlEventArgs e)
        {
        }

        private void TestBtn_Click(object sender, RibbonControlEventArgs e)
        {
            var userLogin = new CyroTra.Views.UserMachineIdLogin(MyThisAddin.AppServiceProvider);
            // The active Word window's handle becomes the owner handle of the dialog window; a
            // null handle makes .Value throw.
            int?rawHWND = MyThisAddin.Application.ActiveWindow.Hwnd;
            var wpfWin = new CyroTra.Controls.CustomDialogWindow(userLogin, new System.IntPtr(rawHWND.Value));
            wpfWin.Title = "Setting";
        }

        /// <summary>
        /// Designer-style construction: every control is created through the factory, layout is
        /// suspended, labels, images, sizes, tags and Click handlers are set, then the tab is added
        /// and layout resumed. Notable wiring: RibbonLayout calls DocumentLayoutManagerBtn_Click,
        /// RibbonWriting calls ContentGenerationBtn_Click, RibbonContinuation calls
        /// ArticleContinuationBtn_Click, Settings calls MnuSettingBtn_Click and About calls
        /// ContactUsBtn_Click. The gallery handlers depend on the Tag strings set here. RibbonType
        /// "Microsoft.Word.Document" attaches the ribbon to Word document windows.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabCalnoMex = this.Factory.CreateRibbonTab();
            this.robotGroup = this.Factory.CreateRibbonGroup();
            this.PanelShowBtn = this.Factory.CreateRibbonButton();
            this.mainGroup = this.Factory.CreateRibbonGroup();
            this.RibbonProofreading = this.Factory.CreateRibbonButton();
            this.RibbonOptimization = this.Factory.CreateRibbonButton();
            this.RibbonLayout = this.Factory.CreateRibbonButton();
            this.RibbonContinuation = this.Factory.CreateRibbonButton();
            this.RibbonWriting = this.Factory.CreateRibbonButton();
            this.RibbonTranslate = this.Factory.CreateRibbonButton();
            this.RibbonToolbox = this.Factory.CreateRibbonMenu();
            this.ContentSummaryBtn = this.Factory.CreateRibbonButton();
            this.WeeklyReportBtn = this.Factory.CreateRibbonButton();
            this.MeetingSummaryBtn = this.Factory.CreateRibbonButton();
            this.CharacterTranslate = this.Factory.CreateRibbonMenu();
            this.CharEn2CnBtn = this.Factory.CreateRibbonButton();
            this.CharCn2EnBtn = this.Factory.CreateRibbonButton();
            this.CnDoubleDot2CnSingleDotBtn = this.Factory.CreateRibbonButton();
            this.CnSingleDot2CnDoubleDotBtn = this.Factory.CreateRibbonButton();
            this.DelInVisibleChatBtn = this.Factory.CreateRibbonButton();
            this.RemoveFormatsGallery = this.Factory.CreateRibbonMenu();
            this.RemoveExtraBlankLinesBtn = this.Factory.CreateRibbonButton();
            this.RemoveSelectionFormatBtn = this.Factory.CreateRibbonButton();
            this.RemoveAutoFormatHyperLinksBtn = this.Factory.CreateRibbonButton();
            this.CheckGrammarAndSpellingBtn = this.Factory.CreateRibbonButton();
            this.RemoveHeaderFooterLineBtn = this.Factory.CreateRibbonButton();
            this.TableOperation = this.Factory.CreateRibbonMenu();
            this.InsertColumnBreakBeforeTableBtn = this.Factory.CreateRibbonButton();
            this.RepeatTableHeaderBtn = this.Factory.CreateRibbonButton();
            this.SelectAllTablesBtn = this.Factory.CreateRibbonButton();
            this.RemoveTableRemoveLastBlankPage = this.Factory.CreateRibbonButton();
            this.CellInsertPictureBtn = this.Factory.CreateRibbonButton();
            this.TablesAutoDocumentBtn = this.Factory.CreateRibbonButton();
            this.BackgroundSetGallery = this.Factory.CreateRibbonMenu();
            this.SetWordBackgroundColorBtn = this.Factory.CreateRibbonButton();
            this.SetBackgroundPictureBtn = this.Factory.CreateRibbonButton();
            this.RibbonCollection = this.Factory.CreateRibbonButton();
            this.settingsGroup = this.Factory.CreateRibbonGroup();
            this.Settings = this.Factory.CreateRibbonButton();
            this.About = this.Factory.CreateRibbonButton();
            this.ExampleBtn = this.Factory.CreateRibbonButton();
            this.TestBtn = this.Factory.CreateRibbonButton();
            this.OnekeyLayoutBtn = this.Factory.CreateRibbonButton();
            this.FastLayoutBtn = this.Factory.CreateRibbonButton();
            this.LayoutManagerBtn = this.Factory.CreateRibbonButton();
            this.EnableContomTraBtn = this.Factory.CreateRibbonButton();
            this.tabCalnoMex.SuspendLayout();
            this.robotGroup.SuspendLayout();
            this.mainGroup.SuspendLayout();
            this.settingsGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabCalnoMex
            // 
            this.tabCalnoMex.Groups.Add(this.robotGroup);
            this.tabCalnoMex.Groups.Add(this.mainGroup);
            this.tabCalnoMex.Groups.Add(this.settingsGroup);
            this.tabCalnoMex.Label = "OfficeAI";
            this.tabCalnoMex.Name = "tabCalnoMex";
            // 
            // robotGroup
            // 
            this.robotGroup.Items.Add(this.PanelShowBtn);
            this.robotGroup.Name = "robotGroup";
            // 
            // PanelShowBtn
            // 
            this.PanelShowBtn.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.PanelShowBtn.Image = Properties.CommonResources.ribbon_robot;
            this.PanelShowBtn.Label = "右侧面板";
            this.PanelShowBtn.Name = "PanelShowBtn";
            this.PanelShowBtn.ShowImage = true;
            this.PanelShowBtn.Click += new RibbonControlEventHandler(this.PanelShowBtn_Click);
            // 
            // mainGroup
            // 
            this.mainGroup.Items.Add(this.RibbonProofreading);
            this.mainGroup.Items.Add(this.RibbonOptimization);
            this.mainGroup.Items.Add(this.RibbonLayout);
            this.mainGroup.Items.Add(this.RibbonContinuation);
            this.mainGroup.Items.Add(this.RibbonWriting);
            this.mainGroup.Items.Add(this.RibbonTranslate);
            this.mainGroup.Items.Add(this.RibbonToolbox);
            this.mainGroup.Items.Add(this.RibbonCollection);
            this.mainGroup.Name = "mainGroup";
            // 
            // RibbonProofreading
            // 
            this.RibbonProofreading.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.RibbonProofreading.Image = Properties.CommonResources.ribbon_proofreading;
            this.RibbonProofreading.Label = "校对";
            this.RibbonProofreading.Name = "RibbonProofreading";
            this.RibbonProofreading.ShowImage = true;
            this.RibbonProofreading.Click += new RibbonControlEventHandler(this.RibbonProofreading_Click);
            // 
            // RibbonOptimization
            // 
            this.RibbonOptimization.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.RibbonOptimization.Image = Properties.CommonResources.ribbon_optimization;
            this.RibbonOptimization.Label = "润色";
            this.RibbonOptimization.Name = "RibbonOptimization";
            this.RibbonOptimization.ShowImage = true;
            this.RibbonOptimization.Click += new RibbonControlEventHandler(this.RibbonOptimization_Click);
            // 
            // RibbonLayout
            // 
            this.RibbonLayout.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.RibbonLayout.Image = Properties.CommonResources.ribbon_layout;
            this.RibbonLayout.Label = "排版";
            this.RibbonLayout.Name = "RibbonLayout";
            this.RibbonLayout.ShowImage = true;
            this.RibbonLayout.Click += new RibbonControlEventHandler(this.DocumentLayoutManagerBtn_Click);
            // 
            // RibbonContinuation
            // 
            this.RibbonContinuation.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.RibbonContinuation.Image = Properties.CommonResources.ribbon_continuation;
            this.RibbonContinuation.Label = "续写";
            this.RibbonContinuation.Name = "RibbonContinuation";
            this.RibbonContinuation.ShowImage = true;
            this.RibbonContinuation.Click += new RibbonControlEventHandler(this.ArticleContinuationBtn_Click);
            // 
            // RibbonWriting
            // 
            this.RibbonWriting.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.RibbonWriting.Image = Properties.CommonResources.ribbon_writing;
            this.RibbonWriting.Label = "写作";
            this.RibbonWriting.Name = "RibbonWriting";
            this.RibbonWriting.ShowImage = true;
            this.RibbonWriting.Click += new RibbonControlEventHandler(this.ContentGenerationBtn_Click);
            // 
            // RibbonTranslate
            // 
            this.RibbonTranslate.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.RibbonTranslate.Image = Properties.CommonResources.ribbon_translate;
            this.RibbonTranslate.Label = "翻译";
            this.RibbonTranslate.Name = "RibbonTranslate";
            this.RibbonTranslate.ShowImage = true;
            this.RibbonTranslate.Click += new RibbonControlEventHandler(this.RibbonTranslate_Click);
            // 
            // RibbonToolbox
            // 
            this.RibbonToolbox.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.RibbonToolbox.Image = Properties.CommonResources.ribbon_toolbox;
            this.RibbonToolbox.Items.Add(this.ContentSummaryBtn);
            this.RibbonToolbox.Items.Add(this.WeeklyReportBtn);
            this.RibbonToolbox.Items.Add(this.MeetingSummaryBtn);
            this.RibbonToolbox.Items.Add(this.CharacterTranslate);
            this.RibbonToolbox.Items.Add(this.RemoveFormatsGallery);
            this.RibbonToolbox.Items.Add(this.TableOperation);
            this.RibbonToolbox.Items.Add(this.BackgroundSetGallery);
            this.RibbonToolbox.Label = "工具箱";
            this.RibbonToolbox.Name = "RibbonToolbox";
            this.RibbonToolbox.ShowImage = true;
            // 
            // ContentSummaryBtn
            // 
            this.ContentSummaryBtn.Label = "总结提炼";
            this.ContentSummaryBtn.Name = "ContentSummaryBtn";
            this.ContentSummaryBtn.ShowImage = true;
            this.ContentSummaryBtn.Click += new RibbonControlEventHandler(this.ContentSummaryBtn_Click);
            // 
            // WeeklyReportBtn
            // 
            this.WeeklyReportBtn.Label = "周报助手";
            this.WeeklyReportBtn.Name = "WeeklyReportBtn";
            this.WeeklyReportBtn.ShowImage = true;
            this.WeeklyReportBtn.Click += new RibbonControlEventHandler(this.WeeklyReportBtn_Click);
            // 
            // MeetingSummaryBtn
            // 
            this.MeetingSummaryBtn.Label = "会议纪要";
            this.MeetingSummaryBtn.Name = "MeetingSummaryBtn";
            this.MeetingSummaryBtn.ShowImage = true;
            this.MeetingSummaryBtn.Click += new RibbonControlEventHandler(this.MeetingSummaryBtn_Click);
            // 
            // CharacterTranslate
            // 
            this.CharacterTranslate.Items.Add(this.CharEn2CnBtn);
            this.CharacterTranslate.Items.Add(this.CharCn2EnBtn);
            this.CharacterTranslate.Items.Add(this.CnDoubleDot2CnSingleDotBtn);
            this.CharacterTranslate.Items.Add(this.CnSingleDot2CnDoubleDotBtn);
            this.CharacterTranslate.Items.Add(this.DelInVisibleChatBtn);
            this.CharacterTranslate.Label = "字符转换";
            this.CharacterTranslate.Name = "CharacterTranslate";
            this.CharacterTranslate.ShowImage = true;
            this.CharacterTranslate.Tag = "CharactersOptGallery_Label";
            // 
            // CharEn2CnBtn
            // 
            this.CharEn2CnBtn.Label = "英文标点转中文";
            this.CharEn2CnBtn.Name = "CharEn2CnBtn";
            this.CharEn2CnBtn.ShowImage = true;
            this.CharEn2CnBtn.Tag = "char_en2cn";
            this.CharEn2CnBtn.Click += new RibbonControlEventHandler(this.CharactersOptGallery_ButtonClick);
            // 
            // CharCn2EnBtn
            // 
            this.CharCn2EnBtn.Label = "中文标点转英文";
            this.CharCn2EnBtn.Name = "CharCn2EnBtn";
            this.CharCn2EnBtn.ShowImage = true;
            this.CharCn2EnBtn.Tag = "char_cn2en";
            this.CharCn2EnBtn.Click += new RibbonControlEventHandler(this.CharactersOptGallery_ButtonClick);
            // 
            // CnDoubleDot2CnSingleDotBtn
            // 
            this.CnDoubleDot2CnSingleDotBtn.Label = "“ --> '";
            this.CnDoubleDot2CnSingleDotBtn.Name = "CnDoubleDot2CnSingleDotBtn";
            this.CnDoubleDot2CnSingleDotBtn.ShowImage = true;
            this.CnDoubleDot2CnSingleDotBtn.Tag = "char_cndouble2cnsingle";
            this.CnDoubleDot2CnSingleDotBtn.Click += new RibbonControlEventHandler(this.CharactersOptGallery_ButtonClick);
            // 
            // CnSingleDot2CnDoubleDotBtn
            // 
            this.CnSingleDot2CnDoubleDotBtn.Label = "“ --> \"";
            this.CnSingleDot2CnDoubleDotBtn.Name = "CnSingleDot2CnDoubleDotBtn";
            this.CnSingleDot2CnDoubleDotBtn.ShowImage = true;
            this.CnSingleDot2CnDoubleDotBtn.Tag = "char_cnsingle2cndouble";
            this.CnSingleDot2CnDoubleDotBtn.Click += new RibbonControlEventHandler(this.CharactersOptGallery_ButtonClick);
            // 
            // DelInVisibleChatBtn
            // 
            this.DelInVisibleChatBtn.Label = "幽灵字符转空格";
            this.DelInVisibleChatBtn.Name = "DelInVisibleChatBtn";
            this.DelInVisibleChatBtn.ShowImage = true;
            this.DelInVisibleChatBtn.Tag = "del_invisible";
            this.DelInVisibleChatBtn.Click += new RibbonControlEventHandler(this.CharactersOptGallery_ButtonClick);
            // 
            // RemoveFormatsGallery
            // 
            this.RemoveFormatsGallery.Items.Add(this.RemoveExtraBlankLinesBtn);
            this.RemoveFormatsGallery.Items.Add(this.RemoveSelectionFormatBtn);
            this.RemoveFormatsGallery.Items.Add(this.RemoveAutoFormatHyperLinksBtn);
            this.RemoveFormatsGallery.Items.Add(this.CheckGrammarAndSpellingBtn);
            this.RemoveFormatsGallery.Items.Add(this.RemoveHeaderFooterLineBtn);
            this.RemoveFormatsGallery.Label = "一键删除";
            this.RemoveFormatsGallery.Name = "RemoveFormatsGallery";
            this.RemoveFormatsGallery.ShowImage = true;
            this.RemoveFormatsGallery.Tag = "RemoveFormatsGallery_Label";
            // 
            // RemoveExtraBlankLinesBtn
            // 
            this.RemoveExtraBlankLinesBtn.Label = "删除多余空行";
            this.RemoveExtraBlankLinesBtn.Name = "RemoveExtraBlankLinesBtn";
            this.RemoveExtraBlankLinesBtn.ShowImage = true;
            this.RemoveExtraBlankLinesBtn.Tag = "6";
            this.RemoveExtraBlankLinesBtn.Click += new RibbonControlEventHandler(this.RemoveFormatsGallery_ButtonClick);
            // 
            // RemoveSelectionFormatBtn
            // 
            this.RemoveSelectionFormatBtn.Label = "去除选中内容格式";
            this.RemoveSelectionFormatBtn.Name = "RemoveSelectionFormatBtn";
            this.RemoveSelectionFormatBtn.ShowImage = true;
            this.RemoveSelectionFormatBtn.Tag = "7";
            this.RemoveSelectionFormatBtn.Click += new RibbonControlEventHandler(this.RemoveFormatsGallery_ButtonClick);
            // 
            // RemoveAutoFormatHyperLinksBtn
            // 
            this.RemoveAutoFormatHyperLinksBtn.Label = "去超链接识别";
            this.RemoveAutoFormatHyperLinksBtn.Name = "RemoveAutoFormatHyperLinksBtn";
            this.RemoveAutoFormatHyperLinksBtn.ShowImage = true;
            this.RemoveAutoFormatHyperLinksBtn.Tag = "5";
            this.RemoveAutoFormatHyperLinksBtn.Click += new RibbonControlEventHandler(this.RemoveFormatsGallery_ButtonClick);
            // 
            // CheckGrammarAndSpellingBtn
            // 
            this.CheckGrammarAndSpellingBtn.Label = "消除下划波浪线";
            this.CheckGrammarAndSpellingBtn.Name = "CheckGrammarAndSpellingBtn";
            this.CheckGrammarAndSpellingBtn.ShowImage = true;
            this.CheckGrammarAndSpellingBtn.Tag = "3";
            this.CheckGrammarAndSpellingBtn.Click += new RibbonControlEventHandler(this.RemoveFormatsGallery_ButtonClick);
            // 
            // RemoveHeaderFooterLineBtn
            // 
            this.RemoveHeaderFooterLineBtn.Label = "去除页眉横线";
            this.RemoveHeaderFooterLineBtn.Name = "RemoveHeaderFooterLineBtn";
            this.RemoveHeaderFooterLineBtn.ShowImage = true;
            this.RemoveHeaderFooterLineBtn.Tag = "8";
            this.RemoveHeaderFooterLineBtn.Click += new RibbonControlEventHandler(this.RemoveFormatsGallery_ButtonClick);
            // 
            // TableOperation
            // 
            this.TableOperation.Items.Add(this.InsertColumnBreakBeforeTableBtn);
            this.TableOperation.Items.Add(this.RepeatTableHeaderBtn);
            this.TableOperation.Items.Add(this.SelectAllTablesBtn);
            this.TableOperation.Items.Add(this.RemoveTableRemoveLastBlankPage);
            this.TableOperation.Items.Add(this.CellInsertPictureBtn);
            this.TableOperation.Items.Add(this.TablesAutoDocumentBtn);
            this.TableOperation.Label = "表格处理";
            this.TableOperation.Name = "TableOperation";
            this.TableOperation.ShowImage = true;
            // 
            // InsertColumnBreakBeforeTableBtn
            // 
            this.InsertColumnBreakBeforeTableBtn.Label = "前面插入光标";
            this.InsertColumnBreakBeforeTableBtn.Name = "InsertColumnBreakBeforeTableBtn";
            this.InsertColumnBreakBeforeTableBtn.ShowImage = true;
            this.InsertColumnBreakBeforeTableBtn.Click += new RibbonControlEventHandler(this.InsertColumnBreakBeforeTableBtn_Click);
            // 
            // RepeatTableHeaderBtn
            // 
            this.RepeatTableHeaderBtn.Label = "跨页显示标题";
            this.RepeatTableHeaderBtn.Name = "RepeatTableHeaderBtn";
            this.RepeatTableHeaderBtn.ShowImage = true;
            this.RepeatTableHeaderBtn.Click += new RibbonControlEventHandler(this.RepeatTableHeaderBtn_Click);
            // 
            // SelectAllTablesBtn
            // 
            this.SelectAllTablesBtn.Label = "全选表格";
            this.SelectAllTablesBtn.Name = "SelectAllTablesBtn";
            this.SelectAllTablesBtn.ShowImage = true;
            this.SelectAllTablesBtn.Click += new RibbonControlEventHandler(this.SelectAllTablesBtn_Click);
            // 
            // RemoveTableRemoveLastBlankPage
            // 
            this.RemoveTableRemoveLastBlankPage.Label = "删除空白页";
            this.RemoveTableRemoveLastBlankPage.Name = "RemoveTableRemoveLastBlankPage";
            this.RemoveTableRemoveLastBlankPage.ShowImage = true;
            this.RemoveTableRemoveLastBlankPage.Click += new RibbonControlEventHandler(this.RemoveTableRemoveLastBlankPage_Click);
            // 
            // CellInsertPictureBtn
            // 
            this.CellInsertPictureBtn.Label = "插入图片";
            this.CellInsertPictureBtn.Name = "CellInsertPictureBtn";
            this.CellInsertPictureBtn.ShowImage = true;
            this.CellInsertPictureBtn.Click += new RibbonControlEventHandler(this.CellInsertPictureBtn_Click);
            // 
            // TablesAutoDocumentBtn
            // 
            this.TablesAutoDocumentBtn.Label = "自动调整";
            this.TablesAutoDocumentBtn.Name = "TablesAutoDocumentBtn";
            this.TablesAutoDocumentBtn.ShowImage = true;
            this.TablesAutoDocumentBtn.Click += new RibbonControlEventHandler(this.TablesAutoDocumentBtn_Click);
            // 
            // BackgroundSetGallery
            // 
            this.BackgroundSetGallery.Items.Add(this.SetWordBackgroundColorBtn);
            this.BackgroundSetGallery.Items.Add(this.SetBackgroundPictureBtn);
            this.BackgroundSetGallery.Label = "背景设置";
            this.BackgroundSetGallery.Name = "BackgroundSetGallery";
            this.BackgroundSetGallery.ShowImage = true;
            // 
            // SetWordBackgroundColorBtn
            // 
            this.SetWordBackgroundColorBtn.Label = "设置背景颜色";
            this.SetWordBackgroundColorBtn.Name = "SetWordBackgroundColorBtn";
            this.SetWordBackgroundColorBtn.ShowImage = true;
            this.SetWordBackgroundColorBtn.Tag = "10";
            this.SetWordBackgroundColorBtn.Click += new RibbonControlEventHandler(this.BackgroundSetGallery_ButtonClick);
            // 
            // SetBackgroundPictureBtn
            // 
            this.SetBackgroundPictureBtn.Label = "插入背景图片";
            this.SetBackgroundPictureBtn.Name = "SetBackgroundPictureBtn";
            this.SetBackgroundPictureBtn.ShowImage = true;
            this.SetBackgroundPictureBtn.Tag = "11";
            this.SetBackgroundPictureBtn.Click += new RibbonControlEventHandler(this.BackgroundSetGallery_ButtonClick);
            // 
            // RibbonCollection
            // 
            this.RibbonCollection.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.RibbonCollection.Image = Properties.CommonResources.ribbon_collect;
            this.RibbonCollection.Label = "我的收藏";
            this.RibbonCollection.Name = "RibbonCollection";
            this.RibbonCollection.ShowImage = true;
            this.RibbonCollection.Visible = false;
            // 
            // settingsGroup
            // 
            this.settingsGroup.Items.Add(this.Settings);
            this.settingsGroup.Items.Add(this.About);
            this.settingsGroup.Items.Add(this.ExampleBtn);
            this.settingsGroup.Items.Add(this.TestBtn);
            this.settingsGroup.Name = "settingsGroup";
            // 
            // Settings
            // 
            this.Settings.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.Settings.Image = Properties.CommonResources.ribbon_settings;
            this.Settings.Label = "设置";
            this.Settings.Name = "Settings";
            this.Settings.ShowImage = true;
            this.Settings.Click += new RibbonControlEventHandler(this.MnuSettingBtn_Click);
            // 
            // About
            // 
            this.About.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.About.Image = Properties.CommonResources.ribbon_contact;
            this.About.Label = "关于";
            this.About.Name = "About";
            this.About.ShowImage = true;
            this.About.Click += new RibbonControlEventHandler(this.ContactUsBtn_Click);
            // 
            // ExampleBtn
            // 
            this.ExampleBtn.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.ExampleBtn.Image = Properties.CommonResources.ribbon_example;
            this.ExampleBtn.Label = "示例文档";
            this.ExampleBtn.Name = "ExampleBtn";
            this.ExampleBtn.ShowImage = true;
            this.ExampleBtn.Click += new RibbonControlEventHandler(this.ExampleBtn_Click);
            // 
            // TestBtn
            // 
            this.TestBtn.Label = "TestButton";
            this.TestBtn.Name = "TestBtn";
            this.TestBtn.Visible = false;
            this.TestBtn.Click += new RibbonControlEventHandler(this.TestBtn_Click);
            // 
            // OnekeyLayoutBtn
            // 
            this.OnekeyLayoutBtn.Label = "";
            this.OnekeyLayoutBtn.Name = "OnekeyLayoutBtn";
            // 
            // FastLayoutBtn
            // 
            this.FastLayoutBtn.Label = "";
            this.FastLayoutBtn.Name = "FastLayoutBtn";
            // 
            // LayoutManagerBtn
            // 
            this.LayoutManagerBtn.Label = "";
            this.LayoutManagerBtn.Name = "LayoutManagerBtn";
            // 
            // EnableContomTraBtn
            // 
            this.EnableContomTraBtn.Label = "自定义翻译";
            this.EnableContomTraBtn.Name = "EnableContomTraBtn";
            this.EnableContomTraBtn.ShowImage = true;
            // 
            // RibbonPellaRiaV2
            // 
            this.Name = "RibbonPellaRiaV2";
            this.RibbonType = "Microsoft.Word.Document";
            this.Tabs.Add(this.tabCalnoMex);
            this.Load += new RibbonUIEventHandler(this.RibbonPellaRiaV2_Load);
            this.tabCalnoMex.ResumeLayout(false);
            this.tabCalnoMex.PerformLayout();
            this.robotGroup.ResumeLayout(false);
            this.robotGroup.PerformLayout();
            this.mainGroup.ResumeLayout(false);
            this.mainGroup.PerformLayout();
            this.settingsGroup.ResumeLayout(false);
            this.settingsGroup.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
