/*
 * Handles one chat turn and the WeChat and Google sign-in steps for the OfficeAI control. A chat
 * turn checks the private LLM server if one is configured and posts the request through _UserMgr.
 * It then records the conversation id and the user's prompt with _ConversationHistoryMgr, streams
 * the reply over SSE through a registered callback, and saves the assembled assistant reply.
 * Sign-in either renders an OAuth URL as a WeChat QR code or runs a full Google browser OAuth
 * exchange. A successful login ends with a user-info refresh and LoggedInitUserControlPage. UI
 * controls are changed through Dispatcher.Invoke or AsyncUI.UpdateControlUI.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

using CyroTra.Api;
using CyroTra.Services;
using CyroTra.ServicesWord;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CyroTra.UI
{
    public partial class OfficeAIUI : UserControl
    {

        #region 聊天页面函数
        /// <summary>
        /// Submits req for the WordNormalChat scene. When itemUserChatText is null or empty, req is
        /// still submitted but no user prompt is added to history. The chating status is reset on a
        /// failed server check, on both response branches and in the catch.
        /// </summary>
        public async Task SubmitConversationMessageDataAsync(ReqConversationModel req, string itemUserChatText)
        {
            string errMsg = null;

            // Read before submitting so it can be compared with the conversation id the server
            // returns.
            var lastConversationId = _ConversationHistoryMgr.GetCurrentConversationId(EnumConversationSceneId.WordNormalChat);

            RoleChatMessageModel itemUserChatPrompt = null;
            if (!string.IsNullOrEmpty(itemUserChatText))
            {
                //保存会话历史
                itemUserChatPrompt = new RoleChatMessageModel() { Role = RoleType.User, Content = itemUserChatText };
            }

            //检查server是否启动，没有启动则尝试启动
            if (!string.IsNullOrEmpty(_LLMPrivateServerHost))
            {
                (bool ret, string errorMsg) = await LocalServerChecker.CheckAndStartServer(_LLMPrivateServerHost, AppCtx.InstallPath);
                // A failed check stops the turn before anything is submitted; the error text from
                // the checker is shown as a local error.
                if (ret == false)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        ShowLocalSysErrorAsync(errorMsg);
                    });

                    SetChatingStatusUIAsync(false);
                    return;
                }
            }
            
            try
            {
                //提交到服务器
                var addinRet = await _UserMgr.SubmitConversationMessageData(req, EnumChatingPageIdx.NormalChating, _LLMPrivateServerHost);
                // Item1 carries the error code and message, Item2 the model that the SSE call
                // below needs.
                var errResp = addinRet.Item1;
                var OutputModel = addinRet.Item2;
                if (errResp.Code == RespErrorCode.ErrCodeOK)
                {
                    //清空输入框；UI线程操作
                    Dispatcher.Invoke(() =>
                    {
                        InputChatText.Text = "";
                    });

                    //保存会话历史
                    var submitRespConversationId = OutputModel.ConversationId;
                    // The returned id is stored when none was stored or when it differs from the
                    // stored one. An empty returned id leaves the stored id unchanged.
                    if (!string.IsNullOrEmpty(submitRespConversationId))
                    {
                        //本地历史会话的conversationId为空，但是提交服务器后返回结果了，因此将返回的conversationId存下来
                        if(string.IsNullOrEmpty(lastConversationId) || lastConversationId != submitRespConversationId)
                        {
                            _ConversationHistoryMgr.SetCurrentConversationId(EnumConversationSceneId.WordNormalChat, OutputModel.ConversationId);
                        }
                    }

                    // The prompt is saved only after the server accepted the submission, so a
                    // rejected submission adds nothing to history.
                    if (itemUserChatPrompt != null)
                    {
                        await _ConversationHistoryMgr.SaveChatingHistoryLocalAsync(EnumConversationSceneId.WordNormalChat, itemUserChatPrompt);
                    }

                    // Registered before ConversationChatSseAsync is awaited, so events arriving
                    // during the stream reach OnSSEMessageReceived.
                    _UserMgr.SetReceiveSSEventCallback(OnSSEMessageReceived);

                    //将提交的问题回答内容加入到记录中。
                    errMsg = await _UserMgr.ConversationChatSseAsync(OutputModel, EnumChatingPageIdx.NormalChating, _LLMPrivateServerHost);
                    // A stream error is shown and logged, but whatever reply text has gathered in
                    // _LastConversationChatText is still saved below.
                    if (!string.IsNullOrEmpty(errMsg))
                    {
                        ShowRespSysErrorAsync(errMsg);

                         _AppLogger.Error(errMsg);
                    }

                    //chat消息回复完成后，将记录保存到缓存中(为了防止在转换页面等异常情况下，_LastConversationChatText还没有保存到对应的_CurrentConversationHistory,
                    //需要先对_LastConversationChatText进行一次保存)
                    if (!string.IsNullOrEmpty(_LastConversationChatText))
                    {
                        // Stored as one Assistant entry of type Info that carries both the
                        // reasoning text and the reply text.
                        await _ConversationHistoryMgr.SaveChatingHistoryLocalAsync(EnumConversationSceneId.WordNormalChat, new RoleChatMessageModel { Role = RoleType.Assistant, MsgType = RoleMsgType.Info, ReasoningContent = _LastConversationReasoningContent, Content = _LastConversationChatText });
                    }

                    SetChatingStatusUIAsync(false);

                    // PostProcessChatOutput runs only when the stream returned no error message.
                    if(string.IsNullOrEmpty(errMsg))
                    {
                        //成功获取到SSE
                        //在聊天框最下方增加内容；
                        Dispatcher.Invoke(() =>
                        {
                            PostProcessChatOutput();
                        });
                    }
                }
                else
                {
                    _AppLogger.Error($"submit conve failed, code:{errResp.Code}, msg:{errResp.Msg}");
                    SetChatingStatusUIAsync(false);

                    // An invalid-auth code logs the user out and asks for a new login instead of
                    // showing the generic failure text.
                    if (errResp.Code == RespErrorCode.ErrCodeInvalidAuth) //auto show the login page after invalid auth 
                    {
                        _UserMgr.Logout();

                        ShowReLoginSysErrorAsync(LangMgrGetStr("ExpiredReLogin"));
                    }
                    else
                    {
                        //提交失败，判断是否有明确的错误码
                        errMsg = RespErrorCodeHelper.GetErrorString(errResp.Code, errResp.Msg);
                        // Fallback order is the mapped text for the code, then the raw server Msg,
                        // then the localized SubmitChatTextFailed. For example, if GetErrorString
                        // returns empty and Msg is "quota", the user sees "quota".
                        if (string.IsNullOrEmpty(errMsg))
                        {
                            errMsg = errResp.Msg;
                        }

                        //提交失败，显示提示
                        if (string.IsNullOrEmpty(errMsg))
                        {
                            errMsg = LangMgrGetStr("SubmitChatTextFailed");
                        }

                        ShowRespSysErrorAsync(errMsg);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the submit, the history saves or the stream ends here with a
                // single generic message; the details go only to the log.
                errMsg = LangMgrGetStr("SubmitChatText exception");
                
                ShowRespSysErrorAsync(errMsg);

                SetChatingStatusUIAsync(false);

                _AppLogger.Error(ex, errMsg);
            }
        }
        #endregion

        #region SignIn page funcs
        /// <summary>
        /// Returns true only after the user info refresh succeeds and LoggedInitUserControlPage
        /// completes. A refresh error shows the message, returns to the Welcome page and re-enables
        /// the WeChat button. An exception also returns to Welcome but leaves the button unchanged.
        /// </summary>
        public async Task<bool> ProcessActAfterOauthLogin(RespOauthLoginModel resp)
        {
            try
            {
                string errMsg = await _UserMgr.RefreshUserInfo(AppCtx.AddinVersion);
                if (!string.IsNullOrEmpty(errMsg))
                {
                    _AppLogger.Error(errMsg);

                    Dispatcher.Invoke(() =>
                    {
                        ShowLocalSysErrorAsync(errMsg);
                    });

                    //返回原始主画面
                    SwitchWorkStepPageAsync(WORKSTEP.Welcome);

                    AsyncUI.UpdateControlUI(LoginWithWechatBtn, "IsEnabled", true);

                    return false;
                }
                else
                {
                    await LoggedInitUserControlPage();
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Only the stack trace is logged here, not the exception message.
                _AppLogger.Error(ex.StackTrace);

                SwitchWorkStepPageAsync(WORKSTEP.Welcome);
                return false;
            }
        }

        /// <summary>
        /// Starts the WeChat OAuth flow by turning the returned AuthUrl into a QR code image. It
        /// returns once the image is shown and does not wait for the scan.
        /// </summary>
        private async Task LoginWithWechat()
        {
            try
            {
                var resp = await _UserMgr.OauthLoginAsync(AppCtx.AppHost, AppCtx.OauthProviderWechat);
                if (resp != null)
                {
                    _AppLogger.Information("login模式,等待手机微信扫码");

                    //调用UI线程显示相应的Qrcode						
                    Dispatcher.Invoke(() =>
                    {
                        BitmapImage qrCodeImage;
                        Common.GenerateQRCode(resp.AuthUrl, out qrCodeImage);

                        WechatLoginQrcodeImg.Source = qrCodeImage;
                    });

                    // Returning here skips the error message and the button re-enable below.
                    return;
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.Message, ex);
            }

            // Reached when resp is null or an exception was caught; both cases show the same
            // message with the " exception" suffix.
            Dispatcher.Invoke(() =>
            {
                ShowLocalSysErrorAsync(LangMgrGetStr("LoginViaWechatError") + " exception");
            });

            AsyncUI.UpdateControlUI(LoginWithWechatBtn, "IsEnabled", true);
        }

        /// <summary>
        /// Runs the whole Google sign-in in one call: fetch the auth URL, let the browser return
        /// code and state, and exchange them through OauthWithGoogleCallbackProcess. It then logs
        /// in with the resulting tokens and finishes with the local post-login lambda.
        /// </summary>
        private async Task LoginWithGMail()
        {
            string errMsg = null;

            // Mirrors ProcessActAfterOauthLogin but re-enables the GMail button instead, and
            // writes any refresh error into the captured errMsg.
            Func<Task> processActAfterOauthLogin = async () =>
            {
                try
                {
                    errMsg = await _UserMgr.RefreshUserInfo(AppCtx.AddinVersion);
                    if (!string.IsNullOrEmpty(errMsg))
                    {
                        _AppLogger.Error(errMsg);

                        Dispatcher.Invoke(() =>
                        {
                            ShowLocalSysErrorAsync(errMsg);
                        });

                        //返回原始主画面
                        SwitchWorkStepPageAsync(WORKSTEP.Welcome);

                        AsyncUI.UpdateControlUI(LoginWithGMailBtn, "IsEnabled", true);
                    }
                    else
                    {
                        await LoggedInitUserControlPage();
                    }
                }
                catch (Exception ex)
                {
                    _AppLogger.Error(ex.StackTrace);

                    SwitchWorkStepPageAsync(WORKSTEP.Welcome);
                }
            };

            try
            {
                var resp = await _UserMgr.OauthLoginAsync(AppCtx.AppHost, AppCtx.OauthProviderGoogle);
                if (resp != null)
                {
                    _AppLogger.Information("opening GMail login");

                    // A null browser result, or a null oauthRet below, falls through to the
                    // re-enable at the end with no message shown.
                    var result = await Common.OauthWithBrowser(resp.AuthUrl, AppCtx.OauthTmpWebDir);
                    if (result != null)
                    {
                        _AppLogger.Information("google oauth with browser ok");

                        OauthCallbackResultModel oauthRet = _UserMgr.OauthWithGoogleCallbackProcess(result.Code, result.State);
                        if (oauthRet != null)
                        {
                            _AppLogger.Information("google sdk auth ok");
                            // The comparison ignores case. A null ReturnedState gives null, which
                            // is not "registered", so login proceeds; only a "registered" state
                            // leads to the registration notice.
                            if (oauthRet.ReturnedState?.ToLower() != "registered")
                            {
                                // Used when parsing fails. If ExpiresIn parses but
                                // RefreshExpiresIn does not, expiresIn keeps the parsed value and
                                // refreshExpiresIn stays 3600.
                                int expiresIn = 3600;
                                int refreshExpiresIn = 3600;
                                try
                                {
                                    expiresIn = int.Parse(oauthRet.ExpiresIn);
                                    refreshExpiresIn = int.Parse(oauthRet.RefreshExpiresIn);
                                }
                                catch (Exception ex)
                                {
                                    _AppLogger.Error(ex, ex.Message);
                                }

                                var respModel = await _UserMgr.LoginOauth(AppCtx.AppHost, AppCtx.AddinVersion, AppCtx.OauthProviderGoogle, oauthRet.Code
                                    , oauthRet.IdTokenStr, oauthRet.AccessToken, expiresIn, oauthRet.RefreshToken, refreshExpiresIn
                                    , oauthRet.TokenType, oauthRet.NotBeforePolicy, oauthRet.SessionState, oauthRet.Scope);

                                if (respModel.Code == RespErrorCode.ErrCodeOK)
                                {
                                    _AppLogger.Information("google login ok");

                                    await processActAfterOauthLogin();

                                    // Success returns without the final re-enable; the post-login
                                    // lambda handles the page and the button.
                                    return;
                                }
                                else
                                {
                                    _AppLogger.Error($"failed to login via google， ret code: {respModel.Code}, ret message: {respModel.Msg}");

                                    Dispatcher.Invoke(() =>
                                    {
                                        ShowLocalSysErrorAsync(LangMgrGetStr("LoginViaGMailError"));
                                    });

                                    //返回原始主画面
                                    SwitchWorkStepPageAsync(WORKSTEP.Welcome);

                                    AsyncUI.UpdateControlUI(LoginWithGMailBtn, "IsEnabled", true);
                                    // This failure path re-enables the button itself, so it
                                    // returns here instead of reaching the re-enable at the end.
                                    return;
                                }
                            }
                            else
                            {
                                _AppLogger.Information("google in regisgration process");
                                // The registration notice does not return, so control falls
                                // through to the button re-enable at the end.
                                Dispatcher.Invoke(() =>
                                {
                                    ShowLocalSysErrorAsync(LangMgrGetStr("OauthRegistration"));
                                });
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.Message, ex);
                Dispatcher.Invoke(() =>
                {
                    ShowLocalSysErrorAsync(LangMgrGetStr("LoginViaGMailError") + " exception");
                });
            }

            // Reached after the registration notice, after a null resp, browser result or
            // oauthRet, and after any caught exception.
            AsyncUI.UpdateControlUI(LoginWithGMailBtn, "IsEnabled", true);
        }
        #endregion
    }
}
