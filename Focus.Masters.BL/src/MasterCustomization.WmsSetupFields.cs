using System;
using System.Data;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.Masters.DataStructs;

namespace Focus.Masters.BL
{
    /// <summary>
    /// Members of the master customisation that 006's WMS set-up (WorkFlow.EnableWMS) calls and no
    /// piece holds: an extra field taken out of a master type by its name, the captions of the
    /// internal standard fields after the WMS masters are imported, and one master type's
    /// tag-link field set to the master a start-up tag preference names.
    /// </summary>
    public partial class MasterCustomization
    {
        /// <summary>
        /// Takes the named extra fields (not the internal standard ones) out of a master type, in
        /// one transaction: their captions, view fields, numbering, unique-constraint and tree
        /// settings, their definition (cCore_MasterFields, cCore_Fields) and their column (with
        /// its default and foreign-key constraints), then the master type's internal views are
        /// rebuilt. A name the master type has no field of is passed over. 1 when done, 0 with
        /// strErrorMsg when not.
        /// </summary>
        public int DeleteExtraFieldByName(int iMasterTypeId, string[] arrFieldNames, int iCompanyId, ref string strErrorMsg)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            using (m_dbCon = m_db.CreateConnection())
            {
                try
                {
                    m_dbCon.Open();
                    m_Trans = m_dbCon.BeginTransaction(IsolationLevel.ReadUncommitted);
                    foreach (string strFieldName in arrFieldNames ?? new string[0])
                    {
                        DataTable dtFields = ParameterizedSql.Table(m_db, m_Trans, @"select F.iFieldId, T.sTableName from cCore_MasterFields F
                                join cCore_MasterTables T on T.iTableId = F.iTableId join cCore_MasterTabs Tab on Tab.iTabId = T.iTabId
                                where Tab.iMasterId = @p0 and F.sFieldName = @p1 and isnull(F.bInternalStdField,0) = 0", iMasterTypeId, strFieldName);
                        foreach (DataRow dr in dtFields.Rows)
                        {
                            int iFieldId = Convert.ToInt32(dr["iFieldId"]);
                            ParameterizedSql.Execute(m_db, m_Trans, @"delete from cCore_MasterLanguage where iLinkTypeId = 3 and iLinkId in (select iViewFieldId from cCore_MasterViewFields where iFieldId = @p0)
                                delete from cCore_MasterViewFields where iFieldId = @p0
                                delete from cCore_MasterFieldsIncrement where iFieldId = @p0
                                delete from cCore_ConstraintsFields where iFieldId = @p0
                                delete from cCore_TreeCustomization where iMasterTypeId = @p1 and sFieldName = @p2
                                delete from cCore_MasterLanguage where iLinkTypeId = 2 and iLinkId = @p0
                                delete from cCore_MasterFields where iFieldId = @p0
                                delete from cCore_Fields where iFieldId = @p0", iFieldId, iMasterTypeId, strFieldName);
                            ParameterizedSql.Execute(m_db, m_Trans, @"declare @Query nvarchar(max)
                                set @Query = ''
                                select @Query = @Query + 'alter table ' + QUOTENAME(@p0) + ' drop constraint ' + QUOTENAME(D.name) + ' ' from sys.default_constraints D
                                    join sys.columns C on C.object_id = D.parent_object_id and C.column_id = D.parent_column_id
                                    where D.parent_object_id = object_id(@p0) and C.name = @p1
                                select @Query = @Query + 'alter table ' + QUOTENAME(@p0) + ' drop constraint ' + QUOTENAME(FK.name) + ' ' from sys.foreign_keys FK
                                    join sys.foreign_key_columns FC on FC.constraint_object_id = FK.object_id
                                    join sys.columns C on C.object_id = FC.parent_object_id and C.column_id = FC.parent_column_id
                                    where FK.parent_object_id = object_id(@p0) and C.name = @p1
                                if col_length(@p0, @p1) is not null
                                    set @Query = @Query + 'alter table ' + QUOTENAME(@p0) + ' drop column ' + QUOTENAME(@p1)
                                exec (@Query)", Convert.ToString(dr["sTableName"]), strFieldName);
                        }
                    }
                    if (!ExecutingCreateInternalViews(iMasterTypeId, iCompanyId, ref strErrorMsg))
                    {
                        m_Trans.Rollback();
                        return 0;
                    }
                    m_Trans.Commit();
                    return 1;
                }
                catch (Exception ex)
                {
                    strErrorMsg = ex.Message;
                    if (m_Trans != null && m_Trans.Connection != null)
                        m_Trans.Rollback();
                    return 0;
                }
                finally
                {
                    m_Trans = null;
                    if (m_dbCon.State != ConnectionState.Closed)
                        m_dbCon.Close();
                }
            }
        }

        /// <summary>
        /// Gives every internal standard field of the masters (bInternalStdField: iMasterId,
        /// iRowIndex, iCreatedBy, iStatus, …) its standard caption, the field name without its
        /// type letters ('MasterId', 'RowIndex', as a new master's fields are captioned): in its
        /// definition, its captions in every supported language (added where missing), and its
        /// view fields with their captions. False with strErrorMsg when it fails.
        /// </summary>
        public bool UpdateInternalStandardFieldsCaptions(int iCompanyId, ref string strErrorMsg)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            try
            {
                strErrorMsg = ParameterizedSql.InTransaction(m_db, objTran =>
                {
                    ParameterizedSql.Execute(m_db, objTran, @"declare @Std table (iFieldId int, sCaption nvarchar(100))
                        insert into @Std (iFieldId, sCaption)
                        select iFieldId, case when patindex('%[A-Z]%', sFieldName collate Latin1_General_BIN) > 1
                            then substring(sFieldName, patindex('%[A-Z]%', sFieldName collate Latin1_General_BIN), len(sFieldName)) else sFieldName end
                        from cCore_MasterFields where bInternalStdField = 1

                        update FD set FD.sCaption = S.sCaption from cCore_Fields FD join @Std S on S.iFieldId = FD.iFieldId
                        update ML set ML.sCaption = S.sCaption from cCore_MasterLanguage ML join @Std S on S.iFieldId = ML.iLinkId where ML.iLinkTypeId = 2
                        insert into cCore_MasterLanguage (iLinkTypeId, iLinkId, iLanguageId, sCaption)
                        select 2, S.iFieldId, L.iLanguageId, S.sCaption from @Std S cross join cCore_LanguageSupported L
                        where not exists (select 1 from cCore_MasterLanguage ML where ML.iLinkTypeId = 2 and ML.iLinkId = S.iFieldId and ML.iLanguageId = L.iLanguageId)

                        update VF set VF.sCaption = S.sCaption from cCore_MasterViewFields VF join @Std S on S.iFieldId = VF.iFieldId
                        update ML set ML.sCaption = S.sCaption from cCore_MasterLanguage ML join cCore_MasterViewFields VF on VF.iViewFieldId = ML.iLinkId
                            join @Std S on S.iFieldId = VF.iFieldId where ML.iLinkTypeId = 3
                        insert into cCore_MasterLanguage (iLinkTypeId, iLinkId, iLanguageId, sCaption)
                        select 3, VF.iViewFieldId, L.iLanguageId, S.sCaption from cCore_MasterViewFields VF join @Std S on S.iFieldId = VF.iFieldId cross join cCore_LanguageSupported L
                        where not exists (select 1 from cCore_MasterLanguage ML where ML.iLinkTypeId = 3 and ML.iLinkId = VF.iViewFieldId and ML.iLanguageId = L.iLanguageId)");
                });
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
            }
            return strErrorMsg.Length == 0;
        }

        /// <summary>
        /// One master type's tag field after a start-up tag preference changed (iTagFieldId: 0 the
        /// FA tag, 1 the inventory tag, as UpdateMasterLinkonPreferanceChange reads them): the
        /// field strFieldName links to the master type the preference names. A master type that
        /// has no such field gets it, a master-link extra field captioned as that master, on the
        /// tab iTabId (0: General), in a body table when bTableType. Then the master type's
        /// internal views are rebuilt. With no tag master set nothing changes. False with
        /// strErrorMsg when it fails.
        /// </summary>
        public bool UpdateMasterLinkonPreferanceChangeInternal(int iMasterTypeId, int iTabId, int iTagFieldId, string strFieldName, bool bTableType, int iCompanyId, ref string strErrorMsg)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            try
            {
                int iTagMaster = Convert.ToInt32(ParameterizedSql.Scalar(m_db, null, string.Format("select isnull(max(iValue),0) from cCore_PreferenceVal{0} where iCategory = @p0 and iFieldId = @p1", FConvert.GetSuffix(iCompanyId)),
                    (int)Focus.TranSettings.DataStructs.PreferenceCategories.StartUp, iTagFieldId));
                if (iTagMaster <= 0)
                {
                    return true;
                }
                int iFieldCount = Convert.ToInt32(ParameterizedSql.Scalar(m_db, null, @"select count(*) from cCore_MasterFields F
                        join cCore_MasterTables T on T.iTableId = F.iTableId join cCore_MasterTabs Tab on Tab.iTabId = T.iTabId
                        where Tab.iMasterId = @p0 and F.sFieldName = @p1", iMasterTypeId, strFieldName));
                if (iFieldCount > 0)
                {
                    ParameterizedSql.Execute(m_db, null, @"update F set F.iLinkMasterId = @p2 from cCore_MasterFields F
                        join cCore_MasterTables T on T.iTableId = F.iTableId join cCore_MasterTabs Tab on Tab.iTabId = T.iTabId
                        where Tab.iMasterId = @p0 and F.sFieldName = @p1", iMasterTypeId, strFieldName, iTagMaster);
                }
                else
                {
                    object objTab = iTabId > 0 ? ParameterizedSql.Scalar(m_db, null, "select sCaption from cCore_MasterTabs where iTabId = @p0", iTabId) : null;
                    string strCaption = Convert.ToString(ParameterizedSql.Scalar(m_db, null, "select top 1 sCaption from cCore_MasterLanguage where iLinkTypeId = 0 and iLinkId = @p0 order by iLanguageId", iTagMaster));
                    ExtraField objField = new ExtraField
                    {
                        MasterTypeId = iMasterTypeId,
                        FieldName = strFieldName,
                        FieldCaption = strCaption.Length > 0 ? strCaption : strFieldName,
                        TabCaption = objTab == null || objTab == DBNull.Value ? null : Convert.ToString(objTab),
                        DataTypeId = 12,
                        LinkMasterId = iTagMaster,
                        TableType = bTableType
                    };
                    objField.Alias = objField.FieldCaption;
                    if (!CreateExtraField(objField, ref strErrorMsg, iCompanyId))
                    {
                        return false;
                    }
                }
                m_Trans = null;
                return ExecutingCreateInternalViews(iMasterTypeId, iCompanyId, ref strErrorMsg);
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return false;
            }
        }
    }
}
