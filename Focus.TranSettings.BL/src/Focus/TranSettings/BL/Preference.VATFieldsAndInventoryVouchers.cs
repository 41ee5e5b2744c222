/*
 * Sets up VAT-related voucher fields and reads and writes inventory and financial voucher settings
 * in per-company tables. Every method gets its database from DatabaseWrapper.GetDatabase with a
 * company id, and adds a suffix from FConvert.GetSuffix to each table name. The VAT setup works
 * one entry at a time: it flags the voucher for VAT posting, links optional masters and their tag
 * columns, and adds tax code, VAT, Taxable, VAT advance and permit fields through VoucherWiz. It
 * builds the Taxable preload from the VAT formula already stored on the voucher. The update
 * methods build one SQL batch and run it once, but they check whether each row exists before the
 * batch runs.
 */
namespace Focus.TranSettings.BL
{
    #region NameSpaces

    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;

    using Microsoft.Practices.EnterpriseLibrary.Data;

    using Focus.Common.DataStructs;
    using Focus.DatabaseFactory;
    using Focus.TranSettings.DataStructs;

    #endregion

    public partial class Preference : FBase, IPreference
    {
        #region Private Functions
        /// <summary>
        /// Returns 0 once every entry in arrVATFeilds has been processed and -1 if any step throws.
        /// Statements run one at a time with no transaction, so entries handled before a failure
        /// keep their changes. The master, tax master and account ids apply to every entry. Voucher
        /// type, formula, inventory flag and VATInclusive come from each entry.
        /// </summary>
        private int CareateVATFields(VATFields[] arrVATFeilds
            , int iPlaceMasterId
            , int iTaxMasterId
            , int iJurisdictionId
            , string strFormula
            , int iVatAccount
            , int iVatOutputAccount
            , int iVatAdvAccount
            , int iVatPurAdvAccount
            , bool bPOS
            , int iFATag
            , int iCompId
            )
        {
            Database objDatabase = null;
            DbCommand dbcmd = null;
            string strSql = string.Empty;
            // Suffix added to every per-company table name below, so each query targets this
            // company's copy of the tables.
            string strSuffix = FConvert.GetSuffix(iCompId);
            VWVoucherFields objVouFields = null;
            int iUniId = 0;
            int iReturn = 0;
            int iFieldId = 0;
            // A single VoucherWiz instance saves the field definitions for all entries.
            VoucherWiz objvouwiz = new VoucherWiz();

            try
            {
                // One Database instance runs every query here and is also passed to
                // InsertMastersInViews.
                objDatabase = DatabaseWrapper.GetDatabase(iCompId, -1, false);
                for (int i = 0; i < arrVATFeilds.Length; i++)
                {
                    // This runs first for every entry, so VAT posting and detailed posting are
                    // switched on whatever branches follow.
                    strSql = string.Format("UPDATE cCore_Vouchers{0} SET bPostVAT = 1, bDetailedPosting = 1 WHERE iVoucherType = {1} "
                        , strSuffix
                        , arrVATFeilds[i].VoucherType);
                    dbcmd = objDatabase.GetSqlStringCommand(strSql);
                    objDatabase.ExecuteNonQuery(dbcmd);

                    // Collects the masters linked in this iteration so InsertMastersInViews gets
                    // them in one call; the list is rebuilt for each entry.
                    List<IdNamePair> arrNewTags = new List<IdNamePair>();
                    // Only a place master id above 2 takes part; otherwise no master link, tag
                    // column or dependency is added for place of supply.
                    if (iPlaceMasterId > 2)
                    {
                        // Links the master to the voucher type only if it is not linked yet, after
                        // the current highest iSeq. With sequences 1 to 4 present it gets 5, and
                        // with none it gets 1, so running the method again adds no duplicate row.
                        strSql = string.Format("if not exists (select * from cCore_VoucherMasters{0} where iVoucherType = {1} and iMasterType = {2})" +
                                            "\r\n                                            begin" +
                                            "\r\n\t                                            declare @iSeq int = 0" +
                                            "\r\n\t                                            select @iSeq = ISNULL(max(iSeq), 0) + 1 from cCore_VoucherMasters{0} where iVoucherType = {1}" +
                                            "\r\n\t                                            insert into cCore_VoucherMasters{0} (iVoucherType, iSeq, iMasterType, iPos)" +
                                            "\r\n\t                                            values({1}, @iSeq, {2}, 0)" +
                                            "\r\n                                            end"
                            , strSuffix
                            , arrVATFeilds[i].VoucherType
                            , iPlaceMasterId);
                        dbcmd = objDatabase.GetSqlStringCommand(strSql);
                        objDatabase.ExecuteNonQuery(dbcmd);

                        // Adds an int column named after the master id to the tag data table, for
                        // example iTag7 for master 7; the helper builds the statement text.
                        strSql = FConvert.AlterTableToAddColumnQuery(string.Format("tCore_Data_Tags{0}", strSuffix), string.Format("iTag{0}", iPlaceMasterId), "int", false);
                        objDatabase.ExecuteNonQuery(CommandType.Text, strSql);

                        // Records the PlaceOfSupply dependency once per voucher type, with master
                        // type 1 and the place master as the dependent id.
                        strSql = string.Format("if not exists (select * from cCore_VoucherDependentMaster{0} where iVoucherType = {1} and sDependentName = 'PlaceOfSupply')" +
                                                "\r\n                                                begin" +
                                                "\r\n\t                                                insert into cCore_VoucherDependentMaster{0} (iVoucherType, iMasterType, sDependentName, iDependentId)" +
                                                "\r\n\t                                                values ({1}, 1, 'PlaceOfSupply', {2})" +
                                                "\r\n                                                end"
                            , strSuffix
                            , arrVATFeilds[i].VoucherType
                            , iPlaceMasterId);
                        dbcmd = objDatabase.GetSqlStringCommand(strSql);
                        objDatabase.ExecuteNonQuery(dbcmd);

                        arrNewTags.Add(new IdNamePair { ID = iPlaceMasterId, Name = "Place of supply" });
                    }

                    // Repeats the place-of-supply steps for the jurisdiction master, under the
                    // same rule that the id must be above 2.
                    if (iJurisdictionId > 2)
                    {
                        strSql = string.Format("if not exists (select * from cCore_VoucherMasters{0} where iVoucherType = {1} and iMasterType = {2})" +
                                            "\r\n                                            begin" +
                                            "\r\n\t                                            declare @iSeq int = 0" +
                                            "\r\n\t                                            select @iSeq = ISNULL(max(iSeq), 0) + 1 from cCore_VoucherMasters{0} where iVoucherType = {1}" +
                                            "\r\n\t                                            insert into cCore_VoucherMasters{0} (iVoucherType, iSeq, iMasterType, iPos)" +
                                            "\r\n\t                                            values({1}, @iSeq, {2}, 0)" +
                                            "\r\n                                            end"
                            , strSuffix
                            , arrVATFeilds[i].VoucherType
                            , iJurisdictionId);
                        dbcmd = objDatabase.GetSqlStringCommand(strSql);
                        objDatabase.ExecuteNonQuery(dbcmd);

                        strSql = FConvert.AlterTableToAddColumnQuery(string.Format("tCore_Data_Tags{0}", strSuffix), string.Format("iTag{0}", iJurisdictionId), "int", false);
                        objDatabase.ExecuteNonQuery(CommandType.Text, strSql);

                        // The Jurisdiction dependency is written only when iFATag is already
                        // linked to this voucher type as a master, and iFATag becomes its master
                        // type. Otherwise no dependency row is inserted.
                        strSql = string.Format("if exists (select * from cCore_VoucherMasters{0} where iVoucherType = {1} and iMasterType = {2} )" +
                                                "\r\n                                                begin" +
                                                "\r\n\t                                                if not exists (select * from cCore_VoucherDependentMaster{0} where iVoucherType = {1} and sDependentName = 'Jurisdiction')" +
                                                "\r\n\t                                                begin" +
                                                "\r\n\t\t                                                insert into cCore_VoucherDependentMaster{0} (iVoucherType, iMasterType, sDependentName, iDependentId)" +
                                                "\r\n\t\t                                                values ({1}, {2}, 'Jurisdiction', {3})" +
                                                "\r\n\t                                                end" +
                                                "\r\n                                                end"
                            , strSuffix
                            , arrVATFeilds[i].VoucherType
                            , iFATag
                            , iJurisdictionId);
                        dbcmd = objDatabase.GetSqlStringCommand(strSql);
                        objDatabase.ExecuteNonQuery(dbcmd);

                        arrNewTags.Add(new IdNamePair { ID = iJurisdictionId, Name = "Jurisdiction" });
                    }

                    // Skipped when neither master id was above 2; otherwise the newly linked
                    // masters go on with their display names.
                    if (arrNewTags.Count > 0)
                    {
                        InsertMastersInViews(arrVATFeilds[i].VoucherType, arrNewTags.ToArray(), iCompId, objDatabase);
                    }

                    if (iTaxMasterId > 2)
                    {
                        // Mandatory body field at position 3, linked to the tax master through the
                        // master data type.
                        objVouFields = new VWVoucherFields();
                        objVouFields.iVoucherType = arrVATFeilds[i].VoucherType;
                        objVouFields.sCaption = "Tax Code";
                        objVouFields.sFieldName = "TaxCode";
                        objVouFields.bBody = true;
                        objVouFields.sColumnToType = "int";
                        objVouFields.sDataType = "int";
                        objVouFields.iDataTypeId = Convert.ToByte(MasterDataType.Master);
                        objVouFields.iMasterLink = iTaxMasterId;
                        objVouFields.bMandatory = true;
                        // The mask 65280 keeps bits 8 to 15 of the voucher type, so 3331 gives
                        // 3328. All three branches here assign the same default text.
                        if (FConvert.IsItInwardVoucher(arrVATFeilds[i].VoucherType) || ((arrVATFeilds[i].VoucherType & 65280) == 6400))
                        {
                            if (((arrVATFeilds[i].VoucherType) & 65280) != 1792)
                                objVouFields.sDefaultValue = "#taxcode";
                            else
                                objVouFields.sDefaultValue = "#taxcode";
                        }
                        else
                            objVouFields.sDefaultValue = "#taxcode";

                        objVouFields.iPosition = 3;
                        iReturn = objvouwiz.SaveVoucherFields(objVouFields, iCompId);

                        Convert.ToString(objDatabase.ExecuteScalar(CommandType.Text, string.Format("select 'lb'+cast(iFieldOrder as varchar) from cCore_VoucherFields{0} where sFieldName = 'TaxCode' and iVoucherType = {1}", strSuffix, arrVATFeilds[i].VoucherType)));
                    }

                    // Inventory entries get their fields through SaveVoucherScreenFields.
                    // Non-inventory entries get one body VAT field through SaveVoucherFields in
                    // the else branch.
                    if (arrVATFeilds[i].IsInventory == true)
                    {
                        // Only voucher types whose masked value is 768 or 3328 get the read-only
                        // VAT advance footer field. Its debit and credit accounts are picked by
                        // the same masked value.
                        if (((arrVATFeilds[i].VoucherType & 65280) == 768) || ((arrVATFeilds[i].VoucherType & 65280) == 3328))
                        {
                            objVouFields = new VWVoucherFields();
                            objVouFields.iVoucherType = arrVATFeilds[i].VoucherType;
                            objVouFields.sCaption = "VAT advance";
                            objVouFields.bBody = false;
                            objVouFields.iDataTypeId = Convert.ToByte(MasterDataType.Number);
                            objVouFields.bReadOnly = true;
                            objVouFields.FormulaBehaviour = 0;
                            objVouFields.iNoDecimal = 2;
                            objVouFields.fRoundOffTo = 0.01m;
                            objVouFields.iAddToNet = 0;
                            objVouFields.iAddToStock = 2;
                            if ((arrVATFeilds[i].VoucherType & 65280) == 3328)
                            {
                                objVouFields.iDebitAccount = iVatAdvAccount;
                                objVouFields.iCreditAccount = iVatOutputAccount;
                            }
                            else
                            {
                                objVouFields.iDebitAccount = iVatPurAdvAccount;
                                objVouFields.iCreditAccount = iVatAccount;
                            }
                            objVouFields.bPostToAccount = true;
                            // iUniId is passed by reference and reset only here, so the VAT and
                            // Taxable saves below receive whatever this call or an earlier
                            // iteration left in it.
                            iUniId = 0;
                            iReturn = objvouwiz.SaveVoucherScreenFields(objVouFields, ref iUniId, iCompId);
                        }

                        // Finds the shared VAT field definition among ids above 300000. No row
                        // converts to 0, which leads to a new VAT field below.
                        strSql = string.Format("SELECT iFieldId FROM cCore_Fields WHERE sCaption = 'VAT'  AND iFieldId > 300000");
                        dbcmd = objDatabase.GetSqlStringCommand(strSql);
                        iFieldId = Convert.ToInt32(objDatabase.ExecuteScalar(dbcmd));

                        string strformu = string.Empty;
                        if (iFieldId > 0)
                        {
                            // Turns the shared field id into this voucher's screen field id by
                            // matching iUniqueId, or 0 when the voucher has no VAT field yet.
                            strSql = string.Format("SELECT iFieldId FROM cCore_VoucherScreenFields{0} WHERE iUniqueId = {1} AND iVoucherType = {2}"
                                , strSuffix
                                , iFieldId
                                , arrVATFeilds[i].VoucherType);
                            dbcmd = objDatabase.GetSqlStringCommand(strSql);
                            iFieldId = Convert.ToInt32(objDatabase.ExecuteScalar(dbcmd));

                            if (iFieldId > 0)
                            {
                                // When a VAT field is already on the voucher, its stored formula
                                // is used, so the Taxable preload follows the formula in place
                                // rather than the one passed in.
                                strformu = objDatabase.ExecuteScalar(CommandType.Text, string.Format("SELECT sFormula FROM cCore_VoucherScreenFields{0} WHERE iFieldId = {1} AND iVoucherType = {2}", strSuffix, iFieldId, arrVATFeilds[i].VoucherType)).ToString();
                            }
                            else
                                strformu = arrVATFeilds[i].Formula;
                        }

                        // Covers a missing shared field and an empty stored formula, falling back
                        // to the entry's own formula.
                        if (strformu == string.Empty)
                            strformu = arrVATFeilds[i].Formula;


                        // Zero or less means the voucher has no VAT screen field, so one is
                        // created with a rate-times-amount preload.
                        if (iFieldId <= 0)
                        {

                            objVouFields = new VWVoucherFields();
                            objVouFields.iVoucherType = arrVATFeilds[i].VoucherType;
                            objVouFields.sCaption = "VAT";
                            objVouFields.bBody = true;
                            objVouFields.iDataTypeId = Convert.ToByte(MasterDataType.Number);
                            objVouFields.sFormula = arrVATFeilds[i].Formula;
                            objVouFields.FormulaBehaviour = 3;
                            objVouFields.iNoDecimal = 2;
                            objVouFields.fRoundOffTo = 0.01m;
                            objVouFields.sPreload = "vatrt*vatdt";
                            objVouFields.iPosition = 3;
                            // VAT-inclusive entries get 2 for both add-to settings, others get 0.
                            objVouFields.iAddToNet = Convert.ToByte(arrVATFeilds[i].VATInclusive ? 2 : 0);
                            objVouFields.iAddToStock = Convert.ToByte(arrVATFeilds[i].VATInclusive ? 2 : 0);
                            objVouFields.iFieldId = iFieldId;
                            // Inward types and types masked to 6400 debit iVatAccount unless the
                            // masked value is 1792. Masked 1792 and all other types debit
                            // iVatOutputAccount.
                            if (FConvert.IsItInwardVoucher(arrVATFeilds[i].VoucherType) || ((arrVATFeilds[i].VoucherType & 65280) == 6400))
                                if (((arrVATFeilds[i].VoucherType) & 65280) != 1792)
                                    objVouFields.iDebitAccount = iVatAccount;
                                else
                                    objVouFields.iDebitAccount = iVatOutputAccount;
                            else
                                objVouFields.iDebitAccount = iVatOutputAccount;

                            // Account posting is switched on only when the chosen account id is
                            // positive.
                            if (objVouFields.iDebitAccount > 0)
                            {
                                objVouFields.bPostToAccount = true;
                            }
                            iReturn = objvouwiz.SaveVoucherScreenFields(objVouFields, ref iUniId, iCompId);
                        }
                        // Same two-step lookup as for VAT, now for Taxable. When no shared Taxable
                        // field exists, iFieldId stays 0 and the field is created.
                        strSql = string.Format("SELECT iFieldId FROM cCore_Fields WHERE sCaption = 'Taxable' AND iFieldId > 300000");
                        dbcmd = objDatabase.GetSqlStringCommand(strSql);
                        iFieldId = Convert.ToInt32(objDatabase.ExecuteScalar(dbcmd));

                        if (iFieldId > 0)
                        {
                            strSql = string.Format("SELECT iFieldId FROM cCore_VoucherScreenFields{0} WHERE iUniqueId = {1} AND iVoucherType = {2}"
                                , strSuffix
                                , iFieldId
                                , arrVATFeilds[i].VoucherType);
                            dbcmd = objDatabase.GetSqlStringCommand(strSql);
                            iFieldId = Convert.ToInt32(objDatabase.ExecuteScalar(dbcmd));
                        }
                        if (iFieldId <= 0)
                        {
                            objVouFields = new VWVoucherFields();
                            objVouFields.iVoucherType = arrVATFeilds[i].VoucherType;
                            objVouFields.sCaption = "Taxable";
                            objVouFields.bBody = true;
                            objVouFields.iDataTypeId = Convert.ToByte(MasterDataType.Number);
                            objVouFields.FormulaBehaviour = 0;
                            objVouFields.iNoDecimal = 2;
                            objVouFields.fRoundOffTo = 0.01m;

                            // The preload is cut from the VAT formula: the text up to and
                            // including the first ')' is prefixed with '&'. For (x)*(100+y)/100,
                            // strtce is (x) and the preload is &(x).
                            int indexHier = strformu.IndexOf(')');


                            string strtce = string.Empty;
                            string strtce100 = string.Empty;

                            if (indexHier > 0)
                            {
                                strtce = strformu.Substring(0, indexHier + 1);
                                objVouFields.sPreload = "&" + strtce;
                            }
                            // For a formula containing 100+, the text from two characters past ')'
                            // up to the first '/' is appended after '-', and 'o' goes before the
                            // last character. So (x)*(100+y)/100 gives (x)-100+yo) and the preload
                            // &tce==1?(x):(x)-100+yo).
                            if (strformu.Contains("100+"))
                            {
                                int index_100 = strformu.IndexOf('/');
                                strtce100 = (strtce + "-" + strformu.Substring(indexHier + 3, index_100 - indexHier - 3));
                                strtce100 = strtce100.Insert(strtce100.Length - 1, "o");
                                objVouFields.sPreload = "&tce==1?" + strtce + ":" + strtce100;
                            }
                            // Position 3 and add-to values of 2 are fixed for a new Taxable field,
                            // whatever VATInclusive says.
                            objVouFields.iPosition = 3;
                            objVouFields.iAddToNet = 2;
                            objVouFields.iAddToStock = 2;
                            iReturn = objvouwiz.SaveVoucherScreenFields(objVouFields, ref iUniId, iCompId);
                        }
                        else if (!string.IsNullOrEmpty(strformu))
                        {
                            //this will reset the prefill value for the Taxable field, if the formula or tax code has been changed, on the previous erp version.
                            int indexHier = strformu.IndexOf(')');
                            string strtce = string.Empty;
                            string strtce100 = string.Empty;
                            string sprefil = string.Empty;
                            if (indexHier > 0)
                            {
                                strtce = strformu.Substring(0, indexHier + 1);
                                sprefil = "&" + strtce;
                            }
                            if (strformu.Contains("100+"))
                            {
                                int index_100 = strformu.IndexOf('/');
                                strtce100 = (strtce + "-" + strformu.Substring(indexHier + 3, index_100 - indexHier - 3));
                                strtce100 = strtce100.Insert(strtce100.Length - 1, "o");
                                // This conditional preload tests tc==8, while the one built when
                                // creating the field tests tce==1.
                                sprefil = "&tc==8?" + strtce + ":" + strtce100;
                            }
                            // The preload goes in as a parameter while the suffix and field id are
                            // formatted into the text; the row is matched by screen field id
                            // alone.
                            dbcmd = objDatabase.GetSqlStringCommand(string.Format("UPDATE cCore_VoucherScreenFields{0} SET sPreload = @sPreload WHERE iFieldId = {1}", strSuffix, iFieldId));
                            objDatabase.AddInParameter(dbcmd, "@sPreload", DbType.String, sprefil);
                            objDatabase.ExecuteNonQuery(dbcmd);
                        }

                        // For masked types 768 or 1280 whose voucher row has bUpdateFA set, a
                        // Permit No header text field is added unless a count by field name finds
                        // one.
                        if (((arrVATFeilds[i].VoucherType & 65280) == 768) || ((arrVATFeilds[i].VoucherType & 65280) == 1280))
                        {
                            if (Convert.ToBoolean(objDatabase.ExecuteScalar(CommandType.Text, string.Format("SELECT bUpdateFA from cCore_Vouchers{0} WHERE iVoucherType = {1}", strSuffix, arrVATFeilds[i].VoucherType))))
                            {
                                strSql = string.Format("SELECT COUNT(iFieldId) FROM cCore_VoucherFields{0} WHERE iVoucherType = {1} AND bHeader = 1 AND sFieldName = 'PermitNo'"
                                    , strSuffix
                                    , arrVATFeilds[i].VoucherType
                                    );
                                dbcmd = objDatabase.GetSqlStringCommand(strSql);
                                iFieldId = Convert.ToInt32(objDatabase.ExecuteScalar(dbcmd));

                                if (iFieldId == 0)
                                {
                                    objVouFields = new VWVoucherFields();
                                    objVouFields.iVoucherType = arrVATFeilds[i].VoucherType;
                                    objVouFields.sCaption = "Permit No";
                                    objVouFields.sFieldName = "PermitNo";
                                    objVouFields.bBody = false;
                                    objVouFields.sColumnToType = "nvarchar(30)";
                                    objVouFields.sDataType = Convert.ToString(MasterDataType.String);
                                    objVouFields.iDataTypeId = Convert.ToByte(MasterDataType.String);
                                    objvouwiz.SaveVoucherFields(objVouFields, iCompId);
                                }
                            }

                        }
   
                        // iFieldId holds the last value assigned above: the Permit No count when
                        // that check ran, otherwise the Taxable screen field id. The POS procedure
                        // runs only when that value is 0 or less and the type is exactly 3331,
                        // 5632 or 1792.
                        if (bPOS == true && iFieldId <= 0 && ((arrVATFeilds[i].VoucherType == 3331) || (arrVATFeilds[i].VoucherType == 5632) || (arrVATFeilds[i].VoucherType == 1792)))
                        {
                            //CALLING FOR POS for creating VAT = Vatrt*Vatdt values in customization
                            dbcmd = objDatabase.GetStoredProcCommand("pPos_CreateVATInCustomization");
                            objDatabase.AddInParameter(dbcmd, "@sName", DbType.String, "VAT");
                            objDatabase.AddInParameter(dbcmd, "@iVoucherType", DbType.Int32, arrVATFeilds[i].VoucherType);
                            objDatabase.AddInParameter(dbcmd, "@bVATInclusive", DbType.Boolean, arrVATFeilds[i].VATInclusive);
                            Convert.ToInt32(objDatabase.ExecuteNonQuery(dbcmd));
                        }
                    }
                    else
                    {
                        // In the non-inventory case, a VAT body field that already exists is left
                        // as it is and the loop moves on to the next entry.
                        strSql = string.Format("SELECT iFieldId FROM cCore_VoucherFields{0} WHERE iVoucherType = {1} AND bHeader = 0 AND sFieldName = 'VAT'"
                                , strSuffix
                                , arrVATFeilds[i].VoucherType
                                );
                        dbcmd = objDatabase.GetSqlStringCommand(strSql);
                        iFieldId = Convert.ToInt32(objDatabase.ExecuteScalar(dbcmd));
                        if (iFieldId > 0)
                            continue;

                        // New body VAT field stored as numeric(28,10), with two decimals and
                        // account posting.
                        objVouFields = new VWVoucherFields();
                        objVouFields.iVoucherType = arrVATFeilds[i].VoucherType;
                        objVouFields.sCaption = "VAT";
                        objVouFields.sFieldName = "VAT";
                        objVouFields.bBody = true;
                        objVouFields.iNoDecimal = 2;
                        objVouFields.sColumnToType = "numeric (28,10)";
                        objVouFields.sDataType = Convert.ToString(MasterDataType.Number);
                        objVouFields.iDataTypeId = Convert.ToByte(MasterDataType.Number);
                        // Masked 4608 debits iVatOutputAccount and credits iVatAdvAccount, and
                        // masked 4864 debits iVatAccount and credits iVatPurAdvAccount. Any other
                        // type debits iVatAccount and leaves the credit account unset.
                        if ((arrVATFeilds[i].VoucherType & 65280) == 4608)
                            objVouFields.iDebitAccount = iVatOutputAccount;
                        else
                            objVouFields.iDebitAccount = iVatAccount;
                        if ((arrVATFeilds[i].VoucherType & 65280) == 4608)
                            objVouFields.iCreditAccount = iVatAdvAccount;
                        else if ((arrVATFeilds[i].VoucherType & 65280) == 4864)
                            objVouFields.iCreditAccount = iVatPurAdvAccount;
                        objVouFields.bPostToAccount = true;
                        objVouFields.iPosition = 3;
                        iReturn = objvouwiz.SaveVoucherFields(objVouFields, iCompId);
                    }
                }
            }
            catch
            {
                // An exception from any entry ends the whole loop and is reported only as -1; its
                // message is not kept.
                return -1;
            }
            return 0;
        }
        #endregion

