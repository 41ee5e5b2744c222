/*
 * Declares the partial BLGSTR2B class's helper fields, whose initializers run at construction, so
 * each instance gets its own new helper objects.
 */
using DradeVel.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.DatabaseFactory;
using Focus.Common;
using Focus.Common.BL;
using Focus.CoreMasters;
using Focus.Transactions;
using System.Web.Script.Serialization;
using TelsaRix.Schema;
using Newtonsoft.Json;

namespace DradeVel.BL
{
    public partial class BLGSTR2B
    {
        #region variables
        /// <summary>
        /// With no access modifier this field is private by default, like the explicitly private
        /// fields below.
        /// </summary>
        BL_General _BLGen = new BL_General();
        private BLPreferences _BLPref = new BLPreferences();
        private BLGSTR2 _BLGSTR2 = new BLGSTR2();
        private BussinessEntities _BusEntities = new BussinessEntities();
        #endregion
    }
}
