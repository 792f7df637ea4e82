/*
 * Runs a Google OAuth sign-in as soon as the control appears. The constructor takes shared
 * services from the provider, applies the app language and binds the view model. The Loaded
 * handler finds the host window and starts LoginWithGoogleOauth. That method gets an auth URL and
 * a request id, puts the URL in the view model and opens it in the browser, then waits on the
 * request id for a token and refreshes user info. A failed step logs the error, shows a message
 * box and stops; success closes the host window.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using CyroTra.Properties;
using Serilog;

namespace CyroTra.Views
{
    public partial class GmailLogin : UserControl
    {
        private readonly AppBaseCtx _AppCtx;
        private readonly ILogger _AppLogger;
        private readonly IniOperations _IniOp;
        private readonly UserManager _UserMgr;
        private readonly ExtendManager _ExtMgr;
        /// <summary>
        /// The host window is looked up on Loaded and is null before that, so closing it uses a
        /// null-conditional call.
        /// </summary>
        private Window _HWin { get; set; }
        /// <summary>
        /// Bound as DataContext; holds the auth link the view shows as a fallback to the browser
        /// opening.
        /// </summary>
        private GmailLoginViewModel _MainVM { get; set; } = new GmailLoginViewModel();

        public GmailLogin(AppServiceProvider appService)
        {
            _AppCtx = appService.AppCtx;
            _AppLogger = _AppCtx.AppLogger;
            _IniOp = _AppCtx.IniOp;
            _UserMgr = appService.UserManager;
            _ExtMgr = appService.ExtendManager;

            InitializeComponent();

            var lang = _AppCtx.AppLanguage;
            WPFCommon.ReloadLang(this, lang);
            // Setting both cultures on the current thread makes later resource lookups and
            // formatting on it follow the app language.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(lang);
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(lang);
            DataContext = _MainVM;

            // The parent window can only be found once the control sits in a window's tree, which
            // is why the lookup and login wait for Loaded.
            Loaded += async (s, e) =>
            {
                _HWin = WPFCommon.GetParentWindow(this);

                await LoginWithGoogleOauth();
            };
        }

        private void ContactUsLink_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://www.vendor.example/#contact-us");
        }

        private async Task LoginWithGoogleOauth()
        {
            string errMsg = "";
            try
            {
                // The first tuple item carries the status code; the second is used only after that
                // code equals OK.
                var (errResp, resp) = await _UserMgr.GetGoogleOauthLoginInfo();
                if (errResp.Code != (int)ServerResponse.OK)
                {
                    errMsg = string.Format(Properties.Resources.GetGoogleOauthCodeFailed, RespErrorCodeHelper.GetErrorString(errResp.Code, errResp.Msg));
                    _AppLogger.Error(errMsg);
                    Dispatcher.Invoke(() =>
                    {
                        MessageBox.Show(errMsg, Properties.Resources.AppTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                    });
                    // Returning leaves the window open so the user stays on the login view after
                    // the error box.
                    return;
                }

                // LinkText and LinkUri both get the auth URL, so the user can still click it if
                // the browser did not open.
                Dispatcher.Invoke(() =>
                {
                    _MainVM.LinkText = resp.AuthUrl;
                    _MainVM.LinkUri = resp.AuthUrl;
                    Process.Start(resp.AuthUrl);
                });

                // The request id from the first call ties the wait to this auth request.
                var (errToken, token) = await _UserMgr.WaitForUserLoginAndGetToken(resp.Rid);
                if (errToken.Code != (int)ServerResponse.OK)
                {
                    errMsg = string.Format("get google oauth token failed, error code: {0}", errToken.Code);
                    _AppLogger.Error(errMsg);
                    Dispatcher.Invoke(() =>
                    {
                        MessageBox.Show(errMsg, Properties.Resources.AppTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                    });
                    return;
                }

                // RefreshUserInfo reports failure as a message string; null or empty means
                // success.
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
                _AppLogger.Error(ex, "get wechat login info failed.");
            }
        }

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
        }
    }
}
