using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.Pronghorn.BL;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using static Focus.DatabaseFactory.ParameterizedSql;

namespace Focus.Transactions.BL
{
    /// <summary>
    /// Values a voucher being entered asks for: next numbers (of a series, of a numbered field),
    /// exchange rates to the local currency (mCore_ExchangeRate / mCore_ExchangeRateDefinition),
    /// budgets (mCore_BudgetConfirm with its monthly values), tax-rate dates, the voucher's SQL
    /// functions and info-panel variables, a row's fields for printing, its header fields, the
    /// voucher types with QC, and the socket (ProngHorn) link of the company.
    /// </summary>
    public partial class Transactions
    {
        /// <summary>The next voucher number of the type whose numbers start with the text (the series' stem).</summary>
        public string GetNextVoucherNoInSeries(int iVoucherType, string strSearch, int iCompId, int iLoginId)
        {
            DataTable dt = Table(DatabaseWrapper.GetDatabase(iCompId), null, "select sVoucherNo from tCore_Header_" + Year(iCompId) + " where iVoucherType = @p0 and sVoucherNo like @p1 + '%'", iVoucherType, strSearch ?? "");
            return NextNumber(strSearch ?? "", dt.Rows.Cast<DataRow>().Select(dr => Convert.ToString(dr[0])));
        }

        /// <summary>
        /// The next value of a numbered extra field of the voucher type (header or row field,
        /// tCore_HeaderData{type} / tCore_Data{type}): the largest saved, of the party's vouchers
        /// when given, counted on by one ("1" when none).
        /// </summary>
        public string GetNextNumberForField(int iVoucherType, int iParty, string strFieldName, bool bHeader, int iCompId)
        {
            string y = Year(iCompId), strCol = "X.[" + (strFieldName ?? "").Replace("]", "") + "]";
            string strSql = bHeader
                ? "select max(" + strCol + ") from tCore_HeaderData" + iVoucherType + "_" + y + " X join tCore_Header_" + y + " H on H.iHeaderId = X.iHeaderId where H.iVoucherType = @p0 and (@p1 = 0 or exists (select 1 from tCore_Data_" + y + " D where D.iHeaderId = H.iHeaderId and (D.iCode = @p1 or D.iBookNo = @p1)))"
                : "select max(" + strCol + ") from tCore_Data" + iVoucherType + "_" + y + " X join tCore_Data_" + y + " D on D.iBodyId = X.iBodyId join tCore_Header_" + y + " H on H.iHeaderId = D.iHeaderId where H.iVoucherType = @p0 and (@p1 = 0 or D.iCode = @p1 or D.iBookNo = @p1)";
            string strLast = Convert.ToString(Scalar(DatabaseWrapper.GetDatabase(iCompId), null, strSql, iVoucherType, iParty));
            return string.IsNullOrEmpty(strLast) ? "1" : FConvert.GetNextNo(strLast);
        }

        /// <summary>The value of one unit of the currency in the base currency on the date (1 for the base or without a rate).</summary>
        private static decimal BaseValue(Database objDb, int iCurrencyId, int iDate)
        {
            DataTable dt = Table(objDb, null, "select top 1 D.iDefinedAs, D.fRate, R.iBaseCurrencyId from mCore_ExchangeRate R join mCore_ExchangeRateDefinition D on D.iExchangeRateId = R.iExchangeRateId where D.iCurrencyNameId = @p0 and R.iEffectiveDate <= @p1 order by R.iEffectiveDate desc", iCurrencyId, iDate);
            if (dt.Rows.Count == 0)
            {
                return 1;
            }
            return CurrencyValue(ToInt(dt.Rows[0]["iDefinedAs"]) == iCurrencyId, ToDec(dt.Rows[0]["fRate"]));
        }

        /// <summary>
        /// A definition's rate as the value of one unit in the base currency: defined as the
        /// currency itself the rate is that value; defined as the base it is the units one base
        /// unit buys (its inverse).
        /// </summary>
        public static decimal CurrencyValue(bool bDefinedAsItself, decimal dRate)
        {
            if (dRate == 0)
            {
                return 1;
            }
            return bDefinedAsItself ? dRate : 1 / dRate;
        }

        /// <summary>The exchange rate of the currency to the local currency on the date: units of local currency for one unit.</summary>
        public decimal GetExchRateForLocalCurr(int iDepId, int iCurrencyId, int iDefLocalCurrency, int iDate, int iTime, int iCompanyId)
        {
            if (iCurrencyId == iDefLocalCurrency)
            {
                return 1;
            }
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            return BaseValue(objDb, iCurrencyId, iDate) / BaseValue(objDb, iDefLocalCurrency, iDate);
        }

