/*
 * Posts cheque-discounting vouchers for a batch of received post-dated cheques and records each
 * posting against its source cheque transaction. For each cheque entry it builds a voucher whose
 * type comes from a PDC preference value. It copies header extra fields, body extra fields, master
 * tags, currency and exchange rate from the cheque's PDR transaction, which it loads by
 * transaction id. It posts the voucher through the Transactions business layer. When a margin
 * percentage is set, it posts a second voucher for the margin share and saves the link record only
 * after both vouchers succeed. Year-specific preference values and the master definition list are
 * read once before the loop, and each cheque's outcome is reported through the ref error number
 * and message.
 */
namespace Focus.CoreTransaction.BL
{
    #region References
    #region System
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Data.Linq;
    using System.Linq;
    using System.ServiceModel;
    #endregion

    #region Framework
    using CDataStructs = Focus.Common.DataStructs;
    using CommonMasters = Focus.CoreMasters.DataStructs;
    using Common = Focus.Common.BL;
    using Focus.DatabaseFactory;
    using Focus.CoreTransaction.DataStructs;
    using Focus.Common.DataStructs;
    using Microsoft.Practices.EnterpriseLibrary.Data;
    using Focus.TranSettings.BL;
    using TSISettings = Focus.TranSettings.DataStructs;
    #endregion

    #region Reports
    #endregion

    #region Transactions
    using Transactions = Focus.Transactions.DataStructs;
    using TBL = Focus.Transactions.BL;

    #region Masters
    using Masters = Focus.Masters.DataStructs;
    #region CoreMasters
    using CoreMasters = Focus.CoreMasters.DataStructs;
    using CMBL = Focus.CoreMasters.BL;
    using Focus.Printing;
    using Converts = System.Convert;
    #endregion
    #endregion
    #endregion

    #region RD
    using RDBL = Focus.RD.BL;
    using RDDS = Focus.RD.DataStructs;
    #endregion
    #endregion

    public partial class PDCToVoucherConversion : IPDCToVoucherConversion
    {

        #region ChequeDiscountingPosting
        /// <summary>
        /// Returns false only when an exception escapes. Every other path returns true, and
        /// iErrorNo carries the outcome: 0 when every cheque posted, 1 when some posted and some
        /// failed, and -1 when all failed. An empty Data list gives 0 and "Saved Successfully."
        /// because zero equals the success count of zero.
        /// </summary>
        public bool ChequeDiscountingPosting(int iCompanyId, ChequeDiscountingPostingData objChequeDisc, ref int iErrorNo, ref string strErrorMsg)
        {
            // Binds the shared database field to the requested company before any query below
            // runs. All ExecuteScalar and reader calls in this method use this handle.
            m_objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            int i = 0;
            try
            {

                #region variables
                int itsmfnInvAccountField;
                int itsmfnPdcField;

                #endregion
                // The Utilities instance created here is reused by the per-cheque audit entries at
                // the end of the loop. The counter that UpdateLog returns is passed back into
                // every later UpdateLog call.
                if (bAuditLog == true)
                {
                    objUtilities = new Common.Utilities();
                    objSecurityLog = new CDataStructs.SecurityLog();
                    objSecurityLog.ActionId = CDataStructs.LogActions.General;
                    objSecurityLog.ActionType = CDataStructs.AuditActionType.Save;
                    objSecurityLog.LogId = iLogId;
                    objSecurityLog.ModuleId = CDataStructs.MenuTypes.Financial;
                    objSecurityLog.RecordId = 0;
                    objSecurityLog.ScreenId = 25;
                    i = objUtilities.UpdateLog(objSecurityLog, iCompanyId, i, m_objCalType);
                }

                // The year id becomes the suffix of the preference table name. For example, a year
                // id of 7 makes the queries below read cCore_PreferenceVal_7.
                string sFYearExt = CDataStructs.FConvert.GetYearId(Converts.ToInt32(iCompanyId)).ToString();

                #region SP variable set
                itsmfnInvAccountField = Converts.ToInt32(CDataStructs.PreferenceTypes.InventoryAccountField);
                itsmfnPdcField = Converts.ToInt32(CDataStructs.PreferenceTypes.PostDatedChequeField);

                // Each preference lookup selects one iValue by category and field id. The first
                // two read posting-account fields and the last two read PDC fields.
                string sSql = string.Format("select iValue from cCore_PreferenceVal_{0} with (ReadUncommitted) where iCategory ={1} and iFieldId ={2};",
                    sFYearExt, Converts.ToInt32(TSISettings.PreferenceCategories.Finance_PostingAccounts), itsmfnInvAccountField);
                // Convert.ToInt32 turns a null scalar, returned when no preference row exists,
                // into 0. In that case the account or voucher type read here is 0.
                int iInvAccId = Converts.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, sSql));

