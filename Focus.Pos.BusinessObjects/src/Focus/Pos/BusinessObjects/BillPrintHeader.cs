/*
 * Carries the header section of a printed bill as a flat set of values that is sent through data
 * contract serialization. Nearly every value is text, so dates, times, voucher numbers and
 * addresses arrive already formatted and are printed as given. Only the pax count and the outlet
 * id are integers. The class has no behavior and no checks: unset strings stay null and unset
 * integers stay zero, so every consumer must handle both.
 */
using System;
using System.Runtime.Serialization;


namespace Focus.Pos.BusinessObjects
{
    /// <summary>
    /// With both attributes present, instances work with DataContractSerializer, which uses only
    /// members marked DataMember, and with serializers that honour Serializable, which use the
    /// backing fields of every property.
    /// </summary>
    [Serializable]
    [DataContract]
    public class BillPrintHeader
    {
        [DataMember]
        public String AccountingTagName { get; set; }
        /// <summary>
        /// Date and Time are held as strings, so their format is whatever the producer wrote;
        /// nothing here parses or validates them.
        /// </summary>
        [DataMember]
        public String Date { get; set; }
        [DataMember]
        public String Time { get; set; }
        /// <summary>
        /// The blank line does not detach this attribute; it still applies to HOrgVoucherNo below.
        /// </summary>
        [DataMember]

        public String HOrgVoucherNo { get; set; }
        [DataMember]
        public String HVoucherNo { get; set; }
        [DataMember]
        public String HSalesACName { get; set; }
        [DataMember]
        public String HCustomerACName { get; set; }
        /// <summary>
        /// The billing address parts are separate properties from the delivery address parts that
        /// follow, so a bill can carry one set, both or neither.
        /// </summary>
        [DataMember]
        public String HCustomerACAddress { get; set; }
        [DataMember]
        public String HCustomerACAddressCity { get; set; }
        [DataMember]
        public String HCustomerACAddressPin { get; set; }
        [DataMember]
        public String HCustomerACDeliveryAddress { get; set; }
        [DataMember]
        public String HCustomerACDeliveryCity { get; set; }
        [DataMember]
        public String HCustomerACDeliveryPin { get; set; }
        [DataMember]
        public String HCustomerACEmail { get; set; }
        [DataMember]
        public String HCustomerACTelNo { get; set; }
        [DataMember]
        public String HCustomerACFaxNo { get; set; }
        [DataMember]
        public String HCustomerACGSTIn { get; set; }
        [DataMember]
        public String HSalesManName { get; set; }
        [DataMember]
        public String HEmployeeName { get; set; }
        [DataMember]
        public String HDebitACName { get; set; }
        [DataMember]
        public String HCashierName { get; set; }
        [DataMember]
        public String HRemarks { get; set; }
        [DataMember]
        public String HBillType { get; set; }
        [DataMember]
        public String HTableNo { get; set; }
        /// <summary>
        /// HPax is an int, so an unset value reads as zero rather than null, unlike the string
        /// fields around it.
        /// </summary>
        [DataMember]
        public int HPax { get; set; }
        [DataMember]
        public String HShift { get; set; }
        [DataMember]
        public String HBranchName { get; set; }
        [DataMember]
        public String HCounterName { get; set; }
        [DataMember]
        public String HReturnBillNo { get; set; }
        [DataMember]
        public String HDocumentNo { get; set; }
        [DataMember]
        public String HOutletName { get; set; }
        /// <summary>
        /// OutletId is numeric while the outlet name and address parts around it are text, so a
        /// zero here may simply mean it was never set.
        /// </summary>
        [DataMember]
        public int OutletId { get; set; }
        [DataMember]
        public String HOutletAddress1 { get; set; }
        [DataMember]
        public String HOutletAddress2 { get; set; }
        [DataMember]
        public String HOutletCity { get; set; }
        [DataMember]
        public String HOutletState { get; set; }
        [DataMember]
        public String HOutletCountry { get; set; }
        [DataMember]
        public String HOutletPostalCode { get; set; }
        [DataMember]
        public String HOutletPhoneNo { get; set; }
        /// <summary>
        /// These range bounds, like the pre-order collection date and time, are plain strings with
        /// no format enforced.
        /// </summary>
        [DataMember]
        public String HFromDate { get; set; }
        [DataMember]
        public String HToDate { get; set; }
        [DataMember]
        public String HPreOrderCollDate { get; set; }
        [DataMember]
        public String HPreOrderCollOutlet { get; set; }
        [DataMember]
        public String HPreOrderCollTime { get; set; }
        [DataMember]
        public String DeliveryType { get; set; }
        [DataMember]
        public String HCustomer { get; set; }
        [DataMember]
        public String HPhoneNo { get; set; }
        [DataMember]
        public String DeliveryBy { get; set; }
        [DataMember]
        public String DeliveredBy { get; set; }
        [DataMember]
        public String DeliveryDateTime { get; set; }

        [DataMember]
        public String DayInDate { get; set; }

        [DataMember]
        public String DayInTime { get; set; }
        [DataMember]
        public String DayEndDate { get; set; }
        [DataMember]
        public String DayEndTime { get; set; }
        [DataMember]
        public String HCounterName1 { get; set; }
        [DataMember]
        public String StartBillNo { get; set; }
        [DataMember]
        public String EndBillNo { get; set; }
        [DataMember]
        public string TotalTimeOfOrder { get; set; }

        [DataMember]
        public string SpecialInstructions { get; set; }

        [DataMember]
        public string MessageGreetings { get; set; }
        [DataMember]
        public String MemberAddress { get; set; }
        [DataMember]
        public String TokenNumber { get; set; }
        [DataMember]
        public String DeliveryTimeInterval { get; set; }
        [DataMember]
        public String DeliveryRemarks { get; set; }
        [DataMember]
        public String TaxCode { get; set; }
        [DataMember]
        public String ExemptedId { get; set; }
        /// <summary>
        /// MyProperty has no DataMember attribute, so DataContractSerializer leaves it out, while
        /// Serializable-based serialization still includes its backing field.
        /// </summary>
        public string MyProperty { get; set; }
        [DataMember]
        public string PosOrderTypeName { get; set; }
        /// <summary>
        /// The QR content is held as a ready-made string; nothing here builds or checks it.
        /// </summary>
        [DataMember]
        public string VATQrCode { get; set; }
    }
}
