using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Media;

using Newtonsoft.Json;

namespace CyroTra.DocLayouts
{
    /// <summary>
    /// Line spacing of a rule. The values 0..5 are the line-spacing combo indexes of
    /// FastLayoutStyleEditor and Word's WdLineSpacing values (single, 1.5, double, at least,
    /// exactly, multiple). Fixed is -1, which no combo index gives: the editor shows it as
    /// SpaceExactly, and PellaRia LayoutStylesManager applies -1 as an exact line height.
    /// </summary>
    public enum EnumRowHeightType
    {
        Fixed = -1,
        Empty = Fixed,

        Single = 0,
        SingleLine = Single,
        SingleSpacing = Single,

        Space1pt5 = 1,
        OneHalfLines = Space1pt5,
        OneAndHalfSpacing = Space1pt5,

        SpaceDouble = 2,
        DoubleLines = SpaceDouble,
        DoubleSpacing = SpaceDouble,

        SpaceAtLeast = 3,
        AtLeast = SpaceAtLeast,
        AtLeastSpacing = SpaceAtLeast,

        SpaceExactly = 4,
        ExactValue = SpaceExactly,
        FixedLineHeight = SpaceExactly,

        SpaceMultiple = 5,
        MultipleOf = SpaceMultiple,
        CustomSpacing = SpaceMultiple,
    }

    public class LayoutFontStyle
    {
        [JsonProperty("font_family_cn")]
        public string FontFamilyCN { get; set; }

        [JsonProperty("font_family_en")]
        public string FontFamilyEN { get; set; }

        // 字体大小, 以磅为单位
        [JsonProperty("font_size")]
        public float FontSize { get; set; }

        // "#rrggbb"
        [JsonProperty("font_color")]
        public string FontColor { get; set; }

        [JsonProperty("bold")]
        public bool Bold { get; set; }

        [JsonProperty("italic")]
        public bool Italic { get; set; }

        [JsonProperty("underline")]
        public bool Underline { get; set; }
    }

    /// <summary>
    /// Kept out of LayoutFontStyle so that the JSON model names no WPF type: Json.NET reflects
    /// over every method of a class it serializes, and the WPF assemblies are absent under Mono.
    /// </summary>
    public static class LayoutFontStyleExtensions
    {
        public static Brush GetMediaColorBrush(this LayoutFontStyle font)
        {
            return Common.HtmlHexColor2BrushColor(font.FontColor);
        }
    }

    public class LayoutParagraphSytle
    {
        // "left", "center", "right", "justify"
        [JsonProperty("paragraph_alignment")]
        public string ParagraphAlignment { get; set; }

        // 缩进以字符为单位
        [JsonProperty("first_line_indent")]
        public float FirstLineIndent { get; set; }

        [JsonProperty("text_indent_before")]
        public float TextIndentBefore { get; set; }

        [JsonProperty("text_indent_after")]
        public float TextIndentAfter { get; set; }

        [JsonProperty("paragraph_space_before")]
        public float ParagraphSpaceBefore { get; set; }

        [JsonProperty("paragraph_space_after")]
        public float ParagraphSpaceAfter { get; set; }

        [JsonProperty("row_height_type")]
        public EnumRowHeightType RowHeightType { get; set; }

        // 行高值, 以磅为单位 (多倍行距时为倍数)
        [JsonProperty("row_height_value")]
        public float RowHeightValue { get; set; }
    }

    public class LayoutFormatStyle
    {
        [JsonProperty("font")]
        public LayoutFontStyle Font { get; set; } = new LayoutFontStyle();

        [JsonProperty("paragraph")]
        public LayoutParagraphSytle Paragraph { get; set; } = new LayoutParagraphSytle();
    }

    /// <summary>
    /// One style rule of a layout template. StyleScope is "paragraph", "character" or "domain";
    /// Type is "custom" for rules the user adds, otherwise the built-in kind ("title",
    /// "subtitle", "heading_default", "body_text", "date_field", "inline_image_field"), which is
    /// also the RuleId after the "rule_" prefix. MatchRule holds the regular expression encoded
    /// by EncodeMatchRule (its UTF-8 bytes in Base64); GetMatchRule gives it back as typed.
    /// </summary>
    public class LayoutStyleRule
    {
        [JsonProperty("rule_id")]
        public string RuleId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("style_scope")]
        public string StyleScope { get; set; }

        // 域名称 (StyleScope 为 "domain" 时对应模板文件中的域代码)
        [JsonProperty("domain_name")]
        public string DomainName { get; set; }

        [JsonProperty("domain_default_value")]
        public string DomainDefaultValue { get; set; }

        // 字符规则适用的段落规则名称, 为空表示全部
        [JsonProperty("character_scopes")]
        public List<string> CharacterScopes { get; set; } = new List<string>();

        [JsonProperty("outline_level")]
        public List<int> OutlineLevel { get; set; } = new List<int>();

        [JsonProperty("rule_description")]
        public List<string> RuleDescription { get; set; } = new List<string>();

        [JsonProperty("match_rule")]
        public string MatchRule { get; set; }

        [JsonProperty("prompt")]
        public string Prompt { get; set; }

        [JsonProperty("format")]
        public LayoutFormatStyle Format { get; set; } = new LayoutFormatStyle();

        [JsonProperty("paragraphs")]
        public bool Paragraphs { get; set; }

        [JsonProperty("enabled")]
        public bool Enabled { get; set; }

        [JsonProperty("binding")]
        public bool Binding { get; set; }

        [JsonProperty("can_delete")]
        public bool CanDelete { get; set; }

        public static string EncodeMatchRule(string matchRule)
        {
            if (string.IsNullOrEmpty(matchRule))
            {
                return "";
            }
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(matchRule));
        }

        public string GetMatchRule()
        {
            if (string.IsNullOrEmpty(MatchRule))
            {
                return "";
            }
            return Encoding.UTF8.GetString(Convert.FromBase64String(MatchRule));
        }

        public void SetMatchRule(string matchRule)
        {
            MatchRule = EncodeMatchRule(matchRule);
        }

        /// <summary>
        /// Null when the rule has no match rule.
        /// </summary>
        public Regex GetMatchRuleCompiled()
        {
            string pattern = GetMatchRule();
            if (string.IsNullOrEmpty(pattern))
            {
                return null;
            }
            return new Regex(pattern, RegexOptions.Singleline);
        }

        public bool IsRuleTitle()
        {
            return Type == "title";
        }

        public bool IsRuleSubTitle()
        {
            return Type == "subtitle";
        }

        public bool IsRuleDateField()
        {
            return Type == "date_field";
        }

        /// <summary>
        /// An empty CharacterScopes list applies the rule inside every paragraph rule.
        /// </summary>
        public bool IsInCharacterScopes(string paragraphRuleName)
        {
            return CharacterScopes.Count == 0 || CharacterScopes.Contains(paragraphRuleName);
        }
    }
}
