/*
 * Saves and loads screen filters, grid column customizations and barcode templates in a company
 * database, and builds barcode label strings from those templates. Each operation gets the
 * company's Enterprise Library Database from DatabaseWrapper.GetDatabase; the filter and grid
 * methods also share the objDb field, which each call reassigns. Saves replace child rows by
 * deleting them first and then running one stored procedure per item, reporting 1 or 0 through
 * iStatus plus a message instead of throwing. Label text comes from GetBarcodeTemplate choosing a
 * template, LoadBarCodeData loading its layout and GetBarcodeValueOfField formatting each field.
 */
#region Using Directives

using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;

using Microsoft.Practices.EnterpriseLibrary.Data;

using Focus.Common;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
#endregion

namespace Focus.Common.BL
{
    /// <summary>
    /// Public methods mostly report failure through ref status and message, a returned message, or
    /// a sentinel entry (a '!' template id or an id of -1) instead of throwing; GetBarcodeText,
    /// GetBarcodeTextTrans and GetProductNames have no catch around every call, so their exceptions
    /// reach the caller.
    /// </summary>
    public class Filter : IFilter
    {        
        /// <summary>
        /// Database shared by the filter and grid methods. Each of them reassigns it from
        /// GetDatabase before use, except saveGridCustomizationDetails, which relies on the
        /// instance saveGridCustomizationHeader has just set and so must only run from there.
        /// </summary>
        Database objDb;
        /// <summary>
        /// Holds the message of the last exception caught by GetBarcodeTemplate or
        /// BarcodeExtraFields; nothing in this class reads it back.
        /// </summary>
        string m_strCatchException;

        /// <summary>
        /// Lists the saved filters (id and name) of one screen through pFilter_GetFilterNames.
        /// Returns null when no database is found for the company, otherwise a list that is empty
        /// when the screen has no filters; on an exception only strErrorMsg is set, iStatus keeps
        /// the caller's value and the rows read so far are returned.
        /// </summary>
        public List<FilterHeaderStruct> getFilterHeader(int iCompId, int iScreenId, ref int iStatus, ref string strErrorMsg)
        {
            List<FilterHeaderStruct> lstFilter = new List<FilterHeaderStruct>();
            IDataReader objDr = null;
            DbCommand objDbCmnd = null;

            try
            {
                objDb = DatabaseWrapper.GetDatabase(iCompId, -1, false);
                if (objDb == null) { return null; }
                objDbCmnd = objDb.GetStoredProcCommand("pFilter_GetFilterNames");
                objDb.AddInParameter(objDbCmnd, "@iScreenId", DbType.Int32, iScreenId);
                objDb.AddOutParameter(objDbCmnd, "@iStatus", DbType.Int32, 2);
                objDb.AddOutParameter(objDbCmnd, "@sErrorMsg", DbType.String, 100);
                objDr = objDb.ExecuteReader(objDbCmnd);
                while (objDr.Read())
                {
                    FilterHeaderStruct objHeader = new FilterHeaderStruct();
                    // Only id and name are read per row; a filter's body and query rows are loaded
                    // separately by getFilter.
                    objHeader.FilterId = Convert.ToInt32(objDr["iFilterId"]);
                    objHeader.FilterName = objDr["sFilterName"].ToString();
                    lstFilter.Add(objHeader);
                }
                // The reader is closed before @sErrorMsg and @iStatus are read because ADO.NET
                // fills output parameters only after the result set has been consumed and closed.
                objDr.Close();
                strErrorMsg = objDb.GetParameterValue(objDbCmnd, "@sErrorMsg").ToString();
                iStatus = Convert.ToInt32(objDb.GetParameterValue(objDbCmnd, "@iStatus"));
            }
            catch (Exception errMsg)
            { strErrorMsg = errMsg.Message; }
            return lstFilter;
        }

        /// <summary>
        /// Saves a whole filter. An iFilterId of 0 means a new filter: its header is inserted first
        /// and the new id comes back through the ref parameter. Body rows are then replaced before
        /// query rows; each step writes iStatus and strErrorMsg, so the caller sees the values of
        /// the last step that ran.
        /// </summary>
        public void saveFilter(int iCompId, int iScreenId, ref int iFilterId, string strFilterName, FilterBody[] objFilterBody, FilterQuery[] objFilterQuery, ref int iStatus, ref string strErrorMsg)
        {
            try
            {
                // A non-zero id is taken as an existing filter; strFilterName is not used then,
                // and only the body and query rows are rewritten.
                if (iFilterId == 0)
                {
                    saveFilterHeader(iCompId, iScreenId, ref iFilterId, strFilterName, ref iStatus, ref strErrorMsg);
                    // Stops when the header insert reports 0, so no body or query rows are written
                    // for it.
                    if (iStatus == 0)
                    { return; }
                }
                saveFilterBody(iCompId, iFilterId, objFilterBody, ref iStatus, ref strErrorMsg);
                saveFilterQuery(iCompId, iFilterId, objFilterQuery, ref iStatus, ref strErrorMsg);
            }
            catch (Exception ex)
            {
                iStatus = 0;
                strErrorMsg = ex.Message;
            }
        }

        /// <summary>
        /// Loads a filter's body fields (with their combo items) and its query rows and returns
        /// them as arrays through the ref parameters. Both reads run even if the first reports a
        /// failure, and the status left is the one from getFilterQuery. If an exception escapes
        /// before the arrays are assigned, they keep whatever the caller passed in.
        /// </summary>
        public void getFilter(int iCompId, int iFilterId, ref FilterBody[] objArrFilterBody, ref FilterQuery[] objArrFilterQuery, ref int iStatus, ref string strErrorMsg)
        {
            try
            {
                List<FilterBody> objLstFilterbody = new List<FilterBody>();
                List<FilterQuery> objLstFilterQuery = new List<FilterQuery>();

                getFilterBody(iCompId, iFilterId, ref objLstFilterbody, ref iStatus, ref strErrorMsg);
                getFilterQuery(iCompId, iFilterId, ref objLstFilterQuery, ref iStatus, ref strErrorMsg);

                // The arrays end up as copies of the lists, in the order the stored procedures
                // returned the rows.
                objArrFilterBody = new FilterBody[objLstFilterbody.Count];
                objArrFilterQuery = new FilterQuery[objLstFilterQuery.Count];

                objArrFilterBody = objLstFilterbody.ToArray();
                objArrFilterQuery = objLstFilterQuery.ToArray();
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                iStatus = 0;
            }
        }

        public string getOptionCtrlText(int iCompId, string strTableOrViewName, string strPrimaryColumn, string strDisplayColumn, int iId, ref int iStatus, ref string strErrorMsg)
        {
            try
            {
                objDb = DatabaseWrapper.GetDatabase(iCompId, -1, false);
                if (objDb == null) { return null; }
                // Table and column names cannot be sent as parameters, so each is bracket-quoted
                // by QuoteIdentifier; only the id value travels as @iId.
                DbCommand objDbCmnd = objDb.GetSqlStringCommand(String.Format("select top 1 {0} from {1} where {2}=@iId", QuoteIdentifier(strDisplayColumn),
                    QuoteIdentifier(strTableOrViewName), QuoteIdentifier(strPrimaryColumn)));
                objDb.AddInParameter(objDbCmnd, "@iId", DbType.Int32, iId);
                // ExecuteScalar returns the first column of the first row; top 1 keeps the read to
                // one row when the primary column is not unique.
                return objDb.ExecuteScalar(objDbCmnd).ToString();
            }
            catch (Exception ex) 
            {
                iStatus = 0;
                strErrorMsg = ex.Message;
            }

            return "";
        }

        /// <summary>
        /// Wraps each dot-separated part of a possibly qualified name in square brackets and
        /// doubles any ']' inside. A part already in brackets is unwrapped and unescaped first so
        /// it is not quoted twice. Example: dbo.[My]]Table] splits into dbo and [My]]Table]; the
        /// first becomes [dbo], the second unwraps to My]Table and is re-quoted as [My]]Table],
        /// giving [dbo].[My]]Table].
        /// </summary>
        private static string QuoteIdentifier(string strName)
        {
            string[] arrParts = strName.Split('.');
            for (int i = 0; i < arrParts.Length; i++)
            {
                string strPart = arrParts[i].Trim();
                if (strPart.Length >= 2 && strPart.StartsWith("[") && strPart.EndsWith("]"))
                {
                    strPart = strPart.Substring(1, strPart.Length - 2).Replace("]]", "]");
                }
                arrParts[i] = "[" + strPart.Replace("]", "]]") + "]";
            }
            return string.Join(".", arrParts);
        }

        /// <summary>
        /// Trims a voucher number and, when it is wrapped in single quotes, removes them and turns
        /// doubled quotes back into single ones, so raw and SQL-quoted numbers give the same value.
        /// Example: " 'AB''7' " trims to 'AB''7', loses its outer quotes and returns AB'7; an
        /// unquoted AB7 comes back merely trimmed.
        /// </summary>
        private static string GetVoucherNoValue(string strValue)
        {
            string strVoucherNo = strValue.Trim();
            if (strVoucherNo.Length >= 2 && strVoucherNo[0] == '\'' && strVoucherNo[strVoucherNo.Length - 1] == '\'')
            {
                strVoucherNo = strVoucherNo.Substring(1, strVoucherNo.Length - 2).Replace("''", "'");
            }
            return strVoucherNo;
        }

