/*
 * Shows the host's "what's new" Markdown in a MarkdownScrollViewer, picking one of two language
 * sections from a single file, and sets a copy tip in the app language. The constructor stores the
 * context, logger and INI access, applies the app language to the thread cultures and loads the
 * content at once. Mouse wheel events over the viewer are taken over and turned into single-line
 * scrolls.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using Serilog;
using System.Threading;
using System.Globalization;
using System.IO;
using CyroTra.ChatUI;

namespace CyroTra.Controls
{
    /// <summary>
    /// WhatsNew.xaml 的交互逻辑
    /// </summary>
    public partial class WhatsNewControl : UserControl
    {
        private ILogger _AppLogger;
        private IniOperations IniOp { get; set; }
        private AppBaseCtx AppCtx { get; set; }
        /// <summary>
        /// AppCtx is assigned before InitializeComponent, and InitWhatsNewMarkdownContent reads it,
        /// so this order must be kept.
        /// </summary>
        public WhatsNewControl(AppBaseCtx ctx, Serilog.ILogger applogger, IniOperations iniop)
        {
            this.AppCtx = ctx;
            this._AppLogger = applogger;
            this.IniOp = iniop;
            InitializeComponent();
            string curLang = AppCtx.AppLanguage;
            WPFCommon.ReloadLang(this, curLang);

            Thread.CurrentThread.CurrentCulture = new CultureInfo(curLang);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(curLang);

            InitWhatsNewMarkdownContent();
        }

        public void InitWhatsNewMarkdownContent()
        {
            try
            {
                // Only the exact tag "en-US" selects English. Any other language tag gets the
                // default section.
                bool isEn = AppCtx.AppLanguage == "en-US";
                string content = "";
                // Example: a host name of "demo" reads examples\whatsnew_demo.md under
                // UserProgramDataDir.
                string filePath = Path.Combine(AppCtx.UserProgramDataDir, $@"examples\whatsnew_{AppCtx.HostInfo.HostName}.md");
                string str = "No update content available.";
                if (File.Exists(filePath))
                {
                    content = File.ReadAllText(filePath);
                    if (!string.IsNullOrEmpty(content))
                    {
                        string splitStr = "<!--split-->";
                        string cnContent = content;
                        string enContent = "";
                        // Sections are separated by "<!--split-->". For example, "A<!--split-->B"
                        // shows B for en-US and A otherwise. Empty pieces are dropped, so
                        // "<!--split-->B" leaves one section, B, which is shown for every
                        // language.
                        var contents = content.Split(new string[] { splitStr }, StringSplitOptions.RemoveEmptyEntries);
                        if (contents.Length > 1)
                        {
                            cnContent = contents[0];
                            enContent = contents[1];
                        }
                        str = cnContent;
                        if (isEn && !string.IsNullOrEmpty(enContent))
                        {
                            str = enContent;
                        }
                    }
                }
                // When the file is missing or empty, the fixed English notice is shown instead.
                MarkdownScrollViewer.Markdown =  str;

                string tip = "选中文本直接拖拽到聊天框完成复制";
                if (isEn)
                {
                    tip = "Select text and drag it to the chat box to copy it.";
                }
                CopyTextTipTxb.Text = tip;
            }
            catch (System.Exception e)
            {
                // Any failure is logged. A failure before the assignments leaves the viewer and
                // the tip text unchanged.
                _AppLogger.Error(e, $"Read whatsnew_excel.md file failed.");
            }
        }

        private void MarkdownScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Marking the event handled stops the viewer's own scrolling. Each wheel event then
            // moves the scroll target by one line.
            e.Handled = true;
            try
            {
                var e2 = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                e2.RoutedEvent = Mouse.MouseWheelEvent;
                var parentScollViewer = WPFCommon.FindParentElement<ScrollViewer>(sender as System.Windows.DependencyObject);
                if (parentScollViewer == null)
                {
                    return;
                }
                // Common.GetScrollViewer is given the parent ScrollViewer that was found, and its
                // result is what gets scrolled.
                ScrollViewer scroll = Common.GetScrollViewer(parentScollViewer);
                if (scroll != null)
                {
                    // 检查事件的Delta值是正还是负，然后相应地滚动ScrollViewer
                    if (e.Delta > 0)
                    {
                        scroll.LineUp();  // 向上滚动一行
                    }
                    else
                    {
                        // A Delta of 0 also lands here and scrolls down.
                        scroll.LineDown();  // 向下滚动一行
                    }
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "MarkdownScrollViewer_PreviewMouseWheel failed.");
            }
        }
    }
}
