/*
 * Defines the JSON shapes exchanged for writing templates: single templates with their input
 * fields, and paged list requests and responses per category. It also defines a batch form that
 * wraps several category requests or responses in one message, plus a template create body. Each
 * type inherits JsonOperationModelBase, so each serializes with ToJson under its JsonProperty
 * names.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace CyroTra
{
    /// <summary>
    /// One input field of a template; FieldType is carried as an int.
    /// </summary>
    public class WritingTemplateFieldModel : JsonOperationModelBase<WritingTemplateFieldModel>
    {
        [JsonProperty("field_title")]
        public string FieldTitle { get; set; }

        [JsonProperty("field_type")]
        public int FieldType { get; set; }

        [JsonProperty("field_value")]
        public string FieldValue { get; set; }
    }

    public class WritingTemplateModel : JsonOperationModelBase<WritingTemplateModel>
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("icon")]
        public string Icon { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("category_id")]
        public int CategoryId { get; set; }

        [JsonProperty("category")]
        public string Category { get; set; }

        [JsonProperty("like_count")]
        public int LikeCount { get; set; }

        [JsonProperty("prompt")]
        public string Prompt { get; set; }

        [JsonProperty("fields")]
        public List<WritingTemplateFieldModel> Fields { get; set; }

        /// <summary>
        /// With Newtonsoft, nested JSON objects in meta_data deserialize as JObject and arrays as
        /// JArray values, not as typed models.
        /// </summary>
        [JsonProperty("meta_data")]
        public Dictionary<string, object> MetaData { get; set; }
    }

    /// <summary>
    /// Requests one page of a category's templates from Start, Limit entries at a time, or 10
    /// entries when Limit is not set.
    /// </summary>
    public class ReqWritingTemplatesModel : JsonOperationModelBase<ReqWritingTemplatesModel>
    {
        [JsonProperty("start")]
        public int Start { get; set; }

        [JsonProperty("limit")]
        public int Limit { get; set; } = 10;

        [JsonProperty("category")]
        public string Category { get; set; }

    }


    public class ReqWritingTemplatesCategoriesModel : JsonOperationModelBase<ReqWritingTemplatesCategoriesModel>
    {
        [JsonProperty("ts")]
        public int Timestamp { get; set; }

        /// <summary>
        /// Carries one page request per category, so several categories can be asked for in one
        /// call.
        /// </summary>
        [JsonProperty("categories")]
        public List<ReqWritingTemplatesModel> Categories { get; set; }

        /// <summary>
        /// Initialized so that a new request serializes cache_info as an object, not null, unless
        /// it is set to null.
        /// </summary>
        [JsonProperty("cache_info")]
        public ContentCacheModel CacheInfo { get; set; } = new ContentCacheModel();

    }


    /// <summary>
    /// One page of results; Start, End and Size are taken as sent and are not checked here.
    /// </summary>
    public class RespWritingTemplatesModel : JsonOperationModelBase<RespWritingTemplatesModel>
    {
        [JsonProperty("start")]
        public int Start { get; set; }

        [JsonProperty("end")]
        public int End { get; set; }

        [JsonProperty("size")]
        public int Size { get; set; }

        [JsonProperty("category")]
        public string Category { get; set; }

        [JsonProperty("templates")]
        public List<WritingTemplateModel> Templates { get; set; }
    }



    public class RespWritingTemplatesCategoriesModel : JsonOperationModelBase<RespWritingTemplatesCategoriesModel>
    {
        /// <summary>
        /// Holds one result page per category, plus a total.
        /// </summary>
        [JsonProperty("categories")]
        public List<RespWritingTemplatesModel> Categories { get; set; }
        [JsonProperty("total")]
        public int Total { get; set; }

    }

    /// <summary>
    /// Body for creating a template; it carries the same fields as ReqTemplateUpdateModel except
    /// TemplateId.
    /// </summary>
    public class ReqTemplateCreateModel : JsonOperationModelBase<ReqTemplateCreateModel>
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("desc")]
        public string Desc { get; set; }

        [JsonProperty("style_content")]
        public string Content { get; set; }

        [JsonProperty("category")]
        public string Category { get; set; }

        [JsonProperty("dot_md5")]
        public string DotMd5 { get; set; }

        [JsonProperty("admin_id")]
        public string AdminId { get; set; }
    }
}
