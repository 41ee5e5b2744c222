using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;

namespace DradeVel.BL
{
    /// <summary>
    /// The members of BL_General that its callers use and no piece of 013 holds.
    /// </summary>
    public partial class BL_General
    {
        /// <summary>
        /// Maps each row to a new T, setting each public property whose name is a column of the
        /// table (DBNull leaves the property unset).
        /// </summary>
        public List<T> ConvertToList<T>(DataTable dt)
        {
            var columnNames = dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToList();
            var properties = typeof(T).GetProperties();
            return dt.Rows.Cast<DataRow>().Select(row =>
            {
                var objT = Activator.CreateInstance<T>();
                foreach (var pro in properties)
                {
                    if (columnNames.Contains(pro.Name) && row[pro.Name] != DBNull.Value && pro.CanWrite)
                    {
                        Type type = Nullable.GetUnderlyingType(pro.PropertyType) ?? pro.PropertyType;
                        pro.SetValue(objT, Convert.ChangeType(row[pro.Name], type));
                    }
                }
                return objT;
            }).ToList();
        }

        /// <summary>
        /// The rows of the data set's first table as a list of T.
        /// </summary>
        public List<T> ConvertToList<T>(DataSet ds)
        {
            return ConvertToList<T>(ds.Tables[0]);
        }
    
        /// <summary>
        /// The GST network's return period (fp/rtnprd, "MMyyyy") of a month text as the screens
        /// give it: "April 2024", "Apr2024" or a quarter "Apr-Jun 2024" (its last month). The
        /// year is the last four characters.
        /// </summary>
        public string GetRetPeriod(string sMonth)
        {
            string sText = sMonth.Trim();
            string sYear = sText.Substring(sText.Length - 4);
            string sMonthPart = sText.Substring(0, sText.Length - 4).Trim();
            if (sMonthPart.Contains("-"))
            {
                sMonthPart = sMonthPart.Substring(sMonthPart.LastIndexOf('-') + 1).Trim();
            }
            int iMonth = Convert.ToInt32(GetMonthNum(sMonthPart.Substring(0, Math.Min(3, sMonthPart.Length)).ToLower()));
            return iMonth.ToString("00") + sYear;
        }

        /// <summary>
        /// Keeps a GST network session (cGST_GSPSessionInfo_ of the year): the GSTIN and user's
        /// earlier session is replaced by this one, under the next id. 1 when it is saved, 0 with
        /// the reason in sError when not.
        /// </summary>
        public int SaveSessionInfo(int iCompId, SessionInfo sess, ref string sError)
        {
            string sTable = "cGST_GSPSessionInfo_" + GetiYearID.iYearID;
            DataSet ds = new BL_Registry().GetData("DELETE FROM " + sTable + " WHERE sGSTN = @sGSTN AND sUserName = @sUserName;"
                + " INSERT INTO " + sTable + " (id, sGSTN, sUserName, sAppkeyhex, sAuthtoken, sSecurekey, iNumberofvisits, iCreationDateTime, ExpiryTime_Minutes, iExpiryDateTime, iDateTimeofLastAccess)"
                + " SELECT ISNULL(MAX(id), 0) + 1, @sGSTN, @sUserName, @sAppkeyhex, @sAuthtoken, @sSecurekey, @iNumberofvisits, @iCreationDateTime, @ExpiryTime_Minutes, @iExpiryDateTime, @iDateTimeofLastAccess FROM " + sTable,
                ref sError, iCompId, "@sGSTN", sess.sGSTN, "@sUserName", sess.sGSTNUserName, "@sAppkeyhex", sess.Appkeyhex, "@sAuthtoken", sess.sAuthtoken,
                "@sSecurekey", sess.sSecurekey, "@iNumberofvisits", sess.iNumberofvisits, "@iCreationDateTime", sess.iCreationDateTime,
                "@ExpiryTime_Minutes", sess.iExpiryTimeMinutes, "@iExpiryDateTime", sess.iExpiryDateTime, "@iDateTimeofLastAccess", sess.iDateTimeofLastAccess);
            return ds == null ? 0 : 1;
        }
}
}
