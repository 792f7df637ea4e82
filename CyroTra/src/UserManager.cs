/*
 * Holds the login token and the user's cloud state, and sends the service calls through one
 * request path. Ordinary calls go through RequestAsync, which builds the message with NewRequest
 * (host choice, bearer token, JSON body). It turns the {code, msg, data} reply or a transport
 * failure into an error model plus data, so callers get no exceptions. The token is read encrypted
 * from the ini at construction, written back on login and cleared on logout, and IsUserLoggin
 * needs both it and a successful RefreshUserInfo. A conversation runs as
 * SubmitConversationMessageData, then ConversationChatSseAsync, which StopChatting can end through
 * the shared cancellation source.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace CyroTra
{
    /// <summary>
    /// The signed-in user and everything the pane asks the cloud service for: login, user info,
    /// worker and LLM configuration, VIP rights, and the conversations with their SSE stream.
    /// The cloud address is the ini key general/CloudServerHost. A conversation whose model runs
    /// on a private server goes to that host instead.
    /// </summary>
    public class UserManager
    {
        public const string DefaultCloudServerHost = "https://api.vendor.example";

        private readonly AppBaseCtx _AppCtx;
        private readonly Serilog.ILogger _AppLogger;
        private readonly IniOperations _IniOp;
        private readonly string _CloudServerHost;

        /// <summary>
        /// No client-wide timeout: the SSE stream stays open for the whole reply, so every call
        /// sets its own.
        /// </summary>
        private readonly HttpClient _RestHttpClient = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        /// <summary>
        /// Per-request limit for ordinary calls; the LLM config load uses 10 seconds and
        /// StopChatting takes the caller's value.
        /// </summary>
        private readonly TimeSpan _RequestTimeout = TimeSpan.FromSeconds(30);

        /// <summary>
        /// How long WaitForUserLoginAndGetToken waits for the user to scan or click.
        /// </summary>
        private readonly TimeSpan _LoginWaitTimeout = TimeSpan.FromMinutes(3);

        /// <summary>
        /// Seeded with the machine name followed by the Windows user name, the same pair for
        /// encrypting and decrypting the saved token.
        /// </summary>
        private readonly TokenEncryption _TokenEncryption = new TokenEncryption(Environment.MachineName + Environment.UserName);
        /// <summary>
        /// Empty means no token; NewRequest adds the bearer header only when this is non-empty.
        /// </summary>
        private string _AccessToken = "";
        private EventHandler<SSEReceivedMessageEventArgs> _ReceiveSSEventCallback;
        /// <summary>
        /// Set by each ConversationChatSseAsync call; StopChatting cancels it only when its stop
        /// request fails.
        /// </summary>
        private CancellationTokenSource _ChattingCts;
        /// <summary>
        /// Never null: an empty model (status UnActive, no models) is used whenever the right is
        /// unknown, so readers need no null check.
        /// </summary>
        private RespVipRightInfoModel _CloudAPIKEYAccelerateInfo = new RespVipRightInfoModel();

        public RespUserInfoModel MyUsrInfo { get; private set; }
        public RespWorkerConfigModel WorkerConfig { get; private set; }
        public LLMPlatformsModelsDefines LLMConfigs { get; private set; }

        /// <summary>
        /// True only after the service has returned the user info for the current token.
        /// </summary>
        public bool IsUserLoggin => MyUsrInfo != null && !string.IsNullOrEmpty(_AccessToken);

        /// <summary>
        /// Set while ConversationChatSseAsync runs and cleared in its finally block, whatever the
        /// outcome.
        /// </summary>
        public bool IsChatting { get; private set; }

        public UserManager(AppBaseCtx appCtx)
        {
            _AppCtx = appCtx;
            _AppLogger = appCtx.AppLogger;
            _IniOp = appCtx.IniOp;
            // LocalServerChecker gets the ini through a static property, so the UserManager built
            // last sets it.
            LocalServerChecker.IniOp = _IniOp;
            // The trailing slash is trimmed because every path starts with '/'; for example, a
            // host ending in '/' plus '/api/v1/user/info' would otherwise give a double slash.
            _CloudServerHost = _IniOp.ReadString("general", "CloudServerHost", DefaultCloudServerHost).TrimEnd('/');
            // An empty ini value also goes through DecryptToken; the result is the token until
            // login or logout replaces it.
            _AccessToken = _TokenEncryption.DecryptToken(_IniOp.ReadString("User", "Token", ""));
            // Default headers go on every request, including the SSE stream and private-server
            // calls.
            _RestHttpClient.DefaultRequestHeaders.Add("x-officeai-version", appCtx.AddinVersion);
            _RestHttpClient.DefaultRequestHeaders.Add("User-Agent", "OfficeAIAddin/" + appCtx.AddinVersion);
            UpdateLanguage();
        }

        public void UpdateLanguage()
        {
            // Cleared first, otherwise each call after a language change would append another
            // Accept-Language value.
            _RestHttpClient.DefaultRequestHeaders.AcceptLanguage.Clear();
            _RestHttpClient.DefaultRequestHeaders.AcceptLanguage.Add(new StringWithQualityHeaderValue(_AppCtx.AppLanguage));
        }

        public Task<(RespErrorModel, RespWechatLoginModel)> GetWxLoginQRCodeInfo()
        {
            return RequestAsync<RespWechatLoginModel>(HttpMethod.Get, "", "/api/v1/login/wechat/qrcode", null, _RequestTimeout);
        }

        public Task<(RespErrorModel, RespOauthLoginModel)> GetGoogleOauthLoginInfo()
        {
            return RequestAsync<RespOauthLoginModel>(HttpMethod.Get, "", "/api/v1/login/google/oauth", null, _RequestTimeout);
        }

        /// <summary>
        /// Polls the service until the login of rid is confirmed and keeps the token it returns.
        /// The service holds each poll open for a while, so polls follow one another directly.
        /// </summary>
        public async Task<(RespErrorModel, RespTokenModel)> WaitForUserLoginAndGetToken(string rid)
        {
            // The deadline counts from the first poll; since each poll may take up to 30 seconds,
            // the last one can finish well after it.
            var waitUntil = DateTime.Now + _LoginWaitTimeout;
            while (true)
            {
                // A null rid becomes an empty query value instead of making EscapeDataString
                // throw.
                var (err, token) = await RequestAsync<RespTokenModel>(HttpMethod.Get, "", "/api/v1/login/token?rid=" + Uri.EscapeDataString(rid ?? ""), null, _RequestTimeout);
                // Any service or connection error ends the wait at once, with no retry.
                if (err.Code != RespErrorCode.NoError)
                {
                    return (err, null);
                }
                // A successful reply without a token means the login is still pending.
                if (!string.IsNullOrEmpty(token?.AccessToken))
                {
                    _AccessToken = token.AccessToken;
                    // Stored encrypted so the constructor can restore it on the next start;
                    // MyUsrInfo stays null until RefreshUserInfo runs, so IsUserLoggin is still
                    // false here.
                    _IniOp.WriteString("User", "Token", _TokenEncryption.EncryptToken(_AccessToken));
                    return (err, token);
                }
                // Checked only after an empty reply, so a token that arrives after the deadline is
                // still taken.
                if (DateTime.Now > waitUntil)
                {
                    // err is the success model RequestAsync returned; it is reused and overwritten
                    // as the timeout error.
                    err.Code = RespErrorCode.ErrCodeUnknown;
                    err.Msg = "login was not confirmed in time";
                    return (err, null);
                }
                // A short pause so a poll that returns at once does not loop tightly.
                await Task.Delay(500);
            }
        }

        /// <summary>
        /// Loads the user info for the kept token; returns "" on success, else the error text. An
        /// invalid token is dropped.
        /// </summary>
        public async Task<string> RefreshUserInfo(string clientVersion)
        {
            // Without a token no request is sent, and clearing MyUsrInfo keeps IsUserLoggin false.
            if (string.IsNullOrEmpty(_AccessToken))
            {
                MyUsrInfo = null;
                return "user is not logged in";
            }
            var req = new ReqUserInfoModel
            {
                Timestamp = Common.GetNowTS(),
                ClientVersion = clientVersion,
                ClientHost = _AppCtx.HostInfo.HostName,
                LocalIdentifyId = Environment.MachineName
            };
            var (err, userInfo) = await RequestAsync<RespUserInfoModel>(HttpMethod.Post, "", "/api/v1/user/info", req, _RequestTimeout);
            if (err.Code != RespErrorCode.NoError)
            {
                // Only a rejected token logs out and erases the saved token; other failures, such
                // as no connection, keep the token for a later retry but clear the user info.
                if (err.Code == RespErrorCode.ErrCodeInvalidAuth)
                {
                    Logout();
                }
                else
                {
                    MyUsrInfo = null;
                }
                return RespErrorCodeHelper.GetErrorString(err.Code, err.Msg);
            }
            MyUsrInfo = userInfo;
            return "";
        }

        public async Task InitUserInfo(string clientVersion)
        {
            string errMsg = await RefreshUserInfo(clientVersion);
            // A failure is only logged, so startup goes on with the user logged out.
            if (!string.IsNullOrEmpty(errMsg))
            {
                _AppLogger.Information("init user info: " + errMsg);
            }
        }

        /// <summary>
        /// After a login: loads the worker config, the LLM config and the VIP right of the user.
        /// </summary>
        public async Task LoggedPostEvents()
        {
            // Needs a successful RefreshUserInfo first, since IsUserLoggin checks MyUsrInfo.
            if (!IsUserLoggin)
            {
                return;
            }
            var req = new ReqWorkerConfigModel
            {
                Timestamp = Common.GetNowTS(),
                ClientVersion = _AppCtx.AddinVersion,
                ClientHost = _AppCtx.HostInfo.HostName,
                LocalIdentifyId = Environment.MachineName
            };
            var (err, workerConfig) = await RequestAsync<RespWorkerConfigModel>(HttpMethod.Post, "", "/api/v1/worker/config", req, _RequestTimeout);
            // On failure WorkerConfig keeps its last value, which is null if it was never loaded.
            if (err.Code == RespErrorCode.NoError)
            {
                WorkerConfig = workerConfig;
            }
            else
            {
                _AppLogger.Error($"get worker config failed, code:{err.Code}, msg:{err.Msg}");
            }
            // Both later loads run even when the worker config failed, one after the other, the
            // LLM config first.
            await UpdateLLMConfigAsync();
            await UpdateCloudAPIKEYAccelerateInfo();
        }

        public void Logout()
        {
            _AccessToken = "";
            MyUsrInfo = null;
            // Reset to an empty model rather than null, the same as
            // UpdateCloudAPIKEYAccelerateInfo does on failure.
            _CloudAPIKEYAccelerateInfo = new RespVipRightInfoModel();
            // Clears the saved token so the next start does not restore the login.
            _IniOp.WriteString("User", "Token", "");
        }

        /// <summary>
        /// Loads the LLM platforms and models config from the service; keeps the last one on
        /// failure. Blocks, so it runs the request off the calling (UI) thread.
        /// </summary>
        public void UpdateLocalLLMConfig()
        {
            // Task.Run starts the awaits without the UI thread's synchronization context, so
            // blocking on GetResult here does not wait on continuations that need this thread.
            Task.Run(() => UpdateLLMConfigAsync()).GetAwaiter().GetResult();
        }

        private async Task UpdateLLMConfigAsync()
        {
            var (err, configs) = await RequestAsync<LLMPlatformsModelsDefines>(HttpMethod.Get, "", "/api/v1/llm/models_config", null, TimeSpan.FromSeconds(10));
            // A null config counts as failure, so LLMConfigs is never replaced by null.
            if (err.Code == RespErrorCode.NoError && configs != null)
            {
                LLMConfigs = configs;
            }
            else
            {
                _AppLogger.Error($"get llm models config failed, code:{err.Code}, msg:{err.Msg}");
            }
        }

        public Task<(RespErrorModel, LLMProviderInfo)> CheckLLMProviderUrl(string rawUrl)
        {
            // The URL is escaped as one query value, so its own '?' and '&' stay inside the url
            // parameter.
            return RequestAsync<LLMProviderInfo>(HttpMethod.Get, "", "/api/v1/llm/check_provider_url?url=" + Uri.EscapeDataString(rawUrl ?? ""), null, _RequestTimeout);
        }

        public RespVipRightInfoModel GetCloudAPIKEYAccelerateInfo()
        {
            // Returns the live object: UpdateCloudAPIKEYValidModels changes its ValidModels in
            // place, while UpdateCloudAPIKEYAccelerateInfo and Logout replace the whole object.
            return _CloudAPIKEYAccelerateInfo;
        }

        /// <summary>
        /// Reads the cloud API-key accelerate right from the service. On any failure the right
        /// reads as not granted.
        /// </summary>
        public async Task UpdateCloudAPIKEYAccelerateInfo()
        {
            var (err, info) = await RequestAsync<RespVipRightInfoModel>(HttpMethod.Get, "", "/api/v1/vip/rights/cloud_apikey_accelerate", null, _RequestTimeout);
            // Any error or null data resets to an empty model, whose status reads UnActive.
            _CloudAPIKEYAccelerateInfo = (err.Code == RespErrorCode.NoError && info != null) ? info : new RespVipRightInfoModel();
        }

        public async Task UpdateCloudAPIKEYValidModels()
        {
            var (err, models) = await RequestAsync<RespModelListModel>(HttpMethod.Get, "", "/api/v1/vip/rights/cloud_apikey_accelerate/models", null, _RequestTimeout);
            // Writes into whichever model is current, and a failure empties the list; a later
            // UpdateCloudAPIKEYAccelerateInfo replaces the whole model and with it this list.
            _CloudAPIKEYAccelerateInfo.ValidModels = (err.Code == RespErrorCode.NoError && models?.Models != null) ? models.Models : new List<string>();
        }

        public Task<(RespErrorModel, InvokeConversationTaskModel)> SubmitConversationMessageData(ReqConversationModel req, EnumChattingPageIdx chattingPageIdx, string privateServerHost)
        {
            // An empty privateServerHost sends the message to the cloud host.
            return RequestAsync<InvokeConversationTaskModel>(HttpMethod.Post, privateServerHost, "/api/v1/conversation/submit", req, _RequestTimeout);
        }

        /// <summary>
        /// The handler that ConversationChatSseAsync raises for each event; it replaces the one
        /// set before.
        /// </summary>
        public void SetReceiveSSEventCallback(EventHandler<SSEReceivedMessageEventArgs> callback)
        {
            // Only one handler is kept; after a null, the stream still reads its events but
            // reports none.
            _ReceiveSSEventCallback = callback;
        }

        /// <summary>
        /// Reads the event stream of a submitted conversation until its finish event or its end,
        /// passing each event to the callback. Returns "" or the error text.
        /// </summary>
        public async Task<string> ConversationChatSseAsync(InvokeConversationTaskModel task, EnumChattingPageIdx chattingPageIdx, string privateServerHost)
        {
            var cts = new CancellationTokenSource();
            // Kept in a field so StopChatting can cancel this stream; the next stream replaces the
            // reference.
            _ChattingCts = cts;
            IsChatting = true;
            try
            {
                // Built with NewRequest directly rather than RequestAsync, so no per-request limit
                // applies and only cancellation ends a long reply.
                var request = NewRequest(HttpMethod.Post, privateServerHost, "/api/v1/conversation/sse", task);
                request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("text/event-stream"));
                // ResponseHeadersRead returns once the headers arrive, so the body is read as it
                // streams instead of being buffered to its end.
                using (var response = await _RestHttpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cts.Token))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        return $"conversation stream failed, http status: {(int)response.StatusCode}";
                    }
                    // Cancelling disposes the response, which makes a pending ReadLineAsync fail;
                    // the filtered catch below then treats that as a normal stop.
                    using (cts.Token.Register(response.Dispose))
                    using (var reader = new StreamReader(await response.Content.ReadAsStreamAsync(), Encoding.UTF8))
                    {
                        var lines = new List<string>();
                        string line;
                        // The lines of one event collect until a blank line; for example, 'event:
                        // x', then 'data: {...}', then an empty line gives one parse of two lines.
                        while ((line = await reader.ReadLineAsync()) != null)
                        {
                            if (line.Length > 0)
                            {
                                lines.Add(line);
                                continue;
                            }
                            // Extra blank lines between events are skipped.
                            if (lines.Count == 0)
                            {
                                continue;
                            }
                            var (ok, msg) = RespSSEStreamModel.ParseSSEMsg(lines, out string parseErr);
                            lines.Clear();
                            // A bad event is logged and skipped, and the stream goes on; the lines
                            // were already cleared so they do not join the next event.
                            if (!ok)
                            {
                                _AppLogger.Error(parseErr);
                                continue;
                            }
                            if (msg == null)
                            {
                                continue;
                            }
                            // The finish event also reaches the handler before the loop ends.
                            _ReceiveSSEventCallback?.Invoke(this, new SSEReceivedMessageEventArgs { Response = msg });
                            if (msg.Event == EnumSSEEventName.Finish)
                            {
                                break;
                            }
                        }
                    }
                }
                // Reached after a finish event or when the server closes the stream; both count as
                // success.
                return "";
            }
            catch (Exception ex) when (cts.IsCancellationRequested)
            {
                // Any exception after cancellation, from the send or from reading the disposed
                // response, counts as a stop and returns "".
                _AppLogger.Information("conversation stream stopped: " + ex.Message);
                return "";
            }
            catch (Exception ex)
            {
                // Other failures return their text so the caller can show it.
                _AppLogger.Error(ex, "conversation stream failed");
                return "conversation stream failed: " + ex.Message;
            }
            finally
            {
                IsChatting = false;
            }
        }

        /// <summary>
        /// Asks the server to stop the reply; it then ends the stream. When the server cannot be
        /// asked, the stream is closed here.
        /// </summary>
        public async Task StopChatting(ReqStopChattingModel req, string privateServerHost, TimeSpan timeout)
        {
            // The reply data is ignored; only the code matters.
            var (err, _) = await RequestAsync<object>(HttpMethod.Post, privateServerHost, "/api/v1/conversation/stop", req, timeout);
            if (err.Code != RespErrorCode.NoError)
            {
                _AppLogger.Error($"stop chatting failed, code:{err.Code}, msg:{err.Msg}");
                // The fallback cancels the stream locally, so ConversationChatSseAsync returns "";
                // when the stop request succeeds, the stream is left to end with the server's
                // finish event.
                _ChattingCts?.Cancel();
            }
        }

        private HttpRequestMessage NewRequest(HttpMethod method, string privateServerHost, string path, object body)
        {
            // An empty private host means the cloud host; a given host loses its trailing slash,
            // like the cloud host.
            string host = string.IsNullOrEmpty(privateServerHost) ? _CloudServerHost : privateServerHost.TrimEnd('/');
            var request = new HttpRequestMessage(method, host + path);
            if (!string.IsNullOrEmpty(_AccessToken))
            {
                // The same token also goes to private servers.
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _AccessToken);
            }
            if (body != null)
            {
                // Serialized with Newtonsoft, so the JsonProperty names on the request models
                // apply.
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            }
            return request;
        }

        /// <summary>
        /// Sends one request and reads the service's {code, msg, data} reply, with the error
        /// mapping of PrivateDeployAPI: no connection gives ErrCodeConnectFailed, anything else
        /// unexpected ErrCodeUnknown.
        /// </summary>
        private async Task<(RespErrorModel, T)> RequestAsync<T>(HttpMethod method, string privateServerHost, string path, object body, TimeSpan timeout)
        {
            // Starts as ErrCodeUnknown with its text, so the final return, reached from the
            // generic catch, carries that code.
            var errorModel = new RespErrorModel { Code = RespErrorCode.ErrCodeUnknown };
            errorModel.Msg = RespErrorCodeHelper.GetErrorString(errorModel.Code);
            try
            {
                // The limit comes from a token per request, since the client has none; expiry
                // throws OperationCanceledException.
                using (var cts = new CancellationTokenSource(timeout))
                using (var response = await _RestHttpClient.SendAsync(NewRequest(method, privateServerHost, path, body), cts.Token))
                {
                    // A non-2xx status throws HttpRequestException and is reported below as a
                    // connection failure, not as a service code.
                    response.EnsureSuccessStatusCode();
                    var responseValue = await response.Content.ReadAsStringAsync();
                    var ret = Common.ParseResponse<T>(_AppLogger, responseValue, out var data, out var error);
                    // Three failure cases: a parse error, no envelope, or a service code other
                    // than NoError; the service code is kept when present, else ErrCodeUnknown.
                    if (!string.IsNullOrEmpty(error) || ret == null || ret.Code != RespErrorCode.NoError)
                    {
                        _AppLogger.Error($"{path} failed. Error: {error}");
                        errorModel.Code = ret?.Code ?? RespErrorCode.ErrCodeUnknown;
                        errorModel.Msg = error;
                        return (errorModel, default(T));
                    }
                    errorModel.Code = RespErrorCode.NoError;
                    errorModel.Msg = "success";
                    return (errorModel, data);
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is OperationCanceledException)
            {
                // Timeouts land here too and are reported as ErrCodeConnectFailed.
                _AppLogger.Error($"{path} failed: {e.Message}");
                errorModel.Code = RespErrorCode.ErrCodeConnectFailed;
                errorModel.Msg = RespErrorCodeHelper.GetErrorString(errorModel.Code);
            }
            catch (Exception e)
            {
                // Any other exception keeps the initial ErrCodeUnknown.
                _AppLogger.Error(e, $"{path} failed");
            }
            return (errorModel, default(T));
        }
    }
}
