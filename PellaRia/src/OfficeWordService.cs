/*
 * Connects the add-in's task pane and ribbon callers to Word through IOfficeWordService. Most
 * members forward straight to the shared WordFunctions instance. The rest work on the live Word
 * application: they clear formatting inside one undo record, select paragraphs whose text matches
 * a layout rule's regex, hand an AI layout request to the chat panel, open the backup manager and
 * build the agent navigation menu. All Word access goes through the Application object captured
 * once in the constructor, and every method that fetches the active document or selection releases
 * those COM references in its finally block.
 */
using Microsoft.Office.Interop.Word;
using Newtonsoft.Json;
using CyroTra;
using CyroTra.DocLayouts;
using CyroTra.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace PellaRia
{
    public class OfficeWordService : IOfficeWordService
    {
        private ThisAddIn _MyThisAddin;
        /// <summary>
        /// Taken from Globals.ThisAddIn at construction; every Word call in this class goes through
        /// this single Application reference.
        /// </summary>
        private Microsoft.Office.Interop.Word.Application _thisWordApp;

        /// <summary>
        /// Context supplying the logger, ini access, the app-data database helper (backups, custom
        /// prompts) and the user program-data directory.
        /// </summary>
        private readonly AppBaseCtx _AppCtx;
        private readonly IniOperations _IniOp;
        private readonly Serilog.ILogger _AppLogger;
        private readonly WordFunctions _MyWordFuncs;
        private readonly UserManager _UserMgr;

        /// <summary>
        /// Reads Globals.ThisAddIn and its Application immediately, so the add-in must already be
        /// initialised when this service is constructed.
        /// </summary>
        public OfficeWordService(AppBaseCtx appCtx, WordFunctions wordFuncs, UserManager userMgr)
        {
            _AppCtx = appCtx;
            _IniOp = appCtx.IniOp;
            _AppLogger = appCtx.AppLogger;

            _MyThisAddin = Globals.ThisAddIn;
            _thisWordApp = _MyThisAddin.Application;
            _MyWordFuncs = wordFuncs;
            _UserMgr = userMgr;
        }

        /// <summary>
        /// The caller's rule object is passed by ref so WordFunctions can fill or replace it; the
        /// bool is passed through unchanged.
        /// </summary>
        public bool GetSelectedRangeLayoutStyleRule(ref LayoutStyleRule layoutStyleRule)
        {
            return _MyWordFuncs.GetSelectedRangeLayoutStyleRule(ref layoutStyleRule);
        }

        public string GetSelectedRangePreviewText()
        {
            return _MyWordFuncs.GetSelectedRangePreviewText();
        }

        public bool ApplyArticleRangeLayoutRule(LayoutStyleRule styleRule)
        {
            return _MyWordFuncs.ApplyArticleRangeLayoutRule(styleRule);
        }

        /// <summary>
        /// Runs the layout directly with an empty user-argument dictionary, without going through
        /// the AI chat panel as FuncArticleLayoutV2 does.
        /// </summary>
        public bool FuncArticleLayoutV2Local(LayoutTemplateDef layoutTemplate, bool baseOnly)
        {
            Dictionary<string, object> userArgs = new Dictionary<string, object>();

            return _MyWordFuncs.FuncArticleLayoutV2(layoutTemplate, userArgs, baseOnly);
        }

        /// <summary>
        /// Returns true as soon as the request has been handed to the chat panel, not when the AI
        /// reply has been applied; any exception is logged by its stack trace and yields false.
        /// </summary>
        public bool FuncArticleLayoutV2(LayoutTemplateDef layoutTemplate)
        {
            bool isSuccess = false;
            try
            {
                if (layoutTemplate == null)
                {
                    return false;
                }

                // Item1 is the system prompt text and Item2 the document content for the layout
                // function; an empty second argument means no extra input is supplied.
                var tipInfo = _MyThisAddin.GetFuncIdChatBaseInfo(FUNCTION_ID.FUNCTION_ID_ODF_GETLAYOUTV2, "");
                var systemTipText = tipInfo.Item1;
                var content = tipInfo.Item2;

                // With no content there is nothing to send, so the template is not recorded
                // either.
                if (string.IsNullOrEmpty(content))
                {
                    return false;
                }
                // The template id and active template are stored before the panel request, so they
                // are already set when the auto-sent chat starts.
                _MyWordFuncs.SetLastLayoutTemplateId(layoutTemplate.Id);
                _MyWordFuncs.SetActiveDocLayoutTemplate(layoutTemplate);
                // The request uses the JSON-format function id rather than the id used to fetch
                // the prompt, is auto-sent, and prefixes the chat input with the /ai_layout_v2
                // command.
                _MyThisAddin.ActiveDocumentFuncIdChatSendtoAIPanel(
                        new FuncIdChatSendToAIPanelArgs()
                        {
                            NavPageIdx = EnumNavPageIdx.NavFunctionChat,  // 发送到功能聊天面板
                            ChatFuncId = FUNCTION_ID.FUNCTION_ID_ODF_GETLAYOUTV2_JSON_FOMAT_BY_AI,
                            SystemTipText = systemTipText,
                            HasContent = true,
                            Content = content,
                            ChatInputText = "/ai_layout_v2: " + Properties.Resources.OnekeyLayoutChatText,
                            InvokeAIPanelFunctions = null,
                            AutoSendChat = true,
                        }
                    );
                isSuccess = true;
            }
            catch (Exception exMsg)
            {
                _AppLogger.Error(exMsg.StackTrace);
            }

            return isSuccess;
        }

        /// <summary>
        /// Returns false when there is no active document, nothing could be selected, or any
        /// exception occurred, since exceptions are swallowed here.
        /// </summary>
        public bool ClearDocumentParagraphsFormatting()
        {
            bool isSucceed = false;
            Selection wordActiveSelection = null;
            Microsoft.Office.Interop.Word.Document wordDocument = null;
            // Opening a custom undo record makes the whole clear one undo step; the finally block
            // closes it on every path, including the early returns.
            UndoRecord undoRec = _thisWordApp.UndoRecord;

            undoRec.StartCustomRecord("undo article layout clear");
            try
            {
                wordDocument = _thisWordApp.ActiveDocument;
                if(wordDocument == null)
                {
                    return false;
                }
                wordActiveSelection = _thisWordApp.Selection;
                // A selection spanning position 0 to the end of the document content is treated as
                // whole-document and cleared as is; any other selection is first replaced by the
                // range WordFunctions picks.
                if (wordActiveSelection.Start == 0 && wordActiveSelection.End == wordDocument.Content.End)
                {
                    isSucceed = _MyWordFuncs.ClearSelectionFormatting(wordActiveSelection);
                }
                else
                {
                    // The out flag about ignoring the selection type is not used here; only the
                    // returned range matters.
                    var selectedRange = _MyWordFuncs.GetActiveDocumentCurcorSelectedRange(out bool ignoreSelectionType);
                    if (selectedRange != null)
                    {
                        selectedRange.Select();
                        // Selection is re-read after Select() so the clear works on the newly
                        // selected range rather than the earlier Selection reference.
                        wordActiveSelection = wordDocument.Application?.Selection;
                        if (wordActiveSelection == null)
                        {
                            return false;
                        }
                        isSucceed = _MyWordFuncs.ClearSelectionFormatting(wordActiveSelection);
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                undoRec.EndCustomRecord();
                CyroTra.OfficeCommon.ReleaseCOMObject(wordActiveSelection);
                CyroTra.OfficeCommon.ReleaseCOMObject(wordDocument);
            }
            return isSucceed;
        }

        /// <summary>
        /// Builds the selection paragraph by paragraph from the start of the current selection; the
        /// template argument does not affect which text is selected.
        /// </summary>
        public bool SelectAllContentLayoutRule(LayoutTemplateDef layoutTemplate)
        {
            bool isSucceed = false;
            Selection wordActiveSelection = null;
            Microsoft.Office.Interop.Word.Document wordDocument = null;
            try
            {
                wordDocument = _thisWordApp.ActiveDocument;
                if (wordDocument == null)
                {
                    return false;
                }
                Object missing = System.Reflection.Missing.Value;

                // Collapsing to the start gives an empty selection, so the loop can grow it from
                // that point.
                _thisWordApp.Selection.Collapse(WdCollapseDirection.wdCollapseStart);
                wordActiveSelection = _thisWordApp.Selection;
                // 先选中所有段落
                for (var i = 1; i <= wordDocument.Paragraphs.Count; i++)
                {
                    var currentSelectRange = wordDocument.Paragraphs[i];
                    if (currentSelectRange != null)
                    {
                        // Range is re-read from the selection on every pass, so each MoveEnd adds
                        // one more paragraph to what earlier passes selected; a 4-paragraph
                        // document therefore gets 4 one-paragraph extensions.
                        var tmpRange = wordActiveSelection.Range;
                        missing = WdUnits.wdParagraph;
                        tmpRange.MoveEnd(ref missing, 1);
                        tmpRange.Select();
                    }
                }
                isSucceed = true;
            }
            catch (Exception exMsg)
            {
                _AppLogger.Error(exMsg, "SelectAllContentLayoutRule fail");
            }
            finally
            {
                CyroTra.OfficeCommon.ReleaseCOMObject(wordActiveSelection);
                CyroTra.OfficeCommon.ReleaseCOMObject(wordDocument);
            }

            return isSucceed;
        }

        /// <summary>
        /// Returns -1 for a null rule or no active document, 0 when the rule has no regex, and
        /// otherwise the number of matching paragraphs selected; after an exception it returns the
        /// count reached so far.
        /// </summary>
        public int SelectContentByLayoutRule(LayoutStyleRule styleRule)
        {
            int changedIdx = 0;
            Selection wordActiveSelection = null;
            Microsoft.Office.Interop.Word.Document wordDocument = null;
            try
            {
                if (styleRule == null)
                {
                    return -1;
                }

                // A null compiled regex means the rule has no match pattern, which is reported as
                // 0 matches rather than as an error.
                System.Text.RegularExpressions.Regex regStyleRule = styleRule.GetMatchRuleCompiled();
                if (regStyleRule == null)
                {
                    // 正则表达式为空时，不选择文本内容
                    return 0;
                }

                wordDocument = _thisWordApp.ActiveDocument;
                if (wordDocument == null)
                {
                    return -1;
                }

                // Paragraph texts equal to any of these strings are not tested on their own; after
                // the stripping and Trim below, only "/" can still equal one.
                HashSet<string> nonTestSources = new HashSet<string>()
                {
                    "\r", "\n", "\t", "/", " ",
                };

                // 光标移动到文档开头
                _thisWordApp.Selection.Collapse(WdCollapseDirection.wdCollapseStart);
                wordActiveSelection = _thisWordApp.Selection;
                // HomeKey with wdStory moves the cursor to the very start of the document before
                // matching begins.
                wordActiveSelection.HomeKey(WdUnits.wdStory, System.Reflection.Missing.Value);

                int changedParaIdx = -1;

                // 遍历 WordDocument 中的每一个段落 Paragraph
                for (int i = 1; i <= wordDocument.Paragraphs.Count; i++)
                {
                    var currentSelectRange = wordDocument.Paragraphs[i];
                    if (currentSelectRange == null)
                    {
                        continue;
                    }
                    var srcText = currentSelectRange?.Range?.FormattedText;
                    // Carriage returns, line feeds and tabs are removed and the ends trimmed
                    // before matching, so the regex sees one cleaned line; paragraphs left empty,
                    // such as blank lines, are skipped.
                    var formattedContentText = srcText?.Text.Replace("\r", "").Replace("\n", "").Replace("\t", "").Trim();
                    if (string.IsNullOrEmpty(formattedContentText))
                    {
                        continue;
                    }

                    // 统计有效位置数量
                    changedParaIdx++;

                    // srcText is non-null and formattedContentText non-blank at this point, so in
                    // practice only the nonTestSources check can make this false.
                    bool canTestMatch = srcText != null
                        && !string.IsNullOrWhiteSpace(formattedContentText)
                        && !nonTestSources.Any(x => formattedContentText == x);

                    bool containInlineShapes = currentSelectRange?.Range?.InlineShapes.Count > 0;

                    bool containTableShapes = currentSelectRange?.Range?.Tables.Count > 0;

                    // A paragraph that fails the text test is skipped only when it has inline
                    // pictures or tables, or when the document contains any floating shapes;
                    // otherwise it still goes to the regex.
                    if (!canTestMatch && (containInlineShapes || containTableShapes || currentSelectRange.Range.Document.Shapes.Count > 0))
                    {
                        continue;
                    }

                    // Match succeeds if the pattern is found anywhere in the cleaned text, unless
                    // the pattern itself is anchored.
                    bool isMatch = regStyleRule.Match(formattedContentText).Success;
                    if (isMatch)
                    {
                        currentSelectRange.Range.Select();
                        // ExtendMode is switched on right after the first match is selected and
                        // left on for the following matches.
                        if (changedIdx == 0)
                        {
                            wordActiveSelection.ExtendMode = true;
                        }
                        // Each match adds a 200 ms pause, so 10 matching paragraphs add about 2
                        // seconds to the call.
                        System.Threading.Thread.Sleep(200);
                        changedIdx++;
                    }
                }

                // ExtendMode is reset here and again in finally, so Word is not left in extend
                // mode even when the loop throws.
                wordActiveSelection.ExtendMode = false;
            }
            catch (Exception exMsg)
            {
                _AppLogger.Error(exMsg, "SelectAllContentLayoutRule fail");
            }
            finally
            {
                if (wordActiveSelection != null)
                {
                    wordActiveSelection.ExtendMode = false;
                    CyroTra.OfficeCommon.ReleaseCOMObject(wordActiveSelection);
                }

                if (wordDocument != null)
                {
                    CyroTra.OfficeCommon.ReleaseCOMObject(wordDocument);
                }
            }
            return changedIdx;
        }

        /// <summary>
        /// Appends the rules read from the template file to the caller's list without clearing it;
        /// a null list or a null result gives false and leaves the list unchanged.
        /// </summary>
        public bool GetLayoutStyleRuleListFromDotFile(string dotFile, ref List<LayoutStyleRule> layoutStyleRules)
        {
            bool isSuccess = false;
            try
            {
                if (layoutStyleRules == null)
                {
                    return false;
                }
                var resultRules = _MyWordFuncs.GetLayoutStyleRuleListFromDotFile(dotFile);
                if (resultRules != null)
                {
                    layoutStyleRules.AddRange(resultRules);
                    isSuccess = true;
                }
            }
            catch(Exception exMsg)
            {
                _AppLogger.Error(exMsg, "GetLayoutStyleRuleListFromDotFile fail");
            }
            return isSuccess;
        }

        /// <summary>
        /// minLength defaults to 5; the length rules and the errMsg text come from WordFunctions.
        /// </summary>
        public string GetWordSelectionPlainText(EnumSelectionType selectionType, int maxLength, out string errMsg, int minLength = 5)
        {
            return _MyWordFuncs.GetWordSelectionPlainText(selectionType, maxLength, out errMsg, minLength);
        }

        public LayoutTemplates GetLayoutTemplatesManager()
        {
            return _MyWordFuncs.GetLayoutTemplatesManager();
        }

        public void SetActiveDocLayoutTemplate(LayoutTemplateDef layoutStyleTemplate)
        {
            _MyWordFuncs.SetActiveDocLayoutTemplate(layoutStyleTemplate);
        }

        public LayoutTemplateDef GetActiveDocLayoutTemplate()
        {
            return _MyWordFuncs.GetActiveDocLayoutTemplate();
        }

        /// <summary>
        /// Works on the active document's full path; any failure, including no open document, is
        /// only written to the console.
        /// </summary>
        public void RestoreBackupHistoryBtn_Click()
        {
            try
            {
                var docFileName = _thisWordApp.ActiveDocument.FullName;
                var backupHistories = _AppCtx.AppDataDBHelper.GetBackupHistories(docFileName, null);
                // When there is no history record, the user gets a message and no form opens.
                if (backupHistories == null || backupHistories.Count < 1)
                {
                    System.Windows.Forms.MessageBox.Show(Properties.Resources.NoBackupHistories);
                    return;
                }
                try
                {
                    // The document's history records other than those already read are looked up,
                    // then their files and records are deleted. Errors are ignored, and the form
                    // gets the list read first.
                    var ids = backupHistories.Select(i => i.Id).ToList();
                    var backupHistories2 = _AppCtx.AppDataDBHelper.GetBackupHistories(docFileName, ids.ToArray());
                    foreach (var backup in backupHistories2)
                    {
                        if(File.Exists(backup.ToPath))
                        {
                            File.Delete(backup.ToPath);
                        }
                        _AppCtx.AppDataDBHelper.DelBackupRecord(backup.Id);
                    }

                }
                catch { }
                // The form receives the list read first, so the records deleted just above are
                // never shown.
                var backupForm = new WinFormUI.FrmBackupManager(_thisWordApp,_AppCtx, _MyWordFuncs, backupHistories);
                backupForm.Show();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Returns at most 5 menu items: valid custom prompts saved locally come first, then system
        /// items for the function fill the remaining slots. The title is empty for unmapped
        /// function ids.
        /// </summary>
        public (string titleTip, List<NavFuncItemModel> navFuncs) GetAgentNavigationMenus(FUNCTION_ID FunctionId)
        {
            string titleTip = string.Empty;
            List<NavFuncItemModel> navFuncs = new List<NavFuncItemModel>();
            try
            {
                var promptCatByFunc = "";
                // Each supported function maps to a category key in the menu data; any other id
                // leaves the key empty, so only local custom prompts can appear for it.
                switch (FunctionId)
                {
                    case FUNCTION_ID.FUNCTION_ID_1006_POLISH:
                        promptCatByFunc = "word_nav_polish";
                        titleTip = Properties.Resources.PolishSelectModeTitle;
                        break;

                    case FUNCTION_ID.FUNCTION_ID_1010_PROOFREADING:
                        promptCatByFunc = "word_nav_proofread";
                        titleTip = Properties.Resources.ProofreadingSelectModeTitle;
                        break;

                    case FUNCTION_ID.FUNCTION_ID_1007_TRANSLATE:
                        promptCatByFunc = "word_nav_translate";
                        titleTip = Properties.Resources.TranslateSelectModeTitle;
                        break;

                    case FUNCTION_ID.FUNCTION_ID_1005_CONTINUE_WRITE:
                        promptCatByFunc = "word_nav_continue_writting";
                        titleTip = Properties.Resources.ContinuationSelectModeTitle;
                        break;

                    default:
                        break;
                }

                // Used both as the maximum passed to the database query and as the total menu
                // size.
                var defCustom2Limit = 5;
                // 获取本地菜单数据
                var localCustomItems = _AppCtx.AppDataDBHelper.GetCustomPromptInfosByFuncId(FunctionId, defCustom2Limit);
                // Each stored prompt holds a JSON menu item; entries that fail to parse are
                // skipped silently.
                if (localCustomItems?.Count > 0)
                {
                    foreach (var prompt in localCustomItems)
                    {
                        if (!string.IsNullOrEmpty(prompt.CustomPrompt))
                        {
                            try
                            {
                                var retNavFuncItem =
                                    JsonOperationModelBase<NavFuncItemModel>.FromJson<NavFuncItemModel>(prompt.CustomPrompt);
                                navFuncs.Add(retNavFuncItem);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
                // Five valid local items fill the menu, so system items are not read at all.
                if (navFuncs.Count >= defCustom2Limit)
                {
                    return (titleTip, navFuncs);
                }
                // For example, 3 local items leave room for 2 system items.
                var needWithSysCount = defCustom2Limit - navFuncs.Count;

                // 获取用户菜单数据
                Dictionary<string, List<NavFuncItemModel>> cacheData = null;
                // Menu data from the signed-in user's worker config wins; the local data file is
                // read only when that config is missing or empty.
                var retUserConfigCached = _UserMgr?.WorkerConfig?.WordNavFuncItems;
                if (retUserConfigCached?.Count > 0)
                {
                    cacheData = retUserConfigCached;
                }
                else
                {
                    // 获取本地AI提取的菜单数据
                    var dataFile = Path.Combine(_AppCtx.UserProgramDataDir, "data", "word-nav-items.data");
                    if (File.Exists(dataFile))
                    {
                        cacheData =
                            JsonConvert.DeserializeObject<Dictionary<string, List<NavFuncItemModel>>>(File.ReadAllText(dataFile, Encoding.UTF8));
                    }
                }

                // A missing category key, empty menu data or an empty key adds nothing, and the
                // menu stays at the local items.
                if (cacheData?.Count > 0
                    && !string.IsNullOrEmpty(promptCatByFunc)
                    && cacheData.TryGetValue(promptCatByFunc, out List<NavFuncItemModel> resultEmailNavFuncItems))
                {
                    // Each item is copied through a JSON round trip before FunctionId is set, so
                    // the cached lists are not changed; Take keeps only the free slots.
                    foreach (var prompt in resultEmailNavFuncItems.Select(item =>
                        JsonConvert.DeserializeObject<NavFuncItemModel>(JsonConvert.SerializeObject(item))).ToList().Take(needWithSysCount).ToList())
                    {
                        prompt.FunctionId = FunctionId;
                        navFuncs.Add(prompt);
                    }
                }
                // An empty result is still returned, but the user is told that no menu exists for
                // this function.
                if (navFuncs?.Count <= 0)
                {
                    System.Windows.MessageBox.Show(
                        string.Format(Properties.Resources.NavFuncsMenuMissedTip, titleTip),
                       Properties.Resources.AppTitle,
                       System.Windows.MessageBoxButton.OK
                    );
                }
            }
            catch (Exception exMsg)
            {
                // After an exception, whatever was collected so far is returned together with the
                // title.
                _AppLogger.Error(exMsg, $"get agent navigation menus.");
            }

            return (titleTip, navFuncs);
        }
    }
}
