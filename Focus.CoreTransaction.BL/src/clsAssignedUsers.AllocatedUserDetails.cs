/*
 * Builds one page of vouchers for the user-allocation grid and the grid's column layout, by
 * composing and running dynamic SQL for one of three voucher kinds chosen by AllocationType.
 * LoadAllocatedUserDetails first reads two preferences and seeds default layout rows for the
 * screen type when none exist. It then reads the user-added columns and matches them against each
 * voucher type's document fields to build select and group-by fragments. A single batch returns
 * the page of rows plus a total header count. The results come back in an AssignedUsers array
 * whose first element carries the rows, the count and, optionally, the layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.Data.Common;
using System.Data;
using Focus.CoreTransaction.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;
using Focus.DatabaseFactory;


namespace Focus.CoreTransaction.BL
{
    public partial class clsAssignedUsers : iAllocatedUsers
    {
        #region AllocatedUserDetails
        /// <summary>
        /// Returns null and fills strErrorMsg when any step throws. Otherwise element 0 holds
        /// DataArray, iVouchersCount and lstTreeCustomization, and any further elements are empty
        /// placeholders, one per extra data row. iPageNo is zero-based, and iNoOfRowsInPage of 0 or
        /// less returns every row.
        /// </summary>
        public AssignedUsers[] LoadAllocatedUserDetails(int iColumnCount, int iNoOfRowsInPage, int iPageNo, AllocationType AUType,
            bool bAllocated, bool bGetCustomization,
            int iCompanyId, int iUserId, ref string strErrorMsg, int iLanguageId)
        {
            // Always null at this point, so the layout query below always runs.
            List<GridCustomization> gridcustomization = null;

            // objDB is a class-level field, so this call replaces the database handle that other
            // methods of the partial class may also use.
            objDB = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            // The year id picks the per-year tables and views, such as tCore_Header_{year}, that
            // every query below joins.
            int iYearId = FConvert.GetYearId(iCompanyId);
            List<AssignedUsers> lstAssignedUsers = new List<AssignedUsers>();
           // Filled only when bGetCustomization is true, and then attached to element 0 of the
           // result.
           List<GridCustomization> lstTreeCustomization = new List<GridCustomization>();
            using (var con = objDB.CreateConnection())
            {

                DbCommand sqlComm;
                AssignedUsers aUser = null;
                try
                {
                    // Three parallel sets of select and group-by fragments are built: Grid for
                    // purchase indent, PLN for formulation, and SRA for stock requisition. Only
                    // one set is appended later, chosen by AUType.
                    String strColumnsString = string.Empty;
                    String strColumnsStringSRA = string.Empty;
                    String strColumnsStringPLN = string.Empty;
                    String strGroupByGrid = string.Empty;
                    String strGroupByPLN = string.Empty;
                    String strGroupBySRA = string.Empty;
                    int iPurchIndentId = (int)VoucherType.PurchaseIndent;
                    IsMemoryDb(FConvert.GetYearId(iCompanyId));
                    // Reads the preference that may name a different voucher type for the
                    // formulation branch.
                    string PickListRefDetails = String.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.FormulationRequirement), (int)PreferenceFields.DispVoucherRef);
                    int VoucherRef = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, PickListRefDetails));
                    // A stored value of 0 (or no row, since ExecuteScalar then returns null and
                    // Convert gives 0) falls back to the Formulation voucher type.
                    int iFormulationReq = VoucherRef == 0 ? (int)VoucherType.Formulation : VoucherRef; //Formulation/Formulation req Voucher
                    string SRAPrecisionDetails = String.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.General), (int)PreferenceFields.DecimalPoint);
                    // Sets the scale of the Qty cast. For example, a value of 3 produces
                    // decimal(18,3), so quantities are rounded to three decimals in the SQL.
                    int iQNo = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, SRAPrecisionDetails)); //General Preference Decimal Point(Qty)
                    int iSTkReqVo = (int)VoucherType.StockRequisition; //Stock Req VoucherType
                    string CheckTables;
                    // Seeds the five fixed layout rows for this screen type only when it has none.
                    // Their column indexes are 0 to 4, which is why the extra-column query below
                    // reads only iColumnIndex > 4.
                    CheckTables = @"
                        if(select count(*) from cCore_AllocateUserCustomization where iScreenTypeId={0})<=0
                        begin
                            insert into cCore_AllocateUserCustomization values({0},null,'iHeaderId','Header Id',0,0)
                            insert into cCore_AllocateUserCustomization values({0},null,'sVoucherNo','{1}',150,1)                            
                            insert into cCore_AllocateUserCustomization values({0},null,'ExpectedRecDate','{2}',170,2)
                            insert into cCore_AllocateUserCustomization values({0},null,'Qty','Volume',100,3)
                            insert into cCore_AllocateUserCustomization values({0},null,'iAllocatedUserId','Assigned To',150,4)
                        end ";
                    // {0} is the screen type id, {1} is the voucher-number caption (ASN No, SRA No
                    // or Pick List No), and {2} is the date caption, which is Pick List Date only
                    // for PickList.
                    CheckTables = string.Format(CheckTables, Convert.ToInt16(AUType),
                        AUType == AllocationType.PurchaseIndent ? "ASN No" : AUType == AllocationType.StockRequisition ?
                        "SRA No" : "Pick List No", AUType == AllocationType.PickList ? "Pick List Date" : "Expected Receiving Date");
                    objDB.ExecuteNonQuery(CommandType.Text, CheckTables);

                    StringBuilder strSQL = new StringBuilder();
                    // The CTE numbers rows newest first by created date, and paging later filters
                    // on that sequence number.
                    strSQL.Append(" ;with temp as (select ROW_NUMBER() over(order by CH.iCreatedDate  desc)sequence, ");
                    // The allocated view adds a constant iOldAllocatedUserId column before sName,
                    // so column positions in each returned row differ between the two modes.
                    if (bAllocated)//Allocated(1)
                        strSQL.Append(" CH.iHeaderId, CH.sVoucherNo, CH.iCreatedDate ExpectedRecDate, " + "cast(isnull(abs(sum(CI.fQuantity)),0) as decimal(18," + iQNo + ")) Qty, " + "isnull(AU.iAllocatedUserId,0) iAllocatedUserId,0 iOldAllocatedUserId " + ",isnull(vPay_Employee.sName,'')sName ");
                    else
                        strSQL.Append(" CH.iHeaderId, CH.sVoucherNo, CH.iCreatedDate ExpectedRecDate, " + "cast(isnull(abs(sum(CI.fQuantity)),0) as decimal(18," + iQNo + ")) Qty, " + "isnull(AU.iAllocatedUserId,0) iAllocatedUserId,isnull(vPay_Employee.sName,'')sName ");
                    VoucherWiz objVoucher = new VoucherWiz();
                    // Reads the layout rows added beyond the five defaults. Each one becomes an
                    // extra selected column whose alias is its sFieldName.
                    if (gridcustomization == null)
                    {
                        StringBuilder strSQL2 = new StringBuilder();
                        strSQL2.Append("select iScreenTypeId,isnull(iFieldId,0)iFieldId,sFieldName,sHeaderText,iWidth,iColumnIndex " + "from cCore_AllocateUserCustomization where iColumnIndex > 4 and iScreenTypeId =" + Convert.ToInt16(AUType));
                        IDataReader sqlReader2 = objDB.ExecuteReader(CommandType.Text, strSQL2.ToString());
                        gridcustomization = new List<GridCustomization>();
                        while (sqlReader2.Read())
                        {
                            GridCustomization objTreeCustomization = new GridCustomization();
                            objTreeCustomization.FieldId = Convert.ToInt32(sqlReader2["iFieldId"]);
                            objTreeCustomization.FieldName = Convert.ToString(sqlReader2["sFieldName"]);
                            objTreeCustomization.IsSelected = true;
                            objTreeCustomization.Caption = Convert.ToString(sqlReader2["sHeaderText"]);
                            gridcustomization.Add(objTreeCustomization);
                        }
                        sqlReader2.Close();
                    }
                    // A count of 0, or one larger than the available extra columns, means all of
                    // them. For example, with 3 extra columns and iColumnCount 5, the loop uses 3.
                    if (iColumnCount == 0 || iColumnCount > gridcustomization.Count)
                    {
                        iColumnCount = gridcustomization.Count;
                    }

                   // Loads the document fields of each voucher type and keeps only fields with the
                   // billing-account flag bit set, or the named account field. These lists decide
                   // which layout columns can be read from the transaction-data view.
                   VWVoucherFields[] objCustomer = objVoucher.GetDocFields(iPurchIndentId, iCompanyId, 0, iLanguageId);
                   if (objCustomer != null)
                   {
                       objCustomer = objCustomer.Where(p => ((p.iFieldId & (int)DocumentFields.Bill_BillingAc) > 0) || (p.sFieldName == "VendorAC")).ToArray();
                   }
                   VWVoucherFields[] objFormulationReqCustomers = objVoucher.GetDocFields(iFormulationReq, iCompanyId,  0, iLanguageId);
                   if (objFormulationReqCustomers != null)
                   {
                       objFormulationReqCustomers = objFormulationReqCustomers.Where(p => ((p.iFieldId & (int)DocumentFields.Bill_BillingAc) > 0) || (p.sFieldName == "CustomerAC")).ToArray();
                   }
                   VWVoucherFields[] objSRACustomers = objVoucher.GetDocFields(iSTkReqVo, iCompanyId,  0, iLanguageId);
                   if (objSRACustomers != null)
                   {
                       objSRACustomers = objSRACustomers.Where(p => ((p.iFieldId & (int)DocumentFields.Bill_BillingAc) > 0) || (p.sFieldName == "CustomerAC")).ToArray();
                   }
                    if(gridcustomization!=null)
                    {
                        // For each extra column, an account field maps to CD.iBookNo, and a field
                        // found in the voucher's field list maps to the same-named column of
                        // vCore_TranData_{year}. Both are added to the group by because the query
                        // aggregates quantity. Any other field gets a constant placeholder so the
                        // column still exists under its alias.
                        for (int i = 0; i < iColumnCount; i++)
                        {
                            GridCustomization objGF = gridcustomization[i];
                            if (objCustomer != null)
                            {
                                // Account columns read the book number from the data row rather
                                // than from the transaction-data view.
                                if (objGF.FieldName == "CustomerAC" || objGF.FieldName == "VendorAC" || objGF.FieldName == "SalesAC")
                                {
                                    strGroupByGrid += string.Format(",CD.iBookNo");
                                    strColumnsString = strColumnsString + string.Format(",CD.iBookNo") + " as " + objGF.FieldName;
                                }
                                else if (objCustomer.Count(p => p.sFieldName == objGF.FieldName) >= 1)
                                {
                                    strGroupByGrid = strGroupByGrid + string.Format(",vCore_TranData_{0}.", iYearId) + objGF.FieldName;
                                    strColumnsString = strColumnsString + string.Format(",vCore_TranData_{0}.", iYearId) + objGF.FieldName + " as " + objGF.FieldName;
                                }
                                else
                                {
                                    // The placeholder is a blank string for string, char and date
                                    // types and 0 otherwise, so the column keeps a usable type.
                                    var datatype = objCustomer.Where(p => p.sFieldName == objGF.FieldName).Select(p => p.iDataTypeId).FirstOrDefault();
                                    if (datatype == (int)DataType.String || datatype == (int)DataType.Char || datatype == (int)DataType.DateTime)
                                        strColumnsString = strColumnsString + ",' ' as " + objGF.FieldName;
                                    else
                                        strColumnsString = strColumnsString + ",0 as " + objGF.FieldName;
                                }
                            }
                            if (objSRACustomers != null)
                            {
                                if (objGF.FieldName == "CustomerAC" || objGF.FieldName == "VendorAC" || objGF.FieldName == "SalesAC")
                                {
                                    strGroupBySRA += string.Format(",CD.iBookNo");
                                    strColumnsStringSRA = strColumnsStringSRA + string.Format(",CD.iBookNo") + " as " + objGF.FieldName;
                                }
                                else if (objSRACustomers.Count(p => p.sFieldName == objGF.FieldName) >= 1)
                                {
                                    strGroupBySRA = strGroupBySRA + string.Format(",vCore_TranData_{0}.", iYearId) + objGF.FieldName;
                                    strColumnsStringSRA = strColumnsStringSRA + string.Format(",vCore_TranData_{0}.", iYearId) + objGF.FieldName + " as " + objGF.FieldName;
                                }
                                else
                                {
                                    var datatype = objSRACustomers.Where(p => p.sFieldName == objGF.FieldName).Select(p => p.iDataTypeId).FirstOrDefault();
                                    if (datatype == (int)DataType.String || datatype == (int)DataType.Char || datatype == (int)DataType.DateTime)
                                        strColumnsStringSRA = strColumnsStringSRA + ",' ' as " + objGF.FieldName;
                                    else
                                        strColumnsStringSRA = strColumnsStringSRA + ", 0 as " + objGF.FieldName;
                                }
                            }
                            if (objFormulationReqCustomers != null)
                            {
                                // Only CustomerAC is treated as an account column in the
                                // formulation fragments, whereas the other two sets also accept
                                // VendorAC and SalesAC.
                                if (objGF.FieldName == "CustomerAC")
                                {
                                    strGroupByPLN += string.Format(",CD.iBookNo");
                                    strColumnsStringPLN = strColumnsStringPLN + string.Format(",CD.iBookNo") + " as " + objGF.FieldName;
                                }
                                else if (objFormulationReqCustomers.Count(p => p.sFieldName == objGF.FieldName) >= 1)
                                {
                                    strGroupByPLN = strGroupByPLN + string.Format(",vCore_TranData_{0}.", iYearId) + objGF.FieldName;
                                    strColumnsStringPLN = strColumnsStringPLN + string.Format(",vCore_TranData_{0}.", iYearId) + objGF.FieldName + " as " + objGF.FieldName;
                                }
                                else
                                {
                                    var datatype = objFormulationReqCustomers.Where(p => p.sFieldName == objGF.FieldName).Select(p => p.iDataTypeId).FirstOrDefault();
                                    if (datatype == (int)DataType.String || datatype == (int)DataType.Char || datatype == (int)DataType.DateTime)
                                        strColumnsStringPLN = strColumnsStringPLN + ",' ' as " + objGF.FieldName;
                                    else
                                        strColumnsStringPLN = strColumnsStringPLN + ", 0 as " + objGF.FieldName;
                                }
                            }
                        }
                    }
                    // Allocation is decided by whether the header has any row in
                    // tCore_AllocateUser_{year}, so the allocated and unallocated modes split the
                    // headers between them.
                    string AllocateHeaderIds = "";
                    if (bAllocated)
                        AllocateHeaderIds = string.Format(" and CH.iHeaderId in (select iHeaderId from tCore_AllocateUser_{0})", FConvert.GetYearId(iCompanyId));
                    else
                        AllocateHeaderIds = string.Format(" and CH.iHeaderId not in (select iHeaderId from tCore_AllocateUser_{0})", FConvert.GetYearId(iCompanyId));

                    string strTblNameEleUser1 = " ";
                    // A positive iUserId narrows the page to vouchers allocated to that user. With
                    // 0 or less, a single space is inserted and no user filter applies.
                    if (iUserId > 0)
                        strTblNameEleUser1 = "and AU.iAllocatedUserId = " +iUserId+  "";

                    // Each where clause already ends with the fixed group by list. The group-by
                    // fragment added later begins with a comma and extends that list.
                    string strWhere1 = string.Format(" WHERE CH.iVoucherType IN ({0}) {1}{2}  group by CH.sVoucherNo,CH.iCreatedDate,CH.iHeaderId,AU.iAllocatedUserId,vPay_Employee.sName  ", iPurchIndentId,AllocateHeaderIds,strTblNameEleUser1);
                    string strWhere2 = string.Format(" WHERE CH.iVoucherType IN ({0}) {1}{2} group by CH.sVoucherNo,CH.iCreatedDate,CH.iHeaderId,AU.iAllocatedUserId,vPay_Employee.sName  ", iFormulationReq, AllocateHeaderIds, strTblNameEleUser1);
                    string strWhere3 = string.Format(" WHERE CH.iVoucherType IN ({0}) {1}{2}  group by CH.sVoucherNo,CH.iCreatedDate,CH.iHeaderId,AU.iAllocatedUserId,vPay_Employee.sName ", iSTkReqVo, AllocateHeaderIds, strTblNameEleUser1);
                    
                    // StockRequisition takes the formulation fragments and PickList takes the
                    // stock-requisition fragments, and the where clauses and group-by fragments
                    // below follow the same pairing.
                    if (AUType == AllocationType.PurchaseIndent)
                        strSQL.Append(strColumnsString);
                    else if (AUType == AllocationType.StockRequisition)
                        strSQL.Append(strColumnsStringPLN);
                    else if (AUType == AllocationType.PickList)
                        strSQL.Append(strColumnsStringSRA);

                    strSQL.Append(" FROM tCore_Header_" + iYearId + " CH inner join tCore_Data_" + iYearId + " CD on CH.iHeaderId=CD.iHeaderId left join vCore_TranData_" + iYearId + " on vCore_TranData_" + iYearId + ".iBodyId=CD.iBodyId ");
                    strSQL.Append("left join tCore_Indta_" + iYearId + " CI on CI.iBodyId=CD.iBodyId left join tCore_AllocateUser_" + iYearId + " AU on AU.iHeaderId=CH.iHeaderId");
                    // An inner join in allocated mode keeps only headers whose allocated user
                    // matches an employee with a non-zero id and status 0. A left join in
                    // unallocated mode keeps headers with no employee and leaves sName blank.
                    if (bAllocated)
                        strSQL.Append(" inner join ");
                    else
                        strSQL.Append(" left join ");
                    strSQL.Append(" vPay_Employee on AU.iAllocatedUserId=vPay_Employee.iMasterId and vPay_Employee.iMasterId<>0  and AU.iStatus=0 ");
                    if (AUType == AllocationType.PurchaseIndent)
                        strSQL.Append(strWhere1);
                    else if (AUType == AllocationType.StockRequisition)
                        strSQL.Append(strWhere2);
                    else if (AUType == AllocationType.PickList)
                        strSQL.Append(strWhere3);

                    strSQL.Append("");

                    if (AUType == AllocationType.PurchaseIndent)
                        strSQL.Append(strGroupByGrid);
                    else if (AUType == AllocationType.StockRequisition)
                        strSQL.Append(strGroupByPLN);
                    else if (AUType == AllocationType.PickList)
                        strSQL.Append(strGroupBySRA);

                    // Closes the CTE. The paging filter and the count statement that follow run in
                    // the same batch, so the reader returns two result sets.
                    strSQL.Append(" )	SELECT * FROM temp ");

                    // Sequence numbers start at 1. For example, page 2 with 10 rows gives sequence
                    // > 20 and <= 30, so rows 21 to 30 are returned, and page 0 returns rows 1 to
                    // 10.
                    if (iNoOfRowsInPage > 0)
                    {
                        strSQL.Append(" where temp.sequence>" + iPageNo + "*" + iNoOfRowsInPage + " and temp.sequence<=" + iPageNo + "*" + iNoOfRowsInPage + "+" + iNoOfRowsInPage + "; ");
                    }
                    // Counts distinct headers over the same joins and voucher-type and allocation
                    // filters, without grouping or paging. This is the total used for the pager.
                    strSQL.Append(" Select count(distinct CH.iHeaderId) RowsCount " +
                                "from tCore_Header_" + iYearId + " CH inner join tCore_Data_" + iYearId + " CD on CH.iHeaderId=CD.iHeaderId " +
                                "left join vCore_TranData_" + iYearId + " on vCore_TranData_" + iYearId + ".iBodyId=CD.iBodyId " +
                                "left join tCore_Indta_" + iYearId + " CI on CI.iBodyId=CD.iBodyId left join tCore_AllocateUser_" + iYearId + " AU on AU.iHeaderId=CH.iHeaderId ");
                    if (bAllocated)
                        strSQL.Append(" inner join ");
                    else
                        strSQL.Append(" left join ");
                    strSQL.Append(" vPay_Employee on AU.iAllocatedUserId=vPay_Employee.iMasterId and vPay_Employee.iMasterId<>0  and AU.iStatus=0  ");
                    if (AUType == AllocationType.PurchaseIndent)
                        strSQL.Append(" WHERE CH.iVoucherType IN (" + iPurchIndentId + ") " + AllocateHeaderIds + " ");
                    else if (AUType == AllocationType.StockRequisition)
                        strSQL.Append(" WHERE CH.iVoucherType IN (" + iFormulationReq + ") " + AllocateHeaderIds + " ");
                    else if (AUType == AllocationType.PickList)
                        strSQL.Append(" WHERE CH.iVoucherType IN (" + iSTkReqVo + ") " + AllocateHeaderIds + " ");
                    // The command is built and run through objDB, and the connection opened by the
                    // using block is not passed to it.
                    sqlComm = objDB.GetSqlStringCommand(strSQL.ToString());
                    IDataReader sqlReader = objDB.ExecuteReader(sqlComm);
                    List<Object[]> lstAUser = new List<Object[]>();
                    // Each row is copied positionally into an object array: sequence, header id,
                    // voucher number, date, Qty, user id, the optional old-user column, name, then
                    // the extra columns in layout order. A blank AssignedUsers is added per row
                    // only to size the list.
                    while (sqlReader.Read())
                    {
                        Object[] obj = new Object[sqlReader.FieldCount];
                        sqlReader.GetValues(obj);
                        lstAUser.Add(obj);
                        aUser = new AssignedUsers();
                        lstAssignedUsers.Add(aUser);
                    }
                    // The second result set holds the total count. A placeholder is added first so
                    // that index 0 exists even when the page is empty.
                    if (sqlReader.NextResult())
                    {
                        if (lstAssignedUsers.Count == 0)
                        {
                            aUser = new AssignedUsers();
                            lstAssignedUsers.Add(aUser);
                        }
                        while (sqlReader.Read())
                        {
                            // Only a positive count is stored, so with zero matches iVouchersCount
                            // keeps the default value of the AssignedUsers type.
                            if (Convert.ToInt32(sqlReader["RowsCount"]) > 0)
                            {
                                lstAssignedUsers[0].iVouchersCount = Convert.ToInt32(sqlReader["RowsCount"]);
                            }
                        }
                    }
                    sqlReader.Close();
                    // All rows are attached to element 0, not spread across the elements. With no
                    // rows, another element is appended and element 0 gets an empty array.
                    if (lstAUser.Count > 0)
                    {
                        lstAssignedUsers[0].DataArray = lstAUser.ToArray();
                    }
                    else
                    {
                        aUser = new AssignedUsers();
                        lstAssignedUsers.Add(aUser);
                        lstAssignedUsers[0].DataArray = lstAUser.ToArray();
                    }

                    // Reads the complete layout, including the five defaults, in column-index
                    // order and skips any repeated field name. The data type of each column is
                    // taken from the field list of the branch that AUType selects.
                    if (bGetCustomization)
                    {
                        strSQL = new StringBuilder();
                        strSQL.Append("select iScreenTypeId,isnull(iFieldId,0)iFieldId,sFieldName,sHeaderText,iWidth,iColumnIndex " + "from cCore_AllocateUserCustomization where iScreenTypeId =" + Convert.ToInt16(AUType) + " order by iColumnIndex");

                        sqlComm = objDB.GetSqlStringCommand(strSQL.ToString());
                        IDataReader sqlReader1 = objDB.ExecuteReader(sqlComm);
                        while (sqlReader1.Read())
                        {
                            if (lstTreeCustomization.FindAll(p => p.FieldName == Convert.ToString(sqlReader1["sFieldName"])).Count < 1)
                            {
                                GridCustomization objTreeCustomization = new GridCustomization();
                                objTreeCustomization.Exist = true;
                                objTreeCustomization.FieldId = Convert.ToInt32(sqlReader1["iFieldId"]);
                                objTreeCustomization.FieldName = Convert.ToString(sqlReader1["sFieldName"]);
                                objTreeCustomization.HeaderText = Convert.ToString(sqlReader1["sHeaderText"]);
                                // Missing width or index values become 0 rather than causing the
                                // conversion to fail.
                                objTreeCustomization.Width = (sqlReader1["iWidth"] == null || sqlReader1["iWidth"] == DBNull.Value) ? 0 : Convert.ToInt32(sqlReader1["iWidth"]);
                                objTreeCustomization.ColumnIndex = (sqlReader1["iColumnIndex"] == null || sqlReader1["iColumnIndex"] == DBNull.Value) ? 0 : Convert.ToInt32(sqlReader1["iColumnIndex"]);
                                if (AUType == AllocationType.PurchaseIndent)
                                {
                                    // If that branch's field list is null, the loop stops at this
                                    // row, so the returned layout holds only the columns read
                                    // before it.
                                    if (objCustomer == null)
                                        break;
                                    // A field not found in the list gets the default data type
                                    // value from FirstOrDefault.
                                    var datatype = objCustomer.Where(p => p.sFieldName == objTreeCustomization.FieldName).Select(p => p.iDataTypeId).FirstOrDefault();
                                    objTreeCustomization.DataType = datatype;
                                }
                                else if (AUType == AllocationType.StockRequisition)
                                {
                                    if (objFormulationReqCustomers == null)
                                        break;
                                    var datatype = objFormulationReqCustomers.Where(p => p.sFieldName == objTreeCustomization.FieldName).Select(p => p.iDataTypeId).FirstOrDefault();
                                    objTreeCustomization.DataType = datatype;
                                }
                                else if (AUType == AllocationType.PickList)
                                {
                                    if (objSRACustomers == null)
                                        break;
                                    var datatype = objSRACustomers.Where(p => p.sFieldName == objTreeCustomization.FieldName).Select(p => p.iDataTypeId).FirstOrDefault();
                                    objTreeCustomization.DataType = datatype;
                                }

                                lstTreeCustomization.Add(objTreeCustomization);
                            }
                        }
                        sqlReader1.Close();
                        // Makes sure index 0 exists before the layout is attached to it.
                        if (lstAssignedUsers.Count <= 0)
                        {
                            aUser = new AssignedUsers();
                            lstAssignedUsers.Add(aUser);
                        }
                        lstAssignedUsers[0].lstTreeCustomization = lstTreeCustomization;
                    }
                    else
                    {
                        // Without customization, the layout is a single default GridCustomization,
                        // so callers always receive a non-empty list.
                        GridCustomization objTC = new GridCustomization();
                        lstTreeCustomization.Add(objTC);
                        lstAssignedUsers[0].lstTreeCustomization = lstTreeCustomization;
                    }
                    // The main reader was already closed above. This call closes it again and
                    // disposes it before the array is returned.
                    sqlReader.Close();
                    sqlReader.Dispose();
                    return lstAssignedUsers.ToArray();
                }
                catch (Exception strError)
                {
                    // Only the exception message is kept. The caller must check for a null result
                    // and then read strErrorMsg.
                    strErrorMsg = strError.Message;
                    return null;
                }
                finally
                {
                    // Closes the connection created by the using block if it is open, whether the
                    // method returns normally or through the catch.
                    if (con.State == ConnectionState.Open)
                        con.Close();
                }
            }
        }
        #endregion
    }
}
