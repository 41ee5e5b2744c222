/*
 * Brings one company's SQL Server database up to the tables, columns, defaults, indexes, triggers
 * and seed rows that the GST code works with, using one method that sends a long fixed sequence of
 * T-SQL batches. It resolves the company's year id first, because many objects carry that id as a
 * name suffix. Most batches check INFORMATION_SCHEMA, sys.objects or sys.indexes before running
 * their change through EXEC, so a repeated run skips work already done. All steps go through
 * objBLReg.GetExecute and share the sError field. Part-way through, it calls ReIndexProcedure,
 * ReIndexViews, FunctionsCreation and Altermenus, and later EInvoiceViewsAlter.
 */
using Focus.Common.DataStructs;

using System;

using System.Data;


using System.Collections.Generic;

using System.Linq;

using System.Windows;

using System.Windows.Controls;


using System.Windows.Threading;

using DradeVel.BL;

using DradeVel.DataStructs;

using Formatting = Newtonsoft.Json.Formatting;


using Newtonsoft.Json.Linq;

using Focus.GSTN.API;

using Newtonsoft.Json;


using System.Web;




using System.Drawing.Imaging;

using Microsoft.Win32;





namespace DradeVel.UI

{
    public partial class ClsDradeVel

    {

        /// <summary>
        /// Takes a company id and returns nothing, so the caller learns of trouble only through the
        /// sError field. sError holds whatever text the calls leave in it, or the exception message
        /// if the catch block runs. Several tables created here declare foreign keys to
        /// cGST_Preferences(iCDId), so that table must already exist in the company's database.
        /// </summary>
        public void ReIndexDataBase8(int iCompanyId)

        {

            // A single try block covers every step. A statement that fails and only sets sError
            // does not stop the sequence. An exception thrown from any call skips all remaining
            // steps and goes to the catch at the end.
            try

            {

                // Each batch is assigned to this one variable and sent before the next one is
                // built, so every step is its own round trip to the server.
                string sQry = string.Empty;

                // Cleared so that text left in the shared field by an earlier call on this
                // instance is not read as an error from this run.
                sError = string.Empty;

                // The year id becomes the suffix of per-year object names. For example, an id of 3
                // makes this method work on cGST_Sections_3, cCore_VoucherFields_3 and
                // tCore_Data_3.
                int iYearId = FConvert.GetYearId(iCompanyId);

                // Runs before any schema change below, with the same year and company ids.
                GSTYearend_DBchecking(iYearId, iCompanyId);

                #region "DB Correction Coding"

                #region Add sPatchVersion column in cGST_Preferences



                // Column steps follow one pattern. The guard looks the column up in
                // INFORMATION_SCHEMA.COLUMNS, and the ALTER sits in a string run by EXEC, which is
                // compiled only when the IF branch is taken. On a database that already has
                // sPatchVersion, the batch changes nothing.
                sQry = @"DECLARE @SQLString NVARCHAR(MAX)

                        IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE '%sPatchVersion%' and  TABLE_NAME = 'cGST_Preferences')

                        BEGIN

                            Set @SQLString = 'ALTER TABLE cGST_Preferences ADD [sPatchVersion] [nvarchar](50) NULL'

                            EXEC(@SQLString)

                        END";

                // The returned count is stored but not checked. The next step reuses both sQry and
                // iResult, so nothing carries over from this step except what GetExecute leaves in
                // sError.
                int iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                #endregion

                #region Add sAutoUpdateTime Column in cGST_Preferences



                // The column is nvarchar(10) NULL, so existing rows simply read NULL and no
                // default constraint is needed.
                sQry = @"DECLARE @SQLString NVARCHAR(MAX)

                        IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE '%sAutoUpdateTime%' and  TABLE_NAME = 'cGST_Preferences')

                        BEGIN

                            Set @SQLString = 'ALTER TABLE cGST_Preferences ADD [sAutoUpdateTime] [nvarchar](10) NULL'

                            EXEC(@SQLString)

                        END";

                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                #endregion

                #region Drop Grossturnover Column in cGST_Preferences



                // The guard tests for the old column, so this block runs at most once; after the
                // DROP COLUMN the guard is false. The first inner string uses tripled quotes so
                // the dynamic SQL compares name = 'pGST_SavePreferences' and drops that procedure,
                // if present, before the columns change. The second EXEC drops fGrossturnover and
                // adds both nullable float columns, so existing rows get NULL in each.
                sQry = @"DECLARE @SQLString NVARCHAR(MAX)

                        IF EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE '%fGrossturnover%' and  TABLE_NAME = 'cGST_Preferences')

                        BEGIN

                            Set @SQLString = 'IF EXISTS(SELECT 1 FROM sys.procedures WHERE name = '''+ 'pGST_SavePreferences' +''') BEGIN DROP PROCEDURE pGST_SavePreferences END'
							EXEC(@SQLString)

                            Set @SQLString = 'ALTER TABLE cGST_Preferences DROP COLUMN fGrossturnover ALTER TABLE cGST_Preferences ADD fAggregateTurnOverLFY [Float] NULL, fAggregateTurnOverAprJun [Float] NULL'

                            EXEC(@SQLString)

                        END";

                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                #endregion

                #region Add bB2CData Column in cGST_Preferences

                // A NOT NULL column can be added to a table that already has rows only with a
                // default. The named constraint fills every existing row with 0 and gives the
                // constraint a predictable name that later DDL can refer to.
                sQry = @"DECLARE @SQLString NVARCHAR(MAX)

                        IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE '%bB2CData%' and  TABLE_NAME = 'cGST_Preferences')

                        BEGIN

                            Set @SQLString = 'ALTER TABLE cGST_Preferences ADD [bB2CData] bit NOT NULL CONSTRAINT DF_cGST_Preferences_bB2CData DEFAULT(0)'

                            EXEC(@SQLString)

                        END";

                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                #endregion

                #region Add bRCMcalculate Column in cGST_Preferences

                // Same shape as bB2CData: after the change, existing preference rows read 0 for
                // bRCMcalculate.
                sQry = @"DECLARE @SQLString NVARCHAR(MAX)

                        IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE '%bRCMcalculate%' and  TABLE_NAME = 'cGST_Preferences')

                        BEGIN

                            Set @SQLString = 'ALTER TABLE cGST_Preferences ADD [bRCMcalculate] bit NOT NULL CONSTRAINT DF_cGST_Preferences_bRCMcalculate DEFAULT(0)'

                            EXEC(@SQLString)

                        END";

                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                #endregion

                #region Add bSelfInvoicesPosted Column in cGST_Preferences

                // Same NOT NULL bit pattern with a named default of 0, so existing rows read 0 for
                // bSelfInvoicesPosted.
                sQry = @"DECLARE @SQLString NVARCHAR(MAX)

                        IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE '%bSelfInvoicesPosted%' and  TABLE_NAME = 'cGST_Preferences')

                        BEGIN

                            Set @SQLString = 'ALTER TABLE cGST_Preferences ADD [bSelfInvoicesPosted] bit NOT NULL CONSTRAINT DF_cGST_Preferences_bSelfInvoicesPosted DEFAULT(0)'

                            EXEC(@SQLString)

                        END";

                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                #endregion

                #region SPIN VARCHAR(6) Column in cGST_Preferences

                // In the verbatim string, DEFAULT('''') becomes DEFAULT('') once the dynamic
                // statement is parsed. Existing rows therefore get an empty sPIN rather than NULL,
                // and new values are limited to six characters.
                sQry = @"DECLARE @SQLString NVARCHAR(MAX)

