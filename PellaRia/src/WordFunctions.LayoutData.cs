/*
 * Merges layout data for the paragraphs of a Word document and then applies template styles to the
 * active document. MergeLocalLayoutData starts from the given layoutData and adds rows from three
 * sources in order: local outline headings, local list items, and template regex rules run over
 * paragraph text. Entries already present are never replaced. ApplyArticleLayoutResult then walks
 * the paragraphs, counting them the same way as the regex pass, and styles each one from its entry
 * or from the body-text rule. ApplyArticleLayoutResultV2 is a separate pass over the active
 * document. It turns list numbering into literal text, extracts domain values, and applies domain,
 * paragraph and character scope styles in that order. Every method except GetWordStyles catches
 * exceptions, logs them through _AppLogger and returns whatever result it had reached.
 */
using Microsoft.Office.Interop.Word;
using Microsoft.Office.Tools.Word;
using CyroTra;
using CyroTra.DocLayouts;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using Word = Microsoft.Office.Interop.Word;

namespace PellaRia
{
    public partial class WordFunctions
    {
        #region Exe the RestServer Command

        /// <summary>
        /// Returns the row-keyed layout data with the outline, list and regex rows added. The
        /// returned dictionary can be the caller's layoutData instance rather than a copy, because
        /// both the else branch below and MergeLayoutOutlineData hand that instance back. If an
        /// exception occurs, the result is whatever had been assigned by then. That is the empty
        /// dictionary if the failure came before the first merge step.
        /// </summary>
        private Dictionary<int, DocumentLayoutDataInfo> MergeLocalLayoutData(Microsoft.Office.Interop.Word.Document doc, Dictionary<int, DocumentLayoutDataInfo> layoutData, LayoutTemplateDef layoutStyleTemplate)
        {
            Dictionary<int, DocumentLayoutDataInfo> result = new Dictionary<int, DocumentLayoutDataInfo>();
            try
            {
                List<DocFlatOutlineNode> localLayoutOutline = GetFlatDocumentOutline();                
                List<DocListFormatItemDefine> localParagraphsListList = GetParagraphsListFormatItems();
                // A null list makes the null-conditional Count null, and the comparison is then
                // false. So a null outline and an empty one both take the else branch.
                if (localLayoutOutline?.Count > 0)
                {
                    result = MergeLayoutOutlineData(layoutData, localLayoutOutline);
                }
                else
                {
                    // From here on, the writes below go straight into the caller's layoutData.
                    result = layoutData;
                }

                if (localParagraphsListList?.Count > 0)
                {
                    result = MergeLayoutParagraphsListData(result, localParagraphsListList);
                }

                if (doc != null)
                {
                    // The regex pass runs only for documents with more than two paragraphs.
                    // Shorter documents keep just the merged outline and list rows.
                    if (doc.Paragraphs?.Count > 2)
                    {
                        int layoutDataRowIndex = -1;
                        for (int i = 0; i < doc.Paragraphs.Count; i++)
                        {
                            // Word's Paragraphs collection is 1-based, so loop index i maps to
                            // paragraph i + 1.
                            Microsoft.Office.Interop.Word.Paragraph paragraph = doc.Paragraphs[i + 1];
                            // The text is normalized the same way as in ApplyArticleLayoutResult:
                            // carriage returns, line feeds and tabs are removed and the result is
                            // trimmed. Both passes therefore count the same paragraphs.
                            string formattedRangeText = paragraph.Range.Text.Replace("\r", "").Replace("\n", "").Replace("\t", "").Trim();
                            // Blank paragraphs are skipped before the counter moves, so row
                            // indices count only paragraphs with text. For example, the paragraphs
                            // "Title", "" and "Body" become rows 0 and 1.
                            if (string.IsNullOrEmpty(formattedRangeText) || string.IsNullOrWhiteSpace(formattedRangeText))
                            {
                                continue;
                            }

                            // The row index advances even for paragraphs skipped below (existing
                            // entry, table, or a lone "/"). This keeps later row numbers aligned
                            // with the counter in ApplyArticleLayoutResult.
                            layoutDataRowIndex++;

                            // Rows that already have an entry, from the cloud data or the local
                            // outline and list merges, keep it. Regex rules only fill gaps.
                            if (result.ContainsKey(layoutDataRowIndex))
                            {
                                continue;
                            }

                            // Paragraphs inside tables get an index but no regex-derived entry.
                            if (paragraph.Range.Tables.Count > 0)
                            {
                                continue;
                            }

                            if (formattedRangeText == "/")
                            {
                                continue;
                            }

                            // Rules are tried in the order of StyleRules, and the first match that
                            // is kept ends the loop. Rule order is therefore the priority.
                            foreach (LayoutStyleRule ruleItem in layoutStyleTemplate.StyleRules)
                            {
                                string regexRule = ruleItem.GetMatchRule();
                                if (string.IsNullOrEmpty(regexRule))
                                {
                                    continue;
                                }

                                Match match = Regex.Match(formattedRangeText, regexRule, RegexOptions.Singleline);
                                if (match.Success)
                                {
                                    // The tuple's first item is stored as OriginalTextLen and its
                                    // second as Text. IsAbbreviatedText is set whenever the
                                    // returned text's length differs from that first item.
                                    var textData = GetThumbnailPrefixText(formattedRangeText, 10);
                                    var textLen = textData.Item1;
                                    var tempText = textData.Item2;
                                    DocumentLayoutDataInfo stylematched = new DocumentLayoutDataInfo()
                                    {
                                        RowIndex = layoutDataRowIndex,
                                        Text = tempText,
                                        OriginalTextLen = textLen,
                                        IsAbbreviatedText = textLen == tempText.Length ? false : true,
                                        LayoutData = new DocumentRowLayout()
                                        {
                                            IsHeadingRow = false,
                                            HeadingLevel = 0,
                                            IsMainTitleRow = false,
                                            IsSubTitleRow = false,
                                            IsUnorderedListRow = false,
                                            IsOrderedListRow = false,
                                            IsDateRow = false,
                                            IsCompanyRow = false
                                        },
                                        MatchedStyleRuleId = ruleItem.RuleId
                                    };

                                    // When the title rule matches any row other than 0, the
                                    // continue moves on to the next rule. A later rule can still
                                    // claim the paragraph.
                                    if (ruleItem.RuleId == "rule_title")
                                    {
                                        //只能匹配第一段标题
                                        if (layoutDataRowIndex != 0)
                                        {
                                            continue;
                                        }
                                        stylematched.LayoutData.IsMainTitleRow = true;
                                        result[layoutDataRowIndex] = stylematched;
                                        break;
                                    }
                                    result[layoutDataRowIndex] = stylematched;
                                    break;

                                }
                            }
                        }
                    }
                }
                // A normal exit returns the merged dictionary, which may be the caller's own
                // instance.
                return result;
            }
            catch (Exception exp)
            {
                _AppLogger.Error(exp, $"MergeLayoutData failed");
            }
            return result;
        }