        /// <summary>
        /// The budget of the account and product (0 any) for the tags in the data set, for the
        /// month (or quarter) the date falls in: the value of the split the date starts last after.
        /// </summary>
        public decimal GetBudgetValue(int iDate, int iProduct, int iAccount, int iTagId, int iTag1Id, int iTag2Id, int iDatasetType, int iCompanyId)
        {
            return ToDec(Scalar(DatabaseWrapper.GetDatabase(iCompanyId), null, "select isnull(sum(M.fValue), 0) from mCore_BudgetConfirm C join (select iBudgetConfirmId, iFromDate, fValue from mCore_Budget_Monthly union all select iBudgetConfirmId, iFromDate, fValue from mCore_Budget_Quarterly) M on M.iBudgetConfirmId = C.iBudgetConfirmId" +
                " where C.iAccountId = @p0 and (@p1 = 0 or C.iProductId = @p1) and (@p2 = 0 or C.iTag1 = @p2) and (@p3 = 0 or C.iTag2 = @p3) and (@p4 = 0 or C.iTag3 = @p4) and C.iDatasetType = @p5" +
                " and M.iFromDate = (select max(M2.iFromDate) from (select iBudgetConfirmId, iFromDate from mCore_Budget_Monthly union all select iBudgetConfirmId, iFromDate from mCore_Budget_Quarterly) M2 where M2.iBudgetConfirmId = C.iBudgetConfirmId and M2.iFromDate <= @p6)",
                iAccount, iProduct, iTagId, iTag1Id, iTag2Id, iDatasetType, iDate));
        }

        /// <summary>The dates tax rates take effect from, latest first.</summary>
        public TaxRates[] LoadTaxRates(int iCompId)
        {
            return Table(DatabaseWrapper.GetDatabase(iCompId), null, "select distinct iEffectiveDate from mCore_TaxRate order by iEffectiveDate desc").Rows.Cast<DataRow>().Select(dr => new TaxRates { EffectiveDate = ToInt(dr[0]) }).ToArray();
        }

        /// <summary>
        /// Runs the voucher's SQL function (cCore_VoucherSqlFunctions: its number's database
        /// function) for a row (its transaction id and product) or, with bAll, for every row
        /// summed; strError gets the error.
        /// </summary>
        public decimal GetSqlFnValue(Transaction objTrans, int iFnNo, int iRowIndex, bool bAll, int iCompanyId, ref string strError)
        {
            try
            {
                Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
                string strFn = SqlFunction(objDb, objTrans, iFnNo);
                IEnumerable<TransBody> rows = bAll ? objTrans.BodyData ?? new TransBody[0] : (objTrans.BodyData ?? new TransBody[0]).Skip(iRowIndex).Take(1);
                return rows.Sum(b => ToDec(Scalar(objDb, null, "select " + strFn + "(@p0, @p1, @p2)", objTrans.Header.HeaderId, b.TransactionId, b.Sales == null ? 0 : b.Sales.Product)));
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return 0;
            }
        }

        /// <summary>The text the voucher's SQL function gives for a row (see GetSqlFnValue).</summary>
        public string GetSqlFnValueString(Transaction objTrans, int iFnNo, int iRowIndex, int iCompanyId, ref string strError)
        {
            try
            {
                Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
                TransBody objRow = (objTrans.BodyData ?? new TransBody[0]).Skip(iRowIndex).FirstOrDefault();
                return Convert.ToString(Scalar(objDb, null, "select " + SqlFunction(objDb, objTrans, iFnNo) + "(@p0, @p1, @p2)", objTrans.Header.HeaderId, objRow == null ? 0L : objRow.TransactionId, objRow == null || objRow.Sales == null ? 0 : objRow.Sales.Product));
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return "";
            }
        }

        private static string SqlFunction(Database objDb, Transaction objTrans, int iFnNo)
        {
            string strName = Convert.ToString(Scalar(objDb, null, "select sFunctionName from cCore_VoucherSqlFunctions where iVoucherType = @p0 and iFnNo = @p1", objTrans.Header.VoucherType, iFnNo));
            if (string.IsNullOrEmpty(strName))
            {
                throw new InvalidOperationException("SQL function " + iFnNo + " is not defined for the voucher type");
            }
            return "dbo.[" + strName.Replace("]", "") + "]";
        }

        /// <summary>
        /// The values of the info panel's variables for the row: each variable (its number a
        /// voucher field) read from the header, else from its own row or the row asked for.
        /// </summary>
        public object[] GetVariableValue(Transaction objTrans, VWInfoPanelVariable[] arrVariables, int iRowIndex, int iCompanyId)
        {
            return (arrVariables ?? new VWInfoPanelVariable[0]).Select(v =>
            {
                int iFlag = 0;
                return GetTransactionFieldValue(objTrans, (int)v.iVariable, v.iRow > 0 ? v.iRow - 1 : iRowIndex, ref iFlag, iCompanyId, true, false);
            }).ToArray();
        }

