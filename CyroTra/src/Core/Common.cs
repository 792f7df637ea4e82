/*
 * Static helpers for the add-in. They locate and create the program-data folder and config path,
 * and grant the built-in Users group full control of files and folders. Others check VBA project
 * trust in the registry, launch a helper to set it, and do text work, Unix-time conversion and
 * parsing of {code, msg, data} server replies. The rest build QR images, search the visual tree
 * and map fonts and colour text. The members keep no shared state. The folder from
 * GetMyProgramDataPath is the base that GetAppIniFilePath and GetPasswordFilter build on. The
 * permission, administrator, deletion, VBA-trust and sensitive-word helpers catch exceptions,
 * print the stack trace to the console and return false or empty text.
 */
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using QRCoder;
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace CyroTra
{
    /// <summary>
    /// App公用类
    /// </summary>
    public static class Common
    {
        #region "Config.ini文件相关"

        /// <summary>
        /// 配置文件名
        /// </summary>
        public const string FileName_ConfigIni = "config.settings";

        /// <summary>
        /// 敏感词列表文件名（程序数据目录下，每行一个词）
        /// </summary>
        public const string FileName_SensitiveWords = "sensitive_words.txt";

        #endregion

        #region "自定义路径相关"

        /// <summary>
        /// 企业名称
        /// </summary>
        public const string CompanyName = "SymeZo";
        /// <summary>
        /// 软件名称
        /// </summary>
        public const string SoftwareName = "OfficeAI";

        /// <summary>
        /// 获取OfficeAI的程序数据目录
        /// </summary>
        /// <returns></returns>
        public static string GetMyProgramDataPath()
        {
            // The folder is built under the ProgramData environment path, two levels deep, each
            // level created if missing, so callers can write into it right away.
            var directoryPath = Path.Combine(Environment.GetEnvironmentVariable("ProgramData"), CompanyName);
            if (!Directory.Exists(directoryPath))
            {
                //不存在则创建
                Directory.CreateDirectory(directoryPath);
            }
            directoryPath = Path.Combine(directoryPath, SoftwareName);
            if (!Directory.Exists(directoryPath))
            {
                //不存在则创建
                Directory.CreateDirectory(directoryPath);
            }
            return Path.GetFullPath(directoryPath);
        }

        /// <summary>
        /// 获取OfficeAI的Ini配置文件路径
        /// </summary>
        /// <returns></returns>
        public static string GetAppIniFilePath()
        {
            // GetMyProgramDataPath has already created the folder, so the config file's parent
            // exists; the file itself is not created here.
            string directoryPath = GetMyProgramDataPath();
            if (!Directory.Exists(directoryPath))
            {
                //不存在则创建
                Directory.CreateDirectory(directoryPath);
            }
            return Path.GetFullPath(Path.Combine(directoryPath, FileName_ConfigIni));
        }

        #endregion

        #region "App文件权限相关"

        /// <summary>
        /// 设置文件完整控制；fullPath：文件全路径
        /// </summary>
        /// <param name="fullPath"></param>
        /// <returns></returns>
        public static bool SetFileFullControl(string fullPath)
        {
            bool bSuccess = false;
            try
            {
                //获取Users用户（其不管什么语言系统，其 SID 标识符都是字符串'S-1-5-32-545'）
                IdentityReference identity = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
                //修改配置文件权限
                FileSecurity fileSecurity = new FileSecurity();
                //修改文件的权限为允许给当前windows系统普通用户完全控制权限
                fileSecurity.AddAccessRule(new FileSystemAccessRule(identity,
                                                FileSystemRights.FullControl,
                                                AccessControlType.Allow));
                //应用文件权限
                File.SetAccessControl(fullPath, fileSecurity);
                // Reached only after SetAccessControl returns; any exception, such as a missing
                // file or lacking rights, leaves the result false.
                bSuccess = true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
            return bSuccess;
        }

        /// <summary>
        /// 设置目录完整控制（子目录和文件继承）；directoryPath：目录全路径
        /// </summary>
        public static bool SetDirecrotyFullControl(string directoryPath)
        {
            bool bSuccess = false;
            try
            {
                IdentityReference identity = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
                DirectorySecurity dirSecurity = new DirectorySecurity();
                // ContainerInherit and ObjectInherit pass the rule to subfolders and files below,
                // and PropagationFlags.None applies it to the folder itself as well.
                dirSecurity.AddAccessRule(new FileSystemAccessRule(identity,
                                                FileSystemRights.FullControl,
                                                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                                                PropagationFlags.None,
                                                AccessControlType.Allow));
                Directory.SetAccessControl(directoryPath, dirSecurity);
                bSuccess = true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
            return bSuccess;
        }

        /// <summary>
        /// 当前用户是否是管理员
        /// </summary>
        public static bool IsUserAdministrator()
        {
            try
            {
                using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
                {
                    return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// 删除文件，文件不存在或删除失败返回false
        /// </summary>
        public static bool TryDeleteFile(string fullPath)
        {
            try
            {
                // A missing file returns false, just like a failed delete, so a caller cannot tell
                // the two apart.
                if (File.Exists(fullPath))
                {
                    File.Delete(fullPath);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
            return false;
        }

        #endregion

        #region "VBA信任相关"

        /// <summary>
        /// 设置信任VBA工程访问的辅助程序（位于安装目录）
        /// </summary>
        public const string FileName_SetTrustVBAApp = "SetTrustVBA.exe";

        /// <summary>
        /// 宿主是否已信任对VBA工程对象模型的访问：
        /// HKCU\Software\Microsoft\Office\{version}\{hostName}\Security 下的 AccessVBOM 为 1
        /// </summary>
        public static bool IsTrustVBA(string version, string hostName)
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey($@"Software\Microsoft\Office\{version}\{hostName}\Security"))
                {
                    // A missing AccessVBOM value reads as 0. Only a value converting to 1 counts
                    // as trusted; a value that does not convert throws, is caught, and gives
                    // false.
                    return key != null && Convert.ToInt32(key.GetValue("AccessVBOM", 0)) == 1;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// 启动安装目录下的辅助程序，设置信任VBA工程访问；程序不存在或启动失败返回false
        /// </summary>
        public static bool ShellSetTrustVBAApp(string installPath)
        {
            try
            {
                string appFile = Path.Combine(installPath, FileName_SetTrustVBAApp);
                if (File.Exists(appFile))
                {
                    // Process.Start does not wait for the helper, so true means only that it was
                    // launched, not that trust is now set.
                    Process.Start(appFile);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
            return false;
        }

        #endregion

        #region "文本相关"

        /// <summary>
        /// 查找文本中用【】或[]括起的内容：key为含括号的原文，value为括号内去掉首尾空白的文本
        /// </summary>
        public static Dictionary<string, string> ExtractTextBetweenBrackets(string text)
        {
            var result = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(text))
            {
                return result;
            }
            // Group 1 holds text inside full-width 【】 and group 2 text inside [], and neither may
            // contain its own bracket kind. For example, "see [ a ] and 【b】" gives {"[ a ]": "a",
            // "【b】": "b"}, while "[x】" is not matched.
            foreach (Match match in Regex.Matches(text, @"【([^【】]+)】|\[([^\[\]]+)\]"))
            {
                string inner = (match.Groups[1].Success ? match.Groups[1].Value : match.Groups[2].Value).Trim();
                // Brackets holding only whitespace, such as "[ ]", trim to empty and are skipped;
                // a repeated bracket text overwrites its own entry with the same value.
                if (inner.Length > 0)
                {
                    result[match.Value] = inner;
                }
            }
            return result;
        }

        /// <summary>
        /// 把\u开头的Unicode转义规整为length个字符（\u加length-2位十六进制，位数不足左补0，多余截去），
        /// 其后可用Regex.Unescape得到字符；不是\u开头的文本原样返回
        /// </summary>
        public static string UnescapeUnicode(string code, int length)
        {
            if (string.IsNullOrEmpty(code) || !code.StartsWith("\\u"))
            {
                return code;
            }
            int digits = length - 2;
            string hex = new string(code.Substring(2).TakeWhile(Uri.IsHexDigit).ToArray());
            if (hex.Length > digits)
            {
                hex = hex.Substring(0, digits);
            }
            return "\\u" + hex.PadLeft(digits, '0');
        }

        /// <summary>
        /// 摘要文本：超过maxLength个字符时截取前maxLength个字符并加"..."
        /// </summary>
        public static string GetRangeExcerptText(string text, int maxLength)
        {
            // Null and empty text come back unchanged. With maxLength 5, "abcdefg" becomes
            // "abcde...", eight characters long.
            if (string.IsNullOrEmpty(text) || text.Length <= maxLength)
            {
                return text;
            }
            return text.Substring(0, maxLength) + "...";
        }

        /// <summary>
        /// 敏感词检查：返回文本中出现的第一个敏感词，没有则返回空串。
        /// 敏感词来自程序数据目录下的 sensitive_words.txt（每行一个词，空行忽略）；文件不存在时不做限制
        /// </summary>
        public static string GetPasswordFilter(string text)
        {
            try
            {
                // Empty text, or no word file, returns "", which means no word was found.
                if (string.IsNullOrEmpty(text))
                {
                    return "";
                }
                string wordsFile = Path.Combine(GetMyProgramDataPath(), FileName_SensitiveWords);
                if (!File.Exists(wordsFile))
                {
                    return "";
                }
                // The file is read again on every call, and lines are tried in file order, so the
                // earliest listed word that occurs wins.
                foreach (string line in File.ReadAllLines(wordsFile))
                {
                    string word = line.Trim();
                    // The match is an ordinal, case-insensitive substring test on the trimmed
                    // line. With the line " world ", "Hello World" returns "world".
                    if (word.Length > 0 && text.IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        return word;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
            return "";
        }

        /// <summary>
        /// 生成会话消息ID
        /// </summary>
        public static string GenConversationMessageID()
        {
            // Format "N" gives 32 hex digits without hyphens.
            return Guid.NewGuid().ToString("N");
        }

        #endregion

        #region "时间相关"

        /// <summary>
        /// 当前Unix时间戳（秒）
        /// </summary>
        public static int GetNowTS()
        {
            // Seconds since 1970-01-01 UTC, narrowed to int.
            return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        /// <summary>
        /// Unix时间戳（秒）转时间；toLocalTime为true时转为本地时间，否则为UTC时间
        /// </summary>
        public static DateTime ConvertTSToDateTime(long timestamp, bool toLocalTime)
        {
            // A timestamp outside the range DateTimeOffset supports throws
            // ArgumentOutOfRangeException, which is not caught here.
            var dto = DateTimeOffset.FromUnixTimeSeconds(timestamp);
            return toLocalTime ? dto.LocalDateTime : dto.UtcDateTime;
        }

        #endregion

        #region "服务器响应"

        /// <summary>
        /// 解析服务器响应 {code, msg, data}：
        /// json无法解析时返回null，error为解析错误；code不是成功时error为msg；成功时data转为T，error为空串
        /// </summary>
        public static ResponseModel ParseResponse<T>(ILogger logger, string json, out T data, out string error)
        {
            // The out values are set first, so every return path hands back defined values.
            data = default(T);
            error = "";
            ResponseModel response;
            try
            {
                // Any exception from FromJson is logged and returns null, with the exception
                // message in error.
                response = ResponseModel.FromJson(json);
            }
            catch (Exception ex)
            {
                logger?.Error(ex, "parse response failed.");
                error = ex.Message;
                return null;
            }
            if (response == null)
            {
                error = "empty response";
                return null;
            }
            if (response.Code != RespErrorCode.ErrCodeNoError)
            {
                // The response is returned with data left at its default; an empty Msg falls back
                // to the code's ToString.
                error = string.IsNullOrEmpty(response.Msg) ? response.Code.ToString() : response.Msg;
                return response;
            }
            try
            {
                // A success reply with no Data leaves data at its default and error empty.
                if (response.Data != null)
                {
                    // Data is turned into a JToken and then into T, whatever shape it was
                    // deserialized as. If that fails, the response is still returned with error
                    // set, so only a null return or a non-empty error shows a failure.
                    data = JToken.FromObject(response.Data).ToObject<T>();
                }
            }
            catch (Exception ex)
            {
                logger?.Error(ex, "parse response data failed.");
                error = ex.Message;
            }
            return response;
        }

        #endregion

        #region "WPF相关"

        /// <summary>
        /// 生成二维码图片
        /// </summary>
        public static BitmapImage GenerateQRCode(string text)
        {
            using (var generator = new QRCodeGenerator())
            using (QRCodeData qrData = generator.CreateQrCode(text, QRCodeGenerator.ECCLevel.Q))
            {
                // Error correction level Q is used, and each QR module is drawn 20 pixels wide.
                byte[] png = new PngByteQRCode(qrData).GetGraphic(20);
                var image = new BitmapImage();
                using (var stream = new MemoryStream(png))
                {
                    image.BeginInit();
                    // OnLoad decodes the whole stream during EndInit, so the stream can be
                    // disposed right after. Freeze makes the image read-only and usable from other
                    // threads.
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.StreamSource = stream;
                    image.EndInit();
                }
                image.Freeze();
                return image;
            }
        }

        /// <summary>
        /// 在可视树中深度优先查找第一个类型为T的元素（含自身）
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject obj) where T : DependencyObject
        {
            if (obj == null)
            {
                return null;
            }
            if (obj is T found)
            {
                return found;
            }
            // Depth-first: each child's whole subtree is searched before the next child, and obj
            // itself is checked before any child.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                T child = FindVisualChild<T>(VisualTreeHelper.GetChild(obj, i));
                if (child != null)
                {
                    return child;
                }
            }
            return null;
        }

        /// <summary>
        /// 取元素（或其可视子树）中的ScrollViewer
        /// </summary>
        public static ScrollViewer GetScrollViewer(DependencyObject obj)
        {
            return FindVisualChild<ScrollViewer>(obj);
        }

        /// <summary>
        /// 系统字体：key为字体族名，value为当前界面语言下的显示名（没有则为族名）
        /// </summary>
        public static Dictionary<string, string> GetSystemFontsMap()
        {
            var fonts = new Dictionary<string, string>();
            // Display names are looked up for the current thread's UI culture; a family without a
            // name for that culture shows its Source instead.
            var language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Threading.Thread.CurrentThread.CurrentUICulture.IetfLanguageTag);
            // The families are ordered by Source, and because the map is keyed by Source, a
            // repeated Source keeps the last display name.
            foreach (FontFamily family in Fonts.SystemFontFamilies.OrderBy(f => f.Source))
            {
                if (!family.FamilyNames.TryGetValue(language, out string displayName))
                {
                    displayName = family.Source;
                }
                fonts[family.Source] = displayName;
            }
            return fonts;
        }

        /// <summary>
        /// "#RRGGBB"（或"#AARRGGBB"等WPF可识别的颜色文本）转画刷；空或无法识别时为黑色
        /// </summary>
        public static Brush HtmlHexColor2BrushColor(string htmlColor)
        {
            try
            {
                if (!string.IsNullOrEmpty(htmlColor))
                {
                    // Only FormatException is caught, so any other failure from the converter
                    // propagates to the caller.
                    return new SolidColorBrush((Color)ColorConverter.ConvertFromString(htmlColor));
                }
            }
            catch (FormatException)
            {
            }
            return new SolidColorBrush(Colors.Black);
        }

        /// <summary>
        /// 纯色画刷转"#RRGGBB"；其他画刷为"#000000"
        /// </summary>
        public static string BrushColor2HtmlHexColor(Brush brush)
        {
            Color color = (brush as SolidColorBrush)?.Color ?? Colors.Black;
            // Alpha is dropped: a colour with alpha 0x80, red 0xFF, green 0x00 and blue 0x10 gives
            // "#FF0010".
            return $"#{color.R:X2}{color.G:X2}{color.B:X2}";
        }

        #endregion
    }
}
