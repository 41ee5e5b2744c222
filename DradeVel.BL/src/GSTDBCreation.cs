/*
 * Prepares a company database for GST use by running SQL batches through an Enterprise Library
 * Database object. EnableGST first derives a year id from the company id. It then calls, in order,
 * table creation, column migrations, stored procedure creation, view creation and menu insertion,
 * and several object names carry that year id as a suffix. Most batches test the catalog
 * (INFORMATION_SCHEMA or sys.procedures) before creating anything, so repeat runs skip what
 * already exists. Each step catches and logs its own exceptions to one shared log file instead of
 * rethrowing, and the static bLyte_Version flag chooses which menu set is inserted.
 */
using System;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using Focus.Common.DataStructs;
using System.Windows.Controls;

using System.Web;
using System.Data.SqlClient;

namespace DradeVel.BL
{
    /// <summary>
    /// Instances carry no data from one step to the next: every step receives the Database and the
    /// year id as arguments. The public steps can therefore be called one by one, as long as their
    /// order follows EnableGST, because later steps alter, drop or read objects that earlier steps
    /// create. GSTMenusCreation is private and static and is reached only through EnableGST.
    /// </summary>
    public class GSTDBCreation
    {
        /// <summary>
        /// Static, so one value is shared by every instance in the process; a web request that sets
        /// it keeps its own value for the rest of that request, whatever other requests set
        /// meanwhile. EnableGST hands it to menu creation, where it helps choose which menu set is
        /// inserted.
        /// </summary>
        public static bool bLyte_Version
        {
            // Reads the per-request copy first. When there is no current request, or the request
            // never assigned the flag, the getter returns the static field instead, which holds
            // whatever value any caller last assigned, or false until then.
            get { return HttpContext.Current != null && HttpContext.Current.Items["bLyte_Version"] != null ? (bool)HttpContext.Current.Items["bLyte_Version"] : m_bLyte_Version; }
            // Writes both copies. An assignment made inside one request therefore also becomes the
            // fallback seen by code running outside requests and by requests that never assign the
            // flag themselves.
            set { m_bLyte_Version = value; if (HttpContext.Current != null) HttpContext.Current.Items["bLyte_Version"] = value; }
        }
        /// <summary>
        /// Starts false, so without any assignment GSTMenusCreation receives false and inserts the
        /// first of its two menu sets.
        /// </summary>
        private static bool m_bLyte_Version = false;
        BL_Registry objBLReg = new BL_Registry();

        #region Enabling GST
        /// <summary>
        /// Method is to Enable GST
        /// </summary>
        /// <param name="iCompId">iCompId: Compant Id</param>
        /// <param name="objDB">objDB: Datafactory object</param>
        /// <returns>Returns empty string if there are no errors</returns>
        public string EnableGST(int iCompId, Database objDB)
        {
            // The steps run in a fixed order. Tables must exist before ReIndexDataBase alters
            // them. ReIndexDataBase drops pGST_SavePreferences or pGST_Sections_<id> whenever it
            // adds a column those procedures write, so ProcedureCreation has to follow it in order
            // to recreate them. Each step catches and logs its own exceptions, so a failing step
            // neither stops the later ones nor shows up in this method's return value.
            try
            {
                // GetCompanyCode builds three characters: the base-36 digit of iCompId / 1296, the
                // base-36 digit of (iCompId % 1296) / 36, and a literal '0'. For iCompId 1300 that
                // is 1300 / 1296 = 1, giving '1', and 4 / 36 = 0, giving '0', so the code is
                // "100".
                string sCompCode = GetCompanyCode(iCompId);
                // Keeps the text from index 2 onward, which is the third character, the literal
                // '0'. With "100" this leaves "0", and the same holds for any non-zero id. For
                // iCompId 0 the code is empty, so Substring(2) throws ArgumentOutOfRangeException
                // and the catch below returns that message before any database work starts.
                sCompCode = sCompCode.Substring(2);
                // The parsed value becomes the suffix of every year-specific object name. A year
                // id of 0, for example, gives cGST_Sections_0, tGST_DataNA_0 and pGST_Sections_0.
                int iYearId = Convert.ToInt32(sCompCode);

                //Creating GST preferences and related tables.
                TableCreation(objDB, iYearId);
                //Re-indexing configuration with the previous version to support upgradation based on MAJOR and MINOR version changes.
                ReIndexDataBase(objDB, iYearId);
                //Procedure creation for GST, along with insert and update functionality.
                ProcedureCreation(objDB, iYearId);
                //Views creation for GST
                ViewsCreation(objDB, iYearId);
                //Menus creation for GST
                GSTMenusCreation(objDB, bLyte_Version);

                // Reached whenever the year id could be derived, because the steps above swallow
                // their own exceptions. An empty string therefore does not prove that every table,
                // procedure, view and menu was created; the log file is the only place such
                // failures appear.
                return "";
            }
            catch (Exception ex)
            {
                // Only failures that escape the steps land here, such as Substring on an empty
                // company code. The log line starts with the local time, then the class and method
                // name.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [GSTDBCreation] EnableGST : " + ex.Message);
                // Returning the raw exception message is the only way this method reports a
                // non-empty result to its caller.
                return ex.Message;
            }
        }

        /// <summary>
        /// Method is to get the company code
        /// </summary>
        /// <param name="iCompId">iCompId: Compant Id</param>
        /// <returns></returns>
        public static string GetCompanyCode(int iCompId)
        {
            string sCompCode;
            try
            {
                // A zero id takes the else branch and yields an empty code. Only the two higher
                // base-36 positions of the id are encoded; the remainder below 36 is dropped, so
                // ids 1 and 35 both give "000" and ids 36 and 71 both give "010". Quotients
                // outside 0 to 36 pass through IToC unchanged in position but become the NUL
                // character.
                if (iCompId != 0)
                    sCompCode = string.Format("{0}{1}0",
                        IToC((iCompId / 36) / 36),
                        IToC(iCompId % 1296 / 36));
                else
                    sCompCode = "";
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [GSTDBCreation] GetCompanyCode : " + ex.Message);
                return ex.Message;
            }
            // Returns the three-character code, or an empty string when the id is 0.
            return sCompCode;
        }

        /// <summary>
        /// Maps 0 to 9 onto '0' to '9' (48 + i) and 10 onward onto letters starting at 'A' (65 + i
        /// - 10), so 10 gives 'A' and 35 gives 'Z'. Any value outside 0 to 36, including negatives,
        /// becomes the NUL character (char 0). That character still fills one position in the
        /// formatted code, so the code stays three characters long.
        /// </summary>
        private static char IToC(int i)
        {
            if (i >= 0 && i <= 9)
                return (Char)(48 + i);
            else if (i >= 10 && i <= 36)
                return (Char)(65 + i - 10);
            else
                return (Char)0;
        }
        #endregion

        #region TableCreation
        /// <summary>
        /// Creates the GST tables that are missing. Each batch tests INFORMATION_SCHEMA.TABLES by
        /// name and runs its CREATE TABLE only when the table is absent, so an existing table is
        /// never changed here. A column added to one of these definitions reaches only new
        /// databases; existing ones need a matching step in ReIndexDataBase. Parents are created
        /// before children because of the foreign keys: cGST_Preferences before the four tables
        /// that reference its iCDId, cGST_ProvAsst before its products, cGST_Sections_&lt;id&gt;
        /// before its two detail tables, cGST_ReportLayout before cGST_ReportBody, and
        /// tGST_DataNA_&lt;id&gt; before its details.
        /// </summary>
        public void TableCreation(Database objDatabase, int iYearId)
        {
            string sErrormsg = string.Empty;
            // Every batch runs in its own ExecuteNonQuery call with no enclosing transaction, and
            // progress is signalled only by exceptions. When one batch throws, the tables created
            // before it remain and those after it wait for the next run. The exception is logged
            // below and not rethrown, so EnableGST moves on to ReIndexDataBase either way.
            try
            {
                string sQuery = string.Empty;

                // iCDId is the primary key and the parent key for the dependent tables. Several
                // bit flags are NOT NULL with DEFAULT(0), so an insert that leaves them out stores
                // 0; pGST_SavePreferences does this for bValidations, bGSTINValidate and
                // bShipMasterValidateGSTIN. Every other NOT NULL column without a default must be
                // supplied by each insert.
                sQuery = @"DECLARE @SQLString NVARCHAR(MAX) IF  NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'cGST_Preferences') 
                                                BEGIN 
                                        Set @SQLString = 'CREATE TABLE [dbo].[cGST_Preferences](
                                                    [iCDId] [int] NOT NULL,
                                                    [iCompanyId] [int] NOT NULL,
                                                    [sCompanyCode] [nvarchar](6) NOT NULL,
                                                    [sCompanyName][nvarchar](100) NULL,
				                                    [sLegalName][nvarchar](100) NULL,
                                                    [sAccountingYear] [nvarchar](10) NOT NULL,
                                                    [iYearId] [tinyint] NOT NULL,
													[iTag] [int] NOT NULL,
													[sGSTIN] [nvarchar](20) NULL,
                                                    [iGSTRegistrationDate] [bigint] NOT NULL,
													[sTIN] [nvarchar](11) NULL, 
													[iStateName] [int] NULL,
													[sStateCode] [nvarchar](6) NULL,
                                                    [fAggregateTurnOverLFY] [Float] NOT NULL, 
                                                    [fAggregateTurnOverAprJun] [Float] NOT NULL, 
                                                    [sCompDtlsPAN] [nvarchar](10) NULL, 
                                                    [iTypeofTaxpayers] [int] NULL, 
                                                    [iShippingDetails] [int] NOT NULL, 
                                                    [iShipAddIsASeperateMaster] [int] NOT NULL, 
													[bTypeofSignature] [bit] NOT NULL, 
													[sPAN] [nvarchar](10) NULL, 
													[iAadharNo] [bigint] NULL,
                                                    [iProductVersion] [int] NOT NULL, 
                                                    [bITConCapitalGoods] [bit] NOT NULL,
                                                    [bEcom_etin] [bit] NOT NULL,
                                                    [iEComOperatorAsASeparateMaster] [int] NULL,                    
                                                    [bB2CData] [bit] NOT NULL,
                                                    [sEtinAsExtraField] [nvarchar](50) NULL,
													[sNameoftheBank] [nvarchar](50) NULL,
													[sBranch] [nvarchar](50) NULL,
													[iAccountNo] [nvarchar](50) NULL,
													[bTaxRatesPopup] [bit] NOT NULL, 
                                                    [iCreatedDate] [bigint] NOT NULL,
                                                    [iModifiedDate] [bigint] NOT NULL,
													[sAutoUpdateTime] [nvarchar](10) NULL,
                                                    [sPatchVersion] [nvarchar](50) NOT NULL,
                                                    [bRCMcalculate] [bit] NOT NULL,
                                                    [bSelfInvoicesPosted] [bit] NOT NULL DEFAULT(0),
                                                    [bRCMMonthlycalculate] [bit] NOT NULL,
                                                    [bMonthlySelfInvoicesPosted] [bit] NOT NULL DEFAULT(0),
                                                    [iRCMMonthlyAppDate] [bigint] NOT NULL,                                                    
                                                    [sPIN] VARCHAR(6) NOT NULL,                                                    
													[bReportUOM] [bit] NOT NULL,
                                                    [bInvNoValidate] [bit] NOT NULL,
													[bValidations] [bit] NOT NULL DEFAULT(0),
                                                    [bISD] [bit] NOT NULL,
													sISDNo [nvarchar](20) NULL,
                                                    [bGSTINValidate] [bit] NOT NULL DEFAULT(0),
                                                    [bShipMasterValidateGSTIN] [bit] NOT NULL DEFAULT(0),
                                                    CONSTRAINT PK_cGST_Preferences_iCDId PRIMARY KEY(iCDId))' 
                                            EXEC(@SQLString)
                                            END";

                int iResult = objDatabase.ExecuteNonQuery(CommandType.Text, sQuery);

                // The foreign key on iCDId needs cGST_Preferences to exist already, which the
                // previous batch ensures. The same applies to the later batches that reference
                // cGST_Preferences.
                sQuery = @"DECLARE @SQLString NVARCHAR(MAX) IF  NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'cGST_ITConCapitalGoods') BEGIN
                                Set @SQLString = 'CREATE TABLE cGST_ITConCapitalGoods(
                                                  [iITCId] [int] NOT NULL ,[iCDId] [int] NOT NULL, [Wefdt] bigInt NOT NULL,
                                                  [fPerofTax] Decimal(18,2) NOT NULL,
                                                  CONSTRAINT PK_cGST_ITConCapitalGoods_iITCId PRIMARY KEY(iITCId), 
                                                  CONSTRAINT FK_cGST_ITConCapitalGoods_iCDId FOREIGN KEY(iCDId)
                                                 REFERENCES cGST_Preferences(iCDId)
                                                 )' EXEC(@SQLString)
                                                END";