        /// <summary>
        /// Adds one ordered-list row per list item whose ParagraphIndex has no entry yet. The Title
        /// is used in full, with no abbreviation. Items sharing a ParagraphIndex overwrite each
        /// other in tempData, so the last one wins. An exception inside the loop, for example from
        /// a null Title, makes the method return the empty dictionary created at the start rather
        /// than layoutData.
        /// </summary>
        private Dictionary<int, DocumentLayoutDataInfo> MergeLayoutParagraphsListData(Dictionary<int, DocumentLayoutDataInfo> layoutData, List<DocListFormatItemDefine> localParagraphsListFormatList)
        {
            Dictionary<int, DocumentLayoutDataInfo> result = new Dictionary<int, DocumentLayoutDataInfo>();
            try
            {
                Dictionary<int, DocumentLayoutDataInfo> tempData = new Dictionary<int, DocumentLayoutDataInfo>();
                foreach (DocListFormatItemDefine item in localParagraphsListFormatList)
                {
                    int i = item.ParagraphIndex;
                    // Existing rows, including headings from the outline merge, take precedence
                    // over list rows.
                    if (layoutData.ContainsKey(i))
                    {
                        continue;
                    }

                    DocumentLayoutDataInfo stylematched = new DocumentLayoutDataInfo()
                    {
                        RowIndex = item.ParagraphIndex,
                        Text = item.Title,
                        OriginalTextLen = item.Title.Length,
                        IsAbbreviatedText = false,
                        LayoutData = new DocumentRowLayout()
                        {
                            IsHeadingRow = false,
                            HeadingLevel = 0,
                            IsMainTitleRow = false,
                            IsSubTitleRow = false,
                            IsUnorderedListRow = false,
                            IsOrderedListRow = true,
                            IsDateRow = false,
                            IsCompanyRow = false
                        }
                    };

                    // The rule id comes from the entry's own ConvertCloudRuleToLocalStyleRule,
                    // called once the initializer has set the layout flags.
                    stylematched.MatchedStyleRuleId = stylematched.ConvertCloudRuleToLocalStyleRule();
                    tempData[item.ParagraphIndex] = stylematched;
                }
                                
                // result becomes layoutData itself, so the caller's dictionary is changed in place
                // when at least one item is new.
                result = layoutData;
                if (tempData?.Count > 0)
                {
                    foreach (KeyValuePair<int, DocumentLayoutDataInfo> item in tempData)
                    {
                        result[item.Key] = item.Value;
                    }
                }
                return result;
            }
            catch (Exception exp)
            {
                _AppLogger.Error(exp, $"MergeLayoutOutlineData failed");
            }
            return result;
        }

