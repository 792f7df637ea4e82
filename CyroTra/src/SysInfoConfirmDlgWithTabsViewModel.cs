/*
 * Backs a confirm dialog that shows a set of tabs and has confirm, cancel and retry buttons. Only
 * replacing the whole TabItems collection raises a notification from this class. Tabs added to or
 * removed from the current collection are reported by the ObservableCollection itself, and each
 * tab reports its own text changes.
 */
using System.Collections.ObjectModel;
using System.Windows;

namespace CyroTra
{
    public class SysInfoConfirmDlgWithTabsViewModel : MyNotifyPropertyChanged
    {
        public object ParenetListViewModel { get; set; }

        public string DlgId { get; set; }
        public string Title { get; set; }

        public DlgClickOperationType DlgClickOperationType { get; set; }

        private ObservableCollection<MarkdownInfoTabItemModel> _TabItems;
        public ObservableCollection<MarkdownInfoTabItemModel> TabItems
        {
            get { return _TabItems; }
            set
            {
                _TabItems = value;
                OnPropertyChanged("TabItems");
            }
        }

        public object DlgTagInfo { get; set; }

        public SysInfoDlgButtonViewModel ConfirmBtnVM { get; set; }
        public SysInfoDlgButtonViewModel CancelBtnVM { get; set; }
        public SysInfoDlgButtonViewModel RetryBtnVM { get; set; }
    }
}
