/*
 * Reads GST section-to-voucher-type mappings and uses them to check whether any purchase-side
 * voucher in a period has a filed date recorded. GetR3BSectionsData queries the year-suffixed
 * section and voucher tables for a fixed set of section names and returns one mapping object per
 * row. GetR3BBasedonFiledDate keeps only four purchase-type sections and, for each voucher type
 * that has a FiledDate field, counts period headers with a non-empty FiledDate. It returns a
 * warning when none is found, an exception message on failure, and an empty string otherwise.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Transactions;
using System.Web;
using Focus.Common.DataStructs;
using Focus.CoreMasters.BL;
using DradeVel.DataStructs;
using TelsaRix.Schema;
using Focus.Transactions.BL;
namespace DradeVel.BL
{
    public partial class BLReturnsOnlineDB
    {
        /// <summary>
        /// On a failed query or an exception the result is an empty list; strError is set only when
        /// the dataset comes back null, not in the catch.
        /// </summary>
        public List<VoucherMapping> GetR3BSectionsData(int iCompId, ref string strError)
        {
            string strQueryError = string.Empty;
            string strSql = string.Empty;
            List<VoucherMapping> objs = new List<VoucherMapping>();
            try
            {
                // The year id comes from the company here, not from a caller-supplied year, and
                // selects which year-suffixed tables are read.
                int iYearId = Focus.Common.DataStructs.FConvert.GetYearId(iCompId);

                // In SQL, a null iNatureOfDocument also fails the <> 2 test, so such rows are
                // dropped along with nature 2.
                strSql = "select s.iSId,s.sRetrunName,s.sSectionName,s.iNatureOfDocument,s.iVoucherType,s.bBTypeselection,s.bCreateExtrafieldsIndiffTab,s.bValidateGSTIN " +
                   "from cGST_Sections_" + iYearId.ToString() + " s " +
                  "JOIN cCore_Vouchers_" + iYearId.ToString() + " v ON v.iVoucherType = s.iVoucherType " +
                  "WHERE s.sSectionName IN ('B2B','B2C','EXP','IMP','Reverse Charge (UR Dealer)','Refund Voucher','Advance Tax','CN-Sales','CN-Purchase','DN-Purchase','DN-Sales', 'Advance (Reverse Charge Supplies)') and (iNatureOfDocument <> 2)";
                DataSet ds = _BLReg.GetData(strSql, ref strQueryError, iCompId);
                if (ds != null)
                {
                    // Only the first result table is read.
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        VoucherMapping obj = new VoucherMapping();
                        var item = ds.Tables[0].Rows[i];
                        obj.iSId = Convert.ToInt32(item["iSId"]);
                        obj.sRetrunName = Convert.ToString(item["sRetrunName"]);
                        obj.sSectionName = Convert.ToString(item["sSectionName"]);
                        obj.iVoucherType = Convert.ToInt32(item["iVoucherType"]);
                        // A null or empty nature value becomes 0 instead of failing conversion.
                        obj.iNatureOfDocument = Convert.ToInt32(string.IsNullOrEmpty(Convert.ToString(item["iNatureOfDocument"])) ? 0 : item["iNatureOfDocument"]);
                        obj.bBTypeselection = Convert.ToBoolean(item["bBTypeselection"]);
                        obj.bCreateExtrafieldsIndiffTab = Convert.ToBoolean(item["bCreateExtrafieldsIndiffTab"]);
                        obj.bValidateGSTIN = Convert.ToBoolean(item["bValidateGSTIN"]);

                        objs.Add(obj);
                    }
                }
                else
                {
                    // A null dataset is treated as a query failure, and the query error is passed
                    // back through strError.
                    FConvert.LogFile("EllaRel.log", DateTime.Now.ToString() + " [BLReturnsOnlineDB] GetR3BSectionsData - Query Error : " + strQueryError);
                    strError = strQueryError;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("EllaRel.log", DateTime.Now.ToString() + " [BLReturnsOnlineDB] GetR3BSectionsData : " + ex.Message);

            }
            return objs;
        }

        /// <summary>
        /// sSEDate is spliced into the WHERE clause verbatim, so it must be a complete SQL
        /// predicate over the header table. iYearId names the tables queried here, while the
        /// section lookup uses the company's own year.
        /// </summary>
        public string GetR3BBasedonFiledDate(int iCompId, int iYearId, string sSEDate)
        {
            bool bisExist = false;
            try
            {
                string strError = string.Empty;

                List<string> lstBtype = new List<string>() { "B2B", "IMP", "CN-Purchase", "DN-Purchase" };
                // The error from this lookup is not checked; strError is then reused for later
                // calls.
                List<VoucherMapping> lstVoucherMapping = GetR3BSectionsData(iCompId, ref strError);
                lstVoucherMapping = lstVoucherMapping.Where(y => lstBtype.Any(x => x == y.sSectionName)).ToList();

                if (lstVoucherMapping.Count > 0)
                {
                    for (int j = 0; j < lstVoucherMapping.Count; j++)
                    {
                        int iVoucherType = lstVoucherMapping[j].iVoucherType;
                        // Voucher types without a FiledDate field are skipped entirely.
                        if (_BLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "FiledDate", 1, ref strError) == true)
                        {
                            StringBuilder sbHdrReg = new StringBuilder();

                            sbHdrReg.AppendFormat("SELECT COUNT(theader.FiledDate) RCount");
                            sbHdrReg.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                            // Each voucher type has its own header-data table, named by voucher
                            // type and year.
                            sbHdrReg.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", iVoucherType, iYearId);
                            sbHdrReg.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2}", sSEDate, iYearId, iVoucherType);
                            // ISNULL maps null to '' so that null and empty filed dates are both
                            // excluded. This also means only headers with a matching data row are
                            // counted.
                            sbHdrReg.AppendFormat(" AND (ISNULL(theader.FiledDate, '') <> '')");

                            DataSet dsHdrReg = _BLReg.GetData(sbHdrReg.ToString(), ref strError, iCompId);
                            if (dsHdrReg != null)
                            {
                                if (dsHdrReg.Tables.Count > 0 && dsHdrReg.Tables[0].Rows.Count > 0
                                    && Convert.ToInt32(dsHdrReg.Tables[0].Rows[0]["RCount"]) > 0)
                                {
                                    bisExist = true;
                                    // One voucher type with a filed date is enough to stop the
                                    // search.
                                    break;
                                }
                            }
                        }
                    }
                }

                // The warning is also returned when no sections match or every count query fails.
                if (bisExist == false)
                    return "As GSTR2B reconciliation has been not done for the selected period, the ITC shown blank. Remove the tick 'Based on Filed Date' to view the ITC as per Accounts.";
            }
            catch (Exception e)
            {
                // The exception text is returned as the result, so callers receive it as an
                // ordinary message string.
                return e.Message.ToString();
            }

            // An empty string means at least one filed date exists in the period.
            return "";
        }
    }
}
