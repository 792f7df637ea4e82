/*
 * View model for one row of the chat output list: its index, role, message type, output channel,
 * the message's text data, and optional payloads for several system dialogs. It also provides a
 * static helper that removes a run of items from an ObservableCollection.
 */
using System.Collections.ObjectModel;

namespace CyroTra.UI
{
    public class OutputListItemViewModel : MyNotifyPropertyChanged
    {
        /// <summary>
        /// Idx is stored on every set, with no equality check and no change notification.
        /// </summary>
        private int _idx { get; set; }
        public int Idx
        {
            get => _idx;
            set
            {
                _idx = value;
            }
        }


        private RoleType _Role { get; set; }
        public RoleType Role
        {
            get => _Role;
            set
            {
                if (_Role == value)
                {
                    return;
                }
                _Role = value;
            }
        }

        public RoleMsgType ItemRoleMsgType { get; set; }

        public EnumOutputChatChannelIDX OutputChatChannel { get; set; }
        public OutputChatTextViewModel RoleChatData { get; set; } = new OutputChatTextViewModel();

        public SysInfoSelectCardsDlgData SysInfoSelectCardsDlg { get; set; }
        public SysInfoConfirmDlgData SysInfoConfirmDlg { get; set; }
        public SysInfoConfirmDlgWithTabsViewModel SysInfoConfirmDlgWithTabsDlg { get; set; }
        public SysInfoAdjustedTextResultDlgData SysInfoAdjustedTextDlg { get; set; }
        public SysInfoAdjustedColorResultDlgData SysInfoAdjustedColorDlg { get; set; }

        /// <summary>
        /// Removes size items starting at index by calling RemoveAt on the same index each time,
        /// since every removal shifts later items down. Returns false for a null collection or an
        /// index outside 0..Count-1, otherwise true; a size of 0 removes nothing. Example: from
        /// [a,b,c,d] with index 1 and size 2 it removes b, then c, leaving [a,d].
        /// </summary>
        public static bool RemoveRange<T>(ObservableCollection<T> collection, int index, int size)
        {
            if (collection == null) return false;
            if (index < 0 || index >= collection.Count)  return false;
            for (int i = 0; i < size; i++)
            {
                collection.RemoveAt(index);
            }
            return true;
        }
    }
}
