using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using ReturnsCredentials = TelbeDex.ReturnsCredentials;

namespace DradeVel.BL
{
    /// <summary>
    /// The parts of the GST preferences that are kept beside cGST_Preferences: the eligible ITC on
    /// capital goods (cGST_ITConCapitalGoods), the integration contact (cGST_Integration) and
    /// the returns credentials (cGST_ReturnsCredentials).
    /// </summary>
    public partial class BLPreferences
    {
        /// <summary>
        /// The eligible ITC on capital goods of the company's preferences for the current year:
        /// each rate with the date it applies from. Null with the reason in strError when the query
        /// fails.
        /// </summary>
        public List<ITConCapitalGoods> GetITCOnCapitalGoods(int iCompId, ref string strError)
        {
            try
            {
                DataSet ds = new BL_Registry().GetData(@"select I.iITCId, I.iCDId, I.Wefdt, cast(I.fPerofTax as float) fPerofTax from cGST_ITConCapitalGoods I
                    join cGST_Preferences P on P.iCDId = I.iCDId where P.iCompanyId = @iCompanyId and P.iYearId = @iYearId order by I.Wefdt",
                    ref strError, iCompId, "@iCompanyId", iCompId, "@iYearId", FConvert.GetYearId(iCompId));
                return ds == null ? null : new BL_General().ConvertToList<ITConCapitalGoods>(ds);
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetITCOnCapitalGoods : " + ex.Message);
                strError = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Saves the eligible ITC on capital goods of the preferences iCDId: its rates are those
        /// given, each under the next id. The rates saved; -1 when the save failed (the reason in
        /// strError).
        /// </summary>
        public int SavePreferencesDetailsITC(int iCompId, List<ITConCapitalGoods> lstITC, int iCDId, ref string strError)
        {
            try
            {
                List<object> lstParams = new List<object> { "@iCDId", iCDId };
                string sInserts = string.Empty;
                for (int i = 0; i < lstITC.Count; i++)
                {
                    sInserts += string.Format("insert into cGST_ITConCapitalGoods(iITCId, iCDId, Wefdt, fPerofTax) select isnull(max(iITCId), 0) + 1, @iCDId, @Wefdt{0}, cast(@fPerofTax{0} as decimal(18,2)) from cGST_ITConCapitalGoods\n", i);
                    lstParams.AddRange(new object[] { "@Wefdt" + i, lstITC[i].Wefdt, "@fPerofTax" + i, lstITC[i].fPerofTax.ToString(CultureInfo.InvariantCulture) });
                }
                DataSet ds = new BL_Registry().GetData(@"set xact_abort on
                    begin tran
                    delete from cGST_ITConCapitalGoods where iCDId = @iCDId
                    " + sInserts + @"
                    select count(*) iSaved from cGST_ITConCapitalGoods where iCDId = @iCDId
                    commit tran", ref strError, iCompId, lstParams.ToArray());
                if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                {
                    return -1;
                }
                return Convert.ToInt32(ds.Tables[0].Rows[0]["iSaved"]);
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] SavePreferencesDetailsITC : " + ex.Message);
                strError = ex.Message;
                return -1;
            }
        }

        /// <summary>
        /// Saves the integration contact of the preferences iCDId (cGST_Integration, one row per
        /// preferences, as GetIntegrationDetails reads it; the table keeps no district). 1 when
        /// saved, -1 when the save failed (the reason in strError).
        /// </summary>
        public int SaveIntegrationDetails(int iCompId, GSTIntegration objIntegration, int iCDId, ref string strError)
        {
            try
            {
                DataSet ds = new BL_Registry().GetData(@"set xact_abort on
                    begin tran
                    delete from cGST_Integration where iCDId = @iCDId
                    insert into cGST_Integration(iId, iCDId, sUserName, sContactPerson, sMobileNo, sPhoneNo, sAddress, sPIN, sEmail, iCity, sAddress1)
                    select isnull(max(iId), 0) + 1, @iCDId, @sUserName, @sContactPerson, @sMobileNo, @sPhoneNo, @sAddress, @sPIN, @sEmail, @iCity, @sAddress1 from cGST_Integration
                    select 1 iSaved
                    commit tran", ref strError, iCompId, "@iCDId", iCDId, "@sUserName", objIntegration.sUserName ?? string.Empty,
                    "@sContactPerson", objIntegration.sContactPerson ?? string.Empty, "@sMobileNo", objIntegration.sMobileNo ?? string.Empty,
                    "@sPhoneNo", objIntegration.sPhoneNo ?? string.Empty, "@sAddress", objIntegration.sAddress ?? string.Empty, "@sPIN", objIntegration.sPIN ?? string.Empty,
                    "@sEmail", objIntegration.sEmail ?? string.Empty, "@iCity", objIntegration.iCity, "@sAddress1", objIntegration.sAddress1 ?? string.Empty);
                return ds == null ? -1 : 1;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] SaveIntegrationDetails : " + ex.Message);
                strError = ex.Message;
                return -1;
            }
        }

        /// <summary>
        /// Saves a tag master's returns credentials (its GSTIN and user name; tag master 0 the
        /// company's own), replacing those it had, as GetReturnsCredentials reads them. 1 when
        /// saved, 0 when the save failed (the reason in strError).
        /// </summary>
        public int SaveReturnsCredentials(int iCompId, ReturnsCredentials objCredentials, ref string strError)
        {
            DataSet ds = new BL_Registry().GetData(@"set xact_abort on
                begin tran
                delete from cGST_ReturnsCredentials where iTagMasterId = @iTagMasterId
                insert into cGST_ReturnsCredentials(iTagMasterId, sGSTIN, sGSTUserName) values(@iTagMasterId, @sGSTIN, @sGSTUserName)
                select 1 iSaved
                commit tran", ref strError, iCompId, "@iTagMasterId", objCredentials.iTagMasterId,
                "@sGSTIN", objCredentials.sGSTIN ?? string.Empty, "@sGSTUserName", objCredentials.sGSTUserName ?? string.Empty);
            return ds == null ? 0 : 1;
        }
    }
}
