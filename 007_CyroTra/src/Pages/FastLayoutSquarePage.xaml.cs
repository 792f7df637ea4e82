using System;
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
        /// A message carrying input text goes to the layout chat page; any other message only
        /// shows this page.
        /// </summary>
        public void AIPanelMessageDispatcher(FuncIdChatSendToAIPanelArgs args)
        {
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
