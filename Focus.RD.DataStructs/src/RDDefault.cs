using System.Collections.Generic;
using Focus.Common.DataStructs;

namespace Focus.RD.DataStructs
{
    /// <summary>
    /// The built-in report layouts, used where no layout has been saved.
    /// </summary>
    public class RDDefault
    {
        /// <summary>
        /// The default columns of a transaction list: the field the documents are identified by
        /// (the document number, or the link field) and the voucher date; the pending-link status
        /// also shows the account.
        /// </summary>
        public ReportColumn[] GetTransactionColumns(int iVoucherType, int iLinkType, int iLinkField)
        {
            List<ReportColumn> lstColumns = new List<ReportColumn>();
            lstColumns.Add(new ReportColumn(iLinkField, iLinkField == (int)VTFIELDID.VTFIELDID_DOCNO ? "DocNo" : "LinkField", MasterDataType.String, false));
            lstColumns.Add(new ReportColumn((int)VTFIELDID.VTFIELDID_VOUCHERDATE, "Date", MasterDataType.Date, false));
            if (iLinkType == (int)LinkType.PendingLinkStatus)
                lstColumns.Add(new ReportColumn((int)VTFIELDID.VTFIELDID_ACCOUNTNAME, "Account", MasterDataType.String, false));
            return lstColumns.ToArray();
        }
    
        /// <summary>
        /// Whether a report's columns offer sorting: the reports of a voucher type (a report id
        /// above 0) do, on text and number columns alike.
        /// </summary>
        public bool IsSortableReport(uint iReportId, bool bIsNumber)
        {
            return iReportId > 0;
        }

        /// <summary>
        /// Takes the designer rights (PRINT_DESIGNER, DESIGN_MODIFY) out of a user's actions when
        /// the licence (the CDID) grants no print/export; without a licence none are kept.
        /// </summary>
        public void CheckInvoiceDesignerPermission(CDID objCDID, ref int[] arrActions)
        {
            if (objCDID != null && objCDID.ModulesRights != null && objCDID.ModulesRights.FARights != null && objCDID.ModulesRights.FARights.PrintExport)
                return;
            List<int> lstActions = new List<int>();
            foreach (int iAction in arrActions)
            {
                if (iAction != (int)MenuActions.PRINT_DESIGNER && iAction != (int)MenuActions.DESIGN_MODIFY)
                    lstActions.Add(iAction);
            }
            arrActions = lstActions.ToArray();
        }

        /// <summary>
        /// The built-in reports (id and name) the settings export takes along with the company's
        /// own. No source lists them, so there are none.
        /// </summary>
        public IdNamePair[] GetDefaultReports()
        {
            return new IdNamePair[0];
        }
}
}
