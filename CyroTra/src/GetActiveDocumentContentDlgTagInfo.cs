namespace CyroTra
{
    /// <summary>
    /// 从Excel中获取选中区域内容对话set函数参数时MessageBox对象的Tag信息
    /// </summary>
    public class GetActiveDocumentContentDlgTagInfo
    {
        /// <summary>
        /// The function the gathered content will be passed to.
        /// </summary>
        public FUNCTION_ID FunctionId { get; set; }
        /// <summary>
        /// 选中区域的内容
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// 用户除选中区域的指令
        /// </summary>
        public string UserChatText { get; set; }
    }
}
