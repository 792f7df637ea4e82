/*
 * Lists button styles for confirm dialogs; OkBtn is only another name for OneButton.
 */
namespace CyroTra.ChatUI
{
    public enum EnumConfirmDlgBtnStyle
    {
        Button = 0,//普通按钮
        Link = 1,//链接
        SplitButton= 2,//右侧带倒三角形下拉菜单的裂变按钮
        OneButton = 3,
        OkBtn = OneButton,
    }
}
