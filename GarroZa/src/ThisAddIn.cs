using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using CyroTra;
using Microsoft.Office.Tools;
using Excel = Microsoft.Office.Interop.Excel;

namespace GarroZa
{
    /// <summary>
    /// The add-in object that Excel creates. Startup builds the services in the order their
    /// constructors need (they read Globals.ThisAddIn.Application), hands the Excel service to the
    /// shared AI pane and initialises the ribbon.
    /// </summary>
    public partial class ThisAddIn
    {
        public AppServiceProvider AppServiceProvider { get; private set; }
        public ExcelFunctions MyExcelFuncs { get; private set; }
        public RangeHelper MyRangeHelper { get; private set; }
        public bool IsOnlyActiveOnce { get; set; }

        private OfficeExcelService _ExcelService;
        private AddInUtilities _AddInUtilities;
        private readonly HighLightCellsArgs _HighLightArgs = new HighLightCellsArgs();
        private readonly Dictionary<int, CustomTaskPane> _TaskPanes = new Dictionary<int, CustomTaskPane>();

        private void ThisAddIn_Startup(object sender, EventArgs e)
        {
            var addin = System.Reflection.Assembly.GetExecutingAssembly();
            var appCtx = new AppBaseCtx("Excel", Application.Version, true, addin.GetName().Version.ToString(), System.IO.Path.GetDirectoryName(addin.Location));
            MyRangeHelper = new RangeHelper(appCtx.AppLogger);
            MyExcelFuncs = new ExcelFunctions(appCtx, MyRangeHelper);
            _ExcelService = new OfficeExcelService(appCtx, MyExcelFuncs, MyRangeHelper);
            AppServiceProvider = new AppServiceProvider(appCtx, new ExcelCommonOfficeService(appCtx, MyExcelFuncs, MyRangeHelper, _ExcelService));
            MyExcelFuncs.MacroFunctionExecuted += MyExcelFuncs_MacroFunctionExecuted;
            Application.SheetSelectionChange += Application_SheetSelectionChange;
            Globals.Ribbons.RibbonGarroZaV2.InitRibbon();
        }

        private void ThisAddIn_Shutdown(object sender, EventArgs e)
        {
            Application.SheetSelectionChange -= Application_SheetSelectionChange;
        }

        /// <summary>
        /// Exposes AddInUtilities to VBA (Application.COMAddIns("GarroZa").Object), which the undo
        /// workbook and the inserted macro code call back through.
        /// </summary>
        protected override object RequestComAddInAutomationService()
        {
            return _AddInUtilities ?? (_AddInUtilities = new AddInUtilities());
        }

        /// <summary>
        /// Shows or hides the AI pane of the active window, creating it on first use.
        /// </summary>
        public void InitAndShowHideItemCustomPane(bool show)
        {
            GetActiveWindowPane().Visible = show;
        }

        public void ShowFormulasChatQAWindow()
        {
            InitAndShowHideItemCustomPane(true);
        }

        /// <summary>
        /// Shows the active window's pane and hands the message to it: every pane receives the
        /// event and keeps only the messages with its own TaskPaneID.
        /// </summary>
        public void ActiveWorkbookFuncIdChatSendtoAIPanel(FuncIdChatSendToAIPanelArgs args)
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
                string title = Properties.Resources.ShowPanelBtnLabel;
                var ui = new CyroTra.MainWindowUI(AppServiceProvider, EnumConversationSceneId.ExcelFormulas.ToString(), new IntPtr(hwnd), title + hwnd);
                var host = new UserControl();
                host.Controls.Add(new ElementHost { Dock = DockStyle.Fill, Child = ui });
                pane = CustomTaskPanes.Add(host, title);
                pane.Width = 420;
                _TaskPanes[hwnd] = pane;
            }
            return pane;
        }

        public void SetHighlightStatus(bool isShow)
        {
            _HighLightArgs.IsShow = isShow;
            if (isShow)
                MyExcelFuncs.ShowHighLight(Application.ActiveSheet, Application.Selection as Excel.Range, _HighLightArgs);
            else
                MyExcelFuncs.HideHighLight(_HighLightArgs);
        }

        private void Application_SheetSelectionChange(object sh, Excel.Range target)
        {
            if (_HighLightArgs.IsShow)
                MyExcelFuncs.ShowHighLight(sh as Excel.Worksheet, target, _HighLightArgs);
        }

        /// <summary>
        /// Opens the highlight settings; a changed colour or style is applied to the current
        /// selection at once when highlighting is on.
        /// </summary>
        public void HighlightCellSetting()
        {
            var dlgCtx = new HighlightCellDlgContext
            {
                HighlightCellColor = _HighLightArgs.Color,
                HighlightCellShowStyle = _HighLightArgs.ShowStyle
            };
            dlgCtx.PostProcessEvent += (s, e) =>
            {
                MyExcelFuncs.HideHighLight(_HighLightArgs);
                _HighLightArgs.Color = dlgCtx.HighlightCellColor;
                _HighLightArgs.ShowStyle = dlgCtx.HighlightCellShowStyle;
                if (_HighLightArgs.IsShow)
                    SetHighlightStatus(true);
            };
            new WinFormUI.FrmHighLightCellSetting(AppServiceProvider.AppCtx, dlgCtx).ShowDialog();
        }

        public void LoadUndoManager()
        {
            MyExcelFuncs.EnsureXlamLoaded();
        }

        public void Chatpanel_BackupManagerBtnClicked(object sender, EventArgs e)
        {
            _ExcelService.RestoreBackupHistoryBtn_Click();
        }

        private void MyExcelFuncs_MacroFunctionExecuted(object sender, MacrosExecutedEventArgs e)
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
