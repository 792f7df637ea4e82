/*
 * Prepares the app's data area from the console in two steps. First it makes sure the settings
 * file exists, gives Users read and write access where needed, and clears its attributes. Then it
 * walks the whole data folder and adds a full-control rule for Everyone to each file except .log
 * and .txt files. The settings step runs first, so a file it has just created is also reached by
 * the walk. Each step catches its own exceptions and prints the stack trace, so the completion
 * message still prints when a step fails.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace InitOfficeAIApp
{
    /// <summary>
    /// 初始化OfficeAI程序类
    /// </summary>
    internal class Program
    {

        /// <summary>
        /// 入口
        /// </summary>
        /// <param name="args"></param>
        static void Main(string[] args)
        {
            Console.WriteLine("初始化OfficeAI程序");

            //设置配置文件访问权限
            SetIniFilePermission();

            //设置程序数据目录权限
            SetProgramDataPermission();

            Console.WriteLine("初始化完成");
        }

        #region "SetProgramDataPermission"

        /// <summary>
        /// 设置程序文件夹访问权限
        /// </summary>
        private static void SetProgramDataPermission()
        {
            try
            {
                //文件夹权限
                var directoryPath = Common.GetMyProgramDataPath();
                SecurityIdentifier sid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);//Everyone用户（其 SID 标识符是字符串'S-1-1-0'）
                FileSystemRights permissions = FileSystemRights.FullControl;//授予所有权限：读取、写入、修改和删除文件及文件夹

                // Only files receive the new rule; the folders themselves are walked but their own
                // rules are left unchanged.
                SetDirectoryPermissions(directoryPath, sid, permissions, AccessControlType.Allow);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// 设置目录及子级目录下文件的访问权限（注意：directoryPath必须是文件夹路径）
        /// </summary>
        /// <param name="directoryPath"></param>
        /// <param name="sid"></param>
        /// <param name="rights"></param>
        /// <param name="accessControlType"></param>
        private static void SetDirectoryPermissions(string directoryPath, SecurityIdentifier sid, FileSystemRights rights, AccessControlType accessControlType)
        {
            try
            {
                if (!Directory.Exists(directoryPath))
                {
                    // A missing folder is skipped silently. Normally it exists, because
                    // GetMyProgramDataPath creates it.
                    return;
                }

                var directoryInfo = new DirectoryInfo(directoryPath);
                // 对于子级目录也设置权限   
                foreach (var child in directoryInfo.GetDirectories())
                {
                    // Subfolders are handled depth-first, before this folder's own files. Each
                    // call has its own try, so a failure deep in a subfolder is caught there and
                    // the walk here carries on.
                    SetDirectoryPermissions(child.FullName, sid, rights, accessControlType);
                }

                // 对于文件也设置权限   
                foreach (var file in directoryInfo.GetFiles())
                {
                    // Lowercasing makes the extension check case-insensitive: "App.LOG" gives
                    // ".log" and is skipped.
                    string fileFullPath = file.FullName.ToLower();
                    string fileExtension = Path.GetExtension(fileFullPath);
                    //日志文件和文本文件跳过
                    if (fileExtension == ".log" || fileExtension == ".txt")
                    {
                        continue;
                    }

                    // The current rules are read and the new one is added to them, so existing
                    // rules stay in place. An exception on one file ends the loop for the rest of
                    // this folder.
                    var fileSecurity = file.GetAccessControl();
                    fileSecurity.AddAccessRule(new FileSystemAccessRule(sid, rights, accessControlType));
                    file.SetAccessControl(fileSecurity);//设置文件访问权限
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        #endregion

        #region "SetIniFilePermission"

        /// <summary>
        /// 设置配置文件访问权限
        /// </summary>
        private static void SetIniFilePermission()
        {
            try
            {
                //判断配置文件是否存在，不存在则创建空配置文件
                string fullIniPath = Common.GetAppIniFilePath();
                if (!File.Exists(fullIniPath))
                {
                    //创建后立即关闭，释放文件句柄
                    File.Create(fullIniPath).Close();
                }
                // When Users already holds a read-and-write Allow rule, the file's rules are left
                // untouched; otherwise SetFileFullControl rebuilds them.
                if (Common.HasFileAccessPermission(fullIniPath))
                {
                    Console.WriteLine("配置文件已有权限，无需设置");
                }
                else if (Common.SetFileFullControl(fullIniPath))
                {
                    Console.WriteLine("设置配置文件权限成功");
                }
                else
                {
                    // Whatever the permission outcome, the attributes are reset next. Normal
                    // replaces every attribute, not only ReadOnly.
                    Console.WriteLine("设置配置文件权限失败");
                }

                //设置为取消ReadOnly属性，作用是避免因为勾选只读属性而未自动保存配置信息
                File.SetAttributes(fullIniPath, FileAttributes.Normal);
            }
            catch (Exception ex)
            {
                // Catches failures in building the path, creating the file or resetting
                // attributes; the permission helpers handle their own.
                Console.WriteLine(ex.StackTrace);
            }
        }

        #endregion
    }
}
