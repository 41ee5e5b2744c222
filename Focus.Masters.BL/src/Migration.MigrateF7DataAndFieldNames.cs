/*
 * Moves a Focus7 company's data into a Focus8 company, step by step, over two database
 * connections: m_F7db for the source and m_F8db for the target. MigrateF7Data opens both
 * connections and prepares helper tables, a SQL function and field sizes. It then normalises the
 * master names, creates masters and their extra fields, and migrates other tables, settings,
 * links, authorization and finally transactions. Error text from the steps that report errors is
 * collected into one string for the caller. GetChangeFieldNames, CreateGetF7FieldName and
 * CorrectFieldSize also work directly against the Focus7 database's custflds table.
 */
namespace Focus.Masters.BL
{
    #region NameSpaceRegion

    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Reflection;

    using System.Linq;

    using Focus.Common.BL;
    using Masters.DataStructs;
    using Focus.Common.DataStructs;
    using Microsoft.Practices.EnterpriseLibrary.Data;

    using FocusTransactions = Focus.Transactions;
    using FocusTransSettings = Focus.TranSettings;
    using Focus.DatabaseFactory;
    using System.Data.SqlTypes;

    #endregion

    public partial class Migration
    {
        // Migrate F7 Data To Focus8 Using Step Wize
        public void MigrateF7Data(MigrationCompanyList Companies, string sPath, int iCompanyId, ref string strErrorMessage)
        {
            // Any exception thrown by any step below ends the whole run at the catch, and the
            // steps after it are skipped.
            try
            {
                // m_sPath is later joined directly to file names such as "UserDetails.xml", so
                // sPath must already end with a path separator.
                m_sPath = sPath;
                m_iYearId = FConvert.GetYearId(iCompanyId);
                // The calendar type is kept in a field for the steps that run later.
                m_objCalType = Companies.CalType;
                //TO Use Focus8 Database settings
                CreateF8DbConnection(iCompanyId);
                //To Use Focus7 AND Focus8 Databse settings
                CreateF7DbConnection(Companies.CompanyCode);

                // Built with the m_iCompanyId field, not the iCompanyId parameter, and only after
                // both connections are set up.
                objMasterGeneration = new MasterGeneration(m_iCompanyId);
                // The Focus8 accounting date is written back into Companies and is passed to
                // MigrateBudgetDetails further down.
                Companies.AccountingDate = GeF8AccountingDate();
                GeF7AccountingDate();
                // Setup steps that run before any master is created. Each one that takes
                // strErrorMessage may add text to it, and that text is carried into strStepErrors
                // later on.
                CreateCurrencyMapTable();
                CreateTagsMappingTable();
                AlterMasterDeff();
                CreateAttributeTables();
                // CorrectFieldSize only logs its own failures, so a failure there does not show up
                // in strErrorMessage.
                CorrectFieldSize();
                CorrectInvalidData(ref strErrorMessage);
                // The GetF7FieldName SQL function is rebuilt on the Focus7 database here, before
                // CreateF7Masters runs.
                CreateGetF7FieldName(ref strErrorMessage);
                InsertCurrencyIntoTempTable(Companies.Currencies, ref strErrorMessage);
                // Renames some Focus7 master names to the names used on the Focus8 side, then
                // passes every name through ValidateFieldName. The result is written back into
                // Companies.MasterName, so later reads of that array see the new names.
                for (int i = 0; i < Companies.MasterName.Length; i++)
                {
                    // Empty names skip the renaming but still go through ValidateFieldName below.
                    if (Companies.MasterName[i].Name != string.Empty)
                    {
                        // The comparisons are exact and case sensitive. For example, "Payment
                        // Terms" and "PaymentTerms" both become "PaymentTerms1", while "payment
                        // terms" is left as it is.
                        if (Companies.MasterName[i].Name == "Employees")
                        {
                            Companies.MasterName[i].Name = "Employee";
                        }
                        else if((Companies.MasterName[i].Name == "Fixed Assets") || (Companies.MasterName[i].Name == "Fixed Assetss"))
                        {
                            Companies.MasterName[i].Name = "Fixed Asset";
                        }
                        else if (Companies.MasterName[i].Name == "Company")
                        {
                            Companies.MasterName[i].Name = "Comp";
                        }
                        else if (Companies.MasterName[i].Name == "PaymentTerms")
                        {
                            Companies.MasterName[i].Name = "PaymentTerms1";
                        }
                        else if (Companies.MasterName[i].Name == "Payment Terms")
                        {
                            Companies.MasterName[i].Name = "PaymentTerms1";
                        }
                        else if (Companies.MasterName[i].Name == "ReminderTerms")
                        {
                            Companies.MasterName[i].Name = "ReminderTerms1";
                        }
                        else if (Companies.MasterName[i].Name == "Reminder Terms")
                        {
                            Companies.MasterName[i].Name = "ReminderTerms1";
                        }
                        else if (Companies.MasterName[i].Name == "FinanceTerms")
                        {
                            Companies.MasterName[i].Name = "FinanceTerms1";
                        }
                        else if (Companies.MasterName[i].Name == "Finance Terms")
                        {
                            Companies.MasterName[i].Name = "FinanceTerms1";
                        }
                    }

                    // Runs for every entry, including the ones renamed just above.
                    Companies.MasterName[i].Name = ValidateFieldName(Companies.MasterName[i].Name);
                }

                m_iDefaultLanguage = Companies.DefaultLang;
                m_iAlternateLanguage = Companies.AlternateLang;

                // Three parallel arrays that follow the order of Companies.MasterName, so a
                // position in one matches the same position in the others and in
                // Companies.MasterName. The loop over iCount below relies on this.
                m_arrMasterNames = (from p in Companies.MasterName
                                    select p.Name).ToArray();

                m_arrMasterCaptions = (from p in Companies.MasterName
                                       select p.Name).ToArray();

                // Each alias is the master's Tag turned into text.
                m_arrMasterAlias = (from p in Companies.MasterName
                                    select p.Tag.ToString()).ToArray();

                //Create Masters.
                CreateF7Masters(iCompanyId, ref strErrorMessage);
                //Handling Junk Data;
                UpdateJunkDataForRealValues();
                UpdateJunkDataForNumericValues();

                //Update Foreign Key

                CorrectForeignKeyData(ref strErrorMessage);

                // The triggers are dropped before the extra-field tables are created and filled
                // below.
                DropTriggers();

                //Create's Extra fields table for master, which is not created while inserting data in master table.
                for (int iCount = 0; iCount < m_arrMasterNames.Length; iCount++)
                {
                    // Positions whose name is empty are skipped. Each non-empty name is looked up
                    // in dicMasterNames using the validated name kept in m_arrMasterNames.
                    if (m_arrMasterNames[iCount] != string.Empty)
                    {
                        if (bWriteLog)
                            FConvert.LogFile("MigrationLog.txt",
                              string.Format("Method : {1} Import Import OtherTable Data Starts at {0} for Master {2}", DateTime.Now,
                              "CreateExtraFields", m_arrMasterNames[iCount]));
                        // The same index iCount is passed to GetF7TableName, so the Focus7 table
                        // and the master name come from the same position.
                        CreateExtraFields(GetF7TableName(iCount, 1), iCount, dicMasterNames[m_arrMasterNames[iCount]], ref strErrorMessage);
                        ImportExtraFieldsData(dicMasterNames[m_arrMasterNames[iCount]], ref strErrorMessage);
                    }
                }

                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt",
                            string.Format("Method : {1} Import Import OtherTable Data Starts at {0}", DateTime.Now, "ImportOtherTableData"));

                // strErrorMessage is cleared before each step so that the "Ends" log entry
                // reflects only that step. The errors of the steps so far are kept in strStepErrors
                // and handed back with the last step's error at the end.
                string strStepErrors = strErrorMessage;
                // From here on, each reporting step follows the same pattern. The previous step's
                // text is added to strStepErrors, strErrorMessage is cleared, the step runs, and
                // its "Ends" log line is written only if the step left strErrorMessage empty.
                strErrorMessage = "";
                ImportOtherTableData(ref strErrorMessage);
                if (strErrorMessage.Length == 0)
                {
                    if (bWriteLog)
                        FConvert.LogFile("MigrationLog.txt",
                            string.Format("Method : {1} Import Import OtherTable Data End at {0}", DateTime.Now, "ImportOtherTableData"));
                }


                
                //Update PriceBook
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt",
                            string.Format("Method : {1} Migrate Price Book Data Starts at {0}", DateTime.Now, "MigratePriceBookData"));

