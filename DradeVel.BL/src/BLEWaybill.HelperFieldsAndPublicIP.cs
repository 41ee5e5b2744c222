using System.Collections.Generic;
using Focus.GSTN.API;

namespace DradeVel.BL
{
    /// <summary>
    /// The members of BLEWaybill that its callers use and no piece of 013 holds: the helpers
    /// the pieces call through their fields, and the e-way bill portal's error list (fetched once,
    /// then kept for every instance).
    /// </summary>
    public partial class BLEWaybill
    {
        BL_General objBLgen = new BL_General();
        BL_DateTime objBLDT = new BL_DateTime();
        BL_Registry objBLreg = new BL_Registry();
        BussinessEntities objBE = new BussinessEntities();
        string sError = string.Empty;
        Focus.GSTN.API.Clients.EWayBill _EWayBillAPI = new Focus.GSTN.API.Clients.EWayBill();
        static List<Focus.GSTN.API.Models.EWayBill.ErrorList> _EWBErrorList;

        /// <summary>
        /// The taxpayer's address the GST access point is told: the program's setting
        /// (GSTNConstants.publicip).
        /// </summary>
        public static string Getpublicip()
        {
            return GSTNConstants.publicip;
        }
    }
}
