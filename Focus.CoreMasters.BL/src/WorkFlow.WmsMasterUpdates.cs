/*
 * Adds WMS fields to the Item, Bin and Carton masters, changes some existing master field
 * settings, and creates the cycle-count, cartonization and packing tables and views for one
 * financial year. The field methods share one pattern. They create or look up a tab, find the
 * extra table behind it, then call MasterCustomization.SaveExtraField once per field. After a save
 * they read TableId and TableName back from the AddField object, so later fields go into the same
 * table. Errors come back through a ref string, and the field methods return false at the first
 * save that leaves text in it. Methods that run raw SQL share the class field m_db, which is
 * created on first use from the company id passed in.
 */
using System;
using System.Collections.Generic;
using Focus.RD.DataStructs;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.SqlClient;
using Focus.Masters.DataStructs;
using Focus.Masters.BL;
using Focus.Common.DataStructs;
using System.Data.Common;
using Focus.DatabaseFactory;


namespace Focus.CoreMasters.BL
{
    public partial class WorkFlow : IWorkFlow
    {


        /// <summary>
        /// Creates a Tariff tab on the Item master and adds two fields to a table under it: a
        /// Tariff Code combo filtered by the item's storer, and an Affected Date. Returns false if
        /// SaveTab reports the tab already exists or if a field save leaves text in strErrorMsg.
        /// The Length checks read strErrorMsg directly, so it must not be null when they run.
        /// </summary>
        public bool UpdateMasterWithTariffGrid(ref string strErrorMsg, int iCompanyId)
        {
            int MasterTypeID = (int)Masters.Masters._Masters.Item;
            int iTableID = 0;
            MasterCustomization objMasterCustomization = new MasterCustomization();
            // SaveTab fills iTableID by ref with the tab's id, and both fields below use it as
            // their TabId.
            objMasterCustomization.SaveTab(0, MasterTypeID, "Tariff", "Tariff", ref iTableID, 0, "", "", "", ref strErrorMsg, iCompanyId, false, false);
            // Only this exact message is tested here. Any other text SaveTab leaves in strErrorMsg
            // is next examined by the Length check after the first field save.
            if (strErrorMsg == "Tab already exist") return false;

            // TableId starts at 0 for this first field, and after the save the method reads
            // objAddField.TableId back for the second field. MandatoryFields lists iStorerId next
            // to the value and display columns because it is the column the filter below compares
            // against.
            Masters.DataStructs.AddField objAddField = new Masters.DataStructs.AddField()
            {
                FieldsDetails = new Masters.DataStructs.Fields
                {
                    DataTypeId = (int)Masters.Masters._DataType.Combo,
                    FieldCaption = "Tariff Code",
                    FieldName = "iTariffCode",
                    FieldOrder = 2,
                    DisplayControlId = 4,
                    IncludeGroups = (byte)Masters.DataStructs.FieldGroupType.All,
                    LinkMaster = "vmWms_StorerTariff",
                    LinkValueField = "iId",
                    LinkDisplayField = "sCode",
                    IsDefault = true,
                    MandatoryFields = "iId,sCode,iStorerId",
                    FilterCriteria = new Masters.DataStructs.FilterCriteria[]
                    {
                        new Masters.DataStructs.FilterCriteria()
                        {
                            // The filter compares the iStorerId column of vmWms_StorerTariff with
                            // the item's own iStorer field, which GetFieldId locates by name on
                            // the Item master.
                            FilterOnColumnValue =(int)Masters.DataStructs. _FilterOnColumnValue.TableColumn,
                            FilterOnColumn = "iStorerId",
                            OperatorID = 0,
                            CompareWith =(byte)Masters.DataStructs._CompareWith.ParentMasterField ,
                            FilterFieldID = objMasterCustomization.GetFieldId( "iStorer",(int)Masters.Masters._Masters.Item,ref strErrorMsg,iCompanyId),
                            LinkField="iMasterId"
                        }
                    }
                },
                MasterTypeId = MasterTypeID,
                TabCaption = "Tariff",
                TabId = iTableID,
                TableId = 0,
                TableType = true,
                ViewId = (int)Masters.Masters._Views.ItemMasterUnitsView
            };
            // SaveExtraField gets the AddField instance itself, and the lines below read the table
            // id from that instance, not from a return value.
            objMasterCustomization.SaveExtraField(objAddField, ref strErrorMsg, iCompanyId, false);
            if (strErrorMsg.Length > 0) return false;
            // Read before objAddField is replaced, because the next instance is built fresh and
            // would otherwise carry no table id.
            int iExTabId = objAddField.TableId;


            // Uses the same tab and view as the combo, with TableId set to the table from the
            // first save, so Affected Date becomes a second column of that table.
            objAddField = new Masters.DataStructs.AddField()
            {

                FieldsDetails = new Masters.DataStructs.Fields
                {
                    DataTypeId = (int)Masters.Masters._DataType.Date,
                    FieldCaption = "Affected Date",
                    FieldName = "iAffectedDate",
                    FieldOrder = 2,
                    DisplayControlId = (int)Masters.Masters._DisplayControl.Calender,
                    IsDefault = true
                },
                MasterTypeId = MasterTypeID,
                TabCaption = "Tariff",
                TabId = iTableID,
                TableId = iExTabId,
                TableType = true,
                ViewId = (int)Masters.Masters._Views.ItemMasterUnitsView
            };
            objMasterCustomization.SaveExtraField(objAddField, ref strErrorMsg, iCompanyId, false);
            if (strErrorMsg.Length > 0) return false;


            // Reached only when both field saves left strErrorMsg empty.
            return true;
        }

