/*
 * Holds the JSON shapes, read and written by Newtonsoft.Json, for LLM platforms and the model a
 * request uses. LLMPlatformsModelsDefines keys each PlatformDefine by id; each platform's
 * AccessMethods holds up to three PlatformModels, one per access method, and each of those lists
 * its ModelItem entries. Lookups go Platforms, then AccessMethods.Get, then Models, and give null,
 * "" or an empty list when a link is missing. ReqLLMModelData carries the chosen model and its
 * credentials in a request.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace CyroTra
{
    /// <summary>
    /// The model a chat request runs on, with the credentials the request carries.
    /// </summary>
    public class ReqLLMModelData
    {
        [JsonProperty("platform_id")]
        public int PlatformId { get; set; }

        [JsonProperty("base_platform_id")]
        public int BasePlatformId { get; set; }

        [JsonProperty("model_name")]
        public string ModelName { get; set; }

        [JsonProperty("access_method")]
        public string AccessMethod { get; set; }

        /// <summary>
        /// An int with no initializer, so it reads 0 when the JSON has no "request_token_limit".
        /// </summary>
        [JsonProperty("request_token_limit")]
        public int RequestTokenLimit { get; set; }

        [JsonProperty("api_key_required")]
        public bool ApiKeyRequired { get; set; }

        [JsonProperty("salt")]
        public string Salt { get; set; }

        [JsonProperty("api_key")]
        public string ApiKey { get; set; }

        [JsonProperty("api_secret")]
        public string ApiSecret { get; set; }

        [JsonProperty("app_id")]
        public string AppId { get; set; }

        [JsonProperty("endpoint")]
        public string Endpoint { get; set; }

        [JsonProperty("api_chat_path")]
        public string ApiChatPath { get; set; }

        [JsonProperty("llm_private_server_host")]
        public string LLMPrivateServerHost { get; set; }
    }

    /// <summary>
    /// Credentials stored per platform and access method.
    /// </summary>
    public class APIKeyModel
    {
        /// <summary>
        /// The "" initializers keep fields that are absent from the JSON as empty strings; an
        /// explicit JSON null still sets the property to null.
        /// </summary>
        [JsonProperty("api_key")]
        public string ApiKey { get; set; } = "";

        [JsonProperty("api_secret")]
        public string ApiSecret { get; set; } = "";

        [JsonProperty("app_id")]
        public string AppId { get; set; } = "";

        [JsonProperty("endpoint")]
        public string Endpoint { get; set; } = "";

        [JsonProperty("api_chat_path")]
        public string ApiChatPath { get; set; } = "";

        [JsonProperty("list_models_path")]
        public string ListModelsPath { get; set; } = "";
    }

    public class ModelItem
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("model_type")]
        public string ModelType { get; set; }

        [JsonProperty("request_token_limit")]
        public int RequestTokenLimit { get; set; }
    }

    /// <summary>
    /// A platform's models and connection settings under one access method.
    /// </summary>
    public class PlatformModels
    {
        [JsonProperty("platform_id")]
        public int PlatformId { get; set; }

        [JsonProperty("base_platform_id")]
        public int BasePlatformId { get; set; }

        [JsonProperty("min_version")]
        public int MinVersion { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("access_method")]
        public string AccessMethod { get; set; }

        [JsonProperty("default_model_id")]
        public string DefaultModelId { get; set; }

        [JsonProperty("default_endpoint")]
        public string DefaultEndpoint { get; set; }

        [JsonProperty("api_chat_path")]
        public string ApiChatPath { get; set; }

        [JsonProperty("list_models_path")]
        public string ListModelsPath { get; set; }

        [JsonProperty("is_dynamic_model_list")]
        public bool IsDynamicModelList { get; set; }

        /// <summary>
        /// These lists start empty, so a missing key leaves an empty list, but an explicit JSON
        /// null sets null; GetAccessMethodPlatformFields checks for null for this reason.
        /// </summary>
        [JsonProperty("required_fields")]
        public List<string> RequiredFields { get; set; } = new List<string>();

        [JsonProperty("optional_fields")]
        public List<string> OptionalFields { get; set; } = new List<string>();

        [JsonProperty("readonly_fields")]
        public List<string> ReadonlyFields { get; set; } = new List<string>();

        [JsonProperty("models")]
        public List<ModelItem> Models { get; set; } = new List<ModelItem>();
    }

    public class AccessMethods
    {
        [JsonProperty("cloud")]
        public PlatformModels CloudLLM { get; set; }

        /// <summary>
        /// The JSON names contain "-", which a C# identifier cannot, so JsonProperty maps them to
        /// these properties.
        /// </summary>
        [JsonProperty("local-apikey")]
        public PlatformModels ApiKeyLLM { get; set; }

        [JsonProperty("local-llm")]
        public PlatformModels LocalLLM { get; set; }

        /// <summary>
        /// The entry for an access method name (LLMAccessMothod values); null for other names.
        /// </summary>
        public PlatformModels Get(string accessMethod)
        {
            // The case labels need compile-time constant strings; the match is exact and
            // case-sensitive, so "Cloud" finds nothing if the constant differs in case.
            switch (accessMethod)
            {
                case LLMAccessMothod.Cloud:
                    return CloudLLM;
                case LLMAccessMothod.Local_ApiKey:
                    return ApiKeyLLM;
                case LLMAccessMothod.local_LLM:
                    return LocalLLM;
                default:
                    return null;
            }
        }
    }

    public class PlatformDefine
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Newtonsoft reads this enum from either its number or its name string.
        /// </summary>
        [JsonProperty("creator_type")]
        public EnumPlatformCreatorType CreateorType { get; set; }

        /// <summary>
        /// Starts as an empty AccessMethods, so Get works on a platform whose JSON has no
        /// "access_methods"; an explicit JSON null sets it to null, which the ?. at the lookups
        /// allows for.
        /// </summary>
        [JsonProperty("access_methods")]
        public AccessMethods AccessMethods { get; set; } = new AccessMethods();
    }

    /// <summary>
    /// Model ids and titles per platform id, as the model settings list shows them.
    /// </summary>
    public class AccessMethodLLMItemMaps
    {
        public Dictionary<int, Dictionary<string, string>> ModelsMap { get; set; } = new Dictionary<int, Dictionary<string, string>>();
    }

    /// <summary>
    /// Every known platform by id, and the default cloud model per channel ("platform/model",
    /// the platform by name).
    /// </summary>
    public class LLMPlatformsModelsDefines
    {
        /// <summary>
        /// The JSON object's keys are strings; Newtonsoft turns each into an int key, and a key
        /// that is not a number fails deserialization.
        /// </summary>
        [JsonProperty("platforms")]
        public Dictionary<int, PlatformDefine> Platforms { get; set; } = new Dictionary<int, PlatformDefine>();

        /// <summary>
        /// Keyed by channel index; CloudLLMParseDefaultModel reads each value as "platform
        /// name/model name".
        /// </summary>
        [JsonProperty("defaults")]
        public Dictionary<int, string> Defaults { get; set; } = new Dictionary<int, string>();

        public PlatformModels GetAccessMethodPlatformModels(string accessMethod, int platformId)
        {
            // An unknown id, a null platform entry or a null AccessMethods all give null, so
            // callers need test only one result.
            return Platforms.TryGetValue(platformId, out var platform) ? platform?.AccessMethods?.Get(accessMethod) : null;
        }

        public ModelItem GetAccessMethodItemDef(string accessMethod, int platformId, string modelId)
        {
            // Matches Id exactly; if two models share an id, the first in list order is returned.
            return GetAccessMethodPlatformModels(accessMethod, platformId)?.Models?.FirstOrDefault(m => m.Id == modelId);
        }

        public string GetAccessMethodPlatformTitle(string accessMethod, int platformId)
        {
            // "" when either the platform or its access method is not defined.
            return GetAccessMethodPlatformModels(accessMethod, platformId)?.Title ?? "";
        }

        /// <summary>
        /// The credential fields a platform takes under an access method (the required ones, and
        /// the optional ones too when asked). The second value names what is not defined (the
        /// platform or its access method); it is empty when the fields are valid.
        /// </summary>
        public (List<string> platformFields, string validName) GetAccessMethodPlatformFields(string accessMethod, int platformId, bool withOptional)
        {
            var models = GetAccessMethodPlatformModels(accessMethod, platformId);
            if (models == null)
            {
                // For example, platform 7 with no "cloud" entry gives an empty list and "7/cloud".
                return (new List<string>(), $"{platformId}/{accessMethod}");
            }
            // A copy, so the AddRange below never changes the platform's own RequiredFields list.
            // With required ["api_key"] and optional ["endpoint"], withOptional true gives
            // ["api_key", "endpoint"] and "". Names in both lists appear twice.
            var fields = new List<string>(models.RequiredFields ?? new List<string>());
            if (withOptional && models.OptionalFields != null)
            {
                fields.AddRange(models.OptionalFields);
            }
            return (fields, "");
        }

        /// <summary>
        /// Reads the default cloud model of a channel: true only for a "platform/model" value
        /// whose platform has a cloud entry.
        /// </summary>
        public bool CloudLLMParseDefaultModel(int channelIdx, out int platformId, out string modelName)
        {
            // Both out values are set before any return, so a false result leaves 0 and "".
            platformId = 0;
            modelName = "";
            if (!Defaults.TryGetValue(channelIdx, out string value) || string.IsNullOrEmpty(value))
            {
                return false;
            }
            // "P/m" gives two parts; "P/m/x" gives three, and a value with no "/" gives one, so
            // both of those return false.
            string[] parts = value.Split('/');
            if (parts.Length != 2)
            {
                return false;
            }
            // Matches by platform name, not id, and only among platforms with a cloud entry; if
            // several share the name, the first in the dictionary's enumeration order wins. The
            // model name is not checked against that platform's Models.
            var platform = Platforms.Values.FirstOrDefault(p => p?.Name == parts[0] && p.AccessMethods?.CloudLLM != null);
            if (platform == null)
            {
                return false;
            }
            platformId = platform.Id;
            modelName = parts[1];
            return true;
        }
    }

    public class CustomPromptInfo
    {
        public string PromptId { get; set; }
        public FUNCTION_ID EnumFunctionId { get; set; }
        public string CustomPrompt { get; set; }
        public string ExtraInfo { get; set; }
        public string Version { get; set; }
    }

    /// <summary>
    /// The Office host a request comes from (AppBaseCtx.HostInfo).
    /// </summary>
    public class ClientHostInfoModel
    {
        /// <summary>
        /// Serialized with snake_case names like the other request models here.
        /// </summary>
        [JsonProperty("host_name")]
        public string HostName { get; set; }

        [JsonProperty("host_version")]
        public string HostVersion { get; set; }

        [JsonProperty("is_microsoft_office")]
        public bool IsMicrosoftOffice { get; set; }
    }

    public class LLMPlatformClientSettingsModel
    {
    }

    public class FormulasVBACodesContext
    {
    }
}
