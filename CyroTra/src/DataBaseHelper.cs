using System.Net.Sockets;
using System.Runtime.CompilerServices;

#nullable enable

namespace CyroTra
{
    /// <summary>
    /// 对话模式
    /// </summary>
    public enum ConversationMode
    {
        /// <summary>
        /// 正常聊天模式
        /// </summary>
        Normal,
        /// <summary>
        /// 写作模式（对应聊天界面Normal Writing Formulas的 Writing）
        /// </summary>
        Writing,
        /// <summary>
        /// 表格函数模式（对应聊天界面Normal Writing Formulas的 Formulas）
        /// </summary>
        Formulas,
    }

    /// <summary>
    /// 设置类型
    /// </summary>
    public enum EnumSettingType
    {
        /// <summary>
        /// 语言
        /// </summary>
        Language = 1,
        /// <summary>
        /// 字体大小
        /// </summary>
        FontSize = 2,
        /// <summary>
        /// 字体类型
        /// </summary>
        FontFamily = 3,

    }

}
