/*
 * Bindable salesman row for scheme selection: each setter stores its value and raises a change
 * notice named after the property.
 */
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
   public class SalesmanForSchemes : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Backing fields are kept out of the debugger view; read them through the properties.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int _SalesmanId;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _SalesmanName;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private bool _IsSelected;

        [DataMember]
        public int SalesmanId
        {
            get { return _SalesmanId; }
            // The string passed must match the property name, or listeners bound to SalesmanId
            // will not refresh.
            set { _SalesmanId = value; OnPropertyChanged("SalesmanId"); }
        }

        [DataMember]
        public string SalesmanName
        {
            get { return _SalesmanName; }
            set { _SalesmanName = value; OnPropertyChanged("SalesmanName"); }
        }

        /// <summary>
        /// Notifies on every set, even when the value is the same, so any listener hears each
        /// assignment.
        /// </summary>
        [DataMember]
        public bool IsSelected
        {
            get { return _IsSelected; }
            set { _IsSelected = value; OnPropertyChanged("IsSelected"); }
        }

    }
}
