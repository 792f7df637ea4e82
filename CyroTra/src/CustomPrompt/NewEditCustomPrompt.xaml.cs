/*
 * Dialog body for creating or editing one custom prompt. InitDlg loads the menu item into the
 * bound view model and decides the mode from whether the item already has a PromptId.
 * SaveBtn_Click validates the name and text, wraps the prompt as JSON in a CustomPromptInfo, and
 * adds or updates it through the SQLite helper. The hosting window is looked up when the control
 * loads, and both buttons close it, so the control must be shown inside a window before either
 * button is clicked.
 */
using CyroTra.ChatUI;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;

using Serilog;

namespace CyroTra.CustomPrompt
{
    public partial class NewEditCustomPrompt : UserControl
    {
        private readonly FontStyleAwareControl _FontStyleAwareControl;
        private readonly ChatServiceProvider _ChatProvider;
        private readonly AppBaseCtx _AppCtx;
        private readonly ILogger _AppLogger;
        private readonly IniOperations _IniOp;
        private readonly UserManager _UserMgr;
        private readonly ExtendManager _ExtMgr;
        private readonly SqliteHelper _SqliteHelper;
        /// <summary>
        /// Set only by InitDlg. It decides both whether a new id is generated and whether
        /// SaveBtn_Click adds or updates the record.
        /// </summary>
        private bool _IsNewPrompt = false;

        /// <summary>
        /// Stays null until the Loaded event fires.
        /// </summary>
        private Window _HWin { get; set; } = null;
        /// <summary>
        /// The same limit is handed to the view model for the text box and checked again on save.
        /// </summary>
        private const int _MaxPromptLength = 2048;
        private NewEditCustomPromptViewModel _MainVM = new NewEditCustomPromptViewModel();
        private NavFuncItemModel _CustomPromptItemModel = new NavFuncItemModel();

        public NewEditCustomPrompt(ChatServiceProvider chatProvider)
        {
            _ChatProvider = chatProvider;
            _AppCtx = chatProvider.AppServicePv.AppCtx;
            _AppLogger = _AppCtx.AppLogger;
            _IniOp = _AppCtx.IniOp;
            _UserMgr = chatProvider.AppServicePv.UserManager;
            _ExtMgr = chatProvider.AppServicePv.ExtendManager;
            _SqliteHelper = _AppCtx.AppDataDBHelper;

            // Set before InitializeComponent so that resource lookups on this thread use the app's
            // chosen culture.
            System.Threading.Thread.CurrentThread.CurrentUICulture = _AppCtx.AppCultureInfo;

            InitializeComponent();
            DataContext = _MainVM;
            _FontStyleAwareControl = new FontStyleAwareControl(this);

            this.Loaded += (s, e) =>
            {
                _HWin = WPFCommon.GetParentWindow(this);
            };
        }

        public void InitDlg(string dlgTitle, string functionName, NavFuncItemModel funcItemModel)
        {
            _MainVM.DlgTitle = dlgTitle;
            _MainVM.FunctionName = functionName;
            _MainVM.PromptName = funcItemModel.Name;
            _MainVM.PromptContent = funcItemModel.CustomPrompt;
            _MainVM.PromptContentMaxLength = _MaxPromptLength;
            _CustomPromptItemModel = funcItemModel;
            // An empty PromptId marks a new prompt, and focus goes to the name box. An existing
            // prompt already has a name, so focus goes to the content box.
            if (string.IsNullOrEmpty(_CustomPromptItemModel.PromptId))
            {
                _IsNewPrompt = true;
                PromptNameTxtBox.Focus();
            }
            else
            {
                _IsNewPrompt = false;
                PromptContentTxtBox.Focus();
            }
        }

        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            // Clears the previous error so that an old message does not stay visible after a later
            // check passes.
            _MainVM.ErrorMsg = "";
            if (string.IsNullOrEmpty(_MainVM.PromptName))
            {
                _MainVM.ErrorMsg = Properties.Resources.CustomPromptNameLengthLimit;
                return;
            }

            // The name must be 2 to 20 characters long: "a" fails, "ab" passes, and 21 characters
            // fail. An empty name is caught above with the same message.
            if (_MainVM.PromptName.Length < 2 || _MainVM.PromptName.Length > 20)
            {
                _MainVM.ErrorMsg = Properties.Resources.CustomPromptNameLengthLimit;
                return;
            }

            if (string.IsNullOrEmpty(_MainVM.PromptContent))
            {
                _MainVM.ErrorMsg = string.Format(Properties.Resources.CustomPromptContentLengthLimit, _MaxPromptLength);
                return;
            }

            // The content must be 3 to _MaxPromptLength (2048) characters long. For example, "hi"
            // and a 2049-character text are both rejected.
            if (_MainVM.PromptContent.Length < 3 || _MainVM.PromptContent.Length > _MaxPromptLength)
            {
                _MainVM.ErrorMsg = string.Format(Properties.Resources.CustomPromptContentLengthLimit, _MaxPromptLength);
                return;
            }

            string PromptId = _CustomPromptItemModel.PromptId;
            if (_IsNewPrompt)
            {
                // A new id is the Base64 of the UTF-8 text made of the name, an underscore and the
                // local time to the second in yyyyMMddHHmmss form. An edit keeps the existing id,
                // so the update targets the same record.
                PromptId = Convert.ToBase64String(Encoding.UTF8.GetBytes($"{_MainVM.PromptName}_{DateTime.Now.ToString("yyyyMMddHHmmss")}"));
            }

            // Function id, function name and type are copied from the original item, while the
            // name and text come from the form. AutoSendChat is set to true on every saved prompt.
            NavFuncItemModel promptItem = new NavFuncItemModel();
            promptItem.FunctionId = _CustomPromptItemModel.FunctionId;
            promptItem.PromptId = PromptId;
            promptItem.FuncName = _CustomPromptItemModel.FuncName;
            promptItem.Name = _MainVM.PromptName;
            promptItem.FuncType = _CustomPromptItemModel.FuncType;
            promptItem.CustomPrompt = _MainVM.PromptContent;
            promptItem.ExtraInfo = "";
            promptItem.AutoSendChat = true;

            CustomPromptInfo customPromptInfo = new CustomPromptInfo();
            customPromptInfo.EnumFunctionId = _CustomPromptItemModel.FunctionId;
            customPromptInfo.PromptId = PromptId;
            customPromptInfo.Version = _AppCtx.AddinVersion;
            // The whole item is stored as JSON in the CustomPrompt field, next to the function id,
            // the prompt id and the add-in version.
            customPromptInfo.CustomPrompt = promptItem.ToJson();
            customPromptInfo.ExtraInfo = "";
            bool status = false;

            if (_IsNewPrompt)
            {
                status = _SqliteHelper.AddCustomPrompt(customPromptInfo);
            }
            else
            {
                status = _SqliteHelper.UpdateCustomPrompt(customPromptInfo);
            }

            string tipMessage = string.Format(Properties.Resources.CustomPromptUpdateSuccess, _MainVM.PromptName);
            var imgType = MessageBoxImage.Asterisk;
            // A false result from add or update switches to the failure text with an error icon.
            // The window closes either way.
            if (!status)
            {
                tipMessage = string.Format(Properties.Resources.CustomPromptUpdateFailed, _MainVM.PromptName);
                imgType = MessageBoxImage.Error;
            }
            System.Windows.MessageBox.Show(tipMessage, Properties.Resources.AppTitle, MessageBoxButton.OK, imgType);
            _HWin.Close();
        }

        /// <summary>
        /// Closes the window without touching the database.
        /// </summary>
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            _HWin.Close();
        }
    }
}