        /// <summary>
        /// Saves a screen's grid customization header and all its column details in one
        /// ReadCommitted transaction on a connection opened here. pCore_saveGridCustomizationHeader
        /// returns the customization id as its scalar result; it is written back into
        /// objGridCustHeader.CustomizationId and used for the details. The transaction commits only
        /// when the header and every detail report status 1; otherwise it rolls back and the
        /// message is appended, after a newline, to strErrorMessage.
        /// </summary>
        public GridCustomizationRetData saveGridCustomizationHeader(int iCompId, GridCustomizationHeader objGridCustHeader)
        {
            DbCommand objDbCmd = null;
            DbTransaction objDbTransaction = null;
            DbConnection connection = null;
            GridCustomizationRetData objDbRet = new GridCustomizationRetData();
            int iStatus;
            string strErrorMsg;

            try
            {
                iStatus = 0;
                objDb = DatabaseWrapper.GetDatabase(iCompId, -1, false);

                connection = objDb.CreateConnection();
                connection.Open();
                objDbTransaction = connection.BeginTransaction(IsolationLevel.ReadCommitted);

                iStatus = 1;
                objDbCmd = objDb.GetStoredProcCommand("pCore_saveGridCustomizationHeader");
                objDb.AddInParameter(objDbCmd, "@iScreenId",   DbType.Int32, objGridCustHeader.ScreenId);
                objDb.AddInParameter(objDbCmd, "@sScreenName", DbType.String, objGridCustHeader.ScreenName);
                // @iStatus is an output parameter; the 1 set above is only its starting value, and
                // the procedure's own result is read back after execution.
                objDb.AddParameter(objDbCmd, "@iStatus", DbType.Int32, ParameterDirection.Output, "@iStatus", DataRowVersion.Current, iStatus);
                objDb.AddOutParameter(objDbCmd, "@sErrorMsg", DbType.String, 100);

                // Running the command with the transaction puts it on the transaction's
                // connection, so the header write is undone if a later detail fails and the
                // transaction is rolled back.
                objGridCustHeader.CustomizationId = Convert.ToInt32(objDb.ExecuteScalar(objDbCmd, objDbTransaction));
                strErrorMsg = objDb.GetParameterValue(objDbCmd, "@sErrorMsg").ToString();
                iStatus = Convert.ToInt32(objDb.GetParameterValue(objDbCmd, "@iStatus"));

                if (iStatus == 1)
                {
                    // Save the details
                    saveGridCustomizationDetails(connection, objDbTransaction, objDbCmd, objGridCustHeader.CustomizationId, objGridCustHeader.CustomizationDetails, ref iStatus, ref strErrorMsg);

                    if (iStatus == 1)
                    {
                        objDbRet.bStatus = true;
                        objDbTransaction.Commit();
                    }
                    else
                    {
                        objDbRet.bStatus = false;
                        objDbRet.strErrorMessage += Environment.NewLine + strErrorMsg;
                        objDbTransaction.Rollback();
                    }
                }
                else
                {
                    objDbRet.bStatus = false;
                    objDbRet.strErrorMessage += Environment.NewLine + strErrorMsg;
                    objDbTransaction.Rollback();
                }
            }
            catch (Exception ex)
            {
                objDbRet.bStatus = false;
                objDbRet.strErrorMessage += Environment.NewLine + ex.Message;
                // The transaction is still null when GetDatabase, opening the connection or
                // BeginTransaction throws, so Rollback is attempted only once one exists.
                if (objDbTransaction != null)
                {
                    objDbTransaction.Rollback();
                }
            }
            finally
            {
                // Closing here covers the commit, rollback and exception paths alike; a connection
                // that never opened is left alone.
                if (connection != null && connection.State != ConnectionState.Closed)
                {
                    connection.Close();
                }
            }

            return objDbRet;
        }

        /// <summary>
        /// Replaces all detail rows of one customization inside the caller's transaction: deletes
        /// the existing rows, then calls pCore_saveGridCustomizationDetails once per column. It
        /// uses the objDb field that saveGridCustomizationHeader set. It stops at the first detail
        /// whose status is not 1, leaving that status and message for the caller to roll back on;
        /// with an empty array only the delete runs and iStatus keeps the caller's value.
        /// </summary>
        private void saveGridCustomizationDetails(DbConnection connection, DbTransaction objDbTransaction, 
                                                DbCommand objDbCmd, int iCustomizationId, GridCustomizationDetails[] gridCustomizationDetails, 
                                                ref int iStatus, ref string strErrorMsg)
        {
            try
            {
                // Remove the existing customization
                objDbCmd = objDb.GetSqlStringCommand(String.Format("DELETE FROM cCore_GridCustomizationDetails WHERE iCustomizationId = {0}", iCustomizationId));
                // The delete runs in the same transaction, so a rollback after a failed insert
                // also restores the old rows.
                objDb.ExecuteNonQuery(objDbCmd, objDbTransaction);

                foreach (GridCustomizationDetails objDetails in gridCustomizationDetails)
                {
                    objDbCmd = objDb.GetStoredProcCommand("pCore_saveGridCustomizationDetails");
                    objDb.AddInParameter(objDbCmd,  "@iCustomizationId",    DbType.Int32,   iCustomizationId);
                    objDb.AddInParameter(objDbCmd,  "@iFieldId",            DbType.Int32,   objDetails.FieldId);
                    objDb.AddInParameter(objDbCmd,  "@sFieldName",          DbType.String,  objDetails.FieldName);
                    objDb.AddInParameter(objDbCmd,  "@sFieldCaption",       DbType.String,  objDetails.FieldCaption);
                    objDb.AddInParameter(objDbCmd,  "@byAlignment",         DbType.Byte,    objDetails.Alignment);
                    objDb.AddInParameter(objDbCmd,  "@bIsHidden",           DbType.Boolean, objDetails.IsHidden);
                    objDb.AddInParameter(objDbCmd,  "@bIsDefault",          DbType.Boolean, objDetails.IsDefault);
                    objDb.AddInParameter(objDbCmd,  "@bIsInternalStdField", DbType.Boolean, objDetails.IsInternalStdField);
                    objDb.AddInParameter(objDbCmd,  "@byPosition",          DbType.Byte,    objDetails.Position);
                    objDb.AddInParameter(objDbCmd,  "@iWidth",              DbType.Int32,   objDetails.Width);
                    objDb.AddParameter  (objDbCmd,  "@iStatus",             DbType.Int32,   ParameterDirection.Output, "@iStatus", DataRowVersion.Current, iStatus);
                    objDb.AddOutParameter(objDbCmd, "@sErrorMsg",           DbType.String,  100);

                    // Each detail runs in the caller's transaction, on the same connection as the
                    // header.
                    objDb.ExecuteNonQuery(objDbCmd, objDbTransaction);
                    strErrorMsg = objDb.GetParameterValue(objDbCmd, "@sErrorMsg").ToString();
                    iStatus = Convert.ToInt32(objDb.GetParameterValue(objDbCmd, "@iStatus"));

                    // Rows already inserted before a failure are discarded by the caller's
                    // rollback.
                    if (iStatus != 1)
                    { break; }
                }
            }
            catch (Exception ex)
            {
                iStatus = 0;
                strErrorMsg = ex.Message;
            }
        }

        /// <summary>
        /// function for inserting header details
        /// </summary>
        private void saveFilterHeader(int iCompId, int iScreenId, ref int iFilterId, string strFilterName, ref int iStatus, ref string strErrorMsg)
        {
            DbCommand objDbCmd = null;
            try
            {
                objDb = DatabaseWrapper.GetDatabase(iCompId, -1, false);
                if (objDb == null) { return; }
                // Inserts a new filter header for a screen and hands the new id, the status and
                // the message back through the ref parameters.
                objDbCmd = objDb.GetStoredProcCommand("pFilter_saveFilterHeader");
                objDb.AddInParameter(objDbCmd, "@iScreenId", DbType.Int32, iScreenId);
                objDb.AddInParameter(objDbCmd, "@sFilterName", DbType.String, strFilterName);
                // @iFilterIdOut carries the new filter's id; it is copied into iFilterId even when
                // the status is 0, which is why saveFilter checks iStatus before going on.
                objDb.AddOutParameter(objDbCmd, "@iFilterIdOut", DbType.Int32, 4);
                objDb.AddParameter(objDbCmd, "@iStatus", DbType.Int32, ParameterDirection.Output, "@iStatus", DataRowVersion.Current, iStatus);
                objDb.AddOutParameter(objDbCmd, "@sErrorMsg", DbType.String, 100);
                objDb.ExecuteNonQuery(objDbCmd);
                iFilterId = Convert.ToInt32(objDb.GetParameterValue(objDbCmd, "@iFilterIdOut"));
                strErrorMsg = objDb.GetParameterValue(objDbCmd, "@sErrorMsg").ToString();
                iStatus = Convert.ToInt32(objDb.GetParameterValue(objDbCmd, "@iStatus"));
            }
            catch (Exception ex)
            {
                iStatus = 0;
                strErrorMsg = ex.Message;
            }
        }

