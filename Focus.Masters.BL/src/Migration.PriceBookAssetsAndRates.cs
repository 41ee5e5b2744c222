/*
 * Copies price books, fixed-asset change-value, disposal and transfer records, letters of credit
 * with their supporting documents, and exchange rates from the source database named by
 * m_sF7CompanyCode into the database behind m_F8db. Each copy is one T-SQL batch built with
 * string.Format and run by m_F8db.ExecuteNonQuery. Two helpers fill the mapping tables CurrMap and
 * TagsMapping. The letter-of-credit and exchange-rate batches join on CurrMap, so the currency
 * mappings must be inserted before those batches run. Every method catches its own exception, logs
 * it when bWriteLog is set, and hands the text back through the ref strErrorMsg instead of
 * throwing.
 */
using Microsoft.Practices.EnterpriseLibrary.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Focus.Common.DataStructs;
using System.IO;

namespace Focus.Masters.BL
{
    public partial class Migration
    {
        /// <summary>
        /// Builds buying and selling price books from the source srate table in one batch. A row
        /// with C = 0 goes to the buying tables and a row with C = 1 goes to the selling tables.
        /// strErrorMsg is written only on failure, so the caller has to clear it beforehand to tell
        /// success apart from an earlier error.
        /// </summary>
        public void MigratePriceBookData(ref string strErrorMsg)
        {
            try
            {
                // The batch first walks the buying dates and then the selling dates. For each
                // distinct Date_ it inserts one header and then all detail rows for that date.
                // Each date table's identity column starts at 1, and @@RowCount is read straight
                // after its insert, so the loop counter from 1 to the count visits every date
                // once, in ascending order.
                string strPriceBookQuery = string.Empty;
                // The header name is 'Buy_' or 'Sel_' followed by the converted date cast to
                // varchar(11). @@identity is read immediately after the header insert, so the
                // detail rows that follow point at that header. ROW_NUMBER numbers the details by
                // product: products 9, 3 and 7 on one date get sequence numbers 3, 1 and 2. A
                // product with no muCore_Product_Units row gets unit 0, null Vals become 0, and
                // rows with prod <= 0 are skipped. pty becomes the vendor tag for buying and the
                // account for selling.
                strPriceBookQuery = string.Format(
                    @"
                                    declare @iBPriceBookId int
                                    declare @iSPriceBookId int

                                    declare @BuyingPriceDateTable table ( id int identity, Date_ int)
                                    declare @SellingPriceDateTable table ( id int identity, Date_ int)
                                    declare @BuyingLoop int=1
                                    declare @SellingLoop int=1
                                    declare @BuyingCount int=0
                                    declare @SellingCount int=0
                                    declare @Date_ int

                                    insert into @BuyingPriceDateTable(Date_)
                                    select  distinct Date_ from {0}..srate where C =0  order by Date_
                                    Set @BuyingCount=@@RowCount

                                    while @BuyingLoop<=@BuyingCount
                                    begin
                                    Select @Date_=Date_ from  @BuyingPriceDateTable where id=@BuyingLoop

	                                    INSERT INTO mCore_BuyingPriceBookHeader(sPriceBookName, bActive, iLocationId, bEditedFrom, iCustomizeDisplay, iCreatedDate, iModifiedDate, bMarkDeleted, iSyncReceivedDate, iEditingLocation)
	                                    Select 'Buy_'+ cast(dbo.IntToDate(dbo.DateToInt( {0}.dbo.ConvertFocusDate(@Date_))) as varchar(11)) sPriceBookName, 1 bActive, 0 iLocationId, 0 bEditedFrom, 0 iCustomizeDisplay, dbo.fCore_DateTimeToInt(dbo.fCore_GetDate()) iCreatedDate, 
	                                    dbo.fCore_DateTimeToInt(dbo.fCore_GetDate())iModifiedDate, 0 bMarkDeleted, 0 iSyncReceivedDate, 0 iEditingLocation 
	                                    Set @iBPriceBookId=@@identity

	                                    INSERT INTO mCore_BuyingPriceBookDetails (iSequenceNumber, iPriceBookId, iProductId, iVendorTagId, iTagId, iCurrency, iStartDate, iEndDate, 
	                                    fMinQty, fMaxQty, iUnit, fVal0, fVal1, fVal2, fVal3, fVal4, fVal5, fVal6, fVal7, fVal8, fVal9, fVal10, 
	                                    fVal11, fVal12, fVal13, iLocationId, bEditedFrom, iCreatedDate, iModifiedDate, bMarkDeleted, iSyncReceivedDate, iEditingLocation, iCreatedBy, 
	                                    iModifiedBy)
	                                    Select ROW_NUMBER() OVER(ORDER BY prod asc) iSequenceNumber, @iBPriceBookId iPriceBookId, prod iProductId, pty iVendorTagId, 0 iTagId, 
	                                    0 iCurrency, dbo.DateToInt( {0}.dbo.ConvertFocusDate(Date_)) iStartDate, 0 iEndDate, 
	                                    0 fMinQty, 0 fMaxQty, isnull(muCore_Product_Units.iDefaultBaseUnit,0) iUnit, isnull(Vals0,0) fVal0,isnull(Vals1,0) fVal1,isnull(Vals2,0) fVal2,isnull(Vals3,0) fVal3,isnull(Vals4,0) Vals4 ,isnull(Vals5,0) fVal5, 
	                                    isnull(Vals6,0) fVal6,isnull(Vals7,0) fVal7,isnull(Vals8,0) fVal8,isnull(Vals9,0) fVal9,isnull(Vals10,0) fVal10, 
	                                    isnull(Vals11,0) fVal11, isnull(Vals12,0) fVal12,isnull(Vals13,0) fVal13,0  iLocationId, 0 bEditedFrom,dbo.fCore_DateTimeToInt(dbo.fCore_GetDate()) iCreatedDate,
	                                    dbo.fCore_DateTimeToInt(dbo.fCore_GetDate()) iModifiedDate, 0 bMarkDeleted, 0 iSyncReceivedDate, 0 iEditingLocation, 1 iCreatedBy, 
	                                    1 iModifiedBy
	                                    from  {0}..srate Rate
	                                    left join muCore_Product_Units on Rate.prod=muCore_Product_Units.iMasterId
	                                    where c=0 and prod>0 and Date_=@Date_
	                                    Set @BuyingLoop=@BuyingLoop+1
                                    end

                                    insert into @SellingPriceDateTable(Date_)
                                    select  distinct Date_ from {0}..srate where C =1  order by Date_
                                    Set @SellingCount=@@RowCount

                                    while @SellingLoop<=@SellingCount
                                    begin
                                        Select @Date_=Date_ from  @SellingPriceDateTable where id=@SellingLoop

                                        INSERT INTO mCore_SellingPriceBookHeader(sPriceBookName, bActive, iLocationId, bEditedFrom, iCustomizeDisplay, iCreatedDate, iModifiedDate, bMarkDeleted, iSyncReceivedDate, iEditingLocation)
                                        Select 'Sel_'+ cast(dbo.IntToDate(dbo.DateToInt( {0}.dbo.ConvertFocusDate(@Date_))) as varchar(11)) sPriceBookName, 1 bActive, 0 iLocationId, 0 bEditedFrom, 0 iCustomizeDisplay, dbo.fCore_DateTimeToInt(dbo.fCore_GetDate()) iCreatedDate, 
                                        dbo.fCore_DateTimeToInt(dbo.fCore_GetDate())iModifiedDate, 0 bMarkDeleted, 0 iSyncReceivedDate, 0 iEditingLocation 
                                        Set @iSPriceBookId=@@identity

                                        INSERT INTO mCore_SellingPriceBookDetails (iSequenceNumber, iPriceBookId, iProductId, iAccountId, iTagId, iCurrency, iStartDate, iEndDate, 
                                        fMinQty, fMaxQty, iUnit, fVal0, fVal1, fVal2, fVal3, fVal4, fVal5, fVal6, fVal7, fVal8, fVal9, fVal10, 
                                        fVal11, fVal12, fVal13, iLocationId, bEditedFrom, iCreatedDate, iModifiedDate, bMarkDeleted, iSyncReceivedDate, iEditingLocation, iCreatedBy, 
                                        iModifiedBy)
                                        Select ROW_NUMBER() OVER(ORDER BY prod asc) iSequenceNumber, @iSPriceBookId iPriceBookId, prod iProductId, pty iAccountId, 0 iTagId, 
	                                    0 iCurrency, dbo.DateToInt( {0}.dbo.ConvertFocusDate(Date_)) iStartDate, 0 iEndDate, 
	                                    0 fMinQty, 0 fMaxQty, isnull(muCore_Product_Units.iDefaultBaseUnit,0) iUnit, isnull(Vals0,0) fVal0,isnull(Vals1,0) fVal1,isnull(Vals2,0) fVal2,isnull(Vals3,0) fVal3,isnull(Vals4,0) Vals4 ,isnull(Vals5,0) fVal5, 
	                                    isnull(Vals6,0) fVal6,isnull(Vals7,0) fVal7,isnull(Vals8,0) fVal8,isnull(Vals9,0) fVal9,isnull(Vals10,0) fVal10, 
	                                    isnull(Vals11,0) fVal11, isnull(Vals12,0) fVal12,isnull(Vals13,0) fVal13,0  iLocationId, 0 bEditedFrom,dbo.fCore_DateTimeToInt(dbo.fCore_GetDate()) iCreatedDate,
	                                    dbo.fCore_DateTimeToInt(dbo.fCore_GetDate()) iModifiedDate, 0 bMarkDeleted, 0 iSyncReceivedDate, 0 iEditingLocation, 1 iCreatedBy, 
	                                    1 iModifiedBy
	                                    from  {0}..srate Rate
                                        left join muCore_Product_Units on Rate.prod=muCore_Product_Units.iMasterId
                                        where c=1 and prod>0 and Date_=@Date_
	                                    Set @SellingLoop=@SellingLoop+1
                                    end", m_sF7CompanyCode);
                System.Data.Common.DbCommand dbCommandPriceBook = null;
                dbCommandPriceBook = m_F8db.DbProviderFactory.CreateCommand();
                dbCommandPriceBook.CommandType = System.Data.CommandType.Text;
                dbCommandPriceBook = m_F8db.GetSqlStringCommand(strPriceBookQuery.ToString());
                // A timeout of 0 lets the batch run without a time limit. The loops issue two
                // inserts for every distinct date, so a long rate history can take a long time.
                dbCommandPriceBook.CommandTimeout = 0;
                // The affected-row count is not used. Success means only that no exception reached
                // this method.
                m_F8db.ExecuteNonQuery(dbCommandPriceBook);
            }
            catch (Exception es)
            {
                // The message is always stored in strErrorMsg, but it is written to
                // MigrationLog.txt only when bWriteLog is set.
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "MigratePriceBookData", es.ToString()));
                strErrorMsg = es.ToString();
            }
        }

