/*
 * Describes one function-call button: its id, description, caption, tag data and enabled state.
 * Description, ButtonContent and IsEnabled notify the view on change and skip equal values. FuncId
 * and TagInfo are plain auto-properties.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace CyroTra.ChatUI
{
    // 函数调用模型
    public class FunctionCallButtonViewModel : MyNotifyPropertyChanged
    {
        /// <summary>
        /// These private auto-properties act as backing stores. They start as null, null and false
        /// until a setter runs.
        /// </summary>
        private string _Description { get; set; }
        private string _ButtonContent { get; set; }
        private bool _IsEnabled { get; set; }
        
        /// <summary>
        /// Like TagInfo, this property raises no change notification, so replacing it after binding
        /// does not refresh the view.
        /// </summary>
        public FUNCTION_ID FuncId { get; set; }
        public string Description
        {
            get => _Description;
            set
            {
                if (_Description == value) return;

                _Description = value;
                OnPropertyChanged(nameof(Description));
            }
        }

        public string ButtonContent
        {
            get=> _ButtonContent;
            set
            {
                if (_ButtonContent == value) return;
                _ButtonContent = value;
                OnPropertyChanged(nameof(ButtonContent));
            }
        }

        public FunctionDefine TagInfo { get; set; }

        public bool IsEnabled
        {
            get => _IsEnabled;
            set
            {
                if (_IsEnabled == value) return;

                _IsEnabled = value;
                OnPropertyChanged(nameof(IsEnabled));
            }
        }
    }

}
