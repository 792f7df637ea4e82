/*
 * Holds the font settings for the view: a font family name and four sizes, for normal controls,
 * large controls, small descriptions and small buttons. Each public property writes to a private
 * auto-property. It calls OnPropertyChanged with its own name only when the new value differs from
 * the stored one.
 */
using CyroTra;
using System.Windows;

namespace CyroTra.Controls
{
    public class SettingsViewModel : MyNotifyPropertyChanged
    {
        /// <summary>
        /// Null until set. A null name is stored like any other value.
        /// </summary>
        private string _SelectedFontFamily { get; set; }

        public string SelectedFontFamily
        {
            get => _SelectedFontFamily;
            set
            {
                // Content comparison: setting the same family name again changes nothing and
                // notifies nobody.
                if (value != _SelectedFontFamily)
                {
                    _SelectedFontFamily = value;
                    OnPropertyChanged("SelectedFontFamily");
                }
            }
        }

        /// <summary>
        /// All four sizes start at 0 because none has an initializer. No setter checks ranges, so
        /// zero or negative sizes are stored.
        /// </summary>
        private double _ControlFontSizeNormal { get; set; }
        public double ControlFontSizeNormal
        {
            get => _ControlFontSizeNormal;
            set
            {
                // Exact double comparison: setting 12.0 over 12.0 stays silent, but NaN never
                // equals itself, so assigning NaN notifies every time.
                if (value != _ControlFontSizeNormal)
                {
                    _ControlFontSizeNormal = value;
                    OnPropertyChanged("ControlFontSizeNormal");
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
                    OnPropertyChanged("ControlFontSizeLarge");
                }
            }
        }

        

        private double _DescriptionFontSizeSmall { get; set; }
        public double DescriptionFontSizeSmall
        {
            get => _DescriptionFontSizeSmall;
            set
            {
                if (value != _DescriptionFontSizeSmall)
                {
                    _DescriptionFontSizeSmall = value;
                    OnPropertyChanged("DescriptionFontSizeSmall");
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
                    OnPropertyChanged("ButtonFontSizeSmall");
                }
            }
        }
    }
}
