/*
 * Bindable member-type row for scheme screens: each setter stores the value and then raises a
 * change notice carrying the property name.
 */
namespace Focus.Pos.BusinessObjects
{
   public class MemberTypeForSchemes : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Backing fields are hidden from the debugger, so only the properties show there.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int _MemberTypeId;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _MemberTypeName;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private bool _IsSelected;

        public int MemberTypeId
        {
            get { return _MemberTypeId; }
            // Notifies on every assignment, even with the same value; the name string must match
            // the property for bindings to refresh.
            set { _MemberTypeId = value; OnPropertyChanged("MemberTypeId"); }
        }
        public string MemberTypeName
        {
            get { return _MemberTypeName; }
            set { _MemberTypeName = value; OnPropertyChanged("MemberTypeName"); }
        }
        /// <summary>
        /// Checked state for this member type in a selection list.
        /// </summary>
        public bool IsSelected
        {
            get { return _IsSelected; }
            set { _IsSelected = value; OnPropertyChanged("IsSelected"); }
        }

    }
}
