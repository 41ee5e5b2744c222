/*
 * Holds one employee type as a serializable data-contract object with a short ID, a name, code and
 * alias, and an int FocusID. Every setter stores the value and then calls the inherited
 * OnPropertyChanged with the property's name. It does not check whether the value changed, so
 * assigning the same value still notifies listeners.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class EmployeeTypes : NotifyPropertyChangedBase
    {

        public EmployeeTypes()
        {

        }

        #region Public Properties

        /// <summary>
        /// Typed short, so IDs above 32767 cannot be held; FocusID, by contrast, is an int.
        /// </summary>
        [DataMember]
        public short ID
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
                OnPropertyChanged("ID");
            }
        }

        [DataMember]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        [DataMember]
        public string Code
        {
            get
            {
                return _code;
            }
            set
            {
                _code = value;
                OnPropertyChanged("Code");
            }
        }

        [DataMember]
        public string Alias
        {
            get
            {
                return _alias;
            }
            set
            {
                _alias = value;
                OnPropertyChanged("Alias");
            }
        }

        [DataMember]
        public int FocusID
        {
            get
            {
                return _focusid;
            }
            set
            {
                _focusid = value;
                OnPropertyChanged("FocusID");
            }


        }

        #endregion

        #region Member Variables
        /// <summary>
        /// Backing fields hidden from debugger variable windows; inside this class each one changes
        /// only through its notifying property.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _id;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _name;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _code;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _alias;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _focusid;



        #endregion
    }
}
