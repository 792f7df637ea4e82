/*
 * Keeps Word document styles and layout-template style rules in step, in both directions.
 * RefreshDocumentStyles walks the template's rules and derives a prefixed name and
 * paragraph-or-character type for each through GetStyleNameAndType. It then finds or adds that
 * Word style and writes the rule's font and paragraph settings into it. RefreshTemplateStyles goes
 * the other way: it matches each Word style to the rule whose derived name equals it and copies
 * the style's values back. HexToWdColor and WdColorToHex translate colors between "#RRGGBB"
 * strings and Word's BGR integers. Most failures are logged and reported as false or null.
 */
using Microsoft.Office.Interop.Word;

using Newtonsoft.Json.Linq;

using CyroTra;
using CyroTra.DocLayouts;

using Serilog;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using WD = Microsoft.Office.Interop.Word;
using Word = Microsoft.Office.Interop.Word;

namespace PellaRia
{
    internal partial class LayoutStylesManager
    {
        #region 第一步：构造器、属性、方法、事件、字段的初始化定义

        private readonly AppBaseCtx _AppCtx;
        private readonly CyroTra.IniOperations _IniOp;
        private readonly ILogger _AppLogger;

        private Word.Application _thisWordApp; // 定义 Word 应用程序对象
        //Dictionary<文档, Dictionary<样式名称, 文档样式>>
        private Dictionary<Document, Dictionary<string, Style>> _LayoutStyles = new Dictionary<Document, Dictionary<string, Style>>();

        #region 定义事件

        private void Doc_BeforeClose(Word.Document doc, ref bool cancel)
        {
        }

        /// <summary>
        /// Reads the selection's text, range and style, and tests the style name against the add-in
        /// prefix. Any COM error is logged and swallowed so it never escapes the event handler.
        /// </summary>
        private void Doc_SelectionChange(Selection sel)
        {
            try
            {
                if (sel != null)
                {
                    string selText = sel.Text;
                    int selStart = sel.Start;
                    int selEnd = sel.End;

                    // get_Style returns an object rather than a Style. The as-cast therefore
                    // yields null for anything that is not a Style, and the prefix test is
                    // skipped.
                    dynamic dynamicStyle = sel.get_Style();  // 用 dynamic 接返回
                    Style selStyle = dynamicStyle as Style;
                    if (selStyle != null)
                    {
                        bool isCustom = selStyle.NameLocal.StartsWith(LayoutStylesManager.StyleNamePrefix);
                    }
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "invoke Doc_SelectionChange failed");
            }

            return;
        }
        #endregion

        #endregion

        #region 第二步：定义主要功能函数

        /// <summary>
        /// Prefixes every style this class creates; ClearDocumentStyles and the selection check
        /// recognize those styles by it. Because it is a mutable static, changing it at run time
        /// leaves styles made under the old prefix unrecognized.
        /// </summary>
        public static string StyleNamePrefix = "OfficeAI-";
        /// <summary>
        /// Appended only for character-scope rules, so a paragraph rule and a character rule with
        /// the same Name get distinct Word styles. For example, Name "Quote" gives "OfficeAI-Quote"
        /// and "OfficeAI-Quote-Character".
        /// </summary>
        public static string StyleNameSuffix = "-Character";

