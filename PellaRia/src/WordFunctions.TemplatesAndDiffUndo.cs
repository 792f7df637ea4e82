/*
 * Extracts style rules from the fields of a Word template, edits bullets and formatting of
 * paragraphs, copies or clears documents, and shows proofreading differences inside the active
 * Word document so they can be kept or rolled back. Template extraction opens a hidden, read-only
 * Word instance and turns each field other than SET into a LayoutStyleRule. Proofreading takes
 * MergedDiffBoxes, keyed by the count of non-blank paragraphs. FuncProofreading stores that data
 * in _ArticleProofreadingLocalData, then ShowParagraphsMergedDiffData marks each difference with a
 * color and a bookmark named from the paragraph index and the diff position, all inside one custom
 * undo record. The confirm handler finalizes those marks and the cancel handler undoes the record,
 * while the V2 path records the changes as tracked revisions instead.
 */
using Microsoft.Office.Interop.Word;
using Newtonsoft.Json;
using CyroTra;
using CyroTra.DocLayouts;
using CyroTra.WinFormUI;
using Serilog;
using Serilog.Context;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Forms;

using Word = Microsoft.Office.Interop.Word;

namespace PellaRia
{

    public partial class WordFunctions
    {
    /// <summary>
    /// Builds a LayoutStyleRule from the font and paragraph formatting of a field's code range. Any
    /// COM or parsing exception is logged and null is returned, and the callers use null to skip
    /// the field.
    /// </summary>
    private LayoutStyleRule NewFieldDomainStyleRule(Microsoft.Office.Interop.Word.Field field)
        {
            LayoutStyleRule layoutStyleRule = null;

        try
        {
            //获取字体颜色等信息
            WdColor docFontColor = field.Code.Font.Color;
            // The formatting read from this collection feeds both the alignment string and the
            // Paragraph block of the rule.
            Paragraphs docParagraphFormat = field.Code.Paragraphs;

            //获取文本颜色
            byte red   = (byte)((int)docFontColor & 0xFF);
            byte green = (byte)(((int)docFontColor >> 8) & 0xFF);
            byte blue  = (byte)(((int)docFontColor >> 16) & 0xFF);
            string docFontColorStr = $"#{red:x2}{green:x2}{blue:x2}";

            //文本对齐方式
            string docAlignment = "left";
            // Any alignment other than left, center, right or justify keeps the default "left".
            if (docParagraphFormat.Alignment == WdParagraphAlignment.wdAlignParagraphLeft)
                docAlignment = "left";
            else if (docParagraphFormat.Alignment == WdParagraphAlignment.wdAlignParagraphCenter)
                docAlignment = "center";
            else if (docParagraphFormat.Alignment == WdParagraphAlignment.wdAlignParagraphRight)
                docAlignment = "right";
            else if (docParagraphFormat.Alignment == WdParagraphAlignment.wdAlignParagraphJustify)
                docAlignment = "justify";

            //文档字体
            System.Drawing.Font docFont = new System.Drawing.Font(field.Code.Font.Name, field.Code.Font.Size);

            //段落首行缩进
            float docFirstLineIndent = docParagraphFormat.FirstLineIndent / docFont.Size;

            // Stays false for every field except the one named in the check below, which makes
            // that rule apply to whole paragraphs.
            bool docIsParagraph = false;

            //当前字段文本
            string inputDomain = field.Code.Text.Trim();

            //使用正则表达式获取字段名
            string matchPattern = $"REF ([\u4e00-\u9fa5a-zA-Z0-9_]+) \\\\\\* MERGEFORMAT";
            // Matches codes such as "REF Title \* MERGEFORMAT" and captures a name made of CJK
            // ideographs, ASCII letters, digits or underscores. The tripled backslashes make the
            // regex match one literal backslash before the asterisk. For " REF Title \*
            // MERGEFORMAT " the name becomes Title; without a match, Name falls back to the whole
            // trimmed code.
            var matchObject = System.Text.RegularExpressions.Regex.Match(field.Code.Text, matchPattern);

            if (matchObject.Success)
            {
                inputDomain = matchObject.Groups[1].Value;
                // Only this exact name sets Paragraphs = true on the rule; every other field
                // produces an inline rule.
                if (inputDomain == "附件列表")
                {
                    docIsParagraph = true;
                }
            }

            // Seeding from the hash of a fresh GUID keeps two Random instances created in the same
            // tick from producing the same suffix.
            Random rnd = new Random(Guid.NewGuid().GetHashCode());
            // RuleId joins this millisecond timestamp with a random number from 10000 to 99998,
            // because the upper bound of Next is exclusive. Two rules made in the same millisecond
            // therefore still differ unless the random draws collide.
            string temporaryDate = DateTime.Now.ToString("yyyyMMddHHmmssfff");

            // DomainName keeps the full, untrimmed field code, while Name holds the extracted
            // reference name. RowHeightType is a plain numeric cast of LineSpacingRule, so the
            // values of EnumRowHeightType must line up with the WdLineSpacing numbers. Indents are
            // taken in character units and spacing in points.
            layoutStyleRule = new LayoutStyleRule
            {
                RuleId = $"custom_id_domain_{temporaryDate}_{rnd.Next(10000, 99999)}",
                Name = inputDomain,
                Type = "custom",
                StyleScope = "domain",
                DomainName = field.Code.Text,
                DomainDefaultValue = "",
                CharacterScopes = new List<string> { },
                OutlineLevel = new List<int> { },
                RuleDescription = new List<string> { },
                MatchRule = "",
                Prompt = "",
                Format = new LayoutFormatStyle
                {
                    Font = new LayoutFontStyle
                    {
                        FontFamilyCN = field.Code.Font.Name,
                        FontSize = field.Code.Font.Size,
                        FontColor = docFontColorStr,
                        Bold = field.Code.Font.Bold != 0,
                        Italic = field.Code.Font.Italic != 0,
                        Underline = field.Code.Font.Underline != 0,
                    },
                    Paragraph = new LayoutParagraphSytle
                    {
                        ParagraphAlignment = docAlignment,
                        FirstLineIndent = docParagraphFormat.CharacterUnitFirstLineIndent,
                        TextIndentBefore = docParagraphFormat.CharacterUnitLeftIndent,
                        TextIndentAfter = docParagraphFormat.CharacterUnitRightIndent,
                        ParagraphSpaceBefore = docParagraphFormat.SpaceBefore,
                        ParagraphSpaceAfter = docParagraphFormat.SpaceAfter,
                        RowHeightType = (EnumRowHeightType)docParagraphFormat.LineSpacingRule,
                        RowHeightValue = docParagraphFormat.LineSpacing,
                    }
                },
                Paragraphs = docIsParagraph,
                Enabled = true,
                Binding = true,
                CanDelete = true
            };
        }
        catch (Exception ex)
        {
            // layoutStyleRule is assigned only after the whole initializer has run, so a failure
            // anywhere above, including inside the initializer, returns null.
            _AppLogger.Error(ex, "invoke NewFieldDomainStyleRule failed");
        }

        return layoutStyleRule;
    }

