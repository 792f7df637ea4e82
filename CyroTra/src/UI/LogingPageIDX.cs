/*
 * Indexes the login pages: WechatLogin at zero, GMailLogin at one.
 */
namespace CyroTra.UI
{
    public enum LogingPageIDX
    {
        WechatLogin=0,
        GMailLogin =1,
    }
}
