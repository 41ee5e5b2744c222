/*
 * Switches on the warehouse module, or its 3PL variant, for a company's current year by setting
 * one bit in the company details row, then builds the Logistics menu tree, its vouchers and their
 * extra fields with direct SQL. EnableWMS reads the year, a criteria preference, the highest
 * voucher order and the highest menu ids once. It then hands out new ids by incrementing local
 * counters as each header, voucher or entry is written. The latest group header id is the parent
 * of the entries after it, so statement order shapes the tree. Vouchers are created through
 * CreateVoucher and extra columns through SaveVoucherExtraFields.
 */
using System;
using Focus.Common.DataStructs;

using System.Linq;
using System.Data;
using System.Data.SqlClient;
using Focus.TranSettings.DataStructs;
using Focus.DatabaseFactory;
using Microsoft.Practices.EnterpriseLibrary.Data;
namespace Focus.TranSettings.BL
{
    public partial class VoucherWiz : FBase, IVoucherWiz
    {
        #region WMS Enable
        /// <summary>
        /// Returns true in two cases: when the requested bit is already set, in which case it does
        /// nothing else, and after a completed setup. A failing statement outside the header try
        /// blocks ends the method with an exception instead. b3PL chooses which bit is tested and
        /// set, and it adds six extra fields to each of the ASN and RTS vouchers.
        /// </summary>
        public bool EnableWMS(int iLoginId, int iCompId, bool b3PL = false)
        {
            // Every query and statement below runs against this one Database object for the
            // company.
            Database db = DatabaseWrapper.GetDatabase(iCompId);
            // The year id selects the company details row. It is also the suffix of the
            // cCore_PreferenceVal_ table that is read and written further down, so both refer to
            // the same year.
            int iYearId = Common.DataStructs.FConvert.GetYearId(iCompId);
            // iModulesImplemented is a bit set. Reading it first lets the method return before
            // changing anything when the requested module is already on.
            int ModImp = Convert.ToInt32(db.ExecuteScalar(CommandType.Text, string.Format("select iModulesImplemented from tCore_Company_Details  with (ReadUncommitted) where iYearId = {0}", iYearId)));
            // Each mode tests only its own bit. With b3PL true and only 512 set, the test fails
            // and the whole setup runs again. ModImp 262656 (512 + 262144) returns here for either
            // mode.
            if (!b3PL && (ModImp & 512) > 0) //Wms
                return true;
            else if (b3PL && (ModImp & 262144) > 0)//3Pl
                return true;

            // The criteria preference for this year (category 0, field 1) is read once and passed
            // unchanged to every CreateVoucher call. If no row matches, ExecuteScalar yields null
            // and Convert.ToInt32 turns it into 0.
            int iCriteriaType = Convert.ToInt32(db.ExecuteScalar(CommandType.Text, string.Format("select iValue from cCore_PreferenceVal_{0}  with (ReadUncommitted) where iCategory = {1} and iFieldId = {2}", iYearId, 0, 1)));
            // The bitwise OR sets the chosen bit and leaves the other module bits as they were;
            // for example, 512 becomes 262656 when 3PL is added. This runs before any menu or
            // voucher is created, so a failure later still leaves the bit set, and the next call
            // then stops at the early return.
            string sql = string.Format("update tCore_Company_Details set iModulesImplemented = iModulesImplemented | {0} where iYearId = {1}", b3PL ? 262144 : 512, iYearId); // Wms or 3pl

            db.ExecuteNonQuery(CommandType.Text, sql);
            // New vouchers are ordered after every existing one. Each CreateVoucher gets
            // ++iGatePassOrder, so with a current maximum of 40 the ASN gets 41, RTS 42, and so on
            // in call order.
            int iGatePassOrder = Convert.ToInt32(db.ExecuteScalar(CommandType.Text, string.Format("select max(iVoucherOrder) from cCore_Vouchers{0} with (ReadUncommitted) ", GetSuffix(iCompId))));
            // Submenu ids are handed out by incrementing this value from the current maximum in
            // the 2001–2999 band. For example, a maximum of 2100 makes the Inward Flow group 2101
            // and the ASN entry 2102. If the band is empty, ISNULL gives 2000 and ids start at
            // 2001. Nothing here checks for reaching 2999 or for clashes with ids created by
            // other code.
            int iMenuId = Convert.ToInt32(db.ExecuteScalar(CommandType.Text, string.Format("select ISNULL(max(iMenuId),2000) from mCore_Menu  with (ReadUncommitted) where iMenuId between 2001 and 2999")));
            // Only this one language id receives captions, and every cCore_MenuLanguages insert
            // below uses it. The query has no ORDER BY, so the row chosen is whichever the server
            // returns first.
            int iLanguageId = Convert.ToInt32(db.ExecuteScalar(CommandType.Text, string.Format("select top 1 iLanguageId from cCore_LanguageSupported with (ReadUncommitted) ")));

            // Logistics takes the next id after the highest menu id strictly between 200 and 500;
            // a maximum of 310 gives 311. At least one menu must exist in that range, because a
            // NULL maximum cannot be converted to an int.
            int logisticsId = Convert.ToInt32(db.ExecuteScalar(CommandType.Text, string.Format("select max(iMenuId)+1 from mCore_Menu  with (ReadUncommitted) " +
                " where iMenuId>200 and iMenuId<500"))); // So that Logistics menu will get shown first

            // The top-level Logistics row is a group (bGroup 1). Every flow header below, and the
            // Stock Check voucher, use logisticsId as their parent, so this row is written before
            // them. It sits outside any try block, so a failure here stops the method.
            db.ExecuteNonQuery(CommandType.Text,  string.Format(@"insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup)
                                                                values({0},'mnuLogistics','Logistics',3,'',137,0,'',0,0,1)",logisticsId));
            // Each menu row written directly in this method is followed by a caption insert keyed
            // by the same id and the single language id.
            db.ExecuteNonQuery(CommandType.Text, string.Format("insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values ({0}, {1}, '{2}')", logisticsId, iLanguageId, "Logistics"));

            // iMenuIndex stays 0 and is used only as the Inward Flow header's position. Later
            // headers pass the literal positions 1, 2, 3, 4, 6 and 7, and the Stock Check voucher
            // takes 5.
            int iMenuIndex = 0;
            //Create Inward Flow Menu
            int iMainMenuId = 0;
            // Headers draw from the same counter as the items, so each header precedes its own
            // entries in id order. iMainMenuId keeps the header id as the parent for the entries
            // that follow until the next header replaces it.
            iMainMenuId = ++iMenuId;
            // A failed header insert is caught and not rethrown. The entries that follow are still
            // created with iMainMenuId as their parent, whether or not the header row was written.
            try
            {
                db.ExecuteNonQuery(CommandType.Text, string.Format(@"INSERT INTO mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup) VALUES 
						({0}, '{1}', '{2}', {3}, '', {4}, 0, '', 1, {5}, 1)", iMainMenuId, "mnuInwardFlow", "Inward Flow", iMenuIndex, logisticsId, 0));
                // iMenuId equals iMainMenuId here, because the pre-increment above assigned both.
                db.ExecuteNonQuery(CommandType.Text, string.Format("insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values ({0}, {1}, '{2}')", iMenuId, iLanguageId, "Inward Flow"));
            }
            catch (Exception ex)
            {
                // Only the last caught message survives, since each header catch below overwrites
                // this field.
                m_strCatchException = ex.Message;
            }
            // Sets category 8, field 13 of this year's preference table to 1, inserting the row if
            // it is missing. The argument list repeats values: placeholders 0, 2 and 5 are the
            // year id, 1, 3 and 6 are 8, and 4 and 7 are 13. The insert has no column list, so it
            // relies on the table's columns being category, field, value in that order.
            sql = string.Format(@"if not exists (select iValue from cCore_PreferenceVal_{0} where iCategory = {1} and iFieldId = {4})
	                        insert into cCore_PreferenceVal_{2} values({3}, {4}, 1)
                        else
	                        update cCore_PreferenceVal_{5} set iValue = 1 where iCategory = {6} and iFieldId = {7}
                        ", iYearId, 8, iYearId, 8, 13, iYearId, 8, 13);
            db.ExecuteNonQuery(CommandType.Text, sql);
            //ASN
            CreateVoucher(8960, "ASN", "Asn", ++iGatePassOrder, false, false, true, ++iMenuId, iMainMenuId, 0, iLanguageId, db, iYearId, iCriteriaType);
            //Rts
			CreateVoucher(9216, "RTS", "Rts", ++iGatePassOrder, false, true, true, ++iMenuId, iMainMenuId, 
				1, iLanguageId, db, iYearId, iCriteriaType);

            // 3PL mode adds fields to the ASN (8960) and RTS (9216) vouchers created just above.
            // Each voucher gets four header fields (bBody false, orders 0 to 3) and two line
            // fields (bBody true, orders 0 and 1). RTS Cross Doc, created next, does not receive
            // them.
            if (b3PL)
            {
                // The text fields pair an nvarchar(60) column with iMaxSize 60. The BOE Date field
                // uses an int column and sets no size.
                VWVoucherFields[] fields = new VWVoucherFields[]{
                    new VWVoucherFields{iVoucherType = 8960, bBody = false, iFieldOrder = 0, bDefault = true, sGroupName = "", sFieldName = "sBOE", sCaption = "BOE", iDataTypeId = 0, sColumnToType = "nvarchar(60)", iMaxSize = 60},
                    new VWVoucherFields{iVoucherType = 8960, bBody = false, iFieldOrder = 1, bDefault = true, sGroupName = "", sFieldName = "sBOL", sCaption = "BOL", iDataTypeId = 0, sColumnToType = "nvarchar(60)", iMaxSize = 60},
                    new VWVoucherFields{iVoucherType = 8960, bBody = false, iFieldOrder = 2, bDefault = true, sGroupName = "", sFieldName = "iBOEDate", sCaption = "BOE Date", iDataTypeId = 4, sColumnToType = "int"},
                    new VWVoucherFields{iVoucherType = 8960, bBody = false, iFieldOrder = 3, bDefault = true, sGroupName = "", sFieldName = "sContainerNo", sCaption = "Container No", iDataTypeId = 0, sColumnToType = "nvarchar(60)", iMaxSize = 60},
                    new VWVoucherFields{iVoucherType = 8960, bBody = true, iFieldOrder = 0, bDefault = true, sGroupName = "", sFieldName = "sHarmonizedCode", sCaption = "Harmonized Code", iDataTypeId = 0, sColumnToType = "nvarchar(60)", iMaxSize = 60},
                    new VWVoucherFields{iVoucherType = 8960, bBody = true, iFieldOrder = 1, bDefault = true, sGroupName = "", sFieldName = "sCountryOfOrigin", sCaption = "Country Of Origin", iDataTypeId = 0, sColumnToType = "nvarchar(60)", iMaxSize = 60},
                    new VWVoucherFields{iVoucherType = 9216, bBody = false, iFieldOrder = 0, bDefault = true, sGroupName = "", sFieldName = "sBOE", sCaption = "BOE", iDataTypeId = 0, sColumnToType = "nvarchar(60)", iMaxSize = 60},
                    new VWVoucherFields{iVoucherType = 9216, bBody = false, iFieldOrder = 1, bDefault = true, sGroupName = "", sFieldName = "sBOL", sCaption = "BOL", iDataTypeId = 0, sColumnToType = "nvarchar(60)", iMaxSize = 60},
                    new VWVoucherFields{iVoucherType = 9216, bBody = false, iFieldOrder = 2, bDefault = true, sGroupName = "", sFieldName = "iBOEDate", sCaption = "BOE Date", iDataTypeId = 4, sColumnToType = "int"},
                    new VWVoucherFields{iVoucherType = 9216, bBody = false, iFieldOrder = 3, bDefault = true, sGroupName = "", sFieldName = "sContainerNo", sCaption = "Container No", iDataTypeId = 0, sColumnToType = "nvarchar(60)", iMaxSize = 60},
                    new VWVoucherFields{iVoucherType = 9216, bBody = true, iFieldOrder = 0, bDefault = true, sGroupName = "", sFieldName = "sHarmonizedCode", sCaption = "Harmonized Code", iDataTypeId = 0, sColumnToType = "nvarchar(60)", iMaxSize = 60},
                    new VWVoucherFields{iVoucherType = 9216, bBody = true, iFieldOrder = 1, bDefault = true, sGroupName = "", sFieldName = "sCountryOfOrigin", sCaption = "Country Of Origin", iDataTypeId = 0, sColumnToType = "nvarchar(60)", iMaxSize = 60}
            
            };
                // The fields are saved through a separate VoucherWiz instance, one field per call,
                // in array order.
                VoucherWiz vwl = new VoucherWiz();
                for (int i = 0; i < fields.Length; i++)
                {
                    vwl.SaveVoucherExtraFields(fields[i], iCompId);
                }
            }
            
            // Each CreateVoucher call pre-increments both counters in argument order. The voucher
            // takes the next voucher order and the next menu id, with the current header as parent
            // and the literal after it as position. From a 2100 menu start, RTS Cross Doc gets
            // 2104, after ASN 2102 and RTS 2103.
            CreateVoucher(9217, "RTS Cross Doc", "RtsCd", ++iGatePassOrder, false, true, true, ++iMenuId, iMainMenuId, 
				1, iLanguageId, db, iYearId, iCriteriaType);
            //Put Away
            CreateVoucher(9472, "Put Away", "Paw", ++iGatePassOrder, false, false, true, ++iMenuId, iMainMenuId, 2, iLanguageId, db, iYearId, iCriteriaType);
            //Put Away Confirm
            CreateVoucher(9728, "Put Away Confirmation", "Pawc", ++iGatePassOrder, false, true, true, ++iMenuId, iMainMenuId, 3, iLanguageId, db, iYearId, iCriteriaType);

            // The allocation entries are plain items (bGroup 0) under Inward Flow; from the 2100
            // start, Allocate ASN gets 2107, after Put Away 2105 and its confirmation 2106. Each
            // menu row and its mSec_MenuSpecificRights rows are sent to the server as one batch.
            iMenuId++;
            // Every non-group menu row written directly here gets action 1. The linewise entries
            // also get 75, and some Move, Cycle Count and Miscellaneous entries get further
            // actions.
            db.ExecuteNonQuery(CommandType.Text, string.Format(@"insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup)
                                                    values({0},'mnuAllocateASNUsers','Allocate ASN',4,'',{1},0,'',15,6,0)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},1)", iMenuId, iMainMenuId));
            db.ExecuteNonQuery(CommandType.Text, string.Format("insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values ({0}, {1}, '{2}')", iMenuId, iLanguageId, "Allocate ASN"));

            iMenuId++;
            // The caption insert shares this line with the menu batch, and both use the id just
            // incremented.
            db.ExecuteNonQuery(CommandType.Text, string.Format(@"insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup)
                                                    values({0},'mnuAllocatePAUsers','Allocate Put Away',5,'',{1},0,'',15,16,0)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},1)", iMenuId, iMainMenuId)); db.ExecuteNonQuery(CommandType.Text, string.Format("insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values ({0}, {1}, '{2}')", iMenuId, iLanguageId, "Allocate Put Away"));


            iMenuId++;
            // The positions are literals and not derived from the counter: this entry uses 6 and
            // the next one 8. A new entry needs its index chosen by hand.
            db.ExecuteNonQuery(CommandType.Text, string.Format(@"insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup)
                                                    values({0},'mnuAllocateASNUsersLinewise','Allocate ASN Linewise',6,'',{1},0,'',15,17,0)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},1)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},75) ", 
                                                    iMenuId, iMainMenuId)); // For User Multi Selection

            // The caption is a separate statement after the batch, so the menu row already exists
            // when its caption is written.
            db.ExecuteNonQuery(CommandType.Text, string.Format("insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values ({0}, {1}, '{2}')",
                                                                    iMenuId, iLanguageId, "Allocate ASN Linewise"));


            iMenuId++;
            db.ExecuteNonQuery(CommandType.Text, string.Format(@"insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup)
                                                    values({0},'mnuAllocatePAUsersLinewise','Allocate Put Away Linewise',8,'',{1},0,'',15,21,0)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},1)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},75) ", iMenuId, iMainMenuId)); // For User Multi Selection
            db.ExecuteNonQuery(CommandType.Text, string.Format("insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values ({0}, {1}, '{2}')", iMenuId, iLanguageId, "Allocate Put Away Linewise"));

