/*
 * Holds the display data for one file attachment for WPF binding: its name, path, size text and an
 * image. Each setter compares the new value with the stored one and, when they differ, stores it
 * and raises a change notification through the inherited OnPropertyChanged. An equal value returns
 * early, so bound views update only on a real change.
 */
using System.Net.Http;
using System.Windows;
using static System.Net.WebRequestMethods;

namespace CyroTra.UI
{
    public class AttachmentViewModel : MyNotifyPropertyChanged
    {
        private string _FileName;
        public string FileName
        {
            get => _FileName;
            set
            {
                if (_FileName == value)
                {
                    return;
                }
                _FileName = value;
                OnPropertyChanged("FileName");
            }
        }

        private string _FilePath;
        public string FilePath
        {
            get => _FilePath;
            set
            {
                if (_FilePath == value)
                {
                    return;
                }
                _FilePath = value;
                OnPropertyChanged("FilePath");
            }
        }

        /// <summary>
        /// Size is kept as ready-made text, so the equality check compares strings, not numbers.
        /// </summary>
        private string _FileSize;
        public string FileSize
        {
            get => _FileSize;
            set
            {
                if ( _FileSize == value)
                {
                    return;
                }
                _FileSize = value;
                OnPropertyChanged("FileSize");
            }
        }

        /// <summary>
        /// The backing field is named _FileIcon but serves the FileImg property, and the
        /// notification uses FileImg, so bindings must use that name.
        /// </summary>
        private System.Windows.Media.ImageSource _FileIcon;
        public System.Windows.Media.ImageSource FileImg
        {
            get => _FileIcon;
            set
            {
                if (_FileIcon == value)
                {
                    return;
                }
                _FileIcon = value;
                OnPropertyChanged("FileImg");
            }
        }

    }

}
