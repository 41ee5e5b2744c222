/*
 * Checks that a company's masters and voucher layouts carry every field GST processing needs, with
 * the right data type, master link and value list, and reports each problem as a line of text.
 * CheckGSTFieldsValid first loads the company's GST preferences and master ids. It then builds one
 * SQL query per area: the Account and Product masters, the optional multi-entity tag, ship-to and
 * e-commerce operator masters, and then several queries for each mapped voucher section. Every
 * query goes through RetMessageAfterExecuting, which appends its rows to one shared StringBuilder
 * passed by ref. Each query is a UNION ALL of per-field checks that yield text only for a missing
 * or wrongly set field, so the builder grows only with problems. The preferences decide which
 * master blocks run, and voucher-type lists fetched before the section loop decide which checks
 * each voucher gets. Any failing helper or exception ends the run with null and an error string
 * instead of the report.
 */
using FControls;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using System;
using SetLog = TelsaRix.Schema.SetLog;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;

namespace DradeVel.BL
{
    public partial class BL_General
    {
        #region Check GST fields

        /// <summary>
        /// Runs every GST field check for the company and collects the problems into one builder;
        /// returns that builder (empty when nothing is wrong), or null with strError set when a
        /// step fails.
        /// </summary>
        public StringBuilder CheckGSTFieldsValid(int iCompId, ref string strError, int iEnableCrDrBodyFldsQuery)
        {
            // sbGSTFieldsValid is the single report buffer. Every RetMessageAfterExecuting call
            // receives it by ref and appends to it, and the mapping loop near the end also appends
            // its own messages to it directly. It is returned only when the whole run succeeds, so
            // a caller never gets a partial report together with an error.
            StringBuilder sbGSTFieldsValid = new StringBuilder();
            // Every step runs inside this try. Exceptions from helpers therefore end the same way
            // as the explicit failure checks: strError is set and null comes back.
            try
            {
                // objFS carries the filtered section list. During the voucher loop it also holds
                // the voucher type of the section being checked, which every voucher query reads.
                FieldStruct objFS = new FieldStruct();
                // Two error strings are in use. sErrorMsg receives text from the section,
                // voucher-type and mapping helpers, and the class member error receives it from
                // the master and preference helpers. Each failure path copies whichever one its
                // failing call wrote into strError.
                string sErrorMsg = string.Empty;
                // tempFolder ends up holding the full path of the report file, not just a
                // directory.
                string tempFolder = string.Empty;
                // This instance supplies the preference details and the section list. The mapping
                // lookups inside the loop go through a second BLPreferences instance.
                BLPreferences objBLPreferences = new BLPreferences();
                // Under ASP.NET hosting HttpRuntime.AppDomainAppId is set, so the report file goes
                // to the system temp folder; otherwise it goes to the application's base
                // directory.
                if (HttpRuntime.AppDomainAppId != null) { tempFolder = System.IO.Path.GetTempPath() + "GSTMissingFields.txt"; }
                else { tempFolder = AppDomain.CurrentDomain.BaseDirectory.ToString() + "GSTMissingFields.txt"; }
                // Any report file left from an earlier run is deleted first, so a stale list of
                // missing fields cannot outlive this check.
                if (System.IO.File.Exists(tempFolder))
                {
                    // File.Delete throws if another process has the file open. The catch below
                    // then turns that exception into strError, and no check runs.
                    System.IO.File.Delete(tempFolder);
                }

                // The company must pass this check before any field is inspected; on failure the
                // shared error text becomes strError and nothing else runs.
                if (!CheckSalPurRetExcMultipleExist(iCompId, ref error))
                {
                    // This precondition is tested before the preferences are read, so a failing
                    // company returns here without any query being built.
                    strError = error;
                    return null;
                }
                // The year id picks the year-suffixed voucher and data tables used in every
                // voucher query below.
                int iYearId = FConvert.GetYearId(iCompId);
                // Preferences are read for the company and its current year. They switch whole
                // blocks below on or off: shipping mode, tag master, e-commerce operator and eTIN
                // flag. A null result means the read failed, and error holds the reason.
                GSTPreferences objGSTPreferences = objBLPreferences.GetPreferencesDetails(iCompId, iYearId, ref error);
                if (objGSTPreferences == null)
                {
                    strError = error;
                    return null;
                }
                // An iCDId of zero or less means the GST preferences have never been saved, and
                // the checks depend on those preferences.
                if (objGSTPreferences.iCDId <= 0)
                {
                    // This message comes back as strError and no report is produced, so a company
                    // with unsaved preferences gets no field list at all.
                    strError = "First save prefrences.";
                    return null;
                }
                // At first sbGSTFields only holds each RetMessageAfterExecuting result, which is
                // tested for null after every call. Inside the voucher loop it is also reused to
                // build SQL text before being replaced by the call's result.
                StringBuilder sbGSTFields = new StringBuilder();
                // sQuery is shared by the master query, the e-commerce operator query and several
                // voucher queries. Each use begins by assigning fresh text, so nothing from an
                // earlier query is carried over.
                string sQuery = string.Empty;
                // The State, Country and City master ids are looked up once and written into the
                // SQL as numbers, so each "Master to link" check compares iLinkMasterId or
                // iMasterLink against the id this company actually uses.
                int iStateMasterTypeId = GetMasterTypeId(iCompId, "State", "Core", ref error);
                // The Country id feeds two checks: the Account-master Country check in shipping
                // mode 0 and the ship-to master Country check in mode 1.
                int iCountryMasterTypeId = GetMasterTypeId(iCompId, "Country", "Core", ref error);
                int iCityMasterTypeId = GetMasterTypeId(iCompId, "City", "Core", ref error);

                #region Check Master - Account
                //GST Field exist in Account Master Edit Layout
                sQuery = @"SELECT A.GSTMissingFields FROM (
                SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'BusinessTypes' and  TABLE_NAME = 'muCore_Account_GST') = 1 then
                (SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields +' for GST field ''Business Types'' in Account master.' END as GSTMissingFields FROM(
                select CASE WHEN MF.sFieldName = 'BusinessTypes' THEN 
                case when F.iDataTypeId <> 9 then ' *Data Type must be [Number List]' else '' end + case when MF.sDefaultValue <> '0,B2B,1,B2C,2,EXP,3,IMP' then ' *Values must be [0,B2B,1,B2C,2,EXP,3,IMP]' else '' end 
                end AS GSTMissingFields 
                from cCore_MasterTabs MT join cCore_MasterTables MTB on MT.iTabId = MTB.iTabId join cCore_MasterFields MF on MTB.iTableId = MF.iTableId join cCore_Fields F on F.iFieldId = MF.iFieldId where MT.sCaption = 'GST' and MT.iMasterId = 1 and MF.sFieldName = 'BusinessTypes' 
                )T) else ' **Field name [Business Types] is missed in Account master' END AS GSTMissingFields
                UNION ALL
                SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'GSTStateName' and  TABLE_NAME = 'muCore_Account_GST') = 1 then
                (SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields +' for GST field ''State Name''[Field name ''GSTStateName''] in Account master.' END as GSTMissingFields FROM(
                select CASE WHEN MF.sFieldName = 'GSTStateName' THEN ";
                // Every check in these queries follows one pattern. The INFORMATION_SCHEMA
                // subquery returns 1 only when the column exists in the named table; otherwise the
                // outer CASE gives the "**Field name ... is missed" text. When the column exists,
                // the inner select joins the layout rows, builds one "*" message per failed rule,
                // and the wrapper adds the field label only when some rule failed.
                sQuery += "case when F.iDataTypeId <> 12 then ' *Data type must be [Master]' else '' end + case when MF.iLinkMasterId <> " + iStateMasterTypeId + " then ' *Master to link must be [State]' else '' end + ";
                // The mandatory-fields rule fails only when sMandatoryFields is the empty string.
                // Any non-empty list passes, whatever fields it actually names.
                sQuery += @"case when MF.sMandatoryFields = '' then ' *Mandatory Fields must be [iMasterId,sName,sCode]' else '' end
                end AS GSTMissingFields
                from cCore_MasterTabs MT join cCore_MasterTables MTB on MT.iTabId = MTB.iTabId join cCore_MasterFields MF on MTB.iTableId = MF.iTableId join cCore_Fields F on F.iFieldId = MF.iFieldId  where MT.sCaption = 'GST' and MT.iMasterId = 1 and MF.sFieldName = 'GSTStateName'
                )T) else ' **Field name [State Name[Field name ''GSTStateName'']] is missed in Account master' END AS GSTMissingFields
                UNION ALL
                SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'TypeofTaxpayers' and  TABLE_NAME = 'muCore_Account_GST') = 1 then
                (SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields + ' for GST field ''Type of Tax payers'' in Account master.' END as GSTMissingFields FROM(
                select CASE WHEN MF.sFieldName = 'TypeofTaxpayers' THEN
                (case when F.iDataTypeId <> 9 then ' *Data Type must be [Number List]' else '' end + case when
                MF.sDefaultValue <> '0,Normal,1,Compound Trader,2,Casual,3,Non-Res,4,ISD,5,ECom Oper,6,Aggregator,7,Job-Work,8,SEZ Unit,9,UIN Holder,10,Exporter/Importer,11,Compound MFG,12,Compound Restaurant,13,Unregistered,14,SEZ Developer' then ' *Values must be [0,Normal,1,Compound Trader,2,Casual,3,Non-Res,4,ISD,5,ECom Oper,6,Aggregator,7,Job-Work,8,SEZ Unit,9,UIN Holder,10,Exporter/Importer,11,Compound MFG,12,Compound Restaurant,13,Unregistered,14,SEZ Developer]' else '' end)
                end AS GSTMissingFields
                from cCore_MasterTabs MT join cCore_MasterTables MTB on MT.iTabId = MTB.iTabId join cCore_MasterFields MF on MTB.iTableId = MF.iTableId join cCore_Fields F on F.iFieldId = MF.iFieldId  where MT.sCaption = 'GST' and MT.iMasterId = 1 and MF.sFieldName = 'TypeofTaxpayers'
                )T) else ' **Field name [Type of Tax payers] is missed in Account master' END AS GSTMissingFields
                UNION ALL
                SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'GSTIN' and  TABLE_NAME = 'muCore_Account_GST') = 1 then
                (SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields + ' for GST field ''GSTIN'' in Account master.' END as GSTMissingFields FROM(
                select CASE WHEN MF.sFieldName = 'GSTIN' THEN 
                case when F.iDataTypeId <> 0 then ' *Data Type must be [Text]' else '' end 
                end AS GSTMissingFields
                from cCore_MasterTabs MT join cCore_MasterTables MTB on MT.iTabId = MTB.iTabId join cCore_MasterFields MF on MTB.iTableId = MF.iTableId join cCore_Fields F on F.iFieldId = MF.iFieldId  where MT.sCaption = 'GST' and MT.iMasterId = 1 and MF.sFieldName = 'GSTIN'
                )T) else ' **Field name [GSTIN] is missed in Account master' END AS GSTMissingFields ";

                // The Account-master Country field is checked only when iShippingDetails is 0.
                // When it is 1 the separate shipping master supplies Country, and when it is 2 the
                // voucher headers supply the shipping fields.
                if (objGSTPreferences.iShippingDetails == 0)
                {
                    // The fragment starts with UNION ALL so that it attaches to the GSTIN row
                    // above it. When the block is skipped, the Account rows still end cleanly,
                    // because the Product rows bring their own leading UNION ALL.
                    sQuery += @" UNION ALL
                SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'iGSTCountry' and  TABLE_NAME = 'muCore_Account_GST') = 1 then
                (SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields + ' for GST field ''State Name'' in Account master.' END as GSTMissingFields FROM(
                select CASE WHEN MF.sFieldName = 'iGSTCountry' THEN ";
                    // This uses the same Master-type rule as State, but compares against the
                    // Country id. With a Country id of 7, a field linked to master 7 passes, and a
                    // link to any other master adds " *Master to link must be [Country]".
                    sQuery += "case when F.iDataTypeId <> 12 then ' *Data Type must be [Master]' else '' end + case when MF.iLinkMasterId <> " + iCountryMasterTypeId + " then ' *Master to link must be [Country]' else '' end + ";
                    // The three rule tests are joined with +, so a field failing all three gets
                    // three "*" messages in one row, in the order data type, link, mandatory
                    // fields.
                    sQuery += @"case when MF.sMandatoryFields = '' then ' *Mandatory Fields must be [iMasterId,sName,sCode]' else '' end
                end AS GSTMissingFields
                from cCore_MasterTabs MT join cCore_MasterTables MTB on MT.iTabId = MTB.iTabId join cCore_MasterFields MF on MTB.iTableId = MF.iTableId join cCore_Fields F on F.iFieldId = MF.iFieldId  where MT.sCaption = 'GST' and MT.iMasterId = 1 and MF.sFieldName = 'iGSTCountry'
                )T) else ' **Field name [Country] is missed in Account master' END AS GSTMissingFields ";
                }

                // iMasterId 2 selects the Product master here; the Account checks above use
                // iMasterId 1.
                sQuery += @" UNION ALL
                SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'HSNSAC' and  TABLE_NAME = 'muCore_Product_GST') = 1 then
                (SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields + ' for GST field ''HSNSAC'' in Product master.' END as GSTMissingFields FROM(
                select CASE WHEN MF.sFieldName = 'HSNSAC' THEN 
                case when F.iDataTypeId <> 0 then ' *Data Type must be [Text]' else '' end 
                end AS GSTMissingFields
                from cCore_MasterTabs MT join cCore_MasterTables MTB on MT.iTabId = MTB.iTabId join cCore_MasterFields MF on MTB.iTableId = MF.iTableId join cCore_Fields F on F.iFieldId = MF.iFieldId  where MT.sCaption = 'GST' and MT.iMasterId = 2 and MF.sFieldName = 'HSNSAC'
                )T) else ' **Field name [HSNSAC] is missed in Product master' END AS GSTMissingFields
                UNION ALL
                SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'ProductCategory' and  TABLE_NAME = 'muCore_Product_GST') = 1 then
                (SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields + ' for GST field ''Product Category'' in Product master.' END as GSTMissingFields FROM(
                select CASE WHEN MF.sFieldName = 'ProductCategory' THEN
                (case when F.iDataTypeId <> 9 then ' *Data Type must be [Number List]' else '' end + case when
                MF.sDefaultValue <> '0,Normal,1,Capital Goods,2,Exempted,3,Non-GST,4,Reverse Charge,5,Nil' then ' *Values must be [0,Normal,1,Capital Goods,2,Exempted,3,Non-GST,4,Reverse Charge,5,Nil]' else '' end)
                end AS GSTMissingFields
                from cCore_MasterTabs MT join cCore_MasterTables MTB on MT.iTabId = MTB.iTabId join cCore_MasterFields MF on MTB.iTableId = MF.iTableId join cCore_Fields F on F.iFieldId = MF.iFieldId where MT.sCaption = 'GST' and MT.iMasterId = 2 and MF.sFieldName = 'ProductCategory'
                )T) else ' **Field name [Product Category] is missed in Product master' END AS GSTMissingFields";

                // This closes the derived table A that wraps all the UNION ALL rows.
                sQuery += " )A";


                // Rows from the query are appended to sbGSTFieldsValid through the ref parameter;
                // the returned builder is used only as a success signal, and null aborts the whole
                // check.
                sbGSTFields = RetMessageAfterExecuting(sQuery, ref error, ref sbGSTFieldsValid);
                // Null means the query could not be run. The reason is in error, and the buffer
                // collected so far is not returned on this path.
                if (sbGSTFields == null)
                {
                    strError = error;
                    return null;
                }
                #endregion

                // lstVM is declared here but filled only after the section list is filtered. The
                // loop reads it to count how many sections share a voucher type.
                List<VoucherMapping> lstVM;

                #region Check Master - Multi Entity Tag
                // iTag holds the id of the master configured as the multi-entity tag. The same id
                // is concatenated into every layout lookup of the tag query.
                int iTagMasterId = objGSTPreferences.iTag;
                // The multi-entity tag master is checked only when one is configured; an id of 0
                // or less skips this block.
                if (iTagMasterId > 0)
                {
                    // The extra-fields table name is used only in the INFORMATION_SCHEMA existence
                    // tests. The layout joins select their rows by iTagMasterId instead, so a
                    // field passes only when both the table column and the GST-tab layout entry
                    // exist.
                    string sExtraFieldTableName = GetMasterExtraFieldsTableName(iTagMasterId, ref error);
                    // If the tag master has no extra-fields table, nothing is checked for it.
                    if (!string.IsNullOrEmpty(sExtraFieldTableName))
                    {
                        #region Get Master Details
                        // The tag query is collected with AppendLine, so each fragment is followed
                        // by a newline, which SQL treats as whitespace between tokens.
                        StringBuilder sbTagMaster = new StringBuilder();
                        // AppendFormat treats braces as format items, so any "{" or "}" put into
                        // these fragments would throw a FormatException.
                        sbTagMaster.AppendFormat("SELECT A.GSTMissingFields FROM ( ");
                        // Only the StateName check also requires the SQL column to be of type int.
                        // A StateName column of another type is reported as missing, not as a
                        // wrong data type.
                        sbTagMaster.AppendLine("SELECT CASE WHEN(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'StateName' and  TABLE_NAME = '" + sExtraFieldTableName + "' and DATA_TYPE = 'int') = 1 then");
                        sbTagMaster.AppendLine("(SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields + ' for GST field ''State Name'' in Multientity Tag.' END as GSTMissingFields FROM(");
                        sbTagMaster.AppendLine("select CASE WHEN MF.sFieldName = 'StateName' THEN");
                        // The tag's State Name gets the same three rules as the Account master's
                        // State Name: Master data type, a link to the State id looked up earlier,
                        // and a non-empty mandatory-field list.
                        sbTagMaster.AppendLine("case when F.iDataTypeId <> 12 then ' *Data Type must be [Master]' else '' end + case when MF.iLinkMasterId <> " + iStateMasterTypeId + " then ' *Master to link must be [State]' else '' end +");
                        sbTagMaster.AppendLine("case when MF.sMandatoryFields = '' then ' *Mandatory Fields must be [iMasterId,sName,sCode]' else '' end");
                        sbTagMaster.AppendLine("end AS GSTMissingFields");
                        // iTagMasterId is written into the SQL as a number, so only layout rows
                        // from the GST tab of the tag master are compared.
                        sbTagMaster.AppendLine("from cCore_MasterTabs MT join cCore_MasterTables MTB on MT.iTabId = MTB.iTabId join cCore_MasterFields MF on MTB.iTableId = MF.iTableId join cCore_Fields F on F.iFieldId = MF.iFieldId  where MT.sCaption = 'GST' and MT.iMasterId = " + iTagMasterId + " and MF.sFieldName = 'StateName'");
                        sbTagMaster.AppendLine(")T) else ' **Field name [State Name] is missed in Multientity Tag' END AS GSTMissingFields");

                        // Each further field adds one UNION ALL row. The finished query returns
                        // one row per field, thirteen in all for the tag.
                        sbTagMaster.AppendLine(" UNION ALL");
                        // Apart from State Name, the existence tests in this block match on column
                        // name and table name only, with no data-type condition.
                        sbTagMaster.AppendLine("SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'TypeofTaxpayers' and  TABLE_NAME = '" + sExtraFieldTableName + "') = 1 then");
                        sbTagMaster.AppendLine("(SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields + ' for GST field ''Type of Tax payers'' in Multientity Tag.' END as GSTMissingFields FROM(");
                        sbTagMaster.AppendLine("select CASE WHEN MF.sFieldName = 'TypeofTaxpayers' THEN");
                        sbTagMaster.AppendLine("(case when F.iDataTypeId <>  9 then ' *Data Type must be [Number List]' else '' end + case when");
                        // The default value is compared as one exact string. The list must match
                        // in order, spelling, spacing and separators, and the same pairs in a
                        // different order still fail.
                        sbTagMaster.AppendLine("MF.sDefaultValue <> '0,Normal,1,Compound Trader,2,Casual,3,Non-Res,4,ISD,5,ECom Oper,6,Aggregator,7,Job-Work,8,SEZ Unit,9,UIN Holder,10,Exporter/Importer,11,Compound MFG,12,Compound Restaurant,13,Unregistered,14,SEZ Developer' then ' *Values must be [0,Normal,1,Compound Trader,2,Casual,3,Non-Res,4,ISD,5,ECom Oper,6,Aggregator,7,Job-Work,8,SEZ Unit,9,UIN Holder,10,Exporter/Importer,11,Compound MFG,12,Compound Restaurant,13,Unregistered,14,SEZ Developer]' else '' end)");
                        sbTagMaster.AppendLine("end AS GSTMissingFields");
                        sbTagMaster.AppendLine("from cCore_MasterTabs MT join cCore_MasterTables MTB on MT.iTabId = MTB.iTabId join cCore_MasterFields MF on MTB.iTableId = MF.iTableId join cCore_Fields F on F.iFieldId = MF.iFieldId  where MT.sCaption = 'GST' and MT.iMasterId = " + iTagMasterId + " and MF.sFieldName = 'TypeofTaxpayers'");
                        sbTagMaster.AppendLine(")T) else ' **Field name [Type of Tax payers] is missed in Multientity Tag' END AS GSTMissingFields");

                        sbTagMaster.AppendLine(" UNION ALL");
                        // Company Name is checked only for the Text data type; no value list or
                        // master link applies to it.
                        sbTagMaster.AppendLine("SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'CompanyName' and  TABLE_NAME = '" + sExtraFieldTableName + "') = 1 then");
                        sbTagMaster.AppendLine("(SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields + ' for GST field ''Company Name'' in Multientity Tag.' END as GSTMissingFields FROM(");
                        sbTagMaster.AppendLine("select CASE WHEN MF.sFieldName = 'CompanyName' THEN case when F.iDataTypeId <>  0 then ' *Data Type must be [Text]' else '' end end AS GSTMissingFields");
                        sbTagMaster.AppendLine("from cCore_MasterTabs MT join cCore_MasterTables MTB on MT.iTabId = MTB.iTabId join cCore_MasterFields MF on MTB.iTableId = MF.iTableId join cCore_Fields F on F.iFieldId = MF.iFieldId  where MT.sCaption = 'GST' and MT.iMasterId = " + iTagMasterId + " and MF.sFieldName = 'CompanyName'");
                        sbTagMaster.AppendLine(")T) else ' **Field name [Company Name] is missed in Multientity Tag' END AS GSTMissingFields");

                        sbTagMaster.AppendLine(" UNION ALL");
                        // GSTIN is required on the tag as well as on the Account master, with the
                        // same Text rule in both places.
                        sbTagMaster.AppendLine("SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'GSTIN' and  TABLE_NAME = '" + sExtraFieldTableName + "') = 1 then");
                        sbTagMaster.AppendLine("(SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields + ' for GST field ''GSTIN'' in Multientity Tag.' END as GSTMissingFields FROM(");
                        sbTagMaster.AppendLine("select CASE WHEN MF.sFieldName = 'GSTIN' THEN ");
                        sbTagMaster.AppendLine("case when F.iDataTypeId <>  0 then ' *Data Type must be [Text]' else '' end ");
                        sbTagMaster.AppendLine("end AS GSTMissingFields");
                        sbTagMaster.AppendLine("from cCore_MasterTabs MT join cCore_MasterTables MTB on MT.iTabId = MTB.iTabId join cCore_MasterFields MF on MTB.iTableId = MF.iTableId join cCore_Fields F on F.iFieldId = MF.iFieldId  where MT.sCaption = 'GST' and MT.iMasterId = " + iTagMasterId + " and MF.sFieldName = 'GSTIN'");
                        sbTagMaster.AppendLine(")T) else ' **Field name [GSTIN] is missed in Multientity Tag' END AS GSTMissingFields");

                        sbTagMaster.AppendLine(" UNION ALL");
                        // The registration date gets one rule, the Date data type, compared as
                        // data type id 4.
                        sbTagMaster.AppendLine("SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'GSTRegDate' and  TABLE_NAME = '" + sExtraFieldTableName + "') = 1 then");
                        sbTagMaster.AppendLine("(SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields + ' for GST field ''GST Reg Date'' in Multientity Tag.' END as GSTMissingFields FROM(");
                        // Data type 4 is treated as Date in these checks; 0 is Text, 6 Fraction, 9
                        // Number List and 12 Master, as the messages show.
                        sbTagMaster.AppendLine("select CASE WHEN MF.sFieldName = 'GSTRegDate' THEN case when F.iDataTypeId <>  4 then ' *Data Type must be [Date]' else '' end");
                        sbTagMaster.AppendLine("end AS GSTMissingFields");
                        sbTagMaster.AppendLine("from cCore_MasterTabs MT join cCore_MasterTables MTB on MT.iTabId = MTB.iTabId join cCore_MasterFields MF on MTB.iTableId = MF.iTableId join cCore_Fields F on F.iFieldId = MF.iFieldId  where MT.sCaption = 'GST' and MT.iMasterId = " + iTagMasterId + " and MF.sFieldName = 'GSTRegDate'");
                        sbTagMaster.AppendLine(")T) else ' **Field name [GST Reg Date] is missed in Multientity Tag' END AS GSTMissingFields");

                        sbTagMaster.AppendLine(" UNION ALL");
                        // TIN is a Text-only check, like GSTIN.
                        sbTagMaster.AppendLine("SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'TIN' and  TABLE_NAME = '" + sExtraFieldTableName + "') = 1 then");
                        sbTagMaster.AppendLine("(SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields + ' for GST field ''TIN'' in Multientity Tag.' END as GSTMissingFields FROM(");
                        sbTagMaster.AppendLine("select CASE WHEN MF.sFieldName = 'TIN' THEN ");
                        sbTagMaster.AppendLine("case when F.iDataTypeId <>  0 then ' *Data Type must be [Text]' else '' end ");
                        sbTagMaster.AppendLine("end AS GSTMissingFields");
                        sbTagMaster.AppendLine("from cCore_MasterTabs MT join cCore_MasterTables MTB on MT.iTabId = MTB.iTabId join cCore_MasterFields MF on MTB.iTableId = MF.iTableId join cCore_Fields F on F.iFieldId = MF.iFieldId  where MT.sCaption = 'GST' and MT.iMasterId = " + iTagMasterId + " and MF.sFieldName = 'TIN'");
                        sbTagMaster.AppendLine(")T) else ' **Field name [TIN] is missed in Multientity Tag' END AS GSTMissingFields");

                        sbTagMaster.AppendLine(" UNION ALL");
                        sbTagMaster.AppendLine("SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'ATOLastFY' and  TABLE_NAME = '" + sExtraFieldTableName + "') = 1 then");
                        sbTagMaster.AppendLine("(SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields + ' for GST field ''ATO (Last FY)'' in Multientity Tag.' END as GSTMissingFields FROM(");
                        // The two turnover fields must both be Fraction fields, data type id 6.
                        // ATO (Last FY) and ATO (Apr-June2017) are checked the same way.
                        sbTagMaster.AppendLine("select CASE WHEN MF.sFieldName = 'ATOLastFY' THEN case when F.iDataTypeId <> 6 then ' *Data Type must be [Fraction]' else '' end");
                        sbTagMaster.AppendLine("end AS GSTMissingFields");
                        sbTagMaster.AppendLine("from cCore_MasterTabs MT join cCore_MasterTables MTB on MT.iTabId = MTB.iTabId join cCore_MasterFields MF on MTB.iTableId = MF.iTableId join cCore_Fields F on F.iFieldId = MF.iFieldId  where MT.sCaption = 'GST' and MT.iMasterId = " + iTagMasterId + " and MF.sFieldName = 'ATOLastFY'");
                        sbTagMaster.AppendLine(")T) else ' **Field name [ATO (Last FY)] is missed in Multientity Tag' END AS GSTMissingFields");

                        sbTagMaster.AppendLine(" UNION ALL");
                        sbTagMaster.AppendLine("SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'ATOAprJune2017' and  TABLE_NAME = '" + sExtraFieldTableName + "') = 1 then");
                        sbTagMaster.AppendLine("(SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields + ' for GST field ''ATO (Apr-June2017)'' in Multientity Tag.' END as GSTMissingFields FROM(");
                        sbTagMaster.AppendLine("select CASE WHEN MF.sFieldName = 'ATOAprJune2017' THEN case when F.iDataTypeId <>  6 then ' *Data Type must be [Fraction]' else '' end");
                        sbTagMaster.AppendLine("end AS GSTMissingFields");
                        sbTagMaster.AppendLine("from cCore_MasterTabs MT join cCore_MasterTables MTB on MT.iTabId = MTB.iTabId join cCore_MasterFields MF on MTB.iTableId = MF.iTableId join cCore_Fields F on F.iFieldId = MF.iFieldId  where MT.sCaption = 'GST' and MT.iMasterId = " + iTagMasterId + " and MF.sFieldName = 'ATOAprJune2017'");
                        sbTagMaster.AppendLine(")T) else ' **Field name [ATO (Apr-June2017)] is missed in Multientity Tag' END AS GSTMissingFields");

                        sbTagMaster.AppendLine(" UNION ALL");
                        // PAN is a Text-only check.
                        sbTagMaster.AppendLine("SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'PAN' and  TABLE_NAME = '" + sExtraFieldTableName + "') = 1 then");
                        sbTagMaster.AppendLine("(SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields + ' for GST field ''PAN'' in Multientity Tag.' END as GSTMissingFields FROM(");
                        sbTagMaster.AppendLine("select CASE WHEN MF.sFieldName = 'PAN' THEN ");
                        sbTagMaster.AppendLine("case when F.iDataTypeId <>  0 then ' *Data Type must be [Text]' else '' end ");
                        sbTagMaster.AppendLine("end AS GSTMissingFields");
                        sbTagMaster.AppendLine("from cCore_MasterTabs MT join cCore_MasterTables MTB on MT.iTabId = MTB.iTabId join cCore_MasterFields MF on MTB.iTableId = MF.iTableId join cCore_Fields F on F.iFieldId = MF.iFieldId  where MT.sCaption = 'GST' and MT.iMasterId = " + iTagMasterId + " and MF.sFieldName = 'PAN'");
                        sbTagMaster.AppendLine(")T) else ' **Field name [PAN] is missed in Multientity Tag' END AS GSTMissingFields");

                        sbTagMaster.AppendLine(" UNION ALL");
                        // The three bank fields that follow (bank name, branch and account number)
                        // are separate Text-only rows, each with its own missing-field message.
                        sbTagMaster.AppendLine("SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'NameoftheBank' and  TABLE_NAME = '" + sExtraFieldTableName + "') = 1 then");
                        sbTagMaster.AppendLine("(SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields + ' for GST field ''Name of the Bank'' in Multientity Tag.' END as GSTMissingFields FROM(");
                        sbTagMaster.AppendLine("select CASE WHEN MF.sFieldName = 'NameoftheBank' THEN case when F.iDataTypeId <>  0 then ' *Data Type must be [Text]' else '' end end AS GSTMissingFields");
                        sbTagMaster.AppendLine("from cCore_MasterTabs MT join cCore_MasterTables MTB on MT.iTabId = MTB.iTabId join cCore_MasterFields MF on MTB.iTableId = MF.iTableId join cCore_Fields F on F.iFieldId = MF.iFieldId  where MT.sCaption = 'GST' and MT.iMasterId = " + iTagMasterId + " and MF.sFieldName = 'NameoftheBank'");
                        sbTagMaster.AppendLine(")T) else ' **Field name [Name of the Bank] is missed in Multientity Tag' END AS GSTMissingFields");

                        sbTagMaster.AppendLine(" UNION ALL");
                        sbTagMaster.AppendLine("SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'Branch' and  TABLE_NAME = '" + sExtraFieldTableName + "') = 1 then");
                        sbTagMaster.AppendLine("(SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields + ' for GST field ''Branch'' in Multientity Tag.' END as GSTMissingFields FROM(");
                        sbTagMaster.AppendLine("select CASE WHEN MF.sFieldName = 'Branch' THEN case when F.iDataTypeId <>  0 then ' *Data Type must be [Text]' else '' end end AS GSTMissingFields");
                        sbTagMaster.AppendLine("from cCore_MasterTabs MT join cCore_MasterTables MTB on MT.iTabId = MTB.iTabId join cCore_MasterFields MF on MTB.iTableId = MF.iTableId join cCore_Fields F on F.iFieldId = MF.iFieldId  where MT.sCaption = 'GST' and MT.iMasterId = " + iTagMasterId + " and MF.sFieldName = 'Branch'");
                        sbTagMaster.AppendLine(")T) else ' **Field name [Branch] is missed in Multientity Tag' END AS GSTMissingFields");

                        sbTagMaster.AppendLine(" UNION ALL");
                        sbTagMaster.AppendLine("SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'AccountNo' and  TABLE_NAME = '" + sExtraFieldTableName + "') = 1 then");
                        sbTagMaster.AppendLine("(SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields + ' for GST field ''Account No'' in Multientity Tag.' END as GSTMissingFields FROM(");
                        sbTagMaster.AppendLine("select CASE WHEN MF.sFieldName = 'AccountNo' THEN case when F.iDataTypeId <>  0 then ' *Data Type must be [Text]' else '' end end AS GSTMissingFields");
                        sbTagMaster.AppendLine("from cCore_MasterTabs MT join cCore_MasterTables MTB on MT.iTabId = MTB.iTabId join cCore_MasterFields MF on MTB.iTableId = MF.iTableId join cCore_Fields F on F.iFieldId = MF.iFieldId  where MT.sCaption = 'GST' and MT.iMasterId = " + iTagMasterId + " and MF.sFieldName = 'AccountNo'");
                        sbTagMaster.AppendLine(")T) else ' **Field name [Account No] is missed in Multientity Tag' END AS GSTMissingFields");

                        sbTagMaster.AppendLine(" UNION ALL");
                        // Voucher prefix is the last tag field. The row after it has no UNION ALL,
                        // because the derived table closes next.
                        sbTagMaster.AppendLine("SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'Voucherprefix' and  TABLE_NAME = '" + sExtraFieldTableName + "') = 1 then");
                        sbTagMaster.AppendLine("(SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields + ' for GST field ''Voucher prefix'' in Multientity Tag.' END as GSTMissingFields FROM(");
                        sbTagMaster.AppendLine("select CASE WHEN MF.sFieldName = 'Voucherprefix' THEN ");
                        sbTagMaster.AppendLine("case when F.iDataTypeId <>  0 then ' *Data Type must be [Text]' else '' end ");
                        sbTagMaster.AppendLine("end AS GSTMissingFields");
                        sbTagMaster.AppendLine("from cCore_MasterTabs MT join cCore_MasterTables MTB on MT.iTabId = MTB.iTabId join cCore_MasterFields MF on MTB.iTableId = MF.iTableId join cCore_Fields F on F.iFieldId = MF.iFieldId  where MT.sCaption = 'GST' and MT.iMasterId = " + iTagMasterId + " and MF.sFieldName = 'Voucherprefix'");
                        sbTagMaster.AppendLine(")T) else ' **Field name [Voucher prefix] is missed in Multientity Tag' END AS GSTMissingFields");

                        // This closes derived table A. The outer select then returns the
                        // GSTMissingFields value of every row above.
                        sbTagMaster.AppendLine(" )A");
                        #endregion

                        // The tag rows go into the same buffer after the Account and Product rows,
                        // so the report keeps the order in which the blocks run.
                        sbGSTFields = RetMessageAfterExecuting(sbTagMaster.ToString(), ref error, ref sbGSTFieldsValid);
                        if (sbGSTFields == null)
                        {
                            strError = error;
                            return null;
                        }
                    }
                }
                #endregion


                #region Ship To Seperated Address as a Master
                // Starts empty so that it is defined in shipping modes 0 and 2, where no separate
                // ship-to master is read.
                string sShipToExtraFieldTableName = string.Empty;
                // Only shipping mode 1 keeps the ship-to address in a separate master, whose id
                // comes from iShipAddIsASeperateMaster.
                if (objGSTPreferences.iShippingDetails == 1)
                {
                    // iShipAddIsASeperateMaster holds the id of the master chosen for ship-to
                    // addresses. That id finds the extra-fields table and also filters the layout
                    // rows below.
                    sShipToExtraFieldTableName = GetMasterExtraFieldsTableName(objGSTPreferences.iShipAddIsASeperateMaster, ref error);
                    // Unlike the tag block, which tests with IsNullOrEmpty, this test also skips
                    // the block when the table name is only whitespace.
                    if (!string.IsNullOrWhiteSpace(sShipToExtraFieldTableName))
                    {
                        #region Get Master Details
                        StringBuilder sbShipAdd = new StringBuilder();
                        // These fragments are appended with no separators, so each one must start
                        // or end with its own space or parenthesis to keep the SQL tokens apart.
                        sbShipAdd.AppendFormat("SELECT A.GSTMissingFields FROM ( ");
                        // Here the StateName existence test has no DATA_TYPE condition, so a
                        // column named StateName of any type counts as present.
                        sbShipAdd.AppendFormat("SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'StateName' and  TABLE_NAME = '" + sShipToExtraFieldTableName + "') = 1 then");
                        // The label in the message is added only when at least one rule produced
                        // text, as in every check.
                        sbShipAdd.AppendFormat("(SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields +' for GST field ''State Name'' in Shipping address is a separate master tag.' END as GSTMissingFields FROM(");
                        sbShipAdd.AppendFormat("select CASE WHEN MF.sFieldName = 'StateName' THEN ");
                        sbShipAdd.AppendFormat("case when F.iDataTypeId <>  12 then ' *Data Type must be [Master]' else '' end + case when MF.iLinkMasterId <> " + iStateMasterTypeId + " then ' *Master to link must be [State]' else '' end + ");
                        sbShipAdd.AppendFormat("case when MF.sMandatoryFields = '' then ' *Mandatory Fields must be [iMasterId,sName,sCode]' else '' end");
                        sbShipAdd.AppendFormat(" end AS GSTMissingFields ");
                        // The ship-to master id is concatenated here, so the State check reads the
                        // layout of that master's GST tab and not the Account master's.
                        sbShipAdd.AppendFormat("from cCore_MasterTabs MT join cCore_MasterTables MTB on MT.iTabId = MTB.iTabId join cCore_MasterFields MF on MTB.iTableId = MF.iTableId join cCore_Fields F on F.iFieldId = MF.iFieldId  where MT.sCaption = 'GST' and MT.iMasterId = " + objGSTPreferences.iShipAddIsASeperateMaster + " and MF.sFieldName = 'StateName' ");
                        sbShipAdd.AppendFormat(")T) else ' **Field name [State Name] is missed in Shipping address is a separate master tag.' END AS GSTMissingFields");

                        sbShipAdd.AppendFormat(" UNION ALL ");
                        // Country on the ship-to master repeats the Account-master Country rules,
                        // comparing the link against the Country id.
                        sbShipAdd.AppendFormat("SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'iGSTCountry' and  TABLE_NAME = '" + sShipToExtraFieldTableName + "') = 1 then");
                        sbShipAdd.AppendFormat("(SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields +' for GST field ''Country'' in Shipping address is a separate master tag.' END as GSTMissingFields FROM(");
                        sbShipAdd.AppendFormat("select CASE WHEN MF.sFieldName = 'iGSTCountry' THEN ");
                        sbShipAdd.AppendFormat("case when F.iDataTypeId <> 12 then ' *Data Type must be [Master]' else '' end + case when MF.iLinkMasterId <> " + iCountryMasterTypeId + " then ' *Master to link must be [Country]' else '' end + ");
                        sbShipAdd.AppendFormat("case when MF.sMandatoryFields = '' then ' *Mandatory Fields must be [iMasterId,sName,sCode]' else '' end");
                        sbShipAdd.AppendFormat(" end AS GSTMissingFields ");
                        // The layout row is taken from the same ship-to master id as the State
                        // check.
                        sbShipAdd.AppendFormat("from cCore_MasterTabs MT join cCore_MasterTables MTB on MT.iTabId = MTB.iTabId join cCore_MasterFields MF on MTB.iTableId = MF.iTableId join cCore_Fields F on F.iFieldId = MF.iFieldId  where MT.sCaption = 'GST' and MT.iMasterId = " + objGSTPreferences.iShipAddIsASeperateMaster + " and MF.sFieldName = 'iGSTCountry' ");
                        sbShipAdd.AppendFormat(")T) else ' **Field name [Country] is missed in Shipping address is a separate master tag.' END AS GSTMissingFields");

                        sbShipAdd.AppendFormat(" UNION ALL ");
                        // For City, a column of any type passes, and a missing column yields the
                        // "**" message.
                        sbShipAdd.AppendFormat("SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'City' and  TABLE_NAME = '" + sShipToExtraFieldTableName + "') = 1 then");
                        // For City only the column's existence is checked; its type and master
                        // link are not checked.
                        sbShipAdd.AppendFormat(" '' else ' **Field name [City] is missed in Shipping address is a separate master tag.' END AS GSTMissingFields");

                        sbShipAdd.AppendFormat(" UNION ALL ");
                        // The two address lines are Text-only checks, each tested in the ship-to
                        // extra-fields table.
                        sbShipAdd.AppendFormat("SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'ShippingAddress1' and  TABLE_NAME = '" + sShipToExtraFieldTableName + "') = 1 then");
                        sbShipAdd.AppendFormat("(SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields +' for GST field ''Shipping Address1'' in Shipping address is a separate master tag.' END as GSTMissingFields FROM(");
                        sbShipAdd.AppendFormat("select CASE WHEN MF.sFieldName = 'ShippingAddress1' THEN case when F.iDataTypeId <>  0 then ' *Data Type must be [Text]' else '' end end AS GSTMissingFields ");
                        sbShipAdd.AppendFormat("from cCore_MasterTabs MT join cCore_MasterTables MTB on MT.iTabId = MTB.iTabId join cCore_MasterFields MF on MTB.iTableId = MF.iTableId join cCore_Fields F on F.iFieldId = MF.iFieldId  where MT.sCaption = 'GST' and MT.iMasterId = " + objGSTPreferences.iShipAddIsASeperateMaster + " and MF.sFieldName = 'ShippingAddress1' ");
                        sbShipAdd.AppendFormat(")T) else ' **Field name [Shipping Address1] is missed in Shipping address is a separate master tag.' END AS GSTMissingFields");

                        sbShipAdd.AppendFormat(" UNION ALL ");
                        sbShipAdd.AppendFormat("SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'ShippingAddress2' and  TABLE_NAME = '" + sShipToExtraFieldTableName + "') = 1 then");
                        sbShipAdd.AppendFormat("(SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields +' for GST field ''Shipping Address2'' in Shipping address is a separate master tag.' END as GSTMissingFields FROM(");
                        sbShipAdd.AppendFormat("select CASE WHEN MF.sFieldName = 'ShippingAddress2' THEN case when F.iDataTypeId <>  0 then ' *Data Type must be [Text]' else '' end end AS GSTMissingFields ");
                        sbShipAdd.AppendFormat("from cCore_MasterTabs MT join cCore_MasterTables MTB on MT.iTabId = MTB.iTabId join cCore_MasterFields MF on MTB.iTableId = MF.iTableId join cCore_Fields F on F.iFieldId = MF.iFieldId  where MT.sCaption = 'GST' and MT.iMasterId = " + objGSTPreferences.iShipAddIsASeperateMaster + " and MF.sFieldName = 'ShippingAddress2' ");
                        sbShipAdd.AppendFormat(")T) else ' **Field name [Shipping Address2] is missed in Shipping address is a separate master tag.' END AS GSTMissingFields");

                        // The closing ")A" follows the last row directly. The fragment before it
                        // ends with the column alias, so no separator is needed.
                        sbShipAdd.AppendFormat(")A");

                        #endregion
                        // The ship-to rows join the report after any tag rows.
                        sbGSTFields = RetMessageAfterExecuting(sbShipAdd.ToString(), ref error, ref sbGSTFieldsValid);
                        if (sbGSTFields == null)
                        {
                            strError = error;
                            return null;
                        }
                    }
                }
                #endregion

                #region ECom Operator as a Separate Master
                // The separate e-commerce operator master is checked only when the eTIN flag is
                // off and a master id of 0 or more is set; -1 means none is selected.
                if (!objGSTPreferences.bEcom_etin && objGSTPreferences.iEComOperatorAsASeparateMaster > -1)
                {
                    // The id is the master chosen as the e-commerce operator in preferences. Its
                    // extra-fields table must exist for the eTIN check to run.
                    string sEComOperatorExtraFieldTableName = GetMasterExtraFieldsTableName(objGSTPreferences.iEComOperatorAsASeparateMaster, ref error);
                    if (!string.IsNullOrWhiteSpace(sEComOperatorExtraFieldTableName))
                    {
                        #region Get Master Details
                        // Assigning sQuery here replaces the master query text built earlier.
                        sQuery = "SELECT A.GSTMissingFields FROM ( ";
                        // Only eTIN is checked for the operator master, as a Text field.
                        sQuery += "SELECT CASE WHEN(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'eTIN' and  TABLE_NAME = '" + sEComOperatorExtraFieldTableName + "') = 1 then ";
                        sQuery += " (SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields + ' for GST field ''eTIN'' in selected E-Commerce Operator as a separate master.' END as GSTMissingFields FROM( ";
                        sQuery += " select CASE WHEN MF.sFieldName = 'eTIN' THEN case when F.iDataTypeId <>  0 then ' *Data Type must be [Text]' else '' end end AS GSTMissingFields ";
                        // The operator master id is concatenated as a number, so the layout row
                        // comes from that master's GST tab.
                        sQuery += " from cCore_MasterTabs MT join cCore_MasterTables MTB on MT.iTabId = MTB.iTabId join cCore_MasterFields MF on MTB.iTableId = MF.iTableId join cCore_Fields F on F.iFieldId = MF.iFieldId where MT.sCaption = 'GST' and MT.iMasterId = "
                                    + objGSTPreferences.iEComOperatorAsASeparateMaster + " and MF.sFieldName = 'eTIN' ";
                        sQuery += " )T) else ' **Field name [eTIN] is missed in selected E-Commerce Operator as a separate master' END AS GSTMissingFields";
                        sQuery += " )A";
                        #endregion

                        // The operator row joins the report before any voucher messages.
                        sbGSTFields = RetMessageAfterExecuting(sQuery, ref error, ref sbGSTFieldsValid);
                        if (sbGSTFields == null)
                        {
                            strError = error;
                            return null;
                        }
                    }
                }
                #endregion

                // Sections come from the preferences helper, with any error text in sErrorMsg.
                // Each one carries a voucher type, a section name, a mapping type and a nature of
                // document, and the code below reads all four.
                objFS.lstSec = objBLPreferences.GetSectionsData(iCompId, ref sErrorMsg);
                // Only sections with mapping type 0 are validated; the voucher loop below covers
                // exactly these.
                objFS.lstSec = objFS.lstSec.Where(x => x.iMappingType == 0).ToList();
                // lstVM keeps the filtered sections so the loop can count how many sections one
                // voucher type is mapped to.
                lstVM = objFS.lstSec.ToList();
                // Cleared before the loop; each voucher iteration assigns its own query text.
                sQuery = string.Empty;

                if (objFS.lstSec != null)
                {
                    // An empty section list skips all voucher checks, and the method returns the
                    // master results alone.
                    if (objFS.lstSec.Count > 0)
                    {
                        // Each list holds the voucher types derived from the given base types. The
                        // lists are fetched once, before the loop, and decide which checks apply
                        // to each voucher.
                        List<IdNamePair> lstInv = GetVTypesByBaseVType("4096,3840", ref sErrorMsg, iCompId);
                        // Each list is required, and a null one ends the run before any voucher is
                        // checked.
                        if (lstInv == null) { strError = sErrorMsg; return null; }
                        // lstDNCN adds the Inclusive Tax and Item checks for its types and exempts
                        // them from the Is IGST check.
                        List<IdNamePair> lstDNCN = GetVTypesByBaseVType("4608", ref sErrorMsg, iCompId);
                        if (lstDNCN == null) { strError = sErrorMsg; return null; }
                        // lstEXP drives the refund and reverse-charge checks and exempts export
                        // types from the shipping mode 2 checks.
                        List<IdNamePair> lstEXP = GetVTypesByBaseVType("4864", ref sErrorMsg, iCompId);
                        if (lstEXP == null) { strError = sErrorMsg; return null; }
                        List<IdNamePair> lstAdjASS = GetVTypesByBaseVType("6144,6912", ref sErrorMsg, iCompId);
                        if (lstAdjASS == null) { strError = sErrorMsg; return null; }
                        // lstIMP decides, per voucher, whether Type of Purchase must appear in the
                        // body.
                        List<IdNamePair> lstIMP = GetVTypesByBaseVType("2560,1280,768,2304,7936,8192", ref sErrorMsg, iCompId);
                        if (lstIMP == null) { strError = sErrorMsg; return null; }
                        // Types in lstAGS are exempt from the Is IGST check and from the header
                        // Inclusive Tax check for notes.
                        List<IdNamePair> lstAGS = GetVTypesByBaseVType("1792,2048,6400", ref sErrorMsg, iCompId);
                        if (lstAGS == null) { strError = sErrorMsg; return null; }
                        int iHeaderDataTableVtypeValue = 0;
                        // Starts at -1 and is overwritten from each section before it is read.
                        int iNatureOfDocument = -1;
                        string sVoucherName = string.Empty;
                        string sSectionName = string.Empty;
                        string sDocumentTypeName = string.Empty;
                        string sHeaderDataTableName = string.Empty;
                        string sImpRegDataTableName = string.Empty;
                        string sIndtaBodyScreenDataTableName = string.Empty;
                        // Replaced for each voucher by the section's GST field list, which then
                        // filters that voucher's mappings.
                        List<IDNameTag> lstGSTFields = new List<IDNameTag>();
                        // clsBLPrefs serves the mapping and GST field lookups made inside the
                        // loop.
                        BLPreferences clsBLPrefs = new BLPreferences();

                        #region Check section voucher types and Check Valid fields
                        // Each section is checked on its own. A voucher type mapped to both B2B
                        // and B2C is therefore checked twice, once under each section name.
                        for (int i = 0; i < objFS.lstSec.Count; i++)
                        {
                            // Objects in the loop keep their values from the previous iteration
                            // and are overwritten here at the start of each one.
                            objFS.iVoucherType = objFS.lstSec[i].iVoucherType;
                            // Most checks below are chosen by comparing this name with strings
                            // such as "B2B" or "EXP". C# string == is ordinal and case-sensitive,
                            // so "b2b" matches none of them.
                            sSectionName = objFS.lstSec[i].sSectionName;
                            // The nature of document matters only for the Type of Delivery Note
                            // check.
                            iNatureOfDocument = objFS.lstSec[i].iNatureOfDocument;
                            // Table names are built from the voucher type and year; for voucher
                            // type 3335 in year 5 they are tCore_HeaderData3335_5 and
                            // tCore_Data3335_5.
                            sHeaderDataTableName = "tCore_HeaderData" + objFS.iVoucherType.ToString() + "_" + iYearId.ToString();
                            // The data table with the same suffix holds body columns. Body-field
                            // existence tests therefore look there, while header tests look in the
                            // header data table.
                            sImpRegDataTableName = "tCore_Data" + objFS.iVoucherType.ToString() + "_" + iYearId.ToString();
                            sIndtaBodyScreenDataTableName = "tCore_IndtaBodyScreenData_" + iYearId.ToString();

                            // The caption is looked up for each voucher type, and an empty caption
                            // stops this section's checks.
                            sVoucherName = GetVoucherNamebyVoucherType(iCompId, objFS.iVoucherType);
                            // Voucher types with no name are skipped without a message.
                            if (string.IsNullOrEmpty(sVoucherName))
                            {
                                // Skipping here also skips the mapping checks for this section, so
                                // such a voucher type adds nothing to the report.
                                continue;
                            }
                            // The caption keeps the raw name for helpers and plain text. The
                            // escaped copy doubles single quotes so the name can sit inside SQL
                            // string literals; for example, O'Brien becomes O''Brien.
                            string sVoucherCaption = sVoucherName;
                            sVoucherName = sVoucherName.Replace("'", "''");
                            #region Get Voucher Details
                            // The first voucher query starts here. Later rows in it are joined
                            // with UNION ALL.
                            sQuery = "SELECT A.GSTMissingFields FROM ( ";

                            // When body-field checking is enabled for invoice-type vouchers, Place
                            // of Supply is expected per line in the body (PlaceofSupplyb in the
                            // data table); otherwise it is expected once in the header.
                            if (iEnableCrDrBodyFldsQuery > 0 && lstInv.Where(x => x.ID.ToString() == objFS.iVoucherType.ToString()).Count() > 0)
                            {
                                //Place Of Supply exist in Voucher Master Body Layout

                                sQuery += "SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'PlaceofSupplyb' and  TABLE_NAME = '" + sImpRegDataTableName + "') = 1 then ";
                                // The escaped voucher name goes inside a SQL string literal, so a
                                // quote in the caption does not end the literal early.
                                sQuery += "(SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields +' for GST field ''Place of Supply'' in edit layout body field of " + sVoucherName + ".' END as GSTMissingFields FROM( ";
                                sQuery += "select CASE WHEN VF.sFieldName = 'PlaceofSupplyb' THEN ";
                                // Voucher fields keep their link in iMasterLink, while master
                                // fields use iLinkMasterId. Both are compared with the same State
                                // id.
                                sQuery += "case when F.iDataTypeId <> 12 then ' *Data Type must be [Master]' else '' end + case when VF.iMasterLink <> " + iStateMasterTypeId + " then ' *Master to link must be [State]' else '' end + ";
                                // Voucher fields need only iMasterId and sName as mandatory
                                // fields, while master fields above need sCode as well; only
                                // emptiness is tested, not the actual list.
                                sQuery += "case when VF.sMandatoryFields = '' then ' *Mandatory Fields must be [iMasterId,sName]' else '' end ";
                                sQuery += "end AS GSTMissingFields ";
                                // Voucher definitions and their fields live in year-suffixed
                                // tables; in year 5 these are cCore_Vouchers_5 and
                                // cCore_VoucherFields_5. In these lookups bHeader 0 selects body
                                // fields and bHeader 1 header fields.
                                sQuery += "from cCore_Vouchers_" + iYearId + " V join cCore_VoucherFields_" + iYearId +
                                        " VF on V.iVoucherType = VF.iVoucherType join cCore_Fields F on F.iFieldId=VF.iUniqueId where V.iVoucherType = "
                                        + objFS.iVoucherType + " and VF.sFieldName = 'PlaceofSupplyb' and bHeader in (0) ";
                                // The missing-field message names the body layout and the escaped
                                // voucher caption, because it is also a SQL literal.
                                sQuery += ")T) else ' **Field name [Place of Supply] is missed in edit layout body field of " + sVoucherName + " voucher.' END AS GSTMissingFields ";
                            }
                            else
                            {
                                //Place Of Supply exist in Voucher Master Header Layout
                                sQuery += "SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'PlaceofSupply' and  TABLE_NAME = '" + sHeaderDataTableName + "') = 1 then ";
                                // Header mode looks for PlaceofSupply, without the trailing b, in
                                // the header data table.
                                sQuery += "(SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields + ' for GST field ''Place of Supply'' in edit layout header field of " + sVoucherName + ".' END as GSTMissingFields FROM( ";
                                sQuery += "select CASE WHEN VF.sFieldName = 'PlaceofSupply' THEN ";
                                // The header Place of Supply has the same three rules as the body
                                // one; only the field name and the layout part differ.
                                sQuery += "case when F.iDataTypeId <> 12 then ' *Data Type must be [Master]' else '' end + case when VF.iMasterLink <> " + iStateMasterTypeId + " then ' *Master to link must be [State]' else '' end + ";
                                sQuery += "case when VF.sMandatoryFields = '' then ' *Mandatory Fields must be [iMasterId,sName]' else '' end ";
                                sQuery += "end AS GSTMissingFields ";
                                sQuery += "from cCore_Vouchers_" + iYearId + " V join cCore_VoucherFields_" + iYearId +
                                        " VF on V.iVoucherType = VF.iVoucherType join cCore_Fields F on F.iFieldId=VF.iUniqueId where V.iVoucherType = "
                                        + objFS.iVoucherType + " and VF.sFieldName = 'PlaceofSupply' and bHeader=1 ";
                                sQuery += ")T) else ' **Field name [Place of Supply] is missed in edit layout header field of " + sVoucherName + " voucher.' END AS GSTMissingFields ";
                            }
                            // Is IGST is required in the header only for voucher types outside the
                            // invoice, debit/credit note, export and AGS groups.
                            if (lstInv.Where(x => x.ID.ToString() == objFS.iVoucherType.ToString()).Count() <= 0
                                && lstDNCN.Where(x => x.ID.ToString() == objFS.iVoucherType.ToString()).Count() <= 0
                                && lstEXP.Where(x => x.ID.ToString() == objFS.iVoucherType.ToString()).Count() <= 0
                                && lstAGS.Where(x => x.ID.ToString() == objFS.iVoucherType.ToString()).Count() <= 0)
                            {
                                //IsIGST exist in Voucher Master Header Layout

                                sQuery += " UNION ALL ";
                                // Is IGST is looked for in the header data table, and its layout
                                // row must be a header field.
                                sQuery += "SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'IsIGST' and  TABLE_NAME = '" + sHeaderDataTableName + "') = 1 then ";
                                sQuery += "(SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields +' for GST field ''Is IGST'' in edit layout header field of " + sVoucherName + ".' END as GSTMissingFields FROM(";
                                sQuery += "select CASE WHEN VF.sFieldName = 'IsIGST' THEN ";
                                // The default value must equal "0,No,1,Yes" exactly. A list with a
                                // trailing space, "0,No,1,Yes ", would fail.
                                sQuery += "case when F.iDataTypeId <> 9 then ' *Data Type must be [Number List]' else '' end + case when VF.sDefaultValue <> '0,No,1,Yes' then ' *Values must be [0,No,1,Yes]' else '' end ";
                                sQuery += "end AS GSTMissingFields ";
                                sQuery += "from cCore_Vouchers_" + iYearId + " V join cCore_VoucherFields_" + iYearId +
                                        " VF on V.iVoucherType=VF.iVoucherType join cCore_Fields F on F.iFieldId=VF.iUniqueId where V.iVoucherType = "
                                        + objFS.iVoucherType + " and VF.sFieldName = 'IsIGST' and bHeader=1 ";
                                sQuery += ")T) else ' **Field name [Is IGST] is missed in edit layout header field of " + sVoucherName + " voucher.' END AS GSTMissingFields ";
                            }

                            // The eTIN tag check applies only to these six section names, and only
                            // when the eTIN flag is set.
                            if (objGSTPreferences.bEcom_etin && (sSectionName == "B2B" || sSectionName == "B2C" || sSectionName == "CN-Purchase" || sSectionName == "DN-Purchase" || sSectionName == "CN-Sales" || sSectionName == "DN-Sales"))
                            {
                                // The eTIN tag field is checked only when the eTIN flag is on and
                                // no separate operator master is chosen.
                                if (objGSTPreferences.bEcom_etin && objGSTPreferences.iEComOperatorAsASeparateMaster <= 0)
                                {
                                    // GetEtin reads the eTIN setting for the preferences' company
                                    // and the current year. Its Id answers the TCS question below,
                                    // and its Tag is the caption of the eTIN field.
                                    DradeVel.DataStructs.IDNameTag oEtin = new DradeVel.BL.BLPreferences().GetEtin(objGSTPreferences.iCompanyId, iYearId, ref sErrorMsg);
                                    if (oEtin == null) { strError = sErrorMsg; return null; }


                                    //=> Is e-commerce operator is subjected to TCS provision?* -> Yes
                                    if (oEtin.Id == 1)
                                    {
                                        // A further set of base types decides which vouchers need
                                        // the eTIN field. This list is fetched again for each
                                        // qualifying section.
                                        List<IdNamePair> lstPosting = GetVTypesByBaseVType("3328,6144,6912,5632,1792,7424,4608,4096,3840,2048", ref sErrorMsg, iCompId);
                                        if (lstPosting.Where(x => x.ID.ToString() == objFS.iVoucherType.ToString()).Count() > 0)
                                        {
                                            //=> Subjected to TCS provision
                                            if (!string.IsNullOrEmpty(oEtin.Tag))
                                            {
                                                // The column name is the tag caption with
                                                // punctuation and spaces removed; for example,
                                                // "E-Com (TIN)" becomes "EComTIN". The caption
                                                // itself is only quote-escaped for the message.
                                                string sTag = oEtin.Tag.Replace(",", string.Empty).Replace(".", string.Empty).Replace("/", string.Empty).Replace(" ", string.Empty).Replace("-", string.Empty).Replace("(", string.Empty).Replace(")", string.Empty).Replace("'", string.Empty);
                                                string sTagName = oEtin.Tag.Replace("'", "''");
                                                sQuery += " UNION ALL ";
                                                // The stripped tag is used as both the column name
                                                // and the layout field name, so the voucher field
                                                // must be named exactly like the caption with those
                                                // characters removed.
                                                sQuery += "SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE '" + sTag + "' and  TABLE_NAME = '" + sHeaderDataTableName + "') = 1 then ";
                                                // The label in the message uses the quote-escaped
                                                // caption so that it can sit inside the SQL literal.
                                                sQuery += "(SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields +' for GST field ''" + sTagName + "'' in edit layout header field of " + sVoucherName + ".' END as GSTMissingFields FROM( ";
                                                sQuery += "select CASE WHEN VF.sFieldName = '" + sTag + "' THEN ";
                                                sQuery += "case when F.iDataTypeId <> 0 then ' *Data Type must be [Text]' else '' end ";
                                                sQuery += "end AS GSTMissingFields ";
                                                sQuery += "from cCore_Vouchers_" + iYearId + " V join cCore_VoucherFields_" + iYearId +
                                                        " VF on V.iVoucherType=VF.iVoucherType join cCore_Fields F on F.iFieldId=VF.iUniqueId where V.iVoucherType = "
                                                        + objFS.iVoucherType + " and VF.sFieldName = '" + sTag + "' and bHeader=1 ";
                                                sQuery += ")T) else ' **Field name [" + sTagName + "] is missed in edit layout header field of " + sVoucherName + " voucher.' END AS GSTMissingFields ";
                                            }
                                        }
                                    }
                                }
                            }



                            // Type of Delivery Note exist in Voucher Master Header Layout
                            List<IdNamePair> lstAll = GetVTypesByBaseVType("3328,5632,7424,6144,6912", ref sErrorMsg, iCompId);
                            // Unlike the lists fetched before the loop, this one is fetched again
                            // for every section.
                            if (lstAll == null) { strError = sErrorMsg; return null; }
                            // The delivery-note check needs both conditions: the voucher type in
                            // this group and nature of document 3.
                            if (lstAll.Where(x => x.ID.ToString() == objFS.iVoucherType.ToString()).Count() > 0)
                            {
                                // Type of Delivery Note is required only for sections whose nature
                                // of document is 3 and whose voucher type is in this group.
                                if (iNatureOfDocument == 3)
                                {
                                    sQuery += " UNION ALL ";
                                    // Type of Delivery Note must be a header Number List with an
                                    // exact value list.
                                    sQuery += "SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'TypeofDeliveryNote' and  TABLE_NAME = '" + sHeaderDataTableName + "') = 1 then ";
                                    sQuery += "(SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields +' for GST field ''Type of Delivery Note'' in edit layout header field of " + sVoucherName + ".' END as GSTMissingFields FROM( ";
                                    sQuery += "select CASE WHEN VF.sFieldName = 'TypeofDeliveryNote' THEN (case when F.iDataTypeId <> 9 then ' *Data Type must be [Number List]' else '' end + ";
                                    // The value list must match exactly, including the casing and
                                    // hyphen of "Intra-State".
                                    sQuery += "case when VF.sDefaultValue <> '0,Job Work,1,Supply on approval,2,Liquid Gas,3,Intra-State,4,None' then ' *Values must be [0,Job Work,1,Supply on approval,2,Liquid Gas,3,Intra-State,4,None]' else '' end ) ";
                                    sQuery += "end AS GSTMissingFields  ";
                                    sQuery += "from cCore_Vouchers_" + iYearId + " V join cCore_VoucherFields_" + iYearId +
                                            " VF on V.iVoucherType=VF.iVoucherType join cCore_Fields F on F.iFieldId=VF.iUniqueId where V.iVoucherType = "
                                            + objFS.iVoucherType + " and VF.sFieldName = 'TypeofDeliveryNote' and bHeader=1 ";
                                    sQuery += ")T) else ' **Field name [Type of Delivery Note] is missed in edit layout header field of " + sVoucherName + " voucher.' END AS GSTMissingFields ";
                                }
                            }

                            // Business Types can be required only for these four section names.
                            if (sSectionName == "B2B" || sSectionName == "B2C" || sSectionName == "EXP" || sSectionName == "IMP")
                            {
                                // A value of -1 or less is a lookup failure. A value of 0, when
                                // the voucher type is mapped to more than one section, means the
                                // voucher itself must carry Business Types to tell the sections
                                // apart.
                                int iBusinessTypes = GetBusinessTypeFrom(objFS.iVoucherType, sSectionName, ref sErrorMsg);
                                // GetBusinessTypeFrom reports its failure text through sErrorMsg,
                                // which then becomes strError.
                                if (iBusinessTypes <= -1)
                                {
                                    strError = sErrorMsg;
                                    return null;
                                }
                                if (iBusinessTypes == 0)
                                {
                                    // lstVM is the filtered section list. If voucher type 3335
                                    // appears in both B2B and B2C the count is 2, so Business
                                    // Types must be on its header. With B2B alone the count is 1
                                    // and the check is skipped.
                                    if (lstVM.Where(x => x.iVoucherType == objFS.iVoucherType).Count() > 1)
                                    {
                                        // Business Type exist in Voucher Master Header Layout
                                        sQuery += " UNION ALL ";
                                        // The header field uses the same four-value list as the
                                        // Account master's Business Types.
                                        sQuery += "SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'BusinessTypes' and  TABLE_NAME = '" + sHeaderDataTableName + "') = 1 then ";
                                        sQuery += "(SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields +' for GST field ''Business Types'' in edit layout header field of " + sVoucherName + ".' END as GSTMissingFields FROM( ";
                                        sQuery += "select CASE WHEN VF.sFieldName = 'BusinessTypes' THEN (case when F.iDataTypeId <> 9 then ' *Data Type must be [Number List]' else '' end + ";
                                        sQuery += "case when VF.sDefaultValue <> '0,B2B,1,B2C,2,EXP,3,IMP' then ' *Values must be [0,B2B,1,B2C,2,EXP,3,IMP]' else '' end ) ";
                                        sQuery += "end AS GSTMissingFields  ";
                                        sQuery += "from cCore_Vouchers_" + iYearId + " V join cCore_VoucherFields_" + iYearId +
                                                " VF on V.iVoucherType=VF.iVoucherType join cCore_Fields F on F.iFieldId=VF.iUniqueId where V.iVoucherType = "
                                                + objFS.iVoucherType + " and VF.sFieldName = 'BusinessTypes' and bHeader=1 ";
                                        sQuery += ")T) else ' **Field name [Business Types] is missed in edit layout header field of " + sVoucherName + " voucher.' END AS GSTMissingFields ";
                                    }
                                }
                            }
                            // The voucher query always has at least the Place of Supply row, so
                            // derived table A is never empty.
                            sQuery += " )A ";
                            #endregion

                            // The first voucher query runs as soon as it is complete. If it fails,
                            // strError takes sErrorMsg and the remaining checks for this and all
                            // later vouchers never run.
                            sbGSTFields = RetMessageAfterExecuting(sQuery, ref sErrorMsg, ref sbGSTFieldsValid);
                            if (sbGSTFields == null)
                            {
                                strError = sErrorMsg;
                                return null;
                            }

                            // In shipping mode 2 every non-export voucher must carry the shipping
                            // address and state in its own header.
                            if (objGSTPreferences.iShippingDetails == 2 && lstEXP.Where(x => x.ID.ToString() == objFS.iVoucherType.ToString()).Count() <= 0)
                            {
                                // The shipping query is separate from the first voucher query, so
                                // its rows follow that query's rows in the report.
                                sQuery = "SELECT A.GSTMissingFields FROM ( ";
                                // RetValidFldsQryByField builds the row for a named field from the
                                // field label, the caption, the voucher type and the year. It gets
                                // the unescaped caption, so any quoting for the message is left to
                                // that helper.
                                sQuery += RetValidFldsQryByField("Shipping Address1", sVoucherCaption, objFS.iVoucherType, iYearId, true);
                                sQuery += " UNION ALL ";
                                sQuery += RetValidFldsQryByField("Shipping Address2", sVoucherCaption, objFS.iVoucherType, iYearId, true);
                                sQuery += " UNION ALL ";
                                // State Name on the voucher header follows the same rules as Place
                                // of Supply: Master type, a link to the State id, and a non-empty
                                // mandatory-field list.
                                sQuery += "SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'StateName' and  TABLE_NAME = '" + sHeaderDataTableName + "') = 1 then ";
                                sQuery += "(SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields + ' for GST field ''State Name'' in edit layout header field of " + sVoucherName + ".' END as GSTMissingFields FROM( ";
                                sQuery += "select CASE WHEN VF.sFieldName = 'StateName' THEN ";
                                sQuery += "case when F.iDataTypeId <> 12 then ' *Data Type must be [Master]' else '' end + case when VF.iMasterLink <> " + iStateMasterTypeId + " then ' *Master to link must be [State]' else '' end + ";
                                sQuery += "case when VF.sMandatoryFields = '' then ' *Mandatory Fields must be [iMasterId,sName]' else '' end ";
                                sQuery += "end AS GSTMissingFields ";
                                sQuery += "from cCore_Vouchers_" + iYearId + " V join cCore_VoucherFields_" + iYearId +
                                " VF on V.iVoucherType = VF.iVoucherType join cCore_Fields F on F.iFieldId=VF.iUniqueId where V.iVoucherType = "
                                + objFS.iVoucherType + " and VF.sFieldName = 'StateName' and bHeader=1 ";
                                sQuery += ")T) else ' **Field name [State Name] is missed in edit layout header field of " + sVoucherName + " voucher.' END AS GSTMissingFields ";
                                sQuery += " )A";

                                sbGSTFields = RetMessageAfterExecuting(sQuery, ref sErrorMsg, ref sbGSTFieldsValid);
                                if (sbGSTFields == null)
                                {
                                    strError = sErrorMsg;
                                    return null;
                                }
                            }

                            // Export sections must also carry export type, shipping bill number,
                            // date and port code in the header.
                            if (sSectionName == "EXP")
                            {
                                // The export query names each field both by label and by its
                                // sFieldName, such as ex_tp for Export Type.
                                sQuery = "SELECT A.GSTMissingFields FROM ( ";

                                sQuery += "SELECT CASE WHEN(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'ex_tp' and  TABLE_NAME = '" + sHeaderDataTableName + "') = 1 then ";
                                sQuery += "(SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields + ' for GST field ''Export Type[Field name ''ex_tp'']'' in edit layout header field of " + sVoucherName + ".' END as GSTMissingFields FROM( ";
                                sQuery += "select CASE WHEN VF.sFieldName = 'ex_tp' THEN(case when F.iDataTypeId <> 9 then ' *Data Type must be [Number List]' else '' end + ";
                                // Export Type must carry exactly these five codes, in this order.
                                sQuery += "case when VF.sDefaultValue <> '0,WPAY,1,WOPAY,2,SEWP,3,SEWOP,4,DE' then ' *Values must be [0,WPAY,1,WOPAY,2,SEWP,3,SEWOP,4,DE]' else '' end) ";
                                sQuery += "end AS GSTMissingFields ";
                                sQuery += "from cCore_Vouchers_" + iYearId + " V join cCore_VoucherFields_" + iYearId +
                                        " VF on V.iVoucherType = VF.iVoucherType join cCore_Fields F on F.iFieldId = VF.iUniqueId where V.iVoucherType = "
                                        + objFS.iVoucherType + " and VF.sFieldName = 'ex_tp' and bHeader=1 ";
                                sQuery += ")T) else ' **Field name [Export Type[Field name ''ex_tp'']] is missed in edit layout Header field of " + sVoucherName + " voucher.' END AS GSTMissingFields ";
                                sQuery += " UNION ALL ";

                                sQuery += "SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'sbnum' and  TABLE_NAME = '" + sHeaderDataTableName + "') = 1 then ";
                                sQuery += "(SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields +' for GST field ''Shipping Bill No[Field name ''sbnum'']'' in edit layout header field of " + sVoucherName + ".' END as GSTMissingFields FROM( ";
                                // Shipping Bill No and Port Code must be Text; Shipping Bill Date
                                // must be Date.
                                sQuery += "select CASE WHEN VF.sFieldName = 'sbnum' THEN (case when F.iDataTypeId <> 0 then ' *Data Type must be [Text]' else '' end ) ";
                                sQuery += "end AS GSTMissingFields ";
                                sQuery += "from cCore_Vouchers_" + iYearId + " V join cCore_VoucherFields_" + iYearId +
                                        " VF on V.iVoucherType = VF.iVoucherType join cCore_Fields F on F.iFieldId=VF.iUniqueId where V.iVoucherType = "
                                        + objFS.iVoucherType + " and VF.sFieldName = 'sbnum' and bHeader=1 ";
                                sQuery += ")T) else ' **Field name [Shipping Bill No[Field name ''sbnum'']] is missed in edit layout header field of " + sVoucherName + " voucher.' END AS GSTMissingFields ";
                                sQuery += " UNION ALL ";

                                sQuery += "SELECT CASE WHEN(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'sbdt' and  TABLE_NAME = '" + sHeaderDataTableName + "') = 1 then ";
                                sQuery += "(SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields + ' for GST field ''Shipping Bill Date[Field name ''sbdt'']'' in edit layout header field of " + sVoucherName + ".' END as GSTMissingFields FROM( ";
                                sQuery += "select CASE WHEN VF.sFieldName = 'sbdt' THEN(case when F.iDataTypeId <> 4 then ' *Data Type must be [Date]' else '' end) ";
                                sQuery += "end AS GSTMissingFields ";
                                sQuery += "from cCore_Vouchers_" + iYearId + " V join cCore_VoucherFields_" + iYearId +
                                        " VF on V.iVoucherType = VF.iVoucherType join cCore_Fields F on F.iFieldId = VF.iUniqueId where V.iVoucherType = "
                                        + objFS.iVoucherType + " and VF.sFieldName = 'sbdt' and bHeader=1 ";
                                sQuery += ")T) else ' **Field name [Shipping Bill Date[Field name ''sbdt'']] is missed in edit layout Header field of " + sVoucherName + " voucher.' END AS GSTMissingFields ";
                                sQuery += " UNION ALL ";

                                sQuery += "SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'sbpcode' and  TABLE_NAME = '" + sHeaderDataTableName + "') = 1 then ";
                                sQuery += "(SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields +' for GST field ''Port Code[Field name ''sbpcode'']'' in edit layout header field of " + sVoucherName + ".' END as GSTMissingFields FROM( ";
                                sQuery += "select CASE WHEN VF.sFieldName = 'sbpcode' THEN (case when F.iDataTypeId <> 0 then ' *Data Type must be [Text]' else '' end ) ";
                                sQuery += "end AS GSTMissingFields ";
                                sQuery += "from cCore_Vouchers_" + iYearId + " V join cCore_VoucherFields_" + iYearId +
                                        " VF on V.iVoucherType = VF.iVoucherType join cCore_Fields F on F.iFieldId=VF.iUniqueId where V.iVoucherType = "
                                        + objFS.iVoucherType + " and VF.sFieldName = 'sbpcode' and bHeader=1 ";
                                sQuery += ")T) else ' **Field name [Port Code[Field name ''sbpcode'']] is missed in edit layout header field of " + sVoucherName + " voucher.' END AS GSTMissingFields ";

                                sQuery += " )A";

                                // Export rows are added after any shipping rows for the same
                                // voucher.
                                sbGSTFields = RetMessageAfterExecuting(sQuery, ref sErrorMsg, ref sbGSTFieldsValid);
                                if (sbGSTFields == null)
                                {
                                    strError = sErrorMsg;
                                    return null;
                                }
                            }
                            // Note sections get either the body-field check or the header invoice
                            // fields, depending on the body-field setting and the voucher group.
                            if (sSectionName == "CN-Purchase" || sSectionName == "DN-Purchase" || sSectionName == "CN-Sales" || sSectionName == "DN-Sales")
                            {
                                #region Check fields in Voucher Master Body
                                // sbGSTFields is reused here as a SQL buffer; it is replaced by
                                // the result of executing the query below.
                                sbGSTFields = new StringBuilder();
                                // Body-field mode applies only when the setting is positive and
                                // the voucher belongs to the invoice group. All other note
                                // vouchers take the header branch below.
                                if (iEnableCrDrBodyFldsQuery > 0 && lstInv.Where(x => x.ID.ToString() == objFS.iVoucherType.ToString()).Count() > 0)
                                {
                                    #region Type of Purchase field exist in Voucher Master Body Layout
                                    sbGSTFields.Append("SELECT A.GSTMissingFields FROM( ");

                                    if (sSectionName == "CN-Purchase" || sSectionName == "DN-Purchase")
                                    {
                                        // Type of Purchase is a body field. Its existence is
                                        // tested in the data table, and its layout row is chosen
                                        // with bHeader=0.
                                        sbGSTFields.Append("SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'TypeofPurchase' and  TABLE_NAME = '" + sImpRegDataTableName + "') = 1 then  ");
                                        sbGSTFields.Append("(SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields +' for GST field ''Type of Purchase'' in edit layout body field of " + sVoucherName + ".' END as GSTMissingFields FROM(  ");
                                        sbGSTFields.Append("select CASE WHEN VF.sFieldName = 'TypeofPurchase' THEN (case when F.iDataTypeId <> 9 then ' *Data Type must be [Number List]' else '' end +  ");
                                        // The comparison is exact, so the default value must match
                                        // character for character, including the two spaces after
                                        // "Exempt" and the text "Section 17(5)".
                                        sbGSTFields.Append("case when VF.sDefaultValue <> '0,For Other than Business (T1),1,For Exempt  Supply (T2),2,For Credit not available (T3),3,For Taxable Supply (T4),4,For Common Credit - Non Business,5,For Common Credit - Exempt Supply,6,For Ineligible Credit Section 17(5)' then ' *Values must be [0,For Other than Business (T1),1,For Exempt  Supply (T2),2,For Credit not available (T3),3,For Taxable Supply (T4),4,For Common Credit - Non Business,5,For Common Credit - Exempt Supply,6,For Ineligible Credit Section 17(5)]' else '' end )  ");
                                        sbGSTFields.Append("end AS GSTMissingFields   ");
                                        sbGSTFields.Append("from cCore_Vouchers_" + iYearId + " V join cCore_VoucherFields_" + iYearId +
                                                " VF on V.iVoucherType=VF.iVoucherType join cCore_Fields F on F.iFieldId=VF.iUniqueId where V.iVoucherType = "
                                                + objFS.iVoucherType + " and VF.sFieldName = 'TypeofPurchase' and bHeader=0  ");
                                        sbGSTFields.Append(")T) else ' **Field name [Type of Purchase] is missed in edit layout body field of " + sVoucherName + " voucher.' END AS GSTMissingFields ");
                                    }
                                    sbGSTFields.Append(" )A ");
                                    #endregion
                                }
                                else
                                {
                                    #region Invoice No,Date fields exist in Voucher Master Header Layout
                                    // Without body-field mode, note vouchers must carry invoice
                                    // number, date and value in the header.
                                    sbGSTFields.Append("SELECT A.GSTMissingFields FROM( ");
                                    // Invoice number, date and value are expected as inum, idt and
                                    // val in the header data table.
                                    sbGSTFields.Append("SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'inum' and  TABLE_NAME = '" + sHeaderDataTableName + "') = 1 then ");
                                    sbGSTFields.Append("(SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields +' for GST field ''Invoice No [Field name''inum'']'' in edit layout header field of " + sVoucherName + ".' END as GSTMissingFields FROM(  ");
                                    sbGSTFields.Append("select CASE WHEN VF.sFieldName = 'inum' THEN (case when F.iDataTypeId <> 0 then ' *Data Type must be [Text]' else '' end )  ");
                                    sbGSTFields.Append("end AS GSTMissingFields  ");
                                    sbGSTFields.Append("from cCore_Vouchers_" + iYearId + " V join cCore_VoucherFields_" + iYearId +
                                            " VF on V.iVoucherType = VF.iVoucherType join cCore_Fields F on F.iFieldId=VF.iUniqueId where V.iVoucherType = "
                                            + objFS.iVoucherType + " and VF.sFieldName = 'inum' and bHeader=1  ");
                                    sbGSTFields.Append(")T) else ' **Field name [Invoice No [Field name''inum'']] is missed in edit layout Header field of " + sVoucherName + " voucher.' END AS GSTMissingFields ");
                                    sbGSTFields.Append(" UNION ALL ");
                                    sbGSTFields.Append("SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'idt' and  TABLE_NAME = '" + sHeaderDataTableName + "') = 1 then  ");
                                    sbGSTFields.Append("(SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields +' for GST field ''Invoice Date[Field name ''idt'']'' in edit layout header field of " + sVoucherName + ".' END as GSTMissingFields FROM(  ");
                                    sbGSTFields.Append("select CASE WHEN VF.sFieldName = 'idt' THEN (case when F.iDataTypeId <> 4 then ' *Data Type must be [Date]' else '' end  )  ");
                                    sbGSTFields.Append("end AS GSTMissingFields   ");
                                    sbGSTFields.Append("from cCore_Vouchers_" + iYearId + " V join cCore_VoucherFields_" + iYearId +
                                            " VF on V.iVoucherType=VF.iVoucherType join cCore_Fields F on F.iFieldId=VF.iUniqueId where V.iVoucherType = "
                                            + objFS.iVoucherType + " and VF.sFieldName = 'idt' and bHeader=1  ");
                                    sbGSTFields.Append(")T) else ' **Field name [Invoice Date[Field name ''idt'']] is missed in edit layout Header field of " + sVoucherName + " voucher.' END AS GSTMissingFields ");
                                    sbGSTFields.Append(" UNION ALL ");
                                    sbGSTFields.Append("SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'val' and  TABLE_NAME = '" + sHeaderDataTableName + "') = 1 then  ");
                                    sbGSTFields.Append("(SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields +' for GST field ''Invoice Value[Field name ''val'']'' in edit layout header field of " + sVoucherName + ".' END as GSTMissingFields FROM(  ");
                                    // Invoice Value must be a Fraction field.
                                    sbGSTFields.Append("select CASE WHEN VF.sFieldName = 'val' THEN (case when F.iDataTypeId <> 6 then ' *Data Type must be [Fraction]' else '' end  )  ");
                                    sbGSTFields.Append("end AS GSTMissingFields  ");
                                    sbGSTFields.Append("from cCore_Vouchers_" + iYearId + " V join cCore_VoucherFields_" + iYearId +
                                            " VF on V.iVoucherType=VF.iVoucherType join cCore_Fields F on F.iFieldId=VF.iUniqueId where V.iVoucherType = "
                                            + objFS.iVoucherType + " and VF.sFieldName = 'val' and bHeader=1  ");
                                    sbGSTFields.Append(")T) else ' **Field name [Invoice Value[Field name ''val'']] is missed in edit layout Header field of " + sVoucherName + " voucher.' END AS GSTMissingFields ");
                                    // Inclusive Tax is required only for voucher types outside the
                                    // AGS group.
                                    if (lstAGS.Where(x => x.ID.ToString() == objFS.iVoucherType.ToString()).Count() <= 0)
                                    {
                                        sbGSTFields.Append(" UNION ALL ");
                                        // Inclusive Tax must be a header Number List of No and
                                        // Yes.
                                        sbGSTFields.Append("SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'InclusiveTax' and  TABLE_NAME = '" + sHeaderDataTableName + "') = 1 then  ");
                                        sbGSTFields.Append("(SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields +' for GST field ''Inclusive Tax[Field name ''InclusiveTax'']'' in edit layout header field of " + sVoucherName + ".' END as GSTMissingFields FROM(  ");
                                        sbGSTFields.Append("select CASE WHEN VF.sFieldName = 'InclusiveTax' THEN (case when F.iDataTypeId <> 9 then ' *Data Type must be [Number List]' else '' end +  ");
                                        sbGSTFields.Append("case when VF.sDefaultValue <> '0,No,1,Yes' then ' *Values must be [0,No,1,Yes]' else '' end )  ");
                                        sbGSTFields.Append("end AS GSTMissingFields ");
                                        sbGSTFields.Append("from cCore_Vouchers_" + iYearId + " V join cCore_VoucherFields_" + iYearId +
                                                " VF on V.iVoucherType=VF.iVoucherType join cCore_Fields F on F.iFieldId=VF.iUniqueId where V.iVoucherType = "
                                                + objFS.iVoucherType + " and VF.sFieldName = 'InclusiveTax' and bHeader=1 ");
                                        sbGSTFields.Append(")T) else ' **Field name [Inclusive Tax] is missed in edit layout Header field of " + sVoucherName + " voucher.' END AS GSTMissingFields ");
                                    }
                                    sbGSTFields.Append(" UNION ALL ");
                                    // Every note section in this branch requires Reason For
                                    // Issuing Note, with the same seven-value list used for refund
                                    // vouchers below.
                                    sbGSTFields.Append("SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'ReasonForIssuingNote' and  TABLE_NAME = '" + sHeaderDataTableName + "') = 1 then  ");
                                    sbGSTFields.Append("(SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields +' for GST field ''Reason For Issuing Note'' in edit layout header field of " + sVoucherName + ".' END as GSTMissingFields FROM(  ");
                                    sbGSTFields.Append("select CASE WHEN VF.sFieldName = 'ReasonForIssuingNote' THEN (case when F.iDataTypeId <> 9 then ' *Data Type must be [Number List]' else '' end +  ");
                                    sbGSTFields.Append("case when VF.sDefaultValue <> '0,Sales Return,1,Post sale discount,2,Deficiency in service,3,Correction in invoice,4,Change in POS,5,Finalization of Provisional assessment,6,Others' then ' *Values must be [0,Sales Return,1,Post sale discount,2,Deficiency in service,3,Correction in invoice,4,Change in POS,5,Finalization of Provisional assessment,6,Others]' else '' end )  ");
                                    sbGSTFields.Append("end AS GSTMissingFields   ");
                                    sbGSTFields.Append("from cCore_Vouchers_" + iYearId + " V join cCore_VoucherFields_" + iYearId +
                                            " VF on V.iVoucherType=VF.iVoucherType join cCore_Fields F on F.iFieldId=VF.iUniqueId where V.iVoucherType = "
                                            + objFS.iVoucherType + " and VF.sFieldName = 'ReasonForIssuingNote' and bHeader=1 ");
                                    sbGSTFields.Append(")T) else ' **Field name [Reason For Issuing Note] is missed in edit layout Header field of " + sVoucherName + " voucher.' END AS GSTMissingFields ");
                                    if (sSectionName == "CN-Purchase" || sSectionName == "DN-Purchase")
                                    {
                                        sbGSTFields.Append(" UNION ALL ");
                                        // In the header branch, purchase notes also need Type of
                                        // Purchase in the body, with the same exact value list as
                                        // in body-field mode.
                                        sbGSTFields.Append("SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'TypeofPurchase' and  TABLE_NAME = '" + sImpRegDataTableName + "') = 1 then  ");
                                        sbGSTFields.Append("(SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields +' for GST field ''Type of Purchase'' in edit layout body field of " + sVoucherName + ".' END as GSTMissingFields FROM(  ");
                                        sbGSTFields.Append("select CASE WHEN VF.sFieldName = 'TypeofPurchase' THEN (case when F.iDataTypeId <> 9 then ' *Data Type must be [Number List]' else '' end +  ");
                                        sbGSTFields.Append("case when VF.sDefaultValue <> '0,For Other than Business (T1),1,For Exempt  Supply (T2),2,For Credit not available (T3),3,For Taxable Supply (T4),4,For Common Credit - Non Business,5,For Common Credit - Exempt Supply,6,For Ineligible Credit Section 17(5)' then ' *Values must be [0,For Other than Business (T1),1,For Exempt  Supply (T2),2,For Credit not available (T3),3,For Taxable Supply (T4),4,For Common Credit - Non Business,5,For Common Credit - Exempt Supply,6,For Ineligible Credit Section 17(5)]' else '' end )  ");
                                        sbGSTFields.Append("end AS GSTMissingFields   ");
                                        sbGSTFields.Append("from cCore_Vouchers_" + iYearId + " V join cCore_VoucherFields_" + iYearId +
                                                " VF on V.iVoucherType=VF.iVoucherType join cCore_Fields F on F.iFieldId=VF.iUniqueId where V.iVoucherType = "
                                                + objFS.iVoucherType + " and VF.sFieldName = 'TypeofPurchase' and bHeader in (0)  ");
                                        sbGSTFields.Append(")T) else ' **Field name [Type of Purchase] is missed in edit layout body field of " + sVoucherName + " voucher.' END AS GSTMissingFields ");
                                    }

                                    // Supply Note Type is checked only when bCrDrNewPopup is set
                                    // and the section is a sales note.
                                    if (bCrDrNewPopup && (sSectionName == "CN-Sales" || sSectionName == "DN-Sales"))
                                    {
                                        sbGSTFields.Append(" UNION ALL ");
                                        // Supply Note Type must be a header Number List with the
                                        // exact ten-value list below.
                                        sbGSTFields.Append("SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'SupplyNoteType' and  TABLE_NAME = '" + sHeaderDataTableName + "') = 1 then  ");
                                        sbGSTFields.Append("(SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields +' for GST field ''Supply Note Type'' in edit layout header field of " + sVoucherName + ".' END as GSTMissingFields FROM(  ");
                                        sbGSTFields.Append("select CASE WHEN VF.sFieldName = 'SupplyNoteType' THEN (case when F.iDataTypeId <> 9 then ' *Data Type must be [Number List]' else '' end +  ");
                                        // The expected list starts with "0," followed by an empty
                                        // label, so value 0 has no caption.
                                        sbGSTFields.Append("case when VF.sDefaultValue <> '0,,1,Regular,2,B2CS,3,B2CL,4,EXPWP,5,EXPWOP,6,SEWP,7,SEWOP,8,DE,9,IntraState IGST' then ' *Values must be [0,,1,Regular,2,B2CS,3,B2CL,4,EXPWP,5,EXPWOP,6,SEWP,7,SEWOP,8,DE,9,IntraState IGST]' else '' end )  ");
                                        sbGSTFields.Append("end AS GSTMissingFields   ");
                                        sbGSTFields.Append("from cCore_Vouchers_" + iYearId + " V join cCore_VoucherFields_" + iYearId +
                                                " VF on V.iVoucherType=VF.iVoucherType join cCore_Fields F on F.iFieldId=VF.iUniqueId where V.iVoucherType = "
                                                + objFS.iVoucherType + " and VF.sFieldName = 'SupplyNoteType' and bHeader=1 ");
                                        sbGSTFields.Append(")T) else ' **Field name [Supply Note Type] is missed in edit layout Header field of " + sVoucherName + " voucher.' END AS GSTMissingFields ");
                                        // Inside this branch, a voucher type from the invoice
                                        // group means body-field mode is off, and then the body
                                        // must also carry an Item field.
                                        if (lstInv.Where(x => x.ID.ToString() == objFS.iVoucherType.ToString()).Count() > 0)
                                        {
                                            sbGSTFields.Append(" UNION ALL ");
                                            sbGSTFields.Append("SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'Item' and  TABLE_NAME = '" + sImpRegDataTableName + "') = 1 then ");
                                            sbGSTFields.Append("(SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields + ' for GST field ''Item'' in edit layout body field of " + sVoucherName + ".' END as GSTMissingFields FROM( ");
                                            sbGSTFields.Append("select CASE WHEN VF.sFieldName = 'Item' THEN ");
                                            // The link is compared with the literal 2, which the
                                            // message names Product. This matches the iMasterId 2
                                            // used for the Product master checks.
                                            sbGSTFields.Append("case when F.iDataTypeId <> 12 then ' *Data Type must be [Master]' else '' end + case when VF.iMasterLink <> 2 then ' *Master to link must be [Product]' else '' end + ");
                                            sbGSTFields.Append("case when VF.sMandatoryFields = '' then ' *Mandatory Fields must be [iMasterId,sName]' else '' end ");
                                            sbGSTFields.Append("end AS GSTMissingFields ");
                                            sbGSTFields.Append("from cCore_Vouchers_" + iYearId + " V join cCore_VoucherFields_" + iYearId +
                                                    " VF on V.iVoucherType = VF.iVoucherType join cCore_Fields F on F.iFieldId=VF.iUniqueId where V.iVoucherType = "
                                                    + objFS.iVoucherType + " and VF.sFieldName = 'Item' and bHeader in (0) ");

                                            sbGSTFields.Append(")T) else ' **Field name [Item] is missed in edit layout body field of " + sVoucherName + " voucher.' END AS GSTMissingFields ");
                                        }
                                    }
                                    sbGSTFields.Append(" )A ");
                                    #endregion
                                }

                                // The result of running the note query replaces the SQL text held
                                // in sbGSTFields.
                                sbGSTFields = RetMessageAfterExecuting(sbGSTFields.ToString(), ref sErrorMsg, ref sbGSTFieldsValid);
                                if (sbGSTFields == null)
                                {
                                    strError = sErrorMsg;
                                    return null;
                                }
                                #endregion
                            }

                            #region Check fields exist in Voucher Master Body
                            // A fresh builder for the body-check query. The result of the previous
                            // call is no longer needed once its null test has passed.
                            sbGSTFields = new StringBuilder();
                            sbGSTFields.Append("SELECT A.GSTMissingFields FROM ( ");
                            // This seed row of '' lets every later block begin with UNION ALL and
                            // keeps the query valid when no block applies.
                            sbGSTFields.Append("select '' as GSTMissingFields");
                            // Export-group vouchers get extra checks only for the two section
                            // names handled inside.
                            if (lstEXP.Where(x => x.ID.ToString() == objFS.iVoucherType.ToString()).Count() > 0)
                            {
                                // Among export-type vouchers, only sections named exactly "Refund
                                // Voucher" and "Reverse Charge (UR Dealer)" get these extra
                                // checks.
                                if (sSectionName == "Refund Voucher")
                                {
                                    //Reason For Issuing Note exist in Voucher Master Header Layout
                                    sbGSTFields.Append(" UNION ALL ");
                                    // Refund vouchers need Reason For Issuing Note in the header
                                    // and Item in the body.
                                    sbGSTFields.Append("SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'ReasonForIssuingNote' and  TABLE_NAME = '" + sHeaderDataTableName + "') = 1 then  ");
                                    sbGSTFields.Append("(SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields +' for GST field ''Reason For Issuing Note'' in edit layout header field of " + sVoucherName + ".' END as GSTMissingFields FROM(  ");
                                    sbGSTFields.Append("select CASE WHEN VF.sFieldName = 'ReasonForIssuingNote' THEN (case when F.iDataTypeId <> 9 then ' *Data Type must be [Number List]' else '' end +  ");
                                    sbGSTFields.Append("case when VF.sDefaultValue <> '0,Sales Return,1,Post sale discount,2,Deficiency in service,3,Correction in invoice,4,Change in POS,5,Finalization of Provisional assessment,6,Others' then ' *Values must be [0,Sales Return,1,Post sale discount,2,Deficiency in service,3,Correction in invoice,4,Change in POS,5,Finalization of Provisional assessment,6,Others]' else '' end )  ");
                                    sbGSTFields.Append("end AS GSTMissingFields   ");
                                    sbGSTFields.Append("from cCore_Vouchers_" + iYearId + " V join cCore_VoucherFields_" + iYearId +
                                            " VF on V.iVoucherType=VF.iVoucherType join cCore_Fields F on F.iFieldId=VF.iUniqueId where V.iVoucherType = "
                                            + objFS.iVoucherType + " and VF.sFieldName = 'ReasonForIssuingNote' and bHeader=1 ");
                                    sbGSTFields.Append(")T) else ' **Field name [Reason For Issuing Note] is missed in edit layout Header field of " + sVoucherName + " voucher.' END AS GSTMissingFields ");
                                    // Item exist in Voucher Master Body Layout
                                    sbGSTFields.Append(" UNION ALL ");
                                    sbGSTFields.Append("SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'Item' and  TABLE_NAME = '" + sImpRegDataTableName + "') = 1 then ");
                                    sbGSTFields.Append("(SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields + ' for GST field ''Item'' in edit layout body field of " + sVoucherName + ".' END as GSTMissingFields FROM( ");
                                    sbGSTFields.Append("select CASE WHEN VF.sFieldName = 'Item' THEN ");
                                    // The body Item field has the same rules as in the note
                                    // checks: Master type, a link to master 2, and a non-empty
                                    // mandatory list.
                                    sbGSTFields.Append("case when F.iDataTypeId <> 12 then ' *Data Type must be [Master]' else '' end + case when VF.iMasterLink <> 2 then ' *Master to link must be [Product]' else '' end + ");
                                    sbGSTFields.Append("case when VF.sMandatoryFields = '' then ' *Mandatory Fields must be [iMasterId,sName]' else '' end ");
                                    sbGSTFields.Append("end AS GSTMissingFields ");
                                    sbGSTFields.Append("from cCore_Vouchers_" + iYearId + " V join cCore_VoucherFields_" + iYearId +
                                            " VF on V.iVoucherType = VF.iVoucherType join cCore_Fields F on F.iFieldId=VF.iUniqueId where V.iVoucherType = "
                                            + objFS.iVoucherType + " and VF.sFieldName = 'Item' and bHeader in (0) ");

                                    sbGSTFields.Append(")T) else ' **Field name [Item] is missed in edit layout body field of " + sVoucherName + " voucher.' END AS GSTMissingFields ");
                                }
                                else if (sSectionName == "Reverse Charge (UR Dealer)")
                                {
                                    // Bill No exist in Voucher Master Header Layout
                                    sbGSTFields.Append(" UNION ALL ");
                                    // Reverse-charge vouchers need Bill No and Bill Date in the
                                    // header and Units in the body.
                                    sbGSTFields.Append("SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'BillNo' and  TABLE_NAME = '" + sHeaderDataTableName + "') = 1 then ");
                                    sbGSTFields.Append("(SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields +' for GST field ''Bill No'' in edit layout header field of " + sVoucherName + ".' END as GSTMissingFields FROM(  ");
                                    sbGSTFields.Append("select CASE WHEN VF.sFieldName = 'BillNo' THEN (case when F.iDataTypeId <> 0 then ' *Data Type must be [Text]' else '' end )  ");
                                    sbGSTFields.Append("end AS GSTMissingFields  ");
                                    sbGSTFields.Append("from cCore_Vouchers_" + iYearId + " V join cCore_VoucherFields_" + iYearId +
                                            " VF on V.iVoucherType = VF.iVoucherType join cCore_Fields F on F.iFieldId=VF.iUniqueId where V.iVoucherType = "
                                            + objFS.iVoucherType + " and VF.sFieldName = 'BillNo' and bHeader=1 ");
                                    sbGSTFields.Append(")T) else ' **Field name [Bill No] is missed in edit layout Header field of " + sVoucherName + " voucher.' END AS GSTMissingFields ");

                                    // Bill Date(Pur Bill) exist in Voucher Master Header Layout
                                    sbGSTFields.Append(" UNION ALL ");
                                    sbGSTFields.Append("SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'BillDate' and  TABLE_NAME = '" + sHeaderDataTableName + "') = 1 then  ");
                                    sbGSTFields.Append("(SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields +' for GST field ''Bill Date'' in edit layout header field of " + sVoucherName + ".' END as GSTMissingFields FROM(  ");
                                    sbGSTFields.Append("select CASE WHEN VF.sFieldName = 'BillDate' THEN (case when F.iDataTypeId <> 4 then ' *Data Type must be [Date]' else '' end  )  ");
                                    sbGSTFields.Append("end AS GSTMissingFields   ");
                                    sbGSTFields.Append("from cCore_Vouchers_" + iYearId + " V join cCore_VoucherFields_" + iYearId +
                                            " VF on V.iVoucherType=VF.iVoucherType join cCore_Fields F on F.iFieldId=VF.iUniqueId where V.iVoucherType = "
                                            + objFS.iVoucherType + " and VF.sFieldName = 'BillDate' and bHeader=1 ");
                                    sbGSTFields.Append(")T) else ' **Field name [Bill Date] is missed in edit layout Header field of " + sVoucherName + " voucher.' END AS GSTMissingFields ");

                                    // Units exist in Voucher Master Body Layout
                                    sbGSTFields.Append(" UNION ALL ");
                                    // Units is a body Text field, tested for existence in the data
                                    // table.
                                    sbGSTFields.Append("SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'Units' and  TABLE_NAME = '" + sImpRegDataTableName + "') = 1 then ");
                                    sbGSTFields.Append("(SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields +' for GST field ''Units'' in edit layout body field of " + sVoucherName + ".' END as GSTMissingFields FROM(  ");
                                    sbGSTFields.Append("select CASE WHEN VF.sFieldName = 'Units' THEN (case when F.iDataTypeId <> 0 then ' *Data Type must be [Text]' else '' end )  ");
                                    sbGSTFields.Append("end AS GSTMissingFields  ");
                                    sbGSTFields.Append("from cCore_Vouchers_" + iYearId + " V join cCore_VoucherFields_" + iYearId +
                                            " VF on V.iVoucherType = VF.iVoucherType join cCore_Fields F on F.iFieldId=VF.iUniqueId where V.iVoucherType = "
                                            + objFS.iVoucherType + " and VF.sFieldName = 'Units' and bHeader in (0) ");
                                    sbGSTFields.Append(")T) else ' **Field name [Units] is missed in edit layout body field of " + sVoucherName + " voucher.' END AS GSTMissingFields ");
                                }
                            }

                            // Every voucher type in the debit/credit-note group needs Inclusive
                            // Tax in the header and Item in the body, whatever its section.
                            if (lstDNCN.Where(x => x.ID.ToString() == objFS.iVoucherType.ToString()).Count() > 0)
                            {
                                // Inclusive Tax exist in Voucher Master Header Layout
                                sbGSTFields.Append(" UNION ALL ");
                                sbGSTFields.Append("SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'InclusiveTax' and  TABLE_NAME = '" + sHeaderDataTableName + "') = 1 then  ");
                                sbGSTFields.Append("(SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields +' for GST field ''Inclusive Tax[Field name ''InclusiveTax'']'' in edit layout header field of " + sVoucherName + ".' END as GSTMissingFields FROM(  ");
                                sbGSTFields.Append("select CASE WHEN VF.sFieldName = 'InclusiveTax' THEN (case when F.iDataTypeId <> 9 then ' *Data Type must be [Number List]' else '' end +  ");
                                sbGSTFields.Append("case when VF.sDefaultValue <> '0,No,1,Yes' then ' *Values must be [0,No,1,Yes]' else '' end )  ");
                                sbGSTFields.Append("end AS GSTMissingFields ");
                                sbGSTFields.Append("from cCore_Vouchers_" + iYearId + " V join cCore_VoucherFields_" + iYearId +
                                        " VF on V.iVoucherType=VF.iVoucherType join cCore_Fields F on F.iFieldId=VF.iUniqueId where V.iVoucherType = "
                                        + objFS.iVoucherType + " and VF.sFieldName = 'InclusiveTax' and bHeader=1 ");
                                sbGSTFields.Append(")T) else ' **Field name [Inclusive Tax] is missed in edit layout Header field of " + sVoucherName + " voucher.' END AS GSTMissingFields ");

                                //=> Item
                                sbGSTFields.Append(" UNION ALL ");
                                sbGSTFields.Append("SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'Item' and  TABLE_NAME = '" + sImpRegDataTableName + "') = 1 then ");
                                sbGSTFields.Append("(SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields + ' for GST field ''Item'' in edit layout body field of " + sVoucherName + ".' END as GSTMissingFields FROM( ");
                                sbGSTFields.Append("select CASE WHEN VF.sFieldName = 'Item' THEN ");
                                sbGSTFields.Append("case when F.iDataTypeId <> 12 then ' *Data Type must be [Master]' else '' end + case when VF.iMasterLink <> 2 then ' *Master to link must be [Product]' else '' end + ");
                                sbGSTFields.Append("case when VF.sMandatoryFields = '' then ' *Mandatory Fields must be [iMasterId,sName]' else '' end ");
                                sbGSTFields.Append("end AS GSTMissingFields ");
                                sbGSTFields.Append("from cCore_Vouchers_" + iYearId + " V join cCore_VoucherFields_" + iYearId +
                                        " VF on V.iVoucherType = VF.iVoucherType join cCore_Fields F on F.iFieldId=VF.iUniqueId where V.iVoucherType = "
                                        + objFS.iVoucherType + " and VF.sFieldName = 'Item' and bHeader in (0) ");

                                sbGSTFields.Append(")T) else ' **Field name [Item] is missed in edit layout body field of " + sVoucherName + " voucher.' END AS GSTMissingFields ");
                            }

                            // When no block applies, the query returns only the seed row of ''.
                            sbGSTFields.Append(" )A ");
                            #endregion

                            // Body-check rows are added after any note rows for this voucher.
                            sbGSTFields = RetMessageAfterExecuting(sbGSTFields.ToString(), ref sErrorMsg, ref sbGSTFieldsValid);
                            if (sbGSTFields == null)
                            {
                                strError = sErrorMsg;
                                return null;
                            }

                            #region Check bill fields exist in Voucher Master Header
                            // A fresh builder for the bill query, seeded like the body-check
                            // query.
                            sbGSTFields = new StringBuilder();
                            sbGSTFields.Append("SELECT A.GSTMissingFields FROM ( ");
                            // The same seed row is used here, so the bill checks can be appended
                            // with UNION ALL.
                            sbGSTFields.Append("select '' as GSTMissingFields ");
                            // This uses the same base types as lstIMP but is fetched again for
                            // each voucher.
                            List<IdNamePair> lstBillVTypes = GetVTypesByBaseVType("2560,1280,768,2304,7936,8192", ref sErrorMsg, iCompId);
                            if (lstBillVTypes == null) { strError = sErrorMsg; return null; }
                            // The bill checks apply only to voucher types in this group.
                            if (lstBillVTypes.Where(x => x.ID.ToString() == objFS.iVoucherType.ToString()).Count() > 0)
                            {
                                // IMP sections need the Bill of Entry number, date and value;
                                // other bill vouchers need Bill No and Bill Date.
                                if (sSectionName == "IMP")
                                {
                                    // Bill of Entry No exist in Voucher Master Header Layout
                                    sbGSTFields.Append(" UNION ALL ");
                                    // The Bill of Entry number, date and value are checked as
                                    // Text, Date and Fraction header fields.
                                    sbGSTFields.Append("SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'BillofEntryNumber' and  TABLE_NAME = '" + sHeaderDataTableName + "') = 1 then ");
                                    sbGSTFields.Append("(SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields +' for GST field ''Bill of Entry No'' in edit layout header field of " + sVoucherName + ".' END as GSTMissingFields FROM(  ");
                                    sbGSTFields.Append("select CASE WHEN VF.sFieldName = 'BillofEntryNumber' THEN (case when F.iDataTypeId <> 0 then ' *Data Type must be [Text]' else '' end )  ");
                                    sbGSTFields.Append("end AS GSTMissingFields  ");
                                    sbGSTFields.Append("from cCore_Vouchers_" + iYearId + " V join cCore_VoucherFields_" + iYearId +
                                            " VF on V.iVoucherType = VF.iVoucherType join cCore_Fields F on F.iFieldId=VF.iUniqueId where V.iVoucherType = "
                                            + objFS.iVoucherType + " and VF.sFieldName = 'BillofEntryNumber' and bHeader=1  ");
                                    sbGSTFields.Append(")T) else ' **Field name [Bill of Entry No] is missed in edit layout Header field of " + sVoucherName + " voucher.' END AS GSTMissingFields ");

                                    // Bill of Entry Date exist in Voucher Master Header Layout
                                    sbGSTFields.Append(" UNION ALL ");
                                    sbGSTFields.Append("SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'BillofEntryDate' and  TABLE_NAME = '" + sHeaderDataTableName + "') = 1 then  ");
                                    sbGSTFields.Append("(SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields +' for GST field ''Bill of Entry Date'' in edit layout header field of " + sVoucherName + ".' END as GSTMissingFields FROM(  ");
                                    sbGSTFields.Append("select CASE WHEN VF.sFieldName = 'BillofEntryDate' THEN (case when F.iDataTypeId <> 4 then ' *Data Type must be [Date]' else '' end  )  ");
                                    sbGSTFields.Append("end AS GSTMissingFields   ");
                                    sbGSTFields.Append("from cCore_Vouchers_" + iYearId + " V join cCore_VoucherFields_" + iYearId +
                                            " VF on V.iVoucherType=VF.iVoucherType join cCore_Fields F on F.iFieldId=VF.iUniqueId where V.iVoucherType = "
                                            + objFS.iVoucherType + " and VF.sFieldName = 'BillofEntryDate' and bHeader=1  ");
                                    sbGSTFields.Append(")T) else ' **Field name [Bill of Entry Date] is missed in edit layout Header field of " + sVoucherName + " voucher.' END AS GSTMissingFields ");

                                    // Bill of Entry Value exist in Voucher Master Header Layout
                                    sbGSTFields.Append(" UNION ALL ");
                                    sbGSTFields.Append("SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'BillofEntryValue' and  TABLE_NAME = '" + sHeaderDataTableName + "') = 1 then  ");
                                    sbGSTFields.Append("(SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields +' for GST field ''Bill of Entry Value'' in edit layout header field of " + sVoucherName + ".' END as GSTMissingFields FROM(  ");
                                    sbGSTFields.Append("select CASE WHEN VF.sFieldName = 'BillofEntryValue' THEN (case when F.iDataTypeId <> 6 then ' *Data Type must be [Fraction]' else '' end  )  ");
                                    sbGSTFields.Append("end AS GSTMissingFields  ");
                                    sbGSTFields.Append("from cCore_Vouchers_" + iYearId + " V join cCore_VoucherFields_" + iYearId +
                                            " VF on V.iVoucherType=VF.iVoucherType join cCore_Fields F on F.iFieldId=VF.iUniqueId where V.iVoucherType = "
                                            + objFS.iVoucherType + " and VF.sFieldName = 'BillofEntryValue' and bHeader=1  ");
                                    sbGSTFields.Append(")T) else ' **Field name [Bill of Entry Value] is missed in edit layout Header field of " + sVoucherName + " voucher.' END AS GSTMissingFields ");
                                }
                                else
                                {
                                    // Bill No exist in Voucher Master Header Layout
                                    sbGSTFields.Append(" UNION ALL ");
                                    // Other bill vouchers use BillNo (Text) and BillDate (Date),
                                    // the same checks applied to reverse-charge vouchers above.
                                    sbGSTFields.Append("SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'BillNo' and  TABLE_NAME = '" + sHeaderDataTableName + "') = 1 then ");
                                    sbGSTFields.Append("(SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields +' for GST field ''Bill No'' in edit layout header field of " + sVoucherName + ".' END as GSTMissingFields FROM(  ");
                                    sbGSTFields.Append("select CASE WHEN VF.sFieldName = 'BillNo' THEN (case when F.iDataTypeId <> 0 then ' *Data Type must be [Text]' else '' end )  ");
                                    sbGSTFields.Append("end AS GSTMissingFields  ");
                                    sbGSTFields.Append("from cCore_Vouchers_" + iYearId + " V join cCore_VoucherFields_" + iYearId +
                                            " VF on V.iVoucherType = VF.iVoucherType join cCore_Fields F on F.iFieldId=VF.iUniqueId where V.iVoucherType = "
                                            + objFS.iVoucherType + " and VF.sFieldName = 'BillNo' and bHeader=1  ");
                                    sbGSTFields.Append(")T) else ' **Field name [Bill No] is missed in edit layout Header field of " + sVoucherName + " voucher.' END AS GSTMissingFields ");

                                    // Bill Date exist in Voucher Master Header Layout
                                    sbGSTFields.Append(" UNION ALL ");
                                    sbGSTFields.Append("SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'BillDate' and  TABLE_NAME = '" + sHeaderDataTableName + "') = 1 then  ");
                                    sbGSTFields.Append("(SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields +' for GST field ''Bill Date'' in edit layout header field of " + sVoucherName + ".' END as GSTMissingFields FROM(  ");
                                    sbGSTFields.Append("select CASE WHEN VF.sFieldName = 'BillDate' THEN (case when F.iDataTypeId <> 4 then ' *Data Type must be [Date]' else '' end  )  ");
                                    sbGSTFields.Append("end AS GSTMissingFields   ");
                                    sbGSTFields.Append("from cCore_Vouchers_" + iYearId + " V join cCore_VoucherFields_" + iYearId +
                                            " VF on V.iVoucherType=VF.iVoucherType join cCore_Fields F on F.iFieldId=VF.iUniqueId where V.iVoucherType = "
                                            + objFS.iVoucherType + " and VF.sFieldName = 'BillDate' and bHeader=1  ");
                                    sbGSTFields.Append(")T) else ' **Field name [Bill Date] is missed in edit layout Header field of " + sVoucherName + " voucher.' END AS GSTMissingFields ");
                                }
                            }

                            // Type of Purchase is required in the body for import-group vouchers,
                            // and for purchase notes that are not invoice-type vouchers.
                            if (lstIMP.Where(x => x.ID.ToString() == objFS.iVoucherType.ToString()).Count() > 0
                                || (lstInv.Where(x => x.ID.ToString() == objFS.iVoucherType.ToString()).Count() <= 0 && (sSectionName == "CN-Purchase" || sSectionName == "DN-Purchase")))
                            {
                                // Type of Purchase exist in Voucher Master Body Layout
                                sbGSTFields.Append(" UNION ALL ");
                                // This Type of Purchase row uses the same body lookup and exact
                                // value list as in the note checks.
                                sbGSTFields.Append("SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE 'TypeofPurchase' and  TABLE_NAME = '" + sImpRegDataTableName + "') = 1 then  ");
                                sbGSTFields.Append("(SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields +' for GST field ''Type of Purchase'' in edit layout body field of " + sVoucherName + ".' END as GSTMissingFields FROM(  ");
                                sbGSTFields.Append("select CASE WHEN VF.sFieldName = 'TypeofPurchase' THEN (case when F.iDataTypeId <> 9 then ' *Data Type must be [Number List]' else '' end +  ");
                                sbGSTFields.Append("case when VF.sDefaultValue <> '0,For Other than Business (T1),1,For Exempt  Supply (T2),2,For Credit not available (T3),3,For Taxable Supply (T4),4,For Common Credit - Non Business,5,For Common Credit - Exempt Supply,6,For Ineligible Credit Section 17(5)' then ' *Values must be [0,For Other than Business (T1),1,For Exempt  Supply (T2),2,For Credit not available (T3),3,For Taxable Supply (T4),4,For Common Credit - Non Business,5,For Common Credit - Exempt Supply,6,For Ineligible Credit Section 17(5)]' else '' end )  ");
                                sbGSTFields.Append("end AS GSTMissingFields   ");
                                sbGSTFields.Append("from cCore_Vouchers_" + iYearId + " V join cCore_VoucherFields_" + iYearId +
                                        " VF on V.iVoucherType=VF.iVoucherType join cCore_Fields F on F.iFieldId=VF.iUniqueId where V.iVoucherType = "
                                        + objFS.iVoucherType + " and VF.sFieldName = 'TypeofPurchase' and bHeader in (0)  ");
                                sbGSTFields.Append(")T) else ' **Field name [Type of Purchase] is missed in edit layout body field of " + sVoucherName + " voucher.' END AS GSTMissingFields ");
                            }

                            sbGSTFields.Append(" )A");
                            #endregion

                            // Bill and purchase rows join the report after the body checks.
                            sbGSTFields = RetMessageAfterExecuting(sbGSTFields.ToString(), ref sErrorMsg, ref sbGSTFieldsValid);
                            if (sbGSTFields == null)
                            {
                                strError = sErrorMsg;
                                return null;
                            }

                            #region Fields mapping

                            #region Fields mapping load from DB

                            // Mappings are read for this voucher type and section name. Each one
                            // ties a GST field name (sFocusFieldName) to a voucher column
                            // (sColumn), and also carries an order and a column type.
                            List<GSTFieldsMapping> gstVtypeVbtypeData = clsBLPrefs.GetVoucherMappingDatabyVtBt(iCompId, objFS.iVoucherType, sSectionName, ref sErrorMsg);
                            if (gstVtypeVbtypeData == null)
                            {
                                strError = sErrorMsg;
                                return null;
                            }
                            // Mappings are reduced to one per column, keeping the first. Grouping
                            // uses the untrimmed column text, and trimming happens afterwards.
                            gstVtypeVbtypeData = gstVtypeVbtypeData.GroupBy(x => x.sColumn).Select(x => x.FirstOrDefault()).ToList();
                            // Trimming comes after grouping, so "Qty" and "Qty " form two groups,
                            // and both survive with the same trimmed name.
                            gstVtypeVbtypeData.ForEach(x => x.sColumn = x.sColumn.Trim());

                            // GetGSTFields returns the GST field names defined for the section and
                            // voucher type. Here they serve only as a filter on the mappings.
                            lstGSTFields = clsBLPrefs.GetGSTFields(iCompId, sSectionName, objFS.iVoucherType, ref sErrorMsg);
                            if (lstGSTFields == null)
                            {
                                strError = sErrorMsg;
                                return null;
                            }

                            // Only mappings whose field name also appears in the section's GST
                            // field list are kept.
                            gstVtypeVbtypeData = gstVtypeVbtypeData.Where(data => lstGSTFields.Any(data2 => data2.Name == data.sFocusFieldName)).ToList();
                            // Mappings with a negative order, an empty column or column type 3 are
                            // not validated.
                            gstVtypeVbtypeData = gstVtypeVbtypeData.Where(x => x.iOrderBy > -1 && x.sColumn != "" && x.iVoucherColumnType != 3).ToList();
                            #endregion

                            #region Check Mandatory fields validation

                            // For credit/debit-type vouchers each mapped column must be a Fraction
                            // body field; other vouchers only need the mapped column to exist.
                            List<IdNamePair> lstCreditDebit = GetVTypesByBaseVType("4096,3840,4608,4864", ref sErrorMsg, iCompId);
                            if (lstCreditDebit == null) { strError = sErrorMsg; return null; }
                            // Voucher types in this group are checked with one SQL query. Every
                            // other voucher type uses one screen-field lookup per mapped column.
                            if (lstCreditDebit.Where(x => x.ID.ToString() == objFS.iVoucherType.ToString()).Count() > 0)
                            {
                                #region Credit Debit Sessions

                                // The seed row keeps the query valid when no mapping survives the
                                // filters.
                                sQuery = "SELECT A.GSTMissingFields FROM ( ";
                                sQuery += "select '' as GSTMissingFields ";

                                // Each mapping adds one UNION ALL row, which tests the column in
                                // the data table and its entry in the body layout.
                                foreach (var item in gstVtypeVbtypeData)
                                {
                                    string sColumnName = item.sColumn.Trim();
                                    sQuery += " UNION ALL ";
                                    // The trimmed column name is placed directly into the LIKE
                                    // test and the field-name comparison.
                                    sQuery += "SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE '" + sColumnName + "' and  TABLE_NAME = '" + sImpRegDataTableName + "') = 1 then ";
                                    // Removing the last three characters of sFocusFieldName gives
                                    // the label, so a 10-character name shows its first 7. A name
                                    // shorter than three characters throws, and the catch below
                                    // turns that into strError.
                                    sQuery += "(SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields + ' for GST field ''" + item.sFocusFieldName.Remove(item.sFocusFieldName.Length - 3) + "[Field Name[" + sColumnName + "]]'' in edit layout body field of " + sVoucherName + ".' END as GSTMissingFields FROM( ";
                                    sQuery += "select CASE WHEN VF.sFieldName = '" + sColumnName + "' THEN ";
                                    // Mapped body columns on these vouchers must be Fraction
                                    // fields.
                                    sQuery += "case when F.iDataTypeId <> 6 then ' *Data Type must be [Fraction]' else '' end ";
                                    sQuery += "end AS GSTMissingFields ";
                                    sQuery += "from cCore_Vouchers_" + iYearId + " V join cCore_VoucherFields_" + iYearId +
                                        " VF on V.iVoucherType = VF.iVoucherType join cCore_Fields F on F.iFieldId=VF.iUniqueId where V.iVoucherType = "
                                        + objFS.iVoucherType + " and VF.sFieldName = '" + sColumnName + "' and bHeader in (0) ";
                                    sQuery += ")T) else ' **Field name [" + item.sFocusFieldName.Remove(item.sFocusFieldName.Length - 3) + "[Field Name[" + sColumnName + "]]] is missed in edit layout body field of " + sVoucherName + " voucher.' END AS GSTMissingFields ";
                                }
                                sQuery += " )A";

                                // The mapping rows are the last query for credit/debit vouchers in
                                // this section.
                                sbGSTFields = RetMessageAfterExecuting(sQuery, ref sErrorMsg, ref sbGSTFieldsValid);
                                if (sbGSTFields == null)
                                {
                                    strError = sErrorMsg;
                                    return null;
                                }
                                #endregion
                            }
                            else
                            {
                                #region Other tha CreditDebit voucher sessions
                                // For other vouchers, each mapping is checked by a separate helper
                                // call instead of a query, and its message is built in C#.
                                foreach (var item in gstVtypeVbtypeData)
                                {
                                    // A result of -1 is a lookup failure; any other value except 1
                                    // means the mapped column is not on the voucher screen.
                                    int iChkColumnAw = CheckGSTVoucherScereenFieldsExist(objFS.iVoucherType, item.sColumn, ref sErrorMsg);
                                    // A lookup failure ends the whole run, even if earlier
                                    // mappings already added messages to the buffer.
                                    if (iChkColumnAw == -1)
                                    {
                                        strError = sErrorMsg;
                                        return null;
                                    }

                                    // Any result other than 1 or -1 adds one message for this
                                    // mapping and moves on to the next one.
                                    if (iChkColumnAw != 1)
                                    {
                                        // This message is added directly to the result, not
                                        // through a query, and names both the voucher caption and
                                        // the section.
                                        sbGSTFieldsValid.Append(" **Field mapped to [" + item.sFocusFieldName.Remove(item.sFocusFieldName.Length - 3).Trim() + "] is missed in Mapping of [" + sVoucherCaption + "-" + sSectionName + "].");
                                    }
                                }
                                #endregion
                            }
                            #endregion
                            #endregion
                        }
                        #endregion
                    }
                }
                else
                {
                    // An empty section list does not come here; only a null list reports the
                    // shared error text.
                    strError = error;
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Any exception is written to two logs and then returned as strError with a null
                // result, like the other failure paths.
                strError = ex.Message; FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BL_General] CheckGSTFieldsValid : " + ex.Message); SetLog.Log("Focus8GSTBL", DateTime.Now.ToString() + " CheckGSTFieldsValid : " + ex.Message.ToString()); return null;
            }
            // An empty builder means every check passed.
            return sbGSTFieldsValid;
        }
        #endregion
    }
}
