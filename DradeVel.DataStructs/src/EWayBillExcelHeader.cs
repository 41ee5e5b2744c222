/*
 * Declares three unrelated plain holders made only of auto-properties. EWayBillExcelHeader holds
 * one party's GSTIN, name and address; ValidateMultiEntityTag mixes text with int, bool and
 * decimal members; and every member of EWayBillHeaderFNames is a string. None of them checks or
 * converts its values.
 */
namespace DradeVel.DataStructs
{
    public class EWayBillExcelHeader
    {
        public string GSTIN { get; set; }
        public string LegalName { get; set; }
        public string Address { get; set; }
        public string Place { get; set; }
        public string State { get; set; }
        public string PinCode { get; set; }
    }

    public class ValidateMultiEntityTag
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public string Mobile { get; set; }
        public string PIN { get; set; }
        /// <summary>
        /// ShowContent is a bool, but SendSMS is an int, so SendSMS accepts any integer and
        /// defaults to 0.
        /// </summary>
        public bool ShowContent { get; set; }
        public int SendSMS { get; set; }
        public string GSTIN { get; set; }
        public int iState { get; set; }
        /// <summary>
        /// dATOLastFY is a decimal and is 0 on a new instance.
        /// </summary>
        public decimal dATOLastFY { get; set; }
    }

    public class EWayBillHeaderFNames
    {
        /// <summary>
        /// Every property is a string, including ApproxKM, which is an int in EWayBillExcelJSON.
        /// Each one holds text only and is not tied to the member of the same name there.
        /// </summary>
        public string eTransType { get; set; }
        public string TransMode { get; set; }
        public string VehicleNo { get; set; }
        public string ApproxKM { get; set; }
        public string EWaybillNo { get; set; }
        public string TransName { get; set; }
        /// <summary>
        /// TransName and TransNameCol are separate strings, and setting one leaves the other
        /// unchanged.
        /// </summary>
        public string TransNameCol { get; set; }
        public string TransId { get; set; }
        public string TransDocNo { get; set; }
        public string TransDate { get; set; }
        public string SupplyType { get; set; }
        public string SubType { get; set; }
        public string SubSupplyDescription { get; set; }
        public string DocType { get; set; }
        public string TransactionType { get; set; }
        public string PIN { get; set; }
        public string GSTIN { get; set; }
        public string BillNo { get; set; }
        public string BillDate { get; set; }
        public string ShipToState { get; set; }
        public string ShipToCity { get; set; }
        public string ShipToPin { get; set; }
        public string DispatchFromState { get; set; }
        public string DispatchFromCity { get; set; }
        public string DispatchFromPin { get; set; }
    }
}
