using System;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    /// <summary>
    /// Stock Reservation
    /// </summary>
    [Serializable]
    [DataContract]
    public class MRPStockReservation : ICloneable
    {
        /// <summary>
        /// Reservation Type
        /// 1-Production Order
        /// 2-Sales Order
        /// 3-Purchase Order
        /// </summary>
        [DataMember]
        public int iReserveType { get; set; }

        /// <summary>
        /// Orignal Doc No
        /// </summary>
        [DataMember]
        public string sRefOrderNo { get; set; }

        /// <summary>
        /// Document ID of the voucher
        /// </summary>
        [DataMember]
        public int iDocumentType { get; set; }

        /// <summary>
        /// Reservation ID
        /// </summary>
        [DataMember]
        public Int64 iReserveBy { get; set; }

        /// <summary>
        /// Both iReserveBy and iReserveID are Int64 identifiers and are kept as separate values.
        /// </summary>
        [DataMember]
        public Int64 iReserveID { get; set; }

        /// <summary>
        /// Product ID Only applicable for Production
        /// </summary>
        [DataMember]
        public int iProductID { get; set; }

        /// <summary>
        /// Quantity 
        /// </summary>
        [DataMember]
        public double dQuantity { get; set; }


         /// <summary>
         /// Date1 and Date are DateTime while iDate, iDueDate and iDate1 are ints. Both forms
         /// travel in the contract, and callers must keep them consistent.
         /// </summary>
         [DataMember]
        public DateTime Date1 { get; set; }

        [DataMember]
        public DateTime Date { get; set; }

       
        /// <summary>
        /// The due date is an int, unlike the DateTime members above.
        /// </summary>
        [DataMember]
        public int iDueDate { get; set; }

        [DataMember]
        public int iSlotTime { get; set; }


        [DataMember]
        public int iVendorID { get; set; }
        [DataMember]
        public string sVendor { get; set; }


        [DataMember]
        public decimal dBuyingRate { get; set; }


        [DataMember]
        public string sProductionType { get; set; }


        [DataMember]
        public int iProductionTypeID { get; set; }


        [DataMember]
        public string sOrderNo { get; set; }


        [DataMember]
        public int iVoucherType { get; set; }


        /// <summary>
        /// 1, Released PO
        /// 2, Initial
        /// 3, withdraw
        /// 4, Trial PO
        /// 5, Requsition
        /// </summary>
        [DataMember]
        public short iReservationType { get; set; }


        /// <summary>
        /// The warehouse that the reservation draws its stock from.
        /// </summary>
        [DataMember]
        public int iWarehouseID { get; set; }


        [DataMember]
        public Int64 iTransacID { get; set; }


        [DataMember]
        public int iDate { get; set; }

        [DataMember]
        public Int64 iTransPDR { get; set; }


        /// <summary>
        /// 10-Day Separator
        /// </summary>
        [DataMember]
        public int iDate1 { get; set; }

        /// <summary>
        /// Returns a shallow copy. All members are value types or strings, so the copy shares no
        /// mutable state with the original.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
