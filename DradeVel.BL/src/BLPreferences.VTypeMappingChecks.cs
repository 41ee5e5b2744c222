/*
 * Checks whether a voucher type is mapped to particular GST sections, or lists all voucher types
 * mapped to them, by running SQL against per-year tables whose names end in GetiYearID.iYearID.
 * Every method follows the same pattern: build one SELECT, run it through objBLReg.GetData for the
 * given company, and copy one column of the first result table into a list. A null DataSet or an
 * exception is logged to Focus8GSTBL.log and turned into a null return. In most methods the error
 * text also goes into strError. Callers can therefore tell a failure (null) from "no mapping" (an
 * empty list).
 */
using System;
using System.Collections.Generic;
using DradeVel.DataStructs;
using System.Data.SqlClient;
using System.Data;
using Focus.Common.DataStructs;
using System.Linq;
using Focus.DatabaseFactory;

namespace DradeVel.BL
{
    public partial class BLPreferences
    {
        /// <summary>
        /// Returns one CLsCreditNotesBT for each section row of type iVType that is named
        /// DN-Purchase, CN-Purchase, DN-Sales or CN-Sales. A type mapped to two of these sections
        /// yields two entries, and an unmapped type yields an empty list.
        /// </summary>
        public List<CLsCreditNotesBT> GetVouchersmappingDebitNotes(int iCompId, int iVType, ref string strError)
        {
            int iVoucherType = 0;
            string sSql = string.Empty;
            string strErr = string.Empty;
            string sQuery = string.Empty;

            List<CLsCreditNotesBT> objBTVouchersmap = new List<CLsCreditNotesBT>();

            try
            {
                // The inner join with cCore_Vouchers keeps only section rows whose voucher type
                // also exists in the vouchers table. The year suffix is read when the query is
                // built, so the tables used are those of the year GetiYearID holds at call time.
                sQuery = "select s.iVoucherType,sSectionName from cGST_Sections_" + GetiYearID.iYearID + " s " +
                         " inner join cCore_Vouchers_" + GetiYearID.iYearID + "  v " +
                         " on v.iVoucherType = s.iVoucherType" +
                         " where (sSectionName='DN-Purchase' or sSectionName='CN-Purchase' or " +
                         "sSectionName='DN-Sales' or sSectionName='CN-Sales') " +
                         " and v.iVoucherType=" + iVType + " ";

                DataSet dsVouchermap = objBLReg.GetData(sQuery, ref strErr, iCompId);
                // GetData signals failure by returning null, with its message placed in strErr.
                if (dsVouchermap != null)
                {
                    // Only the first table is read, because the query has a single SELECT. If it
                    // has zero rows, the method returns the empty list it created, not null.
                    for (int i = 0; i <= dsVouchermap.Tables[0].Rows.Count - 1; i++)
                    {
                        CLsCreditNotesBT objBl = new CLsCreditNotesBT();
                        objBl.iVoucherType = Convert.ToInt32(dsVouchermap.Tables[0].Rows[i]["iVoucherType"]);
                        objBl.sSectionName = Convert.ToString(dsVouchermap.Tables[0].Rows[i]["sSectionName"]);
                        objBTVouchersmap.Add(objBl);

                    }
                }
                else
                {
                    // The GetData error is handed back through strError, and null is returned
                    // instead of a partial list.
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetVouchersmappingNotes : GetData - " + strErr);
                    strError = strErr;
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a missing column or a failed conversion, also ends in a
                // null return with the message copied to strError.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetVouchersmappingNotes : " + ex.Message);
                strError = ex.Message;
                objBTVouchersmap = null;
                return null;
            }
            return objBTVouchersmap;
        }

        /// <summary>
        /// Works like GetVouchersmappingDebitNotes, but only voucher types whose high byte falls in
        /// one of three groups can match.
        /// </summary>
        public List<CLsCreditNotesBT> GetVouchersmappingReturns(int iCompId, int iVType, ref string strError)
        {
            string strErr = string.Empty;
            string sQuery = string.Empty;

            List<CLsCreditNotesBT> objBTVouchersmap = new List<CLsCreditNotesBT>();

            try
            {
                // The test iVoucherType & 0xff00 keeps bits 8 to 15 of the type. For example,
                // 0x0701 & 0xff00 = 0x0700 = 1792, so that type passes. For 0x0901 the mask gives
                // 0x0900 = 2304, which is not in the list, so the query returns no rows and the
                // result is an empty list.
                sQuery = "select s.iVoucherType,s.sSectionName from cGST_Sections_" + GetiYearID.iYearID + " s " +
                         " inner join cCore_Vouchers_" + GetiYearID.iYearID + " v " +
                         " on v.iVoucherType = s.iVoucherType" +
                         " where v.iVoucherType&0xff00 in (1792,2048,6400) and" +
                         " (sSectionName='CN-Purchase' or sSectionName='CN-Sales' or sSectionName='DN-Purchase'" +
                         " or sSectionName='DN-Sales') and v.iVoucherType=" + iVType + " ";

                DataSet dsVouchermap = objBLReg.GetData(sQuery, ref strErr, iCompId);
                if (dsVouchermap != null)
                {
                    for (int i = 0; i <= dsVouchermap.Tables[0].Rows.Count - 1; i++)
                    {
                        CLsCreditNotesBT objBl = new CLsCreditNotesBT();
                        objBl.iVoucherType = Convert.ToInt32(dsVouchermap.Tables[0].Rows[i]["iVoucherType"]);
                        objBl.sSectionName = Convert.ToString(dsVouchermap.Tables[0].Rows[i]["sSectionName"]);
                        objBTVouchersmap.Add(objBl);

                    }
                }
                else
                {
                    // As in the other methods, a failed GetData is reported through strError and a
                    // null result.
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetVouchersmappingNotes : GetData - " + strErr);
                    strError = strErr;
                    return null;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetVouchersmappingNotes : " + ex.Message);
                strError = ex.Message;
                objBTVouchersmap = null;
                return null;
            }
            return objBTVouchersmap;
        }

        /// <summary>
        /// Returns iVType once for each cGST_Sections row of that type, whatever the section name.
        /// It does not join the vouchers table, so a type with any section mapping at all gives a
        /// non-empty list.
        /// </summary>
        public List<int> GetVouchersmapping(int iCompId, int iVType, ref string strError)
        {
            int iVoucherType = 0;
            string sSql = string.Empty;
            string sQuery = string.Empty;

            List<int> objBTVouchersmap = new List<int>();

            try
            {
                sQuery = "select iVoucherType from cGST_Sections_" + GetiYearID.iYearID + " where iVoucherType=" + iVType + "  ";
                // In this method, GetData's error text comes back in sSql and is passed on to
                // strError when the DataSet is null.
                DataSet dsVouchermap = objBLReg.GetData(sQuery, ref sSql, iCompId);
                if (dsVouchermap != null)
                {
                    for (int i = 0; i <= dsVouchermap.Tables[0].Rows.Count - 1; i++)
                    {
                        iVoucherType = Convert.ToInt32(dsVouchermap.Tables[0].Rows[i]["iVoucherType"]);
                        objBTVouchersmap.Add(iVoucherType);

                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetVouchersmappingAT : GetData - " + sSql);
                    strError = sSql;
                    return null;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetVouchersmappingAT : " + ex.Message);
                strError = ex.Message;
                objBTVouchersmap = null;
                return null;
            }
            return objBTVouchersmap;
        }

        /// <summary>
        /// Returns iVType once for each section row named 'Advance (Reverse Charge Supplies)' of
        /// that type. It reads cGST_Sections alone, with no join and no mask.
        /// </summary>
        public List<int> GetVTypesByPaymentVouchersmapping(int iCompId, int iVType, ref string strError)
        {
            int iVoucherType = 0;
            string query = string.Empty, strErr = string.Empty;
            List<int> VTypes = new List<int>();
            try
            {
                query = "select iVoucherType from cGST_Sections_" + GetiYearID.iYearID + " where sSectionName = 'Advance (Reverse Charge Supplies)' and iVoucherType = " + iVType;
                // The error text from GetData arrives in strErr and is copied to strError only on
                // the failure path.
                DataSet ds = objBLReg.GetData(query, ref strErr, iCompId);
                if (ds != null)
                {
                    for (int i = 0; i <= ds.Tables[0].Rows.Count - 1; i++)
                    {
                        iVoucherType = Convert.ToInt32(ds.Tables[0].Rows[i]["iVoucherType"]);
                        VTypes.Add(iVoucherType);
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetVouchersmappingAT : GetData - " + strErr);
                    strError = strErr;
                    return null;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetVouchersmappingAT : " + ex.Message);
                strError = ex.Message;
                VTypes = null;
                return null;
            }
            return VTypes;
        }

        /// <summary>
        /// Returns iVType, at most once, when that type has a 'Refund Voucher' section that has
        /// section details with iNatureOfDocument = 0 and a high byte of 4864 (0x1300).
        /// </summary>
        public List<int> GetVTypesByPaymentRefundVouchersmapping(int iCompId, int iVType, ref string strError)
        {
            int iVoucherType = 0;
            string query = string.Empty, strErr = string.Empty;
            List<int> VTypes = new List<int>();
            try
            {
                // Joining cGST_Sectiondetails gives one row per detail row, so a section with
                // three details would repeat the type three times. DISTINCT collapses these
                // repeats into one row, and a type with no detail rows drops out entirely.
                query = $@"select  distinct s.iVoucherType  from cGST_Sections_{GetiYearID.iYearID} s join cGST_Sectiondetails_{GetiYearID.iYearID} sd on s.iSId = sd.iSId Join cCore_Vouchers_{GetiYearID.iYearID} v on v.iVoucherType = s.iVoucherType where sSectionName = 'Refund Voucher' and s.iVoucherType & 0xff00 in (4864) and iNatureOfDocument = 0  and s.iVoucherType = {iVType}";
                DataSet ds = objBLReg.GetData(query, ref strErr, iCompId);
                if (ds != null)
                {
                    for (int i = 0; i <= ds.Tables[0].Rows.Count - 1; i++)
                    {
                        iVoucherType = Convert.ToInt32(ds.Tables[0].Rows[i]["iVoucherType"]);
                        VTypes.Add(iVoucherType);
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetVouchersmappingAT : GetData - " + strErr);
                    strError = strErr;
                    return null;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetVouchersmappingAT : " + ex.Message);
                strError = ex.Message;
                VTypes = null;
                return null;
            }
            return VTypes;
        }

        /// <summary>
        /// Returns iVType when it has a 'Reverse Charge (UR Dealer)' section and its masked high
        /// byte is one of the seven listed values.
        /// </summary>
        public List<int> GetVTypesByReverseChargemapping(int iCompId, int iVType, ref string strError)
        {
            int iVoucherType = 0;
            string query = string.Empty, strErr = string.Empty;
            List<int> VTypes = new List<int>();
            try
            {
                // Rows with iNatureOfDocument equal to 2 are excluded, and every other value
                // passes. There is no DISTINCT here, so the type appears once for each qualifying
                // section row.
                query = "select s.iVoucherType from cGST_Sections_" + GetiYearID.iYearID + " s join cCore_Vouchers_" + GetiYearID.iYearID + " v on s.iVoucherType=v.iVoucherType where s.sSectionName = 'Reverse Charge (UR Dealer)' and " +
                        "v.iVoucherType&0xff00 in (768,1280,2304,2560,7936,8192,4864) " +
                        "and v.iVoucherType = " + iVType + " and iNatureOfDocument!=2";
                DataSet ds = objBLReg.GetData(query, ref strErr, iCompId);
                if (ds != null)
                {
                    for (int i = 0; i <= ds.Tables[0].Rows.Count - 1; i++)
                    {
                        iVoucherType = Convert.ToInt32(ds.Tables[0].Rows[i]["iVoucherType"]);
                        VTypes.Add(iVoucherType);

                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetVouchersmappingAT : GetData - " + strErr);
                    strError = strErr;
                    return null;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetVouchersmappingAT : " + ex.Message);
                strError = ex.Message;
                VTypes = null;
                return null;
            }
            return VTypes;
        }

        /// <summary>
        /// Lists every distinct voucher type in the year that has a 'Reverse Charge (UR Dealer)'
        /// section, details with iNatureOfDocument 0 or 1, and a high byte of 768, 4864 or 1280. It
        /// takes no voucher type and no error parameter.
        /// </summary>
        public List<int> GetVTypesByAllReverseChargemapping(int iCompId)
        {
            int iVoucherType = 0;
            string query = string.Empty, strErr = string.Empty;
            List<int> VTypes = new List<int>();
            try
            {
                // Because of DISTINCT, each voucher type appears once, however many section or
                // detail rows match it.
                query = "select distinct s.iVoucherType from cGST_Sections_" + GetiYearID.iYearID + " s Join cGST_Sectiondetails_" + GetiYearID.iYearID + " sd on sd.iSId=s.iSId join cCore_Vouchers_" + GetiYearID.iYearID + " v on v.iVoucherType = s.iVoucherType where sSectionName = 'Reverse Charge (UR Dealer)' and v.iVoucherType&0xff00 in (768,4864,1280) and (iNatureOfDocument=0 or iNatureOfDocument=1)";
                DataSet ds = objBLReg.GetData(query, ref strErr, iCompId);
                if (ds != null)
                {
                    for (int i = 0; i <= ds.Tables[0].Rows.Count - 1; i++)
                    {
                        iVoucherType = Convert.ToInt32(ds.Tables[0].Rows[i]["iVoucherType"]);
                        VTypes.Add(iVoucherType);

                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetVouchersmappingAT : GetData - " + strErr);
                    // There is no strError parameter here, so the cause of a failure only reaches
                    // the log file and the caller sees just null.
                    return null;
                }
            }
            catch (Exception ex)
            {
                // An exception is handled the same way: it is logged and null is returned, with no
                // message given back to the caller.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetVouchersmappingAT : " + ex.Message);
                VTypes = null;
                return null;
            }
            return VTypes;
        }

        /// <summary>
        /// Lists every distinct voucher type that has a 'Reverse Charge (UR Dealer)' section with
        /// iNatureOfDocument = 1 and a high byte of 768, 1280 or 2560. For a company with no such
        /// mapping, the result is an empty list.
        /// </summary>
        public List<int> GetVTypesByAllPurVouchersmapping(int iCompId, ref string strError)
        {
            int iVoucherType = 0;
            string query = string.Empty, strErr = string.Empty;
            List<int> VTypes = new List<int>();
            try
            {
                // Compared with GetVTypesByAllReverseChargemapping, this query allows only nature
                // 1, and its third high-byte value is 2560 instead of 4864.
                query = "select distinct s.iVoucherType from cGST_Sections_" + GetiYearID.iYearID + " s Join cGST_Sectiondetails_" + GetiYearID.iYearID + " sd on sd.iSId=s.iSId  join cCore_Vouchers_" + GetiYearID.iYearID + " v on v.iVoucherType = s.iVoucherType where sSectionName = 'Reverse Charge (UR Dealer)' and v.iVoucherType&0xff00 in (768,1280,2560) and iNatureOfDocument=1";
                DataSet ds = objBLReg.GetData(query, ref strErr, iCompId);
                if (ds != null)
                {
                    for (int i = 0; i <= ds.Tables[0].Rows.Count - 1; i++)
                    {
                        iVoucherType = Convert.ToInt32(ds.Tables[0].Rows[i]["iVoucherType"]);
                        VTypes.Add(iVoucherType);

                    }
                }
                else
                {
                    // On failure, the GetData message is logged under this method's name and
                    // returned through strError.
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetVTypesByAllPurVouchersmapping : GetData - " + strErr);
                    strError = strErr;
                    return null;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetVTypesByAllPurVouchersmapping : " + ex.Message);
                strError = ex.Message;
                VTypes = null;
                return null;
            }
            return VTypes;
        }

        /// <summary>
        /// Lists every distinct voucher type that has a 'Reverse Charge (UR Dealer)' section with
        /// iNatureOfDocument = 0 and a high byte of 4864 (0x1300). This is the nature-0 counterpart
        /// of GetVTypesByAllPurVouchersmapping.
        /// </summary>
        public List<int> GetVTypesByAllPaymentVouchersmapping(int iCompId, ref string strError)
        {
            int iVoucherType = 0;
            string query = string.Empty, strErr = string.Empty;
            List<int> VTypes = new List<int>();
            try
            {
                // A single mask value means that only types whose bits 8 to 15 equal 0x13 can
                // match. For example, 0x1305 & 0xff00 = 0x1300 = 4864.
                query = "select distinct s.iVoucherType from cGST_Sections_" + GetiYearID.iYearID + " s Join cGST_Sectiondetails_" + GetiYearID.iYearID + " sd on sd.iSId=s.iSId   join cCore_Vouchers_" + GetiYearID.iYearID + " v on v.iVoucherType = s.iVoucherType where sSectionName = 'Reverse Charge (UR Dealer)' and v.iVoucherType&0xff00 in (4864) and iNatureOfDocument=0";
                DataSet ds = objBLReg.GetData(query, ref strErr, iCompId);
                if (ds != null)
                {
                    for (int i = 0; i <= ds.Tables[0].Rows.Count - 1; i++)
                    {
                        iVoucherType = Convert.ToInt32(ds.Tables[0].Rows[i]["iVoucherType"]);
                        VTypes.Add(iVoucherType);

                    }
                }
                else
                {
                    // A null DataSet returns null with the GetData message in strError, as in the
                    // other list methods.
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetVTypesByAllPaymentVouchersmapping : GetData - " + strErr);
                    strError = strErr;
                    return null;
                }
            }
            catch (Exception ex)
            {
                // An exception clears the list and returns null with its message in strError, so a
                // partly filled list is never returned.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetVouchersmappingAT : " + ex.Message);
                strError = ex.Message;
                VTypes = null;
                return null;
            }
            return VTypes;
        }
    }
}
