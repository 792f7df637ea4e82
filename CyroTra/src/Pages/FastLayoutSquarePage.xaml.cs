using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CyroTra.ChatUI;
using CyroTra.Services;

namespace CyroTra.Pages
{
    /// <summary>
    /// Entry page of the layout tab. Starting a chat navigates to FastLayoutChatPage, whose "New
    /// chat" menu goes back here. A message sent to this page is handed on to that chat page.
    /// </summary>
    public partial class FastLayoutSquarePage : Page, IAINotifiablePage
    {
        private readonly ChatServiceProvider _ChatProvider;

        public FastLayoutSquarePage(ChatServiceProvider chatProvider)
        {
            _ChatProvider = chatProvider;
            WPFCommon.ReloadLang(this, chatProvider.AppServicePv.AppCtx.AppLanguage);
            InitializeComponent();
            SquareTitle.Text = Properties.Resources.LayoutChatTitle;
        }

        private void StartLayoutChatBtn_Click(object sender, RoutedEventArgs e)
        {
            OpenLayoutChatPage(null);
        }

        /// <summary>
        /// A message carrying input text goes to the layout chat page. The Word ribbon's fast
        /// layout (a template "id" in ExtendArgs, no text) makes that template active, or the
        /// first one when it is not found, and sends the one-key layout text there, as
        /// FastLayoutPageV2's preview button does. Any other message only shows this page.
        /// </summary>
        public void AIPanelMessageDispatcher(FuncIdChatSendToAIPanelArgs args)
        {
            if (args?.ExtendArgs != null && args.ExtendArgs.TryGetValue("id", out object templateId))
            {
                var wordService = _ChatProvider.AppServicePv.OfficeService.WordService;
                var templatesMgr = wordService.GetLayoutTemplatesManager();
                // As on FastLayoutPageV2, an empty store (a fresh install) gets the defaults first.
                if (templatesMgr.CountDocLayoutTemplates() == 0)
                {
                    templatesMgr.ResetDefaultLayoutTemplates();
                }
                var template = templatesMgr.GetLayoutTemplate(templateId as string)
                    ?? templatesMgr.GetLayoutTemplate(templatesMgr.GetDocLayoutTemplates().FirstOrDefault()?.TemplateId);
                if (template != null)
                {
                    wordService.SetActiveDocLayoutTemplate(template);
                }
                args = new FuncIdChatSendToAIPanelArgs()
                {
                    NavPageIdx = EnumNavPageIdx.LayoutChatIdx,
                    ChatFuncId = FUNCTION_ID.article_layout_v2,
                    HasContent = true,
                    Content = "Content",
                    ChatInputText = "/ai_layout_v2: " + Properties.Resources.OnekeyLayoutChatText,
                    AutoSendChat = true,
                };
            }
            if (!string.IsNullOrEmpty(args?.ChatInputText))
            {
                OpenLayoutChatPage(args);
            }
        }

        public void RefreshPageUIAsync(object message)
        {
            var args = message as SettingChangedEventArgs;
            if (args != null && args.EventType == EnumSettingChangedType.LanguageChanged)
            {
                Dispatcher.Invoke(() => WPFCommon.ReloadLang(this, _ChatProvider.AppServicePv.AppCtx.AppLanguage));
            }
        }

        private void OpenLayoutChatPage(FuncIdChatSendToAIPanelArgs args)
        {
            try
            {
                var navService = _ChatProvider.MainPage.UiNavService;
                navService.Navigate(EnumNavPageIdx.LayoutChatIdx, _ChatProvider);
                if (args != null)
                {
                    navService.AIPanelMessageDispatcher(EnumNavPageIdx.LayoutChatIdx, args);
                }
            }
            catch (Exception ex)
            {
                _ChatProvider.AppServicePv.AppCtx.AppLogger.Error(ex, "open layout chat page failed.");
            }
        }
    }
}
