/*
 * Session-scoped wrappers that turn a caller's session id into the company id and, where needed,
 * the login id, calendar type and license flag, then forward the request to a business-layer
 * object. Most methods take a BL.Transactions, TranSettings.BL.Preference,
 * TranSettings.BL.VoucherWiz or VoucherPopups object from the ClassFactory singleton, create it
 * per call, and assign m_objCalType (and sometimes bInfPresent) before invoking one operation on
 * it. The business object is local to the call, so requests share no state beyond what the session
 * lookups return. SaveProductionOrder is the one method with branching logic. When the first save
 * returns ID -110, it derives a new production order number through the MRP process or the last
 * stored order, then saves again.
 */
#region NameSpaces

using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Activation;
using Focus.Common.DataStructs;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;
using System.ServiceModel.Web;
using Focus.MRP.DataStructs;
using DravaTra.DataStructs;

#endregion

namespace Focus.Transactions.Web
{
    public partial class Transaction : ITransaction, ISessionMgmt
    {
        /// <summary>
        /// Most wrappers below follow this shape: get the company id from the session, build a new
        /// BL.Transactions from the factory, give it the session's calendar type, and forward the
        /// caller's arguments with the company id appended last. The company id is never taken from
        /// the caller, only from the session.
        /// </summary>
        private DataLink[] LoadLinksData(DataLinkInput objInput, String strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            BL.Transactions objTransMas = ClassFactory.Instance.CreateTransactionObject();
            // The calendar type is set before the forwarded call because this object is used for
            // exactly one operation; assigning it afterwards would not affect this request.
            objTransMas.m_objCalType = GetCalType(strSessionId);
            return objTransMas.LoadLinksData(objInput, iCompanyId);
        }

        /// <summary>
        /// Public contract member. The master id is forwarded as given, and the rate list is scoped
        /// to the company found from the session id.
        /// </summary>
        public List<Transactions.DataStructs.CurrentRate> GetCurrentRateDetails(int iMasterID, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            BL.Transactions objTransMas = ClassFactory.Instance.CreateTransactionObject();
            objTransMas.m_objCalType = GetCalType(strSessionId);
            return objTransMas.GetCurrentRateDetails(iMasterID, iCompanyId);
        }
      
        /// <summary>
        /// Public contract member. The effective date travels as an int beside the rate object, and
        /// the returned string is whatever the business layer produces for the edit.
        /// </summary>
        public string EditCurrentRateDetails(Transactions.DataStructs.CurrentRate objCurrentRate, int iEffectiveDate, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            BL.Transactions objTransMas = ClassFactory.Instance.CreateTransactionObject();
            objTransMas.m_objCalType = GetCalType(strSessionId);
            return objTransMas.EditCurrentRateDetails(objCurrentRate, iEffectiveDate, iCompanyId);
        }

        /// <summary>
        /// Public contract member. It forwards the field array unchanged and returns the business
        /// layer's id-name pairs for the session's company.
        /// </summary>
        public IdNamePair[] GetDocumentViewFieldData(IdNamePair[] arrField, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            BL.Transactions objTransMas = ClassFactory.Instance.CreateTransactionObject();
            objTransMas.m_objCalType = GetCalType(strSessionId);
            return objTransMas.GetDocumentViewFieldData(arrField, iCompanyId);
        }

        /// <summary>
        /// Public contract member. It forwards the array of master type ids as is and returns the
        /// image-capable fields the business layer reports for them.
        /// </summary>
        public IdNamePair[] GetMasterImageFields(int[] arrMasterTypes, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            BL.Transactions objTransMas = ClassFactory.Instance.CreateTransactionObject();
            objTransMas.m_objCalType = GetCalType(strSessionId);
            return objTransMas.GetMasterImageFields(arrMasterTypes, iCompanyId);
        }

        /// <summary>
        /// Public contract member. Both the rate id and the item id are forwarded, so the business
        /// layer receives enough to identify the row within that item.
        /// </summary>
        public string DeleteCurrentRateDetails(int iCurrentRateID, int iItemId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            BL.Transactions objTransMas = ClassFactory.Instance.CreateTransactionObject();
            objTransMas.m_objCalType = GetCalType(strSessionId);
            return objTransMas.DeleteCurrentRateDetails(iCurrentRateID, iItemId, iCompanyId);
        }

        #region avoucher

        /// <summary>
        /// The EDI wrappers switch to TranSettings.BL.Preference from CreatePreferenceObject, but
        /// they keep the same sequence: company id from session, calendar type set, then one call.
        /// </summary>
        private IdNamePair SaveEDIData(EDIData objEDI, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            TranSettings.BL.Preference objTranMas = ClassFactory.Instance.CreatePreferenceObject();
            objTranMas.m_objCalType = GetCalType(strSessionId);
            return objTranMas.SaveEDIData(objEDI, iCompanyId);
        }

