/*
 * Copies transaction data from the company database named "Focus5" plus a company code into tables
 * of the database behind m_F8db whose names end in a year id, and first repairs some source
 * values. Each method builds one SQL batch as text and runs it with no timeout through the
 * Enterprise Library Database object. Any exception is caught and, when bWriteLog is set, logged,
 * so one failed step never stops the next. The copied tables share keys: BodyId becomes iBodyId in
 * the data, inventory, FX, body screen and tags tables, and HeaderOff or HeaderId becomes the
 * header id. Order matters: CurrMap must be filled before the data and FX inserts, the id and
 * amount corrections must run before MigrateTransactionData, and MigrateTransactionTagsMapping and
 * MigrateTransactionData must both run before MigrateTransactionTagsData.
 */
using System;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;

namespace Focus.Masters.BL
{
    public partial class Migration
    {
        #region Methods
        /// <summary>
        /// Brackets the database name and doubles any closing bracket, so the name can be embedded
        /// in SQL text. A null name is returned as is.
        /// </summary>
        private static string QuoteF7DatabaseName(string strDatabaseName)
        {
            if (strDatabaseName == null) return strDatabaseName;
            // Example: the name Focus5a]b becomes [Focus5a]]b].
            return "[" + strDatabaseName.Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Corrects Date_ in the ibals, header and data tables of the company database. The batch
        /// runs on m_F8db, so the fCore_ functions resolve in that connection's database, while
        /// ConvertFocusDate is called inside the company database through its three-part name.
        /// </summary>
        private void CorrectIbalDate(string strF7CompanyCode)
        {
            try
            {


                // For company code 01 the name becomes [Focus501], and that name prefixes every
                // table and function reference in the batch.
                string strCompanyCode = QuoteF7DatabaseName("Focus5" + strF7CompanyCode);
                // Date_ in ibals, header and data is converted to a date, corrected against
                // m_iF7AccountingDate, and stored back in the older date format. All three tables
                // are changed in one batch.
                string sQueryApprove = string.Format(@"Update {0}..ibals set Date_ =  [dbo].[fCore_DateToFocusDate](dbo.[fCore_CorrectFocusDate]({0}.dbo.ConvertFocusDate(Date_ ),{1})) 
                                                  Update {0}..header set Date_ =  [dbo].[fCore_DateToFocusDate](dbo.[fCore_CorrectFocusDate]({0}.dbo.ConvertFocusDate(Date_ ),{1}))
                                                  Update {0}..data set Date_ =  [dbo].[fCore_DateToFocusDate](dbo.[fCore_CorrectFocusDate]({0}.dbo.ConvertFocusDate(Date_ ),{1})) ", strCompanyCode, m_iF7AccountingDate);
                DbCommand sqlquery = null;
                sqlquery = m_F8db.DbProviderFactory.CreateCommand();
                sqlquery.CommandType = CommandType.Text;
                sqlquery = m_F8db.GetSqlStringCommand(sQueryApprove.ToString());
                // A timeout of 0 means no limit, so large companies can finish.
                sqlquery.CommandTimeout = 0;
                // Any SQL error, such as a missing company database, surfaces here as an exception
                // and goes to the catch below.
                m_F8db.ExecuteNonQuery(sqlquery);

            }
            catch (Exception ex)
            {
                // Failures are only logged, and only when bWriteLog is set. The caller always
                // continues with the next step.
                if (bWriteLog) FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "CorrectReferenceDate", ex.ToString()));
            }
        }

        
        /// <summary>
        /// Removes price book rows from the company's srate table in two commands that are sent one
        /// after the other, so the first delete is already done if the second command fails.
        /// </summary>
        private void CorrectPriceBookDate(string strF7CompanyCode)
        {
            try
            {


                // m_iF7AccountingDate is formatted straight into the SQL text, so it is compared
                // with Date_ as stored, without going through ConvertFocusDate.
                string strCompanyCode = QuoteF7DatabaseName("Focus5" + strF7CompanyCode);
                // Price book rates dated before the accounting date are removed first.
                string sQueryApprove = string.Format(@"
                delete from {0}..srate where Date_< {1}", strCompanyCode, m_iF7AccountingDate);
                DbCommand sqlquery = null;
                sqlquery = m_F8db.DbProviderFactory.CreateCommand();
                sqlquery.CommandType = CommandType.Text;
                sqlquery = m_F8db.GetSqlStringCommand(sQueryApprove.ToString());
                sqlquery.CommandTimeout = 0;
                m_F8db.ExecuteNonQuery(sqlquery);

                // Then rates whose converted date is past 20250101, or which start with asterisks,
                // are removed.
                sQueryApprove = string.Format(@"
                delete from {0}..srate where ({0}.dbo.ConvertFocusDate(Date_)like '****%'
									   or {0}.dbo.ConvertFocusDate(Date_)>'20250101')
									   ", strCompanyCode, m_iF7AccountingDate);
                // sqlquery is reassigned to a new command for the second statement, and the zero
                // timeout is set again because it belongs to the command object, not to the
                // database.
                sqlquery = m_F8db.DbProviderFactory.CreateCommand();
                sqlquery.CommandType = CommandType.Text;
                sqlquery = m_F8db.GetSqlStringCommand(sQueryApprove.ToString());
                sqlquery.CommandTimeout = 0;
                m_F8db.ExecuteNonQuery(sqlquery);

            }
            catch (Exception ex)
            {
                if (bWriteLog) FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "CorrectReferenceDate", ex.ToString()));
            }
        }

