/*
 * Runs the task pane's normal chat from typed, example or pushed-in text to a streamed answer. A
 * send first checks the login off the UI thread, then lets the Office host validate and shape the
 * request, screens it for passwords and submits it through UserManager. A local model service is
 * started first when one is needed. The answer arrives as SSE messages that OnSSEMessageReceived
 * folds into the shared output list; worker threads change that list only through
 * Dispatcher.Invoke. When the stream ends cleanly, the last SSE message's functions go to the
 * host, whose result shows as a system item at the end of the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using CyroTra.ChatUI;
using CyroTra.Controls;
using CyroTra.CustomPrompt;
using CyroTra.Services;
using Serilog;

namespace CyroTra.Pages
{
    /// <summary>
    /// The task pane's normal chat: the user's text goes through the host's ChatInputDataValidate,
    /// is sent with UserManager and the answer streams in over SSE, as on WritingChatPage.
    /// </summary>
    public partial class NormalChatPage : Page
    {
        private readonly ChatServiceProvider _ChatProvider;
        private readonly AppBaseCtx _AppCtx;
        private readonly ILogger _AppLogger;
        private readonly UserManager _UserMgr;
        private readonly ExtendManager _ExtMgr;
        private readonly ConversationHistoryManager _ConversationHistoryMgr;
        private readonly CustomPromptManager _CustomPromptMgr;

        /// <summary>
        /// Written from worker tasks under lock(this); an empty value starts a new conversation.
        /// </summary>
        private volatile string _LastConversationId = "";
        /// <summary>
        /// Answer text gathered from the SSE chunks of the current send. It is reset to "" before
        /// each submit and saved to history as the assistant message once the stream ends, but only
        /// when something arrived.
        /// </summary>
        private string _LastConversationChatText { get; set; }
        /// <summary>
        /// Id taken from the first chunk that carries text. While it is empty, the next chunk
        /// creates a new assistant item instead of appending. Stop sends it to the server.
        /// </summary>
        private string _LastMessageId { get; set; }
        /// <summary>
        /// Copied from the selected model's request data on each submit. A non-empty value means a
        /// local model service, which is checked and started before the submit and passed to the
        /// submit, SSE and Stop calls.
        /// </summary>
        private string _LLMPrivateServerHost { get; set; }
        /// <summary>
        /// The answer's last SSE message; its functions run when the answer ends.
        /// </summary>
        private RespConversationDataModel _LastRespConversationData;
        /// <summary>
        /// The function an add-in's message expects, and the message's function id: the next
        /// send carries them.
        /// </summary>
        private FunctionDefine _MsgExpectFunction;
        /// <summary>
        /// Filled in as the request's FunctionId only when an expected function is pending and the
        /// host left FunctionId as None. Unlike _MsgExpectFunction, it is not cleared after a send.
        /// </summary>
        private FUNCTION_ID _MsgFuncId;
        /// <summary>
        /// The function of the nav-menu item last picked: the next send asks the host for it.
        /// </summary>
        private FUNCTION_ID _MenuFuncId;
        /// <summary>
        /// The page's DataContext. Its OutputListItemsVM is the list the view shows, and its
        /// InputTextMaxLength is the upper bound SendChatEvent checks the text against.
        /// </summary>
        private readonly FastLayoutPanelPageViewModel _PageVM = new FastLayoutPanelPageViewModel();
        private readonly ObservableCollection<OutputListItemViewModel> _OutputItems;

        public NormalChatPage(ChatServiceProvider chatProvider)
        {
            _ChatProvider = chatProvider;
            _AppCtx = chatProvider.AppServicePv.AppCtx;
            _AppLogger = _AppCtx.AppLogger;
            _UserMgr = chatProvider.AppServicePv.UserManager;
            _ExtMgr = chatProvider.AppServicePv.ExtendManager;
            _ConversationHistoryMgr = chatProvider.ConversationHistoryMgr;
            // The prompt manager gets this page, so the add, edit and delete handlers wired in
            // ShowAgentNavMenu can work on it.
            _CustomPromptMgr = new CustomPromptManager(chatProvider, this);

            // The language dictionary is put on the page before the XAML is loaded by
            // InitializeComponent.
            WPFCommon.ReloadLang(this, _AppCtx.AppLanguage);
            InitializeComponent();

            DataContext = _PageVM;
            _OutputItems = _PageVM.OutputListItemsVM;
            ChatOutListBox.ItemsSource = _OutputItems;
            _PageVM.SelectedLLMModelVM.AdjustLLModelSettingCommand = new RelayCommand(() => OpenSettings(EnumSettingPageIdx.LLMModelSetting));
            // The OEM logo is optional; without one the view model keeps the logo it already has.
            var appLogo = _ExtMgr.OEMConfigMgr?.GetAppLogo48();
            if (appLogo != null)
            {
                _PageVM.AppLogo = appLogo;
            }
            // The stored conversation id of the WordNormalChat scene becomes the current one, so
            // the first send continues that conversation unless New chat or a pushed-in text
            // clears it.
            _LastConversationId = _ConversationHistoryMgr.GetValidCurrentConversationId(EnumConversationSceneId.WordNormalChat);

            // WPF can raise Loaded again when the page is shown again, and each time model info,
            // examples and history are reloaded in this order.
            Loaded += async (s, e) =>
            {
                RefreshSelectedLLMModelUIAsync();
                await LoadExamplesAsync();
                await LoadHistoryLocalAsync();
            };
        }

        private async Task LoadExamplesAsync()
        {
            try
            {
                // The examples control is set up with the app context and OEM config before any
                // buttons are loaded into it.
                ChattingExamples.Init(_AppCtx, _ExtMgr.OEMConfigMgr);
                var (found, examples) = await new ExamplesManager(_AppCtx).GetLocalExamplesListAsync();
                // No example buttons are added when no local list is found; errors are only
                // logged.
                if (found)
                {
                    await ChattingExamples.LoadExamplesButtonsAsync(examples);
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "load chat examples failed.");
            }
        }

        private async Task LoadHistoryLocalAsync()
        {
            try
            {
                await _ConversationHistoryMgr.LoadChattingHistoryLocalAsync(EnumConversationSceneId.WordNormalChat, 10);
                // The shown list is replaced only when there is history, so an empty history
                // leaves whatever is already shown.
                var chatHistory = _ConversationHistoryMgr.GetLocalConversationHistoryList(EnumConversationSceneId.WordNormalChat);
                if (chatHistory != null && chatHistory.Count > 0)
                {
                    Dispatcher.Invoke(() =>
                    {
                        _OutputItems.Clear();
                        foreach (var item in chatHistory)
                        {
                            // Each history item is added with the end flag set, so its text is
                            // trimmed and marked intact; the 20-item cap in UpdateOutChatArea
                            // applies here as well.
                            AddOutChatItemAsync(item, true);
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "load normal chat history local failed.");
            }
        }

        /// <summary>
        /// Errors from the main page while opening settings are logged and otherwise ignored.
        /// </summary>
        private void OpenSettings(EnumSettingPageIdx pageIdx)
        {
            try
            {
                _ChatProvider.MainPage.OpenSettingsWindow(pageIdx);
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "open settings exception.");
            }
        }

        /// <summary>
        /// This page shows no knowledge-base button: nothing in the code lists knowledge bases, and
        /// ReqConversationModel.DataSetReq is never filled.
        /// </summary>
        public Task RefKnowledgeBtnVisibleAsync()
        {
            return Task.CompletedTask;
        }

        private void ChattingExamples_ButtonClicked(object sender, ExampleButtonClickEventArgs e)
        {
            InputChatText.Text = e.ChatText;
            // The caret goes to the end of the example text before any auto-send.
            ChatInputSetFocus();
            if (e.AutoSendChat)
            {
                // SendChatBtn is passed as sender because SendChatBtn_Click returns at once when
                // the sender is not a Button.
                SendChatBtn_Click(SendChatBtn, null);
            }
        }

        private void ChatInputSetFocus()
        {
            try
            {
                InputChatText.Focus();
                InputChatText.CaretIndex = InputChatText.Text.Length;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
        }

        private void InputChatText_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Enter sends, Shift+Enter starts a new line, and Enter that confirms an input method
            // word does nothing.
            if (e.Key == System.Windows.Input.Key.Return && System.Windows.Input.Keyboard.Modifiers != System.Windows.Input.ModifierKeys.Shift)
            {
                // An Enter that is still confirming an input-method word is left unhandled, and
                // nothing is sent.
                if (WPFCommon.IsInputMethodInputWord(InputChatText))
                {
                    return;
                }
                // The key event is marked handled before sending, so it stops routing past this
                // handler.
                e.Handled = true;
                SendChatBtn_Click(SendChatBtn, null);
            }
        }

        /// <summary>
        /// Every send path, including keyboard, examples, regenerate, nav menu and pushed-in
        /// auto-send, comes through here and passes the login check. The actual send then runs back
        /// on the UI thread.
        /// </summary>
        private void SendChatBtn_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            if (btn == null)
            {
                return;
            }
            // Disabled while the login is checked; a user who is not logged in gets the login
            // dialog and nothing is sent.
            btn.IsEnabled = false;
            _ = Task.Run(async () =>
            {
                try
                {
                    // The login check is awaited on a worker thread so the pane stays responsive.
                    // Its result is acted on inside Dispatcher.Invoke, because the button and
                    // input belong to the UI thread.
                    bool isUserAuth = await _ChatProvider.MainPage.IsUserAuth();
                    Dispatcher.Invoke(() =>
                    {
                        btn.IsEnabled = true;
                        if (!isUserAuth)
                        {
                            _ChatProvider.MainPage.ShowLoginDialog();
                            return;
                        }
                        SendChatEvent();
                    });
                }
                catch (Exception ex)
                {
                    // On an exception the button is re-enabled and nothing is sent.
                    Dispatcher.Invoke(() => btn.IsEnabled = true);
                    _AppLogger.Error(ex.StackTrace);
                }
            });
        }

        /// <summary>
        /// Runs on the UI thread. It reads the input, applies the length limits, lets the host
        /// build the request and then hands over to SubmitConversationMessage. Every failure shows
        /// a local error item and stops the send.
        /// </summary>
        private void SendChatEvent()
        {
            string errMsg;
            try
            {
                string chatText = InputChatText.Text?.Trim();
                if (string.IsNullOrEmpty(chatText))
                {
                    InputChatText.Focus();
                    return;
                }
                int chatTextMaxLen = _PageVM.InputTextMaxLength;
                // Example with a limit of 2000: "ok" (2 characters) passes, "a" is refused, and
                // 2001 characters are refused. The limit follows the selected model's
                // RequestTokenLimit when that is positive.
                if (chatText.Length < 2 || chatText.Length > chatTextMaxLen)
                {
                    errMsg = string.Format(Properties.Resources.TokenSizeLimitPer, 3, chatTextMaxLen);
                    ShowLocalSysErrorAsync(errMsg);
                    _AppLogger.Error(errMsg);
                    return;
                }

                // The host turns the text into the request: it picks the function, reads the
                // document or sheet data it needs, and may rewrite the text. A host that leaves
                // Content empty sends the text as typed.
                var inArgs = new ChatInputDataValidateInArgs()
                {
                    ChatInputText = chatText,
                    RequestTokenSizeLimit = chatTextMaxLen,
                    UserRequestFunctionId = _MenuFuncId
                };
                // The menu pick is cleared right after it is copied into inArgs, so it applies to
                // this one send even when validation then fails.
                _MenuFuncId = FUNCTION_ID.None;
                if (!_ChatProvider.AppServicePv.OfficeService.ChatInputDataValidate(inArgs, out var req, out var outData))
                {
                    // The host's own error text is preferred; without one the generic
                    // submit-failed string is shown.
                    errMsg = string.IsNullOrEmpty(outData?.ErrorMsg) ? Properties.Resources.SubmitChatTextFailed : outData.ErrorMsg;
                    ShowLocalSysErrorAsync(errMsg);
                    _AppLogger.Error(errMsg);
                    return;
                }
                if (string.IsNullOrEmpty(req.Content))
                {
                    req.Content = chatText;
                }
                // An add-in's expected function is put on the request's metadata, which is created
                // when the host gave none. It is cleared after this send, so it is used once.
                if (_MsgExpectFunction != null)
                {
                    req.MetaData = req.MetaData ?? new ReqConversationMetaData();
                    req.MetaData.ClientExpectFunction = _MsgExpectFunction;
                    if (req.FunctionId == FUNCTION_ID.None)
                    {
                        req.FunctionId = _MsgFuncId;
                    }
                    _MsgExpectFunction = null;
                }
                // The text shown as the user's prompt is the host's rewritten Content when
                // ReplaceChatText is set, and the typed text otherwise.
                SubmitConversationMessage(req, outData.ReplaceChatText ? req.Content : chatText);
            }
            catch (Exception ex)
            {
                errMsg = Properties.Resources.SubmitChatTextFailed;
                ShowLocalSysErrorAsync(errMsg);
                _AppLogger.Error(ex, errMsg);
            }
        }

        /// <summary>
        /// Called on the UI thread from SendChatEvent and from the Allow button of the
        /// document-reading card. It prepares the request and shows the prompt, then moves the
        /// network work to a worker task that streams the answer and saves history.
        /// </summary>
        private void SubmitConversationMessage(ReqConversationModel req, string userChatText)
        {
            string errMsg;
            try
            {
                // Only a trailing error item is dropped here, so a trailing card or menu is still
                // shown while the request is prepared.
                RemoveLastSystemReply(false);
                // Both the shown text and the request content are screened. For the
                // document-reading card, userChatText is "", so the screen falls through to the
                // document text. A non-empty result is the matched text, which is quoted in the
                // error, and the send stops.
                string strPass = Common.GetPasswordFilter(userChatText);
                if (string.IsNullOrEmpty(strPass))
                {
                    strPass = Common.GetPasswordFilter(req.Content);
                }
                if (!string.IsNullOrEmpty(strPass))
                {
                    ShowRespSysErrorAsync(string.Format(Properties.Resources.HasSensitiveText, strPass));
                    return;
                }

                // An empty conversation id starts a new conversation; each send gets a fresh
                // message id.
                req.ConversationId = _LastConversationId ?? "";
                req.MsgId = Common.GenConversationMessageID();
                req.ConversationSceneId = EnumConversationSceneId.WordNormalChat;
                // The selected model's request data is required; an error from it stops the send
                // before anything is shown or submitted.
                var (errMsgUpd, reqLLM) = _ChatProvider.MainPage.GetRequestLLMModelData(EnumChattingPageIdx.NormalChatting);
                if (!string.IsNullOrEmpty(errMsgUpd))
                {
                    ShowLocalSysErrorAsync(errMsgUpd);
                    _AppLogger.Error(errMsgUpd);
                    return;
                }
                req.RequestLLMModelData = reqLLM;
                _LLMPrivateServerHost = reqLLM.LLMPrivateServerHost;
                // Content is non-empty by this point, because SendChatEvent falls back to the
                // typed text and the card passes document text it has already checked.
                req.ContentLength = req.Content.Length;

                var itemUserChatPrompt = new RoleChatMessageModel()
                {
                    Role = RoleType.User,
                    MsgType = RoleMsgType.Info,
                    Content = userChatText
                };
                // The prompt is shown before the network call. An empty prompt, as from the
                // document-reading card, adds no item, because AddOutChatItemAsync drops empty
                // finished messages.
                AddOutChatItemAsync(itemUserChatPrompt, true);
                // The per-send answer state is reset, so the first text chunk of this answer
                // creates a new assistant item.
                _LastConversationChatText = "";
                _LastMessageId = "";
                _LastRespConversationData = null;
                SetChatStatusUIAsync(true);

                _ = Task.Run(async () =>
                {
                    try
                    {
                        // A local model server is started on demand; the request is dropped if it
                        // cannot start.
                        if (!string.IsNullOrEmpty(_LLMPrivateServerHost))
                        {
                            // This waits for the service to answer after starting it, with
                            // CheckAndStartServer's default wait. On failure its reason is shown
                            // and the UI is unlocked.
                            var (bSuccess, errorMsg) = await LocalServerChecker.CheckAndStartServer(_LLMPrivateServerHost, _AppCtx.InstallPath);
                            if (!bSuccess)
                            {
                                ShowLocalSysErrorAsync(errorMsg);
                                SetChatStatusUIAsync(false);
                                return;
                            }
                        }

                        var (respErr, respJson) = await _UserMgr.SubmitConversationMessageData(req, EnumChattingPageIdx.NormalChatting, _LLMPrivateServerHost);
                        // A rejected submit unlocks the UI first, and then either asks for a login
                        // or shows the server's error with the Regenerate button.
                        if (respErr.Code != RespErrorCode.NoError)
                        {
                            _AppLogger.Error($"submit conve failed, code:{respErr.Code}, msg:{respErr.Msg}");
                            SetChatStatusUIAsync(false);
                            // An invalid token logs the user out and asks for a new login.
                            if (respErr.Code == RespErrorCode.ErrCodeInvalidAuth)
                            {
                                _UserMgr.Logout();
                                Dispatcher.Invoke(() => _ChatProvider.MainPage.ShowLoginDialog());
                                return;
                            }
                            errMsg = RespErrorCodeHelper.GetErrorString(respErr.Code, respErr.Msg);
                            ShowRespSysErrorAsync(string.IsNullOrEmpty(errMsg) ? Properties.Resources.SubmitChatTextFailed : errMsg);
                            return;
                        }

                        // The input is cleared only once the server has accepted the message, so a
                        // failed submit keeps the user's text.
                        Dispatcher.Invoke(() => InputChatText.Text = "");
                        string conversationId = respJson.ConversationId;
                        // The conversation id the server returns replaces the page's id and the
                        // history manager's current id, so later sends continue it.
                        if (!string.IsNullOrEmpty(conversationId) && _LastConversationId != conversationId)
                        {
                            lock (this)
                            {
                                _LastConversationId = conversationId;
                            }
                            _ConversationHistoryMgr.SetCurrentConversationId(EnumConversationSceneId.WordNormalChat, conversationId);
                        }
                        // The prompt goes into local history only after the submit succeeded.
                        await _ConversationHistoryMgr.SaveChattingHistoryLocalAsync(EnumConversationSceneId.WordNormalChat, itemUserChatPrompt);

                        // The callback is set before streaming starts. It runs on whatever thread
                        // raises it, so OnSSEMessageReceived changes UI only through
                        // Dispatcher.Invoke.
                        _UserMgr.SetReceiveSSEventCallback(OnSSEMessageReceived);
                        // This returns when the stream ends; a non-empty string is an error to
                        // show.
                        errMsg = await _UserMgr.ConversationChatSseAsync(respJson, EnumChattingPageIdx.NormalChatting, _LLMPrivateServerHost);
                        if (!string.IsNullOrEmpty(errMsg))
                        {
                            ShowRespSysErrorAsync(errMsg);
                            _AppLogger.Error(errMsg);
                        }
                        // Text that arrived is saved as the assistant's answer even when the
                        // stream ended with an error.
                        if (!string.IsNullOrEmpty(_LastConversationChatText))
                        {
                            await _ConversationHistoryMgr.SaveChattingHistoryLocalAsync(EnumConversationSceneId.WordNormalChat, new RoleChatMessageModel
                            {
                                Role = RoleType.Assistant,
                                MsgType = RoleMsgType.Info,
                                Content = _LastConversationChatText
                            });
                        }
                        SetChatStatusUIAsync(false);
                        // The answer's functions run only after a clean end, on the UI thread,
                        // with the last SSE message received.
                        if (string.IsNullOrEmpty(errMsg))
                        {
                            Dispatcher.Invoke(() =>
                            {
                                ChatInputSetFocus();
                                PostChatOutputExecFuncs(_LastRespConversationData);
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        errMsg = Properties.Resources.SubmitChatTextException;
                        ShowRespSysErrorAsync(errMsg);
                        SetChatStatusUIAsync(false);
                        _AppLogger.Error(ex, errMsg);
                    }
                });
            }
            catch (Exception ex)
            {
                errMsg = Properties.Resources.SubmitChatTextFailed;
                ShowLocalSysErrorAsync(errMsg);
                _AppLogger.Error(ex, errMsg);
            }
        }

        /// <summary>
        /// Handles one SSE message. The data lines are joined into one JSON string, and only "work"
        /// and "finish" events are accepted, with "finish" marking the end of the answer. A server
        /// error in the payload is shown, and no text is taken from that message.
        /// </summary>
        private void OnSSEMessageReceived(object sender, SSEReceivedMessageEventArgs e)
        {
            try
            {
                var resp = e.Response;
                string jsonString = resp?.Data?.Count > 0 ? string.Join("", resp.Data) : "";
                if (string.IsNullOrEmpty(jsonString))
                {
                    _AppLogger.Error("invalid sse data, mode: normal");
                    return;
                }
                if (resp.Event != "work" && resp.Event != "finish")
                {
                    _AppLogger.Error($"Unrecognized event type sse event: {resp.Event}, mode: normal");
                    ShowRespSysErrorAsync($"Unrecognized event type:{resp.Event}, mode: normal");
                    return;
                }
                bool hasEndFlag = resp.Event == "finish";
                var respJson = RespConversationDataModel.FromJson(jsonString);
                if (respJson.Error != null)
                {
                    RespErrorModel error = respJson.Error.Data;
                    _AppLogger.Error($"sse reponse error: code={error.Code}, msg={error.Msg}, mode: normal");
                    ShowRespSysErrorAsync(error.Msg);
                    return;
                }
                // Every valid message is kept, even one without text, so the final one's Functions
                // and MacroCodes reach PostChatOutputExecFuncs.
                _LastRespConversationData = respJson;
                if (respJson.Text == null)
                {
                    return;
                }

                // The first chunk keeps the message id for Stop and creates the assistant item; a
                // full chunk replaces the text so far, any other chunk is appended to it.
                var chatText = respJson.Text.Data.ToString();
                // Example: the first chunk "Hel" with id m1 creates an item "Hel". A next,
                // non-full chunk "lo" makes "Hello". A later full chunk "Hello!" replaces the
                // whole text, because AddOutChatItemAsync swaps out the trailing assistant item.
                if (string.IsNullOrEmpty(_LastMessageId) || respJson.Text.Full)
                {
                    if (string.IsNullOrEmpty(_LastMessageId))
                    {
                        _LastMessageId = respJson.MsgId;
                    }
                    _LastConversationChatText = chatText;
                    AddOutChatItemAsync(new RoleChatMessageModel() { Role = RoleType.Assistant, MsgType = RoleMsgType.Info, Content = chatText }, hasEndFlag);
                }
                else
                {
                    _LastConversationChatText += chatText;
                    AppendOutChatItemAsync(chatText, hasEndFlag);
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// Runs synchronously through Dispatcher.Invoke despite its name. A finished message's text
        /// is trimmed and marked intact, and a user item gets an edit command that copies its text
        /// back to the input only while no chat is running.
        /// </summary>
        private void AddOutChatItemAsync(RoleChatMessageModel roleChatMsgData, bool hasEndFlag)
        {
            if (string.IsNullOrEmpty(roleChatMsgData.Content))
            {
                // An empty finished message adds nothing; an unfinished one gets an empty item
                // that later chunks append to.
                if (hasEndFlag)
                {
                    return;
                }
                roleChatMsgData.Content = "";
            }
            Dispatcher.Invoke(() =>
            {
                try
                {
                    // Any trailing system item, such as an error, card or menu, is removed before
                    // a chat item is added, so system items never sit between chat items at the
                    // end.
                    RemoveLastSystemReply(true);
                    // The two-character sequence backslash n in the text is turned into a real
                    // line break.
                    string itemText = roleChatMsgData.Content.Replace(@"\n", "\r\n");
                    // A trailing item of the same role is replaced, so a full-text chunk overwrites
                    // the streaming answer.
                    if (_OutputItems.Count > 0 && _OutputItems.Last().Role == roleChatMsgData.Role)
                    {
                        _OutputItems.RemoveAt(_OutputItems.Count - 1);
                    }
                    // Idx is the list count after any removal above, which is the position the
                    // item takes when appended.
                    var item = new OutputListItemViewModel()
                    {
                        Idx = _OutputItems.Count,
                        Role = roleChatMsgData.Role,
                        ItemRoleMsgType = RoleMsgType.Info,
                        RoleChatData = new OutputChatTextViewModel()
                        {
                            ChatSrvProvider = _ChatProvider,
                            ChatText = hasEndFlag ? itemText.Trim() : itemText,
                            Intact = hasEndFlag,
                            ExportToHostBtnVisible = Visibility.Visible
                        }
                    };
                    if (item.Role == RoleType.User)
                    {
                        item.RoleChatData.EditRechatCommand = new RelayCommand(() =>
                        {
                            if (!_UserMgr.IsChatting)
                            {
                                InputChatText.Text = item.RoleChatData.ChatText;
                            }
                        });
                    }
                    UpdateOutChatArea(item);
                }
                catch (Exception ex)
                {
                    _AppLogger.Error(ex, "AddOutChatItem normal failed.");
                }
            });
        }

        /// <summary>
        /// Appends a chunk to the last item, which the SSE handler has made the assistant item for
        /// this answer.
        /// </summary>
        private void AppendOutChatItemAsync(string chatText, bool hasEndFlag)
        {
            Dispatcher.Invoke(() =>
            {
                try
                {
                    var chatRoleAssit = _OutputItems.Last();
                    // The backslash-n replacement runs on the joined text, so a sequence split
                    // across chunks is still caught: "a\" followed by "nb" becomes "a", a line
                    // break and "b".
                    string newChatText = (chatRoleAssit.RoleChatData.ChatText + chatText).Replace(@"\n", "\r\n");
                    chatRoleAssit.RoleChatData.ChatText = hasEndFlag ? newChatText.Trim() : newChatText;
                    chatRoleAssit.RoleChatData.Intact = hasEndFlag;
                    WPFCommon.ScrollToBottom(ChatOutListBox);
                }
                catch (Exception ex)
                {
                    _AppLogger.Error(ex.StackTrace);
                }
            });
        }

        /// <summary>
        /// Every new item goes through here.
        /// </summary>
        private void UpdateOutChatArea(OutputListItemViewModel item)
        {
            // The list keeps at most 20 items; the oldest goes first.
            if (_OutputItems.Count >= 20)
            {
                _OutputItems.RemoveAt(0);
            }
            _OutputItems.Add(item);
            WPFCommon.ScrollToBottom(ChatOutListBox);
        }

        /// <summary>
        /// Only one system item is kept, at the end of the list. setDlg puts a card's data on the
        /// item.
        /// </summary>
        private void AddSystemItemAsync(RoleMsgType msgType, string text, Action<OutputListItemViewModel> setDlg = null)
        {
            Dispatcher.Invoke(() =>
            {
                try
                {
                    RemoveLastSystemReply(true);
                    var item = new OutputListItemViewModel()
                    {
                        Idx = _OutputItems.Count,
                        Role = RoleType.System,
                        ItemRoleMsgType = msgType,
                        RoleChatData = new OutputChatTextViewModel()
                        {
                            ChatText = text,
                            Intact = true,
                            AlertMsgType = msgType == RoleMsgType.Error ? MessageType.Error : MessageType.Info
                        }
                    };
                    // The card's data is set before the item is added, so the item appears with
                    // its card.
                    setDlg?.Invoke(item);
                    UpdateOutChatArea(item);
                }
                catch (Exception ex)
                {
                    _AppLogger.Error(ex.StackTrace);
                }
            });
        }

        /// <summary>
        /// Runs a finished answer's functions through the host as FastLayoutChatPage does: an
        /// unknown function id (other than a formula) or an incompatible tip stops them; pre-init
        /// must succeed with code 0, then the callback runs them. The answer's macro codes go as a
        /// VBA macro function whose FuncTag the add-ins read.
        /// </summary>
        private void PostChatOutputExecFuncs(RespConversationDataModel resp)
        {
            // Runs on the UI thread after a clean stream end. It turns the last SSE message into a
            // function list and checks it. It has the host pre-initialize and then run the
            // functions, and shows what the host returns as one system item.
            try
            {
                // The response's list is copied, so adding the macro entry below leaves the
                // response unchanged.
                var funcList = new List<FunctionDefine>(resp?.Functions?.Data ?? new List<FunctionDefine>());
                if (resp?.MacroCodes?.Data != null)
                {
                    funcList.Add(new FunctionDefine() { FuncType = FunctionType.VbaMacroCode, FuncTag = resp.MacroCodes.Data });
                }
                if (funcList.Count == 0)
                {
                    return;
                }
                // resp is non-null here, because an empty function list has already returned.
                string incompatibleTip = resp.Functions?.IncompatibleTip;
                // Null entries are rejected before their FuncId is read; a formula function passes
                // even when its FuncId is not a defined FUNCTION_ID.
                if (!string.IsNullOrEmpty(incompatibleTip) || funcList.Any(f => f == null || (!Enum.IsDefined(typeof(FUNCTION_ID), f.FuncId) && f.FuncType != FunctionType.Formula)))
                {
                    ShowLocalSysErrorAsync(string.IsNullOrEmpty(incompatibleTip) ? Properties.Resources.ServerUnknownErrorTip : incompatibleTip);
                    return;
                }

                // A document-reading function asks the user, as on FastLayoutChatPage, before the
                // document text goes out.
                var docFunc = funcList.FirstOrDefault(f => f.FuncId == FUNCTION_ID.GetActiveDocumentAllContent || f.FuncId == FUNCTION_ID.GetActiveDocumentSelectionContent);
                // When a document-reading function is present, only it is kept and every other
                // function in the answer is dropped.
                if (docFunc != null)
                {
                    funcList = new List<FunctionDefine> { docFunc };
                }
                var officeService = _ChatProvider.AppServicePv.OfficeService;
                if (!officeService.PostChatOutputExecFuncsPreInit(funcList, out var preInits))
                {
                    string preInitMsg = preInits?.FirstOrDefault()?.Message;
                    ShowLocalSysErrorAsync(string.IsNullOrEmpty(preInitMsg) ? Properties.Resources.FuncCallPreInitFailed : preInitMsg);
                    return;
                }
                // The pre-init results must all carry NoError; the first one that does not is
                // shown and nothing runs.
                var failed = preInits.FirstOrDefault(r => r.Code != RespErrorCode.NoError);
                if (failed != null)
                {
                    ShowLocalSysErrorAsync(RespErrorCodeHelper.GetErrorString(failed.Code, failed.Message));
                    return;
                }
                if (docFunc != null)
                {
                    // With the single document function, the first pre-init result's Data is taken
                    // as the document text, trimmed.
                    AskReadDocument(docFunc.FuncId, preInits[0].Data?.ToString().Trim());
                    return;
                }

                bool invoked = officeService.PostChatOutputExecFuncsCallback(funcList, out var callRes);
                // The timestamp down to milliseconds, prefixed with the message type, makes each
                // card's DlgId distinct within the list.
                string dlgId = $"{DateTime.Now:yyyyMMddHHmmssfff}";
                switch (callRes?.InteractionWindow)
                {
                    // Confirm cards are given the output list as their parent and shown as system
                    // items.
                    case SysConfirmDlgDataViewModel confirmDlg:
                        confirmDlg.ParentListViewModel = _OutputItems;
                        confirmDlg.DlgId = $"{RoleMsgType.SysConfirmDlg}_{dlgId}";
                        AddSystemItemAsync(RoleMsgType.SysConfirmDlg, "", item => item.SysConfirmDlg = confirmDlg);
                        break;
                    case SysConfirmDlgWithTabsViewModel tabsDlg:
                        tabsDlg.ParentListViewModel = _OutputItems;
                        tabsDlg.DlgId = $"{RoleMsgType.SysConfirmDlgWithTabs}_{dlgId}";
                        AddSystemItemAsync(RoleMsgType.SysConfirmDlgWithTabs, "", item => item.SysConfirmDlgWithTabsDlg = tabsDlg);
                        break;
                    default:
                        // Other result cards have no view on this page: their text shows.
                        string text = callRes?.Message;
                        if (string.IsNullOrEmpty(text))
                        {
                            text = (callRes?.InteractionWindow as SysInfoAdjustedTextResultDlgData)?.Content
                                ?? (callRes?.InteractionWindow as SysInfoAdjustedColorResultDlgData)?.Content
                                ?? (callRes?.InteractionWindow as SysInfoExDlgData)?.ChatText;
                        }
                        if (!string.IsNullOrEmpty(text))
                        {
                            // The text shows as an info item when the host ran the functions, and
                            // as an error item otherwise.
                            AddSystemItemAsync(invoked ? RoleMsgType.Info : RoleMsgType.Error, text);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "post chat output exec funcs failed");
            }
        }

        /// <summary>
        /// The allow-reading card: Allow sends the document text with the function id in this
        /// conversation, Dismiss does nothing. Empty text ends with an error that quotes the
        /// user's last question.
        /// </summary>
        private void AskReadDocument(FUNCTION_ID funcId, string docText)
        {
            // The question is the text of the last user item; it is quoted in the error and, as an
            // excerpt, in the card.
            string question = _OutputItems.LastOrDefault(x => x.Role == RoleType.User)?.RoleChatData?.ChatText ?? "";
            if (string.IsNullOrEmpty(docText))
            {
                ShowLocalSysErrorAsync(string.Format(Properties.Resources.GetWordContentFailed, question));
                return;
            }
            var card = new SysConfirmDlgDataViewModel()
            {
                ParentListViewModel = _OutputItems,
                DlgId = $"{RoleMsgType.SysConfirmDlg}_{DateTime.Now:yyyyMMddHHmmssfff}",
                Title = "",
                Content = string.Format(Properties.Resources.ResourceManager.GetString($"FuncDesc_{(int)funcId}"), Common.GetRangeExcerptText(question, 15)),
                LeftBtnVM = new SysInfoDlgButtonViewModel() { Content = Properties.Resources.DismisReading },
                RightBtnVM = new SysInfoDlgButtonViewModel() { Content = Properties.Resources.AllowReading }
            };
            // Allow sends the document text straight to SubmitConversationMessage with an empty
            // prompt. No user item appears, and the password screen checks the document text
            // instead.
            card.RightBtnVM.Click += (s, e) => SubmitConversationMessage(new ReqConversationModel() { FunctionId = funcId, Content = docText }, "");
            AddSystemItemAsync(RoleMsgType.SysConfirmDlg, "", item => item.SysConfirmDlg = card);
        }

        private void ShowLocalSysErrorAsync(string text)
        {
            // Local errors, such as input or setup problems, show no Regenerate button.
            AddSystemItemAsync(RoleMsgType.Error, text);
        }

        private void ShowRespSysErrorAsync(string text)
        {
            // Errors that came back from the server also show Regenerate, which resends the last
            // prompt.
            AddSystemItemAsync(RoleMsgType.Error, text);
            Dispatcher.Invoke(() => RegenerateBtn.Visibility = Visibility.Visible);
        }

        /// <summary>
        /// With allReply false only a trailing error item is removed, with true any trailing
        /// system item.
        /// </summary>
        private void RemoveLastSystemReply(bool allReply)
        {
            // Example: a trailing confirm card is kept by the call with false and removed by the
            // call with true; a trailing error goes with either.
            if (_OutputItems.Count > 0)
            {
                var item = _OutputItems.Last();
                if (item.Role == RoleType.System && (allReply || item.ItemRoleMsgType == RoleMsgType.Error))
                {
                    _OutputItems.Remove(item);
                }
            }
        }

        /// <summary>
        /// Locks the input and swaps the send button for the progress state while chatting is true,
        /// and restores them when it is false.
        /// </summary>
        private void SetChatStatusUIAsync(bool chating)
        {
            Dispatcher.Invoke(() =>
            {
                SendChatBtn.Visibility = chating ? Visibility.Hidden : Visibility.Visible;
                SendChatBtn.IsEnabled = !chating;
                InputChatText.IsReadOnly = chating;
                ChatProgressBar.IsIndeterminate = chating;
                if (chating)
                {
                    // The Stop area shows only for answers that take longer than 3 s.
                    Task.Delay(3000).ContinueWith(t =>
                    {
                        // The progress bar's state is read on the UI thread after 3 s. An answer
                        // that has already ended has turned it off, so the Stop area stays
                        // collapsed.
                        if (Dispatcher.Invoke(() => ChatProgressBar.IsIndeterminate))
                        {
                            AsyncUI.UpdateControlUI(ChattingInteractionAreaGrid, "Visibility", Visibility.Visible);
                        }
                    });
                }
                else
                {
                    ChattingInteractionAreaGrid.Visibility = Visibility.Collapsed;
                }
            });
        }

        /// <summary>
        /// Example: for [user A, answer, user B, error], user B is at index 2, so two items are
        /// removed, B's text goes back into the input and it is sent again through the usual login
        /// and validation path.
        /// </summary>
        private void RegenerateBtn_Click(object sender, RoutedEventArgs e)
        {
            // The last prompt and everything after it are removed and the prompt is sent again.
            var item = _OutputItems.LastOrDefault(x => x.Role == RoleType.User);
            if (item == null)
            {
                return;
            }
            RegenerateBtn.Visibility = Visibility.Collapsed;
            InputChatText.Text = item.RoleChatData.ChatText;
            OutputListItemViewModel.RemoveRange(_OutputItems, _OutputItems.IndexOf(item), _OutputItems.Count - _OutputItems.IndexOf(item));
            SendChatBtn_Click(SendChatBtn, null);
        }

        private void StopChatBtn_Click(object sender, RoutedEventArgs e)
        {
            StopChatBtn.IsEnabled = false;
            // The ids are read on the UI thread before the worker starts, so the Stop request
            // names the answer that was streaming when Stop was clicked.
            string conversationId = _LastConversationId;
            string messageId = _LastMessageId;
            _ = Task.Run(async () =>
            {
                try
                {
                    var request = new ReqStopChattingModel()
                    {
                        Timestamp = Common.GetNowTS(),
                        ConversationId = conversationId,
                        MessageId = messageId,
                        ClientHost = _AppCtx.HostInfo.HostName
                    };
                    // The stop request gets a 5 s timeout. The button is re-enabled afterwards
                    // whether the request succeeded or threw.
                    await _UserMgr.StopChatting(request, _LLMPrivateServerHost, TimeSpan.FromSeconds(5));
                }
                catch (Exception ex)
                {
                    _AppLogger.Error(ex, "stop chatting async error");
                }
                Dispatcher.Invoke(() => StopChatBtn.IsEnabled = true);
            });
        }

        /// <summary>
        /// Takes a message from outside the page and may fill the input, reset the conversation,
        /// show a nav menu or an info line, store the expected function and auto-send. Exceptions
        /// are only logged.
        /// </summary>
        public void AIPanelMessageDispatcher(FuncIdChatSendToAIPanelArgs args)
        {
            try
            {
                // Text pushed in from outside starts a new conversation.
                if (!string.IsNullOrEmpty(args.ChatInputText))
                {
                    InputChatText.Text = args.ChatInputText;
                    lock (this)
                    {
                        _LastConversationId = "";
                    }
                    _OutputItems.Clear();
                }
                // The nav menu is shown for the message's ChatFuncId when any of its panel
                // functions asks for it.
                if (args.InvokeAIPanelFunctions?.Any(f => f?.FuncId == AIPanel_FUNCTION_ID.ShowNormalChattingAgentNavMenu) == true)
                {
                    ShowAgentNavMenu(args.ChatFuncId);
                }
                // Only the last show-info function's "msg" argument is used.
                var infoMsg = args.InvokeAIPanelFunctions?.LastOrDefault(f => f?.FuncId == AIPanel_FUNCTION_ID.AIPanel_ShowInfoMessage)?.GetArgValue("msg");
                if (infoMsg != null)
                {
                    AddSystemItemAsync(RoleMsgType.Info, infoMsg.ToString());
                }
                // These are overwritten by every message, so a message without an expected
                // function clears one still pending from an earlier message.
                _MsgExpectFunction = args.MetaData?.ClientExpectFunction;
                _MsgFuncId = args.ChatFuncId;
                ChatInputSetFocus();
                if (args.AutoSendChat)
                {
                    SendChatBtn_Click(SendChatBtn, null);
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// Shows the Word host's prompt menu for a function. Picking an item puts its prompt in the
        /// input; new, edit and delete go to CustomPromptManager, which shows the menu again.
        /// </summary>
        private void ShowAgentNavMenu(FUNCTION_ID functionId)
        {
            // Without a Word service no menu is shown.
            var wordService = _ChatProvider.AppServicePv.OfficeService?.WordService;
            if (wordService == null)
            {
                return;
            }
            var (titleTip, navFuncs) = wordService.GetAgentNavigationMenus(functionId);
            var menu = new FlowNavFunctionMenuViewModel()
            {
                ParentListViewModel = _OutputItems,
                DlgId = $"{RoleMsgType.FlowNavFunctionMenu}_{DateTime.Now:yyyyMMddHHmmssfff}",
                Title = titleTip,
                FunctionId = functionId,
                MenuList = new ObservableCollection<FlowNavFunctionMenuItemViewModel>(
                    (navFuncs ?? new List<NavFuncItemModel>()).Select(f => new FlowNavFunctionMenuItemViewModel()
                    {
                        Title = f.Name,
                        Description = f.CustomPrompt,
                        NavFuncType = f.FuncType,
                        Tag = f
                    }))
            };
            menu.MenuClick += (s, e) =>
            {
                InputChatText.Text = e.NavFuncItemData.CustomPrompt;
                // The picked item's function id is stored for the next send, where SendChatEvent
                // passes it to the host and clears it.
                _MenuFuncId = e.NavFuncItemData.FunctionId;
                ChatInputSetFocus();
                if (e.NavFuncItemData.AutoSendChat)
                {
                    SendChatBtn_Click(SendChatBtn, null);
                }
            };
            menu.AddNewClick += _CustomPromptMgr.AddNewPrompt_Click;
            menu.EditClick += _CustomPromptMgr.EditPrompt_Click;
            menu.DeleteClick += _CustomPromptMgr.DeletePrompt_Click;
            // The menu's title is also the system item's text.
            AddSystemItemAsync(RoleMsgType.FlowNavFunctionMenu, titleTip, item => item.FlowNavFunctionMenuDlg = menu);
        }

        public void RefreshPageUIAsync(object message)
        {
            // The model info is refreshed for every message, not only on a language change.
            RefreshSelectedLLMModelUIAsync();
            var args = message as SettingChangedEventArgs;
            if (args != null && args.EventType == EnumSettingChangedType.LanguageChanged)
            {
                Dispatcher.Invoke(() =>
                {
                    string lang = _AppCtx.AppLanguage;
                    WPFCommon.ReloadLang(this, lang);
                    // Setting the UI thread's cultures lets strings resolved later on it, such as
                    // Properties.Resources, follow the new language.
                    System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo(lang);
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo(lang);
                });
            }
        }

        private void RefreshSelectedLLMModelUIAsync()
        {
            var info = _ChatProvider.MainPage.GetSelectedLLMModelShowInfo().NormalChattingInfo;
            Dispatcher.Invoke(() =>
            {
                _PageVM.SelectedLLMModelVM.AccessMethod = info.AccessMethod;
                _PageVM.SelectedLLMModelVM.PlatformTitle = info.PlatformTitle;
                _PageVM.SelectedLLMModelVM.ModelTitle = info.ModelTitle;
                // A limit of 0 or less leaves the previous InputTextMaxLength in place.
                if (info.RequestTokenLimit > 0)
                {
                    _PageVM.InputTextMaxLength = info.RequestTokenLimit;
                }
            });
        }

        private void ShowContextMnuBtn_Click(object sender, RoutedEventArgs e)
        {
            // The menu is opened by code, to the left of the button.
            MorePopMenu.PlacementTarget = ShowContextMnuBtn;
            MorePopMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Left;
            MorePopMenu.IsOpen = true;
        }

        private void ShowContextMnuBtn_Initialized(object sender, EventArgs e)
        {
            // A button with a ContextMenu gets no Click; the field keeps the menu for the handler
            // above.
            ShowContextMnuBtn.ContextMenu = null;
        }

        /// <summary>
        /// Clears the conversation id here and in the history manager, whose value the constructor
        /// reads. The next send then starts a new conversation.
        /// </summary>
        private void NewChatMnu_Click(object sender, RoutedEventArgs e)
        {
            lock (this)
            {
                _LastConversationId = "";
            }
            _ConversationHistoryMgr.SetCurrentConversationId(EnumConversationSceneId.WordNormalChat, "");
            _OutputItems.Clear();
            ChatInputSetFocus();
        }

        private void SettingMnu_Click(object sender, RoutedEventArgs e)
        {
            OpenSettings(EnumSettingPageIdx.General);
        }
    }
}