            //Move Flow
            try
            {
                // From the 2100 start, the Inward Flow block ends at 2110, so Move Flow becomes
                // 2111 and becomes the parent for the entries after it.
                iMainMenuId = ++iMenuId;
                // Flow headers are bGroup 1 rows of iType 1 under logisticsId. Their position
                // among the flows is passed as a literal, 1 here.
                db.ExecuteNonQuery(CommandType.Text, string.Format(@"INSERT INTO mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup) VALUES 
						({0}, '{1}', '{2}', {3}, '', {4}, 0, '', 1, {5}, 1)", iMainMenuId, "mnuMoveFlow", "Move Flow", 1, logisticsId, 0));
                db.ExecuteNonQuery(CommandType.Text, string.Format("insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values ({0}, {1}, '{2}')", iMenuId, iLanguageId, "Move Flow"));
            }
            catch (Exception ex)
            {
                m_strCatchException = ex.Message;
            }
            //Move Request
            CreateVoucher(9984, "Move Request", "Mvr", ++iGatePassOrder, false, false, true, ++iMenuId, iMainMenuId, 0, iLanguageId, db, iYearId, iCriteriaType);

            // One VoucherWiz instance and one VWVoucherFields object are reused below. A field is
            // saved, its iVoucherType is changed, and it is saved again for the next voucher.
            VoucherWiz vw = new VoucherWiz();
            // ToSkid is a line field (bBody true) of data type 14. Its value comes from
            // tCore_Skid_0, storing iId and showing sSkidNo.
            VWVoucherFields vwm = new VWVoucherFields()
            {
                iVoucherType = 9984,
                bBody = true,
                iFieldOrder = 0,
                bDefault = true,
                sGroupName = "",
                sFieldName = "ToSkid",
                sCaption = "To Skid",
                iDataTypeId = 14,
                sColumnToType = "int",
                sExternalTableName = "tCore_Skid_0",
                sExternalValueMember = "iId",
                sExternalDisplayMember = "sSkidNo",
                sMandatoryFields = "iId"
            };
            // Saved for Move Request right after that voucher is created; the same object is then
            // retargeted to Move Confirmation.
            vw.SaveVoucherExtraFields(vwm, iCompId);

            //Mve Confirm
            CreateVoucher(10240, "Move Confirmation", "Mvc", ++iGatePassOrder, false, true, true, ++iMenuId, iMainMenuId, 1, iLanguageId, db, iYearId, iCriteriaType);
            // Only iVoucherType changes, so Move Confirmation gets a ToSkid field identical in
            // every other property.
            vwm.iVoucherType = 10240;
            vw.SaveVoucherExtraFields(vwm, iCompId);



            // Move Flow's remaining entries follow its two vouchers: positions 2 to 4 come after
            // the vouchers at 0 and 1. From the 2100 start they take 2114 to 2116.
            iMenuId++;
            db.ExecuteNonQuery(CommandType.Text, string.Format(@"insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup)
                                                    values({0},'mnuAllocateMVUsersLinewise','Allocate Move Linewise',2,'',{1},0,'',15,22,0)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},1)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},75) ", iMenuId, iMainMenuId)); // For User Multi Selection
            db.ExecuteNonQuery(CommandType.Text, string.Format("insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values ({0}, {1}, '{2}')",
                                                                    iMenuId, iLanguageId, "Allocate Move Linewise"));

