/*
 * Bundles POS configuration: account and tag ids as ints, many on/off flags, a token series
 * string, and lists of int ids for column maps, floors, sections and tables. VHeaderPos holds one
 * instance in objPosAc, so these settings travel with the header. All members are data-contract
 * auto-properties with no defaults beyond the type's own, so an unset flag reads false and an
 * unset id reads 0.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.CoreMasters.DataStructs;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class PosAccountsResPos
    {
        [DataMember]
        public int iSalesAc { get; set; }
        [DataMember]
        public int iCustomerAc { get; set; }
        [DataMember]
        public int iGoodsExchangeAc { get; set; }
        [DataMember]
        public int iSpoliageAc { get; set; }
        [DataMember]
        public int iSpoliageTagId { get; set; }
        [DataMember]
        public int iDefaultMemberId { get; set; }
        [DataMember]
        public bool bAllowSplitAfterBillPrint { get; set; }
        [DataMember]
        public bool bAllowComplimentaryAfterBillPrint { get; set; }
        [DataMember]
        public bool bAllowVoidItemsPrint { get; set; }
        [DataMember]
        public bool bMAForVoidItem { get; set; }
        [DataMember]
        public bool bMAForVoidTransaction { get; set; }
        [DataMember]
        public bool bMAForRePrint { get; set; }
        [DataMember]
        public bool bDiscRemarks { get; set; }
        [DataMember]
        public bool bSettleUsingToken { get; set; }
        /// <summary>
        /// A string with no default, so it is null when unset.
        /// </summary>
        [DataMember]
        public string sTokenSeries { get; set; }
        [DataMember]
        public bool bAllowItemsAddAfterBillPrint { get; set; }
        [DataMember]
        public bool bAllowkds { get; set; }
        [DataMember]
        public bool bAllowManualInputRate { get; set; }
        [DataMember]
        public bool bAllowManualInputIfRateZero { get; set; }
        [DataMember]
        public bool bEnableTaxCode { get; set; }
        [DataMember]
        public bool TransDateAsDayInDate { get; set; }
        /// <summary>
        /// Stored as a plain int with no range check in this type, so any value, including a
        /// negative one, passes through unchanged.
        /// </summary>
        [DataMember]
        public int iNoDecimalsForQty { get; set; }
        [DataMember]
        public bool bCloudPrint { get; set; }
        [DataMember]
        public bool DisablePrintToOrderPrintBill { get; set; }
        [DataMember]
        public int iAccountingTag { get; set; }
        [DataMember]
        public string sAccountingTagTableName { get; set; }
        [DataMember]
        public bool bReturnPDF { get; set; }
        [DataMember]
        public bool EnableBatchNumbers { get; set; }

        /// <summary>
        /// Non-nullable, unlike VHeaderPos.bIsVATEnabled, so this flag cannot tell "not set" apart
        /// from false.
        /// </summary>
        [DataMember]
        public bool bPosVATEnabled { get; set; }

        [DataMember]
        public bool AllowKDSPrinterSelectionWhileOrdering { get; set; }

        [DataMember]
        public int PlaceOfSupplyMasterTypeId { get; set; }

        [DataMember]
        public int JurisdictionMasterTypeId { get; set; }

        [DataMember]
        public int SellingRateTagMasterTypeId { get; set; }
        [DataMember]
        public int SellingRateTag { get; set; }
        [DataMember]
        public bool ComplimentaryItemAssignDiscountGross { get; set; }
        /// <summary>
        /// The five lists have no initializer and stay null unless assigned or present in incoming
        /// data. Readers get null and an empty list as different values.
        /// </summary>
        [DataMember]
        public List<int> BodyColMaps { get; set; }
        [DataMember]
        public List<int> FooterColMaps { get; set; }
        [DataMember]
        public List<int> arrResFloorId { get; set; }
        [DataMember]
        public List<int> arrResSectionId { get; set; }
        [DataMember]
        public List<int> arrResTableId { get; set; }
        [DataMember]
        public bool bDoNotPrint { get; set; } //Do not print token or bill
    }
}
