/*
 * Reads GST section rows and their parameter-detail rows from year-specific tables and turns each
 * result row into a VoucherMapping or GSTFieldsMapping for callers. Every method builds one SQL
 * string and runs it through objBLReg.GetData for the given company. Table names carry the year id
 * as a suffix: for a year id of 3 they are cGST_Sections_3, cGST_Sectiondetails_3 and
 * cCore_Vouchers_3. Each row of the first result table is copied into a new object. The methods
 * differ only in which sections they pick: those with no detail rows, those missing particular
 * parameter names, those whose voucher type passes a 0xff00 mask test, or all of them. Failures
 * usually return null, set strError from the GetData message or the exception, and log to
 * Focus8GSTBL.log; two methods return an empty list when GetData yields null.
 */
#region Using
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
#endregion
namespace DradeVel.BL
{
    public partial class BLPreferences
    {
        /// <summary>
        /// Returns sections with no rows at all in the year's section-details table. The inner join
        /// with cCore_Vouchers keeps only sections whose voucher type exists there. On success
        /// strError is left as the caller passed it, and an empty list means every matching section
        /// already has details.
        /// </summary>
        public List<VoucherMapping> GetUnsavedSectionDetailsData(int iCompId, int iCvtype, ref string strError)
        {
            List<VoucherMapping> koLValues = new List<VoucherMapping>();

            try
            {
                // The year id comes from the company, and the same value suffixes every table in
                // the query, so sections and details are always read from the same year.
                int iYearID = FConvert.GetYearId(iCompId);

                string strResult = string.Empty;
                string strQry = string.Empty;

                VoucherMapping koVoucher = new VoucherMapping();
                // A positive iCvtype narrows the result to that one voucher type. Zero or a
                // negative value drops the filter and returns unsaved sections for every voucher
                // type.
                if (iCvtype > 0)
                {
                    strQry = "select s.* from cGST_Sections_" + iYearID.ToString() + " s inner join cCore_Vouchers_" + iYearID.ToString() + " v on s.iVoucherType=v.iVoucherType  where iSId not in (select distinct iSId from cGST_Sectiondetails_" + iYearID.ToString() + ") and s.iVoucherType=" + iCvtype.ToString();

                }
                else
                {
                    strQry = "select s.* from cGST_Sections_" + iYearID.ToString() + " s inner join cCore_Vouchers_" + iYearID.ToString() + " v on s.iVoucherType=v.iVoucherType  where iSId not in (select distinct iSId from cGST_Sectiondetails_" + iYearID.ToString() + ")";
                }

                // GetData fills strResult with its message. A null DataSet is treated below as
                // failure, and that message becomes strError.
                DataSet dsSections = objBLReg.GetData(strQry, ref strResult, iCompId);

                if (dsSections != null)
                {
                    // Indexing Tables[0] throws if the DataSet holds no table. The catch then
                    // turns the whole call into a null result.
                    for (int i = 0; i < dsSections.Tables[0].Rows.Count; i++)
                    {
                        // A new object is needed for each row. Reusing the instance created before
                        // the loop would leave every list entry pointing at the last row's values.
                        koVoucher = new VoucherMapping();

                        DataRow drResult = dsSections.Tables[0].Rows[i];

                        // Convert.ToInt32 and Convert.ToBoolean throw on DBNull, so a null in any
                        // int or bit column fails the whole call through the catch.
                        // Convert.ToString returns an empty string for DBNull, so the string
                        // columns tolerate nulls.
                        koVoucher.iSId = Convert.ToInt32(drResult["iSId"]);
                        koVoucher.sRetrunName = Convert.ToString(drResult["sRetrunName"]);
                        koVoucher.sSectionName = Convert.ToString(drResult["sSectionName"]);
                        koVoucher.iVoucherType = Convert.ToInt32(drResult["iVoucherType"]);
                        koVoucher.iNatureOfDocument = Convert.ToInt32(drResult["iNatureOfDocument"]);
                        koVoucher.bBTypeselection = Convert.ToBoolean(drResult["bBTypeselection"]);
                        koVoucher.bCreateExtrafieldsIndiffTab = Convert.ToBoolean(drResult["bCreateExtrafieldsIndiffTab"]);
                        koVoucher.bEWaybill = Convert.ToBoolean(drResult["bEWaybill"]);
                        koLValues.Add(koVoucher);
                    }
                }
                else
                {
                    // The error is logged with this method's name and the GetData message, then
                    // passed back through strError with a null result, so callers must check for
                    // null before using the list.
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetUnsavedSectionDetailsData : GetData - " + strResult);
                    strError = strResult;
                    return null;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetUnsavedSectionDetailsData : " + ex.Message);
                strError = ex.Message;
                return null;
            }

            return koLValues;
        }
        /// <summary>
        /// Returns e-way-bill sections that still lack an 'eTransType' detail row. A section that
        /// already has other detail rows still qualifies as long as that one parameter is missing.
        /// </summary>
        public List<VoucherMapping> GetUnsavedEwaybillSectionDetailsData(int iCompId, ref string strError)
        {
            List<VoucherMapping> koLValues = new List<VoucherMapping>();

            try
            {
                int iYearID = FConvert.GetYearId(iCompId);

                string strResult = string.Empty;
                string strQry = string.Empty;

                VoucherMapping koVoucher = new VoucherMapping();

                // Three conditions must all hold: bEWaybill = 1, the section name is one of the
                // eight listed, and the section's iSId has no 'eTransType' row in the year's
                // details table. The join with cCore_Vouchers again drops sections whose voucher
                // type is absent there.
                strQry = "select s.* from cGST_Sections_" + iYearID.ToString() + " s inner join cCore_Vouchers_" + iYearID.ToString() + " v on s.iVoucherType=v.iVoucherType  where s.bEWaybill = 1 and s.sSectionName in ('B2B','B2C','EXP','IMP','CN-Sales','DN-Sales','CN-Purchase','DN-Purchase') and iSId not in (select distinct iSId from cGST_Sectiondetails_" + iYearID.ToString() + " where sParameterName = 'eTransType')";

                DataSet dsSections = objBLReg.GetData(strQry, ref strResult, iCompId);

                if (dsSections != null)
                {
                    for (int i = 0; i < dsSections.Tables[0].Rows.Count; i++)
                    {
                        koVoucher = new VoucherMapping();

                        DataRow drResult = dsSections.Tables[0].Rows[i];

                        koVoucher.iSId = Convert.ToInt32(drResult["iSId"]);
                        koVoucher.sRetrunName = Convert.ToString(drResult["sRetrunName"]);
                        koVoucher.sSectionName = Convert.ToString(drResult["sSectionName"]);
                        koVoucher.iVoucherType = Convert.ToInt32(drResult["iVoucherType"]);
                        koVoucher.iNatureOfDocument = Convert.ToInt32(drResult["iNatureOfDocument"]);
                        koVoucher.bBTypeselection = Convert.ToBoolean(drResult["bBTypeselection"]);
                        koVoucher.bCreateExtrafieldsIndiffTab = Convert.ToBoolean(drResult["bCreateExtrafieldsIndiffTab"]);
                        koVoucher.bEWaybill = Convert.ToBoolean(drResult["bEWaybill"]);
                        koLValues.Add(koVoucher);
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetUnsavedEwaybillSectionDetailsData : GetData - " + strResult);
                    strError = strResult;
                    return null;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetUnsavedEwaybillSectionDetailsData : " + ex.Message);
                strError = ex.Message;
                return null;
            }

            return koLValues;
        }
        /// <summary>
        /// Returns sections, among thirteen fixed section names, that have none of the parameters
        /// crt, srt, irt or csrt in the details table. This query has no join to cCore_Vouchers, so
        /// a section is returned even when its voucher type is not listed there.
        /// </summary>
        public List<VoucherMapping> GetReindexMappingVouchers(int iCompId, ref string strError)
        {
            List<VoucherMapping> koLValues = new List<VoucherMapping>();

            try
            {
                int iYearID = FConvert.GetYearId(iCompId);

                string strResult = string.Empty;
                string strQry = string.Empty;

                VoucherMapping koVoucher = new VoucherMapping();

                StringBuilder sqlQuery = new StringBuilder();
                // Each appended piece after the first begins with a space, so the concatenated
                // text stays valid SQL. {0} is filled with the year id in every AppendFormat that
                // uses it.
                sqlQuery.AppendFormat("select iSId,sRetrunName,sSectionName,iNatureOfDocument,iVoucherType,bBTypeselection,bCreateExtrafieldsIndiffTab,bEWaybill,bValidateGSTIN from cGST_Sections_{0}", iYearID);
                sqlQuery.AppendFormat(" where sSectionName in ('B2B','B2C','EXP','IMP','CN-Sales','DN-Sales','CN-Purchase','DN-Purchase','Advance Tax', 'Tax Paid', 'Reverse Charge (UR Dealer)', 'Advance (Reverse Charge Supplies)', 'Refund Voucher')");
                sqlQuery.AppendFormat(" and iSId not in");
                sqlQuery.AppendFormat(" (");
                // The inner subquery limits detail rows to sections with the same thirteen names
                // and one of the four parameter names. A section is excluded as soon as any one of
                // those parameters exists for it.
                sqlQuery.AppendFormat(" select distinct iSId from cGST_Sectiondetails_{0} where iSId in (", iYearID);
                sqlQuery.AppendFormat(" select distinct iSId from cGST_Sections_{0}", iYearID);
                sqlQuery.AppendFormat(" where sSectionName in ('B2B','B2C','EXP','IMP','CN-Sales','DN-Sales','CN-Purchase','DN-Purchase','Advance Tax', 'Tax Paid', 'Reverse Charge (UR Dealer)', 'Advance (Reverse Charge Supplies)', 'Refund Voucher')");
                sqlQuery.AppendFormat(" ) and sParameterName in ('crt','srt','irt','csrt')");
                sqlQuery.AppendFormat(" )");
                strQry = sqlQuery.ToString();

                DataSet dsSections = objBLReg.GetData(strQry, ref strResult, iCompId);

                // There is no else branch here. A null DataSet gives back an empty list with
                // strError unchanged, unlike the methods above, which return null.
                if (dsSections != null)
                {
                    for (int i = 0; i < dsSections.Tables[0].Rows.Count; i++)
                    {
                        koVoucher = new VoucherMapping();

                        DataRow drResult = dsSections.Tables[0].Rows[i];

                        koVoucher.iSId = Convert.ToInt32(drResult["iSId"]);
                        koVoucher.sRetrunName = Convert.ToString(drResult["sRetrunName"]);
                        koVoucher.sSectionName = Convert.ToString(drResult["sSectionName"]);
                        koVoucher.iVoucherType = Convert.ToInt32(drResult["iVoucherType"]);
                        koVoucher.iNatureOfDocument = Convert.ToInt32(drResult["iNatureOfDocument"]);
                        koVoucher.bBTypeselection = Convert.ToBoolean(drResult["bBTypeselection"]);
                        koVoucher.bCreateExtrafieldsIndiffTab = Convert.ToBoolean(drResult["bCreateExtrafieldsIndiffTab"]);
                        koVoucher.bEWaybill = Convert.ToBoolean(drResult["bEWaybill"]);
                        // This method also reads bValidateGSTIN. The column is named explicitly in
                        // the SELECT, so the table must have it or the query fails into the catch.
                        koVoucher.bValidateGSTIN = Convert.ToBoolean(drResult["bValidateGSTIN"]);
                        koLValues.Add(koVoucher);
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetReindexMappingVouchers : " + ex.Message);
                strError = ex.Message;
                return null;
            }

            return koLValues;
        }

        /// <summary>
        /// Returns every detail row for one section iSId, mapping each column into a
        /// GSTFieldsMapping. An unknown iSId, or a null DataSet from GetData, yields an empty list
        /// rather than null.
        /// </summary>
        public List<GSTFieldsMapping> GetSectionDetailsbySId(int iCompId, int iSId, ref string strError)
        {
            List<GSTFieldsMapping> koLValues = new List<GSTFieldsMapping>();
            // This first instance is never added to the list. The loop replaces it with a fresh
            // object per row so each list entry is distinct.
            GSTFieldsMapping koGstField = new GSTFieldsMapping();

            try
            {
                string strResult = string.Empty;

                int iYearID = FConvert.GetYearId(iCompId);
                string strQry = "select iSDId,iSId,sParameterName,sFocusFieldName,sColumn,sTableName,sTablePkey,sJoinTableName,sJoinPKey,iHBSFM,bCustField from cGST_Sectiondetails_" + iYearID.ToString() + " where iSId = " + iSId.ToString();

                DataSet dsSections = objBLReg.GetData(strQry, ref strResult, iCompId);
                if (dsSections != null)
                {
                    for (int i = 0; i < dsSections.Tables[0].Rows.Count; i++)
                    {
                        koGstField = new GSTFieldsMapping();

                        DataRow drResult = dsSections.Tables[0].Rows[i];

                        koGstField.iSDId = Convert.ToInt32(drResult["iSDId"]);
                        koGstField.iSId = Convert.ToInt32(drResult["iSId"]);
                        koGstField.sParameterName = Convert.ToString(drResult["sParameterName"]);
                        koGstField.sFocusFieldName = Convert.ToString(drResult["sFocusFieldName"]);
                        koGstField.sColumn = Convert.ToString(drResult["sColumn"]);
                        koGstField.sTableName = Convert.ToString(drResult["sTableName"]);
                        koGstField.sTablePkey = Convert.ToString(drResult["sTablePkey"]);
                        koGstField.sJoinTableName = Convert.ToString(drResult["sJoinTableName"]);
                        koGstField.sJoinPKey = Convert.ToString(drResult["sJoinPKey"]);
                        // A DBNull iHBSFM becomes an empty string through Convert.ToString, so it
                        // maps to 0 instead of throwing. A stored 5 maps to 5. bCustField below
                        // uses the same test to map a null to false.
                        koGstField.iHBSFM = (Convert.ToString(drResult["iHBSFM"]) == "") ? 0 : Convert.ToInt32(drResult["iHBSFM"]);
                        koGstField.bCustField = (Convert.ToString(drResult["bCustField"]) == "") ? false : Convert.ToBoolean(drResult["bCustField"]);

                        koLValues.Add(koGstField);
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetSectionDetailsbySId : " + ex.Message);
                strError = ex.Message;
                return null;
            }

            return koLValues;
        }

        /// <summary>
        /// Returns at most one VoucherMapping for a voucher type. It carries that type's section id
        /// and e-way-bill flag together with how many 'ShipToState' and 'DispatchFromState' detail
        /// rows exist across all its sections.
        /// </summary>
        public List<VoucherMapping> GetTransTypeFldCount(int iCompId, int iCvtype, ref string strError)
        {
            List<VoucherMapping> koLValues = new List<VoucherMapping>();

            try
            {
                string strResult = string.Empty;
                string strQry = string.Empty;

                VoucherMapping koVoucher = new VoucherMapping();

                // The year suffix comes from GetiYearID.iYearID rather than from iCompId. The two
                // subqueries do not refer to the outer row, so every outer row carries the same
                // two counts. For example, two sections of the type each having one ShipToState
                // row give iTransTypeFldCount = 2. TOP 1 keeps a single joined row, and if the
                // voucher type has no detail rows at all, the outer join returns nothing and the
                // list is empty.
                strQry = "select TOP 1 s.iVoucherType,s.iSId,s.bEWaybill,(select COUNT(sd.sParameterName) from cGST_Sections_" + GetiYearID.iYearID.ToString() + " s JOIN cGST_Sectiondetails_" + GetiYearID.iYearID.ToString() + " sd ON sd.iSId = s.iSId where s.iVoucherType =  " + iCvtype.ToString() + " and sd.sParameterName = 'ShipToState') iTransTypeFldCount,"
                    + "(select COUNT(sd.sParameterName) from cGST_Sections_" + GetiYearID.iYearID.ToString() + " s JOIN cGST_Sectiondetails_" + GetiYearID.iYearID.ToString() + " sd ON sd.iSId = s.iSId where s.iVoucherType = " + iCvtype.ToString() + " and sd.sParameterName = 'DispatchFromState') iTransTypeFldDFCount"
                    + " from cGST_Sections_" + GetiYearID.iYearID.ToString() + " s JOIN cGST_Sectiondetails_" + GetiYearID.iYearID.ToString() + " sd ON sd.iSId = s.iSId where s.iVoucherType =  " + iCvtype.ToString();


                DataSet dsSections = objBLReg.GetData(strQry, ref strResult, iCompId);

                if (dsSections != null)
                {
                    for (int i = 0; i < dsSections.Tables[0].Rows.Count; i++)
                    {
                        koVoucher = new VoucherMapping();

                        DataRow drResult = dsSections.Tables[0].Rows[i];
                        koVoucher.iSId = Convert.ToInt32(drResult["iSId"]);
                        koVoucher.bEWaybill = Convert.ToBoolean(drResult["bEWaybill"]);
                        koVoucher.iVoucherType = Convert.ToInt32(drResult["iVoucherType"]);
                        // iVMCount receives the ShipToState count, and iTransTypeFldDFCount
                        // receives the DispatchFromState count.
                        koVoucher.iVMCount = Convert.ToInt32(drResult["iTransTypeFldCount"]);
                        koVoucher.iTransTypeFldDFCount = Convert.ToInt32(drResult["iTransTypeFldDFCount"]);
                       
                        koLValues.Add(koVoucher);
                    }
                }
                else
                {
                    // In this branch the GetData message is returned through strError without
                    // being written to the log file.
                    strError = strResult;
                    return null;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetTransTypeFldCount : " + ex.Message);
                strError = ex.Message;
                return null;
            }

            return koLValues;
        }

        /// <summary>
        /// Returns sections whose voucher type, after masking with 0xff00, matches one of twelve
        /// fixed values. Like GetTransTypeFldCount, it takes the year suffix from
        /// GetiYearID.iYearID.
        /// </summary>
        public List<VoucherMapping> GetSavedVouchersToCreateFields(int iCompId, ref string strError)
        {
            List<VoucherMapping> koLValues = new List<VoucherMapping>();

            try
            {
                string strResult = string.Empty;
                string strQry = string.Empty;

                VoucherMapping koVoucher = new VoucherMapping();

                // The mask keeps only bits 8–15 of iVoucherType. For example, 3329 & 0xff00 =
                // 3328, which is in the list, so that section is returned. 3072 is not in the
                // list, so a type of 3073 is skipped. There is no join to cCore_Vouchers.
                strQry = "select iSId,sRetrunName,sSectionName,iNatureOfDocument,iVoucherType,bBTypeselection,bCreateExtrafieldsIndiffTab,bEWaybill,bValidateGSTIN from cGST_Sections_" + GetiYearID.iYearID.ToString() + " where (iVoucherType&0xff00) in (768,6144,6912,3840,4096,4608,4864,3328,1792,2048,7424,5632)";

                DataSet dsSections = objBLReg.GetData(strQry, ref strResult, iCompId);

                if (dsSections != null)
                {
                    for (int i = 0; i < dsSections.Tables[0].Rows.Count; i++)
                    {
                        koVoucher = new VoucherMapping();

                        DataRow drResult = dsSections.Tables[0].Rows[i];
                        koVoucher.iSId = Convert.ToInt32(drResult["iSId"]);
                        koVoucher.sRetrunName = Convert.ToString(drResult["sRetrunName"]);
                        koVoucher.sSectionName = Convert.ToString(drResult["sSectionName"]);
                        koVoucher.iVoucherType = Convert.ToInt32(drResult["iVoucherType"]);
                        koVoucher.iNatureOfDocument = Convert.ToInt32(drResult["iNatureOfDocument"]);
                        koVoucher.bBTypeselection = Convert.ToBoolean(drResult["bBTypeselection"]);
                        koVoucher.bCreateExtrafieldsIndiffTab = Convert.ToBoolean(drResult["bCreateExtrafieldsIndiffTab"]);
                        koVoucher.bEWaybill = Convert.ToBoolean(drResult["bEWaybill"]);
                        koVoucher.bValidateGSTIN = Convert.ToBoolean(drResult["bValidateGSTIN"]);
                        koLValues.Add(koVoucher);
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetSavedVouchersToCreateFields : GetData - " + strResult);
                    strError = strResult;
                    return null;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetSavedVouchersToCreateFields : " + ex.Message);
                strError = ex.Message;
                return null;
            }

            return koLValues;
        }
        /// <summary>
        /// Returns sections that pass a two-part voucher-type test, joined to cCore_Vouchers so
        /// that only existing voucher types appear.
        /// </summary>
        public List<VoucherMapping> GetSectionsDataforAmendmentFields(int iCompId, ref string strError)
        {
            List<VoucherMapping> koLValues = new List<VoucherMapping>();

            try
            {
                string strResult = string.Empty;
                string strQry = string.Empty;

                VoucherMapping koVoucher = new VoucherMapping();

                int iYearID = FConvert.GetYearId(iCompId);
                // In the first group of masked values, any section name qualifies. In the second
                // group, only sections named CN-Sales or DN-Sales qualify. For example, a type
                // masking to 1792 with section B2B is excluded, while the same type with section
                // CN-Sales is included.
                strQry = @"select s.iSId,s.sRetrunName,s.sSectionName,s.iNatureOfDocument,s.iVoucherType,s.bBTypeselection,s.bCreateExtrafieldsIndiffTab,s.bEWaybill from 
                                cGST_Sections_" + iYearID.ToString() + " s JOIN cCore_Vouchers_" + iYearID.ToString() + " v ON v.iVoucherType = s.iVoucherType where ((s.iVoucherType&0xff00) in (3328,6144,6912,5632,7424) OR ((s.iVoucherType&0xff00) in (1792,6400,3840,4096) AND (s.sSectionName='CN-Sales' or s.sSectionName='DN-Sales')))";

                DataSet dsSections = objBLReg.GetData(strQry, ref strResult, iCompId);

                if (dsSections != null)
                {
                    for (int i = 0; i < dsSections.Tables[0].Rows.Count; i++)
                    {
                        koVoucher = new VoucherMapping();

                        DataRow drResult = dsSections.Tables[0].Rows[i];
                        koVoucher.iSId = Convert.ToInt32(drResult["iSId"]);
                        koVoucher.sRetrunName = Convert.ToString(drResult["sRetrunName"]);
                        koVoucher.sSectionName = Convert.ToString(drResult["sSectionName"]);
                        koVoucher.iVoucherType = Convert.ToInt32(drResult["iVoucherType"]);
                        koVoucher.iNatureOfDocument = Convert.ToInt32(drResult["iNatureOfDocument"]);
                        koVoucher.bBTypeselection = Convert.ToBoolean(drResult["bBTypeselection"]);
                        koVoucher.bCreateExtrafieldsIndiffTab = Convert.ToBoolean(drResult["bCreateExtrafieldsIndiffTab"]);
                        koVoucher.bEWaybill = Convert.ToBoolean(drResult["bEWaybill"]);
                        koLValues.Add(koVoucher);
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetSectionsDataforAmendmentFields : GetData - " + strResult);
                    strError = strResult;
                    return null;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetSectionsDataforAmendmentFields : " + ex.Message);
                strError = ex.Message;
                return null;
            }

            return koLValues;
        }

        /// <summary>
        /// Returns sections for two cases. The first is B2B, IMP or 'Reverse Charge (UR Dealer)'
        /// sections whose voucher type masks to one of six values. The second is CN-Purchase or
        /// DN-Purchase sections whose iNatureOfDocument is not 2.
        /// </summary>
        public List<VoucherMapping> GetSectionsDataforGSTR2AonlineReturns(int iCompId, ref string strError)
        {
            List<VoucherMapping> koLValues = new List<VoucherMapping>();

            try
            {
                string strResult = string.Empty;
                string strQry = string.Empty;

                VoucherMapping koVoucher = new VoucherMapping();

                int iYearID = FConvert.GetYearId(iCompId);
                // SQL AND binds tighter than OR, so the final condition groups as (names AND mask)
                // OR ((CN-Purchase OR DN-Purchase) AND nature <> 2). The mask test therefore
                // applies only to the first group, and the nature test only to the second. A null
                // iNatureOfDocument fails the <> 2 test.
                strQry = @"select s.iSId,s.sRetrunName,s.sSectionName,s.iNatureOfDocument,s.iVoucherType,s.bBTypeselection,s.bCreateExtrafieldsIndiffTab,s.bEWaybill from 
                                cGST_Sections_" + iYearID.ToString() + " s JOIN cCore_Vouchers_" + iYearID.ToString() + @" v ON v.iVoucherType = s.iVoucherType where ((s.sSectionName = 'B2B' OR s.sSectionName = 'IMP' OR s.sSectionName = 'Reverse Charge (UR Dealer)') and v.iVoucherType&0xff00 IN (768,1280,2304,2560,7936,8192)) OR (s.sSectionName = 'CN-Purchase' OR s.sSectionName = 'DN-Purchase') and (s.iNatureOfDocument <> 2)";

                DataSet dsSections = objBLReg.GetData(strQry, ref strResult, iCompId);

                if (dsSections != null)
                {
                    for (int i = 0; i < dsSections.Tables[0].Rows.Count; i++)
                    {
                        koVoucher = new VoucherMapping();

                        DataRow drResult = dsSections.Tables[0].Rows[i];
                        koVoucher.iSId = Convert.ToInt32(drResult["iSId"]);
                        koVoucher.sRetrunName = Convert.ToString(drResult["sRetrunName"]);
                        koVoucher.sSectionName = Convert.ToString(drResult["sSectionName"]);
                        koVoucher.iVoucherType = Convert.ToInt32(drResult["iVoucherType"]);
                        koVoucher.iNatureOfDocument = Convert.ToInt32(drResult["iNatureOfDocument"]);
                        koVoucher.bBTypeselection = Convert.ToBoolean(drResult["bBTypeselection"]);
                        koVoucher.bCreateExtrafieldsIndiffTab = Convert.ToBoolean(drResult["bCreateExtrafieldsIndiffTab"]);
                        koVoucher.bEWaybill = Convert.ToBoolean(drResult["bEWaybill"]);
                        koLValues.Add(koVoucher);
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetSectionsDataforGSTR2AonlineReturns : GetData - " + strResult);
                    strError = strResult;
                    return null;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetSectionsDataforGSTR2AonlineReturns : " + ex.Message);
                strError = ex.Message;
                return null;
            }

            return koLValues;
        }
        /// <summary>
        /// Returns one entry per distinct voucher-type and flag combination among e-way-bill
        /// sections, optionally limited to one voucher type. iSId, sRetrunName and sSectionName are
        /// not selected, so they are left at their defaults in each returned object.
        /// </summary>
        public List<VoucherMapping> GetSectionsDataforEwaybillFields(int iCompId, int iVoucherType, ref string strError)
        {
            List<VoucherMapping> koLValues = new List<VoucherMapping>();

            try
            {
                string strResult = string.Empty;
                string strQry = string.Empty;

                VoucherMapping koVoucher = new VoucherMapping();

                int iYearID = FConvert.GetYearId(iCompId);
                // DISTINCT runs over voucher-level columns only. Two sections of the same voucher
                // type with identical flags therefore collapse into a single entry, while
                // differing flags produce separate entries.
                strQry = @"select DISTINCT s.iVoucherType,s.iNatureOfDocument,s.bBTypeselection,s.bCreateExtrafieldsIndiffTab,s.bEWaybill from 
                                cGST_Sections_" + iYearID.ToString() + " s JOIN cCore_Vouchers_" + iYearID.ToString() + @" v ON v.iVoucherType = s.iVoucherType where s.bEWaybill=1";

                // A positive iVoucherType appends an exact-match filter. Zero or a negative value
                // returns every e-way-bill voucher type.
                if (iVoucherType > 0)
                {
                    strQry = strQry + " and s.iVoucherType = " + iVoucherType.ToString();
                }

                DataSet dsSections = objBLReg.GetData(strQry, ref strResult, iCompId);

                if (dsSections != null)
                {
                    for (int i = 0; i < dsSections.Tables[0].Rows.Count; i++)
                    {
                        koVoucher = new VoucherMapping();

                        DataRow drResult = dsSections.Tables[0].Rows[i];
                        koVoucher.iVoucherType = Convert.ToInt32(drResult["iVoucherType"]);
                        koVoucher.iNatureOfDocument = Convert.ToInt32(drResult["iNatureOfDocument"]);
                        koVoucher.bBTypeselection = Convert.ToBoolean(drResult["bBTypeselection"]);
                        koVoucher.bCreateExtrafieldsIndiffTab = Convert.ToBoolean(drResult["bCreateExtrafieldsIndiffTab"]);
                        koVoucher.bEWaybill = Convert.ToBoolean(drResult["bEWaybill"]);
                        koLValues.Add(koVoucher);
                    }
                }
                else
                {
                    // Failures are logged under the GetSectionsDataforAmendmentFields tag, so log
                    // entries from this method appear under that name.
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetSectionsDataforAmendmentFields : GetData - " + strResult);
                    strError = strResult;
                    return null;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetSectionsDataforAmendmentFields : " + ex.Message);
                strError = ex.Message;
                return null;
            }

            return koLValues;
        }

        /// <summary>
        /// Returns every section row of the year with no filter and no join. An empty section table
        /// gives an empty list.
        /// </summary>
        public List<VoucherMapping> GetSectionsData(int iCompId, ref string strError)
        {
            List<VoucherMapping> koLValues = new List<VoucherMapping>();

            try
            {
                string strResult = string.Empty;
                string strQry;

                VoucherMapping koVoucher = new VoucherMapping();

                int iYearID = FConvert.GetYearId(iCompId);
                // SELECT * returns all columns, but only the nine read below are used. Each of
                // them must exist in the table, or the column lookup throws and the call returns
                // null.
                strQry = "select * from cGST_Sections_" + iYearID.ToString();

                DataSet dsSections = objBLReg.GetData(strQry, ref strResult, iCompId);

                if (dsSections != null)
                {
                    for (int i = 0; i < dsSections.Tables[0].Rows.Count; i++)
                    {
                        koVoucher = new VoucherMapping();

                        DataRow drResult = dsSections.Tables[0].Rows[i];

                        koVoucher.iSId = Convert.ToInt32(drResult["iSId"]);
                        koVoucher.sRetrunName = Convert.ToString(drResult["sRetrunName"]);
                        koVoucher.sSectionName = Convert.ToString(drResult["sSectionName"]);
                        koVoucher.iVoucherType = Convert.ToInt32(drResult["iVoucherType"]);
                        koVoucher.iNatureOfDocument = Convert.ToInt32(drResult["iNatureOfDocument"]);
                        koVoucher.bBTypeselection = Convert.ToBoolean(drResult["bBTypeselection"]);
                        koVoucher.bCreateExtrafieldsIndiffTab = Convert.ToBoolean(drResult["bCreateExtrafieldsIndiffTab"]);
                        koVoucher.bEWaybill = Convert.ToBoolean(drResult["bEWaybill"]);
                        // Among the methods here, bValidateGSTIN is read only by this one,
                        // GetReindexMappingVouchers and GetSavedVouchersToCreateFields.
                        koVoucher.bValidateGSTIN = Convert.ToBoolean(drResult["bValidateGSTIN"]);
                        koLValues.Add(koVoucher);
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetSectionsData : GetData - " + strResult);
                    strError = strResult;
                    return null;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetSectionsData : " + ex.Message);
                strError = ex.Message;
                return null;
            }

            return koLValues;
        }

        /// <summary>
        /// Returns sections of one exact voucher type, but only if that type masks to 768 and the
        /// section's iNatureOfDocument is 4.
        /// </summary>
        public List<VoucherMapping> GetSectionsDataByVoucherType(int iCompId, int ivouchertype, ref string strError)
        {
            List<VoucherMapping> koLValues = new List<VoucherMapping>();

            try
            {
                string strResult = string.Empty;
                string strQry;

                VoucherMapping koVoucher = new VoucherMapping();

                int iYearID = FConvert.GetYearId(iCompId);
                // Both the mask test and the exact match must hold. For example, ivouchertype 770
                // gives 770 & 0xff00 = 768 and can match. 1025 gives 1024, so the list is always
                // empty for it whatever rows exist.
                strQry = "select * from cGST_Sections_" + iYearID.ToString() + " where (iVoucherType&0xff00) in (768) and iVoucherType=" + ivouchertype.ToString() + " and iNatureOfDocument=4";

                DataSet dsSections = objBLReg.GetData(strQry, ref strResult, iCompId);

                if (dsSections != null)
                {
                    for (int i = 0; i < dsSections.Tables[0].Rows.Count; i++)
                    {
                        koVoucher = new VoucherMapping();

                        DataRow drResult = dsSections.Tables[0].Rows[i];

                        koVoucher.iSId = Convert.ToInt32(drResult["iSId"]);
                        koVoucher.sRetrunName = Convert.ToString(drResult["sRetrunName"]);
                        koVoucher.sSectionName = Convert.ToString(drResult["sSectionName"]);
                        koVoucher.iVoucherType = Convert.ToInt32(drResult["iVoucherType"]);
                        koVoucher.iNatureOfDocument = Convert.ToInt32(drResult["iNatureOfDocument"]);
                        koVoucher.bBTypeselection = Convert.ToBoolean(drResult["bBTypeselection"]);
                        koVoucher.bCreateExtrafieldsIndiffTab = Convert.ToBoolean(drResult["bCreateExtrafieldsIndiffTab"]);
                        koVoucher.bEWaybill = Convert.ToBoolean(drResult["bEWaybill"]);

                        koLValues.Add(koVoucher);
                    }
                }
                else
                {
                    // Errors here are logged under the GetSectionsData tag rather than this
                    // method's own name.
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetSectionsData : GetData - " + strResult);
                    strError = strResult;
                    return null;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetSectionsData : " + ex.Message);
                strError = ex.Message;
                return null;
            }

            return koLValues;
        }

    }
}
