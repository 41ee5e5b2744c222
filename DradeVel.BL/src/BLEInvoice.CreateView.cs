/*
 * Builds and runs SQL view definitions that flatten e-invoice data for one voucher type and
 * financial year, driven by a list of field-mapping rows. CreateEInvoiceView makes several passes
 * over the mappings. The first passes build extra LEFT JOIN clauses into strSQLJoins and matching
 * " AND ..." filters into sCondition. Later passes group rows by iBDSIPRE and append aliased
 * select expressions to strSQLColumns, each alias prefixed per group (Buyer, BuyerShipping,
 * Dispatch, Shipping, Item, Payment, Reference, Export). The pieces are then assembled into one
 * CREATE or ALTER VIEW statement and executed. A second, fixed view over the GST preference tables
 * is written afterwards. Table aliases such as tdtag{n}info and thbtag{n}info used in the select
 * list come from the joins built in the first passes, so the join passes and the column passes
 * must stay consistent.
 */
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using TelsaRix.Schema;
using Focus.GSTN.API;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;
using Newtonsoft.Json;
using ClosedXML.Excel;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using Font = iTextSharp.text.Font;
using System.Security.Cryptography;

namespace DradeVel.BL
{
    public partial class BLEInvoice
    {
        #region "CreateEInvoiceView"

