/*
 * Reverses cheque discounting for PDC conversion and reports what is still pending. One method
 * copies a cheque's discounting voucher into a new posted voucher, with its accounts swapped or
 * replaced and the margin added, then links it on cCore_ChequeDiscounting. A second undoes a
 * discounting header by deleting its margin and reverse receipt vouchers and clearing the cheque
 * rows. A third totals pending amounts per account. The first two take the voucher type from the
 * PDC personal preference. The posting method reads the class fields bInfPresent and iVoucherDate
 * and overwrites m_objDB.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Common.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.DatabaseFactory;
using Focus.Masters.BL;


namespace Focus.CoreTransaction.BL
{
    public partial class PDCToVoucherConversion: IPDCToVoucherConversion
    {
        /// <summary>
        /// Builds and posts a new voucher that reverses the discounting voucher of one cheque, then
        /// records its header id on the cheque row. Returns false, with strErrorMsg set, when
        /// posting fails or when an exception is thrown.
        /// </summary>
        private bool ReversePosingChequeDiscounting(ChequeDiscounting chq, int iCompanyId, DbTransaction objDbTransaction, int iLogId, int iLoginId, ref string strErrorMsg)
        {
            try
            {
                // This assigns the shared field, so any later use of m_objDB on this instance
                // targets this company's database.
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
                VoucherPostStatus objVPStatus = new VoucherPostStatus();
                Transaction objTransSOBOP = new Transaction();
                TransBody TransBodyTL = new TransBody();
                Transactions.BL.Transactions objTransSOBO = new Transactions.BL.Transactions();
                objTransSOBO.bInfPresent = bInfPresent;
                decimal dcMarginAmt = 0;
                // The PDC preference value is the voucher type used to load the source voucher.
                // Its high byte also decides how the body rows are reversed below.
                int iVoucherTypeId = GetPrefVal(Convert.ToInt32(PreferenceCategories.PersonalPreferences), Convert.ToInt32(PersonalPreferences.PDC), ref m_objDB, iCompanyId);

                string strSQ = "";
                int iFinYear = 0;
                int iFinCompId;
                // Scans the year tables from 0 up to and including the current year id, and keeps
                // the first one that holds the discounted transaction. If none holds it, iFinYear
                // stays 0.
                for (int iYear = 0; iYear <= FConvert.GetYearId(iCompanyId); iYear++)
                {
                    strSQ = string.Format("select iTransactionId from tCore_Data_{0} where iTransactionId={1}", iYear, chq.iTransIdDiscounted);
                    if (Convert.ToInt64(m_objDB.ExecuteScalar(CommandType.Text, strSQ)) > 0)
                    {
                        iFinYear = iYear;
                        break;
                    }
                }
                // Maps the found year back to that year's company id, stepping back one id per
                // year. With current year id 5, found year 3 and company 105, iFinCompId becomes
                // 105 - (5 - 3) = 103.
                iFinCompId = iCompanyId;
                if (iFinYear > -1)
                    iFinCompId = iCompanyId - (FConvert.GetYearId(Convert.ToInt32(iCompanyId)) - iFinYear);

                FConvert.LogFile("PDCConvertion.txt", string.Format("ConvertPDC : {0} : {1} : {2}", DateTime.Now, "", "entered ReversePosingChequeDiscounting"));
                if (chq.iMarginTransId > 0)
                {
                    // The voucher year sits in the bits above 2^56 of the transaction id. An id of
                    // 3 * 2^56 + 10 gives year 3, which picks the table pair to query.
                    double iVOucherYear = Math.Truncate(chq.iMarginTransId / Math.Pow(2, 56));
                    // Reads the margin as a positive base amount by dividing by the row's exchange
                    // rate, using 1 when no FX row joins. If no row matches, the null result
                    // converts to 0 and no margin is added.
                    strSQ = string.Format(@"select abs(mAmount1)/IsNull(tCore_Data_FX_{0}.fExchangeRate,1) mAmount1 from tCore_Data_{0}  left Join
                                                        tCore_Data_FX_{0}  On tCore_Data_FX_{0}.iBodyId=tCore_Data_{0}.iBodyId where iTransactionId={1}", iVOucherYear, chq.iMarginTransId);
                    dcMarginAmt = Convert.ToDecimal(m_objDB.ExecuteScalar(CommandType.Text, strSQ.ToString()));
                }

                FConvert.LogFile("PDCConvertion.txt", string.Format("ConvertPDC : {0} : {1} : {2}", DateTime.Now, "", "got marging amount"));

                // Loads the discounted voucher from its own year's company, to serve as the
                // template for the reversing voucher.
                objTransSOBOP = objTransSOBO.LoadVoucherById(iVoucherTypeId, (Int64)chq.iTransIdDiscounted, LoadTransactionBy.TransactionId, iFinCompId, 1, false, false, true);

                // Clears the copy's header id and editing flag and stamps the date held in
                // iVoucherDate, so the copy carries no link to the source header when posted.
                objTransSOBOP.Header.HeaderId = 0;
                objTransSOBOP.Header.Flags.Editing= false;
                objTransSOBOP.Header.Date = iVoucherDate;

                int iBCode = 0;
                for (int i = 0; i < objTransSOBOP.BodyData.Length; ++i)
                {
                  // When the high byte of the voucher type id is 0x12, each row is reversed by
                  // swapping its Code and Book values.
                  if ((iVoucherTypeId & 0xFF00) == 0x1200)
                        {
                        iBCode = objTransSOBOP.BodyData[i].Code;
                        objTransSOBOP.BodyData[i].Code = objTransSOBOP.BodyData[i].Book;
                        objTransSOBOP.BodyData[i].Book = iBCode;
                         
                        }
                    else
                    {
                    // Otherwise the first row's Code is replaced by the iCode of the transaction
                    // right after the discounted one in the found year. iBCode keeps the first
                    // row's original Code for the later rows.
                    if (i == 0)
                    {
                        FConvert.LogFile("PDCConvertion.txt", string.Format("ConvertPDC : {0} : {1} : {2}", DateTime.Now, "", "entered for book number"));
                        iBCode = objTransSOBOP.BodyData[0].Code;
                        strSQ = "Select iCode from tCore_Data_"+iFinYear+"   where iTransactionId = " + (chq.iTransIdDiscounted + 1);
                        int iChqCode = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strSQ.ToString()));
                        objTransSOBOP.BodyData[i].Code = iChqCode;
                        FConvert.LogFile("PDCConvertion.txt", string.Format("ConvertPDC : {0} : {1} : {2}", DateTime.Now, "", "got book number"));
                    }
                    else
                    {
                        objTransSOBOP.BodyData[i].Code = iBCode;
                    }
                        // Book is forced to 1 on every row in this branch.
                        objTransSOBOP.BodyData[i].Book = 1;
                    }
                    // Zeroing these ids leaves every row without its source identifiers.
                    objTransSOBOP.BodyData[i].BodyId = 0;
                    objTransSOBOP.BodyData[i].TransactionId = 0;

                    // The margin moves the first two amounts and original amounts away from zero.
                    // With a margin of 50, 1000 becomes 1050 and -1000 becomes -1050, while a zero
                    // amount falls into the else branch and becomes -50.
                    if (dcMarginAmt > 0)
                    {
                    for (int j = 0; j < 2; j++)
                    {
                        if (objTransSOBOP.BodyData[i].Amounts[j] > 0)
                        {
                            objTransSOBOP.BodyData[i].Amounts[j] = objTransSOBOP.BodyData[i].Amounts[j] + dcMarginAmt;
                            objTransSOBOP.BodyData[i].OriginalAmounts[j] = objTransSOBOP.BodyData[i].OriginalAmounts[j] + dcMarginAmt;
                        }
                        else
                        {
                            objTransSOBOP.BodyData[i].Amounts[j] = objTransSOBOP.BodyData[i].Amounts[j] - dcMarginAmt;
                            objTransSOBOP.BodyData[i].OriginalAmounts[j] = objTransSOBOP.BodyData[i].OriginalAmounts[j] - dcMarginAmt;
                        }
                    }
                    }
                }
                FConvert.LogFile("PDCConvertion.txt", string.Format("ConvertPDC : {0} : {1} : {2}", DateTime.Now, "", "before reverse positng post method"));
                // Posting uses the current company id, whereas the source voucher was loaded with
                // iFinCompId.
                objVPStatus = objTransSOBO.PostVoucher(objTransSOBOP, iLogId, iCompanyId, iLoginId, ref strErrorMsg);

                if (objVPStatus.Posted == false)
                {
                    // When posting fails but strErrorMsg already has text, that text is kept
                    // and false is returned.
                    if (strErrorMsg.Trim() == "")
                    { 
                        // Uses the first status message as the error text. If Messages is empty
                        // this throws, and the catch below sets strErrorMsg instead.
                        strErrorMsg = Convert.ToString(objVPStatus.Messages[0]);
                        FConvert.LogFile("PDCConvertion.txt", string.Format("ConvertPDC : {0} : {1} : {2}", DateTime.Now, "", strErrorMsg));
                    }
                    return false;
                }
                else
                {
                    FConvert.LogFile("PDCConvertion.txt", string.Format("ConvertPDC : {0} : {1} : {2}", DateTime.Now, "", "before updating cheque discounting"));
                    // Links the new voucher's header id to the cheque's discounting row, matched
                    // by its PDR transaction id. Only this write runs inside objDbTransaction.
                    strSQ = string.Format("update cCore_ChequeDiscounting set iReverseReceiptHeaderId={1} where iPDRTransId={0}",chq.iTransactionId,objVPStatus.HeaderId);
                    m_objDB.ExecuteNonQuery(objDbTransaction, CommandType.Text, strSQ);
                    FConvert.LogFile("PDCConvertion.txt", string.Format("ConvertPDC : {0} : {1} : {2}", DateTime.Now, "", "updated cheque discounting"));
                }
                

                return true;
            }
            catch (Exception ex)
            {
                // Any failure, including a missing year table in the scan above, is reported
                // through strErrorMsg, and the full exception text goes to the log.
                strErrorMsg = ex.Message;
                FConvert.LogFile("PDCConvertion.txt", string.Format("ConvertPDC : {0} : {1} : {2}", DateTime.Now, "", ex.ToString()));
                return false;
            }
        }

        /// <summary>
        /// Undoes a cheque discounting header. It deletes the margin voucher, clears the discounted
        /// flag on the linked cheque rows and removes their discounting records, then deletes the
        /// reverse receipt voucher. It returns false on any exception, or when a delete leaves its
        /// voucher number in place.
        /// </summary>
        public bool DeletePDCReversePostedVoucher(int iHeaderId, int iUserId, int iCompanyId)
        {

            try
            {

                Database objDB = DatabaseWrapper.GetDatabase(iCompanyId);
                // With no matching row the null result converts to 0, so the margin voucher step
                // is skipped.
                string strSql = string.Format("select iMarginTransId from cCore_ChequeDiscounting where iChangeDiscHeaderId ={0} ;", iHeaderId);
                long iMarginTransId = Convert.ToInt64(objDB.ExecuteScalar(CommandType.Text, strSql));
                string sVocherno = "";
                int iVoucherTypeId = GetPrefVal(Convert.ToInt32(PreferenceCategories.PersonalPreferences), Convert.ToInt32(PersonalPreferences.PDC), ref objDB, iCompanyId);
                int iRecHeaderId=0;
                if (iMarginTransId > 0)
                {
                    // The margin voucher number is looked up only in the current year's tables.
                    string vSql = string.Format(@"Select sVoucherNo sVoucherNo from tCore_Header_{0} H 
                                                             Inner Join tCore_Data_{0} D On D.iHeaderId=H.iHeaderId
                                                             where D.iTransactionId={1};", FConvert.GetYearId(iCompanyId), iMarginTransId);
                    sVocherno = Convert.ToString(objDB.ExecuteScalar(CommandType.Text, vSql));
                    Transactions.BL.Transactions objTrans = new Transactions.BL.Transactions();
                    objTrans.DeleteVoucher(iVoucherTypeId, sVocherno, 0, iCompanyId, iUserId);
                }
                // The reverse receipt header id is read before the batch below, which can delete
                // the discounting rows.
                strSql = string.Format("select iReverseReceiptHeaderId from cCore_ChequeDiscounting where iReceiptHeaderId ={0} ;",iHeaderId);
                iRecHeaderId = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, strSql));
                // Clears bPDCDisc on the cheque transactions tied to this header. Only when that
                // update touched rows does the same batch delete their cCore_ChequeDiscounting
                // records.
                strSql = string.Format(@"update tCore_Data_{0} set bPDCDisc=0 where iTransactionId in (select iPDRTransId from cCore_ChequeDiscounting where iChangeDiscHeaderId={1} );
                                            if(@@ROWCOUNT>0)
                                            begin
	                                            delete cCore_ChequeDiscounting where iPDRTransId in (select iPDRTransId from cCore_ChequeDiscounting where iChangeDiscHeaderId={1} )
                                            end ", FConvert.GetYearId(iCompanyId),  iHeaderId);
                objDB.ExecuteNonQuery(CommandType.Text, strSql);

                // Without a reverse receipt voucher there is nothing more to delete.
                if (iRecHeaderId <= 0)
                {
                    return true;
                }

                string sPrevVoucherNo = null;
                // iRecHeaderId never changes, so each pass deletes whatever voucher is still found
                // under that header. The loop ends after the pass whose lookup finds no row,
                // because Convert.ToString turns the null result into an empty string.
                do
                {
                    string cSql = string.Format(@"Select sVoucherNo sVoucherNo from tCore_Header_{0}  
                                                             where iHeaderId={1};", FConvert.GetYearId(iCompanyId), iRecHeaderId);
                    sVocherno = Convert.ToString(objDB.ExecuteScalar(CommandType.Text, cSql));
                    // If a pass finds the same voucher number as the last one, the delete did not
                    // take effect, and the method returns false instead of looping forever.
                    if (sVocherno == sPrevVoucherNo)
                        return false;
                    sPrevVoucherNo = sVocherno;
                    Transactions.BL.Transactions objTrans = new Transactions.BL.Transactions();
                    objTrans.DeleteVoucher(iVoucherTypeId, sVocherno, 0, iCompanyId, iUserId);
                    // Clears both receipt links, but only on rows that still pair this header with
                    // this reverse receipt.
                    strSql = string.Format("update cCore_ChequeDiscounting set  iReceiptHeaderId=0,iReverseReceiptHeaderId=0 where iReceiptHeaderId={0} and iReverseReceiptHeaderId={1}", iHeaderId,iRecHeaderId);
                    objDB.ExecuteNonQuery(CommandType.Text, strSql);
                } while (sVocherno != "");

             

                return true;

            }
            catch (Exception ex)
            {
                // Exceptions are swallowed, so the caller gets only false, with no message.
                return false;
            }
        }


        /// <summary>
        /// For each type 2 account used as the book of cheque rows with bPdc 0, returns the
        /// absolute sum of mAmount1 over the change-discount transactions recorded for those
        /// cheques, read from the current year's table.
        /// </summary>
        public List<IdNamePair> GetPendingPDCReceiptAmt(int iCompanyId, ref string strErrorMsg)
        {
            List<IdNamePair> objLst = new List<IdNamePair>();
            try
            {
                Database objDB = DatabaseWrapper.GetDatabase(iCompanyId);
                // Summing before taking abs means opposite-signed rows of one account offset each
                // other: 300 and -100 give 200.
                string strSQ = string.Format(@"
                select A.iMasterId, abs(sum(D1.mAmount1)) PendingPDRAmount
                from tCore_Data_{0} D
                inner join cCore_ChequeDiscounting c  on c.iPDRTransId = d.iTransactionId
                inner join tCore_Data_{0} D1 on D1.iTransactionId = c.iChangeDiscTransId
                inner join vmCore_Account A on A.iMasterId = D.iBookNo
                where  D.bPdc =0  and iAccountType=2
                Group by iMasterId", FConvert.GetYearId(iCompanyId), 65280);
                IDataReader objIDR = objDB.ExecuteReader(CommandType.Text, strSQ);
                IdNamePair Idp = new IdNamePair();
                while (objIDR.Read())
                {
                    Idp = new IdNamePair();
                    Idp.ID = Convert.ToInt32(objIDR["iMasterId"]);
                    // ID carries the account master id, and Tag carries the pending amount as a
                    // decimal.
                    Idp.Tag = Convert.ToDecimal(objIDR["PendingPDRAmount"]);
                    objLst.Add(Idp);
                }
                objIDR.Close();
                return objLst;
            }
            catch (Exception ex)
            {
                // On failure, the rows already read are still returned along with the error text.
                strErrorMsg = ex.Message;
                return objLst;
            }
        }


    }

}