        /// <summary>
        /// function for inserting filter body
        /// </summary>
        private void saveFilterBody(int iCompId, int iFilterId, FilterBody[] objFilterBody, ref int iStatus, ref string strErrorMsg)
        {
            DbCommand objDbCmd = null;
            // Existing body rows of the filter are deleted first, so the saved set becomes exactly
            // the items in objFilterBody.
            DeleteFilterBodies(iCompId, iFilterId, ref iStatus, ref strErrorMsg);

            // Each item has its own try, so an exception on one item records status 0 and the loop
            // moves on to the next; the status left at the end is that of the last item.
            foreach (FilterBody objFilterItem in objFilterBody)
            {
                try
                {
                    objDb = DatabaseWrapper.GetDatabase(iCompId, -1, false);
                    // With no database the loop ends without touching iStatus or strErrorMsg.
                    if (objDb == null) { break; }
                    objDbCmd = objDb.GetStoredProcCommand("pFilter_saveFilterBody");
                    objDb.AddInParameter(objDbCmd, "@iFilterId", DbType.Int32, iFilterId);
                    objDb.AddInParameter(objDbCmd, "@iFilterBodyIdIn", DbType.Int32, objFilterItem.FilterBodyId);
                    objDb.AddInParameter(objDbCmd, "@iControlType", DbType.Int32, objFilterItem.ControlType);
                    objDb.AddInParameter(objDbCmd, "@sFieldName", DbType.String, objFilterItem.FieldName);
                    // Null strings are sent as empty strings, which getFilterBody later reads back
                    // as empty.
                    objDb.AddInParameter(objDbCmd, "@sTableOrViewName", DbType.String, objFilterItem.TableOrViewName == null ? "" : objFilterItem.TableOrViewName);
                    objDb.AddInParameter(objDbCmd, "@sDisplayColumn", DbType.String, objFilterItem.DisplayColumn == null ? "" : objFilterItem.DisplayColumn);
                    objDb.AddInParameter(objDbCmd, "@sPrimaryColumn", DbType.String, objFilterItem.PrimaryColumn == null ? "" : objFilterItem.PrimaryColumn);
                    objDb.AddInParameter(objDbCmd, "@sValue", DbType.String, objFilterItem.Value == null ? "" : objFilterItem.Value);
                    objDb.AddInParameter(objDbCmd, "@iIsDefault", DbType.Boolean, objFilterItem.IsDefault);
                    // @iFilterBodyIdOut starts with the item's current id and returns the id the
                    // procedure stored the row under, which the combo items are keyed on.
                    objDb.AddParameter(objDbCmd, "@iFilterBodyIdOut", DbType.Int32, ParameterDirection.Output, "@iFilterBodyIdOut", DataRowVersion.Current, objFilterItem.FilterBodyId);
                    objDb.AddParameter(objDbCmd, "@iStatus", DbType.Int32, ParameterDirection.Output, "@iStatus", DataRowVersion.Current, iStatus);
                    objDb.AddOutParameter(objDbCmd, "@sErrorMsg", DbType.String, 100);
                    objDb.ExecuteNonQuery(objDbCmd);
                    // Control type 3 is the kind whose list items are stored separately, and only
                    // after the body row itself reported success; getFilterBody uses the same
                    // value to load them back.
                    if (objFilterItem.ControlType == 3 && Convert.ToInt32(objDbCmd.Parameters["@iStatus"].Value) == 1)
                    {
                        SaveComboItems(iCompId, Convert.ToInt32(objDbCmd.Parameters["@iFilterBodyIdOut"].Value), objFilterItem.ListItems, ref iStatus, ref strErrorMsg);
                    }

                    // Status and message are read after the combo save, so they reflect the body
                    // row and replace whatever SaveComboItems reported.
                    iStatus = Convert.ToInt32(objDbCmd.Parameters["@iStatus"].Value);
                    strErrorMsg = Convert.ToString(objDbCmd.Parameters["@sErrorMsg"].Value);
                }
                catch (Exception ex)
                {
                    iStatus = 0;
                    strErrorMsg = ex.Message;
                }
            }
        }

        /// <summary>
        /// Removes every body row of a filter through pFilter_deleteFilterBodies and reports the
        /// procedure's status and message; saveFilterBody calls it before reinserting.
        /// </summary>
        private void DeleteFilterBodies(int iCompId, int iFilterId, ref int iStatus, ref string strErrorMsg)
        {
            DbCommand objDbCmd = null;

            try
            {
                objDb = DatabaseWrapper.GetDatabase(iCompId, -1, false);
                if (objDb == null) { return; }

                objDbCmd = objDb.GetStoredProcCommand("pFilter_deleteFilterBodies");
                objDb.AddInParameter(objDbCmd, "@iFilterId", DbType.Int32, iFilterId);
                objDb.AddParameter(objDbCmd, "@iStatus", DbType.Int32, ParameterDirection.Output, "@iStatus", DataRowVersion.Current, iStatus);
                objDb.AddOutParameter(objDbCmd, "@sErrorMsg", DbType.String, 100);
                objDb.ExecuteNonQuery(objDbCmd);
                iStatus = Convert.ToInt32(objDbCmd.Parameters["@iStatus"].Value);
                strErrorMsg = Convert.ToString(objDbCmd.Parameters["@sErrorMsg"].Value);
            }
            catch (Exception ex)
            {
                iStatus = 0;
                strErrorMsg = ex.Message;
            }
        }

        /// <summary>
        /// function for inserting items in combobox
        /// </summary>
        private void SaveComboItems(int iCompId, int iFilterBodyId, System.Collections.Generic.List<FilterItem> objListItems, ref int iStatus, ref string strErrorMsg)
        {
            DbCommand objDbCmd = null;

            try
            {
                objDb = DatabaseWrapper.GetDatabase(iCompId, -1, false);
                if (objDb == null) { return; }
                // Items of this body row are deleted before the list is inserted, so saving the
                // same list twice leaves one copy; a delete status of 0 stops before any insert.
                objDbCmd = objDb.GetStoredProcCommand("pFilter_deleteItems");
                objDb.AddInParameter(objDbCmd, "@iFilterBodyId", DbType.Int32, iFilterBodyId);
                objDb.AddParameter(objDbCmd, "@iStatus", DbType.Int32, ParameterDirection.Output, "@iStatus", DataRowVersion.Current, iStatus);
                objDb.AddOutParameter(objDbCmd, "@sErrorMsg", DbType.String, 100);
                objDb.ExecuteNonQuery(objDbCmd);
                iStatus = Convert.ToInt32(objDbCmd.Parameters["@iStatus"].Value);
                strErrorMsg = Convert.ToString(objDbCmd.Parameters["@sErrorMsg"].Value);
                if (iStatus == 0)
                { return; }

                // An empty list leaves the body with no items; a null list throws and is reported
                // as status 0 by the catch. Each insert overwrites the status, so only the last
                // item's result reaches the caller.
                foreach (FilterItem items in objListItems)
                {
                    if (objDb == null) { break; }
                    objDbCmd = objDb.GetStoredProcCommand("pFilter_saveItems");
                    objDb.AddInParameter(objDbCmd, "@iFilterBodyId", DbType.Int32, iFilterBodyId);
                    objDb.AddInParameter(objDbCmd, "@iItemId", DbType.Int32, items.ItemId);
                    objDb.AddInParameter(objDbCmd, "@sItemName", DbType.String, items.ItemName);
                    objDb.AddParameter(objDbCmd, "@iStatus", DbType.Int32, ParameterDirection.Output, "@iStatus", DataRowVersion.Current, iStatus);
                    objDb.AddOutParameter(objDbCmd, "@sErrorMsg", DbType.String, 100);
                    objDb.ExecuteNonQuery(objDbCmd);
                    iStatus = Convert.ToInt32(objDbCmd.Parameters["@iStatus"].Value);
                    strErrorMsg = Convert.ToString(objDbCmd.Parameters["@sErrorMsg"].Value);
                }
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                iStatus = 0;
            }
        }

        /// <summary>
        /// function for inserting filter query
        /// </summary>
        private void saveFilterQuery(int iCompId, int iFilterId, FilterQuery[] objFilterQuery, ref int iStatus, ref string strErrorMsg)
        {
            DbCommand objDbCmd = null;
            try
            {
                objDb = DatabaseWrapper.GetDatabase(iCompId, -1, false);
                if (objDb == null) { return; }
                // All advanced query rows of the filter are deleted first; if that reports 0, no
                // queries are inserted.
                objDbCmd = objDb.GetStoredProcCommand("pFilter_deleteAdvanceFilters");
                objDb.AddInParameter(objDbCmd, "@iFilterId", DbType.Int32, iFilterId);
                objDb.AddParameter(objDbCmd, "@iStatus", DbType.Int32, ParameterDirection.Output, "@iStatus", DataRowVersion.Current, iStatus);
                objDb.AddOutParameter(objDbCmd, "@sErrorMsg", DbType.String, 100);
                objDb.ExecuteNonQuery(objDbCmd);
                iStatus = Convert.ToInt32(objDbCmd.Parameters["@iStatus"].Value);
                strErrorMsg = Convert.ToString(objDbCmd.Parameters["@sErrorMsg"].Value);
                if (iStatus == 0)
                { return; }

                // Rows are inserted in array order; an exception on one row returns at once with
                // status 0, so rows after it are not attempted.
                for (int i = 0; i < objFilterQuery.Length; i++)
                {
                    try
                    {
                        // A fresh command per row keeps each call's parameter set separate.
                        objDbCmd = objDb.GetStoredProcCommand("pFilter_saveFilterQuery");
                        objDb.AddInParameter(objDbCmd, "@iFilterId", DbType.Int32, iFilterId);
                        objDb.AddInParameter(objDbCmd, "@sConjunction", DbType.String, objFilterQuery[i].Conjunction);
                        objDb.AddInParameter(objDbCmd, "@sFieldName", DbType.String, objFilterQuery[i].FieldName);
                        objDb.AddInParameter(objDbCmd, "@sOperator", DbType.String, objFilterQuery[i].Operator);
                        objDb.AddInParameter(objDbCmd, "@sCompareWith", DbType.String, objFilterQuery[i].CompareWith);
                        objDb.AddInParameter(objDbCmd, "@sCompareValue", DbType.String, objFilterQuery[i].CompareValue);
                        objDb.AddParameter(objDbCmd, "@iStatus", DbType.Int32, ParameterDirection.Output, "@iStatus", DataRowVersion.Current, iStatus);
                        objDb.AddOutParameter(objDbCmd, "@sErrorMsg", DbType.String, 100);
                        objDb.ExecuteNonQuery(objDbCmd);
                        iStatus = Convert.ToInt32(objDbCmd.Parameters["@iStatus"].Value);
                        strErrorMsg = Convert.ToString(objDbCmd.Parameters["@sErrorMsg"].Value);
                    }
                    catch (Exception ex)
                    {
                        iStatus = 0;
                        strErrorMsg = ex.Message;
                        return;
                    }
                    finally
                    { }
                }
            }
            catch (Exception ex)
            {
                iStatus = 0;
                strErrorMsg = ex.Message;
            }
        }

