/*
 * Builds custom voucher field definitions and saves them through a transaction-settings layer,
 * choosing an in-process VoucherWiz call when running inside an ASP.NET application domain and
 * Connection.CallServeRequest otherwise. The list-driven entry points and the two single-field
 * creators pass each ClsVoucherFieldsCreation to SaveVoucherFields (plain fields) or
 * SaveVoucherScreenFields (calculated screen fields). These two save methods copy the item onto a
 * VWVoucherFields object and hand back the new field id through a ref parameter, or -1 on failure.
 * BTypeFieldCreation and eTINVoucherFieldCreation first ask objBLGen.CheckVoucherHdrBodyFlds
 * whether the header field exists and queue a field only when that check returns false. Each
 * method catches its exceptions and writes them to Focus8GSTBL.log, so callers see failure only
 * through return values, ref ids or strError.
 */
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using Focus.Conn;
using System;
using System.Collections.Generic;
using System.Web;

namespace DradeVel.BL
{
    public partial class BLPreferences
    {

        /// <summary>
        /// Saves every plain field, then every screen field, in list order; a null or empty list is
        /// skipped. The ids and bool results from the save calls are not kept, so a failed save
        /// shows only in the log.
        /// </summary>
        private void Focus8FieldCreation(string sGroup, List<ClsVoucherFieldsCreation> lstVoucherFlds, List<ClsVoucherFieldsCreation> lstVoucherScreenFlds = null)
        {
            try
            {
                if (lstVoucherFlds != null)
                {
                    if (lstVoucherFlds.Count > 0)
                    {
                        for (int i = 0; i < lstVoucherFlds.Count; i++)
                        {
                            // Reset for each item because SaveVoucherFields writes the new id, or
                            // -1, into it.
                            int iFieldId = 0;
                            ClsVoucherFieldsCreation objVoucherFlds = lstVoucherFlds[i];

                            SaveVoucherFields(objVoucherFlds, sGroup, ref iFieldId);
                        }
                    }
                }

                if (lstVoucherScreenFlds != null)
                {
                    if (lstVoucherScreenFlds.Count > 0)
                    {
                        for (int i = 0; i < lstVoucherScreenFlds.Count; i++)
                        {
                            int iFieldId = 0;
                            ClsVoucherFieldsCreation objVoucherScrFlds = lstVoucherScreenFlds[i];
                            SaveVoucherScreenFields(objVoucherScrFlds, ref iFieldId);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] Focus8FieldCreation : " + ex.Message);
            }
        }

        /// <summary>
        /// Runs the same two passes as Focus8FieldCreation but returns the id of the last plain
        /// field saved. For example, saves that yield 101, 102 and 103 return 103, and a failing
        /// last save returns -1. Screen-field ids are not reported. Returns 0 when lstVoucherFlds
        /// is null or empty.
        /// </summary>
        public int FieldCreation_MenuPreference(string sGroup, List<ClsVoucherFieldsCreation> lstVoucherFlds, List<ClsVoucherFieldsCreation> lstVoucherScreenFlds)
        {
            int iFieldId = 0;
            try
            {
                if (lstVoucherFlds != null)
                {
                    if (lstVoucherFlds.Count > 0)
                    {
                        for (int i = 0; i < lstVoucherFlds.Count; i++)
                        {
                            int iSavedFieldId = 0;
                            ClsVoucherFieldsCreation objVoucherFlds = lstVoucherFlds[i];

                            SaveVoucherFields(objVoucherFlds, sGroup, ref iSavedFieldId);
                            // Overwritten on every pass, so only the last item's id survives.
                            iFieldId = iSavedFieldId;
                        }
                    }
                }

                if (lstVoucherScreenFlds != null)
                {
                    if (lstVoucherScreenFlds.Count > 0)
                    {
                        for (int i = 0; i < lstVoucherScreenFlds.Count; i++)
                        {
                            int iSavedFieldId = 0;
                            ClsVoucherFieldsCreation objVoucherScrFlds = lstVoucherScreenFlds[i];
                            SaveVoucherScreenFields(objVoucherScrFlds, ref iSavedFieldId);
                        }
                    }
                }

                return iFieldId;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] Focus8FieldCreation : " + ex.Message);
                return iFieldId;
            }
        }

        /// <summary>
        /// Maps one ClsVoucherFieldsCreation onto a VWVoucherFields and saves it. On success it
        /// returns true with the new id in FieldId. A null service result or any exception logs the
        /// error, sets FieldId to -1 and returns false.
        /// </summary>
        public bool SaveVoucherFields(ClsVoucherFieldsCreation objVoucherFlds, string sGroup, ref int FieldId)
        {
            try
            {
                Focus.TranSettings.DataStructs.VWVoucherFields objVWVoucherFlds = new Focus.TranSettings.DataStructs.VWVoucherFields();
                                
                // The item's own group name takes precedence. sGroup is used only when the item
                // has none, and if both are null or empty the group is left at the VWVoucherFields
                // default.
                if (string.IsNullOrEmpty(objVoucherFlds.sGroupName))
                {
                    if (!string.IsNullOrEmpty(sGroup))
                    {
                        objVWVoucherFlds.sGroupName = sGroup;
                    }
                }
                else
                {
                    objVWVoucherFlds.sGroupName = objVoucherFlds.sGroupName;
                }

                objVWVoucherFlds.sCaption = objVoucherFlds.sCaption;
                objVWVoucherFlds.sFieldName = objVoucherFlds.sFieldName;
                // In the default unchecked context these byte casts keep only the low 8 bits, so
                // 300 would become 44.
                objVWVoucherFlds.iDataTypeId = (byte)objVoucherFlds.iDataTypeId;
                objVWVoucherFlds.sColumnToType = objVoucherFlds.sColumnToType;
                objVWVoucherFlds.bBody = objVoucherFlds.bBody;
                objVWVoucherFlds.iMaxSize = objVoucherFlds.iMaxSize;
                objVWVoucherFlds.sDefaultValue = objVoucherFlds.sDefaultValue;
                objVWVoucherFlds.iNoDecimal = (byte)objVoucherFlds.iNoDecimal;
                objVWVoucherFlds.bReadOnly = objVoucherFlds.bReadOnly;
                objVWVoucherFlds.bHidden = objVoucherFlds.bHidden;
                objVWVoucherFlds.bMandatory = objVoucherFlds.bMandatory;
                objVWVoucherFlds.iMasterTypeId = objVoucherFlds.iMasterTypeId;
                // Always 0 here, whatever FormulaBehaviour the caller set on the input object.
                objVWVoucherFlds.FormulaBehaviour = 0;
                objVWVoucherFlds.iMasterLink = objVoucherFlds.iMasterLink;
                objVWVoucherFlds.sMandatoryFields = objVoucherFlds.sMandatoryFields;
                objVWVoucherFlds.sExternalDisplayMember = objVoucherFlds.sExternalDisplayMember;
                objVWVoucherFlds.sExternalTableName = objVoucherFlds.sExternalTableName;
                objVWVoucherFlds.sExternalValueMember = objVoucherFlds.sExternalValueMember;
                objVWVoucherFlds.bExternalModuleAttached = objVoucherFlds.bExternalModuleAttached;
                objVWVoucherFlds.iVoucherType = objVoucherFlds.iVoucherType;

                // The three layout values are copied only together, and only when all are
                // positive. For example, behaviour 1, col span 2 and row span 0 copies none of
                // them.
                if (objVoucherFlds.iBehaviour > 0 && objVoucherFlds.iColSpan > 0 && objVoucherFlds.iRowSpan > 0)
                {
                    objVWVoucherFlds.iBehaviour = objVoucherFlds.iBehaviour;
                    objVWVoucherFlds.iColSpan = objVoucherFlds.iColSpan;
                    objVWVoucherFlds.iRowSpan = objVoucherFlds.iRowSpan;
                }

                // A non-null AppDomainAppId means the code runs in an ASP.NET application domain.
                // The direct path then needs HttpContext.Current and reads the company id from
                // session. A missing "CompanyId" entry converts to 0.
                if (HttpRuntime.AppDomainAppId != null)
                {
                    Focus.TranSettings.BL.VoucherWiz objWiz = new Focus.TranSettings.BL.VoucherWiz();
                    int iOutput = objWiz.SaveVoucherFields(objVWVoucherFlds, Convert.ToInt32(HttpContext.Current.Session["CompanyId"]));
                    // The direct path reports success for any id VoucherWiz returns.
                    FieldId = iOutput; return true;
                }
                else
                {
                    Output objTrnOutput = Connection.CallServeRequest(ServiceType.TranSettings, new object[] { TransMethods.SaveVoucherFields, objVWVoucherFlds, true });
                    if (objTrnOutput.ReturnData != null)
                    {
                        // ReturnData is unboxed as int. Any other type throws
                        // InvalidCastException, which the catch below turns into -1 and false.
                        FieldId = (int)objTrnOutput.ReturnData;
                        return true;
                    }
                    else
                    {
                        FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] SaveVoucherFields : CallServeRequest - " + objTrnOutput.Message); FieldId = -1; return false;
                    }
                }
                
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] SaveVoucherFields : " + ex.Message); FieldId = -1; return false;
            }
        }

