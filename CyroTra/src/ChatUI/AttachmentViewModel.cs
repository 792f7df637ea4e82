/*
 * Holds one attachment's name, path, size text and icon so a view can bind to them. Each setter
 * returns early when the new value equals the stored one; otherwise it stores the value and calls
 * OnPropertyChanged with the public property name. FileSize is a string, so any formatting happens
 * before the value is assigned.
 */
using System.Windows.Media;

namespace CyroTra.ChatUI
{
    public class AttachmentViewModel : MyNotifyPropertyChanged
    {
        private string _FileName ;
        private string _FilePath ;
        private string _FileSize;
        private ImageSource _FileIcon;

        public string FileName
        {
            get => _FileName;
            set
            {
                if (_FileName == value) return;
                _FileName = value;
                OnPropertyChanged(nameof(FileName));
            }
        }

        public string FilePath
        {
            get => _FilePath;
            set
            {
                if (_FilePath == value) return;
                _FilePath = value;
                OnPropertyChanged(nameof(FilePath));
            }
        }
        public string FileSize
        {
            get => _FileSize;
            set
            {
                if (_FileSize == value) return;
                _FileSize = value;
                OnPropertyChanged(nameof(FileSize));
            }
        }
        /// <summary>
        /// The backing field is _FileIcon, but the notification must use the public name FileImg,
        /// because that is the name bindings look up.
        /// </summary>
        public ImageSource FileImg {
            get => _FileIcon;
            set {
                if(_FileIcon== value) return;
                _FileIcon= value;
                OnPropertyChanged(nameof(FileImg));
            }
        }

    }
}
