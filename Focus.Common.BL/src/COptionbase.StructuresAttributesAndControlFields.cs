/*
 * Reads and writes the metadata and data behind option controls and master lists in a company
 * database. The work covers joining master tables, listing the fields of a master or a table/view,
 * resolving product attribute combinations to a master id, saving and loading option control
 * column settings, and fetching grid and combo data. Each public method gets its own Database from
 * DatabaseWrapper.GetDatabase for the company id and runs SQL built from its arguments, passing
 * some values as parameters. Most failures are reported in-band as null, 0, -1, an empty result or
 * an exception message placed in the returned value. The option control methods share a header
 * table and a column table, named per company with FConvert.GetSuffix and linked by Id.
 */
namespace Focus.Common.BL
{
	using System;
	using System.Data;
    using System.Data.Common;
	using System.Text;
	using System.Data.SqlClient;

	using Focus.Common.DataStructs;
	using Microsoft.Practices.EnterpriseLibrary.Data;
    using DatabaseFactory;
    using MongoDB.Bson;
    using MongoDB.Driver;

    using System.Collections.Generic;

	/// <summary>
	/// Summary description for Optionbase.
	/// </summary>
	public partial class COptionbase:IOptionbase
	{

        #region JoiningTables - To Join the tables

		/// <summary>
		/// Builds a chain of LEFT JOINs: the first entry is the base table and each later entry is
		/// joined on its pkn_iMasterId. Example {"A","B"} gives "A  LEFT JOIN B  ON
		/// (B.pkn_iMasterId = A.pkn_iMasterId) ". A third entry "C" appends "  LEFT JOIN C  ON
		/// (C.pkn_iMasterId = A.pkn_iMasterId) ". A single entry is returned unchanged, and an
		/// empty array throws at arrstr[0].
		/// </summary>
		public string JoiningTables(string[] arrstr)
		{
			string strYearname = arrstr[0];
			// Taken once from the first entry, before the loop, so every join compares against the
			// base table rather than against the previously joined one.
			string strAlias = strYearname + ".pkn_iMasterId";
			for (ushort i = 1; i < arrstr.Length; i++)
			{
				StringBuilder JoinTables = new StringBuilder();
				JoinTables.Append(strYearname);
				JoinTables.Append("  LEFT JOIN ");
				JoinTables.Append(arrstr[i]);
				JoinTables.Append("  ON  ");
				JoinTables.Append("(");
				JoinTables.Append(arrstr[i]);
				JoinTables.Append(".pkn_iMasterId = ");
				JoinTables.Append(strAlias);
				JoinTables.Append(") ");
				// The text built so far becomes the left side of the next join, which is how the
				// joins nest one after another.
				strYearname = JoinTables.ToString();
			}
			return strYearname;
		}
		#endregion JoiningTables - To Join the tables over

		# region LoadMasterStructure - To Load the Structure of the Masters

