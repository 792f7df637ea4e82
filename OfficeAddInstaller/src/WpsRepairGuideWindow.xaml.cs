/*
 * Shows a fixed two-step WPS repair guide: the constructor fills the title, both step titles and
 * texts, and the close button label from localized resources, and the only handler closes the
 * window.
 */
namespace OfficeAddInstaller
{
    using OfficeAddInstaller.Properties;
    using System.Windows;

    /// <summary>
    /// WpsRepairGuideWindow.xaml 的交互逻辑
    /// </summary>
    public partial class WpsRepairGuideWindow : Window
    {
        public WpsRepairGuideWindow()
        {
            this.InitializeComponent();

            this.Title = Properties.Resources.WpsGuideTitle;
            this.Step1Title.Text = Properties.Resources.WpsGuideStep1Title;
            this.Step1Content.Text = Properties.Resources.WpsGuideStep1Content;
            this.Step2Title.Text = Properties.Resources.WpsGuideStep2Title;
            this.Step2Content.Text = Properties.Resources.WpsGuideStep2Content;
            this.CloseBtn.Content = Properties.Resources.WpsGuideCloseBtn;
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
