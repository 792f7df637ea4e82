/*
 * Data for a two-button confirm dialog that SystemConfirmDlgCard reads when a button is clicked.
 * The title, content, button view models and ending alerts are plain properties, meant to be set
 * before the dialog is shown. Only DetailBtnVisible and IsDetailVisible raise change
 * notifications, since they switch the detail area at run time. Both of these skip equal values.
 */
using Newtonsoft.Json.Linq;
using System.Runtime.CompilerServices;
using System.Windows;

namespace CyroTra.ChatUI
{
    // 系统确认对话框数据模型
    public class SysConfirmDlgDataViewModel : MyNotifyPropertyChanged
    {
        public object? ParentListViewModel { get; set; }
        public string DlgId { get; set; }
        public string Title{ get; set; }
        public string Content { get; set; }
        public object DlgTagInfo { get; set; }
        public DlgClickOperationType DlgClickOperationType { get; set;}

        /// <summary>
        /// Both button view models start null. The card uses ?. when calling OnClick, so a missing
        /// button view model does nothing.
        /// </summary>
        public SysInfoDlgButtonViewModel RightBtnVM { get; set; }
        public SysInfoDlgButtonViewModel LeftBtnVM { get; set; }

        /// <summary>
        /// When one of these is non-null, SystemConfirmDlgCard replaces the dialog with this alert
        /// after that button's OnClick, unless OnClick marked the event handled.
        /// </summary>
        public SysAlertMsgDlgInfo RightBtnEndingAlert { get; set; }
        public SysAlertMsgDlgInfo LeftBtnEndingAlert { get; set; }

        public EnumConfirmDlgBtnStyle ConfirmDlgButtonStyle { get; set; }

        /// <summary>
        /// The detail button starts Collapsed, so it is hidden until a caller makes it Visible.
        /// </summary>
        private Visibility _DetailBtnVisible { get; set; } = Visibility.Collapsed;
        public Visibility DetailBtnVisible
        {
            get => _DetailBtnVisible;
            set
            {
                if(_DetailBtnVisible == value)
                {
                    return;
                }
                _DetailBtnVisible = value;

                OnPropertyChanged(nameof(DetailBtnVisible));
            }
        }

        /// <summary>
        /// DetailText raises no notification, so it should be filled before the details are shown.
        /// </summary>
        public string DetailText { get; set; } = "";

        /// <summary>
        /// 当前是否显示详细内容，默认值为 false。
        /// </summary>
        private bool _IsDetailVisible { get; set; }
        public bool IsDetailVisible
        {
            get => _IsDetailVisible;
            set
            {
                if(_IsDetailVisible == value)
                {
                    return;
                }
                _IsDetailVisible = value;

                OnPropertyChanged(nameof(IsDetailVisible));
            }
        }
    }
}
