/*
 * Drives a check-and-repair screen. A fixed list of scan rows is filled once, and StartScanAsync
 * runs each check on the injected VstoInstallCore in turn, marking rows Success or Failed.
 * StartRepairAsync retries only the failed rows through the same core. Both methods then count the
 * failures and set the title, status text and button flags that the bound view reads, and
 * StartDeepRepairAsync forces an upgrade and then rescans. All bindable state goes through
 * MyNotifyPropertyChanged.SetField, which raises PropertyChanged only on a real change;
 * ShowFollowUpDialog is the one flag set without any notification.
 */
namespace OfficeAddInstaller
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

    using OfficeAddInstaller.Properties;

    using Serilog;

    public class MainWindowViewModel : MyNotifyPropertyChanged
    {
        // 控制跟进提示对话框显示
        public bool ShowFollowUpDialog { get; private set; } = false;

        /// <summary>
        /// Source of every check, repair and upgrade call, and of IsWpsInstalled for the log lines;
        /// it is set once, in the constructor.
        /// </summary>
        private readonly VstoInstallCore _VstoInstallCore;
        private string _title = Resources.RepairMainTitle;
        private string _subTitle = Resources.ReadyTip;
        private string _statusMessage = Resources.PreparingToStartTip;

        /// <summary>
        /// Starts as Ready, the enum's zero value, until a scan or repair begins.
        /// </summary>
        private ProcessStatusEnum _processStatus;
        private bool _isNeedRepair = false;
        private bool _needDeepRepair = false;
        private bool _isViewResultButtonEnabled = false;
        private bool _isRescanVisible = false;

        /// <summary>
        /// Builds the row list at once, so the view can bind to five Unknown rows before any scan
        /// has started.
        /// </summary>
        public MainWindowViewModel(VstoInstallCore installerCore)
        {
            _VstoInstallCore = installerCore;
            ScanItems = new ObservableCollection<ScanItem>();
            InitializeScanItems();
        }

        #region 属性

        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get => _title;
            set => SetField(ref _title, value, nameof(Title));
        }

        /// <summary>
        /// 副标题
        /// </summary>
        public string SubTitle
        {
            get => _subTitle;
            set => SetField(ref _subTitle, value, nameof(SubTitle));
        }

        /// <summary>
        /// 状态消息
        /// </summary>
        public string StatusMessage
        {
            get => _statusMessage;
            set => SetField(ref _statusMessage, value, nameof(StatusMessage));
        }

        /// <summary>
        /// 进程状态
        /// </summary>
        public ProcessStatusEnum ProcessStatus
        {
            get => _processStatus;
            set => SetField(ref _processStatus, value, nameof(ProcessStatus));
        }

        /// <summary>
        /// 是否需要修复
        /// </summary>
        public bool IsNeedRepair
        {
            get => _isNeedRepair;
            set => SetField(ref _isNeedRepair, value, nameof(IsNeedRepair));
        }

        /// <summary>
        /// 是否需要深度修复（初次修复失败后）
        /// </summary>
        public bool NeedDeepRepair
        {
            get => _needDeepRepair;
            set => SetField(ref _needDeepRepair, value, nameof(NeedDeepRepair));
        }

        /// <summary>
        /// 查看修复结果按钮是否可用
        /// </summary>
        public bool IsViewResultButtonEnabled
        {
            get => _isViewResultButtonEnabled;
            set => SetField(ref _isViewResultButtonEnabled, value, nameof(IsViewResultButtonEnabled));
        }

        /// <summary>
        /// 是否显示重新检测按钮
        /// </summary>
        public bool IsRescanVisible
        {
            get => _isRescanVisible;
            set => SetField(ref _isRescanVisible, value, nameof(IsRescanVisible));
        }

        /// <summary>
        /// 扫描条目列表
        /// </summary>
        public ObservableCollection<ScanItem> ScanItems { get; set; }

        #endregion 属性

        /// <summary>
        /// Clears and refills the list in a fixed order, which is also the order the rows are shown
        /// and the order failed rows are repaired. Only five ids get a row; Unknown, VstoRuntime
        /// and StartupSlowCheck have none, so lookups by those ids find nothing.
        /// </summary>
        private void InitializeScanItems()
        {
            ScanItems.Clear();

            ScanItems.Add(new ScanItem
            {
                ScanItemId = IssueItemIdEnum.NetFramework,
                Title = ".NET Framework 4.5.2",
                Description = Resources.ScanNet452Desc,
                ScanStatus = ScanStatusEnum.Unknown
            });

            ScanItems.Add(new ScanItem
            {
                ScanItemId = IssueItemIdEnum.VBARuntime,
                Title = Resources.ScanVBARuntimeTitle,
                Description = Resources.ScanVBARuntimeDesc,
                ScanStatus = ScanStatusEnum.Unknown
            });

            ScanItems.Add(new ScanItem
            {
                ScanItemId = IssueItemIdEnum.OfficeAddins,
                Title = Resources.ScanOfficeAIAddinTitle,
                Description = Resources.ScanOfficeAIAddinStatusDesc,
                ScanStatus = ScanStatusEnum.Unknown
            });

            ScanItems.Add(new ScanItem
            {
                ScanItemId = IssueItemIdEnum.BaseServiceCheck,
                Title = Resources.ScanOfficeBaseServiceTitle,
                Description = Resources.ScanOfficeBaseServiceDesc,
                ScanStatus = ScanStatusEnum.Unknown
            });

            ScanItems.Add(new ScanItem
            {
                ScanItemId = IssueItemIdEnum.ConfigReadWrite,
                Title = Resources.ScanConfigReadWriteTitle,
                Description = Resources.ScanConfigReadWriteDesc,
                ScanStatus = ScanStatusEnum.Unknown
            });
        }

        /// <summary>
        /// Returns the first row with the given id, or null when no row has it.
        /// </summary>
        private ScanItem GetScanItem(IssueItemIdEnum itemId)
        {
            return ScanItems.FirstOrDefault(x => x.ScanItemId == itemId);
        }

        /// <summary>
        /// Awaits checkFunc and maps true to Success and false to Failed, then shows the item's
        /// name in the status line and pauses for delayMs so each step stays visible. The message
        /// naming the item is written only after its check has finished. When no row has itemId,
        /// the method returns before calling checkFunc, so that check does not run at all.
        /// </summary>
        private async Task UpdateScanItemAsync(IssueItemIdEnum itemId, Func<Task<bool>> checkFunc, int delayMs = 300)
        {
            var item = GetScanItem(itemId);
            if (item == null) return;
            item.ScanStatus = await checkFunc() ? ScanStatusEnum.Success : ScanStatusEnum.Failed;
            StatusMessage = string.Format(Resources.Checking, item.Title);
            await Task.Delay(delayMs);
        }

        /// <summary>
        /// Follows the same flow as UpdateScanItemAsync but writes a given status without running
        /// any check; it is used where the result is fixed in advance.
        /// </summary>
        private async Task SetScanItemStatusAsync(IssueItemIdEnum itemId, ScanStatusEnum status, int delayMs = 200)
        {
            var item = GetScanItem(itemId);
            if (item == null) return;
            item.ScanStatus = status;
            StatusMessage = string.Format(Resources.Checking, item.Title);
            await Task.Delay(delayMs);
        }

        /// <summary>
        /// Resets every flag and sets every row to Unknown before checking, so results from an
        /// earlier scan or repair can't carry into the new count. The checks run strictly one after
        /// another, each one awaited. If a check throws, the exception leaves the method with
        /// ProcessStatus still Processing and the rescan button hidden.
        /// </summary>
        public async Task StartScanAsync()
        {
            ProcessStatus = ProcessStatusEnum.Processing;
            SubTitle = Resources.CheckingSysEnv;
            StatusMessage = Resources.StartSysEnvCheck;
            IsNeedRepair = false;
            IsViewResultButtonEnabled = false;
            IsRescanVisible = false;
            NeedDeepRepair = false;

            foreach (var item in ScanItems)
            {
                item.ScanStatus = ScanStatusEnum.Unknown;
            }

            // 1. .NET 已移除检测，始终返回成功（设置为成功状态）
            await SetScanItemStatusAsync(itemId: IssueItemIdEnum.NetFramework, status: ScanStatusEnum.Success, delayMs: 200);

            // 2. VBA 运行库检测
            await UpdateScanItemAsync(itemId: IssueItemIdEnum.VBARuntime, checkFunc: _VstoInstallCore.CheckVBARuntimeInstalledAsync);

            // 3. Office 加载项检测
            await UpdateScanItemAsync(itemId: IssueItemIdEnum.OfficeAddins, checkFunc: _VstoInstallCore.CheckOfficeAddinRegistrationAsync);

            // 4. 服务状态检测
            await UpdateScanItemAsync(itemId: IssueItemIdEnum.BaseServiceCheck, checkFunc: _VstoInstallCore.CheckBasicServiceStatusAsync);

            // 5. 配置目录权限检测
            await UpdateScanItemAsync(itemId: IssueItemIdEnum.ConfigReadWrite, checkFunc: _VstoInstallCore.CheckConfigDirectoryPermissionsAsync);

            // 6. 安装性能检测
            await UpdateScanItemAsync(itemId: IssueItemIdEnum.StartupSlowCheck, checkFunc: _VstoInstallCore.CheckInstallationPerformanceAsync);

            // failedCount counts the rows left Failed. For example, 2 failed rows out of 5 give
            // failedCount 2, SubTitle and StatusMessage formatted with 2, IsNeedRepair true and
            // ShowFollowUpDialog false.
            ProcessStatus = ProcessStatusEnum.Ready;

            // 检查是否有失败项
            int failedCount = ScanItems.Count(item => item.ScanStatus == ScanStatusEnum.Failed);

            // 重置提示状态
            ShowFollowUpDialog = false;

            Log.Information("[FollowUp] Scan completed. failedCount={failedCount}, IsWpsInstalled={IsWps}", failedCount, _VstoInstallCore.IsWpsInstalled);

            // ShowFollowUpDialog becomes true only on a clean scan. Because it is set without
            // raising PropertyChanged, the caller has to read it after the await returns.
            if (failedCount > 0)
            {
                SubTitle = string.Format(Resources.CheckCompletedTitle, failedCount);
                StatusMessage = string.Format(Resources.CheckCompletedSubTitle, failedCount);
                IsNeedRepair = true;
            }
            else
            {
                SubTitle = Resources.CheckCompletedNoIssues;
                StatusMessage = Resources.CheckPassedNoFixes;
                IsNeedRepair = false;
                IsViewResultButtonEnabled = true;
                
                Log.Information("[FollowUp] No issues found, setting ShowFollowUpDialog=true");
                ShowFollowUpDialog = true;
            }

            // Rescan is offered whichever branch ran.
            IsRescanVisible = true;
        }

        /// <summary>
        /// Sends only the rows marked Failed by the last scan to RepairIssueItemAsync, in list
        /// order, with killServiceProcess passed through unchanged. A successful repair flips the
        /// row to Success; a failed repair leaves it Failed, so the count below reflects what is
        /// left.
        /// </summary>
        public async Task StartRepairAsync(bool killServiceProcess)
        {
            ProcessStatus = ProcessStatusEnum.Processing;
            SubTitle = Resources.FixingIssues;
            StatusMessage = Resources.StartToFixIssues;
            IsNeedRepair = false;
            IsViewResultButtonEnabled = false;
            IsRescanVisible = false;

            for (int i = 0; i < ScanItems.Count; i++)
            {
                var item = ScanItems[i];
                if (item == null || item.ScanStatus != ScanStatusEnum.Failed)
                {
                    continue;
                }

                StatusMessage = string.Format(Resources.FixingItem, item.Title);

                if (await _VstoInstallCore.RepairIssueItemAsync(item.ScanItemId, killServiceProcess: killServiceProcess))
                {
                    item.ScanStatus = ScanStatusEnum.Success;
                }
            }
            ProcessStatus = ProcessStatusEnum.Ready;

            // Example: 3 failed rows with 2 repaired give stillFailedCount 1, both messages
            // formatted with 1, and both IsNeedRepair and NeedDeepRepair set to true.
            int stillFailedCount = 0;
            foreach (var item in ScanItems)
            {
                if (item.ScanStatus == ScanStatusEnum.Failed)
                {
                    stillFailedCount++;
                }
            }

            // 重置提示状态
            ShowFollowUpDialog = false;

            Log.Information("[FollowUp] Repair completed. stillFailedCount={stillFailedCount}, IsWpsInstalled={IsWps}", stillFailedCount, _VstoInstallCore.IsWpsInstalled);

            if (stillFailedCount > 0)
            {
                SubTitle = string.Format(Resources.FixCompletedRemain, stillFailedCount);
                StatusMessage = string.Format(Resources.FixCompletedRemainDescription, stillFailedCount);
                IsNeedRepair = true;
                NeedDeepRepair = true;
            }
            else
            {
                SubTitle = Resources.FixCompleted;
                StatusMessage = Resources.FixCompletedDesc;
                IsNeedRepair = false;
                IsViewResultButtonEnabled = true;
                NeedDeepRepair = false;

                Log.Information("[FollowUp] All repaired, setting ShowFollowUpDialog=true");
                ShowFollowUpDialog = true;
            }

            IsRescanVisible = true;
        }

        /// <summary>
        /// Runs a forced upgrade (uninstall, then install again), then scans again so that the items
        /// and flags show the new state. ShowFollowUpDialog is set by that scan.
        /// </summary>
        public async Task StartDeepRepairAsync()
        {
            // isSuccess only goes to the log; the rescan runs either way.
            bool isSuccess = await _VstoInstallCore.UpgradePluginsAsync(forceInstall: true);
            Log.Information("[FollowUp] Deep repair completed. isSuccess={isSuccess}", isSuccess);
            await StartScanAsync();
        }
    }

    /// <summary>
    /// Base class for bindable objects. SetField stores a value and raises PropertyChanged under
    /// the given name, and OnPropertyChanged does nothing when nobody has subscribed.
    /// </summary>
    public class MyNotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(sender: this, e: new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Compares values with the type's default equality, so writing the same value returns
        /// false and raises no event. The callers here pass nameof explicitly instead of relying on
        /// CallerMemberName.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(x: field, y: value))
            {
                return false;
            }
            field = value;
            OnPropertyChanged(propertyName: propertyName);
            return true;
        }
    }

    /// <summary>
    /// One row of the scan list. Every setter raises PropertyChanged, so changing ScanStatus during
    /// a scan updates that row in place without replacing the collection item.
    /// </summary>
    public class ScanItem : MyNotifyPropertyChanged
    {
        private string _title;
        private string _description;
        private ScanStatusEnum _scanStatus;
        private IssueItemIdEnum _scanItemId;

        public string Title
        {
            get => _title;
            set => SetField(ref _title, value, nameof(Title));
        }

        public string Description
        {
            get => _description;
            set => SetField(ref _description, value, nameof(Description));
        }

        public ScanStatusEnum ScanStatus
        {
            get => _scanStatus;
            set => SetField(ref _scanStatus, value, nameof(ScanStatus));
        }

        public IssueItemIdEnum ScanItemId
        {
            get => _scanItemId;
            set => SetField(ref _scanItemId, value, nameof(ScanItemId));
        }
    }

    /// <summary>
    /// Identifies the scan rows and is passed to RepairIssueItemAsync to choose what to repair. The
    /// values count up from 0, so Unknown is the default.
    /// </summary>
    public enum IssueItemIdEnum
    {
        Unknown,
        NetFramework,
        VstoRuntime,
        VBARuntime,
        OfficeAddins,
        ConfigReadWrite,
        StartupSlowCheck,
        BaseServiceCheck
    }

    public enum ProcessStatusEnum
    {
        Ready,
        Processing
    }

    /// <summary>
    /// Unknown, the zero value, is what every row holds before a scan and at the start of each
    /// scan.
    /// </summary>
    public enum ScanStatusEnum
    {
        Unknown,
        Success,
        Failed
    }
}
