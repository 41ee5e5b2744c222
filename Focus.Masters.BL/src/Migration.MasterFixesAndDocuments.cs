/*
 * Repairs and carries over custom field data from the database behind m_F7db into the one behind
 * m_F8db. Most methods build SQL text with string.Format, run it with no command timeout, and
 * catch every exception, writing it to MigrationLog.txt only when bWriteLog is set. The cleanup
 * methods reset out-of-range or dangling values in m_F7db, and CreateExtraFields turns each
 * custflds row of one table into an extra field through MasterCustomization, then records the
 * extra table name through UpdateMasterDeff. MigrateDocuments drives UpdoadDocuments, directly and
 * through GetImageFields, to copy files named in m_F7db columns into binary columns in m_F8db,
 * reading them from under m_sPath.
 */
namespace Focus.Masters.BL
{
    using DataStructs;
    using DatabaseFactory;
    using Microsoft.Practices.EnterpriseLibrary.Data;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.IO;
    using Focus.Common.DataStructs;

    public partial class Migration
    {
        /// <summary>
        /// Sets the caption in m_iAlternateLanguage for the master type's rows whose iLinkTypeId is
        /// 0 or 1 in cCore_MasterLanguage; failures are logged, never thrown.
        /// </summary>
        public void UpdateMasterAlias(int iMasterTypeId, string strAlias)
        {
            try
            {
                DbCommand command = null;
                command = this.m_F8db.DbProviderFactory.CreateCommand();
                command.CommandType = CommandType.Text;
                string strQuery = "";
                // Only the two integers are formatted into the text; the caption itself goes in as
                // a parameter below.
                strQuery = string.Format("Update cCore_MasterLanguage set sCaption=@Caption where iLinkTypeId in(0,1) and iLinkId={0} and iLanguageId={1}", iMasterTypeId, this.m_iAlternateLanguage);
                command = this.m_F8db.GetSqlStringCommand(strQuery.ToString());
                // A null alias is stored as an empty string rather than as NULL.
                this.m_F8db.AddInParameter(command, "@Caption", DbType.String, strAlias ?? "");
                // A timeout of 0 makes ADO.NET wait for the command with no limit.
                command.CommandTimeout = 0;
                this.m_F8db.ExecuteNonQuery(command);
            }
            catch (Exception ex)
            {
                // The exception is swallowed here, so callers get no sign that the caption was not
                // updated.
                if (this.bWriteLog)
                {
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "UpdateMasterDeff", ex.ToString()));
                }
            }
        }

        /// <summary>
        /// Runs one T-SQL batch on m_F7db that zeroes values too long for their declared length,
        /// then does two fixed cleanups.
        /// </summary>
        public void UpdateJunkDataForRealValues()
        {
            try
            {
                DbCommand command = null;
                command = this.m_F7db.DbProviderFactory.CreateCommand();
                command.CommandType = CommandType.Text;
                string strQuery = "";
                // The table variable's identity starts at 0 and the loop runs while @iLoop <
                // @iRowCount, so ids 0 to rowcount-1 are each visited once. It collects custflds
                // rows where ExtraFieldType is 2 with DisplayStyle 0, or ExtraFieldType is 3, with
                // the field name mapped by GetF7FieldName plus 'YH'. For each it runs, for example
                // with MaxSize 5, "Update T Set FYH= 0 where FYH>0 and len(FYH)>5", so 123456
                // becomes 0 while 12345 and any value of 0 or less stay. Afterwards vtypes rows
                // with a negative VoucherType are deleted and any Roff longer than five characters
                // is set to '0.01'.
                strQuery = string.Format("declare @iRowCount int\r\n                                            declare @iLoop int=0\r\n                                            declare @Query varchar(max)\r\n                                            declare @Table table (id int identity(0,1), TableName varchar(100), FieldName varchar(100),MaxSize int)\r\n                                            insert into @Table (TableName , FieldName ,MaxSize )\r\n                                            Select TableName, dbo.GetF7FieldName(Name)+'YH'  FieldName, \r\n                                            Length MaxSize\r\n                                            from [dbo].[custflds] \r\n                                            where  ((cast( ExtraFieldType as int)=2 and cast(DisplayStyle as int)=0) or (cast( ExtraFieldType as int)=3))\r\n                                            order by  TableName\r\n                                            set @iRowCount=@@rowcount\r\n                                            while @iLoop<@iRowCount\r\n                                            begin\r\n                                                Select @Query='Update '+ TableName +' Set ' + FieldName +'= 0 where '+ FieldName +'>0 and  len('+ FieldName +')>'+ cast(MaxSize as varchar(5)) from @Table where id =@iLoop\r\n                                                print @Query\r\n                                                exec(@Query)\r\n                                                set @iLoop=@iLoop+1\r\n                                            end\r\n                                            delete from vtypes where VoucherType<0\r\n                                            update TblSalesScreenColumn set Roff= '0.01' where len(Roff)>5\r\n");
                command = this.m_F7db.GetSqlStringCommand(strQuery.ToString());
                command.CommandTimeout = 0;
                this.m_F7db.ExecuteNonQuery(command);
            }
            catch (Exception ex)
            {
                if (this.bWriteLog)
                {
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "UpdateJunkDataForRealValues", ex.ToString()));
                }
            }
        }

        /// <summary>
        /// Runs one T-SQL batch on m_F7db that zeroes custom and srate values above 2147483648.
        /// </summary>
        public void UpdateJunkDataForNumericValues()
        {
            try
            {
                DbCommand command = null;
                command = this.m_F7db.DbProviderFactory.CreateCommand();
                command.CommandType = CommandType.Text;
                string strQuery = "";
                // Unlike the previous method, the identity starts at 1 and the loop runs while
                // @iLoop <= @iRowCount, so ids 1 to rowcount are visited. The selection is wider:
                // ExtraFieldType 2 with DisplayStyle 0 or 2, or ExtraFieldType 3, 4, 17, 18 or 19.
                // Each field gets a CASE update that keeps its value unless it is above
                // 2147483648, when it becomes 0. The second loop runs @iLoop from 0 to 13, so it
                // touches the 14 columns Vals0 through Vals13 of srate.
                strQuery = string.Format("declare @TableName nVarchar(200)=''\r\n                                            declare @FieldName nVarchar(200)=''\r\n                                            declare @iLoop int=1\r\n                                            declare @iRowCount int=0\r\n                                            declare @Query nvarchar(max)=''\r\n                                            declare @Table table(Id int identity(1,1),TableName nVarchar(200), FieldName nVarchar(200))\r\n                                            insert into @Table(TableName , FieldName )\r\n                                            Select TableName,dbo.GetF7FieldName(Name)+'YH'  FieldName\r\n                                            from [dbo].[custflds] \r\n                                            where (cast( ExtraFieldType as int) =2 and  cast(DisplayStyle as int) in(0,2)) or (cast( ExtraFieldType as int) in(3,4,17,18,19) )\r\n                                            order by  TableName\r\n                                            set @iRowCount=@@ROWCOUNT\r\n                                            while @iLoop<=@iRowCount\r\n                                            begin\r\n\t                                            Select @TableName=TableName,@FieldName=FieldName from @Table where Id=@iLoop\r\n\t                                            set @Query='Update '+ @TableName +' set '+@FieldName+'=case when '+@FieldName+' >2147483648 then 0 else '+@FieldName+' end'\r\n\t                                            print @Query\r\n\t                                            exec(@Query)\r\n\t                                            set @iLoop=@iLoop+1\r\n                                            end\r\n                                           \r\n                                            set @iLoop =0\r\n                                            while @iLoop<=13\r\n                                            begin\r\n                                            set @Query='Update srate set Vals'+cast(@iLoop as varchar(3))+ ' = 0 where Vals'+cast(@iLoop as varchar(3))+ ' > 2147483648'\r\n                                            exec(@Query)\r\n                                            set @iLoop=@iLoop+1\r\n                                            end");
                command = this.m_F7db.GetSqlStringCommand(strQuery.ToString());
                command.CommandTimeout = 0;
                this.m_F7db.ExecuteNonQuery(command);
            }
            catch (Exception ex)
            {
                if (this.bWriteLog)
                {
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "UpdateJunkDataForRealValues", ex.ToString()));
                }
            }
        }

        /// <summary>
        /// Writes one column of the cCore_MasterDef row for a master type; CreateExtraFields uses
        /// it to set sExtraTableName.
        /// </summary>
        public void UpdateMasterDeff(int iMasterTypeId, string FieldName, string Value)
        {
            try
            {
                DbCommand command = null;
                command = this.m_F8db.DbProviderFactory.CreateCommand();
                command.CommandType = CommandType.Text;
                string strQuery = "";
                // FieldName becomes part of the SQL text as a column name, so it must be a real
                // column of cCore_MasterDef; only Value is passed as a parameter.
                strQuery = string.Format("Update cCore_MasterDef set {1}=@Value where iMasterTypeId={0}", iMasterTypeId, FieldName);
                command = this.m_F8db.GetSqlStringCommand(strQuery.ToString());
                // A null Value is written as an empty string.
                this.m_F8db.AddInParameter(command, "@Value", DbType.String, Value ?? "");
                command.CommandTimeout = 0;
                this.m_F8db.ExecuteNonQuery(command);
            }
            catch (Exception ex)
            {
                if (this.bWriteLog)
                {
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "UpdateMasterDeff", ex.ToString()));
                }
            }
        }

        /// <summary>
        /// Sets link fields in m_F7db to 0 where they point at a master row that no longer exists.
        /// strErrorMessage is never assigned here; failures are only logged.
        /// </summary>
        public void CorrectForeignKeyData(ref string strErrorMessage)
        {
            try
            {
                DbCommand command = null;
                // This selects link fields on tables whose names start with 'u'. Types 5 to 15
                // give the linked master as type minus 5, so type 7 gives sequence 2. Types 20 and
                // up give type minus 9, so type 22 gives sequence 13.
                string query = string.Format("Select TableName,dbo.GetF7FieldName(Name)  FieldName, \r\n            case when (cast( ExtraFieldType as int) >=5 and cast( ExtraFieldType as int)<=15 ) then  cast( ExtraFieldType as int)-5 else cast( ExtraFieldType as int)-9 end DataTypeId\r\n            from [dbo].[custflds] \r\n\t\t\twhere ((cast( ExtraFieldType as int) >=5 and cast( ExtraFieldType as int)<=15 ) or cast( ExtraFieldType as int)>=20 ) and substring(TableName,1,1)='u'\r\n            ");
                // The reader is fully read and closed before any update runs, so the updates below
                // never overlap the open result set.
                List<ExtraMasterField> list = new List<ExtraMasterField>();
                Database db = this.m_F7db;
                using (IDataReader reader = db.ExecuteReader(CommandType.Text, query))
                {
                    while (reader.Read())
                    {
                        // The 'YH' suffix is added in C# here, while the two UpdateJunkData
                        // methods add it inside SQL; either way the column updated is the mapped
                        // name plus 'YH'.
                        ExtraMasterField item = new ExtraMasterField
                        {
                            FieldName = reader["FieldName"].ToString() + "YH",
                            TableName = reader["TableName"].ToString(),
                            DataTypeId = Convert.ToInt32(reader["DataTypeId"])
                        };
                        list.Add(item);
                    }
                }
                query = "";
                if (list.Count > 0)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        query = "";
                        // For DataTypeId 2 the query becomes "Update T Set FYH=0 where FYH not in
                        // ( Select Masterid from X )", where X is what GetF7TableName(2, 0)
                        // returns. A value that is already 0 and has no matching master is set to
                        // 0 again.
                        query = string.Format("Update {0}  Set {1}=0 where {1} not in ( Select Masterid from {2} )", list[i].TableName, list[i].FieldName, GetF7TableName(list[i].DataTypeId, 0));
                        command = this.m_F7db.DbProviderFactory.CreateCommand();
                        command.CommandType = CommandType.Text;
                        command = this.m_F7db.GetSqlStringCommand(query.ToString());
                        command.CommandTimeout = 0;
                        // An exception on any table leaves the remaining tables and the astrg
                        // updates below unrun, since the single catch covers the whole method.
                        this.m_F7db.ExecuteNonQuery(command);
                    }
                }
                query = "";
                // Five fixed astrg columns are reset the same way: AssetACCode, SalesAccount2,
                // DeprePlCode and depreCode are checked against mr000, and Parent against mr009.
                query = string.Format("update astrg set AssetACCode=0 where AssetACCode NOT IN(sELECT MasterId FROM mr000 )\r\n\t\t\t                                    update astrg set Parent=0 where Parent NOT IN(sELECT MasterId FROM mr009 )\r\n                                                Update astrg set SalesAccount2=0 where SalesAccount2 not in(Select MasterId from mr000)\r\n                                                Update astrg set DeprePlCode=0 where DeprePlCode not in(Select MasterId from mr000)\r\n                                                Update astrg set depreCode=0 where depreCode not in(Select MasterId from mr000)");
                command = this.m_F7db.DbProviderFactory.CreateCommand();
                command.CommandType = CommandType.Text;
                command = this.m_F7db.GetSqlStringCommand(query.ToString());
                command.CommandTimeout = 0;
                this.m_F7db.ExecuteNonQuery(command);
            }
            catch (Exception ex)
            {
                if (this.bWriteLog)
                {
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "CorrectForeignKeyData", ex.ToString()));
                }
            }
        }

        /// <summary>
        /// Creates one extra field on master type iMasterTypeId for every custflds row of table
        /// strF7MasterName, in GroupName then Sequence order. If at least one row was read, it
        /// points the master's sExtraTableName at GetF7TableName(iMasterSequence, 1). Errors stop
        /// the loop at the failing field and put the full exception text in strErrorMessage.
        /// </summary>
        public void CreateExtraFields(string strF7MasterName, int iMasterSequence, int iMasterTypeId, ref string strErrorMessage)
        {
            try
            {
                if (this.bWriteLog)
                {
                    FConvert.LogFile("MigrationLog.txt", $"Method : {"CreateExtraFields"} Creation Extra Fields Starts at {DateTime.Now}");
                }
                string str = "";
                // For u0001, u0006 and u0009 the '$Image' row is left out of the query; for any
                // other table it stays and becomes a field like the rest.
                if (strF7MasterName == "u0001")
                {
                    str = " and Name <> '$Image' ";
                }
                else if (strF7MasterName == "u0006")
                {
                    str = " and Name <> '$Image' ";
                }
                else if (strF7MasterName == "u0009")
                {
                    str = " and Name <> '$Image' ";
                }
                // TabCaption falls back to 'Others' when the mapped GroupName is empty.
                // DisplayControlId is forced to 7 for the '$Image' row and 10 for the '%Notepad'
                // row, and every other row keeps its DisplayStyle. PreFormula is read as
                // DefaultValue.
                string query = string.Format("Select Name FieldCaption, dbo.GetF7FieldName(Name)  FieldName, ArabicName,\r\n                                                case when dbo.GetF7FieldName(GroupName)  ='' then 'Others' else \r\n\t\t\t\t\t\t\t\t\t            dbo.GetF7FieldName(GroupName) end  TabCaption, Sequence, cast( ExtraFieldType as int) DataTypeId,Length MaxSize,\r\n                                                case Name when '$Image' then 7 when '%Notepad' then 10 else  cast(DisplayStyle as int) end DisplayControlId, cast(InputStyle as int)InputStyle, PreFormula DefaultValue\r\n                                                from [dbo].[custflds] \r\n                                                where TableName='{0}' {1}\r\n                                                order by  GroupName,Sequence  ", strF7MasterName, str);
                List<ExtraField> list = new List<ExtraField>();
                Database db = this.m_F7db;
                using (IDataReader reader = db.ExecuteReader(CommandType.Text, query))
                {
                    while (reader.Read())
                    {
                        ExtraField item = new ExtraField
                        {
                            FieldName = reader["FieldName"].ToString() + "YH",
                            FieldCaption = reader["FieldCaption"].ToString(),
                            Alias = reader["ArabicName"].ToString(),
                            TabCaption = reader["TabCaption"].ToString(),
                            DataTypeId = Convert.ToInt32(reader["DataTypeId"]),
                            MaxSize = Convert.ToInt32(reader["MaxSize"]),
                            DisplayControlId = Convert.ToInt32(reader["DisplayControlId"]),
                            DefaultValue = reader["DefaultValue"].ToString(),
                            InputStyle = Convert.ToInt32(reader["InputStyle"])
                        };
                        list.Add(item);
                    }
                }
                MasterCustomization customization = new MasterCustomization();
                // Each row is rebuilt into a fresh ExtraField. DataTypeId, DisplayControlId,
                // DefaultValue and the Hidden, Mandatory, Multiline, ReadOnly, StdNarration and
                // Unique flags come from GetF8PropertiesFromF7. Caption, Alias, MaxSize and
                // TabCaption are copied from the row as read.
                for (int i = 0; i < list.Count; i++)
                {
                    ExtraField objExtraField = new ExtraField();
                    ExtraFieldProperties fProperties = new ExtraFieldProperties();
                    fProperties = this.GetF8PropertiesFromF7(list[i].DataTypeId, list[i].DisplayControlId, list[i].InputStyle, list[i].DefaultValue);
                    objExtraField.MasterTypeId = iMasterTypeId;
                    // The name passed to ValidateFieldName already carries the 'YH' suffix added
                    // while reading.
                    objExtraField.FieldName = this.ValidateFieldName(list[i].FieldName);
                    objExtraField.DataTypeId = (int)fProperties.MasterDataType;
                    objExtraField.DisplayControlId = fProperties.DisplayControlId;
                    objExtraField.DefaultValue = fProperties.DefaultValue;
                    objExtraField.FieldCaption = list[i].FieldCaption;
                    objExtraField.Alias = list[i].Alias;
                    objExtraField.MaxSize = list[i].MaxSize;
                    // Only a converted DataTypeId of 12 gets sName as display member and iMasterId
                    // as value member; every other type gets empty strings.
                    objExtraField.DisplayMember = (objExtraField.DataTypeId == 12) ? "sName" : "";
                    objExtraField.ValueMember = (objExtraField.DataTypeId == 12) ? "iMasterId" : "";
                    objExtraField.TableType = false;
                    objExtraField.TabCaption = list[i].TabCaption;
                    // The link master is looked up from the raw custflds type id, not from the
                    // converted DataTypeId set above.
                    objExtraField.LinkMasterId = this.GetF8MasterTypeIdByF7DataTypeId(list[i].DataTypeId);
                    objExtraField.ExternlTableName = "";
                    objExtraField.Hidden = fProperties.Hidden;
                    objExtraField.Mandatory = fProperties.Mandatory;
                    objExtraField.Multiline = fProperties.Multiline;
                    objExtraField.ReadOnly = fProperties.ReadOnly;
                    objExtraField.StdNarration = fProperties.StdNarration;
                    objExtraField.Unique = fProperties.Unique;

                    // strErrorMessage is passed by reference to every call in the loop, so a later
                    // field can overwrite a message left by an earlier one.
                    customization.CreateExtraField(objExtraField, ref strErrorMessage, m_iCompanyId);
                }
                if (list.Count > 0)
                {
                    // UpdateMasterDeff handles its own errors, so a failure here is only logged
                    // and does not reach strErrorMessage.
                    UpdateMasterDeff(iMasterTypeId, "sExtraTableName", this.GetF7TableName(iMasterSequence, 1));
                }
                if (this.bWriteLog)
                {
                    FConvert.LogFile("MigrationLog.txt", $"Method : {"CreateExtraFields"} Creation Extra Fields Ends at {DateTime.Now}");
                }
            }
            catch (Exception ex)
            {
                if (this.bWriteLog)
                {
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "CreateExtraFields", ex.ToString()));
                }
                strErrorMessage = ex.ToString();
            }
        }

        /// <summary>
        /// Copies stored files in two fixed cases, then for each master. The u0001 column ImageYH,
        /// keyed by ExtraId, goes into pImage and pImageName of muCore_Product. The astrg column
        /// JpgPath, keyed by MasterId, goes into pPhoto and pPhotoName of muFixA_FixedAsset.
        /// </summary>
        public void MigrateDocuments()
        {
            this.UpdoadDocuments("u0001", "ImageYH", "ExtraId", "muCore_Product", "pImageName", "pImage", "iMasterId");
            this.UpdoadDocuments("astrg", "JpgPath", "MasterId", "muFixA_FixedAsset", "pPhotoName", "pPhoto", "iMasterId");
            string strErrorMessage = string.Empty;
            // The array index doubles as the master sequence passed to GetF7TableName, so entries
            // must stay in sequence order. Empty names are skipped. The error text is collected
            // but not returned from this method.
            for (int i = 0; i < m_arrMasterNames.Length; i++)
            {
                if (m_arrMasterNames[i] != string.Empty)
                {
                    this.GetImageFields(this.GetF7TableName(i, 1), i, "muCore_" + m_arrMasterNames[i], ref strErrorMessage);
                }
            }
        }

        /// <summary>
        /// Finds the '$Image' and '%Notepad' fields of one table and copies their files into a
        /// per-tab table named strMasterName, an underscore and the tab caption.
        /// </summary>
        public void GetImageFields(string strF7MasterName, int iMasterSequence, string strMasterName, ref string strErrorMessage)
        {
            try
            {
                if (this.bWriteLog)
                {
                    FConvert.LogFile("MigrationLog.txt", $"Method : {"GetImageFields"} Creation Extra Fields Starts at {DateTime.Now}");
                }
                string str = "";
                // With '$Image' excluded for these three tables, only '%Notepad' rows can match
                // the query below.
                if (strF7MasterName == "u0001")
                {
                    str = " and Name <> '$Image' ";
                }
                else if (strF7MasterName == "u0006")
                {
                    str = " and Name <> '$Image' ";
                }
                else if (strF7MasterName == "u0009")
                {
                    str = " and Name <> '$Image' ";
                }
                // The CASE gives 7 for '$Image', 10 for '%Notepad' and 0 otherwise, so "in(7,10)"
                // keeps only those two names. Here TabCaption tests the raw GroupName for ''
                // before mapping, so a group named 'Others' or empty yields a table such as
                // muCore_Item_Others when strMasterName is muCore_Item.
                string query = string.Format("Select dbo.GetF7FieldName(Name)  FieldName, \r\n            case when GroupName ='' then 'Others' else dbo.GetF7FieldName(GroupName) end TabCaption\r\n            from [dbo].[custflds] \r\n            where TableName='{0}' {1} and case Name when '$Image' then 7 when '%Notepad' then 10 else  0 end in(7,10)\r\n            order by  GroupName,Sequence  ", strF7MasterName, str);
                List<ExtraField> list = new List<ExtraField>();
                Database db = this.m_F7db;
                using (IDataReader reader = db.ExecuteReader(CommandType.Text, query))
                {
                    while (reader.Read())
                    {
                        // For a field mapped to F, the source column is FYH keyed by ExtraId, and
                        // the target gets the bytes in FYH and the file name in FYHName keyed by
                        // iMasterId. The call runs while this reader is still open, and errors
                        // inside it are logged there rather than reaching strErrorMessage.
                        this.UpdoadDocuments(strF7MasterName, reader["FieldName"].ToString() + "YH", "ExtraId", strMasterName + "_" + reader["TabCaption"].ToString(), reader["FieldName"].ToString() + "YHName", reader["FieldName"].ToString() + "YH", "iMasterId");
                    }
                }
                if (this.bWriteLog)
                {
                    FConvert.LogFile("MigrationLog.txt", $"Method : {"GetImageFields"} Creation Extra Fields Ends at {DateTime.Now}");
                }
            }
            catch (Exception ex)
            {
                if (this.bWriteLog)
                {
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "GetImageFields", ex.ToString()));
                }
                strErrorMessage = ex.ToString();
            }
        }


        /// <summary>
        /// Copies each file named in a column of an m_F7db table into a row of an m_F8db table,
        /// upserting by key. Nothing happens when the source column does not exist.
        /// </summary>
        public void UpdoadDocuments(string sFromTableName, string sFromFieldName, string sFromPrimaryField, string sToTableName, string sToPhotoNameField, string sToPhotoField, string sToPrimaryField)
        {
            try
            {
                string sQuery = "";
                DbCommand dbCmd = null;
                // The batch returns 1 or 0 depending on whether a column with that name exists on
                // an object with that name. The result is converted to bool so a missing column
                // skips the whole copy silently.
                dbCmd = this.m_F7db.GetSqlStringCommand(string.Format(@"if exists(
                                                                Select * from sys.columns c
                                                                inner join sys.objects o on c.object_id = o.object_id
                                                                where o.name='{0}' and c.name= '{1}')
                                                                begin
                                                                    Select 1 
                                                                end
                                                                else
                                                                begin
                                                                    Select 0 
                                                                end
                                                                ", sFromTableName, sFromFieldName
                    ));
                dbCmd.CommandTimeout = 0;
                bool bColumn = Convert.ToBoolean(this.m_F7db.ExecuteScalar(dbCmd));
                if (bColumn)
                {
                    List<IdNamePair> data = new List<IdNamePair>();
                    sQuery = "";
                    // Rows whose column is NULL or empty are excluded. The key must convert to
                    // Int32, and the path is kept as text exactly as stored.
                    dbCmd = this.m_F7db.GetSqlStringCommand(string.Format(@"Select {0} , {1} from {2} where isnull({1},'')<>''", sFromPrimaryField, sFromFieldName, sFromTableName));
                    dbCmd.CommandTimeout = 0;
                    using (IDataReader dr = this.m_F7db.ExecuteReader(dbCmd))
                    {
                        while (dr.Read())
                        {
                            IdNamePair inp = new IdNamePair();
                            inp.ID = Convert.ToInt32(dr[0]);
                            inp.Name = dr[1].ToString();
                            data.Add(inp);
                        }
                    }

                    // Each file is handled inside its own try, so a missing key, an unreadable
                    // file or a failed write is logged and the loop goes on with the next row.
                    for (int i = 0; i < data.Count; i++)
                    {
                        try
                        {
                            // The stored name is appended directly to m_sPath, so m_sPath needs
                            // its trailing separator; for example Images\ plus a.jpg gives
                            // Images\a.jpg. Rows whose file does not exist are skipped without a
                            // log entry.
                            if (File.Exists(this.m_sPath + data[i].Name))
                            {
                                FileStream oFileStream = System.IO.File.OpenRead(this.m_sPath + data[i].Name);
                                byte[] bResultImageBinary = new byte[oFileStream.Length];
                                oFileStream.Read(bResultImageBinary, 0, bResultImageBinary.Length);
                                oFileStream.Close();
                                // The key is formatted into the SQL text as an integer, while the
                                // bytes and the stored name go in as parameters. An existing row
                                // with that key has both columns overwritten; otherwise a new row
                                // is inserted with the key, bytes and name.
                                string sSql = string.Format(@"if exists(Select * from {0} where {1}={4})
                                            begin
                                                update {0} set {2}=@Image,{3}=@ImageName where {1}={4}
                                            end
                                            else
                                            begin
                                                Insert into  {0} ({1},{2},{3}) Values ({4},@Image,@ImageName) 
                                            end", sToTableName, sToPrimaryField, sToPhotoField, sToPhotoNameField, data[i].ID);
                                DbCommand sqlCmd = this.m_F8db.GetSqlStringCommand(sSql);
                                this.m_F8db.AddInParameter(sqlCmd, "@Image", DbType.Binary, bResultImageBinary);
                                this.m_F8db.AddInParameter(sqlCmd, "@ImageName", DbType.String, data[i].Name);
                                sqlCmd.CommandTimeout = 0;
                                this.m_F8db.ExecuteNonQuery(sqlCmd);
                            }
                        }
                        catch (Exception ex)
                        {
                            if (this.bWriteLog)
                            {
                                FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "UpdoadDocuments", ex.ToString()));
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                if (this.bWriteLog)
                {
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "UpdoadDocuments", ex.ToString()));
                }
            }
        }
    }
}