        /// <summary>
        /// Adds a heading row per outline node whose ParagraphIndex is not yet in layoutData, with
        /// HeadingLevel taken from the node's Level. New rows are gathered in tempData first, so
        /// duplicate indices in the outline resolve to the last node.
        /// </summary>
        private Dictionary<int, DocumentLayoutDataInfo> MergeLayoutOutlineData(Dictionary<int, DocumentLayoutDataInfo> layoutData, List<DocFlatOutlineNode> localLayoutOutline)
        {
            Dictionary<int, DocumentLayoutDataInfo> result = new Dictionary<int, DocumentLayoutDataInfo>();
            try
            {
                Dictionary<int, DocumentLayoutDataInfo> tempData = new Dictionary<int, DocumentLayoutDataInfo>();

                foreach (DocFlatOutlineNode item in localLayoutOutline)
                {
                    int i = item.ParagraphIndex;
                    if (layoutData.ContainsKey(i))
                    {
                        continue;
                    }

                    DocumentLayoutDataInfo stylematched = new DocumentLayoutDataInfo()
                    {
                        RowIndex = item.ParagraphIndex,
                        Text = item.Title,
                        OriginalTextLen = item.Title.Length,
                        IsAbbreviatedText = false,
                        LayoutData = new DocumentRowLayout()
                        {
                            IsHeadingRow = true,
                            HeadingLevel = item.Level,
                            IsMainTitleRow = false,
                            IsSubTitleRow = false,
                            IsUnorderedListRow = false,
                            IsOrderedListRow = false,
                            IsDateRow = false,
                            IsCompanyRow = false
                        }
                    };

                    stylematched.MatchedStyleRuleId = stylematched.ConvertCloudRuleToLocalStyleRule();                    
                    tempData[item.ParagraphIndex] = stylematched;
                }
               
                // After this assignment the returned dictionary is layoutData itself, so headings
                // are written into it. MergeLocalLayoutData then passes that same instance to the
                // list merge.
                result = layoutData;
                if (tempData?.Count > 0)
                {
                    foreach (KeyValuePair<int, DocumentLayoutDataInfo> item in tempData)
                    {
                        result[item.Key] = item.Value;
                    }
                }
                return result;
            }
            catch (Exception exp)
            {
                _AppLogger.Error(exp, $"MergeLayoutOutlineData failed");
            }
            return result;
        }

        /// <summary>
        /// 设置段落中的图像的对齐方式
        /// </summary>
        private bool SetPragraphInLineImageAlignment(Microsoft.Office.Interop.Word.Range range, LayoutTemplateDef layoutStyleTemplate)
        {
            // Returns true only when the template has an "inline_image_field" rule and its
            // paragraph alignment was applied to the range. A null template, a missing rule or an
            // exception gives false.
            bool result = false;
            try
            {
                if (layoutStyleTemplate == null)
                {
                    return false;
                }
                var inlineImageJudgeterm = layoutStyleTemplate.GetStyleRule("inline_image_field");
                if (inlineImageJudgeterm == null)
                {
                    return false;
                }
                SetParagraphAlignment(range, inlineImageJudgeterm.Format.Paragraph.ParagraphAlignment);
                result = true;
            }
            catch (Exception exp)
            {
                _AppLogger.Error(exp, $"SetPragraphInLineImageAlignment failed");
            }
            return result;
        }
        /// <summary>
        /// Applies merged layout rows to the active document. Rows are numbered here the same way
        /// as in MergeLocalLayoutData: only paragraphs with non-blank normalized text advance
        /// layoutDataIndex. Heading rows first get ApplyParagraphLayoutData and then the template
        /// style. Every other entry gets only the template style. Paragraphs without an entry get
        /// the body-text rule.
        /// </summary>
        private bool ApplyArticleLayoutResult(Dictionary<int, DocumentLayoutDataInfo> layoutData, LayoutTemplateDef layoutStyleTemplate)
        {
            bool result = false;
            Microsoft.Office.Interop.Word.Document doc = null;
            try
            {
                doc = _thisWordApp.ActiveDocument;
                if (doc == null)
                {
                    return false;
                }

                // The count is read once. Nothing in this loop adds or removes paragraphs.
                int totalParagraphsCount = doc.Paragraphs.Count;
                int paragraphIndex = 0;
                int layoutDataIndex = -1;
                List<string> invalidItems = new List<string>() { "\r", "\n", "\t", "/", " " };
                var bodyTextStyleRule = layoutStyleTemplate.GetStyleRule("body_text");
                if(bodyTextStyleRule != null)
                {
                    // Body font and size are set across the whole content before the per-paragraph
                    // loop. Paragraph-level styling below runs on top of that base.
                    SetRangeBodyFontAndSizeFromTemplateRule(doc.Range(doc.Content.Start, doc.Content.End), bodyTextStyleRule);                    
                }

                for (paragraphIndex = 1; paragraphIndex <= totalParagraphsCount; paragraphIndex++)
                {
                    Microsoft.Office.Interop.Word.Paragraph paragraph = doc.Paragraphs[paragraphIndex];
                    Microsoft.Office.Interop.Word.Range range = paragraph?.Range?.FormattedText;                    
                    string formattedRangeText = range?.Text.Replace("\r", "").Replace("\n", "").Replace("\t", "").Trim();
                    if (string.IsNullOrEmpty(formattedRangeText))
                    {
                        continue;
                    }
                    // The index advances before the image check, so image paragraphs use up a row
                    // number just as they do in the regex pass.
                    layoutDataIndex++;
                    // inValidItem is true for a paragraph with real text. After the stripping and
                    // the empty check above, it is false only when the text is exactly "/".
                    bool inValidItem = range != null && !string.IsNullOrWhiteSpace(formattedRangeText) && !invalidItems.Any(x => formattedRangeText == x);
                    // Document.Shapes counts floating shapes anywhere in the document. So a "/"
                    // paragraph takes this branch whenever the document has any floating shape,
                    // even if the paragraph has no inline picture or table of its own.
                    if (!inValidItem && (paragraph?.Range?.InlineShapes.Count > 0 || paragraph?.Range?.Tables.Count > 0 || paragraph.Range.Document.Shapes.Count > 0))
                    {
                        SetPragraphInLineImageAlignment(paragraph.Range, layoutStyleTemplate);
                        continue;
                    }
                    if (layoutData.ContainsKey(layoutDataIndex))
                    {
                        var layoutItemData = layoutData[layoutDataIndex];
                        // Only heading rows get the explicit layout data. Every row with an entry,
                        // headings included, then gets the template style.
                        if (layoutItemData.LayoutData.IsHeadingRow)
                        {
                            this.ApplyParagraphLayoutData(paragraph.Range, layoutItemData);
                        }
                        SetPragraphStyleFromTemplate(paragraph, layoutStyleTemplate, layoutItemData);
                    }
                    else
                    {                        
                        SetBodyPragraphStyleFromTemplateRule(paragraph.Range, bodyTextStyleRule);                        
                    }
                }
                result = true;
                return result;
            }
            catch (Exception exp)
            {
                _AppLogger.Error(exp, $"ApplyArticleLayoutResult failed");
            }
            finally
            {
                // The reference taken from ActiveDocument is released on every exit path: the
                // early false return, a normal return, and a caught exception.
                OfficeCommon.ReleaseCOMObject(doc);
            }
            return result;
        }