        /// <summary>
        /// The template id is forwarded directly. The single id-name pair returned is the business
        /// layer's answer for the delete.
        /// </summary>
        private IdNamePair DeleteEDIData(int iTemplateId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            TranSettings.BL.Preference objTranMas = ClassFactory.Instance.CreatePreferenceObject();
            objTranMas.m_objCalType = GetCalType(strSessionId);
            return objTranMas.DeleteEDIData(iTemplateId, iCompanyId);
        }

        /// <summary>
        /// The voucher type and the start and end dates are passed through as ints in the same
        /// order, and the result is a plain int array from the preference object.
        /// </summary>
        private int[] LaodEDIVoucherHeaders(int iVoucherType, int iStartDate, int iEndDate, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            TranSettings.BL.Preference objTranMas = ClassFactory.Instance.CreatePreferenceObject();
            objTranMas.m_objCalType = GetCalType(strSessionId);
            return objTranMas.LaodEDIVoucherHeaders(iVoucherType, iStartDate, iEndDate, iCompanyId);
        }

        /// <summary>
        /// Only the session's company id reaches the business layer. The template list has no other
        /// filter at this level.
        /// </summary>
        private IdNamePair[] LoadEDITemplates(string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            TranSettings.BL.Preference objTranMas = ClassFactory.Instance.CreatePreferenceObject();
            objTranMas.m_objCalType = GetCalType(strSessionId);
            return objTranMas.LoadEDITemplates(iCompanyId);
        }

        /// <summary>
        /// This loads one EDI definition by template id. It pairs with SaveEDIData, which takes the
        /// same EDIData shape back.
        /// </summary>
        private EDIData LoadEDIData(int iTemplateId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            TranSettings.BL.Preference objTranMas = ClassFactory.Instance.CreatePreferenceObject();
            objTranMas.m_objCalType = GetCalType(strSessionId);
            return objTranMas.LoadEDIData(iTemplateId, iCompanyId);
        }

        #endregion avoucher

        #region preference

        /// <summary>
        /// Inventory voucher list for the session's company, produced by the preference object.
        /// </summary>
        private IdNamePair[] LoadInventoryVouchers(string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            TranSettings.BL.Preference objTranMas = ClassFactory.Instance.CreatePreferenceObject();
            objTranMas.m_objCalType = GetCalType(strSessionId);
            return objTranMas.LoadInventoryVouchers(iCompanyId);
        }

        /// <summary>
        /// The voucher array and the reserve-stock array go to the business layer in the order
        /// received, and the bool result is returned unchanged.
        /// </summary>
        private bool UpdateInventoryVouchers(IdNamePair[] arrVouvhers, IdNamePair[] arrReserveStk, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            TranSettings.BL.Preference objTranMas = ClassFactory.Instance.CreatePreferenceObject();
            objTranMas.m_objCalType = GetCalType(strSessionId);
            return objTranMas.UpdateInventoryVouchers(arrVouvhers, arrReserveStk, iCompanyId);
        }

        /// <summary>
        /// All four preference arrays (currency, ARAP, document, posting) go in a single call, so
        /// the business layer receives them together rather than as separate updates.
        /// </summary>
        private bool UpdateFinancialAccount(TranSettings.DataStructs.CurrencyPrefData[] arrCurrency, TranSettings.DataStructs.ArapPrefDate[] arrArap,
                                    IdNamePair[] arrDoc, TranSettings.DataStructs.PostingPrefData[] arrPosting, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            TranSettings.BL.Preference objTranMas = ClassFactory.Instance.CreatePreferenceObject();
            objTranMas.m_objCalType = GetCalType(strSessionId);
            return objTranMas.UpdateFinancialAccount(arrCurrency, arrArap, arrDoc, arrPosting, iCompanyId);
        }

        /// <summary>
        /// The LoadFinancial* loaders below each take one voucher id. They return one slice of the
        /// financial preferences that UpdateFinancialAccount writes back as arrays.
        /// </summary>
        private TranSettings.DataStructs.VWVoucherSeries[] LoadFinancialDocument(int iVoucher, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            TranSettings.BL.Preference objTranMas = ClassFactory.Instance.CreatePreferenceObject();
            objTranMas.m_objCalType = GetCalType(strSessionId);
            return objTranMas.LoadFinancialDocument(iVoucher, iCompanyId);
        }

        /// <summary>
        /// Currency part of the financial preferences for the given voucher.
        /// </summary>
        private TranSettings.DataStructs.CurrencyPrefData LoadFinancialCurrency(int iVoucher, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            TranSettings.BL.Preference objTranMas = ClassFactory.Instance.CreatePreferenceObject();
            objTranMas.m_objCalType = GetCalType(strSessionId);
            return objTranMas.LoadFinancialCurrency(iVoucher, iCompanyId);
        }

