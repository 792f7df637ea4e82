/*
 * Runs generated VBA inside the active Word document and extracts the document's text for other
 * code to use. ExecuteVbaMacroCode checks the document and its VBA project, then swaps code into
 * the ThisDocument module: it removes code left by an earlier run, comments out the user's code
 * and inserts the new procedures. It runs the entry macro while a background task watches the VBA
 * editor for errors, and restores the module in a finally block, with all of it wrapped in one
 * custom undo record. InvokeVbaMacroCode first makes sure VBA access is trusted, then delegates to
 * ExecuteVbaMacroCode. GetWordSelectionPlainText picks a text source by selection type (the whole
 * text, the whole text with list labels, the selected paragraphs, or the text outside tables) and
 * then applies minimum and maximum length rules. The shared state is the Word application, the
 * logger, the macro helper and a cached VBE window title.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Office.Interop.Word;
using Microsoft.Vbe.Interop;
using CyroTra;
using Serilog;
using PellaRia.Properties;
using Word = Microsoft.Office.Interop.Word;
using Application = Microsoft.Office.Interop.Word.Application;
using Table = Microsoft.Office.Interop.Word.Table;
using Task = System.Threading.Tasks.Task;


namespace PellaRia
{
    public partial class WordFunctions
    {
       /// <summary>
        /// the commands for vba function call purpose
        /// </summary>
        public FuncCallResultModel ExecuteVbaMacroCode(RespMacroCodesModel vbaCodeModel)
        {
            // The result starts as UnProcessed and keeps that code if an exception is caught
            // below, so a crash can be told apart from a rejected precondition, which always sets
            // its own code and tip.
            FuncCallResultModel result = new() { Code = RespErrorCode.UnProcessed };
            bool userMacroCodeCommentedOut = false;
            VBComponent thisDocument = null;
            // Every change the macro makes is grouped into one custom undo record, so one undo
            // reverts the whole run; EndCustomRecord in the finally block closes the record on
            // every path, early returns included.
            var undoRecord = _thisWordApp.UndoRecord;
            undoRecord.StartCustomRecord("Office undo something");
            try
            {
                Document activeDoc = Globals.ThisAddIn.Application.ActiveDocument;
                if (activeDoc == null)
                {
                    _AppLogger.Information("no opened document, can not execute function call.");
                    result.Code= RespErrorCode.NeedToOpenFileType;
                    result.Message = Resources.NoDocumentOpenedTip;
                    return result;
                }
                // Only protection that allows just form fields or just comments is rejected here;
                // other protection types go on to the read-only and VBA project checks.
                if (activeDoc.ProtectionType == WdProtectionType.wdAllowOnlyFormFields || activeDoc.ProtectionType == WdProtectionType.wdAllowOnlyComments)
                {
                    _AppLogger.Information("document is protected, can not execute function call.");
                    result.Code= RespErrorCode.DocProtected;
                    result.Message = Resources.DocumentProtectedTip;
                    return result;
                }
                if (activeDoc.ReadOnly)
                {
                    _AppLogger.Information("document is readonly, can not execute function call.");
                    result.Code = RespErrorCode.DocReadonly;
                    result.Message = Resources.DocumentReadonlyTip;
                    return result;
                }

                // The generated code is placed in this VBA project, so a missing project or a
                // locked one ends the call with its own error code and tip text.
                VBProject vbProject = activeDoc.VBProject;

                if (vbProject == null)
                {
                    _AppLogger.Information("no vba project, can not execute function call.");
                    result.Code = RespErrorCode.NoVbaProject;
                    result.Message = Resources.NoVbaProjectTip;
                    return result;
                }
                if (vbProject.Protection == vbext_ProjectProtection.vbext_pp_locked)
                {
                    _AppLogger.Information("vba project is locked, can not execute function call.");
                    result.Code= RespErrorCode.VbaProjectLocked;
                    result.Message = Resources.VbaProjectLockedTip;
                    return result;
                }
                // Only the first entry of MacroCodes is used, and it holds every generated
                // procedure merged into one block.
                if (vbaCodeModel == null || vbaCodeModel?.MacroCodes?.Count<1)
                {
                    result.Code= RespErrorCode.RespMacroCodesEmpty;
                    result.Message = Resources.VbaCodeIsEmpty;
                    return result;
                }
                string mergedVBACode = vbaCodeModel.MacroCodes[0];

                thisDocument = vbProject.VBComponents.Item(@"ThisDocument");
                if (thisDocument == null)
                {
                    _AppLogger.Information("no thisDocument object, can not execute function call.");
                    result.Code = RespErrorCode.NoThisDocumentObject;
                    result.Message = Resources.NoThisDocumentObjectTip;
                    return result;
                }
                // Order matters: code left by an earlier run is removed first, then the user's own
                // ThisDocument code is commented out so it cannot clash with the inserted
                // procedures. The flag tells the finally block whether to restore the user's code.
                _MacrosCallingMgr.CleanPreviousOfficeAIMacroCode(thisDocument);
                userMacroCodeCommentedOut = _MacrosCallingMgr.CommentUserMacroCode(thisDocument);

                if (_MacrosCallingMgr.InsertOfficeAIMacroCode(thisDocument, mergedVBACode))
                {
                    var cts = new CancellationTokenSource();

                    // The VBE main window caption is read once and cached in _VbeWindowTitle,
                    // keeping the trimmed text before the first '-', so a caption 'A - B' caches
                    // 'A'; the window is also resized to 200 by 100 on that first run only.
                    if (string.IsNullOrEmpty(_VbeWindowTitle))
                    {
                        _VbeWindowTitle = _thisWordApp.VBE.MainWindow.Caption.Split('-')[0].Trim();
                        _thisWordApp.VBE.MainWindow.Width = 200;
                        _thisWordApp.VBE.MainWindow.Height = 100;
                    }
                    string WindowTitle = _VbeWindowTitle;
                    // The error watcher gets the cached title and a cancellation token and runs on
                    // a pool thread, because Application.Run below blocks this thread until the
                    // macro returns; its boolean result says whether it dealt with a VBA error
                    // during the run.
                    var vbaExceptionProcess = Task.Run(() => { return _MacrosCallingMgr.HandleVbaCompileException(_thisWordApp.VBE, cts.Token, WindowTitle); });

                    // The macro is called by its qualified name, so a MainFunctionName of Main
                    // becomes the call ThisDocument.Main.
                    activeDoc.Application.Run($"ThisDocument.{vbaCodeModel.MainFunctionName}");

                    // Cancelling and then waiting makes sure the watcher has stopped before its
                    // result is read and before the finally block edits ThisDocument again.
                    cts.Cancel();
                    vbaExceptionProcess.Wait();
                    // A VBA error that the watcher handled still returns a failure code, with the
                    // Callback data type and ReportToServer set so the caller passes the failure
                    // upstream.
                    if (vbaExceptionProcess.Result)
                    {
                        _AppLogger.Information("invoke vba function call has error, but handle it successfully.");
                        result.Code = RespErrorCode.CanNotCompleteOperation;
                        result.DataType = EnumFuncCallResultDataType.Callback;
                        result.ReportToServer = true;
                        return result;
                    }
                    // When the model flags an asynchronous callback, the successful result is
                    // tagged as Callback data rather than as a plain message result.
                    if (vbaCodeModel.HasAsyncCallback)
                    {
                        result.DataType = EnumFuncCallResultDataType.Callback;
                    }
                }
                result.Code = RespErrorCode.Success;
                result.Message = Resources.CallFuncSuccessTip_VBAMacroCode;
                
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; the result then keeps UnProcessed, because every
                // code set before this point is followed by an early return.
                _AppLogger.Error(ex, "execute function call failed.");
                
            }
            finally
            {
                // Module cleanup runs only if ThisDocument was obtained: the inserted code is
                // removed, and the user's code is uncommented only if it was commented out above,
                // which leaves the module as it was before the call.
                undoRecord.EndCustomRecord();
                if(thisDocument != null)
                {
                    _MacrosCallingMgr.CleanPreviousOfficeAIMacroCode(thisDocument
                        );
                    if (userMacroCodeCommentedOut)
                    {
                        _MacrosCallingMgr.UnCommentUserMacroCode(thisDocument
                            );
                    }
                }
            }

          
            
            return result;
        }

        /// <summary>
        /// Holds the cached prefix of the VBE main window caption; it is filled on the first macro
        /// run and reused by later runs.
        /// </summary>
        private string _VbeWindowTitle { get; set; }

        /// <summary>
        /// Returns true only when ExecuteVbaMacroCode reports Success; callResult always carries
        /// the detailed code and message, including the outcomes of the trust setup.
        /// </summary>
        private bool InvokeVbaMacroCode(RespMacroCodesModel vbacodeModel, out FuncCallResultModel callResult)
        {
            bool? ok = false;
     
            callResult = new FuncCallResultModel() { Code = RespErrorCode.UnProcessed };

            try
            {
                // VBA project access must be trusted before any code is inserted; for hosts other
                // than Microsoft Office the version passed is the fixed string "12.0", and the
                // host name is passed alongside it.
                if (!Common.IsTrustVBA(_AppCtx.HostInfo.IsMicrosoftOffice ? _AppCtx.HostInfo.HostVersion : "12.0", _AppCtx.HostInfo.HostName))
                {
                    // An external helper applies the trust setting, then after a one-second pause
                    // the user is asked a yes/no question; Yes quits a Microsoft Office host and
                    // returns false with callResult still UnProcessed.
                    Common.ShellSetTrustVBAApp(_AppCtx.InstallPath);
                    System.Threading.Thread.Sleep(1000);
                    string caption = Resources.TrustVbaTitle;
                    if (MessageBox.Show(Resources.TrustVbaContent, caption, MessageBoxButtons.YesNo,MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        if (_AppCtx.HostInfo.IsMicrosoftOffice)
                        {
                            MyThisAddin.Application.Quit();
                        }
                        return false;
                    }
                    else
                    {
                        // Answering No leaves the host running and reports that it must be
                        // restarted before the macro can run.
                        callResult.Code= RespErrorCode.WpsVbaTrustNeedReboot;
                        callResult.Message = Resources.NeedRebootOffice;
                        return false;
                    }
                }
                callResult = ExecuteVbaMacroCode(vbacodeModel);
                if(callResult.Code == RespErrorCode.Success)
                {
                    // On success a non-empty Description from the model replaces the generic
                    // success message.
                    if(!string.IsNullOrEmpty(vbacodeModel.Description))
                    {
                        callResult.Message = vbacodeModel.Description;
                    }
                    ok = true;
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "execute function call failed");
            }
         
            return ok ?? false;
        }

      
        public event EventHandler<MacrosExecutedEventArgs> MacroFunctionExecuted;

        /// <summary>
        /// Performs every edit of the ThisDocument module and watches for VBA errors during a run;
        /// it is created once in the constructor and shared by every macro call.
        /// </summary>
        private readonly MacrosCalling _MacrosCallingMgr;

        /// <summary>
        /// Takes the logger and settings from the app context and binds to the running add-in's
        /// Word application; the helper managers used across the class are created before
        /// InitTextGenerationFunctionsVars runs.
        /// </summary>
        public WordFunctions(CyroTra.AppBaseCtx appCtx)
        {
            this._AppCtx = appCtx;
            this._IniOp = appCtx.IniOp;
            this._AppLogger = appCtx.AppLogger;
            MyThisAddin = Globals.ThisAddIn;
            _thisWordApp = MyThisAddin.Application;
            this.MyFunctionCalling = new FunctionCalling(appCtx);
            _MacrosCallingMgr = new MacrosCalling(appCtx);
            _DotsManager = new LayoutDotsManager(appCtx);
            _StylesManager = new LayoutStylesManager(appCtx);
            InitTextGenerationFunctionsVars();
        }

        /// <summary>
        /// Removes whitespace-only paragraphs from the start of the active document and then from
        /// its end; an empty paragraph's text is just '\r', which counts as whitespace.
        /// </summary>
        public void DeleteExtraParagraph()
        {
            try
            {
                Document curDoc = _thisWordApp.ActiveDocument;
                if (curDoc != null)
                {
                    int paragraphsCount = curDoc.Paragraphs.Count;
                    if (paragraphsCount < 1)
                    {
                        return;
                    }
                    Word.Paragraph firstParagraph = null;
                    firstParagraph = curDoc.Paragraphs.First;
                    // Each loop stops after the starting paragraph count plus one deletions, so it
                    // ends even when Delete leaves a paragraph in place, as happens with a
                    // document's final paragraph mark.
                    int loopCounter = 0;

                    while (firstParagraph != null && string.IsNullOrWhiteSpace(firstParagraph.Range.Text))
                    {
                        firstParagraph.Range.Delete();
                        firstParagraph = curDoc.Paragraphs.First;
                        loopCounter++;
                        if (loopCounter > paragraphsCount)
                        {
                            break;
                        }
                    }

                    // The same variable is reused for the trailing pass, which works like the
                    // leading pass but from the last paragraph.
                    firstParagraph = curDoc.Paragraphs.Last;
                    loopCounter = 0;
                    while (firstParagraph != null && string.IsNullOrWhiteSpace(firstParagraph.Range.Text))
                    {
                        firstParagraph.Range.Delete();
                        firstParagraph = curDoc.Paragraphs.Last;
                        loopCounter++;
                        if (loopCounter > paragraphsCount)
                        {
                            break;
                        }
                    }


                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "DeleteExtraParagraph error");
            }
        }

        /// <summary>
        /// Returns the full length together with at most maxLength leading characters; a
        /// 10-character text with maxLength 4 gives (10, its first four characters), and null or
        /// empty text gives (0, "").
        /// </summary>
        private static (int, string) GetThumbnailPrefixText(string text, int maxLength)
        {
            if (string.IsNullOrEmpty(text))
            {
                return (0, "");
            }
            int fullTextLength = text.Length;
            if (fullTextLength <= maxLength)
            {
                return (fullTextLength, text);
            }
            return (fullTextLength, text.Substring(0, maxLength));

        }
        /// <summary>
        /// Retrieves information about all tables in the active Word document.
        /// </summary>
        /// <returns>
        /// A list of objects containing table information including the table index and range.
        /// Returns an empty list if no document is active or if an error occurs.
        /// </returns>
        /// <remarks>
        /// This method iterates through all tables in the active document and creates a collection
        /// of table information objects. Each object contains the table's index (1-based) and 
        /// its range within the document.
        /// </remarks>
        public List<DocumentTableInfo> GetAllTablesInfo()
        {
            // Errors are logged, and the tables gathered before the failure are still returned, so
            // callers get a list instead of an exception.
            List<DocumentTableInfo> tablesInfo = new();

            try
            {
                int tableIndex = 0;
                Document activeDoc = _thisWordApp.ActiveDocument;
                if (activeDoc != null)
                {
                    // 获取段落信息用于精确匹配
                    var paragraphRanges = new List<(int start, int end)>();
                    // Paragraph spans are read once so that each table can be matched without
                    // querying Word again inside the table loop.
                    foreach (Paragraph para in activeDoc.Paragraphs)
                    {
                        paragraphRanges.Add((para.Range.Start, para.Range.End));
                    }

                    foreach (Table curTable in activeDoc.Tables)
                    {
                        // TableIndex is 1-based and follows the order of the Tables collection.
                        tableIndex++;
                        DocumentTableInfo tblInfo = new DocumentTableInfo()
                        {
                            TableIndex = tableIndex,
                            RowCount = curTable.Rows.Count,
                            ColumnCount = curTable.Columns.Count,
                            RangeStart = curTable.Range.Start,
                            RangeEnd = curTable.Range.End,
                            ParagraphStart = 0,
                            ParagraphEnd = 0
                        };

                        // 寻找表格开始位置对应的段落
                        for (int i = 0; i < paragraphRanges.Count; i++)
                        {
                            var paraRange = paragraphRanges[i];
                            // 如果表格开始位置在当前段落范围内
                            if (paraRange.start <= tblInfo.RangeStart && paraRange.end >= tblInfo.RangeStart)
                            {
                                tblInfo.ParagraphStart = paraRange.start;
                                break;
                            }
                        }

                        // 寻找表格结束位置对应的段落
                        for (int i = 0; i < paragraphRanges.Count; i++)
                        {
                            var paraRange = paragraphRanges[i];
                            // 如果表格结束位置在当前段落范围内
                            if (paraRange.start <= tblInfo.RangeEnd && paraRange.end >= tblInfo.RangeEnd)
                            {
                                tblInfo.ParagraphEnd = paraRange.end;
                                break;
                            }
                        }

                        tablesInfo.Add(tblInfo);
                    }

                    if (tablesInfo.Count > 0)
                    {
                        // A second pass rebuilds the paragraph list and applies the same
                        // containment tests with LINQ; it overwrites ParagraphStart and
                        // ParagraphEnd only when it finds a match and otherwise keeps the
                        // first-pass values.
                        var allParaForComparison = activeDoc.Paragraphs.Cast<Paragraph>()
                            .Select((p, idx) => new { Para = p, Start = p.Range.Start, End = p.Range.End, Index = idx })
                            .ToList();

                        foreach (var tableInfo in tablesInfo)
                        {
                            // 使用更简单的方法：找到最接近的段落
                            var closestParaStart = allParaForComparison
                                .Where(p => p.Start <= tableInfo.RangeStart && p.End >= tableInfo.RangeStart)
                                .FirstOrDefault();

                            if (closestParaStart != null)
                            {
                                tableInfo.ParagraphStart = closestParaStart.Start;
                            }

                            var closestParaEnd = allParaForComparison
                                .Where(p => p.Start <= tableInfo.RangeEnd && p.End >= tableInfo.RangeEnd)
                                .FirstOrDefault();

                            if (closestParaEnd != null)
                            {
                                tableInfo.ParagraphEnd = closestParaEnd.End;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "GetAllTablesInfo error");
            }

            return tablesInfo;
        }

        /// <summary>
        /// Reports true only for a normal text selection; an insertion point or any other selection
        /// type gives false while the Selection object is still returned, and the object stays null
        /// if reading it throws.
        /// </summary>
        private (bool, Selection) GetDocSelectedText()
        {
            bool hasSelectionContent = false;
            Selection selection = null;
            try
            {
                selection = _thisWordApp.Application.Selection;

                if (selection.Type == WdSelectionType.wdSelectionNormal)
                {
                    hasSelectionContent = true;
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "GetSelectedText error");

            }
            return (hasSelectionContent, selection);
        }

        /// <summary>
        /// Returns a pair of (limit hit, text). When the document's character statistic exceeds
        /// maxLength, the pair is (true, "") with the length-limit message in errMsg; a count equal
        /// to maxLength is still accepted.
        /// </summary>
        private (bool, string) GetDocFullText(int maxLength, out string errMsg, int minLength = 5, bool hasListFormat = false)
        {
            bool reachSizeLimit = false;
            string content = "";
            errMsg = "";
            try
            {
                bool breakOut = false;
                StringBuilder sb = new StringBuilder();
                if (_thisWordApp.Application?.ActiveDocument != null)
                {
                    // The check uses Word's character statistic, not the length of the raw content
                    // text, which also holds paragraph marks.
                    var fullTextLength = _thisWordApp.Application?.ActiveDocument?.ComputeStatistics(Word.WdStatistic.wdStatisticCharacters);
                    if (fullTextLength <= maxLength)
                    {
                        // Without list labels, the whole content is taken in one read and trimmed.
                        if (!hasListFormat)
                        {
                            sb.Append(_thisWordApp.Application?.ActiveDocument?.Content?.Text?.Trim());
                        }
                        else
                        {
                            // With list labels, each paragraph is prefixed by its label, and text
                            // is copied until adding the next paragraph would pass maxLength.
                            var paragraphsCount = _thisWordApp.Application.ActiveDocument.Paragraphs;

                            int currentLength = 0;
                            foreach (Paragraph paraItem in paragraphsCount)
                            {
                                if (breakOut)
                                {
                                    break;
                                }

                                // 获取段落文本
                                string paraText = paraItem.Range.Text;
                                int paraTextLength = paraText.Length;

                                // 获取列表编号
                                string listText = "";
                                int listTextLength = 0;
                                ListFormat listFormatItem = paraItem.Range?.ListFormat;
                                if (listFormatItem != null && listFormatItem.ListType != WdListType.wdListNoNumbering)
                                {
                                    // A bullet item gets its ListValue followed by a dot, such as
                                    // '3.', while simple and outline numbering use Word's rendered
                                    // ListString.
                                    if (listFormatItem.ListType == WdListType.wdListBullet)
                                    {
                                        // 获取Bullet的编号
                                        listText = paraItem.Range.ListFormat.ListValue.ToString() + ".";
                                    }
                                    else if (listFormatItem.ListType == WdListType.wdListSimpleNumbering || listFormatItem.ListType == WdListType.wdListOutlineNumbering)
                                    {
                                        // 获取编号等信息
                                        // 直接获取列表字符串
                                        listText = paraItem.Range.ListFormat.ListString;
                                    }
                                }

                                // 如果有编号，将其长度加到段落文本长度上
                                if (!string.IsNullOrEmpty(listText))
                                {
                                    listTextLength = listText.Length;
                                }

                                // 检查是否超过最大长度
                                if (currentLength + paraTextLength + listTextLength > maxLength)
                                {
                                    // 计算允许添加的字符数
                                    int allowedLength = maxLength - currentLength;

                                    // 先尝试添加编号
                                    if (listTextLength > 0)
                                    {
                                        if (allowedLength >= listTextLength)
                                        {
                                            sb.Append(listText);
                                            allowedLength -= listTextLength;
                                        }
                                        else
                                        {
                                            sb.Append(listText.Substring(0, allowedLength));
                                            allowedLength = 0;
                                        }
                                    }

                                    // 再尝试添加段落文本
                                    if (allowedLength > 0)
                                    {
                                        sb.Append(paraText.Substring(0, allowedLength));
                                    }

                                    // 退出循环
                                    breakOut = true;
                                }
                                else
                                {
                                    // 直接添加编号和段落文本
                                    if (listTextLength > 0)
                                    {
                                        sb.Append(listText);
                                    }
                                    sb.Append(paraText);

                                    // 更新当前长度
                                    currentLength += paraTextLength;
                                }
                            }



                        }
                    }
                    else
                    {
                        breakOut = true;
                        content = "";
                        errMsg = string.Format(Resources.DocumentLengthLimit, maxLength);
                        return (breakOut, content);
                    }
                    content = sb.ToString().TrimEnd('\n');
                }

            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "GetDocFullText error");
                errMsg = Resources.GetActiveDocumentContentException;//获取当前文档内容异常
            }

            return (reachSizeLimit, content);
        }
        /// <summary>
        /// 获取文档不包含表格的全部文本
        /// </summary>
        /// <param name="maxLength"></param>
        /// <param name="errMsg"></param>
        /// <returns></returns>
        private (bool, string) GetDocFullTextWithoutTable(int maxLength, out string errMsg)
        {
            // Builds text from the selected range, or from the whole document when nothing is
            // selected, leaving out anything inside tables; when the text would reach maxLength it
            // returns (true, "") with a limit message.
            bool reachSizeLimit = false;
            string content = "";
            errMsg = "";

            Document activeDoc = null;
            bool isRangeSelected = false;
            Range selectedRange = null;
            Paragraphs paragraphs = null;
            Tables tables = null;
            // 使用列表存储所有元素信息
            List<ParagraphElement> allParagraphsList = new List<ParagraphElement>();
            List<TableElement> tablesList = new List<TableElement>();

            try
            {
                StringBuilder sb = new StringBuilder();
                if (_thisWordApp.Application?.ActiveDocument == null)
                {
                    return (reachSizeLimit, content);
                }

                activeDoc = _thisWordApp.Application.ActiveDocument;
                (isRangeSelected, selectedRange) = GetSelectedRange();

                // Without a selection, the whole-document character count is checked first, and a
                // count exactly equal to maxLength already counts as over the limit.
                if (!isRangeSelected)
                {
                    // 如果没有选中范围，检查整个文档的字符数
                    int docSize = activeDoc.ComputeStatistics(Word.WdStatistic.wdStatisticCharacters);
                    if (docSize >= maxLength)
                    {
                        reachSizeLimit = true;
                        errMsg = string.Format(Resources.DocumentLengthLimit, maxLength);
                        return (reachSizeLimit, content);
                    }
                }

                // 处理段落和表格
                if (isRangeSelected)
                {
                    // For a selection, field codes are excluded, so the paragraph text holds field
                    // results instead of codes.
                    selectedRange.TextRetrievalMode.IncludeFieldCodes = false;
                    paragraphs = selectedRange.Paragraphs;
                    tables = selectedRange.Tables;
                }
                else
                {
                    paragraphs = activeDoc.Paragraphs;
                    tables = activeDoc.Tables;
                }

                // 获取所有段落信息并添加到列表中
                if (paragraphs != null)
                {
                    // Word collections are 1-based; a paragraph that fails to read is logged and
                    // skipped, so one bad paragraph does not stop the rest.
                    for (int i = 1; i <= paragraphs.Count; i++)
                    {
                        try
                        {
                            var paragraph = paragraphs[i];
                            if (paragraph?.Range == null) continue;

                            string paraText = paragraph.Range.Text;
                            if (string.IsNullOrEmpty(paraText)) continue;

                            // 先去除开头的空白字符再检查
                            string trimStartText = paraText.TrimStart();
                            // Blank paragraphs are dropped, and so are paragraphs whose range
                            // holds a table.
                            if (string.IsNullOrWhiteSpace(trimStartText)) continue;

                            // 如果段落包含表格，跳过
                            if (paragraph.Range.Tables.Count > 0) continue;

                            // 计算前导空白数量并调整段落位置
                            var leadingWhitespaceMatch = System.Text.RegularExpressions.Regex.Match(paraText, @"^\s*");
                            int leadingWhitespaceCount = leadingWhitespaceMatch.Success ?
                                leadingWhitespaceMatch.Value.Length : 0;

                            allParagraphsList.Add(new ParagraphElement
                            {
                                Type = "paragraph",
                                Start = paragraph.Range.Start + leadingWhitespaceCount,
                                End = paragraph.Range.Start + leadingWhitespaceCount + trimStartText.Length,
                                Text = trimStartText
                            });
                        }
                        catch (Exception ex)
                        {
                            _AppLogger.Error(ex, $"Error processing paragraph {i}");
                        }
                    }
                }

                // 获取所有表格信息并添加到列表中
                if (tables != null)
                {
                    for (int i = 1; i <= tables.Count; i++)
                    {
                        try
                        {
                            var table = tables[i];
                            if (table?.Range != null)
                            {
                                // Each table's span is recorded so that paragraphs inside it can
                                // be excluded below; Length is End minus Start.
                                tablesList.Add(new TableElement
                                {
                                    Type = "table",
                                    Start = table.Range.Start,
                                    End = table.Range.End,
                                    Length = table.Range.End - table.Range.Start
                                });
                            }
                        }
                        catch (Exception ex)
                        {
                            _AppLogger.Error(ex, $"Error processing table {i}");
                        }
                    }
                }

                // 方法：排除那些范围完全包含在表格内的段落
                var paragraphsExcludeTable = allParagraphsList
                    .Where(para => !tablesList.Any(table =>
                        // 段落开始位置 >= 表格开始位置
                        para.Start >= table.Start &&
                        // 段落结束位置 <= 表格结束位置
                        para.End <= table.End))
                    .Where(para => !string.IsNullOrWhiteSpace(para.Text))
                    .ToList();


                // Check text length limit
                int currentTextLength = 0;
                foreach (var paraElement in paragraphsExcludeTable)
                {
                    string paraText = paraElement.Text;
                    int paraLength = paraText.Length;

                    // A running total that reaches maxLength ends the call with (true, "") and the
                    // selection-limit message, and no partial text is returned. Each paragraph
                    // keeps its own '\r' ending as a separator, and only the trailing ones are
                    // trimmed after the loop.
                    if (currentTextLength + paraLength >= maxLength)
                    {
                        reachSizeLimit = true;
                        errMsg = string.Format(Resources.DocumentSelectedLimit, maxLength);
                        return (reachSizeLimit, "");
                    }

                    sb.Append(paraText);
                    currentTextLength += paraLength;
                }

                content = sb.ToString().TrimEnd('\r','\n');

            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "GetDocFullTextWithoutTable error.");
                errMsg = Resources.GetActiveDocumentContentException;
                // Any failure returns (false, "") with the content-exception message, so callers
                // see an error text instead of a limit hit.
                return (false, "");
            }
            finally
            {
                // The lists are cleared, and the COM wrappers, including the active document
                // reference, are released in the reverse of the order they were obtained.
                allParagraphsList?.Clear();
                tablesList?.Clear();
                // 按照它们获取的顺序反向释放，避免循环引用问题
                OfficeCommon.ReleaseCOMObject(tables);
                OfficeCommon.ReleaseCOMObject(paragraphs);
                OfficeCommon.ReleaseCOMObject(selectedRange);
                OfficeCommon.ReleaseCOMObject(activeDoc);
            }

            return (reachSizeLimit, content);
        }
        /// <summary>
        /// Joins the trimmed, non-empty paragraph texts of the range with '\n', so the paragraphs '
        /// A\r', '\r' and 'B\r' give 'A\nB'; on error it logs and returns the text built so far, an
        /// empty string if the join had not run.
        /// </summary>
        private string GetSelectedRangeParagraphsText(Range selectedRange)
        {
            string contextText = string.Empty;
            var textParagraphs = new List<string>();
            try
            {
                foreach (var paragraph in selectedRange.Paragraphs)
                {
                    var paraText = ((Word.Paragraph)paragraph).Range?.Text?.Trim();
                    if (!string.IsNullOrEmpty(paraText))
                    {
                        textParagraphs.Add(paraText);
                    }
                }
            

                if (textParagraphs.Count > 0)
                {
                    contextText = string.Join("\n", textParagraphs);
                }
            }
            catch(Exception ex)
            {
                _AppLogger.Error(ex, "failed at get selected range paragraphs text");
            }
            return contextText;
        }

        /// <summary>
        /// 获取选区/全文文字内容
        /// </summary>
        /// <param name="selectionType"></param>
        /// <param name="maxLength"></param>
        /// <param name="errMsg"></param>
        /// <param name="minLength"></param>
        /// <returns></returns>
        public string GetWordSelectionPlainText(EnumSelectionType selectionType,  int maxLength, out string errMsg, int minLength = 5)
        {
            // textSelected is the only value returned, so every failure path yields an empty
            // string and the reason goes out through errMsg.
            string contextText = "";
            errMsg = "";
            Range selectedRange = null;
            string textSelected = string.Empty;
            try
            {
                // With no documents open, the call ends early with the no-document message.
                if (_thisWordApp?.Application?.Documents?.Count == 0)
                {
                    errMsg = Resources.NoDocumentOpened;
                    return contextText;
                }
                string result = string.Empty;
                bool hasSelectionContent = false;
                switch (selectionType)
                {
                    case EnumSelectionType.All:
                        {
                            (bool reachLmt, string text)  = GetDocFullText(maxLength, out errMsg);
                            if (reachLmt)
                            {
                                return contextText;
                            }
                            result = text;
                            break;
                        }
                        
                    case EnumSelectionType.AllWithNumbering:
                        {
                            (bool reachLmt, string text) = GetDocFullText(maxLength, out errMsg, hasListFormat: true);
                            if (reachLmt)
                            {
                                return contextText;
                            }
                            result = text;
                            break;
                        }
                       
                    case EnumSelectionType.Selected:
                        {
                            (hasSelectionContent, selectedRange) = GetSelectedRange();
                            if (hasSelectionContent)
                            {
                                result = GetSelectedRangeParagraphsText(selectedRange);
                            }
                            break;
                        }
                       
                    case EnumSelectionType.AllExcludeTable:
                        {
                            (bool reachLmt, string text) = GetDocFullTextWithoutTable(maxLength, out var errorMsg);
                            if (reachLmt)
                            {
                                errMsg = errorMsg;
                                return contextText;
                            }                        
                            result = text;
                            break;
                        }
                    default:
                        (hasSelectionContent, selectedRange) = GetSelectedRange();
                        if (hasSelectionContent)
                        {
                            result = GetSelectedRangeParagraphsText(selectedRange);
                        }
                        if (string.IsNullOrEmpty(result))
                        {
                            // 如果选区为空，则默认取全部文字内容
                            (bool reachLmt, string text) = GetDocFullText(maxLength, out errMsg);
                            if (reachLmt)
                            {
                                return contextText;
                            }
                            result = text;
                        }
                        break;
                       
                }

                if (string.IsNullOrEmpty(result))
                {
                    errMsg = Resources.WordContentEmpty;
                    return contextText;
                }
                contextText = result;



                // Only text of at least minLength characters is trimmed and kept as the candidate
                // return value.
                if (!string.IsNullOrWhiteSpace(contextText) && contextText.Length >= minLength && !string.IsNullOrEmpty(contextText))
                {
                    contextText = contextText.Trim();
                    if (!string.IsNullOrEmpty(contextText))
                    {
                        textSelected = contextText;
                    }
                }

                // With minLength 5 and maxLength 100, a 3-character result in Selected mode gives
                // the empty-selection tip with 5. Other modes, or text over 100, give the
                // size-limit tip with the actual length, the minimum and the maximum, and in both
                // cases the return value is cleared.
                if (contextText.Length < minLength || contextText.Length > maxLength)
                {
                    string strTip = Resources.WordContentEmpty;
                    textSelected = "";
                    // The tip names either the selection or the whole document, depending on
                    // whether a selection was found.
                    string selectedStr = hasSelectionContent ? Resources.WordContentSelected : Resources.WordContentAll;
                    if (selectionType == EnumSelectionType.Selected && contextText.Length < minLength)
                    {
                        strTip = string.Format(Resources.WordContentEmptySelect, selectedStr, minLength);
                    }
                    else
                    {
                        strTip = string.Format(Resources.WordContentSizeLimit, selectedStr, contextText.Length, minLength, maxLength);
                    }
                    errMsg = strTip;
                }
                // The active document is activated before the method returns, even when a length
                // tip was set.
                var activeDoc = _thisWordApp.Application.ActiveDocument;
                activeDoc.Activate();
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "GetWordSelectionText error");
            }
            return textSelected;

        }

        /// <summary>
        /// 打开选择图片对话框
        /// </summary>
        /// <returns></returns>
        public string OpenSelectPictureDlg()
        {
            // Returns the chosen image path, or an empty string when the dialog is cancelled, the
            // file does not exist, or an error is logged.
            string openFileName = "";
            try
            {
                OpenFileDialog openFileDialog1 = new OpenFileDialog()
                {
                    Multiselect = false,
                    CheckFileExists = true,
                    CheckPathExists = true,
                    Title = Properties.Resources.SelectPictureTip,
                    Filter = "All Images(*.jpg,*.png,*.bmp,*.jpeg)|*.jpg;*.png;*.bmp;*.jpeg",
                };
                if (openFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    string fileName = openFileDialog1.FileName;
                    // The path is accepted only if it is non-empty and the file still exists after
                    // the dialog closes.
                    if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
                    {
                        openFileName = fileName;
                    }
                }

            
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "open select picture dialog failed.");
            }
            return openFileName;
        }
        
    }
}
