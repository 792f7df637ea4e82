/*
 * Extra handler output passed back through an out parameter: whether to replace the input box text
 * after sending (default false) and an error message (default empty).
 */
using System.Runtime.CompilerServices;

namespace CyroTra.UI
{
    public class SendChatInputCallBackOutData
    {
        /// <summary>
        /// 是否替换发送后的聊天输入框上的内容
        /// </summary>
        public bool ReplaceChatText { get; set; } = false;
        /// <summary>
        /// 若有错误，编辑错误信息
        /// </summary>
        public string ErrorMsg { get; set; } = "";
    }
}
