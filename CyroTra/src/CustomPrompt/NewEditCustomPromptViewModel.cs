/*
 * Bindable state for the custom prompt dialog: title, function name, prompt name and text, the
 * validation message, and the content length limit. Each setter goes through the base class's
 * SetField, so NewEditCustomPrompt updates the view only by assigning these properties.
 */
using Newtonsoft.Json;

namespace CyroTra.CustomPrompt
{
    public class NewEditCustomPromptViewModel : MyNotifyPropertyChanged
    {
        private string _DlgTitle;
        public string DlgTitle
        {
            get
            {
                return _DlgTitle;
            }
            set
            {
                SetField(ref _DlgTitle, value);
            }
        }

        private string _FunctionName;
        public string FunctionName
        {
            get
            {
                return _FunctionName;
            }
            set
            {
                SetField(ref _FunctionName, value);
            }
        }

        private string _PromptName;
        public string PromptName
        {
            get
            {
                return _PromptName;
            }
            set
            {
                SetField(ref _PromptName, value);
            }
        }

        private string _PromptContent;
        public string PromptContent
        {
            get
            {
                return _PromptContent;
            }
            set
            {
                SetField(ref _PromptContent, value);
            }
        }

        private string _ErrorMsg;
        public string ErrorMsg
        {
            get
            {
                return _ErrorMsg;
            }
            set
            {
                SetField(ref _ErrorMsg, value);
            }
        }

        /// <summary>
        /// Defaults to 2048. InitDlg overwrites it with the dialog's own limit, so the bound limit
        /// and the save check use the same number.
        /// </summary>
        private int _PromptContentMaxLength = 2048;
        public int PromptContentMaxLength
        {
            get
            {
                return _PromptContentMaxLength;
            }
            set
            {
                SetField(ref _PromptContentMaxLength, value);
            }
        }
    }

}