        /// <summary>
        /// Builds a calculated screen field with fixed settings: double data type, 2 decimals,
        /// position 3, map creation on and no stock impact. Coded option ids are mapped onto flags
        /// and formula settings. It returns the same way as SaveVoucherFields.
        /// </summary>
        public bool SaveVoucherScreenFields(ClsVoucherFieldsCreation objVoucherScrFlds, ref int FieldId)
        {
            try
            {
                Focus.TranSettings.DataStructs.VWVoucherFields objVoucherFlds = new Focus.TranSettings.DataStructs.VWVoucherFields();

                objVoucherFlds.sCaption = objVoucherScrFlds.sCaption;
                objVoucherFlds.sDefaultValue = objVoucherScrFlds.sDefaultValue;

                // At most one flag is set. Ids 3 and 5 both hide the field, and ids outside 1 to 5
                // leave all four flags at their defaults.
                if (objVoucherScrFlds.iFieldTypeID == 1) objVoucherFlds.bDefault = true;                 // Default
                else if (objVoucherScrFlds.iFieldTypeID == 2) objVoucherFlds.bReadOnly = true;           // Readonly
                else if (objVoucherScrFlds.iFieldTypeID == 3 || objVoucherScrFlds.iFieldTypeID == 5) objVoucherFlds.bHidden = true;  // Hidden & Output Parameters
                else if (objVoucherScrFlds.iFieldTypeID == 4) objVoucherFlds.bMandatory = true;          // Mandatory

                // Ids 1 and 4 both give 0, and ids 5 and 6 both give 3, but only 5 copies
                // sFormula. Any other id leaves FormulaBehaviour at its default.
                if (objVoucherScrFlds.iOutputCalculationId == 1) objVoucherFlds.FormulaBehaviour = 0;   // Header
                else if (objVoucherScrFlds.iOutputCalculationId == 2) objVoucherFlds.FormulaBehaviour = 1;  // Footer
                else if (objVoucherScrFlds.iOutputCalculationId == 3) objVoucherFlds.FormulaBehaviour = 2;  // Item
                else if (objVoucherScrFlds.iOutputCalculationId == 4) objVoucherFlds.FormulaBehaviour = 0;  // ToDefine
                else if (objVoucherScrFlds.iOutputCalculationId == 5)
                {
                    objVoucherFlds.FormulaBehaviour = 3;  // CreateFormula
                    objVoucherFlds.sFormula = objVoucherScrFlds.sFormula;
                }
                else if (objVoucherScrFlds.iOutputCalculationId == 6) objVoucherFlds.FormulaBehaviour = 3;  // CreateMap

                // Each id maps to one less than itself: 1 gives 0, 2 gives 1 and 3 gives 2. Other
                // ids leave iAddToNet at its default.
                if (objVoucherScrFlds.iEffectOnNetId == 1) objVoucherFlds.iAddToNet = 0;            // Add
                else if (objVoucherScrFlds.iEffectOnNetId == 2) objVoucherFlds.iAddToNet = 1;       // Subtract
                else if (objVoucherScrFlds.iEffectOnNetId == 3) { objVoucherFlds.iAddToNet = 2; }   // No Impact

                objVoucherFlds.iAddToStock = 2; // No Impact
                objVoucherFlds.iDataTypeId = 6; // Double

                objVoucherFlds.bCreateMap = true; // should be true always
                objVoucherFlds.iNoDecimal = 2;
                objVoucherFlds.iPosition = 3;
                
                // Either positive account id turns on posting, and both sides may be set. A zero
                // or negative id leaves that side unset.
                if (objVoucherScrFlds.iDrAccount > 0)
                {
                    objVoucherFlds.bPostToAccount = true;
                    objVoucherFlds.iDebitAccount = objVoucherScrFlds.iDrAccount;
                }

                if (objVoucherScrFlds.iCrAccount > 0)
                {
                    objVoucherFlds.bPostToAccount = true;
                    objVoucherFlds.iCreditAccount = objVoucherScrFlds.iCrAccount;
                }

                // Values other than 1 or 2 leave bBody at its default.
                if (objVoucherScrFlds.iFieldBodyorFooter == 1) objVoucherFlds.bBody = true;
                if (objVoucherScrFlds.iFieldBodyorFooter == 2) objVoucherFlds.bBody = false;

                objVoucherFlds.iVoucherType = objVoucherScrFlds.iVoucherType;

                if (HttpRuntime.AppDomainAppId != null)
                {
                    Focus.TranSettings.BL.VoucherWiz objWiz = new Focus.TranSettings.BL.VoucherWiz();
                    // FieldId is cleared before being passed by ref, then replaced by the return
                    // value, so anything VoucherWiz writes through the ref is discarded.
                    FieldId = 0;
                    int iOutput = objWiz.SaveVoucherScreenFields(objVoucherFlds, ref FieldId, Convert.ToInt32(HttpContext.Current.Session["CompanyId"]));
                    FieldId = iOutput; return true;
                }
                else
                {
                    Output objTrnOutput = Connection.CallServeRequest(ServiceType.TranSettings, new object[] { TransMethods.SaveVoucherScreenFields, objVoucherFlds, true });
                    if (objTrnOutput.ReturnData != null)
                    {
                        FieldId = (int)objTrnOutput.ReturnData;
                        return true;
                    }
                    else
                    {
                        FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] SaveVoucherScreenFields : CallServeRequest - " + objTrnOutput.Message); FieldId = -1; return false;
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] SaveVoucherScreenFields : " + ex.Message); FieldId = -1; return false;
            }
        }

