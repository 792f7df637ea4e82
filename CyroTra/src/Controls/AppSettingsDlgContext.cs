/*
 * Holds two small types for the settings dialog: a plain holder for the user and extension
 * managers, and a bindable view model for a guide entry with a visibility flag, a title and a
 * link.
 */
using Serilog;
using System.Collections.Concurrent;
using System.IO.Packaging;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;


namespace CyroTra.Controls
{
    /// <summary>
    /// Neither manager is set by the constructor, so both stay null until a caller assigns them.
    /// </summary>
    public class AppSettingsDlgContext
    {
        public UserManager UserMgr { get; set; }
        public ExtendManager ExtMgr { get; set; }
        public AppSettingsDlgContext() { }
    }

    public class LLMPlatformAPIKeyGuideViewModel : MyNotifyPropertyChanged
    {
        /// <summary>
        /// Backing values are private auto-properties; Visible starts false and both strings start
        /// empty.
        /// </summary>
        private bool _Visible { get; set; } = false;
        private string _Title { get; set; } = "";
        private string _Link { get; set; } = "";
        /// <summary>
        /// Like Title and Link, this setter raises the change notification on every assignment,
        /// even when the value is unchanged, so bound views refresh each time it is set.
        /// </summary>
        public bool Visible { 
            get
            {
                return _Visible;
            }
            set
            {
                if (_Visible != value)
                {
                    _Visible = value;
                }
                OnPropertyChanged(nameof(Visible));
            }
        }
        public string Title
        {
            get
            {
                return _Title;
            }
            set
            {
                if (_Title != value)
                {
                    _Title = value;
                }
                OnPropertyChanged(nameof(Title));
            }
        }
        public string Link
        {
            get
            {
                return _Link;
            }
            set
            {
                if (_Link != value)
                {
                    _Link = value;
                }
                OnPropertyChanged(nameof(Link));
            }
        }
    }
}
