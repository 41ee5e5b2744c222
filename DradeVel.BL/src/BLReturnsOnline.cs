/*
 * Prepares GSTR1 summary rows for export. It fills a zero taxable value from the invoice value and
 * keeps only rows whose business type is requested. On exempt rows it blanks the EXEMPTCDN
 * reverse-charge marker, then marks each kept row Un-synced.
 */
using System.Collections.Generic;
using System.Linq;
using Focus.Masters.DataStructs;
using Focus.Masters.BL;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using System.Data;
using ClosedXML.Excel;
using Focus.TranSettings.DataStructs;
using Focus.TranSettings.BL;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Transactions;
using Focus.Transactions.DataStructs;
using Focus.Transactions.BL;
using System.Web;
using Focus.GSTN.API;
using Newtonsoft.Json.Linq;
using Focus.CoreMasters.BL;

namespace DradeVel.BL
{
    public partial class BLReturnsOnline
    {
        public List<GSTR1Report> ExportToExcelSummary(List<string> lstBusinessType, List<GSTR1Report> lstSummary)
        {
            List<GSTR1Report> lst = new List<GSTR1Report>();

            if (lstSummary.Count > 0)
            {
                // For example, a row with TaxableValue 0 and InvValue 500 is exported with
                // TaxableValue 500.
                lstSummary.Where(x => x.TaxableValue == 0).ToList().ForEach(x => x.TaxableValue = x.InvValue);
            }

            // An empty lstBusinessType matches no row, so an empty list is returned.
            List<GSTR1Report> lstB2BSummary = lstSummary.Where(x => lstBusinessType.Any(y => y == x.BusinessType)).ToList();

            if (lstB2BSummary.Count > 0)
            {
                lstB2BSummary.Where(x => x.BusinessType == "EXEMPT").ToList().ForEach(x =>
                {
                    // Only this marker is blanked; other ReverseCharge values on exempt rows are
                    // kept.
                    if (x.ReverseCharge == "EXEMPTCDN")
                    {
                        x.ReverseCharge = "";
                    }
                });

                lstB2BSummary.ForEach(x => x.Status = "Un-synced");

                lst = lstB2BSummary.ToList();
            }

            return lst;
        }
    }
}
