/*
 * Identifies chat pages by index; None, at zero, means no page.
 */
namespace CyroTra
{
    public enum EnumChatingPageIdx
    {
        None = 0,
        NormalChating = 1,
        WritingChating = 2,
        Text2ImageChating = 3,
        FormulasChating = 4,
    }
}
