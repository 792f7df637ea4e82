/*
 * Hosts the main panel of a task pane: it builds the chat service provider and settings manager,
 * applies the language, loads the model settings, embeds the normal chat page and dispatches
 * AI-panel messages to tabs and pages. Incoming messages are filtered by task pane id and routed
 * either here, to the normal chat page or through the navigation service to a page it shows in the
 * navigation tab. Model choice lives in _UsedLLMModelSettings, filled by SyncCloudLLModelSetting
 * then ReLoadUsedLLMModelSetting, and read by GetRequestLLMModelData and
 * GetSelectedLLMModelShowInfo. Login and the settings dialog both reload those settings and then
 * refresh the pages.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using HandyControl.Controls;
using Newtonsoft.Json;
using CyroTra.ChatUI;
using CyroTra.Controls;
using CyroTra.Pages;
using CyroTra.Services;
using CyroTra.Views;
using MessageBox = System.Windows.MessageBox;
using UserControl = System.Windows.Controls.UserControl;


namespace CyroTra
{
    /// <summary>
    /// MainWindowUI.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindowUI : UserControl
    {
        /// <summary>
        /// Shared application context; supplies the logger, INI access, language and add-in version
        /// used throughout.
        /// </summary>
        private readonly AppBaseCtx _AppCtx;
        private readonly Serilog.ILogger _AppLogger;
        private readonly IniOperations _IniOp;
        private readonly UserManager _UserMgr;
        private readonly ExtendManager _ExtMgr;
        /// <summary>
        /// Created per panel in the constructor; reads app settings and the user's per-channel
        /// model settings and API keys.
        /// </summary>
        public readonly AppSettingsManager SettingsMgr;
        /// <summary>
        /// Drives MainFrame for the secondary pages shown in the navigation tab; MainFrame is
        /// assigned at the end of the constructor.
        /// </summary>
        public readonly NavigationService UiNavService;
        private readonly ChatUI.ChatServiceProvider _ChatServiceProvider;
        /// <summary>
        /// Pane id compared with each incoming message so a panel only reacts to messages addressed
        /// to its own task pane.
        /// </summary>
        private readonly string _TaskPaneID;
        private readonly NormalChatPage _NormalChatPage;

        /// <summary>
        /// Model data per chat channel plus the private server host; rewritten whole by
        /// ReLoadUsedLLMModelSetting, so readers see either the loaded model or fresh empty data.
        /// </summary>
        private UsedLLMModelSetting _UsedLLMModelSettings { get; set; } = new UsedLLMModelSetting();

        /// <summary>
        /// Bound as DataContext in the constructor; its HeadTitle is changed when a navigation page
        /// is shown.
        /// </summary>
        private readonly MainWindowUIViewModel _MainVM = new MainWindowUIViewModel();
        
        /// <summary>
        /// Construction order matters: settings and language come first, the shared LLM config is
        /// refreshed before the model settings are synced and reloaded, and only then is the normal
        /// chat page created and the message handler attached.
        /// </summary>
        public MainWindowUI(AppServiceProvider appService, string localConversationName, IntPtr hWnd, string taskPanelId)
        {
            _ChatServiceProvider = new ChatUI.ChatServiceProvider(appService, localConversationName, hWnd);
            _AppCtx = appService.AppCtx;
            _AppLogger = _AppCtx.AppLogger;
            _IniOp = _AppCtx.IniOp;
            _UserMgr = appService.UserManager;
            _ExtMgr = appService.ExtendManager;
            SettingsMgr = new AppSettingsManager(_AppCtx, this._AppLogger, this._IniOp);
            _TaskPaneID = taskPanelId;
            UiNavService = new NavigationService();
            
            // Controls from the XAML exist only after this call, so everything that touches
            // MainTabControl, frames or tab items comes later.
            this.InitializeComponent();
            // Set the language
            string language = _AppCtx.AppLanguage;
            WPFCommon.ReloadLang(this, language);
            // Setting both cultures on the current thread makes later Properties.Resources lookups
            // and formatting follow the app language, not the OS language.
            System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo(language);
            System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo(language);
                                                            
            
            SettingsMgr.ReadAppSettings();
            this.DataContext = _MainVM;
            _ChatServiceProvider.MainPage = this;

            // Refreshes the user's LLM platform/model catalogue, which both following calls read
            // through _UserMgr.LLMConfigs.
            _UserMgr.UpdateLocalLLMConfig();
            // Runs before the reload because it may write a default cloud model into the user
            // settings, which ReLoadUsedLLMModelSetting then reads back.
            this.SyncCloudLLModelSetting();
            this.ReLoadUsedLLMModelSetting();

            this._NormalChatPage = new NormalChatPage(_ChatServiceProvider);
            this.NormalChatPageParent.Content = this._NormalChatPage;
            UiNavService.MainFrame = this.MainFrame;
            // Subscription to a provider-level event; the Unloaded handler below removes it so an
            // unloaded panel stops receiving pane messages.
            _ChatServiceProvider.AppServicePv.AIPanelMessageReceived += OnAIPanelMessageReceived;
            this.Unloaded += (s, e) =>
            {
                _ChatServiceProvider.AppServicePv.AIPanelMessageReceived -= OnAIPanelMessageReceived;
            };
        }

        /// <summary>
        /// Entry point for messages sent to the AI panel. Null messages and those for another pane
        /// are ignored; the target page index picks the handler, and unknown indexes are dropped.
        /// Exceptions are caught and logged here.
        /// </summary>
        private void OnAIPanelMessageReceived(FuncIdChatSendToAIPanelArgs args)
        {
            try
            {
                if (args == null)
                {
                    return;
                }

                if (args.TaskPaneID != this._TaskPaneID)
                {
                    return;
                }

                switch (args.NavPageIdx)
                {
                    case EnumNavPageIdx.MainWindowIdx:
                        {
                            // Messages for the main window itself go to the local dispatcher,
                            // which handles only the settings dialog request.
                            AIPanelMessageDispatcher(args);
                        }
                        break;
                    case EnumNavPageIdx.NormalChatIdx:
                        {
                            // The chat tab is selected first so the normal chat page is on screen
                            // when it handles the message.
                            this.MainTabControl.SelectedItem = this.ChatTabItem;
                            this._NormalChatPage.AIPanelMessageDispatcher(args);
                        }
                        break;
                    case EnumNavPageIdx.WritingSquareIdx:
                        {
                            // Writing pages only navigate; unlike the layout cases no message
                            // payload is forwarded.
                            this.SetNavTabItemStatus(Properties.Resources.WritingChatTitle, true);
                            UiNavService.Navigate(EnumNavPageIdx.WritingSquareIdx, this._ChatServiceProvider);
                        }
                        break;
                    case EnumNavPageIdx.FastLayoutIdx:
                        {
                            this.SetNavTabItemStatus(Properties.Resources.FastLayoutTitle, true);
                            UiNavService.Navigate(EnumNavPageIdx.FastLayoutIdx, this._ChatServiceProvider);
                            // Navigation happens before dispatch so the target page is the active
                            // one in the navigation service when the message arrives.
                            UiNavService.AIPanelMessageDispatcher(EnumNavPageIdx.FastLayoutIdx, args);
                        }
                        break;
                    case EnumNavPageIdx.FastLayoutIdxV2:
                        {
                            this.SetNavTabItemStatus(Properties.Resources.FastLayoutTitle, true);
                            UiNavService.Navigate(EnumNavPageIdx.FastLayoutIdxV2, this._ChatServiceProvider);
                            UiNavService.AIPanelMessageDispatcher(EnumNavPageIdx.FastLayoutIdxV2, args);
                        }
                        break;
                    case EnumNavPageIdx.LayoutChatIdx:
                        {
                            this.SetNavTabItemStatus(Properties.Resources.LayoutChatTitle, true);
                            UiNavService.Navigate(EnumNavPageIdx.LayoutChatIdx, this._ChatServiceProvider);
                            UiNavService.AIPanelMessageDispatcher(EnumNavPageIdx.LayoutChatIdx, args);
                        }
                        break;
                    // Layout square shares the layout chat title but is a separate page index in
                    // the navigation service.
                    case EnumNavPageIdx.LayoutSquareIdx:
                        {
                            this.SetNavTabItemStatus(Properties.Resources.LayoutChatTitle, true);
                            UiNavService.Navigate(EnumNavPageIdx.LayoutSquareIdx, this._ChatServiceProvider);
                            UiNavService.AIPanelMessageDispatcher(EnumNavPageIdx.LayoutSquareIdx, args);
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// Shows or hides the navigation tab and selects it or the chat tab. An empty or null title
        /// keeps the current header, which is how CloseTabItem_Click hides the tab without clearing
        /// the title.
        /// </summary>
        private void SetNavTabItemStatus(string title, bool isActive)
        {
            if (!string.IsNullOrEmpty(title))
            {
                this._MainVM.HeadTitle = title;
            }
            if (isActive)
            {
                this.NavTabItem.Visibility = Visibility.Visible;
                // The item list is refreshed and laid out after the visibility change and before
                // selection, so the selection is applied to the updated tab items.
                this.MainTabControl.Items.Refresh();
                this.MainTabControl.UpdateLayout();
                this.MainTabControl.SelectedItem = this.NavTabItem;
                return;
            }
            this.NavTabItem.Visibility = Visibility.Collapsed;
            this.MainTabControl.Items.Refresh();
            this.MainTabControl.UpdateLayout();
            this.MainTabControl.SelectedItem = this.ChatTabItem;
        }

        /// <summary>
        /// Walks every function in the message and acts only on ShowSettingDialog; other function
        /// ids are skipped. Null or empty lists return at once, and an exception from any entry
        /// ends the loop and is logged.
        /// </summary>
        private void AIPanelMessageDispatcher(FuncIdChatSendToAIPanelArgs args)
        {
            try
            {
                var functions = args.InvokeAIPanelFunctions;
                if (functions == null || functions.Count < 1)
                {
                    return;
                }

                foreach (var func in functions)
                {
                    if (func == null)
                    {
                        continue;
                    }
                    
                    if (func.FuncId == AIPanel_FUNCTION_ID.ShowSettingDialog)
                    {
                        if (func.Args != null)
                        {
                            // The page_index argument is cast straight to the enum; a value
                            // outside the enum, say 99, fails IsDefined and falls through to the
                            // General page.
                            var pageIdx = (EnumSettingPageIdx)(func.Args["page_index"].ArgValue);
                            if (Enum.IsDefined(typeof(EnumSettingPageIdx), pageIdx))
                            {
                                this.OpenSettingsWindow(pageIdx);
                                // Continue skips the General fallback once a valid page was
                                // opened.
                                continue;
                            }
                        }
                        // Reached when the function carries no arguments or an undefined page
                        // index.
                        this.OpenSettingsWindow(EnumSettingPageIdx.General);
                    }
                }
            }
            catch (Exception ex)
            {                        
                this._AppLogger.Error(ex, "main window panel message dispatcher exception.");
            }
        }

        /// <summary>
        /// Opens the login control as a modal dialog and, after it closes, re-checks the user,
        /// resyncs and reloads the model settings and refreshes the pages as if the LLM setting had
        /// changed.
        /// </summary>
        public void ShowLoginDialog()
        {
            // The title and size are assigned defaults here and then set again below; only the
            // later values reach the dialog.
            string dialogTitle = "";
            int width = 300;
            int height = 300;

            var control = new WeChatLogin(this._ChatServiceProvider.AppServicePv);
            

            dialogTitle = Properties.Resources.WeChatLoginTitle;
            width = 300;
            height = 300;

            var winDialog = new CustomDialogWindow(control, this._ChatServiceProvider.ParentHWnd)
            {
                Title = dialogTitle,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                WindowStyle = WindowStyle.ToolWindow,
                Width = width,
                Height = height
            };

            // ShowDialog blocks until the login window closes, so the follow-up work only starts
            // after the user has finished with it.
            winDialog.ShowDialog();

            // The follow-up is started with Task.Run and not awaited, so ShowLoginDialog returns
            // before the user info and model settings have been refreshed.
            Task.Run(async () =>
            {
                await IsUserAuth();
                this.SyncCloudLLModelSetting();
                this.ReLoadUsedLLMModelSetting();

                var data = new SettingChangedEventArgs()
                {
                    EventType = EnumSettingChangedType.LLMSettingChanged,
                    Data = null
                };
                // A LLMSettingChanged event with null data lets every page update its model
                // display the same way a settings-dialog change does.
                this.RefreshPageUIAsync(data);
            });
            
        }
                

        /// <summary>
        /// Loads user info for the add-in version, posts the logged-in events and updates the
        /// knowledge button, then reports the user manager's login flag. Any exception is logged
        /// and yields false.
        /// </summary>
        public async Task<bool> IsUserAuth()
        {
            bool isAuth = false;
            try
            {
                await _UserMgr.InitUserInfo(this._AppCtx.AddinVersion);
                _AppLogger.Information("call get worker config");
                await _UserMgr.LoggedPostEvents();

                // Runs after user info is loaded because the button state depends on the refreshed
                // user.
                await this._NormalChatPage.RefKnowledgeBtnVisibleAsync();

                isAuth = _UserMgr.IsUserLoggin;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "invoke check auth exception.");
            }
            return isAuth;
        }

        /// <summary>
        /// Reapplies the language, builds the settings control at the requested page and shows it
        /// modally. Setting changes are pushed to the pages while the dialog is still open.
        /// </summary>
        public void OpenSettingsWindow(EnumSettingPageIdx pageIdx)
        {
            // Set the language
            string language = _AppCtx.AppLanguage;
            WPFCommon.ReloadLang(this, language);
            System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo(language);
            System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo(language);

            var dlgCtx = new AppSettingsDlgContext() {UserMgr = this._UserMgr, ExtMgr = this._ExtMgr};
            var settingsControl = new AppSettingsControl(_AppCtx, _AppLogger, dlgCtx);
            // For an LLM change the model settings are reloaded before the refresh, so pages read
            // the new model; every change, including a null one, triggers the refresh and a
            // language update in the user manager.
            settingsControl.SettingChanged += (s, settingArgs) =>
            {
                if (settingArgs != null)
                {
                    if (settingArgs.EventType == EnumSettingChangedType.LLMSettingChanged)
                    {
                        this.ReLoadUsedLLMModelSetting();
                    }
                }
                this.RefreshPageUIAsync(settingArgs);
                this._UserMgr.UpdateLanguage();
            };
            settingsControl.SwitchTabItem(pageIdx);
            var dlg = new CustomDialogWindow(settingsControl, this._ChatServiceProvider.ParentHWnd)
            {
                Title = Properties.Resources.Setting,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStyle = WindowStyle.ToolWindow,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            // Closing tears down the settings control; Loaded forwards the window's load to it so
            // it can finish setting up once the window exists.
            dlg.Closing += (s, e) => { settingsControl.UninitAppSettingDlg(); };
            dlg.Loaded += settingsControl.Window_Loaded;
            dlg.ShowDialog();
        }

        /// <summary>
        /// Fans the change out to the normal chat page and to the writing and layout chat pages
        /// held by the navigation service, then, for a language change, reloads this control's
        /// strings and thread cultures. Any other data is only forwarded.
        /// </summary>
        private void RefreshPageUIAsync(object data)
        {
            
            this._NormalChatPage.RefreshPageUIAsync(data);
            this.UiNavService.RefreshPageUIAsync(EnumNavPageIdx.WritingChatIdx, data);
            this.UiNavService.RefreshPageUIAsync(EnumNavPageIdx.LayoutChatIdx, data);

            try
            {
                // Data may be null or a non-settings object (the login path passes the args, the
                // settings path may pass null), so the cast uses as and is checked.
                var settingArgs = data as SettingChangedEventArgs;
                if (settingArgs != null && settingArgs.EventType == EnumSettingChangedType.LanguageChanged)
                {
                    string language = _AppCtx.AppLanguage;
                    WPFCommon.ReloadLang(this, language);
                    System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo(language);
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo(language);
                    
                }
            }
            catch (Exception ex) {this._AppCtx.AppLogger.Error(ex, "RefreshPageUIAsync failed"); }
        }

        /// <summary>
        /// Builds the model request for a chat channel. The three chat channels use the loaded
        /// per-channel settings; any other channel uses the catalogue's default cloud model.
        /// Returns an empty message with data on success, or a localized error message with null.
        /// </summary>
        public (string retMsg, ReqLLMModelData llmModelData) GetRequestLLMModelData(EnumChattingPageIdx channelIdx)
        {
            string retMsg;
            ReqLLMModelData requestLLMData = null;
            try
            {
                bool isLocalLLMRequest = false;
                ReqLLMModelData usedLLMData = new ReqLLMModelData();
                LLMPlatformsModelsDefines localLLMConfigs = _UserMgr.LLMConfigs;
                // Only the three chat channels mark the request as local, which later allows a
                // private server host to be attached.
                switch (channelIdx)
                {
                    case EnumChattingPageIdx.NormalChatting:
                        usedLLMData = this._UsedLLMModelSettings.NormalChatModelData;
                        isLocalLLMRequest = true;
                        break;
                    case EnumChattingPageIdx.WritingChatting:
                        usedLLMData = this._UsedLLMModelSettings.WritingModelData;
                        isLocalLLMRequest = true;
                        break;
                    case EnumChattingPageIdx.LayoutChatting:
                        usedLLMData = this._UsedLLMModelSettings.LayoutModelData;
                        isLocalLLMRequest = true;
                        break;
                    default:
                    {
                        int platformId;
                        string modelName;
                        // If the catalogue has no default cloud model the request fails before any
                        // data is built.
                        if (!localLLMConfigs.CloudLLMParseDefaultModel(1, out platformId, out modelName))
                        {                                    
                            retMsg = Properties.Resources.RequestLLMModelDataFailed;
                            return (retMsg, null);
                        }

                        usedLLMData = new ReqLLMModelData()
                        {
                            PlatformId = platformId,
                            ModelName = modelName,
                            ApiKeyRequired = false,
                            AccessMethod = "cloud",
                            RequestTokenLimit = 131072,
                            Salt = "",
                            ApiKey = "",
                            ApiSecret = "",
                            AppId = "",
                            Endpoint = "",
                            ApiChatPath = ""
                        };
                        var platformModel = localLLMConfigs.GetAccessMethodItemDef("cloud", platformId, modelName);
                        if ((platformModel != null) && (platformModel.RequestTokenLimit > 0))
                        {
                            usedLLMData.RequestTokenLimit = platformModel.RequestTokenLimit;
                        }
                    }
                        break;
                }
                
                // Rejects any model whose platform id is not positive, which covers channels whose
                // settings were left as fresh data because nothing could be loaded.
                if (usedLLMData.PlatformId <= 0)
                {                         
                    retMsg = Properties.Resources.RequestLLMModelDataFailed;
                    requestLLMData = null;
                    return (retMsg, requestLLMData);
                }
                string keySalt = "";
                string encrptApiKey = "";
                string encrptApiSecret = "";
                string encrptAppId = "";
                string encrptEndpoint = "";
                string encrptApiChatPath = "";
                // Only models flagged as needing a key get one; a required key that is empty stops
                // the request with the key-required message.
                if (usedLLMData.ApiKeyRequired)
                {
                    if (string.IsNullOrEmpty(usedLLMData.ApiKey))
                    {                        
                        retMsg = Properties.Resources.ModelAPIKeyRequired;
                        requestLLMData = null;
                        return (retMsg, requestLLMData);
                    }
                    (keySalt, encrptApiKey) = this.EncryptAPIKey(usedLLMData.ApiKey);
                }

                // The platform's field list decides which optional fields are sent; they are added
                // only when the returned validName is empty.
                var (platformFields, validName) =
                    localLLMConfigs.GetAccessMethodPlatformFields(usedLLMData.AccessMethod,
                        usedLLMData.PlatformId, true);
                
                List<string> fieldNames = platformFields;
                if (string.IsNullOrEmpty(validName))
                {
                    if (fieldNames.Contains("app_id") && !string.IsNullOrEmpty(usedLLMData.AppId))
                    {
                        // Optional fields are UTF-8 bytes turned into Base64 and are sent only
                        // when the platform lists the field and a value is set; otherwise they
                        // stay empty.
                        encrptAppId = Convert.ToBase64String(Encoding.UTF8.GetBytes(usedLLMData.AppId));
                    }
                    if (fieldNames.Contains("api_secret") && !string.IsNullOrEmpty(usedLLMData.ApiSecret))
                    {
                        encrptApiSecret = Convert.ToBase64String(Encoding.UTF8.GetBytes(usedLLMData.ApiSecret));
                    }
                    if (fieldNames.Contains("endpoint") && !string.IsNullOrEmpty(usedLLMData.Endpoint))
                    {
                        encrptEndpoint = Convert.ToBase64String(Encoding.UTF8.GetBytes(usedLLMData.Endpoint));
                    }
                    if (fieldNames.Contains("api_chat_path") && !string.IsNullOrEmpty(usedLLMData.ApiChatPath))
                    {
                        encrptApiChatPath = Convert.ToBase64String(Encoding.UTF8.GetBytes(usedLLMData.ApiChatPath));
                    }
                }
                // Limits under 4096 are treated as unset: 2048 becomes 131072, while 8192 is kept
                // as 8192.
                int requestTokenLimit = usedLLMData.RequestTokenLimit < 4096 ? 131072 : usedLLMData.RequestTokenLimit;
                requestLLMData = new ReqLLMModelData
                {
                    PlatformId = usedLLMData.PlatformId,
                    BasePlatformId = usedLLMData.BasePlatformId,
                    ModelName = usedLLMData.ModelName,
                    RequestTokenLimit = requestTokenLimit,                        
                    ApiKeyRequired = usedLLMData.ApiKeyRequired,
                    AccessMethod = usedLLMData.AccessMethod,
                    Salt = keySalt,
                    ApiKey = encrptApiKey,
                    ApiSecret = encrptApiSecret,
                    AppId = encrptAppId,
                    Endpoint = encrptEndpoint,
                    ApiChatPath = encrptApiChatPath
                };
                // A private server host is attached only to non-cloud models on the chat channels;
                // with no host configured the request fails with the host-not-set message.
                if ((usedLLMData.AccessMethod != "cloud") & isLocalLLMRequest)
                {
                    string privateServerHost = LocalServerChecker.GetPrivateServerHost();
                    if (string.IsNullOrEmpty(privateServerHost))
                    {                                
                        retMsg = Properties.Resources.LLMServerHostNotSet;
                        requestLLMData = null;
                        return (retMsg,requestLLMData);
                    }
                    requestLLMData.LLMPrivateServerHost = privateServerHost;
                }

                // An empty message marks success for callers, which pair it with the built data.
                retMsg = "";
            }
            catch (Exception ex)
            {                        
                // Any exception is logged and turned into the generic failure message with null
                // data.
                this._AppLogger.Error(ex, "GetRequestLLMModelData error");
                retMsg = Properties.Resources.RequestLLMModelDataFailed;
                requestLLMData = null;
            }
            return (retMsg,requestLLMData);
        }
        
        /// <summary>
        /// Builds a 16-byte AES key from the add-in version's UTF-8 bytes followed by random bytes,
        /// encrypts the key with it and returns the random part as Base64 salt. Example: a 7-byte
        /// version leaves 9 random bytes, so the salt decodes to 9 bytes and fills key bytes 7 to
        /// 15.
        /// </summary>
        private (string keysalt, string ecrptApiKey) EncryptAPIKey(string apiKey)
        {
            string keySalt = "";
            string encryptedApiKey = "";
            try
            {
                var versionBytes = Encoding.UTF8.GetBytes(this._AppCtx.AddinVersion);
                var keyBytes = new byte[16];
                // If the version is longer than 16 bytes the copy throws; the catch logs it and
                // both returned strings stay empty.
                Array.Copy(versionBytes, 0, keyBytes, 0, versionBytes.Length);
                int padding = keyBytes.Length - versionBytes.Length;
                var randomBytes = new byte[padding];
                using (var rng = RandomNumberGenerator.Create())
                {
                    rng.GetBytes(randomBytes);
                }
                // The random bytes go right after the version bytes, since 16 - padding equals the
                // version length.
                Array.Copy(randomBytes, 0, keyBytes, 16 - padding, padding);
                // Only the random part is returned; whoever rebuilds the key needs the same
                // version string plus this salt.
                keySalt = Convert.ToBase64String(randomBytes);
                encryptedApiKey = AesEncryption.Encrypt(Encoding.UTF8.GetBytes(apiKey), keyBytes, AESEncryptionHelper.IV);
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "EncryptAPIKey error");
            }
            return (keysalt: keySalt, ecrptApiKey: encryptedApiKey);
        }

        /// <summary>
        /// Loads the user's normal_chat model, fills its credentials from the stored API key record
        /// according to the platform's field list, and applies it to all three channels; if nothing
        /// usable loads, each channel gets fresh model data. Missing LLM config returns early and
        /// leaves the current settings unchanged.
        /// </summary>
        public void ReLoadUsedLLMModelSetting()
        {
            try
            {
                ReqLLMModelData llmModelData = null;
                var localLLMConfigs = this._UserMgr?.LLMConfigs;
                if (localLLMConfigs == null)
                {
                    this._AppLogger.Error("server llm models config is empty.");
                    return;
                }

                this.SettingsMgr.ReadUserLLMSettings(out var llmSettingsItems);
                
                if (llmSettingsItems != null && llmSettingsItems.Count > 0)
                {
                    if (llmSettingsItems.TryGetValue("normal_chat", out var reqData))
                    {
                        llmModelData = reqData;
                        // The saved model is used only if the catalogue still knows its access
                        // method and platform; otherwise llmModelData remains the saved object
                        // without credentials filled in.
                        if ((llmModelData != null) && (localLLMConfigs.GetAccessMethodPlatformModels(llmModelData.AccessMethod, llmModelData.PlatformId) != null))
                        {
                        
                            var (platformFields, validName) =
                                localLLMConfigs.GetAccessMethodPlatformFields(llmModelData.AccessMethod,
                                    llmModelData.PlatformId, true);
                            List<string> fieldNames = platformFields;
                            if (string.IsNullOrEmpty(validName))
                            {
                                // Credentials are read only when the field lookup gives an empty
                                // validName, and copied only when ReadLLMApiKey returns no error
                                // message.
                                var (retMsg, apiKeyModel) = this.SettingsMgr.ReadLLMApiKey(llmModelData.AccessMethod, llmModelData.PlatformId);
                                if (string.IsNullOrEmpty(retMsg))
                                {
                                    if (fieldNames.Contains("api_key"))
                                    {
                                        llmModelData.ApiKey = apiKeyModel.ApiKey;
                                    }
                                    if (fieldNames.Contains("app_id"))
                                    {
                                        llmModelData.AppId = apiKeyModel.AppId;
                                    }
                                    if (fieldNames.Contains("api_secret"))
                                    {
                                        llmModelData.ApiSecret = apiKeyModel.ApiSecret;
                                    }
                                    if (fieldNames.Contains("endpoint"))
                                    {
                                        llmModelData.Endpoint = apiKeyModel.Endpoint;
                                    }
                                    if (fieldNames.Contains("api_chat_path"))
                                    {
                                        llmModelData.ApiChatPath = apiKeyModel.ApiChatPath;
                                    }
                                }
                            
                            }
                        }
                    }
                }
                

                // A model that needs a key but has none is dropped, so channels fall back to fresh
                // data and GetRequestLLMModelData later rejects them by platform id.
                if ((llmModelData != null) && (llmModelData.ApiKeyRequired == true) && string.IsNullOrEmpty(llmModelData.ApiKey))
                {
                    llmModelData = null;
                }
                
                // The private server host comes from the LLMSettings section of the INI file,
                // defaulting to empty, and is stored in both branches below.
                string privateServerHost = this._IniOp.ReadString("LLMSettings",
                    "PrivateServerHost", string.Empty);
                
                // cannot load, use default model settings
                if (llmModelData == null)
                {
                    this._UsedLLMModelSettings.NormalChatModelData = new ReqLLMModelData();
                    this._UsedLLMModelSettings.WritingModelData = new ReqLLMModelData();
                    this._UsedLLMModelSettings.LayoutModelData = new ReqLLMModelData();
                    this._UsedLLMModelSettings.PrivateServerHost = privateServerHost;
                    return;
                }
                
                // All three channels get the same object, so a later change to one channel's data
                // is seen by the others.
                this._UsedLLMModelSettings.NormalChatModelData = llmModelData;
                this._UsedLLMModelSettings.WritingModelData = llmModelData;
                this._UsedLLMModelSettings.LayoutModelData = llmModelData;
                this._UsedLLMModelSettings.PrivateServerHost = privateServerHost;
            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex.StackTrace, "load local ll model setting failed.");
            }
        }

        /// <summary>
        /// Records the catalogue's default cloud model and, when the saved normal_chat model's
        /// platform is unknown to the catalogue, overwrites the saved normal_chat and writing
        /// entries with that default. It returns early, with a logged error, if the config or
        /// default model is missing.
        /// </summary>
        public void SyncCloudLLModelSetting()
        {
            try
            {
                var localLLMConfigs = this._UserMgr?.LLMConfigs;
                if (localLLMConfigs == null)
                {
                    this._AppLogger.Error("server llm models config is empty.");
                    return;
                }
                int modelPlatformId;
                string modelName;
                if (!localLLMConfigs.CloudLLMParseDefaultModel(1, out modelPlatformId, out modelName))
                {
                    this._AppLogger.Error("server llm models default model is empty.");
                    return;
                }
                
                // ModelDefaults is replaced, not merged, and holds only the one default platform
                // and model.
                this._UsedLLMModelSettings.ModelDefaults =
                    new Dictionary<int, string>() {{modelPlatformId, modelName}};

                ReqLLMModelData usedLlmModelData = new ReqLLMModelData();
                // If the user settings cannot be read, the fresh data here is what gets checked
                // against the catalogue below.
                if (this.SettingsMgr.ReadUserLLMSettings(out var llmSettingsItems))
                {
                    usedLlmModelData = llmSettingsItems["normal_chat"];
                }
                
                // A null lookup means the saved access method and platform are not in the
                // catalogue, so the default cloud model is saved in their place.
                if (null == localLLMConfigs.GetAccessMethodPlatformModels(usedLlmModelData.AccessMethod, usedLlmModelData.PlatformId))
                {
                    this._AppLogger.Information("platform is invalid, replace to default.");
                    // The default needs no key and uses cloud access, so it passes
                    // GetRequestLLMModelData without credentials.
                    usedLlmModelData = new ReqLLMModelData()
                        {PlatformId = modelPlatformId, ModelName = modelName, AccessMethod = "cloud", ApiKeyRequired = false};
                    var llmSettings = new Dictionary<string, ReqLLMModelData>()
                    {
                        {"normal_chat", usedLlmModelData},
                        {"writing", usedLlmModelData}
                    };
                    this.SettingsMgr.WriteUserLLMSettings(llmSettings);
                }
            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex.StackTrace, "init ll model setting failed.");
            }
        }

        /// <summary>
        /// Builds the display info for the three channels. The access method label and platform
        /// title come from the normal chat model only and are shared by all three entries; model
        /// titles and token limits come from each channel's data, replaced by the catalogue entry
        /// when it has a title.
        /// </summary>
        public SelectedLLMShowInfo GetSelectedLLMModelShowInfo()
        {
            string accessMethod = Properties.Resources.LLMAccessMethods_Cloud;
            string platformTitle = "";
            
            LLMPlatformsModelsDefines localLLMConfigs = this._UserMgr.LLMConfigs;
            // With no LLM config the platform title becomes null.
            platformTitle = localLLMConfigs?.GetAccessMethodPlatformTitle(_UsedLLMModelSettings.NormalChatModelData.AccessMethod, _UsedLLMModelSettings.NormalChatModelData.PlatformId);

            // An access method outside the three known values keeps the cloud label set above.
            switch (this._UsedLLMModelSettings.NormalChatModelData.AccessMethod)
            {
                case "cloud":
                {
                    accessMethod = Properties.Resources.LLMAccessMethods_Cloud;
                }
                    break;
                case "local-apikey":
                {
                    accessMethod = Properties.Resources.LLMAccessMethods_LocalAPIKey;
                }
                    break;
                case "local-llm":
                {
                    accessMethod = Properties.Resources.LLMAccessMethods_LocalLLM;
                }
                    break;
            }
                        
            string normalChattingModelTitle = this._UsedLLMModelSettings.NormalChatModelData.ModelName;
            int inputLimitLength = this._UsedLLMModelSettings.NormalChatModelData.RequestTokenLimit;

            string writingChattingModelTitle = this._UsedLLMModelSettings.WritingModelData.ModelName;
            int writingChatInputLimit = this._UsedLLMModelSettings.WritingModelData.RequestTokenLimit;
            
            string layoutChattingModelTitle = this._UsedLLMModelSettings.LayoutModelData.ModelName;
            int layoutChatInputLimit = this._UsedLLMModelSettings.LayoutModelData.RequestTokenLimit;
            
            if (localLLMConfigs != null)
            {
                var itemDef = localLLMConfigs.GetAccessMethodItemDef(_UsedLLMModelSettings.NormalChatModelData.AccessMethod, _UsedLLMModelSettings.NormalChatModelData.PlatformId, normalChattingModelTitle);
                // Title and limit are replaced together, so a catalogue entry with a title also
                // supplies the limit shown, even if it differs from the saved one.
                if (!string.IsNullOrEmpty(itemDef?.Title))
                {
                    normalChattingModelTitle = itemDef.Title;
                    inputLimitLength = itemDef.RequestTokenLimit;
                }
                
                itemDef = localLLMConfigs.GetAccessMethodItemDef(_UsedLLMModelSettings.WritingModelData.AccessMethod, _UsedLLMModelSettings.WritingModelData.PlatformId, writingChattingModelTitle);
                if (!string.IsNullOrEmpty(itemDef?.Title))
                {
                    writingChattingModelTitle = itemDef.Title;
                    writingChatInputLimit = itemDef.RequestTokenLimit;
                }

                itemDef = localLLMConfigs.GetAccessMethodItemDef(_UsedLLMModelSettings.WritingModelData.AccessMethod, _UsedLLMModelSettings.WritingModelData.PlatformId, layoutChattingModelTitle);
                if (!string.IsNullOrEmpty(itemDef?.Title))
                {
                    layoutChattingModelTitle = itemDef.Title;
                    layoutChatInputLimit = itemDef.RequestTokenLimit;
                }
            }
            
            var info = new SelectedLLMShowInfo()
            {
                NormalChattingInfo = new ItemSelectedLLMShowInfo()
                {
                    AccessMethod = accessMethod,
                    PlatformTitle = platformTitle,
                    ModelTitle = normalChattingModelTitle,
                    RequestTokenLimit = inputLimitLength
                },
                WritingChattingInfo = new ItemSelectedLLMShowInfo()
                {
                    AccessMethod = accessMethod,
                    PlatformTitle = platformTitle,
                    ModelTitle = writingChattingModelTitle,
                    RequestTokenLimit = writingChatInputLimit
                },
                LayoutChattingInfo = new ItemSelectedLLMShowInfo()
                {
                    AccessMethod = accessMethod,
                    PlatformTitle = platformTitle,
                    ModelTitle = layoutChattingModelTitle,
                    RequestTokenLimit = layoutChatInputLimit
                }
            };
            return info;
        }
                
        /// <summary>
        /// Back and forward move through the navigation service's history for the navigation tab's
        /// frame.
        /// </summary>
        private void GoBackButton_Click(object sender, RoutedEventArgs e)
        {
            this.UiNavService.GoBack();
        }

        private void GoForwardButton_Click(object sender, RoutedEventArgs e)
        {
            this.UiNavService.GoForward();
        }

        /// <summary>
        /// Passing an empty title hides the navigation tab and returns to the chat tab while
        /// keeping the current header text.
        /// </summary>
        private void CloseTabItem_Click(object sender, RoutedEventArgs e)
        {
            this.SetNavTabItemStatus("", false);
        }
    }

    /// <summary>
    /// View model for the panel header; HeadTitle is set through SetField from the base class,
    /// which is shown as the header when a navigation page opens.
    /// </summary>
    public class MainWindowUIViewModel : MyNotifyPropertyChanged
    {
        private string _HeadTitle = "";
        public string HeadTitle
        {
            get => _HeadTitle;
            set { SetField(ref _HeadTitle, value); }
        }
    }
}
