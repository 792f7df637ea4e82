/*
 * Keeps the application up to date by asking an update server whether a newer package exists,
 * downloading it in the background and running it on a later start. CheckRemoteUpdate posts the
 * client's request as JSON and keeps an accepted reply in mUpdateInfo. BackendDownloadUpdate then
 * feeds each download URL to DownloadUpdate, which resumes into a temp file, checks size and
 * CRC32, moves the result to the package path and saves mUpdateInfo beside it as JSON. On a later
 * run CheckLocalUpdate re-verifies that package against the JSON, and ShellLocalUpdateApp starts
 * it once the user agrees. CheckUpdateAsync fixes the order: local check, six-hour throttle kept
 * in an ini file, then remote check and download on a background task, with a named mutex letting
 * only the first instance run unforced checks. Two nested classes hold a knowledge-base id and a
 * bindable key/value list.
 */
using Newtonsoft.Json;
using CyroTra.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace CyroTra
{
    public class UpdateMgr
    {
        /// <summary>
        /// Base URL of the update server; when empty, CheckRemoteUpdate and BackendDownloadUpdate
        /// return false at once, and relative download URLs are appended to it.
        /// </summary>
        private readonly string mServerHost;
        /// <summary>
        /// Folder that holds the JSON, package and temp files; the constructor creates it if it is
        /// missing.
        /// </summary>
        private readonly string mDownDir;
        private readonly Serilog.ILogger _AppLogger;
        private IniOperations _IniOps;
        /// <summary>
        /// Update currently known to this instance; null until CheckLocalUpdate verifies a saved
        /// package or CheckRemoteUpdate accepts a server reply.
        /// </summary>
        private UpdateInfo mUpdateInfo;
        /// <summary>
        /// All three paths share the prefix, e.g. prefix "App" in folder D gives D\App.json,
        /// D\App.exe and D\App.tmp.
        /// </summary>
        private readonly string mUpdateJsonFile;
        private readonly string mUpdatePKGFile;
        private readonly string mUpdateTempFile;

        private string _mFilePrefix { get; set; }

        /// <summary>
        /// Volatile because CheckUpdateAsync reads it while background tasks run; it turns false
        /// only when another process already holds the update mutex.
        /// </summary>
        private volatile bool _mNeedCheckUpdate = true;
        public bool NeedCheckUpdate
        {
            get { return _mNeedCheckUpdate; }
        }

        /// <summary>
        /// Kept in a property so the mutex stays open, and stays owned when acquired, for the life
        /// of this object.
        /// </summary>
        private Mutex _mUpdateMutex { get; set; }

        /// <summary>
        /// Raised for every chunk written in DownloadUpdate; when the download is started from
        /// CheckUpdateAsync it runs inside Task.Run, so handlers that touch controls must marshal
        /// to the UI thread.
        /// </summary>
        public event EventHandler<DownloadProgressEventArgs> DownloadProgressChanged;

        public UpdateMgr(string serverHost, string downDir, string filePrefix, Serilog.ILogger logger, IniOperations IniOps)
        {
            this.mServerHost = serverHost;
            this.mDownDir = downDir;
            _AppLogger = logger;
            _mFilePrefix = filePrefix;
            _IniOps = IniOps;
            // This assignment is process-wide and affects every ServicePointManager-based
            // connection the process makes, not just update traffic.
            System.Net.ServicePointManager.SecurityProtocol =
                     SecurityProtocolType.Ssl3
                     | SecurityProtocolType.Tls
                     | SecurityProtocolType.Tls11
                     | SecurityProtocolType.Tls12;
            // The folder must exist before its ACL is set and before any of the file paths below
            // are used.
            if (!System.IO.Directory.Exists(mDownDir))
            {
                System.IO.Directory.CreateDirectory(mDownDir);
            }
            Common.SetDirecrotyFullControl(mDownDir);
            mUpdateJsonFile = System.IO.Path.Combine(mDownDir, filePrefix + ".json");
            mUpdatePKGFile = System.IO.Path.Combine(mDownDir, filePrefix + ".exe");
            mUpdateTempFile = System.IO.Path.Combine(mDownDir, filePrefix + ".tmp");
            mUpdateInfo = null;
            try
            {
                // Opens the named mutex without ownership, then WaitOne(0) tries to take it
                // without waiting; if another process holds it, unforced checks are skipped. An
                // abandoned mutex makes WaitOne throw, which lands in the catch and leaves the
                // flag true.
                _mUpdateMutex = new Mutex(false, filePrefix + "_UpdateMutex");
                if (!_mUpdateMutex.WaitOne(0, false))
                {
                    _mNeedCheckUpdate = false;
                }
            }
            catch (Exception e1)
            {
                _AppLogger.Error(e1, "_mUpdateMutex wait bad");
            }
        }

        /// <summary>
        /// Returns null until an update has been loaded locally or accepted from the server.
        /// </summary>
        public string GetUpdateVersion()
        {
            if(mUpdateInfo == null) return null;
            return mUpdateInfo.Version;
        }

        /// <summary>
        /// Returns true only when the JSON and package both exist, the JSON holds a non-empty
        /// Crc32, and the package length and checksum both match; only then is mUpdateInfo
        /// replaced. Bad JSON or IO errors are logged and give false.
        /// </summary>
        public bool CheckLocalUpdate()
        {
            bool bRet = false;
            try
            {
                _AppLogger.Information("CheckLocalUpdate check update in file is exist?");
                //  1. check mUpdateJsonFile is exist
                if (!System.IO.File.Exists(mUpdateJsonFile)) return false;

                // 1.2 check package file is exist
                _AppLogger.Information("check update package file is exist");
                if (!System.IO.File.Exists(mUpdatePKGFile)) return false;

                // 2. load mUpdateInfo
                _AppLogger.Information("load update info file");
                UpdateInfo localUpdate = JsonConvert.DeserializeObject<UpdateInfo>(System.IO.File.ReadAllText(mUpdateJsonFile));
                if (localUpdate == null || localUpdate.Crc32 == null || localUpdate.Crc32.Length == 0)
                {
                    return false;
                }

                // 2.1 check mUpdatePKGFile file size
                _AppLogger.Information("check update package file size");
                System.IO.FileInfo pkgFileInfo = new FileInfo(mUpdatePKGFile);
                // Comparing length first avoids hashing a package that is plainly partial or
                // oversized.
                if (pkgFileInfo.Length != localUpdate.Size) return false;

                // 2.2 check mUpdatePKGFile file crc32
                _AppLogger.Information("check update package file crc32");
                // The comparison ignores case, so "1A2B3C4D" and "1a2b3c4d" count as equal.
                if (string.Compare(Crc32.ComputeChecksum(mUpdatePKGFile), localUpdate.Crc32, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    _AppLogger.Information("check update package file crc32 success");
                    mUpdateInfo = localUpdate;

                    // if file is exist, return true
                    bRet = true;
                }
            }
            catch (Exception e)
            {
                _AppLogger.Error(e, "CheckLocalUpdate");
            }
            return bRet;
        }

        /// <summary>
        /// Deletes only the package; callers that also want the JSON gone delete it themselves, as
        /// CheckUpdateAsync does.
        /// </summary>
        public void ResetLocalUpdateInfo()
        {
            try
            {
                if (System.IO.File.Exists(mUpdatePKGFile))
                {
                    System.IO.File.Delete(mUpdatePKGFile);
                }
            }
            catch (Exception e)
            {
                _AppLogger.Error(e, "ResetLocalUpdateInfo");
            }
        }

        public void ShellLocalUpdateApp()
        {
            try
            {
                _AppLogger.Information("PromptUserToUpdate: start update program");
                // GetTempFileName supplies a unique base name, e.g. "tmp1A2.tmp" yields
                // "<prefix>_tmp1A2.exe" in the same temp folder.
                string tempFile = System.IO.Path.GetTempFileName();
                string tempDir = System.IO.Path.GetDirectoryName(tempFile);
                string guidFile = System.IO.Path.GetFileNameWithoutExtension(tempFile);

                string backupFile = System.IO.Path.Combine(tempDir, _mFilePrefix +"_"+guidFile + ".exe");
                if (System.IO.File.Exists(backupFile))
                {
                    System.IO.File.Delete(backupFile);
                }
                // Moving the package out frees the download path and runs the installer from a
                // copy outside the update folder; a failure here is logged and leaves the package
                // and JSON in place.
                System.IO.File.Move(mUpdatePKGFile, backupFile);
                Common.SetFileFullControl(backupFile);

                // Deleting the JSON stops CheckLocalUpdate from offering the same package again on
                // the next start.
                System.IO.File.Delete(mUpdateJsonFile);

                System.Diagnostics.Process.Start(backupFile);
            }
            catch (Exception e)
            {
                _AppLogger.Error(e, "PromptUserToUpdate");
            }
        }

        /// <summary>
        /// Posts the serialized request to mServerHost + uri. A reply is accepted only with at
        /// least one download URL and a Size above 1000 bytes, and only then stored in mUpdateInfo.
        /// The parsed reply is returned even when rejected, e.g. Size 800 gives (false, info);
        /// network or JSON errors give (false, null).
        /// </summary>
        public async Task<(bool,UpdateInfo)> CheckRemoteUpdate(string uri, ReqUpdateModel reqUpdateInfo)
        {
            UpdateInfo updateInfo = null;
            bool ret = false;
            try
            {
                // update: closed
                if (string.IsNullOrEmpty(mServerHost))
                {
                    _AppLogger.Information("update server is empty, exit update.");
                    return (false, null);
                }

                string url = mServerHost + uri;

                _AppLogger.Information("CheckForUpdate: url=" + url);

                string reqUpdateBody = JsonConvert.SerializeObject(reqUpdateInfo);
                _AppLogger.Information("CheckForUpdate: versions json=" + reqUpdateBody);

                using (HttpClient client = new HttpClient())
                {
                    HttpContent content = new StringContent(reqUpdateBody);
                    content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                    HttpResponseMessage response = await client.PostAsync(url, content);
                    if (response.IsSuccessStatusCode)
                    {
                        string responseBody = await response.Content.ReadAsStringAsync();
                        _AppLogger.Information("CheckForUpdate: response json=" + responseBody);
                        updateInfo = JsonConvert.DeserializeObject<UpdateInfo>(responseBody);
                        if (updateInfo != null)
                        {
                            // A null DownloadUrls makes the lifted comparison false, so such
                            // replies are rejected rather than throwing.
                            if (updateInfo?.DownloadUrls?.Count > 0 && updateInfo.Size > 1000)
                            {
                                mUpdateInfo = updateInfo;
                                ret = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "CheckForUpdate");
            }
            return (ret, updateInfo);
        }

        /// <summary>
        /// Overwrites the JSON with mUpdateInfo; CheckLocalUpdate later reads it back to verify the
        /// package, so it is written only after the package has passed its checks.
        /// </summary>
        public bool SaveUpdateInfoToFile()
        {
            bool ret = false;
            try
            {
                if (mUpdateInfo == null) return false;
                string updateJson = JsonConvert.SerializeObject(mUpdateInfo);
                System.IO.File.WriteAllText(mUpdateJsonFile, updateJson);
                _AppLogger.Information($"SaveUpdateInfoToFile: save update info to file, updateinfo:{mUpdateInfo}");
                Common.SetFileFullControl(mUpdateJsonFile);

                ret = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "SaveUpdateInfoToFile");
            }
            return ret;
        }

        /// <summary>
        /// Resumes a download: bytes already in saveFileName decide the Range start, new bytes are
        /// appended, and the finished file must match Size and Crc32 before it is moved to the
        /// package path. Infos with Size under 10, or an empty URL, are rejected before any
        /// request.
        /// </summary>
        public async Task<bool> DownloadUpdate(UpdateInfo myUpdateInfo, string downloadUrl, string saveFileName, CancellationToken cancellationToken)
        {
            bool ret = false;
            try
            {
                _AppLogger.Information("check update info fields");

                if (myUpdateInfo == null || string.IsNullOrEmpty(downloadUrl)
                    || myUpdateInfo.Size < 10)
                {
                    _AppLogger.Error($"update info fields is invalid, updateinfo:{myUpdateInfo}");
                    return false;
                }

                long totalSize = myUpdateInfo.Size;

                _AppLogger.Information("download update package file");

                using (HttpClient client = new HttpClient())
                {
                    long existingFileSize = 0;

                    if (File.Exists(saveFileName))
                    {
                        // E.g. 4096 bytes already on disk makes the header below "bytes=4096-".
                        existingFileSize = new FileInfo(saveFileName).Length;
                    }

                    // TimeSpan(days, hours, minutes, seconds), so this allows 60 minutes per
                    // request.
                    client.Timeout = new TimeSpan(0, 0, 60, 0);
                    client.DefaultRequestHeaders.Add("Range", $"bytes={existingFileSize}-");

                    // ResponseHeadersRead returns once headers arrive, so the body is streamed in
                    // chunks instead of buffered whole.
                    var response = await client.GetAsync(downloadUrl, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
                    if (cancellationToken.IsCancellationRequested)
                    {
                        _AppLogger.Information("download update package file is cancelled");
                        return false;
                    }

                    if (response.IsSuccessStatusCode)
                    {
                        using (Stream stream = await response.Content.ReadAsStreamAsync())
                        {
                            // Append keeps earlier bytes; if a server ignores Range and sends the
                            // whole file, the total exceeds Size and the length check below
                            // deletes it.
                            using (FileStream fs = new FileStream(saveFileName, FileMode.Append))
                            {
                                byte[] buffer = new byte[8192];
                                int bytesRead;
                                long downloadedSize = 0;
                                while ((bytesRead = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                                {
                                    // Cancellation is checked once per chunk, and returning here
                                    // leaves the bytes written so far on disk.
                                    if (cancellationToken.IsCancellationRequested)
                                    {
                                        _AppLogger.Information("download update package file is cancelled");
                                        return false;
                                    }

                                    fs.Write(buffer, 0, bytesRead);
                                    // Flushing each chunk keeps the file length on disk in step
                                    // with what was received if the process stops mid-download.
                                    await fs.FlushAsync();
                                    // Progress counts only bytes received in this call, e.g.
                                    // 409600 of a Size of 819200 reports 50 percent, with integer
                                    // division.
                                    downloadedSize += bytesRead;

                                    // Update download progress
                                    DownloadProgressChanged?.Invoke(this, new DownloadProgressEventArgs((int)(downloadedSize * 100 / totalSize), downloadedSize, totalSize));
                                }
                            }
                        }

                        _AppLogger.Information("check update package file size");
                        var fileInfo = new FileInfo(saveFileName);
                        // A wrong length, short or long, deletes the file so the next attempt
                        // starts from byte 0.
                        if (fileInfo.Length != myUpdateInfo.Size)
                        {
                            try
                            {
                                Common.SetFileFullControl(saveFileName);
                                File.Delete(saveFileName);
                            }
                            catch (Exception ex)
                            {
                                _AppLogger.Error(ex, "DownloadUpdate");
                            }

                            _AppLogger.Error($"update package file size is invalid, size:{fileInfo.Length}, updateinfo:{myUpdateInfo}");
                            return false;
                        }

                        _AppLogger.Information("check update package file crc32");
                        var crc32 = Crc32.ComputeChecksum(saveFileName);
                        // A checksum mismatch also deletes the file, since resuming from corrupt
                        // bytes could never pass.
                        if (string.Compare(crc32, myUpdateInfo.Crc32, StringComparison.OrdinalIgnoreCase) != 0)
                        {
                            try
                            {
                                Common.SetFileFullControl(saveFileName);
                                File.Delete(saveFileName);
                            }
                            catch (Exception ex)
                            {
                                _AppLogger.Error(ex, "DownloadUpdate");
                            }

                            _AppLogger.Error($"update package file crc32 is invalid, crc32:{crc32}, updateinfo:{myUpdateInfo}");
                            return false;
                        }

                        _AppLogger.Information("download update package file success");

                        // rename tmp file to exe file
                        if (File.Exists(mUpdatePKGFile))
                        {
                            File.Delete(mUpdatePKGFile);
                        }
                        // File.Move fails if the target exists, which is why any older package is
                        // deleted first.
                        File.Move(saveFileName, mUpdatePKGFile);
                        Common.SetFileFullControl(mUpdatePKGFile);

                        // seve update info to file
                        SaveUpdateInfoToFile();

                        await Task.Delay(300);

                        ret = true;
                    }
                    else
                    {
                        // Status 416 means the requested start lies beyond the file's end, e.g. an
                        // oversized leftover; deleting it lets the next URL or run request from
                        // byte 0.
                        if (response.StatusCode == HttpStatusCode.RequestedRangeNotSatisfiable)
                        {
                            try
                            {
                                Common.SetFileFullControl(saveFileName);
                                File.Delete(saveFileName);
                            }
                            catch (Exception ex)
                            {
                                _AppLogger.Error(ex, "DownloadUpdate");
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _AppLogger.Error(e, "DownloadUpdate");
            }
            return ret;
        }

        /// <summary>
        /// Tries each download URL in list order and stops at the first that passes DownloadUpdate.
        /// All attempts share the temp file, so bytes left by one URL are resumed by the next. If
        /// none succeeds, the temp file is deleted.
        /// </summary>
        public async Task<bool> BackendDownloadUpdate(CancellationToken cancellationToken)
        {
            // update: closed
            if (string.IsNullOrEmpty(mServerHost))
            {
                _AppLogger.Information("update server is empty, exit update.");
                return false;
            }

            if (mUpdateInfo == null) return false;
            if (mUpdateInfo.DownloadUrls == null || mUpdateInfo.DownloadUrls.Count == 0) return false;

            List<string> urlArray = mUpdateInfo.DownloadUrls;
            foreach(string url in urlArray)
            {
                // Empty entries are skipped without a request.
                if (url.Length == 0) continue;

                string fullUrl = url;
                if (!url.ToLower().StartsWith("http"))
                {
                    fullUrl = mServerHost + url;
                }

                bool ret = await DownloadUpdate(mUpdateInfo, fullUrl, mUpdateTempFile, cancellationToken);
                if (ret)
                {
                    return true;
                }
            }
            try
            {
                File.Delete(mUpdateTempFile);
            }
            catch (Exception e)
            {
                _AppLogger.Error(e, "BackendDownloadUpdate");
            }
            return false;
        }

        /// <summary>
        /// Runs synchronously up to scheduling the remote check, then returns. forceUpdate skips
        /// the other-instance check, asks before downloading, and reports when no update exists;
        /// unforced runs download silently and leave the package for CheckLocalUpdate on a later
        /// start.
        /// </summary>
        public void CheckUpdateAsync(string updateUri, ReqUpdateModel reqUpdateInfo, CancellationToken token, bool forceUpdate)
        {
            try
            {
                _AppLogger.Information("checkForupdate: start");

                if (!forceUpdate)
                {
                    // block other instance
                    if (!NeedCheckUpdate)
                    {
                        _AppLogger.Information("checkForupdate: other instance is running, exit");
                        return;
                    }
                }

                // A verified package is offered on the UI thread; Yes starts it, No deletes both
                // the JSON and package. Either way the method goes on to the throttle and remote
                // check.
                if (CheckLocalUpdate())
                {
                    UiThreadHelper.RunOnUi(() => 
                    {
                        _AppLogger.Information("PromptUserToUpdate: prompt user to update");
                        string message = Resources.UpdateTipText;
                        if (MessageBox.Show(message, Resources.AppTitle, MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                        {
                            ShellLocalUpdateApp();
                            _AppLogger.Information("PromptUserToUpdate: exit current program");
                        }
                        else
                        {
                            _AppLogger.Information("ResetLocalUpdateInfo: delete local update info file");
                            if (File.Exists(mUpdateJsonFile))
                            {
                                File.Delete(mUpdateJsonFile);
                            }

                            ResetLocalUpdateInfo();
                        }
                    });
                }

                // 设定6小时内不重复检查更新, 有缓存文件时，允许更新
                if (!File.Exists(mUpdateTempFile))
                {
                    // E.g. a last check 2 hours ago exits here, while 7 hours ago goes on to the
                    // server. A saved time that DateTime.Parse cannot read throws into the outer
                    // catch, which ends this call.
                    int hour = 6;
                    string lastCheck = _IniOps.ReadString("AppSetting", "LastCheckUpdateTime", "");
                    if (lastCheck.Length > 0)
                    {
                        TimeSpan lastDateTime = DateTime.Now.Subtract(DateTime.Parse(lastCheck));
                        if (lastDateTime.TotalHours < hour)
                        {
                            _AppLogger.Information($"checkForupdate: last update time is less than {hour} hours, exit");
                            return;
                        }
                    }
                }
                // Removes any earlier package before the new check, so a fresh download replaces
                // it.
                ResetLocalUpdateInfo();
                // The task is not awaited, so the outer catch covers only the steps above; errors
                // inside rely on the called methods' own handlers.
                Task.Run(async () =>
                {
                    _AppLogger.Information("check update from website");
                    var (Ret, UpdateInfo) = await CheckRemoteUpdate(updateUri, reqUpdateInfo);
                    if (Ret)
                    {
                        // Forced mode asks first and then downloads and starts the installer on
                        // success; the unforced branch only downloads.
                        if (forceUpdate)
                        {
                            UiThreadHelper.RunOnUi(() =>
                            {
                                _AppLogger.Information("PromptUserToUpdate: prompt user to update");
                                // Uses mUpdateInfo, which CheckRemoteUpdate set just before
                                // returning true.
                                string message = string.Format(Resources.UpdateTipText, mUpdateInfo.Version);
                                string caption = string.Format(Resources.UpdateTipTitle, Resources.AppTitle);
                                if (MessageBox.Show(message, caption, MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                                {
                                    Task.Run(async () =>
                                    {
                                        if (await BackendDownloadUpdate(token))
                                        {
                                            ShellLocalUpdateApp();
                                            _AppLogger.Information("PromptUserToUpdate: exit current program, manual");
                                        }
                                    });
                                }
                                else
                                {
                                    _AppLogger.Information("User cancel update.");
                                }
                            });
                        }
                        else
                        {
                            _AppLogger.Information("has new update version");
                            await BackendDownloadUpdate(token);
                        }

                    }
                    else
                    {
                        _AppLogger.Information("not need update");
                        // The timestamp is written only when the server reports no update, so a
                        // found update, or a failed request, lets the next start check again at
                        // once.
                        _IniOps.WriteString("AppSetting", "LastCheckUpdateTime", DateTime.Now.ToString());
                        if (forceUpdate)
                        {
                            UiThreadHelper.RunOnUi(() =>
                            {
                                System.Windows.Forms.MessageBox.Show(Resources.NotNeedUpdate, Resources.AppTitle);
                            });
                        }
                    }
                });
            }
            catch (Exception)
            {
                _AppLogger.Error("checkForupdate: failed at download error");
                return;
            }
        }



        /// <summary>
        /// Holds one dataset id string; Clear resets it to empty.
        /// </summary>
        public class KnowledgeBaseSettings
        {
            public string LDatasetIDSetting { get; set; } = "";
            public void Clear()
            {
                LDatasetIDSetting = string.Empty;
            }
        }

        /// <summary>
        /// Bindable list of key/value pairs plus the id kept in the ini file after linking.
        /// </summary>
        public class KnowledgeBaseSettingsViewModel : MyNotifyPropertyChanged
        {
            //用于绑定显示列表
            private ObservableCollection<KeyValuePair<string, string>> _knowBaseMap = new ObservableCollection<KeyValuePair<string, string>>();
            public ObservableCollection<KeyValuePair<string, string>> KnowledgeBaseMapKV
            {
                get => _knowBaseMap;
                set => SetField(ref _knowBaseMap, value);
            }
            /// <summary>
            /// 关联后，保存在ini文件中的id
            /// </summary>
            public string LDatasetIDSetting { get; set; } = "";
            public void Clear()
            {
                LDatasetIDSetting = string.Empty;
                // Clearing the same collection in place keeps existing bindings attached to it,
                // and ObservableCollection raises a reset notification for them.
                _knowBaseMap.Clear();
            }
        }
    }
}