        #region Interface Functions

        /// <summary>
        /// Returns the sPreload of the first matching VAT body field of integer or number type, or
        /// an empty string when no row matches or IsInventory is false. When the query fails it
        /// returns the exception message in the same string.
        /// </summary>
        public string VATPreloadValue(int iVoucherId, bool IsInventory, int iCompId)
        {
            Database objDatabase = null;
            DbCommand dbcmd = null;
            string strSql = string.Empty;
            string sErr = "";

            try
            {
                objDatabase = DatabaseWrapper.GetDatabase(iCompId, -1, false);

                if (IsInventory == true)
                {
                    // bFooter = 0 limits the match to body fields, and the join on cCore_Fields
                    // matches the VAT field by caption, not by id.
                    strSql = string.Format(@"SELECT sPreload FROM cCore_VoucherScreenFields{0} v
                                            JOIN cCore_Fields c on v.iUniqueId = c.iFieldId
                                            WHERE v.iVoucherType = {1} AND v.bFooter = 0 AND c.sCaption = 'VAT' AND iDataTypeId in ( {2} , {3})", FConvert.GetSuffix(iCompId),
                  iVoucherId, ((int)MasterDataType.Integer), ((int)MasterDataType.Number));
                    dbcmd = objDatabase.GetSqlStringCommand(strSql);
                    sErr = Convert.ToString(objDatabase.ExecuteScalar(dbcmd));
                }
            }
            catch (System.Exception ex)
            {
                sErr = ex.Message;
            }

            return sErr;
        }

