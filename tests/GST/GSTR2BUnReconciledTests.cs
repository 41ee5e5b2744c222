using System.Collections.Generic;
using System.Linq;
using DradeVel.BL;
using DradeVel.DataStructs;
using Xunit;

namespace Focus.Tests.GST
{
    public class GSTR2BUnReconciledTests
    {
        // The GSTR-2B unreconciled screen lists the mismatched, not-in-accounts and
        // not-in-statement rows of a reconciliation, each marked with its kind; matched rows and
        // the others stay out.
        [Fact]
        public void OnlyUnreconciledRowsAreListedWithTheirKind()
        {
            G2BITC objReco = new G2BITC
            {
                MatchedData = new List<GSTR2Report> { new GSTR2Report { InvNo = "M1" } },
                MismatchedData = new List<GSTR2Report> { new GSTR2Report { InvNo = "X1" } },
                NotAvailableAcctsData = new List<GSTR2Report> { new GSTR2Report { InvNo = "N1" } },
                AvailableAcctsData = new List<GSTR2Report> { new GSTR2Report { InvNo = "A1" } },
                OthersData = new List<GSTR2Report> { new GSTR2Report { InvNo = "O1" } }
            };

            List<GSTR2Report> lstRows = new BLGSTR2B().GetUnReconciledData(objReco);

            Assert.Equal(new[] { "X1", "N1", "A1" }, lstRows.Select(x => x.InvNo));
            Assert.Equal(new[] { "Mismatched", "Not available in accounts", "Not available in GSTR-2B" }, lstRows.Select(x => x.Typeofgrid));
        }
    }
}
