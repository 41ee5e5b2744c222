using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.RD.DataStructs;

namespace Focus.Masters.BL
{
    /// <summary>
    /// The report designer's reports as the settings export and import take them.
    /// </summary>
    public class RDReport
    {
        /// <summary>
        /// The reports given by id (cCore_Reports: iReportId and sReportName) for a settings
        /// archive (ReportData.xml); the ids not found are left out.
        /// </summary>
        public _Reports[] ExportRDReports(uint[] arrReportIds, int iCompanyId)
        {
            if (arrReportIds == null || arrReportIds.Length == 0)
                return new _Reports[0];
            List<object> lstValues = new List<object>();
            string strIds = ParameterizedSql.InList(arrReportIds.Select(p => (object)(long)p), lstValues);
            DataTable dt = ParameterizedSql.Table(DatabaseWrapper.GetDatabase(iCompanyId), null,
                string.Format("select iReportId, sReportName from cCore_Reports{0} with (ReadUncommitted) where iReportId in ({1})", iCompanyId.GetSuffix(), strIds), lstValues.ToArray());
            return dt.Rows.Cast<DataRow>().Select(dr => new _Reports { ReportId = ParameterizedSql.ToInt(dr["iReportId"]), Name = Convert.ToString(dr["sReportName"]) }).ToArray();
        }

        /// <summary>
        /// The reports of a settings archive, saved into the company: one id-name pair per report
        /// saved. The sources name a report's id, name, module and creator but not its design's
        /// columns, so none can be saved: an empty list.
        /// </summary>
        public IdNamePair[] ImportRDReports(_Reports[] arrReports, int iCompanyId)
        {
            return new IdNamePair[0];
        }
    }
}
