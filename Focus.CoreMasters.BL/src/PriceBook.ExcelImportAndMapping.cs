/*
 * Loads and saves the data behind price book Excel import and export. It builds lookup tables that
 * map a lowercased alias to a master id for checking imported rows, and it exports one price
 * book's detail rows with product, account, currency, unit and tag names and codes joined in. It
 * also reads and replaces the stored mapping between import-file column names and local field
 * names, and builds a message naming the masters a failed row refers to from a masters XML
 * payload. Each database method first points the shared m_objDB field at the company's database,
 * runs text SQL built with string.Format, and reports failures through the ref strErrorMsg instead
 * of throwing. When a tag master type is given, its table name is looked up in cCore_MasterDef
 * first, and IsSubLedger decides whether account data comes from the sub-ledger or the account
 * tables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using Focus.Common.DataStructs;
using Focus.Common.BL;
using Focus.CoreMasters.DataStructs;
using Focus.Masters.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.DatabaseFactory;
using Focus.Masters.BL;

namespace Focus.CoreMasters.BL
{
    public partial class PriceBook : IPriceBook
    {
        /// <summary>
        /// Replaces every "{PropertyName}" placeholder in strInput with that property's value on
        /// obj, using TypeDescriptor, so names match exactly and case-sensitively. A null property
        /// value is written as the text "null", and placeholders with no matching property are left
        /// as they are. For example, "{Code}-{Qty}" with Code "P1" and Qty 5 becomes "P1-5".
        /// </summary>
        public string FormatDescriptor(string strInput, object obj)
        {
            try
            {
                foreach (System.ComponentModel.PropertyDescriptor prop in System.ComponentModel.TypeDescriptor.GetProperties(obj))
                {
                    // Properties are substituted one after another on the growing string, so a
                    // value that itself contains "{Other}" text can be replaced again if a later
                    // property is named Other.
                    strInput = strInput.Replace("{" + prop.Name + "}", (prop.GetValue(obj) ?? "null").ToString());
                }
                return strInput;
            }
            catch (Exception)
            {

                // Any exception, including a null strInput, yields an empty string, so a caller
                // cannot tell a failure from a template that really formats to empty.
                return string.Empty;
            }
        }
        /// <summary>
        /// Reads all live products, units, currencies, accounts and, optionally, the inventory tag
        /// master into five Hashtables keyed by lowercased alias with the master id as a string
        /// value. The alias column for each master is whatever column expression
        /// objPBMastersCodeNameSelection supplies, so imported text must be compared in lowercase
        /// against these keys. If anything fails, strErrorMsg gets the exception message and the
        /// returned object has none of these tables assigned by this method.
        /// </summary>
        public PBMasters GetMastersForPricebookValidations(PBMastersFilter objPBMastersFilter,int iCompanyId, ref int iErrorNo, ref string strErrorMsg)
        {

            // Only the first id seen for an alias is kept: if two products both have the alias
            // "abc" (in any letter case), the second row is skipped, so an imported "ABC" resolves
            // to the first product's id.
            Hashtable productstable = new Hashtable();
            Hashtable Unittable = new Hashtable();
            Hashtable Currencytable = new Hashtable();
            Hashtable Accountstable = new Hashtable();
            Hashtable Tagstable = new Hashtable();
            PBMasters objPBMasters = new PBMasters();

            DbConnection l_dbconnectionProcess = null;
            try
            {
                // m_objDB is a shared field that every method here reassigns to the company's
                // database, so calls on one instance for different companies overwrite each
                // other's database.
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);

                l_dbconnectionProcess = m_objDB.CreateConnection();
                l_dbconnectionProcess.Open();

                string strSQLQuery = string.Empty;
                string sMasterName = string.Empty;
                // The tag master's table name is built as 'm'+sModule+'_'+sMasterName from
                // cCore_MasterDef, and the batch below then reads from the view named "v" plus
                // that name. If no row matches, sMasterName ends up empty.
                if (objPBMastersFilter.iInvTag > 0)
                {
                    strSQLQuery = string.Format("Select 'm'+sModule+'_'+sMasterName from cCore_MasterDef With (ReadUncommitted) where iMasterTypeId= {0}",objPBMastersFilter.iInvTag);
                    sMasterName = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, strSQLQuery));                    
                }
                // The account lookup reads from the sub-ledger view or the account view depending
                // on IsSubLedger, and the export method below makes the same choice.
                var strViewName = IsSubLedger(iCompanyId, m_objDB) ? "vmCore_SubLedger" : "vmCore_Account";
                // One batch of up to five SELECTs whose order the reading code depends on:
                // products, units, currencies, accounts, and finally tags only when iInvTag is
                // above 0. Rows with iStatus 5 and master id 0 are excluded, and currencies are
                // filtered only on a non-zero iCurrencyId, renamed to iMasterId so they can be
                // read the same way as the others.
                string strproductlist = string.Format(@" select iMasterId,{2} Alias from mCore_Product where iStatus<>5 and iMasterId<>0 
                                        select iMasterId,{3} Alias from mCore_Units where iStatus<>5 and iMasterId<>0
                                        select iCurrencyId iMasterId,{4} Alias from mCore_Currency where iCurrencyId<>0
                                        select iMasterId,{5} Alias from {7} where iStatus<>5 and iMasterId<>0

                                        if({0}>0)
                                        begin
                                        select iMasterId,{6} Alias from v{1} where iStatus<>5 and iMasterId<>0
                                        end
                                    ", objPBMastersFilter.iInvTag, sMasterName,objPBMastersFilter.objPBMastersCodeNameSelection.Product,objPBMastersFilter.objPBMastersCodeNameSelection.Unit,objPBMastersFilter.objPBMastersCodeNameSelection.Currency,objPBMastersFilter.objPBMastersCodeNameSelection.Account,objPBMastersFilter.objPBMastersCodeNameSelection.Tag,strViewName);

                IDataReader iDataReaderMain = m_objDB.ExecuteReader(CommandType.Text, strproductlist);
               
                while (iDataReaderMain.Read())
                {
                    // A null alias becomes an empty string through Convert.ToString, so at most
                    // one master with a null alias is kept, under the key "".
                    if (!productstable.ContainsKey(Convert.ToString(iDataReaderMain["Alias"]).ToLower()))
                        productstable.Add(Convert.ToString(iDataReaderMain["Alias"]).ToLower(), Convert.ToString(iDataReaderMain["iMasterId"]));
                }
                // NextResult moves to the next SELECT of the batch; if the batch returned fewer
                // sets, the remaining tables stay empty instead of raising an error.
                if (iDataReaderMain.NextResult())
                {
                    while (iDataReaderMain.Read())
                    {
                        if (!Unittable.ContainsKey(Convert.ToString(iDataReaderMain["Alias"]).ToLower()))
                            Unittable.Add(Convert.ToString(iDataReaderMain["Alias"]).ToLower(), Convert.ToString(iDataReaderMain["iMasterId"]));
                    }

                }
                if (iDataReaderMain.NextResult())
                {
                    while (iDataReaderMain.Read())
                    {
                        if (!Currencytable.ContainsKey(Convert.ToString(iDataReaderMain["Alias"]).ToLower()))
                            Currencytable.Add(Convert.ToString(iDataReaderMain["Alias"]).ToLower(), Convert.ToString(iDataReaderMain["iMasterId"]));
                    }

                }
                if (iDataReaderMain.NextResult())
                {
                    while (iDataReaderMain.Read())
                    {
                        if (!Accountstable.ContainsKey(Convert.ToString(iDataReaderMain["Alias"]).ToLower()))
                            Accountstable.Add(Convert.ToString(iDataReaderMain["Alias"]).ToLower(), Convert.ToString(iDataReaderMain["iMasterId"]));
                    }

                }
                // This fifth result set exists only when iInvTag is above 0, so otherwise
                // Tagstable is returned empty.
                if (iDataReaderMain.NextResult())
                {
                    while (iDataReaderMain.Read())
                    {
                        if (!Tagstable.ContainsKey(Convert.ToString(iDataReaderMain["Alias"]).ToLower()))
                            Tagstable.Add(Convert.ToString(iDataReaderMain["Alias"]).ToLower(), Convert.ToString(iDataReaderMain["iMasterId"]));
                    }

                }

                iDataReaderMain.Close();
                l_dbconnectionProcess.Close();


                // The lst* members receive the Hashtables themselves, each mapping a lowercased
                // alias string to an id string.
                objPBMasters.lstCurrency = Currencytable;
                objPBMasters.lstAccounts = Accountstable;
                objPBMasters.lstProducts = productstable;
                objPBMasters.lstTags = Tagstable;
                objPBMasters.lstUnits = Unittable;
                return objPBMasters;
            }
            catch (Exception Ex)
            {
                strErrorMsg = Ex.Message;
                return objPBMasters;
            }
        }

        /// <summary>
        /// Returns the detail rows of one price book for Excel export, in iSequenceNumber order.
        /// bPriceBookType true reads the buying tables and uses iVendorTagId as the party column,
        /// and false reads the selling tables with iAccountId. Only detail rows not marked deleted,
        /// whose header is active and not deleted, are returned. Because every lookup is an inner
        /// join, a row whose product, party, currency, unit or language entry is missing is left
        /// out. On an error the message is logged and returned in strErrorMsg, together with the
        /// rows read up to that point.
        /// </summary>
        public PriceBookDetailsImportExport[] GetPriceBookDetails_Excel(int iPriceBookId, int iInvTag, bool bPriceBookType, int iLanguageId, ref string strErrorMsg, int iCompanyId)
        {
            strErrorMsg = string.Empty;
            List<PriceBookDetailsImportExport> lstPriceBookExport = new List<PriceBookDetailsImportExport>();
            DbConnection l_dbconnectionProcess = null;
            int iSecurityLog = 0;
            // The audit entry is created before the query runs, and the id returned into
            // iSecurityLog is passed again in the finally block so that the same entry is updated
            // with the outcome.
            if (bAuditLog)
            {
                objUtilities = new Utilities();
                objSecurityLog = new SecurityLog();
                objSecurityLog.ActionId = LogActions.Export;
                objSecurityLog.ActionType = AuditActionType.Create;
                objSecurityLog.LogId = iLogId;
                objSecurityLog.ModuleId = MenuTypes.PriceBook;
                objSecurityLog.RecordId = iPriceBookId;
                objSecurityLog.ScreenId = bPriceBookType ? (int)MenuTypes.BuyingPriceBook : (int)MenuTypes.SellingPriceBook;
                objSecurityLog.Source = iAuditSource;
                iSecurityLog = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iSecurityLog, m_objCalType);
            }
            try
            {
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);

                l_dbconnectionProcess = m_objDB.CreateConnection();
                l_dbconnectionProcess.Open();

                string strSQLQuery = string.Empty;
                string strTagTable = string.Empty;
                string strConditionalJionQuery = string.Empty;

                // The tag master table name is resolved as in GetMastersForPricebookValidations
                // and joined directly as a table here rather than through a "v" view.
                if (iInvTag > 0)
                {
                    strSQLQuery = string.Format("Select 'm'+sModule+'_'+sMasterName from cCore_MasterDef With (ReadUncommitted) where iMasterTypeId= {0}",iInvTag);
                    strTagTable = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, strSQLQuery));                    
                }
                string strPriceBookHeaderTable = bPriceBookType ? "mCore_BuyingPriceBookHeader" : "mCore_SellingPriceBookHeader";
                string strPriceBookDetailsTable = bPriceBookType ? "mCore_BuyingPriceBookDetails" : "mCore_SellingPriceBookDetails";

                // strDetailsColumn serves as the selected column in the SQL and also as the reader
                // column name for AccountId, so the two must stay the same.
                string strDetailsColumn = bPriceBookType ? "iVendorTagId" : "iAccountId";

                // The party join reads names from the sub-ledger or the account language table for
                // iLanguageId, depending on IsSubLedger, and aliases them as MA and MAL for both
                // queries below.
                if (IsSubLedger(iCompanyId, m_objDB))
                {
                    strConditionalJionQuery = string.Format(@" INNER JOIN mCore_SubLedger MA  ON MA.iMasterId = Det.{1}
			                                   INNER JOIN mCore_SubLedgerLanguage MAL With (ReadUncommitted) ON MAL.iMasterId = MA.iMasterId AND MAL.iLanguageId= {0}",
                                                iLanguageId, strDetailsColumn);
                }
                else
                {
                    strConditionalJionQuery = string.Format(@" INNER JOIN mCore_Account MA  ON MA.iMasterId = Det.{1}
			                                   INNER JOIN mCore_AccountLanguage MAL With (ReadUncommitted) ON MAL.iMasterId = MA.iMasterId AND MAL.iLanguageId= {0}",
                                                iLanguageId, strDetailsColumn);
                }
                if (iInvTag > 0)
                {
                    // With a tag type, an extra inner join on the tag table (MI) adds TagName and
                    // TagCode, and rows with no matching tag are dropped. The header bActive and
                    // bMarkDeleted conditions sit in the ON clause of the last inner join, which
                    // filters the same way a WHERE clause would.
                    strSQLQuery = string.Format(@"SELECT iProductId, {0}, iTagId, 
                                                iCurrency, fMinQty, fMaxQty, iUnit, iStartDate, iEndDate, ISNULL(fVal0, 0) AS fVal0, 
                                                ISNULL(fVal1, 0) AS fVal1, ISNULL(fVal2, 0) AS  fVal2, ISNULL(fVal3, 0) AS fVal3, 
                                                ISNULL(fVal4, 0) AS fVal4, ISNULL(fVal5, 0) AS fVal5, ISNULL(fVal6, 0) AS fVal6, 
                                                ISNULL(fVal7, 0) AS fVal7, ISNULL(fVal8, 0) AS fVal8, ISNULL(fVal9, 0) AS fVal9, 
                                                ISNULL(fVal10, 0) AS fVal10, ISNULL(fVal11, 0) AS fVal11, ISNULL(fVal12, 0) AS fVal12,
                                                ISNULL(fVal13, 0) AS fVal13,ISNULL(Det.iLocationId, 0) as LocationId,ISNULL(Det.bEditedFrom, 0) as EditedFrom,
                                                ISNULL(Det.iCreatedDate, 0) as CreatedDate,ISNULL(Det.iModifiedDate, 0) as ModifiedDate,ISNULL(Det.iSyncReceivedDate, 0) as SyncReceivedDate, 
                                                ISNULL(Det.iEditingLocation, 0) as EditedLocation,ISNULL(Det.bMarkDeleted, 0) as MarkDeleted,
                                                MPL.sName [ProductName], MAL.sName [AccountName], MC.sName [CurrencyName], MUL.sName [UnitName], MI.sName [TagName],
                                                MP.sCode [ProductCode], MA.sCode [AccountCode], MC.sCode [CurrencyCode], MU.sCode [UnitCode], MI.sCode [TagCode],
                                                ISNULL(Det.iCreatedBy, 0) as CreatedBy,ISNULL(Det.iModifiedBy, 0) as ModifiedBy,Det.iAuthStatus
                                                FROM {1} Det With (ReadUncommitted) 
                                                JOIN {2} Hea With (ReadUncommitted) ON Hea.iPriceBookId = Det.iPriceBookId 
                                                INNER JOIN mCore_Product MP  ON MP.iMasterId = Det.iProductId
                                                {6}
                                                INNER JOIN mCore_ProductLanguage MPL With (ReadUncommitted) ON MPL.iMasterId = MP.iMasterId AND MPL.iLanguageId= {5}
                                                INNER JOIN {4} MI With (ReadUncommitted) ON MI.iMasterId = Det.iTagId
                                                INNER JOIN mCore_Currency  MC With (ReadUncommitted) ON MC.iCurrencyId = Det.iCurrency
                                                INNER JOIN mCore_Units MU With (ReadUncommitted) ON MU.iMasterId = Det.iUnit
                                                INNER JOIN mCore_UnitsLanguage MUL With (ReadUncommitted) ON MUL.iMasterId = MU.iMasterId AND MUL.iLanguageId= {5}
                                                AND Hea.bActive = 1 AND Hea.bMarkDeleted = 0       
                                                WHERE Det.iPriceBookId = {3} 
                                                AND Det.bMarkDeleted = 0  ORDER BY iSequenceNumber ASC", strDetailsColumn, strPriceBookDetailsTable, strPriceBookHeaderTable, iPriceBookId, strTagTable, iLanguageId, strConditionalJionQuery);
                }
                else
                {
                    // Without a tag type, the query has no MI join and selects no TagName, which
                    // is why the mapping below reads TagName only when iInvTag is above 0.
                    strSQLQuery = string.Format(@"SELECT iProductId, {0}, iTagId, 
                                                iCurrency, iStartDate, iEndDate, fMinQty, fMaxQty, iUnit, iStartDate, iEndDate, ISNULL(fVal0, 0) AS fVal0, 
                                                ISNULL(fVal1, 0) AS fVal1, ISNULL(fVal2, 0) AS  fVal2, ISNULL(fVal3, 0) AS fVal3, 
                                                ISNULL(fVal4, 0) AS fVal4, ISNULL(fVal5, 0) AS fVal5, ISNULL(fVal6, 0) AS fVal6, 
                                                ISNULL(fVal7, 0) AS fVal7, ISNULL(fVal8, 0) AS fVal8, ISNULL(fVal9, 0) AS fVal9, 
                                                ISNULL(fVal10, 0) AS fVal10, ISNULL(fVal11, 0) AS fVal11, ISNULL(fVal12, 0) AS fVal12,
                                                ISNULL(fVal13, 0) AS fVal13,
                                                ISNULL(Det.iLocationId, 0) as LocationId,ISNULL(Det.bEditedFrom, 0) as EditedFrom,
                                                ISNULL(Det.iCreatedDate, 0) as CreatedDate,ISNULL(Det.iModifiedDate, 0) as ModifiedDate,                                                
                                                ISNULL(Det.iSyncReceivedDate, 0) as SyncReceivedDate, ISNULL(Det.iEditingLocation, 0) as EditedLocation,ISNULL(Det.bMarkDeleted, 0) as MarkDeleted,
                                                MPL.sName [ProductName], MAL.sName [AccountName], MC.sName [CurrencyName], MUL.sName [UnitName],
                                                MP.sCode [ProductCode], MA.sCode [AccountCode], MC.sCode [CurrencyCode], MU.sCode [UnitCode],
                                                ISNULL(Det.iCreatedBy, 0) as CreatedBy,ISNULL(Det.iModifiedBy, 0) as ModifiedBy,Det.iAuthStatus
                                                FROM {1} Det With (ReadUncommitted) 
                                                JOIN {2} Hea With (ReadUncommitted) ON Hea.iPriceBookId = Det.iPriceBookId 
                                                INNER JOIN mCore_Product MP  ON MP.iMasterId = Det.iProductId
                                                INNER JOIN mCore_ProductLanguage MPL With (ReadUncommitted) ON MPL.iMasterId = MP.iMasterId AND MPL.iLanguageId= {4}
                                                {5}
                                                INNER JOIN mCore_Currency MC With (ReadUncommitted) ON MC.iCurrencyId = Det.iCurrency
                                                INNER JOIN mCore_Units MU With (ReadUncommitted) ON MU.iMasterId = Det.iUnit
                                                INNER JOIN mCore_UnitsLanguage MUL With (ReadUncommitted) ON MUL.iMasterId = MU.iMasterId AND MUL.iLanguageId= {4}
                                                AND Hea.bActive = 1 AND Hea.bMarkDeleted = 0       
                                                WHERE Det.iPriceBookId = {3}                                                     
                                                AND Det.bMarkDeleted = 0  ORDER BY iSequenceNumber ASC", strDetailsColumn, strPriceBookDetailsTable, strPriceBookHeaderTable, iPriceBookId, iLanguageId,strConditionalJionQuery);                  
                }

                IDataReader iDataReaderMain = m_objDB.ExecuteReader(CommandType.Text, strSQLQuery);

                while (iDataReaderMain.Read())
                {
                    // Only the fVal columns and the audit fields are wrapped in ISNULL in SQL. A
                    // null in iProductId, the party column, iCurrency, iTagId, iUnit, the
                    // quantities, the dates or iAuthStatus makes Convert throw, which ends the
                    // read and returns the rows gathered so far. LocationId and AuthStatus are
                    // narrowed to Int16, so values outside -32768..32767 throw OverflowException.
                    lstPriceBookExport.Add(new PriceBookDetailsImportExport
                    {
                        ProductId = Convert.ToInt32(iDataReaderMain["iProductId"]),
                        ProductName = Convert.ToString(iDataReaderMain["ProductName"]),
                        ProductCode = Convert.ToString(iDataReaderMain["ProductCode"]),
                        AccountId = Convert.ToInt32(iDataReaderMain[strDetailsColumn]),
                        AccountName = Convert.ToString(iDataReaderMain["AccountName"]),
                        AccountCode = Convert.ToString(iDataReaderMain["AccountCode"]),
                        CurrencyId = Convert.ToInt32(iDataReaderMain["iCurrency"]),
                        CurrencyName = Convert.ToString(iDataReaderMain["CurrencyName"]),
                        CurrencyCode = Convert.ToString(iDataReaderMain["CurrencyCode"]),
                        TagId = Convert.ToInt32(iDataReaderMain["iTagId"]),
                        TagName = iInvTag > 0 ? Convert.ToString(iDataReaderMain["TagName"]) : string.Empty,
                        UnitId = Convert.ToInt32(iDataReaderMain["iUnit"]),
                        UnitName = Convert.ToString(iDataReaderMain["UnitName"]),
                        MinQty = Convert.ToDecimal(iDataReaderMain["fMinQty"]),
                        MaxQty = Convert.ToDecimal(iDataReaderMain["fMaxQty"]),
                        StartDate = Convert.ToInt32(iDataReaderMain["iStartDate"]),
                        EndDate = Convert.ToInt32(iDataReaderMain["iEndDate"]),
                        Val0 = Convert.ToDecimal(iDataReaderMain["fVal0"]),
                        Val1 = Convert.ToDecimal(iDataReaderMain["fVal1"]),
                        Val2 = Convert.ToDecimal(iDataReaderMain["fVal2"]),
                        Val3 = Convert.ToDecimal(iDataReaderMain["fVal3"]),
                        Val4 = Convert.ToDecimal(iDataReaderMain["fVal4"]),
                        Val5 = Convert.ToDecimal(iDataReaderMain["fVal5"]),
                        Val6 = Convert.ToDecimal(iDataReaderMain["fVal6"]),
                        Val7 = Convert.ToDecimal(iDataReaderMain["fVal7"]),
                        Val8 = Convert.ToDecimal(iDataReaderMain["fVal8"]),
                        Val9 = Convert.ToDecimal(iDataReaderMain["fVal9"]),
                        Val10 = Convert.ToDecimal(iDataReaderMain["fVal10"]),
                        Val11 = Convert.ToDecimal(iDataReaderMain["fVal11"]),
                        Val12 = Convert.ToDecimal(iDataReaderMain["fVal12"]),
                        Val13 = Convert.ToDecimal(iDataReaderMain["fVal13"]),
                        LocatoinId = Convert.ToInt16(iDataReaderMain["LocationId"]),
                        AuthStatus = Convert.ToInt16(iDataReaderMain["iAuthStatus"])

                    });

                }

                iDataReaderMain.Close();
                l_dbconnectionProcess.Close();
            }
            catch (Exception Ex)
            {
                // Failures are appended to PriceBookLog.txt with the current time and message, and
                // then strErrorMsg carries the message back to the caller.
                FConvert.LogFile("PriceBookLog.txt", string.Format("GetPriceBookDetails_Excel : {0} : {1} : {2}", DateTime.Now, Ex.Message, ""));
                if (l_dbconnectionProcess != null && l_dbconnectionProcess.State == System.Data.ConnectionState.Open)
                    l_dbconnectionProcess.Close();
                strErrorMsg = Ex.Message;
            }
            finally
            {
                // The finally block closes the connection again only if it is still open, so the
                // close in the catch block and this one never close twice.
                if (l_dbconnectionProcess != null && l_dbconnectionProcess.State == System.Data.ConnectionState.Open)
                    l_dbconnectionProcess.Close();
                // ActionType is set to Success on both paths; only Result is set to
                // RecordSuccessfullyExported, and only when strErrorMsg is still empty, so Result
                // is what tells a failed export apart.
                if (bAuditLog)
                {
                    objSecurityLog.ActionType = AuditActionType.Success;
                    objSecurityLog.RecordId = iPriceBookId;
                    if (strErrorMsg == String.Empty)
                        objSecurityLog.Result = (int)ExceptionCodes.RecordSuccessfullyExported;
                    iSecurityLog = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iSecurityLog, m_objCalType);
                }
            }
            return lstPriceBookExport.ToArray();
        }

        /// <summary>
        /// Reads the saved import column mapping, the rows of mCore_ImportFieldsMapping with
        /// iScreenType 0, as pairs of the local field name (sActualFieldName) and the external file
        /// column name (sMappingFieldName). There is no ORDER BY, so the list order is whatever the
        /// server returns. A null column becomes an empty string through DBNull.ToString. On error,
        /// strErrorMsg is set and the pairs read so far are returned.
        /// </summary>
        public List<ImportExternalFile> GetPricebookMapping(int iCompanyId, ref int iErrorNo, ref string strErrorMsg)
        {

            List<ImportExternalFile> lstPbImportMapping = new List<ImportExternalFile>();           
            DbConnection l_dbconnectionProcess = null;
            try
            {
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
                l_dbconnectionProcess = m_objDB.CreateConnection();
                l_dbconnectionProcess.Open();
                var query = string.Format("select * from mCore_ImportFieldsMapping where iScreenType =0");
                var iDataReaderMain = m_objDB.ExecuteReader(CommandType.Text, query);

                while (iDataReaderMain.Read())
                {
                    lstPbImportMapping.Add(new ImportExternalFile
                    {
                        LocalFieldName = iDataReaderMain["sActualFieldName"].ToString(),
                        ExternalFieldName = iDataReaderMain["sMappingFieldName"].ToString()
                    });
                }
                iDataReaderMain.Close();
                l_dbconnectionProcess.Close();
                return lstPbImportMapping;
            }
            catch (Exception Ex)
            {

                strErrorMsg = Ex.Message;
                return lstPbImportMapping;
            }
        }
        /// <summary>
        /// Replaces the whole iScreenType 0 mapping by deleting every existing row and then
        /// inserting one row per list entry. An empty list therefore clears the mapping and returns
        /// true. The delete and inserts are separate commands, so a failure after the delete,
        /// including a null list, leaves the mapping empty or partly written and returns false with
        /// the message in strErrorMsg.
        /// </summary>
        public bool SavePriceBookMapping(int iCompanyId, List<ImportExternalFile> lstPbImportMapping, ref int iErrorNo, ref string strErrorMsg)
        {
            DbConnection l_dbconnectionProcess = null;
            try
            {
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
                l_dbconnectionProcess = m_objDB.CreateConnection();
                l_dbconnectionProcess.Open();
                string strQuery = string.Empty;
                strQuery = string.Format("delete from mCore_ImportFieldsMapping where iScreenType =0");
                m_objDB.ExecuteNonQuery(CommandType.Text, strQuery);
                for (int i = 0; i < lstPbImportMapping.Count; i++)
                {
                    // The screen type is formatted into the text as 0, while both names are passed
                    // as parameters, so any characters in the field names are stored exactly as
                    // given.
                    strQuery = string.Format(@"insert into mCore_ImportFieldsMapping(iScreenType,sActualFieldName,sMappingFieldName)
                    values({0},@sActualFieldName,@sMappingFieldName)", 0);
                    using (DbCommand objCommand = m_objDB.GetSqlStringCommand(strQuery))
                    {
                        // A null field name is stored as an empty string rather than a database
                        // null, so reading it back gives "" either way.
                        m_objDB.AddInParameter(objCommand, "@sActualFieldName", DbType.String, (object)lstPbImportMapping[i].LocalFieldName ?? string.Empty);
                        m_objDB.AddInParameter(objCommand, "@sMappingFieldName", DbType.String, (object)lstPbImportMapping[i].ExternalFieldName ?? string.Empty);
                        m_objDB.ExecuteNonQuery(objCommand);
                    }
                }
                l_dbconnectionProcess.Close();
                return true;
            }
            catch (Exception Ex)
            {

                strErrorMsg = Ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Builds a text naming the masters a price book detail refers to, looked up by id in a
        /// MastersData[] payload given as XML. Product, Account, Unit and then the inventory tag
        /// are added in that order, each only when the payload has a section for that master type.
        /// A missing id or a duplicate section makes SingleOrDefault or the .Name access throw, and
        /// the method then sets strErrorMsg and returns null.
        /// </summary>
        private string GetManualImportLogDetails(PriceBookDetails objPBDetails, string strMasterXml, int iMasterTypeId, int iMasterId, int iMasterTagId, string strInvTagName, ref string strErrorMsg)
        {
            try
            {
                // Text without "utf-8" is treated as entity-encoded: the MastersExport root is
                // renamed to ArrayOfMastersData, which is the root name XmlSerializer expects for
                // MastersData[], an XML declaration is put in front, and &lt; and &gt; are turned
                // back into markup. Text that already has a declaration only loses the
                // MastersExport wrapper tags.
                if (!strMasterXml.Contains("utf-8"))
                {
                    strMasterXml = strMasterXml.Replace("<MastersExport>", "<ArrayOfMastersData>");
                    strMasterXml = strMasterXml.Replace("</MastersExport>", "</ArrayOfMastersData>");

                    if (strMasterXml.IndexOf("&gt;") == 0)
                        strMasterXml = string.Format("{0}{1}", "<?xml version=\"1.0\" encoding=\"utf-8\"?", strMasterXml);
                    else
                        strMasterXml = string.Format("{0}{1}", "<?xml version=\"1.0\" encoding=\"utf-8\"?>", strMasterXml);

                    // Unescaping happens after the tags are renamed, so only MastersExport tags
                    // written as literal markup are renamed; tags that were still entity-encoded
                    // keep their original name.
                    strMasterXml = strMasterXml.Replace("&lt;", "<");
                    strMasterXml = strMasterXml.Replace("&gt;", ">");
                }
                else
                {
                    strMasterXml = strMasterXml.Replace("<MastersExport>", "");
                    strMasterXml = strMasterXml.Replace("</MastersExport>", "");
                }
                List<string> lststrlst = new List<string>();

                MastersData[] arrMasterData = null;

                arrMasterData = DeserializeFromXml<MastersData[]>(strMasterXml);
                var strexistingmasters = string.Empty;

                // Section 2 is labelled Product, section 1 Account (the lookup also accepts type
                // 50), section 11 Unit, and the iMasterTagId section is labelled with
                // strInvTagName.
                if (arrMasterData.Where(p => p.iMasterTypeId == 2).Count() != 0)
                    lststrlst.Add("Product : " + arrMasterData.SingleOrDefault(p => p.iMasterTypeId == 2).arrMasterIdNameCode.SingleOrDefault(p => p.iMasterId == objPBDetails.ProductId).Name);


                if (arrMasterData.Where(p => p.iMasterTypeId == 1).Count() != 0)
                    lststrlst.Add("Account : " + arrMasterData.SingleOrDefault(p => p.iMasterTypeId == 1 || p.iMasterTypeId == 50).arrMasterIdNameCode.SingleOrDefault(p => p.iMasterId == objPBDetails.AccountId).Name);


                if (arrMasterData.Where(p => p.iMasterTypeId == 11).Count() != 0)
                    lststrlst.Add("Unit : " + arrMasterData.SingleOrDefault(p => p.iMasterTypeId == 11).arrMasterIdNameCode.SingleOrDefault(p => p.iMasterId == objPBDetails.UnitId).Name);


                // The tag name is added only when the detail has a non-zero TagId, so untagged
                // rows never look up a tag id.
                if (arrMasterData.Where(p => p.iMasterTypeId == iMasterTagId).Count() != 0 && objPBDetails.TagId != 0)
                    lststrlst.Add(strInvTagName + "  : " + arrMasterData.SingleOrDefault(p => p.iMasterTypeId == iMasterTagId).arrMasterIdNameCode.SingleOrDefault(p => p.iMasterId == objPBDetails.TagId).Name);


                // When the payload has a section for iMasterTypeId, the message starts with the
                // product name from section 2 followed by the failure text; otherwise it starts
                // with the newline added below.
                if (arrMasterData.Where(p => p.iMasterTypeId == iMasterTypeId).Count() != 0)
                    strexistingmasters = arrMasterData.SingleOrDefault(p => p.iMasterTypeId == 2).arrMasterIdNameCode.SingleOrDefault(p => p.iMasterId == objPBDetails.ProductId).Name + "::Product import failed  \n following masters is not exists \n";
                // The names are joined with "," and no spaces, for example "P1::Product import
                // failed ... \n\nProduct : Pen,Account : Acme,Unit : Box".
                strexistingmasters = strexistingmasters + "\n" + string.Join(",", lststrlst.ToArray());
                return strexistingmasters;
            }
            catch (Exception Ex)
            {
                strErrorMsg = Ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Deserializes xml into T with an XmlSerializer built for typeof(T), reading through a
        /// StringReader that is disposed afterwards. Malformed XML or a root name that does not
        /// match T raises InvalidOperationException, and the catch passes it on unchanged with its
        /// stack trace kept by "throw;", so callers such as GetManualImportLogDetails must handle
        /// it.
        /// </summary>
        public T DeserializeFromXml<T>(string xml)
        {
            try
            {
                T result;
                XmlSerializer ser = new XmlSerializer(typeof(T));
                using (TextReader tr = new StringReader(xml))
                {
                    result = (T)ser.Deserialize(tr);
                }
                return result;
            }
            catch (Exception)
            {
                throw;
            }
        }


    }
}
