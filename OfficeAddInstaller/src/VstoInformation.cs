/*
 * Locates the VSTO runtime's VSTOInstaller.exe, reads its file version and compares that version
 * with a required minimum. InitVstoRuntimeInfo first checks the fixed Common Files location, then
 * falls back to running "reg query" through cmd.exe and parsing its text output. On success it
 * fills InstallPath, StringVersion and Version, and sets VerIsMatched. Once VerIsMatched is true,
 * later calls return at once without looking again.
 */
using System;
using System.IO;
using System.Diagnostics;

namespace OfficeAddInstaller
{
    public class VstoInformation
    {
        /// <summary>
        /// Runs the command through cmd.exe and returns all of its standard output, or null if
        /// starting or reading fails; standard error is not captured.
        /// </summary>
        private string ShellCmdGetOutput(string command)
        {
            string output = null;

            try
            {
                // 创建一个Process启动信息
                ProcessStartInfo psi = new ProcessStartInfo();
                psi.FileName = "cmd.exe";
                psi.Arguments = $"/C {command}"; // /c 选项让命令执行后关闭cmd.exe
                psi.RedirectStandardOutput = true;
                psi.UseShellExecute = false;
                psi.CreateNoWindow = true;

                // 创建Process实例
                Process process = new Process();
                process.StartInfo = psi;
                process.Start();

                // 读取输出
                output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
            }
            catch (Exception)
            {
                output = null;
            }

            return output;
        }

        #region public Property

        public Version Version { get; set; }

        public string InstallPath { get; set; }

        public string StringVersion { get; set; }

        /// <summary>
        /// True only after a lookup found a version at or above the minimum passed to
        /// InitVstoRuntimeInfo.
        /// </summary>
        public bool VerIsMatched { get; set; }

        #endregion public Property

        public VstoInformation()
        {
            VerIsMatched = false;
        }

        /// <summary>
        /// Returns true whenever an installer path was found and its version parsed, even if it is
        /// below the minimum, so callers must check VerIsMatched. Only the two lookups catch
        /// exceptions, so an unparseable minVersion or file version throws here.
        /// </summary>
        public bool InitVstoRuntimeInfo(string minVersion)
        {
            bool ret = false;
            // Only a successful match is cached; a runtime that was found but too old is looked up
            // again on every call.
            if(VerIsMatched)
            {
                return true;
            }

            string path = getVstoPathFromDir();
            if (path == null)
            {
                path = getVstoPathFromReg();
            }

            if (path != null)
            {
                InstallPath = path;
                FileVersionInfo info = FileVersionInfo.GetVersionInfo(path);
                //为上一段获取的文件对象创建新的Property属性存储的变量
                if (info.FileVersion.Contains(" "))
                {
                    StringVersion = info.FileVersion.Split(' ')[0]; //版本
                }
                else
                {
                    StringVersion = info.FileVersion;
                }
                Console.WriteLine("vsto fileVersion: {0}", StringVersion);
                Version v = new Version(StringVersion);
                Version = v;

                Version v2 = new Version(minVersion);
                // Example: a file version of 10.0.60910.0 against a minimum of "10.0.50903" has
                // the higher build number, so CompareTo is positive and VerIsMatched becomes true.
                VerIsMatched = v.CompareTo(v2) >= 0;

                ret = true;
            }

            return ret;
        }

        private string getVstoPathFromDir()
        {
            string path = null;
            try
            {
                var sub = @"microsoft shared\VSTO\10.0\VSTOInstaller.exe";
                // On 64-bit Windows, CommonProgramW6432 gives the 64-bit Common Files folder even
                // when this process runs as 32-bit.
                if (Environment.Is64BitOperatingSystem)
                {
                    path = Path.Combine(Environment.GetEnvironmentVariable("CommonProgramW6432"), sub);
                }
                else
                {
                    path = Path.Combine(Environment.GetEnvironmentVariable("CommonProgramFiles"), sub);
                }

                if (!File.Exists(path))
                {
                    path = null;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("err：" + ex.StackTrace);
            }

            return path;
        }

        private string getVstoPathFromReg()
        {
            // Returns null if the query fails, the output has no InstallerPath value, or the
            // parsed path does not exist on disk; any exception thrown while parsing is swallowed
            // and also yields null.
            Func<string, string> ItemGetPath = (regKeyPath) =>
            {
                string filePath = null;
                try
                {
                    var str_reg = ShellCmdGetOutput($"reg query \"{regKeyPath}\"");
                    if (str_reg == null)
                    {
                        return null;
                    }

                    string subStr = "InstallerPath";

                    if (!str_reg.Contains(subStr))
                    {
                        return null;
                    }

                    // The value name is followed by its type and then the data, so the path is
                    // the rest of the line after "REG_SZ", trimmed.
                    int index = str_reg.IndexOf(subStr) + subStr.Length;
                    string path = str_reg.Substring(index).Trim();

                    subStr = "REG_SZ";
                    index = path.IndexOf(subStr) + subStr.Length;
                    // Takes only the first line after the type, because the reg query output can
                    // list further values after InstallerPath.
                    string subPath = path.Substring(index).Trim().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)[0].Trim();
                    if (File.Exists(subPath))
                    {
                        filePath = subPath;
                    }
                }
                catch (Exception)
                {
                }

                return filePath;
            };


            string path = null;
            // The WOW6432Node key is queried first, and the native key only when it gives no
            // existing path.
            string itemPath = @"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Microsoft\VSTO Runtime Setup\v4";
            path = ItemGetPath(itemPath);

            if (path == null)
            {
                // x86
                itemPath = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\VSTO Runtime Setup\v4";
                path = ItemGetPath(itemPath);
            }

            return path;
        }
    }

}
