/*
 * Signs the user in by scanning a WeChat QR code shown in the control. Once loaded, the control
 * finds its host window and runs LoginWithChat. That method sets a wait cursor and fetches an auth
 * URL and a request id. It renders the URL as a QR image, then waits on the request id for the
 * token that follows the scan and refreshes user info. If the QR request fails, the user may open
 * the log file; other failures show an error box, and success closes the host window.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using CyroTra.Properties;
using Serilog;

namespace CyroTra.Views
{
    public partial class WeChatLogin : UserControl
    {
        private readonly AppBaseCtx _AppCtx;
        private readonly ILogger _AppLogger;
        private readonly IniOperations _IniOp;
        private readonly UserManager _UserMgr;
        private readonly ExtendManager _ExtMgr;

        private Window _HWin { get; set; }

        public WeChatLogin(AppServiceProvider appService)
        {
            _AppCtx = appService.AppCtx;
            _AppLogger = _AppCtx.AppLogger;
            _IniOp = _AppCtx.IniOp;
            _UserMgr = appService.UserManager;
            _ExtMgr = appService.ExtendManager;

            InitializeComponent();

            var lang = _AppCtx.AppLanguage;
            WPFCommon.ReloadLang(this, lang);
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(lang);
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(lang);

            // The parent window exists only after the control is placed in a window, so the lookup
            // and login run on Loaded rather than in the constructor.
            Loaded += async (s, e) =>
            {
                _HWin = WPFCommon.GetParentWindow(this);
                await LoginWithChat();
            };
        }

        private void ContactUsLink_Click(object sender, RoutedEventArgs e)
        {
            // Opens the fixed contact page through the shell.
            Process.Start("https://www.vendor.example/#contact-us");
        }

        private async Task LoginWithChat()
        {
            var errMsg = "";
            // Shows a wait cursor while the QR data is fetched; it goes back to the arrow when the
            // QR image is set.
            AsyncUI.UpdateControlUI(this, "Cursor", System.Windows.Input.Cursors.Wait);
            try
            {
                var (errResp, resp) = await _UserMgr.GetWxLoginQRCodeInfo();
                if (errResp.Code != (int)ServerResponse.OK)
                {
                    errMsg = string.Format(Properties.Resources.GetQRCodeFailedWitCode, RespErrorCodeHelper.GetErrorString(errResp.Code, errResp.Msg));
                    _AppLogger.Error(errMsg);
                    Dispatcher.Invoke(() =>
                    {
                        // The Yes/No box lets the user open the app log. No returns from the
                        // lambda only, and Yes opens the log in Notepad when a log path is set and
                        // the file exists.
                        if (MessageBox.Show(errMsg, Properties.Resources.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Error) != MessageBoxResult.Yes)
                        {
                            return;
                        }

                        var appLogFileName = _AppCtx.AppLogFileName;
                        if (!string.IsNullOrEmpty(appLogFileName) && File.Exists(appLogFileName))
                        {
                            Process.Start("notepad.exe", appLogFileName);
                        }
                    });
                    // This return ends LoginWithChat itself, whichever button was chosen.
                    return;
                }

                _AppLogger.Information("get wechat login info start.");
                Dispatcher.Invoke(() =>
                {
                    // The QR bitmap encodes the auth URL and is built inside the dispatcher call
                    // because it is assigned to an image control.
                    var qrBitmap = Common.GenerateQRCode(resp.AuthUrl);
                    WechatLoginQrcodeImg.Source = qrBitmap;
                    this.Cursor = System.Windows.Input.Cursors.Arrow;
                });

                // Waits for the token tied to this QR request's id, which arrives after the user
                // scans and confirms.
                var (errToken, token) = await _UserMgr.WaitForUserLoginAndGetToken(resp.Rid);
                if (errToken.Code != (int)ServerResponse.OK)
                {
                    errMsg = string.Format("server is busy cann't recived any token info, code: {0}", errToken.Code);
                    _AppLogger.Error(errMsg);
                    Dispatcher.Invoke(() =>
                    {
                        MessageBox.Show(errMsg, Properties.Resources.AppTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                    });
                    return;
                }


                // An empty or null message from RefreshUserInfo means success, and only then is
                // the window closed.
                errMsg = await _UserMgr.RefreshUserInfo(_AppCtx.AddinVersion);
                if (!string.IsNullOrEmpty(errMsg))
                {
                    _AppLogger.Error(errMsg);
                    Dispatcher.Invoke(() =>
                    {
                        MessageBox.Show(errMsg, Properties.Resources.AppTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                    });
                }
                else
                {
                    _HWin?.Close();
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged only, so the control stays open with no message shown.
                _AppLogger.Error(ex, "get wechat login info failed.");
            }
        }

        private void NavigateUri_Click(object sender, RoutedEventArgs e)
        {
            // Assumes the sender is a Hyperlink with NavigateUri set and opens that address.
            Process.Start(((Hyperlink)sender).NavigateUri.ToString());
        }
    }
}
