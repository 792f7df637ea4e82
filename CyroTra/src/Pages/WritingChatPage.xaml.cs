/*
 * Runs the writing-scene chat page: it checks and sends the user's text to a language model
 * service, then shows the streamed reply in a list capped at 20 items. A send goes from the click
 * handler through two login checks and SendChatEvent's validation into
 * SubmitConversationMessageWithAuth. That method builds the request, echoes the prompt, marks the
 * page busy and submits the request on a thread-pool task. Reply events arrive in
 * WritingOnSSEMessageReceived, which adds, replaces or extends the assistant item. Three shared
 * fields hold the conversation id, the first reply message id and the reply text so far; the last
 * two are reset before each request, and list changes are marshalled to the UI thread through
 * Dispatcher.Invoke.
 */
using HandyControl.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CyroTra.ChatUI;
using CyroTra.Controls;
using CyroTra.Pages;
using CyroTra.Services;
using QRCoder;
using Serilog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace CyroTra.Pages
{
    /// <summary>
    /// WritingChatPage.xaml 的交互逻辑
    /// </summary>
    public partial class WritingChatPage : Page, IAINotifiablePage
    {
        /// <summary>
        /// Gives access to the main page (login checks, model data, settings, navigation) and to
        /// the services and history manager copied into the fields below.
        /// </summary>
        private readonly ChatServiceProvider _ChatProvider;
        private readonly AppBaseCtx _AppCtx;
        private readonly ILogger _AppLogger;
        private readonly IniOperations _IniOp;
        private readonly UserManager _UserMgr;
        private readonly ExtendManager _ExtMgr;

        /// <summary>
        /// Starts from the history manager's current WordWriting id and is replaced when the server
        /// returns a different one. AIPanelMessageDispatcher clears it so the next request is sent
        /// with an empty id. It is read and written from both the UI thread and background tasks.
        /// </summary>
        private volatile string _LastWritingConversationId = "";
        /// <summary>
        /// Assistant reply text gathered for the current request: set by the first or a full chunk,
        /// extended by partial chunks, and saved to local history after the stream ends if it is
        /// not empty.
        /// </summary>
        private string _LastWritingConversationChatText { get; set; }
        /// <summary>
        /// Empty until the first reply event of a request arrives. An empty value tells the event
        /// handler to create a new assistant item; a set value makes later chunks replace or
        /// append. The stop request also sends it.
        /// </summary>
        private string _LastWritingMessageId { get; set; }
        /// <summary>
        /// Copied from the selected model data on each submission. When it is not empty, the local
        /// server check runs, and the same host goes to the submit, stream and stop calls.
        /// </summary>
        private string _LLMPrivateServerHost { get; set; }
        private readonly WritingPanelPageViewModel _WritingPanelPageVM = new WritingPanelPageViewModel();
        /// <summary>
        /// The same collection instance that is bound to WritingChatOutListBox, so changes here
        /// show in the list directly.
        /// </summary>
        private readonly ObservableCollection<OutputListItemViewModel> _WritingOutputListItemViewModel;

        private ConversationHistoryManager _ConversationHistoryMgr { get; set; }


        /// <summary>
        /// Takes every service from the provider, applies the language before InitializeComponent
        /// so the XAML loads with the chosen culture, and binds the view model. It restores the
        /// current conversation id before the Loaded handler loads history.
        /// </summary>
        public WritingChatPage(ChatServiceProvider chatProvider)
        {
            _ChatProvider = chatProvider;
            _AppCtx = chatProvider.AppServicePv.AppCtx;
            _AppLogger = _AppCtx.AppLogger;
            _IniOp = _AppCtx.IniOp;
            _UserMgr = chatProvider.AppServicePv.UserManager;
            _ExtMgr = chatProvider.AppServicePv.ExtendManager;
            _ConversationHistoryMgr = chatProvider.ConversationHistoryMgr;

            string lang = _AppCtx.AppLanguage;
            WPFCommon.ReloadLang(this, lang);
            //多线程中局部设置当前线程的CurrentCulture和CurrentUICulture属性
            System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo(lang);
            System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo(lang);

            InitializeComponent();

            DataContext = _WritingPanelPageVM;
            WritingChatOutListBox.ItemsSource = _WritingPanelPageVM.WritingOutputListItemsVM;
            _WritingOutputListItemViewModel = _WritingPanelPageVM.WritingOutputListItemsVM;
            // The model settings command on the selected-model view model opens the LLM settings
            // tab through AdjustLLModelSetting.
            _WritingPanelPageVM.SelectedLLMModelVM.AdjustLLModelSettingCommand = new RelayCommand(AdjustLLModelSetting);

            _LastWritingConversationId = _ConversationHistoryMgr.GetValidCurrentConversationId(EnumConversationSceneId.WordWriting);
            InitWritingChatPage();

            // WPF can raise Loaded more than once for the same page, and each time the model info
            // and local history are loaded again.
            Loaded += async (s, e) =>
            {
                await LoadedInitWritingChatPage();
            };
        }

        /// <summary>
        /// Replaces the view model's logo only when the OEM manager exists and returns a logo;
        /// otherwise the default logo stays.
        /// </summary>
        private void InitWritingChatPage()
        {
            //更新chatpage界面logo
            var appLogo = _ExtMgr.OEMConfigMgr?.GetAppLogo48();
            if (appLogo != null)
            {
                _WritingPanelPageVM.AppLogo = appLogo;
            }
        }

        /// <summary>
        /// Runs from the command set in the constructor; any error while opening the settings
        /// window is logged and not shown to the user.
        /// </summary>
        private void AdjustLLModelSetting()
        {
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
        /// The model info is refreshed first so InputTextMaxLength reflects the selected model
        /// before any history or send is handled.
        /// </summary>
        private async Task LoadedInitWritingChatPage()
        {
            RefreshSelectedLLMModelUIAsync();

            await LoadWritingHistoryLocalAsync();
        }

        /// <summary>
        /// The list is cleared and refilled only when the stored history has entries, so an empty
        /// history leaves the current items in place. Each entry is added as a finished item. As a
        /// result, entries with empty content are skipped, an entry of the same role as the item
        /// before it replaces that item, and only the last 20 stay visible.
        /// </summary>
        private async Task LoadWritingHistoryLocalAsync()
        {
            try
            {
                await _ConversationHistoryMgr.LoadChattingHistoryLocalAsync(EnumConversationSceneId.WordWriting, 10);
                var chatHistory = _ConversationHistoryMgr.GetLocalConversationHistoryList(EnumConversationSceneId.WordWriting);
                if (chatHistory != null && chatHistory.Count > 0)
                {
                    // Dispatcher.Invoke runs the clear and refill as one block on the UI thread;
                    // if the caller is already on that thread, it runs at once.
                    Dispatcher.Invoke(() =>
                    {
                        _WritingOutputListItemViewModel.Clear();
                        foreach (var item in chatHistory)
                        {
                            WritingAddOutChatItemAsync(item, true);
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "load writing history local failed.");
            }
        }

        private void WritingRegenerateBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Regenerate starts from the last user prompt. Everything from that prompt's
                // position to the end is removed, and the same text is sent again. For example,
                // with 5 items and the last user prompt at position 3, 2 items (the prompt and
                // the reply after it) are removed.
                OutputListItemViewModel item = _WritingPanelPageVM.WritingOutputListItemsVM.LastOrDefault(x => x.Role == RoleType.User);
                // With no user prompt in the list there is nothing to resend, so the click does
                // nothing.
                if (item == null)
                {
                    return;
                }
                // The prompt goes back into the input box because the send path reads its text
                // from there, not from the removed item.
                WritingInputChatText.Text = item.RoleChatData.ChatText;
                int fromSetPos = _WritingPanelPageVM.WritingOutputListItemsVM.IndexOf(item);
                int removeAt = _WritingPanelPageVM.WritingOutputListItemsVM.Count - fromSetPos;
                OutputListItemViewModel.RemoveRange(_WritingPanelPageVM.WritingOutputListItemsVM, fromSetPos, removeAt); //不需要备份之前的聊天输出内容，后台有会话id会关联会话上下文
                WritingChatInputSetFocus();
                // Passes the real send button as sender so the null-sender guard in the click
                // handler passes and the login check runs again.
                WritingSendChatBtn_Click(WritingSendChatBtn, null);
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, $"generate chat text failed");
            }
        }

        /// <summary>
        /// Moves the caret to the end of the text so restored or injected text can be extended
        /// directly.
        /// </summary>
        private void WritingChatInputSetFocus()
        {
            try
            {
                WritingInputChatText.Focus();                           //获取焦点
                WritingInputChatText.CaretIndex = WritingInputChatText.Text.Length;  //光标所在索引位置
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// The stop button stays disabled until WritingStopChattingAsync finishes the request and
        /// re-enables it. The conversation and message ids are read when the task runs, not when
        /// the button is clicked.
        /// </summary>
        private void WritingStopChatBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                WritingStopChatBtn.IsEnabled = false;

                //发起聊天中断请求
                _ = Task.Run(async () =>
                {
                    await WritingStopChattingAsync(_LastWritingConversationId, _LastWritingMessageId, WritingStopChatBtn);
                });
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "stop chat btn click error");
            }
        }

        /// <summary>
        /// Enter sends unless Shift alone is held, so Shift+Enter falls through to the TextBox as a
        /// new line and Ctrl+Enter still sends. While an input method is composing, the key is left
        /// unhandled so the IME can commit its text.
        /// </summary>
        private void WritingInputChatText_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            //Shift+Enter 换行
            if (e.Key == System.Windows.Input.Key.Return && System.Windows.Input.Keyboard.Modifiers != System.Windows.Input.ModifierKeys.Shift)
            {
                if (WPFCommon.IsInputMethodInputWord(WritingInputChatText))
                {
                    return;
                }
                e.Handled = true;
                WritingSendChatBtn_Click(WritingSendChatBtn, null);
            }
        }

        /// <summary>
        /// Runs on the UI thread after the login check. Empty or whitespace-only text only
        /// refocuses the input. Text of the wrong length, or model data that reports an error,
        /// shows a local error item without the regenerate button.
        /// </summary>
        private void SendChatEvent()
        {
            string errMsg;
            try
            {
                if (string.IsNullOrEmpty(WritingInputChatText.Text?.Trim()))
                {
                    WritingInputChatText.Focus();
                    return;
                }

                string chatText = WritingInputChatText.Text.Trim();
                int chatTextMaxLen = _WritingPanelPageVM.InputTextMaxLength;
                // The trimmed length must be from 2 up to InputTextMaxLength. For example, with a
                // limit of 4000, "a" (1) and a 4001-character text are rejected, while "ab" (2)
                // passes.
                if (chatText.Length < 2 || chatText.Length > chatTextMaxLen)
                {
                    errMsg = string.Format(CyroTra.Properties.Resources.TokenSizeLimitPer, 3, chatTextMaxLen);
                    WritingShowLocalSysErrorAsync(errMsg);
                    _AppLogger.Error(errMsg);
                    return;
                }

                //组装聊天请求参数
                var req = new ReqConversationModel()
                {
                    ConversationId = "",
                    MsgId = "",
                    FunctionId = FUNCTION_ID.None,
                    Content = chatText,
                    Args = null,
                    MetaData = null
                };

                //请求会话前的一些初始化更新

                //更新llm模型参数
                var (errMsgUpd, reqLLM) = _ChatProvider.MainPage.GetRequestLLMModelData(EnumChattingPageIdx.WritingChatting);
                if (!string.IsNullOrEmpty(errMsgUpd))
                {
                    WritingShowLocalSysErrorAsync(errMsgUpd);
                    _AppLogger.Error(errMsgUpd);
                    return;
                }
                //请求会话
                SubmitConversationMessage(req, chatText);
            }
            catch (Exception ex)
            {
                errMsg = CyroTra.Properties.Resources.SubmitChatTextFailed;
                WritingShowLocalSysErrorAsync(errMsg);
                _AppLogger.Error(ex, $"{errMsg}");
            }
        }

        /// <summary>
        /// The button is disabled while the login check runs on a thread pool thread, which blocks
        /// repeat clicks. It is re-enabled on the UI thread before SendChatEvent, and
        /// SetWritingStatusUIAsync disables it again once a request starts. A non-Button sender
        /// does nothing.
        /// </summary>
        private void WritingSendChatBtn_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            if (btn == null)
            {
                return;
            }

            btn.IsEnabled = false;

            _ = Task.Run(async () =>
            {
                try
                {
                    bool isUserAuth = await _ChatProvider.MainPage.IsUserAuth();
                    Dispatcher.Invoke(() =>
                    {
                        try
                        {
                            if (!isUserAuth)
                            {
                                _ChatProvider.MainPage.ShowLoginDialog();
                                btn.IsEnabled = true;                                
                                return;
                            }

                            btn.IsEnabled = true;
                            SendChatEvent();
                        } 
                        catch (Exception ex)
                        {
                            btn.IsEnabled = true;
                            _AppLogger.Error(ex.StackTrace);
                        }
                    });
                } catch (Exception ex)
                {
                    _AppLogger.Error(ex.StackTrace);
                }
            });
        }

        /// <summary>
        /// Sends the stop request with the current time, conversation and message ids and this
        /// host's name, waiting at most 5 seconds. If the call throws, the button is not re-enabled
        /// here; the next chat start enables it again.
        /// </summary>
        private async Task WritingStopChattingAsync(string conversationId, string lastMessageId, Button btn)
        {
            try
            {
                var request = new ReqStopChattingModel()
                {
                    Timestamp = Common.GetNowTS(),
                    ConversationId = conversationId,
                    MessageId = lastMessageId,
                    ClientHost = _AppCtx.HostInfo.HostName
                };
                await _UserMgr.StopChatting(request, _LLMPrivateServerHost, TimeSpan.FromSeconds(5));
                this.Dispatcher.Invoke(() => btn.IsEnabled = true);
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, $"stop chatting async error");
            }
        }

        /// <summary>
        /// Looks only at the last item and removes it only if it is a System item. With AllReply
        /// false, the item is removed only when it is an error, so a trailing System info item
        /// stays.
        /// </summary>
        private void WritingRemoveLastSystemReply(bool AllReply)
        {
            if (_WritingOutputListItemViewModel?.Count > 0)
            {
                var item = _WritingOutputListItemViewModel.Last();
                if (item.Role == RoleType.System)
                {
                    if (AllReply || item.ItemRoleMsgType == RoleMsgType.Error)
                    {
                        _WritingOutputListItemViewModel.Remove(item); //这里即使移除Error,转换过程中 Error 报错的按钮也存留，需要手动触发 Error 的 Loaded 修改按钮显示。
                    }
                }
            }
        }

        /// <summary>
        /// Called before each submission so an error from the previous attempt does not stay under
        /// the new prompt.
        /// </summary>
        private void WritingResetSysHumanInteractionArea()
        {
            try
            {
                WritingRemoveLastSystemReply(false);
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// Repeats the login check on a thread pool thread, then returns to the UI thread, where a
        /// failed check shows the login dialog and a passed one continues the submission.
        /// </summary>
        private void SubmitConversationMessage(ReqConversationModel req, string userChatText)
        {
            _ = Task.Run(async () =>
            {
                try
                {
                    bool isUserAuth = await _ChatProvider.MainPage.IsUserAuth();
                    Dispatcher.Invoke(() =>
                    {
                        if (!isUserAuth)
                        {
                            _ChatProvider.MainPage.ShowLoginDialog();
                            return;
                        }

                        //大模型服务用户认证ok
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
        /// Runs on the UI thread inside the dispatcher call above. Synchronous steps (filters,
        /// request fields, prompt echo, busy state) happen first; the network work runs in the task
        /// at the end. Either filter match shows a response error, so the regenerate button becomes
        /// visible.
        /// </summary>
        private void SubmitConversationMessageWithAuth(ReqConversationModel req, string userChatText)
        {
            string errMsg = "";
            try
            {
                WritingResetSysHumanInteractionArea();

                //输入聊天敏感内容
                string strPass = Common.GetPasswordFilter(userChatText);
                // A non-empty return from the filter is placed into the error message, and the
                // request is not sent.
                if (!string.IsNullOrEmpty(strPass))
                {
                    errMsg = string.Format(CyroTra.Properties.Resources.HasSensitiveText, strPass);
                    WritingShowRespSysErrorAsync(errMsg);
                    return;
                }

                //会话内容敏感词
                strPass = Common.GetPasswordFilter(req.Content);
                if (!string.IsNullOrEmpty(strPass))
                {
                    errMsg = string.Format(CyroTra.Properties.Resources.HasSensitiveText, strPass);
                    WritingShowRespSysErrorAsync(errMsg);
                    return;
                }

                // An empty id is sent when no conversation is current, for example after
                // AIPanelMessageDispatcher cleared it.
                req.ConversationId = string.IsNullOrEmpty(_LastWritingConversationId) ? "" : _LastWritingConversationId;
                // A new message id is generated for every request, including regenerated ones.
                req.MsgId = Common.GenConversationMessageID();
                req.ConversationSceneId = EnumConversationSceneId.WordWriting;

                //更新llm模型参数
                var (errMsgUpd, reqLLM) = _ChatProvider.MainPage.GetRequestLLMModelData(EnumChattingPageIdx.WritingChatting);
                if (!string.IsNullOrEmpty(errMsgUpd))
                {
                    WritingShowLocalSysErrorAsync(errMsgUpd);
                    return;
                }
                req.RequestLLMModelData = reqLLM;
                // Kept in a field so the stop button and the stream call use the same host as this
                // submission.
                _LLMPrivateServerHost = reqLLM.LLMPrivateServerHost;

                if (!string.IsNullOrEmpty(req.Content))
                {
                    req.ContentLength = req.Content.Length;
                }

                //上传附件信息
                req.MetaData = new ReqConversationMetaData
                {
                    Attachments = new List<ReqAttachmentModel>()
                };

                //更新用户输入的chat信息
                RoleChatMessageModel itemUserChatPrompt = null;
                if (!string.IsNullOrEmpty(userChatText))
                {
                    itemUserChatPrompt = new RoleChatMessageModel()
                    {
                        Role = RoleType.User,
                        MsgType = RoleMsgType.Info,
                        Content = userChatText
                    };
                    // The prompt is shown as a finished User item before the request goes out, and
                    // it is saved to history only after the server accepts it.
                    WritingAddOutChatItemAsync(itemUserChatPrompt, true);
                }

                //重置会话
                WritingResetLastConversationVars();

                //设置聊天中状态
                SetWritingStatusUIAsync(true);
                // Everything below runs on a thread pool thread. UI changes go through
                // Dispatcher.Invoke, either directly or inside the helper methods.
                _ = Task.Run(async () =>
                {
                    try
                    {
                        //llm模型未启动，本地服务端，运行提示开启模型
                        if (!string.IsNullOrEmpty(_LLMPrivateServerHost))
                        {
                            // Only a local private host is checked and started. On failure the
                            // error is shown, the busy state is cleared and nothing is submitted.
                            var (bSuccess, errorMsg) = await LocalServerChecker.CheckAndStartServer(_LLMPrivateServerHost, _AppCtx.InstallPath);
                            if (!bSuccess)
                            {
                                this.Dispatcher.Invoke(() => WritingShowLocalSysErrorAsync(errorMsg));
                                SetWritingStatusUIAsync(false);
                                return;
                            }
                        }

                        //提交会话请求
                        var (respErr, respJson)  = await _UserMgr.SubmitConversationMessageData(req, EnumChattingPageIdx.WritingChatting, _LLMPrivateServerHost);                        
                        // On success the input is cleared, the conversation id is updated, the
                        // prompt is saved, and the reply stream is read to its end before the
                        // reply text is saved.
                        if (respErr.Code == RespErrorCode.NoError)
                        {
                            this.Dispatcher.Invoke(() => WritingInputChatText.Text = "");
                            //更新会话ID                            
                            string conversationId = respJson.ConversationId;
                            if (!string.IsNullOrEmpty(conversationId))
                            {
                                // The current id is stored and saved in the history manager only
                                // when it changed, so an unchanged id causes no write.
                                if (_LastWritingConversationId != conversationId)
                                {
                                    lock (this)
                                    {
                                        _LastWritingConversationId = conversationId;
                                    }
                                    //保存当前会话Id
                                    _ConversationHistoryMgr.SetCurrentConversationId(EnumConversationSceneId.WordWriting, respJson.ConversationId);
                                }   
                            }

                            if (itemUserChatPrompt != null)
                            {
                                await _ConversationHistoryMgr.SaveChattingHistoryLocalAsync(EnumConversationSceneId.WordWriting, itemUserChatPrompt);
                            }

                            //会话SSE协议
                            _UserMgr.SetReceiveSSEventCallback(WritingOnSSEMessageReceived);
                            errMsg = await _UserMgr.ConversationChatSseAsync(respJson, EnumChattingPageIdx.WritingChatting, _LLMPrivateServerHost);
                            if (!string.IsNullOrEmpty(errMsg))
                            {
                                WritingShowRespSysErrorAsync(errMsg);
                                _AppLogger.Error(errMsg);
                            }

                            //把大模型的回复的文本保存在历史记录中
                            if (!string.IsNullOrEmpty(_LastWritingConversationChatText))
                            {
                                await _ConversationHistoryMgr.SaveChattingHistoryLocalAsync(EnumConversationSceneId.WordWriting, new RoleChatMessageModel
                                {
                                    Role = RoleType.Assistant,
                                    MsgType = RoleMsgType.Info,
                                    Content = _LastWritingConversationChatText
                                });
                            }
                            
                            //聊天完成
                            SetWritingStatusUIAsync(false);

                            //尝试自动滚动到底部, 设置输入框的焦点
                            if (string.IsNullOrEmpty(errMsg))
                            {
                                this.Dispatcher.Invoke(WritingPostProcessChatOutput);
                            }
                        }
                        else
                        {
                            // For an invalid-auth code the user is logged out and the login dialog
                            // is shown with no error item. For other codes the message is rebuilt
                            // from the code and the server text, and the generic failure text is
                            // used when both lookups return nothing.
                            errMsg = RespErrorCodeHelper.GetErrorString(respErr.Code);
                            if (string.IsNullOrEmpty(errMsg))
                            {
                                errMsg = CyroTra.Properties.Resources.SubmitChatTextFailed;
                            }
                            _AppLogger.Error($"submit conve failed, code:{respErr.Code}, msg:{respErr.Msg}");

                            SetWritingStatusUIAsync(false);

                            if (respErr.Code == RespErrorCode.ErrCodeInvalidAuth)
                            {
                                _UserMgr.Logout();
                                Dispatcher.Invoke(() =>
                                {
                                    _ChatProvider.MainPage.ShowLoginDialog();
                                });
                            }
                            else
                            {
                                errMsg = RespErrorCodeHelper.GetErrorString(respErr.Code, respErr.Msg);
                                if (string.IsNullOrEmpty(errMsg))
                                {
                                    errMsg = CyroTra.Properties.Resources.SubmitChatTextFailed;
                                }
                                WritingShowRespSysErrorAsync(errMsg);
                            }
                        }
                    } catch (Exception ex)
                    {
                        // Any exception in the background work shows a response error, clears the
                        // busy state and is logged with the same text.
                        errMsg = CyroTra.Properties.Resources.SubmitChatTextException;
                        WritingShowRespSysErrorAsync(errMsg);
                        SetWritingStatusUIAsync(false);
                        _AppLogger.Error(ex, errMsg);
                    }
                });
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "submit writing conversation failed");
                errMsg = CyroTra.Properties.Resources.SubmitChatTextFailed;
                WritingShowLocalSysErrorAsync(errMsg);
            }
        }

        /// <summary>
        /// Dispatcher.Invoke blocks the caller until the UI thread has run the block. A trailing
        /// System item is replaced rather than added to, so at most one System item sits at the end
        /// of the list.
        /// </summary>
        private void WritingAddSystemInfoItemAsync<T>(RoleMsgType msgType, T itemData)
        {
            //线程之间不能直接操作控件对象
            Dispatcher.Invoke(() =>
            {
                try
                {
                    if (_WritingOutputListItemViewModel.Count > 0)
                    {
                        var itemSys = _WritingOutputListItemViewModel.Last();
                        if (itemSys.Role == RoleType.System)
                        {
                            _WritingOutputListItemViewModel.Remove(itemSys);
                        }
                    }

                    OutputListItemViewModel item = new OutputListItemViewModel()
                    {
                        Idx = _WritingOutputListItemViewModel.Count,
                        Role = RoleType.System,
                        ItemRoleMsgType = msgType,
                        RoleChatData = new OutputChatTextViewModel()
                        {
                            ChatText = "",
                            Intact = true,
                        }
                    };

                    // Error items also get the error alert type for their display; Info and all
                    // other types show only the text.
                    switch (msgType)
                    {
                        case RoleMsgType.Info:
                            item.RoleChatData.ChatText = itemData.ToString();
                            break;
                        case RoleMsgType.Error:
                            item.RoleChatData.AlertMsgType = MessageType.Error;
                            item.RoleChatData.ChatText = itemData.ToString();
                            break;
                        default:
                            item.RoleChatData.ChatText = itemData.ToString();
                            break;
                    }
                    WritingUpdateOutChatArea(item);
                }
                catch (Exception ex)
                {
                    _AppLogger.Error(ex.StackTrace);
                }
            });
        }

        /// <summary>
        /// The list is kept at 20 items: at 20, the oldest item is removed before the add, so 20
        /// becomes 19 and then 20 again. The Idx values of the remaining items are not renumbered.
        /// </summary>
        private void WritingUpdateOutChatArea(OutputListItemViewModel item)
        {
            if (item != null)
            {
                if (_WritingOutputListItemViewModel?.Count >= 20)
                {
                    _WritingOutputListItemViewModel.RemoveAt(0);
                }
                _WritingOutputListItemViewModel.Add(item);
                WPFCommon.ScrollToBottom(WritingChatOutListBox);
            }
        }

        /// <summary>
        /// Used for errors found before or outside the server response; unlike the response
        /// variant, it does not show the regenerate button.
        /// </summary>
        private void WritingShowLocalSysErrorAsync(string text)
        {
            WritingAddSystemInfoItemAsync<string>(RoleMsgType.Error, text);
        }

        /// <summary>
        /// Shows the error and makes the regenerate button visible, so the user can resend the last
        /// prompt.
        /// </summary>
        private void WritingShowRespSysErrorAsync(string text)
        {
            try
            {
                WritingAddSystemInfoItemAsync<string>(RoleMsgType.Error, text);

                Dispatcher.Invoke(() => WritingRegenerateBtn.Visibility = Visibility.Visible);
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
        }

        //增加输出聊天记录到文本框
        private void WritingAddOutChatItemAsync(RoleChatMessageModel roleChatMsgData, bool hasEndFlag)
        {
            try
            {
                if (string.IsNullOrEmpty(roleChatMsgData.Content))
                {
                    //机器人，si 以EndFlag结束模式可能没有输出
                    if (hasEndFlag)
                    {
                        return;
                    }
                    roleChatMsgData.Content = "";
                }
                Dispatcher.Invoke(() =>
                {
                    WritingRemoveLastSystemReply(true);

                    //机器人的回复内容中，有转译的换行符，例如 \\n 与 \n之间有一个转译符 \ ，此处需要还原为：回车换行
                    string itemText = roleChatMsgData.Content.Replace(@"\n", "\r\n");
                    if (_WritingOutputListItemViewModel.Count > 0)
                    {
                        var itemLast = _WritingOutputListItemViewModel.Last();
                        if (itemLast.Role == roleChatMsgData.Role)
                        {
                            _WritingOutputListItemViewModel.Remove(itemLast);
                        }
                    }

                    //会话结束，去掉字符串的开始的换行符等处理
                    if (hasEndFlag)
                    {
                        // Only finished messages are trimmed, so whitespace at the edges of
                        // partial chunks is kept while streaming.
                        itemText = itemText.Trim();
                    }

                    // Intact marks whether the text is complete; it is false for the first
                    // streamed chunk and true for history entries and finished replies.
                    var item = new OutputListItemViewModel()
                    {
                        Idx = _WritingOutputListItemViewModel.Count,
                        Role = roleChatMsgData.Role,
                        ItemRoleMsgType = RoleMsgType.Info,
                        RoleChatData = new OutputChatTextViewModel()
                        {
                            ChatSrvProvider = _ChatProvider,
                            ChatText = itemText,
                            Intact = hasEndFlag,
                            ExportToHostBtnVisible = System.Windows.Visibility.Visible
                        }
                    };

                    //用户输入有【编辑按钮】
                    if (item.Role == RoleType.User)
                    {
                        // The edit action copies this item's text into the input box only while no
                        // chat is running, so an answer in progress is not disturbed.
                        if (item.RoleChatData.EditRechatCommand == null)
                        {
                            item.RoleChatData.EditRechatCommand = new RelayCommand(() =>
                            {
                                if (!_UserMgr.IsChatting)
                                {
                                    WritingInputChatText.Text = item.RoleChatData.ChatText;
                                }
                            });
                        }
                    }

                    //更新界面聊天输出文本显示
                    WritingUpdateOutChatArea(item);
                });
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "AddOutChatItem writing failed.");
            }
        }

        /// <summary>
        /// Clearing the message id is what makes the next reply event start a new assistant item.
        /// </summary>
        private void WritingResetLastConversationVars()
        {
            _LastWritingConversationChatText = "";
            _LastWritingMessageId = "";
        }

        //设置聊天状态
        //true-聊天中，false-聊天未开始/已经完成
        private void SetWritingStatusUIAsync(bool chating)
        {
            Dispatcher.Invoke(() =>
            {
                Visibility sendBtnVisibility = !chating ? Visibility.Visible : Visibility.Hidden;
                try
                {
                    WritingSendChatBtn.Visibility = sendBtnVisibility;
                    WritingSendChatBtn.IsEnabled = !chating;
                    WritingInputChatText.IsReadOnly = chating;
                    WritingProgressBar.IsIndeterminate = chating;
                    if (chating)
                    {
                        WritingStopChatBtn.IsEnabled = true;
                        // After 3 seconds the UI thread is asked whether the progress bar is still
                        // indeterminate, meaning the chat is still running. Only then is the
                        // interaction area shown. For example, a reply that finishes after 1
                        // second clears the flag, so the area stays collapsed.
                        Task.Delay(3000).ContinueWith(t => //代码延时3s，在聊天尚未完成时才显示
                        {
                            if (Dispatcher.Invoke(() => WritingProgressBar.IsIndeterminate))
                            {
                                AsyncUI.UpdateControlUI(WritingChattingInteractionAreaGrid, "Visibility", Visibility.Visible);
                            }
                        });
                    }
                    else
                    {
                        // Hides the area immediately. A delayed show only applies while a reply
                        // is still streaming.
                        WritingChattingInteractionAreaGrid.Visibility = Visibility.Collapsed;
                    }
                }
                catch (Exception ex)
                {
                    _AppLogger.Error(ex.StackTrace);
                }
            });
        }

        /// <summary>
        /// Handles each reply event: its data lines are joined and parsed, and only work and finish
        /// events are accepted. An error section shows a response error; a missing text section is
        /// logged and ignored. The text then starts, replaces or extends the assistant item.
        /// </summary>
        private void WritingOnSSEMessageReceived(object sender, SSEReceivedMessageEventArgs e)
        {
            try
            {
                var resp = e.Response;
                if (resp == null)
                {
                    _AppLogger.Error("invalid sse data, mode: writing");
                    return;
                }
                string jsonString = "";
                if (resp.Data != null && resp.Data.Count > 0)
                {
                    // Data lines are joined with no separator, so JSON split over several lines is
                    // parsed as one string.
                    jsonString = string.Join("", resp.Data);
                }
                if (string.IsNullOrEmpty(jsonString))
                {
                    _AppLogger.Error("invalid sse data, mode: writing");
                    return;
                }
                var respJson = RespConversationDataModel.FromJson(jsonString);
                if (resp.Event != "work" && resp.Event != "finish")
                {
                    _AppLogger.Error($"Unrecognized event type sse event: {resp.Event}, mode: writing");
                    WritingShowRespSysErrorAsync($"Unrecognized event type:{resp.Event}, mode: writing");
                    return;
                }
                // A finish event marks the last chunk, which trims the text and marks the item
                // complete.
                bool hasEndFlag = resp.Event == "finish";
                if (respJson.Error != null)
                {
                    RespErrorModel error = respJson.Error.Data;
                    _AppLogger.Error($"sse reponse error: code={error.Code}, msg={error.Msg}, mode: writing");
                    WritingShowRespSysErrorAsync(error.Msg);
                    return;
                }

                if (respJson.Text == null)
                {
                    _AppLogger.Information("sse reponse text section is null, mode: writing");
                    return;
                }

                var chatText = respJson.Text.Data.ToString();
                // The first text chunk of a request stores its message id and starts the reply
                // text and a new assistant item.
                if (string.IsNullOrEmpty(_LastWritingMessageId))
                {
                    _LastWritingMessageId = respJson.MsgId;
                    _LastWritingConversationChatText = chatText;
                    var item = new RoleChatMessageModel()
                    {
                        Role = RoleType.Assistant,
                        MsgType = RoleMsgType.Info,
                        Content = chatText
                    };
                    WritingAddOutChatItemAsync(item, hasEndFlag);
                }
                else
                {
                    // A full chunk holds the whole reply so far; re-adding it replaces the
                    // trailing assistant item because the role matches.
                    if (respJson.Text.Full)
                    {
                        _LastWritingConversationChatText = chatText;
                        var item = new RoleChatMessageModel()
                        {
                            Role = RoleType.Assistant,
                            MsgType = RoleMsgType.Info,
                            Content = chatText
                        };
                        WritingAddOutChatItemAsync(item, hasEndFlag);
                    }
                    else
                    {
                        // A partial chunk is added to both the stored text and the shown item, so
                        // "Hel" followed by "lo" gives "Hello" in both.
                        _LastWritingConversationChatText += chatText;
                        WritingAppendOutChatItemAsync(chatText, hasEndFlag);
                    }
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// Called on the UI thread once the reply has finished without error.
        /// </summary>
        private void WritingPostProcessChatOutput()
        {
            WritingInputChatText.Focus();
        }

        /// <summary>
        /// Expects the last list item to be the assistant item created by the first chunk, so the
        /// text is added to whatever item is last at that moment.
        /// </summary>
        private void WritingAppendOutChatItemAsync(string chatText, bool hasEndFlag)
        {
            try
            {
                //线程之间不能直接操作控件对象
                Dispatcher.Invoke(() =>
                {
                    var chatRoleAssit = _WritingOutputListItemViewModel.Last();
                    
                    //注意： json数据串的返回，转译字符串可能被短线切割；存在 \n 的换行；虽然不会分割到\n内部，进过json反序列化后，就会被认为是换行符
                    //所以进行替换
                    string newChatText = (chatRoleAssit.RoleChatData.ChatText + chatText).Replace(@"\n", "\r\n");

                    if (hasEndFlag)
                    {
                        // Trimming on the finish chunk removes the edge whitespace that partial
                        // chunks kept.
                        newChatText = newChatText.Trim();
                    }
                    chatRoleAssit.RoleChatData.ChatText = newChatText;
                    chatRoleAssit.RoleChatData.Intact = hasEndFlag;

                    //尝试自动滚动到底部
                    WPFCommon.ScrollToBottom(WritingChatOutListBox);
                });
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// New text from another panel starts a separate conversation: the in-memory id is cleared
        /// and the list is emptied, while the id stored in the history manager is left unchanged.
        /// Without text, only the focus changes. Auto-send uses the normal click path, so the login
        /// check still applies.
        /// </summary>
        public void AIPanelMessageDispatcher(FuncIdChatSendToAIPanelArgs args)
        {
            try
            {
                if (!string.IsNullOrEmpty(args.ChatInputText))
                {
                    this.WritingInputChatText.Text = args.ChatInputText;
                    
                    //会话之间要相互独立
                    lock (this)
                    {
                        _LastWritingConversationId = "";
                    }
                    _WritingPanelPageVM.WritingOutputListItemsVM.Clear();
                }

                WritingChatInputSetFocus();
                if (args.AutoSendChat)
                {
                    WritingSendChatBtn_Click(WritingSendChatBtn, null);
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// Every setting change refreshes the model info; only a language change also reloads the
        /// text resources.
        /// </summary>
        public void RefreshPageUIAsync(object message)
        {
            RefreshSelectedLLMModelUIAsync();

            //语言修改
            SettingChangedEventArgs args = message as SettingChangedEventArgs;
            if (args != null && args.EventType == EnumSettingChangedType.LanguageChanged)
            {
                ReloadLangRes();
            }
        }

        /// <summary>
        /// The model info is read on the calling thread and applied on the UI thread. The input
        /// limit changes only when the model gives a positive limit; otherwise the previous limit
        /// stays.
        /// </summary>
        private void RefreshSelectedLLMModelUIAsync()
        {
            var selectedModelInfo = _ChatProvider.MainPage.GetSelectedLLMModelShowInfo();
            Dispatcher.Invoke(() =>
            {
                try
                {
                    var info = selectedModelInfo.NormalChattingInfo;
                    _WritingPanelPageVM.SelectedLLMModelVM.AccessMethod = info.AccessMethod;
                    _WritingPanelPageVM.SelectedLLMModelVM.PlatformTitle = info.PlatformTitle;
                    _WritingPanelPageVM.SelectedLLMModelVM.ModelTitle = info.ModelTitle;
                    if (info.RequestTokenLimit > 0)
                    {
                        _WritingPanelPageVM.InputTextMaxLength = info.RequestTokenLimit;
                    }
                }
                catch (Exception ex)
                {
                    _AppLogger.Error(ex.StackTrace, $"refresh selected llm model ui failed.");
                }
            });
        }

        /// <summary>
        /// Repeats the constructor's language steps on the UI thread, so the culture of the UI
        /// thread is updated along with the resources.
        /// </summary>
        private void ReloadLangRes()
        {
            Dispatcher.Invoke(() =>
            {
                try
                {
                    string lang = _AppCtx.AppLanguage;
                    WPFCommon.ReloadLang(this, lang);
                    //多线程中局部设置当前线程的CurrentCulture和CurrentUICulture属性
                    System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo(lang);
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo(lang);
                }
                catch (Exception ex)
                {
                    _AppLogger.Error(ex.StackTrace, $"Writing chat page reload langurage resource failed.");
                }
            });
        }

        /// <summary>
        /// Opens the more menu as a popup to the left of the button.
        /// </summary>
        private void ShowContextMnuBtn_Click(object sender, RoutedEventArgs e)
        {
            MorePopMenu.PlacementTarget = ShowContextMnuBtn;
            MorePopMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Left;
            MorePopMenu.IsOpen = true;
        }
        private void ShowContextMnuBtn_Initialized(object sender, EventArgs e)
        {
            ShowContextMnuBtn.ContextMenu = null; //按钮存在 ContextMenu 时，不加载 Click 事件
        }

        /// <summary>
        /// New chat navigates back through the main page's navigation service; this page's list and
        /// conversation id are not reset here.
        /// </summary>
        private void NewChatMnu_Click(object sender, RoutedEventArgs e)
        {
            _ChatProvider.MainPage.UiNavService.GoBack();
        }
    }
}
