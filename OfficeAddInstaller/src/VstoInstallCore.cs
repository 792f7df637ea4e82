/*
 * Installs, removes, upgrades and diagnoses per-host Office add-ins that ship as .vsto files under
 * a configured root folder. The constructor probes the VSTO runtime through VstoInformation and
 * builds a map from each host to the .vsto file that exists for it; every later operation walks
 * that map. Install and uninstall run the runtime's installer once per file. Success is then read
 * back from the add-in key in the current user's Office registry hive. The Check methods each
 * return a completed task holding one diagnostic result, and RepairIssueItemAsync runs a repair
 * for an issue id and then reruns the matching check.
 */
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
using System.Management;
using System.Security.AccessControl;
using System.Security.Principal;
using System.ServiceProcess;

namespace OfficeAddInstaller
{
    /// <summary>
    /// Of these settings, VstoInstallCore reads VstoRootDir, VstoMinVersion and
    /// VstoAddinNameFormat.
    /// </summary>
    public class InstallerConfig
    {
        public string VstoRootDir { get; set; }
        public string LogDir { get; set; }
        public string VstoMinVersion { get; set; }
        public string VstoMaxVersion { get; set; }
        /// <summary>
        /// Each {host} is replaced by the host name; for example, format "{host}Addin" with host
        /// "Excel" gives "ExcelAddin", which is looked for as &lt;root&gt;\Excel\ExcelAddin.vsto.
        /// </summary>
        public string VstoAddinNameFormat { get; set; }
        public string RunHost { get; set; }
        public string DepsDownloadUrl { get; set; }

    }

    public class VstoInstallCore
    {
        /// <summary>
        /// VerIsMatched and InstallPath are only meaningful after InitVstoRuntimeInfo has run,
        /// which the constructor and InstallPluginsAsync do.
        /// </summary>
        private VstoInformation _vstoInfo;
        /// <summary>
        /// Maps a host name to the full .vsto path, holding only hosts whose file exists; a host
        /// name given twice makes Add throw out of the constructor.
        /// </summary>
        private Dictionary<string, string> _vstoFiles;
        private ILogger _logger;
        private string[] _hosts;
        private string _rootDir;
        private InstallerConfig _installerConfig;
        /// <summary>
        /// Set to true once the constructor finishes, even when the runtime probe failed or no
        /// .vsto file was found, because those cases are only logged.
        /// </summary>
        public bool IsInited;

        /// <summary>
        /// Only the key's presence counts, no value is read; any exception while opening it reads
        /// as not installed.
        /// </summary>
        public static bool IsAddinInstalledFromReg(string host, string addinName)
        {
            bool isInstalled = false;
            try
            {
                // With host "Word" and add-in "WordAddin" this is
                // SOFTWARE\Microsoft\Office\Word\Addins\WordAddin under HKEY_CURRENT_USER.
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
                // Probes the runtime again on each call, so the result reflects any install made
                // after construction.
                isInstalled = _vstoInfo.InitVstoRuntimeInfo(_installerConfig.VstoMinVersion) && _vstoInfo.VerIsMatched;
            }
            catch (Exception e)
            {
                Console.WriteLine("err at : IsVstoRuntimeInstalled, stack:" + e.StackTrace);
            }
            return isInstalled;
        }


