/*
 * A serializable shift record with an id, code, name, start time, end time and total hours; every
 * member except the id is a string.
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
    public class ShiftMaster
    {
        #region Members
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int _Id;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string _Code;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string _Name;

        /// <summary>
        /// The times and hours are strings, so nothing here parses them or checks that TotalHours
        /// matches the gap between StartTime and EndTime.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string _StartTime;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string _EndTime;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string _Hours;
        #endregion

        #region Properties
        [DataMember]
        public int ID { get { return _Id; } set { _Id = value; } }

        /// <summary>
        /// Contract names come from the properties, not the fields. _Name travels as ShiftName,
        /// _Code as ShiftCode and _Hours as TotalHours.
        /// </summary>
        [DataMember]
        public string ShiftName { get { return _Name; } set { _Name = value; } }

        [DataMember]
        public string ShiftCode { get { return _Code; } set { _Code = value; } }

        [DataMember]
        public string StartTime { get { return _StartTime; } set { _StartTime = value; } }

        [DataMember]
        public string EndTime { get { return _EndTime; } set { _EndTime = value; } }
        
        [DataMember]
        public string TotalHours { get { return _Hours; } set { _Hours = value; } }

        #endregion
    }
}
