using System;
using System.Data;
using System.Data.Common;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.Masters.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Focus.Masters.BL
{
    /// <summary>
    /// The look-ups of masters and currencies by name that the company migration (Migration)
    /// asks of a MasterGeneration made for the company (MasterGeneration(iCompanyId)); no piece of
    /// the class holds them.
    /// </summary>
    public partial class MasterGeneration
    {
        /// <summary>
        /// The id of the currency of that name (of that code when bByCode), 0 when there is none.
        /// </summary>
        public int GetCurrencyId(string strCurrency, bool bByCode, int iCompanyId)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            DbCommand dbCmd = objDb.GetSqlStringCommand(bByCode ? "select iMasterId from mCore_Currency where sCode = @sValue"
                : "select iMasterId from mCore_Currency where sName = @sValue");
            objDb.AddInParameter(dbCmd, "@sValue", DbType.String, strCurrency);
            object objId = objDb.ExecuteScalar(dbCmd);
            return objId == null || objId == DBNull.Value ? 0 : Convert.ToInt32(objId);
        }

        /// <summary>
        /// The master type of that name in that module (Core, Pos, …) as the ID of the answer, 0
        /// when there is none; an error goes in its message.
        /// </summary>
        public ReturnMessege GetMasterTypeIdByMasterName(string strMasterName, string strModule)
        {
            ReturnMessege objReturn = new ReturnMessege();
            try
            {
                Database objDb = DatabaseWrapper.GetDatabase(m_iCompanyId);
                DbCommand dbCmd = objDb.GetSqlStringCommand("select iMasterTypeId from cCore_MasterDef With (ReadUncommitted) where sModule = @sModule and sMasterName = @sMasterName");
                objDb.AddInParameter(dbCmd, "@sModule", DbType.String, strModule);
                objDb.AddInParameter(dbCmd, "@sMasterName", DbType.String, strMasterName);
                object objId = objDb.ExecuteScalar(dbCmd);
                objReturn.ID = objId == null || objId == DBNull.Value ? 0 : Convert.ToInt32(objId);
            }
            catch (Exception ex)
            {
                objReturn.ID = 0;
                objReturn.ErrorMessege = ex.Message;
            }
            return objReturn;
        }

        /// <summary>
        /// The caption of the master type, empty when it is unknown.
        /// </summary>
        public string GetMasterCaptionByMasterId(int iMasterTypeId)
        {
            string strError = string.Empty;
            return new MasterCommon().GetMasterCaptionByMasterTypeId(iMasterTypeId, m_iCompanyId, ref strError);
        }
    }
}