        /// <summary>
        /// Returns one entry per voucher row with bInventory = 1: ID is the voucher type, Name its
        /// name, and Tag tells whether bit 0x100000 of iInvFlag is set. On failure, one more entry
        /// is added whose Name holds the exception message and whose ID is not assigned.
        /// </summary>
        public IdNamePair[] LoadInventoryVouchers(int iComp)
        {
            List<IdNamePair> arrVouchers = new List<IdNamePair>();
            DbCommand dbcmd = null;
            IDataReader objDataReader = null;
            string strSql = string.Empty;
            IdNamePair objiddata = new IdNamePair();
            try
            {
                Database objDatabase = DatabaseWrapper.GetDatabase(iComp, -1, false);
                // The CASE turns the masked flag into 0 or 1 and treats a null iInvFlag as 0, so
                // Convert.ToBoolean can read it directly.
                strSql = string.Format(@"SELECT iVoucherType,sName,CASE WHEN ISNULL(iInvFlag & 0x100000, 0) = 0 THEN 0 ELSE 1 END [iInvFlag] FROM cCore_Vouchers{0} WHERE bInventory = 1"
                                       , FConvert.GetSuffix(iComp));
                dbcmd = objDatabase.GetSqlStringCommand(strSql);
                objDataReader = objDatabase.ExecuteReader(dbcmd);

                while (objDataReader.Read())
                {
                    objiddata = new IdNamePair();
                    objiddata.ID = Convert.ToInt32(objDataReader["iVoucherType"]);
                    objiddata.Name = Convert.ToString(objDataReader["sName"]);
                    objiddata.Tag = Convert.ToBoolean(objDataReader["iInvFlag"]);
                    arrVouchers.Add(objiddata);
                }
                objDataReader.Close();
            }
            catch (Exception ex)
            {
                objiddata = new IdNamePair();
                objiddata.Name = ex.Message;
                arrVouchers.Add(objiddata);
            }
            finally
            {
                // The reader is closed only when reading completes. This closes the command's
                // connection when one is attached and still open, including after a failure.
                if (dbcmd != null && dbcmd.Connection != null && dbcmd.Connection.State != ConnectionState.Closed)
                {
                    dbcmd.Connection.Close();
                }
            }
            return arrVouchers.ToArray();
        }

