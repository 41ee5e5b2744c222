/*
 * Holds one member card series as a data contract: its card definition, registration code, start
 * and end series strings, card count, validity, audit and sync fields. CardSeriesValidation pairs
 * an AllowToAdd value with a ValidationMessage. Neither class does any checking. Nothing here ties
 * TotalCard to the span between StartSeries and EndSeries, so callers must keep those three values
 * consistent.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class MemberCardSeries
    {
        /// <summary>
        /// Backing fields are hidden from the debugger, so it shows only the properties. Binary
        /// serialization through [Serializable] writes these fields under their own names, not
        /// under the property names.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iCardDefId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iID;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _sCardName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _sCardCode;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _lStartSeries;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iNoOfCards;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _lEndSeries;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _strCardsIDs;

        [DataMember]
        public int CardDefinitionId
        {
            get { return _iCardDefId; }
            set { _iCardDefId = value; }
        }
        [DataMember]
        public int ID
        {
            get { return _iID; }
            set { _iID = value; }
        }
        [DataMember]
        public string CardName
        {
            get { return _sCardName; }
            set { _sCardName = value; }
        }
        /// <summary>
        /// RegistrationCode reads and writes _sCardCode. The data contract name comes from the
        /// property, so renaming the property changes the serialized name, while renaming the field
        /// does not.
        /// </summary>
        [DataMember]
        public string RegistrationCode
        {
            get { return _sCardCode; }
            set { _sCardCode = value; }
        }
        /// <summary>
        /// StartSeries and EndSeries are plain strings, so any ordering or counting across the
        /// series is done by the caller.
        /// </summary>
        [DataMember]
        public string StartSeries
        {
            get { return _lStartSeries; }
            set { _lStartSeries = value; }
        }

        /// <summary>
        /// TotalCard is stored in _iNoOfCards as given and is never computed from the series
        /// bounds.
        /// </summary>
        [DataMember]
        public int TotalCard
        {
            get { return _iNoOfCards; }
            set { _iNoOfCards = value; }
        }

        [DataMember]
        public string EndSeries
        {
            get { return _lEndSeries; }
            set { _lEndSeries = value; }
        }

        /// <summary>
        /// ValidTillInt and ValidTillStr are stored independently, so setting one never updates the
        /// other.
        /// </summary>
        [DataMember]
        public int ValidTillInt { get; set; }

        [DataMember]
        public string ValidTillStr { get; set; }

        [DataMember]
        public string CardsIDs
        {
            get { return _strCardsIDs; }
            set { _strCardsIDs = value; }
        }

        [DataMember]
        public int CreatedBy { get; set; }

        [DataMember]
        public int ModifiedBy { get; set; }

        /// <summary>
        /// CreatedDate, ModifiedDate and SyncReceivedDate are long while ValidTillInt is int, so
        /// moving a value between them needs a conversion.
        /// </summary>
        [DataMember]
        public long CreatedDate { get; set; }

        [DataMember]
        public long ModifiedDate { get; set; }

        [DataMember]
        public int LocationId { get; set; }

        [DataMember]
        public bool EditedFrom { get; set; }

        [DataMember]
        public int SourceId { get; set; }

        [DataMember]
        public long SyncReceivedDate { get; set; }

        [DataMember]
        public int EditingLocation { get; set; }

        [DataMember]
        public short Status { get; set; }
    }

    /// <summary>
    /// Carries the outcome of a series check, with AllowToAdd holding the decision and Reason the
    /// message; this class sets neither.
    /// </summary>
    [Serializable]
    [DataContract]
    public class CardSeriesValidation
    {
        [DataMember]
        public AllowToAdd AllowToAdd { get; set; }

        [DataMember]
        public ValidationMessage Reason { get; set; }
    }
}
