/*
 * Page indexes for the settings dialog, with each alias sharing its page's value, and four message
 * severities.
 */
namespace CyroTra.Controls
{
    public enum EnumSettingPageIdx
    {
        General = 0,
        Settting_BasicSetting = General,
        LLMModelSetting = 1,
        AiChat = LLMModelSetting,
    }

    public enum MessageType
    {
        Info,
        Success,
        Warning,
        Error,
    }
}
