/*
 * Holds the names of extra line-level fields on POS documents as string constants, groups them
 * into a name list per document type, and maps a field name to a MasterDataType. The lists are
 * static arrays built when the class is first used. Several lists copy entries out of
 * CommonPosSalesPreOrderBodyFields by index, so that array has to be built before them.
 * GetDataType looks only at the name it is given, so a caller can pass any entry of any list to
 * get its MasterDataType.
 */
using Focus.Common.DataStructs;

namespace Focus.Pos.BusinessObjects
{
    public static class PosBodyExtraFieldNames
    {
        /// <summary>
        /// These are compile-time constants, so a caller in another assembly keeps the old string
        /// until it is rebuilt. They have to stay const because GetDataType uses them as case
        /// labels.
        /// </summary>
        public const string iPaymentType = "iPaymentType";
        public const string iSetQty = "iSetQty";
        public const string iChildCount = "iChildCount";        
        public const string iProductType = "iProductType";
        public const string iDynamicSetSlNo = "iDynamicSetSlNo";
        public const string iKotStatus = "iKotStatus";
        public const string iVoidRemarks = "iVoidRemarks";
        public const string iServePriority = "iServePriority";
        public const string iTaxCode = "iTaxCode";
        public const string iPOSSlNo = "iPOSSlNo";
        public const string sPosBarcode = "sPosBarcode";
        public const string iCommentsImage = "iCommentsImage";
        public const string txtServiceCharge = "txtServiceCharge";
        public const string txtDynamicSetRate = "txtDynamicSetRate";
        public const string sLineNarration = "sLineNarration";
        public const string sComments="sComments";
        public const string sRate = "sRate";
        public const string sGross = "sGross";       
        public const string sSplitVNo = "sSplitVNo";
        public const string sComplimentaryRemarks = "sComplimentaryRemarks";
        /// <summary>
        /// TaxCode and iTaxCode are separate names with different results. GetDataType gives INT
        /// for iTaxCode but VARCHAR for TaxCode, and the common list carries both, at positions 5
        /// and 9.
        /// </summary>
        public const string TaxCode = "TaxCode";
        public const string VAT="VAT";
        public const string sCaption = "sCaption";
        public const string sOccasion = "sOccasion";                
        public const string iKdsId = "iKdsId";
        public const string iKdsConfigId = "iKdsConfigId";

        /// <summary>
        /// Returns INT for exactly nine names and VARCHAR for anything else, so a name's leading
        /// letter plays no part: iPaymentType gives INT, while iPOSSlNo, iCommentsImage, iKdsId and
        /// iKdsConfigId give VARCHAR. Matching is ordinal and case-sensitive, so "IPAYMENTTYPE"
        /// gives VARCHAR. A null or unknown name matches no case and also falls through to VARCHAR
        /// without an error. A new integer field needs its own case here.
        /// </summary>
        public static MasterDataType GetDataType(string FieldName)
        {
            string strFName = FieldName;
            switch (strFName)
            {
                case iPaymentType:
                    return MasterDataType.INT;
                case iSetQty:
                    return MasterDataType.INT;
                case iChildCount:
                    return MasterDataType.INT;
                case iProductType:
                    return MasterDataType.INT;
                case iDynamicSetSlNo:
                    return MasterDataType.INT;
                case iKotStatus:
                    return MasterDataType.INT;
                case iVoidRemarks:
                    return MasterDataType.INT;
                case iServePriority:
                    return MasterDataType.INT;
                case iTaxCode:
                    return MasterDataType.INT;
            }
            return MasterDataType.VARCHAR;
        }

        /// <summary>
        /// Shared pool of eleven names for retail sales and pre-order lines. The lists below copy
        /// from it by index, so its order matters: position 9 must stay TaxCode and position 10
        /// must stay iPOSSlNo. For example, inserting a name at position 2 would move sGross to 9
        /// and quietly change every list that reads [9].
        /// </summary>
        public static string[] CommonPosSalesPreOrderBodyFields = { iSetQty,
                                                                      sLineNarration,
                                                                      iChildCount,
                                                                      txtServiceCharge,
                                                                      txtDynamicSetRate,
                                                                      iTaxCode, 
                                                                      sComplimentaryRemarks,
                                                                      sRate,
                                                                      sGross,
                                                                      TaxCode,
                                                                      iPOSSlNo                                                                    
                                                                  };

        /// <summary>
        /// Holds iProductType followed by all eleven common names in their pooled order, twelve
        /// entries in all. The strings are copied when the array is built, so later replacing an
        /// element of the common array does not change this one. It relies on static initializers
        /// running in textual order. If this array were declared above the common array, it would
        /// index a null array and the type initializer would throw.
        /// </summary>
        public static string[] RetailPosSalesBodyFields = { iProductType,
                                                              CommonPosSalesPreOrderBodyFields[0], //Qty
                                                              CommonPosSalesPreOrderBodyFields[1], //sLineNarration
                                                              CommonPosSalesPreOrderBodyFields[2], //iChildCount
                                                              CommonPosSalesPreOrderBodyFields[3], //txtServiceCharge
                                                              CommonPosSalesPreOrderBodyFields[4], //txtDynamicSetRate
                                                              CommonPosSalesPreOrderBodyFields[5], //iTaxCode
                                                              CommonPosSalesPreOrderBodyFields[6], //sComplimentaryRemarks
                                                              CommonPosSalesPreOrderBodyFields[7], //Rate
                                                              CommonPosSalesPreOrderBodyFields[8], //Gross
                                                              CommonPosSalesPreOrderBodyFields[9], //TaxCode
                                                              CommonPosSalesPreOrderBodyFields[10]//iPOSSlNo
                                                          };