        /// <summary>
        /// Creates a Dimension tab on the Bin master and fills one extra table with decimal size,
        /// weight and capacity fields plus two checkbox flags. Returns false when the tab already
        /// exists or when any save leaves text in strErrorMsg. Nothing here reverses the fields
        /// saved before that point.
        /// </summary>
        public bool UpdateBinMasterWithDimensionTab(ref string strErrorMsg, int iCompanyId)
        {
            int MasterTypeID = (int)Masters.Masters._Masters.Bin;
            int iTableID = 0;
            MasterCustomization objMasterCustomization = new MasterCustomization();
            // iTableID receives the new tab's id by ref, and every field below is attached to it.
            objMasterCustomization.SaveTab(0, MasterTypeID, "Dimension", "Dimension", ref iTableID, 0, "", "", "", ref strErrorMsg, iCompanyId, false, false);
            // Only the exact 'Tab already exist' message returns here, so a repeat call that gets
            // this message stops before adding any field.
            if (strErrorMsg == "Tab already exist") return false;

            // Both start empty. The first save produces the table id and name, and every later
            // field reuses them.
            int iExTableID = 0;
            string sTableName = "";
            Masters.DataStructs.AddField objAddField = new Masters.DataStructs.AddField()
            {
                FieldsDetails = new Masters.DataStructs.Fields
                {
                    DataTypeId = (int)Masters.Masters._DataType.Decimal,
                    FieldCaption = "Length",
                    FieldName = "fLength",
                    FieldOrder = 1,
                    DisplayControlId = (int)Masters.Masters._DisplayControl.TextBox,
                    IsDefault = true
                },
                MasterTypeId = MasterTypeID,
                TabId = iTableID,
                TableId = iExTableID,
                ViewId = (int)Masters.Masters._Views.BinMasterParentDetails,
                TableName = sTableName
            };
            // Length is saved on its own because this save fills objAddField.TableId and
            // TableName, which the loop and the checkboxes need.
            objMasterCustomization.SaveExtraField(objAddField, ref strErrorMsg, iCompanyId, false);
            if (strErrorMsg.Length > 0) return false;
            // Copies the table id and name from the first save so that each later field is added
            // to that same table.
            iExTableID = objAddField.TableId; ; sTableName = objAddField.TableName;

            // Name holds the field name and Tag the caption. The loop turns each of the nine pairs
            // into one decimal text-box field, so it makes nine saves.
            List<IdNamePair> fieldsList = new List<IdNamePair>();
            fieldsList.Add(new IdNamePair { Name = "fWidth", Tag = "Width" });
            fieldsList.Add(new IdNamePair { Name = "fHeight", Tag = "Height" });
            fieldsList.Add(new IdNamePair { Name = "fCurrentLength", Tag = "Current Length" });
            fieldsList.Add(new IdNamePair { Name = "fCurrentWidth", Tag = "Current Width" });
            fieldsList.Add(new IdNamePair { Name = "fCurrentHeight", Tag = "Current Height" });
            fieldsList.Add(new IdNamePair { Name = "fWeight", Tag = "Weight" });
            fieldsList.Add(new IdNamePair { Name = "fOccupiedWeight", Tag = "Occupied Weight" });
            fieldsList.Add(new IdNamePair { Name = "fMinimumCapacity", Tag = "Minimum Capacity" });
            fieldsList.Add(new IdNamePair { Name = "fOccupiedCapacity", Tag = "Occupied Capacity" });


            // FieldOrder comes from the loop index, so the entries get orders 0 to 8 in list
            // order. For example, fWidth is 0, fHeight is 1 and fOccupiedCapacity is 8.
            for (int fieldCount = 0; fieldCount < fieldsList.Count; fieldCount++)
            {
                objAddField = new Masters.DataStructs.AddField()
                {
                    FieldsDetails = new Masters.DataStructs.Fields
                    {
                        DataTypeId = (int)Masters.Masters._DataType.Decimal,
                        FieldCaption = Convert.ToString(fieldsList[fieldCount].Tag),
                        FieldName = fieldsList[fieldCount].Name,
                        FieldOrder = fieldCount,
                        DisplayControlId = (int)Masters.Masters._DisplayControl.TextBox,
                        IsDefault = true
                    },
                    MasterTypeId = MasterTypeID,
                    TabId = iTableID,
                    TableId = iExTableID,
                    ViewId = (int)Masters.Masters._Views.BinMasterParentDetails,
                    TableName = sTableName
                };
                // The first save that fails ends the method. Fields from earlier iterations stay
                // in place.
                objMasterCustomization.SaveExtraField(objAddField, ref strErrorMsg, iCompanyId, false);
                if (strErrorMsg.Length > 0) return false;
            }

            // The two checkboxes use fixed orders 11 and 12, after the range the loop assigns.
            objAddField = new Masters.DataStructs.AddField()
            {
                FieldsDetails = new Masters.DataStructs.Fields
                {
                    DataTypeId = (int)Masters.Masters._DataType.Bit,
                    FieldCaption = "Consider Size",
                    FieldName = "bConsiderSize",
                    FieldOrder = 11,
                    DisplayControlId = (int)Masters.Masters._DisplayControl.CheckBox,
                    IsDefault = true
                },
                MasterTypeId = MasterTypeID,
                TabId = iTableID,
                TableId = iExTableID,
                ViewId = (int)Masters.Masters._Views.BinMasterParentDetails,
                TableName = sTableName
            };
            objMasterCustomization.SaveExtraField(objAddField, ref strErrorMsg, iCompanyId, false);
            if (strErrorMsg.Length > 0) return false;

            objAddField = new Masters.DataStructs.AddField()
            {
                FieldsDetails = new Masters.DataStructs.Fields
                {
                    DataTypeId = (int)Masters.Masters._DataType.Bit,
                    FieldCaption = "Consider Weight",
                    FieldName = "bConsiderWeight",
                    FieldOrder = 12,
                    DisplayControlId = (int)Masters.Masters._DisplayControl.CheckBox,
                    IsDefault = true
                },
                MasterTypeId = MasterTypeID,
                TabId = iTableID,
                TableId = iExTableID,
                ViewId = (int)Masters.Masters._Views.BinMasterParentDetails,
                TableName = sTableName
            };
            objMasterCustomization.SaveExtraField(objAddField, ref strErrorMsg, iCompanyId, false);
            if (strErrorMsg.Length > 0) return false;

            return true;
        }
        /// <summary>
        /// Prepares the Bin master for WMS in three steps. It sets the size and default of two
        /// capacity fields, adds a Rack link field to the extra table of the General tab, and adds
        /// that field to a unique constraint. Only the SaveExtraField result is checked. A database
        /// exception from any SQL step is not caught here and reaches the caller.
        /// </summary>
        public bool UpdateBinMasterOnEnableWMS(ref string strErrorMsg, int iCompanyId)
        {
            DbCommand dbCmd = null;
            // m_db is a class field shared by these methods and is created only when null. A
            // database object set up earlier for one company id is therefore reused even when a
            // later call passes another.
            if (m_db == null) m_db = DatabaseWrapper.GetDatabase(iCompanyId);

            string sSql = string.Empty;
            int MasterTypeID = (int)Masters.Masters._Masters.Bin;

            // ExecuteScalar returns null when no tab matches, and Convert.ToInt32(null) is 0. A
            // missing tp_General tab therefore yields tab id 0 rather than an error.
            sSql = string.Format(@"select top 1 iTabId from cCore_MasterTabs where sTabName='tp_General' and  iMasterId =" + MasterTypeID);
            dbCmd = m_db.GetSqlStringCommand(sSql);
            int mTabId = Convert.ToInt32(m_db.ExecuteScalar(dbCmd));
            int iExTableID = 0;
            string sTableName = "";
            // Picks the tab's non-default, non-main table with bTableType 0. If no row comes back,
            // the id stays 0 and the name empty, and those values go to SaveExtraField unchanged.
            sSql = string.Format(@"select iTableId,sTableName from cCore_MasterTables where bTableType = 0 and bDefault = 0 and bMainTable = 0 and iTabId =" + mTabId);
            dbCmd = m_db.GetSqlStringCommand(sSql);
            IDataReader dr = m_db.ExecuteReader(dbCmd);
            // When several tables match, the last row read wins.
            while(dr.Read())
            {
                iExTableID =Convert.ToInt32(dr[0]);
                sTableName = Convert.ToString(dr[1]);                
            }
            dr.Close();

            // The batch does two things. The UPDATE sets iMaxSize and sDefaultValue on the
            // fCurrentCapacity and iCapacity fields, and the SELECT returns the type id of the
            // master named Rack. ExecuteScalar yields the SELECT's value because the UPDATE
            // produces no result set. With no Rack master the value is null and converts to 0.
            sSql = string.Format(@"
            update cCore_MasterFields set iMaxSize =6,sDefaultValue ='0.000000' where iFieldId in(select iFieldId from vmuCore_MasterFields where iMasterId=12 and sFieldName in ('fCurrentCapacity','iCapacity'))
            select iMasterTypeId from cCore_MasterDef where sMasterName='Rack'");
            dbCmd = m_db.GetSqlStringCommand(sSql);
            int iLinkMasterRack = Convert.ToInt32(m_db.ExecuteScalar(dbCmd));


            MasterCustomization objMasterCustomization = new MasterCustomization();
            Masters.DataStructs.AddField objAddField = new Masters.DataStructs.AddField();
            // A MasterString field linked by master id to the Rack master found above. It stores
            // iMasterId and shows sName from that master.
            objAddField.FieldsDetails = new Masters.DataStructs.Fields
            {
                DataTypeId = (int)Masters.Masters._DataType.MasterString,
                FieldCaption = "Rack",
                FieldName = "iRack",
                FieldOrder = 14,
                DisplayControlId = 4,
                IncludeGroups = (byte)Masters.DataStructs.FieldGroupType.None,
                LinkMasterId = iLinkMasterRack,
                IsDefault =true,
                LinkValueField="iMasterId",
                LinkDisplayField="sName",
                MandatoryFields = "iMasterId,sName"
            };
            // Places the field on the General tab and in the existing extra table found above, so
            // it joins that table's columns.
            objAddField.MasterTypeId =MasterTypeID;
            objAddField.TabId =mTabId;
            objAddField.TableId = iExTableID;
            objAddField.ViewId = (int)Masters.Masters._Views.BinMasterParentDetails;
            objAddField.TableName = sTableName;
            objMasterCustomization.SaveExtraField(objAddField, ref strErrorMsg, iCompanyId, false);
            // Returning here also skips the constraint step below, which depends on the iRack
            // field existing.
            if (strErrorMsg.Length > 0) return false;
            // Adds iRack to the 'Rack Column Const' constraint only when that constraint has
            // exactly two fields and iRack exists. Example: with two fields listed, iRack is
            // inserted and the count becomes 3, so a second run inserts nothing. If iRack was
            // never created, isnull turns the null id into 0 and the insert is skipped. If the
            // constraint is missing, @ConsIO is null, the count is 0 and nothing is inserted.
            sSql = string.Format(@"declare @ConsIO int
                                            declare @Count int
                                            declare @iFieldId int
                                            select @ConsIO=iConstraintId from cCore_UniqueConstraints 
                                            where sConstraintName='Rack Column Const' and iMasterTypeId=12
                                            select @Count=count(*) from cCore_ConstraintsFields  where iConstraintId =@ConsIO
                                            select @iFieldId=iFieldId from vmuCore_MasterFields where iMasterId=12 and sFieldName ='iRack'

                                            if @Count=2 and isnull(@iFieldId,0)>0
                                            begin
	                                            insert into cCore_ConstraintsFields values(@ConsIO,@iFieldId)
                                            end");
            dbCmd = m_db.GetSqlStringCommand(sSql);
            m_db.ExecuteNonQuery(dbCmd);
            // Returns true however many rows the last batch changed.
            return true;
        }
        /// <summary>
        /// Hides the Item master's iBin field, then adds four decimal pallet fields and a Pallet
        /// Unit link to the extra table of the Units tab. Returns false at the first save that
        /// leaves text in strErrorMsg. By then the hiding update has already run, and nothing here
        /// reverses it.
        /// </summary>
        public bool UpdateItemMasterOnEnableWMS(ref string strErrorMsg, int iCompanyId)
        {
            DbCommand dbCmd = null;
            if (m_db == null) m_db = DatabaseWrapper.GetDatabase(iCompanyId);

            string sSql = string.Empty;
            int MasterTypeID = (int)Masters.Masters._Masters.Item;


            // The first statement hides the field in cCore_MasterFields, and the second hides
            // every view entry that points at it in cCore_MasterViewFields. Only the second
            // statement takes MasterTypeID through the {0} placeholder; the first has its master
            // id written into the text.
            sSql = string.Format(@"update cCore_MasterFields set bHidden =1 where iFieldId in (select iFieldId from vmuCore_MasterFields where sFieldName='iBin' and iMasterId=2)
            update cCore_MasterViewFields set bHidden =1 where iFieldViewId in (select iFieldViewId from cCore_MasterViewFields where iFieldId in (select iFieldId from vmuCore_MasterFields where sFieldName='iBin' and iMasterId={0}))", MasterTypeID);
            dbCmd = m_db.GetSqlStringCommand(sSql);
            m_db.ExecuteNonQuery(dbCmd);




            // Works like the Bin lookup but for the Units tab. A missing tab gives id 0, and a
            // missing table leaves id 0 and an empty name.
            sSql = string.Format(@"select top 1 iTabId from cCore_MasterTabs where sTabName='Units' and  iMasterId =" + MasterTypeID);
            dbCmd = m_db.GetSqlStringCommand(sSql);
            int mTabId = Convert.ToInt32(m_db.ExecuteScalar(dbCmd));
            int iExTableID = 0;
            string sTableName = "";
            sSql = string.Format(@"select iTableId,sTableName from cCore_MasterTables where bTableType = 0 and bDefault = 0 and bMainTable = 0 and iTabId =" + mTabId);
            dbCmd = m_db.GetSqlStringCommand(sSql);
            IDataReader dr = m_db.ExecuteReader(dbCmd);
            while (dr.Read())
            {
                iExTableID = Convert.ToInt32(dr[0]);
                sTableName = Convert.ToString(dr[1]);
            }
            dr.Close();
            // The five fields below share the same tab, table and view, and only the field details
            // change. Their orders run 10 to 14 in the order they are saved.
            MasterCustomization objMasterCustomization = new MasterCustomization();
            Masters.DataStructs.AddField objAddField = new Masters.DataStructs.AddField();
            objAddField.FieldsDetails = new Masters.DataStructs.Fields
            {
                DataTypeId = (int)Masters.Masters._DataType.Decimal,
                FieldCaption = "Pallet Length",
                FieldName = "fPalletLength",
                FieldOrder = 10,
                DisplayControlId = (int)Masters.Masters._DisplayControl.TextBox,
                IsDefault =true
            };
            objAddField.MasterTypeId =MasterTypeID;
            objAddField.TabId =mTabId;
            objAddField.TableId = iExTableID;
            objAddField.ViewId = (int)Masters.Masters._Views.ItemMasterUnitsView;
            objAddField.TableName = sTableName;
            objMasterCustomization.SaveExtraField(objAddField, ref strErrorMsg, iCompanyId, false);
            if (strErrorMsg.Length > 0) return false;

            objAddField = new Masters.DataStructs.AddField();
            objAddField.FieldsDetails = new Masters.DataStructs.Fields
            {
                DataTypeId = (int)Masters.Masters._DataType.Decimal,
                FieldCaption = "Pallet Width",
                FieldName = "fPalletWidth",
                FieldOrder = 11,
                DisplayControlId = (int)Masters.Masters._DisplayControl.TextBox,
                IsDefault = true
            };
            objAddField.MasterTypeId =MasterTypeID;
            objAddField.TabId =mTabId;
            objAddField.TableId = iExTableID;
            objAddField.ViewId = (int)Masters.Masters._Views.ItemMasterUnitsView;
            objAddField.TableName = sTableName;
            objMasterCustomization.SaveExtraField(objAddField, ref strErrorMsg, iCompanyId, false);
            if (strErrorMsg.Length > 0) return false;

            objAddField = new Masters.DataStructs.AddField();
            objAddField.FieldsDetails = new Masters.DataStructs.Fields
            {
                DataTypeId = (int)Masters.Masters._DataType.Decimal,
                FieldCaption = "Pallet Height",
                FieldName = "fPalletHeight",
                FieldOrder = 12,
                DisplayControlId = (int)Masters.Masters._DisplayControl.TextBox,
                
                IsDefault = true
            };
            objAddField.MasterTypeId =MasterTypeID;
            objAddField.TabId =mTabId;
            objAddField.TableId = iExTableID;
            objAddField.ViewId = (int)Masters.Masters._Views.ItemMasterUnitsView;
            objAddField.TableName = sTableName;
            objMasterCustomization.SaveExtraField(objAddField, ref strErrorMsg, iCompanyId, false);
            if (strErrorMsg.Length > 0) return false;

            objAddField = new Masters.DataStructs.AddField();
            objAddField.FieldsDetails = new Masters.DataStructs.Fields
            {
                DataTypeId = (int)Masters.Masters._DataType.Decimal,
                FieldCaption = "Pallet Qty",
                FieldName = "fPalletQty",
                FieldOrder = 13,
                DisplayControlId = (int)Masters.Masters._DisplayControl.TextBox,
                IsDefault = true
            };
            objAddField.MasterTypeId =MasterTypeID;
            objAddField.TabId =mTabId;
            objAddField.TableId = iExTableID;
            objAddField.ViewId = (int)Masters.Masters._Views.ItemMasterUnitsView;
            objAddField.TableName = sTableName;
            objMasterCustomization.SaveExtraField(objAddField, ref strErrorMsg, iCompanyId, false);
            if (strErrorMsg.Length > 0) return false;

            // Unlike the decimal fields, this one links to the Units master, storing iMasterId and
            // showing sName.
            objAddField = new Masters.DataStructs.AddField();
            objAddField.FieldsDetails = new Masters.DataStructs.Fields
            {
                DataTypeId = (int)Masters.Masters._DataType.MasterString,
                FieldCaption = "Pallet Unit",
                FieldName = "iPalletUnit",
                FieldOrder = 14,
                DisplayControlId = 4,
                IncludeGroups = (byte)Masters.DataStructs.FieldGroupType.None,
                LinkMasterId = (int)Masters.Masters._Masters.Units,
                IsDefault =true,
                LinkValueField="iMasterId",
                LinkDisplayField="sName",
                MandatoryFields = "iMasterId,sName"
            };
            objAddField.MasterTypeId =MasterTypeID;
            objAddField.TabId =mTabId;
            objAddField.TableId = iExTableID;
            objAddField.ViewId = (int)Masters.Masters._Views.ItemMasterUnitsView;
            objAddField.TableName = sTableName;
            objMasterCustomization.SaveExtraField(objAddField, ref strErrorMsg, iCompanyId, false);
            if (strErrorMsg.Length > 0) return false;
            return true;
        }
        /// <summary>
        /// Adds a decimal CBM field to the extra table of the General tab on the master named
        /// Carton. That master's type id is read from cCore_MasterDef at run time, not taken from
        /// the Masters enum. If no master has that name, the id converts to 0 and the later lookups
        /// run with 0.
        /// </summary>
        public bool UpdateCartonMasterOnEnableWMS(ref string strErrorMsg, int iCompanyId)
        {
            DbCommand dbCmd = null;
            if (m_db == null) m_db = DatabaseWrapper.GetDatabase(iCompanyId);

            string sSql = string.Empty;
            sSql = string.Format(@"select iMasterTypeId from cCore_MasterDef where sMasterName = 'Carton'");
            dbCmd = m_db.GetSqlStringCommand(sSql);
            int MasterTypeID = Convert.ToInt32(m_db.ExecuteScalar(dbCmd));


            // Looks up the tab and table the same way as UpdateBinMasterOnEnableWMS, with the same
            // 0 and empty-name results when nothing matches.
            sSql = string.Format(@"select top 1 iTabId from cCore_MasterTabs where sTabName='tp_General' and  iMasterId =" + MasterTypeID);
            dbCmd = m_db.GetSqlStringCommand(sSql);
            int mTabId = Convert.ToInt32(m_db.ExecuteScalar(dbCmd));
            int iExTableID = 0;
            string sTableName = "";
            sSql = string.Format(@"select iTableId,sTableName from cCore_MasterTables where bTableType = 0 and bDefault = 0 and bMainTable = 0 and iTabId =" + mTabId);
            dbCmd = m_db.GetSqlStringCommand(sSql);
            IDataReader dr = m_db.ExecuteReader(dbCmd);
            while (dr.Read())
            {
                iExTableID = Convert.ToInt32(dr[0]);
                sTableName = Convert.ToString(dr[1]);
            }
            dr.Close();
            MasterCustomization objMasterCustomization = new MasterCustomization();
            Masters.DataStructs.AddField objAddField = new Masters.DataStructs.AddField();
            objAddField.FieldsDetails = new Masters.DataStructs.Fields
            {
                DataTypeId = (int)Masters.Masters._DataType.Decimal,
                FieldCaption = "CBM",
                FieldName = "fCBM",
                FieldOrder = 10,
                DisplayControlId = (int)Masters.Masters._DisplayControl.TextBox,
                IsDefault = true
            };
            objAddField.MasterTypeId =MasterTypeID;
            objAddField.TabId =mTabId;
            objAddField.TableId = iExTableID;
            objAddField.ViewId = (int)Masters.Masters._Views.ItemMasterUnitsView;
            objAddField.TableName = sTableName;
            objMasterCustomization.SaveExtraField(objAddField, ref strErrorMsg, iCompanyId, false);
            if (strErrorMsg.Length > 0) return false;
            return true;
        }

        /// <summary>
        /// Runs the same steps as UpdateItemMasterOnEnableWMS. It hides the Item master's iBin
        /// field and adds pallet length, width, height, quantity and unit fields to the extra table
        /// of the Units tab. Changing either method without the other makes their results differ.
        /// </summary>
        public bool SavingDefaultMappingForWorkflow(ref string strErrorMsg, int iCompanyId)
        {
            DbCommand dbCmd = null;
            if (m_db == null) m_db = DatabaseWrapper.GetDatabase(iCompanyId);

            string sSql = string.Empty;
            int MasterTypeID = (int)Masters.Masters._Masters.Item;


            // Hides iBin in the field table and in every view that shows it. Only the second
            // statement takes MasterTypeID through {0}.
            sSql = string.Format(@"update cCore_MasterFields set bHidden =1 where iFieldId in (select iFieldId from vmuCore_MasterFields where sFieldName='iBin' and iMasterId=2)
            update cCore_MasterViewFields set bHidden =1 where iFieldViewId in (select iFieldViewId from cCore_MasterViewFields where iFieldId in (select iFieldId from vmuCore_MasterFields where sFieldName='iBin' and iMasterId={0}))", MasterTypeID);
            dbCmd = m_db.GetSqlStringCommand(sSql);
            m_db.ExecuteNonQuery(dbCmd);




            // A missing Units tab gives id 0. With no matching table, the id stays 0 and the name
            // empty.
            sSql = string.Format(@"select top 1 iTabId from cCore_MasterTabs where sTabName='Units' and  iMasterId =" + MasterTypeID);
            dbCmd = m_db.GetSqlStringCommand(sSql);
            int mTabId = Convert.ToInt32(m_db.ExecuteScalar(dbCmd));
            int iExTableID = 0;
            string sTableName = "";
            sSql = string.Format(@"select iTableId,sTableName from cCore_MasterTables where bTableType = 0 and bDefault = 0 and bMainTable = 0 and iTabId =" + mTabId);
            dbCmd = m_db.GetSqlStringCommand(sSql);
            IDataReader dr = m_db.ExecuteReader(dbCmd);
            while (dr.Read())
            {
                iExTableID = Convert.ToInt32(dr[0]);
                sTableName = Convert.ToString(dr[1]);
            }
            dr.Close();
            // Five saves follow, each of which ends the method on error. Their orders run 10 to
            // 14.
            MasterCustomization objMasterCustomization = new MasterCustomization();
            Masters.DataStructs.AddField objAddField = new Masters.DataStructs.AddField();
            objAddField.FieldsDetails = new Masters.DataStructs.Fields
            {
                DataTypeId = (int)Masters.Masters._DataType.Decimal,
                FieldCaption = "Pallet Length",
                FieldName = "fPalletLength",
                FieldOrder = 10,
                DisplayControlId = (int)Masters.Masters._DisplayControl.TextBox,
                IsDefault =true
            };
            objAddField.MasterTypeId =MasterTypeID;
            objAddField.TabId =mTabId;
            objAddField.TableId = iExTableID;
            objAddField.ViewId = (int)Masters.Masters._Views.ItemMasterUnitsView;
            objAddField.TableName = sTableName;
            objMasterCustomization.SaveExtraField(objAddField, ref strErrorMsg, iCompanyId, false);
            if (strErrorMsg.Length > 0) return false;

            objAddField = new Masters.DataStructs.AddField();
            objAddField.FieldsDetails = new Masters.DataStructs.Fields
            {
                DataTypeId = (int)Masters.Masters._DataType.Decimal,
                FieldCaption = "Pallet Width",
                FieldName = "fPalletWidth",
                FieldOrder = 11,
                DisplayControlId = (int)Masters.Masters._DisplayControl.TextBox,
                IsDefault = true
            };
            objAddField.MasterTypeId =MasterTypeID;
            objAddField.TabId =mTabId;
            objAddField.TableId = iExTableID;
            objAddField.ViewId = (int)Masters.Masters._Views.ItemMasterUnitsView;
            objAddField.TableName = sTableName;
            objMasterCustomization.SaveExtraField(objAddField, ref strErrorMsg, iCompanyId, false);
            if (strErrorMsg.Length > 0) return false;

            objAddField = new Masters.DataStructs.AddField();
            objAddField.FieldsDetails = new Masters.DataStructs.Fields
            {
                DataTypeId = (int)Masters.Masters._DataType.Decimal,
                FieldCaption = "Pallet Height",
                FieldName = "fPalletHeight",
                FieldOrder = 12,
                DisplayControlId = (int)Masters.Masters._DisplayControl.TextBox,
                
                IsDefault = true
            };
            objAddField.MasterTypeId =MasterTypeID;
            objAddField.TabId =mTabId;
            objAddField.TableId = iExTableID;
            objAddField.ViewId = (int)Masters.Masters._Views.ItemMasterUnitsView;
            objAddField.TableName = sTableName;
            objMasterCustomization.SaveExtraField(objAddField, ref strErrorMsg, iCompanyId, false);
            if (strErrorMsg.Length > 0) return false;

            objAddField = new Masters.DataStructs.AddField();
            objAddField.FieldsDetails = new Masters.DataStructs.Fields
            {
                DataTypeId = (int)Masters.Masters._DataType.Decimal,
                FieldCaption = "Pallet Qty",
                FieldName = "fPalletQty",
                FieldOrder = 13,
                DisplayControlId = (int)Masters.Masters._DisplayControl.TextBox,
                IsDefault = true
            };
            objAddField.MasterTypeId =MasterTypeID;
            objAddField.TabId =mTabId;
            objAddField.TableId = iExTableID;
            objAddField.ViewId = (int)Masters.Masters._Views.ItemMasterUnitsView;
            objAddField.TableName = sTableName;
            objMasterCustomization.SaveExtraField(objAddField, ref strErrorMsg, iCompanyId, false);
            if (strErrorMsg.Length > 0) return false;

            // The only linked field in this method; it points at the Units master.
            objAddField = new Masters.DataStructs.AddField();
            objAddField.FieldsDetails = new Masters.DataStructs.Fields
            {
                DataTypeId = (int)Masters.Masters._DataType.MasterString,
                FieldCaption = "Pallet Unit",
                FieldName = "iPalletUnit",
                FieldOrder = 14,
                DisplayControlId = 4,
                IncludeGroups = (byte)Masters.DataStructs.FieldGroupType.None,
                LinkMasterId = (int)Masters.Masters._Masters.Units,
                IsDefault =true,
                LinkValueField="iMasterId",
                LinkDisplayField="sName",
                MandatoryFields = "iMasterId,sName"
            };
            objAddField.MasterTypeId =MasterTypeID;
            objAddField.TabId =mTabId;
            objAddField.TableId = iExTableID;
            objAddField.ViewId = (int)Masters.Masters._Views.ItemMasterUnitsView;
            objAddField.TableName = sTableName;
            objMasterCustomization.SaveExtraField(objAddField, ref strErrorMsg, iCompanyId, false);
            if (strErrorMsg.Length > 0) return false;
            return true;
        }
        /// <summary>
        /// Creates the year-specific cycle-count, cartonization and voucher field setting tables,
        /// the shared packing-skid table and two views. Returns true when every command runs. Any
        /// exception is caught, its message is put in strError, and false is returned.
        /// </summary>
        public bool TableCreationonEnableWMS(int iCompanyId,ref string strError)
        {
            if (m_db == null) m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            DbCommand dbCmd = null;
            DbConnection sqlConn = null;
            // Every table, constraint and view name below ends with this id. For a year id of 5,
            // the request table is tWms_CycleCountRequest_5 and its skid key references
            // tCore_Skid_5, which must already exist for the batch to succeed.
            int iFinYearId = FConvert.GetYearId(iCompanyId);
            // The using disposes the connection after the try statement finishes, including when
            // it returns from inside. The commands themselves run through m_db's execute methods,
            // not on sqlConn.
            using (sqlConn = m_db.CreateConnection())
            try
            {
                sqlConn.Open();
                string strSql = string.Empty;
                // Creates the tables in dependency order: the request header first, then the bins
                // selection and detail tables whose keys reference it. Only tWMS_PackingSkid has
                // an existence check and no year suffix. The others are created unconditionally,
                // so a second call for the same year raises a database error that ends in strError
                // and false. No transaction wraps the batch, so any table it already created
                // stays.
                strSql = string.Format(@"create table tWms_CycleCountRequest_{0}
                        (
	                        iCCRHeaderId int identity(1,1) primary key,
	                        sDocumentNo nvarchar(15),
	                        iDate int,
	                        iInvTagId int,
	                        bFullWarehouse bit,
	                        iProductId int constraint fk_iProductId_tWms_CycleCountRequest_{0} foreign key  references mCore_Product(iMasterId),
	                        iSkidId int constraint fk_iSkidId_tWms_CycleCountRequest_{0} foreign key  references tCore_Skid_{0}(iId),
	                        iRackId int constraint fk_iRackId_tWms_CycleCountRequest_{0} foreign key  references mWms_Rack(iMasterId),
	                        iLevel int,
	                        bSaveFilter bit,
	                        iShortageTransId bigint,
	                        iExcessTransId bigint,
                            iConfirmationStatus tinyint,
                            iPriority int
                        );
                        create table tWms_CycleCountBinsSelection_{0}
                        (
	                        iCCRHeaderId int constraint fk_iCCRHeaderId_tWms_CycleCountBinsSelection_{0} foreign key  references tWms_CycleCountRequest_{0}(iCCRHeaderId),
	                        iBinId int constraint fk_iBinId_tWms_CycleCountBinsSelection_{0} foreign key  references mCore_Bins(iMasterId),
                            bFullBin bit
                        );
                        create table tWms_CycleCountRequestDetail_{0}
                        (
	                        iCCRDetailId int identity(1,1) primary key,
	                        iCCRHeaderId int constraint fk_iCCRDetailId_tWms_CycleCountRequestDetail_{0} foreign key  references tWms_CycleCountRequest_{0}(iCCRHeaderId),
	                        iProductId int constraint fk_iProductId_tWms_CycleCountRequestDetail_{0} foreign key  references mCore_Product(iMasterId),
	                        iSkidId int,
                            iBatchId bigint,
	                        iBinId int constraint fk_iBinId_tWms_CycleCountRequestDetail_{0} foreign key  references mCore_Bins(iMasterId),
	                        dActualQty	decimal(18,8),
                            dReservedQty decimal(18,9),
	                        dConfirmedQty decimal(18,8),
                            iUnit int constraint fk_iUnit_tWms_CycleCountRequestDetail_{0} foreign key  references mCore_Units(iMasterId),
                            iUser int constraint fk_iEmployeeId_tWms_CycleCountRequestDetail_{0} foreign key  references mPay_Employee(iMasterId),
	                        iStatus	Tinyint,--0 Pending ,1 Snoozed,2 Authorized, 3 Abandoned
                            bType bit
                        );
                        IF OBJECT_ID('tWMS_PackingSkid') IS NULL
                        CREATE TABLE tWMS_PackingSkid
                        (
	                        iId int  IDENTITY(1,1) NOT NULL,
	                        sPackingSkidNo nvarchar (max) NULL,
	                        bUsed bit  NULL
                        );
                        CREATE TABLE tWMS_CartonizationSkid_{0}
                        (
	                        iId int IDENTITY(1,1) constraint  pk_tCore_CartonizationSkid_{0}_iId Primary key   NOT NULL,
	                        iPickListHeaderId int NULL,
	                        sBoxNo nvarchar(max) NULL,
	                        sPackingSkid nvarchar(max) NULL,
	                        iDrBodyid int NULL
	                    )

                        create table tWms_VoucherMFieldSettings_{0}
                        (
	                        iVoucherType int NOT NULL,
                            iFieldId int NOT NULL,
                            iType tinyint --0 for header ,1 for body , 2 for footer 
                        )", iFinYearId);
                dbCmd = m_db.GetSqlStringCommand(strSql);
                // The returned value is not used; the call only runs the batch.
                m_db.ExecuteScalar(dbCmd);

                strSql = "";
                // SQL Server requires CREATE VIEW to be the only statement in its batch, so each
                // view is sent as its own command after the tables it reads exist. This view lists
                // each request header once if at least one of its detail rows has iUser above 0.
                strSql = string.Format(@"Create View vWms_AllocateCycleCount_{0}
                                            as
                                            select DISTINCT A.iCCRHeaderId, sDocumentNo, iDate   from tWms_CycleCountRequest_{0}
                                            A join tWms_CycleCountRequestDetail_{0}
                                            B on
                                            A.iCCRHeaderId = B.iCCRHeaderId
                                            WHERE iUser > 0", iFinYearId);
                dbCmd = m_db.GetSqlStringCommand(strSql);
                m_db.ExecuteScalar(dbCmd);

                strSql = "";
                // Puts a fixed row (id 0, empty document number, date 0) before the real requests.
                // Readers of the view therefore always get that blank entry, even when the table
                // is empty.
                strSql = string.Format(@"create view vWms_CycleCountRequest_{0} 
                                                as
                                                select 0 iCCRHeaderId,'' sDocumentNo,0 iDate
                                                union all
                                                select iCCRHeaderId,sDocumentNo,iDate from tWms_CycleCountRequest_{0}", iFinYearId);
                dbCmd = m_db.GetSqlStringCommand(strSql);
                m_db.ExecuteNonQuery(dbCmd);
                
                return true;
            }
            catch (Exception ex)
            {
                // Only the message is kept. The exception itself is discarded, and the caller sees
                // false.
                strError = ex.Message;
                return false;
            }
            finally
            {
                // Runs before the enclosing using disposes the connection and closes it if it is
                // still open.
                if (sqlConn.State != ConnectionState.Closed)
                    sqlConn.Close();
            }
        }
    }
}
