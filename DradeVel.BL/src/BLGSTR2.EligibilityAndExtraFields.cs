/*
 * Maps a purchase's type, category and product type to a short GSTR2 eligibility code. It also
 * reads one extra voucher field, export type or type of purchase, as display text, using a SQL
 * query built over the per-year header, data and voucher-body tables. The two methods share no
 * state. The query method runs its SQL through objBLReg for the given company and reports failures
 * in its ref error string.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using DradeVel.DataStructs;
using Focus.DatabaseFactory;
using System.Data.SqlClient;
using Focus.Common.DataStructs;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;
using System.Data.OleDb;
using Focus.CoreMasters.BL;
using System.Windows;
using System.Windows.Controls;
using Focus.Common;
using System.Web.UI;
using FControls;
using System.Xml.Serialization;
using Focus.TranSettings.BL;
using ClosedXML.Excel;
using Focus.TranSettings.DataStructs;

namespace DradeVel.BL
{
    public partial class BLGSTR2
    {
        BL_DateTime objBLDt = new BL_DateTime();
        /// <summary>
        /// Runs the built SQL text against the company database in GetVoucherExtraFieldValue.
        /// </summary>
        BL_Registry objBLReg = new BL_Registry();
        BL_General objBLGen = new BL_General();
        BLPreferences objBLPref = new BLPreferences();


        /// <summary>
        /// Get Eligibility for GSTR2
        /// </summary>
        public string Eligibility(string ProdType, string ProdCategory, string TypeofPurchase)
        {
            string Result = string.Empty;
            // Only these three purchase types can yield a code other than "no"; any other text,
            // including null, falls to the final else.
            if (TypeofPurchase == "Taxable Supply(T4)" || TypeofPurchase == "CC Non Business" || TypeofPurchase == "CC Exempt Supply")
            {
                // With Normal or Reverse Charge, a product type other than Goods or Service sets
                // no code, so the method returns an empty string.
                if (ProdCategory == "Normal" || ProdCategory == "Reverse Charge")
                {
                    // Example: "Taxable Supply(T4)", "Normal", "Service" gives "is"; "Goods" with
                    // "Capital Goods" gives "cp", while "Service" with "Capital Goods" gives "no".
                    if (ProdType == "Goods")
                        Result = "ip";
                    else if (ProdType == "Service")
                        Result = "is";
                }
                else if (ProdType == "Goods" && ProdCategory == "Capital Goods")
                    Result = "cp";
                else
                    Result = "no";
            }
            else
                Result = "no";
            return Result;
        }

        /// <summary>
        /// Get Extra field value for GSTR doc in Others drop down
        /// </summary>
        public string GetVoucherExtraFieldValue(int iCompId, string sColumnName, int iVType, string sVNO, ref string strError)
        {
            string Result = string.Empty;
            try
            {
                string sError = string.Empty;
                System.Text.StringBuilder sbGetVouchers = new System.Text.StringBuilder();
                // Core tables carry the year as a suffix, so every table name below is formatted
                // with it.
                int year = GetiYearID.iYearID;
                if (sColumnName == "ExportType")
                {
                    // The stored number becomes text: null or 0 gives EXPWP, 1 gives EXPWOP,
                    // anything else gives an empty string.
                    sbGetVouchers = sbGetVouchers.Append("SELECT DISTINCT CASE WHEN (ISNULL(tbody.ExportTypeYH,0) = 0) THEN 'EXPWP' WHEN (ISNULL(tbody.ExportTypeYH,0) = 1) THEN 'EXPWOP' ELSE '' END as FieldValue");
                }
                else if (sColumnName == "TypeofPurchase")
                {
                    sbGetVouchers = sbGetVouchers.Append("SELECT top(1) CASE WHEN (ISNULL(tbody.TypeofPurchase, 0) = 0) THEN 'Non Business(T1)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 1) THEN 'Exempt Supply(T2)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 2) THEN 'CR not available(T3)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 'Taxable Supply(T4)' WHEN(ISNULL(tbody.TypeofPurchaseYH, 0) = 4) THEN 'CC Non Business' ELSE 'CC Exempt Supply' END as FieldValue ");
                }
                // If sColumnName matches neither branch, the query begins at this FROM with no
                // select list.
                sbGetVouchers.AppendFormat(" FROM tCore_Header_{0}", year);
                sbGetVouchers.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", year);
                sbGetVouchers.AppendFormat(" LEFT JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", year);
                // The body table name carries both voucher type and year; voucher type 3 in year 5
                // gives tCore_Data3_5, aliased tbody.
                sbGetVouchers.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = tCore_Data_{1}.iBodyId", iVType, year);
                // Quotes are doubled for the SQL literal, and braces are doubled because
                // AppendFormat would otherwise read them as format items.
                sbGetVouchers.AppendFormat(" WHERE tCore_Header_{0}.iVoucherType=" + iVType + " and tCore_Header_{0}.sVoucherNo='" + (sVNO ?? string.Empty).Replace("'", "''").Replace("{", "{{").Replace("}", "}}") + "'", year);

                DataSet dsQuery = objBLReg.GetData(sbGetVouchers.ToString(), ref sError, iCompId);
                if (dsQuery != null)
                {
                    // Only the first row is read, even though the ExportType query can return
                    // several distinct values.
                    if (dsQuery.Tables[0].Rows.Count > 0)
                    {
                        Result = Convert.ToString(dsQuery.Tables[0].Rows[0]["FieldValue"]);
                    }
                }
                else
                {
                    strError = sError;

                }
                return Result;
            }
            catch (Exception exp)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLGSTR2] GetVoucherExtraFieldValue : " + exp.Message.ToString());
                strError = exp.Message;
                // Null, unlike the empty string returned when no row matches, tells the caller an
                // exception occurred.
                return null;
            }


        }


    }
}
