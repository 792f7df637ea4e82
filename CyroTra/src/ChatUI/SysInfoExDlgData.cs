/*
 * Data for an extended system info dialog: chat text, foreground brush, an optional buttons bar
 * with left and right button view models, and ending alerts. Only HasButtonsBar notifies on
 * change, skipping equal values. The two button view models and the brush are created for each
 * instance, so they are never null unless replaced.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;

namespace CyroTra.ChatUI
{
    public class SysInfoExDlgData : MyNotifyPropertyChanged
    {
        public object ParentListViewModel { get; set; }
        public string DlgId { get; set; }
        public string ChatText { get; set; }

        public object DlgTagInfo { get; set; }


        public bool AlwaysDisplay { get; set; }

        private bool _hasButtonsBar;

        public bool HasButtonsBar
        {
            get => _hasButtonsBar;
            set
            {
                if(_hasButtonsBar == value)
                {
                    return;
                }
                _hasButtonsBar = value;

                // This uses a literal string rather than nameof. It must match the property name
                // exactly, or bindings will not refresh.
                OnPropertyChanged("HasButtonsBar");
            }
        }

        /// <summary>
        /// Each instance gets its own black brush, so changing one dialog's brush does not affect
        /// another.
        /// </summary>
        public SolidColorBrush ChatForeground { get; set; } = new SolidColorBrush(Colors.Black);

        public SysInfoDlgButtonViewModel RightBtnVM { get; set; } = new SysInfoDlgButtonViewModel();

        public SysInfoDlgButtonViewModel LeftBtnVM { get; set; } = new SysInfoDlgButtonViewModel();


        /// <summary>
        /// Both alerts start null until a caller assigns them.
        /// </summary>
        public SysAlertMsgDlgInfo RightBtnEndingAlert { get; set; }
        public SysAlertMsgDlgInfo LeftBtnEndingAlert { get; set; }

        public EnumConfirmDlgBtnStyle ButtonStyle { get; set; }
    }
}
