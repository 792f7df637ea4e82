/*
 * Stores and reads files in a "cache" subfolder of a given root, either as raw bytes or as JSON
 * serialized with Newtonsoft.Json and encoded as UTF-8. Each operation resolves its file name
 * through GetCacheFilePath. Most failures are logged through the context's logger and returned as
 * false or null rather than thrown. GetCacheFileInfo records a file's write time, size and CRC32,
 * and IsCacheFileExpired later compares a fresh record against a saved one to detect changes.
 */
using Newtonsoft.Json;
using Serilog;
using System;
using System.IO;
using System.Text;

namespace CyroTra
{
    /// <summary>
    /// GetCacheFileInfo fills this with the CRC32 as lowercase text and FileHash empty;
    /// IsCacheFileExpired compares only the time, size and CRC32.
    /// </summary>
    public class FileCacheInfo
    {
        // file name
        public string FileName { get; set; }
        // file modified timestamp
        public DateTime LastModifiedTime { get; set; }
        // file size in bytes
        public long FileSize { get; set; }
        // file CRC32
        public string FileCRC32 { get; set; }
        // file data sha256
        public string FileHash { get; set; }
    }

    public class FileCache
    {
        private Serilog.ILogger _AppLogger;
        private IniOperations IniOp;
        private AppBaseCtx _AppCtx { get; set; }
        private string _CacheFolder { get; set; }
        /// <summary>
        /// The cache folder is created here if absent, so SaveCacheFile can write into it without
        /// creating it first.
        /// </summary>
        public FileCache(AppBaseCtx appCtx, string rootFolder) 
        {
            _AppCtx = appCtx;
            _AppLogger = _AppCtx.AppLogger;
            IniOp = appCtx.IniOp;
            _CacheFolder = Path.Combine(rootFolder, "cache");
            if (!Directory.Exists(_CacheFolder))
                Directory.CreateDirectory(_CacheFolder);
        }

        /// <summary>
        /// Mutable static names shared by every FileCache instance; callers pass them as fileName.
        /// </summary>
        public static String WordConfigCache = "WordConfigCache.json";
        public static String ExcelConfigCache = "ExcelConfigCache.json";
        public static String PowerPointConfigCache = "PowerPointConfigCache.json";
        // writing templates
        public static String WritingTemplatesCache = "WritingTemplatesCache.json";

        /// <summary>
        /// Under Path.Combine's rules, a rooted fileName replaces the cache folder, and a null one
        /// throws; the callers below catch and log that.
        /// </summary>
        public string GetCacheFilePath(string fileName)
        {
            return Path.Combine(_CacheFolder, fileName);
        }

        public bool IsCacheFileExists(string fileName)
        {
            try
            {
                var filePath = GetCacheFilePath(fileName);
                return File.Exists(filePath);
            }
            catch (Exception ex)
            {
                // A null file name ends here, so the method reports false instead of throwing.
                _AppLogger.Error(ex, "IsCacheFileExists failed. FileName:{0}", fileName);
            }
            return false;
        }

        //compare last modified time and file size and CRC32, if changed, result is true
        public bool IsCacheFileExpired(string fileName, FileCacheInfo existingCacheInfo)
        {
            // existingCacheInfo must not be null once the file exists, because its fields are read
            // without a check.
            if (!IsCacheFileExists(fileName))
                return true;
            // Only a cache file whose write time is earlier than the recorded one counts as
            // expired by time; a newer file on disk stays valid if size and CRC32 match. If info
            // could not be read, the cache is reported as expired.
            var (getInfoRet, fileInfo) = GetCacheFileInfo(fileName);
            // The CRC32 comparison is case-sensitive, so the saved info should come from
            // GetCacheFileInfo, which lowercases it. Example: a saved size of 100 and a current
            // size of 120 gives true even if the times and CRC32 match.
            if (!getInfoRet || fileInfo.LastModifiedTime < existingCacheInfo.LastModifiedTime
                || fileInfo.FileSize != existingCacheInfo.FileSize
                || fileInfo.FileCRC32 != existingCacheInfo.FileCRC32
                )
            {
                return true;
            }
            return false;

        }

        public bool SaveCacheFile(string fileName, byte[] content)
        {
            try
            {
                // WriteAllBytes creates the file or fully overwrites it; a null content array
                // throws here and returns false.
                File.WriteAllBytes(GetCacheFilePath(fileName), content);
                return true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "SaveCacheFile failed. FileName:{0}", fileName);
            }
            return false;
        }

        // <ret, json configcontent>
        public (bool, byte[]) ReadCacheFile(string fileName)
        {
            byte[] cacheContent = null;
            bool ret = false;
            try
            {
                var filePath = GetCacheFilePath(fileName);
                // A missing file returns (false, null) without a log entry, so the result alone
                // does not tell it apart from a read error.
                if (!File.Exists(filePath))
                    return (ret, cacheContent);
                cacheContent = File.ReadAllBytes(filePath);
                ret = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "LoadCacheFile failed. FileName:{0}", fileName);
                cacheContent = null;
                ret = false;
            }

            return (ret, cacheContent);
        }

        public (bool, FileCacheInfo) GetCacheFileInfo(string fileName)
        {
            bool ret = false;
            FileCacheInfo cacheInfo = null;
            try
            {
                var filePath = GetCacheFilePath(fileName);
                if (File.Exists(filePath))
                {
                    // GetLastWriteTime gives local time; the lowercased CRC32 keeps snapshots
                    // taken here comparable with each other.
                    cacheInfo = new FileCacheInfo
                    {
                        FileName = fileName,
                        LastModifiedTime = File.GetLastWriteTime(filePath),
                        FileSize = new FileInfo(filePath).Length,
                        FileCRC32 = Crc32.ComputeChecksum(filePath).ToLower(),
                        FileHash = "",
                    };
                    ret = true;
                }

            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "GetCacheFileInfo failed. FileName:{0}", fileName);
            }
            return (ret, cacheInfo);
        }

        public void ClearCacheFile(string fileName)
        {
            try 
            {
                var filePath = GetCacheFilePath(fileName);
                // A missing file is skipped. Delete errors are only logged, and the caller gets no
                // result to check.
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            } catch (Exception ex) 
            {
                _AppLogger.Error(ex, "ClearCacheFile failed. FileName:{0}", fileName);
            } 
        }

        /////////////////////////////////////////////////////////////////////////
        //批量json数据的存取
        public bool CacheJsonData<T>(string fileName,T jsonData)
        {
            try
            {
                // Default Newtonsoft settings are used, so reading back needs the same T in
                // ReadCacheJsonData. Write errors are already handled inside SaveCacheFile.
                var jsonStr = JsonConvert.SerializeObject(jsonData);
                var value = Encoding.UTF8.GetBytes(jsonStr);
                return SaveCacheFile(fileName, value);
            } catch (Exception ex) 
            {
                _AppLogger.Error(ex, "CacheJsonData failed. FileName:{0}", fileName);
                return false;
            }            
        }

        public (bool,T) ReadCacheJsonData<T>(string fileName)
        {
            bool ret = false;
            T jsonData = default(T);
            try
            {
                var (isOk,cacheContent) = ReadCacheFile(fileName);
                if (isOk)
                {                    
                    // A parse failure throws before ret is set, giving (false, default(T)); for a
                    // reference type T, content holding the JSON literal null gives (true, null).
                    jsonData = JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(cacheContent));
                    ret = true;
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "ReadCacheJsonData failed. FileName:{0}", fileName);
            }
            return (ret, jsonData);
        }
    }
}
