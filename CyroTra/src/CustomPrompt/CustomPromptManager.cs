/*
 * Wires the chat navigation menu's add, edit and delete commands for user-defined prompts to their
 * dialogs and to storage, then asks the normal chat page to redraw its agent menu. Add and edit
 * each put a NewEditCustomPrompt control inside a modal CustomDialogWindow, and that control
 * writes to the database itself. Delete asks for confirmation and removes the record here. Each
 * path that reaches the dialog or the confirmation ends in AlertUpdateCustomPromptList, so the
 * menu is rebuilt after the user closes the window, whatever they chose.
 */
using System;
using System.Collections.Generic;

using CyroTra.ChatUI;
using CyroTra.Controls;
using CyroTra.Pages;
using CyroTra.Services;

using Serilog;

namespace CyroTra.CustomPrompt
{
    public class CustomPromptManager
    {
        private readonly ChatServiceProvider _ChatProvider;
        private readonly AppBaseCtx _AppCtx;
        private readonly ILogger _AppLogger;
        private readonly IniOperations _IniOp;
        private readonly UserManager _UserMgr;
        private readonly ExtendManager _ExtMgr;
        private readonly SqliteHelper _SqliteHelper;
        private readonly NormalChatPage _NormalChatPage;
        public CustomPromptManager(ChatServiceProvider chatProvider, NormalChatPage normalChatPage)
        {
            _ChatProvider = chatProvider;
            _AppCtx = chatProvider.AppServicePv.AppCtx;
            _AppLogger = _AppCtx.AppLogger;
            _IniOp = _AppCtx.IniOp;
            _UserMgr = chatProvider.AppServicePv.UserManager;
            _ExtMgr = chatProvider.AppServicePv.ExtendManager;
            _SqliteHelper = _AppCtx.AppDataDBHelper;
            _NormalChatPage = normalChatPage;
        }

        internal void AddNewPrompt_Click(object sender, FlowNavFunctionMenuEventArgs e)
        {
            // The cap of five is checked before any dialog opens, using the prompt count the menu
            // passes in the event. At five or more the user only sees a message, and no refresh is
            // sent.
            if (e.UserPromptCount >= 5)
            {
                System.Windows.MessageBox.Show(string.Format(Properties.Resources.CustomPromptSizeLimit, 5), Properties.Resources.AppTitle, System.Windows.MessageBoxButton.OK);
                return;
            }
            NavFuncItemModel funcItemModel = e.NavFuncItemData;

            NewEditCustomPrompt dlgContent = new NewEditCustomPrompt(_ChatProvider);
            // InitDlg decides between new and edit mode by whether the item's PromptId is empty,
            // so the menu item is passed through as is.
            dlgContent.InitDlg(Properties.Resources.CustomPromptAddNewPromptTitle, funcItemModel.FuncTitle, funcItemModel);

            var dlg = new CustomDialogWindow(dlgContent, _ChatProvider.ParentHWnd)
            {
                Title = Properties.Resources.CustomPromptAddNewPromptTitle,
                WindowStyle = System.Windows.WindowStyle.ToolWindow,
                Width = 350,
                Height = 320
            };

            // ShowDialog blocks until the dialog's Save or Cancel closes the window, so the
            // refresh below runs only after any save has been written.
            dlg.ShowDialog();
            AlertUpdateCustomPromptList(funcItemModel.FunctionId, funcItemModel.FuncTitle);
        }

        internal void EditPrompt_Click(object sender, FlowNavFunctionMenuEventArgs e)
        {
            NewEditCustomPrompt dlgContent = new NewEditCustomPrompt(_ChatProvider);
            var dlgTitle = Properties.Resources.EditCustomPromptTitle;
            var funcItemModel = e.NavFuncItemData;
            dlgContent.InitDlg(dlgTitle, funcItemModel.FuncTitle, funcItemModel);

            var dlg = new CustomDialogWindow(dlgContent, _ChatProvider.ParentHWnd)
            {
                Title = Properties.Resources.EditCustomPromptTitle,
                WindowStyle = System.Windows.WindowStyle.ToolWindow,
                Width = 350,
                Height = 320
            };

            dlg.ShowDialog();
            AlertUpdateCustomPromptList(funcItemModel.FunctionId, funcItemModel.FuncTitle);
        }

        internal void DeletePrompt_Click(object sender, FlowNavFunctionMenuEventArgs e)
        {
            NavFuncItemModel funcItemModel = e.NavFuncItemData;
            string promptId = funcItemModel.PromptId;
            // An item without a PromptId cannot be matched to a stored record, so the handler logs
            // the error and returns before asking the user. The menu is not refreshed in this
            // case.
            if (string.IsNullOrEmpty(promptId))
            {
                _AppLogger.Error("delete custom prompt failed, invalid promptId");
                return;
            }

            // The resource text holds literal backslash-r and backslash-n pairs. These are turned
            // into real line breaks before the prompt's name is appended.
            if (System.Windows.MessageBox.Show(Properties.Resources.ConfirmDeleteCustomPromptTip.Replace("\\r", "\r").Replace("\\n", "\n") + funcItemModel.Name, Properties.Resources.AppTitle, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
            {
                _SqliteHelper.DeleteCustomPrompt(funcItemModel.PromptId);
            }
            // Runs whether the user answered Yes or No.
            AlertUpdateCustomPromptList(funcItemModel.FunctionId, funcItemModel.FuncTitle);
        }

        /// <summary>
        /// Builds a dispatch request for the normal chat page that invokes only the
        /// ShowNormalChattingAgentNavMenu panel function, with a "msg" argument of the form "call
        /// &lt;title&gt; agent". HasContent is false, the texts are empty and AutoSendChat is
        /// false, so the request carries nothing to send as chat.
        /// </summary>
        private void AlertUpdateCustomPromptList(FUNCTION_ID functionId, string FuncTitle)
        {
            var eventArgs = new FuncIdChatSendToAIPanelArgs
            {
                NavPageIdx = EnumNavPageIdx.NormalChatIdx,
                ChatFuncId = functionId,
                SystemTipText = "",

                HasContent = false,
                Content = "",

                ChatInputText = "",
                InvokeAIPanelFunctions = new List<AiPanelFunctionDefine>
                {
                    new AiPanelFunctionDefine
                    {
                        FuncId =AIPanel_FUNCTION_ID.ShowNormalChattingAgentNavMenu,
                        Args=new Dictionary<string,FuncArgFields>
                        {
                                { "msg",new FuncArgFields{ArgName="msg",ArgType="string",ArgValue="call "+FuncTitle+" agent"}}
                        }
                    }
                },
                AutoSendChat = false

            };

            _NormalChatPage.AIPanelMessageDispatcher(eventArgs);
        }
    }
}
