namespace DradeVel.BL
{
    /// <summary>
    /// The members of BLGSTR9 (the annual return) that its pieces use and no piece holds: the
    /// helpers it works through.
    /// </summary>
    public partial class BLGSTR9
    {
        private BL_General objBLGen = new BL_General();
        private BL_Registry objBLReg = new BL_Registry();
        private BL_DateTime objBLDt = new BL_DateTime();
    }
}
