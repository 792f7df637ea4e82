/*
 * Defines constant names for one settings section and two keys.
 */
namespace CyroTra.Business
{
    public class SettingInfo
    {
        public const string SECTION_GENERAL = "General";
        public const string KEY_ACTIVE_SERVER = "ActiveServer";

		public const string KEY_LAST_USERNAME = "LastUsername";
    }
}
