/*
 * View model for one function-call button: a function id, tag data, description text, button
 * caption and an enabled flag. Description, ButtonContent and IsEnabled store through private
 * auto-properties and raise OnPropertyChanged only when the value changes. FuncId and TagInfo are
 * plain auto-properties that notify nothing, so bindings do not see later changes to them.
 */
namespace CyroTra.UI
{
    public class FunctionCallButtonViewModel : MyNotifyPropertyChanged
    {
        public FUNCTION_ID FuncId { get; set; }

        private string _Description { get; set; }
        public string Description
        {
            get => _Description;
            set
            {
                if (_Description == value)
                {
                    return;
                }
                this._Description = value;
                OnPropertyChanged("Description");
            }
        }

        private string _ButtonContent { get; set; }
        public string ButtonContent
        {
            get => _ButtonContent;
            set
            {
                if (_ButtonContent == value)
                {
                    return;
                }
                this._ButtonContent = value;
                OnPropertyChanged("ButtonContent");
            }
        }

        public FunctionDefine TagInfo { get; set; }

        /// <summary>
        /// Both equal booleans return before notifying, so setting IsEnabled to its current value
        /// raises nothing.
        /// </summary>
        private bool _IsEnabled { get; set; }
        public bool IsEnabled
        {
            get => _IsEnabled;
            set
            {
                if (_IsEnabled == value)
                {
                    return;
                }
                this._IsEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }
    }
}