        /// <summary>
        /// function for getting filter body
        /// </summary>
        private void getFilterBody(int iCompId, int iFilterId, ref List<FilterBody> objLstFilterBody, ref int iStatus, ref string strErrorMsg)
        {
            DbCommand objCmnd = null;
            IDataReader objReader = null;
            try
            {
                objDb = DatabaseWrapper.GetDatabase(iCompId, -1, false);
                if (objDb == null) { return; }
                objCmnd = objDb.GetStoredProcCommand("pFilter_GetFilterBodies");
                objDb.AddInParameter(objCmnd, "@iFilterId", DbType.Int32, iFilterId);
                objDb.AddParameter(objCmnd, "@iStatus", DbType.Int32, ParameterDirection.Output, "@iStatus", DataRowVersion.Current, iStatus);
                objDb.AddOutParameter(objCmnd, "@sErrorMsg", DbType.String, 100);
                objReader = objDb.ExecuteReader(objCmnd);
                while (objReader.Read())
                {
                    FilterBody objFilterBody = new FilterBody();
                    // Ids are converted through ToString, so a NULL column becomes an empty
                    // string, fails the conversion and ends the read in the catch with status 0.
                    objFilterBody.FilterBodyId = Convert.ToInt32(objReader["iFilterBodyId"].ToString());
                    objFilterBody.FieldName = objReader["sFieldName"].ToString();
                    objFilterBody.ControlType = Convert.ToInt32(objReader["iControlType"].ToString());
                    // Control type 3 bodies get their list items from getComboBoxItems, which runs
                    // its own reader while this one stays open; the status it sets is replaced by
                    // this procedure's status after the loop.
                    if (objFilterBody.ControlType == 3)
                    { getComboBoxItems(iCompId, ref objFilterBody, objFilterBody.FilterBodyId, ref iStatus, ref strErrorMsg); }
                    objFilterBody.TableOrViewName = objReader["sTableOrViewName"].ToString();
                    objFilterBody.DisplayColumn = objReader["sDisplayColumn"].ToString();
                    objFilterBody.PrimaryColumn = objReader["sPrimaryColumn"].ToString();
                    objFilterBody.Value = objReader["sValue"].ToString();
                    objFilterBody.IsDefault = Convert.ToBoolean(objReader["bIsDefault"]);
                    objLstFilterBody.Add(objFilterBody);
                }
                objReader.Close();
                strErrorMsg = objDb.GetParameterValue(objCmnd, "@sErrorMsg").ToString();
                iStatus = Convert.ToInt32(objDb.GetParameterValue(objCmnd, "@iStatus"));
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                iStatus = 0;
            }
        }

        /// <summary>
        /// function for getting content for combbox
        /// </summary>
        private void getComboBoxItems(int iCompId, ref FilterBody objFilterBody, int iFilterBodyId, ref int iStatus, ref string strErrorMsg)
        {
            DbCommand objDbCmnd = null;
            IDataReader objDr = null;
            try
            {
                objDb = DatabaseWrapper.GetDatabase(iCompId, -1, false);
                if (objDb == null) { return; }
                objDbCmnd = objDb.GetStoredProcCommand("pFilter_GetComboItems");
                objDb.AddInParameter(objDbCmnd, "@iFilterBodyId", DbType.Int32, iFilterBodyId);
                objDb.AddParameter(objDbCmnd, "@iStatus", DbType.Int32, ParameterDirection.Output, "@iStatus", DataRowVersion.Current, iStatus);
                objDb.AddOutParameter(objDbCmnd, "@sErrorMsg", DbType.String, 100);
                objDr = objDb.ExecuteReader(objDbCmnd);
                // ListItems is replaced with a new list before reading, so a body with no items
                // ends with an empty list rather than null, and any items it held before are
                // dropped.
                objFilterBody.ListItems = new List<FilterItem>();
                while (objDr.Read())
                {
                    FilterItem objItems = new FilterItem();
                    objItems.ItemId = Convert.ToInt32(objDr["iItemId"].ToString());
                    objItems.ItemName = objDr["sItemName"].ToString();
                    objFilterBody.ListItems.Add(objItems);
                }
                objDr.Close();
                strErrorMsg = objDb.GetParameterValue(objDbCmnd, "@sErrorMsg").ToString();
                iStatus = Convert.ToInt32(objDb.GetParameterValue(objDbCmnd, "@iStatus"));
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                iStatus = 0;
            }
        }

        /// <summary>
        /// function for getting filter queries
        /// </summary>
        private void getFilterQuery(int iCompId, int iFilterId, ref List<FilterQuery> objLstFilterQuery, ref int iStatus, ref string strErrorMsg)
        {
            DbCommand objDbCmnd = null;
            IDataReader objDr = null;
            try
            {
                objDb = DatabaseWrapper.GetDatabase(iCompId, -1, false);
                if (objDb == null) { return; }
                objDbCmnd = objDb.GetStoredProcCommand("pFilter_GetFilterQueries");
                objDb.AddInParameter(objDbCmnd, "@iFilterId", DbType.Int32, iFilterId);
                objDb.AddParameter(objDbCmnd, "@iStatus", DbType.Int32, ParameterDirection.Output, "@iStatus", DataRowVersion.Current, iStatus);
                objDb.AddOutParameter(objDbCmnd, "@sErrorMsg", DbType.String, 100);
                objDr = objDb.ExecuteReader(objDbCmnd);
                // Each row becomes one FilterQuery in the order the procedure returns them; all
                // five columns are read with ToString, so a NULL column becomes an empty string.
                while (objDr.Read())
                {
                    FilterQuery objFilterQuery = new FilterQuery();
                    objFilterQuery.Conjunction = objDr["sConjunction"].ToString();
                    objFilterQuery.FieldName = objDr["sFieldName"].ToString();
                    objFilterQuery.Operator = objDr["sOperator"].ToString();
                    objFilterQuery.CompareWith = objDr["sCompareWith"].ToString();
                    objFilterQuery.CompareValue = objDr["sCompareValue"].ToString();

                    objLstFilterQuery.Add(objFilterQuery);
                }
                objDr.Close();
                strErrorMsg = objDb.GetParameterValue(objDbCmnd, "@sErrorMsg").ToString();
                iStatus = Convert.ToInt32(objDb.GetParameterValue(objDbCmnd, "@iStatus"));
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                iStatus = 0;
            }
        }

        public string GetMasterValue(int iMasterTypeId, int iMasterId, string strFieldName, int iCompanyId)
        {
            string sValue = string.Empty;
            Database objDatabase = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            try
            {
                DbCommand cmd = objDatabase.GetStoredProcCommand("pCore_GetMasterValue");
                objDatabase.AddInParameter(cmd, "@iMasterTypeId", DbType.Int32, iMasterTypeId);
                objDatabase.AddInParameter(cmd, "@iMasterid", DbType.Int32, iMasterId);
                objDatabase.AddInParameter(cmd, "@sFieldName", DbType.String, strFieldName);
                objDatabase.AddOutParameter(cmd, "@iErrorNo", DbType.Int16, 0);
                objDatabase.AddOutParameter(cmd, "@sErrorMsg", DbType.String, 500);

                sValue = objDatabase.ExecuteScalar(cmd).ToString();
                int iError = Convert.ToInt32(objDatabase.GetParameterValue(cmd, "@iErrorNo"));
                cmd.Connection.Close();

                if (iError > 0)
                {
                    sValue = string.Empty;
                }
            }
            catch (Exception exc)
            {
                sValue = exc.Message;
            }
            return sValue;
        }

