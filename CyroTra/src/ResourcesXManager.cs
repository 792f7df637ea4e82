/*
 * Looks up localized strings by key through a ResourceManager and fills in optional format
 * arguments; failures are logged and the key itself is returned instead.
 */
using Serilog;
using System;
using System.Linq;
using System.Resources;
using System.Text;

namespace CyroTra
{
    public class ResourcesXManager
    {
        private ILogger _AppLogger { get; set; }

        private ResourceManager _ResourceManager { get; set; }

        public ResourcesXManager(ResourceManager resourceManager, ILogger logger)
        {
            _ResourceManager = resourceManager;
            _AppLogger = logger;
        }

        public string GetStr(string key, params object[] args)
        {
            // The key is the fallback result when the lookup finds nothing or anything in the try
            // block throws.
            string result = key;
            try
            {
                string value = _ResourceManager.GetString(key);
                // Formatting runs only when arguments are given and the text has a brace, e.g.
                // "Rows: {0}" with 5 gives "Rows: 5"; with no brace the arguments are ignored.
                if ((args != null) && (args.Length != 0) && value.Contains("{"))
                {
                    result = string.Format(value, args);
                }
                else if (value != null)
                {
                    result = value;
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "language get key value failed.");
            }

            return result;
        }
    }
}
