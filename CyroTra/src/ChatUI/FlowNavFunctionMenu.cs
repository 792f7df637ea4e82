using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;

namespace CyroTra.ChatUI
{
    public class FlowNavFunctionMenuItemViewModel : MyNotifyPropertyChanged
    {
        string _Title;
        string _Description;
        /// <summary>
        /// A new item counts as built-in until NavFuncType is set. Only the exact value "User"
        /// marks a user prompt in the count.
        /// </summary>
        string _NavFuncType = "System";

        /// <summary>
        /// Gets or sets the title of the navigation item.
        /// </summary>
        public string Title { get { return _Title; } set { SetField(ref _Title, value, "Title"); } }

        /// <summary>
        /// Gets or sets the description of the navigation item.
        /// </summary>
        public string Description { get { return _Description; } set { SetField(ref _Description, value, "Description"); } }

        /// <summary>
        /// Gets or sets the type of the navigation item.
        /// </summary>
        public string NavFuncType { get { return _NavFuncType; } set { SetField(ref _NavFuncType, value, "NavFuncType"); } }

        /// <summary>
        /// Gets or sets the tag associated with the navigation item.
        /// </summary>
        public object Tag { get; set; }
    }

    public class FlowNavFunctionMenuEventArgs : EventArgs
    {
        // Data to be passed to the event handler
        public NavFuncItemModel NavFuncItemData { get; }
        /// <summary>
        /// This is the count of user prompts in the menu when the event was raised, taken from the
        /// control's cached value.
        /// </summary>
        public int UserPromptCount { get; }

        // Constructor
        public FlowNavFunctionMenuEventArgs(NavFuncItemModel navFuncItemModel, int existUserPromptCount)
        {
            NavFuncItemData = navFuncItemModel;
            UserPromptCount = existUserPromptCount;
        }
    }
    public class FlowNavFunctionMenuViewModel : MyNotifyPropertyChanged
    {
        public object ParentListViewModel { get; set; }
        public string DlgId { get; set; }
        public string Title { get; set; }
        public FUNCTION_ID FunctionId { get; set; }
        public object DlgTagInfo { get; set; }
        public ObservableCollection<FlowNavFunctionMenuItemViewModel> MenuList { get; set; }

        public event EventHandler<FlowNavFunctionMenuEventArgs> MenuClick;
        public void OnMenuClick(FlowNavFunctionMenuEventArgs e)
        {
            MenuClick?.Invoke(this, e);
        }
        public event EventHandler<FlowNavFunctionMenuEventArgs> AddNewClick;
        public void OnAddNewClick(FlowNavFunctionMenuEventArgs e)
        {
            AddNewClick?.Invoke(this, e);
        }

        public event EventHandler<FlowNavFunctionMenuEventArgs> DeleteClick;
        public void OnDeleteClick(FlowNavFunctionMenuEventArgs e)
        {
            DeleteClick?.Invoke(this, e);
        }

        public event EventHandler<FlowNavFunctionMenuEventArgs> EditClick;
        public void OnEditClick(FlowNavFunctionMenuEventArgs e)
        {
            EditClick?.Invoke(this, e);
        }
    }

    /// <summary>
    /// Interaction logic for FlowNavFunctionMenu.xaml
    /// </summary>
    public partial class FlowNavFunctionMenu : UserControl
    {
        private readonly FontStyleAwareControl _FontStyleAwareControl;
        /// <summary>
        /// -1 means the count has not been taken yet. It is reset and recomputed on each call, so
        /// later changes to MenuList or to DataContext are reflected.
        /// </summary>
        int _UserPromptCount = -1;
        public FlowNavFunctionMenu()
        {
            InitializeComponent();
            _FontStyleAwareControl = new FontStyleAwareControl(this);
        }

        /// <summary>
        /// Gets the count of user prompt navigation items.
        /// </summary>
        /// <returns>The count of user prompt navigation items.</returns>
        int GetUserPromptNavItemsCount()
        {
            _UserPromptCount = -1;
            if (_UserPromptCount == -1)
            {
                int cnt = 0;
                var vw = this.DataContext as FlowNavFunctionMenuViewModel;
                if (vw != null)
                {
                    // The null check above makes the ?. here redundant. A null MenuList would
                    // still make foreach throw.
                    foreach (FlowNavFunctionMenuItemViewModel item in vw?.MenuList)
                    {
                        if (item.NavFuncType == "User")
                        {
                            cnt++;
                        }
                    }
                }
                // When there is no view model, the count is 0 until a DataContext is set.
                _UserPromptCount = cnt;
            }
            return _UserPromptCount;
        }

