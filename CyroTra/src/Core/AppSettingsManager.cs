/*
 * Reads and writes font sizes, the language and the user's model choices in the ini file through
 * IniOperations, and fetches saved API keys through the context's database helper. Sizes are
 * stored as text in the invariant culture, so a value reads back the same under any system locale.
 * Model choices are one compact JSON map under a single key, keyed by purpose.
 */
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace CyroTra
{
    /// <summary>
    /// 应用设置：字体设置（配置 [AppSetting] 的 FontFamily、ControlFontSizeNormal、ControlFontSizeLarge、
    /// DescriptionFontSizeSmall、ButtonFontSizeSmall），用户选用的大模型（配置 [LLMSettings] UserLLMSettings，
    /// 按用途如 normal_chat、writing 保存的JSON），以及数据库中保存的API Key。
    /// </summary>
    public class AppSettingsManager
    {
        private const string FontSection = "AppSetting";
        private const string LLMSection = "LLMSettings";
        private const string UserLLMSettingsKey = "UserLLMSettings";

        private readonly AppBaseCtx _AppCtx;
        private readonly ILogger _AppLogger;
        private readonly IniOperations _IniOp;

        public AppSettingsManager(AppBaseCtx appCtx, ILogger logger, IniOperations iniOp)
        {
            _AppCtx = appCtx;
            _AppLogger = logger;
            _IniOp = iniOp;
        }

        /// <summary>
        /// 读取字体设置（未设置的项用FontStyleManager的默认值）并应用到FontStyleManager
        /// </summary>
        public AppSettings ReadAppSettings()
        {
            // Each missing or unparsable size falls back to its FontStyleManager default.
            var settings = new AppSettings
            {
                SelectedFontFamily = _IniOp.ReadString(FontSection, "FontFamily", FontStyleManager.FontFamilyDefault),
                ControlFontSizeNormal = ReadDouble("ControlFontSizeNormal", FontStyleManager.ControlFontSizeNormalDefault),
                ControlFontSizeLarge = ReadDouble("ControlFontSizeLarge", FontStyleManager.ControlFontSizeLargeDefault),
                DescriptionFontSizeSmall = ReadDouble("DescriptionFontSizeSmall", FontStyleManager.DescriptionFontSizeSmallDefault),
                ButtonFontSizeSmall = ReadDouble("ButtonFontSizeSmall", FontStyleManager.ButtonFontSizeSmallDefault)
            };
            FontStyleManager.SetAllFontsStyle(settings);
            return settings;
        }

        /// <summary>
        /// 保存字体设置到ReadAppSettings读取的键，界面语言到AppBaseCtx启动时读取的 general/Language
        /// </summary>
        public void WriteAppSettings(AppSettings settings, string language)
        {
            _IniOp.WriteString(FontSection, "FontFamily", settings.SelectedFontFamily);
            WriteDouble("ControlFontSizeNormal", settings.ControlFontSizeNormal);
            WriteDouble("ControlFontSizeLarge", settings.ControlFontSizeLarge);
            WriteDouble("DescriptionFontSizeSmall", settings.DescriptionFontSizeSmall);
            WriteDouble("ButtonFontSizeSmall", settings.ButtonFontSizeSmall);
            // The language goes to the general section, not to AppSetting, because that is where
            // AppBaseCtx reads it at start.
            _IniOp.WriteString("general", "Language", language);
        }

        private double ReadDouble(string key, double defaultValue)
        {
            string value = _IniOp.ReadString(FontSection, key, "");
            // Example: "14.5" gives 14.5, while "14,5", "abc" or an empty value give the default,
            // because Float permits no thousands separator.
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : defaultValue;
        }

        private void WriteDouble(string key, double value)
        {
            // The invariant culture writes a dot, e.g. 14.5 as "14.5", which ReadDouble parses
            // back.
            _IniOp.WriteString(FontSection, key, value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// 读取用户选用的大模型；没有保存或无法解析时返回false
        /// </summary>
        public bool ReadUserLLMSettings(out Dictionary<string, ReqLLMModelData> llmSettings)
        {
            llmSettings = null;
            string json = _IniOp.ReadString(LLMSection, UserLLMSettingsKey, "");
            // Empty text means nothing is saved. JSON "null" deserializes to null and also yields
            // false.
            if (string.IsNullOrEmpty(json))
            {
                return false;
            }
            try
            {
                llmSettings = JsonConvert.DeserializeObject<Dictionary<string, ReqLLMModelData>>(json);
            }
            catch (JsonException ex)
            {
                // Malformed JSON is logged and reported as false; exceptions of other types
                // propagate to the caller.
                _AppLogger.Error(ex, "read user llm settings failed.");
            }
            return llmSettings != null;
        }

        public void WriteUserLLMSettings(Dictionary<string, ReqLLMModelData> llmSettings)
        {
            // The whole map is stored on one line as compact JSON, replacing any earlier value.
            _IniOp.WriteString(LLMSection, UserLLMSettingsKey, JsonConvert.SerializeObject(llmSettings, Formatting.None));
        }

        /// <summary>
        /// 平台在该接入方式下保存的API Key；成功时错误信息为空串
        /// </summary>
        public (string, APIKeyModel) ReadLLMApiKey(string accessMethod, int platformId)
        {
            // The database helper takes the platform id first, then the access method.
            return _AppCtx.AppDataDBHelper.GetApiKey(platformId, accessMethod);
        }
    }
}