        /// <summary>
        /// 删除指定文档中的所有自定义段落和字符样式
        /// </summary>
        /// <param name="doc">要处理的Word文档对象</param>
        /// <returns>始终返回False（用途待定）</returns>
        /// <remarks>
        /// 1. 使用样式名称前缀识别自定义样式
        /// 2. 直接删除符合条件的样式，不影响内置样式
        /// 3. 不修改文档内容，仅删除样式定义
        /// 4. 建议在备份后执行以避免意外删除
        /// 
        /// 注意：
        /// - 不会处理文档中的内联格式
        /// - 不会修改页面设置等非样式属性
        /// - 对只读样式无效
        /// </remarks>
        public bool ClearDocumentStyles(Word.Document doc)
        {
            // Matches NameLocal on the prefix alone, so it deletes both the paragraph and the
            // character styles built by GetStyleNameAndType. There is no try block, so a null doc
            // or a COM error from Delete reaches the caller.
            foreach (Word.Style style in doc.Styles)
            {
                if (style.NameLocal.StartsWith(LayoutStylesManager.StyleNamePrefix))
                {

                    style.Delete();
                }
            }

            return false;
        }
        /// <summary>
        /// Copies one Word style's font and paragraph settings into the rule's Format.Font and
        /// Format.Paragraph objects, changing them in place. Returns true once every value is
        /// copied. If a COM read throws, the error is logged, false is returned, and fields already
        /// written stay changed.
        /// </summary>
        public bool RefreshTemplateStyle(ref LayoutStyleRule rule, WD.Style style)
        {
            bool result = false;
            try
            {
                LayoutFontStyle fontStyle = rule.Format.Font;
                LayoutParagraphSytle pStyle = rule.Format.Paragraph;

                // 更新字体
                fontStyle.FontFamilyCN = style.Font.Name;
                // Only FontFamilyCN is filled from Font.Name. Bold and Italic count as on for any
                // nonzero value, and Underline for any underline other than none.
                fontStyle.FontSize = style.Font.Size;
                fontStyle.FontColor = WdColorToHex(style.Font.Color);
                fontStyle.Bold = (style.Font.Bold != 0);
                fontStyle.Italic = (style.Font.Italic != 0);
                fontStyle.Underline = (style.Font.Underline != WdUnderline.wdUnderlineNone);

                // 段落
                if (style.ParagraphFormat.Alignment == Microsoft.Office.Interop.Word.WdParagraphAlignment.wdAlignParagraphLeft)
                {
                    // Only these four alignments are recognized. Any other Word alignment leaves
                    // ParagraphAlignment at its previous value.
                    pStyle.ParagraphAlignment = "left";
                }
                else if (style.ParagraphFormat.Alignment == Microsoft.Office.Interop.Word.WdParagraphAlignment.wdAlignParagraphCenter)
                {
                    pStyle.ParagraphAlignment = "center";
                }
                else if (style.ParagraphFormat.Alignment == Microsoft.Office.Interop.Word.WdParagraphAlignment.wdAlignParagraphRight)
                {
                    pStyle.ParagraphAlignment = "right";
                }
                else if (style.ParagraphFormat.Alignment == Microsoft.Office.Interop.Word.WdParagraphAlignment.wdAlignParagraphJustify)
                {
                    pStyle.ParagraphAlignment = "justify";
                }

                // Indents are read in character units, which are the same units
                // RefreshDocumentStyle writes back.
                pStyle.FirstLineIndent = style.ParagraphFormat.CharacterUnitFirstLineIndent;
                pStyle.TextIndentBefore = style.ParagraphFormat.CharacterUnitLeftIndent;
                pStyle.TextIndentAfter = style.ParagraphFormat.CharacterUnitRightIndent;
                pStyle.ParagraphSpaceAfter = style.ParagraphFormat.SpaceAfter;

                // 行距 Microsoft.Office.Interop.Word.WdLineSpacing
                if (style.ParagraphFormat.LineSpacingRule == Microsoft.Office.Interop.Word.WdLineSpacing.wdLineSpaceSingle)
                {
                    // Single, 1.5 and double spacing set only the type, so RowHeightValue keeps
                    // its old number. For at-least, exact and multiple spacing, LineSpacing is
                    // copied as well.
                    pStyle.RowHeightType = EnumRowHeightType.SingleLine;
                }
                else if (style.ParagraphFormat.LineSpacingRule == Microsoft.Office.Interop.Word.WdLineSpacing.wdLineSpace1pt5)
                {
                    pStyle.RowHeightType = EnumRowHeightType.OneHalfLines;
                }
                else if (style.ParagraphFormat.LineSpacingRule == Microsoft.Office.Interop.Word.WdLineSpacing.wdLineSpaceDouble)
                {
                    pStyle.RowHeightType = EnumRowHeightType.DoubleLines;
                }
                else if (style.ParagraphFormat.LineSpacingRule == Microsoft.Office.Interop.Word.WdLineSpacing.wdLineSpaceAtLeast)
                {
                    pStyle.RowHeightType = EnumRowHeightType.AtLeast;
                    pStyle.RowHeightValue = style.ParagraphFormat.LineSpacing;
                }
                else if (style.ParagraphFormat.LineSpacingRule == Microsoft.Office.Interop.Word.WdLineSpacing.wdLineSpaceExactly)
                {
                    pStyle.RowHeightType = EnumRowHeightType.ExactValue;
                    pStyle.RowHeightValue = style.ParagraphFormat.LineSpacing;
                }
                else if (style.ParagraphFormat.LineSpacingRule == Microsoft.Office.Interop.Word.WdLineSpacing.wdLineSpaceMultiple)
                {
                    pStyle.RowHeightType = EnumRowHeightType.MultipleOf;
                    pStyle.RowHeightValue = style.ParagraphFormat.LineSpacing;
                }

                result = true;
                return result;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, $"ExtractDocumentStyle fail");
            }
            return result;
        }

