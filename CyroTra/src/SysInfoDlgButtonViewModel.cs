/*
 * Describes one dialog button and passes clicks from the view on to listeners. The view calls
 * OnClick or OnSplitButtonMenuClick, which raise Click or SplitButtonMenuClick on this instance.
 * Its auto-properties raise no change notifications.
 */
using System;
using System.Windows;

namespace CyroTra
{
    public class SysInfoDlgButtonViewModel : MyNotifyPropertyChanged
    {
        #region BindablePropertys
        public string Content { get; set; }
        public Visibility Visibility { get; set; }
        public object TagInfo { get; set; }
        /// <summary>
        /// 指示该对话框按钮是否是分割按钮
        /// </summary>
        public bool IsSplitButton { get; set; }

        /// <summary>
        /// 默认可单击
        /// </summary>
        public bool IsEnabled { get; set; } = true;

        /// <summary>
        /// Created with the button, so the menu is non-null by default and its three entries start
        /// collapsed.
        /// </summary>
        public SysInfoDlgSplitButtonMenuViewModel SplitButtonMenuVM { get; set; } = new SysInfoDlgSplitButtonMenuViewModel();

        #endregion

        /// <summary>
        /// 单击事件
        /// </summary>
        public event EventHandler? Click;

        public void OnClick()
        {
            // Handlers receive null as the EventArgs; with no subscribers nothing happens.
            Click?.Invoke(this, null);
        }

        /// <summary>
        /// 单击分割菜单项的事件
        /// </summary>
        public event EventHandler? SplitButtonMenuClick;

        public void OnSplitButtonMenuClick(SysInfoConfirmDlgSplitButtonMenuEventArgs e)
        {
            SplitButtonMenuClick?.Invoke(this, e);
        }
    }
}
