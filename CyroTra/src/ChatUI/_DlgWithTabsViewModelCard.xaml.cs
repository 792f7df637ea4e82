/*
 * Code-behind for the tabbed confirm dialog card. Each button handler reads the clicked Button's
 * DataContext as SysConfirmDlgWithTabsViewModel and calls OnClick with the event args on the
 * matching button view model if it exists. It then hides the card. Wheel events over the markdown
 * viewer are passed to the shared WPFCommon handler.
 */
using HandyControl.Data;
using MdXaml;
using Newtonsoft.Json.Linq;
using CyroTra.ChatUI;
using CyroTra.Controls;
using Serilog;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace CyroTra.ChatUI
{
    /// <summary>
    /// SystemConfirmDlgWithTabsCard.xaml 的交互逻辑
    /// </summary>
    public partial class SystemConfirmDlgWithTabsCard : UserControl
    {
        FontStyleAwareControl _FontStyleAwareControl;
        public SystemConfirmDlgWithTabsCard()
        {
            InitializeComponent();
            _FontStyleAwareControl = new FontStyleAwareControl(this);
        }

        /// <summary>
        /// This forwards the sender and args unchanged to the shared helper.
        /// </summary>
        private void MarkdownScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            WPFCommon.MarkdownScrollViewer_PreviewMouseWheel(sender, e);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            // If the sender is not a Button or its DataContext is not the expected view model, the
            // handler returns and the card stays visible.
            if (btn == null) return;
            var confirmDlgVM = btn.DataContext as SysConfirmDlgWithTabsViewModel;
            if (confirmDlgVM == null) return;

            // Unlike SystemConfirmDlgCard, this handler does not check e.Handled, so the card
            // hides even if OnClick marked the event handled.
            confirmDlgVM.CancelBtnVM?.OnClick(e);

            // Hidden keeps the card's layout space, whereas Collapsed would release it.
            this.Visibility = System.Windows.Visibility.Hidden;
        }

        private void RetryButton_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            if (btn == null) return;
            var confirmDlgVM = btn.DataContext as SysConfirmDlgWithTabsViewModel;
            if (confirmDlgVM == null) return;

            confirmDlgVM.RetryBtnVM?.OnClick(e);

            this.Visibility = System.Windows.Visibility.Hidden;
            this.Visibility = System.Windows.Visibility.Hidden;
        }

        private void ConfirmButton_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            if (btn == null) return;
            var confirmDlgVM = btn.DataContext as SysConfirmDlgWithTabsViewModel;
            if (confirmDlgVM == null) return;

            // Confirm follows the same order as cancel: run the view model's OnClick, then hide
            // the card.
            confirmDlgVM.ConfirmBtnVM?.OnClick(e);

            this.Visibility = System.Windows.Visibility.Hidden;
        }
    }
}