            iMenuId++;
            // One to Many and Many to One use iType 23 instead of the 15 used by the allocation
            // entries, and they add action 85 to actions 1 and 75.
            db.ExecuteNonQuery(CommandType.Text, string.Format(@"insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup)
                                                    values({0},'mnuOneToManyMove','One to Many',3,'',{1},0,'',23,4,0)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},1) 
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},75) 
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},85) ", iMenuId, iMainMenuId));
            db.ExecuteNonQuery(CommandType.Text, string.Format("insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values ({0}, {1}, '{2}')",
																	iMenuId, iLanguageId, "One to Many"));

            iMenuId++;
            db.ExecuteNonQuery(CommandType.Text, string.Format(@"insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup)
                                                    values({0},'mnuManyToOne','Many to One',4,'',{1},0,'',23,5,0)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},1)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},75) 
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},85) ", iMenuId, iMainMenuId));
            db.ExecuteNonQuery(CommandType.Text, string.Format("insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values ({0}, {1}, '{2}')",
																	iMenuId, iLanguageId, "Many to One"));

            //Replenishment Flow
            try
            {
                // Replenishment Flow header at position 2. From the 2100 start it takes 2117,
                // after Move Flow's six ids 2111 to 2116.
                iMainMenuId = ++iMenuId;
                db.ExecuteNonQuery(CommandType.Text, string.Format(@"INSERT INTO mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup) VALUES 
						({0}, '{1}', '{2}', {3}, '', {4}, 0, '', 1, {5}, 1)", iMainMenuId, "mnuReplenishmentFlow", "Replenishment Flow", 2, logisticsId, 0));
                db.ExecuteNonQuery(CommandType.Text, string.Format("insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values ({0}, {1}, '{2}')", iMenuId, iLanguageId, "Replenishment Flow"));
            }
            catch (Exception ex)
            {
                m_strCatchException = ex.Message;
            }
            //Replenishment Request
            CreateVoucher(10496, "Replenishment Request", "Repr", ++iGatePassOrder, false, false, true, ++iMenuId, iMainMenuId, 0, iLanguageId, db, iYearId, iCriteriaType);

            //Replenishment Confirmation
            CreateVoucher(10752, "Replenishment Confirmation", "Repc", ++iGatePassOrder, false, true, true, ++iMenuId, iMainMenuId, 1, iLanguageId, db, iYearId, iCriteriaType);

            // Only the linewise allocation entry is placed under Replenishment Flow. The plain
            // Allocate Replenishment entry is written further down, when iMainMenuId already holds
            // Outward Flow, so it becomes Outward Flow's child.
            iMenuId++;
            db.ExecuteNonQuery(CommandType.Text, string.Format(@"insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup)
                                                    values({0},'mnuAllocatePCUsersLinewise','Allocate Replenishment Linewise',2,'',{1},0,'',15,20,0)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},1)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},75) ", iMenuId, iMainMenuId)); // For User Multi Selection
            db.ExecuteNonQuery(CommandType.Text, string.Format("insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values ({0}, {1}, '{2}')",
                                                                    iMenuId, iLanguageId, "Allocate Replenishment Linewise"));

            //Outward Flow
            try
            {
                // Outward Flow header at position 3. From the 2100 start it is 2121, and its four
                // vouchers take 2122 to 2127.
                iMainMenuId = ++iMenuId;
                db.ExecuteNonQuery(CommandType.Text, string.Format(@"INSERT INTO mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup) VALUES 
						({0}, '{1}', '{2}', {3}, '', {4}, 0, '', 1, {5}, 1)", iMainMenuId, "mnuOutwardFlow", "Outward Flow", 3, logisticsId, 0));
                db.ExecuteNonQuery(CommandType.Text, string.Format("insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values ({0}, {1}, '{2}')", iMenuId, iLanguageId, "Outward Flow"));
            }
            catch (Exception ex)
            {
                m_strCatchException = ex.Message;
            }

            //Pick List
            CreateVoucher(11008, "Pick List", "Pkl", ++iGatePassOrder, false, false, true, ++iMenuId, iMainMenuId, 0, iLanguageId, db, iYearId, iCriteriaType);

            // The cross-dock vouchers use the type one above their base (9217 after 9216, 11009
            // after 11008, 11265 after 11264), and each takes the next order and menu id in call
            // order.
            CreateVoucher(11009, "Pick List Cross Doc", "PklCd", ++iGatePassOrder, false, false, true, ++iMenuId, iMainMenuId, 0, iLanguageId, db, iYearId, iCriteriaType);

            //Pick Confirmation
            CreateVoucher(11264, "Pick Confirmation", "Pkc", ++iGatePassOrder, false, true, true, ++iMenuId, iMainMenuId, 1, iLanguageId, db, iYearId, iCriteriaType);
            // Adds action 326 to the Pick Confirmation menu. This line must stay between the two
            // CreateVoucher calls: iMenuId still holds Pick Confirmation's id (2124 from the 2100
            // start), and after the next call it would hold the cross-dock entry's id. With no
            // column list, the insert depends on the table's column order.
            db.ExecuteNonQuery(CommandType.Text, string.Format("insert into mSec_MenuSpecificRights values({0}, 326)", iMenuId));

            //Pick Confirmation Cross Doc
            CreateVoucher(11265, "Pick Confirmation Cross Doc", "PkcCd", ++iGatePassOrder, false, true, true, ++iMenuId, iMainMenuId, 1, iLanguageId, db, iYearId, iCriteriaType);

            //Dispatch Request
            CreateVoucher(11520, "Dispatch Request", "Dspr", ++iGatePassOrder, false, false, true, ++iMenuId, iMainMenuId, 2, iLanguageId, db, iYearId, iCriteriaType);

            //Dispatch Confirmation
            CreateVoucher(11776, "Dispatch Confirmation", "Dspc", ++iGatePassOrder, false, true, true, ++iMenuId, iMainMenuId, 3, iLanguageId, db, iYearId, iCriteriaType);

            // The Outward allocation entries follow the four pick and dispatch vouchers, which
            // used positions 0 to 3; from the 2100 start they take 2128 to 2131.
            iMenuId++;
            db.ExecuteNonQuery(CommandType.Text, string.Format(@"insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup)
                                                    values({0},'mnuAllocatePLUsers','Allocate Pick List',4,'',{1},0,'',15,8,0)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},1)", iMenuId, iMainMenuId));
            db.ExecuteNonQuery(CommandType.Text, string.Format("insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values ({0}, {1}, '{2}')", iMenuId, iLanguageId, "Allocate Pick List"));

            iMenuId++;
            // Its parent is Outward Flow (2121 from the 2100 start), because iMainMenuId changed
            // at that header. Its own id is 2129.
            db.ExecuteNonQuery(CommandType.Text, string.Format(@"insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup)
                                                    values({0},'mnuAllocatePCUsers','Allocate Replenishment',5,'',{1},0,'',15,15,0)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},1)", iMenuId, iMainMenuId));
            db.ExecuteNonQuery(CommandType.Text, string.Format("insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values ({0}, {1}, '{2}')", iMenuId, iLanguageId, "Allocate Replenishment"));

            iMenuId++;
            db.ExecuteNonQuery(CommandType.Text, string.Format(@"insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup)
                                                    values({0},'mnuAllocatePLUsersLinewise','Allocate Pick List Linewise',6,'',{1},0,'',15,19,0)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},1)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},75) ", iMenuId, iMainMenuId)); // For User Multi Selection
            db.ExecuteNonQuery(CommandType.Text, string.Format("insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values ({0}, {1}, '{2}')",
                                                                    iMenuId, iLanguageId, "Allocate Pick List Linewise"));

            iMenuId++;
            db.ExecuteNonQuery(CommandType.Text, string.Format(@"insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup)
                                                    values({0},'mnuAllocateDRUsersLinewise','Allocate Dispatch Request Linewise',7,'',{1},0,'',15,23,0)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},1)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},75) ", iMenuId, iMainMenuId)); // For User Multi Selection
            db.ExecuteNonQuery(CommandType.Text, string.Format("insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values ({0}, {1}, '{2}')",
                                                                    iMenuId, iLanguageId, "Allocate Dispatch Request Linewise"));



            //Return Flow
            try
            {
                // Return Flow header at position 4; from the 2100 start it is 2132.
                iMainMenuId = ++iMenuId;
                db.ExecuteNonQuery(CommandType.Text, string.Format(@"INSERT INTO mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup) VALUES 
						({0}, '{1}', '{2}', {3}, '', {4}, 0, '', 1, {5}, 1)", iMainMenuId, "mnuReturnFlow", "Return Flow", 4, logisticsId, 0));
                db.ExecuteNonQuery(CommandType.Text, string.Format("insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values ({0}, {1}, '{2}')", iMenuId, iLanguageId, "Return Flow"));
            }
            catch (Exception ex)
            {
                m_strCatchException = ex.Message;
            }
            //Sales Return Note
            CreateVoucher(12032, "Sales Return Note", "Salrn", ++iGatePassOrder, false, false, true, ++iMenuId, iMainMenuId, 4, iLanguageId, db, iYearId, iCriteriaType);

            // Under Return Flow, the Sales Return Note voucher takes position 4 and the two
            // allocation entries take positions 7 and 1, with ids 2134 and 2135 from the 2100
            // start.
            iMenuId++;
            db.ExecuteNonQuery(CommandType.Text, string.Format(@"insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup)
                                                    values({0},'mnuAllocateSRUsersLinewise','Allocate Sales Return Linewise',7,'',{1},0,'',15,18,0)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},1)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},75) ", iMenuId, iMainMenuId)); // For User Multi Selection
            db.ExecuteNonQuery(CommandType.Text, string.Format("insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values ({0}, {1}, '{2}')",
                                                                    iMenuId, iLanguageId, "Allocate Sales Return Linewise"));
            
            iMenuId++;
            db.ExecuteNonQuery(CommandType.Text, string.Format(@"insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup)
                                                    values({0},'mnuAllocateSRUsers','Allocate Sales Return',1,'',{1},0,'',15,7,0)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},1)", iMenuId, iMainMenuId));
            db.ExecuteNonQuery(CommandType.Text, string.Format("insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values ({0}, {1}, '{2}')",
                                                                    iMenuId, iLanguageId, "Allocate Sales Return"));

            //Cycle Count
            try
            {
                // Cycle Count header at position 6. Position 5 belongs to the Stock Check voucher,
                // which is placed directly under Logistics later.
                iMainMenuId = ++iMenuId;
                db.ExecuteNonQuery(CommandType.Text, string.Format(@"INSERT INTO mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup) VALUES 
						({0}, '{1}', '{2}', {3}, '', {4}, 0, '', 1, {5}, 1)", iMainMenuId, "mnuCycleCount", "Cycle Count", 6, logisticsId, 0));
                db.ExecuteNonQuery(CommandType.Text, string.Format("insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values ({0}, {1}, '{2}')", iMenuId, iLanguageId, "Cycle Count"));
            }
            catch (Exception ex)
            {
                m_strCatchException = ex.Message;
            }
            iMenuId++;
            // The request and confirmation here are iType 23 menu items, not CreateVoucher
            // vouchers, so they use no voucher order and receive no extra fields. Besides 1 and
            // 75, they carry actions 2 and 3 and one further action each.
            db.ExecuteNonQuery(CommandType.Text, string.Format(@"insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup)
                                                    values({0},'mnuCycleCountRequest','Cycle Count Request',0,'',{1},0,'',23,6,0)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},1)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},2)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},3)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},75)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},288) ", iMenuId, iMainMenuId));
            db.ExecuteNonQuery(CommandType.Text, string.Format("insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values ({0}, {1}, '{2}')",
                                                                    iMenuId, iLanguageId, "Cycle Count Request"));

            iMenuId++;
            db.ExecuteNonQuery(CommandType.Text, string.Format(@"insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup)
                                                    values({0},'mnuCycleCountConfirmation','Cycle Count Confirmation',1,'',{1},0,'',23,7,0)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},1)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},2)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},3)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},75)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},85)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},287) ", iMenuId, iMainMenuId));
            db.ExecuteNonQuery(CommandType.Text, string.Format("insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values ({0}, {1}, '{2}')",
                                                                    iMenuId, iLanguageId, "Cycle Count Confirmation"));

            iMenuId++;
            // Cycle Count Allocation gets only action 1.
            db.ExecuteNonQuery(CommandType.Text, string.Format(@"insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup)
                                                    values({0},'mnuCycleCountAllocation','Cycle Count Allocation',2,'',{1},0,'',23,9,0)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},1)", iMenuId, iMainMenuId));
            db.ExecuteNonQuery(CommandType.Text, string.Format("insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values ({0}, {1}, '{2}')",
                                                                    iMenuId, iLanguageId, "Cycle Count Allocation"));


            //Miscellaneous
            try
            {
                // Miscellaneous header at position 7. From the 2100 start it is 2140, and its ten
                // entries take 2141 to 2150.
                iMainMenuId = ++iMenuId;
                db.ExecuteNonQuery(CommandType.Text, string.Format(@"INSERT INTO mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup) VALUES 
						({0}, '{1}', '{2}', {3}, '', {4}, 0, '', 1, {5}, 1)", iMainMenuId, "mnuWMSMiscellaneous", "Miscellaneous", 7, logisticsId, 0));
                db.ExecuteNonQuery(CommandType.Text, string.Format("insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values ({0}, {1}, '{2}')", iMenuId, iLanguageId, "Miscellaneous"));
            }
            catch (Exception ex)
            {
                m_strCatchException = ex.Message;
            }
            iMenuId++;
            db.ExecuteNonQuery(CommandType.Text, string.Format(@"insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup)
                                                    values({0},'mnuAllocationChangeStatus','Change Allocation Status',0,'',{1},0,'',23,0,0)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},1)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},75)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},85)", iMenuId, iMainMenuId));

            db.ExecuteNonQuery(CommandType.Text, string.Format("insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values ({0}, {1}, '{2}')", iMenuId, iLanguageId, "Change Allocation Status"));
            
            iMenuId++;
            db.ExecuteNonQuery(CommandType.Text, string.Format(@"insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup)
                                                    values({0},'mnuCartonization','Cartonization',1,'',{1},0,'',23,8,0)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},1)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},75)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},7)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},2)", iMenuId, iMainMenuId));
            db.ExecuteNonQuery(CommandType.Text, string.Format("insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values ({0}, {1}, '{2}')", iMenuId, iLanguageId, "Cartonization"));

            iMenuId++;
            // Change Inventory Status shares the action set 1, 75 and 85 with Change Allocation
            // Status.
            db.ExecuteNonQuery(CommandType.Text, string.Format(@"insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup)
                                                    values({0},'mnuInvStatusUpdate','Change Inventory Status',2,'',{1},0,'',23,10,0)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},1)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},75)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},85)", iMenuId, iMainMenuId));
            db.ExecuteNonQuery(CommandType.Text, string.Format("insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values ({0}, {1}, '{2}')", iMenuId, iLanguageId, "Change Inventory Status"));
            
            iMenuId++;
            db.ExecuteNonQuery(CommandType.Text, string.Format(@"insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup)
                                                    values({0},'mnuDisposalRequest','Disposal Request',3,'',{1},0,'',23,11,0)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},1) ", iMenuId, iMainMenuId));
            db.ExecuteNonQuery(CommandType.Text, string.Format("insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values ({0}, {1}, '{2}')", iMenuId, iLanguageId, "Disposal Request"));
            
            iMenuId++;
            // Allocate Disposal Linewise returns to iType 15, like the other allocation entries,
            // and closes the first run of positions 0 to 4.
            db.ExecuteNonQuery(CommandType.Text, string.Format(@"insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup)
                                                    values({0},'mnuAllocateDisposalUsersLinewise','Allocate Disposal Linewise',4,'',{1},0,'',15,29,0)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},1) 
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},75) ", iMenuId, iMainMenuId));
            db.ExecuteNonQuery(CommandType.Text, string.Format("insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values ({0}, {1}, '{2}')", iMenuId, iLanguageId, "Allocate Disposal Linewise"));
            
            // The last five Miscellaneous entries are written with iAccessibility 2, while every
            // other row written directly here uses 0. Their positions start again at 0.
            iMenuId++;
            db.ExecuteNonQuery(CommandType.Text, string.Format(@"insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup)
                                                    values({0},'mnuStockmovement','Stock movement',0,'',{1},2,'',23,11,0)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},1)
                                                    ", iMenuId, iMainMenuId));
            db.ExecuteNonQuery(CommandType.Text, string.Format("insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values ({0}, {1}, '{2}')", iMenuId, iLanguageId, "Stock movement"));

            iMenuId++;
            db.ExecuteNonQuery(CommandType.Text, string.Format(@"insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup)
                                                    values({0},'mnuEnquiry','Enquiry',1,'',{1},2,'',23,12,0)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},1)
                                                    ", iMenuId, iMainMenuId));
            db.ExecuteNonQuery(CommandType.Text, string.Format("insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values ({0}, {1}, '{2}')", iMenuId, iLanguageId, "Enquiry"));

            iMenuId++;
            // The guard skips the menu row and its right when a menu named mnuSpotCycleCount
            // already exists. The counter still advances and the caption below is inserted either
            // way, so in that case this id gets a caption but no new menu row.
            db.ExecuteNonQuery(CommandType.Text, string.Format(@"
                    if not exists (select * from mCore_Menu  with (ReadUncommitted) where sMenuName ='mnuSpotCycleCount')
                    begin
                        insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup)
                        values({0},'mnuSpotCycleCount','Spot Cycle Count',4,'',{1},2,'',23,13,0)
                        insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},1)
                    end", iMenuId, iMainMenuId));
            db.ExecuteNonQuery(CommandType.Text, string.Format("insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values ({0}, {1}, '{2}')", iMenuId, iLanguageId, "Spot Cycle Count"));

            iMenuId++;
            db.ExecuteNonQuery(CommandType.Text, string.Format(@"insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup)
                                                    values({0},'mnuPrintSkid','Print Skid',5,'',{1},2,'',23,14,0)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},1)
                                                    ", iMenuId, iMainMenuId));
            db.ExecuteNonQuery(CommandType.Text, string.Format("insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values ({0}, {1}, '{2}')", iMenuId, iLanguageId, "Print Skid"));

            iMenuId++;
            db.ExecuteNonQuery(CommandType.Text, string.Format(@"insert into mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup)
                                                    values({0},'mnuAnywork','Any bwork',6,'',{1},2,'',23,15,0)
                                                    insert into mSec_MenuSpecificRights (iMenuId, iActionId) values({0},1)
                                                    ", iMenuId, iMainMenuId));
            // This caption closes the Miscellaneous run; the Stock Check voucher that follows
            // takes the next id.
            db.ExecuteNonQuery(CommandType.Text, string.Format("insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values ({0}, {1}, '{2}')", iMenuId, iLanguageId, "Any work"));

            //Stock Check
            CreateVoucher(12288, "Stock Check", "Stkc", ++iGatePassOrder, false, false, true, ++iMenuId, logisticsId, 5, iLanguageId, db, iYearId, iCriteriaType);


            // Stock Check was just created with logisticsId as parent and position 5, so it sits
            // beside the flow headers rather than inside one; from the 2100 start it uses 2151,
            // the 51st and last id. The Carton line field is then saved for seven vouchers: 8960,
            // 9216, 9472, 9728, 11264, 11520 and 11776.
            VWVoucherFields vwv = new VWVoucherFields()
            {
                iVoucherType = 8960,
                bBody = true,
                iFieldOrder = 0,
                bDefault = true,
                sGroupName = "",
                sFieldName = "sCarton",
                sCaption = "Carton",
                iDataTypeId = 0,

                iMaxSize = 100,
                sColumnToType="NVARCHAR(100)"
            };
            // The object is saved once per type in the listed order. A failure partway leaves the
            // earlier types with the field and the later ones without it.
            vw.SaveVoucherExtraFields(vwv, iCompId);
            vwv.iVoucherType = 9216;
            vw.SaveVoucherExtraFields(vwv, iCompId);
            vwv.iVoucherType = 9472;
            vw.SaveVoucherExtraFields(vwv, iCompId);
            vwv.iVoucherType = 9728;
            vw.SaveVoucherExtraFields(vwv, iCompId);
            vwv.iVoucherType = 11264;
            vw.SaveVoucherExtraFields(vwv, iCompId);
            vwv.iVoucherType = 11520;
            vw.SaveVoucherExtraFields(vwv, iCompId);
            vwv.iVoucherType = 11776;
            vw.SaveVoucherExtraFields(vwv, iCompId);

            // A new object replaces the Carton one, so none of its properties carry over. Sales
            // Order No is a header field (bBody false) for 11008, 11264, 11520 and 11776.
            vwv = new VWVoucherFields()
            {
                iVoucherType = 11008,
                bBody = false,
                iFieldOrder = 0,
                bDefault = true,
                sGroupName = "",
                sFieldName = "SalesOrderNo",
                sCaption = "Sales Order No",
                iDataTypeId = 0,
                iMaxSize = 100,
                sColumnToType = "NVARCHAR(100)"
            };
            vw.SaveVoucherExtraFields(vwv, iCompId);
            vwv.iVoucherType = 11264;
            vw.SaveVoucherExtraFields(vwv, iCompId);
            vwv.iVoucherType = 11520;
            vw.SaveVoucherExtraFields(vwv, iCompId);
            vwv.iVoucherType = 11776;
            vw.SaveVoucherExtraFields(vwv, iCompId);

            //Dispatch Confirmation
            vwv = new VWVoucherFields()
            {
                iVoucherType = 11520,
                bBody = true,
                iFieldOrder = 0,
                bDefault = true,
                sGroupName = "",
                sFieldName = "sBoxNo",
                sCaption = "Box No",
                iDataTypeId = 0,
                iMaxSize = 100,
                sColumnToType = "NVARCHAR(100)"
            };
            // Box No is a line field on the two dispatch vouchers only, 11520 and then 11776.
            vw.SaveVoucherExtraFields(vwv, iCompId);
            vwv.iVoucherType = 11776;
            vw.SaveVoucherExtraFields(vwv, iCompId);
            // The caption of the packing field depends on GetPreferenceValue(35, 37): a result of
            // 0 picks the first text, and any other value picks the second. Only the caption
            // changes; the field name stays sPackingSkid.
            string pack = (GetPreferenceValue(35, 37, db, iCompId) == 0) ? "Paking Skid" : "Packing Pallet";

            vwv = new VWVoucherFields()
            {
                iVoucherType = 11520,
                bBody = true,
                iFieldOrder = 0,
                bDefault = true,
                sGroupName = "",
                sFieldName = "sPackingSkid",
                sCaption = pack,
                iDataTypeId = 0,
                iMaxSize = 100,
                sColumnToType = "NVARCHAR(100)"
            };
            // Like Box No, sPackingSkid goes on 11520 first and then, after retargeting, on 11776.
            vw.SaveVoucherExtraFields(vwv, iCompId);
            vwv.iVoucherType = 11776;
            vw.SaveVoucherExtraFields(vwv, iCompId);
            // Reached only when every statement outside the header try blocks has succeeded.
            // Callers get the same true as from the early return, so the result alone does not
            // show whether the setup ran.
            return true;
        }
        #endregion
    }
}
