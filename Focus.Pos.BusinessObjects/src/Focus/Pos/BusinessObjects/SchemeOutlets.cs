/*
 * Links a scheme id to an outlet id with a short status, as a data contract; values pass through
 * unchanged, and a new instance holds zero in each.
 */
using System;
using System.Runtime.Serialization;
using System.Diagnostics;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class SchemeOutlets
    {

        #region Members
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iSchemeId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iOutletId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _iStatusId;
        #endregion

        #region Properties
        [DataMember]
        public int SchemeId
        {
            get { return _iSchemeId; }
            set { _iSchemeId = value; }
        }

        [DataMember]
        public int OutletId
        {
            get { return _iOutletId; }
            set { _iOutletId = value; }
        }

        /// <summary>
        /// StatusId keeps the short range, -32768 to 32767, so a caller holding an int must cast
        /// it.
        /// </summary>
        [DataMember]
        public Int16 StatusId
        {
            get { return _iStatusId; }
            set { _iStatusId = value; }
        }
        #endregion
    }
}
