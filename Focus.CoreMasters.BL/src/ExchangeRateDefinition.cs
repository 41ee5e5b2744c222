/*
 * Keeps exchange rates per base currency and effective date, and moves them between locations
 * through an XML file. Lookups take the latest undeleted header on or before a date. Saves upsert
 * the header of the exact date in one transaction and rewrite its rows, and deletes only flag the
 * header. Export picks headers that are new or edited since the last send, loads their rows and
 * serializes them. Import reads that same shape back and replays each header as a delete or a
 * received save. Every public method sets m_objDB from the company id and clears it when done, and
 * the private row reader works only while a caller has it set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using Focus.CoreMasters.DataStructs;

namespace Focus.CoreMasters.BL
{
    /// <summary>
    /// Exchange rates of a base currency by effective date: a header in mCore_ExchangeRate and one
    /// row per currency in mCore_ExchangeRateDefinition (the tables 018's migration fills). The
    /// rate of a row is the base-currency value of one unit of the row's currency; iDefinedAs
    /// keeps which currency the user gave it in (the row's own, or the base currency, for which
    /// the migration stores 1/rate). Headers are soft-deleted and carry the synchronisation
    /// columns (created/modified/received dates, origin and editing location).
    /// </summary>
    public class ExchangeRateDefinition : IExchangeRateDefinition
    {
        /// <summary>
        /// Company database of the call in progress. Each public method assigns it first and sets
        /// it to null in its finally block. GetExchangeRateRows has no database of its own and
        /// reads this field, so it may only run inside a public method that has set it.
        /// </summary>
        private Database m_objDB = null;

        /// <summary>
        /// SQL text, not a value. It is pasted into statements, so the timestamp comes from the
        /// database server's clock when the statement runs, in whatever integer form
        /// fCore_DateTimeToInt returns.
        /// </summary>
        private const string NOW = "dbo.fCore_DateTimeToInt(dbo.fCore_GetDate())";

        /// <summary>
        /// The rates in force on iEffectiveDt: the rows of the latest undeleted header of the base
        /// currency whose effective date is not after it.
        /// </summary>
        public ExchangeRateBody[] GetExchangeRateDetails(int iCompanyID, int iCurrencyId, long iEffectiveDt, ref int iErrorNo, ref string strErrorMsg)
        {
            // The database is chosen per call from the company id, so one instance can serve
            // several companies in turn.
            m_objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyID);
            List<ExchangeRateBody> lstBody = new List<ExchangeRateBody>();
            try
            {
                // Example: base currency 5 has undeleted headers dated 100, 200 and 300. A request
                // for 250 returns the rows of header 200, and one for 50 returns an empty array.
                // If two undeleted headers share a date, the higher id wins. The INNER JOIN drops
                // rows whose currency has no mCore_Currency entry. The LEFT JOIN keeps rows whose
                // iDefinedAs matches no currency, and their DefinedCurrencyName converts from
                // DBNull to an empty string.
                DbCommand dbCommand = m_objDB.GetSqlStringCommand(
                    @"SELECT D.iExchangeRateId, D.iCurrencyNameId, C.sName AS sCurrency, D.iDefinedAs, D.fRate, DC.sName AS sDefinedAs
                      FROM mCore_ExchangeRateDefinition D
                      INNER JOIN mCore_Currency C ON C.iCurrencyId = D.iCurrencyNameId
                      LEFT JOIN mCore_Currency DC ON DC.iCurrencyId = D.iDefinedAs
                      WHERE D.iExchangeRateId = (SELECT TOP 1 iExchangeRateId FROM mCore_ExchangeRate
                                                 WHERE iBaseCurrencyId = @iBaseCurrencyId AND iEffectiveDate <= @iEffectiveDate AND bIsDeleted = 0
                                                 ORDER BY iEffectiveDate DESC, iExchangeRateId DESC)");
                m_objDB.AddInParameter(dbCommand, "@iBaseCurrencyId", DbType.Int32, iCurrencyId);
                m_objDB.AddInParameter(dbCommand, "@iEffectiveDate", DbType.Int64, iEffectiveDt);
                using (IDataReader objReader = m_objDB.ExecuteReader(dbCommand))
                {
                    while (objReader.Read())
                    {
                        lstBody.Add(new ExchangeRateBody
                        {
                            ExchangeRateId = Convert.ToInt32(objReader["iExchangeRateId"]),
                            CurrencyId = Convert.ToInt32(objReader["iCurrencyNameId"]),
                            CurrencyName = Convert.ToString(objReader["sCurrency"]),
                            DefinedAs = Convert.ToInt32(objReader["iDefinedAs"]),
                            Rate = Convert.ToDecimal(objReader["fRate"]),
                            DefinedCurrencyName = Convert.ToString(objReader["sDefinedAs"])
                        });
                    }
                }
            }
            catch (Exception Ex)
            {
                // Failure is reported only through the ref arguments, and rows already read before
                // the error are still returned. iErrorNo is not reset on success, so callers
                // should pass it in as 0.
                iErrorNo = -1;
                strErrorMsg = Ex.ToString();
            }
            finally
            {
                // Only the field is cleared. The reader's using block has already closed its
                // connection.
                m_objDB = null;
            }
            return lstBody.ToArray();
        }

        /// <summary>
        /// Saves the rates of one base currency and effective date: the header of that date is
        /// found (or made) and its rows replaced by ExRateDef. A rate that comes in from another
        /// location (sync or import) keeps its origin's dates and location and is stamped with the
        /// time it was received; one entered here takes the current time.
        /// </summary>
        public void SaveExchangeRate(int iCompanyId, ExchangeRateHeader objExchangeRateHeader, ref int iErrorNo, ref string strErrorMsg, bool bIsFromSync, bool bIsServer, bool IsFromImport)
        {
            m_objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            DbConnection DbCon = null;
            DbTransaction objDBTransaction = null;
            // Synced and imported saves are handled the same way: they keep the sender's created
            // and modified dates instead of stamping the current time.
            bool bReceived = bIsFromSync || IsFromImport;
            try
            {
                DbCon = m_objDB.CreateConnection();
                DbCon.Open();
                // The header upsert and every row insert run on this one transaction, so a failure
                // in any row leaves neither the header change nor the old rows' deletion in place.
                objDBTransaction = DbCon.BeginTransaction();

                // The lookup ignores deleted headers. Saving a date whose header was deleted
                // therefore inserts a fresh header rather than reviving the old one. A local
                // insert records 0 as the received date. A local update keeps the existing
                // received date, while a received one stamps it with the current time. When a
                // header already exists, all its rows are deleted, so ExRateDef replaces the rows
                // rather than merging with them.
                DbCommand dbHeader = m_objDB.GetSqlStringCommand(
                    @"DECLARE @iExchangeRateId INT
                      SELECT @iExchangeRateId = iExchangeRateId FROM mCore_ExchangeRate
                      WHERE iBaseCurrencyId = @iBaseCurrencyId AND iEffectiveDate = @iEffectiveDate AND bIsDeleted = 0
                      IF @iExchangeRateId IS NULL
                      BEGIN
                          INSERT INTO mCore_ExchangeRate (iBaseCurrencyId,iEffectiveDate,iCreatedDate,iModifiedDate,bIsDeleted,bEditedFrom,iLocationId,iSyncReceivedDate,iEditingLocation)
                          VALUES (@iBaseCurrencyId, @iEffectiveDate,
                                  CASE WHEN @bReceived = 1 THEN @iCreatedDate ELSE " + NOW + @" END,
                                  CASE WHEN @bReceived = 1 THEN @iModifiedDate ELSE " + NOW + @" END,
                                  0, @bEditedFrom, @iLocationId, CASE WHEN @bReceived = 1 THEN " + NOW + @" ELSE 0 END, @iEditingLocation)
                          SET @iExchangeRateId = SCOPE_IDENTITY()
                      END
                      ELSE
                      BEGIN
                          UPDATE mCore_ExchangeRate
                          SET iModifiedDate = CASE WHEN @bReceived = 1 THEN @iModifiedDate ELSE " + NOW + @" END,
                              bEditedFrom = @bEditedFrom, iEditingLocation = @iEditingLocation,
                              iSyncReceivedDate = CASE WHEN @bReceived = 1 THEN " + NOW + @" ELSE iSyncReceivedDate END
                          WHERE iExchangeRateId = @iExchangeRateId
                          DELETE FROM mCore_ExchangeRateDefinition WHERE iExchangeRateId = @iExchangeRateId
                      END
                      SELECT @iExchangeRateId");
                m_objDB.AddInParameter(dbHeader, "@iBaseCurrencyId", DbType.Int32, objExchangeRateHeader.BaseCurrency);
                m_objDB.AddInParameter(dbHeader, "@iEffectiveDate", DbType.Int64, objExchangeRateHeader.EffectiveDate);
                m_objDB.AddInParameter(dbHeader, "@bReceived", DbType.Boolean, bReceived);
                m_objDB.AddInParameter(dbHeader, "@iCreatedDate", DbType.Int64, objExchangeRateHeader.CreatedDate);
                m_objDB.AddInParameter(dbHeader, "@iModifiedDate", DbType.Int64, objExchangeRateHeader.ModifiedDate);
                m_objDB.AddInParameter(dbHeader, "@bEditedFrom", DbType.Boolean, objExchangeRateHeader.EditedFrom);
                m_objDB.AddInParameter(dbHeader, "@iLocationId", DbType.Int32, objExchangeRateHeader.LocationId);
                m_objDB.AddInParameter(dbHeader, "@iEditingLocation", DbType.Int32, objExchangeRateHeader.EditingLocationId);
                // SCOPE_IDENTITY yields a decimal and the existing-header branch yields an int,
                // and Convert.ToInt32 handles both.
                int iExchangeRateId = Convert.ToInt32(m_objDB.ExecuteScalar(dbHeader, objDBTransaction));

                // A null ExRateDef saves the header with no rows. On an existing header that also
                // removes all of its current rows.
                foreach (ExchangeRateBody objBody in objExchangeRateHeader.ExRateDef ?? new ExchangeRateBody[0])
                {
                    DbCommand dbBody = m_objDB.GetSqlStringCommand(
                        @"INSERT INTO mCore_ExchangeRateDefinition(iExchangeRateId,iCurrencyNameId,iDefinedAs,fRate)
                          VALUES(@iExchangeRateId,@iCurrencyNameId,@iDefinedAs,@fRate)");
                    m_objDB.AddInParameter(dbBody, "@iExchangeRateId", DbType.Int32, iExchangeRateId);
                    m_objDB.AddInParameter(dbBody, "@iCurrencyNameId", DbType.Int32, objBody.CurrencyId);
                    m_objDB.AddInParameter(dbBody, "@iDefinedAs", DbType.Int32, objBody.DefinedAs);
                    m_objDB.AddInParameter(dbBody, "@fRate", DbType.Decimal, objBody.Rate);
                    m_objDB.ExecuteNonQuery(dbBody, objDBTransaction);
                }
                // The new or found header id is written back to the caller's object only after the
                // commit succeeds. A failed save leaves ExchangeRateId as it was.
                objDBTransaction.Commit();
                objExchangeRateHeader.ExchangeRateId = iExchangeRateId;
            }
            catch (Exception Ex)
            {
                if (objDBTransaction != null)
                    objDBTransaction.Rollback();
                iErrorNo = -1;
                strErrorMsg = Ex.ToString();
            }
            finally
            {
                m_objDB = null;
                // The connection is closed whether the save committed or rolled back.
                if (DbCon != null && DbCon.State != ConnectionState.Closed) DbCon.Close();
            }
        }

        /// <summary>
        /// Deletes (marks deleted) the rates of one base currency: the header iExchageRateDetId
        /// when given, else the one of the effective date.
        /// </summary>
        public void DeleteExchangeRate(int iCompanyId, int iCurrencyId, int iExchageRateDetId, long iEffectiveDate, ref int iErrorNo, ref string strErrorMsg)
        {
            m_objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            try
            {
                // A positive iExchageRateDetId selects that header, but only if it belongs to this
                // base currency and is not already deleted. Zero or less selects by effective date
                // instead. Matching nothing is not an error. Setting iModifiedDate makes it differ
                // from iCreatedDate, which is what lets the export's edited branch send the
                // deletion onward.
                DbCommand dbCommand = m_objDB.GetSqlStringCommand(
                    "UPDATE mCore_ExchangeRate SET bIsDeleted = 1, iModifiedDate = " + NOW +
                    @" WHERE iBaseCurrencyId = @iBaseCurrencyId AND bIsDeleted = 0
                       AND ((@iExchangeRateId > 0 AND iExchangeRateId = @iExchangeRateId) OR (@iExchangeRateId <= 0 AND iEffectiveDate = @iEffectiveDate))");
                m_objDB.AddInParameter(dbCommand, "@iBaseCurrencyId", DbType.Int32, iCurrencyId);
                m_objDB.AddInParameter(dbCommand, "@iExchangeRateId", DbType.Int32, iExchageRateDetId);
                m_objDB.AddInParameter(dbCommand, "@iEffectiveDate", DbType.Int64, iEffectiveDate);
                m_objDB.ExecuteNonQuery(dbCommand);
            }
            catch (Exception Ex)
            {
                iErrorNo = -1;
                strErrorMsg = Ex.ToString();
            }
            finally
            {
                m_objDB = null;
            }
        }

        /// <summary>
        /// Writes the headers to send to location iToLocationId into ExchangeRate.xml (in
        /// strExportPath, else the temporary folder): new ones (above the last sent id, created
        /// since iStartDateTime) and edited ones (modified or received since the last send), in
        /// both cases not from that location. The status carries the current highest id and
        /// whether anything was written; with nothing to send the file is removed.
        /// </summary>
        public SyncStatus ExchangeRatesExport(SyncStatus objSyncStatus, int iToLocationId, long iStartDateTime, long iLastSentDateTime, int iCompanyID, ref string strErrorMsg, string strExportPath)
        {
            // An empty export path means the system temporary folder. Either way the file name is
            // fixed, so each export overwrites the last one.
            string strFilePath = strExportPath == "" ? Path.Combine(Path.GetTempPath(), "ExchangeRate.xml")
                                                     : Path.Combine(strExportPath, "ExchangeRate.xml");
            // The returned status is a new object. Its one detail row is for the target location
            // and carries the given last-sent time forward.
            SyncStatus objSync = new SyncStatus { iDocumentType = objSyncStatus.iDocumentType, bNew = objSyncStatus.bNew, bEdited = objSyncStatus.bEdited };
            objSync.arrSyncStatusDetails = new SyncStatusDetails[1] { new SyncStatusDetails { iLocationId = iToLocationId, iLastSentDateTime = iLastSentDateTime } };
            m_objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyID);
            try
            {
                // With no earlier detail the last max id is 0, so every header that passes the
                // other new-header tests counts as new.
                long iLastMaxId = objSyncStatus.arrSyncStatusDetails != null && objSyncStatus.arrSyncStatusDetails.Length > 0 ? objSyncStatus.arrSyncStatusDetails[0].iMaxId : 0;
                // The current highest id, read without waiting on locks, becomes the status's
                // iMaxId. A later call will pass it back as the last max id.
                object objMax = m_objDB.ExecuteScalar(CommandType.Text, "SELECT MAX(iExchangeRateId) FROM mCore_ExchangeRate WITH (READUNCOMMITTED)");
                objSync.arrSyncStatusDetails[0].iMaxId = objMax != null && objMax != DBNull.Value ? Convert.ToInt32(objMax) : 0;

                // A header counts as new when iCreatedDate equals iModifiedDate, its id is above
                // the last max id and it was created at or after the start. Example: with a last
                // max id of 10, header 12 created and never changed is new. After
                // DeleteExchangeRate it counts as edited, because its modified date now differs.
                // Deleted headers are not filtered out, so deletions are sent too. Headers that
                // came from the target location, or were last edited there, are skipped so they
                // are not sent back.
                DbCommand dbCommand = m_objDB.GetSqlStringCommand(
                    @"SELECT H.iExchangeRateId, H.iBaseCurrencyId, H.iEffectiveDate, H.iCreatedDate, H.iModifiedDate, H.bIsDeleted, H.bEditedFrom,
                             H.iLocationId, H.iSyncReceivedDate, H.iEditingLocation
                      FROM mCore_ExchangeRate H
                      WHERE H.iLocationId <> @iToLocation AND H.iEditingLocation <> @iToLocation
                        AND ((@bNew = 1 AND H.iCreatedDate = H.iModifiedDate AND H.iExchangeRateId > @iLastMaxId AND ISNULL(H.iCreatedDate, 0) >= @iStart)
                          OR (@bEdited = 1 AND (H.iCreatedDate <> H.iModifiedDate OR H.bEditedFrom = 1)
                              AND (H.iModifiedDate > @iLastSent OR ISNULL(H.iSyncReceivedDate, 0) >= @iLastSent) AND H.iModifiedDate >= @iStart))
                      ORDER BY H.iExchangeRateId");
                m_objDB.AddInParameter(dbCommand, "@iToLocation", DbType.Int32, iToLocationId);
                m_objDB.AddInParameter(dbCommand, "@bNew", DbType.Boolean, objSyncStatus.bNew);
                m_objDB.AddInParameter(dbCommand, "@bEdited", DbType.Boolean, objSyncStatus.bEdited);
                m_objDB.AddInParameter(dbCommand, "@iLastMaxId", DbType.Int64, iLastMaxId);
                m_objDB.AddInParameter(dbCommand, "@iStart", DbType.Int64, iStartDateTime);
                m_objDB.AddInParameter(dbCommand, "@iLastSent", DbType.Int64, iLastSentDateTime);
                List<ExchangeRateHeader> lstHeaders = new List<ExchangeRateHeader>();
                using (IDataReader objReader = m_objDB.ExecuteReader(dbCommand))
                {
                    while (objReader.Read())
                    {
                        lstHeaders.Add(new ExchangeRateHeader
                        {
                            ExchangeRateId = Convert.ToInt32(objReader["iExchangeRateId"]),
                            BaseCurrency = Convert.ToInt32(objReader["iBaseCurrencyId"]),
                            EffectiveDate = Convert.ToInt64(objReader["iEffectiveDate"]),
                            CreatedDate = Convert.ToInt64(objReader["iCreatedDate"]),
                            ModifiedDate = Convert.ToInt64(objReader["iModifiedDate"]),
                            Deleted = Convert.ToBoolean(objReader["bIsDeleted"]),
                            EditedFrom = Convert.ToBoolean(objReader["bEditedFrom"]),
                            LocationId = Convert.ToInt32(objReader["iLocationId"]),
                            SyncRecDate = objReader["iSyncReceivedDate"] == DBNull.Value ? 0 : Convert.ToInt64(objReader["iSyncReceivedDate"]),
                            EditingLocationId = Convert.ToInt32(objReader["iEditingLocation"])
                        });
                    }
                }
                // The rows are loaded after the header reader is closed. Each load is a separate
                // query through m_objDB.
                foreach (ExchangeRateHeader objHeader in lstHeaders)
                {
                    objHeader.ExRateDef = GetExchangeRateRows(objHeader.ExchangeRateId);
                }
                // bStatus tells the caller whether a file was produced for this location.
                objSync.arrSyncStatusDetails[0].bStatus = lstHeaders.Count > 0;
                if (lstHeaders.Count > 0)
                {
                    // The new max id is written into the file together with the headers.
                    ExchangeRate objExchangeRate = new ExchangeRate { MaxId = objSync.arrSyncStatusDetails[0].iMaxId, ExchangeRateHeaders = lstHeaders.ToArray() };
                    using (StreamWriter objWriter = new StreamWriter(strFilePath))
                    {
                        new XmlSerializer(typeof(ExchangeRate)).Serialize(objWriter, objExchangeRate);
                    }
                }
                else if (File.Exists(strFilePath))
                {
                    // With nothing to send, a file left at this path by an earlier export is
                    // removed so it is not taken as current.
                    File.Delete(strFilePath);
                }
            }
            catch (Exception Ex)
            {
                strErrorMsg = Ex.ToString();
                // The status is still returned on failure, and iMaxId may already hold the new
                // maximum.
                objSync.arrSyncStatusDetails[0].bStatus = false;
            }
            finally
            {
                m_objDB = null;
            }
            return objSync;
        }

        /// <summary>
        /// Reads ExchangeRate.xml from strImportPath (as ExchangeRatesExport writes it) and saves
        /// each header as received from its location; deleted ones are deleted here too.
        /// </summary>
        public bool ExchangeRateImport(int iCompanyID, string strImportPath, bool bIsServer, ref string strErrorMsg)
        {
            try
            {
                string strFilePath = Path.Combine(strImportPath, "ExchangeRate.xml");
                // A missing file means there is nothing to import, and that counts as success.
                if (!File.Exists(strFilePath))
                    return true;
                ExchangeRate objExchangeRate;
                using (StreamReader objReader = new StreamReader(strFilePath))
                {
                    objExchangeRate = (ExchangeRate)new XmlSerializer(typeof(ExchangeRate)).Deserialize(objReader);
                }
                // Headers are applied one by one, and each save commits on its own. The first
                // failure stops the loop and returns false, but the headers before it stay
                // applied. iErrorNo starts at 0 for every header, so only that header's result is
                // checked.
                foreach (ExchangeRateHeader objHeader in objExchangeRate.ExchangeRateHeaders ?? new ExchangeRateHeader[0])
                {
                    int iErrorNo = 0;
                    // The id passed in is 0, so the delete matches this base currency's header by
                    // effective date and ignores the sender's id.
                    if (objHeader.Deleted)
                        DeleteExchangeRate(iCompanyID, objHeader.BaseCurrency, 0, objHeader.EffectiveDate, ref iErrorNo, ref strErrorMsg);
                    else
                        SaveExchangeRate(iCompanyID, objHeader, ref iErrorNo, ref strErrorMsg, true, bIsServer, true);
                    if (iErrorNo != 0)
                        return false;
                }
                return true;
            }
            catch (Exception Ex)
            {
                strErrorMsg = Ex.ToString();
                return false;
            }
        }

        /// <summary>
        /// Returns only ids, currency, defined-as and rate, with no currency names. It has no try
        /// block, so a failure reaches the caller's catch, and it needs m_objDB to be set by that
        /// caller.
        /// </summary>
        private ExchangeRateBody[] GetExchangeRateRows(int iExchangeRateId)
        {
            DbCommand dbCommand = m_objDB.GetSqlStringCommand(
                "SELECT iExchangeRateId, iCurrencyNameId, iDefinedAs, fRate FROM mCore_ExchangeRateDefinition WHERE iExchangeRateId = @iExchangeRateId");
            m_objDB.AddInParameter(dbCommand, "@iExchangeRateId", DbType.Int32, iExchangeRateId);
            List<ExchangeRateBody> lstBody = new List<ExchangeRateBody>();
            using (IDataReader objReader = m_objDB.ExecuteReader(dbCommand))
            {
                while (objReader.Read())
                {
                    lstBody.Add(new ExchangeRateBody
                    {
                        ExchangeRateId = iExchangeRateId,
                        CurrencyId = Convert.ToInt32(objReader["iCurrencyNameId"]),
                        DefinedAs = Convert.ToInt32(objReader["iDefinedAs"]),
                        Rate = Convert.ToDecimal(objReader["fRate"])
                    });
                }
            }
            return lstBody.ToArray();
        }
    }
}
