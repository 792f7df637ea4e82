/*
 * Holds the current WORKSTEP screen state and raises CurrentWorkStep only on a real change; it
 * starts at Loading, the enum's zero value.
 */
namespace CyroTra.UI
{
    public class SwitchWorkStepViewModel: MyNotifyPropertyChanged
    {
        private WORKSTEP _CurrentWorkStep { get; set; }
        public WORKSTEP CurrentWorkStep
        {
            get
            {
                return _CurrentWorkStep;
            }
            set
            {
                if (_CurrentWorkStep == value)
                    return;

                _CurrentWorkStep = value;
                OnPropertyChanged("CurrentWorkStep");
            }
        }
    }
}
