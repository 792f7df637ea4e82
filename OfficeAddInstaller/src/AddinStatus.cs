/*
 * Holds plain data about add-ins: AddinStatus records whether an add-in is installed and set to
 * load automatically, and counts it as enabled only when both are true. DisabledAddinInfo names a
 * disabled add-in together with its Office version, host and value name.
 */
using Microsoft.Win32;

using Newtonsoft.Json;

using OfficeAddInstaller.Properties;

using Serilog;

using System.Management;
using System.ServiceProcess;
using System.Windows;

namespace OfficeAddInstaller
{
    /// <summary>
    /// 加载项状态
    /// </summary>
    public class AddinStatus
    {
        public bool IsInstalled { get; set; }
        public bool IsAutoLoaded { get; set; }
        public bool IsEnabled => IsInstalled && IsAutoLoaded;
    }

    /// <summary>
    /// 被禁用的加载项信息
    /// </summary>
    public class DisabledAddinInfo
    {
        public string OfficeVersion { get; set; }
        public string Host { get; set; }
        public string ValueName { get; set; }
        public string AddinName { get; set; }
    }
}
