/*
 * Builds an account's reconciliation statement from its voucher lines and posts clearances against
 * them. ReadLines loads the login year's lines up to the end date, with any clearance each has,
 * along with the year's opening balance. SetBalances works out the balances from all of those
 * lines. SelectLines filters and orders the ones the request shows, and SetRows pages them into
 * grid rows whose cells follow the column list from GetAllFields. GetBankReconciliation,
 * GetCrDrBalance and GetFocusData chain these steps for their screens. PostBRS writes or deletes
 * the rows in tCore_BankReconciliation that ReadLines joins back in.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.DatabaseFactory;

namespace Focus.CoreTransaction.BL
{
    /// <summary>
    /// The statement of a bank (or customer/vendor) account: its voucher lines of the login year
    /// with their clearances, the balances, and the clearances posted.
    /// </summary>
    public partial class BankReconciliation
    {
        /// <summary>
        /// The account's lines up to the end date (0: all) and its opening balance of the year,
        /// read as the account balances are (iCode's lines by mAmount1, iBookNo's by mAmount2).
        /// </summary>
        private static List<BankReconciliationLine> ReadLines(int iCompanyId, int iAccountId, int iEndDate, ref decimal dOpeningBalance)
        {
            // The year id picks the per-year tables, whose names are suffixed with it, and is
            // stamped on every line read.
            byte iYearId = FConvert.GetYearId(iCompanyId);
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            CreateTables(objDb);
            int iErrorNo = 0;
            string strError = string.Empty;
            // ReadLines is static, so the check runs on a new instance. It decides whether
            // R.sBRSUser can be named in the query at all, because naming a missing column would
            // fail it; when the column is absent, every line reads an empty user.
            bool bUser = new BankReconciliation().CheckBRSUserFieldExistance(iCompanyId, ref iErrorNo, ref strError);
            // The account may appear as iCode or as iBookNo, and the amount is mAmount1 where it
            // is iCode and mAmount2 where it is iBookNo. Only lines that update the accounts, have
            // an auth status below 2 and sit in unsuspended headers are read. There is no
            // start-date filter, because the earlier lines feed the opening balance. The left join
            // gives uncleared lines a clearance date of 0.
            DbCommand dbCmd = objDb.GetSqlStringCommand(string.Format(@"select D.iTransactionId, D.iBodyId, H.iDate, H.sVoucherNo, H.iVoucherType, isnull(V.sName, '') sVoucherName,
    case when D.iCode = @Account then D.mAmount1 else D.mAmount2 end mAmount, D.iCode, isnull(C.sName, '') sCode, isnull(B.sName, '') sBookNo,
    isnull(T.sChequeNo, '') sChequeNo, isnull(R.iClearanceDate, 0) iClearanceDate, {1} sBRSUser
from tCore_Data_{0} D
join tCore_Header_{0} H on H.iHeaderId = D.iHeaderId
left join cCore_Vouchers_{0} V on V.iVoucherType = H.iVoucherType
left join mCore_Account C on C.iMasterId = D.iCode
left join mCore_Account B on B.iMasterId = D.iBookNo
left join vCore_TranData_{0} T on T.iBodyId = D.iBodyId
left join tCore_BankReconciliation R on R.iTransactionId = D.iTransactionId
where (D.iCode = @Account or D.iBookNo = @Account) and D.bUpdateFA = 1 and bSuspendUpdateFA = 0 and D.iAuthStatus < 2 and H.bSuspended = 0
    and (@EndDate = 0 or H.iDate <= @EndDate)", iYearId, bUser ? "isnull(R.sBRSUser, '')" : "''"));
            objDb.AddInParameter(dbCmd, "@Account", DbType.Int32, iAccountId);
            objDb.AddInParameter(dbCmd, "@EndDate", DbType.Int32, iEndDate);
            List<BankReconciliationLine> lstLines = new List<BankReconciliationLine>();
            foreach (DataRow dr in objDb.ExecuteDataSet(dbCmd).Tables[0].Rows)
            {
                lstLines.Add(new BankReconciliationLine
                {
                    TransactionId = Convert.ToInt64(dr["iTransactionId"]),
                    BodyId = Convert.ToInt32(dr["iBodyId"]),
                    YearId = iYearId,
                    Date = Convert.ToInt32(dr["iDate"]),
                    VoucherNo = Convert.ToString(dr["sVoucherNo"]),
                    VoucherType = Convert.ToInt32(dr["iVoucherType"]),
                    VoucherTypeName = Convert.ToString(dr["sVoucherName"]),
                    AccountId = Convert.ToInt32(dr["iCode"]),
                    AccountName = Convert.ToString(dr["sCode"]),
                    BookName = Convert.ToString(dr["sBookNo"]),
                    ChequeNo = Convert.ToString(dr["sChequeNo"]),
                    Amount = Convert.ToDecimal(dr["mAmount"]),
                    ClearanceDate = Convert.ToInt32(dr["iClearanceDate"]),
                    BRSUser = Convert.ToString(dr["sBRSUser"])
                });
            }

            dOpeningBalance = 0;
            // With a year id of 0, no opening table is read and the opening balance stays 0.
            if (iYearId != 0)
            {
                // Sums the account's opening balances from the year's opening table, counting only
                // rows with bUpdateFA set.
                DbCommand dbOpening = objDb.GetSqlStringCommand(string.Format("select isnull(sum(mBalance), 0) from tCore_abalsOb_{0} where iAccount = @Account and bUpdateFA = 1", iYearId));
                objDb.AddInParameter(dbOpening, "@Account", DbType.Int32, iAccountId);
                dOpeningBalance = Convert.ToDecimal(objDb.ExecuteScalar(dbOpening));
            }
            return lstLines;
        }

        /// <summary>
        /// The balances of the period (amounts below 0 are debits): the opening balance (the
        /// year's opening and the lines before the start date), the book balance at the end
        /// date, the debits and credits not cleared by the end date, and the balance as per bank
        /// (the book balance without those).
        /// </summary>
        public static void SetBalances(BankReconciliationDtls objBRSStruct, IEnumerable<BankReconciliationLine> lstLines, decimal dYearOpening, int iStartDate, int iEndDate)
        {
            // The end date is applied again here so that any list can be passed in; an end date of
            // 0 keeps every line.
            List<BankReconciliationLine> lstTillEnd = lstLines.Where(p => iEndDate == 0 || p.Date <= iEndDate).ToList();
            // A line is outstanding when it was never cleared, or when it was cleared after the
            // end date, so a line counts as cleared only from its clearance date on.
            List<BankReconciliationLine> lstUncleared = lstTillEnd.Where(p => p.ClearanceDate == 0 || (iEndDate != 0 && p.ClearanceDate > iEndDate)).ToList();
            // The opening balance adds the lines before the start date, and a start date of 0 adds
            // none. The book balance below adds every line up to the end date.
            objBRSStruct.OpeningBalance = dYearOpening + lstTillEnd.Where(p => p.Date < iStartDate).Sum(p => p.Amount);
            objBRSStruct.BookBalance = dYearOpening + lstTillEnd.Sum(p => p.Amount);
            objBRSStruct.OutDebit = lstUncleared.Sum(p => p.Debit);
            objBRSStruct.OutCredit = lstUncleared.Sum(p => p.Credit);
            // Outstanding debits are added back and outstanding credits taken off: a book balance
            // of 1000 with 200 in outstanding debits and 50 in outstanding credits gives 1150.
            // ClearedBalance is set to the same figure.
            objBRSStruct.BankBalance = objBRSStruct.BookBalance + objBRSStruct.OutDebit - objBRSStruct.OutCredit;
            objBRSStruct.ClearedBalance = objBRSStruct.BankBalance;
        }

        /// <summary>
        /// The lines the request shows, in its order: of the period (a 0 date is open), with its
        /// cheque number when one is asked, pending (Status 0), cleared (1) or all, debits only
        /// (DebitCredit 1), credits only (2) or both; the statement import (ScreenTypeId BRS)
        /// takes every line of the period. SelectionOrder 1 is by date, 2 by number, 3 by cheque.
        /// </summary>
        public static List<BankReconciliationLine> SelectLines(IEnumerable<BankReconciliationLine> lstLines, BRSGet objBRSGet)
        {
            // The import screen keeps only the date, cheque and order choices; status and
            // debit/credit choices are ignored for it.
            bool bImport = objBRSGet.ScreenTypeId == (int)ScreenTypeId.BRS;
            IEnumerable<BankReconciliationLine> lstSelected = lstLines.Where(p => (objBRSGet.FromDate == 0 || p.Date >= objBRSGet.FromDate) && (objBRSGet.ToDate == 0 || p.Date <= objBRSGet.ToDate));
            if (!string.IsNullOrEmpty(objBRSGet.CheckNo))
                lstSelected = lstSelected.Where(p => p.ChequeNo == objBRSGet.CheckNo);
            // A Status other than 0 or 1 keeps both pending and cleared lines; likewise, a
            // DebitCredit other than 1 or 2 keeps both sides.
            if (!bImport && objBRSGet.Status == 0)
                lstSelected = lstSelected.Where(p => p.ClearanceDate == 0);
            else if (!bImport && objBRSGet.Status == 1)
                lstSelected = lstSelected.Where(p => p.ClearanceDate != 0);
            if (!bImport && objBRSGet.DebitCredit == 1)
                lstSelected = lstSelected.Where(p => p.Debit > 0);
            else if (!bImport && objBRSGet.DebitCredit == 2)
                lstSelected = lstSelected.Where(p => p.Credit > 0);
            // The filters above run only here, when the chosen order builds the list. Every order
            // breaks ties by transaction id, so equal keys keep one order across requests and
            // pages stay stable. Numbers and cheques sort as text, so "10" comes before "9". Any
            // SelectionOrder other than 2 or 3 sorts by date.
            switch (objBRSGet.SelectionOrder)
            {
                case 2:
                    return lstSelected.OrderBy(p => p.VoucherNo).ThenBy(p => p.TransactionId).ToList();
                case 3:
                    return lstSelected.OrderBy(p => p.ChequeNo).ThenBy(p => p.TransactionId).ToList();
                default:
                    return lstSelected.OrderBy(p => p.Date).ThenBy(p => p.TransactionId).ToList();
            }
        }

        /// <summary>
        /// One page of the lines (all of them when no page size is sent) as the screens' rows:
        /// the sequence, the check (false), the chosen columns in their order, the year and the
        /// transferred flag (0); and as BankReconciliationStruct for the customer/vendor screen.
        /// </summary>
        public static void SetRows(BankReconciliationDtls objBRSStruct, List<BankReconciliationLine> lstLines, BRSGet objBRSGet, GridCustomization[] arrFields)
        {
            // Only the chosen columns are shown, in column-index order. Fields lists them in the
            // same order, so its k-th name describes cell k + 2 of each row.
            GridCustomization[] arrColumns = arrFields.Where(p => p.Exist).OrderBy(p => p.ColumnIndex).ToArray();
            // TotalRecords counts every selected line, not just those on the page.
            objBRSStruct.TotalRecords = lstLines.Count;
            List<BankReconciliationLine> lstPage = lstLines;
            if (objBRSGet.RecordsCount > 0)
            {
                // A page number of 0 or less reads as page 1. With 25 lines, 10 per page and page
                // 3, 20 lines are skipped and 5 taken, and NumberOfPages is 25 / 10 + 1 = 3.
                objBRSStruct.NumberOfPages = lstLines.Count / objBRSGet.RecordsCount + 1;
                lstPage = lstLines.Skip(Math.Max(objBRSGet.PageNumber - 1, 0) * objBRSGet.RecordsCount).Take(objBRSGet.RecordsCount).ToList();
            }
            else
            {
                objBRSStruct.NumberOfPages = 1;
            }
            objBRSStruct.Fields = arrColumns.Select(p => new Field { FieldName = p.FieldName }).ToArray();
            List<object[]> lstRows = new List<object[]>();
            List<BankReconciliationStruct> lstStructs = new List<BankReconciliationStruct>();
            for (int i = 0; i < lstPage.Count; i++)
            {
                BankReconciliationLine objLine = lstPage[i];
                string strStatus = objLine.ClearanceDate == 0 ? "Pending" : "Cleared";
                // Each row has four cells besides the columns. With 3 columns the row has 7 cells:
                // the sequence at 0, the check at 1, the columns at 2 to 4, the year at 5 and the
                // 0 flag at 6.
                object[] arrRow = new object[arrColumns.Length + 4];
                // The sequence restarts at 1 on every page rather than giving the line's place in
                // the whole list.
                arrRow[0] = i + 1;
                arrRow[1] = false;
                for (int k = 0; k < arrColumns.Length; k++)
                {
                    arrRow[k + 2] = GetValue(objLine, arrColumns[k].FieldName, strStatus);
                }
                arrRow[arrColumns.Length + 2] = objLine.YearId;
                arrRow[arrColumns.Length + 3] = 0;
                lstRows.Add(arrRow);
                // The struct carries the same line for the customer/vendor screen. Its Status (1
                // cleared, 0 pending), ClearenceDate, YearId and string TransactionId are the
                // values PostBRS reads back when the rows are posted.
                lstStructs.Add(new BankReconciliationStruct
                {
                    bBrs = objLine.ClearanceDate != 0,
                    Date = objLine.Date,
                    VoucherNo = objLine.VoucherNo,
                    AccountId = objLine.AccountId,
                    VoucherType = objLine.VoucherTypeName,
                    VoucherDate = Convert.ToString(objLine.Date),
                    ChequeNo = objLine.ChequeNo,
                    BRSStatus = strStatus,
                    Status = (byte)(objLine.ClearanceDate == 0 ? 0 : 1),
                    ClearenceDate = objLine.ClearanceDate,
                    Amount = Convert.ToDouble(objLine.Debit + objLine.Credit),
                    DebitAmount = objLine.Debit,
                    CreditAmount = objLine.Credit,
                    TransactionId = Convert.ToString(objLine.TransactionId),
                    YearId = objLine.YearId
                });
            }
            objBRSStruct.DataArray = lstRows.ToArray();
            objBRSStruct.BankReconciliationStruct = lstStructs.ToArray();
        }

        /// <summary>
        /// Maps a column name from the field list to the line's value. A name outside the list
        /// gives an empty string, so an unknown saved column shows blank cells rather than failing.
        /// </summary>
        private static object GetValue(BankReconciliationLine objLine, string strFieldName, string strStatus)
        {
            switch (strFieldName)
            {
                case "BRSStatus": return strStatus;
                // The Clearance Date column shows 0 for a pending line.
                case "iDueDate": return objLine.ClearanceDate;
                case "sVoucherNo": return objLine.VoucherNo;
                case "Date": return objLine.Date;
                case "DebitAmount": return objLine.Debit;
                case "CreditAmount": return objLine.Credit;
                case "sChequeNo": return objLine.ChequeNo;
                case "iVoucherType": return objLine.VoucherType;
                case "iTransactionId": return Convert.ToString(objLine.TransactionId);
                case "Code": return objLine.AccountName;
                case "BookNo": return objLine.BookName;
                case "Amount": return objLine.Debit + objLine.Credit;
                case "iBodyId": return objLine.BodyId;
                case "BRSUser": return objLine.BRSUser;
                default: return string.Empty;
            }
        }

        /// <summary>
        /// The account's statement for the request (its CompanyId the session's): the balances
        /// and one page of the lines in the chosen columns (the saved ones when none are sent).
        /// An error comes back as ErrorMessege.
        /// </summary>
        public BankReconciliationDtls GetBankReconciliation(BRSGet objBRSGet, int iLanguageId)
        {
            BankReconciliationDtls objBRSStruct = new BankReconciliationDtls { ScreenTypeId = objBRSGet.ScreenTypeId, Source = objBRSGet.Source, LogId = objBRSGet.LogId, ImportFileName = objBRSGet.ImportFileName };
            try
            {
                string strError = string.Empty;
                // Columns sent with the request are used as they are, and the saved layout is read
                // only when none are sent. Any error message from that read is returned even
                // though the statement itself is still built.
                GridCustomization[] arrFields = objBRSGet.GridCustomization;
                if (arrFields == null || arrFields.Length == 0)
                    arrFields = GetAllFields(new GetAllBRSFields { ScreenTypeId = objBRSGet.ScreenTypeId }, ref strError, objBRSGet.CompanyId, iLanguageId);
                decimal dOpening = 0;
                // Lines are read up to ToDate. The balances use all of them while the rows use
                // only what SelectLines keeps, so the filters change the rows but not the
                // balances.
                List<BankReconciliationLine> lstLines = ReadLines(objBRSGet.CompanyId, objBRSGet.CashOrbankCode, objBRSGet.ToDate, ref dOpening);
                SetBalances(objBRSStruct, lstLines, dOpening, objBRSGet.FromDate, objBRSGet.ToDate);
                SetRows(objBRSStruct, SelectLines(lstLines, objBRSGet), objBRSGet, arrFields);
                objBRSStruct.ErrorMessege = strError;
            }
            catch (Exception ex)
            {
                // A failure leaves the struct holding whatever was filled in before it.
                objBRSStruct.ErrorMessege = ex.Message;
            }
            return objBRSStruct;
        }

        /// <summary>
        /// Fills the account's balances of the period into objBRSStruct.
        /// </summary>
        public void GetCrDrBalance(int iCompanyId, ref BankReconciliationDtls objBRSStruct, int iAccountId, int iStartDate, int iEndDate, ScreenTypeId eScreenTypeId, BRSGet objBRSGet)
        {
            decimal dOpening = 0;
            // Reads and balances the lines in the same way as GetBankReconciliation but builds no
            // rows.
            List<BankReconciliationLine> lstLines = ReadLines(iCompanyId, iAccountId, iEndDate, ref dOpening);
            SetBalances(objBRSStruct, lstLines, dOpening, iStartDate, iEndDate);
        }

        /// <summary>
        /// The request's lines as the statement import lists them (checked when cleared).
        /// </summary>
        public FocusData[] GetFocusData(BRSGet objBRSGet)
        {
            decimal dOpening = 0;
            // Uses the same lines and selection as the statement, without balances or paging. For
            // the import screen type, SelectLines also drops the status and debit/credit filters.
            List<BankReconciliationLine> lstLines = ReadLines(objBRSGet.CompanyId, objBRSGet.CashOrbankCode, objBRSGet.ToDate, ref dOpening);
            return SelectLines(lstLines, objBRSGet).Select(p => new FocusData
            {
                IsCheck = p.ClearanceDate != 0,
                Date = Convert.ToString(p.Date),
                ChequeNo = p.ChequeNo,
                VoucherNo = p.VoucherNo,
                DebitAmount = p.Debit,
                CreditAmount = p.Credit
            }).ToArray();
        }

        /// <summary>
        /// Posts the rows: Status 1 clears the row's lines (its transaction ids, comma-separated
        /// when consolidated) on its clearance date, with the user once the BRSUser field is
        /// made; Status 0 puts them back to pending. Returns the error, empty when posted.
        /// </summary>
        public string PostBRS(BankReconciliationDtls objBankReconciliationDtls, int iCompanyID)
        {
            try
            {
                Database objDb = DatabaseWrapper.GetDatabase(iCompanyID);
                CreateTables(objDb);
                int iErrorNo = 0;
                string strError = string.Empty;
                // Checked once before the loop, and it decides whether the user column is written
                // at all.
                bool bUser = CheckBRSUserFieldExistance(iCompanyID, ref iErrorNo, ref strError);
                using (DbConnection objCon = objDb.CreateConnection())
                {
                    objCon.Open();
                    // All rows post in one transaction, so a bad id or a failed command rolls back
                    // every row already posted in the call, and the message is returned.
                    DbTransaction objTran = objCon.BeginTransaction();
                    try
                    {
                        foreach (BankReconciliationStruct objRow in objBankReconciliationDtls.BankReconciliationStruct ?? new BankReconciliationStruct[0])
                        {
                            // Ids are split on commas, trimmed, and empty pieces skipped, so "101,
                            // 102," posts 101 and 102. A piece that is not a number throws and
                            // rolls back the whole posting.
                            foreach (string strId in (objRow.TransactionId ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                            {
                                long lTransactionId = Convert.ToInt64(strId.Trim());
                                DbCommand dbCmd;
                                // Only Status 1 clears; any other status deletes the clearance
                                // row, which puts the line back to pending.
                                if (objRow.Status == 1)
                                {
                                    // Updates an existing clearance and inserts one only when no
                                    // row was updated, so posting a cleared line again moves its
                                    // date rather than failing on the key.
                                    dbCmd = objDb.GetSqlStringCommand(string.Format(@"update tCore_BankReconciliation set iClearanceDate = @ClearanceDate{0} where iTransactionId = @TransactionId
if @@rowcount = 0
    insert into tCore_BankReconciliation (iTransactionId, iYearId, iClearanceDate{1}) values (@TransactionId, @YearId, @ClearanceDate{2})",
                                        bUser ? ", sBRSUser = @User" : "", bUser ? ", sBRSUser" : "", bUser ? ", @User" : ""));
                                    objDb.AddInParameter(dbCmd, "@ClearanceDate", DbType.Int32, objRow.ClearenceDate);
                                    // A row with no year takes the year worked out from its
                                    // transaction id. The year is written only on insert; an
                                    // update keeps the stored one.
                                    objDb.AddInParameter(dbCmd, "@YearId", DbType.Int32, objRow.YearId != 0 ? objRow.YearId : FConvert.GetYearIdFromTransactionId(lTransactionId));
                                    if (bUser)
                                        objDb.AddInParameter(dbCmd, "@User", DbType.String, objBankReconciliationDtls.BRSUser ?? string.Empty);
                                }
                                else
                                {
                                    dbCmd = objDb.GetSqlStringCommand("delete from tCore_BankReconciliation where iTransactionId = @TransactionId");
                                }
                                // Added after either command is built, since both are keyed on the
                                // transaction id.
                                objDb.AddInParameter(dbCmd, "@TransactionId", DbType.Int64, lTransactionId);
                                objDb.ExecuteNonQuery(dbCmd, objTran);
                            }
                        }
                        objTran.Commit();
                    }
                    catch
                    {
                        objTran.Rollback();
                        throw;
                    }
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
    }
}
