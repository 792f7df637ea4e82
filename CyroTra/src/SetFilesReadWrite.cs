using System;
using System.Diagnostics;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;

namespace CyroTra
{
    /// <summary>
    /// Grants the world SID the given rights on files under a directory tree.
    /// </summary>
    public static class SetFilesReadWrite
    {
        /// <summary>
        /// 延时指定的毫秒数后，设置指定目录及其子目录中的文件为完全控制权限。
        /// </summary>
        /// <param name="delay">延时的毫秒数。</param>
        /// <param name="directory">目标目录的路径。</param>
        /// <param name="cts">用于取消操作的取消令牌源。</param>
        public static void DelaySetFilesReadWrite(int delay, string directory, CancellationTokenSource cts)
        {
            // Non-administrator processes return at once and nothing is scheduled.
            if (!Common.IsUserAdministrator())
                return;
            // 延时一段时间以便程序启动
            Task.Delay(delay, cts.Token)
                .ContinueWith(t =>
                { 
                    // 检查取消请求是否已被请求
                    if (cts.Token.IsCancellationRequested)
                        return;
                    // 设置目录中的文件为完全控制权限
                    SetDirectoryPermissions(directory, new SecurityIdentifier(WellKnownSidType.WorldSid, null), FileSystemRights.FullControl, AccessControlType.Allow);
                }, cts.Token);
        }

        /// <summary>
        /// 设置指定目录及其子目录中的文件为完全控制权限。
        /// </summary>
        /// <param name="directoryPath">目标目录的路径。</param>
        /// <param name="sid">用户的安全标识符 (SID)。</param>
        /// <param name="rights">要授予的文件系统权限。</param>
        /// <param name="accessControlType">允许或拒绝的访问控制类型。</param>
        private static void SetDirectoryPermissions(string directoryPath, SecurityIdentifier sid, FileSystemRights rights, AccessControlType accessControlType)
        {
            try
            {
                if (!Directory.Exists(directoryPath))
                    return;
                DirectoryInfo dInfo = new DirectoryInfo(directoryPath);
                // Each subdirectory call catches its own errors, so a failure there does not stop
                // the files of this directory.
                foreach (var subdir in dInfo.GetDirectories())
                {
                    SetDirectoryPermissions(subdir.FullName, sid, rights, accessControlType);
                }
                foreach (FileInfo file in dInfo.GetFiles())
                {
                    // Lowercased first, so ".LOG" or ".Dll" are skipped too.
                    string filename = file.FullName.ToLower();
                    string ext = Path.GetExtension(filename);
                    if (ext == ".log" || ext == ".txt" || ext == ".csv" || ext == ".xml" || ext == ".exe" || ext == ".dll")
                        continue;
                    // 设置文件权限
                    var fileSecurity = file.GetAccessControl();
                    fileSecurity.AddAccessRule(new FileSystemAccessRule(sid, rights, accessControlType));
                    file.SetAccessControl(fileSecurity);
                }
            }
            catch (Exception ex)
            {
                // Errors only reach the console. The first failing file stops the remaining files
                // of that directory.
                Console.WriteLine(ex.StackTrace);
            }
        }
    }
}
