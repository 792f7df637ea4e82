namespace CyroTra
{
    /// <summary>
    /// Values stored in SelectedLLMModelViewModel.AccessMethod; they are plain strings, so a
    /// mistyped value matches none of these.
    /// </summary>
    public static class LLMAccessMothodName
    {
        /// <summary>
        /// 云账号调用
        /// </summary>
        public const string CloudMethod = "cloud";

        /// <summary>
        /// 本地ApiKey调用
        /// </summary>
        public const string LocalApiKeyMethod = "local-apikey";
        /// <summary>
        /// 本地LLM调用
        /// </summary>
        public const string LocalLLMMethod = "local-llm";
    }
}
