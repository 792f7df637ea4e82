/*
 * Holds what a host session shares: host facts, the add-in version and install path, the
 * program-data folder, a file logger, the ini config, the interface language and a SQLite helper
 * for appdata.db. Everything is built once in the constructor, and only AppLanguage can change
 * afterwards.
 */
using Serilog;
using System.Globalization;
using System.IO;

namespace CyroTra
{
    /// <summary>
    /// 宿主信息
    /// </summary>
    public class AppHostInfo
    {
        /// <summary>
        /// 宿主程序名，如 Excel、Word
        /// </summary>
        public string HostName { get; set; }
        /// <summary>
        /// 宿主版本，如 16.0
        /// </summary>
        public string HostVersion { get; set; }
        /// <summary>
        /// 宿主是否是Microsoft Office（否则是WPS等）
        /// </summary>
        public bool IsMicrosoftOffice { get; set; }
    }

    /// <summary>
    /// 插件运行上下文：由插件启动时创建，供插件和面板共用。
    /// 数据都在程序数据目录（%ProgramData%\SymeZo\OfficeAI）下：配置文件config.settings、
    /// 数据库appdata.db、日志logs\{宿主名}.log。
    /// </summary>
    public class AppBaseCtx
    {
        public AppHostInfo HostInfo { get; }
        public string AddinVersion { get; }
        /// <summary>
        /// 插件安装目录
        /// </summary>
        public string InstallPath { get; }
        public string UserProgramDataDir { get; }
        public string AppLogFileName { get; }
        public ILogger AppLogger { get; }
        public IniOperations IniOp { get; }
        public SqliteHelper AppDataDBHelper { get; }

        /// <summary>
        /// 界面语言，如 zh-CN、en-US；初始值来自配置 general/Language，缺省为 en-US
        /// </summary>
        public string AppLanguage { get; set; }

        /// <summary>
        /// A new CultureInfo is made on each read, so it follows later changes to AppLanguage; an
        /// unknown name throws CultureNotFoundException.
        /// </summary>
        public CultureInfo AppCultureInfo => new CultureInfo(AppLanguage);

        public AppBaseCtx(string hostName, string hostVersion, bool isMicrosoftOffice, string addinVersion, string installPath)
        {
            HostInfo = new AppHostInfo { HostName = hostName, HostVersion = hostVersion, IsMicrosoftOffice = isMicrosoftOffice };
            AddinVersion = addinVersion;
            InstallPath = installPath;
            UserProgramDataDir = Common.GetMyProgramDataPath();
            // The log is named after the host, so host name X logs to logs\X.log; shared: true
            // lets several processes append to the same file.
            AppLogFileName = Path.Combine(UserProgramDataDir, "logs", $"{hostName}.log");
            AppLogger = new LoggerConfiguration().WriteTo.File(AppLogFileName, shared: true).CreateLogger();
            IniOp = new IniOperations(Common.GetAppIniFilePath());
            // The ini helper exists before the language is read from it, and the logger exists
            // before the database helper that takes it.
            AppLanguage = IniOp.ReadString("general", "Language", "en-US");
            AppDataDBHelper = new SqliteHelper(Path.Combine(UserProgramDataDir, "appdata.db"), AppLogger);
        }
    }
}
