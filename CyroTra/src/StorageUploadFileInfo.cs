/*
 * Records one uploaded file, mixing local details such as path, short display name and size text
 * with the file server's id, and round-trips itself through Json.NET with ToJson and FromJson.
 */
using Newtonsoft.Json;
using Serilog;

namespace CyroTra
{
    public class StorageUploadFileInfo
    {
        [JsonProperty("file_name")] public string FileName { get; set; }   // 本地：文件名

        [JsonProperty("file_path")] public string FilePath { get; set; }   // 本地：文件路径

        [JsonProperty("short_file_name")] public string ShortFileName { get; set; }   // 本地：短文件名（按钮标签上展示）

        [JsonProperty("file_size")] public long FileSize { get; set; }  // 远端：文件大小

        /// <summary>
        /// Kept separately from FileSize; nothing here recomputes it when FileSize changes.
        /// </summary>
        [JsonProperty("file_size_kb_str")] public string FileSizeKbStr { get; set; }    // 本地：字符串KB

        [JsonProperty("file_type")] public string FileType { get; set; }    // 本地：文件类型（mime类型）

        [JsonProperty("md5")] public string Md5 { get; set; }   // 本地：文件md5

        [JsonProperty("upload_time")] public string UploadTime { get; set; }    // 本地：上传时间

        /// <summary>
        /// Shares the file_id key with RespUploadFileModel and ReqAttachmentModel.
        /// </summary>
        [JsonProperty("file_id")] public string FileId { get; set; }    // 远端：文件服务器ID

        public string ToJson() => JsonConvert.SerializeObject(this);
        public static StorageUploadFileInfo FromJson(string json) => JsonConvert.DeserializeObject<StorageUploadFileInfo>(json);
    }


}
