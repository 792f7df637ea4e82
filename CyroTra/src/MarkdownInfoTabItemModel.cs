/*
 * Holds the header, title and content text for one tab and raises property-change notifications so
 * bound UI updates; SysInfoConfirmDlgWithTabsViewModel keeps these items in its TabItems
 * collection.
 */
namespace CyroTra
{
    public class MarkdownInfoTabItemModel : MyNotifyPropertyChanged
    {
        private string _header { get; set; }
        public string Header
        {
            get { return _header; }
            set
            {
                // Unlike Title and Content, Header has no equality check, so every assignment
                // notifies, even when the text is unchanged.
                _header = value;
                OnPropertyChanged("Header");
            }
        }

        private string _Title { get; set; }
        public string Title
        {
            get { return _Title; }
            set
            {
                // Returning on an equal value avoids a redundant change notification.
                if (_Title == value)
                    return;
                _Title = value;
                OnPropertyChanged("Title");
            }
        }

        private string _Content { get; set; }
        public string Content
        {
            get { return _Content; }
            set
            {
                if (_Content == value)
                    return;
                _Content = value;
                OnPropertyChanged("Content");
            }
        }
    }
}
