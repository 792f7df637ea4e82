/*
 * Sets or removes page numbers in a Word document's headers and footers, driven by a
 * TemplatePageNumber. SetPageNumber always first strips existing PAGE and NUMPAGES fields through
 * RemoveAllPageNumbers and clears each section's restart-numbering flag. It stops there when the
 * template hides numbers; otherwise it adds a PAGE field to the primary header or footer of each
 * section, plus the even-page one when odd and even pages differ. The position string is mapped to
 * an enum, from which both the top/bottom choice and the alignment are derived. Whatever the
 * outcome, SetPageNumber ends by switching the window to print layout.
 */
using Microsoft.Office.Interop.Word;
using CyroTra.DocLayouts;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PellaRia
{
    /// <summary>
    /// Word文档页码设置类
    /// </summary>
    class WordPageNumberSetter
    {
        /// <summary>
        /// 页码位置枚举
        /// </summary>
        public enum EnumPageNumberPosition
        {
            TopLeft,
            TopCenter,
            TopRight,
            BottomLeft,
            BottomCenter,
            BottomRight
        }

        /// <summary>
        /// 根据字符串获取页码位置枚举值
        /// </summary>
        private EnumPageNumberPosition GetPageNumberPosition(string position)
        {
            // Matching ignores case, so "Top-Left" works; unknown text falls back to bottom-right,
            // while a null string throws and makes SetPageNumber return false.
            switch(position.ToLower())
            {
                case "top-left":
                    return EnumPageNumberPosition.TopLeft;
                case "top-center":
                    return EnumPageNumberPosition.TopCenter;
                case "top-right":
                    return EnumPageNumberPosition.TopRight;
                case "bottom-left":
                    return EnumPageNumberPosition.BottomLeft;
                case "bottom-center":
                    return EnumPageNumberPosition.BottomCenter;
                case "bottom-right":
                    return EnumPageNumberPosition.BottomRight;
                default:
                    return EnumPageNumberPosition.BottomRight;
            }
        }

        /// <summary>
        /// 获取Word文档的页码对齐方式
        /// </summary>
        private WdPageNumberAlignment GetPageNumberAlignment(EnumPageNumberPosition position)
        {
            // Top and bottom variants share an alignment; whether the number goes in the header or
            // the footer is decided separately by IsTopPosition.
            switch(position)
            {
                case EnumPageNumberPosition.TopLeft:
                case EnumPageNumberPosition.BottomLeft:
                    return WdPageNumberAlignment.wdAlignPageNumberLeft;
                case EnumPageNumberPosition.TopCenter:
                case EnumPageNumberPosition.BottomCenter:
                    return WdPageNumberAlignment.wdAlignPageNumberCenter;
                case EnumPageNumberPosition.TopRight:
                case EnumPageNumberPosition.BottomRight:
                    return WdPageNumberAlignment.wdAlignPageNumberRight;
                default:
                    return WdPageNumberAlignment.wdAlignPageNumberRight;
            }
        }

        /// <summary>
        /// 判断页码位置是否为顶部
        /// </summary>
        private bool IsTopPosition(EnumPageNumberPosition position)
        {
            return position == EnumPageNumberPosition.TopLeft ||
                   position == EnumPageNumberPosition.TopCenter ||
                   position == EnumPageNumberPosition.TopRight;
        }

        /// <summary>
        /// 设置文档页码
        /// </summary>
        /// <param name="doc">Word文档对象</param>
        /// <param name="templatePageNumber">页码样式模板</param>
        /// <returns>设置成功返回true，失败返回false</returns>
        public bool SetPageNumber(Document doc, TemplatePageNumber templatePageNumber)
        {
            // Any exception, including a null template or a null Format, is caught and gives
            // false; the view switch in finally still runs.
            try
            {
                // 先移除所有现有页码
                RemoveAllPageNumbers(doc);
                
                // Parsed after the removal step, so a bad position string only fails once the old
                // numbers are already gone.
                EnumPageNumberPosition position = GetPageNumberPosition(templatePageNumber.Position);
                
                Sections sections = doc.Sections;

                foreach (Section section in sections)
                {
                    // 获取当前节的所有页眉和页脚的PageNumbers集合
                    PageNumbers pageNumbersInHeaderFirst = section.Headers[WdHeaderFooterIndex.wdHeaderFooterFirstPage]?.PageNumbers;
                    PageNumbers pageNumbersInHeaderNormal = section.Headers[WdHeaderFooterIndex.wdHeaderFooterPrimary]?.PageNumbers;
                    PageNumbers pageNumbersInHeaderEven = section.Headers[WdHeaderFooterIndex.wdHeaderFooterEvenPages]?.PageNumbers;
                    PageNumbers pageNumbersInFooterFirst = section.Footers[WdHeaderFooterIndex.wdHeaderFooterFirstPage]?.PageNumbers;
                    PageNumbers pageNumbersInFooterNormal = section.Footers[WdHeaderFooterIndex.wdHeaderFooterPrimary]?.PageNumbers;
                    PageNumbers pageNumbersInFooterEven = section.Footers[WdHeaderFooterIndex.wdHeaderFooterEvenPages]?.PageNumbers;

                    // The null-conditional reads give null for missing containers; those are
                    // skipped inside the loop.
                    List<PageNumbers> allPageNumbers = new List<PageNumbers>
                    {
                        pageNumbersInHeaderFirst,
                        pageNumbersInHeaderNormal,
                        pageNumbersInHeaderEven,
                        pageNumbersInFooterFirst,
                        pageNumbersInFooterNormal,
                        pageNumbersInFooterEven
                    };

                    // 页码容器遍历处理
                    foreach (PageNumbers pageNumber in allPageNumbers)
                    {
                        // Each container has its own try, so an error on one header or footer does
                        // not stop the others from being reset.
                        try 
                        {
                            // 检查页码集合是否有效且包含页码
                            if (pageNumber != null && pageNumber.Count > 0)
                            {
                                // 设置 RestartNumberingAtSection 为 false，尝试清除内部标记
                                pageNumber.RestartNumberingAtSection = false;
                            }
                        }
                        catch
                        {
                            // 忽略任何错误，确保不影响其他页眉页脚
                        }
                    }
                }

                // Hiding page numbers still counts as success, because the old numbers were
                // removed above.
                if (!templatePageNumber.Show)
                {
                    // 如果不显示页码，则到此为止。相关数据已经清理过
                    return true;
                }

                // 获取页码设置参数
                bool oddEven = templatePageNumber.OddEven;            // 是否奇页/偶页不同
                bool isTop = IsTopPosition(position);                 // 判断是否在页眉位置
                // The cast below relies on the two Word enums sharing the values 0, 1 and 2 for
                // left, center and right.
                WdPageNumberAlignment alignment = GetPageNumberAlignment(position);  // 获取对齐方式
                
                // 转换为Word对齐方式枚举
                WdParagraphAlignment wordAlignment = (WdParagraphAlignment)alignment;
                
                // 设置偶数页对齐方式
                WdParagraphAlignment evenAlignment = alignment == WdPageNumberAlignment.wdAlignPageNumberRight ?
                                                    WdParagraphAlignment.wdAlignParagraphLeft : 
                                                    (alignment == WdPageNumberAlignment.wdAlignPageNumberLeft ?
                                                    WdParagraphAlignment.wdAlignParagraphRight : wordAlignment);
                
                // Sections are 1-based in Word, so the loop runs from 1 to Count inclusive.
                for (int sectionIndex = 1; sectionIndex <= sections.Count; sectionIndex++)
                {
                    Section section = sections[sectionIndex];
                    
                    // 根据位置参数选择页眉或页脚
                    HeadersFooters container = isTop ? section.Headers : section.Footers;
                    
                    // 设置奇偶页不同页眉页脚的选项
                    // -1表示奇偶页不同，0表示奇偶页相同
                    section.PageSetup.OddAndEvenPagesHeaderFooter = oddEven ? -1 : 0;
                    
                    // 获取主页眉/页脚和偶数页眉/页脚
                    HeaderFooter primaryContainer = container[WdHeaderFooterIndex.wdHeaderFooterPrimary];
                    // Fetched on every pass but used only when odd and even pages differ.
                    HeaderFooter evenPageContainer = container[WdHeaderFooterIndex.wdHeaderFooterEvenPages];
                    
                    // 设置主页码(奇数页)
                    Range range = primaryContainer.Range;
                    // The number goes after the text already there, which stays.
                    range.Collapse(WdCollapseDirection.wdCollapseEnd);
                    // A blank or whitespace-only Format adds a plain PAGE field; otherwise the
                    // Format text is passed as the field text with formatting preserved.
                    if (string.IsNullOrEmpty(templatePageNumber.Format.Trim()))
                    {
                        // 如果没有指定格式，直接插入页码字段
                        range.Fields.Add(range, WdFieldType.wdFieldPage);
                    }
                    else
                    {
                        // 如果指定格式，设置页码格式参数
                        range.Fields.Add(range, WdFieldType.wdFieldPage, templatePageNumber.Format, true);
                    }
                    
                    // 设置字体属性
                    range.Font.Name = templatePageNumber.FontFamily;
                    // Font and alignment are applied through the same range the field was added
                    // at, so text already in the header or footer keeps its own formatting.
                    range.Font.Size = templatePageNumber.FontSize;
                    
                    // 设置段落对齐方式
                    range.ParagraphFormat.Alignment = wordAlignment;

                    // 如果需要奇偶页不同，设置偶数页
                    if (oddEven)
                    {
                        // Even pages get the mirrored alignment: "bottom-right" puts odd numbers
                        // on the right and even numbers on the left, while centred numbers stay
                        // centred.
                        range = evenPageContainer.Range;
                        range.Collapse(WdCollapseDirection.wdCollapseEnd);
                        if (string.IsNullOrEmpty(templatePageNumber.Format.Trim()))
                        {
                            range.Fields.Add(range, WdFieldType.wdFieldPage);
                        }
                        else
                        {
                            range.Fields.Add(range, WdFieldType.wdFieldPage, templatePageNumber.Format, true);
                        }
                        range.Font.Name = templatePageNumber.FontFamily;
                        range.Font.Size = templatePageNumber.FontSize;
                        range.ParagraphFormat.Alignment = evenAlignment;
                    }

                    // 判断主页眉的文字是否为空，如果为空，清除页眉的下划线
                    if (string.IsNullOrEmpty(section.Headers[WdHeaderFooterIndex.wdHeaderFooterPrimary]?.Range?.Text?.Trim()))
                    {
                        // When the primary header has no visible text, for example because the
                        // number is in the footer, its bottom border is removed so no empty ruled
                        // header is left.
                        section.Headers[WdHeaderFooterIndex.wdHeaderFooterPrimary].Range.
                        ParagraphFormat.Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // 输出错误信息
                Console.WriteLine($"set page number failed: {ex.Message}");
                return false;
            }
            finally
            {
                // 调整到页面视图
                doc.Application.ActiveWindow.View.Type = WdViewType.wdPrintView;
            }
        }

        /// <summary>
        /// 移除文档中所有页码
        /// </summary>
        /// <param name="doc">Word文档对象</param>
        public void RemoveAllPageNumbers(Document doc)
        {
            // A null document is ignored, which lets callers use this method on its own without a
            // check.
            if (doc == null)
            {
                return;
            }

            // 遍历所有节
            foreach (Section section in doc.Sections)
            {
                // 处理页眉中的页码
                foreach (HeaderFooter header in section.Headers)
                {
                    // 删除PAGE和NUMPAGES域
                    Fields headerFields = header.Range.Fields;
                    // Counting down means deleting field i does not shift the indexes still to be
                    // visited; with 3 fields, deleting the third leaves the first and second in
                    // place.
                    for (int i = headerFields.Count; i >= 1; i--)
                    {
                        Field field = headerFields[i];
                        if (field.Type == WdFieldType.wdFieldPage || 
                            field.Type == WdFieldType.wdFieldNumPages)
                        {
                            // Only PAGE and NUMPAGES fields are deleted; all other fields and the
                            // text around them stay.
                            field.Delete();
                        }
                    }
                    
                    // 处理可能在其他位置的页码（如文字框）
                    foreach (Shape shape in header.Shapes)
                    {
                        try
                        {
                            // The fields are copied to a list first, so deleting them does not
                            // disturb the enumeration; shapes without a text frame throw and are
                            // skipped by the catch.
                            foreach (Field field in shape.TextFrame.TextRange.Fields.Cast<Field>().ToList())
                            {
                                if (field.Type == WdFieldType.wdFieldPage || 
                                    field.Type == WdFieldType.wdFieldNumPages)
                                {
                                    field.Delete();
                                }
                            }
                        }
                        catch
                        {
                            // 某些形状可能不包含文本框架
                        }
                    }
                }
                
                // 处理页脚中的页码
                foreach (HeaderFooter footer in section.Footers)
                {
                    // 删除PAGE和NUMPAGES域
                    Fields footerFields = footer.Range.Fields;
                    // Footers are handled exactly like headers, again counting down because of
                    // deletions.
                    for (int i = footerFields.Count; i >= 1; i--)
                    {
                        Field field = footerFields[i];
                        if (field.Type == WdFieldType.wdFieldPage || 
                            field.Type == WdFieldType.wdFieldNumPages)
                        {
                            field.Delete();
                        }
                    }
                    
                    // 处理可能在形状中的页码
                    foreach (Shape shape in footer.Shapes)
                    {
                        try
                        {
                            // Same list copy and catch as for header shapes, covering numbers
                            // placed in footer text boxes.
                            foreach (Field field in shape.TextFrame.TextRange.Fields.Cast<Field>().ToList())
                            {
                                if (field.Type == WdFieldType.wdFieldPage || 
                                    field.Type == WdFieldType.wdFieldNumPages)
                                {
                                    field.Delete();
                                }
                            }
                        }
                        catch
                        {
                            // 某些形状可能不包含文本框架
                        }
                    }
                }
            }
        }
    }
}
