/*
 * Lets the user pick a document layout template, view and edit its ordered style rules, and edit
 * its page-level attributes (signature, margins, page numbers, 22x28 grid), pushing the results to
 * the Word service. The page keeps two copies of the current template: _LayoutTemplate is the
 * working copy that every handler edits in place, and _LayoutTemplateOri is a JSON round-trip
 * snapshot taken at load time, used to detect changes and to reset. RefreshLayoutStyleList
 * rebuilds the list box from StyleRules and gives each item an Index equal to its position, so
 * every list and context-menu handler maps a list index straight back to StyleRules. Page-level
 * attributes move from template to form through ResetTemplateBaseAttributes and from form to
 * template through ApplyTemplateBaseAttributes. Edits are persisted with
 * LayoutTemplates.SaveLayoutTemplate followed by WordService.SetActiveDocLayoutTemplate, so the
 * stored template and the one active in Word stay in step.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using CyroTra.ChatUI;
using CyroTra.DocLayouts;
using CyroTra.Services;
using Serilog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace CyroTra.Pages
{
    /// <summary>
    /// FastLayoutPageV2.xaml 的交互逻辑
    /// </summary>
    public partial class FastLayoutPageV2 : Page, IAINotifiablePage
    {
        /// <summary>
        /// Single entry point to the host services: the Office/Word service, the main page's
        /// navigation service and the parent window handle are all reached through it.
        /// </summary>
        private readonly ChatServiceProvider _ChatProvider;

        /// <summary>
        /// Application context, logger and managers taken from the chat provider once in the
        /// constructor; the logger is the sink for every caught exception on this page.
        /// </summary>
        private readonly AppBaseCtx _AppCtx;
        private readonly ILogger _AppLogger;
        private readonly IniOperations _IniOp;
        private readonly UserManager _UserMgr;
        private readonly ExtendManager _ExtMgr;

        /// <summary>
        /// Store of layout templates: lists them, loads and saves one by id, seeds defaults and
        /// remembers the last chosen template id.
        /// </summary>
        private LayoutTemplates _LayoutTemplatesManger { get; set; }
        /// <summary>
        /// Template summaries in the same order as the names added to templateComboBox, so a combo
        /// box index selects directly from this list.
        /// </summary>
        private List<DocLayoutTemplateBaseInfo> _DocLayoutTemplateBaseInfos;

        private List<string> _SkipChars = new List<string> { "\r", "\n", "\t", "/", " " };

        /// <summary>
        /// Folder under the user's program data directory, created in the constructor; a template's
        /// Dotfile that is not an existing path is looked up relative to it.
        /// </summary>
        private readonly string _TemplateRootDir;

        /// <summary>
        /// Working copy of the selected template; reorders, edits, deletions and checkbox clicks
        /// all change it in place, and it is the object saved and sent to Word.
        /// </summary>
        private LayoutTemplateDef _LayoutTemplate;
        /// <summary>
        /// Snapshot of the template as loaded, made by a JSON serialize/deserialize round trip so
        /// it is a separate object graph; switching templates compares against it and
        /// ButtonReset_Click restores from it.
        /// </summary>
        private LayoutTemplateDef _LayoutTemplateOri;

        /// <summary>
        /// Raised while TemplateComboBox_SelectionChanged sets the combo selection itself, so the
        /// nested SelectionChanged event returns immediately instead of repeating the save-and-load
        /// logic.
        /// </summary>
        private bool _IsSelectionChanging;
        /// <summary>
        /// Combo box index recorded whenever a selection is made in code; used as the fallback when
        /// a selection has to be put back and the event carries no removed item.
        /// </summary>
        private int _LastSelectedIndex;

        /// <summary>
        /// Resolves services first, then the template store and folder, and only then builds the
        /// UI, because init_ui reads named controls that exist only after InitializeComponent.
        /// </summary>
        public FastLayoutPageV2(ChatServiceProvider chatProvider)
        {
            _ChatProvider = chatProvider;
            _AppCtx = chatProvider.AppServicePv.AppCtx;
            _AppLogger = _AppCtx.AppLogger;
            _IniOp = _AppCtx.IniOp;
            _UserMgr = chatProvider.AppServicePv.UserManager;
            _ExtMgr = chatProvider.AppServicePv.ExtendManager;

            this._LayoutTemplatesManger = new LayoutTemplates(_AppCtx);
            // The folder is created up front so later Path.Combine lookups for dot files and file
            // dialogs have a real directory to refer to.
            _TemplateRootDir = Path.Combine(_AppCtx.UserProgramDataDir, "doc_layout_dots");
            if (!Directory.Exists(_TemplateRootDir))
            {
                Directory.CreateDirectory(_TemplateRootDir);
            }

            // Must come before init_ui: templateComboBox, listBox, the toggle buttons and tab
            // panels are created here.
            InitializeComponent();
            this.init_ui();
        }

        /// <summary>
        /// Fills the template combo box and loads one template as the working copy. The template
        /// chosen is defaultTemplateId, else the last-used id, else the first in the list. For
        /// example, with three templates and the last-used id matching the second, index 1 is
        /// selected and that template is loaded. When the store returns an empty list, indexing
        /// element 0 throws and the catch only logs it, so the page stays unpopulated.
        /// </summary>
        public void init_ui(string defaultTemplateId = null)
        {
            try
            {
                //初始化默认套版
                if (this._LayoutTemplatesManger.CountDocLayoutTemplates() == 0)
                {
                    // Seeds the default templates only when the store holds none, so a fresh
                    // install still has something to select.
                    _LayoutTemplatesManger.ResetDefaultLayoutTemplates();
                }

                this._DocLayoutTemplateBaseInfos = _LayoutTemplatesManger.GetDocLayoutTemplates();
                if (string.IsNullOrEmpty(defaultTemplateId))
                {
                    defaultTemplateId = _LayoutTemplatesManger.GetLastLayoutTemplateId();
                }
                // ItemsSource is cleared before Items.Clear because WPF refuses direct Items
                // changes while an ItemsSource is set.
                this.templateComboBox.ItemsSource = null;
                this.templateComboBox.Items.Clear();
                foreach (var item in this._DocLayoutTemplateBaseInfos)
                {
                    // Only names go into the combo box; the link back to the template record is
                    // purely the shared index into _DocLayoutTemplateBaseInfos.
                    this.templateComboBox.Items.Add(item.Name);
                }

                // FindIndex returns -1 when no summary has that id, which also covers a still-null
                // defaultTemplateId, and then the first template is used.
                var templateIndex = this._DocLayoutTemplateBaseInfos.FindIndex(item => item.TemplateId == defaultTemplateId);
                if (templateIndex == -1)
                {
                    this.templateComboBox.SelectedIndex = 0;//选择第一个
                    _LastSelectedIndex = 0;
                    defaultTemplateId = this._DocLayoutTemplateBaseInfos[0].TemplateId;
                }
                else
                {
                    this.templateComboBox.SelectedIndex = templateIndex;// 选择指定的模板
                    _LastSelectedIndex = templateIndex;
                }

                var layoutTemplate = _LayoutTemplatesManger.GetLayoutTemplate(defaultTemplateId);
                // The template becomes the working copy only if its rules could be shown; on a
                // refresh failure the previous working copy and snapshot stay in place.
                if (this.RefreshLayoutStyleList(layoutTemplate))
                {
                    _LayoutTemplate = layoutTemplate;
                    // The round trip gives the snapshot its own objects, so later in-place edits
                    // of _LayoutTemplate do not leak into it and a JSON comparison can detect
                    // them.
                    string serialized = JsonConvert.SerializeObject(layoutTemplate);
                    _LayoutTemplateOri = JsonConvert.DeserializeObject<LayoutTemplateDef>(serialized);

                    // Opens the style-rule tab by default.
                    this.toggleButton1.IsChecked = true;
                    this.tabContent1.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                _AppCtx.AppLogger.Error(ex, "init_ui bad~!");
            }

        }

        /// <summary>
        /// Native handle of the window hosting the chat panel, as held by the chat provider.
        /// </summary>
        private IntPtr GetParentWindowHandle()
        {
            return this._ChatProvider.ParentHWnd;
        }

        /// <summary>
        /// Navigates back without saving; unsaved changes remain only in this page instance's
        /// working copy.
        /// </summary>
        private void ReturnToChatingPage_Click(object sender, RoutedEventArgs e)
        {
            _ChatProvider.MainPage.UiNavService.GoBack();
        }

        /// <summary>
        /// The two toggle buttons act as mutually exclusive tab headers: checking one shows its
        /// panel, hides the other and unchecks the other button. Unchecking the other button raises
        /// its Unchecked event, not Checked, so this handler does not recurse.
        /// </summary>
        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                ToggleButton tbtn = (sender as ToggleButton);
                tbtn.IsChecked = true;
                if (tbtn == toggleButton1)
                {
                    this.tabContent1.Visibility = Visibility.Visible;
                    this.tabContent2.Visibility = Visibility.Collapsed;

                    toggleButton2.IsChecked = false;
                }
                else if (tbtn == toggleButton2)
                {
                    this.tabContent1.Visibility = Visibility.Collapsed;
                    this.tabContent2.Visibility = Visibility.Visible;
                    toggleButton1.IsChecked = false;

                    //重设模板的基础属性
                    this.ResetTemplateBaseAttributes(this._LayoutTemplate);
                }
            }
            catch (Exception ex)
            {
                _AppCtx.AppLogger.Error(ex, "ToggleButton_Checked bad~!");
            }

        }

        private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {

                e.Handled = false;
            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex, "listBox_SelectionChanged fail");
            }
        }

        /// <summary>
        /// Double-click opens the editor for the selected rule; passing the ListBoxItem as sender
        /// means EditLayoutStyleItem_Click falls back to listBox.SelectedIndex rather than a menu
        /// item's data.
        /// </summary>
        private void ListBoxItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // 双击执行
                Console.WriteLine("Selected index changed to: " + listBox.SelectedIndex);
                if (listBox.SelectedIndex >= 0)
                {
                    this.EditLayoutStyleItem_Click(sender, e);
                }
            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex, "ListBoxItem_MouseDoubleClick fail");
            }
        }

        /// <summary>
        /// A single click applies the clicked rule to the Word document. The list index is valid
        /// for StyleRules because RefreshLayoutStyleList builds items in StyleRules order; with
        /// nothing selected (-1) nothing is applied.
        /// </summary>
        private void ListBoxItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // 单击执行样式
                Console.WriteLine("Selected index changed to: " + listBox.SelectedIndex);
                if (listBox.SelectedIndex >= 0)
                {
                    var ruleptemplate = _LayoutTemplate.StyleRules[listBox.SelectedIndex];
                    this._ChatProvider.AppServicePv.OfficeService.WordService.ApplyArticleRangeLayoutRule(ruleptemplate);
                }
            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex, "ListBoxItem_MouseLeftButtonUp fail");
            }

        }

        /// <summary>
        /// Only traces the selected index to the console.
        /// </summary>
        private void ListBoxItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Console.WriteLine("Selected index changed to: " + listBox.SelectedIndex);
            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex, "ListBoxItem_MouseLeftButtonDown fail");
            }

        }

        /// <summary>
        /// Starts a move drag as soon as the mouse moves with the left button down over an item,
        /// carrying the item's FastLayoutItemV2 as the drag data. DoDragDrop blocks until the drop
        /// completes or is cancelled, and only then is the dragged item marked selected.
        /// </summary>
        private void ListBoxItem_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.LeftButton == MouseButtonState.Pressed && sender is ListBoxItem)
                {
                    ListBoxItem listBoxItem = (ListBoxItem)sender;
                    DragDrop.DoDragDrop(listBoxItem, listBoxItem.DataContext, DragDropEffects.Move);
                    listBoxItem.IsSelected = true;
                }

            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex, "ListBoxItem_PreviewMouseMove fail");
            }
        }

        /// <summary>
        /// Reorders rules when one list item is dropped on another. Both indexes come from
        /// listBox.Items, and the dragged data is fetched by the target's runtime type, so only
        /// data of the same item type is recognised. Example with rules [A,B,C,D]: dropping D (3)
        /// on B (1) removes index 3 and inserts at 1, giving [A,D,B,C]; dropping A (0) on C (2)
        /// gives [B,C,A,D]. The new order lives only in the working copy until something saves it.
        /// </summary>
        private void ListBoxItem_Drop(object sender, DragEventArgs e)
        {
            try
            {
                var targetItem = ((ListBoxItem)sender).DataContext;
                var draggedItem = e.Data.GetData(targetItem.GetType());

                var draggedIndex = listBox.Items.IndexOf(draggedItem);
                var targetIndex = listBox.Items.IndexOf(targetItem);



                if (draggedIndex != targetIndex)
                {
                    var ruleStyle = _LayoutTemplate.StyleRules[draggedIndex];

                    _LayoutTemplate.StyleRules.RemoveAt(draggedIndex);
                    _LayoutTemplate.StyleRules.Insert(targetIndex, ruleStyle);

                    // Rebuilds the list so every item's Index again equals its new position in
                    // StyleRules.
                    this.RefreshLayoutStyleList(_LayoutTemplate);
                }

            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex, "ListBoxItem_Drop fail");
            }
        }

        /// <summary>
        /// On a right-click that does not land on a list item, clears the selection, closes the
        /// item context menu and marks the event handled so it goes no further. The hit element's
        /// visual parents are walked until a ListBoxItem is found or the root is passed.
        /// </summary>
        private void ListBox_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {

                var hit = VisualTreeHelper.HitTest(listBox, e.GetPosition(listBox));
                if (hit != null)
                {
                    DependencyObject visual = hit.VisualHit;
                    while (visual != null && !(visual is ListBoxItem))
                    {
                        visual = VisualTreeHelper.GetParent(visual);
                    }

                    if (visual == null)
                    {
                        listBox.SelectedItem = null;
                        this.itemContextMenu.IsOpen = false;
                        e.Handled = true;
                    }
                }
                else
                {
                    listBox.SelectedItem = null;
                    this.itemContextMenu.IsOpen = false;
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex, "ListBox_PreviewMouseRightButtonDown fail");
            }

        }

        /// <summary>
        /// Closes the context menu once it loses keyboard focus.
        /// </summary>
        private void ContextMenu_LostFocus(object sender, RoutedEventArgs e)
        {

            ContextMenu contextMenu = sender as ContextMenu;
            if (contextMenu != null && contextMenu.IsOpen)
            {
                contextMenu.IsOpen = false;
            }
        }

        /// <summary>
        /// Closes the context menu once it loses mouse capture, for example after a click
        /// elsewhere.
        /// </summary>
        private void ContextMenu_LostMouseCapture(object sender, MouseEventArgs e)
        {
            ContextMenu contextMenu = sender as ContextMenu;
            if (contextMenu != null && contextMenu.IsOpen)
            {
                contextMenu.IsOpen = false;
            }
        }

        /// <summary>
        /// Edit button inside a list item template: the button's DataContext is the row's
        /// FastLayoutItemV2, whose Index selects the rule. A DataContext of another type makes
        /// layoutItem null and the resulting exception is only logged.
        /// </summary>
        private void Button_PreviewMouseDown_EditLayoutStyleItem_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var btn = sender as Button;
                if (btn != null)
                {
                    var layoutItem = btn.DataContext as FastLayoutItemV2;

                    var ruleStyle = _LayoutTemplate.StyleRules[layoutItem.Index];
                    this.EditLayoutStyleItem(ruleStyle);
                }
            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex, "Button_PreviewMouseDown fail");
            }
        }

        private void Button_PreviewMouseDown_DeleteLayoutStyleItem_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var btn = sender as Button;
                if (btn != null)
                {
                    var layoutItem = btn.DataContext as FastLayoutItemV2;
                    // Selecting the row first matters because DeleteLayoutStyleItem_Click reads
                    // listBox.SelectedIndex when its sender is not a MenuItem, which a Button is
                    // not.
                    this.listBox.SelectedIndex = layoutItem.Index;

                    DeleteLayoutStyleItem_Click(sender, e);
                }
            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex, "Button_PreviewMouseDown fail");
            }
        }

        /// <summary>
        /// Walks up the visual tree from child, checking child itself first, and returns the
        /// nearest element of type T, or null once the root is passed without a match.
        /// </summary>
        private static T FindAncestor<T>(DependencyObject child) where T : DependencyObject
        {
            var parent = child;

            while (parent != null && !(parent is T))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }

            return parent as T;
        }

        /// <summary>
        /// Shows or hides the delete entry depending on the CanDelete flag of the row under the
        /// mouse. The mouse position is converted through screen coordinates into the list box's
        /// own coordinates before hit testing. When no row is found under the mouse, canDelete
        /// stays true and the menu is closed.
        /// </summary>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            try
            {
                var contextMenu = sender as ContextMenu;
                if (contextMenu != null)
                {
                    bool canDelete = true;
                    var listBox = itemContextMenu.PlacementTarget as ListBox;
                    if (listBox != null)
                    {

                        var point = itemContextMenu.PlacementTarget.PointToScreen(Mouse.GetPosition(itemContextMenu.PlacementTarget));
                        var hitResult = VisualTreeHelper.HitTest(listBox, listBox.PointFromScreen(point));
                        if (hitResult != null)
                        {
                            var listBoxItem = FindAncestor<ListBoxItem>(hitResult.VisualHit);
                            if (listBoxItem != null)
                            {
                                var itemv2 = listBoxItem.DataContext as FastLayoutItemV2;
                                canDelete = itemv2.CanDelete;
                            }
                            else
                            {
                                //点击右键不是在列表项上
                                itemContextMenu.IsOpen = false;
                            }
                        }
                    }

                    var target = contextMenu.PlacementTarget;
                    foreach (var item in contextMenu.Items)
                    {
                        if (item is MenuItem menuItem)
                        {
                            // Menu entries are matched by their header text, so this toggle only
                            // works while the header string in the markup is exactly this text.
                            if (menuItem.Header.ToString() == "删除")
                            {
                                menuItem.Visibility = canDelete ? Visibility.Visible : Visibility.Collapsed;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex, "ContextMenu_Opened fail");
            }

        }

        /// <summary>
        /// Opens the style editor on the rule object itself, not on a copy, together with the names
        /// of the paragraph-scope rules. The window is modeless, so everything after the edit
        /// happens in its Closing handler: a duplicate name cancels the close and puts the old name
        /// back; otherwise the list is rebuilt, the template saved and made active in Word.
        /// </summary>
        private void EditLayoutStyleItem(LayoutStyleRule styleRule)
        {
            try
            {
                var oriName = styleRule.Name;
                var curSelectRuleNames = _LayoutTemplate.GetStyleRuleNameList("paragraph");

                var editorWindow = new FastLayoutStyleEditor(_ChatProvider, styleRule, curSelectRuleNames);

                // Closing is used rather than Closed because only Closing can cancel the close and
                // keep the editor open for a corrected name.
                editorWindow.Closing += (sender1, e1) => {
                    var editLayoutStyle = editorWindow.LayoutResultValue as CyroTra.DocLayouts.LayoutStyleRule;
                    if (editLayoutStyle != null)
                    {
                        //检查样式名是否重复
                        if (_LayoutTemplate.IsExistsRuleName(editLayoutStyle.Name, editLayoutStyle.RuleId))
                        {
                            // The result is cleared so that on a later close the handler only acts
                            // if the editor has produced a new result.
                            editorWindow.LayoutResultValue = null;
                            e1.Cancel = true;
                            MessageBox.Show($"样式名重复: {{ {editLayoutStyle.Name} }}", "OfficeAI 编辑错误", MessageBoxButton.OK, MessageBoxImage.Error);
                            // styleRule is the same object the editor received, so its name is
                            // restored here in case the editor already wrote the duplicate name
                            // into it.
                            styleRule.Name = oriName;
                        }
                        else
                        {
                            this.RefreshLayoutStyleList(_LayoutTemplate);
                            this._LayoutTemplatesManger.SaveLayoutTemplate(_LayoutTemplate);
                            _ChatProvider.AppServicePv.OfficeService.WordService.SetActiveDocLayoutTemplate(_LayoutTemplate);
                        }

                    }
                };

                // Show returns immediately; the method ends before the user finishes editing.
                editorWindow.Show();
            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex, "EditLayoutStyleItem_Click fail");
            }
        }

        /// <summary>
        /// Edits the rule for the selected row or, when invoked from a context-menu entry, for the
        /// row bound to that entry. With no selection and no menu data, index stays -1 and the
        /// out-of-range access is caught and logged.
        /// </summary>
        private void EditLayoutStyleItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                var curItem = this.listBox.SelectedItem;
                var index = this.listBox.SelectedIndex;

                // 如果是右键菜单点击的item相关的按钮点击区域，则获取右键菜单点击的item

                MenuItem menuItem = sender as MenuItem;

                if (menuItem != null)
                {
                    FastLayoutItemV2 item = menuItem.DataContext as FastLayoutItemV2;

                    if (item != null)
                    {
                        index = item.Index;
                    }
                }

                //从templates获取
                var ruleStyle = _LayoutTemplate.StyleRules[index];

                this.EditLayoutStyleItem(ruleStyle);

            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex, "EditLayoutStyleItem_Click fail");
            }
        }

        /// <summary>
        /// Deletes the chosen rule after an OK/Cancel confirmation, removing it by RuleId, then
        /// rebuilds the list, saves the template and makes it active in Word. An index of -1 (no
        /// selection, no menu data) does nothing.
        /// </summary>
        private void DeleteLayoutStyleItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var index = this.listBox.SelectedIndex;

                // 如果是右键菜单点击的item相关的按钮点击区域，则获取右键菜单点击的item

                MenuItem menuItem = sender as MenuItem;

                if (menuItem != null)
                {
                    FastLayoutItemV2 item = menuItem.DataContext as FastLayoutItemV2;

                    if (item != null)
                    {
                        if (index != item.Index)
                        {
                            index = item.Index;
                        }
                    }
                }

                if (index != -1)
                {
                    //从templates获取
                    var ruleStyle = _LayoutTemplate.StyleRules[index];
                    if (MessageBoxResult.OK == MessageBox.Show($"是要删除样式{{{ruleStyle.Name}}}吗？", "OfficeAI 样式删除", MessageBoxButton.OKCancel, MessageBoxImage.Warning))
                    {
                        _LayoutTemplate.DeleteStyleRule(ruleStyle.RuleId);
                        this.RefreshLayoutStyleList(_LayoutTemplate);
                        this._LayoutTemplatesManger.SaveLayoutTemplate(_LayoutTemplate);
                        _ChatProvider.AppServicePv.OfficeService.WordService.SetActiveDocLayoutTemplate(_LayoutTemplate);
                    }

                }
            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex, "DeleteLayoutStyleItem_Click fail");
            }
        }

        /// <summary>
        /// Selects the content in Word that matches the chosen rule; unlike edit and delete, the
        /// index is range-checked against StyleRules before use.
        /// </summary>
        private void SelectAllContentByLayoutStyleRule_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var index = this.listBox.SelectedIndex;

                // 如果是右键菜单点击的item相关的按钮点击区域，则获取右键菜单点击的item

                MenuItem menuItem = sender as MenuItem;

                if (menuItem != null)
                {
                    FastLayoutItemV2 item = menuItem.DataContext as FastLayoutItemV2;

                    if (item != null)
                    {
                        if (index != item.Index)
                        {
                            index = item.Index;
                        }
                    }
                }

                if (index >= 0 && index < _LayoutTemplate.StyleRules.Count)
                {
                    //从templates获取
                    var ruleStyle = _LayoutTemplate.StyleRules[index];

                    this._ChatProvider.AppServicePv.OfficeService.WordService.SelectContentByLayoutRule(ruleStyle);
                }
            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex, "ApplyLayoutStyleItem_Click fail");
            }
        }

        /// <summary>
        /// Swaps the chosen rule with the one above it. Example: index 2 is removed and reinserted
        /// at 1. Index 0 and -1 both fail the index &gt; 0 test, so the first row cannot move up.
        /// The change is not saved here.
        /// </summary>
        private void MoveUpLayoutStyleItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var index = this.listBox.SelectedIndex;

                // 如果是右键菜单点击的item相关的按钮点击区域，则获取右键菜单点击的item

                MenuItem menuItem = sender as MenuItem;

                if (menuItem != null)
                {
                    FastLayoutItemV2 item = menuItem.DataContext as FastLayoutItemV2;

                    if (item != null)
                    {
                        if (index != item.Index)
                        {
                            index = item.Index;
                        }
                    }
                }

                if (index != -1 && index > 0)
                {
                    //从templates获取
                    var ruleStyle = _LayoutTemplate.StyleRules[index];

                    _LayoutTemplate.StyleRules.RemoveAt(index);
                    _LayoutTemplate.StyleRules.Insert(index - 1, ruleStyle);

                    // The rebuild resets the selection to -1, so a repeated move needs the row to
                    // be selected again.
                    this.RefreshLayoutStyleList(_LayoutTemplate);
                }
            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex, "MoveUpLayoutStyleItem_Click fail");
            }
        }

        /// <summary>
        /// Moves the chosen rule one place down. Example with 4 rules: index 2 is reinserted at 3,
        /// while index 3 fails index &lt; Count - 1 and stays put. The change is not saved here.
        /// </summary>
        private void MoveDownLayoutStyleItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var index = this.listBox.SelectedIndex;

                // 如果是右键菜单点击的item相关的按钮点击区域，则获取右键菜单点击的item

                MenuItem menuItem = sender as MenuItem;

                if (menuItem != null)
                {
                    FastLayoutItemV2 item = menuItem.DataContext as FastLayoutItemV2;

                    if (item != null)
                    {
                        if (index != item.Index)
                        {
                            index = item.Index;
                        }
                    }
                }

                if (index != -1 && index < _LayoutTemplate.StyleRules.Count - 1)
                {
                    //从templates获取
                    var ruleStyle = _LayoutTemplate.StyleRules[index];

                    _LayoutTemplate.StyleRules.RemoveAt(index);
                    _LayoutTemplate.StyleRules.Insert(index + 1, ruleStyle);

                    this.RefreshLayoutStyleList(_LayoutTemplate);
                }
            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex, "MoveDownLayoutStyleItem_Click fail");
            }
        }

        /// <summary>
        /// Switches the working template when the user picks another entry. The current working
        /// copy is first compared with its load-time snapshot as JSON; if they differ it is saved
        /// and made active in Word before the new template is loaded, snapshotted, shown in the
        /// form and remembered as the last-used id.
        /// </summary>
        private void TemplateComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (_IsSelectionChanging)
                {
                    return;
                }

                ComboBox comboBox = sender as ComboBox;
                if (comboBox != null)
                {
                    var selectedIndex = comboBox.SelectedIndex;
                    if (selectedIndex >= 0 && selectedIndex < this._DocLayoutTemplateBaseInfos.Count)
                    {
                        // Comparing whole-object JSON means any change, including a reordering of
                        // StyleRules or a checkbox click, counts as an edit that triggers a save.
                        var curValStr = JsonConvert.SerializeObject(this._LayoutTemplate);
                        var oriValStr = JsonConvert.SerializeObject(this._LayoutTemplateOri);
                        bool retVal = false;
                        if (curValStr.Equals(oriValStr))
                        {
                            retVal = true;
                        }
                        else
                        {
                            // The outgoing template is saved under its own identity before
                            // _LayoutTemplate is replaced; without this, in-place edits would be
                            // lost on the switch.
                            this._LayoutTemplatesManger.SaveLayoutTemplate(this._LayoutTemplate);
                            _ChatProvider.AppServicePv.OfficeService.WordService.SetActiveDocLayoutTemplate(_LayoutTemplate);
                            retVal = true;
                        }

                        if (retVal)
                        {
                            var templateBaseInfo = this._DocLayoutTemplateBaseInfos[selectedIndex];
                            var layoutTemplate = this._LayoutTemplatesManger.GetLayoutTemplate(templateBaseInfo.TemplateId);

                            // Only when the new template's rules display does it replace the
                            // working copy; otherwise the list may be cleared while the old
                            // template stays current.
                            if (this.RefreshLayoutStyleList(layoutTemplate))
                            {
                                _LayoutTemplate = layoutTemplate;
                                var serialized = JsonConvert.SerializeObject(layoutTemplate);
                                this._LayoutTemplateOri = JsonConvert.DeserializeObject<LayoutTemplateDef>(serialized);

                                ResetTemplateBaseAttributes(layoutTemplate);

                                // Stored so that init_ui reopens this template next time via
                                // GetLastLayoutTemplateId.
                                this._LayoutTemplatesManger.SetLastLayoutTemplateId(templateBaseInfo.TemplateId);
                            }
                        }
                        else
                        {
                            // The guard is raised around the programmatic reselection so the
                            // SelectionChanged it triggers returns at the top instead of running
                            // this logic again.
                            _IsSelectionChanging = true;

                            e.Handled = true;
                            if(e.RemovedItems.Count > 0)
                            {
                                comboBox.SelectedItem = e.RemovedItems[0];
                            }
                            else
                            {
                                comboBox.SelectedIndex = _LastSelectedIndex;
                            }

                            _IsSelectionChanging = false;
                        }


                    }
                }

            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex, "TemplateComboBox_SelectionChanged fail");
            }
        }

        /// <summary>
        /// Rebuilds the list box from a template's StyleRules and returns true on success. Items
        /// are created in StyleRules order with Index set to the position, which is the contract
        /// all list handlers rely on. Any exception, such as one from creating a FontFamily or
        /// reading a missing Format, is logged and false is returned after the list has already
        /// been cleared.
        /// </summary>
        private bool RefreshLayoutStyleList(LayoutTemplateDef layoutTemplate)
        {
            bool retVal = false;

            try
            {
                // Clearing ItemsSource and selection first means no stale selection index can
                // point into the new collection.
                this.listBox.ItemsSource = null;
                this.listBox.SelectedIndex = -1;
                this.listBox.SelectedItem = null;

                var anItems = new ObservableCollection<FastLayoutItemV2>();
                var index = 0;
                foreach (var ruleStyle in layoutTemplate.StyleRules)
                {
                    anItems.Add(new FastLayoutItemV2()
                    {
                        Index = index,
                        Text = ruleStyle.Name,
                        FontFamily = new FontFamily(ruleStyle.Format.Font.FontFamilyCN),
                        FontSize = ruleStyle.Format.Font.FontSize,
                        TextColor = ruleStyle.Format.Font.GetMediaColorBrush(),
                        Bold = ruleStyle.Format.Font.Bold ? "Bold" : "",
                        Italic = ruleStyle.Format.Font.Italic ? "Italic" : "",
                        Underline = ruleStyle.Format.Font.Underline ? "Underline" : "",
                        ScopeText = GetLayoutItemStyleScopeText(ruleStyle),
                        CanDelete = ruleStyle.CanDelete
                    });

                    index++;
                }

                this.listBox.ItemsSource = anItems;

                retVal = true;
            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex, "RefreshLayoutStyleList fail");
            }

            return retVal;
        }

        /// <summary>
        /// Turns a rule's StyleScope into the display text for its row: one text each for "domain",
        /// "paragraph" and "character", a fixed text for a null rule and an empty string for any
        /// other scope.
        /// </summary>
        private string GetLayoutItemStyleScopeText(LayoutStyleRule rule)
        {
            string retVal = string.Empty;

            if (rule == null)
            {
                return "未知格式";
            }

            if (rule.StyleScope == "domain")
            {
                retVal = "模板内置位置";
            }
            else if (rule.StyleScope == "paragraph")
            {
                retVal = "段落";
            }
            else if (rule.StyleScope == "character")
            {
                retVal = "重点词句";
            }

            return retVal;
        }

        /// <summary>
        /// Copies the template's page-level attributes into the form controls. Each group is
        /// written only when its sub-object exists, so a template without, say, a Margin leaves
        /// those controls showing the previous template's values. Numbers use "F2" in the current
        /// culture, e.g. 2.5 becomes "2.50", matching the culture float.Parse uses when reading
        /// them back.
        /// </summary>
        private void ResetTemplateBaseAttributes(LayoutTemplateDef layoutTemplate)
        {
            try
            {
                if (layoutTemplate == null)
                {
                    return;
                }
                this.templateName.Text = layoutTemplate.Name;
                this.templateDescription.Text = layoutTemplate.Description;
                this.templateDotfile.Text = layoutTemplate.Dotfile;

                if (layoutTemplate?.Signature != null)
                {
                    this.signatureWidth.Text = layoutTemplate.Signature.Width.ToString("F2");
                    this.signatureHeight.Text = layoutTemplate.Signature.Height.ToString("F2");
                    this.signaturePath.Text = layoutTemplate.Signature.ImagePath;
                    if (layoutTemplate.Signature.Enabled)
                    {
                        this.groupCheckBoxSignature.IsChecked = true;
                    }
                    else
                    {
                        this.groupCheckBoxSignature.IsChecked = false;
                    }
                }

                if (layoutTemplate?.Margin != null)
                {
                    this.marginLeft.Text = layoutTemplate.Margin.Left.ToString("F2");
                    this.marginTop.Text = layoutTemplate.Margin.Top.ToString("F2");
                    this.marginRight.Text = layoutTemplate.Margin.Right.ToString("F2");
                    this.marginBottom.Text = layoutTemplate.Margin.Bottom.ToString("F2");
                    if (layoutTemplate.Margin.Enabled)
                    {
                        this.groupCheckBoxMargin.IsChecked = true;
                    }
                    else
                    {
                        this.groupCheckBoxMargin.IsChecked = false;
                    }
                }

                if (layoutTemplate?.PageNumber != null)
                {
                    this.pageNumberOddEven.IsChecked = layoutTemplate.PageNumber.OddEven;


                    // Position choices are rebuilt from the public constants of PageNumberPosition
                    // each time, as strings of their values; selecting
                    // layoutTemplate.PageNumber.Position works when that string equals one of
                    // them.
                    var constants = this.GetAllConstants(typeof(PageNumberPosition));
                    pageNumberPosition.Items.Clear();
                    foreach (var item in constants)
                    {
                        pageNumberPosition.Items.Add(item.Value.ToString());
                    }

                    pageNumberPosition.SelectedItem = layoutTemplate.PageNumber.Position;
                    this.pageNumberFontSize.Text = layoutTemplate.PageNumber.FontSize.ToString("F2");
                    this.pageNumberFormat.Text = layoutTemplate.PageNumber.Format;

                    // Installed fonts are enumerated and sorted by name on every reset; the
                    // collection is disposed once the family list has been copied out.
                    List<System.Drawing.FontFamily> fonts;
                    using (var installedFontCollection = new System.Drawing.Text.InstalledFontCollection())
                    {
                        fonts = installedFontCollection.Families.ToList();
                        fonts = fonts.OrderBy(f => f.Name).ToList();
                    }

                    this.pageNumberFontFamily.ItemsSource = fonts;

                    // A new FontFamily instance is assigned, so the selection takes effect only if
                    // the combo box finds an item equal to it.
                    this.pageNumberFontFamily.SelectedItem = new System.Drawing.FontFamily(layoutTemplate.PageNumber.FontFamily);
                    if (layoutTemplate.PageNumber.Show)
                    {
                        this.groupCheckBoxPageNumber.IsChecked = true;
                    }
                    else
                    {
                        this.groupCheckBoxPageNumber.IsChecked = false;
                    }
                }

                if (layoutTemplate?.PageRowCol2228 != null)
                {
                    if (layoutTemplate.PageRowCol2228.Enabled)
                    {
                        this.layout22x28.IsChecked = true;
                    }
                    else
                    {
                        this.layout22x28.IsChecked = false;
                    }
                }
            }
            catch(Exception ex)
            {
                this._AppLogger.Error(ex, "ResetTemplateBaseAttributes fail");
            }
        }

        /// <summary>
        /// Copies the form controls back into the template and returns true only if every step
        /// succeeds. Numbers go through float.Parse with the current culture, so an unparsable
        /// field throws and false is returned. Fields written before the failure stay written: with
        /// marginTop set to "abc", the signature values and Margin.Left are already updated when
        /// Top throws. The object is changed in place; the ref is never reassigned.
        /// </summary>
        private bool ApplyTemplateBaseAttributes(ref LayoutTemplateDef layoutTemplate)
        {
            bool retVal = false;

            try
            {
                if (layoutTemplate == null)
                {
                    return false;
                }
                layoutTemplate.Name = this.templateName.Text;
                layoutTemplate.Description = this.templateDescription.Text;
                layoutTemplate.Dotfile = this.templateDotfile.Text;

                if (layoutTemplate?.Signature != null)
                {
                    layoutTemplate.Signature.Width = float.Parse(this.signatureWidth.Text);
                    layoutTemplate.Signature.Height = float.Parse(this.signatureHeight.Text);
                    layoutTemplate.Signature.ImagePath = this.signaturePath.Text;
                    layoutTemplate.Signature.Enabled = this.groupCheckBoxSignature.IsChecked.GetValueOrDefault();
                }

                if (layoutTemplate?.Margin != null)
                {
                    layoutTemplate.Margin.Left = float.Parse(this.marginLeft.Text);
                    layoutTemplate.Margin.Top = float.Parse(this.marginTop.Text);
                    layoutTemplate.Margin.Right = float.Parse(this.marginRight.Text);
                    layoutTemplate.Margin.Bottom = float.Parse(this.marginBottom.Text);
                    layoutTemplate.Margin.Enabled = this.groupCheckBoxMargin.IsChecked.GetValueOrDefault();
                }

                if (layoutTemplate?.PageNumber != null)
                {
                    layoutTemplate.PageNumber.OddEven = this.pageNumberOddEven.IsChecked.GetValueOrDefault();
                    // An empty position selection yields null here.
                    layoutTemplate.PageNumber.Position = this.pageNumberPosition.SelectedItem as string;
                    layoutTemplate.PageNumber.FontSize = float.Parse(this.pageNumberFontSize.Text);
                    layoutTemplate.PageNumber.Format = this.pageNumberFormat.Text;
                    var fontFamily = this.pageNumberFontFamily.SelectedItem as System.Drawing.FontFamily;
                    // With no font selected, fontFamily is null, the access throws, and the whole
                    // method returns false.
                    layoutTemplate.PageNumber.FontFamily = fontFamily.Name;
                    layoutTemplate.PageNumber.Show = this.groupCheckBoxPageNumber.IsChecked.GetValueOrDefault();
                }

                if (layoutTemplate?.PageRowCol2228 != null)
                {
                    layoutTemplate.PageRowCol2228.Enabled = this.layout22x28.IsChecked.GetValueOrDefault();
                }

                retVal = true;
            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex, "ApplyTemplateBaseAttributes fail");
            }

            return retVal;
        }

        /// <summary>
        /// Re-reads the template's dot file and brings its "domain" rules in line with the fields
        /// the file reports, matching by DomainName. Example: existing domains {A, B} and file
        /// domains {B, C} remove A, add C and keep B with its current settings. Returns the Word
        /// service's result; an empty Dotfile returns false without reading.
        /// </summary>
        private bool ExtractTemplateDotFileStyleRuleList(ref LayoutTemplateDef layoutTemplate)
        {
            bool retVal = false;

            try 
            {
                if (string.IsNullOrEmpty(layoutTemplate.Dotfile))
                {
                    return false;
                }

                List<CyroTra.DocLayouts.LayoutStyleRule> layoutStyleRules = new List<LayoutStyleRule>();
                var realFilePath = string.Empty;

                // Dotfile may be a full path or a name relative to _TemplateRootDir; when neither
                // exists, realFilePath stays empty and is still passed to the Word service.
                if (File.Exists(layoutTemplate.Dotfile))
                {
                    realFilePath = layoutTemplate.Dotfile;
                }
                else
                {
                    var tmpFileName = Path.Combine(_TemplateRootDir, layoutTemplate.Dotfile);
                    if (File.Exists(tmpFileName))
                    {
                        realFilePath = tmpFileName;
                    }
                }

                retVal = this._ChatProvider.AppServicePv.OfficeService.WordService.GetLayoutStyleRuleListFromDotFile(realFilePath, ref layoutStyleRules);
                // An empty rule list from the file leaves the template untouched rather than
                // removing every domain rule.
                if (retVal && layoutStyleRules.Count > 0)
                {
                    var oldDomainList = layoutTemplate.GetStyleRuleList("domain");

                    var removeItemList = oldDomainList.Where(x => !layoutStyleRules.Exists(y => y.DomainName == x.DomainName)).ToList();

                    var addItemList = layoutStyleRules.Where(x => !oldDomainList.Exists(y => y.DomainName == x.DomainName)).ToList();

                    foreach (var item in removeItemList)
                    {
                        layoutTemplate.StyleRules.Remove(item);
                    }

                    layoutTemplate.StyleRules.AddRange(addItemList);
                }
            }
            catch(Exception ex)
            {
                this._AppLogger.Error(ex, "ExtractTemplateDotFileStyleRuleList fail");
            }

            return retVal;
        }

        /// <summary>
        /// Returns every public constant of a type, including inherited ones through
        /// FlattenHierarchy, keyed by field name. IsLiteral with !IsInitOnly selects const fields
        /// and leaves out static readonly ones; each value is also traced to the console.
        /// </summary>
        private Dictionary<string, object> GetAllConstants(Type type)
        {
            Dictionary<string, object> retVal = new Dictionary<string, object>();
            BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy;

            foreach (var field in type.GetFields(flags).Where(field => field.IsLiteral && !field.IsInitOnly))
            {
                string name = field.Name;                // 获取常量名
                object value = field.GetValue(null);     // 获取常量值
                Console.WriteLine($"常量名: {name}, 值: {value}");
                retVal.Add(name, value);
            }

            return retVal;
        }

        /// <summary>
        /// Reads the selected position index but stores nothing; the position is taken from the
        /// combo box only when ApplyTemplateBaseAttributes runs.
        /// </summary>
        private void PageNumberPositionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ComboBox comboBox = sender as ComboBox;
                if (comboBox != null)
                {
                    var selectedIndex = comboBox.SelectedIndex;
                }
            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex, "PageNumberPositionComboBox_SelectionChanged fail");
            }
        }

        /// <summary>
        /// Builds a WPF FontFamily from the selection without storing it; the page-number font
        /// reaches the template only through ApplyTemplateBaseAttributes.
        /// </summary>
        private void PageNumberFontFamilyComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var fontFamily = pageNumberFontFamily.SelectedItem as System.Drawing.FontFamily;
                if (fontFamily != null)
                {
                    var selectedFontFamily = new FontFamily(fontFamily.Name);
                }
            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex, "PageNumberFontFamilyComboBox_SelectionChanged fail");
            }
        }

        /// <summary>
        /// Lets the user pick a .dot template file, starting in the folder of the current path if
        /// that file exists, else in the Documents folder. Only the text box changes; the template
        /// picks it up on Apply or Save.
        /// </summary>
        private void ButtonSelectTemplateDotFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = "域模板文件 (*.dot)|*.dot|所有文件 (*.*)|*.*";
                openFileDialog.FilterIndex = 1;

                if (!string.IsNullOrEmpty(this.templateDotfile.Text) && File.Exists(this.templateDotfile.Text))
                {
                    openFileDialog.InitialDirectory = Path.GetDirectoryName(this.templateDotfile.Text);
                }
                else
                {
                    openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                }

                if (openFileDialog.ShowDialog() == true)
                {
                    string selectedFilePath = openFileDialog.FileName;
                    this.templateDotfile.Text = selectedFilePath;
                }
            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex, "ButtonSelectSignaturePath_Click fail");
            }
        }

        /// <summary>
        /// Same picker flow for the signature image, filtered to .png by default; only the
        /// signaturePath text box is updated.
        /// </summary>
        private void ButtonSelectSignaturePath_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = "签章图片 (*.png)|*.png|所有文件 (*.*)|*.*";
                openFileDialog.FilterIndex = 1;

                if (!string.IsNullOrEmpty(this.signaturePath.Text) && File.Exists(this.signaturePath.Text))
                {
                    openFileDialog.InitialDirectory = Path.GetDirectoryName(this.signaturePath.Text);
                }
                else
                {
                    openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                }
                

                if (openFileDialog.ShowDialog() == true)
                {
                    string selectedFilePath = openFileDialog.FileName;
                    this.signaturePath.Text = selectedFilePath;
                }
            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex, "ButtonSelectSignaturePath_Click fail");
            }
        }

        /// <summary>
        /// Discards unsaved edits by replacing the working copy with a fresh deserialization of the
        /// snapshot, so the snapshot itself stays untouched for a later reset or comparison. Form
        /// and list are reloaded; nothing is saved.
        /// </summary>
        private void ButtonReset_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var curValStr = JsonConvert.SerializeObject(this._LayoutTemplateOri);
                this._LayoutTemplate = JsonConvert.DeserializeObject<LayoutTemplateDef>(curValStr);
                ResetTemplateBaseAttributes(this._LayoutTemplate);
                RefreshLayoutStyleList(this._LayoutTemplate);
            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex, "ButtonReset_Click fail");
            }
        }

        /// <summary>
        /// Applies the current working template to the Word document. The dot-file domain rules are
        /// re-synced only when the form values were read without error, but the layout call runs
        /// either way with whatever the template holds. The result is not saved here; since the
        /// snapshot is unchanged, a later template switch finds the difference and saves it.
        /// </summary>
        private void ButtonApply_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ApplyTemplateBaseAttributes(ref this._LayoutTemplate))
                {
                    ExtractTemplateDotFileStyleRuleList(ref this._LayoutTemplate);
                }
                this._ChatProvider.AppServicePv.OfficeService.WordService.FuncArticleLayoutV2Local(this._LayoutTemplate, true);
                // Rebuilds the list so domain rules added or removed by the dot-file sync appear.
                RefreshLayoutStyleList(this._LayoutTemplate);
            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex, "ButtonApply_Click fail");
            }
        }

        /// <summary>
        /// Checkbox clicks write straight into the working template, so the group's state changes
        /// before Apply; ApplyTemplateBaseAttributes later writes the same value again.
        /// </summary>
        private void CheckBoxMargin_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckBox checkBox = sender as CheckBox;
                if (checkBox != null)
                {
                    bool isChecked = checkBox.IsChecked.GetValueOrDefault();
                    if (this._LayoutTemplate?.Margin != null)
                    {
                        this._LayoutTemplate.Margin.Enabled = isChecked;
                    }
                }
            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex, "CheckBoxMargin_Click fail");
            }
        }

        /// <summary>
        /// Same immediate write-through for whether page numbers are shown.
        /// </summary>
        private void CheckBoxPageNumber_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckBox checkBox = sender as CheckBox;
                if (checkBox != null)
                {
                    bool isChecked = checkBox.IsChecked.GetValueOrDefault();
                    if (this._LayoutTemplate?.PageNumber != null)
                    {
                        this._LayoutTemplate.PageNumber.Show = isChecked;
                    }
                }
            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex, "CheckBoxPageNumber_Click fail");
            }
        }

        /// <summary>
        /// Same immediate write-through for the 22x28 grid flag.
        /// </summary>
        private void CheckBoxLayout22x28_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckBox checkBox = sender as CheckBox;
                if (checkBox != null)
                {
                    bool isChecked = checkBox.IsChecked.GetValueOrDefault();
                    if (this._LayoutTemplate?.PageRowCol2228 != null)
                    {
                        this._LayoutTemplate.PageRowCol2228.Enabled = isChecked;
                    }
                }
            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex, "CheckBoxLayout22x28_Click fail");
            }
        }

        /// <summary>
        /// Same immediate write-through for the signature flag.
        /// </summary>
        private void CheckBoxSignature_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckBox checkBox = sender as CheckBox;
                if (checkBox != null)
                {
                    bool isChecked = checkBox.IsChecked.GetValueOrDefault();
                    if (this._LayoutTemplate?.Signature != null)
                    {
                        this._LayoutTemplate.Signature.Enabled = isChecked;
                    }
                }
            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex, "CheckBoxSignature_Click fail");
            }
        }

        /// <summary>
        /// Creates a custom paragraph-scope rule with default font and paragraph settings and opens
        /// the editor on it. The RuleId is "custom_id_" followed by 17 digits of the local time
        /// down to milliseconds. The rule joins the template only if the editor closes with a
        /// result whose name is not taken; then the template is saved and made active in Word.
        /// </summary>
        private void CreateRuleStyle_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var longTimeStr = DateTime.Now.ToString("yyyyMMddHHmmssfff");

                var createRuleStyle = new LayoutStyleRule
                {
                    RuleId = $"custom_id_{longTimeStr}",
                    Name = "请输入创建样式名称",
                    Type = "custom",
                    StyleScope = "paragraph",

                    DomainName = "",
                    DomainDefaultValue = "",
                    Format = new LayoutFormatStyle
                    {
                        Font = new LayoutFontStyle
                        {
                            FontFamilyCN = System.Drawing.SystemFonts.DefaultFont.FontFamily.Name,
                            FontSize = 16, // 字体大小,  以磅为单位
                            FontColor = "#000000", //字体颜色
                            Bold = false, //字体加粗
                            Italic = false, //字体斜体
                            Underline = false, //字体下划线
                        },
                        Paragraph = new LayoutParagraphSytle
                        {
                            ParagraphAlignment = "left", //段落对齐事（"left", "center", "right", "justified"中的一种）
                            FirstLineIndent = 0, //行首缩进字符数量
                            TextIndentBefore = 0, //左缩进字符数量
                            TextIndentAfter = 0, //右缩进字符数量
                            ParagraphSpaceBefore = 0, //段前(单位：行)
                            ParagraphSpaceAfter = 0, //段后(单位：行)
                            RowHeightType = EnumRowHeightType.Single, //行高类型（"single", "1.5", "2", "AtLeast", "Exactly", "Multiple"中的一种）
                            RowHeightValue = 12 //行高值, 以磅为单位
                        },
                    },
                    Paragraphs = false,
                    Enabled = true,
                    CanDelete = true,
                };

                var curSelectRuleNames = this._LayoutTemplate.GetStyleRuleNameList("paragraph");
                var editorWindow = new FastLayoutStyleEditor(_ChatProvider, createRuleStyle, curSelectRuleNames);

                editorWindow.Closing += (sender1, e1) => {
                    var editLayoutStyle = editorWindow.LayoutResultValue as CyroTra.DocLayouts.LayoutStyleRule;
                    if (editLayoutStyle != null)
                    {
                        //检查样式名是否重复
                        if (this._LayoutTemplate.IsExistsRuleName(editLayoutStyle.Name, null))
                        {
                            editorWindow.LayoutResultValue = null;
                            e1.Cancel = true;
                            MessageBox.Show($"样式名重复: {{ {editLayoutStyle.Name} }}", "OfficeAI 编辑错误", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        else
                        {
                            // The rule is appended at the end, so it shows as the last row after
                            // the rebuild.
                            this._LayoutTemplate.StyleRules.Add(editLayoutStyle);
                            this.RefreshLayoutStyleList(this._LayoutTemplate);
                            this._LayoutTemplatesManger.SaveLayoutTemplate(this._LayoutTemplate);
                            this._ChatProvider.AppServicePv.OfficeService.WordService.SetActiveDocLayoutTemplate(this._LayoutTemplate);
                        }

                    }
                };

                editorWindow.Closed += (sender1, e1) => {

                };

                // The title is set after construction so this editor is labelled as a create
                // dialog.
                editorWindow.Title = "OfficeAI 创建样式";
                editorWindow.Show();
            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex, "CreateRuleStyle_Click fail");
            }
        }

        /// <summary>
        /// Asks the Word service to clear the paragraph formatting of the active document.
        /// </summary>
        private void ClearDocumentFormatting_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this._ChatProvider.AppServicePv.OfficeService.WordService.ClearDocumentParagraphsFormatting();
            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex, "ClearDocumentFormatting_Click fail");
            }
        }

        /// <summary>
        /// Asks the Word service to select the content matching the rules of the working template.
        /// </summary>
        private void SelectAllContentLayoutRule_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this._ChatProvider.AppServicePv.OfficeService.WordService.SelectAllContentLayoutRule(this._LayoutTemplate);
            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex, "SelectAllContentLayoutRule_Click fail");
            }
        }

        /// <summary>
        /// Sends a request to the AI chat panel: it navigates to the layout chat page, uses the
        /// article_layout_v2 function and sends at once the chat text made of the "/ai_layout_v2: "
        /// prefix plus a resource string.
        /// </summary>
        private void PreviewLayoutBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this._ChatProvider.AppServicePv.OfficeService.ActiveFuncIdChatSendtoAIPanel(new FuncIdChatSendToAIPanelArgs()
                {
                    NavPageIdx = EnumNavPageIdx.LayoutChatIdx,
                    ChatFuncId = FUNCTION_ID.article_layout_v2,
                    SystemTipText = "",
                    HasContent = true,
                    Content = "Content",
                    ChatInputText = "/ai_layout_v2: " + Properties.Resources.OnekeyLayoutChatText,
                    InvokeAIPanelFunctions = null,
                    AutoSendChat = true,
                });
            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex, "PreviewLayoutBtn_Click fail");
            }
        }

        private void SaveAsNewTemplateBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The save only goes ahead when the form values were copied in without error.
                if (!this.ApplyTemplateBaseAttributes(ref this._LayoutTemplate))
                {
                    MessageBox.Show("模板属性输入有误，请检查后再保存。", "OfficeAI 编辑错误", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // The working copy is saved in place and made active in Word, then the page
                // navigates back.
                this._LayoutTemplatesManger.SaveLayoutTemplate(_LayoutTemplate);
                _ChatProvider.AppServicePv.OfficeService.WordService.SetActiveDocLayoutTemplate(_LayoutTemplate);
                _ChatProvider.MainPage.UiNavService.GoBack();
            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex, "SaveAsNewTemplateBtn_Click fail");
            }
        }

        /// <summary>
        /// Handles a message from the AI panel carrying a template id under the "id" key in
        /// ExtendArgs. init_ui runs without an id, so it reloads the list and the last-used
        /// template, then the combo box is pointed at the requested template, or at the first one
        /// when the id is empty or unknown. Loading that template into the working copy is left to
        /// whatever handles the combo box's selection change.
        /// </summary>
        public void AIPanelMessageDispatcher(FuncIdChatSendToAIPanelArgs args)
        {
            try
            {
                if (args == null || args?.ExtendArgs == null)
                {
                    return;
                }

                if (args.ExtendArgs.TryGetValue("id", out object idObj))
                {
                    this.init_ui();

                    var id = idObj as string;
                    if (!string.IsNullOrEmpty(id))
                    {
                        var templateIndex = this._DocLayoutTemplateBaseInfos.FindIndex(item => item.TemplateId == id);
                        if (templateIndex == -1)
                        {
                            this.templateComboBox.SelectedIndex = 0;//选择第一个
                            _LastSelectedIndex = 0;
                        }
                        else
                        {
                            this.templateComboBox.SelectedIndex = templateIndex;// 选择指定的模板
                            _LastSelectedIndex = templateIndex;
                        }
                    }
                    else
                    {
                        this.templateComboBox.SelectedIndex = 0;//选择第一个
                        _LastSelectedIndex = 0;
                    }
                }
            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex, "AIPanelMessageDispatcher fail");
            }
        }

        /// <summary>
        /// Reacts only to language-change setting events; all other messages are ignored.
        /// </summary>
        public void RefreshPageUIAsync(object message)
        {
            try
            {
                var settingEventArgs = message as SettingChangedEventArgs;
                if (settingEventArgs != null && settingEventArgs.EventType == EnumSettingChangedType.LanguageChanged)
                {
                    ReloadLangRes();
                }
            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex, "RefreshPageUIAsync fail");
            }
        }

        #region private methods

        /// <summary>
        /// Reapplies language resources to this page and sets the calling UI thread's culture to
        /// the app language. Dispatcher.Invoke runs the work synchronously on the page's UI thread,
        /// so it may be called from any thread; an unknown culture name throws inside and only the
        /// stack trace is logged.
        /// </summary>
        private void ReloadLangRes()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    string strLang = _AppCtx.AppLanguage;

                    WPFCommon.ReloadLang(this, strLang);

                    Thread.CurrentThread.CurrentCulture = new CultureInfo(strLang);
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(strLang);
                }
                catch (Exception ex)
                {
                    _AppLogger.Error(ex.StackTrace, "Fast layout page reload langurage resource failed.");
                }
            }));
        }

        #endregion
    }

}