                        IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE '%sPIN%' and  TABLE_NAME = 'cGST_Preferences')

                        BEGIN

                            Set @SQLString = 'ALTER TABLE cGST_Preferences ADD [sPIN] VARCHAR(6) NOT NULL CONSTRAINT DF_cGST_Preferences_sPIN DEFAULT('''')'

                            EXEC(@SQLString)

                        END";

                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                #endregion

                #region Add bGSTINValidate Column in cGST_Preferences

                // Same bit-with-default pattern as the columns above; existing rows read 0 for
                // bGSTINValidate.
                sQry = @"DECLARE @SQLString NVARCHAR(MAX)

                        IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE '%bGSTINValidate%' and  TABLE_NAME = 'cGST_Preferences')

                        BEGIN

                            Set @SQLString = 'ALTER TABLE cGST_Preferences ADD [bGSTINValidate] bit NOT NULL CONSTRAINT DF_cGST_Preferences_bGSTINValidate DEFAULT(0)'

                            EXEC(@SQLString)

                        END";

                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                #endregion

                #region Add iNatureOfDocument Column in cGST_Sections

                // The per-year table name is built in C#; year 3 gives TABLE_NAME =
                // 'cGST_Sections_3'. If the column is missing, pGST_Sections_<year> is dropped
                // first and then the column is added with default 1, so every existing section row
                // gets 1. This step does not recreate the procedure; ReIndexProcedure is called
                // further down, after all these schema steps.
                sQry = "IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE '%iNatureOfDocument%' and  TABLE_NAME = ";
                sQry += "'" + "cGST_Sections_" + iYearId.ToString() + "')";
                // BEGIN and the DECLARE are appended inside the IF, so the variable exists only in
                // the branch that runs the DROP and the ALTER.
                sQry += @" BEGIN
                                        DECLARE @SQLString NVARCHAR(MAX)";
                sQry += " Set @SQLString = 'DROP PROCEDURE pGST_Sections_" + iYearId.ToString() + "' ";
                sQry += @" EXEC(@SQLString)";
                sQry += @" Set @SQLString = 'ALTER TABLE ";
                sQry += "" + " cGST_Sections_" + iYearId.ToString();
                // The constraint name also carries the year, for example
                // DF_cGST_Sections_3_iNatureOfDocument for year 3. Constraint names must be unique
                // within a schema, and each year's table needs its own.
                sQry += " ADD [iNatureOfDocument] int NOT NULL CONSTRAINT DF_cGST_Sections_" + iYearId.ToString() + "_iNatureOfDocument DEFAULT(1)'";
                sQry += @" EXEC(@SQLString)
                                    END";
                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                #endregion

                #region Add bEWaybill Column in cGST_Sections
                // Same per-year pattern as iNatureOfDocument but without a procedure drop;
                // existing rows get 0 for bEWaybill.
                sQry = "IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE '%bEWaybill%' and  TABLE_NAME = ";
                sQry += "'" + "cGST_Sections_" + iYearId.ToString() + "')";
                sQry += @" BEGIN
                                        DECLARE @SQLString NVARCHAR(MAX)";
                sQry += @" Set @SQLString = 'ALTER TABLE ";
                sQry += "" + " cGST_Sections_" + iYearId.ToString();
                sQry += " ADD bEWaybill [bit] NOT NULL CONSTRAINT DF_cGST_Sections_" + iYearId.ToString() + "_bEWaybill DEFAULT(0)'";
                sQry += @" EXEC(@SQLString)
                                    END";
                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                #endregion

                #region Add bValidateGSTIN Column in cGST_Sections
                // Same per-year pattern again; the year appears in both the guard's table name and
                // the default constraint's name.
                sQry = "IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE '%bValidateGSTIN%' and  TABLE_NAME = ";
                sQry += "'" + "cGST_Sections_" + iYearId.ToString() + "')";
                sQry += @" BEGIN
                                        DECLARE @SQLString NVARCHAR(MAX)";
                sQry += @" Set @SQLString = 'ALTER TABLE ";
                sQry += "" + " cGST_Sections_" + iYearId.ToString();
                sQry += " ADD [bValidateGSTIN] bit NOT NULL CONSTRAINT DF_cGST_Sections_" + iYearId.ToString() + "_bValidateGSTIN DEFAULT(0)'";
                sQry += @" EXEC(@SQLString)
                                    END";
                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                #endregion

                // Declared here but assigned much later: objgstPref after the procedure and view
                // calls, and dsUOM in the Item column step.
                GSTPreferences objgstPref;

                DataSet dsUOM;

                // Chooses between two unit paths. When the unit check fails, mGST_FUnits is
                // created if absent and filled from the 46-entry list. Otherwise, old rows may be
                // cleared and refilled from the 44-entry list, and LTR is added when no row has
                // that code.
                if (!IsGSTUnitsExists(iCompanyId, ref sError))

                {
                    // CREATE TABLE runs only when the table itself is absent. iUId is the primary
                    // key, so the server rejects any insert below whose id already exists.
                    sQry = @"IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'mGST_FUnits') 
                            BEGIN
                                DECLARE @SQLString NVARCHAR(MAX)
                                Set @SQLString = 'CREATE TABLE mGST_FUnits(iUId int,sName varchar(10),sDescription varchar(60),CONSTRAINT PK_mGST_FUnits_iUId PRIMARY KEY(iUId))'
                                EXEC(@SQLString)
                            END";

                    iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                    // Reset after the create so a message from that step is not carried into the
                    // inserts that follow.
                    sError = string.Empty;

                    // Each entry is id, code and description separated by '/'. No description in
                    // this list contains a '/', so Split yields exactly three parts.
                    string[] strUnits = {"1/BAG/BAGS",

                                         "2/BAL/BALE",

                                         "3/BDL/BUNDLES",

                                         "4/BKL/BUCKLES",

                                         "5/BOU/BILLION OF UNITS",

                                         "6/BOX/BOX",

                                         "7/BTL/BOTTLES",

                                         "8/BUN/BUNCHES",

                                         "9/CAN/CANS",

                                         "10/CBM/CUBIC METERS",

                                         "11/CCM/CUBIC CENTIMETERS",

                                         "12/CMS/CENTIMETERS",

                                         "13/CTN/CARTONS",

                                         "14/DOZ/DOZENS",

                                         "15/DRM/DRUMS",

                                         "16/GGK/GREAT GROSS",

                                         "17/GMS/GRAMMES",

                                         "18/GRS/GROSS",

                                         "19/GYD/GROSS YARDS",

                                         "20/KGS/KILOGRAMS",

                                         "21/KLR/KILOLITRE",

                                         "22/KME/KILOMETRE",

                                         "23/MLT/MILILITRE",

                                         "24/MTR/METERS",

                                         "25/MTS/METRIC TON",

                                         "26/NOS/NUMBERS",

                                         "27/PAC/PACKS",

                                         "28/PCS/PIECES",

                                         "29/PRS/PAIRS",

                                         "30/QTL/QUINTAL",

                                         "31/ROL/ROLLS",

                                         "32/SET/SETS",

                                         "33/SQF/SQUARE FEET",

                                         "34/SQM/SQUARE METERS",

                                         "35/SQY/SQUARE YARDS",

                                         "36/TBS/TABLETS",

                                         "37/TGM/TEN GROSS",

                                         "38/THD/THOUSANDS",

                                         "39/TON/TONNES",

                                         "40/TUB/TUBES",

                                         "41/UGS/US GALLONS",

                                         "42/UNT/UNITS",

                                         "43/YDS/YARDS",

                                         "44/OTH/OTHERS",
                                         "45/LTR/LITRE",
                                         "46/KLR/KILOLITRE"};



                    // Sends one INSERT per entry, 46 round trips in all. The id goes in as a bare
                    // numeric literal, and the code and description go in quotes.
                    for (int iUn = 0; iUn < strUnits.Length; iUn++)

                    {

                        // For example, "5/BOU/BILLION OF UNITS" splits into "5", "BOU" and
                        // "BILLION OF UNITS", which produces VALUES (5,'BOU','BILLION OF UNITS').
                        string[] strFUn = strUnits[iUn].Split('/');

                        string iUId = strFUn[0];

                        string sName = strFUn[1];

                        string sDesc = strFUn[2];

                        sQry = @"INSERT INTO mGST_FUnits(iUId,sName,sDescription) VALUES (" + iUId + ",'" + sName + "','" + sDesc + "')";

                        // The result of each insert is not checked, so a rejected row does not
                        // stop the loop.
                        iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                    }
                }
                else
                {
                    // Clears the whole table, not just one row, whenever any row has the
                    // description 'BAG'. Both lists store BAG as the code with the description
                    // BAGS, so rows written from these lists do not trigger this delete.
                    sQry = @"IF EXISTS(SELECT 1 FROM mGST_FUnits where sDescription = 'BAG') 
                            BEGIN
                                DECLARE @SQLString NVARCHAR(MAX)
                                Set @SQLString = 'DELETE FROM mGST_FUnits'
                                EXEC(@SQLString)
                            END";

                    iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                    // The refill runs only when IsOldGSTUnitsExists reports true. Its list matches
                    // the first one for ids 1 to 44, and id 45 is handled by the LTR step after
                    // this block.
                    if (IsOldGSTUnitsExists(iCompanyId, ref sError))
                    {
                        string[] strUnits = {"1/BAG/BAGS",

                                         "2/BAL/BALE",

                                         "3/BDL/BUNDLES",

                                         "4/BKL/BUCKLES",

                                         "5/BOU/BILLION OF UNITS",

                                         "6/BOX/BOX",

                                         "7/BTL/BOTTLES",

                                         "8/BUN/BUNCHES",

                                         "9/CAN/CANS",

                                         "10/CBM/CUBIC METERS",

                                         "11/CCM/CUBIC CENTIMETERS",

                                         "12/CMS/CENTIMETERS",

                                         "13/CTN/CARTONS",

                                         "14/DOZ/DOZENS",

                                         "15/DRM/DRUMS",

                                         "16/GGK/GREAT GROSS",

                                         "17/GMS/GRAMMES",

                                         "18/GRS/GROSS",

                                         "19/GYD/GROSS YARDS",

                                         "20/KGS/KILOGRAMS",

                                         "21/KLR/KILOLITRE",

                                         "22/KME/KILOMETRE",

                                         "23/MLT/MILILITRE",

                                         "24/MTR/METERS",

                                         "25/MTS/METRIC TON",

                                         "26/NOS/NUMBERS",

                                         "27/PAC/PACKS",

                                         "28/PCS/PIECES",

                                         "29/PRS/PAIRS",

                                         "30/QTL/QUINTAL",

                                         "31/ROL/ROLLS",

                                         "32/SET/SETS",

                                         "33/SQF/SQUARE FEET",

                                         "34/SQM/SQUARE METERS",

                                         "35/SQY/SQUARE YARDS",

                                         "36/TBS/TABLETS",

                                         "37/TGM/TEN GROSS",

                                         "38/THD/THOUSANDS",

                                         "39/TON/TONNES",

                                         "40/TUB/TUBES",

                                         "41/UGS/US GALLONS",

                                         "42/UNT/UNITS",

                                         "43/YDS/YARDS",

                                         "44/OTH/OTHERS"};



                        // Same split and insert as the first loop; each entry is one INSERT, and
                        // results are not checked.
                        for (int iUn = 0; iUn < strUnits.Length; iUn++)

                        {

                            string[] strFUn = strUnits[iUn].Split('/');

                            string iUId = strFUn[0];

                            string sName = strFUn[1];

                            string sDesc = strFUn[2];

                            sQry = @"INSERT INTO mGST_FUnits(iUId,sName,sDescription) VALUES (" + iUId + ",'" + sName + "','" + sDesc + "')";

                            iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                        }
					}

                    // Runs after the optional refill whatever its outcome, and adds id 45 only
                    // when no row has sName 'LTR'. The doubled quotes become 'LTR' and 'LITRE' in
                    // the dynamic INSERT. That INSERT lists no columns, so it relies on the
                    // table's column order: iUId, sName, sDescription.
                    sQry = @"IF NOT EXISTS(SELECT 1 FROM mGST_FUnits where sName = 'LTR')
                            BEGIN
                                DECLARE @SQLString NVARCHAR(MAX)
                                SET @SQLString = 'INSERT INTO mGST_FUnits values(45,''LTR'',''LITRE'')'
                                EXEC(@SQLString)
                            END";

                    iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);
				}
                #region Add GSTIntegration  Table GSTIntegration
                //Add User Integration Table
                sQry = @"DECLARE @SQLString NVARCHAR(MAX) IF  NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'cGST_Integration') BEGIN Set @SQLString = 'CREATE TABLE [dbo].[cGST_Integration]([iId] [int] NOT NULL, [iCDId] [int] NOT NULL, [sUserName][nvarchar](20) NOT NULL,[sContactPerson][nvarchar](100) NOT NULL,[sMobileNo][nvarchar](20) NOT NULL,[sPhoneNo][nvarchar](20) NOT NULL,[sAddress][nvarchar](200) NOT NULL,[sPIN][nvarchar](6) NOT NULL,[sEmail][nvarchar](50) NOT NULL, CONSTRAINT PK_cGST_Integration_iId PRIMARY KEY(iId),CONSTRAINT FK_cGST_Integration_iCDId FOREIGN KEY(iCDId) REFERENCES cGST_Preferences(iCDId))' EXEC(@SQLString)END";

                // Runs the cGST_Integration create. Its foreign key on iCDId to cGST_Preferences
                // means each integration row must point at an existing preferences row.
                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);
                //Add User Integration Table Columns  added sAddress1 and iCity
                sQry = @"DECLARE @SQLString NVARCHAR(MAX)
                        IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE '%iCity%' and  TABLE_NAME = 'cGST_Integration')
                        BEGIN
                            Set @SQLString = 'ALTER TABLE cGST_Integration ADD [sAddress1][nvarchar](200) NOT NULL CONSTRAINT DF_cGST_Integration_sAddress1 DEFAULT('''')'
                            EXEC(@SQLString)
                            Set @SQLString = 'ALTER TABLE cGST_Integration ADD [iCity][int] NOT NULL CONSTRAINT DF_cGST_Integration_iCity DEFAULT(0)'
                            EXEC(@SQLString)
                        END";

                // The guard tests only for iCity but then adds both sAddress1 and iCity. As a
                // result, sAddress1 is added only in a run that also adds iCity, and both get
                // defaults that fill existing rows.
                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);
                //Add EWayBill Table
                sQry = @"DECLARE @SQLString NVARCHAR(MAX) IF  NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'cGST_EWaybill') BEGIN Set @SQLString = 'CREATE TABLE [dbo].[cGST_EWaybill]([iEWId] [int] NOT NULL, [bShowcontent][bit] NOT NULL,[iSendMsgType][int] NOT NULL, [sMobileNo][nvarchar](20),[bVoucherTrigger][bit] NOT NULL, CONSTRAINT FK_cGST_EWaybill_iEWId FOREIGN KEY(iEWId) REFERENCES cGST_Preferences(iCDId))' EXEC(@SQLString)END";
                // cGST_EWaybill gets a foreign key from iEWId to cGST_Preferences(iCDId), but this
                // create gives it no primary key.
                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);
                //Add Column Vouchertrigger in EWayBillTable
                sQry = @"DECLARE @SQLString NVARCHAR(MAX)
                            IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME = 'bVoucherTrigger' and  TABLE_NAME = 'cGST_EWaybill')
                            BEGIN
                            Set @SQLString = 'ALTER TABLE cGST_EWaybill ADD [bVoucherTrigger][bit] NOT NULL CONSTRAINT DF_cGST_EWaybill_bVoucherTrigger DEFAULT(0)'
                            EXEC(@SQLString)
                        END";
                // bVoucherTrigger is already in the create above, so this ALTER acts only on a
                // cGST_EWaybill table that lacks the column. The guard compares the name with '=',
                // so only that exact column name counts.
                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);
                //Add eway bill credentials columns
                sQry = @"DECLARE @SQLString NVARCHAR(MAX)
                            IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME = 'sUserName' and  TABLE_NAME = 'cGST_EWaybill')
                            BEGIN
                            Set @SQLString = 'ALTER TABLE cGST_EWaybill ADD [sUserName] [nvarchar](100) NOT NULL CONSTRAINT DF_cGST_EWaybill_sUserName DEFAULT('''')'
                            EXEC(@SQLString)
                            END";
                // sUserName gets an empty-string default through the same quote doubling, so
                // existing rows read '' instead of NULL.
                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);
                sQry = @" DECLARE @SQLString NVARCHAR(MAX)       
                           IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME = 'sPassword' and  TABLE_NAME = 'cGST_EWaybill')
                           BEGIN
                           Set @SQLString = 'ALTER TABLE cGST_EWaybill ADD [sPassword] [nvarchar](100) NOT NULL CONSTRAINT DF_cGST_EWaybill_sPassword DEFAULT('''')'
                           EXEC(@SQLString)
                           END";
                // sPassword follows the same pattern as sUserName, with its own named default
                // constraint.
                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                #endregion

                #region Create EWBTransactionTypeTable
                // Per-year table, for example cGST_EWBTransactionType_3. The primary key name is
                // built with no underscore before the year, which gives
                // PK_cGST_EWBTransactionType3_iId for year 3.
                sQry = @"IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = ";
                sQry += "'" + "cGST_EWBTransactionType_" + iYearId.ToString() + "')";
                sQry += @" BEGIN
                                     DECLARE @SQLString NVARCHAR(MAX)";
                sQry += @" Set @SQLString = 'CREATE TABLE ";
                sQry += "" + " cGST_EWBTransactionType_" + iYearId.ToString();
                sQry += @" ([iId][int] NOT NULL, [iTransactionType][int] NOT NULL, [iVoucherType][int] NOT NULL, [sVoucherNo][nvarchar](60),[iShipToState][int] NOT NULL, [sShipToCity][nvarchar](100), [sShipToPin][nvarchar](6),[iDispatchFromState][int] NOT NULL, [sDispatchFromCity][nvarchar](100), [sDispatchFromPin][nvarchar](6), CONSTRAINT PK_cGST_EWBTransactionType" + iYearId.ToString() + "_iId PRIMARY KEY(iId))'";
                sQry += @" EXEC(@SQLString)
                                    END";
                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                #endregion
                // The default here has no CONSTRAINT name, so SQL Server generates one. Unlike the
                // named DF_ defaults elsewhere, dropping it later requires looking up that
                // generated name.
                sQry = @"DECLARE @SQLString NVARCHAR(MAX)
                        IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE '%sGSTIN%' and  TABLE_NAME = 'cGST_EWaybill')
                        BEGIN
                            Set @SQLString = 'ALTER TABLE cGST_EWaybill ADD [sGSTIN] nvarchar(20) NOT NULL DEFAULT('''')'
                            EXEC(@SQLString)
                        END";

                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                // Same unnamed-default sGSTIN column, this time on cGST_EWBCredentials.
                sQry = @"DECLARE @SQLString NVARCHAR(MAX)
                        IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE '%sGSTIN%' and  TABLE_NAME = 'cGST_EWBCredentials')
                        BEGIN
                            Set @SQLString = 'ALTER TABLE cGST_EWBCredentials ADD [sGSTIN] nvarchar(20) NOT NULL DEFAULT('''')'
                            EXEC(@SQLString)
                        END";

                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                // Adds bReportUOM with a named default of 0, using the same guarded pattern as the
                // other preference flags.
                sQry = @"DECLARE @SQLString NVARCHAR(MAX)
                        IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE '%bReportUOM%' and  TABLE_NAME = 'cGST_Preferences')                    
                        BEGIN
                            Set @SQLString = 'ALTER TABLE cGST_Preferences ADD [bReportUOM] [bit] NOT NULL CONSTRAINT DF_cGST_Preferences_bReportUOM DEFAULT(0)'
                            EXEC(@SQLString)
                        END";

                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);


                #region Invoice No not mandatory
                
                // Adds bInvNoValidate with a named default of 0; existing preference rows read 0.
                sQry = @"DECLARE @SQLString NVARCHAR(MAX)
                        IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE '%bInvNoValidate%' and  TABLE_NAME = 'cGST_Preferences')                    
                        BEGIN
                            Set @SQLString = 'ALTER TABLE cGST_Preferences ADD [bInvNoValidate] [bit] NOT NULL CONSTRAINT DF_cGST_Preferences_bInvNoValidate DEFAULT(0)'
                            EXEC(@SQLString)
                        END";
                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);
                #endregion

                #region Increasing sDefaultValue length in voucherfields tables

                // COL_LENGTH returns the column's size in bytes, which is 2000 for varchar(2000),
                // or NULL when it cannot find the column; ISNULL turns that NULL into 0. A column
                // of 2000 or more is left alone, while a shorter one, such as varchar(500)
                // returning 500, is widened to varchar(2000).
                sQry = @"IF NOT EXISTS(SELECT 1 Where ISNULL(COL_LENGTH(";
                sQry += "'" + "cCore_VoucherFields_" + iYearId.ToString() + "'";
                sQry += @" , 'sDefaultValue'),0) >= 2000)          
                                BEGIN
                                DECLARE @SQLString NVARCHAR(MAX)";
                sQry += @" SET @SQLString = 'ALTER TABLE ";
                sQry += "" + " cCore_VoucherFields_" + iYearId.ToString();
                sQry += @" ALTER COLUMN sDefaultValue varchar(2000)'";
                sQry += @" EXEC(@SQLString)
                                    END";
                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);
                #endregion

                #region cGST_GSPSessionInfo & tGST_PayloadAPIDetails tables create

                // The existence check uses a name built in C#, while the CREATE builds the same
                // name in T-SQL from @ID cast to varchar(3). Year 12 gives cGST_GSPSessionInfo_12
                // in both. The two names match only for year ids of up to three digits.
                sQry = @"DECLARE @SQLString NVARCHAR(MAX) IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'cGST_GSPSessionInfo_" + iYearId.ToString() + "') BEGIN " +

                       "Declare @ID int set @ID = " + iYearId.ToString();

                sQry += @"Set @SQLString = 'CREATE TABLE cGST_GSPSessionInfo_'+ cast(@ID as varchar(3)) + '
                                              ([id] int NOT NULL 
	                                           ,[sGSTN] varchar(20) NOT NULL 
                                               ,[sUserName] varchar(50) NOT NULL 
	                                           ,[sAppkeyhex] varchar(500) NOT NULL   
	                                           ,[sAuthtoken] varchar(500) NOT NULL 
	                                           ,[sSecurekey] varchar(500) NOT NULL 
	                                           ,[iNumberofvisits] int NOT NULL 
                                               ,[iCreationDateTime] bigint NULL
	                                           ,[ExpiryTime_Minutes] int NULL
	                                           ,[iExpiryDateTime] bigint NULL
	                                           ,[iDateTimeofLastAccess] bigint NULL
                                               ,CONSTRAINT PK_cGST_GSPSessionInfo_'+ cast(@ID as varchar(3)) + '_id PRIMARY KEY(id))' EXEC(@SQLString)END";

                // The three bigint time columns and ExpiryTime_Minutes allow NULL; every other
                // column must be supplied on insert.
                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);


                sQry = @"DECLARE @SQLString NVARCHAR(MAX) IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'tGST_PayloadAPIDetails_" + iYearId.ToString() + "') BEGIN " +
                        "Declare @ID int set @ID = " + iYearId.ToString();
                // Same two-sided naming as the session table: the guard's name comes from C# and
                // the CREATE's name from the cast @ID. The primary key name also embeds the year.
                sQry += @"Set @SQLString = 'CREATE TABLE tGST_PayloadAPIDetails_'+ cast(@ID as varchar(3)) + '
                                              ([Pid] int NOT NULL,
                                                [sGSTN] varchar(20) NOT NULL,
                                                [sUserName] varchar(50) NOT NULL,
                                                [sRetPeriod] varchar(10) NOT NULL,
                                                [sAPIName] varchar(100) NOT NULL,
                                                [sAPIAction] varchar(50) NOT NULL, 
                                                [sRefAckId] varchar(500) NOT NULL,
                                                [sStatus] varchar(10) NULL,
                                                [sMachineName] varchar(30) NOT NULL,
                                                [iCreatedDateTime] bigint NOT NULL,
                                                [iModifiedDateTime] bigint NOT NULL,
                                                CONSTRAINT PK_tGST_PayloadAPIDetails_'+ cast(@ID as varchar(3)) + '_Pid PRIMARY KEY(Pid))' EXEC(@SQLString)END";

                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                #endregion

                #region TypeofPurchase default values change

                // The guard needs a row whose default list exactly equals the old text with ids 0
                // to 5, including the double space in 'Exempt  Supply'. Once any row matches, the
                // inner UPDATE rewrites every TypeofPurchase row in the table to the new text,
                // which appends option 6. A later run finds no row with the old text and changes
                // nothing.
                sQry = @"IF EXISTS(SELECT 1 FROM ";
                sQry += "" + "cCore_VoucherFields_" + iYearId.ToString();
                sQry += @" WHERE sFieldName='TypeofPurchase' AND sDefaultValue='0,For Other than Business (T1),1,For Exempt  Supply (T2),2,For Credit not available (T3),3,For Taxable Supply (T4),4,For Common Credit - Non Business,5,For Common Credit - Exempt Supply')        
                                BEGIN
                                DECLARE @SQLString NVARCHAR(MAX)";
                sQry += @" SET @SQLString = 'UPDATE ";
                sQry += "" + " cCore_VoucherFields_" + iYearId.ToString();
                sQry += @" SET sDefaultValue=''0,For Other than Business (T1),1,For Exempt  Supply (T2),2,For Credit not available (T3),3,For Taxable Supply (T4),4,For Common Credit - Non Business,5,For Common Credit - Exempt Supply,6,For Ineligible Credit Section 17(5)'' WHERE sFieldName=''TypeofPurchase'' '";
                sQry += @" EXEC(@SQLString)
                                    END";
                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);
                #endregion

                #region Add ISD Columns in cGST_Preferences

                // bISD and sISDNo are matched on the exact name with '='. bISD gets a named
                // default of 0 because it is NOT NULL.
                sQry = @"DECLARE @SQLString NVARCHAR(MAX)
                            IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME = 'bISD' and  TABLE_NAME = 'cGST_Preferences')
                            BEGIN
                            Set @SQLString = 'ALTER TABLE cGST_Preferences ADD [bISD] [bit] NOT NULL CONSTRAINT DF_cGST_Preferences_bISD DEFAULT(0)'
                            EXEC(@SQLString)
                            END";
                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                // sISDNo is nullable, so existing rows read NULL and no default constraint is
                // needed.
                sQry = @"DECLARE @SQLString NVARCHAR(MAX)
                            IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME = 'sISDNo' and TABLE_NAME = 'cGST_Preferences')
                            BEGIN
                            Set @SQLString = 'ALTER TABLE cGST_Preferences ADD [sISDNo] nvarchar(20) NULL'
                            EXEC(@SQLString)
                            END";
                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                #endregion

                // Called only after every preference, section, e-way bill and voucher-field step
                // above, and after the drops of pGST_SavePreferences and pGST_Sections_<year>
                // earlier in this run.
                ReIndexProcedure(iCompanyId, iYearId);

                ReIndexViews(iCompanyId, iYearId);

                // Takes only the company id, unlike the two calls before it, which also take the
                // year id.
                FunctionsCreation(iCompanyId);

                Altermenus(iCompanyId);

                //Updating the Type of Taxpayers default values (including UIN Holder)
                objgstPref = objBLPref.GetPreferencesDetails(iCompanyId, iYearId, ref sError);
                // If GetPreferencesDetails returns null, both TypeofTaxpayers updates are skipped,
                // including the one for the Account master.
                if (objgstPref != null)
                {
                    // Only a positive iTag leads to a tag master. Its name comes from
                    // GetTagMasterName and is used as the master name for the same 15-option list,
                    // ids 0 to 14, that is set on Account below.
                    if (objgstPref.iTag > 0)
                    {
                        // Cleared so that anything logged from the check below comes from that
                        // check and not from an earlier step.
                        sError = string.Empty;
                        string sTagMasterName = objBLGen.GetTagMasterName(objgstPref.iTag, ref sError);
                        // A false result leads to writing the list. A true result only logs
                        // sError, and only when the call left text in it.
                        if (!(objBLGen.IsMasterFldDefaultValueUpdate("TypeofTaxpayers", "0,Normal,1,Compound Trader,2,Casual,3,Non-Res,4,ISD,5,ECom Oper,6,Aggregator,7,Job-Work,8,SEZ Unit,9,UIN Holder,10,Exporter/Importer,11,Compound MFG,12,Compound Restaurant,13,Unregistered,14,SEZ Developer", sTagMasterName, ref sError)))
                        {
                            // UpdateMasterDefaultValue takes a list of field specs; here the list
                            // holds one entry that names the master, the field and the full
                            // default text.
                            List<ClsMasterFields> chk = new List<ClsMasterFields>
                            {new ClsMasterFields {sMasterName=sTagMasterName,sDefaultValue="0,Normal,1,Compound Trader,2,Casual,3,Non-Res,4,ISD,5,ECom Oper,6,Aggregator,7,Job-Work,8,SEZ Unit,9,UIN Holder,10,Exporter/Importer,11,Compound MFG,12,Compound Restaurant,13,Unregistered,14,SEZ Developer",sFieldName="TypeofTaxpayers" } };

                            iResult = objBLGen.UpdateMasterDefaultValue(iCompanyId, chk, ref sError);

                            // A positive return is logged as success. Otherwise, a message is
                            // logged only when sError carries text, so a silent zero leaves no log
                            // line.
                            if (iResult > 0)
                            {
                                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [grdPreferences] BindPreferencesData : UpdateMasterDefaultValue - Success ");
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(sError))
                                {
                                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [grdPreferences] BindPreferencesData : UpdateMasterDefaultValue - " + sError);
                                }
                            }
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(sError))
                            {
                                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [grdPreferences] BindPreferencesData : IsMasterFldDefaultValueUpdate - " + sError);
                            }
                        }
                    }
                    // Runs for the Account master whenever preferences were found, whether or not
                    // the tag branch ran.
                    if (!(objBLGen.IsMasterFldDefaultValueUpdate("TypeofTaxpayers", "0,Normal,1,Compound Trader,2,Casual,3,Non-Res,4,ISD,5,ECom Oper,6,Aggregator,7,Job-Work,8,SEZ Unit,9,UIN Holder,10,Exporter/Importer,11,Compound MFG,12,Compound Restaurant,13,Unregistered,14,SEZ Developer", "Account", ref sError)))
                    {
                        List<ClsMasterFields> chk = new List<ClsMasterFields>
                        {new ClsMasterFields {sMasterName="Account",sDefaultValue="0,Normal,1,Compound Trader,2,Casual,3,Non-Res,4,ISD,5,ECom Oper,6,Aggregator,7,Job-Work,8,SEZ Unit,9,UIN Holder,10,Exporter/Importer,11,Compound MFG,12,Compound Restaurant,13,Unregistered,14,SEZ Developer",sFieldName="TypeofTaxpayers" } };

                        iResult = objBLGen.UpdateMasterDefaultValue(iCompanyId, chk, ref sError);

                        if (iResult > 0)
                        {
                            FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [grdPreferences] BindPreferencesData : UpdateMasterDefaultValue - Success ");
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(sError))
                            {
                                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [grdPreferences] BindPreferencesData : UpdateMasterDefaultValue - " + sError);
                            }
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(sError))
                        {
                            FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [grdPreferences] BindPreferencesData : IsMasterFldDefaultValueUpdate - " + sError);
                        }
                    }
                }
                #region Module Name update

                // Wrapping the UPDATE in EXEC means it is not compiled until the guard has
                // confirmed that iExModType exists. A database without that column skips the
                // update instead of failing to compile the whole batch.
                sQry = @"DECLARE @SQLString NVARCHAR(MAX)
                            IF EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME = 'iExModType' and TABLE_NAME = 'cCore_ExternalModule')
                            BEGIN
                                Set @SQLString = 'UPDATE cCore_ExternalModule SET iExModType=1 where iModuleId IN (select iModuleId from cCore_ExternalModule where sModuleName=''DradeVel.UI.dll'')'
					                              
                                EXEC(@SQLString)
                            END";

                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);
                // From here on, most steps log a failure: a result of 0 or less together with
                // non-empty sError is written to the UI log file.
                if ((iResult <= 0) && !string.IsNullOrEmpty(sError))
                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [BLPreferences] ReIndexDataBase8 : " + sError);

                // Module entries whose name starts with http: and contains NorvaRa get type 0.
                // The desktop dll above gets 1.
                sQry = @"DECLARE @SQLString NVARCHAR(MAX)
                            IF EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME = 'iExModType' and TABLE_NAME = 'cCore_ExternalModule')
                            BEGIN
                                Set @SQLString = 'UPDATE cCore_ExternalModule SET iExModType=0 where iModuleId IN (select iModuleId from cCore_ExternalModule where sModuleName LIKE ''http:%'' AND sModuleName LIKE ''%NorvaRa%'')'
                                EXEC(@SQLString)
                            END";

                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);
                if ((iResult <= 0) && !string.IsNullOrEmpty(sError))
                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [BLPreferences] ReIndexDataBase8 : " + sError);

                #endregion
                #region Login Call Two External Module remove from the GSTDLL UI

                // Removes every DradeVel.UI.dll row for events 8 and 9. The guard and the DELETE
                // use the same filter, so a second run finds nothing to remove.
                sQry = @"DECLARE @SQLString NVARCHAR(MAX)
	                IF EXISTS(SELECT 1 FROM cCore_ExternalModule WHERE sModuleName ='DradeVel.UI.dll' and iOnEvent in (8,9))
	                BEGIN
	                Set @SQLString = 'delete from cCore_ExternalModule where sModuleName =''DradeVel.UI.dll'' and iOnEvent in (8,9)'
	                EXEC(@SQLString)
                            END";

                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);
                if ((iResult <= 0) && !string.IsNullOrEmpty(sError))
                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [BLPreferences] ReIndexDataBase8 : " + sError);
                #endregion
                #region Update the default values of Transaction Mode field
                // Has no guard. Each run writes the default list with ids 0 to 6 into every
                // TransMode field whose voucher type appears in cGST_Sections_<year>, and the join
                // leaves other voucher types untouched. Writing the same text again leaves the
                // data as it was.
                sQry = "Update cCore_VoucherFields_" + iYearId.ToString() + " set sDefaultValue = '0,NA,1,Road-Regular,2,Rail,3,Air,4,Ship,5,Road-ODC,6,Ship-ODC' where iFieldId in (select iFieldId from cCore_VoucherFields_" + iYearId.ToString() + " vf join cGST_Sections_" + iYearId.ToString() + " s on vf.iVoucherType=s.iVoucherType where vf.sFieldName ='TransMode')";
                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);
                if ((iResult <= 0) && !string.IsNullOrEmpty(sError))
                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [BLPreferences] ReIndexDataBase8 : " + sError);

                #endregion

                #region update field for amend fields of purchase document
                // The mask keeps bits 8 to 15 of the voucher type. So 1793 (0x0701) & 0xff00 gives
                // 1792 and matches, while 2304 (0x0900) does not. The inum and val fields of
                // matching types become optional.
                sQry = "Update cCore_VoucherFields_" + iYearId.ToString() + " set bMandatory = 0 where iFieldId in (select iFieldId from cCore_VoucherFields_" + iYearId.ToString() + " vf join cGST_Sections_" + iYearId.ToString() + " s on vf.iVoucherType=s.iVoucherType where sFieldName in ('inum','val') and (s.iVoucherType&0xff00) in (1792,2048,6400)) ";
                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);
                if ((iResult <= 0) && !string.IsNullOrEmpty(sError))
                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [BLPreferences] ReIndexDataBase8 : " + sError);

                #endregion

                #region Alter Voucher View field table sDefaultValue field increase length

                // Widens the column only when its current maximum is below 1000; a column already
                // at 1000 or more is left as it is.
                sQry = @"IF EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME='sDefaultValue' and CHARACTER_MAXIMUM_LENGTH < 1000 and TABLE_NAME = ";
                sQry += "'" + "cCore_VoucherViewFields_" + iYearId.ToString() + "')";
                sQry += @" BEGIN
                                     DECLARE @SQLString NVARCHAR(MAX)";
                sQry += @" Set @SQLString = 'ALTER TABLE ";
                sQry += "" + " cCore_VoucherViewFields_" + iYearId.ToString();
                sQry += @" ALTER COLUMN sDefaultValue varchar(1000)'";
                sQry += @" EXEC(@SQLString)
                                    END";
                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);
                if ((iResult <= 0) && !string.IsNullOrEmpty(sError))
                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [BLPreferences] ReIndexDataBase8 : " + sError);

                #endregion

                #region Query to alter field length in cCore_ExternalModule

                // The test is != 500, so any other length, larger or smaller, is changed to
                // varchar(500).
                sQry = @"DECLARE @SQLString NVARCHAR(MAX)
	                        IF EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME = 'sModuleName' and TABLE_NAME = 'cCore_ExternalModule' and CHARACTER_MAXIMUM_LENGTH != 500)
	                        BEGIN
	                        Set @SQLString = 'ALTER TABLE cCore_ExternalModule ALTER COLUMN sModuleName varchar(500)'
	                        EXEC(@SQLString)
                        END";

                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);
                if ((iResult <= 0) && !string.IsNullOrEmpty(sError))
                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [BLPreferences] ReIndexDataBase8 : " + sError);
                #endregion

                #region cGST_JsonGenerationTracking table create

                // Creates a single table, not a per-year one, keyed on iJGTId. bUpdated and
                // bOffline allow NULL; all other columns except sCompanyName are required.
                sQry = @"DECLARE @SQLString NVARCHAR(MAX) IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'cGST_JsonGenerationTracking') BEGIN Set @SQLString = 'CREATE TABLE [dbo].[cGST_JsonGenerationTracking]([iJGTId] [INT] NOT NULL,[sRetPeriod] [varchar](20) NOT NULL,[sGSTIN] [varchar](20) NOT NULL,
                                                  [iCompany] int NOT NULL,[sCompanyName] [varchar](200),[iFormtype] [INT] NOT NULL,[sIPAddress] [varchar](100) NOT NULL,
                                                  [bUpdated] bit, [bOffline] bit,iCDIDNo [bigint] NOT NULL,sProduct [varchar](50) NOT NULL,[iCreatedDateTime] [bigint] NOT NULL,CONSTRAINT PK_cGST_JsonGenerationTracking_iJGTId PRIMARY KEY(iJGTId))' EXEC(@SQLString)END";

                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);
                if ((iResult <= 0) && !string.IsNullOrEmpty(sError))
                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [BLPreferences] ReIndexDataBase8 : " + sError);

                #endregion

                #region Update the sParameter Value of Vehicle No Paramter
                // Renames both old parameter names to EWayBillVehicleNo and points sColumn at
                // VehicleNo. After the first run no row holds either old name, so the guard blocks
                // later updates.
                sQry = @"IF EXISTS(SELECT 1 FROM ";
                sQry += "" + "cGST_Sectiondetails_" + iYearId.ToString();
                sQry += @" where sParameterName IN ('Vehicle_No','VehicleNo'))         
                                BEGIN
                                DECLARE @SQLString NVARCHAR(MAX)";
                sQry += @" SET @SQLString = 'UPDATE ";
                sQry += "" + " cGST_Sectiondetails_" + iYearId.ToString();
                sQry += @" set sParameterName=''EWayBillVehicleNo'',sColumn=''VehicleNo'' where sParameterName IN (''Vehicle_No'',''VehicleNo'')'";
                sQry += @" EXEC(@SQLString)
                                    END";
                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);
                if ((iResult <= 0) && !string.IsNullOrEmpty(sError))
                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [BLPreferences] ReIndexDataBase8 : " + sError);

                #endregion

                #region EInvoice Table and Columns Creation

                // cGST_EInvoice links to cGST_Preferences the same way cGST_EWaybill does, through
                // a foreign key on its id column, and like that table it has no primary key.
                sQry = @"DECLARE @SQLString NVARCHAR(MAX) IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'cGST_EInvoice') BEGIN Set @SQLString = 'CREATE TABLE [dbo].[cGST_EInvoice]([iEInvoiceId] [int] NOT NULL, [iDispatchDetails] [int] NOT NULL,[iDispatchSeparateMaster] [int] NOT NULL,[sUserName][nvarchar](200) NOT NULL,[sPassword][nvarchar](200) NOT NULL,[sClientId][nvarchar](500) NOT NULL,[sClientSecret][nvarchar](500) NOT NULL,CONSTRAINT FK_cGST_EInvoice_iEInvId FOREIGN KEY(iEInvoiceId) REFERENCES cGST_Preferences(iCDId))' EXEC(@SQLString)END";
                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                // bAttachJson is added with an unnamed default of 0, so SQL Server generates the
                // constraint name.
                sQry = @"DECLARE @SQLString NVARCHAR(MAX)
                        IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE '%bAttachJson%' and  TABLE_NAME = 'cGST_EInvoice')
                        BEGIN
                             Set @SQLString = 'ALTER TABLE cGST_EInvoice ADD [bAttachJson] bit NOT NULL DEFAULT(0)'
                            EXEC(@SQLString)
                        END";
                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                // The credentials table is created with no primary or foreign key, so nothing here
                // stops duplicate iTagMasterId rows.
                sQry = @"DECLARE @SQLString NVARCHAR(MAX) IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'cGST_EInvoiceCredentials') BEGIN Set @SQLString = 'CREATE TABLE [dbo].[cGST_EInvoiceCredentials]([iTagMasterId] [int] NOT NULL,[sUserName][nvarchar](200) NOT NULL,[sPassword][nvarchar](200) NOT NULL,[sClientId][nvarchar](500) NOT NULL,[sClientSecret][nvarchar](500) NOT NULL)' EXEC(@SQLString)END";
                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                // Sections must be created before the section details below, because their foreign
                // key on iEInvoiceSId references cGST_EInvoiceSections_<year>. On a fresh
                // database, swapping these two steps would make the details create fail.
                sQry = @"DECLARE @SQLString NVARCHAR(MAX) IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'cGST_EInvoiceSections_" + iYearId.ToString() + "') BEGIN Set @SQLString = 'CREATE TABLE [dbo].[cGST_EInvoiceSections_" + iYearId.ToString() + "](iEInvoiceSId [int] NOT NULL,iVoucherType [int] NOT NULL,CONSTRAINT PK_cGST_EInvoiceSections_" + iYearId.ToString() + "_iEInvoiceSId PRIMARY KEY(iEInvoiceSId))' EXEC(@SQLString)END";
                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                sQry = @"DECLARE @SQLString NVARCHAR(MAX) IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'cGST_EInvoiceSectiondetails_" + iYearId.ToString() + "') BEGIN Set @SQLString = 'CREATE TABLE [dbo].[cGST_EInvoiceSectiondetails_" + iYearId.ToString() + "](iEInvoiceSDId[int] NOT NULL, iEInvoiceSId[int] NOT NULL, sEInvoiceName[varchar](100) NOT NULL,sEInvoiceColumn[varchar](60) NOT NULL, sFocusFieldName[varchar](100), sColumn[nvarchar](60) NOT NULL,sFocusMasterFieldName[varchar](100), sMasterColumn[nvarchar](60) NOT NULL,sTableName[nvarchar](60), sTablePkey[nvarchar](60), sJoinTableName[nvarchar](60), sJoinPKey[nvarchar](60), iHBSFM [int] NOT NULL,iBDSIPRE [int] NOT NULL,iDataType [int] NOT NULL,iMasterLink [int] NOT NULL,iMasterDataType [int] NOT NULL,sDefaultValue[nvarchar](2000), CONSTRAINT PK_cGST_EInvoiceSectiondetails_" + iYearId.ToString() + "_iEInvoiceSDId PRIMARY KEY(iEInvoiceSDId),CONSTRAINT FK_cGST_EInvoiceSectiondetails_" + iYearId.ToString() + "_iEInvoiceSId FOREIGN KEY(iEInvoiceSId) REFERENCES cGST_EInvoiceSections_" + iYearId.ToString() + "(iEInvoiceSId))' EXEC(@SQLString)END";
                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                // Created with sEWayBillNo and iGenType already present, so the two ALTER steps
                // that follow act only on a table that lacks them.
                sQry = @"DECLARE @SQLString NVARCHAR(MAX) IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'cGST_EInvoiceData_" + iYearId.ToString() + "') BEGIN Set @SQLString = 'CREATE TABLE [dbo].[cGST_EInvoiceData_" + iYearId.ToString() + "]([iId] [int] NOT NULL, [iVoucherType] [int] NOT NULL,[sVoucherNo][nvarchar](120) NOT NULL,[sEInvAckNo][nvarchar](60) NOT NULL,[sEInvAckDt][nvarchar](60) NOT NULL,[sEInvIRN][nvarchar](200) NOT NULL,[sEInvSignedInvoice][nvarchar](MAX) NOT NULL,[sEInvSignedQRCode][nvarchar](MAX) NOT NULL,[sEInvCancelDate][nvarchar](60) NOT NULL,[iStatus] [smallint] NOT NULL,[sEWayBillNo][nvarchar](20) NOT NULL,[iGenType] [smallint] NOT NULL,CONSTRAINT PK_cGST_EInvoiceData_" + iYearId.ToString() + "_iId PRIMARY KEY(iId))' EXEC(@SQLString)END";
                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                sQry = @"IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE '%sEWayBillNo%' and  TABLE_NAME = ";
                sQry += "'" + "cGST_EInvoiceData_" + iYearId.ToString() + "')";
                sQry += @" BEGIN
                                     DECLARE @SQLString NVARCHAR(MAX)";
                sQry += @" Set @SQLString = 'ALTER TABLE ";
                sQry += "" + " cGST_EInvoiceData_" + iYearId.ToString();
                // The four quotes inside the C# string become DEFAULT('') in the dynamic SQL, so
                // rows added to an existing table read '' for sEWayBillNo.
                sQry += " ADD [sEWayBillNo] [nvarchar](20) NOT NULL CONSTRAINT DF_cGST_EInvoiceData_" + iYearId.ToString() + "_sEWayBillNo DEFAULT('''')'";
                sQry += @" EXEC(@SQLString)
                                    END";
                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                sQry = @"IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE '%iGenType%' and  TABLE_NAME = ";
                sQry += "'" + "cGST_EInvoiceData_" + iYearId.ToString() + "')";
                sQry += @" BEGIN
                                     DECLARE @SQLString NVARCHAR(MAX)";
                sQry += @" Set @SQLString = 'ALTER TABLE ";
                sQry += "" + " cGST_EInvoiceData_" + iYearId.ToString();
                // Existing rows of a table that lacks iGenType receive 2 through the named
                // default.
                sQry += " ADD [iGenType] int NOT NULL CONSTRAINT DF_cGST_EInvoiceData_" + iYearId.ToString() + "_iGenType DEFAULT(2)'";
                sQry += @" EXEC(@SQLString)
                                    END";
                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                sQry = @"DECLARE @SQLString NVARCHAR(MAX)
                        IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE '%sGSTIN%' and  TABLE_NAME = 'cGST_EInvoice')
                        BEGIN
                            Set @SQLString = 'ALTER TABLE cGST_EInvoice ADD [sGSTIN] nvarchar(20) NOT NULL DEFAULT('''')'
                            EXEC(@SQLString)
                        END";
                // Same unnamed-default sGSTIN column as on cGST_EWaybill, here on cGST_EInvoice.
                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                sQry = @"DECLARE @SQLString NVARCHAR(MAX)
                        IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE '%sGSTIN%' and  TABLE_NAME = 'cGST_EInvoiceCredentials')
                        BEGIN
                            Set @SQLString = 'ALTER TABLE cGST_EInvoiceCredentials ADD [sGSTIN] nvarchar(20) NOT NULL DEFAULT('''')'
                            EXEC(@SQLString)
                        END";
                // And on cGST_EInvoiceCredentials, with the same unnamed default.
                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                //Trigger to prevent deletion of e-invoice data

                sQry = @"IF NOT EXISTS(SELECT 1 FROM sys.objects where type ='TR' and name = ";
                // CREATE TRIGGER must be the first statement in its batch, so it sits in a string
                // run by EXEC inside the IF. The trigger replaces any DELETE on
                // cGST_EInvoiceData_<year> with a ROLLBACK. As a result no row is removed, and the
                // transaction that issued the DELETE is rolled back.
                sQry += "'" + "tGST_EInvoiceTrigger_" + iYearId.ToString() + "')";
                sQry += @" BEGIN
                                     DECLARE @SQLString NVARCHAR(MAX)";
                sQry += @" Set @SQLString = 'Create Trigger ";
                sQry += "" + " tGST_EInvoiceTrigger_" + iYearId.ToString();
                sQry += " ON cGST_EInvoiceData_" + iYearId.ToString();
                sQry += @" INSTEAD OF DELETE AS BEGIN ROLLBACK;END'";
                sQry += @" EXEC(@SQLString)
                                    END";
                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                //EWayBill Data Columns Alter

                sQry = @"IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE '%sEWayBillGenDt%' and  TABLE_NAME = ";
                // sEWayBillGenDt is nullable but still gets a named '' default. New rows that omit
                // it read '', while an explicit NULL stays NULL.
                sQry += "'" + "cGST_EInvoiceData_" + iYearId.ToString() + "')";
                sQry += @" BEGIN
                                     DECLARE @SQLString NVARCHAR(MAX)";
                sQry += @" Set @SQLString = 'ALTER TABLE ";
                sQry += "" + " cGST_EInvoiceData_" + iYearId.ToString();
                sQry += " ADD [sEWayBillGenDt] [nvarchar](60) NULL CONSTRAINT DF_cGST_EInvoiceData_" + iYearId.ToString() + "_sEWayBillGenDt DEFAULT('''')'";
                sQry += @" EXEC(@SQLString)
                                    END";
                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                sQry = @"IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE '%sEWayBillValiduptoDt%' and  TABLE_NAME = ";
                sQry += "'" + "cGST_EInvoiceData_" + iYearId.ToString() + "')";
                sQry += @" BEGIN
                                     DECLARE @SQLString NVARCHAR(MAX)";
                sQry += @" Set @SQLString = 'ALTER TABLE ";
                sQry += "" + " cGST_EInvoiceData_" + iYearId.ToString();
                // Same nullable-with-default shape as the generation date, for the valid-upto
                // date.
                sQry += " ADD [sEWayBillValiduptoDt] [nvarchar](60) NULL CONSTRAINT DF_cGST_EInvoiceData_" + iYearId.ToString() + "_sEWayBillValiduptoDt DEFAULT('''')'";
                sQry += @" EXEC(@SQLString)
                                    END";
                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                sQry = @"IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE '%sEWayBillCancelDate%' and  TABLE_NAME = ";
                sQry += "'" + "cGST_EInvoiceData_" + iYearId.ToString() + "')";
                sQry += @" BEGIN
                                     DECLARE @SQLString NVARCHAR(MAX)";
                sQry += @" Set @SQLString = 'ALTER TABLE ";
                sQry += "" + " cGST_EInvoiceData_" + iYearId.ToString();
                // Unlike the two date columns above, this one is NOT NULL, so the '' default is
                // what existing rows receive.
                sQry += " ADD [sEWayBillCancelDate] [nvarchar](60) NOT NULL CONSTRAINT DF_cGST_EInvoiceData_" + iYearId.ToString() + "_sEWayBillCancelDate DEFAULT('''')'";
                sQry += @" EXEC(@SQLString)
                                    END";
                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                sQry = @"IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE '%iEWayBillStatus%' and  TABLE_NAME = ";
                sQry += "'" + "cGST_EInvoiceData_" + iYearId.ToString() + "')";
                sQry += @" BEGIN
                                     DECLARE @SQLString NVARCHAR(MAX)";
                sQry += @" Set @SQLString = 'ALTER TABLE ";
                sQry += "" + " cGST_EInvoiceData_" + iYearId.ToString();
                // Existing e-invoice rows receive 0 for iEWayBillStatus through the named default.
                sQry += " ADD [iEWayBillStatus] int NOT NULL CONSTRAINT DF_cGST_EInvoiceData_" + iYearId.ToString() + "_iEWayBillStatus DEFAULT(0)'";
                sQry += @" EXEC(@SQLString)
                                    END";
                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                // Its foreign key from iEInvoiceId to cGST_EInvoiceData_<year>(iId) requires the
                // data table to exist, so this step must stay after it. sCreatedDateTime defaults
                // to GETDATE() when an insert omits it.
                sQry = @"DECLARE @SQLString NVARCHAR(MAX) IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'cGST_EWayBillDeleteData_" + iYearId.ToString() + "') BEGIN Set @SQLString = 'CREATE TABLE [dbo].[cGST_EWayBillDeleteData_" + iYearId.ToString() + "]([iId] [int] NOT NULL,[iEInvoiceId] [int] NOT NULL,[iGenType] [smallint] NOT NULL,[sEWayBillNo][nvarchar](20) NOT NULL,[sEWayBillGenDt] nvarchar(60) NULL,[sEWayBillValiduptoDt] nvarchar(60) NULL,[sEWayBillCancelDate] nvarchar(60) NOT NULL,[iEWayBillStatus] int NOT NULL,[sCreatedDateTime] DATETIME DEFAULT(GETDATE()),CONSTRAINT PK_cGST_EWayBillDeleteData_" + iYearId.ToString() + "_iId PRIMARY KEY(iId),CONSTRAINT FK_cGST_EWayBillDeleteData_" + iYearId.ToString() + "_iEInvoiceId FOREIGN KEY(iEInvoiceId) REFERENCES cGST_EInvoiceData_" + iYearId.ToString() + "(iId))' EXEC(@SQLString)END";
                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                // Runs after all e-invoice tables, columns and the trigger for this year have been
                // handled in this run.
                EInvoiceViewsAlter(iCompanyId);

                #endregion

                #region Alter Item Column in tCore_Data

                // Finds the Item field of each voucher type that has a GST section and whose
                // masked type is 4608, 4864, 4096 or 3840. Each returned row's voucher type then
                // names its own data table.
                sQry = "select iFieldId,iVoucherType from cCore_VoucherFields_" + iYearId.ToString() + " where iVoucherType in (select distinct iVoucherType  from cGST_Sections_" + iYearId.ToString() + " S where iVoucherType in (select iVoucherType from cCore_Vouchers_" + iYearId.ToString() + " where iVoucherType&0xff00 in (4608,4864,4096,3840))) and sFieldName='Item'";
                dsUOM = objBLReg.GetData(sQry, ref sError, iCompanyId);
                // A null DataSet, or one with no tables, skips the loop; an empty first table runs
                // it zero times.
                if (dsUOM != null)
                {
                    if (dsUOM.Tables.Count > 0)
                    {
                        for (int i = 0; i < dsUOM.Tables[0].Rows.Count; i++)
                        {
                            DataRow dr = dsUOM.Tables[0].Rows[i];
                            int iVT = Convert.ToInt32(dr["iVoucherType"]);
                            // For voucher type 4609 and year 3, this builds ALTER TABLE
                            // tCore_Data4609_3 ALTER COLUMN Item INT. There is no guard, so the
                            // ALTER is sent on every run, and its result is not checked.
                            sQry = "ALTER TABLE tCore_Data" + iVT.ToString() + "_" + iYearId.ToString() + " ALTER COLUMN Item INT";
                            iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);
                        }
                    }
                }

                #endregion

                #region Index for tCore_Data_ year

                // The index is named per year, for example idx_tCore_Data_3, and is looked up by
                // that name in sys.indexes. The INCLUDE columns let queries that filter on iFaTag
                // and iAuthStatus read those five columns from the index alone.
                sQry = @"IF NOT EXISTS(SELECT name FROM sys.indexes WHERE name=";
                sQry += "" + "'idx_tCore_Data_" + iYearId.ToString() + "')";
                sQry += @" BEGIN
                                     DECLARE @SQLString NVARCHAR(MAX)";
                sQry += @" SET @SQLString = 'CREATE NONCLUSTERED INDEX  ";
                sQry += " idx_tCore_Data_" + iYearId.ToString();
                sQry += " ON tCore_Data_" + iYearId.ToString();
                sQry += @" (iFaTag,iAuthStatus) INCLUDE (iHeaderId,iSerialNo,iCode,iBookNo,mAmount2)'";
                sQry += @" EXEC(@SQLString)
                                    END";
                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);
                #endregion

                #region Create mGST_ImpExp* tables

                // These three tables are created only when the static flag
                // GSTDBCreation.bLyte_Version is set at the time this runs; otherwise this method
                // creates none of them.
                if (GSTDBCreation.bLyte_Version)
                {
                    sQry = @"IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'mGST_ImpExpMapping') 
                            BEGIN
                                DECLARE @SQLString NVARCHAR(MAX)
                                Set @SQLString = 'CREATE TABLE mGST_ImpExpMapping(iMapid [int] NOT NULL,iMapperType [int] NOT NUll,iMasterTransId [int] NOT NULL,CONSTRAINT PK_mGST_ImpExpMapping_iMapid PRIMARY KEY(iMapid))'
                                EXEC(@SQLString)
                            END";

                    iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);
                    if ((iResult <= 0) && !string.IsNullOrEmpty(sError))
                        FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [BLPreferences] ReIndexDataBase8 : " + sError);

                    //Add mGST_ImpExpMappingDetails   
                    sQry = @"IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'mGST_ImpExpMappingDetails') 
                            BEGIN
                                DECLARE @SQLString NVARCHAR(MAX)
                                Set @SQLString = 'CREATE TABLE mGST_ImpExpMappingDetails(iId [int] NOT NULL,iMapid [int] NOT NULL,iFFieldId [int] NOT NULL,sFFieldName varchar(200) NOT NULL,
                                                    sFFieldCaption varchar(200) NOT NULL,iFLinkMasterId [int] NOT NULL,iFDatatype [int] NOT NUll,sExcelFieldCaption varchar(200) NULL,iHBSFM [int] NOT NUll,iDefault [int] NOT NUll,
                                                    bMandatory [int] NOT NUll,CONSTRAINT FK_mGST_ImpExpMappingDetails_iMapid FOREIGN KEY(iMapid) REFERENCES mGST_ImpExpMapping(iMapid))'
                                EXEC(@SQLString)
                            END";

                    // mGST_ImpExpMappingDetails has a foreign key on iMapid to mGST_ImpExpMapping,
                    // which is why the mapping table is created first.
                    iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);
                    if ((iResult <= 0) && !string.IsNullOrEmpty(sError))
                        FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [BLPreferences] ReIndexDataBase8 : " + sError);

                    //Add mGST_ImpExpSettings
                    sQry = @"IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'mGST_ImpExpSettings') 
                            BEGIN
                                DECLARE @SQLString NVARCHAR(MAX)
                                Set @SQLString = 'CREATE TABLE mGST_ImpExpSettings(iSId int NOT NULL IDENTITY(1,1) PRIMARY KEY,iGenerationType int not NULL,iSchedularType int not NULL,sSchedularTime varchar(10) NULL,sSchedularMinutes varchar(10) NULL,
                                                    iImportType int NOT NULL,sImportDelimiter varchar(10) NULL,iExportType int not NULL,sExportDelimiter varchar(10) NULL,sDataSource varchar(500) NULL,sDataBaseName varchar(500) NULL,
                                                    sUserName varchar(100) NULL,sPassword varchar(100) NULL)'
                                EXEC(@SQLString)
                            END";

                    // iSId is IDENTITY(1,1), so the server numbers settings rows 1, 2, 3 and so
                    // on, while the two mapping tables take their ids from the caller.
                    iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);
                    if ((iResult <= 0) && !string.IsNullOrEmpty(sError))
                        FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [BLPreferences] ReIndexDataBase8 : " + sError);
                }
                #endregion

                #region update sStatename to TAMILNADU
                // Rows spelled 'TAMIL NADU' are rewritten to 'TAMILNADU'; on later runs the UPDATE
                // matches no rows.
                sQry = @"IF EXISTS(select count(*) icount from cGST_Pincodes where sStatename='TAMIL NADU') 
                            BEGIN
                                DECLARE @SQLString NVARCHAR(MAX)
                                Set @SQLString = 'update cGST_Pincodes set sStatename=''TAMILNADU'' where sStatename = ''TAMIL NADU'''	                                             
                                EXEC(@SQLString)
                            END";
                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);
                #endregion
                #region Index for cGST_EInvoiceData_ year

                // A per-year index on cGST_EInvoiceData_<year> over (iVoucherType, sVoucherNo),
                // looked up by name before it is created, for example idx_cGST_eID_iVT_sVN_3 for
                // year 3.
                sQry = @"IF NOT EXISTS(SELECT name FROM sys.indexes WHERE name=";
                sQry += "" + "'idx_cGST_eID_iVT_sVN_" + iYearId.ToString() + "')";
                sQry += @" BEGIN
                                     DECLARE @SQLString NVARCHAR(MAX)";
                sQry += @" SET @SQLString = 'CREATE NONCLUSTERED INDEX  ";
                sQry += " idx_cGST_eID_iVT_sVN_" + iYearId.ToString();
                sQry += " ON cGST_EInvoiceData_" + iYearId.ToString();
                sQry += @" (iVoucherType,sVoucherNo)'";
                sQry += @" EXEC(@SQLString)
                                    END";
                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                #endregion

                #region Login External Functionality

                // HttpRuntime.AppDomainAppId is set when the code runs in an ASP.NET-hosted
                // application domain and is null otherwise. A web host therefore registers the
                // script entry, and a desktop host registers the DradeVel.UI.dll entry.
                if (HttpRuntime.AppDomainAppId != null)
                {
                    // A new entry goes after the current last one. If the largest iCallingOrder
                    // among rows with iLinkTypeId 0 is 4, the new row gets 5; if there are no such
                    // rows, ISNULL turns NULL+1 into 1.
                    sQry = @"IF NOT EXISTS(select * from cCore_ExternalModule where sFunctionName = 'LoginCall' and iModuleType=3 and iLinkTypeId=0) BEGIN DECLARE @iCallingOrder int SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=0" +
                        "INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType,iMenuId) VALUES(6, '', 3, 'NorvaRa/Scripts/Triggers/GSTLogin.js', '', 'LoginCall', @iCallingOrder, 0, 4, 0) END";
                    iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);
                }
                else
                {
                    // This is skipped if a GSTLogin entry for ClsDradeVel of module type 0 already
                    // exists, so it is added only once.
                    sQry = @"IF NOT EXISTS(select * from cCore_ExternalModule where sClassName='ClsDradeVel' and sFunctionName = 'GSTLogin' and iModuleType=0) BEGIN DECLARE @iCallingOrder int SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=0 INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType, iMenuId) VALUES(6, '', 0, 'DradeVel.UI.dll', 'ClsDradeVel', 'GSTLogin', @iCallingOrder, 0, 4, 0) END";
                    iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);
                }

                #endregion
                #endregion
            }
            catch (Exception ex)

            {

                // The exception is written to the BL log file, not the UI log used by many earlier
                // steps, and sError keeps the message for the caller to read.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " ReIndexDataBase8 : " + ex.Message);
                sError = ex.Message;
            }

        }
	}
}
