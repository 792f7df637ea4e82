using System.Windows.Media;

namespace CyroTra.Pages
{
    /// <summary>
    /// One row of FastLayoutPageV2's style list. Index is the rule's position in the template's
    /// StyleRules; the list is rebuilt after every change, so the rows raise no notifications.
    /// Bold, Italic and Underline hold the FontWeight, FontStyle and TextDecorations names the
    /// row's TextBlock binds to ("" for none).
    /// </summary>
    public class FastLayoutItemV2
    {
        public int Index { get; set; }
        public string Text { get; set; }
        public FontFamily FontFamily { get; set; }
        public double FontSize { get; set; }
        public Brush TextColor { get; set; }
        public string Bold { get; set; }
        public string Italic { get; set; }
        public string Underline { get; set; }
        public string ScopeText { get; set; }
        public bool CanDelete { get; set; }
    }
}
