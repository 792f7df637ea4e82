/*
 * Defines which part of a Word document a text read should cover.
 */
namespace PellaRia
{
    public enum EnumSelectionType
    {
        None = 0,
        SeletedParagraph = 1,
        FullDocument = 2,
        SelectedOrFullDocument = 3,
    }
}
