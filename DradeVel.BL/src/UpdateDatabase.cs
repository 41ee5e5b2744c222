using System;
using System.Data;
using System.Web;
using Focus.Common.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace DradeVel.BL
{
    /// <summary>
    /// The GST database's upkeep (its objects brought up to date, the other host's triggers) and
    /// the GST module's stored date-times (session creation, expiry and last access of the GST
    /// network session, the returns API log): a DateTime as whole seconds since 1 January 1970,
    /// so that an expiry compares with the current time as numbers.
    /// </summary>
    public partial class UpdateDatabase
    {
        private static readonly DateTime EPOCH = new DateTime(1970, 1, 1);

        public static long DateTimeToInt(DateTime dtDate)
        {
            return (long)(dtDate - EPOCH).TotalSeconds;
        }

        /// <summary>
        /// Brings the company's GST database objects up to the program's version, as enabling GST
        /// builds them (GSTDBCreation): the tables, the upgrade of older schemas, the procedures
        /// and the views of the company's year, each step leaving what is already there. The GST
        /// module runs it on opening and ahead of its preferences. Every caller passes false or
        /// nothing for the flag, and no caller or name says what true would change: it is not
        /// read.
        /// </summary>
        public void ReindexDataBase(int iCompId, bool bFlag = false)
        {
            try
            {
                DBFactory.GetCompanyid(iCompId);
                Database objDB = DBFactory.GetConnection(iCompId);
                int iYearId = FConvert.GetYearId(iCompId);
                GSTDBCreation objCreation = new GSTDBCreation();
                objCreation.TableCreation(objDB, iYearId);
                objCreation.ReIndexDataBase(objDB, iYearId);
                objCreation.ProcedureCreation(objDB, iYearId);
                objCreation.ViewsCreation(objDB, iYearId);
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [UpdateDatabase] ReindexDataBase : " + ex.Message);
            }
        }

        // The GST voucher triggers of the other host (cCore_ExternalModule): in the web host
        // (an ASP.NET app domain, as BLPreferences tells it) the client-server ones, run from
        // DradeVel.UI.dll; in the client the web ones, the NorvaRa trigger scripts.
        private static string OtherHostTriggers()
        {
            return HttpRuntime.AppDomainAppId != null ? "sModuleName = 'DradeVel.UI.dll'" : "sModuleName like 'NorvaRa/Scripts/Triggers/%'";
        }

        /// <summary>
        /// Whether the company (a restored backup, say) holds GST triggers of the other host: the
        /// client asks before replacing web triggers with its own, the web part before replacing
        /// client-server ones. False when none or the query fails.
        /// </summary>
        public bool TriggersCount(int iCompId)
        {
            string sError = string.Empty;
            DataSet ds = new BL_Registry().GetData("select count(*) from cCore_ExternalModule where " + OtherHostTriggers(), ref sError, iCompId);
            return ds != null && Convert.ToInt32(ds.Tables[0].Rows[0][0]) > 0;
        }

        /// <summary>
        /// Deletes the company's GST triggers of the other host (see TriggersCount); the host's
        /// own are added again by its missed-trigger insert.
        /// </summary>
        public void DeleteTriggers(int iCompId)
        {
            string sError = string.Empty;
            new BL_Registry().GetExecute("delete from cCore_ExternalModule where " + OtherHostTriggers(), ref sError, iCompId);
            if (!string.IsNullOrEmpty(sError))
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [UpdateDatabase] DeleteTriggers : " + sError);
            }
        }
    }
}
