using DradeVel.IXVEBEX;

namespace NorvaRa.Controllers
{
    public partial class GSTController
    {
        // The tag (branch) query that the return pieces (GSTR2AData, GSTR2AOnlineOfflineReco, GSTR2BITC,
        // GSTR2BUnreconciledData, ReturnsGSTR2BData) build from the
        // preferences' tag through BLGSTR1.GetTagQryIsGroup and pass on to the returns' queries;
        // no piece declares it.
        string sTagQry = string.Empty;

        // The web GSTR-1 BL that the pieces log and read the GSTR-1 data through (GSTR1BooksData,
        // GSTR1Reconciliation, GSTR1Upload, GSTR2AOnlineOfflineReco, GSTR2BITC, GSTR1OfflineExport,
        // ReturnsGSTR2BData); no piece declares it.
        GSTR1W objGSTR1W = new GSTR1W();
    }
}
