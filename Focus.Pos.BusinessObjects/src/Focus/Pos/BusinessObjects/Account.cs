/*
 * Account reference data: id, name, a filter condition string, and the account type's id and name.
 * Each public property reads and writes its private field directly with no checks or defaults, so
 * a new Account has Id 0, AccountTypId 0 and null strings until they are set.
 */
#region Using Directives
using System.Runtime.Serialization;
using System.Diagnostics;
# endregion

namespace Focus.Pos.BusinessObjects
{
    // Description: Account Struct.

    public class Account
    {
        /// <summary>
        /// Backing fields are hidden from the debugger so watch windows show only the properties,
        /// which hold the same values.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _ID;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _Name;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _sFilter;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _accountTypId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _accountTypName;


        #region	Display Variables

        /// <summary>
        /// Each property carries DataMemberAttribute, marking it for data contract serialization.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Id
        {
            get
            {
                return this._ID;
            }
            set
            {
                this._ID = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Name
        {
            get
            {
                return this._Name;
            }
            set
            {
                this._Name = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FilterCondition
        {
            get
            {
                return this._sFilter;
            }
            set
            {
                this._sFilter = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int AccountTypId
        {
            get
            {
                return this._accountTypId;
            }
            set
            {
                this._accountTypId = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AccountTypeName
        {
            get
            {
                return this._accountTypName;
            }
            set
            {
                this._accountTypName = value;
            }
        }
        #endregion
    }
}