        /// <summary>
        /// 用Word文档中的自定义样式刷新模板的样式规则
        /// </summary>
        /// <param name="layoutTemplate">要刷新的排版模板</param>
        /// <param name="doc">Word文档</param>
        /// <returns></returns>
        public bool RefreshTemplateStyles(LayoutTemplateDef layoutTemplate, WD.Document doc)
        {
            bool result = false;
            try
            {
                if (doc == null || layoutTemplate == null)
                    return false;

                // A rule matches a style only when the name from GetStyleNameAndType equals the
                // style's local name exactly. Styles with no matching rule are skipped, and the
                // method still returns true.
                foreach (Style style in doc.Styles)
                {
                    // Find recomputes the derived name of every rule for each style and takes the
                    // first match, so if two rules derive the same name only the first is updated.
                    // The local is passed by ref, but only its Format objects are changed. A
                    // failed copy is just logged and the loop continues.
                    LayoutStyleRule? rule = layoutTemplate.StyleRules.Find(i => GetStyleNameAndType(i).Item1 == style.NameLocal);
                    if (rule != null)
                    {
                        RefreshTemplateStyle(ref rule, style);
                    }
                }
                result = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, $"ExtractDocumentStyles fail");
            }

            return result;
        }

        /// <summary>
        /// Does the inverse of RefreshTemplateStyle, writing the rule's font and paragraph settings
        /// onto the Word style. An exception from any COM setter is logged and gives false, and
        /// properties set before it stay applied.
        /// </summary>
        public bool RefreshDocumentStyle(Word.Style style, LayoutStyleRule rule)
        {
            bool result = false;
            try
            {
                LayoutFontStyle fontStyle = rule.Format.Font;
                LayoutParagraphSytle pStyle = rule.Format.Paragraph;

                // 更新字体
                style.Font.Name = fontStyle.FontFamilyCN;
                style.Font.Size = fontStyle.FontSize;
                // HexToWdColor falls back to black for a malformed or null string, so a bad
                // FontColor turns the style black instead of failing.
                style.Font.Color = HexToWdColor(fontStyle.FontColor);
                style.Font.Bold = (fontStyle.Bold ? 1 : 0);
                style.Font.Italic = (fontStyle.Italic ? 1 : 0);
                style.Font.Underline = (fontStyle.Underline
                    ? Microsoft.Office.Interop.Word.WdUnderline.wdUnderlineSingle
                    : Microsoft.Office.Interop.Word.WdUnderline.wdUnderlineNone
                );

                //段落 left, center, right
                if (pStyle.ParagraphAlignment == "left")
                {
                    // The comparison is exact and case-sensitive. Any ParagraphAlignment other
                    // than these four lowercase words leaves the style's alignment untouched.
                    style.ParagraphFormat.Alignment = Microsoft.Office.Interop.Word.WdParagraphAlignment.wdAlignParagraphLeft;
                }
                else if (pStyle.ParagraphAlignment == "center")
                {
                    style.ParagraphFormat.Alignment = Microsoft.Office.Interop.Word.WdParagraphAlignment.wdAlignParagraphCenter;
                }
                else if (pStyle.ParagraphAlignment == "right")
                {
                    style.ParagraphFormat.Alignment = Microsoft.Office.Interop.Word.WdParagraphAlignment.wdAlignParagraphRight;
                }
                else if (pStyle.ParagraphAlignment == "justify")
                {
                    style.ParagraphFormat.Alignment = Microsoft.Office.Interop.Word.WdParagraphAlignment.wdAlignParagraphJustify;
                }

                style.ParagraphFormat.CharacterUnitFirstLineIndent = pStyle.FirstLineIndent;
                style.ParagraphFormat.CharacterUnitLeftIndent = pStyle.TextIndentBefore;
                style.ParagraphFormat.CharacterUnitRightIndent = pStyle.TextIndentAfter;
                style.ParagraphFormat.SpaceAfter = pStyle.ParagraphSpaceAfter;

                // 行距 Microsoft.Office.Interop.Word.WdLineSpacing
                if (pStyle.RowHeightType == EnumRowHeightType.SingleLine)
                {
                    // For single, 1.5 and double spacing only the rule is set. LineSpacing is
                    // written only for at-least, exact and multiple spacing.
                    style.ParagraphFormat.LineSpacingRule = WdLineSpacing.wdLineSpaceSingle;

                }
                else if (pStyle.RowHeightType == EnumRowHeightType.OneHalfLines)
                {
                    style.ParagraphFormat.LineSpacingRule = WdLineSpacing.wdLineSpace1pt5;
                }
                else if (pStyle.RowHeightType == EnumRowHeightType.DoubleLines)
                {
                    style.ParagraphFormat.LineSpacingRule = WdLineSpacing.wdLineSpaceDouble;
                }
                else if (pStyle.RowHeightType == EnumRowHeightType.AtLeast)
                {
                    style.ParagraphFormat.LineSpacingRule = WdLineSpacing.wdLineSpaceAtLeast;
                    style.ParagraphFormat.LineSpacing = pStyle.RowHeightValue;
                }
                else if (pStyle.RowHeightType == EnumRowHeightType.Fixed || pStyle.RowHeightType == EnumRowHeightType.ExactValue)
                {
                    // Fixed and ExactValue both become exact spacing, and reading back with
                    // RefreshTemplateStyle yields ExactValue. A rule holding Fixed therefore comes
                    // back as ExactValue after a round trip.
                    style.ParagraphFormat.LineSpacingRule = WdLineSpacing.wdLineSpaceExactly;

                    style.ParagraphFormat.LineSpacing = pStyle.RowHeightValue;
                }
                else if (pStyle.RowHeightType == EnumRowHeightType.MultipleOf)
                {
                    style.ParagraphFormat.LineSpacingRule = WdLineSpacing.wdLineSpaceMultiple;
                    style.ParagraphFormat.LineSpacing = pStyle.RowHeightValue;
                }

                result = true;
                return result;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, $"RefreshTemplateStyle fail");
            }

            return result;
        }

        /// <summary>
        /// Pushes every rule of the template into the document. For each rule the name and type
        /// come from GetStyleNameAndType, and GetDocumentStyle is asked for an existing style. If
        /// it returns null, a style with that name and type is added before RefreshDocumentStyle
        /// fills it.
        /// </summary>
        public bool RefreshDocumentStyles(Word.Document doc, LayoutTemplateDef layoutTemplate)
        {
            bool result = false;
            try
            {
                if (doc == null || layoutTemplate == null)
                    return false;

                foreach (var rule in layoutTemplate.StyleRules)
                {
                    (string styleName, WdStyleType wdType) = GetStyleNameAndType(rule);
                    Style? style = GetDocumentStyle(doc, rule, wdType);
                    if (style == null)
                    {
                        style = doc.Styles.Add(styleName, wdType);
                    }

                    // RefreshDocumentStyle logs its own failures and its result is ignored, so one
                    // bad rule does not stop the loop and true can still be returned. A throw from
                    // GetDocumentStyle or Styles.Add ends the loop and returns false, with earlier
                    // rules already applied.
                    RefreshDocumentStyle(style, rule);

                }
                result = true;

            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, $"RefreshTemplateStyles fail");
            }

            return result;
        }

        public Style GetDefaultDocumentContentStyle(Document doc)
        {
            try
            {
                // Tries a built-in paragraph style whose local name contains "正文" first, then one
                // containing "Normal". Null means neither matched or a lookup threw.
                var style = GetDefaultBodyStyle(doc, "正文");
                if (style == null)
                {
                    style = GetDefaultBodyStyle(doc, "Normal");
                }

                return style;
            }
            catch (Exception)
            {
                return null;
            }
        }

        #region 文档文件一一对应的样式

        /// <summary>
        /// Builds a fixed, non-deletable body-text rule and fills its font and paragraph format
        /// from the document's default body style. Returns null when no such style is found or
        /// building the rule throws. If only the style copy fails, the rule comes back with its
        /// freshly constructed Font and Paragraph values.
        /// </summary>
        public LayoutStyleRule GetLayoutStyleBodyTextRule(Document doc)
        {
            LayoutStyleRule result = null;
            try
            {
                var style = GetDefaultDocumentContentStyle(doc);
                if (style == null)
                {
                    return result;
                }

                result = new()
                {
                    RuleId = "rule_body_text",
                    Name = "正文",
                    Type = "body_text",
                    StyleScope = "paragraph",
                    DomainName = null,
                    DomainDefaultValue = "",
                    CharacterScopes = new(),
                    OutlineLevel = new() { -1 },
                    RuleDescription = new(),
                    MatchRule = "",
                    Prompt = "",
                    Format =
                        new()
                        {
                            Font = new(),
                            Paragraph = new(),
                        },
                    Paragraphs = false,
                    Enabled = true,
                    Binding = true,
                    CanDelete = false
                };

                // RefreshTemplateStyle only fills the Font and Paragraph objects created just
                // above; the ref variable itself is not reassigned.
                RefreshTemplateStyle(ref result, style);
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, $"GetDefaultBodyStyle fail");
            }

            return result;
        }

        /// <summary>
        /// 获取本文档的默认正文样式
        /// </summary>
        /// <param name="doc"></param>
        public Style GetDefaultBodyStyle(Document doc, string name)
        {
            try
            {
                // Contains is a substring test, so any built-in paragraph style whose local name
                // includes name can match. The first one in the Styles collection's order wins.
                return doc.Styles
                    .Cast<Style>()
                    .FirstOrDefault(s => s.BuiltIn
                        && s.NameLocal.Contains(name)
                        && s.Type == WdStyleType.wdStyleTypeParagraph);
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, $"GetDefaultBodyStyle fail");
            }
            return null;
        }

        /// <summary>
        /// Derives the Word style name and type for a rule. For example, Name "Quote" with scope
        /// "paragraph" gives ("OfficeAI-Quote", paragraph), and any StyleScope other than
        /// "character" counts as paragraph. A null Name throws here, since there is no try block.
        /// </summary>
        public (string,WdStyleType) GetStyleNameAndType(LayoutStyleRule rule) 
        {
            string styleName = rule.Name;
            if (styleName.StartsWith("REF "))
            {
                int index = styleName.IndexOf("\\");
                // A name starting with "REF " cannot hold a backslash before position 4, so this
                // test only excludes -1 (no backslash). For example, "REF Note\x" is cut to "REF
                // Note".
                if (index > 0)
                {
                    styleName = styleName.Substring(0, index);

                }
            }

            styleName = StyleNamePrefix + styleName;
            WdStyleType wdType = WdStyleType.wdStyleTypeParagraph;
            if (rule.StyleScope == "character")
            {
                styleName += StyleNameSuffix;
                wdType = WdStyleType.wdStyleTypeCharacter;
            }
            return (styleName, wdType);
        }
        #endregion

        //Word.WdColor 不适合做 RGB 转换
        public static int RGBToWdColor(byte red, byte green, byte blue)
        {
            // Word 的颜色格式是 BGR（蓝-绿-红）
            return (blue << 16) | (green << 8) | red;
        }

        /// <summary>
        /// 将十六进制颜色值转换为WdColor枚举值
        /// </summary>
        /// <param name="hexColor">
        /// 十六进制颜色值，仅支持"#RRGGBB"格式
        /// 例如："#FF0000", "#3366CC"
        /// </param>
        /// <returns>
        /// 对应的WdColor枚举值，格式不符或转换失败时返回黑色(wdColorBlack)
        /// </returns>
        /// <remarks>
        /// 转换失败时记录日志，不抛出异常
        /// </remarks>
        public Microsoft.Office.Interop.Word.WdColor HexToWdColor(string hexColor)
        {
            Microsoft.Office.Interop.Word.WdColor result = WdColor.wdColorBlack;
            try
            {
                // A null string throws here and is caught, so it also yields black. The length
                // test rejects the short "#RGB" form. Seven characters that are not valid hex pass
                // this test but make FromHtml throw, which again ends in black.
                if (!hexColor.StartsWith("#") || hexColor.Length != 7)
                    return result;

                System.Drawing.Color color = System.Drawing.ColorTranslator.FromHtml(hexColor);

                // Example: "#3366CC" parses to R=0x33, G=0x66, B=0xCC, and RGBToWdColor packs
                // these blue-first as 0xCC6633.
                result = (WdColor)RGBToWdColor(color.R, color.G, color.B);
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, $"{hexColor} HexToWdColor failed.");
            }

            return result;
        }

        /// <summary>
        /// 将WdColor枚举值转换为十六进制颜色字符串
        /// </summary>
        /// <param name="color">Word颜色枚举值</param>
        /// <returns>
        /// 格式为"#RRGGBB"的十六进制颜色字符串，转换失败时返回"#000000"
        /// </returns>
        /// <remarks>
        /// 注意：
        /// - 只取低24位的BGR值，最高字节被忽略
        /// - 十六进制字符使用小写字母
        /// </remarks>
        public string WdColorToHex(Microsoft.Office.Interop.Word.WdColor color)
        {
            string result = "#000000";
            try
            {
                Microsoft.Office.Interop.Word.WdColor wdColor = color;
                // Example: WdColor 0x0000FF gives r=0xFF, g=0, b=0 and the string "#ff0000", which
                // reverses the blue-first packing of RGBToWdColor.
                byte r = (byte)(((int)wdColor) & 0xFF);
                byte g = (byte)(((int)wdColor >> 8) & 0xFF);
                byte b = (byte)(((int)wdColor >> 16) & 0xFF);

                result = $"#{r:x2}{g:x2}{b:x2}";
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, $"{color.ToString()} WdColorToHex failed.");
            }

            return result;
        }
        #endregion
    }


}
