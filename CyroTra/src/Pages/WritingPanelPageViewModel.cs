/*
 * Holds the state a writing panel page binds to: an app logo, a cap on input length, a
 * selected-model view model and a collection of output items, with the cap raising a change
 * notification only when its value changes.
 */
using CyroTra.ChatUI;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;

namespace CyroTra.Pages
{
    public class WritingPanelPageViewModel : MyNotifyPropertyChanged
    {
        private ImageSource _AppLogo;
        public ImageSource AppLogo
        {
            get => _AppLogo;
            set
            {
                SetField(ref _AppLogo, value, "AppLogo");
            }
        }

        /// <summary>
        /// Defaults to 128 * 1024 = 131072.
        /// </summary>
        private int _InputTextMaxLength { get; set; } = 128 * 1024;

        public int InputTextMaxLength
        {
            get => _InputTextMaxLength;
            set
            {
                // Returning early on an equal value avoids a redundant change notification.
                if (_InputTextMaxLength == value) return;
                _InputTextMaxLength = value;
                OnPropertyChanged("InputTextMaxLength");
            }
        }

        public SelectedLLMModelViewModel SelectedLLMModelVM { get; set; } = new SelectedLLMModelViewModel();

        public ObservableCollection<OutputListItemViewModel> WritingOutputListItemsVM = new ObservableCollection<OutputListItemViewModel>();
    }
}
