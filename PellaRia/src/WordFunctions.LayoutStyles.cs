/*
 * Pulls named values out of a Word document and applies or reads layout-style formatting, working
 * from LayoutStyleRule entries. The extraction helpers fill one shared name-to-text dictionary
 * with at most one entry per rule, taken from floating shapes, table cells or runs of paragraphs,
 * and they stop once the dictionary holds as many entries as there are rules. The styling helpers
 * take font and paragraph settings from a rule and hand them to the class's lower-level setters,
 * while the Get methods do the reverse and turn a range's current formatting into LayoutFontStyle
 * and LayoutParagraphSytle objects. The selection helpers act on the selected text if there is
 * any, and otherwise on the paragraph that holds the caret. Most methods catch and log their own
 * exceptions instead of throwing.
 */
using PellaRia.Properties;
using Microsoft.Office.Interop.Word;
using CyroTra;
using CyroTra.ChatUI;
using CyroTra.DocLayouts;
using CyroTra.Services;
using Serilog;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace PellaRia
{
    public partial class WordFunctions
    {
        /// <summary>
        /// Fills domainList from floating shapes and table cells. A rule counts as done once its
        /// DomainName is a key, and every later lookup skips it, so the first match found wins.
        /// Returns false without scanning if the dictionary is already full, and true after a scan
        /// that finishes without an exception, even if nothing matched.
        /// </summary>
        private bool ExtractDocumentLayoutDomainValueFromShapes(Microsoft.Office.Interop.Word.Document doc, List<LayoutStyleRule> domainRules, ref Dictionary<string, string> domainList)
        {
            bool result = false;
            try
            {
                // Done-ness is judged by count, so if two rules share one DomainName the count
                // never reaches domainRules.Count and the scan runs over every shape and table.
                if (domainList.Count != domainRules.Count)
                {
                    // Shapes here are the floating shapes. A shape that supplied a value is
                    // deleted, so the extracted text does not stay in the body.
                    foreach (Microsoft.Office.Interop.Word.Shape docShape in doc.Shapes)
                    {
                        if (domainList.Count == domainRules.Count)
                        {
                            break;
                        }

                        // An auto shape may have no text frame content, so HasText is checked
                        // first. HasText is an Office tri-state, and any nonzero value is treated
                        // as "has text".
                        if (docShape.Type == Microsoft.Office.Core.MsoShapeType.msoAutoShape)
                        {
                            if (docShape.TextFrame.HasText != 0)
                            {
                                string body = docShape.TextFrame.TextRange.Text.Trim();
                                // One shape can supply values for several rules, but it must be
                                // deleted only once. This flag blocks a second Delete on the same
                                // shape.
                                bool shapeDeleted = false;
                                if (!string.IsNullOrEmpty(body))
                                {
                                    foreach (LayoutStyleRule domainRule in domainRules)
                                    {
                                        if (!domainList.ContainsKey(domainRule.DomainName))
                                        {
                                            Regex regex = domainRule.GetMatchRuleCompiled();
                                            if (regex != null)
                                            {
                                                var targetMatch = regex.Match(body);
                                                if (targetMatch.Success)
                                                {
                                                    // Here the stored value is only the matched
                                                    // substring, not the whole shape text. The paragraph
                                                    // path below stores the full paragraph text instead.
                                                    domainList.Add(domainRule.DomainName, targetMatch.Value);
                                                    if (!shapeDeleted)
                                                    {
                                                        docShape.Delete();
                                                        shapeDeleted = true;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (docShape.Type == Microsoft.Office.Core.MsoShapeType.msoTextBox)
                        {
                            // Text boxes go through the same rule loop as auto shapes, but without
                            // the HasText check.
                            string body = docShape.TextFrame.TextRange.Text.Trim();
                            bool shapeDeleted = false;
                            if (!string.IsNullOrEmpty(body))
                            {
                                foreach (LayoutStyleRule domainRule in domainRules)
                                {
                                    if (!domainList.ContainsKey(domainRule.DomainName))
                                    {
                                        Regex regex = domainRule.GetMatchRuleCompiled();
                                        if (regex != null)
                                        {
                                            var targetMatch = regex.Match(body);
                                            if (targetMatch.Success)
                                            {
                                                domainList.Add(domainRule.DomainName, targetMatch.Value);
                                                if (!shapeDeleted)
                                                {
                                                    docShape.Delete();
                                                    shapeDeleted = true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (docShape.Type == Microsoft.Office.Core.MsoShapeType.msoLine)
                        {
                            // Line shapes are deleted whether or not any rule matched.
                            docShape.Delete();
                        }
                    }

                    foreach (Microsoft.Office.Interop.Word.InlineShape inline in doc.InlineShapes)
                    {
                        if (domainList.Count == domainRules.Count)
                        {
                            break;
                        }
                    }

                    foreach (Table table in doc.Tables)
                    {
                        if (domainList.Count == domainRules.Count)
                        {
                            break;
                        }

                        // Word tables use 1-based row and column indexes, which is why the loops
                        // run from 1 up to and including Count.
                        int tableCellCount = table.Rows.Count * table.Columns.Count;

                        // Counts rule matches, not cells. A cell that matches two rules adds 2.
                        // The table is deleted only when this count equals the cell count: a 2×3
                        // table needs 6 matches before it is removed.
                        int tableCellMatchCount = 0;
                        for (int rowIndex = 1; rowIndex <= table.Rows.Count; rowIndex++)
                        {
                            for (int columnIndex = 1; columnIndex <= table.Columns.Count; columnIndex++)
                            {
                                string cellText = table.Cell(rowIndex, columnIndex).Range.Text.Trim();

                                if (!string.IsNullOrEmpty(cellText))
                                {
                                    foreach (LayoutStyleRule domainRule in domainRules)
                                    {
                                        if (!domainList.ContainsKey(domainRule.DomainName))
                                        {
                                            Regex regex = domainRule.GetMatchRuleCompiled();
                                            if (regex != null)
                                            {
                                                var targetMatch = regex.Match(cellText);
                                                if (targetMatch.Success)
                                                {
                                                    // Like the shape path, this stores only the matched
                                                    // text.
                                                    domainList.Add(domainRule.DomainName, targetMatch.Value);
                                                    tableCellMatchCount++;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        if (tableCellMatchCount == tableCellCount)
                        {
                            table.Delete();
                        }
                    }

                    result = true;
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "ExtractDocumentLayoutDomainValueFromShapes failed");
            }

            return result;
        }
        /// <summary>
        /// Tries to fill one missing entry from the paragraph at position i, whose formatted text
        /// the caller has already put into formattedRangeText. Rules are tried in list order and
        /// the method stops after the first success, so at most one entry is added per call. When a
        /// multi-paragraph rule matches, i is moved forward so the caller can skip the paragraphs
        /// it used up.
        /// </summary>
        private bool ExtractDocumentLayoutDomainValueFromParagraph(Microsoft.Office.Interop.Word.Document doc, List<LayoutStyleRule> domainRules, string formattedRangeText, ref int i, ref Dictionary<string, string> domainList)
        {
            bool result = false;
            try
            {
                if (domainList.Count != domainRules.Count)
                {
                    foreach (LayoutStyleRule domainRule in domainRules)
                    {
                        if (domainList.ContainsKey(domainRule.DomainName)) { continue; }
                        Regex regex = domainRule.GetMatchRuleCompiled();
                        if (regex == null) { continue; }

                        // Multi-paragraph rules join text from paragraph i onward and never fall
                        // through to the single-text match below, even when that join fails.
                        if (domainRule.Paragraphs)
                        {
                            string targetText;
                            var findedStyleParagraphsLenth = MatchedSytleRuleParagraphs(doc.Paragraphs, i, domainRule, out targetText);
                            // A negative length means even paragraph i alone did not match, so the
                            // next rule is tried.
                            if (findedStyleParagraphsLenth < 0)
                            {
                                continue;
                            }

                            domainList.Add(domainRule.DomainName, targetText);
                            // The returned value is an offset, not a count. If paragraphs 5 and 6
                            // match and i was 5, the offset is 1 and i becomes 6, the last
                            // paragraph consumed.
                            i = i + findedStyleParagraphsLenth;
                            result = true;
                            break;
                        }

                        var targetMatch = regex.Match(formattedRangeText);
                        if (targetMatch.Success)
                        {
                            // For single-paragraph rules the whole paragraph text is stored, not
                            // just the part the regex matched.
                            domainList.Add(domainRule.DomainName, formattedRangeText);
                            result = true;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "ExtractDocumentLayoutDomainValueFromParagraph failed");
            }

            return result;
        }
        /// <summary>
        /// Joins the text of paragraphs from cursor onward for as long as the combined text still
        /// matches the rule. It returns the offset of the last paragraph that kept the match, or -1
        /// if none did. Example: cursor 5, the text of 5 matches, the text of 5+6 matches and 5+6+7
        /// does not, so the result is 1 and formattedText holds the text of 5+6+7.
        /// </summary>
        private int MatchedSytleRuleParagraphs(Microsoft.Office.Interop.Word.Paragraphs paragraphs, int cursor, LayoutStyleRule rule, out string formattedText)
        {
            formattedText = string.Empty;
            int result = -1;
            try
            {
                // Paragraphs is a 1-based Word collection, so cursor must be a 1-based index and
                // the bound is inclusive.
                for (int i = cursor; i <= paragraphs.Count; i++)
                {
                    Microsoft.Office.Interop.Word.Range rngItem = paragraphs[i]?.Range?.FormattedText;

                    // A paragraph that is blank once CR, LF, tab and surrounding whitespace are
                    // removed ends the block, so a rule can never span an empty line.
                    if (string.IsNullOrEmpty(rngItem?.Text.Replace("\r", "").Replace("\n", "").Replace("\t", "").Trim()))
                    {
                        break;
                    }

                    // Text is added before the match test, so when the loop exits on a failed
                    // match, formattedText also holds the paragraph that broke the match.
                    formattedText = formattedText + rngItem?.Text;
                    Regex regex = rule.GetMatchRuleCompiled();
                    if (regex != null)
                    {
                        var targetMatch = regex.Match(formattedText);
                        if (!targetMatch.Success)
                        {
                            break;
                        }

                        // Updated only while the joined text still matches, so the result points
                        // at the last good paragraph.
                        result = i - cursor;
                    }
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "MatchedSytleRuleParagraphs failed");
            }

            return result;
        }


        /// <summary>
        /// Applies only the rule's CN font family and its font size. Empty or non-positive values
        /// leave the range unchanged. Returns false for a null range or rule, and also when a
        /// setter throws.
        /// </summary>
        public bool SetRangeBodyFontAndSizeFromTemplateRule(Microsoft.Office.Interop.Word.Range range, CyroTra.DocLayouts.LayoutStyleRule layoutStyleRule)
        {
            bool result = false;
            try
            {
                if (range == null || layoutStyleRule == null)
                {
                    return false;
                }

                if (!string.IsNullOrEmpty(layoutStyleRule.Format.Font.FontFamilyCN))
                {
                    SetRangeFontFamily(range, layoutStyleRule.Format.Font.FontFamilyCN);
                }

                if (layoutStyleRule.Format.Font.FontSize > 0)
                {
                    SetRangeFontSize(range, layoutStyleRule.Format.Font.FontSize);
                }
                result = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "SetRangeBodyFontAndSizeFromTemplateRule failed");
            }
            return result;
        }
        /// <summary>
        /// The paragraph-only part of a rule: line spacing and before/after spacing are always set,
        /// alignment only when given, and first-line indent only when positive.
        /// </summary>
        private bool SetBodyPragraphStyleFromTemplateRule(Microsoft.Office.Interop.Word.Range range, CyroTra.DocLayouts.LayoutStyleRule layoutStyleRule)
        {
            bool result = false;
            try
            {
                if (range == null || layoutStyleRule == null)
                {
                    return false;
                }

                // RowHeightType is passed as its integer value, so the numbering of the enum has
                // to match what SetParagraphLineSpacing expects.
                SetParagraphLineSpacing(range, (int)(layoutStyleRule.Format.Paragraph.RowHeightType), layoutStyleRule.Format.Paragraph.RowHeightValue);
                SetParagraphSpaceBeforeAfter(range.ParagraphFormat, layoutStyleRule.Format.Paragraph.ParagraphSpaceBefore, layoutStyleRule.Format.Paragraph.ParagraphSpaceAfter);

                if (!string.IsNullOrEmpty(layoutStyleRule.Format.Paragraph.ParagraphAlignment))
                {
                    SetParagraphAlignment(range, layoutStyleRule.Format.Paragraph.ParagraphAlignment);
                }

                if (layoutStyleRule.Format.Paragraph.FirstLineIndent > 0)
                {
                    SetParagraphFirstLineIndentByCharsCount(range, layoutStyleRule.Format.Paragraph.FirstLineIndent);
                }
                result = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "SetBodyPragraphStyleFromTemplateRule failed");
            }
            return result;
        }
        /// <summary>
        /// Picks the style rule for one paragraph, using the rule id recorded in itemLayoutDataInfo
        /// during recognition, and applies it. It does nothing if the template has no rules or no
        /// id was recorded.
        /// </summary>
        private void SetPragraphStyleFromTemplate(Microsoft.Office.Interop.Word.Paragraph paragraph, LayoutTemplateDef layoutTemplate, DocumentLayoutDataInfo itemLayoutDataInfo = null)
        {
            try
            {
                if (!(layoutTemplate?.StyleRules?.Count > 0))
                {
                    return;
                }

                LayoutStyleRule layoutStyleRule = null;

                string targetRuleId = itemLayoutDataInfo?.MatchedStyleRuleId;

                if (string.IsNullOrEmpty(targetRuleId))
                {
                    return;
                }

                layoutStyleRule = layoutTemplate.GetStyleRule(targetRuleId);

                // A heading row whose recorded id is missing from the template falls back to the
                // rule with id "heading_default". Non-heading rows get no fallback.
                if (layoutStyleRule == null && itemLayoutDataInfo != null && itemLayoutDataInfo.LayoutData?.IsHeadingRow == true)
                {
                    targetRuleId = "heading_default";
                    layoutStyleRule = layoutTemplate.GetStyleRule(targetRuleId);
                }
                if (layoutStyleRule == null)
                {
                    // Reports the last id tried, which is "heading_default" when the fallback was
                    // used.
                    _AppLogger.Error($"SetPragraphStyleFromTemplate failed, not found ruleId: {targetRuleId}");
                    return;
                }
                SetPragraphStyleFromTemplateRule(paragraph, layoutStyleRule);
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "SetPragraphStyleFromTemplate failed");
            }
        }
        /// <summary>
        /// Styles a paragraph as a whole, or cut into pieces at qualifying "/" characters. Each "/"
        /// it cuts at is left out of every piece, so it keeps its current formatting.
        /// </summary>
        private void SetPragraphStyleFromTemplateRule(Microsoft.Office.Interop.Word.Paragraph paragraph, CyroTra.DocLayouts.LayoutStyleRule layoutStyleRule)
        {
            try
            {
                if (layoutStyleRule == null)
                {
                    return;
                }
                string paragraphText = paragraph.Range.Text;

                if (!paragraphText.Contains("/"))
                {
                    SetRangeStyleFromTemplateRule(paragraph.Range, layoutStyleRule);
                    return;
                }

                // Match.Index is a 0-based position in the text, and Range.Characters is 1-based,
                // hence the +1 below.
                Regex regex = new Regex("/");
                MatchCollection matchCollection = regex.Matches(paragraphText);
                Range rng = paragraph.Range;
                List<int> slashIndex = new List<int>();
                foreach (var item in matchCollection)
                {
                    int index = ((Match)item).Index + 1;
                    var rngchar = rng.Characters[index];
                    // The character is checked again because positions in Range.Text can drift
                    // from Characters when the paragraph holds objects.
                    if (rngchar.Text == "/")
                    {
                        // A slash counts as a cut point if its own range holds an inline shape.
                        // Because Document.Shapes counts every floating shape in the whole
                        // document, any document with at least one floating shape also makes every
                        // slash a cut point.
                        if ((rngchar.InlineShapes.Count > 0) || rngchar.Document.Shapes.Count > 0)
                        {
                            // This stores an absolute document position, not an offset inside the
                            // paragraph.
                            slashIndex.Add(rngchar.Start);
                        }
                    }
                }
                if (slashIndex.Count == 0)
                {
                    SetRangeStyleFromTemplateRule(paragraph.Range, layoutStyleRule);
                    return;
                }

                // start is an offset from rng.Start. Example: paragraph at 100 with text "ab/cd"
                // and the slash at 102 gives a first piece 100–102 ("ab"), then start = 3, and the
                // tail runs from 103 to the end ("cd" plus the paragraph mark).
                int start = 0;
                foreach (int end in slashIndex)
                {
                    // Duplicate gives an independent range, so moving its Start and End does not
                    // move the paragraph range rng.
                    Microsoft.Office.Interop.Word.Range rngTemp = rng.Duplicate;
                    rngTemp.Start = rng.Start + start;
                    rngTemp.End = end;
                    if (rngTemp.Start < rng.End)
                    {
                        SetRangeStyleFromTemplateRule(rngTemp, layoutStyleRule);
                        start = (end - rng.Start) + 1;
                    }

                }
                // The text after the last cut point, including the paragraph mark, is styled here.
                Microsoft.Office.Interop.Word.Range rngTemp2 = rng.Duplicate;

                rngTemp2.Start = rng.Start + start;
                rngTemp2.End = rng.End;
                if (rngTemp2.Start < rng.End)
                {
                    SetRangeStyleFromTemplateRule(rngTemp2, layoutStyleRule);
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "SetPragraphStyleFromTemplateRule failed");
            }
        }
        /// <summary>
        /// Applies every font and paragraph setting of a rule to one range. Unlike
        /// SetRangeFormatFontStyle, bold, italic, underline and color are always written, even when
        /// the rule leaves them at their defaults.
        /// </summary>
        private void SetRangeStyleFromTemplateRule(Microsoft.Office.Interop.Word.Range itemRange, CyroTra.DocLayouts.LayoutStyleRule layoutStyleRule)
        {
            try
            {
                if (layoutStyleRule == null)
                {
                    return;
                }

                if (!string.IsNullOrEmpty(layoutStyleRule.Format.Font.FontFamilyCN))
                {
                    SetRangeFontFamily(itemRange, layoutStyleRule.Format.Font.FontFamilyCN);
                }

                // The EN font is set after the CN font so it applies to Latin letters and digits.
                // It is skipped when it names the same font, since the CN call has already set it.
                if (!string.IsNullOrEmpty(layoutStyleRule.Format.Font.FontFamilyEN) && (layoutStyleRule.Format.Font.FontFamilyEN != layoutStyleRule.Format.Font.FontFamilyCN))
                {
                    SetRangeEnglishAndDigitFontName(itemRange, layoutStyleRule.Format.Font.FontFamilyEN);
                }

                if (layoutStyleRule.Format.Font.FontSize > 0)
                {
                    SetRangeFontSize(itemRange, layoutStyleRule.Format.Font.FontSize);
                }

                SetParagraphLineSpacing(itemRange, (int)(layoutStyleRule.Format.Paragraph.RowHeightType), layoutStyleRule.Format.Paragraph.RowHeightValue);
                SetParagraphSpaceBeforeAfter(itemRange.ParagraphFormat, layoutStyleRule.Format.Paragraph.ParagraphSpaceBefore, layoutStyleRule.Format.Paragraph.ParagraphSpaceAfter);

                if (!string.IsNullOrEmpty(layoutStyleRule.Format.Paragraph.ParagraphAlignment))
                {
                    SetParagraphAlignment(itemRange, layoutStyleRule.Format.Paragraph.ParagraphAlignment);
                }

                if (layoutStyleRule.Format.Paragraph.FirstLineIndent > 0)
                {
                    SetParagraphFirstLineIndentByCharsCount(itemRange, layoutStyleRule.Format.Paragraph.FirstLineIndent);
                }

                SetRangeFontBoldItalicUnderline(itemRange, layoutStyleRule.Format.Font.Bold, layoutStyleRule.Format.Font.Italic, layoutStyleRule.Format.Font.Underline);
                SetRangeFontWdColor(itemRange, layoutStyleRule.Format.Font.FontColor);

            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "SetPragraphStyleFromTemplateRule failed");
            }
        }

        /// <summary>
        /// Applies a LayoutFontStyle to a range. Family, size and color are set only when given;
        /// bold, italic and underline are always set. This is the write-side match of
        /// GetRangeFormatFontStyle.
        /// </summary>
        public bool SetRangeFormatFontStyle(Microsoft.Office.Interop.Word.Range range, CyroTra.DocLayouts.LayoutFontStyle layoutFontStyle)
        {
            bool result = false;
            try
            {
                if (range == null || layoutFontStyle == null)
                {
                    return false;
                }

                if (!string.IsNullOrEmpty(layoutFontStyle.FontFamilyCN))
                {
                    SetRangeFontFamily(range, layoutFontStyle.FontFamilyCN);
                }

                if (layoutFontStyle.FontSize > 0)
                {
                    SetRangeFontSize(range, layoutFontStyle.FontSize);
                }

                if (!string.IsNullOrEmpty(layoutFontStyle.FontColor))
                {
                    SetRangeFontWdColor(range, layoutFontStyle.FontColor);
                }

                SetRangeFontBoldItalicUnderline(range, layoutFontStyle.Bold, layoutFontStyle.Italic, layoutFontStyle.Underline);

                result = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "SetRangeFormatFontStyle failed");
            }
            return result;
        }
        /// <summary>
        /// Reads a range's font into a LayoutFontStyle, turning Word's color integer into a
        /// "#rrggbb" string. Returns null for a null range or on any failure.
        /// </summary>
        public LayoutFontStyle GetRangeFormatFontStyle(Microsoft.Office.Interop.Word.Range range)
        {
            LayoutFontStyle result = null;
            try
            {
                if (range == null)
                {
                    return null;
                }
                int color = 0;
                // Fill.ForeColor can throw for some ranges, so the plain Font.Color value is used
                // instead.
                try { color = range.Font.Fill.ForeColor.RGB; } catch { color = (int)(range.Font.Color); }

                // Word's RGB integer keeps red in the low byte, then green, then blue. For example
                // 0x0000FF gives r=255, g=0, b=0 and the string "#ff0000".
                byte r = (byte)((color) & 0xFF);
                byte g = (byte)((color >> 8) & 0xFF);
                byte b = (byte)((color >> 16) & 0xFF);

                string hexColor = string.Format("#{0:x2}{1:x2}{2:x2}", r, g, b);

                // Word reports one font name per range here, so the CN and EN family get the same
                // value. Bold, italic and underline count as set for any nonzero value.
                result = new LayoutFontStyle()
                {
                    FontFamilyCN = range.Font.Name,
                    FontFamilyEN = range.Font.Name,
                    FontSize = range.Font.Size,
                    FontColor = hexColor,
                    Bold = range.Font.Bold != 0,
                    Italic = range.Font.Italic != 0,
                    Underline = range.Font.Underline != 0
                };
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "GetRangeFormatFontStyle failed");
            }
            return result;
        }
        /// <summary>
        /// Write-side match of GetRangeFormatParagraphStyle. First-line indent is applied only when
        /// positive, but left and right indents are applied for any nonzero value, so negative
        /// indents pass through.
        /// </summary>
        public bool SetRangeFormatParagraphStyle(Microsoft.Office.Interop.Word.Range range, CyroTra.DocLayouts.LayoutParagraphSytle layoutParagraphSytle)
        {
            bool result = false;
            try
            {
                if (range == null || layoutParagraphSytle == null)
                {
                    return false;
                }

                SetParagraphLineSpacing(range, (int)(layoutParagraphSytle.RowHeightType), layoutParagraphSytle.RowHeightValue);
                SetParagraphSpaceBeforeAfter(range.ParagraphFormat, layoutParagraphSytle.ParagraphSpaceBefore, layoutParagraphSytle.ParagraphSpaceAfter);
                if (!string.IsNullOrEmpty(layoutParagraphSytle.ParagraphAlignment))
                {
                    SetParagraphAlignment(range, layoutParagraphSytle.ParagraphAlignment);
                }
                if (layoutParagraphSytle.FirstLineIndent > 0)
                {
                    SetParagraphFirstLineIndentByCharsCount(range, layoutParagraphSytle.FirstLineIndent);
                }
                if (layoutParagraphSytle.TextIndentBefore != 0)
                {
                    SetParagraphLeftIndentByCharsCount(range, layoutParagraphSytle.TextIndentBefore);
                }
                if (layoutParagraphSytle.TextIndentAfter != 0)
                {
                    SetParagraphRightIndentByCharsCount(range, layoutParagraphSytle.TextIndentAfter);
                }

                result = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "SetRangeFormatParagraphStyle failed");
            }
            return result;
        }
        /// <summary>
        /// Reads a range's paragraph format into a LayoutParagraphSytle. Indents are taken in
        /// character units, the unit the write side uses.
        /// </summary>
        public LayoutParagraphSytle GetRangeFormatParagraphStyle(Microsoft.Office.Interop.Word.Range range)
        {
            LayoutParagraphSytle result = null;
            try
            {
                if (range == null)
                {
                    return null;
                }
                // Alignments other than the four listed, such as distributed, are reported as
                // "left".
                string alignment = "left";
                if (range.ParagraphFormat.Alignment == WdParagraphAlignment.wdAlignParagraphLeft)
                {
                    alignment = "left";
                }
                else if (range.ParagraphFormat.Alignment == WdParagraphAlignment.wdAlignParagraphCenter)
                {
                    alignment = "center";
                }
                else if (range.ParagraphFormat.Alignment == WdParagraphAlignment.wdAlignParagraphRight)
                {
                    alignment = "right";
                }
                else if (range.ParagraphFormat.Alignment == WdParagraphAlignment.wdAlignParagraphJustify)
                {
                    alignment = "justify";
                }

                result = new LayoutParagraphSytle()
                {
                    ParagraphAlignment = alignment,
                    FirstLineIndent = range.ParagraphFormat.CharacterUnitFirstLineIndent,
                    ParagraphSpaceBefore = range.ParagraphFormat.SpaceBefore,
                    ParagraphSpaceAfter = range.ParagraphFormat.SpaceAfter,
                    RowHeightType = (EnumRowHeightType)range.ParagraphFormat.LineSpacingRule,
                    RowHeightValue = range.ParagraphFormat.LineSpacing,
                    TextIndentBefore = range.ParagraphFormat.CharacterUnitLeftIndent,
                    TextIndentAfter = range.ParagraphFormat.CharacterUnitRightIndent
                };
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "GetRangeFormatParagraphStyle failed");
            }
            return result;
        }

        /// <summary>
        /// Only heading rows are changed here; they get the heading style for their recorded level.
        /// A null documentLayoutDataInfo or LayoutData throws, and the exception is logged.
        /// </summary>
        private void ApplyParagraphLayoutData(Microsoft.Office.Interop.Word.Range range, DocumentLayoutDataInfo documentLayoutDataInfo)
        {
            try
            {
                if (documentLayoutDataInfo.LayoutData.IsHeadingRow)
                {
                    int level = documentLayoutDataInfo.LayoutData.HeadingLevel;
                    SetPragraphHeadingStyle(range, level);
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "ApplyParagraphLayoutData failed");
            }
        }

        /// <summary>
        /// Opens the template-adjust dialog for the active template and re-applies the layout when
        /// the dialog closes. The template is captured before the dialog opens, so the result is
        /// applied with the same template object the dialog edited.
        /// </summary>
        private void ArticleLayoutDlgEditTemplateBtn_Click(object sender, EventArgs e)
        {
            try
            {
                if (!(sender is SysInfoDlgButtonViewModel))
                {
                    _AppLogger.Error($"sender is not SysInfoDlgButtonViewModel");
                    return;
                }

                var lastLayoutTemplate = _ActiveDocLayoutTemplate;

                if (lastLayoutTemplate == null)
                {
                    _AppLogger.Error($"lastLayoutTemplate is null");
                    return;
                }

                var dlg = _LayoutTemplatesManger.ShowAdjustLayoutTemplateDialog(Resources.EditLayoutTemplate, lastLayoutTemplate, _ActiveRecognizedLayoutData);

                if (dlg == null)
                {
                    _AppLogger.Error($"new EditLayoutTemplatesManagerDialog failed");
                    return;
                }
                // The dialog is shown elsewhere. This handler runs later, when it closes, and
                // reads _ActiveRecognizedLayoutData as it is at that moment.
                dlg.Closed += (closedSender, closedArgs) =>
                {
                    // The layout is re-applied only when the data changed and the user saved.
                    // Cancelling or closing without a change leaves the document alone.
                    if ((!dlg.IsLayoutDataChanged()) || (!dlg.IsSaved()))
                    {
                        return;
                    }

                    try
                    {
                        ApplyArticleLayoutResult(_ActiveRecognizedLayoutData, lastLayoutTemplate);
                    }
                    catch (Exception ex)
                    {
                        _AppLogger.Error(ex, "invoke apply ArticleLayoutDlgEditTemplateBtn_Click failed");
                    }
                };
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "invoke ArticleLayoutDlgEditTemplateBtn_Click failed");
            }
        }
        /// <summary>
        /// Hands the undo-history restore to the Word service; any failure is only logged.
        /// </summary>
        private void ArticleLayoutRollbackHistoryBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MyThisAddin.AppServiceProvider.OfficeService.WordService.RestoreBackupHistoryBtn_Click();
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "invoke ArticleLayoutRollbackHistoryBtn_Click failed");
            }
        }
        /// <summary>
        /// Sends the active template's id to the AI panel, which opens on navigation page 7 and
        /// sends the request at once. The id goes in ExtendArgs under the key "id". Without an
        /// active template the method does nothing.
        /// </summary>
        private void ArticleLayoutDlgEditTemplateBtn_Click_V2(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_ActiveDocLayoutTemplate == null)
                {
                    return;
                }

                var templateId = _ActiveDocLayoutTemplate.Id;

                MyThisAddin.ActiveDocumentFuncIdChatSendtoAIPanel(new FuncIdChatSendToAIPanelArgs
                {
                    NavPageIdx = (EnumNavPageIdx)(7),
                    ChatFuncId = CyroTra.FUNCTION_ID.NotFound,
                    SystemTipText = "",
                    HasContent = true,
                    Content = "template.Id",
                    ChatInputText = "",
                    InvokeAIPanelFunctions = null,
                    AutoSendChat = true,
                    ExtendArgs = new Dictionary<string, object>() { { "id", templateId } }
                });

            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "invoke ArticleLayoutDlgEditTemplateBtn_Click_V2 failed");
            }
        }

        /// <summary>
        /// Shows a message in the AI panel, built from the LayoutApplyedWithId resource with the
        /// template name filled in. It is sent as a function invoke with no chat text and no
        /// auto-send. This method does not catch exceptions, so failures reach the caller.
        /// </summary>
        private void AIPanelShowArticleLayoutSuccessMessage(string templeteName)
        {
            string msg = string.Format(Resources.LayoutApplyedWithId, templeteName);

            Globals.ThisAddIn.ActiveDocumentFuncIdChatSendtoAIPanel(new CyroTra.FuncIdChatSendToAIPanelArgs
            {
                NavPageIdx = (CyroTra.Services.EnumNavPageIdx)(3),
                ChatFuncId = CyroTra.FUNCTION_ID.Function_Invoke,
                SystemTipText = "",
                HasContent = false,
                Content = "",
                ChatInputText = "",
                AutoSendChat = false,

                InvokeAIPanelFunctions = new List<CyroTra.AiPanelFunctionDefine>() {
                                                new CyroTra.AiPanelFunctionDefine()
                                                {
                                                 FuncId = CyroTra.AIPanel_FUNCTION_ID.AIPanel_ShowInfoMessage,
                                                 Args = new Dictionary<string, CyroTra.FuncArgFields>() {
                                                     {"msg", new CyroTra.FuncArgFields(){ArgName="msg", ArgType="string", ArgValue=msg } }
                                                 }
                                            }
                                        }
            });
        }

        /// <summary>
        /// Returns the selected text range if there is one, with cursor = false. Otherwise it
        /// returns the whole paragraph that holds the caret, with cursor = true. Returns null when
        /// there is no active document or no paragraph contains the caret.
        /// </summary>
        public Range GetActiveDocumentCurcorSelectedRange(out bool cursor)
        {
            cursor = false;
            Range result = null;
            Range selRange = null;
            Microsoft.Office.Interop.Word.Document doc = null;
            bool selectHasText = false;
            try
            {
                doc = _thisWordApp?.ActiveDocument;
                if (doc == null)
                {
                    return null;

                }

                // The caret position is read before GetSelectedRange, so the paragraph search
                // below uses the position at call time.
                int selectStart = _thisWordApp.Selection.Start;
                (selectHasText, selRange) = GetSelectedRange();
                if (selectHasText)
                {
                    result = selRange;
                }
                else
                {
                    // Word's Paragraphs is 1-based, hence i + 1. This is a linear scan, so its
                    // cost grows with the document's paragraph count.
                    for (int i = 0; i < doc.Paragraphs.Count; i++)
                    {
                        var item = doc.Paragraphs[i + 1];
                        if (item != null)
                        {
                            var itemFormatRng = item.Range?.FormattedText;
                        }

                        // Both bounds are inclusive, and a paragraph's End equals the next one's
                        // Start. With paragraphs at 0–10 and 10–20 and the caret at 10, the scan
                        // runs upward and picks the first paragraph.
                        if (selectStart >= item.Range.Start && selectStart <= item.Range.End)
                        {
                            cursor = true;
                            result = item.Range;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "invoke GetActiveDocumentCurcorSelectedRange failed");
            }
            return result;
        }
        /// <summary>
        /// Applies a style rule at the selection as one undo step. Selected text gets only the font
        /// part of the rule; a bare caret gets font, color and paragraph settings on its whole
        /// paragraph.
        /// </summary>
        public bool ApplyArticleRangeLayoutRule(CyroTra.DocLayouts.LayoutStyleRule styleRule)
        {
            bool result = false;
            Microsoft.Office.Interop.Word.Document doc = null;
            Microsoft.Office.Interop.Word.Range selRange = null;
            bool selectHasText = false;
            // The custom undo record groups every change below into one undo entry. It is ended in
            // finally so the record closes even if styling throws.
            var recordUndo = _thisWordApp.UndoRecord;
            recordUndo.StartCustomRecord("undo article layout rule");
            try
            {
                doc = _thisWordApp.ActiveDocument;
                int selectStart = _thisWordApp.Selection.Start;

                // The color is converted before the branch but used only in the caret branch. A
                // conversion failure therefore aborts both branches, and the exception is logged.
                WdColor wdRgbaColor = HexToWdColor(styleRule.Format.Font.FontColor);

                (selectHasText, selRange) = GetSelectedRange();
                if (selectHasText)
                {
                    SetRangeFormatFontStyle(selRange, styleRule.Format.Font);
                    result = true;
                }
                else
                {
                    for (int i = 0; i < doc.Paragraphs.Count; i++)
                    {
                        var item = doc.Paragraphs[i + 1];
                        if (item != null)
                        {
                            var itemFormatRng = item.Range?.FormattedText;
                        }

                        if (selectStart >= item.Range.Start && selectStart <= item.Range.End)
                        {
                            // The color is written directly before SetRangeFormatFontStyle, so the
                            // paragraph still gets a color even when that method skips an empty
                            // FontColor.
                            item.Range.Font.Color = wdRgbaColor;
                            SetRangeFormatFontStyle(item.Range, styleRule.Format.Font);
                            SetRangeFormatParagraphStyle(item.Range, styleRule.Format.Paragraph);
                            result = true;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "invoke ApplyArticleRangeLayoutRule failed");
            }
            finally
            {
                recordUndo.EndCustomRecord();

                // The document reference taken from ActiveDocument is released here, whichever way
                // the method exits.
                CyroTra.OfficeCommon.ReleaseCOMObject(doc);
            }
            return result;
        }

        /// <summary>
        /// Fills an existing rule with the formatting found at the selection or caret. The rule
        /// object is changed in place, and ref only lets the caller pass it; a null rule or Format
        /// throws and leads to a false result.
        /// </summary>
        public bool GetSelectedRangeLayoutStyleRule(ref LayoutStyleRule rule)
        {
            bool result = false;
            try
            {
                Range selRange = GetActiveDocumentCurcorSelectedRange(out bool cursor);
                if (selRange != null)
                {
                    rule.Format.Font = GetRangeFormatFontStyle(selRange);

                    // Paragraph settings are captured when the range is a whole caret paragraph,
                    // or when the rule's scope is "paragraph"; otherwise the rule keeps its
                    // previous paragraph settings.
                    if (cursor || rule.StyleScope == "paragraph")
                    {
                        rule.Format.Paragraph = GetRangeFormatParagraphStyle(selRange);
                    }

                    result = true;
                }

            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "invoke GetLayoutStyleRule failed");
            }
            return result;
        }
        /// <summary>
        /// Returns up to 100 characters of the selected or caret-paragraph text, flattened to one
        /// line. The fixed placeholder is returned when there is no range, when the text is empty
        /// after cleaning, or when an exception occurs.
        /// </summary>
        public string GetSelectedRangePreviewText()
        {
            string previewText = "没有选择测试文本";
            try
            {
                if (GetActiveDocumentCurcorSelectedRange(out _) is Range rngItem)
                {
                    // CR, LF and tab are removed rather than replaced, so words on either side of
                    // a line break are joined with no space between them.
                    string itemText = rngItem?.FormattedText?.Text.Replace("\r", "").Replace("\n", "").Replace("\t", "").Trim();
                    if (!string.IsNullOrEmpty(itemText))
                    {
                        previewText = itemText;
                    }

                    // The check also covers the placeholder, which is shorter than the limit and
                    // is returned unchanged.
                    if (previewText.Length > 100)
                    {
                        previewText = previewText.Substring(0, 100);
                    }
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "invoke GetSelectedRangePreviewText failed");
            }

            return previewText;
        }
    }
}
