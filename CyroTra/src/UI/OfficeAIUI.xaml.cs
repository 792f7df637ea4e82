/*
 * Builds the whole visual tree in code and keeps references to the controls that the other parts
 * of the class use. InitializeComponent adds each page to MainGrid without a row, so all pages
 * share one cell and are drawn in the order added, with later pages on top. The chatting page has
 * two rows: the top menu bar sits in the Auto row, and the normal chat, writing square,
 * text-to-image and formulas grids all sit in the Star row. Each page is stacked with AddGridRow,
 * which gives every element its own new row. Event handlers are attached as controls are created,
 * so they take effect as soon as the tree exists.
 */
using MdXaml;
using Newtonsoft.Json;
using CyroTra.Controls;
using CyroTra.DataModels;
using CyroTra.Helpers;
using CyroTra.UI.UiModels;
using CyroTra.UI.UiUtils;
using OfficeAIServiceDataModels;
using QRCoder;
using Serilog;
using Serilog.Events;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;

namespace CyroTra.UI
{
    /// <summary>
    /// OfficeAIUI 的交互逻辑
    /// </summary>
    public partial class OfficeAIUI : UserControl
    {
        #region 界面元素
        /// <summary>
        /// Set to this at the start of InitializeComponent.
        /// </summary>
        internal OfficeAIUI userControl;
        /// <summary>
        /// Becomes the control's Content; every page is a direct child sharing its single cell.
        /// </summary>
        internal Grid MainGrid;
        internal Grid LoadingPage;
        internal Grid WelcomePage;
        internal StackPanel LogoInfo;
        internal Image LogoImg;
        internal TextBlock LogoTitleTxb;
        internal TextBlock logoTextTxb;
        internal TextBlock logoVersionTxb;
        internal Button LoginWithWechatBtn;
        internal Button LoginWithGMailBtn;
        internal StackPanel LoginWithUserMachineIdPanel;
        internal ComboBox ServerListComboBox;
        internal Button AddServerBtn;
        internal Button RemoveServerBtn;
        internal TextBox MachineIdTxb;
        internal TextBox UserNameTxb;
        internal Button LoginWithUserMachineIdBtn;
        internal CheckBox IAgreeChk;
        /// <summary>
        /// Both agreement links use the same NavigateUri_Click handler.
        /// </summary>
        internal Hyperlink SoftwareAgreementHL;
        internal Hyperlink PrivacyPolicyHL;
        internal Grid LogingPage;
        internal Grid WeChatLoginPage;
        internal Image WechatLoginQrcodeImg;
        internal Grid GmailLoginPage;
        internal TextBlock GmailLoginLinkTxb;
        internal TextBlock GmailLoginFailedTipTxb;
        /// <summary>
        /// Row 0 is Auto for TopMenuBarAreaGrid; row 1 is Star and holds the four mode grids on top
        /// of each other.
        /// </summary>
        internal Grid ChatingPage;
        internal Grid TopMenuBarAreaGrid;
        internal RadioButton NormalChatingRadioBtn;
        internal RadioButton FormulasChatingRadioBtn;
        internal RadioButton Text2ImageChatingRadioBtn;
        internal RadioButton WritingSquareRadioBtn;
        internal Button ShowContextMnuBtn;
        /// <summary>
        /// Attached to ShowContextMnuBtn as its ContextMenu, with handlers for settings, history,
        /// what's new, personal center, about, caches, logout and the call test.
        /// </summary>
        internal ContextMenu MorePopMenu;
        internal MenuItem MainPanelAboutMnu;
        internal MenuItem CallTestMnu;
        internal Grid NormalChatingGrid;
        internal StackPanel NormalChatLLMModelOutArea;
        internal Grid ChatingSystemOutAreaGrid;
        /// <summary>
        /// Shares one cell with ChatOutListBox and NormalChattingWaitingForReplyPanel inside
        /// ChatingSystemOutAreaGrid.
        /// </summary>
        internal Examples ChattingExamples;
        internal ListBox ChatOutListBox;
        /// <summary>
        /// Holds a MarkdownScrollViewer whose PreviewMouseWheel goes to
        /// MarkdownScrollViewer_PreviewMouseWheel.
        /// </summary>
        internal StackPanel NormalChattingWaitingForReplyPanel;
        internal Grid autoCompleteBox;
        internal ListBox autoCompleteListBox;
        internal Grid SysHumanInteractionAreaGrid;
        internal Button RegenerateBtn;
        internal Button ReLoginBtn;
        internal Grid ChattingInteractionAreaGrid;
        internal Button StopChatBtn;
        internal Grid UserInputAreaGrid;
        internal StackPanel UserInputAreaLoadingPanel;
        internal ProgressBar ChatingProgressBar;
        internal Grid UserInputWorkAreaGrid;
        /// <summary>
        /// Shares the drag-enter and drop handlers with the formulas, text-to-image and writing
        /// input boxes.
        /// </summary>
        internal HandyControl.Controls.TextBox InputChatText;
        internal Border UploadFileInfoTag;
        internal Button UploadAttachmentBtn;
        internal TextBlock NormalChatTokenCountViewTxb;
        internal Button SendChatBtn;
        /// <summary>
        /// Rows from top to bottom are the tab control (Star), the error panel, and the add and
        /// free-writing buttons.
        /// </summary>
        internal Grid WritingSquareGrid;
        internal TabControl WritingSquareTabCtrl;
        internal StackPanel WritingSquareErrorPanel;
        internal TextBlock WritingSquareErrorTxb;
        /// <summary>
        /// No click handler is attached to this button here.
        /// </summary>
        internal Button AddWritingTemplateBtn;
        internal Button FreeStyleWritingBtn;
        internal Grid Text2ImagePanelGrid;
        internal Examples Text2ImageChattingExamples;
        internal ListBox Text2ImageChatOutListBox;
        internal Grid Text2ImageOptionsPanelGrid;
        internal ComboBox Text2ImageStyleCbx;
        internal ComboBox Text2ImageSizeCbx;
        internal HandyControl.Controls.NumericUpDown Text2ImageCountNumericUpDown;
        internal StackPanel Text2ImageChatErrorBtnsPanel;
        internal Button Text2ImageRegenerateBtn;
        internal Button Text2ImageReLoginBtn;
        internal ProgressBar Text2ImageProgressBar;
        internal Grid Text2ImageUserInputWorkAreaGrid;
        internal HandyControl.Controls.TextBox Text2ImageInputChatText;
        internal TextBlock Text2ImageTokenCountViewTxb;
        internal Button Text2ImageSendChatBtn;
        internal Grid FormulasChatingGrid;
        internal Grid FormulasChatingSystemOutAreaGrid;
        internal Examples FormulasExamples;
        internal ListBox FormulasChatOutListBox;
        internal Grid FormulasAutoCompleteBox;
        internal ListBox FormulasAutoCompleteListBox;
        internal Grid FormulasSysHumanInteractionAreaGrid;
        internal Button FormulasRegenerateBtn;
        internal Button FormulasReLoginBtn;
        internal Grid FormulasChattingInteractionAreaGrid;
        internal Button FormulasChatingStopChatBtn;
        internal Grid FormulasUserInputAreaGrid;
        internal StackPanel FormulasUserInputAreaLoadingPanel;
        internal ProgressBar FormulasChatingProgressBar;
        internal Grid FormulasUserInputWorkAreaGrid;
        internal HandyControl.Controls.TextBox FormulasInputChatText;
        internal Button FormulasChatSettingMnuBtn;
        internal ContextMenu FormulasChatSettingPopMenu;
        internal TextBlock FormulasTokenCountViewTxb;
        internal Button FormulasSendChatBtn;
        internal Grid WritingPanelPage;
        /// <summary>
        /// Both Dock.Top children stack at the top, and WritingChatingGrid, added last, fills the
        /// remaining space.
        /// </summary>
        internal DockPanel WritingPanelContentPanel;
        internal Grid WritingTemplateEditFieldsGrid;
        internal Border WritingTemplateEditFieldsPanel;
        internal Border WritingAddEditTemplateFieldDlg;
        internal HandyControl.Controls.TextBox WritingTemplateAddEditFieldTitleTxb;
        internal ComboBox WritingTemplateAddEditFieldTypesCbx;
        internal Button SaveTemplateFieldBtn;
        internal Grid WritingChatingGrid;
        internal StackPanel WritingLLMModelOutArea;
        /// <summary>
        /// Scrolled to the bottom after each streamed writing chunk.
        /// </summary>
        internal ListBox WritingChatOutListBox;
        internal StackPanel WritingChatErrorBtnsPanel;
        internal Button WritingRegenerateBtn;
        internal Button WritingReLoginBtn;
        internal Grid WritingChattingInteractionAreaGrid;
        internal Button WritingStopChatBtn;
        internal ProgressBar WritingProgressBar;
        internal Grid WritingUserInputWorkAreaGrid;
        internal HandyControl.Controls.TextBox WritingInputChatText;
        internal TextBlock WritingTokenCountViewTxb;
        internal Button WritingSendChatBtn;
        internal Grid PersonalCenterPage;
        internal Grid PersonalCenterPagePanel;
        internal Button RefreshApiKeyStatusBtn;
        internal Grid AboutPage;
        internal TextBlock AboutWebsiteTitle;
        internal TextBlock AboutWebsiteUrl;
        /// <summary>
        /// Wrapped by AboutWebsiteUrl, which is a TextBlock built around this link.
        /// </summary>
        internal Hyperlink AboutWebsiteHL;
        internal TextBlock AboutWebsiteTB;
        internal TextBlock AboutVersionTB;
        internal ToggleButton AboutReleaseBetaBtn;
        internal TextBlock AboutContactTitle;
        internal StackPanel AboutContactImagePanel;
        internal Image AboutContactWx;
        #endregion 界面元素

