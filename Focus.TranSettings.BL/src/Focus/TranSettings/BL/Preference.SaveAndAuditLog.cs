/*
 * Saves a company's preferences and reads back the preference and setting audit trails.
 * SavePreference compares each submitted value with the stored one through GetPrefValue and
 * GetPrefValueAsText. It queues audit SQL for changed entries, triggers extra work for particular
 * tag and field pairs, and collects pairs for ApplyActionForPreferences. Stored values are read
 * before the category rows are deleted, so every comparison sees the old settings. The delete and
 * reinsert batches then run in one transaction, which is committed before the collected actions
 * are applied. The two loaders join audit rows with session and user tables and return six-string
 * rows for display.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data;

using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.TranSettings.DataStructs;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;

namespace Focus.TranSettings.BL
{
    public partial class Preference : FBase, IPreference
    {
        /// <summary>
        /// Save Preferences of the selected Company 
        /// </summary>
        public ReturnStatus SavePreference(CompanyPreferences CompPref, int iComp)
        {
            // Drops every entry of the shared VoucherWiz.m_lstAllDocFlds list whose ID equals the
            // company id before anything else runs.
            for (int i = 0; i < VoucherWiz.m_lstAllDocFlds.Count; i++)
            {
                if (VoucherWiz.m_lstAllDocFlds[i].ID == iComp)
                {
                    // The post-decrement keeps the index on the element that slid into the removed
                    // slot. With IDs [3,5,5] and iComp 5, removing at 1 sets i to 0, the loop
                    // raises it back to 1, and the second 5 is still checked.
                    VoucherWiz.m_lstAllDocFlds.RemoveAt(i--);
                }
            }
            List<IdValuePair> objIdValPair = null;
            DbTransaction objTran = null;
            DbCommand objCmd = null;
            DbConnection objCon = null;
            // sbVal, sbText, sbExtralMenu and sbAudit accumulate SQL batches that are only
            // executed near the end, after the old rows are deleted.
            StringBuilder sbVal = new StringBuilder();
            StringBuilder sbText = new StringBuilder();
            StringBuilder sbExtralMenu = new StringBuilder();
            StringBuilder sbAudit = new StringBuilder();
            string sSql = string.Empty;
            string sTags = string.Empty;
            // Table-name suffix for the company; every per-company table name below is built as
            // base name plus this suffix.
            string sSuffix = FConvert.GetSuffix(iComp);
            int iLogId = 0;
            // Holds the stored value of whichever preference was read last; several branches below
            // compare against it, so its meaning depends on which GetPrefValue call ran most
            // recently.
            int iPrefVal = 0;
            int iCloseSessionRule = 0;

            try
            {
                Database objDB = DatabaseWrapper.GetDatabase(iComp);
                objCon = objDB.CreateConnection();
                objCon.Open();
                objTran = objCon.BeginTransaction();
                objIdValPair = new List<IdValuePair>();
                // Writes the audit header row for this save (session, today as an int date,
                // current time) and returns its identity, which every audit detail row below is
                // keyed to.
                sSql = string.Format(@"INSERT INTO cCore_PrefAuditLog{0} VALUES ({1},{2},{3}); SELECT @@IDENTITY", sSuffix, SessionId,
                    Date.DateToInt(new Date().GetToday(m_objCalType)), new Time(System.DateTime.Now).Value);
                // This call does not pass objTran, so the header row is written separately from
                // the transaction opened above and is not covered by its commit or rollback.
                iLogId = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, sSql));
                int iAccTypeID = 0;
                // Each element is one preference category (TagId) carrying numeric fields in
                // IdValArray and text fields in IdTextArray, either of which may be null.
                for (int i = 0; i < CompPref.ArrPreferenceData.Length; i++)
                {
                    // Builds a comma list of all submitted categories for the DELETE statements;
                    // tags 0, 4 and 22 give "0,4,22".
                    sTags += (i == 0 ? string.Empty : ",");
                    sTags += string.Format("{0}", CompPref.ArrPreferenceData[i].TagId);

                    if (CompPref.ArrPreferenceData[i].IdValArray != null)
                    {
                        for (int j = 0; j < CompPref.ArrPreferenceData[i].IdValArray.Length; j++)
                        {
                            // Reads the currently stored value; since the category rows are not
                            // deleted until later, this is always the old value.
                            iPrefVal = GetPrefValue(sSuffix, CompPref.ArrPreferenceData[i].TagId, CompPref.ArrPreferenceData[i].IdValArray[j].FieldId, objDB);

                            //Audit Log------
                            if (iPrefVal != CompPref.ArrPreferenceData[i].IdValArray[j].Value)
                            {

                                // The true flag marks a numeric entry; the returned SQL is
                                // appended to sbAudit and executed inside the transaction after
                                // the new values are inserted.
                                string sAudit = SavePreferencefAuditLog(iLogId, CompPref.ArrPreferenceData[i].TagId, CompPref.ArrPreferenceData[i].IdValArray[j].FieldId,
                                    iPrefVal, sSuffix, true);
                                if (!string.IsNullOrEmpty(sAudit))
                                    sbAudit.Append(sAudit);
                            }
                            //------

                            sbVal.Append(string.Format("INSERT INTO cCore_PreferenceVal{3} VALUES ({0},{1},{2});", CompPref.ArrPreferenceData[i].TagId,
                                CompPref.ArrPreferenceData[i].IdValArray[j].FieldId, CompPref.ArrPreferenceData[i].IdValArray[j].Value, FConvert.GetSuffix(iComp)));

                            // The chain below selects per-tag side effects and collects (tag, id)
                            // pairs for ApplyActionForPreferences after commit.
                            if (CompPref.ArrPreferenceData[i].TagId == 0)
                            {
                                //pref table
                                if (CompPref.ArrPreferenceData[i].IdValArray[j].FieldId == 0 || CompPref.ArrPreferenceData[i].IdValArray[j].FieldId == 1)
                                {

                                    // Fields 0 and 1 of tag 0 are always queued for
                                    // ApplyActionForPreferences, whether or not they changed.
                                    objIdValPair.Add(new IdValuePair(CompPref.ArrPreferenceData[i].TagId, CompPref.ArrPreferenceData[i].IdValArray[j].FieldId));
                                    if (CompPref.ArrPreferenceData[i].IdValArray[j].FieldId == 0)
                                    {
                                        // When the stored tag 4 field 18 value is positive,
                                        // Preferencechange is called with the first submitted
                                        // field value.
                                        iPrefVal = GetPrefValue(sSuffix, 4, 18, objDB);
                                        if (iPrefVal > 0)
                                        {
                                            // Reads the value from
                                            // ArrPreferenceData[0].IdValArray[0], so it relies on
                                            // the first category being tag 0 with field 0 at index
                                            // 0.
                                            iCloseSessionRule = CompPref.ArrPreferenceData[0].IdValArray[0].Value;
                                            Preferencechange(iCloseSessionRule, iComp);
                                        }
                                    }

                                }

                                if (CompPref.ArrPreferenceData[i].IdValArray[j].FieldId == 1)
                                {
                                    // Reads ArrPreferenceData[0].IdValArray[1] below, so field 1
                                    // is expected at index 1 of the first category.
                                    iPrefVal = GetPrefValue(sSuffix, 0, 1, objDB);
                                    int iNewVal = CompPref.ArrPreferenceData[0].IdValArray[1].Value;
                                    if (iPrefVal != iNewVal)
                                    {
                                        // Bin and inventory view changes run only when field 1
                                        // actually changes value.
                                        DontMaintainBin(iNewVal, iComp);
                                        CreateDefaultViewsINV(iNewVal, iComp);
                                    }
                                }

                                // This chain is separate from the one above: field 0 also gets the
                                // change check here, and fields 4, 5 and 6 are handled by the else
                                // branches.
                                if (CompPref.ArrPreferenceData[i].IdValArray[j].FieldId == 0)
                                {
                                    iPrefVal = GetPrefValue(sSuffix, 0, 0, objDB);
                                    iAccTypeID = CompPref.ArrPreferenceData[0].IdValArray[0].Value;
                                    if (iPrefVal != iAccTypeID)
                                    {
                                        // When field 0 changes, Preferencechange runs again with
                                        // the new value and the default fixed-asset views are
                                        // recreated.
                                        Preferencechange(iAccTypeID, iComp);
                                        CreateDefaultViewsFA(iAccTypeID, iComp);
                                    }
                                }
                                else if (CompPref.ArrPreferenceData[i].IdValArray[j].FieldId == 4 || CompPref.ArrPreferenceData[i].IdValArray[j].FieldId == 5)
                                    objIdValPair.Add(new IdValuePair(CompPref.ArrPreferenceData[i].TagId, CompPref.ArrPreferenceData[i].IdValArray[j].FieldId));
                                else if (CompPref.ArrPreferenceData[i].IdValArray[j].FieldId == 6)
                                {
                                    iPrefVal = GetPrefValue(sSuffix, 0, 6, objDB);
                                    // Field 6 is queued only when its value changes.
                                    if (CompPref.ArrPreferenceData[i].IdValArray[j].Value != iPrefVal)
                                        objIdValPair.Add(new IdValuePair(CompPref.ArrPreferenceData[i].TagId, CompPref.ArrPreferenceData[i].IdValArray[j].FieldId));
                                }
                            }
                            else if (CompPref.ArrPreferenceData[i].TagId == 7)//customer
                            {
                                // For tag 7 only field 19 set to 1 is queued; any other value or
                                // field is ignored.
                                if (CompPref.ArrPreferenceData[i].IdValArray[j].FieldId == 19)
                                    if (CompPref.ArrPreferenceData[i].IdValArray[j].Value == 1)
                                        objIdValPair.Add(new IdValuePair(CompPref.ArrPreferenceData[i].TagId, CompPref.ArrPreferenceData[i].IdValArray[j].FieldId));
                            }
                            else if (CompPref.ArrPreferenceData[i].TagId == 1)//supplier
                            {
                                // For tag 1 only field 29 set to 1 is queued.
                                if (CompPref.ArrPreferenceData[i].IdValArray[j].FieldId == 29)
                                    if (CompPref.ArrPreferenceData[i].IdValArray[j].Value == 1)
                                        objIdValPair.Add(new IdValuePair(CompPref.ArrPreferenceData[i].TagId, CompPref.ArrPreferenceData[i].IdValArray[j].FieldId));
                            }
                            else if (CompPref.ArrPreferenceData[i].TagId == 4)//Account Setup
                            {
                                if (CompPref.ArrPreferenceData[i].IdValArray[j].FieldId == 18)
                                {
                                    // Turning field 18 on with a positive first tag 0 value
                                    // triggers Preferencechange with that value.
                                    if (CompPref.ArrPreferenceData[i].IdValArray[j].Value == 1)
                                    {
                                        iCloseSessionRule = CompPref.ArrPreferenceData[0].IdValArray[0].Value;
                                        if (iCloseSessionRule > 0)
                                        {
                                            Preferencechange(iCloseSessionRule, iComp);
                                        }
                                    }
                                }
                                if (CompPref.ArrPreferenceData[i].IdValArray[j].FieldId == 8)
                                {
                                    // Re-reads the stored field 8 value; on a change the caption
                                    // of menu 532 in language 0 is rewritten, selecting the income
                                    // caption when the new value is 1 and the profit caption
                                    // otherwise.
                                    iPrefVal = GetPrefValue(sSuffix, 4, 8, objDB);
                                    int iProfitandloss = CompPref.ArrPreferenceData[i].IdValArray[j].Value;
                                    if (iProfitandloss != iPrefVal)
                                    {
                                        sSql = string.Format("UPDATE cCore_MenuLanguages SET sCaption = '{0}' WHERE iMenuId = 532 AND iLanguageId = 0", iProfitandloss == 1 ? "Income and Expeneses statement" : "_Profit and Loss");
                                        objCmd = objDB.GetSqlStringCommand(sSql);
                                        // Runs inside the transaction, so the caption update is
                                        // undone on rollback.
                                        objDB.ExecuteNonQuery(objCmd, objTran);
                                    }
                                }
                                //when Ledger access rules
                                if (CompPref.ArrPreferenceData[i].IdValArray[j].FieldId == 36)
                                {
                                    // iPrefVal here is still the stored field 36 value read at the
                                    // top of the loop, so this runs only when the field goes from
                                    // any other value to 1.
                                    if (CompPref.ArrPreferenceData[i].IdValArray[j].Value == 1 && iPrefVal != 1)
                                    {
                                        iCloseSessionRule = CompPref.ArrPreferenceData[0].IdValArray[0].Value;

                                        string sOutMsg = "";
                                        // Defines a "sPortalEmail" text field of size 256 on
                                        // master type 1 with an email pattern check, created
                                        // through MasterCustomization.CreateExtraField.
                                        MasterCustomization objMasterCustomization = new MasterCustomization();
                                        ExtraField objExtraField = new ExtraField();
                                        objExtraField.MasterTypeId = 1;
                                        objExtraField.FieldCaption = "Portal Email";
                                        objExtraField.FieldName = "sPortalEmail";
                                        objExtraField.TabCaption = "Details";
                                        objExtraField.RegularExpression = "[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:" +
                                                         "[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?";
                                        objExtraField.ErrorMessage = "Enter proper Email Address";
                                        objExtraField.DataTypeId = 0;
                                        objExtraField.MaxSize = 256;
                                        objExtraField.DisplayControlId = 0;
                                        objMasterCustomization.CreateExtraField(objExtraField, ref sOutMsg, iComp);

                                        //LedgerAccess rule
                                        sSql = string.Format(@"declare @iFieldId int
                                            select @iFieldId = iFieldId from cCore_MasterFields where sFieldName = 'sPortalEmail'
                                            declare @iRowCount int
                                            declare @iLoop int = 1
                                            declare @Table table(iId int identity(1, 1), iRuleConditionId int, iRuleId int)
                                            insert into @Table
                                            select iRuleConditionId, iRuleId from cCore_RulesConditions  where iRuleId = (select iRuleId from cCore_Rules where sRuleName = 'Account Type Rule')
                                            set @iRowCount =@@ROWCOUNT
                                            while @iRowCount >= @iLoop
                                            begin

                                            declare @iRuleConditionId int
                                            select @iRuleConditionId = iRuleConditionId from @Table where iId = @iLoop
                                            declare @iFormatld int
                                            declare @iIFElseld bit = 1
                                            if @iLoop = 1

                                                set @iIFElseld = 0
                                            select @iFormatld = MAX(iRuleCondFormatId) + 1 from cCore_RuleConditionalFormating
                                                insert into cCore_RuleConditionalFormating (
                                                 iRuleCondFormatId, iRuleConditionId, iFieldId, bHidden
                                                , bEnable, bSpelcheck, iValueType, iLinkId
                                                , sValue, sCaption, sToolTip, sBannerText,
                                                sRegularExpression, sErrorMessage, bMandatory, iCharacterCasing,
                                                iTextAlign, sBackColor, bHiddenGroup, bDisableGroup)
                                                values(@iFormatld, @iRuleConditionId, @iFieldId, @iIFElseld,
                                                1, 0, 0, 0,
                                                '', '', '', '',
                                                '', '', 0, 0,
                                                0, '', 0, 0)


                                            set @iLoop = @iLoop + 1
                                            end");
                                        // The batch needs the sPortalEmail field to exist when it
                                        // runs, which is why it follows the field creation.
                                        objCmd = objDB.GetSqlStringCommand(sSql);
                                        objDB.ExecuteNonQuery(objCmd, objTran);
                                    }
                                }
                            }
                            else if (CompPref.ArrPreferenceData[i].TagId == 3) // SO preferences
                            {
                                // For tag 3, fields 0 and 3 queue a pair carrying the submitted
                                // value rather than the field id; a value of 2 queues (3, 2),
                                // while 0 or 1 queues nothing.
                                if (CompPref.ArrPreferenceData[i].IdValArray[j].FieldId == 0 || CompPref.ArrPreferenceData[i].IdValArray[j].FieldId == 3)
                                {
                                    if (CompPref.ArrPreferenceData[i].IdValArray[j].Value > 1)
                                        objIdValPair.Add(new IdValuePair(CompPref.ArrPreferenceData[i].TagId, CompPref.ArrPreferenceData[i].IdValArray[j].Value));
                                }
                                else if (CompPref.ArrPreferenceData[i].IdValArray[j].FieldId == 23)
                                {
                                    // Fields 23 and 27 are queued with their field id whenever
                                    // their value is positive.
                                    if (CompPref.ArrPreferenceData[i].IdValArray[j].Value > 0)
                                        objIdValPair.Add(new IdValuePair(CompPref.ArrPreferenceData[i].TagId, 23));
                                }
                                else if (CompPref.ArrPreferenceData[i].IdValArray[j].FieldId == 27)
                                    if (CompPref.ArrPreferenceData[i].IdValArray[j].Value > 0)
                                        objIdValPair.Add(new IdValuePair(CompPref.ArrPreferenceData[i].TagId, 27));
                            }
                            else if (CompPref.ArrPreferenceData[i].TagId == 22) // AP preferences
                            {
                                // These comparisons use iPrefVal from the top of the loop, so each
                                // of fields 18, 2 and 3 is queued only when its value changed.
                                if (CompPref.ArrPreferenceData[i].IdValArray[j].FieldId == 18 && CompPref.ArrPreferenceData[i].IdValArray[j].Value != iPrefVal)
                                    objIdValPair.Add(new IdValuePair(CompPref.ArrPreferenceData[i].TagId, CompPref.ArrPreferenceData[i].IdValArray[j].FieldId));
                                if (CompPref.ArrPreferenceData[i].IdValArray[j].FieldId == 2 && CompPref.ArrPreferenceData[i].IdValArray[j].Value != iPrefVal)
                                    objIdValPair.Add(new IdValuePair(CompPref.ArrPreferenceData[i].TagId, CompPref.ArrPreferenceData[i].IdValArray[j].FieldId));
                                if (CompPref.ArrPreferenceData[i].IdValArray[j].FieldId == 3 && CompPref.ArrPreferenceData[i].IdValArray[j].Value != iPrefVal)
                                {
                                    objIdValPair.Add(new IdValuePair(CompPref.ArrPreferenceData[i].TagId, CompPref.ArrPreferenceData[i].IdValArray[j].FieldId));
                                }
                            }
                            //FP and U Rules preferences
                            else if (CompPref.ArrPreferenceData[i].TagId == 5)
                            {
                                // A tag 5 field 5 value is passed straight to UpdateFATAG, changed
                                // or not.
                                if (CompPref.ArrPreferenceData[i].IdValArray[j].FieldId == 5)
                                {
                                    UpdateFATAG(CompPref.ArrPreferenceData[i].IdValArray[j].Value, iComp);
                                }
                            }

                            else if (CompPref.ArrPreferenceData[i].TagId == 25)  //VAT
                            {
                                // Any positive field 16 value triggers UpdateVATMultipleEntity,
                                // even if it is unchanged.
                                if (CompPref.ArrPreferenceData[i].IdValArray[j].FieldId == 16 && CompPref.ArrPreferenceData[i].IdValArray[j].Value > 0)
                                    UpdateVATMultipleEntity(iComp);
                            }

                            else if (CompPref.ArrPreferenceData[i].TagId == 11)  //General Preference
                            {
                                // Only print layout values above 2 trigger PrintLayoutTagchange;
                                // the inner positive check is therefore always met.
                                if (CompPref.ArrPreferenceData[i].IdValArray[j].FieldId == 29 && CompPref.ArrPreferenceData[i].IdValArray[j].Value > 2)
                                {
                                    int iPrintLayout = CompPref.ArrPreferenceData[i].IdValArray[j].Value;
                                    if (iPrintLayout > 0)
                                        PrintLayoutTagchange(iPrintLayout, iComp);
                                }
                            }

                            else if (CompPref.ArrPreferenceData[i].TagId == 20)  // Item
                            {
                                // A positive field 16 value is queued whether or not it changed.
                                if (CompPref.ArrPreferenceData[i].IdValArray[j].FieldId == 16 && CompPref.ArrPreferenceData[i].IdValArray[j].Value > 0)  //BOM
                                {
                                    objIdValPair.Add(new IdValuePair(CompPref.ArrPreferenceData[i].TagId, CompPref.ArrPreferenceData[i].IdValArray[j].FieldId));
                                }
                            }

                            else if (CompPref.ArrPreferenceData[i].TagId == 10) // AR preferences
                            {
                                // Fields 1 to 4 are each queued when positive.
                                if ((CompPref.ArrPreferenceData[i].IdValArray[j].FieldId == 1 || CompPref.ArrPreferenceData[i].IdValArray[j].FieldId == 2 || CompPref.ArrPreferenceData[i].IdValArray[j].FieldId == 3 || CompPref.ArrPreferenceData[i].IdValArray[j].FieldId == 4) && CompPref.ArrPreferenceData[i].IdValArray[j].Value > 0)
                                    objIdValPair.Add(new IdValuePair(CompPref.ArrPreferenceData[i].TagId, CompPref.ArrPreferenceData[i].IdValArray[j].FieldId));
                            }
                            else if (CompPref.ArrPreferenceData[i].TagId == 35) //WMS
                            {
                                if (CompPref.ArrPreferenceData[i].IdValArray[j].FieldId == 37) //WMS Skid Nomenclature
                                {
                                    // The skid nomenclature value is passed to
                                    // UpdateWMSSkidNomenclature on every save that includes field
                                    // 37.
                                    UpdateWMSSkidNomenclature(iComp,CompPref.ArrPreferenceData[i].IdValArray[j].Value,objDB);
                                }
                            }
                            //Item Preferences
                            else if(CompPref.ArrPreferenceData[i].TagId == 21)
                            {
                                // For field 5 the pair carries the new value, and only a positive
                                // value that differs from the stored one is queued.
                                if (CompPref.ArrPreferenceData[i].IdValArray[j].FieldId == 5 && CompPref.ArrPreferenceData[i].IdValArray[j].Value > 0 && CompPref.ArrPreferenceData[i].IdValArray[j].Value != iPrefVal)
                                    objIdValPair.Add(new IdValuePair(CompPref.ArrPreferenceData[i].TagId, CompPref.ArrPreferenceData[i].IdValArray[j].Value));

                                //Updating item master of QCExcempt field when QCProductFormula field is enabled bcoz values are same for both fields but in controller condition is placed to read from different fields in formula
                                if (CompPref.ArrPreferenceData[i].IdValArray[j].FieldId == 7 && CompPref.ArrPreferenceData[i].IdValArray[j].Value == 1 && iPrefVal == 0)
                                {
                                    string sMessage = "";
                                    new MasterCustomization().UpdateItemMasterOnPrefChangeQC(ref sMessage, iComp);
                                }
                            }
                        }
                    }
                    if (CompPref.ArrPreferenceData[i].IdTextArray != null)
                    {
                        for (int j = 0; j < CompPref.ArrPreferenceData[i].IdTextArray.Length; j++)
                        {
                            // Text fields follow the same pattern as numeric ones: read the stored
                            // text, audit on difference, then queue a fresh insert.
                            string prefTextVal = GetPrefValueAsText(sSuffix, CompPref.ArrPreferenceData[i].TagId, CompPref.ArrPreferenceData[i].IdTextArray[j].FieldId, objDB);

                            //Audit Log------
                            if (!string.Equals(prefTextVal,CompPref.ArrPreferenceData[i].IdTextArray[j].Text))
                            {
                                // The false flag marks a text entry; the old text is what gets
                                // recorded.
                                string sAudit = SavePreferencefAuditLog(iLogId, CompPref.ArrPreferenceData[i].TagId, CompPref.ArrPreferenceData[i].IdTextArray[j].FieldId,
                                    prefTextVal, sSuffix, false);
                                if (!string.IsNullOrEmpty(sAudit))
                                    sbAudit.Append(sAudit);
                            }
                            //------


                            sbText.Append(string.Format("INSERT INTO cCore_PreferenceText{3} VALUES ({0},{1},N'{2}');", CompPref.ArrPreferenceData[i].TagId,
                                CompPref.ArrPreferenceData[i].IdTextArray[j].FieldId, EscapeSqlText(CompPref.ArrPreferenceData[i].IdTextArray[j].Text), FConvert.GetSuffix(iComp)));
                        }
                    }
                }
                // Called before the external module rows below are rebuilt, with the full
                // submitted array including entries flagged for deletion.
                CreateExternalModuleMenu(CompPref.ArrExternalModules, iComp);

                // The stored tag 4 field 18 value decides whether changes to the first two tag 0
                // fields are pushed into vouchers by UpdateMasterInVoucher.
                int iCloseSessionAuto = GetPrefValue(sSuffix, 4, 18, objDB);
                // The guards avoid index errors when there are no categories or the first one has
                // fewer than one or two numeric fields.
                if (CompPref.ArrPreferenceData.Length > 0 && CompPref.ArrPreferenceData[0].IdValArray != null && CompPref.ArrPreferenceData[0].IdValArray.Length > 0)
                {
                    int iNewVal = CompPref.ArrPreferenceData[0].IdValArray[0].Value;
                    // Still reads the old value, because the category rows are not deleted until
                    // after this point.
                    int iOldVal = GetPrefValue(sSuffix, 0, 0, objDB);
                    // Field 0 passes true and field 1 passes false as the third argument; both
                    // need a real change and the field 18 value equal to 1.
                    if (iNewVal != iOldVal && iCloseSessionAuto == 1)
                        UpdateMasterInVoucher(iNewVal, iOldVal, true, iComp);
                }

                if (CompPref.ArrPreferenceData.Length > 0 && CompPref.ArrPreferenceData[0].IdValArray != null && CompPref.ArrPreferenceData[0].IdValArray.Length > 1)
                {
                    int iNewVal = CompPref.ArrPreferenceData[0].IdValArray[1].Value;
                    int iOldVal = GetPrefValue(sSuffix, 0, 1, objDB);
                    if (iNewVal != iOldVal && iCloseSessionAuto == 1)
                        UpdateMasterInVoucher(iNewVal, iOldVal, false, iComp);
                }

                #region Delete External Menu
                // All external module rows with link type 4 are removed inside the transaction and
                // re-inserted from the request, so entries left out of the request are dropped.
                sSql = string.Format("DELETE FROM cCore_ExternalModule WHERE iLinkType = 4");
                objCmd = objDB.GetSqlStringCommand(sSql);
                objDB.ExecuteNonQuery(objCmd, objTran);
                #endregion

                #region Insert External Menu

                if (CompPref.ArrExternalModules != null && CompPref.ArrExternalModules.Length != 0)
                {
                    for (int i = 0; i < CompPref.ArrExternalModules.Length; i++)
                    {
                        // Null entries and entries marked ToBeDeleted are skipped but still use up
                        // an index.
                        if (CompPref.ArrExternalModules[i] != null)
                            if (!CompPref.ArrExternalModules[i].ToBeDeleted)
                                sbExtralMenu.Append(string.Format
                                    (" INSERT INTO cCore_ExternalModule" +
                                    " ( iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName,iCallingOrder,iLinkType,iLinkTypeId,iMenuId)" +
                                    " VALUES ({0},N'{1}',{2},'{3}','{4}','{5}',{6},{7},{8},{9} );",
                                    CompPref.ArrExternalModules[i].OnEvent,
                                    EscapeSqlText(CompPref.ArrExternalModules[i].ButtonCaption),
                                    CompPref.ArrExternalModules[i].ModuleType,
                                    EscapeSqlText(CompPref.ArrExternalModules[i].ModuleName),
                                    EscapeSqlText(CompPref.ArrExternalModules[i].ClassName),
                                    EscapeSqlText(CompPref.ArrExternalModules[i].FunctionName),
                                    i + 1,
                                    4,//Preferences
                                    CompPref.ArrExternalModules[i].MenuGroupId,
                                    CompPref.ArrExternalModules[i].MenuId,
                                    FConvert.GetSuffix(iComp)));
                    }
                }

                #endregion

                // With no categories submitted there is nothing to replace, so the method returns
                // here, before the category deletes and the commit.
                if (sTags.Length == 0)
                {
                    return ReturnStatus.Successfull;
                }

                // Clears every numeric and text row of the submitted categories; any field of
                // those categories not present in the request is gone after the reinserts below.
                sSql = string.Format("DELETE FROM cCore_PreferenceVal{1} WHERE iCategory in ({0})", sTags, FConvert.GetSuffix(iComp));
                objCmd = objDB.GetSqlStringCommand(sSql);
                objDB.ExecuteNonQuery(objCmd, objTran);

                sSql = string.Format("DELETE FROM cCore_PreferenceText{1} WHERE iCategory in ({0}) ", sTags, FConvert.GetSuffix(iComp));
                objCmd = objDB.GetSqlStringCommand(sSql);
                objDB.ExecuteNonQuery(objCmd, objTran);

                // The batches run in a fixed order: numeric values, texts, external modules, then
                // audit details, all on objTran.
                if (sbVal.Length > 0)
                {
                    objCmd = objDB.GetSqlStringCommand(sbVal.ToString());
                    objDB.ExecuteNonQuery(objCmd, objTran);
                }
                if(sbText.Length > 0)
                {
                    objCmd = objDB.GetSqlStringCommand(sbText.ToString());
                    objDB.ExecuteNonQuery(objCmd, objTran);
                }
                if (sbExtralMenu.Length > 0)
                {
                    objCmd = objDB.GetSqlStringCommand(sbExtralMenu.ToString());
                    objDB.ExecuteNonQuery(objCmd, objTran);
                }
                if (sbAudit.Length > 0)
                {
                    objCmd = objDB.GetSqlStringCommand(sbAudit.ToString());
                    objDB.ExecuteNonQuery(objCmd, objTran);
                }
                // Commit makes the deletes and inserts visible together; any failure before this
                // point rolls all of them back.
                objTran.Commit();
                // Runs after commit and outside the transaction, using the pairs collected in the
                // loop; an exception here still reaches the catch and returns Unsuccessfull
                // although the data is already saved.
                ApplyActionForPreferences(objIdValPair.ToArray(), CompPref, iComp);
                return ReturnStatus.Successfull;
            }
            catch (Exception Ex)
            {
                // The Connection check skips Rollback when the transaction no longer has a
                // connection, as SqlClient reports after a commit.
                if (objTran != null && objTran.Connection != null)
                    objTran.Rollback();
                // Only the exception message is written to PrefLog.txt; the caller sees just
                // Unsuccessfull.
                FConvert.LogFile("PrefLog.txt", Ex.Message);
                return ReturnStatus.Unsuccessfull;
            }
            finally
            {
                // Closes the connection on every path, including the early return.
                if (objCon != null && objCon.State == ConnectionState.Open)
                    objCon.Close();
            }
        }

        /// <summary>
        /// Doubles each single quote so values can sit inside quoted SQL literals; "O'Neil" becomes
        /// "O''Neil", and null stays null.
        /// </summary>
        private static string EscapeSqlText(string sValue)
        {
            return sValue == null ? null : sValue.Replace("'", "''");
        }

        #region //Audit Log(Preferences)

        /// <summary>
        /// Returns the numeric preference audit history as rows of category name, field name, value
        /// text, date, time and user, newest first within each category; iCategoryId -1 returns all
        /// categories.
        /// </summary>
        public List<string[]> LoadPreferenceAuditLog(int iCategoryId,int iCompId)
        {
            string sSql = null;
            DbCommand objCmd = null;
            IDataReader objReader = null;
            List<string[]> arrValues = new List<string[]>();
            string sFancyName = FConvert.GetSuffix(iCompId);
            try
            {
                Database objDB = DatabaseWrapper.GetDatabase(iCompId);
                // Joins the audit header with its value details, then through the session log to
                // the user; ISNULL falls back to the login name when the user name is null.
                sSql = string.Format(@"SELECT iCategory, iFieldId, iValue, cCore_PrefAuditLog{0}.iModifiedDate, cCore_PrefAuditLog{0}.iModifiedTime, ISNULL(mSec_Users.sUserName, mSec_Users.sLoginName)[sUserName]
                FROM cCore_PrefAuditLog{0} 
                JOIN cCore_PrefAuditLogDetailsValue{0}  on cCore_PrefAuditLog{0}.iLogId = cCore_PrefAuditLogDetailsValue{0} .iLogId
                JOIN tSec_UserLog ON tSec_UserLog.iSessionId = cCore_PrefAuditLog{0}.iSessionId
                JOIN mSec_Users ON mSec_Users.iUserId = tSec_UserLog.iUserId", sFancyName);
                // Any value of 0 or more filters to one category; negative values return every
                // category.
                if (iCategoryId > -1)
                    sSql += string.Format(" WHERE iCategory = {0}", iCategoryId);
                sSql += string.Format(" ORDER BY iCategory, cCore_PrefAuditLog{0}.iModifiedDate DESC, cCore_PrefAuditLog{0}.iModifiedTime DESC",sFancyName);
                objCmd = objDB.GetSqlStringCommand(sSql);
                objReader = objDB.ExecuteReader(objCmd);
                while (objReader.Read())
                {
                    string[] arr = new string[6];
                    // The stored category number is cast to PreferenceCategories so its enum name
                    // can be shown and used to resolve the field and value captions.
                    PreferenceCategories category = (PreferenceCategories)Convert.ToInt32(objReader["iCategory"]);
                    arr[0] = category.ToString();
                    arr[1] = GetFieldName(category, Convert.ToInt32(objReader["iFieldId"]));
                    arr[2] = GetFieldValue(category, Convert.ToInt32(objReader["iValue"]));
                    // Dates are stored as integers and converted back through Date.IntToDate
                    // before formatting.
                    arr[3] = FConvert.ToDateString(new Date().IntToDate(Convert.ToInt32(objReader["iModifiedDate"])));
                    arr[4] = ((Time)Convert.ToInt32(objReader["iModifiedTime"])).ToString();
                    arr[5] = Convert.ToString(objReader["sUserName"]);
                    arrValues.Add(arr);
                }
                objReader.Close();
            }
            catch (Exception Ex)
            {
                // Errors are stored in m_sError rather than thrown, so the caller gets whatever
                // rows were read before the failure, possibly none.
                m_sError = Ex.Message;
            }
            return arrValues;
        }
        #endregion
        #region //Audit Log(Setting)

        /// <summary>
        /// Returns the settings audit history for one voucher type as six-string rows, newest first
        /// within each category; iCategoryId -1 includes all categories.
        /// </summary>
        public List<string[]> LoadSettingAuditLog(int iVoucherType, int iCategoryId, int iCompId)
        {
            string sSql = null;
            DbCommand objCmd = null;
            IDataReader objReader = null;
            List<string[]> arrValues = new List<string[]>();
            string sFancyName = FConvert.GetSuffix(iCompId);
            try
            {
                Database objDB = DatabaseWrapper.GetDatabase(iCompId);

                // The voucher type filter is always applied, so the category filter below is
                // appended with AND.
                sSql = string.Format(@"SELECT iCategoryId, sValue, iActionType, cCore_SettingAuditLog{0}.iModifiedDate,
                cCore_SettingAuditLog{0}.iModifiedTime,ISNULL(mSec_Users.sUserName, mSec_Users.sLoginName)[sUserName] 
                FROM cCore_SettingAuditLog{0}
                JOIN cCore_SettingAuditLogDetails{0} ON cCore_SettingAuditLog{0}.iAuditId = cCore_SettingAuditLogDetails{0}.iAuditId
                JOIN tSec_UserLog ON tSec_UserLog.iSessionId = cCore_SettingAuditLog{0}.iSessionId
                JOIN mSec_Users ON mSec_Users.iUserId = tSec_UserLog.iUserId WHERE iVoucherType = {1}", sFancyName, iVoucherType);
                if (iCategoryId > -1)
                    sSql += string.Format(" AND iCategoryId = {0}", iCategoryId);
                sSql += string.Format(" ORDER BY iCategoryId, cCore_SettingAuditLog{0}.iModifiedDate DESC, cCore_SettingAuditLog{0}.iModifiedTime DESC", sFancyName);
                objCmd = objDB.GetSqlStringCommand(sSql);
                objReader = objDB.ExecuteReader(objCmd);
                while (objReader.Read())
                {
                    string[] arr = new string[6];
                    // The category number is shown by its VWTabCategory enum name and the action
                    // type by its ActionType name after narrowing to a byte.
                    arr[0] = ((VWTabCategory)Convert.ToInt32(objReader["iCategoryId"])).ToString();
                    arr[1] = Convert.ToString(objReader["sValue"]);
                    arr[2] = ((ActionType)Convert.ToByte(Convert.ToInt32(objReader["iActionType"]))).ToString();
                    // Unlike the preference log, the date here is formatted with the date object's
                    // own ToString rather than FConvert.ToDateString.
                    arr[3] = new Date().IntToDate(Convert.ToInt32(objReader["iModifiedDate"])).ToString();
                    arr[4] = ((Time)Convert.ToInt32(objReader["iModifiedTime"])).ToString();
                    arr[5] = Convert.ToString(objReader["sUserName"]);
                    arrValues.Add(arr);
                }
                objReader.Close();
            }
            catch (Exception Ex)
            {
                // Same error handling as the preference loader: the message goes to m_sError and
                // the partial list is returned.
                m_sError = Ex.Message;
            }
            return arrValues;
        }
        #endregion
    }
}