        /// <summary>
        /// 提取word域
        /// </summary>
        public List<LayoutStyleRule> GetLayoutStyleRuleListFromDotFile(string dotFile)
    {
        // Collects rules in document order: fields in the body first, then fields inside shapes.
        // If an exception occurs, the rules gathered so far are still returned.
        List < LayoutStyleRule > styleRuleList = new List<LayoutStyleRule>();

        Microsoft.Office.Interop.Word.Application wordApp = null; ;
        Microsoft.Office.Interop.Word.Document doc = null;

        try
        {
            // Starts a separate Word instance through its COM class id, independent of
            // _thisWordApp. A width and height of 1 plus Visible false keep it out of sight, and
            // turning alerts off stops dialogs from blocking the automation.
            wordApp = (Microsoft.Office.Interop.Word.Application)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("000209FF-0000-0000-C000-000000000046")));
            wordApp.Width = 1;
            wordApp.Height = 1;
            wordApp.Visible = false;
            wordApp.DisplayAlerts = WdAlertLevel.wdAlertsNone;

            // The third argument opens the file read-only and the twelfth keeps its window hidden.
            // Nothing is saved, because finally closes the document with wdDoNotSaveChanges.
            doc = wordApp.Documents.Open(dotFile,
                        Type.Missing, true, Type.Missing, Type.Missing,
                        Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                        Type.Missing, Type.Missing, false, Type.Missing,
                        Type.Missing, Type.Missing, Type.Missing);

                //遍历所有主体内容
                foreach (Word.Field dataField in doc.Fields)
                {
                    // Fields whose code text is null and SET fields are skipped. Each other field
                    // yields one rule, unless NewFieldDomainStyleRule returns null for it.
                    if (dataField.Code.Text != null && (!dataField.Code.Text.Trim().StartsWith("SET")))
                    {
                         LayoutStyleRule styleRule = NewFieldDomainStyleRule(dataField);
                         if (styleRule != null)
                                styleRuleList.Add(styleRule);
                    }
                }

