/*
 * Turns function results that arrive as JSON strings in an argument dictionary into edits in the
 * active Word document, paired with a confirmation dialog model returned through callResult. Each
 * Invoke method reads one named argument and deserializes it with Newtonsoft.Json. Missing, empty
 * or contentless data is reported as Success with no dialog. Otherwise it calls a Func method that
 * changes the document and wires the dialog buttons to handlers that either keep the change or
 * revert it. Continuation and translation wrap their edits in a custom undo record, so their
 * cancel handlers revert everything with a single Document.Undo call. Word COM references are
 * released in finally blocks through OfficeCommon.ReleaseCOMObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Office.Interop.Word;
using Newtonsoft.Json;
using CyroTra;
using CyroTra.ChatUI;

namespace PellaRia
{
    public partial class WordFunctions
    {
        /// <summary>
        /// 处理最终确认结果事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ArticleOptimizationDlg_ConfirmBtnClick(object sender, RoutedEventArgs e)
        {
            Document selfActiveDocument = null;
            // Handled starts true and is cleared only in two cases: there is no active document,
            // or no revisions remain anywhere in the document after the accept.
            e.Handled = true;
            try
            {
                selfActiveDocument = _thisWordApp.ActiveDocument;
                if (selfActiveDocument == null)
                {
                    e.Handled = false;
                    return;
                }
                // 判断是否有选中区域
                (bool hasSelection, Microsoft.Office.Interop.Word.Range selectedRange) = GetSelectedRange();
                if (!hasSelection)
                {
                    // Without a selection the whole document range is used, so confirming accepts
                    // every revision in the document.
                    selectedRange = selfActiveDocument.Range();
                }
                // Scroll to position
                selectedRange.Select();
                // 接受对应区域的修订数据
                selectedRange.Revisions.AcceptAll();
                // Tracking and revision display are switched off only when the whole document
                // holds no revisions. If the user accepted only a selection and revisions remain
                // elsewhere, both stay on and Handled stays true.
                if (selfActiveDocument.Revisions.Count == 0)
                {
                    selfActiveDocument.ShowRevisions = false;
                    selfActiveDocument.TrackRevisions = false;
                    e.Handled = false;
                }


            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "Error in confirm polish result.");
            }
            finally
            {
                OfficeCommon.ReleaseCOMObject(selfActiveDocument);
            }
        }

        // 进行文章优化请求返回后的回调方法
        private bool FuncArticleOptimization(ArticleOptimizationClientFunctionsResult optimizationResult, out EnumApplyRangeMode rangeMode)
        {
            // rangeMode is preset to All so the out parameter is assigned even when the call below
            // throws; in that case the method returns false.
            var result = false;
            Document selfActiveDocument = null;
            rangeMode = EnumApplyRangeMode.All;
            try
            {
                selfActiveDocument = _thisWordApp.ActiveDocument;
                (result, rangeMode) = ShowAllOptimizationMergedDiffData(optimizationResult);
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "invoke ArticleOptimization failed");
            }
            finally
            {
                if (selfActiveDocument != null)
                {
                    OfficeCommon.ReleaseCOMObject(selfActiveDocument);
                }
            }
            return result;
        }

        /// <summary>
        /// 在Word文档中对文章内容进行续写
        /// </summary>
        /// <param name="continuationText"></param>
        /// <returns></returns>
        private (bool result, ContinuationPreviewContext previewContext) FuncArticleContinuation(string continuationText)
        {
            var result = false;
            ContinuationPreviewContext previewContext = null;
            Document selfActiveDocument = null;
            Paragraph hitParagraph = null;
            Microsoft.Office.Interop.Word.Range selectionRange = null;
            bool hasSelection = false;
            Microsoft.Office.Interop.Word.Range previewRange = null;
            Microsoft.Office.Interop.Word.Range inSertRange = null;
            // The custom undo record is opened before the try and closed in finally, even on the
            // early return or an exception. The insertion and its colouring therefore form one
            // undo step, which ContinuationDlgCancelBtn_Click reverts with one Undo.
            var undoRecord = _thisWordApp.UndoRecord;
            undoRecord.StartCustomRecord(PellaRia.Properties.Resources.UndoContinuationChanges);
            try
            {
                selfActiveDocument = _thisWordApp.ActiveDocument;
                if (selfActiveDocument == null)
                {
                    return (false, null);
                }
                (hasSelection, selectionRange) = GetSelectedRange();
                if (hasSelection)
                {
                    // With a selection, the insertion point is collapsed at End - 1 of the last
                    // selected paragraph, just before its paragraph mark. For a paragraph spanning
                    // 100..150, text goes in at 149 and joins that paragraph's text.
                    hitParagraph = selectionRange.Paragraphs.Last;
                    inSertRange = _thisWordApp.ActiveDocument.Range(hitParagraph.Range.End - 1, hitParagraph.Range.End - 1);
                }
                else
                {
                    // Without a selection the last paragraph of the document is used. Duplicate
                    // gives an independent range, so InsertAfter extends the copy and not the
                    // paragraph's own range. The "\r\n" prefix makes the continuation start on a
                    // new line, and it counts toward the preview length below.
                    hitParagraph = selfActiveDocument.Paragraphs[selfActiveDocument.Paragraphs.Count];
                    inSertRange = hitParagraph.Range.Duplicate;
                    continuationText = "\r\n" + continuationText;
                }
                // The start is captured before inserting, because InsertAfter extends inSertRange
                // and its End afterwards lies past the new text.
                int startPosition = inSertRange.End;
                // 插入续写文本
                inSertRange.InsertAfter(continuationText);
                // 添加预览文本颜色标记
                int endPosition = Math.Min(startPosition + continuationText.Length, selfActiveDocument.Content.End);
                previewRange = selfActiveDocument.Range(startPosition, endPosition);
                previewRange.Font.TextColor.RGB = OfficeCommon.BrandColor6;
                previewRange.ParagraphFormat.SpaceAfter = 0;
                // Only integer offsets are kept, so the COM range can be released in finally. The
                // confirm handler later rebuilds a range from these offsets.
                previewContext = new ContinuationPreviewContext { StartPosition = previewRange.Start, EndPosition = previewRange.End };
                result = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "Error in article continuation.");
            }
            finally
            {
                undoRecord.EndCustomRecord();
                OfficeCommon.ReleaseCOMObject(previewRange);
                OfficeCommon.ReleaseCOMObject(inSertRange);
                OfficeCommon.ReleaseCOMObject(hitParagraph);
                OfficeCommon.ReleaseCOMObject(selfActiveDocument);
            }
            // On failure result is false and previewContext is null, so InvokeArticleContinuation
            // builds no dialog.
            return (result, previewContext);
        }


        /// <summary>
        /// 处理最终确认结果事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContinuationDlgConfirmBtn_Click(object sender, RoutedEventArgs e)
        {
            Document selfActiveDocument = null;
            Microsoft.Office.Interop.Word.Range confirmRange = null;
            try
            {
                selfActiveDocument = _thisWordApp.ActiveDocument;
                if (selfActiveDocument == null)
                {
                    return;
                }
                // The sender is the button view model, whose TagInfo holds the
                // ContinuationPreviewContext set in InvokeArticleContinuation. If either type
                // check fails, nothing is changed.
                if (sender is SysInfoDlgButtonViewModel confirmBtnModel)
                {
                    if (confirmBtnModel.TagInfo is ContinuationPreviewContext continuationContext)
                    {
                        // 还原颜色
                        confirmRange = selfActiveDocument.Range(continuationContext.StartPosition, continuationContext.EndPosition);
                        // The continuation text already sits in the document, so confirming only
                        // clears the preview colour that FuncArticleContinuation applied.
                        confirmRange.Font.Color = WdColor.wdColorAutomatic;
                    }
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "Error in confirm continue result.");
            }
            finally
            {
                OfficeCommon.ReleaseCOMObject(confirmRange);
                OfficeCommon.ReleaseCOMObject(selfActiveDocument);
            }
        }

        /// <summary>
        /// Rejects a continuation preview by undoing the document's most recent undo step, which is
        /// the custom record that FuncArticleContinuation opened around its insertion.
        /// </summary>
        private void ContinuationDlgCancelBtn_Click(object sender, RoutedEventArgs e)
        {
            Document selfActiveDocument = null;
            try
            {
                selfActiveDocument = _thisWordApp.ActiveDocument;
                if (selfActiveDocument == null)
                {
                    return;
                }
                selfActiveDocument.Undo();
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "Error in cancel continue result.");
            }
            finally
            {
                OfficeCommon.ReleaseCOMObject(selfActiveDocument);
            }
        }

        /// <summary>
        /// Handles the "report" argument. An absent or empty value, a null deserialization result,
        /// or a report without DiffBoxes all return true with Success and no dialog. A ToString on
        /// a null ArgValue throws and is caught below, leaving false and UnKnowError.
        /// </summary>
        private bool InvokeProofreading(Dictionary<string, FuncArgFields> args, out FuncCallResultModel callResult)
        {
            bool result = false;
            // callResult is created before the try, so an exception still returns a non-null
            // result carrying UnKnowError, with result false.
            callResult = new FuncCallResultModel { Code = RespErrorCode.UnKnowError };
            try
            {
                var reportVal = string.Empty;
                if (args != null && args.Count > 0)
                {
                    if (args.TryGetValue("report", out FuncArgFields argVal))
                    {
                        reportVal = argVal.ArgValue.ToString();
                    }
                }
                if (string.IsNullOrEmpty(reportVal))
                {
                    callResult.Code = RespErrorCode.Success;
                    result = true;
                    return result;
                }
                var reportData = JsonConvert.DeserializeObject<ProofreadingClientFunctionsDiffData>(reportVal);
                if (reportData == null)
                {
                    callResult.Code = RespErrorCode.Success;
                    result = true;
                    return result;
                }
                if (reportData.DiffBoxes == null || reportData.DiffBoxes.Count == 0)
                {
                    callResult.Code = RespErrorCode.Success;
                    result = true;
                    return result;
                }
                // FuncProofreadingV2 applies the report and reports through rangeMode whether the
                // selection or the whole document was processed. That mode picks the wording of
                // the confirmation text.
                result = FuncProofreadingV2(reportData, out EnumApplyRangeMode rangeMode);
                if (result)
                {
                    var rangeModeTip = Properties.Resources.proofreadingFrmSelectAllRange;
                    if (rangeMode == EnumApplyRangeMode.Selected)
                    {
                        rangeModeTip = Properties.Resources.proofreadingFrmSelectedRange;
                    }
                    // 构建处理请求
                    callResult.Code = RespErrorCode.ReplaceCurrentAnswer;
                    var endAlert = new SysAlertMsgDlgInfo
                    {
                        MsgType = CyroTra.Controls.MessageType.Success,
                        MsgText = Properties.Resources.ArticleProofreadingSuccessAlert
                    };
                    var dialogInfo = new SysConfirmDlgDataViewModel
                    {
                        Title = Properties.Resources.proofreadingDone,
                        Content = string.Format(Properties.Resources.proofreadingFrmAskUserConfirmText, rangeModeTip),
                        DlgClickOperationType = DlgClickOperationType.Default,
                        RightBtnVM = new SysInfoDlgButtonViewModel { Content = Properties.Resources.DlgAcceptText },
                        LeftBtnVM = new SysInfoDlgButtonViewModel { Content = Properties.Resources.DlgRejectText },
                        RightBtnEndingAlert = endAlert,
                        LeftBtnEndingAlert = endAlert,
                        DlgTagInfo = null
                    };
                    dialogInfo.RightBtnVM.Click += ProofreadingDlgConfirmBtn_ClickV2;
                    dialogInfo.LeftBtnVM.Click += ProofreadingDlgCancelBtn_ClickV2;
                    callResult.InteractionWindow = dialogInfo;
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "invoke InvokeProofreading failed");
            }
            return result;
        }

        /// <summary>
        /// Handles "optimized_result" by showing the result without editing the document first. It
        /// requires non-empty OptimizedText, shows the diff markdown and the report in two tabs,
        /// and passes OptimizedText to the confirm handler through the button's TagInfo. Only the
        /// confirm button gets a Click handler here.
        /// </summary>
        private bool InvokeArticleOptimization(Dictionary<string, FuncArgFields> args, out FuncCallResultModel callResult)
        {
            bool result = false;
            callResult = new FuncCallResultModel { Code = RespErrorCode.UnKnowError };
            try
            {
                var orgArticleVal = string.Empty;
                if (args != null && args.Count > 0)
                {
                    if (args.TryGetValue("optimized_result", out FuncArgFields argVal))
                    {
                        orgArticleVal = argVal.ArgValue.ToString();
                    }
                }
                if (string.IsNullOrEmpty(orgArticleVal))
                {
                    callResult.Code = RespErrorCode.Success;
                    result = true;
                    return result;
                }
                var optimizationResult = JsonConvert.DeserializeObject<ArticleOptimizationClientFunctionsResult>(orgArticleVal);
                if (optimizationResult == null)
                {
                    callResult.Code = RespErrorCode.Success;
                    result = true;
                    return result;
                }
                if (string.IsNullOrEmpty(optimizationResult.OptimizedText))
                {
                    callResult.Code = RespErrorCode.Success;
                    result = true;
                    return result;
                }
                // 先处理好换行符
                var modifiedContents = optimizationResult.OptimizedDiffMarkdown.Replace("\n", Environment.NewLine + Environment.NewLine);
                // 构建处理请求
                callResult.Code = RespErrorCode.ReplaceCurrentAnswer;
                // 使用Tab的原因，优化的结果有时候太长了
                var tabItems = new System.Collections.ObjectModel.ObservableCollection<MarkdownInfoTabItemModel>()
                {
                    new MarkdownInfoTabItemModel{ Header=Properties.Resources.ArticleOptimizationFrmPolishingResultTitle,Content=modifiedContents},
                    new MarkdownInfoTabItemModel{ Header=Properties.Resources.ArticleOptimizationFrmReportTitle,Content=optimizationResult.Report}
                };
                var dialogInfo = new SysConfirmDlgWithTabsViewModel
                {
                    Title = Properties.Resources.ArticleOptimizationFrmTitle,
                    TabItems = tabItems,
                    DlgTagInfo = null,
                    ConfirmBtnVM = new SysInfoDlgButtonViewModel { Content = Properties.Resources.ArticleOptimizationFrmConfirm, TagInfo = optimizationResult.OptimizedText },
                    CancelBtnVM = new SysInfoDlgButtonViewModel { Content = Properties.Resources.ArticleOptimizationFrmCancel, TagInfo = null },
                    RetryBtnVM = new SysInfoDlgButtonViewModel { Content = Properties.Resources.ArticleOptimizationFrmRetry, TagInfo = null }
                };
                dialogInfo.ConfirmBtnVM.Click += ArticleOptimizationDlgV0_ConfirmBtnClick;
                callResult.InteractionWindow = dialogInfo;
                // result is set true only after the dialog model is fully built; any exception
                // above leaves it false.
                result = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "invoke optimize article failed");
            }
            return result;
        }

        /// <summary>
        /// Uses the same "optimized_result" argument as InvokeArticleOptimization, but applies
        /// DiffBoxes to the document through FuncArticleOptimization before asking the user to
        /// accept or reject.
        /// </summary>
        private bool InvokeArticleOptimizationV2(Dictionary<string, FuncArgFields> args, out FuncCallResultModel callResult)
        {
            bool result = false;
            callResult = new FuncCallResultModel { Code = RespErrorCode.UnKnowError };
            try
            {
                var orgArticleVal = string.Empty;
                if (args != null && args.Count > 0)
                {
                    if (args.TryGetValue("optimized_result", out FuncArgFields argVal))
                    {
                        orgArticleVal = argVal.ArgValue.ToString();
                    }
                }
                if (string.IsNullOrEmpty(orgArticleVal))
                {
                    callResult.Code = RespErrorCode.Success;
                    result = true;
                    return result;
                }
                var optimizationResult = JsonConvert.DeserializeObject<ArticleOptimizationClientFunctionsResult>(orgArticleVal);
                if (optimizationResult == null)
                {
                    callResult.Code = RespErrorCode.Success;
                    result = true;
                    return result;
                }
                // DiffBoxes?.Count > 0 is false both for a null list (the lifted comparison with
                // null yields false) and for an empty one, so both cases end as a no-op Success.
                if (!(optimizationResult.DiffBoxes?.Count > 0))
                {
                    callResult.Code = RespErrorCode.Success;
                    result = true;
                    return result;
                }
                result = FuncArticleOptimization(optimizationResult, out EnumApplyRangeMode rangeMode);
                if (result)
                {
                    // The range tip reuses the proofreading resources, chosen by the rangeMode
                    // that ShowAllOptimizationMergedDiffData returned.
                    var rangeModeTip = Properties.Resources.proofreadingFrmSelectAllRange;
                    if (rangeMode == EnumApplyRangeMode.Selected)
                    {
                        rangeModeTip = Properties.Resources.proofreadingFrmSelectedRange;
                    }
                    // 构建处理请求
                    callResult.Code = RespErrorCode.ReplaceCurrentAnswer;
                    var endAlert = new SysAlertMsgDlgInfo
                    {
                        MsgType = CyroTra.Controls.MessageType.Success,
                        MsgText = Properties.Resources.ArticleOptimizationSuccessAlert
                    };
                    var dialogInfo = new SysConfirmDlgDataViewModel
                    {
                        Title = Properties.Resources.ArticleOptimizationDone,
                        Content = string.Format(Properties.Resources.ArticleOptimizationFrmAskUserConfirmText, rangeModeTip),
                        DlgClickOperationType = DlgClickOperationType.Default,
                        RightBtnVM = new SysInfoDlgButtonViewModel { Content = Properties.Resources.DlgAcceptText },
                        LeftBtnVM = new SysInfoDlgButtonViewModel { Content = Properties.Resources.DlgRejectText },
                        RightBtnEndingAlert = endAlert,
                        LeftBtnEndingAlert = endAlert,
                        DlgTagInfo = null
                    };
                    // Accept goes to ArticleOptimizationDlg_ConfirmBtnClick, which accepts the
                    // revisions in the selection or the whole document.
                    dialogInfo.RightBtnVM.Click += ArticleOptimizationDlg_ConfirmBtnClick;
                    dialogInfo.LeftBtnVM.Click += ArticleOptimizationDlg_CancelBtnClick;
                    callResult.InteractionWindow = dialogInfo;
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "invoke optimize article failed");
            }
            return result;
        }

        /// <summary>
        /// Handles "continuation_result". A non-empty ContinuationText is inserted as a coloured
        /// preview, and then a confirm/cancel dialog is built around the inserted offsets.
        /// </summary>
        private bool InvokeArticleContinuation(Dictionary<string, FuncArgFields> args, out FuncCallResultModel callResult)
        {
            bool result = false;
            callResult = new FuncCallResultModel { Code = RespErrorCode.UnKnowError };
            try
            {
                var articleVal = string.Empty;
                if (args != null && args.Count > 0)
                {
                    if (args.TryGetValue("continuation_result", out FuncArgFields argVal))
                    {
                        articleVal = argVal.ArgValue.ToString();
                    }
                }
                if (string.IsNullOrEmpty(articleVal))
                {
                    callResult.Code = RespErrorCode.Success;
                    result = true;
                    return result;
                }
                var continuationResult = JsonConvert.DeserializeObject<ArticleContinuationClientFunctionsResult>(articleVal);
                if (continuationResult == null)
                {
                    callResult.Code = RespErrorCode.Success;
                    result = true;
                    return result;
                }
                if (string.IsNullOrEmpty(continuationResult.ContinuationText))
                {
                    callResult.Code = RespErrorCode.Success;
                    result = true;
                    return result;
                }
                // 处理续写格式
                var modifiedContents = continuationResult.ContinuationText.Replace("\\n", "\n");
                modifiedContents = modifiedContents.Replace("\n\n", "\n").Replace("\n", Environment.NewLine);
                ContinuationPreviewContext previewContext = null;
                (result, previewContext) = FuncArticleContinuation(modifiedContents);
                if (result)
                {
                    // 构建处理请求
                    callResult.Code = RespErrorCode.ReplaceCurrentAnswer;
                    var endAlert = new SysAlertMsgDlgInfo
                    {
                        MsgType = CyroTra.Controls.MessageType.Success,
                        MsgText = Properties.Resources.ArticleContinuationSuccessAlert
                    };
                    // Cancel shows a warning alert, while confirm shows the success alert.
                    var cancelAlert = new SysAlertMsgDlgInfo
                    {
                        MsgType = CyroTra.Controls.MessageType.Warning,
                        MsgText = Properties.Resources.OperationCancelAlert
                    };
                    var dialogInfo = new SysConfirmDlgDataViewModel
                    {
                        Title = Properties.Resources.ContinuationFrmTitle,
                        Content = Properties.Resources.ContinuationFrmAskUserConfirmText,
                        DlgClickOperationType = DlgClickOperationType.Default,
                        RightBtnVM = new SysInfoDlgButtonViewModel { Content = Properties.Resources.DlgConfirmText, TagInfo = previewContext },
                        LeftBtnVM = new SysInfoDlgButtonViewModel { Content = Properties.Resources.DlgCancelText },
                        RightBtnEndingAlert = endAlert,
                        LeftBtnEndingAlert = cancelAlert,
                        DlgTagInfo = null
                    };
                    dialogInfo.RightBtnVM.Click += ContinuationDlgConfirmBtn_Click;
                    dialogInfo.LeftBtnVM.Click += ContinuationDlgCancelBtn_Click;
                    callResult.InteractionWindow = dialogInfo;
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "invoke optimize article failed");
            }
            return result;
        }

        /// <summary>
        /// Returns false with a null callResult for every input, so callers must not dereference
        /// callResult after it.
        /// </summary>
        public bool InvokeDetailedFunction(Dictionary<string, FuncArgFields> args, out FuncCallResultModel callResult)
        {
            callResult = null;
            return false;
        }

        /// <summary>
        /// Handles "translate_segments". Its value deserializes to a keyed collection whose integer
        /// keys are indexes into the list built by generateParagraphPositions and whose values are
        /// translated texts.
        /// </summary>
        private bool InvokeTranslate(Dictionary<string, FuncArgFields> args, out FuncCallResultModel callResult)
        {
            bool result = false;
            callResult = new FuncCallResultModel { Code = RespErrorCode.UnKnowError };
            try
            {
                var jsonNewSegmentsText = string.Empty;
                if (args != null && args.Count > 0)
                {
                    if (args.TryGetValue("translate_segments", out FuncArgFields argVal))
                    {
                        jsonNewSegmentsText = argVal.ArgValue.ToString();
                    }
                }
                if (string.IsNullOrEmpty(jsonNewSegmentsText))
                {
                    callResult.Code = RespErrorCode.Success;
                    result = true;
                    return result;
                }
                var newSegmentValue = JsonConvert.DeserializeObject<TranslateArgValue>(jsonNewSegmentsText);
                if (newSegmentValue == null || newSegmentValue.Count == 0)
                {
                    callResult.Code = RespErrorCode.Success;
                    result = true;
                    return result;
                }
                // FuncTranslate inserts each translation below its paragraph, coloured and
                // bookmarked, inside one undo record.
                result = FuncTranslate(newSegmentValue, out EnumApplyRangeMode rangeMode);
                if (result)
                {
                    callResult.Code = RespErrorCode.ReplaceCurrentAnswer;
                    // 构建处理请求
                    var dialogInfo = new SysConfirmDlgDataViewModel
                    {
                        Title = Properties.Resources.translateFrmTitle,
                        Content = string.Format(Properties.Resources.translateFrmAskUserConfirmText),
                        DlgClickOperationType = DlgClickOperationType.Default,
                        RightBtnVM = new SysInfoDlgButtonViewModel { Content = Properties.Resources.translateFrmConfirm },
                        LeftBtnVM = new SysInfoDlgButtonViewModel { Content = Properties.Resources.translateFrmCancel },
                        DlgTagInfo = null
                    };
                    dialogInfo.RightBtnVM.Click += TranslateDlgConfirmBtn_Click;
                    dialogInfo.LeftBtnVM.Click += TranslateDlgCancelBtn_Click;
                    callResult.InteractionWindow = dialogInfo;
                }
                // result becomes true whenever this point is reached, even if FuncTranslate
                // returned false. In that case callResult keeps UnKnowError and carries no dialog.
                result = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "InvokeTranslate failed");
            }
            return result;
        }

        /// <summary>
        /// Builds the paragraph list that translation keys index into. It covers the paragraphs of
        /// the selection, or of the whole document without one, in document order. Paragraphs lying
        /// inside a table and paragraphs whose range is one character or less are left out. Each
        /// entry's End is stored one greater than the paragraph range End.
        /// </summary>
        private List<ParagraphPosition> generateParagraphPositions()
        {
            Document selfActiveDocument = null;
            Microsoft.Office.Interop.Word.Range selectedRange = null;
            Paragraphs myParagraphs = null;
            Tables myTables = null;
            bool hasSelection = false;

            List<ParagraphElement> jointList = new List<ParagraphElement>();
            var tablesList = new List<TableElement>();
            List<ParagraphPosition> paragraphPositions = new List<ParagraphPosition>();
            try
            {
                selfActiveDocument = _thisWordApp.ActiveDocument;

                (hasSelection, selectedRange) = GetSelectedRange();
                if (hasSelection)
                {
                    myParagraphs = selectedRange.Paragraphs;
                    myTables = selectedRange.Tables;
                }
                else
                {
                    myParagraphs = selfActiveDocument.Paragraphs;
                    myTables = selfActiveDocument.Tables;
                }
                // Word collections are 1-based, hence the loop from 1 through Count.
                for (int i = 1; i <= myParagraphs.Count; i++)
                {
                    Paragraph paragraph = myParagraphs[i];
                    jointList.Add(new ParagraphElement
                    {
                        Type = "paragraph",
                        Start = paragraph.Range.Start,
                        End = paragraph.Range.End,
                        Text = paragraph.Range.Text
                    });
                }

                // Only the tables' start and end offsets are kept, for the containment test below.
                for (int i = 1; i <= myTables.Count; i++)
                {
                    Table table = myTables[i];
                    tablesList.Add(new TableElement
                    {
                        Type = "table",
                        Start = table.Range.Start,
                        End = table.Range.End,
                        Length = (table.Range.End - table.Range.Start)
                    });

                }
                // When there are no tables, the Count == 0 test short-circuits the containment
                // check. The second filter drops paragraphs of length 1 or less, such as an empty
                // paragraph spanning 200..201 that holds only its paragraph mark.
                foreach (ParagraphElement pGraph in jointList.FindAll(x => (tablesList?.Count == 0 || !isParagraphAtTable(tablesList, x)))
                   .FindAll((x => (x.End - x.Start > 1))))  // 过滤表格里的段落数据
                {
                    // End is stored one greater than the range End;
                    // ShowTranslateParagraphsDiffData subtracts 1 again to get the position right
                    // after the paragraph mark.
                    paragraphPositions.Add(new ParagraphPosition { Start = pGraph.Start, End = pGraph.End + 1, Text = pGraph.Text });
                }
            }
            catch (Exception ex)
            {
                // The result list is filled only in the last loop, so an exception in the earlier
                // loops returns an empty list.
                _AppLogger.Error(ex, "generateParagraphPositions failed");
            }
            finally
            {
                OfficeCommon.ReleaseCOMObject(myTables);
                OfficeCommon.ReleaseCOMObject(myParagraphs);
                OfficeCommon.ReleaseCOMObject(selectedRange);
                OfficeCommon.ReleaseCOMObject(selfActiveDocument);

                // The temporary lists are cleared so their contents do not outlive the call; only
                // paragraphPositions is returned.
                jointList?.Clear();
                tablesList?.Clear();
            }
            return paragraphPositions;
        }

        /// <summary>
        /// Keeps the inserted translations: their marking colour and their "translate" bookmarks
        /// made in ShowTranslateParagraphsDiffData are removed.
        /// </summary>
        private void TranslateDlgConfirmBtn_Click(object sender, EventArgs e)
        {
            Document selfActiveDocument = null;
            try
            {
                selfActiveDocument = _thisWordApp.ActiveDocument;
                if (selfActiveDocument == null)
                {
                    return;
                }
                foreach (Bookmark bookmark in selfActiveDocument.Bookmarks)
                {
                    // The prefix test matches the names built in ShowTranslateParagraphsDiffData
                    // as "translate" followed by key and offset. Any other bookmark whose name
                    // starts with that word is recoloured and deleted too.
                    if (bookmark.Name.StartsWith("translate"))
                    {
                        bookmark.Range.Font.Color = WdColor.wdColorAutomatic;
                        bookmark.Delete();
                    }
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "Error in confirm translating result.");
            }
            finally
            {
                OfficeCommon.ReleaseCOMObject(selfActiveDocument);
            }
        }

        /// <summary>
        /// True when the paragraph lies within one of the tables.
        /// </summary>
        private bool isParagraphAtTable(List<TableElement> tables, ParagraphElement paragraph)
        {
            // Containment is inclusive at both ends. A paragraph at 120..180 lies within a table
            // at 100..300, but one at 90..150 only overlaps it and is kept.
            return tables.Any(t => paragraph.Start >= t.Start && paragraph.End <= t.End);
        }

        /// <summary>
        /// Rejects the translations with one Undo, which reverts the single custom undo record that
        /// ShowTranslateParagraphsDiffData wraps around all of its insertions.
        /// </summary>
        private void TranslateDlgCancelBtn_Click(object sender, EventArgs e)
        {
            Document selfActiveDocument = null;
            try
            {
                selfActiveDocument = _thisWordApp.ActiveDocument;
                if (selfActiveDocument == null)
                {
                    return;
                }
                selfActiveDocument.Undo();
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "Error in cancel translating result.");
            }
            finally
            {
                OfficeCommon.ReleaseCOMObject(selfActiveDocument);
            }
        }

        // 处理翻译请求返回后的回调方法
        private bool FuncTranslate(TranslateArgValue translateArgValue, out EnumApplyRangeMode rangeMode)
        {
            // rangeMode defaults to All and is overwritten only if ShowTranslateParagraphsDiffData
            // returns normally; an exception leaves false and All.
            var result = false;
            Document selfActiveDocument = null;
            rangeMode = EnumApplyRangeMode.All;
            try
            {
                selfActiveDocument = _thisWordApp.ActiveDocument;
                (result, rangeMode) = ShowTranslateParagraphsDiffData(translateArgValue);
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "invoke FuncTranslate failed");
            }
            finally
            {
                if (selfActiveDocument != null)
                {
                    OfficeCommon.ReleaseCOMObject(selfActiveDocument);
                }
            }
            return result;
        }
        private (bool result, EnumApplyRangeMode rangeMode) ShowTranslateParagraphsDiffData(TranslateArgValue translateArgValue)
        {
            var result = false;
            Document selfActiveDocument = null;
            EnumApplyRangeMode rangeMode = EnumApplyRangeMode.All;
            // Screen updating is suspended during the insert loop and restored in finally,
            // including on the early return and on exceptions.
            _thisWordApp.ScreenUpdating = false;
            var undoRecord = _thisWordApp.UndoRecord;
            // All insertions share one custom undo record, so TranslateDlgCancelBtn_Click can
            // remove them with a single Undo.
            undoRecord.StartCustomRecord(PellaRia.Properties.Resources.undo_proofreading_changes);
            try
            {
                selfActiveDocument = _thisWordApp.ActiveDocument;
                if (selfActiveDocument == null)
                {
                    return (false, EnumApplyRangeMode.All);
                }
                // The paragraph offsets are computed once, before any insertion, and every
                // insertion shifts the text after it. extraLength accumulates inserted characters
                // to correct later offsets. Keys are taken in ascending order, so each correction
                // applies only to paragraphs further down.
                int extraLength = 0;
                var hunks = generateParagraphPositions();
                var hasHitIndex = 0;
                foreach (var kv in translateArgValue.OrderBy(x => x.Key))
                {
                    var index = kv.Key;
                    var orgText = kv.Value;
                    // Keys at or beyond the number of listed paragraphs are skipped and not
                    // counted in hasHitIndex.
                    if (index >= hunks.Count)
                    {
                        continue;
                    }
                    var paragraphPosition = hunks[index];
                    if (paragraphPosition == null)
                    {
                        continue;
                    }
                    // Subtracting 1 undoes the +1 from generateParagraphPositions, giving the
                    // position just after the paragraph mark. For example, if the paragraph range
                    // ended at 50 and 20 characters were inserted earlier, start is 70.
                    var originalStart = paragraphPosition.End - 1;
                    var start = originalStart + extraLength;
                    // The start is clamped into the document, at most Content.End - 1 and at least
                    // 0, before a range is made there.
                    if (start >= selfActiveDocument.Content.End)
                    {
                        start = selfActiveDocument.Content.End - 1;
                    }
                    else if (start < 0)
                    {
                        start = 0;
                    }

                    // Create a range after i-th paragraph  
                    var range = selfActiveDocument.Range(start, start);
                    // 固定追加换行符，图片后可能没有换行符~
                    var insertText = orgText.ToString().Replace("\\n", "\r") + "\r"; // 加换行符
                    // hasHitIndex counts inserted entries, so this holds for the entry inserted as
                    // number Count. That is the last one only when no key was skipped. Its extra
                    // "\r" is not added to extraLength, which matters only if more entries follow.
                    if (hasHitIndex + 1 == translateArgValue.Count)
                    {
                        // 追加个换行符
                        var tmpRange = selfActiveDocument.Range(start, start);
                        tmpRange.InsertAfter("\r");
                        // 关联后续段落的后头有可能没有换行符了
                        start = tmpRange.End;
                        range = selfActiveDocument.Range(start, start);
                        // If moving past the extra mark lands beyond the content end, the
                        // insertion point is pulled back to Content.End.
                        if(start > selfActiveDocument.Content.End)
                        {
                            start = selfActiveDocument.Content.End;
                            range = selfActiveDocument.Range(start, start);
                        }
                    }
                    // Insert the text and set it's color  
                    range.InsertBefore(insertText);
                    range.Font.Color = (WdColor)OfficeCommon.BrandColor6;

                    // Create a bookmark for the inserted text  
                    var bookmarkName = $"translate{index}{start}";
                    selfActiveDocument.Bookmarks.Add(bookmarkName, selfActiveDocument.Range(start, start + insertText.Length));

                    // Only insertText is added to the running offset. The extra "\r" from the
                    // last-entry branch is not counted.
                    extraLength += insertText.Length;
                    hasHitIndex++;
                }
                hunks?.Clear();
                result = true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "ShowTranslateParagraphsDiffData failed");
            }
            finally
            {
                undoRecord.EndCustomRecord();
                _thisWordApp.ScreenUpdating = true;

                OfficeCommon.ReleaseCOMObject(selfActiveDocument);
            }
            // rangeMode is never reassigned in this method, so it always returns All.
            return (result, rangeMode);
        }
    }
}
