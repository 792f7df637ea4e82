/*
 * Copy and export buttons for an assistant answer card. Both click handlers go through
 * CopyRenderedAnswerToClipboard, which reads the OutputChatTextViewModel bound to the clicked
 * button. If the answer is a single fenced code block, it copies the text inside the fences as
 * plain text. Otherwise it copies the rendered Markdown in the card's MarkdownScrollViewer by
 * running the SelectAll and Copy commands. Export runs only after that copy succeeds, and it
 * passes the raw chat text to the host's office service. The copy button swaps itself for a
 * "copied" tip for three seconds.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Threading.Tasks;
using System.Threading;
using MdXaml;

namespace CyroTra.ChatUI
{
    /// <summary>
    /// AssistantDefaultCard.xaml 的交互逻辑
    /// </summary>
    public partial class AssistantDefaultCard : UserControl
    {
        
        /// <summary>
        /// Created in the constructor with this control and held for the control's lifetime.
        /// </summary>
        private readonly FontStyleAwareControl _FontStyleAwareControl;
        public AssistantDefaultCard()
        {
            InitializeComponent();
            _FontStyleAwareControl = new FontStyleAwareControl(this);
        }

        private void Export2Host_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button == null)
            {
                return;
            }
            OutputChatTextViewModel item = button.DataContext as OutputChatTextViewModel;
            if (item == null)
            {
                return;
            }
            var chatSvrPd = item.ChatSrvProvider;
            if (chatSvrPd == null)
            {
                return;
            }

            // Export depends on a successful copy, so every path that returns false also skips the
            // export: no view model, empty text, no enclosing ListBoxItem, or no viewer.
            if (!CopyRenderedAnswerToClipboard(sender))
            {
                return;
            }
            // The null-conditional calls mean a provider without an app service or office service
            // still copies to the clipboard but exports nothing. The export receives item.ChatText
            // untrimmed, not the stripped code text.
            chatSvrPd.AppServicePv?.OfficeService?.ExportContentToHost(item.ChatText);
        }

        private void CopyBtn_Click(object sender, RoutedEventArgs e)
        {
            Button btn;
            try
            {
                btn = sender as Button;
                if (btn == null)
                {
                    return;
                }
                if (!CopyRenderedAnswerToClipboard(sender))
                {
                    return;
                }
                // Hidden, unlike Collapsed, keeps the button's layout space while the tip is
                // shown.
                btn.Visibility = Visibility.Hidden;
                this.CopiedTip.Visibility = Visibility.Visible;
                // The continuation runs after 3000 ms off the UI thread, so the restore goes
                // through the Dispatcher. Exceptions raised there are not caught by the
                // surrounding try.
                Task.Delay(3000).ContinueWith((r) =>
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        btn.Visibility = Visibility.Visible;
                        this.CopiedTip.Visibility = Visibility.Collapsed;
                    });
                });
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// 如：复制瀑布流渲染结果：if (!CopyRenderedAnswerToClipboard(sender))
        /// </summary>
        /// <param name="sender"></param>
        /// <returns></returns>
        private bool CopyRenderedAnswerToClipboard(object sender)
        {
            bool result = false;
            try
            {
                var button = sender as Button;
                OutputChatTextViewModel item = button.DataContext as OutputChatTextViewModel;
                if (item == null)
                {
                    return result;
                }
                if (string.IsNullOrEmpty(item.ChatText))
                {
                    return result;
                }
                string txt = item.ChatText.Trim();
                string mdFlag = "```";
                // When the whole trimmed answer is one fenced block, only the lines between the
                // opening and closing fences are copied, as plain text. Example:
                // "```python\nprint(1)\n```" has newlines at indexes 9 and 18, so Substring(10, 8)
                // yields "print(1)".
                if (txt.StartsWith(mdFlag) && txt.EndsWith(mdFlag))
                {
                    int firstNewlineIndex = txt.IndexOf('\n');
                    int lastNewlineIndex = txt.LastIndexOf('\n');
                    txt = txt.Substring(firstNewlineIndex + 1, lastNewlineIndex - firstNewlineIndex - 1);
                    Clipboard.SetText(txt);
                    return true;
                }

                // 查找item所属的ListBoxItem
                var parentListBoxItem = WPFCommon.FindParentElement<ListBoxItem>(button);
                if (parentListBoxItem == null)
                {
                    return result;
                }
                // 查找item中的可滚动文本框
                var richTextMd = Common.FindVisualChild<MarkdownScrollViewer>(parentListBoxItem);
                if (richTextMd == null)
                {
                    return result;
                }
                // The clipboard is cleared before either copy path, so no earlier clipboard
                // content is left behind.
                Clipboard.Clear();
                // When the rendered viewer is visible, its FlowDocument is copied with its
                // formatting. When the viewer is hidden, the raw Markdown text is copied instead.
                if (richTextMd.Visibility == Visibility.Visible)
                {
                    richTextMd.Focus();
                    Keyboard.Focus(richTextMd);
                    SimulateSelectAll(richTextMd.Document);
                }
                else
                {
                    Clipboard.SetText(item.ChatText);
                }
                // True is reported once the copy has been issued. The outcome of the Copy command
                // itself is not checked.
                result = true;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"copy rendered answer to clipboard failed:{ex.StackTrace}");
                return result;
            }
            return result;
        }

        /// <summary>
        /// Selects the whole document and then runs the Copy command on it. The UI thread pauses
        /// for 50 ms between the two commands.
        /// </summary>
        private void SimulateSelectAll(FlowDocument textBox)
        {
            ApplicationCommands.SelectAll.Execute(null, textBox);
            Thread.Sleep(50);
            ApplicationCommands.Copy?.Execute(null, textBox);
        }

        private void MarkdownScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            WPFCommon.MarkdownScrollViewer_PreviewMouseWheel(sender, e);
        }
    }
}
