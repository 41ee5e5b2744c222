namespace DradeVel.BL
{
    /// <summary>
    /// The constructor of BLReturnsOnline: BLReturnsOnline.DateRanges declares its helpers _BLGen and _BLDT
    /// and reads them, and no piece sets them. The helpers BLReturnsOnline.NotAvailableData reads and no piece
    /// declares: the GST preferences (_BLPref), the returns' database reads (_BLReturnsDB) and the
    /// GSTIN and voucher-number checks (_BEntities).
    /// </summary>
    public partial class BLReturnsOnline
    {
        private BLPreferences _BLPref = new BLPreferences();
        private BLReturnsOnlineDB _BLReturnsDB = new BLReturnsOnlineDB();
        private BussinessEntities _BEntities = new BussinessEntities();

        public BLReturnsOnline()
        {
            _BLGen = new BL_General();
            _BLDT = new BL_DateTime();
        }
    }
}
