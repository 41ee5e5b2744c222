/*
 * Creates GST-related voucher fields for one company and voucher type, and reads GST section and
 * field mappings. The creation methods ask objBLGen.CheckVoucherHdrBodyFlds whether each field
 * already exists and queue a ClsVoucherFieldsCreation descriptor only for the missing ones. They
 * then pass the list to Focus8FieldCreation in one call, or to SaveVoucherFields one field at a
 * time. The lookup methods build SQL text, run it through objBLReg.GetData with the company id,
 * and map the rows into lists or single values; section tables carry a year id as a name suffix.
 * Every method catches its own exceptions and reports through a ref error string plus a fallback
 * result (false, null, -1, an empty value or a default), and all but GetSectionsCount also log to
 * Focus8GSTBL.log.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using System.Data.Common;
using System.Xml.Serialization;
using System.Data.SqlClient;
using System.Linq;
using Focus.TranSettings.DataStructs;
using Focus.DatabaseFactory;
using System.Windows;


namespace DradeVel.BL
{
    public partial class BLPreferences
    {
        /// <summary>
        /// Queues the e-invoice header fields, plus optional body fields, for one voucher type and
        /// creates them in one call at the end. Each field is queued only when the existence check
        /// reports it missing, so running this again adds only the fields still absent. Returns
        /// false and fills sErrMsg when anything throws.
        /// </summary>
        public bool EInvoiceFieldsCreation(int iCompId, int iVoucherType, bool bUnits,bool bCNDN, ref string sErrMsg)
        {
            #region EInvoice fields creation
            // The existence checks, the e-way bill mapping lookup and the final creation call all
            // share this one catch. An exception before the last call therefore creates none of
            // the queued fields, because nothing is created until the end.
            try
            { 
                // One buffer is passed by reference to every check and to
                // GetSectionsDataforEwaybillFields, so a later call can leave its own text in it
                // over an earlier one.
                string strErr = string.Empty;
                string strQry = string.Empty;
                // The order of the Add calls below sets the order in which descriptors reach
                // Focus8FieldCreation: e-invoice header fields, then CDUnits, JSON, the credit and
                // debit note fields, and last the e-way bill fields.
                List<ClsVoucherFieldsCreation> lstVouchers = new List<ClsVoucherFieldsCreation>();
                // The fourth argument selects where the check looks: 1 is passed for header fields
                // and 0 for body fields, matching bBody on each queued field.
                if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "TransactionType", 1, ref strErr))
                {
                    // Editable int header field. Its default string alternates numbers and
                    // captions: 0 with an empty caption, then 1 Regular, 2 Bill To-Ship To, 3 Bill
                    // From-Ship From and 4 a combination of 2 and 3.
                    lstVouchers.Add(new ClsVoucherFieldsCreation
                    {
                        sGroupName = "e-Invoice",
                        sCaption = "Transaction Type",
                        sFieldName = "TransactionType",
                        iVoucherType = iVoucherType,
                        iDataTypeId = 9,
                        iDisplayControlId = 2,
                        bBody = false,
                        sColumnToType = "int",
                        iMaxSize = 4,
                        bReadOnly = false,
                        bHidden = false,
                        sDefaultValue = "0,,1,Regular,2,Bill To-Ship To,3,Bill From-Ship From,4,Combination of 2 and 3",
                        FormulaBehaviour = 0
                    });
                }
                // The name passed to each check must equal the sFieldName of the descriptor it
                // guards. If the two differ, the check looks for one name while the other is
                // queued again on every run.
                if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "IRNNumber", 1, ref strErr))
                {
                    // Read-only text field. The column type is nvarchar(max) while iMaxSize is
                    // 200; the two are set independently in the descriptor.
                    lstVouchers.Add(new ClsVoucherFieldsCreation
                    {
                        sGroupName = "e-Invoice",
                        sCaption = "IRN Number",
                        sFieldName = "IRNNumber",
                        iVoucherType = iVoucherType,
                        iDataTypeId = 0,
                        iDisplayControlId = 0,
                        bBody = false,
                        sColumnToType = "nvarchar(max)",
                        iMaxSize = 200,
                        bReadOnly = true,
                        bHidden = false,
                        FormulaBehaviour = 0
                    });
                }

                // Checked as a header field, the same way QRCodeFieldCreation checks it, so both
                // methods see the same existing QRCode column.
                if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "QRCode", 1, ref strErr))
                {
                    // Same column type and size as the QRCode of QRCodeFieldCreation; the two
                    // differ only in group name and in the read-only setting.
                    lstVouchers.Add(new ClsVoucherFieldsCreation
                    {
                        sGroupName = "e-Invoice",
                        sCaption = "QRCode",
                        sFieldName = "QRCode",
                        iVoucherType = iVoucherType,
                        iDataTypeId = 0,
                        iDisplayControlId = 0,
                        bBody = false,
                        sColumnToType = "nvarchar(max)",
                        iMaxSize = 1500,
                        bReadOnly = true,
                        bHidden = false,
                        FormulaBehaviour = 0
                    });
                }

                // AckNo and AckDt below are both read-only nvarchar(40) text, so the
                // acknowledgement date is kept as text rather than as a date column.
                if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "AckNo", 1, ref strErr))
                {
                    lstVouchers.Add(new ClsVoucherFieldsCreation
                    {
                        sGroupName = "e-Invoice",
                        sCaption = "Ack No",
                        sFieldName = "AckNo",
                        iVoucherType = iVoucherType,
                        iDataTypeId = 0,
                        iDisplayControlId = 0,
                        bBody = false,
                        sColumnToType = "nvarchar(40)",
                        iMaxSize = 40,
                        bReadOnly = true,
                        bHidden = false,
                        FormulaBehaviour = 0
                    });
                }
                if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "AckDt", 1, ref strErr))
                {
                    lstVouchers.Add(new ClsVoucherFieldsCreation
                    {
                        sGroupName = "e-Invoice",
                        sCaption = "Ack Dt",
                        sFieldName = "AckDt",
                        iVoucherType = iVoucherType,
                        iDataTypeId = 0,
                        iDisplayControlId = 0,
                        bBody = false,
                        sColumnToType = "nvarchar(40)",
                        iMaxSize = 40,
                        bReadOnly = true,
                        bHidden = false,
                        FormulaBehaviour = 0
                    });
                }

                // Unlike TransactionType, this option field is read-only.
                if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "EINVReason", 1, ref strErr))
                {
                    // The default string lists 1 Duplicate and 2 Data Entry Mistake, after a
                    // leading 0 with an empty caption.
                    lstVouchers.Add(new ClsVoucherFieldsCreation
                    {
                        sGroupName = "e-Invoice",
                        sCaption = "EINV Reason",
                        sFieldName = "EINVReason",
                        iVoucherType = iVoucherType,
                        iDataTypeId = 9,
                        iDisplayControlId = 2,
                        bBody = false,
                        sColumnToType = "int",
                        iMaxSize = 4,
                        bReadOnly = true,
                        bHidden = false,
                        sDefaultValue = "0,,1,Duplicate,2,Data Entry Mistake",
                        FormulaBehaviour = 0
                    });
                }

                // The e-invoice cancel date is also kept as read-only nvarchar(40) text, like
                // AckDt.
                if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "EINVCancelDt", 1, ref strErr))
                {
                    lstVouchers.Add(new ClsVoucherFieldsCreation
                    {
                        sGroupName = "e-Invoice",
                        sCaption = "EINV CancelDt",
                        sFieldName = "EINVCancelDt",
                        iVoucherType = iVoucherType,
                        iDataTypeId = 0,
                        iDisplayControlId = 0,
                        bBody = false,
                        sColumnToType = "nvarchar(40)",
                        iMaxSize = 40,
                        bReadOnly = true,
                        bHidden = false,
                        FormulaBehaviour = 0
                    });
                }

                // Unit and body-level fields are added only on request, so voucher types without
                // unit lines keep their body layout unchanged.
                if (bUnits)
                {
                    // CDUnits sets no sGroupName, like every body field queued here, so only the
                    // header fields get a group.
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "CDUnits", 0, ref strErr))
                    {
                        // Body field bound to an external table: the stored value is iUId and the
                        // displayed text is sName, both listed as mandatory columns of that table.
                        lstVouchers.Add(new ClsVoucherFieldsCreation
                        {
                            sCaption = "CD Units",
                            sFieldName = "CDUnits",
                            iVoucherType = iVoucherType,
                            iDataTypeId = 14,
                            iDisplayControlId = 2,
                            bBody = true,
                            sColumnToType = "nvarchar(60)",
                            iMaxSize = 60,
                            bReadOnly = false,
                            bHidden = false,
                            FormulaBehaviour = 0,
                            sMandatoryFields = "iUId,sName",
                            sExternalDisplayMember = "sName",
                            sExternalTableName = "mGST_FUnits",
                            sExternalValueMember = "iUId",
                            bExternalModuleAttached = true
                        });
                    }
                }

                // JSON is kept as varbinary with iMaxSize 0, unlike the sized text fields above.
                if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "JSON", 1, ref strErr))
                {
                    // Editable, unlike the IRN and acknowledgement fields, yet grouped with them
                    // under e-Invoice.
                    lstVouchers.Add(new ClsVoucherFieldsCreation
                    {
                        sGroupName = "e-Invoice",
                        sCaption = "JSON",
                        sFieldName = "JSON",
                        iVoucherType = iVoucherType,
                        iDataTypeId = 10,
                        iDisplayControlId = 2,
                        bBody = false,
                        sColumnToType = "varbinary",
                        iMaxSize = 0,
                        bReadOnly = false,
                        bHidden = false,
                        FormulaBehaviour = 0
                    });
                }
                // Body fields used only when the caller flags the type as credit or debit notes.
                if (bCNDN)
                {
                    // Each body field in this block is checked with 0, matching its bBody = true.
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "OtherCharges", 0, ref strErr))
                    {
                        // Int body field whose default string lists 0 No and 1 Yes, with no empty
                        // first option, unlike the header option fields.
                        lstVouchers.Add(new ClsVoucherFieldsCreation
                        {
                            sCaption = "Other Charges",
                            sFieldName = "OtherCharges",
                            iVoucherType = iVoucherType,
                            iDataTypeId = 9,
                            iDisplayControlId = 2,
                            bBody = true,
                            sColumnToType = "int",
                            iMaxSize = 4,
                            bReadOnly = false,
                            bHidden = false,
                            FormulaBehaviour = 0,
                            sDefaultValue = "0,No,1,Yes"
                        });
                    }

                    // GSTRate uses a float column with two decimals and a default of 0.00.
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "GSTRate", 0, ref strErr))
                    {
                        // iDataTypeId 6 is paired with a float column here. RemaingDistance below
                        // uses the same id with an int column.
                        lstVouchers.Add(new ClsVoucherFieldsCreation
                        {
                            sCaption = "GST Rate",
                            sFieldName = "GSTRate",
                            iVoucherType = iVoucherType,
                            iDataTypeId = 6,
                            iDisplayControlId = 0,
                            bBody = true,
                            sColumnToType = "float",
                            iMaxSize = 8,
                            bReadOnly = false,
                            bHidden = false,
                            FormulaBehaviour = 0,
                            sDefaultValue = "0.00",
                            iNoDecimal = 2
                        });
                    }
                }
               // E-way bill fields are added only when the voucher type has at least one section
               // mapping returned for e-way bill fields; a null or empty result skips the whole
               // group below.
               List<VoucherMapping> lstVoucherMapping =  GetSectionsDataforEwaybillFields(iCompId,iVoucherType,ref strErr);
                // Every e-way bill field below is a header field (check flag 1), grouped under
                // E-Way Bill.
                if(lstVoucherMapping != null && lstVoucherMapping.Count > 0)
                {
                    // Queued only when missing, like the e-invoice fields, so a voucher type that
                    // already has some e-way bill fields gets only the rest.
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "EWBReason", 1, ref strErr))
                    {
                        // Read-only int with thirteen numbered options. The codes in its captions
                        // fall into three letter groups: U1 to U4, C1 to C4 and E1 to E5.
                        lstVouchers.Add(new ClsVoucherFieldsCreation
                        {
                            sGroupName = "E-Way Bill",
                            sCaption = "EWB Reason",
                            sFieldName = "EWBReason",
                            iVoucherType = iVoucherType,
                            iDataTypeId = 9,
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
                    // The field name is kept exactly as spelled; renaming it would make the
                    // existence check miss the current column and queue it again.
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "RemaingDistance", 1, ref strErr))
                    {
                        // Int column with iMaxSize 8 and read-only, shown without the option list
                        // used by the int fields above.
                        lstVouchers.Add(new ClsVoucherFieldsCreation
                        {
                            sGroupName = "E-Way Bill",
                            sCaption = "Remaing Distance",
                            sFieldName = "RemaingDistance",
                            iVoucherType = iVoucherType,
                            iDataTypeId = 6,
                            iDisplayControlId = 0,
                            bBody = false,
                            sColumnToType = "int",
                            iMaxSize = 8,
                            bReadOnly = true,
                            bHidden = false,
                            FormulaBehaviour = 0
                        });
                    }

                    // The generation, valid-up-to, cancel and reject dates, and the tripsheet
                    // fields after them, are all read-only nvarchar(60) text with iMaxSize 60.
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "EWBGenDt", 1, ref strErr))
                    {
                        lstVouchers.Add(new ClsVoucherFieldsCreation
                        {
                            sGroupName = "E-Way Bill",
                            sCaption = "EWB GenDt",
                            sFieldName = "EWBGenDt",
                            iVoucherType = iVoucherType,
                            iDataTypeId = 0,
                            iDisplayControlId = 0,
                            bBody = false,
                            sColumnToType = "nvarchar(60)",
                            iMaxSize = 60,
                            bReadOnly = true,
                            bHidden = false,
                            FormulaBehaviour = 0
                        });
                    }
                    // Stored as text like the other e-way bill dates, so any date format is
                    // whatever the writer of the value puts in.
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "EWBValiduptoDt", 1, ref strErr))
                    {
                        lstVouchers.Add(new ClsVoucherFieldsCreation
                        {
                            sGroupName = "E-Way Bill",
                            sCaption = "EWB ValiduptoDt",
                            sFieldName = "EWBValiduptoDt",
                            iVoucherType = iVoucherType,
                            iDataTypeId = 0,
                            iDisplayControlId = 0,
                            bBody = false,
                            sColumnToType = "nvarchar(60)",
                            iMaxSize = 60,
                            bReadOnly = true,
                            bHidden = false,
                            FormulaBehaviour = 0
                        });
                    }
                    // Cancel and reject dates are separate columns, so both can hold a value on
                    // the same voucher.
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "EWBCancelDt", 1, ref strErr))
                    {
                        lstVouchers.Add(new ClsVoucherFieldsCreation
                        {
                            sGroupName = "E-Way Bill",
                            sCaption = "EWB CancelDt",
                            sFieldName = "EWBCancelDt",
                            iVoucherType = iVoucherType,
                            iDataTypeId = 0,
                            iDisplayControlId = 0,
                            bBody = false,
                            sColumnToType = "nvarchar(60)",
                            iMaxSize = 60,
                            bReadOnly = true,
                            bHidden = false,
                            FormulaBehaviour = 0
                        });
                    }
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "EWBRejectDt", 1, ref strErr))
                    {
                        lstVouchers.Add(new ClsVoucherFieldsCreation
                        {
                            sGroupName = "E-Way Bill",
                            sCaption = "EWB RejectDt",
                            sFieldName = "EWBRejectDt",
                            iVoucherType = iVoucherType,
                            iDataTypeId = 0,
                            iDisplayControlId = 0,
                            bBody = false,
                            sColumnToType = "nvarchar(60)",
                            iMaxSize = 60,
                            bReadOnly = true,
                            bHidden = false,
                            FormulaBehaviour = 0
                        });
                    }

                    // The tripsheet number and date are queued last and reach Focus8FieldCreation
                    // at the end of the list.
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "TripsheetNo", 1, ref strErr))
                    {
                        lstVouchers.Add(new ClsVoucherFieldsCreation
                        {
                            sGroupName = "E-Way Bill",
                            sCaption = "Tripsheet No",
                            sFieldName = "TripsheetNo",
                            iVoucherType = iVoucherType,
                            iDataTypeId = 0,
                            iDisplayControlId = 0,
                            bBody = false,
                            sColumnToType = "nvarchar(60)",
                            iMaxSize = 60,
                            bReadOnly = true,
                            bHidden = false,
                            FormulaBehaviour = 0
                        });
                    }
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "TripsheetDt", 1, ref strErr))
                    {
                        lstVouchers.Add(new ClsVoucherFieldsCreation
                        {
                            sGroupName = "E-Way Bill",
                            sCaption = "Tripsheet Dt",
                            sFieldName = "TripsheetDt",
                            iVoucherType = iVoucherType,
                            iDataTypeId = 0,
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

                // Nothing is created before this point. strQry is still empty here, and an empty
                // list is passed through unchanged when every field already exists.
                Focus8FieldCreation(strQry, lstVouchers, null);
               
                // Success means only that nothing threw. Failures from the existence checks are
                // written to strErr and never reach the caller.
                return true;
            }
            catch(Exception ex)
            {
                // The log line carries a timestamp plus the class and method tag before the
                // exception message.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] EInvoiceFieldsCreation : " + ex.Message);
                // sErrMsg is written only here, so a true return leaves it as the caller passed
                // it.
                sErrMsg = ex.Message;
                return false;
            }
            #endregion
        }

        /// <summary>
        /// Adds vendor name, GSTIN and GSTIN state header fields. Unlike the e-invoice method,
        /// fields are saved one at a time, so those saved before an exception stay saved.
        /// </summary>
        public bool ValidateGSTINFieldCreation(int iCompId, int iVType, ref string strError)
        {
            // Exceptions from the master type lookup, the checks or any save all land in the one
            // catch below.
            try
            {
                // Shared error buffer for GetMasterTypeId and the three checks; it is never copied
                // to strError.
                string strErr = string.Empty;
                // Stays empty and is passed unchanged to every SaveVoucherFields call.
                string strQry = string.Empty;
                // Holds field descriptors rather than query text. It is filled in the order Vendor
                // Name, GSTIN, GSTIN State, and that order sets the order of the saves.
                List<ClsVoucherFieldsCreation> strQryFld = new List<ClsVoucherFieldsCreation>();

                // Vendor State master id from statemaster table.
                int iMasterTypeId = objBLGen.GetMasterTypeId(iCompId, "State", "Core", ref strErr);
                // Vendor Name Field
                if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVType, "VendorName", 1, ref strErr))
                {
                    // Editable nvarchar(100) header field with no group name, as with all three
                    // fields here.
                    strQryFld.Add(new ClsVoucherFieldsCreation
                    {
                        sCaption = "Vendor Name",
                        sFieldName = "VendorName",
                        iVoucherType = iVType,
                        iDataTypeId = 0,
                        iDisplayControlId = 0,
                        bBody = false,
                        sColumnToType = "nvarchar(100)",
                        iMaxSize = 100,
                        bReadOnly = false,
                        bHidden = false,
                        FormulaBehaviour = 0
                    });
                }

                // GSTIN field in salevoucher
                if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVType, "GSTIN", 1, ref strErr))
                    {
                    // Editable nvarchar(60) text. Nothing in this method checks the value's
                    // format.
                    strQryFld.Add(new ClsVoucherFieldsCreation
                    {
                        sCaption = "GSTIN",
                        sFieldName = "GSTIN",
                        iVoucherType = iVType,
                        iDataTypeId = 0,
                        iDisplayControlId = 0,
                        bBody = false,
                        sColumnToType = "nvarchar(60)",
                        iMaxSize = 60,
                        bReadOnly = false,
                        bHidden = false,
                        FormulaBehaviour = 0
                    });
                }

                    // GSTIN State field in salevoucher
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVType, "GSTINState", 1, ref strErr))
                    {
                    // GSTIN State becomes a master link only when the State master type was found
                    // (id > 0). Otherwise it falls back to the plain-text settings used by the
                    // other fields, and iMasterLink carries the same id.
                    strQryFld.Add(new ClsVoucherFieldsCreation
                    {
                        sCaption = "GSTIN State",
                        sFieldName = "GSTINState",
                        iVoucherType = iVType,
                        iMasterTypeId = iMasterTypeId,
                        iDataTypeId = iMasterTypeId > 0 ? 12 : 0,
                        iDisplayControlId = iMasterTypeId > 0 ? 4 : 0,
                        bBody = false,
                        sColumnToType = "nvarchar(60)",
                        iMaxSize = 60,
                        bReadOnly = false,
                        bHidden = false,
                        FormulaBehaviour = 0,
                        iMasterLink = iMasterTypeId,
                        sMandatoryFields = "iMasterId,sName"
                    });
                    }

                    // Per-field result codes from SaveVoucherFields are read into ifValid and
                    // discarded; the method still returns true.
                    if (strQryFld.Count > 0)
                    {
                        // Each descriptor gets its own SaveVoucherFields call in list order. An
                        // exception ends the loop, so descriptors after the failing one are not
                        // attempted.
                        for (int ictr = 0; ictr < strQryFld.Count; ictr++)
                        {
                            // Reset for each field so that one call's result code cannot carry
                            // into the next.
                            int ifValid = 0;
                            ClsVoucherFieldsCreation objInput = strQryFld[ictr];
                            // The same empty strQry goes to every call.
                            SaveVoucherFields(objInput, strQry, ref ifValid);
                        }
                    }
                
                // Also returned when the list was empty because all three fields already existed.
                return true;
            }
            catch(Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] ValidateGSTINFieldCreation : " + ex.Message);
                // strError is set only on an exception; a true return leaves it untouched.
                strError = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Adds a single QRCode header field. bGroup decides whether it is grouped under "GST" or
        /// left with an empty group name.
        /// </summary>
        public bool QRCodeFieldCreation(int iCompId, int Vtype, bool bGroup, ref string strError)
        {
            try
            {
                // Serves only as the error buffer of the existence check and never holds SQL text
                // here.
                string strSql = string.Empty;
                // Holds at most one descriptor, the QRCode field.
                List<ClsVoucherFieldsCreation> strFldList = new List<ClsVoucherFieldsCreation>();
                string strGrp = string.Empty;
                // With bGroup false, strGrp stays empty. That empty value becomes both the group
                // name and the first argument of Focus8FieldCreation.
                if (bGroup)
                    strGrp = "GST";
                // QR Code Field
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, Vtype, "QRCode", 1, ref strSql))
                        {
                           

                    // Unlike the e-invoice QRCode, this one is editable (bReadOnly false). If both
                    // methods run, whichever runs first defines the field, because the other one
                    // then finds it and skips it.
                    strFldList.Add(new ClsVoucherFieldsCreation
                    {
                        sGroupName = strGrp,
                        sCaption = "QRCode",
                        sFieldName = "QRCode",
                        iVoucherType = Vtype,
                        iDataTypeId = 0,
                        iDisplayControlId = 0,
                        bBody = false,
                        sColumnToType = "nvarchar(max)",
                        iMaxSize = 1500,
                        bReadOnly = false,
                        bHidden = false,
                        FormulaBehaviour = 0
                    });
                        // The group name is passed as the first argument here, where the e-invoice
                        // method passes an empty query string.
                        Focus8FieldCreation(strGrp, strFldList, null);
                    }
                // Also returned when QRCode already exists and nothing was created.
                return true;
            }
            catch(Exception ex)
            {
                // The caller gets the exception message, and the log gets it with a timestamp.
                strError = ex.Message;
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] QRCodeFieldCreation : " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns at most one entry, built from the first row only: the view name 'vm' + module +
        /// '_' + master name, and the master name itself. For module Core and master Branch, the
        /// view name is vmCore_Branch. The result is empty when nothing matches or the query fails.
        /// </summary>
        public List<TagDetails> GetTagsData(int iCompId, int iTag,ref string strError)
        {
            // Created before the try, so every exit path, including the catch, returns a non-null
            // list.
            List<TagDetails> lstTag = new List<TagDetails>();
            try
            {
                string strErr = string.Empty;
                // iTag is an int, so only its digits enter the SQL text. The view name is
                // assembled in SQL from sModule and sMasterName.
                string strSql = "select 'vm'+M.sModule+'_'+M.sMasterName Tablename,M.sMasterName from " +
                                " cCore_MasterDef M " +
                                " join cGST_Preferences P " +
                                "on M.iMasterTypeId = " + iTag.ToString();
                // A null DataSet from GetData is treated as a failed query.
                DataSet dsData = objBLReg.GetData(strSql, ref strErr,iCompId);
                if (dsData != null)
                {
                    // Only Tables[0] is read. A DataSet with no tables throws here and goes to the
                    // catch, which returns the empty list.
                    if (dsData.Tables[0].Rows.Count > 0)
                    {
                        // Only the first row is used, however many rows the query returns.
                        lstTag.Add(new TagDetails
                        {
                            TableName = Convert.ToString(dsData.Tables[0].Rows[0]["Tablename"]),
                            MasterName = Convert.ToString(dsData.Tables[0].Rows[0]["sMasterName"])
                        });
                    }
                }
                else
                {
                    // A failed query is logged, but strError is not set. The caller gets an empty
                    // list and cannot tell failure from no match.
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetTagsData : GetData - " + strErr);
                    return lstTag;
                }
                return lstTag;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetTagsData : " + ex.Message);
                // strError is set only on exceptions, not on a null DataSet.
                strError = ex.Message;
                return lstTag;
            }
        }
        /// <summary>
        /// Same query and result shape as GetTagsData, and it logs under the GetTagsData name.
        /// </summary>
        public List<TagDetails> GetViewTagsData(int iCompId, int iTag, ref string strError)
        {
            // Created before the try, as in GetTagsData, so no path returns null.
            List<TagDetails> lstTag = new List<TagDetails>();
            try
            {
                string strErr = string.Empty;
                string strSql = "select 'vm'+M.sModule+'_'+M.sMasterName Tablename,M.sMasterName from " +
                                " cCore_MasterDef M " +
                                " join cGST_Preferences P " +
                                "on M.iMasterTypeId = " + iTag.ToString();
                // Runs the same SQL text as GetTagsData, so both methods return the same entry for
                // the same iTag.
                DataSet dsData = objBLReg.GetData(strSql, ref strErr, iCompId);
                if (dsData != null)
                {
                    if (dsData.Tables[0].Rows.Count > 0)
                    {
                        lstTag.Add(new TagDetails
                        {
                            TableName = Convert.ToString(dsData.Tables[0].Rows[0]["Tablename"]),
                            MasterName = Convert.ToString(dsData.Tables[0].Rows[0]["sMasterName"])
                        });
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetTagsData : GetData - " + strErr);
                    return lstTag;
                }
                return lstTag;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetTagsData : " + ex.Message);
                strError = ex.Message;
                return lstTag;
            }
        }
        /// <summary>
        /// Returns iVType in a list when that voucher type is mapped to the Advance Tax section in
        /// the current year's sections table. It returns an empty list when there is no mapping and
        /// null when the query fails.
        /// </summary>
        public List<int> GetVouchersmappingAT(int iCompId, int iVType,ref string strError)
        {
            // Receives GetData's message, copied to strError only when the query returns null.
            string strErr = string.Empty;
            // Reused for each row, so it holds the last value read.
            int iVoucType = 0;
            string strSql = string.Empty;
            // Stays empty when no Advance Tax row matches, and is returned as such.
            List<int> grItems = new List<int>();
            try
            {
                // Section tables are split by year: the name is built from GetiYearID.iYearID, for
                // example cGST_Sections_3 for year 3.
                strSql = "select iVoucherType from cGST_Sections_" + GetiYearID.iYearID.ToString() + " where sSectionName='Advance Tax' and iVoucherType="+iVType.ToString()+" ";

                DataSet dsData = objBLReg.GetData(strSql, ref strErr,iCompId);
                if (dsData != null)
                {
                    // Each matching row adds one entry, so duplicate section rows for the same
                    // voucher type give repeated copies of iVType.
                    for(int i=0; i<dsData.Tables[0].Rows.Count; i++)
                    {
                        // A database null here throws, sending the call to the catch and a null
                        // result.
                        iVoucType = Convert.ToInt32(dsData.Tables[0].Rows[i]["iVoucherType"]);
                        grItems.Add(iVoucType);
                       
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetVouchersmappingAT : GetData - " + strErr);
                    // The GetData message is handed back only on this failure path.
                    strError = strErr;
                    return null;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetVouchersmappingAT : " + ex.Message);
                strError = ex.Message;
                grItems = null;
                return null;
            }
            // Reached only after a successful query. For example, voucher type 5 with one Advance
            // Tax row gives [5], and with none gives an empty list.
            return grItems;
        }
        /// <summary>
        /// Counts the voucher type's section mappings, leaving out the listed section names.
        /// Returns -1 on any failure, so callers must tell -1 apart from a real count of 0.
        /// </summary>
        public int GetSectionsCount(int iCompId,int iVoucherType, string sSectionName, ref string strErr)
        {
            try
            {
                // Separate buffer, copied to strErr only when GetData returns null.
                string strErrr = string.Empty;
                // The excluded section names are fixed in this string. A voucher type mapped only
                // to B2CL and Tax Paid counts 0, the same as one with no mappings at all.
                string strSql = "select Count(*) RCount from cGST_Sections_" + GetiYearID.iYearID.ToString() + " where iVoucherType=" + iVoucherType.ToString()+ " and sSectionName not in ('B2BUR','B2CL','B2CS','Importofgoods','Impofservicesbills','Tax Paid','CDNURSal')";
                // Stays 0 if the returned table has no rows.
                int iCount = 0;
                DataSet dsData = objBLReg.GetData(strSql, ref strErrr,iCompId);
                if(dsData != null)
                {
                    // Count(*) without grouping yields one row, so this check only guards against
                    // an empty table coming back from GetData.
                    if(dsData.Tables[0].Rows.Count > 0)
                    {
                        // Read by position, so the RCount alias is not relied on.
                        iCount = Convert.ToInt32(dsData.Tables[0].Rows[0][0]);
                    }
                }
                else
                {
                    strErr = strErrr;
                    return -1;
                }
                return iCount;
            }
            catch(Exception ex)
            {
                // Exceptions return -1 without logging, unlike the other methods here.
                strErr = ex.Message;
                return -1;
            }
        }
        /// <summary>
        /// Returns the first row's bBTypeselection for the voucher type. It defaults to 1 when
        /// there is no row, the query fails or an exception occurs, so failures look the same as
        /// the default.
        /// </summary>
        public int GetBusinessTypeFrom(int iCompId, int iVoucherType, ref string strError)
        {
            // Starts at 1, so every failure path returns the default.
            int iVal = 1;
            try
            {
                string strErr = string.Empty;
                // The year id is taken per company here, unlike the other queries, which use
                // GetiYearID.iYearID.
                int iYearId = FConvert.GetYearId(iCompId);
                // Joins sections to vouchers on voucher type. With several matching rows, the
                // query has no ORDER BY, so which row comes first is not fixed.
                string strSql = "select " +
                                "bBTypeselection" +
                                " from cGST_Sections_" + iYearId.ToString() + " s" +
                                " JOIN cCore_Vouchers_" + iYearId.ToString() + " c ON c.iVoucherType = s.iVoucherType where s.iVoucherType = "+ iVoucherType.ToString();
                DataSet dsData = objBLReg.GetData(strSql, ref strErr, iCompId);
                // Unlike the other readers, this also checks Tables.Count, so an empty DataSet
                // keeps the default instead of throwing.
                if (dsData != null && dsData.Tables.Count > 0)
                {
                    if(dsData.Tables[0].Rows.Count > 0)
                        iVal = Convert.ToInt32(dsData.Tables[0].Rows[0][0]);
                }             
            }
            catch(Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetBusinessTypeFrom : " + ex.Message);
                // Only exceptions set strError. A null DataSet is neither logged nor reported.
                strError = ex.Message;
            }
            return iVal;
        }

        /// <summary>
        /// Returns the internal field name for the caption on that voucher type, or an empty string
        /// when none is found or on failure. When several rows match, only the first is used.
        /// </summary>
        public string GetFieldName(int iCompId,int iVoucherType, string sCaption,ref string strError)
        {
            // Starts empty, so a null DataSet or a missing field both return an empty string.
            string strFieldname=string.Empty;
            try
            {
                string strErr = string.Empty;
                // Single quotes in the caption are doubled, so Party's Ref is sent as Party''s
                // Ref, and a null caption becomes an empty string. Captions are matched via
                // cf.iFieldId = cv.iUniqueId.
                string strSql = "select cv.sFieldName, cf.sCaption,cf.iDataTypeId,cf.iModuleType from cCore_Fields cf " +
                    "join cCore_VoucherFields_" + GetiYearID.iYearID.ToString() + " cv on cf.iFieldId = cv.iUniqueId where cf.sCaption = '" + (sCaption ?? string.Empty).Replace("'", "''") + "' and cv.iVoucherType=" + iVoucherType.ToString();
                DataSet dsData = objBLReg.GetData(strSql, ref strErr, iCompId);
                if (dsData != null)
                {
                    if (dsData.Tables[0].Rows.Count > 0)
                    {
                        // Column 0 is cv.sFieldName. The caption, data type and module columns are
                        // selected but not read.
                        strFieldname = Convert.ToString(dsData.Tables[0].Rows[0][0]);
                    }
                    else
                    {
                        // A missing field is logged, but not reported through strError.
                        FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetFieldName :  " + sCaption + " fied is not available in "+iVoucherType.ToString());
                    }
                }
                // When GetData returns null, nothing is logged and the empty string comes back,
                // the same result as no match.
                return strFieldname;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetFieldName : " + ex.Message);
                // On an exception, the empty string matches the no-match result, so only strError
                // tells the two apart.
                strError = ex.Message;
                return "";
            }
        }

        /// <summary>
        /// Returns the master name for the master type id. It returns an empty string when no row
        /// matches and null when the query fails, so callers must handle both.
        /// </summary>
        public string GetMasterNameByiMasterTypeId(int iCompId,int iTag, ref string strError)
        {
            // Stays empty when the query succeeds but no master matches.
            string strFieldname = string.Empty;
            try
            {
                string strErr = string.Empty;
                // iTag is an int, so the SQL holds digits only.
                string strSql = "select sMasterName from cCore_MasterDef where iMasterTypeId=" + iTag.ToString();
                DataSet dsData = objBLReg.GetData(strSql, ref strErr, iCompId);
                if (dsData != null)
                {
                    if (dsData.Tables[0].Rows.Count > 0)
                    {
                        // Only the first row is used if several masters share the id.
                        strFieldname = Convert.ToString(dsData.Tables[0].Rows[0][0]);
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetMasterNameByiMasterTypeId : GetData - " + strErr);
                    // Null is returned only here and in the catch. A successful query with no row
                    // returns the empty string.
                    strError = strErr;
                    return null;
                }
                
            }
            catch(Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetMasterNameByiMasterTypeId : " + ex.Message);
                strError = ex.Message;
                return null;
            }
            return strFieldname;
        }
        /// <summary>
        /// Lists the field mappings of one return, voucher type and section. The sBType value is
        /// matched against sSectionName. Rows with iNatureOfDocument 2 are left out. Returns an
        /// empty list if the query fails, but null if an exception is thrown.
        /// </summary>
        public List<GSTFieldsMapping> GetVoucherMappingDatabyRnVtBt(int iCompId,string sRetrunName, int iVType, string sBType,int iNatureOfDocument, ref string strError)
        {
            // Created before the try, so a null DataSet returns this empty list. Only an exception
            // returns null.
            List<GSTFieldsMapping> lstGt = new List<GSTFieldsMapping>();
            GSTFieldsMapping objGt = new GSTFieldsMapping();
            try
            {
                string strErr = string.Empty;
                // Read once so that both table names use the same year, for example
                // cGST_Sections_3 joined to cGST_Sectiondetails_3.
                int iYearid = GetiYearID.iYearID;
                // Single quotes in the return and section names are doubled. The <> 2 filter also
                // drops rows whose iNatureOfDocument is null, since the comparison is not true for
                // null in SQL.
                string strSql = "SELECT * FROM cGST_Sections_" + iYearid.ToString() + " s join  cGST_Sectiondetails_" + iYearid.ToString() + " sd on s.iSId=sd.iSId WHERE s.sRetrunName = '" + (sRetrunName ?? string.Empty).Replace("'", "''") + "' and s.iVoucherType=" + iVType.ToString() + " and s.sSectionName='" + (sBType ?? string.Empty).Replace("'", "''") + "' and (s.iNatureOfDocument <> 2) ";
                DataSet dsData = objBLReg.GetData(strSql, ref strErr, iCompId);
                if (dsData != null)
                {
                    // One GSTFieldsMapping is built per joined row, in the order the query returns
                    // them.
                    for (int i = 0; i < dsData.Tables[0].Rows.Count; i++)
                    {
                        objGt = new GSTFieldsMapping();
                        DataRow dsRow = dsData.Tables[0].Rows[i];
                        // No null handling on these two ids. A database null throws and the call
                        // returns null; the string columns below become empty instead.
                        objGt.iSDId = Convert.ToInt32(dsRow["iSDId"]);
                        objGt.iSId = Convert.ToInt32(dsRow["iSId"]);
                        objGt.sParameterName = Convert.ToString(dsRow["sParameterName"]);
                        objGt.sFocusFieldName = Convert.ToString(dsRow["sFocusFieldName"]);
                        objGt.sColumn = Convert.ToString(dsRow["sColumn"]);
                        objGt.sTableName = Convert.ToString(dsRow["sTableName"]);
                        objGt.sTablePkey = Convert.ToString(dsRow["sTablePkey"]);
                        objGt.sJoinTableName = Convert.ToString(dsRow["sJoinTableName"]);
                        objGt.sJoinPKey = Convert.ToString(dsRow["sJoinPKey"]);
                        // A database null reads as an empty string and is mapped to 0 instead of
                        // throwing.
                        objGt.iHBSFM = Convert.ToString(dsRow["iHBSFM"])==""?0: Convert.ToInt32(dsRow["iHBSFM"]);
                        // A database null is treated as false in the same way.
                        objGt.bCustField = Convert.ToString(dsRow["bCustField"]) == "" ? false : Convert.ToBoolean(dsRow["bCustField"]);
                        lstGt.Add(objGt);
                    }
                }
                else
                {
                    // A failed query is logged only. strError is not set, and the empty list is
                    // returned.
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetVoucherMappingDatabyRnVtBt : GetData - " + strErr);
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetVoucherMappingDatabyRnVtBt : " + ex.Message);
                // An exception here discards any mappings already read, since null is returned.
                strError = ex.Message;
                return null;
            }
            return lstGt;
        }
        /// <summary>
        /// Loads every section mapping of a return in the current year's table. It returns null
        /// when the query fails and an empty list when the return has no sections.
        /// </summary>
        public List<VoucherMapping> GetSectionsDataByRetrunName(int iCompId,string sRetrunName, ref string strError)
        {
            // Filled only on success; an empty result means the return has no sections this year.
            List<VoucherMapping> lstVoucherMapping = new List<VoucherMapping>();
            try
            {
                VoucherMapping objVoucherMapping = new VoucherMapping();
                string strErr = string.Empty;
                // Single quotes in the return name are doubled and a null name becomes an empty
                // string. Every column is selected, but only the ones read below are mapped.
                string strSql = "select * from cGST_Sections_" + GetiYearID.iYearID.ToString() + " where sRetrunName = '" + (sRetrunName ?? string.Empty).Replace("'", "''") + "'";
                DataSet dsData = objBLReg.GetData(strSql, ref strErr, iCompId);
                if (dsData != null)
                {
                    for (int i = 0; i < dsData.Tables[0].Rows.Count; i++)
                    {
                        // A new object per row, so the list entries do not share state.
                        objVoucherMapping = new VoucherMapping();
                        DataRow dsRow = dsData.Tables[0].Rows[i];
                        objVoucherMapping.iSId = Convert.ToInt32(dsRow["iSId"]);
                        // Convert.ToString turns a database null into an empty string, so the two
                        // text columns never throw.
                        objVoucherMapping.sRetrunName = Convert.ToString(dsRow["sRetrunName"]);
                        objVoucherMapping.sSectionName = Convert.ToString(dsRow["sSectionName"]);
                        // No null handling on these columns: a database null throws here, and the
                        // whole call then returns null.
                        objVoucherMapping.iNatureOfDocument = Convert.ToInt32(dsRow["iNatureOfDocument"]);
                        objVoucherMapping.iVoucherType = Convert.ToInt32(dsRow["iVoucherType"]);
                        // The four flags are read with Convert.ToBoolean and have no null handling
                        // either.
                        objVoucherMapping.bBTypeselection = Convert.ToBoolean(dsRow["bBTypeselection"]);
                        objVoucherMapping.bCreateExtrafieldsIndiffTab = Convert.ToBoolean(dsRow["bCreateExtrafieldsIndiffTab"]);
                        objVoucherMapping.bEWaybill = Convert.ToBoolean(dsRow["bEWaybill"]);
                        objVoucherMapping.bValidateGSTIN = Convert.ToBoolean(dsRow["bValidateGSTIN"]);
                        lstVoucherMapping.Add(objVoucherMapping);
                    }
                }
                else
                {
                    // The log tag is GetSectionsData, not this method's name.
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetSectionsData : GetData - " + strErr);
                    strError = strErr;
                    return null;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetSectionsData : " + ex.Message);
                // The exception discards any rows already mapped, since null is returned.
                strError = ex.Message;
                return null;
            }
            // Reached only after a successful query, with one entry per section row.
            return lstVoucherMapping;
        }

    }
}
