/*
 * Carries QR code preferences as a data contract: a key/value string pair, an empty header object,
 * per-outlet body rows held in two separate collections, and lists of extra header fields and QR
 * code definitions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;


namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class PreferencesQRCodeSettingsTab
    {
        [DataMember]
        public string PrefKey { get; set; }
        [DataMember]
        public string PrefValue { get; set; }
        [DataMember]
        public PreferencesQRCodeSettingHeader QRCodeSettingHeader { get; set; }
        /// <summary>
        /// The ObservableCollection raises events as rows change, unlike the plain List of the same
        /// row type below. The two are not kept in step.
        /// </summary>
        [DataMember]
        public ObservableCollection<PreferencesQRCodeSettingBody> QRCodeSettingBody { get; set; }

        [DataMember]
        public List<PreferencesQRCodeSettingBody> QRCodeSettingBodyLoggedInOutlet { get; set; }
        [DataMember]
        public List<HeaderExtraFields> HeaderExtraFieldList { get; set; }

        [DataMember]
        public List<POSQRCodeDefinitionHeader> POSQRCodeDefinitionList { get; set; }
    }

    /// <summary>
    /// The class declares no members, so it serializes as an empty element.
    /// </summary>
    [Serializable]
    [DataContract]
    public class PreferencesQRCodeSettingHeader
    {

    }
    
    [Serializable]
    [DataContract]
    public class PreferencesQRCodeSettingBody
    {
        /// <summary>
        /// Each id is stored beside its name. Nothing here checks that a name matches its id.
        /// </summary>
        [DataMember]
        public int OutletId { get; set; }
        [DataMember]
        public string OutletName { get; set; }
        [DataMember]
        public int TemplateId { get; set; }
        [DataMember]
        public string TemplateName { get; set; }
        [DataMember]
        public int PostToFieldId { get; set; }
        [DataMember]
        public string PostToFieldName { get; set; }

        [DataMember]
        public string QRCodeFormatWithValue { get; set; }
    }
}