        /// <summary>
        /// Maps 1-based paragraph numbers to the visible list label. Bullets get ListValue plus a
        /// period, so the third item gives "3.". Simple and outline numbering use ListString as
        /// Word renders it. Other list types produce no entry. ApplyArticleLayoutResultV2 reads all
        /// labels up front, before it strips any numbering, because removing one item's numbering
        /// can renumber the items after it.
        /// </summary>
        private Dictionary<int, string> GetDocumentParagraphsListFormats(Microsoft.Office.Interop.Word.Document doc)
        {
            Dictionary<int, string> result = new Dictionary<int, string>();
            try
            {
                for (int i = 1; i <= doc.Paragraphs.Count; i++)
                {
                    Paragraph para = doc.Paragraphs[i];
                    ListFormat lf = para.Range.ListFormat;

                    if (lf.ListType != WdListType.wdListNoNumbering)
                    {
                        string text = "";
                        if (lf.ListType == WdListType.wdListBullet)
                        {
                            text = para.Range.ListFormat.ListValue.ToString() + ".";
                        }
                        else if (lf.ListType == WdListType.wdListSimpleNumbering || lf.ListType == WdListType.wdListOutlineNumbering)
                        {
                            text = para.Range.ListFormat.ListString;
                        }

                        if (!string.IsNullOrEmpty(text))
                        {
                            result.Add(i, text);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                _AppLogger.Error(exp, $"GetDocumentParagraphsListFormats failed");
            }
            return result;
        }

        /// <summary>
        /// Applies the first matching domain rule whose name has a value in rules. For a string
        /// value, the paragraph must start with it. It then gets the rule's paragraph style, and
        /// the rule loop stops whether or not the text equals the value exactly. For a string[]
        /// value, the first matching prefix is used, and the loop moves on to the next rule unless
        /// the match was exact. The return value is true only for an exact match. A prefix-only
        /// match still styles the paragraph but returns false.
        /// </summary>
        private bool ApplyArticleLayoutDomainScope(Word.Document doc, Word.Paragraph paragraph, LayoutTemplateDef template, Dictionary<string, dynamic> rules, string formattedRangeText)
        {
            bool result = false;
            try
            {
                List<LayoutStyleRule> domainStyleRules = template.GetStyleRuleList("domain");
                var bodyTextStyleRule = template.GetStyleRule("body_text");
                int paragraphStart = paragraph.Range.Start;
                int paragraphEnd = paragraph.Range.End;
                foreach (LayoutStyleRule styleRule in domainStyleRules)
                {
                    // Values are dynamic, so only runtime strings and string arrays are acted on.
                    // A value of any other type is ignored.
                    if (rules.TryGetValue(styleRule.Name, out dynamic data))
                    {
                        if (data is string)
                        {
                            if (!formattedRangeText.StartsWith(data.ToString()))
                            {
                                continue;
                            }
                            Microsoft.Office.Interop.Word.Style style = _StylesManager.GetTemplateStyle(doc, styleRule);
                            paragraph.set_Style(style);
                            // The text from ApplyArticleLayoutResultV2 keeps its trailing
                            // paragraph mark, so both sides are trimmed before comparing. For
                            // example, "To:\r" equals the value "To:".
                            result = formattedRangeText.Trim() == data.ToString().Trim();
                            break;
                        }
                        else if (data is string[])
                        {
                            string[] dataStrings = data as string[];
                            for (int i = 0; i < dataStrings.Length; i++)
                            {
                                if (formattedRangeText.StartsWith(dataStrings[i]))
                                {
                                    // When the text runs more than three characters past the
                                    // prefix, the paragraph gets the body style and only the
                                    // prefix gets the rule's character style. Example: the prefix
                                    // "To:" on "To: Finance\r" leaves 12 - 3 = 9 characters, so
                                    // only the first 3 characters are restyled. On "To:\r", 4 - 3
                                    // = 1, so the whole paragraph takes the rule style.
                                    if (formattedRangeText.Length - dataStrings[i].Length > 3)
                                    {
                                        if (bodyTextStyleRule != null)
                                        {
                                            Microsoft.Office.Interop.Word.Style bodyTextStyle = _StylesManager.GetTemplateStyle(doc, bodyTextStyleRule);
                                            paragraph.set_Style(bodyTextStyle);
                                        }

                                        Microsoft.Office.Interop.Word.Style style1 = _StylesManager.GetTemplateStyle(doc, styleRule, WdStyleType.wdStyleTypeCharacter);
                                        doc.Range(paragraphStart, paragraphStart + dataStrings[i].Length).set_Style(style1);
                                    }
                                    else
                                    {
                                        Microsoft.Office.Interop.Word.Style style2 = _StylesManager.GetTemplateStyle(doc, styleRule);
                                        paragraph.set_Style(style2);
                                    }
                                    result = formattedRangeText.Trim() == dataStrings[i].Trim();
                                    break;
                                }
                            }
                        }
                        if (result)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                _AppLogger.Error(exp, $"ApplyArticleLayoutDomainScope failed");
            }
            return result;
        }

        /// <summary>
        /// Tries each paragraph-scope rule in order, and the first match wins. Each rule is checked
        /// first against its value in rules, as a prefix, and then against its compiled regex. On a
        /// match, matchRuleId receives the rule's Name, not its RuleId. signatureRange is set only
        /// if it is still null and the rule is a date field, so across calls it keeps the first
        /// date-field paragraph.
        /// </summary>
        private bool ApplyArticleLayoutParagraphScope(Microsoft.Office.Interop.Word.Document doc, Microsoft.Office.Interop.Word.Paragraph paragraph,
            LayoutTemplateDef template, Dictionary<string, dynamic> rules, string formattedRangeText, int hasDataParagraphIndex, ref string matchRuleId, ref Microsoft.Office.Interop.Word.Range signatureRange)
        {
            bool result = false;
            try
            {
                List<LayoutStyleRule> scopeStylesRuleList = template.GetStyleRuleList("paragraph");
                var bodyTextStyleRule = template.GetStyleRule("body_text");
                int paragraphStart = paragraph.Range.Start;
                int paragraphEnd = paragraph.Range.End;
                foreach (LayoutStyleRule scopStylerule in scopeStylesRuleList)
                {
                    bool matched = false;
                    if (rules.TryGetValue(scopStylerule.Name, out dynamic data))
                    {
                        if (data is string)
                        {
                            // A string value that is not a prefix skips this rule entirely,
                            // including its regex. A string[] with no matching prefix falls
                            // through to the regex check instead.
                            if (!formattedRangeText.StartsWith(data.ToString()))
                            {
                                continue;
                            }
                            Word.Style style = _StylesManager.GetTemplateStyle(doc, scopStylerule);
                            paragraph.set_Style(style);
                            matched = true;
                        }
                        else if (data is string[])
                        {
                            string[] dataStrings = data as string[];
                            for (int i = 0; i < dataStrings.Length; i++)
                            {
                                if (formattedRangeText.StartsWith(dataStrings[i]))
                                {
                                    // This uses the same more-than-three-characters split as the
                                    // domain scope: body style for the paragraph and character
                                    // style for the prefix only.
                                    if (formattedRangeText.Length - dataStrings[i].Length > 3)
                                    {
                                        if (bodyTextStyleRule != null)
                                        {
                                            Microsoft.Office.Interop.Word.Style bodyTextStyle = _StylesManager.GetTemplateStyle(doc, bodyTextStyleRule);
                                            paragraph.set_Style(bodyTextStyle);
                                        }
                                        Microsoft.Office.Interop.Word.Style style1 = _StylesManager.GetTemplateStyle(doc, scopStylerule, WdStyleType.wdStyleTypeCharacter);
                                        doc.Range(paragraphStart, paragraphStart + dataStrings[i].Length).set_Style(style1);
                                    }
                                    else
                                    {
                                        Microsoft.Office.Interop.Word.Style style2 = _StylesManager.GetTemplateStyle(doc, scopStylerule);
                                        paragraph.set_Style(style2);
                                    }
                                    matched = true;
                                    break;
                                }
                            }
                        }
                        if (matched)
                        {
                            if (signatureRange == null && scopStylerule.IsRuleDateField())
                            {
                                signatureRange = paragraph.Range;
                            }
                            matchRuleId = scopStylerule.Name;
                            result = true;
                            break;
                        }
                    }

                    // The title and subtitle position limits apply only to the regex path, not to
                    // values from rules. With hasDataParagraphIndex 1, a title regex is skipped
                    // but a subtitle regex may still match. From index 2 on, both are skipped.
                    if (hasDataParagraphIndex >= 1 && scopStylerule.IsRuleTitle())
                    {
                        continue;
                    }
                    if (hasDataParagraphIndex >= 2 && scopStylerule.IsRuleSubTitle())
                    {
                        continue;
                    }

                    // A null compiled regex means the rule has no pattern, so it can match only
                    // through rules.
                    var regex = scopStylerule.GetMatchRuleCompiled();
                    if (regex != null)
                    {
                        Match matchedData = regex.Match(formattedRangeText);
                        if (matchedData.Success)
                        {
                            if (signatureRange == null && scopStylerule.IsRuleDateField())
                            {
                                signatureRange = paragraph.Range;
                            }
                            Microsoft.Office.Interop.Word.Style style = _StylesManager.GetTemplateStyle(doc, scopStylerule);
                            paragraph.set_Style(style);
                            matchRuleId = scopStylerule.Name;
                            result = true;
                            break;
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                _AppLogger.Error(exp, $"ApplyArticleLayoutParagraphScope failed");
            }
            return result;
        }

        /// <summary>
        /// Applies every character-scope rule for which IsInCharacterScopes accepts the paragraph's
        /// matched rule name. It returns the number of ranges styled. A rule can style its rules
        /// value and its regex matches in the same paragraph. For a plain value, only the first
        /// occurrence is styled. For the regex, every match is styled.
        /// </summary>
        private int ApplyArticleLayoutParagraphCharacterScope(Word.Document doc, Word.Paragraph paragraph, LayoutTemplateDef template, Dictionary<string, dynamic> rules, string formattedRangeText, string matchRuleId)
        {
            int result = 0;
            try
            {
                List<LayoutStyleRule> characterStylesRuleList = template.GetStyleRuleList("character");
                // The difference between the full paragraph text and the passed text is the number
                // of leading characters the caller trimmed. In ApplyArticleLayoutResultV2 that is
                // the spaces, tabs and ideographic spaces removed by TrimStart.
                int textStartIndex = paragraph.Range.FormattedText.Text.Length - formattedRangeText.Length;
                foreach (LayoutStyleRule rule in characterStylesRuleList)
                {
                    if (rule.IsInCharacterScopes(matchRuleId))
                    {
                        if (rules.TryGetValue(rule.Name, out dynamic data))
                        {
                            if (data is string)
                            {
                                string value = data.ToString();
                                if (!string.IsNullOrEmpty(value))
                                {
                                    int index = formattedRangeText.IndexOf(value);
                                    if (index != -1)
                                    {
                                        // The offset in the trimmed text plus the trimmed leading
                                        // whitespace is added to the paragraph start. For example,
                                        // with Start = 100 and no leading whitespace, value "ABC"
                                        // at index 4 gives the range 104 to 107, clamped to the
                                        // paragraph end.
                                        int startIndex = paragraph.Range.Start + textStartIndex + index;
                                        int endIndex = startIndex + value.Length;
                                        // 确保不超出段落范围
                                        endIndex = Math.Min(endIndex, paragraph.Range.End);
                                        Microsoft.Office.Interop.Word.Range appliedRange = doc.Range(startIndex, endIndex);
                                        var style = _StylesManager.GetTemplateStyle(doc, rule, WdStyleType.wdStyleTypeCharacter);
                                        appliedRange.set_Style(style);
                                        result += 1;
                                    }
                                }
                            }
                            else if (data is string[])
                            {
                                string[] values = data as string[];
                                foreach (var value in values)
                                {
                                    if (!string.IsNullOrEmpty(value))
                                    {
                                        int index = formattedRangeText.IndexOf(value);
                                        if (index != -1)
                                        {
                                            // The offset arithmetic is the same as for a single
                                            // value, repeated for each array entry that occurs in
                                            // the text.
                                            int startIndex = paragraph.Range.Start + textStartIndex + index;
                                            int endIndex = startIndex + value.Length;
                                            // 确保不超出段落范围
                                            endIndex = Math.Min(endIndex, paragraph.Range.End);
                                            Microsoft.Office.Interop.Word.Range appliedRange = doc.Range(startIndex, endIndex);
                                            var style = _StylesManager.GetTemplateStyle(doc, rule, WdStyleType.wdStyleTypeCharacter);
                                            appliedRange.set_Style(style);
                                            result += 1;
                                        }
                                    }
                                }
                            }
                        }

                        var regex = rule.GetMatchRuleCompiled();
                        if (regex != null)
                        {
                            // Regex match positions are relative to formattedRangeText, so they
                            // are shifted by the paragraph start and the trimmed prefix length,
                            // just like the IndexOf results above.
                            MatchCollection matches = regex.Matches(formattedRangeText);
                            foreach (Match m in matches)
                            {
                                int startIndex = paragraph.Range.Start + textStartIndex + m.Index;
                                int endIndex = startIndex + m.Length;
                                // 确保不超出段落范围
                                endIndex = Math.Min(endIndex, paragraph.Range.End);
                                Microsoft.Office.Interop.Word.Range appliedRange = doc.Range(startIndex, endIndex);
                                var style = _StylesManager.GetTemplateStyle(doc, rule, WdStyleType.wdStyleTypeCharacter);
                                appliedRange.set_Style(style);
                                result += 1;
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                _AppLogger.Error(exp, $"ApplyArticleLayoutParagraphCharacterScope failed");
            }
            return result;
        }

        /// <summary>
        /// Main layout pass over the active document. It turns list numbers into literal text,
        /// collects domain values, and applies domain, paragraph and character styles. Every
        /// paragraph not consumed as a domain value is appended to paragraphs. signatureRange
        /// receives the first date-field paragraph.
        /// </summary>
        /// <summary>
        /// The document's styles of the given type (paragraph or character styles).
        /// </summary>
        private List<Word.Style> GetWordStyles(Word.Document doc, WdStyleType styleType)
        {
            // Styles is a non-generic COM collection, so it is cast before filtering. Filtering
            // means enumerating and reading the Type of every style in the document.
            return doc.Styles.Cast<Word.Style>().Where(s => s.Type == styleType).ToList();
        }

        private bool ApplyArticleLayoutResultV2(LayoutTemplateDef template, Dictionary<string, dynamic> rules, ref Dictionary<string, string> domains, ref List<Microsoft.Office.Interop.Word.Paragraph> paragraphs, out Microsoft.Office.Interop.Word.Range signatureRange)
        {
            // The out parameter is assigned first so that the early return and the exception path
            // both leave it null unless a date-field rule matched.
            signatureRange = null;
            bool result = false;
            Microsoft.Office.Interop.Word.Document doc = null;
            try
            {
                doc = _thisWordApp.ActiveDocument;
                if (doc == null)
                {
                    return false;
                }

                List<string> invalidItems = new List<string>() { "\r", "\n", "\t", "/", " " };
                LayoutStyleRule bodyTextStyleRule = template.GetStyleRule("body_text");
                // Without a body_text rule in the template, the body rule comes from the document
                // through the styles manager. This keeps the fallback styling at the end of the
                // loop working.
                if (bodyTextStyleRule == null)
                {
                    bodyTextStyleRule = _StylesManager.GetLayoutStyleBodyTextRule(doc);
                }
                
                // This snapshot is taken before the loop, because the loop removes list numbering
                // paragraph by paragraph.
                Dictionary<int, string> documentParagraphsListLabels = GetDocumentParagraphsListFormats(doc);
                List<Microsoft.Office.Interop.Word.Style> vaildStyles = GetWordStyles(doc, WdStyleType.wdStyleTypeParagraph);
                List<LayoutStyleRule> domainStyleRules = template.GetStyleRuleList("domain");
                List<LayoutStyleRule> scopeStylesRuleList = template.GetStyleRuleList("paragraph");
                List<LayoutStyleRule> charStylesRuleList = template.GetStyleRuleList("character");
                // Domain values held in shapes are collected before any paragraph is processed and
                // are written into the same domains dictionary.
                if (domainStyleRules.Count > 0)
                {
                    ExtractDocumentLayoutDomainValueFromShapes(doc, domainStyleRules, ref domains);
                }

                int paragraphDataTextIndex = -1;
                // The bound is re-read on every iteration. paragraphIndex is passed by ref to the
                // domain extraction below, so that call can move the loop forward.
                for (int paragraphIndex = 1; paragraphIndex <= doc.Paragraphs.Count; paragraphIndex++)
                {
                    Microsoft.Office.Interop.Word.Paragraph paragraph = doc.Paragraphs[paragraphIndex];
                    int paragraphStart = paragraph?.Range?.Start ?? -1;
                    int paragraphEnd = paragraph?.Range?.End ?? -1;
                    Microsoft.Office.Interop.Word.Range range = paragraph?.Range?.FormattedText;
                    // Only leading spaces, tabs and ideographic spaces are removed. The trailing
                    // paragraph mark stays, which is why the scope methods trim before exact
                    // comparisons.
                    string formattedRangeText = range?.Text.TrimStart(new char[] { ' ', '\t', '\u3000' });
                    if (range == null || string.IsNullOrEmpty(formattedRangeText))
                    {
                        paragraphs.Add(paragraph);
                        continue;
                    }

                    ListFormat pListFormat = paragraph.Range?.ListFormat;
                    // List numbering is made literal. The label comes from the snapshot, or from
                    // the live list if the snapshot lacks it. The numbering is removed and the
                    // label is inserted as text with no separator. For example, "Scope\r" numbered
                    // "2." becomes "2.Scope\r", and formattedRangeText is updated to match.
                    if (pListFormat != null && pListFormat.ListType != WdListType.wdListNoNumbering)
                    {
                        string text = "";
                        if (pListFormat.ListType == WdListType.wdListBullet)
                        {
                            if (!documentParagraphsListLabels.TryGetValue(paragraphIndex, out text))
                            {
                                text = paragraph.Range.ListFormat.ListValue.ToString() + ".";
                            }
                        }
                        else if (pListFormat.ListType == WdListType.wdListSimpleNumbering || pListFormat.ListType == WdListType.wdListOutlineNumbering)
                        {
                            if (!documentParagraphsListLabels.TryGetValue(paragraphIndex, out text))
                            {
                                text = paragraph.Range.ListFormat.ListString;
                            }
                        }

                        if (!string.IsNullOrEmpty(text))
                        {
                            paragraph.Range.ListFormat.RemoveNumbers(Type.Missing);
                            paragraph.Range.InsertBefore(text);
                            formattedRangeText = text + formattedRangeText;
                        }
                    }

                    int textStartIndex = paragraph.Range.FormattedText.Text.Length - formattedRangeText.Length;
                    // The counter advances for every paragraph with text, including image, table
                    // and domain-consumed paragraphs. A table in the first position therefore
                    // takes index 0, and no later paragraph can then match the title regex.
                    paragraphDataTextIndex++;                    

                    // Because the paragraph mark is not stripped here, a paragraph holding only
                    // "\r", "/" or similar counts as not valid. Such a paragraph takes the image
                    // branch when it has inline shapes or the document has any floating shapes.
                    bool inValidItem = range != null && !string.IsNullOrWhiteSpace(formattedRangeText) && !invalidItems.Any(x => formattedRangeText == x);
                    if (!inValidItem && (paragraph?.Range?.InlineShapes.Count > 0 || paragraph.Range.Document.Shapes.Count > 0))
                    {
                        SetPragraphInLineImageAlignment(paragraph.Range, template);
                        paragraphs.Add(paragraph);
                        continue;
                    }
                    if (paragraph?.Range?.Tables.Count > 0)
                    {
                        paragraphs.Add(paragraph);
                        continue;
                    }

                    // A paragraph consumed as a domain value is left out of paragraphs and gets no
                    // further styling.
                    if (domainStyleRules.Count > 0)
                    {
                        if (ExtractDocumentLayoutDomainValueFromParagraph(doc, domainStyleRules, formattedRangeText, ref paragraphIndex, ref domains))
                        {
                            continue;
                        }
                    }
                                        
                    // Direct paragraph and font formatting is cleared for ordinary and list
                    // paragraphs. Direct formatting would otherwise override the template styles
                    // applied next.
                    if (pListFormat.ListType == WdListType.wdListNoNumbering || pListFormat.ListType == WdListType.wdListBullet
                        || pListFormat.ListType == WdListType.wdListSimpleNumbering || pListFormat.ListType == WdListType.wdListOutlineNumbering)
                    {
                        paragraph.Range.ParagraphFormat.Reset();
                        paragraph.Range.Font.Reset();
                    }

                    // An exact domain match ends processing of the paragraph. A prefix-only domain
                    // match falls through, so the paragraph scope below can restyle it.
                    bool domainapplyed = ApplyArticleLayoutDomainScope(doc, paragraph, template, rules, formattedRangeText);
                    if (domainapplyed)
                    {
                        continue;
                    }

                    // The paragraph is recorded before styling, so it appears in the list whether
                    // or not any rule matches.
                    paragraphs.Add(paragraph);

                    string ruleMatchedName = null;
                    // The boolean result is ignored. Whether a rule matched is read from
                    // ruleMatchedName.
                    ApplyArticleLayoutParagraphScope(doc, paragraph, template, rules, formattedRangeText, paragraphDataTextIndex, ref ruleMatchedName, ref signatureRange);
                    // With no paragraph rule matched, the body style is applied and its rule name
                    // becomes the scope. Character rules tied to body text can then still apply.
                    if (ruleMatchedName == null && bodyTextStyleRule != null)
                    {
                        Microsoft.Office.Interop.Word.Style bodyTextStyle = _StylesManager.GetTemplateStyle(doc, bodyTextStyleRule, WdStyleType.wdStyleTypeParagraph);
                        paragraph.set_Style(bodyTextStyle);
                        ruleMatchedName = bodyTextStyleRule.Name;
                    }

                    ApplyArticleLayoutParagraphCharacterScope(doc, paragraph, template, rules, formattedRangeText, ruleMatchedName);
                }

                result = true;
                return result;
            }
            catch (Exception exp)
            {
                _AppLogger.Error(exp, $"ApplyArticleLayoutResult failed");
            }
            finally
            {
                // The ActiveDocument reference is released on all exits, as in the
                // first-generation pass.
                OfficeCommon.ReleaseCOMObject(doc);
            }
            return result;
        }
        #endregion

    }
}
