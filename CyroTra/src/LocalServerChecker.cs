using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace CyroTra
{
    /// <summary>
    /// Finds and starts the local model service (the loopback service that PrivateDeployAPI and
    /// the private LLM chats call).
    /// </summary>
    public static class LocalServerChecker
    {
        public const string DefaultPrivateServerHost = "http://localhost:11535";

        /// <summary>
        /// The service program, looked for in the add-in's install path.
        /// </summary>
        public const string ServerExeName = "LocalService.exe";

        /// <summary>
        /// The ini the host is read from; UserManager sets it from AppBaseCtx.IniOp.
        /// </summary>
        public static IniOperations IniOp { get; set; }

        public static string GetPrivateServerHost()
        {
            return IniOp?.ReadString("LLMSettings", "PrivateServerHost", DefaultPrivateServerHost) ?? DefaultPrivateServerHost;
        }

        /// <summary>
        /// Returns (true, "") when the service answers, starting it from installPath first when it
        /// does not; otherwise (false, reason).
        /// </summary>
        public static async Task<(bool, string)> CheckAndStartServer(string serverHost, string installPath, int startWaitSeconds = 15)
        {
            if (await AIChatRestAPI.IsServerAvailable(serverHost))
            {
                return (true, "");
            }

            string exePath = Path.Combine(installPath ?? "", ServerExeName);
            if (!File.Exists(exePath))
            {
                return (false, $"local model service is not running and {exePath} is not found.");
            }

            try
            {
                var psi = new ProcessStartInfo(exePath, new Uri(serverHost).Port.ToString())
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    WorkingDirectory = Path.GetDirectoryName(exePath)
                };
                Process.Start(psi);
            }
            catch (Exception ex)
            {
                return (false, $"start local model service failed: {ex.Message}");
            }

            for (int i = 0; i < startWaitSeconds * 2; i++)
            {
                await Task.Delay(500);
                if (await AIChatRestAPI.IsServerAvailable(serverHost, 2))
                {
                    return (true, "");
                }
            }
            return (false, $"local model service at {serverHost} did not answer after start.");
        }
    }
}
