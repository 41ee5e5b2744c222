/*
 * Imports buyer or seller price books and remaps the master ids in each detail row to the ids
 * generated in this company. Both overloads call MasterGeneration.GetNewMasterIds on the first
 * master XML string to get old-to-new id mappings, then rewrite the product, account, tag and unit
 * ids of each detail row. The first overload reads headers and details from an XML file on disk.
 * It saves each header with its details inside its own transaction. The second overload takes
 * headers and master strings already parsed, drops any detail it cannot fully remap, logs what it
 * dropped, and saves the rest. Both record the import in the audit log before and after the work
 * when auditing is on, and report failures through iErrorNo and strErrorMsg.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

using System.Xml.Linq;

using Focus.Common.DataStructs;
using Focus.CoreMasters.DataStructs;
using Focus.Common;

using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Masters.DataStructs;
using Focus.Masters.BL;
using Focus.Common.BL;
using Focus.DatabaseFactory;
using Focus.Pronghorn.BL;


namespace Focus.CoreMasters.BL
{
    public partial class PriceBook : IPriceBook
    {
        /// <summary>
        /// File-based import. On return, lstMasterIdCollection holds the mappings generated from
        /// the file's master XML, if it had any. iErrorNo and strErrorMsg are set here and may also
        /// be set by the save routines. Only the last saved header's id reaches the audit record.
        /// </summary>
        public void ImportPriceBookFromXML(string strPriceBookXML, PriceBookType PBType,string strImportPath,
                                           int iCompanyId,
                                           ref List<MasterIdCollection> lstMasterIdCollection, 
                                           ref int iErrorNo, ref string strErrorMsg,bool bIsServer)
        {
            // Declared outside the try so the outer finally can close it. Each pass of the save
            // loop reassigns it.
            DbConnection Obj_Connection = null ;
            int iAuditLogId = 0;
            // Writes an Insert audit entry before any work is done. The id it returns is reused by
            // the Update call in the finally, so both calls describe the same import.
            if (bAuditLog)
            {
                objUtilities = new Utilities();
                objSecurityLog = new SecurityLog();
                objSecurityLog.ActionId = LogActions.MANUAL_IMPORT;
                objSecurityLog.ActionType = AuditActionType.Insert;
                objSecurityLog.LogId = iLogId;
                objSecurityLog.ModuleId = MenuTypes.MASTER;
                objSecurityLog.RecordId = 0 ;
                // Buyer books log under the buyer price book screen. Every other type logs under
                // the seller screen.
                objSecurityLog.ScreenId = (PBType == PriceBookType.Buyer)?ScreenId.BUYER_PB:ScreenId.SELLER_PB;
                objSecurityLog.Source = iAuditSource;
                iAuditLogId = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iAuditLogId, m_objCalType);                
            }
            // Holds the id from the most recent header save. It stays 0 if the file is missing,
            // parsing fails, or no header saves.
            int iPBHeaderId = 0;
            try
            {
                XDocument xmlDataDocument = null;
                // The file name is appended straight to strImportPath, so the path must already
                // end with a directory separator. If the file is missing the method returns
                // quietly, but the finally still runs, so the audit entry is updated with record
                // id 0.
                if (PBType == PriceBookType.Buyer)
                {
                    if (File.Exists(strImportPath + "BuyerPriceBookData.xml"))
                        xmlDataDocument = XDocument.Load(strImportPath + "BuyerPriceBookData.xml");
                    else
                        return;
                }
                else
                {
                    if (File.Exists(strImportPath + "SellerPriceBookData.xml"))
                        xmlDataDocument = XDocument.Load(strImportPath + "SellerPriceBookData.xml");
                    else
                        return;
                }


                ImportDataFrmXMLToDB objFromXML = new ImportDataFrmXMLToDB();

                MasterGeneration objMasterGeneration = new MasterGeneration(iCompanyId);
                ReturnMessege objReturnMessege = new ReturnMessege();

                MasterIdCollection[] arrMasterIdColletion = new MasterIdCollection[0];

                // Collects the MastersFromPriceBook text of every PriceBook element, using an
                // empty string where that element is absent. Only the first entry is used below.
                List<string> MasterXML = (from _priceBook in xmlDataDocument.Descendants("PriceBook")
                                          select _priceBook.Element("MastersFromPriceBook") != null ? _priceBook.Element("MastersFromPriceBook").Value : string.Empty).ToList();

                // With no master XML, no mappings are generated, MasterIdCollection is never
                // assigned here, and the remap block below is skipped.
                if (MasterXML != null && MasterXML.Count > 0)
                {
                    if (MasterXML[0] != string.Empty)
                    {
                        objFromXML.XMLValue = MasterXML[0];

                        // Passes the caller's earlier mappings to the import object, or an empty
                        // array when the list is null. The ref list is then replaced by the newly
                        // generated mappings.
                        objFromXML.MasterIdCollections = lstMasterIdCollection != null ? lstMasterIdCollection.ToArray() : new Common.DataStructs.MasterIdCollection[0];
                        if (objFromXML.XMLValue != null && objFromXML.XMLValue.Trim().Length > 0)
                        {
                            // Turns the master XML into one MasterIdCollection per master type.
                            // Each collection pairs OldMasterId with NewMasterId, and the loops
                            // below use these pairs to rewrite the detail rows.
                            objReturnMessege.MasterIdCollection = objMasterGeneration.GetNewMasterIds(objFromXML.XMLValue, objFromXML.SourceLocationId, iCompanyId,false);
                            lstMasterIdCollection = objReturnMessege.MasterIdCollection.ToList();
                        }
                    }
                }
                // ToList parses every header and detail at once. A missing attribute or element
                // makes .Value throw NullReferenceException, and a bad number or boolean makes
                // Convert throw. Either way the outer catch aborts the import before anything is
                // saved.
                List<PriceBookHeader> lstPriceBooks = (from _priceBook in xmlDataDocument.Descendants("PriceBookHeader")
                                                       select new PriceBookHeader
                                                       {
                                                           // Booleans must parse with Convert.ToBoolean, such
                                                           // as "True" or "false". The header's PriceBookType
                                                           // stays a string and is later compared with "Buyer".
                                                           PriceBookId = Convert.ToInt32(_priceBook.Attribute("PriceBookId").Value),
                                                           PriceBookName = Convert.ToString(_priceBook.Attribute("PriceBookName").Value),
                                                           PriceBookType = _priceBook.Attribute("PriceBookType").Value,
                                                           CustomizeDisplay = Convert.ToInt16(_priceBook.Attribute("CustomizeDisplay").Value),
                                                           LocationId = Convert.ToInt32(_priceBook.Attribute("LocationId").Value),
                                                           Active = Convert.ToBoolean(_priceBook.Attribute("Active").Value),
                                                           MarkDeleted = Convert.ToBoolean(_priceBook.Attribute("MarkDeleted").Value),
                                                           ModifiedDate = Convert.ToInt64(_priceBook.Attribute("ModifiedDate").Value),
                                                           SyncReceivedDate = Convert.ToInt64(_priceBook.Attribute("SyncReceivedDate").Value),
                                                           EditingLocation = Convert.ToInt32(_priceBook.Attribute("EditingLocation").Value),
                                                           EditedFrom = Convert.ToBoolean(_priceBook.Attribute("EditedFrom").Value),
                                                           PBDetails = (from _priceBookDet in _priceBook.Descendants("PriceBookDetails")
                                                                        select new PriceBookDetails()
                                                                        {
                                                                            // Descendants collects every PriceBookDetails
                                                                            // element nested anywhere under this header. The
                                                                            // detail LocationId goes through ToInt16, so values
                                                                            // outside -32768..32767 throw. The detail's
                                                                            // edited-from flag is read from an element spelled
                                                                            // "Editedfrom"; XML names are case-sensitive, so it
                                                                            // must be spelled exactly that way.
                                                                            ProductId = Convert.ToInt32(_priceBookDet.Element("ProductId").Value),
                                                                            AccountId = Convert.ToInt32(_priceBookDet.Element("AccountId").Value),
                                                                            TagId = Convert.ToInt32(_priceBookDet.Element("TagId").Value),
                                                                            CurrencyId = Convert.ToInt32(_priceBookDet.Element("CurrencyId").Value),
                                                                            StartDate = Convert.ToInt32(_priceBookDet.Element("StartDate").Value),
                                                                            EndDate = Convert.ToInt32(_priceBookDet.Element("EndDate").Value),
                                                                            UnitId = Convert.ToInt32(_priceBookDet.Element("UnitId").Value),
                                                                            MaxQty = Convert.ToDecimal(_priceBookDet.Element("MaxQty").Value),
                                                                            MinQty = Convert.ToDecimal(_priceBookDet.Element("MinQty").Value),

                                                                            Val0 = Convert.ToDecimal(_priceBookDet.Element("Val0").Value),
                                                                            Val1 = Convert.ToDecimal(_priceBookDet.Element("Val1").Value),
                                                                            Val2 = Convert.ToDecimal(_priceBookDet.Element("Val2").Value),
                                                                            Val3 = Convert.ToDecimal(_priceBookDet.Element("Val3").Value),
                                                                            Val4 = Convert.ToDecimal(_priceBookDet.Element("Val4").Value),
                                                                            Val5 = Convert.ToDecimal(_priceBookDet.Element("Val5").Value),
                                                                            Val6 = Convert.ToDecimal(_priceBookDet.Element("Val6").Value),
                                                                            Val7 = Convert.ToDecimal(_priceBookDet.Element("Val7").Value),
                                                                            Val8 = Convert.ToDecimal(_priceBookDet.Element("Val8").Value),
                                                                            Val9 = Convert.ToDecimal(_priceBookDet.Element("Val9").Value),
                                                                            Val10 = Convert.ToDecimal(_priceBookDet.Element("Val10").Value),
                                                                            Val11 = Convert.ToDecimal(_priceBookDet.Element("Val11").Value),
                                                                            Val12 = Convert.ToDecimal(_priceBookDet.Element("Val12").Value),
                                                                            Val13 = Convert.ToDecimal(_priceBookDet.Element("Val13").Value),
                                                                            MarkDeleted = Convert.ToBoolean(_priceBookDet.Element("MarkDeleted").Value),
                                                                            LocatoinId = (int)Convert.ToInt16(_priceBookDet.Element("LocationId").Value),
                                                                            EditedFrom = Convert.ToBoolean(_priceBookDet.Element("Editedfrom").Value),
                                                                            CreatedDate = Convert.ToInt64(_priceBookDet.Element("CreatedDate").Value),
                                                                            ModifiedDate = Convert.ToInt64(_priceBookDet.Element("ModifiedDate").Value),
                                                                            SyncReceivedDate = Convert.ToInt64(_priceBookDet.Element("SyncReceivedDate").Value),
                                                                            EditingLocation = Convert.ToInt32(_priceBookDet.Element("EditingLocation").Value),
                                                                            CreatedBy = Convert.ToInt32(_priceBookDet.Element("CreatedBy").Value),
                                                                            ModifiedBy = Convert.ToInt32(_priceBookDet.Element("ModifiedBy").Value),

                                                                        }).ToArray()
                                                       }).ToList();


                // Remaps ids only when mappings exist. For each header, every mapping collection
                // is checked, and the id field is chosen by the collection's MasterTypeId.
                if (objReturnMessege != null && objReturnMessege.MasterIdCollection != null && lstPriceBooks != null)
                {

                    int NewId = 0;
                    for (int i = 0; i < lstPriceBooks.Count; i++)
                    {
                        // The same array is reassigned for each header, so every header is
                        // remapped against the same set of mappings.
                        arrMasterIdColletion = objReturnMessege.MasterIdCollection;

                        for (int m = 0; m < arrMasterIdColletion.Length; m++)
                        {
                            // Master type ids 1 and 50 rewrite account ids, 2 rewrites product
                            // ids, and 11 rewrites unit ids, as the inline labels mark. The tag
                            // field is matched against a preference value instead of a fixed
                            // number.
                            int MasterId = arrMasterIdColletion[m].MasterTypeId;
                            //Account
                            if (MasterId == 1 || MasterId == 50)
                            {
                                for (int j = 0; j < lstPriceBooks[i].PBDetails.Length; j++)
                                {
                                    try
                                    {
                                        // Zero ids are left alone. The lambda reads i and j
                                        // immediately, so capturing the loop variables is
                                        // harmless. SingleOrDefault throws when an old id has more
                                        // than one mapping, and the empty catch then leaves that
                                        // row's id as it was.
                                        if (lstPriceBooks[i].PBDetails[j].AccountId != 0)
                                        {
                                            NewId = arrMasterIdColletion[m].MasterIDs.SingleOrDefault(p => p.OldMasterId == lstPriceBooks[i].PBDetails[j].AccountId).NewMasterId;
                                            lstPriceBooks[i].PBDetails[j].AccountId = NewId;
                                        }
                                    }
                                    catch { };
                                }
                            }

                            //Product
                            if (MasterId == 2)
                            {
                                for (int j = 0; j < lstPriceBooks[i].PBDetails.Length; j++)
                                {
                                    try
                                    {
                                        if (lstPriceBooks[i].PBDetails[j].ProductId != 0)
                                        {
                                            NewId = arrMasterIdColletion[m].MasterIDs.SingleOrDefault(p => p.OldMasterId == lstPriceBooks[i].PBDetails[j].ProductId).NewMasterId;
                                            lstPriceBooks[i].PBDetails[j].ProductId = NewId;
                                        }
                                    }
                                    catch { }
                                }
                            }
                            //Tag
                            int PreferenceDefaultTag = new Focus.Common.BL.COptionbase().GetPreferenceValue((byte)BxPreferences.BX_SITE, lstPriceBooks[i].PriceBookType == "Buyer" ? (int)Preferences.DefaultSalesTag : (int)Preferences.DefaultPurchaseTag, iCompanyId);
                            // The tag master type comes from a site preference: DefaultSalesTag
                            // for buyer books, DefaultPurchaseTag otherwise. It is read again for
                            // each header and collection. Example: if the preference returns 7,
                            // only the collection with MasterTypeId 7 remaps tag ids.
                            if (MasterId == PreferenceDefaultTag)
                            {
                                for (int j = 0; j < lstPriceBooks[i].PBDetails.Length; j++)
                                {
                                    try
                                    {
                                        if (lstPriceBooks[i].PBDetails[j].TagId != 0)
                                        {
                                            NewId = arrMasterIdColletion[m].MasterIDs.SingleOrDefault(p => p.OldMasterId == lstPriceBooks[i].PBDetails[j].TagId).NewMasterId;
                                            lstPriceBooks[i].PBDetails[j].TagId = NewId;
                                        }
                                    }
                                    catch { }
                                }


                            }
                            //Unit
                            if (MasterId == 11)
                            {
                                for (int j = 0; j < lstPriceBooks[i].PBDetails.Length; j++)
                                {
                                    try
                                    {
                                        if (lstPriceBooks[i].PBDetails[j].UnitId != 0)
                                        {
                                            NewId = arrMasterIdColletion[m].MasterIDs.SingleOrDefault(p => p.OldMasterId == lstPriceBooks[i].PBDetails[j].UnitId).NewMasterId;
                                            lstPriceBooks[i].PBDetails[j].UnitId = NewId;
                                        }
                                    }
                                    catch { }
                                }

                            }

                        }                        
                    }
                }

                // Each header gets its own connection and transaction. A failure on one header
                // rolls back only that header and the loop moves on to the next.
                foreach (PriceBookHeader item in lstPriceBooks)
                {
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

                DbTransaction Obj_DbTransaction = null;
                Obj_Connection = null;
                try
                {
                    try
                    {
                    Obj_Connection = m_objDB.CreateConnection();
                    Obj_Connection.Open();
                    // ReadCommitted isolation. The header and its details are written in this one
                    // transaction, so they are committed or rolled back together.
                    Obj_DbTransaction = Obj_Connection.BeginTransaction(IsolationLevel.ReadCommitted);
                    // Returns the new header id. A value of 0 or less means the header was not
                    // saved. The book's ModifiedDate is passed in both of the last two date
                    // positions.
                    iPBHeaderId = SavePriceBookHeader_Import(Obj_DbTransaction, item.PriceBookName,
                                                        item.CustomizeDisplay,
                                                        item.Active,
                                                        item.LocationId,
                                                        item.MarkDeleted, (item.PriceBookType == "Buyer") ? true : false, item.ModifiedDate, item.SyncReceivedDate,
                                                        item.EditingLocation,
                                                        ref iErrorNo, ref strErrorMsg, item.EditedFrom,
                                                        bIsServer,item.CreatedDate,item.ModifiedDate, item.sAbbr);

                    // Details are saved only under a header that received a positive id. iRecordId
                    // is always 0 when passed.
                    if (iPBHeaderId > 0)
                    {
                        int iRecordId = 0;
                        	SavePriceBookDetails_Import(Obj_DbTransaction, iPBHeaderId, item.PBDetails,
                                                            (item.PriceBookType == "Buyer") ? true : false,
                                                            iRecordId,  
                                                            ref iErrorNo, ref strErrorMsg, bIsServer);
                         

                        // Commit happens after the details call returns without throwing. Any
                        // error that call reports through the ref parameters does not stop the
                        // commit.
                        Obj_DbTransaction.Commit();
                        
                    }
                    else
                    {
                        // A header id of 0 or less rolls back the transaction, so no part of this
                        // book is kept.
                        Obj_DbTransaction.Rollback();
                       
                    }
                    }
                    catch
                    {
                        // Errors from opening, saving or committing are swallowed here, after the
                        // rollback and close. They are not raised to the outer catch, so the loop
                        // continues with the next header.
                        Obj_DbTransaction.Rollback();
                        Obj_Connection.Close();
                    }
                }
                finally
                {
                    // Runs after every header, whether it was saved or not. When sockets are used
                    // and price-book sync is enabled for the company, the socket settings are
                    // reloaded.
                    if (ProngHorn.USESOCKET(iCompanyId) && ProngHorn.GetSocketFlag(iCompanyId).PriceBookEnabled)
                        ProngHorn.ReloadSettingsSocket(48, iCompanyId);
                    // Closes the per-header connection unless the catch already closed it.
                    if (Obj_Connection.State == ConnectionState.Open)
                        Obj_Connection.Close();
                }



                }

            }

            catch (Exception e)
            {
                // Any exception that reaches here stops the import. Headers committed before it
                // stay committed. The message is returned to the caller and appended, with a
                // timestamp, to PriceBookLog.txt.
                iErrorNo = 1;
                strErrorMsg = e.Message;

                FConvert.LogFile("PriceBookLog.txt", string.Format("ImportPriceBookFromXML : {0} : {1} : {2}", System.DateTime.Now, e.Message, ""));
            }

            finally
            {
                // Runs even after the early return for a missing file. Obj_Connection is null
                // then, which the null check allows for.
                if (Obj_Connection != null && Obj_Connection.State == ConnectionState.Open)
                    Obj_Connection.Close();
                // Turns the opening Insert audit entry into an Update and records the last header
                // id.
                if (bAuditLog)
                {
                    objSecurityLog.ActionType = AuditActionType.Update;
                    objSecurityLog.RecordId = iPBHeaderId;
                    // Result is set to -1 only when strErrorMsg is exactly empty. Otherwise it
                    // keeps whatever value the log object already held.
                    if (strErrorMsg == string.Empty)
                        objSecurityLog.Result = 0 - 1;

                    iAuditLogId = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iAuditLogId,m_objCalType);
                }
            }
        }

        /// <summary>
        /// Manual import from already-parsed headers. A detail is kept only if its product maps to
        /// a nonzero new id and each nonzero account, tag and unit id maps too. Dropped rows are
        /// written to PriceBookLog.txt. Errors reach the caller through iErrorNo and strErrorMsg.
        /// </summary>
        public void ImportPriceBookFromXML(string strPriceBookXML, PriceBookType PBType, int iCompanyId, 
                                            List<PriceBookHeader> lstPriceBooks,
                                            List<string> lstMasterString,
                                            ref int iErrorNo, ref string strErrorMsg)
        {
            // Never assigned in this method, so the save calls below receive it as it stands.
            DbTransaction Obj_DbTransaction = null;
            DbConnection Obj_Connection = null;
            int iAuditLogId = 0;
            if (bAuditLog)
            {
                objUtilities = new Utilities();
                objSecurityLog = new SecurityLog();
                objSecurityLog.ActionId = LogActions.MANUAL_IMPORT;
                objSecurityLog.ActionType = AuditActionType.Insert;
                objSecurityLog.LogId = iLogId;
                objSecurityLog.ModuleId = MenuTypes.MASTER;
                objSecurityLog.RecordId = 0;
                objSecurityLog.ScreenId = (PBType == PriceBookType.Buyer) ? ScreenId.BUYER_PB : ScreenId.SELLER_PB;
                objSecurityLog.Source = iAuditSource;
                iAuditLogId = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iAuditLogId, m_objCalType);
            }
            int iPBHeaderId = 0;
            try
            {              

                ImportDataFrmXMLToDB objFromXML = new ImportDataFrmXMLToDB();

                MasterGeneration objMasterGeneration = new MasterGeneration(iCompanyId);
                ReturnMessege objReturnMessege = new ReturnMessege();
               
                // Only the first master string is used, both to generate mappings and, as
                // TransType, as the text passed to each dropped-row log entry.
                List<string> MasterXML = lstMasterString;


                // Local to this overload; unlike the file overload, the generated mappings are not
                // handed back to the caller.
                List<MasterIdCollection> lstMasterIdCollection = null;
                string TransType = "";
                if (MasterXML != null && MasterXML.Count > 0)
                {
                    if (MasterXML[0] != string.Empty)
                    {
                        objFromXML.XMLValue = MasterXML[0];
                        TransType = objFromXML.XMLValue;

                        if (objFromXML.XMLValue != null && objFromXML.XMLValue.Trim().Length > 0)
                        {
                            objReturnMessege.MasterIdCollection = objMasterGeneration.GetNewMasterIds(objFromXML.XMLValue, objFromXML.SourceLocationId,  iCompanyId,false);
                            lstMasterIdCollection = objReturnMessege.MasterIdCollection.ToList();
                        }
                    }
                }


                // Holds the master type id of the tag for the current header. It is also passed to
                // the log helper for each dropped row.
                int iTagValue = 0;
              
                StringBuilder sbManualImport = new StringBuilder();
                List<PriceBookDetails> LstPriceBookDetails = new List<PriceBookDetails>();
                string strMasterType = string.Empty;
                string strSQLTagName = string.Empty;
                // Without mappings nothing is remapped or saved. The header list is returned as it
                // came in.
                if (objReturnMessege != null && objReturnMessege.MasterIdCollection != null && lstPriceBooks != null)
                {
                    for(int k=0;k<lstPriceBooks.Count();k++)
                    {
                    // DefaultSalesTag for buyer books, DefaultPurchaseTag otherwise. For example,
                    // if it returns 7, tag ids are remapped through the collection with
                    // MasterTypeId 7.
                    iTagValue = new Focus.Common.BL.COptionbase().GetPreferenceValue((byte)BxPreferences.BX_SITE, lstPriceBooks[k].PriceBookType == "Buyer" ? (int)Preferences.DefaultSalesTag : (int)Preferences.DefaultPurchaseTag, iCompanyId);

                    m_objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                    using (DbConnection objTagConnection = m_objDB.CreateConnection())
                    {
                    objTagConnection.Open();
                    // Reads the display name of the tag master type, used only in log entries for
                    // dropped rows.
                    strSQLTagName = string.Format("Select sMasterName from cCore_MasterDef With (ReadUncommitted) where iMasterTypeId= {0}", iTagValue);
                    strMasterType = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, strSQLTagName));
                    objTagConnection.Close();
                    }

                    // Working list for this header's details. Rows that fail to map are removed
                    // from it, and it replaces PBDetails once the loop ends.
                    LstPriceBookDetails = lstPriceBooks[k].PBDetails.ToList();

                        for (int iPriceBookDetails = 0; iPriceBookDetails < lstPriceBooks[k].PBDetails.Count(); iPriceBookDetails++)
                        {
                            // Snapshot of the row's original ids, taken before any remapping, so
                            // log entries show the ids from the source.
                            PriceBookDetails objPriceBookDetails = new PriceBookDetails();
                            objPriceBookDetails.ProductId = lstPriceBooks[k].PBDetails[iPriceBookDetails].ProductId;
                            objPriceBookDetails.AccountId = lstPriceBooks[k].PBDetails[iPriceBookDetails].AccountId;
                            objPriceBookDetails.UnitId = lstPriceBooks[k].PBDetails[iPriceBookDetails].UnitId;
                            objPriceBookDetails.TagId = lstPriceBooks[k].PBDetails[iPriceBookDetails].TagId;
                            int iProd = 0;
                            objPriceBookDetails.CurrencyId = lstPriceBooks[k].PBDetails[iPriceBookDetails].CurrencyId;


                            // Any exception in this chain, or a mapping of 0, leaves iProd at 0.
                            // That covers a missing product collection, a missing or repeated old
                            // id, and more than one product collection.
                            try
                            {
                                iProd = objReturnMessege.MasterIdCollection.SingleOrDefault(p => p.MasterTypeId == (int)MasterType.Product).MasterIDs.SingleOrDefault(p => p.OldMasterId == lstPriceBooks[k].PBDetails[iPriceBookDetails].ProductId).NewMasterId;

                            }
                            catch (Exception)
                            {
                                iProd = 0;
                            }
                           
                            // The product must always map, even when ProductId is 0. An unmapped
                            // row is removed and logged; the rest of its fields are not checked.
                            if (iProd == 0)
                            {
                                // A newline goes before each entry, so the log holds one line per
                                // dropped row. The log helper takes strErrorMsg by ref and may set
                                // it, which affects the audit Result.
                                LstPriceBookDetails.Remove(lstPriceBooks[k].PBDetails[iPriceBookDetails]);
                                sbManualImport.Append("\n");
                                sbManualImport.Append(GetManualImportLogDetails(objPriceBookDetails, TransType, (int)MasterType.Product, objPriceBookDetails.ProductId, iTagValue, strMasterType, ref strErrorMsg));
                            }
                           else 
                           {
                                 lstPriceBooks[k].PBDetails[iPriceBookDetails].ProductId = iProd;

                            // A zero account id is kept as it is.
                            if (lstPriceBooks[k].PBDetails[iPriceBookDetails].AccountId != 0)
                            {

                                int iAccount = 0;
                                try
                                {
                                    // Uses whichever collection has the Account or Organization
                                    // type. If both are present, SingleOrDefault throws, iAccount
                                    // stays 0, and the row is dropped.
                                    iAccount = objReturnMessege.MasterIdCollection.SingleOrDefault(p => p.MasterTypeId == (int)MasterType.Account || p.MasterTypeId == (int)MasterType.Organization).MasterIDs.SingleOrDefault(p => p.OldMasterId == lstPriceBooks[k].PBDetails[iPriceBookDetails].AccountId).NewMasterId;
                                }
                                catch (Exception)
                                {
                                    iAccount = 0;
                                }

                                if (iAccount == 0)
                                {
                                    LstPriceBookDetails.Remove(lstPriceBooks[k].PBDetails[iPriceBookDetails]);
                                    sbManualImport.Append("\n");
                                    sbManualImport.Append(GetManualImportLogDetails(objPriceBookDetails, TransType, (int)MasterType.Account, objPriceBookDetails.AccountId, iTagValue, strMasterType, ref strErrorMsg));
                                    // Skips the tag and unit checks for a row that was already
                                    // dropped.
                                    continue;
                                }
                                lstPriceBooks[k].PBDetails[iPriceBookDetails].AccountId = iAccount;
                            }



                            // A zero tag id is kept as it is.
                            if (lstPriceBooks[k].PBDetails[iPriceBookDetails].TagId != 0)
                            {
                                int iTag = 0;
                                // This lookup has no local catch. If no collection matches the tag
                                // type, or more than one does, the exception ends the whole import
                                // through the outer catch.
                                if (objReturnMessege.MasterIdCollection.SingleOrDefault(p => p.MasterTypeId == iTagValue).MasterIDs.Where(p => p.OldMasterId == lstPriceBooks[k].PBDetails[iPriceBookDetails].TagId).Count() > 0)
                                {
                                    iTag = objReturnMessege.MasterIdCollection.SingleOrDefault(p => p.MasterTypeId == iTagValue).MasterIDs.SingleOrDefault(p => p.OldMasterId == lstPriceBooks[k].PBDetails[iPriceBookDetails].TagId).NewMasterId;
                                }
                                else
                               {
                                    // With no mapping for this old tag id, the row stays in the
                                    // list with its original tag id, and the unit check below is
                                    // skipped for it.
                                    continue;
                                }




                                // An old tag id that maps to 0 drops the row. The tag master type
                                // id is logged as the failing master type.
                                if (iTag == 0)
                                {
                                    LstPriceBookDetails.Remove(lstPriceBooks[k].PBDetails[iPriceBookDetails]);
                                    sbManualImport.Append("\n");
                                    sbManualImport.Append(GetManualImportLogDetails(objPriceBookDetails, TransType, iTagValue, objPriceBookDetails.TagId, iTagValue, strMasterType, ref strErrorMsg));
                                    continue;
                                }
                                lstPriceBooks[k].PBDetails[iPriceBookDetails].TagId = iTag;
                            }




                            // A zero unit id is kept as it is. Any exception in the lookup counts
                            // as unmapped.
                            if (lstPriceBooks[k].PBDetails[iPriceBookDetails].UnitId != 0)
                            {

                                int iUnit = 0;
                                try
                                {
                                    // Needs exactly one Unit collection and exactly one matching
                                    // old id. Otherwise the catch leaves iUnit at 0.
                                    iUnit = objReturnMessege.MasterIdCollection.SingleOrDefault(p => p.MasterTypeId == (int)MasterType.Unit).MasterIDs.SingleOrDefault(p => p.OldMasterId == lstPriceBooks[k].PBDetails[iPriceBookDetails].UnitId).NewMasterId;
                                }
                                catch (Exception)
                                {
                                    iUnit = 0;
                                }

                                // Unit is the last check, so no continue is needed. An unmapped
                                // row is removed and logged the same way as the other masters.
                                if (iUnit == 0)
                                {
                                    LstPriceBookDetails.Remove(lstPriceBooks[k].PBDetails[iPriceBookDetails]);
                                    sbManualImport.Append("\n");
                                    sbManualImport.Append(GetManualImportLogDetails(objPriceBookDetails, lstMasterString[0].ToString(), (int)MasterType.Unit, objPriceBookDetails.UnitId, iTagValue, strMasterType, ref strErrorMsg));
                                }
                                else
                                {
                                    lstPriceBooks[k].PBDetails[iPriceBookDetails].UnitId = iUnit;
                                }
                                }
                            }
                        }

                        // Leaves only the rows that were kept. Remapped ids were written into the
                        // original array entries above.
                        lstPriceBooks[k].PBDetails = LstPriceBookDetails.ToArray();


                    }

                    // The log entry is written only when at least one row was dropped, across all
                    // headers.
                    if (sbManualImport.ToString() != string.Empty)
                        FConvert.LogFile("PriceBookLog.txt", string.Format("Manual-ImportPriceBookFromXML : {0} | \n {1} ", System.DateTime.Now, sbManualImport.ToString()));

                   
                    // Each header opens a new connection. Exceptions for a header are swallowed by
                    // the empty catch, and the loop continues with the next header.
                    foreach (PriceBookHeader item in lstPriceBooks)
                    {
                        m_objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                        try
                        {                            

                            Obj_Connection = m_objDB.CreateConnection();
                            Obj_Connection.Open();

                            // A header whose details were all dropped is not saved at all.
                            if (item.PBDetails.Count() > 0)
                            {
                                // Returns the new header id. A value of 0 or less skips the
                                // details. Errors come back through the ref parameters.
                                iPBHeaderId = SavePriceBookHeader_ManualImport(Obj_DbTransaction, item.PriceBookName,
                                                       item.CustomizeDisplay,
                                                       item.Active,
                                                       item.LocationId,
                                                       item.MarkDeleted, (item.PriceBookType == "Buyer") ? true : false, item.ModifiedDate, item.SyncReceivedDate,
                                                       item.EditingLocation,
                                                       ref iErrorNo, ref strErrorMsg);

                                if (iPBHeaderId > 0)
                                {
                                    int iRecordId = 0;

                                        // Details are saved only under a positive header id.
                                        // iRecordId is always 0 when passed.
                                        SavePriceBookDetails_ManualImport(Obj_DbTransaction, iPBHeaderId, item.PBDetails,
                                                                        (item.PriceBookType == "Buyer") ? true : false,
                                                                        iRecordId,
                                                                        ref iErrorNo, ref strErrorMsg);                                       

                                }

                            }
                        }
                        catch
                        {
                            
                        }

                        finally
                        {
                            // Closes this header's connection before the next header opens a new
                            // one.
                            if (Obj_Connection.State == ConnectionState.Open)
                                Obj_Connection.Close();
                        }


                    }

                }
                    
            }

            catch (Exception e)
            {
                // Reached by exceptions outside the per-header save, such as the tag lookup above.
                // The message goes to the caller and, with a timestamp, to PriceBookLog.txt.
                iErrorNo = 1;
                strErrorMsg = e.Message;

                FConvert.LogFile("PriceBookLog.txt", string.Format("ImportPriceBookFromXML : {0} : {1} : {2}", System.DateTime.Now, e.Message, ""));
            }

            finally
            {
                // Closes a connection left open by an exception that escaped the save loop.
                if (Obj_Connection != null && Obj_Connection.State == ConnectionState.Open)
                    Obj_Connection.Close();
                if (bAuditLog)
                {
                    objSecurityLog.ActionType = AuditActionType.Update;
                    objSecurityLog.RecordId = iPBHeaderId;
                    // Same audit rule as the file import: Result becomes -1 only when strErrorMsg
                    // is exactly empty. RecordId is the last header id assigned.
                    if (strErrorMsg == string.Empty)
                        objSecurityLog.Result = 0 - 1;

                    iAuditLogId = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iAuditLogId,m_objCalType);
                }
            }
        }


      
    }





}