        public VstoInstallCore(ILogger logger, string[] hosts, InstallerConfig installerConfig)
        {
            _logger = logger;
            _hosts = hosts;
            _rootDir = installerConfig.VstoRootDir;
            _installerConfig = installerConfig;
            IsInited = false;
        
            _vstoInfo = new VstoInformation();
            // A failed probe is only logged, so the host-to-file map is still built and a later
            // install can probe again.
            if (!_vstoInfo.InitVstoRuntimeInfo(installerConfig.VstoMinVersion) || !_vstoInfo.VerIsMatched)
            {
                _logger.Error("vsto Init failed, maybe not vsto not install.");
            }


            _vstoFiles = new Dictionary<string, string>();
            foreach (string host in hosts)
            {
                string addin = _installerConfig.VstoAddinNameFormat.Replace("{host}", host);
                // The .vsto is expected in a subfolder named after the host.
                string vstoFile = Path.Combine(_rootDir, host + @"\" + addin + ".vsto");
                if (File.Exists(vstoFile))
                {
                    _vstoFiles.Add(host, vstoFile);
                }
            }

            // With an empty map the install and uninstall loops do nothing and
            // CheckOfficeAddinRegistrationAsync reports false.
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
                // Asks dfshim to clear the ClickOnce online application cache; the extra second of
                // sleep lets that settle before an install follows.
                utils.RunWaitEnd(false, @"rundll32.exe", @"dfshim CleanOnlineAppCache");
                System.Threading.Thread.Sleep(1000);
                _logger.Information($"clean online app cache success");
            }
            catch (Exception e)
            {
                _logger.Error(e, $"clean online app cache failed.");
            }
        }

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
                    // /s runs the uninstall without UI, /u uninstalls the quoted .vsto.
                    string args = $"/s /u \"{item.Value}\"";
                    utils.RunWaitEnd(false, vstoApp, args);
                    await Task.Delay(500);
                }
                // Gives the uninstaller time to remove the registry keys before they are read
                // back.
                await Task.Delay(1000);
                
                foreach (var item in _vstoFiles)
                {
                    string addinName = Path.GetFileNameWithoutExtension(item.Value);
                    bool isUninstall = !IsAddinInstalledFromReg(item.Key, addinName);
                    this._logger.Information($"host: {item.Key}, uninstall state: {isUninstall}");
                    // A single host whose key is gone is enough for true, and the remaining hosts
                    // are not checked.
                    if (isUninstall)
                    {
                        uninstall = true;
                        break;
                    }
                }
                
