/*
 * Backs a sign-in view where the user registers their own servers. A small view model exposes two
 * change-notifying flags, IsAddServer and IsTestingServer, for the view to bind. The control keeps
 * a Customer store rooted in the user's program data directory. ConfirmAddServerBtn_Click
 * validates the entered name and address on the UI thread. It then checks on a worker thread that
 * the server answers, replaces any stored entry with the same address, and saves the new one. Back
 * on the UI thread it leaves add mode and reloads the server list from the store.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Remoting.Contexts;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using CyroTra.Business;
using CyroTra.Properties;

namespace CyroTra.Views
{
    public class UserMachineIdLoginViewModel : MyNotifyPropertyChanged
    {
        private bool _isAddServer { get; set; }
        public bool IsAddServer
        {
            get => _isAddServer;

            set
            {
                // Returning on an unchanged value means PropertyChanged fires only on real
                // changes, so bindings are not refreshed needlessly.
                if (_isAddServer == value)
                    return;

                _isAddServer = value;
                OnPropertyChanged("IsAddServer");
            }
        }

        /// <summary>
        /// True while a candidate server is being checked over the network; it is set before the
        /// check starts and cleared in both result paths.
        /// </summary>
        private bool _IsTestingServer { get; set; }
        public bool IsTestingServer
        {
            get => _IsTestingServer;

            set
            {
                if (_IsTestingServer == value)
                    return;

                _IsTestingServer = value;
                OnPropertyChanged("IsTestingServer");
            }
        }
    }
    public partial class UserMachineIdLogin : UserControl
    {
        private readonly AppBaseCtx _AppCtx;
        private readonly Serilog.ILogger _AppLogger;
        private readonly IniOperations _IniOp;
        private readonly UserManager _UserMgr;
        private readonly ExtendManager _ExtMgr;

        private Window _HWin { get; set; }
        /// <summary>
        /// Holds the stored server list; its name check, delete and add calls are what
        /// ConfirmAddServerBtn_Click relies on.
        /// </summary>
        private Customer _Customer { get; set; }
        private UserMachineIdLoginViewModel _MainVM = new UserMachineIdLoginViewModel();

        public UserMachineIdLogin(AppServiceProvider appService)
        {
            _AppCtx = appService.AppCtx;
            _AppLogger = _AppCtx.AppLogger;
            _IniOp = _AppCtx.IniOp;
            _UserMgr = appService.UserManager;
            _ExtMgr = appService.ExtendManager;
            // The store is built from the user's program data directory and shares the app logger.
            _Customer = new Customer(_AppCtx.UserProgramDataDir, _AppLogger);

            InitializeComponent();

            var lang = _AppCtx.AppLanguage;
            WPFCommon.ReloadLang(this, lang);
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(lang);
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(lang);

            InitBusinessWelcomePage();
            DataContext = _MainVM;

            Loaded += (s, e) =>
            {
                _HWin = WPFCommon.GetParentWindow(this);
            };
        }

        private void InitBusinessWelcomePage()
        {
        }

        private void AddServerBtn_Click(object sender, RoutedEventArgs e)
        {
        }

        private void LoginWithUserMachineIdBtn_Click(object sender, RoutedEventArgs e)
        {
        }


        private void RemoveServerBtn_Click(object sender, RoutedEventArgs e)
        {
        }

        private void ConfirmAddServerBtn_Click(object sender, RoutedEventArgs e)
        {
            // An empty name only moves focus back to the name box; no message is shown.
            string serverName = ServerNameInputBoxTxb.Text.Trim();
            if (string.IsNullOrEmpty(serverName))
            {
                ServerNameInputBoxTxb.Focus();
                return;
            }

            string serverHost = ServerAddressInputBoxTxb.Text.Trim().TrimEnd('/').ToLower();
            if (string.IsNullOrEmpty(serverHost))
            {
                ServerAddressInputBoxTxb.Focus();
                return;
            }

            if (!(serverHost.StartsWith("http://") || serverHost.StartsWith("https://")))
            {
                OutputTextBlock.Text = Properties.Resources.AddLocalServerRegulerTip;
                ServerAddressInputBoxTxb.Focus();
                return;
            }

            // Names must be unique and are checked before any network call. Duplicate addresses
            // are not rejected here because the save step replaces them.
            if (_Customer.IsServerNameExist(serverName))
            {
                OutputTextBlock.Text = Properties.Resources.ServerNameExist;
                ServerNameInputBoxTxb.Focus();
                return;
            }

            _MainVM.IsTestingServer = true;
            // Task.Run keeps the network check off the UI thread, so the click handler returns at
            // once. Every control and view-model update inside goes through Dispatcher.Invoke.
            Task.Run(async () => {
                try
                {
                    var isServerValid = await AIChatRestAPI.IsServerAvailable(serverHost);
                    if (isServerValid)
                    {
                        var server = new TBServerInfo()
                        {
                            ServerName = serverName,
                            ServerAddress = serverHost
                        };

                        // Deleting by address before adding keeps at most one entry per address,
                        // with the newly entered name replacing the old one.
                        _Customer.DeleteServerByAddress(serverHost);
                        _Customer.AddServer(server);

                        Dispatcher.Invoke(() =>
                        {
                            OutputTextBlock.Text = "";
                            // Clearing IsAddServer leaves add mode only after a successful save.
                            // The list is then rebuilt so the new server appears.
                            _MainVM.IsAddServer = false;
                            _MainVM.IsTestingServer = false;
                            InitServerListBox();
                        });
                    }
                    else
                    {
                        // When the check fails the form stays in add mode, with the message shown
                        // and focus on the address box, so the user can correct the address.
                        Dispatcher.Invoke(() =>
                        {
                            OutputTextBlock.Text = Properties.Resources.AddLocalServerFailed;
                            ServerAddressInputBoxTxb.Focus();
                            _MainVM.IsTestingServer = false;
                        });
                    }
                }
                catch (Exception ex)
                {
                    // Only the stack trace is logged and no message reaches the user.
                    _AppLogger.Error(ex.StackTrace);
                }
            });
        }

        /// <summary>
        /// Fills the server list from the stored servers.
        /// </summary>
        private void InitServerListBox()
        {
            // Assigns a fresh ItemsSource from the store each time, so it must run on the UI
            // thread, as it does inside the dispatcher block.
            ServerListComboBox.ItemsSource = _Customer.GetServerList();
        }

        private void BackBtn_Click(object sender, RoutedEventArgs e)
        {
            // Leaves add mode without clearing the input boxes or touching the stored list.
            _MainVM.IsAddServer = false;
        }

        private void FetchPresetServer()
        {
            try
            {
                var ixvomexServerPath = Path.Combine(_AppCtx.UserProgramDataDir, "Ixvomex_server");
                if (!File.Exists(ixvomexServerPath))
                {
                    return;
                }

                var presetServerAddress = File.ReadAllText(ixvomexServerPath, System.Text.Encoding.UTF8);
                File.Delete(ixvomexServerPath);
                presetServerAddress = presetServerAddress.Trim().TrimEnd('/').ToLower();
                if (string.IsNullOrEmpty(presetServerAddress))
                {
                    return;
                }

                if (!(presetServerAddress.StartsWith("http://") || presetServerAddress.StartsWith("https://")))
                {
                    return;
                }

                var server = new TBServerInfo()
                {
                    ServerName = GetDefaultServerName(),
                    ServerAddress = presetServerAddress
                };

                _Customer.DeleteServerByAddress(presetServerAddress);
                _Customer.AddServer(server);
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
        }

        private string GetDefaultServerName()
        {
            return Properties.Resources.DefaultServerNamePrefix + DateTime.Now.ToString("yyyyMMddHHmmss");
        }
    }
}
