/*
 * Personal-center page: the control builds its own view model and sets it as its DataContext. It
 * fills the user ID and a nested view model for the cloud API key accelerate right from
 * UserManager. The refresh button re-fetches that right and the valid models on a thread-pool
 * task. It then marshals back to the UI thread to rebuild the nested view model and re-enable the
 * button.
 */
using CyroTra.Controls;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;

namespace CyroTra.Views
{
    public class VIPRightCloudApiKeyAccelerateViewModel : MyNotifyPropertyChanged
    {
        /// <summary>
        /// Backing state is held in private auto-properties rather than plain fields.
        /// </summary>
        private bool _hasRight { get; set; }
        public bool HasRight
        {
            get => _hasRight;
            set
            {
                if (_hasRight != value)
                {
                    _hasRight = value;
                }
                // Notification fires on every assignment, even when the value did not change,
                // unlike PersonalCenterViewModel, which notifies only on change.
                OnPropertyChanged(nameof(HasRight));
            }
        }

        private string _rightName { get; set; }
        public string RightName
        {
            get => _rightName;
            set
            {
                if (_rightName != value)
                {
                    _rightName = value;
                }
                OnPropertyChanged(nameof(RightName));
            }
        }


        private bool _rightIsActive { get; set; }
        public bool RightIsActive
        {
            get => _rightIsActive;
            set
            {
                if (_rightIsActive != value)
                {
                    _rightIsActive = value;
                }
                OnPropertyChanged(nameof(RightIsActive));
            }
        }

        private string _rightExpirationTime { get; set; }
        public string RightExpirationTime
        {
            get => _rightExpirationTime;
            set
            {
                if (_rightExpirationTime != value)
                {
                    _rightExpirationTime = value;
                }
                OnPropertyChanged(nameof(RightExpirationTime));
            }
        }
    }


    public class PersonalCenterViewModel : MyNotifyPropertyChanged
    {
        private string _userId { get; set; }
        public string UserId
        {
            get => _userId;
            set
            {
                // Notifies only when the ID actually changes.
                if (_userId != value)
                {
                    _userId = value;
                    OnPropertyChanged(nameof(UserId));
                }
            }
        }


        /// <summary>
        /// Created up front so the load method can set its members without a null check; the
        /// control mutates this instance rather than replacing it, so bindings update through the
        /// nested model's own notifications.
        /// </summary>
        private VIPRightCloudApiKeyAccelerateViewModel _cloudAPIKeyAccelerateVM { get; set; } = new VIPRightCloudApiKeyAccelerateViewModel();

        public VIPRightCloudApiKeyAccelerateViewModel CloudAPIKeyAccelerateVM
        {
            get => _cloudAPIKeyAccelerateVM;
            set
            {
                if (_cloudAPIKeyAccelerateVM != value)
                {
                    _cloudAPIKeyAccelerateVM = value;
                    OnPropertyChanged(nameof(CloudAPIKeyAccelerateVM));
                }
            }
        }
    }

    public partial class PersonalCenterControl : UserControl
    {
        private readonly PersonalCenterViewModel _MainVM = new PersonalCenterViewModel();

        private readonly AppBaseCtx _AppCtx;
        private readonly Serilog.ILogger _AppLogger;
        private readonly IniOperations _IniOp;
        private readonly UserManager _UserMgr;
        private readonly ExtendManager _ExtMgr;

        public PersonalCenterControl(AppServiceProvider appService)
        {
            _AppCtx = appService.AppCtx;
            _AppLogger = _AppCtx.AppLogger;
            _IniOp = _AppCtx.IniOp;
            _UserMgr = appService.UserManager;
            _ExtMgr = appService.ExtendManager;

            InitializeComponent();

            string lang = _AppCtx.AppLanguage;
            WPFCommon.ReloadLang(this, lang);
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(lang);
            Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(lang);

            InitPersonalCenterPage();
        }

        private void InitPersonalCenterPage()
        {
            // If the manager or its user info is null, the ID falls back to the default value of
            // UidShow's type rendered as text, never to null.
            string userId = (_UserMgr?.MyUsrInfo?.UidShow).GetValueOrDefault().ToString();
            _MainVM.UserId = userId;
            LoadVIPRigthCloudApiKeyAccelerateUI();
            // The view model is filled before it becomes the DataContext, so the first binding
            // pass already sees the loaded values.
            this.DataContext = _MainVM;
        }

        private void LoadVIPRigthCloudApiKeyAccelerateUI()
        {
            var cloudApiKeyAccelerateInfo = _UserMgr?.GetCloudAPIKEYAccelerateInfo();
            // The right is shown when it is the accelerate right and not UnActive; e.g. status
            // Active gives HasRight and RightIsActive true, while any other non-UnActive status
            // gives HasRight true but RightIsActive false.
            if (cloudApiKeyAccelerateInfo.RightId == EnumVIPRightsID.CloudAPIKEYAccelerate && cloudApiKeyAccelerateInfo.Status != EnumVipRightStatus.UnActive)
            {
                _MainVM.CloudAPIKeyAccelerateVM.HasRight = true;
                _MainVM.CloudAPIKeyAccelerateVM.RightName = cloudApiKeyAccelerateInfo.RightName;
                _MainVM.CloudAPIKeyAccelerateVM.RightIsActive = cloudApiKeyAccelerateInfo.Status == EnumVipRightStatus.Active;
                // The expiration timestamp is converted to a date and cut to year-month-day,
                // dropping the time of day.
                _MainVM.CloudAPIKeyAccelerateVM.RightExpirationTime = Common.ConvertTSToDateTime(cloudApiKeyAccelerateInfo.ExpirationTime, true).ToString("yyyy-MM-dd");
            }
            else
            {
                // Resetting every field keeps values from an earlier load from lingering after the
                // right is gone.
                _MainVM.CloudAPIKeyAccelerateVM.HasRight = false;
                _MainVM.CloudAPIKeyAccelerateVM.RightName = "";
                _MainVM.CloudAPIKeyAccelerateVM.RightIsActive = false;
                _MainVM.CloudAPIKeyAccelerateVM.RightExpirationTime = "";
            }
        }

        private void CopyUserIdBtn_Click(object sender, RoutedEventArgs e)
        {
            // Copies the same ID text that the page displays.
            Clipboard.SetText(_MainVM.UserId);
        }

        private void RefreshApiKeyStatusBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Disabled to block overlapping refreshes; it is re-enabled inside the dispatcher
                // call after the updates finish or fail.
                RefreshApiKeyStatusBtn.IsEnabled = false;

                // The task is not awaited, so this catch sees only synchronous errors; exceptions
                // from the updates are logged inside the task.
                System.Threading.Tasks.Task.Run(async () =>
                {
                    try
                    {
                        // The two updates run in sequence; if the first throws, the second is
                        // skipped.
                        await _UserMgr.UpdateCloudAPIKEYAccelerateInfo();
                        await _UserMgr.UpdateCloudAPIKEYValidModels();
                    }
                    catch (Exception taskEx)
                    {
                        _AppLogger.Error(taskEx, "refresh api key accelerate status failed.");
                    }
                    // Runs after the try/catch whether the updates succeeded or failed; the reload
                    // touches bound view-model state and the button, so it must run on the UI
                    // thread.
                    this.Dispatcher.Invoke(() =>
                    {
                        LoadVIPRigthCloudApiKeyAccelerateUI();
                        RefreshApiKeyStatusBtn.IsEnabled = true;
                    });
                });
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "refresh api key accelerate status failed.");
            }
        }
    }
}
