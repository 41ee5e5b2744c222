/*
 * Loads voucher-wizard configuration for one company's database. Each method gets a Database for
 * the company id from DatabaseWrapper, builds SQL text (appending the GetSuffix value where the
 * table name varies by company), reads rows with a data reader and maps them into data-structure
 * arrays. GetDependantMasters yields field names ending in "__" for table-type tabs, and
 * GetMasterTreeValue strips that marker before building its table name. Errors surface differently
 * per method: an error record, a partial result, a stored message in m_strCatchException, or an
 * exception passed to the caller.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Collections;
using System.Data;
using Focus.Common.DataStructs;
using System.Data.Common;
using Focus.TranSettings.DataStructs;
using Focus.DatabaseFactory;

namespace Focus.TranSettings.BL
{
    public partial class VoucherWiz : FBase, IVoucherWiz
    {
        #region Import Voucher Configuration Methods

        /// <summary>
        /// Reads the whole file into memory and deserializes it as ExportVoucherWizard, returning
        /// it as object, so the caller must cast it; file or XML errors are not caught here.
        /// </summary>
        private object GetDataFromXml(string strFile)
        {
            System.Xml.Serialization.XmlSerializer objXmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(ExportVoucherWizard));

            System.IO.TextReader objTextReader = new System.IO.StringReader(System.IO.File.ReadAllText(strFile));
            System.Xml.XmlTextReader objXmldataReader = new System.Xml.XmlTextReader(objTextReader);
            // With DTD processing prohibited, the reader throws on a document that contains a DTD
            // instead of processing it.
            objXmldataReader.DtdProcessing = System.Xml.DtdProcessing.Prohibit;

            Object objExpWiz = objXmlSerializer.Deserialize(objXmldataReader);

            objXmldataReader.Close();
            objTextReader.Close();

            return objExpWiz;
        }

        /// <summary>
        /// Returns one VWInfoPanel per panel row for the voucher type, each holding its refresh-on,
        /// filter-trans-on and variable rows. Callers must check for a single record with PanelId
        /// -1, which signals failure and carries the exception message in sPanelName.
        /// </summary>
        public VWInfoPanel[] GetInfoPanelDetails(int iVoucherType, int iCompId)
        {
            Database objDb = null;
            DbCommand objCommand = null;
            IDataReader objReader = null;

            VWInfoPanel oRecord = new VWInfoPanel();
            string sQry = string.Empty;
            List<IdNamePair> oPanel = new List<IdNamePair>();
            List<VWInfoPanel> oArrRecords = new List<VWInfoPanel>();

            List<VWInfoPanelVariable> oVarRecords = new List<VWInfoPanelVariable>();
            List<VWVoucherRefreshOn> oRefRecords = new List<VWVoucherRefreshOn>();
            List<VWVoucherTransOn> oTransRecords = new List<VWVoucherTransOn>();

            try
            {
                objDb = DatabaseWrapper.GetDatabase(iCompId);
                sQry = "select iPanelId, sPanelName, iType from cCore_VoucherPanels" + GetSuffix(iCompId)
                                + " with (ReadUncommitted) where iVoucherType = " + iVoucherType;
                objCommand = objDb.GetSqlStringCommand(sQry);
                objReader = objDb.ExecuteReader(objCommand);

                while (objReader.Read())
                {
                    // Tag carries iType as a byte; it is turned into the InfoType enum when the
                    // panel record is built.
                    oPanel.Add(new IdNamePair() { ID = Convert.ToInt32(objReader[0]), Name = Convert.ToString(objReader[1]), Tag = Convert.ToByte(objReader[2]) });
                }

                // The panel reader is closed before the loop, because objReader is reused for
                // three more queries per panel.
                objReader.Close();

                if (oPanel.Count > 0)
                {
                    for (int i = 0; i < oPanel.Count; i++)
                    {
                        // The three lists are shared across panels, so they are cleared per panel.
                        // ToArray copies the contents, so arrays already assigned to earlier
                        // panels are not emptied by this Clear.
                        oRefRecords.Clear();
                        oTransRecords.Clear();
                        oVarRecords.Clear();

                        oRecord = new VWInfoPanel();
                        oRecord.PanelId = oPanel[i].ID;
                        oRecord.sPanelName = oPanel[i].Name;
                        // Tag goes byte to int to InfoType; a stored value with no named InfoType
                        // member is still cast without error.
                        oRecord.Type = (InfoType)Convert.ToInt32(oPanel[i].Tag);

                        sQry = "select iRefreshOn from cCore_VoucherPanelRefreshOn" + GetSuffix(iCompId)
                                + " with (ReadUncommitted) where iPanelId = " + oPanel[i].ID;
                        objCommand = objDb.GetSqlStringCommand(sQry);
                        objReader = objDb.ExecuteReader(objCommand);

                        while (objReader.Read())
                        {
                            oRefRecords.Add(new VWVoucherRefreshOn() { iPanelId = oPanel[i].ID, iRefreshOn = Convert.ToInt32(objReader["iRefreshOn"]) });
                        }
                        oRecord.ArrRefreshOn = oRefRecords.ToArray();
                        objReader.Close();

                        sQry = "select iRow, iFilterTransOn from cCore_VoucherPanelFilterTransOn" + GetSuffix(iCompId)
                                + " with (ReadUncommitted) where iPanelId = " + oPanel[i].ID;
                        objCommand = objDb.GetSqlStringCommand(sQry);
                        objReader = objDb.ExecuteReader(objCommand);

                        while (objReader.Read())
                        {
                            // iRow is narrowed to Int16; a value outside its range throws
                            // OverflowException and ends in the error record.
                            oTransRecords.Add(new VWVoucherTransOn() { iPanelId = oPanel[i].ID, iFilterTransOn = Convert.ToInt32(objReader["iFilterTransOn"]), iRow = Convert.ToInt16(objReader["iRow"]) });
                        }
                        oRecord.ArrFilterTransOn = oTransRecords.ToArray();
                        objReader.Close();

                        sQry = "select iPanelId, iRow, iFieldVal, sItemName from cCore_VoucherInfoPanel" + GetSuffix(iCompId)
                                + " with (ReadUncommitted) where iPanelId = " + oPanel[i].ID;
                        objCommand = objDb.GetSqlStringCommand(sQry);
                        objReader = objDb.ExecuteReader(objCommand);

                        while (objReader.Read())
                        {
                            // iFieldVal is read as Int16 and cast to InfoPanelVariables, so the
                            // enum must match the stored codes.
                            oVarRecords.Add(new VWInfoPanelVariable()
                            {
                                iPanelId = Convert.ToInt32(objReader["iPanelId"]),
                                iRow = Convert.ToInt16(objReader["iRow"]),
                                iVariable = (InfoPanelVariables)Convert.ToInt16(objReader["iFieldVal"]),
                                sItemName = Convert.ToString(objReader["sItemName"])
                            }
                            );
                        }

                        oRecord.ArrVariables = oVarRecords.ToArray();
                        objReader.Close();
                        oArrRecords.Add(oRecord);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any panels collected before the failure are discarded, leaving only the error
                // record.
                oArrRecords.Clear();
                oArrRecords.Add(new VWInfoPanel() { PanelId = -1, sPanelName = ex.Message });
            }
            return oArrRecords.ToArray();
        }

        /// <summary>
        /// Resolves the details table for a master type and tab, then returns the integer values of
        /// one column for the matching rows, joined by FConvert.ArrayToCommaSeparated. Exceptions
        /// are not caught and reach the caller.
        /// </summary>
        public string GetMasterTreeValue(int iMasterTypeId, int iMasterId, string strTabName, bool bForFilter, int iCompId)
        {
            // Field names for table-type tabs come from GetDependantMasters as the tab name plus
            // "__"; for example "Address__" becomes "Address" here.
            if (strTabName.EndsWith("__"))
            {
                strTabName = strTabName.Remove(strTabName.Length - 2, 2);
            }
            Database objDb = DatabaseWrapper.GetDatabase(iCompId);
            IDataReader objDataReader = null;
            // The tab name goes in as a parameter; the SQL builds 'mu' + sModule + '_' +
            // sMasterName + '_' + tab + '_Details' from the cCore_MasterDef row.
            string ic = "select  'mu'+sModule+'_'+sMasterName+'_'+@sTabName+'_Details' from cCore_MasterDef with (ReadUncommitted)  where iMasterTypeId = " + iMasterTypeId;
            DbCommand objCommand = objDb.GetSqlStringCommand(ic);
            objDb.AddInParameter(objCommand, "@sTabName", DbType.String, strTabName);
            string sTableName = Convert.ToString(objDb.ExecuteScalar(objCommand));
            List<int> iArrayList = new List<int>();
            // In filter mode the key column is the tab name with every "Master" removed, e.g.
            // "CostMaster" gives "Cost"; otherwise rows are keyed by iMasterId.
            string strCol = !bForFilter ? "iMasterId" : strTabName.Replace("Master", "");

            // Both identifiers are wrapped in brackets with any "]" doubled, so each name stays
            // one quoted identifier.
            objDataReader = objDb.ExecuteReader(CommandType.Text, "select * from [" + sTableName.Replace("]", "]]") + "] with (ReadUncommitted)  where [" + strCol.Replace("]", "]]") + "] = " + iMasterId);

            // With select *, the value is read by ordinal: column 2 when keyed by iMasterId,
            // column 1 in filter mode, so this depends on the table's column order.
            int index = !bForFilter ? 2 : 1;
            while (objDataReader.Read())
            {
                iArrayList.Add(Convert.ToInt32(objDataReader[index]));
            }

            objDataReader.Close();

            return FConvert.ArrayToCommaSeparated<int>(iArrayList.ToArray());
        }

        /// <summary>
        /// For each master id, returns an IdValuePair whose ID is that id and whose Value is an
        /// IdNamePair array of (linked master type id, field name) for fields linking to another
        /// master.
        /// </summary>
        public IdValuePair[] GetDependantMasters(int[] arrMasterId, int iCompId)
        {
            int iMasterId = 0;
            Database objDb = null;
            IDataReader objReader = null;
            string sSql = null;
            objDb = DatabaseWrapper.GetDatabase(iCompId);

            List<IdValuePair> oResults = new List<IdValuePair>();
            IdValuePair oIdPair = null;

            List<IdNamePair> arrMasters = new List<IdNamePair>();
            IdNamePair arrMaster = null;

            try
            {
                for (iMasterId = 0; iMasterId < arrMasterId.Length; iMasterId++)
                {
                    // FieldName is the field's column name when bTableType is 0, otherwise the tab
                    // name plus "__". The trailing "--AND bTableType = 0" is an SQL comment, so
                    // rows of both table types are returned.
                    sSql = "SELECT case when bTableType = 0 then cCore_MasterFields.sFieldName else sTabName + '__' end AS FieldName, dbo.cCore_MasterDef.iMasterTypeId\r\n" +
                                                "FROM dbo.cCore_MasterFields" +
                                                    " with (ReadUncommitted) " +
                                                " INNER JOIN\r\n" +
                                                "dbo.cCore_MasterDef" +
                                                    " with (ReadUncommitted) " +
                                                " ON dbo.cCore_MasterFields.iLinkMasterId = dbo.cCore_MasterDef.iMasterTypeId INNER JOIN\r\n" +
                                                "dbo.cCore_MasterTables" +
                                                    " with (ReadUncommitted) " +
                                                " ON dbo.cCore_MasterFields.iTableId = dbo.cCore_MasterTables.iTableId INNER JOIN\r\n" +
                                                "dbo.cCore_MasterTabs" +
                                                    " with (ReadUncommitted) " +
                                                " ON dbo.cCore_MasterTables.iTabId = dbo.cCore_MasterTabs.iTabId\r\n" +
                                                "WHERE cCore_MasterTabs.iMasterId = " + arrMasterId[iMasterId] + " --AND bTableType = 0";

                    oIdPair = new IdValuePair();

                    oIdPair.ID = arrMasterId[iMasterId];

                    objReader = objDb.ExecuteReader(CommandType.Text, sSql);
                    // arrMasters is reused per master id and cleared here; ToArray below copies
                    // it, so earlier results keep their rows.
                    arrMasters.Clear();

                    while (objReader.Read())
                    {
                        arrMaster = new IdNamePair();
                        arrMaster.ID = Convert.ToInt32(objReader["iMasterTypeId"]);
                        arrMaster.Name = Convert.ToString(objReader["FieldName"]);
                        arrMasters.Add(arrMaster);
                    }

                    oIdPair.Value = arrMasters.ToArray();

                    oResults.Add(oIdPair);
                    objReader.Close();
                }
            }
            catch (Exception ex)
            {
                // An exception ends the loop; the returned array holds only the pairs completed
                // before the failure, and this error pair is not added to it.
                arrMaster = new IdNamePair();
                arrMaster.ID = -1;
                arrMaster.Name = ex.Message;
            }
            finally
            {

            }
            return oResults.ToArray();
        }

        /// <summary>
        /// Fills VoucherMasters from cCore_VoucherMasters with one entry per row; SQL NULLs in
        /// dependent master, field name and group become 0 and empty strings. On failure the
        /// message goes to m_strCatchException and the document is returned as far as it was built.
        /// </summary>
        public VWDocument LoadDocumentMasters(int iVoucherType, int iCompId)
        {
            VWDocument oDoc = new VWDocument();
            IDataReader objDataReader = null;
            ArrayList oArrList = new ArrayList();
            string sQry = string.Empty;

            try
            {
                Database objDb = DatabaseWrapper.GetDatabase(iCompId);
                sQry = "SELECT iSeq, iMasterType, iPos, ISNULL(iDependentMaster, 0)iDependentMaster, ISNULL(sFieldName, '')sFieldName, ISNULL(sGroupName, '')sGroupName, iVoucherType \r\n                FROM cCore_VoucherMasters"
                    + GetSuffix(iCompId) + " with (ReadUncommitted) ";

                // A voucher type of 0 or less adds no WHERE clause, so rows of all voucher types
                // are loaded.
                if (iVoucherType > 0)
                    sQry += " WHERE iVoucherType = " + iVoucherType;

                // The using block disposes the reader even if mapping throws; the explicit Close
                // below only covers the normal path.
                using (objDataReader = objDb.ExecuteReader(CommandType.Text, sQry))
                {
                    while (objDataReader.Read())
                    {
                        // iSeq and iPos are converted to byte, so a stored value above 255 throws
                        // OverflowException and lands in the catch.
                        oArrList.Add(new VWVoucherMasters() { MasterType = Convert.ToInt32(objDataReader["iMasterType"]), Sequence = Convert.ToByte(objDataReader["iSeq"]), Position = Convert.ToByte(objDataReader["iPos"]), DependentMaster = Convert.ToInt32(objDataReader["iDependentMaster"]), FieldName = Convert.ToString(objDataReader["sFieldName"]), Group = Convert.ToString(objDataReader["sGroupName"]), VoucherType = Convert.ToInt32(objDataReader["iVoucherType"]) });
                    }

                    // With no rows, VoucherMasters keeps its default value rather than getting an
                    // empty array; ToArray with the element type yields a typed array for the
                    // cast.
                    if (oArrList.Count > 0)
                        oDoc.VoucherMasters = (VWVoucherMasters[])oArrList.ToArray(typeof(VWVoucherMasters));

                    objDataReader.Close();
                }
                oArrList.Clear();
            }
            catch (Exception ex)
            {
                m_strCatchException = ex.Message;
            }
            return oDoc;
        }
        #endregion
    }
}
