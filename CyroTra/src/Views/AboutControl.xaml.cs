/*
 * WPF user control for the About page. The constructor takes the logger, INI accessor and
 * extension manager from the shared service provider. It then applies the app language to the
 * control's resources and to the current thread's culture, and fills the page. The page shows the
 * website, the version and two beta toggles read from the INI file. Each toggle handler writes its
 * new state straight back to the same INI section and key it was read from.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Controls.Primitives;


namespace CyroTra.Views
{
    /// <summary>
    /// AboutControl.xaml 的交互逻辑
    /// </summary>
    public partial class AboutControl : UserControl
    {
        private readonly AppBaseCtx _AppCtx;
        private readonly Serilog.ILogger _AppLogger;
        private readonly IniOperations _IniOp;
        private readonly ExtendManager _ExtMgr;

        public AboutControl(AppServiceProvider appService)
        {
            _AppCtx = appService.AppCtx;
            _AppLogger = _AppCtx.AppLogger;
            _IniOp = _AppCtx.IniOp;
            _ExtMgr = appService.ExtendManager;
            InitializeComponent();

            string lang = _AppCtx.AppLanguage;
            WPFCommon.ReloadLang(this, lang);
            // CultureInfo throws if the stored language name is not a known culture, and this is
            // outside any try block, so the control would fail to construct.
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(lang);
            Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(lang);

            InitAboutPage();
        }

        #region 关于页面

        private void InitAboutPage()
        {
            try
            {
                AboutWebsiteTB.Text = "https://www.assistant-home.example";
                AboutVersionTB.Text = _AppCtx.AddinVersion;

                //Beta版功能菜单
                bool releaseBeta = _IniOp.ReadInt("general", "ReleaseBeta", 0) == 1;
                AboutReleaseBetaBtn.IsChecked = releaseBeta;

                if (releaseBeta)
                {
                    string ver = AboutVersionTB.Text;
                    // The check is case-sensitive and keeps the suffix from being appended twice,
                    // e.g. "1.2.0" becomes "1.2.0 Beta" while "1.2.0 Beta" is left as is.
                    if (!ver.Contains("Beta"))
                    {
                        ver = ver + " Beta";
                        AboutVersionTB.Text = ver;
                    }

                    // The release-beta toggle is revealed here only when the INI flag is on;
                    // otherwise it keeps its XAML visibility until the version text is double
                    // right-clicked.
                    AboutReleaseBetaBtn.Visibility = Visibility.Visible;
                }

                //Beta版更新信息
                bool userBetaUpdate = _IniOp.ReadBool("AppSetting", "EnabledBetaUpdate", false);
                EnabledBetaUpdate.IsChecked = userBetaUpdate;

                // The beta-update checkbox is made visible whatever its stored value is.
                EnabledBetaUpdate.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                // A failure anywhere above is only logged, so the page may be left partly filled.
                _AppLogger.Error(ex, "InitAboutPage error");
            }
        }

        #endregion


        #region 底层逻辑

        private void AboutReleaseBetaBtn_Checked(object sender, RoutedEventArgs e)
        {
            _IniOp.WriteInt("general", "ReleaseBeta", 1);
        }

        private void AboutReleaseBetaBtn_Unchecked(object sender, RoutedEventArgs e)
        {
            _IniOp.WriteInt("general", "ReleaseBeta", 0);
        }

        private void AboutVersionTB_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only a double right-click reveals the toggle; this changes no stored setting.
            if (e.ClickCount == 2 && e.ChangedButton == System.Windows.Input.MouseButton.Right)
            {
                AboutReleaseBetaBtn.Visibility = Visibility.Visible;
            }
        }

        private void AboutWebsiteHL_NavigateUri_Click(object sender, RoutedEventArgs e)
        {
            // Launches whatever string the website text block currently holds.
            System.Diagnostics.Process.Start(AboutWebsiteTB.Text);
        }

        private void EnabledBetaUpdate_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                _IniOp.WriteBool("AppSetting", "EnabledBetaUpdate", true);
            }
            catch (Exception ex)
            {
                // Only the stack trace is logged, not the exception message.
                _AppLogger.Error(ex.StackTrace);
            }
        }

        private void EnabledBetaUpdate_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                _IniOp.WriteBool("AppSetting", "EnabledBetaUpdate", false);
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
        }

        #endregion
    }
}
