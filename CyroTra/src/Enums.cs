namespace CyroTra
{
    /// <summary>
    /// Functions the panel itself runs (AiPanelFunctionDefine.FuncId).
    /// </summary>
    public enum AIPanel_FUNCTION_ID
    {
        ShowSettingDialog,
        SettingsPage_SelectPage = ShowSettingDialog,
        FUNC_NAV_SETTING = ShowSettingDialog,
        ShowNormalChattingAgentNavMenu,
        FUNC_NAV_PROOFREADING = ShowNormalChattingAgentNavMenu,
        FUNC_SEND_FILES_CLICKED,
        AIPanel_ShowInfoMessage,
    }

    public enum FunctionType
    {
        Formula,
        FormulaContent = Formula,
        VBAMacroCode,
        VbaMacroCode = VBAMacroCode,
        LLMDataFilling,
        SetBackgroundColor,
    }

    public enum EnumFuncCallResultDataType
    {
        None,
        AutoHandledCompileExcpAndReExecute,
        IsAsyncCallback,
        Callback = IsAsyncCallback,
    }

    /// <summary>
    /// Cast from the number a VBA macro passes back; no value is named by the code.
    /// </summary>
    public enum EnumMacroCallbackDataType
    {
    }

    public enum EnumApplyRangeMode
    {
        All,
        Selected,
    }

    public enum EnumChattingPageIdx
    {
        NormalChatting,
        WritingChatting,
        LayoutChatting,
    }

    public enum EnumConversationSceneId
    {
        WordNormalChat,
        WordWriting,
        WordLayout,
        ExcelFormulas,
    }

    public enum EnumSettingChangedType
    {
        LanguageChanged,
        LLMSettingChanged,
    }

    public enum RoleType
    {
        System,
        User,
        Assistant,
    }

    public enum RoleMsgType
    {
        Info,
        Error,
        TextAndImages,
        FormulasAndVBAChat,
        FlowNavFunctionMenu,
        SysConfirmDlg,
        SysConfirmDlgWithTabs,
        SysInfoFunctionCallDlg,
        SysInfoSelectCardsDlg,
        AdjustedTextResultDlg,
        AdjustedColorResultDlg,
    }

    public enum EnumCodeLanguage
    {
        Html,
    }

    public enum EnumPlatformCreatorType
    {
        System,
        User,
    }

    public enum EnumVIPRightsID
    {
        CloudAPIKEYAccelerate,
    }

    public enum EnumVipRightStatus
    {
        UnActive,
        Active,
    }

    // Types only: read from or sent to the server as numbers, no value is named by the code.
    public enum StreamStatus
    {
    }

    public enum EnumFeedbackDataType
    {
    }

    public enum EnumFontType
    {
    }
}
