/*
 * State for the writing panel: which panel and which template edit-fields page are shown, the
 * selected model, template edit view models, the output list, an error type and a token limit. The
 * enum and limit properties notify only on change; the nested view models are created up front as
 * plain auto-properties, so replacing one raises no notification.
 */
using System.Collections.ObjectModel;

namespace CyroTra.UI
{
    public class WritingPanelPageViewModel : MyNotifyPropertyChanged
    {
        public SelectedLLMModelViewModel SelectedLLMModelVM { get; set; } = new SelectedLLMModelViewModel();

        /// <summary>
        /// Starts at None, the empty panel, until set to ChatingPanel or EditFieldsPanel.
        /// </summary>
        private EnumWritingPanelIdx _ShowPanelIdx;
        public EnumWritingPanelIdx ShowPanelIdx
        {
            get { return _ShowPanelIdx; }
            set
            {
                if (_ShowPanelIdx != value)
                {
                    _ShowPanelIdx = value;
                    OnPropertyChanged("ShowPanelIdx");
                }
            }
        }

        /// <summary>
        /// Switches the edit-fields page between MainPanel and AddEditFieldPanel; it starts at
        /// None.
        /// </summary>
        private EnumWritingTemplateEditFieldsPanelIdx _ShowEditFieldsPanelIdx;
        public EnumWritingTemplateEditFieldsPanelIdx ShowEditFieldsPanelIdx
        {
            get { return _ShowEditFieldsPanelIdx; }
            set
            {
                if (_ShowEditFieldsPanelIdx != value)
                {
                    _ShowEditFieldsPanelIdx = value;
                    OnPropertyChanged("ShowEditFieldsPanelIdx");
                }
            }
        }

        public WritingTemplateEditViewModel WritingTemplateEditView { get; set; } = new WritingTemplateEditViewModel();

        public WritingTemplateAddEditFieldViewModel WritingTemplateAddEditFieldView { get; set; } = new WritingTemplateAddEditFieldViewModel();

        /// <summary>
        /// A public field, not a property, so it can't be a WPF binding path; item changes still
        /// raise CollectionChanged.
        /// </summary>
        public ObservableCollection<OutputListItemViewModel> WritingOutputListItemViewModel = new ObservableCollection<OutputListItemViewModel>();

        private EnumRespChatingErrorType _RespChatingErrorType { get; set; }

        public EnumRespChatingErrorType RespChatingErrorType
        {
            get
            {
                return _RespChatingErrorType;
            }
            set
            {
                if (value != _RespChatingErrorType)
                {
                    _RespChatingErrorType = value;
                    OnPropertyChanged("RespChatingErrorType");
                }
            }
        }

        /// <summary>
        /// Defaults to 8092, against 1000 for the text-to-image panel.
        /// </summary>
        private int _WritingTokenSizeLimit { get; set; } = 8092;
        public int WritingTokenSizeLimit
        {
            get
            {
                return _WritingTokenSizeLimit;
            }
            set
            {
                if (_WritingTokenSizeLimit != value)
                {
                    _WritingTokenSizeLimit = value;
                    OnPropertyChanged("WritingTokenSizeLimit");
                }
            }
        }
    }
}
