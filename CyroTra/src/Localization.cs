using System;
using System.Windows;

namespace CyroTra
{
    /// <summary>
    /// Strings of the language dictionary that WPFCommon.ReloadLang loaded last (en-US until
    /// one is loaded). A missing key gives the key itself.
    /// </summary>
    public static class Localization
    {
        public static ResourceDictionary CurrentLang { get; set; }

        public static object Find(string key)
        {
            try
            {
                if (CurrentLang == null)
                {
                    CurrentLang = new ResourceDictionary { Source = new Uri("/CyroTra;component/Language/en-US.xaml", UriKind.Relative) };
                }
                return CurrentLang.Contains(key) ? CurrentLang[key] : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static string Get(string key)
        {
            return Find(key)?.ToString() ?? key;
        }
    }
}
