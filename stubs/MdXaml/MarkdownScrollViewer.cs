// Stand-in for MdXaml's MarkdownScrollViewer (the MdXaml package is not served here): a
// FlowDocumentScrollViewer whose Markdown text is rendered by Markdig.Wpf.
using System.Windows;
using System.Windows.Controls;

namespace MdXaml
{
    /// <summary>
    /// Renders Markdown into Document with Markdig.Wpf on each change; MarkdownStyleName is stored
    /// but never applied, whereas MdXaml styles output by it.
    /// </summary>
    public class MarkdownScrollViewer : FlowDocumentScrollViewer
    {
        public static readonly DependencyProperty MarkdownProperty = DependencyProperty.Register(
            "Markdown", typeof(string), typeof(MarkdownScrollViewer),
            new PropertyMetadata(null, (d, e) => ((MarkdownScrollViewer)d).Render()));

        public static readonly DependencyProperty MarkdownStyleNameProperty = DependencyProperty.Register(
            "MarkdownStyleName", typeof(string), typeof(MarkdownScrollViewer), new PropertyMetadata(null));

        public string Markdown { get => (string)GetValue(MarkdownProperty); set => SetValue(MarkdownProperty, value); }

        public string MarkdownStyleName { get => (string)GetValue(MarkdownStyleNameProperty); set => SetValue(MarkdownStyleNameProperty, value); }

        private void Render()
        {
            Document = Markdig.Wpf.Markdown.ToFlowDocument(Markdown ?? string.Empty);
        }
    }
}
