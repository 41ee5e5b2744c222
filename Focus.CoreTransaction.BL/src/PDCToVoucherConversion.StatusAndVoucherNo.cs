/*
 * Supports turning post-dated cheque (PDC) entries into vouchers. It builds a voucher body line
 * from a debit/credit account pair, loads an existing voucher by header id, reports which
 * transaction ids no longer have their bPdc flag set, and looks up voucher numbers. Each database
 * method first points the shared m_objDB field at the company's database through DatabaseWrapper.
 * The string-based status checks pass every id through ToIdList before splicing it into SQL text,
 * walk the yearly tCore_Data_ tables from year 0 up to the login year, and log each query to
 * PDCConvertion.txt. Errors usually come back as a null result plus a message in a ref string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Data;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Transactions.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.Common.DataStructs;
using Focus.CoreMasters.BL;
using Focus.DatabaseFactory;

namespace Focus.CoreTransaction.BL
{
    public partial class PDCToVoucherConversion: IPDCToVoucherConversion
    {
        #region FillBodyDetails for PDC
        /// <summary>
        /// Builds one body line with the debit account in Code and the credit account in Book. A
        /// debit and a credit of 500 each give Amounts {500, -500}. DueDate is read from the
        /// iVoucherDate field, so that field must be set before this is called.
        /// </summary>
        private TransBody FillBodyDetailsPDCSave(int iDebitAcc, int iCreditAcc, decimal mDebitAmt,decimal mCreditAmt , int iFATag, int iCompanyId, bool bReceipts = true)
        {
            decimal[] amounts = new decimal[2];
            TransBody aBody = new TransBody();
            aBody.Code = iDebitAcc;
            amounts[0] = mDebitAmt;
            aBody.Book = iCreditAcc;
            amounts[1] = mCreditAmt * (decimal)-1.00;
            // OriginalAmounts gets a new array holding the same two values, so later writes into
            // Amounts do not change it.
            aBody.OriginalAmounts = new decimal[] { mDebitAmt, amounts[1] };
            aBody.Amounts = amounts;
            aBody.FATag = iFATag;
            // OrigAmount always carries the debit amount, positive for receipts and negated
            // otherwise, so 500 becomes -500 when bReceipts is false.
            if (bReceipts)
            {
                aBody.OrigAmount = mDebitAmt;
            }
            else
            {
                aBody.OrigAmount = -mDebitAmt;
            }
            aBody.DueDate = iVoucherDate;
            return aBody;
        }
        #endregion       

        #region GetPDCLoadVoucherById
        /// <summary>
        /// Loads a voucher by header id through Transactions.LoadVoucherById. A null from the
        /// loader is passed straight back; an exception sets strError and returns null.
        /// </summary>
        private Transaction GetPDCLoadVoucherById(int iVoucherType, int iHeaderId, int iOpeningBalYearId, int iCompanyId, int iUserId, ref string strError)
        {
            Transaction objTransactionInfo = null;
            try
            {
                // When an opening-balance year is given, the company id is shifted back by the gap
                // between the login year and that year. A login year id of 5 with
                // iOpeningBalYearId 3 passes iCompanyId - 2 to the loader; -1 leaves it unchanged.
                if (iOpeningBalYearId > -1)
                {
                    iCompanyId = iCompanyId - (FConvert.GetYearId(Convert.ToInt32(iCompanyId)) - iOpeningBalYearId);
                }

                objTransactionInfo = new Focus.Transactions.BL.Transactions().LoadVoucherById(iVoucherType, Convert.ToInt64(iHeaderId),
                    LoadTransactionBy.IdGiven, iCompanyId, iUserId, false, false, true);

                if (objTransactionInfo != null)
                {
                    return objTransactionInfo;
                }
                else
                {
                    return objTransactionInfo;
                }
            }
            catch (Exception)
            {
                strError = "Unable to Load Voucher";
                return null;
            }
        }
        #endregion

        #region CheckPDCStatus
        /// <summary>
        /// Splits each value on commas, trims the parts, drops empty ones and reparses each part as
        /// a long in invariant culture, so only integer text reaches the SQL. {"12, 7", null, "3,"}
        /// gives "12,7,3". A part that is not a 64-bit integer throws FormatException or
        /// OverflowException.
        /// </summary>
        private static string ToIdList(IEnumerable<string> values)
        {
            List<string> lstIds = new List<string>();
            foreach (string strValue in values)
            {
                foreach (string strPart in (strValue ?? "").Split(','))
                {
                    string strId = strPart.Trim();
                    if (strId.Length > 0)
                    {
                        lstIds.Add(long.Parse(strId, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture).ToString(System.Globalization.CultureInfo.InvariantCulture));
                    }
                }
            }
            return string.Join(",", lstIds.ToArray());
        }

        /// <summary>
        /// Returns, as strings, the transaction ids from the Tag values whose rows in any year's
        /// tCore_Data_ table do not have bPdc = 1 (null counts as 0), plus matches from the next
        /// year's opening-balance table.
        /// </summary>
        public List<string> CheckPDCStatus(int iCompanyId, List<IdNamePair> lstTransactionIds, ref string strErrorMsg)
        {
            m_objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            System.Data.Common.DbConnection m_Connection = m_objDB.CreateConnection();
            m_Connection.Open();
            try
            {
                int m_iYearId;
                List<string> m_Psqlid = new List<string>();
                string m_sqlQry = "";
                m_iYearId = 0;
                int m_iLoginYearId = FConvert.GetYearId(iCompanyId);
                // Visits every year id from 0 through the login year inclusive; with a login year
                // of 2 that is three passes.
                while (m_iYearId <= m_iLoginYearId)
                {
                    // The id list depends only on the input, so it is the same on every pass.
                    string innerqry = ToIdList(lstTransactionIds.Where(p => Convert.ToString(p.Tag) != null).Select(p => Convert.ToString(p.Tag)));
                    // An empty list becomes the "-1" marker, which makes each pass skip its query
                    // while the year counter still advances.
                    if (innerqry.Trim().Length <= 0) { innerqry = "-1"; }
                    try
                    {
                        if (innerqry != "-1")
                        {
                            m_sqlQry = string.Format(
                        @"
                                select iTransactionId from tCore_Data_{0} where iTransactionId in ({1}) and  isnull(bPdc,0) <> 1", m_iYearId,innerqry );

                            // For all years but the login year, adds rows from the following
                            // year's tCore_abalsOb_ table whose iYearId is one of the pair IDs and
                            // whose iTransactionId is one of the Tags. UNION ALL keeps duplicates,
                            // so an id can appear more than once in the result.
                            if (lstTransactionIds.ToList().Count > 0 && m_iYearId < m_iLoginYearId)
                            {
                                m_sqlQry += string.Format(@" union all
                            select distinct iTransactionId from tCore_abalsOb_{0} with (readuncommitted) where iYearId in ({1}) and iTransactionId in ({2});
                        ", m_iYearId + 1, ToIdList(lstTransactionIds.Select(p => Convert.ToString(p.ID))), ToIdList(lstTransactionIds.Select(p =>  Convert.ToString((p.Tag)))));
                            }

                            FConvert.LogFile("PDCConvertion.txt", string.Format("ConvertPDC : {0} : {1} : {2}", DateTime.Now, "During Checking PDC Status", m_sqlQry.ToString()));
                            // The connection is closed at the end of each pass, so later years
                            // must reopen it.
                            if (m_Connection.State != ConnectionState.Open)
                            {
                                m_Connection.Open();
                            }
                            var dbCommand = m_Connection.CreateCommand();
                            dbCommand.CommandText = m_sqlQry;
                            dbCommand.CommandType = CommandType.Text;
                            // A timeout of 0 lets the command run with no time limit.
                            dbCommand.CommandTimeout = 0;
                            var m_Reader = dbCommand.ExecuteReader();
                            while (m_Reader.Read())
                            {
                                m_Psqlid.Add(Convert.ToString(m_Reader["iTransactionId"])); 
                            }
                            m_Reader.Close();
                            m_Reader.Dispose();
                            m_Connection.Close();
                        }
                        m_iYearId += 1;
                    }
                    catch (Exception e)
                    {
                        // A failure in one year is logged and the loop moves on to the next year,
                        // keeping ids already collected.
                        FConvert.LogFile("PDCConvertion.txt", string.Format("ConvertPDC : {0} : {1} : {2}", DateTime.Now, "During Checking PDC Status", e.Message.ToString()));
                        m_iYearId += 1;
                    }
                }
                return m_Psqlid;
            }
            catch (Exception ex)
            {
                // Reached when the first Open or the year lookup fails; the caller then gets null
                // instead of a partial list.
                FConvert.LogFile("PDCConvertion.txt", string.Format("ConvertPDC : {0} : {1} : {2}", DateTime.Now, "Before Checking PDC Status Error", ex.ToString()));
                strErrorMsg = ex.Message;
                return null;
            }
            finally
            {
                m_Connection.Close();
            }
        }


        /// <summary>
        /// Works like CheckPDCStatus, but each returned value is the comma-joined list of matching
        /// transaction ids for one voucher header, not a single id.
        /// </summary>
        public List<string> CheckPDCStatus_pld(int iCompanyId, List<IdNamePair> lstTransactionIds, ref string strErrorMsg)
        {
            m_objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            System.Data.Common.DbConnection m_Connection = m_objDB.CreateConnection();
            m_Connection.Open();
            try
            {
                int m_iYearId;
                List<string> m_Psqlid = new List<string>();
                string m_sqlQry = "";
                m_iYearId = 0;
                int m_iLoginYearId = FConvert.GetYearId(iCompanyId);
                while (m_iYearId <= m_iLoginYearId)
                {
                    string innerqry = ToIdList(lstTransactionIds.Where(p => Convert.ToString(p.Tag) != null).Select(p => Convert.ToString(p.Tag)));
                    if (innerqry.Trim().Length <= 0) { innerqry = "-1"; }
                    // The connection is closed at the end of each pass, so later years must reopen
                    // it.
                    if (m_Connection.State != ConnectionState.Open)
                    {
                        m_Connection.Open();
                    }
                    System.Data.Common.DbDataReader m_Reader;
                    try
                    {
                        // The batch fills #TempDetails with the matching rows and #TempHeaderIds
                        // with their distinct headers. It then loops once per header: it
                        // concatenates that header's transaction ids, strips the trailing comma
                        // with SUBSTRING, stores the result in #Temp1 and deletes the header.
                        // Header 10 with transactions 101 and 102 yields the row "101,102".
                        m_sqlQry = string.Format(
                        @"
                        DECLARE @listStr VARCHAR(MAX), @cnt int =0
						SET @listStr = '';
						create table #Temp1(iTransactionId nvarchar(max));  
						create table #TempHeaderIds(iHeaderId int); 						 
						
						create table #TempDetails(iTransactionId nvarchar(max),sChequeNo nvarchar(100),iHeaderId int);    
						insert into #TempDetails
						select iTransactionId,isNull(vCore_TranData_{0}.sChequeNo,'') sChequeNo,iHeaderId 
						from tCore_Data_{0} 
						Inner Join  vCore_TranData_{0}   ON vCore_TranData_{0}.iBodyId  = tCore_Data_{0}.iBodyId
						where iTransactionId in ({1}) and  isnull(bPdc,0) <>1
                        Order by sChequeNo Desc

						insert into #TempHeaderIds
						select distinct iHeaderId 
						from tCore_Data_{0} 
						Inner Join  vCore_TranData_{0}   ON vCore_TranData_{0}.iBodyId  = tCore_Data_{0}.iBodyId
						where iTransactionId in ({1}) and  isnull(bPdc,0) <>1

						set @cnt=(select count(*) from #TempHeaderIds)
						while(@cnt>0)
						begin
						SET @listStr = '';

						SELECT @listStr = @listStr + cast(iTransactionId as varchar(100)) + ','
						FROM #TempDetails where iHeaderId=(select top 1 iHeaderId from #TempHeaderIds)
						insert into #Temp1
						SELECT SUBSTRING(@listStr , 1, LEN(@listStr)-1)

						delete #TempHeaderIds where iHeaderId=(select top 1 iHeaderId from #TempHeaderIds)
						set @cnt=@cnt-1
						end

						select iTransactionId from #Temp1 ", m_iYearId, innerqry);

                        // Appends the next year's opening-balance matches as single ids after the
                        // grouped rows; this is skipped for the login year.
                        if (lstTransactionIds.ToList().Count > 0 && m_iYearId < m_iLoginYearId)
                        {
                            m_sqlQry += string.Format(@" union all
                            select distinct iTransactionId from tCore_abalsOb_{0} with (readuncommitted) where iYearId in ({1}) and iTransactionId in ({2});
                        ", m_iYearId + 1, ToIdList(lstTransactionIds.Select(p => Convert.ToString(p.ID))), ToIdList(lstTransactionIds.Select(p => Convert.ToString((p.Tag)))));
                        }
                        // The temp tables are dropped at the end of each batch so the next year's
                        // batch can create them again.
                        m_sqlQry += " drop table #Temp1; drop table #TempDetails; drop table #TempHeaderIds";
                        FConvert.LogFile("PDCConvertion.txt", string.Format("ConvertPDC : {0} : {1} : {2}", DateTime.Now, "During Checking PDC Status", m_sqlQry.ToString()));

                        var dbCommand = m_Connection.CreateCommand();
                        dbCommand.CommandText = m_sqlQry;
                        dbCommand.CommandType = CommandType.Text;
                        dbCommand.CommandTimeout = 0;
                        m_Reader = dbCommand.ExecuteReader();
                    }
                    catch
                    {
                        // Runs only when building or starting the first batch throws. The retry
                        // qualifies iHeaderId in #TempDetails with tCore_Data_ and orders by
                        // iTransactionId instead of sChequeNo descending. If it also fails, the
                        // outer catch returns null for the whole call.
                        m_sqlQry = string.Format(
                        @"
                        DECLARE @listStr VARCHAR(MAX), @cnt int =0
						SET @listStr = '';
						create table #Temp1(iTransactionId nvarchar(max));  
						create table #TempHeaderIds(iHeaderId int); 						 
						
						create table #TempDetails(iTransactionId nvarchar(max),sChequeNo nvarchar(100),iHeaderId int);    
						insert into #TempDetails
						select iTransactionId,isNull(vCore_TranData_{0}.sChequeNo,'') sChequeNo,tCore_Data_{0}.iHeaderId 
						from tCore_Data_{0} 
						Inner Join  vCore_TranData_{0}   ON vCore_TranData_{0}.iBodyId  = tCore_Data_{0}.iBodyId
						where iTransactionId in ({1}) and  isnull(bPdc,0) <>1
                        Order by iTransactionId

						insert into #TempHeaderIds
						select distinct iHeaderId 
						from tCore_Data_{0} 
						Inner Join  vCore_TranData_{0}   ON vCore_TranData_{0}.iBodyId  = tCore_Data_{0}.iBodyId
						where iTransactionId in ({1}) and  isnull(bPdc,0) <>1

						set @cnt=(select count(*) from #TempHeaderIds)
						while(@cnt>0)
						begin
						SET @listStr = '';

						SELECT @listStr = @listStr + cast(iTransactionId as varchar(100)) + ','
						FROM #TempDetails where iHeaderId=(select top 1 iHeaderId from #TempHeaderIds)
						insert into #Temp1
						SELECT SUBSTRING(@listStr , 1, LEN(@listStr)-1)

						delete #TempHeaderIds where iHeaderId=(select top 1 iHeaderId from #TempHeaderIds)
						set @cnt=@cnt-1
						end

						select iTransactionId from #Temp1 
                    ", m_iYearId, innerqry);

                        if (lstTransactionIds.ToList().Count > 0 && m_iYearId < m_iLoginYearId)
                        {
                            m_sqlQry += string.Format(@" union all
                        select distinct iTransactionId from tCore_abalsOb_{0} with (readuncommitted) where iYearId in ({1}) and iTransactionId in ({2})
                        ", m_iYearId + 1, ToIdList(lstTransactionIds.Select(p => Convert.ToString(p.ID))), ToIdList(lstTransactionIds.Select(p => Convert.ToString((p.Tag)))));
                        }
                        m_sqlQry += " drop table #Temp1; drop table #TempDetails; drop table #TempHeaderIds";
                        FConvert.LogFile("PDCConvertion.txt", string.Format("ConvertPDC : {0} : {1} : {2}", DateTime.Now, "During Checking PDC Status 2", m_sqlQry.ToString()));

                        var dbCommand = m_Connection.CreateCommand();
                        dbCommand.CommandText = m_sqlQry;
                        dbCommand.CommandType = CommandType.Text;
                        dbCommand.CommandTimeout = 0;
                        m_Reader = dbCommand.ExecuteReader();
                    }
                    // Only the first result set is read. It holds the #Temp1 rows and any appended
                    // opening-balance ids; the trailing DROP statements return no rows.
                    while (m_Reader.Read())
                    {
                        m_Psqlid.Add(Convert.ToString(m_Reader["iTransactionId"]));
                    }
                    m_Reader.Close();
                    m_Reader.Dispose();
                    // The connection is closed after each year and reopened at the top of the next
                    // pass.
                    m_Connection.Close();
                    m_iYearId += 1;
                }
                return m_Psqlid;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("PDCConvertion.txt", string.Format("ConvertPDC : {0} : {1} : {2}", DateTime.Now, "Before Checking PDC Status Error", ex.ToString()));
                strErrorMsg = ex.Message;
                return null;
            }
            finally
            {
                m_Connection.Close();
            }
        }

        /// <summary>
        /// Checks only the login year's tCore_Data_ table and returns the ids whose bPdc flag is
        /// not 1, as longs. The ids are joined directly, since longs need no parsing; any error
        /// sets strErrorMsg and returns null.
        /// </summary>
        public List<long> CheckPDCStatus(int iCompanyId, List<long> lstTransactionIds, ref string strErrorMsg)
        {
            try
            {
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                m_Connection = m_objDB.CreateConnection();
                m_Connection.Open();
                List<long> m_Psqlid = new List<long>();

                string m_sqlQry = string.Format(
                        @"select iTransactionId from tCore_Data_{0} where iTransactionId in ({1}) and  isnull(bPdc,0) <>1", FConvert.GetYearId(iCompanyId), string.Join(",", lstTransactionIds.Select(p => Convert.ToString(p)).ToArray()));



                // The rows are read through m_objDB.ExecuteReader rather than through the
                // m_Connection opened above.
                var m_Reader = m_objDB.ExecuteReader(CommandType.Text, m_sqlQry);

                while (m_Reader.Read())
                {
                    m_Psqlid.Add(Convert.ToInt64(m_Reader["iTransactionId"])); 
                }
                m_Reader.Close();
                m_Reader.Dispose();
                return m_Psqlid;
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Returns a voucher number string, or null with strErrorMsg set on error. With bChkVNo it
        /// returns the first unused number built from strPDCVNo. Without it, it returns the latest
        /// existing number of the voucher type, optionally limited to a prefix, which is not
        /// incremented here.
        /// </summary>
        public string GetNextVoucherNo(int iCompanyId, string strPrefix, ref string strErrorMsg, int iVoucherType, bool bChkVNo, string strPDCVNo)
        {
            try
            {
                string strVoucherId = "";
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                m_Connection = m_objDB.CreateConnection();
                m_Connection.Open();
                string m_sqlQry = "";
                
                int m_iResult = 1;
                // Tries strPDCVNo, then strPDCVNo-1, strPDCVNo-2 and so on until no header of this
                // voucher type in the login year uses it. If "PDC5" and "PDC5-1" exist, the result
                // is "PDC5-2".
                if (bChkVNo)
                {
                    strVoucherId = strPDCVNo;
                    while (m_iResult > 0)
                    {
                        m_sqlQry = string.Format(
                    @"select Count(*) from tCore_Header_{0} where iVoucherType = {1} and sVoucherNo=@sVoucherNo",
                    FConvert.GetYearId(iCompanyId), iVoucherType);
                        int iCount;
                        using (System.Data.Common.DbCommand dbCommand = m_objDB.GetSqlStringCommand(m_sqlQry))
                        {
                            // The candidate number is passed as a parameter, while the year id and
                            // voucher type are formatted into the SQL text.
                            m_objDB.AddInParameter(dbCommand, "@sVoucherNo", DbType.String, strVoucherId);
                            iCount = Convert.ToInt16(m_objDB.ExecuteScalar(dbCommand));
                        }
                        if (iCount <= 0) { break; }
                        strVoucherId = strPDCVNo + "-" + m_iResult.ToString();
                        m_iResult += 1;
                    }
                }
                else
                {
                    // With no prefix, picks the most recent voucher of the type by date, then
                    // modified date and time, then voucher number, all descending.
                    if (strPrefix == "" || strPrefix == null)
                    {
                         m_sqlQry = string.Format(
                    @"select  top 1 sVoucherNo  from tCore_Header_{0} where iVoucherType = {1} 
                                                                    order by iDate desc,iModifiedDate desc,iModifiedTime Desc,sVoucherNo Desc", FConvert.GetYearId(iCompanyId), iVoucherType);
                         strVoucherId = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, m_sqlQry));
                    }
                    else
                    {
                         // Matches the prefix without regard to case by lowering both sides. Since
                         // LIKE is used, % or _ in the prefix act as wildcards.
                         m_sqlQry = string.Format(
                    @"select  top 1 sVoucherNo  from tCore_Header_{0} where Lower(sVoucherNo)  like @sPrefix + '%' and iVoucherType = {1} 
                                                                    order by iDate desc,iModifiedDate desc,iModifiedTime Desc,sVoucherNo Desc", FConvert.GetYearId(iCompanyId), iVoucherType);

                         using (System.Data.Common.DbCommand dbCommand = m_objDB.GetSqlStringCommand(m_sqlQry))
                         {
                             m_objDB.AddInParameter(dbCommand, "@sPrefix", DbType.String, strPrefix.ToLower());
                             strVoucherId = Convert.ToString(m_objDB.ExecuteScalar(dbCommand));
                         }
                    }
                    // Convert.ToString turns a null or DBNull scalar into "", so when no voucher
                    // matches, the prefix itself is returned, and it may be null or empty.
                    if (strVoucherId == null || strVoucherId == "")
                    {
                        strVoucherId = strPrefix;
                    } 
                }
                return strVoucherId;
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return null;
            }
            finally
            {
                // m_Connection is a field shared with the other methods, so it is closed only if
                // it is still open.
                if (m_Connection.State == System.Data.ConnectionState.Open)
                {
                    m_Connection.Close();
                }
            }
        } 
      
        #endregion
    }
}