                // MigrateDocuments takes no error argument. It runs between the price book
                // "Starts" log line and the price book step itself.
                MigrateDocuments();
                // This adds the error text left by ImportOtherTableData.
                strStepErrors += strErrorMessage;
                strErrorMessage = "";
                // Price book dates are corrected on the Focus7 side before the price book data is
                // migrated.
                CorrectPriceBookDate(Companies.CompanyCode);
                MigratePriceBookData(ref strErrorMessage);
              
                if (strErrorMessage.Length == 0)
                {
                    if (bWriteLog)
                        FConvert.LogFile("MigrationLog.txt",
                            string.Format("Method : {1} Migrate Price Book Data Ends at {0}", DateTime.Now, "MigratePriceBookData"));
                }

                //Update ExchangeRate using function and proc.
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt",
                            string.Format("Method : {1} Migrate Exchange Rate Data Starts at {0}", DateTime.Now,
                                          "MigrateExchangeRateData"));
                strStepErrors += strErrorMessage;
                strErrorMessage = "";
                MigrateExchangeRateData(ref strErrorMessage);
                if (strErrorMessage.Length == 0)
                {
                    if (bWriteLog)
                        FConvert.LogFile("MigrationLog.txt",
                            string.Format("Method : {1} Migrate Exchange Rate Data Ends at {0}", DateTime.Now, "MigrateExchangeRateData"));
                }

                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt",
                            string.Format("Method : {1} Migrate Exchange Rate from Data Table Starts at {0}", DateTime.Now,
                                          "MigrateExchangeRateFromDataTable"));
                strStepErrors += strErrorMessage;
                strErrorMessage = "";
                MigrateExchangeRateFromDataTable(ref strErrorMessage);
                if (strErrorMessage.Length == 0)
                {
                    if (bWriteLog)
                        FConvert.LogFile("MigrationLog.txt",
                            string.Format("Method : {1} Migrate Exchange Rate from Data Table Ends at {0}", DateTime.Now, "MigrateExchangeRateData"));
                }

                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt",
                            string.Format("Method : {1} Migrate UnitConversion Starts at {0}", DateTime.Now,
                                          "MigrateUnitConversion"));
                strStepErrors += strErrorMessage;
                strErrorMessage = "";
                MigrateUnitConversion(ref strErrorMessage);
                if (strErrorMessage.Length == 0)
                {
                    if (bWriteLog)
                        FConvert.LogFile("MigrationLog.txt",
                            string.Format("Method : {1} Migrate UnitConversion Ends at {0}", DateTime.Now, "MigrateUnitConversion"));
                }

                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt",
                            string.Format("Method : {1} Migrate AssetUsage Data Starts at {0}", DateTime.Now, "MigrateAssetUsageData"));
                strStepErrors += strErrorMessage;
                strErrorMessage = "";
                MigrateAssetUsageData(ref strErrorMessage);
                if (strErrorMessage.Length == 0)
                {
                    if (bWriteLog)
                        FConvert.LogFile("MigrationLog.txt",
                            string.Format("Method : {1} Migrate AssetUsage Data Ends at {0}", DateTime.Now, "MigrateAssetUsageData"));
                }

                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt",
                            string.Format("Method : {1} Migrate Change AssetValue Data Starts at {0}", DateTime.Now,
                                          "MigrateChangeAssetValueData"));
                strStepErrors += strErrorMessage;
                strErrorMessage = "";
                MigrateChangeAssetValueData(ref strErrorMessage);
                if (strErrorMessage.Length == 0)
                {
                    if (bWriteLog)
                        FConvert.LogFile("MigrationLog.txt",
                            string.Format("Method : {1} Migrate Change AssetValue Data Ends at {0}", DateTime.Now, "MigrateChangeAssetValueData"));
                }

                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt",
                            string.Format("Method : {1} Migrate AssetDisposal Data Starts at {0}", DateTime.Now,
                                          "MigrateAssetDisposalData"));
                strStepErrors += strErrorMessage;
                strErrorMessage = "";
                MigrateAssetDisposalData(ref strErrorMessage);
                if (strErrorMessage.Length == 0)
                {
                    if (bWriteLog)
                        FConvert.LogFile("MigrationLog.txt",
                            string.Format("Method : {1} Migrate AssetDisposal Data Ends at {0}", DateTime.Now, "MigrateAssetDisposalData"));
                }

                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt",
                            string.Format("Method : {1} Migrate AssetTransfer Data Starts at {0}", DateTime.Now,
                                          "MigrateAssetTransferData"));
                strStepErrors += strErrorMessage;
                strErrorMessage = "";
                MigrateAssetTransferData(ref strErrorMessage);
                if (strErrorMessage.Length == 0)
                {
                    if (bWriteLog)
                        FConvert.LogFile("MigrationLog.txt",
                            string.Format("Method : {1} Migrate AssetTransfer Data Ends at {0}", DateTime.Now,
                                          "MigrateAssetTransferData"));
                }

                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt",
                            string.Format("Method : {1} Migrate BudgetDetails Starts at {0}", DateTime.Now,
                                          "MigrateBudgetDetails"));
                strStepErrors += strErrorMessage;
                strErrorMessage = "";
                // Receives the Focus8 accounting date stored into Companies at the start, together
                // with the week's first day.
                MigrateBudgetDetails(m_sF7CompanyCode, m_iCompanyId, Companies.AccountingDate, Companies.iDayOfWeek, ref strErrorMessage);
                if (strErrorMessage.Length == 0)
                {
                    if (bWriteLog)
                        FConvert.LogFile("MigrationLog.txt",
                            string.Format("Method : {1} Migrate BudgetDetails Ends at {0}", DateTime.Now,
                                          "MigrateBudgetDetails"));
                }

                //Migrate Security
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt",
                            string.Format("Method : {1} Security Starts at {0}", DateTime.Now,
                                          "SecurityMigration"));
                 // One MigrationBL instance is used for the security, preference and voucher
                 // wizard steps. Their errors come back as return values and are only written to
                 // the log; they are never added to strErrorMessage.
                 Focus.Migration.BL.MigrationBL objSecurityMigration = new Focus.Migration.BL.MigrationBL();
                 // Reads UserDetails.xml from the migration folder given in sPath.
                 string strSecurity = objSecurityMigration.SecurityMigration(m_sPath + "UserDetails.xml", iCompanyId);
                        if (strSecurity != "")
                        {
                            if (bWriteLog)
                                FConvert.LogFile("MigrationLog.txt",
                                    string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now,
                                                  "SecurityMigration", strSecurity.ToString()));
                        }

                //Migrate Settings 
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt",
                            string.Format("Method : {1} Preference Starts at {0}", DateTime.Now,
                                          "PreferenceMigration"));
                
                // Reads SettingToXML.xml from the same folder.
                string strSettings = objSecurityMigration.PreferenceMigration(m_sPath + "SettingToXML.xml", iCompanyId);
                if (strSettings != "")
                {
                    if (bWriteLog)
                        FConvert.LogFile("MigrationLog.txt",
                            string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now,
                                          "PreferenceMigration", strSettings.ToString()));
                }
                

                strStepErrors += strErrorMessage;
                strErrorMessage = "";
                MigrateLCData(ref strErrorMessage);
                // This step logs its error as soon as it finishes. It has no "Ends" line.
                if (strErrorMessage != "")
                {
                    if (bWriteLog)
                        FConvert.LogFile("MigrationLog.txt",
                            string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now,
                                          "MigrateLCData", strErrorMessage.ToString()));
                }

                // strErrorMessage is not cleared between these two calls and the next reset. Text
                // from MigrateLCData and UpdateDefaultCurrency therefore stays together and goes
                // into strStepErrors at the next step.
                UpdateDefaultCurrency(Companies.Currencies, ref strErrorMessage);
                UpdateCOGSSettings(Companies.CompanyCode);
                  
                //Migrate Voucher Wizard and settings
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt",
                            string.Format("Method : {1} VoucherWizard Starts at {0}", DateTime.Now,
                                          "VoucherWizardMigration"));
                // sDefaultValue is widened to nvarchar(2000) for this year's voucher fields before
                // the voucher wizard settings are migrated.
                AlterForDefaultValues(m_iYearId);
                // Passes both the id found from the Focus7 company code and the Focus8 iCompanyId.
                string strVoucherWizard = objSecurityMigration.VoucherWizardMigration(m_arrMasterNames, FConvert.CompanyIdFromCode(Companies.CompanyCode), iCompanyId);
                if (strVoucherWizard != "")
                {
                    if (bWriteLog)
                        FConvert.LogFile("MigrationLog.txt",
                            string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now,
                                          "VoucherWizardMigration", strVoucherWizard.ToString()));
                }

                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt",
                            string.Format("Method : {1} MigrateLink Starts at {0}", DateTime.Now,
                                          "MigrateLinksDefination"));
                strStepErrors += strErrorMessage;
                strErrorMessage = "";
                // Rebuilds m_arrMasterNames from Companies.MasterName. MigrateLinks therefore sees
                // the names as they were after the renaming loop, whatever the steps in between
                // did to the array.
                m_arrMasterNames = (from p in Companies.MasterName
                                    select p.Name).ToArray();
                MigrateLinks(iCompanyId, ref strErrorMessage);
              
                // MigrateLinkMapFields takes no error argument, so the "Ends" check below reflects
                // MigrateLinks only.
                MigrateLinkMapFields(m_iYearId);
                if (strErrorMessage.Length == 0)
                {
                    if (bWriteLog)
                        FConvert.LogFile("MigrationLog.txt",
                            string.Format("Method : {1} MigrateLink Ends at {0}", DateTime.Now,
                                          "MigrateLinksDefination"));
                }

                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt",
                                string.Format("Method : {1} Migrate Authorization Starts at {0}", DateTime.Now,
                                              "MigrateAuthorization"));
                strStepErrors += strErrorMessage;
                // This is the last reset. Text added after it, by MigrateAuthorization and
                // CreateInvTagField, stays in strErrorMessage and is joined to strStepErrors at
                // the end.
                strErrorMessage = "";

                MigrateAuthorization(iCompanyId, Companies.CompanyCode, ref strErrorMessage);
              
                if (strErrorMessage.Length == 0)
                {
                    if (bWriteLog)
                        FConvert.LogFile("MigrationLog.txt",
                            string.Format("Method : {1} Migrate Authorization Starts at {0}", DateTime.Now,
                                          "MigrateAuthorization"));
                }
                
                if (bWriteLog)
                {
                    FConvert.LogFile("MigrationLog.txt",
                            string.Format("Method : {1} Migrate Transaction Data Starts at {0}", DateTime.Now,
                                          "MigrateAuthorization"));

                    FConvert.LogFile("MigrationLog.txt",
                            string.Format("Method : {1} Migrate Transaction Header Table Data Starts at {0}", DateTime.Now,
                                          "MigrateTransactionHeader"));
                }
                // Invalid dates and negative dates are corrected on the Focus7 side before the
                // transaction headers are read.
                CorrectInvalidDates(Companies.CompanyCode);
                CorrectNegetiveDates(Companies.CompanyCode);
                // From here on, the transaction steps take no error argument, so only an exception
                // from one of them reaches the caller, through the catch.
                MigrateTransactionHeader(m_iYearId, Companies.CompanyCode);
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt",
                            string.Format("Method : {1} Migrate Correct Transaction Ids Starts at {0}", DateTime.Now,
                                          "MigrateTransactionHeader"));

                // Amounts and transaction ids are corrected after the headers have been migrated
                // and before the transaction data table is migrated.
                CorrectAmountInDataTable();
                CorrectTransactionIds();
                CorrectReferenceDate(Companies.CompanyCode);
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt",
                          string.Format("Method : {1} Migrate Transaction Data Table Starts at {0}", DateTime.Now,
                                        "CorrectIbalDate"));
                // Ibal dates are corrected before MigrateTransactionData and, further down,
                // MigrateIbals.
                CorrectIbalDate(Companies.CompanyCode);
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt",
                          string.Format("Method : {1} Migrate Transaction Data Table Starts at {0}", DateTime.Now,
                                        "MigrateTransactionData"));

                MigrateTransactionData(m_iYearId, Companies.CompanyCode);

                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt",
                                string.Format("Method : {1} Migrate Bill wise Data Starts at {0}", DateTime.Now,
                                              "MigrateBillAdjustment"));
                // The year id, 0, and the company's "maintain in foreign" flag are passed to the
                // bill-wise step.
                MigrateBillAdjustment(m_iYearId, 0, Companies.bMaintainInForeign, Companies.CompanyCode);

                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt",
                                string.Format("Method : {1} Migrate Bill wise Data End at {0}", DateTime.Now,
                                              "MigrateBillAdjustment"));

                // Customer accounts in references are updated only after the bill-wise data
                // exists.
                UpdateCustAccountInReferences(m_iYearId);
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt",
                                string.Format("Method : {1} Migrate Bill wise Data End at {0}", DateTime.Now,
                                              "UpdateCustAccountInReferences"));
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt",
                            string.Format("Method : {1} Migrate Transaction Indta Table Starts at {0}", DateTime.Now,
                                          "MigrateTransactionIndta"));
                MigrateTransactionIndta(m_iYearId, Companies.CompanyCode);

                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt",
                           string.Format("Method : {1} Migrate Transaction Body screen Table Starts at {0}", DateTime.Now,
                                         "MigrateBodyScreenData"));
                MigrateBodyScreenData(m_iYearId, Companies.CompanyCode);

                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt",
                           string.Format("Method : {1} Migrate Transaction Footer screen Table Starts at {0}", DateTime.Now,
                                         "MigrateFooterScreenData"));
                MigrateFooterScreenData(m_iYearId, Companies.CompanyCode);

                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt",
                            string.Format("Method : {1} Migrate Transaction ibals Table Starts at {0}", DateTime.Now,
                                          "MigrateIbals"));
                MigrateIbals(m_iYearId, Companies.CompanyCode);
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt",
                            string.Format("Method : {1} Migrate Transaction Data_FX Table Starts at {0}", DateTime.Now,
                                          "MigrateTransactionData_FX"));
                MigrateTransactionData_FX(m_iYearId, Companies.CompanyCode);
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt",
                            string.Format("Method : {1} Migrate Transaction TagsMapping Table Starts at {0}", DateTime.Now,
                                          "UpdateTransactionData"));
                // The tags mapping is migrated before MigrateTransactionTagsData.
                MigrateTransactionTagsMapping(m_iYearId);


                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt",
                            string.Format("Method : {1} Migrate Transaction Update Data Table Starts at {0}", DateTime.Now,
                                          "MigrateTransactionTagsMapping"));
                MigrateTransactionTagsData(m_iYearId, Companies.CompanyCode);

                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt",
                            string.Format("Method : {1} Migrate Transaction Header Extra Table Starts at {0}", DateTime.Now,
                                          "MigrateTransactionHeaderExtra"));
                MigrateTransactionHeaderExtra(m_iYearId, Companies.CompanyCode);
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt",
                            string.Format("Method : {1} Migrate Transaction Data Extra Table Starts at {0}", DateTime.Now,
                                          "MigrateTransactionDataExtra"));
                MigrateTransactionDataExtra(m_iYearId, Companies.CompanyCode);
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt",
                            string.Format("Method : {1} Migrate Transaction Batch Table Starts at {0}", DateTime.Now,
                                          "MigrateTransactionBatch"));

                MigrateTransactionBatch(m_iYearId, Companies.CompanyCode);
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt",
                            string.Format("Method : {1} Migrate Transaction Batch Table Starts at {0}", DateTime.Now,
                                          "MigrateTransactionRMA"));
                MigrateTransactionRMA(m_iYearId, Companies.CompanyCode);

                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt",
                            string.Format("Method : {1} Migrate Transaction Links Table Starts at {0}", DateTime.Now,
                                          "MigrateTransactionLinks"));
                MigrateTransactionLinks(m_iYearId, Companies.CompanyCode);
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt",
                            string.Format("Method : {1} Migrate Update Transaction MaxIds {0}", DateTime.Now,
                                          "MigrateUpdateMaxIdInTransaction"));

                // These final steps run after every transaction table has been migrated. The
                // voucher view tables are emptied last.
                MigrateUpdateMaxIdInTransaction(m_iYearId);
                CurrencyPositionUpdate(m_iYearId);
                CreateInvTagField(Companies.CompanyCode, ref strErrorMessage);
                DropVoucherViews(m_iYearId);
                // The final result combines the errors gathered from all earlier steps with those
                // added since the last reset. An empty string means no step reported an error.
                strErrorMessage = strStepErrors + strErrorMessage;
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt",
                       string.Format("Method : {1} Migrate End at {0}", DateTime.Now,
                                     "MigrateF7Data"));
            }
            catch(Exception ex)
            {
                // The full exception text replaces everything gathered so far, including
                // strStepErrors, so the caller sees only the exception.
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt",
                                string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now,
                                              "MigrateF7Data", ex.ToString()));
                strErrorMessage = ex.ToString();
            }
        }

        /// <summary>
        /// Deletes every row from the four voucher view tables of one year, in a single batch. The
        /// users, roles and fields tables are cleared before cCore_VoucherViews_{0}. A failure is
        /// only logged and is not reported to the caller.
        /// </summary>
        void DropVoucherViews(int iYearId)
        {
            try
            {
                // The year id is formatted into the table names, so year 5 targets
                // cCore_VoucherViews_5 and the other tables with the same suffix.
                string sSql = string.Format(@"delete cCore_VoucherViewUsers_{0} 
                                                delete cCore_VoucherViewRoles_{0}
                                                delete cCore_VoucherViewFields_{0}
                                                delete cCore_VoucherViews_{0}", iYearId);
                DbCommand cmd = null;
                cmd = m_F8db.DbProviderFactory.CreateCommand();
                cmd.CommandType = CommandType.Text;
                cmd = m_F8db.GetSqlStringCommand(sSql.ToString());
                // A timeout of 0 lets the command run without a time limit.
                cmd.CommandTimeout = 0;
                m_F8db.ExecuteNonQuery(cmd);
            }
            catch (Exception ex)
            {
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt",
                                string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now,
                                              "MigrateTransactionRMA", ex.ToString()));
            }
        }

        /// <summary>
        /// Widens sDefaultValue in the year's cCore_VoucherFields_{0} table to nvarchar(2000).
        /// Errors are only logged.
        /// </summary>
        void AlterForDefaultValues(int iYearId)
        {
            try
            {
                string sSql = string.Format(@"Alter table cCore_VoucherFields_{0} alter column sDefaultValue nvarchar(2000)", iYearId);
                DbCommand cmd = null;
                cmd = m_F8db.DbProviderFactory.CreateCommand();
                cmd.CommandType = CommandType.Text;
                cmd = m_F8db.GetSqlStringCommand(sSql.ToString());
                cmd.CommandTimeout = 0;
                m_F8db.ExecuteNonQuery(cmd);
            }
            catch (Exception ex)
            {
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt",
                                string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now,
                                              "MigrateTransactionRMA", ex.ToString()));
            }
        }

        #region GetChangeFieldNames

        /// <summary>
        /// Lists Focus7 custom fields whose names contain no Latin letters, so the caller can give
        /// them new names. The method returns an empty array when no rows match, and null with
        /// strErrorMsg set when the query fails. The connection is opened outside the try, so a
        /// failure there is thrown to the caller.
        /// </summary>
        public MigrationChangeField[] GetChangeFieldNames(string sCompanyCode, ref string strErrorMsg)
        {
            CreateF7DbConnection(sCompanyCode);
            List<MigrationChangeField> lstFieldNames = new List<MigrationChangeField>();
            try
            {
                // Each row's FieldName is TableName, a dot, the Name without spaces, and "YH". For
                // example, table uItem with Name "Ref No" gives "uItem.RefNoYH". EnglishName is
                // always returned empty.
                string sSql = string.Format(@"Select TableName+'.'+replace(Name,' ' ,'')+'YH' sFieldName, Name, ArabicName,
                                                '' EnglishName, TableName,ExtraFldLayoutName LayoutName  
                                                from custflds 
                                                where ArabicName <>'' --and Name= ArabicName
                                                and Upper(ArabicName) not like '%[A-Z]%' and substring(TableName,1,1)='u'
                                                and case  when substring(Upper(Name),1,len(name)- case when len(name)<3 then len(name) else 3 end) <>'' then  substring(Upper(Name),1,len(name)- case when len(name)<=3 then len(name) else 3 end) end not like '%[A-Z]%'                         
                                                    --and case  substring(Upper(Name),1,len(name)-3) when '' then 
													--case  substring(Upper(Name),1,len(name)-2) when '' then substring(Upper(Name),1,len(name)-1) else substring(Upper(Name),1,len(name)-2) end 
														--else substring(Upper(Name),1,len(name)-3) end Not like '%[A-Z]%' 

                    ");

                using (IDataReader dr = m_F7db.ExecuteReader(CommandType.Text, sSql))
                {
                    while (dr.Read())
                    {
                        MigrationChangeField obMigrationChangeField = new MigrationChangeField();
                        // The reader columns are read by the aliases given in the SELECT above.
                        obMigrationChangeField.FieldName = dr["sFieldName"].ToString();
                        obMigrationChangeField.Name = dr["Name"].ToString();
                        obMigrationChangeField.ArabicName = dr["ArabicName"].ToString();
                        obMigrationChangeField.EnglishName = dr["EnglishName"].ToString();
                        obMigrationChangeField.TableName = dr["TableName"].ToString();
                        obMigrationChangeField.Layout = dr["LayoutName"].ToString();
                        lstFieldNames.Add(obMigrationChangeField);
                    }
                }
                return lstFieldNames.ToArray();
            }
            catch (Exception ex)
            {
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt", String.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, MethodBase.GetCurrentMethod().Name, ex));
                strErrorMsg = ex.Message;
                return null;
            }
        } 
        #endregion
        /// <summary>
        /// Drops and then recreates the Focus7 scalar function GetF7FieldName in two separate
        /// batches. The function turns a field caption into a column-style name. A failure is
        /// logged and its message is placed in strErrorMsg.
        /// </summary>
        public void CreateGetF7FieldName(ref string strErrorMsg)
        {
            try
            {
                // The DROP runs only when an object of one of the function types already exists
                // under that name, so the CREATE below never collides with an old version.
                string sSql = string.Format(@"IF  EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'dbo.[GetF7FieldName]') AND type in (N'FN', N'IF', N'TF', N'FS', N'FT'))
                                                begin
                                                            DROP function dbo.GetF7FieldName
                                                end");
                m_F7db.ExecuteNonQuery(CommandType.Text, sSql);

                sSql = string.Format(@"Create function GetF7FieldName(@FieldName varchar(100))
                                            returns varchar(100)
                                            as
                                            begin
                                            --declare @FieldName varchar(100)
                                            --set @FieldName='Accountant Name'
                                            if (@FieldName<>'')
                                            begin
                                            Set  @FieldName=rtrim(ltrim(replace(replace(replace(replace(replace(replace(replace(replace(replace(replace(replace (replace(replace(replace(replace(@FieldName,'.',''),' ',''),'#',''),'-',''),'/',''),'$',''),'%',''),'(',''),')',''),'?',''),'+',''),'''',''),':',''),'&',''),'\t','')))
                                            --Print @FieldName
                                            set @FieldName=case  substring(@FieldName,1,1) when '1' then 'B' When  '2' then 'C' when '3' then 'D'  when '4' then 'E' when '5' then 'F'  when '6' then 'G'  when '7' then 'H'  when '8' then 'I' when '9' then 'J' else substring(@FieldName,1,1) end  + substring(@FieldName,2,len(@FieldName))
                                            --Print @FieldName
                                            end
                                            return @FieldName 
                                            end");
                m_F7db.ExecuteNonQuery(CommandType.Text, sSql);
            }
            catch (Exception ex)
            {
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt", String.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, MethodBase.GetCurrentMethod().Name, ex));
                strErrorMsg = ex.Message;
            }

        }
        
        /// <summary>
        /// Raises custflds.Length to the real size of the matching varchar column in the Focus7
        /// table. Errors are only logged, so the caller gets no error text.
        /// </summary>
        public void CorrectFieldSize()
        {
            try
            {
                // The join builds the column name as the upper-cased Name plus "YH", with spaces
                // and "/" removed, within the table named by TableName. Length is only ever
                // raised, never lowered. For example, "Ref No" with Length 10 against a REFNOYH
                // varchar(20) column becomes 20. A varchar(max) column reports -1, so a
                // non-negative Length is left unchanged.
                string sSql = string.Format(@"Update custflds set Length=CHARACTER_MAXIMUM_LENGTH
                                                from custflds 
                                                inner join INFORMATION_SCHEMA.COLUMNS IC on upper(replace(replace(custflds.Name+'YH',' ',''),'/',''))= IC.COLUMN_NAME and TableName=TABLE_NAME 
                                                and Length< CHARACTER_MAXIMUM_LENGTH and DATA_TYPE='varchar'");
                m_F7db.ExecuteNonQuery(CommandType.Text, sSql);
            }
            catch (Exception ex)
            {
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt", String.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, MethodBase.GetCurrentMethod().Name, ex));
            }
        }

    }
}
