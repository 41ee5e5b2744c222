/*
 * Carries fixed-asset authorization data and the detail records shown when an asset document is
 * approved or rejected. FixAssetAuth identifies one authorization step and document, and embeds a
 * FixAssetApproveReject holding creator, plan name and reason. FixAuthRemarksSetting holds four
 * flags about remarks on approval and rejection. The remaining classes are flat records, one per
 * asset operation: usage, value change, capitalization, transfer and disposal. They pair tag ids
 * with tag names, and the transfer and disposal records hold up to three attachments.
 */
using System;

namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// This type is marked Serializable only, with no DataContract, so binary serialization covers
    /// every field, including the backing fields of these auto-properties.
    /// </summary>
    [Serializable()]
    public class FixAssetAuth 
    {
        public int AuthId { get; set; }
        public int AuthNodeId { get; set; }
        public FixAssetScreenType FixAssetScreenType { get; set; }
        public int DocumentId { get; set; }
        public int DetailId { get; set; }
        public byte Status { get; set; }
        /// <summary>
        /// This is null until assigned, so code that reads its CreatedBy or StatusReason must set
        /// it first.
        /// </summary>
        public FixAssetApproveReject FixAssetApproveRejectObj { get; set; }
        public string Remarks { get; set; }
    }


    /// <summary>
    /// The Ask and Mandatory flags come in one pair per action; the type does not prevent Mandatory
    /// being true while Ask is false.
    /// </summary>
    [Serializable()]
    public class FixAuthRemarksSetting
    {
        public bool AskRemarksOnApproval { get; set; }
        public bool ApprovalMandatory { get; set; }
        public bool AskRemarksOnRejection { get; set; }
        public bool RejectionMandatory { get; set; }
    }

    [Serializable()]
    public class FixAssetApproveReject
    {
        public int CreatedBy { get; set; }
        public string PlanName { get; set; }
        public string StatusReason { get; set; }
    }


    /// <summary>
    /// Member names mix camelCase and PascalCase, and any serializer that uses member names emits
    /// them as written.
    /// </summary>
    [Serializable()]
    public class FixAssetApproveDetails
    {
        public string details { get; set; }
        public int documentId { get; set; }
        public string documentNo { get; set; }
        public int date { get; set; }
        /// <summary>
        /// This is a short, narrower than the int ids elsewhere in this record.
        /// </summary>
        public short fixAssetScreenTypeId { get; set; }
        public int AssetId { get; set; }
        public string AssetName { get; set; }
        /// <summary>
        /// Declared int, so fractional quantities cannot be stored, unlike the decimal quantities
        /// used by the budget types.
        /// </summary>
        public int quantity { get; set; }
        public string narration { get; set; }
        public string remarks { get; set; }
        public int AuthId { get; set; }
        public int AuthNodeId { get; set; }
        public int UserId { get; set; }
        public string UserName { get; set; }
    }

    /// <summary>
    /// DataStructure in order to get all the details for approval 
    /// </summary>
    public class AssetUsesAllDetails
    {
        public decimal dLastMeterReading { get; set; }
        public decimal dNoOfNewUnits { get; set; }
        public decimal dNewMeterReading { get; set; }
        public string sBatchNo { get; set; }
        public int iProductId { get; set; }
        public string iProductName { get; set; }
        /// <summary>
        /// Declared int, so only whole counts fit, while the meter readings beside it are decimal.
        /// </summary>
        public int dQuantity { get; set; }
        public string TagName1 { get; set; }
        public string TagName2 { get; set; }
        public string TagName3 { get; set; }
        public int iFATag1 { get; set; }
        public int iFATag2 { get; set; }
        public int iFATag3 { get; set; }
        public string iUnitofUsageName { get; set; }
        public decimal dMaxUsageLimit { get; set; }
        public int iUnitofUsageId { get; set; }
    }

    /// <summary>
    /// DataStructure in order to get all the details for approval 
    /// </summary>
    public class AddReduceAssetAllDetails
    {
        public int iAssetId { get; set; }
        public int ChangeValDate { get; set; }
        public int iAccountId { get; set; }
        public string iAccountName { get; set; }
        public int iCommencementdate { get; set; }
        public decimal dChgValue { get; set; }
        public decimal dOtherChg { get; set; }
        public decimal dServiceChg { get; set; }
        /// <summary>
        /// This total is stored, not computed; nothing here sums dChgValue, dOtherChg and
        /// dServiceChg into it, so whoever fills the object must set it.
        /// </summary>
        public decimal total { get; set; }
        public decimal dDepreciation { get; set; }
        public decimal CummulativeDepreciation { get; set; }
        public decimal dBookValue { get; set; }
        public decimal AddValue { get; set; }
        public decimal ReduceValue { get; set; }
    }

    /// <summary>
    /// DataStructure in order to get all the details for approval 
    /// </summary>
    public class CapitalizationAllDetails
    {
        //Product
        public int iProduct { get; set; }
        public string iProductName { get; set; }
        public int iQuantity { get; set; }
        public decimal dTransportChg { get; set; }
        public decimal dBuildingChg { get; set; }
        public decimal dOtherChg { get; set; }
        /// <summary>
        /// This total is also stored rather than derived from the purchase price and the charges.
        /// </summary>
        public decimal total { get; set; }
        /// <summary>
        /// Depreciation is given both as a decimal percentage and as an int number of years, and
        /// this type does not link the two.
        /// </summary>
        public decimal dRateOfDepInPerc { get; set; }
        public int iRateofDepYears { get; set; }
        public decimal dPurchasePrice { get; set; }
        public int iDepreciationMethod { get; set; }
        public int iUnitOfUsage { get; set; }
        public string TagName1 { get; set; }
        public string TagName2 { get; set; }
        public string TagName3 { get; set; }
        public int iTag1 { get; set; }
        public int iTag2 { get; set; }
        public int iTag3 { get; set; }
    }

    /// <summary>
    /// DataStructure in order to get all the details for approval 
    /// </summary>
    public class TransferOfAssetAllDetails
    {
        public int iDetailId { get; set; }
        public int iAssetId { get; set; }

        public int iTransferDate { get; set; }

        public decimal AccumulatedDepreciation { get; set; }

        public decimal Value { get; set; }

        public decimal ValueChanged { get; set; }

        public int iQuantity { get; set; }

        /// <summary>
        /// From and To tag ids come in pairs per tag level, each with a matching name string
        /// further down that has to be set separately.
        /// </summary>
        public int iFromFATag1 { get; set; }

        public int iToFATag1 { get; set; }

        public int iFromFATag2 { get; set; }

        public int iToFATag2 { get; set; }

        public int iFromFATag3 { get; set; }

        public int iToFATag3 { get; set; }

        /// <summary>
        /// This is a long, while the other dates in this record are int.
        /// </summary>
        public long iCreatedDate { get; set; }

        public string FromTagName1 { get; set; }
        public string ToTagName1 { get; set; }

        public string FromTagName2 { get; set; }
        public string ToTagName2 { get; set; }

        public string FromTagName3 { get; set; }
        public string ToTagName3 { get; set; }

        /// <summary>
        /// Each attachment is a byte array with its own name string; up to three are held, and any
        /// slot not assigned stays null.
        /// </summary>
        public Byte[] Attachment { get; set; }
        public string AttachmentName { get; set; }
        public Byte[] Attachment2 { get; set; }
        public string Attachment2Name { get; set; }
        public Byte[] Attachment3 { get; set; }
        public string Attachment3Name { get; set; }
     
    }

    /// <summary>
    /// DataStructure in order to get all the details for approval 
    /// </summary>
    public class DisposalOfAssetAllDetails
    {
        public int iDetailId { get; set; }
        public string SalesAccountName { get; set; }
        public int iSalesAccount { get; set; }
        /// <summary>
        /// These are stored figures; dTotValSold is not computed from them here.
        /// </summary>
        public decimal dAddValue { get; set; }
        public decimal dReduceValue { get; set; }
        public decimal dDepreciation { get; set; }
        public decimal dTotValSold { get; set; }
        public int iQtySold { get; set; }
        public string sNarration { get; set; }
        /// <summary>
        /// Uses the same three attachment slots, each a byte array with a name, as the transfer
        /// record.
        /// </summary>
        public Byte[] Attachment { get; set; }
        public string AttachmentName { get; set; }
        public Byte[] Attachment2 { get; set; }
        public string Attachment2Name { get; set; }
        public Byte[] Attachment3 { get; set; }
        public string Attachment3Name { get; set; }
        public int iDisposalDate { get; set; }
        public decimal PurchasePrice { get; set; }
        public string TagName1 { get; set; }
        public string TagName2 { get; set; }
        public string TagName3 { get; set; }
        public int iFATag1 { get; set; }
        public int iFATag2 { get; set; }
        public int iFATag3 { get; set; }
    }
}
