/*
 * Numbers the output chat channels, one each for normal chat, writing, formulas and text-to-image.
 */
namespace CyroTra.UI
{
    public enum EnumOutputChatChannelIDX
    {
        NormalChatingChannel = 0,
        WritingPanelChannel = 1,
        FormulasPanelChannel = 2,
        Text2ImageChannel = 3,
    }
}
