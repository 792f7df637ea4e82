/*
 * Keeps chat panel page state for binding. HasChatingContent notifies only when its value actually
 * changes.
 */
using System.Collections.ObjectModel;
using System.Windows;

namespace CyroTra.UI
{
    public class FormulasChatingPanelPageViewModel : MyNotifyPropertyChanged
    {
        private bool _HasChatingContent { get; set; }

        public bool HasChatingContent
        {
            set
            {
                if (_HasChatingContent != value)
                {
                    _HasChatingContent = value;
                    OnPropertyChanged("HasChatingContent");
                }
            }

            get
            {
                return _HasChatingContent;
            }
        }

        /// <summary>
        /// Defaults to 4096 * 32 = 131072 characters; the setter raises no change notification, so
        /// bound views are not told about a new limit.
        /// </summary>
        private int _InputTextMaxLength { get; set; } = 4096 * 32;
        public int InputTextMaxLength
        {
            get
            {
                return _InputTextMaxLength;

            }
            set
            {
                if (_InputTextMaxLength != value)
                {
                    _InputTextMaxLength = value;
                }
            }
        }


        /// <summary>
        /// Created once per instance; items added to it or removed from it are reported through the
        /// collection's own change events.
        /// </summary>
        public ObservableCollection<OutputListItemViewModel> OutputListItemVM = new ObservableCollection<OutputListItemViewModel>();
    }
}
