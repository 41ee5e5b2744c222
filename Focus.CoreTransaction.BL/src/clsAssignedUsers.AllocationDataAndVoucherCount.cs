/*
 * Serves a user-allocation screen for three kinds of vouchers: purchase (type 8960), sales (a type
 * read from preferences, default 1792) and sales return (type 11008). LoadAllocationData builds
 * and runs a paged SQL query listing vouchers with their total quantity, allocated employee,
 * creator, modifier and the extra columns configured for the screen. GetVouchersCount counts
 * vouchers under similar filters, and UpdateAllocateUser changes the status of existing
 * allocations inside one transaction. Each public method first sets the shared objDB field for the
 * company, and GetSalesReturnDispatchVoucherType queries through that field, so it must run after
 * that assignment. Table and view names carry the company's year id as a suffix, and failures are
 * reported through strErrorMsg instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.ServiceModel;
using Focus.CoreTransaction.DataStructs;
using System.Linq;
using Focus.TranSettings.DataStructs;
using Focus.Common.DataStructs;
using System.Data;
using Focus.TranSettings.BL;
using Focus.CoreMasters.DataStructs;
using Focus.DatabaseFactory;

namespace Focus.CoreTransaction.BL
{
    public partial class clsAssignedUsers : iAllocatedUsers

    {
        /// <summary>
        /// Returns one object[] per row of the requested page, in select order: sequence, header
        /// id, voucher number, created date, quantity, allocated user id, then iOldAllocatedUserId
        /// only when bAllocated, employee name, creator, modifier and the configured columns.
        /// bAllocated chooses vouchers with an allocation record in AllocStatus or vouchers with no
        /// allocation record. On any exception the text goes to strErrorMsg and the rows read so
        /// far, possibly none, are returned.
        /// </summary>
        public object[][] LoadAllocationData(int iColumnCount, int iNoOfRowsInPage, int iPageNo,AllocationType AUType, AllocationStatus AllocStatus, bool bAllocated, int iUserId, int iCompanyId, ref string strErrorMsg, int iLanguageId)
        {
            // objDB is a shared field that later statements and GetSalesReturnDispatchVoucherType
            // read, so it is assigned before anything else.
            objDB = (Database)DatabaseWrapper.GetDatabase(iCompanyId);
            List<object[]> lstObject = new List<object[]>();
            try
            {
                using (objDB.CreateConnection())
                {
                    DbCommand cmdBriefDesc;
                    List<GridCustomization> lstGridFields = null;
                    // iYear, the company's year id, is the suffix of every table and view name
                    // used below.
                    int iYear = FConvert.GetYearId(iCompanyId);
                    string sCustomerCondition = string.Empty;
                    string sVendorCondition = string.Empty;
                    string sCustomerCondition1 = string.Empty;
                    string sCustomerBill = string.Empty;
                    string sVendorBill = string.Empty;
                    string sCustomerBill1 = string.Empty;
                    string sCustomerWhere = string.Empty;
                    string sVendorWhere = string.Empty;
                    string sCustomerWhere1 = string.Empty;
                    // Purchase allocations always use voucher type 8960 and sales return
                    // allocations 11008; only the sales type comes from preferences.
                    int iPurchaseVoucherOrderVType = 8960;
                    int iSalesVoucherReturnDispatch;
                    int iSalesVoucherReturnDispatchVType = 11008;
                    int iDecimalPlace;
                    string sVouType;

                    iSalesVoucherReturnDispatch = GetSalesReturnDispatchVoucherType(iCompanyId);

                    // Preference category 6, field 0 sets the decimal places for the quantity
                    // cast; when no row exists ExecuteScalar returns null, which converts to 0
                    // decimals.
                    sVouType = "select iValue from cCore_PreferenceVal_" + FConvert.GetYearId(iCompanyId) + " where iCategory =6 and iFieldId =0;";
                    iDecimalPlace = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, sVouType));

                    StringBuilder sbSqlSelect = new StringBuilder();

                    // ROW_NUMBER, ordered by creation date newest first, numbers each grouped row
                    // from 1; the paging filter at the end selects by this sequence.
                    sbSqlSelect.Append(" ;with temp as (select ROW_NUMBER() over(order by CH.iCreatedDate  desc)sequence, ");
                    // The allocated variant adds a constant 0 iOldAllocatedUserId column and shows
                    // an empty modifier when no user name exists, while the unallocated variant
                    // falls back to the modifier's login name, so positional readers must allow
                    // for the extra column.
                    if (bAllocated == true)
                    {
                        // Quantity is the absolute value of the summed inventory quantities, 0
                        // when there are none, cast with iDecimalPlace decimals; for example 2
                        // gives decimal(18,2).
                        sbSqlSelect.Append(" CH.iHeaderId, CH.sVoucherNo, CH.iCreatedDate ExpectedRecDate, cast(isnull(abs(sum(CI.fQuantity)),0) as decimal(18," + iDecimalPlace + ")) Qty, " +
                    "isnull(AU.iAllocatedUserId,0) iAllocatedUserId,0 iOldAllocatedUserId ,isnull(vPay_Employee.sName,'')sName,isnull(SU1.sUserName,SU1.sLoginName) CreatedBy,isnull(SU2.sUserName,'') ModifiedBy ");
                    }
                    else
                    {
                        sbSqlSelect.Append(" CH.iHeaderId, CH.sVoucherNo, CH.iCreatedDate ExpectedRecDate, cast(isnull(abs(sum(CI.fQuantity)),0) as decimal(18," + iDecimalPlace + ")) Qty, " +
                 "isnull(AU.iAllocatedUserId,0) iAllocatedUserId,isnull(vPay_Employee.sName,'')sName,isnull(SU1.sUserName,SU1.sLoginName) CreatedBy,isnull(SU2.sUserName,SU2.sLoginName) ModifiedBy ");
                    }

                    #region Doc Fileds

                    VoucherWiz objBl = new VoucherWiz();
                    VWVoucherFields[] VFields;
                    // Fields of each voucher type are fetched so that configured columns can be
                    // matched to real columns of the vCore_TranData view.
                    VFields = objBl.GetDocFields(iPurchaseVoucherOrderVType, iCompanyId, 0, iLanguageId);

                    // Only fields whose id has bit 67108864 set, plus the vendor account field,
                    // are kept; a configured column found in this set is read from the view for
                    // purchase allocations.
                    VFields = VFields.Where(p => (p.iFieldId & 67108864) > 0 || p.sFieldName == "VendorAC").ToArray();


                    VWVoucherFields[] SalesVFields;
                    // Sales fields come from the preference-driven voucher type, not a fixed one.
                    SalesVFields = objBl.GetDocFields(iSalesVoucherReturnDispatch, iCompanyId, 0, iLanguageId);

                    SalesVFields = SalesVFields.Where(p => (p.iFieldId & 67108864) > 0 || p.sFieldName == "CustomerAC").ToArray();


                    VWVoucherFields[] SalesRDVFields;
                    SalesRDVFields = objBl.GetDocFields(iSalesVoucherReturnDispatchVType, iCompanyId, 0, iLanguageId);

                    SalesRDVFields = SalesRDVFields.Where(p => (p.iFieldId & 67108864) > 0 || p.sFieldName == "CustomerAC").ToArray();

                    #endregion


                    // Screen columns come from cCore_AllocateUserCustomization for the screen type
                    // equal to AUType's numeric value, reading only column indexes above 4; each
                    // is marked selected.
                    if (lstGridFields == null)
                    {
                        StringBuilder sbSql = new StringBuilder();
                        sbSql.Append(
                            "select iScreenTypeId,isnull(iFieldId,0)iFieldId,sFieldName,sHeaderText,iWidth,iColumnIndex from cCore_AllocateUserCustomization where iColumnIndex > 4 and iScreenTypeId =" 
                            +(Convert.ToInt16(AUType)) + "");
                        IDataReader Dr = objDB.ExecuteReader(System.Data.CommandType.Text, sbSql.ToString());
                        lstGridFields = new List<GridCustomization>();
                        while (Dr.Read())
                        {
                            GridCustomization objGridCustomization = new GridCustomization();

                            objGridCustomization.FieldId = Convert.ToInt32(Dr["iFieldId"]);
                            objGridCustomization.FieldName = Convert.ToString(Dr["sFieldName"]);
                            objGridCustomization.IsSelected = true;
                            objGridCustomization.Caption = Convert.ToString(Dr["sHeaderText"]);

                            lstGridFields.Add(objGridCustomization);
                        }

                        Dr.Close();
                    }
                    // An iColumnCount of 0, or one larger than the number of configured columns,
                    // means all columns; for example 10 requested with 6 configured gives 6. A
                    // negative value adds no configured columns. Columns are taken in the order
                    // the reader returned them.
                    if (iColumnCount == 0 || iColumnCount > lstGridFields.Count)
                    {
                        iColumnCount = lstGridFields.Count;
                    }
                    if (lstGridFields != null)
                    {
                        // Each configured column is rendered three ways at once, one per
                        // allocation type: a select expression in the Bill strings and, when it
                        // comes from a real column, a GROUP BY expression in the Condition
                        // strings. Only the set matching AUType is used afterwards.
                        for (int i = 0; i < iColumnCount; i++)
                        {
                            GridCustomization objGF = lstGridFields[i];

                            // For purchase allocations the three account names all read the body
                            // row's iBookNo.
                            if (objGF.FieldName == "CustomerAC" || objGF.FieldName == "VendorAC" || objGF.FieldName == "SalesAC")
                            {
                                sCustomerCondition += string.Format(",CD.iBookNo");
                                sCustomerBill = sCustomerBill + string.Format(",CD.iBookNo") + " as " + objGF.FieldName;
                            }
                            else if (VFields.Where(p => p.sFieldName == objGF.FieldName).Count() >= 1)
                            {
                                sCustomerCondition = sCustomerCondition + string.Format(",vCore_TranData_{0}.", iYear) + objGF.FieldName;
                                sCustomerBill = sCustomerBill + string.Format(",vCore_TranData_{0}.", iYear) + objGF.FieldName + " as " + objGF.FieldName;
                            }
                            else
                            {
                                // A column the purchase fields lack becomes a constant so the
                                // select still has that column: a blank string when the sales
                                // field's data type id is 0, 8 or 10, otherwise 0. A column
                                // unknown to the sales fields as well gets type id 0 from
                                // FirstOrDefault and so becomes blank. Constants are not added to
                                // the GROUP BY.
                                switch (SalesVFields.Where(p => p.sFieldName == objGF.FieldName).Select(p => p.iDataTypeId).FirstOrDefault())
                                {
                                    case 0:
                                    case 8:
                                    case 10:
                                        sCustomerBill = sCustomerBill + ",' ' as " + objGF.FieldName;
                                        break;

                                    default:
                                        sCustomerBill = sCustomerBill + ",0 as " + objGF.FieldName;
                                        break;
                                }
                            }

                            // For sales allocations only CustomerAC maps to iBookNo; VendorAC and
                            // SalesAC go through the sales field lookup like any other column.
                            if (objGF.FieldName == "CustomerAC")
                            {
                                sVendorCondition += string.Format(",CD.iBookNo");
                                sVendorBill = sVendorBill + string.Format(",CD.iBookNo") + " as " + objGF.FieldName;
                            }
                            else if (SalesVFields.Where(p => p.sFieldName == objGF.FieldName).Count() >= 1)
                            {
                                sVendorCondition = sVendorCondition + string.Format(",vCore_TranData_{0}.", iYear) + objGF.FieldName;
                                sVendorBill = sVendorBill + string.Format(",vCore_TranData_{0}.", iYear) + objGF.FieldName + " as " + objGF.FieldName;
                            }
                            else
                            {
                                // The placeholder type for a column missing from the sales fields
                                // is taken from the purchase fields.
                                switch (VFields.Where(p => p.sFieldName == objGF.FieldName).Select(p => p.iDataTypeId).FirstOrDefault())
                                {
                                    case 0:
                                    case 8:
                                    case 10:
                                        sVendorBill = sVendorBill + ",' ' as " + objGF.FieldName;
                                        break;

                                    default:
                                        sVendorBill = sVendorBill + ", 0 as " + objGF.FieldName;
                                        break;
                                }
                            }

                            // Sales return columns use the purchase rules for account names but
                            // match against the type 11008 fields; placeholder types again come
                            // from the purchase fields.
                            if (objGF.FieldName == "CustomerAC" || objGF.FieldName == "VendorAC" || objGF.FieldName == "SalesAC")
                            {
                                sCustomerCondition1 += string.Format(",CD.iBookNo");
                                sCustomerBill1 = sCustomerBill1 + string.Format(",CD.iBookNo") + " as " + objGF.FieldName;
                            }
                            else if (SalesRDVFields.Where(p => p.sFieldName == objGF.FieldName).Count() >= 1)
                            {
                                sCustomerCondition1 = sCustomerCondition1 + string.Format(",vCore_TranData_{0}.", iYear) + objGF.FieldName;
                                sCustomerBill1 = sCustomerBill1 + string.Format(",vCore_TranData_{0}.", iYear) + objGF.FieldName + " as " + objGF.FieldName;
                            }
                            else
                            {
                                switch (VFields.Where(p => p.sFieldName == objGF.FieldName).Select(p => p.iDataTypeId).FirstOrDefault())
                                {
                                    case 0:
                                    case 8:
                                    case 10:
                                        sCustomerBill1 = sCustomerBill1 + ",' ' as " + objGF.FieldName;
                                        break;
                                    default:
                                        sCustomerBill1 = sCustomerBill1 + ", 0 as " + objGF.FieldName;
                                        break;
                                }
                            }

                        }
                    }

                    StringBuilder sbSql1 = new StringBuilder();

                    // sbSql1 becomes an extra WHERE condition: allocated vouchers have an
                    // allocation record in AllocStatus, for the given user when iUserId is above
                    // 0; unallocated vouchers have no allocation record in any status.
                    if (bAllocated == true)
                    {
                        sbSql1 = sbSql1.Append(" and CH.iHeaderId in (select iHeaderId from tCore_AllocateUser_" + iYear + " where iStatus in (" + Convert.ToInt16(AllocStatus) + ") ");
                        if (iUserId > 0)
                        {
                            sbSql1 = sbSql1.Append(" and iAllocatedUserId= " + Convert.ToInt32(iUserId) + " ");
                        }
                        sbSql1 = sbSql1.Append(" )");
                    }
                    else
                        sbSql1 = sbSql1.Append(" and CH.iHeaderId not in (select iHeaderId from tCore_AllocateUser_" + iYear + ")");


                    // This filter on the joined allocation row is added for both values of
                    // bAllocated whenever iUserId is above 0.
                    string sUserSearchCondition = " ";
                    if (iUserId > 0)
                    {
                        sUserSearchCondition = "and AU.iAllocatedUserId = " + iUserId + "";
                    }



                    // Each WHERE clause ends in a GROUP BY over the fixed non-aggregated columns;
                    // the matching Condition string is appended right after it, extending that
                    // GROUP BY with the configured view and iBookNo columns so they are allowed in
                    // the select list.
                    sCustomerWhere = string.Format(" WHERE CH.iVoucherType IN ({0}) {1}{2}" +
                        "  group by CH.sVoucherNo,CH.iCreatedDate,CH.iHeaderId,AU.iAllocatedUserId,vPay_Employee.sName " +
                        ",SU1.sUserName, SU2.sUserName,SU1.sLoginName,  SU2.sLoginName  ", iPurchaseVoucherOrderVType, sbSql1.ToString(), sUserSearchCondition);
                    sVendorWhere = string.Format(" WHERE CH.iVoucherType IN ({0}) {1}{2}" +
                        " group by CH.sVoucherNo,CH.iCreatedDate,CH.iHeaderId,AU.iAllocatedUserId,vPay_Employee.sName ,SU1.sUserName," +
                        " SU2.sUserName,SU1.sLoginName,  SU2.sLoginName  ", iSalesVoucherReturnDispatch, sbSql1.ToString(), sUserSearchCondition);
                    sCustomerWhere1 = string.Format(" WHERE CH.iVoucherType IN ({0}) {1}{2}" +
                        "  group by CH.sVoucherNo,CH.iCreatedDate,CH.iHeaderId,AU.iAllocatedUserId,vPay_Employee.sName ,SU1.sUserName," +
                        " SU2.sUserName,SU1.sLoginName,  SU2.sLoginName ", iSalesVoucherReturnDispatchVType, sbSql1.ToString(), sUserSearchCondition);

                    // Only the column set matching AUType joins the select list, and it must pair
                    // with the Condition string of the same type.
                    if (AUType == AllocationType.PurchaseAllocations)
                    {
                        sbSqlSelect.Append(sCustomerBill);
                    }
                    else if (AUType == AllocationType.SalesAllocations)
                    {
                        sbSqlSelect.Append(sVendorBill);
                    }
                    else if (AUType == AllocationType.SalesReturnAllocations)
                    {
                        sbSqlSelect.Append(sCustomerBill1);
                    }
                    // Headers inner join their body rows, while the view, inventory data and
                    // allocation tables are left joined so vouchers without inventory or
                    // allocation rows still appear.
                    sbSqlSelect.Append(" FROM tCore_Header_" + iYear + " CH inner join tCore_Data_" + iYear + " CD on CH.iHeaderId=CD.iHeaderId left join vCore_TranData_" + iYear + " " +
                        "on vCore_TranData_" + iYear + ".iBodyId=CD.iBodyId ");
                    sbSqlSelect.Append("left join tCore_Indta_" + iYear + " CI on CI.iBodyId=CD.iBodyId left join tCore_AllocateUser_" + iYear + " AU on AU.iHeaderId=CH.iHeaderId");
                    // For allocated vouchers the employee join is inner, dropping rows whose
                    // allocated user has no employee record, has master id 0, or whose allocation
                    // status is 4 or 5; for unallocated vouchers it is a left join so those rows
                    // remain.
                    if (bAllocated == true)
                        sbSqlSelect.Append(" inner join ");
                    else
                        sbSqlSelect.Append(" left join ");

                    // The left joins on mSec_Users keep rows without an allocation record,
                    // where AU.iCreatedBy and AU.iModifiedBy are null.
                    sbSqlSelect.Append(" vPay_Employee on AU.iAllocatedUserId=vPay_Employee.iMasterId and vPay_Employee.iMasterId<>0  and AU.iStatus not in (4,5) " +
                        "left join mSec_Users SU1 on SU1.iUserId=AU.iCreatedBy left join mSec_Users SU2 on SU2.iUserId=AU.iModifiedBy ");


                    if (AUType == AllocationType.PurchaseAllocations)
                    {
                        sbSqlSelect.Append(sCustomerWhere);
                    }
                    else if (AUType == AllocationType.SalesAllocations)
                    {
                        sbSqlSelect.Append(sVendorWhere);
                    }
                    else if (AUType == AllocationType.SalesReturnAllocations)
                    {
                        sbSqlSelect.Append(sCustomerWhere1);
                    }

                    sbSqlSelect.Append("");

                    // Must follow the WHERE text, since it continues that clause's GROUP BY list.
                    if (AUType == AllocationType.PurchaseAllocations)
                    {

                        sbSqlSelect.Append(sCustomerCondition);
                    }
                    else if (AUType == AllocationType.SalesAllocations)
                    {
                        sbSqlSelect.Append(sVendorCondition);
                    }
                    else if (AUType == AllocationType.SalesReturnAllocations)
                    {
                        sbSqlSelect.Append(sCustomerCondition1);
                    }
                    // With no page size, every row of temp is returned.
                    sbSqlSelect.Append(" )" + "\tSELECT * FROM temp ");


                    // Pages are numbered from 1: page 2 with 20 rows becomes 1*20 and keeps
                    // sequence 21 through 40. The multiplication is left for SQL to evaluate.
                    if (iNoOfRowsInPage > 0)
                    {
                        iPageNo = iPageNo - 1;
                        sbSqlSelect.Append(" where temp.sequence>" + iPageNo + "*" + iNoOfRowsInPage + " and temp.sequence<=" + iPageNo + "*" + iNoOfRowsInPage + "+" + iNoOfRowsInPage + "; ");
                    }

                    cmdBriefDesc = objDB.GetSqlStringCommand(sbSqlSelect.ToString());
                    IDataReader drSelect = objDB.ExecuteReader(cmdBriefDesc);

                    while (drSelect.Read())
                    {
                        // Each row gets its own array sized to the reader's field count, so its
                        // length follows the select variant and the configured columns.
                        object[] InfoItems = new object[drSelect.FieldCount];
                        drSelect.GetValues(InfoItems);
                        lstObject.Add(InfoItems);
                    }
                    drSelect.Close();
                }

                return lstObject.ToArray();
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.ToString();
            }
            return lstObject.ToArray();
        }


        /// <summary>
        /// The voucher type set in preference 35, field 1. A stored value of 0, or no preference
        /// row (ExecuteScalar returns null, which converts to 0), falls back to voucher type 1792.
        /// </summary>
        private int GetSalesReturnDispatchVoucherType(int iCompanyId)
        {
            string sVouType = "select iValue from cCore_PreferenceVal_" + FConvert.GetYearId(iCompanyId) + " where iCategory =35 and iFieldId =1;";
            int iVoucherType = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, sVouType));
            return iVoucherType == 0 ? 1792 : iVoucherType;
        }

        /// <summary>
        /// Returns the number of distinct vouchers of the type's voucher type that pass the
        /// allocated or unallocated filter, for paging beside LoadAllocationData. Here the employee
        /// join requires AU.iStatus to equal Astatus instead of excluding 4 and 5, and no separate
        /// user condition on the joined row is applied beyond the allocation subquery. On error
        /// strErrorMsg gets the exception text and 0 is returned, the same value as an empty
        /// result.
        /// </summary>
        public int GetVouchersCount(AllocationType AType,AllocationStatus Astatus, bool bAllocated, int iUserId, int iCompanyId, ref string strErrorMsg)
        {
            try
            {
                objDB = (Database)DatabaseWrapper.GetDatabase(iCompanyId);
                int iRowsCount = 0;
                
                    using (objDB.CreateConnection())
                    {
                        DbCommand cmdBriefDesc;
                        int iYear = FConvert.GetYearId(iCompanyId);
                        int iPurchaseVoucherOrderVType = 8960;
                        // Called after objDB is assigned above, since it queries through that
                        // field.
                        int iSalesVoucherReturnDispatch = GetSalesReturnDispatchVoucherType(iCompanyId);
                        int iSalesVoucherReturnDispatchVType = 11008;
                        StringBuilder sbSql = new StringBuilder();

                        // Builds the same allocated or unallocated subquery condition as
                        // LoadAllocationData.
                        if (bAllocated == true)
                        {
                            sbSql = sbSql.Append(" and CH.iHeaderId in (select iHeaderId from tCore_AllocateUser_" + iYear + " where iStatus in (" + Convert.ToInt16(Astatus) + ") ");
                            if (iUserId > 0)
                            {
                                sbSql = sbSql.Append(" and iAllocatedUserId= " + Convert.ToInt32(iUserId) + " ");
                            }
                            sbSql = sbSql.Append(" )");
                        }
                        else
                            sbSql = sbSql.Append(" and CH.iHeaderId not in (select iHeaderId from tCore_AllocateUser_" + iYear + ")");
                        
                        StringBuilder sbSqlSelect = new StringBuilder();

                        // count(distinct) counts each voucher once even though it joins many body
                        // and inventory rows.
                        sbSqlSelect.Append(" Select count(distinct CH.iHeaderId) RowsCount from tCore_Header_" + iYear + " CH inner join " +
                            "tCore_Data_" + iYear + " CD on CH.iHeaderId=CD.iHeaderId " +
                            "left join vCore_TranData_" + iYear + " on vCore_TranData_" + iYear + ".iBodyId=CD.iBodyId " +
                            "left join tCore_Indta_" + iYear + " CI on CI.iBodyId=CD.iBodyId " +
                            "left join tCore_AllocateUser_" + iYear + " AU on AU.iHeaderId=CH.iHeaderId ");
                        if (bAllocated == true)
                            sbSqlSelect.Append(" inner join ");
                        else
                            sbSqlSelect.Append(" left join ");
                        sbSqlSelect.Append(" vPay_Employee " +
                            "on AU.iAllocatedUserId=vPay_Employee.iMasterId and vPay_Employee.iMasterId<>0  and AU.iStatus=(" + Convert.ToInt16(Astatus) + ")  ");

                        if (AType == AllocationType.PurchaseAllocations)
                        {
                            sbSqlSelect.Append(" WHERE CH.iVoucherType IN (" + iPurchaseVoucherOrderVType + ") " + sbSql.ToString() + " ");
                        }
                        if (AType == AllocationType.SalesAllocations)
                        {
                            sbSqlSelect.Append(" WHERE CH.iVoucherType IN (" + iSalesVoucherReturnDispatch + ") " + sbSql.ToString() + " ");
                        }
                        if (AType == AllocationType.SalesReturnAllocations)
                        {
                            sbSqlSelect.Append(" WHERE CH.iVoucherType IN (" + iSalesVoucherReturnDispatchVType + ") " + sbSql.ToString() + " ");
                        }
                        
                        cmdBriefDesc = objDB.GetSqlStringCommand(sbSqlSelect.ToString());
                        IDataReader drSelect = objDB.ExecuteReader(cmdBriefDesc);

                        // The count query yields a single row; a count of 0 leaves iRowsCount at
                        // its initial 0.
                        while (drSelect.Read())
                        {
                            if (Convert.ToInt32(drSelect["RowsCount"]) > 0)
                            {
                                iRowsCount = Convert.ToInt32(drSelect["RowsCount"]);
                            }
                        }
                        drSelect.Close();
                    }
                

                return iRowsCount;
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.ToString();
                return 0;
            }
        }

        /// <summary>
        /// Applies each item's Status to the existing allocation record of its voucher, stamping
        /// ModifiedBy and the current time, and returns the total of the row counts ExecuteNonQuery
        /// reports. Vouchers without an allocation record, and records already in status 4 or 5,
        /// are left unchanged. All updates share one transaction: a failure rolls back every
        /// earlier update, stores the exception text and returns -1. An empty list commits nothing
        /// and returns 0.
        /// </summary>
        public int UpdateAllocateUser(List<AllocationProgress> objLstAssignedUsers,AllocationType AUType, int ModifiedBy, ref string strErrorMsg, int iCompanyId)
        {
            objDB = (Database)DatabaseWrapper.GetDatabase(iCompanyId);
            string sQry = "";
            using (DbConnection Conn = objDB.CreateConnection())
            {
                try
                {
                    Conn.Open();
                    // The transaction lives in the m_Trans field, which the catch block uses to
                    // roll back.
                    m_Trans = Conn.BeginTransaction();
                    FDateTime objFDateTime = new FDateTime();
                    // One timestamp, from the calendar type in m_objCalType, is taken before the
                    // loop, so every updated record gets the same modified date.
                    long lSysDate = objFDateTime.NowLong(m_objCalType);
                    long lSysTime = lSysDate;
                    int iRowsAffected = 0;
                    int iVoucherType = 0;

                    // The voucher type must match the one LoadAllocationData listed for AUType,
                    // because the header lookup uses both voucher number and type.
                    if (AUType == AllocationType.PurchaseAllocations)
                    {
                        iVoucherType = 8960;
                    }
                    else if (AUType == AllocationType.SalesAllocations)
                    {
                        iVoucherType = GetSalesReturnDispatchVoucherType(iCompanyId);
                    }
                    else if (AUType == AllocationType.SalesReturnAllocations)
                    {
                        iVoucherType = 11008;
                    }

                    foreach (AllocationProgress OArowitem in objLstAssignedUsers)
                    {
                        // The header is found by voucher number and voucher type; when nothing
                        // matches, @HeaderId is null, the count is 0 and no row is updated. The
                        // voucher number is supplied as a parameter rather than through the format
                        // arguments.
                        sQry = string.Format(@"
                        Declare  @HeaderId as int
                        set @HeaderId= (select iHeaderId from tCore_Header_{5} where sVoucherNo=@VoucherNo and iVoucherType={6})
                        if(select count(*) from tCore_AllocateUser_{5} where iHeaderId=@HeaderId)>0
                        begin                             
		                     update tCore_AllocateUser_{5} set iModifiedBy={2}, iStatus={1}, iModifiedDate={4} ,iEditingLocation=0 where iHeaderId=@HeaderId
                             and  iStatus not in (4,5)
                        end
                        ", OArowitem.VoucherNo, Convert.ToInt16(OArowitem.Status), ModifiedBy, lSysDate, lSysTime, FConvert.GetYearId(iCompanyId), iVoucherType);
                        DbCommand cmdUpdate = objDB.GetSqlStringCommand(sQry);
                        // A null VoucherNo is sent as an empty string.
                        objDB.AddInParameter(cmdUpdate, "@VoucherNo", DbType.String, OArowitem.VoucherNo ?? string.Empty);
                        iRowsAffected = iRowsAffected + objDB.ExecuteNonQuery(cmdUpdate, m_Trans);
                    }

                    m_Trans.Commit();
                    return iRowsAffected;
                }
                catch (Exception ex)
                {
                    // Rollback runs before the finally block closes the connection.
                    if (m_Trans != null)
                        m_Trans.Rollback();
                    strErrorMsg = ex.ToString();
                    return -1;
                }
                finally
                {
                    if (Conn.State == ConnectionState.Open)
                    {
                        Conn.Close();
                    }
                }
            }
        }

    }
}
