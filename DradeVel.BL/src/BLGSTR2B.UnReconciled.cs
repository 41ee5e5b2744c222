using System.Collections.Generic;
using System.Linq;
using DradeVel.DataStructs;

namespace DradeVel.BL
{
    public partial class BLGSTR2B
    {
        /// <summary>
        /// The rows the GSTR-2B unreconciled screen (015's grdMainUnReconsile) lists from a
        /// reconciliation (GetGSTR2BData): the mismatched documents, the statement's documents not
        /// in the accounts and the accounts' vouchers not on the statement, in that order, each
        /// marked with its kind in Typeofgrid. Matched, partly and probably matched rows and the
        /// others (nil, exempted, reverse charge) are reconciled or not reconciled at all.
        /// </summary>
        public List<GSTR2Report> GetUnReconciledData(G2BITC objReco)
        {
            List<GSTR2Report> lstRows = new List<GSTR2Report>();
            AddUnReconciled(lstRows, objReco.MismatchedData, "Mismatched");
            AddUnReconciled(lstRows, objReco.NotAvailableAcctsData, "Not available in accounts");
            AddUnReconciled(lstRows, objReco.AvailableAcctsData, "Not available in GSTR-2B");
            return lstRows;
        }

        private static void AddUnReconciled(List<GSTR2Report> lstRows, List<GSTR2Report> lstData, string sKind)
        {
            if (lstData == null)
            {
                return;
            }
            lstRows.AddRange(lstData.Select(x =>
            {
                x.Typeofgrid = sKind;
                return x;
            }));
        }
    }
}
