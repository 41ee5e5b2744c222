using DradeVel.IXVEBEX;

namespace NorvaRa.Controllers
{
    public partial class GSTController
    {
        // The tag (branch) query that the return pieces (31, 34, 37, 42, 88) build from the
        // preferences' tag through BLGSTR1.GetTagQryIsGroup and pass on to the returns' queries;
        // no piece declares it.
        string sTagQry = string.Empty;

        // The web GSTR-1 BL that the pieces log and read the GSTR-1 data through (17, 18, 20, 34,
        // 37, 47, 88); no piece declares it.
        GSTR1W objGSTR1W = new GSTR1W();
    }
}
