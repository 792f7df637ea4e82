/*
 * Applies revision results to the active Word document and withdraws them again. Two cancel
 * handlers reject tracked revisions in the selection, or in the whole document when nothing is
 * selected, and switch revision tracking off once the document has no revisions left. The confirm
 * handler takes replacement text from the clicked button's view model and passes it to
 * ApplyArticleOptimizationResult. That method pairs non-empty paragraphs with output lines by
 * position, then replaces, appends or deletes paragraphs inside one custom undo record while
 * screen updating is paused. Two diff appliers edit a single paragraph range from position-based
 * items, and the COM objects they create are released in finally blocks.
 */
#region

#region Used Namespaces

using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using Microsoft.Win32;
using CyroTra;
using CyroTra.ChatUI;
using Serilog;
using Serilog.Context;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Versioning;
using Application = Microsoft.Office.Interop.Word.Application;
using Clipboard = System.Windows.Forms.Clipboard;
using DataFormats = System.Windows.DataFormats;
using MessageBox = System.Windows.MessageBox;
using Office = Microsoft.Office.Interop.Word;
using Path = System.IO.Path;

#endregion

#endregion

namespace PellaRia
{
    using Document = Microsoft.Office.Interop.Word.Document;
    using Range = Microsoft.Office.Interop.Word.Range;
    using Window = Microsoft.Office.Interop.Word.Window;

    public partial class WordFunctions
    {
        /// <summary>
        /// Rejects the revisions inside the selection, or the whole document when nothing is
        /// selected, and leaves e.Handled true unless revision display and tracking have been
        /// switched off.
        /// </summary>
        private void ProofreadingDlgCancelBtn_ClickV2(object sender, System.Windows.RoutedEventArgs e)
        {
            Document activeDocument = null;
            // Handled starts as true and is cleared only when no document is open or no revisions
            // remain; the finally block reads it to decide whether to switch tracking off.
            e.Handled = true;
            try
            {
                activeDocument = _thisWordApp.ActiveDocument;
                if (activeDocument == null)
                {
                    e.Handled = false;
                    return;
                }

                var (found, selectedRange) = GetSelectedRange();
                if (!found)
                {
                    selectedRange = activeDocument.Range();
                }

                selectedRange.Select();

                // Only revisions inside the range are rejected, so revisions elsewhere keep the
                // document count above zero, and tracking then stays on with Handled still true.
                selectedRange.Revisions.RejectAll();
                if (activeDocument.Revisions.Count == 0)
                {
                    activeDocument.ShowRevisions = false;
                    activeDocument.TrackRevisions = false;
                    e.Handled = false;
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "Error in cancel proofreading result.");
            }
            finally
            {
                // An exception leaves Handled true, so a failed rejection never changes the
                // tracking settings.
                if (!e.Handled && activeDocument != null)
                {
                    activeDocument.ShowRevisions = false;
                    activeDocument.TrackRevisions = false;
                }
                OfficeCommon.ReleaseCOMObject(activeDocument);
            }
        }

