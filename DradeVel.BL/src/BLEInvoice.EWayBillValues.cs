/*
 * Builds one SQL SELECT that reads the buyer, buyer-shipping, dispatch, shipping and export-port
 * fields of a voucher and runs it against the company database. The column list and joins are not
 * fixed: they come from the EInvoiceMapping entries on the EInvoice, grouped by their iBDSIPRE
 * section code. Join fragments go into sbColumnControl and select columns into sb; both are then
 * put inside a fixed FROM/WHERE skeleton. The rows become EInvoiceEWayBillData objects, which pass
 * through ReturnNullHandledObject, and numeric location ids on the first object are replaced by
 * city names. Two smaller helpers use the same _BLReg.GetData call and the year suffix from
 * GetiYearID: one reads header and transaction id pairs for a voucher number, the other lists
 * database names.
 */
using DradeVel.DataStructs;
using DradeVel.DataStructs;
using System.Collections.Generic;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using System;
using System.Linq;
using System.Text;
using System.Data;
using DradeVel.DataStructs;

namespace DradeVel.BL
{
    public partial class BLEInvoice
    {
        /// <summary>
        /// Returns one EInvoiceEWayBillData per distinct result row. It returns null, with strError
        /// set, when GetData returns null or any step throws. If the query gives a DataSet with no
        /// tables, the result is an empty list. strError is left untouched on success.
        /// </summary>
        public List<EInvoiceEWayBillData> GetEWayBillValuesFromEInvoice(int iCompanyId, EInvoice _EInvoice, ref string strError)
        {
            List<EInvoiceEWayBillData> _EInvoiceEWayBillDataList = new List<EInvoiceEWayBillData>();
            try
            {
                string sError = string.Empty;
                string sWhereCondition = string.Empty;
                StringBuilder sb = new StringBuilder();
                StringBuilder sbColumn = new StringBuilder();
                StringBuilder sbColumnControl = new StringBuilder();
                // Every later filter reads this full mapping list. _EInvoiceMappingList is
                // reassigned to a new filtered subset before each section.
                List<EInvoiceMapping> _EInvoiceMapping = _EInvoice.EInvoiceMapping;
                List<EInvoiceMapping> _EInvoiceMappingList = new List<EInvoiceMapping>();
                // Only the export block reads this list. There, a listed column name on table
                // mCore_Currency is read as the currency code through tcurrency instead of a raw
                // voucher column.
                var defaultListItemIds = new List<string>
                {
                                            "fQuantity",
                                            "iUnit",
                                            "mRate",
                                            "sBatchNo",
                                            "iExpiryDate",
                                            "iMfDate",
                                            "iCurrencyId"
                };
                // Each year-partitioned table and view name below ends with this suffix, for
                // example tCore_Header_3 when the year id is 3.
                int iYearID = GetiYearID.iYearID;

                int iFTag = 0;
                int iITag = 0;
                // When set, the query takes the party ("bookac") from the sub-ledger view through
                // a tag column instead of from the account view through data.iBookNo.
                bool bIsSubLedger = false;
                if (_BLGen.IsSubLedgerEnabledOnGST(iCompanyId))
                {
                    bIsSubLedger = true;
                }
                // Used to turn a mapping's iMasterLink into the master name that forms a
                // vmCore_<name>_<year> view name.
                List<FCoreMaster> _FCoreMasterList = _BLGen.GetFCoreMasters();
                List<AcctInventoryTags> ATagList = _BLGen.GetAcctInventoryTags(iCompanyId, ref sError);

                // iFieldId 0 sets iFTag and iFieldId 1 sets iITag, and the last matching entry
                // wins. If no tags come back, both stay 0. Because mapped columns are later
                // filtered to be greater than 0, they then never match, and every tag join takes
                // the generic path.
                if (ATagList != null && ATagList.Count > 0)
                {
                    foreach (AcctInventoryTags at in ATagList)
                    {
                        if (at.iFieldId == 0)
                        {
                            iFTag = at.iValue;
                        }
                        else if (at.iFieldId == 1)
                        {
                            iITag = at.iValue;
                        }
                    }
                }

                // This block adds joins to tag masters for body-level tag mappings (key iMasterId,
                // iHBSFM 5). sColumn "1" and "2" are excluded because the select sections refer to
                // those two as the fixed aliases bookac and product rather than tdtag aliases.
                _EInvoiceMappingList = _EInvoiceMapping.Where(x => x.sTablePkey == "iMasterId" && x.iHBSFM == 5 && x.sColumn != "1" && x.sColumn != "2")
                    .ToList();
                if (_EInvoiceMappingList.Count > 0)
                {
                    // Convert.ToInt32 throws on a non-numeric sColumn. The outer catch then logs
                    // it and the method returns null.
                    _EInvoiceMappingList = _EInvoiceMappingList.Where(x => Convert.ToInt32(x.sColumn) > 0).ToList();

                    List<string> TabList = new List<string>();

                    foreach (var item in _EInvoiceMappingList)
                    {
                        int iColId = 0;
                        if (Int32.TryParse(item.sColumn, out iColId))
                        {
                            // TabList dedupes by master table name, so a second mapping on the
                            // same table adds no join. Any select column that names that mapping's
                            // own tdtag<n>info alias then has no table behind it.
                            if (!TabList.Contains(item.sTableName))
                            {
                                // A tag equal to the account-side tag id joins its master on
                                // data.iFaTag, and one equal to the inventory-side tag id joins on
                                // data.iInvTag. For example, iFTag 7 with sColumn "7" and table T
                                // in year 3 gives "LEFT JOIN T_3 tdtag7info ON
                                // tdtag7info.iMasterId = data.iFaTag".
                                if (iColId == iFTag)
                                {
                                    sbColumnControl.AppendFormat(" LEFT JOIN {1}_{0} tdtag{2}info ON tdtag{2}info.iMasterId = data.iFaTag", iYearID, item.sTableName, item.sColumn);
                                }
                                else if (iColId == iITag)
                                {
                                    sbColumnControl.AppendFormat(" LEFT JOIN {1}_{0} tdtag{2}info ON tdtag{2}info.iMasterId = data.iInvTag", iYearID, item.sTableName, item.sColumn);
                                }
                                else
                                {
                                    // Any other tag is read from the year's tag table through
                                    // column iTag<n>, joined per body row. Its master is then
                                    // joined on that value, so sColumn "9" needs alias td9tag and
                                    // column iTag9.
                                    sbColumnControl.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} td{1}tag ON (td{1}tag.iBodyId = data.iBodyId)", iYearID, item.sColumn);
                                    sbColumnControl.AppendFormat(" LEFT JOIN {1}_{0} tdtag{2}info ON tdtag{2}info.iMasterId = td{2}tag.iTag{2}", iYearID, item.sTableName, item.sColumn);
                                }
                                TabList.Add(item.sTableName);
                                sWhereCondition += string.Format(" AND ISNULL(tdtag{0}info.iTreeId, 0) = 0", item.sColumn);
                            }
                        }
                    }
                }

                // This block adds joins for header/body fields that point at a master (data type
                // 12 with a master link). The alias thbtag<sColumn>info is what the dispatch,
                // shipping and export sections use when such a field is mapped.
                _EInvoiceMappingList = _EInvoiceMapping.Where(x => x.iDataType == 12 && x.iMasterLink > 0).ToList();
                if (_EInvoiceMappingList.Count > 0)
                {
                    List<string> sHBMasterIdList = new List<string>();
                    foreach (EInvoiceMapping item in _EInvoiceMappingList)
                    {
                        // Mappings whose master link is not in the master catalog are skipped, and
                        // no join is added for them.
                        if (_FCoreMasterList.Where(x => x.iMasterTypeId == item.iMasterLink).Count() > 0)
                        {
                            string sMasName = _FCoreMasterList.Where(x => x.iMasterTypeId == item.iMasterLink).ToList()[0].sMasterName;
                            // The master named "Item" is exposed through a view spelled with
                            // "Product", so the name is rewritten before it forms
                            // vmCore_Product_<year>.
                            if (sMasName == "Item")
                            {
                                sMasName = "Product";
                            }
                            // The dedupe key joins the link id and the column as text. For
                            // example, link 5 with column "iX" gives "5iX", so the same field
                            // mapped twice adds only one join.
                            if (!sHBMasterIdList.Contains(item.iMasterLink.ToString() + item.sColumn))
                            {
                                // Header-level fields join on the voucher-type header extension
                                // (theader), and everything else joins on the body extension
                                // (tbody). The column name in sColumn is used directly as the
                                // foreign-key column.
                                if (item.sTablePkey == "iHeaderId")
                                {
                                    sbColumnControl.AppendFormat(" LEFT JOIN vmCore_{1}_{0} thbtag{2}info ON thbtag{2}info.iMasterId = theader.{2}", iYearID, sMasName, item.sColumn);
                                }
                                else
                                {
                                    sbColumnControl.AppendFormat(" LEFT JOIN vmCore_{1}_{0} thbtag{2}info ON thbtag{2}info.iMasterId = tbody.{2}", iYearID, sMasName, item.sColumn);
                                }
                                sHBMasterIdList.Add(item.iMasterLink.ToString() + item.sColumn);
                                sWhereCondition += string.Format(" AND ISNULL(thbtag{0}info.iTreeId, 0) = 0", item.sColumn);
                            }
                        }
                    }
                }

                // The buyer section (iBDSIPRE 1) adds Buyer<name> columns. The name is the
                // e-invoice column with spaces, hyphens, slashes and underscores removed, so "Lgl
                // Nm" becomes alias BuyerLglNm. These aliases must match EInvoiceEWayBillData
                // property names for ConvertToList to fill them.
                _EInvoiceMappingList = _EInvoiceMappingList = _EInvoiceMapping
                    .Where(x => x.iBDSIPRE == 1).ToList();

                foreach (EInvoiceMapping item in _EInvoiceMappingList)
                {

                    bool bIsColumn = false;
                    int iColumnId = 0;
                    string sTableName = string.Empty;
                    string sColumnName = item.sEInvoiceColumn.Replace(" ", "").Replace("-", "").Replace("/", "").Replace("_", "");
                    string sFColumn = string.Empty;
                    // A positive numeric sColumn means the value comes from the party master,
                    // through its master column on bookac. Anything else is read as a column name
                    // on the header extension.
                    if (Int32.TryParse(item.sColumn, out iColumnId) && iColumnId > 0)
                    {
                        bIsColumn = true;
                    }

                    if (bIsColumn)//master
                    {
                        sFColumn = item.sMasterColumn;
                        sTableName = "bookac";
                    }
                    else
                    {
                        sFColumn = item.sColumn;
                        sTableName = "theader";
                    }

                    // The Gstin mapping also selects the party's master id, so the caller gets
                    // BuyerMasterId beside BuyerGstin.
                    if (sColumnName == "Gstin")
                    {
                        sb.AppendFormat("bookac.iMasterId BuyerMasterId,");
                    }

                    if (!string.IsNullOrWhiteSpace(sFColumn))
                    {
                        sb.AppendFormat("{0}.{1} Buyer{2},", sTableName, sFColumn, sColumnName);
                        // Date fields (data type 4) get an extra DisplayDate column formatted by
                        // dbo.fGST_GetDateMonth. The CASE picks between the voucher date and the
                        // field's own value, depending on whether the field is non-zero.
                        if (item.iDataType == 4)
                        {
                            sb.AppendFormat("CASE WHEN (ISNULL({0}.{1},0) <> 0) THEN dbo.fGST_GetDateMonth(header.iDate) ELSE  dbo.fGST_GetDateMonth({0}.{1}) END as Buyer{2}DisplayDate,", sTableName, sFColumn, sColumnName);
                        }
                        // Master-type fields (master data type 12) also select the companion
                        // column named <column>Name as a DisplayName.
                        if (item.iMasterDataType == 12)
                        {
                            sb.AppendFormat("{0}.{1}{3} Buyer{2}DisplayName,", sTableName, sFColumn, sColumnName, "Name");
                        }
                    }
                    else
                    {
                        sb.AppendFormat("'' Buyer{0},", sColumnName);
                        if (item.iDataType == 4)
                        {
                            sb.AppendFormat("'' Buyer{0}DisplayDate,", sColumnName);
                        }
                        if (item.iMasterDataType == 12)
                        {
                            sb.AppendFormat("'' Buyer{0}DisplayName,", sColumnName);
                        }

                    }

                }

                // The buyer-shipping section (iBDSIPRE 8) reads from the party when sColumn is
                // "1". Otherwise it reads from the tag master alias tdtag<sColumn>info, which only
                // exists if the body-tag join block above created it.
                _EInvoiceMappingList = _EInvoiceMappingList = _EInvoiceMapping
                .Where(x => x.iBDSIPRE == 8).ToList();

                if (_EInvoiceMappingList.Count > 0)
                {
                    foreach (EInvoiceMapping item in _EInvoiceMappingList)
                    {

                        bool bIsColumn = false;
                        int iColumnId = 0;
                        string sTableName = string.Empty;
                        string sColumnName = item.sEInvoiceColumn.Replace(" ", "").Replace("-", "").Replace("/", "").Replace("_", "");
                        string sFColumn = string.Empty;
                        if (Int32.TryParse(item.sColumn, out iColumnId) && iColumnId > 0)
                        {
                            bIsColumn = true;
                        }

                        if (bIsColumn)//master
                        {
                            sFColumn = item.sMasterColumn;
                            if (item.sColumn == "1")
                            {
                                sTableName = "bookac";
                            }
                            else
                            {
                                sTableName = string.Format("tdtag{0}info", item.sColumn);
                            }
                        }
                        else
                        {
                            sFColumn = item.sColumn;
                            sTableName = "theader";
                        }

                        if (sColumnName == "Gstin")
                        {
                            // An empty sColumn yields BuyerShippingMasterId 0. Otherwise the
                            // master id comes from the same table the other shipping fields use.
                            if (!string.IsNullOrWhiteSpace(item.sColumn))
                            {
                                if (item.sColumn == "1")
                                {
                                    sb.AppendFormat("bookac.iMasterId BuyerShippingMasterId,");
                                }
                                else
                                {
                                    sb.AppendFormat("tdtag{0}info.iMasterId BuyerShippingMasterId,", item.sColumn);
                                }
                            }
                            else
                            {
                                sb.AppendFormat("0 BuyerShippingMasterId,");
                            }
                        }

                        if (!string.IsNullOrWhiteSpace(sFColumn))
                        {
                            sb.AppendFormat("{0}.{1} BuyerShipping{2},", sTableName, sFColumn, sColumnName);
                            if (item.iDataType == 4)
                            {
                                sb.AppendFormat("CASE WHEN (ISNULL({0}.{1},0) <> 0) THEN dbo.fGST_GetDateMonth(header.iDate) ELSE  dbo.fGST_GetDateMonth({0}.{1}) END as BuyerShipping{2}DisplayDate,", sTableName, sFColumn, sColumnName);
                            }
                            if (item.iMasterDataType == 12)
                            {
                                sb.AppendFormat("{0}.{1}{3} BuyerShipping{2}DisplayName,", sTableName, sFColumn, sColumnName, "Name");
                            }
                        }
                        else
                        {
                            sb.AppendFormat("'' BuyerShipping{0},", sColumnName);
                            if (item.iDataType == 4)
                            {
                                sb.AppendFormat("'' BuyerShipping{0}DisplayDate,", sColumnName);
                            }
                            if (item.iMasterDataType == 12)
                            {
                                sb.AppendFormat("'' BuyerShipping{0}DisplayName,", sColumnName);
                            }

                        }

                    }
                }
                else
                {
                    sb.AppendFormat("0 BuyerShippingMasterId,'' BuyerShippingGstin,'' BuyerShippingLglNm,'' BuyerShippingTrdNm,'' BuyerShippingAddr1,'' BuyerShippingAddr2,");
                    sb.AppendFormat("'' BuyerShippingLoc,0 BuyerShippingPin,0 BuyerShippingState,'' BuyerShippingPh,'' BuyerShippingEm,");
                }


                // The dispatch section (iBDSIPRE 2) also treats a master-linked header/body field
                // as a master source. When TryParse fails, iColumnId stays 0, so such a field with
                // key iMasterId goes to the tdtag branch.
                _EInvoiceMappingList = _EInvoiceMappingList = _EInvoiceMapping
                    .Where(x => x.iBDSIPRE == 2).ToList();

                foreach (EInvoiceMapping item in _EInvoiceMappingList)
                {

                    bool bIsColumn = false;
                    int iColumnId = 0;
                    string sTableName = string.Empty;
                    string sColumnName = item.sEInvoiceColumn.Replace(" ", "").Replace("-", "").Replace("/", "").Replace("_", "");
                    string sFColumn = string.Empty;
                    if (Int32.TryParse(item.sColumn, out iColumnId) && iColumnId > 0)
                    {
                        bIsColumn = true;
                    }
                    else if (item.iDataType == 12 && item.iMasterLink > 0)
                    {
                        bIsColumn = true;
                    }

                    if (bIsColumn)//master
                    {
                        // With master key iMasterId, 1 selects the party alias, 2 the product
                        // alias, and other ids a tag master. Other keys read sName from the
                        // thbtag<sColumn>info join created in the master-link block.
                        if (item.sTablePkey == "iMasterId")
                        {
                            sFColumn = item.sMasterColumn;
                            if (iColumnId == 1)
                            {
                                sTableName = "bookac";
                            }
                            else if (iColumnId == 2)
                            {
                                sTableName = "product";
                            }
                            else
                            {
                                sTableName = string.Format("tdtag{0}info", item.sColumn);
                            }
                        }
                        else
                        {
                            sFColumn = "sName";
                            sTableName = string.Format("thbtag{0}info", item.sColumn);
                        }

                    }
                    else
                    {
                        sFColumn = item.sColumn;
                        if (item.iHBSFM == 1)
                        {
                            sTableName = "theader";
                        }
                        else if (item.iHBSFM == 2)
                        {
                            sTableName = "tbody";
                        }
                        else if (item.iHBSFM == 3)
                        {
                            sTableName = "tscreen";
                        }
                        else if (item.iHBSFM == 4)
                        {
                            sTableName = "tfooter";
                            // Footer columns are renamed from the fmInput prefix to mInput, so for
                            // example "fmInput3" is read as tfooter.mInput3.
                            sFColumn = sFColumn.Replace("fmInput", "mInput");
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(sFColumn))
                    {
                        sb.AppendFormat("{0}.{1} Dispatch{2},", sTableName, sFColumn, sColumnName);
                        if (item.iDataType == 4)
                        {
                            sb.AppendFormat("CASE WHEN (ISNULL({0}.{1},0) <> 0) THEN dbo.fGST_GetDateMonth(header.iDate) ELSE  dbo.fGST_GetDateMonth({0}.{1}) END as Dispatch{2}DisplayDate,", sTableName, sFColumn, sColumnName);
                        }
                        if (item.iMasterDataType == 12)
                        {
                            sb.AppendFormat("{0}.{1}{3} Dispatch{2}DisplayName,", sTableName, sFColumn, sColumnName, "Name");
                        }
                    }
                    else
                    {
                        sb.AppendFormat("'' Dispatch{0},", sColumnName);
                        if (item.iDataType == 4)
                        {
                            sb.AppendFormat("'' Dispatch{0}DisplayDate,", sColumnName);
                        }
                        if (item.iMasterDataType == 12)
                        {
                            sb.AppendFormat("'' Dispatch{0}DisplayName,", sColumnName);
                        }

                    }

                }

                // The shipping section (iBDSIPRE 3) uses the same source rules as dispatch, but
                // its aliases start with Shipping.
                _EInvoiceMappingList = _EInvoiceMappingList = _EInvoiceMapping
                    .Where(x => x.iBDSIPRE == 3).ToList();

                foreach (EInvoiceMapping item in _EInvoiceMappingList)
                {

                    bool bIsColumn = false;
                    int iColumnId = 0;
                    string sTableName = string.Empty;
                    string sColumnName = item.sEInvoiceColumn.Replace(" ", "").Replace("-", "").Replace("/", "").Replace("_", "");
                    string sFColumn = string.Empty;
                    if (Int32.TryParse(item.sColumn, out iColumnId) && iColumnId > 0)
                    {
                        bIsColumn = true;
                    }
                    else if (item.iDataType == 12 && item.iMasterLink > 0)
                    {
                        bIsColumn = true;
                    }

                    if (bIsColumn)//master
                    {
                        if (item.sTablePkey == "iMasterId")
                        {
                            sFColumn = item.sMasterColumn;
                            if (iColumnId == 1)
                            {
                                sTableName = "bookac";
                            }
                            else if (iColumnId == 2)
                            {
                                sTableName = "product";
                            }
                            else
                            {
                                sTableName = string.Format("tdtag{0}info", item.sColumn);
                            }
                        }
                        else
                        {
                            sFColumn = "sName";
                            sTableName = string.Format("thbtag{0}info", item.sColumn);
                        }

                    }
                    else
                    {
                        sFColumn = item.sColumn;
                        if (item.iHBSFM == 1)
                        {
                            sTableName = "theader";
                        }
                        else if (item.iHBSFM == 2)
                        {
                            sTableName = "tbody";
                        }
                        else if (item.iHBSFM == 3)
                        {
                            sTableName = "tscreen";
                        }
                        else if (item.iHBSFM == 4)
                        {
                            sTableName = "tfooter";
                            sFColumn = sFColumn.Replace("fmInput", "mInput");
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(sFColumn))
                    {
                        sb.AppendFormat("{0}.{1} Shipping{2},", sTableName, sFColumn, sColumnName);
                        if (item.iDataType == 4)
                        {
                            sb.AppendFormat("CASE WHEN (ISNULL({0}.{1},0) <> 0) THEN dbo.fGST_GetDateMonth(header.iDate) ELSE  dbo.fGST_GetDateMonth({0}.{1}) END as Shipping{2}DisplayDate,", sTableName, sFColumn, sColumnName);
                        }
                        if (item.iMasterDataType == 12)
                        {
                            sb.AppendFormat("{0}.{1}{3} Shipping{2}DisplayName,", sTableName, sFColumn, sColumnName, "Name");
                        }
                    }
                    else
                    {
                        sb.AppendFormat("'' Shipping{0},", sColumnName);
                        if (item.iDataType == 4)
                        {
                            sb.AppendFormat("'' Shipping{0}DisplayDate,", sColumnName);
                        }
                        if (item.iMasterDataType == 12)
                        {
                            sb.AppendFormat("'' Shipping{0}DisplayName,", sColumnName);
                        }
                    }

                }

                // In the export section (iBDSIPRE 7), only the entry named exactly "Port" is used,
                // producing ExportPort and its optional DisplayDate/DisplayName columns. Other
                // export entries add nothing.
                _EInvoiceMappingList = _EInvoiceMappingList = _EInvoiceMapping
                    .Where(x => x.iBDSIPRE == 7).ToList();

                foreach (EInvoiceMapping item in _EInvoiceMappingList)
                {
                    if (item.sEInvoiceColumn == "Port")
                    {
                        bool bIsColumn = false;
                        int iColumnId = 0;
                        string sTableName = string.Empty;
                        string sColumnName = item.sEInvoiceColumn.Replace(" ", "").Replace("-", "").Replace("/", "").Replace("_", "");
                        string sFColumn = string.Empty;
                        if (Int32.TryParse(item.sColumn, out iColumnId) && iColumnId > 0)
                        {
                            bIsColumn = true;
                        }
                        else if (item.iDataType == 12 && item.iMasterLink > 0)
                        {
                            bIsColumn = true;
                        }

                        if (bIsColumn)//master
                        {
                            if (item.sTablePkey == "iMasterId")
                            {
                                sFColumn = item.sMasterColumn;
                                if (iColumnId == 1)
                                {
                                    sTableName = "bookac";
                                }
                                else if (iColumnId == 2)
                                {
                                    sTableName = "product";
                                }
                                else
                                {
                                    sTableName = string.Format("tdtag{0}info", item.sColumn);
                                }
                            }
                            else
                            {
                                sFColumn = "sName";
                                sTableName = string.Format("thbtag{0}info", item.sColumn);
                            }

                        }
                        else
                        {
                            // A currency field listed in defaultListItemIds is read as the
                            // currency code (tcurrency.sCode) rather than as a numeric column on a
                            // section table.
                            if (defaultListItemIds.Contains(item.sColumn) && item.sTableName == "mCore_Currency")
                            {
                                sFColumn = "sCode";
                                sTableName = "tcurrency";
                            }
                            else
                            {
                                sFColumn = item.sColumn;
                                if (item.iHBSFM == 1)
                                {
                                    sTableName = "theader";
                                }
                                else if (item.iHBSFM == 2)
                                {
                                    sTableName = "tbody";
                                }
                                else if (item.iHBSFM == 3)
                                {
                                    sTableName = "tscreen";
                                }
                                else if (item.iHBSFM == 4)
                                {
                                    sTableName = "tfooter";
                                    sFColumn = sFColumn.Replace("fmInput", "mInput");
                                }
                            }
                        }

                        if (!string.IsNullOrWhiteSpace(sFColumn))
                        {
                            sb.AppendFormat("{0}.{1} Export{2},", sTableName, sFColumn, sColumnName);
                            if (item.iDataType == 4)
                            {
                                sb.AppendFormat("CASE WHEN (ISNULL({0}.{1},0) <> 0) THEN dbo.fGST_GetDateMonth(header.iDate) ELSE  dbo.fGST_GetDateMonth({0}.{1}) END as Export{2}DisplayDate,", sTableName, sFColumn, sColumnName);
                            }
                            if (item.iMasterDataType == 12)
                            {
                                sb.AppendFormat("{0}.{1}{3} Export{2}DisplayName,", sTableName, sFColumn, sColumnName, "Name");
                            }
                        }
                        else
                        {
                            sb.AppendFormat("'' Export{0},", sColumnName);
                            if (item.iDataType == 4)
                            {
                                sb.AppendFormat("'' Export{0}DisplayDate,", sColumnName);
                            }
                            if (item.iMasterDataType == 12)
                            {
                                sb.AppendFormat("'' Export{0}DisplayName,", sColumnName);
                            }

                        }
                    }

                }
                // DISTINCT folds the per-body-row duplicates that come from joining the header to
                // every data row, since the selected fields are mostly header- or party-level.
                sbColumn.AppendFormat(" SELECT DISTINCT header.sVoucherNo VoucherNo,header.iDate,dbo.fGST_GetDateMonth(header.iDate) VoucherDate,vtypes.iVoucherType VoucherType,vtypes.sName VoucherName,vtypes.sAbbr VoucherAbbr,");
                string s = sb.ToString();
                // Each appended fragment ends with a comma, so only the last one is trimmed. This
                // leaves a valid column list after VoucherAbbr.
                if (s.EndsWith(","))
                {
                    s = s.Substring(0, s.Length - 1);
                }
                sbColumn.AppendFormat("{0}", s);
                sbColumn.AppendFormat(" FROM tCore_Header_{0} header", iYearID);
                sbColumn.AppendFormat(" JOIN tCore_Data_{0} data ON data.iHeaderId = header.iHeaderId", iYearID);
                sbColumn.AppendFormat(" JOIN cCore_Vouchers_{0} vtypes ON vtypes.iVoucherType = header.iVoucherType", iYearID);
                // The header and body extension tables are named by both voucher type and year.
                // For example, voucher type 2561 in year 3 gives tCore_HeaderData2561_3 aliased
                // theader.
                sbColumn.AppendFormat(" LEFT JOIN tCore_HeaderData{1}_{0} theader ON theader.iHeaderId = header.iHeaderId", iYearID, _EInvoice.iVoucherType);
                sbColumn.AppendFormat(" LEFT JOIN tCore_Data{1}_{0} tbody ON tbody.iBodyId = data.iBodyId", iYearID, _EInvoice.iVoucherType);
                // These are inner joins, so a body row with no sub-ledger tag or book account
                // drops out of the result.
                if (bIsSubLedger)
                {
                    sbColumn.AppendFormat(" JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = data.iBodyId)", iYearID);
                    // The sub-ledger is read from tag column iTag50. The year argument is unused
                    // by this format string.
                    sbColumn.AppendFormat(" JOIN vmCore_SubLedger bookac ON bookac.iMasterId = subledgertag.iTag{1} ", iYearID, 50);
                }
                else
                {
                    sbColumn.AppendFormat(" JOIN vmCore_Account bookac ON bookac.iMasterId = data.iBookNo", iYearID);
                }
                // The join fragments built in the first two blocks go in here, after every alias
                // they depend on (data, theader, tbody) is defined.
                sbColumn.AppendFormat(" {0}", sbColumnControl.ToString());
                sbColumn.AppendFormat(" WHERE header.iVoucherType = {0}", _EInvoice.iVoucherType);
                // The voucher number is embedded as a SQL literal with single quotes doubled, so
                // O'Neil becomes 'O''Neil'. With no number, every voucher of the type in the date
                // range is returned.
                if (!string.IsNullOrEmpty(_EInvoice.sVoucherNo))
                {
                    sbColumn.AppendFormat(" AND header.sVoucherNo = '{0}'", _EInvoice.sVoucherNo.Replace("'", "''"));
                }
                // The date range applies only when both bounds are positive. If either is 0, the
                // query is not limited by date.
                if (_EInvoice.lFromDate > 0 && _EInvoice.lToDate > 0)
                {
                    sbColumn.AppendFormat(" AND header.iDate BETWEEN {0} and {1}", _EInvoice.lFromDate, _EInvoice.lToDate);
                }
                sbColumn.AppendFormat(" AND (data.iType = 0)", iYearID);
                // Party rows whose iTreeId is non-zero are excluded, so the party join only keeps
                // rows where it is zero or NULL.
                sbColumn.AppendFormat(" AND ISNULL(bookac.iTreeId, 0) = 0");

                string Query = sbColumn.ToString();

                // GetData returns a DataSet. A null result is the error path: its error text goes
                // out through strError and the method returns null.
                var dr = _BLReg.GetData(Query, ref sError, iCompanyId);
                if (dr != null)
                {
                    if (dr.Tables.Count > 0)
                    {
                        DataTable dt = dr.Tables[0];
                        if (dt != null)
                        {
                            // Conversion maps result columns to EInvoiceEWayBillData properties by
                            // alias. sError is reset before the null-handling pass so that call
                            // starts with no error text.
                            _EInvoiceEWayBillDataList = _BLGen.ConvertToList<EInvoiceEWayBillData>(dt);
                            sError = string.Empty;
                            var retValue = ReturnNullHandledObject(_EInvoiceEWayBillDataList, ref sError);
                            // When ReturnNullHandledObject returns null, the list from
                            // ConvertToList is kept unchanged.
                            if (retValue != null)
                            {
                                _EInvoiceEWayBillDataList = (List<EInvoiceEWayBillData>)retValue;
                                if (_EInvoiceEWayBillDataList != null && _EInvoiceEWayBillDataList.Count > 0)
                                {
                                    // Only the first row's location fields are resolved. A value
                                    // that parses as a positive integer is taken to be a city id
                                    // and replaced by its city master value, so "12" becomes the
                                    // result of GetCityMasterValue(12). Text that does not parse,
                                    // such as a city name, is left as is.
                                    if (!string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataList[0].BuyerLoc))
                                    {
                                        int iBuyerLoc = 0;
                                        // The empty body is deliberate. The statement runs
                                        // TryParse only for its out value, which stays 0 on
                                        // failure and so skips the lookup below.
                                        if (!string.IsNullOrEmpty(_EInvoiceEWayBillDataList[0].BuyerLoc) && int.TryParse(_EInvoiceEWayBillDataList[0].BuyerLoc, out iBuyerLoc)) { }
                                        if (iBuyerLoc > 0)
                                        {
                                            _EInvoiceEWayBillDataList[0].BuyerLoc = _BLGen.GetCityMasterValue(iBuyerLoc);
                                        }

                                    }

                                    if (!string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataList[0].BuyerShippingLoc))
                                    {
                                        int iBuyerShippingLoc = 0;
                                        if (!string.IsNullOrEmpty(_EInvoiceEWayBillDataList[0].BuyerShippingLoc) && int.TryParse(_EInvoiceEWayBillDataList[0].BuyerShippingLoc, out iBuyerShippingLoc)) { }
                                        if (iBuyerShippingLoc > 0)
                                        {
                                            _EInvoiceEWayBillDataList[0].BuyerShippingLoc = _BLGen.GetCityMasterValue(iBuyerShippingLoc);
                                        }

                                    }

                                    if (!string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataList[0].ShippingLoc))
                                    {
                                        int iLocShipping = 0;
                                        if (!string.IsNullOrEmpty(_EInvoiceEWayBillDataList[0].ShippingLoc) && int.TryParse(_EInvoiceEWayBillDataList[0].ShippingLoc, out iLocShipping)) { }
                                        if (iLocShipping > 0)
                                        {
                                            _EInvoiceEWayBillDataList[0].ShippingLoc = _BLGen.GetCityMasterValue(iLocShipping);
                                        }

                                    }

                                    if (!string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataList[0].DispatchLoc))
                                    {
                                        int iDispatchLoc = 0;
                                        if (!string.IsNullOrEmpty(_EInvoiceEWayBillDataList[0].DispatchLoc) && int.TryParse(_EInvoiceEWayBillDataList[0].DispatchLoc, out iDispatchLoc)) { }
                                        if (iDispatchLoc > 0)
                                        {
                                            _EInvoiceEWayBillDataList[0].DispatchLoc = _BLGen.GetCityMasterValue(iDispatchLoc);
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    strError = sError;
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Any failure during build, query or conversion is logged with a timestamp to the
                // shared log file. It then comes back as a null list with the exception message in
                // strError.
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLEInvoice] GetEWayBillValuesFromEInvoice : " + ex.Message);
                strError = ex.Message;
                return null;
            }
            return _EInvoiceEWayBillDataList;
        }
        /// <summary>
        /// Returns one entry per body row of the voucher with that type and number in the current
        /// year. ID holds the header id and Tag holds the transaction id. Because there is one
        /// entry per body row, a header id repeats once for each of its rows.
        /// </summary>
        public List<IdNameTag> GetHeaderIdTransactionIds(int iCompId, int iVoucherType, string sVoucherNo)
        {
            List<IdNameTag> _IdNameTagList = new List<IdNameTag>();
            try
            {
                int iYearID = GetiYearID.iYearID;
                string sErrorDesc = string.Empty;
                string sQuery = string.Empty;
                // A null voucher number is treated as empty, and quotes are doubled before the
                // number is embedded as a literal. iType=0 matches the body-row filter used by the
                // e-way bill query.
                sQuery = "select header.iHeaderId,data.iTransactionId from tCore_Header_" + iYearID.ToString() + " header JOIN tCore_Data_" + iYearID.ToString() + " data ON data.iHeaderId = header.iHeaderId where iVoucherType=" + iVoucherType.ToString() + " and sVoucherNo='" + (sVoucherNo ?? string.Empty).Replace("'", "''") + "' and iType=0";

                // A null DataSet or a result with no tables gives an empty list, and the error
                // text from GetData is not passed to the caller.
                var dr = _BLReg.GetData(sQuery, ref sErrorDesc, iCompId);
                if (dr != null)
                {
                    if (dr.Tables.Count > 0)
                    {
                        for (int i = 0; i < dr.Tables[0].Rows.Count; i++)
                        {
                            DataRow dRow = dr.Tables[0].Rows[i];
                            IdNameTag _IdNameTag = new IdNameTag();
                            _IdNameTag.ID = Convert.ToInt32(dRow["iHeaderId"]);
                            _IdNameTag.Tag = Convert.ToInt64(dRow["iTransactionId"]);
                            _IdNameTagList.Add(_IdNameTag);

                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // Rows added before an exception stay in the returned list, so the caller may get
                // a partial result rather than an error.
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLEInvoice] GetHeaderIdTransactionIds : " + ex.Message);
                return _IdNameTagList;
            }
            return _IdNameTagList;
        }

        /// <summary>
        /// Lists server database names that match the LIKE pattern, minus the one name excluded by
        /// the query. iCompId only selects the connection GetData uses.
        /// </summary>
        public List<string> GetFocusDatabases(int iCompId)
        {
            string sErrorDesc = string.Empty;
            List<string> _returnValue = new List<string>();
            // The query reads the server-wide catalog, so the login behind that company's
            // connection must be able to see other databases there.
            string sQuery = "SELECT name FROM master.sys.databases where name like '%Focus8%' and name !='Focus8Erp'";

            // There is no try/catch here, so any exception from GetData or the row reads reaches
            // the caller. A null DataSet gives an empty list.
            var dr = _BLReg.GetData(sQuery, ref sErrorDesc, iCompId);
            if (dr != null)
            {
                if (dr.Tables.Count > 0)
                {
                    for (int i = 0; i < dr.Tables[0].Rows.Count; i++)
                    {
                        DataRow dRow = dr.Tables[0].Rows[i];
                        // Convert.ToString turns a DBNull name into an empty string rather than
                        // throwing.
                        string sDBName = Convert.ToString(dRow["name"]);
                        _returnValue.Add(sDBName);

                    }

                }
            }

            return _returnValue;
        }
    }
}
