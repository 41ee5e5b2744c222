/*
 * Defines the data shapes passed around for alerts. An alert record carries its module, screen,
 * message, purpose and an array of per-user detail rows. Two grouping shapes organise alerts by
 * module and by screen and purpose, each with a display count. Nothing here holds logic, and every
 * property is a plain get/set member marked for data-contract serialization.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.CoreTransaction.DataStructs
{
    [DataContract]
    [Serializable]
    public class AlertStruct
    {
        [DataMember]
        public int ModuleId { get; set; }
        [DataMember]
        public int ScreenId { get; set; }
        [DataMember]
        public string Message { get; set; }
        [DataMember]
        public object Params { get; set; }
        [DataMember]
        public Common.DataStructs.AlertPurpose AlertPurpose { get; set; }
        /// <summary>
        /// Each element carries its own UserId, so one alert record can hold entries for several
        /// users.
        /// </summary>
        [DataMember]
        public AlertDetailsStruct[] AlertDetails { get; set; }
        [DataMember]
        public int DisplayDate { get; set; }

    }
    [DataContract]
    [Serializable]
    public class AlertDetailsStruct
    {
        [DataMember]
        public int UserId { get; set; }
        [DataMember]
        public int iUserSelectionFlag { get; set; }
        [DataMember]
        public int RecordId { get; set; }
        [DataMember]
        public long DateTime { get; set; }
    }

    [Serializable]
    [DataContract]
    public class AlertModules
    {
        [DataMember]
        public int ModuleId { get; set; }
        [DataMember]
        public string ModuleName { get; set; }        
        [DataMember]
        public string ModuleResourceName { get; set; }
        [DataMember]
        public bool IsExpanded { get; set; }
        /// <summary>
        /// Count is a string rather than a number, so a numeric count must be turned into text
        /// before it is assigned, and nothing here can add counts up.
        /// </summary>
        [DataMember]
        public string Count { get; set; }
        [DataMember]
        public List<AlertTypes> AlertTypes { get; set; }
    }

    [Serializable]
    [DataContract]
    public class AlertCategories
    {
        [DataMember]
        public int ModuleId { get; set; }
        [DataMember]
        public Common.DataStructs.AlertPurpose AlertPurpose { get; set; }
        /// <summary>
        /// sAlertPurpose is a separate text member next to the AlertPurpose enum, and nothing in
        /// the class keeps the two in step.
        /// </summary>
        [DataMember]
        public string sAlertPurpose { get; set; }
        [DataMember]
        public int ScreenId { get; set; }
        [DataMember]
        public string ScreenName { get; set; }
        [DataMember]
        public string Count { get; set; }
    }
}