        /// <summary>
        /// Applies position-based diff items to one paragraph in list order; Positions are not
        /// adjusted between items, so each one lands in the paragraph as already changed by the
        /// earlier items.
        /// </summary>
        private bool ApplyParagraphDiffItems(Range paragraphRange,
            List<DiffBoxItemContext> diffItems)
        {
            bool result = false;
            Range editRange = null;
            try
            {
                var paragraphText = paragraphRange.Text;
                // Positions in the diff items are relative to the valid text, so this offset
                // shifts them onto the raw paragraph text.
                int validTextIndex = GetValidTextStartIndex(paragraphText);
                foreach (var table in diffItems)
                {
                    // Example: an offset of 2 and a Position of 3 give insertPos 5, so a "+" item
                    // goes after Characters[5], which is 0-based offset 5.
                    int insertPos = table.Position + validTextIndex;
                    int diffTextLen = table.DiffText.Length;
                    switch (table.DiffType)
                    {
                        case "+":
                            // Characters is 1-based, so position 0 has no character before it and
                            // the text is inserted before the first one instead.
                            if (insertPos == 0)
                                paragraphRange.Characters[1].InsertBefore(table.DiffText);
                            else
                                paragraphRange.Characters[insertPos].InsertAfter(table.DiffText);
                            break;
                        // The deleted length comes from DiffText.Length, so for "-" items DiffText
                        // holds the removed text itself.
                        case "-":
                            editRange = paragraphRange.Duplicate;
                            editRange.Start += insertPos;
                            editRange.End = editRange.Start + diffTextLen;
                            editRange.Text = "";
                            break;
                        // Replacement removes OriginLen characters and writes DiffText in their
                        // place, so the paragraph length may change.
                        case "~":
                            editRange = paragraphRange.Duplicate;
                            editRange.Start += insertPos;
                            editRange.End = editRange.Start + table.OriginLen;
                            editRange.Text = table.DiffText;
                            break;
                        default:
                            break;
                    }
                }

                // Reached only when every item was applied; after an exception the result stays
                // false, but edits made before it remain in the document.
                result = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "ApplyParagraphDiffItems failed");
            }
            finally
            {
                // editRange holds only the duplicate from the last "-" or "~" item.
                OfficeCommon.ReleaseCOMObject(editRange);
            }

            return result;
        }