        /// <summary>
        /// Handles the click event of the NewPromptBtn button.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments.</param>
        private void NewPromptBtn_Click(object sender, RoutedEventArgs e)
        {
            var vw = this.DataContext as FlowNavFunctionMenuViewModel;
            if (vw == null)
            {
                return;
            }

            // An empty PromptId and Name with FuncType "User" mark a prompt not yet saved, which
            // the AddNewClick handler fills in. The function name and title come from the menu's
            // FunctionId.
            var slItem = new NavFuncItemModel()
            {
                FunctionId = vw.FunctionId,
                PromptId = "",
                FuncName = FunctionsHelper.GetFuncNameFromFuncId(vw.FunctionId),
                FuncTitle = FunctionsHelper.GetFuncTitleFromFuncId(vw.FunctionId),
                Name = "",
                FuncType = "User",
                CustomPrompt = "",
                AutoSendChat = true,
            };
            vw.OnAddNewClick(new FlowNavFunctionMenuEventArgs(slItem, GetUserPromptNavItemsCount()));
        }

        /// <summary>
        /// Handles the click event of the OperationMenuBtn button.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        private void OperationMenuBtn_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            // A button without a ContextMenu does nothing. Opening the menu from code lets it
            // appear below the button on a normal left click.
            if (btn?.ContextMenu != null)
            {
                var menu = btn.ContextMenu;
                menu.PlacementTarget = btn;
                menu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                menu.IsOpen = true;
            }
        }

        /// <summary>
        /// Handles the click event of the EditMnu menu item.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments.</param>
        private void EditMnu_Click(object sender, RoutedEventArgs e)
        {
            var mnu = sender as MenuItem;
            if (mnu == null)
            {
                return;
            }

            var menuItemModel = mnu.DataContext as FlowNavFunctionMenuItemViewModel;
            if (menuItemModel == null)
            {
                return;
            }
            var slItem = menuItemModel?.Tag as NavFuncItemModel;
            if (slItem == null)
            {
                return;
            }

            var vw = this.DataContext as FlowNavFunctionMenuViewModel;
            if (vw == null)
            {
                return;
            }

            // A fresh copy is sent, so a handler that edits the arguments does not change the
            // NavFuncItemModel held in Tag. FunctionId and the names always come from the menu,
            // not from the item.
            var editSlItem = new NavFuncItemModel()
            {
                FunctionId = vw.FunctionId,
                PromptId = slItem.PromptId,
                FuncName = FunctionsHelper.GetFuncNameFromFuncId(vw.FunctionId),
                FuncTitle = FunctionsHelper.GetFuncTitleFromFuncId(vw.FunctionId),
                Name = slItem.Name,
                FuncType = slItem.FuncType,
                CustomPrompt = slItem.CustomPrompt,
                AutoSendChat = slItem.AutoSendChat,
            };

            vw.OnEditClick(new FlowNavFunctionMenuEventArgs(editSlItem, GetUserPromptNavItemsCount()));
        }

        /// <summary>
        /// Handles the click event of the DeleteMnu menu item.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments.</param>
        private void DeleteMnu_Click(object sender, RoutedEventArgs e)
        {
            var mnu = sender as MenuItem;
            if (mnu == null)
            {
                return;
            }

            var menuItemModel = mnu.DataContext as FlowNavFunctionMenuItemViewModel;
            if (menuItemModel == null)
            {
                return;
            }
            var slItem = menuItemModel?.Tag as NavFuncItemModel;
            if (slItem == null)
            {
                return;
            }

            var vw = this.DataContext as FlowNavFunctionMenuViewModel;
            if (vw == null)
            {
                return;
            }

            // The copy is built the same way as for Edit, so the delete handler gets the same
            // fields as the edit handler.
            var deleteSlItem = new NavFuncItemModel()
            {
                FunctionId = vw.FunctionId,
                PromptId = slItem.PromptId,
                FuncName = FunctionsHelper.GetFuncNameFromFuncId(vw.FunctionId),
                FuncTitle = FunctionsHelper.GetFuncTitleFromFuncId(vw.FunctionId),
                Name = slItem.Name,
                FuncType = slItem.FuncType,
                CustomPrompt = slItem.CustomPrompt,
                AutoSendChat = slItem.AutoSendChat,
            };
            vw.OnDeleteClick(new FlowNavFunctionMenuEventArgs(deleteSlItem, GetUserPromptNavItemsCount()));
        }

        /// <summary>
        /// Handles the click event for a ListBox item.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments.</param>
        private void ListBoxItem_Click(object sender, MouseButtonEventArgs e)
        {
            // Abort if click event is originating from a Button
            if (WPFCommon.FindParentElement<Button>(e.OriginalSource as DependencyObject) != null)
            {
                return;
            }

            var lb = sender as ListBoxItem;
            if (lb == null)
            {
                return;
            }

            var menuItemModel = lb.DataContext as FlowNavFunctionMenuItemViewModel;
            if (menuItemModel == null)
            {
                return;
            }
            var slItem = menuItemModel?.Tag as NavFuncItemModel;
            if (slItem == null)
            {
                return;
            }
            // No menu click is raised unless the item's Tag holds a NavFuncItemModel and
            // DataContext is the view model.
            var vw = this.DataContext as FlowNavFunctionMenuViewModel;
            if (vw != null)
            {
                vw.OnMenuClick(new FlowNavFunctionMenuEventArgs(slItem, GetUserPromptNavItemsCount()));
            }
        }
    }
}
