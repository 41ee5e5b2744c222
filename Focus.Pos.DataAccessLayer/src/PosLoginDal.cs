using System;
using System.Data;
using System.Data.Common;
using Focus.Security.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Focus.Pos.DataAccessLayer
{
    /// <summary>
    /// Login checks of POS users.
    /// </summary>
    public static class PosLoginDal
    {
        /// <summary>
        /// A POS user tied to an outlet (mSec_UsersPOS.iOutletId) logs in only at that outlet; a
        /// user tied to none may log in at any.
        /// </summary>
        public static LoginStruct CheckPosUserLogin(Database db, int iYearId, int iUserId, int iOutlet, int iCounter, int iPOSUserType)
        {
            DbCommand dbCmd = db.GetSqlStringCommand("SELECT ISNULL(iOutletId, 0) FROM mSec_UsersPOS WHERE iUserId = @iUserId");
            db.AddInParameter(dbCmd, "@iUserId", DbType.Int32, iUserId);
            int iUserOutlet = Convert.ToInt32(db.ExecuteScalar(dbCmd));
            if (iUserOutlet > 0 && iUserOutlet != iOutlet)
                return new LoginStruct { Status = LoginStatus.NotAllowedToOutlet, SessionId = "" };
            return new LoginStruct { Status = LoginStatus.OK };
        }
    }
}
