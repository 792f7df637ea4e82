/*
 * Backs a confirm dialog with a left and a right button, whose view models carry their own click
 * events, plus an optional detail area. Only DetailBtnVisible and IsDetailVisible raise change
 * notifications, and only when their value actually changes. Every other property is a plain
 * auto-property, so later changes to it are not announced to bindings.
 */
using System.Windows;

namespace CyroTra
{
    public class SysInfoConfirmDlgData : MyNotifyPropertyChanged
    {
        public object ParenetListViewModel { get; set; }

        public string DlgId { get;  set; }
        public string Title { get;  set; }

        public string Content { get;  set; }

        public object DlgTagInfo { get;  set; }

        public DlgClickOperationType DlgClickOperationType { get;  set; }

        public SysInfoDlgButtonViewModel RightBtnVM { get;  set; }
        public SysInfoDlgButtonViewModel LeftBtnVM { get;  set; }
        public EnumConfirmDlgBtnStyle ConfirmDlgButtonStyle { get;  set; }

        /// <summary>
        /// Starts collapsed, so the detail button stays hidden until a caller sets it visible.
        /// </summary>
        Visibility _DetailBtnVisible { get; set; } = Visibility.Collapsed;
        public Visibility DetailBtnVisible
        {
            get
            {
                return _DetailBtnVisible;
            }
            set
            {
                if (_DetailBtnVisible == value)
                    return;

                _DetailBtnVisible = value;

                OnPropertyChanged("DetailBtnVisible");
            }
        }

        /// <summary>
        /// Defaults to false, so the detail area starts hidden.
        /// </summary>
        bool _IsDetailVisible { get; set; }
        public bool IsDetailVisible
        {
            get
            {
                return _IsDetailVisible;
            }
            set
            {
                if (_IsDetailVisible == value)
                    return;

                _IsDetailVisible = value;

                OnPropertyChanged("IsDetailVisible");
            }
        }

        public string DetailText { get; set; } = "";
    }
}
