/*
 * Holds the settings for reaching a language model: access method, platform, model, token limit,
 * credentials and addresses. Each public property stores its value in a private auto-property and
 * calls the inherited OnPropertyChanged with its public name as a string literal, so renaming a
 * property means updating that literal too. AccessMethodConfig keeps two maps keyed by the same
 * kind of int id, one to a display name and one to a list of model names. No setter validates a
 * value or checks it against another.
 */
using CyroTra;
using System.Collections.Generic;
using System.Windows.Controls;

namespace CyroTra.Controls
{
    /// <summary>
    /// Both maps start empty rather than null, so callers can add entries or enumerate them right
    /// away.
    /// </summary>
    public class AccessMethodConfig
    {
        public Dictionary<int, string> PlatformsIdNameMap { get; set; } = new Dictionary<int, string> ();
        public  Dictionary<int, List<string>> ModelsMap { get; set; } = new Dictionary<int, List<string>>();
    }

    public class LLmModelSettingDataViewModel: MyNotifyPropertyChanged
    {

        public string AccessMethod
        {
            get => _AccessMethod;
            // Notifies on every assignment, even when the value is the same. The credential,
            // address and timeout setters further down skip unchanged values.
            set
            {
                _AccessMethod = value;
                OnPropertyChanged("AccessMethod");
               
            }
        }
        /// <summary>
        /// Starts as LLMAccessMothod.Cloud ("cloud"), so a new instance reports that method until
        /// something sets another one.
        /// </summary>
        private string _AccessMethod { get; set; } = LLMAccessMothod.Cloud;


        private int _PlatformId { get; set; }
        public  int PlatformId
        {
            get => _PlatformId;
            set
            {
                // Like ModelName, RequestTokenLimit and ApiKeyRequired, this setter has no
                // equality check, so setting it to 3 twice raises two notifications.
                _PlatformId = value;
                OnPropertyChanged("PlatformId");
            }
        }

        private string _ModelName { get; set; }
        public string ModelName
        {
            get => _ModelName;
            set
            {
                _ModelName = value;
                OnPropertyChanged("ModelName");
            }
        }

        /// <summary>
        /// Default limit that a new instance reports until it is overwritten. It is never clamped,
        /// so zero or negative values are kept as given.
        /// </summary>
        private int _RequestTokenLimit { get; set; } = 131072;
        public int RequestTokenLimit
        {
            get => _RequestTokenLimit;
            set
            {
                _RequestTokenLimit = value;
                OnPropertyChanged("RequestTokenLimit");
            }
        }

        /// <summary>
        /// No initializer, so a new instance starts with false.
        /// </summary>
        private bool _ApiKeyRequired { get; set; } 
        public bool ApiKeyRequired
        {
            get => _ApiKeyRequired;
            set
            {
                _ApiKeyRequired = value;
                OnPropertyChanged("ApiKeyRequired");
            }
        }


        private string _ApiKey { get; set; }
        public string ApiKey
        {
            get => _ApiKey;
            set
            {
                // String != compares contents, so assigning an equal string, or null over null,
                // stores nothing and raises no notification.
                if(value!= _ApiKey)
                {
                    _ApiKey = value;
                    OnPropertyChanged("ApiKey");
                }

            }
        }
        private string _ApiSecret { get; set; }
        public string ApiSecret
        {
            get => _ApiSecret;
            set
            {
                if (value != _ApiSecret)
                {
                    _ApiSecret = value;
                    OnPropertyChanged("ApiSecret");
                }

            }
        }
        private string _AppId { get; set; }
        public string AppId
        {
            get => _AppId;
            set
            {
                if (value != _AppId)
                {
                    _AppId = value;
                    OnPropertyChanged("AppId");
                }

            }
        }

       


        /// <summary>
        /// Backs Endpoint. The notification uses the public name "Endpoint", not this member's
        /// name.
        /// </summary>
        private string _PrivateEndpoint { get; set; }

        /// <summary>
        /// LLM API Endpoint
        /// </summary>
        public string Endpoint
        {
            get => _PrivateEndpoint;
            set
            {
                if (value != _PrivateEndpoint)
                {
                    _PrivateEndpoint = value;
                    OnPropertyChanged("Endpoint");
                }
            }
        }

        private string _LLMFrameworkAddress { get; set; }
        public string LLMFrameworkAddress
        {
            get => _LLMFrameworkAddress;
            set
            {
                if (value != _LLMFrameworkAddress)
                {
                    _LLMFrameworkAddress = value;
                    OnPropertyChanged("LLMFrameworkAddress");
                }
            }
        }

        /// <summary>
        /// Starts at 5. Any int is accepted, including zero and negatives.
        /// </summary>
        private int _SseTimeout { get; set; } = 5;
        public int SseTimeout
        {
            get => _SseTimeout;
            set
            {
                if (value != _SseTimeout)
                {
                    _SseTimeout = value;
                    OnPropertyChanged("SseTimeout");
                }
            }
        }
    }
}
