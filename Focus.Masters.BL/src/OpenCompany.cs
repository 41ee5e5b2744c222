using System;
using System.Data;
using System.Data.Common;
using Focus.DatabaseFactory;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Focus.Masters.BL
{
    /// <summary>
    /// The opening of the program's companies as the administrator's sign-in
    /// (MasterCustomization.AdminAuthentication) needs it.
    /// </summary>
    public class OpenCompany
    {
        /// <summary>
        /// Whether the program's own database (company -2, where the administrator is kept) is
        /// on the server the settings name; false, with the message, when the server can't be
        /// reached or the database is not there.
        /// </summary>
        public bool CheckDbForServerSetting(ref string strErrorMessage)
        {
            try
            {
                Database objServer = DatabaseWrapper.GetDatabase(-1, -1, false);
                DbCommand dbCmd = objServer.GetSqlStringCommand("select count(*) from sys.databases where name=@sName");
                objServer.AddInParameter(dbCmd, "@sName", DbType.String, DatabaseWrapper.GetDataBaseName(-2));
                if (Convert.ToInt32(objServer.ExecuteScalar(dbCmd)) > 0)
                    return true;
                strErrorMessage = "Database " + DatabaseWrapper.GetDataBaseName(-2) + " not found";
                return false;
            }
            catch (Exception ex)
            {
                strErrorMessage = ex.Message;
                return false;
            }
        }
    }
}
