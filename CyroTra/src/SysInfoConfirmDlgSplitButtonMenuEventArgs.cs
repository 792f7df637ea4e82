/*
 * Tells a split-button menu handler which menu item was clicked and gives that item's tag object.
 */
using System;

namespace CyroTra
{
    public class SysInfoConfirmDlgSplitButtonMenuEventArgs : EventArgs
    {
        public int MenuIndex { get; set; }
        public object TagInfo { get; set; }
    }
}
