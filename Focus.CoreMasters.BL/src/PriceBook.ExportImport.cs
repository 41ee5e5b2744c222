/*
 * Moves price books between the database and other forms. ExportPriceBook reads every selling and
 * buying header, with its detail rows not marked deleted, into a PriceBooks object.
 * ImportPriceBook hands each header of such an object to SavePriceBook with its id cleared, and
 * UpdatePriceBookLocations fills a location into headers that have none. The two
 * ExportPriceBookDataToXML overloads write price book data through GetPriceBookDataAsXML into an
 * XML file and add related masters from MasterGeneration; the second also serves that file back in
 * chunks of at most 65536 bytes, keyed by the offset the caller sends back. The first three
 * methods reassign the shared m_objDB for the given company, the XML exports complete in finally
 * the audit entry they opened at start, and most errors are caught, reported through the ref
 * message and logged to PriceBookLog.txt.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.CoreMasters.DataStructs;
using Focus.Common.DataStructs;
using cg = Focus.Common.DataStructs;
using System.Data.SqlClient;
using Focus.Common.BL;
using System.IO;
using System.Xml;
using System.ServiceModel;
using Focus.Masters.BL;
using Focus.Transactions.BL;
using Focus.TranSettings.BL;
using Focus.Masters.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.DataStructs;


namespace Focus.CoreMasters.BL
{
    public partial class PriceBook : IPriceBook
    {
        #region Export
        /// <summary>
        /// Returns selling headers in SellerPriceBook and buying headers in BuyerPriceBook, each
        /// carrying the detail rows whose iPriceBookId matches. On an exception only strErrorMsg is
        /// set, iErrorNo keeps the caller's value, and whatever was filled into objPriceBooks
        /// before the failure is returned.
        /// </summary>
        public PriceBooks ExportPriceBook(int iCompanyId, ref int iErrorNo, ref string strErrorMsg)
        {
            PriceBooks objPriceBooks = new PriceBooks();
            DbConnection dbConn = null;
            String strSQL = String.Empty;
            try
            {
                // Resolves the company database into the m_objDB field, which the other methods
                // here assign again on their own calls.
                m_objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
                DbCommand dbCmd = null;
                dbConn = m_objDB.CreateConnection();
                dbConn.Open();
                // One batch returns four result sets in a fixed order: selling header, selling
                // details, buying header, buying details; the table indexes used below rely on
                // that order. ReadUncommitted reads without waiting on locks. ISNULL turns null
                // values, locations, edited flags and dates into 0, but product, account or vendor
                // tag, tag, currency, dates, quantities, unit and the header location are read
                // unwrapped, so a null there makes Convert throw and the export ends in the catch.
                strSQL = String.Format(@"
                --SELLER PRICE BOOK
                SELECT iPriceBookId, sPriceBookName, bActive, iCustomizeDisplay, iLocationId FROM mCore_SellingPriceBookHeader With (ReadUncommitted);
                SELECT iPriceBookId, iProductId, iAccountId, iTagId, iCurrency, iStartDate, iEndDate, fMinQty, fMaxQty,
                iUnit, ISNULL(fVal0, 0) as fVal0, ISNULL(fVal1, 0) as fVal1, ISNULL(fVal2, 0) as fVal2, 
                ISNULL(fVal3, 0) as fVal3, ISNULL(fVal4, 0) as fVal4, ISNULL(fVal5, 0) as fVal5, ISNULL(fVal6, 0) as fVal6, 
                ISNULL(fVal7, 0) as fVal7, ISNULL(fVal8, 0) as fVal8, ISNULL(fVal9, 0) as fVal9, ISNULL(fVal10, 0) as fVal10, 
                ISNULL(fVal11, 0) as fVal11, ISNULL(fVal12, 0) as fVal12, ISNULL(fVal13, 0) as fVal13,
                ISNULL(iLocationId, 0) as LocationId,ISNULL(bEditedFrom, 0) as EditedFrom,ISNULL(iCreatedDate, 0) as CreatedDate,
                ISNULL(iModifiedDate, 0) as ModifiedDate FROM mCore_SellingPriceBookDetails With (ReadUncommitted) WHERE bMarkDeleted = 0;
                --BUYER PRICE BOOK
                SELECT iPriceBookId, sPriceBookName, bActive, iCustomizeDisplay, iLocationId FROM mCore_BuyingPriceBookHeader With (ReadUncommitted);
                SELECT iPriceBookId, iProductId, iVendorTagId, iTagId, iCurrency, iStartDate, iEndDate, fMinQty, fMaxQty,
                iUnit, ISNULL(fVal0, 0) as fVal0, ISNULL(fVal1, 0) as fVal1, ISNULL(fVal2, 0) as fVal2, 
                ISNULL(fVal3, 0) as fVal3, ISNULL(fVal4, 0) as fVal4, ISNULL(fVal5, 0) as fVal5, ISNULL(fVal6, 0) as fVal6, 
                ISNULL(fVal7, 0) as fVal7, ISNULL(fVal8, 0) as fVal8, ISNULL(fVal9, 0) as fVal9, ISNULL(fVal10, 0) as fVal10, 
                ISNULL(fVal11, 0) as fVal11, ISNULL(fVal12, 0) as fVal12, ISNULL(fVal13, 0) as fVal13,
                ISNULL(iLocationId, 0) as LocationId,ISNULL(bEditedFrom, 0) as EditedFrom,ISNULL(iCreatedDate, 0) as CreatedDate,
                ISNULL(iModifiedDate, 0) as ModifiedDate FROM mCore_BuyingPriceBookDetails With (ReadUncommitted) WHERE bMarkDeleted = 0 ;
                ");
                dbCmd = m_objDB.GetSqlStringCommand(strSQL);
                DataSet ds = new DataSet();
                // The names are given to the result sets in order, though the code below addresses
                // the tables by index 0 to 3.
                m_objDB.LoadDataSet(dbCmd, ds, new string[] { "SellerPBHeader", "SellerPBDet", "BuyerPBHeader","BuyerPBDet" });
                List<PriceBookHeader> objBuyerPriceBookHeader = null;
                List<PriceBookDetails> objBuyerPriceBook = null;
                PriceBookHeader objBuyPBHeader = null;
                // The header lists are built only when at least one table loaded; otherwise both
                // arrays of objPriceBooks stay unset.
                if (ds.Tables.Count > 0)
                {
                    objBuyerPriceBookHeader = new List<PriceBookHeader>();

                    // Seller pass over tables 0 and 1; the variables named objBuyer... are reused
                    // for both passes.
                    foreach (DataRow row in ds.Tables[0].Rows)
                    {
                        objBuyPBHeader = new PriceBookHeader
                        {
                            PriceBookId = Convert.ToInt32(row["iPriceBookId"]),
                            PriceBookName = Convert.ToString(row["sPriceBookName"]),
                            Active = Convert.ToBoolean(row["bActive"]),
                            CustomizeDisplay = Convert.ToInt16(row["iCustomizeDisplay"]),
                            LocationId = Convert.ToInt32(row["iLocationId"]),
                        };

                        // The table's DefaultView is shared, so setting RowFilter replaces the
                        // previous header's filter; for header 5 the filter reads iPriceBookId = 5
                        // and the view then enumerates only that book's rows.
                        DataView dvBuyPBDetail = ds.Tables[1].DefaultView;
                        dvBuyPBDetail.RowFilter = "iPriceBookId = " + objBuyPBHeader.PriceBookId;
                        objBuyerPriceBook = new List<PriceBookDetails>();
                        foreach (DataRowView drv in dvBuyPBDetail)
                        {
                            // Seller details take AccountId from iAccountId. LocatoinId is
                            // converted to Int16, so a location id above 32767 raises
                            // OverflowException and ends the export in the catch.
                            objBuyerPriceBook.Add(new PriceBookDetails
                            {
                                PriceBookId = objBuyPBHeader.PriceBookId,
                                ProductId = Convert.ToInt32(drv["iProductId"]),
                                AccountId = Convert.ToInt32(drv["iAccountId"]),
                                CurrencyId = Convert.ToInt32(drv["iCurrency"]),
                                TagId = Convert.ToInt32(drv["iTagId"]),
                                StartDate = Convert.ToInt32(drv["iStartDate"]),
                                EndDate = Convert.ToInt32(drv["iEndDate"]),
                                MinQty = Convert.ToDecimal(drv["fMinQty"]),
                                MaxQty = Convert.ToDecimal(drv["fMaxQty"]),
                                UnitId = Convert.ToInt32(drv["iUnit"]),
                                Val0 = Convert.ToDecimal(drv["fVal0"]),
                                Val1 = Convert.ToDecimal(drv["fVal1"]),
                                Val2 = Convert.ToDecimal(drv["fVal2"]),
                                Val3 = Convert.ToDecimal(drv["fVal3"]),
                                Val4 = Convert.ToDecimal(drv["fVal4"]),
                                Val5 = Convert.ToDecimal(drv["fVal5"]),
                                Val6 = Convert.ToDecimal(drv["fVal6"]),
                                Val7 = Convert.ToDecimal(drv["fVal7"]),
                                Val8 = Convert.ToDecimal(drv["fVal8"]),
                                Val9 = Convert.ToDecimal(drv["fVal9"]),
                                Val10 = Convert.ToDecimal(drv["fVal10"]),
                                Val11 = Convert.ToDecimal(drv["fVal11"]),
                                Val12 = Convert.ToDecimal(drv["fVal12"]),
                                Val13 = Convert.ToDecimal(drv["fVal13"]),
                                LocatoinId = Convert.ToInt16(drv["LocationId"]),
                                EditedFrom = Convert.ToBoolean(drv["EditedFrom"]),
                                CreatedDate = Convert.ToInt64(drv["CreatedDate"]),
                                ModifiedDate = Convert.ToInt64(drv["ModifiedDate"])
                            });

                            // PBDetails is reassigned after each added row with the list so far,
                            // so it ends as the full list; a header with no matching rows never
                            // has it assigned and keeps the value a new PriceBookHeader starts
                            // with.
                            objBuyPBHeader.PBDetails = objBuyerPriceBook.ToArray();
                        }
                        objBuyerPriceBookHeader.Add(objBuyPBHeader);
                    }
                    objPriceBooks.SellerPriceBook = objBuyerPriceBookHeader.ToArray();


                    // Buyer pass with the same shape over tables 2 and 3, starting a fresh header
                    // list.
                    objBuyerPriceBookHeader = new List<PriceBookHeader>();

                    foreach (DataRow row in ds.Tables[2].Rows)
                    {
                        objBuyPBHeader = new PriceBookHeader
                        {
                            PriceBookId = Convert.ToInt32(row["iPriceBookId"]),
                            PriceBookName = Convert.ToString(row["sPriceBookName"]),
                            Active = Convert.ToBoolean(row["bActive"]),
                            CustomizeDisplay = Convert.ToInt16(row["iCustomizeDisplay"]),
                            LocationId = Convert.ToInt32(row["iLocationId"]),
                        };

                        DataView dvBuyPBDetail = ds.Tables[3].DefaultView;
                        dvBuyPBDetail.RowFilter = "iPriceBookId = " + objBuyPBHeader.PriceBookId;
                        objBuyerPriceBook = new List<PriceBookDetails>();
                        foreach (DataRowView drv in dvBuyPBDetail)
                        {
                            // Buying details have no account column; the vendor tag from
                            // iVendorTagId is stored in AccountId.
                            objBuyerPriceBook.Add(new PriceBookDetails
                            {
                                PriceBookId = objBuyPBHeader.PriceBookId,
                                ProductId = Convert.ToInt32(drv["iProductId"]),
                                AccountId = Convert.ToInt32(drv["iVendorTagId"]),
                                CurrencyId = Convert.ToInt32(drv["iCurrency"]),
                                TagId = Convert.ToInt32(drv["iTagId"]),
                                StartDate = Convert.ToInt32(drv["iStartDate"]),
                                EndDate = Convert.ToInt32(drv["iEndDate"]),
                                MinQty = Convert.ToDecimal(drv["fMinQty"]),
                                MaxQty = Convert.ToDecimal(drv["fMaxQty"]),
                                UnitId = Convert.ToInt32(drv["iUnit"]),
                                Val0 = Convert.ToDecimal(drv["fVal0"]),
                                Val1 = Convert.ToDecimal(drv["fVal1"]),
                                Val2 = Convert.ToDecimal(drv["fVal2"]),
                                Val3 = Convert.ToDecimal(drv["fVal3"]),
                                Val4 = Convert.ToDecimal(drv["fVal4"]),
                                Val5 = Convert.ToDecimal(drv["fVal5"]),
                                Val6 = Convert.ToDecimal(drv["fVal6"]),
                                Val7 = Convert.ToDecimal(drv["fVal7"]),
                                Val8 = Convert.ToDecimal(drv["fVal8"]),
                                Val9 = Convert.ToDecimal(drv["fVal9"]),
                                Val10 = Convert.ToDecimal(drv["fVal10"]),
                                Val11 = Convert.ToDecimal(drv["fVal11"]),
                                Val12 = Convert.ToDecimal(drv["fVal12"]),
                                Val13 = Convert.ToDecimal(drv["fVal13"]),
                                LocatoinId = Convert.ToInt16(drv["LocationId"]),
                                EditedFrom = Convert.ToBoolean(drv["EditedFrom"]),
                                CreatedDate = Convert.ToInt64(drv["CreatedDate"]),
                                ModifiedDate = Convert.ToInt64(drv["ModifiedDate"])
                            });

                            objBuyPBHeader.PBDetails = objBuyerPriceBook.ToArray();
                        }
                        objBuyerPriceBookHeader.Add(objBuyPBHeader);
                        
                    }
                    objPriceBooks.BuyerPriceBook = objBuyerPriceBookHeader.ToArray();

                   

                    dbConn.Close();
                }
            }
            catch (Exception ex)
            {
                // A failure shows only in strErrorMsg, since iErrorNo is not set here.
                strErrorMsg = ex.Message;
                if (dbConn != null && dbConn.State == ConnectionState.Open)
                {
                    dbConn.Close();
                }
                FConvert.LogFile("PriceBookLog.txt", String.Format("ExportPriceBook : {0} : {1} : {2}", DateTime.Now, ex.Message, ""));
            }
            return objPriceBooks;
        }
        #endregion

        #region Import
        /// <summary>
        /// Saves every buying header, then every selling header, through SavePriceBook, passing
        /// true for buying and false for selling. A failing book does not stop the others: its
        /// message is collected, and at the end iErrorNo is 1 with all collected messages if any
        /// book failed. A null objPriceBooks only opens and closes the connection.
        /// </summary>
        public void ImportPriceBook(PriceBooks objPriceBooks, int iCompanyId, ref int iErrorNo, ref string strErrorMsg)
        {
            DbConnection dbConn = null;
            String strSQL = String.Empty;
            try
            {
                m_objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
                dbConn = m_objDB.CreateConnection();
                dbConn.Open();
                String strErrorMsgs = String.Empty;
                int iOratorErrorNo = 0;
                if (objPriceBooks != null)
                {
                    // Every buying header reaches SavePriceBook with PriceBookId 0, not the id it
                    // carried in. A null BuyerPriceBook array makes Select throw, which lands in
                    // the catch before any book is saved.
                    objPriceBooks.BuyerPriceBook = objPriceBooks.BuyerPriceBook.Select(p => { p.PriceBookId = 0; return p; }).ToArray();
                    foreach (PriceBookHeader objbuyPriceBook in objPriceBooks.BuyerPriceBook)
                    {
                        SavePriceBook(iCompanyId, ref iErrorNo, ref  strErrorMsg, objbuyPriceBook, true);
                        if (iErrorNo != 0)
                        {
                            iOratorErrorNo = 1;
                            // Messages are appended with a leading space: failures with messages A
                            // then B give " A B". Resetting strErrorMsg and iErrorNo means the
                            // check above sees only the result of the next SavePriceBook call.
                            strErrorMsgs = string.Format("{0} {1}", strErrorMsgs, strErrorMsg);
                            strErrorMsg = string.Empty;
                            iErrorNo = 0;
                        }
                    }
                    // Selling headers are handled only after all buying ones; a null
                    // SellerPriceBook throws here after the buying books have already gone through
                    // SavePriceBook.
                    objPriceBooks.SellerPriceBook = objPriceBooks.SellerPriceBook.Select(p => { p.PriceBookId = 0; return p; }).ToArray();
                    foreach (PriceBookHeader objSellerPriceBook in objPriceBooks.SellerPriceBook)
                    {
                        SavePriceBook(iCompanyId, ref iErrorNo, ref  strErrorMsg, objSellerPriceBook, false);
                        if (iErrorNo != 0)
                        {
                            iOratorErrorNo = 1;
                            strErrorMsgs = string.Format("{0} {1}", strErrorMsgs, strErrorMsg);
                            strErrorMsg = string.Empty;
                            iErrorNo = 0;
                        }
                    }

                    // iOratorErrorNo records that at least one book failed, because iErrorNo
                    // itself is reset after each failure.
                    if (iOratorErrorNo == 1)
                    {
                        strErrorMsg = strErrorMsgs;
                        iErrorNo = iOratorErrorNo;
                    }
                }
                dbConn.Close();
            }
            catch (Exception ex)
            {
                // An exception ends the loop; books already passed to SavePriceBook are not
                // revisited, and iErrorNo keeps the value it held.
                strErrorMsg = ex.Message;
                if (dbConn != null && dbConn.State == ConnectionState.Open)
                {
                    dbConn.Close();
                }
                FConvert.LogFile("PriceBookLog.txt", String.Format("ImportPriceBook : {0} : {1} : {2}", DateTime.Now, ex.Message, ""));
            }
        }

        /// <summary>
        /// Writes iLocationId into every selling and buying header whose location is null or 0, in
        /// one batch of two UPDATE statements; headers that already have a location are left as
        /// they are. On failure iErrorNo is -1.
        /// </summary>
        public void UpdatePriceBookLocations(int iLocationId, int iCompanyId, ref int iErrorNo, ref string strErrorMsg)
        {
            // GetDatabase sits outside the try, so an error resolving the company database reaches
            // the caller as an exception.
            m_objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            DbConnection dbConn = null;
            try
            {
                dbConn = m_objDB.CreateConnection();
                dbConn.Open();
                string strExecQuery = string.Empty;
                strExecQuery = string.Format(@"UPDATE mCore_SellingPriceBookHeader SET iLocationId = {0} WHERE ISNULL(iLocationId,0) = 0;
                                           UPDATE mCore_BuyingPriceBookHeader SET iLocationId = {0} WHERE ISNULL(iLocationId,0) = 0;", iLocationId);
                m_objDB.ExecuteNonQuery(CommandType.Text, strExecQuery);
                dbConn.Close();
            }
            catch (Exception ex)
            {
                if (dbConn != null)
                {
                    if (dbConn.State == ConnectionState.Open)
                    {
                        dbConn.Close();
                    }
                }
                strErrorMsg = ex.Message;
                iErrorNo = -1;
                FConvert.LogFile("PriceBookLog.txt", String.Format("UpdatePriceBookLocations : {0} : {1} : {2}", DateTime.Now, ex.Message, ""));
            }
        }
        #endregion

        #region Export
        /// <summary>
        /// Writes one price book type to an XML file for a sync to iToLocationId and returns the
        /// SyncStatus from GetPriceBookDataAsXML. The file is deleted again when the first status
        /// detail reports failure or bIsFileEmpty is still set, so a file left behind holds data
        /// from a successful run. Any exception gives iErrorNo 1 and a null return.
        /// </summary>
        public SyncStatus ExportPriceBookDataToXML(int iCompanyId, SyncStatus objPBSyncStatus, PriceBookType PBType, AdvanceFilterQuery[] arrAdvanceFilterQuery, int iToLocationId, long iStartDateTime, long iLastSentDateTime, string strExportPath, ref int iErrorNo, ref string strErrorMsg)
        {
            int iTimer = 0;

            // With auditing on, an entry is logged at start as an Error and completed in finally;
            // the timer returned here goes back into UpdateLog there. PBType cast to 0 selects the
            // buying screen, any other value the selling screen.
            if (bAuditLog)
            {
                objUtilities = new Utilities();
                objSecurityLog = new SecurityLog();
                objSecurityLog.ActionId = LogActions.SYNC_DATA;
                objSecurityLog.ActionType = AuditActionType.Error;
                objSecurityLog.LogId = iLogId;
                objSecurityLog.ModuleId = MenuTypes.CORE;
                objSecurityLog.RecordId = 0;
                objSecurityLog.ScreenId = ((int)PBType == 0 ? (int)GenericScreens.PRICEBOOKBUYING : (int)GenericScreens.PRICEBOOKSELLING);
                objSecurityLog.Source = iAuditSource;
                iTimer = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iTimer, m_objCalType);
            }

            try
            {             
                // The detail log name puts the target location before the last-sent time: location
                // 3 and time 1500 give PriceBookDetailedLog_3_1500.txt.
                FConvert.LogFile(string.Format("PriceBookDetailedLog_{1}_{0}.txt", iLastSentDateTime, iToLocationId), "ExportPriceBookDataToXML:start");
                string strFilePath = string.Empty;
                // An empty export path writes PriceBookData.xml to the system temp folder for
                // either type; otherwise the file name depends on the type and is joined to the
                // folder with a backslash.
                if (strExportPath == "")
                {
                    strFilePath = string.Format("{0}PriceBookData.xml", System.IO.Path.GetTempPath());
                }
                else
                {
                    if (PBType == PriceBookType.BUYERPRICEBOOK)
                    {
                        strFilePath = string.Format("{0}\\BuyerPriceBookData.xml", strExportPath);
                    }
                    else
                    {
                        strFilePath = string.Format("{0}\\SellerPriceBookData.xml", strExportPath);
                    }
                }

                bool bIsFileEmpty = true;
                string strValues = string.Empty;

                // The writer is passed by ref to GetPriceBookDataAsXML, which writes inside the
                // PriceBook root opened here and updates lstSyncStatus and bIsFileEmpty through
                // ref.
                XmlWriter objXw = XmlWriter.Create(strFilePath);
                objXw.WriteStartDocument();
                objXw.WriteStartElement("PriceBook");

                List<SyncStatus> lstSyncStatus = new List<SyncStatus>();
                objPBSyncStatus = GetPriceBookDataAsXML(iCompanyId, objPBSyncStatus, PBType, arrAdvanceFilterQuery, iToLocationId, iStartDateTime,
                    iLastSentDateTime, ref objXw, ref lstSyncStatus, ref bIsFileEmpty, ref iErrorNo, ref strErrorMsg);

                // Reads the first status detail, so GetPriceBookDataAsXML must return a status
                // with at least one detail; otherwise the exception lands in the catch and null is
                // returned.
                int iSourceLocationId = objPBSyncStatus.arrSyncStatusDetails[0].iLocationId;

                // When lstSyncStatus has entries, MasterGeneration exports masters for those
                // statuses with the first detail's location as source, and the result is written
                // as a MastersFromPriceBook element inside the root.
                if (lstSyncStatus != null && lstSyncStatus.Count > 0)
                {
                    MDIERetrieve objMDIERetrieve = new MDIERetrieve();
                    objMDIERetrieve.SourceLocationId = iSourceLocationId;
                    objMDIERetrieve.SyncStatus = lstSyncStatus.ToArray();
                    MasterGeneration objMasterGeneration = new MasterGeneration(iCompanyId);
                    String strMasters = objMasterGeneration.ExportMastersDataForOtherModules(objMDIERetrieve, iCompanyId).Value;

                    WriteXMLLine(ref objXw, "MastersFromPriceBook", strMasters);

                }

                // The root element and the writer are closed before the file is tested and
                // possibly deleted below.
                objXw.WriteEndElement();
                objXw.Close();

                if (!objPBSyncStatus.arrSyncStatusDetails[0].bStatus || bIsFileEmpty)
                {
                    if (File.Exists(strFilePath))
                    {
                        File.Delete(strFilePath);
                    }
                }

                FConvert.LogFile(string.Format("PriceBookDetailedLog_{1}_{0}.txt", iLastSentDateTime, iToLocationId), "ExportPriceBookDataToXML:start");
                return objPBSyncStatus;
            }
            catch (Exception ex)
            {
                iErrorNo = 1;
                strErrorMsg = ex.Message;
                FConvert.LogFile("PriceBookLog.txt", String.Format("ExportPriceBookDataToXML : {0} : {1} : {2}", DateTime.Now, ex.Message, ""));
                return null;
            }
            finally
            {
                // finally runs on both paths: ActionType becomes Success either way, and Result is
                // set to -1 only when strErrorMsg is still empty.
                if (bAuditLog)
                {
                    objSecurityLog.ActionType = AuditActionType.Success;
                    objSecurityLog.RecordId = 0;
                    if (strErrorMsg == string.Empty)
                    {
                        objSecurityLog.Result = -1;
                    }
                    iTimer = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iTimer, m_objCalType);
                }
            }
        }

        /// <summary>
        /// Serves a price book XML file in pieces over repeated calls. When the temp file for
        /// PBType is absent the call generates it and returns only its size with a null Buffer;
        /// when it exists the call returns the next chunk of at most 65536 bytes from
        /// objPriceBookXmlExport.OffSet, with the new offset. The caller passes the returned OffSet
        /// back until it equals fileSize. objPriceBookXmlExport is read only in the chunk branch,
        /// so it may be null when no file exists yet.
        /// </summary>
        public PriceBookXmlExport ExportPriceBookDataToXML(int iCompanyId, int iEntryLocationId, PriceBookType PBType, string strExportPath, ref int iErrorNo, ref string strErrorMsg, PriceBookXmlExport objPriceBookXmlExport, int iPriceBookId =0)
        {
            int iTimer = 0;

            if (bAuditLog)
            {
                objUtilities = new Utilities();
                objSecurityLog = new SecurityLog();
                objSecurityLog.ActionId = LogActions.SYNC_DATA;
                objSecurityLog.ActionType = AuditActionType.Error;
                objSecurityLog.LogId = iLogId;
                objSecurityLog.ModuleId = MenuTypes.CORE;
                objSecurityLog.RecordId = 0;
                objSecurityLog.ScreenId = ((int)PBType == 0 ? (int)GenericScreens.PRICEBOOKBUYING : (int)GenericScreens.PRICEBOOKSELLING);
                objSecurityLog.Source = iAuditSource;
                iTimer = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iTimer, m_objCalType);
            }

            try
            {
                List<PriceBookXmlExport> lstPriceBookXmlExport = new List<PriceBookXmlExport>();
                FileStream inStream = null;
                string strFilePath = string.Empty;
                string strDestFilePath = string.Empty;

                string strFilePath_CompressedFile = string.Format("{0}{1}.zip", System.IO.Path.GetTempPath(), "Pricebookzip");
                string strXml = string.Empty;

                // File names are fixed per type in the system temp folder, so every call for the
                // same type meets the same file.
                if(PBType == PriceBookType.BUYERPRICEBOOK)
                {
                    strFilePath = System.IO.Path.GetTempPath() + "BuyerPriceBookData.xml";
                }
                else
                {
                    strFilePath = System.IO.Path.GetTempPath() + "SellerPriceBookData.xml";
                }
                
                if (File.Exists(strFilePath))
                {
                    byte[] buffer;
                    // The start offset comes from the caller; objPriceBookXmlExport must be
                    // non-null in this branch.
                    long iOffSet = objPriceBookXmlExport.OffSet;
                    int read = 65536;
                    bool bIsresized = false;
                    buffer = new byte[read];
                    inStream = new FileStream(strFilePath, FileMode.Open, FileAccess.Read);
                    long fileSize = 0;
                    try
                    {
                        fileSize = new FileInfo(strFilePath).Length;

                        inStream.Position = iOffSet;
                        int iByteCount = 0;
                        // The loop body ends with break, so at most one chunk is read per call. If
                        // the offset already equals the file size nothing is read and the freshly
                        // allocated 65536-byte buffer is returned as it is.
                        while (iOffSet != fileSize)
                        {
                            iByteCount = inStream.Read(buffer, 0, read);
                            // A short read marks the last chunk: the buffer is trimmed to the
                            // bytes read and bIsresized is set. For a 150000-byte file, calls at
                            // offsets 0 and 65536 return full chunks, and the call at 131072 reads
                            // 18928 bytes and returns offset 150000.
                            if (iByteCount != buffer.Length)
                            {
                                read = iByteCount;
                                byte[] buff = new byte[iByteCount];
                                Array.Copy(buffer, buff, iByteCount);
                                buffer = buff;
                                bIsresized = true;

                            }
                            iOffSet += iByteCount;
                            break;
                        }
                    }
                    catch (Exception)
                    {
                    }
                    // Any exception while positioning or reading is swallowed by the empty catch,
                    // so the reply carries the buffer and offset as they stood at that point.
                    inStream.Close();
                    inStream.Dispose();

                    // After the final chunk has been read, the temp file is removed.
                    // The next call then finds no file and takes the generate branch, which writes
                    // a fresh file.
                    if ((bIsresized || (fileSize > 0 && iOffSet == fileSize)) && File.Exists(strFilePath))
                    {
                        // The size test covers a file that is an exact multiple of the chunk: with
                        // 131072 bytes the second full read brings the offset to the size without
                        // a short read.
                        File.Delete(strFilePath);
                    }

                    // A new object is returned; the caller's objPriceBookXmlExport is not changed.
                    PriceBookXmlExport objPBXmlExport = new PriceBookXmlExport()
                    {
                        Buffer = buffer,
                        OffSet = iOffSet,
                        fileSize = fileSize

                    };

                    return objPBXmlExport;
                }
                else
                {
                    bool bIsFileEmpty = true;
                    string strValues = string.Empty;

                    // Generate branch: GetPriceBookDataAsXML fills the writer with no sync status,
                    // no filters, zero location and times, and the requested iPriceBookId.
                    XmlWriter objXw = XmlWriter.Create(strFilePath);
                    try
                    {
                    objXw.WriteStartDocument();
                    objXw.WriteStartElement("PriceBook");

                    List<SyncStatus> lstSyncStatus = new List<SyncStatus>();
                    GetPriceBookDataAsXML(iCompanyId, null, PBType, null, 0, 0,
                        0, ref objXw, ref lstSyncStatus, ref bIsFileEmpty, ref iErrorNo, ref strErrorMsg,iPriceBookId);


                    if (lstSyncStatus != null && lstSyncStatus.Count > 0)
                    {
                        MDIERetrieve objMDIERetrieve = new MDIERetrieve();
                        objMDIERetrieve.SourceLocationId = iEntryLocationId;
                        objMDIERetrieve.SyncStatus = lstSyncStatus.ToArray();
                        MasterGeneration objMasterGeneration = new MasterGeneration(iCompanyId);
                        String strMasters = objMasterGeneration.ExportMastersDataForOtherModules(objMDIERetrieve, iCompanyId).Value;

                        WriteXMLLine(ref objXw, "MastersFromPriceBook", strMasters);

                    }

                    objXw.WriteEndElement();
                    }
                    catch
                    {
                        // On any failure while writing, the writer is closed and the partial file
                        // deleted before rethrowing, so a later call does not serve a half-written
                        // file; the outer catch then returns null.
                        objXw.Close();
                        File.Delete(strFilePath);
                        throw;
                    }
                    objXw.Close();

                    // The generate call returns no data: Buffer stays null and only fileSize is
                    // set, measured after the writer is closed. Even when nothing was written the
                    // file stays with its root element, so the next call reads it.
                    byte[] buffer = null;

                    if (!bIsFileEmpty)
                    {
                        inStream = new FileStream(strFilePath, FileMode.Open, FileAccess.Read);
                        inStream.Close();
                        inStream.Dispose();
                    }

                    PriceBookXmlExport objPriceBookExport = new PriceBookXmlExport()
                    {
                        Buffer = buffer,
                        fileSize = new FileInfo(strFilePath).Length
                    };

                    return objPriceBookExport;
                }
            }
            catch (Exception ex)
            {
                // In either branch, a failure is marked by iErrorNo 1 and a null return.
                iErrorNo = 1;
                strErrorMsg = ex.Message;
                FConvert.LogFile("PriceBookLog.txt", String.Format("ExportPriceBookDataToXML : {0} : {1} : {2}", DateTime.Now, ex.Message, ""));
                return null;
            }
            finally
            {
                if (bAuditLog)
                {
                    objSecurityLog.ActionType = AuditActionType.Success;
                    objSecurityLog.RecordId = 0;
                    if (strErrorMsg == string.Empty)
                    {
                        objSecurityLog.Result = -1;
                    }
                    iTimer = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iTimer, m_objCalType);
                }
            }
        }

        #endregion

    }
}
