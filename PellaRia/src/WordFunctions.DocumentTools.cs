/*
 * Gives a Word add-in ready-made edits on the active document or the current selection: paragraph
 * spacing, breaks, hyperlinks, blank lines, headers, table layout, backgrounds, punctuation and
 * character replacement, undo, heading styles and symbols. Most methods share one pattern: ret
 * starts false, the work runs in a try, any exception is logged and swallowed, COM objects fetched
 * for the call are released in finally, and the bool reports success. The Word application is
 * reached both through _thisWordApp and through Globals.ThisAddIn.Application. Some methods build
 * on others: CellInsertPicture runs CancelTableAutoSize before InsertPictrue, SetHeadingStyle
 * hands its range to SetPragraphHeadingStyle, and the private Invoke methods turn an argument
 * dictionary into a call to InsertTable, DocumentUndo or InsertSymbol and record the outcome in a
 * FuncCallResultModel.
 */
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using CyroTra;
using Serilog;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Markup;
using System.Text.RegularExpressions;

using PellaRia.Properties;

namespace PellaRia
{
    public partial class WordFunctions
    {
        /// <summary>
        /// Each nullable argument left null keeps that setting as it is. An auto flag beats an
        /// explicit value, so autoSpaceBefore true with spaceBefore 12 sets automatic spacing and
        /// ignores the 12. Errors go to the console, not to _AppLogger, and nothing is returned.
        /// </summary>
        public void SetParagraphSpaceBeforeAfter(ParagraphFormat paragraph_format,
            float? spaceBefore = null,
            float? spaceAfter = null,
            bool autoSpaceBefore = false,
            bool autoSpaceAfter = false,
            float? lineUnitBefore = null,
            float? lineUnitAfter = null)
        {
            try
            {
                if (paragraph_format != null)
                {
                    // Set SpaceBefore
                    if (autoSpaceBefore)
                    {
                        // The interop exposes the auto switches as ints, so 1 turns automatic
                        // spacing on and 0 turns it off.
                        paragraph_format.SpaceBeforeAuto = 1; // Auto
                    }
                    else if (spaceBefore.HasValue)
                    {
                        // Automatic spacing is switched off before the point value is written, so
                        // Word uses the explicit value.
                        paragraph_format.SpaceBeforeAuto = 0; // Not Auto
                        paragraph_format.SpaceBefore = spaceBefore.Value;
                    }

                    // Set SpaceAfter
                    if (autoSpaceAfter)
                    {
                        paragraph_format.SpaceAfterAuto = 1; // Auto
                    }
                    else if (spaceAfter.HasValue)
                    {
                        paragraph_format.SpaceAfterAuto = 0; // Not Auto
                        paragraph_format.SpaceAfter = spaceAfter.Value;
                    }

                    // Set LineUnitBefore if provided
                    if (lineUnitBefore.HasValue)
                    {
                        // LineUnit values count in grid lines, not points, and are written
                        // independently of the point spacing above.
                        paragraph_format.LineUnitBefore = lineUnitBefore.Value;
                    }

                    // Set LineUnitAfter if provided
                    if (lineUnitAfter.HasValue)
                    {
                        paragraph_format.LineUnitAfter = lineUnitAfter.Value;
                    }
                }
            }
            catch (System.Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Types symbolCode at the current selection in a single call. InvokeInsertSymbol calls
        /// this once per requested copy.
        /// </summary>
        public bool InsertSymbol(string symbolCode)
        {
            var ret = false;
            Selection selection = null;

            try
            {
                selection = _thisWordApp.Selection;

                selection.TypeText(symbolCode);

                ret = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
            finally
            {
                // The Selection wrapper is released even when TypeText throws, so a failed insert
                // leaves no COM reference behind.
                OfficeCommon.ReleaseCOMObject(selection);
            }
            return ret;
        }


        /// <summary>
        /// When globalset is true, the app-wide check-as-you-type options are switched first. The
        /// active document is handled in every case. Returns true only if an active document was
        /// found, so a global change with no document open still returns false.
        /// </summary>
        public bool CheckGrammarAndSpelling(bool enable, bool globalset)
        {
            var ret = false;
            // 获取活动文档
            Document? activeDocument = null;
            Options? options = null;

            try
            {
                if (globalset)
                {
                    options = _thisWordApp.Options;
                    if (options != null)
                    {
                        options.CheckGrammarAsYouType = enable;
                        options.CheckSpellingAsYouType = enable;
                    }
                }

                activeDocument = Globals.ThisAddIn.Application?.ActiveDocument;
                if (activeDocument != null)
                {
                    // The checked flags get the inverse of enable. Turning checking on leaves the
                    // document marked as not yet checked, while its error display follows enable
                    // directly.
                    activeDocument.GrammarChecked = !enable;
                    activeDocument.SpellingChecked = !enable;
                    activeDocument.ShowGrammaticalErrors = enable;
                    activeDocument.ShowSpellingErrors = enable;

                    ret = true;
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
            finally
            {
                // Both wrappers are released in finally. A wrapper that was never fetched stays
                // null.
                OfficeCommon.ReleaseCOMObject(options);
                OfficeCommon.ReleaseCOMObject(activeDocument);
            }
            return ret;
        }

        /// <summary>
        /// Inserts a column break at the cursor of the active window. Returns true even when there
        /// is no document or window, because the null case only skips the insert.
        /// </summary>
        public bool InsertColumnBreak()
        {
            var ret = false;
            Selection currentSelection = null;

            try
            {
                // 获取当前光标位置
                currentSelection = _thisWordApp.ActiveDocument?.ActiveWindow?.Selection;
                if (currentSelection != null)
                {
                    currentSelection.InsertBreak(Microsoft.Office.Interop.Word.WdBreakType.wdColumnBreak);
                }

                ret = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
            finally
            {
                OfficeCommon.ReleaseCOMObject(currentSelection);
            }
            return ret;
        }

        /// <summary>
        /// Deleting each hyperlink replaces the field with plain text, so the link is removed and
        /// the visible words stay.
        /// </summary>
        public bool RemoveAutoFormatHyperLinks()
        {
            var ret = false;
            Document? document = null;

            try
            {
                // Returns true when no document is open. Only the document is released; the link
                // objects made in the loop are not.
                document = Globals.ThisAddIn.Application?.ActiveDocument;
                if (document != null)
                {
                    // Word collections are 1-based and shrink as links are deleted, so the loop
                    // counts down from Count to 1 and each index stays valid.
                    for (int i = document.Hyperlinks.Count; i >= 1; i--)
                    {
                        document.Hyperlinks[i].Delete();
                    }
                }

                ret = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
            finally
            {
                OfficeCommon.ReleaseCOMObject(document);
            }
            return ret;
        }

        /// <summary>
        /// Clears character and paragraph formatting on the active window's selection. A missing
        /// document or window leaves selection null; the null-conditional call then does nothing
        /// and true is still returned.
        /// </summary>
        public bool RemoveSelectionFormat()
        {
            var ret = false;
            Selection selection = null;
            try
            {
                selection = _thisWordApp.ActiveDocument?.ActiveWindow?.Selection;
                selection?.ClearFormatting();
                ret = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "remove selection background.");
            }
            finally
            {
                OfficeCommon.ReleaseCOMObject(selection);
            }

            return ret;
        }

        /// <summary>
        /// Deletes every paragraph whose text is empty or only whitespace, which includes a bare
        /// paragraph mark.
        /// </summary>
        public bool RemoveExtraBlankLines()
        {
            var ret = false;
            Document? document = null;

            try
            {
                // 获取活动文档
                document = Globals.ThisAddIn.Application?.ActiveDocument;

                // 遍历文档的每个段落
                if (document != null)
                {
                    // The walk goes from the last paragraph back, so a deletion does not shift the
                    // paragraphs still to be checked.
                    for (int i = document.Paragraphs.Count; i >= 1; i--)
                    {
                        // Range.Text of an empty paragraph holds only its paragraph mark, which
                        // IsNullOrWhiteSpace counts as whitespace. That is why bare paragraph
                        // marks are deleted too.
                        Paragraph paragraph = document.Paragraphs[i];
                        // 检查段落是否为空白
                        if (string.IsNullOrWhiteSpace(paragraph.Range.Text))
                        {
                            // 删除空白段落
                            paragraph.Range.Delete();
                        }
                    }
                }

                ret = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
            finally
            {
                OfficeCommon.ReleaseCOMObject(document);
            }
            return ret;
        }
        /// <summary>
        /// position picks how many column breaks go in front of a table in the selection: 0 and 1
        /// insert one, 2 inserts two, and any other value inserts none but still returns true.
        /// tabindex is 1-based within the selection's tables.
        /// </summary>
        public bool InsertColumnBreakBeforeTable(int position = 0, int tabindex = -1)
        {
            var ret = false;

            Selection currentSelection = null;

            try
            {
                currentSelection = _thisWordApp.ActiveDocument?.ActiveWindow?.Selection;
                if (currentSelection == null)
                {
                    return false;
                }

                var tables = currentSelection.Tables;
                if (tables == null || tables.Count == 0)
                {
                    return false;
                }
                // tabindex -1, or any value outside 1..Count, falls back to the last table. With
                // three tables in the selection, a tabindex of 7 becomes 3.
                if (tabindex == -1)
                {
                    tabindex = currentSelection.Tables.Count;
                }
                else if (tabindex > currentSelection.Tables.Count || tabindex < 1)
                {
                    tabindex = currentSelection.Tables.Count;
                }
                
                if (position == 0)
                {
                    // The table's range is collapsed to its start before each break, for every
                    // position, so the table itself is kept.
                    InsertColumnBreakAtStart(currentSelection.Tables[tabindex].Range);
                }
                else if (position == 1)
                {
                    InsertColumnBreakAtStart(currentSelection.Tables[tabindex].Range);
                }
                else if (position == 2)
                {
                    // The table range is fetched again for the second break. Its start has moved
                    // past the first break, so both breaks end up stacked in front of the table.
                    InsertColumnBreakAtStart(currentSelection.Tables[tabindex].Range);
                    InsertColumnBreakAtStart(currentSelection.Tables[tabindex].Range);
                }

                ret = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
            finally
            {
                OfficeCommon.ReleaseCOMObject(currentSelection);
            }

            return ret;
        }

        /// <summary>
        /// Collapsing to the start shrinks the range to an insertion point. Without it, the break
        /// would replace the table's contents instead of preceding them. The range passed in is
        /// changed by this call.
        /// </summary>
        private static void InsertColumnBreakAtStart(Range range)
        {
            range.Collapse(WdCollapseDirection.wdCollapseStart);
            range.InsertBreak(Microsoft.Office.Interop.Word.WdBreakType.wdColumnBreak);
        }

        /// <summary>
        /// Only the primary header of each section is changed, so first-page and even-page headers
        /// keep their bottom borders. Returns true when no document is open.
        /// </summary>
        public bool RemoveHeaderFooterLine()
        {
            var ret = false;
            Document? document = null;

            try
            {
                document = Globals.ThisAddIn.Application.ActiveDocument;
                if (document != null)
                {
                    // The bottom border of the header's paragraph formatting is the line drawn
                    // under header text. Setting its style to none removes that line and leaves
                    // the header text as it is.
                    foreach (Microsoft.Office.Interop.Word.Section section in document.Sections)
                    {
                        // 去除页眉下划线特殊处理
                        section.Headers[Microsoft.Office.Interop.Word.WdHeaderFooterIndex.wdHeaderFooterPrimary].Range.ParagraphFormat.Borders[Microsoft.Office.Interop.Word.WdBorderType.wdBorderBottom].LineStyle =
                            Microsoft.Office.Interop.Word.WdLineStyle.wdLineStyleNone;
                    }
                }

                ret = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
            finally
            {
                OfficeCommon.ReleaseCOMObject(document);
            }

            return ret;
        }

        /// <summary>
        /// 重复标题行
        /// </summary>
        /// <returns></returns>
        public bool RepeatTableHeader()
        {
            // Returns false when the document has no tables. Otherwise each table gets a bold
            // first row marked to repeat as a heading, and true is returned.
            var ret = false;
            Document? document = null;

            try
            {
                document = Globals.ThisAddIn.Application.ActiveDocument;
                if (document != null)
                {
                    if (document.Tables?.Count == 0)
                    {
                        return false;
                    }

                    foreach (Microsoft.Office.Interop.Word.Table table in document.Tables)
                    {
                        if (table.Rows.Count > 0)
                        {
                            // Only the cells of row 1 are bolded. Bold takes the int 1 here, not a
                            // bool.
                            foreach (Microsoft.Office.Interop.Word.Cell cell in table.Rows[1].Cells)
                            {
                                cell.Range.Font.Bold = 1;
                            }
                        }
                        // HeadingFormat -1 is the interop's true value, which makes row 1 repeat
                        // at the top of every page the table spans.
                        table.Rows[1].HeadingFormat = -1;
                    }
                    ret = true;
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
            finally
            {
                OfficeCommon.ReleaseCOMObject(document);
            }

            return ret;
        }

        /// <summary>
        /// color is an Office RGB int, red plus green times 256 plus blue times 65536, so 255 is
        /// pure red. Background display is turned on first, or the fill would not show in the
        /// current view.
        /// </summary>
        public bool SetWordBackgroundColor(int color)
        {
            var ret = false;
            Document? document = null;

            try
            {
                document = Globals.ThisAddIn.Application.ActiveDocument;
                if (document != null)
                {
                    if (!document.ActiveWindow.View.DisplayBackgrounds)
                    {
                        document.ActiveWindow.View.DisplayBackgrounds = true;
                    }
                    // Writing the color, making the fill visible and then calling Solid gives a
                    // plain single-color background instead of a gradient or pattern.
                    document.Background.Fill.ForeColor.RGB = color;
                    document.Background.Fill.Visible = MsoTriState.msoTrue;
                    document.Background.Fill.Solid();
                }

                ret = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
            finally
            {
                OfficeCommon.ReleaseCOMObject(document);
            }

            return ret;
        }

        /// <summary>
        /// Uses the image at imgPath as the page background and makes the view show backgrounds. A
        /// path Word cannot load throws inside UserPicture, and the method then returns false.
        /// </summary>
        public bool SetBackgroundPicture(string imgPath)
        {
            var ret = false;
            Document? document = null;

            try
            {
                document = Globals.ThisAddIn.Application.ActiveDocument;
                if (document != null)
                {
                    if (!document.ActiveWindow.View.DisplayBackgrounds)
                    {
                        document.ActiveWindow.View.DisplayBackgrounds = true;
                    }
                    document.Background.Fill.UserPicture(imgPath);
                    // Transparency 0.0 shows the picture fully opaque.
                    document.Background.Fill.Transparency = 0.0f;
                }
                ret = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
            finally
            {
                OfficeCommon.ReleaseCOMObject(document);
            }

            return ret;
        }

        /// <summary>
        /// Strips list numbering or bullets from the selection's range when a list template is
        /// attached. When nothing is attached, nothing changes and true is still returned.
        /// </summary>
        public bool ClearListGalleryLevel1ListFormat()
        {
            var ret = false;
            ListFormat? listFormat = null;

            try
            {
                listFormat = _thisWordApp?.Selection?.Range?.ListFormat;
                if (listFormat?.ListTemplate != null)
                {
                    listFormat.RemoveNumbers();
                }
                ret = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "clear list gallery list format failed.");
            }
            finally
            {
                OfficeCommon.ReleaseCOMObject(listFormat);
            }

            return ret;
        }

        /// <summary>
        /// Replaces punctuation across the whole document. If text is selected, the user is asked
        /// first and may limit the work to the selection. to_en picks the direction, and the arrays
        /// are read in pairs by index.
        /// </summary>
        public bool ConvertPunctuationCNEN(bool to_en)
        {
            var ret = false;
            Document? activedDocument = null;

            try
            {
                activedDocument = _thisWordApp?.ActiveDocument;
                if (activedDocument != null)
                {
                    // The document-wide Find is the default. It is swapped for the selection's
                    // Find only when the user answers Yes, so answering No still converts the
                    // whole document.
                    var find = activedDocument.Content.Find;
                    var (is_select_text, current_selection) = GetDocSelectedText();
                    if (is_select_text)
                    {
                        // 替换提示
                        var replaceText = Resources.ReplacePunctuationMessageSelected;
                        var replaceTitle = Resources.ReplacePunctuationCaption;
                        if (MessageBox.Show(replaceText, replaceTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            find = current_selection.Find;
                        }
                    }


                    // ClearFormatting drops any leftover format criteria, so the search matches on
                    // text alone.
                    find.ClearFormatting();
                    var findPunctuations = to_en ? chinesePunctuations : englishPunctuations;
                    var replacePunctuations = to_en ? englishPunctuations : chinesePunctuations;
                    // The loop runs over the find array and reads the replace array at the same
                    // index, so the replace array needs at least as many entries. Each pair is a
                    // separate replace-all pass in array order.
                    for (int i = 0; i < findPunctuations.Length; i++)
                    {
                        find.Text = findPunctuations[i];
                        find.Replacement.Text = replacePunctuations[i];
                        find.Execute(Replace: WdReplace.wdReplaceAll);
                    }

                    ret = true;
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
            finally
            {
                OfficeCommon.ReleaseCOMObject(activedDocument);
            }
            return ret;
        }

        /// <summary>
        /// Puts sPattern into the document-wide Find and replaces every match with the empty string
        /// in one replace-all pass. Returns true whenever an active document exists.
        /// </summary>
        public bool ReplaceInvisibleCharacters()
        {
            var ret = false;
            Document? activedDocument = null;

            try
            {
                activedDocument = _thisWordApp?.ActiveDocument;
                if (activedDocument != null)
                {
                    var find = activedDocument.Content.Find;
                    find.ClearFormatting();
                    var sPattern = @"[\x00-\x08\x0B\x0C\x0E-\x1F\x7F-\x9F]";
                    var sReplace = "";

                    find.Text = sPattern;
                    find.Replacement.Text = sReplace;
                    find.Execute(Replace: WdReplace.wdReplaceAll);

                    ret = true;
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "replace invisible chars failed.");
            }
            finally
            {
                OfficeCommon.ReleaseCOMObject(activedDocument);
            }

            return ret;
        }

        /// <summary>
        /// Tightens a blank final paragraph so the page it fills shrinks. Returns false when there
        /// is no last paragraph, when it holds visible text, or when it is the only paragraph. The
        /// document reference is not passed to ReleaseCOMObject here.
        /// </summary>
        public bool RemoveLastBlankPage()
        {
            var ret = false;
            try
            {
                // Get the active document
                var document = Globals.ThisAddIn.Application.ActiveDocument;
                if (document != null)
                {
                    var last_para = document.Paragraphs?.Last;
                    if (last_para == null)
                    {
                        _AppLogger.Information("last paragraph is null, nothing need replace");
                        return false;
                    }

                    if (!string.IsNullOrWhiteSpace(last_para.Range.Text))
                    {
                        _AppLogger.Information("last paragraph is not empty, nothing need replace");
                        return false;
                    }

                    if (document.Paragraphs.Count == 1)
                    {
                        _AppLogger.Information("only one paragraph, nothing need replace");
                        return false;
                    }
                    //设置最后一段间距
                    last_para.LineSpacingRule = WdLineSpacing.wdLineSpaceExactly;
                    last_para.LineSpacing = 1.0f;
                    ret = true;
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "set last paragraph line space failed.");
            }

            return ret;
        }

        /// <summary>
        /// Works on the first table in the selection. Any exception on the way, including one from
        /// the table lookup, is logged and turns into false.
        /// </summary>
        public bool CancelTableAutoSize()
        {
            var ret = false;
            try
            {
                var currtable = Globals.ThisAddIn.Application.Selection.Tables[1];
                if (currtable == null)
                {
                    return false;
                }
                // disable auto-fit size
                currtable.AutoFitBehavior(WdAutoFitBehavior.wdAutoFitFixed);
                ret = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "Cancel table auto size failed.");
            }

            return ret;
        }

        /// <summary>
        /// Gets a picture path from OpenSelectPictureDlg and inserts the picture inline at the
        /// selection. An empty or null path returns false with nothing inserted.
        /// </summary>
        public bool InsertPictrue()
        {
            var ret = false;
            Selection? sel = null;
            try
            {
                sel = _thisWordApp.Selection;

                var strPicPath = OpenSelectPictureDlg();
                if (string.IsNullOrEmpty(strPicPath))
                {
                    return false; ;
                }

                // AddPicture links nothing to the file unless told to, so the picture is stored in
                // the document at its own size.
                sel.InlineShapes.AddPicture(strPicPath); //实现将图片插入到Word中。

                ret = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "insert picture failed.");
            }
            return ret;
        }

        /// <summary>
        /// The order matters: the table's widths are fixed first, so the picture does not stretch
        /// its cell. If fixing fails, no picture dialog is opened and false is returned.
        /// </summary>
        public bool CellInsertPicture()
        {
            var ret = false;
            try
            {
                if (!CancelTableAutoSize())
                {
                    return false;
                }
                ret = InsertPictrue();
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "insert table picture failed.");
            }
            return ret;

        }
        /// <summary>
        /// Selects every table at once by borrowing editing permissions. Existing everyone-editable
        /// ranges are deleted, each table range is made editable by everyone, all such ranges are
        /// selected, and the permissions are removed again while the selection stays.
        /// </summary>
        public bool SelectAllTables()
        {
            var ret = false;
            try
            {
                // Form-field-only protection blocks changing editable ranges, so the method stops
                // early with false.
                if (_thisWordApp?.ActiveDocument?.ProtectionType == WdProtectionType.wdAllowOnlyFormFields)
                {
                    _AppLogger.Error("document is protected, can not select all tables.");
                    return false;
                }

                var activeDocument = Globals.ThisAddIn.Application.ActiveDocument;
                if (activeDocument != null)
                {
                    // Clearing first means the later SelectAllEditableRanges picks up only table
                    // ranges. Any everyone-editable ranges the document already had are removed as
                    // a side effect.
                    activeDocument.DeleteAllEditableRanges(WdEditorType.wdEditorEveryone);
                    foreach (var pTable in activeDocument.Tables)
                    {
                        var pRange = ((Microsoft.Office.Interop.Word.Table)pTable).Range;
                        if (pRange == null)
                            continue;
                        var pEditors = pRange.Editors;
                        if (pEditors == null)
                            continue;
                        pEditors.Add(WdEditorType.wdEditorEveryone);
                    }

                    activeDocument.SelectAllEditableRanges(WdEditorType.wdEditorEveryone);
                    // The second delete takes back the temporary permissions added in the loop.
                    // The selection made just before survives it.
                    activeDocument.DeleteAllEditableRanges(WdEditorType.wdEditorEveryone);
                }

                ret = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "select tables failed.");
            }
            return ret;
        }

        /// <summary>
        /// Fits the tables to the window width. When the selection touches no table, every table
        /// in the document is fitted instead.
        /// </summary>
        public bool TablesAutoDocument()
        {
            var ret = false;
            try
            {
                if (_thisWordApp?.ActiveDocument?.ProtectionType == WdProtectionType.wdAllowOnlyFormFields)
                {
                    _AppLogger.Error("document is protected, can not select all tables.");
                    return false;
                }

                var activeDocument = Globals.ThisAddIn.Application.ActiveDocument;
                if (activeDocument != null)
                {
                    // Selection.Tables holds every table the selection touches, so a selection
                    // across two tables fits both of them.
                    var selectionTables = activeDocument.Application?.Selection?.Tables;
                    var tables = (selectionTables != null && selectionTables.Count > 0) ? selectionTables : activeDocument.Tables;
                    foreach (Microsoft.Office.Interop.Word.Table table in tables)
                    {
                        table.AutoFitBehavior(WdAutoFitBehavior.wdAutoFitWindow);
                    }

                }

                ret = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "TablesAutoDocument failed.");
            }

            return ret;
        }

        /// <summary>
        /// Reverts the last two actions on the active document, one Undo at a time. Form-field
        /// protection stops it with false.
        /// </summary>
        public bool DocumentUndo()
        {
            var ret = false;
            try
            {
                if (_thisWordApp?.ActiveDocument?.ProtectionType == WdProtectionType.wdAllowOnlyFormFields)
                {
                    _AppLogger.Error("document is protected, can not be edit it.");
                    return false;
                }

                var activeDocument = Globals.ThisAddIn.Application.ActiveDocument;
                // The document is activated, pending window messages are pumped, and it is
                // activated again before the first Undo. The sleeps space out the two Undo calls.
                activeDocument.Activate();
                System.Windows.Forms.Application.DoEvents();
                activeDocument.Activate();
                Thread.Sleep(300);
                // Missing.Value leaves the Times argument at its default, so each call undoes a
                // single action. Two calls revert two actions.
                object oMissing = System.Reflection.Missing.Value;
                activeDocument.Undo(oMissing);
                Thread.Sleep(500);
                oMissing = System.Reflection.Missing.Value;
                activeDocument.Undo(oMissing);
                ret = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "undo last failed.");
            }

            return ret;
        }

        /// <summary>
        /// Levels 0 to 9 map to Normal and Heading 1 to 9. Any other level, such as 12 or -1, also
        /// gets Normal, so a level outside the map never fails. A null range returns false.
        /// </summary>
        public bool SetPragraphHeadingStyle(Range paragraph, int headingLevel)
        {
            // The map is built fresh on every call. It exists only for this lookup.
            var headingLevelMap = new Dictionary<int, WdBuiltinStyle>
            {
                { 0, WdBuiltinStyle.wdStyleNormal },
                { 1, WdBuiltinStyle.wdStyleHeading1 },
                { 2, WdBuiltinStyle.wdStyleHeading2 },
                { 3, WdBuiltinStyle.wdStyleHeading3 },
                { 4, WdBuiltinStyle.wdStyleHeading4 },
                { 5, WdBuiltinStyle.wdStyleHeading5 },
                { 6, WdBuiltinStyle.wdStyleHeading6 },
                { 7, WdBuiltinStyle.wdStyleHeading7 },
                { 8, WdBuiltinStyle.wdStyleHeading8 },
                { 9, WdBuiltinStyle.wdStyleHeading9 },
            };

            var ret = false;

            try
            {
                if (paragraph == null)
                {
                    return false;
                }

                if (headingLevelMap.ContainsKey(headingLevel))
                    paragraph.set_Style(headingLevelMap[headingLevel]);
                else
                    paragraph.set_Style(WdBuiltinStyle.wdStyleNormal);
                ret = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "set range heading style failed.");
            }

            return ret;
        }

        /// <summary>
        /// Applies the style for headingLevel as SetPragraphHeadingStyle maps it, and returns
        /// whether that succeeded.
        /// </summary>
        public bool SetHeadingStyle(int headingLevel)
        {
            var ret = false;
            try
            {
                if (Globals.ThisAddIn.Application.ActiveDocument != null)
                {
                    // Only the first paragraph of the selection is styled. With several paragraphs
                    // selected, the rest keep their style.
                    Microsoft.Office.Interop.Word.Paragraph currentParagraph = _thisWordApp.Selection.Paragraphs[1];
                    ret = SetPragraphHeadingStyle(currentParagraph.Range, headingLevel);
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "set heading style failed.");

            }

       
        return ret;
        }

        /// <summary>
        /// Adds a rows by cols table at the selection, fitted to the window width and with borders
        /// turned on. Form-field protection stops it with false.
        /// </summary>
        public bool InsertTable(int rows, int cols)
        {
            var ret = false;
            Selection? selection = null;

            try
            {
                if (_thisWordApp?.ActiveDocument?.ProtectionType == WdProtectionType.wdAllowOnlyFormFields)
                {
                    _AppLogger.Error("document is protected, can not be edit it.");
                    return false;
                }

                var document = Globals.ThisAddIn.Application.ActiveDocument;
                selection = _thisWordApp.Selection;

                // Tables.Add returns the new table, so Borders.Enable = 1 is chained straight onto
                // it and draws all of its borders.
                document.Tables
                    .Add(selection.Range, rows, cols, AutoFitBehavior: WdAutoFitBehavior.wdAutoFitWindow)
                    .Borders.Enable = 1;
                ret = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "insert table failed.");
            }

            return ret;
        }

        /// <summary>
        /// Maps the characters of find to those of replace by position across the whole document.
        /// replace is first forced to the length of find: empty becomes a space, a shorter one is
        /// padded with spaces and a longer one is cut.
        /// </summary>
        public bool WordBatchFindAndReplace(string find, string replace)
        {
            var ret = false;
            Document? activeDocument = null;
            Microsoft.Office.Interop.Word.Find? findObject = null;

            try
            {
                if (string.IsNullOrEmpty(replace))
                {
                    replace = " ";
                }

                // With find "abc" and replace "xy", replace becomes "xy " by padding, so a turns
                // into x, b into y and c into a space. With replace "wxyz" it is cut to "wxy".
                if (replace.Length < find.Length)
                {
                    replace = replace.PadRight(find.Length, ' ');
                }
                else if (replace.Length > find.Length)
                {
                    replace = replace.Substring(0, find.Length);
                }

                activeDocument = Globals.ThisAddIn.Application.ActiveDocument;
                if (activeDocument != null)
                {
                    Selection selection = _thisWordApp.Selection;
                    findObject = activeDocument.Content.Find;
                    // Each character gets its own replace-all pass in order, so text made by an
                    // earlier pass can be changed by a later one. With find "ab" and replace "ba",
                    // every a first becomes b, then every b, new ones included, becomes a.
                    for (int i = 0; i < find.Length; i++)
                    {
                        var findOne = find[i].ToString();
                        var replaceOne = replace[i].ToString();
                        findObject.ClearFormatting();
                        findObject.Text = findOne;
                        findObject.Replacement.Text = replaceOne;
                        findObject.Execute(Replace: WdReplace.wdReplaceAll);
                    }

                    ret = true;
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "batch find and replace failed.");
            }
            finally
            {
                OfficeCommon.ReleaseCOMObject(findObject);
                OfficeCommon.ReleaseCOMObject(activeDocument);
            }

            return ret;
        }

        /// <summary>
        /// Defaults to 5 rows and 3 columns. A value of zero or less is ignored. A value that
        /// cannot be converted throws, and the method returns false. callResult is set to OK only
        /// when the insert succeeds.
        /// </summary>
        private bool InvokeInsertTable(Dictionary<string, FuncArgFields>? args, out FuncCallResultModel callResult)
        {
            var ret = false;
            // callResult starts as an unsupported-arguments error and becomes OK only on success.
            // A caller always gets a code, even when conversion throws.
            callResult = new FuncCallResultModel()
            {
                Code = RespErrorCode.ERROR_UNSURPORT_ARGS
            };

            try
            {
                var rows = 5;
                var cols = 3;
                if (args != null && args.Count > 0)
                {
                    if (args.TryGetValue("rows", out var argField0))
                    {
                        // Convert.ToInt32 throws on text such as "abc". The outer catch then
                        // returns false with the error code. With args rows "0" and cols "4", rows
                        // stays 5 and cols becomes 4.
                        var valueInt = Convert.ToInt32(argField0.ArgValue);
                        if (valueInt > 0)
                        {
                            rows = valueInt;
                        }
                    }

                    if (args.TryGetValue("cols", out var argField1))
                    {
                        var valueInt = Convert.ToInt32(argField1.ArgValue);
                        if (valueInt > 0)
                        {
                            cols = valueInt;
                        }
                    }
                }

                ret = InsertTable(rows, cols);
                if (ret)
                {
                    callResult.Code = RespErrorCode.OK;
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "invoke insert table failed");
            }

            return ret;
        }

        /// <summary>
        /// Arguments are ignored. callResult is set to OK only when the undo succeeds.
        /// </summary>
        private bool InvokeDocumentUndo(Dictionary<string, FuncArgFields>? args, out FuncCallResultModel callResult)
        {
            var ret = false;
            callResult = new FuncCallResultModel()
            {
                Code = RespErrorCode.ERROR_UNSURPORT_ARGS
            };

            try
            {
                // DocumentUndo catches its own exceptions and returns false, so this catch only
                // sees failures outside that call.
                ret = DocumentUndo();
                if (ret)
                {
                    callResult.Code = RespErrorCode.OK;
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "invoke  document undo failed");
            }

            return ret;
        }

        private bool InvokeInsertSymbol(Dictionary<string, FuncArgFields>? args, out FuncCallResultModel callResult)
        {
            var ret = false;
            callResult = new FuncCallResultModel()
            {
                Code = RespErrorCode.ERROR_UNSURPORT_ARGS
            };
            try
            {
                var symbolCode = "";
                bool isCustom = false;
                int symbolN = 1;
                if (args != null && args.Count > 0)
                {
                    if (args.TryGetValue("symbolCode", out var symbolField))
                    {
                        symbolCode = symbolField.ArgValue.ToString();
                        // Only a code starting with a backslash and u is accepted. Any other text
                        // is cleared, which sends the call to the dialog branch below.
                        if (!symbolCode.StartsWith("\\u"))
                        {
                            symbolCode = "";
                        }
                        else
                        {
                            isCustom = true;
                        }
                    }

                    // A count that fails to convert falls back to 1, and the check after it also
                    // raises 0 or negatives to 1. For example, count "-3" inserts the symbol once.
                    if (args.TryGetValue("count", out var countField))
                    {
                        try
                        {
                            symbolN = Convert.ToInt32(countField.ArgValue);
                        }
                        catch (Exception)
                        {
                            symbolN = 1;
                        }
                    }

                    if (symbolN < 1)
                    {
                        symbolN = 1;
                    }
                }

                if (string.IsNullOrEmpty(symbolCode))
                {
                    var dlg = _thisWordApp.Dialogs[WdWordDialog.wdDialogInsertSymbol];
                    // Show waits for the dialog to close. Any symbol is inserted by Word itself,
                    // so the result is set to OK without looking at what the user did.
                    dlg.Show();
                    callResult.Code = RespErrorCode.OK;
                    ret = true;
                    return ret;
                }

                symbolCode = Common.UnescapeUnicode(symbolCode, 6);
                var symbol = System.Text.RegularExpressions.Regex.Unescape(symbolCode);
                for (int i = 0; i < symbolN; i++)
                {
                    // InsertSymbol types one copy per pass, so count 3 types the symbol three
                    // times at the moving cursor.
                    ret = InsertSymbol(symbol);
                }

                callResult.Code = RespErrorCode.OK;
                ret = true;

                if (isCustom)
                {
                    // 设置交互窗口
                    var content = Resources.ResourceManager.GetString($"CallFuncSuccessTip_{(int)FUNCTION_ID.INSERT_SYMBOL}") + $@"'**{symbol}**'";
                    var interactiveData = new CyroTra.ChatUI.SysInfoAdjustedTextResultDlgData()
                    {
                        Content = content,
                        AdjustBtnContent = Resources.AdjustBtnContent,
                        DlgTagInfo = new FunctionDefine()
                        {
                            FuncId = FUNCTION_ID.INSERT_SYMBOL
                        }
                    };


                    // Setting InteractionWindow asks the chat UI to show the tip with an adjust
                    // button tagged with the insert-symbol function id.
                    callResult.InteractionWindow = interactiveData;
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "invoke insert symbol failed");
            }

            return ret;
        }

    }
}
