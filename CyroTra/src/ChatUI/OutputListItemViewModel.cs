using CyroTra.ChatUI;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security.Claims;
using System.Windows;

namespace CyroTra.ChatUI
{
    /// <summary>
    /// Represents an item in the output list view model.
    /// </summary>
    public class OutputListItemViewModel : MyNotifyPropertyChanged
	{
        int _idx = 0;

        /// <summary>
        /// Gets or sets the index of the item.
        /// </summary>
        public int Idx
        {
            get { return _idx; }
            set
            {
                // SetField raises a change notification, so bindings on Idx update. The
                // auto-properties below raise none, so they should be set before the item is
                // shown.
                SetField(ref _idx, value, "Idx");
            }
        }

        RoleType _Role;

        /// <summary>
        /// Gets or sets the role type of the item.
        /// </summary>
        public RoleType Role
        {
            get { return _Role; }
            set
            {
                SetField(ref _Role, value, "Role");
            }
        }

        /// <summary>
        /// Gets or sets the role message type of the item.
        /// </summary>
        public RoleMsgType ItemRoleMsgType { get; set; }

        /// <summary>
        /// Gets or sets the function ID associated with the item.
        /// </summary>
        public FUNCTION_ID FunctionId { get; set; }

        /// <summary>
        /// Gets or sets the system information dialog data.
        /// </summary>
        public SysInfoExDlgData SysInfoExDlg { get; set; }

        /// <summary>
        /// Gets or sets the system information select cards dialog data.
        /// </summary>
        public SysInfoSelectCardsDlgData SysInfoSelectCardsDlg { get; set; }

        /// <summary>
        /// Gets or sets the system confirmation dialog data.
        /// </summary>
        public SysConfirmDlgDataViewModel SysConfirmDlg { get; set; }

        /// <summary>
        /// Gets or sets the system confirmation dialog with tabs data.
        /// </summary>
        public SysConfirmDlgWithTabsViewModel SysConfirmDlgWithTabsDlg { get; set; }
        /// <summary>
        /// Each dialog property is read only by the template that matches ItemRoleMsgType, so the
        /// other dialog properties may stay null.
        /// </summary>
        public SysInfoAdjustedTextResultDlgData SysInfoAdjustedTextDlg { get; set; }
        public SysInfoAdjustedColorResultDlgData SysInfoAdjustedColorDlg { get; set; }

        /// <summary>
        /// Gets or sets the flow navigation function menu view model.
        /// </summary>
        public FlowNavFunctionMenuViewModel FlowNavFunctionMenuDlg { get; set; }

        /// <summary>
        /// Gets or sets the chat channel of the output.
        /// </summary>
        public EnumChattingPageIdx OutputChatChannel { get; set; } = EnumChattingPageIdx.NormalChatting;

        /// <summary>
        /// Gets or sets the role chat data.
        /// </summary>
        public OutputChatTextViewModel RoleChatData { get; set; } = new OutputChatTextViewModel();

        /// <summary>
        /// Removes a range of items from the collection.
        /// </summary>
        /// <typeparam name="T">The type of items in the collection.</typeparam>
        /// <param name="collection">The collection to remove items from.</param>
        /// <param name="index">The zero-based index of the range of items to remove.</param>
        /// <param name="size">The number of items to remove.</param>
        /// <returns>True if the items are successfully removed; otherwise, false.</returns>
        public static bool RemoveRange<T>(ObservableCollection<T> collection, int index, int size)
        {
            if (collection == null)
            {
                // A null collection or a start index outside [0, Count) yields false with nothing
                // removed. An empty collection therefore always returns false.
                return false;
            }

            // Only the start index is range-checked; size is not, so a count running past the end
            // makes RemoveAt throw, and the items removed before that are already gone.
            if (index < 0 || index >= collection.Count)
            {
                return false;
            }

            // Each RemoveAt shifts the later items down, so removing at the same index every time
            // takes a contiguous run. For example, index 2 and size 3 on five items removes the
            // items at 2, 3 and 4.
            for (int i = 0; i < size; i++)
            {
                // Every removal raises its own CollectionChanged notification, so a bound list
                // view updates once per item.
                collection.RemoveAt(index);
            }

            // A size of zero or less skips the loop and still returns true.
            return true;
        }
    }



    /// <summary>
    /// Backs the bar at the top of the chat page. Only Title raises a change notification.
    /// </summary>
    public class TopNavigationBarViewModel : MyNotifyPropertyChanged
    {
		string _Title = "";
        public string Title
		{
			get
			{
				return _Title;
			}
			set
			{
				// A repeated assignment of the same title raises no notification.
				if (_Title == value) return;
				_Title = value;
				OnPropertyChanged(nameof(Title));
			}
		}

		public System.Windows.Input.ICommand GoBackCommand
		{
			get
			{
                // Each read of the getter builds a new command whose action is empty.
                return new RelayCommand(() =>
                {
                });
			}
		}
    }
}
