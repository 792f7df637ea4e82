/*
 * Loads the example prompt definitions for the current host from JSON on disk. The constructor
 * sets the directory to UserProgramDataDir\examples\<host name> and blanks it when the directory
 * does not exist. GetLocalExamplesListAsync prefers a file for the app language and falls back to
 * examples.json. It deserializes the file into an ExampleGroupDefine and returns its Examples list
 * with a success flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Serilog;

namespace CyroTra.Controls
{
    /// <summary>
    /// Maps the lowercase keys of an examples JSON file. This manager reads only Examples.
    /// </summary>
    public class ExampleGroupDefine
    {
        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("host")]
        public string Host { get; set; }

        [JsonProperty("language")]
        public string Language { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("examples")]
        public List<ExampleDefine> Examples { get; set; }
    }

    public class ExamplesManager
    {
        private readonly AppBaseCtx _AppCtx;
        private readonly IniOperations _IniOp;
        private readonly ILogger _AppLogger;
        /// <summary>
        /// An empty string means there is no examples directory. GetLocalExamplesListAsync checks
        /// this first.
        /// </summary>
        private readonly string _HostExamplesDir;

        public ExamplesManager(AppBaseCtx ctx)
        {
            _AppCtx = ctx;
            _IniOp = ctx.IniOp;
            _AppLogger = ctx.AppLogger;
            _HostExamplesDir = Path.Combine(_AppCtx.UserProgramDataDir, "examples", ctx.HostInfo.HostName);
            try
            {
                if (!Directory.Exists(_HostExamplesDir))
                {
                    _HostExamplesDir = "";
                }
            }
            catch (Exception e)
            {
                _HostExamplesDir = "";
                Console.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// The flag is true only for a non-empty list. A missing directory or file yields (false,
        /// null). A file with no examples yields (false, null) or (false, empty list), depending on
        /// the JSON. An exception yields (false, empty list), because examples starts as an empty
        /// list.
        /// </summary>
        public async Task<(bool, List<ExampleDefine>)> GetLocalExamplesListAsync()
        {
            bool result = false;
            List<ExampleDefine> examples = new List<ExampleDefine>();
            try
            {
                if (string.IsNullOrEmpty(_HostExamplesDir))
                {
                    return (result, null);
                }
                string defExampleFile = "examples.json";
                // Example: with AppLanguage "en-US", the method looks for examples_en-US.json
                // first and then for examples.json in the same directory.
                string lang4ExampleFile = $"examples_{_AppCtx.AppLanguage}.json";
                string exampleFilePath = Path.Combine(_HostExamplesDir, lang4ExampleFile);
                if (!File.Exists(exampleFilePath))
                {
                    exampleFilePath = Path.Combine(_HostExamplesDir, defExampleFile);
                }
                if (!File.Exists(exampleFilePath))
                {
                    _AppLogger.Error("examples file not exist.");
                    return (result, null);
                }
                var exampleFile = JsonConvert.DeserializeObject<ExampleGroupDefine>(File.ReadAllText(exampleFilePath, System.Text.Encoding.UTF8));
                examples = exampleFile?.Examples;
                if (examples != null && examples.Count > 0)
                {
                    result = true;
                }
                // The delay is already complete, so the whole method runs synchronously on the
                // caller's thread.
                await Task.Delay(0);
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "get host examples failed.");
            }
            return (result, examples);
        }
    }
}
