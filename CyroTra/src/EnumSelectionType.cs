namespace CyroTra
{
    /// <summary>
    /// Tells the text getter which part of the document to read. The first four keep the values
    /// of PellaRia's own copy; the other names are its callers' names for the same choices.
    /// </summary>
    public enum EnumSelectionType
    {
        None = 0,
        SeletedParagraph = 1,
        Selected = SeletedParagraph,
        EST_SELECTION = SeletedParagraph,
        EST_SELECTED_TEXT = SeletedParagraph,
        FullDocument = 2,
        All = FullDocument,
        EST_WHOLE_DOC = FullDocument,
        SelectedOrFullDocument = 3,
        SelectionOrFullDocument = SelectedOrFullDocument,
        SelectionOrFullDocumentParagraphs = SelectedOrFullDocument,
        AllWithNumbering = 4,
        FullDocumentWithListFormat = AllWithNumbering,
        AllExcludeTable = 5,
        EST_CURSOR = 6,
    }
}