                iResult = objDatabase.ExecuteNonQuery(CommandType.Text, sQuery);


                // Each row belongs to one cGST_Preferences row through iCDId, and its dates are
                // stored as bigint values. cGST_ProvAsstProducts, created next, references this
                // table's iPAId.
                sQuery = @"DECLARE @SQLString NVARCHAR(MAX) IF  NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'cGST_ProvAsst') BEGIN Set @SQLString = 
                                                'CREATE TABLE [dbo].[cGST_ProvAsst](
                                                [iPAId] [int] NOT NULL,
                                                [iCDId] [int] NOT NULL,
                                                [bProvAsst] [bit] NOT NULL,
                                                [sOrderNo][nvarchar](50) NOT NULL,                                        
                                                iOrderDate[bigint] NOT NULL,
                                                iProvAsstWef[bigint] NOT NULL,
                                                iProvAsstWet[bigint] NOT NULL,
                                                [bExtendProvAsst] [bit] NOT NULL,
                                                iExtProvAsstWef[bigint] NOT NULL,
                                                iExtProvAsstWet[bigint] NOT NULL,
                                                CONSTRAINT PK_cGST_ProvisionalAssessment_iPAId PRIMARY KEY(iPAId),
                                                CONSTRAINT FK_cGST_ProvisionalAssessment_iCDId FOREIGN KEY(iCDId)
                                                REFERENCES cGST_Preferences(iCDId)
                                                )' EXEC(@SQLString)END";

                iResult = objDatabase.ExecuteNonQuery(CommandType.Text, sQuery);