        /// <summary>
        /// Reads the field definitions of a voucher type. The direct path passes iCompanyId to
        /// GetDocFields, while the service path sends only the voucher type. An exception logs,
        /// puts the message in strError and returns null. strError is left untouched on success.
        /// </summary>
        public Focus.TranSettings.DataStructs.VWVoucherFields[] GetVoucherFields(int iCompanyId, int iVoucherType, ref string strError)
        {
            try
            {
                Focus.TranSettings.BL.VoucherWiz objBlWiz = new Focus.TranSettings.BL.VoucherWiz();

                if (HttpRuntime.AppDomainAppId != null)
                {
                    return objBlWiz.GetDocFields(iVoucherType, iCompanyId, 1, 0);
                }
                else
                {
                    Focus.TranSettings.DataStructs.VWVoucherFields[] arrVoucherFields = null;
                    // A null ReturnData casts to a null array. A value of another type throws
                    // InvalidCastException, which is caught below.
                    Output trnOutput = Connection.CallServeRequest(ServiceType.TranSettings, new object[] { Focus.Common.DataStructs.TransMethods.GetVoucherFields, iVoucherType });
                    arrVoucherFields = (Focus.TranSettings.DataStructs.VWVoucherFields[])trnOutput.ReturnData;
                    return arrVoucherFields;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetVoucherFields : " + ex.Message);
                strError = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Ensures a "BusinessTypes" header field exists on the voucher type, queuing it only when
        /// the existence check returns false. Returns true even when the save fails, because
        /// SaveVoucherFields reports its own errors. Returns false only when an exception reaches
        /// this method's catch.
        /// </summary>
        public bool BTypeFieldCreation(int iCompId, int iVType, bool bGroup, ref string strError)
        {
            try
            {
                string strSql = string.Empty;
                string strGroup = string.Empty;

                List<ClsVoucherFieldsCreation> lstVoucherFlds = new List<ClsVoucherFieldsCreation>();

                // With bGroup false the group stays empty, and since the queued item has no group
                // name either, SaveVoucherFields leaves the group unset.
                if (bGroup)
                    strGroup = "GST";

                // strSql is filled through the ref parameter but is not used in this method.
                if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVType, "BTypes", 1, ref strSql))   // 1 - Header
                {
                    // The default value string lists value and label pairs for B2B, B2C, EXP and
                    // IMP over a 4-byte int column. The FormulaBehaviour set here is replaced with
                    // 0 by SaveVoucherFields.
                    lstVoucherFlds.Add(new ClsVoucherFieldsCreation { sCaption = "Business Types", sFieldName = "BusinessTypes", iVoucherType = iVType, iDataTypeId = 9, iDisplayControlId = 2, bBody = false, sColumnToType = "int", iMaxSize = 4, bReadOnly = false, bHidden = false, sDefaultValue = "0,B2B,1,B2C,2,EXP,3,IMP", FormulaBehaviour = 0 });
                }


                // The list holds at most one item, so this loop runs once or not at all.
                if (lstVoucherFlds.Count > 0)
                {
                    for (int i = 0; i < lstVoucherFlds.Count; i++)
                    {
                        int iFieldId = 0;
                        ClsVoucherFieldsCreation objVoucherFlds = lstVoucherFlds[i];

                        SaveVoucherFields(objVoucherFlds, strGroup, ref iFieldId);
                    }
                }

                return true;
            }
            catch (Exception ex)
            { FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] BTypeStatusFieldsCreation : " + ex.Message); strError = ex.Message; return false; }
        }

        /// <summary>
        /// Ensures a free-text header field exists on the voucher type. Its caption is seTIN as
        /// given, and its field name is seTIN stripped of certain punctuation. A null seTIN throws
        /// on Replace, which the catch turns into false with the message in strError.
        /// </summary>
        public bool eTINVoucherFieldCreation(int iCompId, int iVType, bool bGroup, string seTIN, ref string strError)
        {
            try
            {
                string strSql = string.Empty;

                string strGroup = string.Empty;
                if (bGroup)
                    strGroup = "GST";

                List<ClsVoucherFieldsCreation> lstVoucherFlds = new List<ClsVoucherFieldsCreation>();

                // Only the seven characters comma, dot, slash, space, hyphen and both parentheses
                // are removed. For example, "e-TIN (No.)" becomes "eTINNo", while characters such
                // as "_" or "&" are kept.
                string seTINGST = seTIN.Replace(",", string.Empty).Replace(".", string.Empty).Replace("/", string.Empty).Replace(" ", string.Empty).Replace("-", string.Empty).Replace("(", string.Empty).Replace(")", string.Empty);
                if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVType, seTINGST, 1, ref strSql))   // 1 - Header
                {
                    // Stored as nvarchar(60), with iMaxSize set to the same 60 characters.
                    lstVoucherFlds.Add(new ClsVoucherFieldsCreation { sCaption = seTIN, sFieldName = seTINGST, iVoucherType = iVType, iDataTypeId = 0, iDisplayControlId = 0, bBody = false, sColumnToType = "nvarchar(60)", iMaxSize = 60, bReadOnly = false, bHidden = false, sDefaultValue = "", FormulaBehaviour = 0 });
                }

                if (lstVoucherFlds.Count > 0)
                {
                    for (int i = 0; i < lstVoucherFlds.Count; i++)
                    {
                        int iFieldId = 0;
                        ClsVoucherFieldsCreation objVoucherFlds = lstVoucherFlds[i];

                        SaveVoucherFields(objVoucherFlds, strGroup, ref iFieldId);
                    }
                }

                return true;
            }
            catch (Exception ex)
            { FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] eTINVoucherFieldCreation : " + ex.Message); strError = ex.Message; return false; }
        }
    }
}
