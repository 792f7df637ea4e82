/*
 * State for the text-to-image panel: style and size choices, image-count bounds, a token size
 * limit, the output list, and error and content flags. Each settable property raises
 * PropertyChanged by its name only when the value differs. ExportImagesEventArgs carries a list of
 * image paths as an event payload.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace CyroTra.UI
{
    public class ExportImagesEventArgs : EventArgs
    {
        public List<string> ImagePathList { get; set; }
    }
    public class Text2ImagePanelPageViewModel : MyNotifyPropertyChanged
    {
        /// <summary>
        /// Styles and Sizes are public fields, not properties, so changes to them raise no
        /// notification and WPF bindings can't use them as a path.
        /// </summary>
        public Dictionary<string,string> Styles = new Dictionary<string, string>();
        public Dictionary<string, string> Sizes = new Dictionary<string, string>();

        private string _style { get; set; }
        public string Style
        {
            get
            {
                return _style;
            }
            set
            {
                if (_style != value)
                {
                    _style = value;
                    OnPropertyChanged("Style");
                }
            }
        }

        private string _size { get; set; }
        public string Size
        {
            get
            {
                return _size;
            }
            set
            {
                if (_size != value)
                {
                    _size = value;
                    OnPropertyChanged("Size");
                }
            }
        }

        /// <summary>
        /// ImagesMin, ImagesMax and ImagesSet are set independently; nothing here keeps ImagesSet
        /// inside the min-max range or Min below Max, so for example ImagesSet 9 with ImagesMax 4
        /// is stored as given.
        /// </summary>
        private int _ImagesMax { get; set; }
        public int ImagesMax
        {
            get
            {
                return _ImagesMax;
            }
            set
            {
                if (_ImagesMax != value)
                {
                    _ImagesMax = value;
                    OnPropertyChanged("ImagesMax");
                }
            }
        }
        private int _ImagesMin { get; set; }
        public int ImagesMin
        {
            get
            {
                return _ImagesMin;
            }
            set
            {
                if (_ImagesMin != value)
                {
                    _ImagesMin = value;
                    OnPropertyChanged("ImagesMin");
                }
            }
        }
        private int _ImagesSet { get; set; }
        public int ImagesSet
        {
            get
            {
                return _ImagesSet;
            }
            set
            {
                if (_ImagesSet != value) {
                    _ImagesSet = value;
                    OnPropertyChanged("ImagesSet");
                }
            }
        }

        /// <summary>
        /// Defaults to 1000, against 8092 for the writing panel's limit.
        /// </summary>
        private int _Text2ImageTokenSizeLimit { get; set; } = 1000;
        public int Text2ImageTokenSizeLimit
        {
            get
            {
                return _Text2ImageTokenSizeLimit;
            }
            set
            {
                if (_Text2ImageTokenSizeLimit != value)
                {
                    _Text2ImageTokenSizeLimit = value;
                    OnPropertyChanged("Text2ImageTokenSizeLimit");
                }
            }
        }

        /// <summary>
        /// A public field like Styles, so it can't be a WPF binding path; the collection itself
        /// still raises CollectionChanged as items are added or removed.
        /// </summary>
        public ObservableCollection<OutputListItemViewModel> Text2ImageOutputListItemViewModel = new ObservableCollection<OutputListItemViewModel>();


        /// <summary>
        /// Starts at None, the enum's zero value.
        /// </summary>
        private EnumRespChatingErrorType _RespChatingErrorType { get; set; }

        public EnumRespChatingErrorType RespChatingErrorType
        {
            get
            {
                return _RespChatingErrorType;
            }
            set
            {
                if (value != _RespChatingErrorType)
                {
                    _RespChatingErrorType = value;
                    OnPropertyChanged("RespChatingErrorType");
                }
            }
        }

        /// <summary>
        /// Starts false; nothing in this class sets it from the output list, so it reflects
        /// Text2ImageOutputListItemViewModel only if the owner updates it.
        /// </summary>
        private bool _HasChatingContent { get; set; }
        public bool HasChatingContent
        {
            get
            {
                return _HasChatingContent;
            }
            set
            {
                if (_HasChatingContent != value)
                {
                    _HasChatingContent = value;
                    OnPropertyChanged("HasChatingContent");
                }
            }
        }
    }
}