                sSql = string.Format("select iValue from cCore_PreferenceVal_{0} with (ReadUncommitted) where iCategory ={1} and iFieldId ={2};",
                   sFYearExt, Converts.ToInt32(TSISettings.PreferenceCategories.Finance_PostingAccounts), (int)Inventory_InventorySetting.FAAccountId);
                int iFAAccId = Converts.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, sSql));

                sSql = string.Format("select iValue from cCore_PreferenceVal_{0} with (ReadUncommitted) where iCategory ={1} and iFieldId ={2};",
                  sFYearExt, Converts.ToInt32(TSISettings.PreferenceCategories.PDC), PDC_PDC_PDRDisAC);
                // Default discounting account, used for any cheque entry that has no positive
                // account of its own.
                int iPDRDisAC = Converts.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, sSql));

                sSql = string.Format("select iValue from cCore_PreferenceVal_{0} with (ReadUncommitted) where iCategory ={1} and iFieldId ={2};",
                sFYearExt, Converts.ToInt32(TSISettings.PreferenceCategories.PDC), (int)TSISettings.PDC.PDC_PDC);
                // This value serves both as the voucher type passed to the header builder and
                // GetDocFields, and as the bit pattern tested against 0x1200 when choosing the
                // body layout.
                int iPDC = Converts.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, sSql));
                #endregion

                #region GetMasterTypes

                DbCommand objCmd = null;
                IDataReader objDr = null;

                // The master definitions are loaded once, before the loop. Each entry maps a
                // master type id to its name, with bSearchBy stored in Tag. The tag copying
                // further down uses this list to check that a field's master type exists.
                List<CDataStructs.IdNamePair> arrMasterList = new List<CDataStructs.IdNamePair>();
                var getMasterType = string.Format(" select iMasterTypeId,sMasterName,bSearchBy from cCore_MasterDef  With (ReadUncommitted) ");
                using (objCmd = m_objDB.GetSqlStringCommand(getMasterType))
                {
                    using (objDr = m_objDB.ExecuteReader(objCmd))
                    {
                        while (objDr.Read())
                        {
                            CDataStructs.IdNamePair objItemPair = new CDataStructs.IdNamePair()
                            {
                                ID = Converts.ToInt32(objDr["iMasterTypeId"]),
                                Name = Converts.ToString(objDr["sMasterName"]),
                                Tag = Converts.ToBoolean(objDr["bSearchBy"])
                            };
                            arrMasterList.Add(objItemPair);
                        }
                        objDr.Close();
                    }
                }
                #endregion
                int iSuccessCount = 0;
                int iFailCount = 0;
                int iChequeDiscAccID;

                //Loop the vouchers and post PDC discounting
                for (int iChequeIndex = 0; iChequeIndex < objChequeDisc.Data.Count(); iChequeIndex++)
                {
                    //Normal PDR posting
                    #region Post PDR

                    int iBranchAccountRef = objChequeDisc.Data[iChequeIndex].iPDCDiscountedAC;
                    // A positive per-cheque account overrides the preference default. Zero or a
                    // negative value falls back to iPDRDisAC.
                    if (iBranchAccountRef > 0)
                    {
                        iChequeDiscAccID = iBranchAccountRef;
                    }
                    else
                    {
                        iChequeDiscAccID = iPDRDisAC;
                    }

                    Transactions.Transaction objDSTransPDRDiscounting = new Transactions.Transaction();
                    // The main voucher is dated on the cheque's PostOnDate. The margin voucher
                    // below is dated today instead.
                    objDSTransPDRDiscounting.Header = FillHeaderDetails_ChequeDiscounting(iPDC, objChequeDisc.Data[iChequeIndex].PostOnDate, "", objChequeDisc.UserId);

                    Transactions.VoucherFlags objVouchFlags = new Transactions.VoucherFlags()
                    {
                        Suspended = false
                    };
                    // Every voucher posted here is created with Suspended set to false.
                    objDSTransPDRDiscounting.Header.Flags = objVouchFlags;

                    int iCustAccId = objChequeDisc.Data[iChequeIndex].CustAccId;

                    // Dividing the 64-bit transaction id by 2^56 and truncating keeps only the
                    // bits above bit 56. For example, an id of 3 * 2^56 + 500 gives 3.
                    double dCompanyId = Math.Truncate((double)(objChequeDisc.Data[iChequeIndex].TransactionId / (Math.Pow(2, 56))));
                    int iCompanyID = iCompanyId;
                    if (dCompanyId > -1)
                    {
                        // Shifts the company id by the gap between the current year id and the
                        // value taken from the transaction id. For example, a current year id of
                        // 5, a value of 3 and a company id of 40 give 40 - (5 - 3) = 38. A
                        // non-negative transaction id always passes the check above. That shifted
                        // id is used only to load voucher fields and the PDR transaction; posting
                        // still uses iCompanyId.
                        iCompanyID = iCompanyId - ((CDataStructs.FConvert.GetYearId(Converts.ToInt32(iCompanyId))) - ((int)dCompanyId));
                    }

                    // With a margin, only the non-margin share is posted in the main voucher. For
                    // example, an amount of 10000 and a MarginAmount of 10 give 10000 - 10000 * 10
                    // / 100 = 9000. The remaining 1000 is posted by the margin voucher.
                    decimal dcAmtConsidering = 0;
                    if (objChequeDisc.Data[iChequeIndex].MarginAmount > 0)
                    {
                        dcAmtConsidering = objChequeDisc.Data[iChequeIndex].Amount - Converts.ToDecimal(objChequeDisc.Data[iChequeIndex].Amount * objChequeDisc.Data[iChequeIndex].MarginAmount / 100);
                    }
                    else
                    {
                        dcAmtConsidering = objChequeDisc.Data[iChequeIndex].Amount;
                    }

                    // The original cheque's transaction id is kept so the saved discount record
                    // can link the new voucher back to it.
                    long iPdcPdrTransId = objChequeDisc.Data[iChequeIndex].TransactionId;

                    //Body Fill
                    List<Transactions.TransBody> objDSListTransBodyPDR = new List<Transactions.TransBody>();
                    // When the second byte of the voucher type equals 0x12, a single body line
                    // carries both the discount account and the customer account. Otherwise, two
                    // lines are built, each paired with account id 1. The customer line carries
                    // the negated amount so the two lines offset each other.
                    if ((iPDC & 0xFF00) == 0x1200)
                    {
                        objDSListTransBodyPDR.Add(FillBodyDetails_ChequeDiscounting(iChequeDiscAccID, iCustAccId, Converts.ToDecimal(dcAmtConsidering), 0, 0));
                    }
                    else
                    {
                        objDSListTransBodyPDR.Add(FillBodyDetails_ChequeDiscounting(iChequeDiscAccID, 1, Converts.ToDecimal(dcAmtConsidering), 0, 0));
                        objDSListTransBodyPDR.Add(FillBodyDetails(iCustAccId, 1, -Converts.ToDecimal(dcAmtConsidering), 0, 0));
                    }

                    // Body lines must be in place before the extra-field copying below, because
                    // that code indexes BodyData by position.
                    objDSTransPDRDiscounting.BodyData = objDSListTransBodyPDR.ToArray();

                    #region Extra Fields
                    TSISettings.VWVoucherFields[] objVoucherFields1 = null;
                    CDataStructs.IdNamePair[] arrHeaderMandatoryFields = null;
                    // The field layout of the target voucher type decides which header extras,
                    // body extras and master tags get copied from the source cheque.
                    TSISettings.VWVoucherFields[] voucherFields = new VoucherWiz().GetDocFields(iPDC, iCompanyID, objChequeDisc.UserId, objChequeDisc.LanguageId);

                    if (voucherFields != null && voucherFields.Length > 0)
                    {
                        // Header extra fields are those whose field id has any bit of
                        // HeadExtraStart set. They are turned into IdNamePair entries with an
                        // empty Tag, to be filled from the PDR header.
                        objVoucherFields1 = voucherFields.Where<TSISettings.VWVoucherFields>(p => ((p.iFieldId & (int)Fields.HeadExtraStart) > 0)).ToArray();
                        arrHeaderMandatoryFields = objVoucherFields1.Select<TSISettings.VWVoucherFields, CDataStructs.IdNamePair>(p => new CDataStructs.IdNamePair() { ID = p.iFieldId, Name = p.sFieldName }).ToArray<CDataStructs.IdNamePair>();
                    }

                    TSISettings.VWVoucherFields[] objVoucherFields2 = null;
                    CDataStructs.IdNamePair[] arrBodyMandatoryFields = null;
                    if (voucherFields != null && voucherFields.Length > 0)
                    {
                        // A body extra field matches when its id shares a bit with either
                        // DetailsExtra1Start or DetailsExtra2Start.
                        objVoucherFields2 = voucherFields.Where<TSISettings.VWVoucherFields>(p => ((p.iFieldId & (int)Fields.DetailsExtra1Start) > 0) || ((p.iFieldId & (int)Fields.DetailsExtra2Start) > 0)).ToArray();
                        arrBodyMandatoryFields = objVoucherFields2.Select<TSISettings.VWVoucherFields, CDataStructs.IdNamePair>(p => new CDataStructs.IdNamePair() { ID = p.iFieldId, Name = p.sFieldName }).ToArray<CDataStructs.IdNamePair>();
                    }

                    TSISettings.VWVoucherFields[] objVoucherFields3 = null;
                    CDataStructs.IdNamePair[] arrMastersMandatoryFields = null;
                    if (voucherFields != null && voucherFields.Length > 0)
                    {
                        // Master tag fields are FormulaList-typed fields whose master type id is
                        // above Account. Tag starts out holding that master type id, which the
                        // tag-copy loop later swaps for the actual value.
                        objVoucherFields3 = voucherFields.Where<TSISettings.VWVoucherFields>(p => (p.iDataTypeId == Converts.ToByte(CDataStructs.MasterDataType.FormulaList) && p.iMasterTypeId > (int)MasterTypes.Account)).ToArray();
                        arrMastersMandatoryFields = objVoucherFields3.Select<TSISettings.VWVoucherFields, CDataStructs.IdNamePair>(p => new CDataStructs.IdNamePair() { ID = p.iFieldId, Name = p.sFieldName, Tag = p.iMasterTypeId }).ToArray<CDataStructs.IdNamePair>();
                    }

                    #endregion

                    #region Side By Side

                    TBL.Transactions objTransactionExt = new TBL.Transactions();
                    objTransactionExt.bInfPresent = bInfPresent;
                    // Loads the cheque's PDR transaction by its transaction id, using the shifted
                    // company id. This transaction is the source for every extra field, tag,
                    // currency and exchange rate copied below.
                    Transactions.Transaction objPDRTransaction = objTransactionExt.LoadVoucherById(Converts.ToInt32(VoucherTypes.PDR), objChequeDisc.Data[iChequeIndex].TransactionId, Transactions.LoadTransactionBy.TransactionId, iCompanyID, objChequeDisc.UserId, false, false, true);

                    object oFieldValue = new object();

                    #region FillHeaderExtra

                    if (arrHeaderMandatoryFields != null && arrHeaderMandatoryFields.Count<CDataStructs.IdNamePair>() > 0)
                    {
                        for (int iCount = 0; iCount < arrHeaderMandatoryFields.Count<CDataStructs.IdNamePair>(); iCount++)
                        {
                            try
                            {
                                // Fields are matched by name, not by id. When the PDR header has
                                // no field with that name, First throws, and the catch stores a
                                // fresh empty object in that slot.
                                oFieldValue = objPDRTransaction.HeaderExtra.Where<CDataStructs.IdNamePair>(p => p.Name == arrHeaderMandatoryFields[iCount].Name).First<CDataStructs.IdNamePair>().Tag;
                            }
                            catch
                            {
                                oFieldValue = new object();
                            }
                            // Overwrites the Tag of the same IdNamePair instances that are then
                            // attached as the voucher's HeaderExtra.
                            arrHeaderMandatoryFields[iCount].Tag = oFieldValue;
                        }
                        objDSTransPDRDiscounting.HeaderExtra = arrHeaderMandatoryFields;
                    }

                    #endregion

                    #region FillBodyDetails

                    // Only PDR body rows whose TransactionId equals the cheque's transaction id
                    // supply values. Each matching row is copied onto every line of the new
                    // voucher. If several rows match, the last one processed determines the final
                    // values.
                    for (int iTransCount = 0; iTransCount < objPDRTransaction.BodyData.Length; iTransCount++)
                    {
                        for (int iPDRCount = 0; iPDRCount < objDSTransPDRDiscounting.BodyData.Length; iPDRCount++)
                        {
                            if (objChequeDisc.Data[iChequeIndex].TransactionId == objPDRTransaction.BodyData[iTransCount].TransactionId)
                            {
                                if (arrBodyMandatoryFields != null && arrBodyMandatoryFields.Count<CDataStructs.IdNamePair>() > 0)
                                {
                                    if (objVoucherFields2 != null && objVoucherFields2.Length > 0)
                                    {
                                        // The body extra list is rebuilt from the field
                                        // definitions each time, so every voucher line receives
                                        // its own IdNamePair objects. Reusing one array would let
                                        // the next line's writes overwrite values already attached
                                        // to the previous line.
                                        arrBodyMandatoryFields = objVoucherFields2.Select<TSISettings.VWVoucherFields, CDataStructs.IdNamePair>(p => new CDataStructs.IdNamePair() { ID = p.iFieldId, Name = p.sFieldName }).ToArray<CDataStructs.IdNamePair>();
                                    }

                                    for (int iCount = 0; iCount < arrBodyMandatoryFields.Count<CDataStructs.IdNamePair>(); iCount++)
                                    {
                                        try
                                        {
                                            // FirstOrDefault returns null when the PDR row lacks
                                            // the field. Reading .Tag on that null throws, and the
                                            // catch turns the miss into an empty object.
                                            oFieldValue = objPDRTransaction.BodyData[iTransCount].BodyExtra.Where<CDataStructs.IdNamePair>(p => p.Name == arrBodyMandatoryFields[iCount].Name).FirstOrDefault<CDataStructs.IdNamePair>().Tag;
                                        }
                                        catch
                                        {
                                            oFieldValue = new object();
                                        }
                                        arrBodyMandatoryFields[iCount].Tag = oFieldValue;
                                    }

                                    // Each line receives the array just filled for it.
                                    objDSTransPDRDiscounting.BodyData[iPDRCount].BodyExtra = arrBodyMandatoryFields;
                                }
                                if (objVoucherFields3 != null && objVoucherFields3.Length > 0)
                                {
                                    // The master field list is rebuilt per line for the same
                                    // reason as the body extras: each line's tag entries must be
                                    // separate instances, because the loop below rewrites Tag in
                                    // place.
                                    arrMastersMandatoryFields = objVoucherFields3.Select<TSISettings.VWVoucherFields, CDataStructs.IdNamePair>(p => new CDataStructs.IdNamePair() { ID = p.iFieldId, Name = p.sFieldName, Tag = p.iMasterTypeId }).ToArray<CDataStructs.IdNamePair>();
                                }
                                List<CDataStructs.IdNamePair> arrTags = new List<CDataStructs.IdNamePair>();
                                // Each master field is resolved in one of three ways. Inventory
                                // and fixed-asset master types copy the dedicated InvTag or FATag.
                                // Any other type copies the matching tag value and is added to
                                // arrTags. Any lookup that throws sets Tag to 0 and leaves the
                                // field out of arrTags.
                                foreach (CDataStructs.IdNamePair item in arrMastersMandatoryFields)
                                {
                                    try
                                    {
                                        // Throws when the field's master type is missing from
                                        // cCore_MasterDef, which sends this field to the catch.
                                        item.ID = arrMasterList.Where(q => q.ID == (int)item.Tag).First().ID;
                                        // Compares the master type against the inventory-account
                                        // preference value read before the loop. A match copies
                                        // the whole InvTag instead of adding a regular tag entry.
                                        if (iInvAccId == (int)item.Tag)
                                        {
                                            objDSTransPDRDiscounting.BodyData[iPDRCount].InvTag = objPDRTransaction.BodyData[iTransCount].InvTag;
                                        }
                                        else if (iFAAccId == (int)item.Tag)
                                        {
                                            objDSTransPDRDiscounting.BodyData[iPDRCount].FATag = objPDRTransaction.BodyData[iTransCount].FATag;
                                        }
                                        else
                                        {
                                            // Finds the PDR row's tag whose ID equals the field's
                                            // master type and takes its value. If no such tag
                                            // exists, First throws and the field is dropped.
                                            item.Tag = objPDRTransaction.BodyData[iTransCount].Tags.Where<CDataStructs.IdNamePair>(p => p.ID == arrMasterList.Where(q => q.ID == (int)item.Tag).First().ID).First().Tag;
                                            arrTags.Add(item);
                                        }
                                    }
                                    catch (Exception) { item.Tag = 0; }
                                }
                                // Only the regular master tags collected in arrTags are assigned.
                                // The inventory and fixed-asset values travel separately in InvTag
                                // and FATag.
                                objDSTransPDRDiscounting.BodyData[iPDRCount].Tags = arrTags.ToArray();
                                // The new lines take the currency and exchange rate of the source
                                // PDR row.
                                objDSTransPDRDiscounting.BodyData[iPDRCount].CurrencyId = objPDRTransaction.BodyData[iTransCount].CurrencyId;
                                objDSTransPDRDiscounting.BodyData[iPDRCount].ExchangeRate = objPDRTransaction.BodyData[iTransCount].ExchangeRate;
                            }
                        }
                    }

                    #endregion

                    #endregion

                    // PostVoucher may write an error text into strErrorMsg. The branches below
                    // then replace it with this cheque's own outcome.
                    Transactions.VoucherPostStatus objPostStatus = objTransactionExt.PostVoucher(objDSTransPDRDiscounting, objChequeDisc.LogId, iCompanyId, objChequeDisc.UserId, ref strErrorMsg);

                    // A posted status leads either to the margin posting or straight to saving the
                    // discount record. Otherwise, the first non-empty message from the status
                    // becomes the error (code -1), or a generic failure is reported (code -2).
                    if (objPostStatus != null && objPostStatus.Posted)
                    {
                        ChequeDiscounting objChequeDiscountingData = new ChequeDiscounting();
                        objChequeDiscountingData.iHeaderId = objPostStatus.HeaderId;
                        objChequeDiscountingData.iTransactionId = iPdcPdrTransId;
                        // The first transaction id from the post status is recorded as the
                        // discounted entry for this cheque.
                        objChequeDiscountingData.iTransIdDiscounted = objPostStatus.TransIds[0];

                    #endregion

                        #region Post Margin Amount
                        // The margin voucher is built only when the cheque has a positive margin
                        // percentage. It follows the same header, body and field-copy steps as the
                        // main voucher.
                        if (objChequeDisc.Data[iChequeIndex].MarginAmount > 0)
                        {
                            objDSTransPDRDiscounting = new Transactions.Transaction();

                            // Unlike the main voucher, the margin voucher is dated today in the
                            // current calendar type.
                            objDSTransPDRDiscounting.Header = FillHeaderDetails_ChequeDiscounting(iPDC, new CDataStructs.Date().GetToday(m_objCalType).Value, "", objChequeDisc.UserId);

                            objVouchFlags = new Transactions.VoucherFlags()
                            {
                                Suspended = false
                            };
                            objDSTransPDRDiscounting.Header.Flags = objVouchFlags;

                            int MarginAccId = objChequeDisc.Data[iChequeIndex].MarginAccId;

                            // The margin share is the remainder left out of the main voucher. For
                            // example, an amount of 10000 at 10 gives 1000.
                            dcAmtConsidering = Converts.ToDecimal(objChequeDisc.Data[iChequeIndex].Amount * objChequeDisc.Data[iChequeIndex].MarginAmount / 100);

                            //Body Fill
                            objDSListTransBodyPDR = new List<Transactions.TransBody>();
                            // The layout choice mirrors the main voucher, with MarginAccId taking
                            // the customer account's place. The margin account's line carries the
                            // negated amount.
                            if ((iPDC & 0xFF00) == 0x1200)
                            {
                                objDSListTransBodyPDR.Add(FillBodyDetails_ChequeDiscounting(iChequeDiscAccID, MarginAccId, Converts.ToDecimal(dcAmtConsidering), 0, 0));
                            }
                            else
                            {
                                objDSListTransBodyPDR.Add(FillBodyDetails_ChequeDiscounting(iChequeDiscAccID, 1, Converts.ToDecimal(dcAmtConsidering), 0, 0));
                                objDSListTransBodyPDR.Add(FillBodyDetails(MarginAccId, 1, -Converts.ToDecimal(dcAmtConsidering), 0, 0));
                            }

                            objDSTransPDRDiscounting.BodyData = objDSListTransBodyPDR.ToArray();

                            #region Extra Fields
                            objVoucherFields1 = null;
                            arrHeaderMandatoryFields = null;
                            voucherFields = new VoucherWiz().GetDocFields(iPDC, iCompanyID, objChequeDisc.UserId, objChequeDisc.LanguageId);

                            if (voucherFields != null && voucherFields.Length > 0)
                            {
                                objVoucherFields1 = voucherFields.Where<TSISettings.VWVoucherFields>(p => ((p.iFieldId & (int)Fields.HeadExtraStart) > 0)).ToArray();
                                arrHeaderMandatoryFields = objVoucherFields1.Select<TSISettings.VWVoucherFields, CDataStructs.IdNamePair>(p => new CDataStructs.IdNamePair() { ID = p.iFieldId, Name = p.sFieldName }).ToArray<CDataStructs.IdNamePair>();
                            }

                            objVoucherFields2 = null;
                            arrBodyMandatoryFields = null;
                            if (voucherFields != null && voucherFields.Length > 0)
                            {
                                objVoucherFields2 = voucherFields.Where<TSISettings.VWVoucherFields>(p => ((p.iFieldId & (int)Fields.DetailsExtra1Start) > 0) || ((p.iFieldId & (int)Fields.DetailsExtra2Start) > 0)).ToArray();
                                arrBodyMandatoryFields = objVoucherFields2.Select<TSISettings.VWVoucherFields, CDataStructs.IdNamePair>(p => new CDataStructs.IdNamePair() { ID = p.iFieldId, Name = p.sFieldName }).ToArray<CDataStructs.IdNamePair>();
                            }

                            objVoucherFields3 = null;
                            arrMastersMandatoryFields = null;
                            if (voucherFields != null && voucherFields.Length > 0)
                            {
                                objVoucherFields3 = voucherFields.Where<TSISettings.VWVoucherFields>(p => (p.iDataTypeId == Converts.ToByte(CDataStructs.MasterDataType.FormulaList) && p.iMasterTypeId > (int)MasterTypes.Account)).ToArray();
                                arrMastersMandatoryFields = objVoucherFields3.Select<TSISettings.VWVoucherFields, CDataStructs.IdNamePair>(p => new CDataStructs.IdNamePair() { ID = p.iFieldId, Name = p.sFieldName, Tag = p.iMasterTypeId }).ToArray<CDataStructs.IdNamePair>();
                            }

                            #endregion

                            #region Side By Side

                            objTransactionExt = new TBL.Transactions();
                            // Reloads the same PDR transaction so the margin voucher's extras and
                            // tags are filled from the source cheque, exactly as for the main
                            // voucher.
                            objPDRTransaction = objTransactionExt.LoadVoucherById(Converts.ToInt32(VoucherTypes.PDR), objChequeDisc.Data[iChequeIndex].TransactionId, Transactions.LoadTransactionBy.TransactionId, iCompanyID, objChequeDisc.UserId, false, false, true);

                            oFieldValue = new object();

                            #region FillHeaderExtra

                            if (arrHeaderMandatoryFields != null && arrHeaderMandatoryFields.Count<CDataStructs.IdNamePair>() > 0)
                            {
                                for (int iCount = 0; iCount < arrHeaderMandatoryFields.Count<CDataStructs.IdNamePair>(); iCount++)
                                {
                                    try
                                    {
                                        oFieldValue = objPDRTransaction.HeaderExtra.Where<CDataStructs.IdNamePair>(p => p.Name == arrHeaderMandatoryFields[iCount].Name).First<CDataStructs.IdNamePair>().Tag;
                                    }
                                    catch
                                    {
                                        oFieldValue = new object();
                                    }
                                    arrHeaderMandatoryFields[iCount].Tag = oFieldValue;
                                }
                                objDSTransPDRDiscounting.HeaderExtra = arrHeaderMandatoryFields;
                            }

                            #endregion

                            #region FillBodyDetails

                            for (int iTransCount = 0; iTransCount < objPDRTransaction.BodyData.Length; iTransCount++)
                            {
                                for (int iPDRCount = 0; iPDRCount < objDSTransPDRDiscounting.BodyData.Length; iPDRCount++)
                                {
                                    if (objChequeDisc.Data[iChequeIndex].TransactionId == objPDRTransaction.BodyData[iTransCount].TransactionId)
                                    {
                                        if (arrBodyMandatoryFields != null && arrBodyMandatoryFields.Count<CDataStructs.IdNamePair>() > 0)
                                        {
                                            if (objVoucherFields2 != null && objVoucherFields2.Length > 0)
                                            {
                                                arrBodyMandatoryFields = objVoucherFields2.Select<TSISettings.VWVoucherFields, CDataStructs.IdNamePair>(p => new CDataStructs.IdNamePair() { ID = p.iFieldId, Name = p.sFieldName }).ToArray<CDataStructs.IdNamePair>();
                                            }

                                            for (int iCount = 0; iCount < arrBodyMandatoryFields.Count<CDataStructs.IdNamePair>(); iCount++)
                                            {
                                                try
                                                {
                                                    oFieldValue = objPDRTransaction.BodyData[iTransCount].BodyExtra.Where<CDataStructs.IdNamePair>(p => p.Name == arrBodyMandatoryFields[iCount].Name).FirstOrDefault<CDataStructs.IdNamePair>().Tag;
                                                }
                                                catch
                                                {
                                                    oFieldValue = new object();
                                                }
                                                arrBodyMandatoryFields[iCount].Tag = oFieldValue;
                                            }

                                            objDSTransPDRDiscounting.BodyData[iPDRCount].BodyExtra = arrBodyMandatoryFields;
                                        }
                                        if (objVoucherFields3 != null && objVoucherFields3.Length > 0)
                                        {
                                            arrMastersMandatoryFields = objVoucherFields3.Select<TSISettings.VWVoucherFields, CDataStructs.IdNamePair>(p => new CDataStructs.IdNamePair() { ID = p.iFieldId, Name = p.sFieldName, Tag = p.iMasterTypeId }).ToArray<CDataStructs.IdNamePair>();
                                        }
                                        List<CDataStructs.IdNamePair> arrTags = new List<CDataStructs.IdNamePair>();
                                        foreach (CDataStructs.IdNamePair item in arrMastersMandatoryFields)
                                        {
                                            try
                                            {
                                                item.ID = arrMasterList.Where(q => q.ID == (int)item.Tag).First().ID;
                                                if (iInvAccId == (int)item.Tag)
                                                {
                                                    objDSTransPDRDiscounting.BodyData[iPDRCount].InvTag = objPDRTransaction.BodyData[iTransCount].InvTag;
                                                }
                                                else if (iFAAccId == (int)item.Tag)
                                                {
                                                    objDSTransPDRDiscounting.BodyData[iPDRCount].FATag = objPDRTransaction.BodyData[iTransCount].FATag;
                                                }
                                                else
                                                {
                                                    item.Tag = objPDRTransaction.BodyData[iTransCount].Tags.Where<CDataStructs.IdNamePair>(p => p.ID == arrMasterList.Where(q => q.ID == (int)item.Tag).First().ID).First().Tag;
                                                    arrTags.Add(item);
                                                }
                                            }
                                            catch (Exception) { item.Tag = 0; }
                                        }
                                        objDSTransPDRDiscounting.BodyData[iPDRCount].Tags = arrTags.ToArray();
                                        objDSTransPDRDiscounting.BodyData[iPDRCount].CurrencyId = objPDRTransaction.BodyData[iTransCount].CurrencyId;
                                        objDSTransPDRDiscounting.BodyData[iPDRCount].ExchangeRate = objPDRTransaction.BodyData[iTransCount].ExchangeRate;
                                    }
                                }
                            }

                            #endregion

                            #endregion

                            // The margin voucher is posted under the original company id, as the
                            // main voucher is.
                            Transactions.VoucherPostStatus objPostStatusMargin = objTransactionExt.PostVoucher(objDSTransPDRDiscounting, objChequeDisc.LogId, iCompanyId, objChequeDisc.UserId, ref strErrorMsg);

                            // The discount record, now including the margin transaction id, is
                            // saved only when the margin voucher also posts. If the margin posting
                            // fails, the main voucher stays posted but no discount record is
                            // saved, and the cheque is counted as failed.
                            if (objPostStatusMargin != null && objPostStatusMargin.Posted)
                            {
                                objChequeDiscountingData.iMarginTransId = objPostStatusMargin.TransIds[0];
                                List<ChequeDiscounting> lstChequeDisc = new List<ChequeDiscounting>();
                                lstChequeDisc.Add(objChequeDiscountingData);
                                // Stores the link between the source cheque, the main voucher
                                // header and transaction, and the margin transaction.
                                SavePDRDiscount(lstChequeDisc, iCompanyId, strErrorMsg);
                                strErrorMsg = "Saved Successfully.";
                                iErrorNo = 0;
                                iSuccessCount = iSuccessCount + 1;
                            }
                            else if (objPostStatusMargin != null && (objPostStatusMargin.Messages != null) && objPostStatusMargin.Messages.Length > 0 && (objPostStatusMargin.Messages[0].ToString() != ""))
                            {
                                // The first non-empty message from the margin post status becomes
                                // the error for this cheque.
                                strErrorMsg = objPostStatusMargin.Messages[0].ToString();
                                iErrorNo = -1;
                                iFailCount = iFailCount + 1;
                            }
                            else
                            {
                                strErrorMsg = "Margin Posting Failed";
                                iErrorNo = -2;
                                iFailCount = iFailCount + 1;
                            }

                        }
                        else
                        {
                            // Without a margin, the record is saved right after the main voucher
                            // posts, and iMarginTransId is left unset.
                            List<ChequeDiscounting> lstChequeDisc = new List<ChequeDiscounting>();
                            lstChequeDisc.Add(objChequeDiscountingData);
                            SavePDRDiscount(lstChequeDisc, iCompanyId, strErrorMsg);
                            strErrorMsg = "Saved Successfully.";
                            iErrorNo = 0;
                            iSuccessCount = iSuccessCount + 1;

                        }
                    }
                    else if (objPostStatus != null && (objPostStatus.Messages != null) && objPostStatus.Messages.Length > 0 && (objPostStatus.Messages[0].ToString() != ""))
                    {
                        strErrorMsg = objPostStatus.Messages[0].ToString();
                        iErrorNo = -1;
                        iFailCount = iFailCount + 1;
                    }
                    else
                    {
                        strErrorMsg = "Posting Failed";
                        iErrorNo = -2;
                        iFailCount = iFailCount + 1;
                    }
                    #endregion

                    #region Auditlogs
                    // One audit entry is written per cheque, whatever the outcome. It reflects
                    // only the main voucher's post status: the header id when that voucher posted,
                    // and its first message when one exists.
                    if (bAuditLog == true)
                    {
                        objSecurityLog = new CDataStructs.SecurityLog();
                        objSecurityLog.ActionId = CDataStructs.LogActions.General;
                        objSecurityLog.ActionType = CDataStructs.AuditActionType.Insert;
                        objSecurityLog.LogId = iLogId;
                        objSecurityLog.ModuleId = CDataStructs.MenuTypes.Financial;
                        if (objPostStatus != null && objPostStatus.Posted)
                        {
                            objSecurityLog.RecordId = objPostStatus.HeaderId;
                        }
                        objSecurityLog.ScreenId = 25;
                        if (objPostStatus != null && (objPostStatus.Messages != null) && objPostStatus.Messages.Length > 0 && (objPostStatus.Messages[0].ToString() != ""))
                        {
                            objSecurityLog.Message = objPostStatus.Messages[0].ToString();
                        }
                        // Uses the Utilities instance created at the start of the method and
                        // chains the counter returned by the previous log call.
                        i = objUtilities.UpdateLog(objSecurityLog, iCompanyId, i, m_objCalType);
                    }
                    #endregion
                }

                // Each cheque adds exactly one to either the success count or the fail count.
                // Comparing these counts with the batch size therefore gives the overall result,
                // which replaces whatever the last cheque left in strErrorMsg and iErrorNo.
                if (objChequeDisc.Data.Count() == iSuccessCount)
                {
                    strErrorMsg = "Saved Successfully.";
                    iErrorNo = 0;
                    return true;
                }
                else
                {
                    // A mixed batch still returns true, with code 1 signalling partial success.
                    if (iSuccessCount > 0 && iFailCount > 0)
                    {
                        strErrorMsg = "Few of the Vouchers Saved Successfully.";
                        iErrorNo = 1;
                        return true;
                    }
                    else
                    {
                        // When every cheque failed, the method still returns true. Only iErrorNo
                        // -1 and the message report the failure.
                        if (objChequeDisc.Data.Count() == iFailCount)
                        {
                            strErrorMsg = "Posting Failed.";
                            iErrorNo = -1;
                            return true;
                        }
                    }
                    return true;
                }
            }
            catch (Exception)
            {
                // Any exception, including one from the preference or master queries, ends the
                // whole batch with false. Vouchers already posted for earlier cheques are left in
                // place, and the ref error values are not updated here.
                return false;
            }
        }
        #endregion
    }

}
