namespace DradeVel.BL
{
    /// <summary>
    /// The constructor of BLReturnsOnline: BLReturnsOnline.3 declares its helpers _BLGen and _BLDT
    /// and reads them, and no piece sets them.
    /// </summary>
    public partial class BLReturnsOnline
    {
        public BLReturnsOnline()
        {
            _BLGen = new BL_General();
            _BLDT = new BL_DateTime();
        }
    }
}
