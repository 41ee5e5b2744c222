/*
 * Saves and reads GST section settings for voucher types in year-suffixed tables, and maps voucher
 * types to nature-of-document labels. SaveVoucherMapping chooses a return name from the voucher's
 * base type and upserts the section row. It then sets the business-type flag on every section of
 * that voucher type through UpdateBusinessTypeFrom, and rebuilds the section's account rows.
 * SaveTransTypeGSTFieldsMappingData adds field rows under a given section id. GetNatureOfDocument
 * classifies a voucher with GetNatureOfDocumentType and looks up its label in the fixed lists from
 * GetNatureOfDocumentListByType. Each method catches exceptions, logs them to Focus8GSTBL.log and
 * returns -1, 0, null or an empty string instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Focus.Common.DataStructs;
using FControls;
using DradeVel.DataStructs;

namespace DradeVel.BL
{
    public partial class BLPreferences
    {
        #region Voucher Field Mapping

        /// <summary>
        /// Inserts one cGST_Sectiondetails row per list entry under section iSId, taking the
        /// parameter name from each entry's Tag. It stops at the first failed insert and returns -1
        /// with strError set. Otherwise it returns the last execute result, or 0 when the list is
        /// empty.
        /// </summary>
        public int SaveTransTypeGSTFieldsMappingData(int iCompanyId, int iVoucherType, int iSId, List<IDNameTag> lstTTEWB, ref string strError)
        {
            int RValue = 0;
            try
            {
                string strresult = string.Empty;
                int iYearId = FConvert.GetYearId(iCompanyId);
                int i = 0;
                int iSDId = 0;

                for (i = 0; i < lstTTEWB.Count; i++)
                {
                    // A new id is fetched on every pass, after the previous insert has run, so
                    // each row gets the next free key; fetching it once before the loop would
                    // reuse a single id for every row.
                    iSDId = objBLGen.get_max_id(iCompanyId, "iSDId", "cGST_Sectiondetails_" + iYearId.ToString());

                    // Single quotes in the tag are doubled so the value stays inside its SQL
                    // string literal; a null Tag becomes an empty parameter name.
                    string sFindQry = "EXEC pGST_Sectiondetails_" + GetiYearID.iYearID.ToString() + " @sOperation='insert', @iSDId= " + iSDId.ToString() + ",@iSId= " + iSId.ToString()
                            + ",@sParameterName= '" + (lstTTEWB[i].Tag ?? "").Replace("'", "''") + "',@sFocusFieldName= '', @sColumn= '',@sTableName='', @sTablePkey='', @sJoinTableName='', @sJoinPKey='', @iHBSFM = 1, @bCustField = '0', @sErrorMsg = ''";

                    RValue = objBLReg.GetExecute(sFindQry, ref strresult, iCompanyId);
                    if (RValue <= 0)
                    {
                        FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] SaveTransTypeGSTFieldsMappingData : GetData - " + strresult);
                        strError = strresult;
                        return -1;
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] SaveTransTypeGSTFieldsMappingData : " + ex.Message);
                strError = ex.Message;
                return -1;
            }
            return RValue;
        }

        /// <summary>
        /// Upserts the cGST_Sections row for a voucher type and business type, then replaces its
        /// account rows. It returns the section id (iSId) on success and -1 with strError set on
        /// any failed step.
        /// </summary>
        public int SaveVoucherMapping(int iCompanyId, int iVoucherType, string sBtype, int iNatureOfDocument, bool bBTypeselection, bool bCreateExtrafieldsIndiffTab,bool bEWaybill,bool bValidateGSTIN,List<GSTFieldsMapping> lstGFAccts, ref string strError)
        {
            int iResult = 0;
            try
            {
                string sResult = string.Empty;
                int iYearId = FConvert.GetYearId(iCompanyId);
                int iSId = 0;
                string sOpMode = string.Empty; //insert & Update operation mode
                string returnType = string.Empty;
                string sParameterName = string.Empty;
                int iSAId = 0;
                int iDrAccount = 0;
                int iCrAccount = 0;
                // Base voucher-type codes are resolved to the company's actual voucher types so
                // that iVoucherType can be matched by ID; 3840 and 4096 occur in both lists.
                List<IdNamePair> ListVoucherType = objBLGen.GetVTypesByBaseVType("3328,6144,6912,5632,7424,1792,3840,4096,4608,4864,2048", ref sResult, 0);
                List<IdNamePair> ListVoucherTypeR2 = objBLGen.GetVTypesByBaseVType("2560,1280,768,6400,2304,7936,8192,3840,4096", ref sResult, 0);

                // GSTR1 wins when the voucher is in the first list, unless the business type is
                // one of the three excluded ones. Otherwise GSTR2 applies if the voucher is in the
                // second list and not one of its exclusions. Neither case leaves returnType empty,
                // and that empty name is then used in the lookup and in the save.
                if (ListVoucherType.Where(x => x.ID == iVoucherType).Count() > 0 && (sBtype != "CN-Purchase" && sBtype != "DN-Sales" && sBtype != "CDNURPur"))
                    returnType = "GSTR1";
                else if (ListVoucherTypeR2.Where(x => x.ID == iVoucherType).Count() > 0 && (sBtype != "DN-Purchase" && sBtype != "CN-Sales" && sBtype != "CDNURSal"))
                    returnType = "GSTR2";

                // Finds an existing section for this voucher type, business type and return name.
                // Its iSId decides below whether the save is an update or an insert with a new id.
                string sSQL = "SELECT * FROM cGST_Sections_" + iYearId.ToString() + " where iVoucherType = " + iVoucherType.ToString() + " and sSectionName = '" + (sBtype ?? "").Replace("'", "''") + "' and sRetrunName='" + returnType + "'";
                DataSet dataset = objBLReg.GetData(sSQL, ref sResult, iCompanyId);
                if (dataset != null)
                {
                    // A null DataSet means the query failed and ends the method; an empty table
                    // just means there is no section yet.
                    if (dataset.Tables[0].Rows.Count > 0)
                    {
                        iSId = Convert.ToInt32(dataset.Tables[0].Rows[0]["iSId"]);
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] SaveVoucherMapping : GetData - " + sResult);
                    strError = sResult;
                    return -1;
                }

                if (iSId > 0)
                {
                    sOpMode = "update";
                }
                else
                {
                    sOpMode = "insert";
                    iSId = objBLGen.get_max_id(iCompanyId, "iSId", "cGST_Sections_" + iYearId.ToString());
                }
                // Booleans are sent as their ToString text, True or False, inside quotes.
                // iNatureOfDocument and the flags are written on both insert and update.
                sSQL = "EXEC pGST_Sections_" + iYearId.ToString() + " @sOperation='" + sOpMode + "', @iSId=" + iSId.ToString() + ",@sRetrunName='" + returnType + "',@sSectionName ='" + (sBtype ?? "").Replace("'", "''")
                    + "',@iNatureOfDocument = " + iNatureOfDocument.ToString() + ", @iVoucherType =" + iVoucherType.ToString() + ", @bBTypeselection='" + bBTypeselection.ToString() + "', @bCreateExtrafieldsIndiffTab='" + bCreateExtrafieldsIndiffTab.ToString()
                    +"', @bEWaybill='"+bEWaybill.ToString()+"',@bValidateGSTIN='"+ bValidateGSTIN.ToString()+"',@sErrorMsg=''";


                iResult = objBLReg.GetExecute(sSQL, ref sResult, iCompanyId);
                if (iResult <= 0)
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] SaveVoucherMapping : GetExecute - " + sResult);
                    strError = sResult;
                    return -1;
                }

                // This runs after the section is saved and sets bBTypeselection on every section
                // row of the voucher type, not just this one.
                if (UpdateBusinessTypeFrom(iCompanyId, bBTypeselection,iVoucherType,ref sResult) == -1)
                {
                    strError = sResult;
                    return -1;
                }

                // Only the four parameter names crt, srt, irt and csrt are kept; other entries in
                // the caller's list are dropped before the account rows are written.
                lstGFAccts = lstGFAccts.Where(x => x.sParameterName == "crt" || x.sParameterName == "srt" || x.sParameterName == "irt" || x.sParameterName == "csrt").ToList();
                // All account rows of the section are removed before the loop re-adds them. A
                // failed delete is only logged, and the loop still runs.
                sSQL = "delete from cGST_SectionAccountdetails_" + iYearId.ToString() + " where iSId = " + iSId.ToString();
                int iExecute = objBLReg.GetExecute(sSQL, ref sResult, iCompanyId);
                if (!string.IsNullOrEmpty(sResult))
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] SaveVoucherMapping : GetExecute_Delete - " + sResult);
                }
                // Each filtered entry is written with its debit and credit account ids under the
                // current section id.
                for (int i = 0; i < lstGFAccts.Count; i++)
                {
                    sParameterName = lstGFAccts[i].sParameterName;
                    iDrAccount = lstGFAccts[i].iDrAccount;
                    iCrAccount = lstGFAccts[i].iCrAccount;

                    sSQL = "select * from cGST_SectionAccountdetails_" + iYearId.ToString() + " where iSId=" + iSId.ToString() + " and sParameterName='" + (sParameterName ?? "").Replace("'", "''") + "'";
                    dataset = objBLReg.GetData(sSQL, ref sResult, iCompanyId);
                    if (dataset != null)
                    {
                        // The choice between update and insert comes from whether the select above
                        // found a row, not from the iSAId the caller passed.
                        if (dataset.Tables[0].Rows.Count > 0)
                        {
                            sOpMode = "update";
                            iSAId = Convert.ToInt32(dataset.Tables[0].Rows[0]["iSAId"]);
                        }
                        else
                        {
                            sOpMode = "insert";
                            iSAId = objBLGen.get_max_id(iCompanyId, "iSAId", "cGST_SectionAccountdetails_" + iYearId.ToString());
                        }
                        sSQL = "EXEC pGST_SectionAccountdetails_" + iYearId.ToString() + " @sOperation='" + sOpMode + "', @iSAId= " + iSAId.ToString() + ",@iSId= " + iSId.ToString()
                         + ",@sParameterName= '" + (sParameterName ?? "").Replace("'", "''") + "',@iDrAccount= '" + iDrAccount.ToString() + "', @iCrAccount= '" + iCrAccount.ToString() + "', @sErrorMsg=''";

                        iResult = objBLReg.GetExecute(sSQL, ref sResult, iCompanyId);
                        
                    }
                    else
                    {
                        FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] SaveVoucherMapping : GetData1 - " + sResult);
                    }
                    // Any failed account write stops the loop and returns -1; rows already written
                    // for earlier entries stay in place.
                    if (iResult <= 0)
                    {
                        FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] SaveVoucherMapping : GetExecute1 - " + sResult);
                        strError = sResult;
                        return -1;
                    }
                }

                // On success the caller gets the section id rather than the last execute result,
                // e.g. 12 for a section saved with iSId 12.
                iResult = iSId;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] SaveVoucherMapping : " + ex.Message);
                strError = ex.Message;
                return -1;
            }
            return iResult;
        }

        #endregion

        #region Register voucher details

        /// <summary>
        /// Sets bBTypeselection on all cGST_Sections rows with the given voucher type. The
        /// GetExecute result is stored, but the method returns 1 on every path that does not throw
        /// and -1 only when an exception is caught.
        /// </summary>
        public int UpdateBusinessTypeFrom(int iCompId, bool bBTypeselection, int iVoucherType, ref string strError)
        {
            int iResult = 0;
            try
            {
                string strOutput = string.Empty;
                string sSQL = "update cGST_Sections_" + GetiYearID.iYearID.ToString() + " set bBTypeselection='" + bBTypeselection.ToString() + "' where iVoucherType=" + iVoucherType.ToString();
                iResult = objBLReg.GetExecute(sSQL, ref strOutput, iCompId);

            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] UpdateBusinessTypeFrom : " + ex.Message);
                strError = ex.Message;
                return -1;
            }
            return 1;
        }

        /// <summary>
        /// Reads the e-commerce settings row for a company and year from cGST_Preferences into an
        /// IDNameTag. Id holds bEcom_etin as an int, Name holds iEComOperatorAsASeparateMaster as
        /// text and Tag holds sEtinAsExtraField. A missing row gives a new IDNameTag whose fields
        /// keep their default values, and a failed query or exception gives null.
        /// </summary>
        public IDNameTag GetEtin(int iCompanyId, int iYearId, ref string strError)
        {
            IDNameTag data = new IDNameTag();
            try
            {
                string sOutput = string.Empty;

                string sSQL = "SELECT bEcom_etin, iEComOperatorAsASeparateMaster, sEtinAsExtraField FROM cGST_Preferences  where iCompanyId=" + iCompanyId.ToString() + " and iYearId=" + iYearId.ToString();
                DataSet ds = objBLReg.GetData(sSQL, ref sOutput, iCompanyId);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        data.Id = Convert.ToInt32(ds.Tables[0].Rows[0]["bEcom_etin"]);
                        data.Name = Convert.ToString(ds.Tables[0].Rows[0]["iEComOperatorAsASeparateMaster"]);
                        data.Tag = Convert.ToString(ds.Tables[0].Rows[0]["sEtinAsExtraField"]);
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetEtin : GetData - " + sOutput);
                    strError = sOutput;
                    return null;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetEtin : " + ex.Message);
                strError = ex.Message;
                return null;
            }
            return data;
        }

        /// <summary>
        /// Returns the label for iNatureOfDocument for the given voucher type, or an empty string
        /// when no entry in the chosen list has that ID or on error.
        /// </summary>
        public string GetNatureOfDocument(int iVoucherType,string sBType, int iNatureOfDocument, ref string sErrMsg)
        {
            string strReturnVal = string.Empty;
            try
            {
                int iType = 0;
                string sResult = string.Empty;
                iType = GetNatureOfDocumentType(iVoucherType, ref sResult);
                // Any classification other than 1 is replaced. Nature 4 selects list 6, which only
                // holds Inward-ISD, and anything else selects list 2. For example, a delivery-note
                // voucher (type 5) with nature 1 uses list 2 and gets "Inward Supply".
                if (iType != 1)
                {
                    if (iNatureOfDocument == 4)
                    {
                        iType = 6;
                    }
                    else
                    {
                        iType = 2;
                    }
                }

                if (iType > 0)
                {
                    List<IdNamePair> lstNatureOfDoc = GetNatureOfDocumentListByType(iType, ref sResult);
                    if (lstNatureOfDoc != null)
                    {
                        if (lstNatureOfDoc.Count > 0)
                        {
                            // FirstOrDefault yields null when no ID matches, so the coalesce keeps
                            // the result an empty string; e.g. nature 3 against list 2 returns "".
                            strReturnVal = lstNatureOfDoc.Where(x => x.ID == iNatureOfDocument).Select(x => x.Name).FirstOrDefault() ?? string.Empty;  
                        }
                    }
                    else
                    {
                        FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] GetNatureOfDocument: GetNatureOfDocumentListByType - " + sResult);
                        return string.Empty;
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(sResult))
                    {
                        FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetNatureOfDocument : GetNatureOfDocumentType - " + sResult);
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetNatureOfDocument : " + ex.Message);
                sErrMsg = ex.Message;
            }
            return strReturnVal;
        }

        /// <summary>
        /// Classifies a voucher type: 1 for the first set of base types, 2 for the second, 5 for
        /// base type 768, and 0 when none match or a lookup returns null.
        /// </summary>
        public int GetNatureOfDocumentType(int iVoucherType, ref string sErrMsg)
        {
            int iNatureOfDocType = 0;
            try
            {
                List<IdNamePair> ListNatureOfDoc = new List<IdNamePair>();
                string sResult = string.Empty;

                List<IdNamePair> InwardVtyps = objBLGen.GetVTypesByBaseVType("3328,5632,7424,6144,6912", ref sResult, 0);
                if (InwardVtyps == null)
                {
                    return 0;
                }
                List<IdNamePair> OutwardVtyps = objBLGen.GetVTypesByBaseVType("2560,1280,768,2304,8192,7936", ref sResult, 0);
                if (OutwardVtyps == null)
                {
                    return 0;
                }
                List<IdNamePair> DeliveryNoteVtyps = objBLGen.GetVTypesByBaseVType("768", ref sResult, 0);
                if (OutwardVtyps == null)
                {
                    return 0;
                }

                // The checks run in order and later matches overwrite earlier ones. A voucher of
                // base type 768 is in both the second set and the delivery-note set, so it ends as
                // 5, not 2.
                if (InwardVtyps.Where(x => x.ID == iVoucherType).Count() > 0)
                    iNatureOfDocType = 1;
                if (OutwardVtyps.Where(x => x.ID == iVoucherType).Count() > 0)
                    iNatureOfDocType = 2;
                if (DeliveryNoteVtyps.Where(x => x.ID == iVoucherType).Count() > 0)
                    iNatureOfDocType = 5;

            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetNatureOfDocumentType : " + ex.Message);
                sErrMsg = ex.Message;
                return 0;
            }
            return iNatureOfDocType;
        }

        /// <summary>
        /// Builds a fixed id and label list for a classification type. Types 1 to 5 start with an
        /// ID 0 entry with an empty label, so a nature of 0 maps to an empty string. Type 6 holds
        /// only ID 4, and any other type gives an empty list.
        /// </summary>
        public List<IdNamePair> GetNatureOfDocumentListByType(int iType, ref string sErrMsg)
        {
            try
            {
                List<IdNamePair> ListNatureOfDoc = new List<IdNamePair>();
                switch (iType)
                {
                    case 1:
                        ListNatureOfDoc.Add(new IdNamePair { ID = 0, Name = "" });
                        ListNatureOfDoc.Add(new IdNamePair { ID = 1, Name= "Outward Supply" });
                        ListNatureOfDoc.Add(new IdNamePair { ID = 2, Name= "None" });
                        ListNatureOfDoc.Add(new IdNamePair { ID = 3, Name= "Delivery Notes" });
                        break;
                    case 2:
                        ListNatureOfDoc.Add(new IdNamePair { ID = 0, Name = "" });
                        ListNatureOfDoc.Add(new IdNamePair { ID = 1, Name= "Inward Supply" });
                        ListNatureOfDoc.Add(new IdNamePair { ID = 2, Name = "None" });
                        break;
                    case 3:
                        ListNatureOfDoc.Add(new IdNamePair { ID = 0, Name = "" });
                        ListNatureOfDoc.Add(new IdNamePair { ID = 1, Name = "Credit Note" });
                        ListNatureOfDoc.Add(new IdNamePair { ID = 2, Name = "None" });
                        break;
                    case 4:
                        ListNatureOfDoc.Add(new IdNamePair { ID = 0, Name = "" });
                        ListNatureOfDoc.Add(new IdNamePair { ID = 1, Name = "Debit Note" });
                        ListNatureOfDoc.Add(new IdNamePair { ID = 2, Name = "None" });
                        break;
                    case 5:
                        ListNatureOfDoc.Add(new IdNamePair { ID = 0, Name = "" });
                        // In type 5, ID 4 comes before ID 1; lookups go by ID, so this order
                        // matters only to a caller that uses the list in the order given.
                        ListNatureOfDoc.Add(new IdNamePair { ID = 4, Name = "Inward-ISD" });
                        ListNatureOfDoc.Add(new IdNamePair { ID = 1, Name = "Inward Supply" });
                        ListNatureOfDoc.Add(new IdNamePair { ID = 2, Name = "None" });
                        break;
                    case 6:
                        ListNatureOfDoc.Add(new IdNamePair { ID = 4, Name = "Inward-ISD" });
                        break;
                    default:
                        ListNatureOfDoc = new List<IdNamePair>();
                        break;
                }
                return ListNatureOfDoc;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetNatureOfDocumentType : " + ex.Message);
                sErrMsg = ex.Message;
                // Null, not an empty list, signals failure; GetNatureOfDocument tests for null to
                // tell the two apart.
                return null;
            }
        }
        #endregion
    }
}
