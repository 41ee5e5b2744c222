using System.Collections.Generic;
using DradeVel.BL;
using Focus.Common.DataStructs;

namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// The helpers every piece of ClsTriggersW reads and no piece declares: the module's registry
    /// (SQL), preferences, date and general BL objects, the business-entity checks (GSTIN, vehicle
    /// number) and the last error text, as BLGeneralW declares its own.
    /// </summary>
    public partial class ClsTriggersW
    {
        BL_Registry objBLreg = new BL_Registry();
        BLPreferences objBLPreferences = new BLPreferences();
        BL_DateTime objBLDate = new BL_DateTime();
        BL_General objBLGen = new BL_General();
        BussinessEntities objBE = new BussinessEntities();
        string strError = "";
        /// <summary>
        /// The e-way bill supply types and transport modes for the e-way bill page (032's
        /// GSTTriggersController.EWayBillView asks the triggers for them): BLPreferences' lists.
        /// </summary>
        public List<IdNamePair> GetEWayBillETransType(ref string strError)
        {
            return objBLPreferences.GetEWayBillETransType(ref strError);
        }

        public List<IdNamePair> GetEWayBillMode(ref string strError)
        {
            return objBLPreferences.GetEWayBillMode(ref strError);
        }
    }
}
