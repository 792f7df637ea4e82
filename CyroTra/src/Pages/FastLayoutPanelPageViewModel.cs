/*
 * Holds bindable state for a chat-style panel: an app logo image, a maximum input length, a
 * collection of output items and the selected model's view model, with property changes reported
 * through the inherited notification helpers.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CyroTra.ChatUI;
using System.Collections.ObjectModel;
using CyroTra.Pages;
using Serilog;
using System.Windows.Media.Animation;
using Window = System.Windows.Window;

namespace CyroTra.Pages
{
    public class FastLayoutPanelPageViewModel : MyNotifyPropertyChanged
    {
        private ImageSource _AppLogo;

        public ImageSource AppLogo
        {
            get
            {
                return _AppLogo;
            }
            set
            {
                SetField(ref _AppLogo, value, "AppLogo");
            }
        }

        public int InputTextMaxLength
        {
            get
            {
                return _InputTextMaxLength;
            }
            set
            {
                // Notification is raised only when the value actually changes, so assigning the
                // current value again does not refresh bindings.
                if (_InputTextMaxLength != value)
                {
                    _InputTextMaxLength = value;
                    OnPropertyChanged("InputTextMaxLength");
                }
            }
        }

        /// <summary>
        /// Defaults to 131072, which is 128 × 1024.
        /// </summary>
        private int _InputTextMaxLength { get; set; } = 131072;
        
        //for presenting on the view
        public ObservableCollection<OutputListItemViewModel> OutputListItemsVM = new ObservableCollection<OutputListItemViewModel>();
        /// <summary>
        /// Created eagerly, so it is never null on a fresh instance; its setter raises no change
        /// notification.
        /// </summary>
        public SelectedLLMModelViewModel SelectedLLMModelVM { get; set; } = new SelectedLLMModelViewModel();
    }
}
