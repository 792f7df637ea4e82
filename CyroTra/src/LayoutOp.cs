/*
 * Holds the JSON request and response bodies for managing layout templates. These cover deleting
 * and updating by template_id with an admin_id, an authorization request with its token reply, and
 * a category and permission list query. They also cover brief, detailed and paged list results.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Timer = System.Threading.Timer;


namespace CyroTra
{
    public class CommonLayoutTemplateModel : JsonOperationModelBase<CommonLayoutTemplateModel>
    {
        [JsonProperty("template_id")]
        public string TemplateId { get; set; }
    }

    /// <summary>
    /// Delete request, sent with both template_id and admin_id.
    /// </summary>
    public class ReqTemplateDeleteModel : JsonOperationModelBase<ReqTemplateDeleteModel>
    {
        [JsonProperty("template_id")]
        public string TemplateId { get; set; }

        [JsonProperty("admin_id")]
        public string AdminId { get; set; }
    }
    public class AuthorizedLayoutTemplateModel : JsonOperationModelBase<AuthorizedLayoutTemplateModel>
    {

        [JsonProperty("token")]
        public string Token { get; set; }
    }
    /// <summary>
    /// Authorization request whose only field is dot_md5.
    /// </summary>
    public class ReqLayoutTemplateAuthModel : JsonOperationModelBase<ReqLayoutTemplateAuthModel>
    {
        [JsonProperty("dot_md5")]
        public string DotMd5 { get; set; }

    }

    /// <summary>
    /// Update body; every field is sent, so unset strings serialize as null rather than being left
    /// out.
    /// </summary>
    public class ReqTemplateUpdateModel : JsonOperationModelBase<ReqTemplateUpdateModel>
    {
        [JsonProperty("template_id")]
        public string TemplateId { get; set; }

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

    public class ReqLayoutTemplatesModel : JsonOperationModelBase<ReqLayoutTemplatesModel>
    {
        [JsonProperty("category")]
        public string Category { get; set; }
        /// <summary>
        /// An int, so an unset permission serializes as 0.
        /// </summary>
        [JsonProperty("permission")]
        public int Permission { get; set; }

    }

    public class RespTemplateBriefModel : JsonOperationModelBase<RespTemplateBriefModel>
    {
        [JsonProperty("template_id")]
        public string TemplateId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("desc")]
        public string Desc { get; set; }

        [JsonProperty("category")]
        public string Category { get; set; }


    }

    /// <summary>
    /// Carries owner, style content and dot_md5 but not template_id, name, desc or category, which
    /// are in RespTemplateBriefModel.
    /// </summary>
    public class RespTemplateDetailModel : JsonOperationModelBase<RespTemplateBriefModel>
    {
        [JsonProperty("owner_id")]
        public string OwnerId { get; set; }

        [JsonProperty("style_content")]
        public string Content { get; set; }

        [JsonProperty("dot_md5")]
        public string DotMd5 { get; set; }
    }

    /// <summary>
    /// One page of brief entries; Page is whatever number the JSON carries.
    /// </summary>
    public class RespLayoutTemplatesModel : JsonOperationModelBase<RespLayoutTemplatesModel>
    {
        [JsonProperty("list")]
        public List<RespTemplateBriefModel> List { get; set; }
        [JsonProperty("page")]
        public int Page { get; set; }
    }
}
