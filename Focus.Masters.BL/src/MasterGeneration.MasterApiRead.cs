using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.Masters.DataStructs;
using FieldInfo = Focus.Masters.DataStructs.FieldInfo;

namespace Focus.Masters.BL
{
    /// <summary>
    /// The master API's read (013's GST preferences read an account, product or state master
    /// through it, change some fields and save it back through SaveMaster): the master type's
    /// tables with their fields (GetTableInfo) and one record's values in a MasterAPI
    /// (GetMasterAPIData), as SaveMaster takes them.
    /// </summary>
    public partial class MasterGeneration : IMaster
    {
        /// <summary>
        /// The tables of a master type with their fields in field order: the main table
        /// (m{Module}_{Master}, Default) first, then its other header tables, then its body tables
        /// (TableType true); information fields are left out (they hold no value of the record).
        /// The tables are the master type's, whichever record (iMasterId) is read from them. An
        /// empty array with strError when they can't be read.
        /// </summary>
        public TableInfo[] GetTableInfo(int iMasterTypeId, int iMasterId, ref string strError)
        {
            List<TableInfo> lstTables = new List<TableInfo>();
            try
            {
                EnsureGenerationDb(m_iCompanyId);
                DataTable dt = ParameterizedSql.Table(m_db, null, @"Select T.sTableName, isnull(T.bTableType,0) bTableType, isnull(T.bMainTable,0) bMainTable, F.iFieldId, F.sFieldName,
                    isnull(FD.sCaption,F.sFieldName) sCaption, isnull(FD.iDataTypeId,0) iDataTypeId, isnull(F.bAuditTrial,0) bAuditTrial
                    from cCore_MasterTabs Tab With (ReadUncommitted)
                    inner join cCore_MasterTables T With (ReadUncommitted) on T.iTabId=Tab.iTabId
                    inner join cCore_MasterFields F With (ReadUncommitted) on F.iTableId=T.iTableId
                    left join cCore_Fields FD With (ReadUncommitted) on FD.iFieldId=F.iFieldId
                    where Tab.iMasterId=@p0 and isnull(F.bInformationField,0)=0
                    order by isnull(T.bMainTable,0) desc, isnull(T.bTableType,0), T.iTableId, F.iFieldOrder", iMasterTypeId);
                foreach (IGrouping<string, DataRow> objTable in dt.Rows.Cast<DataRow>().GroupBy(dr => Convert.ToString(dr["sTableName"])))
                {
                    DataRow drFirst = objTable.First();
                    lstTables.Add(new TableInfo
                    {
                        TableName = objTable.Key,
                        TableType = Convert.ToBoolean(drFirst["bTableType"]),
                        Default = Convert.ToBoolean(drFirst["bMainTable"]),
                        Fields = objTable.Select(dr => new FieldInfo
                        {
                            FieldId = Convert.ToInt32(dr["iFieldId"]),
                            FieldName = Convert.ToString(dr["sFieldName"]),
                            FieldCaption = Convert.ToString(dr["sCaption"]),
                            DataTypeId = Convert.ToInt32(dr["iDataTypeId"]),
                            AuditTrial = Convert.ToBoolean(dr["bAuditTrial"])
                        }).ToArray()
                    });
                }
            }
            catch (Exception ex)
            {
                LogSaveStep("GetTableInfo", ex);
                strError = ex.Message;
            }
            return lstTables.ToArray();
        }

        /// <summary>
        /// One record of a master type as the API save takes it back: its name and code (the
        /// main table's), its name in the language asked for as Alias, group flag, its parent in
        /// the tree asked for (0 the main tree), the values of every field of the given header
        /// tables (main table included) in HeaderData and the rows of the body tables (in their
        /// row order) in BodyData (iMasterId and iRowIndex, which the save sets, left out);
        /// with bAttributes the product's attributes. Null with strError when the master type
        /// or the record is not there or the read fails.
        /// </summary>
        public MasterAPI GetMasterAPIData(int iMasterTypeId, int iMasterId, int iLanguageId, int iAltLanguageId, int iTreeId, TableInfo[] arrTableInfo, bool bAttributes, ref string strError, int iCompanyId)
        {
            try
            {
                EnsureGenerationDb(iCompanyId);
                DataTable dtDef = ParameterizedSql.Table(m_db, null, "select sModule, sMasterName from cCore_MasterDef With (ReadUncommitted) where iMasterTypeId = @p0", iMasterTypeId);
                if (dtDef.Rows.Count == 0)
                {
                    strError = "No Master Exist with this Master Type Id i.e" + iMasterTypeId;
                    return null;
                }
                MasterAPI objMasterAPI = new MasterAPI();
                objMasterAPI.MasterTypeId = iMasterTypeId;
                objMasterAPI.MasterId = iMasterId;
                objMasterAPI.ModuleName = Convert.ToString(dtDef.Rows[0]["sModule"]);
                objMasterAPI.MasterName = Convert.ToString(dtDef.Rows[0]["sMasterName"]);
                objMasterAPI.LanguageId = iLanguageId;
                objMasterAPI.AlternateLanguageId = iAltLanguageId;
                objMasterAPI.TreeId = iTreeId;
                objMasterAPI.CompanyId = iCompanyId;
                string strMain = string.Format("m{0}_{1}", objMasterAPI.ModuleName, objMasterAPI.MasterName);

                DataTable dtMain = ParameterizedSql.Table(m_db, null, string.Format(@"select M.sName, M.sCode, isnull(M.bGroup,0) bGroup, isnull(L.sName,M.sName) sAlias, isnull(T.iParentId,0) iParentId
                    from {0} M With (ReadUncommitted) left join {1} L With (ReadUncommitted) on L.iMasterId = M.iMasterId and L.iLanguageId = @p1
                    left join {2} T With (ReadUncommitted) on T.iMasterId = M.iMasterId and T.iTreeId = @p2 where M.iMasterId = @p0",
                    QuoteTableName(strMain), QuoteTableName(strMain + "Language"), QuoteTableName(strMain + "TreeDetails")), iMasterId, iLanguageId, iTreeId);
                if (dtMain.Rows.Count == 0)
                {
                    strError = string.Format("No {0} Exist with Master Id {1}", objMasterAPI.MasterName, iMasterId);
                    return null;
                }
                objMasterAPI.Name = Convert.ToString(dtMain.Rows[0]["sName"]);
                objMasterAPI.Code = Convert.ToString(dtMain.Rows[0]["sCode"]);
                objMasterAPI.Alias = Convert.ToString(dtMain.Rows[0]["sAlias"]);
                objMasterAPI.IsGroup = Convert.ToBoolean(dtMain.Rows[0]["bGroup"]);
                objMasterAPI.ParentId = Convert.ToInt32(dtMain.Rows[0]["iParentId"]);

                objMasterAPI.HeaderData = new MAPIHeaderData { MAPIDataRow = new MAPIDataRow() };
                objMasterAPI.BodyData = new MAPIBodyData { BodyTables = new List<MAPIBodyTable>() };
                foreach (TableInfo objTable in arrTableInfo ?? new TableInfo[0])
                {
                    string[] arrFields = (objTable.Fields ?? new FieldInfo[0]).Select(f => f.FieldName)
                        .Where(f => f != "iMasterId" && f != "iRowIndex").ToArray();
                    if (arrFields.Length == 0)
                    {
                        continue;
                    }
                    DataTable dtRows = ParameterizedSql.Table(m_db, null, string.Format("select {0} from {1} With (ReadUncommitted) where iMasterId = @p0{2}",
                        string.Join(",", arrFields.Select(f => QuoteColumnName(f)).ToArray()), QuoteTableName(objTable.TableName), objTable.TableType ? " order by iRowIndex" : ""), iMasterId);
                    if (!objTable.TableType)
                    {
                        if (dtRows.Rows.Count > 0)
                        {
                            AddAPIRowValues(objMasterAPI.HeaderData.MAPIDataRow, dtRows.Rows[0]);
                        }
                        continue;
                    }
                    MAPIBodyTable objBody = new MAPIBodyTable { TableName = objTable.TableName };
                    foreach (DataRow dr in dtRows.Rows)
                    {
                        MAPIDataRow objRow = new MAPIDataRow();
                        AddAPIRowValues(objRow, dr);
                        objBody.MAPIDataRow.Add(objRow);
                    }
                    objMasterAPI.BodyData.BodyTables.Add(objBody);
                }

                if (bAttributes)
                {
                    objMasterAPI.ProductAttributes = new ProdAttributeReturn { ProdAttributes = ReadProductAttributes("iMasterId = @p0", iMasterId, ref strError).ToList() };
                    objMasterAPI.IsAttribute = objMasterAPI.ProductAttributes.ProdAttributes.Count > 0;
                }
                return objMasterAPI;
            }
            catch (Exception ex)
            {
                LogSaveStep("GetMasterAPIData", ex);
                strError = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// A stored row's values as the API's field/value pairs (a null column as null).
        /// </summary>
        private static void AddAPIRowValues(MAPIDataRow objRow, DataRow dr)
        {
            foreach (DataColumn dc in dr.Table.Columns)
            {
                objRow.AddField(dc.ColumnName, dr[dc] == DBNull.Value ? null : dr[dc]);
            }
        }
    }
}