        /// <summary>
        /// ARAP part of the financial preferences for the given voucher.
        /// </summary>
        private TranSettings.DataStructs.ArapPrefDate LoadFinancialARAP(int iVoucher, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            TranSettings.BL.Preference objTranMas = ClassFactory.Instance.CreatePreferenceObject();
            objTranMas.m_objCalType = GetCalType(strSessionId);
            return objTranMas.LoadFinancialARAP(iVoucher, iCompanyId);
        }

        /// <summary>
        /// Posting part of the financial preferences for the given voucher.
        /// </summary>
        private TranSettings.DataStructs.PostingPrefData LoadFinancialPosting(int iVoucher, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            TranSettings.BL.Preference objTranMas = ClassFactory.Instance.CreatePreferenceObject();
            objTranMas.m_objCalType = GetCalType(strSessionId);
            return objTranMas.LoadFinancialPosting(iVoucher, iCompanyId);
        }

        /// <summary>
        /// Unlike its neighbours, this method calls through the TranSettings.BL.IPreference
        /// interface on an object it never stores. No m_objCalType is assigned before
        /// LoadInventoryStock runs.
        /// </summary>
        private int LoadInventoryStock(int iVoucher, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            return ((TranSettings.BL.IPreference)ClassFactory.Instance.CreatePreferenceObject()).LoadInventoryStock(iVoucher, iCompanyId);
        }

        /// <summary>
        /// The login id comes from the caller here, not from the session. Only the company id and
        /// calendar type are derived from strSessionId.
        /// </summary>
        private string RaiseAutoIndent(int iLoginId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);
            return objTran.RaiseAutoIndent(iLoginId, iCompanyId);
        }