        /// <summary>
        /// This function is used to create E-Invoice voucher based view
        /// </summary>
        /// <param name="iCompanyId">Specify Company Id</param>
        /// <param name="_EInvoice">Specify E Invoice Data Structure</param>
        /// <param name="bCNDN">Specify CNDNCheck</param>
        /// <param name="strError">Specify OUT parameter for Out string Error</param>
        /// <returns>TRUE or FALSE</returns>
        public bool CreateEInvoiceView(Int32 iCompanyId, EInvoice _EInvoice, Boolean bCNDN, ref String strError)
        {
            // The whole build runs inside one try block. Only an exception that reaches the catch
            // turns the result into false. Text that the helper calls write into the local sError
            // is not copied into strError, so the method can still return true after a helper
            // reports an error that way.
            try
            {
                // bHSNCheck is never set to true in this method, so the preferences view below is
                // always rebuilt.
                bool bHSNCheck = false;
                // bSubLedger chooses where the bookac alias comes from. When true, it is a sub
                // ledger found through body tag 50. When false, it is the account named by
                // data.iBookNo.
                Boolean bSubLedger = false;
                string sError = string.Empty;
                // strSQLEInfo holds the final statement. strSQLColumns collects select
                // expressions, each ending in a comma. strSQLJoins collects extra joins that are
                // placed after the fixed joins.
                StringBuilder strSQLEInfo = new StringBuilder();
                StringBuilder strSQLColumns = new StringBuilder();
                StringBuilder strSQLJoins = new StringBuilder();
                // sCondition collects filter fragments that each start with " AND ". This lets
                // them be appended directly after the fixed WHERE clause.
                string sCondition = string.Empty;
                List<EInvoiceMapping> oEInvoiceMapping = _EInvoice.EInvoiceMapping;
                List<EInvoiceMapping> oEInvoiceMappingTemp = new List<EInvoiceMapping>();
                // For item and export rows, a mapped column in this list is read from the indta,
                // tbatch or tcurrency alias instead of the table chosen by iHBSFM.
                List<string> lstQty = new List<string> { "fQuantity", "iUnit", "mRate", "sBatchNo", "iExpiryDate", "iMfDate", "iCurrencyId" };
                // iYearId is the numeric suffix of every year-partitioned table and view name in
                // the generated SQL. For example, year 5 gives tCore_Header_5.
                int iYearId = GetiYearID.iYearID;
                // These two hold the tag column numbers read from the account/inventory tag
                // settings. They stay 0 if no such setting exists, and 0 never equals a positive
                // column id in the tag pass.
                Int32 iFaTagColumn = 0;
                Int32 iInvTagColumn = 0;
                if (_BLGen.IsSubLedgerEnabledOnGST(iCompanyId))
                {
                    bSubLedger = true;
                }
                // The core master list maps a mapping's iMasterLink to a master name, which is
                // used to build vmCore_{name}_{year} view names in the master-link pass.
                List<FCoreMaster> _FCoreMaster = _BLGen.GetFCoreMasters();

                // Each setting with iFieldId 0 gives the financial tag column and each with
                // iFieldId 1 gives the inventory tag column. Other field ids are ignored, and when
                // several rows share a field id the last one wins.
                List<AcctInventoryTags> _oAcctInventoryTags = _BLGen.GetAcctInventoryTags(iCompanyId, ref sError);
                if (_oAcctInventoryTags != null && _oAcctInventoryTags.Count > 0)
                {
                    foreach (AcctInventoryTags _AcctInventoryTags in _oAcctInventoryTags)
                    {
                        if (_AcctInventoryTags.iFieldId == 0)
                        {
                            iFaTagColumn = _AcctInventoryTags.iValue;
                        }
                        else if (_AcctInventoryTags.iFieldId == 1)
                        {
                            iInvTagColumn = _AcctInventoryTags.iValue;
                        }
                    }
                }

                // The tag-join pass selects master-keyed rows with iHBSFM 5, but skips sColumn
                // "1", "2" and "50". Later code reads column 1 from bookac and column 2 from
                // product, and tag 50 is the one the sub-ledger join uses.
                oEInvoiceMappingTemp = oEInvoiceMapping.Where(x => x.sTablePkey == "iMasterId" && x.iHBSFM == 5 && x.sColumn != "1" && x.sColumn != "2" && x.sColumn != 50.ToString()).ToList();
                if (oEInvoiceMappingTemp.Count > 0)
                {
                    // Convert.ToInt32 throws on a non-numeric sColumn, which ends the method
                    // through the catch with false. Rows with 0 or a negative column are dropped,
                    // so "3" is kept and "0" is not.
                    oEInvoiceMappingTemp = oEInvoiceMappingTemp.Where(x => Convert.ToInt32(x.sColumn) > 0).ToList();

                    // Table names already joined are recorded here, so each tag master table is
                    // joined at most once, keyed on the first row that names it.
                    List<String> oTagColumns = new List<string>();
                    foreach (var item in oEInvoiceMappingTemp)
                    {
                        int colId = 0;
                        if (Int32.TryParse(item.sColumn, out colId))
                        {
                            if (!oTagColumns.Contains(item.sTableName))
                            {
                                // When a column is the financial or inventory tag column, its
                                // master is joined directly on data.iFaTag or data.iInvTag. For
                                // example, with year 5, table T and column 3 equal to
                                // iFaTagColumn, this emits " LEFT JOIN T_5 tdtag3info ON
                                // tdtag3info.iMasterId = data.iFaTag".
                                if (colId == iFaTagColumn)
                                {
                                    strSQLJoins.AppendFormat(" LEFT JOIN {1}_{0} tdtag{2}info ON tdtag{2}info.iMasterId = data.iFaTag", iYearId, item.sTableName, item.sColumn);
                                }
                                else if (colId == iInvTagColumn)
                                {
                                    strSQLJoins.AppendFormat(" LEFT JOIN {1}_{0} tdtag{2}info ON tdtag{2}info.iMasterId = data.iInvTag", iYearId, item.sTableName, item.sColumn);
                                }
                                else
                                {
                                    // Any other tag column goes through the per-body tag table
                                    // aliased td{n}tag, and then to its master via iTag{n}. Column
                                    // 4 uses td4tag.iTag4 joined to tdtag4info.
                                    strSQLJoins.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} td{1}tag ON (td{1}tag.iBodyId = data.iBodyId)", iYearId, item.sColumn);
                                    strSQLJoins.AppendFormat(" LEFT JOIN {1}_{0} tdtag{2}info ON tdtag{2}info.iMasterId = td{2}tag.iTag{2}", iYearId, item.sTableName, item.sColumn);
                                }
                                oTagColumns.Add(item.sTableName);
                                // Each joined tag master adds a filter that keeps rows whose tag
                                // master has iTreeId 0 or has no match. ISNULL turns a missing
                                // LEFT JOIN row into 0.
                                sCondition += string.Format(" AND ISNULL(tdtag{0}info.iTreeId, 0) = 0", item.sColumn);
                            }
                        }
                    }
                }
                // The master-link pass takes every row with iDataType 12 and a positive
                // iMasterLink. These are header or body fields that hold a master id, and each is
                // joined to that master's vmCore view as thbtag{column}info.
                oEInvoiceMappingTemp = oEInvoiceMapping.Where(x => x.iDataType == 12 && x.iMasterLink > 0).ToList();
                if (oEInvoiceMappingTemp.Count > 0)
                {
                    List<String> oTags = new List<string>();
                    foreach (var item in oEInvoiceMappingTemp)
                    {
                        // A row whose iMasterLink is not in the core master list gets no join and
                        // no filter here.
                        if (_FCoreMaster.Where(x => x.iMasterTypeId == item.iMasterLink).Count() > 0)
                        {
                            string sTargetTableName = _FCoreMaster.Where(x => x.iMasterTypeId == item.iMasterLink).ToList()[0].sMasterName;
                            // The master named "Item" is read from the view for "Product", so the
                            // join targets vmCore_Product_{year}.
                            if (sTargetTableName == "Item")
                            {
                                sTargetTableName = "Product";
                            }
                            // The duplicate key is the master link followed directly by the column
                            // name. For example, link 7 with column iX gives "7iX", so each pair
                            // is joined once.
                            if (!oTags.Contains(item.iMasterLink.ToString() + item.sColumn))
                            {
                                // Fields whose table key is iHeaderId are matched on the
                                // voucher-type header table theader. All others are matched on the
                                // body table tbody.
                                if (item.sTablePkey == "iHeaderId")
                                {
                                    strSQLJoins.AppendFormat(" LEFT JOIN vmCore_{1}_{0} thbtag{2}info ON thbtag{2}info.iMasterId = theader.{2}", iYearId, sTargetTableName, item.sColumn);
                                }
                                else
                                {
                                    strSQLJoins.AppendFormat(" LEFT JOIN vmCore_{1}_{0} thbtag{2}info ON thbtag{2}info.iMasterId = tbody.{2}", iYearId, sTargetTableName, item.sColumn);
                                }
                                oTags.Add(item.iMasterLink.ToString() + item.sColumn);
                                sCondition += string.Format(" AND ISNULL(thbtag{0}info.iTreeId, 0) = 0", item.sColumn);
                            }
                        }
                    }
                }

                // Group 1 rows produce Buyer-prefixed columns. A positive numeric sColumn means
                // the value is the party master's sMasterColumn on bookac. Otherwise sColumn names
                // a column of theader.
                oEInvoiceMappingTemp = oEInvoiceMapping.Where(x => x.iBDSIPRE == 1).ToList();
                foreach (var item in oEInvoiceMappingTemp)
                {
                    Boolean bPurchaseMaster = false;
                    Int32 iColId = 0;
                    string sDataTable = string.Empty;
                    // The e-invoice field name is stripped of spaces, hyphens, slashes and
                    // underscores to form the alias suffix. For example, "Lgl Nm" gives
                    // BuyerLglNm, and "Addr-1" gives BuyerAddr1.
                    string eInvoiceColumnTemp = item.sEInvoiceColumn.Replace(" ", "").Replace("-", "").Replace("/", "").Replace("_", "");
                    string sDataColumn = string.Empty;
                    if (Int32.TryParse(item.sColumn, out iColId) && iColId > 0)
                    {
                        bPurchaseMaster = true;
                    }
                    if (bPurchaseMaster)
                    {
                        sDataColumn = item.sMasterColumn;
                        sDataTable = "bookac";
                    }
                    else
                    {
                        sDataColumn = item.sColumn;
                        sDataTable = "theader";
                    }

                    // A Gstin row also exposes bookac.iMasterId as BuyerMasterId, whichever table
                    // the GSTIN itself is read from.
                    if (eInvoiceColumnTemp == "Gstin")
                    {
                        strSQLColumns.AppendFormat("bookac.iMasterId BuyerMasterId,");
                    }

                    // When the row has no source column, empty-string placeholders are emitted
                    // under the same aliases. This keeps the view's column set the same whether or
                    // not a field is mapped.
                    if (!string.IsNullOrWhiteSpace(sDataColumn))
                    {
                        strSQLColumns.AppendFormat("{0}.{1} Buyer{2},", sDataTable, sDataColumn, eInvoiceColumnTemp);
                        // Date-typed rows (iDataType 4) also get a DisplayDate column from
                        // dbo.fGST_GetDateMonth. When the mapped value is non-zero, header.iDate
                        // is formatted; otherwise the mapped value is formatted.
                        if (item.iDataType == 4)
                        {
                            strSQLColumns.AppendFormat("CASE WHEN (ISNULL({0}.{1},0) <> 0) THEN dbo.fGST_GetDateMonth(header.iDate) ELSE " +
                                " dbo.fGST_GetDateMonth({0}.{1}) END as Buyer{2}DisplayDate,", sDataTable, sDataColumn, eInvoiceColumnTemp);
                        }
                        // Rows whose master data type is 12 also get a DisplayName column. It
                        // reads the same table's column with "Name" appended, so column C on
                        // bookac becomes bookac.CName.
                        if (item.iMasterDataType == 12)
                        {
                            strSQLColumns.AppendFormat("{0}.{1}{3} Buyer{2}DisplayName,", sDataTable, sDataColumn, eInvoiceColumnTemp, "Name");
                        }
                    }
                    else
                    {
                        strSQLColumns.AppendFormat("'' Buyer{0},", eInvoiceColumnTemp);
                        if (item.iDataType == 4)
                        {
                            strSQLColumns.AppendFormat("'' Buyer{0}DisplayDate,", eInvoiceColumnTemp);
                        }
                        if (item.iMasterDataType == 12)
                        {
                            strSQLColumns.AppendFormat("'' Buyer{0}DisplayName,", eInvoiceColumnTemp);
                        }
                    }
                }

                // Group 8 rows produce BuyerShipping-prefixed columns. Column "1" reads from
                // bookac, and any other positive column reads from the tdtag{n}info alias that the
                // tag-join pass defines. Non-numeric columns read from theader.
                oEInvoiceMappingTemp = oEInvoiceMapping.Where(x => x.iBDSIPRE == 8).ToList();
                if (oEInvoiceMappingTemp.Count > 0)
                {
                    foreach (var item in oEInvoiceMappingTemp)
                    {
                        Boolean bBilltoMaster = false;
                        Int32 iColId = 0;
                        string sDataTable = string.Empty;
                        string sDataColumn = string.Empty;
                        string eInvoiceColumnTemp = item.sEInvoiceColumn.Replace(" ", "").Replace("-", "").Replace("/", "").Replace("_", "");
                        if (Int32.TryParse(item.sColumn, out iColId) && iColId > 0)
                        {
                            bBilltoMaster = true;
                        }
                        if (bBilltoMaster)
                        {
                            if (item.sColumn == "1")
                            {
                                sDataTable = "bookac";
                            }
                            else
                            {
                                sDataTable = string.Format("tdtag{0}info", item.sColumn);
                            }
                            sDataColumn = item.sMasterColumn;
                        }
                        else
                        {
                            sDataTable = "theader";
                            sDataColumn = item.sColumn;
                        }

                        // The shipping party id is exposed as BuyerShippingMasterId. It comes from
                        // bookac for column "1", from the tag master alias for other columns, and
                        // is 0 when sColumn is blank.
                        if (eInvoiceColumnTemp == "Gstin")
                        {
                            if (!string.IsNullOrWhiteSpace(item.sColumn))
                            {
                                if (item.sColumn == "1")
                                {
                                    strSQLColumns.AppendFormat("bookac.iMasterId BuyerShippingMasterId,");
                                }
                                else
                                {
                                    strSQLColumns.AppendFormat("tdtag{0}info.iMasterId BuyerShippingMasterId,", item.sColumn);
                                }
                            }
                            else
                            {
                                strSQLColumns.AppendFormat("0 BuyerShippingMasterId,");
                            }
                        }

                        if (!string.IsNullOrWhiteSpace(sDataColumn))
                        {
                            strSQLColumns.AppendFormat("{0}.{1} BuyerShipping{2},", sDataTable, sDataColumn, eInvoiceColumnTemp);
                            if (item.iDataType == 4)
                            {
                                strSQLColumns.AppendFormat("CASE WHEN (ISNULL({0}.{1},0) <> 0) THEN dbo.fGST_GetDateMonth(header.iDate) ELSE " +
                                    " dbo.fGST_GetDateMonth({0}.{1}) END as BuyerShipping{2}DisplayDate,", sDataTable, sDataColumn, eInvoiceColumnTemp);
                            }
                            if (item.iMasterDataType == 12)
                            {
                                strSQLColumns.AppendFormat("{0}.{1}{3} BuyerShipping{2}DisplayName,", sDataTable, sDataColumn, eInvoiceColumnTemp, "Name");
                            }
                        }
                        else
                        {
                            strSQLColumns.AppendFormat("'' BuyerShipping{0},", eInvoiceColumnTemp);
                            if (item.iDataType == 4)
                            {
                                strSQLColumns.AppendFormat("'' BuyerShipping{0}DisplayDate,", eInvoiceColumnTemp);
                            }
                            if (item.iMasterDataType == 12)
                            {
                                strSQLColumns.AppendFormat("'' BuyerShipping{0}DisplayName,", eInvoiceColumnTemp);
                            }
                        }
                    }
                }
                else
                {
                    // With no group 8 rows, fixed defaults are emitted so the view still has the
                    // master id, GSTIN, names, address lines, location, PIN, state, phone and
                    // e-mail columns under the BuyerShipping prefix. Text columns default to ''
                    // and PIN and state default to 0.
                    strSQLColumns.AppendFormat("0 BuyerShippingMasterId,'' BuyerShippingGstin,'' BuyerShippingLglNm,'' BuyerShippingTrdNm,'' BuyerShippingAddr1,'' BuyerShippingAddr2,");
                    strSQLColumns.AppendFormat("'' BuyerShippingLoc,0 BuyerShippingPin,0 BuyerShippingState,'' BuyerShippingPh,'' BuyerShippingEm,");
                }

                // Group 2 rows produce Dispatch-prefixed columns. The Shipping, Item, Payment,
                // Reference and Export groups below resolve their source table the same way, with
                // some group-specific additions.
                oEInvoiceMappingTemp = oEInvoiceMapping.Where(x => x.iBDSIPRE == 2).ToList();
                foreach (var item in oEInvoiceMappingTemp)
                {
                    Boolean bDispatchmaster = false;
                    Int32 iColId = 0;
                    string sDataTable = string.Empty;
                    string eInvoiceColumnTemp = item.sEInvoiceColumn.Replace(" ", "").Replace("-", "").Replace("/", "").Replace("_", "");
                    string sDataColumn = string.Empty;
                    // A row reads from a master when sColumn is a positive number, or when it is a
                    // master-linked field (iDataType 12 with a positive iMasterLink).
                    if (Int32.TryParse(item.sColumn, out iColId) && iColId > 0)
                    {
                        bDispatchmaster = true;
                    }
                    else if (item.iDataType == 12 && item.iMasterLink > 0)
                    {
                        bDispatchmaster = true;
                    }

                    if (bDispatchmaster)
                    {
                        // For master-keyed rows, column 1 maps to bookac, column 2 to product, and
                        // any other column to the tag master alias. For master-linked header or
                        // body fields, the thbtag alias's sName is read instead.
                        if (item.sTablePkey == "iMasterId")
                        {
                            sDataColumn = item.sMasterColumn;
                            if (iColId == 1)
                            {
                                sDataTable = "bookac";
                            }
                            else if (iColId == 2)
                            {
                                sDataTable = "product";
                            }
                            else
                            {
                                sDataTable = string.Format("tdtag{0}info", item.sColumn);
                            }
                        }
                        else
                        {
                            sDataColumn = "sName";
                            sDataTable = string.Format("thbtag{0}info", item.sColumn);
                        }
                    }
                    else
                    {
                        sDataColumn = item.sColumn;
                        // Plain fields pick their table by iHBSFM: 1 theader, 2 tbody, 3 tscreen
                        // (the body screen data), and 4 tfooter (the footer screen data).
                        if (item.iHBSFM == 1)
                        {
                            sDataTable = "theader";
                        }
                        else if (item.iHBSFM == 2)
                        {
                            sDataTable = "tbody";
                        }
                        else if (item.iHBSFM == 3)
                        {
                            sDataTable = "tscreen";
                        }
                        else if (item.iHBSFM == 4)
                        {
                            sDataTable = "tfooter";
                            // Footer columns are stored as mInput..., while mappings name them
                            // fmInput.... The replace turns "fmInput3" into "mInput3".
                            sDataColumn = sDataColumn.Replace("fmInput", "mInput");
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(sDataColumn))
                    {
                        strSQLColumns.AppendFormat("{0}.{1} Dispatch{2},", sDataTable, sDataColumn, eInvoiceColumnTemp);
                        if (item.iDataType == 4)
                        {
                            strSQLColumns.AppendFormat("CASE WHEN (ISNULL({0}.{1},0) <> 0) THEN dbo.fGST_GetDateMonth(header.iDate) ELSE " +
                                " dbo.fGST_GetDateMonth({0}.{1}) END as Dispatch{2}DisplayDate,", sDataTable, sDataColumn, eInvoiceColumnTemp);
                        }
                        if (item.iMasterDataType == 12)
                        {
                            strSQLColumns.AppendFormat("{0}.{1}{3} Dispatch{2}DisplayName,", sDataTable, sDataColumn, eInvoiceColumnTemp, "Name");
                        }
                    }
                    else
                    {
                        strSQLColumns.AppendFormat("'' Dispatch{0},", eInvoiceColumnTemp);
                        if (item.iDataType == 4)
                        {
                            strSQLColumns.AppendFormat("'' Dispatch{0}DisplayDate,", eInvoiceColumnTemp);
                        }
                        if (item.iMasterDataType == 12)
                        {
                            strSQLColumns.AppendFormat("'' Dispatch{0}DisplayName,", eInvoiceColumnTemp);
                        }
                    }
                }

                // Group 3 rows produce Shipping-prefixed columns, resolved exactly as in the
                // Dispatch group.
                oEInvoiceMappingTemp = oEInvoiceMapping.Where(x => x.iBDSIPRE == 3).ToList();
                foreach (var item in oEInvoiceMappingTemp)
                {
                    Boolean bShippingmaster = false;
                    Int32 iColId = 0;
                    string sDataTable = string.Empty;
                    string eInvoiceColumnTemp = item.sEInvoiceColumn.Replace(" ", "").Replace("-", "").Replace("/", "").Replace("_", "");
                    string sDataColumn = string.Empty;
                    if (Int32.TryParse(item.sColumn, out iColId) && iColId > 0)
                    {
                        bShippingmaster = true;
                    }
                    else if (item.iDataType == 12 && item.iMasterLink > 0)
                    {
                        bShippingmaster = true;
                    }

                    if (bShippingmaster)
                    {
                        if (item.sTablePkey == "iMasterId")
                        {
                            sDataColumn = item.sMasterColumn;
                            if (iColId == 1)
                            {
                                sDataTable = "bookac";
                            }
                            else if (iColId == 2)
                            {
                                sDataTable = "product";
                            }
                            else
                            {
                                sDataTable = string.Format("tdtag{0}info", item.sColumn);
                            }
                        }
                        else
                        {
                            sDataColumn = "sName";
                            sDataTable = string.Format("thbtag{0}info", item.sColumn);
                        }
                    }
                    else
                    {
                        sDataColumn = item.sColumn;
                        if (item.iHBSFM == 1)
                        {
                            sDataTable = "theader";
                        }
                        else if (item.iHBSFM == 2)
                        {
                            sDataTable = "tbody";
                        }
                        else if (item.iHBSFM == 3)
                        {
                            sDataTable = "tscreen";
                        }
                        else if (item.iHBSFM == 4)
                        {
                            sDataTable = "tfooter";
                            sDataColumn = sDataColumn.Replace("fmInput", "mInput");
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(sDataColumn))
                    {
                        strSQLColumns.AppendFormat("{0}.{1} Shipping{2},", sDataTable, sDataColumn, eInvoiceColumnTemp);
                        if (item.iDataType == 4)
                        {
                            strSQLColumns.AppendFormat("CASE WHEN (ISNULL({0}.{1},0) <> 0) THEN dbo.fGST_GetDateMonth(header.iDate) ELSE " +
                                " dbo.fGST_GetDateMonth({0}.{1}) END as Shipping{2}DisplayDate,", sDataTable, sDataColumn, eInvoiceColumnTemp);
                        }
                        if (item.iMasterDataType == 12)
                        {
                            strSQLColumns.AppendFormat("{0}.{1}{3} Shipping{2}DisplayName,", sDataTable, sDataColumn, eInvoiceColumnTemp, "Name");
                        }
                    }
                    else
                    {
                        strSQLColumns.AppendFormat("'' Shipping{0},", eInvoiceColumnTemp);
                        if (item.iDataType == 4)
                        {
                            strSQLColumns.AppendFormat("'' Shipping{0}DisplayDate,", eInvoiceColumnTemp);
                        }
                        if (item.iMasterDataType == 12)
                        {
                            strSQLColumns.AppendFormat("'' Shipping{0}DisplayName,", eInvoiceColumnTemp);
                        }
                    }

                }

                // Group 4 rows produce Item-prefixed columns. bIsScreen marks values from the body
                // or footer screen tables, which also carry a calculated counterpart.
                oEInvoiceMappingTemp = oEInvoiceMapping.Where(x => x.iBDSIPRE == 4).ToList();
                foreach (var item in oEInvoiceMappingTemp)
                {
                    Boolean bItemmaster = false;
                    Boolean bIsScreen = false;
                    Int32 iColId = 0;
                    string sDataTable = string.Empty;
                    string eInvoiceColumnTemp = item.sEInvoiceColumn.Replace(" ", "").Replace("-", "").Replace("/", "").Replace("_", "");
                    string sDataColumn = string.Empty;
                    if (Int32.TryParse(item.sColumn, out iColId) && iColId > 0)
                    {
                        bItemmaster = true;
                    }
                    else if (item.iDataType == 12 && item.iMasterLink > 0)
                    {
                        bItemmaster = true;
                    }

                    if (bItemmaster)
                    {
                        if (item.sTablePkey == "iMasterId")
                        {
                            sDataColumn = item.sMasterColumn;
                            if (iColId == 1)
                            {
                                sDataTable = "bookac";
                            }
                            else if (iColId == 2)
                            {
                                sDataTable = "product";
                            }
                            else
                            {
                                sDataTable = string.Format("tdtag{0}info", item.sColumn);
                            }
                        }
                        else
                        {
                            sDataColumn = "sName";
                            sDataTable = string.Format("thbtag{0}info", item.sColumn);
                        }
                    }
                    else
                    {
                        sDataColumn = item.sColumn;
                        // Quantity, unit, rate, batch, date and currency columns mapped to the
                        // tCore_Indta_ table are read from the indta alias. Those mapped to
                        // tCore_Batch_ are read from the tbatch alias. Both aliases exist only
                        // when bCNDN is false.
                        if (lstQty.Contains(item.sColumn) && item.sTableName == "tCore_Indta_")   // tCore_Indta_
                        {
                            sDataTable = "indta";
                        }
                        else if (lstQty.Contains(item.sColumn) && item.sTableName == "tCore_Batch_")
                        {
                            sDataTable = "tbatch";
                        }
                        else
                        {
                            if (item.iHBSFM == 1)
                            {
                                sDataTable = "theader";
                            }
                            else if (item.iHBSFM == 2)
                            {
                                sDataTable = "tbody";
                            }
                            else if (item.iHBSFM == 3)
                            {
                                sDataTable = "tscreen";
                                // Screen rows get a CalcValue column in addition to their input
                                // column.
                                bIsScreen = true;
                            }
                            else if (item.iHBSFM == 4)
                            {
                                sDataTable = "tfooter";
                                bIsScreen = true;
                                sDataColumn = sDataColumn.Replace("fmInput", "mInput");
                            }
                        }
                    }

                    // The product description row also exposes ItemMasterId. For credit/debit
                    // notes (bCNDN) the product table is not joined, so 0 is emitted instead of
                    // product.iMasterId.
                    if (eInvoiceColumnTemp == "PrdDesc")
                    {
                        if (bCNDN)
                        {
                            strSQLColumns.AppendFormat("0 ItemMasterId,");
                        }
                        else
                        {
                            strSQLColumns.AppendFormat("product.iMasterId ItemMasterId,");
                        }
                    }
                    if (!string.IsNullOrWhiteSpace(sDataColumn))
                    {
                        // A unit column yields the unit id, the unit's name as Item{X}Desc, and
                        // the product's default base unit name as ItemBase{X}Desc. Both names fall
                        // back to '' through ISNULL.
                        if (sDataColumn == "iUnit")
                        {
                            strSQLColumns.AppendFormat("{0}.{1} Item{2},", sDataTable, sDataColumn, eInvoiceColumnTemp);
                            strSQLColumns.AppendFormat("ISNULL(units.sName,'') Item{2}Desc,", sDataTable, sDataColumn, eInvoiceColumnTemp);
                            strSQLColumns.AppendFormat("ISNULL(product.iDefaultBaseUnitName,'') ItemBase{2}Desc,", sDataTable, sDataColumn, eInvoiceColumnTemp);
                        }
                        else
                        {
                            if (bCNDN)
                            {
                                strSQLColumns.AppendFormat("{0}.{1} Item{2},", sDataTable, sDataColumn, eInvoiceColumnTemp);
                            }
                            else
                            {
                                // Outside credit/debit notes, the Qty field also emits the
                                // base-unit quantity from the same table. For example, an indta
                                // fQuantity mapping gives "indta.fQuantity
                                // ItemQty,indta.fQuantityInBase ItemBaseQty,".
                                if (eInvoiceColumnTemp == "Qty")
                                {
                                    strSQLColumns.AppendFormat("{0}.{1} Item{2},", sDataTable, sDataColumn, eInvoiceColumnTemp);
                                    strSQLColumns.AppendFormat("{0}.fQuantityInBase ItemBase{2},", sDataTable, sDataColumn, eInvoiceColumnTemp);
                                }
                                else
                                {
                                    strSQLColumns.AppendFormat("{0}.{1} Item{2},", sDataTable, sDataColumn, eInvoiceColumnTemp);
                                }
                            }
                            if (bIsScreen)
                            {
                                // The calculated value is read from the matching mVal column.
                                // Footer "fmInput5" becomes "mInput5" above and then "mVal5" here.
                                strSQLColumns.AppendFormat("{0}.{1} Item{2}CalcValue,", sDataTable, sDataColumn.Replace("mInput", "mVal"), eInvoiceColumnTemp);
                            }
                            if (item.iDataType == 4)
                            {
                                strSQLColumns.AppendFormat("CASE WHEN (ISNULL({0}.{1},0) <> 0) THEN dbo.fGST_GetDateMonth(header.iDate) ELSE " +
                                    "dbo.fGST_GetDateMonth({0}.{1}) END as Item{2}DisplayDate,", sDataTable, sDataColumn, eInvoiceColumnTemp);
                            }
                            if (item.iMasterDataType == 12)
                            {
                                strSQLColumns.AppendFormat("{0}.{1}{3} Item{2}DisplayName,", sDataTable, sDataColumn, eInvoiceColumnTemp, "Name");
                            }
                        }
                    }
                    else
                    {
                        // Unmapped item fields get '' placeholders, with '0.00' for the calculated
                        // value of screen fields.
                        strSQLColumns.AppendFormat("'' Item{0},", eInvoiceColumnTemp);
                        if (bIsScreen)
                        {
                            strSQLColumns.AppendFormat("'0.00' Item{0}CalcValue,", eInvoiceColumnTemp);
                        }
                        if (sDataColumn == "iUnit")
                        {
                            strSQLColumns.AppendFormat("'' Item{0}Desc,'' ItemBase{0}Desc", eInvoiceColumnTemp);
                        }
                        if (item.iDataType == 4)
                        {
                            strSQLColumns.AppendFormat("'' Item{0}DisplayDate,", eInvoiceColumnTemp);
                        }
                        if (item.iMasterDataType == 12)
                        {
                            strSQLColumns.AppendFormat("'' Item{0}DisplayName,", eInvoiceColumnTemp);
                        }
                    }

                }

                // Group 5 rows produce Payment-prefixed columns, resolved like the Dispatch group.
                oEInvoiceMappingTemp = oEInvoiceMapping.Where(x => x.iBDSIPRE == 5).ToList();
                foreach (var item in oEInvoiceMappingTemp)
                {
                    Boolean bMaster = false;
                    Int32 iColId = 0;
                    string sDataTable = string.Empty;
                    string eInvoiceColumnTemp = item.sEInvoiceColumn.Replace(" ", "").Replace("-", "").Replace("/", "").Replace("_", "");
                    string sDataColumn = string.Empty;
                    if (Int32.TryParse(item.sColumn, out iColId) && iColId > 0)
                    {
                        bMaster = true;
                    }
                    else if (item.iDataType == 12 && item.iMasterLink > 0)
                    {
                        bMaster = true;
                    }

                    if (bMaster)
                    {
                        if (item.sTablePkey == "iMasterId")
                        {
                            sDataColumn = item.sMasterColumn;
                            if (iColId == 1)
                            {
                                sDataTable = "bookac";
                            }
                            else if (iColId == 2)
                            {
                                sDataTable = "product";
                            }
                            else
                            {
                                sDataTable = string.Format("tdtag{0}info", item.sColumn);
                            }
                        }
                        else
                        {
                            sDataColumn = "sName";
                            sDataTable = string.Format("thbtag{0}info", item.sColumn);
                        }
                    }
                    else
                    {
                        sDataColumn = item.sColumn;
                        if (item.iHBSFM == 1)
                        {
                            sDataTable = "theader";
                        }
                        else if (item.iHBSFM == 2)
                        {
                            sDataTable = "tbody";
                        }
                        else if (item.iHBSFM == 3)
                        {
                            sDataTable = "tscreen";
                        }
                        else if (item.iHBSFM == 4)
                        {
                            sDataTable = "tfooter";
                            sDataColumn = sDataColumn.Replace("fmInput", "mInput");
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(sDataColumn))
                    {
                        strSQLColumns.AppendFormat("{0}.{1} Payment{2},", sDataTable, sDataColumn, eInvoiceColumnTemp);
                        if (item.iDataType == 4)
                        {
                            strSQLColumns.AppendFormat("CASE WHEN (ISNULL({0}.{1},0) <> 0) THEN dbo.fGST_GetDateMonth(header.iDate) ELSE " +
                                " dbo.fGST_GetDateMonth({0}.{1}) END as Payment{2}DisplayDate,", sDataTable, sDataColumn, eInvoiceColumnTemp);
                        }
                        if (item.iMasterDataType == 12)
                        {
                            strSQLColumns.AppendFormat("{0}.{1}{3} Payment{2}DisplayName,", sDataTable, sDataColumn, eInvoiceColumnTemp, "Name");
                        }
                    }
                    else
                    {
                        strSQLColumns.AppendFormat("'' Payment{0},", eInvoiceColumnTemp);
                        if (item.iDataType == 4)
                        {
                            strSQLColumns.AppendFormat("'' Payment{0}DisplayDate,", eInvoiceColumnTemp);
                        }
                        if (item.iMasterDataType == 12)
                        {
                            strSQLColumns.AppendFormat("'' Payment{0}DisplayName,", eInvoiceColumnTemp);
                        }
                    }
                }

                // Group 6 rows produce Reference-prefixed columns, resolved like the Dispatch
                // group.
                oEInvoiceMappingTemp = oEInvoiceMapping.Where(x => x.iBDSIPRE == 6).ToList();
                foreach (var item in oEInvoiceMappingTemp)
                {
                    Boolean bMaster = false;
                    Int32 iColId = 0;
                    string sDataTable = string.Empty;
                    string eInvoiceColumnTemp = item.sEInvoiceColumn.Replace(" ", "").Replace("-", "").Replace("/", "").Replace("_", "");
                    string sDataColumn = string.Empty;
                    if (Int32.TryParse(item.sColumn, out iColId) && iColId > 0)
                    {
                        bMaster = true;
                    }
                    else if (item.iDataType == 12 && item.iMasterLink > 0)
                    {
                        bMaster = true;
                    }

                    if (bMaster)
                    {
                        if (item.sTablePkey == "iMasterId")
                        {
                            sDataColumn = item.sMasterColumn;
                            if (iColId == 1)
                            {
                                sDataTable = "bookac";
                            }
                            else if (iColId == 2)
                            {
                                sDataTable = "product";
                            }
                            else
                            {
                                sDataTable = string.Format("tdtag{0}info", item.sColumn);
                            }
                        }
                        else
                        {
                            sDataColumn = "sName";
                            sDataTable = string.Format("thbtag{0}info", item.sColumn);
                        }
                    }
                    else
                    {
                        sDataColumn = item.sColumn;
                        if (item.iHBSFM == 1)
                        {
                            sDataTable = "theader";
                        }
                        else if (item.iHBSFM == 2)
                        {
                            sDataTable = "tbody";
                        }
                        else if (item.iHBSFM == 3)
                        {
                            sDataTable = "tscreen";
                        }
                        else if (item.iHBSFM == 4)
                        {
                            sDataTable = "tfooter";
                            sDataColumn = sDataColumn.Replace("fmInput", "mInput");
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(sDataColumn))
                    {
                        strSQLColumns.AppendFormat("{0}.{1} Reference{2},", sDataTable, sDataColumn, eInvoiceColumnTemp);
                        if (item.iDataType == 4)
                        {
                            strSQLColumns.AppendFormat("CASE WHEN (ISNULL({0}.{1},0) <> 0) THEN dbo.fGST_GetDateMonth(header.iDate) ELSE " +
                                " dbo.fGST_GetDateMonth({0}.{1}) END as Reference{2}DisplayDate,", sDataTable, sDataColumn, eInvoiceColumnTemp);
                        }
                        if (item.iMasterDataType == 12)
                        {
                            strSQLColumns.AppendFormat("{0}.{1}{3} Reference{2}DisplayName,", sDataTable, sDataColumn, eInvoiceColumnTemp, "Name");
                        }
                    }
                    else
                    {
                        strSQLColumns.AppendFormat("'' Reference{0},", eInvoiceColumnTemp);
                        if (item.iDataType == 4)
                        {
                            strSQLColumns.AppendFormat("'' Reference{0}DisplayDate,", eInvoiceColumnTemp);
                        }
                        if (item.iMasterDataType == 12)
                        {
                            strSQLColumns.AppendFormat("'' Reference{0}DisplayName,", eInvoiceColumnTemp);
                        }
                    }
                }

                // Group 7 rows produce Export-prefixed columns. The one extra case is a listed
                // column on mCore_Currency, such as iCurrencyId, which is read as the currency
                // code tcurrency.sCode.
                oEInvoiceMappingTemp = oEInvoiceMapping.Where(x => x.iBDSIPRE == 7).ToList();
                foreach (var item in oEInvoiceMappingTemp)
                {
                    Boolean bMaster = false;
                    Int32 iColId = 0;
                    string sDataTable = string.Empty;
                    string eInvoiceColumnTemp = item.sEInvoiceColumn.Replace(" ", "").Replace("-", "").Replace("/", "").Replace("_", "");
                    string sDataColumn = string.Empty;
                    if (Int32.TryParse(item.sColumn, out iColId) && iColId > 0)
                    {
                        bMaster = true;
                    }
                    else if (item.iDataType == 12 && item.iMasterLink > 0)
                    {
                        bMaster = true;
                    }

                    if (bMaster)
                    {
                        if (item.sTablePkey == "iMasterId")
                        {
                            sDataColumn = item.sMasterColumn;
                            if (iColId == 1)
                            {
                                sDataTable = "bookac";
                            }
                            else if (iColId == 2)
                            {
                                sDataTable = "product";
                            }
                            else
                            {
                                sDataTable = string.Format("tdtag{0}info", item.sColumn);
                            }
                        }
                        else
                        {
                            sDataColumn = "sName";
                            sDataTable = string.Format("thbtag{0}info", item.sColumn);
                        }
                    }
                    else
                    {
                        if (lstQty.Contains(item.sColumn) && item.sTableName == "mCore_Currency")
                        {
                            sDataColumn = "sCode";
                            sDataTable = "tcurrency";
                        }
                        else
                        {
                            sDataColumn = item.sColumn;
                            if (item.iHBSFM == 1)
                            {
                                sDataTable = "theader";
                            }
                            else if (item.iHBSFM == 2)
                            {
                                sDataTable = "tbody";
                            }
                            else if (item.iHBSFM == 3)
                            {
                                sDataTable = "tscreen";
                            }
                            else if (item.iHBSFM == 4)
                            {
                                sDataTable = "tfooter";
                                sDataColumn = sDataColumn.Replace("fmInput", "mInput");
                            }
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(sDataColumn))
                    {
                        strSQLColumns.AppendFormat("{0}.{1} Export{2},", sDataTable, sDataColumn, eInvoiceColumnTemp);
                        if (item.iDataType == 4)
                        {
                            strSQLColumns.AppendFormat("CASE WHEN (ISNULL({0}.{1},0) <> 0) THEN dbo.fGST_GetDateMonth(header.iDate) ELSE " +
                                " dbo.fGST_GetDateMonth({0}.{1}) END as Export{2}DisplayDate,", sDataTable, sDataColumn, eInvoiceColumnTemp);

                        }
                        if (item.iMasterDataType == 12)
                        {
                            strSQLColumns.AppendFormat("{0}.{1}{3} Export{2}DisplayName,", sDataTable, sDataColumn, eInvoiceColumnTemp, "Name");
                        }

                        // The country code row also exposes Export{X}MasterId. It comes from the
                        // header column for header fields, from the alias's iMasterId for
                        // master-keyed rows, and is 0 otherwise. It is emitted only when a source
                        // column exists.
                        if (eInvoiceColumnTemp == "CntCode")
                        {
                            if (item.iHBSFM == 1)
                            {
                                strSQLColumns.AppendFormat("{0}.{1} Export{2}MasterId,", "theader", item.sColumn, eInvoiceColumnTemp);
                            }
                            else if (item.sTablePkey == "iMasterId")
                            {
                                strSQLColumns.AppendFormat("{0}.{1} Export{2}MasterId,", sDataTable, "iMasterId", eInvoiceColumnTemp);
                            }
                            else
                            {
                                strSQLColumns.AppendFormat("0 Export{0}MasterId,", eInvoiceColumnTemp);
                            }
                        }
                    }
                    else
                    {
                        strSQLColumns.AppendFormat("'' Export{0},", eInvoiceColumnTemp);
                        if (item.iDataType == 4)
                        {
                            strSQLColumns.AppendFormat("'' Export{0}DisplayDate,", eInvoiceColumnTemp);
                        }
                        if (item.iMasterDataType == 12)
                        {
                            strSQLColumns.AppendFormat("'' Export{0}DisplayName,", eInvoiceColumnTemp);
                        }
                    }
                }

                // The view name joins voucher type and year. For example, voucher type 3333 in
                // year 5 gives vGST_EInvoice3333_5.
                string sViewName = "vGST_EInvoice" + _EInvoice.iVoucherType.ToString() + "_" + iYearId.ToString();
                // If the view already exists it is altered, otherwise it is created, so calling
                // this again replaces the previous definition.
                if (IsEInvoiceViewExists(iCompanyId, sViewName, ref sError))
                {
                    strSQLEInfo.AppendFormat("ALTER VIEW");
                }
                else
                {
                    strSQLEInfo.AppendFormat("CREATE VIEW");
                }
                strSQLEInfo.AppendFormat(" {0}", sViewName);
                strSQLEInfo.AppendFormat(" AS");
                // These fixed leading columns are always present. POS is the place-of-supply
                // state's TIN, and both an empty TIN and a missing state give 0.
                strSQLEInfo.AppendFormat(" SELECT header.sVoucherNo VoucherNo,header.iDate,dbo.fGST_GetDateMonth(header.iDate) VoucherDate,header.iHeaderId HeaderId,data.iBodyId BodyId,vtypes.iVoucherType VoucherType,vtypes.sName VoucherName,vtypes.sAbbr VoucherAbbr,data.iFaTag,data.iInvTag,ISNULL(bookac.TypeofTaxpayers, 0) TypeofTaxpayers,CASE WHEN vstate.TIN = '' THEN 0 ELSE ISNULL(vstate.TIN, 0) END POS,");

                // When product rows are joined, IsServc is derived. If the year's preference
                // bItemtypeHSNcode is 1, it is 'Y' when HSNSAC starts with "99" (for example
                // "998314" gives 'Y' and "8471" gives 'N'). Otherwise it is 'Y' when
                // product.iProductType is 1.
                if (!bCNDN)
                {
                    strSQLEInfo.AppendFormat("product.ProductCategory iProductCategory," +
                        "CASE WHEN ((select bItemtypeHSNcode from cGST_Preferences where iYearId = {0}) = 1) THEN (CASE WHEN (CHARINDEX('99', (ISNULL(product.HSNSAC, ''))) = 1) THEN 'Y' ELSE 'N' END) ELSE " +
                        "(CASE WHEN (product.iProductType = 1) THEN 'Y' ELSE 'N' END) END as IsServc,", iYearId);
                }
                // Export/import-capable vouchers compute TransCategory from BusinessTypes 0 to 3
                // (B2B, B2C, EXP, IMP) when iVMCount is above 1, and use the constant 'EXP'
                // otherwise.
                if (_EInvoice.bExpImpType)
                {
                    if (_EInvoice.iVMCount > 1)
                    {
                        // bBTypeselection reads the business type from the party master, where a
                        // null counts as 0 and gives 'B2B'. Otherwise it reads
                        // theader.BusinessTypes, where a null matches no branch and gives ''.
                        if (_EInvoice.bBTypeselection)
                        {
                            strSQLEInfo.AppendFormat("CASE WHEN (ISNULL(bookac.BusinessTypes, 0) = 0) THEN 'B2B' WHEN (ISNULL(bookac.BusinessTypes, 0) = 1) THEN 'B2C' WHEN (ISNULL(bookac.BusinessTypes, 0) = 2) THEN 'EXP'" +
                                " WHEN (bookac.BusinessTypes = 3) THEN 'IMP' ELSE '' END as TransCategory,"); 
                        }
                        else
                        {
                            strSQLEInfo.AppendFormat("CASE WHEN (theader.BusinessTypes = 0) THEN 'B2B' WHEN (theader.BusinessTypes = 1) THEN 'B2C' WHEN (theader.BusinessTypes = 2) THEN 'EXP'" +
                                " WHEN (theader.BusinessTypes = 3) THEN 'IMP' ELSE '' END as TransCategory,");
                        }

                    }
                    else
                    {
                        strSQLEInfo.AppendFormat("'EXP' TransCategory,");
                    }
                    // ExportType is theader.ex_tp, or 0 when null. ExportRefundClaim maps
                    // ClaimRefund 1 to 'N', 2 to 'Y', and anything else, including null, to ''.
                    strSQLEInfo.AppendFormat("ISNULL(theader.ex_tp,0) ExportType,CASE WHEN (ISNULL(theader.ClaimRefund, 0) = 1) THEN 'N' WHEN (ISNULL(theader.ClaimRefund, 0) = 2) THEN 'Y' ELSE '' END as ExportRefundClaim,");
                }
                else
                {
                    if (_EInvoice.iVMCount > 1)
                    {
                        if (_EInvoice.bBTypeselection)
                        {
                            strSQLEInfo.AppendFormat("CASE WHEN (ISNULL(bookac.BusinessTypes, 0) = 0) THEN 'B2B' WHEN (ISNULL(bookac.BusinessTypes, 0) = 1) THEN 'B2C' WHEN (ISNULL(bookac.BusinessTypes, 0) = 2) THEN 'EXP'" +
                                " WHEN (bookac.BusinessTypes = 3) THEN 'IMP' ELSE '' END as TransCategory,");
                        }
                        else
                        {
                            strSQLEInfo.AppendFormat("CASE WHEN (theader.BusinessTypes = 0) THEN 'B2B' WHEN (theader.BusinessTypes = 1) THEN 'B2C' WHEN (theader.BusinessTypes = 2) THEN 'EXP'" +
                                " WHEN (theader.BusinessTypes = 3) THEN 'IMP' ELSE '' END as TransCategory,");
                        }
                    }
                    else
                    {
                        // Non-export vouchers with at most one iVMCount are always categorised
                        // 'B2B'.
                        strSQLEInfo.AppendFormat("'B2B' TransCategory,");
                    }
                    // Non-export vouchers get ExportType as the string '0' and an empty refund
                    // claim, so both kinds of voucher produce the same columns.
                    strSQLEInfo.AppendFormat("'0' ExportType,'' ExportRefundClaim,");
                }

                // Every collected expression ends in a comma. Only the last trailing comma is
                // removed, so the list closes cleanly before FROM.
                string MasterCodesQuery = strSQLColumns.ToString();

                if (MasterCodesQuery.EndsWith(","))
                {
                    MasterCodesQuery = MasterCodesQuery.Substring(0, MasterCodesQuery.Length - 1);
                }

                strSQLEInfo.AppendFormat("{0}", MasterCodesQuery);

                // Each body row of the voucher is joined to its header and voucher type. theader
                // and tbody are the voucher-type-specific extra-field tables, such as
                // tCore_HeaderData3333_5, and they are left-joined so rows without extra data
                // remain.
                strSQLEInfo.AppendFormat(@" FROM tCore_Header_{0} header", iYearId);
                strSQLEInfo.AppendFormat(@" JOIN tCore_Data_{0} data ON data.iHeaderId = header.iHeaderId", iYearId);
                strSQLEInfo.AppendFormat(@" JOIN cCore_Vouchers_{0} vtypes ON vtypes.iVoucherType = header.iVoucherType", iYearId);
                strSQLEInfo.AppendFormat(@" LEFT JOIN tCore_HeaderData{1}_{0} theader ON theader.iHeaderId = header.iHeaderId", iYearId, _EInvoice.iVoucherType);
                strSQLEInfo.AppendFormat(@" LEFT JOIN tCore_Data{1}_{0} tbody ON tbody.iBodyId = data.iBodyId", iYearId, _EInvoice.iVoucherType);
                if (bSubLedger)
                {
                    // In sub-ledger mode, inner joins require each body row to carry tag 50 and a
                    // matching sub ledger. Rows without them are excluded from the view.
                    strSQLEInfo.AppendFormat(@" JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = data.iBodyId)", iYearId);
                    strSQLEInfo.AppendFormat(@" JOIN vmCore_SubLedger bookac ON bookac.iMasterId = subledgertag.iTag{1} ", iYearId, 50);
                }
                else
                {
                    // Otherwise bookac is the account in the body row's iBookNo; the extra format
                    // argument is not used.
                    strSQLEInfo.AppendFormat(@" JOIN vmCore_Account bookac ON bookac.iMasterId = data.iBookNo", iYearId);
                }

                // For item vouchers, indta, product and tscreen are inner-joined, so body rows
                // lacking inventory or body-screen data are dropped. Units, batch and currency are
                // optional.
                if (!bCNDN)
                {
                    strSQLEInfo.AppendFormat(@" JOIN tCore_Indta_{0} indta ON indta.iBodyId = data.iBodyId", iYearId);
                    strSQLEInfo.AppendFormat(@" JOIN vmCore_Product product ON product.iMasterId = indta.iProduct", iYearId);
                    strSQLEInfo.AppendFormat(@" LEFT JOIN mCore_Units units ON units.iMasterId = indta.iUnit", iYearId);
                    strSQLEInfo.AppendFormat(@" JOIN tCore_IndtaBodyScreenData_{0} tscreen  ON tscreen.iBodyId = data.iBodyId", iYearId);
                    strSQLEInfo.AppendFormat(@" LEFT JOIN tCore_Batch_{0} tbatch ON tbatch.iBodyId = data.iBodyId", iYearId);
                    strSQLEInfo.AppendFormat(@" LEFT JOIN mCore_Currency tcurrency ON tcurrency.iCurrencyId = data.iCurrencyId", iYearId);
                }
                // Footer screen data is matched per header and may be absent. vstate is the
                // header's place of supply and feeds the POS column.
                strSQLEInfo.AppendFormat(@" LEFT JOIN tCore_IndtaFooterScreenData_{0} tfooter  ON tfooter.iHeaderId = header.iHeaderId", iYearId);
                strSQLEInfo.AppendFormat(@" LEFT JOIN vmCore_State vstate ON vstate.iMasterId = theader.PlaceofSupply");
                // The collected tag and master-link joins go after the fixed joins because they
                // reference the data, theader and tbody aliases defined there.
                strSQLEInfo.AppendFormat(@" {0}", strSQLJoins.ToString());
                // Only this voucher type's rows are kept, with bVersion 0 or null and body rows of
                // iType 0.
                strSQLEInfo.AppendFormat(@" WHERE header.iVoucherType = {0}", _EInvoice.iVoucherType);
                strSQLEInfo.AppendFormat(@" AND ISNULL(header.bVersion, 0) = 0");
                strSQLEInfo.AppendFormat(@" AND (data.iType = 0)", iYearId);
                if (!bCNDN)
                {
                    // The product iTreeId filter is added only when product is joined. The bookac
                    // filter applies in both modes.
                    strSQLEInfo.AppendFormat(@" AND ISNULL(product.iTreeId, 0) = 0");
                }
                strSQLEInfo.AppendFormat(@" AND ISNULL(bookac.iTreeId, 0) = 0");
                // The tag filters collected during the join passes are appended last.
                if (!string.IsNullOrWhiteSpace(sCondition))
                {
                    strSQLEInfo.AppendFormat("{0}", sCondition);
                }
                // The first view statement runs against the company's database. A reported error
                // lands in sError only.
                _BLReg.GetExecute(strSQLEInfo.ToString(), ref sError, iCompanyId);

                // The preferences view is rebuilt the same way, with ALTER when it exists and
                // CREATE otherwise, and it does not depend on the mappings.
                if (!bHSNCheck)
                {
                    strSQLEInfo = new StringBuilder();
                    strSQLColumns = new StringBuilder();
                    sViewName = "vGST_EInvoicePreferences";
                    if (IsEInvoiceViewExists(iCompanyId, sViewName, ref sError))
                    {
                        strSQLEInfo.AppendFormat("ALTER VIEW");
                    }
                    else
                    {
                        strSQLEInfo.AppendFormat("CREATE VIEW");
                    }
                    strSQLEInfo.AppendFormat(" {0}", sViewName);
                    strSQLEInfo.AppendFormat(" AS");
                    // Company identity comes from cGST_Preferences. The Dispatch-named columns
                    // supply default dispatch name, address, city, PIN and state from the
                    // integration and preference rows.
                    strSQLEInfo.AppendFormat(" select cpref.iCDId,cpref.sGSTIN GSTIN,cpref.iCompanyId,cpref.sCompanyCode,cpref.sCompanyName,cpref.sLegalName,vstate.sName sPrefStateName,vstate.iMasterId iPrefStateMasterId,vcity.sName sPrefCityName,ISNULL(cintg.sMobileNo,'') PrefMobileNo,cpref.sLegalName DispatchNm,cintg.sAddress DispatchAddr1,cintg.sAddress1 DispatchAddr2,cintg.iCity DispatchLoc,cpref.sPIN DispatchPin,cpref.iStateName DispatchStcd");
                    strSQLEInfo.AppendFormat(" FROM cGST_Preferences cpref");
                    // Integration rows match either the preference's own iCDId or iCDId 0. A
                    // preference can therefore pair with more than one integration row and appear
                    // more than once.
                    strSQLEInfo.AppendFormat(" LEFT JOIN cGST_Integration cintg ON (cintg.iCDId = cpref.iCDId OR cintg.iCDId = 0)");
                    // The preference state is found by matching the state's TIN to the stored
                    // state code, and the city by the integration row's city id.
                    strSQLEInfo.AppendFormat(" LEFT JOIN vmCore_State vstate ON vstate.TIN = cpref.sStateCode");
                    strSQLEInfo.AppendFormat(" LEFT JOIN vmCore_City vcity ON vcity.iMasterId = cintg.iCity");
                    _BLReg.GetExecute(strSQLEInfo.ToString(), ref sError, iCompanyId);
                }

            }
            catch (Exception ex)
            {
                // Any exception is appended to Focus8GSTBL.log with a timestamp and the method
                // name, and its message is returned through strError.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLEInvoice] CreateEInvoiceView : " + ex.Message);
                strError = ex.Message;
                return false;
            }
            return true;
        }

        #endregion
    }
}
