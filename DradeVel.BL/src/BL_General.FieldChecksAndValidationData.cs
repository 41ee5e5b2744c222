/*
 * Builds SQL text for voucher, field, GST and master-record lookups, runs it through
 * objBLreg.GetData, and turns the first result table into lists, flags or single values used for
 * validation. Values placed in the SQL pass through three private helpers: quoted text through
 * EscapeSqlLiteral, id lists through SanitizeSqlIdList, and a table or view name through
 * SanitizeSqlObjectName. Year-specific table names take GetiYearID.iYearID as their suffix, or a
 * company's year from FConvert.GetYearId. Several methods pass the shared error member as
 * GetData's ref argument and copy it to their own ref string on failure, so its content changes
 * from call to call. Failures are also written to VelvoVan.log, and the return value falls back to
 * null, false, -1, 0 or an empty list, depending on the method.
 */
using FControls;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using FieldData = DradeVel.DataStructs.FieldData;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace DradeVel.BL
{
    public partial class BL_General
    {
        /// <summary>
        /// Reads the master definitions for one module from cCore_MasterDef in the given company
        /// and maps each row to an FCoreMaster, with bDefault converted to int. The list is
        /// returned in every case. After a failed query or an exception the caller gets an empty or
        /// partly filled list, so it must check sError to tell a failure from a module with no
        /// masters.
        /// </summary>
        public List<FCoreMaster> GetFMasterDefData(int iCompId, string sModule, ref string sError)
        {
            List<FCoreMaster> lVouchers = new List<FCoreMaster>();
            try
            {
                // sModule goes into the SQL as quoted text, so EscapeSqlLiteral doubles its single
                // quotes; for example, Sal'es becomes 'Sal''es'.
                string sQuery = "select iMasterTypeId,sMasterName sCaption,bDefault from  cCore_MasterDef where sModule='" + EscapeSqlLiteral(sModule) + "'";
                DataSet ds = objBLreg.GetData(sQuery, ref sError, iCompId);
                if(ds!=null)
                {
                    // A non-null DataSet with no tables leaves the list empty and does not set
                    // sError.
                    if(ds.Tables.Count>0)
                    {
                        for(int i=0;i<ds.Tables[0].Rows.Count;i++)
                        {
                            lVouchers.Add(new FCoreMaster
                            {
                                iMasterTypeId = Convert.ToInt32(ds.Tables[0].Rows[i]["iMasterTypeId"]),
                                sCaption = Convert.ToString(ds.Tables[0].Rows[i]["sCaption"]),
                                iDefault = Convert.ToInt32(ds.Tables[0].Rows[i]["bDefault"]),
                            });
                        }
                    }
                }
                else
                {
                    FConvert.LogFile("VelvoVan.log", DateTime.Now.ToString() + " [BLGeneral] GetFMasterDefData : GetData -  " + sError);
                    // Also copies the GetData error text into the shared error member, so later
                    // reads of that member see this failure.
                    error = sError;
                }
            }
            catch(Exception ex)
            {
                FConvert.LogFile("VelvoVan.log", DateTime.Now.ToString() + " [BLGeneral] GetFMasterDefData : " + ex.Message);
                sError = ex.Message;
            }
            return lVouchers;
        }

        /// <summary>
        /// Looks up the nature-of-document code for a voucher type and return name, limited to rows
        /// with bEWaybill=1. It returns the first column of the first row. -1 means no matching
        /// row, a null DataSet or an exception; strErr is set only in the last two cases.
        /// </summary>
        public int GetNatureOfDocumentByVtype(int iVoucherType, string sReturnName, ref string strErr)
        {
            try
            {

                // The table suffix is the current year id, so year 5 gives cGST_Sections_5.
                // sReturnName is escaped because it goes into the SQL as quoted text.
                string sQuery = "select iNatureOfDocument from cGST_Sections_" + GetiYearID.iYearID.ToString() + " where sRetrunName='" + EscapeSqlLiteral(sReturnName) + "' and iVoucherType= " + iVoucherType.ToString() + " and bEWaybill=1";
                DataSet ds = objBLreg.GetData(sQuery, ref error, 0);
                if (ds != null)
                {
                    // A DataSet with no tables makes Tables[0] throw, and the catch then returns
                    // -1.
                    if(ds.Tables[0].Rows.Count>0)
                    {
                        // A DBNull in this cell makes Convert.ToInt32 throw, which also ends in -1
                        // through the catch.
                        return Convert.ToInt32(ds.Tables[0].Rows[0][0]);
                    }                    
                }
                else
                {
                    // The GetData error text lands in the shared error member, and it is copied to
                    // strErr only here, when the DataSet is null.
                    strErr = error;
                    return -1;
                }
                return -1;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("VelvoVan.log", DateTime.Now.ToString() + " [BLGeneral] GetNatureOfDocumentByVtype : GetData -  " + error);
                strErr = ex.Message;
                return  -1;
            }            
        }

        /// <summary>
        /// Lists voucher types whose base type is in sBaseVTypes, as id/name pairs ordered by
        /// iVoucherOrder. A positive iCompId picks the year table through FConvert.GetYearId for
        /// that company; otherwise the current GetiYearID.iYearID is used. The same iCompId is
        /// passed on to GetData. Returns null on a null DataSet or an exception, with strError set.
        /// </summary>
        public List<IdNamePair> GetVTypesByBaseVType(string sBaseVTypes, ref string strError, int iCompId = 0)
        {
            try
            {
                int iYearId = 0;
                if (iCompId > 0)
                {
                    iYearId = FConvert.GetYearId(iCompId);
                }
                else
                {
                    iYearId = GetiYearID.iYearID;
                }
                // Masking with 0xff00 clears the low byte, so every variant of a base type matches
                // that base. For example, 0x0A01 (2561) & 0xff00 = 0x0A00 (2560), so type 2561 is
                // listed when sBaseVTypes contains 2560. SanitizeSqlIdList first strips the list
                // down to letters, digits, commas and whitespace before it is placed in the IN
                // clause.
                string sQuery = "select iVoucherType,sName from cCore_Vouchers_" + iYearId.ToString() + " where (iVoucherType&0xff00) in (" + SanitizeSqlIdList(sBaseVTypes) + ") order by iVoucherOrder";
                DataSet ds =  objBLreg.GetData(sQuery, ref error,iCompId);
                if (ds != null)
                {
                    return DsToList(ds);
                } 
                else
                {
                    FConvert.LogFile("VelvoVan.log", DateTime.Now.ToString() + " [BLGeneral] GetVTypesByBaseVType : GetData -  " + error);
                    strError = error;
                    return null;
                }
            }
            catch(Exception ex)
            {
                FConvert.LogFile("VelvoVan.log", DateTime.Now.ToString() + " [BLGeneral] GetVTypesByBaseVType : " + error);
                strError = ex.Message;
                return null;
            }
        }
        /// <summary>
        /// Works like GetVTypesByBaseVType, but matches full voucher type ids without the base
        /// mask, always against the current year's table and company 0. For example, "2561" returns
        /// only type 2561, not the other types of base 2560.
        /// </summary>
        public List<IdNamePair> GetVoucherByVType(string sBaseVTypes, ref string strError)
        {
            try
            {
                string sQuery = "select iVoucherType,sName from cCore_Vouchers_" + GetiYearID.iYearID.ToString() + " where (iVoucherType) in (" + SanitizeSqlIdList(sBaseVTypes) + ") order by iVoucherOrder";
                DataSet ds = objBLreg.GetData(sQuery, ref error,0);
                if (ds != null)
                {
                    return DsToList(ds);
                }
                else
                {
                    FConvert.LogFile("VelvoVan.log", DateTime.Now.ToString() + " [BLGeneral] GetVoucherByVType : GetData -  " + error);
                    strError = error;
                    return null;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("VelvoVan.log", DateTime.Now.ToString() + " [BLGeneral] GetVTypesByBaseVType : " + error);
                strError = ex.Message;
                return null;
            }
        }
        /// <summary>
        /// Lists the masters referenced by preference values with iCategory 0 and iFieldId 0. They
        /// are joined to cCore_MasterDef for the name and to cCore_MasterView, so only masters with
        /// a view row remain. DsToList reads columns by position: iValue becomes ID, sMasterName
        /// becomes Name, and the third column, iFieldId, is not read.
        /// </summary>
        public List<IdNamePair> GetFATag(ref string strError)
        {
            try
            {
                DataSet ds = objBLreg.GetData("select Pref.iValue iValue,cCore_MasterDef.sMasterName sMasterName,Pref.iFieldId from cCore_PreferenceVal_" + GetiYearID.iYearID.ToString() + " Pref JOIN cCore_MasterDef ON cCore_MasterDef.iMasterTypeId = Pref.iValue JOIN cCore_MasterView ON cCore_MasterView.iMasterId = cCore_MasterDef.iMasterTypeId where iCategory = 0 and iFieldId =0",ref strError,0);
                if (ds != null)
                {
                    return DsToList(ds);
                }
                else
                {
                    FConvert.LogFile("VelvoVan.log", DateTime.Now.ToString() + " [BLGeneral] GetFATag : GetData -  " + error);
                    strError = error;
                    return null;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("VelvoVan.log", DateTime.Now.ToString() + " [BLGeneral] GetFATag : " + error);
                strError = ex.Message;
                return null;
            }
        }
        /// <summary>
        /// Reports whether any transaction header of this voucher type exists in the current year.
        /// False covers both a zero count and a failure, so callers tell them apart by strError,
        /// which is set only on failure.
        /// </summary>
        public bool CheckVoucherDataExist(int iVoucherType, ref string strError)
        {
            try
            {
                // COUNT(*) yields a single row, so the Rows.Count check below only guards against
                // an empty result table.
                string sQuery = "select COUNT(*) RCount from tCore_Header_" + GetiYearID.iYearID.ToString() + " where iVoucherType = " + iVoucherType.ToString();
                DataSet ds = objBLreg.GetData(sQuery, ref error,0);
                if(ds != null)
                {
                    if(ds.Tables[0].Rows.Count>0)
                        return Convert.ToInt32(ds.Tables[0].Rows[0][0]) > 0;
                }
                else
                {
                    FConvert.LogFile("VelvoVan.log", DateTime.Now.ToString() + " [BLGeneral] CheckVoucherDataExist : GetData -  " + error);
                    strError = error;
                    return false;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("VelvoVan.log", DateTime.Now.ToString() + " [BLGeneral] CheckVoucherDataExist : " + error);
                strError = ex.Message;
                return false;
            }
            return false;
        }
        /// <summary>
        /// Converts the first table of a DataSet into id/name pairs by column position: column 0
        /// goes to ID through Convert.ToInt32 and column 1 goes to Name. Every query fed here must
        /// therefore select the id first and the name second. Any failure, such as a non-numeric or
        /// DBNull id or a DataSet with no tables, returns null rather than a partial list.
        /// </summary>
        public List<IdNamePair> DsToList(DataSet ds)
        {
            try
            {
                // Capacity is preset to the row count because exactly one pair is added per row.
                List<IdNamePair> lVouchers = new List<IdNamePair>(ds.Tables[0].Rows.Count);
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    IdNamePair lVoucher = new IdNamePair()
                    {
                        ID = Convert.ToInt32(ds.Tables[0].Rows[i][0]),
                        Name = Convert.ToString(ds.Tables[0].Rows[i][1])
                    };
                    lVouchers.Add(lVoucher);
                }

                return lVouchers;
            }
            catch(Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Returns which of the given field names exist in cCore_MasterFields for table iTabId, one
        /// entry per matching row. An empty list means none matched or the DataSet was null. Null
        /// means an exception, and refsErrMsg is never written.
        /// </summary>
        public List<ClsMasterFields> CheckMatserFields(string sFieldName,int iTabId,ref string refsErrMsg)
        {
            try
            {
                List<ClsMasterFields> lClsMasterFields = new List<ClsMasterFields>();
                // sFieldName may carry several names joined by "','". Each piece is escaped on its
                // own and then rejoined, so "Qty','Rate" becomes IN ('Qty','Rate'), and a piece
                // such as O'Hara becomes 'O''Hara'. A null input stays null and concatenates as an
                // empty string, which gives IN ('').
                string sFieldList = sFieldName == null ? null : string.Join("','", Array.ConvertAll(sFieldName.Split(new[] { "','" }, StringSplitOptions.None), EscapeSqlLiteral));
                string strfquery = "select * from cCore_MasterFields where sFieldName IN ('" + sFieldList + "') and iTableId = "+iTabId.ToString();
                DataSet ds = objBLreg.GetData(strfquery, ref error,0);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                        {
                            lClsMasterFields.Add(new ClsMasterFields
                            {
                                sFieldName = ds.Tables[0].Rows[i]["sFieldName"].ToString(),
                            });
                        }
                    }
                }
                return lClsMasterFields;
            }
            catch (Exception Ex)
            {
                FConvert.LogFile("VelvoVan.log", DateTime.Now.ToString() + " [BLGeneral] CheckMatserFields : Exception : " + Ex.Message + " : Error " + error);
                return null;
            }
        }
        /// <summary>
        /// Asks INFORMATION_SCHEMA.COLUMNS whether the named table has a column with this name and
        /// returns true for a non-zero count. Both names are escaped as literals. Any failure
        /// returns false, so false alone does not show that the column is absent.
        /// </summary>
        public bool CheckTableColExist(string TblName, string sFieldName)
        {
            try
            {
                string strfquery = "SELECT count(*) icount FROM INFORMATION_SCHEMA.COLUMNS WHERE  TABLE_NAME = '" + EscapeSqlLiteral(TblName) + "' AND COLUMN_NAME = '"+EscapeSqlLiteral(sFieldName)+"'";
                DataSet ds = objBLreg.GetData(strfquery, ref error,0);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        return Convert.ToInt32(ds.Tables[0].Rows[0][0]) == 0 ? false : true;
                    }
                }
            }
            catch (Exception Ex)
            {
                FConvert.LogFile("VelvoVan.log", DateTime.Now.ToString() + " [BLGeneral] CheckMatserFields : Exception : " + Ex.Message + " : Error " + error);
                return false;
            }
            return false;
        }
        /// <summary>
        /// Returns the next field order for table iTabId: one past the highest iFieldOrder, so a
        /// max of 7 gives 8, or 1 when the table has no fields yet. Because a successful query
        /// yields at least 1, a return of 0 signals failure (a null DataSet or an exception).
        /// refsErrMsg is not written.
        /// </summary>
        public int GetNewMatserFieldOrder(int iTabId, ref string refsErrMsg)
        {
            try
            {
                int iFieldOrder = 0;
                string strfquery = "select (ISNULL(max(iFieldOrder),0)+1) iFieldOrder from cCore_MasterFields where iTableId=" + iTabId.ToString();
                DataSet ds = objBLreg.GetData(strfquery, ref error,0);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        // The value is converted through its string form; ISNULL in the query
                        // keeps it from being DBNull.
                        iFieldOrder = Convert.ToInt32(ds.Tables[0].Rows[0]["iFieldOrder"].ToString());                                        
                    }
                }
                else
                {
                    FConvert.LogFile("VelvoVan.log", DateTime.Now.ToString() + " [BLGeneral] GetNewMatserFieldOrder : GetData -  " + error);
                }
                return iFieldOrder;
            }
            catch (Exception Ex)
            {
                FConvert.LogFile("VelvoVan.log", DateTime.Now.ToString() + " [BLGeneral] GetNewMatserFieldOrder : " + Ex.Message);
                return 0;
            }
        }
        /// <summary>
        /// Counts the current year's cCore_VoucherFields rows for this voucher type that have name
        /// sFieldName and the given bHeader value, and reports whether any exist. The subquery
        /// keeps only voucher types that also exist in that year's cCore_Vouchers, so a type
        /// missing there counts as having no fields. This check runs against company iCompId rather
        /// than 0.
        /// </summary>
        public bool CheckVoucherHdrBodyFlds(int iCompId, int iVoucherType, string sFieldName, int bHeader, ref string strError)
        {
            try
            {
                string sQuery = "select Count(*) from cCore_VoucherFields_" + GetiYearID.iYearID.ToString() + " where iVoucherType in (select iVoucherType from cCore_Vouchers_" + GetiYearID.iYearID.ToString() + " where iVoucherType=" + iVoucherType.ToString() + ") and sFieldName='" + EscapeSqlLiteral(sFieldName) + "' and bHeader=" + bHeader.ToString();
                DataSet ds = objBLreg.GetData(sQuery, ref error,iCompId);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                        return Convert.ToInt32(ds.Tables[0].Rows[0][0]) > 0;
                }
                else
                {
                    FConvert.LogFile("VelvoVan.log", DateTime.Now.ToString() + " [BLGeneral] CheckVoucherHdrBodyFlds : GetData - " + error);
                    strError = error;
                    return false;
                }
            }
            catch(Exception ex)
            {
                FConvert.LogFile("VelvoVan.log", DateTime.Now.ToString() + " [BLGeneral] CheckVoucherHdrBodyFlds : " + ex.Message);
                strError = ex.Message;
                return false;
            }
            return false;
        }
        /// <summary>
        /// Checks whether the e-invoice view for this voucher type and year has a column named
        /// sFieldName; for example, voucher type 3 in year 5 looks in vGST_EInvoice3_5. SELECT 1
        /// returns a row only when the column exists, so any row gives true and no row gives false.
        /// Failures also give false, with strError set.
        /// </summary>
        public bool CheckEInvViewFlds(int iVoucherType, string sFieldName, ref string strError)
        {
            try
            {
                string sQuery = string.Format("SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'vGST_EInvoice{0}_{1}' AND COLUMN_NAME = '{2}'", iVoucherType, GetiYearID.iYearID, EscapeSqlLiteral(sFieldName));
                DataSet ds = objBLreg.GetData(sQuery, ref error,0);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                        return Convert.ToInt32(ds.Tables[0].Rows[0][0]) > 0;
                }
                else
                {
                    FConvert.LogFile("VelvoVan.log", DateTime.Now.ToString() + " [BLGeneral] CheckEInvViewFlds : GetData - " + error);
                    strError = error;
                    return false;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("VelvoVan.log", DateTime.Now.ToString() + " [BLGeneral] CheckEInvViewFlds : " + ex.Message);
                strError = ex.Message;
                return false;
            }
            return false;
        }
        /// <summary>
        /// Reports whether the voucher type has any field with exactly this name in the current
        /// year's cCore_VoucherFields, using the same cCore_Vouchers subquery as
        /// CheckVoucherHdrBodyFlds. As there, false covers both no match and a failure, and only a
        /// failure sets strError.
        /// </summary>
        public bool CheckVoucherFldByName(int iVoucherType, string sFieldName,int bHeader,ref string strError)
        {
            try
            {
                string sQuery = "select Count(*) from cCore_VoucherFields_" + GetiYearID.iYearID.ToString() + " where iVoucherType in (select iVoucherType from cCore_Vouchers_" + GetiYearID.iYearID.ToString() + " where iVoucherType=" + iVoucherType.ToString() + ") and sFieldName='"+EscapeSqlLiteral(sFieldName)+"'";
                DataSet ds = objBLreg.GetData(sQuery, ref error,0);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                        return Convert.ToInt32(ds.Tables[0].Rows[0][0]) > 0;
                }
                else
                {
                    FConvert.LogFile("VelvoVan.log", DateTime.Now.ToString() + " [BLGeneral] CheckVoucherHdrBodyFlds : GetData - " + error);
                    strError = error;
                    return false;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("VelvoVan.log", DateTime.Now.ToString() + " [BLGeneral] CheckVoucherHdrBodyFlds : " + ex.Message);
                strError = ex.Message;
                return false;
            }
            return false;
        }
        /// <summary>
        /// True when the voucher type has at least one field with bHeader=1 whose name contains
        /// "Vehicle" anywhere, because LIKE '%Vehicle%' is a substring match; both VehicleNo and
        /// sVehicleType count. Whether letter case matters depends on the database collation.
        /// </summary>
        public bool IsVehicleNoHdrFldExists(int iVoucherType, ref string strError)
        {
            try
            {
                string sQuery = "select Count(*) from cCore_VoucherFields_" + GetiYearID.iYearID.ToString() + " where iVoucherType in (select iVoucherType from cCore_Vouchers_" + GetiYearID.iYearID.ToString() + " where iVoucherType=" + iVoucherType.ToString() + ") and sFieldName like '%Vehicle%' and bHeader=1";
                DataSet ds = objBLreg.GetData(sQuery, ref error,0);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                        return Convert.ToInt32(ds.Tables[0].Rows[0][0]) > 0;
                }
                else
                {
                    FConvert.LogFile("VelvoVan.log", DateTime.Now.ToString() + " [BLGeneral] IsVehicleNoHdrFldExists : GetData - " + error);
                    strError = error;
                    return false;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("VelvoVan.log", DateTime.Now.ToString() + " [BLGeneral] IsVehicleNoHdrFldExists : " + ex.Message);
                strError = ex.Message;
                return false;
            }
            return false;
        }
        /// <summary>
        /// Returns the caption, field name and voucher type of one field with bHeader=1 whose name
        /// contains "Vehicle", using the same filter as IsVehicleNoHdrFldExists. The caption comes
        /// from cCore_Fields, joined on vf.iUniqueId = f.iFieldId, so a field without a matching
        /// cCore_Fields row is not found. Null means no match or a failure; only a failure sets
        /// strError.
        /// </summary>
        public FieldData GetVehicleNoHdrField(int iVoucherType, ref string strError)
        {
            try
            {
                string sQuery = "select TOP 1 f.sCaption,vf.sFieldName,vf.iVoucherType from cCore_VoucherFields_" + GetiYearID.iYearID.ToString() + " vf JOIN cCore_Fields f ON vf.iUniqueId = f.iFieldId where vf.iVoucherType in (select iVoucherType from cCore_Vouchers_" + GetiYearID.iYearID.ToString() + " where iVoucherType=" + iVoucherType.ToString() + ") and vf.sFieldName like '%Vehicle%' and vf.bHeader=1";
                DataSet ds = objBLreg.GetData(sQuery, ref error,0);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                        return new FieldData { sCaption = Convert.ToString(ds.Tables[0].Rows[0]["sCaption"]), sFieldName = Convert.ToString(ds.Tables[0].Rows[0]["sFieldName"]), iVoucherType = Convert.ToInt32(ds.Tables[0].Rows[0]["iVoucherType"]) };
                    else
                        return null;
                }
                else
                {
                    FConvert.LogFile("VelvoVan.log", DateTime.Now.ToString() + " [BLGeneral] GetVehicleNoHdrField : GetData - " + error);
                    strError = error;
                    return null;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("VelvoVan.log", DateTime.Now.ToString() + " [BLGeneral] GetVehicleNoHdrField : " + ex.Message);
                strError = ex.Message;
                return null;
            }
        }
        /// <summary>
        /// Loads product details from vmCore_Product for a comma-separated list of master ids,
        /// ordered by HSNSAC and skipping products with an empty name. The query turns codes into
        /// text: a null or 0 ProductCategory gives "Normal", codes 1 to 5 give the named
        /// categories, and any other value gives an empty string. IsServc is "Y" only when
        /// iProductType is 1. Ids with no product are simply absent; null means a null DataSet or
        /// an exception.
        /// </summary>
        public List<ValidateProduct> GetProductData(string sMasterIds, ref string sError)
        {
            List<ValidateProduct> lMulti = new List<ValidateProduct>();
            try
            {
                // Units is computed by the database function dbo.fGST_GetFUnits from
                // iDefaultBaseUnitName, while FUnits is that column as stored, with null turned
                // into an empty string.
                string sQuery = "select iMasterId,sName,sCode,HSNSAC,ISNULL(iDefaultBaseUnit,0) iUnit,ISNULL(iDefaultBaseUnitName,'') FUnits,dbo.fGST_GetFUnits(vmCore_Product.iDefaultBaseUnitName) Units,CASE WHEN (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0)) THEN 'Normal' WHEN (vmCore_Product.ProductCategory = 1) THEN 'Capital Goods' WHEN (vmCore_Product.ProductCategory = 2) THEN 'Exempted' WHEN(vmCore_Product.ProductCategory = 3) THEN 'Non-GST' WHEN(vmCore_Product.ProductCategory = 4) THEN 'Reverse Charge' WHEN (vmCore_Product.ProductCategory = 5) THEN 'Nil' ELSE '' END as ProdCategory,CASE WHEN (vmCore_Product.iProductType = 1) THEN 'Y' else 'N' END as IsServc from vmCore_Product WHERE iMasterId IN (" + SanitizeSqlIdList(sMasterIds) + ") and (sName <> '') ORDER BY HSNSAC";
                DataSet ds = objBLreg.GetData(sQuery, ref sError,0);
                if (ds != null)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        ValidateProduct lModel = new ValidateProduct();
                        lModel.iMasterId = Convert.ToInt32(ds.Tables[0].Rows[i]["iMasterId"]);
                        lModel.Name = Convert.ToString(ds.Tables[0].Rows[i]["sName"]);
                        lModel.ProductCode = Convert.ToString(ds.Tables[0].Rows[i]["sCode"]);
                        lModel.HSN = Convert.ToString(ds.Tables[0].Rows[i]["HSNSAC"]);
                        lModel.iUnit = Convert.ToInt32(ds.Tables[0].Rows[i]["iUnit"]);
                        lModel.Units = Convert.ToString(ds.Tables[0].Rows[i]["Units"]);
                        lModel.FUnits = Convert.ToString(ds.Tables[0].Rows[i]["FUnits"]);
                        lModel.ProdCategory = Convert.ToString(ds.Tables[0].Rows[i]["ProdCategory"]);
                        lModel.IsServc = Convert.ToString(ds.Tables[0].Rows[i]["IsServc"]);
                        // A conversion failure on any row, such as a DBNull iMasterId, goes to the
                        // catch and discards the rows already read.
                        lMulti.Add(lModel);
                    }
                }
                else
                {
                    FConvert.LogFile("VelvoVan.log", DateTime.Now.ToString() + " [BLPreferences] GetProductData : GetData - " + sError);
                    return null;
                }
            }
            catch(Exception ex)
            {
                FConvert.LogFile("VelvoVan.log", DateTime.Now.ToString() + " [BLGeneral] GetProductData : " + ex.Message);
                sError = ex.Message;
                return null;
            }
            return lMulti;
        }
        /// <summary>
        /// Returns the rows of cGST_HSNSAC for the given company as id/name pairs. Because DsToList
        /// reads by column position, iType becomes ID and sHSNSAC becomes Name. Returns null on
        /// failure, with strError set.
        /// </summary>
        public List<IdNamePair> GetHSNSACData(int iCompanyId, ref string strError)
        {
            try
            {
                string sQuery = string.Empty;
                sQuery = "select iType,sHSNSAC from cGST_HSNSAC";
                DataSet ds = objBLreg.GetData(sQuery, ref error, iCompanyId);
                if(ds != null)
                {
                    return DsToList(ds);
                }
                else
                {
                    FConvert.LogFile("VelvoVan.log", DateTime.Now.ToString() + " [BLPreferences] GetHSNSACData : GetData - " + error);
                    strError = error;
                    return null;
                }
            }
            catch(Exception ex)
            {
                FConvert.LogFile("VelvoVan.log", DateTime.Now.ToString() + " [BLGeneral] GetHSNSACData : " + ex.Message);
                strError = ex.Message;
                return null;
            }
        }
        /// <summary>
        /// Loads account details from vmCore_Account in the given company for a comma-separated
        /// list of master ids, skipping accounts with an empty name. BusinessTypes is mapped in SQL
        /// with null treated as 0: 0 gives "B2B", 1 gives "B2C", 2 gives "EXP", and any other value
        /// gives "IMP". GSTIN, state name and PIN default to empty strings and TypeofTaxpayers
        /// defaults to 0, so the conversions below do not meet DBNull in those columns.
        /// </summary>
        public List<ValidateAccount> GetAccountData(int iCompanyId,string sMasterIds, ref string sError)
        {
            List<ValidateAccount> lMulti = new List<ValidateAccount>();
            try
            {
                string sQuery = "select iMasterId,sName,sCode,ISNULL(GSTIN, '') GSTIN,ISNULL(GSTStateNameName,'')GSTStateName,CASE WHEN (ISNULL(BusinessTypes, 0) = 0) THEN 'B2B' WHEN (ISNULL(BusinessTypes, 0) = 1) THEN 'B2C' WHEN (ISNULL(BusinessTypes, 0) = 2) THEN 'EXP' ELSE 'IMP' END as BusinessType,ISNULL(TypeofTaxpayers, 0) TypeofTaxpayers,ISNULL(sPin, '') PIN FROM vmCore_Account WHERE iMasterId IN (" + SanitizeSqlIdList(sMasterIds) + ") and (sName <> '')";
                DataSet ds = objBLreg.GetData(sQuery, ref sError, iCompanyId);
                if (ds != null)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        ValidateAccount lModel = new ValidateAccount();
                        lModel.iMasterId = Convert.ToInt32(ds.Tables[0].Rows[i]["iMasterId"]);
                        lModel.Name = Convert.ToString(ds.Tables[0].Rows[i]["sName"]);
                        lModel.Code = Convert.ToString(ds.Tables[0].Rows[i]["sCode"]);
                        lModel.GSTIN = Convert.ToString(ds.Tables[0].Rows[i]["GSTIN"]);
                        lModel.BusinessType = Convert.ToString(ds.Tables[0].Rows[i]["BusinessType"]);
                        lModel.PIN = Convert.ToString(ds.Tables[0].Rows[i]["PIN"]);
                        lModel.StateName = Convert.ToString(ds.Tables[0].Rows[i]["GSTStateName"]);
                        lModel.iTypeofTaxpayer= Convert.ToInt32(ds.Tables[0].Rows[i]["TypeofTaxpayers"]);
                        lMulti.Add(lModel);
                    }
                }
                else
                {
                    FConvert.LogFile("VelvoVan.log", DateTime.Now.ToString() + " [BLPreferences] GetAccountData : GetData - " + sError);
                    return null;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("VelvoVan.log", DateTime.Now.ToString() + " [BLGeneral] GetAccountData : " + ex.Message);
                sError = ex.Message;
                return null;
            }
            return lMulti;
        }
        /// <summary>
        /// Runs the same query and mapping as GetAccountData, but reads from vmCore_SubLedger, and
        /// returns the same ValidateAccount shape for sub-ledger records.
        /// </summary>
        public List<ValidateAccount> GetSubLedgerData(int iCompanyId, string sMasterIds, ref string sError)
        {
            List<ValidateAccount> lMulti = new List<ValidateAccount>();
            try
            {
                string sQuery = "select iMasterId,sName,sCode,ISNULL(GSTIN, '') GSTIN,ISNULL(GSTStateNameName,'')GSTStateName,CASE WHEN (ISNULL(BusinessTypes, 0) = 0) THEN 'B2B' WHEN (ISNULL(BusinessTypes, 0) = 1) THEN 'B2C' WHEN (ISNULL(BusinessTypes, 0) = 2) THEN 'EXP' ELSE 'IMP' END as BusinessType,ISNULL(TypeofTaxpayers, 0) TypeofTaxpayers,ISNULL(sPin, '') PIN FROM vmCore_SubLedger WHERE iMasterId IN (" + SanitizeSqlIdList(sMasterIds) + ") and (sName <> '')";
                DataSet ds = objBLreg.GetData(sQuery, ref sError, iCompanyId);
                if (ds != null)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        ValidateAccount lModel = new ValidateAccount();
                        lModel.iMasterId = Convert.ToInt32(ds.Tables[0].Rows[i]["iMasterId"]);
                        lModel.Name = Convert.ToString(ds.Tables[0].Rows[i]["sName"]);
                        lModel.Code = Convert.ToString(ds.Tables[0].Rows[i]["sCode"]);
                        lModel.GSTIN = Convert.ToString(ds.Tables[0].Rows[i]["GSTIN"]);
                        lModel.BusinessType = Convert.ToString(ds.Tables[0].Rows[i]["BusinessType"]);
                        lModel.PIN = Convert.ToString(ds.Tables[0].Rows[i]["PIN"]);
                        lModel.StateName = Convert.ToString(ds.Tables[0].Rows[i]["GSTStateName"]);
                        lModel.iTypeofTaxpayer = Convert.ToInt32(ds.Tables[0].Rows[i]["TypeofTaxpayers"]);
                        lMulti.Add(lModel);
                    }
                }
                else
                {
                    FConvert.LogFile("VelvoVan.log", DateTime.Now.ToString() + " [BLPreferences] GetSubLedgerData : GetData - " + sError);
                    return null;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("VelvoVan.log", DateTime.Now.ToString() + " [BLGeneral] GetSubLedgerData : " + ex.Message);
                sError = ex.Message;
                return null;
            }
            return lMulti;
        }
        /// <summary>
        /// Reads one record from the master tag table or view named by sMTName. The name cannot be
        /// quoted as a literal, so it is passed through SanitizeSqlObjectName instead. When no row
        /// matches, an empty ValidateMultiEntityTag with default field values is returned rather
        /// than null; null means a null DataSet or an exception.
        /// </summary>
        public ValidateMultiEntityTag GetEWayBillMultiEntityTagData(int iMTagMasterId, string sMTName, ref string sError)
        {
            ValidateMultiEntityTag lMulti = new ValidateMultiEntityTag();
            try
            {
                // StateName is selected as a number (ISNULL to 0) and converted to iState, so this
                // column must hold a numeric state id. iMTagMasterId is an int, so concatenating
                // it needs no escaping.
                string sQuery = "select ISNULL(StateName,0) StateName,sName,sCode,ISNULL(GSTIN, '') GSTIN,ISNULL(Mobile, '') Mobile,ISNULL(PIN, '') PIN,ISNULL(ShowContent, 0) ShowContent,ISNULL(SMSOnline, 0) SendSMS,ISNULL(ATOLastFY, 0) ATOLastFY FROM " + SanitizeSqlObjectName(sMTName) + " WHERE iMasterId = " + iMTagMasterId + " and (sName <> '')";
                DataSet ds = objBLreg.GetData(sQuery, ref sError, 0);
                if (ds != null)
                {
                    if(ds.Tables[0].Rows.Count>0)
                    {
                        lMulti.Name = Convert.ToString(ds.Tables[0].Rows[0]["sName"]);
                        lMulti.Code = Convert.ToString(ds.Tables[0].Rows[0]["sCode"]);
                        lMulti.Mobile = Convert.ToString(ds.Tables[0].Rows[0]["Mobile"]);
                        lMulti.PIN = Convert.ToString(ds.Tables[0].Rows[0]["PIN"]);
                        // ShowContent is true when the stored value is 0 and false otherwise.
                        // Since the query turns null into 0, a null also gives true. The
                        // IsNullOrEmpty test gives false only when the value converts to an empty
                        // string.
                        lMulti.ShowContent = string.IsNullOrEmpty(Convert.ToString(ds.Tables[0].Rows[0]["ShowContent"])) ? false : Convert.ToInt32(ds.Tables[0].Rows[0]["ShowContent"]) == 0 ? true : false;
                        // SendSMS comes from the SMSOnline column and is kept as an int. ATOLastFY
                        // below is read as a decimal and defaults to 0.
                        lMulti.SendSMS = string.IsNullOrEmpty(Convert.ToString(ds.Tables[0].Rows[0]["SendSMS"])) ? 0 : Convert.ToInt32(ds.Tables[0].Rows[0]["SendSMS"]);
                        lMulti.GSTIN = Convert.ToString(ds.Tables[0].Rows[0]["GSTIN"]);
                        lMulti.iState = Convert.ToInt32(ds.Tables[0].Rows[0]["StateName"]);
                        lMulti.dATOLastFY = Convert.ToDecimal(ds.Tables[0].Rows[0]["ATOLastFY"]);
                    }
                }
                else
                {
                    FConvert.LogFile("VelvoVan.log", DateTime.Now.ToString() + " [BLPreferences] GetMultiEntityTagData : GetData - " + sError);
                    return null;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("VelvoVan.log", DateTime.Now.ToString() + " [BLGeneral] GetMultiEntityTagData : " + ex.Message);
                sError = ex.Message;
                return null;
            }
            return lMulti;
        }
        /// <summary>
        /// Returns the business type of one transaction from the voucher-specific header data
        /// table; for example, voucher type 3 in year 5 reads tCore_HeaderData3_5. Codes 0 to 3 map
        /// to "B2B", "B2C", "EXP" and "IMP". Any other code, a null, or no row for iHeaderId gives
        /// an empty string, while null means a failed query or an exception.
        /// </summary>
        public string GetBusinessType(int iVoucherType, int iHeaderId,ref string sError)
        {
            string sBusinessType = string.Empty;
            try
            {
                string sQuery = "select CASE WHEN (BusinessTypes = 0) THEN 'B2B' WHEN (BusinessTypes = 1) THEN 'B2C' WHEN (BusinessTypes = 2) THEN 'EXP' WHEN (BusinessTypes = 3) THEN 'IMP' ELSE '' END as BusinessType from tCore_HeaderData" + iVoucherType.ToString()+"_"+ GetiYearID.iYearID.ToString() + " where iHeaderId = "+iHeaderId.ToString();
                DataSet ds = objBLreg.GetData(sQuery, ref sError, 0);
                if (ds != null)
                {
                    if(ds.Tables[0].Rows.Count>0)
                    {
                        sBusinessType = Convert.ToString(ds.Tables[0].Rows[0]["BusinessType"]);
                    }
                }
                else
                {
                    FConvert.LogFile("VelvoVan.log", DateTime.Now.ToString() + " [BL_General] GetBusinessType : GetData - " + sError);
                    return null;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("VelvoVan.log", DateTime.Now.ToString() + " [BL_General] GetBusinessType : " + ex.Message);
                sError = ex.Message;
                return null;
            }
            return sBusinessType;
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a SQL string literal, turning
        /// O'Hara into O''Hara. Null is returned as null.
        /// </summary>
        private static string EscapeSqlLiteral(string sValue)
        {
            if (sValue == null)
                return null;
            return sValue.Replace("'", "''");
        }

        /// <summary>
        /// Keeps only letters, digits, commas and whitespace so the text can be placed inside an IN
        /// ( ... ) list of ids; for example, "12, 34'); --" becomes "12, 34 ". char.IsLetterOrDigit
        /// follows Unicode categories, so non-Latin letters and digits are kept too. Null is
        /// returned as null.
        /// </summary>
        private static string SanitizeSqlIdList(string sValue)
        {
            if (sValue == null)
                return null;
            StringBuilder sb = new StringBuilder(sValue.Length);
            foreach (char ch in sValue)
            {
                if (char.IsLetterOrDigit(ch) || ch == ',' || char.IsWhiteSpace(ch))
                    sb.Append(ch);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Keeps only letters, digits, underscore, dot and square brackets, so a qualified or
        /// bracketed name such as dbo.[vmCore_Tag] survives, while spaces, quotes and semicolons
        /// are dropped; "vm Tag;" becomes "vmTag". Null is returned as null.
        /// </summary>
        private static string SanitizeSqlObjectName(string sValue)
        {
            if (sValue == null)
                return null;
            StringBuilder sb = new StringBuilder(sValue.Length);
            foreach (char ch in sValue)
            {
                if (char.IsLetterOrDigit(ch) || ch == '_' || ch == '.' || ch == '[' || ch == ']')
                    sb.Append(ch);
            }
            return sb.ToString();
        }
    }
}
