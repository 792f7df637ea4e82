/*
 * Entry page of the writing tab: the constructor applies the app language to the page before
 * InitializeComponent builds it, then fills the title from the resources. The start button asks
 * the main page's navigation service for the writing chat page and hands it the same chat
 * provider.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CyroTra.ChatUI;
using CyroTra.Services;

namespace CyroTra.Pages
{
    /// <summary>
    /// Entry page of the writing tab. Starting a chat navigates to WritingChatPage, whose "New chat"
    /// menu goes back here.
    /// </summary>
    public partial class WritingSquarePage : Page
    {
        private readonly ChatServiceProvider _ChatProvider;

        public WritingSquarePage(ChatServiceProvider chatProvider)
        {
            _ChatProvider = chatProvider;
            WPFCommon.ReloadLang(this, chatProvider.AppServicePv.AppCtx.AppLanguage);
            InitializeComponent();
            SquareTitle.Text = Properties.Resources.WritingChatTitle;
        }

        private void StartWritingChatBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A failed navigation is only logged, so the click handler never throws.
                _ChatProvider.MainPage.UiNavService.Navigate(EnumNavPageIdx.WritingChatIdx, _ChatProvider);
            }
            catch (Exception ex)
            {
                _ChatProvider.AppServicePv.AppCtx.AppLogger.Error(ex, "open writing chat page failed.");
            }
        }
    }
}
