namespace CyroTra.Services
{
    /// <summary>
    /// Pages of the task pane. PellaRia casts 7 (edit a layout template: the page that reads
    /// ExtendArgs["id"]) and 3 (the layout-applied message), which fix those two values.
    /// The add-ins' names are aliases of the page that handles their messages.
    /// </summary>
    public enum EnumNavPageIdx
    {
        MainWindowIdx = 0,
        Settings = MainWindowIdx,
        PAGE_Setting = MainWindowIdx,
        NormalChatIdx = 1,
        NavFunctionChat = NormalChatIdx,
        PAGE_QaChat = NormalChatIdx,
        PAGE_Functions = NormalChatIdx,
        WritingSquareIdx = 2,
        LayoutChatIdx = 3,
        WritingChatIdx = 4,
        LayoutSquareIdx = 5,
        PAGE_DocLayout = LayoutSquareIdx,
        FastLayoutIdx = 6,
        FastLayoutIdxV2 = 7,
        PAGE_DocLayoutTemplateEdit = FastLayoutIdxV2,
    }
}
