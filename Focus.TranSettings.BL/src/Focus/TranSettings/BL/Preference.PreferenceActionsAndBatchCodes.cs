/*
 * Applies follow-up schema and customization changes after company preferences are saved, and
 * reads and writes batch-code generation rules, skid lookups and EDI template data for one
 * company's tables. Every query picks its company's tables by adding the suffix from
 * FConvert.GetSuffix to the table names. ApplyActionForPreferences walks a list of category and
 * value pairs and, for each recognized pair, alters foreign keys, adds columns, or hands off to
 * MasterCustomization, MasterCommon or VoucherWiz. GetDeteleQuery only builds a batch of DELETE
 * statements for an EDI template, and DeleteEDIData runs that batch inside one transaction.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Collections.Generic;

using Focus.Common.DataStructs;
using Focus.Common.BL;
using Focus.Masters.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.DatabaseFactory;
using Focus.Masters.BL;


namespace Focus.TranSettings.BL
{
    /// <summary>
    /// Summary description for Preferences.
    /// -- StartUp code : 5.3
    /// </summary>
    public partial class Preference : FBase, IPreference
    {
        #region IPreference Members

        /// <summary>
        /// Each entry's ID is cast to a PreferenceCategories value and its Value to that category's
        /// own enum, so the same number can mean different things in different categories. Returns
        /// the number of actions walked, which is arrActions.Length once the loop ends, or -1 if
        /// any step throws, with the message kept in m_strCatchException. A null array also ends up
        /// at -1, because reading its Length throws inside the try.
        /// </summary>
        private int ApplyActionForPreferences(IdValuePair[] arrActions, CompanyPreferences CompPref, int iComp)
        {
            Database dbObj = null;
            DbCommand dbCmd = null;
            string strQry = null;
            string strMasterLink = null;

            // The suffix is added to every company-specific table name below, so every statement
            // here touches only the tables of company iComp.
            string strSuffix = FConvert.GetSuffix(iComp);

            int i = 0;

            MasterCommon objMasterCommon = new MasterCommon();
            MasterCustomization objMasterCustomization = new MasterCustomization();

            string strParams = string.Empty;
            // Set to false after the price book view is first built, so several WhatisTag or What
            // actions in one call rebuild the view only once.
            bool bIsPriceBookView = true;

            List<int> arrVouchertype = null;

            VWVoucherFields objVoucherFields = null;

            IDataReader dr = null;
            try
            {
                dbObj = DatabaseWrapper.GetDatabase(iComp);
                

                // These two values are the StartUp preference fields 0 and 1, the same fields the
                // FaTag and InvTag cases read to find their masters. The credit-limit case
                // compares voucher types against them and does not add a tag column when a type
                // equals either one.
                int i32VATOutFAGroup = Convert.ToInt32(dbObj.ExecuteScalar(CommandType.Text, string.Format("select iValue from cCore_PreferenceVal{0} where iCategory = {1} and iFieldId = {2}", strSuffix, (int)PreferenceCategories.StartUp, 0)));
                int i32VATInFAGroup = Convert.ToInt32(dbObj.ExecuteScalar(CommandType.Text, string.Format("select iValue from cCore_PreferenceVal{0} where iCategory = {1} and iFieldId = {2}", strSuffix, (int)PreferenceCategories.StartUp, 1)));

                // When the company is flagged bMemoryDB, the foreign-key statements are not run;
                // isnull turns a missing flag into false.
                strQry = string.Format(@"select isnull(bMemoryDB,0) from tCore_Company_Details");
                dbCmd = dbObj.GetSqlStringCommand(strQry);
                bool bIsMemoryDB = System.Convert.ToBoolean(dbObj.ExecuteScalar(dbCmd));
                // Each action is handled in turn. A continue still advances i, so skipped actions
                // are counted in the return value the same way as handled ones.
                for (i = 0; i < arrActions.Length; i++)
                {
                    switch ((PreferenceCategories)arrActions[i].ID)
                    {
                        #region StartUp Tags
                        case PreferenceCategories.StartUp:
                            //// StartUp Code 5.4.2
                            //// Get Master Def Name using Id
                            //// Update Foreign Key Constarint fk_iFaTag in tCore_Data or tCore_Data_Trans as per prefenece value
                            switch ((Tags)arrActions[i].Value)
                            {
                                // The linked master table name is built as 'm' + sModule + '_' +
                                // sMasterName for the master type stored in StartUp field 0. If no
                                // master matches, ExecuteScalar gives null and Convert.ToString
                                // turns it into an empty string.
                                case Tags.FaTag:
                                    strQry = string.Format("SELECT 'm'+sModule+'_'+sMasterName FROM cCore_MasterDef WHERE iMasterTypeId=(SELECT iValue FROM cCore_PreferenceVal{0} WHERE iCategory={1} and iFieldId={2})", strSuffix, (int)PreferenceCategories.StartUp, 0);
                                    dbCmd = dbObj.GetSqlStringCommand(strQry);
                                    strMasterLink = Convert.ToString(dbObj.ExecuteScalar(dbCmd));
                                    // Unlike InvTag, this case does nothing else, so on a memory
                                    // database or when no master is linked the whole action is
                                    // skipped.
                                    if (string.IsNullOrEmpty(strMasterLink) || bIsMemoryDB)
                                        continue;
                                    // If the constraint is missing it is added; if it exists it is
                                    // dropped and added again. In both cases iFaTag ends up
                                    // referencing the master table now chosen in the preference,
                                    // not the one chosen before.
                                    strQry = string.Format(@"if (SELECT COUNT(1) FROM sys.objects WHERE name = 'fk_iFaTag_tCore_Data{0}' and type = 'F') = 0
                                            begin
                                            alter table tCore_Data{0} add constraint fk_iFaTag_tCore_Data{0} foreign key (iFaTag) references {1}(iMasterId)
                                            end
                                            else
                                            begin
	                                            alter table tCore_Data{0} DROP constraint fk_iFaTag_tCore_Data{0}
	                                            alter table tCore_Data{0} add constraint fk_iFaTag_tCore_Data{0} foreign key (iFaTag) references {1}(iMasterId)
                                            end", strSuffix, strMasterLink);
                                    dbCmd = dbObj.GetSqlStringCommand(strQry);
                                    dbObj.ExecuteNonQuery(dbCmd);
                                    break;
                                // Same lookup as FaTag, but through StartUp field 1 and column
                                // iInvTag.
                                case Tags.InvTag:
                                    strQry = string.Format("SELECT 'm'+sModule+'_'+sMasterName FROM cCore_MasterDef WHERE iMasterTypeId=(SELECT iValue FROM cCore_PreferenceVal{0} WHERE iCategory={1} and iFieldId={2})", strSuffix, (int)PreferenceCategories.StartUp, 1);
                                    dbCmd = dbObj.GetSqlStringCommand(strQry);
                                    strMasterLink = Convert.ToString(dbObj.ExecuteScalar(dbCmd));
                                    if (string.IsNullOrEmpty(strMasterLink))
                                        continue;
                                    // A memory database skips only the constraint; the master-link
                                    // update below still runs for it.
                                    if (!bIsMemoryDB)
                                    {
                                        strQry = string.Format(@"
                                    if (SELECT COUNT(1) FROM sys.objects WHERE name = 'fk_iInvTag_tCore_Data{0}' and type = 'F') = 0
                                    begin
                                        alter table tCore_Data{0} add constraint fk_iInvTag_tCore_Data{0} foreign key (iInvTag) references {1}(iMasterId)
                                    end
                                    else
                                    begin
	                                    alter table tCore_Data{0} DROP constraint fk_iInvTag_tCore_Data{0}
	                                    alter table tCore_Data{0} add constraint fk_iInvTag_tCore_Data{0} foreign key (iInvTag) references {1}(iMasterId)
                                    end", strSuffix, strMasterLink);
                                        dbCmd = dbObj.GetSqlStringCommand(strQry);
                                        dbObj.ExecuteNonQuery(dbCmd);
                                    }
                                    // strParams is passed by reference and shared by all the
                                    // helper calls in this method, so whatever one call writes
                                    // into it can be read by the next.
                                    objMasterCustomization.UpdateMasterLinkonPreferanceChange(iComp, ref strParams);
                                    break;
                                case Tags.ModuleSettings:
                                    objMasterCustomization.UpdateMasterLinkonPreferanceChange(iComp, ref strParams);
                                    break;
                                // WhatisTag and What both lead to a price book view rebuild; the
                                // flag check keeps it to one rebuild per call.
                                case Tags.WhatisTag:
                                case Tags.What:
                                    if (!bIsPriceBookView)
                                        continue;
                                    objMasterCommon.CreatePriceBookView(iComp, ref strParams);
                                    bIsPriceBookView = false;
                                    break;
                                default:
                                    break;
                            }
                            break;
                        #endregion StartUp Tags
                        #region GST Settings
                        // Only the GSTDefinedField value triggers work. The master chosen in
                        // StartUp field 0 gets a "FilterTag" tab on its Identity tab in the
                        // Accounting category.
                        case PreferenceCategories.GSTSetting:
                            Account iGSTDefinedField = (Account)arrActions[i].Value;
                            if (iGSTDefinedField != Account.GSTDefinedField)
                                continue;
                            int iFilterTag = 0;
                            int iGSTFilter = 0;
                            string strMasterDefName = string.Empty;
                            // Both lookups must succeed: SaveTab runs only when the master type id
                            // is positive and a master name was found for it.
                            strQry = string.Format("SELECT iValue FROM cCore_PreferenceVal{0} WHERE iCategory = {1} AND iFieldId = {2}", strSuffix, (int)PreferenceCategories.StartUp, 0);
                            dbCmd = dbObj.GetSqlStringCommand(strQry);
                            iGSTFilter = Convert.ToInt32(dbObj.ExecuteScalar(dbCmd));
                            strQry = string.Format("SELECT sMasterName FROM cCore_MasterDef WHERE iMasterTypeId = {0}",iGSTFilter);
                            dbCmd = dbObj.GetSqlStringCommand(strQry);
                            strMasterDefName = Convert.ToString(dbObj.ExecuteScalar(dbCmd));
                            if ((iGSTFilter > 0) && (strMasterDefName.Length > 0))
                                objMasterCustomization.SaveTab(iGSTFilter, (int)MasterTab.Identity, strMasterDefName, "FilterTag", ref iFilterTag, (int)MasterTabCategory.Accounting, strMasterDefName, "FilterTag", strMasterDefName, ref strParams, iComp,false,false);
                            break;
                        #endregion GST Settings
                        #region Miscellaneous Settings
                        case PreferenceCategories.Miscellaneous:
                            Miscelleneous strFlowOfLedgersInTranscations = (Miscelleneous)arrActions[i].Value;
                            if (strFlowOfLedgersInTranscations != Miscelleneous.FlowOfLedgersInTranscations)
                                continue;
                            break;
                        #endregion Miscellaneous Settings
                        #region Inventory - Batch
                        // Only the ExpiredInventories value acts. It creates an int extra field
                        // iExpiryDays, captioned "Expiry Days", on the Inventory master's Settings
                        // tab.
                        case PreferenceCategories.InventoryBatch:
                            InventoryBatch iExpiryDays = (InventoryBatch)arrActions[i].Value;
                            if (iExpiryDays != InventoryBatch.ExpiredInventories)
                                continue;                  
                                string strMess = string.Empty;
                                MasterCustomization objMasterCust = new MasterCustomization();
                                ExtraField objExtField = new ExtraField();
                                objExtField.MasterTypeId = (int)MasterType.Inventory;
                                objExtField.FieldCaption = "Expiry Days";
                                objExtField.FieldName = "iExpiryDays";
                                objExtField.TabCaption = "Settings";
                                objExtField.DataTypeId = (byte)ExtraFieldType.Int;
                                objMasterCust.CreateExtraField(objExtField, ref strMess, iComp);
                            
                            break;
                        #endregion Inventory - Batch
                        #region GST - Credit Limit Settings
                        // Values 23 and 27 both create the credit-limit tab in the account master
                        // and differ only in the last argument, false or true. Any other value is
                        // taken as a master type id and linked into vouchers as described below.
                        case PreferenceCategories.GSTCreditLimitSetting:
                            if (Convert.ToInt32(arrActions[i].Value) == 23)
                            {
                                objMasterCustomization.CreateCreditLimitTabInAccountMaster(ref strParams, iComp, false);
                                continue;
                            }
                            else if (Convert.ToInt32(arrActions[i].Value) == 27)
                            {
                                objMasterCustomization.CreateCreditLimitTabInAccountMaster(ref strParams, iComp, true);
                                continue;
                            }
                            // Example: value 1000 selects every voucher with bUpdateFA = 1 that
                            // has no cCore_VoucherMasters row for master type 1000. Each such
                            // voucher then gets a link row and, unless excluded, an iTag column.
                            int iMaster = Convert.ToInt32(arrActions[i].Value);
                            List<int> arrVType = new List<int>();
                            int iVType = 0;
                            int iSeq = 0;

                            // The NOT IN subquery keeps the step from inserting a second link for
                            // vouchers that already carry this master, so running it again adds no
                            // duplicate rows.
                            strQry = string.Format(
                           @"SELECT iVoucherType FROM cCore_Vouchers{0}
                                                       WHERE iVoucherType NOT IN 
                                                       (
                                                       SELECT iVoucherType FROM cCore_VoucherMasters{0} where iMasterType = {1}
                                                       )
                                                       AND bUpdateFA = 1", strSuffix, iMaster);

                            dbCmd = dbObj.GetSqlStringCommand(strQry);
                            dr = dbObj.ExecuteReader(dbCmd);

                            // All voucher types are read, and the reader is closed, before any
                            // insert runs, so the loop below does not write to the tables while
                            // the reader is still open over them.
                            while (dr.Read())
                            {
                                iVType = Convert.ToInt32(dr["iVoucherType"]);
                                arrVType.Add(iVType);
                            }
                            dr.Close();

                            iSeq = 0;
                            for (; iSeq < arrVType.Count; iSeq++)
                            {
                                #region Insert entry into cCore_VoucherMasters table
                                // Each new link is inserted with iSeq 0 and iPos 0 for this master
                                // type.
                                strQry = string.Format(@"INSERT INTO cCore_VoucherMasters{0}( iVoucherType, iSeq, iMasterType, iPos ) 
                                                           VALUES ({1},{2},{3},{4})", strSuffix, arrVType[iSeq], 0, iMaster, 0);
                                dbCmd = dbObj.GetSqlStringCommand(strQry);
                                dbObj.ExecuteNonQuery(dbCmd);
                                #endregion

                                #region Add column in tCore_Data_Tags table
                                // Example: voucher type 2560 gets an int column named iTag2560 in
                                // tCore_Data_Tags with the company suffix, unless 2560 equals one
                                // of the two StartUp values read at the start.
                                if (arrVType[iSeq] != i32VATOutFAGroup && arrVType[iSeq] != i32VATInFAGroup)
                                {
                                    strQry = FConvert.AlterTableToAddColumnQuery(string.Format("tCore_Data_Tags{0}", strSuffix), string.Format("iTag{0}", arrVType[iSeq]), "int", false);
                                    dbObj.ExecuteNonQuery(CommandType.Text, strQry);
                                }
                                #endregion
                            }
                            break;
                        #endregion GST - Credit Limit Settings
                        #region  Fixed Assets
                        // All three Fixed Assets tags trigger the same master-link update; any
                        // other value does nothing.
                        case PreferenceCategories.FixedAssetsDefaults:                           
                            switch ((FixedAssets)arrActions[i].Value)
                            {
                                case FixedAssets.SLTag:
                                    objMasterCustomization.UpdateMasterLinkonPreferanceChange(iComp, ref strParams);
                                    break;
                                case FixedAssets.DepartmentTag:
                                    objMasterCustomization.UpdateMasterLinkonPreferanceChange(iComp, ref strParams);
                                    break;
                                case FixedAssets.ProjectTag:
                                    objMasterCustomization.UpdateMasterLinkonPreferanceChange(iComp, ref strParams);
                                    break;
                                default: break;
                            }
                            break;
                        #endregion  Fixed Assets
                        #region MRP Feature
                        // Only the MRPCosting value acts. It adds the body field MRPCostingPerc,
                        // stored as decimal(18,7) at field order 5, to the matching vouchers.
                        case PreferenceCategories.MRP:
                            DataStructs.MRP bMRP = (DataStructs.MRP)arrActions[i].Value;
                            if (bMRP != DataStructs.MRP.MRPCosting)
                                continue;
                            //Add a column MRPCostingPerc to vouchers
                            VoucherWiz objVoucherWiz = new VoucherWiz();

                            // The mask 0xff00 keeps the upper byte of the voucher type, and that
                            // byte is compared with the two category codes. For example, type
                            // 0x0A05 masks to 0x0A00.
                            strQry = string.Format("SELECT iVoucherType FROM cCore_Vouchers{0} WHERE iVoucherType & 0Xff00 = {1} OR iVoucherType & 0Xff00 = {2}", strSuffix, (int)TranCategories.PricePolicyVoucher, (int)TranCategories.SalesQuotation);
                            dbCmd = dbObj.GetSqlStringCommand(strQry);
                            dr = dbObj.ExecuteReader(dbCmd);

                            arrVouchertype = new List<int>();
                            while (dr.Read())
                            {
                                arrVouchertype.Add(Convert.ToInt32(dr["iVoucherType"]));
                            }
                            dr.Close();

                            // When no voucher matches, the action is skipped and nothing is saved.
                            if (arrVouchertype.Count <= 0)
                                continue;

                            for (int j = 0; j < arrVouchertype.Count; j++)
                            {
                                objVoucherFields = new VWVoucherFields();
                                objVoucherFields.iVoucherType = arrVouchertype[j];
                                objVoucherFields.sFieldName = "MRPCostingPerc";
                                objVoucherFields.sCaption = "MRPCostingPerc";
                                objVoucherFields.bBody = true;
                                objVoucherFields.bHidden = false;
                                objVoucherFields.iFieldOrder = 5;
                                objVoucherFields.bDefault = true;
                                objVoucherFields.iDataTypeId = (byte)FieldType.Decimal;
                                objVoucherFields.sColumnToType = "decimal(18,7)";
                                objVoucherFields.iMaxSize = 60;
                                objVoucherWiz.SaveVoucherFields(objVoucherFields, iComp);
                            }

                            break;
                        #endregion
                        #region Quotation Management
                        // The four purchase values all run the same branch; any other
                        // QuotationAnalysis value does nothing.
                        case PreferenceCategories.QuotationAnalysis:
                            QuotationAnalysis iQuotationAnalysis = (QuotationAnalysis)arrActions[i].Value;
                            switch (iQuotationAnalysis)
                            {
                                case QuotationAnalysis.PurchaseQuotationAnalysis:
                                case QuotationAnalysis.PurchaseRequisition:
                                case QuotationAnalysis.PurchaseIndent:
                                case QuotationAnalysis.PurchaseSelectedIndents:
                                    //Add a column NoOfQuotations to Purchase Requistion / Purchase Indent / Purchase Selected Indents
                                    //Add a column ReqNo to PurchaseQuotation Analysis
                                    VoucherWiz objVoucherWizFields1 = new VoucherWiz();

                                    // The voucher types come from LinkVoucherId in vmCore_Links,
                                    // keeping those whose upper byte equals the
                                    // PurchaseRequisitionVoucher category.
                                    strQry = string.Format("SELECT LinkVoucherId FROM vmCore_Links{0} WHERE LinkVoucherId & 0xff00 = {1}", strSuffix, (int)TranCategories.PurchaseRequisitionVoucher);
                                    dr = dbObj.ExecuteReader(CommandType.Text, strQry);

                                    arrVouchertype = new List<int>();
                                    while (dr.Read())
                                    {
                                        arrVouchertype.Add(Convert.ToInt32(dr["LinkVoucherId"]));
                                    }
                                    dr.Close();

                                    if (arrVouchertype.Count <= 0)
                                        continue;

                                    // Both fields are saved for every voucher type found:
                                    // NoOfQuotations as a hidden, read-only header bit defaulting
                                    // to "0", and ReqNo as a visible header varchar(60).
                                    for (int j = 0; j < arrVouchertype.Count; j++)
                                    {
                                        objVoucherFields = new VWVoucherFields();
                                        objVoucherFields.iVoucherType = arrVouchertype[j];
                                        objVoucherFields.sFieldName = "NoOfQuotations";
                                        objVoucherFields.sCaption = "No Of Quotations";
                                        objVoucherFields.bBody = false;
                                        objVoucherFields.bHidden = true;
                                        objVoucherFields.bReadOnly = true;
                                        objVoucherFields.sDefaultValue = "0";
                                        objVoucherFields.iDataTypeId = (byte)FieldType.Bool;
                                        objVoucherFields.sColumnToType = "bit";
                                        objVoucherFields.iMaxSize = 60;
                                        objVoucherWizFields1.SaveVoucherFields(objVoucherFields, iComp);


                                        objVoucherFields = new VWVoucherFields();
                                        objVoucherFields.iVoucherType = arrVouchertype[j];
                                        objVoucherFields.sFieldName = "ReqNo";
                                        objVoucherFields.sCaption = "Req No";
                                        objVoucherFields.bBody = false;
                                        objVoucherFields.bHidden = false;
                                        objVoucherFields.bReadOnly = false;
                                        objVoucherFields.sDefaultValue = "";
                                        objVoucherFields.iDataTypeId = (byte)FieldType.String;
                                        objVoucherFields.sColumnToType = "varchar(60)";
                                        objVoucherFields.iMaxSize = 60;

                                        objVoucherWizFields1.SaveVoucherFields(objVoucherFields, iComp);
                                    }
                                    break;
                                default:
                                    break;
                            }
                            break;
                        #endregion
                        // Here the action's Value is used directly as the voucher type that
                        // receives the four QC and reference fields, and no query checks it first.
                        case PreferenceCategories.GstrRecon:
                            VoucherWiz objVoucherWiz2 = new VoucherWiz();
                            objVoucherFields = new VWVoucherFields();
                            objVoucherFields.iVoucherType = Convert.ToInt32(arrActions[i].Value);
                            objVoucherFields.sFieldName = "QCRequistionNo";
                            objVoucherFields.sCaption = "QC Requistion No";
                            objVoucherFields.sDefaultValue = "0";
                            objVoucherFields.iDataTypeId = (byte)FieldType.String;
                            objVoucherFields.sColumnToType = "varchar(100)";
                            objVoucherFields.iMaxSize = 100;

                            objVoucherWiz2.SaveVoucherFields(objVoucherFields, iComp);

                            objVoucherFields = new VWVoucherFields();
                            objVoucherFields.iVoucherType = Convert.ToInt32(arrActions[i].Value);
                            objVoucherFields.sFieldName = "QCRequistionDate";
                            objVoucherFields.sCaption = "QC Requistion Date";
                            objVoucherFields.sDefaultValue = "0";
                            // The date field is typed DateTime in the wizard but stored in an int
                            // column.
                            objVoucherFields.iDataTypeId = (byte)FieldType.DateTime;
                            objVoucherFields.sColumnToType = "int";
                            objVoucherFields.iMaxSize = 60;
                            
                            objVoucherWiz2.SaveVoucherFields(objVoucherFields, iComp);

                            objVoucherFields = new VWVoucherFields();
                            objVoucherFields.iVoucherType = Convert.ToInt32(arrActions[i].Value);
                            objVoucherFields.sFieldName = "RefDocumentNo";
                            objVoucherFields.sCaption = "Ref Document No";
                            objVoucherFields.sDefaultValue = "0";
                            objVoucherFields.iDataTypeId = (byte)FieldType.String;
                            objVoucherFields.sColumnToType = "varchar(100)";
                            objVoucherFields.iMaxSize = 100;

                            objVoucherWiz2.SaveVoucherFields(objVoucherFields, iComp);

                            // QCReason is a body list-box field linked to the QCReason master and
                            // stored as its int id.
                            objVoucherFields = new VWVoucherFields();
                            objVoucherFields.iVoucherType = Convert.ToInt32(arrActions[i].Value);
                            objVoucherFields.sFieldName = "QCReason";
                            objVoucherFields.sCaption = "QC Reason";
                            objVoucherFields.bBody = true;
                            objVoucherFields.sDefaultValue = "0";
                            objVoucherFields.iDataTypeId = (byte)FieldType.ListBox;
                            objVoucherFields.iMasterLink = (int)MasterType.QCReason;
                            objVoucherFields.sColumnToType = "int";
                            objVoucherWiz2.SaveVoucherFields(objVoucherFields, iComp);
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure ends the whole loop, so actions after the failing one are not
                // applied, while changes already run stay in place.
                m_strCatchException = e.Message;
                return -1;
            }
            finally
            {
                // Only the connection of the last command built is checked here, and it is closed
                // only if it is still open.
                if (dbCmd != null && dbCmd.Connection != null && dbCmd.Connection.State != ConnectionState.Closed)
                {
                    dbCmd.Connection.Close();
                }
            }

            // On success this equals arrActions.Length; an empty array gives 0.
            return i;
        }

        /// <summary>
        /// Check Skid Id exists or not
        /// </summary>
        /// <param name="strSkid"></param>
        /// <param name="iCompId"></param>
        /// <returns></returns>
        public IdNamePair SkidIdExists(string strSkid, int iCompId)
        {
            // The default (0, "", 0) means no matching skid. A match sets ID to 1 and Tag to the
            // bUsed flag.
            IdNamePair objReturn = new IdNamePair(0, "", 0);
            Database dbObj = DatabaseWrapper.GetDatabase(iCompId);

            // Both sides are lowercased, so the match ignores case; strSkid must not be null,
            // since ToLower is called on it. TOP 1 reads one row even if several skids match.
            string strQry = string.Format(@"select TOP 1 sSkidNo, bUsed from tCore_Skid{0} where LOWER(sSkidNo) = @sSkidNo", FConvert.GetSuffix (iCompId));
            DbCommand dbCmd = dbObj.GetSqlStringCommand(strQry);
            dbObj.AddInParameter(dbCmd, "@sSkidNo", DbType.String, strSkid.ToLower());
            IDataReader dr = dbObj.ExecuteReader(dbCmd);
            if (dr.Read())
            {
                objReturn.ID = 1;
                objReturn.Tag = Convert.ToBoolean(dr[1]);
            }
            dr.Close();

            return objReturn;
        }

        /// <summary>
        /// Check Fixed Assests Tag is used or not
        /// </summary>
        /// <param name="iTagValue"></param>
        /// <param name="iCompanyId"></param>
        /// <returns></returns>
        public bool CheckFixedAssestsTagUsed(int iTagValue, int iCompanyId)
        {
            // Convert.ToByte throws an OverflowException for values outside 0 to 255, and it is
            // not caught here.
            string strError = string.Empty;
            MasterCustomization objMasterCustomization = new MasterCustomization();
            return objMasterCustomization.CheckTagUsed(Convert.ToByte(iTagValue), iCompanyId, ref strError);
        }      

        /// <summary>
        /// Load Batch Code generation
        /// </summary>
        /// <param name="iCompId"></param>
        /// <returns></returns>
        public BatchCodeGeneration[] LoadBatchCodeGeneration(int iCompId)
        {
            // On failure the error goes to m_sError and an empty array is returned, so an empty
            // table and a failed read look the same except through m_sError.
            Database dbObj = DatabaseWrapper.GetDatabase(iCompId);
            List<BatchCodeGeneration> arrBatchCodeGeneration = new List<BatchCodeGeneration>();
            BatchCodeGeneration objData = null;

            try
            {
                // The query has no ORDER BY, so rows come back in whatever order the database
                // returns; Sequence holds the stored order.
                string strQry = string.Format("SELECT iSeq, iType, sField, iStartPos, iNumChars FROM cCore_BatchCodeGeneration{0}", FConvert.GetSuffix(iCompId));
                IDataReader dr = dbObj.ExecuteReader(CommandType.Text, strQry);

                while (dr.Read())
                {
                    objData = new BatchCodeGeneration();
                    // iSeq is read as a byte and the positions as Int16, so stored values outside
                    // those ranges throw and land in the catch.
                    objData.Sequence = Convert.ToByte(dr["iSeq"]);
                    objData.Type = Convert.ToInt32(dr["iType"]);
                    objData.FieldValue = Convert.ToString(dr["sField"]);
                    objData.StartPosition = Convert.ToInt16(dr["iStartPos"]);
                    objData.NumberOfChars = Convert.ToInt16(dr["iNumChars"]);

                    arrBatchCodeGeneration.Add(objData);
                }
                dr.Close();
            }
            catch(Exception ex)
            {
                m_sError = ex.Message;
                arrBatchCodeGeneration = new List<BatchCodeGeneration>();
            }
            return arrBatchCodeGeneration.ToArray();
        }
        /// <summary>
        /// Save the Batch Code Generation Settings
        /// </summary>
        /// <param name="arrBachCode"></param>
        /// <param name="iCompId"></param>
        /// <returns></returns>
        public string SaveBatchCodeGeneration(BatchCodeGeneration[] arrBachCode, int iCompId)
        {
            Database dbObj = DatabaseWrapper.GetDatabase(iCompId);
            string strQry = string.Empty;
            int i = 0;
            try
            {
                // This is a full replace: every existing rule is deleted and then the array is
                // inserted. No transaction wraps the steps, so a failure partway leaves only the
                // rows inserted before it.
                strQry = string.Format("DELETE FROM cCore_BatchCodeGeneration{0}", FConvert.GetSuffix(iCompId));
                dbObj.ExecuteNonQuery(CommandType.Text, strQry);

                // A null array throws here, after the delete has already run, and its message is
                // returned.
                for (i = 0; i < arrBachCode.Length; i++)
                {
                    // The VALUES list names no columns, so it depends on the table's column order
                    // being sequence, type, field, start position, number of chars. Only sField is
                    // passed as a parameter.
                    strQry = string.Format("INSERT INTO cCore_BatchCodeGeneration{0} VALUES ({1}, {2}, @sField, {3}, {4} )", FConvert.GetSuffix(iCompId), arrBachCode[i].Sequence, arrBachCode[i].Type, arrBachCode[i].StartPosition, arrBachCode[i].NumberOfChars);
                    DbCommand dbCmd = dbObj.GetSqlStringCommand(strQry);
                    // A null FieldValue is stored as an empty string.
                    dbObj.AddInParameter(dbCmd, "@sField", DbType.String, arrBachCode[i].FieldValue ?? string.Empty);
                    dbObj.ExecuteNonQuery(dbCmd);
                }
            }
            catch (Exception ex)
            {
                // Returns the exception message on failure and an empty string on success.
                return ex.Message;
            }
            return "";
        }
        /// <summary>
        /// Builds the cleanup statements for one EDI template without running them. Child rows
        /// always come before their parents: transform data, transform info, grid info, set body,
        /// file name format, then filter tree, transaction filter, transaction set, and the header
        /// last. Example: template 5 with report set 10, grid 20 and transform 30 yields deletes
        /// for transform info 30, grid 20, report set 10, then the template 5 tables.
        /// </summary>
        public string GetDeteleQuery(int iTemplateId, int iCompId, bool IsUpdate)
        {
            Database dbObj = null;
            DbCommand dbCmd = null;
            IDataReader dr = null;
            IDataReader drGridInfo = null;
            IDataReader dretrv = null;
            System.Text.StringBuilder sbQuery = new System.Text.StringBuilder();
            string strQry = string.Empty;
            string strSuffix = FConvert.GetSuffix(iCompId);

            dbObj = DatabaseWrapper.GetDatabase(iCompId);
            // Three readers are nested here, one per level from set body to grid info to transform
            // info, and each inner reader is closed before the outer one moves to its next row.
            strQry = string.Format(@"select iReportSetId FROM cCore_EDISetBody{0} WHERE iTemplateId = {1}", strSuffix, iTemplateId);
            dbCmd = dbObj.GetSqlStringCommand(strQry);
            dr = dbObj.ExecuteReader(dbCmd);
            while (dr.Read())
            {
                strQry = string.Format(@"select iGridInfoId FROM cCore_EDIGridInfo{0} WHERE iReportSetId = {1}", strSuffix, dr["iReportSetId"]);

                dbCmd = dbObj.GetSqlStringCommand(strQry);
                drGridInfo = dbObj.ExecuteReader(dbCmd);
                while (drGridInfo.Read())
                {
                    strQry = string.Format(@"select iTransformInfoId FROM cCore_EDITransformInfo{0} WHERE iGridInfoId = {1}", strSuffix, drGridInfo["iGridInfoId"]);
                    dbCmd = dbObj.GetSqlStringCommand(strQry);
                    dretrv = dbObj.ExecuteReader(dbCmd);
                    while (dretrv.Read())
                    {
                        sbQuery.Append(string.Format("DELETE FROM cCore_EDITransformData{0} WHERE iTransformInfoId = {1}", strSuffix, dretrv["iTransformInfoId"]));
                    }
                    dretrv.Close();
                    // The transform info rows for this grid are deleted right after their
                    // transform data, so the batch removes children before parents.
                    sbQuery.Append(string.Format("DELETE FROM cCore_EDITransformInfo{0} WHERE iGridInfoId = {1}", strSuffix, drGridInfo["iGridInfoId"]));
                }
                drGridInfo.Close();
                sbQuery.Append(string.Format("DELETE FROM cCore_EDIGridInfo{0} WHERE iReportSetId = {1}", strSuffix, dr["iReportSetId"]));
            }
            dr.Close();
            // These template-level deletes are added even when no set body rows were found, so the
            // batch is never empty.
            sbQuery.Append(string.Format("DELETE FROM cCore_EDISetBody{0} WHERE iTemplateId = {1}", strSuffix, iTemplateId));
            sbQuery.Append(string.Format("DELETE FROM cCore_EDIFileNameFormat{0} WHERE iTemplateId = {1}", strSuffix, iTemplateId));
            // The second branch walks transaction sets to their filters and filter trees in the
            // same child-first order.
            strQry = string.Format(@"select iTransactionSetId FROM cCore_EDITransactionSet{0} WHERE iTemplateId = {1}", strSuffix, iTemplateId);
            dbCmd = dbObj.GetSqlStringCommand(strQry);
            dr = dbObj.ExecuteReader(dbCmd);
            while (dr.Read())
            {
                strQry = string.Format(@"select iTranFilterId FROM cCore_EDITranFilter{0} WHERE iTransactionSetId = {1}", strSuffix, dr["iTransactionSetId"]);
                dbCmd = dbObj.GetSqlStringCommand(strQry);
                dretrv = dbObj.ExecuteReader(dbCmd);
                while (dretrv.Read())
                {
                    sbQuery.Append(string.Format("DELETE FROM cCore_EDIFilterTree{0} WHERE iTranFilterId = {1}", strSuffix,dretrv["iTranFilterId"]));
                }
                dretrv.Close();
                sbQuery.Append(string.Format("DELETE FROM cCore_EDITranFilter{0} WHERE iTransactionSetId = {1}", strSuffix, dr["iTransactionSetId"]));
            }
            dr.Close();

            sbQuery.Append(string.Format("DELETE FROM cCore_EDITransactionSet{0} WHERE iTemplateId = {1}", strSuffix, iTemplateId));
            // When IsUpdate is true the header row is kept, so only the template's detail tables
            // are emptied.
            if (IsUpdate == false)
            {
                sbQuery.Append(string.Format("DELETE FROM cCore_EDIHeader{0} WHERE iTemplateId = {1}", strSuffix, iTemplateId));
            }
            return sbQuery.ToString();
        }

        /// <summary>
        /// Returns (1, "") when the whole batch commits, or (-1, message) when building or running
        /// it fails.
        /// </summary>
        public IdNamePair DeleteEDIData(int iTemplateId, int iCompId)
        {
            DbCommand dbCmd = null;
            DbTransaction txnScope = null;
            DbConnection connection = null;
            try
            {
                // The batch is built before any connection or transaction is opened, so a failure
                // here returns -1 with no transaction to roll back.
                string strQuery = GetDeteleQuery(iTemplateId, iCompId,false);
                Database dbObj = DatabaseWrapper.GetDatabase(iCompId);

                // A connection of its own carries the transaction, so all deletes in the batch
                // commit or roll back together.
                connection = dbObj.CreateConnection();
                connection.Open();
                txnScope = connection.BeginTransaction();

                dbCmd = dbObj.GetSqlStringCommand(strQuery);

                // The whole concatenated batch is sent as one command inside the transaction.
                dbObj.ExecuteNonQuery(dbCmd, txnScope);
                txnScope.Commit();
            }

            catch (Exception exc)
            {
                // Rollback runs only if the transaction was started; failures before
                // BeginTransaction skip it.
                if (txnScope != null)
                    txnScope.Rollback();
                return new IdNamePair(-1, exc.Message);
            }
            finally
            {
                if (connection != null && connection.State == ConnectionState.Open)
                    connection.Close();
            }
            return new IdNamePair(1, "");
        }

        #endregion
    }
}