        /// <summary>
        /// Unlike most steps it runs on m_F7db and names the data table without a database prefix,
        /// so it acts on whichever database that connection opens. MigrateTransactionData copies
        /// TransactionID into iTransactionId, so this step must run first for the corrected values
        /// to be the ones copied.
        /// </summary>
        private void CorrectTransactionIds()
        {
            try
            {

                // Runs against the older database. First it renumbers duplicate or null
                // TransactionIDs, starting from the current maximum plus one in bodyid order. The
                // smallest bodyid in each duplicate group keeps its number. The final statement
                // then sets every TransactionID to BodyId anyway, so after this runs the ID always
                // equals BodyId.
                string sQueryApprove = string.Format(@"declare @Count int
															        set @Count=0
															        Select @Count=count(*) from data with (readuncommitted) where isnull(TransactionID,0)<=0
															        if (@Count>0)
															        begin
																    --Select @Count=@Count+count(TransactionID) from data where TransactionID is not null group by TransactionID having count(TransactionID)>1
															            declare @TransactionID int
																        set @TransactionID=0
																        Select @TransactionID=isnull(max(TransactionID),0)+1 from data  WHERE TransactionID IS NOT NULL
        																
																        if exists( Select BodyId, TransactionID, @TransactionID+ROW_NUMBER() OVER(ORDER BY bodyid asc) AS UpdatedTransactionID from data
																						        where (TransactionID in(Select TransactionID from data where TransactionID is not null group by TransactionID having count(TransactionID)>1)
																						        and bodyid not in(
																						        Select min(bodyid) from data
																						        where TransactionID in(Select TransactionID from data where TransactionID is not null group by TransactionID having count(TransactionID)>1)
																						        group by TransactionID) or TransactionID is null))
																        begin
																					        update data set TransactionID =CorrectedData.UpdatedTransactionID 
																					        from data MainTable
																					        inner join (
																					        Select BodyId, TransactionID, @TransactionID+ROW_NUMBER() OVER(ORDER BY bodyid asc) AS UpdatedTransactionID from data
																					        where (TransactionID in(Select TransactionID from data group by TransactionID having count(TransactionID)>1)
																					        and bodyid not in(
																					        Select min(bodyid) from data
																					        where TransactionID in(Select TransactionID from data group by TransactionID having count(TransactionID)>1)
																					        group by TransactionID) or TransactionID is null)) CorrectedData on MainTable.BodyId=CorrectedData.BodyId
																        end
															        end 
                                                    Update data set TransactionID= BodyId
                                                    ");
                // Example: with a largest TransactionID of 10, bodyids 5 and 7 both holding 3 and
                // bodyid 9 holding null, @TransactionID is 11, so bodyid 5 keeps 3, bodyid 7 gets
                // 12 and bodyid 9 gets 13. The renumbering block runs only when at least one
                // TransactionID is null or not above zero.
                DbCommand sqlquery = null;
                sqlquery = m_F7db.DbProviderFactory.CreateCommand();
                sqlquery.CommandType = CommandType.Text;
                sqlquery = m_F7db.GetSqlStringCommand(sQueryApprove.ToString());
                sqlquery.CommandTimeout = 0;
                m_F7db.ExecuteNonQuery(sqlquery);

            }
            catch (Exception ex)
            {
                if (bWriteLog) FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "CorrectTransactionIds", ex.ToString()));
            }
        }

