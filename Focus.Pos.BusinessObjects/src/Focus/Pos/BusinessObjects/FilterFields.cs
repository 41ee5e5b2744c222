/*
 * Describes one field that can be filtered on: its name, numeric ids and caption, and optionally
 * an external table with value and display members. The class derives from
 * NotifyPropertyChangedBase, yet no setter here calls OnPropertyChanged, so setting a property
 * sends no change notification. Every property passes straight through to a backing field that is
 * hidden from the debugger.
 */
using Focus.Pos.BusinessObjects;
using System;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class FilterFields : NotifyPropertyChangedBase
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string sFieldName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int iFieldId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string sCaption;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int iDataTypeId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string sExternalTableName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string sExternalValueMember;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string sExternalDisplayMember;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool bIsDefault;

        [DataMember]
        public string FieldName
        {
            get { return sFieldName; }
            set { sFieldName = value; }
        }

        [DataMember]
        public int FieldId
        {
            get { return iFieldId; }
            set { iFieldId = value; }
        }

        [DataMember]
        public string Caption
        {
            get { return sCaption; }
            set { sCaption = value; }
        }

        /// <summary>
        /// DataTypeId is a bare int, and this class gives its values no meaning.
        /// </summary>
        [DataMember]
        public int DataTypeId
        {
            get { return iDataTypeId; }
            set { iDataTypeId = value; }
        }

        /// <summary>
        /// The three External strings are independent and null until set, and nothing checks that
        /// they are supplied together.
        /// </summary>
        [DataMember]
        public string ExternalTableName
        {
            get { return sExternalTableName; }
            set { sExternalTableName = value; }
        }

        [DataMember]
        public string ExternalValueMember
        {
            get { return sExternalValueMember; }
            set { sExternalValueMember = value; }
        }

        [DataMember]
        public string ExternalDisplayMember
        {
            get { return sExternalDisplayMember; }
            set { sExternalDisplayMember = value; }
        }

        /// <summary>
        /// IsDefault is stored per instance, and nothing here keeps it unique across a set of
        /// fields.
        /// </summary>
        [DataMember]
        public bool IsDefault
        {
            get { return bIsDefault; }
            set { bIsDefault = value; }
        }
    }
}
