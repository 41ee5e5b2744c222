/*
 * Builds the card totals for an end-of-day run and supports it with account lookups and a writer
 * for card-wise differences. GetCardWiseAmounts first counts the headers after a given transaction
 * id that have credit cards, and then those that have debit cards. For each such header it walks
 * every card slot the header records, runs one summing query per slot, and appends the rows to a
 * single list. The helper methods read bank or voucher account ids as a list or a comma-joined
 * string, and SaveCardWiseDiffAmt inserts difference rows inside a transaction the caller
 * supplies. Every method first resets the shared m_Db field to the company's database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Focus.CoreTransaction.DataStructs;
using Focus.Common.DataStructs;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.TranSettings.DataStructs;

namespace Focus.CoreTransaction.BL
{
    public partial class DayInDayOut : IDayInDayOut
    {
        /// <summary>
        /// Returns one CardWiseAmount per card master and query branch for each header and card
        /// slot, and merges nothing across headers. If the same card appears on two headers, the
        /// list holds two entries, so any totalling is left to the caller. On an unhandled
        /// exception it logs, copies the message into strErrorMsg and returns null rather than an
        /// empty list. Callers must therefore treat null as failure and an empty list as no card
        /// payments.
        /// </summary>
        public List<CardWiseAmount> GetCardWiseAmounts(bool bEDOType, int iUserId, int iOutletId,int iCounterId, long iTransactionId, int iCode, int iVoucherType,int iPosVoucher, int iPreOrderVoucher, int iCompanyId, ref string strErrorMsg,int iLocationId)
        {
            // m_Db is shared by every method of this partial class, so each method points it at
            // the requested company's database before it issues any command.
            m_Db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            IDataReader objReader = null;
            try
            {
                string strQuery = string.Empty;
                string strComCode = string.Empty;

                // The year id from FConvert.GetYearId is used as the suffix of every year-specific
                // table name in the queries below.
                strComCode = Convert.ToString(FConvert.GetYearId(iCompanyId));

                // Reads one preference value from the common category. It decides which column the
                // card queries compare against the outlet id.
                strQuery = @"select iValue from cCore_PreferenceVal_" + strComCode + " with (readUncommitted) where iCategory =" + Convert.ToInt32(PreferenceCategories.Common) + " and iFieldId =" + Convert.ToInt32(Tags.PaymentModule) + ";";

                // If the preference row is missing, ExecuteScalar returns null and
                // Convert.ToInt32(null) gives 0, so the code falls through to the iInvTag branch.
                int curAccId = Convert.ToInt32(m_Db.ExecuteScalar(CommandType.Text, strQuery));
                string curAccount = string.Empty;
                // Only the exact value 1100 selects iFaTag. Any other value, including 0, selects
                // iInvTag. The chosen name is later substituted as placeholder {13} and compared
                // with iOutletId.
                if (curAccId == 1100)
                {
                    curAccount = " iFaTag ";
                }
                else
                {
                    curAccount = " iInvTag "; 
                }
                
                string empIdAvailable = "0";
                string userWise = "";
                if (bEDOType)
                {
                    userWise = " and iUserId=" + iUserId + "";
                } 
                //Tag Amount
                string sStrHavingTag = string.Format(@"Select Count(Trans.iHeaderId) 
                                                         From ( Select  distinct tCore_Header_{0}.iHeaderId 
                                                                From    tCore_HeaderData{2}_{0} with (readUncommitted) join 
                                                                        tCore_Header_{0}  on tCore_Header_{0}.iHeaderId=tCore_HeaderData{2}_{0}.iHeaderId and tCore_Header_{0}.iVoucherType = {2} join 
                                                                        tCore_Data_{0}  on tCore_Header_{0}.iHeaderId=tCore_Data_{0}.iHeaderId  join 
                                                                        tCore_Data{2}_{0} with (readUncommitted) on tCore_Data{2}_{0}.iBodyId = tCore_Data_{0}.iBodyId and tCore_Data{2}_{0}.iPaymentType in (2,3)
                                                                Where   iTransactionId > {1} and cast((iTransactionId&0xffffffff00000000)/4294967296 as int) = {3} and iCreditCardCount >0 
                                                              ) Trans", FConvert.GetYearId(iCompanyId), iTransactionId, iVoucherType, iLocationId);
                // Counts distinct credit-card headers of this voucher type. A header qualifies if
                // its iTransactionId is above the given id, its body rows have iPaymentType 2 or
                // 3, and iCreditCardCount is above zero. The cast takes the upper 32 bits of
                // iTransactionId and compares them with iLocationId. For example, 3 * 4294967296 +
                // 15 = 12884901903; masking gives 12884901888, and dividing by 4294967296 gives
                // location 3.
                DbCommand cmdText = m_Db.GetSqlStringCommand(sStrHavingTag);
                // A CommandTimeout of 0 makes ADO.NET wait without limit, so long end-of-day
                // queries are never cut off on the client.
                cmdText.CommandTimeout = 0;
                cmdText.CommandType = CommandType.Text;
                int iHavingTag = 0;
                try
                {
                    // If the count fails, the error is logged and iHavingTag stays 0, so the whole
                    // credit-card section is skipped.
                    iHavingTag = Convert.ToInt32(m_Db.ExecuteScalar(cmdText));
                }
                catch (Exception ex)
                {
                    FConvert.LogFile("EODLog.txt", "EOD-Log:" + "\t" + DateTime.Now + "\t" + " ERROR:" + ex.Message + "\t" + " BLMethod:" + sStrHavingTag + ",");
                }
                // Credit and debit results are collected into this one list, with credit rows
                // added first.
                List<CardWiseAmount> cardWiseList = new List<CardWiseAmount>();
                string strTagAmt = string.Empty;
                if (iHavingTag > 0)
                {
                    
                    // Lists each qualifying header together with its iCreditCardCount. This query
                    // carries the same transaction-id and location filters as the count, but has
                    // no payment-type condition.
                    sStrHavingTag = string.Format(@"create table #CrCardCount(iHeaderId int,iCreditCardCount int)
                                            insert into #CrCardCount(iHeaderId,iCreditCardCount)
                                            select DISTINCT tCore_HeaderData{0}_{1}.iHeaderId ,iCreditCardCount 
                                            from   tCore_HeaderData{0}_{1} with (readUncommitted) inner join
                                                   tCore_Header_{1}  on tCore_Header_{1}.iHeaderId=tCore_HeaderData{0}_{1}.iHeaderId inner join
                                                   tCore_Data_{1}  on tCore_Header_{1}.iHeaderId=tCore_Data_{1}.iHeaderId 
                                            where iTransactionId > {2} and cast((iTransactionId&0xffffffff00000000)/4294967296 as int) = {3} and iCreditCardCount >0
                                            ;Select iHeaderId,iCreditCardCount from #CrCardCount;", iVoucherType, FConvert.GetYearId(iCompanyId), iTransactionId, iLocationId); 
                       
                    cmdText = m_Db.GetSqlStringCommand(sStrHavingTag);
                    cmdText.CommandTimeout = 0;
                    cmdText.CommandType = CommandType.Text;
                    IDataReader objReaderTagAmt = null;
                    try
                    {
                        // Errors while opening the reader are only logged here. Anything that
                        // fails afterwards is handled by the outer catch.
                        objReaderTagAmt = m_Db.ExecuteReader(cmdText);
                    }
                    catch (Exception ex)
                    {
                        FConvert.LogFile("EODLog.txt", "EOD-Log:" + "\t" + DateTime.Now + "\t" + " ERROR:" + ex.Message + "\t" + " BLMethod:" + sStrHavingTag + ",");
                    }
                    // IdNamePair is reused as a holder: ID carries the header id and Tag carries
                    // that header's credit-card count.
                    List <IdNamePair> cardList = new List<IdNamePair>();
                    while (objReaderTagAmt.Read())
                    {
                        IdNamePair id = new IdNamePair();
                        id.ID = Convert.ToInt32(objReaderTagAmt["iHeaderId"]);
                        id.Tag = Convert.ToInt32(objReaderTagAmt["iCreditCardCount"]);
                        cardList.Add(id);
                    }
                    objReaderTagAmt.Dispose();
                    objReaderTagAmt.Close();
                    // Runs one summing query for every card slot of every header. For two headers
                    // with counts 1 and 3, that is four round trips.
                    if (cardList.Count > 0)
                    {
                        for (int head = 0; head < cardList.Count; head++)
                        {
                            // The slot count drives which numbered columns are read. Slot i uses
                            // its own card-type and amount columns in the header-data table.
                            int cardCout=Convert.ToInt32(cardList[head].Tag);
                            for (int i = 0; i < cardCout; i++)
                            {
                                string crCardType="";string amount="";
                                // Slot 0 uses the unnumbered column names, and later slots append
                                // the index. A count of 3 reads iCrCardType/fCrCardAmount, then
                                // iCrCardType1/fCrCardAmount1, then iCrCardType2/fCrCardAmount2.
                                if (i == 0)
                                {
                                   crCardType="iCrCardType";
                                   amount = "fCrCardAmount";
                                }
                                else
                                {
                                   crCardType="iCrCardType"+i.ToString();
                                   amount = "fCrCardAmount"+i.ToString();
                                }
                            // Sums the slot's amount column for one header, grouped per bank card
                            // type, and takes abs of the sum so amounts are non-negative. isnull
                            // turns an empty sum into 0. The rows must match tag 1101 with the
                            // counter id and bUpdateFA = 1, with iSerialNo 0. The first Union All
                            // branch keeps bills whose reference starts with the iPosVoucher
                            // abbreviation. The second keeps bills that start with the
                            // iPreOrderVoucher abbreviation and prefixes the card name with 'P'.
                            // Placeholders used: {2} header, {3} year, {5} voucher type, {7}
                            // card-type column, {8} counter, {9} amount column, {10}/{11}
                            // vouchers, {12} outlet, {13} chosen tag column.
                            strTagAmt = string.Format(@"create table #TempCreditCardAmount
                                            (
                                            Amount money,CardName nvarchar(50),CardType varchar(30),EodDiffAcc int,BankAcc int,MasterId int
                                            )                                    
                                                insert into #TempCreditCardAmount(Amount,CardName,CardType,EodDiffAcc,BankAcc,MasterId)
                                                select  Amount, CardName,CardType, EodDiffAcc,BankAcc, MasterId from
                                                (                                            
                                                Select  vmPos_BankCardType.iMasterId as MasterId, isnull(abs(sum(tCore_HeaderData{5}_{3}.{9})),0) as Amount,
                                                        vmPos_BankCardType.sName as CardName,'Credit' as CardType,vmPos_BankCardType.iEODDiffAC as EodDiffAcc,
                                                        vmPos_BankCardType.iBankAccount as BankAcc      
                                                From    tCore_Data_{3}  join 
                                                        tCore_Header_{3}  on tCore_Data_{3}.iHeaderId = tCore_Header_{3}.iHeaderId join 
                                                        tCore_Data_Tags_{3}  on tCore_Data_{3}.iBodyId = tCore_Data_Tags_{3}.iBodyId join 
                                                        tCore_Data{5}_{3} with (readUncommitted) on tCore_Data_{3}.iBodyId=tCore_Data{5}_{3}.iBodyId join 
                                                        tCore_HeaderData{5}_{3} with (readUncommitted) on  tCore_HeaderData{5}_{3}.iHeaderId=tCore_Header_{3}.iHeaderId join 
                                                        vmPos_BankCardType  on vmPos_BankCardType.iMasterId =tCore_HeaderData{5}_{3}.{7}
                                                where   --iCode in ({0}) {1} and 
                                                        tCore_HeaderData{5}_{3}.iHeaderId = {2} and {13} ={12} --and tCore_Data{5}_{3}.iPaymentType in (2)
                                                        and iVoucherType ={5}  and tCore_Data_Tags_{3}.iTagId = 1101 and tCore_Data_Tags_{3}.iTagValue = {8}
                                                        and bUpdateFA = 1  and  sBillReferenceNo like (SELECT sAbbr FROM cCore_Vouchers_{3} WHERE iVoucherType*0xff00 = {10}*0xff00)+'%' and iSerialNo =0 
                                                group by vmPos_BankCardType.iMasterId, vmPos_BankCardType.sName,vmPos_BankCardType.iCardType,vmPos_BankCardType.iEODDiffAC,vmPos_BankCardType.iBankAccount  
                                                Union All                                         
                                                select  vmPos_BankCardType.iMasterId as MasterId, isnull(abs(sum(tCore_HeaderData{5}_{3}.{9})),0) as Amount,
                                                        N'P'+vmPos_BankCardType.sName as CardName,'Credit' as CardType,vmPos_BankCardType.iEODDiffAC as EodDiffAcc,vmPos_BankCardType.iBankAccount as BankAcc      
                                                from    tCore_Data_{3}  
                                                join tCore_Header_{3}  on tCore_Data_{3}.iHeaderId = tCore_Header_{3}.iHeaderId
                                                join tCore_Data_Tags_{3}  on tCore_Data_{3}.iBodyId = tCore_Data_Tags_{3}.iBodyId                             
                                                inner join tCore_Data{5}_{3} with (readUncommitted) on tCore_Data_{3}.iBodyId=tCore_Data{5}_{3}.iBodyId
                                                inner join tCore_HeaderData{5}_{3} with (readUncommitted) on  tCore_HeaderData{5}_{3}.iHeaderId=tCore_Header_{3}.iHeaderId 
                                                inner join vmPos_BankCardType  on vmPos_BankCardType.iMasterId =tCore_HeaderData{5}_{3}.{7}
                                              where --iCode in ({0}) {1} and 
                                                    tCore_HeaderData{5}_{3}.iHeaderId = {2} and {13} ={12} --and tCore_Data{5}_{3}.iPaymentType in (2)
                                                    and iVoucherType ={5}  and tCore_Data_Tags_{3}.iTagId = 1101 and tCore_Data_Tags_{3}.iTagValue = {8}
                                                    and bUpdateFA = 1 and   sBillReferenceNo like (SELECT sAbbr FROM cCore_Vouchers_{3} WHERE iVoucherType*0xff00 = {11}*0xff00 )+'%' and iSerialNo =0 
                                            group by vmPos_BankCardType.iMasterId, vmPos_BankCardType.sName,vmPos_BankCardType.iCardType,vmPos_BankCardType.iEODDiffAC,vmPos_BankCardType.iBankAccount 
                                                )a
                            select Amount as Amount,CardName,CardType,EodDiffAcc,BankAcc,MasterId from  #TempCreditCardAmount-- group by #TempCreditCardAmount.CardName,#TempCreditCardAmount.CardType,#TempCreditCardAmount.EodDiffAcc
                            drop table #TempCreditCardAmount ", empIdAvailable, userWise, cardList[head].ID, FConvert.GetYearId(iCompanyId), iCode, iVoucherType, cardCout, crCardType, iCounterId, amount, iPosVoucher, iPreOrderVoucher,iOutletId, curAccount);
                            // A new command is built for each slot because the SQL text changes
                            // with the header id and the column names.
                            cmdText = m_Db.GetSqlStringCommand(strTagAmt);
                            cmdText.CommandTimeout = 0;
                            cmdText.CommandType = CommandType.Text;
                                   try
                                     {
                                        // The temp table is created and dropped inside this same
                                        // batch, so the next slot's batch can create it again
                                        // under the same name.
                                        objReader = m_Db.ExecuteReader(cmdText);
                                     }
                                    catch (Exception ex)
                                     {
                                        FConvert.LogFile("EODLog.txt", "EOD-Log:" + "\t" + DateTime.Now + "\t" + " ERROR:" + ex.Message + "\t" + " BLMethod:" + strTagAmt + ",");
                                     }
                            // Each returned row becomes one entry, whether it came from the plain
                            // branch or the 'P' branch.
                            while (objReader.Read())
                           {
                                CardWiseAmount card = new CardWiseAmount();
                                // Each column falls back to 0 or an empty string when it is
                                // DBNull, so a card type without a diff or bank account yields id
                                // 0 instead of throwing.
                                card.MasterId = Convert.ToInt32(objReader["MasterId"] != System.DBNull.Value ? objReader["MasterId"] : 0);
                                card.CardAmount = Convert.ToDecimal(objReader["Amount"] != System.DBNull.Value ? objReader["Amount"] : 0);
                                card.CardName = Convert.ToString(objReader["CardName"] != System.DBNull.Value ? objReader["CardName"] : "");
                                card.CardType = Convert.ToString(objReader["CardType"] != System.DBNull.Value ? objReader["CardType"] : "");
                                card.EodDiffAccId = Convert.ToInt32(objReader["EodDiffAcc"] != System.DBNull.Value ? objReader["EodDiffAcc"] : 0);
                                card.BankAccId = Convert.ToInt32(objReader["BankAcc"] != System.DBNull.Value ? objReader["BankAcc"] : 0);
                                cardWiseList.Add(card);
                            }
                            objReader.Close();
                            objReader.Dispose();
                        }
                        }
                    }
                }


                //debitcard
                sStrHavingTag = string.Format(@"Select Count(Trans.iHeaderId) 
                                                  From  ( Select    distinct tCore_Header_{0}.iHeaderId  
                                                          From      tCore_HeaderData{2}_{0} with (readUncommitted) join
                                                                    tCore_Header_{0}  on tCore_Header_{0}.iHeaderId=tCore_HeaderData{2}_{0}.iHeaderId join
                                                                    tCore_Data_{0}  on tCore_Header_{0}.iHeaderId=tCore_Data_{0}.iHeaderId 
                                                          Where     iTransactionId > {1} and cast((iTransactionId&0xffffffff00000000)/4294967296 as int) = {3} and iDebitCardCount >0
                                                             ) Trans", FConvert.GetYearId(iCompanyId), iTransactionId, iVoucherType, iLocationId);

                // Debit count query. It uses the same filters as the credit count, with
                // iDebitCardCount in place of iCreditCardCount and no iPaymentType join.
                // iHavingTag is assigned again here, so the debit section depends on this result.
                cmdText = m_Db.GetSqlStringCommand(sStrHavingTag);
                cmdText.CommandTimeout = 0;
                cmdText.CommandType = CommandType.Text;
                 try
                 {
                     iHavingTag = Convert.ToInt32(m_Db.ExecuteScalar(cmdText));
                 }
                catch (Exception ex)
                 {
                     FConvert.LogFile("EODLog.txt", "EOD-Log:" + "\t" + DateTime.Now + "\t" + " ERROR:" + ex.Message + "\t" + " BLMethod:" + sStrHavingTag + ",");
                 }
                   
                // Debit processing mirrors the credit block: list the headers, then run one
                // summing query per debit card slot.
                if (iHavingTag > 0)
                {
                    string sitrDrCardCount=string.Empty;
                    // The SQL is kept as a raw template and formatted on the next step.
                    // Placeholders are {0} voucher type, {1} year, {2} transaction id and {3}
                    // location. This is a different order from the credit count query.
                    sitrDrCardCount = @"create table #DrCardCount(iHeaderId int,iDebitCardCount int)
                                            insert into #DrCardCount(iHeaderId,iDebitCardCount)
                                            select DISTINCT tCore_HeaderData{0}_{1}.iHeaderId ,iDebitCardCount 
                                            from   tCore_HeaderData{0}_{1} with (readUncommitted) inner join
                                                   tCore_Header_{1}  on tCore_Header_{1}.iHeaderId=tCore_HeaderData{0}_{1}.iHeaderId inner join
                                                   tCore_Data_{1}  on tCore_Header_{1}.iHeaderId=tCore_Data_{1}.iHeaderId 
                                            where iTransactionId > {2} and cast((iTransactionId&0xffffffff00000000)/4294967296 as int) = {3}  and iDebitCardCount >0;
                                Select iHeaderId,iDebitCardCount from #DrCardCount;";
                    sitrDrCardCount = string.Format(sitrDrCardCount, iVoucherType, FConvert.GetYearId(iCompanyId), iTransactionId, iLocationId);
                    cmdText = m_Db.GetSqlStringCommand(sitrDrCardCount);

                    cmdText.CommandTimeout = 0;
                    cmdText.CommandType = CommandType.Text;
                    IDataReader objReader1 = null;
                    try
                    {
                        objReader1 = m_Db.ExecuteReader(cmdText);
                    }
                    catch (Exception ex)
                    {
                        FConvert.LogFile("EODLog.txt", "EOD-Log:" + "\t" + DateTime.Now + "\t" + " ERROR:" + ex.Message + "\t" + " BLMethod:" + sitrDrCardCount + ",");
                    }
                   // ID is the header id and Tag is its iDebitCardCount, as in the credit block.
                   List <IdNamePair> cardList=new List<IdNamePair>();
                       while (objReader1.Read())
                      {
                         IdNamePair id = new IdNamePair();
                        id.ID = Convert.ToInt32(objReader1["iHeaderId"]);
                        id.Tag = Convert.ToInt32(objReader1["iDebitCardCount"]);
                        cardList.Add(id);
                      }
                         objReader1.Close();
                         objReader1.Dispose();
                         if (cardList.Count > 0)
                         {
                             for (int head = 0; head < cardList.Count; head++)
                             {
                                 // The debit column names follow the same numbering rule. A count
                                 // of 2 reads iDrCardType/fDrCardAmount and then
                                 // iDrCardType1/fDrCardAmount1.
                                 int cardCout = Convert.ToInt32(cardList[head].Tag);
                                 string drCardType=string.Empty;string amount=string.Empty;
                                 for (int i = 0; i < cardCout; i++)
                                 {
                                     if (i == 0)
                                     {
                                         drCardType = "iDrCardType";
                                         amount = "fDrCardAmount";
                                     }
                                     else
                                     {
                                         drCardType = "iDrCardType"+i.ToString();
                                         amount = "fDrCardAmount"+i.ToString();
                                     }
                             // This is the same two-branch sum as the credit query, labelled
                             // 'Debit', but the placeholder order differs. Here {6} is the counter
                             // id, {8} the amount column and {9} the card-type column, while {12}
                             // and {13} are again the outlet id and the chosen tag column. When
                             // editing either query, the argument list must be kept in step with
                             // its own template.
                             strTagAmt = string.Format(@"create table #TempDebitCardAmount
                                        (
                                        Amount money,
                                        CardName nvarchar(50),
                                        CardType varchar(10),
                                        EodDiffAcc int,
                                        BankAcc int,
                                        MasterId int,
                                        )                                  
                                        insert into #TempDebitCardAmount(Amount,CardName,CardType,EodDiffAcc,BankAcc,MasterId)
                                        select Amount,CardName,CardType,EodDiffAcc,BankAcc,MasterId from
                                        (                                       
                                        Select   vmPos_BankCardType.iMasterId as MasterId, isnull(abs(sum(tCore_HeaderData{5}_{3}.{8})),0) Amount,
                                                 vmPos_BankCardType.sName as CardName,'Debit' as CardType,
                                                 vmPos_BankCardType.iEODDiffAC as EodDiffAcc,vmPos_BankCardType.iBankAccount as BankAcc  
                                        From     tCore_Data_{3}  join tCore_Header_{3} on tCore_Data_{3}.iHeaderId = tCore_Header_{3}.iHeaderId join 
                                                 tCore_Data_Tags_{3}  on tCore_Data_{3}.iBodyId = tCore_Data_Tags_{3}.iBodyId join 
                                                 tCore_Data{5}_{3} with (readUncommitted) on tCore_Data_{3}.iBodyId=tCore_Data{5}_{3}.iBodyId join 
                                                 tCore_HeaderData{5}_{3} with (readUncommitted) on  tCore_HeaderData{5}_{3}.iHeaderId=tCore_Header_{3}.iHeaderId join 
                                                 vmPos_BankCardType  on   vmPos_BankCardType.iMasterId =tCore_HeaderData{5}_{3}.{9}
                                        where	 --iCode in ({0}) {1} and 
                                                 tCore_HeaderData{5}_{3}.iHeaderId= {2} and {13} ={12} --and tCore_Data4096_{3}.iPaymentType in (3)
		                                         and iVoucherType ={5}  and tCore_Data_Tags_{3}.iTagId = 1101 and tCore_Data_Tags_{3}.iTagValue = {6}
		                                         and bUpdateFA = 1  and  sBillReferenceNo like (SELECT sAbbr FROM cCore_Vouchers_{3} WHERE iVoucherType*0xff00 = {10}*0xff00)+'%' and iSerialNo =0 
                                        Group By vmPos_BankCardType.iMasterId, vmPos_BankCardType.sName,vmPos_BankCardType.iCardType,vmPos_BankCardType.iEODDiffAC,vmPos_BankCardType.iBankAccount   
                                        Union All
                                        Select   vmPos_BankCardType.iMasterId as MasterId, isnull(abs(sum(tCore_HeaderData{5}_{3}.{8})),0) Amount, 
                                                 N'P'+vmPos_BankCardType.sName as CardName,'Debit' as CardType,
                                                 vmPos_BankCardType.iEODDiffAC as EodDiffAcc,vmPos_BankCardType.iBankAccount as BankAcc  
                                        From     tCore_Data_{3}  join 
                                                 tCore_Header_{3}  on tCore_Data_{3}.iHeaderId = tCore_Header_{3}.iHeaderId join 
                                                 tCore_Data_Tags_{3}  on tCore_Data_{3}.iBodyId = tCore_Data_Tags_{3}.iBodyId join 
                                                 tCore_Data{5}_{3} with (readUncommitted) on tCore_Data_{3}.iBodyId=tCore_Data{5}_{3}.iBodyId join 
                                                 tCore_HeaderData{5}_{3} with (readUncommitted) on  tCore_HeaderData{5}_{3}.iHeaderId=tCore_Header_{3}.iHeaderId join 
                                                 vmPos_BankCardType on   vmPos_BankCardType.iMasterId =tCore_HeaderData{5}_{3}.{9}                                                                                        
                                        where	 --iCode in ({0}) {1} and 
                                                 tCore_HeaderData{5}_{3}.iHeaderId= {2} and {13} ={12} --and tCore_Data4096_{3}.iPaymentType in (3)
		                                         and iVoucherType ={5}  and tCore_Data_Tags_{3}.iTagId = 1101 and tCore_Data_Tags_{3}.iTagValue = {6}
		                                         and bUpdateFA = 1  and   sBillReferenceNo like (SELECT sAbbr FROM cCore_Vouchers_{3} WHERE iVoucherType*0xff00 = {11}*0xff00 )+'%' and iSerialNo =0 
                                        Group By vmPos_BankCardType.iMasterId, vmPos_BankCardType.sName,vmPos_BankCardType.iCardType,vmPos_BankCardType.iEODDiffAC,vmPos_BankCardType.iBankAccount   

                                        )a                                       
                                        select Amount as Amount,CardName,CardType,EodDiffAcc,BankAcc,MasterId from  #TempDebitCardAmount --group by #TempDebitCardAmount.CardName,#TempDebitCardAmount.CardType,#TempDebitCardAmount.EodDiffAcc
                                        drop table #TempDebitCardAmount
                                        ", empIdAvailable, userWise, cardList[head].ID, FConvert.GetYearId(iCompanyId), iCode, iVoucherType, iCounterId, cardCout, amount, drCardType, iPosVoucher, iPreOrderVoucher, iOutletId, curAccount);
                            // A new command is built for each debit slot, because the header id
                            // and column names change the SQL text.
                            cmdText = m_Db.GetSqlStringCommand(strTagAmt);
                            cmdText.CommandTimeout = 0;
                            cmdText.CommandType = CommandType.Text;
                            try
                             {
                                objReader = m_Db.ExecuteReader(cmdText);
                             }
                            catch (Exception ex)
                             {
                                FConvert.LogFile("EODLog.txt", "EOD-Log:" + "\t" + DateTime.Now + "\t" + " ERROR:" + ex.Message + "\t" + " BLMethod:" + strTagAmt + ",");
                             }
                            // Debit rows are appended after all credit rows, with the same DBNull
                            // fallbacks.
                            while (objReader.Read())
                              {
                                CardWiseAmount card = new CardWiseAmount();
                                card.MasterId = Convert.ToInt32(objReader["MasterId"] != System.DBNull.Value ? objReader["MasterId"] : 0);
                                card.CardAmount = Convert.ToDecimal(objReader["Amount"] != System.DBNull.Value ? objReader["Amount"] : 0);
                                card.CardName = Convert.ToString(objReader["CardName"] != System.DBNull.Value ? objReader["CardName"] : "");
                                card.CardType = Convert.ToString(objReader["CardType"] != System.DBNull.Value ? objReader["CardType"] : "");
                                card.EodDiffAccId = Convert.ToInt32(objReader["EodDiffAcc"] != System.DBNull.Value ? objReader["EodDiffAcc"] : 0);
                                card.BankAccId = Convert.ToInt32(objReader["BankAcc"] != System.DBNull.Value ? objReader["BankAcc"] : 0);
                                cardWiseList.Add(card);
                             }
                            objReader.Close();
                            objReader.Dispose();
                                 }
                             }
                         }
                }
                // Reached after both sections have run. If no headers qualified, the list is empty
                // but not null.
                return cardWiseList;
            }
            catch (Exception ex)
            {
                // Any exception not caught by an inner handler ends up here. Rows gathered before
                // the failure are discarded, because the method returns null.
                FConvert.LogFile("EODLog.txt", "EOD-Log:" + "\t" + DateTime.Now + "\t" + " ERROR:" + ex.Message);
                strErrorMsg = ex.Message;
                return (null);
            }
        }

        /// <summary>
        /// Returns the distinct bank account ids above 0 from vmPos_BankCardType as strings. The
        /// list is empty if there are none, and the method returns null after logging if the query
        /// fails.
        /// </summary>
        private List<string> GetCardBankIds(int iCompanyId)
        {
            m_Db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            try
            {
                List<string> bankIds = new List<string>();
                string strQuery = string.Empty;
                // distinct collapses card types that share a bank account into one id.
                strQuery = string.Format("select distinct iBankAccount from vmPos_BankCardType with (readUncommitted) where iBankAccount>0"); 
                IDataReader reader = m_Db.ExecuteReader(CommandType.Text, strQuery);
                while (reader.Read())
                {
                    // Ids are stored as their string form, so callers compare text rather than
                    // numbers.
                    bankIds.Add(reader["iBankAccount"].ToString());
                }
                reader.Close();
                reader.Dispose();
                return bankIds;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("EODLog.txt", "EOD-Log:" + "\t" + DateTime.Now + "\t" + " ERROR:" + ex.Message + "\t" + " BLMethod:" + "GetCardBankIds" + ",");
                string query = ex.Message.ToString();
                return null;
            }
        }

        /// <summary>
        /// Returns discount-voucher account ids above 0, joined with commas, for example "12,40"
        /// for accounts 12 and 40. Duplicates are kept. It returns an empty string when there are
        /// no rows or when the query throws.
        /// </summary>
        private string GetDiscVoucherAccIds(int iCompanyId)
        {
            m_Db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            try
            {
                List<string> discVchAccIds = new List<string>();
                string strQuery = string.Empty;
                // No distinct is applied here, unlike GetCardBankIds.
                strQuery = string.Format("select iAccount from muPos_DiscountVoucherDefinition with (readUncommitted) where iAccount>0"); 
                IDataReader reader = m_Db.ExecuteReader(CommandType.Text, strQuery);
                while (reader.Read())
                {
                    discVchAccIds.Add(reader["iAccount"].ToString());
                }
                reader.Close();
                reader.Dispose();
                // An empty list gives an empty string rather than null, so callers can test for
                // string.Empty.
                if (discVchAccIds != null && discVchAccIds.Count > 0)
                {
                    return String.Join(",", discVchAccIds.ToArray());
                }
                else
                {
                    return string.Empty;
                }
            }
            catch (Exception ex)
            {
                string query = ex.Message.ToString();
                return string.Empty;
            }
        }

        /// <summary>
        /// Works the same way as GetDiscVoucherAccIds, but reads muPos_GiftVoucherDefinition, and
        /// it logs failures before returning an empty string.
        /// </summary>
        private string GetGiftVoucherAccIds(int iCompanyId)
        {
            m_Db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            try
            {
                List<string> giftVchAccIds = new List<string>();
                string strQuery = string.Empty;
                strQuery = string.Format("select iAccount from muPos_GiftVoucherDefinition with (readUncommitted) where iAccount>0"); 
                IDataReader reader = m_Db.ExecuteReader(CommandType.Text, strQuery);
                while (reader.Read())
                {
                    giftVchAccIds.Add(reader["iAccount"].ToString());
                }
                reader.Close();
                reader.Dispose();
                // Two accounts 7 and 9 give "7,9". With no rows the result is an empty string.
                if (giftVchAccIds != null && giftVchAccIds.Count > 0)
                {
                    return String.Join(",", giftVchAccIds.ToArray());
                }
                else
                {
                    return string.Empty;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("EODLog.txt", "EOD-Log:"  + "\t" +  DateTime.Now + "\t" +  " ERROR:"  + ex.Message + "\t" +  " BLMethod:"  + "GetGiftVoucherAccIds" + ",");
                string query = ex.Message.ToString();
                return string.Empty;
            }
        }

        /// <summary>
        /// Writes one tCore_EODCardWiseDiffAmount row per summary with a positive MasterId, tied to
        /// iEODId. It returns true after every insert has run, and false with strErrorMsg set if
        /// any insert throws. The inserts run under objDbTrans, so committing or rolling back
        /// belongs to the caller that owns that transaction.
        /// </summary>
        private bool SaveCardWiseDiffAmt(Summary[] arrSummary,int iEODId,ref DbTransaction objDbTrans,ref int iErrorNo, ref string strErrorMsg, int iCompanyId)
        {
            m_Db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId); 
            using(DbConnection objDBConn = m_Db.CreateConnection())
            {
                try
                {
                    objDBConn.Open();
                    int iret = 0;
                    // Summaries with MasterId 0 or below are dropped before inserting. For master
                    // ids 5, 0 and 7, only 5 and 7 are written.
                    arrSummary = arrSummary.Where(p => p.MasterId>0).ToArray();

                    foreach (Summary summ in arrSummary)
                    {
                        string sStrQuery=string.Empty;
                        // The year-specific table name is put into the text with string.Format,
                        // while the values are passed as typed parameters.
                        sStrQuery=string.Format(@"insert into tCore_EODCardWiseDiffAmount_{0}(iEODId,iBankCardMasterId,dDiffAmt,mReportedAmt) 
                        values(@EODId,@MasterId,@DiffAmt,@ReportedAmt)",FConvert.GetYearId(iCompanyId));
                        DbCommand cmdInsert = m_Db.GetSqlStringCommand(sStrQuery);
                        m_Db.AddInParameter(cmdInsert, "@EODId", DbType.Int32, iEODId);
                        m_Db.AddInParameter(cmdInsert, "@MasterId", DbType.Int32, summ.MasterId);
                        m_Db.AddInParameter(cmdInsert, "@DiffAmt", DbType.Decimal, summ.DiffAmount);
                        m_Db.AddInParameter(cmdInsert, "@ReportedAmt", DbType.Decimal, summ.ReportedAmount);
                        // Enterprise Library's ExecuteNonQuery(DbCommand, DbTransaction) runs the
                        // command on the transaction's own connection, so the rows commit or roll
                        // back together with the caller's other work.
                        m_Db.ExecuteNonQuery(cmdInsert, objDbTrans);
                     }
                    // iret is set to 0 and never changed afterwards, so this branch returns true
                    // once the loop finishes.
                    if (iret > -1)
                        return true;
                    else
                        return false;

                   
                }
                catch (Exception ex)
                {
                    // If an insert fails, the inserts before it stay pending in the caller's
                    // transaction, so the caller decides whether to roll back.
                    FConvert.LogFile("EODLog.txt", "EOD-Log:"  + "\t" +  DateTime.Now + "\t" +  " ERROR:"  + ex.Message + "\t" +  " BLMethod:"  + "SaveCardWiseDiffAmt" + ",");
                    strErrorMsg = ex.Message;
                    return false;
                }
                finally
                {
                    // The connection opened by this method is closed here on success and on
                    // failure. The caller's transaction connection is left untouched.
                    if(objDBConn != null && objDBConn.State == ConnectionState.Open)
                    {
                        objDBConn.Close();
                    }
                }

            }
            

        }   
    }
}