		/// <summary>
		/// Lists the searchable fields of one master. It first resolves the master type id and its
		/// view name from cCore_MasterDef, then reads the field names, then appends fixed extra
		/// columns. The result is null when CheckForSQLInjection rejects optVals, and an empty
		/// array when MasterName is null or empty.
		/// </summary>
		public MasterStruct[] LoadMasterStructure(OptionValues optVals, int iCoId)
		{
			DbCommand dc = null;
            Database db = null;      
            string Qry = null;
			int iTableId;
			IDataReader rd;
            List<MasterStruct> lstFields = new List<MasterStruct>();
			
			// Conenct to the database
			db = DatabaseWrapper.GetDatabase(iCoId, -1, false);

            if(!CheckForSQLInjection(optVals))
                return null;

            // Check for the existence of the MasterName
			if ( optVals.MasterName != null && optVals.MasterName.Length > 0)
			{
				// The year id is used only when CheckClosing is set, and is then appended to the
				// view name. For example, yrId 3 makes the query return "vm<module>_<master>_3".
				byte yrId = FConvert.GetYearId(iCoId);
                string strYear = string.Empty;

                if (optVals.CheckClosing)
                    strYear = "_" + yrId.ToString();

                string strTableName = string.Empty;

				// Load Table name
				Qry = string.Format("SELECT 'vm'+sModule+'_'+sMasterName+'{0}' FROM cCore_MasterDef With (ReadUnCommitted) WHERE ",strYear);


				// IsMasterName says whether MasterName holds a master name or the numeric type id.
				// On the name path, a name with no row in cCore_MasterDef gives a null scalar,
				// which Convert.ToInt32 turns into 0. On the id path, text that is not numeric
				// throws FormatException.
				if(optVals.IsMasterName)
				{
                    string str = "select iMasterTypeId from cCore_MasterDef where sMasterName = @master";
                    DbCommand command = db.GetSqlStringCommand(str);
                    command.Parameters.Add(new SqlParameter("@master", optVals.MasterName));
				    iTableId = Convert.ToInt32(db.ExecuteScalar(command));

                    Qry += string.Format(" sMasterName='{0}'",optVals.MasterName);
				}
				else
				{
					iTableId = Convert.ToInt32(optVals.MasterName);

                    Qry += string.Format(" iMasterTypeId={0}",optVals.MasterName);
				}

				// This query returns the first matching view name. If no master matches,
				// ExecuteScalar gives null and the ToString call on the next line throws
				// NullReferenceException.
				dc = db.GetSqlStringCommand(Qry);
				strTableName = db.ExecuteScalar(dc).ToString().Trim();


				// Load Fields of the table

				Qry=string.Format(@"Select iFieldId, sFieldName from 
                            (
	                            Select 0 iFieldId, 'iMasterId' sFieldName
	                            union all
	                            Select mf.iFieldId,sFieldName from cCore_MasterFields mf
	                            inner join cCore_MasterTables mt on mf.iTableId = mt.iTableId
	                            inner join cCore_MasterTabs mtb on mt.iTabId= mtb.iTabId
	                            inner join cCore_Fields f on mf.iFieldId= f.iFieldId
	                            where iMasterId={0} and mt.bTableType=0 and sFieldName <>'iMasterId' and ISNULL(bDonotAllowSearch, 0) = 0
	                            union all
	                            Select mf.iFieldId, sFieldName+'Name' sFieldName  from cCore_MasterFields mf
	                            inner join cCore_Fields f on mf.iFieldId= f.iFieldId
	                            inner join cCore_MasterTables mt on mf.iTableId = mt.iTableId
	                            inner join cCore_MasterTabs mtb on mt.iTabId= mtb.iTabId
	                            where iMasterId={1} and iDataTypeId in(12,14,9) and mt.bTableType=0 and sFieldName <>'iMasterId' and ISNULL(bDonotAllowSearch, 0) = 0
                            ) A
                            order by iFieldId,sFieldName",iTableId, iTableId);

                // The union yields a fixed row for iMasterId with id 0, then the master's own
                // searchable fields of non-detail tables. Fields of data types 12, 14 and 9 also
                // yield a second row named "<field>Name". Ordering by iFieldId puts iMasterId
                // first and each Name row right after its field.
                rd = db.ExecuteReader(CommandType.Text, Qry);

                while(rd.Read())
                {
                    // The column name serves as both the name and the caption, and every field
                    // carries the view name resolved above.
                    lstFields.Add(new MasterStruct { FieldName = rd[1].ToString(), FieldCaption = rd[1].ToString(), TableName = strTableName });
                }
                rd.Close();

                // The extras are appended after the database fields in a fixed order. Alias is
                // always added. Type 1 then gets Balance and Overall Balance. Type 2 gets Balance,
                // Buying rate and Selling rate. Any other type gets only Alias.
                lstFields.Add(new MasterStruct { FieldCaption = "Alias", FieldName = "sAlias", TableName = strTableName});

                if( iTableId == 1 || iTableId == 2)
                    lstFields.Add(new MasterStruct { FieldCaption = "Balance", FieldName = "fBalance", TableName = strTableName });

                if (iTableId == 2)
                {
                    lstFields.Add(new MasterStruct { FieldCaption = "Buying rate", FieldName = "fBuyingRate", TableName = strTableName });
                    lstFields.Add(new MasterStruct { FieldCaption = "Selling rate", FieldName = "fSellingRate", TableName = strTableName });
                }

                if (iTableId == 1)
                    lstFields.Add(new MasterStruct { FieldCaption = "Overall Balance", FieldName = "fOverAllBalance", TableName = strTableName });

				}

            return lstFields.ToArray();
		}
		#endregion LoadMasterStructure - To Load the Structure of the Masters

        #region LoadTableViewStructure - To Load the Columns from the specified table/view

        /// <summary>
        /// Lists the columns of a table or view followed by extra computed columns, all tagged with
        /// strTableView. It returns null when the name fails FConvert.IsSqlInjection or when no
        /// database is available. iLen counts the extra slots reserved after the real columns.
        /// </summary>
        public MasterStruct[] LoadTableViewStructure(string strTableView, int iCoId, bool bIsMaster = true)
        {
           MasterStruct[] arrTableFlds = null;
            IDataReader rd = null;
            DbCommand dc = null;
            Database db = null;
            int i = 0, iLen=0;

            // Check for sql injection
            if (FConvert.IsSqlInjection(strTableView))
                return null;

            // Connect to the database
            db = DatabaseWrapper.GetDatabase(iCoId, -1, false);
            if (db == null)
                return null;

            // The "WHERE 1=0" condition returns no rows. Only the reader's schema (FieldCount and
            // GetName) is used to learn the column names.
            dc = db.GetSqlStringCommand(string.Format("SELECT * FROM {0} WHERE 1=0", strTableView));
            rd = db.ExecuteReader(dc);

            // This takes care of specific criteria that needs to be considered for the product and account views


            bool bIsProdInvView = strTableView.StartsWith("vmCore_Product") || strTableView.StartsWith("vmCore_Account");

            // Product and account views force bIsMaster to true whatever the caller passed.
            // Accounts reserve 2 slots (Balance, Overall Balance) and products reserve 3 (Balance,
            // Buying rate, Selling rate), before the Alias slot is added.
            if (bIsProdInvView)
            {
                iLen = strTableView.StartsWith("vmCore_Account") ? 2 : 3;

                bIsMaster = true;
            }


            // A name without the vmCore_ prefix gets no extras at all. Product and account names
            // carry the prefix, so they keep bIsMaster.
            if (!strTableView.StartsWith("vmCore_"))
                bIsMaster = false;

            if (bIsMaster)
                iLen++;

            // Example for a product view with 10 columns: iLen is 3 + 1 = 4, so the array has 14
            // slots. The loop fills slots 0–9 and leaves i at 10, the first extra slot.
            arrTableFlds = new MasterStruct[rd.FieldCount + iLen];

            for (i = 0; i < arrTableFlds.Length-iLen; i++)
            {
                arrTableFlds[i] = new MasterStruct { FieldCaption = rd.GetName(i), FieldName = rd.GetName(i), TableName = strTableView };
            }

            // The extras follow the real columns in this order: Alias at i, Balance at i+1, then
            // the account or product columns at i+2 and i+3.
            if(bIsMaster)
            arrTableFlds[i] = new MasterStruct { FieldCaption = "Alias", FieldName = "sAlias", TableName = strTableView };

            if (bIsProdInvView)
                arrTableFlds[i+1] = new MasterStruct { FieldCaption = "Balance", FieldName = "fBalance", TableName = strTableView };

            if (strTableView.StartsWith("vmCore_Account"))
                arrTableFlds[i + 2] = new MasterStruct { FieldCaption = "Overall Balance", FieldName = "fOverAllBalance", TableName = strTableView };


            else if (strTableView.StartsWith("vmCore_Product"))
            {
                arrTableFlds[i + 2] = new MasterStruct { FieldCaption = "Buying rate", FieldName = "fBuyingRate", TableName = strTableView };
                arrTableFlds[i + 3] = new MasterStruct { FieldCaption = "Selling rate", FieldName = "fSellingRate", TableName = strTableView };
            }

            rd.Close();

            return arrTableFlds;

        }

        #endregion LoadTableViewStructure - To Load the Columns from the specified table/view over

		#region LoadExtraFlds - To Load the Extra Fields

        // BOM extra columns are no longer maintained, so no fields are returned.
        // This function is used only from Group/Product form.
		public BomExtra[] LoadExtraFlds(int iCoId)
		{
			DbCommand dc;
            Database db;

			List<BomExtra> BomExtraflds = new List<BomExtra>();
			
            db = DatabaseWrapper.GetDatabase(iCoId, -1, false);
            dc = db.GetSqlStringCommand("SELECT * FROM BomFldsDef as data for xml auto");
            return BomExtraflds.ToArray();
		}
		#endregion LoadExtraFlds - To Load the Extra Fields Over

		#region GetProductAttributeId - To return the Id for the Product attributes
		/// <summary>
		/// strQry is placed directly after "ProductGroupId=", so it supplies the rest of the WHERE
		/// condition. The method returns 0 when strQry is rejected, when there is no database, or
		/// when no row matches, because a null scalar converts to 0.
		/// </summary>
		public int GetProductAttributeId(string strQry, int iCoId)
		{
			if (FConvert.IsSqlInjection(strQry))
				return 0;

			DbCommand dc;
            Database db;	

			// Connect to the database
			db = DatabaseWrapper.GetDatabase(iCoId, -1, false);
            
            if (db == null)
                return 0;

			// Check if the Retrieved Attribute value exists for the Product
			dc = db.GetSqlStringCommand("SELECT MasterId FROM prodattrsmap With (ReadUnCommitted) WHERE ProductGroupId=" + strQry);					
				
			return Convert.ToInt32(db.ExecuteScalar(dc));

		}
		#endregion GetProductAttributeId - To return the Id for the Product attributes Over
		
		#region GetActualId - To return the Actual Id
		/// <summary>
		/// Resolves a name to its id in two steps. First it finds the linked master's table name in
		/// MasterTables. Then it finds pkn_iMasterId by szName in that table, with the name passed
		/// as a parameter and null sent as an empty string.
		/// </summary>
		public int GetActualId(string strName, int iLinkMasterId, int iCoId)
		{    
            // Find the table name of the linked master
            DbCommand dc;
            Database db;
            StringBuilder strQry = new StringBuilder("Select TableName From MasterTables  With (ReadUnCommitted) Where TableID = ");
            strQry.Append(iLinkMasterId.ToString());
            
            db = DatabaseWrapper.GetDatabase(iCoId, -1, false);
            
            if (db == null)
                return 0;

            dc = db.GetSqlStringCommand(strQry.ToString());

            // For an unknown TableID, Convert.ToString(null) gives an empty string. The second
            // query then names no table, fails at the server, and the exception reaches the
            // caller.
            string strTableName = Convert.ToString(db.ExecuteScalar(dc));

			 strQry = new StringBuilder("Select pkn_iMasterId From ");
             strQry.Append(strTableName);
			 strQry.Append("  With (ReadUnCommitted)  Where szName = @name");

             dc = db.GetSqlStringCommand(strQry.ToString());
             db.AddInParameter(dc, "@name", DbType.String, strName ?? string.Empty);
             // When no row has the name, the null scalar converts to 0.
             return Convert.ToInt32(db.ExecuteScalar(dc));			

		}
		#endregion GetActualId - To return the Actual ID Over


        #region Product Attributes - To Save and Retrieve the Product Attributes

        /// <summary>
        /// Reads the attribute definitions of a product master as id/name pairs and returns null on
        /// any exception. Tag is -1 when iAttrNo is 100 or more, or when sCode is empty or NULL.
        /// For example, (5, "Colour", "") gets Tag -1, (5, "Colour", "CL") gets Tag 0, and (120, …)
        /// gets Tag -1.
        /// </summary>
        public IdNamePair[] SetProductAttributes(int iMasterId, int iCompId)
        {
            DbCommand dc = null;
            IDataReader rd = null;

            List<IdNamePair> prodAttrs = new List<IdNamePair>();

            string strQry = null;

            try
            {
                Database db = DatabaseWrapper.GetDatabase(iCompId, -1, false);

                strQry = string.Format("SELECT iAttrNo, sName, sCode FROM mCore_Product_Attrs WHERE iMasterId = {0}", iMasterId);

                dc = db.GetSqlStringCommand(strQry);

                rd = db.ExecuteReader(dc);

                while (rd.Read())
                {
                    // Some old attribute forms do not have the sCode field
                    if (Convert.ToInt32(rd[0]) >= 100 || Convert.ToString(rd[2]).Length == 0)
                        prodAttrs.Add(new IdNamePair { ID = Convert.ToInt32(rd[0]), Name = Convert.ToString(rd[1]), Tag = -1, });
                    else
                        prodAttrs.Add(new IdNamePair { ID = Convert.ToInt32(rd[0]), Name = Convert.ToString(rd[1]), Tag = 0 });
                }
                rd.Close();
            }
            catch (Exception)
            {
                return null;
            }
            return prodAttrs.ToArray();
        }



        /// <summary>
        /// Finds the master whose attributes match the given values within a product group. Each
        /// non-null arrAttributes[i] adds a condition on column sAttr&lt;i&gt;, so {"Red", null}
        /// only tests sAttr0 = 'Red'. A null entry leaves its column unconstrained. The result is
        /// -1 when a value is rejected or an exception occurs, and iProductGroupId itself when no
        /// row matches.
        /// </summary>
        public int GetProductAttributes(int iProductGroupId, string[] arrAttributes, int iCompId)
        {
            DbCommand dc = null;
            Database db = null;
            IDataReader rd = null;

            string strQry = null;

            StringBuilder strAttrs = new StringBuilder();

            try
            {
                db = DatabaseWrapper.GetDatabase(iCompId, -1, false);

                for (int i = 0; i < arrAttributes.Length; i++)
                {
                    if (arrAttributes[i] != null)
                    {
                        if (FConvert.IsSqlInjection(arrAttributes[i]))
                            return -1;
                        strAttrs.Append(string.Format("AND sAttr" + i + " = '{0}'", arrAttributes[i]));
                    }
                }
                strQry = string.Format("SELECT iMasterId FROM mCore_Product_AttrsMap WHERE iProductGroupId = {0} {1}"
                    , iProductGroupId, strAttrs.ToString());

                dc = db.GetSqlStringCommand(strQry);

                rd = db.ExecuteReader(dc);

                // Only the first matching row is used. The reader is closed on both the match and
                // the no-match path before returning.
                if (rd.Read())
                {
                    int iMasterId = Convert.ToInt32(rd[0]);
                    rd.Close();
                    return iMasterId;
                }
                rd.Close();
            }
            catch (Exception)
            {
                return -1;
            }
            return iProductGroupId;
        }

        /// <summary>
        /// Each matching row adds seven strings: the product group id, then sAttr0 through sAttr5.
        /// So one row gives entries [0] = group id and [1]–[6] = attributes, where entry k+1 holds
        /// the column GetProductAttributes tests as sAttr&lt;k&gt;. NULL columns become empty
        /// strings. No row gives an empty array, and an exception gives null.
        /// </summary>
        public string[] GetAttributesForSelectedProduct(int iMasterId, int iCompId)
        {
            DbCommand dc = null;
            Database db = null;
            IDataReader rd = null;

            string strQry = null;

            List<string> lstAttrs = new List<string>();

            try
            {
                db = DatabaseWrapper.GetDatabase(iCompId, -1, false);

                strQry = string.Format("select iProductGroupId, sAttr0, sAttr1, sAttr2, sAttr3, sAttr4, sAttr5 from mCore_Product_AttrsMap where iMasterId = {0}", iMasterId);

                dc = db.GetSqlStringCommand(strQry);

                rd = db.ExecuteReader(dc);

                while (rd.Read())
                {
                    lstAttrs.Add(Convert.ToString(rd[0]));
                    lstAttrs.Add(Convert.ToString(rd[1]));
                    lstAttrs.Add(Convert.ToString(rd[2]));
                    lstAttrs.Add(Convert.ToString(rd[3]));
                    lstAttrs.Add(Convert.ToString(rd[4]));
                    lstAttrs.Add(Convert.ToString(rd[5]));
                    lstAttrs.Add(Convert.ToString(rd[6]));
                }
                rd.Close();
            }
            catch
            {
                return null;
            }
            return lstAttrs.ToArray();
        }

        #endregion Product Attributes - To Save and Retrieve the Product Attributes

        /// <summary>
        /// Replaces the saved column settings for one OptionType and ViewForm pair. It counts the
        /// existing header, validates every column, then in one transaction deletes the old header
        /// with its columns, inserts a new header and inserts each column under the header's new
        /// identity. It returns "" on success and on rejected input, and the exception message
        /// after a rollback.
        /// </summary>
        public string SaveOptionControlFields(OptionControlFields objColFields, int iCompId)
        {
            DbCommand dc = null;
            Database db = null;            
            DbConnection objCon = null;
            DbTransaction objTrans = null;
            string strQry = null;
            string ret = string.Empty;

            int i, iRecords = 0;
            int Id = 0;

            try
            {
                if (FConvert.IsSqlInjection(objColFields.ViewForm))
                    return "";                

                db = DatabaseWrapper.GetDatabase(iCompId, -1, false);

                // Only these five types count existing rows. Any other type leaves iRecords at 0,
                // so nothing is deleted, yet a new header is still inserted below.
                switch (objColFields.OptionType)
                {
                    case OptionControlType.InventoryOnly:
                    case OptionControlType.AccountsOnly:
                    case OptionControlType.InventoryPopup:
                    case OptionControlType.AccountsPopup:
                    case OptionControlType.InventoryMultiple:
                        strQry = string.Format("SELECT Count(*) FROM cCore_OptCtrlFieldSettings{0} WHERE OptionType = {1} AND ViewForm = '{2}'",
                                    FConvert.GetSuffix(iCompId), (int)objColFields.OptionType, objColFields.ViewForm);
                        iRecords = Convert.ToInt32(db.ExecuteScalar(CommandType.Text, strQry));
                        break;
                    
                }

                // A rejected name or display returns before the connection is opened, so the
                // stored settings stay untouched.
                for (i = 0; i < objColFields.OptionCntrColumns.Length; i++)
                {
                    if (FConvert.IsSqlInjection(objColFields.OptionCntrColumns[i].Name))
                        return "";

                    if (FConvert.IsSqlInjection(objColFields.OptionCntrColumns[i].Display))
                        return "";
                }

                // The old settings are deleted and the new ones inserted in one transaction, so a
                // failed insert keeps the old settings.
                objCon = db.CreateConnection();
                objCon.Open();
                objTrans = objCon.BeginTransaction();
                // The count and this Id lookup run through db without objTrans, outside the
                // transaction. Only the deletes and the inserts are enlisted in it.
                if (iRecords > 0)
                {
                    strQry = string.Format("SELECT Id FROM cCore_OptCtrlFieldSettings{0} WHERE OptionType = {1} AND ViewForm = '{2}'",
                                    FConvert.GetSuffix(iCompId), (int)objColFields.OptionType, objColFields.ViewForm);
                    Id = Convert.ToInt32(db.ExecuteScalar(CommandType.Text, strQry));
                    // ExecuteScalar yields the first matching Id, and only that header and its
                    // column rows are deleted. The column rows go first, then the header.
                    if (Id > 0)
                    {
                        strQry = string.Format("DELETE FROM cCore_OptCtrlColumnsFields{0} WHERE Id = {1}", FConvert.GetSuffix(iCompId), Id);
                        db.ExecuteScalar(objTrans, CommandType.Text, strQry);
                        strQry = string.Format("DELETE FROM cCore_OptCtrlFieldSettings{0} WHERE Id = {1}", FConvert.GetSuffix(iCompId), Id);
                        db.ExecuteScalar(objTrans, CommandType.Text, strQry);
                    }
                }
                // SELECT @@IDENTITY in the same batch returns the identity created by this insert.
                // That value becomes the Id linking every column row inserted in the loop.
                strQry = string.Format(@"INSERT INTO cCore_OptCtrlFieldSettings{0} ( OptionType, ViewForm ) " +
                    "VALUES ( {1}, '{2}');SELECT @@IDENTITY", FConvert.GetSuffix(iCompId), (int)objColFields.OptionType, objColFields.ViewForm);
                dc = db.GetSqlStringCommand(strQry);
                Id = Convert.ToInt32(db.ExecuteScalar(dc, objTrans));
                for (i = 0; i < objColFields.OptionCntrColumns.Length; i++)
                {
                    // Display is written as an N'' Unicode literal, while Name is written as a
                    // plain literal. Width and the other numbers are embedded as formatted by
                    // string.Format.
                    strQry = string.Format(@"INSERT INTO cCore_OptCtrlColumnsFields{0} ( Id, Name, Display, TableType, Width, Alignment ) 
                                            VALUES ( {1}, '{2}', N'{3}', {4}, {5}, {6} )", FConvert.GetSuffix(iCompId), Id,
                                            objColFields.OptionCntrColumns[i].Name, objColFields.OptionCntrColumns[i].Display,
                                            objColFields.OptionCntrColumns[i].TableType, objColFields.OptionCntrColumns[i].Width, objColFields.OptionCntrColumns[i].Alignment);
                    dc = db.GetSqlStringCommand(strQry);
                    db.ExecuteNonQuery(dc, objTrans);
                }
                // The commit happens only after every column is inserted. The finally block closes
                // the connection on both success and failure.
                objTrans.Commit();
            }
            catch (Exception excp)
            {
                ret = excp.Message;
                if (objTrans != null)
                    objTrans.Rollback();
            }
            finally
            {
                if (objCon != null)
                    objCon.Close();
            }
            return ret;
        }

        /// <summary>
        /// Loads the column settings for one option type. Popup types match both OptionType and
        /// ViewForm, with ViewForm passed as a parameter. InventoryMultiple ignores ViewForm and
        /// takes the first header of its type. InventoryOnly and AccountsOnly never look anything
        /// up, so Id stays 0 and no columns are read. On an exception, the message is returned in
        /// ViewForm.
        /// </summary>
        public OptionControlFields LoadOptionControlFields(OptionControlType eOptionType, string sViewForm, int iCompId)
        {
            DbCommand dc = null;
            Database db = null;
            IDataReader rd = null;
            string strQry = null;
            int Id = 0;
            OptionControlFields objOptCtrl = new OptionControlFields();
            List<OptionControlColumns> lstOptCtrlColumns = new List<OptionControlColumns>();
            OptionControlColumns objColmns = null;
            try
            {
                db = DatabaseWrapper.GetDatabase(iCompId, -1, false);

                switch (eOptionType)
                {
                    case OptionControlType.InventoryPopup:
                    case OptionControlType.AccountsPopup:
                        strQry = string.Format("SELECT Id FROM cCore_OptCtrlFieldSettings{0} WHERE OptionType = {1} AND ViewForm = @viewForm",
                                    FConvert.GetSuffix(iCompId), (int)eOptionType);
                        dc = db.GetSqlStringCommand(strQry);
                        db.AddInParameter(dc, "@viewForm", DbType.String, sViewForm ?? string.Empty);
                        Id = Convert.ToInt32(db.ExecuteScalar(dc));
                        break;
                    case OptionControlType.InventoryMultiple:
                        strQry = string.Format("SELECT Id FROM cCore_OptCtrlFieldSettings{0} WHERE OptionType = {1}",
                                    FConvert.GetSuffix(iCompId), (int)eOptionType);
                        Id = Convert.ToInt32(db.ExecuteScalar(CommandType.Text, strQry));
                        break;
                    case OptionControlType.InventoryOnly:
                    case OptionControlType.AccountsOnly:
                        break;
                }                

                // OptionType and ViewForm are echoed from the arguments, even when no header is
                // found.
                objOptCtrl.OptionType = eOptionType;
                objOptCtrl.ViewForm = sViewForm;

                if (Id > 0)
                {                    
                    strQry = string.Format(@"SELECT Name, Display, TableType, Width, Alignment FROM cCore_OptCtrlColumnsFields{0} WHERE Id = {1}",
                                    FConvert.GetSuffix(iCompId), Id);
                    dc = db.GetSqlStringCommand(strQry);
                    rd = db.ExecuteReader(dc);
                    while (rd.Read())
                    {
                        objColmns = new OptionControlColumns();
                        objColmns.Name = Convert.ToString(rd["Name"]);
                        objColmns.Display = Convert.ToString(rd["Display"]);
                        objColmns.TableType = Convert.ToByte(rd["TableType"]);
                        objColmns.Width = Convert.ToInt32(rd["Width"]);
                        objColmns.Alignment = Convert.ToByte(rd["Alignment"]);
                        lstOptCtrlColumns.Add(objColmns);
                    }
                    rd.Close();
                    // OptionCntrColumns is set only when at least one column row was read.
                    // Otherwise it keeps the value a new OptionControlFields has.
                    if (lstOptCtrlColumns.Count > 0)
                    {
                        objOptCtrl.OptionCntrColumns = lstOptCtrlColumns.ToArray();
                    }
                }
            }
            catch (Exception excp)
            {
                objOptCtrl.ViewForm = excp.Message;
            }
            return objOptCtrl;
        }

        /// <summary>
        /// Reads every saved header first and closes that reader. It then runs one column query per
        /// header, because each ExecuteReader needs the previous reader closed. Exceptions are
        /// swallowed, so the result holds whatever headers were read, some possibly without
        /// columns.
        /// </summary>
        public OptionControlFields[] LoadAllOptionControlFields(int iCompId)
        {
            DbCommand dc = null;
            Database db = null;
            IDataReader rd = null;
            string strQry = null;
            int j = 0, Id = 0;
            List<OptionControlFields> lstOptCtrl = new List<OptionControlFields>();
            OptionControlFields objOptCtrl = null;
            List<OptionControlColumns> lstOptCtrlColumns = new List<OptionControlColumns>();
            OptionControlColumns objColmns = null;
            try
            {
                db = DatabaseWrapper.GetDatabase(iCompId, -1, false);
                strQry = string.Format(@"SELECT Id, OptionType, ViewForm FROM cCore_OptCtrlFieldSettings{0}", FConvert.GetSuffix(iCompId));
                dc = db.GetSqlStringCommand(strQry);
                rd = db.ExecuteReader(dc);
                while (rd.Read())
                {
                    objOptCtrl = new OptionControlFields();
                    objOptCtrl.Id = Convert.ToInt32(rd["Id"]);
                    objOptCtrl.OptionType = (OptionControlType)Convert.ToInt32(rd["OptionType"]);
                    objOptCtrl.ViewForm = Convert.ToString(rd["ViewForm"]);
                    lstOptCtrl.Add(objOptCtrl);
                }
                rd.Close();
                
                if (lstOptCtrl != null && lstOptCtrl.Count > 0)
                {                    
                    for (j = 0; j < lstOptCtrl.Count; j++)
                    {
                        // The single column list is cleared for each header. ToArray copies it
                        // into a new array, so clearing does not touch arrays already assigned to
                        // earlier headers.
                        lstOptCtrlColumns.Clear();
                        strQry = string.Format(@"SELECT Id, Name, Display, TableType, Width, Alignment FROM cCore_OptCtrlColumnsFields{0} WHERE Id = {1}",
                                        FConvert.GetSuffix(iCompId), lstOptCtrl[j].Id);
                        dc = db.GetSqlStringCommand(strQry);
                        rd = db.ExecuteReader(dc);
                        while (rd.Read())
                        {
                            objColmns = new OptionControlColumns();
                            Id = Convert.ToInt32(rd["Id"]);
                            // A row is kept only when its Id equals the current header's Id.
                            if (lstOptCtrl[j].Id == Id)
                            {
                                objColmns.Name = Convert.ToString(rd["Name"]);
                                objColmns.Display = Convert.ToString(rd["Display"]);
                                objColmns.TableType = Convert.ToByte(rd["TableType"]);
                                objColmns.Width = Convert.ToInt32(rd["Width"]);
                                objColmns.Alignment = Convert.ToByte(rd["Alignment"]);
                                lstOptCtrlColumns.Add(objColmns);
                            }
                        }
                        rd.Close();
                        if (lstOptCtrlColumns.Count > 0)
                        {
                            lstOptCtrl[j].OptionCntrColumns = lstOptCtrlColumns.ToArray();
                        }
                    }
                }
            }
            catch
            {
                
            }
            return lstOptCtrl.ToArray();
        }


        /// <summary>
        /// Retrieves the fields in the specified table
        /// </summary>
        /// <param name="strTable">Source table name</param>
        /// <returns>Returns the columns in the table</returns>
        public string[] LoadColumns(string strTable, int iCompanyId)
        {
            // The result layout is [0] key column, [1] alias column, then every other column. On
            // an exception, it becomes a single entry holding the message.
            List<string> lstFields = new List<string>();
            IDataReader rd = null;
            DbCommand dc = null;

            Database db = null;
            try
            {
                db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

                // First the primary key field will be retrieved
                dc = db.GetSqlStringCommand(@"SELECT TOP 1 B.COLUMN_NAME FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS A 
                JOIN INFORMATION_SCHEMA.CONSTRAINT_COLUMN_USAGE B ON A.CONSTRAINT_NAME = B.CONSTRAINT_NAME 
                WHERE CONSTRAINT_TYPE = 'PRIMARY KEY' AND A.TABLE_NAME = @table");
                db.AddInParameter(dc, "@table", DbType.String, strTable ?? string.Empty);

                // A table without a primary key gives a null scalar, which becomes an empty string
                // and triggers the fallback below.
                lstFields.Add(Convert.ToString(db.ExecuteScalar(dc)));

                // If primary key column is not retrieved, first int column will be treated as primary
                // This case will apply for table valued and non-master views like Stock in vmStockPosition
                if (lstFields[0].Length == 0)
                {
                    dc = db.GetSqlStringCommand(@"SELECT TOP 1 COLUMN_NAME FROM INFORMATION_SCHEMA.COLUMNS 
                    WHERE TABLE_NAME = @table AND DATA_TYPE like '%int' ORDER BY ORDINAL_POSITION");
                    db.AddInParameter(dc, "@table", DbType.String, strTable ?? string.Empty);
                    // The fallback takes the first column by position whose type ends in "int",
                    // which matches int, bigint, smallint and tinyint. If there is none, the entry
                    // stays empty.
                    lstFields[0] = Convert.ToString(db.ExecuteScalar(dc));
                }

                // Returns the first occurring varchar field as alias
                dc = db.GetSqlStringCommand(@"SELECT TOP 1 COLUMN_NAME FROM INFORMATION_SCHEMA.COLUMNS 
                WHERE TABLE_NAME = @table AND DATA_TYPE like '%varchar' ORDER BY ORDINAL_POSITION");
                db.AddInParameter(dc, "@table", DbType.String, strTable ?? string.Empty);

                // '%varchar' matches both varchar and nvarchar, so the alias is the first such
                // column by position, or an empty string when there is none.
                lstFields.Add(Convert.ToString(db.ExecuteScalar(dc)));

                
                // Returns the remaining columns except the primary key and the Alias field returned above
                dc = db.GetSqlStringCommand(@"SELECT COLUMN_NAME FROM INFORMATION_SCHEMA.COLUMNS 
                WHERE TABLE_NAME = @table AND COLUMN_NAME NOT IN (@key, @alias)");
                db.AddInParameter(dc, "@table", DbType.String, strTable ?? string.Empty);
                db.AddInParameter(dc, "@key", DbType.String, lstFields[0]);
                db.AddInParameter(dc, "@alias", DbType.String, lstFields[1]);

                // This query has no ORDER BY, so the remaining columns come in whatever order the
                // server returns them.
                rd = db.ExecuteReader(dc);

                while (rd.Read())
                {
                    lstFields.Add(Convert.ToString(rd[0]));
                }
                rd.Close();
            }
            catch (Exception excp)
            {
                lstFields.Clear();
                lstFields.Add(excp.Message);
            }

            return lstFields.ToArray();
        }

        /// <summary>
        /// Actual method that retrieves the data in the source
        /// </summary>
        /// <param name="arrObjects">Source object details</param>
        /// <returns>Returns the data in the source</returns>
        public List<List<string>> LoadData(string[] arrObjects, int iCompanyId)
        {
            byte i;
            List<List<string>> lstData = new List<List<string>>();
            List<string> lstRow = null;
            IDataReader rd = null;
            DbCommand dc = null;

            try
            {
                Database db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

                // Each row becomes a list of its column values as strings, in column order, with
                // NULLs turned into empty strings. On an exception, all data is replaced by one
                // row holding the message.
                dc = db.GetSqlStringCommand(CreateQuery(arrObjects));

                rd = db.ExecuteReader(dc);

                while (rd.Read())
                {
                    lstRow = new List<string>();
                    for (i = 0; i < rd.FieldCount; i++)
                    {
                        lstRow.Add(Convert.ToString(rd[i]));
                    }
                    lstData.Add(lstRow);
                }
                rd.Close();
            }
            catch (Exception excp)
            {
                lstData.Clear();
                lstRow = new List<string>();
                lstRow.Add(excp.Message);
                lstData.Add(lstRow);
            }

            return lstData;
        }


        /// <summary>
        /// arrObjects holds the id column, the name column, the table, and a start value at index
        /// 3, which must not be null. If any of the first three fails FConvert.IsSqlInjection, the
        /// method returns an empty array. It returns up to ten id/name pairs. On an exception, it
        /// returns one pair with ID -1 and the message as Name.
        /// </summary>
        public IdNamePair[] LoadComboData(string[] arrObjects, int iCompanyId)
        {
            List<IdNamePair> lstData = new List<IdNamePair>();
            IDataReader rd = null;
            DbCommand dc = null;

            try
            {
                for (int i = 0; i < 3; i++)
                {
                    if (FConvert.IsSqlInjection(arrObjects[i]))
                        return lstData.ToArray();
                }

                Database db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

                dc = db.GetSqlStringCommand(GteComboQuery(arrObjects));

                // GteComboQuery tests the same condition before adding "@startValue" to the SQL,
                // so the two checks must stay in step. Otherwise the parameter and the query text
                // would disagree.
                if (arrObjects[3].Length > 0)
                    db.AddInParameter(dc, "@startValue", DbType.String, arrObjects[3]);

                rd = db.ExecuteReader(dc);

                while (rd.Read())
                {
                    // The first selected column must convert to an int, or the exception path
                    // replaces the whole result.
                    lstData.Add(new IdNamePair { ID = Convert.ToInt32(rd[0]), Name = Convert.ToString(rd[1]) });
                }
                rd.Close();
            }
            catch (Exception excp)
            {
                lstData.Clear();
                lstData.Add(new IdNamePair { ID = -1, Name = excp.Message });
            }

            return lstData.ToArray();
        }

		#region Private Methods 
        private string GteComboQuery(string[] arrObjects)
        {
            string strQry = string.Format("SELECT TOP 10 {0}, {1} FROM {2}  With (ReadUnCommitted) ",
                arrObjects[0], arrObjects[1], arrObjects[2]);

            if (arrObjects[3].Length > 0)
                strQry += string.Format(" WHERE {0} > @startValue ORDER BY {0}", arrObjects[1]);

            return strQry;
        }


		#endregion Private Methods Over
	}
}
