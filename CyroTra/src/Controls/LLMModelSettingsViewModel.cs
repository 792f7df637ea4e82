/*
 * Holds the bindable state for picking and configuring a language model under three access modes:
 * cloud, local with credentials, and local server. A parent view model owns one instance of each
 * mode, alongside a plain settings record. In cloud mode, setting the platform checks it against
 * the platform list, notifies, then rebuilds the model list from per-platform maps and selects
 * that list's first model. In all three modes, the model id setter accepts only ids from the
 * current list, falls back to its first entry, and ignores null. The parent also carries a status
 * tip text and its brush.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace CyroTra.Controls
{
    /// <summary>
    /// Cloud-mode state. Before PlatformId is set, PlatformsIdNameMap must be filled and
    /// ItemPlatformModelMaps assigned, because the platform setter reads both: the list to check
    /// the id, and the maps to load that platform's models.
    /// </summary>
    public class CloudModeViewModel : MyNotifyPropertyChanged
    {
        // 私有的ObservableCollection实例
        private ObservableCollection<KeyValuePair<int, string>> _platformsIdNameMap = new ObservableCollection<KeyValuePair<int, string>>();
        /// <summary>
        /// Assigning a whole new collection goes through the base class's SetField. Adding or
        /// removing items in place relies on ObservableCollection's own change events instead.
        /// </summary>
        public ObservableCollection<KeyValuePair<int, string>> PlatformsIdNameMap
        {
            get { return _platformsIdNameMap; }
            set
            {
                SetField(ref _platformsIdNameMap, value);
            }
        }
        private AccessMethodLLMItemMaps _ItemPlatformModelMaps { get; set; }

        /// <summary>
        /// Source of the per-platform model lists that UpdateModels reads. Its setter raises no
        /// notification and triggers no reload, so assigning it alone leaves ModelsMap unchanged
        /// until PlatformId next changes.
        /// </summary>
        public AccessMethodLLMItemMaps ItemPlatformModelMaps
        {
            get { return _ItemPlatformModelMaps; }
            set
            {
                _ItemPlatformModelMaps = value;
            }
        }
        private int _platformId;
        /// <summary>
        /// Validates the incoming id, stores it, notifies, then reloads the model list. The reload
        /// runs only when the incoming value differs from the stored id.
        /// </summary>
        public int PlatformId
        {
            get { return _platformId; }
            set
            {
                if (_platformId != value)
                {
                    // Zero and negative ids are dropped before any other check. The current
                    // platform, model list and model id all stay untouched.
                    if(value<=0)
                    {
                        return;
                    }
                    // An unknown positive id falls back to the first listed platform, so the list
                    // must be non-empty at this point. Example: the list holds ids 1 and 3, the
                    // current id is 1, and 7 arrives. The id stays 1, yet the notification and the
                    // model reload still run.
                    if (!PlatformsIdNameMap.Any(x => x.Key == value))
                    {
                        _platformId = PlatformsIdNameMap[0].Key;
                    }
                    else
                    {
                        _platformId = value;
                    }
                    // 触发属性变更通知
                    OnPropertyChanged(nameof(PlatformId));
                    // The reload runs after the notification. Listeners on PlatformId therefore
                    // see the new id before ModelsMap and ModelId change.
                    UpdateModels();
                }
            }
        }

        // 私有的ObservableCollection实例
        private ObservableCollection<KeyValuePair<string, string>> _modelsMap = new ObservableCollection<KeyValuePair<string, string>>();
        /// <summary>
        /// Filled by UpdateModels from ItemPlatformModelMaps for the current platform. It is read
        /// by the ModelId setter to check ids.
        /// </summary>
        public ObservableCollection<KeyValuePair<string, string>> ModelsMap
        {
            get { return _modelsMap; }
            set
            {
                SetField(ref _modelsMap, value);
            }
        }

        private string _modelId;

        /// <summary>
        /// Accepts only ids present in ModelsMap. A null value is ignored, and so is any value
        /// while the list is null or empty; in both cases the previous id stays. An unknown id is
        /// replaced by the first key. Example: keys m1 and m2, current m2, value x: the id becomes
        /// m1 and listeners are notified.
        /// </summary>
        public string ModelId
        {
            get
            {
                return _modelId;
            }
            set
            {
                // The equality test runs before validation. So a value that falls back to the
                // first key still notifies when that key is already current, for example current
                // m1 and value x.
                if (_modelId != value)
                {
                    if (value == null)
                    {
                        return;
                    }

                    if (ModelsMap == null || ModelsMap.Count == 0)
                    {
                        return;
                    }
                    if (!ModelsMap.Any(x => x.Key == value))
                    {
                        _modelId = ModelsMap[0].Key;
                    }
                    else
                    {
                        _modelId = value;
                    }
                    // 触发属性变更通知
                    OnPropertyChanged(nameof(ModelId));
                }
            }
        }

        /// <summary>
        /// Rebuilds the model list for the current PlatformId, then selects its first model. The
        /// old collection is first emptied in place, so anything still bound to that instance sees
        /// it cleared. A new collection replaces it only when the maps hold an entry for this
        /// platform.
        /// </summary>
        void UpdateModels()
        {
            ModelsMap?.Clear();
            // The lookup is keyed by platform id. If there are no maps or no entry for this id,
            // ModelsMap stays as the cleared, empty collection.
            if (ItemPlatformModelMaps != null && ItemPlatformModelMaps.ModelsMap.TryGetValue(PlatformId, out var Models))
            {
                // Copies the platform's entries into a new list of key/value pairs. The bound
                // collection is therefore a separate object from the maps' own data.
                var latestRequestQueue = Models.Select(m => new KeyValuePair<string, string>(m.Key, m.Value)).ToList();
                ModelsMap = new ObservableCollection<KeyValuePair<string, string>>(latestRequestQueue);
            }

            // With no models, this passes null, which the ModelId setter ignores, so the previous
            // model id stays in place. Otherwise it passes the first key, which the setter accepts
            // because that key is in the list.
            ModelId = ModelsMap?.Count > 0 ? ModelsMap[0].Key : null;
        }

        private bool _isRefModelBtnVisible;
        /// <summary>
        /// Notifies on every assignment, even when the value is unchanged.
        /// </summary>
        public bool IsRefModelBtnVisible
        {
            get { return _isRefModelBtnVisible; }
            set
            {
                _isRefModelBtnVisible = value;
                // 触发属性变更通知
                OnPropertyChanged(nameof(IsRefModelBtnVisible));
            }
        }
    }

    /// <summary>
    /// State for the mode that reaches a platform with user-entered credentials. Unlike cloud mode,
    /// PlatformId here takes any value without checking the platform list and triggers no model
    /// reload. Nothing in this class fills ModelsMap.
    /// </summary>
    public class LocalApiKeyModeViewModel : MyNotifyPropertyChanged
    {
        // 私有的ObservableCollection实例
        private ObservableCollection<KeyValuePair<int, string>> _platformsIdNameMap = new ObservableCollection<KeyValuePair<int, string>>();
        public ObservableCollection<KeyValuePair<int, string>> PlatformsIdNameMap
        {
            get { return _platformsIdNameMap; }
            set
            {
                SetField(ref _platformsIdNameMap, value);
            }
        }
        private int _platformId;
        public int PlatformId
        {
            get { return _platformId; }
            set
            {
                SetField(ref _platformId, value);
            }
        }

        private int _basePlatformId;
        public int BasePlatformId
        {
            get { return _basePlatformId; }
            set
            {
                SetField(ref _basePlatformId, value);
            }
        }

        private EnumPlatformCreatorType _CreatorType;
        public EnumPlatformCreatorType CreatorType
        {
            get { return _CreatorType; }
            // After storing the new type, the setter recomputes IsUserCreator from it. The flag
            // becomes true only for EnumPlatformCreatorType.User.
            set
            {
                SetField(ref _CreatorType, value);
                IsUserCreator = CreatorType == EnumPlatformCreatorType.User;
            }
        }

        private bool _IsUserCreator;
        /// <summary>
        /// Also publicly settable, so a direct assignment can disagree with CreatorType until
        /// CreatorType is set again.
        /// </summary>
        public bool IsUserCreator
        {
            get { return _IsUserCreator; }
            set
            {
                SetField(ref _IsUserCreator, value);
            }
        }

        // 私有的ObservableCollection实例
        private ObservableCollection<KeyValuePair<string, string>> _modelsMap = new ObservableCollection<KeyValuePair<string, string>>();
        public ObservableCollection<KeyValuePair<string, string>> ModelsMap
        {
            get { return _modelsMap; }
            set
            {
                SetField(ref _modelsMap, value);
            }
        }

        private string _modelId;

        /// <summary>
        /// Same rule as cloud mode: a null value or an empty list is ignored, and an id missing
        /// from ModelsMap becomes the first key.
        /// </summary>
        public string ModelId
        {
            get
            {
                return _modelId;
            }
            set
            {
                if (_modelId != value)
                {
                    if (value == null)
                    {
                        return;
                    }

                    if (ModelsMap == null || ModelsMap.Count == 0)
                    {
                        return;
                    }
                    if (!ModelsMap.Any(x => x.Key == value))
                    {
                        _modelId = ModelsMap[0].Key;
                    }
                    else
                    {
                        _modelId = value;
                    }
                    // 触发属性变更通知
                    OnPropertyChanged(nameof(ModelId));
                }
            }
        }

        /// <summary>
        /// All the Show flags in this class start false and stay false until set.
        /// </summary>
        private bool _ShowRefreshModelList = false;
        public bool ShowRefreshModelList
        {
            get { return _ShowRefreshModelList; }
            set
            {
                SetField(ref _ShowRefreshModelList, value);
            }
        }
        private bool _ShowAddModel = false;
        public bool ShowAddModel
        {
            get { return _ShowAddModel; }
            set
            {
                SetField(ref _ShowAddModel, value);
            }
        }
        private bool _ShowApiKey = false;
        public bool ShowApiKey
        {
            get { return _ShowApiKey; }
            set
            {
                SetField(ref _ShowApiKey, value);
            }
        }
        /// <summary>
        /// The credential and address strings start as null, while LLmModelSettingData starts the
        /// same fields as empty strings.
        /// </summary>
        private string _ApiKey;
        public string ApiKey
        {
            get { return _ApiKey; }
            set
            {
                SetField(ref _ApiKey, value);
            }
        }
        private bool _ShowApiSecret = false;
        public bool ShowApiSecret
        {
            get { return _ShowApiSecret; }
            set
            {
                SetField(ref _ShowApiSecret, value);
            }
        }
        private string _ApiSecret;
        public string ApiSecret
        {
            get { return _ApiSecret; }
            set
            {
                SetField(ref _ApiSecret, value);
            }
        }
        private bool _ShowAppId = false;
        public bool ShowAppId
        {
            get { return _ShowAppId; }
            set
            {
                SetField(ref _ShowAppId, value);
            }
        }
        private string _AppId;
        public string AppId
        {
            get { return _AppId; }
            set
            {
                SetField(ref _AppId, value);
            }
        }
        private bool _ShowEndpoint = false;
        public bool ShowEndpoint
        {
            get { return _ShowEndpoint; }
            set
            {
                SetField(ref _ShowEndpoint, value);
            }
        }
        private string _Endpoint;
        public string Endpoint
        {
            get { return _Endpoint; }
            set
            {
                SetField(ref _Endpoint, value);
            }
        }
        private bool _ShowApiChatPath = false;
        public bool ShowApiChatPath
        {
            get { return _ShowApiChatPath; }
            set
            {
                SetField(ref _ShowApiChatPath, value);
            }
        }
        private string _ApiChatPath;
        public string ApiChatPath
        {
            get { return _ApiChatPath; }
            set
            {
                SetField(ref _ApiChatPath, value);
            }
        }
        /// <summary>
        /// This flag and EndpointEnabled are separate from ShowApiChatPath and ShowEndpoint, and
        /// each one is set on its own.
        /// </summary>
        private bool _ApiChatPathEnabled;
        public bool ApiChatPathEnabled
        {
            get { return _ApiChatPathEnabled; }
            set
            {
                SetField(ref _ApiChatPathEnabled, value);
            }
        }
        private bool _EndpointEnabled;
        public bool EndpointEnabled
        {
            get { return _EndpointEnabled; }
            set
            {
                SetField(ref _EndpointEnabled, value);
            }
        }  
        private LLMPlatformAPIKeyGuideViewModel _ApiKeyGuide { get; set; }

        /// <summary>
        /// Compared by reference, so assigning a different guide object with equal content still
        /// notifies.
        /// </summary>
        public LLMPlatformAPIKeyGuideViewModel ApiKeyGuide
        {
            get { return _ApiKeyGuide; }
            set
            {
                if (_ApiKeyGuide != value)
                {
                    _ApiKeyGuide = value;
                    OnPropertyChanged(nameof(ApiKeyGuide));
                }
            }
        }
    }

    /// <summary>
    /// State for a locally served model: platform, model list, endpoint and chat path, with no
    /// credential fields. PlatformId is stored without checking the platform list, and nothing here
    /// loads models for it.
    /// </summary>
    public class LocalLLMModeViewModel : MyNotifyPropertyChanged
    {
        // 私有的ObservableCollection实例
        private ObservableCollection<KeyValuePair<int, string>> _platformsIdNameMap = new ObservableCollection<KeyValuePair<int, string>>();
        public ObservableCollection<KeyValuePair<int, string>> PlatformsIdNameMap
        {
            get { return _platformsIdNameMap; }
            set
            {
                SetField(ref _platformsIdNameMap, value);
            }
        }
        private int _platformId;
        public int PlatformId
        {
            get { return _platformId; }
            set
            {
                SetField(ref _platformId, value);
            }
        }

        // 私有的ObservableCollection实例
        private ObservableCollection<KeyValuePair<string, string>> _modelsMap = new ObservableCollection<KeyValuePair<string, string>>();
        public ObservableCollection<KeyValuePair<string, string>> ModelsMap
        {
            get { return _modelsMap; }
            set
            {
                SetField(ref _modelsMap, value);
            }
        }

        private string _modelId;

        /// <summary>
        /// Same rule as the other modes: a null value or an empty list is ignored, and an unknown
        /// id falls back to the first key.
        /// </summary>
        public string ModelId
        {
            get
            {
                return _modelId;
            }
            set
            {
                if (_modelId != value)
                {
                    if (value == null)
                    {
                        return;
                    }

                    if (ModelsMap == null || ModelsMap.Count == 0)
                    {
                        return;
                    }
                    if (!ModelsMap.Any(x => x.Key == value))
                    {
                        _modelId = ModelsMap[0].Key;
                    }
                    else
                    {
                        _modelId = value;
                    }
                    // 触发属性变更通知
                    OnPropertyChanged(nameof(ModelId));
                }
            }
        }

        private bool _ShowRefreshModelList = false;
        public bool ShowRefreshModelList
        {
            get { return _ShowRefreshModelList; }
            set
            {
                SetField(ref _ShowRefreshModelList, value);
            }
        }
        private bool _ShowAddModel = false;
        public bool ShowAddModel
        {
            get { return _ShowAddModel; }
            set
            {
                SetField(ref _ShowAddModel, value);
            }
        }
        private bool _ShowEndpoint = false;
        public bool ShowEndpoint
        {
            get { return _ShowEndpoint; }
            set
            {
                SetField(ref _ShowEndpoint, value);
            }
        }
        private string _Endpoint;
        public string Endpoint
        {
            get { return _Endpoint; }
            set
            {
                SetField(ref _Endpoint, value);
            }
        }
        private bool _ShowApiChatPath = false;
        public bool ShowApiChatPath
        {
            get { return _ShowApiChatPath; }
            set
            {
                SetField(ref _ShowApiChatPath, value);
            }
        }
        private string _ApiChatPath;
        public string ApiChatPath
        {
            get { return _ApiChatPath; }
            set
            {
                SetField(ref _ApiChatPath, value);
            }
        }
    }

    /// <summary>
    /// Plain settings record that raises no notifications. Its defaults are empty strings, a
    /// request token limit of 4096, a CloudSseTimeout of 5 and a LocalSseTimeout of 15.
    /// </summary>
    public class LLmModelSettingData
    {

        public string AccessMethod { get; set; }
        public int PlatformId { get; set; }
        public int BasePlatformId { get; set; }
        public string ModelId { get; set; } = "";
        public int RequestTokenLimit { get; set; } = 4096;
        public bool ApiKeyRequired { get; set; } = false;
        public string ApiKey { get; set; } = "";
        public string ApiSecret { get; set; } = "";
        public string AppId { get; set; } = "";
        public string Endpoint { get; set; } = "";
        public string ApiChatPath { get; set; } = "";
        public int CloudSseTimeout { get; set; } = 5;
        public int LocalSseTimeout { get; set; } = 15;

        /// <summary>
        /// Resets most fields to empty or zero. RequestTokenLimit becomes 0 rather than its 4096
        /// default, and BasePlatformId and both timeouts keep their current values.
        /// </summary>
        public void Clear()
        {
            AccessMethod = string.Empty;
            PlatformId = 0;
            ModelId = string.Empty;
            RequestTokenLimit = 0;
            ApiKeyRequired = false;
            ApiKey = string.Empty;
            ApiSecret = string.Empty;
            AppId = string.Empty;
            Endpoint = string.Empty;
            ApiChatPath = string.Empty;
        }
    }
    /// <summary>
    /// Parent view model holding one instance of each mode. The instances are created eagerly, so
    /// the three mode properties are non-null until something replaces them.
    /// </summary>
    public class LLMModelSettingsViewModel : MyNotifyPropertyChanged
    {
        /// <summary>
        /// Plain auto-property, so changing the tab index raises no notification.
        /// </summary>
        public int SelectTabIndex { get; set; }
        private CloudModeViewModel _CloudModeVM { get; set; }
        = new CloudModeViewModel();

        /// <summary>
        /// The three mode setters compare by reference and notify only when a different instance is
        /// assigned. Swapping an instance replaces all of that mode's state at once.
        /// </summary>
        public CloudModeViewModel CloudModeVM
        {
            get { return _CloudModeVM; }
            set
            {
                if (_CloudModeVM != value)
                {
                    _CloudModeVM = value;
                    OnPropertyChanged(nameof(CloudModeVM));
                }
            }
        }
        private LocalLLMModeViewModel _LocalLLMModeVM { get; set; }
        = new LocalLLMModeViewModel();

        public LocalLLMModeViewModel LocalLLMModeVM
        {
            get { return _LocalLLMModeVM; }
            set
            {
                if (_LocalLLMModeVM != value)
                {
                    _LocalLLMModeVM = value;
                    OnPropertyChanged(nameof(LocalLLMModeVM));
                }
            }
        }

        private LocalApiKeyModeViewModel _LocalApiKeyModeVM { get; set; }
        = new LocalApiKeyModeViewModel();

        public LocalApiKeyModeViewModel LocalApiKeyModeVM
        {
            get { return _LocalApiKeyModeVM; }
            set
            {
                if (_LocalApiKeyModeVM != value)
                {
                    _LocalApiKeyModeVM = value;
                    OnPropertyChanged(nameof(LocalApiKeyModeVM));
                }
            }
        }

        private string _LLMSettingTip { get; set; }
        /// <summary>
        /// Notifies only when the text differs by content, so re-setting the same message raises
        /// nothing.
        /// </summary>
        public string LLMSettingTip
        {
            get { return _LLMSettingTip; }
            set
            {
                if (value != _LLMSettingTip)
                {
                    _LLMSettingTip = value;
                    OnPropertyChanged(nameof(LLMSettingTip));
                }
            }
        }

        /// <summary>
        /// Defaults to the shared Brushes.Red instance. Brushes compare by reference, so
        /// reassigning Brushes.Red raises nothing, while a new brush of the same color does notify.
        /// </summary>
        private Brush _LLMSettingTipColor { get; set; } = Brushes.Red;

        public Brush LLMSettingTipColor
        {
            get { return _LLMSettingTipColor; }
            set
            {
                if (value != _LLMSettingTipColor)
                {
                    _LLMSettingTipColor = value;
                    OnPropertyChanged(nameof(LLMSettingTipColor));
                }
            }
        }
    }
}
