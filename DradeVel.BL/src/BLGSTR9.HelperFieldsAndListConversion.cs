using System.Collections.Generic;
using System.Data;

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
        // BLGSTR9.GSTR3BData (the annual return's tables): the GST preferences' section mappings and the
        // entry checks (voucher number, GSTIN, port code, shipping bill)
        private BLPreferences objBLPref = new BLPreferences();
        private BussinessEntities objBE = new BussinessEntities();

        /// <summary>
        /// The rows of a query as objects by column name (BLGSTR9.GSTR3BData calls it as its own), as
        /// BL_General.ConvertToList.
        /// </summary>
        public List<T> ConvertToList<T>(DataTable dt)
        {
            return objBLGen.ConvertToList<T>(dt);
        }
    }
}
