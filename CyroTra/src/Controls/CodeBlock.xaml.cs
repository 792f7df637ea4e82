/*
 * Shows a piece of code as a Markdown fenced block inside MarkdownScrollViewer, with a title, an
 * optional run button and a copy button. Changing CodeText or CodeLanguage rebuilds the whole
 * Markdown string from the current values of both properties, so the language tag and the body
 * always match. Clicking run raises the bubbling RunClicked event. Clicking copy puts CodeText on
 * the clipboard and shows a temporary "copied" state on the button.
 */
using System.CodeDom.Compiler;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace CyroTra.Controls
{
    /// <summary>
    /// 用户控件 CodeBlock
    /// </summary>
    public partial class CodeBlock : UserControl
    {
        #region Public 属性

        /// <summary>
        /// 代码语言枚举
        /// </summary>
        public EnumCodeLanguage CodeLanguage
        {
            get { return (EnumCodeLanguage)GetValue(CodeLanguageProperty); }
            set { SetValue(CodeLanguageProperty, value); }
        }

        /// <summary>
        /// 代码文字内容
        /// </summary>
        public string CodeText
        {
            get { return (string)GetValue(CodeTextProperty); }
            set { SetValue(CodeTextProperty, value); }
        }

        /// <summary>
        /// 标题文字
        /// </summary>
        public string TitleText
        {
            get { return (string)GetValue(TitleTextProperty); }
            set { SetValue(TitleTextProperty, value); }
        }

        /// <summary>
        /// 执行按钮是否可见
        /// </summary>
        public Visibility RunButtonVisible
        {
            get { return (Visibility)GetValue(RunButtonVisibleProperty); }
            set { SetValue(RunButtonVisibleProperty, value); }
        }

        /// <summary>
        /// 执行按钮是否可用
        /// </summary>
        public bool RunButtonEnabled
        {
            get { return (bool)GetValue(RunButtonEnabledProperty); }
            set { SetValue(RunButtonEnabledProperty, value); }
        }

        /// <summary>
        /// 执行按钮被点击
        /// </summary>
        public event RoutedEventHandler RunClicked
        {
            add { AddHandler(RunClickedEvent, value); }
            remove { RemoveHandler(RunClickedEvent, value); }
        }

        #endregion Public 属性

        #region Public 字段

        public static readonly DependencyProperty TitleTextProperty =
            DependencyProperty.Register("TitleText", typeof(string), typeof(CodeBlock),
                new PropertyMetadata("Code Title"));

        /// <summary>
        /// Defaults to Collapsed, so the run button stays hidden until a consumer opts in.
        /// </summary>
        public static readonly DependencyProperty RunButtonVisibleProperty =
            DependencyProperty.Register("RunButtonVisible", typeof(Visibility), typeof(CodeBlock),
                new PropertyMetadata(Visibility.Collapsed));

        public static readonly DependencyProperty RunButtonEnabledProperty =
                  DependencyProperty.Register("RunButtonEnabled", typeof(bool), typeof(CodeBlock),
                      new PropertyMetadata(true));

        /// <summary>
        /// CodeLanguage and CodeText share one change callback, because either value alters the
        /// generated fence. The callback does not fire for the defaults (Html and ""), so nothing
        /// is written to the viewer until one of them is set.
        /// </summary>
        public static readonly DependencyProperty CodeLanguageProperty =
            DependencyProperty.Register("CodeLanguage", typeof(EnumCodeLanguage), typeof(CodeBlock),
                new PropertyMetadata(EnumCodeLanguage.Html, OnCodeContentChanged));

        public static readonly DependencyProperty CodeTextProperty =
            DependencyProperty.Register("CodeText", typeof(string), typeof(CodeBlock),
                new PropertyMetadata("", OnCodeContentChanged));

        /// <summary>
        /// Bubble routing lets an ancestor element handle RunClicked without subscribing on this
        /// control directly.
        /// </summary>
        public static readonly RoutedEvent RunClickedEvent =
            EventManager.RegisterRoutedEvent("RunClicked", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(CodeBlock));

        #endregion Public 字段

        #region Private 方法

        /// <summary>
        /// Reads both properties from the control rather than from e.NewValue, since the output
        /// needs the language and the text together.
        /// </summary>
        private static void OnCodeContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is CodeBlock control))
            {
                return;
            }

            // 处理代码内容
            string processedContent = control.ProcessCodeContent(control.CodeText, control.CodeLanguage);
            control.MarkdownScrollViewer.Markdown = processedContent;
        }

        /// <summary>
        /// For example, Html with the text "&lt;p&gt;" gives "```html", a newline, "&lt;p&gt;", a
        /// newline and "```". The enum name is lowercased to form the fence's language tag.
        /// </summary>
        private string ProcessCodeContent(string rawText, EnumCodeLanguage language)
        {
            // 返回一个 Markdown 代码块格式
            return $"```{language.ToString().ToLower()}\n{rawText}\n```";
        }

        #endregion Private 方法

        #region Public 构造函数

        public CodeBlock()
        {
            InitializeComponent();
        }

        #endregion Public 构造函数

        #region Private 事件处理

        private void RunButton_Click(object sender, RoutedEventArgs e)
        {
            // Uses this control as the event source, so handlers see the CodeBlock rather than the
            // inner button.
            RaiseEvent(new RoutedEventArgs(RunClickedEvent, this));
        }

        private void CopyButton_Click(object sender, RoutedEventArgs e)
        {
            // The copy happens before the sender check, so it still takes place when the sender is
            // not a Button; only the visual feedback is skipped.
            Clipboard.SetText(CodeText);

            if (!(sender is Button btn))
            {
                return;
            }

            // Disabling the button blocks repeated clicks during the 4000 ms feedback window.
            btn.IsEnabled = false;
            btn.Content = Resources["Copied"];

            Task.Delay(4000).ContinueWith(t =>
            {
                // The continuation may run off the UI thread, so the button changes are marshalled
                // back through the control's Dispatcher.
                Dispatcher.Invoke(() =>
                {
                    btn.Content = Resources["Copy"];
                    btn.IsEnabled = true;
                });
            });
        }

        #endregion Private 事件处理
    }
}