        /// <summary>
        /// Each arrVouchers entry sets or clears bit 0x100000 of iInvFlag from its Tag. Each
        /// arrReserveStk entry updates or inserts iReserveStock from its Tag converted to int. On
        /// failure it returns false and stores the message in m_strCatchException.
        /// </summary>
        public bool UpdateInventoryVouchers(IdNamePair[] arrVouchers, IdNamePair[] arrReserveStk, int iComp)
        {
            System.Text.StringBuilder sQuery = new System.Text.StringBuilder();
            Database objDatabase = null;
            DbCommand dbcmd = null;
            DbConnection dbConn = null;
            string strSql = null;
            string strSuffix = FConvert.GetSuffix(iComp);
            try
            {
                objDatabase = DatabaseWrapper.GetDatabase(iComp, -1, false);
                dbConn = objDatabase.CreateConnection();
                dbConn.Open();
                for (int iCount = 0; iCount < arrVouchers.Length; iCount++)
                {
                    
                    // Tag goes through Convert.ToBoolean, so it must hold a bool or a value that
                    // converts to one.
                    if (Convert.ToBoolean(arrVouchers[iCount].Tag) == true)
                    {
                        sQuery.Append(string.Format("UPDATE cCore_Vouchers{0} SET iInvFlag |= 0X100000 WHERE iVoucherType = {1};", strSuffix, arrVouchers[iCount].ID));
                    }
                    else
                    {
                        // The mask is the 64-bit complement of 0x100000, so the AND clears that
                        // bit and keeps every other bit.
                        sQuery.Append(string.Format("UPDATE cCore_Vouchers{0} SET iInvFlag &= 0xffffffffffefffff WHERE iVoucherType = {1};", strSuffix, arrVouchers[iCount].ID));
                    }
                }

                for (int iCount = 0; iCount < arrReserveStk.Length; iCount++)
                {
                    // The existence check runs now, before any batched statement, so it sees the
                    // table as it was when the method started.
                    strSql = string.Format("select Count(*) from cCore_Vouchers{0} where iVoucherType = {1}", strSuffix, arrReserveStk[iCount].ID);
                    dbcmd = objDatabase.GetSqlStringCommand(strSql);
                    // An existing row gets its reserve stock updated; otherwise a row holding only
                    // the type and reserve stock is inserted.
                    if (Convert.ToInt32(objDatabase.ExecuteScalar(dbcmd)) > 0)
                        sQuery.Append(string.Format("Update cCore_Vouchers{0} set iReserveStock = {1} where iVoucherType = {2};", strSuffix, Convert.ToInt32(arrReserveStk[iCount].Tag), arrReserveStk[iCount].ID));
                    else
                        sQuery.Append(string.Format("insert into cCore_Vouchers{0} (iVoucherType,iReserveStock) values ({1},{2});", strSuffix, arrReserveStk[iCount].ID, Convert.ToInt32(arrReserveStk[iCount].Tag)));
                }
                // With both arrays empty nothing runs and the method still returns true.
                if (sQuery.Length > 0)
                {
                    dbcmd = objDatabase.GetSqlStringCommand(sQuery.ToString());
                    objDatabase.ExecuteNonQuery(dbcmd);
                }
            }
            catch (Exception ex)
            {
                m_strCatchException = ex.Message;
                return false;
            }
            finally
            {
                // dbConn is opened at the start and closed here on every path.
                if (dbConn != null)
                    dbConn.Close();
            }
            return true;
        }

