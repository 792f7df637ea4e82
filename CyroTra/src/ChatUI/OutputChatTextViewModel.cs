/*
 * Carries the state a chat output bubble binds to: the message text and reasoning text, the
 * message and parent ids, the function-call buttons, export and favorites flags, HTML content,
 * images and code blocks. Properties the view watches go through setters that return early on an
 * equal value and otherwise call OnPropertyChanged. The rest are plain auto-properties, so
 * replacing them after binding is not announced. The button collection, code block list and
 * formula context start as fresh instances for each object, while ImageList starts null.
 */
using CyroTra.Controls;


namespace CyroTra.ChatUI
{
    public class OutputChatTextViewModel : MyNotifyPropertyChanged
    {
        // 依赖于具体的平台
        public ChatServiceProvider ChatSrvProvider { get; set;}

        #region Properity
        /// <summary>
        /// These are private backing stores for ChatText and Intact. They start as null and false.
        /// </summary>
        private string _ChatText { get; set; }
        private bool _Intact { get; set; }
        public string ParentMessageId { get; set; }
        public string MessageId { get; set; }

        public string ReasoningContent
        {
            get => _ReasoningContent;
            set
            {
                if (_ReasoningContent == value) return;

                _ReasoningContent = value;
                OnPropertyChanged(nameof(ReasoningContent));
            }
        }

        /// <summary>
        /// This store starts as an empty string rather than null, so a bound view shows nothing
        /// until reasoning text is assigned. Its position after the property that uses it has no
        /// effect in C#.
        /// </summary>
        private string _ReasoningContent { get; set; } = "";

        public string ChatText
        {
            get => _ChatText;
            set
            {
                if (_ChatText == value) return;

                _ChatText = value;
                OnPropertyChanged(nameof(ChatText));
            }
        }

        public bool Intact
        {
            get => _Intact;
            set
            {
                if (_Intact == value) return;

                _Intact = value;
                OnPropertyChanged(nameof(Intact));
            }
        }

        /// <summary>
        /// The default is "UserTools". Because strings compare by value, assigning "UserTools"
        /// again raises no notification.
        /// </summary>
        private string _ToolPanelTypeName { get; set; } = "UserTools";
        public string ToolPanelTypeName
        {
            get => _ToolPanelTypeName;
            set
            {
                if (_ToolPanelTypeName == value) return;
                _ToolPanelTypeName = value;
                OnPropertyChanged(nameof(ToolPanelTypeName));
            }
        }

        public MessageType AlertMsgType { get; set; }

        /// <summary>
        /// Adding or removing buttons is reported through the collection itself. Assigning a whole
        /// new collection through this setter raises no property change.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<FunctionCallButtonViewModel> FunctionCallButtonList { get; set; } = new System.Collections.ObjectModel.ObservableCollection<FunctionCallButtonViewModel>();


        // 导出功能
        public string ExportToHostBtnText
        {
			set
            {
                if (_ExportToHostBtnText == value) return;
                _ExportToHostBtnText = value;
                OnPropertyChanged(nameof(ExportToHostBtnText));
            }
            get => _ExportToHostBtnText;
        }
        /// <summary>
        /// The default caption is read from the resources each time an instance is constructed.
        /// </summary>
        private string _ExportToHostBtnText { get; set; } = CyroTra.Properties.Resources.ExportToLeft;
        
        public System.Windows.Visibility ExportToHostBtnVisible 
        { 
            set
            {
                if(_ExportToHostBtnVisible != value)
                {
                    _ExportToHostBtnVisible= value;
                    OnPropertyChanged(nameof(ExportToHostBtnVisible));
                }
            } 
            get=> _ExportToHostBtnVisible;
        }
        /// <summary>
        /// The default is Collapsed, so the export button stays hidden until a caller sets it to
        /// Visible.
        /// </summary>
        private System.Windows.Visibility _ExportToHostBtnVisible { get; set; } = System.Windows.Visibility.Collapsed;

        // 公式快照
        public FormulasVBACodesContext FormulasVBACodesContext { get; set;} = new FormulasVBACodesContext() ;

        // 加入收藏
        public bool CanAddToFavorites
        {
            get => _CanAddToFavorites;
            set
            {
                // Unlike the other setters, this one delegates the compare-and-notify step to the
                // base SetField.
                SetField(ref _CanAddToFavorites, value);
            }
        }
        private bool _CanAddToFavorites;

        private bool _HasHtmlContent { get; set; }
        public bool HasHtmlContent 
        { 
            get=>_HasHtmlContent; 
            set
            {
                if(_HasHtmlContent==value) return;
                _HasHtmlContent = value;
                OnPropertyChanged(nameof(HasHtmlContent));
            }
        }
        private string _HtmlContent { get; set; } = "";
        public string HtmlContent
        {
            get => _HtmlContent;
            set
            {
                if (_HtmlContent == value) return;
                _HtmlContent = value;
                OnPropertyChanged(nameof(HtmlContent));
            }
        }

        /// <summary>
        /// This list has no initializer and stays null until assigned, so readers must check for
        /// null.
        /// </summary>
        public System.Collections.Generic.List<string> ImageList { get; set; }

        /// <summary>
        /// This list starts empty, so code can add blocks without creating it first.
        /// </summary>
        public System.Collections.Generic.List<CodeBlockModel> CodeBlocks { get; set;} = new System.Collections.Generic.List<CodeBlockModel>();

        public System.Windows.Input.ICommand EditRechatCommand { get; set; }

        #endregion


    }
}
