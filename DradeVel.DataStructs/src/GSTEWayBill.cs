/*
 * GSTEWayBill holds e-way bill settings: display and trigger flags, message type and mobile, a
 * user name and password as plain strings, tag master, GSTIN, company and enable state.
 * EWBTransactionType ties a voucher type and number to a transaction type with ship-to and
 * dispatch-from details, and EWayBillHeader points to one.
 */
namespace DradeVel.DataStructs
{
    public class GSTEWayBill
    {
        public int iEWId { get; set; }
        public bool bShowcontent { get; set; }
        public bool bVoucherTrigger { get; set; }
        public int iSendMsgType { get; set; }
        public string sMobileNo { get; set; }
        /// <summary>
        /// An int here, whereas EWayBillHeader.ExpImpPointPin is a string, so moving a value
        /// between them needs a conversion.
        /// </summary>
        public int iExpImpPointPIN { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public int iTagMasterId { get; set; }
        public string sTagMasterName { get; set; }
        public string sGSTIN { get; set; }
        public string sCompanyName { get; set; }
        public string sEnableStatus { get; set; }
        public bool bOnlineEwaybill_Tagwise { get; set; }
        public int iEWBEnable { get; set; }
    }

    public class EWBTransactionType
    {
        public int iId { get; set; }
        public int iTransactionType { get; set; }

        public int iVoucherType { get; set; }
        public string sVoucherName { get; set; }

        public string sVoucherNo { get; set; }

        public int iShipToState { get; set; }
        public string sShipToCity { get; set; }
        public string sShipToPin { get; set; }
        public int iDispatchFromState { get; set; }
        public string sDispatchFromCity { get; set; }
        public string sDispatchFromPin { get; set; }

    }
}
