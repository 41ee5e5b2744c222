using System;
using Focus.Common.DataStructs;
using Focus.Masters.BL;

namespace Focus.Masters.Web
{
    /// <summary>
    /// The masters codes of 010's stock reconciliation that look a master's id up, handed to
    /// 013's BL_General for the session's company.
    /// </summary>
    public partial class MasterServices
    {
        /// <summary>
        /// GetExistingMasterIdBN: name, code, the master's table, by name (else by code);
        /// SearchMasterIdBySingleField: the value, by name (else by code), the master type, whose
        /// table MasterCommon gives. The id comes back, 0 when none matches; the error as the
        /// Message.
        /// </summary>
        private static Param ServeMasterIdLookUp(MastersMethods eMethod, Object[] arrParams, int iCompanyId)
        {
            string strErrorMsg = string.Empty;
            bool bByTable = eMethod == MastersMethods.GetExistingMasterIdBN;
            bool bByName = Convert.ToBoolean(arrParams[bByTable ? 4 : 2]);
            string strTable = bByTable ? (string)arrParams[3] : new MasterCommon().GetMasterNameByMasterTypeId(Convert.ToInt32(arrParams[3]), iCompanyId, ref strErrorMsg);
            string strValue = Convert.ToString(arrParams[bByTable && !bByName ? 2 : 1]);
            DradeVel.BL.BL_General objGeneral = new DradeVel.BL.BL_General();
            int iMasterId = bByName ? objGeneral.GetMasterId(iCompanyId, strTable, strValue, ref strErrorMsg)
                : objGeneral.GetMasterIdByCode(iCompanyId, strTable, strValue, ref strErrorMsg);
            return Compression.Convert(new Output { ReturnData = iMasterId, Message = strErrorMsg ?? string.Empty, Status = string.IsNullOrEmpty(strErrorMsg) });
        }
    }
}
