/*
 * Carries preference data for import or export as a serializable data contract, adding two lists
 * to what ImportExportBase holds: general preferences and outlet-wise preferences. Both setters
 * only store the list reference, with no change notification, and both lists stay null until
 * assigned.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class PreferencesImportExport : ImportExportBase
    {
        #region Private Members
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<Preferences> _prefsData;

        /// <summary>
        /// The outlet-wise list is kept apart from the general list above.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<Preferences> _prefsOutletWiseDataList;


        #endregion
        #region External Properties
        [DataMember]
        public List<Preferences> PrefsDataList
        {
            get
            {
                return _prefsData;
            }
            set
            {
                _prefsData = value;
            }
        }

        [DataMember]
        public List<Preferences> PrefsOutletWiseDataList
        {
            get
            {
                return _prefsOutletWiseDataList;
            }
            set {
                _prefsOutletWiseDataList = value;
            }
        }




        #endregion
    }
}
