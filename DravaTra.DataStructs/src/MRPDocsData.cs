/*
 * Defines MRPDocsData, a flat record that ties a document to a product, variant, unit and
 * warehouse. The document side is its number, voucher type and number, and ids. The record also
 * carries int-encoded dates, several quantity figures, rates and tags. It has both [Serializable]
 * and [DataContract], and every property carries [DataMember], so it can go through runtime
 * serialization or DataContractSerializer whole. It holds no logic; all values are set and read by
 * the code that uses it.
 */
using Focus.Common.DataStructs;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    [Serializable]
    [DataContract]
    public class MRPDocsData
    {
        /// <summary>
        /// Defaults to false, so a new or deserialized record starts unselected unless the sender
        /// sets it.
        /// </summary>
        [DataMember]
        public bool bSelect { get; set; }

        [DataMember]
        public int iReplenishmentType { get; set; }

        /// <summary>
        /// Document number
        /// </summary>
        [DataMember]
        public string sDocumentNo { get; set; }

        /// <summary>
        /// Kept alongside the int iVoucherType; nothing here keeps the text and the number in step,
        /// so code that changes one must update the other.
        /// </summary>
        [DataMember]
        public string sVoucherType { get; set; }

        [DataMember]
        public int iVoucherType { get; set; }

        /// <summary>
        /// Document number
        /// </summary>
        [DataMember]
        public string sVoucherNo { get; set; }

        /// <summary>
        /// Product name
        /// </summary>
        [DataMember]
        public string sProductName { get; set; }

        /// <summary>
        /// Product code
        /// </summary>
        [DataMember]
        public string sProductCode { get; set; }

        /// <summary>
        /// Product id
        /// </summary>
        [DataMember]
        public int iProductID { get; set; }

        /// <summary>
        /// Document Date
        /// </summary>
        [DataMember]
        public int iDate { get; set; }

        /// <summary>
        /// Document Due Date
        /// </summary>
        [DataMember]
        public int iDueDate { get; set; }

        /// <summary>
        /// Like iDate and iDueDate, this is an int rather than a DateTime, so every reader and
        /// writer must use the same integer date encoding.
        /// </summary>
        [DataMember]
        public int iCustomerDueDate { get; set; }

        /// <summary>
        /// Safty lead time
        /// </summary>
        [DataMember]
        public int iSaftyLeadTime { get; set; }

        /// <summary>
        /// PIO Quantity
        /// </summary>
        [DataMember]
        public double dPIOQuantity { get; set; }

        /// <summary>
        /// Raised Quantity
        /// </summary>
        [DataMember]
        public double dRaisedQuantity { get; set; }

        /// <summary>
        /// Pending Quantity
        /// </summary>
        [DataMember]
        public double dPendingQuantity { get; set; }

        //Unit
        [DataMember]
        public int iUnitID { get; set; }

        /// <summary>
        /// Adjustment Quantity
        /// </summary>
        [DataMember]
        public double dAdjQty { get; set; }

        /// <summary>
        /// Reserver Quantity
        /// </summary>
        [DataMember]
        public double dReserverQty { get; set; }

        /// <summary>
        /// Paired with sFlushing as a number and a text form; as with the voucher type, the class
        /// does not keep them in step.
        /// </summary>
        [DataMember]
        public int iFlushing { get; set; }

        [DataMember]
        public string sFlushing { get; set; }

        /// <summary>
        /// iInvTag - Inventoy tag 
        /// </summary>
        [DataMember]
        public int iInvTag { get; set; }

        [DataMember]
        public int iFaTag { get; set; }

        [DataMember]
        public int iVariantID { get; set; }

        [DataMember]
        public int iDefaultVendorID { get; set; }

        [DataMember]
        public string sTransactionID { get; set; }

        /// <summary>
        /// This is decimal while the quantity fields above are double, so arithmetic mixing them
        /// needs an explicit cast, for example (decimal)dPendingQuantity.
        /// </summary>
        [DataMember]
        public decimal dScrapPercentage { get; set; }

        /// <summary>
        /// A decimal rate, unlike the double quantities it would be multiplied with.
        /// </summary>
        [DataMember]
        public decimal dBuyingRate { get; set; }

        /// <summary>
        /// Document Id
        /// </summary>
        [DataMember]
        public int iDocumentId { get; set; }

        [DataMember]
        public string sRemarks { get; set; }

        /// <summary>
        /// PIO PendingQuantity
        /// </summary>
        [DataMember]
        public double dPIOPendingQuantity { get; set; }

        /// <summary>
        /// Total PendingQuantity
        /// </summary>
        [DataMember]
        public double dTotalPendingQty { get; set; }

        [DataMember]
        public string sStatus { get; set; }

        /// <summary>
        /// A warehouse reference held as a plain int.
        /// </summary>
        [DataMember]
        public int irWarehouse { get; set; }

        [DataMember]
        public int iPIODetailsID { get; set; }

        [DataMember]
        public int iDocumentType { get; set; }

        [DataMember]
        public int iRoutingId { get; set; }

        /// <summary>
        /// Has no initializer, so it is null until assigned. DataContractSerializer also leaves it
        /// null when the member is missing from the input, so check it before iterating.
        /// </summary>
        [DataMember]
        public List<IdNamePair> lstExtraInfoData { get; set; }

        /// <summary>
        /// A decimal stock figure, separate from the double pending and reserved quantities; no
        /// member derives one from the others.
        /// </summary>
        [DataMember]
        public decimal dStocks { get; set; }
    }
}