        /// <summary>
        /// Creates or updates a barcode template by building one batch of SQL statements and
        /// running it in a transaction. A TemplateId of '\0' means a new template, which gets the
        /// next id (written back into objBarCode.TemplateId) and a header insert; any other id
        /// updates that header and deletes its product, body and pack rows so they can be
        /// rewritten. Layout rows and one row per product follow. Returns an empty string on
        /// success or the exception message.
        /// </summary>
        public string SaveBarCodeGenerator(Focus.Common.DataStructs.BarCodeGenerator objBarCode, int iComp)
        {
            Database objDB = null;
            DbTransaction objDbTransaction = null;
            DbConnection connection = null;
            DbCommand objDbCmd = null;
            System.Text.StringBuilder strQry = new System.Text.StringBuilder();
            string strErrorMsg = string.Empty;
            int i = 0;

            try
            {
                objDB = DatabaseWrapper.GetDatabase(iComp, -1, false);
                connection = objDB.CreateConnection();
                connection.Open();
                objDbTransaction = connection.BeginTransaction();

                // When this template becomes the default, every header's bDefault is cleared
                // first; the update or insert that follows then sets it on this template.
                if (objBarCode.Default)
                {
                    strQry.Append("UPDATE tCore_BarCodeHeader SET bDefault = 0;");
                }
                if (objBarCode.TemplateId != '\0')
                {
                    strQry.Append(string.Format("UPDATE tCore_BarCodeHeader SET sInitialString=@sInitialString, bPackData ={0}, bDefault = {2} WHERE sTemplateId = '{1}';",
                        objBarCode.IsPackData ? 1 : 0, objBarCode.TemplateId, objBarCode.Default ? 1 : 0));
                    strQry.Append(string.Format("DELETE tCore_BarCodeProduct WHERE sTemplateId = '{0}';", objBarCode.TemplateId));
                    strQry.Append(string.Format("DELETE tCore_BarCodeBody WHERE sTemplateId = '{0}';", objBarCode.TemplateId));
                    strQry.Append(string.Format("DELETE tCore_BarCodePackData WHERE sTemplateId = '{0}';", objBarCode.TemplateId));
                }
                else
                {
                    // The query returns the character after the highest existing id, or a fixed
                    // first id when the table is empty; GetMaxTemplateId turns that result into
                    // the new id.
                    objDbCmd = objDB.GetSqlStringCommand("select case when Max(sTemplateId) IS null then char(48) else char(ascii(MAX(sTemplateId))+1) end from tCore_BarCodeHeader");
                    objBarCode.TemplateId = GetMaxTemplateId(objDB.ExecuteScalar(objDbCmd));
                    strQry.Append(string.Format("INSERT INTO tCore_BarCodeHeader (sTemplateId, sTemplateName, sInitialString, bPackData, bDefault ) VALUES('{0}', @sTemplateName, @sInitialString, {1}, {2} );",
                        objBarCode.TemplateId, objBarCode.IsPackData ? 1 : 0, objBarCode.Default ? 1 : 0));
                }
                // Only one layout kind is stored: pack fields when IsPackData is set, otherwise
                // fixed-width body fields; for an existing template both kinds were already
                // deleted above.
                if (objBarCode.IsPackData)
                {
                    for (i = 0; i < objBarCode.PackData.Length; i++)
                    {
                        strQry.Append(string.Format("INSERT INTO tCore_BarCodePackData (sTemplateId, iValue) VALUES('{0}', {1});", objBarCode.TemplateId, objBarCode.PackData[i]));
                    }
                }
                else
                {
                    for (i = 0; i < objBarCode.BodyData.Length; i++)
                    {
                        strQry.Append(string.Format("INSERT INTO tCore_BarCodeBody (sTemplateId, iValue, iNoOfChar, iDivider) VALUES('{0}',{1},{2},{3});",
                        objBarCode.TemplateId, objBarCode.BodyData[i].Field, objBarCode.BodyData[i].NoOfChar, objBarCode.BodyData[i].Divider));
                    }
                }

                for (i = 0; i < objBarCode.Products.Length; i++)
                {
                    strQry.Append(string.Format("INSERT INTO tCore_BarCodeProduct (iProductId, sTemplateId) VALUES({0},'{1}');", objBarCode.Products[i], objBarCode.TemplateId));
                }

                if (strQry.Length > 0)
                {
                    // UpdateDefaultValue runs on its own command before the batch; for a new
                    // template it finds no row yet, and the batch's own statements set the flag
                    // either way.
                    if (objBarCode.Default)
                    {
                        UpdateDefaultValue(objBarCode.TemplateId, iComp);
                    }
                    objDbCmd = objDB.GetSqlStringCommand(strQry.ToString());
                    // Initial string and name are sent as parameters, with null replaced by an
                    // empty string; the other values are formatted into the text.
                    objDB.AddInParameter(objDbCmd, "@sInitialString", DbType.String, objBarCode.InitialString ?? string.Empty);
                    objDB.AddInParameter(objDbCmd, "@sTemplateName", DbType.String, objBarCode.TemplateName ?? string.Empty);
                    objDB.ExecuteNonQuery(objDbCmd, objDbTransaction);
                }

                // The whole batch runs as one statement inside the transaction, so a failure in it
                // leaves none of its statements applied.
                objDbTransaction.Commit();
            }
            catch (Exception exc)
            {
                // objDbTransaction is still null if opening the connection fails, so Rollback
                // runs only when a transaction was begun.
                if (objDbTransaction != null)
                {
                    objDbTransaction.Rollback();
                }
                strErrorMsg = exc.Message;
            }
            finally
            {
                // Only an open connection is closed; a failed Open leaves nothing to close.
                if (connection != null && connection.State == ConnectionState.Open)
                {
                    connection.Close();
                }
            }
            return strErrorMsg;
        }

        /// <summary>
        /// Converts the next-id query result to a template id: null gives '0', and ':' (the
        /// character after '9') gives 'A', so ids run from digits on to letters. Example: a highest
        /// id of '9' makes the query return ':', which becomes 'A'; a highest id of 'A' returns
        /// 'B', which is kept as it is.
        /// </summary>
        private char GetMaxTemplateId(object obj)
        {
            if (obj == null)
            {
                return '0';
            }
            char chTemplate = Convert.ToChar(obj);
            if (chTemplate == ':')
            {
                return 'A';
            }
            return chTemplate;
        }

        /// <summary>
        /// Lists every template's id, name and default flag, treating a NULL bDefault as false. On
        /// any error the list holds a single entry whose TemplateId is '!' and whose name is the
        /// exception message, which is how failure is signalled.
        /// </summary>
        public BarCodeTemplate[] LoadBarCode(int iComp)
        {
            List<BarCodeTemplate> lstTemplate = new List<BarCodeTemplate>();
            Database objDB = DatabaseWrapper.GetDatabase(iComp, -1, false);
            DbCommand objDbCmd = null;
            BarCodeTemplate objInfo = null;

            try
            {
                string strQuery = "SELECT sTemplateId, sTemplateName, ISNULL(bDefault,0)[bDefault] FROM tCore_BarCodeHeader";
                objDbCmd = objDB.GetSqlStringCommand(strQuery);
                IDataReader objReader = objDB.ExecuteReader(objDbCmd);
                while (objReader.Read())
                {
                    objInfo = new BarCodeTemplate();
                    // Convert.ToChar needs a one-character string; a longer id throws and turns
                    // the whole result into the '!' entry.
                    objInfo.TemplateId = Convert.ToChar(objReader["sTemplateId"]);
                    objInfo.TemplateName = Convert.ToString(objReader["sTemplateName"]);
                    objInfo.Default = Convert.ToBoolean(objReader["bDefault"]);
                    lstTemplate.Add(objInfo);
                }
                objReader.Close();
            }
            catch (Exception exc)
            {
                lstTemplate.Clear();
                lstTemplate.Add(new BarCodeTemplate { TemplateId = '!', TemplateName = exc.Message });
            }

            return lstTemplate.ToArray();
        }

        /// <summary>
        /// Loads one template's header, its layout rows and its product ids in separate queries.
        /// Only one of BodyData and PackData is filled, chosen by bPackData; if the header row is
        /// missing, IsPackData keeps its initial value and that decides which layout table is read.
        /// The filled array is non-null even with no rows, which is what GetBarcodeText tests. On
        /// an error TemplateId becomes '!' and TemplateName holds the message, while fields loaded
        /// before it stay.
        /// </summary>
        public BarCodeGenerator LoadBarCodeData(char sTemplateId, int iComp)
        {
            BarCodeGenerator objBarCode = new BarCodeGenerator();
            Database objDB = DatabaseWrapper.GetDatabase(iComp, -1, false);
            DbCommand objDbCmd = null;
            try
            {
                string strQuery = string.Format("SELECT sInitialString, bPackData, sTemplateName, ISNULL(bDefault,0)[bDefault] FROM tCore_BarCodeHeader WHERE sTemplateId='{0}'", sTemplateId);
                objDbCmd = objDB.GetSqlStringCommand(strQuery);
                IDataReader objReader = objDB.ExecuteReader(objDbCmd);
                if (objReader.Read())
                {
                    objBarCode.InitialString = Convert.ToString(objReader["sInitialString"]);
                    objBarCode.IsPackData = Convert.ToBoolean(objReader["bPackData"]);
                    objBarCode.TemplateName = Convert.ToString(objReader["sTemplateName"]);
                    objBarCode.Default = Convert.ToBoolean(objReader["bDefault"]);
                }
                objReader.Close();

                if (objBarCode.IsPackData)
                {
                    strQuery = string.Format("SELECT iValue FROM tCore_BarCodePackData where sTemplateId='{0}'", sTemplateId);
                    objDbCmd = objDB.GetSqlStringCommand(strQuery);
                    objReader = objDB.ExecuteReader(objDbCmd);

                    List<int> lstPackData = new List<int>();
                    while (objReader.Read())
                    {
                        lstPackData.Add(Convert.ToInt32(objReader["iValue"]));
                    }
                    objReader.Close();
                    objBarCode.PackData = lstPackData.ToArray();
                }
                else
                {
                    strQuery = string.Format("SELECT iValue, iNoOfChar, iDivider FROM tCore_BarCodeBody where sTemplateId='{0}'", sTemplateId);
                    objDbCmd = objDB.GetSqlStringCommand(strQuery);
                    objReader = objDB.ExecuteReader(objDbCmd);

                    List<BarCodeBody> lstBodyData = new List<BarCodeBody>();
                    while (objReader.Read())
                    {
                        BarCodeBody objBody = new BarCodeBody();
                        objBody.Field = Convert.ToInt32(objReader["iValue"]);
                        objBody.NoOfChar = Convert.ToInt16(objReader["iNoOfChar"]);
                        objBody.Divider = Convert.ToInt32(objReader["iDivider"]);
                        lstBodyData.Add(objBody);
                    }
                    objReader.Close();
                    objBarCode.BodyData = lstBodyData.ToArray();
                }
                strQuery = string.Format("SELECT iProductId FROM tCore_BarCodeProduct where sTemplateId='{0}'", sTemplateId);
                objDbCmd = objDB.GetSqlStringCommand(strQuery);
                objReader = objDB.ExecuteReader(objDbCmd);

                List<int> lstProductId = new List<int>();
                while (objReader.Read())
                {
                    lstProductId.Add(Convert.ToInt32(objReader["iProductId"]));
                }
                objReader.Close();
                objBarCode.Products = lstProductId.ToArray();
            }
            catch (Exception exc)
            {
                objBarCode.TemplateName = exc.Message;
                objBarCode.TemplateId = '!';
            }
            return objBarCode;
        }

