/*
 * Builds and runs SQL Server batches that create or redefine a set of per-year GST reporting
 * views, and answers two yes/no questions about the mGST_FUnits table. Every statement goes
 * through objBLReg against the company given by iCompId, and failures surface in the shared sError
 * field rather than as exceptions. View names end in the year id, so ReIndexViews has to be called
 * once for each year. Each view step pairs a create batch guarded by IF NOT EXISTS with an alter
 * batch guarded by an existence check, so the method can run again on a database that already has
 * the views. IsOldGSTUnitsExists reads mGST_FUnits directly, so IsGSTUnitsExists is the check to
 * make first.
 */
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace DradeVel.UI
{
    public partial class ClsDradeVel
    {
        #region variable declaration
        #endregion variable declaration


        /// <summary>
        /// Rebuilds the GST views for year iYearId. The return codes of GetExecute are stored in i
        /// but not inspected, so a batch that fails does not stop the later batches. Only an
        /// exception thrown from a call ends the run early, through the catch below.
        /// </summary>
        public void ReIndexViews(int iCompId, int iYearId)
        {
            // Exceptions from the steps below are logged to Focus8GSTBL.log and copied into sError
            // rather than rethrown, so callers must read sError to learn of a failure.
            try
            {
                string strSQL = string.Empty;
                StringBuilder sbQuery = new StringBuilder();

                //Create/Alter "vGST_FAInvTags_?" view
                strSQL = @"IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.VIEWS WHERE TABLE_NAME =" + "'vGST_FAInvTags_" + iYearId.ToString() + "')";
                // The view body sits inside a single-quoted dynamic string run with EXEC. This is
                // because CREATE VIEW must be the only statement in its batch and cannot appear
                // directly inside IF ... BEGIN. For the same reason, literal quotes inside these
                // bodies are doubled.
                strSQL += @" BEGIN
                                        DECLARE @SQLString NVARCHAR(MAX)                                        
                                        Set @SQLString = 'create view " + "vGST_FAInvTags_" + iYearId.ToString() + @" as
                                     select Pref.iValue,cCore_MasterDef.sMasterName,Pref.iFieldId from cCore_PreferenceVal_" + iYearId.ToString() + @" Pref JOIN cCore_MasterDef ON cCore_MasterDef.iMasterTypeId = Pref.iValue where iCategory = 0 and iFieldId IN (0,1)
                                     UNION
					                 select iMasterId iValue,sName sMasterName,iMasterId iFieldId from vmCore_Account where iMasterId=0'" +
                            @" EXEC(@SQLString)
                                    END";

                // The UNION adds the vmCore_Account row with iMasterId 0, using that id as both
                // value and field id, next to the master types picked by the preference rows with
                // iCategory 0 and field id 0 or 1.
                int i = objBLReg.GetExecute(strSQL, ref sError, iCompId);

                // This runs after the create step, so on a fresh database the view just made is
                // redefined at once. The lasting definition takes sMasterName from
                // cCore_MasterView.sCaption instead of cCore_MasterDef.sMasterName. Master types
                // with no matching cCore_MasterView row drop out of this inner join.
                strSQL = @"IF EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.VIEWS WHERE TABLE_NAME =" + "'vGST_FAInvTags_" + iYearId.ToString() + "')";
                strSQL += @" BEGIN
                                        DECLARE @SQLString NVARCHAR(MAX)                                        
                                        Set @SQLString = 'alter view " + "vGST_FAInvTags_" + iYearId.ToString() + @" as
                                     select Pref.iValue,cCore_MasterView.sCaption sMasterName,Pref.iFieldId from cCore_PreferenceVal_" + iYearId.ToString() + @" Pref JOIN cCore_MasterDef ON cCore_MasterDef.iMasterTypeId = Pref.iValue JOIN cCore_MasterView ON cCore_MasterView.iMasterId = cCore_MasterDef.iMasterTypeId where iCategory = 0 and iFieldId IN (0,1)
                                     UNION
					                 select iMasterId iValue,sName sMasterName,iMasterId iFieldId from vmCore_Account where iMasterId=0'" +
                            @" EXEC(@SQLString)
                                    END";

                i = objBLReg.GetExecute(strSQL, ref sError, iCompId);


                //Create/Alter "vGST_Vouchers_?" view
                strSQL = @"IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.VIEWS WHERE TABLE_NAME =" + "'vGST_Vouchers_" + iYearId.ToString() + "')";
                // Keeps vouchers whose type, masked with 0xff00, is in the fixed list, except type
                // 4097 itself. For example, 4097 & 0xff00 is 4096, which is in the list, so only
                // the explicit NOT IN removes it.
                strSQL += @" BEGIN
                                        DECLARE @SQLString NVARCHAR(MAX)                                        
                                        Set @SQLString = 'create view " + "vGST_Vouchers_" + iYearId.ToString() + @" as
                                        select iMasterId iVoucherType,sName,sName sAbbr from vmCore_Account where iMasterId=0
	                                    UNION 
	                                    select iVoucherType,sName,sAbbr from cCore_Vouchers_" + iYearId.ToString() + @" where (iVoucherType&0xff00) IN (768,1280,2560,6400,2304,3328,1792,5632,7424,3840,4096,4608,4864,6144,6912,7936,8192,2048)and iVoucherType not in (4097)'" +
                            @" EXEC(@SQLString)
                                    END";

                i = objBLReg.GetExecute(strSQL, ref sError, iCompId);

                // The alter that follows uses the same body as the create above, so it rewrites
                // the view in place with unchanged content.
                strSQL = @"IF EXISTS(select case when (SELECT count(*) FROM vGST_Vouchers_" + iYearId.ToString() + " WHERE iVoucherType IN (4097))>0 then 1 else 0 end)";


                strSQL += @" BEGIN
                                        DECLARE @SQLString NVARCHAR(MAX)                                        
                                        Set @SQLString = 'alter view " + "vGST_Vouchers_" + iYearId.ToString() + @" as
                                        select iMasterId iVoucherType,sName,sName sAbbr from vmCore_Account where iMasterId=0
	                                    UNION 
	                                    select iVoucherType,sName,sAbbr from cCore_Vouchers_" + iYearId.ToString() + @" where (iVoucherType&0xff00) IN (768,1280,2560,6400,2304,3328,1792,5632,7424,3840,4096,4608,4864,6144,6912,7936,8192,2048) and iVoucherType not in (4097)'" +
                            @" EXEC(@SQLString)
                                    END";

                i = objBLReg.GetExecute(strSQL, ref sError, iCompId);


                //Create/Alter "vGST_GetTopProduct_?" view which has the HSN code and Product type for products
                strSQL = @"SELECT case when count(*) > 0 then 1 else 0 end iCount FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME = 'ProductCategory' and TABLE_NAME = 'vmCore_Product'";
                // ProductCategory is checked first because both the create and the alter bodies
                // read p.ProductCategory. If the column is missing, the GetTopProduct view is
                // neither created nor altered. count(*) always yields one row, so Rows[0] is
                // present whenever a table comes back.
                DataSet dsCheck = this.objBLReg.GetData(strSQL, ref this.sError, iCompId);
                if (dsCheck != null)
                {
                    if (Convert.ToInt32(dsCheck.Tables[0].Rows[0]["iCount"]) == 1)
                    {
                        sbQuery.AppendFormat(@"IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.VIEWS WHERE TABLE_NAME = 'vGST_GetTopProduct_" + iYearId.ToString() + @"')", new object[0]);
                        sbQuery.AppendLine(@" BEGIN");
                        sbQuery.AppendLine(@" DECLARE @SQLString NVARCHAR(MAX)");
                        // The year reaches the view name through @ID, cast to text inside the
                        // dynamic string. For year 5 the statement becomes CREATE VIEW
                        // vGST_GetTopProduct_5.
                        sbQuery.AppendLine(@" Declare @ID int set @ID = " + iYearId.ToString() + " Set @SQLString = '" + @"CREATE VIEW vGST_GetTopProduct_'+cast(@ID as varchar(3))+ '" + @" ");
                        sbQuery.AppendLine(@" AS");
                        // Because DISTINCT includes d.iBodyId, the view gives one row per body
                        // line of each voucher. The joins link the header, the voucher definition,
                        // tCore_Data, tCore_Indta and the product.
                        sbQuery.AppendLine(@" SELECT DISTINCT d.iBodyId,h.iHeaderId,h.iDate,h.iVoucherType,h.sVoucherNo VoucherNo,v.sName VName,");
                        // Maps ProductCategory codes to labels: NULL or 0 gives Normal, 1 Capital
                        // Goods, 2 Exempted, 3 Non-GST, 4 Reverse Charge, 5 Nil, and any other
                        // value an empty string.
                        sbQuery.AppendLine(@" CASE WHEN (p.ProductCategory IS NULL OR p.ProductCategory IN (0)) THEN ''Normal'' WHEN (p.ProductCategory = 1) THEN ''Capital Goods'' WHEN (p.ProductCategory = 2) THEN ''Exempted'' WHEN(p.ProductCategory = 3) THEN ''Non-GST'' WHEN(p.ProductCategory = 4) THEN ''Reverse Charge'' WHEN (p.ProductCategory = 5) THEN ''Nil'' ELSE '''' END as ProductCategory,");
                        // In this create-step body, ProductType is Service only when iProductType
                        // is 1. A NULL HSNSAC becomes an empty string.
                        sbQuery.AppendLine(@" CASE WHEN (p.iProductType = 1) THEN ''Service'' ELSE ''Goods'' END as ProductType,ISNULL(p.HSNSAC,'''') HSN");
                        sbQuery.AppendLine(@" FROM tCore_Header_" + iYearId.ToString() + " h");
                        sbQuery.AppendLine(@" JOIN cCore_Vouchers_" + iYearId.ToString() + " v  ON v.iVoucherType = h.iVoucherType");
                        sbQuery.AppendLine(@" JOIN tCore_Data_" + iYearId.ToString() + " d  ON d.iHeaderId = h.iHeaderId");
                        sbQuery.AppendLine(@" JOIN tCore_Indta_" + iYearId.ToString() + " i  ON i.iBodyId = d.iBodyId");
                        sbQuery.AppendLine(@" JOIN vmCore_Product p  ON p.iMasterId = i.iProduct '");
                        sbQuery.AppendLine(@" EXEC(@SQLString) ");
                        sbQuery.AppendLine(@" END");

                        strSQL = sbQuery.ToString();
                        i = this.objBLReg.GetExecute(strSQL, ref sError, iCompId);
                        // A fresh builder is needed because AppendLine only adds text. Reusing the
                        // old builder would send the create batch again ahead of the alter.
                        sbQuery = new StringBuilder();

                        sbQuery.AppendFormat(@"IF EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.VIEWS WHERE TABLE_NAME = 'vGST_GetTopProduct_" + iYearId.ToString() + @"')", new object[0]);
                        sbQuery.AppendLine(@" BEGIN");
                        // The alter runs only when cGST_Preferences has a bItemtypeHSNcode column,
                        // because the new body reads it; otherwise the view keeps the create-step
                        // definition. The two nested BEGIN blocks are closed by the two ENDs at
                        // the bottom.
                        sbQuery.AppendFormat(@" IF EXISTS(SELECT 1 FROM sys.columns WHERE Name = N'bItemtypeHSNcode' AND Object_ID = Object_ID(N'cGST_Preferences'))", new object[0]);
                        sbQuery.AppendLine(@" BEGIN");
                        sbQuery.AppendLine(@" DECLARE @SQLString NVARCHAR(MAX)");
                        sbQuery.AppendLine(@" Declare @ID int set @ID = " + iYearId.ToString() + " Set @SQLString = '" + @"ALTER VIEW vGST_GetTopProduct_'+cast(@ID as varchar(3))+ '" + @" ");
                        sbQuery.AppendLine(@" AS");
                        sbQuery.AppendLine(@" SELECT DISTINCT d.iBodyId,h.iHeaderId,h.iDate,h.iVoucherType,h.sVoucherNo VoucherNo,v.sName VName,");
                        sbQuery.AppendLine(@" CASE WHEN (p.ProductCategory IS NULL OR p.ProductCategory IN (0)) THEN ''Normal'' WHEN (p.ProductCategory = 1) THEN ''Capital Goods'' WHEN (p.ProductCategory = 2) THEN ''Exempted'' WHEN(p.ProductCategory = 3) THEN ''Non-GST'' WHEN(p.ProductCategory = 4) THEN ''Reverse Charge'' WHEN (p.ProductCategory = 5) THEN ''Nil'' ELSE '''' END as ProductCategory,");
                        // When the year's bItemtypeHSNcode is 1, the type follows the HSN prefix.
                        // '998314' has '99' at position 1 and is Service, '1990' finds it at
                        // position 2 and is Goods, and a NULL HSN becomes '' and is Goods. If the
                        // flag is not 1, or no row exists for the year, iProductType decides as in
                        // the create body.
                        sbQuery.AppendLine(@" CASE WHEN (select bItemtypeHSNcode from cGST_Preferences where iYearId = " + iYearId.ToString() + ") = 1 THEN (CASE WHEN (CHARINDEX(''99'', (ISNULL(p.HSNSAC, ''''))) = 1) THEN ''Service'' ELSE ''Goods'' END) ELSE (CASE WHEN (p.iProductType = 1) THEN ''Service'' ELSE ''Goods'' END) END as ProductType,ISNULL(p.HSNSAC,'''') HSN");
                        sbQuery.AppendLine(@" FROM tCore_Header_" + iYearId.ToString() + " h");
                        sbQuery.AppendLine(@" JOIN cCore_Vouchers_" + iYearId.ToString() + " v  ON v.iVoucherType = h.iVoucherType");
                        sbQuery.AppendLine(@" JOIN tCore_Data_" + iYearId.ToString() + " d  ON d.iHeaderId = h.iHeaderId");
                        sbQuery.AppendLine(@" JOIN tCore_Indta_" + iYearId.ToString() + " i  ON i.iBodyId = d.iBodyId");
                        sbQuery.AppendLine(@" JOIN vmCore_Product p  ON p.iMasterId = i.iProduct'");
                        sbQuery.AppendLine(@" EXEC(@SQLString) ");
                        sbQuery.AppendLine(@" END");
                        sbQuery.AppendLine(@" END");
                        strSQL = sbQuery.ToString();
                        i = this.objBLReg.GetExecute(strSQL, ref sError, iCompId);
                    }
                }



                //Alter the "vGST_MasterTags_?" View which has no secondary master types
                strSQL = @"IF EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.VIEWS WHERE TABLE_NAME =" + "'vGST_MasterTags_" + iYearId.ToString() + "')";
                // Here the alter runs before the create, so each call runs exactly one of them:
                // the alter if the view exists, the create otherwise. Both bodies are identical.
                // The view lists a row with id 0 and an empty caption, plus the distinct Core
                // master types in language 0. It leaves out the master types that
                // cCore_PreferenceVal names under iCategory 0 with field id 0 or 1, which are the
                // same ones vGST_FAInvTags lists.
                strSQL += @" BEGIN
                                        DECLARE @SQLString NVARCHAR(MAX)                                        
                                        Set @SQLString = 'ALTER view " + "vGST_MasterTags_" + iYearId.ToString() + @" as
                                    select 0 iMasterTypeId,'''' sCaption
	                                UNION 
	                                select distinct iMasterTypeId,sCaption from v_MasterDef WHERE sModule=''Core''" +
                                        @" and iMasterTypeId NOT IN (select iValue from cCore_PreferenceVal_" + iYearId.ToString() + " where iCategory = 0 and (iFieldId = 0 or iFieldId=1)) and iLanguageId=0'" +
                            @" EXEC(@SQLString)
                                    END";

                i = objBLReg.GetExecute(strSQL, ref sError, iCompId);

                //Create the "vGST_MasterTags_?" View which has no secondary master types
                strSQL = @"IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.VIEWS WHERE TABLE_NAME =" + "'vGST_MasterTags_" + iYearId.ToString() + "')";
                strSQL += @" BEGIN
                                        DECLARE @SQLString NVARCHAR(MAX)                                        
                                        Set @SQLString = 'create view " + "vGST_MasterTags_" + iYearId.ToString() + @" as
                                    select 0 iMasterTypeId,'''' sCaption
	                                UNION 
	                                select distinct iMasterTypeId,sCaption from v_MasterDef WHERE sModule=''Core''" +
                                        @" and iMasterTypeId NOT IN (select iValue from cCore_PreferenceVal_" + iYearId.ToString() + " where iCategory = 0 and (iFieldId = 0 or iFieldId=1)) and iLanguageId=0'" +
                            @" EXEC(@SQLString)
                                    END";

                i = objBLReg.GetExecute(strSQL, ref sError, iCompId);

                // This line is reached even when some batches reported errors through sError,
                // since their return codes are not checked.
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [ClsDradeVel] : Views reindexed.");
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [ClsDradeVel] ReIndexViews : " + ex.Message);
                this.sError = ex.Message;
            }
        }

        /// <summary>
        /// Returns true when the database for iCompId has a table named mGST_FUnits. A null data
        /// set, an empty result or an exception each give false, with any error text going to
        /// this.sError.
        /// </summary>
        public bool IsGSTUnitsExists(int iCompId, ref string strError)
        {
            try
            {
                bool returnVal = false;
                string strSQL = @"SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'mGST_FUnits'";
                DataSet dsCheck = this.objBLReg.GetData(strSQL, ref this.sError, iCompId);
                if (dsCheck != null)
                {
                    // If GetData returns a data set with no tables, Tables[0] throws and the catch
                    // returns false.
                    if (dsCheck.Tables[0].Rows.Count > 0)
                        returnVal = true;
                }
                return returnVal;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [ClsDradeVel] IsGSTUnitsExists : " + ex.Message);
                this.sError = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Returns true only when mGST_FUnits has no row whose sName is 'TGM'. The query reads the
        /// table directly, so calling this when IsGSTUnitsExists is false makes the query fail. The
        /// result is then false, through either a null data set or the catch.
        /// </summary>
        public bool IsOldGSTUnitsExists(int iCompId, ref string strError)
        {
            try
            {
                bool returnVal = false;
                string strSQL = @"SELECT 1 FROM mGST_FUnits where sName = 'TGM'";
                DataSet dsCheck = this.objBLReg.GetData(strSQL, ref this.sError, iCompId);
                if (dsCheck != null)
                {
                    // The test is inverted: an empty result, not a match, yields true. A null data
                    // set still gives false, so false alone does not mean a TGM row exists.
                    if (dsCheck.Tables[0].Rows.Count == 0)
                        returnVal = true;
                }
                return returnVal;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [ClsDradeVel] IsGSTUnitsExists : " + ex.Message);
                this.sError = ex.Message;
                return false;
            }
        }
    }
}
