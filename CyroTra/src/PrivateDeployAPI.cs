/*
 * Calls a model service over HTTP, by default on the local machine, and returns each typed reply
 * paired with a RespErrorModel. Each request method starts its error model at ErrCodeUnknown and
 * sends a GET to the current host plus a fixed path. It parses the body with Common.ParseResponse:
 * a parse error keeps ParseResponse's code, an HttpRequestException becomes ErrCodeConnectFailed,
 * and any other exception keeps ErrCodeUnknown, each with a null payload. RespWechatLoginModel is
 * a separate JSON reply shape.
 */
using Newtonsoft.Json.Linq;
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;


namespace CyroTra
{
    public class PrivateDeployAPI
    {
        private const string DefaultHost = "http://localhost:11535";
        private AppBaseCtx _AppCtx { get; set; }
        private Serilog.ILogger _AppLogger;

        private string _PrivateDeployHost { get; set; } = DefaultHost;
        private IniOperations _IniOp;

        /// <summary>
        /// One HttpClient per instance, reused for each request, so the default headers added in
        /// the constructor go out on all of them.
        /// </summary>
        private readonly HttpClient _RestHttpClient = new HttpClient(new HttpClientHandler
        {
            AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate
        });

        public PrivateDeployAPI(AppBaseCtx ctx, string privateWorkerHost = DefaultHost)
        {
            _AppCtx = ctx;
            _AppLogger = _AppCtx.AppLogger;
            _IniOp = _AppCtx.IniOp;
            _PrivateDeployHost = privateWorkerHost;
            // This assignment is process-wide: it makes TLS 1.2 the only protocol for every
            // ServicePointManager-based connection, not just this client, and it repeats for each
            // new instance.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            _RestHttpClient.DefaultRequestHeaders.Add("x-officeai-version", _AppCtx.AddinVersion);
            _RestHttpClient.DefaultRequestHeaders.Add("User-Agent", "OfficeAIAddin/" + _AppCtx.AddinVersion);
            _RestHttpClient.DefaultRequestHeaders.Add("Accept", "application/json");
            // The handler decompresses gzip and deflate replies automatically before they are
            // read and parsed.
            _RestHttpClient.DefaultRequestHeaders.Add("Accept-Encoding", "gzip, deflate");
        }

        /// <summary>
        /// The change applies from the next request on. The host needs no trailing slash, because
        /// each path is appended starting with "/".
        /// </summary>
        public void SetHost(string privateWorkerHost) 
        {
            _PrivateDeployHost = privateWorkerHost;
        }




        public async Task<(RespErrorModel,List<string>)> GetModelNameList(int platfromId)
        {
            var errorModel = new RespErrorModel();
            errorModel.Code = RespErrorCode.ErrCodeUnknown;
            errorModel.Msg = RespErrorCodeHelper.GetErrorString(errorModel.Code);
            // Example: platfromId 2 requests the host followed by
            // /get_model_name_list?platform_id=2.
            var reqHost =  $"{_PrivateDeployHost}{"/get_model_name_list"}?platform_id={platfromId}";

            try
            {
                var response = await _RestHttpClient.GetAsync(reqHost);
                // A non-success status throws HttpRequestException, so server errors are reported
                // as ErrCodeConnectFailed, the same as network failures.
                response.EnsureSuccessStatusCode(); // 确保返回的响应码为成功
                var responseValue = await response.Content.ReadAsStringAsync();
                // A non-empty error means parsing failed; the error text and the code
                // ParseResponse returned are passed through.
                var ret = Common.ParseResponse<RespLLMModelNameListModel>(_AppLogger, responseValue, out var config_info, out var error);
                if (!string.IsNullOrEmpty(error))
                {
                    _AppLogger.Error("parse model name list failed. Error: " + error);
                    errorModel.Code = ret.Code;
                    errorModel.Msg = error;
                    return (errorModel, null);
                }
                errorModel.Code = RespErrorCode.ErrCodeNoError;
                errorModel.Msg = "success";
                return (errorModel, config_info.Models);
            }
            catch (HttpRequestException httpRequestException)
            {
                _AppLogger.Error(httpRequestException.StackTrace);
                errorModel.Code = RespErrorCode.ErrCodeConnectFailed;
                errorModel.Msg = RespErrorCodeHelper.GetErrorString(errorModel.Code);
                return (errorModel, null);
            }
            catch (Exception e)
            {
                // Other exceptions keep ErrCodeUnknown and fall through to the null result below.
                _AppLogger.Error(e.StackTrace);

            }
            return (errorModel, null);
        }


        /// <summary>
        /// Uses the same request, status and parse handling as GetModelNameList, without query
        /// parameters, and returns the whole parsed config object.
        /// </summary>
        public async Task<(RespErrorModel,LLMModelsConfigModel)> GetLLModelsConfig()
        {
            var errorModel = new RespErrorModel();
            errorModel.Code = RespErrorCode.ErrCodeUnknown;
            errorModel.Msg = RespErrorCodeHelper.GetErrorString(errorModel.Code);
            var reqHost = $"{_PrivateDeployHost}{"/get_llm_models_config"}";
            try
            {
                var response = await _RestHttpClient.GetAsync(reqHost);
                response.EnsureSuccessStatusCode(); // 确保返回的响应码为成功
                var responseValue = await response.Content.ReadAsStringAsync();
                var ret = Common.ParseResponse<LLMModelsConfigModel>(_AppLogger, responseValue, out var config_info, out var error);
                if (!string.IsNullOrEmpty(error))
                {
                    _AppLogger.Error("parse llm model info failed. Error: " + error);
                    errorModel.Code = ret.Code;
                    errorModel.Msg = error;
                    return (errorModel, null);
                }
                errorModel.Code = RespErrorCode.ErrCodeNoError;
                errorModel.Msg = "success";
                return (errorModel, config_info);
            }
            catch (HttpRequestException httpRequestException)
            {
                _AppLogger.Error(httpRequestException.StackTrace);
                errorModel.Code = RespErrorCode.ErrCodeConnectFailed;
                errorModel.Msg = RespErrorCodeHelper.GetErrorString(errorModel.Code);
                return (errorModel, null);
            }
            catch (Exception e)
            {
                _AppLogger.Error(e.StackTrace);

            }
            return (errorModel, null);
        }




        
    }

    /// <summary>
    /// The constructor sets both properties to empty strings, so a JSON reply missing either key
    /// leaves that property empty rather than null.
    /// </summary>
    public class RespWechatLoginModel
    {
        [Newtonsoft.Json.JsonProperty("auth_url")]
        public string AuthUrl { get; set; }


        [Newtonsoft.Json.JsonProperty("rid")]
        public string Rid { get; set; }

        public RespWechatLoginModel()
        {
            AuthUrl = "";
            Rid = "";
        }

        public string ToJson()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Invalid JSON throws to the caller, and the JSON literal null returns null.
        /// </summary>
        public static RespWechatLoginModel FromJson(string json)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<RespWechatLoginModel>(json);
        }
    }
}