        /// <summary>
        /// Restaurant sales line list of 21 names. It names iSetQty, sRate, sGross, iChildCount,
        /// iTaxCode and sComplimentaryRemarks directly and takes the other five common names by
        /// index, so all eleven common names appear. It adds names the retail list lacks, such as
        /// sComments, iKotStatus, sSplitVNo, iKdsConfigId, iKdsId and sPosBarcode.
        /// </summary>
        public static string[] RestaurantPosSalesBodyFields = { iProductType,
                                                                    sComments,
                                                                    iCommentsImage,
                                                                    iKotStatus,
                                                                    iVoidRemarks,
                                                                    iServePriority,
                                                                    iSetQty,
                                                                    sRate,
                                                                    sGross,
                                                                    iChildCount,
                                                                    sSplitVNo,
                                                                    iTaxCode,
                                                                    sComplimentaryRemarks,
                                                                    CommonPosSalesPreOrderBodyFields[1], //sLineNarration
                                                                    CommonPosSalesPreOrderBodyFields[3], // txtServiceCharge
                                                                    CommonPosSalesPreOrderBodyFields[4],//txtDynamicSetRate
                                                                    CommonPosSalesPreOrderBodyFields[9], //TaxCode
                                                                    CommonPosSalesPreOrderBodyFields[10],//iPOSSlNo
                                                                    iKdsConfigId,
                                                                    iKdsId,
                                                                     sPosBarcode
                                                          };


        /// <summary>
        /// Holds the same eleven names in the same order as the common list, but as a separate
        /// array, so a change made to one array at run time does not reach the other.
        /// </summary>
        public static string[] PreOrderBodyFields = { CommonPosSalesPreOrderBodyFields[0], //Qty
                                                        CommonPosSalesPreOrderBodyFields[1], //sLineNarration
                                                        CommonPosSalesPreOrderBodyFields[2], //iChildCount
                                                        CommonPosSalesPreOrderBodyFields[3], // txtServiceCharge
                                                        CommonPosSalesPreOrderBodyFields[4],//txtDynamicSetRate
                                                        CommonPosSalesPreOrderBodyFields[5],//iTaxCode
                                                        CommonPosSalesPreOrderBodyFields[6],//sComplimentaryRemarks
                                                        CommonPosSalesPreOrderBodyFields[7], //Rate
                                                        CommonPosSalesPreOrderBodyFields[8], //Gross
                                                        CommonPosSalesPreOrderBodyFields[9], //TaxCode
                                                        CommonPosSalesPreOrderBodyFields[10]//iPOSSlNo
                                                    };

        /// <summary>
        /// Holds common entries 0 to 8, then sComments, iCommentsImage, iVoidRemarks and
        /// iServePriority, then common entries 9 and 10, fifteen names in all.
        /// </summary>
        public static string[] RestaurantPreOrderBodyFields = { CommonPosSalesPreOrderBodyFields[0], //Qty
                                                                CommonPosSalesPreOrderBodyFields[1], //sLineNarration
                                                                CommonPosSalesPreOrderBodyFields[2], //iChildCount
                                                                CommonPosSalesPreOrderBodyFields[3], // txtServiceCharge
                                                                CommonPosSalesPreOrderBodyFields[4],//txtDynamicSetRate
                                                                CommonPosSalesPreOrderBodyFields[5], //iTaxCode
                                                                CommonPosSalesPreOrderBodyFields[6], //sComplimentaryRemarks
                                                                CommonPosSalesPreOrderBodyFields[7], //Rate
                                                                CommonPosSalesPreOrderBodyFields[8], //Gross
                                                                sComments,
                                                                iCommentsImage,
                                                                iVoidRemarks,
                                                                iServePriority,
                                                                CommonPosSalesPreOrderBodyFields[9], //TaxCode
                                                                CommonPosSalesPreOrderBodyFields[10]//iPOSSlNo
                                                              };

        /// <summary>
        /// Sales return line list of eleven names. It names iSetQty and sLineNarration directly,
        /// adds iDynamicSetSlNo and iProductType, and takes common entries 2, 3, 4, 9 and 10, then
        /// iKdsConfigId and iKdsId. It does not include iTaxCode, sComplimentaryRemarks, sRate or
        /// sGross.
        /// </summary>
        public static string[] SalesReturnBodyFields = { iSetQty, //Qty
                                                        sLineNarration, //sLineNarration
                                                        iDynamicSetSlNo,
                                                        iProductType,
                                                        CommonPosSalesPreOrderBodyFields[2], //iChildCount
                                                        CommonPosSalesPreOrderBodyFields[3], // txtServiceCharge
                                                        CommonPosSalesPreOrderBodyFields[4],//txtDynamicSetRate
                                                        CommonPosSalesPreOrderBodyFields[9], //TaxCode
                                                        CommonPosSalesPreOrderBodyFields[10],//iPOSSlNo
                                                        iKdsConfigId,
                                                        iKdsId
                                                     };

        /// <summary>
        /// A single-name list holding only iPaymentType, the same name that
        /// PosHeaderExtraFieldNames.RetailCreditNoteBodyFields holds.
        /// </summary>
        public static string[] RetailItemExcSpoilJournalBodyFields = { iPaymentType};
    }
}
