/*
 * View models for the personal center: PersonalCenterViewModel holds a user ID and a nested
 * VIPRightCloudApiKeyAccelerateViewModel with one right's name, whether the user has it, whether
 * it is active, and its expiry text. Both derive from MyNotifyPropertyChanged and notify by
 * property-name string.
 */
namespace CyroTra.UI
{
    /// <summary>
    /// Each setter in this class raises its notification on every assignment, even one that repeats
    /// the current value, so bound views re-read it whenever it is set.
    /// </summary>
    public class VIPRightCloudApiKeyAccelerateViewModel : MyNotifyPropertyChanged
    {
        private bool _hasRight { get; set; }
        public bool HasRight
        {
            get
            {
                return _hasRight;
            }
            set 
            {
                if (_hasRight != value)
                {
                    _hasRight = value;
                }
                // Outside the equality check: assigning true twice raises HasRight twice.
                OnPropertyChanged("HasRight");

            }
        }

        private string _rightName { get; set; }
        public string RightName
        {
            get
            {
                return _rightName;
            }
            set
            {
                if (_rightName != value)
                {
                    _rightName = value;
                }
                OnPropertyChanged("RightName");
            }
        }

        private bool _rightIsActive { get; set; }
        public bool RightIsActive
        {
            get
            {
                return _rightIsActive;
            }
            set
            {
                if (_rightIsActive != value)
                {
                    _rightIsActive = value;
                }
                OnPropertyChanged("RightIsActive");
            }
        }

        /// <summary>
        /// Expiry is held as a string and shown as it stands; nothing here parses it as a date.
        /// </summary>
        private string _rightExpirationTime { get; set; }
        public string RightExpirationTime
        {
            get
            {
                return _rightExpirationTime;
            }
            set
            {
                if (_rightExpirationTime != value)
                {
                    _rightExpirationTime = value;
                }
                OnPropertyChanged("RightExpirationTime");

            }
        }

    }

    public class PersonalCenterViewModel : MyNotifyPropertyChanged
    {
        private string _userId { get; set; }
        public string UserId
        {
            get
            {
                return _userId;
            }
            set
            {
                if (_userId != value)
                {
                    _userId = value;
                    // Unlike the right's setters, this notifies only on a real change, so repeated
                    // assignment is silent.
                    OnPropertyChanged("UserId");
                }
            }
        }

        /// <summary>
        /// Starts with a fresh instance, so bindings to its members have a target before any data
        /// arrives.
        /// </summary>
        private VIPRightCloudApiKeyAccelerateViewModel _cloudAPIKeyAccelerateVM { get; set; } = new VIPRightCloudApiKeyAccelerateViewModel();
        public VIPRightCloudApiKeyAccelerateViewModel CloudAPIKeyAccelerateVM
        {
            get
            {
                return _cloudAPIKeyAccelerateVM;
            }
            set
            {
                if (_cloudAPIKeyAccelerateVM != value)
                {
                    _cloudAPIKeyAccelerateVM = value;
                    OnPropertyChanged("CloudAPIKeyAccelerateVM");
                }
            }
        }
    }
}
