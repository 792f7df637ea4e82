/*
 * Runs one prompt-and-reply round for the Writing chat page and, in a near copy, for the Formulas
 * chat page, plus a helper in the nested dz class that shows and opens an auth URL. Each round
 * claims the page's chatting status under that page's lock, appends the prompt to the UI and fills
 * a cloned request. It then submits the request through _UserMgr and streams the reply through the
 * SSE call with a page-specific callback. History is saved to _ConversationHistoryMgr under the
 * page's scene id, prompt first and then reply. Errors end in a localized message and a status UI
 * reset, and invalid auth logs the user out.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Effects;
using Window = System.Windows.Window;
using System.Windows.Threading;
using System.Timers;
using Newtonsoft.Json;
using System.Net.Http;
using Microsoft.Win32;

namespace CyroTra.UI
{
    public partial class OfficeAIUI : UserControl
    {
        private sealed partial class dz
        {
            /// <summary>
            /// Puts resp.AuthUrl as the only text of the first inline of GmailLoginLinkTxb when
            /// that inline is a Hyperlink, then passes the same URL to Process.Start. The URL is
            /// started even when no Hyperlink is found, and in that case the text is left
            /// unchanged.
            /// </summary>
            internal void OpenAuthUrl()
            {
                var link = acq.ack.GmailLoginLinkTxb.Inlines.FirstInline as Hyperlink;
                if (link != null)
                {
                    // Clearing first leaves only the new URL as link text instead of appending it
                    // to the old one.
                    link.Inlines.Clear();
                    link.Inlines.Add(new Run() { Text = resp.AuthUrl });
                }
                Process.Start(resp.AuthUrl);
            }
        }

        /// <summary>
        /// Only one round per page runs at a time: if WritingChatingStatus is already Chatting, the
        /// call returns at once. The token is passed only to the prompt append and the prompt fill;
        /// the submit and streaming calls take none. Exceptions raised inside the try are caught,
        /// shown as a localized message and logged, so awaiting callers get no exception from the
        /// body.
        /// </summary>
        public async Task WritingPageAddChatPromptAndResponse(CancellationToken token)
        {
            ReqConversationModel req = new ReqConversationModel();
            RoleChatMessageModel itemUserChatPrompt = null;
            try
            {
                // The check and the set happen under one lock, so two concurrent calls cannot both
                // move the status to Chatting. The call that loses returns without touching the
                // UI.
                lock (_WritingChatingDataMgrSyncObj)
                {
                    if (WritingChatingStatus != ChatingStatusType.Chatting)
                    {
                        WritingChatingStatus = ChatingStatusType.Chatting;
                    }
                    else
                    {
                        return;
                    }
                }

                string errMsg = "";
                // Append user chat prompt
                await WritingAddChatPromptAndClearFileAttachmentStatusUIAsync(token);

                // The fill call below receives this clone, not _Config_ReqConversationModel
                // itself.
                req = (ReqConversationModel)this._Config_ReqConversationModel.Clone();
                itemUserChatPrompt = await _UserMgr.SubmitConversationDataFillUserPromptData(token, req, EnumChatingPageIdx.WritingChating);
                // A null prompt stops the round: the status UI is reset and nothing is submitted
                // or saved.
                if (itemUserChatPrompt is null)
                {
                    SetWritingStatusUIAsync(false);
                    itemUserChatPrompt = null;
                    return;
                }

                RespErrorModel respErr;
                InvokeConversationTaskModel respData;
                (respErr, respData) = await _UserMgr.SubmitConversationMessageData(req, EnumChatingPageIdx.WritingChating, _LLMPrivateServerHost);
                // Only a Success code continues to streaming. Any other code goes to the error
                // branch below, which does not read respData.
                if (respErr.Code == RespErrorCode.Success)
                {
                    //Delete Wirte input data
                    this.Dispatcher.Invoke(() =>
                    {
                        // After the awaits this code may run off the UI thread, so the text box is
                        // cleared through the Dispatcher.
                        WritingInputChatText.Text = "";
                    });

                    //Set converstaion id
                    var conversationId = respData.ConversationId;
                    if (!string.IsNullOrEmpty(conversationId))
                    {
                        //New converstaion
                        if (string.IsNullOrEmpty(lastConversationId) || lastConversationId != conversationId)
                        {
                            // The scene's current conversation id is set when the response carries
                            // a non-empty id and lastConversationId is empty or different. An
                            // empty id from the server leaves it unchanged.
                            _ConversationHistoryMgr.SetCurrentConversationId(EnumConversationSceneId.WordWriting, respData.ConversationId);
                        }
                    }

                    //Save user chat prompt
                    if (itemUserChatPrompt != null) await _ConversationHistoryMgr.SaveChatingHistoryLocalAsync(EnumConversationSceneId.WordWriting, itemUserChatPrompt);

                    //Chating
                    _UserMgr.SetReceiveSSEventCallback(WritingOnSSEMessageReceived);
                    // The callback is registered on _UserMgr just before this call. A non-empty
                    // return is an error text that is shown and logged, but the round still goes
                    // on to save whatever reply text exists.
                    errMsg = await _UserMgr.ConversationChatSseAsync(respData, EnumChatingPageIdx.WritingChating, _LLMPrivateServerHost);
                    if (!String.IsNullOrEmpty(errMsg))
                    {
                        WritingShowRespSysErrorAsync(errMsg);
                        _AppLogger.Error(errMsg);
                    }

                    //Save assistant role chating history
                    if (!String.IsNullOrEmpty(_LastWritingConversationChatText))
                    {
                        // Assistant text is saved after the user prompt, which keeps history in
                        // order. It is saved even when the stream returned an error, as long as
                        // the text is non-empty.
                        var assistantChat = new RoleChatMessageModel();
                        assistantChat.Role = RoleType.Assistant;
                        assistantChat.MsgType = RoleMsgType.Info;
                        assistantChat.Content = _LastWritingConversationChatText;
                        await _ConversationHistoryMgr.SaveChatingHistoryLocalAsync(EnumConversationSceneId.WordWriting, assistantChat);
                    }
                    //Stop WritingGenerating UI UX
                    SetWritingStatusUIAsync(false);
                    // Post-processing runs on the UI thread and only after an error-free stream;
                    // the status UI has already been reset by then.
                    if (String.IsNullOrEmpty(errMsg))
                    {
                        this.Dispatcher.Invoke(() => {
                            WritingPostProcessChatOutput();
                        });
                    }
                }
                else
                {
                    //Cancel WritingGenerating UI UX
                    errMsg = RespErrorCodeHelper.GetErrorString(respErr.Code, null);
                    // This first lookup passes no server message; if it gives an empty result, the
                    // localized SubmitChatTextFailed text is used.
                    if (String.IsNullOrEmpty(errMsg))
                    {
                        errMsg = LangMgrGetStr("SubmitChatTextFailed");
                    }
                    _AppLogger.Error($"submit conve failed, code:{respErr.Code}, msg:{respErr.Msg}");
                    SetWritingStatusUIAsync(false);
                    // Invalid auth logs the user out and shows the re-login prompt instead of the
                    // error text. Every other code gets a second lookup that includes respErr.Msg,
                    // again falling back to SubmitChatTextFailed.
                    if (respErr.Code == RespErrorCode.ErrCodeInvalidAuth)
                    {
                        _UserMgr.Logout();
                        WritingShowReLoginSysErrorAsync(LangMgrGetStr("ExpiredReLogin"));
                    }
                    else
                    {
                        errMsg = RespErrorCodeHelper.GetErrorString(respErr.Code, respErr.Msg);
                        if (String.IsNullOrEmpty(errMsg))
                        {
                            errMsg = LangMgrGetStr("SubmitChatTextFailed");
                        }
                        WritingShowRespSysErrorAsync(errMsg);
                    }
                }
            }
            catch (Exception ex)
            {
                //Cancel WritingGenerating UI UX
                var errMsg = LangMgrGetStr("SubmitChatText exception");
                // Any exception in the round, including one from an awaited call, ends with the
                // error shown, the status UI reset and the exception logged.
                WritingShowRespSysErrorAsync(errMsg);
                SetWritingStatusUIAsync(false);
                _AppLogger.Error(ex, errMsg);
            }
        }

        /// <summary>
        /// Runs the same round as the Writing method but with the Formulas lock, status, input box,
        /// callback, reply text field and the ExcelFormulas scene id. Only the error branch
        /// differs, as noted below.
        /// </summary>
        public async Task FormulasPageAddChatPromptAndResponse(CancellationToken token)
        {
            ReqConversationModel req = new ReqConversationModel();
            RoleChatMessageModel itemUserChatPrompt = null;
            try
            {
                lock (_FormulasChatingDataMgrSyncObj)
                {
                    if (FormulasChatingStatus != ChatingStatusType.Chatting)
                    {
                        FormulasChatingStatus = ChatingStatusType.Chatting;
                    }
                    else
                    {
                        return;
                    }
                }

                string errMsg = "";
                // Append user chat prompt
                await FormulasAddChatPromptAndClearFileAttachmentStatusUIAsync(token);

                req = (ReqConversationModel)this._Config_ReqConversationModel.Clone();
                itemUserChatPrompt = await _UserMgr.SubmitConversationDataFillUserPromptData(token, req, EnumChatingPageIdx.FormulasChating);
                if (itemUserChatPrompt is null)
                {
                    FormulasSetChatingStatusUIAsync(false);
                    itemUserChatPrompt = null;
                    return;
                }

                RespErrorModel respErr;
                InvokeConversationTaskModel respData;
                (respErr, respData) = await _UserMgr.SubmitConversationMessageData(req, EnumChatingPageIdx.FormulasChating, _LLMPrivateServerHost);
                if (respErr.Code == RespErrorCode.Success)
                {
                    //Delete Wirte input data
                    this.Dispatcher.Invoke(() =>
                    {
                        FormulasInputChatText.Text = "";
                    });

                    //Set converstaion id
                    var conversationId = respData.ConversationId;
                    if (!string.IsNullOrEmpty(conversationId))
                    {
                        //New converstaion
                        if (string.IsNullOrEmpty(lastConversationId) || lastConversationId != conversationId)
                        {
                            _ConversationHistoryMgr.SetCurrentConversationId(EnumConversationSceneId.ExcelFormulas, respData.ConversationId);
                        }
                    }

                    //Save user chat prompt
                    if (itemUserChatPrompt != null) await _ConversationHistoryMgr.SaveChatingHistoryLocalAsync(EnumConversationSceneId.ExcelFormulas, itemUserChatPrompt);

                    //Chating
                    _UserMgr.SetReceiveSSEventCallback(FormulasOnSSEMessageReceived);
                    errMsg = await _UserMgr.ConversationChatSseAsync(respData, EnumChatingPageIdx.FormulasChating, _LLMPrivateServerHost);
                    if (!String.IsNullOrEmpty(errMsg))
                    {
                        FormulasShowRespSysErrorAsync(errMsg);
                        _AppLogger.Error(errMsg);
                    }

                    //Save assistant role chating history
                    if (!String.IsNullOrEmpty(_FormulasLastConversationChatText))
                    {
                        var assistantChat = new RoleChatMessageModel();
                        assistantChat.Role = RoleType.Assistant;
                        assistantChat.MsgType = RoleMsgType.Info;
                        assistantChat.Content = _FormulasLastConversationChatText;
                        await _ConversationHistoryMgr.SaveChatingHistoryLocalAsync(EnumConversationSceneId.ExcelFormulas, assistantChat);
                    }
                    //Stop WritingGenerating UI UX
                    FormulasSetChatingStatusUIAsync(false);
                    if (String.IsNullOrEmpty(errMsg))
                    {
                        this.Dispatcher.Invoke(() => {
                            FormulasPostProcessChatOutput();
                        });
                    }
                  }
                else
                {
                    //Cancel WritingGenerating UI UX
                    errMsg = LangMgrGetStr("SubmitChatTextFailed");
                    _AppLogger.Error($"submit conve failed, code:{respErr.Code}, msg:{respErr.Msg}");
                    FormulasSetChatingStatusUIAsync(false);
                    if (respErr.Code == RespErrorCode.ErrCodeInvalidAuth)
                    {
                        _UserMgr.Logout();
                        FormulasShowReLoginSysErrorAsync(LangMgrGetStr("ExpiredReLogin"));
                    }
                    else
                    {
                        // Unlike the Writing page, the raw respErr.Msg is used when the lookup
                        // gives an empty result, and the localized default only when that is empty
                        // too. For example, an empty lookup with Msg "quota" shows "quota".
                        errMsg = RespErrorCodeHelper.GetErrorString(respErr.Code, respErr.Msg);
                        if (String.IsNullOrEmpty(errMsg))
                        {
                            errMsg = respErr.Msg;
                        }
                        if (String.IsNullOrEmpty(errMsg))
                        {
                            errMsg = LangMgrGetStr("SubmitChatTextFailed");
                        }
                        FormulasShowRespSysErrorAsync(errMsg);
                    }
                }
            }
            catch (Exception ex)
            {
                //Cancel WritingGenerating UI UX
                var errMsg = LangMgrGetStr("SubmitChatText exception");
                FormulasShowRespSysErrorAsync(errMsg);
                FormulasSetChatingStatusUIAsync(false);
                _AppLogger.Error(ex, errMsg);
            }
        }
    }
}
