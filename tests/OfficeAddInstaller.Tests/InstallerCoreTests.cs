/*
 * Each test calls Run, which lays out a fresh temp folder and starts this test assembly again as a
 * child process, passing the vsto folder and the step names. In the child, Main builds
 * VstoInstallCore and MainWindowViewModel and runs the scan, repair or deep repair steps in order.
 * It then prints each scan item's status, each host's registration and NeedDeepRepair. The parent
 * points HOME, ProgramData and the common program folders into the temp folder, reads all the
 * output, deletes the folder, and asserts on the text, including the installer command lines it
 * expects to find.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using OfficeAddInstaller;
using Serilog;
using Xunit;

namespace OfficeAddInstaller.Tests
{
    public class InstallerCoreTests
    {
        static readonly string[] Hosts = { "Word", "Excel" };

        /// <summary>
        /// Child side: builds the core and view model as App does and runs the named steps.
        /// Mono reads HOME for its registry once per process, so each test runs this in its own process.
        /// </summary>
        public static int Main(string[] args)
        {
            // args[0] is the vsto folder; "{host}" in the name format yields the same "OfficeAI" +
            // host names used for the .vsto files and for the registration check below.
            var config = new InstallerConfig { VstoRootDir = args[0], VstoMinVersion = "10.0.50903", VstoAddinNameFormat = "OfficeAI{host}" };
            var vm = new MainWindowViewModel(new VstoInstallCore(Log.Logger, Hosts, config));
            foreach (string step in args.Skip(1))
            {
                // "scan" and "repair" pick their steps, and any other name runs a deep repair;
                // Wait blocks on each step, so they run in the order given.
                Console.WriteLine("step " + step);
                (step == "scan" ? vm.StartScanAsync() : step == "repair" ? vm.StartRepairAsync(false) : vm.StartDeepRepairAsync()).Wait();
            }
            foreach (ScanItem item in vm.ScanItems) Console.WriteLine(item.ScanItemId + "=" + item.ScanStatus);
            foreach (string host in Hosts) Console.WriteLine(host + " registered=" + VstoInstallCore.IsAddinInstalledFromReg(host, "OfficeAI" + host));
            Console.WriteLine("NeedDeepRepair=" + vm.NeedDeepRepair);
            return 0;
        }

        /// <summary>
        /// Lays out the .vsto files, the stand-in runtime (unless runtimeAbsent) and an empty ProgramData in a fresh folder, then runs Main there.
        /// </summary>
        static string Run(bool runtimeAbsent, params string[] steps)
        {
            // A unique folder per run keeps the registry, ProgramData and runtime of one test away
            // from the others.
            string dir = Path.Combine(Path.GetTempPath(), "oai-" + Guid.NewGuid().ToString("N"));
            foreach (string host in Hosts)
            {
                Directory.CreateDirectory(Path.Combine(dir, "vsto", host));
                File.WriteAllText(Path.Combine(dir, "vsto", host, "OfficeAI" + host + ".vsto"), "");
            }
            // Without the installer copied here, a repair has no runtime to call, which is the
            // case VstoRuntimeAbsent checks.
            string runtimeDir = Path.Combine(dir, "common", "microsoft shared", "VSTO", "10.0");
            string self = new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath;
            if (!runtimeAbsent)
            {
                Directory.CreateDirectory(runtimeDir);
                File.Copy(Path.Combine(Path.GetDirectoryName(self), "VSTOInstaller.exe"), Path.Combine(runtimeDir, "VSTOInstaller.exe"));
            }
            // The child is this same assembly. The vsto path is quoted and the steps follow it,
            // separated by spaces.
            var start = new ProcessStartInfo(self, "\"" + Path.Combine(dir, "vsto") + "\" " + string.Join(" ", steps)) { UseShellExecute = false, RedirectStandardOutput = true };
            start.EnvironmentVariables["HOME"] = Path.Combine(dir, "home");
            // Turns on Mono's mapping of path case and separators in the child.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            start.EnvironmentVariables["ProgramData"] = Path.Combine(dir, "pd");
            start.EnvironmentVariables["CommonProgramW6432"] = Path.Combine(dir, "common");
            start.EnvironmentVariables["CommonProgramFiles"] = Path.Combine(dir, "common");
            using (Process child = Process.Start(start))
            {
                // All output is read before WaitForExit, so a full pipe cannot leave both
                // processes waiting.
                string output = child.StandardOutput.ReadToEnd();
                child.WaitForExit();
                // The folder is deleted before the exit code is checked, so it is removed even
                // when that assert fails.
                Directory.Delete(dir, true);
                Assert.Equal(0, child.ExitCode);
                return output;
            }
        }

        [Fact]
        public void Scan_FindsAddinsUnregisteredAndConfigFolderMissing()
        {
            string output = Run(false, "scan");
            Assert.Contains("OfficeAddins=Failed", output);
            Assert.Contains("ConfigReadWrite=Failed", output);
            Assert.Contains("Word registered=False", output);
        }

        [Fact]
        public void Repair_RegistersAddinsThroughInstaller()
        {
            string output = Run(false, "scan", "repair");
            Assert.Contains("VSTOInstaller /i Word OfficeAIWord", output);
            Assert.Contains("VSTOInstaller /i Excel OfficeAIExcel", output);
            Assert.Contains("OfficeAddins=Success", output);
            Assert.Contains("ConfigReadWrite=Success", output);
            Assert.Contains("Excel registered=True", output);
        }

        [Fact]
        public void DeepRepair_UninstallsInstallsAgainAndScans()
        {
            string output = Run(false, "scan", "deep");
            // Only the text after "step deep" is searched, so the lines of the first scan cannot
            // satisfy these checks; the uninstall must come before the install.
            string deep = output.Substring(output.IndexOf("step deep"));
            int uninstall = deep.IndexOf("VSTOInstaller /u Word OfficeAIWord");
            Assert.True(uninstall >= 0, output);
            Assert.True(deep.IndexOf("VSTOInstaller /i Word OfficeAIWord") > uninstall, output);
            Assert.Contains("Word registered=True", deep);
            Assert.Contains("OfficeAddins=Success", deep);
        }

        [Fact]
        public void VstoRuntimeAbsent_RepairInstallsNothing()
        {
            // With no runtime, no installer line is printed, the add-ins stay Failed and a deep
            // repair is reported as needed.
            string output = Run(true, "scan", "repair");
            Assert.DoesNotContain("VSTOInstaller", output);
            Assert.Contains("OfficeAddins=Failed", output);
            Assert.Contains("NeedDeepRepair=True", output);
        }
    }
}
