/*
 * Code-behind for the two-button confirm dialog bound to SysConfirmDlgDataViewModel. A left or
 * right click calls the matching button view model's OnClick with the event args and then takes
 * one of three endings. It stops if OnClick set Handled, swaps the dialog for an alert if an
 * ending alert is set, or otherwise hides the card. ShowResponseAlert performs the swap inside the
 * card rather than opening a new window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CyroTra.Controls;
using Serilog;

namespace CyroTra.ChatUI
{
    /// <summary>
    /// SystemConfirmDlgCard.xaml 的交互逻辑
    /// </summary>
    public partial class SystemConfirmDlgCard : UserControl
    {
        FontStyleAwareControl _FontStyleAwareControl;
        public SystemConfirmDlgCard()
        {
            InitializeComponent();
            this._FontStyleAwareControl = new FontStyleAwareControl(this);
        }

        private void LeftButton_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            if (btn == null) return;

            var confirmDlgVM = btn.DataContext as SysConfirmDlgDataViewModel;
            if (confirmDlgVM == null) return;

            confirmDlgVM.LeftBtnVM?.OnClick(e);

            // If OnClick marks the args handled, the card is left visible and unchanged.
            if (e.Handled)
            {
                return;
            }
            // The alert branch returns before hiding, so the card stays visible and shows the
            // alert instead of the buttons.
            if (confirmDlgVM.LeftBtnEndingAlert != null)
            {
                ShowResponseAlert(confirmDlgVM.LeftBtnEndingAlert);
                return;
            }

            this.Visibility = System.Windows.Visibility.Hidden;
        }
        private void RightButton_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            if (btn == null) return;

            var confirmDlgVM = btn.DataContext as SysConfirmDlgDataViewModel;
            if (confirmDlgVM == null) return;

            confirmDlgVM.RightBtnVM?.OnClick(e);

            if (e.Handled)
            {
                return;
            }
            if (confirmDlgVM.RightBtnEndingAlert != null)
            {
                ShowResponseAlert(confirmDlgVM.RightBtnEndingAlert);
                return;
            }

            this.Visibility = System.Windows.Visibility.Hidden;
        }

        private void ShowResponseAlert(SysAlertMsgDlgInfo alertInfo)
        {
            // Only the main grid is hidden; the card remains visible so GridAlert can appear in
            // its place.
            GridMain.Visibility = Visibility.Hidden;
            var alertControl = new AlertMessageControl();
            alertControl.Type = alertInfo.MsgType;
            alertControl.Message = alertInfo.MsgText;
            // Clearing first means a later alert replaces the earlier one instead of stacking with
            // it.
            GridAlert.Children.Clear();
            GridAlert.Children.Add(alertControl);
            GridAlert.Visibility = Visibility.Visible;
        }
    }
}
