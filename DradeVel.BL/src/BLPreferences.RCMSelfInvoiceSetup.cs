/*
 * These members look up voucher and product data for GST handling and set up a reverse-charge
 * "Self Invoices" voucher type for one company. The lookup methods build SQL from integer
 * arguments and run it through objBLReg.GetData. On a null result or an exception they log to a
 * file and return a default value rather than throw. CreateRCMSelfInvoices picks a new voucher
 * type number, creates the voucher, renames its menu entries, adds five extra fields and three tax
 * fields, then clears inventory flags. Each save goes in-process when hosted under ASP.NET and
 * through a GST service request otherwise. InsertRCMTriggers filters a list of voucher types and
 * calls IsTriggerRCM for each one that remains.
 */
using Focus.Common.DataStructs;
using Focus.Conn;
using Focus.DatabaseFactory;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;
using Focus.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Windows;

namespace DradeVel.BL
{
    public partial class BLPreferences
    {
        /// <summary>
        /// Used only by CreateRCMSelfInvoices, to look up the master type id of the core Account
        /// master. It must be set before that method runs, or the NullReferenceException is caught
        /// and the method returns 0.
        /// </summary>
        private BL_General objBLGen;
        /// <summary>
        /// Runs every SQL statement in these methods against the company id passed in. If it is
        /// null, each method logs the exception and returns its default value.
        /// </summary>
        private BL_Registry objBLReg;
        /// <summary>
        /// This function is used to check whether given vouchertype is purchase or payment
        /// </summary>

