/*
 * Plain data for a system info dialog with an adjust button. It raises no change notifications, so
 * values are read as they were set.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using Newtonsoft.Json;
using System.Windows.Media.Animation;
using CyroTra.Controls;


namespace CyroTra.ChatUI
{
    // 系统信息+调整文本对话框数据模型
    public class SysInfoAdjustedTextResultDlgData
    {
        public object? ParentListViewModel { get; set; }
        public string DlgId { get; set; }
        public string Content { get; set; }
        public object DlgTagInfo { get; set; }
        public string AdjustBtnContent { get; set; }
    }

}
