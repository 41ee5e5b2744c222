/*
 * Builds and runs one dynamic SQL batch that lists transaction lines of the requested PDC document
 * types across every year table from 0 up to the current year, and returns one page of them as
 * PDCDetails objects plus a total page count. GetPDCDetailsData sorts the requested types into
 * payment and receipt lists and reads tag preferences and role rights to build a tag filter. For
 * each year it appends one SELECT per list, with any extra grid columns and tag joins, to a ranked
 * common table expression, and adds a matching count subquery. The first result set is mapped row
 * by row and the second sets iNoOfPages. The database and connection live in the m_objDB and
 * m_Connection fields and are released in the finally block.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Focus.Common.BL;
using Focus.Common.DataStructs;
using Focus.CoreMasters.BL;
using Focus.CoreMasters.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.DatabaseFactory;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using Focus.Printing;
using Focus.Printing.Reports;
using Focus.RD.BL;
using Focus.RD.DataStructs;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;

#endregion

namespace Focus.CoreTransaction.BL
{
    public partial class PDCToVoucherConversion : IPDCToVoucherConversion
    {
        /// <summary>
        /// Returns the requested page of lines, or null with strErrorMsg set when a SqlException
        /// occurs. iSortBy picks one of six sort clauses, bReversePosting picks which bUpdateFA
        /// value a line must have, and iNoOfPages is written only when the count result set comes
        /// back. With bAllowPaging false, every row is returned in a fixed order.
        /// </summary>
        public PDCDetails[] GetPDCDetailsData(int iCompanyId, int iAsOnDate, bool bIsPostOnDateChecked, int iPostOnDate, PDCConversionDetails[] arrPDCConversionDet,
            string strFilterQuery, int iPageNo, ref int iNoOfPages, int iTotalRowsPerPage, ref string strErrorMsg, List<GridFields> lstExtraFields,
            int iUserId, int iLanguageId, bool bReversePosting, bool bAllowPaging = true,  int iSortBy = 0)
        {
            // Filled with one PDCDetails per row of the first result set; converted to an array on
            // return.
            List<PDCDetails> alPDCDetails = new List<PDCDetails>();
            try
            {

                // The reader is assigned once the batch runs; the connection opened here is stored
                // in a field so the finally block can close it on every exit path.
                IDataReader dr = null;
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
                m_Connection = m_objDB.CreateConnection();
                m_Connection.Open();
            
                // The loop runs iYear from 0 through iLastYear, the company's current year id, and
                // every table name below carries the year as a suffix, e.g. tCore_Header_2.
                int iYear = 0;
                int iLastYear = Common.DataStructs.FConvert.GetYearId(iCompanyId);
                string strFilter = string.Empty;
                string strBaseFilter = string.Empty;
                string strBaseOutBackFilter = string.Empty;
                List<string> alVoucherList = new List<string>();
                List<string> alWhereProject = new List<string>();
                string strVoucherList = string.Empty;
                string strProject = string.Empty;
                string strFilterProject = string.Empty;
                string strFilterProjectFormat = string.Empty;
                string strwhProject = string.Empty;
                string strWhere;
                string colNames;
                // Indexed by iSortBy. Index 2 orders by voucher-number length before the text
                // itself, so "V9" sorts ahead of "V10".
                string[] arrSortBy = { " order by iVoucherType,iHeaderId desc, sChequeNo ", " Order By sChequeNo, iHeaderId desc ", " Order By len(sVoucherNo) ASC, sVoucherNo", " Order By iDueDate, iHeaderId desc ", " Order By CustomerAccount, iHeaderId desc ", " Order By CrAccount, iHeaderId desc " };
                // Payment-subclass types go to alWhereProject and receipt-subclass types to
                // alVoucherList; any other subclass is dropped. The names are crossed over later:
                // strVoucherList ends up holding the payments and strProject the receipts.
                foreach (int voucherType in arrPDCConversionDet.Select(p => p.PDCDocNo))
                {
                    if (Convert.ToInt32(VocherSubClasses.Payment) == (voucherType & VocherClasses.SubClass))
                        alWhereProject.Add(voucherType.ToString());
                    else if (Convert.ToInt32(VocherSubClasses.Receipt) == (voucherType & VocherClasses.SubClass))
                        alVoucherList.Add(voucherType.ToString());
                }
                // Collect Column in dynamic result
                strWhere = string.Empty;
                colNames = string.Empty;

                StringBuilder strCommandText = new StringBuilder();


                // Only an index inside the array chooses a sort clause; any other value leaves
                // strBaseFilter empty.
                if (iSortBy >= 0 && iSortBy < arrSortBy.Length)
                {
                    strBaseFilter = arrSortBy[iSortBy];
                }

                // Opens the batch by declaring @TotalRecords and starting the CTE temp, whose
                // derived table A is closed only at the end. DENSE_RANK gives rows with equal sort
                // keys the same rank, so a page is a range of ranks rather than an exact row
                // count.
                strCommandText.Append(string.Format(@"
                                                declare @TotalRecords int
                                                ;with temp as (select DENSE_RANK() over({0}) as RowNumber,* from (", strBaseFilter));

                StringBuilder strPaging = new StringBuilder();
                // Joins both lists into one comma list. The trims handle an empty side: no
                // payments and receipts "5,6" give ",5,6", which becomes "5,6".
                string strvoucherType = string.Join(",", alWhereProject.ToArray()) + "," + string.Join(",", alVoucherList.ToArray());
                strvoucherType = strvoucherType.TrimEnd(',');
                strvoucherType = strvoucherType.TrimStart(',');
                // Decides below whether the current year, like earlier years, must join the
                // following year's opening-balance table.
                bool bIsCompanyClosed = new Utilities().IsCompanyClosed(iCompanyId, m_objDB);
                // Reads the master type ids configured as the FA tag and the inventory tag from
                // the current year's preference table. A missing row comes back as null, which
                // Convert.ToInt32 turns into 0.
                string strQuery = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", Common.DataStructs.FConvert.GetYearId(iCompanyId),
                                                              Convert.ToInt32(PreferenceCategories.AccountFilterTags), Convert.ToInt32(Tags.FaTag));
                int iFATag = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strQuery));
                strQuery = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", Common.DataStructs.FConvert.GetYearId(iCompanyId),
                                                               Convert.ToInt32(PreferenceCategories.AccountFilterTags), Convert.ToInt32(Tags.InventoryTag));
                int iInvTag = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strQuery));

                List<FieldData> alRoleTags = new List<FieldData>();
                // Role rights of the user. Only a right whose ID equals the FA tag adds a
                // condition, and that condition lands in every year's filter.
                List<MasterRights> rightsList = new PriceBook().CheckRoleMasters(iUserId, "1,3,5,7", ref alRoleTags, m_objDB, iCompanyId);
                if (rightsList != null && rightsList.Count > 0)
                {
                    string strDivOption = string.Empty;

                    foreach (MasterRights right in rightsList)
                    {
                        // An excluding right negates the list, so its tag values are filtered out
                        // instead of required.
                        strDivOption = right.Exclude == true ? "NOT IN" : "IN";

                        if (right.ID == iFATag)
                        {
                            strFilterProjectFormat += string.Format(" And tCore_Data_{{0}}.iFaTag  {0} ({1})", strDivOption, right.Tag);
                        }
                    }
                }

                // The caller's filter is placed right after the joins, so it must carry its own
                // Where keyword. "And" is appended with no leading space, so that text must end in
                // whitespace. An empty filter is replaced by " Where " so the year conditions can
                // follow directly.
                if (strFilterQuery != string.Empty && strFilterQuery.ToString() != "")
                {
                    strFilterQuery += "And";
                }
                else strFilterQuery = " Where ";

                // Collects one count subquery per year, joined by Union All, for @TotalRecords.
                string strAbals = string.Empty;
                // Each pass appends that year's SELECT blocks to strCommandText and ends with
                // Union all, except for the last year, so the final text closes cleanly.
                for (; iYear <= iLastYear; iYear++)
                {
                    VoucherWiz objVW = new VoucherWiz();
                    // Binds the role tag filter to this year's tCore_Data table.
                    strFilterProject = strFilterProjectFormat.Replace("{0}", iYear.ToString());
                    // Field schemes are split by subclass: receipt types feed arrVFieldsList, used
                    // by the receipt SELECT, and all other types feed arrExtraHeaderFieldsList,
                    // used by the payment SELECT.
                    List<int> arrVoucherClass = GetPDCVoucherTypes(iCompanyId, iYear);
                    List<VWVoucherFields> arrVFieldsList = new List<VWVoucherFields>();
                    List<VWVoucherFields> arrCostCenterField = new List<VWVoucherFields>();
                    List<VWVoucherFields> arrExtraHeaderFieldsList = new List<VWVoucherFields>();
                    List<VWVoucherFields> arrExtraBodyFieldsList = new List<VWVoucherFields>();
                    //Condition to get Basic details records
                    for (int i = 0; i < arrVoucherClass.Count(); i++)
                    {
                        if ((arrVoucherClass[i] & VocherClasses.SubClass) == Convert.ToInt32(VocherSubClasses.Receipt))
                        {
                            // The company id is shifted back by the year distance. With iLastYear
                            // 3 and iYear 1, iCompanyId - 2 is passed.
                            arrVFieldsList.AddRange(objVW.GetDocFields(arrVoucherClass[i], iCompanyId - (iLastYear - iYear), 0, iLanguageId));
                        }
                        else
                        {
                            arrExtraHeaderFieldsList.AddRange(objVW.GetDocFields(arrVoucherClass[i], iCompanyId - (iLastYear - iYear), 0, iLanguageId));
                        }
                    }
                    // Master-linked header fields are picked from the unfiltered list here,
                    // because the next statement overwrites arrVFieldsList with the report-level
                    // subset.
                    arrCostCenterField = arrVFieldsList.Where(p => p.iMasterTypeId > Convert.ToInt32(MasterClasses.Group) && p.iVoucherFieldType == (VoucherFieldTypes.BasicHeader)).ToList();
                    // Keeps only fields whose iFieldId carries at least one of the report-level
                    // bits and that are not images.
                    arrVFieldsList = arrVFieldsList.Where(p => (p.iFieldId & (Convert.ToInt32(ReportRefLevel.Level3) | Convert.ToInt32(ReportRefLevel.Level2) | Convert.ToInt32(ReportRefLevel.Level1) |
                        Convert.ToInt32(ReportRefLevel.LabelLevel))) > 0 && p.iDataTypeId != (byte)DataTypes.Image).ToList();

                    arrExtraBodyFieldsList = arrExtraHeaderFieldsList.Where(p => p.iMasterTypeId > Convert.ToInt32(MasterClasses.Group) && p.iVoucherFieldType == (VoucherFieldTypes.BasicHeader)).ToList();
                    arrExtraHeaderFieldsList = arrExtraHeaderFieldsList.Where(p => (p.iFieldId & (Convert.ToInt32(ReportRefLevel.Level3) | Convert.ToInt32(ReportRefLevel.Level2) | Convert.ToInt32(ReportRefLevel.Level1) |
                        Convert.ToInt32(ReportRefLevel.LabelLevel))) > 0 && p.iDataTypeId != (byte)DataTypes.Image).ToList();
                    // string values to create new Header and Bodies
                    StringBuilder sbTagFields = new StringBuilder();
                    StringBuilder sbUnPostedTagFields = new StringBuilder();
                    // colNames and strWhere are reset each year so that each year's SELECT
                    // references only its own year's tables. Both must end up with one column per
                    // extra field, in the same order, because all the SELECTs are joined with
                    // union all.
                    if (lstExtraFields != null)
                    {
                        strWhere = "";
                        colNames = "";
                        MasterCommon objMaster;
                        string sMasterName;
                        List<IdValuePair> listTags = new List<IdValuePair>();
                        List<IdValuePair> listUnPostedTags = new List<IdValuePair>();
                        try
                        {
                            objMaster = new MasterCommon(iCompanyId);
                            sMasterName = string.Empty;

                            foreach (GridFields objGF in lstExtraFields)
                            {
                                // Escaping ] keeps the bracketed alias intact. The alias still
                                // reads back as objGF.FieldName, which is the name the reader uses
                                // for the column.
                                string sFieldAlias = QuoteBracketName(objGF.FieldName);
                                // To select Data Types with the ExtraFields
                                byte bDataType = GetDataTypeOfVoucherField(iLastYear, m_objDB, objGF.FieldId);
                                // Choose fields only in voucher Scheme
                                if (arrVFieldsList.Where(p => p.sFieldName == objGF.FieldName).Count() >= 1)
                                {
                                    // Text-like types default to an empty string. Date and Integer
                                    // go through a case that maps both null and 0 to 0, and any
                                    // other type defaults to 0.
                                    if (bDataType == Convert.ToByte(DataTypes.Time) || bDataType == Convert.ToByte(DataTypes.LargeString) || bDataType == Convert.ToByte(DataTypes.String)) //document type
                                    {
                                        // For year 2 and field Narr]x this appends
                                        // ",isnull(vCore_TranData_2.[Narr]]x],'') as [Narr]]x]".
                                        colNames += string.Format(",isnull(vCore_TranData_{0}.[{1}],'') as [{1}]", iYear, sFieldAlias);
                                    }
                                    else if (bDataType == Convert.ToByte(DataTypes.Date) || bDataType == Convert.ToByte(DataTypes.Integer))
                                    {
                                        colNames += string.Format(", case when IsNull(vCore_TranData_{0}.[{1}],0) = 0 then 0 else vCore_TranData_{0}.[{1}] end as [{1}]", iYear, sFieldAlias);
                                    }
                                    else //numeric type
                                    {
                                        colNames += string.Format(", isnull(vCore_TranData_{0}.[{1}],0) as [{1}]", iYear, sFieldAlias);
                                    }
                                }
                                else if (arrCostCenterField.Where(p => p.sFieldName == objGF.FieldName).Count() >= 1)
                                {
                                    // The master name returned here is used both as the table
                                    // whose sName fills the column and as the table joined in the
                                    // tag section below.
                                    int iMasterTypeId = arrCostCenterField.Where(p => p.sFieldName == objGF.FieldName).Select(p => p.iMasterTypeId).FirstOrDefault();
                                    sMasterName = objMaster.GetMasterNameByMasterTypeId(iMasterTypeId, iCompanyId, ref strErrorMsg);
                                    listTags.Add(new IdValuePair() { ID = iMasterTypeId, Value = sMasterName });
                                    colNames += string.Format(",isnull({0}.sName,'') as [{1}]", (sMasterName), sFieldAlias);
                                }
                                //Choose Deleted Fields with empty values
                                else
                                {
                                    // A field absent from this year's scheme still gets a constant
                                    // column, a space or 0, so every unioned SELECT keeps the same
                                    // column list.
                                    if (bDataType == Convert.ToByte(DataTypes.Time) || bDataType == Convert.ToByte(DataTypes.LargeString) || bDataType == Convert.ToByte(DataTypes.String))
                                    {
                                        //document type
                                        colNames += ",' ' as [" + sFieldAlias + "]";
                                    }
                                    else
                                    {
                                        //numeric type
                                        colNames += ",0 as [" + sFieldAlias + "]";
                                    }
                                }
                                // Builds the column list for the payment SELECT. The branch order
                                // and the defaults match the receipt list above, so the two stay
                                // aligned column for column.
                                if (arrExtraHeaderFieldsList.Where(p => p.sFieldName == objGF.FieldName).Count() >= 1)
                                {
                                    if (bDataType == Convert.ToByte(DataTypes.Time) || bDataType == Convert.ToByte(DataTypes.LargeString) || bDataType == Convert.ToByte(DataTypes.String)) //document type
                                    {
                                        strWhere += string.Format(",isnull(vCore_TranData_{0}.[{1}],'') as [{1}]", iYear, sFieldAlias);
                                    }
                                    else if (bDataType == Convert.ToByte(DataTypes.Date) || bDataType == Convert.ToByte(DataTypes.Integer))
                                    {
                                        strWhere += string.Format(", case when IsNull(vCore_TranData_{0}.[{1}],0) = 0 then 0 else vCore_TranData_{0}.[{1}] end as [{1}]", iYear, sFieldAlias);
                                    }
                                    else
                                    {
                                        strWhere += string.Format(",isnull(vCore_TranData_{0}.[{1}],0) as [{1}]", iYear, sFieldAlias);
                                    }
                                }
                                else if (arrExtraBodyFieldsList.Where(p => p.sFieldName == objGF.FieldName).Count() >= 1)
                                {
                                    // Master-linked fields of the payment scheme are recorded in
                                    // listUnPostedTags, which builds the joins used only by the
                                    // payment SELECT.
                                    int iMasterTypeId = arrExtraBodyFieldsList.Where(p => p.sFieldName == objGF.FieldName).Select(p => p.iMasterTypeId).FirstOrDefault();
                                    sMasterName = objMaster.GetMasterNameByMasterTypeId(iMasterTypeId, iCompanyId, ref strErrorMsg);
                                    listUnPostedTags.Add(new IdValuePair() { ID = iMasterTypeId, Value = sMasterName });
                                    strWhere += string.Format(",isnull({0}.sName,'') as [{1}]", (sMasterName), sFieldAlias);
                                }
                                else
                                {
                                    if (bDataType == Convert.ToByte(DataTypes.Time) || bDataType == Convert.ToByte(DataTypes.LargeString) || bDataType == Convert.ToByte(DataTypes.String))  //document type
                                    {
                                        strWhere += ",' ' as [" + sFieldAlias + "]";
                                    }
                                    else //numeric type
                                    {
                                        strWhere += ", 0 as [" + sFieldAlias + "]";
                                    }
                                }
                            }

                            string strTagFields = string.Empty;

                            // Opens a derived table that collapses the tag table to one row per
                            // iBodyId. It is emitted only when at least one master-linked field
                            // was found.
                            sbTagFields.Append(listTags.Count() > 0 ? string.Format(" LEFT JOIN (SELECT iBodyId") : "");
                            for (int i = 0; i < listTags.Count(); i++)
                            {
                                // The FA and inventory tags are stored directly on tCore_Data, so
                                // their masters join there and add no column to the derived table.
                                if (listTags[i].ID == iFATag)
                                {
                                    strTagFields += string.Format(" LEFT JOIN {0} WITH (READUNCOMMITTED) ON {0}.iMasterId = tCore_Data_{1}.iFaTag ", listTags[i].Value, iYear);
                                }
                                else if (listTags[i].ID == iInvTag)
                                {
                                    strTagFields += string.Format(" LEFT JOIN {0} WITH (READUNCOMMITTED) ON {0}.iMasterId = tCore_Data_{1}.iInvTag ", listTags[i].Value, iYear);
                                }
                                else
                                {
                                    // For tag ID 7 this adds ",MAX(IsNull(iTag7,0))[iTagValue7]",
                                    // and the master table is joined on
                                    // tCore_Data_Tags_{year}.iTagValue7.
                                    sbTagFields.Append(string.Format(" ,MAX(IsNull(iTag{0},0))[iTagValue{0}]", listTags[i].ID));
                                    strTagFields += string.Format(" LEFT JOIN {0} WITH (READUNCOMMITTED) ON {0}.iMasterId = tCore_Data_Tags_{1}.iTagValue{2} ", listTags[i].Value, iYear, listTags[i].ID);
                                }
                            }
                            // The derived table takes the tag table's own name as its alias, so
                            // the master joins built in strTagFields, which are appended after it,
                            // can reference that name.
                            sbTagFields.Append(listTags.Count() > 0 ? string.Format(" FROM tCore_Data_Tags_{0}  GROUP BY iBodyId)tCore_Data_Tags_{0} ON tCore_Data_Tags_{0}.iBodyId = tCore_Data_{0}.iBodyId ", iYear) : "");
                            sbTagFields.Append(strTagFields);

                            // Mirrors the block above for the payment SELECT's master-linked
                            // fields.
                            sbUnPostedTagFields.Append(listUnPostedTags.Count() > 0 ? string.Format(" LEFT JOIN (SELECT iBodyId") : "");
                            strTagFields = string.Empty;
                            for (int i = 0; i < listUnPostedTags.Count(); i++)
                            {
                                if (listUnPostedTags[i].ID == iFATag)
                                {
                                    strTagFields += string.Format(" LEFT JOIN {0} WITH (READUNCOMMITTED) ON {0}.iMasterId = tCore_Data_{1}.iFaTag ", listUnPostedTags[i].Value, iYear);
                                }
                                else if (listUnPostedTags[i].ID == iInvTag)
                                {
                                    strTagFields += string.Format(" LEFT JOIN {0} WITH (READUNCOMMITTED) ON {0}.iMasterId = tCore_Data_{1}.iInvTag ", listUnPostedTags[i].Value, iYear);
                                }
                                else
                                {                                    
                                    sbUnPostedTagFields.Append(string.Format(" ,MAX(IsNull(iTag{0},0))[iTagValue{0}]", listUnPostedTags[i].ID, (listUnPostedTags[i].Value)));
                                    strTagFields += string.Format(" LEFT JOIN {0} WITH (READUNCOMMITTED) ON {0}.iMasterId = tCore_Data_Tags_{1}.iTagValue{2} ", listUnPostedTags[i].Value, iYear, listUnPostedTags[i].ID);
                                }
                            }
                            sbUnPostedTagFields.Append(listUnPostedTags.Count() > 0 ? string.Format(" FROM tCore_Data_Tags_{0}  GROUP BY iBodyId)tCore_Data_Tags_{0} ON tCore_Data_Tags_{0}.iBodyId = tCore_Data_{0}.iBodyId ", iYear) : "");
                            sbUnPostedTagFields.Append(strTagFields);

                        }
                        catch (Exception)
                        {
                            // Rethrows with the original stack. Only SqlException is caught
                            // further out, so any other failure leaves the method.
                            throw;
                        }
                    }
                    // Set to false once the receipt-and-payment branch has already added the
                    // payment SELECT, so the payments-only branch does not add it a second time.
                    bool bIsCorrect = true;
                    strVoucherList = string.Join(",", alWhereProject.ToArray());
                    strProject = string.Join(",", alVoucherList.ToArray());
                    // strFilter selects the payment types and strBaseOutBackFilter the receipt
                    // types. Both also require bPdc 0, an unsuspended header, iType 0, bUpdateFA
                    // equal to 1 only when bReversePosting is set, no cheque return, and the role
                    // tag filter.
                    strFilter = string.Format(@" {3} tCore_Header_{0}.iVoucherType  IN ({1}) And  isnull(tCore_Data_{0}.bPdc,0)=0  And tCore_Header_{0}.bSuspended=0 and tCore_Data_{0}.iType=0 And tCore_Data_{0}.bUpdateFA = {4} and IsNull(tCore_Header_{0}.bChequeReturn,0) = 0 {2}", iYear, strVoucherList, strFilterProject, strFilterQuery,(bReversePosting ? 1 : 0));
                    strBaseOutBackFilter = string.Format(@" {3} tCore_Header_{0}.iVoucherType  IN ({1})  And  isnull(tCore_Data_{0}.bPdc,0)=0  And tCore_Header_{0}.bSuspended=0 and tCore_Data_{0}.iType=0 And tCore_Data_{0}.bUpdateFA = {4} and IsNull(tCore_Header_{0}.bChequeReturn,0) = 0 {2}", iYear, strProject, strFilterProject, strFilterQuery,(bReversePosting ? 1 : 0));
                    // strwhProject covers both lists for the count query. When the payment list is
                    // empty it falls back to the receipt list alone.
                    if (strVoucherList.Trim() != "" && strProject.Trim() != "")
                    {
                        strwhProject = string.Format(@" {3} tCore_Header_{0}.iVoucherType  IN ({1},{4})  And  isnull(tCore_Data_{0}.bPdc,0)=0  And tCore_Header_{0}.bSuspended=0 and tCore_Data_{0}.iType=0 And tCore_Data_{0}.bUpdateFA = {5} and IsNull(tCore_Header_{0}.bChequeReturn,0) = 0 {2}", iYear, strProject, strFilterProject, strFilterQuery, strVoucherList, (bReversePosting ? 1 : 0));
                    }
                    else if (strVoucherList.Trim() != "")
                    {
                        strwhProject = string.Format(@" {3} tCore_Header_{0}.iVoucherType  IN ({1})  And  isnull(tCore_Data_{0}.bPdc,0)=0  And tCore_Header_{0}.bSuspended=0 and tCore_Data_{0}.iType=0 And tCore_Data_{0}.bUpdateFA = {4} and IsNull(tCore_Header_{0}.bChequeReturn,0) = 0 {2}", iYear, strVoucherList, strFilterProject, strFilterQuery,(bReversePosting ? 1 : 0));
                    }
                    else
                        strwhProject = string.Format(@" {3} tCore_Header_{0}.iVoucherType  IN ({1})  And  isnull(tCore_Data_{0}.bPdc,0)=0  And tCore_Header_{0}.bSuspended=0 and tCore_Data_{0}.iType=0 And tCore_Data_{0}.bUpdateFA = {4} and IsNull(tCore_Header_{0}.bChequeReturn,0) = 0 {2}", iYear, strProject, strFilterProject, strFilterQuery,(bReversePosting ? 1 : 0));

                    string strjoin = string.Empty;
                    string strYear = string.Empty;
                    string strIsCompnayClosed;

                    // Lines from earlier years are kept only if they were carried into the next
                    // year's opening balances with iType 1 and bStatus 0, and their YearId comes
                    // from that table. For example, iYear 1 joins tCore_abalsOb_2. The current
                    // year does the same only when the company is closed; otherwise it reports its
                    // own year id.
                    if (iYear < iLastYear)
                    {
                        strjoin = string.Format(@"Inner join tCore_abalsOb_{0} bal on  bal.iTransactionId = tCore_Data_{1}.iTransactionId AND bal.iType =1 and bal.bStatus =0", iYear + 1, iYear);
                        strYear = ",bal.iYearId YearId";
                    }
                    else
                    {
                        if (bIsCompanyClosed)
                        {
                            strjoin = string.Format(@"Inner join tCore_abalsOb_{0} bal on  bal.iTransactionId = tCore_Data_{1}.iTransactionId AND bal.iType =1 and bal.bStatus =0", iYear + 1, iYear);
                            strYear = ",bal.iYearId YearId";
                        }
                        else
                        {
                            strjoin = string.Empty;
                            strYear = string.Format(",{0} YearId", iYear);
                        }
                    }
                    // With a sub ledger, the customer name comes from mCore_SubLedger through the
                    // iTag50 column of the line's tags. Otherwise it comes from the account in
                    // iCode.
                    bool bIsSubLedger = IsSubLedger(iCompanyId, m_objDB);
                    strIsCompnayClosed = "";
                    if (bIsSubLedger)
                    {
                        strIsCompnayClosed = string.Format(@"inner join tCore_Data_Tags_{0} dTags on tCore_Data_{0}.iBodyId=dTags.iBodyId
                                                            inner join mCore_SubLedger CustAcc on CustAcc.iMasterId =dTags.iTag50", iYear);

                    }
                    else
                    {
                        strIsCompnayClosed = string.Format(@"Inner join mCore_Account CustAcc on CustAcc.iMasterId=tCore_Data_{0}.iCode", iYear);
                    }

                    // Receipt SELECT. Amounts are divided by the line's exchange rate, which is 1
                    // when no tCore_Data_FX row exists. Debit and credit are picked by sign:
                    // mAmount1 -500 with mAmount2 500 gives DebitAmt -500 on iCode and CreditAmt
                    // 500 on iBookNo. Placeholders used: {0} filter, {2} year, {7} columns, {10}
                    // year join, {11} YearId, {12} tag joins, {13} customer join.
                    if (strProject != string.Empty)
                    {
                        strCommandText.Append(string.Format(@" SELECT distinct tCore_Data_{2}.iTransactionId, tCore_Header_{2}.iHeaderId,tCore_Data_{2}.bUpdateFA UpdateFA, Case When tCore_Data_{2}.iDueDate =0 then tCore_Header_{2}.iDate else tCore_Data_{2}.iDueDate end iDueDate , tCore_Header_{2}.iVoucherType AS ConvertedVoucherType,
                                                tCore_Header_{2}.iVoucherType, tCore_Header_{2}.sVoucherNo, tCore_Data_{2}.iBodyId, (cast(tCore_Data_{2}.mAmount1 as numeric(28,16))/cast(IsNull(tCore_Data_FX_{2}.fExchangeRate,1) as numeric(18,10))) mAmount1, 
                                                (cast(tCore_Data_{2}.mAmount2 as numeric(28,16))/cast(IsNull(tCore_Data_FX_{2}.fExchangeRate,1) as numeric(18,10))) mAmount2, tCore_Data_{2}.iCode, tCore_Data_{2}.iBookNo, tCore_Data_{2}.iFaTag,mCore_Currency.iNoOfDecimals,
                                                CASE WHEN tCore_Data_{2}.mAmount1 < 0 THEN (cast(tCore_Data_{2}.mAmount1 as numeric(28,16))/cast(IsNull(tCore_Data_FX_{2}.fExchangeRate,1) as numeric(18,10))) ELSE (cast(tCore_Data_{2}.mAmount2 as numeric(28,16))/cast(IsNull(tCore_Data_FX_{2}.fExchangeRate,1) as numeric(18,10))) END AS DebitAmt,
	                                            CASE WHEN tCore_Data_{2}.mAmount2 > 0 THEN (cast(tCore_Data_{2}.mAmount2 as numeric(28,16))/cast(IsNull(tCore_Data_FX_{2}.fExchangeRate,1) as numeric(18,10))) ELSE (cast(tCore_Data_{2}.mAmount1 as numeric(28,16))/cast(IsNull(tCore_Data_FX_{2}.fExchangeRate,1) as numeric(18,10))) END AS CreditAmt,
                                                CASE WHEN tCore_Data_{2}.mAmount1 < 0 THEN tCore_Data_{2}.iCode ELSE tCore_Data_{2}.iBookNo END AS DebitAccount,
	                                            CASE WHEN tCore_Data_{2}.mAmount2 > 0 THEN tCore_Data_{2}.iBookNo ELSE tCore_Data_{2}.iCode END AS CreditAccount,
                                                mCore_Account.sName as CrAccount,CustAcc.sName as CustomerAccount,
                                                CASE WHEN tCore_Data_{2}.mAmount2 > 0 THEN (cast(tCore_Data_{2}.mAmount2 as numeric(28,16))/cast(IsNull(tCore_Data_FX_{2}.fExchangeRate,1) as numeric(18,10))) ELSE (cast(tCore_Data_{2}.mAmount1 as numeric(28,16))/cast(IsNull(tCore_Data_FX_{2}.fExchangeRate,1) as numeric(18,10))) END AS Amount
                                                ,isnull(tCore_Data_{2}.bPDCDisc,0) bPDCDisc {11} --sChequeNo as ChequeNo 
                                                {7}
                                                FROM tCore_Header_{2} 
													  --Inner Join  vCore_HeaderData_{2} ON tCore_Header_{2}.iHeaderId = vCore_HeaderData_{2}.iHeaderId 
													  Inner Join  tCore_Data_{2}  ON tCore_Header_{2}.iHeaderId = tCore_Data_{2}.iHeaderId  and tCore_Data_{2}.iAuthStatus=1
													  Inner Join  vCore_TranData_{2}   ON vCore_TranData_{2}.iBodyId  = tCore_Data_{2}.iBodyId
                                                      Inner join mCore_Account  on mCore_Account.iMasterId=tCore_Data_{2}.iBookNo
                                                      {13}
                                                      left Join tCore_Data_FX_{2}  on tCore_Data_FX_{2}.iBodyId=tCore_Data_{2}.iBodyId
		                                              Inner Join mCore_Currency with (readuncommitted) on mCore_Currency.iCurrencyId=tCore_Data_{2}.iCurrencyId
                                                      {10}
                                                      {12}
                                                        {0}", strBaseOutBackFilter, iAsOnDate, iYear, (int)VocherClasses.UnOfficialPayment, (int)VocherClasses.UnOfficialReceipt, strFilter, iPageNo, colNames, iTotalRowsPerPage, strWhere, strjoin, strYear, sbTagFields, strIsCompnayClosed));

                        // Per-year header id query. Its table names embed the integer value of
                        // VocherClasses.UnOfficialPayment, and it uses the combined type list with
                        // a mask on iVoucherType.
                        strPaging.Append(string.Format(@"
                                SELECT distinct tCore_Header_{0}.iHeaderId
                                FROM tCore_Header_{0} 
                                JOIN tCore_Data_{0}  ON tCore_Header_{0}.iHeaderId = tCore_Data_{0}.iHeaderId AND isnull(tCore_Data_{0}.bPdc,0) = 0  
                                inner join tCore_HeaderData{3}_{0} H with (readuncommitted) on tCore_Header_{0}.iHeaderId=H.iHeaderId 
                                inner join tCore_Data{3}_{0} D with (readuncommitted) on tCore_Data_{0}.iBodyId=D.iBodyId
                                {1} 
                                {2}
                                ", iYear, strjoin, string.Format(@"{2} tCore_Header_{0}.iVoucherType & 0xff00 IN ({1}) And  isnull(tCore_Data_{0}.bPdc,0)=0  And tCore_Header_{0}.bSuspended=0 ", iYear, strvoucherType, strFilterQuery), (int)VocherClasses.UnOfficialPayment));
                    }


                    // When both lists exist, the payment SELECT is unioned after the receipt
                    // SELECT. It uses strFilter, strWhere and the payment tag joins, so its
                    // columns line up with colNames.
                    if (strVoucherList != string.Empty && strProject != string.Empty)
                    {
                        strCommandText.Append(Environment.NewLine);
                        strCommandText.Append(string.Format(@" union all"));
                        strCommandText.Append(Environment.NewLine);
                        strCommandText.Append(string.Format(@" SELECT distinct tCore_Data_{2}.iTransactionId,tCore_Header_{2}.iHeaderId,tCore_Data_{2}.bUpdateFA UpdateFA, Case When tCore_Data_{2}.iDueDate =0 then tCore_Header_{2}.iDate else tCore_Data_{2}.iDueDate end iDueDate , tCore_Header_{2}.iVoucherType AS ConvertedVoucherType,
                                                tCore_Header_{2}.iVoucherType, tCore_Header_{2}.sVoucherNo, tCore_Data_{2}.iBodyId,  (cast(tCore_Data_{2}.mAmount1 as numeric(28,16))/cast(IsNull(tCore_Data_FX_{2}.fExchangeRate,1) as numeric(18,10))) mAmount1, 
                                                (cast(tCore_Data_{2}.mAmount2 as numeric(28,16))/cast(IsNull(tCore_Data_FX_{2}.fExchangeRate,1) as numeric(18,10))) mAmount2, tCore_Data_{2}.iCode, tCore_Data_{2}.iBookNo, tCore_Data_{2}.iFaTag,mCore_Currency.iNoOfDecimals,
                                                CASE WHEN tCore_Data_{2}.mAmount1 < 0 THEN (cast(tCore_Data_{2}.mAmount1 as numeric(28,16))/cast(IsNull(tCore_Data_FX_{2}.fExchangeRate,1) as numeric(18,10))) ELSE (cast(tCore_Data_{2}.mAmount2 as numeric(28,16))/cast(IsNull(tCore_Data_FX_{2}.fExchangeRate,1) as numeric(18,10))) END AS DebitAmt,
	                                            CASE WHEN tCore_Data_{2}.mAmount2 > 0 THEN (cast(tCore_Data_{2}.mAmount2 as numeric(28,16))/cast(IsNull(tCore_Data_FX_{2}.fExchangeRate,1) as numeric(18,10))) ELSE (cast(tCore_Data_{2}.mAmount1 as numeric(28,16))/cast(IsNull(tCore_Data_FX_{2}.fExchangeRate,1) as numeric(18,10))) END AS CreditAmt,
                                                CASE WHEN tCore_Data_{2}.mAmount1 < 0 THEN tCore_Data_{2}.iCode ELSE tCore_Data_{2}.iBookNo END AS DebitAccount,
	                                            CASE WHEN tCore_Data_{2}.mAmount2 > 0 THEN tCore_Data_{2}.iBookNo ELSE tCore_Data_{2}.iCode END AS CreditAccount,
                                                mCore_Account.sName as CrAccount,CustAcc.sName as CustomerAccount, CASE WHEN tCore_Data_{2}.mAmount2 > 0 THEN (cast(tCore_Data_{2}.mAmount2 as numeric(28,16))/cast(IsNull(tCore_Data_FX_{2}.fExchangeRate,1) as numeric(18,10))) ELSE (cast(tCore_Data_{2}.mAmount1 as numeric(28,16))/cast(IsNull(tCore_Data_FX_{2}.fExchangeRate,1) as numeric(18,10))) END AS Amount
                                                ,isnull(tCore_Data_{2}.bPDCDisc,0) bPDCDisc {11} --sChequeNo as ChequeNo 
                                                {9}
                                                FROM tCore_Header_{2} 
													  --Inner Join  vCore_HeaderData_{2} ON tCore_Header_{2}.iHeaderId = vCore_HeaderData_{2}.iHeaderId 
													  Inner Join  tCore_Data_{2}  ON tCore_Header_{2}.iHeaderId = tCore_Data_{2}.iHeaderId  and tCore_Data_{2}.iAuthStatus=1
													  Inner Join  vCore_TranData_{2}   ON vCore_TranData_{2}.iBodyId  = tCore_Data_{2}.iBodyId
                                                      Inner join mCore_Account  on mCore_Account.iMasterId=tCore_Data_{2}.iBookNo
                                                      {13}
                                                      left Join tCore_Data_FX_{2}  on tCore_Data_FX_{2}.iBodyId=tCore_Data_{2}.iBodyId
		                                              Inner Join mCore_Currency with (readuncommitted) on mCore_Currency.iCurrencyId=tCore_Data_{2}.iCurrencyId
                                                       {10} 
                                                        {12}    
                                                        {0}", strFilter, iAsOnDate, iYear, (int)VocherClasses.UnOfficialPayment, (int)VocherClasses.UnOfficialReceipt, strFilter, iPageNo, colNames, iTotalRowsPerPage, strWhere, strjoin, strYear, sbUnPostedTagFields, strIsCompnayClosed));
                        bIsCorrect = false;
                        strPaging.Append(Environment.NewLine);
                        strPaging.Append(string.Format(@" union all"));
                        strPaging.Append(Environment.NewLine);
                        strPaging.Append(string.Format(@"
                                SELECT distinct tCore_Header_{0}.iHeaderId
                                FROM tCore_Header_{0} 
                                JOIN tCore_Data_{0}  ON tCore_Header_{0}.iHeaderId = tCore_Data_{0}.iHeaderId AND isnull(tCore_Data_{0}.bPdc,0) = 0  
                                inner join tCore_HeaderData{3}_{0} H with (readuncommitted) on tCore_Header_{0}.iHeaderId=H.iHeaderId 
                                inner join tCore_Data{3}_{0} D with (readuncommitted) on tCore_Data_{0}.iBodyId=D.iBodyId
                                {1} 
                                {2}
                                ", iYear, strjoin, string.Format(@"{2} tCore_Header_{0}.iVoucherType & 0xff00 IN ({1}) And  isnull(tCore_Data_{0}.bPdc,0)=0  And tCore_Header_{0}.bSuspended=0 ", iYear, strvoucherType, strFilterQuery), (int)VocherClasses.UnOfficialReceipt));
                    }
                    // Payments-only case. Here the payment SELECT is the year's only block and
                    // needs no union all before it. The non-short-circuit & still evaluates both
                    // bool operands.
                    if (strVoucherList != string.Empty & bIsCorrect)
                    {
                        strCommandText.Append(Environment.NewLine);
                        strCommandText.Append(string.Format(@" SELECT  distinct tCore_Data_{2}.iTransactionId, tCore_Header_{2}.iHeaderId,tCore_Data_{2}.bUpdateFA UpdateFA, Case When tCore_Data_{2}.iDueDate =0 then tCore_Header_{2}.iDate else tCore_Data_{2}.iDueDate end iDueDate  , tCore_Header_{2}.iVoucherType AS ConvertedVoucherType,
                                                tCore_Header_{2}.iVoucherType, tCore_Header_{2}.sVoucherNo, tCore_Data_{2}.iBodyId, (cast(tCore_Data_{2}.mAmount1 as numeric(28,16))/cast(IsNull(tCore_Data_FX_{2}.fExchangeRate,1) as numeric(18,10))) mAmount1, 
                                                (cast(tCore_Data_{2}.mAmount2 as numeric(28,16))/cast(IsNull(tCore_Data_FX_{2}.fExchangeRate,1) as numeric(18,10))) mAmount2, tCore_Data_{2}.iCode, tCore_Data_{2}.iBookNo, tCore_Data_{2}.iFaTag,mCore_Currency.iNoOfDecimals,
                                                CASE WHEN tCore_Data_{2}.mAmount1 < 0 THEN (cast(tCore_Data_{2}.mAmount1 as numeric(28,16))/cast(IsNull(tCore_Data_FX_{2}.fExchangeRate,1) as numeric(18,10))) ELSE (cast(tCore_Data_{2}.mAmount2 as numeric(28,16))/cast(IsNull(tCore_Data_FX_{2}.fExchangeRate,1) as numeric(18,10))) END AS DebitAmt,
	                                            CASE WHEN tCore_Data_{2}.mAmount2 > 0 THEN (cast(tCore_Data_{2}.mAmount2 as numeric(28,16))/cast(IsNull(tCore_Data_FX_{2}.fExchangeRate,1) as numeric(18,10))) ELSE (cast(tCore_Data_{2}.mAmount1 as numeric(28,16))/cast(IsNull(tCore_Data_FX_{2}.fExchangeRate,1) as numeric(18,10))) END AS CreditAmt,
                                                CASE WHEN tCore_Data_{2}.mAmount1 < 0 THEN tCore_Data_{2}.iCode ELSE tCore_Data_{2}.iBookNo END AS DebitAccount,
	                                            CASE WHEN tCore_Data_{2}.mAmount2 > 0 THEN tCore_Data_{2}.iBookNo ELSE tCore_Data_{2}.iCode END AS CreditAccount,
                                                mCore_Account.sName as CrAccount,CustAcc.sName as CustomerAccount , CASE WHEN tCore_Data_{2}.mAmount2 > 0 THEN (cast(tCore_Data_{2}.mAmount2 as numeric(28,16))/cast(IsNull(tCore_Data_FX_{2}.fExchangeRate,1) as numeric(18,10))) ELSE (cast(tCore_Data_{2}.mAmount1 as numeric(28,16))/cast(IsNull(tCore_Data_FX_{2}.fExchangeRate,1) as numeric(18,10))) END AS Amount                                              
                                                ,isnull(tCore_Data_{2}.bPDCDisc,0) bPDCDisc  {11} --sChequeNo as ChequeNo 
                                                {9}
                                                FROM tCore_Header_{2} 
													  --Inner Join  vCore_HeaderData_{2} ON tCore_Header_{2}.iHeaderId = vCore_HeaderData_{2}.iHeaderId                                                     
													  Inner Join  tCore_Data_{2}  ON tCore_Header_{2}.iHeaderId = tCore_Data_{2}.iHeaderId  and tCore_Data_{2}.iAuthStatus=1
													  Inner Join  vCore_TranData_{2}   ON vCore_TranData_{2}.iBodyId  = tCore_Data_{2}.iBodyId                                                      
                                                      Inner join mCore_Account  on mCore_Account.iMasterId=tCore_Data_{2}.iBookNo
                                                      {13}
                                                      left  Join tCore_Data_FX_{2}  on tCore_Data_FX_{2}.iBodyId=tCore_Data_{2}.iBodyId
		                                              Inner Join mCore_Currency with (readuncommitted) on mCore_Currency.iCurrencyId=tCore_Data_{2}.iCurrencyId
                                                      {10}
{12}
                                                        {0}", strFilter, iAsOnDate, iYear, (int)VocherClasses.UnOfficialPayment, (int)VocherClasses.UnOfficialReceipt, strFilter, iPageNo, colNames, iTotalRowsPerPage, strWhere, strjoin, strYear, sbUnPostedTagFields, strIsCompnayClosed));
                        strPaging.Append(Environment.NewLine);
                        strPaging.Append(string.Format(@"
                                SELECT distinct tCore_Header_{0}.iHeaderId
                                FROM tCore_Header_{0} 
                                JOIN tCore_Data_{0}  ON tCore_Header_{0}.iHeaderId = tCore_Data_{0}.iHeaderId AND isnull(tCore_Data_{0}.bPdc,0) = 0  
                                inner join tCore_HeaderData{3}_{0} H with (readuncommitted) on tCore_Header_{0}.iHeaderId=H.iHeaderId 
                                inner join tCore_Data{3}_{0} D with (readuncommitted) on tCore_Data_{0}.iBodyId=D.iBodyId
                                {1} 
                                {2}
                                ", iYear, strjoin, string.Format(@"{2} tCore_Header_{0}.iVoucherType & 0xff00 IN ({1}) And  isnull(tCore_Data_{0}.bPdc,0)=0  And tCore_Header_{0}.bSuspended=0 ", iYear, strvoucherType, strFilterQuery), (int)VocherClasses.UnOfficialReceipt));
                    }
                    // Links this year's block to the next year's block. The last year gets none,
                    // so the ") A)" appended after the loop closes the derived table directly.
                    if (iYear < iLastYear)
                    {
                        strCommandText.Append(Environment.NewLine);
                        strCommandText.Append("Union all");

                        strPaging.Append(Environment.NewLine);
                        strPaging.Append("Union all");
                    }

                    // Count subquery for this year: distinct header ids under the combined filter.
                    // Union All across years keeps a header that appears in several years once per
                    // year.
                    strAbals += string.Format(@"
                    SELECT distinct tCore_Header_{0}.iHeaderId--,iDueDate,sVoucherNo,iTransactionId, CustAcc.sName 
                    from tCore_Header_{0}                        
                    Inner Join  tCore_Data_{0}  ON tCore_Header_{0}.iHeaderId = tCore_Data_{0}.iHeaderId  and tCore_Data_{0}.iAuthStatus=1
                    Inner Join  vCore_TranData_{0}   ON vCore_TranData_{0}.iBodyId  = tCore_Data_{0}.iBodyId 
                    {2}
                    {1}", iYear, strwhProject, strIsCompnayClosed);
                    if (iYear < iLastYear)
                    {
                        strAbals += " Union All ";
                    }

                }
                // Resets iYear to the current year so the digit-grouping preference is read from
                // the current year's preference table.
                iYear = iLastYear;
                bool bIsNumericSeparator;
                string strPreferences = string.Format(@"select iValue  from cCore_PreferenceVal_{0} where iCategory={1} and iFieldId={2}", iYear, (int)PreferenceCategories.Common, (int)CommonFields.DigitGrouping);
                // Read once and copied onto every returned row.
                bIsNumericSeparator = Convert.ToBoolean(m_objDB.ExecuteScalar(CommandType.Text, strPreferences));

                strCommandText.Append(Environment.NewLine);
                // Closes A and the CTE, then returns ranks in ((page-1)*size, (page-1)*size+size];
                // page 3 with 20 rows per page gives ranks 41 to 60. The count is assigned to
                // @TotalRecords and then selected, which forms the second result set.
                if (bAllowPaging)
                {
                    strCommandText.Append(string.Format(@" )A)
                                                                select * from temp where RowNumber> (({6}-1)*{8}) and RowNumber<=(({6}-1)*{8})+{8}   
                                                                {12} --iVoucherType,iDueDate,sVoucherNo,iTransactionId, CustomerAccount
                                                                select @TotalRecords=count(*) from ( {11} )B
                                                                select @TotalRecords                                          
                                                                ", strwhProject, iAsOnDate, iYear, (int)VocherClasses.UnOfficialPayment, (int)VocherClasses.UnOfficialReceipt, strFilter, iPageNo, colNames, iTotalRowsPerPage, strWhere, strPaging, strAbals, strBaseFilter));
                }
                else
                {
                    // Returns every ranked row in a fixed order and still yields the count as a
                    // second result set.
                    strCommandText.Append(string.Format(@" )A)
                                                                select * from temp    
                                                                order by  iVoucherType,iHeaderId desc, sChequeNo--iVoucherType,iDueDate,sVoucherNo,iTransactionId, CustomerAccount
                                                                select @TotalRecords=count(*) from ( {0} )B
                                                                select @TotalRecords                                          
                                                                ", strAbals));
                }



                DbCommand cmd = m_objDB.GetSqlStringCommand(strCommandText.ToString());
                // A CommandTimeout of 0 lets the batch run without a time limit, since one query
                // spans every year table.
                var objCommand = new SqlCommand();
                objCommand.CommandTimeout = 0;
                objCommand.CommandText = strCommandText.ToString();
                objCommand.CommandType = CommandType.Text;
                dr = m_objDB.ExecuteReader(objCommand);
                // Stays null when no extra fields are requested, and each PDCDetails then gets an
                // empty property array.
                List<Property> lstProperty = null;
                while (dr.Read())
                {
                    if (lstExtraFields != null)
                    {
                        //Dimensions and tags section
                        lstProperty = new List<Property>();
                        for (int i = 0; i < lstExtraFields.Count(); i++)
                        {
                            // Blank field names are skipped, so a row can carry fewer properties
                            // than lstExtraFields has entries.
                            if (lstExtraFields[i].FieldName != string.Empty)
                            {
                                // The data type is read again for every row and field, from the
                                // current year's scheme.
                                byte byDataType = GetDataTypeOfVoucherField(iLastYear, m_objDB, lstExtraFields[i].FieldId);
                                if (byDataType == Convert.ToByte(DataTypes.Date))
                                {
                                    // Date fields arrive as integers and are converted with the
                                    // instance calendar type into dd-MMM-yyyy text; other fields
                                    // are passed through as read.
                                    lstProperty.Add(new Property(lstExtraFields[i].Caption, new Date(m_objCalType).IntToDate(Convert.ToInt32(dr[lstExtraFields[i].FieldName])).ToString("dd-MMM-yyyy"), lstExtraFields[i].FieldName, lstExtraFields[i].Width));
                                }
                                else
                                {
                                    lstProperty.Add(new Property(lstExtraFields[i].Caption, dr[lstExtraFields[i].FieldName], lstExtraFields[i].FieldName, lstExtraFields[i].Width));
                                }
                            }
                        }
                    }


                    var pdc = new PDCDetails(lstProperty == null ? new List<Property>().ToArray() : lstProperty.ToArray());
                    pdc.HeaderId = Convert.ToInt32(dr["iHeaderId"]);
                    pdc.BodyId = Convert.ToString(dr["iBodyId"]);
                    pdc.TransactionId = Convert.ToString(dr["iTransactionId"]);
                    // The SQL already substitutes the header date when the line's due date is 0,
                    // so today's date is used only when both are 0.
                    pdc.MaturityDate = Convert.ToInt32(dr["iDueDate"]) == 0
                        ? new Date().GetToday(m_objCalType).Value
                        : Convert.ToInt32(dr["iDueDate"]);
                    pdc.VoucherType = Convert.ToInt32(dr["iVoucherType"]);
                    // Rows come only from types taken from arrPDCConversionDet, so a match exists.
                    // Two entries with the same PDCDocNo would make SingleOrDefault throw.
                    pdc.ConvertedVoucherType = arrPDCConversionDet.SingleOrDefault(x => x.PDCDocNo == pdc.VoucherType).ConvertedDocNo;
                    pdc.VoucherNo = Convert.ToString(dr["sVoucherNo"]);
                    pdc.DebitAmt = Convert.ToDecimal(dr["DebitAmt"]);
                    // SumAmt and, below, Amount are filled from the rate-adjusted mAmount1 column,
                    // not from the Amount column.
                    pdc.SumAmt = Convert.ToDecimal(dr["mAmount1"]);
                    pdc.CreditAmt = dr["CreditAmt"].ToString();
                    pdc.DebitAccount = Convert.ToInt32(dr["DebitAccount"]);
                    pdc.CreditAccount = Convert.ToInt32(dr["CreditAccount"]);
                    pdc.FATag = Convert.ToString(dr["iFaTag"]);
                    pdc.UpdatFA = Convert.ToBoolean(dr["UpdateFA"]);
                    pdc.CrAccount = Convert.ToString(dr["CrAccount"]);
                    // Gives the same maturity date as MaturityDate, but as calendar text, again
                    // falling back to today when the value is 0.
                    pdc.MDate = (int)new Date(Convert.ToInt32(dr["iDueDate"]), m_objCalType) == 0 ? new Date().GetToday(m_objCalType).ToString() : new Date(Convert.ToInt32(dr["iDueDate"]), m_objCalType).ToString();
                    // Either the next year's opening-balance year id or the literal year number,
                    // depending on the join chosen for that year.
                    pdc.YearId = Convert.ToInt32(dr["YearId"]);
                    pdc.CustAcc = Convert.ToString(dr["CustomerAccount"]);
                    pdc.Amount = Convert.ToString(dr["mAmount1"]);
                    pdc.iNoOfDecimals = Convert.ToInt32(dr["iNoOfDecimals"]);
                    pdc.PDCDisc = Convert.ToString(dr["bPDCDisc"]);
                    pdc.bIsNumericSeparator = bIsNumericSeparator;
                    pdc.ReassignedVNo = "";
                    pdc.sCustAcc = "";

                    alPDCDetails.Add(pdc);
                }
                int iRowsTotal = 0;
                decimal dNoPages = decimal.Zero;
                // The second result set holds the total from @TotalRecords. A null total counts as
                // 1, and a rows-per-page value of 0 is treated as 1.
                if (dr.NextResult())
                {
                    while (dr.Read())
                    {
                        iRowsTotal = Convert.ToInt32(dr[0] != DBNull.Value ? dr[0] : 1);
                        // A non-positive quotient gives 1 page. For example, 45 rows at 20 per
                        // page gives 2.25, which rounds up to 3, and 0 rows gives 1.
                        dNoPages = (decimal)iRowsTotal / (iTotalRowsPerPage == 0 ? 1 : iTotalRowsPerPage)
                                   <= 0
                                       ? 1
                                       : (decimal)iRowsTotal / (iTotalRowsPerPage == 0 ? 1 : iTotalRowsPerPage);
                        iNoOfPages = (int)Math.Ceiling(dNoPages); 
                    }
                }
                dr.Close();
                dr.Dispose();

                return alPDCDetails.ToArray();

            }
            catch (SqlException objSqlEx)
            {
                // Only SQL errors become a null result with a message; other exceptions reach the
                // caller.
                strErrorMsg = objSqlEx.Message;
                return null;
            }
            finally
            {
                // Runs on every exit. m_objDB is cleared, so each call obtains a fresh database
                // object at its start.
                if (m_Connection != null) m_Connection.Close();
                m_objDB = null;
            }
        }

        /// <summary>
        /// Doubles every closing bracket so a name can sit inside [ ] without ending the identifier
        /// early; "A]B" becomes "A]]B". A null name becomes an empty string.
        /// </summary>
        private static string QuoteBracketName(string strName)
        {
            return (strName ?? string.Empty).Replace("]", "]]");
        }
    }
}