        public string PurchasePaymentVoucher(int iCompId, int iVtype)
        {
            // Stays empty when the query returns no DataSet or throws, so callers can receive "",
            // "Purchase" or "Payments".
            string sResult = string.Empty;
            try
            {
                string sError = string.Empty;
                // Masking with 0xff00 keeps only the high byte of the voucher type, so a row comes
                // back only for types in the 0x03, 0x05 or 0x0A groups. For example, 0x0503 &
                // 0xff00 = 0x0500 matches, while 0x1501 & 0xff00 = 0x1500 does not. The table is
                // chosen by the current year id.
                string sSql = "select iVoucherType from cCore_Vouchers_" + GetiYearID.iYearID +
                          " where iVoucherType&0xff00 in (0x300,0x500,0xA00) and iVoucherType=" + iVtype;
                DataSet dSet = objBLReg.GetData(sSql, ref sError, iCompId);
                if (dSet == null)
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] PurchasePaymentVoucher : " + sError);
                }
                else
                {
                    // Any matching row means "Purchase". No row at all gives "Payments", so any
                    // type outside the three groups, including one that does not exist, is
                    // reported as Payments.
                    if (dSet.Tables[0].Rows.Count > 0)
                    {
                        sResult = "Purchase";
                    }
                    else
                    {
                        sResult = "Payments";
                    }
                }
                return sResult;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] PurchasePaymentVoucher : " + ex.Message);
                return sResult;
            }
        }

        public int GetProductCategory(int iCompId, int iProductId)
        {
            // -1 marks "no data or failure", which keeps it apart from the 0/1 flag the query
            // returns.
            int iResult = -1;
            try
            {
                string sError = string.Empty;
                // The CASE gives 0 for ProductCategory 2, 3 or 5 and 1 for anything else,
                // including a NULL category. For example, category 3 gives 0 and category 1 gives
                // 1. The inner join means a product with no GST row returns no row, and the method
                // returns -1.
                string sSql = "select Case when mup.ProductCategory in (2,3,5) then 0 else 1 End donotcalTax from vmCore_Product v join muCore_Product_GST mup on mup.iMasterId=v.iMasterId where v.iMasterId=" + iProductId;
                DataSet dSet = objBLReg.GetData(sSql, ref sError, iCompId);
                if (dSet == null)
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetProductCategory : " + sError);
                }
                else
                {
                    if (dSet.Tables[0].Rows.Count > 0)
                    {
                        // Only the first row is read, since the WHERE clause targets a single
                        // master id.
                        iResult = Convert.ToInt32(dSet.Tables[0].Rows[0][0]);
                    }
                }
                return iResult;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetProductCategory : " + ex.Message);
                return iResult;
            }
        }

        public string GetVoucherTypeName(int iCompId, int iVtype)
        {
            string sResult = string.Empty;
            try
            {
                string sError = string.Empty;
                // Uses the current year's voucher table. An unknown type, a failed query or an
                // exception all give an empty name.
                string sSql = "select sName from cCore_Vouchers_" + GetiYearID.iYearID +
                          "  where  iVoucherType=" + iVtype;
                DataSet dSet = objBLReg.GetData(sSql, ref sError, iCompId);
                if (dSet == null)
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetVoucherTypeName : " + sError);
                }
                else
                {
                    if (dSet.Tables[0].Rows.Count > 0)
                    {
                        sResult = Convert.ToString(dSet.Tables[0].Rows[0][0]);
                    }
                }
                return sResult;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetVoucherTypeName : " + ex.Message);
                return sResult;
            }
        }

        /// <summary>
        /// Returns 1 once the voucher itself was created, regardless of how the later field saves
        /// turned out. It returns 0 when creation did not succeed or when any step throws. The year
        /// id is taken from the argument here rather than from GetiYearID.
        /// </summary>
        public int CreateRCMSelfInvoices(int iYearid, int iComapnyId)
        {
            int iResult = 0;
            try
            {
                string sResult = string.Empty;
                // The new type number is the highest existing type in the 0x1500 group plus one.
                // For example, a maximum of 0x1503 gives 0x1504. The constant is appended as its
                // decimal form, 5376, which SQL Server compares the same way.
                string sSql = "select max(iVoucherType) + 1 iVoucherType from cCore_Vouchers_" + iYearid +
                              " where iVoucherType&0xff00 = " + 0x1500;
                int iVType = objBLReg.GetExecuteScalar(iComapnyId, sSql, ref sResult);

                // The new voucher is placed after every existing voucher of any type.
                sSql = "select max(ivoucherOrder) + 1 ivoucherOrder from cCore_Vouchers_" + iYearid;
                int iVOrder = objBLReg.GetExecuteScalar(iComapnyId, sSql, ref sResult);

                #region voucher
                VWVoucherTree objVT = new VWVoucherTree();
                objVT.BaseVoucher = "Shortages in Stock";
                objVT.IsInventory = false;
                objVT.IsParent = false;
                objVT.ReserveStock = 0;
                objVT.VoucherAbbr = "RCM";
                objVT.VoucherName = "Self Invoices";
                // Convert.ToInt16 throws OverflowException above 32767. The catch block then logs
                // it and returns 0.
                objVT.VoucherOrder = Convert.ToInt16(iVOrder);
                objVT.VoucherType = iVType;

                Output output = null;
                VoucherWiz objVW = new VoucherWiz();
                string Errors = "";
                // AppDomainAppId is non-null when running inside an ASP.NET application domain. In
                // that case VoucherWiz does the work directly; otherwise the request goes to the
                // GST service with the log id held in the WPF application's properties. The same
                // check picks the path for every save below.
                if (HttpRuntime.AppDomainAppId != null)
                {
                    Errors = objVW.CreateNewVoucher(objVT, iComapnyId, false);
                }
                else
                {
                    output = Connection.CallServeRequest(ServiceType.GST, new object[] {
                        Focus.Common.DataStructs.TransMethods.GESTCreateVoucher,
                        objVT,
                        Convert.ToInt32(Application.Current.Properties["LogId"])
                        });
                }
                #endregion

                // On the service path any non-null Output counts as success, without inspecting
                // its contents. On the in-process path, success requires an empty error string
                // from CreateNewVoucher.
                if (output != null || (HttpRuntime.AppDomainAppId != null && string.IsNullOrEmpty(Errors)))
                {
                    int iRes = 0;
                    string sMsg = string.Empty;
                    // Finds the menu row through the voucher named 'Self Invoices', so this name
                    // must match objVT.VoucherName above.
                    sSql = @"update mCore_Menu set sMenuName = 'mnuSelfInvoices', sMenuText = 'RCM Self Invoices' where iTypeId = (select iVoucherType from cCore_Vouchers_"
                            + iYearid + " where sName = 'Self Invoices')";
                    int iRetVal = objBLReg.GetExecute(sSql, ref sResult, iComapnyId);

                    // Updates the language captions for the same menu entry, reached by chaining
                    // the voucher-name lookup through mCore_Menu.
                    sSql = @"update cCore_MenuLanguages set sCaption = 'RCM Self Invoices' where iMenuId = (select iMenuId from mCore_Menu where iTypeId = (select iVoucherType from cCore_Vouchers_"
                           + iYearid + " where sName = 'Self Invoices'))";
                    iRetVal = objBLReg.GetExecute(sSql, ref sResult, iComapnyId);

                    // Selects by the abbreviation 'RCM', matching objVT.VoucherAbbr. Any other
                    // voucher in this year's table with that abbreviation is updated too.
                    sSql = @"update cCore_Vouchers_" + iYearid + " set bUpdateInv = 0 where sAbbr = 'RCM' ";

                    iRetVal = objBLReg.GetExecute(sSql, ref sResult, iComapnyId);

                    #region common fields
                    // Each extra field gets a fresh VWVoucherFields and VoucherWiz, tied to the
                    // new type through iVoucherType. Each save overwrites sMsg or output, so only
                    // the latest result is held.
                    objVW = new VoucherWiz();
                    VWVoucherFields objVF = new VWVoucherFields();
                    objVF.sCaption = "VNO";
                    objVF.sFieldName = "VNO";
                    objVF.iVoucherType = iVType;
                    objVF.sColumnToType = "nvarchar(60)";
                    objVF.iDataTypeId = 0;
                    objVF.iMaxSize = 60;
                    objVF.iMasterTypeId = 0;
                    objVF.bBody = true;
                    objVF.bHidden = false;
                    objVF.FormulaBehaviour = 0;
                    objVF.bReadOnly = false;
                    if (HttpRuntime.AppDomainAppId != null)
                    {
                        sMsg = objVW.SaveVoucherExtraFields(objVF, iComapnyId);
                    }
                    else
                    {
                        output = Connection.CallServeRequest(ServiceType.GST, new object[] {
                        Focus.Common.DataStructs.TransMethods.GESTSaveCommonGST,
                        objVF,
                        true
                        });
                    }

                    objVF = new VWVoucherFields();
                    objVW = new VoucherWiz();
                    objVF.sCaption = "Bill No";
                    objVF.sFieldName = "BillNo";
                    objVF.iVoucherType = iVType;
                    objVF.sColumnToType = "nvarchar(60)";
                    objVF.iDataTypeId = 0;
                    objVF.iMaxSize = 60;
                    objVF.iMasterTypeId = 0;
                    objVF.bBody = true;
                    objVF.bHidden = false;
                    objVF.FormulaBehaviour = 0;
                    objVF.bReadOnly = false;
                    if (HttpRuntime.AppDomainAppId != null)
                    {
                        sMsg = objVW.SaveVoucherExtraFields(objVF, iComapnyId);
                    }
                    else
                    {
                        output = Connection.CallServeRequest(ServiceType.GST, new object[] {
                        Focus.Common.DataStructs.TransMethods.GESTSaveCommonGST,
                        objVF,
                        true
                        });
                    }

                    // The Account master type id becomes both the master type and the link for the
                    // VendorAC field.
                    int iLedType = objBLGen.GetMasterTypeId(iComapnyId, "Account", "Core", ref sResult);

                    objVF = new VWVoucherFields();
                    objVW = new VoucherWiz();
                    // VendorAC is a header field (bBody false) with data type 12, linked to the
                    // Account master. It names iMasterId and sName in sMandatoryFields.
                    objVF.sCaption = "VendorAC";
                    objVF.sFieldName = "VendorAC";
                    objVF.iVoucherType = iVType;
                    objVF.iMasterTypeId = iLedType;
                    objVF.iDataTypeId = 12;
                    objVF.bBody = false;
                    objVF.sColumnToType = "nvarchar(60)";
                    objVF.iMaxSize = 60;
                    objVF.bReadOnly = false;
                    objVF.bHidden = false;
                    objVF.FormulaBehaviour = 0;
                    objVF.iMasterLink = iLedType;
                    objVF.sMandatoryFields = "iMasterId,sName";
                    if (HttpRuntime.AppDomainAppId != null)
                    {
                        sMsg = objVW.SaveVoucherExtraFields(objVF, iComapnyId);
                    }
                    else
                    {
                        output = Connection.CallServeRequest(ServiceType.GST, new object[] {
                        Focus.Common.DataStructs.TransMethods.GESTSaveCommonGST,
                        objVF,
                        true
                        });
                    }

                    // Bill Date is stored in an int column with data type 4, unlike the nvarchar
                    // text fields around it.
                    objVF = new VWVoucherFields();
                    objVW = new VoucherWiz();
                    objVF.sCaption = "Bill Date";
                    objVF.sFieldName = "BillDate";
                    objVF.iVoucherType = iVType;
                    objVF.sColumnToType = "int";
                    objVF.iDataTypeId = 4;
                    objVF.iMaxSize = 60;
                    objVF.iMasterTypeId = 0;
                    objVF.bBody = true;
                    objVF.bHidden = false;
                    objVF.FormulaBehaviour = 0;
                    objVF.bReadOnly = false;
                    if (HttpRuntime.AppDomainAppId != null)
                    {
                        sMsg = objVW.SaveVoucherExtraFields(objVF, iComapnyId);
                    }
                    else
                    {
                        output = Connection.CallServeRequest(ServiceType.GST, new object[] {
                        Focus.Common.DataStructs.TransMethods.GESTSaveCommonGST,
                        objVF,
                        true
                        });
                    }

                    // Remarks uses an nvarchar(100) column.
                    objVF = new VWVoucherFields();
                    objVW = new VoucherWiz();
                    objVF.sCaption = "Remarks";
                    objVF.sFieldName = "Remarks";
                    objVF.iVoucherType = iVType;
                    objVF.sColumnToType = "nvarchar(100)";
                    objVF.iDataTypeId = 0;
                    objVF.iMaxSize = 60;
                    objVF.iMasterTypeId = 0;
                    objVF.bBody = true;
                    objVF.bHidden = false;
                    objVF.FormulaBehaviour = 0;
                    objVF.bReadOnly = false;
                    if (HttpRuntime.AppDomainAppId != null)
                    {
                        sMsg = objVW.SaveVoucherExtraFields(objVF, iComapnyId);
                    }
                    else
                    {
                        output = Connection.CallServeRequest(ServiceType.GST, new object[] {
                        Focus.Common.DataStructs.TransMethods.GESTSaveCommonGST,
                        objVF,
                        true
                        });
                    }
                    #endregion

                    #region mandatory fields
                    // CGST, SGST and IGST are set up identically: default 0.00 with two decimals,
                    // position 3, iAddToNet 0, iAddToStock 2, a map created and no posting to
                    // accounts. In-process they go through SaveVoucherScreenFields with a fresh
                    // sequence of 0; otherwise they use GESTSaveMandateGST.
                    VWVoucherFields objVMF = new VWVoucherFields();
                    VoucherWiz objVMW = new VoucherWiz();
                    objVMF.sCaption = "CGST";
                    objVMF.sDefaultValue = "0.00";
                    objVMF.bDefault = true;
                    objVMF.bReadOnly = false;
                    objVMF.bHidden = false;
                    objVMF.bMandatory = false;
                    objVMF.FormulaBehaviour = 1;
                    objVMF.iAddToNet = 0;
                    objVMF.iAddToStock = 2;
                    objVMF.iDataTypeId = 6;
                    objVMF.bCreateMap = true;
                    objVMF.iNoDecimal = 2;
                    objVMF.iPosition = 3;
                    objVMF.bPostToAccount = false;
                    objVMF.bBody = true;
                    objVMF.iVoucherType = iVType;
                    if (HttpRuntime.AppDomainAppId != null)
                    {
                        int iSequence = 0;
                        iRes = objVMW.SaveVoucherScreenFields(objVMF, ref iSequence, iComapnyId);
                    }
                    else
                    {
                        output = Connection.CallServeRequest(ServiceType.GST, new object[] {
                        Focus.Common.DataStructs.TransMethods.GESTSaveMandateGST,
                        objVMF,
                        true
                        });
                    }

                    objVMF = new VWVoucherFields();
                    objVMW = new VoucherWiz();
                    objVMF.sCaption = "SGST";
                    objVMF.sDefaultValue = "0.00";
                    objVMF.bDefault = true;
                    objVMF.bReadOnly = false;
                    objVMF.bHidden = false;
                    objVMF.bMandatory = false;
                    objVMF.FormulaBehaviour = 1;
                    objVMF.iAddToNet = 0;
                    objVMF.iAddToStock = 2;
                    objVMF.iDataTypeId = 6;
                    objVMF.bCreateMap = true;
                    objVMF.iNoDecimal = 2;
                    objVMF.iPosition = 3;
                    objVMF.bPostToAccount = false;
                    objVMF.bBody = true;
                    objVMF.iVoucherType = iVType;
                    if (HttpRuntime.AppDomainAppId != null)
                    {
                        int iSequence = 0;
                        iRes = objVMW.SaveVoucherScreenFields(objVMF, ref iSequence, iComapnyId);
                    }
                    else
                    {
                        output = Connection.CallServeRequest(ServiceType.GST, new object[] {
                        Focus.Common.DataStructs.TransMethods.GESTSaveMandateGST,
                        objVMF,
                        true
                        });
                    }

                    objVMF = new VWVoucherFields();
                    objVMW = new VoucherWiz();
                    objVMF.sCaption = "IGST";
                    objVMF.sDefaultValue = "0.00";
                    objVMF.bDefault = true;
                    objVMF.bReadOnly = false;
                    objVMF.bHidden = false;
                    objVMF.bMandatory = false;
                    objVMF.FormulaBehaviour = 1;
                    objVMF.iAddToNet = 0;
                    objVMF.iAddToStock = 2;
                    objVMF.iDataTypeId = 6;
                    objVMF.bCreateMap = true;
                    objVMF.iNoDecimal = 2;
                    objVMF.iPosition = 3;
                    objVMF.bPostToAccount = false;
                    objVMF.bBody = true;
                    objVMF.iVoucherType = iVType;
                    if (HttpRuntime.AppDomainAppId != null)
                    {
                        int iSequence = 0;
                        iRes = objVMW.SaveVoucherScreenFields(objVMF, ref iSequence, iComapnyId);
                    }
                    else
                    {
                        output = Connection.CallServeRequest(ServiceType.GST, new object[] {
                        Focus.Common.DataStructs.TransMethods.GESTSaveMandateGST,
                        objVMF,
                        true
                        });
                    }
                    #endregion

                    // Success is set here, after all field saves, whatever those saves returned.
                    iResult = 1;

                    // Looks up the type again by abbreviation. A scalar result of 0 is taken as
                    // "not found", and the bInventory update is then skipped.
                    sSql = "select iVoucherType  from cCore_Vouchers_" + iYearid + " where sAbbr = 'RCM'";
                    int vTypeNew = objBLReg.GetExecuteScalar(iComapnyId, sSql, ref sResult);
                    if (vTypeNew != 0)
                    {
                        sSql = @"update cCore_Vouchers_" + iYearid + " set bInventory = 0 where iVoucherType=" + vTypeNew;
                        iRetVal = objBLReg.GetExecute(sSql, ref sResult, iComapnyId);
                    }
                }

                return iResult;
            }
            catch (Exception ex)
            {
                // Unlike the other methods, this logs to the UI log file.
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [BLPreferences] CreateRCMSelfInvoices : " + ex.Message);
                return iResult = 0;
            }
        }

        /// <summary>
        /// Entries whose Tag converts to 2 are dropped. For each remaining voucher type,
        /// IsTriggerRCM is called with the trigger name "ReverseChargeExceed" and the server URL. A
        /// result of 0 is logged with its error text, and the loop continues. The method returns 0
        /// on every path, so outcomes show up only in the log. A null list, or a Tag that cannot
        /// convert, is caught and logged.
        /// </summary>
        public int InsertRCMTriggers(int iCompId, List<IdNameTag> lstRCMVTypes, string sServerURL = "")
        {
            int iRetVal = 0;
            try
            {
                if (lstRCMVTypes.Count > 0)
                {
                    // Convert.ToInt32 maps a null Tag to 0, so entries without a tag are kept. A
                    // non-numeric string Tag throws FormatException, which ends the whole run
                    // through the catch block.
                    lstRCMVTypes = lstRCMVTypes.Where(x => Convert.ToInt32(x.Tag) != 2).ToList();
                    for (int index = 0; index < lstRCMVTypes.Count; index++)
                    {
                        String sErrors = string.Empty;
                        int iRes = 0;
                        iRes = IsTriggerRCM(iCompId, lstRCMVTypes[index].ID, "ReverseChargeExceed", ref sErrors, sServerURL);
                        if (iRes == 0)
                        {
                            FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] InsertRCMTriggers - IsTriggerRCM : " + sErrors);
                        }
                    }
                }

                return iRetVal;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] InsertRCMTriggers : " + ex.Message);
                return iRetVal = 0;
            }
        }

    }
}
