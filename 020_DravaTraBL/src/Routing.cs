using System.Data.Common;
using System.Data.SqlClient;
using System.Xml.Serialization;

//project imports
using DravaTra.DataStructs;
using Focus.QC.DataStructs;
using Focus.QC.BL;
using Focus.Masters.DataStructs;
using Focus.Masters.BL;
using Focus.CoreMasters.DataStructs;
using Focus.CoreMasters.BL;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.TranSettings.BL;
using Focus.RD.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.QC.DataStructs.FromQC;
using Focus.Common;


namespace DravaTra.BL
{
    public partial class Routing
    {
        /// <summary>
        /// Public settable and never reset in this part of the class, so it may hold a message from
        /// an earlier call; only this partial's code is visible here.
        /// </summary>
        public string m_strError { get; set; }
    }
}
