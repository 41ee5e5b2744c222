using System;
using System.Data;
using System.Linq;
using Focus.DatabaseFactory;
using static Focus.DatabaseFactory.ParameterizedSql;

namespace Focus.RD.BL
{
    /// <summary>
    /// Queries the reports and the voucher screens ask of the report designer's layer.
    /// </summary>
    public class QueryGenerator
    {
        /// <summary>
        /// How many of the bank account's active cheque series (tCore_ChequeSeries, as the cheque
        /// series definition saves them) hold the cheque number; 0 when none does.
        /// </summary>
        public int CheckSeriesNumber(string sChequeNumber, int iBankAc, int iCompId)
        {
            DataTable dt = Table(DatabaseWrapper.GetDatabase(iCompId), null,
                "select sFrom, sTo from tCore_ChequeSeries where iAccountId = @p0 and bActive = 1", iBankAc);
            return dt.Rows.Cast<DataRow>().Count(dr => IsInSeries(sChequeNumber, Convert.ToString(dr["sFrom"]), Convert.ToString(dr["sTo"])));
        }

        /// <summary>
        /// A cheque number lies in a series when it is a number from the series' first to its last
        /// (leading zeros not counted).
        /// </summary>
        private static bool IsInSeries(string sChequeNumber, string sFrom, string sTo)
        {
            decimal dNumber, dFrom, dTo;
            if (!decimal.TryParse((sChequeNumber ?? string.Empty).Trim(), out dNumber) || !decimal.TryParse(sFrom, out dFrom) || !decimal.TryParse(sTo, out dTo))
                return false;
            return dNumber >= dFrom && dNumber <= dTo;
        }
    }
}
