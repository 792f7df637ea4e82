/*
 * Groups writing-square items under one category; only the title notifies on change, while
 * CategoryId and the item collection are plain properties that raise nothing when replaced.
 */
using CyroTra.UI;
using System.Collections.ObjectModel;

namespace CyroTra.UI
{
    public class WritingSquareData : MyNotifyPropertyChanged
    {
        public ObservableCollection<WritingSquareItem> WritingSquareItems { get; set; } = new ObservableCollection<WritingSquareItem>();

        private string _categoryTitle;
        public string CategoryTitle
        {
            get { return _categoryTitle; }
            set
            {
                if (_categoryTitle != value)
                {
                    _categoryTitle = value;
                    OnPropertyChanged(nameof(CategoryTitle));
                }
            }
        }
        /// <summary>
        /// Plain auto-property, so an ID change raises no PropertyChanged.
        /// </summary>
        public int CategoryId
        {
            get;
            set;
        }
    }
}
