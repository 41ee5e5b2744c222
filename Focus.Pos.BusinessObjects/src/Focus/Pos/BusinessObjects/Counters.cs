/*
 * A serializable data contract for one counter: an int Id, a Name, string GlobalCounterId and
 * GlobalOutletId values, and a FilterCondition string. Each property only reads or writes its own
 * private field.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable, DataContract]
    public class Counters
    {
        /// <summary>
        /// These fields are hidden from debugger variable windows, and their values appear under
        /// the properties instead.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int _Id;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _Name;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _CounterId;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _OutletId;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _FilterCondition;

        [DataMember]
        public int Id
        {
            get
            {
                return _Id;
            }
            set
            {
                _Id = value;
            }
        }

        [DataMember]
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }

        /// <summary>
        /// The contract name GlobalCounterId comes from the property, while the backing field is
        /// _CounterId. Renaming the property changes what is serialized.
        /// </summary>
        [DataMember]
        public string GlobalCounterId
        {
            get
            {
                return _CounterId;
            }
            set
            {
                _CounterId = value;
            }
        }

        /// <summary>
        /// This is a string, unlike the int OutletId on CommonPos, so the two values are not
        /// interchangeable without conversion.
        /// </summary>
        [DataMember]
        public string GlobalOutletId
        {
            get
            {
                return _OutletId;
            }
            set
            {
                _OutletId = value;
            }
        }

        [DataMember]
        public string FilterCondition
        {
            get
            {
                return _FilterCondition;
            }
            set
            {
                _FilterCondition = value;
            }
        }

    }
}
