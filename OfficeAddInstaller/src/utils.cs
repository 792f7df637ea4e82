using System.Collections.Generic;
using System.Diagnostics;

namespace OfficeAddInstaller
{
    public static class utils
    {
        // Process names of the Office hosts, by the host names the installer core uses.
        private static readonly Dictionary<string, string> HostProcessNames = new Dictionary<string, string>
        {
            { "Word", "WINWORD" },
            { "Excel", "EXCEL" },
        };

        /// <summary>
        /// Starts exe with args and waits until it ends; returns its exit code.
        /// </summary>
        public static int RunWaitEnd(bool useShellExecute, string exe, string args)
        {
            var startInfo = new ProcessStartInfo(exe, args) { UseShellExecute = useShellExecute, CreateNoWindow = true };
            using (Process process = Process.Start(startInfo))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        public static bool IsHostRunning(string host)
        {
            return Process.GetProcessesByName(HostProcessNames[host]).Length > 0;
        }

        public static void KillHostProcess(List<string> hosts)
        {
            foreach (string host in hosts)
            {
                foreach (Process process in Process.GetProcessesByName(HostProcessNames[host]))
                {
                    process.Kill();
                    process.WaitForExit();
                }
            }
        }
    }
}
