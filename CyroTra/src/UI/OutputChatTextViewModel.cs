/*
 * View model for one chat output message. It holds message and parent ids, reasoning text, chat
 * text, a completeness flag, tool-panel and export-button settings, a foreground brush,
 * function-call buttons, an image list and formula/VBA context. The string, bool and Visibility
 * properties store through private auto-properties and raise OnPropertyChanged only when the value
 * changes. The other properties are plain, so reassigning them notifies nothing, although
 * FunctionCallButtonList, as an ObservableCollection, reports its own adds and removes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;

namespace CyroTra.UI
{
    public class OutputChatTextViewModel : MyNotifyPropertyChanged
    {
        /// <summary>
        /// Starts as an empty string rather than null, so bindings to ReasoningContent see empty
        /// text until a value is set.
        /// </summary>
        private string _ReasoningContent { get; set; } = "";
        public string ParentMessageId { get; set; }
        public string MessageId { get; set; }
        public string ReasoningContent
        {
            get => _ReasoningContent;
            set
            {
                if (_ReasoningContent == value)
                {
                    return;
                }
                _ReasoningContent = value;
                OnPropertyChanged("ReasoningContent");
            }
        }

        private string _ChatText { get; set; }
        public string ChatText
        {
            get => _ChatText;
            set
            {
                if (_ChatText == value)
                {
                    return;
                }
                _ChatText = value;
                OnPropertyChanged("ChatText");
            }
        }

        private bool _Intact { get; set; }
        public bool Intact
        {
            get => _Intact;
            set
            {
                if (_Intact == value)
                {
                    return;
                }
                this._Intact = value;
                OnPropertyChanged("Intact");
            }
        }

        /// <summary>
        /// Defaults to UserTools; values are compared with ordinal string equality before
        /// notifying.
        /// </summary>
        private string _ToolPanelTypeName { get; set; } = "UserTools";
        public string ToolPanelTypeName
        {
            get => _ToolPanelTypeName;
            set
            {
                if (_ToolPanelTypeName == value)
                {
                    return;
                }
                this._ToolPanelTypeName = value;
                OnPropertyChanged("ToolPanelTypeName");
            }
        }
        /// <summary>
        /// Each instance gets its own black brush, and replacing the brush raises no notification.
        /// </summary>
        public SolidColorBrush ChatForeground { get; set; } = new SolidColorBrush(Colors.Black);
        public ObservableCollection<FunctionCallButtonViewModel> FunctionCallButtonList { get; set; } = new ObservableCollection<FunctionCallButtonViewModel>();

        /// <summary>
        /// Has no initializer, so ImageList stays null until it is assigned.
        /// </summary>
        public List<string> ImageList { get; set; }

        /// <summary>
        /// Starts as ExportToLeft; like the other notifying strings, setting the same text again
        /// raises nothing.
        /// </summary>
        private string _ExportToHostBtnTextType { get; set; } = "ExportToLeft";
        public string ExportToHostBtnTextType
        {
            get => _ExportToHostBtnTextType;
            set
            {
                if (_ExportToHostBtnTextType == value)
                {
                    return;
                }
                this._ExportToHostBtnTextType = value;
                OnPropertyChanged("ExportToHostBtnTextType");
            }
        }

        /// <summary>
        /// The export button starts collapsed. This setter notifies inside the inequality check
        /// rather than returning early, with the same effect.
        /// </summary>
        private Visibility _ExportToHostBtnVisible { get; set; } = Visibility.Collapsed;
        public Visibility ExportToHostBtnVisible
        {
            get => _ExportToHostBtnVisible;
            set
            {
                if (_ExportToHostBtnVisible != value)
                {
                    _ExportToHostBtnVisible = value;
                    OnPropertyChanged("ExportToHostBtnVisible");
                }
            }
        }

        public FormulasVBACodesContext FormulasVBACodesContext { get; set; } = new FormulasVBACodesContext();

    }
}
