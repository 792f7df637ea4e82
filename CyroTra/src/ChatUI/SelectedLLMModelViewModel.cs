/*
 * Holds what the view shows about the chosen language model: the access method, platform title,
 * model title, an optional description with a flag that shows it, and a command for adjusting
 * model settings. The string and bool setters return early on an equal value and otherwise call
 * OnPropertyChanged with the public name. The command setter goes through the base SetField
 * instead.
 */
using CyroTra.ChatUI;
using Serilog;
using System.Windows.Input;

namespace CyroTra.ChatUI
{
    public class SelectedLLMModelViewModel : MyNotifyPropertyChanged
    {
        private string _AccessMethod { get; set; }
        public string AccessMethod
        {
            get => _AccessMethod;
            set
            {
                if (_AccessMethod == value) return;
                _AccessMethod = value;
                OnPropertyChanged(nameof(AccessMethod));
            }
        }

        /// <summary>
        /// The backing name differs from the public property. Notifications must use PlatformTitle,
        /// because bindings target that name.
        /// </summary>
        private string _PlatformName { get; set; }
        public string PlatformTitle
        {
            get => _PlatformName;
            set
            {
                if (_PlatformName == value) return;
                _PlatformName = value;
                OnPropertyChanged(nameof(PlatformTitle));
            }
        }
      
        /// <summary>
        /// As with the platform, the store is _ModelName but the property that raises notifications
        /// is ModelTitle.
        /// </summary>
        private string _ModelName { get; set; }
        public string ModelTitle
        {
            get => _ModelName;
            set
            {
                if (_ModelName == value) return;
                _ModelName = value;
                OnPropertyChanged(nameof(ModelTitle));
            }
        }

        /// <summary>
        /// ModelDesc starts as an empty string and ShowModelDesc starts false, so no description
        /// appears until both are set.
        /// </summary>
        private string _ModelDesc { get; set; } = "";
        public string ModelDesc
        {
            get => _ModelDesc;
            set
            {
                if (_ModelDesc == value) return;
                _ModelDesc = value;
                OnPropertyChanged(nameof(ModelDesc));
            }
        }
      
        private bool _ShowModelDesc { get; set; } = false;
        public bool ShowModelDesc
        {
            get => _ShowModelDesc;
            set
            {
                if (_ShowModelDesc == value) return;
                _ShowModelDesc = value;
                OnPropertyChanged(nameof(ShowModelDesc));
            }
        }

        /// <summary>
        /// The command starts null until a caller assigns one through the SetField-based setter.
        /// </summary>
        private ICommand _AdjustLLModelSettingCommand = null;
        public ICommand AdjustLLModelSettingCommand { get=>_AdjustLLModelSettingCommand; set
            {
                SetField(ref _AdjustLLModelSettingCommand, value);
            }
        }
    }
}