        /// <summary>
        /// Pairs the non-empty paragraphs of the selection or document, in order, with the
        /// non-empty lines of the given text. It rewrites paragraphs whose text differs, appends
        /// extra lines after the last paired paragraph and deletes surplus paragraphs, all as one
        /// undo step. It returns true when every step ran, even if single paragraph edits failed
        /// and were only logged.
        /// </summary>
        private bool ApplyArticleOptimizationResult(string optimizationText)
        {

            var updateSuccess = false;
            Range editRange = null;
            Document activeDocument = null;
            Paragraphs range_paras = null;
            UndoRecord undo = null;
            Range undoRange = null;
            bool hasSelection = false;
            try
            {
                activeDocument = _thisWordApp.ActiveDocument;
                if (activeDocument == null)
                    return updateSuccess;

                // Screen updating is switched off and restored in the finally block; the custom
                // undo record lets the whole batch of edits be undone as a single step.
                _thisWordApp.ScreenUpdating = false;
                undo = _thisWordApp.UndoRecord;
                undo.StartCustomRecord(Properties.Resources.Undo_Apply_Article_Optimization);

                // 获取选中范围
                var (found, selectedRange) = GetSelectedRange();
                hasSelection = found;
                editRange = selectedRange;

                // 获取待替换段落
                range_paras = found ? selectedRange.Paragraphs : activeDocument.Paragraphs;

                // 获取操作响应时光标所在的范围
                undoRange = found ? selectedRange : activeDocument.Range();

                // 分割优化结果
                var chunks = optimizationText.Split(new[] { "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                var textsToReplace = new List<KeyValuePair<int, string>>();

                // 收集所有原始段落文本及其段落号
                for (int i = 1; i <= range_paras.Count; i++)
                {
                    Range r = null;
                    try
                    {
                        r = range_paras[i].Range;
                        if (r == null) continue;
                        var text = r.Text?.Trim();
                        if (!string.IsNullOrEmpty(text)
                            && !text.All(c => c == '/')
                            )
                            textsToReplace.Add(new KeyValuePair<int, string>(i, text));
                    }
                    catch (Exception ex)
                    {
                        _AppLogger.Error(ex, "get paragh text failed.");
                    }
                    finally
                    {
                        OfficeCommon.ReleaseCOMObject(r);
                    }
                }

                // 过滤掉仅由斜杠组成的行
                chunks = chunks.Where(x => !x.All(c => c=='/')).ToArray();

                int originCount = textsToReplace.Count;
                int newTextCount = chunks.Length;

                // 逐段替换原有段落内容
                int minLen = Math.Min(originCount, newTextCount);
                for (int i = 0; i < minLen; i++)
                {
                    var kv = textsToReplace[i];
                    int paraIdx = kv.Key;
                    string originText = kv.Value;
                    if (string.IsNullOrEmpty(originText)) continue;
                    string optText = chunks[i];
                    // Equal text is skipped, so only changed paragraphs are touched.
                    if (!optText.Equals(originText))
                    {
                        Paragraph para = null;
                        Range range = null;
                        ParagraphFormat originalFormat = null;
                        try
                        {
                            para = range_paras[paraIdx];
                            if (para == null) continue;
                            range = para.Range;
                            if (range == null) continue;
                            // try preserve the paragraph format ...
                            try
                            {
                                // The paragraph format is read before the replace and written back
                                // afterwards, so a text change does not alter its paragraph
                                // settings.
                                originalFormat = para.Format;
                            }
                            catch (Exception ex)
                            {
                                _AppLogger.Error(ex, "read paraph format failed.");
                            }
                            // try replace range text ...
                            try
                            {
                                // Find on a paragraph Range searches only that paragraph; the
                                // trimmed original text is searched for, so leading and trailing
                                // whitespace in the paragraph is kept.
                                range.Find.ClearFormatting();
                                range.Find.Text = originText;
                                range.Find.Replacement.ClearFormatting();
                                range.Find.Replacement.Text = optText;

                                // wdReplaceOne changes only the first match; a search that finds
                                // nothing returns false without throwing, and the paragraph is
                                // then left unchanged without the fallback.
                                range.Find.Execute(FindText: Type.Missing, MatchCase: Type.Missing,
                                    MatchWholeWord: Type.Missing,
                                    MatchWildcards: Type.Missing, MatchSoundsLike: Type.Missing,
                                    MatchAllWordForms: Type.Missing, Forward: Type.Missing, Wrap: Type.Missing,
                                    Format: Type.Missing,
                                    ReplaceWith: Type.Missing, Replace: Microsoft.Office.Interop.Word.WdReplace.wdReplaceOne,
                                    MatchKashida: Type.Missing, MatchDiacritics: Type.Missing,
                                    MatchAlefHamza: Type.Missing);
                            }
                            catch (Exception ex)
                            {
                                _AppLogger.Error(ex, "execute find replace text failed.");
                                // try to overwrite the original paragraph range ...
                                try
                                {
                                    // If Find fails, the paragraph range is overwritten up to,
                                    // but not including, its paragraph mark; any error here is
                                    // logged.
                                    var rangeText = range.Text;
                                    if (rangeText != null && rangeText.EndsWith("\r"))
                                        range.End -= 1;
                                    range.Text = optText;
                                }
                                catch (Exception ex2)
                                {
                                    _AppLogger.Error(ex2, "overwrite paragraph text failed.");
                                }
                            }
                            // 恢复段落格式
                            try
                            {
                                // Restoring the format also covers the fallback path, in which the
                                // paragraph text was overwritten directly.
                                if (originalFormat != null)
                                    para.Format = originalFormat;
                            }
                            catch (Exception ex)
                            {
                                _AppLogger.Error(ex, "restore paragraph format failed.");
                            }
                        }
                        finally
                        {
                            OfficeCommon.ReleaseCOMObject(originalFormat);
                            OfficeCommon.ReleaseCOMObject(range);
                            OfficeCommon.ReleaseCOMObject(para);
                        }
                    }
                }

                // 处理新旧段落数不一致的情况
                if (minLen == originCount && minLen == newTextCount)
                {
                    updateSuccess = true;
                }
                else if (newTextCount > originCount)
                {
                    // 新段落数更多，在最后一个原段落后插入新段落
                    Paragraph lastPara = null;
                    Range lastRange = null;
                    try
                    {
                        // With no non-empty original paragraph there is nothing to insert after,
                        // so no lines are added and the result is still true.
                        if (originCount > 0)
                        {
                            lastPara = range_paras[textsToReplace[originCount - 1].Key];
                            if (lastPara != null)
                            {
                                lastRange = lastPara.Range;
                                if (lastRange != null)
                                {
                                    // 将插入范围定位到最后一个原段落的段落标记之前
                                    lastRange.SetRange(lastRange.End - 1, lastRange.End - 1);

                                    // Each pass adds a paragraph mark after the current text,
                                    // moves past it and writes the next chunk there in Normal
                                    // style, so the new paragraphs follow in chunk order.
                                    for (int i = originCount; i < newTextCount; i++)
                                    {
                                        try
                                        {
                                            // 在原段落末尾插入一个新的段落
                                            lastRange.InsertParagraphAfter();
                                            // 将插入点移动到新段落的末尾
                                            lastRange.Collapse(WdCollapseDirection.wdCollapseEnd);
                                            // 设置新段落的文本
                                            lastRange.Text = chunks[i];
                                            // 设置新段落的样式
                                            lastRange.ParagraphFormat.Style =
                                                WdBuiltinStyle.wdStyleNormal;
                                        }
                                        catch (Exception ex)
                                        {
                                            _AppLogger.Error(ex, "insert paragraph failed.");
                                        }
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        OfficeCommon.ReleaseCOMObject(lastRange);
                        OfficeCommon.ReleaseCOMObject(lastPara);
                    }
                    // Insert errors are logged per line and do not change this result.
                    updateSuccess = true;
                }
                else if (newTextCount < originCount)
                {
                    // 新段落数更少，删除多余的原段落
                    for (int i = originCount - 1; i >= minLen; i--)
                    {
                        Paragraph delPara = null;
                        Range delRange = null;
                        try
                        {
                            if (i < textsToReplace.Count)
                            {
                                int idx = textsToReplace[i].Key;
                                // The count is read again because each deletion shrinks the
                                // collection.
                                if (idx <= range_paras.Count)
                                {
                                    delPara = range_paras[idx];
                                    if (delPara != null)
                                    {
                                        delRange = delPara.Range;
                                        if (delRange != null)
                                        {
                                            // 删除整个段落（包括段落标记）
                                            delRange.Delete(Type.Missing, Type.Missing);
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            _AppLogger.Error(ex, "delete paragraph  failed.");
                        }
                        finally
                        {
                            OfficeCommon.ReleaseCOMObject(delRange);
                            OfficeCommon.ReleaseCOMObject(delPara);
                        }
                    }

                    updateSuccess = true;
                }

            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "apply article optimization result failed");
            }
            finally
            {
                // End custom undo record
                if (undo != null)
                {
                    // The undo record is closed even after an exception, so edits made before the
                    // failure still form one undo step.
                    undo.EndCustomRecord();
                }
                OfficeCommon.ReleaseCOMObject(undo);
                
                _thisWordApp.ScreenUpdating = true;

                OfficeCommon.ReleaseCOMObject(undoRange);
                OfficeCommon.ReleaseCOMObject(range_paras);
                OfficeCommon.ReleaseCOMObject(editRange);
                OfficeCommon.ReleaseCOMObject(activeDocument);
            }

            return updateSuccess;
        }

        /// <summary>
        /// Returns true when the range contains or lies inside a table, or contains inline
        /// pictures; floating shapes are not checked, and any COM error gives false.
        /// </summary>
        private bool IsInTableOrImage(Range range)
        {
            try
            {
                // 检查是否在表格中
                if (range.Tables.Count > 0 ||
                    Convert.ToBoolean(range.get_Information(WdInformation.wdWithInTable)))
                {
                    return true;
                }
                // 检查是否包含图片
                if (range.InlineShapes.Count > 0)
                {
                    return true;
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Sorts the caller's list in place by descending Position, so each edit happens behind
        /// every item still to be processed and their offsets stay valid. Example: items at 7 and 2
        /// run in that order, and offset 2 still points to the same character. Only "-" and "+"
        /// items are applied.
        /// </summary>
        private void ApplyParagraphDiffItemsWithStyle(Range paragraphRange, List<DiffBoxItemContext> diffItems)
        {
            // 先执行实际的插入或删除操作，再恢复格式
            diffItems.Sort((a, b) => b.Position.CompareTo(a.Position)); // 从后往前处理
            

            foreach (var diffItem in diffItems)
            {
                // The length is read again for every item because earlier edits have changed the
                // paragraph; items outside 0 to that length are skipped.
                if (diffItem.Position >= 0 && diffItem.Position <= paragraphRange.Text.Length)
                {
                    Range actionRange = paragraphRange.Duplicate;
                    if (diffItem.DiffType == "-")
                    {
                        int deleteStart = paragraphRange.Start + diffItem.Position;
                        // The deletion is cut off at the end of the range text. Example: text
                        // length 10, Position 8 and OriginLen 5 delete only 2 characters.
                        int deleteLen = Math.Min(diffItem.OriginLen, paragraphRange.Text.Length - diffItem.Position);
                        if (deleteLen > 0)
                        {
                            actionRange.SetRange(deleteStart, deleteStart + deleteLen);
                            actionRange.Delete();
                        }
                    }
                    else if (diffItem.DiffType == "+")
                    {
                        int insertPos = paragraphRange.Start + diffItem.Position;
                        actionRange.SetRange(insertPos, insertPos);

                        Range refRange = null;
                        // At Position 0 there is no character before the insertion point, so the
                        // inserted text gets no font copied.
                        if (diffItem.Position > 0)
                        {
                            refRange = paragraphRange.Duplicate;
                            refRange.SetRange(paragraphRange.Start + diffItem.Position - 1, paragraphRange.Start + diffItem.Position);
                        }

                        actionRange.InsertAfter(diffItem.DiffText);

                        // Covers exactly the inserted characters, from insertPos for the length of
                        // DiffText.
                        Range newRange = paragraphRange.Duplicate;
                        newRange.SetRange(insertPos, insertPos + diffItem.DiffText.Length);

                        if (refRange != null)
                        {
                            try
                            {
                                // The new text takes the font of the character just
                                // before it; a failure leaves the plain inserted text.
                                newRange.Font = refRange.Font;
                            }
                            catch { }
                        }

                        OfficeCommon.ReleaseCOMObject(refRange);
                        OfficeCommon.ReleaseCOMObject(newRange);
                    }
                    OfficeCommon.ReleaseCOMObject(actionRange);
                }
            }
        }

        /// <summary>
        /// Does the same work as the proofreading cancel handler above: it rejects the revisions in
        /// the selection or the whole document and switches tracking off when none remain.
        /// </summary>
        private void ArticleOptimizationDlg_CancelBtnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            Document activeDocument = null;
            // Handled stays true unless no document is open or no revisions are left, in which
            // case the finally block turns revision display and tracking off.
            e.Handled = true;
            try
            {
                activeDocument = _thisWordApp.ActiveDocument;
                if (activeDocument == null)
                {
                    e.Handled = false;
                    return;
                }

                var (found, selectedRange) = GetSelectedRange();
                if (!found)
                {
                    selectedRange = activeDocument.Range();
                }

                selectedRange.Select();

                // Revisions outside the selection are not rejected and keep tracking on.
                selectedRange.Revisions.RejectAll();
                if (activeDocument.Revisions.Count == 0)
                {
                    activeDocument.ShowRevisions = false;
                    activeDocument.TrackRevisions = false;
                    e.Handled = false;
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "Error in cancel polish result.");
            }
            finally
            {
                if (!e.Handled && activeDocument != null)
                {
                    activeDocument.ShowRevisions = false;
                    activeDocument.TrackRevisions = false;
                }
                OfficeCommon.ReleaseCOMObject(activeDocument);
            }

        }

        /// <summary>
        /// Applies the text held by the clicked button's view model; any other sender is ignored,
        /// and e.Handled is never set.
        /// </summary>
        private void ArticleOptimizationDlgV0_ConfirmBtnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (sender is SysInfoDlgButtonViewModel btn)
                {
                    // the tagInfo is a string
                    var text = btn.TagInfo as string;
                    // An empty or non-string tag is logged and nothing in the document changes.
                    if (string.IsNullOrEmpty(text))
                    {
                        _AppLogger.Error("optimized text is null or empty");
                        return;
                    }

                    // Failures are only logged; the document may still hold the edits made before
                    // the failure, grouped in one undo step.
                    if (!ApplyArticleOptimizationResult(text))
                    {
                        _AppLogger.Error("update paragraphes content failed");
                    }
                    else
                    {
                        _AppLogger.Information("update paragraphes content success");
                    }
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "confirm article optimization failed");
                return;
            }
        }
    }
}
