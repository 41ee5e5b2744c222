/*
 * Builds the SQL for one page of a master list grid, plus a separate count query and, on first
 * load, the rows of the master tree, then runs them and packs the results into a MasterListData.
 * GetListDataInternalNew appends to three builders in step. sbSecondQuery is the inner select that
 * becomes the InnerTable CTE. sbFirstQuery is the outer select that pages over it.
 * sbSearchSecondQuery is the count query. Each request flag (view, search, authorization, closed
 * records, type ids, parent) adds a predicate to each query that needs it. Columns and the
 * FieldCustomize list are added together so their positions stay aligned with the rows returned.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using Focus.Common.BL;
using Focus.Common.DataStructs;
using Focus.CoreMasters.DataStructs;
using Focus.DatabaseFactory;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.RD.DataStructs;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Pronghorn.BL;

namespace Focus.Masters.BL
{
    public partial class MasterGeneration : IMaster
    {

        /// <summary>
        /// Returns a MasterListData holding column metadata, positional row arrays, page and row
        /// counts and optionally tree nodes; failures never throw but come back in ErrorMessage.
        /// The request object is changed as a side effect: NoOfRows is defaulted, ParentId may be
        /// filled on page load, and some FieldCustomize names gain a "Name" suffix.
        /// </summary>
        private MasterListData GetListDataInternalNew(GetListData objGetListData, int iCompanyId)
        {
            // The default language is only passed on to RetrunFilterQuery for simple text
            // searches.
            int defaultlangId = GetDefaultLangId(iCompanyId);
            int languageId = objGetListData.AltLanguageId;
            // Becomes true when a NetBalance, DRBalance, CRBalance or BalanceQuantity column is
            // searched or shown; it later switches both queries to join computed account or
            // product balances.
            bool isNetBalQuantityColumn = false;
            Focus.Masters.DataStructs.MasterListData objMasterData = new Focus.Masters.DataStructs.MasterListData();

            // A zero page size becomes 50, so every later paging expression divides by a non-zero
            // value.
            objGetListData.NoOfRows = objGetListData.NoOfRows == 0 ? 50 : objGetListData.NoOfRows;

            // Output column metadata, filled in the same order as the outer select list, because
            // rows are later read positionally with GetValues.
            List<Focus.Masters.DataStructs.FieldCustomize> FieldListCustomized = new List<Focus.Masters.DataStructs.FieldCustomize>();
            DbCommand dbCommand = default(DbCommand);

            string GetQuery = string.Empty;
            string strQueryStringForCount = string.Empty;
            string tableName = "";
            int masterTypeId = objGetListData.MasterTypeId;

            objMasterData.ErrorMessage = "";

            try
            {
                string strMasterAlias = "";

                // Records the company on the instance; this shared state persists after the call
                // returns.
                m_iCompanyId = iCompanyId;
                int iYearId = Common.DataStructs.FConvert.GetYearId(iCompanyId);

                // Reads the numerics preference (field 0) for the company's year table; the value
                // is used as the scale of decimal casts for balance columns.
                string sQuery1 = string.Format("select iValue from cCore_PreferenceVal_{0} with (ReadUncommitted) where iCategory ={1} and iFieldId ={2};", Common.DataStructs.FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.Numerics), 0);
                dbCommand = m_db.GetSqlStringCommand(sQuery1);
                int noOfDecimals = Convert.ToInt32(m_db.ExecuteScalar(dbCommand));

                // Desktop lists read the year-suffixed view unless closed records are requested;
                // mobile always uses the unsuffixed view.
                if (!m_bForMobile)
                {
                    if (!objGetListData.IsClosedRecords)
                    {
                        // For example, Module "Core", MasterName "Account" and year 3 give "
                        // vmCore_Account_3 ", and removing the two characters at the last
                        // underscore leaves " vmCore_Account " as the alias that view conditions
                        // are rewritten from.
                        tableName = string.Format(" vm{0}_{1}_{2} ", objGetListData.Module, objGetListData.MasterName, iYearId);
                        strMasterAlias = tableName.Remove(tableName.LastIndexOf('_'), 2);
                    }
                    else
                    {
                        tableName = string.Format(" vm{0}_{1} ", objGetListData.Module, objGetListData.MasterName);
                        strMasterAlias = tableName;
                    }
                }
                else
                {
                    tableName = string.Format(" vm{0}_{1} ", objGetListData.Module, objGetListData.MasterName);
                }
                // The padding spaces from the formats are stripped, so "vmCore_Account_3" is the
                // exact name spliced into every column prefix.
                tableName = tableName.Replace(" ", "");

                // The base name without "v" and year is used for the TreeDetails and Language
                // tables, e.g. "mCore_Account" gives mCore_AccountLanguage.
                string tableLanguageName = string.Format("m{0}_{1}", objGetListData.Module, objGetListData.MasterName);
                if (objGetListData.SearchByFieldNames != null && objGetListData.SearchByFieldNames.Length > 0)
                {
                    // Searching by any balance field also needs the balance joins, even if that
                    // column is not displayed.
                    if (objGetListData.SearchByFieldNames.Where(s => s.ToString() == "NetBalance" || s.ToString() == "DRBalance" || s.ToString() == "CRBalance" || s.ToString() == "CRBalance" || s.ToString() == "BalanceQuantity").Count() > 0)
                    {
                        isNetBalQuantityColumn = true;
                    }
                }

                string strAccProdIds = "";
                // On first load at the root with account or product types given, the list opens at
                // the parent of the first matching leaf instead of the root.
                if (objGetListData.ParentId == 0 && objGetListData.IsPageLoad)
                {
                    if (objGetListData.AccountProductTypeIds != null && objGetListData.AccountProductTypeIds.Length > 0)
                    {
                        strAccProdIds = GetCommaSeperatedStringFromIntArray(objGetListData.AccountProductTypeIds);
                        // Takes the smallest parent id among non-group, non-status-5 masters with
                        // a non-blank name whose iAccountType is in the list; masterTypeId of 2 or
                        // less leaves out the ReadUncommitted hint on the master table.
                        GetQuery = string.Format(@"Select Top 1 isnull(md.iParentId,0) iParentId
                                                from {2} 
                                                inner join {0}TreeDetails md  With (ReadUncommitted) on m.iMasterId= md.iMasterId
                                                where iAccountType in({1}) and ltrim(sName) <>'' and iStatus<>5 and bGroup=0  order by isnull(md.iParentId,0) 
                                    ", tableLanguageName, strAccProdIds, masterTypeId <= 2 ? tableLanguageName + " m " : tableLanguageName + " m  With (ReadUncommitted) ");
                        dbCommand = m_db.GetSqlStringCommand(GetQuery);
                        dbCommand.CommandTimeout = 0;
                        object objReturn = m_db.ExecuteScalar(dbCommand);
                        // A null or empty scalar means no matching leaf, and ParentId stays 0
                        // (root).
                        objGetListData.ParentId = Convert.ToInt32((objReturn == null || objReturn.ToString() == String.Empty) ? 0 : objReturn);
                    }
                }


                string strAccountingBalTableName1 = "";

                StringBuilder sbSecondQuery = new StringBuilder();
                StringBuilder sbFirstQuery = new StringBuilder();
                StringBuilder sbCount = new StringBuilder();
                StringBuilder sbSearchSecondQuery = new StringBuilder();


                if (!m_bForMobile)
                {
                    // The inner select's fixed columns. Alias comes from the AL join for
                    // AltLanguageId, and bBookMark and bIsChecked are constant 'False'
                    // placeholders for the grid.
                    sbSecondQuery.Append(string.Format(@"{0}.iMasterId ,isnull({1}Language.sName,'') as sName,isnull(AL{2}.sName,'') as Alias,
                                   isnull({0}.sCode,'') as sCode,bGroup,iStatus,isnull(iParentId,0) iParentId,
                                   iSequence,iTreeId,isnull(bDoNotRestrict,0) bDoNotRestrict,'False' as bBookMark ,'False' as bIsChecked ", tableName, tableLanguageName, objGetListData.AltLanguageId));
                }
                else
                {
                    // On mobile the name comes straight from the view and the language-table name
                    // is returned as Alias; there are no tree, restriction or bookmark columns.
                    sbSecondQuery.Append(string.Format(@"{0}.iMasterId ,isnull({0}.sName,'') as sName,isnull({1}Language.sName,'') as Alias,
                                   isnull({0}.sCode,'') as sCode,bGroup,iStatus,isnull(iParentId,0) iParentId,iSequence", tableName, tableLanguageName));
                }


                // Master types 1 and 50 carry iAccountType and type 2 carries product type and
                // valuation method. The same checks repeat for the outer select and the metadata
                // list, so the three must stay in step.
                if (objGetListData.MasterTypeId == 1 || objGetListData.MasterTypeId == 50)
                {
                    sbSecondQuery.Append(string.Format(",{0}.iAccountType", tableName));
                }
                if (objGetListData.MasterTypeId == 2)
                {
                    sbSecondQuery.Append(string.Format(",{0}.iProductType,{0}.iValuationMethod", tableName));
                }

                // Every search variant starts the outer select without TOP, so a search returns
                // every row after the page offset, while a non-search list is capped by TOP
                // NoOfRows.
                if (objGetListData.SearchByText)
                {
                    string strabc = "";
                    sbSearchSecondQuery.Append(strabc.ToString());
                    if (objGetListData.SearchByText && objGetListData.SearchByFieldNames != null && objGetListData.SearchByFieldNames.Length > 0 && objGetListData.SearchText.Length > 0)
                    {
                        sbFirstQuery.Append("Select ");
                    }
                    else if (objGetListData.SearchByText == true && objGetListData.SearchText.Length == 0)
                    {
                        sbFirstQuery.Append(string.Format("Select ", objGetListData.NoOfRows));
                    }
                    else if (objGetListData.SearchByText && objGetListData.SearchByFieldNames != null && objGetListData.SearchByFieldNames.Length == 0 && objGetListData.SearchText.Length > 0)
                    {
                        sbFirstQuery.Append("Select ");
                    }
                }

                /************************************Filter by view************************************/

                string strCondition = "";
                string strSearchCondition = "";
                // In advanced search the search text is itself a SQL predicate, spliced after "
                // And " into the search CTE's Where clause.
                if (objGetListData.SearchByText && objGetListData.IsAdvanceSearch)
                {
                    if (objGetListData.SearchText.Length == 1)
                    {
                        strSearchCondition = string.Format(" And {0}", objGetListData.SearchText.Replace("'", "''"));
                    }
                    else
                    {
                        strSearchCondition = string.Format(" And {0}", objGetListData.SearchText);
                    }
                }



                // A saved view supplies an extra predicate through the ref strCondition.
                if (objGetListData.ViewId > 0)
                {

                    Focus.Masters.DataStructs.ReturnMessege objSaveMessege = FilterByViewInternal(objGetListData.ViewId, objGetListData.MasterTypeId, ref strCondition, objGetListData.MasterName, objGetListData.Module, iYearId);

                    if (objSaveMessege.Saved && strCondition.Length > 0)
                    {
                        // To Get Backup Table Year ID
                        int beginIndex = strCondition.LastIndexOf('_') + 1;
                        int endIndex = strCondition.LastIndexOf('.');
                        string sManagedYearId = strCondition.Substring(beginIndex, endIndex - beginIndex);

                        strCondition = strCondition.Replace(strMasterAlias.Trim() + "_" + sManagedYearId, tableName);

                        // Wrapped in parentheses, so OR clauses inside the view condition cannot
                        // escape the And.
                        strCondition = string.Format(" And ({0})", strCondition);
                    }
                    else
                        if (objSaveMessege.Saved == false && objSaveMessege.ErrorMessege != null && objSaveMessege.ErrorMessege.Length > 0)
                        {
                            objMasterData.ErrorMessage = objSaveMessege.ErrorMessege;
                            return objMasterData;
                        }
                }
                /********************************End Filter by view************************************/

                if (objGetListData.SearchByText)
                {
                    // The search count query gets its own CTE that numbers root-level rows (parent
                    // 0) with status below 5 in the requested language, applying the
                    // advanced-search and view predicates; the final count select reads from it.
                    sbSearchSecondQuery.Append(string.Format(@"declare @AccountClubBy as xml
                                                            set @AccountClubBy= (Select iR,ID  from(
                                                            Select iRowNo iR,value ID from dbo.[fCore_SplitStringListWithIndex](0)) R FOR XML Auto);
                            WITH InnerTable AS
                            (
                                Select  ROW_NUMBER() OVER(ORDER BY iSequence asc)  Sequence , {0}.*,
                                isnull({1}Language.sName,'') as Alias
                                From  {6} left join {1}Language  With (ReadUncommitted) on  {0}.iMasterId={1}Language.iMasterId 
                                Where  {0}.iMasterId>0 and iTreeId={3} and iStatus<5 and 
                                {1}Language.iLanguageId={2} and (isnull(iParentId,0) =0) {4} {5}
                            )
                             ", tableName, tableLanguageName, objGetListData.LanguageId, objGetListData.TreeId, strSearchCondition, strCondition, masterTypeId <= 2 ? tableName : tableName + "  "));


                }

                // Returns pages and rows in one row: with 50 per page and 120 matches,
                // CEILING(120/50.00) gives 3 pages and 120 rows. The decimal cast stops integer
                // division from truncating 2.4 to 2.
                sbSearchSecondQuery.Append(string.Format(" select  CEILING( CAST( COUNT(*) as decimal(18,2))/{0}), COUNT(*) from ", (objGetListData.NoOfRows == 0 ? 50 : objGetListData.NoOfRows)));



                if (!objGetListData.SearchByText)
                {
                    // Outside search the page is capped at NoOfRows; with the Sequence filter
                    // added later this takes exactly one page.
                    sbFirstQuery.Append(string.Format(@"Select  Top {0} ", objGetListData.NoOfRows));
                }

                if (!m_bForMobile)
                {
                    // The outer column order here must match the first entries of
                    // FieldListCustomized: bGroup, iStatus, iParentId, iSequence, iTreeId,
                    // bDoNotRestrict, bBookMark, bIsChecked, iMasterId.
                    sbFirstQuery.Append(@"bGroup,iStatus,InnerTable.iParentId,iSequence,iTreeId,isnull(bDoNotRestrict,0) bDoNotRestrict,'False' as bBookMark, 'False' as bIsChecked,
                                      InnerTable.iMasterId");
                }
                else
                {
                    // Mobile puts iMasterId first, which is why its metadata entry is added before
                    // bGroup.
                    sbFirstQuery.Append(@"InnerTable.iMasterId, bGroup,iStatus,InnerTable.iParentId,isnull(iSequence,0) iSequence");
                }

                if (objGetListData.MasterTypeId == 1 || objGetListData.MasterTypeId == 50)
                {
                    sbFirstQuery.Append(",iAccountType");

                }
                if (objGetListData.MasterTypeId == 2)
                {
                    sbFirstQuery.Append(",iProductType");
                    sbFirstQuery.Append(",iValuationMethod");
                }

                // The fixed metadata entries below mirror the outer select order for the current
                // platform; the DataType codes are passed through unchanged to the caller.
                FieldCustomize custColumn = new FieldCustomize();
                if (m_bForMobile)
                {
                    custColumn = new FieldCustomize();
                    custColumn.FieldName = "iMasterId";
                    custColumn.Caption = "Master Id";
                    custColumn.DataType = 1;
                    FieldListCustomized.Add(custColumn);
                }

                custColumn = new FieldCustomize();
                custColumn.FieldName = "bGroup";
                custColumn.Caption = "Group";
                custColumn.DataType = 2;
                FieldListCustomized.Add(custColumn);

                custColumn = new FieldCustomize();
                custColumn.FieldName = "iStatus";
                custColumn.Caption = "Status";
                custColumn.DataType = 1;
                FieldListCustomized.Add(custColumn);

                custColumn = new FieldCustomize();
                custColumn.FieldName = "iParentId";
                custColumn.Caption = "ParentId";
                custColumn.DataType = 1;
                FieldListCustomized.Add(custColumn);

                custColumn = new FieldCustomize();
                custColumn.FieldName = "iSequence";
                custColumn.Caption = "Sequence";
                custColumn.DataType = 1;
                FieldListCustomized.Add(custColumn);


                if (!m_bForMobile)
                {
                    custColumn = new FieldCustomize();
                    custColumn.FieldName = "iTreeId";
                    custColumn.Caption = "TreeId";
                    custColumn.DataType = 1;
                    FieldListCustomized.Add(custColumn);

                    custColumn = new FieldCustomize();
                    custColumn.FieldName = "bDoNotRestrict";
                    custColumn.Caption = "bDoNotRestrict";
                    custColumn.DataType = 2;
                    FieldListCustomized.Add(custColumn);

                    custColumn = new FieldCustomize();
                    custColumn.FieldName = "bBookMark";
                    custColumn.Caption = "";
                    custColumn.DataType = 2;
                    FieldListCustomized.Add(custColumn);

                    custColumn = new FieldCustomize();
                    custColumn.FieldName = "bIsChecked";
                    custColumn.Caption = "Select";
                    custColumn.DataType = 2;
                    FieldListCustomized.Add(custColumn);
                }





                if (!m_bForMobile)
                {

                    custColumn = new FieldCustomize();
                    custColumn.FieldName = "iMasterId";
                    custColumn.Caption = "Master Id";
                    custColumn.DataType = 1;
                    FieldListCustomized.Add(custColumn);
                }

                if (objGetListData.MasterTypeId == 1 || objGetListData.MasterTypeId == 50)
                {
                    custColumn = new FieldCustomize();
                    custColumn.FieldName = "iAccountType";
                    custColumn.Caption = "Account Type";
                    custColumn.DataType = 9;
                    FieldListCustomized.Add(custColumn);

                }
                if (objGetListData.MasterTypeId == 2)
                {
                    custColumn = new FieldCustomize();
                    custColumn.FieldName = "iProductType";
                    custColumn.Caption = "Product Type";
                    custColumn.DataType = 9;
                    FieldListCustomized.Add(custColumn);

                    custColumn = new FieldCustomize();
                    custColumn.FieldName = "iValuationMethod";
                    custColumn.Caption = "Valuation Method";
                    custColumn.DataType = 9;
                    FieldListCustomized.Add(custColumn);
                }



                // Each requested column is added to the outer select, the inner select (where it
                // is not already fixed there) and the metadata list, in request order, so
                // positions stay aligned.
                for (int j = 0; j < objGetListData.FieldCustomize.Length; j++)
                {

                    switch (objGetListData.FieldCustomize[j].FieldName)
                    {
                        // These columns are already fixed in both selects or are not listed, so
                        // they are skipped to avoid duplicate columns.
                        case "iMasterId":
                        case "bGroup":
                        case "iStatus":
                        case "iParentId":
                        case "iSequence":
                        case "iTreeId":
                        case "bDoNotRestrict":
                        case "bBookMark":
                        case "iClosingDate":
                        case "bEditedFrom":
                        case "iLocationId":
                            break;
                        // sName, sCode and Alias already exist in the inner select's fixed part,
                        // so only the outer select and metadata get them, with null turned into an
                        // empty string.
                        case "sName":
                        case "sCode":
                        case "Alias":
                            sbFirstQuery.Append(",");
                            sbFirstQuery.Append("isnull(" + objGetListData.FieldCustomize[j].FieldName + ",'') " + objGetListData.FieldCustomize[j].FieldName);

                            custColumn = new FieldCustomize();
                            custColumn.FieldName = objGetListData.FieldCustomize[j].FieldName;
                            custColumn.Caption = objGetListData.FieldCustomize[j].Caption;
                            custColumn.DataType = objGetListData.FieldCustomize[j].DataType;
                            FieldListCustomized.Add(custColumn);

                            break;
                        // The outer select returns the raw status (null becomes 1) and the inner
                        // select maps it to text: 1 Authorized, 0 Pending, 2 or 4 Rejected, 3
                        // Stopped.
                        case "iAuthStatus":
                            sbFirstQuery.Append(", isnull(" + objGetListData.FieldCustomize[j].FieldName + ",1) " + objGetListData.FieldCustomize[j].FieldName);
                            sbSecondQuery.Append(", case isnull(" + objGetListData.FieldCustomize[j].FieldName + ",1) when 1 then 'Authorized' when 0 then 'Pending' when 2 then 'Rejected' when 3 then 'Stopped' when 4 then 'Rejected' end  " + objGetListData.FieldCustomize[j].FieldName);
                            break;
                        default:
                            // On desktop a type 9 field is shown through its "Name" column with
                            // metadata DataType 0. On mobile the raw field is kept with its own
                            // DataType.
                            if (objGetListData.FieldCustomize[j].DataType == 9) // To accomodate the names along with ids in case of tree
                            {
                                sbFirstQuery.Append(",");
                                sbSecondQuery.Append(",");
                                if (!m_bForMobile)
                                {
                                    sbFirstQuery.Append(objGetListData.FieldCustomize[j].FieldName + "Name");
                                    sbSecondQuery.Append(objGetListData.FieldCustomize[j].FieldName + "Name");

                                    custColumn = new FieldCustomize();
                                    custColumn.FieldName = objGetListData.FieldCustomize[j].FieldName + "Name";
                                    custColumn.Caption = objGetListData.FieldCustomize[j].Caption;
                                    custColumn.DataType = 0;
                                    FieldListCustomized.Add(custColumn);
                                }
                                else
                                {
                                    sbFirstQuery.Append("isnull(" + objGetListData.FieldCustomize[j].FieldName + ",'') " + objGetListData.FieldCustomize[j].FieldName);
                                    sbSecondQuery.Append("isnull(" + objGetListData.FieldCustomize[j].FieldName + ",'')" + objGetListData.FieldCustomize[j].FieldName);
                                    custColumn = new FieldCustomize();
                                    custColumn.FieldName = objGetListData.FieldCustomize[j].FieldName;
                                    custColumn.Caption = objGetListData.FieldCustomize[j].Caption;
                                    custColumn.DataType = objGetListData.FieldCustomize[j].DataType;
                                    FieldListCustomized.Add(custColumn);
                                }
                            }
                            else
                            {
                                /*For Mobile purpose to align the balancing sheet in columns wise the  below fields are omitted*/
                                if (m_bForMobile)
                                {
                                    // These name columns are skipped on mobile before any comma is
                                    // appended, so the select lists stay well-formed.
                                    if (objGetListData.FieldCustomize[j].FieldName == "iAccountTypeName" || objGetListData.FieldCustomize[j].FieldName == "iProductTypeName")
                                        continue;
                                }
                                sbFirstQuery.Append(",");
                                sbSecondQuery.Append(",");
                                int fieldDataType = objGetListData.FieldCustomize[j].DataType;
                                // Data types in this list, or accepted by CheckDataType, are
                                // selected with null turned into 0; the others fall through to the
                                // text branch below.
                                if (fieldDataType == 13 || fieldDataType == 2 || fieldDataType == 4 || fieldDataType == 3 || fieldDataType == 14 || fieldDataType == 6 || fieldDataType == 12 || fieldDataType == 1 || fieldDataType == 15 || fieldDataType == 5 || fieldDataType == 16 || CheckDataType(objGetListData.FieldCustomize[j].DataType))
                                {

                                    sbFirstQuery.Append("isnull(" + objGetListData.FieldCustomize[j].FieldName + ",0) " + objGetListData.FieldCustomize[j].FieldName);
                                    sbSecondQuery.Append("isnull(" + objGetListData.FieldCustomize[j].FieldName + ",0) " + objGetListData.FieldCustomize[j].FieldName);

                                    // A balance field already numeric by type still sets the flag
                                    // that adds the balance joins.
                                    if (objGetListData.FieldCustomize[j].FieldName == "NetBalance" || objGetListData.FieldCustomize[j].FieldName == "DRBalance" || objGetListData.FieldCustomize[j].FieldName == "CRBalance" || objGetListData.FieldCustomize[j].FieldName == "BalanceQuantity")
                                    {
                                        isNetBalQuantityColumn = true;
                                    }
                                }
                                else
                                {
                                    // Balance fields of other types are cast in the inner select
                                    // to decimal(18, n) with n from the numerics preference read
                                    // at the start. The outer select just passes the value
                                    // through.
                                    if (objGetListData.FieldCustomize[j].FieldName == "NetBalance" || objGetListData.FieldCustomize[j].FieldName == "DRBalance" || objGetListData.FieldCustomize[j].FieldName == "CRBalance" || objGetListData.FieldCustomize[j].FieldName == "BalanceQuantity")
                                    {
                                        sbFirstQuery.Append("isnull(" + objGetListData.FieldCustomize[j].FieldName + ",0) " + objGetListData.FieldCustomize[j].FieldName);
                                        sbSecondQuery.Append("cast(isnull(" + objGetListData.FieldCustomize[j].FieldName + @",0) as decimal(18," + noOfDecimals + @"))" + objGetListData.FieldCustomize[j].FieldName);
                                        isNetBalQuantityColumn = true;
                                    }
                                    else
                                    {
                                        // Types 7 and 10 switch to their "Name" column by renaming
                                        // the caller's FieldCustomize entry in place, so the
                                        // metadata added below, and any reuse of the request, see
                                        // the suffixed name.
                                        if (objGetListData.FieldCustomize[j].DataType == 7 || objGetListData.FieldCustomize[j].DataType == 10)
                                        {
                                            objGetListData.FieldCustomize[j].FieldName = objGetListData.FieldCustomize[j].FieldName + "Name";
                                        }
                                        sbFirstQuery.Append("isnull(" + objGetListData.FieldCustomize[j].FieldName + ",'') " + objGetListData.FieldCustomize[j].FieldName);
                                        sbSecondQuery.Append("isnull(" + objGetListData.FieldCustomize[j].FieldName + ",'') " + objGetListData.FieldCustomize[j].FieldName);
                                    }


                                }

                                custColumn = new FieldCustomize();
                                custColumn.FieldName = objGetListData.FieldCustomize[j].FieldName;
                                custColumn.Caption = objGetListData.FieldCustomize[j].Caption;
                                custColumn.DataType = objGetListData.FieldCustomize[j].DataType;
                                FieldListCustomized.Add(custColumn);
                            }
                            break;
                    }

                }

                // The inner FROM joins the language table on iMasterId only; the language id is
                // filtered in the Where clause added further down.
                sbSecondQuery.Append(" From ");
                sbSecondQuery.Append(tableName);

                sbSecondQuery.Append(@" left join ");

                sbSecondQuery.Append(tableLanguageName);
                sbSecondQuery.Append("Language With (ReadUncommitted) on ");
                sbSecondQuery.Append(tableName);
                sbSecondQuery.Append(".iMasterId=");
                sbSecondQuery.Append(tableLanguageName);
                sbSecondQuery.Append("Language.iMasterId");

                // Joins the language table again as AL{LanguageId}. When AltLanguageId differs, a
                // second AL{AltLanguageId} join is added, which is the alias the fixed inner
                // select reads Alias from.
                sbSecondQuery.AppendFormat(@" left join {0}Language AL{2} With (ReadUncommitted) on {1}.iMasterId=AL{2}.iMasterId and AL{2}.iLanguageId={2}", tableLanguageName, tableName, objGetListData.LanguageId);
                if (objGetListData.LanguageId != objGetListData.AltLanguageId)
                {
                    sbSecondQuery.AppendFormat(@" left join {0}Language AL{2} With (ReadUncommitted) on {1}.iMasterId=AL{2}.iMasterId and AL{2}.iLanguageId={2}", tableLanguageName, tableName, objGetListData.AltLanguageId);
                }
                /***Get Bug Accounts/Products Issue ***/
                bool bGetBugs = false;
                // With a balance column present the count query is rebuilt from scratch. Each
                // branch sets a balance join, adds it to the inner query and wraps the count in a
                // CTE that carries the same join.
                if (isNetBalQuantityColumn)
                {
                    // The scale is read again per year here. Balance casts already written in the
                    // column loop above keep the earlier preference value.
                    noOfDecimals = GetNoOfDecimals(iYearId);
                    sbSearchSecondQuery.Clear();
                    strAccountingBalTableName1 = "";
                    if (objGetListData.MasterTypeId == 1)
                    {
                        // Returns an id list and sets bGetBugs. An empty list joins the stock
                        // balance view; otherwise balances are computed from transactions, limited
                        // to iFaTag values in the list, or not in it when bGetBugs is true.
                        string strBugIds = GetSecurityFilterStringForBalances(objGetListData.iUserId, iCompanyId, iYearId, 0, ref bGetBugs);
                        if (strBugIds == "")
                        {
                            strAccountingBalTableName1 = string.Format(@"  left join vCore_AccountBalances_{0} vCore_AccountBalances   on {1}.iMasterId=vCore_AccountBalances.iMasterId ", iYearId, tableName, strBugIds);

                            sbSearchSecondQuery.Append(string.Format(@"declare @AccountClubBy as xml
                                                            set @AccountClubBy= (Select iR,ID  from(
                                                            Select iRowNo iR,value ID from dbo.[fCore_SplitStringListWithIndex]('0')) R FOR XML Auto);
                            WITH InnerTable AS
                            (
                                Select  ROW_NUMBER() OVER(ORDER BY iSequence asc)  Sequence , {0}.*,
                                isnull (vCore_AccountBalances.NetBalance,0) NetBalance,
								isnull (vCore_AccountBalances.DRBalance,0) DRBalance,
								isnull (vCore_AccountBalances.CRBalance,0) CRBalance,
                                isnull({1}Language.sName,'') as Alias
                                From  {7}   left join {1}Language  With (ReadUncommitted) on  {0}.iMasterId={1}Language.iMasterId 
                                {6}
                                Where  {0}.iMasterId>0 and iTreeId={3} and iStatus<5 and 
                                {1}Language.iLanguageId={2} and (isnull(iParentId,0) =0) {4} {5}
                            )
                             ", tableName, tableLanguageName, objGetListData.LanguageId, objGetListData.TreeId, strSearchCondition, strCondition, strAccountingBalTableName1, masterTypeId <= 2 ? tableName : tableName + "  "));
                            sbSecondQuery.Append(strAccountingBalTableName1);
                        }
                        else
                        {
                            // Each posted line counts twice: under iCode with mAmount1 and under
                            // iBookNo with mAmount2, only for FA-updating, unsuspended rows with
                            // iAuthStatus below 2. For one account with -100 and 40, NetBalance is
                            // -60, DRBalance abs(-100) = 100 and CRBalance 40.
                            strAccountingBalTableName1 = string.Format(@"  left join (select iAccount iMasterId, cast(ISNULL(sum(NetBalance), 0) as decimal(18,{3})) NetBalance, cast(abs(ISNULL(sum(DRBalance), 0)) as decimal(18,{3})) DRBalance, cast(abs(ISNULL(sum(CRBalance), 0)) as decimal(18,{3})) CRBalance from 
                                                            (
                                                                select iCode iAccount , sum(mAmount1) NetBalance, sum(case when mAmount1<0 then  mAmount1 else 0 end) DRBalance,sum(case when mAmount1>0 then  mAmount1 else 0 end) CRBalance from tCore_Data_{0}  join tCore_Header_{0}  on tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId
                                                                where bUpdateFA = 1 AND bSuspendUpdateFA = 0 AND iAuthStatus < 2 AND bSuspended = 0 and iFaTag {4} in({2})
                                                                group by iCode
                                                                union all 
                                                                select iBookNo iAccount, sum(mAmount2) NetBalance , sum(case when mAmount2<0 then  mAmount2 else 0 end) DRBalance,sum(case when mAmount2>0 then  mAmount2 else 0 end) CRBalance from tCore_Data_{0}  join tCore_Header_{0}   on tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId
                                                                where bUpdateFA = 1 AND bSuspendUpdateFA = 0 AND iAuthStatus < 2 AND bSuspended = 0 and iFaTag {4} in({2})
                                                                group by iBookNo
                                                            )a group by iAccount) vCore_AccountBalances on {1}.iMasterId=vCore_AccountBalances.iMasterId ", iYearId, tableName, strBugIds, noOfDecimals, bGetBugs ? " not " : "");
                            sbSearchSecondQuery.Append(string.Format(@"declare @AccountClubBy as xml
                                                            set @AccountClubBy= (Select iR,ID  from(
                                                            Select iRowNo iR,value ID from dbo.[fCore_SplitStringListWithIndex]('0')) R FOR XML Auto);
                            WITH InnerTable AS
                            (
                                Select  ROW_NUMBER() OVER(ORDER BY iSequence asc)  Sequence , {0}.*,
                                isnull (vCore_AccountBalances.NetBalance,0) NetBalance,
								isnull (vCore_AccountBalances.DRBalance,0) DRBalance,
								isnull (vCore_AccountBalances.CRBalance,0) CRBalance,
                                isnull({1}Language.sName,'') as Alias
                                From  {7}  left join {1}Language  With (ReadUncommitted) on  {0}.iMasterId={1}Language.iMasterId 
                                {6}
                                Where  {0}.iMasterId>0 and iTreeId={3} and iStatus<5 and 
                                {1}Language.iLanguageId={2} and (isnull(iParentId,0) =0) {4} {5}
                            )
                             ", tableName, tableLanguageName, objGetListData.LanguageId, objGetListData.TreeId, strSearchCondition, strCondition, strAccountingBalTableName1, masterTypeId <= 2 ? tableName : tableName + "  "));
                            sbSecondQuery.Append(strAccountingBalTableName1);
                        }
                    }
                    else if (objGetListData.MasterTypeId == 2)
                    {
                        // Same id-list rule as accounts, applied to iInvTag through an optional
                        // Where clause, which is empty when the list is empty.
                        string strInvTagIds = GetSecurityFilterStringForBalances(objGetListData.iUserId, iCompanyId, iYearId, 1, ref bGetBugs);
                        // Year id 0 reads issue and receipt balances from the vCore_ibals view.
                        // Other years combine the year's ibals table with its ibalsOb opening
                        // quantities.
                        if (iYearId == 0)
                        {
                            // Quantity is issues plus receipts minus net reserved stock. Reserve
                            // rows (bReserveOrRelease 0) add and release rows subtract, so balance
                            // 100 with 30 reserved and 10 released gives 80.
                            strAccountingBalTableName1 = string.Format(@"  left join 
                                        (
                                            select a.iProduct iMasterId, cast(fBalance-ISNULL(b.fQuantity, 0) as decimal(18,{3})) BalanceQuantity from
                                            (
                                                select iProduct, sum(fQiss+fQrec) fBalance from vCore_ibals_{0}   {1} group by iProduct
                                            ) a
                                            left join 
                                            (
                                                select iProduct, IsNull(Sum(Case When bReserveOrRelease =0 then R.fQuantity else -R.fQuantity end),0) fQuantity    from tCore_ReservedStock_{0} R With (ReadUncommitted) join 
                                                tCore_Data_{0} D  On D.iTransactionId =R.iReqTransactionId Join
                                                tCore_Indta_{0} I  On I.iBodyId =D.iBodyId {1} 
                                                group by iProduct
                                            )b on a.iProduct = b.iProduct
                                        ) vCore_ProductBalances on {2}.iMasterId = vCore_ProductBalances.iMasterId", iYearId, strInvTagIds == "" ? "" : string.Format(@" where iInvTag {1} in ({0})", strInvTagIds, bGetBugs ? " not " : ""), tableName, noOfDecimals);
                            sbSearchSecondQuery.Append(string.Format(@"declare @AccountClubBy as xml
                                                            set @AccountClubBy= (Select iR,ID  from(
                                                            Select iRowNo iR,value ID from dbo.[fCore_SplitStringListWithIndex]('0')) R FOR XML Auto);
                            WITH InnerTable AS
                            (
                                Select  ROW_NUMBER() OVER(ORDER BY iSequence asc)  Sequence , {0}.*,isnull(vCore_ProductBalances.BalanceQuantity,0) BalanceQuantity,
                                isnull({1}Language.sName,'') as Alias
                                From  {7}    left join {1}Language  With (ReadUncommitted) on  {0}.iMasterId={1}Language.iMasterId 
                                {6}
                                Where  {0}.iMasterId>0 and iTreeId={3} and iStatus<5 and 
                                {1}Language.iLanguageId={2} and (isnull(iParentId,0) =0) {4} {5}
                            )
                            ", tableName, tableLanguageName, objGetListData.LanguageId, objGetListData.TreeId, strSearchCondition, strCondition, strAccountingBalTableName1, masterTypeId <= 2 ? tableName : tableName + "  "));
                            sbSecondQuery.Append(strAccountingBalTableName1);
                        }
                        else
                        {
                            strAccountingBalTableName1 = string.Format(@" left join 
                                        (
                                            select a.iProduct iMasterId, cast(fBalance-ISNULL(b.fQuantity, 0) as decimal(18,{3})) BalanceQuantity from
                                            (
	                                            select iProduct , sum(fBalance) fBalance  from
                                            (
                                                select iProduct, fQiss+fQrec fBalance from tCore_ibals_{0} WITH (READUNCOMMITTED) {1}
                                                union 
                                                select iProduct, fQty fBalance from tCore_ibalsOb_{0} WITH (READUNCOMMITTED) {1}
                                            ) a group by iProduct
                                            ) a
                                            left join 
                                            (
                                                select iProduct, IsNull(Sum(Case When bReserveOrRelease =0 then R.fQuantity else -R.fQuantity end),0) fQuantity    from tCore_ReservedStock_{0} R With (ReadUncommitted) join 
                                                tCore_Data_{0} D  On D.iTransactionId =R.iReqTransactionId Join
                                                tCore_Indta_{0} I  On I.iBodyId =D.iBodyId {1} 
                                                group by iProduct
                                            )b on a.iProduct = b.iProduct
                                        ) vCore_ProductBalances on {2}.iMasterId = vCore_ProductBalances.iMasterId
                                        ", iYearId, strInvTagIds == "" ? "" : string.Format(" where iInvTag {1} in ({0})", strInvTagIds, bGetBugs ? " not " : ""), tableName, noOfDecimals);
                            sbSearchSecondQuery.Append(string.Format(@"declare @AccountClubBy as xml
                                                            set @AccountClubBy= (Select iR,ID  from(
                                                            Select iRowNo iR,value ID from dbo.[fCore_SplitStringListWithIndex]('0')) R FOR XML Auto);
                             WITH InnerTable AS
                            (
                                Select  ROW_NUMBER() OVER(ORDER BY iSequence asc)  Sequence , {0}.*,isnull(vCore_ProductBalances.BalanceQuantity,0) BalanceQuantity,
                                isnull({1}Language.sName,'') as Alias
                                From  {7}  left join {1}Language  With (ReadUncommitted) on  {0}.iMasterId={1}Language.iMasterId 
                                {6}
                                Where  {0}.iMasterId>0 and iTreeId={3} and iStatus<5 and 
                                {1}Language.iLanguageId={2} and (isnull(iParentId,0) =0) {4} {5}
                            )
                            ", tableName, tableLanguageName, objGetListData.LanguageId, objGetListData.TreeId, strSearchCondition, strCondition, strAccountingBalTableName1, masterTypeId <= 2 ? tableName : tableName + "  "));
                            sbSecondQuery.Append(strAccountingBalTableName1);
                        }
                    }
                    /***Get Bug Accounts/Products Issue ***/
                    sbSearchSecondQuery.Append(string.Format(@"   
                                                            select  CEILING( CAST( COUNT(*) as decimal(18,2))/{0}), COUNT(*) from ", (objGetListData.NoOfRows == 0 ? 50 : objGetListData.NoOfRows)));
                }
                // The language filter in Where turns the left join into a required match, so
                // masters without a name row in LanguageId are not listed.
                sbSecondQuery.Append(string.Format(@" Where {0}.iMasterId>0 and iTreeId=", tableName));
                sbSecondQuery.Append(objGetListData.TreeId);
                sbSecondQuery.Append(" and ");
                sbSecondQuery.Append(tableLanguageName);
                sbSecondQuery.Append("Language.iLanguageId=");
                sbSecondQuery.Append(objGetListData.LanguageId);
                // The non-search count reads the view directly. Table prefixes are stripped from
                // the view condition because the count query uses no qualified names here.
                if (!objGetListData.SearchByText)
                {
                    string temporaryCondition = string.Empty;
                    temporaryCondition = strCondition;
                    temporaryCondition = temporaryCondition.Replace(tableName + ".", "");
                    sbSearchSecondQuery.Append(string.Format(@" {0} Where iMasterId>0 and iTreeId={1} {2}", tableName, objGetListData.TreeId, temporaryCondition));
                }
                else
                {
                    // The search count joins InnerTable to the id/row pairs parsed from the
                    // @AccountClubBy XML declared at the top of the count query.
                    sbSearchSecondQuery.Append(string.Format(@" InnerTable 
                                                                join (SELECT T.c.value('./@ID', 'int') as iMasterId, T.c.value('./@iR', 'int') as iRowSeq
                                                                FROM @AccountClubBy.nodes('/R') T(c) 
                                                                ) MasterIdTable on MasterIdTable.iMasterId=InnerTable.iMasterId
                        Where InnerTable.iMasterId>0 and iTreeId={0}", objGetListData.TreeId));
                }

                if (objGetListData.IsAuthorization)
                {
                    string authString = "";

                    // Restricts both queries to masters with null or 0 iAuthStatus whose ids the
                    // helper returns.
                    authString = GetUnAuthorizedMasterIds(objGetListData.iUserId, objGetListData.MasterTypeId);
                    if (authString.Trim().Length == 0)
                    {
                        // An empty id list becomes "0", so "in (0)" stays valid SQL; together with
                        // iMasterId>0 it returns no rows.
                        authString = "0";
                    }

                    if (objGetListData.SearchByText)
                    {
                        sbSearchSecondQuery.Append(string.Format(" and isnull(iAuthStatus,0) =0 and InnerTable.iMasterId>0 and InnerTable.iMasterId in ({1})", tableName, authString));
                    }
                    else
                    {
                        sbSearchSecondQuery.Append(string.Format(" and isnull(iAuthStatus,0) =0 and iMasterId>0 and iMasterId in ({1})", tableName, authString));
                    }
                    sbSecondQuery.Append(string.Format(" and isnull({0}.iAuthStatus,0) =0 and {0}.iMasterId>0 and {0}.iMasterId in ({1})", tableName, authString));
                }

                // Closed-records mode keeps only rows with a positive iClosingDate, qualified by
                // InnerTable in the search count and by the view name elsewhere.
                if (objGetListData.IsClosedRecords)
                {
                    if (!objGetListData.SearchByText)
                    {
                        sbSearchSecondQuery.Append(string.Format(" and isnull({0}.iClosingDate,0) >0 and iMasterId>0 ", tableName));
                    }
                    else
                    {
                        sbSearchSecondQuery.Append(string.Format(" and isnull(InnerTable.iClosingDate,0) >0 and InnerTable.iMasterId>0 "));
                    }
                    sbSecondQuery.Append(string.Format(" and isnull({0}.iClosingDate,0) >0 and {0}.iMasterId>0 ", tableName));
                }

                if (objGetListData.AccountProductTypeIds != null && objGetListData.AccountProductTypeIds.Length > 0)
                {
                    strAccProdIds = "";
                    strAccProdIds = GetCommaSeperatedStringFromIntArray(objGetListData.AccountProductTypeIds);
                    if (strAccProdIds.Trim().Length > 0)
                    {
                        // The type-id filter is applied to account masters (types 1 and 50) only,
                        // in both the main and count queries.
                        if (objGetListData.MasterTypeId == 1 || objGetListData.MasterTypeId == 50)
                        {
                            sbSearchSecondQuery.Append(string.Format(@" and iAccountType in ({1})", tableName, strAccProdIds));
                            sbSecondQuery.Append(string.Format(" and {0}.iAccountType in ({1})", tableName, strAccProdIds));
                        }
                    }
                }

                // Parent narrowing applies only to plain browsing. Search and authorization lists
                // are not limited to the current parent.
                if (!objGetListData.SearchByText)
                {
                    if (!objGetListData.IsAuthorization)
                    {
                        if (objGetListData.ParentId != 0)
                        {

                            sbSecondQuery.Append(string.Format(" and (isnull({1}.iParentId,0) ={0})", objGetListData.ParentId, tableName));
                            sbSearchSecondQuery.Append(string.Format(" and (isnull({1}.iParentId,0) ={0})", objGetListData.ParentId, tableName));
                        }
                    }
                }
                // The view predicate was spliced into the search CTE earlier; the main inner query
                // gets it here.
                if (strCondition.Length > 0)
                {
                    sbSecondQuery.Append(strCondition);
                }
                if (objGetListData.SearchByText)
                {
                    if (objGetListData.IsAdvanceSearch == false)
                    {
                        // Simple search builds the predicate twice with RetrunFilterQuery: once
                        // for the main query and once, with the true flag, for the count query.
                        // Single quotes in the text are doubled before either call.
                        if (objGetListData.SearchByFieldNames != null && objGetListData.SearchByFieldNames.Length > 0 && objGetListData.SearchText.Length > 0)
                        {

                            sbSecondQuery.Append(string.Format(" And ({0}) ", RetrunFilterQuery(objGetListData.SearchByFieldNames, objGetListData.SearchText.Replace("'", "''"), objGetListData.FilterCondition, tableLanguageName, tableName, false, objGetListData.LanguageId, objGetListData.AltLanguageId, defaultlangId), tableName));
                            sbSearchSecondQuery.Append(string.Format(@" And ({0}) ", RetrunFilterQuery(objGetListData.SearchByFieldNames, objGetListData.SearchText.Replace("'", "''"), objGetListData.FilterCondition, tableLanguageName, tableName, true, objGetListData.LanguageId, objGetListData.AltLanguageId, defaultlangId), tableName));
                        }
                    }
                    else
                    {
                        // Advanced search appends the predicate text to the main query only,
                        // because the count query already received it inside its CTE.
                        if (objGetListData.SearchText != string.Empty)
                        {
                            sbSecondQuery.Append(string.Format(" And {0}", objGetListData.SearchText));
                        }
                    }
                }

                // The count query is complete here; nothing below changes it.
                strQueryStringForCount = sbSearchSecondQuery.ToString();

                objMasterData.FieldCustomize = FieldListCustomized.ToArray();

                // PageNumber is 1-based; zero or negative means page 1.
                int fromDocNo = 1;
                if (objGetListData.PageNumber > 0)
                {
                    fromDocNo = objGetListData.PageNumber;
                }
                bool isAccountRestriction = false;
                string strAccountParentChild = "";
                string strParentChildrelation = "";
                strAccountingBalTableName1 = "";

                GetQuery = sbSecondQuery.ToString();
                // Wraps the inner select as a numbered CTE and the outer select pages over it:
                // page 3 at 50 rows keeps Sequence > 100, and TOP 50 then gives rows 101 to 150.
                // Numbering is by iSequence ascending.
                GetQuery = string.Format(@" {6}
                            WITH InnerTable AS
                            (
                            Select  ROW_NUMBER() OVER(ORDER BY iSequence asc)  Sequence ,{0} 
                            )
                            {1} from InnerTable
                            {5}
                            Where  Sequence>({2}-1)*{3} {7} order by Sequence asc
		                    ",
                           sbSecondQuery.ToString(),

                           sbFirstQuery.ToString(),
                           fromDocNo,
                           (objGetListData.NoOfRows == 0 ? 50 : objGetListData.NoOfRows),
                           strAccountParentChild,
                           strParentChildrelation,
                           strAccountingBalTableName1,
                           ((strAccountParentChild.Length > 0 || strParentChildrelation.Length > 0) & isAccountRestriction) ? "and MasterIdTable.iMasterId is null" : ""
                           );
                if (objGetListData.SearchByText)
                {
                    GetQuery = string.Format("{0} {1}", sbCount.ToString(), GetQuery);
                }

                // Pages and rows are counted only when the caller says groups exist. Otherwise
                // NumberOfPages just echoes the requested page and RowCount is left unset.
                if (objGetListData.IsGroupCreated)
                {
                    dbCommand = m_db.GetSqlStringCommand(strQueryStringForCount);
                    dbCommand.CommandTimeout = 0;
                    IDataReader objCount = m_db.ExecuteReader(dbCommand);


                    // The count query returns at most one row; zero rows leave both counts at
                    // their defaults.
                    if (objCount.Read())
                    {
                        objMasterData.NumberOfPages = Convert.ToInt32(objCount[0]);
                        objMasterData.RowCount = Convert.ToInt32(objCount[1]);
                    }
                    objCount.Close();
                    dbCommand.Connection.Close();
                }
                else
                {
                    objMasterData.NumberOfPages = fromDocNo;
                }

                #region GetTreeData
                Focus.Masters.DataStructs.ReturnMessege objDataset = new Focus.Masters.DataStructs.ReturnMessege();
                IDataReader objReader = null;
                // Tree nodes are loaded only on first load of a list that has groups; later page
                // requests return grid rows only.
                if (objGetListData.IsGroupCreated)
                {
                    string strExtraFromClause = strAccountParentChild;
                    string stradd = "";


                    Common.DataStructs.FConvert.LogFile("MasterRestriction.txt", string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, "GetTreeData", "GetTreeData-starts"));
                    if (objGetListData.IsPageLoad)
                    {                        
                        // GetTreeDataNew returns the tree SQL in Value. It is only used when the
                        // socket path below is not taken.
                        objDataset = GetTreeDataNew(tableLanguageName, stradd, strAccProdIds, isAccountRestriction, objGetListData.TreeId, objGetListData.MasterTypeId, objGetListData.LanguageId, objGetListData.AltLanguageId, iYearId);
                        // When the socket service is in use for the company with masters enabled
                        // and type ids were given, tree nodes come from that service: it is passed
                        // 5 if the type-id text contains "5", otherwise 6.
                        if (Pronghorn.BL.ProngHorn.USESOCKET(iCompanyId) && Pronghorn.BL.ProngHorn.GetSocketFlag(iCompanyId).MastersEnabled && !string.IsNullOrEmpty(strAccProdIds))
                        {
                            List<MasterTreeData> lstMasters = new List<MasterTreeData>();
                            var groupingDetails = Pronghorn.BL.ProngHorn.GetAllGroupsWithLeafsOfACertainType(objGetListData.MasterTypeId, strAccProdIds.Contains("5") ? 5 : 6, objGetListData.TreeId, iCompanyId);
                            MasterTreeData objlstMasters = null;
                            if (groupingDetails != null && groupingDetails.Length > 0)
                            {
                                for (int j = 0; j < groupingDetails.Length; j++)
                                {
                                    objlstMasters = new MasterTreeData();
                                    objlstMasters.Code = groupingDetails[j].Code;
                                    objlstMasters.Alias = groupingDetails[j].Name;
                                    objlstMasters.MasterId = groupingDetails[j].iMasterId;
                                    objlstMasters.Name = groupingDetails[j].Name;
                                    objlstMasters.ParentId = groupingDetails[j].iParentId;
                                    // Service nodes get status 0 and no selection override; the
                                    // account type is filled only for master type 1.
                                    objlstMasters.Status = 0;
                                    objlstMasters.DoNotRestrictSelection = false;
                                    objlstMasters.AccountOrProductType = 0;
                                    if (objGetListData.MasterTypeId == 1)
                                    {
                                        objlstMasters.AccountOrProductType = (int)groupingDetails[j].iTypeId;
                                    }                                    
                                    lstMasters.Add(objlstMasters);
                                }
                            }

                            objMasterData.MasterTreeData = lstMasters.ToArray();
                        }
                        else
                        {
                            // The SQL tree path runs only when GetTreeDataNew reports success with
                            // an empty message; otherwise its message is returned and the grid
                            // query is skipped.
                            if (objDataset.Saved && objDataset.ErrorMessege.Length == 0)
                            {
                                List<MasterTreeData> lstMasterTreeData = new List<MasterTreeData>();
                                MasterTreeData objTreeData = null;
                                dbCommand = null;
                                dbCommand = m_db.GetSqlStringCommand(objDataset.Value);
                                dbCommand.CommandTimeout = 0;
                                objReader = m_db.ExecuteReader(dbCommand);
                                Common.DataStructs.FConvert.LogFile("MasterRestriction.txt", string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, "GetTreeData", "GetTreeData-Query execution ends"));
                                while (objReader.Read())
                                {
                                    {

                                        objTreeData = new MasterTreeData();
                                        objTreeData.Code = objReader["sCode"] != null ? objReader["sCode"].ToString() : "";
                                        objTreeData.Alias = objReader["sAlias"] != null ? objReader["sAlias"].ToString() : "";
                                        objTreeData.MasterId = objReader["iMasterId"] != null ? Convert.ToInt32(objReader["iMasterId"].ToString()) : 0;
                                        objTreeData.Name = objReader["sName"] != null ? objReader["sName"].ToString() : "";
                                        objTreeData.ParentId = objReader["iParentId"] != null ? Convert.ToInt32(objReader["iParentId"]) : 0;
                                        objTreeData.Status = objReader["iStatus"] != null ? Convert.ToInt32(objReader["iStatus"]) : 0;
                                        objTreeData.DoNotRestrictSelection = objReader["bDoNotRestrict"] != null ? Convert.ToBoolean(objReader["bDoNotRestrict"]) : false;
                                        objTreeData.AccountOrProductType = 0;
                                        if (objGetListData.MasterTypeId == 1)
                                        {
                                            // Master type 1 reads iAccountType and type 2 reads
                                            // iProductType and bIsAttribute, so the tree SQL must
                                            // return those columns for these types.
                                            objTreeData.AccountOrProductType = Convert.ToInt32(objReader["iAccountType"]);
                                        }
                                        else if (objGetListData.MasterTypeId == 2)
                                        {
                                            objTreeData.AccountOrProductType = Convert.ToInt32(objReader["iProductType"]);
                                            objTreeData.IsAttribute = objReader["bIsAttribute"] != null ? Convert.ToBoolean(objReader["bIsAttribute"]) : false;
                                        }

                                        lstMasterTreeData.Add(objTreeData);
                                    }
                                }
                                objReader.Close();
                                Common.DataStructs.FConvert.LogFile("MasterRestriction.txt", string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, "GetTreeData", "GetTreeData-Query execution reader ends"));

                                // A node whose parent is not among the returned nodes is re-rooted
                                // (ParentId 0) so it still shows. For example, if group 7 is
                                // filtered out, its child with ParentId 7 becomes a root node.
                                for (int k = 0; k < lstMasterTreeData.Count; k++)
                                {
                                    if (lstMasterTreeData[k].ParentId > 0)
                                    {
                                        if (!lstMasterTreeData.Any(cus => cus.MasterId == lstMasterTreeData[k].ParentId))
                                        {
                                            lstMasterTreeData[k].ParentId = 0;
                                        }
                                    }
                                }

                                objMasterData.MasterTreeData = lstMasterTreeData.ToArray();
                            }
                            else
                            {
                                objMasterData.ErrorMessage = objDataset.ErrorMessege;
                                return objMasterData;
                            }
                        }
                    }
                }
                #endregion

                dbCommand = null;
                dbCommand = m_db.GetSqlStringCommand(GetQuery);
                // Each grid row is kept as a raw object array in column order; callers match
                // values to FieldCustomize by position.
                List<object[]> fieldData = new List<object[]>();
                dbCommand.CommandTimeout = 0;
                Common.DataStructs.FConvert.LogFile("MasterRestriction.txt", string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, "GetTreeData", "GridData-Query starts"));
                objReader = m_db.ExecuteReader(dbCommand);
                Common.DataStructs.FConvert.LogFile("MasterRestriction.txt", string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, "GetTreeData", "GridData-Query ends"));
                while (objReader.Read())
                {
                    object[] fieldValue = new object[objReader.FieldCount];
                    objReader.GetValues(fieldValue);
                    fieldData.Add(fieldValue);
                }

                objReader.Close();
                Common.DataStructs.FConvert.LogFile("MasterRestriction.txt", string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, "GetTreeData", "GridData-Query reader ends"));
                // The connection is closed explicitly after reading, as it was for the count
                // query.
                dbCommand.Connection.Close();
                objMasterData.FieldsData = fieldData.ToArray();

            }
            catch (Exception ex)
            {
                Common.DataStructs.FConvert.LogFile(string.Format("{0}MasterLogBC.txt", strCompCode), string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, "GetListDataInternal", "Error- " + ex.Message));
                objMasterData.ErrorMessage = ex.Message;
                return objMasterData;
            }
            // Success always ends with an empty ErrorMessage.
            objMasterData.ErrorMessage = "";
            return objMasterData;
        }

    }
}
