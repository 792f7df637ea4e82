/*
 * Bindable state for a machine-ID login view: server address, device ID, user name and a
 * connecting flag. Each setter hands its backing field to SetField from the
 * MyNotifyPropertyChanged base class.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls;

namespace CyroTra.Views
{
    public class BusinessUserMachineIdLoginViewModel : MyNotifyPropertyChanged
    {
        private string _ServerAddress;
        private string _DeviceId;
        private string _UserName;
        /// <summary>
        /// Starts false, so a freshly created view model reports that no connection attempt is in
        /// progress.
        /// </summary>
        private bool _IsConnecting = false;

        public string ServerAddress
        {
            get => _ServerAddress;
            set => SetField(ref _ServerAddress, value);
        }

        public string DeviceId
        {
            get => _DeviceId;
            set => SetField(ref _DeviceId, value);
        }

        public string UserName
        {
            get => _UserName;
            set => SetField(ref _UserName, value);
        }
        public bool IsConnecting
        {
            get => _IsConnecting;
            set => SetField(ref _IsConnecting, value);
        }
    }
}
