/*
 * Holds the header of an e-way bill: transport details, supply and document classification, GSTINs
 * and PINs, invoice and bill references, export or import point, generation, validity and cancel
 * dates, ship-to and dispatch-from places, and an attached EWBTransactionType. Most coded values
 * come as an int id with an s-prefixed string twin, such as TransMode and sTransMode or SupplyType
 * and sSupplyType, and nothing in the class keeps each pair in step.
 */
namespace DradeVel.DataStructs
{
    public class EWayBillHeader
    {

        //1.6.1 new properties Subledger as seperate bool
        public int iSubLedger { get; set; }

        public int eTransType { get; set; }
        public string seTransType { get; set; }

        public int TransMode { get; set; }

        public string sTransMode { get; set; }

        public string VehicleNo { get; set; }

        public int ApproxKM { get; set; }

        public string EWaybillNo { get; set; }

        public string TransName { get; set; }

        public string TransId { get; set; }

        public string TransDocNo { get; set; }

        /// <summary>
        /// Dates are strings throughout; only the transport date also has a long form, iTransDate.
        /// </summary>
        public string TransDate { get; set; }

        public long iTransDate { get; set; }

        public int SupplyType { get; set; }

        public int SubType { get; set; }

        public int DocType { get; set; }

        public int TransactionType { get; set; }

        public string sSupplyType { get; set; }
        public string sSubType { get; set; }

        public string sSubSupplyDescription { get; set; }
        public string sDocType { get; set; }

        public string sTransactionType { get; set; }

        public string PIN { get; set; }


        public string GSTIN { get; set; }

        public string PrefGSTIN { get; set; }

        public string PrefPIN { get; set; }


        public int InvoiceType { get; set; }

        public string InvoiceNo { get; set; }

        public string DocumentNo { get; set; }

        public string InvoiceDate { get; set; }

        public string BusinessType { get; set; }

        public int ExportType { get; set; }

        public string BillNo { get; set; }

        public string BillDate { get; set; }

        public string Mobile { get; set; }

        public string SMSMessage { get; set; }

        public int iState { get; set; }

        public string ExpImpState { get; set; }

        public string ExpImpStateCode { get; set; }

        public string ExpImpPointPin { get; set; }

        public int EWBReason { get; set; }

        public string sEWBReason { get; set; }

        public string TripsheetNo { get; set; }

        public int RemaingDistance { get; set; }

        public string EWBGenDt { get; set; }

        public string EWBValiduptoDt { get; set; }

        public string EWBCancelDt { get; set; }

        public string UpdateVehicleNo { get; set; }

        public string UpdateTransId { get; set; }
        /// <summary>
        /// Ship-to and dispatch-from places each have an int state and city id with a string name,
        /// but the PIN only as a string.
        /// </summary>
        public int iShipToState { get; set; }

        public string sShipToState { get; set; }
        public int iShipToCity { get; set; }
        public string sShipToCity { get; set; }
        public string sShipToPin { get; set; }
        public int iDispatchFromState { get; set; }
        public string sDispatchFromState { get; set; }
        public int iDispatchFromCity { get; set; }
        public string sDispatchFromCity { get; set; }
        public string sDispatchFromPin { get; set; }


        /// <summary>
        /// EWBTransactionType, declared in GSTEWayBill.cs, has its own ship-to and dispatch-from
        /// properties, separate from the ones on this header; this reference is null until
        /// assigned.
        /// </summary>
        public EWBTransactionType eWayBillTransactionType { get; set; }


    }
}
