/*
 * Maps numeric voucher field IDs and display names to "table.column" strings held in one lookup
 * array, and builds qualified column names from them. Every public method finds an entry by a
 * linear scan of arrFields. GetTableName then splits that entry's Tag on the dot and, for most
 * fields, adds an underscore and the value of FConvert.GetYearId to the table part. Both lookups
 * fall back to the first entry when nothing matches, so a missing ID or name never throws and
 * instead resolves to Document No. Entries with an empty Tag give an empty string from
 * GetTableName.
 */
using System;
using System.Xml.Serialization;
using Focus.Common.DataStructs;

namespace Focus.TranSettings.BL
{
    /// <summary>
    /// Holds no state beyond arrFields, which is an instance field initializer, so each instance
    /// gets its own array and edits to it affect only that instance.
    /// </summary>
    public class VoucherFields
    {
        /// <summary>
        /// Array order matters: entry 0 is the fallback for every failed lookup, and when an ID or
        /// name repeats, the earlier entry wins. ID 59 appears twice, so GetFieldName(59) returns
        /// "Quantity in base unit", and the later "Quantity In Base" entry is reached only by name.
        /// Several IDs share a Tag, for example 16, 18 and 74 all map to tCore_Data.mAmount1, so a
        /// Tag does not identify a single field. IDs 101 to 107 name the tables that GetTableName
        /// leaves without the suffix.
        /// </summary>
        public IdNamePair[] arrFields = {
            new IdNamePair(){ID = 1, Name = "Document No",					Tag ="tCore_Header.sVoucherNo"},
            new IdNamePair(){ID = 2, Name = "Date",							Tag ="tCore_Header.iDate"},
            new IdNamePair(){ID = 3, Name = "Code",							Tag ="tCore_Data.iCode"},
            new IdNamePair(){ID = 4, Name = "BookNo",						Tag ="tCore_Data.iBookNo"},
            new IdNamePair(){ID = 6, Name = "Due Date",						Tag ="tCore_Data.iDueDate"},
            new IdNamePair(){ID = 7, Name = "Body Due Date",				Tag ="tCore_Data.iDueDate"},
            new IdNamePair(){ID = 8, Name = "Production Batch",				Tag ="" },			                 
            new IdNamePair(){ID = 9, Name = "Bom Size",						Tag ="" }, 							 
            new IdNamePair(){ID = 10, Name = "Header Currency",				Tag ="tCore_Data_FX.iCurrencyId" },
            new IdNamePair(){ID = 11, Name = "Exchange Rate",				Tag ="tCore_Data_FX.fExchangeRate" },
            new IdNamePair(){ID = 12, Name = "Body Code",					Tag ="tCore_Data.iCode" },
            new IdNamePair(){ID = 13, Name = "Body Batch No",				Tag ="tCore_Batch.sBatchNo" },
            new IdNamePair(){ID = 14, Name = "Body Currency",				Tag ="tCore_Data_FX.iCurrencyId" },
            new IdNamePair(){ID = 15, Name = "Body Exchange Rate",			Tag ="tCore_Data_FX.fExchangeRate" },
            new IdNamePair(){ID = 16, Name = "Body Amount",					Tag ="tCore_Data.mAmount1" },
            new IdNamePair(){ID = 18, Name = "Debit",						Tag ="tCore_Data.mAmount1" },
            new IdNamePair(){ID = 19, Name = "Credit",						Tag ="tCore_Data.mAmount2" },
            new IdNamePair(){ID = 20, Name = "Update Stock",				Tag ="tCore_Header.bUpdateStocks" },
            new IdNamePair(){ID = 21, Name = "Raise Cash Receipt",			Tag ="" },
            new IdNamePair(){ID = 22, Name = "Reserve Quantity",			Tag ="" },
            new IdNamePair(){ID = 23, Name = "Product",						Tag ="tCore_Indta.iProduct" },
            new IdNamePair(){ID = 24, Name = "Unit",						Tag ="tCore_Indta.iUnit" },
            new IdNamePair(){ID = 25, Name = "Receipt/Issue",				Tag ="tCore_Indta.iUnit" },
            new IdNamePair(){ID = 26, Name = "Quantity",					Tag ="tCore_Indta.fQuantity" },
            new IdNamePair(){ID = 59, Name = "Quantity in base unit",		Tag ="tCore_Indta.fQuantityInBase" },
            new IdNamePair(){ID = 27, Name = "Rate",						Tag ="tCore_Indta.mRate" },
            new IdNamePair(){ID = 28, Name = "Gross",						Tag ="tCore_Indta.mGross" },
            new IdNamePair(){ID = 29, Name = "LC No",						Tag ="tCore_Header_2.iLCNo" },
            new IdNamePair(){ID = 30, Name = "Quantity breakup",			Tag ="" },
            new IdNamePair(){ID = 31, Name = "Rct/Issue_selection",			Tag ="" },
            new IdNamePair(){ID = 32, Name = "Paymentterms",				Tag ="tCore_Header_2.iPaymentTerms" },
            new IdNamePair(){ID = 33, Name = "Header Tag",					Tag ="" },
            new IdNamePair(){ID = 34, Name = "Body Tag",					Tag ="" },
            new IdNamePair(){ID = 35, Name = "Link",						Tag ="tCore_Links.iLinkId" },
            new IdNamePair(){ID = 36, Name = "Mfg Date",					Tag ="tCore_Batch.iMfDate" },
            new IdNamePair(){ID = 37, Name = "Expiry Date",					Tag ="tCore_Batch.iExpiryDate" },
            new IdNamePair(){ID = 38, Name = "RMA No",						Tag ="tCore_Rma.sRmaNo" },
            new IdNamePair(){ID = 39, Name = "Body Book No",				Tag ="tCore_Data.iBookNo" },
            new IdNamePair(){ID = 40, Name = "Update FA",					Tag ="tCore_Header.bUpdateFA" },
            new IdNamePair(){ID = 41, Name = "Alternate Qty",				Tag ="tCore_Indta.fAlternateQty" },
            new IdNamePair(){ID = 42, Name = "Brs",							Tag ="tCore_Data.bBrs" }, 
            new IdNamePair(){ID = 43, Name = "Cancelled",					Tag ="tCore_Header.bCancelled" },
            new IdNamePair(){ID = 44, Name = "Checked",						Tag ="tCore_Data.bChecked" },
            new IdNamePair(){ID = 45, Name = "COGS",						Tag ="tCore_Data.bCOGS" },
            new IdNamePair(){ID = 46, Name = "Currrency Id",				Tag ="tCore_Data_FX.iCurrencyId" },
            new IdNamePair(){ID = 47, Name = "Entry Id",					Tag ="tCore_Header.iEntryId" },
            new IdNamePair(){ID = 48, Name = "FA Tag",						Tag ="tCore_Data.iFaTag" },
            new IdNamePair(){ID = 49, Name = "FxAmount1",					Tag ="tCore_Data_FX.mFXAmount1" },
            new IdNamePair(){ID = 50, Name = "FxAmount2",					Tag ="tCore_Data_FX.mFxAmount2" },
            new IdNamePair(){ID = 51, Name = "Inv Tag",						Tag ="tCore_Data.iInvTag" }, 
            new IdNamePair(){ID = 52, Name = "IsSetName",					Tag ="tCore_Indta.bIsSetName" },
            new IdNamePair(){ID = 53, Name = "Original Amount",				Tag ="tCore_Data.mOriginalAmount" },
            new IdNamePair(){ID = 54, Name = "Original Gross",				Tag ="tCore_Data_FX.mOriginalGross" },
            new IdNamePair(){ID = 55, Name = "Original Rate",				Tag ="tCore_Data_FX.mOriginalRate" },
            new IdNamePair(){ID = 56, Name = "PostCashEntry",				Tag ="tCore_Header.bPostCashEntry" }, 
            new IdNamePair(){ID = 57, Name = "QC Status",					Tag ="tCore_Indta.iQCStatus" },
            new IdNamePair(){ID = 58, Name = "Qc Pending",					Tag ="tCore_Indta.bQCPending" },
            new IdNamePair(){ID = 59, Name = "Quantity In Base",			Tag ="tCore_Indta.fQuantityInBase" },
            new IdNamePair(){ID = 60, Name = "Special Meaning",				Tag ="tCore_Data.bSpecialMeaning" },
            new IdNamePair(){ID = 61, Name = "Suspended",					Tag ="tCore_Header.bSuspended" },
            new IdNamePair(){ID = 62, Name = "Suspended Base Saved",		Tag ="tCore_Data.bSuspendBaseSaved" },
            new IdNamePair(){ID = 63, Name = "Suspended Link Saved",		Tag ="tCore_Data.bSuspendLinkSaved" },
            new IdNamePair(){ID = 64, Name = "Suspended Reservation",		Tag ="tCore_Data.bSuspendReservation" },
            new IdNamePair(){ID = 65, Name = "Suspended Update FA",			Tag ="tCore_Data.bSuspendUpdateFA" },
            new IdNamePair(){ID = 66, Name = "Suspended Update Stocks",		Tag ="tCore_Data.bSuspendUpdateStocks" },
            new IdNamePair(){ID = 67, Name = "Stock Value",					Tag ="tCore_Indta.mStockValue" },
            new IdNamePair(){ID = 68, Name = "Tag Id",						Tag ="" },					
            new IdNamePair(){ID = 69, Name = "Tag Value",					Tag ="" },					
            new IdNamePair(){ID = 70, Name = "TDS Cert Prepared",			Tag ="tCore_Header.bTDSCertPrepared" },
            new IdNamePair(){ID = 71, Name = "TDS Paid",					Tag ="tCore_Header.bTDSPaid" },
            new IdNamePair(){ID = 72, Name = "Type",						Tag ="tCore_Data.iType" },
            new IdNamePair(){ID = 73, Name = "User Id",						Tag ="tCore_Header.iUserId" },
            new IdNamePair(){ID = 74, Name = "Amount1",						Tag ="tCore_Data.mAmount1" },
            new IdNamePair(){ID = 75, Name = "Net Amount",					Tag ="tCore_Data.mAmount2" },
            new IdNamePair(){ID = 76, Name = "Serial No",					Tag ="tCore_Data.iSerialNo" },
            new IdNamePair(){ID = 77, Name = "Batch Quantity",				Tag ="tCore_Batch.fQuantity" },
            new IdNamePair(){ID = 78, Name = "Modified By",					Tag ="tCore_Header.iModifiedBy" },
            new IdNamePair(){ID = 79, Name = "Created Date",				Tag ="tCore_Header.iCreatedDate" },
            new IdNamePair(){ID = 80, Name = "Created Time",				Tag ="tCore_Header.iCreatedTime" },
            new IdNamePair(){ID = 81, Name = "Modified Date",				Tag ="tCore_Header.iModifiedDate" },
            new IdNamePair(){ID = 82, Name = "Modified Time",				Tag ="tCore_Header.iModifiedTime" },
            new IdNamePair(){ID = 101, Name = "Redeemed point",				Tag ="vPos_MemberPoints.RedPoints" },
            new IdNamePair(){ID = 102, Name = "Opening balance",			Tag ="vPos_MemberPoints.OpeningBalance" },
            new IdNamePair(){ID = 103, Name = "Point earned",				Tag ="vPos_MemberPoints.Points" },
            new IdNamePair(){ID = 104, Name = "Expiry date",				Tag ="vPos_MemberPoints.iExpiryDate" },
            new IdNamePair(){ID = 105, Name = "Point status",				Tag ="vPos_MemberPoints.PointsStatus" },
            new IdNamePair(){ID = 106, Name = "Points reversal",			Tag ="vPos_MemberPoints.Reversal" },
            new IdNamePair(){ID = 107, Name = "Points balance",				Tag ="mPos_Member_PointsAvl.fPoints" }
        };

