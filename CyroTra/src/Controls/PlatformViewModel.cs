/*
 * Holds the editable settings of one chat platform that uses an OpenAI-style protocol: its ids,
 * title, key, base address, request paths and full completion address. It also holds an observable
 * list of model entries for WPF binding. Scalar properties go through SetField of the shared base
 * class. The add and delete commands and Clear all edit the one collection created in the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using CyroTra.ChatUI;

namespace CyroTra.Controls
{
    public class OpenAIProtocolPlatformViewModel : MyNotifyPropertyChanged
    {
        private int _platformId;
        private string _platformTitle;
        private int _basePlatformId;
        private string _apiKey;
        private string _baseUrl;
        private string _ApiChatPath;
        private string _listModelsPath;
        private string _chatCompletionFullUrl;


        public int PlatformId
        {
            get => _platformId;
            set => SetField(ref _platformId, value);
        }

        public string PlatformTitle
        {
            get => _platformTitle;
            set => SetField(ref _platformTitle, value);
        }

        public int BasePlatformId
        {
            get => _basePlatformId;
            set => SetField(ref _basePlatformId, value);
        }

        public string ApiKey
        {
            get => _apiKey;
            set => SetField(ref _apiKey, value);
        }

        public string BaseUrl
        {
            get => _baseUrl;
            set => SetField(ref _baseUrl, value);
        }

        public string ApiChatPath
        {
            get => _ApiChatPath;
            set => SetField(ref _ApiChatPath, value);
        }

        public string ListModelsPath
        {
            get => _listModelsPath;
            set => SetField(ref _listModelsPath, value);
        }

        public string ChatCompletionFullUrl
        {
            get => _chatCompletionFullUrl;
            set => SetField(ref _chatCompletionFullUrl, value);
        }

        /// <summary>
        /// Created once in the constructor and never replaced by this class, so bindings to the
        /// collection stay attached through Clear and through the commands.
        /// </summary>
        public ObservableCollection<ModelItemViewModel> ModelList { get; private set; }

        public ICommand AddModelCommand { get; private set; }
        public ICommand DeleteModelCommand { get; private set; }

        public OpenAIProtocolPlatformViewModel()
        {
            ModelList = new ObservableCollection<ModelItemViewModel>();


            AddModelCommand = new RelayCommand(AddModel);
            DeleteModelCommand = new RelayCommand<ModelItemViewModel>(DeleteModel);
        }

        /// <summary>
        /// Inserts a blank entry at the top unless the first entry already has a blank or
        /// whitespace ModelId. An empty list or a first ModelId of "abc" gets a new row, while a
        /// first ModelId of " " does not. Only the first entry is checked.
        /// </summary>
        private void AddModel()
        {
            if (ModelList.Any() && string.IsNullOrWhiteSpace(ModelList.First().ModelId)) return;

            ModelList.Insert(0, new ModelItemViewModel() { ModelId = "", ModelName = "" });
        }

        /// <summary>
        /// A null argument and an entry not in the list are both ignored, so the command is
        /// harmless with a stale or missing parameter.
        /// </summary>
        private void DeleteModel(ModelItemViewModel model)
        {
            if (model != null && ModelList.Contains(model))
            {
                ModelList.Remove(model);
            }
        }

        /// <summary>
        /// Strings reset to empty rather than null, ids to zero, and the model list is emptied in
        /// place.
        /// </summary>
        public void Clear()
        {
            PlatformId = 0;
            PlatformTitle = string.Empty;
            BasePlatformId = 0;
            ApiKey = string.Empty;
            BaseUrl = string.Empty;
            ApiChatPath = string.Empty;
            ListModelsPath = string.Empty;
            ChatCompletionFullUrl = string.Empty;
            ModelList.Clear();
        }
    }

    public class ModelItemViewModel : MyNotifyPropertyChanged
    {
        private string _modelName;
        private string _modelId;

        /// <summary>
        /// Both setters raise change notification on every assignment, even when the new value
        /// equals the old one.
        /// </summary>
        public string ModelName
        {
            get => _modelName;
            set { _modelName = value; OnPropertyChanged(nameof(ModelName)); }
        }

        public string ModelId
        {
            get => _modelId;
            set { _modelId = value; OnPropertyChanged(nameof(ModelId)); }
        }

        public ModelItemViewModel()
        {
        }
    }
}
