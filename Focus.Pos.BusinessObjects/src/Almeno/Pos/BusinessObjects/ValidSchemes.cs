/*
 * Serializable container of scheme lists, item schemes, scheme body rows and unit pairs, plus a
 * pre-order flag; it only stores and returns them, with no logic of its own.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [DataContract]
    [Serializable]
    public class ValidSchemes
    {
        /// <summary>
        /// Backing fields start null, so each list property returns null until a list is assigned;
        /// callers must check or assign before adding items.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private List<Schemes> _SchemesList;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private List<SchemesFreeItems> _FreeSchemesList;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private List<SchemesDiscountDef> _SchemeDiscntsList;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private List<ItemSchemes> _allValidSchemes;
        
        /// <summary>
        /// Setters store the given list reference as is, so changes made to that list afterwards
        /// show through this object too.
        /// </summary>
        [DataMember]
        public List<Schemes> SchemesList
        {
            get { return _SchemesList; }
            set { _SchemesList = value; }
        }

        [DataMember]
        public List<SchemesFreeItems> FreeSchemesList
        {
            get { return _FreeSchemesList; }
            set { _FreeSchemesList = value; }
        }
        
        [DataMember]
        public List<SchemesDiscountDef> SchemeDiscntsList
        {
            get { return _SchemeDiscntsList; }
            set { _SchemeDiscntsList = value; }
        }

        [DataMember]
        public List<ItemSchemes> AllValidSchemes
        {
            get { return _allValidSchemes; }
            set { _allValidSchemes = value; }
        }

        /// <summary>
        /// AllSchemesBodyDetails and the members below are auto-properties, so unlike the lists
        /// above they have no named backing field; they also start null.
        /// </summary>
        [DataMember]
        public List<Schemes_Body2> AllSchemesBodyDetails
        {
            get;
            set;
        }

        [DataMember]
        public List<CustUnitIdNamePair> AllUnitDetails { get; set; }

        /// <summary>
        /// PreOrderSchemes is false unless set.
        /// </summary>
        [DataMember]
        public bool PreOrderSchemes { get; set; }
    }
}
