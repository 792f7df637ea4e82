/*
 * Holds a writing template's prompt and its field list, each notifying by nameof only when the
 * value changes.
 */
using System.Collections.ObjectModel;

namespace CyroTra.UI
{
    public class WritingTemplateEditViewModel : MyNotifyPropertyChanged
    {
        private string _prompt;
        /// <summary>
        /// Starts null, so Fields is null until assigned; the setter compares by reference, so
        /// assigning the same collection again raises nothing.
        /// </summary>
        private ObservableCollection<WritingTemplateFieldViewModel> _fields;
        public string Prompt
        {
            get => _prompt;
            set
            {
                if (_prompt != value)
                {
                    _prompt = value;
                    OnPropertyChanged(nameof(Prompt));
                }
            }
        }
        public ObservableCollection<WritingTemplateFieldViewModel> Fields
        {
            get => _fields;
            set
            {
                if (_fields != value)
                {
                    _fields = value;
                    OnPropertyChanged(nameof(Fields));
                }
            }
        }
    }
}
