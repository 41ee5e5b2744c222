/*
 * Reads buying or selling price books that changed for one target location and streams them as XML
 * through a caller-supplied XmlWriter. The work runs in a fixed order. First the current highest
 * header id is captured. Next a header query is built from the sync flags and run, then one detail
 * query runs for each header found. After that, every account, product, tag and unit id the
 * details reference is merged into the caller's list of master sync statuses. Last, the headers
 * that have details are written out. A SyncStatus is returned on every path, carrying the captured
 * max id and whether any header row was read; failures are reported through strErrorMsg rather
 * than thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using Focus.Common.BL;
using Focus.Pos.DataAccessLayer;
using Focus.CoreMasters.DataStructs;
using System.Text;
using Focus.Transactions.BL;
using System.Xml;


namespace Focus.CoreMasters.BL
{
    public partial class PriceBook : IPriceBook
    {
        /// <summary>
        /// iPriceBookId greater than zero limits both header and detail queries to that one book. A
        /// null objPBSyncStatus skips every sync condition and exports the matching books as they
        /// stand. lstMasterSyncStatus is read and updated in place. bIsEmpty is only ever set to
        /// false, and only after headers were found.
        /// </summary>
        private SyncStatus GetPriceBookDataAsXML(int iCompanyId, SyncStatus objPBSyncStatus, PriceBookType PBType, AdvanceFilterQuery[] arrAdvanceFilterQuery,
                                                int iToLocationId, long iStartDateTime, long iLastSentDateTime, ref XmlWriter objwriter,
                                                ref List<SyncStatus> lstMasterSyncStatus, ref bool bIsEmpty, ref int iErrorNo, ref string strErrorMsg, int iPriceBookId = 0)
        {
            List<PriceBookHeader> objPriceBookHeader = null;
            List<PriceBookDetails> objPriceBookDetails = null;
            // The log file name puts the location before the last-sent time. For example, location
            // 3 with last-sent time 1700 gives PriceBookDetailedLog_3_1700.txt, and every later
            // log call in this method uses the same name.
            FConvert.LogFile(String.Format("PriceBookDetailedLog_{1}_{0}.txt", iLastSentDateTime, iToLocationId), "start");
            FConvert.ContainsLog();
            DbConnection objConnection = null;
            // This is the status returned on every exit, including the early return and the catch
            // block; its arrSyncStatusDetails is filled by the max-id step below.
            SyncStatus objStatus = new SyncStatus();
            try
            {
                // m_objDB is a shared field reassigned on each call. The queries below go through
                // m_objDB, and the connection opened here is the one the finally block closes.
                m_objDB = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId,-1, false);
                objConnection = m_objDB.CreateConnection();
                objConnection.Open();
                int iFailedMaxId = 0;
                // Buying books keep their party in iVendorTagId, while selling books use
                // iAccountId; the detail query aliases whichever applies to iAccountId so the
                // reader code is the same for both.
                string strCondition = PBType == PriceBookType.BUYING ? "iVendorTagId" : "iAccountId";
                string strTableHeader = PBType == PriceBookType.BUYING ? "mCore_BuyingPriceBookHeader" : "mCore_SellingPriceBookHeader";
                string strTableDetails = PBType == PriceBookType.BUYING ? "mCore_BuyingPriceBookDetails" : "mCore_SellingPriceBookDetails";
                try
                {
                    // The highest existing header id is read before any changes are queried, and
                    // isnull turns an empty table into 0. Any error in this step is swallowed by
                    // the empty catch below, leaving iFailedMaxId at 0.
                    String strMaxId= String.Format("SELECT isnull(Max(iPriceBookId),0) from {0} With (ReadUncommitted)", strTableHeader);
                    object objResult = m_objDB.ExecuteScalar(CommandType.Text, strMaxId.ToString());
                    iFailedMaxId = objResult != null || objResult != DBNull.Value ? Convert.ToInt32(objResult) : 0;
                    // bStatus starts false and only flips to true when the header query returns at
                    // least one row. The same iMaxId value is later written as the MaxId attribute
                    // of the root element.
                    objStatus.arrSyncStatusDetails = new SyncStatusDetails[] { new SyncStatusDetails() { iMaxId = iFailedMaxId, bStatus = false } };
                }
                catch
                {
                }
                objPriceBookHeader = null;
                objPriceBookDetails = null;

                // strFilterBP is built from the full filter array. It is not rebuilt after the
                // iPriceBookId entries are removed below, so the detail queries still receive
                // those conditions.
                string strFilterBP = FConvert.GetFilterString(arrAdvanceFilterQuery);
                string strFilterIDScript = string.Empty;
                if (strFilterBP.Contains("iPriceBookId"))
                {
                    // The iPriceBookId conditions are split out into strFilterIDScript, which is
                    // appended only to the sync-driven header queries.
                    List<AdvanceFilterQuery> lst = arrAdvanceFilterQuery.Where(p => p.Name == "iPriceBookId").ToList();
                    arrAdvanceFilterQuery = (arrAdvanceFilterQuery.Where(p => p.Name != "iPriceBookId")).ToArray();
                    strFilterIDScript = FConvert.GetFilterString(lst.ToArray());
                    if (strFilterIDScript.ToLower().Contains("where"))
                    {
                        // The filter text is appended after an existing where clause, so a leading
                        // WHERE is swapped for and. For example, WHERE iPriceBookId = 5 becomes
                        // and iPriceBookId = 5.
                        strFilterIDScript = strFilterIDScript.Replace("WHERE", "and");
                    }
                }
                string strPBHeaderCommand = string.Empty;
                // A specific book id pins the header query to that single row. Otherwise where 0=0
                // is used so every later condition can start with and.
                if (iPriceBookId > 0)
                {
                    strPBHeaderCommand = String.Format(@"SELECT  iPriceBookId, sPriceBookName, bActive, iCustomizeDisplay, iLocationId, bMarkDeleted, isnull(iCreatedDate,0)iCreatedDate, ISNULL(iModifiedDate,0)iModifiedDate,isnull(iSyncReceivedDate,0) as iSyncReceivedDate,iEditingLocation,bEditedFrom, isnull(sAbbr,'') sAbbr
                                        from {0} With (ReadUncommitted) where iPriceBookId={1}",  strTableHeader, iPriceBookId);
               }
               else
               {
                   strPBHeaderCommand = String.Format(@"SELECT  iPriceBookId, sPriceBookName, bActive, iCustomizeDisplay, iLocationId, bMarkDeleted, isnull(iCreatedDate,0)iCreatedDate, ISNULL(iModifiedDate,0)iModifiedDate,isnull(iSyncReceivedDate,0) as iSyncReceivedDate,iEditingLocation,bEditedFrom, isnull(sAbbr,'') sAbbr
                                        from {0} With (ReadUncommitted) where 0=0",  strTableHeader);
               }
                StringBuilder sbPriceBookHeaderCommand = new StringBuilder();
                // Each sync flag adds its own SELECT, and the pieces are joined with Union All. A
                // header that qualifies under more than one branch can therefore be returned more
                // than once.
                if (objPBSyncStatus != null)
                {
                    if (objPBSyncStatus.bNew == true)
                    {
                        // New headers are rows never modified since creation that did not
                        // originate at the target location. They must also have an id above the
                        // iMaxId stored in the caller's sync status and have been created after
                        // iStartDateTime. For example, with iMaxId 120 only ids from 121 up
                        // qualify.
                        sbPriceBookHeaderCommand.Append(string.Format("{0} and iCreatedDate=iModifiedDate and iLocationId<>{1} and iPriceBookId>{2} and isnull(iCreatedDate,0)>{3} {4}", strPBHeaderCommand, iToLocationId,
                       objPBSyncStatus.arrSyncStatusDetails[0].iMaxId, iStartDateTime, strFilterIDScript));
                    }
                    if (objPBSyncStatus.bEdited == true)
                    {
                        // The separator is only needed when the new-rows branch already wrote a
                        // query; this avoids a statement that begins with Union All.
                        if (sbPriceBookHeaderCommand.Length > 0)
                        {
                            sbPriceBookHeaderCommand.Append("\n Union All \n");
                        }
                        // This branch covers edited, undeleted headers owned by other locations.
                        // They must have been modified after the last send, or received by sync at
                        // or after it, and must not be marked as being edited at the target
                        // location.
                        sbPriceBookHeaderCommand.Append(string.Format("  {0} and isnull(iCreatedDate,0)<>isnull(iModifiedDate,0) and isnull(iModifiedDate,0)>={3} and iLocationId<>{1} and bMarkDeleted=0 and (iModifiedDate>{2} or isnull(iSyncReceivedDate,0)>={2}) and iEditingLocation<> {1} {4}",
                           strPBHeaderCommand, iToLocationId, objPBSyncStatus.arrSyncStatusDetails[0].iLastSentDateTime, iStartDateTime, strFilterIDScript));
                        sbPriceBookHeaderCommand.Append("\n Union All \n");
                        // This branch covers headers owned by the target location itself, but only
                        // those flagged bEditedFrom=1. Both edited branches also require a
                        // modified date at or after iStartDateTime.
                        sbPriceBookHeaderCommand.Append(string.Format("  {0} and isnull(iCreatedDate,0)<>isnull(iModifiedDate,0) and isnull(iModifiedDate,0)>={3} and iLocationId={1} and bMarkDeleted=0 and bEditedFrom=1 and (isnull(iModifiedDate,0)>{2} or isnull(iSyncReceivedDate,0)>={2}) and iEditingLocation<> {1} {4}"
                            , strPBHeaderCommand, iToLocationId, objPBSyncStatus.arrSyncStatusDetails[0].iLastSentDateTime, iStartDateTime, strFilterIDScript));
                    }
                    if (objPBSyncStatus.bDeleted == true)
                    {
                        if (sbPriceBookHeaderCommand.Length > 0)
                        {
                            sbPriceBookHeaderCommand.Append("\n\r Union All \n\r");
                        }
                        // Deleted headers use the same split as the edited ones: rows owned
                        // elsewhere, then target-owned rows with bEditedFrom=1. The receive-date
                        // alternative and the editing-location check are not used here.
                        sbPriceBookHeaderCommand.Append(string.Format("  {0} and isnull(iCreatedDate,0)<>isnull(iModifiedDate,0) and isnull(iModifiedDate,0)>={3} and iLocationId<>{1} and isnull(iModifiedDate,0)>{2} and bMarkDeleted=1 {4}",
                            strPBHeaderCommand, iToLocationId, objPBSyncStatus.arrSyncStatusDetails[0].iLastSentDateTime, iStartDateTime, strFilterIDScript));
                        sbPriceBookHeaderCommand.Append("\n Union All \n");
                        sbPriceBookHeaderCommand.Append(string.Format("  {0} and isnull(iCreatedDate,0)<>isnull(iModifiedDate,0) and isnull(iModifiedDate,0)>={3} and iLocationId={1} and isnull(iModifiedDate,0)>{2} and bEditedFrom=1 and bMarkDeleted=1 {4}",
                            strPBHeaderCommand, iToLocationId, objPBSyncStatus.arrSyncStatusDetails[0].iLastSentDateTime, iStartDateTime, strFilterIDScript));
                    }
                }
                else
                {
                    // With no sync status the base query is used alone. That means every header,
                    // or the one requested book, is returned, and strFilterIDScript is not
                    // applied.
                    sbPriceBookHeaderCommand = new StringBuilder();
                    sbPriceBookHeaderCommand.Append(string.Format("{0}",strPBHeaderCommand));
                }
                FConvert.LogFile(String.Format("PriceBookDetailedLog_{1}_{0}.txt", iLastSentDateTime, iToLocationId), sbPriceBookHeaderCommand.ToString());
                objPriceBookHeader = new List<PriceBookHeader>();
                using (IDataReader oDbDataReader = m_objDB.ExecuteReader(CommandType.Text, sbPriceBookHeaderCommand.ToString()))
                {
                    while (oDbDataReader.Read())
                    {
                        // Any row read marks the status as having data, even if that header later
                        // turns out to have no details to write.
                        objStatus.arrSyncStatusDetails[0].bStatus = true;
                        PriceBookHeader objPriceBookHeader1 = new PriceBookHeader()
                        {
                            PriceBookId = Convert.ToInt32(oDbDataReader["iPriceBookId"]),
                            PriceBookName = Convert.ToString(oDbDataReader["sPriceBookName"]),
                            Active = Convert.ToBoolean(oDbDataReader["bActive"]),
                            CustomizeDisplay = Convert.ToInt16(oDbDataReader["iCustomizeDisplay"]),
                            LocationId = Convert.ToInt32(oDbDataReader["iLocationId"]),
                            MarkDeleted = Convert.ToBoolean(oDbDataReader["bMarkDeleted"]),
                            EditedFrom = Convert.ToBoolean(oDbDataReader["bEditedFrom"]),
                            CreatedDate = Convert.ToInt64(oDbDataReader["iCreatedDate"]),
                            ModifiedDate = Convert.ToInt64(oDbDataReader["iModifiedDate"]),
                            SyncReceivedDate = Convert.ToInt64(oDbDataReader["iSyncReceivedDate"] != DBNull.Value ? oDbDataReader["iSyncReceivedDate"] : 0),
                            EditingLocation = Convert.ToInt32(oDbDataReader["iEditingLocation"] != DBNull.Value ? oDbDataReader["iEditingLocation"] : 0),
                            sAbbr = Convert.ToString(oDbDataReader["sAbbr"])
                        };
                        objPriceBookHeader.Add(objPriceBookHeader1);
                    }
                    oDbDataReader.Close();
                    oDbDataReader.Dispose();
                }
                // When no header matched, the method returns at once. No XML is written,
                // lstMasterSyncStatus is untouched, and bIsEmpty keeps whatever value the caller
                // passed.
                if (objPriceBookHeader != null && objPriceBookHeader.Count > 0)
                {
                    string strPBDCommand = string.Empty;
                    if (iPriceBookId > 0)
                    {
                        // Nullable value and audit columns are wrapped in ISNULL so the Convert
                        // calls in the reader never see DBNull. The aliases LocationId,
                        // CreatedDate and similar names are the ones the reader looks up.
                        strPBDCommand = string.Format(@"SELECT {0}.iPriceBookId, iProductId, {1} AS iAccountId, iTagId, iCurrency, iStartDate, iEndDate, fMinQty, fMaxQty,
                            iUnit, ISNULL(fVal0, 0) as fVal0, ISNULL(fVal1, 0) as fVal1, ISNULL(fVal2, 0) as fVal2, 
                            ISNULL(fVal3, 0) as fVal3, ISNULL(fVal4, 0) as fVal4, ISNULL(fVal5, 0) as fVal5, ISNULL(fVal6, 0) as fVal6, 
                            ISNULL(fVal7, 0) as fVal7, ISNULL(fVal8, 0) as fVal8, ISNULL(fVal9, 0) as fVal9, ISNULL(fVal10, 0) as fVal10, 
                            ISNULL(fVal11, 0) as fVal11, ISNULL(fVal12, 0) as fVal12, ISNULL(fVal13, 0) as fVal13, {0}.bMarkDeleted,
                            ISNULL({0}.iLocationId, 0) as LocationId,ISNULL({0}.bEditedFrom, 0) as EditedFrom,ISNULL({0}.iCreatedDate, 0) as CreatedDate,
                            ISNULL({0}.iModifiedDate, 0) as ModifiedDate,ISNULL({0}.iSyncReceivedDate,0) as SyncReceivedDate,
                            ISNULL({0}.iEditingLocation,0) as EditingLocation,ISNULL(iCreatedBy,0) as CreatedBy,ISNULL(iModifiedBy,0) as ModifiedBy
                            from {0} With (ReadUncommitted) where {0}.iPriceBookId={2}", strTableDetails, strCondition, iPriceBookId);
                    }
                    else
                    {
                        // Without a specific book id the query starts from where 0=0. Each header
                        // later appends its own iPriceBookId condition.
                        strPBDCommand = string.Format(@"SELECT {0}.iPriceBookId, iProductId, {1} AS iAccountId, iTagId, iCurrency, iStartDate, iEndDate, fMinQty, fMaxQty,
                            iUnit, ISNULL(fVal0, 0) as fVal0, ISNULL(fVal1, 0) as fVal1, ISNULL(fVal2, 0) as fVal2, 
                            ISNULL(fVal3, 0) as fVal3, ISNULL(fVal4, 0) as fVal4, ISNULL(fVal5, 0) as fVal5, ISNULL(fVal6, 0) as fVal6, 
                            ISNULL(fVal7, 0) as fVal7, ISNULL(fVal8, 0) as fVal8, ISNULL(fVal9, 0) as fVal9, ISNULL(fVal10, 0) as fVal10, 
                            ISNULL(fVal11, 0) as fVal11, ISNULL(fVal12, 0) as fVal12, ISNULL(fVal13, 0) as fVal13, {0}.bMarkDeleted,
                            ISNULL({0}.iLocationId, 0) as LocationId,ISNULL({0}.bEditedFrom, 0) as EditedFrom,ISNULL({0}.iCreatedDate, 0) as CreatedDate,
                            ISNULL({0}.iModifiedDate, 0) as ModifiedDate,ISNULL({0}.iSyncReceivedDate,0) as SyncReceivedDate,
                            ISNULL({0}.iEditingLocation,0) as EditingLocation,ISNULL(iCreatedBy,0) as CreatedBy,ISNULL(iModifiedBy,0) as ModifiedBy
                            from {0} With (ReadUncommitted) where 0=0", strTableDetails, strCondition);
                    }
                    StringBuilder sbPriceBookDetailsCommand = null;
                    if (strFilterBP.Length > 0)
                    {
                        // The filter text is adapted once, outside the per-header loop, so every
                        // detail query gets the same text.
                        strFilterBP = strFilterBP.Replace("WHERE", "and");
                        if (strFilterBP.Contains("iTagId"))
                        {
                            // A tag condition is widened so that rows with tag 0 also pass. For
                            // example, WHERE iTagId = 7 becomes and (1=1 and iTagId = 7 or iTagId
                            // = 0).
                            strFilterBP = "and (1=1 " + strFilterBP + " or iTagId = 0)";
                        }
                    }
                    // Details are fetched with a separate query for each header, so the number of
                    // database round trips grows with the number of headers found.
                    foreach (var PBH in objPriceBookHeader)
                    {
                        sbPriceBookDetailsCommand = new StringBuilder();
                        if (objPBSyncStatus != null)
                        {
                            if (objPBSyncStatus.bNew == true)
                            {
                                // New detail rows are matched by this header's id rather than by
                                // iMaxId. Unlike the header query, the start-time bound applies
                                // here only to the created date.
                                sbPriceBookDetailsCommand.Append(string.Format("  {0} and iCreatedDate=iModifiedDate and iLocationId<>{1} and iPriceBookId={2} and isnull(iCreatedDate,0)>{3} {4}", strPBDCommand, iToLocationId, PBH.PriceBookId,
                                    iStartDateTime, strFilterBP));
                            }

                            if (objPBSyncStatus.bEdited == true)
                            {

                                if (sbPriceBookDetailsCommand.Length > 0)
                                {
                                    sbPriceBookDetailsCommand.Append("\n Union All \n");
                                }
                                // The edited detail branches mirror the header ones:
                                // other-location rows, then target-owned rows with bEditedFrom=1.
                                // Neither applies iStartDateTime.
                                sbPriceBookDetailsCommand.Append(string.Format("  {0}  and isnull(iCreatedDate,0)<>isnull(iModifiedDate,0) and iLocationId<>{1} and bMarkDeleted=0 and (iModifiedDate>{2} or isnull(iSyncReceivedDate,0)>={2}) and iEditingLocation<> {1} and iPriceBookId={3} {4}",
                                    strPBDCommand, iToLocationId, objPBSyncStatus.arrSyncStatusDetails[0].iLastSentDateTime, PBH.PriceBookId, strFilterBP));
                                sbPriceBookDetailsCommand.Append("\n Union All \n");
                                sbPriceBookDetailsCommand.Append(string.Format("  {0}  and isnull(iCreatedDate,0)<>isnull(iModifiedDate,0)  and iLocationId={1} and bEditedFrom=1 and bMarkDeleted=0 and (iModifiedDate>{2} or isnull(iSyncReceivedDate,0)>={2} ) and iEditingLocation<> {1} and iPriceBookId={3} {4}",
                                    strPBDCommand, iToLocationId,
                                   objPBSyncStatus.arrSyncStatusDetails[0].iLastSentDateTime, PBH.PriceBookId, strFilterBP));
                            }

                            if (objPBSyncStatus.bDeleted == true)
                            {
                                if (sbPriceBookDetailsCommand.Length > 0)
                                {
                                    sbPriceBookDetailsCommand.Append("\n Union All \n");
                                }
                                // Deleted detail rows are selected by modified date after the last
                                // send and bMarkDeleted=1, split by owner in the same way as the
                                // headers.
                                sbPriceBookDetailsCommand.Append(string.Format("  {0} and isnull(iCreatedDate,0)<>isnull(iModifiedDate,0) and iLocationId<>{1} and isnull(iModifiedDate,0)>{2} and bMarkDeleted=1 and iPriceBookId={3} {4}", strPBDCommand, iToLocationId,
                                   objPBSyncStatus.arrSyncStatusDetails[0].iLastSentDateTime, PBH.PriceBookId, strFilterBP));
                                sbPriceBookDetailsCommand.Append("\n Union All \n");
                                sbPriceBookDetailsCommand.Append(string.Format("  {0} and isnull(iCreatedDate,0)<>isnull(iModifiedDate,0) and iLocationId={1} and isnull(iModifiedDate,0)>{2} and bEditedFrom=1 and bMarkDeleted=1 and iPriceBookId={3} {4}"
                                    , strPBDCommand, iToLocationId, objPBSyncStatus.arrSyncStatusDetails[0].iLastSentDateTime, PBH.PriceBookId, strFilterBP));
                            }
                        }
                        else
                        {
                            // Without sync status, every detail row of the book that passes the
                            // user filter is exported.
                            sbPriceBookDetailsCommand = new StringBuilder();
                            sbPriceBookDetailsCommand.Append(string.Format("{0} and iPriceBookId={1} {2}",
                          strPBDCommand, PBH.PriceBookId,
                          strFilterBP));
                        }
                        FConvert.LogFile(String.Format("PriceBookDetailedLog_{1}_{0}.txt", iLastSentDateTime, iToLocationId), sbPriceBookDetailsCommand.ToString());
                        using (IDataReader oDbDataReader = m_objDB.ExecuteReader(CommandType.Text, sbPriceBookDetailsCommand.ToString()))
                        {
                            // A fresh list is created for each header, so a header whose query
                            // returns nothing ends up with an empty, non-null PBDetails array.
                            objPriceBookDetails = new List<PriceBookDetails>();
                            while (oDbDataReader.Read())
                            {
                                PriceBookDetails objPriceBookDetails1 = new PriceBookDetails()
                                {
                                    PriceBookId = Convert.ToInt32(oDbDataReader["iPriceBookId"]),
                                    ProductId = Convert.ToInt32(oDbDataReader["iProductId"]),
                                    AccountId = Convert.ToInt32(oDbDataReader["iAccountId"]),
                                    CurrencyId = Convert.ToInt32(oDbDataReader["iCurrency"]),
                                    TagId = Convert.ToInt32(oDbDataReader["iTagId"]),
                                    StartDate = Convert.ToInt32(oDbDataReader["iStartDate"]),
                                    EndDate = Convert.ToInt32(oDbDataReader["iEndDate"]),
                                    MinQty = Convert.ToDecimal(oDbDataReader["fMinQty"]),
                                    MaxQty = Convert.ToDecimal(oDbDataReader["fMaxQty"]),
                                    UnitId = Convert.ToInt32(oDbDataReader["iUnit"]),
                                    Val0 = Convert.ToDecimal(oDbDataReader["fVal0"]),
                                    Val1 = Convert.ToDecimal(oDbDataReader["fVal1"]),
                                    Val2 = Convert.ToDecimal(oDbDataReader["fVal2"]),
                                    Val3 = Convert.ToDecimal(oDbDataReader["fVal3"]),
                                    Val4 = Convert.ToDecimal(oDbDataReader["fVal4"]),
                                    Val5 = Convert.ToDecimal(oDbDataReader["fVal5"]),
                                    Val6 = Convert.ToDecimal(oDbDataReader["fVal6"]),
                                    Val7 = Convert.ToDecimal(oDbDataReader["fVal7"]),
                                    Val8 = Convert.ToDecimal(oDbDataReader["fVal8"]),
                                    Val9 = Convert.ToDecimal(oDbDataReader["fVal9"]),
                                    Val10 = Convert.ToDecimal(oDbDataReader["fVal10"]),
                                    Val11 = Convert.ToDecimal(oDbDataReader["fVal11"]),
                                    Val12 = Convert.ToDecimal(oDbDataReader["fVal12"]),
                                    Val13 = Convert.ToDecimal(oDbDataReader["fVal13"]),
                                    MarkDeleted = Convert.ToBoolean(oDbDataReader["bMarkDeleted"]),
                                    LocatoinId = Convert.ToInt16(oDbDataReader["LocationId"]),
                                    EditedFrom = Convert.ToBoolean(oDbDataReader["EditedFrom"]),
                                    CreatedDate = Convert.ToInt64(oDbDataReader["CreatedDate"]),
                                    ModifiedDate = Convert.ToInt64(oDbDataReader["ModifiedDate"]),
                                    SyncReceivedDate = Convert.ToInt64(oDbDataReader["SyncReceivedDate"] != DBNull.Value ? oDbDataReader["SyncReceivedDate"] : 0),
                                    EditingLocation = Convert.ToInt32(oDbDataReader["EditingLocation"] != DBNull.Value ? oDbDataReader["EditingLocation"] : 0),
                                    CreatedBy = Convert.ToInt32(oDbDataReader["CreatedBy"]),
                                    ModifiedBy = Convert.ToInt32(oDbDataReader["ModifiedBy"]),
                                };
                                objPriceBookDetails.Add(objPriceBookDetails1);
                            }
                        }
                        // An empty array here is what later causes the header to be skipped when
                        // the XML is written.
                        PBH.PBDetails = objPriceBookDetails.ToArray();

                    }
                }
                else
                {
                    return objStatus;
                }
                if (objPriceBookHeader != null && objPriceBookHeader.Count > 0)
                {
                    int iTagValue;
                    // The tag document-type code comes from a company preference, and which
                    // preference is read depends on the book type. Tag ids are tracked under that
                    // code in the master sync list.
                    iTagValue = new COptionbase().GetPreferenceValue(0, (PBType == PriceBookType.BUYING ? 5 : 4), iCompanyId);
                    List<int> lstAccounts = null;
                    List<int> lstProducts = null;
                    List<int> lstTags = null;
                    List<int> lstUnits = null;
                    // Each id list is seeded with the ids already recorded as failed for that
                    // master type, so merging adds to them rather than replacing them.
                    // SingleOrDefault throws if more than one entry matches, so the list must hold
                    // at most one entry per type, with ACCOUNT and VENDOR counting as one.
                    if (lstMasterSyncStatus.Count > 0)
                    {
                        if (lstMasterSyncStatus.Count(p => p.iDocumentType == (int)Common.DataStructs.DocumentType.ACCOUNT || p.iDocumentType == (int)Common.DataStructs.DocumentType.VENDOR) > 0)
                        {
                            lstAccounts = lstMasterSyncStatus.SingleOrDefault(p => p.iDocumentType == (int)Common.DataStructs.DocumentType.ACCOUNT || p.iDocumentType == (int)Common.DataStructs.DocumentType.VENDOR).iFailedIds.ToList();
                        }
                        else
                        {
                            //Get failed accounts from Price book details
                            lstAccounts = new List<int>();
                        }

                        if (lstMasterSyncStatus.Count(p => p.iDocumentType == (int)Common.DataStructs.DocumentType.PRODUCT) > 0)
                        {
                            lstProducts = lstMasterSyncStatus.SingleOrDefault(p => p.iDocumentType == (int)Common.DataStructs.DocumentType.PRODUCT).iFailedIds.ToList();
                        }
                        else
                        {
                            //Get failed products from Price book details
                            lstProducts = new List<int>();
                        }

                        if (lstMasterSyncStatus.Count(p => p.iDocumentType == iTagValue) > 0)
                        {
                            lstTags = lstMasterSyncStatus.SingleOrDefault(p => p.iDocumentType == iTagValue).iFailedIds.ToList();
                        }
                        else
                        {
                            lstTags = new List<int>();
                        }

                        if (lstMasterSyncStatus.Count(p => p.iDocumentType == (int)Common.DataStructs.DocumentType.UNIT) > 0)
                        {
                            lstUnits = lstMasterSyncStatus.SingleOrDefault(p => p.iDocumentType == (int)Common.DataStructs.DocumentType.UNIT).iFailedIds.ToList();
                        }
                        else
                        {
                            lstUnits = new List<int>();
                        }
                    }
                    else
                    {
                        lstAccounts = new List<int>();
                        lstProducts = new List<int>();
                        lstTags = new List<int>();
                        lstUnits = new List<int>();
                    }

                    // Distinct positive ids are collected from every detail row of every header,
                    // and zero ids are skipped. For example, detail accounts 0, 5, 5 add only 5.
                    for (int iIndex = 0; objPriceBookHeader != null && iIndex < objPriceBookHeader.Count; iIndex++)
                    {
                        for (int iInnerIndex = 0; objPriceBookHeader[iIndex].PBDetails != null && iInnerIndex < objPriceBookHeader[iIndex].PBDetails.Length; iInnerIndex++)
                        {
                            if (!lstAccounts.Contains(objPriceBookHeader[iIndex].PBDetails[iInnerIndex].AccountId) && (objPriceBookHeader[iIndex].PBDetails[iInnerIndex].AccountId > 0))
                            {
                                lstAccounts.Add(objPriceBookHeader[iIndex].PBDetails[iInnerIndex].AccountId);
                            }
                            if (!lstProducts.Contains(objPriceBookHeader[iIndex].PBDetails[iInnerIndex].ProductId) && (objPriceBookHeader[iIndex].PBDetails[iInnerIndex].ProductId > 0))
                            {
                                lstProducts.Add(objPriceBookHeader[iIndex].PBDetails[iInnerIndex].ProductId);
                            }
                            if (!lstTags.Contains(objPriceBookHeader[iIndex].PBDetails[iInnerIndex].TagId) && (objPriceBookHeader[iIndex].PBDetails[iInnerIndex].TagId > 0))
                            {
                                lstTags.Add(objPriceBookHeader[iIndex].PBDetails[iInnerIndex].TagId);
                            }
                            if (!lstUnits.Contains(objPriceBookHeader[iIndex].PBDetails[iInnerIndex].UnitId) && (objPriceBookHeader[iIndex].PBDetails[iInnerIndex].UnitId > 0))
                            {
                                lstUnits.Add(objPriceBookHeader[iIndex].PBDetails[iInnerIndex].UnitId);
                            }
                        }
                    }
                    SyncStatus objMasterSyncStatus = null;
                    // An existing entry has its failed ids replaced by the merged list, but only
                    // when that list is non-empty. Because the list was seeded from the entry
                    // itself, nothing already recorded is lost.
                    if (lstMasterSyncStatus.Count(p => p.iDocumentType == (int)Common.DataStructs.DocumentType.ACCOUNT || p.iDocumentType == (int)Common.DataStructs.DocumentType.VENDOR) > 0)
                    {
                        if (lstAccounts != null && lstAccounts.Count > 0)
                        {
                            lstMasterSyncStatus.SingleOrDefault(p => p.iDocumentType == (int)Common.DataStructs.DocumentType.ACCOUNT || p.iDocumentType == (int)Common.DataStructs.DocumentType.VENDOR).iFailedIds = lstAccounts.ToArray();
                        }
                    }
                    else
                    {
                        // When no account or vendor entry exists, a new entry is typed as ACCOUNT
                        // for both buying and selling books. It is flagged new and edited so the
                        // referenced records are sent as well.
                        objMasterSyncStatus = new SyncStatus()
                       {
                           iDocumentType = (int)Common.DataStructs.DocumentType.ACCOUNT,
                           iFailedIds = lstAccounts.ToArray(),
                       bNew=true,
                       bEdited=true
                       };
                        // An entry is added only when it has a positive type and at least one id.
                        // This stops the tag entry from being added when the preference yields a
                        // non-positive code.
                        if (objMasterSyncStatus.iDocumentType > 0 && objMasterSyncStatus.iFailedIds != null && objMasterSyncStatus.iFailedIds.Length != 0)
                        {
                            lstMasterSyncStatus.Add(objMasterSyncStatus);
                        }
                    }

                    // Products follow the same merge-or-add rule as accounts.
                    if (lstMasterSyncStatus.Count(p => p.iDocumentType == (int)Common.DataStructs.DocumentType.PRODUCT) > 0)
                    {
                        if (lstProducts != null && lstProducts.Count > 0)
                        {
                            lstMasterSyncStatus.SingleOrDefault(p => p.iDocumentType == (int)Common.DataStructs.DocumentType.PRODUCT).iFailedIds = lstProducts.ToArray();
                        }
                    }
                    else
                    {
                        objMasterSyncStatus = new SyncStatus()
                        {
                            iDocumentType = (int)Common.DataStructs.DocumentType.PRODUCT,
                            iFailedIds = lstProducts.ToArray(),
                       bNew=true,
                       bEdited=true
                        };
                        if (objMasterSyncStatus.iDocumentType > 0 && objMasterSyncStatus.iFailedIds != null && objMasterSyncStatus.iFailedIds.Length != 0)
                        {
                            lstMasterSyncStatus.Add(objMasterSyncStatus);
                        }
                    }

                    // Tags are merged under the preference-derived code, so an entry stored under
                    // a different tag code is not matched here.
                    if (lstMasterSyncStatus.Count(p => p.iDocumentType == iTagValue) > 0)
                    {
                        if (lstTags != null && lstTags.Count > 0)
                        {
                            lstMasterSyncStatus.SingleOrDefault(p => p.iDocumentType == iTagValue).iFailedIds = lstTags.ToArray();
                        }
                    }
                    else
                    {
                        objMasterSyncStatus = new SyncStatus()
                       {
                           iDocumentType = iTagValue,
                           iFailedIds = lstTags.ToArray(),
                       bNew=true,
                       bEdited=true
                       };
                        if (objMasterSyncStatus.iDocumentType > 0 && objMasterSyncStatus.iFailedIds != null && objMasterSyncStatus.iFailedIds.Length != 0)
                        {
                            lstMasterSyncStatus.Add(objMasterSyncStatus);
                        }
                    }

                    // Units follow the same merge-or-add rule.
                    if (lstMasterSyncStatus.Count(p => p.iDocumentType == (int)Common.DataStructs.DocumentType.UNIT) > 0)
                    {
                        if (lstUnits != null && lstUnits.Count > 0)
                        {
                            lstMasterSyncStatus.SingleOrDefault(p => p.iDocumentType == (int)Common.DataStructs.DocumentType.UNIT).iFailedIds = lstUnits.ToArray();
                        }
                    }
                    else
                    {
                        objMasterSyncStatus = new SyncStatus()
                        {
                            iDocumentType = (int)Common.DataStructs.DocumentType.UNIT,
                            iFailedIds = lstUnits.ToArray(),
                        bNew=true,
                        bEdited=true
                        };
                        if (objMasterSyncStatus.iDocumentType > 0 && objMasterSyncStatus.iFailedIds != null && objMasterSyncStatus.iFailedIds.Length != 0)
                        {
                            lstMasterSyncStatus.Add(objMasterSyncStatus);
                        }
                    }

                    // One root element wraps every header for this book type. Its MaxId is the id
                    // captured before querying, or 0 if that lookup failed.
                    objwriter.WriteStartElement(PBType == PriceBookType.BUYING ? "BuyerPriceBook" : "SellerPriceBook");
                    objwriter.WriteAttributeString("MaxId", iFailedMaxId.ToString());
                    foreach (var item in objPriceBookHeader)
                    {
                        // Headers without detail rows are not written, even though they were
                        // counted when bStatus was set.
                        if (item.PBDetails != null)
                        {
                            if (item.PBDetails != null && item.PBDetails.Length != 0)
                            {

                                objwriter.WriteStartElement("PriceBookHeader");
                                // Bool attributes are written through ToString, so they appear as
                                // True or False. The header's CreatedDate is not written.
                                objwriter.WriteAttributeString("PriceBookType", PBType == PriceBookType.BUYING ? "Buyer" : "Seller");
                                objwriter.WriteAttributeString("PriceBookId", item.PriceBookId.ToString());
                                objwriter.WriteAttributeString("PriceBookName", item.PriceBookName.ToString());
                                objwriter.WriteAttributeString("Active", item.Active.ToString());
                                objwriter.WriteAttributeString("LocationId", item.LocationId.ToString());
                                objwriter.WriteAttributeString("CustomizeDisplay", item.CustomizeDisplay.ToString());
                                objwriter.WriteAttributeString("MarkDeleted", item.MarkDeleted.ToString());
                                objwriter.WriteAttributeString("ModifiedDate", item.ModifiedDate.ToString());
                                objwriter.WriteAttributeString("SyncReceivedDate", item.SyncReceivedDate.ToString());
                                objwriter.WriteAttributeString("EditingLocation", item.EditingLocation.ToString());
                                objwriter.WriteAttributeString("EditedFrom", item.EditedFrom.ToString());
                                objwriter.WriteAttributeString("sAbbr", item.sAbbr.ToString());
                                // Each detail becomes a PriceBookDetails element whose child
                                // values are written by WriteXMLLine in a fixed order. Decimal
                                // values go through ToString, which uses the current culture.
                                foreach (var PBD in item.PBDetails)
                                {
                                    objwriter.WriteStartElement("PriceBookDetails");
                                    WriteXMLLine(ref objwriter, "ProductId", PBD.ProductId.ToString());
                                    WriteXMLLine(ref objwriter, "AccountId", PBD.AccountId.ToString());
                                    WriteXMLLine(ref objwriter, "TagId", PBD.TagId.ToString());
                                    WriteXMLLine(ref objwriter, "CurrencyId", PBD.CurrencyId.ToString());
                                    WriteXMLLine(ref objwriter, "StartDate", PBD.StartDate.ToString());
                                    WriteXMLLine(ref objwriter, "EndDate", PBD.EndDate.ToString());
                                    WriteXMLLine(ref objwriter, "UnitId", PBD.UnitId.ToString());
                                    WriteXMLLine(ref objwriter, "MinQty", PBD.MinQty.ToString());
                                    WriteXMLLine(ref objwriter, "MaxQty", PBD.MaxQty.ToString());
                                    WriteXMLLine(ref objwriter, "Val0", PBD.Val0.ToString());
                                    WriteXMLLine(ref objwriter, "Val1", PBD.Val1.ToString());
                                    WriteXMLLine(ref objwriter, "Val2", PBD.Val2.ToString());
                                    WriteXMLLine(ref objwriter, "Val3", PBD.Val3.ToString());
                                    WriteXMLLine(ref objwriter, "Val4", PBD.Val4.ToString());
                                    WriteXMLLine(ref objwriter, "Val5", PBD.Val5.ToString());
                                    WriteXMLLine(ref objwriter, "Val6", PBD.Val6.ToString());
                                    WriteXMLLine(ref objwriter, "Val7", PBD.Val7.ToString());
                                    WriteXMLLine(ref objwriter, "Val8", PBD.Val8.ToString());
                                    WriteXMLLine(ref objwriter, "Val9", PBD.Val9.ToString());
                                    WriteXMLLine(ref objwriter, "Val10", PBD.Val10.ToString());
                                    WriteXMLLine(ref objwriter, "Val11", PBD.Val11.ToString());
                                    WriteXMLLine(ref objwriter, "Val12", PBD.Val12.ToString());
                                    WriteXMLLine(ref objwriter, "Val13", PBD.Val13.ToString());
                                    WriteXMLLine(ref objwriter, "MarkDeleted", PBD.MarkDeleted.ToString());
                                    WriteXMLLine(ref objwriter, "LocationId", PBD.LocatoinId.ToString());
                                    // This name is Editedfrom, while the header attribute is
                                    // EditedFrom. XML names are case-sensitive, so a reader must
                                    // match each spelling exactly.
                                    WriteXMLLine(ref objwriter, "Editedfrom", PBD.EditedFrom.ToString());
                                    WriteXMLLine(ref objwriter, "CreatedDate", PBD.CreatedDate.ToString());
                                    WriteXMLLine(ref objwriter, "ModifiedDate", PBD.ModifiedDate.ToString());
                                    WriteXMLLine(ref objwriter, "SyncReceivedDate", PBD.SyncReceivedDate.ToString());
                                    WriteXMLLine(ref objwriter, "EditingLocation", PBD.EditingLocation.ToString());
                                    WriteXMLLine(ref objwriter, "CreatedBy", PBD.CreatedBy.ToString());
                                    WriteXMLLine(ref objwriter, "ModifiedBy", PBD.ModifiedBy.ToString());
                                    // This closes the PriceBookDetails element; the next end
                                    // closes PriceBookHeader, and the one after the loop closes
                                    // the root. The start and end calls must stay paired.
                                    objwriter.WriteEndElement();
                                }
                                objwriter.WriteEndElement();
                            }
                        }
                    }
                    objwriter.WriteEndElement();
                   // Once headers were found this is set to false, whether or not any header
                   // element was actually written.
                   bIsEmpty = false;
                }
                FConvert.LogFile(String.Format("PriceBookDetailedLog_{1}_{0}.txt", iLastSentDateTime, iToLocationId), "end");
                // objStatus now carries the max id, and bStatus is true because at least one
                // header was read.
                return objStatus;
            }
            catch (Exception ex)
            {
                // On any failure the message goes to strErrorMsg and is logged, and the status is
                // returned as it stood. Elements already started on objwriter are not ended here.
                strErrorMsg = ex.Message;
                FConvert.LogFile("PriceBookLog.txt", String.Format("GetPriceBookDataAsXML : {0} : {1} : {2}", DateTime.Now, ex.Message, ""));
                return objStatus;
            }
            finally
            {
                // The connection opened at the start is closed here on every exit path, including
                // the early return and the catch block.
                if (objConnection != null && objConnection.State == ConnectionState.Open)
                {
                    objConnection.Close();
                }
            }
        }
    }
}
