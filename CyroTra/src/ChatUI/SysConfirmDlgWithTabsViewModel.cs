/*
 * Data for a confirm dialog with tabs, which SystemConfirmDlgWithTabsCard uses when its confirm,
 * cancel or retry button is clicked. The tab list and selected index notify the view when they
 * change. Assigning a non-empty tab list moves the selection back to the first tab.
 */
using System.Windows;
using System.Collections.ObjectModel;

namespace CyroTra.ChatUI
{
    public class SysConfirmDlgWithTabsViewModel : MyNotifyPropertyChanged
    {
        public object? ParentListViewModel { get; set; }
        public string DlgId { get; set; }
        public string Title{ get; set; }

        private int _SelectedTabIndex = 0;
        public int SelectedTabIndex
        {
            get => _SelectedTabIndex;
            set
            {
                SetField(ref _SelectedTabIndex, value);
            }
        }

        private ObservableCollection<MarkdownInfoTabItemModel> _TabItems;
        /// <summary>
        /// This setter has no equality check, so assigning the same collection still notifies. For
        /// example, with SelectedTabIndex at 2, assigning a three-tab list resets it to 0, while
        /// assigning null or an empty list leaves it at 2.
        /// </summary>
        public ObservableCollection<MarkdownInfoTabItemModel>? TabItems{ get => _TabItems; set
            {
                _TabItems = value;
                OnPropertyChanged();
                if (TabItems?.Count > 0)
                {
                    SelectedTabIndex = 0;
                }
            }
        }

        public object DlgTagInfo { get; set; }
        /// <summary>
        /// All three start null. The card invokes each one through ?., so a null button view model
        /// is skipped.
        /// </summary>
        public SysInfoDlgButtonViewModel ConfirmBtnVM { get; set; }
        public SysInfoDlgButtonViewModel CancelBtnVM { get; set; }
        public SysInfoDlgButtonViewModel RetryBtnVM { get; set; }
    }

}
