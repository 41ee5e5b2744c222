/*
 * Reads mappings between GST sections and voucher types from the year-specific
 * cGST_Sections_{year} table, usually joined to cCore_Vouchers_{year}, and turns each returned row
 * into a VoucherMapping or a smaller record for different return and validation screens. Every
 * method builds a SQL string, runs it through objBLReg.GetData with the company id, and copies
 * columns from the first table of the returned DataSet. When GetData gives no DataSet, or any
 * exception is thrown, the method returns null and sets strError; a query that matches nothing
 * gives an empty list. The GSTR9 and invoice-validation readers also derive a category number,
 * iVType, from bits 8 to 15 of the voucher type. They then merge the rows of a voucher type that
 * is mapped to several business sections, so that the type ends up under a single section name.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DradeVel.DataStructs;
using System.Data;
using System.Linq;
using Focus.Common.DataStructs;
namespace DradeVel.BL
{
    public partial class BLPreferences
    {
        /// <summary>
        /// Returns one entry per joined row for the six section names in the query whose nature of
        /// document is not 2. The join to cCore_Vouchers drops any mapping whose voucher type has
        /// no voucher row for the year.
        /// </summary>
        public List<VoucherMapping> GetSectionsDataforGSTR2(int iCompId, ref string strError)
        {
            // The list is returned as built, so an empty result table gives an empty list rather
            // than null.
            List<VoucherMapping> VoucherMapping = new List<VoucherMapping>();

            try
            {
                string sQry = string.Empty;
                string strErrorMsg = string.Empty;
                VoucherMapping objvoucher = new VoucherMapping();
                // Both table names get GetiYearID.iYearID, so the section and voucher tables of
                // the same year are read together.
                sQry = string.Format("select s.iSId,s.sRetrunName,s.sSectionName,s.iNatureOfDocument,s.iVoucherType,s.bBTypeselection,s.bCreateExtrafieldsIndiffTab,bEWaybill,bValidateGSTIN from cGST_Sections_{0} s JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = s.iVoucherType where s.sSectionName IN('B2B', 'IMP', 'Reverse Charge (UR Dealer)', 'CN-Purchase', 'DN-Purchase', 'Advance (Reverse Charge Supplies)') and(iNatureOfDocument <> 2)", GetiYearID.iYearID);
                DataSet ds = objBLReg.GetData(sQry, ref strErrorMsg, iCompId);
                // A null DataSet is treated as a failure, and the message GetData left in
                // strErrorMsg is handed back through strError.
                if (ds != null)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        objvoucher = new VoucherMapping();
                        DataRow dr = ds.Tables[0].Rows[i];
                        objvoucher.iSId = Convert.ToInt32(dr["iSId"]);
                        objvoucher.sRetrunName = Convert.ToString(dr["sRetrunName"]);
                        objvoucher.sSectionName = Convert.ToString(dr["sSectionName"]);
                        objvoucher.iVoucherType = Convert.ToInt32(dr["iVoucherType"]);
                        // A NULL iNatureOfDocument becomes 0. Convert.ToString of DBNull gives an
                        // empty string, so the ternary picks 0 instead of passing DBNull to
                        // Convert.ToInt32, which would throw.
                        objvoucher.iNatureOfDocument = Convert.ToInt32(String.IsNullOrEmpty(Convert.ToString(dr["iNatureOfDocument"])) ? 0 : dr["iNatureOfDocument"]);
                        // Convert.ToBoolean throws on DBNull, so a NULL in any flag column lands
                        // in the catch block and the whole call returns null.
                        objvoucher.bBTypeselection = Convert.ToBoolean(dr["bBTypeselection"]);
                        objvoucher.bCreateExtrafieldsIndiffTab = Convert.ToBoolean(dr["bCreateExtrafieldsIndiffTab"]);
                        objvoucher.bEWaybill = Convert.ToBoolean(dr["bEWaybill"]);
                        objvoucher.bValidateGSTIN = Convert.ToBoolean(dr["bValidateGSTIN"]);
                        VoucherMapping.Add(objvoucher);
                    }
                }
                else
                {
                    strError = strErrorMsg;
                    return null;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now + " [BLPreferences] GetSectionsDataforExcelUpload : " + ex.Message);
                strError = ex.Message;
                return null;
            }
            return VoucherMapping;
        }

        /// <summary>
        /// Same reading as GetSectionsDataforGSTR2, except that the section list leaves out
        /// 'Advance (Reverse Charge Supplies)', so those mappings never appear here.
        /// </summary>
        public List<VoucherMapping> GetSectionsDataforGSTR2B(int iCompId, ref string strError)
        {
            List<VoucherMapping> VoucherMapping = new List<VoucherMapping>();

            try
            {
                string sQry = string.Empty;
                string strErrorMsg = string.Empty;
                VoucherMapping objvoucher = new VoucherMapping();
                sQry = string.Format("select s.iSId,s.sRetrunName,s.sSectionName,s.iNatureOfDocument,s.iVoucherType,s.bBTypeselection,s.bCreateExtrafieldsIndiffTab,bEWaybill,bValidateGSTIN from cGST_Sections_{0} s JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = s.iVoucherType where s.sSectionName IN('B2B', 'IMP', 'Reverse Charge (UR Dealer)', 'CN-Purchase', 'DN-Purchase') and(iNatureOfDocument <> 2)", GetiYearID.iYearID);
                DataSet ds = objBLReg.GetData(sQry, ref strErrorMsg, iCompId);
                if (ds != null)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        objvoucher = new VoucherMapping();
                        DataRow dr = ds.Tables[0].Rows[i];
                        objvoucher.iSId = Convert.ToInt32(dr["iSId"]);
                        objvoucher.sRetrunName = Convert.ToString(dr["sRetrunName"]);
                        objvoucher.sSectionName = Convert.ToString(dr["sSectionName"]);
                        objvoucher.iVoucherType = Convert.ToInt32(dr["iVoucherType"]);
                        objvoucher.iNatureOfDocument = Convert.ToInt32(String.IsNullOrEmpty(Convert.ToString(dr["iNatureOfDocument"])) ? 0 : dr["iNatureOfDocument"]);
                        objvoucher.bBTypeselection = Convert.ToBoolean(dr["bBTypeselection"]);
                        objvoucher.bCreateExtrafieldsIndiffTab = Convert.ToBoolean(dr["bCreateExtrafieldsIndiffTab"]);
                        objvoucher.bEWaybill = Convert.ToBoolean(dr["bEWaybill"]);
                        objvoucher.bValidateGSTIN = Convert.ToBoolean(dr["bValidateGSTIN"]);
                        VoucherMapping.Add(objvoucher);
                    }
                }
                else
                {
                    strError = strErrorMsg;
                    return null;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now + " [BLPreferences] GetSectionsDataforGSTR2B : " + ex.Message);
                strError = ex.Message;
                return null;
            }
            return VoucherMapping;
        }

        /// <summary>
        /// Reads mappings for twelve section names and tags each with a category iVType, a section
        /// count iVMCount and the IsExportType and bDelNotes flags. It then renames the sections of
        /// voucher types that are mapped to several business sections, and returns a list without
        /// duplicates, ordered by iVType. Unlike most readers here, it takes the year from
        /// FConvert.GetYearId(iCompId) and does not join cCore_Vouchers, so mappings whose voucher
        /// type has no voucher row are kept.
        /// </summary>
        public List<VoucherMapping> GetSectionsDataforGSTR9(int iCompId, ref string strError)
        {
            List<VoucherMapping> c = new List<VoucherMapping>();
            try
            {
                string sQry = string.Empty;
                string strErrorMsg = string.Empty;
                VoucherMapping objVM = new VoucherMapping();

                StringBuilder stbXMLQry = new StringBuilder();
                // This year id fills every {0} in the query, so all the section tables read belong
                // to one year.
                int iYearId = FConvert.GetYearId(iCompId);

                // The outer SELECT reads the columns derived by the inner query, which is aliased
                // as a, and adds two correlated columns per row.
                stbXMLQry.AppendFormat("SELECT iSId,iVoucherType,sSectionName,iNatureOfDocument,bBTypeselection,bEWaybill,iVType,bDelNotes,");
                // For iVType above 2, iVMCount is fixed at 1. Otherwise it counts the rows in the
                // whole section table for this voucher type named B2B, B2C, EXP or IMP, without
                // the iNatureOfDocument filter. For example, a type mapped to B2B and B2C gets 2.
                stbXMLQry.AppendFormat("CASE WHEN (iVType > 2) THEN 1 ELSE (SELECT COUNT(*) FROM cGST_Sections_{0} WHERE iVoucherType = a.iVoucherType AND sSectionName IN ('B2B','B2C','EXP','IMP')) END as iVMCount,", iYearId);
                // EXISTS is used, so a voucher type with rows for both EXP and IMP still gives a
                // single value of 1 here.
                stbXMLQry.AppendFormat("CASE WHEN EXISTS (SELECT 1 FROM cGST_Sections_{0} WHERE iVoucherType = a.iVoucherType and (sSectionName LIKE 'EXP' OR sSectionName LIKE 'IMP')) THEN 1 ELSE 0 END as IsExportType", iYearId);
                stbXMLQry.AppendFormat(" FROM (");
                // iVoucherType & 0xff00 keeps bits 8 to 15 and clears the low byte, so 6150 &
                // 0xff00 = 6144 and sets bDelNotes to 1. Any other masked value gives 0.
                stbXMLQry.AppendFormat("SELECT iSId,iVoucherType,sSectionName,iNatureOfDocument,bBTypeselection,bCreateExtrafieldsIndiffTab,bEWaybill,CASE WHEN (iVoucherType&0xff00 IN (6144)) THEN 1 ELSE 0 END bDelNotes,");
                // The first matching WHEN sets iVType, and a masked value that is not listed gives
                // 0. For example, 3340 & 0xff00 = 3328 gives 1, and 1800 & 0xff00 = 1792 gives 3.
                stbXMLQry.AppendFormat("CASE WHEN (iVoucherType&0xff00 IN (3328,5632,6912,7424)) THEN 1 WHEN (iVoucherType&0xff00 IN (768,1280,2304,2560,7936,8192)) THEN 2 WHEN (iVoucherType&0xff00 = 1792) THEN 3 WHEN (iVoucherType&0xff00 = 6400) THEN 4 WHEN (iVoucherType&0xff00 = 4096) THEN 5 WHEN (iVoucherType&0xff00 = 3840) THEN 6 WHEN (iVoucherType&0xff00 = 4608) THEN 7 WHEN (iVoucherType&0xff00 = 4864) THEN 8 WHEN (iVoucherType&0xff00 = 2048) THEN 9 WHEN (iVoucherType&0xff00 = 5376) THEN 10 WHEN (iVoucherType&0xff00 = 6144) THEN 11 ELSE 0 END AS iVType", iYearId);
                stbXMLQry.AppendFormat(" FROM cGST_Sections_{0}", iYearId);
                stbXMLQry.AppendFormat(" WHERE sSectionName IN ('B2B','B2C','EXP','IMP','Reverse Charge (UR Dealer)','CN-Sales','DN-Sales','CN-Purchase','DN-Purchase','Advance Tax','Advance (Reverse Charge Supplies)','Refund Voucher') AND (iNatureOfDocument <> 2)", iYearId);
                // The correlated subqueries in the outer SELECT refer to this derived table by the
                // alias a.
                stbXMLQry.AppendFormat(")a");
                sQry = stbXMLQry.ToString();
                DataSet ds = objBLReg.GetData(sQry, ref strErrorMsg, iCompId);
                if (ds != null)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        objVM = new VoucherMapping();
                        DataRow dr = ds.Tables[0].Rows[i];
                        // iSId and sRetrunName are not read here. The outer query also does not
                        // select bCreateExtrafieldsIndiffTab, so that field keeps its default.
                        objVM.iVoucherType = Convert.ToInt32(dr["iVoucherType"]);
                        objVM.sSectionName = Convert.ToString(dr["sSectionName"]);
                        objVM.iNatureOfDocument = Convert.ToInt32(String.IsNullOrEmpty(Convert.ToString(dr["iNatureOfDocument"])) ? 0 : dr["iNatureOfDocument"]);
                        objVM.bBTypeselection = Convert.ToBoolean(dr["bBTypeselection"]);
                        objVM.bEWaybill = Convert.ToBoolean(dr["bEWaybill"]);
                        objVM.iVType = Convert.ToInt32(dr["iVType"]);
                        objVM.iVMCount = Convert.ToInt32(dr["iVMCount"]);
                        objVM.IsExportType = Convert.ToBoolean(dr["IsExportType"]);
                        objVM.bDelNotes = Convert.ToBoolean(dr["bDelNotes"]);
                        c.Add(objVM);
                    }

                    if (c.Count > 0)
                    {
                        //To add EXP and IMP type if section setting not configured and voucher configured with more sections.
                        List<int> type = c.Where(x => x.iVType <= 2 && x.iVMCount > 1).Select(x => x.iVoucherType).Distinct().ToList();
                        if (type.Count > 0)
                        {
                            foreach (int item in type)
                            {
                                // vm holds references to the same objects that are in c, so the
                                // ForEach calls below rename the entries of c in place.
                                List<VoucherMapping> vm = c.Where(x => x.iVoucherType == item).ToList();
                                // vm[0] is whichever row GetData returned first for this type. Its
                                // export flag, section name and iVType decide the name given to
                                // every row of the type.
                                bool IsExport = vm[0].IsExportType;
                                string sBusinessType = vm[0].sSectionName;
                                if (IsExport)
                                {
                                    // A type with the export flag and iVType 1 becomes EXP, and
                                    // one with iVType 0 or 2 becomes IMP. For example, an iVType 2
                                    // type mapped to B2B and IMP has both rows renamed IMP.
                                    if (vm[0].iVType == 1)
                                    {
                                        vm.ForEach(x => { x.sSectionName = "EXP"; });
                                    }
                                    else
                                    {
                                        vm.ForEach(x => { x.sSectionName = "IMP"; });
                                    }
                                }
                                else
                                {
                                    // Without the export flag, every row takes the first row's
                                    // section name. Rows for B2B and B2C both become B2B when the
                                    // B2B row came back first.
                                    vm.ForEach(x => { x.sSectionName = sBusinessType; });
                                }
                            }
                        }

                        // The projection copies only the seven grouping fields, so iSId,
                        // iNatureOfDocument and bEWaybill are left at their defaults. GroupBy on
                        // the anonymous key compares by value, so renamed rows that also match in
                        // their flags collapse into one entry. OrderBy is stable, so entries with
                        // the same iVType keep the order of the groups.
                        c = c.Select(y => new VoucherMapping { iVType = y.iVType, iVoucherType = y.iVoucherType, sSectionName = y.sSectionName, bBTypeselection = y.bBTypeselection, iVMCount = y.iVMCount, IsExportType = y.IsExportType, bDelNotes = y.bDelNotes })
                    .GroupBy(x => new { x.iVType, x.iVoucherType, x.sSectionName, x.bBTypeselection, x.iVMCount, x.IsExportType, x.bDelNotes }).Select(y => new VoucherMapping { iVType = y.Key.iVType, iVoucherType = y.Key.iVoucherType, sSectionName = y.Key.sSectionName, bBTypeselection = y.Key.bBTypeselection, iVMCount = y.Key.iVMCount, IsExportType = y.Key.IsExportType, bDelNotes = y.Key.bDelNotes }).Distinct().OrderBy(x => x.iVType).ToList();
                    }
                }
                else
                {
                    strError = strErrorMsg;
                    return null;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now + " [BLPreferences] GetSectionsDataforExcelUpload : " + ex.Message);
                strError = ex.Message;
                return null;
            }
            // If the query matched nothing, the merge is skipped and an empty list is returned.
            return c;
        }


        /// <summary>
        /// Follows the same steps as GetSectionsDataforGSTR9, with these differences. The year
        /// comes from GetiYearID.iYearID, and the join to cCore_Vouchers adds the voucher name.
        /// bValidateGSTIN is carried as bValidateGSTINfromVoucher, and no bDelNotes is derived.
        /// </summary>
        public List<VoucherMapping> GetSectionsDataforInvoiceValidation(int iCompId, ref string strError)
        {
            List<VoucherMapping> c = new List<VoucherMapping>();
            try
            {
                string sQry = string.Empty;
                string strErrorMsg = string.Empty;
                VoucherMapping objVM = new VoucherMapping();

                StringBuilder stbXMLQry = new StringBuilder();
                int iYearId = GetiYearID.iYearID;
                // sVoucherName is cv.sName from the voucher table joined below, so only voucher
                // types that exist in cCore_Vouchers are returned.
                stbXMLQry.AppendFormat("SELECT iSId,a.iVoucherType,cv.sName sVoucherName,sSectionName,iNatureOfDocument,bBTypeselection,bEWaybill,bValidateGSTIN,iVType,", iYearId);
                stbXMLQry.AppendFormat("CASE WHEN (iVType > 2) THEN 1 ELSE (SELECT COUNT(*) FROM cGST_Sections_{0} WHERE iVoucherType = a.iVoucherType AND sSectionName IN ('B2B','B2C','EXP','IMP')) END as iVMCount,", iYearId);
                stbXMLQry.AppendFormat("CASE WHEN EXISTS (SELECT 1 FROM cGST_Sections_{0} WHERE iVoucherType = a.iVoucherType and (sSectionName LIKE 'EXP' OR sSectionName LIKE 'IMP')) THEN 1 ELSE 0 END as IsExportType", iYearId);
                stbXMLQry.AppendFormat(" FROM (");
                stbXMLQry.AppendFormat("SELECT iSId,iVoucherType,sSectionName,iNatureOfDocument,bBTypeselection,bCreateExtrafieldsIndiffTab,bEWaybill,bValidateGSTIN,", iYearId);
                // Here the masked value 6144 is in the first list and gets iVType 1, so unlike the
                // GSTR9 query no row gets 11.
                stbXMLQry.AppendFormat("CASE WHEN (iVoucherType&0xff00 IN (3328,5632,6144,6912,7424)) THEN 1 WHEN (iVoucherType&0xff00 IN (768,1280,2304,2560,7936,8192)) THEN 2 WHEN (iVoucherType&0xff00 = 1792) THEN 3 WHEN (iVoucherType&0xff00 = 6400) THEN 4 WHEN (iVoucherType&0xff00 = 4096) THEN 5 WHEN (iVoucherType&0xff00 = 3840) THEN 6 WHEN (iVoucherType&0xff00 = 4608) THEN 7 WHEN (iVoucherType&0xff00 = 4864) THEN 8 WHEN (iVoucherType&0xff00 = 2048) THEN 9 WHEN (iVoucherType&0xff00 = 5376) THEN 10 ELSE 0 END AS iVType", iYearId);
                stbXMLQry.AppendFormat(" FROM cGST_Sections_{0}", iYearId);
                stbXMLQry.AppendFormat(" WHERE sSectionName IN ('B2B','B2C','EXP','IMP','Reverse Charge (UR Dealer)','CN-Sales','DN-Sales','CN-Purchase','DN-Purchase','Advance Tax','Advance (Reverse Charge Supplies)','Refund Voucher') AND (iNatureOfDocument <> 2)", iYearId);
                // ORDER BY a.iVoucherType returns the rows of each type together. Which row comes
                // first within a type, and so becomes vm[0] below, is still up to the database.
                stbXMLQry.AppendFormat(")a JOIN cCore_Vouchers_{0} cv ON cv.iVoucherType = a.iVoucherType ORDER BY a.iVoucherType", iYearId);
                sQry = stbXMLQry.ToString();
                DataSet ds = objBLReg.GetData(sQry, ref strErrorMsg, iCompId);
                if (ds != null)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        objVM = new VoucherMapping();
                        DataRow dr = ds.Tables[0].Rows[i];
                        objVM.iVoucherType = Convert.ToInt32(dr["iVoucherType"]);
                        objVM.sVoucherName = Convert.ToString(dr["sVoucherName"]);
                        objVM.sSectionName = Convert.ToString(dr["sSectionName"]);
                        objVM.iNatureOfDocument = Convert.ToInt32(String.IsNullOrEmpty(Convert.ToString(dr["iNatureOfDocument"])) ? 0 : dr["iNatureOfDocument"]);
                        objVM.bBTypeselection = Convert.ToBoolean(dr["bBTypeselection"]);
                        objVM.bEWaybill = Convert.ToBoolean(dr["bEWaybill"]);
                        objVM.iVType = Convert.ToInt32(dr["iVType"]);
                        objVM.iVMCount = Convert.ToInt32(dr["iVMCount"]);
                        objVM.IsExportType = Convert.ToBoolean(dr["IsExportType"]);
                        // The column bValidateGSTIN is stored under the property
                        // bValidateGSTINfromVoucher, which is also the name the grouping below
                        // uses.
                        objVM.bValidateGSTINfromVoucher = Convert.ToBoolean(dr["bValidateGSTIN"]);
                        c.Add(objVM);
                    }

                    if (c.Count > 0)
                    {
                        //To add EXP and IMP type if section setting not configured and voucher configured with more sections.
                        List<int> type = c.Where(x => x.iVType <= 2 && x.iVMCount > 1).Select(x => x.iVoucherType).Distinct().ToList();
                        if (type.Count > 0)
                        {
                            foreach (int item in type)
                            {
                                List<VoucherMapping> vm = c.Where(x => x.iVoucherType == item).ToList();
                                bool IsExport = vm[0].IsExportType;
                                string sBusinessType = vm[0].sSectionName;
                                if (IsExport)
                                {
                                    if (vm[0].iVType == 1)
                                    {
                                        vm.ForEach(x => { x.sSectionName = "EXP"; });
                                    }
                                    else
                                    {
                                        vm.ForEach(x => { x.sSectionName = "IMP"; });
                                    }
                                }
                                else
                                {
                                    vm.ForEach(x => { x.sSectionName = sBusinessType; });
                                }
                            }
                        }

                        // The group key also holds sVoucherName and bValidateGSTINfromVoucher, so
                        // rows that differ in either flag stay separate. The stable OrderBy keeps
                        // the voucher-type order from the query within each iVType.
                        c = c.Select(y => new VoucherMapping { iVType = y.iVType, sVoucherName = y.sVoucherName, iVoucherType = y.iVoucherType, sSectionName = y.sSectionName, bBTypeselection = y.bBTypeselection, iVMCount = y.iVMCount, IsExportType = y.IsExportType, bValidateGSTINfromVoucher = y.bValidateGSTINfromVoucher })
                    .GroupBy(x => new { x.iVType, x.sVoucherName, x.iVoucherType, x.sSectionName, x.bBTypeselection, x.iVMCount, x.IsExportType, x.bValidateGSTINfromVoucher }).Select(y => new VoucherMapping { iVType = y.Key.iVType, sVoucherName = y.Key.sVoucherName, iVoucherType = y.Key.iVoucherType, sSectionName = y.Key.sSectionName, bBTypeselection = y.Key.bBTypeselection, iVMCount = y.Key.iVMCount, IsExportType = y.Key.IsExportType, bValidateGSTINfromVoucher = y.Key.bValidateGSTINfromVoucher }).Distinct().OrderBy(x => x.iVType).ToList();
                    }
                }
                else
                {
                    strError = strErrorMsg;
                    return null;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now + " [BLPreferences] GetSectionsDataforInvoiceValidation : " + ex.Message);
                strError = ex.Message;
                return null;
            }
            return c;
        }

        /// <summary>
        /// Returns the B2B and IMP mappings whose nature of document is not 2, limited to voucher
        /// types whose masked high byte is one of six values. These are the same six values that
        /// give iVType 2 in the GSTR9 and invoice-validation queries.
        /// </summary>
        public List<VoucherMapping> GetSectionsDataforeInvoicePurchase(int iCompId, ref string strError)
        {
            List<VoucherMapping> VoucherMapping = new List<VoucherMapping>();

            try
            {
                string sQry = string.Empty;
                string strErrorMsg = string.Empty;
                VoucherMapping objvoucher = new VoucherMapping();
                // cv.iVoucherType&0xff00 clears the low byte before the IN test, so any voucher
                // type from 768 to 1023 passes as 768.
                sQry = string.Format("select s.iSId,s.sRetrunName,s.sSectionName,s.iNatureOfDocument,s.iVoucherType,s.bBTypeselection,s.bCreateExtrafieldsIndiffTab,s.bEWaybill from cGST_Sections_{0} s JOIN cCore_Vouchers_{0} cv ON cv.iVoucherType = s.iVoucherType where s.sSectionName  IN ('B2B','IMP') and cv.iVoucherType&0xff00 IN (768,1280,2304,2560,7936,8192) and (iNatureOfDocument <> 2)", GetiYearID.iYearID);
                DataSet ds = objBLReg.GetData(sQry, ref strErrorMsg, iCompId);
                if (ds != null)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        objvoucher = new VoucherMapping();
                        DataRow dr = ds.Tables[0].Rows[i];
                        objvoucher.iSId = Convert.ToInt32(dr["iSId"]);
                        objvoucher.sRetrunName = Convert.ToString(dr["sRetrunName"]);
                        objvoucher.sSectionName = Convert.ToString(dr["sSectionName"]);
                        objvoucher.iVoucherType = Convert.ToInt32(dr["iVoucherType"]);
                        // An empty or NULL nature of document becomes 0, as in the other readers.
                        objvoucher.iNatureOfDocument = Convert.ToInt32(string.IsNullOrEmpty(Convert.ToString(dr["iNatureOfDocument"])) ? 0 : dr["iNatureOfDocument"]);
                        objvoucher.bBTypeselection = Convert.ToBoolean(dr["bBTypeselection"]);
                        objvoucher.bCreateExtrafieldsIndiffTab = Convert.ToBoolean(dr["bCreateExtrafieldsIndiffTab"]);
                        objvoucher.bEWaybill = Convert.ToBoolean(dr["bEWaybill"]);
                        VoucherMapping.Add(objvoucher);
                    }
                }
                else
                {
                    strError = strErrorMsg;
                    return null;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now + " [BLPreferences] GetSectionsDataforInvoiceValidation : " + ex.Message);
                strError = ex.Message;
                return null;
            }
            return VoucherMapping;
        }

        /// <summary>
        /// Returns the raw voucher type ids mapped to any of the four note sections. There is no
        /// join and no nature-of-document filter, and a type mapped to two of these sections
        /// appears twice in the list.
        /// </summary>
        public List<int> GetVouchersmappingNotes(int iCompId, ref string strError)
        {
            int vouchertype = 0;
            string strErrorMsg = string.Empty;
            List<int> iVouchers = new List<int>();

            try
            {
                string sQry = string.Empty;
                // The year id is written straight into the table name, so the table for the
                // current GetiYearID year is read.
                string sVoucherQry = "select iVoucherType from cGST_Sections_" + GetiYearID.iYearID.ToString() + " where sSectionName='CN-Purchase' or sSectionName='CN-Sales' or sSectionName='DN-Purchase' or sSectionName='DN-Sales' ";
                DataSet ds = objBLReg.GetData(sVoucherQry, ref strErrorMsg, iCompId);

                if (ds != null)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        // Convert.ToInt32 throws on a NULL iVoucherType, which sends the call to
                        // the catch block and a null result.
                        vouchertype = Convert.ToInt32(ds.Tables[0].Rows[i]["iVoucherType"]);
                        iVouchers.Add(vouchertype);
                    }
                }
                else
                {
                    // A null DataSet is logged together with the message GetData left in
                    // strErrorMsg, and the method then returns null.
                    FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now + " [BLPreferences] GetVouchersmappingNotes : GetData - " + strErrorMsg);
                    strError = sQry;
                    return null;
                }

            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now + " [BLPreferences] GetVouchersmappingNotes : " + ex.Message);
                strError = ex.Message;
                iVouchers = null;
                return null;
            }
            return iVouchers;
        }

        /// <summary>
        /// Returns the voucher type and section name pairs for the single voucher type iVType, but
        /// only if it is mapped to CN-Purchase or CN-Sales and exists in cCore_Vouchers. A type
        /// that is not mapped gives an empty list, and one mapped to both sections gives two
        /// entries.
        /// </summary>
        public List<CLsCreditNotesBT> GetVouchersmappingCreditNotes(int iCompId, int iVType, ref string strError)
        {
            string strErrorMsg = string.Empty;
            List<CLsCreditNotesBT> cLsCreditNotesBTs = new List<CLsCreditNotesBT>();
            CLsCreditNotesBT cLsCreditNotesBT = new CLsCreditNotesBT();
            try
            {
                string sQry = string.Empty;
                // iVType is an int, so its decimal text is written straight into the WHERE clause.
                string sVoucherQry = "select s.iVoucherType,s.sSectionName from cGST_Sections_" + GetiYearID.iYearID.ToString() + " s " +
                    " inner join cCore_Vouchers_" + GetiYearID.iYearID.ToString() + " v " +
                    " on v.iVoucherType = s.iVoucherType where (sSectionName='CN-Purchase' or sSectionName='CN-Sales') and v.iVoucherType=" + iVType.ToString() + " ";
                DataSet ds = objBLReg.GetData(sVoucherQry, ref strErrorMsg, iCompId);

                if (ds != null)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        // A new object is made for each row so that the list entries do not share
                        // one instance. The object created before the loop is simply replaced.
                        cLsCreditNotesBT = new CLsCreditNotesBT();
                        cLsCreditNotesBT.iVoucherType = Convert.ToInt32(ds.Tables[0].Rows[i]["iVoucherType"]);
                        cLsCreditNotesBT.sSectionName = Convert.ToString(ds.Tables[0].Rows[i]["sSectionName"]);
                        cLsCreditNotesBTs.Add(cLsCreditNotesBT);
                    }
                }
                else
                {
                    // A null DataSet is logged together with the GetData message, and null is
                    // returned.
                    FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now + " [BLPreferences] GetVouchersmappingNotes : GetData - " + strErrorMsg);
                    strError = sQry;
                    return null;
                }

            }
            catch (Exception ex)
            {
                // Any exception, including a conversion failure on a NULL column, is logged with
                // its message and returned through strError along with null.
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now + " [BLPreferences] GetVouchersmappingNotes : " + ex.Message);
                strError = ex.Message;
                cLsCreditNotesBTs = null;
                return null;
            }
            return cLsCreditNotesBTs;
        }
    }
}
