using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Focus.DatabaseFactory;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Focus.Masters.BL
{
    /// <summary>
    /// The member of MasterGeneration that the authorization (Authorization.SetAuthorizationStatus)
    /// calls and no piece holds: an authorized record's values for the Pronghorn masters cache.
    /// </summary>
    public partial class MasterGeneration
    {
        /// <summary>
        /// A master record's name (sName), code (sCode), parent in a tree (iParentId, 0 at the
        /// root or when the record is in no tree) and credit limit (fCreditLimit, 0 for a master
        /// without one), as text, the values AddUpdateProductInMemory hands to the cache. Empty
        /// with strError set when the record can't be read.
        /// </summary>
        public Dictionary<String, String> GetRecordForPronghorn(int iCompanyId, int iMasterId, int iMasterTypeId, int iTreeId, ref string strError)
        {
            Dictionary<String, String> dicRecord = new Dictionary<String, String>();
            try
            {
                string strTable = new MasterCommon(iCompanyId).GetMasterNameByMasterTypeId(iMasterTypeId, iCompanyId, ref strError);
                Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
                DbCommand dbCmd = objDb.GetSqlStringCommand(string.Format(@"select M.*, isnull(T.iParentId, 0) iTreeParentId from {0} M With (ReadUncommitted)
                                left join {0}TreeDetails T With (ReadUncommitted) on T.iMasterId = M.iMasterId and T.iTreeId = @iTreeId
                                where M.iMasterId = @iMasterId", strTable));
                objDb.AddInParameter(dbCmd, "@iTreeId", DbType.Int32, iTreeId);
                objDb.AddInParameter(dbCmd, "@iMasterId", DbType.Int32, iMasterId);
                using (IDataReader drRecord = objDb.ExecuteReader(dbCmd))
                {
                    if (drRecord.Read())
                    {
                        dicRecord["sName"] = Convert.ToString(drRecord["sName"]);
                        dicRecord["sCode"] = Convert.ToString(drRecord["sCode"]);
                        dicRecord["iParentId"] = Convert.ToString(drRecord["iTreeParentId"]);
                        int iCreditLimit = -1;
                        for (int i = 0; i < drRecord.FieldCount && iCreditLimit < 0; i++)
                        {
                            if (string.Equals(drRecord.GetName(i), "fCreditLimit", StringComparison.OrdinalIgnoreCase))
                                iCreditLimit = i;
                        }
                        dicRecord["fCreditLimit"] = iCreditLimit < 0 || drRecord.IsDBNull(iCreditLimit) ? "0" : Convert.ToString(drRecord.GetValue(iCreditLimit));
                    }
                }
            }
            catch (Exception ex)
            {
                strError = ex.Message;
            }
            return dicRecord;
        }
    }
}
