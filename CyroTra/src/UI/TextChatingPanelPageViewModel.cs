/*
 * State for a text chat page: whether it has chat content, the input length limit, the
 * waiting-for-reply text, the output rows, the attachment and the selected model. The three scalar
 * properties raise OnPropertyChanged only when the value actually changes.
 */
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace CyroTra.UI
{
    public class TextChatingPanelPageViewModel : MyNotifyPropertyChanged
    {
        private bool _HasChatingContent { get; set; }
        public bool HasChatingContent
        {
            get => _HasChatingContent;
            set
            {
                if (_HasChatingContent != value)
                {
                    _HasChatingContent = value;
                    OnPropertyChanged("HasChatingContent");
                }
            }
        }

        /// <summary>
        /// The limit defaults to 131072 and can be replaced at run time; bound views get the new
        /// limit through the notification.
        /// </summary>
        private int _InputTextMaxLength { get; set; } = 131072;
        public int InputTextMaxLength
        {
            get => _InputTextMaxLength;
            set
            {
                if (_InputTextMaxLength != value)
                {
                    _InputTextMaxLength = value;
                    OnPropertyChanged("InputTextMaxLength");
                }
            }
        }

        private string _NormalChatingWaitingForReplyText { get; set; } = "";
        public string NormalChatingWaitingForReplyText
        {
            get => _NormalChatingWaitingForReplyText;
            set
            {
                if (_NormalChatingWaitingForReplyText != value)
                {
                    _NormalChatingWaitingForReplyText = value;
                    OnPropertyChanged("NormalChatingWaitingForReplyText");
                }
            }
        }
        /// <summary>
        /// Created once per page model. Adds and removes are reported by the ObservableCollection
        /// itself, but this member and AttachmentVM are fields, not properties, and reassigning
        /// them raises nothing.
        /// </summary>
        public ObservableCollection<OutputListItemViewModel> OutputListItemVM = new ObservableCollection<OutputListItemViewModel>();
        public AttachmentViewModel AttachmentVM = new AttachmentViewModel();
        public SelectedLLMModelViewModel SelectedLLMModelVM { get; set; } = new SelectedLLMModelViewModel();
    }
}