                // Must stay after the cGST_ProvAsst batch because of the foreign key on iPAId. No
                // cascade is declared, so a provisional assessment row cannot be deleted while
                // product rows still point at it.
                sQuery = @"DECLARE @SQLString NVARCHAR(MAX) IF  NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'cGST_ProvAsstProducts') BEGIN Set @SQLString = 
                                                'CREATE TABLE [dbo].[cGST_ProvAsstProducts](
                                                [iPId] [int] NOT NULL,
                                                [iMasterId] [int] NOT NULL,
                                                [iPAId] [int] NOT NULL,
                                                CONSTRAINT PK_cGST_ProvAsstProcducts_iPId PRIMARY KEY(iPId),
                                                CONSTRAINT FK_cGST_ProvAsst_iPAId FOREIGN KEY(iPAId)
                                                REFERENCES cGST_ProvAsst(iPAId)
                                                )' EXEC(@SQLString)END";

                iResult = objDatabase.ExecuteNonQuery(CommandType.Text, sQuery);

                // Every column is NOT NULL, so each insert must supply all the contact and address
                // values, even if only as empty strings.
                sQuery = @"DECLARE @SQLString NVARCHAR(MAX) IF  NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'cGST_Integration') BEGIN Set @SQLString = 
                                                'CREATE TABLE [dbo].[cGST_Integration](
                                                [iId] [int] NOT NULL,
                                                [iCDId] [int] NOT NULL,
                                                [sUserName][nvarchar](20) NOT NULL,
                                                [sContactPerson][nvarchar](100) NOT NULL,
                                                [sMobileNo][nvarchar](20) NOT NULL,
                                                [sPhoneNo][nvarchar](20) NOT NULL,
												[sAddress][nvarchar](200) NOT NULL,
												[sPIN][nvarchar](6) NOT NULL,
                                                [sEmail][nvarchar](50) NOT NULL,
                                                [sAddress1][nvarchar](200) NOT NULL,
                                                [iCity] [int] NOT NULL,
                                                CONSTRAINT PK_cGST_Integration_iId PRIMARY KEY(iId),
                                                CONSTRAINT FK_cGST_Integration_iCDId FOREIGN KEY(iCDId)
                                                 REFERENCES cGST_Preferences(iCDId)
                                                 )' EXEC(@SQLString)END";
                iResult = objDatabase.ExecuteNonQuery(CommandType.Text, sQuery);

                // Has no key or constraint, so duplicate pincode rows are accepted.
                sQuery = @"DECLARE @SQLString NVARCHAR(MAX) IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'cGST_Pincodes') BEGIN Set @SQLString = 'CREATE TABLE [dbo].[cGST_Pincodes](iPincode int,sStatename VARCHAR(100))' EXEC(@SQLString)END";
                iResult = objDatabase.ExecuteNonQuery(CommandType.Text, sQuery);

                // iId is an IDENTITY column, so inserts supply only dLatestVersion and SQL Server
                // numbers the rows from 1 in steps of 1.
                sQuery = @"DECLARE @SQLString NVARCHAR(MAX) IF  NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'cGST_VersionInfo') BEGIN Set @SQLString = 'CREATE TABLE cGST_VersionInfo (iId int IDENTITY (1, 1) NOT NULL,dLatestVersion bigint)'EXEC(@SQLString)END";
                iResult = objDatabase.ExecuteNonQuery(CommandType.Text, sQuery);

                // iEWId has only a foreign key to cGST_Preferences.iCDId and no primary key, so
                // several rows may point at the same preferences row.
                sQuery = @"DECLARE @SQLString NVARCHAR(MAX) IF  NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'cGST_EWaybill') BEGIN Set @SQLString = 
                                                'CREATE TABLE [dbo].[cGST_EWaybill](
                                                [iEWId] [int] NOT NULL,
                                                [bShowcontent][bit] NOT NULL,
                                                [iSendMsgType][int] NOT NULL,
                                                [sMobileNo][nvarchar](20),
                                                [bVoucherTrigger][bit] NOT NULL,
                                                [iExpImpPointPIN] [int] NOT NULL,
                                                CONSTRAINT FK_cGST_EWaybill_iEWId FOREIGN KEY(iEWId)
                                                 REFERENCES cGST_Preferences(iCDId)
                                                 )' EXEC(@SQLString)END";
                iResult = objDatabase.ExecuteNonQuery(CommandType.Text, sQuery);

                // No key or constraint ties iTagMasterId to other rows, and nothing here limits
                // the table to one row per tag.
                sQuery = @"DECLARE @SQLString NVARCHAR(MAX) IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'cGST_EWBCredentials') BEGIN Set @SQLString = 'CREATE TABLE [dbo].[cGST_EWBCredentials](
                                                [iTagMasterId] [int] NOT NULL,
                                                [sEWBUserName][nvarchar](200) NOT NULL,
                                                [sEWBPassword][nvarchar](200) NOT NULL)' EXEC(@SQLString)END";

                iResult = objDatabase.ExecuteNonQuery(CommandType.Text, sQuery);
                
                // The year id is joined into both the table and constraint names; for 5 this gives
                // cGST_Sections_5 with PK_cGST_Sections_5_iSId. SQL Server requires constraint
                // names to be unique within a schema, so without the suffix the table for a second
                // year id would fail to create. bValidateGSTIN has DEFAULT(0) and is the one
                // column pGST_Sections_<id> never writes.
                sQuery = @"DECLARE @SQLString NVARCHAR(MAX) IF  NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'cGST_Sections_" + iYearId.ToString() + "') BEGIN Set @SQLString = 'CREATE TABLE cGST_Sections_" + iYearId.ToString() + @"(iSId[int] NOT NULL, sRetrunName[varchar](50) NOT NULL, 
                                                sSectionName [varchar](100) NOT NULL,iNatureOfDocument [int] NOT NULL, iVoucherType [int] NOT NULL,bBTypeselection [bit] NOT NULL 
                                                ,[bCreateExtrafieldsIndiffTab] [bit] NOT NULL,[bEWaybill] [bit] NOT NULL,[bValidateGSTIN] bit NOT NULL DEFAULT(0),
                                                CONSTRAINT PK_cGST_Sections_" + iYearId.ToString() + @"_iSId PRIMARY KEY(iSId))'EXEC(@SQLString)END";

                iResult = objDatabase.ExecuteNonQuery(CommandType.Text, sQuery);

                // References cGST_Sections_<id> with the same suffix, so this batch must follow
                // the sections batch and both must use one year id. iHBSFM and bCustField are NOT
                // NULL with no default, so every insert has to pass them.
                sQuery = @"DECLARE @SQLString NVARCHAR(MAX) IF  NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'cGST_Sectiondetails_" + iYearId.ToString() + "') BEGIN Set @SQLString = 'CREATE TABLE cGST_Sectiondetails_" + iYearId.ToString() + @"(iSDId[int] NOT NULL, iSId[int] NOT NULL, 
                                                sParameterName[varchar](50) NOT NULL, sFocusFieldName[varchar](100), sColumn[nvarchar](60) NOT NULL, sTableName[nvarchar](60), sTablePkey[nvarchar](60), 
                                                sJoinTableName[nvarchar](60), sJoinPKey[nvarchar](60), iHBSFM [int] NOT NULL, [bCustField] [bit] NOT NULL,CONSTRAINT PK_cGST_Sectiondetails_" + iYearId.ToString() + "_iSDId PRIMARY KEY(iSDId), CONSTRAINT FK_cGST_Sectiondetails_" + iYearId.ToString() + "_iSId FOREIGN KEY(iSId) REFERENCES cGST_Sections_" + iYearId.ToString() + "(iSId))'EXEC(@SQLString)END";

                iResult = objDatabase.ExecuteNonQuery(CommandType.Text, sQuery);

                // Unlike its sibling tables it has no primary key, and every column accepts NULL.
                // Only the foreign key from iSId to the same year's sections table is enforced.
                sQuery = @"DECLARE @SQLString NVARCHAR(MAX) IF  NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'cGST_SectionAccountdetails_" + iYearId.ToString() + "') BEGIN Set @SQLString = 'Create table cGST_SectionAccountdetails_" + iYearId.ToString() + @" (iSAId int,iSId int,sParameterName varchar(50),iDrAccount int,iCrAccount int, CONSTRAINT FK_cGST_SectionAccountdetails_" + iYearId.ToString() + "_iSId FOREIGN KEY(iSId) REFERENCES cGST_Sections_" + iYearId.ToString() + "(iSId))'EXEC(@SQLString)END";

                iResult = objDatabase.ExecuteNonQuery(CommandType.Text, sQuery);

                // Has no year suffix, so one layout table serves every year id. cGST_ReportBody,
                // created next, references its iReportId.
                sQuery = @"DECLARE @SQLString NVARCHAR(MAX) IF  NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'cGST_ReportLayout') BEGIN Set @SQLString = 'CREATE TABLE cGST_ReportLayout(iReportId [int] NOT NULL,
                                                sLayoutName [nvarchar](60) NOT NULL,sReportName [nvarchar](60) NOT NULL,iLayoutType [int] NOT NULL,
                                                CONSTRAINT PK_cGST_ReportLayout_iReportId PRIMARY KEY(iReportId))'EXEC(@SQLString)END";

                iResult = objDatabase.ExecuteNonQuery(CommandType.Text, sQuery);

                // Each body row must point at an existing layout through iReportId, which is why
                // cGST_ReportLayout is created first.
                sQuery = @"DECLARE @SQLString NVARCHAR(MAX) IF  NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'cGST_ReportBody') BEGIN Set @SQLString = 
                                        'CREATE TABLE cGST_ReportBody(iRBId [int] NOT NULL, iReportId [int] NOT NULL,bCustField [bit] NOT NULL,sCaption[nvarchar](60) NOT NULL,
                                        sColumn[nvarchar](60) NOT NULL, sTableName[nvarchar](60), sTablePkey[nvarchar](60),
                                        sJoinTableName[nvarchar](60), sJoinPKey[nvarchar](60),iHBSFM [int] NOT NULL, 
                                        CONSTRAINT PK_cGST_ReportBody_iRBId PRIMARY KEY(iRBId),
                                        CONSTRAINT FK_cGST_ReportBody_iReportId FOREIGN KEY(iReportId) REFERENCES cGST_ReportLayout(iReportId))'
                                        EXEC(@SQLString)END";

                iResult = objDatabase.ExecuteNonQuery(CommandType.Text, sQuery);

                // =====================================tGST_DataNA_<id>===============

                sQuery = @"DECLARE @SQLString NVARCHAR(MAX) IF  NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'tGST_DataNA_" + iYearId.ToString() + @" ') BEGIN 
                         Declare @ID int set @ID = " + iYearId.ToString();

                // Here the id is also held in the server-side variable @ID and cast to varchar(3)
                // when the CREATE text is assembled. For year id 5 the batch creates tGST_DataNA_5
                // with key PK_tGST_DataNAtGST_DataNA_5_iDNAId. The existence test above uses the
                // C# suffix instead, and both spell the same name for ids of up to three digits.
                sQuery += @"Set @SQLString = 'CREATE TABLE tGST_DataNA_'+ cast(@ID as varchar(3)) + '(iDNAId [INT] NOT NULL,iMonth [INT] NOT NULL,iUserId [INT], iCreatedDate [INT] NOT NULL,
                                                  iCreatedTime [INT] NOT NULL,CONSTRAINT PK_tGST_DataNAtGST_DataNA_'+ cast(@ID as varchar(3)) + '_iDNAId PRIMARY KEY(iDNAId))' EXEC(@SQLString)END";

                iResult = objDatabase.ExecuteNonQuery(CommandType.Text, sQuery);

                // =====================================tGST_DataNADetails_<id>===============

                sQuery = @"DECLARE @SQLString NVARCHAR(MAX) IF  NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'tGST_DataNADetails_" + iYearId.ToString() + @"') BEGIN 
                          Declare @ID int set @ID = " + iYearId.ToString();

                // Amounts are Decimal(18,2), so the float values that pGST_DataNADetails passes
                // are stored with two decimals. iVoucherPost is the only column with a default
                // (0), and that procedure's insert leaves it out. The foreign key on iDNAId ties
                // each line to a tGST_DataNA_<id> header of the same year id.
                sQuery += @"Set @SQLString = 'CREATE TABLE tGST_DataNADetails_'+ cast(@ID as varchar(3)) + '(iBodyId [INT] NOT NULL, iDNAId [INT] NOT NULL, 
                                                    sBillNo [VARCHAR](20) NOT NULL, iBillDate [INT] NOT NULL,iVendor [INT] NOT NULL,sGSTIN [VARCHAR](20) NOT NULL, sBusinessType [VARCHAR](20) NOT NULL,
                                                    iProduct [INT] NOT NULL,sHSNSAC [VARCHAR](20) NOT NULL,fINVValue Decimal(18,2) NOT NULL,
                                                    fTaxableValue Decimal(18,2) NOT NULL,fCGST Decimal(18,2) NOT NULL,fSGST Decimal(18,2) NOT NULL,
                                                    fIGST Decimal(18,2) NOT NULL,fCess Decimal(18,2) NOT NULL,iVoucherPost [INT] Default (0),sFillingstatus [VARCHAR](60) NOT NULL,
                                                    CONSTRAINT PK_tGST_DataNADetails_'+ cast(@ID as varchar(3)) + '_iBodyId PRIMARY KEY(iBodyId), CONSTRAINT FK_tGST_DataNADetails_'+ cast(@ID as varchar(3)) + '_iDNAId FOREIGN KEY(iDNAId) REFERENCES tGST_DataNA_'+ cast(@ID as varchar(3)) + '(iDNAId))' EXEC(@SQLString)END";
                iResult = objDatabase.ExecuteNonQuery(CommandType.Text, sQuery);


                // iUId is the primary key, which the loop below relies on when it checks each id
                // before inserting it.
                sQuery = @"DECLARE @SQLString NVARCHAR(MAX) IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'mGST_FUnits') 
                            BEGIN 
                            Set @SQLString = 'CREATE TABLE mGST_FUnits(iUId int,sName varchar(10),sDescription varchar(60),CONSTRAINT PK_mGST_FUnits_iUId PRIMARY KEY(iUId))' 
                            EXEC(@SQLString)END";
                iResult = objDatabase.ExecuteNonQuery(CommandType.Text, sQuery);

                sErrormsg = string.Empty;
                // Each entry has the form id/short name/description. The ids run from 1 to 44 and
                // become the iUId keys. Every short name fits sName varchar(10), and every
                // description fits sDescription varchar(60).
                string[] sUnitslistdetails = { "1/BAG/BAGS", "2/BAL/BALE", "3/BDL/BUNDLES", "4/BKL/BUCKLES", "5/BOU/BILLION OF UNITS", "6/BOX/BOX", "7/BTL/BOTTLES", "8/BUN/BUNCHES", "9/CAN/CANS", "10/CBM/CUBIC METERS", "11/CCM/CUBIC CENTIMETERS", "12/CMS/CENTIMETERS", "13/CTN/CARTONS", "14/DOZ/DOZENS", "15/DRM/DRUMS", "16/GGK/GREAT GROSS", "17/GMS/GRAMMES", "18/GRS/GROSS", "19/GYD/GROSS YARDS", "20/KGS/KILOGRAMS", "21/KLR/KILOLITRE", "22/KME/KILOMETRE", "23/MLT/MILILITRE", "24/MTR/METERS", "25/MTS/METRIC TON", "26/NOS/NUMBERS", "27/PAC/PACKS", "28/PCS/PIECES", "29/PRS/PAIRS", "30/QTL/QUINTAL", "31/ROL/ROLLS", "32/SET/SETS", "33/SQF/SQUARE FEET", "34/SQM/SQUARE METERS", "35/SQY/SQUARE YARDS", "36/TBS/TABLETS", "37/TGM/TEN GROSS", "38/THD/THOUSANDS", "39/TON/TONNES", "40/TUB/TUBES", "41/UGS/US GALLONS", "42/UNT/UNITS", "43/YDS/YARDS", "44/OTH/OTHERS" };

                // Each insert first checks its iUId, the primary key, so ids already in
                // mGST_FUnits are skipped. A failing insert ends the
                // method through the catch, and the tables created after this loop are then not
                // reached on that call.
                for (int iIndx = 0; iIndx < sUnitslistdetails.Length; iIndx++)
                {
                    // Splitting on '/' gives three parts; for example, "10/CBM/CUBIC METERS"
                    // becomes "10", "CBM" and "CUBIC METERS". Spaces stay inside the description
                    // because only '/' separates the parts. An entry with fewer than three parts
                    // would throw IndexOutOfRangeException, and any parts after the third are
                    // ignored.
                    string[] value = sUnitslistdetails[iIndx].Split('/');
                    string sUnit_Id = value[0];
                    string sUnit_name = value[1];
                    string sUnit_description = value[2];
                    // The id goes into the SQL unquoted as an int literal, while the name and
                    // description are wrapped in single quotes. The example entry produces IF NOT
                    // EXISTS(SELECT 1 FROM mGST_FUnits WHERE iUId = 10) INSERT INTO
                    // mGST_FUnits(iUId,sName,sDescription) VALUES (10,'CBM','CUBIC METERS').
                    sQuery = "IF NOT EXISTS(SELECT 1 FROM mGST_FUnits WHERE iUId = " + sUnit_Id + ") INSERT INTO mGST_FUnits(iUId,sName,sDescription) VALUES (" + sUnit_Id + ",'" + sUnit_name + "','" + sUnit_description + "')";
                    iResult = objDatabase.ExecuteNonQuery(CommandType.Text, sQuery);
                }


                // Has no year suffix. sError is varchar(max) NOT NULL, so every insert must pass
                // at least an empty string.
                sQuery = @"DECLARE @SQLString NVARCHAR(MAX) IF  NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'cGST_JsonGenerationTracking') BEGIN 
                        Set @SQLString = 'CREATE TABLE [dbo].[cGST_JsonGenerationTracking](
                                          [iJGTId] [INT] NOT NULL,[sRetPeriod] [varchar](20) NOT NULL,[sGSTIN] [varchar](20) NOT NULL,
                                          [iCompany] int NOT NULL,[sCompanyName] [varchar](200),[iFormtype] [INT] NOT NULL,[sIPAddress] [varchar](100) NOT NULL,
                                          [bUpdated] bit, [bOffline] bit,iCDIDNo [bigint] NOT NULL,sProduct [varchar](50) NOT NULL,[iCreatedDateTime] [bigint] NOT NULL,iStatus [INT] NULL,[iNoofInvoices] [int] NOT NULL,[sError] varchar(max) NOT NULL,CONSTRAINT PK_cGST_JsonGenerationTracking_iJGTId PRIMARY KEY(iJGTId))' EXEC(@SQLString)END";
                iResult = objDatabase.ExecuteNonQuery(CommandType.Text, sQuery);

                // Built the same way as tGST_DataNA_<id>: the server-side @ID supplies the suffix
                // for both the table and its key PK_cGST_GSPSessionInfo_<id>_id, matching the name
                // tested in IF NOT EXISTS. Only the creation, expiry and last-access columns
                // accept NULL.
                sQuery = @"DECLARE @SQLString NVARCHAR(MAX) IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'cGST_GSPSessionInfo_" + iYearId.ToString() + @"') BEGIN 
                         Declare @ID int set @ID = " + iYearId.ToString() + @"
                Set @SQLString = 'CREATE TABLE cGST_GSPSessionInfo_'+ cast(@ID as varchar(3)) + '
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
                iResult = objDatabase.ExecuteNonQuery(CommandType.Text, sQuery);

                // Follows the same pattern: one table per year id, keyed on Pid. sStatus is the
                // only column that accepts NULL.
                sQuery = @"DECLARE @SQLString NVARCHAR(MAX) IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'tGST_PayloadAPIDetails_" + iYearId.ToString() + @"') BEGIN 
                         Declare @ID int set @ID = " + iYearId.ToString() + @"
                Set @SQLString = 'CREATE TABLE tGST_PayloadAPIDetails_'+ cast(@ID as varchar(3)) + '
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
                iResult = objDatabase.ExecuteNonQuery(CommandType.Text, sQuery);

                // Written only when every batch above, including all the unit inserts, finished
                // without an exception.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [GSTDBCreation] : Tables are successfully created.");
            }
            catch (Exception ex)
            {
                // Logs the failure without rethrowing it, so the caller sees the same outcome as
                // on success. The log line is the only record of the failure.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " TableCreation : " + ex.Message);
                sErrormsg = ex.Message;
            }
        }
        #endregion

        #region ProcedureCreation
        public string ProcedureCreation(Database objDatabase, int iYearId)
        {
            string sErrormsg = string.Empty;
            // No transaction spans the batches. An exception stops the remaining procedures for
            // this call and goes to the catch below, while procedures already created stay.
            try
            {
                string sQuery = string.Empty;

                #region GST preferences

                // The text passes through two levels of quoting: inside the outer T-SQL literal,
                // each doubled quote becomes one quote in the stored procedure. The C# fragment
                // ''" + "insert" + @"'' therefore ends up as IF(@sOperation = 'insert') in the
                // created procedure. Only 'insert' and 'update' do anything; any other @sOperation
                // leaves the table untouched and returns without an error.
                sQuery = @"IF NOT EXISTS(SELECT 1 FROM sys.procedures WHERE object_id = OBJECT_ID(N'dbo.pGST_SavePreferences'))
                BEGIN
                    Declare @nSqlString nvarchar(max)
                    Set @nSqlString = 'CREATE PROCEDURE [dbo].[pGST_SavePreferences]
                    (
                    @sOperation             nvarchar(100),                    
                    @iCDId                  int,
                    @iCompanyId             int,
                    @sCompanyCode           nvarchar(6),
                    @sCompanyName           nvarchar(100),
                    @sAccountingYear        nvarchar(10),
                    @iYearId                tinyint,	
					@iTag           		int,						
					@sGSTIN					nvarchar(20), 
                    @iGSTRegistrationDate   bigint,
					@sTIN                   nvarchar(11),
					@iStateName				int,
					@sStateCode				nvarchar(6),					
					@fAggregateTurnOverLFY	float, 
                    @fAggregateTurnOverAprJun float, 
                    @sCompDtlsPAN           nvarchar(20), 
                    @iTypeofTaxpayers       int,
                    @iShippingDetails		int,  
					@iShipAddIsASeperateMaster		int,
					@bTypeofSignature		int,
					@sPAN					nvarchar(20), 
					@iAadharNo				bigint,                    
                    @iProductVersion        int,
                    @bITConCapitalGoods     int,
                    @bEcom_etin             int,
                    @iEComOperatorAsASeparateMaster        int,
                    @bB2CData               int,
                    @sEtinAsExtraField      nvarchar(20),
                    @sNameoftheBank         nvarchar(50),
                    @sBranch                nvarchar(50),
                    @iAccountNo             nvarchar(50),
                    @bTaxRatesPopup		    int,
                    @iCreatedDate           bigint,
                    @iModifiedDate          bigint,
                    @sPatchVersion          nvarchar(50),
                    @sAutoUpdateTime        nvarchar(10),
                    @bRCMcalculate		    int,
                    @bSelfInvoicesPosted	int,
                    @bRCMMonthlycalculate   int,
                    @bMonthlySelfInvoicesPosted int,
                    @iRCMMonthlyAppDate     bigint,
                    @sPIN                   nvarchar(10),
                    @bReportUOM 		    int,
                    @bInvNoValidate         int,
                    @bISD                   int,
                    @sISDNo                 nvarchar(20),
                    @iErrorNo               INT = 0 OUTPUT,
                    @sErrorMsg              VARCHAR(500) OUTPUT
                    )
                    AS
                    BEGIN
                        BEGIN TRY
                            BEGIN
                                IF(@sOperation = ''" + "insert" + @"'')
                                BEGIN
                                    INSERT INTO cGST_Preferences
                                     (iCDId, iCompanyId, sCompanyCode, sCompanyName, sAccountingYear, iYearId, iTag, sGSTIN, iGSTRegistrationDate, sTIN, 
                                      iStateName, sStateCode, sCompDtlsPAN, iTypeofTaxpayers, iShippingDetails,iShipAddIsASeperateMaster, 
                                      bTypeofSignature, sPAN, iAadharNo,iProductVersion, bITConCapitalGoods,bEcom_etin,iEComOperatorAsASeparateMaster,bB2CData, 
                                      sEtinAsExtraField,sNameoftheBank,sBranch,iAccountNo,bTaxRatesPopup,iCreatedDate, iModifiedDate, sPatchVersion,sAutoUpdateTime, fAggregateTurnOverLFY, fAggregateTurnOverAprJun,bRCMcalculate,bSelfInvoicesPosted,bRCMMonthlycalculate,bMonthlySelfInvoicesPosted,iRCMMonthlyAppDate,sPIN,bReportUOM,bInvNoValidate,bISD,sISDNo)
                                    VALUES
                                      (@iCDId, @iCompanyId, @sCompanyCode, @sCompanyName, @sAccountingYear, @iYearId , @iTag, @sGSTIN, @iGSTRegistrationDate, @sTIN, 
                                       @iStateName, @sStateCode, @sCompDtlsPAN, @iTypeofTaxpayers,@iShippingDetails,@iShipAddIsASeperateMaster , 
                                       @bTypeofSignature, @sPAN, @iAadharNo, @iProductVersion, @bITConCapitalGoods,@bEcom_etin,@iEComOperatorAsASeparateMaster,@bB2CData,
                                       @sEtinAsExtraField,@sNameoftheBank,@sBranch,@iAccountNo,@bTaxRatesPopup,@iCreatedDate, @iModifiedDate, @sPatchVersion,@sAutoUpdateTime, @fAggregateTurnOverLFY, @fAggregateTurnOverAprJun,@bRCMcalculate,@bSelfInvoicesPosted,@bRCMMonthlycalculate,@bMonthlySelfInvoicesPosted,@iRCMMonthlyAppDate,@sPIN,@bReportUOM,@bInvNoValidate,@bISD,@sISDNo)
                                    IF @@ERROR = 0
                                    BEGIN
                                        SET @iCDId =@@IDENTITY
                                    END
                                END
                                ELSE IF(@sOperation = ''" + "update" + @"'')
                                BEGIN
                                    UPDATE cGST_Preferences
                                    SET
                                sCompanyCode = @sCompanyCode, sCompanyName = @sCompanyName, sAccountingYear = @sAccountingYear, iYearId = @iYearId, iTag=@iTag,
										sGSTIN = @sGSTIN, iGSTRegistrationDate = @iGSTRegistrationDate, sTIN = @sTIN, iStateName=@iStateName, sStateCode=@sStateCode , fAggregateTurnOverLFY = @fAggregateTurnOverLFY,fAggregateTurnOverAprJun = @fAggregateTurnOverAprJun,
                                sCompDtlsPAN=@sCompDtlsPAN, iTypeofTaxpayers=@iTypeofTaxpayers,iShippingDetails= @iShippingDetails, iShipAddIsASeperateMaster = @iShipAddIsASeperateMaster , 
                                bTypeofSignature = @bTypeofSignature, sPAN = @sPAN, iAadharNo = @iAadharNo, iProductVersion = @iProductVersion, 
                                bITConCapitalGoods=@bITConCapitalGoods,bEcom_etin=@bEcom_etin,iEComOperatorAsASeparateMaster=@iEComOperatorAsASeparateMaster,bB2CData=@bB2CData,
                                sEtinAsExtraField=@sEtinAsExtraField,sNameoftheBank=@sNameoftheBank,sBranch=@sBranch,iAccountNo=@iAccountNo,bTaxRatesPopup=@bTaxRatesPopup,
                                iModifiedDate = @iModifiedDate,sPatchVersion=@sPatchVersion,sAutoUpdateTime=@sAutoUpdateTime,bRCMcalculate=@bRCMcalculate,bSelfInvoicesPosted=@bSelfInvoicesPosted,bRCMMonthlycalculate=@bRCMMonthlycalculate,bMonthlySelfInvoicesPosted=@bMonthlySelfInvoicesPosted,iRCMMonthlyAppDate=@iRCMMonthlyAppDate,sPIN=@sPIN,bReportUOM=@bReportUOM,bInvNoValidate=@bInvNoValidate,bISD=@bISD,sISDNo=@sISDNo where iCompanyId = @iCompanyId and iCDId = @iCDId
                                END
                            END
                        END TRY
                        BEGIN CATCH
                            SET NOCOUNT OFF
                            SET @sErrorMsg = ISNULL(@sErrorMsg, '''+ '' +''') + '''+ 'pGST_SavePreferences' +'''
                            SET @sErrorMsg = @sErrorMsg + '''+ '[ErrorNo: ' +''' + CAST(ERROR_NUMBER() as varchar(10)) + '''+'] Error Message: '+''' + ERROR_MESSAGE()
                            SET @iErrorNo = ERROR_NUMBER()
                        END CATCH
                    END'
                    Print @nSqlString
                    EXEC sp_executesql @nSqlString
                END";
                // The insert lists every column it receives but leaves bValidations,
                // bGSTINValidate and bShipMasterValidateGSTIN to their DEFAULT(0). The update
                // matches on both iCompanyId and iCDId and never changes iCreatedDate. In the
                // CATCH block the quoting resolves to ISNULL(@sErrorMsg, '') +
                // 'pGST_SavePreferences' followed by '[ErrorNo: n] Error Message: ' and
                // ERROR_MESSAGE(), and the number goes to @iErrorNo. Nothing is rethrown, so
                // callers learn of a failure only by reading these output parameters.
                int iResult = objDatabase.ExecuteNonQuery(CommandType.Text, sQuery);
                #endregion

                #region cGST Sections
                // The year id is declared as @iYearId in the outer batch and joined into both the
                // OBJECT_ID test and the procedure text. For 5 the batch checks for and creates
                // pGST_Sections_5, whose statements target cGST_Sections_5. Because the suffix is
                // fixed into the text at creation, each year id gets its own procedure.
                sQuery = @"Declare @iYearId int set @iYearId = "+iYearId.ToString()+@" IF NOT EXISTS(SELECT 1 FROM sys.procedures WHERE object_id = OBJECT_ID(N'dbo.pGST_Sections_'+cast(@iYearId as varchar(3))+''))
                BEGIN
                    Declare @nSqlString nvarchar(max)
                    Set @nSqlString = 'CREATE PROCEDURE [dbo].[pGST_Sections_'+cast(@iYearId as varchar(3))+']
                    (
                    @sOperation             nvarchar(100),                    
                    @iSId					int,
                    @sRetrunName            nvarchar(50),
                    @sSectionName           nvarchar(100),
                    @iNatureOfDocument      int,
                    @iVoucherType           int,
                    @bBTypeselection        bit,
                    @bCreateExtrafieldsIndiffTab bit,
                    @bEWaybill bit,
                    @iErrorNo               INT = 0 OUTPUT,
                    @sErrorMsg              VARCHAR(500) OUTPUT
                    )
                    AS
                    BEGIN
                        BEGIN TRY
                            BEGIN
                                IF(@sOperation = ''" + "insert" + @"'')
                                BEGIN
                                    INSERT INTO cGST_Sections_'+cast(@iYearId as varchar(3))+'
                                     (iSId,sRetrunName,sSectionName,iNatureOfDocument,iVoucherType,bBTypeselection,bCreateExtrafieldsIndiffTab,bEWaybill)
                                    VALUES
                                     (@iSId,@sRetrunName,@sSectionName,@iNatureOfDocument,@iVoucherType,@bBTypeselection,@bCreateExtrafieldsIndiffTab,@bEWaybill)
                                    IF @@ERROR = 0
                                    BEGIN
                                        SET @iSId =@@IDENTITY
                                    END
                                END
                                ELSE IF(@sOperation = ''" + "update" + @"'')
                                BEGIN
                                    UPDATE cGST_Sections_'+cast(@iYearId as varchar(3))+'
                                    SET
									sRetrunName=@sRetrunName, sSectionName=@sSectionName,iNatureOfDocument=@iNatureOfDocument, iVoucherType=@iVoucherType, bBTypeselection=@bBTypeselection, 
                                    bCreateExtrafieldsIndiffTab=@bCreateExtrafieldsIndiffTab,bEWaybill=@bEWaybill where iSId = @iSId
                                END
                            END
                        END TRY
                        BEGIN CATCH
                            SET NOCOUNT OFF
                            SET @sErrorMsg = ISNULL(@sErrorMsg, '''+ '' +''') + '''+ 'pGST_Sections_'+cast(@iYearId as varchar(3))+'' +'''
                            SET @sErrorMsg = @sErrorMsg + '''+ '[ErrorNo: ' +''' + CAST(ERROR_NUMBER() as varchar(10)) + '''+'] Error Message: '+''' + ERROR_MESSAGE()
                            SET @iErrorNo = ERROR_NUMBER()
                        END CATCH
                    END'
                    Print @nSqlString
                    EXEC sp_executesql @nSqlString
                END";
                // The update finds the row by iSId alone and rewrites every other column except
                // bValidateGSTIN, which neither branch touches. Errors are reported under the
                // suffixed name, for example pGST_Sections_5[ErrorNo: n] Error Message: followed
                // by the server text.
                iResult = objDatabase.ExecuteNonQuery(CommandType.Text, sQuery);
                #endregion

                #region cGST Sectiondetails
                // Built the same way for cGST_Sectiondetails_<id>. The row is located by iSDId,
                // and because iSId is in the SET list, an update can also move a detail row to
                // another section. The foreign key rejects an iSId that has no section row.
                sQuery = @"Declare @iYearId int set @iYearId = "+iYearId.ToString()+@" IF NOT EXISTS(SELECT 1 FROM sys.procedures WHERE object_id = OBJECT_ID(N'dbo.pGST_Sectiondetails_'+cast(@iYearId as varchar(3))+''))
                BEGIN
                    Declare @nSqlString nvarchar(max)
                    Set @nSqlString = 'CREATE PROCEDURE [dbo].[pGST_Sectiondetails_'+cast(@iYearId as varchar(3))+']
                    (
                    @sOperation             nvarchar(100), 
					@iSDId                  int,
                    @iSId					int,
                    @sParameterName         nvarchar(50),
                    @sFocusFieldName        nvarchar(100),
					@sColumn				nvarchar(100),
					@sTableName				nvarchar(60),
					@sTablePkey				nvarchar(60),
					@sJoinTableName			nvarchar(60),
					@sJoinPKey				nvarchar(60),
                    @iHBSFM                 int,
                    @bCustField              bit,
                    @iErrorNo               INT = 0 OUTPUT,
                    @sErrorMsg              VARCHAR(500) OUTPUT
                    )
                    AS
                    BEGIN
                        BEGIN TRY
                            BEGIN
                                IF(@sOperation = ''" + "insert" + @"'')
                                BEGIN
                                    INSERT INTO cGST_Sectiondetails_'+cast(@iYearId as varchar(3))+'
                                     (iSDId,iSId,sParameterName,sFocusFieldName,sColumn,sTableName, sTablePkey , sJoinTableName, sJoinPKey, iHBSFM, bCustField)
                                    VALUES
                                     (@iSDId,@iSId,@sParameterName,@sFocusFieldName,@sColumn,@sTableName,@sTablePkey , @sJoinTableName, @sJoinPKey, @iHBSFM, @bCustField)
                                    IF @@ERROR = 0
                                    BEGIN
                                        SET @iSDId =@@IDENTITY
                                    END
                                END
                                ELSE IF(@sOperation = ''" + "update" + @"'')
                                BEGIN
                                    UPDATE cGST_Sectiondetails_'+cast(@iYearId as varchar(3))+'
                                    SET
									iSId=@iSId,sParameterName=@sParameterName,sFocusFieldName=@sFocusFieldName,sColumn=@sColumn, sTableName=@sTableName, sTablePkey=@sTablePkey,
                                    sJoinTableName=@sJoinTableName, sJoinPKey=@sJoinPKey, iHBSFM=@iHBSFM, bCustField=@bCustField 
									where iSDId = @iSDId
                                END
                            END
                        END TRY
                        BEGIN CATCH
                            SET NOCOUNT OFF
                            SET @sErrorMsg = ISNULL(@sErrorMsg, '''+ '' +''') + '''+ 'pGST_Sectiondetails_'+cast(@iYearId as varchar(3))+'' +'''
                            SET @sErrorMsg = @sErrorMsg + '''+ '[ErrorNo: ' +''' + CAST(ERROR_NUMBER() as varchar(10)) + '''+'] Error Message: '+''' + ERROR_MESSAGE()
                            SET @iErrorNo = ERROR_NUMBER()
                        END CATCH
                    END'
                    Print @nSqlString
                    EXEC sp_executesql @nSqlString
                END";
                // The insert supplies all eleven columns of the table, so none of them depend on
                // defaults.
                iResult = objDatabase.ExecuteNonQuery(CommandType.Text, sQuery);
                #endregion

                #region cGST SectionAccountdetails
                // Account mapping rows are inserted and updated by iSAId. The table has no primary
                // key, so an insert with an iSAId already present adds a second row instead of
                // failing, and a later update then changes every row with that id.
                sQuery = @"Declare @iYearId int set @iYearId = "+iYearId.ToString()+@" IF NOT EXISTS(SELECT 1 FROM sys.procedures WHERE object_id = OBJECT_ID(N'dbo.pGST_SectionAccountdetails_'+cast(@iYearId as varchar(3))+''))
                BEGIN
                    Declare @nSqlString nvarchar(max)
                    Set @nSqlString = 'CREATE PROCEDURE [dbo].[pGST_SectionAccountdetails_'+cast(@iYearId as varchar(3))+']
                    (
                    @sOperation             nvarchar(100),
					@iSAId                  int,
                    @iSId					int,
                    @sParameterName         nvarchar(50),
                    @iDrAccount				int,
					@iCrAccount				int,
                    @iErrorNo               INT = 0 OUTPUT,
                    @sErrorMsg              VARCHAR(500) OUTPUT
                    )
                    AS
                    BEGIN
                        BEGIN TRY
                            BEGIN
                                IF(@sOperation = ''" + "insert" + @"'')
                                BEGIN
                                    INSERT INTO cGST_SectionAccountdetails_'+cast(@iYearId as varchar(3))+'
                                     (iSAId,iSId,sParameterName,iDrAccount,iCrAccount)
                                    VALUES
                                     (@iSAId,@iSId,@sParameterName,@iDrAccount,@iCrAccount)
                                    IF @@ERROR = 0
                                    BEGIN
                                        SET @iSAId =@@IDENTITY
                                    END
                                END
                                ELSE IF(@sOperation = ''" + "update" + @"'')
                                BEGIN
                                    UPDATE cGST_SectionAccountdetails_'+cast(@iYearId as varchar(3))+'
                                    SET
									iSId=@iSId,sParameterName=@sParameterName,iDrAccount=@iDrAccount,iCrAccount=@iCrAccount
									where iSAId = @iSAId
                                END
                            END
                        END TRY
                        BEGIN CATCH
                            SET NOCOUNT OFF
                            SET @sErrorMsg = ISNULL(@sErrorMsg, '''+ '' +''') + '''+ 'pGST_SectionAccountdetails_'+cast(@iYearId as varchar(3))+'' +'''
                            SET @sErrorMsg = @sErrorMsg + '''+ '[ErrorNo: ' +''' + CAST(ERROR_NUMBER() as varchar(10)) + '''+'] Error Message: '+''' + ERROR_MESSAGE()
                            SET @iErrorNo = ERROR_NUMBER()
                        END CATCH
                    END'
                    Print @nSqlString
                    EXEC sp_executesql @nSqlString
                END";
                iResult = objDatabase.ExecuteNonQuery(CommandType.Text, sQuery);
                #endregion

                #region pGST_GetCustData
                // Returns a result set rather than output values: bCustField of one detail row
                // whose section has sRetrunName 'GSTR1' (written ''GSTR1'' because it sits inside
                // the procedure text literal) and whose sFocusFieldName equals the argument. With
                // no match the set is empty; with several matches, TOP(1) without ORDER BY returns
                // any one of them.
                sQuery = @"Declare @iYearId int set @iYearId = " + iYearId.ToString() + @" IF NOT EXISTS(SELECT 1 FROM sys.procedures WHERE object_id = OBJECT_ID(N'dbo.pGST_GetCustData_'+cast(@iYearId as varchar(3))+''))
                                BEGIN
                                    Declare @nSqlString nvarchar(max)
                                    Set @nSqlString = 'CREATE PROCEDURE pGST_GetCustData_'+cast(@iYearId as varchar(3))+'
                                                        (
						                                    @sFocusFieldName        VARCHAR(100),
						                                    @iErrorNo               INT = 0 OUTPUT,
                                                        @sErrorMsg              VARCHAR(500) OUTPUT
                                                        )
						                                    AS BEGIN
							                                    BEGIN TRY
							    	                                    BEGIN
							                                                select TOP(1) sd.bCustField from cGST_Sections_'+cast(@iYearId as varchar(3))+' s join cGST_Sectiondetails_'+cast(@iYearId as varchar(3))+' sd on s.iSId=sd.iSId 
							                                                where sRetrunName=''GSTR1'' and sd.sFocusFieldName=@sFocusFieldName
							                                                END
							                                        END TRY
                                                            BEGIN CATCH
                                                                SET NOCOUNT OFF
                                                                SET @sErrorMsg = ISNULL(@sErrorMsg, '''+ '' +''') + '''+ 'pGST_GetCustData_'+cast(@iYearId as varchar(3))+'' +'''
                                                                SET @sErrorMsg = @sErrorMsg + '''+ '[ErrorNo: ' +''' + CAST(ERROR_NUMBER() as varchar(10)) + '''+'] Error Message: '+''' + ERROR_MESSAGE()
                                                                SET @iErrorNo = ERROR_NUMBER()
                                                            END CATCH
                                                        END'
                                                        Print @nSqlString
                                                        EXEC sp_executesql @nSqlString
                                                    END";
                iResult = objDatabase.ExecuteNonQuery(CommandType.Text, sQuery);
                #endregion


                #region Provisional Assessment
                // Has no suffix, so one procedure serves cGST_ProvAsst for every year id. The
                // update matches both iPAId and iCDId and leaves iCDId out of its SET list, so it
                // cannot move a row to another preferences row.
                sQuery = @"IF NOT EXISTS(SELECT 1 FROM sys.procedures WHERE object_id = OBJECT_ID(N'dbo.pGST_ProvAsst'))
                BEGIN
                    Declare @nSqlString nvarchar(max)
                    Set @nSqlString = 'CREATE PROCEDURE [dbo].[pGST_ProvAsst]
                    (
                    @sOperation             nvarchar(100),                    
					@iPAId					int,
					@iCDId					int,
					@bProvAsst				bit,
					@sOrderNo				nvarchar(50),
					@iOrderDate				bigint,
					@iProvAsstWef			bigint,
					@iProvAsstWet			bigint,
					@bExtendProvAsst		bit,
					@iExtProvAsstWef		bigint,
					@iExtProvAsstWet		bigint,                    
                    @iErrorNo               INT = 0 OUTPUT,
                    @sErrorMsg              VARCHAR(500) OUTPUT
                    )
                    AS
                    BEGIN
                        BEGIN TRY
                            BEGIN
                                IF(@sOperation = ''" + "insert" + @"'')
                                BEGIN
                                    INSERT INTO cGST_ProvAsst
                                     (iPAId,iCDId,bProvAsst,sOrderNo,iOrderDate,iProvAsstWef,iProvAsstWet,bExtendProvAsst,iExtProvAsstWef,iExtProvAsstWet)
                                    VALUES
                                     (@iPAId,@iCDId,@bProvAsst,@sOrderNo,@iOrderDate,@iProvAsstWef,@iProvAsstWet,@bExtendProvAsst,@iExtProvAsstWef,@iExtProvAsstWet)
                                    IF @@ERROR = 0
                                    BEGIN
                                        SET @iPAId =@@IDENTITY
                                    END
                                END
                                ELSE IF(@sOperation = ''" + "update" + @"'')
                                BEGIN
                                    UPDATE cGST_ProvAsst
                                    SET
									bProvAsst=@bProvAsst,sOrderNo=@sOrderNo,iOrderDate=@iOrderDate,iProvAsstWef=@iProvAsstWef,iProvAsstWet=@iProvAsstWet,
									bExtendProvAsst=@bExtendProvAsst,iExtProvAsstWef=@iExtProvAsstWef,iExtProvAsstWet=@iExtProvAsstWet where iPAId = @iPAId and iCDId=@iCDId
                                END
                            END
                        END TRY
                        BEGIN CATCH
                            SET NOCOUNT OFF
                            SET @sErrorMsg = ISNULL(@sErrorMsg, '''+ '' +''') + '''+ 'pGST_ProvAsst' +'''
                            SET @sErrorMsg = @sErrorMsg + '''+ '[ErrorNo: ' +''' + CAST(ERROR_NUMBER() as varchar(10)) + '''+'] Error Message: '+''' + ERROR_MESSAGE()
                            SET @iErrorNo = ERROR_NUMBER()
                        END CATCH
                    END'
                    Print @nSqlString
                    EXEC sp_executesql @nSqlString
                END";
                iResult = objDatabase.ExecuteNonQuery(CommandType.Text, sQuery);
                #endregion

                #region Provisional Assessment Products
                // The update changes only iMasterId and requires both iPId and iPAId to match. A
                // pair that matches no row changes nothing and raises no error.
                sQuery = @"IF NOT EXISTS(SELECT 1 FROM sys.procedures WHERE object_id = OBJECT_ID(N'dbo.pGST_ProvAsstProducts'))
                BEGIN
                    Declare @nSqlString nvarchar(max)
                    Set @nSqlString = 'CREATE PROCEDURE [dbo].[pGST_ProvAsstProducts]
                    (
                    @sOperation             nvarchar(100),                    
					@iPId					int,
                    @iMasterId				int,
					@iPAId					int,					             
                    @iErrorNo               INT = 0 OUTPUT,
                    @sErrorMsg              VARCHAR(500) OUTPUT
                    )
                    AS
                    BEGIN
                        BEGIN TRY
                            BEGIN
                                IF(@sOperation = ''" + "insert" + @"'')
                                BEGIN
                                    INSERT INTO cGST_ProvAsstProducts
                                     (iPId,iMasterId,iPAId)
                                    VALUES
                                     (@iPId,@iMasterId,@iPAId)
                                    IF @@ERROR = 0
                                    BEGIN
                                        SET @iPId =@@IDENTITY
                                    END
                                END
                                ELSE IF(@sOperation = ''" + "update" + @"'')
                                BEGIN
                                    UPDATE cGST_ProvAsstProducts
                                    SET
									iMasterId=@iMasterId where iPId=@iPId and iPAId=@iPAId
                                END
                            END
                        END TRY
                        BEGIN CATCH
                            SET NOCOUNT OFF
                            SET @sErrorMsg = ISNULL(@sErrorMsg, '''+ '' +''') + '''+ 'pGST_ProvAsstProducts' +'''
                            SET @sErrorMsg = @sErrorMsg + '''+ '[ErrorNo: ' +''' + CAST(ERROR_NUMBER() as varchar(10)) + '''+'] Error Message: '+''' + ERROR_MESSAGE()
                            SET @iErrorNo = ERROR_NUMBER()
                        END CATCH
                    END'
                    Print @nSqlString
                    EXEC sp_executesql @nSqlString
                END";
                 iResult = objDatabase.ExecuteNonQuery(CommandType.Text, sQuery);
                #endregion

                #region pGST_ScreenFieldsFieldId
                // The existence test uses the unsuffixed name pGST_ScreenFieldsFieldId, while the
                // body names cCore_VoucherScreenFields_<id> with the year id in use at creation.
                // Later runs with another year id find the procedure and keep the first suffix. It
                // has no TRY/CATCH and no output parameters, so errors reach the caller as
                // exceptions. For the given @iVoucherType it returns sCaption, iFieldId, iColMap
                // and iVoucherType, joining fields on iFieldId = iUniqueId.
                sQuery = @"Declare @iYearId int set @iYearId = " + iYearId.ToString() + @" IF NOT EXISTS(SELECT 1 FROM sys.procedures WHERE object_id = OBJECT_ID(N'dbo.pGST_ScreenFieldsFieldId'))
                        BEGIN
	                        Declare @nSqlString nvarchar(max)
	                        Set @nSqlString ='CREATE PROCEDURE pGST_ScreenFieldsFieldId(@iVoucherType int)
                                              AS BEGIN select f.sCaption,vf.iFieldId,vf.iColMap,vf.iVoucherType from cCore_Fields f 
                                              join cCore_VoucherScreenFields_'+cast(@iYearId as varchar(3))+' vf on f.iFieldId=vf.iUniqueId where iVoucherType=@iVoucherType END'
                            EXEC sp_executesql @nSqlString
                        END";
                iResult = objDatabase.ExecuteNonQuery(CommandType.Text, sQuery);
                #endregion


                #region pGST_DataNA

                // Also checked by its unsuffixed name, so the tGST_DataNA_<id> it writes to is the
                // one for the year id used when the procedure was first created. Insert and update
                // cover all five columns, and the update finds its row by iDNAId.
                sQuery = @"Declare @iYearId int set @iYearId = " + iYearId.ToString() + @" IF NOT EXISTS(SELECT 1 FROM sys.procedures WHERE object_id = OBJECT_ID(N'dbo.pGST_DataNA'))
                BEGIN
                    Declare @nSqlString nvarchar(max)
                    Set @nSqlString = 'CREATE PROCEDURE [dbo].[pGST_DataNA]
                    (
                    @sOperation             nvarchar(20),  
					@iDNAId                 int,   
                    @iMonth                 int,                
					@iUserId				int,
					@iCreatedDate			int,
					@iCreatedTime			int,
                    @iErrorNo               INT = 0 OUTPUT,
                    @sErrorMsg              VARCHAR(500) OUTPUT
                    )
                    AS
                    BEGIN
                        BEGIN TRY
                            BEGIN
                                IF(@sOperation = ''" + "insert" + @"'')
                                BEGIN
                                    INSERT INTO tGST_DataNA_'+cast(@iYearId as varchar(3))+'
                                     (iDNAId,iMonth,iUserId,iCreatedDate,iCreatedTime)
                                    VALUES
                                     (@iDNAId,@iMonth,@iUserId, @iCreatedDate, @iCreatedTime)
                                    IF @@ERROR = 0
                                    BEGIN
                                        SET @iDNAId =@@IDENTITY
                                    END
                                END
                                ELSE IF(@sOperation = ''" + "update" + @"'')
                                BEGIN
                                    UPDATE tGST_DataNA_'+cast(@iYearId as varchar(3))+'
                                    SET
									iMonth=@iMonth,iUserId=@iUserId, iCreatedDate=@iCreatedDate, iCreatedTime=@iCreatedTime
									where iDNAId = @iDNAId
                                END
                            END
                        END TRY
                        BEGIN CATCH
                            SET NOCOUNT OFF
                            SET @sErrorMsg = ISNULL(@sErrorMsg, '''+ '' +''') + '''+ 'pGST_DataNA' +'''
                            SET @sErrorMsg = @sErrorMsg + '''+ '[ErrorNo: ' +''' + CAST(ERROR_NUMBER() as varchar(10)) + '''+'] Error Message: '+''' + ERROR_MESSAGE()
                            SET @iErrorNo = ERROR_NUMBER()
                        END CATCH
                    END'
                    Print @nSqlString
                    EXEC sp_executesql @nSqlString
                END";
                iResult = objDatabase.ExecuteNonQuery(CommandType.Text, sQuery);
                #endregion

                #region pGST_DataNADetails

                // Float amounts are converted to the table's Decimal(18,2) when stored, and
                // iVoucherPost is left at its default of 0. The update sets iBodyId to the value
                // it matches on, and through iDNAId it can move a line to another header, subject
                // to the foreign key. As with pGST_DataNA, the table suffix is fixed when the
                // procedure is first created.
                sQuery = @"Declare @iYearId int set @iYearId = " + iYearId.ToString() + @" IF NOT EXISTS(SELECT 1 FROM sys.procedures WHERE object_id = OBJECT_ID(N'dbo.pGST_DataNADetails'))
                BEGIN
                    Declare @nSqlString nvarchar(max)
                    Set @nSqlString = 'CREATE PROCEDURE [dbo].[pGST_DataNADetails]
                    (
                    @sOperation             nvarchar(20),  
					@iBodyId				int,
					@iDNAId                 int,					
                    @sBillNo 			    nvarchar(20),
                    @iBillDate              int,					
                    @iVendor                int,					
                    @sGSTIN                 nvarchar(20),
                    @sBusinessType			varchar(20),
                    @iProduct               int,	
					@sHSNSAC			    nvarchar(20),                    
                    @fINVValue              float,
                    @fTaxableValue          float,
                    @fCGST                  float,
                    @fSGST                  float,
                    @fIGST                  float,
                    @fCess                  float,  
                    @sFillingstatus		    nvarchar(20),
					@iErrorNo               INT = 0 OUTPUT,
                    @sErrorMsg              VARCHAR(500) OUTPUT
                    )
                    AS
                    BEGIN
                        BEGIN TRY
                            BEGIN
                                IF(@sOperation = ''" + "insert" + @"'')
                                BEGIN
                                    INSERT INTO tGST_DataNADetails_'+cast(@iYearId as varchar(3))+'
                                     (iBodyId, iDNAId,sBillNo,iBillDate,iVendor,sGSTIN,sBusinessType,iProduct,sHSNSAC,fINVValue,fTaxableValue,fCGST,fSGST,fIGST,fCess,sFillingstatus)
                                    VALUES
                                     (@iBodyId, @iDNAId,@sBillNo,@iBillDate,@iVendor,@sGSTIN,@sBusinessType,@iProduct,@sHSNSAC,@fINVValue,@fTaxableValue,@fCGST,@fSGST,@fIGST,@fCess,@sFillingstatus)
                                    IF @@ERROR = 0
                                    BEGIN
                                        SET @iDNAId =@@IDENTITY
                                    END
                                END
                                ELSE IF(@sOperation = ''" + "update" + @"'')
                                BEGIN
                                    UPDATE tGST_DataNADetails_'+cast(@iYearId as varchar(3))+'
                                    SET
									iBodyId=@iBodyId,iDNAId=@iDNAId,sBillNo=@sBillNo,iBillDate=@iBillDate, iVendor=@iVendor, sGSTIN=@sGSTIN,sBusinessType=@sBusinessType,
                                    iProduct=@iProduct,sHSNSAC=@sHSNSAC,fINVValue=@fINVValue,fTaxableValue=@fTaxableValue,
                                    fCGST=@fCGST,fSGST=@fSGST,fIGST=@fIGST,fCess=@fCess,sFillingstatus=@sFillingstatus where iBodyId = @iBodyId
                                END
                            END
                        END TRY
                        BEGIN CATCH
                            SET NOCOUNT OFF
                            SET @sErrorMsg = ISNULL(@sErrorMsg, '''+ '' +''') + '''+ 'pGST_DataNADetails' +'''
                            SET @sErrorMsg = @sErrorMsg + '''+ '[ErrorNo: ' +''' + CAST(ERROR_NUMBER() as varchar(10)) + '''+'] Error Message: '+''' + ERROR_MESSAGE()
                            SET @iErrorNo = ERROR_NUMBER()
                        END CATCH
                    END'
                    Print @nSqlString
                    EXEC sp_executesql @nSqlString
                END";
                iResult = objDatabase.ExecuteNonQuery(CommandType.Text, sQuery);
                #endregion

				// Reached only when every procedure batch ran without an exception.
				FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [GSTDBCreation] : Procedures are successfully created.");
            }            
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [GSTDBCreation] ProcedureCreation : " + ex.Message);
                sErrormsg = ex.Message;
            }
            // Returns an empty string on both paths, so the failure message survives only in the
            // log.
            return string.Empty;
        }
        #endregion

        #region ViewsCreation
        /// <summary>
        /// Builds four GST lookup views for the given year id from text assembled in C#. CREATE
        /// VIEW and ALTER VIEW must start their own batch, so each definition sits in a T-SQL
        /// literal run through EXEC, with its inner quotes doubled; for example, '''' becomes the
        /// empty string '' and ''Core'' becomes 'Core' in the stored view. Order matters within the
        /// method: the FAInvTags view is created and then altered, and the Vouchers view may be
        /// dropped before its create test runs.
        /// </summary>
        public string ViewsCreation(Database objDatabase, int iYearID)
        {
            try
            {
                BL_Registry objRegistry = new BL_Registry();
                BL_General objBL_General = new BL_General();

                string sErrormsg = string.Empty;
                string sQuery = string.Empty;

                #region Create GST masterTags view
                // For year id 5 this builds vGST_MasterTags_5. It holds a row with id 0 and an
                // empty caption, plus each distinct Core master type and caption from v_MasterDef
                // in language 0, minus the master types listed in cCore_PreferenceVal_5 with
                // iCategory 0 and iFieldId 0 or 1. UNION removes duplicate rows.
                sQuery = @"IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.VIEWS WHERE TABLE_NAME =";
                sQuery = sQuery + "'vGST_MasterTags_" + iYearID.ToString() + "')";
                sQuery += " BEGIN";
                sQuery += @"
                                        DECLARE @SQLString NVARCHAR(MAX)                                        
                                        Set @SQLString = 'create view ";
                sQuery = sQuery + "vGST_MasterTags_" + iYearID.ToString();
                sQuery += @" as
                                    select 0 iMasterTypeId,'''' sCaption
	                                UNION 
	                                select distinct iMasterTypeId,sCaption from v_MasterDef WHERE sModule=''Core''";
                sQuery = sQuery + " and iMasterTypeId NOT IN (select iValue from cCore_PreferenceVal_" + iYearID + " where iCategory = 0 and (iFieldId = 0 or iFieldId=1)) and iLanguageId=0'";
                sQuery += " EXEC(@SQLString)";
                sQuery += "END";

                int iResult = objDatabase.ExecuteNonQuery(CommandType.Text, sQuery);

                #endregion

                #region Create GST FAInvTags view
                // Creates the view only if it is missing, with names taken from
                // cCore_MasterDef.sMasterName. The next batch redefines it straight away, so once
                // both run without error the stored definition is the altered one.
                sQuery = @"IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.VIEWS WHERE TABLE_NAME =";
                sQuery = sQuery + "'vGST_FAInvTags_" + iYearID.ToString() + "')";
                sQuery += " BEGIN";
                sQuery += @"
                                        DECLARE @SQLString NVARCHAR(MAX)                                        
                                        Set @SQLString = 'create view ";
                sQuery = sQuery + "vGST_FAInvTags_" + iYearID.ToString();
                sQuery = sQuery + @" as
                                     select Pref.iValue,cCore_MasterDef.sMasterName,Pref.iFieldId from cCore_PreferenceVal_" + iYearID;
                // Rows come from preference values with iCategory 0 and iFieldId 0 or 1, joined to
                // their master definitions. The second part of the UNION adds the vmCore_Account
                // row with iMasterId 0, giving iValue 0 and iFieldId 0.
                sQuery += @" Pref JOIN cCore_MasterDef ON cCore_MasterDef.iMasterTypeId = Pref.iValue where iCategory = 0 and iFieldId IN (0,1)
                                     UNION
					                 select iMasterId iValue,sName sMasterName,iMasterId iFieldId from vmCore_Account where iMasterId=0'";
                sQuery += " EXEC(@SQLString)";
                sQuery += "END";

                iResult = objDatabase.ExecuteNonQuery(CommandType.Text, sQuery);

                #endregion

                #region Alter GST FAInvTags view to include user masters
                // Runs on every call, whether or not the view was just created. It redefines the
                // view to take sMasterName from cCore_MasterView.sCaption through a further inner
                // join on iMasterId, so a master type with no cCore_MasterView row drops out of
                // the view.
                sQuery = @"IF EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.VIEWS WHERE TABLE_NAME =";
                sQuery = sQuery + "'vGST_FAInvTags_" + iYearID.ToString() + "')";
                sQuery += " BEGIN";
                sQuery += @"
                                        DECLARE @SQLString NVARCHAR(MAX)                                        
                                        Set @SQLString = 'alter view ";
                sQuery = sQuery + "vGST_FAInvTags_" + iYearID.ToString();
                sQuery = sQuery + @" as
                                     select Pref.iValue,cCore_MasterView.sCaption sMasterName,Pref.iFieldId from cCore_PreferenceVal_" + iYearID;
                sQuery += @" Pref JOIN cCore_MasterDef ON cCore_MasterDef.iMasterTypeId = Pref.iValue JOIN cCore_MasterView ON cCore_MasterView.iMasterId = cCore_MasterDef.iMasterTypeId where iCategory = 0 and iFieldId IN (0,1)
                                     UNION
					                 select iMasterId iValue,sName sMasterName,iMasterId iFieldId from vmCore_Account where iMasterId=0'";
                sQuery += " EXEC(@SQLString)";
                sQuery += "END";

                iResult = objDatabase.ExecuteNonQuery(CommandType.Text, sQuery);
                #endregion

                #region Create GST Vouchers view

                // Drops vGST_Vouchers_<id> only when it has a bInventory column. A view with that
                // column is then rebuilt by the next batch, while a view without it is kept as it
                // is. INFORMATION_SCHEMA.COLUMNS lists view columns as well as table columns.
                sQuery = @"DECLARE @SQLString NVARCHAR(MAX)
                           IF EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME = 'bInventory' and TABLE_NAME = ";
                sQuery = sQuery + "'vGST_Vouchers_" + iYearID.ToString() + "')";
                sQuery += " BEGIN";
                sQuery = sQuery + " Set @SQLString = 'DROP VIEW vGST_Vouchers_" + iYearID.ToString() + "'";
                sQuery += " EXEC(@SQLString) END";
                // Runs as its own batch before the create test, so the IF NOT EXISTS below is true
                // exactly when the view was just dropped or never existed.
                iResult = objDatabase.ExecuteNonQuery(CommandType.Text, sQuery);


                sQuery = @"IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.VIEWS WHERE TABLE_NAME =";
                sQuery = sQuery + "'vGST_Vouchers_" + iYearID.ToString() + "')";
                sQuery += " BEGIN";
                sQuery += @"
                                        DECLARE @SQLString NVARCHAR(MAX)                                        
                                        Set @SQLString = 'create view ";
                sQuery = sQuery + "vGST_Vouchers_" + iYearID.ToString();
                sQuery += @" as
                                        select iMasterId iVoucherType,sName,sName sAbbr from vmCore_Account where iMasterId=0
	                                    UNION 
	                                    select iVoucherType,sName,sAbbr from cCore_Vouchers_" + iYearID;
                // (iVoucherType & 0xff00) keeps bits 8 to 15 and compares them with the listed
                // values, all of which are multiples of 256. For example, 769 & 0xff00 = 768,
                // which is listed. 4097 & 0xff00 = 4096 is also listed, so 4097 is removed
                // separately by the NOT IN. The first UNION part adds voucher type 0 from the
                // vmCore_Account row with iMasterId 0, using its sName as both name and
                // abbreviation.
                sQuery += @" where (iVoucherType&0xff00) IN (768,1280,2560,6400,2304,3328,1792,5632,7424,3840,4096,4608,4864,6144,6912,7936,8192,2048)and iVoucherType not in (4097)'";
                sQuery += " EXEC(@SQLString)";
                sQuery += "END";

                iResult = objDatabase.ExecuteNonQuery(CommandType.Text, sQuery);
                #endregion

				// Reached only when every view batch succeeded.
				FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [GSTDBCreation]  Views are successfully created.");

                return string.Empty;
            }
            catch (Exception ex)
            {
                // Logs the error and returns an empty string, the same value as on success, so
                // callers cannot tell the two apart from the result.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [GSTDBCreation] ViewsCreation : " + ex.Message);
                return string.Empty;
            }



        }
        #endregion

        #region GSTMenusCreation
        /// <summary>
        /// Inserts the GST menu tree into mCore_Menu, with captions in cCore_MenuLanguages under
        /// language 0, and grants menu type 27 in mSec_MenuTypeRights. Every inserted item has
        /// iType 27, and the items form a tree through iMenuGroupId: 4501 under group 60, 4602
        /// under 4501, and the GST items under 4602. Whether 4501 already exists decides only
        /// whether 4501 itself is inserted; both branches of each batch insert twelve items from
        /// 4602 on.
        /// </summary>
        private static string GSTMenusCreation(Database objDatabase, bool bLyte)
        {
            try
            {
                string sGSTQuery = string.Empty;
                int iResult = 0;
                // Widens sModuleName of cCore_ExternalModule to varchar(500) on every call, with
                // no prior check. A failure here, such as a missing table, goes straight to the
                // catch, and no menus are inserted.
                sGSTQuery = "ALTER TABLE cCore_ExternalModule ALTER COLUMN sModuleName varchar(500)";
                iResult = objDatabase.ExecuteNonQuery(CommandType.Text, sGSTQuery);

                // HttpRuntime.AppDomainAppId is null when the code is not running inside an
                // ASP.NET application, so outside a web host the first menu set is used whatever
                // bLyte holds. Inside one, bLyte true selects the second set.
                if (HttpRuntime.AppDomainAppId == null || !bLyte)
                {
                    // In the first set, GSTR1 (4604) is a group (bGroup 1) with Online Filing 4605
                    // and Offline Filing 4606 under it, and 4611 is captioned 'GSTR4 Offline'.
                    // This set has no 4613 and no 4616. The lines starting with -- are SQL
                    // comments and insert nothing.
                    sGSTQuery = @"IF NOT EXISTS(select iMenuId from mCore_Menu where iMenuId = 4501)
                        BEGIN
                            INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4501,'mnuStatutory','Statutory',8,60,27,0,1)
	                        INSERT INTO cCore_MenuLanguages values (4501,0,'Statutory')
	       
					        INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4602,'mnuGST','GST',2,4501,27,101,1)
	                        INSERT INTO cCore_MenuLanguages values (4602,0,'GST')
                   
				            INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4603,'mnuGSTPreferences','Preferences',0,4602,27,102,0)
	                        INSERT INTO cCore_MenuLanguages values (4603,0,'Preferences')
				
					        INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4604,'mnuGSTR1','GSTR1',1,4602,27,103,1)
	                        INSERT INTO cCore_MenuLanguages values (4604,0,'GSTR1')
				
                            INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4605,'mnuGSTR1Online','Online Filing',0,4604,27,104,0)
	                        INSERT INTO cCore_MenuLanguages values (4605,0,'Online Filing')

                            INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4606,'mnuGSTR1Offline','Offline Filing',1,4604,27,105,0)
	                        INSERT INTO cCore_MenuLanguages values (4606,0,'Offline Filing')

					        INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4607,'mnuGSTR2A','GSTR2A',2,4602,27,106,0)
	                        INSERT INTO cCore_MenuLanguages values (4607,0,'GSTR2A')

                            --INSERT INTO mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, iMenuGroupId, iType, iTypeId, bGroup) values(4608, 'mnuGSTR1A', 'GSTR1A', 3, 4602, 27, 107, 0)
                            --INSERT INTO cCore_MenuLanguages values(4608, 0, 'GSTR1A')

					        --INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4609,'mnuGSTR3','GSTR3',4,4602,27,108,0)
	                        --INSERT INTO cCore_MenuLanguages values (4609,0,'GSTR3')
                    
                            INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4610,'mnuGSTR3B','GSTR3B',5,4602,27,109,0)
	                        INSERT INTO cCore_MenuLanguages values (4610,0,'GSTR3B')
                    
                            INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4611,'mnuGSTR4Offline','GSTR4 Offline',6,4602,27,110,0)
	                        INSERT INTO cCore_MenuLanguages values (4611,0,'GSTR4 Offline')

                            INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4612,'mnuGSTR9','GSTR9',7,4602,27,111,0)
                            INSERT INTO cCore_MenuLanguages values (4612,0,'GSTR9')

                            INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4614,'mnuBulkEwaybill','Bulk EWay Bill',9,4602,27,113,0)
                            INSERT INTO cCore_MenuLanguages values (4614,0,'Bulk EWay Bill')
                                
                            INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4615,'mnuUpdateMasters','Update Masters',10,4602,27,114,0)
                            INSERT INTO cCore_MenuLanguages values (4615,0,'Update Masters')
                            
                            INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4617,'mnuAboutGST','About GST',12,4602,27,116,0)
                            INSERT INTO cCore_MenuLanguages values (4617,0,'About GST')


                            --INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4614,'mnuNewGSTReturns','New GST Returns',9,4602,27,113,0)
                            --INSERT INTO cCore_MenuLanguages values (4614,0,'New GST Returns')
                          
                            --INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4615,'mnuBulkEwaybill','Bulk EWay Bill',10,4602,27,114,0)
                            --INSERT INTO cCore_MenuLanguages values (4615,0,'Bulk EWay Bill')
                           
                            --INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4616,'mnuUpdateMasters','Update Masters',11,4602,27,115,0)
                            --INSERT INTO cCore_MenuLanguages values (4616,0,'Update Masters')

                            --INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4618,'mnuAboutGST','About GST',13,4602,27,117,0)
                            --INSERT INTO cCore_MenuLanguages values (4618,0,'About GST')

                        END
				        ELSE
				        BEGIN

					        INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4602,'mnuGST','GST',2,4501,27,101,1)
	                        INSERT INTO cCore_MenuLanguages values (4602,0,'GST')
                   
				            INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4603,'mnuGSTPreferences','Preferences',0,4602,27,102,0)
	                        INSERT INTO cCore_MenuLanguages values (4603,0,'Preferences')
					
					        INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4604,'mnuGSTR1','GSTR1',1,4602,27,103,1)
	                        INSERT INTO cCore_MenuLanguages values (4604,0,'GSTR1')
				
                            INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4605,'mnuGSTR1Online','Online Filing',0,4604,27,104,0)
	                        INSERT INTO cCore_MenuLanguages values (4605,0,'Online Filing')

                            INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4606,'mnuGSTR1Offline','Offline Filing',1,4604,27,105,0)
	                        INSERT INTO cCore_MenuLanguages values (4606,0,'Offline Filing')

					        INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4607,'mnuGSTR2A','GSTR2A',2,4602,27,106,0)
	                        INSERT INTO cCore_MenuLanguages values (4607,0,'GSTR2A')

                            --INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4608,'mnuGSTR1A','GSTR1A',3,4602,27,107,0)
	                        --INSERT INTO cCore_MenuLanguages values (4608,0,'GSTR1A')

					        --INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4609,'mnuGSTR3','GSTR3',4,4602,27,108,0)
	                        --INSERT INTO cCore_MenuLanguages values (4609,0,'GSTR3')
                    
                            INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4610,'mnuGSTR3B','GSTR3B',5,4602,27,109,0)
	                        INSERT INTO cCore_MenuLanguages values (4610,0,'GSTR3B')
                    
                            INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4611,'mnuGSTR4Offline','GSTR4 Offline',6,4602,27,110,0)
	                        INSERT INTO cCore_MenuLanguages values (4611,0,'GSTR4 Offline')
                            
                            INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4612,'mnuGSTR9','GSTR9',7,4602,27,111,0)
                            INSERT INTO cCore_MenuLanguages values (4612,0,'GSTR9')

                            INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4614,'mnuBulkEwaybill','Bulk EWay Bill',9,4602,27,113,0)
                            INSERT INTO cCore_MenuLanguages values (4614,0,'Bulk EWay Bill')
                                
                            INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4615,'mnuUpdateMasters','Update Masters',10,4602,27,114,0)
                            INSERT INTO cCore_MenuLanguages values (4615,0,'Update Masters')
                            
                            INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4617,'mnuAboutGST','About GST',12,4602,27,116,0)
                            INSERT INTO cCore_MenuLanguages values (4617,0,'About GST')

                            --INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4614,'mnuNewGSTReturns','New GST Returns',9,4602,27,113,0)
                            --INSERT INTO cCore_MenuLanguages values (4614,0,'New GST Returns')
                
                            --INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4615,'mnuBulkEwaybill','Bulk EWay Bill',10,4602,27,114,0)
                            --INSERT INTO cCore_MenuLanguages values (4615,0,'Bulk EWay Bill')
                           
                            --INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4616,'mnuUpdateMasters','Update Masters',11,4602,27,115,0)
                            --INSERT INTO cCore_MenuLanguages values (4616,0,'Update Masters')

                            --INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4618,'mnuAboutGST','About GST',13,4602,27,117,0)
                            --INSERT INTO cCore_MenuLanguages values (4618,0,'About GST')

    
				        END";
                    // The whole set is one batch with no explicit transaction. If an insert fails
                    // partway, the rows inserted before it stay, and the exception skips the
                    // rights step below.
                    iResult = objDatabase.ExecuteNonQuery(CommandType.Text, sGSTQuery);
                }
                else
                {
                    // The second set uses the same ids for the shared items, but 4604 GSTR1 has
                    // bGroup 0 with no child items, 4611 is captioned 'GSTR4', and 4613 GSTR9A and
                    // 4616 Data Import/Export are added at menu indexes 8 and 11.
                    sGSTQuery = @"IF NOT EXISTS(select iMenuId from mCore_Menu where iMenuId = 4501)
                        BEGIN
                            INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4501,'mnuStatutory','Statutory',8,60,27,0,1)
	                        INSERT INTO cCore_MenuLanguages values (4501,0,'Statutory')
	       
					        INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4602,'mnuGST','GST',2,4501,27,101,1)
	                        INSERT INTO cCore_MenuLanguages values (4602,0,'GST')
                   
				            INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4603,'mnuGSTPreferences','Preferences',0,4602,27,102,0)
	                        INSERT INTO cCore_MenuLanguages values (4603,0,'Preferences')
				
                            INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4604,'mnuGSTR1','GSTR1',1,4602,27,103,0)
	                        INSERT INTO cCore_MenuLanguages values (4604,0,'GSTR1')

					        INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4607,'mnuGSTR2A','GSTR2A',2,4602,27,106,0)
	                        INSERT INTO cCore_MenuLanguages values (4607,0,'GSTR2A')
                    
                            INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4610,'mnuGSTR3B','GSTR3B',5,4602,27,109,0)
	                        INSERT INTO cCore_MenuLanguages values (4610,0,'GSTR3B')
                    
                            INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4611,'mnuGSTR4Offline','GSTR4',6,4602,27,110,0)
	                        INSERT INTO cCore_MenuLanguages values (4611,0,'GSTR4')

                            INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4612,'mnuGSTR9','GSTR9',7,4602,27,111,0)
                            INSERT INTO cCore_MenuLanguages values (4612,0,'GSTR9')
                    
                            INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4613,'mnuGSTR9A','GSTR9A',8,4602,27,112,0)
                            INSERT INTO cCore_MenuLanguages values (4613,0,'GSTR9A')
                    

                            INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4614,'mnuBulkEwaybill','Bulk EWay Bill',9,4602,27,113,0)
                            INSERT INTO cCore_MenuLanguages values (4614,0,'Bulk EWay Bill')
                                
                            INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4615,'mnuUpdateMasters','Update Masters',10,4602,27,114,0)
                            INSERT INTO cCore_MenuLanguages values (4615,0,'Update Masters')

                            INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4616,'mnuDataImpExp','Data Import/Export',11,4602,27,115,0)
                            INSERT INTO cCore_MenuLanguages values (4616,0,'Data Import/Export')
                            
                            INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4617,'mnuAboutGST','About GST',12,4602,27,116,0)
                            INSERT INTO cCore_MenuLanguages values (4617,0,'About GST')

                            --INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4614,'mnuNewGSTReturns','New GST Returns',9,4602,27,113,0)
                            --INSERT INTO cCore_MenuLanguages values (4614,0,'New GST Returns')
                
                            --INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4615,'mnuBulkEwaybill','Bulk EWay Bill',10,4602,27,114,0)
                            --INSERT INTO cCore_MenuLanguages values (4615,0,'Bulk EWay Bill')
                           
                            --INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4616,'mnuUpdateMasters','Update Masters',11,4602,27,115,0)
                            --INSERT INTO cCore_MenuLanguages values (4616,0,'Update Masters')

                            --INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4617,'mnuDataImpExp','Data Import/Export',12,4602,27,116,0)
                            --INSERT INTO cCore_MenuLanguages values (4617,0,'Data Import/Export')

                            --INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4618,'mnuAboutGST','About GST',13,4602,27,117,0)
                            --INSERT INTO cCore_MenuLanguages values (4618,0,'About GST')

                        END
				        ELSE
				        BEGIN

					        INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4602,'mnuGST','GST',2,4501,27,101,1)
	                        INSERT INTO cCore_MenuLanguages values (4602,0,'GST')
                   
				            INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4603,'mnuGSTPreferences','Preferences',0,4602,27,102,0)
	                        INSERT INTO cCore_MenuLanguages values (4603,0,'Preferences')
					
                            INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4604,'mnuGSTR1','GSTR1',1,4602,27,103,0)
	                        INSERT INTO cCore_MenuLanguages values (4604,0,'GSTR1')

					        INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4607,'mnuGSTR2A','GSTR2A',2,4602,27,106,0)
	                        INSERT INTO cCore_MenuLanguages values (4607,0,'GSTR2A')
                    
                            INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4610,'mnuGSTR3B','GSTR3B',5,4602,27,109,0)
	                        INSERT INTO cCore_MenuLanguages values (4610,0,'GSTR3B')
                    
                            INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4611,'mnuGSTR4Offline','GSTR4',6,4602,27,110,0)
	                        INSERT INTO cCore_MenuLanguages values (4611,0,'GSTR4')

                            INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4612,'mnuGSTR9','GSTR9',7,4602,27,111,0)
                            INSERT INTO cCore_MenuLanguages values (4612,0,'GSTR9')

                            INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4613,'mnuGSTR9A','GSTR9A',8,4602,27,112,0)
                            INSERT INTO cCore_MenuLanguages values (4613,0,'GSTR9A')
                    

                            INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4614,'mnuBulkEwaybill','Bulk EWay Bill',9,4602,27,113,0)
                            INSERT INTO cCore_MenuLanguages values (4614,0,'Bulk EWay Bill')
                                
                            INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4615,'mnuUpdateMasters','Update Masters',10,4602,27,114,0)
                            INSERT INTO cCore_MenuLanguages values (4615,0,'Update Masters')

                            INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4616,'mnuDataImpExp','Data Import/Export',11,4602,27,115,0)
                            INSERT INTO cCore_MenuLanguages values (4616,0,'Data Import/Export')
                            
                            INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4617,'mnuAboutGST','About GST',12,4602,27,116,0)
                            INSERT INTO cCore_MenuLanguages values (4617,0,'About GST')

                            --INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4614,'mnuNewGSTReturns','New GST Returns',9,4602,27,113,0)
                            --INSERT INTO cCore_MenuLanguages values (4614,0,'New GST Returns')
                
                            --INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4615,'mnuBulkEwaybill','Bulk EWay Bill',10,4602,27,114,0)
                            --INSERT INTO cCore_MenuLanguages values (4615,0,'Bulk EWay Bill')
                           
                            --INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4616,'mnuUpdateMasters','Update Masters',11,4602,27,115,0)
                            --INSERT INTO cCore_MenuLanguages values (4616,0,'Update Masters')

                            --INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4617,'mnuDataImpExp','Data Import/Export',12,4602,27,116,0)
                            --INSERT INTO cCore_MenuLanguages values (4617,0,'Data Import/Export')

                            --INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4618,'mnuAboutGST','About GST',13,4602,27,117,0)
                            --INSERT INTO cCore_MenuLanguages values (4618,0,'About GST')

				        END";
                    iResult = objDatabase.ExecuteNonQuery(CommandType.Text, sGSTQuery);
                }

                // Grants rights for menu type 27, the iType of every inserted menu row, once; the
                // existence test keeps repeat runs from adding a second row. The two values are
                // inserted by position, without a column list.
                sGSTQuery = @"IF NOT EXISTS(select iMenuType from mSec_MenuTypeRights where iMenuType = 27)
                BEGIN
                    INSERT INTO mSec_MenuTypeRights VALUES(27, 1)
                END";

                iResult = objDatabase.ExecuteNonQuery(CommandType.Text, sGSTQuery);

                // Written only after both the menu batch and the rights insert succeed.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [GSTDBCreation] : GST menus are successfully created.");

                return "";
            }
            catch (Exception ex)
            {
                // Unlike the other handlers, this log line has no timestamp or method name, only
                // the message. The empty return matches the success value, so EnableGST cannot see
                // the failure.
                FConvert.LogFile("Focus8GSTBL.log", ex.Message);
                return "";
            }
        }
        #endregion

        #region Re-Index configuration for GST
        /// <summary>
        /// Brings existing GST tables up to the column layout that the rest of this class expects.
        /// Each block tests INFORMATION_SCHEMA and adds, drops or renames only when needed, so
        /// later runs change nothing. The two exceptions, the first ALTER and the final UPDATE, run
        /// every time but leave the same result. Blocks that add columns written by a procedure
        /// drop that procedure first, leaving ProcedureCreation to rebuild it.
        /// </summary>
        public void ReIndexDataBase(Database objDatabase, int iYearId)
        {
            string sErrormsg = string.Empty;
            // All statements share one try block, so the first failure skips every migration after
            // it. The ALTER on cCore_VoucherViewFields_<id> comes first, so a database that lacks
            // that table gets none of the GST column changes.
            try
            {

                string sQuery = string.Empty;

                #region Alter  cCore_VoucherViewFields for standard and custom fields
                // Unconditional: sets sDefaultValue of cCore_VoucherViewFields_<id> to
                // varchar(1000) on every call, which changes nothing once the column already has
                // that type.
                sQuery = @"ALTER TABLE cCore_VoucherViewFields_" + iYearId.ToString() + " ALTER COLUMN sDefaultValue varchar(1000)";
                int iResult = objDatabase.ExecuteNonQuery(CommandType.Text, sQuery);
                #endregion
                #region  Alter GSTPreferences table to include the column
                // Adds sPatchVersion as a nullable column when it is missing. The LIKE pattern
                // matches any column whose name contains sPatchVersion, not only that exact name.
                sQuery = @"DECLARE @SQLString NVARCHAR(MAX)
                        IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE '%sPatchVersion%' and  TABLE_NAME = 'cGST_Preferences')
                        BEGIN

                            Set @SQLString = 'ALTER TABLE cGST_Preferences ADD [sPatchVersion] [nvarchar](50) NULL'

                            EXEC(@SQLString)
                        END";

                // Existing rows receive NULL in the added column, since no default is given.
                iResult = objDatabase.ExecuteNonQuery(CommandType.Text, sQuery);
                #endregion
                #region  Alter GSTPreferences table to include the Aggregate turnover
                // Runs only while the fGrossturnover column still exists. pGST_SavePreferences is
                // dropped first, then fGrossturnover is removed and fAggregateTurnOverLFY and
                // fAggregateTurnOverAprJun are added as nullable Float columns. ProcedureCreation,
                // called after this method, finds the procedure missing and creates it again with
                // both new parameters.
                sQuery = @"DECLARE @SQLString NVARCHAR(MAX)
                        IF EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE '%fGrossturnover%' and  TABLE_NAME = 'cGST_Preferences')
                        BEGIN
                            Set @SQLString = 'IF EXISTS(SELECT 1 FROM sys.procedures WHERE name = ''" + "pGST_SavePreferences" + @"'') BEGIN DROP PROCEDURE pGST_SavePreferences END'
							EXEC(@SQLString)
                            Set @SQLString = 'ALTER TABLE cGST_Preferences DROP COLUMN fGrossturnover ALTER TABLE cGST_Preferences ADD fAggregateTurnOverLFY [Float] NULL, fAggregateTurnOverAprJun [Float] NULL'
                            EXEC(@SQLString)
                        END";

                iResult = objDatabase.ExecuteNonQuery(CommandType.Text, sQuery);
                #endregion
                #region  Alter GSTPreferences table to include the column
                // Follows the same pattern for bB2CData: the procedure is dropped, then the column
                // is added as NOT NULL with the named default constraint
                // DF_cGST_Preferences_bB2CData. SQL Server fills existing rows with that default,
                // 0, which allows the NOT NULL column to be added to a table that already has
                // rows.
                sQuery = @"DECLARE @SQLString NVARCHAR(MAX)
                        IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE '%bB2CData%' and  TABLE_NAME = 'cGST_Preferences')
                        BEGIN
                            Set @SQLString = 'IF EXISTS(SELECT 1 FROM sys.procedures WHERE name = ''" + "pGST_SavePreferences" + @"'') BEGIN DROP PROCEDURE pGST_SavePreferences END'
							EXEC(@SQLString)
                            Set @SQLString = 'ALTER TABLE cGST_Preferences ADD [bB2CData] bit NOT NULL CONSTRAINT DF_cGST_Preferences_bB2CData DEFAULT(0)'
                            EXEC(@SQLString)
                        END";

                iResult = objDatabase.ExecuteNonQuery(CommandType.Text, sQuery);
                #endregion

                #region Alter GST Section table to include column iNatureOfDocument
                // Adds iNatureOfDocument to cGST_Sections_<id> when it is missing, after dropping
                // pGST_Sections_<id>. For year id 5 the batch drops pGST_Sections_5 and alters
                // cGST_Sections_5. The new NOT NULL column has DEFAULT(1), so existing sections
                // read 1. TableCreation must have run first, because the NOT EXISTS test is also
                // true for a missing table and the later statements would then fail.
                sQuery = @"IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE '%iNatureOfDocument%' and  TABLE_NAME = ";
                sQuery = sQuery + "'cGST_Sections_" + iYearId.ToString() + "')";
                sQuery += " BEGIN";
                sQuery += @"
                                        DECLARE @SQLString NVARCHAR(MAX)";
                sQuery = sQuery + " Set @SQLString = 'DROP PROCEDURE pGST_Sections_" + iYearId.ToString() + "' ";
                sQuery += " EXEC(@SQLString)";
                sQuery += " Set @SQLString = 'ALTER TABLE ";
                sQuery = sQuery + " cGST_Sections_" + iYearId.ToString();
                sQuery += " ADD [iNatureOfDocument] int NOT NULL CONSTRAINT DF_cGST_Sections_iNatureOfDocument DEFAULT(1)'";
                sQuery += " EXEC(@SQLString)";
                sQuery += "END";
                iResult = objDatabase.ExecuteNonQuery(CommandType.Text, sQuery);
                #endregion

                // Renames the section name 'Advanced Tax' to 'Advance Tax' in this year's sections
                // table on every call. Renamed rows no longer match, so repeats change nothing,
                // and a missing table skips the update through the IF EXISTS test.
                sQuery = @"DECLARE @SQLString NVARCHAR(MAX)  IF EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'cGST_Sections_" + iYearId.ToString() + @"')  BEGIN
                    Set @SQLString = 'UPDATE cGST_Sections_" + iYearId.ToString() + @" set sSectionName=''Advance Tax'' where sSectionName=''Advanced Tax'''
                    EXEC(@SQLString)  
                END";
                iResult = objDatabase.ExecuteNonQuery(CommandType.Text, sQuery);
                
                // Logged only when every migration batch completed.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " ReIndexDataBase : Done");
            }
            catch (Exception ex)
            {
                // Not rethrown, so EnableGST still runs ProcedureCreation. A procedure dropped
                // before the failing statement is recreated there against the table as it then
                // stands.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " ReIndexDataBase : " + ex.Message);
                sErrormsg = ex.Message;
            }
        }
        #endregion
    }
}
