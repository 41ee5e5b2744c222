/*
 * Defines three settings records: extra-field options per voucher type, e-way bill account and
 * messaging settings, and per-voucher transaction settings with ship-to and dispatch-from address
 * parts. Each is a set of auto-properties with an empty constructor, so ints default to 0, bools
 * to false and strings to null.
 */
using System;

namespace TelbeDex
{
    public class GSTExtraFields
    {
        public Boolean IsBTChecked { get; set; }
        public int iEId { get; set; }
        public int iVoucherType { get; set; }
        public string sVoucherType { get; set; }
        public string sBusinessType { get; set; }

        public bool bMultiBType { get; set; }
        public GSTExtraFields()
        { }
    }

    public class GSTEWayBill
    {
        public int iEWId { get; set; }
        public bool bShowcontent { get; set; }
        public int iSendMsgType { get; set; }
        public string sMobileNo { get; set; }
        public bool bVoucherTrigger { get; set; }
        public int iExpImpPointPIN { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public int iTagMasterId { get; set; }
        public string sTagMasterName { get; set; }
        public string sGSTIN { get; set; }
        /// <summary>
        /// An int rather than a bool, next to the bool flags bShowcontent and bVoucherTrigger, so
        /// it can hold more than two states.
        /// </summary>
        public int iEWBEnable { get; set; }
        public GSTEWayBill()
        { }
    }
    public class EWBTransactionType
    {
        public int iId { get; set; }
        public int iTransactionType { get; set; }
        public int iVoucherType { get; set; }
        public string sVoucherName { get; set; }
        public string sVoucherNo { get; set; }
        /// <summary>
        /// States are ints while cities and PINs are strings, the same split that EWayBillHeader
        /// uses for its ship-to and dispatch-from fields.
        /// </summary>
        public int iShipToState { get; set; }
        public string sShipToCity { get; set; }
        public string sShipToPin { get; set; }
        public int iDispatchFromState { get; set; }
        public string sDispatchFromCity { get; set; }
        public string sDispatchFromPin { get; set; }

        public EWBTransactionType() { }
    }
}
