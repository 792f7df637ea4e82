/*
 * Backs the settings dialog; DataContext is the control itself, so the XAML binds to its four view
 * models. The constructor fills them from the current language, the stored font styles, the
 * encoded prompts in the ini file, and the user manager's model catalogue with the saved
 * normal-chat choice. Picking a platform on the own-key or local tab runs a handler that refills
 * that tab's model list, and for own keys also the shown fields and the stored key. Save writes
 * the model choice first and stops on any problem. Only then are fonts, prompts and language
 * written, events raised and the window closed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Serilog;

namespace CyroTra.Controls
{
    /// <summary>
    /// The settings dialog: language and fonts, the chat model with its access method, and the
    /// writing prompts. Save writes each tab and raises SettingChanged once per kind of change.
    /// </summary>
    public partial class AppSettingsControl : UserControl
    {
        /// <summary>
        /// Access method names in the order of the model tab's inner tabs.
        /// </summary>
        private static readonly string[] AccessMethodNames = { "cloud", "local-apikey", "local-llm" };

        /// <summary>
        /// Prompt keys in the UserCustom ini section, as the ribbon reads them.
        /// </summary>
        private const string CustomPromptSection = "UserCustom";

        private readonly AppBaseCtx _AppCtx;
        private readonly ILogger _AppLogger;
        private readonly AppSettingsDlgContext _DlgCtx;
        private readonly AppSettingsManager _SettingsMgr;
        /// <summary>
        /// Null until Window_Loaded finds the parent window; while it is null, Save still writes
        /// but neither Save nor Cancel closes anything.
        /// </summary>
        private Window _HWin;

        public LanguageViewModel LanguageVM { get; } = new LanguageViewModel();
        public FontSettingsViewModel FontSettingsVM { get; } = new FontSettingsViewModel();
        public LLMModelSettingsViewModel LLMModelSettingsVM { get; } = new LLMModelSettingsViewModel();
        public CustomPromptsViewModel CustomPromptsVM { get; } = new CustomPromptsViewModel();

        public event EventHandler<SettingChangedEventArgs> SettingChanged;

        public AppSettingsControl(AppBaseCtx appCtx, ILogger logger, AppSettingsDlgContext dlgCtx)
        {
            _AppCtx = appCtx;
            _AppLogger = logger;
            _DlgCtx = dlgCtx;
            // The manager is given the context's own IniOp, so prompts written directly through
            // IniOp and settings written through the manager land in the same config file.
            _SettingsMgr = new AppSettingsManager(appCtx, logger, appCtx.IniOp);
            WPFCommon.ReloadLang(this, appCtx.AppLanguage);
            InitializeComponent();
            DataContext = this;

            LanguageVM.SelectedValue = appCtx.AppLanguage;
            var fonts = FontStyleManager.ReadAllStyleSettings();
            // The style table holds objects: the family is turned into text and each size is
            // unboxed, so each size must be stored as a double or the cast throws
            // InvalidCastException and construction fails.
            FontSettingsVM.SelectedFontFamily = fonts[FontStyleManager.FontFamilyKey].ToString();
            FontSettingsVM.ControlFontSizeNormal = (double)fonts[FontStyleManager.ControlFontSizeNormal];
            FontSettingsVM.ControlFontSizeLarge = (double)fonts[FontStyleManager.ControlFontSizeLarge];
            FontSettingsVM.DescriptionFontSizeSmall = (double)fonts[FontStyleManager.DescriptionFontSizeSmall];
            FontSettingsVM.ButtonFontSizeSmall = (double)fonts[FontStyleManager.ButtonFontSizeSmall];
            LoadCustomPrompts();
            LoadLLMModelSettings();
        }

        public void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _HWin = WPFCommon.GetParentWindow(this);
        }

        /// <summary>
        /// Pages that GarroZa/PellaRia name but this dialog lacks open the General tab.
        /// </summary>
        public void SwitchTabItem(EnumSettingPageIdx pageIdx)
        {
            // Only LLMModelSetting, and AiChat which shares its value 1, picks the model tab;
            // General, its alias and any other value pick GeneralTabItem.
            SettingTabControl.SelectedItem = pageIdx == EnumSettingPageIdx.LLMModelSetting ? LLMModelTabItem : GeneralTabItem;
        }

        /// <summary>
        /// Runs when the dialog closes, saved or not: the key fields typed in are not kept.
        /// </summary>
        public void UninitAppSettingDlg()
        {
            var apiKeyVM = LLMModelSettingsVM.LocalApiKeyModeVM;
            // Detaching the handlers stops platform changes from refilling lists after closing;
            // only key and secret are blanked, while AppId, Endpoint and ApiChatPath keep their
            // values.
            apiKeyVM.PropertyChanged -= LocalApiKeyModeVM_PropertyChanged;
            LLMModelSettingsVM.LocalLLMModeVM.PropertyChanged -= LocalLLMModeVM_PropertyChanged;
            apiKeyVM.ApiKey = "";
            apiKeyVM.ApiSecret = "";
        }

        private void LoadCustomPrompts()
        {
            // The read status is discarded. The ini key behind ContinuationPrompt is
            // ArticleContinuationPrompt, and SaveCustomPrompts writes back the same five keys.
            CustomPromptsVM.ArticleOptimizationPrompt = _AppCtx.IniOp.ReadEncodedString(CustomPromptSection, "ArticleOptimizationPrompt", out _);
            CustomPromptsVM.ContinuationPrompt = _AppCtx.IniOp.ReadEncodedString(CustomPromptSection, "ArticleContinuationPrompt", out _);
            CustomPromptsVM.MeetingSummaryPrompt = _AppCtx.IniOp.ReadEncodedString(CustomPromptSection, "MeetingSummaryPrompt", out _);
            CustomPromptsVM.WeeklyReportPrompt = _AppCtx.IniOp.ReadEncodedString(CustomPromptSection, "WeeklyReportPrompt", out _);
            CustomPromptsVM.ContentSummaryPrompt = _AppCtx.IniOp.ReadEncodedString(CustomPromptSection, "ContentSummaryPrompt", out _);
        }

        private void SaveCustomPrompts()
        {
            // A null prompt is stored as an empty string, so each key is written on every save.
            _AppCtx.IniOp.WriteEncodedString(CustomPromptSection, "ArticleOptimizationPrompt", CustomPromptsVM.ArticleOptimizationPrompt ?? "");
            _AppCtx.IniOp.WriteEncodedString(CustomPromptSection, "ArticleContinuationPrompt", CustomPromptsVM.ContinuationPrompt ?? "");
            _AppCtx.IniOp.WriteEncodedString(CustomPromptSection, "MeetingSummaryPrompt", CustomPromptsVM.MeetingSummaryPrompt ?? "");
            _AppCtx.IniOp.WriteEncodedString(CustomPromptSection, "WeeklyReportPrompt", CustomPromptsVM.WeeklyReportPrompt ?? "");
            _AppCtx.IniOp.WriteEncodedString(CustomPromptSection, "ContentSummaryPrompt", CustomPromptsVM.ContentSummaryPrompt ?? "");
        }

        /// <summary>
        /// Null when the dialog context has no user manager or the manager has no configs.
        /// PlatformList, ModelList and both handlers use it unchecked; they run only after
        /// LoadLLMModelSettings has passed its null check.
        /// </summary>
        private LLMPlatformsModelsDefines LLMConfigs => _DlgCtx.UserMgr?.LLMConfigs;

        /// <summary>
        /// Platforms that offer the access method, with the title that method gives them.
        /// </summary>
        private ObservableCollection<KeyValuePair<int, string>> PlatformList(string accessMethod)
        {
            // Keeps a platform only when the catalogue gives it a model set for this access
            // method, in the order of Platforms.Values; a non-null but empty set still keeps it.
            return new ObservableCollection<KeyValuePair<int, string>>(LLMConfigs.Platforms.Values
                .Where(p => LLMConfigs.GetAccessMethodPlatformModels(accessMethod, p.Id) != null)
                .Select(p => new KeyValuePair<int, string>(p.Id, LLMConfigs.GetAccessMethodPlatformTitle(accessMethod, p.Id))));
        }

        private Dictionary<string, string> ModelList(string accessMethod, int platformId)
        {
            // A platform with no model set yields an empty map. A repeated model id keeps the last
            // title, and an empty title shows the id, so {Id "m1", Title ""} becomes "m1" → "m1".
            var models = LLMConfigs.GetAccessMethodPlatformModels(accessMethod, platformId)?.Models;
            var result = new Dictionary<string, string>();
            foreach (var model in models ?? new List<ModelItem>())
            {
                result[model.Id] = string.IsNullOrEmpty(model.Title) ? model.Id : model.Title;
            }
            return result;
        }

        /// <summary>
        /// Fills the three access method tabs and selects the model the normal chat uses now.
        /// </summary>
        private void LoadLLMModelSettings()
        {
            try
            {
                // Without a catalogue the tip turns red and all three tabs stay empty, with no
                // handlers attached.
                if (LLMConfigs == null)
                {
                    SetLLMSettingTip(Properties.Resources.RequestLLMModelDataFailed, true);
                    return;
                }
                ReqLLMModelData used = null;
                // Only the normal_chat entry picks the initial tab; missing settings, unreadable
                // JSON or no such entry all give a default ReqLLMModelData.
                if (_SettingsMgr.ReadUserLLMSettings(out var llmSettingsItems))
                {
                    llmSettingsItems.TryGetValue("normal_chat", out used);
                }
                used = used ?? new ReqLLMModelData();

                var cloudVM = LLMModelSettingsVM.CloudModeVM;
                cloudVM.PlatformsIdNameMap = PlatformList("cloud");
                var cloudMaps = new AccessMethodLLMItemMaps();
                // The cloud tab receives every platform's model list up front, keyed by platform
                // id, while the other two tabs fill their list only when a platform is picked.
                foreach (var platform in cloudVM.PlatformsIdNameMap)
                {
                    cloudMaps.ModelsMap[platform.Key] = ModelList("cloud", platform.Key);
                }
                cloudVM.ItemPlatformModelMaps = cloudMaps;

                var apiKeyVM = LLMModelSettingsVM.LocalApiKeyModeVM;
                apiKeyVM.PlatformsIdNameMap = PlatformList("local-apikey");
                // The handlers are attached before the saved platform is set below, so that set
                // triggers the refill.
                apiKeyVM.PropertyChanged += LocalApiKeyModeVM_PropertyChanged;
                var localVM = LLMModelSettingsVM.LocalLLMModeVM;
                localVM.PlatformsIdNameMap = PlatformList("local-llm");
                localVM.PropertyChanged += LocalLLMModeVM_PropertyChanged;

                // An access method that is null or not one of the three names gives -1 and falls
                // back to the cloud tab; "local-llm" gives 2.
                int tabIdx = Array.IndexOf(AccessMethodNames, used.AccessMethod);
                LLMModelSettingsVM.SelectTabIndex = tabIdx < 0 ? 0 : tabIdx;
                // The platform setters below fill the model lists through the handlers above, so
                // the saved model is selected after them.
                switch (LLMModelSettingsVM.SelectTabIndex)
                {
                    case 1:
                        apiKeyVM.PlatformId = used.PlatformId;
                        apiKeyVM.ModelId = used.ModelName;
                        break;
                    case 2:
                        localVM.PlatformId = used.PlatformId;
                        localVM.ModelId = used.ModelName;
                        break;
                    default:
                        cloudVM.PlatformId = used.PlatformId;
                        cloudVM.ModelId = used.ModelName;
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any failure is only logged; the dialog opens with whatever was filled before it.
                _AppLogger.Error(ex, "load llm model settings failed.");
            }
        }

        private void LocalApiKeyModeVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a platform change matters; the handler's own sets of ModelId and the key fields
            // raise further notices that end here.
            if (e.PropertyName != nameof(LocalApiKeyModeViewModel.PlatformId))
            {
                return;
            }
            // The platform decides which key fields are shown; the stored key of the platform
            // fills them.
            var vm = LLMModelSettingsVM.LocalApiKeyModeVM;
            vm.ModelsMap = new ObservableCollection<KeyValuePair<string, string>>(ModelList("local-apikey", vm.PlatformId));
            // An empty model list gives the default pair, whose null key leaves ModelId null.
            vm.ModelId = vm.ModelsMap.FirstOrDefault().Key;
            var (fields, _) = LLMConfigs.GetAccessMethodPlatformFields("local-apikey", vm.PlatformId, true);
            fields = fields ?? new List<string>();
            // The catalogue's field names decide each field's visibility; null fields hide all
            // five.
            vm.ShowApiKey = fields.Contains("api_key");
            vm.ShowApiSecret = fields.Contains("api_secret");
            vm.ShowAppId = fields.Contains("app_id");
            vm.ShowEndpoint = fields.Contains("endpoint");
            vm.ShowApiChatPath = fields.Contains("api_chat_path");
            vm.EndpointEnabled = true;
            vm.ApiChatPathEnabled = true;
            var (retMsg, apiKey) = _SettingsMgr.ReadLLMApiKey("local-apikey", vm.PlatformId);
            // A non-empty message or a null key means nothing usable is stored, and a blank
            // APIKeyModel then overwrites the fields left from the previous platform.
            apiKey = string.IsNullOrEmpty(retMsg) && apiKey != null ? apiKey : new APIKeyModel();
            vm.ApiKey = apiKey.ApiKey;
            vm.ApiSecret = apiKey.ApiSecret;
            vm.AppId = apiKey.AppId;
            vm.Endpoint = apiKey.Endpoint;
            vm.ApiChatPath = apiKey.ApiChatPath;
        }

        private void LocalLLMModeVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(LocalLLMModeViewModel.PlatformId))
            {
                return;
            }
            var vm = LLMModelSettingsVM.LocalLLMModeVM;
            vm.ModelsMap = new ObservableCollection<KeyValuePair<string, string>>(ModelList("local-llm", vm.PlatformId));
            vm.ModelId = vm.ModelsMap.FirstOrDefault().Key;
        }

        private void SetLLMSettingTip(string text, bool isError)
        {
            LLMModelSettingsVM.LLMSettingTip = text;
            // Red marks an error, green anything else.
            LLMModelSettingsVM.LLMSettingTipColor = isError ? Brushes.Red : Brushes.Green;
        }

        /// <summary>
        /// Writes the chosen model for the normal and writing chats, and for an own key its key
        /// fields. Returns false with the reason in the tip when nothing usable is chosen.
        /// </summary>
        private bool SaveLLMModelSettings()
        {
            // A tab index outside 0..2 falls back to cloud, so -1 saves the cloud tab's choice.
            int tabIdx = LLMModelSettingsVM.SelectTabIndex < 0 || LLMModelSettingsVM.SelectTabIndex > 2 ? 0 : LLMModelSettingsVM.SelectTabIndex;
            string accessMethod = AccessMethodNames[tabIdx];
            var apiKeyVM = LLMModelSettingsVM.LocalApiKeyModeVM;
            int platformId;
            string modelId;
            switch (tabIdx)
            {
                case 1:
                    platformId = apiKeyVM.PlatformId;
                    modelId = apiKeyVM.ModelId;
                    break;
                case 2:
                    platformId = LLMModelSettingsVM.LocalLLMModeVM.PlatformId;
                    modelId = LLMModelSettingsVM.LocalLLMModeVM.ModelId;
                    break;
                default:
                    platformId = LLMModelSettingsVM.CloudModeVM.PlatformId;
                    modelId = LLMModelSettingsVM.CloudModeVM.ModelId;
                    break;
            }
            // A missing catalogue, a platform id of zero or less, or an empty model id all give
            // the same ModelNameIsNull tip.
            if (LLMConfigs == null || platformId <= 0 || string.IsNullOrEmpty(modelId))
            {
                SetLLMSettingTip(Properties.Resources.ModelNameIsNull, true);
                return false;
            }

            var (fields, _) = LLMConfigs.GetAccessMethodPlatformFields(accessMethod, platformId, true);
            // Null fields count as no key required.
            bool apiKeyRequired = fields?.Contains("api_key") == true;
            // Only the own-key tab stores key data, and it does so before the model choice. A
            // missing required key or a failed database write returns false before anything else
            // is written.
            if (tabIdx == 1)
            {
                if (apiKeyRequired && string.IsNullOrEmpty(apiKeyVM.ApiKey))
                {
                    SetLLMSettingTip(Properties.Resources.ModelAPIKeyRequired, true);
                    return false;
                }
                var apiKeyModel = new APIKeyModel()
                {
                    ApiKey = apiKeyVM.ApiKey,
                    ApiSecret = apiKeyVM.ApiSecret,
                    AppId = apiKeyVM.AppId,
                    Endpoint = apiKeyVM.Endpoint,
                    ApiChatPath = apiKeyVM.ApiChatPath
                };
                if (!_AppCtx.AppDataDBHelper.UpInsertApiKey(platformId, accessMethod, apiKeyModel, ""))
                {
                    SetLLMSettingTip(Properties.Resources.SaveApiKeyInfoFailed, true);
                    return false;
                }
            }

            // Without a matching item definition the request token limit is 0.
            var itemDef = LLMConfigs.GetAccessMethodItemDef(accessMethod, platformId, modelId);
            var llmModelData = new ReqLLMModelData()
            {
                AccessMethod = accessMethod,
                PlatformId = platformId,
                BasePlatformId = apiKeyVM.BasePlatformId,
                ModelName = modelId,
                RequestTokenLimit = itemDef?.RequestTokenLimit ?? 0,
                ApiKeyRequired = apiKeyRequired
            };
            // The same object serves normal_chat and writing. The whole stored map is replaced, so
            // entries saved earlier for any other purpose are dropped.
            _SettingsMgr.WriteUserLLMSettings(new Dictionary<string, ReqLLMModelData>()
            {
                {"normal_chat", llmModelData},
                {"writing", llmModelData}
            });
            return true;
        }

        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A failed model save keeps the dialog open on the model tab, with fonts, prompts
                // and language left unwritten.
                if (!SaveLLMModelSettings())
                {
                    SettingTabControl.SelectedItem = LLMModelTabItem;
                    return;
                }
                var fonts = new AppSettings()
                {
                    SelectedFontFamily = FontSettingsVM.SelectedFontFamily,
                    ControlFontSizeNormal = FontSettingsVM.ControlFontSizeNormal,
                    ControlFontSizeLarge = FontSettingsVM.ControlFontSizeLarge,
                    DescriptionFontSizeSmall = FontSettingsVM.DescriptionFontSizeSmall,
                    ButtonFontSizeSmall = FontSettingsVM.ButtonFontSizeSmall
                };
                // Fonts take effect at once and are also written to the config file below.
                FontStyleManager.SetAllFontsStyle(fonts);
                SaveCustomPrompts();

                // An empty selection counts as unchanged.
                bool languageChanged = !string.IsNullOrEmpty(LanguageVM.SelectedValue) && LanguageVM.SelectedValue != _AppCtx.AppLanguage;
                if (languageChanged)
                {
                    _AppCtx.AppLanguage = LanguageVM.SelectedValue;
                }
                // Kept in the config file, so the next start reads the same fonts and language.
                _SettingsMgr.WriteAppSettings(fonts, _AppCtx.AppLanguage);
                // LLMSettingChanged is raised on every successful save, even when the model is
                // unchanged. LanguageChanged follows only when the language differs, and it
                // carries the new code.
                SettingChanged?.Invoke(this, new SettingChangedEventArgs() { EventType = EnumSettingChangedType.LLMSettingChanged });
                if (languageChanged)
                {
                    SettingChanged?.Invoke(this, new SettingChangedEventArgs() { EventType = EnumSettingChangedType.LanguageChanged, Data = LanguageVM.SelectedValue });
                }
                _HWin?.Close();
            }
            catch (Exception ex)
            {
                // A failure is logged and the dialog stays open; whatever was written before the
                // exception remains written.
                _AppLogger.Error(ex, "save app settings failed.");
            }
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // Cancel writes nothing.
            _HWin?.Close();
        }
    }
}
