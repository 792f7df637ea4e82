/*
 * Holds three split-button menu entries as numbered header, tag and visibility triples, with no
 * change notifications.
 */
using System.Windows;

namespace CyroTra
{
    public class SysInfoDlgSplitButtonMenuViewModel : MyNotifyPropertyChanged
    {

        #region 绑定的属性

        public string Header1 { get; set; }
        public object TagInfo1 { get;  set; }
        public string Header2 { get;  set; }
        public object TagInfo2 { get;  set; }
        public string Header3 { get;  set; }
        public object TagInfo3 { get;  set; }
        /// <summary>
        /// Every entry starts collapsed, so only the entries a caller makes visible appear.
        /// </summary>
        public Visibility Visibility1 { get; set; } = Visibility.Collapsed;
        public Visibility Visibility2 { get; set; } = Visibility.Collapsed;
        public Visibility Visibility3 { get; set; } = Visibility.Collapsed;
        #endregion
    }
}
