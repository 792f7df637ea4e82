/*
 * Reads OEM branding values from the shared ini settings through the app context, and loads a
 * configured logo file into a frozen WPF image.
 */
using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace CyroTra
{
    /// <summary>
    /// 定制版（OEM）信息，来自配置文件的 [OEM] 节：AppTitle、Company、ContactDetails、AppLogo48（图片路径，相对路径在程序数据目录下）。
    /// 未配置的项为空，界面保留默认内容。
    /// </summary>
    public class OEMConfigManager
    {
        private const string Section = "OEM";
        private readonly AppBaseCtx _AppCtx;

        public OEMConfigManager(AppBaseCtx appCtx)
        {
            _AppCtx = appCtx;
        }

        public string GetAppTitle()
        {
            // The title defaults to an empty string, while Company and ContactDetails take the
            // caller's default.
            return _AppCtx.IniOp.ReadString(Section, "AppTitle", "");
        }

        public string GetAppCompany(string defaultValue)
        {
            return _AppCtx.IniOp.ReadString(Section, "Company", defaultValue);
        }

        public string GetBrandContactDetails(string defaultValue)
        {
            return _AppCtx.IniOp.ReadString(Section, "ContactDetails", defaultValue);
        }

        /// <summary>
        /// 48像素的应用图标；未配置或文件不存在时为null
        /// </summary>
        public BitmapImage GetAppLogo48()
        {
            string logoFile = _AppCtx.IniOp.ReadString(Section, "AppLogo48", "");
            if (string.IsNullOrEmpty(logoFile))
            {
                return null;
            }
            // Path.Combine returns logoFile unchanged when it is already an absolute path, so both
            // relative and absolute settings work.
            logoFile = Path.Combine(_AppCtx.UserProgramDataDir, logoFile);
            if (!File.Exists(logoFile))
            {
                return null;
            }
            var image = new BitmapImage();
            image.BeginInit();
            // OnLoad reads the whole image during EndInit, so the file is not kept open
            // afterwards.
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.UriSource = new Uri(logoFile);
            image.EndInit();
            // Freezing makes the image read-only and usable from threads other than the one that
            // created it.
            image.Freeze();
            return image;
        }
    }
}
