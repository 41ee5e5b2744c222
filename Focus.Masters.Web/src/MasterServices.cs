using System;
using System.Collections.Generic;
using System.ServiceModel;
using Focus.Common.DataStructs;
using Focus.CoreMasters.BL;
using Focus.CoreMasters.DataStructs;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using Focus.Session.BL;

namespace Focus.Masters.Web
{
    /// <summary>
    /// The masters services (MasterServices.svc, binding wsHttpMasterServices): the server side of
    /// the client's ServeRequest for the ServiceTypes that share that binding. Params decompresses
    /// to an Input whose Params is an object array: element 0 the method code (its enum tells the
    /// ServiceType), the rest the positional arguments in the order the windows send them. The
    /// company is the session's. The core-masters codes that have their class here are handed to
    /// Focus.CoreMasters.BL (the exchange rates, the price book rates), the masters codes of the
    /// GST preferences and the masters export/import to Focus.Masters.BL's MasterCustomization,
    /// the master fields, list and API read and save to its MasterGeneration, those of the company
    /// migration to its Migration; transaction codes go to the transaction service; other codes
    /// answer null, as the transaction service does.
    /// </summary>
    public partial class MasterServices : IMasterServices
    {
        public Param ServeRequest(Param Params, string strSessionId)
        {
            Input input = (Input)Compression.DeConvert(Params);
            Object[] arrParams = (Object[])input.Params;
            // 004's template company and 028's below-cost check send transaction codes under
            // ServiceType.Master: the transaction service answers them.
            if (arrParams[0] is TransMethods)
                return new global::Focus.Transactions.Web.Transaction().ServeRequest(Params, strSessionId);
            // the login and company windows' company codes come before there is a session
            if (arrParams[0] is CompanyMethods)
                return ServeCompany(arrParams);
            if (!(arrParams[0] is CoreMastersMethods) && !(arrParams[0] is MastersMethods) && !(arrParams[0] is CoreTransactionsMethods) && !(arrParams[0] is SchedulerMethods)
                && !(arrParams[0] is SynchronizationMethods))
                return null;

            // 004's login checks of the counter run before there is a session: they name the company.
            if (arrParams[0] is CoreTransactionsMethods && ((CoreTransactionsMethods)arrParams[0] == CoreTransactionsMethods.CheckDayInUsebyCounter
                || (CoreTransactionsMethods)arrParams[0] == CoreTransactionsMethods.IsRestrictPosUserCount))
                return ServeLoginChecks(arrParams);

            Common.DataStructs.Session objSession = SessionController.GetSession(strSessionId);
            if (objSession == null)
                throw new FaultException<InvalidSessionException>(new InvalidSessionException("Invalid Session"), new FaultReason("Invalid Session"));

            int iErrorNo = 0;
            string strErrorMsg = string.Empty;
            if (arrParams[0] is MastersMethods)
                return ServeMasters(arrParams, objSession);
            if (arrParams[0] is CoreTransactionsMethods)
                return ServeCoreTransactions(arrParams, objSession);
            if (arrParams[0] is SchedulerMethods || arrParams[0] is SynchronizationMethods)
                return ServeScheduler(arrParams, objSession);

            switch ((CoreMastersMethods)arrParams[0])
            {
                // wndDayIn, wndDayEnd: the base currency and a date (packed date-time); the rates
                // in force then, looked up by currency. An error comes back as the Message.
                case CoreMastersMethods.ExchangeRateGet:
                case CoreMastersMethods.GetExchangeRates:
                    ExchangeRateBody[] arrRates = new ExchangeRateDefinition().GetExchangeRateDetails(objSession.CompanyId, (Int32)arrParams[1],
                        Convert.ToInt64(arrParams[2]), ref iErrorNo, ref strErrorMsg);
                    return Compression.Convert(new Output { ReturnData = arrRates, Message = strErrorMsg ?? string.Empty, Status = iErrorNo == 0 });

                // wndTransactions' rate variables (salrt/purrt…): customer, product, tag, date,
                // currency, unit, quantity, the rate columns, buying or selling, the rate type and
                // the price book's abbreviation; the price book rates of those columns come back.
                case CoreMastersMethods.ItemRates:
                    decimal[] arrItemRates = new PriceBook().GetRates((Int32)arrParams[1], (Int32)arrParams[2], (Int32)arrParams[3], (Int32)arrParams[4],
                        (Int32)arrParams[5], (Int32)arrParams[6], Convert.ToDecimal(arrParams[7]), (int[])arrParams[8], (bool)arrParams[9], ref strErrorMsg,
                        objSession.CompanyId, (RateType)arrParams[10], (string)arrParams[11]);
                    return Compression.Convert(new Output { ReturnData = arrItemRates, Message = strErrorMsg ?? string.Empty, Status = string.IsNullOrEmpty(strErrorMsg) });

                // wndchequediscounting: the customers' discount limits the bank account given
                // holds (WorkFlow's PDC discounts)
                case CoreMastersMethods.getCustomerDiscLimitDets:
                    PDCCustomerDiscount[] arrLimits = new WorkFlow().GetAssignPDCDiscount(Convert.ToInt32(arrParams[1]), ref strErrorMsg, objSession.CompanyId);
                    return Compression.Convert(new Output { ReturnData = arrLimits, Message = strErrorMsg ?? string.Empty, Status = string.IsNullOrEmpty(strErrorMsg) });

                // 083's company template (004's duplicate company): the company's settings, all
                // kinds, exported (company, POS server, description); the archive's bytes come
                // back, an error as the Message.
                case CoreMastersMethods.ExportSettingsInfo:
                    return ExportSettingsInfo(Convert.ToInt32(arrParams[1]));

                // 004's template company: the settings archive uploaded (the server's url, the
                // archive's name in the Templates folder, company, its password, user, language,
                // screen) imported; the import's code (1 all, 2 some, -1 none, -2 no file, -3 a
                // failure) comes back as the Status.
                case CoreMastersMethods.ImportSettingsInfo:
                    new ExportSettings().ImportSettingsDataThroughSync((string)arrParams[2], Convert.ToInt32(arrParams[3]), (string)arrParams[4],
                        Convert.ToInt32(arrParams[5]), Convert.ToInt32(arrParams[6]), ref strErrorMsg, ref iErrorNo, (ExportSettingScreens)arrParams[7]);
                    return Compression.Convert(new Output { Status = iErrorNo, Message = strErrorMsg ?? string.Empty });

                default:
                    break;
            }
            return null;
        }

