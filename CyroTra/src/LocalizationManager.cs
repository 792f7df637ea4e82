using System;
using System.Windows.Controls;

namespace CyroTra
{
    public class LocalizationManager
    {
        /// <summary>
        /// Static, so constructing any instance notifies subscribers of every control; the sender
        /// is always null.
        /// </summary>
        public static event EventHandler LanguageChanged;

        private UserControl _UserControl { get; set; }

        public LocalizationManager(UserControl userControl, string cultureName = "en-US")
        {
            this._UserControl = userControl;

            // Step 2: Call WPFCommon.ReloadLang immediately
            WPFCommon.ReloadLang(userControl, cultureName);

            // Step 3: After setting UI language, invoke LanguageChanged event to notify all subscribers.
            LanguageChanged?.Invoke(null, EventArgs.Empty);
        }

        public string GetStr(string key, params object[] args)
        {
            string value = "";

            try
            {
                // First, get the base string from resources.
                value = _UserControl.Resources.Contains(key) ? _UserControl.Resources[key].ToString() : key;

                // Replace any \n in the localized string with an actual newline.
                value = value.Replace("\\n", "\n");

                // If additional arguments are provided, format the string accordingly.
                if (args.Length > 0)
                {
                    // A placeholder index beyond args throws FormatException, which the catch
                    // below turns into the bare key.
                    value = string.Format(value, args);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
                // Any failure, including a null args array, discards partial work and shows the
                // key, like a missing key.
                value = key;
            }

            return value;
        }
    }
}
