/*
 * Holds the helper objects shared by every part of the partial class BLGSTR1. The Excel upload
 * query uses objBLGen for master-table lookups and feature checks, objBLReg to run the query and
 * objBLPref for the returns setting.
 */
namespace DradeVel.BL
{
    using Focus.Common.DataStructs;
    using Newtonsoft.Json;
    using DradeVel.DataStructs;
    using Focus.GSTN.API;
    using Newtonsoft.Json.Linq;
    using TelsaRix.Schema;
    using Focus.TranSettings.DataStructs;
    using Focus.TranSettings.BL;
    using System.Data.SqlClient;
    using DataStructs;
    using System.Web;


	public partial class BLGSTR1
	{
        BussinessEntities objBE = new BussinessEntities();
        BL_DateTime objBLDt = new BL_DateTime();
        BL_Registry objBLReg = new BL_Registry();
        BL_General objBLGen = new BL_General();
        BLPreferences objBLPref = new BLPreferences();
    }

}
