using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;

namespace DradeVel.BL
{
    /// <summary>
    /// The annual return's entered figures (the rows the GSTR-9 screen and the web GSTR-9/GSTR-9A
    /// pages save, keyed by table and row, "4.K", "9.A", …) and their reading back when the
    /// return is filled again. No source gives their table: cGST_GSTR9Data, made as GSTDBCreation
    /// makes its tables (when it does not exist), one row per return, period and row key.
    /// </summary>
    public partial class BLGSTR9
    {
        private const string GSTR9DataTable = @"IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'cGST_GSTR9Data')
                    CREATE TABLE cGST_GSTR9Data(sReturn varchar(10) NOT NULL, sYear varchar(20) NULL, iFromDate bigint NOT NULL, iToDate bigint NOT NULL, SNO varchar(10) NOT NULL,
                        TaxableValue decimal(20,2) NOT NULL, CGST decimal(20,2) NOT NULL, SGST decimal(20,2) NOT NULL, IGST decimal(20,2) NOT NULL, Cess decimal(20,2) NOT NULL,
                        TaxPayable decimal(20,2) NOT NULL, Paidthroughcash decimal(20,2) NOT NULL, Payable decimal(20,2) NOT NULL, Paid decimal(20,2) NOT NULL,
                        Interest decimal(20,2) NOT NULL, Penalty decimal(20,2) NOT NULL, latefeeOthers decimal(20,2) NOT NULL)
                    ";

        /// <summary>
        /// Saves the entered rows of a return ("GSTR9", "GSTR9A") for the period the rows carry:
        /// the rows saved before for that return and period are replaced by these. The rows saved;
        /// 0 when none was given or the save failed (the reason in strError).
        /// </summary>
        public int SaveGSTR9Data(int iCompId, string sReturn, List<GSTR9Data> lstData, ref string strError)
        {
            try
            {
                if (lstData == null || lstData.Count == 0)
                {
                    return 0;
                }
                List<object> lstParams = new List<object> { "@sReturn", sReturn, "@sYear", lstData[0].sYear ?? string.Empty, "@iFromDate", lstData[0].iFromDate, "@iToDate", lstData[0].iToDate };
                string sInserts = string.Empty;
                string[] arrColumns = { "TaxableValue", "CGST", "SGST", "IGST", "Cess", "TaxPayable", "Paidthroughcash", "Payable", "Paid", "Interest", "Penalty", "latefeeOthers" };
                for (int i = 0; i < lstData.Count; i++)
                {
                    GSTR9Data objRow = lstData[i];
                    decimal[] arrValues = { objRow.TaxableValue, objRow.CGST, objRow.SGST, objRow.IGST, objRow.Cess, objRow.TaxPayable, objRow.Paidthroughcash, objRow.Payable, objRow.Paid, objRow.Interest, objRow.Penalty, objRow.latefeeOthers };
                    sInserts += "insert into cGST_GSTR9Data(sReturn, sYear, iFromDate, iToDate, SNO, " + string.Join(", ", arrColumns) + ") values(@sReturn, @sYear, @iFromDate, @iToDate, @SNO" + i;
                    lstParams.Add("@SNO" + i);
                    lstParams.Add(objRow.SNO ?? string.Empty);
                    for (int j = 0; j < arrColumns.Length; j++)
                    {
                        string sParam = "@" + arrColumns[j] + i;
                        sInserts += ", cast(" + sParam + " as decimal(20,2))";
                        lstParams.Add(sParam);
                        lstParams.Add(arrValues[j].ToString(CultureInfo.InvariantCulture));
                    }
                    sInserts += ")\n";
                }
                DataSet ds = new BL_Registry().GetData(GSTR9DataTable + @"set xact_abort on
                    begin tran
                    delete from cGST_GSTR9Data where sReturn = @sReturn and iFromDate = @iFromDate and iToDate = @iToDate
                    " + sInserts + @"
                    select count(*) iSaved from cGST_GSTR9Data where sReturn = @sReturn and iFromDate = @iFromDate and iToDate = @iToDate
                    commit tran", ref strError, iCompId, lstParams.ToArray());
                if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                {
                    return 0;
                }
                return Convert.ToInt32(ds.Tables[0].Rows[0]["iSaved"]);
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR9] SaveGSTR9Data : " + ex.Message);
                strError = ex.Message;
                return 0;
            }
        }

        /// <summary>
        /// The rows of a return saved for the period, as SaveGSTR9Data saved them; null when the
        /// query failed (the reason in strError).
        /// </summary>
        public List<GSTR9Data> GetGSTR9Data(int iCompId, string sReturn, long iFromDate, long iToDate, ref string strError)
        {
            try
            {
                DataSet ds = new BL_Registry().GetData(GSTR9DataTable + @"select sYear, iFromDate, iToDate, SNO, TaxableValue, CGST, SGST, IGST, Cess, TaxPayable, Paidthroughcash, Payable, Paid, Interest, Penalty, latefeeOthers
                    from cGST_GSTR9Data where sReturn = @sReturn and iFromDate = @iFromDate and iToDate = @iToDate", ref strError, iCompId,
                    "@sReturn", sReturn, "@iFromDate", iFromDate, "@iToDate", iToDate);
                if (ds == null || ds.Tables.Count == 0)
                {
                    return null;
                }
                return objBLGen.ConvertToList<GSTR9Data>(ds.Tables[0]);
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR9] GetGSTR9Data : " + ex.Message);
                strError = ex.Message;
                return null;
            }
        }
    }
}
