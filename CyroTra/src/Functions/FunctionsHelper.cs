using System.Collections.Generic;

namespace CyroTra
{
    public static class FunctionsHelper
    {
        /// <summary>
        /// Command prefixes the ribbons put before chat text ("/name:"), with the function each
        /// ribbon button sends alongside it.
        /// </summary>
        private static readonly Dictionary<string, FUNCTION_ID> PrefixFuncIds = new Dictionary<string, FUNCTION_ID>
        {
            { "content_generation", FUNCTION_ID.FUNC_ContentGeneration },
            { "content_summary", FUNCTION_ID.FUNC_ContentSummary },
            { "weekly_report", FUNCTION_ID.FUNC_WeeklyReportAsst },
            { "meeting_summary", FUNCTION_ID.FUNC_MeetingNotesAgent },
            { "article_continuation", FUNCTION_ID.FUNC_ArticleContinuation },
            { "article_translate", FUNCTION_ID.FUNC_ArticleTranslateCommon },
            { "image_to_text", FUNCTION_ID.FUNC_GPT_VISION_ChatImages },
            { "ai_layout", FUNCTION_ID.FUNC_AiLayout },
            { "ai_layout_v2", FUNCTION_ID.FUNC_AiLayout_V2 },
            { "ai_proofreading", FUNCTION_ID.FUNC_ArticleProofreading },
            { "ai_proofreading1", FUNCTION_ID.FUNC_AIProofreading },
        };

        /// <summary>
        /// Reads a leading "/name:" command from chat text; DefFuncNull when there is none or the
        /// name is unknown.
        /// </summary>
        public static FUNCTION_ID GetFuncIdFromStringPrefix(string text)
        {
            if (string.IsNullOrEmpty(text) || !text.StartsWith("/"))
            {
                return FUNCTION_ID.DefFuncNull;
            }
            int colon = text.IndexOf(':');
            if (colon < 0)
            {
                return FUNCTION_ID.DefFuncNull;
            }
            string name = text.Substring(1, colon - 1).Trim();
            return PrefixFuncIds.TryGetValue(name, out FUNCTION_ID id) ? id : FUNCTION_ID.DefFuncNull;
        }

        public static string GetFuncNameFromFuncId(FUNCTION_ID funcId)
        {
            return funcId.ToString();
        }

        /// <summary>
        /// The function's text under "FuncDesc_" plus its number (the key FastLayoutChatPage
        /// reads); empty when there is none, so callers fall back to the id.
        /// </summary>
        public static string GetFuncTitleFromFuncId(FUNCTION_ID funcId)
        {
            return Properties.Resources.ResourceManager.GetString("FuncDesc_" + (int)funcId) ?? "";
        }
    }

    public static class RespErrorCodeHelper
    {
        /// <summary>
        /// The server's message when it sent one, else the code's name, with the number.
        /// </summary>
        public static string GetErrorString(RespErrorCode code, string msg = null)
        {
            return string.Format("{0} ({1})", string.IsNullOrEmpty(msg) ? code.ToString() : msg, (int)code);
        }
    }
}
