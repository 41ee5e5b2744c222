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
        /// Compares two dotted version numbers part by part as numbers, so "9.10" is later than
        /// "9.9"; a missing part counts as 0. Less than 0 when a is earlier, 0 when equal.
        /// </summary>
        public static int CompareVersions(string a, string b)
        {
            string[] pa = a.Split('.');
            string[] pb = b.Split('.');
            for (int i = 0; i < Math.Max(pa.Length, pb.Length); i++)
            {
                int va = i < pa.Length ? Convert.ToInt32(pa[i]) : 0;
                int vb = i < pb.Length ? Convert.ToInt32(pb[i]) : 0;
                if (va != vb)
                {
                    return va.CompareTo(vb);
                }
            }
            return 0;
        }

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
        /// The list as a table, the reverse of ConvertToList: a column for each public readable
        /// property of T (its type without Nullable), a row for each item (null as DBNull).
        /// </summary>
        public DataTable ToDataTable<T>(List<T> lstItems)
        {
            DataTable dt = new DataTable(typeof(T).Name);
            var properties = typeof(T).GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0).ToArray();
            foreach (var pro in properties)
            {
                dt.Columns.Add(pro.Name, Nullable.GetUnderlyingType(pro.PropertyType) ?? pro.PropertyType);
            }
            foreach (T item in lstItems)
            {
                dt.Rows.Add(properties.Select(p => p.GetValue(item, null) ?? DBNull.Value).ToArray());
            }
            return dt;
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

        /// <summary>
        /// How many of the GST PIN codes (cGST_Pincodes) are the PIN in the state: above 0 when
        /// the PIN belongs to the state.
        /// </summary>
        public int GetPincode_fromState(string sStateName, string sPincode)
        {
            string strError = string.Empty;
            int iPincode = 0;
            int.TryParse(sPincode, out iPincode);
            DataSet ds = new BL_Registry().GetData("select count(*) from cGST_Pincodes where iPincode = @iPincode and sStatename = @sStatename", ref strError, 0,
                "@iPincode", iPincode, "@sStatename", sStateName ?? "");
            return ds == null || ds.Tables[0].Rows.Count == 0 ? 0 : Convert.ToInt32(ds.Tables[0].Rows[0][0]);
        }

        /// <summary>
        /// The state a PIN code belongs to (cGST_Pincodes); empty when the PIN is not listed.
        /// </summary>
        public string GetState_fromPin(int iPincode)
        {
            string strError = string.Empty;
            DataSet ds = new BL_Registry().GetData("select top 1 sStatename from cGST_Pincodes where iPincode = @iPincode", ref strError, 0, "@iPincode", iPincode);
            return ds == null || ds.Tables[0].Rows.Count == 0 ? string.Empty : Convert.ToString(ds.Tables[0].Rows[0][0]);
        }

        /// <summary>
        /// The name of the state master with the TIN (the reverse of GetStateTINFromName); empty
        /// when none.
        /// </summary>
        public string GetStatename(int iTIN)
        {
            string strError = string.Empty;
            DataSet ds = new BL_Registry().GetData("select sName from vmCore_State where TIN = @TIN and iMasterid != 0 and (iStatus <> 1 and iStatus <> 5)", ref strError, 0, "@TIN", iTIN);
            return ds == null || ds.Tables[0].Rows.Count == 0 ? string.Empty : Convert.ToString(ds.Tables[0].Rows[0][0]);
        }

        /// <summary>
        /// The export type (header field ex_tp, see ETCExportType) of a voucher; empty when the
        /// voucher or the field is missing, with the reason in strError.
        /// </summary>
        public string GetExportTypeValue(int iVoucherType, string sDocumentNo, ref string strError)
        {
            int iYearId = GetiYearID.iYearID;
            DataSet ds = new BL_Registry().GetData(string.Format("select theader.ex_tp from tCore_Header_{0} h JOIN tCore_HeaderData{1}_{0} theader ON theader.iHeaderId = h.iHeaderId"
                + " where h.iVoucherType = @iVoucherType and h.sVoucherNo = @sVoucherNo", iYearId, iVoucherType), ref strError, 0,
                "@iVoucherType", iVoucherType, "@sVoucherNo", sDocumentNo ?? "");
            return ds == null || ds.Tables[0].Rows.Count == 0 ? string.Empty : Convert.ToString(ds.Tables[0].Rows[0][0]);
        }
        /// <summary>
        /// The e-way bill kind of a voucher type (see Vouchertype) from its class (iVoucherType &amp; 0xff00),
        /// as the GST queries group the classes: sales 3328/5632/6144/6912/7424 give 1, purchases
        /// 768/1280/2304/2560/7936/8192 give 2, sales returns 1792/2048 give 3 and purchase returns
        /// 6400 give 4; any other class gives 0.
        /// </summary>
        public int GetTypeOfVoucher(int iVoucherType, ref string sError)
        {
            switch (iVoucherType & 0xff00)
            {
                case 3328: case 5632: case 6144: case 6912: case 7424:
                    return (int)Vouchertype.Sales;
                case 768: case 1280: case 2304: case 2560: case 7936: case 8192:
                    return (int)Vouchertype.Purchase;
                case 1792: case 2048:
                    return (int)Vouchertype.Delincment;
                case 6400:
                    return (int)Vouchertype.PurchaseReturn;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// An address line for the e-way bill: letters, digits, white space and the marks
        /// , . / - # &amp; ( ) kept, every other character dropped; null stays null.
        /// </summary>
        public string RemoveSpecialCharsfromAddress(string sAddress)
        {
            if (sAddress == null)
            {
                return null;
            }
            return new string(sAddress.Where(c => char.IsLetterOrDigit(c) || char.IsWhiteSpace(c) || ",./-#&()".IndexOf(c) >= 0).ToArray());
        }

        /// <summary>
        /// The name of the state master with the id; empty when none.
        /// </summary>
        public string GetStatenameFromMasterID(int iMasterId)
        {
            string strError = string.Empty;
            DataSet ds = new BL_Registry().GetData("select sName from vmCore_State where iMasterId = @iMasterId", ref strError, 0, "@iMasterId", iMasterId);
            return ds == null || ds.Tables[0].Rows.Count == 0 ? string.Empty : Convert.ToString(ds.Tables[0].Rows[0][0]);
        }

        /// <summary>
        /// The online e-way bill credentials (cGST_EWBCredentials) of a multi-entity tag master
        /// (iTag the tag's master type): the master's own row, else the nearest group above it that
        /// has one, as the screens ask for credentials "of the selected master or group". With a
        /// row, bOnlineEwaybill_Tagwise is on (the bill goes online with the tag's user); with none
        /// it is off. Null when a query fails (the reason in sError).
        /// </summary>
        public GSTEWayBill GetEWayBillTagCredentials(int iCompId, int iTag, int iTagMasterId, ref string sError)
        {
            bool bFailed;
            DataRow row = TagCredentialsRow(iCompId, iTag, iTagMasterId, "select iTagMasterId, sEWBUserName, sEWBPassword, ISNULL(sGSTIN, '') sGSTIN from cGST_EWBCredentials where iTagMasterId = @iTagMasterId", ref sError, out bFailed);
            if (bFailed)
            {
                return null;
            }
            return row == null ? new GSTEWayBill { bOnlineEwaybill_Tagwise = false } : EWayBillTagCredentials(row);
        }

        // The credentials row (sQuery, one tag master's row of a credentials table by
        // @iTagMasterId) of the tag master or of the nearest group above it (iTag the tag's master
        // type) that has one; null when none has. bFailed when a query fails (the reason in sError).
        private DataRow TagCredentialsRow(int iCompId, int iTag, int iTagMasterId, string sQuery, ref string sError, out bool bFailed)
        {
            bFailed = false;
            BL_Registry objReg = new BL_Registry();
            string sMasterTableName = GetMasterTableName(iCompId, iTag, ref sError);
            int iMasterId = iTagMasterId;
            while (iMasterId > 0)
            {
                DataSet ds = objReg.GetData(sQuery, ref sError, iCompId, "@iTagMasterId", iMasterId);
                if (ds == null)
                {
                    bFailed = true;
                    return null;
                }
                if (ds.Tables[0].Rows.Count > 0)
                {
                    return ds.Tables[0].Rows[0];
                }
                if (string.IsNullOrEmpty(sMasterTableName))
                {
                    break;
                }
                DataSet dsParent = objReg.GetData("select ISNULL(iParentId, 0) from " + sMasterTableName + " where iMasterId = @iMasterId", ref sError, iCompId, "@iMasterId", iMasterId);
                if (dsParent == null)
                {
                    bFailed = true;
                    return null;
                }
                iMasterId = dsParent.Tables[0].Rows.Count == 0 ? 0 : Convert.ToInt32(dsParent.Tables[0].Rows[0][0]);
            }
            return null;
        }

        // A cGST_EWBCredentials row (tag master, user, password, GSTIN) as the tag's online e-way
        // bill credentials, bOnlineEwaybill_Tagwise on.
        private static GSTEWayBill EWayBillTagCredentials(DataRow row)
        {
            return new GSTEWayBill
            {
                iTagMasterId = Convert.ToInt32(row["iTagMasterId"]),
                UserName = Convert.ToString(row["sEWBUserName"]),
                Password = Convert.ToString(row["sEWBPassword"]),
                sGSTIN = Convert.ToString(row["sGSTIN"]),
                bOnlineEwaybill_Tagwise = true
            };
        }

        /// <summary>
        /// The e-invoice credentials (cGST_EInvoiceCredentials) kept for a multi-entity tag with the
        /// GSTIN. With none (or when the query fails, the reason in sError) the answer carries
        /// iTagMasterId 0, which the callers read as "no tag credentials".
        /// </summary>
        public GSTEInvoice GetEInvoiceTagCredentialsByGSTIN(int iCompId, string sGSTIN, ref string sError)
        {
            DataSet ds = new BL_Registry().GetData("select iTagMasterId, sUserName, sPassword, ISNULL(sGSTIN, '') sGSTIN from cGST_EInvoiceCredentials where sGSTIN = @sGSTIN",
                ref sError, iCompId, "@sGSTIN", sGSTIN ?? "");
            return ds != null && ds.Tables[0].Rows.Count > 0 ? EInvoiceTagCredentials(ds.Tables[0].Rows[0]) : new GSTEInvoice();
        }

        // A cGST_EInvoiceCredentials row (tag master, user, password, GSTIN) as the tag's e-invoice
        // credentials.
        private static GSTEInvoice EInvoiceTagCredentials(DataRow row)
        {
            return new GSTEInvoice
            {
                iTagMasterId = Convert.ToInt32(row["iTagMasterId"]),
                sUserName = Convert.ToString(row["sUserName"]),
                sPassword = Convert.ToString(row["sPassword"]),
                sGSTIN = Convert.ToString(row["sGSTIN"])
            };
        }
    }
}
