/*
 * Holds the chosen LLM's access method, platform and model titles, description, and whether the
 * description shows; each property raises PropertyChanged only when its value changes.
 * PlatformTitle and ModelTitle are stored under differently named backing members, but
 * notifications use the public names, which are the ones bindings must use.
 */
using System.Windows.Controls;

namespace CyroTra.UI
{
    public class SelectedLLMModelViewModel: MyNotifyPropertyChanged
    {
        private string _AccessMethod { get; set; }
        public string AccessMethod
        {
            get
            {
                return _AccessMethod;
            }
            set
            {
                // The early return skips the notification for an unchanged value, so assigning the
                // same method twice causes no binding refresh.
                if (_AccessMethod == value)
                    return;

                _AccessMethod = value;
                OnPropertyChanged("AccessMethod");
            }
        }

        private string _PlatformName { get; set; }
        public string PlatformTitle
        {
            get
            {
                return _PlatformName;
            }
            set
            {
                if (_PlatformName == value)
                    return;

                _PlatformName = value;
                OnPropertyChanged("PlatformTitle");
            }
        }

        private string _ModelName { get; set; }
        public string ModelTitle
        {
            get
            {
                return _ModelName;
            }
            set
            {
                if (_ModelName == value)
                    return;

                _ModelName = value;
                OnPropertyChanged("ModelTitle");
            }
        }

        /// <summary>
        /// Starts as an empty string while the other texts start null, so ModelDesc stays non-null
        /// unless null is assigned.
        /// </summary>
        private string _ModelDesc { get; set; } = "";
        public string ModelDesc
        {
            get
            {
                return _ModelDesc;
            }
            set
            {
                if (_ModelDesc == value)
                    return;

                _ModelDesc = value;
                OnPropertyChanged("ModelDesc");
            }
        }

        /// <summary>
        /// Visibility is set on its own; assigning ModelDesc, even an empty one, leaves this flag
        /// as it was.
        /// </summary>
        private bool _ShowModelDesc { get; set; }
        public bool ShowModelDesc
        {
            get
            {
                return _ShowModelDesc;
            }
            set
            {
                if (_ShowModelDesc == value)
                    return;

                _ShowModelDesc = value;
                OnPropertyChanged("ShowModelDesc");
            }
        }
    }
}