        /// <summary>
        /// Gathers currency, Arap, numbering series and posting settings into one SQL batch and
        /// runs it once. Currency, Arap and posting rows are updated or inserted by voucher type,
        /// and series rows are replaced. Returns true after the batch runs, or false with
        /// m_strCatchException set when anything throws.
        /// </summary>
        public bool UpdateFinancialAccount(CurrencyPrefData[] arrCurrencyData, ArapPrefDate[] arrArapData, IdNamePair[] arrDocument, PostingPrefData[] arrPostingData, int iComp)
        {
            System.Text.StringBuilder sQuery = new System.Text.StringBuilder();
            List<string> arrSeriesFields = new List<string>();
            string strSql = string.Empty;
            string strSuffix = FConvert.GetSuffix(iComp);
            Database objDatabase = null;
            DbCommand dbcmd = null;
            DbConnection dbConn = null;
            int iCount = 0;
            try
            {
                objDatabase = DatabaseWrapper.GetDatabase(iComp, -1, false);
                dbConn = objDatabase.CreateConnection();
                dbConn.Open();
                iCount = 0;

                // The sections run in order: currency, Arap, series, posting. Each existence check
                // runs immediately, while its statement only joins the batch.
                for (; iCount < arrCurrencyData.Length; iCount++)
                {
                    strSql = string.Format("SELECT COUNT(*) FROM cCore_Vouchers{0} WHERE iVoucherType = {1}", strSuffix, arrCurrencyData[iCount].VoucherId);
                    dbcmd = objDatabase.GetSqlStringCommand(strSql);
                    if (Convert.ToInt32(objDatabase.ExecuteScalar(dbcmd)) > 0)
                    {
                        // iMiscFlag is written by the currency, Arap and posting sections. For a
                        // voucher found in several arrays, the posting section's value wins
                        // because its statement comes last in the batch.
                        sQuery.Append(string.Format("UPDATE cCore_Vouchers{0} SET iCurrencyPos = {1},bInputExchangeRate = {2}, bPostExchangeRateDiff = {3},iMiscFlag = {4} WHERE iVoucherType={5};",
                            strSuffix, arrCurrencyData[iCount].AddCurrency, arrCurrencyData[iCount].IsInputExchangeRate ? 1 : 0,
                            arrCurrencyData[iCount].IsPostExgRateDiff ? 1 : 0,arrCurrencyData[iCount].MiscFlag, arrCurrencyData[iCount].VoucherId));
                    }
                    else
                    {
                        sQuery.Append(string.Format("INSERT INTO cCore_Vouchers{0} (iVoucherType,iCurrencyPos,bInputExchangeRate,bPostExchangeRateDiff,iMiscFlag) VALUES ({1},{2},{3},{4},{5});",
                        strSuffix, arrCurrencyData[iCount].VoucherId, arrCurrencyData[iCount].AddCurrency,
                        arrCurrencyData[iCount].IsInputExchangeRate ? 1 : 0, arrCurrencyData[iCount].IsPostExgRateDiff ? 1 : 0, arrCurrencyData[iCount].MiscFlag));
                    }
                }

                iCount = 0;
                for (; iCount < arrArapData.Length; iCount++)
                {
                    strSql = string.Format("SELECT COUNT(*) FROM cCore_Vouchers{0} WHERE iVoucherType = {1}", strSuffix, arrArapData[iCount].VoucherId);
                    dbcmd = objDatabase.GetSqlStringCommand(strSql);
                    if (Convert.ToInt32(objDatabase.ExecuteScalar(dbcmd)) > 0)
                    {
                        sQuery.Append(string.Format("UPDATE cCore_Vouchers{0} SET iDueDate = {1},iARAPBillAdj = {2},iARAPOptions = {3},iMiscFlag = {4} WHERE iVoucherType = {5};",
                            strSuffix, arrArapData[iCount].DueDate, arrArapData[iCount].ArAp, arrArapData[iCount].ArapValues, arrArapData[iCount].MiscFlag, arrArapData[iCount].VoucherId));
                    }
                    else
                    {
                        sQuery.Append(string.Format("INSERT INTO cCore_Vouchers{0} (iVoucherType,iDueDate,iARAPBillAdj,iARAPOptions,iMiscFlag) VALUES ({1},{2},{3},{4},{5});",
                            strSuffix, arrArapData[iCount].VoucherId, arrArapData[iCount].DueDate, arrArapData[iCount].ArAp, arrArapData[iCount].ArapValues, arrArapData[iCount].MiscFlag));
                    }
                }

                iCount = 0;
                for (; iCount < arrDocument.Length; iCount++)
                {
                    strSql = string.Format("SELECT COUNT(*) FROM cCore_VoucherSeries{0} WHERE iVoucherType = {1}", strSuffix, arrDocument[iCount].ID);
                    dbcmd = objDatabase.GetSqlStringCommand(strSql);
                    int iVal = Convert.ToInt32(objDatabase.ExecuteScalar(dbcmd));

                    // Tag must hold the series array; any other value gives null here, and the
                    // loop below then throws and fails the whole call.
                    VWVoucherSeries[] arrNumbering = arrDocument[iCount].Tag as VWVoucherSeries[];
                    if (iVal > 0)
                    {
                        // Existing series rows are deleted before the new ones are inserted, so
                        // the stored series is replaced rather than merged; an empty array only
                        // deletes.
                        sQuery.Append(string.Format("DELETE FROM cCore_VoucherSeries{0} WHERE iVoucherType = {1};", strSuffix, arrDocument[iCount].ID));
                    }

                    for (int ij = 0; ij < arrNumbering.Length; ij++)
                    {
                        // Entries with an empty FieldValue or Type -1 are skipped. A null
                        // FieldValue passes this test and is sent as an empty string.
                        if (arrNumbering[ij].FieldValue != "" && (short)arrNumbering[ij].Type != -1)
                        {
                            // Each field value becomes a numbered parameter taken from
                            // arrSeriesFields.Count, which keeps names unique across documents. A
                            // first document with two entries uses @sField0 and @sField1, and the
                            // next starts at @sField2.
                            sQuery.Append(string.Format("INSERT INTO cCore_VoucherSeries{0} (iVoucherType,iSeq,iType,sField,iStartPos,iNumChars) VALUES ({1},{2},{3},@sField{4},{5},{6});",
                                strSuffix, arrDocument[iCount].ID, arrNumbering[ij].Sequence, (short)arrNumbering[ij].Type, arrSeriesFields.Count,
                                arrNumbering[ij].StartPosition, arrNumbering[ij].NumberOfChars));
                            arrSeriesFields.Add(arrNumbering[ij].FieldValue ?? string.Empty);
                        }
                    }
                }

                iCount = 0;
                for (; iCount < arrPostingData.Length; iCount++)
                {
                    strSql = string.Format("SELECT COUNT(*) FROM cCore_Vouchers{0} WHERE iVoucherType={1}", strSuffix, arrPostingData[iCount].VoucherType);
                    dbcmd = objDatabase.GetSqlStringCommand(strSql);
                    if (Convert.ToInt32(objDatabase.ExecuteScalar(dbcmd)) > 0)
                    {
                        sQuery.Append(string.Format("UPDATE cCore_Vouchers{0} SET bUpdateFA = {1},bUpdateInv = {2},bAccInLine = {3},bDetailedPosting = {4},bPostVAT = {5},bPostSalesTax = {6},bPostTDS = {7},bUpdateInvCanBeChanged = {8},iMiscFlag = {9} where iVoucherType = {10};",
                            strSuffix, arrPostingData[iCount].UpdateFA ? 1 : 0, arrPostingData[iCount].UpdateInv ? 1 : 0, arrPostingData[iCount].AccInLine ? 1 : 0,
                            arrPostingData[iCount].DetailedPosting ? 1 : 0, arrPostingData[iCount].PostVat ? 1 : 0, arrPostingData[iCount].PostSalesTax ? 1 : 0, arrPostingData[iCount].PostTDS ? 1 : 0, arrPostingData[iCount].UpdateInvCanbeChange ? 1 : 0, arrPostingData[iCount].MiscFlag, arrPostingData[iCount].VoucherType));
                    }
                    else
                    {
                        sQuery.Append(string.Format("INSERT INTO cCore_Vouchers{0} (iVoucherType,bUpdateFA,bUpdateInv,bAccInLine,bDetailedPosting,bPostVAT,bPostSalesTax,bPostTDS,bUpdateInvCanBeChanged,iMiscFlag) VALUES ({1},{2},{3},{4},{5},{6},{7},{8},{9},{10});",
                             strSuffix, arrPostingData[iCount].VoucherType, arrPostingData[iCount].UpdateFA ? 1 : 0, arrPostingData[iCount].UpdateInv ? 1 : 0, arrPostingData[iCount].AccInLine ? 1 : 0,
                             arrPostingData[iCount].DetailedPosting ? 1 : 0, arrPostingData[iCount].PostVat ? 1 : 0, arrPostingData[iCount].PostSalesTax ? 1 : 0, arrPostingData[iCount].PostTDS ? 1 : 0, arrPostingData[iCount].UpdateInvCanbeChange ? 1 : 0, arrPostingData[iCount].MiscFlag));
                    }
                }

                // The series parameters collected above are bound to the single batch command
                // before it runs.
                dbcmd = objDatabase.GetSqlStringCommand(sQuery.ToString());
                for (int iField = 0; iField < arrSeriesFields.Count; iField++)
                {
                    objDatabase.AddInParameter(dbcmd, "@sField" + iField, DbType.String, arrSeriesFields[iField]);
                }
                objDatabase.ExecuteNonQuery(dbcmd);
                return true;
            }
            catch (Exception ex)
            {
                m_strCatchException = ex.Message;
                return false;
            }
            finally
            {
                if (dbConn != null)
                    dbConn.Close();
            }
        }

        #endregion
    }
}
