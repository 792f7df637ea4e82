namespace PellaRia
{
    using Microsoft.Office.Tools.Ribbon;

    // The ribbon's control fields that RibbonPellaRiaV2.InitializeComponent creates and the
    // designer part did not declare.
    public partial class RibbonPellaRiaV2
    {
        internal RibbonButton PanelShowBtn;
        internal RibbonButton RibbonProofreading;
        internal RibbonButton RibbonOptimization;
        internal RibbonButton RibbonLayout;
        internal RibbonButton RibbonContinuation;
        internal RibbonButton RibbonWriting;
        internal RibbonButton RibbonTranslate;
        internal RibbonMenu RibbonToolbox;
        internal RibbonButton ContentSummaryBtn;
        internal RibbonButton WeeklyReportBtn;
        internal RibbonButton MeetingSummaryBtn;
        internal RibbonMenu CharacterTranslate;
        internal RibbonButton CharEn2CnBtn;
        internal RibbonButton CharCn2EnBtn;
        internal RibbonButton CnDoubleDot2CnSingleDotBtn;
        internal RibbonButton CnSingleDot2CnDoubleDotBtn;
        internal RibbonButton DelInVisibleChatBtn;
        internal RibbonMenu RemoveFormatsGallery;
        internal RibbonButton RemoveExtraBlankLinesBtn;
        internal RibbonButton RemoveSelectionFormatBtn;
        internal RibbonButton RemoveAutoFormatHyperLinksBtn;
        internal RibbonButton CheckGrammarAndSpellingBtn;
        internal RibbonButton RemoveHeaderFooterLineBtn;
        internal RibbonMenu TableOperation;
        internal RibbonButton InsertColumnBreakBeforeTableBtn;
        internal RibbonButton RepeatTableHeaderBtn;
        internal RibbonButton SelectAllTablesBtn;
        internal RibbonButton RemoveTableRemoveLastBlankPage;
        internal RibbonButton CellInsertPictureBtn;
        internal RibbonButton TablesAutoDocumentBtn;
        internal RibbonMenu BackgroundSetGallery;
        internal RibbonButton SetWordBackgroundColorBtn;
        internal RibbonButton SetBackgroundPictureBtn;
        internal RibbonButton RibbonCollection;
        internal RibbonButton Settings;
        internal RibbonButton About;
        internal RibbonButton ExampleBtn;
        internal RibbonButton TestBtn;
        internal RibbonButton OnekeyLayoutBtn;
        internal RibbonButton FastLayoutBtn;
        internal RibbonButton LayoutManagerBtn;
        internal RibbonButton EnableContomTraBtn;
    }
}
