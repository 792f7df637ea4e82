using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Serilog;
using System.IO;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeAddInstaller
{
    /// <summary>
    /// Settings read by the installer core; VstoAddinNameFormat must contain "{host}", which is
    /// replaced by each host name to form the add-in name.
    /// </summary>
    public class InstallerConfig
    {
        public string VstoRootDir { get; set; }
        public string LogDir { get; set; }
        public string VstoMinVersion { get; set; }
        public string VstoMaxVersion { get; set; }
        public string VstoAddinNameFormat { get; set; }
        public string RunHost { get; set; }
        public string DepsDownloadUrl { get; set; }

    }

    public class VstoAddinInstallerCore
    {
        private VstoInformation _vstoInfo;
        private Dictionary<string, string> _vstoFiles;
        private ILogger _logger;
        private string[] _hosts;
        private string _rootDir;
        private InstallerConfig _installerConfig;
        public bool IsInited;

        /// <summary>
        /// Installed means the per-user key Office\&lt;host&gt;\Addins\&lt;addinName&gt; exists
        /// under HKCU; any registry error is reported as not installed.
        /// </summary>
        public static bool IsAddinInstalledFromReg(string host, string addinName)
        {
            bool isInstalled = false;
            try
            {
                string regKeyCUAddIn = @"SOFTWARE\Microsoft\Office\" + host + @"\Addins\" + addinName;

                using (RegistryKey currentUserAddInKey = Registry.CurrentUser.OpenSubKey(regKeyCUAddIn))
                {
                    isInstalled = (currentUserAddInKey != null);
                }
            }
            catch (Exception )
            {

            }
            return isInstalled;
        }

        public bool IsVstoRuntimeInstalled()
        {
            bool isInstalled = false;
            try
            {
                // Re-reads runtime info on every call, so a runtime installed after construction
                // is still detected.
                isInstalled = _vstoInfo.InitVstoRuntimeInfo(_installerConfig.VstoMinVersion) && _vstoInfo.VerIsMatched;
            }
            catch (Exception e)
            {
                Console.WriteLine("err at : IsVstoRuntimeInstalled, stack:" + e.StackTrace);
            }
            return isInstalled;
        }


        /// <summary>
        /// Construction never throws on a missing runtime or missing .vsto files; it only logs, and
        /// IsInited is set true either way.
        /// </summary>
        public VstoAddinInstallerCore(ILogger logger, string[] hosts, InstallerConfig installerConfig)
        {
            _logger = logger;
            _hosts = hosts;
            _rootDir = installerConfig.VstoRootDir;
            _installerConfig = installerConfig;
            IsInited = false;
        
            _vstoInfo = new VstoInformation();
            bool isInited = _vstoInfo.InitVstoRuntimeInfo(installerConfig.VstoMinVersion);
            if (!isInited || !_vstoInfo.VerIsMatched)
            {
                _logger.Error("vsto Init failed, maybe not vsto not install.");
            }


            _vstoFiles = new Dictionary<string, string>();
            foreach (string host in hosts)
            {
                string addin = _installerConfig.VstoAddinNameFormat.Replace("{host}", host);
                // Expected layout is <VstoRootDir>\<host>\<addin>.vsto; hosts without that file
                // are left out of every later operation.
                string vstoFile = Path.Combine(_rootDir, host + @"\" + addin + ".vsto");
                if (File.Exists(vstoFile))
                {
                    // Add throws on a duplicate host in hosts, aborting construction.
                    _vstoFiles.Add(host, vstoFile);
                }
            }

            if (_vstoFiles.Count < 1)
            {
                _logger.Error("not found any .vsto file");
            }
            IsInited = true;
        }

        private void CleanOnlineAppCache()
        {
            try
            {
                // Clears the ClickOnce online application cache so a later install does not reuse
                // cached deployment files.
                utils.RunWaitEnd(false, @"rundll32.exe", @"dfshim CleanOnlineAppCache");
                // Short pause after the cache clean before the next step runs.
                System.Threading.Thread.Sleep(1000);
                _logger.Information($"clean online app cache success");
            }
            catch (Exception e)
            {
                _logger.Error(e, $"clean online app cache failed.");
            }
        }

        /// <summary>
        /// Returns true as soon as one host's add-in key is gone, not only when all are; with no
        /// .vsto files it returns false.
        /// </summary>
        public async Task<bool> UninstallPlugins()
        {
            bool uninstall = false;
            try
            {
                // uninstall addins
                if (!_vstoInfo.VerIsMatched)
                {
                    _logger.Error("vsto not install or miss version, uninstall failed.");
                    return false;
                }

                string vstoApp = _vstoInfo.InstallPath;

                foreach (var item in _vstoFiles)
                {
                    _logger.Information("uninstall host: " + item.Key + ", vstoFile: " + item.Value);
                    string args = $"/s /u \"{item.Value}\"";
                    utils.RunWaitEnd(false, vstoApp, args);
                    // Spaces out successive uninstaller runs for each host.
                    await Task.Delay(500);
                }
                // Gives the uninstaller time to remove registry entries before they are checked.
                await Task.Delay(1000);
                
                foreach (var item in _vstoFiles)
                {
                    string addinName = Path.GetFileNameWithoutExtension(item.Value);
                    bool isUninstall = !IsAddinInstalledFromReg(item.Key, addinName);
                    this._logger.Information($"host: {item.Key}, uninstall state: {isUninstall}");
                    if (isUninstall)
                    {
                        uninstall = true;
                        break;
                    }
                }
                
                _logger.Information($"uninstall done");
                CleanOnlineAppCache();

            }
            catch(Exception e)
            {
                _logger.Error("exception when uninstall, stack:" + e.StackTrace);
            }
            return uninstall;
        }

        /// <summary>
        /// A failed runtime check only logs and returns; callers see no error and must check the
        /// registry themselves.
        /// </summary>
        public async Task InstallPluginsAsync(bool silent)
        {
            try
            {

                _logger.Information("check VstoApp information");
                if (!_vstoInfo.InitVstoRuntimeInfo(_installerConfig.VstoMinVersion) || !_vstoInfo.VerIsMatched)
                {
                    _logger.Error("vsto Init failed, maybe not vsto not install or version is not matched.");
                    return;
                }


                _logger.Information("check office is running?");
                List<string> runningHosts = new List<string>();
                foreach (var item in _vstoFiles)
                {
                    var host = item.Key;
                    if (utils.IsHostRunning(host))
                    {
                        runningHosts.Add(host);
                    }
                }
                // Running hosts are logged as an error but then killed, and installation goes on.
                if (runningHosts.Count > 0)
                {
                    _logger.Error("install addin failed. Hosts is running, hosts:" + string.Join(",", runningHosts));
                    utils.KillHostProcess(runningHosts);
                }

                _logger.Information("install addins");

                string vstoApp = _vstoInfo.InstallPath;

                foreach (var item in _vstoFiles)
                {
                    var host = item.Key;
                    var vstoFile = item.Value;
                    _logger.Debug("install host: " + host + ", vstoFile: " + vstoFile);

                    // Without /s the runtime installer may show its prompt, so a non-silent run
                    // can wait for the user.
                    string silentHint = silent ? "/s" : "";
                    utils.RunWaitEnd(false, vstoApp, silentHint + $" /i \"{vstoFile}\"");
                    _logger.Information("task done: " + host);
                    await Task.Delay(300);
                }
                Console.WriteLine("all addin task done.");

            }
            catch (Exception e)
            {
                _logger.Error("InstallPluginsAsync exception: " + e.StackTrace);
            }
        }

        /// <summary>
        /// Keys are the hosts that had a .vsto file; the value is whether the add-in's registry key
        /// exists.
        /// </summary>
        public Dictionary<string, bool> IsAddinInstalled()
        {
            Dictionary<string, bool> check = new Dictionary<string, bool>();
            foreach (var item in _vstoFiles)
            {
                string addinName = Path.GetFileNameWithoutExtension(item.Value);
                bool isInstalled = IsAddinInstalledFromReg(item.Key, addinName);
                this._logger.Information($"host: {item.Key}, install state: {isInstalled}");
                check[item.Key] = isInstalled;
            }
            return check;
        }

        /// <summary>
        /// Upgrade means uninstall, clear cache, silent install, then a prompted install if no host
        /// shows the add-in installed. Success needs only one host installed.
        /// </summary>
        public async Task<bool> UpgradePluginsAsync()
        {
            bool isSuccess = false;

            try
            {
                // uninstall
                await UninstallPlugins();

                // clear online app cache
                CleanOnlineAppCache();

                // install 
                _logger.Information("run as upgrade mode");
                await InstallPluginsAsync(true);

                _logger.Information("check silent install state ");
                Dictionary<string, bool> installState = IsAddinInstalled();
                isSuccess = installState.Values.Any(v => v == true);
                if (!isSuccess)
                {
                    await InstallPluginsAsync(false);
                }

                _logger.Information("check normal install state");
                installState = IsAddinInstalled();
                isSuccess = installState.Values.Any(v => v == true);

                _logger.Information($"upgrade plugin: {isSuccess}");

            }
            catch (Exception e)
            {
                _logger.Error("error, stack:" + e.StackTrace);
            }
            return isSuccess;
        }
    }
}
