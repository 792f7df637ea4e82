/*
 * Word Interop helpers for the add-in that back up the active document, trim leading whitespace,
 * edit text at offsets inside a paragraph, read heading outlines and list paragraphs, and apply
 * page setup, red lines, a signature image, fonts, alignment, indents and line spacing. Most
 * methods wrap their Word calls in try/catch, log failures through the Serilog logger and report
 * success as a bool, tuple or list instead of throwing. SetDocumentRedLine runs the header and
 * then the footer helper, and both of those draw through SetHeadFooterRedLine. Both
 * SetDocumentSignature overloads end in SetSignatureImage, and millimetre sizes pass through
 * MillimetersToPoints.
 */
using System;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using O = Microsoft.Office.Interop.Word;
using OC = Microsoft.Office.Core;
using Serilog;

using CyroTra;
using Microsoft.Office.Interop.Word;
using Application = Microsoft.Office.Interop.Word.Application;
using ListBox = System.Windows.Controls.ListBox;
using TreeView = System.Windows.Controls.TreeView;
using System.Windows.Forms.VisualStyles;
using System.Windows.Controls;
using CyroTra.DocLayouts;
using Microsoft.Office.Core;
using Tools = Microsoft.Office.Tools;
using Word = Microsoft.Office.Interop.Word;
// Alias for the Word Interop assembly
using MSWord = Microsoft.Office.Interop.Word;

using ILogger = Serilog.ILogger;

namespace PellaRia
{
    public partial class WordFunctions
    {
        private ProofreadingClientFunctionsDiffData _ArticleProofreadingLocalData;
        private ParagraphsOriginalXmlInfo _ParagraphsOriginalXmlInfo;


        ThisAddIn MyThisAddin;
        /// <summary>
        /// Word application used by SaveAs, RemoveLeadingSpaces and ShowNavigationPane, which read
        /// ActiveDocument or ActiveWindow from it. The outline readers go through
        /// Globals.ThisAddIn.Application instead, and the formatting methods take the document or
        /// range as an argument.
        /// </summary>
        Microsoft.Office.Interop.Word.Application _thisWordApp = null;
        /// <summary>
        /// Supplies the per-user data directory under which SaveAs creates its backups folder, and
        /// the database helper that stores each backup record.
        /// </summary>
        readonly CyroTra.AppBaseCtx _AppCtx;
        readonly CyroTra.IniOperations _IniOp;
        /// <summary>
        /// Receives the error and warning messages written by the guard branches and catch blocks
        /// below.
        /// </summary>
        readonly Serilog.ILogger _AppLogger;
        readonly FunctionCalling MyFunctionCalling;

        LayoutDotsManager _DotsManager;
        LayoutStylesManager _StylesManager;


