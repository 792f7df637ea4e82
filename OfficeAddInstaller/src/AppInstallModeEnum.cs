namespace OfficeAddInstaller
{
    /// <summary>
    /// 安装模式
    /// </summary>
    public enum AppInstallModeEnum
    {
        /// <summary>
        /// 未知
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// 仅当前用户
        /// </summary>
        CurrentUser = 1,

        /// <summary>
        /// 所有用户
        /// </summary>
        System = 2
    }
}
