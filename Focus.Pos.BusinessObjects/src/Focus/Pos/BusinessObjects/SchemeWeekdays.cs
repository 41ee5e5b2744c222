/*
 * A plain serializable record that pairs a scheme id with a weekday id and a status. Each property
 * reads and writes its private field directly, with no change notification.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;
namespace Focus.Pos.BusinessObjects
{
    #region Namespaces

    #endregion

    [Serializable]
    [DataContract]
    public class SchemeWeekdays
    {
        #region Members

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int _iSchemeId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int _iWeekdayId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        short _iStatusId;
        #endregion

        #region Properties
        /// <summary>
        /// WeekdayId is a bare int with no range check, so any value the sender supplies is kept as
        /// given.
        /// </summary>
        [DataMember]
        public int SchemeId { get { return _iSchemeId; } set { _iSchemeId = value; } }

        [DataMember]
        public int WeekdayId { get { return _iWeekdayId; } set { _iWeekdayId = value; } }

        [DataMember]
        public short StatusId { get { return _iStatusId; } set { _iStatusId = value; } }
        #endregion
    }
}