        /// <summary>
        /// The company's settings of every kind exported into a folder of the server's temporary
        /// folder and packed (ExportSettings); the archive's bytes, read and the archive deleted.
        /// Nothing to export: no bytes; a failure: its message.
        /// </summary>
        private static Param ExportSettingsInfo(int iCompanyId)
        {
            ExportSettingTypes objTypes = new ExportSettingTypes
            {
                IsDocuments = true, IsMaster = true, IsSecurity = true, IsReports = true, IsDesktop = true,
                IsPreference = true, IsPOSPreference = true, IsBillPrint = true, IsMainTemplate = true, IsBBQ = true
            };
            string strFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), string.Format("ExportSettings_{0}_{1}", iCompanyId, DateTime.Now.Ticks)) + System.IO.Path.DirectorySeparatorChar;
            int iErrNo = 0;
            string strResult = new ExportSettings().PullExportSettingsDataFromServer(objTypes, iCompanyId, strFolder, ref iErrNo);
            if (iErrNo != 0)
                return Compression.Convert(new Output { Message = strResult });
            if (string.IsNullOrEmpty(strResult) || !System.IO.File.Exists(strResult))
                return Compression.Convert(new Output { Message = string.Empty });
            byte[] arrArchive = System.IO.File.ReadAllBytes(strResult);
            System.IO.File.Delete(strResult);
            return Compression.Convert(new Output { ReturnData = arrArchive, Message = string.Empty });
        }

        /// <summary>
        /// A settings archive imported as 083's CompanyTemplate packs the request (ExportSettings):
        /// the import's code (1 all, 2 some, -1 none, -2 no file, -3 a failure) as the Status; when
        /// not every part was imported, the last reason as the Message (083 reads only that).
        /// </summary>
        private static Param ImportSettingsInfo(Object[] arrParams)
        {
            int iErrorNo = 0;
            string strErrorMsg = string.Empty;
            bool bImported = new ExportSettings().ImportSettingsDataThroughSync((string)arrParams[1], Convert.ToInt32(arrParams[2]), null,
                Convert.ToInt32(arrParams[3]), Convert.ToInt32(arrParams[4]), ref strErrorMsg, ref iErrorNo, (ExportSettingScreens)arrParams[6]);
            if (!bImported && string.IsNullOrEmpty(strErrorMsg))
                strErrorMsg = string.Format("The settings archive {0} could not be imported.", arrParams[1]);
            return Compression.Convert(new Output { Status = iErrorNo, Message = iErrorNo == 1 ? string.Empty : strErrorMsg ?? string.Empty });
        }

        /// <summary>
        /// The masters codes that have their class here, handed to Focus.Masters.BL: the user's
        /// on-screen alerts (user, company, language: the alerts in ReturnData, grouped by module
        /// in Status; without the language, the alerts alone), an alert marked read/unread (status, user, alert), an alert snoozed until a
        /// date-time (snooze, alert, user, status: true when saved). Other codes answer null.
        /// </summary>
        private static Param ServeMasters(Object[] arrParams, Common.DataStructs.Session objSession)
        {
            Focus.Masters.BL.Alert objAlert = new Focus.Masters.BL.Alert();
            switch ((MastersMethods)arrParams[0])
            {
                case MastersMethods.GetAlerts:
                    // 010's alert list (wndAlerts) sends no language: the user's alerts alone
                    if (arrParams.Length < 4)
                        return Compression.Convert(new Output { ReturnData = objAlert.GetAlerts((Int32)arrParams[1], objSession.CompanyId), Message = string.Empty });
                    List<Focus.CoreTransaction.DataStructs.AlertModules> lstModules = new List<Focus.CoreTransaction.DataStructs.AlertModules>();
                    List<Focus.CoreTransaction.DataStructs.OnScreenAlerts> lstAlerts = objAlert.GetAlerts((Int32)arrParams[1], objSession.CompanyId, (Int32)arrParams[3], ref lstModules);
                    return Compression.Convert(new Output { ReturnData = lstAlerts, Status = lstModules, Message = string.Empty });

                case MastersMethods.SetAlertStatus:
                    return Compression.Convert(new Output { ReturnData = objAlert.UpdateAlertStatus((AlertStatus)arrParams[1], (Int32)arrParams[2], (Int32)arrParams[3], objSession.CompanyId), Message = string.Empty });

                case MastersMethods.SetSnoozeTime:
                    return Compression.Convert(new Output { ReturnData = objAlert.UpdateAlertSnooze(Convert.ToInt64(arrParams[1]), (Int32)arrParams[2], (Int32)arrParams[3], (AlertStatus)arrParams[4], objSession.CompanyId), Message = string.Empty });

                // 013's GST preferences: the master type (or tag) whose GST fields are to be made,
                // or the extra field to save (1 when saved); an empty Message is success.
                case MastersMethods.GSTFieldCreationShippingAddress:
                case MastersMethods.GSTFieldCreationGSTTag:
                case MastersMethods.MasterExtraFieldsCreation:
                case MastersMethods.GSTFieldCreationECom:
                case MastersMethods.SaveExtraField:
                // 004's template company: the chosen masters' customisation exported (user, the
                // exports, language) and imported (the data, user, language, older company)
                case MastersMethods.ExportMasters:
                case MastersMethods.ImportMasters:
                // 004's duplicate company: the older company's masters (its code) copied into the
                // new company (language, user, the new company, alternate language; true when done)
                case MastersMethods.ImportMstSettinFrmExpCoCodeInNewLanguage:
                // 004's company window: whether the company keeps its documents in MongoDB
                case MastersMethods.GetMongoDbMigrationStatus:
                    return ServeMasterCustomization((MastersMethods)arrParams[0], arrParams, objSession.CompanyId);

                // 083's company template (004's new-company window): a template archive uploaded
                // to the server's Templates folder imported (its name, company, user, language, POS
                // server, screen); it sends no password. The import's code as the Status, a
                // failure as the Message.
                case MastersMethods.ImportSettingsInfo:
                    return ImportSettingsInfo(arrParams);

                // 013's e-invoice settings: a master type's header and body fields (master type,
                // header only); 013's GST preferences and 015's GSTIN state load: a master record
                // saved (the MasterAPI record; the saved id, the error as the Message); 004's
                // template company: the company's master types.
                case MastersMethods.GetMasterHeaderBodyFields:
                case MastersMethods.SaveMaster:
                case MastersMethods.SaveMasterFromJSON:
                case MastersMethods.Save:
                case MastersMethods.GetMastersList:
                // 013's GST preferences: a master record read for the API save (master type,
                // master id, language, alternate language, tree, with product attributes; the
                // MasterAPI record, the error as the Message)
                case MastersMethods.GetMasterAPIData:
                // the voucher entry's master variables (variable, master id, row id: the value in
                // a ReturnMessege); 004's template company's masters XML (the MDIERetrieve; the
                // session's company, as its master list)
                case MastersMethods.MasterVariable:
                case MastersMethods.GetMDIExportData:
                    return ServeMasterGeneration((MastersMethods)arrParams[0], arrParams, objSession);

                // 004's template company: the authorization flows of the voucher types exported
                // (authorization type, voucher types)
                case MastersMethods.GetAll_AuthorizationScreenInfo:
                    int iErrorNo = 0;
                    string strErrorMsg = string.Empty;
                    AuthorizationMasterTrans[] arrAuthorizations = new Authorization().GetAllAuthorization(Convert.ToInt32(arrParams[1]), (int[])arrParams[2], objSession.CompanyId, ref iErrorNo, ref strErrorMsg);
                    return Compression.Convert(new Output { ReturnData = arrAuthorizations, Message = strErrorMsg ?? string.Empty, Status = iErrorNo == 0 });

                // wndMigration: the company of the older program picked and the folder of its
                // companies file, migrated into the session's company; wndDuplicateAbbr: the
                // companies' codes whose data is corrected before. An error comes back as the
                // Message.
                case MastersMethods.MigrateCompany:
                case MastersMethods.DataMigRemDuplicate:
                case MastersMethods.DataMigRemDuplicateCurr:
                    return ServeMigration((MastersMethods)arrParams[0], arrParams, objSession.CompanyId);

                // 004's login windows: the external modules of link type 4 (the only one they
                // ask), which the preferences keep; those of OnEvent 6 run at sign-in
                case MastersMethods.GetExternalModules:
                    return Compression.Convert(new Output { ReturnData = new Focus.TranSettings.BL.Preference().LoadPreference(objSession.CompanyId).ArrExternalModules, Message = string.Empty });

                // 010's stock reconciliation: a product's id by its name or code, an inventory
                // tag's id by one field (MasterServices.StockReconciliationMasterIdLookUp)
                case MastersMethods.GetExistingMasterIdBN:
                case MastersMethods.SearchMasterIdBySingleField:
                    return ServeMasterIdLookUp((MastersMethods)arrParams[0], arrParams, objSession.CompanyId);

                default:
                    return null;
            }
        }

        /// <summary>
        /// The company migration's masters codes, handed to Migration.
        /// </summary>
        private static Param ServeMigration(MastersMethods eMethod, Object[] arrParams, int iCompanyId)
        {
            string strErrorMsg = string.Empty;
            Focus.Masters.BL.Migration objMigration = new Focus.Masters.BL.Migration();
            switch (eMethod)
            {
                case MastersMethods.MigrateCompany:
                    objMigration.MigrateF7Data((MigrationCompanyList)arrParams[1], (string)arrParams[2], iCompanyId, ref strErrorMsg);
                    break;
                case MastersMethods.DataMigRemDuplicate:
                    objMigration.CorrectDuplicateAbbr((string[])arrParams[1], ref strErrorMsg);
                    break;
                default:
                    objMigration.CorrectWrongCurrency((string[])arrParams[1], ref strErrorMsg);
                    break;
            }
            return Compression.Convert(new Output { Message = strErrorMsg ?? string.Empty, Status = string.IsNullOrEmpty(strErrorMsg) });
        }

        /// <summary>
        /// The GST preferences' masters codes, handed to MasterCustomization.
        /// </summary>
        private static Param ServeMasterCustomization(MastersMethods eMethod, Object[] arrParams, int iCompanyId)
        {
            string strErrorMsg = string.Empty;
            MasterCustomization objMasterCustomization = new MasterCustomization();
            object objResult;
            switch (eMethod)
            {
                case MastersMethods.GSTFieldCreationShippingAddress:
                    objResult = objMasterCustomization.GSTFieldCreationShippingAddress(Convert.ToInt32(arrParams[1]), ref strErrorMsg, iCompanyId);
                    break;
                case MastersMethods.GSTFieldCreationGSTTag:
                case MastersMethods.MasterExtraFieldsCreation:
                    objResult = objMasterCustomization.GSTFaTagFieldsCreation(Convert.ToInt32(arrParams[1]), ref strErrorMsg, iCompanyId);
                    break;
                case MastersMethods.GSTFieldCreationECom:
                    objResult = objMasterCustomization.GSTFieldCreationECom(Convert.ToInt32(arrParams[1]), ref strErrorMsg, iCompanyId);
                    break;
                case MastersMethods.ExportMasters:
                    objResult = objMasterCustomization.GetMastersExport(Convert.ToInt32(arrParams[1]), (MasterExport[])arrParams[2], Convert.ToInt32(arrParams[3]), iCompanyId, ref strErrorMsg);
                    break;
                case MastersMethods.ImportMasters:
                    objResult = objMasterCustomization.ImportComplateMasters((MasterImportExportData)arrParams[1], Convert.ToInt32(arrParams[2]), Convert.ToInt32(arrParams[3]), Convert.ToInt32(arrParams[3]),
                        iCompanyId, Convert.ToInt32(arrParams[4]), ref strErrorMsg);
                    break;
                case MastersMethods.ImportMstSettinFrmExpCoCodeInNewLanguage:
                    objResult = objMasterCustomization.ImportMastersFromOtherCompany((string)arrParams[1], Convert.ToInt32(arrParams[4]), Convert.ToInt32(arrParams[2]),
                        Convert.ToInt32(arrParams[5]), Convert.ToInt32(arrParams[3]), ref strErrorMsg);
                    break;
                case MastersMethods.GetMongoDbMigrationStatus:
                    objResult = objMasterCustomization.IsMongoEnabled(iCompanyId, ref strErrorMsg);
                    break;
                default:
                    objResult = objMasterCustomization.SaveExtraField((AddField)arrParams[1], ref strErrorMsg, iCompanyId, false);
                    break;
            }
            return Compression.Convert(new Output { ReturnData = objResult, Message = strErrorMsg ?? string.Empty, Status = string.IsNullOrEmpty(strErrorMsg) });
        }

        /// <summary>
        /// The masters codes handed to MasterGeneration (the session's company; a save is made as
        /// the session's user).
        /// </summary>
        private static Param ServeMasterGeneration(MastersMethods eMethod, Object[] arrParams, Common.DataStructs.Session objSession)
        {
            string strErrorMsg = string.Empty;
            MasterGeneration objMasterGeneration = new MasterGeneration();
            object objResult;
            switch (eMethod)
            {
                case MastersMethods.GetMasterHeaderBodyFields:
                    objResult = objMasterGeneration.GetMasterHeaderBodyFields(Convert.ToInt32(arrParams[1]), Convert.ToBoolean(arrParams[2]), objSession.CompanyId, ref strErrorMsg);
                    break;
                case MastersMethods.GetMastersList:
                    objResult = objMasterGeneration.GetAllMastersList(objSession.CompanyId, ref strErrorMsg).ToArray();
                    break;
                case MastersMethods.GetMasterAPIData:
                    objResult = objMasterGeneration.GetMasterAPIData(Convert.ToInt32(arrParams[1]), Convert.ToInt32(arrParams[2]), Convert.ToInt32(arrParams[3]), Convert.ToInt32(arrParams[4]), Convert.ToInt32(arrParams[5]),
                        new MasterGeneration(objSession.CompanyId).GetTableInfo(Convert.ToInt32(arrParams[1]), Convert.ToInt32(arrParams[2]), ref strErrorMsg), Convert.ToBoolean(arrParams[6]), ref strErrorMsg, objSession.CompanyId);
                    break;
                case MastersMethods.MasterVariable:
                    objResult = objMasterGeneration.GetMasterVariableValue((string)arrParams[1], Convert.ToInt32(arrParams[2]), Convert.ToInt32(arrParams[3]), objSession.CompanyId);
                    break;
                case MastersMethods.GetMDIExportData:
                    objResult = objMasterGeneration.ExportMasterDataToXML((MDIERetrieve)arrParams[1], objSession.CompanyId, null);
                    break;
                default:
                    objResult = objMasterGeneration.SaveMaster((MasterAPI)arrParams[1], ref strErrorMsg, objSession.CompanyId, objSession.LoginId);
                    break;
            }
            return Compression.Convert(new Output { ReturnData = objResult, Message = strErrorMsg ?? string.Empty, Status = string.IsNullOrEmpty(strErrorMsg) });
        }
    }
}
