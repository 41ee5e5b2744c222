using System;
using System.Collections.Generic;
using System.Data;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;

namespace Focus.Masters.BL
{
    /// <summary>
    /// The home screen's reports and dashboards as the settings export and import take them.
    /// </summary>
    public class Home
    {
        /// <summary>
        /// The company's reports (iReportId, sReportName of cCore_Reports, as VoucherWiz reads
        /// them) of the module iModule (its iModule, 2 when none is stored; 0: every module). On a
        /// failure an empty list and the error in strErrorMsg.
        /// </summary>
        public IdNamePair[] GetReports(int iModule, int iCompanyId, ref string strErrorMsg)
        {
            List<IdNamePair> lstReports = new List<IdNamePair>();
            try
            {
                DataTable dt = ParameterizedSql.Table(DatabaseWrapper.GetDatabase(iCompanyId), null,
                    string.Format("select iReportId, sReportName from cCore_Reports{0} with (ReadUncommitted) where @p0 = 0 or isnull(iModule,2) = @p0", iCompanyId.GetSuffix()), iModule);
                foreach (DataRow dr in dt.Rows)
                    lstReports.Add(new IdNamePair { ID = ParameterizedSql.ToInt(dr["iReportId"]), Name = Convert.ToString(dr["sReportName"]) });
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
            }
            return lstReports.ToArray();
        }

        /// <summary>
        /// The dashboards of the user (0: all) for a settings archive. The dashboards
        /// (cCore_DashboardDef) and their dashlets are named by the sources only by their id, title
        /// and custom report: what a dashboard is made of can't be worked out, so none is exported
        /// (an empty list, and no DashBoardData.xml is written), with the reason in strErrorMsg.
        /// </summary>
        public DashBoardDtls[] ExportDashboards(int iUserId, int iCompanyId, int[] arrDashboardIds, ref string strErrorMsg)
        {
            strErrorMsg = "The dashboards' tables are not part of this installation.";
            return new DashBoardDtls[0];
        }

        /// <summary>
        /// The dashboards of a settings archive (DashBoardData.xml) for the user. Their columns
        /// can't be worked out (see ExportDashboards): true when there are none; false when there is
        /// none to read (the file didn't parse) or it holds some, with the reason in strErrorMsg.
        /// </summary>
        public bool ImportDashboards(DashBoardDtls[] arrDashboards, int iUserId, int iCompanyId, ref string strErrorMsg)
        {
            if (arrDashboards == null)
                return false;
            if (arrDashboards.Length == 0)
                return true;
            strErrorMsg = "The dashboards' tables are not part of this installation.";
            return false;
        }
    }
}
