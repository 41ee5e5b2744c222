/*
 * Loads letter-of-credit data from a company's database: one LC with its utilized value,
 * supporting documents, linked invoices and release postings, plus a proposed next LC voucher
 * number and the outlets' base currencies. Each public method first points the shared objDB field
 * at the company database. When bAuditLog is set, it also creates the objUtilities and
 * objSecurityLog fields, which its finally block reuses for a second log entry. Year-split tables
 * are addressed by appending a year index to their names, and the LC loader walks every index from
 * 0 up to FConvert.GetYearId. Errors raised inside each try block are caught, so callers get null
 * or whatever string had been built instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;

using Focus.Common;
using Focus.Common.BL;
using Focus.Common.DataStructs;
using System.Data.SqlClient;


using Focus.CreditManagement.DataStructs;
using Focus.TranSettings.DataStructs;

namespace Focus.CreditManagement.BL
{
    public partial class LetterOfCredit: ILetterOfCredit
    {
        /// <summary>
        /// Looks up the LC by iVoucherId when strLCVoucherNo is empty, otherwise by voucher number.
        /// It fills the scalar fields from mCore_LetterOfCredit, then ValueUtilized,
        /// SupportingDocument, LCVoucherDetails and lstLCReleaseDetails in that order. Every later
        /// step keys on the VoucherID read in the first step, so that step must stay first.
        /// </summary>
        public LetterOfCreditStruct LoadLCVoucherDetails(int iCompanyId,int iVoucherId, string strLCVoucherNo)
        {
            //Gets the Database from Connection Pool.
            objDB = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            // Carries the result of the opening UpdateLog call into the closing call in the
            // finally block.
            int iEventRetVal = 0;

            // Audit Logging 
            if (bAuditLog == true)
            {
                // These are instance fields. The finally block reuses this same log object, which
                // exists only if bAuditLog was true here, and both blocks test the same flag.
                objUtilities = new Utilities();
                objSecurityLog = new SecurityLog();
                // Set Audit Log Values
                objSecurityLog.ActionId = LogActions.ViewList;
                objSecurityLog.ActionType = AuditActionType.Information;
                objSecurityLog.ModuleId = MenuTypes.LetterOfCredit;
                // RecordId holds iVoucherId even when the lookup goes by voucher number, in which
                // case the number is stored in StringVal below.
                objSecurityLog.RecordId = iVoucherId;
                objSecurityLog.ScreenId = (int)Focus.CreditManagement.DataStructs.Screens.LCUtilization;
                objSecurityLog.LogId = iAuditLogId;
                objSecurityLog.Source = iAuditSource;
                objSecurityLog.StringVal = strLCVoucherNo;
                iEventRetVal = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iEventRetVal, m_objCalType);
            }

            using (DbConnection objconn = objDB.CreateConnection())
            {
                DbCommand objCmd;
                // Created before the try so the catch blocks can reach it. If the main query
                // returns no row, this empty instance stays in place and its VoucherID drives
                // every later query.
                LetterOfCreditStruct objLCUtilization = new LetterOfCreditStruct();
                objconn.Open();
                try
                {
                    // Reads the company decimal-format preference from the current year's
                    // preference table and uses it as the scale for money casts. With a value of
                    // 2, an mLCValue of 1234.5678 comes back as 1234.57 from cast(... as
                    // numeric(28,2)). If no row exists, ExecuteScalar returns null and
                    // Convert.ToInt32 turns that into 0 decimal places.
                    string yearQry = string.Format("select iValue from cCore_PreferenceVal_{0} with (ReadUncommitted) where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.CompanyDecimalFormat), 0);
                    int RoundOff = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, yearQry));

                    string query = "";
                    // Rows with iStatusID 5 are excluded in both forms. A null voucher number is
                    // not equal to string.Empty, so it takes the number-based branch and is bound
                    // as an empty string by the parameter below.
                    if (strLCVoucherNo == string.Empty)
                    {
                        query = String.Format(@"Select iLetterOfCreditId,sVoucherNo,iDate,sLCNumber,IsNull(sLCDescription,'') sLCDescription,iTransactionType,iAccountId,iIssueingBankId,
                                                                   iReceivingBankId,iDateOfIssue,iExpiryDate,iLCTypeId,cast(mLCValue as numeric(28,{1})) mLCValue,iCurrencyId,mExchangeRate,
                                                                   iCreditLimitTypeId,iRevolvingTypeId,iStatusID ,isnull(iAtSightUsanceType,0) iAtSightUsanceType,isnull(dMarginAmount,0) dMarginAmount,isnull(iMarginAccount,0)iMarginAccount,isnull(iMarginTransId,0)iMarginTransId,sReceivingBank
                                                                   ,isnull(iNoOfDays,0) iNoOfDays,isnull(iFATag,0) iFATag from mCore_LetterOfCredit where iStatusID<>5 and iLetterOfCreditId = {0} ", iVoucherId, RoundOff);
                    }
                    else
                    {
                        // Only {1} appears in this text. The voucher number reaches SQL through
                        // the @VoucherNo parameter, not through formatting.
                        query = String.Format(@"Select iLetterOfCreditId,sVoucherNo,iDate,sLCNumber,IsNull(sLCDescription,'') sLCDescription,iTransactionType,iAccountId,iIssueingBankId,
                                                                   iReceivingBankId,iDateOfIssue,iExpiryDate,iLCTypeId,cast(mLCValue as numeric(28,{1})) mLCValue,iCurrencyId,mExchangeRate,
                                                                   iCreditLimitTypeId,iRevolvingTypeId,iStatusID ,isnull(iAtSightUsanceType,0) iAtSightUsanceType,isnull(dMarginAmount,0) dMarginAmount,isnull(iMarginAccount,0)iMarginAccount,isnull(iMarginTransId,0)iMarginTransId,sReceivingBank
                                                                   ,isnull(iNoOfDays,0) iNoOfDays,isnull(iFATag,0) iFATag from mCore_LetterOfCredit where iStatusID<>5 and sVoucherNo = @VoucherNo ", strLCVoucherNo, RoundOff);
                    }

                    objCmd = objDB.GetSqlStringCommand(query);
                    if (strLCVoucherNo != string.Empty)
                    {
                        // Added only for the number-based query, because the id-based text has no
                        // @VoucherNo placeholder.
                        objDB.AddInParameter(objCmd, "@VoucherNo", DbType.String, strLCVoucherNo ?? string.Empty);
                    }
                    IDataReader objDR = objDB.ExecuteReader(objCmd);
                    // If more than one row matches, each pass replaces the object, so the last row
                    // read wins. Columns read with a direct cast such as (int) or (string) must
                    // not be NULL, or the cast throws and the method returns null. Columns wrapped
                    // in isnull in the query read as 0 instead.
                    while (objDR.Read())
                    {
                        objLCUtilization = new LetterOfCreditStruct();
                        objLCUtilization.VoucherID = (int)objDR["iLetterOfCreditId"];
                        objLCUtilization.VoucherNo = Convert.ToString(objDR["sVoucherNo"]);
                        objLCUtilization.Date = (int)objDR["iDate"];
                        objLCUtilization.LCNumber = (string)objDR["sLCNumber"];
                        objLCUtilization.LCDescription = (string)objDR["sLCDescription"];
                        // Convert.ToInt16 accepts any integer column type but throws when a value
                        // lies outside the Int16 range of -32768 to 32767.
                        objLCUtilization.TransactionType = Convert.ToInt16(objDR["iTransactionType"]);
                        objLCUtilization.IssuedTo = (int)objDR["iAccountId"];
                        objLCUtilization.IssuingBank = (int)objDR["iIssueingBankId"];
                        objLCUtilization.ReceivingBank = (int)objDR["iReceivingBankId"];
                        objLCUtilization.DateOfIssue = (int)objDR["iDateOfIssue"];
                        objLCUtilization.Expiry = (int)objDR["iExpiryDate"];
                        objLCUtilization.LCType = Convert.ToInt16(objDR["iLCTypeId"]);
                        // mLCValue arrives already rounded to RoundOff places by the SQL cast.
                        objLCUtilization.LCValue = Convert.ToDecimal(objDR["mLCValue"]);
                        objLCUtilization.CurrencyID = (int)objDR["iCurrencyId"];
                        // The exchange rate is kept as a double and later divides each invoice
                        // value in the LCVoucherDetails list.
                        objLCUtilization.ExchangeRate = Convert.ToDouble(objDR["mExchangeRate"]);
                        objLCUtilization.CreditLimitType = Convert.ToInt16(objDR["iCreditLimitTypeId"]);
                        objLCUtilization.RevolvingType = Convert.ToInt16(objDR["iRevolvingTypeId"]);
                        objLCUtilization.Status = Convert.ToInt16(objDR["iStatusID"]);
                        objLCUtilization.AtSightUsanceType = Convert.ToInt16(objDR["iAtSightUsanceType"]);
                        objLCUtilization.MarginAmount = Convert.ToDecimal(objDR["dMarginAmount"]);
                        // Margin account and margin transaction come from isnull-wrapped columns,
                        // so an LC without a margin posting reads both as 0.
                        objLCUtilization.iMarginAccount = Convert.ToInt32(objDR["iMarginAccount"]);
                        objLCUtilization.iMarginTransId = Convert.ToInt64(objDR["iMarginTransId"]);
                        objLCUtilization.sReceivingBankAccountNumber = Convert.ToString(objDR["sReceivingBank"]);
                        objLCUtilization.NoOfDays = Convert.ToInt32(objDR["iNoOfDays"]);
                        objLCUtilization.FATag = Convert.ToInt32(objDR["iFATag"]);
                    }
                    // Closed before the next command is issued. Each later reader is likewise
                    // closed before the following query.
                    objDR.Close();

                    //LC Value Utilized
                    decimal lcUtilized = 0;
                    // Per-year tables run from index 0 to the current year id inclusive, so a year
                    // id of 2 runs three queries. Each year's sum is made positive before it is
                    // added: -500 in year 0 and -300 in year 1 give 800, and +100 with -300 give
                    // 400.
                    for (int i = 0; i <= FConvert.GetYearId(iCompanyId); i++)
                    {
                        // The inner select collects the iRef values of reference rows on vouchers
                        // whose iLCNo is this LC. The outer sum then adds every reference row in
                        // that year sharing those iRef values, not only the rows on the LC
                        // vouchers themselves.
                        query = String.Format(@"select abs(isnull(SUM(isnull(mAmount, 0)), 0)) from tCore_Refrn_{0} where iRef in
                                                                            (
                                                                            select d.iRef from tCore_Header_{0} a join tCore_Header_2_{0} b
                                                                            on a.iHeaderId = b.iHeaderId
                                                                            join tCore_Data_{0} c
                                                                            on a.iHeaderId = c.iHeaderId
                                                                            join tCore_Refrn_{0} d on c.iBodyId = d.iBodyId
                                                                            where b.iLCNo = {1}
                                                                            )", i, objLCUtilization.VoucherID);
                        objCmd = objDB.GetSqlStringCommand(query);
                        // The SQL wraps the SUM in isnull, so a year with no matching rows adds 0
                        // rather than returning NULL.
                        lcUtilized += Convert.ToDecimal(objDB.ExecuteScalar(objCmd));
                    }
                    objLCUtilization.ValueUtilized = lcUtilized;

                    //Load Supporting Document
                    List<SupportingDocument> lstSupportingDocument = new List<SupportingDocument>();
                    // Documents with bMarkDeleted = 1 are skipped. This table is not split by
                    // year, so one query covers the LC.
                    string queryDoc = String.Format(@"Select iLCSupportingDocumentId,sDocumentName,
                                                                           biDocumentData,sDescription from mCore_LCSupportingDocument where bMarkDeleted<>1 and iLetterOfCreditId = {0}", objLCUtilization.VoucherID);
                    objCmd = objDB.GetSqlStringCommand(queryDoc);
                    IDataReader objDocdr = objDB.ExecuteReader(objCmd);
                    while (objDocdr.Read())
                    {
                        SupportingDocument objSupportingDocument = new SupportingDocument();
                        Common.DataStructs.DocumentData docData = new Common.DataStructs.DocumentData();
                        objSupportingDocument.SupportingDocID = (int)objDocdr["iLCSupportingDocumentId"];
                        docData.FileName = Convert.ToString(objDocdr["sDocumentName"]);
                        // A NULL column comes back as DBNull, whose ToString() is empty, so
                        // FileData is left unset rather than cast from DBNull.
                        if ((objDocdr["biDocumentData"] != null) && (objDocdr["biDocumentData"].ToString() != string.Empty))
                        {
                            docData.FileData = (byte[])objDocdr["biDocumentData"];
                        }
                        objSupportingDocument.DocumentData = docData;
                        // sDescription is cast directly, so a NULL description throws and ends the
                        // whole load with null.
                        objSupportingDocument.Description = (string)objDocdr["sDescription"];
                        lstSupportingDocument.Add(objSupportingDocument);
                    }
                    objDocdr.Close();
                    // An LC with no documents gets an empty array, not null.
                    objLCUtilization.SupportingDocument = lstSupportingDocument.ToArray();

                    List<LCVoucherDetails> lstLCVoucherDetails = new List<LCVoucherDetails>();
                    query = "";
                    // Invoices from every year go into one list in year order from 0 upward, over
                    // the same year range as the utilized-value loop.
                    for (int i = 0; i <= FConvert.GetYearId(iCompanyId); i++)
                    {
                        if (strLCVoucherNo == string.Empty)
                        {
                            // Without a voucher number, the T-SQL chooses which vouchers to list.
                            // The mask 65280 keeps bits 8 to 15 of iVoucherType, so a type of 2561
                            // compares as 2560. If this LC has any 2560-class voucher in the year
                            // and vmCore_Links_{i} holds a link from base 2560 to 768, it lists
                            // the 768-class vouchers reached from those transactions through
                            // tCore_Links. With no such link it lists the 2560-class vouchers
                            // themselves, and with no 2560-class voucher it lists the 768-class
                            // ones.
                            query = String.Format(@"If (Select Count(*) from tCore_Header_{1} inner join tCore_Header_2_{1} On tCore_Header_2_{1}.iHeaderId=tCore_Header_{1}.iHeaderId Where tCore_Header_2_{1}.iLCNo= {0} and tCore_Header_{1}.iVoucherType&{2} in (2560)) > 0
                                                                             Begin
	                                                                                If (select count(*) from vmCore_Links_{1} where BaseVoucherId=2560 and LinkVoucherId=768) > 0
	                                                                                Begin
		                                                                                Select H2.sVoucherNo InvoiceNo,sName As VoucherType, sum(abs(D2.mAmount1)) InvoiceValue, H2.iDate InvoiceDate,
			                                                                                D2.iDueDate DueDate, tCore_Data_{1}.iTransactionId, H2.iHeaderId,H2.iVoucherType
		                                                                                From    tCore_Header_2_{1} inner join
				                                                                                tCore_Header_{1} On tCore_Header_{1}.iHeaderId=tCore_Header_2_{1}.iHeaderId inner join
				                                                                                tCore_Data_{1} on tCore_Data_{1}.iHeaderId=tCore_Header_{1}.iHeaderId inner join
				                                                                                tCore_Links_{1} On tCore_Links_{1}.iRefId = tCore_Data_{1}.iTransactionId inner join
				                                                                                tCore_Data_{1} D2 on D2.iTransactionId=tCore_Links_{1}.iTransactionId inner join
				                                                                                tCore_Header_{1} H2 on H2.iHeaderId = D2.iHeaderId inner join 
				                                                                                cCore_Vouchers_{1} on cCore_Vouchers_{1}.iVoucherType =H2.iVoucherType
		                                                                                Where  tCore_Header_2_{1}.iLCNo= {0} and D2.iAuthStatus=1 and H2.bSuspended=0 and H2.bCancelled=0 and D2.iType=0 and tCore_Header_2_{1}.iLCNo > 0 
				                                                                                and H2.iVoucherType&{2} in (768)
		                                                                                Group By H2.sVoucherNo, H2.iDate , D2.iDueDate,sName, tCore_Data_{1}.iTransactionId, H2.iHeaderId,H2.iVoucherType 
                                                                                        Having sum(abs(D2.mAmount1))  > 0 
	                                                                                End
	                                                                                Else
	                                                                                Begin
		                                                                                Select sVoucherNo InvoiceNo,sName As VoucherType, sum(abs(mAmount1)) InvoiceValue, iDate InvoiceDate,
			                                                                                tCore_Data_{1}.iDueDate DueDate, tCore_Data_{1}.iTransactionId, tCore_Header_{1}.iHeaderId,tCore_Header_{1}.iVoucherType
		                                                                                From   tCore_Header_2_{1} inner join
				                                                                                tCore_Header_{1} on tCore_Header_{1}.iHeaderId = tCore_Header_2_{1}.iHeaderId inner join 
				                                                                                tCore_Data_{1} on tCore_Data_{1}.iHeaderId=tCore_Header_2_{1}.iHeaderId inner join
				                                                                                cCore_Vouchers_{1} on cCore_Vouchers_{1}.iVoucherType =tCore_Header_{1}.iVoucherType
		                                                                                Where  tCore_Header_2_{1}.iLCNo= {0} and tCore_Data_{1}.iAuthStatus=1 and tCore_Header_{1}.bSuspended=0 and tCore_Header_{1}.bCancelled=0 and iType=0 and tCore_Header_2_{1}.iLCNo > 0 
				                                                                                and tCore_Header_{1}.iVoucherType&{2} in (2560)
		                                                                                Group By tCore_Header_{1}.sVoucherNo, tCore_Header_{1}.iDate , tCore_Data_{1}.iDueDate,sName, tCore_Data_{1}.iTransactionId, tCore_Header_{1}.iHeaderId,tCore_Header_{1}.iVoucherType 
                                                                                        Having sum(abs(mAmount1))  > 0 
	                                                                                End
                                                                                End
                                                                                Else
                                                                                Begin
	                                                                                Select sVoucherNo InvoiceNo,sName As VoucherType, sum(abs(mAmount1)) InvoiceValue, iDate InvoiceDate,
			                                                                                tCore_Data_{1}.iDueDate DueDate, tCore_Data_{1}.iTransactionId, tCore_Header_{1}.iHeaderId,tCore_Header_{1}.iVoucherType
	                                                                                From   tCore_Header_2_{1} inner join
		                                                                                tCore_Header_{1} on tCore_Header_{1}.iHeaderId = tCore_Header_2_{1}.iHeaderId inner join 
		                                                                                tCore_Data_{1} on tCore_Data_{1}.iHeaderId=tCore_Header_2_{1}.iHeaderId inner join
		                                                                                cCore_Vouchers_{1} on cCore_Vouchers_{1}.iVoucherType =tCore_Header_{1}.iVoucherType
	                                                                                Where  tCore_Header_2_{1}.iLCNo= {0} and tCore_Data_{1}.iAuthStatus=1 and tCore_Header_{1}.bSuspended=0 and tCore_Header_{1}.bCancelled=0 and iType=0 and tCore_Header_2_{1}.iLCNo > 0 
		                                                                                and tCore_Header_{1}.iVoucherType&{2} in (768)
	                                                                                Group By tCore_Header_{1}.sVoucherNo, tCore_Header_{1}.iDate , tCore_Data_{1}.iDueDate,sName, tCore_Data_{1}.iTransactionId, tCore_Header_{1}.iHeaderId,tCore_Header_{1}.iVoucherType 
                                                                                    Having sum(abs(mAmount1))  > 0 
                                                                             End ", objLCUtilization.VoucherID, i, 65280);
                        }
                        else
                        {
                            // With a voucher number, the choice is made inside one SELECT: the
                            // CASE yields 2560 when this LC has any 2560-class voucher in the year
                            // and 768 otherwise, with no look at vmCore_Links. In every branch
                            // only rows with iAuthStatus 1, iType 0, not suspended or cancelled
                            // and iLCNo above 0 count. Amounts are summed as absolute values per
                            // voucher, transaction and due date, and groups totalling 0 are
                            // dropped by HAVING.
                            query = String.Format(@"Select sVoucherNo InvoiceNo,sName As VoucherType, sum(abs(mAmount1)) InvoiceValue, iDate InvoiceDate,
                                                                                tCore_Data_{1}.iDueDate DueDate, tCore_Data_{1}.iTransactionId, tCore_Header_{1}.iHeaderId,tCore_Header_{1}.iVoucherType
                                                                        From   tCore_Header_2_{1} inner join 
                                                                                tCore_Header_{1} on tCore_Header_{1}.iHeaderId=tCore_Header_2_{1}.iHeaderId inner join 
                                                                                tCore_Data_{1} on tCore_Data_{1}.iHeaderId=tCore_Header_2_{1}.iHeaderId inner join
                                                                                cCore_Vouchers_{1} on cCore_Vouchers_{1}.iVoucherType =tCore_Header_{1}.iVoucherType
                                                                        Where  tCore_Header_2_{1}.iLCNo= {0} and tCore_Data_{1}.iAuthStatus=1 and tCore_Header_{1}.bSuspended=0 and tCore_Header_{1}.bCancelled=0 and iType=0 and tCore_Header_2_{1}.iLCNo > 0 and 
                                                                        tCore_Header_{1}.iVoucherType&{2} in (Case When 
								                                                                        (Select Count(*) from tCore_Header_{1} inner join tCore_Header_2_{1} On tCore_Header_2_{1}.iHeaderId=tCore_Header_{1}.iHeaderId 
                                                                                                Where tCore_Header_2_{1}.iLCNo= {0} and tCore_Header_{1}.iVoucherType&{2} in (2560)) > 0 then 2560 else 768 end)
                                                                        Group By tCore_Header_{1}.sVoucherNo, tCore_Header_{1}.iDate , tCore_Data_{1}.iDueDate,sName, tCore_Data_{1}.iTransactionId, tCore_Header_{1}.iHeaderId,tCore_Header_{1}.iVoucherType 
                                                                        Having sum(abs(mAmount1))  > 0 ", objLCUtilization.VoucherID, i, 65280);
                        }
                        objCmd = objDB.GetSqlStringCommand(query);
                        // Each year's reader is closed at the end of its pass, before the next
                        // year's command runs.
                        IDataReader objLCVoucherDetailsdr = objDB.ExecuteReader(objCmd);
                        while (objLCVoucherDetailsdr.Read())
                        {
                            LCVoucherDetails objLCVoucherDetails = new LCVoucherDetails();
                            // Every invoice starts unselected.
                            objLCVoucherDetails.bSelected = false;
                            objLCVoucherDetails.InvoiceNo = Convert.ToString(objLCVoucherDetailsdr["InvoiceNo"]);
                            objLCVoucherDetails.VoucherType = Convert.ToString(objLCVoucherDetailsdr["VoucherType"]);
                            // When the LC's exchange rate is positive, the summed mAmount1 is
                            // divided by it, so 1000 at a rate of 4 becomes "250". A zero or
                            // negative rate leaves the amount unconverted. Either way the value is
                            // stored as a string.
                            if (objLCUtilization.ExchangeRate > 0)
                            {
                                objLCVoucherDetails.InvoiceValue = Convert.ToString(Convert.ToDouble(objLCVoucherDetailsdr["InvoiceValue"]) / objLCUtilization.ExchangeRate);
                            }
                            else
                            {
                                objLCVoucherDetails.InvoiceValue = Convert.ToString(objLCVoucherDetailsdr["InvoiceValue"]);
                            }
                            // Invoice and due dates are kept as the text of their integer column
                            // values.
                            objLCVoucherDetails.InvoiceDate = Convert.ToString(objLCVoucherDetailsdr["InvoiceDate"]);
                            objLCVoucherDetails.DueDate = Convert.ToString(objLCVoucherDetailsdr["DueDate"]);
                            objLCVoucherDetails.iVoucherTransId = Convert.ToInt64(objLCVoucherDetailsdr["iTransactionId"]);
                            objLCVoucherDetails.iHeaderId = Convert.ToInt32(objLCVoucherDetailsdr["iHeaderId"]);
                            objLCVoucherDetails.iVouchertype = Convert.ToInt32(objLCVoucherDetailsdr["iVouchertype"]);
                            lstLCVoucherDetails.Add(objLCVoucherDetails);
                        }
                        objLCVoucherDetailsdr.Close();
                    }
                    // An LC with no qualifying invoices in any year gets an empty array.
                    objLCUtilization.LCVoucherDetails = lstLCVoucherDetails.ToArray();

                    // Releasing Part
                    List<LCReleaseDetails> lstLCReleaseDetails = new List<LCReleaseDetails>();
                    // Release postings come from tCore_LCPostingDetails, which has no year suffix,
                    // so one query covers all years. dTRAmount is cast to the company's RoundOff
                    // scale like mLCValue. The optional interest and day-count columns are wrapped
                    // in isnull and read as 0 when unset.
                    string queryRelease = String.Format(@"Select iLCId,
                    iPurOrSalTransId,iPostingTypeId,iReleasedDate,sBLNo,iTRAccountId,isnull(cast(dTRAmount as decimal(18,{2})),0)  dTRAmount,iAcceptanceAccountId,iNoOfDays,sTRReferenceNo
                    ,iPayOrRecTransId,iTRPayOrRecTransId,iTRPDCTransId,iAcceptancePayOrRecTransId,iAcceptancePDCTransId,iAcceptanceDueDate,isnull(iTRNOOfDays,0) iTRNOOfDays,
                    isnull(iInterestAccount,0) iInterestAccount,isnull(dInterestRate,0) dInterestRate,isnull(iPostingFrequency,0) iPostingFrequency,isnull(iInterestCal,0) iInterestCal,isnull(iInterestTransId,0) iInterestTransId
                    From   tCore_LCPostingDetails Where  iLCId={0} ", objLCUtilization.VoucherID, FConvert.GetYearId(iCompanyId), RoundOff);
                    objCmd = objDB.GetSqlStringCommand(queryRelease);
                    IDataReader objReleaseLCdr = objDB.ExecuteReader(objCmd);
                    while (objReleaseLCdr.Read())
                    {
                        LCReleaseDetails objLCReleaseDetails = new LCReleaseDetails();
                        objLCReleaseDetails.iLCId = Convert.ToInt32(objReleaseLCdr["iLCId"]); ;
                        objLCReleaseDetails.iPurOrSalTransId = Convert.ToInt64(objReleaseLCdr["iPurOrSalTransId"]);
                        objLCReleaseDetails.iPostingTypeId = Convert.ToInt32(objReleaseLCdr["iPostingTypeId"]);
                        objLCReleaseDetails.iReleasedDate = Convert.ToInt32(objReleaseLCdr["iReleasedDate"]);
                        objLCReleaseDetails.sBLNo = Convert.ToString(objReleaseLCdr["sBLNo"]);
                        objLCReleaseDetails.iTRAccountId = Convert.ToInt32(objReleaseLCdr["iTRAccountId"]);
                        objLCReleaseDetails.dTRAmount = Convert.ToDecimal(objReleaseLCdr["dTRAmount"]);
                        objLCReleaseDetails.iAcceptanceAccountId = Convert.ToInt32(objReleaseLCdr["iAcceptanceAccountId"]);
                        objLCReleaseDetails.iNoOfDays = Convert.ToInt32(objReleaseLCdr["iNoOfDays"]);
                        // The iTRNOOfDays column is stored in the TRNOfDays property.
                        objLCReleaseDetails.TRNOfDays = Convert.ToInt32(objReleaseLCdr["iTRNOOfDays"]);
                        objLCReleaseDetails.sTRReferenceNo = Convert.ToString(objReleaseLCdr["sTRReferenceNo"]);
                        objLCReleaseDetails.iPayOrRecTransId = Convert.ToInt64(objReleaseLCdr["iPayOrRecTransId"]);
                        objLCReleaseDetails.iTRPayOrRecTransId = Convert.ToInt64(objReleaseLCdr["iTRPayOrRecTransId"]);
                        objLCReleaseDetails.iTRPDCTransId = Convert.ToInt64(objReleaseLCdr["iTRPDCTransId"]);
                        objLCReleaseDetails.iAcceptancePayOrRecTransId = Convert.ToInt64(objReleaseLCdr["iAcceptancePayOrRecTransId"]);
                        objLCReleaseDetails.iAcceptancePDCTransId = Convert.ToInt64(objReleaseLCdr["iAcceptancePDCTransId"]);
                        objLCReleaseDetails.iAcceptanceDueDate = Convert.ToInt32(objReleaseLCdr["iAcceptanceDueDate"]);
                        objLCReleaseDetails.iInterestAccount = Convert.ToInt32(objReleaseLCdr["iInterestAccount"]);
                        objLCReleaseDetails.dInterestRate = Convert.ToDecimal(objReleaseLCdr["dInterestRate"]);
                        objLCReleaseDetails.iPostingFrequency = Convert.ToInt16(objReleaseLCdr["iPostingFrequency"]);
                        objLCReleaseDetails.iInterestCal = Convert.ToInt16(objReleaseLCdr["iInterestCal"]);
                        objLCReleaseDetails.iInterestTransId = Convert.ToInt64(objReleaseLCdr["iInterestTransId"]);
                        lstLCReleaseDetails.Add(objLCReleaseDetails);
                    }
                   
                    objReleaseLCdr.Close();
                    // An LC without release postings gets an empty array.
                    objLCUtilization.lstLCReleaseDetails = lstLCReleaseDetails.ToArray();

                    // Returning inside try still runs the finally block, so the closing audit
                    // entry is written on success as well.
                    return objLCUtilization;
                }

                catch (SqlException sqlex)
                {
                    // Any SQL error in the steps above ends the whole load: the caller gets null,
                    // never a partly filled record.
                    objLCUtilization.VoucherID = -1;
                    objLCUtilization.VoucherNo = sqlex.ToString();
                    return null;
                }
                catch (Exception ex)
                {
                    // Other exceptions, including failed casts of NULL columns and Int16
                    // overflows, are handled the same way and also yield null.
                    objLCUtilization.VoucherID = -1;
                    objLCUtilization.VoucherNo = ex.ToString();
                    return null;
                }
                finally
                {
                    // Audit Logging 
                    if (bAuditLog == true)
                    {
                        objSecurityLog.ActionType = AuditActionType.Error;
                        objSecurityLog.Result = -1;
                        // The closing entry reuses the log object filled at the start of the call,
                        // together with the iEventRetVal returned then.
                        iEventRetVal = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iEventRetVal, m_objCalType);
                    }
                    objconn.Close();
                }
            }
        }

        /// <summary>
        /// Proposes the next LC voucher number by passing the sVoucherNo of the highest-id LC whose
        /// status is not 5 to FConvert.GetNextNo. When no such LC exists, the result is LC_1.
        /// </summary>
        public string GetLCVoucherNo(int iCompanyId)
        {
            string sLCNumber = string.Empty;

            //Gets the Database from Connection Pool.
            objDB = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            int iEventRetVal = 0;

            // Audit Logging 
            if (bAuditLog == true)
            {
                objUtilities = new Utilities();
                objSecurityLog = new SecurityLog();
                // Set Audit Log Values
                objSecurityLog.ActionId = LogActions.ViewList;
                objSecurityLog.ActionType = AuditActionType.Information;
                objSecurityLog.ModuleId = MenuTypes.LetterOfCredit;
                // RecordId is 0 because the lookup does not concern one particular LC.
                objSecurityLog.RecordId = 0;
                objSecurityLog.ScreenId = (int)Focus.CreditManagement.DataStructs.Screens.LCUtilization;
                objSecurityLog.LogId = iAuditLogId;
                objSecurityLog.Source = iAuditSource;
                iEventRetVal = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iEventRetVal, m_objCalType);
            }

            using (DbConnection objconn = objDB.CreateConnection())
            {
                LetterOfCreditStruct objLCLetterOfCredit = new LetterOfCreditStruct();
                objconn.Open();
                try
                {
                    DbCommand objCmd;
                    // Ordering by iLetterOfCreditId descending means the most recently inserted LC
                    // by id drives the sequence, whatever its voucher number text.
                    string query = String.Format(@"select top 1 sVoucherNo from mCore_LetterOfCredit where iStatusID<>5 order by iLetterOfCreditId desc", iCompanyId);
                    objCmd = objDB.GetSqlStringCommand(query);
                    using (IDataReader objDR = objDB.ExecuteReader(objCmd))
                    {
                        // top 1 limits the result to at most one row, so this loop runs zero or
                        // one time.
                        while (objDR.Read())
                        {
                            sLCNumber = Convert.ToString(objDR["sVoucherNo"]);
                            sLCNumber = FConvert.GetNextNo(sLCNumber);
                        }

                        // Covers both an empty table and a GetNextNo result that is null or empty.
                        if (string.IsNullOrEmpty(sLCNumber))
                        {
                            sLCNumber = "LC_1";
                        }
                        objDR.Close();
                        objDR.Dispose();
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    // Audit Logging 
                    if (bAuditLog == true)
                    {
                        objSecurityLog.ActionType = AuditActionType.Error;
                        objSecurityLog.RecordId = 0;

                        objSecurityLog.Result = -1;
                        // The proposed number is recorded with the closing audit entry.
                        objSecurityLog.StringVal = sLCNumber;
                        iEventRetVal = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iEventRetVal, m_objCalType);
                    }
                }
            }
            // If the query fails before a row is read, the exception is swallowed and the LC_1
            // default is skipped, so an empty string is returned. If GetNextNo throws, the
            // unchanged last voucher number is returned instead.
            return sLCNumber;
        }

        /// <summary>
        /// Returns the distinct iBaseCurrency values of vmPos_Outlet joined by commas, such as 1,7
        /// for outlets using two base currencies, and an empty string when there are none.
        /// </summary>
        public string GetInlandCurrency(int iCompanyId)
        {
            //Gets the Database from Connection Pool.
            objDB = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            // Same audit pattern as the LC loader: the opening entry's result is passed into the
            // closing one.
            int iEventRetVal = 0;

            // Audit Logging 
            if (bAuditLog == true)
            {
                objUtilities = new Utilities();
                objSecurityLog = new SecurityLog();
                // Set Audit Log Values
                objSecurityLog.ActionId = LogActions.ViewList;
                objSecurityLog.ActionType = AuditActionType.Information;
                objSecurityLog.ModuleId = MenuTypes.LetterOfCredit;
                objSecurityLog.RecordId = 0;
                objSecurityLog.ScreenId = (int)Focus.CreditManagement.DataStructs.Screens.LCUtilization;
                objSecurityLog.LogId = iAuditLogId;
                objSecurityLog.Source = iAuditSource;
                iEventRetVal = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iEventRetVal, m_objCalType);
            }
            string sqlCommand = string.Empty;
            string sInlandCurrency = string.Empty;

            using (DbConnection objconn = objDB.CreateConnection())
            {
                objconn.Open();
                try
                {
                    // DISTINCT keeps one entry per currency across outlets. With no ORDER BY, the
                    // order of values is whatever the server returns.
                    string query = String.Format(@"select distinct iBaseCurrency from vmPos_Outlet");
                    // The using statement has no braces and governs the while loop, so the reader
                    // is disposed once the loop ends.
                    using (IDataReader objInlandCurdr = objDB.ExecuteReader(CommandType.Text, query))
                    while (objInlandCurdr.Read())
                    {
                        // Each value is followed by a comma, so rows 1 and 7 build "1,7," before
                        // the trim.
                        sInlandCurrency = sInlandCurrency + objInlandCurdr["iBaseCurrency"].ToString() + ",";
                    }
                    // TrimEnd strips every trailing comma, turning "1,7," into "1,7". With no rows
                    // the string stays empty.
                    sInlandCurrency = sInlandCurrency.TrimEnd(new char[] { ',' });                    
                }
                catch (Exception)
                {
                }
                finally
                {

                    // Audit Logging 
                    if (bAuditLog == true)
                    {
                        objSecurityLog.ActionType = AuditActionType.Error;
                        objSecurityLog.RecordId = 0;

                        objSecurityLog.Result = -1;
                        // The currency list is recorded with the closing audit entry.
                        objSecurityLog.StringVal = sInlandCurrency;
                        iEventRetVal = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iEventRetVal, m_objCalType);
                    }
                }

            }
            // On a query error the exception is swallowed, and whatever had been built is
            // returned. That may be empty, or untrimmed if the failure came mid-loop.
            return sInlandCurrency;
        }
    }
}
