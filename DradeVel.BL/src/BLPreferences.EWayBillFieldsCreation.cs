/*
 * Adds E-Way Bill support to a company's setup. It creates header fields on a voucher type,
 * records how those fields map into the GST section details of each section tied to that voucher
 * type, and adds two combo fields to a master type's GST tab. Voucher fields are collected into a
 * list and created in one Focus8FieldCreation call; a second group of read-only fields is added
 * only when the company's E-Way Bill settings have iSendMsgType 2. The mapping step passes
 * GSTFieldsMapping entries to SaveEWaybillFields, which inserts or updates each one through a
 * year-specific stored procedure, with values quoted by EscapeSqlLiteral. Public methods report
 * failure through a bool or int result plus a ref error string, logging exceptions rather than
 * throwing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;

namespace DradeVel.BL
{
    public partial class BLPreferences
    {
        /// <summary>
        /// Runs in two phases: it queues and creates the missing E-Way Bill header fields for
        /// voucher type iVType, then saves one field mapping per E-Way Bill field for every section
        /// linked to that voucher type. It returns false only when the E-Way Bill settings cannot
        /// be loaded or an exception is thrown. A failed mapping save is logged, and the method
        /// still returns true.
        /// </summary>
        public bool EWayBillVoucherFieldsCreation(int iCompanyId, int iVType, string sBusinessType, ref string strError)
        {
            try
            {
                // sError collects messages from the field checks and GetEWayBill, while strError
                // carries the caller-visible message; each check call overwrites sError.
                string sError = string.Empty;
                string sErrmsg = string.Empty;
                List<ClsVoucherFieldsCreation> lstVoucherFields = new List<ClsVoucherFieldsCreation>();
                int iYearId = FConvert.GetYearId(iCompanyId);
                #region VoucherAddIn_EWayBILL
                // Each field is queued only when CheckVoucherHdrBodyFlds returns false. Repeated
                // calls therefore skip fields the check already reports, and the list may be empty
                // when every field is reported.
                if (objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "eTransType", 1, ref sError) == false)
                {
                    // For combo fields, sDefaultValue alternates value and caption. Here 0 is
                    // "NA", 1 is "OSUP–Outward Supply" and so on up to 16. GetETransTypeDesc maps
                    // the same numbers back to caption text, so the two lists must stay in step.
                    lstVoucherFields.Add(new ClsVoucherFieldsCreation()
                    {
                        sGroupName = "E-Way Bill",
                        sCaption = "eTrans Type",
                        sFieldName = "eTransType",
                        iVoucherType = iVType,
                        iDataTypeId = (int)Focus.Common.DataStructs.HBExcelDataType.EComboBox,
                        iDisplayControlId = 2,
                        bBody = false,
                        sColumnToType = "int",
                        iMaxSize = 4,
                        bReadOnly = false,
                        bHidden = false,
                        sDefaultValue = "0,NA,1,OSUP–Outward Supply,2,OEXP–Outward Export,3,OJOB–Outward Job Work,4,OSCD–Outward SKD/CKD,5,ORNK–Outward Recipient Not Known,6,OFOU-Outward For Own Use,7,OEOF-Outward Exhibitions & Fairs,8,OLNS-Outward Line Sales,9,OOTH-Outward Others,10,ISUP-Inward Supply,11,IIMP-Inward Import,12,ISCD-Inward SKD/CKD,13,IJWR-Inward Job Work Returns,14,ISLR-Inward Sales Returns,15,IEOF-Inward Exhibitions & Fairs,16,IOTH-Inward Others",
                        FormulaBehaviour = 0
                    });
                }

                // Trans Mode uses the same value,caption pair format, with values 0 to 6 stored in
                // an int column.
                if (objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "TransMode", 1, ref sError) == false)
                {
                    lstVoucherFields.Add(new ClsVoucherFieldsCreation()
                    {
                        sGroupName = "E-Way Bill",
                        sCaption = "Trans Mode",
                        sFieldName = "TransMode",
                        iVoucherType = iVType,
                        iDataTypeId = (int)Focus.Common.DataStructs.HBExcelDataType.EComboBox,
                        iDisplayControlId = 2,
                        bBody = false,
                        sColumnToType = "int",
                        iMaxSize = 4,
                        bReadOnly = false,
                        bHidden = false,
                        sDefaultValue = "0,NA,1,Road-Regular,2,Rail,3,Air,4,Ship,5,Road-ODC,6,Ship-ODC",
                        FormulaBehaviour = 0
                    });
                }

                // Text fields get an nvarchar(60) column, while iMaxSize sets the smaller input
                // limit, here 20 characters.
                if (objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "VehicleNo", 1, ref sError) == false)
                {
                    lstVoucherFields.Add(new ClsVoucherFieldsCreation()
                    {
                        sGroupName = "E-Way Bill",
                        sCaption = "Vehicle No",
                        sFieldName = "VehicleNo",
                        iVoucherType = iVType,
                        iDataTypeId = (int)Focus.Common.DataStructs.HBExcelDataType.EText,
                        iDisplayControlId = 0,
                        bBody = false,
                        sColumnToType = "nvarchar(60)",
                        iMaxSize = 20,
                        bReadOnly = false,
                        bHidden = false,
                        FormulaBehaviour = 0
                    });
                }

                // Approx KM is a whole-number field stored as int, with an input size of 8.
                if (objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "ApproxKM", 1, ref sError) == false)
                {
                    lstVoucherFields.Add(new ClsVoucherFieldsCreation()
                    {
                        sGroupName = "E-Way Bill",
                        sCaption = "Approx KM",
                        sFieldName = "ApproxKM",
                        iVoucherType = iVType,
                        iDataTypeId = (int)Focus.Common.DataStructs.HBExcelDataType.EWholeNo,
                        iDisplayControlId = 0,
                        bBody = false,
                        sColumnToType = "int",
                        iMaxSize = 8,
                        bReadOnly = false,
                        bHidden = false,
                        FormulaBehaviour = 0
                    });
                }

                if (objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "EWaybillNo", 1, ref sError) == false)
                {
                    lstVoucherFields.Add(new ClsVoucherFieldsCreation()
                    {
                        sGroupName = "E-Way Bill",
                        sCaption = "E-Way bill No",
                        sFieldName = "EWaybillNo",
                        iVoucherType = iVType,
                        iDataTypeId = (int)Focus.Common.DataStructs.HBExcelDataType.EText,
                        iDisplayControlId = 0,
                        bBody = false,
                        sColumnToType = "nvarchar(60)",
                        iMaxSize = 50,
                        bReadOnly = false,
                        bHidden = false,
                        FormulaBehaviour = 0
                    });
                }

                if (objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "TransName", 1, ref sError) == false)
                {
                    lstVoucherFields.Add(new ClsVoucherFieldsCreation()
                    {
                        sGroupName = "E-Way Bill",
                        sCaption = "Trans Name",
                        sFieldName = "TransName",
                        iVoucherType = iVType,
                        iDataTypeId = (int)Focus.Common.DataStructs.HBExcelDataType.EText,
                        iDisplayControlId = 0,
                        bBody = false,
                        sColumnToType = "nvarchar(60)",
                        iMaxSize = 25,
                        bReadOnly = false,
                        bHidden = false,
                        FormulaBehaviour = 0
                    });
                }

                if (objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "TransId", 1, ref sError) == false)
                {
                    lstVoucherFields.Add(new ClsVoucherFieldsCreation()
                    {
                        sGroupName = "E-Way Bill",
                        sCaption = "Trans Id",
                        sFieldName = "TransId",
                        iVoucherType = iVType,
                        iDataTypeId = (int)Focus.Common.DataStructs.HBExcelDataType.EText,
                        iDisplayControlId = 0,
                        bBody = false,
                        sColumnToType = "nvarchar(60)",
                        iMaxSize = 15,
                        bReadOnly = false,
                        bHidden = false,
                        FormulaBehaviour = 0
                    });
                }

                if (objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "TransDocNo", 1, ref sError) == false)
                {
                    lstVoucherFields.Add(new ClsVoucherFieldsCreation()
                    {
                        sGroupName = "E-Way Bill",
                        sCaption = "Trans DocNo",
                        sFieldName = "TransDocNo",
                        iVoucherType = iVType,
                        iDataTypeId = (int)Focus.Common.DataStructs.HBExcelDataType.EText,
                        iDisplayControlId = 0,
                        bBody = false,
                        sColumnToType = "nvarchar(60)",
                        iMaxSize = 20,
                        bReadOnly = false,
                        bHidden = false,
                        FormulaBehaviour = 0
                    });
                }

                // Trans Date uses the date data type but an int column of size 4, so the date is
                // held in whatever integer form the field layer uses for dates.
                if (objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "TransDate", 1, ref sError) == false)
                {
                    lstVoucherFields.Add(new ClsVoucherFieldsCreation()
                    {
                        sGroupName = "E-Way Bill",
                        sCaption = "Trans Date",
                        sFieldName = "TransDate",
                        iVoucherType = iVType,
                        iDataTypeId = (int)Focus.Common.DataStructs.HBExcelDataType.EDate,
                        iDisplayControlId = 0,
                        bBody = false,
                        sColumnToType = "int",
                        iMaxSize = 4,
                        bReadOnly = false,
                        bHidden = false,
                        FormulaBehaviour = 0
                    });
                }

                // Supply Type has only two entries, 0 for Inward and 1 for Outward.
                if (objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "SupplyType", 1, ref sError) == false)
                {
                    lstVoucherFields.Add(new ClsVoucherFieldsCreation()
                    {
                        sGroupName = "E-Way Bill",
                        sCaption = "Supply Type",
                        sFieldName = "SupplyType",
                        iVoucherType = iVType,
                        iDataTypeId = (int)Focus.Common.DataStructs.HBExcelDataType.EComboBox,
                        iDisplayControlId = 2,
                        bBody = false,
                        sColumnToType = "int",
                        iMaxSize = 4,
                        bReadOnly = false,
                        bHidden = false,
                        sDefaultValue = "0,Inward,1,Outward",
                        FormulaBehaviour = 0
                    });
                }

                // Sub Type offers values 0 to 11 in the same value,caption pair format.
                if (objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "SubType", 1, ref sError) == false)
                {
                    lstVoucherFields.Add(new ClsVoucherFieldsCreation()
                    {
                        sGroupName = "E-Way Bill",
                        sCaption = "Sub Type",
                        sFieldName = "SubType",
                        iVoucherType = iVType,
                        iDataTypeId = (int)Focus.Common.DataStructs.HBExcelDataType.EComboBox,
                        iDisplayControlId = 2,
                        bBody = false,
                        sColumnToType = "int",
                        iMaxSize = 4,
                        bReadOnly = false,
                        bHidden = false,
                        sDefaultValue = "0,Supply,1,Import,2,Export,3,Job Work,4,For Own Use,5,Job work Returns,6,Sales Return,7,Others,8,SKD/CKD/Lots,9,Line Sales,10,Recipient  Not Known,11,Exhibition or Fairs",
                        FormulaBehaviour = 0
                    });
                }

                // Doc Type offers values 0 to 5 in the same value,caption pair format.
                if (objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "DocType", 1, ref sError) == false)
                {
                    lstVoucherFields.Add(new ClsVoucherFieldsCreation()
                    {
                        sGroupName = "E-Way Bill",
                        sCaption = "Doc Type",
                        sFieldName = "DocType",
                        iVoucherType = iVType,
                        iDataTypeId = (int)Focus.Common.DataStructs.HBExcelDataType.EComboBox,
                        iDisplayControlId = 2,
                        bBody = false,
                        sColumnToType = "int",
                        iMaxSize = 4,
                        bReadOnly = false,
                        bHidden = false,
                        sDefaultValue = "0,Tax Invoice,1,Bill of Supply,2,Bill of Entry,3,Challan,4,Credit Note,5,Others",
                        FormulaBehaviour = 0
                    });
                }

                // The company's E-Way Bill settings decide whether the extra tracking fields below
                // are also queued.
                GSTEWayBill objEWayBill = GetEWayBill(iCompanyId, ref sError);
                // When the settings cannot be loaded, the method returns before
                // Focus8FieldCreation runs. None of the fields queued above are created, and no
                // mappings are saved.
                if (objEWayBill == null)
                {
                    strError = sError;
                    return false;
                }
                else if (objEWayBill.iSendMsgType == 2)
                {
                    // This group is added only for iSendMsgType 2. Every field in it is bReadOnly
                    // = true, so users can see the values but cannot type them.
                    if (objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "EWBReason", 1, ref sError) == false)
                    {
                        // EWB Reason's first entry is value 0 with an empty caption, so a blank
                        // reason is the zero value.
                        lstVoucherFields.Add(new ClsVoucherFieldsCreation()
                        {
                            sGroupName = "E-Way Bill",
                            sCaption = "EWB Reason",
                            sFieldName = "EWBReason",
                            iVoucherType = iVType,
                            iDataTypeId = (int)Focus.Common.DataStructs.HBExcelDataType.EComboBox,
                            iDisplayControlId = 2,
                            bBody = false,
                            sColumnToType = "int",
                            iMaxSize = 4,
                            bReadOnly = true,
                            bHidden = false,
                            sDefaultValue = "0,,1,U1-Due to Break Down,2,U2-Due to Transshipment,3,U3-Others,4,U4-First Time,5,C1-Duplicate,6,C2-Order Cancelled,7,C3-Data Entry mistake,8,C4-Others,9,E1-Natural Calamity,10,E2-Law and Order Situation,11,E3-Accident,12,E4-Transshipment,13,E5-Other",
                            FormulaBehaviour = 0
                        });
                    }

                    // The field name is spelled "RemaingDistance", and the check and the created
                    // column both use that exact spelling.
                    if (objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "RemaingDistance", 1, ref sError) == false)
                    {
                        lstVoucherFields.Add(new ClsVoucherFieldsCreation()
                        {
                            sGroupName = "E-Way Bill",
                            sCaption = "Remaing Distance",
                            sFieldName = "RemaingDistance",
                            iVoucherType = iVType,
                            iDataTypeId = (int)Focus.Common.DataStructs.HBExcelDataType.EWholeNo,
                            iDisplayControlId = 0,
                            bBody = false,
                            sColumnToType = "int",
                            iMaxSize = 8,
                            bReadOnly = true,
                            bHidden = false,
                            FormulaBehaviour = 0
                        });
                    }

                    // The generated, valid-up-to, cancel and reject dates are stored as
                    // 60-character text rather than as date fields, unlike Trans Date.
                    if (objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "EWBGenDt", 1, ref sError) == false)
                    {
                        lstVoucherFields.Add(new ClsVoucherFieldsCreation()
                        {
                            sGroupName = "E-Way Bill",
                            sCaption = "EWB GenDt",
                            sFieldName = "EWBGenDt",
                            iVoucherType = iVType,
                            iDataTypeId = (int)Focus.Common.DataStructs.HBExcelDataType.EText,
                            iDisplayControlId = 0,
                            bBody = false,
                            sColumnToType = "nvarchar(60)",
                            iMaxSize = 60,
                            bReadOnly = true,
                            bHidden = false,
                            FormulaBehaviour = 0
                        });
                    }

                    if (objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "EWBValiduptoDt", 1, ref sError) == false)
                    {
                        lstVoucherFields.Add(new ClsVoucherFieldsCreation()
                        {
                            sGroupName = "E-Way Bill",
                            sCaption = "EWB ValiduptoDt",
                            sFieldName = "EWBValiduptoDt",
                            iVoucherType = iVType,
                            iDataTypeId = (int)Focus.Common.DataStructs.HBExcelDataType.EText,
                            iDisplayControlId = 0,
                            bBody = false,
                            sColumnToType = "nvarchar(60)",
                            iMaxSize = 60,
                            bReadOnly = true,
                            bHidden = false,
                            FormulaBehaviour = 0
                        });
                    }

                    if (objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "EWBCancelDt", 1, ref sError) == false)
                    {
                        lstVoucherFields.Add(new ClsVoucherFieldsCreation()
                        {
                            sGroupName = "E-Way Bill",
                            sCaption = "EWB CancelDt",
                            sFieldName = "EWBCancelDt",
                            iVoucherType = iVType,
                            iDataTypeId = (int)Focus.Common.DataStructs.HBExcelDataType.EText,
                            iDisplayControlId = 0,
                            bBody = false,
                            sColumnToType = "nvarchar(60)",
                            iMaxSize = 60,
                            bReadOnly = true,
                            bHidden = false,
                            FormulaBehaviour = 0
                        });
                    }

                    if (objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "EWBRejectDt", 1, ref sError) == false)
                    {
                        lstVoucherFields.Add(new ClsVoucherFieldsCreation()
                        {
                            sGroupName = "E-Way Bill",
                            sCaption = "EWB RejectDt",
                            sFieldName = "EWBRejectDt",
                            iVoucherType = iVType,
                            iDataTypeId = (int)Focus.Common.DataStructs.HBExcelDataType.EText,
                            iDisplayControlId = 0,
                            bBody = false,
                            sColumnToType = "nvarchar(60)",
                            iMaxSize = 60,
                            bReadOnly = true,
                            bHidden = false,
                            FormulaBehaviour = 0
                        });
                    }

                    if (objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "TripsheetNo", 1, ref sError) == false)
                    {
                        lstVoucherFields.Add(new ClsVoucherFieldsCreation()
                        {
                            sGroupName = "E-Way Bill",
                            sCaption = "Tripsheet No",
                            sFieldName = "TripsheetNo",
                            iVoucherType = iVType,
                            iDataTypeId = (int)Focus.Common.DataStructs.HBExcelDataType.EText,
                            iDisplayControlId = 0,
                            bBody = false,
                            sColumnToType = "nvarchar(60)",
                            iMaxSize = 60,
                            bReadOnly = true,
                            bHidden = false,
                            FormulaBehaviour = 0
                        });
                    }

                    if (objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "TripsheetDt", 1, ref sError) == false)
                    {
                        lstVoucherFields.Add(new ClsVoucherFieldsCreation()
                        {
                            sGroupName = "E-Way Bill",
                            sCaption = "Tripsheet Dt",
                            sFieldName = "TripsheetDt",
                            iVoucherType = iVType,
                            iDataTypeId = (int)Focus.Common.DataStructs.HBExcelDataType.EText,
                            iDisplayControlId = 0,
                            bBody = false,
                            sColumnToType = "nvarchar(60)",
                            iMaxSize = 60,
                            bReadOnly = true,
                            bHidden = false,
                            FormulaBehaviour = 0
                        });
                    }
                }

                // All queued fields are created here in one call under the "E-Way Bill" group,
                // after both the common and the conditional fields are collected. The call's
                // result is not checked, and the method goes on to the mapping step.
                Focus8FieldCreation("E-Way Bill", lstVoucherFields, null);
                #endregion //VoucherAddIn_EGST_EWayBILL

                // Entries accumulate in this list across every pass of the section loop below.
                List<GSTFieldsMapping> lstFM = new List<GSTFieldsMapping>();
                // strError is passed by ref here and to the later calls, so a message set by one
                // call can be replaced by the next.
                List<int> arrSection = GetSectionsiSIdByiVoucherType(iCompanyId, iVType, ref strError);
                // When the voucher type has no linked sections, no mappings are saved and the
                // method still returns true.
                if (arrSection.Count > 0)
                {
                    for (int i = 0; i < arrSection.Count; i++)
                    {
                        //GetEWayBillFields
                        List<IDNameTag> lstEWayBillFields = GetEWayBillFields(ref strError);
                        // The E-Way Bill field list is fetched again for each section. Each
                        // IDNameTag gives its Tag as both the parameter name and the column, and
                        // its Name as the field name.
                        for (int j = 0; j < lstEWayBillFields.Count; j++)
                        {

                            // Every mapping points at the header data table joined to the header
                            // table on iHeaderId, marked as a header field and not a custom field.
                            lstFM.Add(new GSTFieldsMapping()
                            {
                                sParameterName = lstEWayBillFields[j].Tag,
                                sFocusFieldName = lstEWayBillFields[j].Name,
                                sColumn = lstEWayBillFields[j].Tag,
                                sTableName = "tCore_HeaderData-_",
                                sTablePkey = "iHeaderId",
                                sJoinTableName = "tCore_Header-_",
                                sJoinPKey = "iHeaderId",
                                iHBSFM = (int)FieldMapping.HBHeader,
                                bCustField = false
                            });
                        }
                        // The save result is checked per section, so one section failing does not
                        // stop the others from being saved.
                        int iEWaybillSaveResult = SaveEWaybillFields(iCompanyId, arrSection[i], lstFM, ref strError);
                        // Any result of zero or less counts as failure and is only written to the
                        // log.
                        if (iEWaybillSaveResult <= 0)
                        {
                            FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] Preference : SaveEWaybillFields - " + strError);
                        }
                    }
                }
                // Reaching here means the fields and mappings were attempted. Mapping failures do
                // not change the result.
                return true;
            }
            catch (Exception exc)
            {
                // The exception text is logged and passed back in strError, and the method returns
                // false instead of rethrowing.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] VoucherAddInFieldsCreation : " + exc.Message);
                strError = exc.Message;
                return false;
            }
        }

        /// <summary>
        /// Writes each mapping in lstFM into the year-specific section details table for section
        /// iSId. For each entry it looks up an existing row by section and parameter name, then
        /// calls the stored procedure with "update" and the existing id, or with "insert" and an id
        /// from get_max_id. It stops at the first failed procedure call and returns -1, and entries
        /// saved before that point stay saved. An empty list returns the success value without
        /// touching the database.
        /// </summary>
        public int SaveEWaybillFields(int iCompanyId, int iSId, List<GSTFieldsMapping> lstFM, ref string strError)
        {
            BLPreferences ObjBL = new BLPreferences();
            try
            {
                int iYearId = FConvert.GetYearId(iCompanyId);
                int iSDId = 0;
                int iHBSFM = 0;
                int iResult = 0;
                string sQry = string.Empty;
                DataSet dsResult = null;
                string sParameterName = string.Empty;
                string sFocusFieldName = string.Empty;
                string sFocusFieldCaption = string.Empty;
                string sColumn = string.Empty;
                string sTableName = string.Empty;
                string sOperation = string.Empty;
                string sTablePkey = string.Empty;
                string sJoinTableName = string.Empty;
                string sJoinPKey = string.Empty;
                bool bCustField = false;

                // Each entry is handled on its own, with one lookup query and one procedure call
                // per mapping.
                for (int i = 0; i < lstFM.Count; i++)
                {

                    sParameterName = lstFM[i].sParameterName;
                    sFocusFieldName = lstFM[i].sFocusFieldName;
                    sFocusFieldCaption = lstFM[i].sFocusFieldCaption;
                    sColumn = lstFM[i].sColumn;
                    sTableName = lstFM[i].sTableName;
                    sTablePkey = lstFM[i].sTablePkey;
                    sJoinTableName = lstFM[i].sJoinTableName;
                    sJoinPKey = lstFM[i].sJoinPKey;
                    iHBSFM = lstFM[i].iHBSFM;
                    bCustField = lstFM[i].bCustField;

                    // Table and procedure names carry the company's year id as a suffix. For
                    // example, year id 5 targets cGST_Sectiondetails_5.
                    sQry = "select * from cGST_Sectiondetails_" + iYearId.ToString() + " where iSId=" + iSId.ToString()+" and sParameterName='"+ EscapeSqlLiteral(sParameterName)+"'";
                    // When GetData returns null, the entry is skipped without being saved and
                    // without returning an error.
                    dsResult = objBLReg.GetData(sQry, ref strError, iCompanyId);
                    if (dsResult != null)
                    {
                        // At least one matching row means the mapping already exists for this
                        // section and parameter.
                        if (dsResult.Tables[0].Rows.Count > 0)
                        {
                            // The id is read from the first column of the first matching row, so
                            // that column must hold iSDId.
                            iSDId = Convert.ToInt32(dsResult.Tables[0].Rows[0][0]);

                            sOperation = "update";
                        }
                        else
                        {
                            sOperation = "insert";
                            // New rows get their id from get_max_id over iSDId in the same year
                            // table the procedure writes to.
                            iSDId = objBLGen.get_max_id(iCompanyId, "iSDId", "cGST_Sectiondetails_" + iYearId.ToString());
                        }

                        // Every string argument is embedded as a quoted literal after
                        // EscapeSqlLiteral. bCustField.ToString() gives "True" or "False", which
                        // is sent inside quotes.
                        sQry = "EXEC pGST_Sectiondetails_" + iYearId.ToString() + " @sOperation='" + sOperation + "', @iSDId= " + iSDId.ToString() + ",@iSId= " + iSId.ToString() + ",@sParameterName= '" + EscapeSqlLiteral(sParameterName) + "',@sFocusFieldName= '" + EscapeSqlLiteral(sFocusFieldName) + "', @sColumn= '" + EscapeSqlLiteral(sColumn) + "',@sTableName='" + EscapeSqlLiteral(sTableName) + "', @sTablePkey='" + EscapeSqlLiteral(sTablePkey) + "', @sJoinTableName='" + EscapeSqlLiteral(sJoinTableName) + "', @sJoinPKey='" + EscapeSqlLiteral(sJoinPKey) + "', @iHBSFM = " + iHBSFM.ToString() + ", @bCustField = '" + bCustField.ToString() + "', @sErrorMsg = ''";
                        iResult = objBLReg.GetExecute(sQry, ref strError, iCompanyId);
                        // A result of zero or less from the procedure call ends the loop with -1.
                        // strError keeps whatever message GetExecute set.
                        if (iResult <= 0)
                        {
                            strError = strError;
                            return -1;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                strError = exc.Message;
                return -1;
            }
            // The success code from Return_Val is returned as an int, and callers treat any value
            // of zero or less as failure.
            return (int)Return_Val.EOperationSuccess;
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a single-quoted SQL literal. For
        /// example, Doc's becomes Doc''s. Null is returned unchanged, and string concatenation then
        /// turns it into an empty literal ''.
        /// </summary>
        private static string EscapeSqlLiteral(string sValue)
        {
            if (sValue == null)
            {
                return sValue;
            }
            return sValue.Replace("'", "''");
        }

        /// <summary>
        /// Adds the "Show Content" and "SMS/Online" combo fields to the "GST" tab of master type
        /// iMETag. When iMETag is zero or less, nothing is queued and the method returns true. It
        /// returns false only when an exception is thrown. A MasterFieldCreation failure sets
        /// strError but still returns true.
        /// </summary>
        public bool EWayBillMasterExtraFieldsCreation(int iCompId, int iMETag, ref string strError)
        {
            try
            {
                string sError = string.Empty;
                List<ClsMasterFieldsCreation> lstMasterFields = new List<ClsMasterFieldsCreation>();

                #region MasterAddIn_EWayBill
                #region Ledger Extra Fields  
                if (iMETag > 0)
                {
                    // The gateway service request is made only when HttpRuntime.AppDomainAppId is
                    // null, meaning the code is not running inside an ASP.NET application domain.
                    // Both paths then queue the same master fields.
                    if (HttpRuntime.AppDomainAppId != null)
                    {
                    }
                    else
                    {
                        // Implementaion for GSTGateway
                        Output objOutput = Focus.Conn.Connection.CallServeRequest(ServiceType.Masters, new object[] { MastersMethods.MasterExtraFieldsCreation, iMETag });
                        // An empty Message is treated as success and logged. Any other message is
                        // ignored here.
                        if (objOutput.Message == string.Empty)
                        {
                            FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] CreateMasterExtraFields : GSTFaTagFieldsCreation - Success");
                        }
                    }
                    // Both fields are combo boxes with value,caption defaults. Show Content is 0
                    // for Yes and 1 for No, and SMS/Online is 0 for None, 1 for SMS and 2 for
                    // Online.
                    lstMasterFields.Add(new ClsMasterFieldsCreation()
                    {
                        iMasterTypeId = iMETag,                        
                        sTabCaption = "GST",
                        MasterFields = new List<ClsMasterFields>() {
                       new ClsMasterFields() { iDataTypeId = (int)Focus.Common.DataStructs.HBDataType.EComboBox, sFieldCaption = "Show Content", sFieldName = "ShowContent", MaxSize = 30, ReadOnly = false, sDefaultValue = "0,Yes,1,No", iDisplayControlId = 2 },
                       new ClsMasterFields() { iDataTypeId = (int)Focus.Common.DataStructs.HBDataType.EComboBox, sFieldCaption = "SMS/Online", sFieldName = "SMSOnline", MaxSize = 30, ReadOnly = false, sDefaultValue = "0,None,1,SMS,2,Online", iDisplayControlId = 2 }
                    }});
                }
                #endregion //Ledger Extra Fields
                // MasterFieldCreation is called only when at least one master type was queued,
                // which requires iMETag > 0.
                if (lstMasterFields.Count > 0)
                {
                    if (MasterFieldCreation(iCompId, lstMasterFields, ref sError) == false)
                    {
                        // Only a non-empty error message is logged and copied to strError. A false
                        // result with no message leaves strError unchanged.
                        if (sError != string.Empty)
                        {
                            FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] CreateMasterExtraFields : MasterFieldCreation - " + sError);
                            strError = sError;
                        }
                    }
                }
                #endregion //MasterAddIn_EGST_EWayBill
                // The method returns true even when MasterFieldCreation failed, so callers must
                // inspect strError to detect that case.
                return true;
            }
            catch (Exception exc)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetGSTFields : " + exc.Message);
                strError = exc.Message;
                return false;
            }
        }

        /// <summary>
        /// Returns the caption text for an eTrans Type combo value, matching the list created for
        /// the eTransType field minus the short code prefix. For example, 11 gives "Inward Import".
        /// </summary>
        public string GetETransTypeDesc(int iETransType, ref string strError)
        {
            string sETransType = string.Empty;
            try
            {
                // Values outside 0 to 16 match no case and return the initial empty string.
                switch (iETransType)
                {
                    case 0:sETransType = "NA";break;
                    case 1:sETransType = "Outward Supply";break;
                    case 2:sETransType = "Outward Export";break;
                    case 3:sETransType = "Outward Job Work";break;
                    case 4:sETransType = "Outward SKD/CKD";break;
                    case 5:sETransType = "Outward Recipient Not Known";break;
                    case 6:sETransType = "Outward For Own Use";break;
                    case 7:sETransType = "Outward Exhibitions & Fairs";break;
                    case 8:sETransType = "Outward Line Sales";break;
                    case 9:sETransType = "Outward Others";break;
                    case 10:sETransType = "Inward Supply";break;
                    case 11:sETransType = "Inward Import";break;
                    case 12:sETransType = "Inward SKD/CKD";break;
                    case 13:sETransType = "Inward Job Work Returns";break;
                    case 14:sETransType = "Inward Sales Returns";break;
                    case 15:sETransType = "Inward Exhibitions & Fairs";break;
                    case 16:sETransType = "Inward Others";break;
                }
            }
            catch (Exception exc)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetETransTypeDesc : " + exc.Message);
                strError = exc.Message;
                return string.Empty;
            }
            // strError is left unchanged on the normal path, including when the value is out of
            // range.
            return sETransType;
        }
    }
}