        /// <summary>
        /// Backup the active document.
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public bool SaveAs(string message)
        {
            // Stays false unless both the copy and the record succeed, so a missing document, a
            // read-only one, a never-saved one or any exception all report failure.
            bool returnValue = false;

            try
            {
                var doc = _thisWordApp?.ActiveDocument;
                if (doc == null)
                {
                    _AppLogger.Error("No ActiveDocument, SaveAs failed: " + message);
                }
                else
                {
                    // A read-only document is not backed up at all; this branch only logs a
                    // warning.
                    if (doc.ReadOnly)
                    {
                        _AppLogger.Warning("ReadOnly, SaveAs failed: " + message);
                    }
                    else
                    {
                        // One timestamp is taken so the backup file name and the stored
                        // ExecuteTime agree to the second.
                        DateTime time = DateTime.Now;
                        string currentTime = time.ToString("yyyy-MM-dd HH:mm:ss");

                        string wordFilePath = _thisWordApp.ActiveDocument.FullName;

                        // A path with a drive colon or a leading \\ share prefix means the
                        // document exists on disk. A document that has never been saved has a bare
                        // name without either, has no file to copy, and falls to the error branch.
                        if (wordFilePath.Contains(":") || wordFilePath.StartsWith(@"\\"))
                        {
                            string fileName = Path.GetFileNameWithoutExtension(wordFilePath);
                            string fileExtension = Path.GetExtension(wordFilePath);

                            // A file without an extension still gets .docx on its backup copy.
                            if (string.IsNullOrEmpty(fileExtension))
                                fileExtension = ".docx";

                            // The backups folder is created on first use under the per-user data
                            // directory.
                            string backupDir = Path.Combine(_AppCtx.UserProgramDataDir, "backups");
                            if (!Directory.Exists(backupDir)) Directory.CreateDirectory(backupDir);

                            // Backup names follow word_<name>_<yyyyMMddHHmmss><ext>, so
                            // report.docx becomes word_report_ plus the 14-digit local time plus
                            // .docx. Two backups of the same file within one second get the same
                            // name. File.Copy with overwrite false then throws into the catch, so
                            // the second call returns false and writes no record.
                            string backupFileName = "word_" + fileName + "_" + time.ToString("yyyyMMddHHmmss") + fileExtension;
                            string backupFilePath = Path.Combine(backupDir, backupFileName);

                            // The copy is taken from the file on disk, so unsaved edits are saved
                            // first. Otherwise the backup would hold the last saved state rather
                            // than what the user sees.
                            if (doc.Saved)
                            {
                                File.Copy(wordFilePath, backupFilePath, false);
                            }
                            else
                            {
                                doc.Save();
                                File.Copy(wordFilePath, backupFilePath, false);
                            }

                            // The record is written only after the copy has succeeded, and it
                            // links the command that triggered the backup to both paths.
                            BackupRecord backupRecord = new BackupRecord
                            {
                                Command = message,
                                ExecuteTime = time,
                                FromPath = wordFilePath,
                                ToPath = backupFilePath,
                            };
                            _AppCtx.AppDataDBHelper.SetBackupRecord(backupRecord);

                            returnValue = true;
                        }
                        else
                        {
                            _AppLogger.Error("Temp Word, SaveAs failed: " + message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "SaveAs failed.");
            }

            return returnValue;
        }


        /// <summary>
        /// Removes leading spaces from each paragraph in the active document.
        /// This code iterates through each paragraph in the document, checks if it has any leading spaces,
        /// and deletes them one character at a time.
        /// </summary>
        private void RemoveLeadingSpaces()
        {
            try
            {
                var activeDocument = _thisWordApp.ActiveDocument;
                if (activeDocument == null)
                    return;

                foreach (Paragraph paragraph in activeDocument.Paragraphs)
                {
                    Range paragraphRange = paragraph.Range;

                    // Paragraphs that are empty or hold only whitespace are skipped, so their
                    // spaces are left as they are.
                    if (!string.IsNullOrEmpty(paragraphRange.Text?.Trim()))
                    {
                        // s is the fixed offset of the paragraph's first character and e its end.
                        // e bounds the loop, so it cannot run past the paragraph.
                        int s = paragraphRange.Start;
                        int e = s + paragraphRange.Text.Length;
                        // A one-character range at s is tested. After each Delete the following
                        // text slides back to s, so the same offset is read again. For "  abc\r"
                        // the loop deletes two spaces, then sees 'a' and stops, and e drops from
                        // s+6 to s+4.
                        Range r = activeDocument.Range(s, s + 1);
                        while (s < e && r != null && r.Text?.Length > 0 && char.IsWhiteSpace(r.Text[0]))
                        {
                            r = activeDocument.Range(s, s + 1);
                            r.Delete();
                            e--;
                            r = activeDocument.Range(s, s + 1);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "remove leading spaces using find and replace failed");
            }
        }


        #region SetTextAtPosition

        /// <summary>
        /// Deletes text at a given position within a paragraph range.
        /// </summary>
        /// <param name="paragraphRange">Range of paragraph.</param>
        /// <param name="position">Starting position to delete.</param>
        /// <param name="length">Length of text to delete.</param>
        /// <returns>True if deletion is successful, otherwise false.</returns>
        public (bool isSuccessful, Range newRange) DeleteTextAtPosition(Range paragraphRange, int position, int length)
        {
            bool isSuccessful = false;
            Range newRange = null;
            try
            {
                // Position is a 0-based offset from the paragraph start, and the span must end
                // within Range.Text, which includes the paragraph mark. For "abcdef\r" (length 7),
                // position 2 with length 3 removes "cde", while position 5 with length 3 is
                // rejected and logged.
                if (position >= 0 && position + length <= paragraphRange.Text.Length)
                {
                    // Duplicate gives a separate range, so SetRange moves only the copy and the
                    // caller's paragraphRange keeps its own bounds.
                    Range deleteRange = paragraphRange.Duplicate;
                    deleteRange.SetRange(paragraphRange.Start + position,
                                         paragraphRange.Start + position + length);
                    // Assigning an empty string deletes the span, and Word shrinks ranges that
                    // contain it. In the example above, paragraphRange now ends three characters
                    // earlier.
                    deleteRange.Text = string.Empty;
                    isSuccessful = true;

                    // The returned range is a copy of the paragraph range taken after the
                    // deletion, so it already covers the shortened text.
                    newRange = paragraphRange.Duplicate;
                }
                else
                {
                    _AppLogger.Error($"delete text out of range, position: {position}, length: {length}.");
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "delete text at position failed");
            }

            return (isSuccessful, newRange);
        }

        /// <summary>
        /// Inserts text at a given position within a paragraph range.
        /// </summary>
        /// <param name="paragraphRange">Range of paragraph.</param>
        /// <param name="position">Position to insert text.</param>
        /// <param name="textToInsert">Text to insert.</param>
        /// <returns>True if insertion is successful, otherwise false.</returns>
        private (bool isSuccessful, Range newRange) InsertTextAtPosition(Range paragraphRange, int position, string textToInsert)
        {
            bool isSuccessful = false;
            Range newRange = null;
            try
            {
                // Offsets from 0 up to and including Text.Length pass this check; for "ab\r" that
                // is 0 to 3.
                if (position >= 0 && position <= paragraphRange.Text.Length)
                {
                    Range insertRange = paragraphRange.Duplicate;
                    // Position is a 0-based offset from the paragraph start, as in
                    // DeleteTextAtPosition.
                    if (insertRange.Characters.Count >= position)
                    {
                        // A collapsed range at the offset receives the text, so it is inserted
                        // before the character there.
                        insertRange.SetRange(paragraphRange.Start + position, paragraphRange.Start + position);
                        insertRange.Text = textToInsert;
                        isSuccessful = true;
                    }
                }
                else
                {
                    // The log reuses the length label for the length of the text being inserted.
                    _AppLogger.Error($"insert text out of range, position: {position}, length: {textToInsert.Length}.");
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "insert text at position failed");
            }

            return (isSuccessful, newRange);
        }

        /// <summary>
        /// 用新的文本替换段落文本指定位置的旧文本
        /// Replaces text at a given position within a paragraph range.
        /// </summary>
        /// <param name="paragraphRange">段落范围/Range of paragraph.</param>
        /// <param name="position">替换文本起始位置/Position to start replacing text.</param>
        /// <param name="oldText">要被替换的旧文本/Text to be replaced.</param>
        /// <param name="newText">替换为新文本/Text to replace with.</param>
        /// <returns>如果替换成功则为True，否则为False/True if replacement is successful, otherwise false.</returns>
        private (bool isSuccessful, Range newRange) ReplaceTextAtPosition(Range paragraphRange, int position, string oldText, string newText)
        {
            bool isSuccessful = false;
            Range newRange = null;
            try
            {
                // Only the start offset is checked here; whether oldText's length still fits is
                // checked inside against Characters.Count.
                if (position >= 0 && position <= paragraphRange.Text.Length)
                {
                    // Only the length of oldText is used, and the characters at the offset are
                    // replaced without being compared with it. For "abcdef\r" with position 1,
                    // oldText "bc" and newText "XYZ", the paragraph becomes "aXYZdef\r".
                    int length = oldText.Length;
                    Range replaceRange = paragraphRange.Duplicate;
                    // The span of oldText's length from position is replaced by newText; the
                    // length check makes sure oldText fits from that point.
                    if (replaceRange.Characters.Count >= position + length)
                    {
                        replaceRange.SetRange(paragraphRange.Start + position, paragraphRange.Start + position + length);
                        replaceRange.Text = newText;
                        // Unlike DeleteTextAtPosition, this returns the caller's own range object
                        // rather than a copy, so both references point at one range.
                        newRange = paragraphRange;
                        isSuccessful = true;
                    }
                }
                else
                {
                    _AppLogger.Error($"insert text out of range, position: {position}, length: {oldText.Length}.");
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "insert text at position failed");
            }

            return (isSuccessful, newRange);
        }

        #endregion

        #region DocumentOutline
        public TreeOutlineNode GetDocumentOutline(Microsoft.Office.Interop.Word.Document doc)
        {
            // The synthetic root at level 0 anchors the tree. Only levels 1 to 9 are pushed, so
            // the pop loop below always stops at the root and never empties the stack.
            TreeOutlineNode root = new TreeOutlineNode
            {
                Title = "Root",
                Level = 0,
                ParagraphIndex = 0,
                Children = new List<TreeOutlineNode>()
            };

            // The stack holds the chain from the root down to the most recent heading, so its top
            // is the deepest heading still open.
            Stack<TreeOutlineNode> stack = new Stack<TreeOutlineNode>();
            stack.Push(root);

            int index = 0;
            foreach (Microsoft.Office.Interop.Word.Paragraph paragraph in doc.Paragraphs)
            {
                // index is 1-based and counts every paragraph, empty ones included, so
                // ParagraphIndex here matches Paragraphs[index] in Word. This differs from the
                // 0-based, non-empty-only index of the two flat readers below.
                index++;
                var paraRange = paragraph.Range;

                var level = (int)paraRange.ParagraphFormat.OutlineLevel;
                if (level >= 1 && level <= 9)//从1开始，0表示正文，9为列表
                {
                    TreeOutlineNode node = new TreeOutlineNode
                    {
                        Title = paraRange.Text.Trim(), // Get the text of the paragraph
                        Level = level,
                        ParagraphIndex = index
                    };

                    // Headings at the same or a deeper level than the new one are closed. For
                    // levels 1, 2, 2, 1, the first 2 becomes a child of the first 1. The second 2
                    // pops its sibling and joins the same parent, and the final 1 pops back to the
                    // root.
                    while (stack.Peek().Level >= level)
                    {
                        stack.Pop();
                    }

                    var parent = stack.Peek();
                    parent.Children.Add(node);
                    stack.Push(node);
                }
            }
            return root;
        }

        public List<DocListFormatItemDefine> GetParagraphsListFormatItems()
        {
            var formatItems = new List<DocListFormatItemDefine>();

            try
            {
                // The document comes from Globals.ThisAddIn rather than _thisWordApp. A missing
                // document yields null, while an exception yields whatever items were collected
                // before it, so callers must handle both.
                Document currentDoc = Globals.ThisAddIn.Application?.ActiveDocument;

                if (currentDoc == null)
                    return null;

                // index is 0-based and counts only paragraphs with visible text, so blank
                // paragraphs do not shift the numbering. It advances for every such paragraph, in
                // a list or not.
                int index = 0;
                foreach (Word.Paragraph paragraph in currentDoc.Paragraphs)
                {
                    if (!string.IsNullOrEmpty(paragraph.Range.Text.Trim()))
                    {
                        Word.Range paraRange = paragraph.Range;

                        // A non-null ListFormat.List marks a paragraph that belongs to a Word
                        // list; only those are collected.
                        if (paraRange.ListFormat.List != null)
                        {
                            formatItems.Add(new DocListFormatItemDefine
                            {
                                Title = paraRange.Text.Trim(), // Get the text of the paragraph
                                ParagraphIndex = index
                            });
                        }
                        index++;
                    }
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "get flat document outline failed.");
            }

            return formatItems;
        }

        public List<DocFlatOutlineNode> GetFlatDocumentOutline()
        {
            var flatDocOutlineNodes = new List<DocFlatOutlineNode>();

            try
            {
                // This uses the same document source, null result and index scheme as
                // GetParagraphsListFormatItems. A heading's ParagraphIndex here and a list item's
                // index there therefore count the same non-empty paragraphs.
                Document currentDoc = Globals.ThisAddIn.Application?.ActiveDocument;

                if (currentDoc == null)
                    return null;

                flatDocOutlineNodes = new List<DocFlatOutlineNode>();
                int index = 0;
                foreach (Word.Paragraph paragraph in currentDoc.Paragraphs)
                {
                    if (!string.IsNullOrEmpty(paragraph.Range.Text.Trim()))
                    {
                        Word.Range paraRange = paragraph.Range;
                        var level = (int)paraRange.ParagraphFormat.OutlineLevel;
                        if (level >= 1 && level <= 9)//从1开始，0表示正文，9为列表
                        {
                            DocFlatOutlineNode node = new DocFlatOutlineNode
                            {
                                Title = paraRange.Text.Trim(), // Get the text of the paragraph
                                Level = level,
                                ParagraphIndex = index
                            };
                            flatDocOutlineNodes.Add(node);
                        }
                        // The counter moves for every non-empty paragraph, so body text between
                        // headings still advances it. For a level-1 title, a body paragraph and a
                        // level-2 section, the two nodes get indexes 0 and 2.
                        index++;
                    }
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "get flat document outline failed.");
            }

            return flatDocOutlineNodes;
        }

        public bool ShowNavigationPane(bool show)
        {
            bool returnValue = false;

            try
            {
                // DocumentMap toggles the navigation pane on the active window; with no active
                // window nothing changes.
                if (_thisWordApp?.ActiveWindow != null)
                {
                    _thisWordApp.ActiveWindow.DocumentMap = show;
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "show navigation pane failed.");
            }

            return returnValue;
        }
        #endregion

        #region SetFontAlignment

        /// <summary>
        /// millimeters to points
        /// </summary>
        /// <param name="millimeters"></param>
        /// <returns></returns>
        private static float MillimetersToPoints(float millimeters)
        {
            // One millimetre is 72/25.4, about 2.835 points, so 10 mm becomes 28.35 pt and a 37 mm
            // margin becomes 104.9 pt.
            return millimeters * 2.835f;
        }

        public bool SetDocumentGrid22x28(Word.Document doc, bool enable)
        {
            bool returnValue = false;

            try
            {
                if (doc != null)
                {
                    // Enabling sets a grid of 28 characters per line by 22 lines per page and
                    // switches to the full character grid so both counts apply.
                    if (enable)
                    {
                        doc.PageSetup.CharsLine = 28;
                        doc.PageSetup.LinesPage = 22;
                        doc.PageSetup.LayoutMode = Word.WdLayoutMode.wdLayoutModeGrid;
                    }
                    else
                    {
                        // Disabling leaves CharsLine as it was, sets 44 lines per page and falls
                        // back to a line-only grid.
                        doc.PageSetup.LinesPage = 44;
                        doc.PageSetup.LayoutMode = Word.WdLayoutMode.wdLayoutModeLineGrid;
                    }

                    returnValue = true;
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "set document grid rows and columns failed.");
            }
            return returnValue;
        }

        /// <summary>
        /// Places the signature picture at the date paragraph found through the layout data, or at
        /// the last non-empty paragraph when no date row is flagged.
        /// </summary>
        public bool SetDocumentSignature(Word.Document doc, Dictionary<int, DocumentLayoutDataInfo> layoutDataInfo, SignatureInfo SignatureInfo)
        {
            bool returnValue = false;

            try
            {
                // A disabled signature returns false quietly, without a log entry.
                if (!SignatureInfo.Enabled)
                {
                    return false;
                }

                if (!File.Exists(SignatureInfo.ImagePath))
                {
                    _AppLogger.Error($"signature image file not exists.");
                    return false;
                }

                // find the date paragraph index
                int startIndex = -1;

                // The first entry flagged as the date row in enumeration order wins, and its key
                // is used directly as a 1-based Word paragraph index below.
                foreach (var item in layoutDataInfo)
                {
                    if (item.Value.LayoutData.IsDateRow)
                    {
                        startIndex = item.Key;
                        break;
                    }
                }

                // Without a date row, the search runs from the end of the document to the last
                // paragraph that has visible text.
                if (startIndex == -1)
                {
                    //get last not empty paragraph index
                    for (int i = doc.Paragraphs.Count; i >= 1; i--)
                    {
                        if (!string.IsNullOrEmpty(doc.Paragraphs[i].Range.Text.Trim()))
                        {
                            startIndex = i;
                            break;
                        }
                    }
                }

                if (startIndex == -1)
                {
                    _AppLogger.Error($"date paragraph not found.");
                    return false;
                }

                // find the first not empty paragraph at or before startIndex
                int dateParagraphIndex = -1;
                // From the chosen index the search walks backwards to the nearest non-empty
                // paragraph, so a blank date row still anchors to the text above it. If key 8 is
                // the date row and paragraph 8 is empty but paragraph 7 has text, the picture
                // anchors to paragraph 7.
                for (int i = startIndex; i >= 1; i--)
                {
                    if (!string.IsNullOrEmpty(doc.Paragraphs[i].Range.Text.Trim()))
                    {
                        dateParagraphIndex = i;
                        break;
                    }
                }

                if (dateParagraphIndex == -1)
                {
                    _AppLogger.Error($"signature start paragraph not found.");
                    return false;
                }

                // The whole paragraph range becomes the anchor, so the picture moves with that
                // paragraph.
                Range signatureAfterRange = doc.Paragraphs[dateParagraphIndex].Range;

                returnValue = SetSignatureImage(doc, signatureAfterRange, SignatureInfo);
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "set document signature failed.");
            }
            return returnValue;
        }

        /// <summary>
        /// Overload for callers that already hold the date range. It skips the paragraph search and
        /// checks only the range, the enabled flag and the image file before drawing.
        /// </summary>
        public bool SetDocumentSignature(Word.Document doc, Word.Range dateRange, SignatureInfo signatureInfo)
        {
            bool returnValue = false;

            try
            {
                if(dateRange == null)
                {
                    return false;
                }

                if (!signatureInfo.Enabled)
                {
                    return false;
                }

                if (!File.Exists(signatureInfo.ImagePath))
                {
                    _AppLogger.Error($"signature image file not exists.");
                    return false;
                }

                returnValue = SetSignatureImage(doc, dateRange, signatureInfo);
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "set document signature failed.");
            }

            return returnValue;

        }       

        public bool SetDocumentRedLine(Word.Document doc, Dictionary<int, DocumentLayoutDataInfo> layoutDataInfo, RedLinesInfo redLinesInfo)
        {
            bool returnValue = false;
            try
            {
                if(doc == null || redLinesInfo == null)
                {
                    _AppLogger.Error($"doc or redLinesInfo is null.");
                    return false;
                }

                // Both helpers run even if the first fails, and the call reports success when
                // either returns true. A disabled part returns true, so one disabled part is
                // enough for a true result here.
                bool rc1 = SetDocumentRedLineHeader(doc, layoutDataInfo, redLinesInfo);
                bool rc2 = SetDocumentRedLineFooter(doc, layoutDataInfo, redLinesInfo);

                returnValue = rc1 || rc2;
            }
            catch (Exception ex)
            {

                _AppLogger.Error(ex, "set document red line failed.");
            }

            return returnValue;
        }

        public bool SetDocumentRedLineHeader(Word.Document doc, Dictionary<int, DocumentLayoutDataInfo> layoutDataInfo, RedLinesInfo redLinesInfo)
        {
            // A disabled header counts as done and returns true without drawing.
            if (redLinesInfo.Header.Enabled)
            {
                // find the main title paragraph index
                int startIndex = -1;
                // The first main-title row decides the anchor: startIndex is one past its key, and
                // startParagraphIndex adds one more. A title at key 3 therefore anchors the line
                // to paragraph 5.
                foreach (var item in layoutDataInfo)
                {
                    if (item.Value.LayoutData.IsMainTitleRow)
                    {
                        startIndex = item.Key + 1;
                        break;
                    }
                }

                // Without a main title, any document with at least two paragraphs falls back to
                // startIndex 1, which puts the line at paragraph 2.
                if (startIndex == -1)
                {
                    if(doc.Paragraphs.Count < 2)
                    {
                        _AppLogger.Error($"main title paragraph not found.");
                        return false;
                    }
                    else
                    {
                        startIndex = 1;
                    }
                }

                if(startIndex == -1)
                {
                    _AppLogger.Error($"main title paragraph not found.");
                    return false;
                }

                int startParagraphIndex = startIndex + 1;

                // The anchor must be a paragraph before the last one; at or past the final
                // paragraph, no line is drawn and false is returned. With five paragraphs and a
                // title at key 3, index 5 fails this check.
                if (startParagraphIndex >= doc.Paragraphs.Count)
                {
                    return false;
                }

                return SetHeadFooterRedLine(doc, doc.Paragraphs[startParagraphIndex], redLinesInfo.Header);
            }

            return true;
        }

        public bool SetDocumentRedLineFooter(Word.Document doc, Dictionary<int, DocumentLayoutDataInfo> layoutDataInfo, RedLinesInfo redLinesInfo)
        { 
            
            if (redLinesInfo.Footer.Enabled)
            {
                // The footer line is tied to the last paragraph and needs at least two paragraphs
                // in the document.
                if (doc.Paragraphs.Count < 2)
                {
                    _AppLogger.Error($"footer red line not set, document has less than 2 paragraphs.");
                    return false;
                }

                return SetHeadFooterRedLine(doc, doc.Paragraphs[doc.Paragraphs.Count], redLinesInfo.Footer);
            }

            return true;
        }

        /// <summary>
        /// Draws one horizontal line across the text width just above the given paragraph; both the
        /// header and the footer paths use it.
        /// </summary>
        public bool SetHeadFooterRedLine(Word.Document doc, Word.Paragraph startParagraph, RedLineDef redLineDef)
        {
            bool returnValue = false;
            try
            {
                if(startParagraph == null || redLineDef == null || !redLineDef.Enabled)
                {
                    _AppLogger.Error("Invalid parameters or red line is not enabled.");
                    return false;
                }

                // The paragraph's top is read in points from the page's top edge. The line is laid
                // out in the same unit, starting at the left margin and spanning the text width.
                float startParagraphTop = Convert.ToSingle(startParagraph.Range.get_Information(WdInformation.wdVerticalPositionRelativeToPage));
                float pageLeft = doc.PageSetup.LeftMargin;
                float pageReallyWidth = doc.PageSetup.PageWidth - doc.PageSetup.LeftMargin - doc.PageSetup.RightMargin;

                // The line is raised above the paragraph top by its own thickness. On a page 595.3
                // pt wide with 90 pt side margins, it spans 415.3 pt starting at x = 90.
                float redLineTop =  startParagraphTop - redLineDef.Thickness;
                float redLineWidth = pageReallyWidth;

                // Start and end share the same y, so the shape is a horizontal line, anchored to
                // the paragraph's range.
                Word.Shape redline = doc.Shapes.AddLine(
                    pageLeft,
                    redLineTop,
                    pageLeft + redLineWidth,
                    redLineTop,
                    startParagraph.Range);


                redline.Line.Visible = MsoTriState.msoTrue;
                // The colour arrives as an HTML string such as "#FF0000" and is parsed by
                // ColorTranslator before conversion to Word's RGB value.
                redline.Line.ForeColor.RGB = ConvertColorToWordRGB(ColorTranslator.FromHtml(redLineDef.Color));
                redline.Line.Weight = redLineDef.Thickness;

                // Style names are matched case-insensitively. "dotted" maps to a dashed line,
                // "dashed" to dash-dot, and any other value, including an empty one, to solid.
                switch (redLineDef.LineStyle.ToLower())
                {
                    case "dotted":
                        redline.Line.DashStyle = MsoLineDashStyle.msoLineDash;
                        break;
                    case "dashed":
                        redline.Line.DashStyle = MsoLineDashStyle.msoLineDashDot;
                        break;
                    default:
                        redline.Line.DashStyle = MsoLineDashStyle.msoLineSolid;
                        break;
                }

                // Sending the line to the back keeps it behind the document text.
                redline.ZOrder(MsoZOrderCmd.msoSendToBack);
                returnValue = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "Failed to insert red line.");
            }

            return returnValue;
        }

        /// <summary>
        /// Adds the signature image anchored to the given range, sized from millimetres, placed
        /// near the right end of the text width and set behind the text.
        /// </summary>
        public bool SetSignatureImage(Word.Document doc, Word.Range range, SignatureInfo SignatureInfo)
        {
            bool returnValue = false;
            try
            {
                if(range == null || SignatureInfo == null)
                {
                    _AppLogger.Error($"range or SignatureInfo is null.");
                    return false;
                }

                if (!SignatureInfo.Enabled)
                {
                    return false;
                }

                if (!File.Exists(SignatureInfo.ImagePath))
                {
                    _AppLogger.Error($"signature image file not exists.");
                    return false;
                }

                // The picture is embedded rather than linked, so the document keeps showing it if
                // the image file later changes or disappears.
                Word.Shape shape = doc.Shapes.AddPicture(
                    SignatureInfo.ImagePath,
                    LinkToFile: false,
                    SaveWithDocument: true,
                    Anchor: range);

                {
                    shape.LockAspectRatio = MsoTriState.msoTrue;// 锁定宽高比
                    // Width and height come in millimetres; 40 mm by 20 mm becomes 113.4 by 56.7
                    // points.
                    shape.Width = MillimetersToPoints(SignatureInfo.Width);
                    shape.Height = MillimetersToPoints(SignatureInfo.Height);
                    // With these settings, Left below is measured from the column's left edge and
                    // Top from the anchor paragraph's top.
                    shape.RelativeVerticalPosition = WdRelativeVerticalPosition.wdRelativeVerticalPositionParagraph;
                    shape.RelativeHorizontalPosition = WdRelativeHorizontalPosition.wdRelativeHorizontalPositionColumn;

                    float pageWidth = doc.PageSetup.PageWidth;
                    float pageHeight = doc.PageSetup.PageHeight;
                    float marginLeft = doc.PageSetup.LeftMargin;
                    float marginRight = doc.PageSetup.RightMargin;
                    float marginTop = doc.PageSetup.TopMargin;
                    float marginBottom = doc.PageSetup.BottomMargin;
                    float pageReallyWidth = pageWidth - marginLeft - marginRight;

                    // The picture's right edge sits 30 pt in from the right end of the text width.
                    // With a 415.3 pt text width and a 113.4 pt wide picture, Left is 271.9 pt.
                    float leftPosition = pageReallyWidth - shape.Width - 30;
                    // A negative Top of one third of the height lifts the picture so it overlaps
                    // the anchor paragraph's line; for 56.7 pt the offset is -18.9 pt.
                    float topPosition = shape.Height / 3;

                    shape.Left = leftPosition;// 距离左边距的距离
                    shape.Top = -topPosition;// 距离上边距的距离

                    shape.WrapFormat.Type = WdWrapType.wdWrapBehind; // 设置文本环绕方式为浮于文字下方
                    shape.PictureFormat.TransparentBackground = MsoTriState.msoTrue; // 设置背景为透明

                    // White is made the transparent colour, so a white image background lets the
                    // text beneath show through.
                    shape.PictureFormat.TransparencyColor = System.Drawing.Color.White.ToArgb();
                }

                returnValue = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "set signature image failed.");
            }

            return returnValue;
        }

        public bool SetDocumentMargin(Word.Document doc, TemplateMargin margin)
        {
            bool returnValue = false;

            try
            {
                if (doc != null)
                {
                    // Each margin is given in millimetres and converted; a null margin throws into
                    // the catch and returns false.
                    doc.PageSetup.TopMargin = MillimetersToPoints(margin.Top);
                    doc.PageSetup.BottomMargin = MillimetersToPoints(margin.Bottom);
                    doc.PageSetup.LeftMargin = MillimetersToPoints(margin.Left);
                    doc.PageSetup.RightMargin = MillimetersToPoints(margin.Right);

                    returnValue = true;
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "set document margin failed.");
            }
            return returnValue;
        }

        public bool SetRangeFontFamily(Range range, string fontName)
        {
            bool returnValue = false;

            try
            {
                if (range != null)
                {
                    range.Font.Name = fontName;
                    returnValue = true;
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "set range font failed.");
            }

            return returnValue;
        }

        public bool SetRangeEnglishAndDigitFontName(Range inRange, string fontName)
        {
            // 设置查找和替换选项
            bool returnValue = false;

            try
            {
                // The search works on a copy, so moving its start does not change the caller's
                // range.
                var range = inRange.Duplicate;
                if (range != null)
                {
                    // The pattern takes runs of ASCII letters only; for "报告ABC和DEF" the matches
                    // are "ABC" and "DEF", in text order.
                    string pattern = @"[A-Za-z]+";

                    MatchCollection matches = System.Text.RegularExpressions.Regex.Matches(range.Text, pattern);

                    // 遍历匹配到的英文文本并设置字体。
                    foreach (System.Text.RegularExpressions.Match match in matches)
                    {
                        // Each match is looked up with Find from the current start. On success
                        // Find redefines range to the found text, which gets the font, and the
                        // start then moves to its end so the next match is searched after it.
                        range.Find.Text = match.Value;
                        range.Find.Forward = true;
                        range.Find.Wrap = WdFindWrap.wdFindContinue;
                        range.Find.Format = false;
                        range.Find.MatchCase = false;
                        range.Find.MatchWholeWord = false;
                        range.Find.Execute();
                        // If a match is not found, the range is left as it was and the next match
                        // is searched from the same start.
                        if (range.Find.Found)
                        {
                            range.Font.Name = fontName;
                            range.Start = range.End;
                        }

                    }

                    returnValue = true;
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "set range english and digit font failed.");
            }

            return returnValue;
        }

        public bool SetRangeFontSize(Range range, float fontSize)
        {
            bool returnValue = false;
            try
            {
                if (range != null)
                {
                    range.Font.Size = fontSize;
                    returnValue = true;
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "set range font size failed.");
            }

            return returnValue;

        }

        public bool SetRangeFontWdColor(Range range, string htmlHexColor)
        {
            bool returnValue = false;
            try
            {

                
                if (range != null)
                {
                    // A black colour returns true without touching the range, so the text keeps
                    // whatever colour it already has.
                    if (htmlHexColor.ToLower() == "#000000")
                    {
                        return true;
                    }

                    range.Font.Color = HexToWdColor(htmlHexColor);

                    returnValue = true;
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "set range font color failed.");
            }

            return returnValue;
        }

        public bool SetRangeFontBoldItalicUnderline(Range range, bool bold, bool italic, bool underline)
        {
            bool returnValue = false;
            try
            {
                // All three properties are written on every call, so passing false clears bold,
                // italics or underlining already on the range.
                var iBold = bold ? 1 : 0;
                var iItalic = italic ? 1 : 0;
                WdUnderline iUnderline = underline ? WdUnderline.wdUnderlineSingle : WdUnderline.wdUnderlineNone;

                if (range != null)
                {
                    range.Font.Bold = iBold;
                    range.Font.Italic = iItalic;
                    range.Font.Underline = iUnderline;

                    returnValue = true;
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "set range font bold italic underline failed.");
            }
            return returnValue;
        }

        public bool SetParagraphAlignment(Word.Range range, string alignText)
        {
            bool returnValue = false;
            try
            {
                if (range != null)
                {
                    Word.WdParagraphAlignment paragraphAlignment = Word.WdParagraphAlignment.wdAlignParagraphLeft;
                    // Matching is exact and case-sensitive; any other string, such as "Center" or
                    // null, keeps the left alignment.
                    switch (alignText)
                    {
                        case "left":
                            paragraphAlignment = Word.WdParagraphAlignment.wdAlignParagraphLeft;
                            break;
                        case "center":
                            paragraphAlignment = Word.WdParagraphAlignment.wdAlignParagraphCenter;
                            break;
                        case "right":
                            paragraphAlignment = Word.WdParagraphAlignment.wdAlignParagraphRight;
                            break;
                        case "justify":
                            paragraphAlignment = Word.WdParagraphAlignment.wdAlignParagraphJustify;
                            break;
                        default:
                            break;
                    }
                    range.ParagraphFormat.Alignment = paragraphAlignment;

                    returnValue = true;
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "set paragraph alignment failed.");
            }

            return returnValue;
        }

        public bool SetParagraphLeftIndentByCharsCount(Range range, float leftCharsIndent)
        {
            bool returnValue = false;

            try
            {
                if (range != null)
                {
                    // The indent is in character units rather than points, so 2 means the width of
                    // two characters.
                    range.ParagraphFormat.CharacterUnitLeftIndent = leftCharsIndent;
                    returnValue = true;
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "set paragraph left indent failed.");
            }

            return returnValue;
        }

        public bool SetParagraphRightIndentByCharsCount(Range range, float rightCharsIndent)
        {
            bool returnValue = false;

            try
            {
                if (range != null)
                {
                    range.ParagraphFormat.CharacterUnitRightIndent = rightCharsIndent;
                    returnValue = true;
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "set paragraph right indent failed.");
            }

            return returnValue;
        }

        public bool SetParagraphFirstLineIndentByCharsCount(Range range, float firstLineCharsIndent)
        {
            bool returnValue = false;

            try
            {
                if (range != null)
                {
                    range.ParagraphFormat.CharacterUnitFirstLineIndent = firstLineCharsIndent;
                    returnValue = true;
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "set paragraph first line indent failed.");
            }

            return returnValue;
        }

        public bool SetParagraphLineSpacing(Range range, int row_height_type, float lineSpace)
        {
            bool returnValue = false;
            try
            {
                if (range != null)
                {
                    // Codes 0, 1 and 2 select single, 1.5 and double spacing and ignore lineSpace.
                    // Code 5 is multiple, code 3 is at-least, and every other code, 4 included, is
                    // exact spacing; these last three use lineSpace.
                    switch (row_height_type)
                    {
                        case 0:
                            range.ParagraphFormat.LineSpacingRule = WdLineSpacing.wdLineSpaceSingle;
                            break;

                        case 1:
                            range.ParagraphFormat.LineSpacingRule = WdLineSpacing.wdLineSpace1pt5;
                            break;

                        case 2:
                            range.ParagraphFormat.LineSpacingRule = WdLineSpacing.wdLineSpaceDouble;
                            break;

                        case 5:
                            range.ParagraphFormat.LineSpacingRule = WdLineSpacing.wdLineSpaceMultiple;
                            range.ParagraphFormat.LineSpacing = lineSpace;
                            break;

                        case 3:
                            range.ParagraphFormat.LineSpacingRule = WdLineSpacing.wdLineSpaceAtLeast;
                            range.ParagraphFormat.LineSpacing = lineSpace;
                            break;

                        default:
                            range.ParagraphFormat.LineSpacingRule = WdLineSpacing.wdLineSpaceExactly;
                            range.ParagraphFormat.LineSpacing = lineSpace;
                            break;
                    }

                    returnValue = true;
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "set paragraph line spacing failed.");
            }

            return returnValue;
        }

        #endregion
    }
}
