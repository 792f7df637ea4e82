/*
 * View model for one example prompt button, plus the event args sent when a button is clicked.
 * Title and Description raise PropertyChanged only when the value actually changes. The other
 * members are plain properties or fields that are copied through unchanged.
 */
using System;

namespace CyroTra.Controls
{
    public class ExampleButtonViewModel : MyNotifyPropertyChanged
    {
        public FUNCTION_ID FunctionId { get; set; }
        private string _Title;
        private string _Description;

        public string Title
        {
            get { return _Title; }
            set
            {
                if (this._Title == value)
                {
                    return;
                }
                this._Title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        public string Description
        {
            get { return _Description; }
            set
            {
                if (this._Description == value)
                {
                    return;
                }
                this._Description = value;
                OnPropertyChanged(nameof(Description));
            }
        }
        public string SystemTip { get; set; }
        public string ChatText {  get; set; }
        /// <summary>
        /// A public field rather than a property. It is copied into ExampleButtonClickEventArgs
        /// when the button is clicked.
        /// </summary>
        public bool AutoSendChat;
    }

    /// <summary>
    /// Carries the clicked example's tip, text and auto-send flag to the subscribers of
    /// Examples.ButtonClicked.
    /// </summary>
    public class ExampleButtonClickEventArgs : EventArgs
    {
        public string SystemTip { get; set; }
        public string ChatText { get; set; }
        public bool AutoSendChat;
    }
}
