/*
 * Plain data item pairing a combo box entry's text with its selection flag.
 */
namespace CyroTra.DocLayouts
{
    public class CharacterComboBoxItem
    {
        public string Text { get; set; }
        public bool IsSelected { get; set; }
    }
}
