/*
 * Builds and reads the grid layout of the allocate-user screens, sums up each employee's pending
 * allocated documents, lists one employee's pending documents, and reads a company flag. Every
 * method first points the objDB field at the database for iCompanyId, and year-specific table
 * names are built from FConvert.GetYearId. LoadSummary and LoadDetailsbyEmpId also open the
 * m_Connection field, and in finally they close it and set objDB to null, so any later call has to
 * fetch the database again. Errors come back through strErrorMsg. The methods do not all handle
 * them the same way, as noted on each one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using Focus.CoreTransaction.DataStructs;
using System.Data.SqlClient;
using Focus.Common.DataStructs;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;

namespace Focus.CoreTransaction.BL
{
    public partial class clsAssignedUsers : iAllocatedUsers
    {
        /// <summary>
        /// Returns the column layout for the screen whose iScreenTypeId is the numeric value of
        /// AType. On its first call for a screen type it seeds five default columns. Each column's
        /// data type comes from the document fields of a voucher type chosen by AType. On any
        /// exception the full exception text goes to strErrorMsg, and the list built so far is
        /// returned, which may be empty.
        /// </summary>
        public List<GridCustomization> LoadCustomization(AllocationType AType, int iCompanyId, ref string strErrorMsg, int iLanguageId)
        {
            objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            List<GridCustomization> objListGridCusomization = new List<GridCustomization>();
            try
            {
                // The connection created here is disposed at the end of the block. It is never
                // opened or passed to the commands below.
                using (objDB.CreateConnection())
                {
                    int iYearId = FConvert.GetYearId(iCompanyId);
                    int iPickVoucherTypeId = 8960;
                    // Reads the preference value for category VendorCustomer, field 1, from the
                    // year's preference table. Its integer value is used as the voucher type for
                    // the SRA branch.
                    string strQry = string.Format(@"select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId), (Convert.ToInt32(PreferenceCategories.VendorCustomer)), (1));


                    int Vendor_VoucherTypeId = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, strQry));
                    int iSRAVoucherTypeId = 11008;
                    int iPackListVoucherTypeId = 11520;
                    VoucherWiz objVW = new VoucherWiz();
                    VWVoucherFields[] objVoucherFields = null;

                    // Only these four AllocationType values set objVoucherFields. With any other
                    // value it stays null, so the data-type lookup for the first row read throws,
                    // and the catch returns the list as it stands.
                    if (AType == AllocationType.PickList)
                    {
                        objVoucherFields = objVW.GetDocFields(iPickVoucherTypeId, iCompanyId, 0, iLanguageId);
                        // Keeps fields whose iFieldId has the IsDocLevel bit set, plus the one
                        // named account field. For example, a field whose iFieldId shares no bit
                        // with IsDocLevel is dropped unless its name is "VendorAC".
                        objVoucherFields = objVoucherFields.Where(p => (p.iFieldId & (Int32)VWVoucherMasterFields.IsDocLevel) > 0 || p.sFieldName == "VendorAC").ToArray();
                    }
                    else if (AType == AllocationType.SRA)
                    {
                        objVoucherFields = objVW.GetDocFields(Vendor_VoucherTypeId, iCompanyId, 0, iLanguageId);
                        objVoucherFields = objVoucherFields.Where(p => (p.iFieldId & (Int32)VWVoucherMasterFields.IsDocLevel) > 0 || p.sFieldName == "CustomerAC").ToArray();
                    }
                    else if (AType == AllocationType.ASN)
                    {
                        objVoucherFields = objVW.GetDocFields(iSRAVoucherTypeId, iCompanyId, 0, iLanguageId);
                        objVoucherFields = objVoucherFields.Where(p => (p.iFieldId & (Int32)VWVoucherMasterFields.IsDocLevel) > 0 || p.sFieldName == "CustomerAC").ToArray();
                    }
                    else if (AType == AllocationType.PackList)
                    {
                        objVoucherFields = objVW.GetDocFields(iPackListVoucherTypeId, iCompanyId, 0, iLanguageId);
                        objVoucherFields = objVoucherFields.Where(p => (p.iFieldId & (Int32)VWVoucherMasterFields.IsDocLevel) > 0 || p.sFieldName == "CustomerAC").ToArray();
                    }
                
                    StringBuilder sbSQL = new StringBuilder();
                    string InsertSql = "";
                    // The insert runs only when no row exists yet for the screen type, so user
                    // edits are never overwritten. Values are positional: screen type, null field
                    // id, field name, header, width and column index. The header "Header Id" has
                    // width 0 and index 0. The second header is "SRA No" for SRA, "ASN No" for
                    // PickList, and "Pick List No" otherwise. The date header is "Pick List Date"
                    // for ASN and "Expected Receiving Date" otherwise.
                    InsertSql = string.Format(@"
                        if(select count(*) from cCore_AllocateUserCustomization where iScreenTypeId={0})<=0
                        begin
                            insert into cCore_AllocateUserCustomization values({0},null,'iHeaderId','Header Id',0,0)
                            insert into cCore_AllocateUserCustomization values({0},null,'sVoucherNo','{1}',150,1)                            
                            insert into cCore_AllocateUserCustomization values({0},null,'ExpectedRecDate','{2}',170,2)
                            insert into cCore_AllocateUserCustomization values({0},null,'Qty','Volume',100,3)
                            insert into cCore_AllocateUserCustomization values({0},null,'iAllocatedUserId','Assigned To',150,4)
                        end ", Convert.ToInt16(AType), AType == AllocationType.SRA ? "SRA No" : AType == AllocationType.PickList ? "ASN No" : "Pick List No", AType == AllocationType.ASN ? "Pick List Date" : "Expected Receiving Date");
                    
                    objDB.ExecuteNonQuery(CommandType.Text, InsertSql);
                    sbSQL = new StringBuilder();
                    // Rows come back ordered by iColumnIndex. A null iFieldId is returned as 0, so
                    // the Convert.ToInt32 below never sees DBNull.
                    sbSQL.Append("select iScreenTypeId,isnull(iFieldId,0)iFieldId,sFieldName,sHeaderText,iWidth,iColumnIndex from cCore_AllocateUserCustomization where iScreenTypeId =" + Convert.ToInt16(AType) + " order by iColumnIndex");
                    System.Data.Common.DbCommand dbCmd = objDB.GetSqlStringCommand(sbSQL.ToString());
                    IDataReader sqlReader = objDB.ExecuteReader(dbCmd);
                    while (sqlReader.Read())
                    {
                        // A field name already in the list is skipped. Duplicate rows for one name
                        // therefore keep only the one with the lowest column index.
                        if (objListGridCusomization.FindAll(p => p.FieldName == Convert.ToString(sqlReader["sFieldName"])).Count < 1)
                        {
                            GridCustomization objTreeCustomization = new GridCustomization();
                            objTreeCustomization.Exist = true;
                            objTreeCustomization.FieldId = Convert.ToInt32(sqlReader["iFieldId"]);
                            objTreeCustomization.FieldName = Convert.ToString(sqlReader["sFieldName"]);
                            objTreeCustomization.HeaderText = Convert.ToString(sqlReader["sHeaderText"]);
                            // A null width or column index becomes 0 instead of throwing in
                            // Convert.ToInt32.
                            objTreeCustomization.Width = sqlReader["iWidth"] == null || sqlReader["iWidth"] == DBNull.Value ? 0 : Convert.ToInt32(sqlReader["iWidth"]);
                            objTreeCustomization.ColumnIndex = sqlReader["iColumnIndex"] == null || sqlReader["iColumnIndex"] == DBNull.Value ? 0 : Convert.ToInt32(sqlReader["iColumnIndex"]);
                            // Matches the column to a voucher field by exact name. FirstOrDefault
                            // on the byte sequence gives 0 when no field has that name.
                            byte bytDataType = (objVoucherFields.Where(p => p.sFieldName == objTreeCustomization.FieldName).Select(p => p.iDataTypeId).FirstOrDefault());
                            objTreeCustomization.DataType = bytDataType;
                            objListGridCusomization.Add(objTreeCustomization);
                        }
                    }
                    sqlReader.Close();
                }
                // ToList returns a new list, not the one filled above.
                return objListGridCusomization.ToList();
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.ToString();
                return objListGridCusomization.ToList();
            }
        }

        /// <summary>
        /// Returns one entry per employee with at least one pending allocation (iStatus = 0). Each
        /// entry holds how many allocated headers fall in each of three voucher types and the
        /// combined volume. Only a SqlException is caught: it sets strErrorMsg to the message and
        /// returns null. Other exceptions propagate after finally has run.
        /// </summary>
        public LoadSummary[] LoadSummary(int iCompanyId, ref string strErrorMsg)
        {
            List<LoadSummary> objLoadSummary = new List<LoadSummary>();
            try
            {

                objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
                // m_Connection is opened here and closed in finally, but the reader below is run
                // through objDB and is not handed this connection.
                m_Connection = objDB.CreateConnection();
                m_Connection.Open();

                int iPickVoucherTypeId = 8960;
                string strQry = string.Format(@"select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId), (Convert.ToInt32(PreferenceCategories.VendorCustomer)), (1));


                int iSRAVoucherTypeId = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, strQry));
                // When the preference row is missing or holds 0, the SRA voucher type falls back
                // to 1792.
                iSRAVoucherTypeId = iSRAVoucherTypeId == 0 ? 1792 : iSRAVoucherTypeId;
                int iPackListVoucherTypeId = 11008;

                IDataReader objIdr = null;
                // Each derived table groups by header and keeps one voucher type. An allocation
                // row therefore matches at most one of them, and Count skips the null side of the
                // left joins. Example: an employee holds two pending allocations. The first header
                // is of type iPickVoucherTypeId with quantities 5 and -3; the second is of the SRA
                // type with quantity 4. The result is PendingASN 1, PendingSRA 1, PendingPL 0 and
                // Vol 8 + 4 = 12. The inner join to vmPay_Employee drops allocations whose user id
                // is not an employee master id.
                string sqlClassNotAss = String.Format(@"Select tCore_AllocateUser_{0}.iAllocatedUserId, vmPay_Employee.sName EmployeeName,Count(PendingASN.iHeaderId) as PendingASN, 
                                                         Count(PendingSRA.iHeaderId) as PendingSRA, Count(PendingPL.iHeaderId) as PendingPL, 
		                                                 (IsNull(Sum(PendingASN.Vol),0) + IsNull(Sum(PendingSRA.Vol),0) + IsNull(Sum(PendingPL.Vol),0)) as Vol  
                                                         From vmPay_Employee Inner Join
		                                                      tCore_AllocateUser_{0} On tCore_AllocateUser_{0}.iAllocatedUserId=vmPay_Employee.iMasterId Left Join
		                                                        (select tCore_Header_{0}.iHeaderId,sum(abs(tCore_Indta_{0}.fQuantity)) as Vol from tCore_Header_{0} Inner Join
			                                                        tCore_Data_{0} on tCore_Data_{0}.iHeaderId=tCore_Header_{0}.iHeaderId Inner Join
			                                                        tCore_Indta_{0} on tCore_Indta_{0}.iBodyId=tCore_Data_{0}.iBodyId 
                                                                            Where tCore_Header_{0}.iVoucherType={1} Group By tCore_Header_{0}.iHeaderId) 
			                                                        PendingASN on PendingASN.iHeaderId=tCore_AllocateUser_{0}.iHeaderId Left Join
		                                                        (select tCore_Header_{0}.iHeaderId,sum(abs(tCore_Indta_{0}.fQuantity)) as Vol from tCore_Header_{0} Inner Join
			                                                        tCore_Data_{0} on tCore_Data_{0}.iHeaderId=tCore_Header_{0}.iHeaderId Inner Join
			                                                        tCore_Indta_{0} on tCore_Indta_{0}.iBodyId=tCore_Data_{0}.iBodyId 
                                                                            Where tCore_Header_{0}.iVoucherType={2} Group By tCore_Header_{0}.iHeaderId) 
			                                                        PendingSRA on PendingSRA.iHeaderId=tCore_AllocateUser_{0}.iHeaderId Left Join
		                                                        (select tCore_Header_{0}.iHeaderId,sum(abs(tCore_Indta_{0}.fQuantity)) as Vol from tCore_Header_{0} Inner Join
			                                                        tCore_Data_{0} on tCore_Data_{0}.iHeaderId=tCore_Header_{0}.iHeaderId Inner Join
			                                                        tCore_Indta_{0} on tCore_Indta_{0}.iBodyId=tCore_Data_{0}.iBodyId 
                                                                            Where tCore_Header_{0}.iVoucherType={3} Group By tCore_Header_{0}.iHeaderId) 
			                                                        PendingPL on PendingPL.iHeaderId=tCore_AllocateUser_{0}.iHeaderId 
			                                     Where tCore_AllocateUser_{0}.iStatus=0 Group By vmPay_Employee.sName,tCore_AllocateUser_{0}.iAllocatedUserId", FConvert.GetYearId(iCompanyId), iPickVoucherTypeId, iSRAVoucherTypeId, iPackListVoucherTypeId);
                objIdr = objDB.ExecuteReader(System.Data.CommandType.Text, sqlClassNotAss.ToString());
                LoadSummary objclsLoadSummaryInfo = null;
                while (objIdr.Read())
                {
                    objclsLoadSummaryInfo = new LoadSummary();                    
                    objclsLoadSummaryInfo.UserId = Convert.ToInt32(objIdr["iAllocatedUserId"]);
                    objclsLoadSummaryInfo.EmployeeName = objIdr["EmployeeName"].ToString();
                    objclsLoadSummaryInfo.PendingASN = Convert.ToInt32(objIdr["PendingASN"]);
                    objclsLoadSummaryInfo.PendingSRA = Convert.ToInt32(objIdr["PendingSRA"]);
                    objclsLoadSummaryInfo.PendingPL = Convert.ToInt32(objIdr["PendingPL"]);
                    // Vol cannot be DBNull because each partial sum is wrapped in IsNull.
                    objclsLoadSummaryInfo.Vol = Convert.ToDecimal(objIdr["Vol"]);
                    objLoadSummary.Add(objclsLoadSummaryInfo);
                }
                objIdr.Close();

                return objLoadSummary.ToArray();
            }
            catch (SqlException sqlEx)
            {
                strErrorMsg = sqlEx.Message;
                return null;
            }
            finally
            {
                if (m_Connection != null)
                {
                    m_Connection.Close();
                }
                // Clearing objDB here is why every method re-fetches the database before using it.
                objDB = null;
            }
        }

        /// <summary>
        /// Lists each header allocated to iEmpId with iStatus 0, giving its voucher number and the
        /// sum of the absolute line quantities. Because every join is an inner join, a header with
        /// no inventory lines is not returned. Like LoadSummary, it returns null and sets
        /// strErrorMsg only on a SqlException.
        /// </summary>
        public LoadEmpDocDetails[] LoadDetailsbyEmpId(int iCompanyId, ref string strErrorMsg, int iEmpId)
        {
            List<LoadEmpDocDetails> objLoadSummary = new List<LoadEmpDocDetails>();
            try
            {

                objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
                m_Connection = objDB.CreateConnection();
                m_Connection.Open();

                IDataReader objIdr = null;
                // iEmpId is formatted into the SQL text as an integer. No other filter limits the
                // voucher type, so headers of any type are listed.
                string sqlClassNotAss = String.Format(@"select tCore_Header_{0}.iHeaderId,tCore_Header_{0}.sVoucherNo DocNo,sum(abs(tCore_Indta_{0}.fQuantity)) as Vol 
                                                         From tCore_Header_{0} Inner Join
					                                          tCore_Data_{0} on tCore_Data_{0}.iHeaderId=tCore_Header_{0}.iHeaderId Inner Join
					                                          tCore_Indta_{0} on tCore_Indta_{0}.iBodyId=tCore_Data_{0}.iBodyId Inner Join
					                                          tCore_AllocateUser_{0} On tCore_AllocateUser_{0}.iHeaderId=tCore_Header_{0}.iHeaderId
					                                     Where tCore_AllocateUser_{0}.iAllocatedUserId={1} and tCore_AllocateUser_{0}.iStatus=0
					                                     Group By tCore_Header_{0}.iHeaderId,tCore_Header_{0}.sVoucherNo", FConvert.GetYearId(iCompanyId), iEmpId);
                objIdr = objDB.ExecuteReader(System.Data.CommandType.Text, sqlClassNotAss.ToString());
                LoadEmpDocDetails objclsLoadSummaryInfo = null;
                while (objIdr.Read())
                {
                    objclsLoadSummaryInfo = new LoadEmpDocDetails();
                    objclsLoadSummaryInfo.HeaderId = Convert.ToInt32(objIdr["iHeaderId"]);
                    objclsLoadSummaryInfo.DocNo = objIdr["DocNo"].ToString();
                    // ReceivingDate and PickDate are not read from the row. Both take today's date
                    // as converted by Date.DateToInt, so every entry carries the same value.
                    objclsLoadSummaryInfo.ReceivingDate = Convert.ToInt64(Date.DateToInt(System.DateTime.Now));
                    objclsLoadSummaryInfo.PickDate = Convert.ToInt64(Date.DateToInt(System.DateTime.Now));
                    // Vol comes from an aggregate over inner-joined lines, so it has at least one
                    // quantity behind it.
                    objclsLoadSummaryInfo.Vol = Convert.ToDecimal(objIdr["Vol"]);
                    objLoadSummary.Add(objclsLoadSummaryInfo);
                }
                objIdr.Close();
                return objLoadSummary.ToArray();
            }
            catch (SqlException sqlEx)
            {
                strErrorMsg = sqlEx.Message;
                return null;
            }
            finally
            {
                if (m_Connection != null)
                {
                    m_Connection.Close();
                }
                objDB = null;
            }
        }

        /// <summary>
        /// Reports whether the company's details row has bMemoryDB set. Any exception, such as a
        /// missing table or column, is swallowed and reported as false.
        /// </summary>
        public bool IsMemoryDb(int iCompanyId)
        {
            try
            {
                // The database is taken for iCompanyId on every call, as an earlier call may
                // have left objDB on another company.
                objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
                // A null flag becomes 0 through isnull and so reads as false. ExecuteScalar takes
                // the first column of the first row, so if there are several rows, only the first
                // is used.
                string StrCmd = string.Format("Select isnull(bMemoryDB,0) from tCore_Company_Details");
                return Convert.ToBoolean(objDB.ExecuteScalar(System.Data.CommandType.Text, StrCmd));
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
