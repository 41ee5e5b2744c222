using System;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using Focus.CoreMasters.DataStructs;

namespace Focus.CoreMasters.BL
{
    /// <summary>
    /// The masters mapped between this company and another (IDataSyncMapping's class): here the
    /// one member a caller uses, DataSyncInboxOutbox's saving of the products and units it mapped
    /// automatically. A mapping (mCore_Mapping.iMapId) holds a row per master type
    /// (mCore_MasterMapping) and under it the pairs of masters (mCore_MasterMappingDetails), the
    /// tables DataSyncInboxOutbox reads the mapping from.
    /// </summary>
    public partial class DataSyncMapping
    {
        /// <summary>
        /// Saves the pairs of one master type under the mapping, inside the caller's transaction:
        /// the type's row is added when missing, a pair whose current master is already mapped
        /// takes the new mapped master, others are added. iRetStatus is 0 when saved, -1 with the
        /// error otherwise (the caller then rolls back). The command handed in is not used.
        /// </summary>
        public void SaveAccProdUnitMappingDetails(Database objDB, DbCommand objCmd, DbTransaction objTrans, MasterMappingDetails[] arrMappings,
            ref int iRetStatus, ref string strErrorMsg, int iMapId, MasterTypeId eMasterType)
        {
            try
            {
                DbCommand cmdType = objDB.GetSqlStringCommand(@"select iMasterMappingId from mCore_MasterMapping where iMapId = @iMapId and iCurrentMasterTypeId = @iMasterTypeId");
                objDB.AddInParameter(cmdType, "@iMapId", DbType.Int32, iMapId);
                objDB.AddInParameter(cmdType, "@iMasterTypeId", DbType.Int32, (int)eMasterType);
                object objMasterMappingId = objDB.ExecuteScalar(cmdType, objTrans);
                if (objMasterMappingId == null || objMasterMappingId == DBNull.Value)
                {
                    DbCommand cmdInsertType = objDB.GetSqlStringCommand(@"insert into mCore_MasterMapping (iMapId, iCurrentMasterTypeId, iMappedMasterTypeId)
                        values (@iMapId, @iMasterTypeId, @iMasterTypeId); select scope_identity()");
                    objDB.AddInParameter(cmdInsertType, "@iMapId", DbType.Int32, iMapId);
                    objDB.AddInParameter(cmdInsertType, "@iMasterTypeId", DbType.Int32, (int)eMasterType);
                    objMasterMappingId = objDB.ExecuteScalar(cmdInsertType, objTrans);
                }
                int iMasterMappingId = Convert.ToInt32(objMasterMappingId);

                foreach (MasterMappingDetails objPair in arrMappings)
                {
                    DbCommand cmdPair = objDB.GetSqlStringCommand(@"if exists (select 1 from mCore_MasterMappingDetails where iMasterMappingId = @iMasterMappingId and iCurrentMasterId = @iCurrentMasterId)
                            update mCore_MasterMappingDetails set iMappedMasterId = @iMappedMasterId where iMasterMappingId = @iMasterMappingId and iCurrentMasterId = @iCurrentMasterId
                        else
                            insert into mCore_MasterMappingDetails (iMasterMappingId, iCurrentMasterId, iMappedMasterId) values (@iMasterMappingId, @iCurrentMasterId, @iMappedMasterId)");
                    objDB.AddInParameter(cmdPair, "@iMasterMappingId", DbType.Int32, iMasterMappingId);
                    objDB.AddInParameter(cmdPair, "@iCurrentMasterId", DbType.Int32, objPair.CurrentMasterId);
                    objDB.AddInParameter(cmdPair, "@iMappedMasterId", DbType.Int32, objPair.MappedMasterId);
                    objDB.ExecuteNonQuery(cmdPair, objTrans);
                }
                iRetStatus = 0;
            }
            catch (Exception ex)
            {
                iRetStatus = -1;
                strErrorMsg = ex.Message;
            }
        }
    }
}
