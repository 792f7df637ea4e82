/*
 * Defines the JSON data contracts this client exchanges with its server, with every wire key fixed
 * by a Newtonsoft.Json JsonProperty attribute. Req* classes are built and serialized to send;
 * Resp* classes are filled by deserializing replies. Most classes derive from
 * JsonOperationModelBase<T>, parameterized with the class itself, while a few carry their own
 * ToJson/FromJson that call JsonConvert directly with default settings. LLMModelsConfigModel is
 * the one class with lookup logic: integer platform ids map to platform names, those names key a
 * nested model dictionary, and per-channel defaults are stored as "platform/model" strings.
 * Streamed conversation replies arrive as RespConversationDataModel, whose channels are each
 * wrapped in RespStreamCommModel<T>.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Forms;

namespace CyroTra
{
    /// <summary>
    /// Response holding only an MD5 string under dot_md5. As everywhere in this namespace, the
    /// attribute string is the wire contract: the C# property can be renamed freely, but changing
    /// the quoted key breaks the exchange.
    /// </summary>
    public class RespTemplateUploadModel : JsonOperationModelBase<RespTemplateUploadModel>
    {
        [JsonProperty("dot_md5")]
        public string DotMd5 { get; set; }
    }

    /// <summary>
    /// Request that names one message to stop, identified by scene, conversation id and message id,
    /// plus the client host and an int timestamp.
    /// </summary>
    public class ReqStopChattingModel : JsonOperationModelBase<ReqStopChattingModel>
    {
        [JsonProperty("ts")]
        public int Timestamp { get; set; }

        [JsonProperty("client_host")]
        public string ClientHost { get; set; }

        [JsonProperty("conversation_scene_id")]
        public EnumConversationSceneId ConversationSceneId { get; set; }

        [JsonProperty("conversation_id")]
        public string ConversationId { get; set; }

        [JsonProperty("message_id")]
        public string MessageId { get; set; }
    }

    /// <summary>
    /// Plain contract with no base class that describes a locally held content cache. The string
    /// fields default to "", so a fresh instance serializes as empty strings rather than nulls,
    /// with a size of 0.
    /// </summary>
    public class ContentCacheModel
    {
        [JsonProperty("cache_version")]
        public string CacheVersion { get; set; } = "";

        [JsonProperty("cache_size")]
        public long CacheSize { get; set; }

        [JsonProperty("cache_crc32")]
        public string CacheCrc32 { get; set; } = "";
    }

    /// <summary>
    /// Identifies the client to the server by version, host and local id, plus an int timestamp.
    /// </summary>
    public class ReqUserInfoModel : JsonOperationModelBase<ReqUserInfoModel>
    {
        [JsonProperty("ts")]
        public int Timestamp { get; set; }

        [JsonProperty("client_version")]
        public string ClientVersion { get; set; }

        [JsonProperty("client_host")]
        public string ClientHost { get; set; }

        [JsonProperty("local_identify_id")]
        public string LocalIdentifyId { get; set; }

    }

    public class ReqWorkerConfigModel : JsonOperationModelBase<ReqWorkerConfigModel>
    {
        [JsonProperty("ts")]
        public int Timestamp { get; set; }

        [JsonProperty("client_version")]
        public string ClientVersion { get; set; }

        [JsonProperty("client_host")]
        public string ClientHost { get; set; }

        [JsonProperty("local_identify_id")]
        public string LocalIdentifyId { get; set; }

        /// <summary>
        /// Initialized to a new ContentCacheModel, so a request built without cache details still
        /// sends a cache_info object with "" version, "" crc32 and size 0, unless a caller sets it
        /// to null.
        /// </summary>
        [JsonProperty("cache_info")]
        public ContentCacheModel CacheInfo { get; set; } = new ContentCacheModel();

    }

    /// <summary>
    /// Image-generation options sent by the server: named styles and sizes, each with a default,
    /// and an image count range. This class does not check that ImagesMin &lt;= ImagesDefault &lt;=
    /// ImagesMax.
    /// </summary>
    public class Text2ImageConfigModel : JsonOperationModelBase<Text2ImageConfigModel>
    {

        [JsonProperty("styles")]
        public Dictionary<string, string> Styles { get; set; }
        [JsonProperty("style_default")]
        public string StyleDefault { get; set; }

        [JsonProperty("sizes")]
        public Dictionary<string, string> Sizes { get; set; }
        [JsonProperty("size_default")]
        public string SizeDefault { get; set; }

        [JsonProperty("images_max")]
        public int ImagesMax { get; set; }
        [JsonProperty("images_min")]
        public int ImagesMin { get; set; }
        [JsonProperty("images_default")]
        public int ImagesDefault { get; set; }
    }

    /// <summary>
    /// One sample entry in the sample lists of RespWorkerConfigModel. AutoSendChat has no
    /// initializer, so it is false when the JSON omits it.
    /// </summary>
    public class ExampleDefine
    {
        [JsonProperty("function_id")]
        public FUNCTION_ID FunctionId { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("system_tip")]
        public string SystemTip { get; set; }

        [JsonProperty("chat_text")]
        public string ChatText { get; set; }

        [JsonProperty("auto_send_chat")]
        public bool AutoSendChat { get; set; }
    }

    /// <summary>
    /// Navigation function entry. FunctionId, PromptId and ExtraInfo have no JsonProperty
    /// attribute; Newtonsoft still serializes public properties, and under default settings it uses
    /// the C# names themselves as keys.
    /// </summary>
    public class NavFuncItemModel : JsonOperationModelBase<NavFuncItemModel>
    {

        public FUNCTION_ID FunctionId { get; set; }

        public string PromptId { get; set; } = "";

        [JsonProperty("func_name")]
        public string FuncName { get; set; } = "";

        [JsonProperty("func_title")]
        public string FuncTitle { get; set; } = "";

        [JsonProperty("name")]
        public string Name { get; set; } = "";

        [JsonProperty("func_type")]
        public string FuncType { get; set; } = "";

        [JsonProperty("custom_prompt")]
        public string CustomPrompt { get; set; } = "";

        public string ExtraInfo { get; set; } = "";

        /// <summary>
        /// Defaults to true. Newtonsoft runs the initializer first and only overwrites properties
        /// present in the JSON, so an item without auto_send_chat stays true, unlike ExampleDefine.
        /// </summary>
        [JsonProperty("auto_send_chat")]
        public bool AutoSendChat { get; set; } = true;
    }

    /// <summary>
    /// Worker configuration returned by the server. The list and dictionary properties have no
    /// initializers, so any key missing from the JSON leaves that property null, and readers must
    /// check before enumerating.
    /// </summary>
    public class RespWorkerConfigModel : JsonOperationModelBase<RespWorkerConfigModel>
    {
        [JsonProperty("instruction_set")]
        public List<string> InstructionSet { get; set; }

        [JsonProperty("text2image_config")]
        public Text2ImageConfigModel Text2ImageConfig { get; set; }

        [JsonProperty("chat_samples")]
        public List<ExampleDefine> ChatSamples { get; set; }

        [JsonProperty("text2image_samples")]
        public List<ExampleDefine> Text2ImageSamples { get; set; }

        [JsonProperty("formulas_samples")]
        public List<ExampleDefine> FormulasExamples { get; set; }

        /// <summary>
        /// Maps a string key to its own list of navigation items; both the outer dictionary and
        /// each list come straight from the JSON.
        /// </summary>
        [JsonProperty("word_navfunc_items")]
        public Dictionary<string, List<NavFuncItemModel>> WordNavFuncItems { get; set; }

        /// <summary>
        /// The initializer value 3072 survives only when the response omits the key; an explicit 0
        /// from the server replaces it.
        /// </summary>
        [JsonProperty("deep_connect_reserved_token_size")]
        public int DeepConnectReservedTokenSize { get; set; } = 3072;
    }

    /// <summary>
    /// Error code and message pair with its own JSON helpers. It is also the payload type of the
    /// error channel in RespConversationDataModel.
    /// </summary>
    public class RespErrorModel
    {
        [JsonProperty("code")]
        public RespErrorCode Code { get; set; }

        [JsonProperty("msg")]
        public string Msg { get; set; }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Malformed JSON makes JsonConvert throw, and the JSON literal null yields a null result,
        /// so callers get either an exception or a possibly null model.
        /// </summary>
        public static RespErrorModel FromJson(string json)
        {
            return JsonConvert.DeserializeObject<RespErrorModel>(json);
        }
    }

    /// <summary>
    /// Carries the text to show while a reply is being prepared.
    /// </summary>
    public class RespProcessingContextModel : JsonOperationModelBase<RespProcessingContextModel>
    {
        [JsonProperty("wait_for_reply_text")]
        public string WaitForReplyText { get; set; }
    }

    /// <summary>
    /// Says which platform and model the next turn uses and why. PlatformId is an int, the same
    /// type as the keys of LLMModelsConfigModel.Platforms.
    /// </summary>
    public class NextLLMReasonModel : JsonOperationModelBase<NextLLMReasonModel>
    {
        [JsonProperty("platform_id")]
        public int PlatformId { get; set; }

        [JsonProperty("model_name")]
        public string ModelName { get; set; }

        [JsonProperty("switch_type")]
        public string SwitchType { get; set; }


        [JsonProperty("switch_reason")]
        public string SwitchReason { get; set; }
    }


    /// <summary>
    /// Context for the next turn: a token limit and an optional model switch description, which is
    /// null when the JSON omits next_llm_reason.
    /// </summary>
    public class RespConversationNextContextModel: JsonOperationModelBase<RespConversationNextContextModel>
    {
        [JsonProperty("token_limit")]
        public int TokenLimit { get; set; }

        [JsonProperty("next_llm_reason")]
        public NextLLMReasonModel NextLlmReason { get; set; }
    }

    /// <summary>
    /// Flag and reason telling the client the server has ended the chat.
    /// </summary>
    public class RespConversationMetaDataModel: JsonOperationModelBase<RespConversationMetaDataModel>
    {
        [JsonProperty("stop_chatting")]
        public bool StopChatting { get; set; }

        [JsonProperty("stop_chatting_reason")]
        public string StopChattingReason { get; set; }
    }

    /// <summary>
    /// Holder with no JSON attributes that pairs a macro code response with the conversation and
    /// message ids it came from.
    /// </summary>
    public class MacroCodesModelWithExtInfo
    {
        public string ConversaionId { get; set; }
        public string MessageId { get; set; }
        public RespMacroCodesModel MacroCodesModel { get; set; }
    }

    /// <summary>
    /// Macro code payload, holding both a processed list in MacroCodes and a separate list in
    /// RawMacroCodes, plus run and confirmation options. Description defaults to "" while the other
    /// strings default to null.
    /// </summary>
    public class RespMacroCodesModel : JsonOperationModelBase<RespMacroCodesModel>
    {
        /// <summary>
        /// Deserializes with JsonConvert's default settings and returns null for the JSON literal
        /// null.
        /// </summary>
        public static RespMacroCodesModel FromJson(string json)
        {
            return JsonConvert.DeserializeObject<RespMacroCodesModel>(json);
        }

        [JsonProperty("description")]
        public string Description { get; set; } = "";

        [JsonProperty("main_function_name")]
        public string MainFunctionName { get; set; }

        [JsonProperty("macro_codes")]
        public List<string> MacroCodes { get; set; }

        [JsonProperty("auto_run")]
        public bool AutoRun { get; set; }

        [JsonProperty("has_async_callback")]
        public bool HasAsyncCallback { get; set; }

        [JsonProperty("confirm_text")]
        public string ConfirmText { get; set; }

        [JsonProperty("raw_macro_codes")]
        public List<string> RawMacroCodes { get; set; }

    }

    /// <summary>
    /// List of HTML code snippets.
    /// </summary>
    public class RespHtmlCodesModel : JsonOperationModelBase<RespHtmlCodesModel>
    {
        [JsonProperty("code_text_list")]
        public List<string> CodeTextList { get; set; }
    }

    /// <summary>
    /// 抽象响应数据Model
    /// </summary>
    public class ResponseModel
    {
        /// <summary>
        /// Generic reply envelope. Because Data is typed object, FromJson leaves a JSON object or
        /// array in it as a JObject or JArray, not a typed model, so callers must convert it
        /// themselves, for example with ToObject&lt;T&gt;().
        /// </summary>
        [JsonProperty("code")]
        public RespErrorCode Code { get; set; }

        [JsonProperty("msg")]
        public string Msg { get; set; }

        [JsonProperty("data")]
        public object Data { get; set; }

        /// <summary>
        /// These defaults also apply during deserialization: a reply without "code" reads as
        /// ErrCodeNoError and one without "msg" reads as "success".
        /// </summary>
        public ResponseModel()
        {
            Code = RespErrorCode.ErrCodeNoError;
            Msg = "success";
            Data = null;
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        public static ResponseModel FromJson(string json)
        {
            return JsonConvert.DeserializeObject<ResponseModel>(json);
        }
    }

    /// <summary>
    /// Request envelope whose payload travels as the string data, together with a seed string and a
    /// long timestamp.
    /// </summary>
    public class ReqEncryptedDataModel : JsonOperationModelBase<ReqEncryptedDataModel>
    {
        [JsonProperty("ts")]
        public long Timestamp { get; set; }

        [JsonProperty("seed")]
        public string Seed { get; set; }

        [JsonProperty("data")]
        public string Data { get; set; }
    }

    /// <summary>
    /// Reply to an OAuth login request: the URL to open and an id named rid.
    /// </summary>
    public class RespOauthLoginModel
    {
        [JsonProperty("auth_url")]
        public string AuthUrl { get; set; }

        [JsonProperty("rid")]
        public string Rid { get; set; }

        /// <summary>
        /// Sets both fields to "" so missing keys deserialize to empty strings. An explicit JSON
        /// null still sets them to null.
        /// </summary>
        public RespOauthLoginModel()
        {
            AuthUrl = "";
            Rid = "";
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        public static RespOauthLoginModel FromJson(string json)
        {
            return JsonConvert.DeserializeObject<RespOauthLoginModel>(json);
        }
    }

    /// <summary>
    /// Token pair returned by the server. TokenType and AccessTokenExpires are not initialized and
    /// stay null when absent, and the expiry is kept as a string, not parsed.
    /// </summary>
    public class RespTokenModel
    {
        [JsonProperty("token_type")]
        public string TokenType { get; set; }

        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }

        [JsonProperty("access_token_expires")]
        public string AccessTokenExpires { get; set; }

        public RespTokenModel()
        {
            AccessToken = "";
            RefreshToken = "";
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        public static RespTokenModel FromJson(string json)
        {
            return JsonConvert.DeserializeObject<RespTokenModel>(json);
        }
    }

    /// <summary>
    /// Per-framework model id used as the value type of LLModelDefine.LocalLLMFrameworks.
    /// </summary>
    public class LocalLLMFrameWorkModelDefine : JsonOperationModelBase<LocalLLMFrameWorkModelDefine>
    {
        [JsonProperty("model_id")]
        public string ModelId { get; set; }
    }

    /// <summary>
    /// Describes one model inside LLMModelsConfigModel.Models, including its token limits and how
    /// it is accessed.
    /// </summary>
    public class LLModelDefine
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("model_type")]
        public string ModelType { get; set; }

        /// <summary>
        /// JsonIgnore means ApiPath is never read from or written to JSON, so it stays null after
        /// deserialization until code sets it.
        /// </summary>
        [JsonIgnore]
        public string ApiPath { get; set; }

        [JsonProperty("access_methods")]
        public List<string> AccessMethods { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("display_name")]
        public string DisplayName { get; set; }

        [JsonProperty("vendor")]
        public string Vendor { get; set; }

        [JsonProperty("platform_id")]
        public int PlatformId { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("request_token_limit")]
        public int RequestTokenLimit { get; set; }

        [JsonProperty("response_token_limit")]
        public int ResponseTokenLimit { get; set; }

        [JsonProperty("api_key_required")]
        public bool ApiKeyRequired { get; set; }

        /// <summary>
        /// Keyed by a framework name string, with each value giving the model id to use under that
        /// framework.
        /// </summary>
        [JsonProperty("local_llm_frameworks")]
        public Dictionary<string, LocalLLMFrameWorkModelDefine> LocalLLMFrameworks { get; set; }
    }

    /// <summary>
    /// Controls whether an API key guide is shown and what title and link it uses; both strings
    /// default to "".
    /// </summary>
    public class LLMPlatformAPIKeyGuideModel
    {
        [JsonProperty("visible")]
        public bool Visible { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; } = "";

        [JsonProperty("link")]
        public string Link { get; set; } = "";
    }

    /// <summary>
    /// One LLM platform. Its Name is the key LLMModelsConfigModel uses in the Models dictionary and
    /// in the "platform/model" strings of Defaults.
    /// </summary>
    public class LLMPlatformDefine
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("is_online")]
        public bool IsOnline { get; set; }

        [JsonProperty("is_custom")]
        public bool IsCustom { get; set; }

        [JsonProperty("is_dynamic_model_list")]
        public bool IsDynamicModelList { get; set; }

        [JsonProperty("endpoint")]
        public string Endpoint { get; set; } = "";

        [JsonProperty("default_model")]
        public string DefaultModel { get; set; } = "";

        [JsonProperty("client_settings")]
        public LLMPlatformClientSettingsModel ClientSettings { get; set; }

    }

    /// <summary>
    /// Model catalogue: Platforms is keyed by platform id, Models by platform name and then model
    /// name, and Defaults by channel index. None of the dictionaries is initialized here, so each
    /// method below requires the ones it reads to be non-null.
    /// </summary>
    public class LLMModelsConfigModel
    {
        [JsonProperty("platforms")]
        public Dictionary<int, LLMPlatformDefine> Platforms { get; set; }

        [JsonProperty("models")]
        public Dictionary<string, Dictionary<string, LLModelDefine>> Models { get; set; }

        [JsonProperty("defaults")]
        public Dictionary<int, string> Defaults { get; set; }

        /// <summary>
        /// Returns null instead of throwing for an unknown id.
        /// </summary>
        public LLMPlatformDefine GetPlatformDefineById(int platform_id)
        {
            if (Platforms.ContainsKey(platform_id))
            {
                return Platforms[platform_id];
            }

            return null;
        }

        /// <summary>
        /// Builds a new id-to-name map on each call, so changing the result does not touch
        /// Platforms.
        /// </summary>
        public Dictionary<int, string> GetPlatformIdMap()
        {
            Dictionary<int, string> result = new Dictionary<int, string>();
            foreach (var key in Platforms.Keys)
            {
                result[key] = Platforms[key].Name;
            }

            return result;
        }

        /// <summary>
        /// Linear scan with exact, case-sensitive comparison. If two platforms share a name,
        /// whichever the dictionary enumerates first wins, and 0 is returned when none matches.
        /// </summary>
        public int GetPlatformIdByName(string platform_name)
        {
            foreach (var key in Platforms.Keys)
            {
                if (Platforms[key].Name == platform_name)
                {
                    return key;
                }
            }

            return 0;
        }

        public bool HasPlatform(int platform_id)
        {
            return Platforms.ContainsKey(platform_id);
        }

        public string GetPlatformNameById(int platform_id)
        {
            if (Platforms.ContainsKey(platform_id))
            {
                return Platforms[platform_id].Name;
            }

            return "";
        }

        /// <summary>
        /// Resolves in two steps: id to platform Name, then Name to model keys. For example, if
        /// Platforms[3].Name is "alpha" and Models["alpha"] holds "m1" and "m2", the result is
        /// ["m1", "m2"]. An unknown id returns an empty list.
        /// </summary>
        public List<string> GetPlatformLLModelsById(int platform_id)
        {
            if (Platforms.ContainsKey(platform_id))
            {
                string keyName = Platforms[platform_id].Name;
                return GetPlatformLLModels(keyName);
            }

            return new List<string>();
        }

        /// <summary>
        /// Returns a new list of model names in dictionary enumeration order, or an empty list when
        /// the platform name is not a key.
        /// </summary>
        public List<string> GetPlatformLLModels(string platform_name)
        {
            if (Models.ContainsKey(platform_name))
            {
                return Models[platform_name].Keys.ToList();
            }

            return new List<string>();
        }

        /// <summary>
        /// Reads Defaults[channel_idx] as "platform/model". For "alpha/m1", split gives
        /// ["alpha","m1"], so platform_id becomes GetPlatformIdByName("alpha") and model_name
        /// becomes "m1", and it returns true. "a/b/c" gives three parts and returns false, leaving
        /// 0 and "". The result is still true with platform_id 0 when the platform name is not
        /// found.
        /// </summary>
        public bool ParseDefaultModel(int channel_idx, out int platform_id, out string model_name)
        {
            bool result = false;
            model_name = "";
            platform_id = 0;

            string value;
            if (Defaults.TryGetValue(channel_idx, out value) && value.Contains('/'))
            {
                string[] parts = value.Split('/');
                if (parts.Length == 2)
                {
                    platform_id = GetPlatformIdByName(parts[0]);
                    model_name = parts[1];
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Rejects null or empty names first, then needs both dictionary levels to contain the key.
        /// On false, model_define is null.
        /// </summary>
        public bool GetModelDefineByName(string platform_name, string model_name, out LLModelDefine model_define)
        {
            model_define = null;
            if (string.IsNullOrEmpty(platform_name) || string.IsNullOrEmpty(model_name))
            {
                return false;
            }

            if (Models.ContainsKey(platform_name) && Models[platform_name].ContainsKey(model_name))
            {
                model_define = Models[platform_name][model_name];
                return true;
            }

            return false;
        }

        /// <summary>
        /// An unknown id becomes "" through GetPlatformNameById, which the empty-name guard in
        /// GetModelDefineByName turns into false.
        /// </summary>
        public bool GetModelDefineByPlatformId(int platform_id, string model_name, out LLModelDefine model_define)
        {
            string platform_name = GetPlatformNameById(platform_id);
            return GetModelDefineByName(platform_name, model_name, out model_define);
        }
    }

    /// <summary>
    /// Feedback report for one message. FeedbackData is typed object, so Newtonsoft writes whatever
    /// runtime object is assigned, next to the data_type enum.
    /// </summary>
    public class ReqConversationReportFeedbackModel
    {
        [JsonProperty("ts")]
        public int Timestamp { get; set; }

        [JsonProperty("host_info")]
        public ClientHostInfoModel HostInfo { get; set; }

        [JsonProperty("conversation_id")]
        public string ConversationId { get; set; }

        [JsonProperty("msg_id")]
        public string MsgId { get; set; }

        [JsonProperty("data_type")]
        public EnumFeedbackDataType FeedbackDataType { get; set; }

        [JsonProperty("data")]
        public object FeedbackData { get; set; }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    /// <summary>
    /// 请求大模型的数据Model结构
    /// </summary>
    public class ReqConversationModel : JsonOperationModelBase<ReqConversationModel>
    {
        /// <summary>
        /// Stays 0 unless the caller sets it.
        /// </summary>
        [JsonProperty("ts")]
        public int Timestamp { get; set; } = 0;

        [JsonProperty("client_version")]
        public string ClientVersion { get; set; }

        [JsonProperty("conversation_scene_id")]
        public EnumConversationSceneId ConversationSceneId { get; set; }

        [JsonProperty("conversation_id")]
        public string ConversationId { get; set; }

        [JsonProperty("msg_id")]
        public string MsgId { get; set; }

        [JsonProperty("function_id")]
        public FUNCTION_ID FunctionId { get; set; }

        /// <summary>
        /// Every request is sent with role "User" unless the caller overrides it.
        /// </summary>
        [JsonProperty("role")]
        public string ChatRole { get; set; } = "User";

        /// <summary>
        /// Obsolete only causes a compiler warning where the property is used. The property is
        /// still serialized as llm_model, which under default settings is written even when null.
        /// </summary>
        [JsonProperty("llm_model"), System.Obsolete("Do not use this property, use property request_llm_model_data instead")]
        public string LLMModel { get; set; }

        [JsonProperty("request_llm_model_data")]
        public ReqLLMModelData RequestLLMModelData { get; set; }

        [JsonProperty("content")]
        public string Content { get; set; }

        /// <summary>
        /// Kept separately from Content and never computed here, so setting Content does not update
        /// it.
        /// </summary>
        [JsonProperty("content_length")]
        public int ContentLength { get; set; }

        /// <summary>
        /// Defaults to a new ClientSwitchModel, so deep connect, web search and think are all sent
        /// as false unless changed.
        /// </summary>
        [JsonProperty("client_switch")]
        public ClientSwitchModel ClientSwitch { get; set; } = new ClientSwitchModel();

        /// <summary>
        /// Values are dynamic, so each one is serialized according to its runtime type.
        /// </summary>
        [JsonProperty("args")]
        public Dictionary<string, dynamic> Args { get; set; }

        /// <summary>
        /// This and the following optional sections default to null and, under default settings,
        /// are sent as JSON null when unused.
        /// </summary>
        [JsonProperty("client_host_info")]
        public ClientHostInfoModel ClientHostInfo { get; set; } = null;

        [JsonProperty("meta_data")]
        public ReqConversationMetaData MetaData { get; set; } = null;

        [JsonProperty("ds_data")]
        public ReqConversationDataSetID DataSet { get; set; } = null;

        [JsonProperty("ds_req")]
        public ReqConvPersonalKnowledge DataSetReq { get; set; } = null;

    }

    /// <summary>
    /// Feature switches sent with each conversation request; all three are false on a new instance.
    /// </summary>
    public class ClientSwitchModel
    {
        [JsonProperty("deep_connect")]
        public bool DeepConnect { get; set; }

        [JsonProperty("web_search")]
        public bool WebSearch { get; set; } = false;

        [JsonProperty("think")]
        public bool DeepThink { get; set; } = false;

    }

    /// <summary>
    /// Pair of ids that identifies one conversation message.
    /// </summary>
    public class InvokeConversationTaskModel
    {
        [JsonProperty("conversation_id")]
        public string ConversationId { get; set; }

        [JsonProperty("msg_id")]
        public string MsgId { get; set; }
    }


    /// <summary>
    /// 大模型服务端响应的消息数据结构
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class RespStreamCommModel<T>
    {
        /// <summary>
        /// The same wrapper is used for every channel of a streamed reply. Full and Status are
        /// stored exactly as received, and this class does not interpret them.
        /// </summary>
        [JsonProperty("full")]
        public bool Full { get; set; }

        [JsonProperty("status")]
        public StreamStatus Status { get; set; }

        [JsonProperty("incompatible_tip")]
        public string IncompatibleTip { get; set; }

        [JsonProperty("data")]
        public T Data { get; set; }

    }

    /// <summary>
    /// One streamed reply frame. Each channel is deserialized on its own and stays null when its
    /// key is absent, so a frame that carries only text leaves error, images, macro codes and the
    /// rest null.
    /// </summary>
    public class RespConversationDataModel
    {
        [JsonProperty("conversation_id")]
        public string ConversationId { get; set; }

        [JsonProperty("msg_id")]
        public string MsgId { get; set; }

        [JsonProperty("total_tokens")]
        public int TotalTokens { get; set; }

        [JsonProperty("request_tokens")]
        public int RequestTokens { get; set; }

        [JsonProperty("response_tokens")]
        public int ResponseTokens { get; set; }

        [JsonProperty("error")]
        public RespStreamCommModel<RespErrorModel> Error { get; set; }

        [JsonProperty("reasoning_content")]
        public RespStreamCommModel<string> ReasoningContent { get; set; }

        /// <summary>
        /// ProcessingContext, NextContext and MetaData are plain models, not wrapped in
        /// RespStreamCommModel, so they have no Full or Status fields.
        /// </summary>
        [JsonProperty("processing_context")]
        public RespProcessingContextModel ProcessingContext { get; set; }

        [JsonProperty("text")]
        public RespStreamCommModel<string> Text { get; set; }

        [JsonProperty("macro_codes")]
        public RespStreamCommModel<RespMacroCodesModel> MacroCodes { get; set; }

        [JsonProperty("html_codes")]
        public RespStreamCommModel<RespHtmlCodesModel> HtmlCodes { get; set; }

        [JsonProperty("functions")]
        public RespStreamCommModel<List<FunctionDefine>> Functions { get; set; }

        [JsonProperty("images")]
        public RespStreamCommModel<List<string>> Images { get; set; }

        [JsonProperty("next_context")]
        public RespConversationNextContextModel NextContext { get; set; }

        [JsonProperty("meta_data")]
        public RespConversationMetaDataModel MetaData { get; set; }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Malformed JSON throws, and the JSON literal null returns null, so check the result
        /// before reading its channels.
        /// </summary>
        public static RespConversationDataModel FromJson(string json)
        {
            return JsonConvert.DeserializeObject<RespConversationDataModel>(json);
        }
    }
}
