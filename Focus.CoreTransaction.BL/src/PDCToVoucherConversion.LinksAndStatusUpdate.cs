/*
 * Writes links between base and linked transactions, and for each converted PDC item it flags the
 * PDC, moves its reference rows to the receipt body and prices exchange differences, all through
 * SQL built by string formatting. SavePDCLins inserts a batch of link rows in one all-or-nothing
 * transaction. UpdateStatus handles items one at a time. It chooses a same-year or cross-year
 * script by comparing the item's year with the company's current year and runs that script in its
 * own transaction. A second transaction then stores the receipt header id on the cheque
 * discounting row and may reverse a discounting posting, and a last step saves references when the
 * item's year is below the year held in the transaction id's high bits. Both public methods assign
 * the m_objDB and m_Connection fields, open the connection themselves, close it in finally, and
 * report failures through the ref error number and message instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Data.SqlClient;

using Focus.Common.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.TranSettings.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.DatabaseFactory;
using Focus.Transactions.BL;


namespace Focus.CoreTransaction.BL
{
    public partial class PDCToVoucherConversion : IPDCToVoucherConversion
    {
        /// <summary>
        /// Inserts one tCore_PDCLinks_0 row per pair, with Name as the base transaction id and Tag
        /// as the linked id, and returns true once all rows are committed. On any exception it
        /// returns false and fills iErrorNo and strErrorMsg.
        /// </summary>
        public bool SavePDCLins(int iCompanyId, List<IdNamePair> lstPDCLinkDtls, ref int iErrorNo, ref string strErrorMsg)
        {

            // Declared before the try so both catch blocks can see it; it stays null if the
            // failure comes before BeginTransaction, and then there is nothing to roll back.
            DbTransaction m_objDbTransaction = null;

            try
            {

                // The field is reassigned on every call, so the connection and commands below all
                // go to the database of the company passed in.
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId,-1,false);

                m_Connection = m_objDB.CreateConnection();
                m_Connection.Open();

                // A single transaction covers every insert and is committed once after the loop,
                // so a failure on any row leaves none of the batch's links saved.
                m_objDbTransaction = m_Connection.BeginTransaction(IsolationLevel.ReadCommitted);


                string strQuery = string.Empty;
                
                // An empty list inserts nothing, but the empty transaction is still committed and
                // the method returns true.
                foreach (IdNamePair item in lstPDCLinkDtls)
                {
                    strQuery = "INSERT INTO tCore_PDCLinks_0(iPDCBaseTransId,iPDCLinkTransId)VALUES (@iPDCBaseTransId,@iPDCLinkTransId);";
                    DbCommand objDbCommand = m_objDB.GetSqlStringCommand(strQuery);
                    // Name and Tag must hold numeric text; a value such as "abc" makes
                    // Convert.ToInt64 throw a FormatException, which the general catch turns into
                    // false with iErrorNo -1.
                    m_objDB.AddInParameter(objDbCommand, "@iPDCBaseTransId", DbType.Int64, Convert.ToInt64(item.Name));
                    m_objDB.AddInParameter(objDbCommand, "@iPDCLinkTransId", DbType.Int64, Convert.ToInt64(item.Tag));
                    m_objDB.ExecuteNonQuery(objDbCommand, m_objDbTransaction);                    
                }

                m_objDbTransaction.Commit();

                return true;


            }
            catch (SqlException ex)
            {
                if (m_objDbTransaction != null)
                {
                    m_objDbTransaction.Rollback();
                }

                strErrorMsg = ex.Message;
                // SqlException.Number carries the SQL Server error number, so callers can tell SQL
                // failures from the -1 used for every other exception.
                iErrorNo = ex.Number;

                return false;
            }
            catch (Exception ex)
            {
                if (m_objDbTransaction != null)
                {
                    m_objDbTransaction.Rollback();
                }

                strErrorMsg = ex.Message;
                iErrorNo = -1;

                return false;
            }
            finally
            {
                // Runs after the return statements too, so the connection is closed whether the
                // method succeeds or fails.
                if (m_Connection.State == ConnectionState.Open)
                {
                    m_Connection.Close();
                }
            }
        }


        /// <summary>
        /// Processes each PDC item in array order. When bReversePosting is true, reference rows are
        /// not moved and exchange rates are not recalculated. arrExchangeDiffBodyIds pairs a PDC
        /// body id (ID) with a transaction id (Tag) whose bPdc flag is also set. Errors from the
        /// main status script are only logged; other errors stop the loop and set the ref error
        /// fields. Items committed before the failure stay committed.
        /// </summary>
        public void UpdateStatus(int iCompanyId, PDCTransDetails[] arrTransactionIds, int iLogId,
                                 int iLoginId, ref int iErrorNo, ref string strErrorMsg, bool bReversePosting = false, IdNamePair[] arrExchangeDiffBodyIds = null)
        {
            // Both transactions live outside the loop so the outer catch can roll back whichever
            // one is still open for the current item.
            DbTransaction objDbTransaction = null, objDbTransaction1 = null; 
            try
            {
                FConvert.LogFile("PDCConvertion.txt", string.Format("ConvertPDC : {0} : {1} : {2}", DateTime.Now, "", "update status entered"));
                // Reset so that a successful run reports 0; only the outer catch blocks change it
                // afterwards.
                iErrorNo = 0;
                
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId,-1,false);

                m_Connection = m_objDB.CreateConnection();
                m_Connection.Open();


                // Print preferences come from the current year's preference table. When no row
                // matches, ExecuteScalar yields null and Convert.ToBoolean turns that into false.
                string strQuery = string.Format("select iValue from cCore_PreferenceVal_{0} with (ReadUncommitted) where iCategory ={1} " +
                           "and iFieldId ={2};", FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.Printing), 12);
                bool blnIsRefBreakUp = Convert.ToBoolean(m_objDB.ExecuteScalar(CommandType.Text, strQuery));

                strQuery = string.Format("select iValue from cCore_PreferenceVal_{0} with (ReadUncommitted) where iCategory ={1} " +
                          "and iFieldId ={2};", FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.Printing), 11);
                bool blnIsProductSeries = Convert.ToBoolean(m_objDB.ExecuteScalar(CommandType.Text, strQuery));

                string strUpdateTransactionQuery = string.Empty;
                string strRemoveFromExchangeDiff = string.Empty;

                foreach (PDCTransDetails item in arrTransactionIds)
                {
                    double iYearId = item.YearId;
                    // The year is taken from the bits above bit 56 of the transaction id. For
                    // example, 3 * 2^56 + 500 divided by 2^56 is 3.0000…, which truncates to 3.
                    double iPDCYear = Math.Truncate(item.TransactionId / Math.Pow(2, 56));

                    // A fresh transaction is started for each item and committed at the end of its
                    // own step, so one item's status update does not depend on the others.
                    objDbTransaction = m_Connection.BeginTransaction(IsolationLevel.ReadCommitted);

                    // Category 4 preferences, joined to mCore_Currency, give the account ids used
                    // for rates. If no row survives the join, ExecuteScalar returns null and
                    // Convert.ToInt32 gives 0.
                    strQuery = string.Format(@"
                        select iValue from cCore_PreferenceVal_{0} inner join mCore_Currency on mCore_Currency.iCurrencyId = cCore_PreferenceVal_{0}.iValue
                        where iCategory={1} and iFieldId ={2}", FConvert.GetYearId(iCompanyId), 4, 10);

                    int iSTRXAccount = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strQuery));

                    strQuery = string.Format(@"
                        select iValue from cCore_PreferenceVal_{0} inner join mCore_Currency on mCore_Currency.iCurrencyId = cCore_PreferenceVal_{0}.iValue
                        where iCategory={1} and iFieldId ={2}", FConvert.GetYearId(iCompanyId), 4, 24);

                    int iInterestAccount = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strQuery));


                    int iNewHeaderId;
                    ChequeDiscounting objChequeDiscounting;
                    // The same-year script updates tables of the current year. The cross-year
                    // script handles an item whose year differs, choosing the yearly tables by the
                    // item year and the year bits of the transaction id.
                    if (item.YearId == FConvert.GetYearId(iCompanyId))
                    {
                        if (arrExchangeDiffBodyIds != null && arrExchangeDiffBodyIds.Length > 0)
                        {
                            foreach (IdNamePair TrsId in arrExchangeDiffBodyIds)
                            {
                                // When several pairs match the PDC body id, the last match
                                // supplies the extra bPdc update that is spliced into the script
                                // as {9}.
                                if (item.PDCBodyId == Convert.ToInt32(TrsId.ID))                                
                                    strRemoveFromExchangeDiff = string.Format("Update tCore_Data_{0} set bPdc = 1 where iTransactionId = {1}", FConvert.GetYearId(iCompanyId), Convert.ToInt64(TrsId.Tag));                                
                            }
                        }

                        // Sets bPdc on the PDC transaction, then re-points reference rows from the
                        // PDC body to the receipt body. Because {6} is 0 when not reverse posting,
                        // the condition reads 0=0 and the move runs; with reverse posting it reads
                        // 1=0 and nothing is moved. Last, the link row is inserted.
                        strUpdateTransactionQuery = string.Format(@"
                        UPDATE tCore_Data_{2} SET bPdc = 1 WHERE iTransactionId={0} 

                        {9}

                        declare @iNewBodyId int={4} -- Receoipt Body Id
                        declare @iOldBodyId int={5}  -- PDC body Id
                        
                        update tCore_Refrn_{2} set iBodyId=@iNewBodyId where iBodyId=@iOldBodyId and {6}=0   
                        INSERT INTO tCore_PDCLinks_0(iPDCBaseTransId,iPDCLinkTransId)VALUES ({0},{1})",
                               item.PDCTransactionId, item.TransactionId, FConvert.GetYearId(iCompanyId), item.UpdatFA,
                               item.BodyId, item.PDCBodyId, (bReversePosting ? 1 : 0), iSTRXAccount, iInterestAccount, strRemoveFromExchangeDiff);
                    }
                    else
                    {                        
                        string strTable = string.Empty;

                        double dataTable = 0;
                        // The older of the two years owns the reference rows to delete. With item
                        // year 4 and PDC year 5 this is tCore_Refrn_4, and with item year 6 and
                        // PDC year 5 it is tCore_Refrn_5. Whole-number doubles format without
                        // decimals, so the table name has a plain suffix.
                        if (iYearId < iPDCYear)
                        {
                            strTable = string.Format("tCore_Refrn_{0}", iYearId);
                            dataTable = iYearId;
                        }
                        else
                        {
                            strTable = string.Format("tCore_Refrn_{0}", iPDCYear);
                            dataTable = iYearId;
                        }

                        // In both branches dataTable is the item year, so the account preferences
                        // are re-read from that year's table, replacing the current-year values
                        // read above.
                        strQuery = string.Format(@"
                        select iValue from cCore_PreferenceVal_{0} inner join mCore_Currency on mCore_Currency.iCurrencyId = cCore_PreferenceVal_{0}.iValue
                        where iCategory={1} and iFieldId ={2}", dataTable, 4, 10);

                        iSTRXAccount = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strQuery));

                        strQuery = string.Format(@"
                        select iValue from cCore_PreferenceVal_{0} inner join mCore_Currency on mCore_Currency.iCurrencyId = cCore_PreferenceVal_{0}.iValue
                        where iCategory={1} and iFieldId ={2}", dataTable, 4, 24);

                        iInterestAccount = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strQuery));

                        // Sets bStatus in the opening-balance table of the year after the item
                        // year. When not reverse posting it copies the PDC body's reference rows
                        // from tCore_Refrn_{item year} into tCore_Refrn_{PDC year} under the
                        // receipt body id, then deletes the PDC body's rows from the table picked
                        // above. The copies carry the new body id, so the delete does not touch
                        // them.
                        strUpdateTransactionQuery = string.Format(@"
                        UPDATE tCore_abalsOb_{2} SET bStatus = 1 WHERE iTransactionId={0}
                        
                        declare @iNewBodyId int={4} -- Receoipt Body Id
                        declare @iOldBodyId int={5}  -- PDC body Id                       
                        if ({7}=0)
                        begin
                            
                            Insert into tCore_Refrn_{10} (iBodyId,iRef,iCode,iDep,mAmount,mBaseAmount,mExchangeDiff,iDueDate,sNarration,iRefType,iAccount,iProduct,iMasterTypeId,iCurrencyId,
                            mConversionRate,iLocalCurrencyId,mLocalConversionRate,mLocalAmount,mLocalExchangeDiff,iFlag) 
                            Select @iNewBodyId iBodyId,iRef,iCode,iDep,mAmount,mBaseAmount,mExchangeDiff,iDueDate,sNarration,iRefType,iAccount,iProduct,iMasterTypeId,iCurrencyId,
                            mConversionRate,iLocalCurrencyId,mLocalConversionRate,mLocalAmount,mLocalExchangeDiff,iFlag 
                            from tCore_Refrn_{9} where iBodyId=@iOldBodyId
                            delete from {8} where iBodyId=@iOldBodyId 
                            
                        End
                        INSERT INTO tCore_PDCLinks_0(iPDCBaseTransId,iPDCLinkTransId)VALUES ({0},{1})
                        ",
                                item.PDCTransactionId, item.TransactionId, item.YearId + 1, item.UpdatFA,
                                item.BodyId, item.PDCBodyId, item.YearId, (bReversePosting ? 1 : 0), strTable, iYearId, iPDCYear);

                    }

                    // A failure here is rolled back and logged but does not reach the outer catch.
                    // iErrorNo therefore stays 0, and the method goes on to the discounting step
                    // for the same item.
                    try
                    {
                        FConvert.LogFile("PDCConvertion.txt", string.Format("ConvertPDC : {0} : {1} : {2}", DateTime.Now, "", "before executing update status query"));
                        m_objDB.ExecuteNonQuery(objDbTransaction, CommandType.Text, strUpdateTransactionQuery);
                        // With no braces, the condition covers only the next call; the log and
                        // Commit run in either case.
                        if(!bReversePosting)
                        UpdateExchangeRateInRefrn(iCompanyId, m_objDB, objDbTransaction, item,  iPDCYear, iYearId, bReversePosting);
                        FConvert.LogFile("PDCConvertion.txt", string.Format("ConvertPDC : {0} : {1} : {2}", DateTime.Now, "", "after executing update status query"));
                        objDbTransaction.Commit();
                        FConvert.LogFile("PDCConvertion.txt", string.Format("ConvertPDC : {0} : {1} : {2}", DateTime.Now, "", "Committed update status query"));
                    }
                    catch (Exception ex)
                    {
                        objDbTransaction.Rollback();
                        FConvert.LogFile("PDCConvertion.txt", string.Format("ConvertPDC : {0} : {1} : {2}", DateTime.Now, "", ex.ToString()));
                    }


                    // The discounting work runs in a separate transaction, so it is applied or
                    // undone independently of the status script committed above.
                    objDbTransaction1 = m_Connection.BeginTransaction(IsolationLevel.ReadCommitted);

                    // The receipt's header is looked up from its body id in the current year's
                    // data table. It is written to the discounting row and then returned by the
                    // final Select. If the body is not found, @iHeaderId is null, and
                    // Convert.ToInt32 then throws on the DBNull result.
                    strUpdateTransactionQuery =
                        string.Format(@"
                        declare @iHeaderId int=(select iHeaderId from tCore_Data_{2} where iBodyId={1}) 
                        update cCore_ChequeDiscounting set iReceiptHeaderId=@iHeaderId where iPDRTransId={0}    
                        Select @iHeaderId                                        
                        ", item.PDCTransactionId, item.BodyId, FConvert.GetYearId(iCompanyId));
                    FConvert.LogFile("PDCConvertion.txt", string.Format("ConvertPDC : {0} : {1} : {2}", DateTime.Now, "", "Before updating headerid"));
                    iNewHeaderId = Convert.ToInt32(m_objDB.ExecuteScalar(objDbTransaction1, CommandType.Text, strUpdateTransactionQuery));
                    FConvert.LogFile("PDCConvertion.txt", string.Format("ConvertPDC : {0} : {1} : {2}", DateTime.Now, "", "updated headerid"));
                    objChequeDiscounting = new ChequeDiscounting();
                    // IsNull maps a missing margin transaction to 0, so Convert.ToInt64 does not
                    // meet DBNull for that column.
                    strUpdateTransactionQuery =
                       string.Format(@"select iChangeDiscTransId,IsNull(iMarginTransId,0) iMarginTransId from cCore_ChequeDiscounting with (readuncommitted) where iPDRTransId ={0}", item.PDCTransactionId);

                    DbCommand objDbCommand = m_objDB.GetSqlStringCommand(strUpdateTransactionQuery);
                    FConvert.LogFile("PDCConvertion.txt", string.Format("ConvertPDC : {0} : {1} : {2}", DateTime.Now, "", "before selecting cheque discounting margin id"));
                    IDataReader objReader = m_objDB.ExecuteReader(objDbCommand, objDbTransaction1);
                    FConvert.LogFile("PDCConvertion.txt", string.Format("ConvertPDC : {0} : {1} : {2}", DateTime.Now, "", "after selecting cheque discounting margin id"));
                    // If several discounting rows share the PDC id, the last row read wins. If
                    // there are none, the object keeps the values it was constructed with.
                    while (objReader.Read())
                    {
                        objChequeDiscounting.iTransIdDiscounted = Convert.ToInt64(objReader["iChangeDiscTransId"]);
                        objChequeDiscounting.iMarginTransId = Convert.ToInt64(objReader["iMarginTransId"]);
                    }
                    // The reader must be closed before any other command runs on this connection
                    // and transaction, including the reverse posting and the Commit below.
                    objReader.Close();
                    objChequeDiscounting.iTransactionId = item.PDCTransactionId;

                    // A reverse posting is attempted only when a discounted transaction id greater
                    // than 0 was found.
                    if (objChequeDiscounting.iTransIdDiscounted > 0)
                    {
                        FConvert.LogFile("PDCConvertion.txt", string.Format("ConvertPDC : {0} : {1} : {2}", DateTime.Now, "", "before reverse posting"));
                        // A false result rolls back both the header-id update and any partial
                        // reverse posting in this transaction; the message stays in strErrorMsg.
                        if (!ReversePosingChequeDiscounting(objChequeDiscounting, iCompanyId, objDbTransaction1, iLogId, iLoginId, ref strErrorMsg))
                        {
                            FConvert.LogFile("PDCConvertion.txt", string.Format("ConvertPDC : {0} : {1} : {2}", DateTime.Now, "", "roll backing due to reverse posting"));
                            objDbTransaction1.Rollback();
                        }
                    }

                    // After Rollback a SqlTransaction's Connection becomes null, so this check
                    // skips the Commit for a transaction that was just rolled back.
                    if (objDbTransaction1.Connection != null)
                        objDbTransaction1.Commit();

                    FConvert.LogFile("PDCConvertion.txt", string.Format("ConvertPDC : {0} : {1} : {2}", DateTime.Now, "", "After reverse posting"));


                    // This runs after both transactions have finished, so the call receives the
                    // header id that was already committed, plus the PDC year as an int.
                    if (iYearId < iPDCYear)
                    {
                        FConvert.LogFile("PDCConvertion.txt", string.Format("ConvertPDC : {0} : {1} : {2}", DateTime.Now, "", "before SaveReferencesOnCompanyClosing"));
                        VoucherPopups vTemp = new VoucherPopups();
                        vTemp.SaveReferencesOnCompanyClosing(iNewHeaderId, (int)iPDCYear, true, ref m_objDB, ref strErrorMsg,iCompanyId);
                        FConvert.LogFile("PDCConvertion.txt", string.Format("ConvertPDC : {0} : {1} : {2}", DateTime.Now, "", "after SaveReferencesOnCompanyClosing"));

                    }


                }
            }
            catch (SqlException ex)
            {
                FConvert.LogFile("PDCConvertion.txt", string.Format("ConvertPDC : {0} : {1} : {2}", DateTime.Now, "", ex.ToString()));
                // Connection is non-null only while the transaction is still pending, so a
                // transaction that was already committed or rolled back is not completed twice.
                if (objDbTransaction != null && objDbTransaction.Connection != null)
                {
                    objDbTransaction.Rollback();
                }

                if (objDbTransaction1 != null && objDbTransaction1.Connection != null)
                {
                    objDbTransaction1.Rollback();
                }

                strErrorMsg = ex.Message;
                // The SQL Server error number is returned, and processing of any remaining items
                // stops here.
                iErrorNo = ex.Number;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("PDCConvertion.txt", string.Format("ConvertPDC : {0} : {1} : {2}", DateTime.Now, "", ex.ToString()));
                if (objDbTransaction != null && objDbTransaction.Connection != null)
                {
                    objDbTransaction.Rollback();
                }

                if (objDbTransaction1 != null && objDbTransaction1.Connection != null)
                {
                    objDbTransaction1.Rollback();
                }

                strErrorMsg = ex.Message;
                iErrorNo = -1;
            }
            finally
            {
                // Closes the connection even when the loop stops on an exception.
                if (m_Connection.State == ConnectionState.Open)
                {
                    m_Connection.Close();
                }
            }
        }

        /// <summary>
        /// Rebuilds base and local amounts and exchange differences for the receipt body's
        /// reference rows at today's currency rates, and runs the script on the caller's
        /// transaction. The account preferences fill the rate function's first argument, and the
        /// local part runs only when the interest account id is above 0.
        /// </summary>
        public void UpdateExchangeRateInRefrn_old(int iCompanyId, Database m_objDB, DbTransaction objDbTransaction, PDCTransDetails item, double iConvertedTransactionYearId, double iBasePDCTransactionYearId, bool bReversePosting)
        {
            string strQuery = string.Format(@"
                        select iValue from cCore_PreferenceVal_{0} inner join mCore_Currency on mCore_Currency.iCurrencyId = cCore_PreferenceVal_{0}.iValue
                        where iCategory={1} and iFieldId ={2}", FConvert.GetYearId(iCompanyId), 4, 10);

            // No matching row gives null and then 0 from Convert.ToInt32. A 0 interest account
            // makes the script skip the local-currency part, because of its {4} > 0 test.
            int iSTRXAccount = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strQuery));

            strQuery = string.Format(@"
                        select iValue from cCore_PreferenceVal_{0} inner join mCore_Currency on mCore_Currency.iCurrencyId = cCore_PreferenceVal_{0}.iValue
                        where iCategory={1} and iFieldId ={2}", FConvert.GetYearId(iCompanyId), 4, 24);

            int iInterestAccount = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strQuery));

            string strUpdateExchangeDiff = string.Empty;
            if (item.YearId == FConvert.GetYearId(iCompanyId))
            {
                // A cursor walks the receipt body's rows with iRefType 2. For each iRef it reads
                // the rate of the matching iRefType 0 row and today's rate, and caps the amount at
                // the PDC amount converted at today's rate. Example: today's rate 4, receipt rate
                // 3, PDC amount 400 and mAmount 150 give a cap of 100 and a difference of
                // (4-3)*100 = 100. @mExDiff is set afresh for each row, while @mLocalExDiff keeps
                // adding across rows.
                strUpdateExchangeDiff = string.Format(@"
                       
                        declare @iNewBodyId int={1} -- Receipt Body Id
                        declare @iReceiptiRef bigint
                        declare @iReceiptExRate numeric
                        declare @iPDCCurrency int
                        declare @CurrentExRate numeric
                        declare @iReceiptLocalExRate numeric
						declare @iPDCLocalCurrency int = 0
						declare @CurrentExRateLocal numeric = 0
                        declare @mExDiff numeric =0
						declare @mLocalExDiff numeric =0
                        declare @mAmount numeric
                        declare @mPDCAmount numeric =0
                        set @mPDCAmount = (select abs(mAmount1) from tCore_Data_{0}  where iBodyId = {5})
                        declare @tempAmount numeric =0
                        if({2}=0)
                        begin
                            DECLARE db_cursor CURSOR FOR
							select iRef from tCore_Refrn_{0} with (readuncommitted) where iBodyId = @iNewBodyId and iRefType = 2
							OPEN db_cursor   
							FETCH NEXT FROM db_cursor INTO @iReceiptiRef   

							WHILE @@FETCH_STATUS = 0   
							BEGIN   
                                --select @iReceiptiRef = (select iRef from tCore_Refrn_{0} with (readuncommitted) where iBodyId = @iNewBodyId and iRefType = 2)
                                select @iReceiptExRate =  mConversionRate from tCore_Refrn_{0} with (readuncommitted) where iRef = @iReceiptiRef and iRefType=0
                                select @iReceiptLocalExRate =  mLocalConversionRate from tCore_Refrn_{0} with (readuncommitted) where iRef = @iReceiptiRef and iRefType=0
                                select @iPDCCurrency = iCurrencyId from tCore_Refrn_{0} with (readuncommitted) where iBodyId  =  @iNewBodyId and iRefType = 2 and iRef = @iReceiptiRef
                                select @CurrentExRate = dbo.fCore_GetCurrencyRate({3}, @iPDCCurrency, dbo.fCore_DateTimeToInt(getdate()))
                                select @mAmount = mAmount from tCore_Refrn_{0} with (readuncommitted) where iBodyId  =  @iNewBodyId and iRef = @iReceiptiRef
                                    
                                if({4} > 0)
                                begin                            
                                    select @iPDCLocalCurrency = iLocalCurrencyId from tCore_Refrn_{0} with (readuncommitted) where iBodyId  =  @iNewBodyId and iRefType = 2 and iRef = @iReceiptiRef
							        select @CurrentExRateLocal =  dbo.fCore_GetCurrencyRate({4}, @iPDCLocalCurrency, dbo.fCore_DateTimeToInt(getdate()))
                                    set @mLocalExDiff = @mLocalExDiff +((@CurrentExRateLocal - @iReceiptLocalExRate) * @mAmount)
                                end
                                set @tempAmount = @mPDCAmount/@CurrentExRate
                                if(@mAmount > @tempAmount)
                                    set @mExDiff = ((@CurrentExRate - @iReceiptExRate) * @tempAmount)
                                else
                                    set @mExDiff = ((@CurrentExRate - @iReceiptExRate) * @mAmount)
                            update tCore_Refrn_{0} set mBaseAmount = (mAmount * @CurrentExRate), mExchangeDiff = @mExDiff, 
                            mLocalExchangeDiff = @mLocalExDiff, mLocalAmount = (mAmount * @CurrentExRateLocal) where iBodyId = @iNewBodyId and iRef = @iReceiptiRef 
                            FETCH NEXT FROM db_cursor INTO @iReceiptiRef   
							END   

							CLOSE db_cursor   
							DEALLOCATE db_cursor 
                            --update tcore_Refrn_{0} set mBaseAmount = (mAmount * @CurrentExRate), mExchangeDiff = @mExDiff, 
                            --mLocalExchangeDiff = @mLocalExDiff, mLocalAmount = (mAmount * @CurrentExRateLocal) where iBodyId = @iNewBodyId 
                        end ",
                               FConvert.GetYearId(iCompanyId), item.BodyId, (bReversePosting ? 1 : 0), iSTRXAccount, iInterestAccount, item.PDCBodyId);
            }
            else
            {

                string strTable = string.Empty;
                
                double dataTable = 0;
                // The same year ordering as in UpdateStatus picks strTable, and dataTable takes
                // the base PDC year in both branches for the preference reads.
                if (iBasePDCTransactionYearId < iConvertedTransactionYearId)
                {
                    strTable = string.Format("tCore_Refrn_{0}", iBasePDCTransactionYearId);
                    dataTable = iBasePDCTransactionYearId;
                }
                else
                {
                   strTable = string.Format("tCore_Refrn_{0}", iConvertedTransactionYearId);
                   dataTable = iBasePDCTransactionYearId;
                }

                 strQuery = string.Format(@"
                        select iValue from cCore_PreferenceVal_{0} inner join mCore_Currency on mCore_Currency.iCurrencyId = cCore_PreferenceVal_{0}.iValue
                        where iCategory={1} and iFieldId ={2}", dataTable, 4, 10);

                iSTRXAccount = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strQuery));

                 strQuery = string.Format(@"
                        select iValue from cCore_PreferenceVal_{0} inner join mCore_Currency on mCore_Currency.iCurrencyId = cCore_PreferenceVal_{0}.iValue
                        where iCategory={1} and iFieldId ={2}", dataTable, 4, 24);

                iInterestAccount = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strQuery));

                // Receipt rates, local rates and the PDC amount come from the tables of year {5},
                // the base PDC year, while the rows being read and updated come from year {0}.
                // Apart from that, the per-row pricing matches the same-year script, and it runs
                // only when {2} is 0.
                strUpdateExchangeDiff = string.Format(@"
                       
                        
                        declare @iNewBodyId int={1} -- Receoipt Body Id
                        declare @iReceiptiRef bigint
                        declare @iReceiptExRate numeric
                        declare @iPDCCurrency int
                        declare @CurrentExRate numeric
                        declare @iReceiptLocalExRate numeric
						declare @iPDCLocalCurrency int = 0
						declare @CurrentExRateLocal numeric = 0
                        declare @mExDiff numeric =0
						declare @mLocalExDiff numeric =0
                        declare @mAmount numeric
                        declare @mPDCAmount numeric =0
                        set @mPDCAmount = (select abs(mAmount1) from tCore_Data_{5}  where iBodyId = {6})
                        declare @tempAmount numeric =0
                        if ({2}=0)
                        begin
                            DECLARE db_cursor CURSOR FOR
							select iRef from tCore_Refrn_{0} with (readuncommitted) where iBodyId = @iNewBodyId and iRefType = 2
							OPEN db_cursor   
							FETCH NEXT FROM db_cursor INTO @iReceiptiRef   

							WHILE @@FETCH_STATUS = 0   
							BEGIN   
                                --select @iReceiptiRef = (select iRef from tCore_Refrn_{0} with (readuncommitted) where iBodyId = @iNewBodyId and iRefType = 2)
                                select @iReceiptExRate = (select mConversionRate from tCore_Refrn_{5} with (readuncommitted) where iRef = @iReceiptiRef and iRefType=0)
                                select @iReceiptLocalExRate = (select mLocalConversionRate from tCore_Refrn_{5} with (readuncommitted) where iRef = @iReceiptiRef and iRefType=0)
                                select @iPDCCurrency = (select iCurrencyId from tCore_Refrn_{0} with (readuncommitted) where iBodyId  =  @iNewBodyId and iRefType = 2 and iRef = @iReceiptiRef)
                                select @CurrentExRate = (select dbo.fCore_GetCurrencyRate({3}, @iPDCCurrency, dbo.fCore_DateTimeToInt(getdate())))
                                select @mAmount = mAmount from tCore_Refrn_{0} with (readuncommitted) where iBodyId  =  @iNewBodyId and iRef = @iReceiptiRef
                                if({4} > 0)
                                begin
                                    select @iPDCLocalCurrency = iLocalCurrencyId from tCore_Refrn_{0} with (readuncommitted) where iBodyId  =  @iNewBodyId and iRefType = 2 and iRef = @iReceiptiRef
							        select @CurrentExRateLocal = (select dbo.fCore_GetCurrencyRate({4}, @iPDCLocalCurrency, dbo.fCore_DateTimeToInt(getdate())))
                                    set @mLocalExDiff = @mLocalExDiff +((@CurrentExRateLocal - @iReceiptLocalExRate) * @mAmount)
                                end 
                                set @tempAmount = @mPDCAmount/@CurrentExRate
                                if(@mAmount > @tempAmount)
                                    set @mExDiff = ((@CurrentExRate - @iReceiptExRate) * @tempAmount)
                                else
                                    set @mExDiff = ((@CurrentExRate - @iReceiptExRate) * @mAmount) 
                                
                            update tCore_Refrn_{0} set mBaseAmount = (mAmount * @CurrentExRate), mExchangeDiff = @mExDiff, 
                            mLocalExchangeDiff = @mLocalExDiff,
                            mLocalAmount = (mAmount * @CurrentExRateLocal) where iBodyId = @iNewBodyId and iRef = @iReceiptiRef
                            FETCH NEXT FROM db_cursor INTO @iReceiptiRef   
							END   

							CLOSE db_cursor   
							DEALLOCATE db_cursor 
                            
                        End ",
                               iConvertedTransactionYearId, item.BodyId, (bReversePosting ? 1 : 0), iSTRXAccount,
                                iInterestAccount, iBasePDCTransactionYearId, item.PDCBodyId);

            }

            // Exceptions are not caught here, so a SQL error reaches the caller, which decides
            // whether to roll back the shared transaction.
            m_objDB.ExecuteNonQuery(objDbTransaction, CommandType.Text, strUpdateExchangeDiff);

        }


    }
}
