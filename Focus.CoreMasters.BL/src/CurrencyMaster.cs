/*
 * Reads and writes currency master records and their denomination rows in a per-company database,
 * and also reports monthly voucher totals per outlet. The public methods get a Database from
 * DatabaseWrapper.GetDatabase for the given company. They catch exceptions and report them by
 * setting iErrorNo to -1 and strErrorMsg to the exception text. Saving writes the currency row and
 * its denominations in one ReadCommitted transaction, and the private denomination helper reports
 * failure back through strErrorMsg so the caller can roll back. Loading a currency also loads its
 * denominations and the symbols in use. The Database is held in the shared field m_objDB, which
 * the private helpers read, so calls on one instance must not overlap.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using Focus.Common.BL;
using Focus.DatabaseFactory;
using Focus.CoreMasters.DataStructs;

namespace Focus.CoreMasters.BL
{
   
    /// <summary>
    /// Each public call picks the company database itself, so one instance can serve different
    /// companies as long as the calls run one at a time.
    /// </summary>
    public class CurrencyMaster: ICurrencyMaster
    {
        /// <summary>
        /// Database for the current call, set at the start of each public method and read by
        /// SaveDenominalDetails and GetDenominalDetById; SaveCurrencyMaster, GetCurrencyMasterById
        /// and DeleteCurrencyMasterDet reset it to null in their finally blocks.
        /// </summary>
        private Database m_objDB = null;
        /// <summary>
        /// To save Currency Master.
        /// </summary>
        /// <param name="objCurrencyMaster"></param>
        /// <param name="iErrorNo"></param>
        /// <param name="strErrorMsg"></param>
        public  void SaveCurrencyMaster(int iCompanyId, CurrencyMasterStruct objCurrencyMaster, ref int iErrorNo, ref string strErrorMsg)
        {

            m_objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            DbTransaction dbTransaction = null;
            DbConnection cnDB = null;
            DbCommand cmdDB = null;
            // The command is created before the try so both branches share it; its parameters are
            // added only after the SQL text has been chosen.
            cmdDB = m_objDB.DbProviderFactory.CreateCommand();
            try
            {
                cnDB = m_objDB.CreateConnection();
                cnDB.Open();
                // The one transaction covers the currency statement, the optional audit insert and
                // every denomination statement, so they commit or roll back together.
                dbTransaction = cnDB.BeginTransaction(IsolationLevel.ReadCommitted);
                // The update-or-insert choice rests on the CurrencyId the struct carries. An id
                // above zero sends the save down the UPDATE branch for that row; otherwise a new
                // row is inserted.
                bool blnAlreadyExist = objCurrencyMaster.CurrencyId > 0;
                string strQry = "";



                if (blnAlreadyExist)
                {
                    // Text fields go in as named parameters, while the numeric fields are
                    // formatted into the SQL by position: {4} decimals, {5} round-off, {6}
                    // rounding type, {10} the id in the WHERE clause and {14} the numeric
                    // separator; arguments at the other indexes are passed but not placed.
                    strQry = string.Format(
                            @"  UPDATE mCore_Currency SET sCode = @sCode,sName = @sName,  
                           [sCoinsName] = @sCoinsName ,  
                           [sSymbol] = @sSymbol,   
                           [iNoOfDecimals] = {4},  
                           [fGeneralRoundOff] = {5},  
                           [iRoundingType] = {6},  
                           [sCurrencyUnit] = @sCurrencyUnit,  
                           [sConnector] = @sConnector ,  
                           [sCurrencySubUnit] = @sCurrencySubUnit,
                           [sCurrencyUnitAlias] = @sCurrencyUnitAlias,
                           [sConnectorAlias] = @sConnectorAlias,
                           [sCurrencySubUnitAlias] = @sCurrencySubUnitAlias,
                           iNumericSeperator = {14} 
                           WHERE iCurrencyId = {10} ; 
                           ",
                          objCurrencyMaster.ISOCurrencyCode, objCurrencyMaster.CurrencyName, objCurrencyMaster.CoinsName, objCurrencyMaster.Symbol, objCurrencyMaster.NoOfDecimals,
                          objCurrencyMaster.GeneralRoundOff, objCurrencyMaster.RoundingType, objCurrencyMaster.CurrencyUnit, objCurrencyMaster.Connector, objCurrencyMaster.CurrencySubUnit
                          , objCurrencyMaster.CurrencyId, objCurrencyMaster.CurrencyUnitAlias, objCurrencyMaster.ConnectorAlias, objCurrencyMaster.CurrencySubUnitAlias, objCurrencyMaster.NumericSeperator
                          );


                    // When the caller supplies the earlier decimal count, an audit row with the
                    // old and new counts is appended to the same batch, so it runs with the UPDATE
                    // inside its transaction. Example: PrevNoOfDecimals 2 and NoOfDecimals 3 log 2
                    // to 3, and 2 to 2 is logged too; a PrevNoOfDecimals of 0 logs nothing.
                    if (objCurrencyMaster.PrevNoOfDecimals > 0)
                    {
                        strQry += string.Format(@" INSERT INTO mCore_CurrencyAuditLog
                            (iCurrencyId,iPrevNoofDecimal,iNoofDecimal,iChnageDatetime)  
                         VALUES  
                            ({0},{1},{2},{3}) ", objCurrencyMaster.CurrencyId, objCurrencyMaster.PrevNoOfDecimals, objCurrencyMaster.NoOfDecimals, new FDateTime(DateTime.Now, CalendarType.Dual).Value);

                    }
                }
                else
                {
                    // The trailing SELECT returns the new identity, or 0 if there is none, as the
                    // batch's scalar result, which ExecuteScalar reads below to fill CurrencyId.
                    strQry = string.Format(
                            @" INSERT INTO mCore_Currency
                            (sCode,sName, sCoinsName, sSymbol 
                            ,iNoOfDecimals, fGeneralRoundOff, iRoundingType
                            ,sCurrencyUnit,sConnector, sCurrencySubUnit,sCurrencyUnitAlias,sConnectorAlias,sCurrencySubUnitAlias,iNumericSeperator)  
                         VALUES  
                            ( @sCode,@sName,@sCoinsName,@sSymbol
                            ,{4},{5},{6}
                            ,@sCurrencyUnit ,@sConnector,@sCurrencySubUnit,@sCurrencyUnitAlias,@sConnectorAlias,@sCurrencySubUnitAlias,@iNumericSeperator); Select isnull(@@Identity,0) iCurrencyId ",
                          objCurrencyMaster.ISOCurrencyCode, objCurrencyMaster.CurrencyName, objCurrencyMaster.CoinsName, objCurrencyMaster.Symbol, objCurrencyMaster.NoOfDecimals,
                          objCurrencyMaster.GeneralRoundOff, objCurrencyMaster.RoundingType, objCurrencyMaster.CurrencyUnit, objCurrencyMaster.Connector, objCurrencyMaster.CurrencySubUnit, objCurrencyMaster.CurrencyUnitAlias
                          , objCurrencyMaster.ConnectorAlias, objCurrencyMaster.CurrencySubUnitAlias);
                }

                // The same parameter set is attached for both branches, and each SQL text uses
                // only the names it needs; the UPDATE takes the numeric separator from {14} rather
                // than from @iNumericSeperator.
                m_objDB.AddInParameter(cmdDB, "@sCode", DbType.String);
                m_objDB.SetParameterValue(cmdDB, "@sCode", objCurrencyMaster.ISOCurrencyCode);
                m_objDB.AddInParameter(cmdDB, "@sName", DbType.String);
                m_objDB.SetParameterValue(cmdDB, "@sName", objCurrencyMaster.CurrencyName);
                m_objDB.AddInParameter(cmdDB, "@sSymbol", DbType.String);
                m_objDB.SetParameterValue(cmdDB, "@sSymbol", objCurrencyMaster.Symbol);
                m_objDB.AddInParameter(cmdDB, "@sCoinsName", DbType.String);
                m_objDB.SetParameterValue(cmdDB, "@sCoinsName", objCurrencyMaster.CoinsName);
                m_objDB.AddInParameter(cmdDB, "@sCurrencyUnit", DbType.String);
                m_objDB.SetParameterValue(cmdDB, "@sCurrencyUnit", objCurrencyMaster.CurrencyUnit);
                m_objDB.AddInParameter(cmdDB, "@sConnector", DbType.String);
                m_objDB.SetParameterValue(cmdDB, "@sConnector", objCurrencyMaster.Connector);
                m_objDB.AddInParameter(cmdDB, "@sCurrencySubUnit", DbType.String);
                m_objDB.SetParameterValue(cmdDB, "@sCurrencySubUnit", objCurrencyMaster.CurrencySubUnit);

                m_objDB.AddInParameter(cmdDB, "@sCurrencyUnitAlias", DbType.String);
                m_objDB.SetParameterValue(cmdDB, "@sCurrencyUnitAlias", objCurrencyMaster.CurrencyUnitAlias); m_objDB.AddInParameter(cmdDB, "@sConnectorAlias", DbType.String, objCurrencyMaster.ConnectorAlias);
                m_objDB.SetParameterValue(cmdDB, "@sConnectorAlias", objCurrencyMaster.ConnectorAlias);
                m_objDB.AddInParameter(cmdDB, "@sCurrencySubUnitAlias", DbType.String);
                m_objDB.SetParameterValue(cmdDB, "@sCurrencySubUnitAlias", objCurrencyMaster.CurrencySubUnitAlias);
                // Sent as a byte, matching the Convert.ToByte used when the value is read back in
                // GetCurrencyMasterById.
                m_objDB.AddInParameter(cmdDB, "@iNumericSeperator", DbType.Byte);
                m_objDB.SetParameterValue(cmdDB, "@iNumericSeperator", objCurrencyMaster.NumericSeperator);





                cmdDB.CommandType = CommandType.Text;
                cmdDB.CommandText = strQry;

                // An update only needs to run, but an insert must return its identity so the
                // denominations can be keyed to the new currency.
                if (blnAlreadyExist)
                {
                    m_objDB.ExecuteNonQuery(cmdDB, dbTransaction);
                }
                else
                {
                    objCurrencyMaster.CurrencyId = Convert.ToInt32(m_objDB.ExecuteScalar(cmdDB, dbTransaction));
                }

                // Denominations are saved and the transaction finished only for a positive id. The
                // helper reports failure through strErrorMsg instead of throwing, so a non-blank
                // message afterwards triggers the rollback. This means strErrorMsg must be blank
                // on entry for a successful save to commit.
                if (objCurrencyMaster.CurrencyId > 0)
                {
                    SaveDenominalDetails(ref dbTransaction, m_objDB, objCurrencyMaster.CurrencyId, objCurrencyMaster.listDenominationDet, ref iErrorNo, ref strErrorMsg);

                    if (strErrorMsg.Trim().Length > 0)
                    {
                        dbTransaction.Rollback();
                    }
                    else
                    {
                        dbTransaction.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                iErrorNo = -1;
                strErrorMsg = ex.ToString();
                // The Connection check skips the rollback when the transaction has already been
                // committed or rolled back, since its Connection is then null.
                if (dbTransaction != null && dbTransaction.Connection != null)
                {
                    dbTransaction.Rollback();
                }

            }
            finally
            {
                // The connection is closed whether the save succeeded, rolled back or failed
                // before the connection opened.
                if (cnDB != null && cnDB.State != ConnectionState.Closed)
                {
                    cnDB.Close();
                }

                m_objDB = null;
            }
        }



        /// <summary>
        /// Writes each denomination entry inside the caller's transaction, using the entry's list
        /// index as its iSeq so that the saved order matches the list order. An entry with
        /// DenominationId 0 is inserted, one with a positive id is updated where both id and
        /// iCurrencyId match, and a negative id or a null or blank code or value is skipped.
        /// Commands come from m_objDB, so the caller must have set it. An exception stops the loop
        /// and sets iErrorNo to -1 and strErrorMsg, while earlier statements stay pending in the
        /// transaction for the caller to roll back.
        /// </summary>
        private void SaveDenominalDetails(ref DbTransaction dbTransaction, Database objDB, int iCurrencyId, List<DenominationDetailsStruct> objDenominalDet, ref int iErrorNo, ref string strErrorMsg)
        {
            string strQuery = "";
            DbCommand cmdDB = null;
            cmdDB = m_objDB.DbProviderFactory.CreateCommand();
            cmdDB.CommandType = CommandType.Text;
            try
            {

                for (int i = 0; i < objDenominalDet.Count; i++)
                {
                    strQuery = "";
                    if ((objDenominalDet[i].DenominationId == 0)
                    && (objDenominalDet[i].DenominationCode != null && objDenominalDet[i].DenominationValue != null))
                    {
                        if (objDenominalDet[i].DenominationCode.Trim().Length > 0)
                        {
                            if (objDenominalDet[i].DenominationValue.ToString().Trim().Length > 0)
                            {
                                // Only the code is a parameter; the currency id, value and
                                // sequence are formatted into the text, and argument {1} is passed
                                // but not placed.
                                strQuery = string.Format(
                                          @" insert into mCore_DenominationDetails 
                                               ( iCurrencyId,sDenominationCode,fDenominationValue,iSeq)
                                               Values ( {0},@sDenominationCode,{2},{3} ) ",
                                          iCurrencyId, objDenominalDet[i].DenominationCode, objDenominalDet[i].DenominationValue, i);
                            }
                        }
                    }
                    if (objDenominalDet[i].DenominationId > 0 && (objDenominalDet[i].DenominationCode != null
                        && objDenominalDet[i].DenominationValue != null))
                    {
                        if (objDenominalDet[i].DenominationCode.Trim().Length > 0)
                        {
                            if (objDenominalDet[i].DenominationValue.ToString().Trim().Length > 0)
                            {
                                // Example: the entry at index 2 with id 15 is written with iSeq=2
                                // where iDenominationId=15. Skipped entries still use up an index,
                                // so the saved iSeq values can have gaps.
                                strQuery = string.Format(
                                             @"update mCore_DenominationDetails 
                                               set sDenominationCode=@sDenominationCode,fDenominationValue={2},iSeq={4}
                                               where iDenominationId={3} and  iCurrencyId={0}",
                                              iCurrencyId, objDenominalDet[i].DenominationCode, objDenominalDet[i].DenominationValue, objDenominalDet[i].DenominationId, i, "@sDenominationCode");
                            }
                        }
                    }

                    // An empty query means neither branch accepted the entry, so nothing runs for
                    // it.
                    if (strQuery.Length == 0)
                    {
                        continue;
                    }
                    
                    // A new command for each statement keeps @sDenominationCode from being added
                    // twice to one command.
                    cmdDB = m_objDB.DbProviderFactory.CreateCommand();

                    m_objDB.AddInParameter(cmdDB, "@sDenominationCode", DbType.String);
                      m_objDB.SetParameterValue(cmdDB, "@sDenominationCode", objDenominalDet[i].DenominationCode);
                    cmdDB.CommandText = strQuery;
                    m_objDB.ExecuteNonQuery(cmdDB, dbTransaction);
                }

            }
            catch (Exception ex)
            {
                iErrorNo = -1;
                strErrorMsg = ex.ToString();
            }
            finally
            {
                cmdDB = null;
            }

        }

        /// <summary>
        /// To get Currency Master Details.
        /// </summary>
        /// <param name="iCurrencyId"></param>
        /// <param name="iErrorNo"></param>
        /// <param name="strErrorMsg"></param>
        /// <returns>CurrencyMasterStruct[]</returns>
        public CurrencyMasterStruct[] GetCurrencyMasterById(int iCompanyID, int iCurrencyId, ref int iErrorNo, ref string strErrorMsg)
        {


            DbConnection cnDB = null;
            // Returns one element for each mCore_Currency row with the given id, each with its
            // denominations and the symbol list attached. On failure the array holds the rows read
            // before the exception.
            m_objDB = DatabaseWrapper.GetDatabase(iCompanyID, -1, false);
            List<CurrencyMasterStruct> objCurrencyMasterlist = new List<CurrencyMasterStruct>();
            CurrencyMasterStruct objCurrencyMaster;
            string strSQL = string.Empty;

            try
            {
                cnDB = m_objDB.CreateConnection();
                cnDB.Open();

                // iNumericSeperator is read through isnull so that a null column arrives as 0 and
                // Convert.ToByte below succeeds; the three alias columns are checked for DBNull in
                // code instead.
                strSQL = @" SELECT [iCurrencyId] ,[sCode] , [sName] ,[sCoinsName],[sSymbol] 
                            ,[iNoOfDecimals],[fGeneralRoundOff],[iRoundingType],[sCurrencyUnit] 
                            ,[sConnector],[sCurrencySubUnit],[sCurrencyUnitAlias],[sConnectorAlias],[sCurrencySubUnitAlias],isnull(iNumericSeperator,0)iNumericSeperator FROM [dbo].[mCore_Currency] 
                            WHERE  [iCurrencyId] = " + iCurrencyId;
                IDataReader reader = m_objDB.ExecuteReader(CommandType.Text, strSQL);
                while (reader.Read())
                {
                    objCurrencyMaster = new CurrencyMasterStruct();
                    objCurrencyMaster.CurrencyId = Convert.ToInt32(reader["iCurrencyId"].ToString());
                    objCurrencyMaster.ISOCurrencyCode = reader["sCode"].ToString();
                    objCurrencyMaster.CurrencyName = reader["sName"].ToString();
                    objCurrencyMaster.CoinsName = reader["sCoinsName"].ToString();
                    objCurrencyMaster.Symbol = reader["sSymbol"].ToString();
                    objCurrencyMaster.NoOfDecimals = Convert.ToInt32(reader["iNoOfDecimals"].ToString());
                    objCurrencyMaster.GeneralRoundOff = Convert.ToDecimal(reader["fGeneralRoundOff"].ToString());
                    objCurrencyMaster.RoundingType = Convert.ToByte(reader["iRoundingType"].ToString());                    
                    objCurrencyMaster.NumericSeperator = Convert.ToByte(reader["iNumericSeperator"].ToString());
                    objCurrencyMaster.CurrencyUnit = reader["sCurrencyUnit"].ToString();
                    objCurrencyMaster.Connector = reader["sConnector"].ToString();
                    objCurrencyMaster.CurrencySubUnit = reader["sCurrencySubUnit"].ToString();
                    objCurrencyMaster.CurrencyUnitAlias = reader["sCurrencyUnitAlias"] == DBNull.Value ? "" : reader["sCurrencyUnitAlias"].ToString();
                    objCurrencyMaster.ConnectorAlias = reader["sConnectorAlias"] == DBNull.Value ? "" : reader["sConnectorAlias"].ToString();
                    objCurrencyMaster.CurrencySubUnitAlias = reader["sCurrencySubUnitAlias"] == DBNull.Value ? "" : reader["sCurrencySubUnitAlias"].ToString();      
                    // Any error while loading denominations or symbols is written to the same ref
                    // arguments and leaves that list null, while the row is still added.
                    objCurrencyMaster.listDenominationDet = GetDenominalDetById(m_objDB, iCurrencyId, ref iErrorNo, ref strErrorMsg);
                    objCurrencyMaster.DBSymbols = GetSymbols(m_objDB, iCurrencyId, ref iErrorNo, ref strErrorMsg);
                    objCurrencyMasterlist.Add(objCurrencyMaster);
                }
                reader.Close();
                reader.Dispose();

                return objCurrencyMasterlist.ToArray();
            }
            catch (Exception ex)
            {
                iErrorNo = -1;
                strErrorMsg = ex.ToString();
                return objCurrencyMasterlist.ToArray();
            }
            finally
            {
                objCurrencyMasterlist = null;
                strSQL = null;
                m_objDB = null;
                objCurrencyMaster = null;
                if (cnDB.State != ConnectionState.Closed)
                {
                    cnDB.Close();
                }
            }
        }

        /// <summary>
        /// Loads one currency's denominations in iSeq order, with a null iSeq counted as 0, then
        /// appends one newly constructed DenominationDetailsStruct, so a successful result has one
        /// more entry than there are rows. Returns null after setting the error arguments if
        /// anything fails.
        /// </summary>
        private List<DenominationDetailsStruct> GetDenominalDetById(Database objDB, int iCurrencyId, ref int iErrorNo, ref string strErrorMsg)
        {

            List<DenominationDetailsStruct> denominationDetailsStructs = new List<DenominationDetailsStruct>();
            DenominationDetailsStruct objDenominationDetailsStruct;
            string strSQL = string.Empty;
            try
            {


                strSQL = @" SELECT [iDenominationId] ,[iCurrencyId] , [sDenominationCode] 
                        ,[fDenominationValue] FROM [dbo].[mCore_DenominationDetails] 
                        WHERE [iCurrencyId] = " + iCurrencyId + " order by isnull(iSeq,0) ";
                IDataReader readerDenominalt = objDB.ExecuteReader(CommandType.Text, strSQL);
                m_objDB.GetSqlStringCommand(strSQL);
                while (readerDenominalt.Read())
                {
                    objDenominationDetailsStruct = new DenominationDetailsStruct();
                    objDenominationDetailsStruct.DenominationId = Convert.ToInt32(readerDenominalt["iDenominationId"].ToString());
                    objDenominationDetailsStruct.CurrencyId = Convert.ToInt32(readerDenominalt["iCurrencyId"].ToString());
                    objDenominationDetailsStruct.DenominationCode = readerDenominalt["sDenominationCode"].ToString();
                    objDenominationDetailsStruct.DenominationValue = Convert.ToDecimal(readerDenominalt["fDenominationValue"].ToString());

                    denominationDetailsStructs.Add(objDenominationDetailsStruct);
                }
                readerDenominalt.Close();
                readerDenominalt.Dispose();
                objDenominationDetailsStruct = new DenominationDetailsStruct();
                denominationDetailsStructs.Add(objDenominationDetailsStruct);

                return denominationDetailsStructs;
            }
            catch (Exception ex)
            {
                iErrorNo = -1;
                strErrorMsg = ex.ToString();
                return null;
            }
            finally
            {
                denominationDetailsStructs = null;
                strSQL = null;
                objDenominationDetailsStruct = null;
            }
        }



        /// <summary>
        /// Totals mAmount1 per creation month and per outlet for one voucher type. Each group
        /// becomes an IdNamePair with ID as the month number from 1 to 12, Name as the outlet name
        /// and Tag as the total. Only DATEPART(month) is grouped, so the same month of different
        /// years falls into one group. Returns null on failure.
        /// </summary>
        public List<IdNamePair> GetGraphDetails(int iCompanyId, int iVoucherType, ref int iErrorNo, ref string strErrorMsg)
        {
            Database objDB = null;

            objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            List<IdNamePair> objAdminList = new List<IdNamePair>();
            IdNamePair objAdmin;
            string strSQL = string.Empty;

            try
            {

                // iVoucherType is formatted into the text; the aggregated sVoucherNo column is not
                // read below.
                strSQL = string.Format(@"select DATEPART(month,dbo.IntToDate(tCore_Header_0.iCreatedDate)) Months,max(sVoucherNo) sVoucherNo, sum(mAmount1) Amount, mPos_Outlet.sName outletname
                            from tCore_Header_0
                            inner join tCore_Data_0 on tCore_Data_0.iHeaderId = tCore_Header_0.iHeaderId
                            inner join mPos_Outlet on mPos_Outlet.iMasterId = tCore_Data_0.iInvTag
                            --inner join tCore_Data_Tags_0 on tCore_Data_Tags_0.iBodyId = tCore_Data_0.iBodyId 
                            where iVoucherType= {0}
                            group by DATEPART(month,dbo.IntToDate(tCore_Header_0.iCreatedDate)),mPos_Outlet.sName ", iVoucherType);
                IDataReader reader = objDB.ExecuteReader(CommandType.Text, strSQL);
                while (reader.Read())
                {
                    objAdmin = new IdNamePair();
                    objAdmin.ID = Convert.ToInt32(reader["Months"].ToString());
                    objAdmin.Name = reader["outletname"].ToString();
                    // Convert.ToInt32 rounds the total to the nearest whole number, with halves
                    // going to the even neighbour: 1234.5 becomes 1234 and 1235.5 becomes 1236.
                    objAdmin.Tag = Convert.ToInt32(reader["Amount"]);
                    objAdminList.Add(objAdmin);
                }
                reader.Close();
                reader.Dispose();

                return objAdminList;
            }
            catch (Exception ex)
            {
                iErrorNo = -1;
                strErrorMsg = ex.ToString();
                return null;
            }
            finally
            {
            }
        }


        /// <summary>
        /// Returns the distinct non-empty symbols of all currencies with surrounding spaces
        /// trimmed, or null after setting the error arguments if the query fails.
        /// </summary>
        private List<string> GetSymbols(Database objDB, int iCurrencyId, ref int iErrorNo, ref string strErrorMsg)
        {

            List<string> lstSymbols = new List<string>();
            String strSQL = string.Empty;
            try
            {
                // The query has no currency filter, so the list is the same whatever iCurrencyId
                // is passed.
                strSQL = @"select distinct sSymbol from mCore_Currency where sSymbol<>''";
                IDataReader readerSymbols = objDB.ExecuteReader(CommandType.Text, strSQL);
                while (readerSymbols.Read())
                {
                    lstSymbols.Add(readerSymbols["sSymbol"].ToString().Trim());
                }
                readerSymbols.Close();
                readerSymbols.Dispose();

                return lstSymbols;
            }
            catch (Exception ex)
            {
                iErrorNo = -1;
                strErrorMsg = ex.ToString();
                return null;
            }
            finally
            {
            }
        }


        public void DeleteCurrencyMasterDet(int iCompanyId, int iCurrencyId, int iDenominalId, ref int iErrorNo, ref string strErrorMsg)
        {
            m_objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

            DbConnection cnDB = null;
            string strQuery = string.Empty;
            DbTransaction dbTransaction = null;
            // iErrorNo starts at 1 and drops to -1 only in the catch, so 1 marks a call that
            // finished without an exception.
            iErrorNo = 1;
            try
            {
                cnDB = m_objDB.CreateConnection();
                cnDB.Open();
                dbTransaction = cnDB.BeginTransaction(IsolationLevel.ReadCommitted);
                // Only iDenominalId selects the row; iCurrencyId plays no part in the DELETE. With
                // an id of zero or less no text is built, and the empty command is still executed.
                if (iDenominalId > 0)
                {
                    strQuery = "DELETE FROM [dbo].[mCore_DenominationDetails] WHERE iDenominationId =  " + iDenominalId;
                }

                m_objDB.ExecuteNonQuery(dbTransaction, CommandType.Text, strQuery);
                dbTransaction.Commit();
            }
            catch (Exception ex)
            {
                iErrorNo = -1;
                strErrorMsg = ex.ToString();
                // The Connection check skips the rollback when the transaction has already
                // completed, since its Connection is then null.
                if (dbTransaction.Connection != null)
                {
                    dbTransaction.Rollback();
                }

            }
            finally
            {
                if (cnDB.State != ConnectionState.Closed)
                {
                    cnDB.Close();
                }
                strQuery = null;
                m_objDB = null;


            }
        }

        public List<Currency> GetAllCurrencies(ref int iErrorNo, ref string strErrorMsg, int iCompanyId)
        {
            // Reuses whatever database m_objDB still holds and looks one up only when it is null.
            // This method does not reset the field, so a later call here keeps the first company's
            // database until another method clears it.
            if (m_objDB == null) { m_objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false); }
            List<Currency> objCurList = new List<Currency>();
            Currency objCur;
            string strSQL = string.Empty;

            try
            {

                // Every currency is listed, unfiltered and in no fixed order, as id and name only.
                strSQL = @" Select iCurrencyId,sName from mCore_Currency ";
                IDataReader reader = m_objDB.ExecuteReader(CommandType.Text, strSQL);
                while (reader.Read())
                {
                    objCur = new Currency();
                    objCur.iCurrencyID = Convert.ToInt32(reader["iCurrencyId"].ToString());
                    objCur.sCurrencyName = reader["sName"].ToString();
                    objCurList.Add(objCur);
                }
                reader.Close();
                reader.Dispose();
                // One newly constructed Currency is appended after the rows, so a successful
                // result has one more entry than mCore_Currency has rows.
                objCur = new Currency();
                objCurList.Add(objCur);

                return objCurList;
            }
            catch (Exception ex)
            {
                iErrorNo = -1;
                strErrorMsg = ex.ToString();
                return null;
            }
            finally
            {
                objCurList = null;
                strSQL = null;
                objCur = null;
            }
        }
    }
}
