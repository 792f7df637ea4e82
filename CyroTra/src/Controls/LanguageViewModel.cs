/*
 * Offers the UI language choices as a dictionary from culture code to display name, filled in the
 * constructor with three entries. It also exposes the selected code as a bindable property, which
 * starts as en-US.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace CyroTra.Controls
{
    public class LanguageViewModel : MyNotifyPropertyChanged
    {
        private Dictionary<string, string> languagesDictionary;
        private string _selectedValue;

        public LanguageViewModel()
        {
            LanguagesDictionary = new Dictionary<string, string>
            {
                { "en-US", "English" },
                { "zh-CN", "简体中文" },{ "zh-HK", "繁体中文" }
            };

            SelectedValue = "en-US";
        }

        public Dictionary<string, string> LanguagesDictionary
        {
            get { return languagesDictionary; }
            // Notifies on every assignment, even with the same dictionary. Adding entries to the
            // existing dictionary in place raises nothing.
            set
            {
                languagesDictionary = value;
                OnPropertyChanged(nameof(LanguagesDictionary));
            }
        }        
        
        /// <summary>
        /// Not checked against LanguagesDictionary, so a code missing from it is stored as given.
        /// </summary>
        public string SelectedValue
        {
            get { return _selectedValue; }
            set
            {
                if (_selectedValue != value)
                {
                    _selectedValue = value;
                    OnPropertyChanged(nameof(SelectedValue));
                }
            }
        }
    }
}
