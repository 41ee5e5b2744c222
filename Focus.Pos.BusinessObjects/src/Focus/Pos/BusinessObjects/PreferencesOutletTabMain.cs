/*
 * Bundles an outlet's preference tabs (accounts, general, print formats and member point
 * integration) with the outlet list, a tab flag and a few tax and tagging values into one
 * data-contract object. Every member is a plain store with no change notification, even though the
 * class derives from NotifyPropertyChangedBase. Each nested tab is kept by reference, so edits
 * made to a tab object obtained from a getter show through this object.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class PreferencesOutletTabMain:NotifyPropertyChangedBase
    {
        #region Private member Variables

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _outletId;

        /// <summary>
        /// OutletIds is a string kept alongside the int OutletId; nothing here parses it or ties it
        /// to OutletId or the Outlets list.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _outletids;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private PreferencesOutletAccountsTab _outletAccountsTab;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private PreferencesOutletGeneralTab _outletGeneralTab;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<Outlet> _outlets;

        /// <summary>
        /// Held as a short with no range check; its values are interpreted wherever the flag is
        /// read.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _outletTabFlag;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private PreferencesOutletPrintFormatsTab _outletPrintFormats;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private PreferencesOutletMemberPointIntegrationTab _OutletMemberPointIntegrationTab;
        #endregion
        [DataMember]
        public int OutletId
        {
            get { return _outletId; }
            set { _outletId = value; }
        }

        [DataMember]
        public string OutletIds
        {
            get { return _outletids; }
            set { _outletids = value; }
        }

        [DataMember]
        public PreferencesOutletAccountsTab OutletAccountsTab
        {
            get { return _outletAccountsTab; }
            set { _outletAccountsTab = value; }
        }
        [DataMember]
        public PreferencesOutletGeneralTab OutletGeneralTab
        {
            get { return _outletGeneralTab; }
            set { _outletGeneralTab = value; }
        }

        [DataMember]
        public List<Outlet> Outlets
        {
            get { return _outlets; }
            set { _outlets = value; }
        }

        [DataMember]
        public short OutletTabFlag
        {
            get { return _outletTabFlag; }
            set { _outletTabFlag = value; }
        }

        /// <summary>
        /// The print-format tab also carries its own OutletId, which this setter does not align
        /// with the OutletId here.
        /// </summary>
        [DataMember]
        public PreferencesOutletPrintFormatsTab OutletPrintFormatsTab
        {
            get { return _outletPrintFormats; }
            set { _outletPrintFormats = value; }
        }

        [DataMember]
        public PreferencesOutletMemberPointIntegrationTab OutletMemberPointIntegrationTab
        {
            get { return _OutletMemberPointIntegrationTab; }
            set { _OutletMemberPointIntegrationTab = value; }
        }

        /// <summary>
        /// These auto-properties read as 0 or null until something sets them.
        /// </summary>
        [DataMember]
        public int PlaceOfSupply { get; set; }

        [DataMember]
        public int Jurisdiction { get; set; }

        [DataMember]
        public int Taxable { get; set; }

        [DataMember]
        public string AccountTagName { get; set; }

        [DataMember]
        public string FATagTableName { get; set; }
    }
}
