// Stands in for the enums of Microsoft.Office.Interop.Word (the Word primary interop assembly)
// that the Word add-in names, with the host's values; and the Office Core shape enums it uses.
namespace Microsoft.Office.Interop.Word
{
    /// <summary>
    /// Each enum here holds only some of the host's members; a value Word returns that is not
    /// listed still casts to the enum but has no name here.
    /// </summary>
    public enum WdAlertLevel { wdAlertsAll = -1, wdAlertsNone = 0 }
    public enum WdAutoFitBehavior { wdAutoFitFixed = 0, wdAutoFitContent = 1, wdAutoFitWindow = 2 }
    public enum WdBorderType { wdBorderTop = -1, wdBorderLeft = -2, wdBorderBottom = -3, wdBorderRight = -4 }
    public enum WdBreakType { wdPageBreak = 7, wdColumnBreak = 8 }
    public enum WdBuiltinStyle
    {
        wdStyleNormal = -1, wdStyleHeading1 = -2, wdStyleHeading2 = -3, wdStyleHeading3 = -4, wdStyleHeading4 = -5,
        wdStyleHeading5 = -6, wdStyleHeading6 = -7, wdStyleHeading7 = -8, wdStyleHeading8 = -9, wdStyleHeading9 = -10
    }
    public enum WdCollapseDirection { wdCollapseEnd = 0, wdCollapseStart = 1 }
    public enum WdColor { wdColorAutomatic = -16777216, wdColorBlack = 0, wdColorRed = 255, wdColorGreen = 32768, wdColorDarkBlue = 8388608 }
    public enum WdEditorType { wdEditorEveryone = -1 }
    public enum WdFieldType { wdFieldEmpty = -1, wdFieldNumPages = 26, wdFieldPage = 33 }
    public enum WdFindWrap { wdFindStop = 0, wdFindContinue = 1, wdFindAsk = 2 }
    public enum WdHeaderFooterIndex { wdHeaderFooterPrimary = 1, wdHeaderFooterFirstPage = 2, wdHeaderFooterEvenPages = 3 }
    public enum WdInformation { wdVerticalPositionRelativeToPage = 6, wdWithInTable = 12 }
    public enum WdInlineShapeType { wdInlineShapePicture = 3 }
    public enum WdLayoutMode { wdLayoutModeDefault = 0, wdLayoutModeGrid = 1, wdLayoutModeLineGrid = 2 }
    public enum WdLineSpacing
    {
        wdLineSpaceSingle = 0, wdLineSpace1pt5 = 1, wdLineSpaceDouble = 2, wdLineSpaceAtLeast = 3, wdLineSpaceExactly = 4, wdLineSpaceMultiple = 5
    }
    public enum WdLineStyle { wdLineStyleNone = 0, wdLineStyleSingle = 1 }
    public enum WdListNumberStyle { wdListNumberStyleArabic = 0, wdListNumberStyleSimpChinNum3 = 39 }
    public enum WdListType { wdListNoNumbering = 0, wdListListNumOnly = 1, wdListBullet = 2, wdListSimpleNumbering = 3, wdListOutlineNumbering = 4 }
    public enum WdNewDocumentType { wdNewBlankDocument = 0 }
    public enum WdPageNumberAlignment { wdAlignPageNumberLeft = 0, wdAlignPageNumberCenter = 1, wdAlignPageNumberRight = 2 }
    public enum WdParagraphAlignment { wdAlignParagraphLeft = 0, wdAlignParagraphCenter = 1, wdAlignParagraphRight = 2, wdAlignParagraphJustify = 3 }
    public enum WdProtectionType { wdNoProtection = -1, wdAllowOnlyRevisions = 0, wdAllowOnlyComments = 1, wdAllowOnlyFormFields = 2, wdAllowOnlyReading = 3 }
    public enum WdRecoveryType { wdPasteDefault = 0 }
    public enum WdRelativeHorizontalPosition { wdRelativeHorizontalPositionMargin = 0, wdRelativeHorizontalPositionPage = 1, wdRelativeHorizontalPositionColumn = 2 }
    public enum WdRelativeVerticalPosition { wdRelativeVerticalPositionMargin = 0, wdRelativeVerticalPositionPage = 1, wdRelativeVerticalPositionParagraph = 2 }
    public enum WdReplace { wdReplaceNone = 0, wdReplaceOne = 1, wdReplaceAll = 2 }
    public enum WdSaveOptions { wdPromptToSaveChanges = -2, wdSaveChanges = -1, wdDoNotSaveChanges = 0 }
    public enum WdSelectionType { wdSelectionIP = 1, wdSelectionNormal = 2 }
    public enum WdStatistic { wdStatisticCharacters = 3 }
    public enum WdStyleType { wdStyleTypeParagraph = 1, wdStyleTypeCharacter = 2 }
    public enum WdUnderline { wdUnderlineNone = 0, wdUnderlineSingle = 1 }
    public enum WdUnits { wdCharacter = 1, wdParagraph = 4, wdStory = 6 }
    public enum WdViewType { wdPrintView = 3 }
    public enum WdWordDialog { wdDialogInsertSymbol = 162 }
    public enum WdWrapType { wdWrapSquare = 0, wdWrapTight = 1, wdWrapThrough = 2, wdWrapNone = 3, wdWrapTopBottom = 4, wdWrapBehind = 5, wdWrapInline = 7 }
}

namespace Microsoft.Office.Core
{
    public enum MsoShapeType { msoAutoShape = 1, msoLine = 9, msoPicture = 13, msoTextBox = 17 }
    public enum MsoLineDashStyle { msoLineSolid = 1, msoLineDash = 4, msoLineDashDot = 5 }
    public enum MsoZOrderCmd { msoBringToFront = 0, msoSendToBack = 1 }
}
