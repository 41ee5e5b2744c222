using DradeVel.BL;

namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// The helpers the pieces of NewGSTReturnsBLW read and no piece declares: the module's registry
    /// (SQL), the general BL and the registry's last error text.
    /// </summary>
    public partial class NewGSTReturnsBLW
    {
        BL_Registry objBLReg = new BL_Registry();
        BL_General objBLGen = new BL_General();
        string sError = "";
    }
}
