using Newtonsoft.Json;

namespace CyroTra.DocLayouts
{
    /// <summary>
    /// What the layout recognition says about one document row.
    /// </summary>
    public class DocumentRowLayout
    {
        [JsonProperty("is_heading_row")]
        public bool IsHeadingRow { get; set; }

        [JsonProperty("heading_level")]
        public int HeadingLevel { get; set; }

        [JsonProperty("is_main_title_row")]
        public bool IsMainTitleRow { get; set; }

        [JsonProperty("is_sub_title_row")]
        public bool IsSubTitleRow { get; set; }

        [JsonProperty("is_unordered_list_row")]
        public bool IsUnorderedListRow { get; set; }

        [JsonProperty("is_ordered_list_row")]
        public bool IsOrderedListRow { get; set; }

        [JsonProperty("is_date_row")]
        public bool IsDateRow { get; set; }

        [JsonProperty("is_company_row")]
        public bool IsCompanyRow { get; set; }
    }

    /// <summary>
    /// One recognized row: its index among the non-empty paragraphs, its (possibly shortened)
    /// text, the recognition flags and the id of the template rule that styles it.
    /// </summary>
    public class DocumentLayoutDataInfo
    {
        [JsonProperty("row_index")]
        public int RowIndex { get; set; }

        [JsonProperty("text")]
        public string Text { get; set; }

        [JsonProperty("original_text_len")]
        public int OriginalTextLen { get; set; }

        [JsonProperty("is_abbreviated_text")]
        public bool IsAbbreviatedText { get; set; }

        [JsonProperty("layout_data")]
        public DocumentRowLayout LayoutData { get; set; }

        [JsonProperty("matched_style_rule_id")]
        public string MatchedStyleRuleId { get; set; }

        /// <summary>
        /// Maps the recognition flags to the id of the built-in rule for that kind of row. A
        /// heading gives "rule_heading_{level}"; a template without that rule falls back to
        /// "heading_default" where the id is used (WordFunctions SetPragraphStyleFromTemplate).
        /// Rows without a flag are body text.
        /// </summary>
        public string ConvertCloudRuleToLocalStyleRule()
        {
            DocumentRowLayout row = LayoutData;
            if (row == null)
            {
                return "rule_body_text";
            }
            if (row.IsMainTitleRow)
            {
                return "rule_title";
            }
            if (row.IsSubTitleRow)
            {
                return "rule_subtitle";
            }
            if (row.IsHeadingRow)
            {
                return "rule_heading_" + row.HeadingLevel;
            }
            if (row.IsDateRow)
            {
                return "rule_date_field";
            }
            if (row.IsCompanyRow)
            {
                return "rule_company_field";
            }
            if (row.IsOrderedListRow)
            {
                return "rule_ordered_list";
            }
            if (row.IsUnorderedListRow)
            {
                return "rule_unordered_list";
            }
            return "rule_body_text";
        }
    }
}
