/*
 * Chooses how to persist a routing header and returns whether that save succeeded. External saves
 * go straight to SaveRoutingExternal. Otherwise an id of 0 or an in-use routing is inserted as
 * new, and any other routing is updated in place. Each of these three branches then calls
 * MRPGlobal.UpdateProductionTable with the resulting id, sharing the caller's transaction.
 */
using System.Data.SqlClient;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.Transactions.DataStructs;
using Focus.Common.BL;
using DravaTra.DataStructs;
using Focus.MRP.DataStructs;
using Focus.Transactions.BL;

namespace DravaTra.BL
{
    public partial class Routing
    {
        //Record is Saved to the Respective table.
        public bool SaveRouting(RoutingHeader objRoutingHeader, ref int iNewRoutingId, ref string strError, bool bFromExternal, int iCompanyId, DbTransaction Trans = null)
        {
            // Only the save or update result lands here; UpdateProductionTable's outcome is not
            // part of the return value.
            bool bFlag = false;
            // The external path passes no transaction and skips UpdateProductionTable entirely.
            if (bFromExternal)
            {
                return SaveRoutingExternal(objRoutingHeader, ref iNewRoutingId, iCompanyId, ref strError, null, null);
            }
            // An id of 0 marks a routing not yet stored; SaveNewRouting writes the assigned id
            // into iNewRoutingId.
            if (objRoutingHeader.iRoutingId == 0)
            {
                bFlag = SaveNewRouting(objRoutingHeader, ref iNewRoutingId, iCompanyId, false, null, Trans);
                // Runs whatever bFlag is; inserts pass false here, unlike the true passed after an
                // update.
                MRPGlobal.UpdateProductionTable("mMRP_RoutingHeader", "iRoutingId", iNewRoutingId, false, 1, iCompanyId, Trans);
            }
            else
            {
                if (objRoutingHeader.iUsed > 0)
                {
                    // A routing already in use is never edited; it is saved as a new copy. Like
                    // a new routing, this call gets Trans.
                    bFlag = SaveNewRouting(objRoutingHeader, ref iNewRoutingId, iCompanyId, false, null, Trans);
                    MRPGlobal.UpdateProductionTable("mMRP_RoutingHeader", "iRoutingId", iNewRoutingId, false, 1, iCompanyId, Trans);
                }
                else
                {
                    // iNewRoutingId is passed by ref here too, so the next call uses whatever
                    // value UpdateRouting leaves in it.
                    bFlag = UpdateRouting(objRoutingHeader, ref iNewRoutingId, iCompanyId, Trans);
                    MRPGlobal.UpdateProductionTable("mMRP_RoutingHeader", "iRoutingId", iNewRoutingId, true, 1, iCompanyId, Trans);
                }
            }
            return bFlag;
        }
    }
}