                _logger.Information($"uninstall done");
                // The cache is cleaned only when the version check passed and no exception was
                // thrown.
                CleanOnlineAppCache();

            }
            catch(Exception e)
            {
                _logger.Error("exception when uninstall, stack:" + e.StackTrace);
            }
            return uninstall;
        }

        public async Task InstallPluginsAsync(bool silent)
        {
            try
            {

                _logger.Information("check VstoApp information");
                // Probes again so that a runtime installed since construction is picked up.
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
                if (runningHosts.Count > 0)
                {
                    _logger.Error("install addin failed. Hosts is running, hosts:" + string.Join(",", runningHosts));
                    // The running hosts are passed to utils.KillHostProcess, and installation then
                    // carries on.
                    utils.KillHostProcess(runningHosts);
                }

                _logger.Information("install addins");

                string vstoApp = _vstoInfo.InstallPath;

                foreach (var item in _vstoFiles)
                {
                    var host = item.Key;
                    var vstoFile = item.Value;
                    _logger.Debug("install host: " + host + ", vstoFile: " + vstoFile);

                    // Silent gives args like /s /i "C:\root\Excel\ExcelAddin.vsto"; otherwise the
                    // args begin with a space, then /i and the quoted path.
                    string silentHint = silent ? "/s" : "";
                    utils.RunWaitEnd(false, vstoApp, silentHint + $" /i \"{vstoFile}\"");
                    _logger.Information("task done: " + host);
                    await Task.Delay(300);
                }
                // Nothing is returned, so callers learn the outcome from the registry through
                // IsAddinInstalled.
                Console.WriteLine("all addin task done.");

            }
            catch (Exception e)
            {
                _logger.Error("InstallPluginsAsync exception: " + e.StackTrace);
            }
        }

        /// <summary>
        /// Returns one entry per host in the map, and an empty dictionary when no .vsto file was
        /// found.
        /// </summary>
        public Dictionary<string, bool> IsAddinInstalled()
        {
            Dictionary<string, bool> check = new Dictionary<string, bool>();
            foreach (var item in _vstoFiles)
            {
                // The file name equals the formatted add-in name, since the constructor built the
                // path from it.
                string addinName = Path.GetFileNameWithoutExtension(item.Value);
                bool isInstalled = IsAddinInstalledFromReg(item.Key, addinName);
                this._logger.Information($"host: {item.Key}, install state: {isInstalled}");
                check[item.Key] = isInstalled;
            }
            return check;
        }

        /// <summary>
        /// Upgrade means uninstall, clear cache, silent install, then a prompted install if no host
        /// shows the add-in installed. Success needs only one host installed. Without forceInstall
        /// the uninstall and cache clean are skipped and the install runs over the present state.
        /// </summary>
        public async Task<bool> UpgradePluginsAsync(bool forceInstall = true)
        {
            bool isSuccess = false;

            try
            {
                if (forceInstall)
                {
                    // uninstall
                    await UninstallPlugins();

                    // clear online app cache
                    CleanOnlineAppCache();
                }

                // install 
                _logger.Information("run as upgrade mode");
                // The first pass is silent; only when no host shows its key does a second pass run
                // without /s, letting the installer show its own UI.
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
                // The state after any second pass decides the result; an exception anywhere leaves
                // it false.
                isSuccess = installState.Values.Any(v => v == true);

                _logger.Information($"upgrade plugin: {isSuccess}");

            }
            catch (Exception e)
            {
                _logger.Error("error, stack:" + e.StackTrace);
            }
            return isSuccess;
        }

        // Office's own base service (Click-to-Run); an Office installed without it has nothing to check.
        private const string OfficeBaseServiceName = "ClickToRunSvc";

        /// <summary>
        /// The folder InitOfficeAIApp prepares: %ProgramData%\SymeZo\OfficeAI.
        /// </summary>
        private static string ConfigDir => Path.Combine(Environment.GetEnvironmentVariable("ProgramData"), @"SymeZo\OfficeAI");

        /// <summary>
        /// True when its current-user registry key exists; no value is read, and an exception here
        /// is not caught.
        /// </summary>
        public bool IsWpsInstalled
        {
            get
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Kingsoft\Office"))
                {
                    return key != null;
                }
            }
        }

        /// <summary>
        /// VBA ships with Office as VBE7.DLL under the common files' microsoft shared folder.
        /// </summary>
        public Task<bool> CheckVBARuntimeInstalledAsync()
        {
            // CommonProgramW6432 names the 64-bit Common Files folder whatever the process
            // bitness, while CommonProgramFiles follows the process, so both installs are found;
            // unset variables are skipped.
            var dirs = new[] { Environment.GetEnvironmentVariable("CommonProgramW6432"), Environment.GetEnvironmentVariable("CommonProgramFiles") };
            // Either the VBA7.1 or the VBA7 folder counts.
            bool found = dirs.Where(d => !string.IsNullOrEmpty(d)).Any(d => File.Exists(Path.Combine(d, @"microsoft shared\VBA\VBA7.1\VBE7.DLL")) || File.Exists(Path.Combine(d, @"microsoft shared\VBA\VBA7\VBE7.DLL")));
            _logger.Information($"vba runtime found: {found}");
            return Task.FromResult(found);
        }

        /// <summary>
        /// Every host with a .vsto file must have its add-in key; with no .vsto file there is nothing installable.
        /// </summary>
        public Task<bool> CheckOfficeAddinRegistrationAsync()
        {
            Dictionary<string, bool> installState = IsAddinInstalled();
            // Count > 0 is needed because All over an empty set is true.
            return Task.FromResult(installState.Count > 0 && installState.Values.All(v => v));
        }

        /// <summary>
        /// Running gives true, and a service that does not exist (Status throws
        /// InvalidOperationException) also gives true; any other error gives false.
        /// </summary>
        public Task<bool> CheckBasicServiceStatusAsync()
        {
            try
            {
                using (var service = new ServiceController(OfficeBaseServiceName))
                {
                    return Task.FromResult(service.Status == ServiceControllerStatus.Running);
                }
            }
            catch (InvalidOperationException)
            {
                return Task.FromResult(true);
            }
            catch (Exception e)
            {
                _logger.Error(e, "check base service failed");
                return Task.FromResult(false);
            }
        }

        /// <summary>
        /// The config folder passes when a file can be written to it and deleted again.
        /// </summary>
        public Task<bool> CheckConfigDirectoryPermissionsAsync()
        {
            try
            {
                // A random GUID name keeps the probe from colliding with a real file; a folder
                // that does not exist makes the write throw, and the method reports false.
                string probe = Path.Combine(ConfigDir, Guid.NewGuid().ToString("N") + ".tmp");
                File.WriteAllText(probe, "");
                File.Delete(probe);
                return Task.FromResult(true);
            }
            catch (Exception e)
            {
                _logger.Error(e, "config folder is not writable");
                return Task.FromResult(false);
            }
        }

        /// <summary>
        /// Office turns off the load-at-startup behavior (3) of an add-in that slows its start.
        /// </summary>
        public Task<bool> CheckInstallationPerformanceAsync()
        {
            // Every host in the map must have its key with LoadBehavior 3; an empty map yields
            // true. Equals compares boxed values, so a DWORD 3 (returned as int) matches, but a
            // string "3" does not.
            bool autoLoaded = _vstoFiles.All(item =>
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Office\" + item.Key + @"\Addins\" + Path.GetFileNameWithoutExtension(item.Value)))
                {
                    return key != null && Equals(key.GetValue("LoadBehavior"), 3);
                }
            });
            return Task.FromResult(autoLoaded);
        }

        /// <summary>
        /// VBA is part of Office's own setup and cannot be repaired from here.
        /// </summary>
        public async Task<bool> RepairIssueItemAsync(IssueItemIdEnum itemId, bool killServiceProcess)
        {
            _logger.Information($"repair item: {itemId}");
            switch (itemId)
            {
                case IssueItemIdEnum.OfficeAddins:
                    // forceInstall false skips uninstall and cache clean. The result comes from
                    // the stricter all-hosts registration check, not the upgrade's any-host
                    // result.
                    await UpgradePluginsAsync(forceInstall: false);
                    return await CheckOfficeAddinRegistrationAsync();
                case IssueItemIdEnum.BaseServiceCheck:
                    // Runs on the thread pool because WaitForStatus can block for up to 30
                    // seconds.
                    await Task.Run(() => StartBaseService(killServiceProcess));
                    return await CheckBasicServiceStatusAsync();
                case IssueItemIdEnum.ConfigReadWrite:
                    RepairConfigDirectory();
                    return await CheckConfigDirectoryPermissionsAsync();
                // Ids with no repair here return false without checking.
                default:
                    return false;
            }
        }

        /// <summary>
        /// With killServiceProcess a hung service process is killed first so that it can start again.
        /// </summary>
        private void StartBaseService(bool killServiceProcess)
        {
            try
            {
                using (var service = new ServiceController(OfficeBaseServiceName))
                {
                    if (killServiceProcess)
                    {
                        // Win32_Service reports the hosting process id, which is 0 when the
                        // service is stopped; such ids are skipped.
                        using (var searcher = new ManagementObjectSearcher($"SELECT ProcessId FROM Win32_Service WHERE Name='{OfficeBaseServiceName}'"))
                        {
                            foreach (ManagementObject mo in searcher.Get())
                            {
                                int pid = Convert.ToInt32(mo["ProcessId"]);
                                if (pid > 0) Process.GetProcessById(pid).Kill();
                            }
                        }
                        // ServiceController caches its status, so Refresh is needed for Status to
                        // reflect the kill.
                        service.Refresh();
                    }
                    if (service.Status != ServiceControllerStatus.Running)
                    {
                        service.Start();
                    }
                    // If the service is not running within 30 seconds this throws, and the catch
                    // logs it; the caller's check then reports the real state.
                    service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, "start base service failed");
            }
        }

        /// <summary>
        /// Creates the config folder and gives Users full control of it, as InitOfficeAIApp does for its files.
        /// </summary>
        private void RepairConfigDirectory()
        {
            try
            {
                // Returns the existing folder unchanged when it is already there.
                DirectoryInfo dir = Directory.CreateDirectory(ConfigDir);
                var security = new DirectorySecurity();
                // The well-known Users SID is used instead of a group name, so the rule resolves
                // on any display language. Inheritance flags pass full control to subfolders and
                // files.
                security.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null), FileSystemRights.FullControl,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None, AccessControlType.Allow));
                dir.SetAccessControl(security);
            }
            catch (Exception e)
            {
                _logger.Error(e, "set config folder permission failed");
            }
        }
    }
}