        /// <summary>
        /// This uses the same inputs as RaiseAutoIndent: the caller-supplied login id plus the
        /// session's company id.
        /// </summary>
        private bool UpdateAutoIndent(int iLoginId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);
            return objTran.UpdateAutoIndent(iLoginId, iCompanyId);
        }

        /// <summary>
        /// The voucher type and inventory tag are forwarded as is. The string returned is the
        /// business layer's last batch value.
        /// </summary>
        private string GetLastBatchUsed(int iVoucherType, int iInvTag, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);
            return objTran.GetLastBatchUsed(iVoucherType, iInvTag, iCompanyId);
        }

        /// <summary>
        /// The link id is passed twice: once whole and once masked to its low 16 bits. For example,
        /// iLinkId 196613 (0x30005) is forwarded as 196613 and as 5.
        /// </summary>
        private IdNamePair GetReservedQtyRemaining(long iTransactionId, int iLinkId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);
            return objTran.GetReservedQtyRemaining(iTransactionId, iLinkId, iLinkId & 0XFFFF, iCompanyId);
        }

        #endregion preference

        #region voucher wizard

        /// <summary>
        /// The voucher wizard wrappers use TranSettings.BL.VoucherWiz from CreateVoucherWizObject,
        /// with the calendar type set before the call.
        /// </summary>
        private IdNamePair[] LoadLinkedVouchers(int iVoucherType, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            TranSettings.BL.VoucherWiz objTranMas = ClassFactory.Instance.CreateVoucherWizObject();
            objTranMas.m_objCalType = GetCalType(strSessionId);
            return objTranMas.LoadLinkedVouchers(iVoucherType  , iCompanyId);
        }

        /// <summary>
        /// This export takes both company id and login id from the session. bFromCloseCompany is
        /// passed through untouched, and the result is a single ExportVoucherWizard object.
        /// </summary>
        private TranSettings.DataStructs.ExportVoucherWizard ExportVoucherWizardData(TranSettings.DataStructs.ExportVoucherSettings[] arrExportVoucherSettings
                                                          , string strSessionId, bool bFromCloseCompany)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);
            TranSettings.BL.VoucherWiz objTranMas = ClassFactory.Instance.CreateVoucherWizObject();
            objTranMas.m_objCalType = GetCalType(strSessionId);
            return objTranMas.ExportVoucherWizardData(arrExportVoucherSettings, iCompanyId, iLoginId, bFromCloseCompany);
        }

        /// <summary>
        /// A zero company id or login id means the value is taken from the session instead. For
        /// example, iCompId 0 with iLoginId 12 imports under the session's company and login 12,
        /// while iCompId 7 keeps company 7.
        /// </summary>
        private bool ImportVoucherWizardData(TranSettings.DataStructs.ExportVoucherWizard objExportData, string strSessionId,int iCompId, int iLoginId)
        {
            TranSettings.BL.VoucherWiz objTranMas = ClassFactory.Instance.CreateVoucherWizObject();
            objTranMas.m_objCalType = GetCalType(strSessionId);
            return objTranMas.ImportVoucherWizardData(objExportData, iCompId == 0 ? GetCompanyId(strSessionId) : iCompId, iLoginId == 0 ? GetLoginId(strSessionId) : iLoginId);
        }

        #endregion voucher wizard

        #region documentview
        /// <summary>
        /// This forwards to the business layer's GetMasterFieldName, whose name differs from this
        /// wrapper's. The master id, master type and language id go through in that order.
        /// </summary>
        private IdNamePair GetFieldName(long iMasterId, int iMastertypeId, int iLanguageId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);
            return objTran.GetMasterFieldName(iMasterId, iMastertypeId, iLanguageId,iCompanyId);
        }
        /// <summary>
        /// The array of master names is passed through with the type, the account flag and the
        /// create-tag flag. The resulting id-name pairs come from the business layer.
        /// </summary>
        private IdNamePair[] GetMasterId(string[] arrMasters, int iType, bool bAccount, bool bCreateTag, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);
            return objTran.GetMasterId(arrMasters, iType, bAccount, bCreateTag, iCompanyId);
        }
        /// <summary>
        /// Currency names are resolved to id-name pairs for the session's company.
        /// </summary>
        private IdNamePair[] GetCurrencyId(string[] arrCurrencyName, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);
            return objTran.GetCurrencyId(arrCurrencyName, iCompanyId);
        }
        /// <summary>
        /// This is similar to GetMasterId, but it takes master id strings and a tag type.
        /// bCreateTag is forwarded in the same position.
        /// </summary>
        private IdNamePair[] GetSelectedMasterId(string[] arrMasterId, int iMasterId, int iTagType, bool bCreateTag, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);
            return objTran.GetSelectedMasterId(arrMasterId, iMasterId, iTagType, bCreateTag, iCompanyId);
        }
        #endregion

        #region Voucher

        /// <summary>
        /// The code is forwarded, and the int account type comes back from the business layer.
        /// </summary>
        private int GetAccountType(int iCode, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);
            return objTran.GetAccountType(iCode, iCompanyId);
        }
        
        /// <summary>
        /// The login id is derived from the session and appended after the company id. The master
        /// id, selected row and accounting date keep the caller's order.
        /// </summary>
        private TransData GetAccountDetails(int iMasterId, int iRowSelected, int iAccountingDate, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);
            BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);
            return objTran.GetAccountDetails(iMasterId, iRowSelected, iAccountingDate, iCompanyId, iLoginId);
        }

        #endregion

        #region infopanel
        /// <summary>
        /// The info panel details come from the VoucherWiz object rather than BL.Transactions, and
        /// they are keyed only by voucher type and company.
        /// </summary>
        private TranSettings.DataStructs.VWInfoPanel[] GetInfoPanelDetails(int iVoucherType, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            TranSettings.BL.VoucherWiz objTran = ClassFactory.Instance.CreateVoucherWizObject();
            objTran.m_objCalType = GetCalType(strSessionId);
            return objTran.GetInfoPanelDetails(iVoucherType, iCompanyId);
        }
        #endregion

        #region VarieblesDetails
        /// <summary>
        /// The whole transaction, the panel variables and a row index are forwarded. The result is
        /// returned as object, so callers must cast it to whatever the business layer produced.
        /// </summary>
        private object GetVariableValue(DataStructs.Transaction objTrans,
            TranSettings.DataStructs.VWInfoPanelVariable[] arrVariables, int iRowIndex, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);
            return objTran.GetVariableValue(objTrans, arrVariables, iRowIndex, iCompanyId);
        }
        #endregion

        #region MRP

        /// <summary>
        /// The MRP wrappers return to BL.Transactions. The product id is a string here and is
        /// forwarded unchanged.
        /// </summary>
        private PIOData LoadPIO(string strProdId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            BL.Transactions objTrans = ClassFactory.Instance.CreateTransactionObject();
            objTrans.m_objCalType = GetCalType(strSessionId);
            return objTrans.LoadPIO(strProdId, iCompanyId);
        }

        /// <summary>
        /// Two ids reach the business layer: the caller's iLogId and the session's login id, in
        /// that order, before the company id.
        /// </summary>
        private string DeletePIO(string strProdId, int iLogId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            BL.Transactions objTrans = ClassFactory.Instance.CreateTransactionObject();
            objTrans.m_objCalType = GetCalType(strSessionId);
            int iLoginId = GetLoginId(strSessionId);
            return objTrans.DeletePIO(strProdId, iLogId, iLoginId, iCompanyId);
        }
         
        /// <summary>
        /// sError is passed by ref straight through, so any message the business layer writes is
        /// visible to the caller afterwards.
        /// </summary>
        private string[] DeleteProductionOrder(string[] strProdId, ref string sError, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            BL.Transactions objTrans = ClassFactory.Instance.CreateTransactionObject();
            objTrans.m_objCalType = GetCalType(strSessionId);
            return objTrans.DeleteProductionOrder(strProdId, ref sError, iCompanyId);
        }

        /// <summary>
        /// The menu is looked up by its name string for the session's company.
        /// </summary>
        private int GetMenuId(string sMenuName, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            BL.Transactions objTrans = ClassFactory.Instance.CreateTransactionObject();
            objTrans.m_objCalType = GetCalType(strSessionId);
            return objTrans.GetMenuId(sMenuName, iCompanyId);
        }

        /// <summary>
        /// The BOM id is resolved to a name string for the session's company.
        /// </summary>
        private string GetBomName(int iBomId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            BL.Transactions objTrans = ClassFactory.Instance.CreateTransactionObject();
            objTrans.m_objCalType = GetCalType(strSessionId);
            return objTrans.GetBomName(iBomId, iCompanyId);
        }

        /// <summary>
        /// The arguments are reordered for the business layer: the session login id is inserted
        /// after iLogId, the company id follows, and the production preferences go last.
        /// </summary>
        private string SavePIO(PIOData objPIO, int iLogId, string strSessionId,ProdPreferences objProdPreferences)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);
            BL.Transactions objTrans = ClassFactory.Instance.CreateTransactionObject();
            objTrans.m_objCalType = GetCalType(strSessionId);
            return objTrans.SavePIO(objPIO, iLogId, iLoginId, iCompanyId, objProdPreferences);
        }

        /// <summary>
        /// bInfPresent is set from IsLicensePresent before the call, alongside the calendar type.
        /// The caller's iLogId and the session login id are both forwarded.
        /// </summary>
        private string RaisePendingPO(IdNamePair[] obj,int iLogId,string strSessionId)
        {

            int iCompanyId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);

            BL.Transactions objTrans = ClassFactory.Instance.CreateTransactionObject();
            objTrans.m_objCalType = GetCalType(strSessionId);
            objTrans.bInfPresent = IsLicensePresent(strSessionId);
            return objTrans.RaisePendingPO(obj, iLogId, iLoginId, iCompanyId);
        }

        /// <summary>
        /// Only the company id is forwarded; the pending production order headers are not filtered
        /// by user here.
        /// </summary>
        private ProductionOrderHeader[] PendingProductionOrder(string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);

            BL.Transactions objTrans = ClassFactory.Instance.CreateTransactionObject();
            objTrans.m_objCalType = GetCalType(strSessionId);
            return objTrans.PendingProductionOrder(iCompanyId);
        }

        /// <summary>
        /// This constructs BL.Transactions with new instead of the factory, then sets the calendar
        /// type and license flag exactly as the factory-based wrappers do.
        /// </summary>
        private IdNamePair[] MakeToOrder(ProductionOrderBody[] objProdOrder, int iLogId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);

            BL.Transactions objTrans = new BL.Transactions();
            objTrans.m_objCalType = GetCalType(strSessionId);
            objTrans.bInfPresent = IsLicensePresent(strSessionId);
            return objTrans.MakeToOrder(objProdOrder, iLogId, iLoginId, iCompanyId);
        }

        /// <summary>
        /// This forwards the order id, size, preference options and return-issue flag, with the
        /// company id placed last.
        /// </summary>
        private ProductionReturnData GetProductionOrderDataForIssue(long iProductionOrder, decimal dSize, List<IdNamePair> lstPreferenceOptions, bool bRetIssue, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            BL.Transactions objTrans = ClassFactory.Instance.CreateTransactionObject();
            objTrans.m_objCalType = GetCalType(strSessionId);
            return objTrans.GetProductionOrderDataForIssue(iProductionOrder, dSize, lstPreferenceOptions, bRetIssue, iCompanyId);
        }

        /// <summary>
        /// The business call takes the company id before bRetIssue, unlike the non-process version
        /// where bRetIssue comes first. Reordering these arguments silently swaps a bool and an int
        /// only if their types line up, so keep them as shown.
        /// </summary>
        private ProductionReturnData GetProductionOrderDataForIssueProcessWise(long iProductionOrder,int iProcessId, decimal dSize, List<IdNamePair> lstPreferenceOptions, bool bRetIssue, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            BL.Transactions objTrans = ClassFactory.Instance.CreateTransactionObject();
            objTrans.m_objCalType = GetCalType(strSessionId);
            return objTrans.GetProductionOrderDataForIssueProcessWise(iProductionOrder,iProcessId, dSize, lstPreferenceOptions, iCompanyId, bRetIssue);
        }

        /// <summary>
        /// This returns per-output cost percentages for one process of a production order.
        /// </summary>
        private List<ProdOutPutCostingPerData> GetCostPercentageForOutPutProducts(long iProductionOrder, int iProcessId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            BL.Transactions objTrans = ClassFactory.Instance.CreateTransactionObject();
            objTrans.m_objCalType = GetCalType(strSessionId);
            return objTrans.GetCostPercentageForOutPutProducts(iProductionOrder, iProcessId, iCompanyId);
        }


        /// <summary>
        /// The receipt data comes back as an untyped object array from the business layer. Callers
        /// must know its element layout.
        /// </summary>
        private object[] GetProductionOrderDataForReciept(long iProductionOrder, decimal dSize, ProdPreferences objProdPreferences, string strSessionId)
            {
                int iCompanyId = GetCompanyId(strSessionId);
                BL.Transactions objTrans = ClassFactory.Instance.CreateTransactionObject();
                objTrans.m_objCalType = GetCalType(strSessionId);
                return objTrans.GetProductionOrderDataForReciept(iProductionOrder, dSize, objProdPreferences, iCompanyId);
            }

        /// <summary>
        /// This is the process-scoped variant of the receipt loader. It adds the process id after
        /// the order id and otherwise passes the same arguments.
        /// </summary>
        private object[] GetProductionOrderDataForRecieptProcessWise(long iProductionOrder, int iProcessId, decimal dSize,ProdPreferences objProdPreferences, string strSessionId)
            {
                int iCompanyId = GetCompanyId(strSessionId);
                BL.Transactions objTrans = ClassFactory.Instance.CreateTransactionObject();
                objTrans.m_objCalType = GetCalType(strSessionId);
                return objTrans.GetProductionOrderDataForRecieptProcessWise(iProductionOrder,iProcessId, dSize, objProdPreferences, iCompanyId);
            }

        /// <summary>
        /// This method saves a production order and, on one specific result code, assigns a new
        /// order number and saves once more. Both optional arguments default to null and reach both
        /// save calls unchanged.
        /// </summary>
        private IdNamePair SaveProductionOrder(ProductionOrderHeader objHeader, int iLogId, bool bPrefValue, string strSessionId, List<ProductionOrderAlternative> lstProdAlternative = null, ProdPreferences objProdPreferences = null)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);
            BL.Transactions objTrans = ClassFactory.Instance.CreateTransactionObject();
            objTrans.m_objCalType = GetCalType(strSessionId);
            // The license flag must be set before the first save, because the same object performs
            // the retry save.
            objTrans.bInfPresent = IsLicensePresent(strSessionId);
            // The formula id is passed by ref to the first save. Whatever value that call leaves
            // in it is what the second save receives.
            long iFormulaID = 0;
            IdNamePair objIDName =  objTrans.SaveProductionOrder(objHeader, iLogId, iLoginId, bPrefValue, iCompanyId, ref iFormulaID,null, null,false,null,lstProdAlternative,objProdPreferences);
            // The ID -110 is the only result that triggers the renumbering path. Any other result
            // from the first save is returned directly.
            if (objIDName.ID == -110)
            {
                MRPOrdersToRaise objMRPOrdersToRaise = new MRPOrdersToRaise();
                // This reads the first body line, so the header must carry at least one
                // ProductionBody row when the first save answers -110.
                objMRPOrdersToRaise.iProductID = objHeader.ProductionBody[0].ProductId;
                objMRPOrdersToRaise.iBaseWareHouseId = objHeader.WareHouseId;
                objMRPOrdersToRaise.iDate = objHeader.Date;
                objMRPOrdersToRaise.iMainProdId = 0;
                DravaTra.BL.MRPProcess objMRP = new DravaTra.BL.MRPProcess();
                String sOrderNo = "";
                // The MRP process is asked for a number based on the product, warehouse and date.
                // A non-empty answer becomes the new order number.
                string sPOSeries = objMRP.GetPOSeries(objMRPOrdersToRaise, true, objHeader.WareHouseId, iCompanyId, ref sOrderNo);
                if (sPOSeries == "")
                {
                    // When the MRP process returns an empty string, the number falls back to
                    // FConvert.GetNextNo applied to ProductionOrderNo of the order that
                    // LoadProductionOrder returns for a null key with bProdNo set.
                    sPOSeries = FConvert.GetNextNo(LoadProductionOrder(null, true, strSessionId).ProductionOrderNo);
                }

                // The caller's header object itself is modified, so the caller sees the new order
                // number after this method returns.
                objHeader.ProductionOrderNo = sPOSeries;
                // The second save uses the same arguments except for the new number. Its result is
                // returned whatever it is; it is not retried again.
                objIDName = objTrans.SaveProductionOrder(objHeader, iLogId, iLoginId, bPrefValue, iCompanyId, ref iFormulaID, null, null, false, null, lstProdAlternative, objProdPreferences);

            }
            return objIDName;
        }

        /// <summary>
        /// The license flag is set here as well, before loading the alternatives of the given
        /// production order id.
        /// </summary>
        private List<ProductionOrderAlternative> LoadProductionOrderAlternative(long iProductionOrderId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            BL.Transactions objTrans = ClassFactory.Instance.CreateTransactionObject();
            objTrans.m_objCalType = GetCalType(strSessionId);
            objTrans.bInfPresent = IsLicensePresent(strSessionId);
           return objTrans.LoadProductionOrderAlternative(iProductionOrderId, iCompanyId);

        }
        /// <summary>
        /// SaveProductionOrder also calls this, passing null for strProdOrder and true for bProdNo,
        /// to find the number to increment.
        /// </summary>
        private ProductionOrderHeader LoadProductionOrder(string strProdOrder, bool bProdNo, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            BL.Transactions objTrans = ClassFactory.Instance.CreateTransactionObject();
            objTrans.m_objCalType = GetCalType(strSessionId);
            return objTrans.LoadProductionOrder(strProdOrder, bProdNo, iCompanyId);
        }

        /// <summary>
        /// This is a text search over PIR document numbers for the session's company, returning
        /// POIdName entries.
        /// </summary>
        private POIdName[] SearchPIRDocno(string strPIRDocno, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            BL.Transactions objTrans = ClassFactory.Instance.CreateTransactionObject();
            objTrans.m_objCalType = GetCalType(strSessionId);
            return objTrans.SearchPIRDocno(strPIRDocno, iCompanyId);
        }

        /// <summary>
        /// This is a text search over production order numbers, returning POIdName entries.
        /// </summary>
        private POIdName[] SearchProductionOrder(string strProductionOrderNo, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            BL.Transactions objTrans = ClassFactory.Instance.CreateTransactionObject();
            objTrans.m_objCalType = GetCalType(strSessionId);
            return objTrans.SearchProductionOrder(strProductionOrderNo, iCompanyId);
        }

        /// <summary>
        /// The login id here is the caller's parameter, not a session lookup. strErrorMsg is passed
        /// by ref so the business layer can report back, and the company id is appended after all
        /// the filter, location, path and date arguments.
        /// </summary>
        private SyncStatus ExportProductionOrder(AdvanceFilterQuery[] arrAdvanceFilterQuery, int iStartDate, int iStartTime, int iEndDate, int iEndTime, int iSourceLocId, int iDestinationLocId,
                                                     SyncStatus arrSyncStatus, int iLoginId, string sLocationCode, String strExportPath, Int64 iLastSentDate, ref string strErrorMsg, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            BL.Transactions objTrans = ClassFactory.Instance.CreateTransactionObject();
            objTrans.m_objCalType = GetCalType(strSessionId);
            return objTrans.ExportProductionOrder(arrAdvanceFilterQuery, iStartDate, iStartTime, iEndDate, iEndTime, iSourceLocId, iDestinationLocId, arrSyncStatus, iLoginId, sLocationCode, strExportPath,iLastSentDate, ref strErrorMsg, iCompanyId);
        }

        /// <summary>
        /// The session id is the first parameter here. The business call receives the company id
        /// first, and the master id list, error number and error message are all ref so that
        /// changes flow back to the caller.
        /// </summary>
        private SyncStatus ImportProductionOrder(string strSessionId,bool bIsServer, String strImportPath, ref List<MasterIdCollection> lstMasterIdCollection, ref int iErrorNo,ref String strErrorMsg)
        {
             int iCompanyId = GetCompanyId(strSessionId);
            BL.Transactions objTrans = ClassFactory.Instance.CreateTransactionObject();
            objTrans.m_objCalType = GetCalType(strSessionId);
            objTrans.bInfPresent = IsLicensePresent(strSessionId);
            return objTrans.ImportProductionOrder(iCompanyId,bIsServer, strImportPath, ref lstMasterIdCollection, ref iErrorNo,ref strErrorMsg);
        }
        /// <summary>
        /// The document set wrappers below use BL.Transactions. Save and delete return strings, and
        /// loads are keyed by header id or voucher type.
        /// </summary>
        private string SaveDocumentSet(TranSettings.DataStructs.DocumentSetHeader objHeader, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            BL.Transactions objTrans = ClassFactory.Instance.CreateTransactionObject();
            objTrans.m_objCalType = GetCalType(strSessionId);
            return objTrans.SaveDocumentSet(objHeader,iCompanyId);
        }
        /// <summary>
        /// This loads one document set header by its id.
        /// </summary>
        private TranSettings.DataStructs.DocumentSetHeader LoadDocumentSet(int iHeaderId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            BL.Transactions objTrans = ClassFactory.Instance.CreateTransactionObject();
            objTrans.m_objCalType = GetCalType(strSessionId);
            return objTrans.LoadDocumentSet(iHeaderId, iCompanyId);
        }
        /// <summary>
        /// This lists the document sets for a voucher type as id-name pairs.
        /// </summary>
        private IdNamePair[] LoadAllDocumentSet(int iVoucherType,string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            BL.Transactions objTrans = ClassFactory.Instance.CreateTransactionObject();
            objTrans.m_objCalType = GetCalType(strSessionId);
            return objTrans.LoadAllDocumentSet(iVoucherType, iCompanyId);
        }
        /// <summary>
        /// The header id is forwarded. The returned string is the business layer's delete result.
        /// </summary>
        private string DeleteDocumentSet(int iHeaderId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            BL.Transactions objTrans = ClassFactory.Instance.CreateTransactionObject();
            objTrans.m_objCalType = GetCalType(strSessionId);
            return objTrans.DeleteDocumentSet(iHeaderId, iCompanyId);
        }
        #endregion

        #region po
        /// <summary>
        /// This uses the VoucherPopups object with the calendar type and license flag set. The
        /// session login id and company id are appended after all the caller's posting options, in
        /// that order.
        /// </summary>
        private string[] PostExchgRateFlux(int iDate, int iBaseCurrency, int iVoucherType, IdNamePair[] arrAccounts,
                                   bool bPostByTag, int iGainAcc, int iLossAcc, IdNamePair[] arrTags, int iLogId,
                                    bool bReverse, bool bLocalCurrency, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);
            Transactions.BL.VoucherPopups objPopopRepo = ClassFactory.Instance.CreateVoucherPopupsObject();
            objPopopRepo.m_objCalType = GetCalType(strSessionId);
            objPopopRepo.bInfPresent = IsLicensePresent(strSessionId);
            return objPopopRepo.PostExchgRateFlux(iDate, iBaseCurrency, iVoucherType, arrAccounts,
            bPostByTag, iGainAcc, iLossAcc, arrTags , iLogId, bReverse, bLocalCurrency, iLoginId, iCompanyId);
        }
        private bool[] CheckRMAUsage(int iProductId, int iInvTagId, string[] arrRma, int iDate, int iBodyId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Transactions.BL.VoucherPopups objPopopRepo = ClassFactory.Instance.CreateVoucherPopupsObject();
            objPopopRepo.m_objCalType = GetCalType(strSessionId);
            return null;
        }

        #endregion

        #region extra header fields
        /// <summary>
        /// The transaction id is forwarded as a long. The result is a Transaction object holding
        /// what the business layer loads for that id.
        /// </summary>
        private Focus.Transactions.DataStructs.Transaction LoadExtraHeaderFldsByBodyId(long iTransId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            BL.Transactions objTransMas = ClassFactory.Instance.CreateTransactionObject();
            objTransMas.m_objCalType = GetCalType(strSessionId);
            return objTransMas.LoadExtraHeaderFldsByBodyId(iTransId, iCompanyId);
        }

        #endregion

        #region footer
        /// <summary>
        /// The year id parameter follows the session id here, but the business layer receives it
        /// after the company id.
        /// </summary>
        private FooterData[] LoadFooterData(int iBodyId, String strSessionId,Int32 iYearId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            BL.Transactions objTransMas = ClassFactory.Instance.CreateTransactionObject();
            objTransMas.m_objCalType = GetCalType(strSessionId);
            return objTransMas.LoadFooterData(iBodyId, iCompanyId, iYearId);
        }

        #endregion

        #region pos3

        /// <summary>
        /// The session parameter is named sSession here. The result is narrowed to a byte by the
        /// business layer's return type.
        /// </summary>
        private byte GetMaxLevelOfMaster(int iMasterTypeId, int iTreeId, string sSession)
        {
            int iCompanyId = GetCompanyId(sSession);
            BL.Transactions objTransMas = ClassFactory.Instance.CreateTransactionObject();
            objTransMas.m_objCalType = GetCalType(sSession);
            return objTransMas.GetMaxLevelOfMaster(iMasterTypeId, iTreeId, iCompanyId);
        }

        /// <summary>
        /// This forwards to the business layer's GetSetDetails, with the login id from the session
        /// appended after the company id.
        /// </summary>
        private Focus.Pos.BusinessObjects.SchemeSetsMain[] GetSetsDetails(Int32 iSetId, Int32 iInvTag, Int32 iDate, Int32 iCurrencyId, string strSession)
        {
            Int32 iCompanyId = GetCompanyId(strSession);
            Int32 iLoginId = GetLoginId(strSession);
            BL.Transactions objTransMas = ClassFactory.Instance.CreateTransactionObject();
            objTransMas.m_objCalType = GetCalType(strSession);
            return objTransMas.GetSetDetails(iSetId, iInvTag, iDate, iCurrencyId, iCompanyId, iLoginId);
        }

        #endregion

        #region spos2

        /// <summary>
        /// The session login id goes before the company id, and the voucher type, number and header
        /// id are passed through. The int returned is the business layer's result.
        /// </summary>
        private Int32 IncrementPrintCount(Int32 iVoucherType, string strVoucherNo, Int32 iHeaderId, string strSession)
        {
            Int32 iCompanyId = GetCompanyId(strSession);
            Int32 iLoginId = GetLoginId(strSession);
            BL.Transactions objTransMas = ClassFactory.Instance.CreateTransactionObject();
            objTransMas.m_objCalType = GetCalType(strSession);
            return objTransMas.IncrementPrintCount(iVoucherType, strVoucherNo, iHeaderId, iLoginId, iCompanyId);
        }
        #endregion
    }
}
