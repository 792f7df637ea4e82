/*
 * Lets the user add a new API-key platform or edit a stored one, with the constructor filling a
 * view model that is bound as DataContext, either with defaults or from the stored platform
 * definition and its API key record. The check button validates the chat completion URL, then on a
 * background task works out the base URL and paths (remote check through the user manager, else
 * local suffix matching) and refreshes the model list from a local server, sending view-model and
 * tip updates through the Dispatcher. Save validates the fields, picks an ID for a new platform,
 * writes the API key and platform records to SQLite, raises PlatformAddedEvent and closes the host
 * window.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Http;
using System.Net.Http;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Threading;
using Newtonsoft.Json;
using System.Windows.Media.Animation;
using System.Threading.Tasks;
using System.Windows.Media.Effects;
using System.Diagnostics;

namespace CyroTra.Controls
{
    /// <summary>
    /// Interaction logic for AddPlatformModels.xaml
    /// </summary>
    public partial class AddPlatformModels : UserControl
    {
        /// <summary>
        /// Lowest ID for a user-created platform: when the stored maximum is below it Save uses it
        /// as is, so a maximum of 120 gives 400, while 400 gives 401 and 405 gives 406.
        /// </summary>
        private const int CUSTOM_PLATFORM_START_ID = 400;
        private readonly AppBaseCtx AppCtx;
        private ILogger _AppLogger;

        private readonly SqliteHelper _SqliteHelper;

        /// <summary>
        /// True when the constructor got no platform definition, so the control adds a platform
        /// rather than editing one.
        /// </summary>
        private readonly bool _IsAddPlatformModels;
        private UserManager _UserMgr { get; set; }
        /// <summary>
        /// Host window, found in the Loaded handler; Save closes it after a successful write and
        /// skips the close while it is still null.
        /// </summary>
        private Window _HWin { get; set; }

        private OpenAIProtocolPlatformViewModel _MainVM = new OpenAIProtocolPlatformViewModel();

        /// <summary>
        /// Chat completion URL as last built by the constructor or by a successful check; Save
        /// compares the edited URL against it and, on a mismatch, asks before splitting the edited
        /// URL itself.
        /// </summary>
        private string _ExpectChatCompletionFullUrl = "";

        /// <summary>
        /// Raised only after both the API key record and the platform record are saved, just before
        /// the host window closes.
        /// </summary>
        public event Action? PlatformAddedEvent;

        public AddPlatformModels(AppBaseCtx appCtx, UserManager userMgr, PlatformDefine platformDefInfo)
        {
            InitializeComponent();
            AppCtx = appCtx;
            _AppLogger = AppCtx.AppLogger!;
            _SqliteHelper = AppCtx.AppDataDBHelper;
            _UserMgr = userMgr;
            string lang = AppCtx.AppLanguage;
            WPFCommon.ReloadLang(this, lang);
            // Both thread cultures follow the app language, so formatting and resource lookups on
            // this thread match the reloaded UI text.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(lang);
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(lang);
            _IsAddPlatformModels = platformDefInfo == null;
            if (_IsAddPlatformModels)
            {
                _MainVM.Clear();
                // A new platform starts with base platform 300 until a remote check supplies
                // another, and the default title gets a twelve-digit timestamp suffix so titles
                // from separate opens differ.
                _MainVM.BasePlatformId = 300;
                _MainVM.PlatformTitle = $"{CyroTra.Properties.Resources.UnnamePlatform}_{System.DateTime.Now.ToString("yyMMddHHmmss")}";
            }
            else
            {
                // Stored key record for this platform under the "local-apikey" access method; when
                // none exists an empty model is used, so the fields below come out blank and fall
                // back to the definition's defaults.
                APIKeyModel? apiKeyMode = _SqliteHelper.GetApiKey(platformDefInfo.Id, "local-apikey").Item2;
                if (apiKeyMode == null)
                {
                    apiKeyMode = new APIKeyModel();
                }
                PlatformModels? apiKeyPlatform = platformDefInfo.AccessMethods.ApiKeyLLM;
                _MainVM.PlatformId = platformDefInfo.Id;
                _MainVM.PlatformTitle = apiKeyPlatform!.Title;
                _MainVM.BasePlatformId = apiKeyPlatform.BasePlatformId;
                _MainVM.ApiKey = apiKeyMode.ApiKey;
                _MainVM.BaseUrl = apiKeyMode.Endpoint;
                _MainVM.ApiChatPath = apiKeyMode.ApiChatPath;
                _MainVM.ListModelsPath = apiKeyMode.ListModelsPath;
                // Stored values win, and the definition's defaults are used only where the stored
                // endpoint or chat path is blank.
                if (string.IsNullOrWhiteSpace(_MainVM.BaseUrl) && !string.IsNullOrWhiteSpace(apiKeyPlatform.DefaultEndpoint))
                {
                    _MainVM.BaseUrl = apiKeyPlatform.DefaultEndpoint;
                }
                if (string.IsNullOrWhiteSpace(_MainVM.ApiChatPath) && !string.IsNullOrWhiteSpace(apiKeyPlatform.ApiChatPath))
                {
                    _MainVM.ApiChatPath = apiKeyPlatform.ApiChatPath;
                }
                // The full URL is plain concatenation of base and chat path; keeping a copy in
                // _ExpectChatCompletionFullUrl lets Save tell whether the user has edited it since
                // loading.
                _MainVM.ChatCompletionFullUrl = _MainVM.BaseUrl + _MainVM.ApiChatPath;
                _ExpectChatCompletionFullUrl = _MainVM.ChatCompletionFullUrl;
                _MainVM.ModelList.Clear();
                foreach (var modelItem in apiKeyPlatform?.Models)
                {
                    // A model ID that appears more than once in the definition is listed once,
                    // with the title of its first occurrence.
                    if (!_MainVM.ModelList.Any(x => x.ModelId == modelItem.Id))
                    {
                        _MainVM.ModelList.Add(new ModelItemViewModel() { ModelId = modelItem.Id, ModelName = modelItem.Title });
                    }
                }
            }

            DataContext = _MainVM;
        }

        /// <summary>
        /// Each check sets errMsg and returns; every exit passes through finally, which re-enables
        /// the button and shows errMsg only when it is non-blank.
        /// </summary>
        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            string errMsg = string.Empty;
            SaveBtn.IsEnabled = false;
            try
            {
                // Checks run in this order and stop at the first failure: title, endpoint, chat
                // path, then at least one model with every model ID non-empty.
                if (string.IsNullOrWhiteSpace(_MainVM.PlatformTitle))
                {
                    errMsg = CyroTra.Properties.Resources.PlatformTitleIsNull;
                    return;
                }
                if (string.IsNullOrWhiteSpace(_MainVM.BaseUrl))
                {
                    errMsg = CyroTra.Properties.Resources.EndpointIsNull;
                    return;
                }
                if (string.IsNullOrWhiteSpace(_MainVM.ApiChatPath))
                {
                    errMsg = CyroTra.Properties.Resources.ApiPathIsEmpty;
                    return;
                }
                if (_MainVM.ModelList.Count == 0 || _MainVM.ModelList.Any(x => string.IsNullOrEmpty(x.ModelId)))
                {
                    errMsg = CyroTra.Properties.Resources.ModelNameIsNull;
                    return;
                }
                List<ModelItem> modelList = new List<ModelItem>();
                // Models are deduplicated by ID keeping the first; the saved title is the ID, not
                // the displayed name, and each gets type "chat" and a fixed request token limit of
                // 131072.
                foreach (var modelItem in _MainVM.ModelList)
                {
                    if (modelItem == null)
                        continue;
                    if (modelList.Find(x => x.Id == modelItem.ModelId) == null)
                    {
                        var name = modelItem.ModelId;
                        modelList.Add(new ModelItem()
                        {
                            Id = modelItem.ModelId,
                            ModelType = "chat",
                            Title = name,
                            RequestTokenLimit = 131072
                    });
                    }

                }
                // A PlatformId of 0 marks a platform not yet saved; an edited platform keeps its
                // ID.
                if (_MainVM.PlatformId == 0)
                {
                    var maxPlatformId = _SqliteHelper.GetLastLLMPlatformId();
                    if (maxPlatformId < CUSTOM_PLATFORM_START_ID)
                    {
                        maxPlatformId = CUSTOM_PLATFORM_START_ID;
                    }
                    else
                    {
                        maxPlatformId += 1;
                    }
                    _MainVM.PlatformId = maxPlatformId;
                }
                var endpoint = _MainVM.BaseUrl?.Trim();
                var apiPath = _MainVM.ApiChatPath?.Trim();
                var apiListModelsPath = _MainVM.ListModelsPath?.Trim();
                // The edited URL is trimmed and trailing slashes removed before comparing, so
                // ".../chat/completions/" matches an expected ".../chat/completions".
                _MainVM.ChatCompletionFullUrl = _MainVM.ChatCompletionFullUrl?.Trim();
                if (string.IsNullOrEmpty(_MainVM.ChatCompletionFullUrl))
                {
                    _MainVM.ChatCompletionFullUrl = "";
                }
                if (_MainVM.ChatCompletionFullUrl.EndsWith("/"))
                {
                    _MainVM.ChatCompletionFullUrl = _MainVM.ChatCompletionFullUrl.TrimEnd('/');
                }
                // A No answer ends the save without an error message because errMsg is still
                // empty; Yes splits the edited URL directly and clears the list-models path, so
                // the saved platform has no dynamic model list.
                if (_MainVM.ChatCompletionFullUrl != _ExpectChatCompletionFullUrl)
                {
                    var ret = System.Windows.MessageBox.Show($"ChatCompletion URL has changed, expected: {_ExpectChatCompletionFullUrl}, but got: {_MainVM.ChatCompletionFullUrl}", "Warning", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning);
                    if (ret == System.Windows.MessageBoxResult.No)
                        return;
                    apiListModelsPath = string.Empty;
                    try
                    {
                        Uri parsedUri = new Uri(_MainVM.ChatCompletionFullUrl);
                        // The scheme, host and port form the endpoint, like the base URL that
                        // comes from a check.
                        endpoint = parsedUri.GetLeftPart(UriPartial.Authority);
                        // PathAndQuery keeps any query string, so "/v1/chat/completions?x=1" is
                        // stored whole as the chat path.
                        apiPath = parsedUri.PathAndQuery;
                    }
                    catch (Exception exp)
                    {
                        errMsg = $"Invalid url, url: {_MainVM.ChatCompletionFullUrl}, error: {exp.Message}";
                        System.Windows.MessageBox.Show(errMsg, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                        return;
                    }
                }
                // Only the API-key access method is filled; the default model is the first
                // deduplicated model, endpoint and chat path are both required and read-only, and
                // IsDynamicModelList is true only while a list-models path remains.
                PlatformDefine customPlatform = new PlatformDefine()
                {
                    Id = _MainVM.PlatformId,
                    CreateorType = EnumPlatformCreatorType.User,
                    Name = $"UserPlatform_{_MainVM.PlatformId}",
                    AccessMethods = new AccessMethods()
                    {
                        CloudLLM = null,
                        LocalLLM = null,
                        ApiKeyLLM = new PlatformModels()
                        {
                            PlatformId = _MainVM.PlatformId,
                            BasePlatformId = _MainVM.BasePlatformId,
                            MinVersion = 0,
                            Title = _MainVM.PlatformTitle,
                            AccessMethod = "local-apikey",
                            DefaultModelId = modelList?.FirstOrDefault()?.Id ?? string.Empty,
                            DefaultEndpoint = endpoint,
                            ApiChatPath = apiPath,
                            ListModelsPath = apiListModelsPath,
                            IsDynamicModelList = !string.IsNullOrEmpty(apiListModelsPath),
                            RequiredFields = new List<string> { "api_key", "endpoint", "api_chat_path" },
                            OptionalFields = new List<string> { },
                            ReadonlyFields = new List<string> { "endpoint", "api_chat_path" },
                            Models = modelList,
                        },
                    }
                };
                APIKeyModel apiKeyInfoModel = new APIKeyModel()
                {
                    ApiKey = _MainVM.ApiKey,
                    ApiSecret = "",
                    AppId = "",
                    Endpoint = endpoint,
                    ApiChatPath = apiPath,
                    ListModelsPath = apiListModelsPath,
                };
                // Both records use the same ID and the "local-apikey" method; the key record is
                // written first, and either failure ends the save with its own message and no
                // event.
                if (!_SqliteHelper.UpInsertApiKey(customPlatform.Id, "local-apikey", apiKeyInfoModel, ""))
                {
                    errMsg = CyroTra.Properties.Resources.SaveApiKeyInfoFailed;
                    return;
                }
                if (!_SqliteHelper.UpInsertLLMPlatform(customPlatform, ""))
                {
                    errMsg = CyroTra.Properties.Resources.SavePlatformInfoFailed;
                    return;
                }
                PlatformAddedEvent?.Invoke();
                _HWin?.Close();
                return;
            }
            catch (Exception)
            {
                    // Any exception thrown in the steps above ends the save here, and finally
                    // shows this resource text.
                    errMsg = CyroTra.Properties.Resources.AddModelItem;
                return;
            }
            finally
            {
                SaveBtn.IsEnabled = true;
                if (!string.IsNullOrWhiteSpace(errMsg))
                {
                    System.Windows.MessageBox.Show(errMsg, "error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                }
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // A control is only in its window's tree once it has loaded, so the parent window is
            // looked up here.
            _HWin = WPFCommon.GetParentWindow(this);
        }

        /// <summary>
        /// Check and Save are switched together, so no save can start while a check is rewriting
        /// the fields.
        /// </summary>
        private void EnableButtons()
        {
            SaveBtn.IsEnabled = true;
            CheckLLMUrlButton.IsEnabled = true;
        }
        private void DisableButtons()
        {
            SaveBtn.IsEnabled = false;
            CheckLLMUrlButton.IsEnabled = false;
        }

        private void CheckLLMUrlButton_Click(object sender, RoutedEventArgs e)
        {
            DisableButtons();
            try
            {
                var message = CyroTra.Properties.Resources.MsgChecking;
                ShowTip(message, false);
                string rawUrl = _MainVM.ChatCompletionFullUrl;
                if (string.IsNullOrWhiteSpace(rawUrl))
                {
                    message = CyroTra.Properties.Resources.MsgLLMProviderUrlIsEmpty;
                    ShowTip(message, true);
                    EnableButtons();
                    return;
                }
                if (!rawUrl.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
                    && !rawUrl.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    message = CyroTra.Properties.Resources.MsgURLNotStartWithHttp;
                    ShowTip(message, true);
                    EnableButtons();
                    return;
                }
                if (rawUrl.Length > 200)
                {
                    message = CyroTra.Properties.Resources.MsgUrlIsTooLang;
                    ShowTip(message, true);
                    EnableButtons();
                    return;
                }
                // The check must finish before the refresh: CheckLLMUrl sets BasePlatformId,
                // BaseUrl and both paths through the blocking Dispatcher.Invoke, and
                // RefreshModelList reads those values to build its request.
                Task.Run(async () =>
                {
                    try
                    {
                        _AppLogger.Information($"Check apikey llm provider URL: {rawUrl}");
                        await CheckLLMUrl(rawUrl);
                        _AppLogger.Information($"Refresh apikey llm provider model list, platformId: {_MainVM.PlatformId}, basePlatfromId: {_MainVM.BasePlatformId}, baseUrl: {_MainVM.BaseUrl}, chat: {_MainVM.ApiChatPath}, list: {_MainVM.ListModelsPath}");
                        await RefreshModelList();
                    }
                    catch (Exception exp)
                    {
                        // An error from either step shows its message in red, and finally still
                        // re-enables the buttons.
                        _AppLogger.Error(exp, $"Check LLM task failed");
                        var errMessage = exp.Message ?? "";
                        this.Dispatcher.Invoke(() =>
                        {
                            ShowTip(errMessage, true);
                        });
                        return;
                    }
                    finally
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            EnableButtons();
                        });
                    }
                });
            }
            catch (Exception exp)
            {
                // Only exceptions raised on the UI thread while preparing the check land here;
                // failures inside the task are handled by its own catch.
                EnableButtons();
                _AppLogger.Error(exp, $"Check LLM provider URL failed");
                var errMessage = exp.Message ?? "";
                ShowTip(errMessage, true);
            }
        }

        /// <summary>
        /// Tries the user manager's remote check first; when that gives no usable answer or throws,
        /// it waits 100 ms and falls back to local suffix matching, then shows a finished or failed
        /// tip.
        /// </summary>
        private async Task CheckLLMUrl(string rawUrl)
        {
            RespErrorModel? resp = null;
            LLMProviderInfo? providerInfo = null;
            string message = "";
            bool isSuccess = false;
            try
            {
                (resp, providerInfo) = await _UserMgr.CheckLLMProviderUrl(rawUrl);
                // Success needs a response, a no-error code and provider info; only this path also
                // replaces BasePlatformId with the provider's platform ID.
                if (resp != null && resp.Code == RespErrorCode.ErrCodeNoError && providerInfo != null)
                {
                    isSuccess = true;
                    _AppLogger.Information($"Cloud check success. baseUrl: {providerInfo.BaseUrl}, chat: {providerInfo.EndpointChatCompletion}, listModels: {providerInfo.EndpointListModels}");
                    string chatCompletionFullUrl = providerInfo.BaseUrl + providerInfo.EndpointChatCompletion;
                    this.Dispatcher.Invoke(() =>
                    {
                        this._MainVM.BasePlatformId = providerInfo.PlatformId;
                        this._MainVM.BaseUrl = providerInfo.BaseUrl;
                        this._MainVM.ApiChatPath = providerInfo.EndpointChatCompletion;
                        this._MainVM.ListModelsPath = providerInfo.EndpointListModels;
                        this._MainVM.ChatCompletionFullUrl = chatCompletionFullUrl;
                        this._ExpectChatCompletionFullUrl = chatCompletionFullUrl;
                    });
                }
                else
                {
                    _AppLogger.Error($"Cloud check failed, err: {resp!.ToString()}");
                }
            }
            catch (Exception exp)
            {
                _AppLogger.Error($"Cloud check exception: {exp.Message}");
            }

            // The local fallback changes only the URL fields, so BasePlatformId keeps its prior
            // value, for example 300 for a new platform.
            if (!isSuccess)
            {
                await Task.Delay(100);
                try
                {
                    CheckUrlLocallly(rawUrl, out string baseUrl, out string endpointListModels, out string endpointChatCompletion);
                    this.Dispatcher.Invoke(() =>
                    {
                        this._MainVM.BaseUrl = baseUrl;
                        this._MainVM.ApiChatPath = endpointChatCompletion;
                        this._MainVM.ListModelsPath = endpointListModels;
                        this._MainVM.ChatCompletionFullUrl = this._MainVM.BaseUrl + this._MainVM.ApiChatPath;
                        // The expected URL is updated too, so saving right after a check does not
                        // bring up the changed-URL prompt.
                        this._ExpectChatCompletionFullUrl = this._MainVM.ChatCompletionFullUrl;
                    });
                    _AppLogger.Information($"Local check success. baseUrl: {baseUrl}, chat: {endpointChatCompletion}, models: {endpointListModels}");
                    isSuccess = true;
                }
                catch (Exception exp)
                {
                    _AppLogger.Error($"Local check exception: {exp.Message}");
                }
            }


            if (isSuccess)
            {
                message = CyroTra.Properties.Resources.MsgLLMProviderUrlCheckFinished;
            }
            else
            {
                message = CyroTra.Properties.Resources.MsgLLMProviderUrlCheckFailed;
            }

            this.Dispatcher.Invoke(() =>
            {
                ShowTip(message, !isSuccess);
            });
        }

        // 仅由本地算法验证，不保证正确性
        public static void CheckUrlLocallly(string rawUrl, out string baseUrl, out string endpointListModels, out string endpointChatCompletion)
        {
            // Trailing slashes are dropped and the first matching suffix is cut off as the base:
            // "X/v1/chat/completions/" gives base "X" with "/v1/chat/completions" and
            // "/v1/models", while "X/api/chat/completions" gives base "X/api" with
            // "/chat/completions" and "/models".
            rawUrl = rawUrl.TrimEnd('/');

            // When no suffix matches, the whole trimmed URL becomes the base and the "/v1" default
            // paths stay.
            baseUrl = rawUrl;
            endpointListModels = "/v1/models";
            endpointChatCompletion = "/v1/chat/completions";

            // Order matters: "/v1/chat/completions" is tried before "/chat/completions", so a URL
            // ending in both keeps "/v1" in the paths rather than in the base; matching ignores
            // case.
            var suffixes = new List<(string suffix, string models, string chat)>
            {
                ("/v1", "/v1/models", "/v1/chat/completions"),
                ("/v1/chat", "/v1/models", "/v1/chat/completions"),
                ("/v1/chat/completions", "/v1/models", "/v1/chat/completions"),
                ("/chat/completions", "/models", "/chat/completions")
            };

            foreach (var (suffix, models, chat) in suffixes)
            {
                if (rawUrl.EndsWith(suffix, StringComparison.OrdinalIgnoreCase))
                {
                    baseUrl = rawUrl.Substring(0, rawUrl.Length - suffix.Length);
                    endpointListModels = models;
                    endpointChatCompletion = chat;
                    return;
                }
            }


        }

        /// <summary>
        /// message holds the tip text; every exit, early returns included, passes through finally,
        /// which shows it in red unless the refresh succeeded.
        /// </summary>
        private async Task RefreshModelList()
        {
            string message = CyroTra.Properties.Resources.MsgRefeshingModelList;
            this.Dispatcher.Invoke(() =>
            {
                ShowTip(message, false);
            });
            bool isSucceed = false;
            try
            {
                int basePlatformId = _MainVM.BasePlatformId;
                // A base platform ID of zero or less stops the refresh before any request is made.
                if (basePlatformId <= 0)
                {
                    message = CyroTra.Properties.Resources.MsgRefeshModelListFailed + $" Invlid base platform id";
                    return;
                }
                ReqGetModelNameInfoModel reqInfo = new ReqGetModelNameInfoModel()
                {
                    PlatformId = _MainVM.PlatformId,
                    BasePlatformId = basePlatformId,
                    Endpoint = _MainVM.BaseUrl,
                    ApiChatPath = _MainVM.ApiChatPath,
                    ListModelsPath = _MainVM.ListModelsPath,
                    ApiKey = _MainVM.ApiKey,
                    ApiSecret = "",
                    AppId = "",
                };
                // A local server host is required, and CheckAndStartServer is awaited before the
                // request is posted to it.
                string? serverHost = LocalServerChecker.GetPrivateServerHost();
                if (string.IsNullOrEmpty(serverHost))
                {
                    message = CyroTra.Properties.Resources.MsgRefeshModelListFailed + $" Local serveice not started.";
                    return;
                }
                await LocalServerChecker.CheckAndStartServer(serverHost, AppCtx.InstallPath);
                var (modlelList, msgResult) = await GetLocalModelNameListFromServer(reqInfo, serverHost);
                // The list is replaced only when at least one name came back, and each name
                // becomes both the model ID and the displayed name, so models typed in by hand are
                // dropped.
                if (modlelList?.Count > 0)
                {
                    isSucceed = true;
                    message = CyroTra.Properties.Resources.MsgRefreshModelListSucceed;
                    this.Dispatcher.Invoke(() =>
                    {
                        _MainVM.ModelList.Clear();
                        foreach (string itemString in modlelList)
                        {
                            _MainVM.ModelList.Add(new ModelItemViewModel() { ModelId = itemString, ModelName = itemString });
                        }
                    });
                }
                else
                {
                    message = CyroTra.Properties.Resources.MsgRefeshModelListFailed + $" {msgResult}";
                }

            }
            catch (Exception exp)
            {
                _AppLogger.Error($"Refresh model list exception: {exp.Message}");
                message = CyroTra.Properties.Resources.MsgRefeshModelListFailed + $" Exception.";
            }
            finally
            {
                this.Dispatcher.Invoke(() =>
                {
                    ShowTip(message, !isSucceed);
                });
            }
        }
        /// <summary>
        /// Posts the request as JSON to serverHost plus "/get_model_name_list_with_auth"; an HTTP
        /// failure, an unparsable response or an error code gives null with the reason, and success
        /// gives the Models list with an empty message.
        /// </summary>
        private async Task<(List<string>? modelNameList, string msgResult)> GetLocalModelNameListFromServer(ReqGetModelNameInfoModel reqInfo, string serverHost)
        {
            List<string> modelNameList = new List<string>();
            string msgResult;
            try
            {
                string url = serverHost + "/get_model_name_list_with_auth";
                HttpClient httpClient = new HttpClient();
                HttpContent content = new StringContent(reqInfo.ToJson(), Encoding.UTF8, "application/json");
                var response = await httpClient.PostAsync(url, content);
                if (!response.IsSuccessStatusCode)
                {
                    msgResult = $"Refresh model list failed, err: {(response.Content != null ? await response.Content.ReadAsStringAsync() : null)}";
                    return (null, msgResult);
                }
                string resultString = await response.Content.ReadAsStringAsync();
                ResponseModel? responseModel = Common.ParseResponse<RespModelListModel>(_AppLogger, resultString, out RespModelListModel respData, out msgResult);
                if (responseModel == null)
                {
                    return (null, msgResult);
                }

                if (responseModel.Code != RespErrorCode.ErrCodeNoError)
                {
                    return (null, msgResult);
                }
                modelNameList = respData.Models;
            }
            catch (Exception e)
            {
                // After an exception the empty list created above is returned with an empty
                // message, which the caller reports as a failure without detail.
                msgResult = $"refresh model list failed.";
                _AppLogger.Error(e.StackTrace);
            }
            return (modelNameList, "");
        }

        /// <summary>
        /// Touches controls, so it must run on the UI thread, which is why background code calls it
        /// through Dispatcher.Invoke; errors show in red, progress and success in blue.
        /// </summary>
        private void ShowTip(string msg, bool isError)
        {
            CheckResultTextBlock.Text = msg;
            CheckResultTextBlock.Foreground = isError ? System.Windows.Media.Brushes.Red : System.Windows.Media.Brushes.Blue;
        }
    }
}
