namespace CyroTra.ChatUI
{
    /// <summary>
    /// Kind of dialog click operation, with no explicit values.
    /// </summary>
    public enum DlgClickOperationType
    {
        Public,
        Private,
        Default,
        ChatAIPostMessage,
        SelectionOperation,
        Others,
    }
}
