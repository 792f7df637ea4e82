/*
 * Selects a writing-template field's input kind; None is zero, then Text and TextArea.
 */
namespace CyroTra.UI
{
    public enum EnumWritingTemplateFieldTypeIdx
    {
        None = 0,
        Text=1,
        TextArea = 2,
    }
}
