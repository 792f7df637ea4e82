/*
 * Works out where the app keeps its data and settings file, and reads or replaces the rules that
 * control who may use a file. The folder helper sits under the ProgramData environment path and
 * creates any missing folder on the way. The settings-file helper calls it, so asking for the file
 * path also creates its folder. The file is not created here. Both permission helpers act only for
 * the built-in Users group. Neither throws: any failure prints a stack trace and returns false.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace InitOfficeAIApp
{
    /// <summary>
    /// App公用类
    /// </summary>
    public static class Common
    {
        #region "Config.ini文件相关"

        /// <summary>
        /// 配置文件名
        /// </summary>
        public const string FileName_ConfigIni = "config.settings";

        #endregion

        #region "自定义路径相关"

        /// <summary>
        /// 企业名称
        /// </summary>
        public const string CompanyName = "SymeZo";
        /// <summary>
        /// 软件名称
        /// </summary>
        public const string SoftwareName = "OfficeAI";

        /// <summary>
        /// 获取OfficeAI的程序数据目录
        /// </summary>
        /// <returns></returns>
        public static string GetMyProgramDataPath()
        {
            // If the ProgramData variable is unset, GetEnvironmentVariable returns null and
            // Path.Combine throws ArgumentNullException, which the caller must handle.
            var directoryPath = Path.Combine(Environment.GetEnvironmentVariable("ProgramData"), CompanyName);
            if (!Directory.Exists(directoryPath))
            {
                //不存在则创建
                Directory.CreateDirectory(directoryPath);
            }
            // The software folder is nested inside the company folder: with ProgramData set to
            // C:\ProgramData the result is C:\ProgramData\<company>\<software>.
            directoryPath = Path.Combine(directoryPath, SoftwareName);
            if (!Directory.Exists(directoryPath))
            {
                //不存在则创建
                Directory.CreateDirectory(directoryPath);
            }
            return Path.GetFullPath(directoryPath);
        }

        /// <summary>
        /// 获取OfficeAI的Ini配置文件路径
        /// </summary>
        /// <returns></returns>
        public static string GetAppIniFilePath()
        {
            string directoryPath = GetMyProgramDataPath();
            if (!Directory.Exists(directoryPath))
            {
                //不存在则创建
                Directory.CreateDirectory(directoryPath);
            }
            // Only the path is built; whether the file exists is left to the caller.
            return Path.GetFullPath(Path.Combine(directoryPath, FileName_ConfigIni));
        }

        #endregion

        #region "App文件权限相关"

        /// <summary>
        /// 是否有文件访问权限；fullPath：文件全路径
        /// </summary>
        /// <param name="fullPath"></param>
        /// <returns></returns>
        public static bool HasFileAccessPermission(string fullPath)
        {
            // Stays false on the exception path, so a missing file or an unreadable rule list
            // reads as "no permission".
            bool hasPermission = false;
            try
            {
                // 获取文件的访问控制列表
                FileSecurity fileSecurity = File.GetAccessControl(fullPath);
                //获取Users用户（其不管什么语言系统，其 SID 标识符都是字符串'S-1-5-32-545'）
                SecurityIdentifier identity = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);

                // 遍历访问权限
                foreach (FileSystemAccessRule rule in fileSecurity.GetAccessRules(true, true, typeof(SecurityIdentifier)))
                {
                    // Both explicit and inherited rules are scanned, but only rules naming exactly
                    // the Users SID count. Because Read and Write are combined flags, any one bit
                    // of each is enough. One Allow rule holding both returns true, and Deny rules
                    // are not weighed against it.
                    if (rule.IdentityReference.Equals(identity))
                    {
                        // 检查权限
                        if ((rule.FileSystemRights & FileSystemRights.Read) != 0 && (rule.FileSystemRights & FileSystemRights.Write) != 0 && rule.AccessControlType == AccessControlType.Allow)
                        {
                            //读写和修改权限
                            return true;
                        }
                    }
                }
                // No single Allow rule for Users carried both read and write bits.
                return false;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
            return hasPermission;
        }

        /// <summary>
        /// 设置文件完整控制；fullPath：文件全路径
        /// </summary>
        /// <param name="fullPath"></param>
        /// <returns></returns>
        public static bool SetFileFullControl(string fullPath)
        {
            // Remains false unless SetAccessControl completes without throwing.
            bool bSuccess = false;
            // The rule set starts from an empty FileSecurity holding only the one Users rule. The
            // existing rules are not read first, as they are in Program's folder walk.
            try
            {
                //获取Users用户（其不管什么语言系统，其 SID 标识符都是字符串'S-1-5-32-545'）
                IdentityReference identity = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
                //修改配置文件权限
                FileSecurity fileSecurity = new FileSecurity();
                //修改文件的权限为允许给当前windows系统普通用户完全控制权限
                fileSecurity.AddAccessRule(new FileSystemAccessRule(identity,
                                                FileSystemRights.FullControl,
                                                AccessControlType.Allow));
                //应用文件权限
                File.SetAccessControl(fullPath, fileSecurity);
                bSuccess = true;
            }
            catch (Exception ex)
            {
                // Reached when, for example, the file is missing or the process may not change its
                // rules; the method then returns false.
                Console.WriteLine(ex.StackTrace);
            }
            return bSuccess;
        }

        #endregion

    }

}