        #region 界面布局
        /// <summary>
        /// 把控件放到网格的新一行
        /// </summary>
        private static void AddGridRow(Grid grid, UIElement element, GridLength height)
        {
            // Adding the row first makes Count - 1 the index of the new row, so each call places
            // the element below the previous ones.
            grid.RowDefinitions.Add(new RowDefinition { Height = height });
            Grid.SetRow(element, grid.RowDefinitions.Count - 1);
            // WPF throws if the element already has a logical parent, so each element can be
            // placed this way only once.
            grid.Children.Add(element);
        }

        /// <summary>
        /// 创建一个带超链接的文本
        /// </summary>
        private static TextBlock CreateLinkTextBlock(RoutedEventHandler clickHandler)
        {
            // The link has no text of its own; only the click handler is set.
            var link = new Hyperlink();
            link.Click += clickHandler;
            // The TextBlock(Inline) constructor makes the hyperlink its only inline content.
            return new TextBlock(link);
        }

        /// <summary>
        /// 创建界面上的所有页面和控件
        /// </summary>
        public void InitializeComponent()
        {
            userControl = this;

            MainGrid = new Grid();
            Content = MainGrid;

            // 加载页
            LoadingPage = new Grid();
            MainGrid.Children.Add(LoadingPage);

            // 欢迎页
            WelcomePage = new Grid();
            LogoInfo = new StackPanel();
            LogoImg = new Image();
            LogoTitleTxb = new TextBlock();
            logoTextTxb = new TextBlock();
            logoVersionTxb = new TextBlock();
            LogoInfo.Children.Add(LogoImg);
            LogoInfo.Children.Add(LogoTitleTxb);
            LogoInfo.Children.Add(logoTextTxb);
            LogoInfo.Children.Add(logoVersionTxb);
            AddGridRow(WelcomePage, LogoInfo, GridLength.Auto);

            LoginWithWechatBtn = new Button();
            LoginWithWechatBtn.Click += LoginWithWechatBtn_Click;
            AddGridRow(WelcomePage, LoginWithWechatBtn, GridLength.Auto);

            LoginWithGMailBtn = new Button();
            LoginWithGMailBtn.Click += LoginWithGMail_Click;
            AddGridRow(WelcomePage, LoginWithGMailBtn, GridLength.Auto);

            LoginWithUserMachineIdPanel = new StackPanel();
            ServerListComboBox = new ComboBox();
            AddServerBtn = new Button();
            AddServerBtn.Click += AddServerBtn_Click;
            RemoveServerBtn = new Button();
            RemoveServerBtn.Click += RemoveServerBtn_Click;
            var serverPanel = new StackPanel { Orientation = Orientation.Horizontal };
            serverPanel.Children.Add(ServerListComboBox);
            serverPanel.Children.Add(AddServerBtn);
            serverPanel.Children.Add(RemoveServerBtn);
            MachineIdTxb = new TextBox();
            UserNameTxb = new TextBox();
            LoginWithUserMachineIdBtn = new Button();
            LoginWithUserMachineIdBtn.Click += LoginWithUserMachineIdBtn_Click;
            LoginWithUserMachineIdPanel.Children.Add(serverPanel);
            LoginWithUserMachineIdPanel.Children.Add(MachineIdTxb);
            LoginWithUserMachineIdPanel.Children.Add(UserNameTxb);
            LoginWithUserMachineIdPanel.Children.Add(LoginWithUserMachineIdBtn);
            AddGridRow(WelcomePage, LoginWithUserMachineIdPanel, GridLength.Auto);

            IAgreeChk = new CheckBox();
            IAgreeChk.Checked += IAgreeChk_Checked;
            IAgreeChk.Unchecked += IAgreeChk_Unchecked;
            SoftwareAgreementHL = new Hyperlink();
            SoftwareAgreementHL.Click += NavigateUri_Click;
            PrivacyPolicyHL = new Hyperlink();
            PrivacyPolicyHL.Click += NavigateUri_Click;
            var agreementTxb = new TextBlock();
            agreementTxb.Inlines.Add(SoftwareAgreementHL);
            agreementTxb.Inlines.Add(PrivacyPolicyHL);
            var agreementPanel = new StackPanel { Orientation = Orientation.Horizontal };
            agreementPanel.Children.Add(IAgreeChk);
            agreementPanel.Children.Add(agreementTxb);
            AddGridRow(WelcomePage, agreementPanel, GridLength.Auto);
            AddGridRow(WelcomePage, CreateLinkTextBlock(ContactUsLink_Click), GridLength.Auto);
            MainGrid.Children.Add(WelcomePage);

            // 登录中页面
            LogingPage = new Grid();
            MainGrid.Children.Add(LogingPage);

            // 微信登录页
            WeChatLoginPage = new Grid();
            WechatLoginQrcodeImg = new Image();
            AddGridRow(WeChatLoginPage, WechatLoginQrcodeImg, GridLength.Auto);
            AddGridRow(WeChatLoginPage, CreateLinkTextBlock(BigQrcodeBtn_Click), GridLength.Auto);
            AddGridRow(WeChatLoginPage, CreateLinkTextBlock(ContactUsLink_Click), GridLength.Auto);
            MainGrid.Children.Add(WeChatLoginPage);

            // Gmail登录页
            GmailLoginPage = new Grid();
            GmailLoginLinkTxb = new TextBlock();
            AddGridRow(GmailLoginPage, GmailLoginLinkTxb, GridLength.Auto);
            AddGridRow(GmailLoginPage, CreateLinkTextBlock(ContactUsLink_Click), GridLength.Auto);
            GmailLoginFailedTipTxb = new TextBlock();
            AddGridRow(GmailLoginPage, GmailLoginFailedTipTxb, GridLength.Auto);
            AddGridRow(GmailLoginPage, CreateLinkTextBlock(ContactUsLink_Click), GridLength.Auto);
            MainGrid.Children.Add(GmailLoginPage);

            // 聊天页
            ChatingPage = new Grid();
            ChatingPage.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            ChatingPage.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            TopMenuBarAreaGrid = new Grid();
            var topMenuPanel = new StackPanel { Orientation = Orientation.Horizontal };
            var viewAllFeaturesBtn = new Button();
            viewAllFeaturesBtn.Click += ViewAllFeaturesBtn_Click;
            topMenuPanel.Children.Add(viewAllFeaturesBtn);
            NormalChatingRadioBtn = new RadioButton();
            NormalChatingRadioBtn.Checked += NormalChatingRadioBtn_Checked;
            topMenuPanel.Children.Add(NormalChatingRadioBtn);
            FormulasChatingRadioBtn = new RadioButton();
            FormulasChatingRadioBtn.Checked += FormulasChatingRadioBtn_Checked;
            topMenuPanel.Children.Add(FormulasChatingRadioBtn);
            Text2ImageChatingRadioBtn = new RadioButton();
            Text2ImageChatingRadioBtn.Checked += Text2ImageChatingRadioBtn_Checked;
            topMenuPanel.Children.Add(Text2ImageChatingRadioBtn);
            WritingSquareRadioBtn = new RadioButton();
            WritingSquareRadioBtn.Checked += WritingSquareRadioBtn_Checked;
            topMenuPanel.Children.Add(WritingSquareRadioBtn);

            ShowContextMnuBtn = new Button();
            ShowContextMnuBtn.Click += ShowContextMnuBtn_Click;
            ShowContextMnuBtn.Initialized += ShowContextMnuBtn_Initialized;
            MorePopMenu = new ContextMenu();
            var settingMnu = new MenuItem();
            settingMnu.Click += SettingMnu_Click;
            MorePopMenu.Items.Add(settingMnu);
            var cleanHistoryMnu = new MenuItem();
            cleanHistoryMnu.Click += CleanHistoryMnu_Click;
            MorePopMenu.Items.Add(cleanHistoryMnu);
            var whatsNewMnu = new MenuItem();
            whatsNewMnu.Click += WhatsNewMnu_Click;
            MorePopMenu.Items.Add(whatsNewMnu);
            var personalCenterMnu = new MenuItem();
            personalCenterMnu.Click += PersonalCenterMnu_Click;
            MorePopMenu.Items.Add(personalCenterMnu);
            MainPanelAboutMnu = new MenuItem();
            MainPanelAboutMnu.Click += AboutMnu_Click;
            MorePopMenu.Items.Add(MainPanelAboutMnu);
            var cleanCachesMnu = new MenuItem();
            cleanCachesMnu.Click += CleanCaches_Click;
            MorePopMenu.Items.Add(cleanCachesMnu);
            var logoutMnu = new MenuItem();
            logoutMnu.Click += LogoutMnu_Click;
            MorePopMenu.Items.Add(logoutMnu);
            CallTestMnu = new MenuItem();
            CallTestMnu.Click += CallTestMnu_Click;
            MorePopMenu.Items.Add(CallTestMnu);
            ShowContextMnuBtn.ContextMenu = MorePopMenu;
            topMenuPanel.Children.Add(ShowContextMnuBtn);
            TopMenuBarAreaGrid.Children.Add(topMenuPanel);
            Grid.SetRow(TopMenuBarAreaGrid, 0);
            ChatingPage.Children.Add(TopMenuBarAreaGrid);

            // 普通聊天
            NormalChatingGrid = new Grid();
            NormalChatLLMModelOutArea = new StackPanel();
            AddGridRow(NormalChatingGrid, NormalChatLLMModelOutArea, GridLength.Auto);

            ChatingSystemOutAreaGrid = new Grid();
            ChattingExamples = new Examples();
            ChatingSystemOutAreaGrid.Children.Add(ChattingExamples);
            ChatOutListBox = new ListBox();
            ChatingSystemOutAreaGrid.Children.Add(ChatOutListBox);
            NormalChattingWaitingForReplyPanel = new StackPanel();
            var waitingMarkdownViewer = new MarkdownScrollViewer();
            waitingMarkdownViewer.PreviewMouseWheel += MarkdownScrollViewer_PreviewMouseWheel;
            NormalChattingWaitingForReplyPanel.Children.Add(waitingMarkdownViewer);
            ChatingSystemOutAreaGrid.Children.Add(NormalChattingWaitingForReplyPanel);
            AddGridRow(NormalChatingGrid, ChatingSystemOutAreaGrid, new GridLength(1, GridUnitType.Star));

            autoCompleteBox = new Grid();
            autoCompleteListBox = new ListBox();
            autoCompleteListBox.MouseLeftButtonUp += AutoCompleteListBox_MouseLeftButtonUp;
            AddGridRow(autoCompleteBox, autoCompleteListBox, GridLength.Auto);
            var closeAutoCompleteBoxBtn = new Button();
            closeAutoCompleteBoxBtn.Click += CloseAutoCompleteBoxBtn_Click;
            AddGridRow(autoCompleteBox, closeAutoCompleteBoxBtn, GridLength.Auto);
            AddGridRow(NormalChatingGrid, autoCompleteBox, GridLength.Auto);

            SysHumanInteractionAreaGrid = new Grid();
            var sysHumanInteractionPanel = new StackPanel { Orientation = Orientation.Horizontal };
            RegenerateBtn = new Button();
            RegenerateBtn.Click += RegenerateBtn_Click;
            sysHumanInteractionPanel.Children.Add(RegenerateBtn);
            ReLoginBtn = new Button();
            ReLoginBtn.Click += ReLoginBtn_Click;
            sysHumanInteractionPanel.Children.Add(ReLoginBtn);
            SysHumanInteractionAreaGrid.Children.Add(sysHumanInteractionPanel);
            AddGridRow(NormalChatingGrid, SysHumanInteractionAreaGrid, GridLength.Auto);

            ChattingInteractionAreaGrid = new Grid();
            StopChatBtn = new Button();
            StopChatBtn.Click += StopChatBtn_Click;
            ChattingInteractionAreaGrid.Children.Add(StopChatBtn);
            AddGridRow(NormalChatingGrid, ChattingInteractionAreaGrid, GridLength.Auto);

            UserInputAreaGrid = new Grid();
            UserInputAreaLoadingPanel = new StackPanel();
            ChatingProgressBar = new ProgressBar();
            UserInputAreaLoadingPanel.Children.Add(ChatingProgressBar);
            AddGridRow(UserInputAreaGrid, UserInputAreaLoadingPanel, GridLength.Auto);

            UserInputWorkAreaGrid = new Grid();
            InputChatText = new HandyControl.Controls.TextBox();
            InputChatText.DragEnter += InputChatTextBoxs_DragEnter;
            InputChatText.Drop += InputChatTextBoxs_Drop;
            InputChatText.PreviewKeyDown += InputChatText_PreviewKeyDown;
            InputChatText.PreviewKeyUp += InputChatText_PreviewKeyUp;
            InputChatText.TextChanged += InputChatText_TextChanged;
            AddGridRow(UserInputWorkAreaGrid, InputChatText, new GridLength(1, GridUnitType.Star));
            var inputToolsPanel = new StackPanel { Orientation = Orientation.Horizontal };
            UploadFileInfoTag = new Border();
            var uploadFileInfoTagBtn = new Button();
            uploadFileInfoTagBtn.Click += UploadFileInfoTag_Click;
            UploadFileInfoTag.Child = uploadFileInfoTagBtn;
            inputToolsPanel.Children.Add(UploadFileInfoTag);
            UploadAttachmentBtn = new Button();
            UploadAttachmentBtn.Click += UploadAttachmentBtn_Click;
            inputToolsPanel.Children.Add(UploadAttachmentBtn);
            var adjustStyleBtn = new Button();
            adjustStyleBtn.Click += AdjustStyleMnu_Click;
            inputToolsPanel.Children.Add(adjustStyleBtn);
            NormalChatTokenCountViewTxb = new TextBlock();
            inputToolsPanel.Children.Add(NormalChatTokenCountViewTxb);
            SendChatBtn = new Button();
            SendChatBtn.Click += SendChatBtn_Click;
            inputToolsPanel.Children.Add(SendChatBtn);
            AddGridRow(UserInputWorkAreaGrid, inputToolsPanel, GridLength.Auto);
            AddGridRow(UserInputAreaGrid, UserInputWorkAreaGrid, GridLength.Auto);
            AddGridRow(NormalChatingGrid, UserInputAreaGrid, GridLength.Auto);
            Grid.SetRow(NormalChatingGrid, 1);
            ChatingPage.Children.Add(NormalChatingGrid);

            // 写作广场
            WritingSquareGrid = new Grid();
            WritingSquareTabCtrl = new TabControl();
            AddGridRow(WritingSquareGrid, WritingSquareTabCtrl, new GridLength(1, GridUnitType.Star));
            WritingSquareErrorPanel = new StackPanel();
            WritingSquareErrorTxb = new TextBlock();
            WritingSquareErrorPanel.Children.Add(WritingSquareErrorTxb);
            AddGridRow(WritingSquareGrid, WritingSquareErrorPanel, GridLength.Auto);
            var writingSquareBtnsPanel = new StackPanel { Orientation = Orientation.Horizontal };
            AddWritingTemplateBtn = new Button();
            writingSquareBtnsPanel.Children.Add(AddWritingTemplateBtn);
            FreeStyleWritingBtn = new Button();
            FreeStyleWritingBtn.Click += FreeStyleWritingBtn_Click;
            writingSquareBtnsPanel.Children.Add(FreeStyleWritingBtn);
            AddGridRow(WritingSquareGrid, writingSquareBtnsPanel, GridLength.Auto);
            Grid.SetRow(WritingSquareGrid, 1);
            ChatingPage.Children.Add(WritingSquareGrid);

            // 文生图
            Text2ImagePanelGrid = new Grid();
            var text2ImageOutAreaGrid = new Grid();
            Text2ImageChattingExamples = new Examples();
            text2ImageOutAreaGrid.Children.Add(Text2ImageChattingExamples);
            Text2ImageChatOutListBox = new ListBox();
            text2ImageOutAreaGrid.Children.Add(Text2ImageChatOutListBox);
            AddGridRow(Text2ImagePanelGrid, text2ImageOutAreaGrid, new GridLength(1, GridUnitType.Star));

            Text2ImageOptionsPanelGrid = new Grid();
            var text2ImageOptionsPanel = new StackPanel { Orientation = Orientation.Horizontal };
            Text2ImageStyleCbx = new ComboBox();
            text2ImageOptionsPanel.Children.Add(Text2ImageStyleCbx);
            Text2ImageSizeCbx = new ComboBox();
            text2ImageOptionsPanel.Children.Add(Text2ImageSizeCbx);
            Text2ImageCountNumericUpDown = new HandyControl.Controls.NumericUpDown();
            text2ImageOptionsPanel.Children.Add(Text2ImageCountNumericUpDown);
            Text2ImageOptionsPanelGrid.Children.Add(text2ImageOptionsPanel);
            AddGridRow(Text2ImagePanelGrid, Text2ImageOptionsPanelGrid, GridLength.Auto);

            Text2ImageChatErrorBtnsPanel = new StackPanel { Orientation = Orientation.Horizontal };
            Text2ImageRegenerateBtn = new Button();
            Text2ImageRegenerateBtn.Click += Text2ImageRegenerateBtn_Click;
            Text2ImageChatErrorBtnsPanel.Children.Add(Text2ImageRegenerateBtn);
            Text2ImageReLoginBtn = new Button();
            Text2ImageReLoginBtn.Click += Text2ImageReLoginBtn_Click;
            Text2ImageChatErrorBtnsPanel.Children.Add(Text2ImageReLoginBtn);
            AddGridRow(Text2ImagePanelGrid, Text2ImageChatErrorBtnsPanel, GridLength.Auto);

            Text2ImageProgressBar = new ProgressBar();
            AddGridRow(Text2ImagePanelGrid, Text2ImageProgressBar, GridLength.Auto);

            Text2ImageUserInputWorkAreaGrid = new Grid();
            Text2ImageInputChatText = new HandyControl.Controls.TextBox();
            Text2ImageInputChatText.DragEnter += InputChatTextBoxs_DragEnter;
            Text2ImageInputChatText.Drop += InputChatTextBoxs_Drop;
            Text2ImageInputChatText.PreviewKeyUp += Text2ImageInputChatText_PreviewKeyUp;
            Text2ImageInputChatText.TextChanged += Text2ImageInputChatText_TextChanged;
            AddGridRow(Text2ImageUserInputWorkAreaGrid, Text2ImageInputChatText, new GridLength(1, GridUnitType.Star));
            var text2ImageToolsPanel = new StackPanel { Orientation = Orientation.Horizontal };
            Text2ImageTokenCountViewTxb = new TextBlock();
            text2ImageToolsPanel.Children.Add(Text2ImageTokenCountViewTxb);
            Text2ImageSendChatBtn = new Button();
            Text2ImageSendChatBtn.Click += Text2ImageSendChatBtn_Click;
            text2ImageToolsPanel.Children.Add(Text2ImageSendChatBtn);
            AddGridRow(Text2ImageUserInputWorkAreaGrid, text2ImageToolsPanel, GridLength.Auto);
            AddGridRow(Text2ImagePanelGrid, Text2ImageUserInputWorkAreaGrid, GridLength.Auto);
            Grid.SetRow(Text2ImagePanelGrid, 1);
            ChatingPage.Children.Add(Text2ImagePanelGrid);

            // 公式聊天
            FormulasChatingGrid = new Grid();
            FormulasChatingSystemOutAreaGrid = new Grid();
            FormulasExamples = new Examples();
            FormulasChatingSystemOutAreaGrid.Children.Add(FormulasExamples);
            FormulasChatOutListBox = new ListBox();
            FormulasChatingSystemOutAreaGrid.Children.Add(FormulasChatOutListBox);
            AddGridRow(FormulasChatingGrid, FormulasChatingSystemOutAreaGrid, new GridLength(1, GridUnitType.Star));

            FormulasAutoCompleteBox = new Grid();
            FormulasAutoCompleteListBox = new ListBox();
            FormulasAutoCompleteListBox.MouseLeftButtonUp += FormulasAutoCompleteListBox_MouseLeftButtonUp;
            AddGridRow(FormulasAutoCompleteBox, FormulasAutoCompleteListBox, GridLength.Auto);
            var formulasCloseAutoCompleteBoxBtn = new Button();
            formulasCloseAutoCompleteBoxBtn.Click += FormulasCloseAutoCompleteBoxBtn_Click;
            AddGridRow(FormulasAutoCompleteBox, formulasCloseAutoCompleteBoxBtn, GridLength.Auto);
            AddGridRow(FormulasChatingGrid, FormulasAutoCompleteBox, GridLength.Auto);

            FormulasSysHumanInteractionAreaGrid = new Grid();
            var formulasSysHumanInteractionPanel = new StackPanel { Orientation = Orientation.Horizontal };
            FormulasRegenerateBtn = new Button();
            FormulasRegenerateBtn.Click += FormulasRegenerateBtn_Click;
            formulasSysHumanInteractionPanel.Children.Add(FormulasRegenerateBtn);
            FormulasReLoginBtn = new Button();
            FormulasReLoginBtn.Click += FormulasReLoginBtn_Click;
            formulasSysHumanInteractionPanel.Children.Add(FormulasReLoginBtn);
            FormulasSysHumanInteractionAreaGrid.Children.Add(formulasSysHumanInteractionPanel);
            AddGridRow(FormulasChatingGrid, FormulasSysHumanInteractionAreaGrid, GridLength.Auto);

            FormulasChattingInteractionAreaGrid = new Grid();
            FormulasChatingStopChatBtn = new Button();
            FormulasChatingStopChatBtn.Click += FormulasChatingStopChatBtn_Click;
            FormulasChattingInteractionAreaGrid.Children.Add(FormulasChatingStopChatBtn);
            AddGridRow(FormulasChatingGrid, FormulasChattingInteractionAreaGrid, GridLength.Auto);

            FormulasUserInputAreaGrid = new Grid();
            FormulasUserInputAreaLoadingPanel = new StackPanel();
            FormulasChatingProgressBar = new ProgressBar();
            FormulasUserInputAreaLoadingPanel.Children.Add(FormulasChatingProgressBar);
            AddGridRow(FormulasUserInputAreaGrid, FormulasUserInputAreaLoadingPanel, GridLength.Auto);

            FormulasUserInputWorkAreaGrid = new Grid();
            FormulasInputChatText = new HandyControl.Controls.TextBox();
            FormulasInputChatText.DragEnter += InputChatTextBoxs_DragEnter;
            FormulasInputChatText.Drop += InputChatTextBoxs_Drop;
            FormulasInputChatText.PreviewKeyDown += FormulasInputChatText_PreviewKeyDown;
            FormulasInputChatText.PreviewKeyUp += FormulasInputChatText_PreviewKeyUp;
            FormulasInputChatText.TextChanged += FormulasInputChatText_TextChanged;
            AddGridRow(FormulasUserInputWorkAreaGrid, FormulasInputChatText, new GridLength(1, GridUnitType.Star));
            var formulasToolsPanel = new StackPanel { Orientation = Orientation.Horizontal };
            FormulasChatSettingMnuBtn = new Button();
            FormulasChatSettingMnuBtn.Click += FormulasChatSettingMnuBtn_Click;
            FormulasChatSettingMnuBtn.Initialized += FormulasChatSettingMnuBtn_Initialized;
            FormulasChatSettingPopMenu = new ContextMenu();
            var resetColumnTitlesCacheMnu = new MenuItem();
            resetColumnTitlesCacheMnu.Click += ResetColumnTitlesCacheMnu_Click;
            FormulasChatSettingPopMenu.Items.Add(resetColumnTitlesCacheMnu);
            FormulasChatSettingMnuBtn.ContextMenu = FormulasChatSettingPopMenu;
            formulasToolsPanel.Children.Add(FormulasChatSettingMnuBtn);
            FormulasTokenCountViewTxb = new TextBlock();
            formulasToolsPanel.Children.Add(FormulasTokenCountViewTxb);
            FormulasSendChatBtn = new Button();
            FormulasSendChatBtn.Click += FormulasSendChatBtn_Click;
            formulasToolsPanel.Children.Add(FormulasSendChatBtn);
            AddGridRow(FormulasUserInputWorkAreaGrid, formulasToolsPanel, GridLength.Auto);
            AddGridRow(FormulasUserInputAreaGrid, FormulasUserInputWorkAreaGrid, GridLength.Auto);
            AddGridRow(FormulasChatingGrid, FormulasUserInputAreaGrid, GridLength.Auto);
            Grid.SetRow(FormulasChatingGrid, 1);
            ChatingPage.Children.Add(FormulasChatingGrid);
            MainGrid.Children.Add(ChatingPage);

            // 写作页
            WritingPanelPage = new Grid();
            WritingPanelContentPanel = new DockPanel();

            WritingTemplateEditFieldsGrid = new Grid();
            WritingTemplateEditFieldsPanel = new Border();
            AddGridRow(WritingTemplateEditFieldsGrid, WritingTemplateEditFieldsPanel, GridLength.Auto);
            var templateFieldsBtnsPanel = new StackPanel { Orientation = Orientation.Horizontal };
            var addTemplateFieldBtn = new Button();
            addTemplateFieldBtn.Click += AddTemplateFieldBtn_Click;
            templateFieldsBtnsPanel.Children.Add(addTemplateFieldBtn);
            var confirmTemplateFieldsBtn = new Button();
            confirmTemplateFieldsBtn.Click += ConfirmTemplateFieldsBtn_Click;
            templateFieldsBtnsPanel.Children.Add(confirmTemplateFieldsBtn);
            AddGridRow(WritingTemplateEditFieldsGrid, templateFieldsBtnsPanel, GridLength.Auto);
            DockPanel.SetDock(WritingTemplateEditFieldsGrid, Dock.Top);
            WritingPanelContentPanel.Children.Add(WritingTemplateEditFieldsGrid);

            WritingAddEditTemplateFieldDlg = new Border();
            var addEditTemplateFieldPanel = new StackPanel();
            var closeAddEditTemplateFieldDlgBtn = new Button();
            closeAddEditTemplateFieldDlgBtn.Click += CloseAddEditTemplateFieldDlgBtn_Click;
            addEditTemplateFieldPanel.Children.Add(closeAddEditTemplateFieldDlgBtn);
            WritingTemplateAddEditFieldTitleTxb = new HandyControl.Controls.TextBox();
            addEditTemplateFieldPanel.Children.Add(WritingTemplateAddEditFieldTitleTxb);
            WritingTemplateAddEditFieldTypesCbx = new ComboBox();
            addEditTemplateFieldPanel.Children.Add(WritingTemplateAddEditFieldTypesCbx);
            SaveTemplateFieldBtn = new Button();
            SaveTemplateFieldBtn.Click += SaveTemplateFieldBtn_Click;
            addEditTemplateFieldPanel.Children.Add(SaveTemplateFieldBtn);
            WritingAddEditTemplateFieldDlg.Child = addEditTemplateFieldPanel;
            DockPanel.SetDock(WritingAddEditTemplateFieldDlg, Dock.Top);
            WritingPanelContentPanel.Children.Add(WritingAddEditTemplateFieldDlg);

            WritingChatingGrid = new Grid();
            WritingLLMModelOutArea = new StackPanel();
            AddGridRow(WritingChatingGrid, WritingLLMModelOutArea, GridLength.Auto);
            WritingChatOutListBox = new ListBox();
            AddGridRow(WritingChatingGrid, WritingChatOutListBox, new GridLength(1, GridUnitType.Star));

            WritingChatErrorBtnsPanel = new StackPanel { Orientation = Orientation.Horizontal };
            WritingRegenerateBtn = new Button();
            WritingRegenerateBtn.Click += WritingRegenerateBtn_Click;
            WritingChatErrorBtnsPanel.Children.Add(WritingRegenerateBtn);
            WritingReLoginBtn = new Button();
            WritingReLoginBtn.Click += WritingReLoginBtn_Click;
            WritingChatErrorBtnsPanel.Children.Add(WritingReLoginBtn);
            AddGridRow(WritingChatingGrid, WritingChatErrorBtnsPanel, GridLength.Auto);

            WritingChattingInteractionAreaGrid = new Grid();
            WritingStopChatBtn = new Button();
            WritingStopChatBtn.Click += WritingStopChatBtn_Click;
            WritingChattingInteractionAreaGrid.Children.Add(WritingStopChatBtn);
            AddGridRow(WritingChatingGrid, WritingChattingInteractionAreaGrid, GridLength.Auto);

            WritingProgressBar = new ProgressBar();
            AddGridRow(WritingChatingGrid, WritingProgressBar, GridLength.Auto);

            WritingUserInputWorkAreaGrid = new Grid();
            WritingInputChatText = new HandyControl.Controls.TextBox();
            WritingInputChatText.DragEnter += InputChatTextBoxs_DragEnter;
            WritingInputChatText.Drop += InputChatTextBoxs_Drop;
            WritingInputChatText.PreviewKeyUp += WritingInputChatText_PreviewKeyUp;
            WritingInputChatText.TextChanged += WritingInputChatText_TextChanged;
            AddGridRow(WritingUserInputWorkAreaGrid, WritingInputChatText, new GridLength(1, GridUnitType.Star));
            var writingToolsPanel = new StackPanel { Orientation = Orientation.Horizontal };
            WritingTokenCountViewTxb = new TextBlock();
            writingToolsPanel.Children.Add(WritingTokenCountViewTxb);
            WritingSendChatBtn = new Button();
            WritingSendChatBtn.Click += WritingSendChatBtn_Click;
            writingToolsPanel.Children.Add(WritingSendChatBtn);
            AddGridRow(WritingUserInputWorkAreaGrid, writingToolsPanel, GridLength.Auto);
            AddGridRow(WritingChatingGrid, WritingUserInputWorkAreaGrid, GridLength.Auto);
            WritingPanelContentPanel.Children.Add(WritingChatingGrid);
            WritingPanelPage.Children.Add(WritingPanelContentPanel);
            MainGrid.Children.Add(WritingPanelPage);

            // 个人中心
            PersonalCenterPage = new Grid();
            PersonalCenterPagePanel = new Grid();
            var copyUserIdBtn = new Button();
            copyUserIdBtn.Click += CopyUserIdBtn_Click;
            AddGridRow(PersonalCenterPagePanel, copyUserIdBtn, GridLength.Auto);
            RefreshApiKeyStatusBtn = new Button();
            RefreshApiKeyStatusBtn.Click += RefreshApiKeyStatusBtn_Click;
            AddGridRow(PersonalCenterPagePanel, RefreshApiKeyStatusBtn, GridLength.Auto);
            PersonalCenterPage.Children.Add(PersonalCenterPagePanel);
            MainGrid.Children.Add(PersonalCenterPage);

            // 关于
            AboutPage = new Grid();
            AboutWebsiteTitle = new TextBlock();
            AddGridRow(AboutPage, AboutWebsiteTitle, GridLength.Auto);
            AboutWebsiteHL = new Hyperlink();
            AboutWebsiteHL.Click += AboutWebsiteHL_NavigateUri_Click;
            AboutWebsiteUrl = new TextBlock(AboutWebsiteHL);
            AddGridRow(AboutPage, AboutWebsiteUrl, GridLength.Auto);
            AboutWebsiteTB = new TextBlock();
            AddGridRow(AboutPage, AboutWebsiteTB, GridLength.Auto);
            AboutVersionTB = new TextBlock();
            AboutVersionTB.MouseDown += AboutVersionTB_MouseDown;
            AddGridRow(AboutPage, AboutVersionTB, GridLength.Auto);
            AboutReleaseBetaBtn = new ToggleButton();
            AboutReleaseBetaBtn.Checked += AboutReleaseBetaBtn_Checked;
            AboutReleaseBetaBtn.Unchecked += AboutReleaseBetaBtn_Unchecked;
            AddGridRow(AboutPage, AboutReleaseBetaBtn, GridLength.Auto);
            AboutContactTitle = new TextBlock();
            AddGridRow(AboutPage, AboutContactTitle, GridLength.Auto);
            AboutContactImagePanel = new StackPanel();
            AboutContactWx = new Image();
            AboutContactImagePanel.Children.Add(AboutContactWx);
            AddGridRow(AboutPage, AboutContactImagePanel, GridLength.Auto);
            MainGrid.Children.Add(AboutPage);
        }
        #endregion 界面布局
    }
}
