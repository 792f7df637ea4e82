/*
 * Bindable link label and target for a login view. Both setters raise OnPropertyChanged with a
 * literal property name on every assignment, even when the value is unchanged.
 */
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;


namespace CyroTra.Views
{
    public class GmailLoginViewModel : MyNotifyPropertyChanged
    {
        public string LinkText
        {
            get { return _linkText; }
            set { _linkText = value; OnPropertyChanged("LinkText"); }
        }

        public string LinkUri
        {
            get { return _linkUri; }
            set { _linkUri = value; OnPropertyChanged("LinkUri"); }
        }

        /// <summary>
        /// Defaults used until a caller assigns other values.
        /// </summary>
        private string _linkText = "官网";
        private string _linkUri = "http://www.assistant-home.example";
    }
}
