/*
 * Adds missing custom header fields to GST-related voucher types: e-invoice shipping and dispatch
 * details, an export/import point PIN, amendment reference fields, GSTR-2A online return fields,
 * and e-way bill tracking fields. Each public method follows the same path. It picks the voucher
 * types, either from fixed IDs or from a mapping returned by a GetSectionsData… helper. It asks
 * objBLGen.CheckVoucherHdrBodyFlds whether each field already exists and queues a
 * ClsVoucherFieldsCreation description only for absent ones. It then hands the queue to
 * Focus8FieldCreation or SaveVoucherFields. Because existing fields are skipped, running a method
 * again creates only what is still missing. A method returns false with a message in its ref error
 * string when it catches an exception or a required lookup yields null; otherwise it returns true.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.Data.OleDb;
using Control = System.Windows.Controls.Control;
using Microsoft.Win32;
using System.Web.Script.Serialization;
using System.Windows.Media.Effects;
using System.Windows;
using DataTable = System.Data.DataTable;

using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using ClosedXML.Excel;

namespace DradeVel.BL
{
    public partial class BLPreferences
    {
        /// <summary>
        /// Creates shipping and dispatch header fields on four sales voucher types. It also adds a
        /// PIN field to sales types, sales returns and debit/credit notes, according to each type's
        /// e-way bill setting. Finally it moves four existing fields on voucher types 3840 and 4096
        /// into the "Shipping Details" group. The sales-type fields go to the "e-Invoice" group,
        /// and every PIN goes to "Shipping Details".
        /// </summary>
        public bool EInvoiceValrenixFieldsCreation(int iCompId, ref string strError)
        {
            try
            {
                // sError is shared by every helper call below and is overwritten each time.
                // Nothing reads it, so helper errors never reach strError; only a caught exception
                // does.
                string sError = string.Empty; string sGroupName = "e-Invoice";
                //Sales
                List<IdNameTag> lstVtypes = new List<IdNameTag>() {
                    new IdNameTag{ ID = 3328, Name = "Sales Invoices", Tag = (objBLGen.IsEWayBillEnabled(3328, ref sError) ? 1 : 0) } ,
                    new IdNameTag{ ID = 3332, Name = "Sales Export", Tag = (objBLGen.IsEWayBillEnabled(3332, ref sError) ? 1 : 0) } ,
                    new IdNameTag{ ID = 3333, Name = "Sales Inclusive", Tag = (objBLGen.IsEWayBillEnabled(3333, ref sError) ? 1 : 0) },
                    new IdNameTag{ ID = 3334, Name = "Sales RCM", Tag = (objBLGen.IsEWayBillEnabled(3334, ref sError) ? 1 : 0) }
                };
                // Tag records whether e-way bill is enabled: it is 1 when IsEWayBillEnabled
                // returns true, else 0. Debit and Credit Notes Sales are fixed at 0, but their Tag
                // is never read, because the loop below gives them a PIN check regardless.
                List<IdNameTag> lstVtypesMandatoryFlds = new List<IdNameTag>() {
                    new IdNameTag{ ID = 1792, Name = "Sales Returns", Tag = (objBLGen.IsEWayBillEnabled(1792, ref sError) ? 1 : 0) } ,
                    new IdNameTag{ ID = 3840, Name = "Debit Notes Sales", Tag = 0 },
                    new IdNameTag{ ID = 4096, Name = "Credit Notes Sales", Tag = 0 }
                };
                // The State and City master type IDs are looked up once and reused for every
                // voucher type. They decide whether the city and state fields become master-linked
                // lookups or plain text.
                int iStateMasterTypeId = objBLGen.GetMasterTypeId(iCompId, "State", "Core", ref sError);
                int iCityMasterTypeId = objBLGen.GetMasterTypeId(iCompId, "City", "Core", ref sError);
                // Each voucher type gets its own list and its own Focus8FieldCreation call, so the
                // fields of one type are submitted before the next type is checked.
                foreach (IdNameTag oVt in lstVtypes)
                {
                    // Every field in this block is a header field (bBody = false), editable and
                    // visible. The guard in front of each Add means only fields that
                    // CheckVoucherHdrBodyFlds reports as absent are queued.
                    List<ClsVoucherFieldsCreation> lstVoucherFlds = new List<ClsVoucherFieldsCreation>();
                    //Shipping Details
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, oVt.ID, "ShiptoLegalName", 1, ref sError)) lstVoucherFlds.Add(new ClsVoucherFieldsCreation() { sCaption = "Ship to Legal Name", sFieldName = "ShiptoLegalName", iVoucherType = oVt.ID, iDataTypeId = 0, iDisplayControlId = 0, bBody = false, sColumnToType = "nvarchar(100)", iMaxSize = 100, bReadOnly = false, bHidden = false, FormulaBehaviour = 0 });
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, oVt.ID, "TradeName", 1, ref sError)) lstVoucherFlds.Add(new ClsVoucherFieldsCreation() { sCaption = "Trade Name", sFieldName = "TradeName", iVoucherType = oVt.ID, iDataTypeId = 0, iDisplayControlId = 0, bBody = false, sColumnToType = "nvarchar(100)", iMaxSize = 100, bReadOnly = false, bHidden = false, FormulaBehaviour = 0 });
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, oVt.ID, "ShiptoAddress1", 1, ref sError)) lstVoucherFlds.Add(new ClsVoucherFieldsCreation() { sCaption = "Ship to Address1", sFieldName = "ShiptoAddress1", iVoucherType = oVt.ID, iDataTypeId = 0, iDisplayControlId = 0, bBody = false, sColumnToType = "nvarchar(100)", iMaxSize = 100, bReadOnly = false, bHidden = false, FormulaBehaviour = 0 });
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, oVt.ID, "ShiptoAddress2", 1, ref sError)) lstVoucherFlds.Add(new ClsVoucherFieldsCreation() { sCaption = "Ship to Address2", sFieldName = "ShiptoAddress2", iVoucherType = oVt.ID, iDataTypeId = 0, iDisplayControlId = 0, bBody = false, sColumnToType = "nvarchar(100)", iMaxSize = 100, bReadOnly = false, bHidden = false, FormulaBehaviour = 0 });
                    // City and state fields switch type on the master lookup. If GetMasterTypeId
                    // returned 7, the field gets iMasterTypeId 7, iMasterLink 7, data type 12 and
                    // display control 4. If it returned 0, it falls back to data type 0 and
                    // display control 0, but keeps the nvarchar(60) column.
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, oVt.ID, "ShiptoCity", 1, ref sError)) lstVoucherFlds.Add(new ClsVoucherFieldsCreation() { sCaption = "Ship to City", sFieldName = "ShiptoCity", iVoucherType = oVt.ID, iMasterTypeId = iCityMasterTypeId, iDataTypeId = (iCityMasterTypeId > 0 ? 12 : 0), iDisplayControlId = (iCityMasterTypeId > 0 ? 4 : 0), bBody = false, sColumnToType = "nvarchar(60)", iMaxSize = 60, bReadOnly = false, bHidden = false, FormulaBehaviour = 0, iMasterLink = iCityMasterTypeId, sMandatoryFields = "iMasterId,sName" });
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, oVt.ID, "ShiptoPIN", 1, ref sError)) lstVoucherFlds.Add(new ClsVoucherFieldsCreation() { sCaption = "Ship to PIN", sFieldName = "ShiptoPIN", iVoucherType = oVt.ID, iDataTypeId = 0, iDisplayControlId = 0, bBody = false, sColumnToType = "nvarchar(20)", iMaxSize = 20, bReadOnly = false, bHidden = false, FormulaBehaviour = 0 });
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, oVt.ID, "ShiptoState", 1, ref sError)) lstVoucherFlds.Add(new ClsVoucherFieldsCreation() { sCaption = "Ship to State", sFieldName = "ShiptoState", iVoucherType = oVt.ID, iMasterTypeId = iStateMasterTypeId, iDataTypeId = (iStateMasterTypeId > 0 ? 12 : 0), iDisplayControlId = (iStateMasterTypeId > 0 ? 4 : 0), bBody = false, sColumnToType = "nvarchar(60)", iMaxSize = 60, bReadOnly = false, bHidden = false, FormulaBehaviour = 0, iMasterLink = iStateMasterTypeId, sMandatoryFields = "iMasterId,sName" });
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, oVt.ID, "DispatchfromName", 1, ref sError)) lstVoucherFlds.Add(new ClsVoucherFieldsCreation() { sCaption = "Dispatch from Name", sFieldName = "DispatchfromName", iVoucherType = oVt.ID, iDataTypeId = 0, iDisplayControlId = 0, bBody = false, sColumnToType = "nvarchar(100)", iMaxSize = 100, bReadOnly = false, bHidden = false, FormulaBehaviour = 0 });
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, oVt.ID, "DispatchfromAddress1", 1, ref sError)) lstVoucherFlds.Add(new ClsVoucherFieldsCreation() { sCaption = "Dispatch from Address1", sFieldName = "DispatchfromAddress1", iVoucherType = oVt.ID, iDataTypeId = 0, iDisplayControlId = 0, bBody = false, sColumnToType = "nvarchar(100)", iMaxSize = 100, bReadOnly = false, bHidden = false, FormulaBehaviour = 0 });
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, oVt.ID, "DispatchfromAddress2", 1, ref sError)) lstVoucherFlds.Add(new ClsVoucherFieldsCreation() { sCaption = "Dispatch from Address2", sFieldName = "DispatchfromAddress2", iVoucherType = oVt.ID, iDataTypeId = 0, iDisplayControlId = 0, bBody = false, sColumnToType = "nvarchar(100)", iMaxSize = 100, bReadOnly = false, bHidden = false, FormulaBehaviour = 0 });
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, oVt.ID, "DispatchfromCity", 1, ref sError)) lstVoucherFlds.Add(new ClsVoucherFieldsCreation() { sCaption = "Dispatch from City", sFieldName = "DispatchfromCity", iVoucherType = oVt.ID, iMasterTypeId = iCityMasterTypeId, iDataTypeId = (iCityMasterTypeId > 0 ? 12 : 0), iDisplayControlId = (iCityMasterTypeId > 0 ? 4 : 0), bBody = false, sColumnToType = "nvarchar(60)", iMaxSize = 60, bReadOnly = false, bHidden = false, FormulaBehaviour = 0, iMasterLink = iCityMasterTypeId, sMandatoryFields = "iMasterId,sName" });
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, oVt.ID, "DispatchfromPIN", 1, ref sError)) lstVoucherFlds.Add(new ClsVoucherFieldsCreation() { sCaption = "Dispatch from PIN", sFieldName = "DispatchfromPIN", iVoucherType = oVt.ID, iDataTypeId = 0, iDisplayControlId = 0, bBody = false, sColumnToType = "nvarchar(20)", iMaxSize = 20, bReadOnly = false, bHidden = false, FormulaBehaviour = 0 });
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, oVt.ID, "DispatchfromState", 1, ref sError)) lstVoucherFlds.Add(new ClsVoucherFieldsCreation() { sCaption = "Dispatch from State", sFieldName = "DispatchfromState", iVoucherType = oVt.ID, iMasterTypeId = iStateMasterTypeId, iDataTypeId = (iStateMasterTypeId > 0 ? 12 : 0), iDisplayControlId = (iStateMasterTypeId > 0 ? 4 : 0), bBody = false, sColumnToType = "nvarchar(60)", iMaxSize = 60, bReadOnly = false, bHidden = false, FormulaBehaviour = 0, iMasterLink = iStateMasterTypeId, sMandatoryFields = "iMasterId,sName" });
                    // Called even when every field already exists, in which case the list passed
                    // is empty.
                    Focus8FieldCreation(sGroupName, lstVoucherFlds);
                    // A PIN field is added only for sales types whose e-way bill check returned
                    // false. A fresh list is used so the shipping fields just submitted are not
                    // sent a second time.
                    if (Convert.ToInt32(oVt.Tag) == 0)
                    {
                        lstVoucherFlds = new List<ClsVoucherFieldsCreation>();
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, oVt.ID, "PIN", 1, ref sError))
                        {
                            lstVoucherFlds.Add(new ClsVoucherFieldsCreation() { sCaption = "PIN", sFieldName = "PIN", iVoucherType = oVt.ID, iDataTypeId = 0, iDisplayControlId = 0, bBody = false, sColumnToType = "nvarchar(20)", iMaxSize = 20, bReadOnly = false, bHidden = false, FormulaBehaviour = 0 });
                            Focus8FieldCreation("Shipping Details", lstVoucherFlds);
                        }
                    }
                }
                // One shared list collects the PIN fields for all three mandatory-field voucher
                // types. It is submitted in a single Focus8FieldCreation call after the loop.
                List<ClsVoucherFieldsCreation> lstMandatoryFlds = new List<ClsVoucherFieldsCreation>();
                foreach (IdNameTag oVt in lstVtypesMandatoryFlds)
                {
                    // Sales Returns (1792) follow the same rule as the sales types: they get a PIN
                    // only when e-way bill is not enabled. Debit and credit notes in the else
                    // branch get one whenever it is missing.
                    if (oVt.ID == 1792)
                    { //Sales Returns
                        if (Convert.ToInt32(oVt.Tag) == 0)
                        {
                            if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, oVt.ID, "PIN", 1, ref sError)) lstMandatoryFlds.Add(new ClsVoucherFieldsCreation() { sCaption = "PIN", sFieldName = "PIN", iVoucherType = oVt.ID, iDataTypeId = 0, iDisplayControlId = 0, bBody = false, sColumnToType = "nvarchar(20)", iMaxSize = 20, bReadOnly = false, bHidden = false, FormulaBehaviour = 0 });
                        }
                    }
                    else
                    { //Debit Notes Sales, Credit Notes
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, oVt.ID, "PIN", 1, ref sError)) lstMandatoryFlds.Add(new ClsVoucherFieldsCreation() { sCaption = "PIN", sFieldName = "PIN", iVoucherType = oVt.ID, iDataTypeId = 0, iDisplayControlId = 0, bBody = false, sColumnToType = "nvarchar(20)", iMaxSize = 20, bReadOnly = false, bHidden = false, FormulaBehaviour = 0 });
                    }
                }
                // Runs even when the list is empty, which happens when every PIN already exists or
                // is not needed.
                Focus8FieldCreation("Shipping Details", lstMandatoryFlds);
                // The table name carries the current year ID, so iYearID 5 targets
                // cCore_VoucherFields_5. This statement runs on every call, not only when fields
                // were created. It sets the group to 'Shipping Details' and unhides the four
                // listed fields on voucher types 3840 and 4096.
                string sSql = "UPDATE cCore_VoucherFields_" + GetiYearID.iYearID.ToString() + " set sGroupName = 'Shipping Details',bHidden = 0 " +
                    "WHERE iVoucherType IN (3840,4096) AND sFieldName IN ('ShippingAddress1','ShippingAddress2','City','StateName')";
                // The affected-row count and any sError from this update are not checked, so the
                // method returns true whatever the update did.
                int iExec = objBLReg.GetExecute(sSql, ref sError, iCompId);

                return true;
            }
            catch (Exception ex)
            {
                // The log line names the method through reflection. ex.Message is then copied to
                // strError for the caller.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] " + System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
                strError = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Creates a single ExpImpPointPin header field on the given voucher type, in the "E-Way
        /// Bill" group. It saves the field directly through SaveVoucherFields instead of
        /// Focus8FieldCreation.
        /// </summary>
        public bool ExpImpPointPinFieldCreation(int iCompId, int iVType, ref string strError)
        {
            try
            {
                string sError = string.Empty;
                string sGroupName = string.Empty;
                List<ClsVoucherFieldsCreation> lstVtypes = new List<ClsVoucherFieldsCreation>();
                // The field is queued only when it does not already exist. The list therefore
                // holds zero or one item.
                if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVType, "ExpImpPointPin", 1, ref sError))
                {
                    // iMaxSize is 6 while the column is declared nvarchar(10).
                    lstVtypes.Add(new ClsVoucherFieldsCreation()
                    {
                        sGroupName = "E-Way Bill",
                        sCaption = "ExpImp Point Pin",
                        sFieldName = "ExpImpPointPin",
                        iVoucherType = iVType,
                        iDataTypeId = 0,
                        iDisplayControlId = 0,
                        bBody = false,
                        sColumnToType = "nvarchar(10)",
                        iMaxSize = 6,
                        bReadOnly = false,
                        bHidden = false,
                        FormulaBehaviour = 0
                    });
                }
                // Each queued field is saved with the empty sGroupName as the group argument,
                // while the field itself carries sGroupName "E-Way Bill". iErrorCode is reset per
                // item and not inspected afterwards, so a save error code does not change the true
                // result.
                if (lstVtypes.Count > 0)
                {
                    for (int i = 0; i < lstVtypes.Count; i++)
                    {
                        int iErrorCode = 0;
                        SaveVoucherFields(lstVtypes[i], sGroupName, ref iErrorCode);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // Logs under a fixed label rather than the reflected method name, then returns the
                // message through strError.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] eTINVoucherFieldCreation : " + ex.Message);
                strError = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Adds the RefDoc and RefDate header fields to every voucher type mapped for amendment
        /// sections. All queued fields are submitted in one Focus8FieldCreation call.
        /// </summary>
        public bool AmendmentFieldsCreation(int iCompId, ref string sErrMsg)
        {
            try
            {
                string sError = string.Empty;
                string sGroupName = string.Empty;
                List<ClsVoucherFieldsCreation> lstVtypes = new List<ClsVoucherFieldsCreation>();
                // A null mapping means the lookup failed. Its sError becomes the caller's message
                // and nothing is created. An empty list is not an error: the method still calls
                // Focus8FieldCreation with an empty list and returns true.
                List<VoucherMapping> lstSect = GetSectionsDataforAmendmentFields(iCompId, ref sError);
                if (lstSect == null)
                {
                    sErrMsg = sError;
                    return false;
                }
                for (int i = 0; i < lstSect.Count; i++)
                {
                    int iVoucherType = lstSect[i].iVoucherType;
                    // Sections whose voucher type is zero or negative are skipped.
                    if (iVoucherType > 0)
                    {
                        // sGroupName is set but never reset. Once any section has
                        // bCreateExtrafieldsIndiffTab, "GST" is used for the whole batch, because
                        // the group is applied once after the loop. With no such section the group
                        // stays empty.
                        if (lstSect[i].bCreateExtrafieldsIndiffTab) sGroupName = "GST";
                        // RefDoc is stored as nvarchar(60) with iMaxSize 50.
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "RefDoc", 1, ref sError))
                        {
                            lstVtypes.Add(new ClsVoucherFieldsCreation()
                            {
                                sCaption = "Ref.Doc",
                                sFieldName = "RefDoc",
                                iVoucherType = iVoucherType,
                                iDataTypeId = 0,
                                iDisplayControlId = 0,
                                bBody = false,
                                sColumnToType = "nvarchar(60)",
                                iMaxSize = 50,
                                bReadOnly = false,
                                bHidden = false,
                                FormulaBehaviour = 0
                            });
                        }
                        // RefDate uses data type 4 with an int column of size 4, unlike the
                        // text-based RefDoc.
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "RefDate", 1, ref sError))
                        {
                            lstVtypes.Add(new ClsVoucherFieldsCreation()
                            {
                                sCaption = "Ref.Date",
                                sFieldName = "RefDate",
                                iVoucherType = iVoucherType,
                                iDataTypeId = 4,
                                iDisplayControlId = 0,
                                bBody = false,
                                sColumnToType = "int",
                                iMaxSize = 4,
                                bReadOnly = false,
                                bHidden = false,
                                FormulaBehaviour = 0
                            });
                        }
                    }
                }
                // A voucher type listed in several sections is checked again each time. The
                // existence check runs against the database, not against this list, so a type can
                // be queued more than once.
                Focus8FieldCreation(sGroupName, lstVtypes);
                return true;
            }
            catch (Exception ex)
            {
                // Logs under a fixed label, then hands the exception message back through sErrMsg.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] VoucherAddInFieldsCreation : " + ex.Message);
                sErrMsg = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Adds a FiledDate field to every voucher type mapped for GSTR-2A online returns. It adds
        /// an ITCEligible choice field only for the B2B, IMP and CN-Purchase sections. Everything
        /// is submitted together at the end.
        /// </summary>
        public bool GSTR2AOnlineFieldsCreation(int iCompId, ref string strError)
        {
            try
            {
                string sError = string.Empty;
                string sGroupName = string.Empty;
                List<ClsVoucherFieldsCreation> lstVtypes = new List<ClsVoucherFieldsCreation>();
                // A null mapping aborts with the lookup's error. An empty mapping produces an
                // empty batch and a true result.
                List<VoucherMapping> lstSect = GetSectionsDataforGSTR2AonlineReturns(iCompId, ref sError);
                if (lstSect == null)
                {
                    strError = sError;
                    return false;
                }
                for (int i = 0; i < lstSect.Count; i++)
                {
                    int iVoucherType = lstSect[i].iVoucherType;
                    if (iVoucherType > 0)
                    {
                        // As in AmendmentFieldsCreation, the group becomes "GST" for the whole
                        // batch once any section sets the flag.
                        if (lstSect[i].bCreateExtrafieldsIndiffTab) sGroupName = "GST";
                        // FiledDate is a text field (data type 0, nvarchar(60)) with iMaxSize 10,
                        // not a date-typed field.
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "FiledDate", 1, ref sError))
                        {
                            lstVtypes.Add(new ClsVoucherFieldsCreation()
                            {
                                sCaption = "Filed Date",
                                sFieldName = "FiledDate",
                                iVoucherType = iVoucherType,
                                iDataTypeId = 0,
                                iDisplayControlId = 0,
                                bBody = false,
                                sColumnToType = "nvarchar(60)",
                                iMaxSize = 10,
                                bReadOnly = false,
                                bHidden = false,
                                FormulaBehaviour = 0
                            });
                        }
                        // The section name match is exact and case-sensitive, so for example "b2b"
                        // does not qualify.
                        if (lstSect[i].sSectionName == "B2B" || lstSect[i].sSectionName == "IMP" || lstSect[i].sSectionName == "CN-Purchase")
                        {
                            if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "ITCEligible", 1, ref sError))
                            {
                                // sDefaultValue alternates stored value and caption. It yields the
                                // choices 0 "NA", 1 "POS", 2 "16(4)", 3 "Rule 37-Reversed" and 4
                                // "Rule 37-Reclaimed", which are kept in an int column.
                                lstVtypes.Add(new ClsVoucherFieldsCreation()
                                {
                                    sCaption = "ITC Eligible",
                                    sFieldName = "ITCEligible",
                                    iVoucherType = iVoucherType,
                                    iDataTypeId = 9,
                                    iDisplayControlId = 2,
                                    bBody = false,
                                    sColumnToType = "int",
                                    iMaxSize = 4,
                                    bReadOnly = false,
                                    bHidden = false,
                                    sDefaultValue = "0,NA,1,POS,2,16(4),3,Rule 37-Reversed,4,Rule 37-Reclaimed",
                                    FormulaBehaviour = 0
                                });
                            }
                        }
                    }
                }
                // Every queued field is created under the single group chosen during the loop.
                Focus8FieldCreation(sGroupName, lstVtypes);
                return true;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] " + System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
                strError = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Adds e-way bill header fields to every voucher type returned by the e-way bill mapping.
        /// TransactionType is added always. Seven read-only tracking fields are added only when the
        /// e-way bill settings have iSendMsgType 2. All fields carry the "E-Way Bill" group on the
        /// field itself.
        /// </summary>
        public bool EwaybillFieldsCreationAfterMapping(int iCompId, ref string sErrMsg)
        {
            try
            {
                string sError = string.Empty;
                string sGroupName = string.Empty;
                List<ClsVoucherFieldsCreation> lstVtypes = new List<ClsVoucherFieldsCreation>();
                // A null mapping aborts with the lookup's error before any field is queued.
                List<VoucherMapping> lstSect = GetSectionsDataforEwaybillFields(iCompId, 0, ref sError);
                if (lstSect == null)
                {
                    sErrMsg = sError;
                    return false;
                }
                for (int i = 0; i < lstSect.Count; i++)
                {
                    int iVoucherType = lstSect[i].iVoucherType;
                    if (iVoucherType > 0)
                    {
                        // TransactionType's sDefaultValue pairs 0 with an empty caption, then 1
                        // "Regular", 2 "Bill To-Ship To", 3 "Bill From-Ship From" and 4
                        // "Combination of 2 and 3".
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "TransactionType", 1, ref sError))
                        {
                            lstVtypes.Add(new ClsVoucherFieldsCreation()
                            {
                                sGroupName = "E-Way Bill",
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

                        // The e-way bill settings are fetched again for each mapped voucher type,
                        // after that type's TransactionType has been queued. A null result returns
                        // false at once. Fields queued so far for earlier types are then never
                        // passed to Focus8FieldCreation.
                        GSTEWayBill oEWayBill = GetEWayBill(iCompId, ref sError);
                        if (oEWayBill == null)
                        {
                            sErrMsg = sError;
                            return false;
                        }
                        // All seven fields in this branch are bReadOnly = true and most are
                        // nvarchar(60). EWBReason is an int choice list of fourteen value/caption
                        // pairs starting with 0 and an empty caption. RemaingDistance uses data
                        // type 6 in an int column.
                        if (oEWayBill.iSendMsgType == 2)
                        {
                            if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "EWBReason", 1, ref sError))
                            {
                                lstVtypes.Add(new ClsVoucherFieldsCreation()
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
                            // The field name is spelled "RemaingDistance", and the existence check
                            // uses that same spelling, so both must stay in step.
                            if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "RemaingDistance", 1, ref sError))
                            {
                                lstVtypes.Add(new ClsVoucherFieldsCreation()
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
                            if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "EWBGenDt", 1, ref sError))
                            {
                                lstVtypes.Add(new ClsVoucherFieldsCreation()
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
                            if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "EWBValiduptoDt", 1, ref sError))
                            {
                                lstVtypes.Add(new ClsVoucherFieldsCreation()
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
                            if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "EWBCancelDt", 1, ref sError))
                            {
                                lstVtypes.Add(new ClsVoucherFieldsCreation()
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
                            if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "EWBRejectDt", 1, ref sError))
                            {
                                lstVtypes.Add(new ClsVoucherFieldsCreation()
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
                            if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "TripsheetNo", 1, ref sError))
                            {
                                lstVtypes.Add(new ClsVoucherFieldsCreation()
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
                            if (!objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "TripsheetDt", 1, ref sError))
                            {
                                lstVtypes.Add(new ClsVoucherFieldsCreation()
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
                    }
                }
                // sGroupName is never assigned in this method, so the group argument is empty.
                // Each field's own sGroupName carries "E-Way Bill".
                Focus8FieldCreation(sGroupName, lstVtypes);
                return true;
            }
            catch (Exception ex)
            {
                // Logs under a fixed label, then returns the exception message through sErrMsg.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] VoucherAddInFieldsCreation : " + ex.Message);
                sErrMsg = ex.Message;
                return false;
            }
        }

    }
}
