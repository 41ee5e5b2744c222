/*
 * Adds setup routines to the Preference service. Two methods rebuild the vmCore_FATag and
 * vmCore_InvTag database views over a chosen tag master. A third attaches the Storer master to
 * seven purchase-side voucher types and gives the tag data table a column for it, and a fourth
 * reads a master's visible fields. Each method opens the company's database through
 * DatabaseWrapper.GetDatabase and sends text SQL. They share no fields and none calls another.
 * EnableStorer appends the company suffix from FConvert.GetSuffix to its table names, while the
 * other queries use unsuffixed names.
 */
#region Namespaces
using System;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.DataLayer;
using Focus.DatabaseFactory;
using System.Collections.Generic;
using System.Linq;

#endregion

namespace Focus.TranSettings.BL
{

    ///<summary>
    ///  Provides Preference
    ///</summary>  
    public partial class Preference : FBase, IPreference
    {


        /// <summary>
        /// Names VAT countries by explicit integer ids, so a stored or compared value stays tied to
        /// the number written here, with None as 0.
        /// </summary>
        public enum VATCountries
        {
            None = 0,
            Bahrain = 18,
            Oman = 195,
            Saudi = 225,
            UAE = 271,
            Nepal = 179,
        };

        /// <summary>
        /// Rebuilds view vmCore_FATag over the master whose type id is iFATagId. The batch looks up
        /// that master's table name in cCore_MasterDef as 'm' + sModule + '_' + sMasterName and
        /// drops the view if sys.objects lists it. It then creates the view through exec, because a
        /// view's source table can't be a variable and CREATE VIEW must start its own batch. The
        /// view lists id, name, code, parent, level (null becomes 0) and group flag from the master
        /// joined to its TreeDetails table, keeping tree 0 and rows with iStatus not 5.
        /// </summary>
        private void CreateDefaultViewsFA(int iFATagId, int iComp)
        {
            // Ids of 2 or less leave the view untouched; for example iFATagId 2 runs no SQL, while
            // 3 rebuilds the view.
            if (iFATagId > 2)
            {
                Database db = DatabaseWrapper.GetDatabase(iComp);
                // {0} is the only placeholder, filled with the int tag id. Example: if
                // cCore_MasterDef gives sModule 'X' and sMasterName 'Dept', the view reads mX_Dept
                // joined to mX_DeptTreeDetails.
                string sQry = string.Format(@"Declare @Query Varchar(5000) = '',@sMasterName varchar(1000) = ''
                                    Select @sMasterName='m'+ sModule+'_'+ sMasterName from cCore_MasterDef where iMasterTypeId={0}
                                    IF  EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'vmCore_FATag'))
                                    begin
                                        set @Query= ' DROP View vmCore_FATag'
                                        exec (@Query)
                                    end
                                    Set @Query=''
                                    Set @Query='Create View vmCore_FATag as
                                    Select m.iMasterId , m.sName , m.sCode ,iParentId , isnull(iLevel,0) iLevel,bGroup from '+ @sMasterName +' m inner join '+ @sMasterName+'TreeDetails  mt on m.iMasterId=mt.iMasterId where iStatus<>5 And mt.iTreeId = 0'
                                    exec (@Query)", iFATagId);
                // The drop and the create go to the server as one command, and ExecuteNonQuery's
                // row count is ignored.
                db.ExecuteNonQuery(CommandType.Text, sQry);
            }
        }
        /// <summary>
        /// Performs the same rebuild as CreateDefaultViewsFA, but for view vmCore_InvTag over the
        /// master with type id iInvTagId. The two batches differ only in the view name, so a change
        /// to the view's columns or filters has to be made in both.
        /// </summary>
        private void CreateDefaultViewsINV(int iInvTagId, int iComp)
        {
            // As with the FA view, ids of 2 or less skip the rebuild.
            if (iInvTagId > 2)
            {
                Database db = DatabaseWrapper.GetDatabase(iComp);
                string sQry = string.Format(@"Declare @Query Varchar(5000) = '',@sMasterName varchar(1000) = ''
                                    Select @sMasterName='m'+ sModule+'_'+ sMasterName from cCore_MasterDef where iMasterTypeId={0}
                                    IF  EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'vmCore_InvTag'))
                                    begin
	                                    set @Query= ' DROP View vmCore_InvTag'
	                                    exec (@Query)
                                    end
                                    Set @Query=''
                                    Set @Query='Create View vmCore_InvTag as
                                    Select m.iMasterId, m.sName , m.sCode ,iParentId , isnull(iLevel,0) iLevel,bGroup from '+ @sMasterName +' m inner join '+ @sMasterName+'TreeDetails  mt on m.iMasterId=mt.iMasterId where iStatus<>5 And mt.iTreeId = 0'
                                    exec (@Query)", iInvTagId);
                db.ExecuteNonQuery(CommandType.Text, sQry);


            }
        }
        /// <summary>
        /// Makes Storer a master of seven purchase-side voucher types in cCore_VoucherMasters, then
        /// adds a Storer tag column to tCore_Data_Tags. Each insert is guarded by an if not exists
        /// check on voucher type and master type, so calling this again adds no duplicate rows. The
        /// statements run as separate commands with no enclosing transaction. If one throws, the
        /// earlier ones stay applied, and a later call skips them and carries on.
        /// </summary>
        public void EnableStorer(int iCompId)
        {
            Database db = DatabaseWrapper.GetDatabase(iCompId);
            // The suffix picks this company's copies of cCore_VoucherMasters and tCore_Data_Tags;
            // each statement below uses it as {0}.
            string suf = FConvert.GetSuffix(iCompId);
            // The placeholders are {0} suffix, {1} voucher type, {2} Storer master type and {3}
            // bMandatory. The new row's iSeq is one past the highest iSeq that voucher type
            // already uses, or 1 if it has none; for example, existing values 1, 2 and 5 give 6.
            // iPos is 0 in each insert.
            string sQry = string.Format(@"if not exists (select * from cCore_VoucherMasters{0} where iVoucherType = {1} and iMasterType = {2})
                                            begin
	                                            declare @iSeq int = 0
	                                            select @iSeq = ISNULL(max(iSeq), 0) + 1 from cCore_VoucherMasters{0} where iVoucherType = {1}
	                                            insert into cCore_VoucherMasters{0} (iVoucherType, iSeq, iMasterType, iPos, bMandatory)
	                                            values({1}, @iSeq, {2}, 0, {3})
                                            end", suf, (int)FStartUp.VoucherType.PurchaseVoucher, (int)FStartUp.MasterType.Storer, 1);

            db.ExecuteNonQuery(CommandType.Text, sQry);

            sQry = string.Format(@"if not exists (select * from cCore_VoucherMasters{0} where iVoucherType = {1} and iMasterType = {2})
                                            begin
	                                            declare @iSeq int = 0
	                                            select @iSeq = ISNULL(max(iSeq), 0) + 1 from cCore_VoucherMasters{0} where iVoucherType = {1}
	                                            insert into cCore_VoucherMasters{0} (iVoucherType, iSeq, iMasterType, iPos, bMandatory)
	                                            values({1}, @iSeq, {2}, 0, {3})
                                            end", suf, (int)FStartUp.VoucherType.PurchaseReturnVoucher, (int)FStartUp.MasterType.Storer, 1);

            db.ExecuteNonQuery(CommandType.Text, sQry);

            sQry = string.Format(@"if not exists (select * from cCore_VoucherMasters{0} where iVoucherType = {1} and iMasterType = {2})
                                            begin
	                                            declare @iSeq int = 0
	                                            select @iSeq = ISNULL(max(iSeq), 0) + 1 from cCore_VoucherMasters{0} where iVoucherType = {1}
	                                            insert into cCore_VoucherMasters{0} (iVoucherType, iSeq, iMasterType, iPos, bMandatory)
	                                            values({1}, @iSeq, {2}, 0, {3})
                                            end", suf, (int)FStartUp.VoucherType.PurchaseSummary, (int)FStartUp.MasterType.Storer, 1);

            db.ExecuteNonQuery(CommandType.Text, sQry);


            sQry = string.Format(@"if not exists (select * from cCore_VoucherMasters{0} where iVoucherType = {1} and iMasterType = {2})
                                            begin
	                                            declare @iSeq int = 0
	                                            select @iSeq = ISNULL(max(iSeq), 0) + 1 from cCore_VoucherMasters{0} where iVoucherType = {1}
	                                            insert into cCore_VoucherMasters{0} (iVoucherType, iSeq, iMasterType, iPos, bMandatory)
	                                            values({1}, @iSeq, {2}, 0, {3})
                                            end", suf, (int)FStartUp.VoucherType.PurchaseVoucherWithBatch, (int)FStartUp.MasterType.Storer, 1);


            db.ExecuteNonQuery(CommandType.Text, sQry);

            // From here on bMandatory is 0, so Storer is optional for purchase order, indent and
            // GRN, while the four types above get it as mandatory.
            sQry = string.Format(@"if not exists (select * from cCore_VoucherMasters{0} where iVoucherType = {1} and iMasterType = {2})
                                            begin
	                                            declare @iSeq int = 0
	                                            select @iSeq = ISNULL(max(iSeq), 0) + 1 from cCore_VoucherMasters{0} where iVoucherType = {1}
	                                            insert into cCore_VoucherMasters{0} (iVoucherType, iSeq, iMasterType, iPos, bMandatory)
	                                            values({1}, @iSeq, {2}, 0, {3})
                                            end", suf, (int)FStartUp.VoucherType.PurchaseOrder, (int)FStartUp.MasterType.Storer, 0);

            db.ExecuteNonQuery(CommandType.Text, sQry);

            sQry = string.Format(@"if not exists (select * from cCore_VoucherMasters{0} where iVoucherType = {1} and iMasterType = {2})
                                            begin
	                                            declare @iSeq int = 0
	                                            select @iSeq = ISNULL(max(iSeq), 0) + 1 from cCore_VoucherMasters{0} where iVoucherType = {1}
	                                            insert into cCore_VoucherMasters{0} (iVoucherType, iSeq, iMasterType, iPos, bMandatory)
	                                            values({1}, @iSeq, {2}, 0, {3})
                                            end", suf, (int)FStartUp.VoucherType.PurchaseIndent, (int)FStartUp.MasterType.Storer, 0);

            db.ExecuteNonQuery(CommandType.Text, sQry);

            sQry = string.Format(@"if not exists (select * from cCore_VoucherMasters{0} where iVoucherType = {1} and iMasterType = {2})
                                            begin
	                                            declare @iSeq int = 0
	                                            select @iSeq = ISNULL(max(iSeq), 0) + 1 from cCore_VoucherMasters{0} where iVoucherType = {1}
	                                            insert into cCore_VoucherMasters{0} (iVoucherType, iSeq, iMasterType, iPos, bMandatory)
	                                            values({1}, @iSeq, {2}, 0, {3})
                                            end", suf, (int)FStartUp.VoucherType.PurchaseGRN, (int)FStartUp.MasterType.Storer, 0);

            db.ExecuteNonQuery(CommandType.Text, sQry);

            // Runs after the voucher links. The column name is iTag followed by the Storer master
            // type id, the table is tCore_Data_Tags plus the suffix, and the column type is int.
            sQry = Common.DataStructs.FConvert.AlterTableToAddColumnQuery(string.Format("tCore_Data_Tags{0}", suf), string.Format("iTag{0}", (int)FStartUp.MasterType.Storer), "int", false);
            db.ExecuteNonQuery(CommandType.Text, sQry);
        }


        /// <summary>
        /// <para>
        /// Method to get the Master Field information
        /// Input  : MaterTypeId,CompanyId (to get from which database)
        /// </para>
        /// </summary>
        /// <returns>An array of master field - Dialog Tag</returns>

        public IdNamePair[] LoadMasterFields(int iMasterTypeId, int iCompanyId)
        {
            string strQuery = string.Empty;
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            System.Data.Common.DbCommand dbCmd = null;
            System.Data.IDataReader dr = null;
            List<IdNamePair> lstFeilds = new List<IdNamePair>();
            IdNamePair objFeilds = null;
            try
            {
                // Walks from fields through master fields, master tables and tabs to the tabs of
                // master iMasterTypeId, keeping only fields with bHidden = 0.
                strQuery = string.Format(@"SELECT F.iFieldId,sFieldName,F.sCaption FROM cCore_MasterFields MF
                                            JOIN cCore_Fields F ON F.iFieldId = MF.iFieldId
                                            JOIN cCore_MasterTables MT ON MT.iTableId = MF.iTableId
                                            JOIN cCore_MasterTabs MTB ON MTB.iTabId = MT.iTabId
                                            WHERE MTB.iMasterId = {0} AND bHidden = 0", iMasterTypeId);
                dbCmd = db.GetSqlStringCommand(strQuery);

                dr = db.ExecuteReader(dbCmd);

                // Each row becomes one pair: ID from iFieldId, Name from sFieldName and Tag from
                // sCaption. The columns are read by position, so the select list order must stay
                // as written.
                while (dr.Read())
                {
                    objFeilds = new IdNamePair();
                    objFeilds.ID = Convert.ToInt32(dr[0]);
                    objFeilds.Name = Convert.ToString(dr[1]);
                    objFeilds.Tag = Convert.ToString(dr[2]);
                    lstFeilds.Add(objFeilds);
                }
                // With no matching rows this returns an empty array, not null.
                return lstFeilds.ToArray();
            }
            finally
            {
                // The finally block closes the reader whether the return runs or a read or
                // conversion throws.
                if (dr != null) dr.Close();
            }
        }

    }

}
