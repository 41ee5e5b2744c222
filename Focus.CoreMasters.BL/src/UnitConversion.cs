/*
 * Loads, saves and soft-deletes the conversion rows of one base unit and product pair, and lists
 * the pairs that have any live rows. Every method fetches the company's Database into m_objDB,
 * runs parameterized SQL, and clears the field in finally, so nothing carries over between calls.
 * The usual cycle is GetProducts to pick a pair, getUnitConversionDetailsList to load its grid,
 * then saveUnitConversionDet to write the edited grid back; the row ids in that grid decide
 * between update and insert. Exceptions never escape: they become the ref error values, which stay
 * as they were on success.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.CoreMasters.DataStructs;

namespace Focus.CoreMasters.BL
{
    /// <summary>
    /// Unit conversions of a base unit, for all products (product 0) or one product, over
    /// mCore_UnitConversion (the columns 018's migration fills). A row converts one unit into the
    /// base unit by fXFactor + fAdditionalQty, the factor the transactions and option controls
    /// read. Rows are soft-deleted (bIsDeleted), as every reader of the table filters them.
    /// Failures come back as iErrorNo = -1 and strErrorMsg, as UnitMaster reports them.
    /// </summary>
    public class UnitConversion : IUnitConversion
    {
        /// <summary>
        /// Holds the company database only while one call runs; each method assigns it first and
        /// sets it back to null in its finally block.
        /// </summary>
        private Database m_objDB = null;

        /// <summary>
        /// Spliced into the SQL as text, so created and modified stamps come from the database
        /// server's clock as an int, not from the client.
        /// </summary>
        private const string NOW = "dbo.fCore_DateTimeToInt(dbo.fCore_GetDate())";

        /// <summary>
        /// Soft-deletes every live row of exactly one pair. Product 0 is its own pair, so passing 0
        /// clears the all-products rows and leaves product-specific rows alone. No matching rows is
        /// not an error.
        /// </summary>
        public void DeleteUnitConversionDetails(int iCompanyId, int iBaseUnit, int iProduct, ref int iErrorNo, ref string strErrorMsg)
        {
            m_objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            try
            {
                // The bIsDeleted = 0 filter keeps rows deleted earlier from getting a new
                // iModifiedDate.
                DbCommand dbCommand = m_objDB.GetSqlStringCommand(
                    "UPDATE mCore_UnitConversion SET bIsDeleted = 1, iModifiedDate = " + NOW +
                    " WHERE iBaseUnitId = @iBaseUnitId AND iProductId = @iProductId AND bIsDeleted = 0");
                m_objDB.AddInParameter(dbCommand, "@iBaseUnitId", DbType.Int32, iBaseUnit);
                m_objDB.AddInParameter(dbCommand, "@iProductId", DbType.Int32, iProduct);
                m_objDB.ExecuteNonQuery(dbCommand);
            }
            catch (Exception Ex)
            {
                // Success never writes iErrorNo or strErrorMsg, so the caller must reset them
                // before the call to tell the outcomes apart.
                iErrorNo = -1;
                // ToString keeps the exception type, message and stack trace, not just the
                // message.
                strErrorMsg = Ex.ToString();
            }
            finally
            {
                m_objDB = null;
            }
        }

        /// <summary>
        /// The base unit and product pairs that have conversions (product 0: every product).
        /// </summary>
        public List<UnitConversionStruct> GetProducts(int iCompanyId, ref int iErrorNo, ref string strErrorMsg)
        {
            m_objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            // Created before the try, so a failure returns the rows read so far, or an empty list,
            // never null.
            List<UnitConversionStruct> lstProducts = new List<UnitConversionStruct>();
            try
            {
                // DISTINCT folds a pair's many conversion rows into one entry. The LEFT JOIN with
                // ISNULL keeps a pair whose product id has no mCore_Product row and gives it an
                // empty name. Because '' sorts before any other name, such an entry comes first
                // under its base unit.
                string SQL = @"SELECT DISTINCT UC.iBaseUnitId, U.sName AS sBaseUnit, UC.iProductId, ISNULL(P.sName, '') AS sProduct
                               FROM mCore_UnitConversion UC
                               INNER JOIN mCore_Units U ON U.iMasterId = UC.iBaseUnitId
                               LEFT JOIN mCore_Product P ON P.iMasterId = UC.iProductId
                               WHERE UC.bIsDeleted = 0
                               ORDER BY sBaseUnit, sProduct";
                // No parameters, so a plain text command is enough; the using block closes the
                // reader even when a conversion below throws.
                using (IDataReader objReader = m_objDB.ExecuteReader(CommandType.Text, SQL))
                {
                    while (objReader.Read())
                    {
                        // Only the pair fields are filled; ids and factors keep their defaults
                        // because this query does not select them.
                        lstProducts.Add(new UnitConversionStruct
                        {
                            BaseUnitId = Convert.ToInt32(objReader["iBaseUnitId"]),
                            BaseUnitName = Convert.ToString(objReader["sBaseUnit"]),
                            ProductId = Convert.ToInt32(objReader["iProductId"]),
                            ProductName = Convert.ToString(objReader["sProduct"])
                        });
                    }
                }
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
            // Returned in both outcomes; check iErrorNo to know whether the list is complete.
            return lstProducts;
        }

        /// <summary>
        /// Loads the live rows of one pair. The UnitConversionId values it returns are what
        /// saveUnitConversionDet later uses to update rather than insert.
        /// </summary>
        public List<UnitConversionStruct> getUnitConversionDetailsList(int iCompanyId, int iBaseUnitId, int iProductId, ref int iErrorNo, ref string strErrorMsg)
        {
            m_objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            List<UnitConversionStruct> lstDetails = new List<UnitConversionStruct>();
            try
            {
                // Both unit joins are INNER, so a row whose base or conversion unit has no
                // mCore_Units entry is left out. The dimensions are wrapped in ISNULL so a NULL
                // becomes 0; fXFactor, fAdditionalQty and fRoundOff are not, and a NULL there
                // makes Convert.ToDecimal throw, which ends in the catch.
                DbCommand dbCommand = m_objDB.GetSqlStringCommand(
                    @"SELECT UC.iUnitConversionId, UC.iBaseUnitId, BU.sName AS sBaseUnit, UC.iProductId, ISNULL(P.sName, '') AS sProduct,
                             UC.iUnitId, CU.sName AS sUnit, UC.fXFactor, UC.fAdditionalQty, UC.fRoundOff,
                             ISNULL(UC.fLength, 0) fLength, ISNULL(UC.fWidth, 0) fWidth, ISNULL(UC.fHeight, 0) fHeight, ISNULL(UC.fCBM, 0) fCBM
                      FROM mCore_UnitConversion UC
                      INNER JOIN mCore_Units BU ON BU.iMasterId = UC.iBaseUnitId
                      INNER JOIN mCore_Units CU ON CU.iMasterId = UC.iUnitId
                      LEFT JOIN mCore_Product P ON P.iMasterId = UC.iProductId
                      WHERE UC.iBaseUnitId = @iBaseUnitId AND UC.iProductId = @iProductId AND UC.bIsDeleted = 0");
                m_objDB.AddInParameter(dbCommand, "@iBaseUnitId", DbType.Int32, iBaseUnitId);
                m_objDB.AddInParameter(dbCommand, "@iProductId", DbType.Int32, iProductId);
                using (IDataReader objReader = m_objDB.ExecuteReader(dbCommand))
                {
                    while (objReader.Read())
                    {
                        // iUnitId maps to ConversionUnitId; the pair fields are repeated on every
                        // row so the grid can be saved back as it is.
                        lstDetails.Add(new UnitConversionStruct
                        {
                            UnitConversionId = Convert.ToInt32(objReader["iUnitConversionId"]),
                            BaseUnitId = Convert.ToInt32(objReader["iBaseUnitId"]),
                            BaseUnitName = Convert.ToString(objReader["sBaseUnit"]),
                            ProductId = Convert.ToInt32(objReader["iProductId"]),
                            ProductName = Convert.ToString(objReader["sProduct"]),
                            ConversionUnitId = Convert.ToInt32(objReader["iUnitId"]),
                            ConversionUnitName = Convert.ToString(objReader["sUnit"]),
                            XFactor = Convert.ToDecimal(objReader["fXFactor"]),
                            AdditionalQuantity = Convert.ToDecimal(objReader["fAdditionalQty"]),
                            RoundOff = Convert.ToDecimal(objReader["fRoundOff"]),
                            Length = Convert.ToDecimal(objReader["fLength"]),
                            Width = Convert.ToDecimal(objReader["fWidth"]),
                            Height = Convert.ToDecimal(objReader["fHeight"]),
                            CBM = Convert.ToDecimal(objReader["fCBM"])
                        });
                    }
                }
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
            return lstDetails;
        }

        /// <summary>
        /// Saves the grid of one base unit and product: rows with an id are updated, rows without
        /// one inserted, and the pair's other rows (removed from the grid) are deleted; all in one
        /// transaction, so a failure keeps none of it.
        /// </summary>
        public void saveUnitConversionDet(int iCompanyId, UnitConversionStruct[] objUnitConversionStruct, ref int iErrorNo, ref string strErrorMsg)
        {
            // Leaves without touching the database or the error values. This guard also keeps the
            // NOT IN list below from being empty, which would be invalid SQL; an empty grid
            // therefore never clears a pair, and DeleteUnitConversionDetails does that instead.
            if (objUnitConversionStruct == null || objUnitConversionStruct.Length == 0)
                return;
            m_objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            // Declared outside the try so catch and finally can roll back and close them.
            DbConnection DbCon = null;
            DbTransaction objDBTransaction = null;
            try
            {
                // A connection of its own is needed so every command can run inside the single
                // transaction opened on it.
                DbCon = m_objDB.CreateConnection();
                DbCon.Open();
                objDBTransaction = DbCon.BeginTransaction();

                // Gathers the id of every row sent, both updated and newly inserted, so the
                // closing delete spares them.
                List<int> lstKeptIds = new List<int>();
                foreach (UnitConversionStruct objRow in objUnitConversionStruct)
                {
                    DbCommand dbCommand;
                    // Id 0 marks a new row. Example: the pair has rows 5 and 7, the grid holds id
                    // 5 and one row with id 0; row 5 is updated, the insert returns say 9, and the
                    // delete then marks row 7, the only id not in (5, 9).
                    if (objRow.UnitConversionId == 0)
                    {
                        // SCOPE_IDENTITY returns the identity made by this INSERT in this scope,
                        // and the CAST makes ExecuteScalar hand back an int.
                        dbCommand = m_objDB.GetSqlStringCommand(
                            @"INSERT INTO mCore_UnitConversion(iBaseUnitId,iProductId,iUnitId,fXFactor,fAdditionalQty,fRoundOff,fLength,fWidth,fHeight,fCBM,
                                                               iCreatedDate,iModifiedDate,bIsDeleted,bEditedFrom,iLocationId,iSyncReceivedDate,iEditingLocation)
                              VALUES(@iBaseUnitId,@iProductId,@iUnitId,@fXFactor,@fAdditionalQty,@fRoundOff,@fLength,@fWidth,@fHeight,@fCBM,
                                     " + NOW + "," + NOW + @",0,0,@iLocationId,0,@iEditingLocation);
                              SELECT CAST(SCOPE_IDENTITY() AS INT)");
                    }
                    else
                    {
                        // The row is matched by id alone and its base unit, product and location
                        // are not changed. SELECT @iUnitConversionId echoes the id so both
                        // branches give ExecuteScalar an id to keep.
                        dbCommand = m_objDB.GetSqlStringCommand(
                            @"UPDATE mCore_UnitConversion SET iUnitId=@iUnitId, fXFactor=@fXFactor, fAdditionalQty=@fAdditionalQty, fRoundOff=@fRoundOff,
                                     fLength=@fLength, fWidth=@fWidth, fHeight=@fHeight, fCBM=@fCBM, iModifiedDate=" + NOW + @", iEditingLocation=@iEditingLocation
                              WHERE iUnitConversionId=@iUnitConversionId;
                              SELECT @iUnitConversionId");
                        m_objDB.AddInParameter(dbCommand, "@iUnitConversionId", DbType.Int32, objRow.UnitConversionId);
                    }
                    // Both branches share this parameter list even though the update text reads
                    // only some of these values.
                    m_objDB.AddInParameter(dbCommand, "@iBaseUnitId", DbType.Int32, objRow.BaseUnitId);
                    m_objDB.AddInParameter(dbCommand, "@iProductId", DbType.Int32, objRow.ProductId);
                    m_objDB.AddInParameter(dbCommand, "@iUnitId", DbType.Int32, objRow.ConversionUnitId);
                    m_objDB.AddInParameter(dbCommand, "@fXFactor", DbType.Decimal, objRow.XFactor);
                    m_objDB.AddInParameter(dbCommand, "@fAdditionalQty", DbType.Decimal, objRow.AdditionalQuantity);
                    m_objDB.AddInParameter(dbCommand, "@fRoundOff", DbType.Decimal, objRow.RoundOff);
                    m_objDB.AddInParameter(dbCommand, "@fLength", DbType.Decimal, objRow.Length);
                    m_objDB.AddInParameter(dbCommand, "@fWidth", DbType.Decimal, objRow.Width);
                    m_objDB.AddInParameter(dbCommand, "@fHeight", DbType.Decimal, objRow.Height);
                    m_objDB.AddInParameter(dbCommand, "@fCBM", DbType.Decimal, objRow.CBM);
                    m_objDB.AddInParameter(dbCommand, "@iLocationId", DbType.Int32, objRow.LocationId);
                    m_objDB.AddInParameter(dbCommand, "@iEditingLocation", DbType.Int32, objRow.EditingLocation);
                    // Passing the transaction runs the command on its connection; without it the
                    // command would open a separate connection outside the transaction.
                    lstKeptIds.Add(Convert.ToInt32(m_objDB.ExecuteScalar(dbCommand, objDBTransaction)));
                }

                // The rows of the pair that the grid no longer holds.
                DbCommand dbDelete = m_objDB.GetSqlStringCommand(
                    "UPDATE mCore_UnitConversion SET bIsDeleted = 1, iModifiedDate = " + NOW +
                    " WHERE iBaseUnitId = @iBaseUnitId AND iProductId = @iProductId AND bIsDeleted = 0" +
                    " AND iUnitConversionId NOT IN (" + string.Join(",", lstKeptIds.Select((id, i) => "@iKept" + i)) + ")");
                // The pair comes from the first row, so every row in the array must belong to that
                // pair; the delete covers only the first row's pair.
                m_objDB.AddInParameter(dbDelete, "@iBaseUnitId", DbType.Int32, objUnitConversionStruct[0].BaseUnitId);
                m_objDB.AddInParameter(dbDelete, "@iProductId", DbType.Int32, objUnitConversionStruct[0].ProductId);
                // Names match the placeholders built above by the same index: ids 5 and 9 give NOT
                // IN (@iKept0,@iKept1).
                for (int i = 0; i < lstKeptIds.Count; i++)
                    m_objDB.AddInParameter(dbDelete, "@iKept" + i, DbType.Int32, lstKeptIds[i]);
                // Runs in the same transaction, so rows inserted just before are visible here and
                // their ids are excluded.
                m_objDB.ExecuteNonQuery(dbDelete, objDBTransaction);

                // Commits only after every row and the delete have succeeded.
                objDBTransaction.Commit();
            }
            catch (Exception Ex)
            {
                // The transaction is still null if opening the connection or beginning the
                // transaction failed, and then there is nothing to roll back.
                if (objDBTransaction != null)
                    objDBTransaction.Rollback();
                iErrorNo = -1;
                strErrorMsg = Ex.ToString();
            }
            finally
            {
                m_objDB = null;
                // Closes the connection only when it was opened and is not already closed.
                if (DbCon != null && DbCon.State != ConnectionState.Closed) DbCon.Close();
            }
        }
    }
}