        /// <summary>
        /// Runs on m_F7db against the unqualified data table, like CorrectTransactionIds, and has
        /// to finish before MigrateTransactionData copies Amount1 and Amount2 into the money
        /// columns mAmount1 and mAmount2.
        /// </summary>
        private void CorrectAmountInDataTable()
        {
            try
            {
                // Amounts beyond plus or minus 922337203685477 are replaced by OriginalAmount
                // carrying the sign of the old amount. That bound is the integer part of the SQL
                // money maximum, so these rows would not fit a money column. Example: Amount1 of
                // -1e18 with OriginalAmount 50 becomes -50.
                string sQueryApprove = string.Format(@"Update data set Amount1= OriginalAmount* sign(Amount1), Amount2= OriginalAmount* sign(Amount2)
                                                where Amount1>922337203685477  or Amount2>922337203685477 or Amount1<-922337203685477  or Amount2<-922337203685477");
                // Both amounts of a matched row are rewritten even when only one is out of range,
                // and sign(0) is 0. So Amount1 1e18, Amount2 0 and OriginalAmount 50 become 50 and
                // 0.
                DbCommand sqlquery = null;
                sqlquery = m_F7db.DbProviderFactory.CreateCommand();
                sqlquery.CommandType = CommandType.Text;
                sqlquery = m_F7db.GetSqlStringCommand(sQueryApprove.ToString());
                sqlquery.CommandTimeout = 0;
                m_F7db.ExecuteNonQuery(sqlquery);

            }
            catch (Exception ex)
            {
                if (bWriteLog) FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "CorrectAmountInDataTable", ex.ToString()));
            }
        }

        /// <summary>
        /// Copies every data row that has a matching header into tCore_Data_{iYearId}. Most flag
        /// and tag columns start at 0, iAuthStatus is always 1, and iFaTag and iInvTag are filled
        /// in later by MigrateTransactionTagsData.
        /// </summary>
        private void MigrateTransactionData(int iYearId, string strF7CompanyCode)
        {
            try
            {


                // iSerialNo numbers the rows of each HeaderOff from 0 in BodyId order, so bodies
                // 40, 41 and 45 of one header get 0, 1 and 2. iType is 0 for the first NoEntries
                // rows of a header, or for the first NoEntries*2 rows when the header VoucherType
                // masked with 0xff00 equals 3072. Later rows get 5 when flags has bit 0x10000 set
                // and 1 when it does not. Example: NoEntries 2 gives 0, 0, then 1 or 5 for the
                // third row.
                string strCompanyCode = QuoteF7DatabaseName("Focus5" + strF7CompanyCode);
                // Runs on the newer database and reads the older company database by name, so that
                // name is wrapped by QuoteF7DatabaseName. Rows with no match in CurrMap are
                // dropped by the inner join, so CurrMap must be filled before this runs.
                string sQueryApprove = string.Format(@"INSERT INTO tCore_Data_{0}(iBodyId,iHeaderId,iTransactionId,iSerialNo,iCode,
                                                             iBookNo,iFaTag,iInvTag,mAmount1,mAmount2,
					                                     mOriginalAmount,iDueDate,bSuspendUpdateStocks,bSuspendUpdateFA,bSuspendLinkSaved,
					                                     bSuspendBaseSaved,bSuspendReservation,bChecked,bSpecialMeaning,bBrs,
					                                     bPdc,bCOGS,bForexFlux,iType,iAuthStatus
					                                    ,bVoid,bFreeQty,bSuspendRef,bPnL,iInvSettingTag, mAmount3,bPDCDisc, iMainBodyId, iLocationId,bUpdateFA,iCurrencyId)
                                    select BodyId,HeaderOff,TransactionID, ROW_NUMBER() OVER (PARTITION BY HeaderOff ORDER BY BodyId) - 1 iSerialNo, Code iCode, 
                                           BookNo iBookNo, 0 iFaTag, 0 iInvTag, Amount1 mAmount1, Amount2 mAmount2,
	                                       OriginalAmount mOriginalAmount, 0 iDueDate, 0 bSuspendUpdateStocks, 0 bSuspendUpdateFA, 0 bSuspendLinkSaved,
	                                       0 bSuspendBaseSaved,0 bSuspendReservation,0 bChecked,0 bSpecialMeaning, 
                                           case when (d.VoucherType & 0xff00) NOT IN (5888,7168) then case when (d.flags & 0x2000) > 0 then 1 else 0 end else 0 end bBrs,
                                           case when (d.VoucherType & 0xff00) IN (5888, 7168) then case when (d.flags & 0x2000) > 0 then 1 else 0 end else 0 end bPdc, 
                                            0 bCOGS, 0 bForexFlux,case when case when (h.VoucherType& 0xff00)=3072 then NoEntries*2 else  NoEntries end >= ROW_NUMBER() OVER(PARTITION BY headerid ORDER BY bodyid asc) then 0 
                                            else case when (d.flags & 0x10000)>0 then 5 else 1 end
                                            end iType, 1 iAuthStatus, 
                                           0 bVoid, 0 bFreeQty,0 bSuspendRef,0 bPnL,0 iInvSettingTag, 0 mAmount3,0 bPDCDisc,0 iMainBodyId,0 iLocationId, (d.flags&0x400)/1024 bUpdateFA,CurrMap.Focus8Id iCurrencyId
                                    from {1}..data  d
									inner join {1}..header h on d.HeaderOff = h.HeaderId
                                inner join CurrMap on CurrMap.Focus7Id=Case when (d.flags/4&0x7f)>16 then 0 else (d.flags/4&0x7f) end", iYearId, strCompanyCode);
                // The 0x2000 bit of flags goes to bPdc when d.VoucherType masked with 0xff00 is
                // 5888 or 7168, and to bBrs otherwise, so at most one of the two is ever 1.
                // bUpdateFA is the 0x400 bit divided down to 0 or 1. The currency key is flags
                // divided by 4 and masked with 0x7f, and anything above 16 maps to 0: flags 12
                // gives 3, while flags 80 gives 20 and therefore 0.
                DbCommand sqlquery = null;
                sqlquery = m_F8db.DbProviderFactory.CreateCommand();
                sqlquery.CommandType = CommandType.Text;
                sqlquery = m_F8db.GetSqlStringCommand(sQueryApprove.ToString());
                sqlquery.CommandTimeout = 0;
                m_F8db.ExecuteNonQuery(sqlquery);

            }
            catch (Exception ex)
            {
                if (bWriteLog) FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "MigrateTransactionData", ex.ToString()));
            }
        }

        /// <summary>
        /// Copies the inventory part of each data row into tCore_Indta_{iYearId}. That part is the
        /// indta row matched on SalesOff, and the inner join leaves out data rows that have none.
        /// </summary>
        private void MigrateTransactionIndta(int iYearId, string strF7CompanyCode)
        {
            try
            {


                string strCompanyCode = QuoteF7DatabaseName("Focus5" + strF7CompanyCode);
                // The unit is found by its code. i.Unit selects one Units column of the product's
                // units row: 0 picks Units13, 1 picks Units0, 2 picks Units3, and so on up to 11,
                // which picks Units12. That text is matched to mCore_Units.sCode ignoring case and
                // accents. Both joins are left joins, so an unknown product or a Unit outside 0 to
                // 11 keeps the row, with a null iUnit.
                string sQueryApprove = string.Format(@"INSERT INTO tCore_Indta_{0}(iBodyId,iProduct,fQuantity,iUnit,mRate
                                                                ,mGross,mStockValue,fQuantityInBase,fAlternateQty,bIsSetName
							                                    ,bQCPending,bQCDone,iSetId,iQCStatus, iComboId, bBinConf)
                                    SELECT BodyId iBodyId, D.ProductCode iProduct, case when Quantity>1000000000 then 1000000000 else  Quantity end fQuantity, u.iMasterId iUnit, Rate mRate
                                          , case when Quantity>100000000 then 1000000000*Rate else  Gross end  mGross, case when Quantity>100000000 then 1000000000*Rate else  StockValue end   mStockValue, case when Qty2>1000000000 then 1000000000 else  Qty2 end  fQuantityInBase, 0 fAlternateQty, 0 bIsSetName
	                                      , 0 bQCPending, 0 bQCDone, 0 iSetId, 0 iQCStatus, 0 iComboId, 0 bBinConf
                                    FROM {1}..data D
                                    INNER JOIN {1}..indta I on I.SalesId = D.SalesOff
                                    Left JOIN {1}..units us on d.ProductCode = us.MasterId
									Left join mCore_Units  u on u.sCode collate Latin1_General_CI_AI = case i.Unit when 0 then  us.Units13 when 1 then us.Units0 when 2 then us.Units3 when 3 then us.Units4
									when 4 then us.Units5 when 5 then us.Units6 when 6 then us.Units7 when 7 then us.Units8 when 8 then us.Units9 when 9 then us.Units10
									when 10 then us.Units11 when 11 then us.Units12 end", iYearId, strCompanyCode);
                // Quantity and Qty2 above 1000000000 are stored as 1000000000. When Quantity is
                // above 100000000, mGross and mStockValue become 1000000000 times Rate instead of
                // the source values. Only positive values are capped.
                DbCommand sqlquery = null;
                sqlquery = m_F8db.DbProviderFactory.CreateCommand();
                sqlquery.CommandType = CommandType.Text;
                sqlquery = m_F8db.GetSqlStringCommand(sQueryApprove.ToString());
                sqlquery.CommandTimeout = 0;
                m_F8db.ExecuteNonQuery(sqlquery);

            }
            catch (Exception ex)
            {
                if (bWriteLog) FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "MigrateTransactionIndta", ex.ToString()));
            }
        }

        /// <summary>
        /// Copies body screen inputs and outputs into tCore_IndtaBodyScreenData_{iYearId} for data
        /// rows that have an indta row. The column count is read from the year's
        /// cCore_VoucherScreenFields table in m_F8db, so that table has to be filled first; if it
        /// holds no body fields, nothing is copied.
        /// </summary>
        private void MigrateBodyScreenData(int iYearId, string strF7CompanyCode)
        {
            try
            {
                
                
                string strCompanyCode = QuoteF7DatabaseName("Focus5" + strF7CompanyCode);

                //Check Max Screen Fields for Body Screen
                string sFieldCount = string.Format("select isnull(max(iColMap),0) from cCore_VoucherScreenFields_{0} where bFooter = 0", iYearId);
                // isnull turns an empty field list into 0, which the check below treats as nothing
                // to copy.
                int iMaxBodyScreenField = Convert.ToInt32(m_F8db.ExecuteScalar(CommandType.Text, sFieldCount));

                //Build Query for Body Screen Data
                string sQueryApprove = string.Format(@"insert into tCore_IndtaBodyScreenData_{0}(iBodyId", iYearId);
                string sSelect = "SELECT BodyId";

                // This check comes after the strings are built but before any command is sent, so
                // a zero count runs no SQL.
                if (iMaxBodyScreenField <= 0) return;

                // Body columns run from 0 to max-1, so a max iColMap of 3 copies Input0 to Input2.
                for (int i = 0; i < iMaxBodyScreenField; i++)
                {
                    // The target and source lists grow in step, so mInput{i} and mVal{i} always
                    // receive Input{i} and Output{i}. A count of 2 yields the target list
                    // (iBodyId,mInput0, mVal0,mInput1, mVal1).
                    sQueryApprove += string.Format(",mInput{0}, mVal{0}", i);
                    sSelect += string.Format(",Input{0}, Output{0}", i);
                }

                sQueryApprove += ")";
                // The same bracketed company name fills both table prefixes, and the finished text
                // is a single INSERT ... SELECT.
                sQueryApprove = string.Format(@"{0} {1} 
                        FROM {2}..data D
                        INNER JOIN {3}..indta I on I.SalesId = D.SalesOff", sQueryApprove, sSelect, strCompanyCode, strCompanyCode);

                DbCommand sqlquery = null;
                sqlquery = m_F8db.DbProviderFactory.CreateCommand();
                sqlquery.CommandType = CommandType.Text;
                sqlquery = m_F8db.GetSqlStringCommand(sQueryApprove);
                sqlquery.CommandTimeout = 0;
                m_F8db.ExecuteNonQuery(sqlquery);
            }
            catch (Exception ex)
            {
                if (bWriteLog) FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "MigrateBodyScreenData", ex.ToString()));
            }
        }

        /// <summary>
        /// Copies footer inputs, values and accounts from the company's header2 table into
        /// tCore_IndtaFooterScreenData_{iYearId}, one row for each header2 row, keyed by HeaderId.
        /// </summary>
        private void MigrateFooterScreenData(int iYearId, string strF7CompanyCode)
        {
            try
            {


                string strCompanyCode = QuoteF7DatabaseName("Focus5" + strF7CompanyCode);

                //Check Max Screen Fields for Footer Screen
                string sFieldCount = string.Format("select isnull(max(iColMap),-1) from cCore_VoucherScreenFields_{0} where bFooter = 1", iYearId);
                // Here isnull yields -1 when there are no footer fields, because 0 is a real
                // column index that the loop below copies.
                int iMaxFooterScreenField = Convert.ToInt32(m_F8db.ExecuteScalar(CommandType.Text, sFieldCount));

                //Build Query for Footer Screen Data
                string sQueryApprove = string.Format(@"insert into tCore_IndtaFooterScreenData_{0}(iHeaderId", iYearId);
                string sSelect = "SELECT HeaderId";

                if (iMaxFooterScreenField < 0) return;

                // Footer columns include the max index itself, unlike the body loop. A max of 3
                // copies columns 0 to 3.
                for (int i = 0; i < iMaxFooterScreenField + 1; i++)
                {
                    // Each index adds three target columns and three source columns in the same
                    // order. For example, index 0 maps HeaderColumns0, HeaderVals0 and
                    // HeaderAccts0 to mInput0, mVal0 and iAccount0.
                    sQueryApprove += string.Format(",mInput{0}, mVal{0}, iAccount{0}", i);
                    sSelect += string.Format(",HeaderColumns{0}, HeaderVals{0}, HeaderAccts{0}", i);
                }

                sQueryApprove += ")";
                sQueryApprove = string.Format(@"{0} {1} 
                        FROM {2}..header2", sQueryApprove, sSelect, strCompanyCode);

                DbCommand sqlquery = null;
                sqlquery = m_F8db.DbProviderFactory.CreateCommand();
                sqlquery.CommandType = CommandType.Text;
                sqlquery = m_F8db.GetSqlStringCommand(sQueryApprove);
                sqlquery.CommandTimeout = 0;
                m_F8db.ExecuteNonQuery(sqlquery);
            }
            catch (Exception ex)
            {
                if (bWriteLog) FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "MigrateFooterScreenData", ex.ToString()));
            }
        }

        /// <summary>
        /// Writes the foreign currency figures of each data row to tCore_Data_FX_{iYearId}. It uses
        /// the same CurrMap filter as MigrateTransactionData, so both tables receive the same set
        /// of bodies.
        /// </summary>
        private void MigrateTransactionData_FX(int iYearId, string strF7CompanyCode)
        {
            try
            {


                string strCompanyCode = QuoteF7DatabaseName("Focus5" + strF7CompanyCode);
                // A positive ExchgRate is stored as its reciprocal and a negative one as its
                // absolute value, so 4 becomes 0.25 and -4 becomes 4; a rate of 0 is stored as 0.
                // The FX amounts divide the amount, capped at 1000000000, by that stored rate, or
                // by 1 when ExchgRate is 0. So Amount1 100 at ExchgRate 4 gives 400. indta is a
                // left join, so rows with no inventory part still appear and get mOriginalGross 0.
                string sQueryApprove = string.Format(@"INSERT INTO tCore_Data_FX_{0}(iBodyId,fExchangeRate,mFXAmount1,mFxAmount2,mOriginalGross,
                                                                    iLocalCurrencyId,fLocalExchangeRate,fLocalAmount1,fLocalAmount2,fLocalGross,mFXAmount3,mLocalAmount3)
                                    SELECT D.BodyId iBodyId, case when D.ExchgRate>0 then (1/D.ExchgRate) else abs(D.ExchgRate) end fExchangeRate, 
                                    case when D.Amount1>1000000000 then 1000000000 else  D.Amount1 end /case when D.ExchgRate=0 then 1 else case when D.ExchgRate>0 then (1/D.ExchgRate) else abs(D.ExchgRate) end end  mFXAmount1,
                                    case when D.Amount2>1000000000 then 1000000000 else  D.Amount2 end/case when D.ExchgRate=0 then 1 else case when D.ExchgRate>0 then (1/D.ExchgRate) else abs(D.ExchgRate) end end  mFXAmount2, isnull(case when I.Gross>1000000000 then 1000000000 else  I.Gross end,0) mOriginalGross,
                                    0 iLocalCurrencyId, 0 fLocalExchangeRate, 0 fLocalAmount1, 0 fLocalAmount2, 0 fLocalGross,0 mFXAmount3,0 mLocalAmount3
                                    FROM {1}..data D
                                    left JOIN {1}..indta I on I.SalesId = D.SalesOff
                                    inner join CurrMap on CurrMap.Focus7Id=Case when (D.flags/4&0x7f)>16 then 0 else (D.flags/4&0x7f) end", iYearId, strCompanyCode);
                DbCommand sqlquery = null;
                sqlquery = m_F8db.DbProviderFactory.CreateCommand();
                sqlquery.CommandType = CommandType.Text;
                sqlquery = m_F8db.GetSqlStringCommand(sQueryApprove.ToString());
                sqlquery.CommandTimeout = 0;
                m_F8db.ExecuteNonQuery(sqlquery);

            }
            catch (Exception ex)
            {
                if (bWriteLog) FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "MigrateTransactionData_FX", ex.ToString()));
            }
        }

        /// <summary>
        /// Works on TagsMapping in m_F8db. MigrateTransactionTagsData reads the bFA and bInv flags
        /// set here, so this step has to run first. Neither update clears a flag, so running it
        /// again keeps the earlier marks.
        /// </summary>
        private void MigrateTransactionTagsMapping(int iYearId)
        {
            try
            {
                // Marks the mapped tag that the year's preferences use as the FA tag (field 0) and
                // as the Inventory tag (field 1).
                string sQueryApprove = string.Format(@"UPDATE TagsMapping set bFA = 1 
                                    FROM TagsMapping TM
                                    INNER JOIN cCore_PreferenceVal_{0} PV on PV.iValue = TM.iF8TagId AND PV.iFieldId = 0

                                    UPDATE TagsMapping set bInv = 1 
                                    FROM TagsMapping TM
                                    INNER JOIN cCore_PreferenceVal_{0} PV on PV.iValue = TM.iF8TagId AND PV.iFieldId = 1", iYearId);
                DbCommand sqlquery = null;
                sqlquery = m_F8db.DbProviderFactory.CreateCommand();
                sqlquery.CommandType = CommandType.Text;
                sqlquery = m_F8db.GetSqlStringCommand(sQueryApprove.ToString());
                sqlquery.CommandTimeout = 0;
                m_F8db.ExecuteNonQuery(sqlquery);

            }
            catch (Exception ex)
            {
                if (bWriteLog) FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "MigrateTransactionTagsMapping", ex.ToString()));
            }
        }

        /// <summary>
        /// For each voucher type whose data rows point at an extra header row, copies that extra
        /// table's columns from the company database into tCore_HeaderData{VoucherType}_{iYearId},
        /// one row for each distinct HeaderOff. The whole loop runs on the server in one batch, and
        /// #Header lives only for that batch's session.
        /// </summary>
        private void MigrateTransactionHeaderExtra(int iYearId, string strF7CompanyCode)
        {
            try
            {


                string strCompanyCode = QuoteF7DatabaseName("Focus5" + strF7CompanyCode);
                // The source table name is u followed by four hex digits of ExtraNo-1 plus 0x40.
                // ExtraNo 1 gives the text 0x0040; the substring from position 3 drops the 0x, so
                // the table is u0040. #Header numbers the voucher types from 1 through its
                // identity column, and @@rowcount after the insert sets how many times the loop
                // runs.
                string sQueryApprove = string.Format(@"declare @iRowCount int=0
                                                declare @iLoop int=1
                                                declare @VoucherType smallint=0
                                                declare @sTable varchar(20)=''

                                                Create Table #Header (Id int identity(1,1), VoucherType smallint, sTable varchar(20))
                                                insert into #Header (VoucherType , sTable )
                                                SELECT distinct vt.VoucherType,  'u'+substring(sys.fn_varbintohexstr( CONVERT(VARBINARY(2), (ExtraNo-1)+0x40) ), 3,4)  from {1}..Data d
                                                inner join {1}..vtypes vt on vt.VoucherType=d.VoucherType
                                                WHERE ExtraHeaderOff > 0 
                                                Set @iRowCount=@@rowcount
                                                declare @ColList varchar(max)=''
                                                declare @ColListF7 varchar(max)=''
                                                declare @Query varchar(max)
                                                while @iLoop <= @iRowCount
                                                begin   
	                                                    Select @VoucherType=VoucherType , @sTable=sTable from #Header where id=@iLoop
                                                        SET @ColList = ''
                                                        SET @ColListF7 = ''
	                                                    set @Query=''
		                                                SELECT @ColList = @ColList +','+ Case when lower(COLUMN_NAME) ='chequenoyh' then 'sChequeNo' else COLUMN_NAME end  FROM {1}.INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = @sTable AND LOWER(COLUMN_NAME) NOT IN ('extraid', 'imageyh') 
		                                                SELECT @ColListF7 = @ColListF7 +','+ COLUMN_NAME FROM {1}.INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = @sTable AND LOWER(COLUMN_NAME) NOT IN ('extraid', 'imageyh') 
		                                                SET @Query = 'select  distinct HeaderOff' + @ColListF7 + ' from {1}..Data INNER JOIN {1}..' + @sTable + ' ON {1}..' + @sTable + '.ExtraId = {1}..Data.ExtraHeaderOff where VoucherType='+ CAST(@VoucherType AS varchar (10)) 
	                                                    SET @Query = 'INSERT INTO tCore_HeaderData'+ CAST(@VoucherType AS varchar(10)) + '_{0}(iHeaderId ' + @ColList + ') ' + @Query
	                                                    print @Query
                                                        exec( @Query)
                                                        Set @iLoop=@iLoop+1
                                                end", iYearId, strCompanyCode);
                // Inside the loop both column lists leave out extraid and imageyh. chequenoyh is
                // written to sChequeNo in the target list but keeps its own name in the source
                // list, and each list begins with a comma so that it follows iHeaderId or
                // HeaderOff directly.
                DbCommand sqlquery = null;
                sqlquery = m_F8db.DbProviderFactory.CreateCommand();
                sqlquery.CommandType = CommandType.Text;
                sqlquery = m_F8db.GetSqlStringCommand(sQueryApprove.ToString());
                sqlquery.CommandTimeout = 0;
                m_F8db.ExecuteNonQuery(sqlquery);

            }
            catch (Exception ex)
            {
                if (bWriteLog)
                {
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "MigrateTransactionHeaderExtra", ex.ToString()));
                    // This error is also written to its own log file.
                    FConvert.LogFile("MigrateTransactionHeaderExtraLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "MigrateTransactionHeaderExtra", ex.ToString()));
                }
            }
        }

        /// <summary>
        /// Fills tag values from the company's Data table. First it updates the FA and inventory
        /// tag columns of rows that MigrateTransactionData has already written to
        /// tCore_Data_{iYearId}. Then it inserts one tCore_Data_Tags_{iYearId} row for each Data
        /// row, holding the other tags in use.
        /// </summary>
        private void MigrateTransactionTagsData(int iYearId, string strF7CompanyCode)
        {
            try
            {
                string strCompanyCode = QuoteF7DatabaseName("Focus5" + strF7CompanyCode);
                // A mapping's source column is Tags{iF7TagId-2}, so iF7TagId 3 reads Tags1. The FA
                // and inventory updates skip zero tag values, so those rows keep the 0 written by
                // MigrateTransactionData.
                string sQueryApprove = string.Format(@"declare @iFATagId int=0
                                                declare @iInvTagId int=0
                                                declare @Query varchar(max)=''

                                                Select Top 1 @iFATagId = iF7TagId-2 from TagsMapping where bFA=1
                                                Select Top 1 @iInvTagId = iF7TagId-2 from TagsMapping where bInv=1

                                                Set @Query='Update tCore_Data_{0} SET iFaTag = F7D.Tags'+cast(@iFATagId as varchar(10))+'
                                                from tCore_Data_{0} F8D
                                                inner join {1}..Data F7D on F8D.iBodyId=F7D.BodyId
                                                where F7D.Tags'+cast(@iFATagId as varchar(10))+'<>0'
                                                exec(@Query)

                                                Set @Query='Update tCore_Data_{0} SET iInvTag = F7D.Tags'+cast(@iInvTagId as varchar(10))+'
                                                from tCore_Data_{0} F8D
                                                inner join {1}..Data F7D on F8D.iBodyId=F7D.BodyId
                                                where F7D.Tags'+cast(@iInvTagId as varchar(10))+'<>0'
                                                exec(@Query)

                                                declare @iLoop int=1
                                                declare @iTagId int=0
                                                declare @iF8TagId int=0

                                                declare @bFlag bit=0
                                                declare @Col varchar(max)=''                                                
                                                declare @DataCol varchar(max)=''                                                

                                                while @iLoop<=8
                                                begin
	                                                Select @iTagId  = iF7TagId-2 , @bFlag= case when bFA =1 then 1 when bInv =1 then 1 else 0 end, @iF8TagId=iF8TagId  from TagsMapping where Id=@iLoop
	                                                if @bFlag=0
	                                                begin
                                                        DECLARE @SQLString NVARCHAR(500);  
		                                                DECLARE @ParmDefinition NVARCHAR(500);  
		                                                declare @iCount int=0
  
		                                                SET @SQLString = N'Select @iCount = count(*) from {1}..vtypes F7D where isnull(Tag'+ cast((@iTagId+1) as varchar(10))+',0)<>0';  
		                                                SET @ParmDefinition = N'@iCount int OUTPUT';  
		                                                print @SQLString
		                                                EXECUTE sp_executesql @SQLString, @ParmDefinition, @iCount=@iCount OUTPUT;  
		                                                if (@iCount>0)
		                                                begin
			                                                set @Col=@Col+', iTag'+ cast(@iF8TagId as varchar(10))
			                                                set @DataCol=@DataCol+', F7D.Tags'+ cast(@iTagId as varchar(10))
		                                                end
		                                                set @iCount=0	                                                
                                                    end
	                                                set @iLoop=@iLoop+1
                                                end
                                                    Set @Query='INSERT INTO tCore_Data_Tags_{0}(iBodyId'+@Col+')
		                                            Select BodyId '+ @DataCol +' From {1}..Data F7D'
                                                    print @Query
                                                    exec(@Query)
                                                ", iYearId, strCompanyCode);
                // The loop in the batch visits TagsMapping Ids 1 to 8 and skips those marked bFA
                // or bInv. It adds a tag only if some vtypes row has a nonzero Tag{iTagId+1}:
                // iF7TagId 4 checks vtypes.Tag3 and copies Data.Tags2 into iTag{iF8TagId}. If no
                // tag is chosen, the final insert copies BodyId alone.
                DbCommand sqlquery = null;
                sqlquery = m_F8db.DbProviderFactory.CreateCommand();
                sqlquery.CommandType = CommandType.Text;
                sqlquery = m_F8db.GetSqlStringCommand(sQueryApprove.ToString());
                sqlquery.CommandTimeout = 0;
                m_F8db.ExecuteNonQuery(sqlquery);
            }
            catch (Exception ex)
            {
                if (bWriteLog) FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "MigrateTransactionTagsData", ex.ToString()));
            }
        }
        #endregion
    }
}