        /// <summary>
        /// Copies the source addvl rows into the change-value header table for the year in
        /// m_iYearId, using one INSERT ... SELECT.
        /// </summary>
        public void MigrateChangeAssetValueData(ref string strErrorMsg)
        {
            try
            {
                string strChangeAssetValueQuery = string.Empty;

                // {0} is the year suffix of the target table and {1} is the source database.
                // bAddRemoved is derived from the sign of BookValue: -500 gives 1, while 0 or 250
                // gives 0. Both dates go through the source ConvertFocusDate and then DateToInt.
                // Service and other charges, location, status, account and transaction fields are
                // all set to 0.
                strChangeAssetValueQuery = string.Format(@"
                            insert into mFixA_AssetChgValHeader_{0} (
                            sVoucherNo, iChgValDate, iAssetId, sNarration, dBookValue, dChgValue, dServiceChg, dOtherChg, iCommencementdate, bAddComponent, 
                            bAddRemoved, iLocationId, iEditingLocation, iCreatedDate, iModifiedDate, bEditedFrom, iSyncReceivedDate, iStatus, iAccountId, iTransactionId) 
                            select  Vno sVoucherNo,dbo.DateToInt({1}.dbo.ConvertFocusDate(Date_)) iChgValDate, AssetCode iAssetID,Remarks sNarration, BookValue dBookValue, AddValue dChgValue, 0 dServiceChg, 
                            0 dOtherChg,dbo.DateToInt({1}.dbo.ConvertFocusDate(CommenceDate))  iCommencementdate, 0 bAddComponent, case when BookValue < 0 then 1 else 0 end bAddRemoved,0 iLocationId,0 iEditingLocation,
                            dbo.fCore_DateTimeToInt(dbo.fCore_GetDate())  iCreatedDate,dbo.fCore_DateTimeToInt(dbo.fCore_GetDate())  iModifiedDate,0 bEditedFrom,0 iSyncReceivedDate,0 iStatus,0 iAccountId,0 iTransactionId
                            from {1}..addvl", m_iYearId, m_sF7CompanyCode);

                System.Data.Common.DbCommand dbCommandChangeAssetValue = null;
                dbCommandChangeAssetValue = m_F8db.DbProviderFactory.CreateCommand();
                dbCommandChangeAssetValue.CommandType = System.Data.CommandType.Text;
                dbCommandChangeAssetValue = m_F8db.GetSqlStringCommand(strChangeAssetValueQuery.ToString());
                dbCommandChangeAssetValue.CommandTimeout = 0;
                // The whole copy is one statement, so a failure leaves strErrorMsg set and no rows
                // from this batch.
                m_F8db.ExecuteNonQuery(dbCommandChangeAssetValue);
            }
            catch (Exception es)
            {
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "MigrateChangeAssetValueData", es.ToString()));
                strErrorMsg = es.ToString();
            }
        }

        /// <summary>
        /// Migrates letters of credit in three stages: it reads the supporting-document list,
        /// inserts the LC rows and document rows, and then loads each document's file bytes from
        /// disk into its row.
        /// </summary>
        public void MigrateLCData(ref string strErrorMsg)
        {
            try
            {

                System.Data.Common.DbCommand dbCommandLC = null; string strLCQuery = string.Empty;
                // The document list is read before the inserts so that the file loop later knows
                // which LC id and file name to update.
                strLCQuery = string.Format(@" Select iLCId,strDocuments from {0}..TblLCSupportingDocuments;", m_sF7CompanyCode);
                dbCommandLC = m_F8db.DbProviderFactory.CreateCommand();
                dbCommandLC.CommandType = System.Data.CommandType.Text;
                dbCommandLC = m_F8db.GetSqlStringCommand(strLCQuery.ToString());
                dbCommandLC.CommandTimeout = 0;
                IDataReader idr = m_F8db.ExecuteReader(dbCommandLC);
                List<IdNamePair> fileName = new List<IdNamePair>();
                while (idr.Read())
                {
                    // Each pair holds the source LC id and the stored document name. The name is
                    // used both as a file name under m_sPath and as the match key in the update.
                    fileName.Add(new IdNamePair() { ID = Convert.ToInt32(idr["iLCId"]), Name = Convert.ToString(idr["strDocuments"]) });
                }
                // The reader is closed before the same connection object is used for the insert
                // batch.
                idr.Close();

                // IDENTITY_INSERT keeps each source iLCId as iLetterOfCreditId, so the
                // supporting-document rows, which are copied with their source iLCId, and the
                // later per-file updates refer to the same LC. The +1 on bLCType, bCreditLimitType
                // and bRevolvingType shifts the source values up by one: 0 becomes 1. An LC whose
                // currency index has no CurrMap row is dropped by the inner join. Document rows
                // are inserted without file data.
                strLCQuery = string.Format(@"SET IDENTITY_INSERT mCore_LetterOfCredit ON
                                            insert into mCore_LetterOfCredit(
                                                        iLetterOfCreditId,sVoucherNo,iDate,sLCNumber,sLCDescription,iTransactionType,iAccountId,iIssueingBankId,iReceivingBankId,iDateOfIssue,
                                                        iExpiryDate,iLCTypeId,mLCValue,iCurrencyId,mExchangeRate,iCreditLimitTypeId,iRevolvingTypeId,iStatusID ) 
                                            select      iLCId,strVoucherNo,dbo.DateToInt({0}.dbo.ConvertFocusDate(iDate)),strLCNumber,strLCDescription,bTransactionType,iIssue_Receive,
                                                        iBank1,iBank2,dbo.DateToInt({0}.dbo.ConvertFocusDate(iIssueReceiveDate)),dbo.DateToInt({0}.dbo.ConvertFocusDate(iExpiry)),bLCType+1,dLCValue,CurrMap.Focus8Id,
                                                        dExchangeRate,bCreditLimitType+1,bRevolvingType+1,iStatus
                                            from {0}..TblLC T
											inner join CurrMap on T.iCurrencyIndex= CurrMap.Focus7Id; 
                                           SET IDENTITY_INSERT mCore_LetterOfCredit OFF
                                           
                                             insert into mCore_LCSupportingDocument(
                                                         iLetterOfCreditId,sDocumentName,sDescription )
                                             Select iLCId,strDocuments,strDescription  from {0}..TblLCSupportingDocuments
                                             ", m_sF7CompanyCode);
                dbCommandLC = m_F8db.GetSqlStringCommand(strLCQuery.ToString());
                dbCommandLC.CommandTimeout = 0;
                // count is the row count that ExecuteNonQuery reports for the whole batch. Only
                // its being above zero is used below.
                int count = m_F8db.ExecuteNonQuery(dbCommandLC);

                // The files are loaded only when the insert batch reported affected rows.
                // Otherwise the document rows, if any exist, keep no file data.
                if (count > 0)
                {
                    for (int i = 0; i < fileName.Count; i++)
                    {
                        // The path is plain string concatenation, so m_sPath must already end with
                        // a directory separator. A missing file throws, which jumps to the catch
                        // and leaves the remaining documents unloaded.
                        System.IO.FileStream fs = System.IO.File.OpenRead(m_sPath + fileName[i].Name);
                        // The buffer is sized to the full file length, so the whole file is read
                        // into memory at once.
                        byte[] image = new byte[fs.Length];
                        //Read block of bytes from stream non into the byte array
                        fs.Read(image, 0, image.Length);
                        fs.Close();

                        // The update matches on both the LC id and the document name, so an LC
                        // with several documents updates each row separately. The bytes and the
                        // name are passed as parameters rather than formatted into the text.
                        strLCQuery = string.Format(@" Update mCore_LCSupportingDocument Set biDocumentData = @Image where iLetterOfCreditId = {1} and sDocumentName = @DocumentName;
                                           ;", m_sF7CompanyCode, fileName[i].ID);
                        dbCommandLC = m_F8db.GetSqlStringCommand(strLCQuery.ToString());
                        m_F8db.AddInParameter(dbCommandLC, "@Image", DbType.Binary, image);
                        m_F8db.AddInParameter(dbCommandLC, "@DocumentName", DbType.String, fileName[i].Name);

                        dbCommandLC.CommandTimeout = 0;
                        int count1 = m_F8db.ExecuteNonQuery(dbCommandLC);
                        // A zero update count is logged whether or not bWriteLog is set, and the
                        // loop goes on to the next file.
                        if (!(count1 > 0))
                        {
                            FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "MigrateLCData", "error while update supporting document"));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception here, including a file-read error, ends the whole method, and the
                // rows already inserted are left in place.
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "MigrateLCData", ex.ToString()));
                strErrorMsg = ex.ToString();
            }
        }

        /// <summary>
        /// Copies the source adspl disposal rows into the disposal header table for the year in
        /// m_iYearId, attaching a transaction id found through the source voucher number.
        /// </summary>
        public void MigrateAssetDisposalData(ref string strErrorMsg)
        {
            try
            {
                string strAssetDisposalQuery = string.Empty;
                // The left join to data can return several rows for one voucher. The GROUP BY over
                // the adspl columns folds them back into one disposal, and Min keeps the smallest
                // id. For example, data ids 41 and 42 on one voucher give 41, and a voucher with
                // no data row gives null. The narration is empty and the sales account, add,
                // reduce and after-depreciation values are all 0.
                strAssetDisposalQuery = string.Format(@"
                            INSERT INTO mFixA_AssetDisposalHeader_{0}
                            (sVoucherNo, iDisposalDate, iAssetId, sNarration, iSalesAccount, dPurPrice, dAddValue, dReduceValue, dDepreciation, dValAfterDep, dTotValSold, iQtySold, iTransactionId, 
                            iLocationId, iEditingLocation, iCreatedDate, iModifiedDate, bEditedFrom, iSyncReceivedDate, iStatus)                            
                            select adspl.DisposalNo sVoucherNo, dbo.DateToInt({1}.dbo.ConvertFocusDate(adspl.Date_)) iDisposalDate,adspl.AssetCode iAssetID,'' sNarration,
                            0 iSalesAccount,adspl.PurchasePrice dPurPrice, 0 dAddValue, 0 dReduceValue, adspl.AccDepre dDepreciation, 0 dValAfterDep, adspl.ValueSold dTotValSold,
                            adspl.QtySold iQtySold,Min(data.TransactionID) iTransactionId, 0 iLocationId,0 iEditingLocation,dbo.fCore_DateTimeToInt(dbo.fCore_GetDate()) iCreatedDate, dbo.fCore_DateTimeToInt(dbo.fCore_GetDate()) iModifiedDate,
                            0 bEditedFrom,0 iSyncReceivedDate,0 iStatus
                            from {1}..adspl adspl
                            left join {1}..data  data on data.VoucherNo = adspl.VoucherNo
                            group by adspl.AccDepre, adspl.AssetCode, adspl.Customer,adspl.Date_, adspl.DisposalNo , adspl.PurchasePrice,adspl.QtySold, adspl.SalesAccount, 
                            adspl.ValueSold,adspl.VoucherNo ", m_iYearId, m_sF7CompanyCode);
                System.Data.Common.DbCommand dbCommandAssetDisposal = null;
                dbCommandAssetDisposal = m_F8db.DbProviderFactory.CreateCommand();
                dbCommandAssetDisposal.CommandType = System.Data.CommandType.Text;
                dbCommandAssetDisposal = m_F8db.GetSqlStringCommand(strAssetDisposalQuery.ToString());
                dbCommandAssetDisposal.CommandTimeout = 0;
                // The row count is not used. Only an exception marks failure.
                m_F8db.ExecuteNonQuery(dbCommandAssetDisposal);
            }
            catch (Exception es)
            {
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "MigrateAssetDisposalData", es.ToString()));
                strErrorMsg = es.ToString();
            }
        }

        /// <summary>
        /// Copies the source atrfr asset transfers into the transfer table for the year in
        /// m_iYearId with one INSERT ... SELECT.
        /// </summary>
        public void MigrateAssetTransferData(ref string strErrorMsg)
        {
            try
            {
                string strAssetTransferQuery = string.Empty;
                // FromLocation and ToLocation fill only the first from/to tag pair. The second and
                // third pairs, the allotment fields, the commencement-date change and the
                // transaction id are all set to 0. The date is converted with ConvertFocusDate and
                // then DateToInt.
                strAssetTransferQuery = string.Format(@"
                            INSERT INTO mFixA_AssetTransfer_{0}
                            (sVoucherNo, iTransferDate, iQuantity, dValue, iAssetId, iFromFATag1, iToFATag1, iFromFATag2, iToFATag2, iFromFATag3, 
                            iToFATag3, iFAllotedTo, iTAllotedTo, bChangeCommDt, iNewCommDate, iTransactionId, iLocationId, iEditingLocation, iCreatedDate,
                            iModifiedDate, bEditedFrom, iSyncReceivedDate, iStatus)
                            select TransferNo sVoucherNo, dbo.DateToInt({1}.dbo.ConvertFocusDate(Date_)) iTransferDate,Quantity iQuantity,Value dValue, AssetCode iAssetId,FromLocation iFromFATag1, ToLocation iToFATag1, 
                            0 iFromFATag2,0 iToFATag2,0 iFromFATag3, 0 iToFATag3, 0 iFAllotedTo, 0 iTAllotedTo,0 bChangeCommDt,0 iNewCommDate,0 iTransactionId,0 iLocationId,0 iEditingLocation, 
                            dbo.fCore_DateTimeToInt(dbo.fCore_GetDate()) iCreatedDate, dbo.fCore_DateTimeToInt(dbo.fCore_GetDate()) iModifiedDate, 0 bEditedFrom, 0 iSyncReceivedDate, 0 iStatus 
                            from {1}..atrfr", m_iYearId, m_sF7CompanyCode);

                System.Data.Common.DbCommand dbCommandAssetTransfer = null;
                dbCommandAssetTransfer = m_F8db.DbProviderFactory.CreateCommand();
                dbCommandAssetTransfer.CommandType = System.Data.CommandType.Text;
                dbCommandAssetTransfer = m_F8db.GetSqlStringCommand(strAssetTransferQuery.ToString());
                dbCommandAssetTransfer.CommandTimeout = 0;
                m_F8db.ExecuteNonQuery(dbCommandAssetTransfer);
            }
            catch (Exception es)
            {
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "MigrateAssetTransferData", es.ToString()));
                strErrorMsg = es.ToString();
            }
        }

        /// <summary>
        /// Builds exchange-rate headers and definitions from the source Curnc table, with one
        /// header for each date on which currency 0 has a row.
        /// </summary>
        public void MigrateExchangeRateData(ref string strErrorMsg)
        {
            try
            {
                string strExchangeRateQuery = string.Empty;
                // The whole batch is skipped once mCore_ExchangeRate holds any row, so running it
                // again adds nothing. @iCurrencyId is the target currency mapped from index 0. For
                // each date, the header's base currency comes from the index-0 row, and each other
                // currency's definition is built from its Value. A Value of 2.5 is stored as 2.5
                // and defined as that currency itself. A Value of -4 is stored as 1/4 = 0.25 and
                // defined as the index-0 currency.
                strExchangeRateQuery = string.Format(@"
                                    if not exists(Select * from mCore_ExchangeRate)
                                        begin
                                            declare @CurrDates table (id int identity (1,1),Dt int)
                                            declare @Dt int
                                            declare @CurrLoop int=1
                                            declare @CurrRowCount int

                                            declare @iExchangeRateId int
                                            declare @iCurrencyId int
                                            insert into @CurrDates(Dt)
                                            Select distinct Dt from {0}..Curnc c
                                            where Currency=0
                                            set @CurrRowCount=@@rowcount
                                            Select @iCurrencyId=CurrMap.Focus8Id
                                            from CurrMap
                                            where Focus7Id=0

                                            while @CurrLoop<=@CurrRowCount
                                            begin
	                                            Select @Dt =Dt  from @CurrDates where id=@CurrLoop
	                                            insert into mCore_ExchangeRate (iBaseCurrencyId,iEffectiveDate,iCreatedDate,iModifiedDate,bIsDeleted,bEditedFrom,iLocationId,iSyncReceivedDate,iEditingLocation)
	                                            Select CurrMap.Focus8Id, dbo.fCore_DateTimeToInt({0}.dbo.ConvertFocusDate(Dt)) ,dbo.fCore_DateTimeToInt(dbo.fCore_GetDate()),dbo.fCore_DateTimeToInt(dbo.fCore_GetDate()),0,0,0,0,0
	                                            from {0}..Curnc c
	                                            inner join CurrMap on c.Currency= CurrMap.Focus7Id
	                                            where Currency=0 and Dt =@Dt 
	                                            set @iExchangeRateId=@@identity


	                                            insert into mCore_ExchangeRateDefinition(iExchangeRateId,iCurrencyNameId,iDefinedAs,fRate)
	                                            Select @iExchangeRateId,CurrMap.Focus8Id,case when Value <0 then  @iCurrencyId else  CurrMap.Focus8Id end,case when Value >0 then Value else 1/abs(Value) end  from {0}..Curnc c
	                                            inner join CurrMap on c.Currency= CurrMap.Focus7Id
                                                where Currency<>0 and Dt =@Dt

	                                            Set @CurrLoop=@CurrLoop+1
                                            end
                                        end", m_sF7CompanyCode);
                System.Data.Common.DbCommand dbCommandExchangeRate = null;
                dbCommandExchangeRate = m_F8db.DbProviderFactory.CreateCommand();
                dbCommandExchangeRate.CommandType = System.Data.CommandType.Text;
                dbCommandExchangeRate = m_F8db.GetSqlStringCommand(strExchangeRateQuery.ToString());
                dbCommandExchangeRate.CommandTimeout = 0;
                // As in the other copies, nothing is inserted when the guard finds existing rates,
                // and the caller sees the same result as a successful copy.
                m_F8db.ExecuteNonQuery(dbCommandExchangeRate);
            }
            catch (Exception es)
            {
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "MigrateExchangeRateData", es.ToString()));
                strErrorMsg = es.ToString();
            }
        }

        /// <summary>
        /// Builds exchange rates in the same header-and-definition form, but reads the source data
        /// table and takes each row's currency index from its flags column instead of from Curnc.
        /// </summary>
        public void MigrateExchangeRateFromDataTable(ref string strErrorMsg)
        {
            try
            {
                string strExchangeRateQuery = string.Empty;
                // The index is (flags / 4) & 0x7f, with any result above 16 treated as 0. flags 12
                // gives 3, while flags 80 gives 20, which is read as 0. Dates come from rows with
                // a nonzero index, and the header comes from index-0 rows on that date.
                // Definitions are inserted only when @iExchangeRateId is non-null and nonzero.
                // Each uses the largest ExchgRate per mapped currency on that date, with the same
                // sign rule as MigrateExchangeRateData. The batch is skipped when rates already
                // exist.
                strExchangeRateQuery = string.Format(@"
                                    if not exists(Select * from mCore_ExchangeRate)
                                        begin
                                    
                                            declare @CurrDates table (id int identity (1,1),Dt int)
                                            declare @Dt int
                                            declare @CurrLoop int=1
                                            declare @CurrRowCount int

                                            declare @iExchangeRateId int
                                            declare @iCurrencyId int
                                            insert into @CurrDates(Dt)
                                            Select distinct Date_ from {0}..data c
                                            where Case when (c.flags/4&0x7f)>16 then 0 else (c.flags/4&0x7f) end <>0 
                                            set @CurrRowCount=@@rowcount
                                            Select @iCurrencyId=CurrMap.Focus8Id
                                            from CurrMap
                                            where Focus7Id=0

                                            while @CurrLoop<=@CurrRowCount
                                            begin
	                                            Select @Dt =Dt  from @CurrDates where id=@CurrLoop
	                                            insert into mCore_ExchangeRate (iBaseCurrencyId,iEffectiveDate,iCreatedDate,iModifiedDate,bIsDeleted,bEditedFrom,iLocationId,iSyncReceivedDate,iEditingLocation)
	                                            Select distinct CurrMap.Focus8Id, dbo.fCore_DateTimeToInt({0}.dbo.ConvertFocusDate(Date_)) ,dbo.fCore_DateTimeToInt(dbo.fCore_GetDate()),dbo.fCore_DateTimeToInt(dbo.fCore_GetDate()),0,0,0,0,0
	                                            FROM {0}..data D
		                                        left JOIN {0}..indta I on I.SalesId = D.SalesOff
				                                inner join CurrMap on CurrMap.Focus7Id=Case when (D.flags/4&0x7f)>16 then 0 else (D.flags/4&0x7f) end where CurrMap.Focus7Id=0 and Date_ =@Dt 
	                                            set @iExchangeRateId=@@identity

											    if (isnull(@iExchangeRateId,0)<>0)
											    begin
												    insert into mCore_ExchangeRateDefinition(iExchangeRateId,iCurrencyNameId,iDefinedAs,fRate)
												    Select @iExchangeRateId,r.Focus8Id,case when r.ExchgRate <0 then @iCurrencyId  else  r.Focus8Id end,case when r.ExchgRate >0 then r.ExchgRate else 1/abs(r.ExchgRate) end  from (Select CurrMap.Focus8Id,max(c.ExchgRate) ExchgRate from {0}..Data c
												    inner join CurrMap on Case when (c.flags/4&0x7f)>16 then 0 else (c.flags/4&0x7f) end= CurrMap.Focus7Id
												    where Case when (c.flags/4&0x7f)>16 then 0 else (c.flags/4&0x7f) end<>0 and Date_ =@Dt group by CurrMap.Focus8Id) r
											    end
	                                            Set @CurrLoop=@CurrLoop+1
                                            end
                                        end", m_sF7CompanyCode);
                System.Data.Common.DbCommand dbCommandExchangeRate = null;
                dbCommandExchangeRate = m_F8db.DbProviderFactory.CreateCommand();
                dbCommandExchangeRate.CommandType = System.Data.CommandType.Text;
                dbCommandExchangeRate = m_F8db.GetSqlStringCommand(strExchangeRateQuery.ToString());
                dbCommandExchangeRate.CommandTimeout = 0;
                // The same empty-table guard applies here, so only the first of the two
                // exchange-rate methods to run on an empty table inserts rates.
                m_F8db.ExecuteNonQuery(dbCommandExchangeRate);
            }
            catch (Exception es)
            {
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "MigrateExchangeRateData", es.ToString()));
                strErrorMsg = es.ToString();
            }
        }

        /// <summary>
        /// Fills CurrMap with pairs of array position and target currency id, which the LC and
        /// exchange-rate batches join on. The position i is the source currency index.
        /// </summary>
        public void InsertCurrencyIntoTempTable(string[] arrCurrencyName, ref string strErrorMsg)
        {
            try
            {
                System.Data.Common.DbCommand dbCommand = null;
                string strQuery = string.Empty;
                for (int i = 0; i < arrCurrencyName.Length; i++)
                {
                    // An empty name is skipped, but i still advances, so later names keep their
                    // own positions. For names {"A", "", "B"} the rows are (0, id of A) and (2, id
                    // of B).
                    if (arrCurrencyName[i] != "")
                    {
                        MasterGeneration mg = new MasterGeneration(m_iCompanyId);
                        // GetCurrencyId resolves the name to the target currency id. A new
                        // MasterGeneration is created for each name, with m_iCompanyId passed both
                        // to the constructor and to the call.
                        int iCurrencyId = mg.GetCurrencyId(arrCurrencyName[i], false, m_iCompanyId);

                        // The inserts are appended into one string and are sent together below, so
                        // nothing is written until the loop ends.
                        strQuery += string.Format("insert into CurrMap values({0},{1})", i, iCurrencyId);
                    }
                }

                dbCommand = null;
                dbCommand = m_F8db.DbProviderFactory.CreateCommand();
                dbCommand.CommandType = System.Data.CommandType.Text;
                dbCommand = m_F8db.GetSqlStringCommand(strQuery.ToString());
                dbCommand.CommandTimeout = 0;
                // All mappings go in one batch. If the batch fails, strErrorMsg is set and the
                // joins that depend on CurrMap will find missing rows.
                m_F8db.ExecuteNonQuery(dbCommand);

            }
            catch (Exception es)
            {
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "InsertCurrencyIntoTempTable", es.ToString()));
                strErrorMsg = es.ToString();
            }
        }
        /// <summary>
        /// Adds one TagsMapping row that pairs a source tag id with a target tag id, with bFA and
        /// bInv both set to 0.
        /// </summary>
        public void InsertMasterIntoTempTable(int iFocus7Id, int iFocus8Id, ref string strErrorMsg)
        {
            try
            {
                string strQuery = string.Empty;
                // Both ids are formatted straight into the statement. No existing mapping is
                // checked, so calling this twice with the same pair tries to insert it twice.
                strQuery += string.Format("insert into TagsMapping (iF7TagId,iF8TagId,bFA,bInv) values({0},{1},0,0)", iFocus7Id, iFocus8Id);

                System.Data.Common.DbCommand dbCommandDepartment = null;
                dbCommandDepartment = m_F8db.DbProviderFactory.CreateCommand();
                dbCommandDepartment.CommandType = System.Data.CommandType.Text;
                dbCommandDepartment = m_F8db.GetSqlStringCommand(strQuery.ToString());
                dbCommandDepartment.CommandTimeout = 0;
                // The single insert runs on its own, and any failure is reported only through
                // strErrorMsg.
                m_F8db.ExecuteNonQuery(dbCommandDepartment);

            }
            catch (Exception es)
            {
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "InsertMasterIntoTempTable", es.ToString()));
                strErrorMsg = es.ToString();
            }
        }

    }
}
