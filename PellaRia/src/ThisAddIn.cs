using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using CyroTra;
using CyroTra.Services;
using Microsoft.Office.Tools;
using PellaRia.Properties;

namespace PellaRia
{
    /// <summary>
    /// The add-in object that Word creates. Startup builds the services in the order their
    /// constructors need (they read Globals.ThisAddIn.Application), hands the Word service to the
    /// shared AI pane and initialises the ribbon.
    /// </summary>
    public partial class ThisAddIn
    {
        /// <summary>The longest document text a ribbon job sends to the pane (the pane's input limit).</summary>
        private const int ChatContentMaxLength = 4096 * 32;

        public AppServiceProvider AppServiceProvider { get; private set; }
        public WordFunctions MyWordFuncs { get; private set; }
        public bool IsOnlyActiveOnce { get; set; }

        private readonly Dictionary<int, CustomTaskPane> _TaskPanes = new Dictionary<int, CustomTaskPane>();

        private void ThisAddIn_Startup(object sender, EventArgs e)
        {
            var addin = System.Reflection.Assembly.GetExecutingAssembly();
            var appCtx = new AppBaseCtx("Word", Application.Version, true, addin.GetName().Version.ToString(), System.IO.Path.GetDirectoryName(addin.Location));
            // The Word service reads the signed-in user's menus, so it shares the pane's user manager.
            var userMgr = new UserManager(appCtx);
            MyWordFuncs = new WordFunctions(appCtx);
            var wordService = new OfficeWordService(appCtx, MyWordFuncs, userMgr);
            AppServiceProvider = new AppServiceProvider(appCtx, new WordCommonOfficeService(appCtx, MyWordFuncs, wordService), userMgr);
            MyWordFuncs.MacroFunctionExecuted += MyWordFuncs_MacroFunctionExecuted;
            Globals.Ribbons.RibbonPellaRiaV2.InitRibbon(AppServiceProvider.UserManager);
        }

        private void ThisAddIn_Shutdown(object sender, EventArgs e)
        {
        }

        public string GetAppTitle()
        {
            return Resources.AppTitle;
        }

        /// <summary>
        /// Shows or hides the AI pane of the active window, creating it on first use.
        /// </summary>
        public void InitAndShowHideItemCustomPane(bool show)
        {
            GetActiveWindowPane().Visible = show;
        }

        /// <summary>
        /// Shows the active window's pane and hands the message to it: every pane receives the
        /// event and keeps only the messages with its own TaskPaneID.
        /// </summary>
        public void ActiveDocumentFuncIdChatSendtoAIPanel(FuncIdChatSendToAIPanelArgs args)
        {
            var pane = GetActiveWindowPane();
            pane.Visible = true;
            args.TaskPaneID = pane.Title + Application.ActiveWindow.Hwnd;
            AppServiceProvider.SendToAIPanel(args);
        }

        private CustomTaskPane GetActiveWindowPane()
        {
            int hwnd = Application.ActiveWindow.Hwnd;
            if (!_TaskPanes.TryGetValue(hwnd, out CustomTaskPane pane))
            {
                string title = Resources.UniversalAssistant;
                var ui = new CyroTra.MainWindowUI(AppServiceProvider, EnumConversationSceneId.WordNormalChat.ToString(), new IntPtr(hwnd), title + hwnd);
                var host = new UserControl();
                host.Controls.Add(new ElementHost { Dock = DockStyle.Fill, Child = ui });
                pane = CustomTaskPanes.Add(host, title, Application.ActiveWindow);
                pane.Width = 420;
                _TaskPanes[hwnd] = pane;
            }
            return pane;
        }

        /// <summary>
        /// Reads the text a ribbon job works on: Item1 is the system tip to send with it, Item2
        /// the text of the selection or document (empty after telling the user why it could not
        /// be used, which stops the job).
        /// </summary>
        public (string, string) GetFuncIdChatBaseInfo(FUNCTION_ID funcId, string sysTip, EnumSelectionType selectionType = EnumSelectionType.SelectionOrFullDocument)
        {
            string content = MyWordFuncs.GetWordSelectionPlainText(selectionType, ChatContentMaxLength, out string errMsg);
            if (!string.IsNullOrEmpty(errMsg))
            {
                MessageBox.Show(errMsg, GetAppTitle(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return (sysTip, "");
            }
            return (sysTip, content);
        }

        /// <summary>
        /// Polishes the selection or the document: the pane opens on the functions page and is
        /// asked for the optimization agent, with the user's own requirement as its input.
        /// </summary>
        public void InvokeArticleOptimization(string prompt)
        {
            var chatInfo = GetFuncIdChatBaseInfo(FUNCTION_ID.FUNC_ArticleOptimization, "", EnumSelectionType.SelectionOrFullDocumentParagraphs);
            if (string.IsNullOrEmpty(chatInfo.Item2))
            {
                return;
            }
            ActiveDocumentFuncIdChatSendtoAIPanel(new FuncIdChatSendToAIPanelArgs
            {
                NavPageIdx = EnumNavPageIdx.PAGE_Functions,
                ChatFuncId = FUNCTION_ID.FUNC_ArticleOptimization,
                SystemTipText = chatInfo.Item1,
                HasContent = false,
                Content = "",
                ChatInputText = prompt,
                InvokeAIPanelFunctions = new List<AiPanelFunctionDefine>
                {
                    new AiPanelFunctionDefine
                    {
                        FuncId = AIPanel_FUNCTION_ID.FUNC_NAV_PROOFREADING,
                        Args = new Dictionary<string, FuncArgFields>
                        {
                            { "msg", new FuncArgFields { ArgName = "msg", ArgType = "string", ArgValue = "call article_optimization agent" } }
                        }
                    }
                },
                AutoSendChat = false,
            });
        }

        private void MyWordFuncs_MacroFunctionExecuted(object sender, MacrosExecutedEventArgs e)
        {
            AppServiceProvider.AppCtx.AppLogger.Information("Macro callback {DataType}: {Data}", e.DataType, e.Data);
        }

        #region VSTO generated code

        private void InternalStartup()
        {
            this.Startup += new System.EventHandler(ThisAddIn_Startup);
            this.Shutdown += new System.EventHandler(ThisAddIn_Shutdown);
        }

        #endregion
    }
}
