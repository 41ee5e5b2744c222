/*
 * Bindable weekday row with an id, name and selection flag; each setter stores its value and
 * raises a change notice.
 */
namespace Focus.Pos.BusinessObjects
{
    public class WeekDays: NotifyPropertyChangedBase
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int _dayid;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _day;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private bool _isSelected;

        public int ID
        {
            get { return _dayid; }
            // The notice names ID, the property, not the _dayid field, so bindings to ID refresh.
            set {_dayid = value;OnPropertyChanged("ID");}
        }
        public string Name
        {
            get { return _day; }
            set { _day = value; OnPropertyChanged("Name"); }
        }
        public bool IsSelected
        {
            get { return _isSelected; }
            // Raised on every assignment, whether or not the value changes.
            set { _isSelected = value; OnPropertyChanged("IsSelected"); }
        }

    }
}
