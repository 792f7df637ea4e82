/*
 * Code-behind for a system info dialog card. It loads its XAML and attaches a
 * FontStyleAwareControl, which is kept in a field for the card's lifetime.
 */
using Serilog;
using System.Windows;
using System.Windows.Controls;

namespace CyroTra.ChatUI
{
    /// <summary>
    /// SystemInfoDlgCard.xaml 的交互逻辑
    /// </summary>
    public partial class SystemInfoDlgCard : UserControl
    {
        FontStyleAwareControl _FontStyleAwareControl;
        public SystemInfoDlgCard()
        {
            InitializeComponent();
            this._FontStyleAwareControl = new FontStyleAwareControl(this);
        }

        private void LeftButton_OnClick(object sender, RoutedEventArgs e)
        {
        }

        private void RightButton_OnClick(object sender, RoutedEventArgs e)
        {

        }
    }
}
