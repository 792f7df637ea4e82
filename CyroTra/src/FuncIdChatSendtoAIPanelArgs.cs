using System.Collections.Generic;

namespace CyroTra
{
    /// <summary>
    /// 客户端发送Chat消息到AI窗口的参数
    /// </summary>
    public class FuncIdChatSendtoAIPanelArgs
    {
        /// <summary>
        /// Identifies which function the chat request belongs to.
        /// </summary>
        public FUNCTION_ID ChatFuncId { get; set; }
        public string? SystemTipText { get; set; }
        /// <summary>
        /// 指示要发送文本框里的内容给AI
        /// </summary>
        public bool HasContent { get; set; }
        /// <summary>
        /// 要发送给AI的Content，HasContent为True时有效
        /// </summary>
        public string? Content { get; set; }
        /// <summary>
        /// AI窗口Chat用户输入框里的文本
        /// </summary>
        public string? ChatInputText { get; set; }
        /// <summary>
        /// 下一步要调用的AI Panel Function，List容器至少要有一个内容
        /// </summary>
        public List<AiPanelFunctionDefine> InvokeAIPanelFunctions { get; set; }
        /// <summary>
        /// True - 立即发送， False - 只是更新文本框
        /// </summary>
        public bool AutoSendChat { get; set; }
        /// <summary>
        /// Optional extra data carried along with the request; it may be null.
        /// </summary>
        public FuncIdChatSendtoAIPanelMetaData? MetaData { get; set; }
    }
}
