/*
 * Identifies the confirm-dialog buttons and declares the click callbacks; the confirm callback
 * gets the pressed button's ID and a tag object.
 */
using System;

namespace CyroTra.ChatUI
{
    public enum SysInfoConfirmDlgBtnID
    {
        Confirm = 1,
        Cancel = 2,
    }
    public delegate void SysInfoConfirmDlgConfirmClick(SysInfoConfirmDlgBtnID btnId, System.Object tagInfo);
    public delegate void SysInfoSelectCardConfirmClick(System.Object tagInfo);
}
