/*
 * Asks the user whether they use Microsoft Office or WPS and keeps the answer in Result, which the
 * caller reads after the window closes. The constructor fills every label from localized
 * resources. When WPS is not detected, it disables the WPS button and shows a note in place of the
 * hint. The Office and WPS handlers set Result and then close the window; Cancel only closes it,
 * and closing the window any other way also leaves Result at its Cancel default.
 */
namespace OfficeAddInstaller
{
    using OfficeAddInstaller.Properties;
    using System.Windows;

    /// <summary>
    /// 用户当前使用的 Office 类型选择结果
    /// </summary>
    public enum OfficeOrWpsChoice
    {
        /// <summary>
        /// 用户点击了取消按钮，未做选择
        /// </summary>
        Cancel,

        /// <summary>
        /// 使用 MS Office
        /// </summary>
        Office,

        /// <summary>
        /// 使用 WPS Office
        /// </summary>
        Wps
    }

    /// <summary>
    /// OfficeOrWpsChoiceWindow.xaml 的交互逻辑
    /// </summary>
    public partial class OfficeOrWpsChoiceWindow : Window
    {
        /// <summary>
        /// 用户最终选择的结果；若直接关闭窗口则为 Cancel
        /// </summary>
        public OfficeOrWpsChoice Result { get; private set; } = OfficeOrWpsChoice.Cancel;

        /// <summary>
        /// 初始化选择窗口
        /// </summary>
        /// <param name="wpsInstalled">是否已检测到 WPS 安装</param>
        public OfficeOrWpsChoiceWindow(bool wpsInstalled)
        {
            this.InitializeComponent();

            this.Title = Properties.Resources.OfficeOrWpsChoiceTitle;
            this.DescriptionText.Text = Properties.Resources.OfficeOrWpsChoiceDescription;

            this.OfficeButtonTitle.Text = Properties.Resources.IUseMicrosoftOffice;
            this.OfficeHintText.Text = Properties.Resources.MicrosoftOfficeChoiceHint;

            this.WpsButtonTitle.Text = Properties.Resources.IUseWpsOffice;
            this.CancelButton.Content = Properties.Resources.CancelBtn;

            // wpsInstalled comes from the caller. When it is false, the disabled button means
            // Result can only end up as Office or Cancel.
            if (wpsInstalled)
            {
                this.WpsHintText.Text = Properties.Resources.WpsOfficeChoiceHint;
            }
            else
            {
                this.WpsButton.IsEnabled = false;
                this.WpsHintText.Text = Properties.Resources.WpsNotDetectedNote;
            }
        }

        private void OfficeButton_Click(object sender, RoutedEventArgs e)
        {
            this.Result = OfficeOrWpsChoice.Office;
            this.Close();
        }

        private void WpsButton_Click(object sender, RoutedEventArgs e)
        {
            this.Result = OfficeOrWpsChoice.Wps;
            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
