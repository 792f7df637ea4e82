/*
 * Runs the writing assistant: loading writing templates, showing them as category tabs, opening a
 * template, and streaming model replies into the writing chat list. LoadWritingPanelTemplatesAsync
 * asks _UserMgr for one page of templates, turns any failure into a localized message, and hands
 * the result to LoadWritingSquareData on the UI thread. LoadWritingSquareData either shows the
 * error panel through SetLoadTemplatesErrorVisible or rebuilds WritingSquareCards and binds it to
 * the tab control. WritingAppendOutChatItemAsync writes each reply chunk into the last entry of
 * _WritingOutputListItemViewModel, so that entry must exist before the first chunk arrives.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using CyroTra.Controls;
using CyroTra.DataModels;
using CyroTra.Helpers;
using OfficeAIService;
using OfficeAIServiceDataModels;
using Serilog.Events;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace CyroTra.UI
{
    /// <summary>
    /// OfficeAI主界面
    /// </summary>
    public partial class OfficeAIUI : UserControl
    {
        #region 写作助手
        /// <summary>
        /// Write chat text to the chat area.
        /// </summary>
        /// <param name="chatText"></param>
        /// <param name="hasEndFlag"></param>
        private void WritingAppendOutChatItemAsync(string chatText, bool hasEndFlag)
        {
            // Exceptions thrown inside the invoked lambda come back through Dispatcher.Invoke and
            // are logged here, for example when the list is empty and Last() throws
            // InvalidOperationException.
            try
            {
                // Invoke blocks the caller until the UI thread has applied this chunk, so chunks
                // sent one after another are applied in the order they were sent.
                this.Dispatcher.Invoke(() =>
                {
                    // Every chunk goes to the newest output item, which is the reply currently
                    // being streamed.
                    OutputListItemViewModel _writingOutputListItem = _WritingOutputListItemViewModel.Last();

                    // Append the text to the chat area. Because the chatText is not a complete sentence, so we need to append it to the last sentence.
                    var _writingChatText = (_writingOutputListItem.RoleChatData.ChatText + chatText).Replace("\\n", "\r\n");
                    // Trimming waits for the final chunk so spaces at chunk edges, such as the gap
                    // between two words, are not lost mid-stream.
                    if (hasEndFlag)
                        _writingChatText = _writingChatText.Trim();

                    _writingOutputListItem.RoleChatData.ChatText = _writingChatText;
                    // Intact is false for every chunk except the one flagged as the end.
                    _writingOutputListItem.RoleChatData.Intact = hasEndFlag;

                    ScrollToBottom(WritingChatOutListBox);
                });

            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// 初始化写作助手面板
        /// </summary>
        private void InitWritingSquarePanel()
        {
            //隐藏错误的提示
            SetLoadTemplatesErrorVisible(false, null);
        }

        /// <summary>
        /// 是否显示读取模板列表失败
        /// </summary>
        /// <param name="visible"></param>
        private void SetLoadTemplatesErrorVisible(bool visible, string errMsg)
        {
            // 给错误提示换内容
            if (!string.IsNullOrEmpty(errMsg))
                WritingSquareErrorTxb.Text = errMsg;

            // The error panel and the tab control are shown exclusively; a null or empty errMsg
            // keeps the previous error text.
            if (visible)
            {
                WritingSquareErrorPanel.Visibility = Visibility.Visible;
                WritingSquareTabCtrl.Visibility = Visibility.Collapsed;
            }
            else
            {
                WritingSquareTabCtrl.Visibility = Visibility.Visible;
                WritingSquareErrorPanel.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 把获取到的写作模板数据填充到写作广场
        /// </summary>
        private void LoadWritingSquareData(RespWritingTemplatesCategoriesModel respInfoList, string errMsg)
        {
            try
            {
                // 如果获取模板数据失败，则显示错误提示
                if (!string.IsNullOrEmpty(errMsg))
                {
                    // An error message wins over respData, whatever respData holds.
                    SetLoadTemplatesErrorVisible(true, errMsg);
                    return;
                }

                // 如果没有获取到模板数据，则显示没有数据的提示
                if (!(respInfoList?.Categories?.Count > 0))
                {
                    SetLoadTemplatesErrorVisible(true, LangMgrGetStr("NoWritingTemplates"));
                    return;
                }

                // Cleared before rebuilding so repeated loads do not stack duplicate tabs; the
                // early returns above leave the previous cards in place.
                WritingSquareCards.Clear();
                foreach (var item in respInfoList.Categories)
                {
                    // Categories with no templates get no tab, which also keeps Templates[0] below
                    // from failing.
                    if (item.Templates?.Count > 0)
                    {
                        WritingSquareData squareData = new WritingSquareData
                        {
                            CategoryTitle = item.Category,
                            CategoryId = item.Templates[0].CategoryId,
                        };

                        foreach (var itemCard in item.Templates)
                        {
                            // TagInfo keeps the whole template model so the card click handler can
                            // read it back from the Border's Tag.
                            squareData.WritingSquareItems.Add(new WritingSquareItem
                            {
                                Title = itemCard.Title,
                                Description = itemCard.Description,
                                TagInfo = itemCard
                            });
                        }
                        WritingSquareCards.Add(squareData);
                    }
                }

                // Visibility is not changed here; the error panel is hidden by
                // InitWritingSquarePanel.
                WritingSquareTabCtrl.ItemsSource = WritingSquareCards;
            }
            catch (Exception exp)
            {
                _AppLogger.Error(exp, "load writing square data failed");
            }
        }

        /// <summary>
        /// 加载写作模板
        /// 一次性加载15条
        /// </summary>
        private async Task LoadWritingPanelTemplatesAsync()
        {
            // One request for category "all", starting at 0 with a limit of 15, tagged with the
            // add-in version as its cache version.
            ReqWritingTemplatesCategoriesModel idList = new ReqWritingTemplatesCategoriesModel
            {
                Categories = new List<ReqWritingTemplatesModel>
                {
                    new ReqWritingTemplatesModel
                    {
                        Start = 0,
                        Limit = 15,
                        Category = "all"
                    }
                },
                CacheInfo = new ContentCacheModel
                {
                    CacheVersion = AppCtx.AddinVersion
                }
            };

            // An empty string tells LoadWritingSquareData that the call succeeded.
            string errMsg = "";
            // respData is passed on even after a failure, but errMsg makes LoadWritingSquareData
            // ignore it.
            var (err, respData) = await _UserMgr.GetWritingTemplates(idList);
            if (err.Code != OfficeAIError.Success)
            {
                _AppLogger.Error($"get writing template list failed, code:{err}");
                errMsg = string.Format(LangMgrGetStr("GetWritingTemplatesFailed"), err.Code);
            }

            // Invoke runs the UI update on the UI thread, whichever thread the await resumed on.
            this.Dispatcher.Invoke(() =>
            {
                LoadWritingSquareData(respData, errMsg);
            });
        }

        /// <summary>
        /// 写作模板卡片点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WritingTemplateCard_LeftMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Clicks from anything other than a Border whose Tag is a WritingTemplateModel are
            // ignored.
            Border itemContent = sender as Border;
            if (itemContent == null) return;

            var item = itemContent.Tag as WritingTemplateModel;
            if (item == null) return;

            // The fields are filled before the page switch so the writing panel opens with this
            // template; the switch is not awaited, so the handler returns before it finishes.
            FillEditTemplateFields(item);
            SwitchWorkStepPageAsync(WORKSTEP.WritingPanel);
        }

        /// <summary>
        /// 自由写作按钮点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FreeStyleWritingBtn_Click(object sender, RoutedEventArgs e)
        {
            SwitchToFreeWritingMode();
        }
        #endregion 写作助手
    }
}