        /// <summary>
        /// The fields to print of a voucher row (ID the field, Name its caption, Tag its value),
        /// the row found by its transaction id in the voucher (the voucher by type and number).
        /// </summary>
        public List<IdNamePair> LoadVoucherDataToPrint(int iProductId, int iVouchertype, string sVoucherNo, long iTransactionId, VWVoucherFields[] arrDocFlds, int iCompanyId)
        {
            Transaction objTrans = LoadVoucher(iVouchertype, sVoucherNo, iCompanyId, 0);
            int iRow = objTrans == null || objTrans.BodyData == null ? 0 : Math.Max(0, Array.FindIndex(objTrans.BodyData, b => b.TransactionId == iTransactionId || (iTransactionId == 0 && b.Sales != null && b.Sales.Product == iProductId)));
            return (arrDocFlds ?? new VWVoucherFields[0]).Select(f =>
            {
                int iFlag = 0;
                return new IdNamePair(f.iFieldId, f.sCaption, objTrans == null ? "" : GetTransactionFieldValue(objTrans, f.iFieldId, iRow, ref iFlag, iCompanyId, true, false));
            }).ToList();
        }

        /// <summary>
        /// The voucher of the row with its header's extra fields (tCore_HeaderData{type}): each
        /// column with the field id the voucher's cached header fields give it (by column name),
        /// else its position.
        /// </summary>
        public Transaction LoadExtraHeaderFldsByBodyId(long iTransId, int iCompanyId)
        {
            Transaction objTrans = LoadVoucherById(0, iTransId, LoadTransactionBy.TransactionId, iCompanyId, 0);
            if (objTrans == null)
            {
                return null;
            }
            DataTable dt = Table(DatabaseWrapper.GetDatabase(iCompanyId), null, "select * from tCore_HeaderData" + objTrans.Header.VoucherType + "_" + Year(iCompanyId) + " where iHeaderId = @p0", objTrans.Header.HeaderId);
            if (dt.Rows.Count > 0)
            {
                objTrans.HeaderExtra = dt.Columns.Cast<DataColumn>().Where(c => c.ColumnName != "iHeaderId").Select((c, i) =>
                {
                    IdNamePair objField = lstHeaderFields.FirstOrDefault(f => string.Equals(f.Name, c.ColumnName, StringComparison.OrdinalIgnoreCase));
                    return new IdNamePair(objField != null ? objField.ID : i + 1, c.ColumnName, dt.Rows[0][c] == DBNull.Value ? null : dt.Rows[0][c]);
                }).ToArray();
            }
            return objTrans;
        }

        /// <summary>The voucher types that raise QC requisitions (QC on in their settings).</summary>
        public List<int> LoadQCEnabledVocherTypes(int iCompanyId)
        {
            return Table(DatabaseWrapper.GetDatabase(iCompanyId), null, "select iVoucherType from cCore_Vouchers_0 where isnull(bQCEnabled, 0) = 1").Rows.Cast<DataRow>().Select(dr => ToInt(dr[0])).ToList();
        }

        #region Socket

        /// <summary>
        /// Starts the company's ProngHorn socket link when its preference is on, with each
        /// feature whose preference is 0 left out (flag 2), as the other BL classes do;
        /// bParallelRun starts it again when it runs already. False when the link is off.
        /// </summary>
        public bool InitializeSocket(int iCompanyId, bool bParallelRun)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            int iCategory = (int)PreferenceCategory.ProngHorn;
            if (GetPreferenceValue(iCategory, (int)ProngHornPreferenceField.EnableSocket, objDb, iCompanyId) <= 0)
            {
                return false;
            }
            InitFlags objFlags = new InitFlags();
            Func<ProngHornPreferenceField, bool> off = f => GetPreferenceValue(iCategory, (int)f, objDb, iCompanyId) == 0;
            if (off(ProngHornPreferenceField.EnableBatch)) objFlags.Batches = 2;
            if (off(ProngHornPreferenceField.EnableLink)) objFlags.Links = 2;
            if (off(ProngHornPreferenceField.EnableMaster)) objFlags.Masters = 2;
            if (off(ProngHornPreferenceField.EnablePreferences)) objFlags.Preferences = 2;
            if (off(ProngHornPreferenceField.EnablePriceBook)) objFlags.Pricebooks = 2;
            if (off(ProngHornPreferenceField.EnableReservation)) objFlags.Reservations = 2;
            if (off(ProngHornPreferenceField.EnableStock)) objFlags.IBals = 2;
            if (off(ProngHornPreferenceField.EnableVouchWizard)) objFlags.VoucherWizard = 2;
            bool bUpdatedToken = false;
            ProngHorn.InitializeSocket(iCompanyId, objFlags, ref bUpdatedToken, bParallelRun);
            return true;
        }

        /// <summary>Nothing to do on this side (the link is stopped by its own preference), as in the other BL classes.</summary>
        public bool DisableSocket(int iCompanyId)
        {
            return true;
        }

        public bool EnableSocket(int iCompanyId)
        {
            return true;
        }

        #endregion
    }
}
