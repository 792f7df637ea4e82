/*
 * Runs a chat panel where the user asks a language model to lay out the active Word document. A
 * send checks login off the UI thread, then SendChatEvent builds the request and
 * SubmitConversationMessageWithAuth screens it, shows the user's text and submits it in the
 * background. Streamed SSE events reach LayoutOnSSEMessageReceived, which creates or extends the
 * last assistant item. After a stream ends without error, PostProcessChatOutput turns any returned
 * functions into dialogs, cards or direct calls. Conversation id, message id and reply text are
 * shared between background tasks and the UI thread, and the submit and SSE paths change the item
 * list through Dispatcher.Invoke.
 */
using HandyControl.Controls;
using HandyControl.Data;
using CyroTra.ChatUI;
using CyroTra.Controls;
using CyroTra.DocLayouts;
using CyroTra.Properties;
using CyroTra.Services;
using Serilog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace CyroTra.Pages
{
    /// <summary>
    /// FastLayoutChatPage.xaml 的交互逻辑
    /// </summary>
    public partial class FastLayoutChatPage : Page, IAINotifiablePage
    {
        /// <summary>
        /// Page view model and DataContext. Its OutputListItemsVM is one collection under three
        /// names: this view model's property, _FastLayoutOutputListItemViewModel and the
        /// ItemsSource of LayoutChatOutListBox, all wired in the constructor.
        /// </summary>
        private readonly FastLayoutPanelPageViewModel _FastLayoutPanelPageVM = new FastLayoutPanelPageViewModel();
        private readonly ChatServiceProvider _ChatProvider;
        private readonly AppBaseCtx _AppCtx;

        private readonly ILogger _AppLogger;
        private readonly IniOperations _IniOp;
        private readonly ExtendManager _ExtMgr;
        private readonly UserManager _UserMgr;

        /// <summary>
        /// Assistant text gathered for the current turn from SSE chunks.
        /// LayoutResetLastConversationVars empties it before each submit, and after the stream ends
        /// it is saved to local history when not empty.
        /// </summary>
        private string _LastLayoutConversationChatText { get; set; }
        private string _LastLayoutConversationReasoningContent { get; set; }

        /// <summary>
        /// Message id taken from the first SSE text event of a turn. While it is empty, the next
        /// text event starts a new assistant item instead of appending. It is also sent in the stop
        /// request.
        /// </summary>
        private string _LastLayoutMessageId { get; set; }

        /// <summary>
        /// Last parsed SSE payload of the turn. PostProcessChatOutput reads its function list and
        /// next-context token limit once the stream ends.
        /// </summary>
        private RespConversationDataModel _LastChattingRespConversationData { get; set; }
        /// <summary>
        /// Marked volatile because a background task writes it after a successful submit while the
        /// UI thread reads it. Null or empty makes SendChatEvent build a first-turn request that
        /// carries the whole document; otherwise a follow-up request is built on this id.
        /// </summary>
        private volatile string _LastFastLayoutConversationId = null;

        /// <summary>
        /// Document text that was last sent or recorded. Follow-up turns compare a fresh read
        /// against it and add the document to the request only when the two differ.
        /// </summary>
        private volatile string _LastDocumentContent = null;
        /// <summary>
        /// Typeset rules recorded on the first turn. Follow-up turns replace it when the new rule
        /// list is not sequence-equal to it.
        /// </summary>
        private volatile List<Dictionary<string, string>> _LastDocumentTypesetArgs = null;

        /// <summary>
        /// Private model server host copied from the model data on each submit. When empty, no
        /// local server is started; the value is also handed to UserManager for submit, streaming
        /// and stop calls.
        /// </summary>
        private string _LLMPrivateServerHost { get; set; }

        /// <summary>
        /// Same instance as _FastLayoutPanelPageVM.OutputListItemsVM; both names are used below and
        /// any change through one shows through the other.
        /// </summary>
        private readonly ObservableCollection<ChatUI.OutputListItemViewModel> _FastLayoutOutputListItemViewModel;
        private ConversationHistoryManager _ConversationHistoryMgr { get; set; }

        /// <summary>
        /// Takes all services from the chat provider, builds the XAML tree, binds the list and
        /// reads saved state. InitializeComponent must come before InitLayoutChatPage, which sets
        /// DeepThinkSwithBtn, a control created by that call.
        /// </summary>
        public FastLayoutChatPage(ChatUI.ChatServiceProvider chatProvider)
        {
            _ChatProvider = chatProvider;
            _AppCtx = chatProvider.AppServicePv.AppCtx;
            _AppLogger = _AppCtx.AppLogger;
            _IniOp = _AppCtx.IniOp;
            _UserMgr = chatProvider.AppServicePv.UserManager;
            _ExtMgr = chatProvider.AppServicePv.ExtendManager;
            _ConversationHistoryMgr = chatProvider.ConversationHistoryMgr;

            InitializeComponent();
            DataContext = _FastLayoutPanelPageVM;
            // The list box shows the view model's item collection, so every Add or Remove on it
            // updates the chat area.
            this.LayoutChatOutListBox.ItemsSource = _FastLayoutPanelPageVM.OutputListItemsVM;
            _FastLayoutOutputListItemViewModel = _FastLayoutPanelPageVM.OutputListItemsVM;

            // Gives the model selector's adjust command a handler that opens the model settings
            // page.
            _FastLayoutPanelPageVM.SelectedLLMModelVM.AdjustLLModelSettingCommand = new ChatUI.RelayCommand(AdjustLLModelSetting);
            // Restores the WordLayout conversation id kept by the history manager, so the next
            // send continues that conversation as a follow-up turn.
            _LastFastLayoutConversationId = _ConversationHistoryMgr.GetValidCurrentConversationId(EnumConversationSceneId.WordLayout);

            InitLayoutChatPage();

            // 页面加载完成事件
            Loaded += async (s, e) =>
            {
                // Each Loaded event refreshes the selected model info and reloads local history,
                // clearing the list before the history items are added.
                await LoadedInitLayoutChatPage();
            };
        }

        /// <summary>
        /// Sets the logo and the deep-think toggle. When the settings key is missing, the toggle
        /// starts off.
        /// </summary>
        private void InitLayoutChatPage()
        {
            // 设置图标
            BitmapImage iconImage = _ExtMgr.OEMConfigMgr?.GetAppLogo48();
            // An OEM logo is optional; when none is returned, the view model's logo is left as it
            // was.
            if (iconImage != null)
            {
                _FastLayoutPanelPageVM.AppLogo = iconImage;
            }

            // 深度思考开关状态
            if (_IniOp.IsSettingKeyExist("AppSetting", "EnabledDeepThink"))
            {
                // Reads the saved toggle state from the AppSetting section, with false as the read
                // default.
                bool enabledDeepThink = _IniOp.ReadBool("AppSetting", "EnabledDeepThink", false);
                this.DeepThinkSwithBtn.IsChecked = enabledDeepThink;
            }
            else
            {
                this.DeepThinkSwithBtn.IsChecked = false;
            }
        }

        /// <summary>
        /// 打开LLM模型设置
        /// </summary>
        private void AdjustLLModelSetting()
        {
            // Opens the settings window on the model page; any failure is only logged.
            try
            {
                _ChatProvider.MainPage.OpenSettingsWindow(EnumSettingPageIdx.LLMModelSetting);
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "adjust llm setting exception.");
            }
        }

        /// <summary>
        /// 加载完成后初始化页面数据
        /// </summary>
        /// <returns></returns>
        private async Task LoadedInitLayoutChatPage()
        {
            // Runs without await and updates the model title and the input length limit before
            // history starts to load.
            RefreshSelectedLLMModelUIAsync();
            await LoadLayoutHistoryLocalAsync();
        }

        /// <summary>
        /// Loads WordLayout history through the history manager and rebuilds the list from it. A
        /// null or empty history leaves the current items untouched, and failures are only logged.
        /// </summary>
        private async Task LoadLayoutHistoryLocalAsync()
        {
            try
            {
                //加载本地聊天历史
                await _ConversationHistoryMgr.LoadChattingHistoryLocalAsync(EnumConversationSceneId.WordLayout, 10);
                List<RoleChatMessageModel> chatHistory = _ConversationHistoryMgr.GetLocalConversationHistoryList(EnumConversationSceneId.WordLayout);
                if (chatHistory != null && chatHistory.Count > 0)
                {
                    // 更新UI界面
                    this.Dispatcher.Invoke(() =>
                    {
                        // The list is cleared before refilling. Each entry goes through
                        // LayoutAddOutChatItemAsync with the end flag, so entries with empty
                        // content are skipped, text is trimmed, and an entry whose role matches
                        // the item before it replaces that item.
                        _FastLayoutOutputListItemViewModel.Clear();
                        foreach (RoleChatMessageModel item in chatHistory)
                        {
                            LayoutAddOutChatItemAsync(item, true);
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                //加载本地聊天历史异常.
                _AppLogger.Error(ex, "load layout history local failed.");
            }
        }

        /// <summary>
        /// 重新生成按钮点击事件
        /// 重新生成最后一个用户发送的问题
        /// 将消息列表用户发送的最后一条信息移除，并重新发送
        /// </summary>
        private void LayoutRegenerateBtn_Click(object sender, RoutedEventArgs e)
        {
            // Resends the last question: its text goes back into the input box, that item and all
            // later items are removed, and the normal send path runs again. Without any user item,
            // nothing happens.
            try
            {
                //重新生成最后一个用户的问话
                ChatUI.OutputListItemViewModel lastUserQuestion = _FastLayoutPanelPageVM.OutputListItemsVM.LastOrDefault(x => x.Role == RoleType.User);
                if (lastUserQuestion == null)
                {
                    return;
                }

                // The input box is filled first because SendChatEvent reads the question from the
                // box, not from the removed item.
                this.LayoutInputChatText.Text = lastUserQuestion.RoleChatData.ChatText;
                int startIndex = _FastLayoutPanelPageVM.OutputListItemsVM.IndexOf(lastUserQuestion);
                // The removal runs from the last user message to the end of the list. The start is
                // the item's current position. For example, position 4 in a list of 7 removes 3
                // items, the question and both replies.
                int count = (_FastLayoutPanelPageVM.OutputListItemsVM.Count - startIndex);
                ChatUI.OutputListItemViewModel.RemoveRange(_FastLayoutPanelPageVM.OutputListItemsVM, startIndex, count);

                LayoutChatInputSetFocus();
                // The send button is passed as sender because LayoutSendChatBtn_Click returns at
                // once when the sender is not a Button.
                LayoutSendChatBtn_Click(LayoutSendChatBtn, null);
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "generate chat text failed");
            }
        }

        /// <summary>
        /// Focuses the input box and puts the caret after its last character; any failure only logs
        /// the stack trace.
        /// </summary>
        private void LayoutChatInputSetFocus()
        {
            try
            {
                this.LayoutInputChatText.Focus();
                this.LayoutInputChatText.CaretIndex = this.LayoutInputChatText.Text.Length;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// 停止聊天
        /// </summary>
        private void LayoutStopChatBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Disabled first so the stop request cannot be sent twice at once.
                this.LayoutStopChatBtn.IsEnabled = false;
                // Stopping runs off the UI thread with a 5 second timeout. The button is
                // re-enabled when the stop call ends, whether or not it succeeded.
                Task.Run(async () =>
                {
                    // The ids are read when the background task runs, so it stops whatever
                    // conversation and message are current at that moment.
                    await LayoutStopChattingAsync(_LastFastLayoutConversationId, _LastLayoutMessageId, LayoutStopChatBtn);
                });
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "stop chat btn click error");
            }
        }

        /// <summary>
        /// Enter sends unless Shift is held, so Shift+Enter is left to the text box. The check runs
        /// on key up.
        /// </summary>
        private void LayoutInputChatText_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return && System.Windows.Input.Keyboard.Modifiers != System.Windows.Input.ModifierKeys.Shift)
            {
                // While an input method is composing text, Enter confirms the composed word and
                // must not send the message.
                if (WPFCommon.IsInputMethodInputWord(this.LayoutInputChatText))//检查回车是否用于输入文字
                    return;
                e.Handled = true;
                // The event is marked handled and the send button's handler is called directly,
                // with the button as sender.
                LayoutSendChatBtn_Click(LayoutSendChatBtn, null);
            }
        }

        /// <summary>
        /// Builds the request on the UI thread from the input box, the active document and a layout
        /// template, then hands it to SubmitConversationMessage. Validation errors appear as local
        /// error items, and any exception shows the generic submit failure.
        /// </summary>
        private void SendChatEvent()
        {
            string errMsg;
            try
            {
                string userChatText = this.LayoutInputChatText.Text?.Trim();
                // Empty or whitespace-only input only refocuses the box; no error item is added.
                if (string.IsNullOrEmpty(userChatText))
                {
                    this.LayoutInputChatText.Focus();
                    return;
                }

                userChatText = this.LayoutInputChatText.Text.Trim();

                int inputTextMaxLength = _FastLayoutPanelPageVM.InputTextMaxLength;
                // Trimmed text must be between 2 characters and InputTextMaxLength. For example,
                // with a limit of 2000, "a" and a 2001-character text are rejected with the
                // length-limit error item, while "ab" passes.
                if (userChatText.Length < 2 || userChatText.Length > inputTextMaxLength)
                {
                    errMsg = string.Format(Properties.Resources.TokenSizeLimitPer, 3, inputTextMaxLength);
                    LayoutShowLocalSysErrorAsync(errMsg);
                    _AppLogger.Error(errMsg);
                    return;
                }

                int maxDocumentLen = _FastLayoutPanelPageVM.InputTextMaxLength;
                // Reads the whole document with list formatting, capped at the same limit as the
                // input text. This text becomes the first-turn Content or is compared against the
                // last sent document on later turns.
                string docRawContent = _ChatProvider.AppServicePv.OfficeService.WordService.GetWordSelectionPlainText(EnumSelectionType.FullDocumentWithListFormat, maxDocumentLen, out errMsg, 5);

                //获取当前渲染样式模板
                LayoutTemplateDef currentLayoutTemplate = _ChatProvider.AppServicePv.OfficeService
                .WordService.GetActiveDocLayoutTemplate();
                //当前文档没有模板，则使用最近使用的模板
                if (currentLayoutTemplate == null)
                {
                    // A document without its own template uses the template last used, looked up
                    // by id in the template manager.
                    LayoutTemplates templatesMgr = _ChatProvider.AppServicePv.OfficeService.WordService.GetLayoutTemplatesManager();
                    string tplId = templatesMgr.GetLastLayoutTemplateId();
                    currentLayoutTemplate = templatesMgr.GetLayoutTemplate(tplId);
                }
                //获取当前文档排版规则
                var typesetRuleList = currentLayoutTemplate.GetLayoutRequestArgs();

                ReqConversationModel req = null;
                // First turn: no conversation exists yet, so the whole document is the request
                // content under the article layout function, and the document and rules are
                // recorded for later comparison.
                if (string.IsNullOrEmpty(_LastFastLayoutConversationId))
                {
                    _LastDocumentContent = docRawContent;
                    _LastDocumentTypesetArgs = typesetRuleList;
                    req = new ReqConversationModel
                    {
                        ConversationId = "",
                        MsgId = "",
                        FunctionId = FUNCTION_ID.article_layout_v2,
                        ConversationSceneId = EnumConversationSceneId.WordLayout,
                        Content = docRawContent,
                        Args = new Dictionary<string, object>(),
                        MetaData = null
                    };
                    // The "rules" argument is added only when the template returned at least one
                    // rule.
                    if (typesetRuleList != null && typesetRuleList.Count > 0)
                    {
                        req.Args.Add("rules", typesetRuleList);
                    }
                }
                else
                {
                    // Follow-up turn: the user's text is the content, and the document is included
                    // under "content" only when it changed. For example, two questions in a row
                    // without editing the document send the document with neither of them, since
                    // it already went with the first turn.
                    bool bUpdateDocContent = false;
                    if (_LastDocumentContent != docRawContent)
                    {
                        _LastDocumentContent = docRawContent;
                        bUpdateDocContent = true;
                    }

                    // SequenceEqual compares the dictionaries with their Equals method, which for
                    // Dictionary is reference identity. When the stored list is null, it stays
                    // null here.
                    if (_LastDocumentTypesetArgs != null && !_LastDocumentTypesetArgs.SequenceEqual(typesetRuleList))
                        _LastDocumentTypesetArgs = typesetRuleList;

                    req = new ReqConversationModel
                    {
                        ConversationId = _LastFastLayoutConversationId,
                        MsgId = "",
                        FunctionId = FUNCTION_ID.None,
                        ConversationSceneId = EnumConversationSceneId.WordLayout,
                        Content = userChatText,
                        Args = null,
                        MetaData = new ReqConversationMetaData
                        {
                            WordData = new Dictionary<string, object>()
                        }
                    };

                    // Rules are sent on every follow-up turn that has any, changed or not.
                    if (bUpdateDocContent == true) req.MetaData.WordData.Add("content", _LastDocumentContent);
                    if (typesetRuleList != null && typesetRuleList.Count > 0)
                    {
                        req.MetaData.WordData.Add("typeset_rules", typesetRuleList);
                    }
                }

                // The request's deep-think switch is set to false here; the toggle button's state
                // is not read.
                req.ClientSwitch.DeepThink = false;
                // 加载聊天模型信息
                (string llmErrMsg, ReqLLMModelData reqLLMModel) = _ChatProvider.MainPage.GetRequestLLMModelData(EnumChattingPageIdx.LayoutChatting);
                if (!string.IsNullOrEmpty(llmErrMsg))
                {
                    LayoutShowLocalSysErrorAsync(llmErrMsg);
                    _AppLogger.Error(llmErrMsg);
                    return;
                }

                //提交请求
                SubmitConversationMessage(req, userChatText);
            }
            catch (Exception ex)
            {
                // Any exception while building the request becomes the generic submit-failed item.
                errMsg = Properties.Resources.SubmitChatTextFailed;
                LayoutShowLocalSysErrorAsync(errMsg);
                _AppLogger.Error(ex, errMsg);
            }
        }
        /// <summary>
        /// 发送消息 请求对话接口
        /// </summary>
        /// <returns></returns>
        private void LayoutSendChatBtn_Click(object sender, RoutedEventArgs e)
        {
            // Both the XAML event and direct calls pass the send button as sender; any other
            // sender ends the call.
            Button btn = sender as Button;
            if (btn == null)
            {
                return;
            }
            //先禁用发送按钮，异步检测没问题后再启用
            btn.IsEnabled = false;
            Task.Run(async () =>//任务隔离，后台操作加载
            {
                try
                {
                    // 检查是否已经鉴权
                    bool isUserAuth = await _ChatProvider.MainPage.IsUserAuth();
                    // Control and dialog work must run on the dispatcher thread, hence the Invoke.
                    this.Dispatcher.Invoke(() =>
                    {
                        try
                        {
                            // When not logged in, the login dialog opens and the button is
                            // re-enabled without sending.
                            if (!isUserAuth)
                            {
                                _ChatProvider.MainPage.ShowLoginDialog();
                                btn.IsEnabled = true;
                                return;
                            }

                            // Re-enabled before sending; once a submit starts,
                            // SetLayoutStatusUIAsync disables and hides it until the chat ends.
                            btn.IsEnabled = true;
                            SendChatEvent();
                        }
                        catch (Exception ex)
                        {
                            btn.IsEnabled = true;
                            _AppLogger.Error(ex.StackTrace);
                        }
                    });
                }
                catch (Exception ex)
                {
                    _AppLogger.Error(ex.StackTrace);
                }
            });
        }

        /// <summary>
        /// Sends a stop request that carries the current timestamp, the conversation and message
        /// ids and this machine's host name to the private host, or to no host when that field is
        /// empty. Failures are logged and the button is always re-enabled.
        /// </summary>
        private async Task LayoutStopChattingAsync(string conversationId, string lastMessageId, Button btn)
        {
            try
            {
                ReqStopChattingModel reqData = new ReqStopChattingModel
                {
                    Timestamp = Common.GetNowTS(),
                    ConversationId = conversationId,
                    MessageId = lastMessageId,
                    ClientHost = _AppCtx.HostInfo.HostName,
                };
                await _UserMgr.StopChatting(reqData, _LLMPrivateServerHost, TimeSpan.FromSeconds(5));
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "stop chatting async error");
            }
            finally
            {
                // The button is re-enabled through the dispatcher because this method runs on a
                // thread-pool thread.
                this.Dispatcher.Invoke(() => btn.IsEnabled = true);
            }
        }

        //最后一条系统回复被回答了。
        private void LayoutRemoveLastSystemReply(bool AllReply)
        {
            if (_FastLayoutOutputListItemViewModel?.Count > 0)
            {
                ChatUI.OutputListItemViewModel lastMsg = _FastLayoutOutputListItemViewModel.Last();
                if (lastMsg.Role == RoleType.System)
                {
                    if (AllReply || lastMsg.ItemRoleMsgType == RoleMsgType.Error)
                    {
                        _FastLayoutOutputListItemViewModel.Remove(lastMsg);
                    }
                }
            }
        }

        /// <summary>
        /// 重置最后一条系统的交互操作：
        /// 删除系统错误信息
        /// </summary>
        private void LayoutResetSysHumanInteractionArea()
        {
            try
            {
                LayoutRemoveLastSystemReply(false);
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// Checks login on a thread-pool thread, then continues on the UI thread with
        /// SubmitConversationMessageWithAuth, or opens the login dialog and stops.
        /// </summary>
        private void SubmitConversationMessage(ReqConversationModel req, string userChatText)
        {
            Task.Run(async () =>
            {
                try
                {
                    //检查是否已经授权
                    bool isUserAuth = await _ChatProvider.MainPage.IsUserAuth();
                    this.Dispatcher.Invoke(() =>
                    {
                        if (!isUserAuth)
                        {
                            _ChatProvider.MainPage.ShowLoginDialog();
                            return;
                        }
                        SubmitConversationMessageWithAuth(req, userChatText);
                    });
                }
                catch (Exception ex)
                {
                    _AppLogger.Error(ex.StackTrace);
                }
            });
        }

        /// <summary>
        /// Screens the texts, completes the request, shows the user's item and marks the page as
        /// chatting, then runs the submit and stream on a background task. Errors before that task
        /// shows local items; errors inside it show response errors, which also reveal the
        /// regenerate button.
        /// </summary>
        private void SubmitConversationMessageWithAuth(ReqConversationModel req, string userChatText)
        {
            string errMsg = "";
            try
            {
                //重置最后一条系统的交互操作
                LayoutResetSysHumanInteractionArea();
                // A non-empty result from the password filter is the matched sensitive text. It is
                // shown in the error, and nothing is sent.
                string sensText = Common.GetPasswordFilter(userChatText);
                if (!string.IsNullOrEmpty(sensText))
                {
                    errMsg = string.Format(Properties.Resources.HasSensitiveText, sensText);
                    LayoutShowRespSysErrorAsync(errMsg);
                    return;
                }

                // The request content is screened too, since on a first turn it is the document
                // text rather than the user's words.
                sensText = Common.GetPasswordFilter(req.Content);
                if (!string.IsNullOrEmpty(sensText))
                {
                    errMsg = string.Format(Properties.Resources.HasSensitiveText, sensText);
                    LayoutShowRespSysErrorAsync(errMsg);
                    return;
                }

                // The id is taken from the field at submit time, so a request built with an empty
                // id, as GetActiveDocumentContentAndReChat builds one, still joins the current
                // conversation when one exists.
                req.ConversationId = string.IsNullOrEmpty(_LastFastLayoutConversationId) ? "" : _LastFastLayoutConversationId;

                // Each submit gets a new message id, including a regenerate of the same text.
                req.MsgId = Common.GenConversationMessageID();
                req.ConversationSceneId = EnumConversationSceneId.WordLayout;

                // 加载聊天模型信息
                (string llmErrMsg, ReqLLMModelData reqLLMModel) = _ChatProvider.MainPage.GetRequestLLMModelData(EnumChattingPageIdx.LayoutChatting);
                if (!string.IsNullOrEmpty(llmErrMsg))
                {
                    LayoutShowLocalSysErrorAsync(llmErrMsg);
                    return;
                }

                req.RequestLLMModelData = reqLLMModel;
                // Stored so the stop button and the local server start use the same host as this
                // submit.
                _LLMPrivateServerHost = reqLLMModel.LLMPrivateServerHost;

                if (!string.IsNullOrEmpty(req.Content))
                {
                    // The length is the number of characters in Content. For example, a
                    // 1200-character document gives 1200; an empty Content leaves the length
                    // unset.
                    req.ContentLength = req.Content.Length;
                }

                RoleChatMessageModel itemUserChatPrompt = null;
                // With empty user text, as when a document read is resubmitted, no user item is
                // shown and none is saved to history.
                if (!string.IsNullOrEmpty(userChatText))
                {
                    itemUserChatPrompt = new RoleChatMessageModel
                    {
                        Role = RoleType.User,
                        MsgType = RoleMsgType.Info,
                        Content = userChatText,
                    };
                    // Added as a finished item, so its text is trimmed and it replaces a trailing
                    // user item, such as one left by a failed earlier send.
                    LayoutAddOutChatItemAsync(itemUserChatPrompt, true);
                }

                //重置最近的聊天数据
                LayoutResetLastConversationVars();
                //设置聊天中界面状态
                SetLayoutStatusUIAsync(true);

                //开启后台线程执行请求聊天
                Task.Run(async () =>
                {
                    try
                    {
                        //启动带LLM的后端服务
                        if (!string.IsNullOrEmpty(_LLMPrivateServerHost))
                        {
                            (bool IsRun, string errorMsg) = await LocalServerChecker.CheckAndStartServer(_LLMPrivateServerHost, _AppCtx.InstallPath);
                            if (!IsRun)
                            {
                                Dispatcher.Invoke(() => LayoutShowLocalSysErrorAsync(errorMsg));
                                SetLayoutStatusUIAsync(false);
                                return;
                            }
                        }

                        (RespErrorModel respError, InvokeConversationTaskModel respConversationTaskData) = await _UserMgr.SubmitConversationMessageData(req, EnumChattingPageIdx.LayoutChatting, _LLMPrivateServerHost);
                        if (respError.Code == RespErrorCode.OK)
                        {
                            this.Dispatcher.Invoke(() =>
                            {
                                //提交对话成功后清除输入框
                                this.LayoutInputChatText.Text = "";
                            });

                            string conversationId = respConversationTaskData.ConversationId;
                            // 设置当前对话ID,做持久化保存
                            if (!string.IsNullOrEmpty(conversationId) && _LastFastLayoutConversationId != conversationId)
                            {
                                lock (this)
                                {
                                    _LastFastLayoutConversationId = conversationId;
                                }
                                _ConversationHistoryMgr.SetCurrentConversationId(EnumConversationSceneId.WordLayout, respConversationTaskData.ConversationId);
                            }

                            if (itemUserChatPrompt != null)
                            {
                                // 保存本地聊天记录
                                await _ConversationHistoryMgr.SaveChattingHistoryLocalAsync(EnumConversationSceneId.WordLayout, itemUserChatPrompt);
                            }

                            // The callback is registered before streaming starts.
                            // ConversationChatSseAsync is awaited, so the lines after it run once
                            // the stream has ended.
                            _UserMgr.SetReceiveSSEventCallback(new EventHandler<SSEReceivedMessageEventArgs>(LayoutOnSSEMessageReceived));
                            errMsg = await _UserMgr.ConversationChatSseAsync(respConversationTaskData, EnumChattingPageIdx.LayoutChatting, _LLMPrivateServerHost);
                            if (!string.IsNullOrEmpty(errMsg))
                            {
                                LayoutShowRespSysErrorAsync(errMsg);
                                _AppLogger.Error(errMsg);
                            }

                            //保存回复到本地
                            if (!string.IsNullOrEmpty(_LastLayoutConversationChatText))
                            {
                                RoleChatMessageModel itemChat = new RoleChatMessageModel
                                {
                                    Role = RoleType.Assistant,
                                    MsgType = RoleMsgType.Info,
                                    Content = _LastLayoutConversationChatText,
                                };
                                await _ConversationHistoryMgr.SaveChattingHistoryLocalAsync(EnumConversationSceneId.WordLayout, itemChat);
                            }

                            SetLayoutStatusUIAsync(false);

                            // 后处理
                            if (string.IsNullOrEmpty(errMsg))
                            {
                                Dispatcher.Invoke(PostProcessChatOutput);
                            }
                        }
                        else
                        {
                            // A failed submit always ends the chatting state. An invalid token
                            // logs the user out and opens the login dialog without an error item;
                            // other codes show a message built with the server's text, or the
                            // generic failure.
                            errMsg = RespErrorCodeHelper.GetErrorString(respError.Code, null);
                            if (string.IsNullOrEmpty(errMsg))
                            {
                                errMsg = Properties.Resources.SubmitChatTextFailed;
                            }

                            _AppLogger.Error($"submit conve failed, code:{respError.Code}, msg:{respError.Msg}");
                            SetLayoutStatusUIAsync(false);
                            if (respError.Code == RespErrorCode.ErrCodeInvalidAuth)// token无效
                            {
                                _UserMgr.Logout();
                                Dispatcher.Invoke(() => _ChatProvider.MainPage.ShowLoginDialog());
                            }
                            else
                            {
                                errMsg = RespErrorCodeHelper.GetErrorString(respError.Code, respError.Msg);
                                if (string.IsNullOrEmpty(errMsg))
                                {
                                    errMsg = Properties.Resources.SubmitChatTextFailed;
                                }
                                LayoutShowRespSysErrorAsync(errMsg);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception in the background task shows the submit-exception message
                        // and ends the chatting state.
                        errMsg = Properties.Resources.SubmitChatTextException;
                        LayoutShowRespSysErrorAsync(errMsg);
                        SetLayoutStatusUIAsync(false);
                        _AppLogger.Error(ex, errMsg);
                    }
                });
            }
            catch (Exception ex)
            {
                // Exceptions before the background task shows the submit-failed message as a local
                // error.
                _AppLogger.Error(ex, "submit layout conversation failed");
                errMsg = Properties.Resources.SubmitChatTextFailed;
                LayoutShowLocalSysErrorAsync(errMsg);
            }
        }

        /// <summary>
        /// Runs synchronously on the UI thread. A trailing System item is replaced by the new one,
        /// so the list ends with at most one system item. Dialog types require their matching data
        /// class; a wrong type is logged and nothing is added, though the old trailing item is
        /// already gone by then.
        /// </summary>
        private void LayoutAddSystemInfoItemAsync<T>(RoleMsgType msgType, T itemData)
        {
            this.Dispatcher.Invoke(() =>
            {
                try
                {
                    if (_FastLayoutOutputListItemViewModel.Count > 0)
                    {
                        ChatUI.OutputListItemViewModel lastMsg = _FastLayoutOutputListItemViewModel.Last();
                        if (lastMsg.Role == RoleType.System)
                        {
                            _FastLayoutOutputListItemViewModel.Remove(lastMsg);
                        }
                    }

                    ChatUI.OutputListItemViewModel actionItem = new ChatUI.OutputListItemViewModel
                    {
                        Idx = _FastLayoutOutputListItemViewModel.Count,
                        Role = RoleType.System,
                        ItemRoleMsgType = msgType,
                        RoleChatData = new ChatUI.OutputChatTextViewModel
                        {
                            ChatText = "",
                            Intact = true,
                        }
                    };

                    switch (msgType)
                    {
                        case RoleMsgType.Error:
                            actionItem.RoleChatData.AlertMsgType = MessageType.Error;
                            actionItem.RoleChatData.ChatText = itemData.ToString();
                            break;
                        case RoleMsgType.Info:
                            actionItem.RoleChatData.ChatText = itemData.ToString();
                            break;
                        case RoleMsgType.SysInfoSelectCardsDlg:
                            if (!(itemData is ChatUI.SysInfoSelectCardsDlgData dlgData))
                            {
                                _AppLogger.Error($"invalid data type, expect:{typeof(ChatUI.SysInfoSelectCardsDlgData)}, actual:{itemData.GetType()}");
                                return;
                            }

                            dlgData.ParentListViewModel = _FastLayoutPanelPageVM.OutputListItemsVM;
                            // Each dialog id joins the type name and the local time down to
                            // milliseconds, so dialogs shown at different moments get different
                            // ids.
                            dlgData.DlgId = $"{msgType}_{DateTime.Now:yyyyMMddHHmmssfff}";
                            actionItem.SysInfoSelectCardsDlg = dlgData;
                            break;
                        case RoleMsgType.SysConfirmDlg:
                            if (!(itemData is ChatUI.SysConfirmDlgDataViewModel sysConfirmDlg))
                            {
                                _AppLogger.Error($"invalid data type, expect:{typeof(ChatUI.SysConfirmDlgDataViewModel)}, actual:{itemData.GetType()}");
                                return;
                            }

                            sysConfirmDlg.ParentListViewModel = _FastLayoutPanelPageVM.OutputListItemsVM;
                            sysConfirmDlg.DlgId = $"{msgType}_{DateTime.Now:yyyyMMddHHmmssfff}";
                            actionItem.SysConfirmDlg = sysConfirmDlg;
                            break;
                        case RoleMsgType.SysConfirmDlgWithTabs:
                            if (itemData is ChatUI.SysConfirmDlgWithTabsViewModel dlgWithTabsData)
                            {
                                dlgWithTabsData.ParentListViewModel = _FastLayoutPanelPageVM.OutputListItemsVM;
                                dlgWithTabsData.DlgId = $"{msgType}_{DateTime.Now:yyyyMMddHHmmssfff}";
                                actionItem.SysConfirmDlgWithTabsDlg = dlgWithTabsData;
                            }
                            else
                            {
                                _AppLogger.Error($"invalid data type, expect:{typeof(ChatUI.SysConfirmDlgWithTabsViewModel)}, actual:{itemData.GetType()}");
                                return;
                            }
                            break;
                        case RoleMsgType.AdjustedTextResultDlg:
                            if (!(itemData is SysInfoAdjustedTextResultDlgData adjustedFontSetting))
                            {
                                _AppLogger.Error($"invalid data type, expect:{typeof(SysInfoAdjustedTextResultDlgData)}, actual:{itemData.GetType()}");
                                return;
                            }

                            adjustedFontSetting.ParentListViewModel = _FastLayoutPanelPageVM.OutputListItemsVM;
                            adjustedFontSetting.DlgId = $"{msgType}_{DateTime.Now:yyyyMMddHHmmssfff}";
                            actionItem.SysInfoAdjustedTextDlg = adjustedFontSetting;
                            break;
                        case RoleMsgType.AdjustedColorResultDlg:
                            if (!(itemData is SysInfoAdjustedColorResultDlgData adjustedColorSetting))
                            {
                                _AppLogger.Error($"invalid data type, expect:{typeof(SysInfoAdjustedColorResultDlgData)}, actual:{itemData.GetType()}");
                                return;
                            }

                            adjustedColorSetting.ParentListViewModel = _FastLayoutPanelPageVM.OutputListItemsVM;
                            adjustedColorSetting.DlgId = $"{msgType}_{DateTime.Now:yyyyMMddHHmmssfff}";
                            actionItem.SysInfoAdjustedColorDlg = adjustedColorSetting;
                            break;
                        // Function-call data is attached when it has the expected type; in every
                        // case the item's text is the data's string form.
                        case RoleMsgType.SysInfoFunctionCallDlg:
                            if (itemData is ChatUI.SysInfoExDlgData sysInfoExDlg)
                            {
                                actionItem.SysInfoExDlg = sysInfoExDlg;
                            }
                            else
                            {
                                actionItem.RoleChatData.ChatText = $"{itemData}";
                            }
                            actionItem.RoleChatData.ChatText = $"{itemData}";
                            break;
                        // Any other type is added as a system item with empty text.
                        default:
                            break;
                    }
                    LayoutUpdateOutChatArea(actionItem);
                }
                catch (Exception ex)
                {
                    _AppLogger.Error(ex.StackTrace);
                }
            });
        }

        /// <summary>
        /// Keeps at most 20 items. At 20 or more, the oldest is dropped before the new one is
        /// added, so 20 stays 20, and the list scrolls to the bottom.
        /// </summary>
        private void LayoutUpdateOutChatArea(ChatUI.OutputListItemViewModel item)
        {
            if (item != null)
            {
                if (_FastLayoutOutputListItemViewModel?.Count >= 20)
                {
                    _FastLayoutOutputListItemViewModel.RemoveAt(0);
                }

                _FastLayoutOutputListItemViewModel.Add(item);
                WPFCommon.ScrollToBottom(this.LayoutChatOutListBox);
            }
        }

        /// <summary>
        /// A local error is only shown; unlike a response error, it does not reveal the regenerate
        /// button.
        /// </summary>
        private void LayoutShowLocalSysErrorAsync(string text)
        {
            LayoutAddSystemInfoItemAsync(RoleMsgType.Error, text);
        }

        /// <summary>
        /// Shows the error and makes the regenerate button visible, so the user can resend the last
        /// question.
        /// </summary>
        private void LayoutShowRespSysErrorAsync(string text)
        {
            try
            {
                LayoutAddSystemInfoItemAsync(RoleMsgType.Error, text);
                this.Dispatcher.Invoke(() => LayoutRegenerateBtn.Visibility = Visibility.Visible);
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// Adds a chat item on the UI thread. hasEndFlag marks a finished message: empty content is
        /// skipped and text is trimmed. A streaming item with empty content is still added, so
        /// later chunks have an item to append to.
        /// </summary>
        private void LayoutAddOutChatItemAsync(RoleChatMessageModel roleChatMsgData, bool hasEndFlag)
        {
            try
            {
                if (string.IsNullOrEmpty(roleChatMsgData.Content))
                {
                    if (hasEndFlag)
                    {
                        return;
                    }
                    else
                    {
                        roleChatMsgData.Content = "";
                    }
                }

                this.Dispatcher.Invoke(() =>
                {
                    // Any trailing system item, dialogs included, is removed before a chat item
                    // goes in.
                    LayoutRemoveLastSystemReply(true);
                    // Turns the two characters backslash and n into a line break. For example,
                    // "a\\nb" becomes "a", CRLF, "b".
                    string msgAddContent = roleChatMsgData.Content.Replace("\\n", "\r\n");

                    //最后一条是自已发的，则删除自已发的，否则会显示两条自己的记录
                    if (_FastLayoutOutputListItemViewModel.Count > 0)
                    {
                        ChatUI.OutputListItemViewModel lastMsg = _FastLayoutOutputListItemViewModel.Last();
                        if (lastMsg.Role == roleChatMsgData.Role)
                        {
                            _FastLayoutOutputListItemViewModel.Remove(lastMsg);
                        }
                    }

                    if (hasEndFlag)
                    {
                        msgAddContent = msgAddContent.Trim();
                    }

                    ChatUI.OutputListItemViewModel itemChat = new ChatUI.OutputListItemViewModel
                    {
                        Idx = _FastLayoutOutputListItemViewModel.Count,
                        Role = roleChatMsgData.Role,
                        ItemRoleMsgType = RoleMsgType.Info,
                        RoleChatData = new ChatUI.OutputChatTextViewModel
                        {
                            ChatText = msgAddContent,
                            Intact = hasEndFlag
                        }
                    };

                    //用户信息才加入右键弹出框
                    if (itemChat.Role == RoleType.User && itemChat.RoleChatData.EditRechatCommand == null)
                    {
                        itemChat.RoleChatData.EditRechatCommand = new RelayCommand(() =>
                        {
                            if (_UserMgr.IsChatting == false)
                                this.LayoutInputChatText.Text = itemChat.RoleChatData.ChatText;
                        });
                    }
                    LayoutUpdateOutChatArea(itemChat);
                });
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "AddOutChatItem layout failed.");
            }
        }

        private void LayoutResetLastConversationVars()
        {
            _LastLayoutConversationChatText = "";
            _LastLayoutMessageId = "";
        }

        /// <summary>
        /// 设置和聊天相关的界面状态
        /// </summary>
        /// <param name="chating"></param>
        private void SetLayoutStatusUIAsync(bool chating)
        {
            this.Dispatcher.Invoke(() =>
            {
                Visibility stopChatBtnVisibility = chating ? Visibility.Hidden : Visibility.Visible;
                bool showProgress = chating;

                try
                {
                    LayoutSendChatBtn.Visibility = stopChatBtnVisibility;
                    LayoutSendChatBtn.IsEnabled = !chating;
                    this.LayoutInputChatText.IsReadOnly = chating;
                    LayoutProgressBar.IsIndeterminate = chating;

                    if (chating == true)//开始显示控制面板 隔三秒才出来，用户回答太快
                    {
                        Task.Delay(3000).ContinueWith(t =>
                        {
                            this.Dispatcher.Invoke(() =>
                            {
                                if (this.LayoutInputChatText.IsReadOnly)
                                {
                                    this.LayoutChattingInteractionAreaGrid.Visibility = Visibility.Visible;
                                }
                            });
                        });
                    }
                    else
                    {
                        this.LayoutChattingInteractionAreaGrid.Visibility = Visibility.Hidden;
                    }
                }
                catch (Exception ex)
                {
                    _AppLogger.Error(ex.StackTrace);
                }
            });
        }

        /// <summary>
        /// Handles one streamed event: joins its data pieces into JSON, parses it, accepts only
        /// "work" and "finish" events, shows payload errors, then creates, replaces or extends the
        /// assistant item. Any exception is logged.
        /// </summary>
        private void LayoutOnSSEMessageReceived(object sender, SSEReceivedMessageEventArgs e)
        {
            try
            {
                RespSSEStreamModel response = e.Response;
                if (response == null)
                {
                    _AppLogger.Error("invalid sse data, mode: layout");
                    return;
                }

                string data = "";
                if (response.Data != null && response.Data.Count > 0)
                {
                    // The pieces are joined with no separator before parsing.
                    data = string.Join("", response.Data);
                }

                if (string.IsNullOrEmpty(data))
                {
                    _AppLogger.Error("invalid sse data, mode: layout");
                    return;
                }

                // The payload is parsed before the event name is checked, so a parse failure
                // reaches the catch even for an unknown event.
                RespConversationDataModel respConversationData = RespConversationDataModel.FromJson(data);
                if (response.Event != "work" && response.Event != "finish")
                {
                    _AppLogger.Error($"Unrecognized event type sse event: {response.Event}, mode: layout");
                    LayoutShowRespSysErrorAsync($"Unrecognized event type:{response.Event}, mode: layout");
                    return;
                }

                // A "finish" event marks the item as finished, which trims its text.
                bool hasChatFinishFlag = response.Event == "finish";
                if (respConversationData.Error != null)
                {
                    RespErrorModel respError = respConversationData.Error.Data;
                    _AppLogger.Error($"sse reponse error: code={respError.Code}, msg={respError.Msg}, mode: layout");
                    LayoutShowRespSysErrorAsync(respError.Msg);
                    return;
                }

                // 获取大模型返回数据
                _LastChattingRespConversationData = respConversationData;
                if (respConversationData.Text != null)
                {
                    string chattingTextContent = respConversationData.Text.Data.ToString();
                    // The first text event opens a new item; a full-text event replaces the item
                    // and the reply text; any other event appends. For example, chunks "Hel" then
                    // "lo" give the item and the reply text "Hello".
                    if (string.IsNullOrEmpty(_LastLayoutMessageId)) //当前消息id为空，则聊天内容
                    {
                        _LastLayoutMessageId = respConversationData.MsgId;
                        _LastLayoutConversationChatText = chattingTextContent;
                        RoleChatMessageModel itemChat = new RoleChatMessageModel
                        {
                            Role = RoleType.Assistant,
                            MsgType = RoleMsgType.Info,
                            Content = chattingTextContent,
                        };
                        LayoutAddOutChatItemAsync(itemChat, hasChatFinishFlag);
                    }
                    else if (respConversationData.Text.Full) //返回的内容为完整文本
                    {
                        _LastLayoutConversationChatText = chattingTextContent;
                        RoleChatMessageModel itemChat = new RoleChatMessageModel
                        {
                            Role = RoleType.Assistant,
                            MsgType = RoleMsgType.Info,
                            Content = chattingTextContent,
                        };
                        LayoutAddOutChatItemAsync(itemChat, hasChatFinishFlag);
                    }
                    else //返回的内容为增量文本
                    {
                        _LastLayoutConversationChatText += chattingTextContent;
                        LayoutAppendOutChatItemAsync(chattingTextContent, hasChatFinishFlag);
                    }
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// Focuses the input box and puts the caret at the end; any failure only logs the stack
        /// trace.
        /// </summary>
        private void ChatInputSetFocus()
        {
            try
            {
                this.LayoutInputChatText.Focus();
                this.LayoutInputChatText.CaretIndex = this.LayoutInputChatText.Text.Length;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// A positive token limit from the server's next context becomes the new input length
        /// limit. Zero, a negative value or no context leaves the limit unchanged.
        /// </summary>
        private void PostProcessNextCloudContext(RespConversationDataModel lastRespConversationData)
        {
            try
            {
                if (lastRespConversationData?.NextContext == null)
                {
                    return;
                }

                int nextTokenLimitSize = lastRespConversationData.NextContext.TokenLimit;
                if (nextTokenLimitSize > 0)
                {
                    _FastLayoutPanelPageVM.InputTextMaxLength = nextTokenLimitSize;
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// Runs on the UI thread after an error-free stream. Functions come from the last SSE
        /// payload, then the input is focused and the next-context limit applied.
        /// </summary>
        private void PostProcessChatOutput()
        {
            try
            {
                FillOutputListItemAsync();
                PostChatOutputCleanUp();
                PostChatOutputExecFuncs(_LastChattingRespConversationData);
                ChatInputSetFocus();
                PostProcessNextCloudContext(_LastChattingRespConversationData);
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "post process chat output error");
            }
        }

        private void FillOutputListItemAsync()
        {
            ChatUI.OutputListItemViewModel lastOutputItem = _FastLayoutPanelPageVM.OutputListItemsVM.LastOrDefault(x => x.Role == RoleType.Assistant);
            if (lastOutputItem == null)
            {
                return;
            }

            string pureOutput = lastOutputItem?.RoleChatData.ChatText;
        }

        private void PostChatOutputCleanUp()
        {
        }

        /// <summary>
        /// Same as LayoutShowLocalSysErrorAsync: an error item without the regenerate button.
        /// </summary>
        private void ShowLocalSysErrorAsync(string text)
        {
            LayoutAddSystemInfoItemAsync(RoleMsgType.Error, text);
        }

        /// <summary>
        /// Runs one function through the Office service. A message is shown as an info item unless
        /// silent. Without an interaction window, a failure with no message is logged; otherwise
        /// the returned window is shown by type.
        /// </summary>
        private void ConfirmExecFunction(FunctionDefine funcDefInfo, bool silent)
        {
            try
            {
                if (funcDefInfo == null)
                {
                    return;
                }

                // 执行处理函数
                List<FunctionDefine> funcDefineList = new List<FunctionDefine>
                {
                    funcDefInfo
                };

                bool bInvokeRes = _ChatProvider.AppServicePv.OfficeService.PostChatOutputExecFuncsCallback(funcDefineList, out FuncCallResultModel funcCallRes);
                // 提示信息
                if (!string.IsNullOrEmpty(funcCallRes?.Message) && !silent)
                {
                    LayoutAddSystemInfoItemAsync(RoleMsgType.Info, funcCallRes.Message);
                    return;
                }

                // 没有结果窗口时处理返回信息
                if (funcCallRes.InteractionWindow == null)
                {
                    string resultMsg = funcCallRes.Message;
                    bool hasResultMsg = !string.IsNullOrEmpty(resultMsg);
                    if (!hasResultMsg && !bInvokeRes)
                    {
                        _AppLogger.Error(resultMsg);
                    }
                    // In silent mode, a result message is not shown at all.
                    if (!silent && hasResultMsg)
                    {
                        ShowLocalSysErrorAsync(resultMsg);
                    }
                    return;
                }

                // 如果实现函数执行中带出这个结果窗口信息
                object itemDlg = funcCallRes.InteractionWindow;
                switch (itemDlg)
                {
                    case SysConfirmDlgDataViewModel itemSysConfirmDlg:
                        // For a private-click confirm dialog, the right button runs the same
                        // function again, not silently, through ConfirmExecFuncsDlgPostCallback.
                        if (itemSysConfirmDlg.DlgClickOperationType == DlgClickOperationType.Private)
                        {
                            itemSysConfirmDlg.DlgTagInfo = funcDefInfo;
                            itemSysConfirmDlg.LeftBtnVM.Click += (s, e) => { };
                            itemSysConfirmDlg.RightBtnVM.Click += (s, e) =>
                            {
                                ConfirmExecFuncsDlgPostCallback(funcDefInfo);
                            };
                        }
                        itemSysConfirmDlg.ParentListViewModel = this._FastLayoutPanelPageVM.OutputListItemsVM;
                        this.ShowSysConfirmDlg(_FastLayoutPanelPageVM.OutputListItemsVM, itemSysConfirmDlg);
                        break;
                    case SysConfirmDlgWithTabsViewModel sysConfirmDlgWithTabs:
                        this.ShowSysConfirmDlgWithTabs(_FastLayoutPanelPageVM.OutputListItemsVM, sysConfirmDlgWithTabs);
                        break;
                    case SysInfoAdjustedTextResultDlgData adjustedTextSetting:
                        this.LayoutChattingAddSystemInfoItemAsync(RoleMsgType.AdjustedTextResultDlg, adjustedTextSetting);
                        break;
                    case SysInfoAdjustedColorResultDlgData adjustedColorSetting:
                        this.LayoutChattingAddSystemInfoItemAsync(RoleMsgType.AdjustedColorResultDlg, adjustedColorSetting);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "exec function exception.");
            }
        }

        /// <summary>
        /// Looks up a localized description under "FuncDesc_" plus the enum's numeric value, for
        /// example "FuncDesc_7" for a value of 7. ResourceManager.GetString returns null for a
        /// missing key, so the enum name is used only when the lookup throws.
        /// </summary>
        private string LangMgrGetFuncDescStr(FUNCTION_ID funcID)
        {
            string funcDesc = "";
            try
            {
                funcDesc = Properties.Resources.ResourceManager.GetString(string.Format("FuncDesc_{0}", (int)funcID));
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
                funcDesc = funcID.ToString();
            }
            return funcDesc;
        }

        /// <summary>
        /// Resubmits the document text read by a function under that function's id. The
        /// conversation id is filled in at submit time, and the empty user text adds no user item.
        /// </summary>
        private void GetActiveDocumentContentAndReChat(ChatUI.GetActiveDocumentContentDlgTagInfo tagInfo)
        {
            try
            {
                if (tagInfo == null)
                {
                    return;
                }
                var req = new ReqConversationModel
                {
                    ConversationId = "",
                    MsgId = "",

                    FunctionId = tagInfo.FunctionId,
                    Content = tagInfo.Content,
                    Args = null,
                    MetaData = null
                };

                //提交请求
                SubmitConversationMessage(req, "");
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "get active document content and rechat failed");
            }
        }

        /// <summary>
        /// A FunctionDefine tag runs that function with messages shown; a document-content tag
        /// resubmits the document; any other tag does nothing.
        /// </summary>
        private void ConfirmExecFuncsDlgPostCallback(object tagInfo)
        {
            if (tagInfo is FunctionDefine funcDefInfo)
            {
                ConfirmExecFunction(funcDefInfo, false);
                return;
            }

            if (tagInfo is ChatUI.GetActiveDocumentContentDlgTagInfo activeDocContentTagInfo)
            {
                GetActiveDocumentContentAndReChat(activeDocContentTagInfo);
            }
        }

        /// <summary>
        /// Shows the confirm dialog as the trailing system item.
        /// </summary>
        private void ShowSysConfirmDlg(object listViewModel, ChatUI.SysConfirmDlgDataViewModel dlgDataViewModel)
        {
            this.LayoutAddSystemInfoItemAsync(RoleMsgType.SysConfirmDlg, dlgDataViewModel);
        }

        /// <summary>
        /// Shows the two-card choice as the trailing system item.
        /// </summary>
        private void ShowSysInfoSelectCardsDlg(ObservableCollection<ChatUI.OutputListItemViewModel> listViewModel,
            ChatUI.SysInfoSelectCardsDlgData dlgData)
        {
            this.LayoutAddSystemInfoItemAsync(RoleMsgType.SysInfoSelectCardsDlg, dlgData);
        }

        /// <summary>
        /// Shows the tabbed confirm dialog as the trailing system item.
        /// </summary>
        private void ShowSysConfirmDlgWithTabs(object listViewModel,
            ChatUI.SysConfirmDlgWithTabsViewModel dlgData)
        {
            this.LayoutAddSystemInfoItemAsync(RoleMsgType.SysConfirmDlgWithTabs, dlgData);
        }

        private void LayoutChattingAddSystemInfoItemAsync<T>(RoleMsgType msgType, T itemData)
        {
            this.LayoutAddSystemInfoItemAsync(msgType, itemData);
        }

        /// <summary>
        /// Runs one returned function. Unknown ids are skipped and auto-run functions that do not
        /// read the document run at once. The rest are pre-initialized and then confirmed through a
        /// dialog; document-reading functions ask for permission to read instead.
        /// </summary>
        private void ExecOneFunction(FunctionDefine funcDefInfo)
        {
            try
            {
                // 未知函数跳过
                if (funcDefInfo == null
                    || funcDefInfo.FuncId == FUNCTION_ID.UNKNOWN)
                {
                    return;
                }

                // 需要弹窗处理的函数类型列表，后面添加新类型都在列表中管理
                List<FUNCTION_ID> funcIdDlgList = new List<FUNCTION_ID>
                {
                    FUNCTION_ID.GetActiveDocumentAllContent,
                    FUNCTION_ID.GetActiveDocumentSelectionContent
                };

                // 当前支持的公式不需要弹窗,在其他支持弹窗的方式也加入这个列表中
                if (!funcIdDlgList.Contains(funcDefInfo.FuncId) && funcDefInfo.AutoRun)
                {
                    ConfirmExecFunction(funcDefInfo, false);
                    return;
                }

                // 组装请求数据
                List<FunctionDefine> funcList = new List<FunctionDefine>
                {
                    funcDefInfo
                };

                // Pre-init failure shows the first result's message when there is one, otherwise
                // the generic pre-init error.
                if (!_ChatProvider.AppServicePv.OfficeService.PostChatOutputExecFuncsPreInit(funcList, out var resFuncInits))
                {
                    string errorMsg = Properties.Resources.FuncCallPreInitFailed;
                    if (resFuncInits != null && resFuncInits.Count > 0
                        && !string.IsNullOrEmpty(resFuncInits[0].Message))
                    {
                        errorMsg = resFuncInits[0].Message;
                    }
                    ShowLocalSysErrorAsync(errorMsg);
                    _AppLogger.Error(errorMsg);
                    return;
                }

                FuncCallPreInitResult funcEch = resFuncInits[0];
                // Pre-init can succeed as a call yet return an error code; that code's message is
                // shown and nothing more happens.
                if (funcEch.Code != RespErrorCode.ErrCodeNoError)
                {
                    string errorString = RespErrorCodeHelper.GetErrorString(funcEch.Code, funcEch.Message);
                    ShowLocalSysErrorAsync(errorString);
                    _AppLogger.Error(errorString);
                    return;
                }

                string funcDescContent = LangMgrGetFuncDescStr(funcDefInfo.FuncId);

                string tempStr = "";
                if (funcDefInfo.Keywords != null)
                {
                    tempStr = string.Join(",", funcDefInfo.Keywords);
                }
                // Keywords are joined with commas; for example, "A" and "B" give "A,B" in the
                // template's second slot.
                string contentDesc = string.Format(Properties.Resources.FunctionContentStringTemplate, "", tempStr);

                bool isDocFunc = false;
                string chatWaintForDesc = "";
                string docRawContent = "";
                string leftButtonContent = Properties.Resources.No;
                string rightButtonContent = Properties.Resources.Yes;
                if (funcIdDlgList.Contains(funcDefInfo.FuncId))
                {
                    isDocFunc = true;
                    funcDescContent = "";
                    OutputListItemViewModel userTextItem = this._FastLayoutPanelPageVM.OutputListItemsVM.LastOrDefault(x => x.Role == RoleType.User);
                    if (userTextItem != null && userTextItem.RoleChatData != null
                        && !string.IsNullOrEmpty(userTextItem.RoleChatData.ChatText))
                    {
                        chatWaintForDesc = userTextItem.RoleChatData.ChatText;
                    }

                    // For document functions, the pre-init data holds the document text that was
                    // read; empty text after trimming shows an error naming the user's question.
                    docRawContent = resFuncInits[0].Data.ToString();
                    docRawContent = docRawContent.Trim();
                    if (string.IsNullOrEmpty(docRawContent))
                    {
                        string errorString = string.Format(Properties.Resources.GetWordContentFailed, chatWaintForDesc);
                        ShowLocalSysErrorAsync(errorString);
                        _AppLogger.Error(errorString);
                        return;
                    }

                    chatWaintForDesc = Common.GetRangeExcerptText(chatWaintForDesc, 15);
                    //比如，调整这段文字【?】 按钮描述：你想要调整【这段文字】吗？
                    contentDesc = string.Format(LangMgrGetFuncDescStr(funcDefInfo.FuncId), chatWaintForDesc);
                    leftButtonContent = Properties.Resources.DismisReading;
                    rightButtonContent = Properties.Resources.AllowReading;
                }

                ChatUI.SysConfirmDlgDataViewModel itemDlg = new ChatUI.SysConfirmDlgDataViewModel
                {
                    Title = funcDescContent,
                    Content = contentDesc,
                    RightBtnVM = new ChatUI.SysInfoDlgButtonViewModel
                    {
                        Content = rightButtonContent,
                    },
                    LeftBtnVM = new ChatUI.SysInfoDlgButtonViewModel
                    {
                        Content = leftButtonContent,
                    },
                    DlgTagInfo = funcDefInfo
                };

                // For document functions the dialog tag is replaced, so confirming resubmits the
                // read text rather than running the function again.
                if (isDocFunc)
                {
                    ChatUI.GetActiveDocumentContentDlgTagInfo dlgTag = new ChatUI.GetActiveDocumentContentDlgTagInfo
                    {
                        FunctionId = funcDefInfo.FuncId,
                        Content = docRawContent,
                        UserChatText = chatWaintForDesc,
                    };
                    itemDlg.DlgTagInfo = dlgTag;
                }

                // The left button gets no action here; the right button sends the dialog's current
                // tag to ConfirmExecFuncsDlgPostCallback.
                itemDlg.LeftBtnVM.Click += (s, e) => { };
                itemDlg.RightBtnVM.Click += (s, e) =>
                {
                    ConfirmExecFuncsDlgPostCallback(itemDlg.DlgTagInfo);
                };
                ShowSysConfirmDlg(_FastLayoutPanelPageVM.OutputListItemsVM, itemDlg);
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "exec one function exception.");
            }
        }

        /// <summary>
        /// Appends to the given list and scrolls, without the 20-item limit that
        /// LayoutUpdateOutChatArea keeps.
        /// </summary>
        private void UpdateOutChatArea(ObservableCollection<ChatUI.OutputListItemViewModel> listViewModel, ChatUI.OutputListItemViewModel item)
        {
            if (item != null)
            {
                listViewModel.Add(item);
                WPFCommon.ScrollToBottom(this.LayoutChatOutListBox);
            }
        }

        /// <summary>
        /// Card callback: a FunctionDefine tag is run through ExecOneFunction; any other tag is
        /// ignored.
        /// </summary>
        private void SelectFunctionBtn_Click(object tagInfo)
        {
            if (!(tagInfo is FunctionDefine tagFuncDef))
            {
                return;
            }

            FunctionDefine selFuncDef = tagFuncDef;
            if (selFuncDef == null)
            {
                return;
            }

            ExecOneFunction(selFuncDef);
        }

        /// <summary>
        /// The button of a select card (SysInfoSelectCardsDlg row) hands the card's tag to its callback.
        /// </summary>
        private void SelectCardBtn_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as Button)?.DataContext is ChatUI.SysInfoSelectCardDefine cardDef)
            {
                cardDef.Callback?.Invoke(cardDef.CardTagInfo);
            }
        }

        /// <summary>
        /// The adjust button of an adjusted-text row runs the function in its tag again, as a confirmed dialog does.
        /// </summary>
        private void AdjustTextResultBtn_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as Button)?.DataContext is SysInfoAdjustedTextResultDlgData dlgData)
            {
                ConfirmExecFuncsDlgPostCallback(dlgData.DlgTagInfo);
            }
        }

        /// <summary>
        /// The adjusted-colour row's button hands the click to its data object's OnClick.
        /// </summary>
        private void AdjustColorResultBtn_Click(object sender, RoutedEventArgs e)
        {
            ((sender as Button)?.DataContext as SysInfoAdjustedColorResultDlgData)?.OnClick();
        }

        /// <summary>
        /// 对话结束后对结果进行一个指令判断和处理
        /// 有指令函数则不显示转义字符
        /// </summary>
        private void PostChatOutputExecFuncs(RespConversationDataModel lastRespConversationData)
        {
            try
            {
                var funcWindowMessages = _FastLayoutPanelPageVM.OutputListItemsVM;

                if (!(lastRespConversationData?.Functions?.Data?.Count > 0))
                {
                    return;
                }
                var funcList = lastRespConversationData.Functions.Data;

                if (funcList == null || funcList.Count < 1)
                {
                    _AppLogger.Information("no function to execute");
                    return;
                }

                // 先判断所有来的函数没问题, 只执行支持的函数，任何一个函数未知，则返回异常结果
                List<FunctionDefine> validFuncDefines = new List<FunctionDefine>();
                foreach (FunctionDefine itemFunc in funcList)
                {
                    // A function id missing from the enum is rejected unless it is a formula, and
                    // processing stops at the first rejected function.
                    if (!Enum.IsDefined(typeof(FUNCTION_ID), itemFunc.FuncId)
                        && (itemFunc.FuncType != FunctionType.Formula))
                    {
                        string incompatibleTip = lastRespConversationData.Functions.IncompatibleTip;
                        if (string.IsNullOrEmpty(incompatibleTip))
                        {
                            incompatibleTip = Properties.Resources.ServerUnknownErrorTip;
                        }

                        ShowLocalSysErrorAsync(incompatibleTip);
                        _AppLogger.Error($"function id {itemFunc.FuncId} not found");
                        return;
                    }

                    // A non-empty incompatible tip from the server stops processing even for known
                    // functions and is shown as a local error.
                    string funcIncompatibleTip = lastRespConversationData?.Functions?.IncompatibleTip;
                    if (!string.IsNullOrEmpty(funcIncompatibleTip))
                    {
                        ShowLocalSysErrorAsync(funcIncompatibleTip);
                        _AppLogger.Error(funcIncompatibleTip);
                        return;
                    }

                    validFuncDefines.Add(itemFunc);
                }

                if (validFuncDefines.Count < 1)
                {
                    if (string.IsNullOrEmpty(lastRespConversationData.Text?.Data))
                    {
                        LayoutAddSystemInfoItemAsync(RoleMsgType.Info, Properties.Resources.ServerUnknownErrorTip);
                    }

                    _AppLogger.Information("no function to execute");
                    return;
                }

                // Only the first two functions are kept. For example, five leave indexes 0 and 1
                // after RemoveRange(2, 3).
                int maxFuncCount = 2;
                if (validFuncDefines.Count > maxFuncCount)
                {
                    validFuncDefines.RemoveRange(maxFuncCount, (validFuncDefines.Count - maxFuncCount));
                }

                // 有文本结果返回时，执行函数类型带出的功能
                if (!string.IsNullOrEmpty(lastRespConversationData.Text?.Data))
                {
                    List<FUNCTION_ID> funcIdDlgList = new List<FUNCTION_ID>
                    {
                        FUNCTION_ID.GetActiveDocumentAllContent,
                        FUNCTION_ID.GetActiveDocumentSelectionContent
                    };

                    if (validFuncDefines.Count == 1)
                    {
                        FunctionDefine processSingleFunc = validFuncDefines[0];
                        if (funcIdDlgList.Contains(processSingleFunc.FuncId))
                        {
                            ExecOneFunction(validFuncDefines[0]);
                            return;
                        }
                        else if (processSingleFunc.FuncType == FunctionType.Formula
                            && !string.IsNullOrEmpty(processSingleFunc.FuncContent))
                        {
                            // 所有公式类型都不需要文本，直接弹窗执行
                            ExecOneFunction(validFuncDefines[0]);
                            return;
                        }
                        else if (processSingleFunc.FuncType == FunctionType.LLMDataFilling
                            && processSingleFunc.AutoRun)
                        {
                            ExecOneFunction(validFuncDefines[0]);
                            return;
                        }
                    }

                    // 构建一系列的函数卡片带出来
                    ObservableCollection<ChatUI.FunctionCallButtonViewModel> funcSelectButtons =
                        new ObservableCollection<FunctionCallButtonViewModel>();

                    foreach (FunctionDefine itemFunc in validFuncDefines)
                    {
                        string funcTitle = itemFunc.FuncDescClient;
                        // Titles over 20 characters keep their first 8 and last 10 characters
                        // around "...". For example, a 25-character title becomes characters 0 to
                        // 7, "...", then characters 15 to 24.
                        if (!string.IsNullOrEmpty(funcTitle) && funcTitle.Length > 20)
                        {
                            funcTitle = funcTitle.Substring(0, 8) + "..." + funcTitle.Substring(funcTitle.Length - 10);
                        }

                        funcSelectButtons.Add(new ChatUI.FunctionCallButtonViewModel
                        {
                            FuncId = itemFunc.FuncId,
                            Description = "",
                            ButtonContent = funcTitle,
                            TagInfo = itemFunc,
                        });
                    }

                    {
                        // The last item must be the assistant reply. It is removed and added
                        // again, so the collection raises change notifications and the list shows
                        // the new buttons.
                        OutputListItemViewModel lastItemMsg = funcWindowMessages.Last();
                        if (lastItemMsg?.Role != RoleType.Assistant)
                        {
                            _AppLogger.Error("last item is null");
                            return;
                        }
                        if (lastItemMsg.RoleChatData == null)
                        {
                            _AppLogger.Error("last item chat data is null");
                            return;
                        }

                        lastItemMsg.RoleChatData.FunctionCallButtonList = funcSelectButtons;
                        lastItemMsg.RoleChatData.ToolPanelTypeName = "FunctionCallTools";
                        // 移除现有的消息，插入新的
                        funcWindowMessages.RemoveAt(funcWindowMessages.Count - 1);
                        // 增加到消息中
                        UpdateOutChatArea(funcWindowMessages, lastItemMsg);
                    }

                    return;
                }

                // 没有文本时，多个函数以卡片供选择
                if (validFuncDefines.Count > 1)
                {
                    ChatUI.SysInfoSelectCardsDlgData selCardsDlgData = new ChatUI.SysInfoSelectCardsDlgData
                    {
                        ParentListViewModel = funcWindowMessages,
                    };

                    for (int kIdx = 0; kIdx < validFuncDefines.Count; kIdx++)
                    {
                        FunctionDefine itemFuncDefine = validFuncDefines[kIdx];
                        string funcDescContent = LangMgrGetFuncDescStr(itemFuncDefine.FuncId);
                        string funcDescParams = "";
                        if (itemFuncDefine.Keywords != null)
                        {
                            funcDescParams = string.Join(",", itemFuncDefine.Keywords);
                        }

                        ChatUI.SysInfoSelectCardDefine itemCardDef = new ChatUI.SysInfoSelectCardDefine
                        {
                            Title = itemFuncDefine.FuncDescClient,
                            Content = string.Format(Properties.Resources.FunctionContentStringTemplate, funcDescContent, funcDescParams),
                            ButtonContent = Properties.Resources.ShellThis,
                            CardTagInfo = itemFuncDefine,
                            Callback = new ChatUI.SysInfoSelectCardConfirmClick(SelectFunctionBtn_Click)
                        };

                        if (kIdx == 0)
                        {
                            selCardsDlgData.LeftCardData = itemCardDef;
                        }
                        else
                        {
                            selCardsDlgData.RightCardData = itemCardDef;
                        }
                    }

                    ShowSysInfoSelectCardsDlg(funcWindowMessages, selCardsDlgData);
                    return;
                }

                // 立即执行一个函数
                ExecOneFunction(validFuncDefines[0]);
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "post chat output exec funcs failed");
            }
        }

        /// <summary>
        /// Appends a streamed chunk to the last item on the UI thread. The line-break replacement
        /// runs on the joined text, so a backslash at the end of one chunk and an "n" at the start
        /// of the next still form a break. The list must not be empty when this runs.
        /// </summary>
        private void LayoutAppendOutChatItemAsync(string chatText, bool hasEndFlag)
        {
            try
            {
                this.Dispatcher.Invoke(() =>
                {
                    ChatUI.OutputListItemViewModel lastOutputItem = _FastLayoutOutputListItemViewModel.Last();
                    string nowAppendContent = (lastOutputItem.RoleChatData.ChatText + chatText).Replace("\\n", "\r\n");
                    if (hasEndFlag)
                    {
                        nowAppendContent = nowAppendContent.Trim();
                    }

                    lastOutputItem.RoleChatData.ChatText = nowAppendContent;
                    lastOutputItem.RoleChatData.Intact = hasEndFlag;
                    WPFCommon.ScrollToBottom(this.LayoutChatOutListBox);
                });
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// 处理外界消息，消息分发
        /// </summary>
        public void AIPanelMessageDispatcher(FuncIdChatSendToAIPanelArgs args)
        {
            try
            {
                if (!string.IsNullOrEmpty(args.ChatInputText))
                {
                    LayoutInputChatText.Text = args.ChatInputText;
                    lock (this)
                    {
                        _LastFastLayoutConversationId = "";
                    }
                    _FastLayoutPanelPageVM.OutputListItemsVM.Clear();
                }
                LayoutChatInputSetFocus();

                if (args.AutoSendChat)
                {
                    LayoutSendChatBtn_Click(LayoutSendChatBtn, null);
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
        }


        /// <summary>
        /// Every notification refreshes the model info; a language change also reloads this page's
        /// text resources.
        /// </summary>
        public void RefreshPageUIAsync(object message) //IAINotifiablePage接口需要定义的函数
        {
            this.RefreshSelectedLLMModelUIAsync();
            //响应语言切换事件
            if (message is SettingChangedEventArgs args)
            {
                if (args.EventType == EnumSettingChangedType.LanguageChanged)
                {
                    this.ReloadLangRes();
                }
            }
        }

        /// <summary>
        /// Reads the selected model info on the caller's thread, then updates the model titles on
        /// the UI thread. A positive request token limit replaces the input length limit, as a
        /// next-context limit does after a reply.
        /// </summary>
        private void RefreshSelectedLLMModelUIAsync()
        {
            var taskSelModel = _ChatProvider.MainPage.GetSelectedLLMModelShowInfo();
            this.Dispatcher.Invoke(() =>
            {
                try
                {
                    // 更新聊天模型相关信息
                    var llmModel = taskSelModel.NormalChattingInfo;
                    _FastLayoutPanelPageVM.SelectedLLMModelVM.AccessMethod = llmModel.AccessMethod;
                    _FastLayoutPanelPageVM.SelectedLLMModelVM.PlatformTitle = llmModel.PlatformTitle;
                    _FastLayoutPanelPageVM.SelectedLLMModelVM.ModelTitle = llmModel.ModelTitle;

                    // 更新输入文本最大长度控制
                    if (llmModel.RequestTokenLimit > 0)
                    {
                        _FastLayoutPanelPageVM.InputTextMaxLength = llmModel.RequestTokenLimit;
                    }
                }
                catch (Exception ex)
                {
                    _AppLogger.Error(ex.StackTrace, "refresh selected llm model ui failed.");
                }
            });
        }

        /// <summary>
        /// 响应语言切换的事件
        /// </summary>
        private void ReloadLangRes()
        {
            this.Dispatcher.Invoke(() =>
            {
                try
                {
                    string curLanguage = _AppCtx.AppLanguage;
                    WPFCommon.ReloadLang(this, curLanguage);
                    //set app culture
                    System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo(curLanguage);
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo(curLanguage);
                }
                catch (Exception ex)
                {
                    _AppLogger.Error(ex.StackTrace, "Fast layout chat page reload langurage resource failed.");
                }
            });
        }

        /// <summary>
        /// 更多按钮，弹窗菜单
        /// </summary>
        private void ShowContextMnuBtn_Click(object sender, RoutedEventArgs e)
        {
            // Opens the popup menu to the left of the button.
            MorePopMenu.PlacementTarget = ShowContextMnuBtn;
            MorePopMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Left;
            MorePopMenu.IsOpen = true;
        }
        private void ShowContextMnuBtn_Initialized(object sender, EventArgs e)
        {
            // Removes the button's context menu, so the button opens only the popup menu.
            this.ShowContextMnuBtn.ContextMenu = null;
        }

        /// <summary>
        /// 返回主页
        /// </summary>
        private void NewChatMnu_Click(object sender, RoutedEventArgs e)
        {
            // Goes back through the main page's navigation service.
            _ChatProvider.MainPage.UiNavService.GoBack();
        }

        private void DeepThinkSwithBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is System.Windows.Controls.Primitives.ToggleButton toggleButton)
            {
                // Saves the toggle state to the settings file; an undetermined state is saved as
                // false.
                _IniOp.WriteBool("AppSetting", "EnabledDeepThink", toggleButton.IsChecked == true);
            }
        }
    }
}
