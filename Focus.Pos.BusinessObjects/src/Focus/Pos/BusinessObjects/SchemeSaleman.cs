/*
 * Links a scheme id to a salesman id with a short status, in the same shape as the outlet and
 * member-type link records.
 */
using System;
using System.Runtime.Serialization;
using System.Diagnostics;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class SchemeSaleman
    {
        #region Members
        /// <summary>
        /// All three members default to zero, so an unset SchemeId reads as 0 rather than as
        /// missing.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iSchemeId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iSalesmanId;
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
        public int SalesmanId
        {
            get { return _iSalesmanId; }
            set { _iSalesmanId = value; }
        }

        [DataMember]
        public Int16 StatusId
        {
            get { return _iStatusId; }
            set { _iStatusId = value; }
        }
        #endregion
    }
}
