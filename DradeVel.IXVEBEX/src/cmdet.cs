using System.Data.SqlClient;
using DradeVel.BL;

namespace FA.CommonFunctions.Details
{
    /// <summary>
    /// The database connection GSTR4OfflineW.JsonExcelRowUpdates's AddingRRVouchers runs its query on (another
    /// program's data layer, which no source holds): the company's database as the program reaches
    /// it (DBFactory), opened.
    /// </summary>
    public static class cmdet
    {
        public static SqlConnection cmdConnect2()
        {
            SqlConnection con = (SqlConnection)DBFactory.GetConnection().CreateConnection();
            con.Open();
            return con;
        }
    }
}
