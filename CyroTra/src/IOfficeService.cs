/*
 * Declares the calls the chat panel makes into the Office host. IOfficeService is the entry point:
 * it runs chat validation and function calls and hands out the Word and Excel sub-services, whose
 * members the panel and layout pages call directly. Many members report success as a bool and pass
 * data back through out or ref parameters.
 */
using System.Collections.Generic;
using CyroTra.DocLayouts;

namespace CyroTra
{
    /// <summary>
    /// What the chat panel asks of the host add-in (implemented by GarroZa ExcelCommonOfficeService
    /// and PellaRia WordCommonOfficeService).
    /// </summary>
    public interface IOfficeService
    {
        IOfficeWordService WordService { get; }
        IOfficeExcelService ExcelService { get; }
        void ExportContentToHost(string text);
        /// <summary>
        /// The host fills both out values, so one call gives the caller the request to send, the
        /// validation result and the bool.
        /// </summary>
        bool ChatInputDataValidate(ChatInputDataValidateInArgs ChatInputArgs, out ReqConversationModel conversationReq, out ChatInputDataValidateCallBackResult outData);
        bool PostChatOutputExecFuncsPreInit(List<FunctionDefine> funcList, out List<FuncCallPreInitResult> PreInitResult);
        bool PostChatOutputExecFuncsCallback(List<FunctionDefine> funcList, out FuncCallResultModel callResult);
        void ActiveFuncIdChatSendtoAIPanel(FuncIdChatSendToAIPanelArgs roleChatSendToAiPanelArgs);
    }

    /// <summary>
    /// Word operations the layout pages call (implemented by PellaRia OfficeWordService).
    /// </summary>
    public interface IOfficeWordService
    {
        /// <summary>
        /// The rule is passed by ref, so the host can fill or replace the caller's LayoutStyleRule;
        /// the bool is the host's success result.
        /// </summary>
        bool GetSelectedRangeLayoutStyleRule(ref LayoutStyleRule layoutStyleRule);
        string GetSelectedRangePreviewText();
        bool ApplyArticleRangeLayoutRule(LayoutStyleRule styleRule);
        bool FuncArticleLayoutV2Local(LayoutTemplateDef layoutTemplate, bool baseOnly);
        bool ClearDocumentParagraphsFormatting();
        bool SelectAllContentLayoutRule(LayoutTemplateDef layoutTemplate);
        int SelectContentByLayoutRule(LayoutStyleRule styleRule);
        bool GetLayoutStyleRuleListFromDotFile(string dotFile, ref List<LayoutStyleRule> layoutStyleRules);
        /// <summary>
        /// minLength is 5 when a caller leaves it out; errMsg is an out value the host sets next to
        /// the returned text.
        /// </summary>
        string GetWordSelectionPlainText(EnumSelectionType selectionType, int maxLength, out string errMsg, int minLength = 5);
        LayoutTemplates GetLayoutTemplatesManager();
        void SetActiveDocLayoutTemplate(LayoutTemplateDef layoutStyleTemplate);
        LayoutTemplateDef GetActiveDocLayoutTemplate();
        void RestoreBackupHistoryBtn_Click();
        (string titleTip, List<NavFuncItemModel> navFuncs) GetAgentNavigationMenus(FUNCTION_ID FunctionId);
    }

    /// <summary>
    /// Excel operations (implemented by GarroZa OfficeExcelService).
    /// </summary>
    public interface IOfficeExcelService
    {
        void RestoreBackupHistoryBtn_Click();
    }
}
