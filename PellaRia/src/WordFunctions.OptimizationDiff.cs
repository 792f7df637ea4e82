/*
 * Applies merged diff edits to the active Word document as tracked revisions, all inside one
 * custom undo record. It reads the paragraphs of the current selection, or of the whole document
 * when nothing is selected. It keeps only non-empty paragraphs outside tables and gives each one a
 * start offset after its leading whitespace, in document order. Each key of MergedDiffBoxes
 * indexes into that list, and its items insert or delete text at positions relative to the
 * paragraph start. A running total of inserted characters moves later paragraphs forward. The
 * finally block turns tracking off, closes the undo record, restores screen updating and releases
 * the COM objects it used.
 */
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using Microsoft.Office.Tools.Word;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CyroTra;
using Serilog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Mime;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Threading;
using static System.Windows.Forms.VisualStyles.VisualStyleElement;
using Application = Microsoft.Office.Interop.Word.Application;
using Clipboard = System.Windows.Clipboard;
using DataFormats = System.Windows.DataFormats;
using MediaColor = System.Windows.Media.Color;
using MessageBox = System.Windows.MessageBox;
using Path = System.IO.Path;
using Point = System.Drawing.Point;
using Range = Microsoft.Office.Interop.Word.Range;

namespace PellaRia
{
    public partial class WordFunctions
    {
        /// <summary>
        /// 显示所有匹配的优化和合并DIFF数据
        /// </summary>
        /// <param name="resultDiffData">结果DIFF数据（ArticleOptimizationClientFunctionsResult），需要具备MergedDiffBoxes属性，且MergedDiffBoxes的Key为索引，Value为DiffBoxItemContext的List</param>
        /// <returns>是否显示成功以及应用的范围模式</returns>
        private (bool, EnumApplyRangeMode) ShowAllOptimizationMergedDiffData(ArticleOptimizationClientFunctionsResult resultDiffData)
        {
            // 定义返回值变量
            bool show = false;
            // 定义选中范围对象
            Microsoft.Office.Interop.Word.Range selectRang = null;
            // 定义文档对象
            Microsoft.Office.Interop.Word.Document doc = null;
            // 定义段落对象
            Microsoft.Office.Interop.Word.Paragraphs paragraphs = null;
            // 标识是否有选择范围
            bool selection = false;
            // 定义表格对象
            Microsoft.Office.Interop.Word.Tables tables = null;
            // 定义应用范围模式
            EnumApplyRangeMode applyRangeMode = EnumApplyRangeMode.All;
            // 定义累计增减字符数
            int totalShift = 0;
            // 标识选择范围中是否包含形状
            int shapsInselection = 0;
            // 定义段落元素列表
            List<ParagraphElement> paragraphsList = new List<ParagraphElement>();
            // 定义表格元素列表
            List<TableElement> tablesList = new List<TableElement>();
            // 定义段落位置列表
            List<ParagraphPosition> paragraphArray = new List<ParagraphPosition>();
            // 暂停应用更新
            _thisWordApp.ScreenUpdating = false;
            // 获取Word撤销记录对象
            Microsoft.Office.Interop.Word.UndoRecord undoRecord = _thisWordApp.UndoRecord;
            // 记录撤销操作
            undoRecord.StartCustomRecord(Properties.Resources.Undo_Apply_Article_Optimization);
            // 获取当前文档对象
            doc = _thisWordApp.ActiveDocument;
            // 如果文档为空，返回(false,All)
            if (doc == null)
            {
                // With no active document there is nothing to edit, so the result is (false, All).
                return (false, EnumApplyRangeMode.All);
            }
            // 启用文档修订模式
            doc.TrackRevisions = true;
            // Tracking is turned on before any edit so that each insertion and deletion below
            // becomes a visible revision instead of a direct change.
            doc.ShowRevisions = true;
            // Any exception inside is logged and not rethrown. The method still returns, with show
            // left false and applyRangeMode set to whatever was chosen before the failure.
            try
            {

                // 获取合并后的索引对应的优化建议和原数据映射
                var mergedIndexSuggestionDict = resultDiffData?.MergedDiffBoxes;
                // A null result or an empty dictionary skips all work, so show stays false.
                if (mergedIndexSuggestionDict?.Count > 0)
                {
                    // 获取选择的范围
                    (bool selectRes, Range nativeSelection) = GetSelectedRange();
                    // GetSelectedRange reports whether there is a usable selection and returns its
                    // range.
                    selection = selectRes;
                    // selectRang is released in finally, and it is replaced below when the
                    // selection contains shapes.
                    selectRang = nativeSelection;
                    // 如果有选择范围
                    if (selection)
                    {
                        // 获取文本时不包含域代码
                        selectRang.TextRetrievalMode.IncludeFieldCodes = false;
                        // 如果选择范围中有形状
                        if (selectRang.ShapeRange.Count > 0)
                        {
                            // 形状选择征程
                            shapsInselection = 1;
                            // 获取选择范围第一段
                            Range firstParagraphRange = selectRang.Paragraphs.First.Range;
                            // 如果选择范围起始和第一段起始一致且选中范围末尾不小于第一段末尾-1
                            if (selectRang.Start == firstParagraphRange.Start && selectRang.End >= firstParagraphRange.End - 1)
                            {
                                // 重分配选择范围避免最后一段落末尾空格出现问题
                                selectRang = doc.Range(firstParagraphRange.Start, firstParagraphRange.End - 1);
                            }
                            else
                            {
                                // When the selection contains shapes, only the first paragraph is
                                // processed. For example, with the first paragraph at 10..31 and
                                // the selection at 12..40, the starts differ, so the full range
                                // 10..31 is used, paragraph mark included. With a selection of
                                // 10..50 the range would instead be 10..30.
                                selectRang = firstParagraphRange;
                            }
                        }
                        // 获取选择范围中的段落对象
                        paragraphs = selectRang.Paragraphs;
                        // 设定应用范围是选择
                        applyRangeMode = EnumApplyRangeMode.Selected;
                        // Tables touched by the selection are collected so that paragraphs lying
                        // within their spans can be dropped below.
                        tables = selectRang.Tables;
                    }
                    else
                    {
                        // 设置应用范围是所有
                        applyRangeMode = EnumApplyRangeMode.All;
                        // 获取文档中的段落对象
                        paragraphs = doc.Paragraphs;
                        // Whole-document mode reads every paragraph and table of the active
                        // document.
                        tables = doc.Tables;
                    }
                    // 遍历文档中的段落
                    for (int i = 1; i <= paragraphs.Count; i++)
                    {
                        // 获取段落对象
                        var paragraph = paragraphs[i];
                        // 获取段落文本
                        string paraText = paragraph.Range.Text.TrimStart();
                        // 如果段落不在表格中
                        if (paragraph.Range.Tables.Count == 0)
                        {
                            // 计算段落开头空白字符的长度
                            Match leadingMatch = Regex.Match(paragraph.Range.Text, @"^\s*");
                            // The pattern ^\s* can match an empty string, so it always succeeds.
                            // leadingLength is the count of leading whitespace characters, and \r
                            // counts as one. For "  Hello\r" starting at 100, paraText is
                            // "Hello\r" with length 6, so Start is 102 and End is 108. A paragraph
                            // holding only "\r" gets empty text, is filtered out later and takes
                            // no index in paragraphArray.
                            int leadingLength = leadingMatch.Success ? leadingMatch.Value.Length : 0;
                            // 创建段落信息对象
                            var paraItem = new ParagraphElement()
                            {
                                // 设置对象类型
                                Type = "paragraph",
                                // 设置段落元素起始位置
                                Start = paragraph.Range.Start + leadingLength,
                                // 设置结束位置
                                End = paragraph.Range.Start + leadingLength + paraText.Length,
                                // 设置段落文本
                                Text = paraText
                            };
                            // 保存段落信息
                            paragraphsList.Add(paraItem);
                        }
                    }
                    // 遍历表格
                    for (int i = 1; i <= tables.Count; i++)
                    {
                        // Each table's start and end offsets are recorded so that any paragraph
                        // lying entirely between them is excluded from the indexed list.
                        var table = tables[i];
                        // 创建表格信息对象
                        var tableItem = new TableElement()
                        {
                            // 设置对象类型
                            Type = "table",
                            // 设置表格元素起始位置
                            Start = table.Range.Start,
                            // 设置结束位置
                            End = table.Range.End,
                            // 设置长度
                            Length = table.Range.End - table.Range.Start
                        };
                        // 保存表格信息
                        tablesList.Add(tableItem);
                    }
                    // 过滤掉位于表格范围内的段落，再将 Text 和 Type 都为非空的段落过滤保留
                    foreach (ParagraphElement paragraph in paragraphsList.FindAll(paragraph =>
                    !tablesList.Any(table => paragraph.Start >= table.Start && paragraph.End <= table.End)).FindAll(paragraph => 
                    paragraph != null && !string.IsNullOrEmpty(paragraph.Text) && paragraph.Text.Length > 0 && !string.IsNullOrEmpty(paragraph.Type)))
                    {
                        // 新建段落文字范围对象
                        var paraObj = new ParagraphPosition()
                        {
                            // 起始位置
                            Start = paragraph.Start,
                            // 结束位置
                            End = paragraph.End + 1,
                            // 段落文本
                            Text = paragraph.Text,
                        };
                        // 添加到 paragraphArray
                        paragraphArray.Add(paraObj);
                    }
                    // 遍历由 diffBoxId 索引的 diffBoxes 对象映射的字典
                    foreach (var kvp in mergedIndexSuggestionDict.OrderBy(kvp => kvp.Key))
                    {
                        // 获取键
                        int key = kvp.Key;   // 这里的 Key 对应第几个段落
                        // 获取值
                        List<DiffBoxItemContext> values = kvp.Value;   // 这里的 Value 对应第几个段落提取出来的原段落和优化搞的新段落比较的 Diff 结果
                        // 确保下标有效
                        if (key >= 0 && key < paragraphArray.Count)
                        {
                            // 获取第 key 个段落对应的起始和结束偏移量
                            var position = paragraphArray[key];
                            // 如果段落Position不为空
                            if (position != null)
                            {
                                // 计算第 key 个段落的起始位置
                                int paragraphStart = position.Start + totalShift;
                                // 记录段落总计增减量
                                int paraShift = 0;
                                // 遍历 Diff Result List
                                foreach (var item in values)
                                {
                                    // 获取优化内容是否为添加类型
                                    string optimizationType = item.DiffType;
                                    // 段落中的位置
                                    int indexInParagraph = item.Position;
                                    // 获取优化内容对应删除的原文
                                    int deleteLength = item.OriginLen;
                                    // 获取优化内容应新增的内容
                                    string addText = item.DiffText;
                                    // 优化内容应新增的长度
                                    int addLength = item.DiffLen;
                                    // 计算文字范围起始
                                    int spanBegin = paragraphStart + indexInParagraph;
                                    // 计算文字范围结束
                                    // 修正 start 和 end 确保范围有效
                                    int adjustedStart = Math.Max(0, spanBegin);  // 不小于0
                                    // The key must be in range of paragraphArray, or its items are
                                    // skipped. Start is kept at or above 0, and the end is capped
                                    // at the document end. For example, with Content.End 500,
                                    // spanBegin 498 and OriginLen 5, adjustedEnd is 500. When the
                                    // start lies past the end, the item is skipped and adds
                                    // nothing to the shift. The check only decides whether the
                                    // item runs. The edit itself uses spanBegin plus the shape
                                    // offset.
                                    int adjustedEnd = Math.Min(doc.Content.End, adjustedStart + deleteLength);  // 不超出文档长度
                                    // 如果 start <= end，才创建 Range
                                    if (adjustedStart <= adjustedEnd)
                                    {
                                        // 根据优化类型操作文档
                                        if (optimizationType == "+")
                                        {
                                            // The range is collapsed, so InsertAfter puts DiffText
                                            // exactly at that point as a tracked insertion. For
                                            // example, paragraph Start 102, totalShift 5 and
                                            // Position 3 give spanBegin 110, and with shapes in
                                            // the selection the text goes in at 111.
                                            doc.Range(spanBegin + shapsInselection, spanBegin + shapsInselection).InsertAfter(addText);
                                        }
                                        else if (optimizationType == "-")
                                        {
                                            // Clearing the text while tracking is on marks
                                            // OriginLen characters as deleted, but they stay in
                                            // the range. A DiffType other than "+" or "-" changes
                                            // nothing, yet its DiffLen is still added to paraShift
                                            // below.
                                            doc.Range(spanBegin + shapsInselection, spanBegin + shapsInselection + deleteLength).Text = "";
                                        }
                                        // The shift counts added characters only, because tracked
                                        // deletions keep their characters in the document.
                                        // Example: adding 5 characters and deleting 2 moves every
                                        // later paragraph by 5. The diff
                                        // positions inside one paragraph are used as given and are
                                        // not moved by this shift.
                                        paraShift += addLength;
                                    }
                                }
                                // 更新段落累计增减
                                totalShift += paraShift;
                            }
                        }
                    }
                    // Reaching here means the loop ended without an exception. This holds even if
                    // no key matched a paragraph and no edit was made.
                    show = true;
                }
            }
            catch (Exception e)
            {
                // The error is logged with the method name, and the caller only sees show as
                // false.
                _AppLogger.Error(e, $"{nameof(ShowAllOptimizationMergedDiffData)} failed");
            }
            finally
            {
                // 设置默认不开启修订模式
                if (doc != null)
                {
                    // Tracking is switched off after the edits so that later typing by the user is
                    // not recorded as revisions. The new revisions stay visible.
                    doc.TrackRevisions = false;
                    // 设置默认显示修订模式
                    doc.ShowRevisions = true;
                }


                // 结束撤销操作
                undoRecord.EndCustomRecord();

                // 恢复应用更新
                _thisWordApp.ScreenUpdating = true;

                // 释放Word对象
                OfficeCommon.ReleaseCOMObject(tables);
                // Each collected COM reference is released here whether or not the edits
                // succeeded.
                OfficeCommon.ReleaseCOMObject(paragraphs);
                // In whole-document mode selectRang stays null, because no selection was read.
                OfficeCommon.ReleaseCOMObject(selectRang);
                // doc is the reference obtained from ActiveDocument at the start of the method.
                OfficeCommon.ReleaseCOMObject(doc);
                // 清空段落列表
                paragraphsList?.Clear();
                // The table list is emptied together with the paragraph list, after the COM
                // objects have been released.
                tablesList?.Clear();
                // paragraphArray held the indexed paragraph offsets that the diff keys were
                // matched against. It is cleared last, after all edits are done.
                paragraphArray?.Clear();
            }
            // 返回显示结果和应用模式
            return (show, applyRangeMode);
        }
    }
}
