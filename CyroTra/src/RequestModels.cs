/*
 * Request and response shapes for uploading a file, listing models and describing a model
 * platform; the upload pair serializes itself with Json.NET through ToJson and FromJson.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CyroTra
{

    public class ReqUploadFileModel
    {
        [JsonProperty("file_name")] public string FileName { get; set; }
        [JsonProperty("file_size")] public long FileSize { get; set; }
        [JsonProperty("file_type")] public string FileType { get; set; }
        /// <summary>
        /// The FileMd5 property goes out under the md5 key.
        /// </summary>
        [JsonProperty("md5")] public string FileMd5 { get; set; }
        public string ToJson() => JsonConvert.SerializeObject(this);
        public static ReqUploadFileModel FromJson(string json) => JsonConvert.DeserializeObject<ReqUploadFileModel>(json);
    }

    public class RespUploadFileModel
    {
        [JsonProperty("file_id")] public string FileId { get; set; }
        public string ToJson() => JsonConvert.SerializeObject(this);
        public static RespUploadFileModel FromJson(string json) => JsonConvert.DeserializeObject<RespUploadFileModel>(json);
    }

    public class RespModelListModel
    {
        /// <summary>
        /// Null when the response lacks the models key.
        /// </summary>
        [JsonProperty("models")] public List<string> Models { get; set; }
    }

    public class ReqGetModelNameInfoModel : JsonOperationModelBase<ReqGetModelNameInfoModel>
    {
        [JsonProperty("platform_id")] public int PlatformId { get; set; }
        /// <summary>
        /// Sent beside PlatformId as a separate number; nothing here relates the two.
        /// </summary>
        [JsonProperty("base_platform_id")] public int BasePlatformId { get; set; }
        [JsonProperty("endpoint")] public string Endpoint { get; set; }
        [JsonProperty("api_chat_path")] public string ApiChatPath { get; set; }
        [JsonProperty("api_key")] public string ApiKey { get; set; }
        [JsonProperty("api_secret")] public string ApiSecret { get; set; }
        [JsonProperty("app_id")] public string AppId { get; set; }
        /// <summary>
        /// Defaults to an empty string, so the key is sent as "" rather than null when unset.
        /// </summary>
        [JsonProperty("list_models_path")] public string ListModelsPath { get; set; } = "";

    }
}
