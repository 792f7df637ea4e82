/*
 * Applies layout templates to the active Word document and exposes the template catalogue to
 * callers. A function call enters through InvokeArticleLayoutV2, which reads its "rules" argument
 * into a dictionary and passes it, with the template held in _ActiveDocLayoutTemplate, to
 * FuncArticleLayoutV2. That method wraps all edits in one custom undo record and applies styles,
 * margins, page numbers, grid and signature. When the template names a dot file, it fills that
 * file's fields through FillArticleLayoutDotTemplateV2 and copies the result back into the active
 * document. Field values come first from the rules, then from domain values collected during
 * layout, then from a body built by NewContentFieldDocument, and last from a rule's default value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using PellaRia.Properties;
using Microsoft.Office.Interop.Word;

using Word = Microsoft.Office.Interop.Word;
using Serilog;

using File = System.IO.File;
using M = CyroTra;


using Document = Microsoft.Office.Interop.Word.Document;
using Paragraph = Microsoft.Office.Interop.Word.Paragraph;
using Table = Microsoft.Office.Interop.Word.Table;
using WdSaveOptions = Microsoft.Office.Interop.Word.WdSaveOptions;
using CyroTra;
using CyroTra.DocLayouts;
using CyroTra.WinFormUI;
using CyroTra.ChatUI;
using System.Windows.Controls;

namespace PellaRia
{

    public partial class WordFunctions
    {
        /// <summary>
        /// Returns true only when the rules are empty or the layout succeeded; on success it also
        /// attaches a confirmation dialog model to callResult.InteractionWindow. callResult starts
        /// as BadArg, so a layout that returns false or throws before success is reported to the
        /// caller as BadArg.
        /// </summary>
        private bool InvokeArticleLayoutV2(Dictionary<string, CyroTra.FuncArgFields> args, out CyroTra.FuncCallResultModel callResult)
        {
            bool ret = false;
            callResult = new CyroTra.FuncCallResultModel() { Code = CyroTra.RespErrorCode.BadArg };
            try
            {
                var rules = string.Empty;
                // Null args, empty args or a missing "rules" key all leave rules empty and take
                // the early-success path below.
                if (args != null && args.Count > 0 && args.TryGetValue("rules", out var rulesInfo))
                {
                    // ArgValue is turned into text with ToString, so the parser always receives
                    // the argument's text form whatever its runtime type.
                    rules = rulesInfo.ArgValue.ToString();
                }

                // No rules means nothing to apply: this counts as success, no document is touched
                // and no dialog is attached.
                if (string.IsNullOrEmpty(rules))
                {
                    callResult.Code = CyroTra.RespErrorCode.Success;
                    ret = true;
                    return ret;
                }

                // The parsed dictionary is keyed by field name; FuncArticleLayoutV2 hands it on to
                // FillArticleLayoutDotTemplateV2, which looks up dot-document field codes in it.
                var layoutRules = ParseLayoutStyleRuleFieldsResult(rules);
                // If no template has been set this is null, FuncArticleLayoutV2 returns false, and
                // the Dotfile access below is never reached, because it only runs when ret is
                // true.
                var layoutTemplate = _ActiveDocLayoutTemplate;
                ret = FuncArticleLayoutV2(layoutTemplate, layoutRules, false);
                if (ret)
                {
                    // The restore-history button is made visible and given a click handler only
                    // when the template has a dot file, the same condition under which
                    // FuncArticleLayoutV2 calls SaveAs before editing.
                    var hasDotfile = !string.IsNullOrEmpty(layoutTemplate.Dotfile);
                    callResult.Code = CyroTra.RespErrorCode.Success;
                    var data = new CyroTra.ChatUI.SysConfirmDlgDataViewModel()
                    {
                        Content = string.Format(Resources.LayoutApplyedWithId, layoutTemplate.Name),
                        DlgClickOperationType = CyroTra.ChatUI.DlgClickOperationType.ChatAIPostMessage,
                        ConfirmDlgButtonStyle = CyroTra.ChatUI.EnumConfirmDlgBtnStyle.OneButton,
                        LeftBtnVM = new CyroTra.ChatUI.SysInfoDlgButtonViewModel()
                        {
                            Content = Resources.RestoreBackupHistory,
                            Visibility = hasDotfile ? Visibility.Visible : Visibility.Hidden,
                        },
                        RightBtnVM = new CyroTra.ChatUI.SysInfoDlgButtonViewModel()
                        {
                            Content = Resources.EditLayoutTemplate,
                            Visibility = Visibility.Hidden,
                            TagInfo = null,
                        },
                        DlgTagInfo = null,
                    };
                    data.RightBtnVM.Click += ArticleLayoutDlgEditTemplateBtn_Click_V2;
                    if (hasDotfile)
                    {
                        data.LeftBtnVM.Click += ArticleLayoutRollbackHistoryBtn_Click;
                    }
                    // The dialog model reaches the caller only through callResult; a failed layout
                    // returns no dialog at all.
                    callResult.InteractionWindow = data;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown; if one occurs while the dialog is being
                // built, ret is already true and is returned as true without a dialog.
                _AppLogger.Error(ex, "invoke InvokeProofreading failed");
            }
            return ret;
        }

        /// <summary>
        /// These catalogue members only forward to _LayoutTemplatesManger, which keeps the
        /// templates, the default id and the last-used id.
        /// </summary>
        public List<DocLayoutTemplateBaseInfo> GetDocLayoutTemplates()
        {
            return _LayoutTemplatesManger.GetDocLayoutTemplates();
        }

        public LayoutTemplateDef GetLayoutTemplate(string templateId)
        {
            return _LayoutTemplatesManger.GetLayoutTemplate(templateId);
        }

        public string GetDefaultLayoutTemplateId()
        {
            return _LayoutTemplatesManger.GetDefaultLayoutTemplateId();
        }

        public string GetLastLayoutTemplateId()
        {
            return _LayoutTemplatesManger.GetLastLayoutTemplateId();
        }

        public void SetLastLayoutTemplateId(string templateId)
        {
            _LayoutTemplatesManger.SetLastLayoutTemplateId(templateId);
        }

        /// <summary>
        /// The active template is only held in _ActiveDocLayoutTemplate; unlike
        /// SetLastLayoutTemplateId it does not go through _LayoutTemplatesManger.
        /// InvokeArticleLayoutV2 and FuncArticleLayout read it from there.
        /// </summary>
        public void SetActiveDocLayoutTemplate(LayoutTemplateDef layoutStyleTemplate)
        {
            _ActiveDocLayoutTemplate = layoutStyleTemplate;
        }

        public LayoutTemplateDef GetActiveDocLayoutTemplate()
        {
            return _ActiveDocLayoutTemplate;
        }

        public void ResetDefaultLayoutTemplates()
        {
            _LayoutTemplatesManger.ResetDefaultLayoutTemplates();
        }

        public int CountDocLayoutTemplates()
        {
            return _LayoutTemplatesManger.CountDocLayoutTemplates();
        }

        public bool SaveLayoutTemplate(LayoutTemplateDef layoutTemplate)
        {
            return _LayoutTemplatesManger.SaveLayoutTemplate(layoutTemplate);
        }

        public bool DeleteLayoutTemplate(string templateId)
        {
            return _LayoutTemplatesManger.DeleteLayoutTemplate(templateId);
        }

        /// <summary>
        /// Rebuilds the recognised rows into a new dictionary keyed by each item's RowIndex, after
        /// writing the local style rule id into each item's MatchedStyleRuleId. Null or empty input
        /// gives (false, null). Two items with the same RowIndex leave only the later one. If a
        /// conversion throws, the result is (false, partly filled dictionary), not null.
        /// </summary>
        private (bool ret, Dictionary<int, DocumentLayoutDataInfo> activeRecognizedLayoutData) fillLayoutMatchRuleId(Dictionary<int, DocumentLayoutDataInfo> cloudLayoutResult, LayoutTemplateDef layoutStyleTemplate)
        {
            bool ret = false;
            Dictionary<int, DocumentLayoutDataInfo> recognizedLayoutData = new Dictionary<int, DocumentLayoutDataInfo>();
            try
            {
                if (cloudLayoutResult == null || cloudLayoutResult.Count == 0)
                {
                    return (false, null);
                }

                foreach (var item in cloudLayoutResult.Values)
                {
                    var rowIndex = item.RowIndex;
                    var styleRuleId = item.ConvertCloudRuleToLocalStyleRule();
                    item.MatchedStyleRuleId = styleRuleId;
                    recognizedLayoutData[rowIndex] = item;
                }
                ret = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "fillLayoutMatchRuleId failed");
            }

            return (ret, recognizedLayoutData);
        }


        /// <summary>
        /// Applies the active template using recognised row data from _ActiveRecognizedLayoutData
        /// rather than a rules dictionary. Both the template and non-empty row data are required,
        /// and an active document must exist; otherwise it returns false.
        /// </summary>
        private bool FuncArticleLayout()
        {
            bool ret = false;
            Document _thisDocument = null;

            // Redraw is switched off and the undo record opened before the try, so the finally
            // block can always undo both; every early return inside the try still runs it, hides
            // the loading form and closes the record.
            _thisWordApp.ScreenUpdating = false;
            UndoRecord undoRecord = _thisWordApp.UndoRecord;
            // All edits up to EndCustomRecord form a single undo step, so one Undo reverts the
            // whole layout.
            undoRecord.StartCustomRecord("undo article layout");
            _FrmLoading.SetLoadingText(Resources.Layout_Article_Applying);
            _FrmLoading.Show();

            try
            {
                var templateStyle = _ActiveDocLayoutTemplate;
                var cloudLayoutResult = _ActiveRecognizedLayoutData;

                if (templateStyle == null)
                {
                    return false;
                }

                if (cloudLayoutResult == null || cloudLayoutResult.Count == 0)
                {
                    return false;
                }

                _thisDocument = _thisWordApp.ActiveDocument;
                if (_thisDocument == null)
                {
                    return false;
                }

                // The wait cursor is set only after the checks pass; finally resets it to the
                // default in every case.
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

                //先去掉所有段落的开头空格字符
                RemoveLeadingSpaces();

                // Locally merged rows replace the recognised rows only when the merge has entries;
                // a null or empty merge keeps the original data.
                var mergedRecogLayoutData = MergeLocalLayoutData(_thisDocument, cloudLayoutResult, templateStyle);
                if (mergedRecogLayoutData?.Count > 0)
                {
                    cloudLayoutResult = mergedRecogLayoutData;
                }
                // A new dictionary with the same keys and items is stored back, so later runs
                // start from the merged rows.
                _ActiveRecognizedLayoutData = cloudLayoutResult.ToDictionary(x => x.Key, x => x.Value);
                if (templateStyle.Margin.Enabled)
                {
                    SetDocumentMargin(_thisDocument, templateStyle.Margin);
                }
                if (templateStyle.PageNumber.Show)
                {
                    _PageNumberSetter.SetPageNumber(_thisDocument, templateStyle.PageNumber);
                }

                // ret reflects only the row formatting; the grid, signature and navigation steps
                // below never change it, and an exception in them is caught with ret as already
                // set.
                ret = ApplyArticleLayoutResult(cloudLayoutResult, templateStyle);

                //设置文档网格
                if (templateStyle.PageRowCol2228.Enabled)
                {
                    SetDocumentGrid22x28(_thisDocument, templateStyle.PageRowCol2228.Enabled);
                }
                //设置文档落款
                if (templateStyle.Signature.Enabled)
                {
                    // This path passes the row data to SetDocumentSignature, while
                    // FuncArticleLayoutV2 passes the range produced by its rule layout.
                    SetDocumentSignature(_thisDocument, cloudLayoutResult, templateStyle.Signature);
                }

                // The navigation pane is shown only when at least one row is a heading row; the
                // loop stops at the first one found.
                foreach (var value in cloudLayoutResult.Values)
                {
                    if (value.LayoutData.IsHeadingRow)
                    {
                        ShowNavigationPane(true);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "invoke ArticleLayout failed");
            }
            finally
            {
                _FrmLoading.Hide();

                undoRecord.EndCustomRecord();
                _thisWordApp.ScreenUpdating = true;
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                M.OfficeCommon.ReleaseCOMObject(_thisDocument);
            }

            return ret;
        }

        /// <summary>
        /// Applies a template to the active document. With baseOnly true, only style refresh,
        /// leading-space removal, margins, page numbers, grid, signature and navigation pane are
        /// applied. Otherwise the rules are laid out, and a template with a dot file also has its
        /// dot document filled and copied over. Returns false for a null template, no active
        /// document or an exception before ret is set; otherwise it returns the rule-layout result,
        /// or true for baseOnly.
        /// </summary>
        public bool FuncArticleLayoutV2(CyroTra.DocLayouts.LayoutTemplateDef layoutTemplate, Dictionary<string, object> layoutRules, bool baseOnly = false)
        {
            bool ret = false;
            Document _thisDocument = null;

            _thisWordApp.ScreenUpdating = false;
            UndoRecord undoRecord = _thisWordApp.UndoRecord;
            undoRecord.StartCustomRecord("undo article layout");
            _FrmLoading.SetLoadingText(Resources.Layout_Article_Applying);
            _FrmLoading.Show();

            try
            {
                if (layoutTemplate == null)
                {
                    return false;
                }

                _thisDocument = _thisWordApp.ActiveDocument;
                if (_thisDocument == null)
                {
                    return false;
                }

                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

                // SaveAs runs before any style or text change in this method, with a name built
                // from the template name.
                if (!string.IsNullOrEmpty(layoutTemplate.Dotfile))
                {
                    SaveAs(string.Format("{0} 排版", layoutTemplate.Name));
                }

                // The dot document gets the same refresh in FillArticleLayoutDotTemplateV2, so
                // both documents carry the template's styles before their content is touched.
                _StylesManager.RefreshDocumentStyles(_thisDocument, layoutTemplate);

                //先去掉所有段落的开头空格字符
                RemoveLeadingSpaces();
                if (layoutTemplate.Margin.Enabled)
                {
                    SetDocumentMargin(_thisDocument, layoutTemplate.Margin);
                }
                if (layoutTemplate.PageNumber.Show)
                {
                    _PageNumberSetter.SetPageNumber(_thisDocument, layoutTemplate.PageNumber);
                }

                // resultRange stays null when baseOnly is true or the rule layout yields none, and
                // it is still passed to SetDocumentSignature below.
                Word.Range resultRange = null;
                if (baseOnly)
                {
                    ret = true;
                }
                else
                {
                    // ApplyArticleLayoutResultV2 fills domainList, which maps field code text to
                    // the text typed over that field, and paragraphs, the body used for the
                    // Content field; both feed FillArticleLayoutDotTemplateV2.
                    Dictionary<string, string> domainList = new Dictionary<string, string>();
                    List<Paragraph> paragraphs = new List<Paragraph>();
                    ret = ApplyArticleLayoutResultV2(layoutTemplate, layoutRules, ref domainList, ref paragraphs, out resultRange);
                    // The dot step runs only after a successful rule layout; its own failures are
                    // logged in the inner catch and do not change ret.
                    if (ret && !string.IsNullOrEmpty(layoutTemplate.Dotfile))
                    {
                        Document dotDoc = null;
                        try
                        {
                            // The dot document returned here is owned by this method; the finally
                            // block below closes and releases it.
                            dotDoc = _DotsManager.getDotDocumentV2(layoutTemplate.Dotfile);
                            if (dotDoc != null)
                            {
                                // The filled dot document is copied into the active document only
                                // if filling succeeded. The active document is reactivated either
                                // way, because filling activated the dot document.
                                if (FillArticleLayoutDotTemplateV2(layoutTemplate, layoutRules, dotDoc, domainList, paragraphs))
                                {
                                    DeepCopyDocument(dotDoc, _thisDocument);
                                }
                                _thisDocument.Activate();
                            }
                        }
                        catch (Exception ex)
                        {
                            _AppLogger.Error(ex, "invoke ArticleLayout Dot failed");
                        }
                        finally
                        {
                            // The dot document is always closed without saving, so the filled
                            // fields are not written back to it.
                            if (dotDoc != null)
                            {
                                dotDoc.Close(WdSaveOptions.wdDoNotSaveChanges);
                                M.OfficeCommon.ReleaseCOMObject(dotDoc);
                            }
                        }
                    }
                }

                //设置文档网格
                if (layoutTemplate.PageRowCol2228.Enabled)
                {
                    // The grid and signature run after the dot copy, so they apply to the document
                    // content as it stands after that copy.
                    SetDocumentGrid22x28(_thisDocument, layoutTemplate.PageRowCol2228.Enabled);
                }
                //设置文档落款
                if (layoutTemplate.Signature.Enabled)
                {
                    SetDocumentSignature(_thisDocument, resultRange, layoutTemplate.Signature);
                }

                // Unlike FuncArticleLayout, the navigation pane is shown regardless of whether any
                // heading was laid out.
                ShowNavigationPane(true);
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "invoke ArticleLayout failed");
            }
            finally
            {
                _FrmLoading.Hide();

                undoRecord.EndCustomRecord();
                _thisWordApp.ScreenUpdating = true;
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                M.OfficeCommon.ReleaseCOMObject(_thisDocument);
            }

            return ret;
        }

        /// <summary>
        /// Applies a rule's font settings to the whole current selection and its paragraph settings
        /// to the selection's first paragraph only. doc is used only to reach the application's
        /// Selection, so callers must place the selection first, as FillArticleLayoutDotTemplateV2
        /// does by selecting a field.
        /// </summary>
        public bool SetLayoutTemplateFormatFieldSelectionStyle(LayoutStyleRule rule, ref Document doc)
        {
            bool ret = false;
            try
            {
                if (rule == null || doc == null)
                {
                    return false;
                }

                var selection = doc?.Application?.Selection;
                if (selection == null)
                {
                    return false;
                }

                // Font uses FontFamilyCN as its name; both Format parts are dereferenced without
                // checks, and a null part ends in the catch with only the settings applied before
                // it.
                var fontStyle = rule.Format.Font;
                var paragraphStyle = rule.Format.Paragraph;

                // 设置字体格式
                selection.Font.Name = fontStyle.FontFamilyCN;
                selection.Font.Size = fontStyle.FontSize;
                selection.Font.Color = HexToWdColor(fontStyle.FontColor);
                // Word's Font.Bold and Font.Italic take integers, so the booleans are mapped to 1
                // and 0.
                selection.Font.Bold = fontStyle.Bold ? 1 : 0;
                selection.Font.Italic = fontStyle.Italic ? 1 : 0;
                selection.Font.Underline = fontStyle.Underline ? Microsoft.Office.Interop.Word.WdUnderline.wdUnderlineSingle : Microsoft.Office.Interop.Word.WdUnderline.wdUnderlineNone;

                // 设置段落格式
                if (selection.Paragraphs.Count > 0)
                {
                    Microsoft.Office.Interop.Word.Paragraph para = selection.Paragraphs[1]; // 获取第一个段落对象
                    // Alignment matches only these exact lowercase strings; any other value,
                    // including "Left" or null, leaves the paragraph's current alignment.
                    if (paragraphStyle.ParagraphAlignment == "left")
                    {
                        para.Alignment = Microsoft.Office.Interop.Word.WdParagraphAlignment.wdAlignParagraphLeft;
                    }
                    else if (paragraphStyle.ParagraphAlignment == "center")
                    {
                        para.Alignment = Microsoft.Office.Interop.Word.WdParagraphAlignment.wdAlignParagraphCenter;
                    }
                    else if (paragraphStyle.ParagraphAlignment == "right")
                    {
                        para.Alignment = Microsoft.Office.Interop.Word.WdParagraphAlignment.wdAlignParagraphRight;
                    }
                    else if (paragraphStyle.ParagraphAlignment == "justify")
                    {
                        para.Alignment = Microsoft.Office.Interop.Word.WdParagraphAlignment.wdAlignParagraphJustify;
                    }

                    // Indents are in character units, not points, so a FirstLineIndent of 2
                    // indents the first line by two characters; SpaceAfter, by contrast, is in
                    // points.
                    para.CharacterUnitFirstLineIndent = paragraphStyle.FirstLineIndent;
                    para.CharacterUnitLeftIndent = paragraphStyle.TextIndentBefore;
                    para.CharacterUnitRightIndent = paragraphStyle.TextIndentAfter;
                    para.SpaceAfter = paragraphStyle.ParagraphSpaceAfter;

                    // Single, 1.5 and double spacing use Word's fixed rules and ignore
                    // RowHeightValue; the other kinds also set LineSpacing from it. Empty is
                    // treated like a fixed height, and any other type leaves spacing unchanged.
                    if (paragraphStyle.RowHeightType == EnumRowHeightType.SingleSpacing) // 单倍行距
                    {
                        para.LineSpacingRule = Microsoft.Office.Interop.Word.WdLineSpacing.wdLineSpaceSingle;
                    }
                    else if (paragraphStyle.RowHeightType == EnumRowHeightType.OneAndHalfSpacing)// 1.5倍行距
                    {
                        para.LineSpacingRule = Microsoft.Office.Interop.Word.WdLineSpacing.wdLineSpace1pt5;
                    }
                    else if (paragraphStyle.RowHeightType == EnumRowHeightType.DoubleSpacing)// 2倍行距
                    {
                        para.LineSpacingRule = Microsoft.Office.Interop.Word.WdLineSpacing.wdLineSpaceDouble;
                    }
                    else if (paragraphStyle.RowHeightType == EnumRowHeightType.AtLeastSpacing)// 设置至少行距
                    {
                        para.LineSpacingRule = Microsoft.Office.Interop.Word.WdLineSpacing.wdLineSpaceAtLeast;
                        para.LineSpacing = paragraphStyle.RowHeightValue; // 指定行距的磅值
                    }
                    else if (paragraphStyle.RowHeightType == EnumRowHeightType.FixedLineHeight || paragraphStyle.RowHeightType == EnumRowHeightType.Empty)// 设置固定值行距
                    {
                        para.LineSpacingRule = Microsoft.Office.Interop.Word.WdLineSpacing.wdLineSpaceExactly;
                        para.LineSpacing = paragraphStyle.RowHeightValue; // 指定行距的磅值
                    }
                    else if (paragraphStyle.RowHeightType == EnumRowHeightType.CustomSpacing)// 设置自定义行距
                    {
                        // With multiple spacing Word reads LineSpacing in points, where 12 means
                        // one line, so a RowHeightValue of 18 gives one and a half lines.
                        para.LineSpacingRule = Microsoft.Office.Interop.Word.WdLineSpacing.wdLineSpaceMultiple;
                        para.LineSpacing = paragraphStyle.RowHeightValue; // 指定行距的磅值
                    }
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "invoke LayoutTemplateFormatFont failed");
            }
            return ret;
        }

        /// <summary>
        /// Builds a new document holding copies of the given paragraphs in order and returns it;
        /// the caller must close and release it. Returns null if the document cannot be created,
        /// and a partly filled document if a later step throws.
        /// </summary>
        public Document NewContentFieldDocument(Document dotDoc, List<Paragraph> paragraphs)
        {
            Document newDoc = null;
            try
            {
                var docs = dotDoc.Application.Documents;
                object missing = System.Type.Missing;
                // Documents.Add takes Template, NewTemplate, DocumentType and Visible in that
                // order, so this value is the document type and the false in document_type makes
                // the new document invisible.
                object template = Microsoft.Office.Interop.Word.WdNewDocumentType.wdNewBlankDocument;
                object document_type = false;
                newDoc = docs.Add(ref missing,
                    ref missing,
                    ref template,
                    ref document_type);

                // Every paragraph inside a table reports the whole table, so without this set a
                // table would be pasted once per cell paragraph. The key joins the table's start
                // position in the source and its text, so a table starting at 120 gets "120-"
                // followed by its text.
                var tableBits = new HashSet<string>();
                foreach (var paragraph in paragraphs)
                {
                    var paragraphRange = paragraph?.Range;
                    if (paragraphRange != null)
                    {
                        var rangeStart = paragraph.Range.Start;
                        var rangeEnd = paragraph.Range.End;
                        try
                        {
                            if (paragraph.Range.Tables.Count > 0)
                            {
                                var copyTable = paragraph.Range.Tables[1];
                                var text = $"{copyTable.Range.Start}-{copyTable.Range.Text}";
                                if (!tableBits.Contains(text))
                                {
                                    tableBits.Add(text);
                                    // Tables go through the clipboard, replacing its contents, and
                                    // are pasted at the collapsed end of the new document so they
                                    // follow everything appended so far.
                                    copyTable.Range.Copy();

                                    var endRng = newDoc.Content;
                                    object collapse_end = Word.WdCollapseDirection.wdCollapseEnd;
                                    endRng.Collapse(ref collapse_end);
                                    endRng.Paste();
                                }
                            }
                            else
                            {
                                var endRng = newDoc.Content;
                                object collapse_end = Word.WdCollapseDirection.wdCollapseEnd;
                                endRng.Collapse(ref collapse_end);
                                // Paragraphs outside tables are moved by assigning FormattedText,
                                // which keeps their formatting without the clipboard.
                                endRng.FormattedText = paragraphRange.FormattedText;
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure on one paragraph is logged with its source start and end
                            // positions, and the loop goes on with the next paragraph.
                            _AppLogger.Error(ex, $"Paste error start: {rangeStart} end: {rangeEnd}");
                        }
                    }
                }

                if (newDoc.Paragraphs.Count > 0)
                {
                    // Once all content is appended, the range of the new document's last paragraph
                    // is deleted.
                    var paragraphRange = newDoc.Paragraphs[newDoc.Paragraphs.Count].Range;
                    object missing1 = System.Type.Missing;
                    object missing2 = System.Type.Missing;
                    paragraphRange.Delete(ref missing1, ref missing2);
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "invoke PrepareContentFieldDocument failed");
            }
            return newDoc;
        }

        /// <summary>
        /// Fills the fields of a dot document in place and returns true only if every body field
        /// and shape was processed without an exception. Requires a template with a Dotfile, a
        /// non-null dotDoc, and non-null layoutResult and domainList dictionaries.
        /// </summary>
        public bool FillArticleLayoutDotTemplateV2(CyroTra.DocLayouts.LayoutTemplateDef layoutTemplate, Dictionary<string, object> layoutResult, Document dotDoc, Dictionary<string, string> domainList, List<Paragraph> paragraphs)
        {
            bool ret = false;
            try
            {
                if (layoutTemplate == null || dotDoc == null)
                {
                    return false;
                }

                if (string.IsNullOrEmpty(layoutTemplate.Dotfile))
                {
                    return false;
                }

                _StylesManager.RefreshDocumentStyles(dotDoc, layoutTemplate);

                // Only the "domain" style rules are used; each is matched to a field by comparing
                // DomainName with the field's full code text, not with the name taken from a REF
                // code.
                var _activeStyleRules = layoutTemplate.GetStyleRuleList("domain");

                // Selection belongs to the application and acts on the active document, so the dot
                // document must be active before fields are selected and typed over.
                dotDoc.Activate();

                // The fields are copied to a list first because typing over a selected field
                // replaces it, which would change the live Fields collection during the loop.
                foreach (Microsoft.Office.Interop.Word.Field field in dotDoc.Fields.Cast<Microsoft.Office.Interop.Word.Field>().ToList())
                {
                    // 检查域是否包含REF域
                    //REF 主题词1 \* MERGEFORMAT
                    var fieldCode = field.Code.Text.Trim();
                    // For a code like REF Title1 \* MERGEFORMAT the lookup key becomes Title1;
                    // codes that do not match keep the whole trimmed code as key. The name may use
                    // CJK ideographs, Latin letters, digits and underscores.
                    var reg_mergformat = @"REF ([\u4e00-\u9fa5a-zA-Z0-9_]+) \\\* MERGEFORMAT";
                    var matchResult = Regex.Match(field.Code.Text, reg_mergformat);
                    if (matchResult.Success)
                    {
                        fieldCode = matchResult.Groups[1].Value;
                    }
                    // Sources are tried in this order: a non-empty layoutResult value, then
                    // domainList by full code text, then the body for codes containing Content,
                    // then the rule's default value. A value that is neither a string nor a string
                    // array, or that yields empty text, falls through to the next source.
                    if (layoutResult.TryGetValue(fieldCode, out var value))
                    {
                        var strValue = "";
                        if (value is string)
                        {
                            strValue = value.ToString();
                        }
                        else if (value is string[])
                        {
                            var strArray = value as string[];
                            if (strArray != null && strArray.Length > 0)
                            {
                                // Array items are joined with newlines, so {"A","B"} is typed as
                                // two lines; shape fields further down use only the first item.
                                strValue = string.Join("\n", strArray);
                            }
                        }

                        if (!string.IsNullOrEmpty(strValue))
                        {
                            // Selecting the field and typing replaces it with the text. When a
                            // rule matches, the font and paragraph format of its paragraph style
                            // are set on the selection first, so the typed text takes them.
                            field.Select();
                            var rule = _activeStyleRules.Find(x => x.DomainName == field.Code.Text);
                            if (rule != null)
                            {
                                var templateStyle = _StylesManager.GetTemplateStyle(dotDoc, rule, Microsoft.Office.Interop.Word.WdStyleType.wdStyleTypeParagraph);
                                var selection = dotDoc?.Application?.Selection;
                                selection.Font = templateStyle.Font;
                                selection.ParagraphFormat = templateStyle.ParagraphFormat;
                            }
                            dotDoc.Application.Selection.TypeText(strValue);
                            continue;
                        }
                    }

                    // domainList is keyed by the full, untrimmed field code text, so a code that
                    // differs only in spacing finds no entry.
                    if (domainList.TryGetValue(field.Code.Text, out string _val))
                    {
                        field.Select();
                        var rule = _activeStyleRules.Find(x => x.DomainName == field.Code.Text);
                        if (rule != null)
                        {
                            var templateStyle = _StylesManager.GetTemplateStyle(dotDoc, rule, Microsoft.Office.Interop.Word.WdStyleType.wdStyleTypeParagraph);
                            var selection = dotDoc?.Application?.Selection;
                            selection.Font = templateStyle.Font;
                            selection.ParagraphFormat = templateStyle.ParagraphFormat;
                        }
                        dotDoc.Application.Selection.TypeText(_val);
                    }
                    else
                    {
                        // Any field whose code contains Content receives the article body built
                        // from paragraphs; the temporary document is closed unsaved and released
                        // in finally even when the copy fails.
                        if (field.Code.Text.Contains("Content"))//文章内容内容
                        {
                            Document newDoc = null;
                            try
                            {
                                newDoc = NewContentFieldDocument(dotDoc, paragraphs);
                                if (newDoc != null)
                                {
                                    var bufferRange = field.Result;
                                    //先删除原域的内容
                                    if (bufferRange.Paragraphs.Count > 0)
                                    {
                                        var paragraphRange = bufferRange.Paragraphs[1].Range;
                                        object missing1 = System.Type.Missing;
                                        object missing2 = System.Type.Missing;
                                        paragraphRange.Delete(ref missing1, ref missing2);
                                    }

                                    // Each paragraph is appended at the collapsed end of
                                    // bufferRange. In Microsoft Office FormattedText is assigned
                                    // directly; other hosts copy through the clipboard and paste
                                    // with PasteAndFormat.
                                    foreach (Microsoft.Office.Interop.Word.Paragraph paragraph in newDoc.Paragraphs)
                                    {
                                        bufferRange.Collapse(Word.WdCollapseDirection.wdCollapseEnd);
                                        if(_AppCtx.HostInfo.IsMicrosoftOffice)
                                        {
                                            bufferRange.FormattedText = paragraph.Range.FormattedText;
                                        }
                                        else
                                        {
                                            paragraph.Range.FormattedText.Copy();
                                            bufferRange.PasteAndFormat(Word.WdRecoveryType.wdPasteDefault);
                                        }
                                    }

                                    // Unlink replaces the field with its current result, which now
                                    // holds the inserted body, so a later field update cannot
                                    // regenerate it.
                                    field.Unlink();
                                }
                            }
                            catch (Exception ex)
                            {
                                _AppLogger.Error(ex, "invoke NewContentFieldDocument failed");
                            }
                            finally
                            {
                                if (newDoc != null)
                                {
                                    newDoc.Close(WdSaveOptions.wdDoNotSaveChanges);
                                    M.OfficeCommon.ReleaseCOMObject(newDoc);
                                }
                            }

                            continue;
                        }

                        //如果尝试这里仍然没有读取到值则采用默认的值
                        var rule = _activeStyleRules.Find(i => i.DomainName == field.Code.Text);
                        if (rule != null)
                        {
                            if (string.IsNullOrEmpty(rule.DomainDefaultValue))
                                continue;

                            field.Select();
                            SetLayoutTemplateFormatFieldSelectionStyle(rule, ref dotDoc);
                            dotDoc.Application.Selection.TypeText(rule.DomainDefaultValue);
                        }
                    }
                }

                // Fields in shape text frames get the same lookups with these differences: SET
                // fields are deleted, string arrays give only their first item, there is no
                // Content body, and domainList and default values are typed without styling.
                foreach (Microsoft.Office.Interop.Word.Shape shape in dotDoc.Shapes)
                {
                    var shapeName = shape.Name;
                    // HasText is an integer flag in the interop API, so any nonzero value means
                    // the frame holds text whose fields are scanned.
                    if (shape.TextFrame.HasText != 0)
                    {
                        foreach (Microsoft.Office.Interop.Word.Field field in shape.TextFrame.TextRange.Fields.Cast<Microsoft.Office.Interop.Word.Field>().ToList())
                        {
                            if (field.Code.Text != null)
                            {
                                // SET fields are removed, not filled; the trimmed code must begin
                                // with SET.
                                if(field.Code.Text.Trim().StartsWith("SET"))
                                {
                                    field.Delete();
                                    continue;
                                }

                                // 检查域是否包含REF域
                                //REF 主题词1 \* MERGEFORMAT
                                var fieldCode = field.Code.Text.Trim();
                                var reg_mergformat = @"REF ([\u4e00-\u9fa5a-zA-Z0-9_]+) \\\* MERGEFORMAT";
                                var matchResult = Regex.Match(field.Code.Text, reg_mergformat);
                                if (matchResult.Success)
                                {
                                    fieldCode = matchResult.Groups[1].Value;
                                }
                                if (layoutResult.TryGetValue(fieldCode, out object value))
                                {
                                    var strValue = "";
                                    if (value is string)
                                    {
                                        strValue = value.ToString();
                                    }
                                    else if (value is string[])
                                    {
                                        var strArray = value as string[];
                                        if (strArray != null && strArray.Length > 0)
                                        {
                                            strValue = strArray[0];
                                        }
                                    }

                                    if (!string.IsNullOrEmpty(strValue))
                                    {
                                        field.Select();
                                        var rule = _activeStyleRules.Find(x => x.DomainName == field.Code.Text);
                                        if (rule != null)
                                        {
                                            var templateStyle = _StylesManager.GetTemplateStyle(dotDoc, rule, Microsoft.Office.Interop.Word.WdStyleType.wdStyleTypeParagraph);
                                            var selection = dotDoc?.Application?.Selection;
                                            selection.Font = templateStyle.Font;
                                            selection.ParagraphFormat = templateStyle.ParagraphFormat;
                                        }
                                        dotDoc.Application.Selection.TypeText(strValue);
                                        continue;
                                    }
                                }

                                if (domainList.TryGetValue(field.Code.Text, out string _val))
                                {
                                    field.Select();
                                    dotDoc.Application.Selection.TypeText(_val);
                                }
                                else
                                {
                                    var rule = _activeStyleRules.Find(i => i.DomainName == field.Code.Text);
                                    if (rule != null)
                                    {
                                        if (string.IsNullOrEmpty(rule.DomainDefaultValue))
                                            continue;

                                        field.Select();
                                        dotDoc.Application.Selection.TypeText(rule.DomainDefaultValue);
                                    }
                                }
                            }
                        }
                    }
                }
                // ret becomes true only after both loops finish. An exception stops filling at
                // that field, keeps earlier replacements in dotDoc, and makes the method return
                // false, so FuncArticleLayoutV2 does not copy the document.
                ret = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "invoke ArticleLayout failed");
            }
            return ret;
        }
    }
}