                    //遍历指定类型图形内容 WdShapeType.wdShapeTextBox
                    foreach (Word.Shape dataShape in doc.Shapes)
                    {
                        // Only shapes whose text frame holds text are scanned. HasText is a COM
                        // integer where any nonzero value means true.
                        if (dataShape.TextFrame.HasText != 0)
                        {
                            foreach (Word.Field dataField in dataShape.TextFrame.TextRange.Fields)
                            {
                                if (dataField.Code.Text != null)
                            {
                                    // A SET field hides the whole shape and stops the scan of that
                                    // shape. Fields before it in the same shape have already been
                                    // added, and fields after it are not read. The hidden state is
                                    // lost because the document is closed unsaved.
                                    if (dataField.Code.Text.Trim().StartsWith("SET"))
                                    {
                                        //隐藏数据字段
                                        dataShape.Visible = Microsoft.Office.Core.MsoTriState.msoFalse;
                                        break;
                                    }

                                    LayoutStyleRule styleRule = NewFieldDomainStyleRule(dataField);

                                    if (styleRule != null)
                                        styleRuleList.Add(styleRule);
                            }
                        }
                    }

                        string dataShapeName = dataShape.Name;
                    }
                }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "invoke GetLayoutStyleRuleListFromDotFile failed");
            }
            finally
            {
                // 最后，关闭Word文档和Word应用程序
                if (doc != null)
                {
                    // The document is closed before Quit, so the hidden instance has no open
                    // documents when it shuts down.
                    doc.Close(WdSaveOptions.wdDoNotSaveChanges);
                    OfficeCommon.ReleaseCOMObject(doc);
                }

                if (wordApp != null)
                {
                    // Quit ends the Word instance started by this method, and the wrapper is
                    // released after it.
                    wordApp.Quit();
                    OfficeCommon.ReleaseCOMObject(wordApp);
                }

            }
            return styleRuleList;
        }

        /// <summary>
        /// 检查段落开头是否有项目符号
        /// </summary>
        /// <param name="paragraph">段落对象</param>
        /// <returns>是否有项目符号</returns>
        public bool HasBulletAtParagraphStart(Microsoft.Office.Interop.Word.Paragraph paragraph)
        {
            // A null paragraph yields false. The first check catches bullet lists only, not
            // numbered lists.
            if (paragraph != null)
            {
                // 方法1：检查段落是否有编号或项目符号格式
                if (paragraph.Range.ListFormat.ListType == Microsoft.Office.Interop.Word.WdListType.wdListBullet)
                {
                    return true;
                }
                // 方法2：检查段落文本是否以常用项目符号开头
                string paragraphText = paragraph.Range.Text.Trim();
                // The text is trimmed first, so leading spaces before the symbol are ignored. A
                // line that starts with a hyphen, such as "-5 degrees", is also reported as
                // bulleted.
                if (paragraphText.StartsWith("•") ||
                    paragraphText.StartsWith("-") ||
                    paragraphText.StartsWith("*"))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 移除段落开头的项目符号，只保留文本内容
        /// </summary>
        public void RemoveBulletFromParagraph(Microsoft.Office.Interop.Word.Paragraph paragraph)
        {
            // Both steps run in order: list formatting is removed first, numbering as well as
            // bullets, and then any typed marker is stripped from the text.
            if (paragraph != null)
            {
                // 方法1：移除列表格式
                Microsoft.Office.Interop.Word.ListFormat listFormat = paragraph.Range.ListFormat;
                object missingValue = Type.Missing;
                // RemoveNumbers takes an optional NumberType by ref; passing Type.Missing leaves
                // it unspecified.
                listFormat.RemoveNumbers(ref missingValue);
                // 方法2：如果是手动添加的项目符号，直接删除
                string paragraphText = paragraph.Range.Text.Trim();
                if (paragraphText.StartsWith("•") ||
                    paragraphText.StartsWith("-") ||
                    paragraphText.StartsWith("*"))
                {
                    // The copy is shortened by one character so the trailing paragraph mark
                    // survives and the paragraph does not merge with the next one. The new text is
                    // the trimmed text with all leading •, -, *, spaces and tabs removed: "-
                    // item\r" becomes "item\r", and a run such as "--*x" loses all three markers.
                    Microsoft.Office.Interop.Word.Range textRange = paragraph.Range.Duplicate;
                    textRange.End = textRange.End - 1;
                    textRange.Text = paragraphText.TrimStart(new char[] { '•', '-', '*', ' ', '\t' });
                }
            }
        }

        /// <summary>
        /// 清除选区格式
        /// </summary>
        public bool ClearSelectionFormatting(Microsoft.Office.Interop.Word.Selection selection)
        {
            // Returns false only for a null selection. COM exceptions are not caught and reach the
            // caller.
            bool result = false;

            if (selection != null)
            {
                //清除段落字体格式
                selection.ClearFormatting();
                // 重置字体格式
                selection.Font.Reset();
                // 重置段落格式
                selection.ParagraphFormat.Reset();

                // The explicit values come after the resets, so bold, italic and underline end up
                // off as direct formatting, whatever the underlying style defines.
                selection.Font.Bold = 0;
                selection.Font.Italic = 0;
                selection.Font.Underline = Microsoft.Office.Interop.Word.WdUnderline.wdUnderlineNone;

                result = true;
            }

            return result;
        }

        /// <summary>
        /// 从A文档获取B文档
        /// </summary>
        /// <param name="sourceDoc">A文档</param>
        /// <param name="targetDoc">B文档</param>
        public bool DeepCopyDocument(Document sourceDoc, Document targetDoc)
        {
            // Returns true only when the content and the page setup of every section have been
            // copied. Any COM failure is logged and gives false.
            bool result = false;

            try
            {
                //正确复制A文档主体与样式到B文档
                targetDoc.Content.FormattedText = sourceDoc.Content.FormattedText;
                //复制页面布局：这样设置不能做到保存成A文档格式，下面的节中分别设置页面格式能解决该问题
                targetDoc.PageSetup = sourceDoc.PageSetup;

                //复制sourceDoc的每节页面布局设置到targetDoc中
                foreach (Microsoft.Office.Interop.Word.Section section in sourceDoc.Sections)
                {
                    //设置每节的文档为A文档格式
                    targetDoc.Sections[section.Index].PageSetup = section.PageSetup;

                    Microsoft.Office.Interop.Word.HeaderFooter currentPage = section.Headers[Word.WdHeaderFooterIndex.wdHeaderFooterPrimary];
                    //检查是否有页眉
                    if (currentPage.Exists)
                    {
                        string headerText = currentPage.Range.Text.Trim(new char[] { '\r', '\a', '\n' });
                    }
                    Microsoft.Office.Interop.Word.HeaderFooter currentFooterPage = section.Footers[Word.WdHeaderFooterIndex.wdHeaderFooterPrimary];
                    //检查是否有页脚
                    if (currentFooterPage.Exists)
                    {
                        string footerText = currentFooterPage.Range.Text.Trim(new char[] { '\r', '\a', '\n' });
                    }
                }

                result = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "invoke getDotDocument failed");
            }

            return result;
        }

        /// <summary>
        /// 清除当前文档所有内容
        /// </summary>
        public bool ClearDocumentAllContent(Document doc)
        {
            // Deletes in this order: the main text, every header and footer of each section, then
            // the remaining inline shapes, floating shapes, tables and fields. Returns true when
            // no step throws.
            bool result = false;

            try
            {
                //删除主要内容
                doc.Content.Delete();

                // 遍历所有节（Section）
                foreach (Word.Section section in doc.Sections)
                {
                    // 清除页眉（Header）内容
                    foreach (Word.HeaderFooter header in section.Headers)
                    {
                        header.Range.Delete(); // 清空页眉文本
                    }

                    // 清除页脚（Footer）内容
                    foreach (Word.HeaderFooter footer in section.Footers)
                    {
                        footer.Range.Delete(); // 清空页脚文本
                    }
                }

                // 清除内嵌图形（InlineShapes）
                foreach (Word.InlineShape shape in doc.InlineShapes)
                {
                    shape.Delete(); // 删除内嵌图形
                }

                // 清除浮动图形（Shapes）
                foreach (Word.Shape shape in doc.Shapes)
                {
                    shape.Delete(); // 删除浮动图形
                }

                // 清除所有表格（Tables）
                foreach (Word.Table table in doc.Tables)
                {
                    table.Delete(); // 删除表格
                }

                // 清除所有域（Fields）
                foreach (Word.Field field in doc.Fields)
                {
                    field.Delete(); // 删除域
                }

                result = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "invoke ClearDocumentAllContent failed");
            }
            finally
            {
                // 释放资源
                if (doc != null)
                {
                    // The COM wrapper of the passed document is released here on success and on
                    // failure, so the caller's doc reference must not be used after this call.
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(doc);
                }
            }

            return result;
        }

        /// <summary>
        /// These three are created in InitTextGenerationFunctionsVars and stay null until it runs.
        /// </summary>
        private LayoutTemplates          _LayoutTemplatesManger { get; set; }
        private WordPageNumberSetter     _PageNumberSetter { get; set; }
        private FormLoading              _FrmLoading { get; set; }
        /// <summary>
        /// 存储识别文档格式返回结果，处理规则
        /// </summary>
        private Dictionary<int, DocumentLayoutDataInfo> _ActiveRecognizedLayoutData { get; set; } = new Dictionary<int, DocumentLayoutDataInfo>();
        /// <summary>
        /// 当前活动排版模板
        /// </summary>
        private LayoutTemplateDef _ActiveDocLayoutTemplate { get; set; }

        /// <summary>
        /// Must run before GetLayoutTemplatesManager or any use of the page-number setter or the
        /// loading form. Each call replaces the earlier instances.
        /// </summary>
        private void InitTextGenerationFunctionsVars()
        {
            _LayoutTemplatesManger = new LayoutTemplates(_AppCtx);
            _PageNumberSetter = new WordPageNumberSetter();
            _FrmLoading = new FormLoading(_AppCtx, "Loading...");
        }

        /// <summary>
        /// Returns null until InitTextGenerationFunctionsVars has run.
        /// </summary>
        public LayoutTemplates GetLayoutTemplatesManager()
        {
            return _LayoutTemplatesManger;
        }

        /// <summary>
        /// 获取当前选中范围
        /// </summary>
        public (bool hasRange, Word.Range rangeResult) GetSelectedRange()
        {
            // hasRange is false for a bare insertion point and true for any other selection type,
            // including a selected shape. After an exception the defaults (false, null) are
            // returned.
            bool hasRange = false;
            Word.Range rangeResult = null;

            try
            {
                rangeResult = _thisWordApp.Selection?.Range;
                // When Selection is null, the null type compares unequal to wdSelectionIP, so
                // hasRange becomes true while rangeResult is null.
                hasRange = _thisWordApp.Selection?.Type != Word.WdSelectionType.wdSelectionIP;
                return (hasRange, rangeResult);
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, $"get selected range failed");
            }

            return (hasRange, rangeResult);
        }

        /// <summary>
        /// 移除空格字符的删除线格式
        /// </summary>
        private void RemoveStrikethroughFromSpaces()
        {
            // Works on the whole active document, not only on the paragraphs that were just
            // marked.
            Document doc = null;
            Word.Find find = null;
            Word.Range range = null;

            try
            {
                doc = _thisWordApp.ActiveDocument;
                range = doc.Content;

                // Search and replacement formatting are cleared first, so settings left over from
                // an earlier Find don't narrow the match. The replacement text equals the search
                // text, so only the strikethrough changes: spaces inside a red deletion mark keep
                // their color but lose the line.
                range.Find.ClearFormatting();
                range.Find.Font.StrikeThrough = 1;
                range.Find.Text = " ";
                range.Find.Replacement.ClearFormatting();
                range.Find.Replacement.Font.StrikeThrough = 0;
                range.Find.Replacement.Text = " ";
                range.Find.Execute(Replace: Word.WdReplace.wdReplaceAll);
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, $"remove strikethrough from spaces failed");
           }
            finally
            {
                // 释放COM对象
                OfficeCommon.ReleaseCOMObject(range);
                OfficeCommon.ReleaseCOMObject(find);
                OfficeCommon.ReleaseCOMObject(doc);
            }
        }

        /// <summary>
        /// 返回段落执行批注初始状态
        /// </summary>
        private bool UndoParagraphMergedDiffItemsWithComments(Word.Range paragraphRange, List<DiffBoxItemContext> diffItems)
        {
            // Restores changes that carry a comment whose text starts with "OfficeAI_", judging
            // each one by the font color of the comment's scope. Red text loses its strike and
            // color, green text is removed, and dark blue text only gets automatic color back and
            // keeps its new wording.
            bool result = false;

            try
            {
                Word.Range rangeMark = null;
                Word.Comment comment = null;
                Word.Comments comments = paragraphRange.Comments;

                // Comments are 1-based and deleting one shifts the indexes of later ones, so the
                // loop runs from the last comment to the first.
                for (int i = comments.Count; i > 0; i--)
                {
                    comment = comments[i];

                    rangeMark = comment.Scope;
                    if (comment.Range.Text.StartsWith("OfficeAI_")) {
                        // A scope with mixed colors matches none of these constants, so it keeps
                        // its formatting while its comment is still deleted.
                        if (rangeMark.Font.Color == Microsoft.Office.Interop.Word.WdColor.wdColorRed)
                        {
                            rangeMark.Font.Color = Microsoft.Office.Interop.Word.WdColor.wdColorAutomatic;
                            rangeMark.Font.StrikeThrough = 0;
                        }
                        else if (rangeMark.Font.Color == Microsoft.Office.Interop.Word.WdColor.wdColorGreen)
                        {
                            rangeMark.Font.Color = Microsoft.Office.Interop.Word.WdColor.wdColorAutomatic;
                            rangeMark.Text = "";
                        }
                        else if (rangeMark.Font.Color == Microsoft.Office.Interop.Word.WdColor.wdColorDarkBlue)
                        {
                            rangeMark.Font.Color = Microsoft.Office.Interop.Word.WdColor.wdColorAutomatic;
                        }

                        comment.Delete();
                    }
                }

                result = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, $"UndoParagraphMergedDiffItems failed");
            }

            return result;
        }

        /// <summary>
        /// The bookmarks ShowParagraphMergedDiffItems set on a paragraph's diffs, with each diff.
        /// </summary>
        private List<(DiffBoxItemContext diff, Word.Bookmark mark)> GetParagraphDiffMarks(Word.Range paragraphRange, int paragraphIndex, List<DiffBoxItemContext> diffItems)
        {
            // Rebuilds each bookmark name from the diff alone: "+" maps to Add, "-" to Del and any
            // other type to Rep. A "-" diff at Position 3 in paragraph 5 looks for
            // OfficeAI_Del_5_3. Names only match when paragraphIndex counts the same paragraph
            // collection that ShowParagraphMergedDiffItems was given.
            var marks = new List<(DiffBoxItemContext, Word.Bookmark)>();
            // Bookmarks are looked up in the whole document rather than in paragraphRange, because
            // each name already carries the paragraph index.
            Word.Bookmarks bookmarks = paragraphRange.Document.Bookmarks;
            foreach (var diff in diffItems)
            {
                string kind = diff.DiffType == "+" ? "Add" : diff.DiffType == "-" ? "Del" : "Rep";
                string name = $"OfficeAI_{kind}_{paragraphIndex}_{diff.Position}";
                // Diffs whose bookmark is gone, for example after an earlier undo or apply, are
                // left out of the result.
                if (bookmarks.Exists(name))
                {
                    marks.Add((diff, bookmarks[name]));
                }
            }
            return marks;
        }

        /// <summary>
        /// 返回段落初始状态：删除插入的文字，恢复被替换的原文，去掉删除标记
        /// </summary>
        private bool UndoParagraphMergedDiffItems(Word.Range paragraphRange, int paragraphIndex, List<DiffBoxItemContext> diffItems)
        {
            // Each case reverses what ShowParagraphMergedDiffItems did for that type. The bookmark
            // is deleted afterwards, so a repeated call finds nothing and changes nothing.
            bool result = false;
            try
            {
                foreach (var (diff, mark) in GetParagraphDiffMarks(paragraphRange, paragraphIndex, diffItems))
                {
                    Word.Range rangeMark = mark.Range;
                    // Insertions are removed, deletion marks lose their color and strike, and
                    // replacements get OriginText back. A diff of any other type only loses its
                    // bookmark.
                    switch (diff.DiffType)
                    {
                        case "+":
                            rangeMark.Text = "";
                            break;
                        case "-":
                            rangeMark.Font.Color = WdColor.wdColorAutomatic;
                            rangeMark.Font.StrikeThrough = 0;
                            break;
                        case "~":
                            // Only the bookmarked span is rewritten, so OriginText may differ in
                            // length from the new wording without touching the text around it.
                            rangeMark.Text = diff.OriginText;
                            rangeMark.Font.Color = WdColor.wdColorAutomatic;
                            break;
                    }
                    mark.Delete();
                }
                result = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, $"UndoParagraphMergedDiffItems failed");
            }

            return result;
        }

        /// <summary>
        /// 段落执行修改：删除标记为删除的文字，插入和替换的文字恢复为正常颜色
        /// </summary>
        private bool ApplyParagraphMergedDiffItems(Word.Range paragraphRange, int paragraphIndex, List<DiffBoxItemContext> diffItems)
        {
            // Finalizes the marks: text marked "-" is removed, and every other marked span,
            // inserted or replaced, keeps its text but returns to automatic color. Deleting the
            // bookmark afterwards leaves a later undo for the same paragraph with nothing to find.
            bool result = false;
            try
            {
                foreach (var (diff, mark) in GetParagraphDiffMarks(paragraphRange, paragraphIndex, diffItems))
                {
                    Word.Range rangeMark = mark.Range;
                    if (diff.DiffType == "-")
                    {
                        rangeMark.Text = "";
                    }
                    else
                    {
                        // Setting automatic color also clears the RGB brand color that was given
                        // to inserted text.
                        rangeMark.Font.Color = WdColor.wdColorAutomatic;
                    }
                    mark.Delete();
                }
                result = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, $"ApplyParagraphMergedDiffItems failed");
            }

            return result;
        }

        /// <summary>
        /// 批量返回整个文档段落处理批注
        /// </summary>
        private bool UndoParagraphsMergedDiffBox(ProofreadingClientFunctionsDiffData proofreadingDiffData)
        {
            // Always walks all paragraphs of the document, whatever is selected.
            bool result = false;

            Word.Range paragraphRange = null;
            Word.Document doc = null;
            Word.Paragraphs paragraphs = null;

            _thisWordApp.ScreenUpdating = false;

            try
            {
                _AppLogger.Information($"Undo all paragraphs merged diff data");

                var diffDataDict = proofreadingDiffData.MergedDiffBoxes;
                doc         = _thisWordApp.ActiveDocument;
                paragraphs  = doc.Paragraphs;
                int amount  = paragraphs.Count;
                int paragraphIndex = 0;
                int index = 0;

                // paragraphIndex counts every paragraph and forms the bookmark names, while index
                // counts only non-blank paragraphs and is the MergedDiffBoxes key. With the
                // paragraphs "A", blank, "B", paragraph B has paragraphIndex 2 and key 1.
                for (paragraphIndex = 0; paragraphIndex < amount; paragraphIndex++)
                {
                    Word.Paragraph paragraph = paragraphs[paragraphIndex + 1];
                    //检查段落是否为空行
                    if (!string.IsNullOrWhiteSpace(paragraph?.Range?.Text?.Trim()))
                    {
                        if (diffDataDict.ContainsKey(index))
                        {
                            // The result for each paragraph is not checked; a paragraph that fails
                            // is logged inside the helper and the loop goes on.
                            UndoParagraphMergedDiffItems(paragraph.Range, paragraphIndex, diffDataDict[index]);
                        }

                        index++;
                    }
                }

                result = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, $"ShowParagraphsMergedDiffData failed");
            }
            finally
            {
                // Screen updating is turned back on even after an exception, so Word always
                // resumes repainting.
                _thisWordApp.ScreenUpdating = true;

                // 用完后必须释放COM对象
                OfficeCommon.ReleaseCOMObject(paragraphs);
                OfficeCommon.ReleaseCOMObject(paragraphRange);
                OfficeCommon.ReleaseCOMObject(doc);
            }

            return result;
        }

        /// <summary>
        /// 获取有效文本的开始下标
        /// </summary>
        private int GetValidTextStartIndex(string text)
        {
            // Counts the leading whitespace as the difference in lengths: "  abc" gives 2.
            // Trailing characters such as the paragraph mark don't affect the result.
            string newText = text.TrimStart();
            return text.Length - newText.Length;
        }

        /// <summary>
        /// 在段落范围写入对比数据批注与格式
        /// </summary>
        private bool ShowParagraphMergedDiffItems(Word.Range paragraphRange, int paragraphIndex, List<DiffBoxItemContext> diffItems)
        {
            // Diff positions are offsets into the paragraph text with its leading whitespace
            // removed. Each item works on the text as the earlier items left it, so positions
            // later in the list must already account for text inserted before them. Every mark
            // gets a bookmark named with the unadjusted Position, which GetParagraphDiffMarks
            // rebuilds later.
            bool result = false;
            try
            {
                string rangeText = paragraphRange.Text;

                // 获取有效文本的开始下标
                int startIndex = GetValidTextStartIndex(rangeText);
                Range rangeMark = null;

                foreach (var diff in diffItems)
                {
                    // 调整位置
                    int adjustedPosition = diff.Position + startIndex;
                    int adjustedLength = diff.DiffText.Length;
                    switch (diff.DiffType)
                    {
                        case "+":
                            // Characters is 1-based, so inserting after character number
                            // adjustedPosition puts the new text at that offset. For "abc" with
                            // "X" at 2, Characters[2] is "b" and the paragraph becomes "abXc".
                            // Offset 0 has no character before it, so InsertBefore is used there.
                            if (adjustedPosition == 0)
                                paragraphRange.InsertBefore(diff.DiffText);
                            else
                                paragraphRange.Characters[adjustedPosition].InsertAfter(diff.DiffText);

                            // The mark is built from a copy, so paragraphRange itself does not
                            // move; the copy then covers exactly the inserted characters.
                            rangeMark = paragraphRange.Duplicate;
                            rangeMark.Start += adjustedPosition;
                            rangeMark.End = rangeMark.Start + adjustedLength;
                            // TextColor.RGB sets the brand color directly instead of a WdColor
                            // constant.
                            rangeMark.Font.TextColor.RGB = OfficeCommon.BrandColor6;
                            //对比文字如有有删除线，在此去掉删除线
                            rangeMark.Font.StrikeThrough = 0;
                            paragraphRange.Bookmarks.Add($"OfficeAI_Add_{paragraphIndex}_{diff.Position}", rangeMark);
                            break;
                        case "-":
                            // A deletion is only marked here: the text stays in the paragraph, red
                            // and struck through, until apply removes it or undo restores it.
                            rangeMark = paragraphRange.Duplicate;
                            rangeMark.Start += adjustedPosition;
                            rangeMark.End = rangeMark.Start + adjustedLength;
                            rangeMark.Font.Color = WdColor.wdColorRed;
                            rangeMark.Font.StrikeThrough = 1;
                            paragraphRange.Bookmarks.Add($"OfficeAI_Del_{paragraphIndex}_{diff.Position}", rangeMark);
                            break;
                        case "~":
                            // The replacement overwrites DiffText.Length existing characters with
                            // DiffText, so the paragraph keeps its length. OriginText is not used
                            // here and comes back only through undo.
                            rangeMark = paragraphRange.Duplicate;
                            rangeMark.Start += adjustedPosition;
                            rangeMark.End = rangeMark.Start + adjustedLength;
                            rangeMark.Text = diff.DiffText;
                            rangeMark.Font.Color = WdColor.wdColorDarkBlue;
                            rangeMark.Font.StrikeThrough = 0;
                            paragraphRange.Bookmarks.Add($"OfficeAI_Rep_{paragraphIndex}_{diff.Position}", rangeMark);
                            break;
                    }
                }

                result = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, $"ShowParagraphMergedDiffItems failed");
            }

            return result;
        }

        /// <summary>
        /// 批量执行整个文档段落处理批注
        /// </summary>
        /// <returns>
        /// true - 成功处理;
        /// false - 失败
        /// </returns>
        private (bool, EnumApplyRangeMode) ShowParagraphsMergedDiffData(ProofreadingClientFunctionsDiffData proofreadingDiffData)
        {
            bool result = false;

            Word.Range paragraphRange = null;
            Word.Document doc = null;
            Word.Paragraphs paragraphs = null;
            bool hasRange = false;
            EnumApplyRangeMode rangeMode = EnumApplyRangeMode.All;

            _thisWordApp.ScreenUpdating = false;
            // All edits below are grouped into one custom undo entry, so a single doc.Undo() in
            // ProofreadingDlgCancelBtn_Click reverses the whole proofreading pass. EndCustomRecord
            // sits in finally, so the entry is closed even on the early return or on an exception.
            Word.UndoRecord undoRecord = _thisWordApp.UndoRecord;
            undoRecord.StartCustomRecord(Properties.Resources.undo_proofreading_changes);

            try
            {
                var diffDataDict = proofreadingDiffData.MergedDiffBoxes;
                doc = _thisWordApp.ActiveDocument;
                if (doc == null)
                    return (false, rangeMode);

                (hasRange, paragraphRange) = GetSelectedRange();
                // With a real selection only its paragraphs are processed. The MergedDiffBoxes
                // keys and paragraphIndex then count from the first selected paragraph, not from
                // the start of the document.
                if (hasRange)
                {
                    paragraphs = paragraphRange.Paragraphs;
                    rangeMode = EnumApplyRangeMode.Selected;
                }
                else
                {
                    //无选择段落时读取全文进行处理
                    rangeMode = EnumApplyRangeMode.All;
                    paragraphs = doc.Paragraphs;
                }

                int amount = paragraphs.Count;
                int paragraphIndex = 0;
                int index = 0;

                for (paragraphIndex = 0; paragraphIndex < amount; paragraphIndex++)
                {
                    Word.Paragraph paragraph = paragraphs[paragraphIndex + 1];
                    //检查段落是否为空行
                    if (!string.IsNullOrWhiteSpace(paragraph?.Range?.Text?.Trim()))
                    {
                        // Blank paragraphs are skipped without using up a key, matching the way
                        // the keys were counted.
                        if (diffDataDict.ContainsKey(index))
                        {
                            ShowParagraphMergedDiffItems(paragraph.Range, paragraphIndex, diffDataDict[index]);
                        }

                        index++;
                    }
                }

                //移除删除线空格
                RemoveStrikethroughFromSpaces();

                // result is true even if some paragraphs failed inside
                // ShowParagraphMergedDiffItems, because their return values are ignored.
                result = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, $"ShowParagraphsMergedDiffData failed");
            }
            finally
            {
                undoRecord.EndCustomRecord();
                _thisWordApp.ScreenUpdating = true;

                // 用完后必须释放COM对象
                OfficeCommon.ReleaseCOMObject(paragraphs);
                OfficeCommon.ReleaseCOMObject(paragraphRange);
                OfficeCommon.ReleaseCOMObject(doc);
            }

            return (result, rangeMode);
        }

        /// <summary>
        /// 段落执行批注
        /// </summary>
        private bool ApplyParagraphMergedDiffItemsWithComments(Word.Range paragraphRange, List<DiffBoxItemContext> diffItems)
        {
            // Finalizes changes whose comment text starts with "OfficeAI:". Red text is deleted,
            // green and dark blue text keep their wording and get automatic color, and each
            // matching comment is removed. The loop runs backwards because deleting a comment
            // shifts the indexes of the later ones.
            bool result = false;
            try
            {
                Word.Range rangeMark = null;
                Word.Comment comment = null;
                Word.Comments comments = paragraphRange.Comments;

                for (int i = comments.Count; i > 0; i--)
                {
                    comment = comments[i];

                    rangeMark = comment.Scope;
                    if (comment.Range.Text.StartsWith("OfficeAI:"))
                    {
                        if (rangeMark.Font.Color == Microsoft.Office.Interop.Word.WdColor.wdColorRed)
                        {
                            rangeMark.Font.Color = Microsoft.Office.Interop.Word.WdColor.wdColorAutomatic;
                            rangeMark.Font.StrikeThrough = 0;
                            rangeMark.Text = "";
                        }
                        else if (rangeMark.Font.Color == Microsoft.Office.Interop.Word.WdColor.wdColorGreen)
                        {
                            rangeMark.Font.Color = Microsoft.Office.Interop.Word.WdColor.wdColorAutomatic;
                        }
                        else if (rangeMark.Font.Color == Microsoft.Office.Interop.Word.WdColor.wdColorDarkBlue)
                        {
                            rangeMark.Font.Color = Microsoft.Office.Interop.Word.WdColor.wdColorAutomatic;
                        }

                        comment.Delete();
                    }
                }

                result = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, $"ApplyParagraphMergedDiffItems failed");
            }

            return result;
        }

        /// <summary>
        /// 批量执行整个文档段落处理批注
        /// </summary>
        private bool ApplyParagraphsMergedDiffBox(ProofreadingClientFunctionsDiffData proofreadingDiffData)
        {
            // Uses the selection as it is when called, so for the keys and bookmark names to line
            // up, the same paragraphs must be selected as when ShowParagraphsMergedDiffData marked
            // them. No custom undo record is opened, so these final edits are not grouped with the
            // proofreading undo entry.
            bool result = false;

            Word.Range paragraphRange = null;
            Word.Document doc = null;
            Word.Paragraphs paragraphs = null;
            bool hasRange = false;

            _thisWordApp.ScreenUpdating = false;

            try
            {
                _AppLogger.Information($"apply all paragraphs proofreading data");

                var diffDataDict = proofreadingDiffData.MergedDiffBoxes;
                doc = _thisWordApp.ActiveDocument;
                (hasRange, paragraphRange) = GetSelectedRange();

                if (hasRange)
                {
                    paragraphs = paragraphRange.Paragraphs;
                }
                else
                {
                    paragraphs = doc.Paragraphs;
                }

                int amount = paragraphs.Count;
                int paragraphIndex = 0;
                int index = 0;

                for (paragraphIndex = 0; paragraphIndex < amount; paragraphIndex++)
                {
                    Word.Paragraph paragraph = paragraphs[paragraphIndex + 1];
                    //检查段落是否为空行
                    if (!string.IsNullOrWhiteSpace(paragraph?.Range?.Text?.Trim()))
                    {
                        if (diffDataDict.ContainsKey(index))
                        {
                            ApplyParagraphMergedDiffItems(paragraph.Range, paragraphIndex, diffDataDict[index]);
                        }

                        index++;
                    }
                }

                result = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, $"ApplyParagraphsMergedDiffBox failed");
            }
            finally
            {
                _thisWordApp.ScreenUpdating = true;

                // 用完后必须释放COM对象
                OfficeCommon.ReleaseCOMObject(paragraphs);
                OfficeCommon.ReleaseCOMObject(paragraphRange);
                OfficeCommon.ReleaseCOMObject(doc);
            }

            return result;
        }

        /// <summary>
        /// rangeMode tells whether the selection or the whole document was marked. It stays All
        /// when there is no active document or an exception occurs before marking.
        /// </summary>
        private bool FuncProofreading(ProofreadingClientFunctionsDiffData proofreadingDiffData, out EnumApplyRangeMode rangeMode)
        {
            bool result = false;
            Word.Document doc = null;
            rangeMode = EnumApplyRangeMode.All;

            try
            {
                doc = _thisWordApp.ActiveDocument;

                if (doc == null)
                    return false;

                // The stored object is read later by the confirm handler. It shares the same
                // DiffBoxes and MergedDiffBoxes instances as the input, not copies of them.
                _ArticleProofreadingLocalData = new ProofreadingClientFunctionsDiffData()
                {
                    OriginalTextInfo = proofreadingDiffData.OriginalTextInfo,
                    DiffBoxes = proofreadingDiffData.DiffBoxes,
                    MergedDiffBoxes = proofreadingDiffData.MergedDiffBoxes
                };

                (result, rangeMode) = ShowParagraphsMergedDiffData(proofreadingDiffData);
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, $"invoke Proofreading failed");
            }
            finally
            {
                if (doc != null)
                {
                    OfficeCommon.ReleaseCOMObject(doc);
                }
            }

            return result;
        }

        /// <summary>
        /// Finalizes the marks from the stored data, so FuncProofreading must have set
        /// _ArticleProofreadingLocalData first. The result of the apply pass is ignored.
        /// </summary>
        private void ProofreadingDlgConfirmBtn_Click(object sender, RoutedEventArgs e)
        {
            Word.Document doc = null;

            try
            {
                doc = _thisWordApp.ActiveDocument;

                if (doc == null)
                    return;

                //根据各个段落差异创建批注方式显示
                ApplyParagraphsMergedDiffBox(_ArticleProofreadingLocalData);
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, $"Error in confirm proofreading result.");
            }
            finally
            {
                if (doc != null)
                {
                    OfficeCommon.ReleaseCOMObject(doc);
                }
            }
        }

        /// <summary>
        /// One Undo reverses the custom undo record opened in ShowParagraphsMergedDiffData, as long
        /// as no other edit came after it; otherwise the most recent edit is undone instead.
        /// </summary>
        private void ProofreadingDlgCancelBtn_Click(object sender, RoutedEventArgs e)
        {
            Word.Document doc = null;

            try
            {
                doc = _thisWordApp.ActiveDocument;

                if (doc == null)
                    return;

                doc.Undo();
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, $"Error in cancel proofreading result.");
            }
            finally
            {
                if (doc != null)
                {
                    OfficeCommon.ReleaseCOMObject(doc);
                }
            }
        }

        /// <summary>
        /// Makes the proofreading changes in the selected paragraphs (or the whole document) as
        /// tracked revisions, so that the dialog's accept and reject buttons keep or take them
        /// back (ProofreadingDlgConfirmBtn_ClickV2 / ProofreadingDlgCancelBtn_ClickV2). The
        /// MergedDiffBoxes keys count the non-empty paragraphs, as in ShowParagraphsMergedDiffData.
        /// </summary>
        private (bool, EnumApplyRangeMode) ShowParagraphsMergedDiffDataV2(ProofreadingClientFunctionsDiffData proofreadingDiffData)
        {
            bool result = false;
            Word.Range paragraphRange = null;
            Word.Document doc = null;
            Word.Paragraphs paragraphs = null;
            EnumApplyRangeMode rangeMode = EnumApplyRangeMode.All;

            // Unlike ShowParagraphsMergedDiffData, no custom undo record is opened here.
            _thisWordApp.ScreenUpdating = false;
            try
            {
                var diffDataDict = proofreadingDiffData.MergedDiffBoxes;
                doc = _thisWordApp.ActiveDocument;
                // Missing MergedDiffBoxes ends the call with false before the selection or the
                // tracking state is touched.
                if (doc == null || diffDataDict == null)
                    return (false, rangeMode);

                bool hasRange;
                (hasRange, paragraphRange) = GetSelectedRange();
                // As in the first version, a real selection limits the pass to its paragraphs, and
                // the keys count from the first selected paragraph.
                paragraphs = hasRange ? paragraphRange.Paragraphs : doc.Paragraphs;
                rangeMode = hasRange ? EnumApplyRangeMode.Selected : EnumApplyRangeMode.All;

                // The non-empty paragraphs' ranges are taken before any change, so that each
                // range follows its paragraph while earlier paragraphs change length.
                var paragraphRanges = new List<Word.Range>();
                for (int i = 1; i <= paragraphs.Count; i++)
                {
                    Word.Range range = paragraphs[i].Range;
                    if (!string.IsNullOrWhiteSpace(range?.Text?.Trim()))
                    {
                        paragraphRanges.Add(range);
                    }
                }

                // Tracking is switched on before any edit, so every change made for the diffs is
                // recorded as a revision. Both settings stay on after the method returns.
                doc.TrackRevisions = true;
                doc.ShowRevisions = true;
                // Here index counts only non-blank paragraphs, so it equals the MergedDiffBoxes
                // key directly.
                for (int index = 0; index < paragraphRanges.Count; index++)
                {
                    if (diffDataDict.ContainsKey(index))
                    {
                        ApplyParagraphDiffItems(paragraphRanges[index], diffDataDict[index]);
                    }
                }

                result = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, $"ShowParagraphsMergedDiffDataV2 failed");
            }
            finally
            {
                _thisWordApp.ScreenUpdating = true;

                OfficeCommon.ReleaseCOMObject(paragraphs);
                OfficeCommon.ReleaseCOMObject(paragraphRange);
                OfficeCommon.ReleaseCOMObject(doc);
            }

            return (result, rangeMode);
        }

        /// <summary>
        /// Works like FuncProofreading but records the changes as revisions. There is no null check
        /// on the document here; a missing active document is caught inside
        /// ShowParagraphsMergedDiffDataV2, which returns false.
        /// </summary>
        private bool FuncProofreadingV2(ProofreadingClientFunctionsDiffData proofreadingDiffData, out EnumApplyRangeMode rangeMode)
        {
            bool result = false;
            Word.Document doc = null;
            rangeMode = EnumApplyRangeMode.All;

            try
            {
                doc = _thisWordApp.ActiveDocument;

                _ArticleProofreadingLocalData = new ProofreadingClientFunctionsDiffData()
                {
                    OriginalTextInfo = proofreadingDiffData.OriginalTextInfo,
                    DiffBoxes = proofreadingDiffData.DiffBoxes,
                    MergedDiffBoxes = proofreadingDiffData.MergedDiffBoxes
                };

                (result, rangeMode) = ShowParagraphsMergedDiffDataV2(proofreadingDiffData);
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, $"invoke Proofreading failed");
            }
            finally
            {
                if (doc != null)
                {
                    OfficeCommon.ReleaseCOMObject(doc);
                }
            }

            return result;
        }
    }
}
