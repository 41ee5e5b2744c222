/*
 * Writes e-way bill details back into voucher header tables and registers a vehicle-number
 * parameter in GST section details. UpdateEWayBillData builds one batch of UPDATE statements, one
 * per imported row, and sends it in a single GetExecute call, passing text values through
 * EscapeSqlText. SaveVehicleNoInSectionDtls either handles the section it is given or, when iSId
 * is not positive, asks GetSectionsiSIdByiVoucherType for sections of that voucher type that still
 * lack detail rows. Each of those sections then goes through SaveVehicleNoInSectionDtlsByiSId, and
 * the loop stops at the first failure. Failures come back through the ref strError argument and
 * are logged to Focus8GSTBL.log.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Newtonsoft.Json;
using Microsoft.Practices.EnterpriseLibrary.Data;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using TelsaRix.Schema;
using DbDataReader = System.Data.Common.DbDataReader;
using System.Data.Common;
using System.Text;
using System.Xml.Serialization;
using System.Linq;

namespace DradeVel.BL
{
    public partial class BLPreferences
    {
        /// <summary>
        /// Returns whatever GetExecute returns for the whole batch, or -1 if an exception is
        /// thrown. A database error reported in strErr is only logged here and is not copied to
        /// strError.
        /// </summary>
        public int UpdateEWayBillData(int iCompId, List<EWayBillExcelJSON> lstEWayBillExcelJSON, ref string strError)
        {
            try
            {
                string strErr = string.Empty;
                System.Text.StringBuilder strTempBuilder = new System.Text.StringBuilder();

                // With an empty list the builder stays empty, and an empty command text is still
                // passed to GetExecute.
                if (lstEWayBillExcelJSON.Count > 0)
                {
                    foreach (var row in lstEWayBillExcelJSON)
                    {
                        // The table name joins the voucher type and the current year id, so VType
                        // 3 in year 5 targets tCore_HeaderData3_5. Each statement is appended to
                        // the same builder, and iTransDate is written as its ToString text.
                        strTempBuilder.Append("UPDATE tCore_HeaderData" + row.VType.ToString() + "_" + GetiYearID.iYearID.ToString()
                            + " set VehicleNo='" + EscapeSqlText(row.VehicleNo) + "'"
                            + ",TransDocNo='" + EscapeSqlText(row.TransDocNo) + "'"
                            + ",TransDate='" + row.iTransDate.ToString() + "'"
                            + ",EWaybillNo='" + EscapeSqlText(row.EWayBillNo) + "' WHERE iHeaderId=" + row.iHeaderId.ToString());
                    }
                }
                int val = objBLReg.GetExecute(strTempBuilder.ToString(), ref strErr, iCompId);
                if (!string.IsNullOrEmpty(strErr))
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] UpdateEWayBillData : " + strErr);
                }

                return val;
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetEWayBillExcelJSONData : " + ex.Message);
                return -1;
            }

        }

        /// <summary>
        /// Turns any value into text and doubles every single quote, so AB'C becomes AB''C and
        /// stays inside a quoted SQL literal. A null value gives an empty string.
        /// </summary>
        private static string EscapeSqlText(object value)
        {
            string strValue = Convert.ToString(value);
            if (strValue == null)
            {
                return string.Empty;
            }
            return strValue.Replace("'", "''");
        }

        /// <summary>
        /// Returns the matching section ids, which may be an empty list. It returns null when the
        /// query fails or throws, with the reason in strError.
        /// </summary>
        private List<int> GetSectionsiSIdByiVoucherType(int iCompId, int iVoucherType, ref string strError)
        {
            try
            {
                string strErr = string.Empty;
                List<int> lstiSId = new List<int>();

                // A section qualifies when its nature of document is 1 or when its voucher type
                // masked with 0xff00 is 1792, 2048 or 6400. For example, 1793 masked gives 1792.
                // Its voucher type must also equal iVoucherType, and it must not appear in the
                // section details table.
                string strQry = "SELECT iSId from cGST_Sections_" + GetiYearID.iYearID.ToString() + " where (iNatureOfDocument = 1 or iVoucherType&0xff00 in (1792, 2048, 6400))"
                 + " and iVoucherType = " + iVoucherType.ToString() + " and iSId not in (select distinct iSId from cGST_Sectiondetails_" + GetiYearID.iYearID.ToString() + ")";

                var dsResult = objBLReg.GetData(strQry, ref strErr, iCompId);

                // A null dataset signals a failed query. An empty table gives an empty list.
                if(dsResult != null)
                {
                    for (int i = 0; i < dsResult.Tables[0].Rows.Count; i++)
                    {
                        lstiSId.Add(Convert.ToInt32(dsResult.Tables[0].Rows[i]["iSId"]));
                    }
                }
                else
                {
                    strError = strErr;
                    return null;
                }


                return lstiSId;
            }
            catch(Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetSectionsiSIdByiVoucherType : " + ex.Message);
                strError = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Inserts or updates the single EWayBillVehicleNo detail row for one section and returns
        /// false on failure.
        /// </summary>
        private bool SaveVehicleNoInSectionDtlsByiSId(int iCompanyId, int iSId, int iVType, ref string strError)
        {
            try
            {
                string strErr = string.Empty;
                int iSDId = 0;
                // These defaults are kept when GetVehicleNoHdrField returns null: the caption
                // "Vehicle No" and an empty column name.
                string strCaption = "Vehicle No";
                string strFieldName = "";

                int iYearId = FConvert.GetYearId(iCompanyId);

                var fldVehicleNo = objBLGen.GetVehicleNoHdrField(iVType, ref strErr);
                if(fldVehicleNo != null)
                {
                    strCaption = fldVehicleNo.sCaption;
                    strFieldName = fldVehicleNo.sFieldName;
                }            
                

                // Finds an existing detail row named either EWayBillVehicleNo or VehicleNo. Only
                // the first row's iSDId is used.
                string strQry = "select sd.iSDId from cGST_Sections_" + iYearId.ToString() + " s join cGST_SectionDetails_" + iYearId.ToString() + " sd on s.iSId=sd.iSId where S.iSId = " + iSId.ToString() + " and (sParameterName = 'EWayBillVehicleNo' or sParameterName = 'VehicleNo')";
                var dsSecDtls = objBLReg.GetData(strQry, ref strErr, iCompanyId);
                if(dsSecDtls != null)
                {
                    if (dsSecDtls.Tables[0].Rows.Count > 0)
                    {
                        iSDId = Convert.ToInt32(dsSecDtls.Tables[0].Rows[0]["iSDId"]);
                    }
                }
                else
                {
                    strError = strErr;
                    return false;
                }

                string strOperation = string.Empty;
                // An existing row is updated under its own id. Otherwise a new id comes from
                // get_max_id and the row is inserted. Either way the EXEC passes EWayBillVehicleNo
                // as the parameter name.
                if (iSDId > 0)
                {
                    strOperation = "update";
                }
                else
                {
                    strOperation = "insert";
                    iSDId = objBLGen.get_max_id(iCompanyId, "iSDId", "cGST_Sectiondetails_" + iYearId.ToString(), ref strErr);
                }

                // The stored procedure name carries the year id. The caption and column name are
                // escaped because they are quoted inside the command.
                strQry = "EXEC pGST_Sectiondetails_" + iYearId.ToString()
                            + " @sOperation='" + strOperation + "', @iSDId= " + iSDId.ToString()
                            + ",@iSId= " + iSId.ToString() + ",@sParameterName= 'EWayBillVehicleNo',@sFocusFieldName= '" + EscapeSqlText(strCaption)
                            + "', @sColumn= '" + EscapeSqlText(strFieldName) + "',@sTableName='tCore_HeaderData-_', @sTablePkey='iHeaderId', @sJoinTableName='tCore_Header_', @sJoinPKey='iHeaderId'"
                            + ", @iHBSFM = 1, @bCustField=0, @sErrorMsg =''";

                int iResult =  objBLReg.GetExecute(strQry, ref strErr, iCompanyId);

                // A negative result with an empty strErr still falls through to return true.
                if(iResult < 0)
                {
                    if(!string.IsNullOrEmpty(strErr))
                    {
                        strError = strErr;
                        return false;
                    }
                }
            }
            catch(Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] SaveVehicleNoInSectionDtlsByiSId : " + ex.Message);
                strError = ex.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true when all targeted sections were saved. A positive iSId limits the work to
        /// that section.
        /// </summary>
        public bool SaveVehicleNoInSectionDtls(int iCompanyId, int iSId, int iVType, ref string strError)
        {
            try
            {

                string strErr = string.Empty;
                if (iSId > 0)
                {
                    bool bResult = SaveVehicleNoInSectionDtlsByiSId(iCompanyId, iSId, iVType, ref strErr);
                    if(!bResult)
                    {
                        strError = strErr;
                        return false;
                    }
                }
                else
                {
                    // No section given: save the vehicle number for every section of this voucher type that has no section details yet
                    var iSectiondetailIdsResult = GetSectionsiSIdByiVoucherType(iCompanyId, iVType, ref strErr);
                    if (iSectiondetailIdsResult != null)
                    {
                        // An empty list means no section qualifies, and the method returns true
                        // without saving anything.
                        if(iSectiondetailIdsResult.Count > 0)
                        {
                            for (int i = 0; i < iSectiondetailIdsResult.Count; i++)
                            {
                                // Sections saved before a failing one are not rolled back here.
                                bool bResult = SaveVehicleNoInSectionDtlsByiSId(iCompanyId, iSectiondetailIdsResult[i], iVType, ref strErr);
                                if (!bResult)
                                {
                                    strError = strErr;
                                    return false;
                                }
                            }
                        }
                        
                    }
                    else
                    {
                        strError = strErr;
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] SaveVehicleNoInSectionDtls : " + ex.Message);
                strError = ex.Message;
                return false;
            }
            return true;
        }
    }

}
