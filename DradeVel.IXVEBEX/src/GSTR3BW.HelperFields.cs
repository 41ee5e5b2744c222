using DradeVel.BL;

namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// The helpers the pieces of GSTR3BW read and no piece declares: the general BL (master
    /// tables, the entity's state code) and the last error text its look-ups give back.
    /// </summary>
    public partial class GSTR3BW
    {
        BL_General objBLGen = new BL_General();
        string sError = "";
    }
}
