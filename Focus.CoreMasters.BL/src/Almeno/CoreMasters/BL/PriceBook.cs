/*
 * Reads every buying or selling price book header for one company, loads each header's detail
 * rows, and merges the accounts, products, tags and units those rows reference into the caller's
 * master sync-status list. The price book type picks the header and details tables, and decides
 * whether the account column read is the vendor tag id or the account id. The returned SyncStatus
 * carries only the header table's highest id and a flag that is set once any header row is read.
 * The method's other outputs are the merged lstMasterSyncStatus, bIsEmpty and strErrorMsg. Any
 * exception is caught, logged and turned into an error message, and the status built so far is
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.CoreMasters.DataStructs;
using Focus.Common;
using Focus.Common.BL;
using Focus.Transactions.DataStructs;
using Focus.RD.DataStructs;
using Focus.Masters.DataStructs;

namespace Focus.CoreMasters.BL
{
    public partial class PriceBook : IPriceBook
    {
        #region Methods
        /// <summary>
        /// Besides the returned status, results flow back through the ref parameters:
        /// lstMasterSyncStatus gains or extends entries, bIsEmpty is cleared only when headers
        /// exist, and strErrorMsg receives any exception message. The header and detail objects
        /// built here stay local to the method.
        /// </summary>
        private SyncStatus GetPriceBookDataAsXMLForExport(int iCompanyId, SyncStatus objPBSyncStatus, PriceBookType PBType, AdvanceFilterQuery[] arrAdvanceFilterQuery, int iToLocationId, long iStartDateTime, long iLastSentDateTime, ref List<SyncStatus> lstMasterSyncStatus, ref bool bIsEmpty, ref Int32 iErrorNo, ref string strErrorMsg, string strPath)
        {
            // This flag gates only the detailed query logging below. The exception log at the end
            // is written whether or not it is set.
            bool logFlag = FConvert.ContainsLog();

            DbConnection objCon = null;
            // The local is named after its type. It is the value returned on both the success and
            // the failure path, so the caller may receive it only partly filled.
            SyncStatus SyncStatus = new SyncStatus();
            try
            {
                // m_objDB is an instance field of the partial class, and it is reassigned here for
                // the requested company. Every later query in this method runs through it.
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
                objCon = m_objDB.CreateConnection();
                objCon.Open();

                int iMaxId = 0;
                // Any type other than Buying is treated as selling. The three names are inserted
                // directly into the SQL text, which is safe only because they come from these
                // fixed literals.
                string strHeader = (PBType == PriceBookType.Buying) ? "mCore_BuyingPriceBookHeader" : "mCore_SellingPriceBookHeader";
                string strDetails = (PBType == PriceBookType.Buying) ? "mCore_BuyingPriceBookDetails" : "mCore_SellingPriceBookDetails";
                string strAccountName = (PBType == PriceBookType.Buying) ? "iVendorTagId" : "iAccountId";

                try
                {
                    // ISNULL makes an empty header table yield 0 instead of NULL, so the
                    // conversion below receives a number.
                    string strQuery = string.Format("SELECT isnull(Max(iPriceBookId),0) from {0} With (ReadUncommitted)", strHeader);
                    object objMaxId = m_objDB.ExecuteScalar(CommandType.Text, strQuery.ToString());
                    iMaxId = (objMaxId != null || objMaxId != DBNull.Value) ? Convert.ToInt32(objMaxId) : 0;
                    // bStatus starts false and is switched to true by the header loop as soon as
                    // one row is read. The status therefore reports both the highest id and
                    // whether any header exists.
                    SyncStatus.arrSyncStatusDetails = new SyncStatusDetails[] { new SyncStatusDetails() { iMaxId = iMaxId, bStatus = false } };
                }
                catch { }

                List<PriceBookHeader> lstPriceBookHeader = null;
                List<PriceBookDetails> lstPriceBookDetails = null;

                string strSQLQuery = string.Empty;
                // The query has no condition beyond 0=0, so every header row is read, including
                // those with bMarkDeleted set. iSyncReceivedDate is wrapped in ISNULL in SQL, and
                // it is also checked for DBNull when it is read.
                strSQLQuery = string.Format(@"SELECT  iPriceBookId, sPriceBookName, bActive, iCustomizeDisplay, iLocationId, bMarkDeleted, iCreatedDate, iModifiedDate,isnull(iSyncReceivedDate,0) as iSyncReceivedDate,iEditingLocation,bEditedFrom
                                        from {0} With (ReadUncommitted) where 0=0", strHeader);

                if (logFlag)
                {
                    // The placeholders are swapped in the format string, so location 3 and
                    // last-sent time 100 give the file "PriceBookDetailedLog_3_100.txt". Header
                    // and detail queries for one run share that file.
                    FConvert.LogFile(string.Format("PriceBookDetailedLog_{1}_{0}.txt", iLastSentDateTime, iToLocationId), strSQLQuery);
                }
                lstPriceBookHeader = new List<PriceBookHeader>();
                using (IDataReader objHeaderDetails = m_objDB.ExecuteReader(CommandType.Text, strSQLQuery))
                {
                    while (objHeaderDetails.Read())
                    {
                        SyncStatus.arrSyncStatusDetails[0].bStatus = true;
                        // Columns other than iSyncReceivedDate and iEditingLocation are converted
                        // without a DBNull check. A NULL in any of them throws and ends in the
                        // outer catch.
                        PriceBookHeader objPriceBookHeader = new PriceBookHeader()
                        {
                            PriceBookId = Convert.ToInt32(objHeaderDetails["iPriceBookId"]),
                            PriceBookName = Convert.ToString(objHeaderDetails["sPriceBookName"]),
                            Active = Convert.ToBoolean(objHeaderDetails["bActive"]),
                            CustomizeDisplay = Convert.ToInt16(objHeaderDetails["iCustomizeDisplay"]),
                            LocationId = Convert.ToInt32(objHeaderDetails["iLocationId"]),
                            MarkDeleted = Convert.ToBoolean(objHeaderDetails["bMarkDeleted"]),
                            EditedFrom = Convert.ToBoolean(objHeaderDetails["bEditedFrom"]),
                            CreatedDate = Convert.ToInt64(objHeaderDetails["iCreatedDate"]),
                            ModifiedDate = Convert.ToInt64(objHeaderDetails["iModifiedDate"]),
                            SyncReceivedDate = Convert.ToInt64(objHeaderDetails["iSyncReceivedDate"] != DBNull.Value ? objHeaderDetails["iSyncReceivedDate"] : 0),
                            EditingLocation = Convert.ToInt32(objHeaderDetails["iEditingLocation"] != DBNull.Value ? objHeaderDetails["iEditingLocation"] : 0)
                        };

                        lstPriceBookHeader.Add(objPriceBookHeader);
                    }
                    objHeaderDetails.Close();
                    objHeaderDetails.Dispose();
                }

                // For each header, one parameterized details query is run. The header id is bound
                // through @iPriceBookId, while the table and account column names are formatted
                // into the text.
                if (lstPriceBookHeader != null && lstPriceBookHeader.Count > 0)
                {
                    for (int iHeaderIndex = 0; iHeaderIndex < lstPriceBookHeader.Count; iHeaderIndex++)
                    {

                        // The account column is aliased to iAccountId. This lets the same reader
                        // field fill AccountId whether it holds a vendor tag id or an account id.
                        strSQLQuery = string.Format(@"SELECT {0}.iPriceBookId, iProductId, {1} AS iAccountId, iTagId, iCurrency, iStartDate, iEndDate, fMinQty, fMaxQty,
                            iUnit, ISNULL(fVal0, 0) as fVal0, ISNULL(fVal1, 0) as fVal1, ISNULL(fVal2, 0) as fVal2, 
                            ISNULL(fVal3, 0) as fVal3, ISNULL(fVal4, 0) as fVal4, ISNULL(fVal5, 0) as fVal5, ISNULL(fVal6, 0) as fVal6, 
                            ISNULL(fVal7, 0) as fVal7, ISNULL(fVal8, 0) as fVal8, ISNULL(fVal9, 0) as fVal9, ISNULL(fVal10, 0) as fVal10, 
                            ISNULL(fVal11, 0) as fVal11, ISNULL(fVal12, 0) as fVal12, ISNULL(fVal13, 0) as fVal13, {0}.bMarkDeleted,
                            ISNULL({0}.iLocationId, 0) as LocationId,ISNULL({0}.bEditedFrom, 0) as EditedFrom,ISNULL({0}.iCreatedDate, 0) as CreatedDate,
                            ISNULL({0}.iModifiedDate, 0) as ModifiedDate,ISNULL({0}.iSyncReceivedDate,0) as SyncReceivedDate,
                            ISNULL({0}.iEditingLocation,0) as EditingLocation,ISNULL(iCreatedBy,0) as CreatedBy,ISNULL(iModifiedBy,0) as ModifiedBy
                            from {0} With (ReadUncommitted) where 0=0 and {0}.iPriceBookId = @iPriceBookId", strDetails, strAccountName);

                        if (logFlag)
                        {
                            FConvert.LogFile(string.Format("PriceBookDetailedLog_{1}_{0}.txt", iLastSentDateTime, iToLocationId), strSQLQuery);
                        }

                        DbCommand objDetailsCmd = m_objDB.GetSqlStringCommand(strSQLQuery);
                        m_objDB.AddInParameter(objDetailsCmd, "@iPriceBookId", DbType.Int32, lstPriceBookHeader[iHeaderIndex].PriceBookId);
                        using (IDataReader objDataReader = m_objDB.ExecuteReader(objDetailsCmd))
                        {
                            // The list is created fresh for each header, so each header's
                            // PBDetails array holds only its own rows. A header with no detail
                            // rows gets an empty array, not null.
                            lstPriceBookDetails = new List<PriceBookDetails>();
                            while (objDataReader.Read())
                            {
                                // LocatoinId is read with Convert.ToInt16. A location id outside
                                // the Int16 range therefore throws OverflowException, which is
                                // caught by the outer handler.
                                lstPriceBookDetails.Add(new PriceBookDetails()
                                {
                                    PriceBookId = Convert.ToInt32(objDataReader["iPriceBookId"]),
                                    ProductId = Convert.ToInt32(objDataReader["iProductId"]),
                                    AccountId = Convert.ToInt32(objDataReader["iAccountId"]),
                                    CurrencyId = Convert.ToInt32(objDataReader["iCurrency"]),
                                    TagId = Convert.ToInt32(objDataReader["iTagId"]),
                                    StartDate = Convert.ToInt32(objDataReader["iStartDate"]),
                                    EndDate = Convert.ToInt32(objDataReader["iEndDate"]),
                                    MinQty = Convert.ToDecimal(objDataReader["fMinQty"]),
                                    MaxQty = Convert.ToDecimal(objDataReader["fMaxQty"]),
                                    UnitId = Convert.ToInt32(objDataReader["iUnit"]),
                                    Val0 = Convert.ToDecimal(objDataReader["fVal0"]),
                                    Val1 = Convert.ToDecimal(objDataReader["fVal1"]),
                                    Val2 = Convert.ToDecimal(objDataReader["fVal2"]),
                                    Val3 = Convert.ToDecimal(objDataReader["fVal3"]),
                                    Val4 = Convert.ToDecimal(objDataReader["fVal4"]),
                                    Val5 = Convert.ToDecimal(objDataReader["fVal5"]),
                                    Val6 = Convert.ToDecimal(objDataReader["fVal6"]),
                                    Val7 = Convert.ToDecimal(objDataReader["fVal7"]),
                                    Val8 = Convert.ToDecimal(objDataReader["fVal8"]),
                                    Val9 = Convert.ToDecimal(objDataReader["fVal9"]),
                                    Val10 = Convert.ToDecimal(objDataReader["fVal10"]),
                                    Val11 = Convert.ToDecimal(objDataReader["fVal11"]),
                                    Val12 = Convert.ToDecimal(objDataReader["fVal12"]),
                                    Val13 = Convert.ToDecimal(objDataReader["fVal13"]),
                                    MarkDeleted = Convert.ToBoolean(objDataReader["bMarkDeleted"]),
                                    LocatoinId = Convert.ToInt16(objDataReader["LocationId"]),
                                    EditedFrom = Convert.ToBoolean(objDataReader["EditedFrom"]),
                                    CreatedDate = Convert.ToInt64(objDataReader["CreatedDate"]),
                                    ModifiedDate = Convert.ToInt64(objDataReader["ModifiedDate"]),
                                    SyncReceivedDate = Convert.ToInt64(objDataReader["SyncReceivedDate"] != DBNull.Value ? objDataReader["SyncReceivedDate"] : 0),
                                    EditingLocation = Convert.ToInt32(objDataReader["EditingLocation"] != DBNull.Value ? objDataReader["EditingLocation"] : 0),
                                    CreatedBy = Convert.ToInt32(objDataReader["CreatedBy"]),
                                    ModifiedBy = Convert.ToInt32(objDataReader["ModifiedBy"])
                                });
                            }
                        }
                        // Attaching the details to their header is what lets the collection loop
                        // below walk headers and rows together.
                        lstPriceBookHeader[iHeaderIndex].PBDetails = lstPriceBookDetails.ToArray();
                    }
                }


                if (lstPriceBookHeader != null && lstPriceBookHeader.Count > 0)
                {
                    // The preference gives the document type used for tag sync entries, read from
                    // the Vendor tag for buying books and from the Customer tag for selling books.
                    // This value is matched against iDocumentType in lstMasterSyncStatus.
                    int iTagValue = new COptionbase().GetPreferenceValue((byte)ReferenceType.Tag, ((PBType == PriceBookType.Buying) ? ((int)TagConstants.Vendor) : ((int)TagConstants.Customer)), iCompanyId);

                    List<int> lstAccountIds = null;
                    List<int> lstProductIds = null;
                    List<int> lstPBTagIds = null;
                    List<int> lstUnitIds = null;

                    // Each working list is seeded with the failed ids already recorded for its
                    // document type. The ids collected below are then appended, so writing a list
                    // back produces the union of old and new ids. Accounts match either
                    // AccountMaster or AccountCategoryClassification entries.
                    if (lstMasterSyncStatus.Count > 0)
                    {
                        if (lstMasterSyncStatus.Count(p => p.iDocumentType == (int)DocumentType.AccountMaster || p.iDocumentType == (int)DocumentType.AccountCategoryClassification) > 0)
                        { lstAccountIds = lstMasterSyncStatus.SingleOrDefault(p => p.iDocumentType == (int)DocumentType.AccountMaster || p.iDocumentType == (int)DocumentType.AccountCategoryClassification).iFailedIds.ToList(); }
                        else
                        { lstAccountIds = new List<int>(); }

                        if (lstMasterSyncStatus.Count(p => p.iDocumentType == (int)DocumentType.ProductMaster) > 0)
                        { lstProductIds = lstMasterSyncStatus.SingleOrDefault(p => p.iDocumentType == (int)DocumentType.ProductMaster).iFailedIds.ToList(); }
                        else
                        { lstProductIds = new List<int>(); }

                        if (lstMasterSyncStatus.Count(p => p.iDocumentType == iTagValue) > 0)
                        { lstPBTagIds = lstMasterSyncStatus.SingleOrDefault(p => p.iDocumentType == iTagValue).iFailedIds.ToList(); }
                        else
                        { lstPBTagIds = new List<int>(); }

                        if (lstMasterSyncStatus.Count(p => p.iDocumentType == (int)DocumentType.Unit) > 0)
                        { lstUnitIds = lstMasterSyncStatus.SingleOrDefault(p => p.iDocumentType == (int)DocumentType.Unit).iFailedIds.ToList(); }
                        else
                        { lstUnitIds = new List<int>(); }
                    }
                    else
                    {
                        // When the caller passed an empty list, all four collections start empty
                        // and are filled only from the price book rows.
                        lstAccountIds = new List<int>();
                        lstProductIds = new List<int>();
                        lstPBTagIds = new List<int>();
                        lstUnitIds = new List<int>();
                    }

                    // Contains keeps each list free of duplicates, and the > 0 test skips zero
                    // ids, which stand for no reference on that row. For example, rows whose
                    // ProductId values are 7, 7 and 0 add 7 once.
                    for (int iHeaderIndex = 0; lstPriceBookHeader != null && iHeaderIndex < lstPriceBookHeader.Count; iHeaderIndex++)
                    {
                        for (int iDetailsIndex = 0; lstPriceBookHeader[iHeaderIndex].PBDetails != null && iDetailsIndex < lstPriceBookHeader[iHeaderIndex].PBDetails.Length; iDetailsIndex++)
                        {
                            if (!lstAccountIds.Contains(lstPriceBookHeader[iHeaderIndex].PBDetails[iDetailsIndex].AccountId) && (lstPriceBookHeader[iHeaderIndex].PBDetails[iDetailsIndex].AccountId > 0))
                            { lstAccountIds.Add(lstPriceBookHeader[iHeaderIndex].PBDetails[iDetailsIndex].AccountId); }

                            if (!lstProductIds.Contains(lstPriceBookHeader[iHeaderIndex].PBDetails[iDetailsIndex].ProductId) && (lstPriceBookHeader[iHeaderIndex].PBDetails[iDetailsIndex].ProductId > 0))
                            { lstProductIds.Add(lstPriceBookHeader[iHeaderIndex].PBDetails[iDetailsIndex].ProductId); }

                            if (!lstPBTagIds.Contains(lstPriceBookHeader[iHeaderIndex].PBDetails[iDetailsIndex].TagId) && (lstPriceBookHeader[iHeaderIndex].PBDetails[iDetailsIndex].TagId > 0))
                            { lstPBTagIds.Add(lstPriceBookHeader[iHeaderIndex].PBDetails[iDetailsIndex].TagId); }

                            if (!lstUnitIds.Contains(lstPriceBookHeader[iHeaderIndex].PBDetails[iDetailsIndex].UnitId) && (lstPriceBookHeader[iHeaderIndex].PBDetails[iDetailsIndex].UnitId > 0))
                            { lstUnitIds.Add(lstPriceBookHeader[iHeaderIndex].PBDetails[iDetailsIndex].UnitId); }
                        }
                    }
                    SyncStatus objSync = null;
                    // When an entry exists, its failed ids are replaced with the merged list, but
                    // only if that list is non-empty. For example, an existing AccountMaster entry
                    // with [5] and rows referencing accounts 5 and 9 ends with [5, 9].
                    if (lstMasterSyncStatus.Count(p => p.iDocumentType == (int)DocumentType.AccountMaster || p.iDocumentType == (int)DocumentType.AccountCategoryClassification) > 0)
                    {
                        if (lstAccountIds != null && lstAccountIds.Count > 0)
                        {
                            lstMasterSyncStatus.SingleOrDefault(p => p.iDocumentType == (int)DocumentType.AccountMaster || p.iDocumentType == (int)DocumentType.AccountCategoryClassification).iFailedIds = lstAccountIds.ToArray();
                        }
                    }
                    else
                    {
                        // Without an existing entry, a new one is created as AccountMaster and
                        // flagged new and edited. It is added only when at least one account id
                        // was collected.
                        objSync = new SyncStatus() { iDocumentType = (int)DocumentType.AccountMaster, iFailedIds = lstAccountIds.ToArray(), bNew = true, bEdited = true };
                        if (objSync.iDocumentType > 0 && objSync.iFailedIds != null && objSync.iFailedIds.Length > 0)
                        { lstMasterSyncStatus.Add(objSync); }
                    }

                    if (lstMasterSyncStatus.Count(p => p.iDocumentType == (int)DocumentType.ProductMaster) > 0)
                    {
                        if (lstProductIds != null && lstProductIds.Count > 0)
                        {
                            lstMasterSyncStatus.SingleOrDefault(p => p.iDocumentType == (int)DocumentType.ProductMaster).iFailedIds = lstProductIds.ToArray();
                        }
                    }
                    else
                    {
                        objSync = new SyncStatus() { iDocumentType = (int)DocumentType.ProductMaster, iFailedIds = lstProductIds.ToArray(), bNew = true, bEdited = true };
                        if (objSync.iDocumentType > 0 && objSync.iFailedIds != null && objSync.iFailedIds.Length > 0)
                        { lstMasterSyncStatus.Add(objSync); }
                    }

                    if (lstMasterSyncStatus.Count(p => p.iDocumentType == iTagValue) > 0)
                    {
                        if (lstPBTagIds != null && lstPBTagIds.Count > 0)
                        {
                            lstMasterSyncStatus.SingleOrDefault(p => p.iDocumentType == iTagValue).iFailedIds = lstPBTagIds.ToArray();
                        }
                    }
                    else
                    {
                        // The iDocumentType > 0 test matters most here: if the tag preference
                        // resolves to 0 or less, no tag entry is added, even when tag ids were
                        // collected.
                        objSync = new SyncStatus() { iDocumentType = iTagValue, iFailedIds = lstPBTagIds.ToArray(), bNew = true, bEdited = true };
                        if (objSync.iDocumentType > 0 && objSync.iFailedIds != null && objSync.iFailedIds.Length > 0)
                        { lstMasterSyncStatus.Add(objSync); }
                    }

                    if (lstMasterSyncStatus.Count(p => p.iDocumentType == (int)DocumentType.Unit) > 0)
                    {
                        if (lstUnitIds != null && lstUnitIds.Count > 0)
                        {
                            lstMasterSyncStatus.SingleOrDefault(p => p.iDocumentType == (int)DocumentType.Unit).iFailedIds = lstUnitIds.ToArray();
                        }
                    }
                    else
                    {
                        // Units follow the same pattern as accounts and products: an existing
                        // entry is updated, or a new one is added only when unit ids were found.
                        objSync = new SyncStatus() { iDocumentType = (int)DocumentType.Unit, iFailedIds = lstUnitIds.ToArray(), bNew = true, bEdited = true };
                        if (objSync.iDocumentType > 0 && objSync.iFailedIds != null && objSync.iFailedIds.Length > 0)
                        { lstMasterSyncStatus.Add(objSync); }
                    }

                    // bIsEmpty is cleared only when headers were found. With an empty header
                    // table, the caller's value is left as it was.
                    bIsEmpty = false;
                }
                // The connection opened at the start is closed before the normal return.
                if (objCon != null && objCon.State == ConnectionState.Open) { objCon.Close(); }
                return SyncStatus;
            }
            catch (Exception ex)
            {
                // Only strErrorMsg is set on failure, and iErrorNo is not changed. The returned
                // status may have arrSyncStatusDetails filled or null, depending on where the
                // exception was thrown.
                strErrorMsg = ex.Message;
                // The connection is also closed here on failure. m_objDB opens and closes its own
                // connections for the queries above.
                if (objCon != null && objCon.State == ConnectionState.Open) { objCon.Close(); }
                // This entry goes to a fixed log file regardless of logFlag. It records the time
                // and the exception message, with an empty third field.
                FConvert.LogFile("PriceBookLog.txt", string.Format("GetPriceBookDataAsXML : {0} : {1} : {2}", DateTime.Now, ex.Message, ""));
                return SyncStatus;
            }
        }
        #endregion
    }
}
