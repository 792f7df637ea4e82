/*
 * Data and view-model types for the system info dialogs. They cover the card definitions of a
 * two-card selection dialog, button models whose Click and split-menu events are raised through On
 * methods, an alert message record, and the data for an adjusted-color result dialog. Most members
 * are auto-properties, so setting them after binding raises no PropertyChanged from these setters.
 */
using System.Windows;
using System.Windows.Media;
using CyroTra.Controls;

namespace CyroTra.ChatUI
{
    public class SysInfoSelectCardDefine
    {
        public string Content { get; set; }
        public string Title { get; set; }
        public string ButtonContent { get; set; }
        public object CardTagInfo { get; set; }
        /// <summary>
        /// Invoked for this card only, so the two cards of one dialog can carry different handlers.
        /// </summary>
        public SysInfoSelectCardConfirmClick Callback { get; set; }  // 每个实例将拥有自己的Callback
    }

    public class SysInfoSelectCardsDlgData
    {
        public object ParentListViewModel { get; set; }
        public string DlgId { get; set; }
        public SysInfoSelectCardDefine LeftCardData { get; set; }
        public SysInfoSelectCardDefine RightCardData { get; set; }
    }
    public class SysConfirmDlgSplitButtonMenuEventArgs : System.EventArgs
    {
        public int MenuIndex { get; set; }
        public object TagInfo { get; set; }
    }

    public class GetActiveDocumentContentDlgTagInfo {
        public FUNCTION_ID FunctionId { get; set; }
        public string Content { get; set; }
        public string UserChatText { get; set; }
    }

    /// <summary>
    /// Three fixed menu slots, each starting Collapsed. Only the slots whose visibility is set to
    /// Visible appear.
    /// </summary>
    public class SysInfoDlgSplitButtonMenuViewModel: MyNotifyPropertyChanged
    {
        public Visibility Visibility1 { get; set; } = Visibility.Collapsed;
        public string Header1 { get; set; }
        public object TagInfo1 { get; set; }
        public Visibility Visibility2 { get; set; } = Visibility.Collapsed;
        public string Header2 { get; set; }
        public object TagInfo2 { get; set; }
        public Visibility Visibility3 { get; set; } = Visibility.Collapsed;
        public string Header3 { get; set; }
        public object TagInfo3 { get; set; }
    }
    public class SysInfoDlgButtonViewModel : MyNotifyPropertyChanged
    {
        public SysInfoDlgSplitButtonMenuViewModel SplitButtonMenuVM { get; set; } = new SysInfoDlgSplitButtonMenuViewModel();
        public string Content { get; set; }
        public bool IsEnabled { get; set; } = true;
        public Visibility Visibility { get; set; }
        public object TagInfo { get; set; }
        public bool IsSplitButton { get; set; }
        /// <summary>
        /// Raised by OnClick, which passes the view's RoutedEventArgs straight through.
        /// </summary>
        public event System.EventHandler<RoutedEventArgs> Click;
        public void OnClick(RoutedEventArgs e)
        {
            Click?.Invoke(this, e);
        }

        /// <summary>
        /// Declared as a plain EventHandler, so subscribers receive EventArgs. They must cast it to
        /// SysConfirmDlgSplitButtonMenuEventArgs to read MenuIndex and TagInfo.
        /// </summary>
        public event System.EventHandler SplitButtonMenuClick;
        public void OnSplitButtonMenuClick(SysConfirmDlgSplitButtonMenuEventArgs e)
        {
            SplitButtonMenuClick?.Invoke(this, e);
        }
    }

    public class SysAlertMsgDlgInfo
    {
        public MessageType MsgType;
        public string MsgText;
    }

    public class SysInfoAdjustedColorResultDlgData
    {
        public object ParentListViewModel { get; set; }
        public string DlgId { get; set; }
        public string Content { get; set; }
        public SolidColorBrush LLMColor { get; set; }
        public object DlgTagInfo { get; set; }
        public string AdjustBtnContent { get; set; }
        /// <summary>
        /// OnClick raises this event with null event args, so handlers get no usable second
        /// argument.
        /// </summary>
        public event System.Action<object, System.EventArgs> Click;
        public void OnClick()
        {
            Click?.Invoke(this, null);
        }
    }


}