        public string GetFieldName(int FieldId)
        {
            // An unknown ID gives index 0, so GetFieldName(5) returns "Document No" rather than
            // failing.
            return arrFields[GetIndex(FieldId)].Name;
        }

        public int GetFieldId(string FieldName)
        {
            // Name matching is exact and case-sensitive, so "Expiry date" finds ID 104 while
            // "Expiry Date" finds 37. An unmatched name returns 1, the ID of the first entry.
            return arrFields[GetIndex(FieldName)].ID;
        }
        /// <summary>
        /// The suffix is added to every table except those of fields 101 to 107, which
        /// are used without it. An unknown ID
        /// resolves to entry 0, so it yields the Document No column.
        /// </summary>
        public string GetTableName(int FieldId, int iComp)
        {
            string sTableName = string.Empty;
            // The Tag is expected in "table.column" form. An empty Tag splits into a single
            // element, skips the block below and leaves the result empty.
            string[] strArrayRes = Convert.ToString(arrFields[GetIndex(FieldId)].Tag).Split('.');
            if (strArrayRes != null && strArrayRes.Length > 1)
            {
                // ID 100 has no entry, so it resolves to entry 0 and breaks here. It comes back as
                // "tCore_Header.sVoucherNo" with no suffix, while any other unknown ID, such as 5,
                // gets the suffix added.
                switch (FieldId)
                {
                    case 100:
                    case 102:
                        break;
                    default:
                        // Case 102 already breaks above, so only 101, 103 to 107 are actually
                        // filtered here. Example: ID 23 with a year ID of 5 becomes
                        // "tCore_Indta_5.iProduct".
                        if (FieldId < 101 || FieldId > 107)
                        strArrayRes[0] = strArrayRes[0] + GetSuffix(iComp);
                        break;
                }
                // Only the first two dot-separated parts are used; anything after a second dot is
                // dropped.
                sTableName = string.Format("{0}.{1}", strArrayRes[0], strArrayRes[1]);
            }
            return sTableName;
        }
        /// <summary>
        /// Like the ID overload, this one adds the year suffix to every table except the
        /// vPos_/mPos_ loyalty-point tables.
        /// </summary>
        public string GetTableName(string FieldName, int iComp)
        {
            string sTableName = string.Empty;
            // An unmatched name falls back to entry 0, the Document No column, which then gets the
            // suffix.
            IdNamePair objField = arrFields[GetIndex(FieldName)];
            string[] strArrayRes = Convert.ToString(objField.Tag).Split('.');
            if (strArrayRes != null && strArrayRes.Length > 1)
            {
                // The range test uses the matched entry's ID, not a switch. The name "Points
                // balance" (ID 107) therefore stays "mPos_Member_PointsAvl.fPoints", while
                // "Quantity" becomes "tCore_Indta" plus the suffix, then ".fQuantity".
                if (objField.ID < 101 || objField.ID > 107)
                strArrayRes[0] = strArrayRes[0] + GetSuffix(iComp);
                sTableName = string.Format("{0}.{1}", strArrayRes[0], strArrayRes[1]);
            }
            return sTableName;
        }

        /// <summary>
        /// Returns the position of the first entry whose ID equals Id, or 0 when none does. Callers
        /// cannot tell a miss from a real match on entry 0.
        /// </summary>
        private int GetIndex(int Id)
        {
            int i = 0;
            for (i = 0; i < arrFields.Length; ++i)
            {
                if (arrFields[i].ID == Id)
                    return i;
            }
            // Returning 0 instead of an out-of-range index keeps the array access in every caller
            // from throwing on a miss.
            return 0;
        }
        /// <summary>
        /// Performs the same scan by Name with ordinal, case-sensitive equality, and 0 again
        /// doubles as the not-found result.
        /// </summary>
        private int GetIndex(string Name)
        {
            int i = 0;
            for (i = 0; i < arrFields.Length; ++i)
            {
                if (arrFields[i].Name == Name)
                    return i;
            }
            return 0;
        }

        private string GetSuffix(int iCompId)
        {
            // The table suffix is an underscore followed by whatever FConvert.GetYearId returns
            // for iCompId; a result of 5 gives "_5".
            return string.Format("_{0}", FConvert.GetYearId(iCompId));
        }

    }

}
