/*
 * Holds one trigger definition of a voucher type as data-contract properties: its id and text, the
 * template and action ints, the recipients and the TriggerOn value. Recipients appear twice, as
 * the iSendTo and iSendToType codes and as explicit user, role and authorization-level lists.
 * ArrFldMap holds VWVoucherTriggersFldMap entries, each pairing a field of the current document
 * with a field of the new one.
 */
using Focus.Common.DataStructs;
using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    [Serializable, DataContract]
    public class VWVoucherTriggers
    {

        [DataMember]
        public int iTriggerId { get; set; }

        [DataMember]
        public string sTrigger { get; set; }

        [DataMember]
        public int iSendTo { get; set; }

        [DataMember]
        public int iNewDoc { get; set; }

        [DataMember]
        public int iEmailTemplate { get; set; }

        [DataMember]
        public int iSmsTemplate { get; set; }

        [DataMember]
        public int iAlertTemplate { get; set; }

        [DataMember]
        public int iAction { get; set; }

        [DataMember]
        public byte iSendToType { get; set; }

        [DataMember]
        public TriggersFireOn TriggerOn { get; set; }

        [DataMember]
        public bool bSmsConfirm { get; set; }

        [DataMember]
        public int PhoneNoFieldId { get; set; }

        [DataMember]
        public bool bSmsOnEdit { get; set; }

        [DataMember]
        public string sAlertDateFormula { get; set; }

        [DataMember]
        public bool bLineWiseChecking { get; set; }

        [DataMember]
        public bool bConsolidate { get; set; }

        [DataMember]
        public AdvanceFilterQuery[] AdvanceFilterQuery { get; set; }

        [DataMember]
        public VWVoucherTriggersFldMap[] ArrFldMap { get; set; }

        [DataMember]
        public int SendToAuthorizationLevel { get; set; }

        /// <summary>
        /// SendToUsers and SendToRoles are null until set, not empty arrays.
        /// </summary>
        [DataMember]
        public int[] SendToUsers { get; set; }

        [DataMember]
        public int[] SendToRoles { get; set; }

        [DataMember]
        public int iVoucherType { get; set; }
    }
}
