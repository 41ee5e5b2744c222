/*
 * Builds and runs SQL for browsing master records, voucher links and scanned barcodes, then
 * returns the rows as plain data objects. It covers autocomplete queries, paged master-tree rows,
 * layout columns, id/name lists and JOIN text for linked masters, a recursive voucher-link query,
 * and barcode decoding. Each public method gets a company database from
 * DatabaseWrapper.GetDatabase and composes its query with string.Format. Most of them catch any
 * exception and return one marker element, usually with id -1, that carries the exception message.
 * The barcode path goes from GetBarCodeProductIdService to BarcodeDecodingService, which splits
 * the code by its stored definition, and then to a GetBarCodeProductId lookup.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;

using Focus.Common.DataStructs;
using Focus.DatabaseFactory;

namespace Focus.Common.BL
{
    public partial class COptionbase : IOptionbase
    {
        /// <summary>
        /// Converts the value with Convert.ToString and doubles every single quote, so the text
        /// stays inside one '...' SQL literal; O'Neil becomes O''Neil. A null object gives an empty
        /// string. It is applied only to values, never to column or table names.
        /// </summary>
        private static string EscapeSqlValue(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        #region AutoComplete
        /// <summary>
        /// Slots of arrObjects: [0] and [1] are selected columns, and [1] is also the compare and
        /// order column. [2] and [3] are optional extra columns, [4] is the search text, [5] a raw
        /// WHERE condition, [6] the table and [7] the paging mode. All eight slots must exist and
        /// be non-null, because each is read with .Length or used directly.
        /// </summary>
        private string CreateQuery(string[] arrObjects)
        {
            string strQuery = string.Empty;
            strQuery = string.Format("SELECT {0}, {1} ", arrObjects[0], arrObjects[1]);

            // An empty string in an optional column slot leaves it out of the SELECT list.
            if (arrObjects[2].Length > 0)
            {
                strQuery += string.Format(", {0} ", arrObjects[2]);
            }
            if (arrObjects[3].Length > 0)
            {
                strQuery += string.Format(", {0} ", arrObjects[3]);
            }

            strQuery += string.Format(" FROM {0} ", arrObjects[6]);

            // A non-empty [7] switches to paging by value relative to [4]. "A" gives the ten rows
            // after it, and any other value gives the ten rows before it.
            if (arrObjects[7].Length > 0)
            {
                if (arrObjects[7] == "A")
                {
                    strQuery += string.Format(" WHERE {0} > '{1}' ORDER BY {0}", arrObjects[1], EscapeSqlValue(arrObjects[4]));
                    // The select text always starts with "SELECT ", which is seven characters, so
                    // inserting at index 7 places TOP 10 right after it. The resulting "SELECT
                    // TOP 10 col0, col1 ..." only works while that prefix is unchanged.
                    strQuery = strQuery.Insert(7, " TOP 10 ");
                }
                else
                {
                    // The inner query takes the ten values just below [4] in descending order, and
                    // the outer query sorts them back to ascending. The ")A" here closes the
                    // "SELECT * FROM (" added two lines below. TOP must be inserted before that
                    // prefix, because afterwards index 7 would fall inside the wrapper text.
                    strQuery += string.Format(" WHERE {0} < '{1}' ORDER BY {0} DESC)A ORDER BY {0}", arrObjects[1], EscapeSqlValue(arrObjects[4]));
                    strQuery = strQuery.Insert(7, " TOP 10 ");
                    // Example with [0]=iId, [1]=sName, [4]=M, [6]=T and no extra columns: the
                    // result is "SELECT * FROM (SELECT  TOP 10 iId, sName  FROM T  WHERE sName <
                    // 'M' ORDER BY sName DESC)A ORDER BY sName".
                    strQuery = strQuery.Insert(0, "SELECT * FROM (");
                }
            }
            else
            {
                // [5] is inserted as raw SQL. The FROM text ends with a space, so "WHERE" needs no
                // leading space here.
                if (arrObjects[5].Length > 0)
                {
                    strQuery += string.Format("WHERE {0} ", arrObjects[5]);
                    if (arrObjects[4].Length > 0)
                    {
                        // Matches rows where the column starts with the search text, or where any
                        // word after a space does. The two alternatives are parenthesised so that
                        // they AND together with the [5] condition. Only the column is wrapped in
                        // LOWER.
                        strQuery += string.Format(" AND (LOWER({0}) LIKE '{1}%' OR \r\n                            LOWER({0}) LIKE '% {1}%') ORDER BY {0}", arrObjects[1], EscapeSqlValue(arrObjects[4]));
                    }
                }
                else
                {
                    if (arrObjects[4].Length > 0)
                    {
                        // With no [5] condition, nothing else is in the WHERE clause, so the OR
                        // needs no parentheses.
                        strQuery += string.Format(" WHERE LOWER({0}) LIKE '{1}%' OR \r\n                            LOWER({0}) LIKE '% {1}%' ORDER BY {0}", arrObjects[1], EscapeSqlValue(arrObjects[4]));
                    }
                    else
                    {
                        // With no mode, no condition and no search text, the query only limits the
                        // result to ten rows and adds no ORDER BY.
                        strQuery = strQuery.Insert(7, " TOP 10 ");
                    }
                }
            }

            return strQuery;
        }
        #endregion AutoComplete

        #region QueryData
        /// <summary>
        /// Returns one page of rows for a master type's tree. It first resolves the view name, then
        /// builds the extra column list, then selects a ROW_NUMBER window. CurrentPage is
        /// zero-based: page 2 with 20 rows per page keeps RowIndex 41 to 60. Column values come
        /// back as text in ColumnValues, in the order given by ExtraFields.
        /// </summary>
        public FMasterDataPage GetMasterTreeData(MasterFields objFields, int iCompId)
        {
            List<FMasterData> lstMaster = null;
            IDataReader idr = null;
            DbCommand objcmd = null;
            Database db = null;
            DbConnection dbConn = null;
            FMasterData objMaster = null;
            int iCount = 0;

            string strQuery = string.Empty;
            string strModule = string.Empty;
            string strWhere = string.Empty;
            string strExtraField = string.Empty;
            List<string> lstColumnValues = null;
            string[] strExtarFields = null;

            try
            {
                lstMaster = new List<FMasterData>();
                db = DatabaseWrapper.GetDatabase(iCompId, -1, false);
                dbConn = db.CreateConnection();
                dbConn.Open();

                // The view name is 'vm' + sModule + '_' + sMasterName. If no row matches,
                // ExecuteScalar gives null and Convert.ToString gives an empty string. The later
                // Substring(1) then throws, and the catch turns that into the error row.
                strQuery = string.Format("SELECT 'vm'+sModule+'_'+sMasterName \r\n                FROM cCore_MasterDef \r\n                WITH (ReadUnCommitted) \r\n                WHERE iMasterTypeId={0}", objFields.MasterTypeId);
                objcmd = db.GetSqlStringCommand(strQuery);
                strModule = Convert.ToString(db.ExecuteScalar(objcmd));
                lstColumnValues = new List<string>();

                // ExtraFields is comma-separated, and blank entries are skipped. A bare name is
                // qualified with the view, while a dotted name is kept as is. With view vmA_B, the
                // input "sCode, b.sName," gives ", vmA_B.sCode, b.sName".
                strExtarFields = objFields.ExtraFields.Split(',');
                for (iCount = 0; iCount < strExtarFields.Length; iCount++)
                {
                    if (strExtarFields[iCount].Trim().Length > 0)
                    {
                        if (strExtarFields[iCount].Split('.').Length == 1)
                        {
                            strExtraField += string.Format(", {0}.{1}", strModule, strExtarFields[iCount].Trim());
                        }
                        else
                        {
                            strExtraField += string.Format(", {0}", strExtarFields[iCount].Trim());
                        }

                    }
                }

                // A positive MasterId pages by iMasterId only, starting from that id. Otherwise
                // rows are ordered groups first (bGroup DESC), then by parent and id.
                if (objFields.MasterId > 0)
                {
                    // {1} drops the first character of the view name, so vmA_B joins mA_BLanguage,
                    // aliased b, for the requested language. Filter is appended raw after the last
                    // condition, so it must be empty or begin with a connector such as AND.
                    strQuery = string.Format("SELECT * FROM (SELECT ROW_NUMBER() \r\n                    OVER (ORDER BY {0}.iMasterId) AS RowIndex,\r\n                    {0}.iMasterId, {0}.bGroup, ISNULL({0}.iParentId, 0)[iParentId] {3}\r\n                    FROM {0} JOIN {1}Language b WITH (ReadUnCommitted) on {0}.iMasterId = b.iMasterId {4}\r\n                    WHERE {0}.iTreeId = 0 AND iLanguageId = {2} AND {0}.iMasterId >= {7} {8})AS SubTable \r\n                    WHERE SubTable.RowIndex >= ({5}*{6})+1 AND SubTable.RowIndex <= ({5}+1)*{6}", strModule, strModule.Substring(1), objFields.LanguageId, strExtraField, strWhere, objFields.CurrentPage, objFields.RowsPerPage, objFields.MasterId, objFields.Filter);
                }
                else
                {
                    strQuery = string.Format("SELECT * FROM (SELECT ROW_NUMBER() \r\n                    OVER (ORDER BY {0}.bGroup DESC, {0}.iParentId, {0}.iMasterId) AS RowIndex,\r\n                    {0}.iMasterId, {0}.bGroup, ISNULL({0}.iParentId, 0)[iParentId] {3}\r\n                    FROM {0} JOIN {1}Language b WITH (ReadUnCommitted) on {0}.iMasterId = b.iMasterId {4}\r\n                    WHERE {0}.iTreeId = 0 AND iLanguageId = {2} {7})AS SubTable \r\n                    WHERE SubTable.RowIndex >= ({5}*{6})+1 AND SubTable.RowIndex <= ({5}+1)*{6}"
                        , strModule, strModule.Substring(1), objFields.LanguageId, strExtraField, strWhere, objFields.CurrentPage, objFields.RowsPerPage, objFields.Filter);
                }

                objcmd = db.GetSqlStringCommand(strQuery);
                idr = db.ExecuteReader(objcmd);
                // Columns of SubTable are RowIndex (0), iMasterId (1), bGroup (2) and iParentId
                // (3); the extra fields start at index 4. ISNULL in the query makes a missing
                // parent arrive as 0, so Convert.ToInt32 never sees DBNull.
                while (idr.Read())
                {
                    objMaster = new FMasterData();
                    objMaster.MasterId = Convert.ToInt32(idr["iMasterId"]);
                    objMaster.IsGroup = Convert.ToBoolean(idr["bGroup"]);
                    objMaster.ParentId = Convert.ToInt32(idr["iParentId"]);
                    objMaster.Level = 0;
                    objMaster.IsSelected = objMaster.IsCollapse = false;
                    // The same list is reused for every row. ToArray gives each row its own array,
                    // so clearing it here leaves earlier rows untouched.
                    lstColumnValues.Clear();

                    for (iCount = 4; iCount < idr.FieldCount; iCount++)
                    {
                        lstColumnValues.Add(Convert.ToString(idr[iCount]));
                    }

                    objMaster.ColumnValues = lstColumnValues.ToArray();
                    lstMaster.Add(objMaster);
                }
                idr.Close();
            }
            catch (Exception exceptionObj)
            {
                // On any failure, rows already read are dropped and replaced by one entry with
                // MasterId -1, with the message in ColumnValues[0].
                lstMaster.Clear();
                lstMaster.Add(new FMasterData() { MasterId = -1, ColumnValues = new string[] { exceptionObj.Message } });
            }
            finally
            {
                if (objcmd != null && objcmd.Connection != null && objcmd.Connection.State != ConnectionState.Closed)
                {
                    objcmd.Connection.Close();
                }
                if (dbConn != null)
                {
                    dbConn.Close();
                }
            }

            // IsEndOfRecord is true when fewer rows than RowsPerPage came back. With 20 per page
            // and 13 rows it is true. An exactly full last page gives false, and the next call,
            // which returns 0 rows, gives true.
            return new FMasterDataPage() { FMasterData = lstMaster.ToArray(), IsEndOfRecord = lstMaster.Count < objFields.RowsPerPage ? true : false };
        }

        /// <summary>
        /// Reads the column definitions of one layout. The report-column table name carries the
        /// company suffix from FConvert.GetSuffix. The field name is selected as view.field under
        /// the alias sFieldName, so Name holds text such as vmA_B.sCode. Rows keep the order the
        /// database returns, because there is no ORDER BY.
        /// </summary>
        public FMasterLayout[] GetMasterLayout(int iLayoutId, int iCompId)
        {
            List<FMasterLayout> lstMaster = null;
            IDataReader idr = null;
            DbCommand objcmd = null;
            FMasterLayout objMaster = null;

            string strQuery = string.Empty;
            try
            {
                lstMaster = new List<FMasterLayout>();

                strQuery = string.Format("SELECT iColumnId, 'vm'+sModule+'_'+sMasterName +'.'+ sFieldName[sFieldName], sAliasName, sGroupName, fColumnWidth, iAlignment\r\n                FROM cCore_MasterFields JOIN cCore_MasterDef ON cCore_MasterFields.iTableId = cCore_MasterDef.iMasterTypeId \r\n                Join cCore_ReportColumns{1} ON cCore_ReportColumns{1}.iFieldId = cCore_MasterFields.iFieldId\r\n                WHERE iLayoutId={0}", iLayoutId, FConvert.GetSuffix(iCompId));

                Database db = DatabaseWrapper.GetDatabase(iCompId, -1, false);
                objcmd = db.GetSqlStringCommand(strQuery);
                idr = db.ExecuteReader(objcmd);
                while (idr.Read())
                {
                    objMaster = new FMasterLayout();
                    objMaster.ColumnId = Convert.ToInt32(idr["iColumnId"]);
                    objMaster.Name = Convert.ToString(idr["sFieldName"]);
                    objMaster.AliasName = Convert.ToString(idr["sAliasName"]);
                    objMaster.GroupName = Convert.ToString(idr["sGroupName"]);
                    objMaster.ColumnWidth = Convert.ToDouble(idr["fColumnWidth"]);
                    objMaster.ColumnAlignment = Convert.ToInt32(idr["iAlignment"]);
                    lstMaster.Add(objMaster);
                }
                idr.Close();
            }
            catch (Exception exceptionObj)
            {
                lstMaster.Clear();
                // On failure the result is a single entry with ColumnId -1 and the exception
                // message in Name.
                lstMaster.Add(new FMasterLayout() { ColumnId = -1, Name = exceptionObj.Message });
            }

            return lstMaster.ToArray();
        }

        /// <summary>
        /// Resolves the master's view the same way as the tree query, then returns iMasterId and
        /// sName for every row of it, with Tag set to false. A non-empty strFilter is appended as
        /// raw SQL after WHERE.
        /// </summary>
        public IdNamePair[] GetMasterMaxIds(int iMasterTypeId, string strFilter, int iCompId)
        {
            List<IdNamePair> lstMaster = null;
            IDataReader idr = null;
            DbCommand objcmd = null;
            IdNamePair objMaster = null;

            string strQuery = string.Empty;
            string strViewName = string.Empty;
            try
            {
                lstMaster = new List<IdNamePair>();

                strQuery = string.Format("SELECT 'vm'+sModule+'_'+sMasterName[ViewName] FROM cCore_MasterDef WITH (ReadUnCommitted) WHERE iMasterTypeId = {0}", iMasterTypeId);
                Database db = DatabaseWrapper.GetDatabase(iCompId, -1, false);
                objcmd = db.GetSqlStringCommand(strQuery);
                strViewName = Convert.ToString(db.ExecuteScalar(objcmd));

                // Without a filter, every row of the view is read.
                strQuery = string.Format("SELECT iMasterId,sName,sCode FROM {0}", strViewName);
                if (strFilter != null && strFilter.Length > 0)
                {
                    strQuery += string.Format(" Where {0}", strFilter);
                }
                objcmd = db.GetSqlStringCommand(strQuery);
                idr = db.ExecuteReader(objcmd);
                while (idr.Read())
                {
                    objMaster = new IdNamePair();
                    objMaster.ID = Convert.ToInt32(idr["iMasterId"]);
                    objMaster.Name = Convert.ToString(idr["sName"]);
                    objMaster.Tag = false;
                    lstMaster.Add(objMaster);
                }
                idr.Close();
            }
            catch (Exception exceptionObj)
            {
                lstMaster.Clear();
                // The error marker is a single pair with ID -1 and the message as its name.
                lstMaster.Add(new IdNamePair(-1, exceptionObj.Message));
            }

            return lstMaster.ToArray();
        }

        /// <summary>
        /// Builds JOIN clauses for the linked masters used by report columns of this master's
        /// layouts. The SQL itself produces each clause as "JOIN ext WITH (ReadUnCommitted) ON
        /// ext.valueMember=view.field ", with strViewName qualifying the local field. Rows are
        /// ordered by iLinkMasterId so that duplicates end up next to each other.
        /// </summary>
        private string GetJoinQuery(int iMasterTypeId, string strViewName, int iCompId)
        {
            string strJoin = string.Empty;
            int iCount = 0;
            int iLinkMasterId = -1;
            List<IdNamePair> lstLinkMaster = new List<IdNamePair>();
            DbCommand objcmd = null;
            IDataReader idr = null;

            try
            {
                strJoin = string.Format("SELECT iLinkMasterId,'JOIN ' + sExternalTableName + ' WITH (ReadUnCommitted) ON ' + sExternalTableName+'.'+sExternalValueMember + '='  \r\n                +'{0}.'+sFieldName + ' '[sQuery] FROM cCore_MasterFields WHERE iFieldId IN \r\n                (SELECT iSubParentId FROM cCore_ReportColumns{2} \r\n                JOIN cCore_ReportLayouts{2} ON cCore_ReportLayouts{2}.iLayoutId = cCore_ReportColumns{2}.iLayoutId\r\n                JOIN cCore_MasterDef ON cCore_MasterDef.iMasterTypeId = cCore_ReportLayouts{2}.iReportId\r\n                WHERE cCore_MasterDef.iMasterTypeId = {1} AND iSubParentId > 5000) ORDER BY iLinkMasterId", strViewName, iMasterTypeId, FConvert.GetSuffix(iCompId));

                Database db = DatabaseWrapper.GetDatabase(iCompId, -1, false);
                objcmd = db.GetSqlStringCommand(strJoin);
                idr = db.ExecuteReader(objcmd);
                while (idr.Read())
                {
                    lstLinkMaster.Add(new IdNamePair() { ID = Convert.ToInt32(idr["iLinkMasterId"]), Name = Convert.ToString(idr["sQuery"]) });
                }
                idr.Close();

                //Include the join table only once.
                strJoin = string.Empty;
                // Rows arrive sorted by iLinkMasterId, so comparing with the previous id keeps
                // only the first clause per linked master. With ids 3, 3, 7, the clauses kept are
                // the first 3 and the 7. The -1 start value lets the first row through.
                for (iCount = 0; iCount < lstLinkMaster.Count; iCount++)
                {
                    if (iLinkMasterId != lstLinkMaster[iCount].ID)
                    {
                        strJoin += lstLinkMaster[iCount].Name;
                        iLinkMasterId = lstLinkMaster[iCount].ID;
                    }
                }
            }
            catch (Exception exceptionObj)
            {
                // On failure the exception message is returned in place of the join text.
                strJoin = exceptionObj.Message;
            }
            finally
            {
                if (objcmd != null && objcmd.Connection != null && objcmd.Connection.State != ConnectionState.Closed)
                {
                    objcmd.Connection.Close();
                }
            }

            return strJoin;
        }
        #endregion QueryData

        #region VoucherLinks
        /// <summary>
        /// The recursive CTE first takes every link pair where the body id is either the base or
        /// the link. It then repeatedly adds pairs whose iLink equals a base already found, walking
        /// back through earlier documents. The result is one level-0 row for the body's own
        /// voucher, with parent type -1 and an empty abbreviation, followed by distinct level-1
        /// rows that pair a base voucher with its link voucher. Rows are read by position: 1 to 3
        /// describe the parent, 5 to 7 the node, and 8 the level.
        /// </summary>
        public FLinkData[] GetLinkControlData(int iBodyId, string sVoucherNo, int iCompanyId)
        {
            DbCommand objCmd = null;
            IDataReader objDr = null;
            string strQuery = string.Empty;
            FLinkData objLinkData = null;
            List<FLinkData> lstLinks = new List<FLinkData>();
            try
            {
                Database dbFocus = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

                strQuery = string.Format(@"
                            declare @Id int
                            set @Id = {1};
                            with RecursionCTE (iBase, iLink)  
                            as  
                            (  
                            select iBase, iLink  
                              from tCore_Data_Links{0}
                              where iBase = @Id or iLink = @Id
                            union all  
                            select R1.iBase, R1.iLink
                              from tCore_Data_Links{0} as R1
                             join RecursionCTE as R2 on R2.iBase = R1.iLink
                            )  
                            select 0[iBase],-1[ParentVT],tCore_Header{0}.sVoucherNo[VoucherNo],''[sAbbr],0[iLink],tCore_Header{0}.iVoucherType[NodeVT],tCore_Header{0}.sVoucherNo[VoucherNo],sAbbr,0[Level]
                            from tCore_Data{0} 
                            join tCore_Header{0} on tCore_Data{0}.iHeaderId = tCore_Header{0}.iHeaderId
                            join cCore_Vouchers{0} on tCore_Header{0}.iVoucherType = cCore_Vouchers{0}.iVoucherType
                            where tCore_Data{0}.iBodyId = @Id
                            union all
                            select distinct iBase, c.iVoucherType, c.sVoucherNo, vb.sAbbr, iLink, e.iVoucherType, e.sVoucherNo, vl.sAbbr,1[Level] from RecursionCTE a 
                            join tCore_Data{0} b on a.iBase = b.iBodyId join tCore_Header{0} c on b.iHeaderId = c.iHeaderId
                            join tCore_Data{0} d on a.iLink = d.iBodyId join tCore_Header{0} e on d.iHeaderId = e.iHeaderId 
                            join cCore_Vouchers{0} vb on c.iVoucherType = vb.iVoucherType
                            join cCore_Vouchers{0} vl on e.iVoucherType = vl.iVoucherType 
                            where b.iBodyId = @Id"
                    , FConvert.GetSuffix(iCompanyId), iBodyId);
                // If the CTE errors, for example by exceeding SQL Server's recursion limit, the
                // error ends up in the catch below.
                objCmd = dbFocus.GetSqlStringCommand(strQuery);
                objDr = dbFocus.ExecuteReader(objCmd);
                while (objDr.Read())
                {
                    objLinkData = new FLinkData();
                    objLinkData.ParentVoucherType = Convert.ToInt32(objDr[1]);
                    objLinkData.ParentVoucherNo = Convert.ToString(objDr[2]);
                    objLinkData.ParentVoucherName = Convert.ToString(objDr[3]);
                    objLinkData.BaseVoucherType = Convert.ToInt32(objDr[5]);
                    objLinkData.BaseVoucherNo = Convert.ToString(objDr[6]);
                    objLinkData.BaseVoucherName = Convert.ToString(objDr[7]);
                    objLinkData.Level = Convert.ToInt32(objDr[8]);
                    lstLinks.Add(objLinkData);
                }
                objDr.Close();
            }
            catch (Exception exceptionObj)
            {
                lstLinks.Clear();
                // The failure marker is a single entry whose BaseVoucherNo is "error", with the
                // message in BaseVoucherName.
                lstLinks.Add(new FLinkData() { BaseVoucherNo = "error", BaseVoucherName = exceptionObj.Message });
            }
            return lstLinks.ToArray();
        }
        #endregion VoucherLinks
        #region POS
        /// <summary>
        /// A code starting with '^' is decoded with the stored barcode definitions. Any other text
        /// is looked up whole, with ID -1. A null or empty code returns an empty array. Pack codes
        /// return the decoded fields directly. Other codes go through a product lookup, and each
        /// match's Tag is rebuilt as a list of (field, value) pairs.
        /// </summary>
        public IdNamePair[] GetBarCodeProductIdService(string strBarCode, int iCompanyId)
        {
            int iCount = 0;
            bool bIsCode = false, bIsProduct = false, bIsBarcode = false;
            COptionbase objCore = null;
            IdNamePair objResult = null;

            List<IdNamePair> lstBarCode = new List<IdNamePair>(), lstBarCodeMaster = new List<IdNamePair>(), lstResult = new List<IdNamePair>();
            List<IdValuePair> lstItemIdNValue = null;

            #region Actual Functionality
            if (strBarCode != null && strBarCode.Length > 0)
            {
                if (strBarCode[0] == '^')
                {
                    bool bIsPack = false;
                    // bIsPack is set by the decoder only when a definition is found for the
                    // indicator character.
                    lstBarCodeMaster.AddRange(BarcodeDecodingService(strBarCode, iCompanyId, ref bIsPack));
                    if (lstBarCodeMaster != null && lstBarCodeMaster.Count > 0)
                    {
                        if (!bIsPack)
                        {
                            // Product codes, names, ids and the three barcode fields mark an entry
                            // as usable for the lookup. BatchNo sets bIsBarcode and Units sets
                            // bIsProduct, and these two flags later decide which default pairs are
                            // left out.
                            for (iCount = 0; iCount < lstBarCodeMaster.Count; iCount++)
                            {
                                bIsCode = false;
                                switch ((BarCodeField)(byte)lstBarCodeMaster[iCount].ID)
                                {
                                    case BarCodeField.ProductCode:
                                    case BarCodeField.ProductName:
                                    case BarCodeField.ProductId:
                                    case BarCodeField.BarCode1:
                                    case BarCodeField.BarCode2:
                                    case BarCodeField.BarCode3:
                                        bIsCode = true;
                                        break;
                                    case BarCodeField.BatchNo:
                                        bIsBarcode = true;
                                        break;
                                    case BarCodeField.Units:
                                        bIsProduct = true;
                                        break;
                                    default:
                                        break;
                                }
                                if ((bIsCode || bIsProduct || bIsBarcode) && lstBarCodeMaster[iCount].Tag != null)
                                {
                                    objResult = new IdNamePair();
                                    // TrimStart removes the leading spaces that pad fixed-width
                                    // fields.
                                    objResult.Tag = Convert.ToString(lstBarCodeMaster[iCount].Tag).TrimStart();
                                    objResult.ID = lstBarCodeMaster[iCount].ID;
                                    lstBarCode.Add(objResult);
                                }
                            }
                        }
                        else
                        {
                            // A pack code skips the product lookup. It returns one element whose
                            // ID is the decoded ProductId value, or 0 if there is none, and whose
                            // Tag is the list of all decoded (field, value) pairs.
                            List<IdValuePair> lstId = new List<IdValuePair>();
                            int iPackNo = 0;
                            for (iCount = 0; iCount < lstBarCodeMaster.Count; iCount++)
                            {
                                if (lstBarCodeMaster[iCount].ID == (int)BarCodeField.ProductId)
                                {
                                    iPackNo = Convert.ToInt32(lstBarCodeMaster[iCount].Tag);
                                }
                                lstId.Add(new IdValuePair(lstBarCodeMaster[iCount].ID, lstBarCodeMaster[iCount].Tag));
                            }
                            IdNamePair[] arrResult = new IdNamePair[] { new IdNamePair() };
                            arrResult[0].ID = iPackNo;
                            arrResult[0].Tag = lstId;
                            return arrResult;
                        }
                    }
                }
                else
                {
                    // Plain text is passed to the lookup as one entry with ID -1 and the whole
                    // string as its value.
                    objResult = new IdNamePair();
                    objResult.Tag = strBarCode;
                    objResult.ID = -1;
                    lstBarCode.Add(objResult);
                }

                // Each lookup result's Tag must be an IdValuePair, because the cast below throws
                // otherwise. That Tag is replaced by a list: the pair (8, key id) unless Units was
                // decoded, the pair (0, key value) unless BatchNo was decoded, then every decoded
                // field that has a non-null value.
                if (lstBarCode.Count > 0)
                {
                    objCore = new COptionbase();
                    lstResult.AddRange(objCore.GetBarCodeProductId(lstBarCode.ToArray(), iCompanyId));

                    for (iCount = 0; iCount < lstResult.Count; iCount++)
                    {
                        IdValuePair objKeyvalue = (IdValuePair)(lstResult[iCount].Tag);
                        lstItemIdNValue = new List<IdValuePair>();
                        if (!bIsProduct)
                        {
                            lstItemIdNValue.Add(new IdValuePair(8, objKeyvalue.ID));
                        }
                        if (!bIsBarcode)
                        {
                            lstItemIdNValue.Add(new IdValuePair(0, objKeyvalue.Value));
                        }
                        foreach (var item in lstBarCodeMaster)
                        {
                            if (item.Tag != null)
                                lstItemIdNValue.Add(new IdValuePair(item.ID, Convert.ToString(item.Tag).TrimStart()));
                        }
                        lstResult[iCount].Tag = lstItemIdNValue;

                    }

                }
            }
            return lstResult.ToArray();
            #endregion Actual Functionality
        }




        /// <summary>
        /// Expected layout: an optional '^', one indicator character that selects a definition
        /// through Filter.LoadBarCodeData, an optional InitialString, and then either a pack body
        /// id or fixed-width fields. Problems come back as an entry with ID -1 and a message in
        /// Name, and nothing is thrown to the caller. Each field entry has the field id as ID, its
        /// BarCodeField name as Name and its value as Tag.
        /// </summary>
        private IdNamePair[] BarcodeDecodingService(string strBarcode, int iCompanyId, ref bool bIsPack)
        {
            char cInd = '\0';
            bool bSpaceInit = false;
            int iCount = 0, iFrom = 0;
            long iBodyId = -1;
            BarCodeGenerator objBarCodeData = null;
            BarCodePackField objPackField = null;

            IdNamePair objIdValue = null;
            List<IdNamePair> lstBarCode = new List<IdNamePair>();

            #region Moved Into Class
            Filter objFilter = new Filter();
            #endregion Moved Into Class
            try
            {
                // Codes shorter than three characters are rejected; "^A" gives "Invalid Bar Code".
                if (strBarcode == null || strBarcode.Length < 3)
                {
                    objIdValue = new IdNamePair();
                    objIdValue.ID = -1;
                    objIdValue.Name = "Invalid Bar Code";
                    lstBarCode.Add(objIdValue);
                    return lstBarCode.ToArray();
                }
                // iFrom points at the indicator character: index 1 after a '^', otherwise index 0.
                iFrom = strBarcode[0] == '^' ? 1 : 0;
                cInd = strBarcode[iFrom];
                objBarCodeData = objFilter.LoadBarCodeData(cInd, iCompanyId);

                if (objBarCodeData == null)
                {
                    objIdValue = new IdNamePair();
                    objIdValue.ID = -1;
                    objIdValue.Name = "No data found";
                    lstBarCode.Add(objIdValue);
                }
                else
                {
                    bIsPack = objBarCodeData.IsPackData;

                    iFrom += 1;

                    // The prefix is compared ordinally, right after the indicator. For "^X##00123"
                    // with InitialString "##", iFrom goes from 1 to 2 and then to 4. bSpaceInit
                    // then turns on TrimStart for the fixed-width fields.
                    if (strBarcode.Substring(iFrom).StartsWith(objBarCodeData.InitialString, StringComparison.Ordinal))
                    {
                        bSpaceInit = true;
                        iFrom += objBarCodeData.InitialString.Length;
                    }

                    if (objBarCodeData.IsPackData)
                    {
                        // Everything after the prefix must parse as a long body id; non-digits
                        // throw FormatException, which the catch handles. Each id in PackData gets
                        // the matching value from the loaded pack fields, and ids not listed in
                        // the switch keep a null Tag. A null objPackField throws inside the loop
                        // and ends up in the catch.
                        if (iFrom < strBarcode.Length)
                        {
                            iBodyId = Convert.ToInt64(strBarcode.Substring(iFrom, strBarcode.Length - iFrom));
                            objPackField = objFilter.LoadPackFieldData(iBodyId, iCompanyId);

                            foreach (int i in objBarCodeData.PackData)
                            {
                                objIdValue = new IdNamePair();
                                objIdValue.ID = i;
                                objIdValue.Name = Convert.ToString((BarCodeField)(byte)i);
                                switch ((BarCodeField)(byte)i)
                                {
                                    case BarCodeField.BatchNo:
                                        objIdValue.Tag = objPackField.Batches;
                                        break;
                                    case BarCodeField.Gross:
                                        objIdValue.Tag = objPackField.Gross;
                                        break;
                                    case BarCodeField.Quantity:
                                        objIdValue.Tag = objPackField.Quantity;
                                        break;
                                    case BarCodeField.Rate:
                                        objIdValue.Tag = objPackField.Rates;
                                        break;
                                    case BarCodeField.ProductId:
                                        objIdValue.Tag = objPackField.ProductId;
                                        break;
                                    case BarCodeField.Attribute1:
                                        objIdValue.Tag = objPackField.RMA;
                                        break;
                                    case BarCodeField.Units:
                                        objIdValue.Tag = objPackField.Units;
                                        break;
                                    case BarCodeField.Spaces:
                                        objIdValue.Tag = objPackField.Spaces;
                                        break;
                                    case BarCodeField.Slash:
                                        objIdValue.Tag = objPackField.Slash;
                                        break;
                                    case BarCodeField.Minus:
                                        objIdValue.Tag = objPackField.Minus;
                                        break;
                                    case BarCodeField.Underscore:
                                        objIdValue.Tag = objPackField.Underscore;
                                        break;
                                    case BarCodeField.BarCode1:
                                        objIdValue.Tag = objPackField.Barcode1;
                                        break;
                                    case BarCodeField.BarCode2:
                                        objIdValue.Tag = objPackField.Barcode2;
                                        break;
                                    case BarCodeField.BarCode3:
                                        objIdValue.Tag = objPackField.Barcode3;
                                        break;
                                    default:
                                        break;
                                }
                                lstBarCode.Add(objIdValue);
                            }
                        }
                        else
                        {
                            objIdValue = new IdNamePair();
                            objIdValue.ID = -1;
                            objIdValue.Name = "Body Id Not Found for Pack data";
                            lstBarCode.Add(objIdValue);
                        }
                    }
                    else if (objBarCodeData.BodyData == null || objBarCodeData.BodyData.Length == 0)
                    {
                        objIdValue = new IdNamePair();
                        objIdValue.ID = -1;
                        objIdValue.Name = "No definition found for Nonpack data";
                        lstBarCode.Add(objIdValue);
                    }
                    else
                    {
                        // Fields are cut in definition order, and each one consumes NoOfChar
                        // characters. With widths 5 and 3 on the remainder "00123045", the values
                        // are "00123" and "045". A field that runs past the end takes whatever is
                        // left. The next field's Substring then throws, and the catch appends an
                        // error entry after the fields already decoded.
                        foreach (var item in objBarCodeData.BodyData)
                        {
                            objIdValue = new IdNamePair();
                            objIdValue.ID = item.Field;
                            objIdValue.Name = Convert.ToString((BarCodeField)(byte)item.Field);
                            if (iFrom + item.NoOfChar <= strBarcode.Length)
                            {
                                if (bSpaceInit)
                                {
                                    objIdValue.Tag = strBarcode.Substring(iFrom, (int)item.NoOfChar).TrimStart();
                                }
                                else
                                {
                                    objIdValue.Tag = strBarcode.Substring(iFrom, (int)item.NoOfChar);
                                }
                            }
                            else
                            {
                                objIdValue.Tag = strBarcode.Substring(iFrom, strBarcode.Length - iFrom);
                            }
                            // A non-zero Divider turns the text into a scaled double: "01250" with
                            // Divider 100 gives 12.5. Text that is not numeric throws
                            // FormatException and ends up in the catch.
                            if (item.Divider != 0)
                            {
                                objIdValue.Tag = Convert.ToDouble(objIdValue.Tag) / item.Divider;
                            }
                            lstBarCode.Add(objIdValue);
                            iFrom += item.NoOfChar;
                        }
                    }
                }
            }
            catch (Exception exceptionObj)
            {
                objIdValue = new IdNamePair();
                objIdValue.ID = -1;
                objIdValue.Name = exceptionObj.Message;
                lstBarCode.Add(objIdValue);
            }
            return lstBarCode.ToArray();
        }

        /// <summary>
        /// Expects arrItems[0].Tag to be the List&lt;IdValuePair&gt; that the pack branch builds.
        /// Code, name, id and barcode fields are joined with AND into a WHERE clause, and batch,
        /// gross, quantity and rate are ignored. The id and name of the first matching product
        /// overwrite arrItems[0]; with no match, arrItems[0] keeps its values. This method has no
        /// catch, so database errors reach the caller.
        /// </summary>
        public void GetBarCodeProductId(ref IdNamePair[] arrItems, int iCompanyId)
        {
            List<IdValuePair> lstQueryCode;
            lstQueryCode = (List<IdValuePair>)(arrItems[0].Tag);
            string wherequery = "";
            for (int i = 0; i < lstQueryCode.Count; i++)
            {
                switch ((BarCodeField)(byte)lstQueryCode[i].ID)
                {
                    case BarCodeField.BatchNo:
                        break;
                    case BarCodeField.Gross:
                        break;
                    case BarCodeField.Quantity:
                        break;
                    case BarCodeField.Rate:
                        break;
                    case BarCodeField.ProductCode:
                        // Example with ProductCode "AB1" and BarCode1 "890": the clause is " WHERE
                        // LOWER(sCode) LIKE LOWER('AB1%') AND  LOWER(sBarcode1) LIKE
                        // LOWER('890%')".
                        wherequery += string.IsNullOrEmpty(wherequery) ? " WHERE " : " AND ";
                        wherequery += string.Format(" LOWER(sCode) LIKE LOWER('{0}%')", EscapeSqlValue(lstQueryCode[i].Value));
                        break;
                    case BarCodeField.ProductId:
                        wherequery += string.IsNullOrEmpty(wherequery) ? " WHERE " : " AND ";
                        // The id is compared as text equality rather than a prefix match, so "12"
                        // does not match 123.
                        wherequery += string.Format(" LOWER(iMasterId) = LOWER('{0}')", EscapeSqlValue(lstQueryCode[i].Value));
                        break;
                    case BarCodeField.ProductName:
                        wherequery += string.IsNullOrEmpty(wherequery) ? " WHERE " : " AND ";
                        wherequery += string.Format(" LOWER(sName) LIKE LOWER('{0}%')", EscapeSqlValue(lstQueryCode[i].Value));
                        break;
                    case BarCodeField.BarCode1:
                        wherequery += string.IsNullOrEmpty(wherequery) ? " WHERE " : " AND ";
                        wherequery += string.Format(" LOWER(sBarcode1) LIKE LOWER('{0}%')", EscapeSqlValue(lstQueryCode[i].Value));
                        break;
                    case BarCodeField.BarCode2:
                        wherequery += string.IsNullOrEmpty(wherequery) ? " WHERE " : " AND ";
                        wherequery += string.Format(" LOWER(sBarcode2) LIKE LOWER('{0}%')", EscapeSqlValue(lstQueryCode[i].Value));
                        break;
                    case BarCodeField.BarCode3:
                        wherequery += string.IsNullOrEmpty(wherequery) ? " WHERE " : " AND ";
                        wherequery += string.Format(" LOWER(sBarcode3) LIKE LOWER('{0}%')", EscapeSqlValue(lstQueryCode[i].Value));
                        break;
                    default:
                        break;
                }
            }
            // The inner join keeps only products that have a classification row. With no usable
            // fields there is no WHERE clause, and the first product row read is taken.
            string query = @"Select p.iMasterId,p.sName From mCore_Product p 
                                           Join muCore_Product_Classification pc on p.iMasterId = pc.iMasterId";

            query += wherequery;
            IDataReader idr = DatabaseWrapper.GetDatabase(iCompanyId,-1,false).ExecuteReader(CommandType.Text, query);
            // Only the first row is used, even when several products match the prefixes.
            if(idr.Read())
            {
                arrItems[0].ID = Convert.ToInt32(idr[0]);
                arrItems[0].Name = Convert.ToString(idr[1]);
            }
            idr.Close();

        }
        #endregion POS
    }
}
