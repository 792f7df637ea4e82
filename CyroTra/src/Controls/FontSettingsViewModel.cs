/*
 * Holds the chosen font family name and four font sizes as bindable properties. Each setter stores
 * the value and raises a change notification under the public name only when it differs from the
 * stored one. No setter applies a default, a range or any other check.
 */
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;

namespace CyroTra.Controls
{
    public class FontSettingsViewModel : MyNotifyPropertyChanged
    {

        // Add a full-text font setting string property
        private string _SelectedFontFamily { get; set; }

        /// <summary>
        /// The family is kept as a plain string and is not checked against installed fonts, so null
        /// or an unknown name is stored as given.
        /// </summary>
        public string SelectedFontFamily
        {
            get { return _SelectedFontFamily; }
            set
            {
                if (value != _SelectedFontFamily)
                {
                    _SelectedFontFamily = value;
                    OnPropertyChanged(nameof(SelectedFontFamily));
                }
            }
        }

        /// <summary>
        /// Sizes are doubles compared with exact !=, so 14 and 14.0000001 count as different and
        /// notify. NaN never equals itself, so assigning NaN notifies every time, even when NaN is
        /// already stored.
        /// </summary>
        private double _ControlFontSizeNormal { get; set; }
        public double ControlFontSizeNormal
        {
            get => _ControlFontSizeNormal;
            set
            {
                if (value != _ControlFontSizeNormal)
                {
                    _ControlFontSizeNormal = value;
                    OnPropertyChanged(nameof(ControlFontSizeNormal));
                }
            }
        }

        private double _ControlFontSizeLarge { get; set; }
        public double ControlFontSizeLarge
        {
            get => _ControlFontSizeLarge;
            set
            {
                if (value != _ControlFontSizeLarge)
                {
                    _ControlFontSizeLarge = value;
                    OnPropertyChanged(nameof(ControlFontSizeLarge));
                }
            }
        }

        /// <summary>
        /// No range check applies here or in the other sizes: zero or negative values are stored
        /// and passed to listeners unchanged.
        /// </summary>
        private double _DescriptionFontSizeSmall { get; set; }
        public double DescriptionFontSizeSmall
        {
            get => _DescriptionFontSizeSmall;
            set
            {
                if (value != _DescriptionFontSizeSmall)
                {
                    _DescriptionFontSizeSmall = value;
                    OnPropertyChanged(nameof(DescriptionFontSizeSmall));
                }
            }
        }

        private double _ButtonFontSizeSmall { get; set; }
        public double ButtonFontSizeSmall
        {
            get => _ButtonFontSizeSmall;
            set
            {
                if (value != _ButtonFontSizeSmall)
                {
                    _ButtonFontSizeSmall = value;
                    OnPropertyChanged(nameof(ButtonFontSizeSmall));
                }
            }
        }

    }
}
