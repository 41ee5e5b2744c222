/*
 * Packages member-points data into one serializable object: lists of definitions, acquired points,
 * redemptions, balances, opening balances and extra member details, plus a master string and three
 * maximum-id values. Each property simply reads or writes its own storage and nothing validates or
 * links the lists to each other. A new instance therefore holds null lists until a caller assigns
 * them, so callers must assign a list before adding to it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Diagnostics;


namespace Focus.Pos.BusinessObjects
{
    [System.Serializable]
    [DataContract]
    public class MemberPointsImportExport : ImportExportBase
    {
        /// <summary>
        /// Backing fields are hidden from the debugger so only the properties appear when
        /// inspecting an instance; each starts null.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<MemberPointsDefinition> _lstMemberPoints;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<MemberPointsAcquired> _lstMemberPointsAcquired;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<MemberPointsRedemption> _lstMemberPointsRedemption;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<MemberPointsBalance> _lstMemberPointsBal;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<MemberPointsOpeningBal> _lstMemberPointsOpenBal;
       
        /// <summary>
        /// The list is stored by reference, so a caller that keeps the list it assigned will see
        /// later changes made through this property.
        /// </summary>
        [DataMember]
        public List<MemberPointsBalance> MemberPointsBalanceList
        {
            get { return _lstMemberPointsBal; }
            set { _lstMemberPointsBal = value; }
        }

        [DataMember]
        public List<MemberPointsRedemption> MemberPointsRedemptionList
        {
            get { return _lstMemberPointsRedemption; }
            set { _lstMemberPointsRedemption = value; }
        }

        [DataMember]
        public List<MemberPointsAcquired> MemberPointsAcquiredList
        {
            get { return _lstMemberPointsAcquired; }
            set { _lstMemberPointsAcquired = value; }
        }

        [DataMember]
        public List<MemberPointsDefinition> MemberPointsDefinitionList
        {
            get { return _lstMemberPoints; }
            set { _lstMemberPoints = value; }
        }

        /// <summary>
        /// A free-form string carried alongside the lists; nothing in this class reads or parses
        /// it.
        /// </summary>
        [DataMember]
        public string MasterFromMemberPoints { get; set; }

        [DataMember]
        public List<MemberPointsOpeningBal> MemberPointsOpenBalList
        {
            get { return _lstMemberPointsOpenBal; }
            set { _lstMemberPointsOpenBal = value; }
        }

        /// <summary>
        /// The acquired and redemption maximum ids are int, while MemberPointsOpeningBalMAXId below
        /// is Int64, so moving that value into an int needs a narrowing cast.
        /// </summary>
        [DataMember]
        public int MemberPointsAcquiredMAXId { get; set; }

        [DataMember]
        public int MemberPointsRdemptionMAXId { get; set; }

        [DataMember]
        public Int64 MemberPointsOpeningBalMAXId { get; set; }

        /// <summary>
        /// Unlike the other lists this one is an auto-property, so it has no named backing field to
        /// inspect.
        /// </summary>
        [DataMember]
        public List<MemberExtraDetails> MemberExtraDetailsList { get; set; }
    }
}