        /// <summary>
        /// Reads product, unit, absolute quantity, rate and batch number of the first row returned
        /// for a transaction, from tables whose names end in the year id given by
        /// FConvert.GetYearId. A line without a batch gets an empty batch number through the left
        /// join and ISNULL. On an error ProductId is -1 and Batches carries the message.
        /// </summary>
        public Focus.Common.DataStructs.BarCodePackField LoadPackFieldData(long iTransId, int iComp)
        {
            BarCodePackField objPackField = new BarCodePackField();
            Database objDB = DatabaseWrapper.GetDatabase(iComp, -1, false);
            DbCommand objDbCmd = null;
            int iYearId = FConvert.GetYearId(iComp);
            try
            {
                string strQuery = string.Format(@"SELECT iProduct, iUnit, abs(fQuantityInBase) fQuantityInBase, mRate, ISNULL(iBatchId, 0) iBatchId, ISNULL(sBatchNo, '') sBatchNo, mGross 
                                    FROM tCore_Data_{0} a JOIN tCore_Indta_{1} b ON a.iBodyId = b.iBodyId
                                    LEFT JOIN tCore_Batch_{2} c ON a.iBodyId = c.iBodyId WHERE a.iTransactionId = {3}", iYearId, iYearId, iYearId, iTransId);
                objDbCmd = objDB.GetSqlStringCommand(strQuery);
                IDataReader objReader = objDB.ExecuteReader(objDbCmd);
                if (objReader.Read())
                {
                    objPackField.Batches = Convert.ToString(objReader["sBatchNo"]);
                    objPackField.Quantity = Convert.ToDouble(objReader["fQuantityInBase"]);
                    objPackField.Rates = Convert.ToDouble(objReader["mRate"]);
                    objPackField.ProductId = Convert.ToInt32(objReader["iProduct"]);
                    objPackField.Units = Convert.ToString(objReader["iUnit"]);
                }
                objReader.Close();
            }
            catch (Exception exc)
            {
                objPackField.Batches = exc.Message;
                objPackField.ProductId = -1;
            }
            return objPackField;
        }


        /// <summary>
        /// Returns five strings for a product in a fixed order: name, code, then barcodes 1 to 3,
        /// which GetBarcodeValueOfField reads by index 0 to 4. Non-positive ids and unknown
        /// products give five empty strings; the classification join is a left join, so missing
        /// barcodes become empty rather than dropping the product.
        /// </summary>
        private string[] GetProductData(int iProductId, Database objDB)
        {
            string[] arrProduct = new string[] { "", "", "", "", "" };            
            if (iProductId <= 0)
            {
                return arrProduct;
            }

            string strquery = string.Format(@"select sName, sCode, isnull(sBarcode1, '') sBarcode1, isnull(sBarcode2, '') sBarcode2, isnull(sBarcode3, '') sBarcode3 
                                            from mCore_Product a left join muCore_Product_Classification b on a.iMasterId = b.iMasterId
                                            where a.iMasterId = {0}", iProductId);
            DbCommand objCommand = objDB.GetSqlStringCommand(strquery);
            IDataReader objReader = null;
            objReader = objDB.ExecuteReader(objCommand);
            if (objReader.Read())
            {
                arrProduct[0] = objReader[0].ToString();
                arrProduct[1] = objReader[1].ToString();
                arrProduct[2] = objReader[2].ToString();
                arrProduct[3] = objReader[3].ToString();
                arrProduct[4] = objReader[4].ToString();
            }
            if (objReader != null && !objReader.IsClosed)
            {
                objReader.Close();
            }
            return arrProduct;
        }

        /// <summary>
        /// Chooses the template for a product in three steps and returns '-' when none applies: a
        /// template the product is assigned to directly; otherwise one assigned to a group product
        /// that Utilities.IsMasterHierarchy reports as containing it; otherwise a default template.
        /// Exceptions in the first and third steps return '-' and keep the message in
        /// m_strCatchException; the group step has no catch, so its exceptions reach the caller.
        /// </summary>
        private char GetBarcodeTemplate(int iProduct, Database objDB, int iCompId)
        {
            string strquery = string.Format(@"select top 1 a.sTemplateId from tCore_BarCodeHeader a join tCore_BarCodeProduct b
                                            on a.sTemplateId = b.sTemplateId
                                            where iProductId = {0}
                                            union all
                                            select '-'", iProduct);
            DbCommand command = objDB.GetSqlStringCommand(strquery);
            IDataReader objReader = null;
            char chBarcode;
            int iProductId = 0;
            bool bPresent;
            try
            {
                // The extra '-' row gives ExecuteScalar a value when no template matches; an id
                // longer than one character makes Convert.ToChar throw and the method return '-'.
                chBarcode = Convert.ToChar(objDB.ExecuteScalar(command));
            }
            catch (Exception exc)
            {
                m_strCatchException = exc.Message;
                return '-';
            }

            bPresent = false;
            if (chBarcode != '-')
            {
                return chBarcode;
            }

            // Every group product with a template is read, and the first one whose hierarchy
            // contains iProduct wins, so with several matching groups the result follows row
            // order.
            strquery = @"select a.sTemplateId, b.iProductId from tCore_BarCodeHeader a join tCore_BarCodeProduct b
                                        on a.sTemplateId = b.sTemplateId
                                        join mCore_Product c on b.iProductId = c.iMasterId where bGroup = 1";
            command = objDB.GetSqlStringCommand(strquery);
            objReader = objDB.ExecuteReader(command);

            Utilities objUtilities = new Utilities();
            while (objReader.Read())
            {
                chBarcode = Convert.ToChar(objReader[0]);
                iProductId = Convert.ToInt32(objReader[1]);
                if (objUtilities.IsMasterHierarchy(2, iProduct, iProductId, iCompId))
                {
                    bPresent = true;
                    break;
                }
            }
            if (!objReader.IsClosed)
            {
                objReader.Close();
            }
            if (bPresent)
            {
                return chBarcode;
            }

            // Only a default template with at least one product row qualifies, because of the join
            // with tCore_BarCodeProduct.
            strquery = @"select top 1 a.sTemplateId from tCore_BarCodeHeader a join tCore_BarCodeProduct b
                                    on a.sTemplateId = b.sTemplateId
                                    where bDefault = 1
                                    union all
                                    select '-'";
            command = objDB.GetSqlStringCommand(strquery);
            try
            {
                chBarcode = Convert.ToChar(objDB.ExecuteScalar(command));
            }
            catch (Exception exc)
            {
                m_strCatchException = exc.Message;
                return '-';
            }
            return chBarcode;
        }

        /// <summary>
        /// Builds one label per product that has a template with layout rows: "*^", the template
        /// id, each field's text in layout order, then "*". Products without a template or layout
        /// are skipped, so the result can be shorter than arrProducts and its positions need not
        /// match. No transaction line is passed, so sale-line fields come out as spaces or nothing.
        /// Example: template A with ProductCode width 5 and Divider2 width 2, code P12, gives "*^A
        /// P12--*".
        /// </summary>
        public string[] GetBarcodeText(int[] arrProducts, int iCompId)
        {
            int i = 0;
            int j = 0;
            string strBarCode = null;
            string[] arrProductData = null;
            List<string> lstBarCode = new List<string>();
            Database objDB = DatabaseWrapper.GetDatabase(iCompId, -1, false);

            for (i = 0; i < arrProducts.Length; i++)
            {
                // The template and its layout are loaded for each product in turn, so a template
                // shared by many products is read again each time.
                char chTemplateId = GetBarcodeTemplate(arrProducts[i], objDB, iCompId);
                if (chTemplateId != '-')
                {
                    BarCodeGenerator objInfo = LoadBarCodeData(chTemplateId, iCompId);
                    if (objInfo.BodyData != null || objInfo.PackData != null)
                    {
                        strBarCode = "*^" + chTemplateId.ToString();
                        arrProductData = GetProductData(arrProducts[i], objDB);
                        // Body layout is used when present; pack layout only otherwise.
                        if (objInfo.BodyData != null)
                        {
                            for (j = 0; j < objInfo.BodyData.Length; j++)
                            {
                                strBarCode += GetBarcodeValueOfField(objInfo.BodyData[j].Field, objInfo.BodyData[j].NoOfChar , arrProductData, arrProducts[i].ToString(), false);
                            }
                            lstBarCode.Add(strBarCode + "*");
                        }
                        else if (objInfo.PackData != null)
                        {
                            for (j = 0; j < objInfo.PackData.Length; j++)
                            {
                                strBarCode += GetBarcodeValueOfField(objInfo.PackData[j], 0, arrProductData, arrProducts[i].ToString(), true);
                            }
                            lstBarCode.Add(strBarCode + "*");
                        }
                    }
                }
            }
            return lstBarCode.ToArray();
        }

        /// <summary>
        /// Turns one layout field into text. In body mode each value is cut or left-padded with
        /// spaces to exactly iNoOfChar characters, while Space and Divider fields emit iNoOfChar
        /// copies of their character with no further padding. In pack mode values are appended as
        /// they are and Space or Divider adds one character. Sale-line values come from objTranBody
        /// and are empty when it or its Sales is null; product values come from arr in
        /// GetProductData's order.
        /// </summary>
        private string GetBarcodeValueOfField(int iFieldId, int iNoOfChar, string[] arr, string strProduct, bool bPackData, 
                                            Focus.Transactions.DataStructs.TransBody objTranBody = null)
        {
            bool bAppend = false;
            string strBarCode = string.Empty;
            if (!bPackData)
            {
                // An id that matches no case leaves the value empty, which body mode still pads to
                // the full width with spaces.
                switch ((BarCodeField)(byte)iFieldId)
                {
                    case BarCodeField.Batch:
                        if (objTranBody != null && objTranBody.Sales != null && objTranBody.Sales.BatchNo != null && !string.IsNullOrEmpty(objTranBody.Sales.BatchNo.BatchNo))
                        {
                            strBarCode = objTranBody.Sales.BatchNo.BatchNo;
                        }
                        break;
                    case BarCodeField.Gross:
                        if (objTranBody != null && objTranBody.Sales != null)
                        {
                            strBarCode = objTranBody.Sales.Gross.ToString();
                        }
                        break;
                    case BarCodeField.Quantity:
                        if (objTranBody != null && objTranBody.Sales != null)
                        {
                            strBarCode = objTranBody.Sales.Quantity.ToString();
                        }
                        break;
                    case BarCodeField.Rate:
                        if (objTranBody != null && objTranBody.Sales != null)
                        {
                            strBarCode = objTranBody.Sales.Rate.ToString();
                        }
                        break;
                    case BarCodeField.ProductName:
                        strBarCode = arr[0];
                        break;
                    case BarCodeField.ProductCode:
                        strBarCode = arr[1];
                        break;
                    case BarCodeField.Barcode1:
                        strBarCode = arr[2];
                        break;
                    case BarCodeField.Barcode2:
                        strBarCode = arr[3];
                        break;
                    case BarCodeField.Barcode3:
                        strBarCode = arr[4];
                        break;
                    case BarCodeField.ProductId:
                        strBarCode = strProduct;
                        break;
                    case BarCodeField.RMANos:
                        if (objTranBody != null && objTranBody.Sales != null && objTranBody.Sales.RMANos != null && objTranBody.Sales.RMANos.Length > 0)
                        {
                            strBarCode = string.Join(",", objTranBody.Sales.RMANos);
                        }
                        break;
                    case BarCodeField.Unit:
                        if (objTranBody != null && objTranBody.Sales != null)
                        {
                            strBarCode = objTranBody.Sales.Unit.ToString();
                        }
                        break;
                    case BarCodeField.Space:
                        strBarCode = new String(' ', iNoOfChar);
                        bAppend = true;
                        break;
                    case BarCodeField.Divider1:
                        strBarCode = new String('/', iNoOfChar);
                        bAppend = true;
                        break;
                    case BarCodeField.Divider2:
                        strBarCode = new String('-', iNoOfChar);
                        bAppend = true;
                        break;
                    case BarCodeField.Divider3:
                        strBarCode = new String('_', iNoOfChar);
                        bAppend = true;
                        break;
                    default:
                        break;
                }
                if (!bAppend)
                {
                    // Example: with iNoOfChar 4, ABCDEF is cut to ABCD and XY becomes two spaces
                    // followed by XY; with width 0 the value is dropped entirely.
                    if (iNoOfChar < strBarCode.Length)
                    {
                        strBarCode = strBarCode.Substring(0, iNoOfChar);
                    }
                    else
                    {
                        strBarCode = strBarCode.Insert(0, new String(' ', iNoOfChar - strBarCode.Length));
                    }
                }
            }
            else
            {
                // Pack mode has no ProductName or ProductCode case, so those fields add nothing
                // here.
                switch ((BarCodeField)(byte)iFieldId)
                {
                    case BarCodeField.Batch:
                        if (objTranBody != null && objTranBody.Sales != null && objTranBody.Sales.BatchNo != null && !string.IsNullOrEmpty(objTranBody.Sales.BatchNo.BatchNo))
                        {
                            strBarCode += objTranBody.Sales.BatchNo.BatchNo;
                        }
                        break;
                    case BarCodeField.Gross:
                        if (objTranBody != null && objTranBody.Sales != null)
                        {
                            strBarCode += objTranBody.Sales.Gross.ToString();
                        }
                        break;
                    case BarCodeField.Quantity:
                        if (objTranBody != null && objTranBody.Sales != null)
                        {
                            strBarCode += objTranBody.Sales.Quantity.ToString();
                        }
                        break;
                    case BarCodeField.Rate:
                        if (objTranBody != null && objTranBody.Sales != null)
                        {
                            strBarCode += objTranBody.Sales.Rate.ToString();
                        }
                        break;
                    case BarCodeField.ProductId:
                        strBarCode += strProduct;
                        break;
                    case BarCodeField.Barcode1:
                        strBarCode += arr[2];
                        break;
                    case BarCodeField.Barcode2:
                        strBarCode += arr[3].ToString();
                        break;
                    case BarCodeField.Barcode3:
                        strBarCode += arr[4].ToString();
                        break;
                    case BarCodeField.RMANos:
                        if (objTranBody != null && objTranBody.Sales != null && objTranBody.Sales.RMANos != null && objTranBody.Sales.RMANos.Length > 0)
                        {
                            strBarCode += string.Join(",", objTranBody.Sales.RMANos);
                        }
                        break;
                    case BarCodeField.Unit:
                        if (objTranBody != null && objTranBody.Sales != null)
                        {
                            strBarCode += objTranBody.Sales.Unit.ToString();
                        }
                        break;
                    case BarCodeField.Space:
                        strBarCode += " ";
                        break;
                    case BarCodeField.Divider1:
                        strBarCode += "/";
                        break;
                    case BarCodeField.Divider2:
                        strBarCode += "-";
                        break;
                    case BarCodeField.Divider3:
                        strBarCode += "_";
                        break;
                    default:
                        break;
                }
            }

            return strBarCode;
        }

        /// <summary>
        /// Builds labels for one transaction: for each line with sale data it resolves the
        /// product's template, formats the layout with that line's values and adds the finished
        /// string once per unit of quantity. Lines without Sales, template or layout are skipped,
        /// and a null transaction or body yields an empty array.
        /// </summary>
        private string[] GetBarcodeTextString(Focus.Transactions.DataStructs.Transaction objTran, int iCompId)
        {
            int i = 0;
            int j = 0;
            int k = 0;
            char chTemplateId;
            string strBarCode = string.Empty;
            BarCodeGenerator objInfo = null;
            string[] arrProductData = null;
            List<string> lstBarCode = new List<string>();
            Database objDB = DatabaseWrapper.GetDatabase(iCompId, -1, false);

            if (objTran != null && objTran.BodyData != null)
            {
                for (i = 0; i < objTran.BodyData.Length; i++)
                {
                    if (objTran.BodyData[i].Sales != null)
                    {
                        chTemplateId = GetBarcodeTemplate(objTran.BodyData[i].Sales.Product, objDB, iCompId);
                        if (chTemplateId != '-')
                        {
                            objInfo = LoadBarCodeData(chTemplateId, iCompId);
                            if (objInfo.BodyData != null || objInfo.PackData != null)
                            {
                                strBarCode = "*^" + chTemplateId.ToString();
                                arrProductData = GetProductData(objTran.BodyData[i].Sales.Product, objDB);
                                if (objInfo.BodyData != null)
                                {
                                    for (j = 0; j < objInfo.BodyData.Length; j++)
                                    {
                                        strBarCode += GetBarcodeValueOfField(objInfo.BodyData[j].Field, objInfo.BodyData[j].NoOfChar, arrProductData,
                                                                    objTran.BodyData[i].Sales.Product.ToString(), false, objTran.BodyData[i]);
                                    }
                                    // The count is Convert.ToInt32 of the absolute quantity, which
                                    // rounds to the nearest whole number with ties to even: -2.6
                                    // gives 3 labels, 2.5 gives 2 and 0.4 gives none.
                                    for (k = 0; k < Convert.ToInt32(Math.Abs(objTran.BodyData[i].Sales.Quantity));k++)
                                    {
                                        lstBarCode.Add(strBarCode + "*");
                                    }
                                }
                                else if (objInfo.PackData != null)
                                {
                                    for (j = 0; j < objInfo.PackData.Length; j++)
                                    {
                                        strBarCode += GetBarcodeValueOfField(objInfo.PackData[j], 0, arrProductData,
                                                                    objTran.BodyData[i].Sales.Product.ToString(), true, objTran.BodyData[i]);
                                    }
                                    for (k = 0; k < Convert.ToInt32(Math.Abs(objTran.BodyData[i].Sales.Quantity));k++)
                                    {
                                        lstBarCode.Add(strBarCode + "*");
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return lstBarCode.ToArray();
        }

        /// <summary>
        /// Concatenates the labels of all transactions in array order, each transaction's labels in
        /// line order.
        /// </summary>
        public string[] GetBarcodeTextTrans(Focus.Transactions.DataStructs.Transaction[] objTran, int iCompId)
        {
            List<string> lstBarCode = new List<string>();
            int i = 0;
            string[] arrBarCodeString = null;

            for (i = 0; i < objTran.Length; i++)
            {
                arrBarCodeString = GetBarcodeTextString(objTran[i], iCompId);
                lstBarCode.AddRange(arrBarCodeString);
            }

            return lstBarCode.ToArray();
        }

        public IdNamePair[] GetProductNames(int[] arrProductId, int iVoucherType, string strVoucherNo, int iCompId)
        {
            Database objDB = DatabaseWrapper.GetDatabase(iCompId, -1, false);
            List<IdNamePair> lstProducts = new List<IdNamePair>();
            string[] arrVoucherNo = (strVoucherNo ?? string.Empty).Split(',');
            string[] arrVoucherParams = new string[arrVoucherNo.Length];
            for (int i = 0; i < arrVoucherNo.Length; i++)
            {
                arrVoucherParams[i] = "@sVoucherNo" + i.ToString();
            }
            string strquery = string.Format(@"select a.iMasterId, sName, Abs(tCore_Indta{0}.fQuantity)[fQuantity]
                from mCore_Product a 
                left join muCore_Product_Classification b on a.iMasterId = b.iMasterId
                join tCore_Indta{0} on tCore_Indta{0}.iProduct = a.iMasterId
                join tCore_Data{0} on tCore_Data{0}.iBodyId = tCore_Indta{0}.iBodyId
                join tCore_Header{0} on tCore_Header{0}.iHeaderId = tCore_Data{0}.iHeaderId
                where tCore_Header{0}.iVoucherType = {1} and tCore_Header{0}.sVoucherNo in({2})", FConvert.GetSuffix(iCompId), iVoucherType, string.Join(",", arrVoucherParams));
            DbCommand objCommand = objDB.GetSqlStringCommand(strquery);
            for (int i = 0; i < arrVoucherNo.Length; i++)
            {
                objDB.AddInParameter(objCommand, arrVoucherParams[i], DbType.String, GetVoucherNoValue(arrVoucherNo[i]));
            }
            IDataReader objReader = null;
            objReader = objDB.ExecuteReader(objCommand);
            while (objReader.Read())
            {
                lstProducts.Add(new IdNamePair { ID = Convert.ToInt32(objReader[0]), Name = Convert.ToString(objReader[1]), Tag = Convert.ToInt32(objReader[2]) });
            }
            objReader.Close();
            return lstProducts.ToArray();
        }

        /// <summary>
        /// Lists id and caption of the master fields selected by the fixed conditions in the query.
        /// On an error the fields read so far are returned and the message is kept in
        /// m_strCatchException; the finally block closes the command's connection if it is still
        /// open.
        /// </summary>
        public IdNamePair[] BarcodeExtraFields(int iCompId)
        {
            Database objDB = DatabaseWrapper.GetDatabase(iCompId, -1, false);
            DbCommand objCommand = null;
            IDataReader objReader = null;
            List<IdNamePair> lstFieldId = new List<IdNamePair>();
            string strquery = null;
            try
            {
                strquery = string.Format(@"SELECT iFieldId, sCaption FROM vmuCore_MasterFields 
                                           JOIN cCore_MasterDef ON vmuCore_MasterFields.iMasterId = cCore_MasterDef.iMasterTypeId
                                           WHERE iMasterId = 2 AND iFieldId > 300000
                                           AND sFieldName not in('iMasterId', 'iRowIndex') 
                                           AND iDataTypeId not in(7,10,11,14)");
                objCommand = objDB.GetSqlStringCommand(strquery);
                objReader = objDB.ExecuteReader(objCommand);
                while (objReader.Read())
                {
                    lstFieldId.Add(new IdNamePair { ID = Convert.ToInt32(objReader[0]), Name = Convert.ToString(objReader[1]) });
                }
                objReader.Close();

            }
            catch (Exception exc)
            {
                m_strCatchException = exc.Message;
            }
            finally
            {
                if (objCommand.Connection.State != ConnectionState.Closed)
                {
                    objCommand.Connection.Close();
                }
            }
            return lstFieldId.ToArray();
        }

        /// <summary>
        /// Returns the first character of the default template's id and passes its initial string
        /// out through the ref parameter. With no default template, or on an error, it returns
        /// '\0'.
        /// </summary>
        public char LoadDefaultBarcodeTemplate(int iComp, ref string strInitialString)
        {
            Database objDB = DatabaseWrapper.GetDatabase(iComp, -1, false);
            string strTemplateId = null;
            try
            {

                string strQuery = "select sTemplateId, sInitialString from tCore_BarCodeHeader where bDefault = 1";
                using (DbCommand objCommand = objDB.GetSqlStringCommand(strQuery))
                {
                    using (IDataReader objReader = objDB.ExecuteReader(objCommand))
                    {
                        // Only the first default row is read, so if several headers are flagged
                        // default, the one the database returns first is used.
                        if (objReader.Read())
                        {
                            strTemplateId = Convert.ToString(objReader[0]);
                            strInitialString = Convert.ToString(objReader[1]);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                strTemplateId = exc.Message;
                strTemplateId = null;
            }
            if (!string.IsNullOrEmpty(strTemplateId))
            {
                return strTemplateId[0];
            }
            return '\0';
        }

        /// <summary>
        /// Narrows arrProduct to the products a template covers. It takes the first product id
        /// assigned to the template as the root, walks the product tree from it through all
        /// descendants with a recursive CTE, and keeps entries of arrProduct whose ID is a
        /// non-group product in that subtree, in their original order. With no product assigned,
        /// ExecuteScalar yields null, which converts to 0, and the array is left unchanged; an
        /// error also leaves it unchanged.
        /// </summary>
        public void CheckProductInDefaultBarcodeTemplate(ref IdNamePair[] arrProduct, char chTemplate, int iComp)
        {
            Database objDB = DatabaseWrapper.GetDatabase(iComp, -1, false);
            IDataReader objReader = null;
            List<int> lstProduct = null;
            string strQuery = null;
            int iProductId = 0;

            try
            {
                strQuery = string.Format("SELECT iProductId FROM tCore_BarCodeProduct WHERE sTemplateId='{0}'", chTemplate);
                iProductId = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, strQuery));
                if (iProductId > 0)
                {
                    strQuery = string.Format(@"WITH RecursionCTE (iMasterId, iParentId, bGroup)  AS  
                    (   SELECT a.iMasterId, iParentId, bGroup
                        FROM mCore_Product a join mCore_ProductTreeDetails b on a.iMasterId = b.iMasterId and iTreeId = 0
                        WHERE a.iMasterId = {0} AND iTreeId = 0
                        UNION ALL  
                        SELECT R1.iMasterId, R1.iParentId, R1.bGroup
                        FROM (select c.iMasterId, d.iParentId, c.bGroup from  mCore_Product c join mCore_ProductTreeDetails d on c.iMasterId = d.iMasterId and iTreeId = 0)  R1
                        JOIN RecursionCTE AS R2 ON R1.iParentId = R2.iMasterId
                    )SELECT iMasterId  FROM RecursionCTE WHERE bGroup = 0", iProductId);
                    objReader = objDB.ExecuteReader(CommandType.Text, strQuery);
                    lstProduct = new List<int>();
                    while (objReader.Read())
                    {
                        lstProduct.Add(Convert.ToInt32(objReader["iMasterId"]));
                    }
                    objReader.Close();

                    List<IdNamePair> lstTemp = new List<IdNamePair>();
                    // Example: subtree leaves 5 and 9 with arrProduct IDs 9, 7, 5 give a result of
                    // 9, 5.
                    for (int i = 0; i < arrProduct.Length; i++)
                    {
                        for (int j = 0; j < lstProduct.Count; j++)
                        {
                            if (lstProduct[j] == arrProduct[i].ID)
                            {
                                lstTemp.Add(arrProduct[i]);
                                break;
                            }
                        }
                    }
                    arrProduct = lstTemp.ToArray();
                }
            }
            catch (Exception exc)
            {
                strQuery = exc.Message;
            }
        }

        /// <summary>
        /// Makes one template the only default by clearing bDefault on every header and then
        /// setting it on chTemplateId, as a single batch on its own command outside any caller's
        /// transaction. Errors are caught and ignored.
        /// </summary>
        private void UpdateDefaultValue(char chTemplateId, int iComp)
        {
            Database objDB = DatabaseWrapper.GetDatabase(iComp, -1, false);
            DbCommand objDbCmd = null;
            string strSql = string.Empty;
            try
            {
                strSql = string.Format(@"UPDATE tCore_BarCodeHeader SET bDefault = 0;
                UPDATE tCore_BarCodeHeader SET bDefault = 1 WHERE sTemplateId= '{0}'", chTemplateId);

                objDbCmd = objDB.GetSqlStringCommand(strSql.ToString());
                objDB.ExecuteNonQuery(objDbCmd);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Lists the id and name pairs returned by pCore_GetMastersFieldId. The command is built
        /// with GetSqlStringCommand and then switched to StoredProcedure, so the text runs as a
        /// procedure name. On an error the result is a single pair with ID -1 and the message as
        /// its name.
        /// </summary>
        public Focus.Common.DataStructs.IdNamePair[] LoadMasters(int iCompanyId)
        {
            DbCommand cmd = null;
            IDataReader objReader = null;
            List<Focus.Common.DataStructs.IdNamePair> lst = null;
            try
            {
                lst = new List<IdNamePair>();
                Database objDatabase = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                cmd = objDatabase.GetSqlStringCommand("pCore_GetMastersFieldId");
                cmd.CommandType = CommandType.StoredProcedure;
                objReader = objDatabase.ExecuteReader(cmd);
                while (objReader.Read())
                {
                    lst.Add(new IdNamePair { ID = Convert.ToInt32(objReader[0]), Name = Convert.ToString(objReader[1]) });
                }
                objReader.Close();
            }
            catch (Exception exc)
            {
                lst.Clear();
                lst.Add(new IdNamePair { ID = -1, Name = exc.Message });
            }
            finally
            {
                if (cmd.Connection.State != ConnectionState.Closed)
                {
                    cmd.Connection.Close();
                }
            }

            return lst.ToArray();
        }


    }

}
