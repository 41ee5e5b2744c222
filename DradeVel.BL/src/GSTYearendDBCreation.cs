/*
 * Builds the per-year GST objects in a SQL Server database and seeds them from an earlier year.
 * These are tables, stored procedures and views whose names end in a year id suffix such as _13.
 * GSTYearend drives the year-end path: it looks up the current year from the company id and the
 * next year from the company id plus one, then calls the tables, procedures, views and e-invoice
 * view steps in that order against one Database object. The _Newcopmany/_Newcompany methods repeat
 * the table, procedure and view steps for a target year seeded from a given last year, sending
 * each statement through BL_Registry with the company id. Each step builds T-SQL text by
 * concatenation, guards most CREATE statements with an existence check, and catches its own
 * exceptions, logging the failing statement and message to GSTYearend.log.
 */
using Focus.Common.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System;
using System.Linq;
using System.Data;

namespace DradeVel.BL
{
    /// <summary>
    /// Holds no fields, so nothing is shared between calls. The year-end methods work on the
    /// Database passed in, and the new-company methods create their own BL_Registry per call, so
    /// one instance can serve any number of companies.
    /// </summary>
    public class GSTYearendDBCreation
    {
        /// <summary>
        /// Nothing to initialise. TablesCreationYearWise, ProcedureCreationYearWise and
        /// Einvoice_Views_YearWise are static and need no instance. GSTYearend,
        /// ViewsCreationYearWise and the new-company methods are instance methods.
        /// </summary>
        public GSTYearendDBCreation()
        {
        }

      /// <summary>
      /// Rolls the GST schema and settings forward from the year of iCompId to the year of iCompId
      /// + 1. Returns the e-invoice view step's message, or an empty string when GST is not set up
      /// or an error is caught.
      /// </summary>
      public string GSTYearend(int iCompId, Database objDB)
        {
            // Both are set before any step runs and are then passed unchanged to all four steps as
            // the target year id and target company code. The current year id is looked up
            // separately and passed alongside them as the source year.
            int iNextYearId; string sNextYearCode;
            // Collect the messages the steps hand back. A step returns an empty string when it
            // finishes its try block, or the exception text from its catch (ViewsCreationYearWise
            // returns empty even then).
            string sScheme1 = "";
            string sScheme3 = "";
            try
            {
                // Every entry in this class goes to the same GSTYearend.log, each prefixed with
                // the local date and time. A single run therefore reads top to bottom in step
                // order: ids, then each step's success line or its failing statement and error.
                FConvert.LogFile("GSTYearend.log", DateTime.Now.ToString() + " GST-Current year Company id: " + iCompId.ToString());
                // This id is the source year. The copy statements read from tables suffixed with
                // it, and the view clones replace "_" plus this id with "_" plus the next id in
                // the view text.
                int iCurrentYearId = FConvert.GetYearId(iCompId);
                // The next year's id and code are looked up by company id + 1, so the next year is
                // treated as the company id that follows the current one.
                iNextYearId = FConvert.GetYearId(iCompId + 1);
                FConvert.LogFile("GSTYearend.log", DateTime.Now.ToString() + " GST-Next year id: " + iNextYearId.ToString());
                // This code is handed to TablesCreationYearWise, which doubles any single quote in
                // it and writes it into the new cGST_Preferences row as sCompanyCode. A null code
                // is written as an empty string there.
                sNextYearCode = FConvert.CompanyCodeFromId(iCompId + 1);
                FConvert.LogFile("GSTYearend.log", DateTime.Now.ToString() + " GST-Next year Company code: " + sNextYearCode);

                // An exact-name lookup in INFORMATION_SCHEMA.TABLES. The result has one row when
                // the table exists and none when it does not, so only the row count below matters.
                string sqr1 = "SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME='cGST_Preferences'";
                DataSet dset = objDB.ExecuteDataSet(CommandType.Text, sqr1);
                // The rollover runs only when cGST_Preferences exists, meaning GST is set up in
                // this database. Otherwise it does nothing and returns an empty string.
                if (dset != null && dset.Tables[0].Rows.Count > 0)
                {
                    FConvert.LogFile("GSTYearend.log", DateTime.Now.ToString() + " GST-TablesCreationYearWise start");
                    // Tables must exist before the procedures and views that refer to them are
                    // created.
                    sScheme1 = TablesCreationYearWise(objDB, iNextYearId, sNextYearCode, iCompId + 1, iCurrentYearId);
                    // Each step catches its own errors and returns a message, and those messages
                    // are overwritten. Only the last call's result is returned. A failure in an
                    // earlier step shows up only in GSTYearend.log.
                    sScheme3 = ProcedureCreationYearWise(objDB, iNextYearId, sNextYearCode, iCompId + 1, iCurrentYearId);
                    sScheme3 = ViewsCreationYearWise(objDB, iNextYearId, sNextYearCode, iCompId + 1, iCurrentYearId);
                    sScheme3 = Einvoice_Views_YearWise(objDB, iNextYearId, sNextYearCode, iCompId + 1, iCurrentYearId);
                    return sScheme3;
                }
                return "";
            }
            catch (Exception ex)
            {
                // Reached when the id lookups, the existence query, or anything not caught inside
                // a step throws. The message is logged, and the caller gets an empty string, the
                // same value as the not-set-up case and a fully successful run, so the log is the
                // only way to tell them apart.
                FConvert.LogFile("GSTYearend.log", DateTime.Now.ToString() + " GSTYearend : " + ex.Message);
                return "";
            }
        }

        /// <summary>
        /// Creates the next year's GST tables if they are missing, then copies sections, account
        /// mappings, preferences and e-invoice mappings from the current year, and recreates the
        /// e-invoice views under the next year's suffix. Returns an empty string on success or the
        /// exception message on failure.
        /// </summary>
        public static string TablesCreationYearWise(Database objDatabase, int iNextYearId, string sComcode, int iCompId, int iCurrentYearid)
        {
            // Reassigned just before each statement runs, so when an exception reaches the catch
            // it holds the text of the statement that was built last. That text is what gets
            // logged.
            string sqr1 = "";
            try
            {
                // Used only once, to turn today's date into the integer stored as iCreatedDate and
                // iModifiedDate in the new preferences row.
                BL_DateTime blObj_DateTime = new BL_DateTime();

                // Coding For GSTR 1 
                sqr1 = "DECLARE @SQLString NVARCHAR(MAX) IF  NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'cGST_Sections_" + iNextYearId.ToString() + "') BEGIN Set @SQLString = 'CREATE TABLE cGST_Sections_" + iNextYearId.ToString() + "(iSId[int] NOT NULL, sRetrunName[varchar](50) NOT NULL, sSectionName [varchar](100) NOT NULL,iNatureOfDocument [int] NOT NULL, iVoucherType [int] NOT NULL,bBTypeselection [bit] NOT NULL ,[bCreateExtrafieldsIndiffTab] [bit] NOT NULL,[bEWaybill] [bit] NOT NULL,[bValidateGSTIN] bit NOT NULL DEFAULT(0),CONSTRAINT PK_cGST_Sections_" + iNextYearId.ToString() + "_iSId PRIMARY KEY(iSId))'EXEC(@SQLString)END";
                // Each CREATE TABLE sits inside IF NOT EXISTS on INFORMATION_SCHEMA.TABLES and
                // runs through EXEC of a string. A rerun for the same year therefore skips tables
                // that already exist instead of failing. Example for next id 13: the guard checks
                // cGST_Sections_13, and the key is named PK_cGST_Sections_13_iSId.
                int iExe = objDatabase.ExecuteNonQuery(CommandType.Text, sqr1);

                // Sections must be created before this table because of the foreign key on iSId.
                sqr1 = "DECLARE @SQLString NVARCHAR(MAX) IF  NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'cGST_Sectiondetails_" + iNextYearId.ToString() + "') BEGIN Set @SQLString = 'CREATE TABLE cGST_Sectiondetails_" + iNextYearId.ToString() + "(iSDId[int] NOT NULL, iSId[int] NOT NULL, sParameterName[varchar](50) NOT NULL, sFocusFieldName[varchar](100), sColumn[nvarchar](60) NOT NULL, sTableName[nvarchar](60), sTablePkey[nvarchar](60), sJoinTableName[nvarchar](60), sJoinPKey[nvarchar](60), iHBSFM [int] NOT NULL, [bCustField] [bit] NOT NULL,CONSTRAINT PK_cGST_Sectiondetails_" + iNextYearId.ToString() + "_iSDId PRIMARY KEY(iSDId), CONSTRAINT FK_cGST_Sectiondetails_" + iNextYearId.ToString() + "_iSId FOREIGN KEY(iSId) REFERENCES cGST_Sections_" + iNextYearId.ToString() + "(iSId))'EXEC(@SQLString)END";
                iExe = objDatabase.ExecuteNonQuery(CommandType.Text, sqr1);

                // This table is created with no primary key and with nullable columns. Only its
                // foreign key on iSId ties its rows to cGST_Sections of the same year.
                sqr1 = "DECLARE @SQLString NVARCHAR(MAX) IF  NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'cGST_SectionAccountdetails_" + iNextYearId.ToString() + "') BEGIN Set @SQLString = 'Create table cGST_SectionAccountdetails_" + iNextYearId.ToString() + " (iSAId int,iSId int,sParameterName varchar(50),iDrAccount int,iCrAccount int, CONSTRAINT FK_cGST_SectionAccountdetails_" + iNextYearId.ToString() + "_iSId FOREIGN KEY(iSId) REFERENCES cGST_Sections_" + iNextYearId.ToString() + "(iSId))'EXEC(@SQLString)END";
                iExe = objDatabase.ExecuteNonQuery(CommandType.Text, sqr1);

                // Coding For GSTR 2 - DataNA
                sqr1 = "DECLARE @SQLString NVARCHAR(MAX) IF  NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'tGST_DataNA_" + iNextYearId.ToString() + " ') BEGIN " +
                         "Declare @ID int set @ID = " + iNextYearId.ToString();
                // cast(@ID as varchar(3)) holds at most three digits. A year id of 1000 or more
                // overflows this cast and the statement fails.
                sqr1 += "Set @SQLString = 'CREATE TABLE tGST_DataNA_'+ cast(@ID as varchar(3)) + '(iDNAId [INT] NOT NULL,iMonth [INT] NOT NULL,iUserId [INT], iCreatedDate [INT] NOT NULL,\r\n" +
                                                  "iCreatedTime [INT] NOT NULL,CONSTRAINT PK_tGST_DataNAtGST_DataNA_'+ cast(@ID as varchar(3)) + '_iDNAId PRIMARY KEY(iDNAId))' EXEC(@SQLString)END";
                // The guard's table name has a space before its closing quote. SQL Server ignores
                // trailing spaces when comparing strings with =, so it still matches
                // tGST_DataNA_<id>. Here the table and key names are built inside the dynamic SQL
                // from @ID, not in C#.
                iExe = objDatabase.ExecuteNonQuery(CommandType.Text, sqr1);

                // tGST_DataNA must already exist, because of the foreign key on iDNAId.
                sqr1 = "DECLARE @SQLString NVARCHAR(MAX) IF  NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'tGST_DataNADetails_" + iNextYearId.ToString() + "') BEGIN " +
                          "Declare @ID int set @ID = " + iNextYearId.ToString();
                // Same pattern as the DataNA header table: @ID is set from the C# value and cast
                // to text inside the dynamic SQL to form the table, primary key and foreign key
                // names.
                sqr1 += "Set @SQLString = 'CREATE TABLE tGST_DataNADetails_'+ cast(@ID as varchar(3)) + '(iBodyId [INT] NOT NULL, iDNAId [INT] NOT NULL, \r\n" +
                                                    "sBillNo [VARCHAR](20) NOT NULL, iBillDate [INT] NOT NULL,iVendor [INT] NOT NULL,sGSTIN [VARCHAR](20) NOT NULL, sBusinessType [VARCHAR](20) NOT NULL,\r\n" +
                                                    "iProduct [INT] NOT NULL,sHSNSAC [VARCHAR](20) NOT NULL,fINVValue Decimal(18,2) NOT NULL,\r\n" +
                                                    "fTaxableValue Decimal(18,2) NOT NULL,fCGST Decimal(18,2) NOT NULL,fSGST Decimal(18,2) NOT NULL,\r\n" +
                                                    "fIGST Decimal(18,2) NOT NULL,fCess Decimal(18,2) NOT NULL,iVoucherPost [INT] Default (0),sFillingstatus [VARCHAR](60) NOT NULL,\r\n" +
                                                    "CONSTRAINT PK_tGST_DataNADetails_'+ cast(@ID as varchar(3)) + '_iBodyId PRIMARY KEY(iBodyId), CONSTRAINT FK_tGST_DataNADetails_'+ cast(@ID as varchar(3)) + '_iDNAId FOREIGN KEY(iDNAId) REFERENCES tGST_DataNA_'+ cast(@ID as varchar(3)) + '(iDNAId))' EXEC(@SQLString)END";
                // The DataNA pair is only created here. Neither this method nor the new-company
                // one copies any DataNA rows, so the new year starts with both tables empty.
                iExe = objDatabase.ExecuteNonQuery(CommandType.Text, sqr1);

                // Code For GST Einvoice Schema

                sqr1 = "DECLARE @SQLString NVARCHAR(MAX) IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'cGST_EInvoiceSections_" + iNextYearId.ToString() + "') BEGIN Set @SQLString = 'CREATE TABLE [dbo].[cGST_EInvoiceSections_" + iNextYearId.ToString() +
                    "](iEInvoiceSId [int] NOT NULL,iVoucherType [int] NOT NULL,CONSTRAINT PK_cGST_EInvoiceSections_" + iNextYearId.ToString() + "_iEInvoiceSId PRIMARY KEY(iEInvoiceSId))' EXEC(@SQLString)END";
                // The table is created in dbo explicitly. Its key iEInvoiceSId is the column that
                // the e-invoice details table's foreign key references.
                iExe = objDatabase.ExecuteNonQuery(CommandType.Text, sqr1);

                sqr1 = "DECLARE @SQLString NVARCHAR(MAX) IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'cGST_EInvoiceSectiondetails_" + iNextYearId.ToString() +
                    "') BEGIN Set @SQLString = 'CREATE TABLE [dbo].[cGST_EInvoiceSectiondetails_" + iNextYearId.ToString() + "](iEInvoiceSDId[int] NOT NULL, iEInvoiceSId[int] NOT NULL, sEInvoiceName[varchar](100) NOT NULL,sEInvoiceColumn[varchar](60) NOT NULL, sFocusFieldName[varchar](100), sColumn[nvarchar](60) NOT NULL,sFocusMasterFieldName[varchar](100), sMasterColumn[nvarchar](60) NOT NULL,sTableName[nvarchar](60), sTablePkey[nvarchar](60), sJoinTableName[nvarchar](60), sJoinPKey[nvarchar](60), iHBSFM [int] NOT NULL,iBDSIPRE [int] NOT NULL,iDataType [int] NOT NULL,iMasterLink [int] NOT NULL,iMasterDataType [int] NOT NULL,sDefaultValue[nvarchar](2000), CONSTRAINT PK_cGST_EInvoiceSectiondetails_" + iNextYearId.ToString() + "_iEInvoiceSDId PRIMARY KEY(iEInvoiceSDId),CONSTRAINT FK_cGST_EInvoiceSectiondetails_" + iNextYearId.ToString() + "_iEInvoiceSId FOREIGN KEY(iEInvoiceSId) REFERENCES cGST_EInvoiceSections_" + iNextYearId.ToString() + "(iEInvoiceSId))' EXEC(@SQLString)END";
                // If none of the statements so far threw, all seven per-year tables now exist for
                // the next year: three section tables, two DataNA tables and two e-invoice tables.
                // This holds whether or not any rows are copied below.
                iExe = objDatabase.ExecuteNonQuery(CommandType.Text, sqr1);

                // The gate reads the source year (the current id), not the target. A company whose
                // current year has no GST preferences row gets the empty next-year tables but no
                // copied configuration.
                string sqr = "select * from cGST_Preferences where iYearId=" + iCurrentYearid.ToString();
                DataSet dsetExists = objDatabase.ExecuteDataSet(CommandType.Text, sqr);
                // The INSERT ... SELECT copies below have no existence guard. Running this a
                // second time for the same year fails on the primary keys, and the catch then
                // stops every later step.
                if (dsetExists != null)
                {
                    // Nothing is copied forward unless the current year has a preferences row. The
                    // empty tables created above stay in place either way.
                    if (dsetExists.Tables[0].Rows.Count > 0)
                    {
                        // The copies run parent before child. Sections go first because
                        // Sectiondetails and SectionAccountdetails have foreign keys on iSId. The
                        // copy keeps iSId values, so the child rows still match their parents.
                        sqr1 = "DECLARE @SQLString NVARCHAR(MAX) Declare @iNextYear int Declare @iCurrentYear int set @iNextYear = " + iNextYearId.ToString() + " set @iCurrentYear = " + iCurrentYearid.ToString() + " Set @SQLString = 'INSERT INTO cGST_Sections_' + cast(@iNextYear as varchar(3)) + '(iSId, sRetrunName, sSectionName, iNatureOfDocument, iVoucherType, bBTypeselection, bCreateExtrafieldsIndiffTab, bEWaybill,bValidateGSTIN) SELECT iSId, sRetrunName, sSectionName, iNatureOfDocument, iVoucherType, bBTypeselection, bCreateExtrafieldsIndiffTab, bEWaybill,bValidateGSTIN FROM cGST_Sections_'+ cast(@iCurrentYear as varchar(3))+'' EXEC(@SQLString)";
                        // Both table names are built inside the dynamic SQL from @iNextYear and
                        // @iCurrentYear. Example with 12 and 13: rows are read from
                        // cGST_Sections_12 and written to cGST_Sections_13. All nine columns are
                        // listed on both sides, bValidateGSTIN included.
                        iExe = objDatabase.ExecuteNonQuery(CommandType.Text, sqr1);

                        sqr1 = "DECLARE @SQLString NVARCHAR(MAX) Declare @iNextYear int Declare @iCurrentYear int set @iNextYear= " + iNextYearId.ToString() + " set @iCurrentYear= " + iCurrentYearid.ToString() + " Set @SQLString ='INSERT INTO cGST_Sectiondetails_'+ cast(@iNextYear as varchar(3)) + '(iSDId,iSId,sParameterName,sFocusFieldName,sColumn,sTableName,sTablePkey,sJoinTableName,sJoinPKey,iHBSFM,bCustField) SELECT iSDId,iSId,sParameterName,sFocusFieldName,sColumn,sTableName,sTablePkey,sJoinTableName,sJoinPKey,iHBSFM,bCustField FROM cGST_Sectiondetails_'+ cast(@iCurrentYear as varchar(3))+'' EXEC(@SQLString)";
                        // iSDId values are kept as well as iSId, so the new table's primary key
                        // holds exactly the detail ids of the source year. Any later insert
                        // through pGST_Sectiondetails must supply an id that is not already used.
                        iExe = objDatabase.ExecuteNonQuery(CommandType.Text, sqr1);

                        sqr1 = "DECLARE @SQLString NVARCHAR(MAX) Declare @iNextYear int Declare @iCurrentYear int set @iNextYear= " + iNextYearId.ToString() + " set @iCurrentYear= " + iCurrentYearid.ToString() + " Set @SQLString ='INSERT INTO cGST_SectionAccountdetails_'+ cast(@iNextYear as varchar(3)) + '(iSAId,iSId,sParameterName,iDrAccount,iCrAccount) SELECT iSAId,iSId,sParameterName,iDrAccount,iCrAccount FROM cGST_SectionAccountdetails_'+ cast(@iCurrentYear as varchar(3))+'' EXEC(@SQLString)";
                        // Every account mapping row is copied as is, keeping the same iDrAccount
                        // and iCrAccount for each section and parameter name. Because the table
                        // has no key, each source row becomes exactly one target row.
                        iExe = objDatabase.ExecuteNonQuery(CommandType.Text, sqr1);

                        // The creation date is stored as the integer that BL_DateTime makes from
                        // today's date. The same value is also written as the modified date.
                        int iCreatedDate = blObj_DateTime.StringToIntDate(DateTime.Now.ToString("yyyy-MM-dd"));
                        // The new preferences row is built from the current year's row. iCDId is
                        // incremented by one, and sAccountingYear is moved on by taking its last
                        // four characters as the start year. Example: "2023-2024" becomes
                        // "2024-2025". This depends on sAccountingYear ending in a four-digit
                        // year.
                        sqr1 = "Declare @iCompanyId int,@sCompanyCode nvarchar(12),@iNextYear int,@iCurrentYear int,@iCreatedDate bigint  set @iCompanyId = " + iCompId.ToString() + " set @sCompanyCode='" + (sComcode ?? "").Replace("'", "''") + "' set @iNextYear= " + iNextYearId.ToString() + " set @iCurrentYear= " + iCurrentYearid.ToString() + " set @iCreatedDate= " + iCreatedDate.ToString() + " INSERT INTO cGST_Preferences(iCDId,iCompanyId,sCompanyCode,sCompanyName,sLegalName,sAccountingYear,iYearId,iTag,sGSTIN,iGSTRegistrationDate,sTIN,iStateName,sStateCode,fAggregateTurnOverLFY,fAggregateTurnOverAprJun,sCompDtlsPAN,iTypeofTaxpayers,iShippingDetails,iShipAddIsASeperateMaster,bTypeofSignature,sPAN,iAadharNo,iProductVersion,bITConCapitalGoods,bEcom_etin,iEComOperatorAsASeparateMaster,bB2CData,sEtinAsExtraField,sNameoftheBank,sBranch,iAccountNo,bTaxRatesPopup,iCreatedDate,iModifiedDate,sAutoUpdateTime,sPatchVersion,bRCMcalculate,bSelfInvoicesPosted,bRCMMonthlycalculate,bMonthlySelfInvoicesPosted,iRCMMonthlyAppDate,sPIN,bReportUOM,bInvNoValidate,bValidations,bISD,sISDNo,bGSTINValidate,bShipMasterValidateGSTIN,sOLDGSTIN,iOLDStateName,sOLDStateCode,iEmailJSON,iCNDNdelinkdate,beInvHSNWise,bEWBValuesFromEINV)SELECT iCDId+1,@iCompanyId,@sCompanyCode,sCompanyName,sLegalName,RIGHT(sAccountingYear,4)+'-'+CAST(RIGHT(sAccountingYear,4)+1 AS NVARCHAR(4)),@iNextYear,iTag,sGSTIN,iGSTRegistrationDate,sTIN,iStateName,sStateCode,fAggregateTurnOverLFY,fAggregateTurnOverAprJun,sCompDtlsPAN,iTypeofTaxpayers,iShippingDetails,iShipAddIsASeperateMaster,bTypeofSignature,sPAN,iAadharNo,iProductVersion,bITConCapitalGoods,bEcom_etin,iEComOperatorAsASeparateMaster,bB2CData,sEtinAsExtraField,sNameoftheBank,sBranch,iAccountNo,bTaxRatesPopup,@iCreatedDate,@iCreatedDate,sAutoUpdateTime,sPatchVersion,bRCMcalculate,bSelfInvoicesPosted,bRCMMonthlycalculate,bMonthlySelfInvoicesPosted,iRCMMonthlyAppDate,sPIN,bReportUOM,bInvNoValidate,bValidations,bISD,sISDNo,bGSTINValidate,bShipMasterValidateGSTIN,sOLDGSTIN,iOLDStateName,sOLDStateCode,iEmailJSON,iCNDNdelinkdate,beInvHSNWise,bEWBValuesFromEINV FROM cGST_Preferences where iYearId=@iCurrentYear";
                        // iCompanyId and sCompanyCode come from the arguments, not the source row,
                        // so the new row belongs to the next company. @sCompanyCode is
                        // nvarchar(12), and a longer code is cut to twelve characters on
                        // assignment. Example: source iCDId 7 gives 8. If the current year has
                        // several preferences rows, each is copied with its own iCDId + 1.
                        iExe = objDatabase.ExecuteNonQuery(CommandType.Text, sqr1);

                        // EInvoiceSections must be filled before EInvoiceSectiondetails because of
                        // the foreign key on iEInvoiceSId.
                        sqr1 = "DECLARE @SQLString NVARCHAR(MAX) Declare @iNextYear int Declare @iCurrentYear int set @iNextYear = " + iNextYearId.ToString() + " set @iCurrentYear = " + iCurrentYearid.ToString() + " Set @SQLString = 'INSERT INTO cGST_EInvoiceSections_' + cast(@iNextYear as varchar(3)) + '(iEInvoiceSId, iVoucherType) SELECT iEInvoiceSId, iVoucherType FROM cGST_EInvoiceSections_'+ cast(@iCurrentYear as varchar(3))+'' EXEC(@SQLString)";
                        // Only the two columns of the header table exist, and ids are kept. The
                        // details copy below therefore still finds each iEInvoiceSId in the new
                        // year.
                        iExe = objDatabase.ExecuteNonQuery(CommandType.Text, sqr1);

                        sqr1 = "DECLARE @SQLString NVARCHAR(MAX) Declare @iNextYear int Declare @iCurrentYear int set @iNextYear = " + iNextYearId.ToString() + " set @iCurrentYear = " + iCurrentYearid.ToString() + " Set @SQLString = 'INSERT INTO cGST_EInvoiceSectiondetails_' + cast(@iNextYear as varchar(3)) + '(iEInvoiceSDId,iEInvoiceSId,sEInvoiceName,sEInvoiceColumn,sFocusFieldName,sColumn,sFocusMasterFieldName,sMasterColumn,sTableName,sTablePkey,sJoinTableName,sJoinPKey,iHBSFM,iBDSIPRE,iDataType,iMasterLink,iMasterDataType,sDefaultValue) SELECT iEInvoiceSDId,iEInvoiceSId,sEInvoiceName,sEInvoiceColumn,sFocusFieldName,sColumn,sFocusMasterFieldName,sMasterColumn,sTableName,sTablePkey,sJoinTableName,sJoinPKey,iHBSFM,iBDSIPRE,iDataType,iMasterLink,iMasterDataType,sDefaultValue FROM cGST_EInvoiceSectiondetails_'+ cast(@iCurrentYear as varchar(3))+'' EXEC(@SQLString)";
                        // All eighteen columns are copied unchanged, including the field mapping
                        // names and sDefaultValue. The new year's e-invoice mapping is therefore
                        // identical to the current one until edited.
                        iExe = objDatabase.ExecuteNonQuery(CommandType.Text, sqr1);


                        // vGST_EInvoicePreferences is excluded, so only the year-specific
                        // e-invoice views are cloned.
                        string sqr2 = "select name from sys.objects where name like '%vGST_EInvoice%' and type ='V' and name != 'vGST_EInvoicePreferences'";
                        // The LIKE pattern is not tied to a year, so the list holds the e-invoice
                        // views of every year present in the database, apart from the preferences
                        // view named in the filter.
                        DataSet dset = objDatabase.ExecuteDataSet(CommandType.Text, sqr2);
                        if (dset != null)
                        {
                            if (dset.Tables[0].Rows.Count > 0)
                            {
                                // Views are handled one at a time in the order the query returns
                                // them. Each is read and re-created before the next is read, so a
                                // failure leaves the earlier clones in place.
                                for (int i = 0; i < dset.Tables[0].Rows.Count; i++)
                                {
                                    string sViewName = string.Empty;
                                    sViewName = dset.Tables[0].Rows[i][0].ToString();
                                    // sp_helptext returns the definition split into rows. The rows
                                    // are joined with nothing in between, so the text is rebuilt
                                    // as it was stored.
                                    string sql2 = "sp_helptext '" + sViewName.Replace("'", "''") + "'";
                                    // The view name is quoted, with any single quote doubled.
                                    // sp_helptext returns its text in a one-column result, and
                                    // that column is read by index 0 below.
                                    DataSet dset2 = objDatabase.ExecuteDataSet(CommandType.Text, sql2);
                                    if (dset2 != null)
                                    {
                                        if (dset2.Tables[0].Rows.Count > 0)
                                        {
                                            string Binding_Query = string.Empty;
                                            for (int rowindex = 0; rowindex < dset2.Tables[0].Rows.Count; rowindex++)
                                            {
                                                Binding_Query += dset2.Tables[0].Rows[rowindex][0].ToString();
                                            }

                                            string sYearName;
                                            string sYearName2;
                                            sYearName = "_" + iCurrentYearid.ToString();
                                            sYearName2 = "_" + iNextYearId.ToString();
                                            // Every occurrence of "_<current id>" in the view text
                                            // is rewritten, so any other object name or literal in
                                            // the view that happens to contain that substring is
                                            // rewritten too. Example: current 12, next 13 turns
                                            // cGST_Sections_12 into cGST_Sections_13, and also
                                            // turns _120 into _130.
                                            string Binding_Query2 = Binding_Query.Replace(sYearName, sYearName2);
                                            sqr1 = Binding_Query2;
                                            // The rewritten text still begins with CREATE VIEW
                                            // under the next-year name, so this executes as a new
                                            // view. If that view already exists, the statement
                                            // throws and the catch ends the whole method.
                                            iExe = objDatabase.ExecuteNonQuery(CommandType.Text, sqr1);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                FConvert.LogFile("GSTYearend.log", DateTime.Now.ToString() + " GST year wise tables successfully created");
                return "";
            }
            catch (Exception ex)
            {
                // The statement that failed is logged along with the error message, so a failed
                // step can be found and rerun by hand.
                FConvert.LogFile("GSTYearend.log", DateTime.Now.ToString() + " TablesCreationYearWise : " + sqr1);
                FConvert.LogFile("GSTYearend.log", DateTime.Now.ToString() + " TablesCreationYearWise : " + ex.Message);
                // The statements are not wrapped in a transaction, so everything executed before
                // the failure stays in the database. GSTYearend still goes on to the procedure,
                // view and e-invoice view steps after this message comes back.
                return ex.Message;
            }
        }

        /// <summary>
        /// Creates the next year's insert/update procedures for the three section tables and the
        /// GSTR1 custom-field lookup, but only where each is missing. Returns an empty string on
        /// success or the exception message on failure.
        /// </summary>
        public static string ProcedureCreationYearWise(Database objDatabase, int iNextYearId, string sComcode, int iCompId, int iCurrentYearid)
        {
            // Holds the last statement built, for the catch to log. Each procedure statement is a
            // whole batch that checks for, builds and creates one procedure.
            string sqr1 = "";
            try
            {
                // The procedure body is built as a T-SQL string. Quotes are doubled at each level,
                // so '''+ 'insert' +''' becomes the literal 'insert' in the created procedure.
                // These procedures take no bValidateGSTIN parameter, so that column is never set
                // by them.
                sqr1 = "Declare @iYearId int set @iYearId = " + iNextYearId.ToString() + " IF NOT EXISTS(SELECT 1 FROM sys.procedures WHERE object_id = OBJECT_ID(N'dbo.pGST_Sections_'+cast(@iYearId as varchar(3))+''))\r\n                BEGIN\r\n                    Declare @nSqlString nvarchar(max)\r\n                    Set @nSqlString = 'CREATE PROCEDURE [dbo].[pGST_Sections_'+cast(@iYearId as varchar(3))+']\r\n                    (\r\n                    @sOperation             nvarchar(100),                    \r\n                    @iSId\t\t\t\t\tint,\r\n                    @sRetrunName            nvarchar(50),\r\n                    @sSectionName           nvarchar(100),\r\n                    @iNatureOfDocument      int,\r\n                    @iVoucherType           int,\r\n                    @bBTypeselection        bit,\r\n                    @bCreateExtrafieldsIndiffTab bit,\r\n                    @bEWaybill bit,\r\n                    @iErrorNo               INT = 0 OUTPUT,\r\n                    @sErrorMsg              VARCHAR(500) OUTPUT\r\n                    )\r\n                    AS\r\n                    BEGIN\r\n                        BEGIN TRY\r\n                            BEGIN\r\n                                IF(@sOperation = '''+ 'insert' +''')\r\n                                BEGIN\r\n                                    INSERT INTO cGST_Sections_'+cast(@iYearId as varchar(3))+'\r\n                                     (iSId,sRetrunName,sSectionName,iNatureOfDocument,iVoucherType,bBTypeselection,bCreateExtrafieldsIndiffTab,bEWaybill)\r\n                                    VALUES\r\n                                     (@iSId,@sRetrunName,@sSectionName,@iNatureOfDocument,@iVoucherType,@bBTypeselection,@bCreateExtrafieldsIndiffTab,@bEWaybill)\r\n                                    IF @@ERROR = 0\r\n                                    BEGIN\r\n                                        SET @iSId =@@IDENTITY\r\n                                    END\r\n                                END\r\n                                ELSE IF(@sOperation = '''+ 'update' +''')\r\n                                BEGIN\r\n                                    UPDATE cGST_Sections_'+cast(@iYearId as varchar(3))+'\r\n                                    SET\r\n\t\t\t\t\t\t\t\t\tsRetrunName=@sRetrunName, sSectionName=@sSectionName,iNatureOfDocument=@iNatureOfDocument, iVoucherType=@iVoucherType, bBTypeselection=@bBTypeselection, \r\n                                    bCreateExtrafieldsIndiffTab=@bCreateExtrafieldsIndiffTab,bEWaybill=@bEWaybill where iSId = @iSId\r\n                                END\r\n                            END\r\n                        END TRY\r\n                        BEGIN CATCH\r\n                            SET NOCOUNT OFF\r\n                            SET @sErrorMsg = ISNULL(@sErrorMsg, '''+ '' +''') + '''+ 'pGST_Sections_'+cast(@iYearId as varchar(3))+'' +'''\r\n                            SET @sErrorMsg = @sErrorMsg + '''+ '[ErrorNo: ' +''' + CAST(ERROR_NUMBER() as varchar(10)) + '''+'] Error Message: '+''' + ERROR_MESSAGE()\r\n                            SET @iErrorNo = ERROR_NUMBER()\r\n                        END CATCH\r\n                    END'\r\n                    Print @nSqlString\r\n                    EXEC sp_executesql @nSqlString\r\n                END";
                // CREATE PROCEDURE must be the only statement in its batch. So the outer batch
                // checks sys.procedures through OBJECT_ID and only then runs the procedure text
                // with sp_executesql, and Print only echoes that text as a message. Inside the
                // created procedure, @sOperation other than insert or update does nothing. Errors
                // are caught in the procedure and reported through @iErrorNo and @sErrorMsg rather
                // than raised, so callers must read those outputs.
                int iExe = objDatabase.ExecuteNonQuery(CommandType.Text, sqr1);

                sqr1 = "Declare @iYearId int set @iYearId = " + iNextYearId.ToString() + " IF NOT EXISTS(SELECT 1 FROM sys.procedures WHERE object_id = OBJECT_ID(N'dbo.pGST_Sectiondetails_'+cast(@iYearId as varchar(3))+''))\r\n                BEGIN\r\n                    Declare @nSqlString nvarchar(max)\r\n                    Set @nSqlString = 'CREATE PROCEDURE [dbo].[pGST_Sectiondetails_'+cast(@iYearId as varchar(3))+']\r\n                    (\r\n                    @sOperation             nvarchar(100), \r\n\t\t\t\t\t@iSDId                  int,\r\n                    @iSId\t\t\t\t\tint,\r\n                    @sParameterName         nvarchar(50),\r\n                    @sFocusFieldName        nvarchar(100),\r\n\t\t\t\t\t@sColumn\t\t\t\tnvarchar(100),\r\n\t\t\t\t\t@sTableName\t\t\t\tnvarchar(60),\r\n\t\t\t\t\t@sTablePkey\t\t\t\tnvarchar(60),\r\n\t\t\t\t\t@sJoinTableName\t\t\tnvarchar(60),\r\n\t\t\t\t\t@sJoinPKey\t\t\t\tnvarchar(60),\r\n                    @iHBSFM                 int,\r\n                    @bCustField              bit,\r\n                    @iErrorNo               INT = 0 OUTPUT,\r\n                    @sErrorMsg              VARCHAR(500) OUTPUT\r\n                    )\r\n                    AS\r\n                    BEGIN\r\n                        BEGIN TRY\r\n                            BEGIN\r\n                                IF(@sOperation = '''+ 'insert' +''')\r\n                                BEGIN\r\n                                    INSERT INTO cGST_Sectiondetails_'+cast(@iYearId as varchar(3))+'\r\n                                     (iSDId,iSId,sParameterName,sFocusFieldName,sColumn,sTableName, sTablePkey , sJoinTableName, sJoinPKey, iHBSFM, bCustField)\r\n                                    VALUES\r\n                                     (@iSDId,@iSId,@sParameterName,@sFocusFieldName,@sColumn,@sTableName,@sTablePkey , @sJoinTableName, @sJoinPKey, @iHBSFM, @bCustField)\r\n                                    IF @@ERROR = 0\r\n                                    BEGIN\r\n                                        SET @iSDId =@@IDENTITY\r\n                                    END\r\n                                END\r\n                                ELSE IF(@sOperation = '''+ 'update' +''')\r\n                                BEGIN\r\n                                    UPDATE cGST_Sectiondetails_'+cast(@iYearId as varchar(3))+'\r\n                                    SET\r\n\t\t\t\t\t\t\t\t\tiSId=@iSId,sParameterName=@sParameterName,sFocusFieldName=@sFocusFieldName,sColumn=@sColumn, sTableName=@sTableName, sTablePkey=@sTablePkey,\r\n                                    sJoinTableName=@sJoinTableName, sJoinPKey=@sJoinPKey, iHBSFM=@iHBSFM, bCustField=@bCustField \r\n\t\t\t\t\t\t\t\t\twhere iSDId = @iSDId\r\n                                END\r\n                            END\r\n                        END TRY\r\n                        BEGIN CATCH\r\n                            SET NOCOUNT OFF\r\n                            SET @sErrorMsg = ISNULL(@sErrorMsg, '''+ '' +''') + '''+ 'pGST_Sectiondetails_'+cast(@iYearId as varchar(3))+'' +'''\r\n                            SET @sErrorMsg = @sErrorMsg + '''+ '[ErrorNo: ' +''' + CAST(ERROR_NUMBER() as varchar(10)) + '''+'] Error Message: '+''' + ERROR_MESSAGE()\r\n                            SET @iErrorNo = ERROR_NUMBER()\r\n                        END CATCH\r\n                    END'\r\n                    Print @nSqlString\r\n                    EXEC sp_executesql @nSqlString\r\n                END";
                // The update branch rewrites every column except iSDId, iSId included, so a caller
                // can move a detail row to another section. The insert branch takes iSDId from the
                // caller, since the table defines no identity of its own.
                iExe = objDatabase.ExecuteNonQuery(CommandType.Text, sqr1);

                sqr1 = "Declare @iYearId int set @iYearId = " + iNextYearId.ToString() + " IF NOT EXISTS(SELECT 1 FROM sys.procedures WHERE object_id = OBJECT_ID(N'dbo.pGST_SectionAccountdetails_'+cast(@iYearId as varchar(3))+''))\r\n                BEGIN\r\n                    Declare @nSqlString nvarchar(max)\r\n                    Set @nSqlString = 'CREATE PROCEDURE [dbo].[pGST_SectionAccountdetails_'+cast(@iYearId as varchar(3))+']\r\n                    (\r\n                    @sOperation             nvarchar(100),\r\n\t\t\t\t\t@iSAId                  int,\r\n                    @iSId\t\t\t\t\tint,\r\n                    @sParameterName         nvarchar(50),\r\n                    @iDrAccount\t\t\t\tint,\r\n\t\t\t\t\t@iCrAccount\t\t\t\tint,\r\n                    @iErrorNo               INT = 0 OUTPUT,\r\n                    @sErrorMsg              VARCHAR(500) OUTPUT\r\n                    )\r\n                    AS\r\n                    BEGIN\r\n                        BEGIN TRY\r\n                            BEGIN\r\n                                IF(@sOperation = '''+ 'insert' +''')\r\n                                BEGIN\r\n                                    INSERT INTO cGST_SectionAccountdetails_'+cast(@iYearId as varchar(3))+'\r\n                                     (iSAId,iSId,sParameterName,iDrAccount,iCrAccount)\r\n                                    VALUES\r\n                                     (@iSAId,@iSId,@sParameterName,@iDrAccount,@iCrAccount)\r\n                                    IF @@ERROR = 0\r\n                                    BEGIN\r\n                                        SET @iSAId =@@IDENTITY\r\n                                    END\r\n                                END\r\n                                ELSE IF(@sOperation = '''+ 'update' +''')\r\n                                BEGIN\r\n                                    UPDATE cGST_SectionAccountdetails_'+cast(@iYearId as varchar(3))+'\r\n                                    SET\r\n\t\t\t\t\t\t\t\t\tiSId=@iSId,sParameterName=@sParameterName,iDrAccount=@iDrAccount,iCrAccount=@iCrAccount\r\n\t\t\t\t\t\t\t\t\twhere iSAId = @iSAId\r\n                                END\r\n                            END\r\n                        END TRY\r\n                        BEGIN CATCH\r\n                            SET NOCOUNT OFF\r\n                            SET @sErrorMsg = ISNULL(@sErrorMsg, '''+ '' +''') + '''+ 'pGST_SectionAccountdetails_'+cast(@iYearId as varchar(3))+'' +'''\r\n                            SET @sErrorMsg = @sErrorMsg + '''+ '[ErrorNo: ' +''' + CAST(ERROR_NUMBER() as varchar(10)) + '''+'] Error Message: '+''' + ERROR_MESSAGE()\r\n                            SET @iErrorNo = ERROR_NUMBER()\r\n                        END CATCH\r\n                    END'\r\n                    Print @nSqlString\r\n                    EXEC sp_executesql @nSqlString\r\n                END";
                // The insert and update pair is keyed on iSAId. Because this table has no primary
                // key, the update changes every row carrying that iSAId, and more than one can
                // exist.
                iExe = objDatabase.ExecuteNonQuery(CommandType.Text, sqr1);

                // Returns bCustField for a GSTR1 field name. TOP(1) makes the result a single row
                // even when several sections match.
                sqr1 = "Declare @iYearId int set @iYearId = " + iNextYearId.ToString() + " IF NOT EXISTS(SELECT 1 FROM sys.procedures WHERE object_id = OBJECT_ID(N'dbo.pGST_GetCustData_'+cast(@iYearId as varchar(3))+''))\r\n                                BEGIN\r\n                                    Declare @nSqlString nvarchar(max)\r\n                                    Set @nSqlString = 'CREATE PROCEDURE pGST_GetCustData_'+cast(@iYearId as varchar(3))+'\r\n                                                        (\r\n\t\t\t\t\t                                    @sFocusFieldName        VARCHAR(100),\r\n\t\t\t\t\t                                    @iErrorNo               INT = 0 OUTPUT,\r\n                                                        @sErrorMsg              VARCHAR(500) OUTPUT\r\n                                                        )\r\n\t\t\t\t\t\t\t\t\t                    AS BEGIN\r\n\t\t\t\t\t\t\t\t\t\t                    BEGIN TRY\r\n\t\t\t\t\t\t\t\t\t    \t                    BEGIN\r\n\t\t\t\t\t\t\t\t\t                                select TOP(1) sd.bCustField from cGST_Sections_'+cast(@iYearId as varchar(3))+' s join cGST_Sectiondetails_'+cast(@iYearId as varchar(3))+' sd on s.iSId=sd.iSId \r\n\t\t\t\t\t\t\t\t\t                                where sRetrunName=''GSTR1'' and sd.sFocusFieldName=@sFocusFieldName\r\n\t\t\t\t\t\t\t\t\t                                END\r\n\t\t\t\t\t\t\t\t\t                        END TRY\r\n                                                            BEGIN CATCH\r\n                                                                SET NOCOUNT OFF\r\n                                                                SET @sErrorMsg = ISNULL(@sErrorMsg, '''+ '' +''') + '''+ 'pGST_GetCustData_'+cast(@iYearId as varchar(3))+'' +'''\r\n                                                                SET @sErrorMsg = @sErrorMsg + '''+ '[ErrorNo: ' +''' + CAST(ERROR_NUMBER() as varchar(10)) + '''+'] Error Message: '+''' + ERROR_MESSAGE()\r\n                                                                SET @iErrorNo = ERROR_NUMBER()\r\n                                                            END CATCH\r\n                                                        END'\r\n                                                        Print @nSqlString\r\n                                                        EXEC sp_executesql @nSqlString\r\n                                                    END";
                // Inside the outer literal, ''GSTR1'' becomes 'GSTR1' in the created procedure.
                // When no GSTR1 section detail has the given field name, the procedure returns an
                // empty result set, not a row with a default.
                iExe = objDatabase.ExecuteNonQuery(CommandType.Text, sqr1);

                FConvert.LogFile("GSTYearend.log", DateTime.Now.ToString() + " GST year wise procedure successfully created");
                return "";
            }
            catch (Exception ex)
            {
                // These entries use the same label as ProcedureCreationYearWise_Newcompany, so the
                // log text alone does not say which of the two failed. The logged statement shows
                // the year id it was building for.
                FConvert.LogFile("GSTYearend.log", DateTime.Now.ToString() + " ProcedureCreationYearWise : " + sqr1);
                FConvert.LogFile("GSTYearend.log", DateTime.Now.ToString() + " ProcedureCreationYearWise : " + ex.Message);
                return ex.Message;
            }
        }

        /// <summary>
        /// Creates the next year's lookup views over the next year's cCore_PreferenceVal and
        /// cCore_Vouchers tables. Those core tables must already exist for the next year. Errors
        /// are logged only, and an empty string is returned in every case.
        /// </summary>
        public string ViewsCreationYearWise(Database objDatabase, int iNextYearId, string sComcode, int iCompId, int iCurrentYearid)
        {
            string sqr1 = string.Empty;
            // Carries each view statement in turn and is what the catch logs. Each statement is a
            // complete batch: an existence test on INFORMATION_SCHEMA.VIEWS, then EXEC of the
            // CREATE or ALTER text.
            string sqr22 = string.Empty;
            try
            {
                sqr22 = "IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.VIEWS WHERE TABLE_NAME =";
                sqr22 = sqr22 + "'vGST_MasterTags_" + iNextYearId.ToString() + "')";
                sqr22 += " BEGIN\r\n                                        DECLARE @SQLString NVARCHAR(MAX)                                        \r\n                                        Set @SQLString = 'create view ";
                sqr22 = sqr22 + "vGST_MasterTags_" + iNextYearId.ToString();
                // Inside the dynamic SQL, '''' becomes an empty string, giving the placeholder row
                // iMasterTypeId 0 with an empty caption, and ''Core'' becomes 'Core'. UNION keeps
                // the placeholder distinct from the real master types.
                sqr22 += " as\r\n                                    select 0 iMasterTypeId,'''' sCaption\r\n\t                                UNION \r\n\t                                select distinct iMasterTypeId,sCaption from v_MasterDef WHERE sModule=''Core''";
                // Leaves out master types that cCore_PreferenceVal holds in category 0 for field 0
                // or field 1, so the ones already shown in vGST_FAInvTags are not listed here as
                // well.
                sqr22 = sqr22 + " and iMasterTypeId NOT IN (select iValue from cCore_PreferenceVal_" + iNextYearId.ToString() + " where iCategory = 0 and (iFieldId = 0 or iFieldId=1)) and iLanguageId=0'";
                sqr22 += " EXEC(@SQLString)\r\n                                    END";
                // The view refers to cCore_PreferenceVal for the next year. If that table does not
                // exist yet, the CREATE VIEW fails, the exception goes to the catch, and the views
                // after this one are not attempted in this call.
                int iExe = objDatabase.ExecuteNonQuery(CommandType.Text, sqr22);

                //FA-tags
                sqr22 = "IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.VIEWS WHERE TABLE_NAME =";
                sqr22 = sqr22 + "'vGST_FAInvTags_" + iNextYearId.ToString() + "')";
                sqr22 += " BEGIN\r\n                                        DECLARE @SQLString NVARCHAR(MAX)                                        \r\n                                        Set @SQLString = 'create view ";
                sqr22 = sqr22 + "vGST_FAInvTags_" + iNextYearId.ToString();
                // Pref is the alias for the next year's cCore_PreferenceVal. Its filter, category
                // 0 with field 0 or 1, selects exactly the master types that vGST_MasterTags
                // leaves out, so the two views split the master types between them.
                sqr22 = sqr22 + " as\r\n                                     select Pref.iValue,cCore_MasterDef.sMasterName,Pref.iFieldId from cCore_PreferenceVal_" + iNextYearId.ToString();
                // The UNION branch reads vmCore_Account where iMasterId=0 to add a single
                // placeholder row.
                sqr22 += " Pref JOIN cCore_MasterDef ON cCore_MasterDef.iMasterTypeId = Pref.iValue where iCategory = 0 and iFieldId IN (0,1)\r\n                                     UNION\r\n\t\t\t\t\t\t\t\t\t select iMasterId iValue,sName sMasterName,iMasterId iFieldId from vmCore_Account where iMasterId=0'";
                sqr22 += " EXEC(@SQLString)\r\n                                    END";
                iExe = objDatabase.ExecuteNonQuery(CommandType.Text, sqr22);

                // This runs right after the create, so the view always ends up with the
                // caption-based definition from cCore_MasterView. The create above only makes sure
                // the view exists before it is altered.
                sqr22 = "IF EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.VIEWS WHERE TABLE_NAME =";
                sqr22 = sqr22 + "'vGST_FAInvTags_" + iNextYearId.ToString() + "')";
                sqr22 += " BEGIN\r\n                                        DECLARE @SQLString NVARCHAR(MAX)                                        \r\n                                        Set @SQLString = 'alter view ";
                sqr22 = sqr22 + "vGST_FAInvTags_" + iNextYearId.ToString();
                sqr22 = sqr22 + " as\r\n                                     select Pref.iValue,cCore_MasterView.sCaption sMasterName,Pref.iFieldId from cCore_PreferenceVal_" + iNextYearId.ToString();
                sqr22 += " Pref JOIN cCore_MasterDef ON cCore_MasterDef.iMasterTypeId = Pref.iValue JOIN cCore_MasterView ON cCore_MasterView.iMasterId = cCore_MasterDef.iMasterTypeId where iCategory = 0 and iFieldId IN (0,1)\r\n                                     UNION\r\n\t\t\t\t\t\t\t\t\t select iMasterId iValue,sName sMasterName,iMasterId iFieldId from vmCore_Account where iMasterId=0'";
                sqr22 += " EXEC(@SQLString)\r\n                                    END";
                // The altered view adds an inner join to cCore_MasterView on the master type id. A
                // master type with no cCore_MasterView row therefore drops out of the result,
                // where the first version would have listed it under sMasterName.
                iExe = objDatabase.ExecuteNonQuery(CommandType.Text, sqr22);

                sqr22 = "IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.VIEWS WHERE TABLE_NAME =";
                sqr22 = sqr22 + "'vGST_Vouchers_" + iNextYearId.ToString() + "')";
                sqr22 += " BEGIN\r\n                                        DECLARE @SQLString NVARCHAR(MAX)                                        \r\n                                        Set @SQLString = 'create view ";
                sqr22 = sqr22 + "vGST_Vouchers_" + iNextYearId.ToString();
                // The first branch yields one placeholder row from vmCore_Account with iMasterId
                // 0, using sName both as the name and as the abbreviation. The second branch lists
                // the next year's vouchers, and UNION removes duplicate rows.
                sqr22 = sqr22 + " as\r\n                                        select iMasterId iVoucherType,sName,sName sAbbr from vmCore_Account where iMasterId=0\r\n\t                                    UNION \r\n\t                                    select iVoucherType,sName,sAbbr from cCore_Vouchers_" + iNextYearId.ToString();
                // The vouchers are filtered on the high byte of iVoucherType, using the list of
                // masked values given here. Type 4097 is excluded on its own even though its
                // masked value, 4096, is in the list.
                sqr22 += " where (iVoucherType&0xff00) IN (768,1280,2560,6400,2304,3328,1792,5632,7424,3840,4096,4608,4864,6144,6912,7936,8192,2048) and iVoucherType not in (4097)'";
                sqr22 += " EXEC(@SQLString)\r\n                                    END";
                // Example of the mask: iVoucherType 1281 gives 1281 & 0xff00 = 1280, which is in
                // the list, so that voucher is kept. Type 4097 is masked to 4096 and would be
                // kept, but the second condition removes it.
                iExe = objDatabase.ExecuteNonQuery(CommandType.Text, sqr22);


                FConvert.LogFile("GSTYearend.log", DateTime.Now.ToString() + " GST year wise Views successfully created");
                return string.Empty;
            }
            catch (Exception ex)
            {

                FConvert.LogFile("GSTYearend.log", DateTime.Now.ToString() + " ViewsCreationYearWise : " + sqr22);
                FConvert.LogFile("GSTYearend.log", DateTime.Now.ToString() + " ViewsCreationYearWise : " + ex.Message);
                return string.Empty;
            }

        }

        /// <summary>
        /// Makes the next year's copy of every current-year view whose name contains
        /// vGST_EInvoice and whose next-year copy is missing, as long as the current year has a
        /// preferences row. Returns an empty string on success or the exception message on failure.
        /// </summary>
        public static string Einvoice_Views_YearWise(Database objDatabase, int iNextYearId, string sComcode, int iCompId, int iCurrentYearid)
        {
            // Holds the last view text executed, for the catch to log. It stays empty if the
            // method fails before any view is run.
            string sqr1 = "";
            try
            {
                string sqr = "select * from cGST_Preferences where iYearId=" + iCurrentYearid.ToString();
                // Same gate as the tables step: nothing is copied unless the current year has a
                // cGST_Preferences row. It is checked again here because this method can also be
                // called on its own.
                DataSet dsetExists = objDatabase.ExecuteDataSet(CommandType.Text, sqr);
                if (dsetExists != null)
                {
                    if (dsetExists.Tables[0].Rows.Count > 0)
                    {
                        // Unlike the tables step, this list does not exclude
                        // vGST_EInvoicePreferences. That view is dropped by the suffix test below,
                        // because its name has no "_" plus year id ending.
                        string sqr2 = "select name from sys.objects where name like '%vGST_EInvoice%' and type ='V'";
                        DataSet dset = objDatabase.ExecuteDataSet(CommandType.Text, sqr2);
                        if (dset != null)
                        {
                            if (dset.Tables[0].Rows.Count > 0)
                            {
                                for (int i = 0; i < dset.Tables[0].Rows.Count; i++)
                                {
                                    string sViewName = string.Empty;
                                    sViewName = dset.Tables[0].Rows[i][0].ToString();
                                    // Only the current year's views are copied (not
                                    // vGST_EInvoicePreferences nor other years' views), and only
                                    // when the next year's copy, which TablesCreationYearWise
                                    // makes first, is not there yet.
                                    string sYearName = "_" + iCurrentYearid.ToString();
                                    string sYearName2 = "_" + iNextYearId.ToString();
                                    // Example with current 12 and next 13: vGST_EInvoiceX_12 maps
                                    // to vGST_EInvoiceX_13. A name ending in another year, such as
                                    // vGST_EInvoiceX_11, or one with no suffix maps to the empty
                                    // string and is skipped.
                                    string sNextViewName = sViewName.EndsWith(sYearName) ? sViewName.Substring(0, sViewName.Length - sYearName.Length) + sYearName2 : string.Empty;
                                    // The existence test uses the name list fetched before the
                                    // loop, so views created earlier in this loop are not in it.
                                    // Each source name maps to a distinct target, so no target is
                                    // created twice in one run. The comparison is an exact,
                                    // case-sensitive string match.
                                    if (sNextViewName == string.Empty || dset.Tables[0].Rows.Cast<DataRow>().Any(x => x[0].ToString() == sNextViewName))
                                        continue;
                                    string sql2 = "sp_helptext '" + sViewName.Replace("'", "''") + "'";
                                    // The view name is quoted, with any single quote doubled. The
                                    // definition comes back as rows of a single column and is
                                    // joined below with nothing between them.
                                    DataSet dset2 = objDatabase.ExecuteDataSet(CommandType.Text, sql2);
                                    if (dset2 != null)
                                    {
                                        if (dset2.Tables[0].Rows.Count > 0)
                                        {
                                            string Binding_Query = string.Empty;
                                            for (int rowindex = 0; rowindex < dset2.Tables[0].Rows.Count; rowindex++)
                                            {
                                                Binding_Query += dset2.Tables[0].Rows[rowindex][0].ToString();
                                            }
                                            // The year suffix is replaced as in the year-end copy
                                            // in TablesCreationYearWise, so the view is made under
                                            // the next year's name over the next year's tables.
                                            sqr1 = Binding_Query.Replace(sYearName, sYearName2);
                                            // Runs the rewritten CREATE VIEW text directly as one
                                            // batch. If it throws, the catch ends the loop, so any
                                            // views after it in the list are not created in this
                                            // call.
                                            int iExe = objDatabase.ExecuteNonQuery(CommandType.Text, sqr1);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                FConvert.LogFile("GSTYearend.log", DateTime.Now.ToString() + " Einvoice views year wise successfully created");
                return "";
            }
            catch (Exception ex)
            {
                // These log entries carry the TablesCreationYearWise label, so failures from this
                // method are logged under that name.
                FConvert.LogFile("GSTYearend.log", DateTime.Now.ToString() + " TablesCreationYearWise : " + sqr1);
                FConvert.LogFile("GSTYearend.log", DateTime.Now.ToString() + " TablesCreationYearWise : " + ex.Message);
                return ex.Message;
            }
        }

        /// <summary>
        /// The new-company version of TablesCreationYearWise. It targets iCurrentYearid, takes its
        /// data from iLastYearId, and runs every statement through BL_Registry for iCompId instead
        /// of through a Database object that is passed in.
        /// </summary>
        public string TablesCreationYearWise_Newcopmany(int iLastYearId, string sComcode, int iCompId, int iCurrentYearid)
        {
            string sqr1 = "";
            try
            {
                // One BL_Registry instance serves every statement in this method. Each call passes
                // the SQL text, Errormessage by reference and iCompId, so all statements go to the
                // database that the registry reaches for that company.
                DradeVel.BL.BL_Registry objval = new BL_Registry();
                BL_DateTime blObj_DateTime = new BL_DateTime();
                string Errormessage = string.Empty;

                // Coding For GSTR 1 

                sqr1 = "DECLARE @SQLString NVARCHAR(MAX) IF  NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'cGST_Sections_" + iCurrentYearid.ToString() + "') BEGIN Set @SQLString = 'CREATE TABLE cGST_Sections_" + iCurrentYearid.ToString() + "(iSId[int] NOT NULL, sRetrunName[varchar](50) NOT NULL, sSectionName [varchar](100) NOT NULL,iNatureOfDocument [int] NOT NULL, iVoucherType [int] NOT NULL,bBTypeselection [bit] NOT NULL ,[bCreateExtrafieldsIndiffTab] [bit] NOT NULL,[bEWaybill] [bit] NOT NULL,[bValidateGSTIN] bit NOT NULL DEFAULT(0),CONSTRAINT PK_cGST_Sections_" + iCurrentYearid.ToString() + "_iSId PRIMARY KEY(iSId))'EXEC(@SQLString)END";
                // The error text is returned through Errormessage and is not checked here. A
                // failing statement does not stop the steps that follow unless GetExecute throws.
                int iExe = objval.GetExecute(sqr1, ref Errormessage, iCompId);

                sqr1 = "DECLARE @SQLString NVARCHAR(MAX) IF  NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'cGST_Sectiondetails_" + iCurrentYearid.ToString() + "') BEGIN Set @SQLString = 'CREATE TABLE cGST_Sectiondetails_" + iCurrentYearid.ToString() + "(iSDId[int] NOT NULL, iSId[int] NOT NULL, sParameterName[varchar](50) NOT NULL, sFocusFieldName[varchar](100), sColumn[nvarchar](60) NOT NULL, sTableName[nvarchar](60), sTablePkey[nvarchar](60), sJoinTableName[nvarchar](60), sJoinPKey[nvarchar](60), iHBSFM [int] NOT NULL, [bCustField] [bit] NOT NULL,CONSTRAINT PK_cGST_Sectiondetails_" + iCurrentYearid.ToString() + "_iSDId PRIMARY KEY(iSDId), CONSTRAINT FK_cGST_Sectiondetails_" + iCurrentYearid.ToString() + "_iSId FOREIGN KEY(iSId) REFERENCES cGST_Sections_" + iCurrentYearid.ToString() + "(iSId))'EXEC(@SQLString)END";
                // Same definitions and guards as the year-end method, but named with
                // iCurrentYearid as the target. For a target of 13, cGST_Sectiondetails_13
                // references cGST_Sections_13, so the sections table must be created first.
                iExe = objval.GetExecute(sqr1, ref Errormessage, iCompId);

                sqr1 = "DECLARE @SQLString NVARCHAR(MAX) IF  NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'cGST_SectionAccountdetails_" + iCurrentYearid.ToString() + "') BEGIN Set @SQLString = 'Create table cGST_SectionAccountdetails_" + iCurrentYearid.ToString() + " (iSAId int,iSId int,sParameterName varchar(50),iDrAccount int,iCrAccount int, CONSTRAINT FK_cGST_SectionAccountdetails_" + iCurrentYearid.ToString() + "_iSId FOREIGN KEY(iSId) REFERENCES cGST_Sections_" + iCurrentYearid.ToString() + "(iSId))'EXEC(@SQLString)END";
                iExe = objval.GetExecute(sqr1, ref Errormessage, iCompId);

                // Coding For GSTR 2 - DataNA
                sqr1 = "DECLARE @SQLString NVARCHAR(MAX) IF  NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'tGST_DataNA_" + iCurrentYearid.ToString() + " ') BEGIN " +
                         "Declare @ID int set @ID = " + iCurrentYearid.ToString();
                sqr1 += "Set @SQLString = 'CREATE TABLE tGST_DataNA_'+ cast(@ID as varchar(3)) + '(iDNAId [INT] NOT NULL,iMonth [INT] NOT NULL,iUserId [INT], iCreatedDate [INT] NOT NULL,\r\n" +
                                                  "iCreatedTime [INT] NOT NULL,CONSTRAINT PK_tGST_DataNAtGST_DataNA_'+ cast(@ID as varchar(3)) + '_iDNAId PRIMARY KEY(iDNAId))' EXEC(@SQLString)END";
                // Like the year-end path, the DataNA tables are only created, never seeded. The
                // target year's DataNA data starts empty regardless of what iLastYearId holds.
                iExe = objval.GetExecute(sqr1, ref Errormessage, iCompId);

                sqr1 = "DECLARE @SQLString NVARCHAR(MAX) IF  NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'tGST_DataNADetails_" + iCurrentYearid.ToString() + "') BEGIN " +
                          "Declare @ID int set @ID = " + iCurrentYearid.ToString();
                sqr1 += "Set @SQLString = 'CREATE TABLE tGST_DataNADetails_'+ cast(@ID as varchar(3)) + '(iBodyId [INT] NOT NULL, iDNAId [INT] NOT NULL, \r\n" +
                                                    "sBillNo [VARCHAR](20) NOT NULL, iBillDate [INT] NOT NULL,iVendor [INT] NOT NULL,sGSTIN [VARCHAR](20) NOT NULL, sBusinessType [VARCHAR](20) NOT NULL,\r\n" +
                                                    "iProduct [INT] NOT NULL,sHSNSAC [VARCHAR](20) NOT NULL,fINVValue Decimal(18,2) NOT NULL,\r\n" +
                                                    "fTaxableValue Decimal(18,2) NOT NULL,fCGST Decimal(18,2) NOT NULL,fSGST Decimal(18,2) NOT NULL,\r\n" +
                                                    "fIGST Decimal(18,2) NOT NULL,fCess Decimal(18,2) NOT NULL,iVoucherPost [INT] Default (0),sFillingstatus [VARCHAR](60) NOT NULL,\r\n" +
                                                    "CONSTRAINT PK_tGST_DataNADetails_'+ cast(@ID as varchar(3)) + '_iBodyId PRIMARY KEY(iBodyId), CONSTRAINT FK_tGST_DataNADetails_'+ cast(@ID as varchar(3)) + '_iDNAId FOREIGN KEY(iDNAId) REFERENCES tGST_DataNA_'+ cast(@ID as varchar(3)) + '(iDNAId))' EXEC(@SQLString)END";
                iExe = objval.GetExecute(sqr1, ref Errormessage, iCompId);

                // Code For GST Einvoice Schema

                sqr1 = "DECLARE @SQLString NVARCHAR(MAX) IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'cGST_EInvoiceSections_" + iCurrentYearid.ToString() + "') BEGIN Set @SQLString = 'CREATE TABLE [dbo].[cGST_EInvoiceSections_" + iCurrentYearid.ToString() +
                    "](iEInvoiceSId [int] NOT NULL,iVoucherType [int] NOT NULL,CONSTRAINT PK_cGST_EInvoiceSections_" + iCurrentYearid.ToString() + "_iEInvoiceSId PRIMARY KEY(iEInvoiceSId))' EXEC(@SQLString)END";
                // The e-invoice header table comes before its details table below, because the
                // details table's foreign key references it by name.
                iExe = objval.GetExecute(sqr1, ref Errormessage, iCompId);

                sqr1 = "DECLARE @SQLString NVARCHAR(MAX) IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'cGST_EInvoiceSectiondetails_" + iCurrentYearid.ToString() +
                    "') BEGIN Set @SQLString = 'CREATE TABLE [dbo].[cGST_EInvoiceSectiondetails_" + iCurrentYearid.ToString() + "](iEInvoiceSDId[int] NOT NULL, iEInvoiceSId[int] NOT NULL, sEInvoiceName[varchar](100) NOT NULL,sEInvoiceColumn[varchar](60) NOT NULL, sFocusFieldName[varchar](100), sColumn[nvarchar](60) NOT NULL,sFocusMasterFieldName[varchar](100), sMasterColumn[nvarchar](60) NOT NULL,sTableName[nvarchar](60), sTablePkey[nvarchar](60), sJoinTableName[nvarchar](60), sJoinPKey[nvarchar](60), iHBSFM [int] NOT NULL,iBDSIPRE [int] NOT NULL,iDataType [int] NOT NULL,iMasterLink [int] NOT NULL,iMasterDataType [int] NOT NULL,sDefaultValue[nvarchar](2000), CONSTRAINT PK_cGST_EInvoiceSectiondetails_" + iCurrentYearid.ToString() + "_iEInvoiceSDId PRIMARY KEY(iEInvoiceSDId),CONSTRAINT FK_cGST_EInvoiceSectiondetails_" + iCurrentYearid.ToString() + "_iEInvoiceSId FOREIGN KEY(iEInvoiceSId) REFERENCES cGST_EInvoiceSections_" + iCurrentYearid.ToString() + "(iEInvoiceSId))' EXEC(@SQLString)END";
                iExe = objval.GetExecute(sqr1, ref Errormessage, iCompId);

                // If GetData returns null, the whole seeding block is skipped and the method still
                // logs success and returns an empty string. Only a row count of zero leads to
                // seeding.
                DataSet dset1 = objval.GetData("select * from cGST_Preferences where iYearId=" + iCurrentYearid.ToString(), ref Errormessage, iCompId);
                if (dset1 != null)
                {
                    // Seeding happens only when the target year has no preferences row yet. This
                    // keeps a rerun from copying the sections and preferences a second time. Its
                    // guard is the opposite of the one in TablesCreationYearWise, which copies
                    // only when the source year already has a row.
                    if (dset1.Tables[0].Rows.Count == 0)
                    {
                        // Same parent-before-child order as the year-end copy, because of the
                        // foreign keys on iSId.
                        sqr1 = "DECLARE @SQLString NVARCHAR(MAX) Declare @iLastYear int Declare @iCurrentYear int set @iLastYear = " + iLastYearId.ToString() + " set @iCurrentYear = " + iCurrentYearid.ToString() + " Set @SQLString = 'INSERT INTO cGST_Sections_' + cast(@iCurrentYear as varchar(3)) + '(iSId, sRetrunName, sSectionName, iNatureOfDocument, iVoucherType, bBTypeselection, bCreateExtrafieldsIndiffTab, bEWaybill,bValidateGSTIN) SELECT iSId, sRetrunName, sSectionName, iNatureOfDocument, iVoucherType, bBTypeselection, bCreateExtrafieldsIndiffTab, bEWaybill,bValidateGSTIN FROM cGST_Sections_'+ cast(@iLastYear as varchar(3))+'' EXEC(@SQLString)";
                        // Source and target names are built inside the dynamic SQL from @iLastYear
                        // and @iCurrentYear. Example: last 12 and current 13 copies
                        // cGST_Sections_12 into cGST_Sections_13, keeping every iSId.
                        iExe = objval.GetExecute(sqr1, ref Errormessage, iCompId);

                        sqr1 = "DECLARE @SQLString NVARCHAR(MAX) Declare @iLastYear int Declare @iCurrentYear int set @iLastYear = " + iLastYearId.ToString() + " set @iCurrentYear= " + iCurrentYearid.ToString() + " Set @SQLString ='INSERT INTO cGST_Sectiondetails_'+ cast(@iCurrentYear as varchar(3)) + '(iSDId,iSId,sParameterName,sFocusFieldName,sColumn,sTableName,sTablePkey,sJoinTableName,sJoinPKey,iHBSFM,bCustField) SELECT iSDId,iSId,sParameterName,sFocusFieldName,sColumn,sTableName,sTablePkey,sJoinTableName,sJoinPKey,iHBSFM,bCustField FROM cGST_Sectiondetails_'+ cast(@iLastYear as varchar(3))+'' EXEC(@SQLString)";
                        // Detail rows keep their iSDId and iSId, so each detail still points at
                        // the same section number in the target year.
                        iExe = objval.GetExecute(sqr1, ref Errormessage, iCompId);

                        sqr1 = "DECLARE @SQLString NVARCHAR(MAX) Declare @iLastYear int Declare @iCurrentYear int set @iLastYear= " + iLastYearId.ToString() + " set @iCurrentYear= " + iCurrentYearid.ToString() + " Set @SQLString ='INSERT INTO cGST_SectionAccountdetails_'+ cast(@iCurrentYear as varchar(3)) + '(iSAId,iSId,sParameterName,iDrAccount,iCrAccount) SELECT iSAId,iSId,sParameterName,iDrAccount,iCrAccount FROM cGST_SectionAccountdetails_'+ cast(@iLastYear as varchar(3))+'' EXEC(@SQLString)";
                        // Account mappings are copied row for row with the same debit and credit
                        // account ids. Because the table has no key, each source row adds exactly
                        // one target row.
                        iExe = objval.GetExecute(sqr1, ref Errormessage, iCompId);

                        // Local time, as in the year-end method. The created and modified dates
                        // written below are both taken from this single value.
                        DateTime dt = DateTime.Now;
                        // The date is built as dd-MM-yyyy, with day and month padded to two digits
                        // (for example 5 March 2025 becomes "05-03-2025"), and BL_DateTime then
                        // converts it to the stored integer.
                        string str = (dt.Day.ToString().Length == 1 ? '0' + dt.Day.ToString() : dt.Day.ToString()) + "-" + (dt.Month.ToString().Length == 1 ? '0' + dt.Month.ToString() : dt.Month.ToString()) + "-" + dt.Year.ToString();

                        // The padded string is parsed back with StringToDate and then turned into
                        // an integer with DateToInt. This is a different route from the year-end
                        // method, which passes a yyyy-MM-dd string to StringToIntDate.
                        int iCreatedDate = blObj_DateTime.DateToInt(blObj_DateTime.StringToDate(str));
                        // This matches the year-end insert but copies four more columns
                        // (bQRCodeforB2C, sBranchIFSC, sUPIID, bItemtypeHSNcode), so
                        // cGST_Preferences must already have them. The source row is the last
                        // year's row, keyed by @iLastYear.
                        sqr1 = "Declare @iCompanyId int,@sCompanyCode nvarchar(12),@iLastYear int,@iCurrentYear int,@iCreatedDate bigint  set @iCompanyId = " + iCompId.ToString() + " set @sCompanyCode='" + (sComcode ?? "").Replace("'", "''") + "' set @iLastYear= " + iLastYearId.ToString() + " set @iCurrentYear= " + iCurrentYearid.ToString() + " set @iCreatedDate= " + iCreatedDate.ToString() + " INSERT INTO cGST_Preferences(iCDId,iCompanyId,sCompanyCode,sCompanyName,sLegalName,sAccountingYear,iYearId,iTag,sGSTIN,iGSTRegistrationDate,sTIN,iStateName,sStateCode,fAggregateTurnOverLFY,fAggregateTurnOverAprJun,sCompDtlsPAN,iTypeofTaxpayers,iShippingDetails,iShipAddIsASeperateMaster,bTypeofSignature,sPAN,iAadharNo,iProductVersion,bITConCapitalGoods,bEcom_etin,iEComOperatorAsASeparateMaster,bB2CData,sEtinAsExtraField,sNameoftheBank,sBranch,iAccountNo,bTaxRatesPopup,iCreatedDate,iModifiedDate,sAutoUpdateTime,sPatchVersion,bRCMcalculate,bSelfInvoicesPosted,bRCMMonthlycalculate,bMonthlySelfInvoicesPosted,iRCMMonthlyAppDate,sPIN,bReportUOM,bInvNoValidate,bValidations,bISD,sISDNo,bGSTINValidate,bShipMasterValidateGSTIN,sOLDGSTIN,iOLDStateName,sOLDStateCode,iEmailJSON,iCNDNdelinkdate,beInvHSNWise,bEWBValuesFromEINV,bQRCodeforB2C,sBranchIFSC,sUPIID,bItemtypeHSNcode)SELECT iCDId+1,@iCompanyId,@sCompanyCode,sCompanyName,sLegalName,RIGHT(sAccountingYear,4)+'-'+CAST(RIGHT(sAccountingYear,4)+1 AS NVARCHAR(4)),@iCurrentYear,iTag,sGSTIN,iGSTRegistrationDate,sTIN,iStateName,sStateCode,fAggregateTurnOverLFY,fAggregateTurnOverAprJun,sCompDtlsPAN,iTypeofTaxpayers,iShippingDetails,iShipAddIsASeperateMaster,bTypeofSignature,sPAN,iAadharNo,iProductVersion,bITConCapitalGoods,bEcom_etin,iEComOperatorAsASeparateMaster,bB2CData,sEtinAsExtraField,sNameoftheBank,sBranch,iAccountNo,bTaxRatesPopup,@iCreatedDate,@iCreatedDate,sAutoUpdateTime,sPatchVersion,bRCMcalculate,bSelfInvoicesPosted,bRCMMonthlycalculate,bMonthlySelfInvoicesPosted,iRCMMonthlyAppDate,sPIN,bReportUOM,bInvNoValidate,bValidations,bISD,sISDNo,bGSTINValidate,bShipMasterValidateGSTIN,sOLDGSTIN,iOLDStateName,sOLDStateCode,iEmailJSON,iCNDNdelinkdate,beInvHSNWise,bEWBValuesFromEINV,bQRCodeforB2C,sBranchIFSC,sUPIID,bItemtypeHSNcode FROM cGST_Preferences where iYearId=@iLastYear";
                        // The new row gets @iCurrentYear as iYearId, the passed company id and the
                        // code with quotes doubled. iCDId and sAccountingYear are derived from
                        // last year's row as in the year-end copy, e.g. iCDId 7 with "2024-2025"
                        // becomes 8 with "2025-2026". If last year has no row, nothing is
                        // inserted.
                        iExe = objval.GetExecute(sqr1, ref Errormessage, iCompId);

                        sqr1 = "DECLARE @SQLString NVARCHAR(MAX) Declare @iLastYear int Declare @iCurrentYear int set @iLastYear = " + iLastYearId.ToString() + " set @iCurrentYear = " + iCurrentYearid.ToString() + " Set @SQLString = 'INSERT INTO cGST_EInvoiceSections_' + cast(@iCurrentYear as varchar(3)) + '(iEInvoiceSId, iVoucherType) SELECT iEInvoiceSId, iVoucherType FROM cGST_EInvoiceSections_'+ cast(@iLastYear as varchar(3))+'' EXEC(@SQLString)";
                        // Header rows are copied with their ids kept, so the details copy that
                        // follows still satisfies its foreign key on iEInvoiceSId.
                        iExe = objval.GetExecute(sqr1, ref Errormessage, iCompId);

                        sqr1 = "DECLARE @SQLString NVARCHAR(MAX) Declare @iLastYear int Declare @iCurrentYear int set @iLastYear = " + iLastYearId.ToString() + " set @iCurrentYear = " + iCurrentYearid.ToString() + " Set @SQLString = 'INSERT INTO cGST_EInvoiceSectiondetails_' + cast(@iCurrentYear as varchar(3)) + '(iEInvoiceSDId,iEInvoiceSId,sEInvoiceName,sEInvoiceColumn,sFocusFieldName,sColumn,sFocusMasterFieldName,sMasterColumn,sTableName,sTablePkey,sJoinTableName,sJoinPKey,iHBSFM,iBDSIPRE,iDataType,iMasterLink,iMasterDataType,sDefaultValue) SELECT iEInvoiceSDId,iEInvoiceSId,sEInvoiceName,sEInvoiceColumn,sFocusFieldName,sColumn,sFocusMasterFieldName,sMasterColumn,sTableName,sTablePkey,sJoinTableName,sJoinPKey,iHBSFM,iBDSIPRE,iDataType,iMasterLink,iMasterDataType,sDefaultValue FROM cGST_EInvoiceSectiondetails_'+ cast(@iLastYear as varchar(3))+'' EXEC(@SQLString)";
                        // All eighteen detail columns are copied unchanged from last year's table
                        // into the target year's table.
                        iExe = objval.GetExecute(sqr1, ref Errormessage, iCompId);

                        string sqr2 = "select name from sys.objects where name like '%vGST_EInvoice%' and type ='V' and name != 'vGST_EInvoicePreferences'";
                        // Same filter as the year-end tables step. The list covers the e-invoice
                        // views of every year in that database, apart from
                        // vGST_EInvoicePreferences.
                        DataSet dset = objval.GetData(sqr2, ref Errormessage, iCompId);
                        if (dset != null)
                        {
                            if (dset.Tables[0].Rows.Count > 0)
                            {
                                for (int i = 0; i < dset.Tables[0].Rows.Count; i++)
                                {
                                    string sViewName = string.Empty;
                                    sViewName = dset.Tables[0].Rows[i][0].ToString();
                                    string sql2 = "sp_helptext '" + sViewName.Replace("'", "''") + "'";
                                    DataSet dset2 = objval.GetData(sql2, ref Errormessage, iCompId);
                                    if (dset2 != null)
                                    {
                                        if (dset2.Tables[0].Rows.Count > 0)
                                        {
                                            string Binding_Query = string.Empty;
                                            for (int rowindex = 0; rowindex < dset2.Tables[0].Rows.Count; rowindex++)
                                            {
                                                Binding_Query += dset2.Tables[0].Rows[rowindex][0].ToString();
                                            }

                                            string sYearName, sYearName2;
                                            // The year suffix is replaced the same way as in the
                                            // year-end copy, here from last year's id to the
                                            // current id.
                                            sYearName = "_" + iLastYearId.ToString();
                                            sYearName2 = "_" + iCurrentYearid.ToString();
                                            string Binding_Query2 = Binding_Query.Replace(sYearName, sYearName2);
                                            sqr1 = Binding_Query2;
                                            // Each view's text has every "_" plus last id replaced
                                            // by "_" plus current id, and is run as is. There is
                                            // no check that the target view already exists, but
                                            // this block runs only when the target year had no
                                            // preferences row.
                                            iExe = objval.GetExecute(sqr1, ref Errormessage, iCompId);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // The same success text as the year-end tables step is logged, so in the log the
                // two are told apart only by the failure entries, which carry different labels.
                FConvert.LogFile("GSTYearend.log", DateTime.Now.ToString() + " GST year wise tables successfully created");
                return "";
            }
            catch (Exception ex)
            {
                FConvert.LogFile("GSTYearend.log", DateTime.Now.ToString() + " TablesCreationYearWise_Newcopmany : " + sqr1);
                FConvert.LogFile("GSTYearend.log", DateTime.Now.ToString() + " TablesCreationYearWise_Newcopmany : " + ex.Message);
                return ex.Message;
            }
        }

        /// <summary>
        /// The new-company version of ProcedureCreationYearWise. It creates the procedures for
        /// iCurrentYearid, and each CREATE runs only if that procedure does not already exist.
        /// </summary>
        public string ProcedureCreationYearWise_Newcompany(int iLastYearId, string sComcode, int iCompId, int iCurrentYearid)
        {
            // Created before the try block, so if constructing BL_Registry throws, the exception
            // goes to the caller instead of being logged here.
            DradeVel.BL.BL_Registry objval = new BL_Registry();
            string Errormessage = string.Empty;
            string sqr1 = "";
            try
            {
                sqr1 = "Declare @iYearId int set @iYearId = " + iCurrentYearid.ToString() + " IF NOT EXISTS(SELECT 1 FROM sys.procedures WHERE object_id = OBJECT_ID(N'dbo.pGST_Sections_'+cast(@iYearId as varchar(3))+''))\r\n                BEGIN\r\n                    Declare @nSqlString nvarchar(max)\r\n                    Set @nSqlString = 'CREATE PROCEDURE [dbo].[pGST_Sections_'+cast(@iYearId as varchar(3))+']\r\n                    (\r\n                    @sOperation             nvarchar(100),                    \r\n                    @iSId\t\t\t\t\tint,\r\n                    @sRetrunName            nvarchar(50),\r\n                    @sSectionName           nvarchar(100),\r\n                    @iNatureOfDocument      int,\r\n                    @iVoucherType           int,\r\n                    @bBTypeselection        bit,\r\n                    @bCreateExtrafieldsIndiffTab bit,\r\n                    @bEWaybill bit,\r\n                    @iErrorNo               INT = 0 OUTPUT,\r\n                    @sErrorMsg              VARCHAR(500) OUTPUT\r\n                    )\r\n                    AS\r\n                    BEGIN\r\n                        BEGIN TRY\r\n                            BEGIN\r\n                                IF(@sOperation = '''+ 'insert' +''')\r\n                                BEGIN\r\n                                    INSERT INTO cGST_Sections_'+cast(@iYearId as varchar(3))+'\r\n                                     (iSId,sRetrunName,sSectionName,iNatureOfDocument,iVoucherType,bBTypeselection,bCreateExtrafieldsIndiffTab,bEWaybill)\r\n                                    VALUES\r\n                                     (@iSId,@sRetrunName,@sSectionName,@iNatureOfDocument,@iVoucherType,@bBTypeselection,@bCreateExtrafieldsIndiffTab,@bEWaybill)\r\n                                    IF @@ERROR = 0\r\n                                    BEGIN\r\n                                        SET @iSId =@@IDENTITY\r\n                                    END\r\n                                END\r\n                                ELSE IF(@sOperation = '''+ 'update' +''')\r\n                                BEGIN\r\n                                    UPDATE cGST_Sections_'+cast(@iYearId as varchar(3))+'\r\n                                    SET\r\n\t\t\t\t\t\t\t\t\tsRetrunName=@sRetrunName, sSectionName=@sSectionName,iNatureOfDocument=@iNatureOfDocument, iVoucherType=@iVoucherType, bBTypeselection=@bBTypeselection, \r\n                                    bCreateExtrafieldsIndiffTab=@bCreateExtrafieldsIndiffTab,bEWaybill=@bEWaybill where iSId = @iSId\r\n                                END\r\n                            END\r\n                        END TRY\r\n                        BEGIN CATCH\r\n                            SET NOCOUNT OFF\r\n                            SET @sErrorMsg = ISNULL(@sErrorMsg, '''+ '' +''') + '''+ 'pGST_Sections_'+cast(@iYearId as varchar(3))+'' +'''\r\n                            SET @sErrorMsg = @sErrorMsg + '''+ '[ErrorNo: ' +''' + CAST(ERROR_NUMBER() as varchar(10)) + '''+'] Error Message: '+''' + ERROR_MESSAGE()\r\n                            SET @iErrorNo = ERROR_NUMBER()\r\n                        END CATCH\r\n                    END'\r\n                    Print @nSqlString\r\n                    EXEC sp_executesql @nSqlString\r\n                END";
                // Same procedure text as the year-end version, with @iYearId set to
                // iCurrentYearid. A target of 13 creates pGST_Sections_13 over cGST_Sections_13,
                // and only if that procedure is not already in sys.procedures.
                int iExe = objval.GetExecute(sqr1, ref Errormessage, iCompId);

                sqr1 = "Declare @iYearId int set @iYearId = " + iCurrentYearid.ToString() + " IF NOT EXISTS(SELECT 1 FROM sys.procedures WHERE object_id = OBJECT_ID(N'dbo.pGST_Sectiondetails_'+cast(@iYearId as varchar(3))+''))\r\n                BEGIN\r\n                    Declare @nSqlString nvarchar(max)\r\n                    Set @nSqlString = 'CREATE PROCEDURE [dbo].[pGST_Sectiondetails_'+cast(@iYearId as varchar(3))+']\r\n                    (\r\n                    @sOperation             nvarchar(100), \r\n\t\t\t\t\t@iSDId                  int,\r\n                    @iSId\t\t\t\t\tint,\r\n                    @sParameterName         nvarchar(50),\r\n                    @sFocusFieldName        nvarchar(100),\r\n\t\t\t\t\t@sColumn\t\t\t\tnvarchar(100),\r\n\t\t\t\t\t@sTableName\t\t\t\tnvarchar(60),\r\n\t\t\t\t\t@sTablePkey\t\t\t\tnvarchar(60),\r\n\t\t\t\t\t@sJoinTableName\t\t\tnvarchar(60),\r\n\t\t\t\t\t@sJoinPKey\t\t\t\tnvarchar(60),\r\n                    @iHBSFM                 int,\r\n                    @bCustField              bit,\r\n                    @iErrorNo               INT = 0 OUTPUT,\r\n                    @sErrorMsg              VARCHAR(500) OUTPUT\r\n                    )\r\n                    AS\r\n                    BEGIN\r\n                        BEGIN TRY\r\n                            BEGIN\r\n                                IF(@sOperation = '''+ 'insert' +''')\r\n                                BEGIN\r\n                                    INSERT INTO cGST_Sectiondetails_'+cast(@iYearId as varchar(3))+'\r\n                                     (iSDId,iSId,sParameterName,sFocusFieldName,sColumn,sTableName, sTablePkey , sJoinTableName, sJoinPKey, iHBSFM, bCustField)\r\n                                    VALUES\r\n                                     (@iSDId,@iSId,@sParameterName,@sFocusFieldName,@sColumn,@sTableName,@sTablePkey , @sJoinTableName, @sJoinPKey, @iHBSFM, @bCustField)\r\n                                    IF @@ERROR = 0\r\n                                    BEGIN\r\n                                        SET @iSDId =@@IDENTITY\r\n                                    END\r\n                                END\r\n                                ELSE IF(@sOperation = '''+ 'update' +''')\r\n                                BEGIN\r\n                                    UPDATE cGST_Sectiondetails_'+cast(@iYearId as varchar(3))+'\r\n                                    SET\r\n\t\t\t\t\t\t\t\t\tiSId=@iSId,sParameterName=@sParameterName,sFocusFieldName=@sFocusFieldName,sColumn=@sColumn, sTableName=@sTableName, sTablePkey=@sTablePkey,\r\n                                    sJoinTableName=@sJoinTableName, sJoinPKey=@sJoinPKey, iHBSFM=@iHBSFM, bCustField=@bCustField \r\n\t\t\t\t\t\t\t\t\twhere iSDId = @iSDId\r\n                                END\r\n                            END\r\n                        END TRY\r\n                        BEGIN CATCH\r\n                            SET NOCOUNT OFF\r\n                            SET @sErrorMsg = ISNULL(@sErrorMsg, '''+ '' +''') + '''+ 'pGST_Sectiondetails_'+cast(@iYearId as varchar(3))+'' +'''\r\n                            SET @sErrorMsg = @sErrorMsg + '''+ '[ErrorNo: ' +''' + CAST(ERROR_NUMBER() as varchar(10)) + '''+'] Error Message: '+''' + ERROR_MESSAGE()\r\n                            SET @iErrorNo = ERROR_NUMBER()\r\n                        END CATCH\r\n                    END'\r\n                    Print @nSqlString\r\n                    EXEC sp_executesql @nSqlString\r\n                END";
                // The details procedure for the target year. Its update branch can move a row to
                // another section, as in the year-end version.
                iExe = objval.GetExecute(sqr1, ref Errormessage, iCompId);

                sqr1 = "Declare @iYearId int set @iYearId = " + iCurrentYearid.ToString() + " IF NOT EXISTS(SELECT 1 FROM sys.procedures WHERE object_id = OBJECT_ID(N'dbo.pGST_SectionAccountdetails_'+cast(@iYearId as varchar(3))+''))\r\n                BEGIN\r\n                    Declare @nSqlString nvarchar(max)\r\n                    Set @nSqlString = 'CREATE PROCEDURE [dbo].[pGST_SectionAccountdetails_'+cast(@iYearId as varchar(3))+']\r\n                    (\r\n                    @sOperation             nvarchar(100),\r\n\t\t\t\t\t@iSAId                  int,\r\n                    @iSId\t\t\t\t\tint,\r\n                    @sParameterName         nvarchar(50),\r\n                    @iDrAccount\t\t\t\tint,\r\n\t\t\t\t\t@iCrAccount\t\t\t\tint,\r\n                    @iErrorNo               INT = 0 OUTPUT,\r\n                    @sErrorMsg              VARCHAR(500) OUTPUT\r\n                    )\r\n                    AS\r\n                    BEGIN\r\n                        BEGIN TRY\r\n                            BEGIN\r\n                                IF(@sOperation = '''+ 'insert' +''')\r\n                                BEGIN\r\n                                    INSERT INTO cGST_SectionAccountdetails_'+cast(@iYearId as varchar(3))+'\r\n                                     (iSAId,iSId,sParameterName,iDrAccount,iCrAccount)\r\n                                    VALUES\r\n                                     (@iSAId,@iSId,@sParameterName,@iDrAccount,@iCrAccount)\r\n                                    IF @@ERROR = 0\r\n                                    BEGIN\r\n                                        SET @iSAId =@@IDENTITY\r\n                                    END\r\n                                END\r\n                                ELSE IF(@sOperation = '''+ 'update' +''')\r\n                                BEGIN\r\n                                    UPDATE cGST_SectionAccountdetails_'+cast(@iYearId as varchar(3))+'\r\n                                    SET\r\n\t\t\t\t\t\t\t\t\tiSId=@iSId,sParameterName=@sParameterName,iDrAccount=@iDrAccount,iCrAccount=@iCrAccount\r\n\t\t\t\t\t\t\t\t\twhere iSAId = @iSAId\r\n                                END\r\n                            END\r\n                        END TRY\r\n                        BEGIN CATCH\r\n                            SET NOCOUNT OFF\r\n                            SET @sErrorMsg = ISNULL(@sErrorMsg, '''+ '' +''') + '''+ 'pGST_SectionAccountdetails_'+cast(@iYearId as varchar(3))+'' +'''\r\n                            SET @sErrorMsg = @sErrorMsg + '''+ '[ErrorNo: ' +''' + CAST(ERROR_NUMBER() as varchar(10)) + '''+'] Error Message: '+''' + ERROR_MESSAGE()\r\n                            SET @iErrorNo = ERROR_NUMBER()\r\n                        END CATCH\r\n                    END'\r\n                    Print @nSqlString\r\n                    EXEC sp_executesql @nSqlString\r\n                END";
                // The account mapping procedure for the target year. Its update matches every row
                // with the given iSAId, because the table has no key.
                iExe = objval.GetExecute(sqr1, ref Errormessage, iCompId);

                sqr1 = "Declare @iYearId int set @iYearId = " + iCurrentYearid.ToString() + " IF NOT EXISTS(SELECT 1 FROM sys.procedures WHERE object_id = OBJECT_ID(N'dbo.pGST_GetCustData_'+cast(@iYearId as varchar(3))+''))\r\n                                BEGIN\r\n                                    Declare @nSqlString nvarchar(max)\r\n                                    Set @nSqlString = 'CREATE PROCEDURE pGST_GetCustData_'+cast(@iYearId as varchar(3))+'\r\n                                                        (\r\n\t\t\t\t\t                                    @sFocusFieldName        VARCHAR(100),\r\n\t\t\t\t\t                                    @iErrorNo               INT = 0 OUTPUT,\r\n                                                        @sErrorMsg              VARCHAR(500) OUTPUT\r\n                                                        )\r\n\t\t\t\t\t\t\t\t\t                    AS BEGIN\r\n\t\t\t\t\t\t\t\t\t\t                    BEGIN TRY\r\n\t\t\t\t\t\t\t\t\t    \t                    BEGIN\r\n\t\t\t\t\t\t\t\t\t                                select TOP(1) sd.bCustField from cGST_Sections_'+cast(@iYearId as varchar(3))+' s join cGST_Sectiondetails_'+cast(@iYearId as varchar(3))+' sd on s.iSId=sd.iSId \r\n\t\t\t\t\t\t\t\t\t                                where sRetrunName=''GSTR1'' and sd.sFocusFieldName=@sFocusFieldName\r\n\t\t\t\t\t\t\t\t\t                                END\r\n\t\t\t\t\t\t\t\t\t                        END TRY\r\n                                                            BEGIN CATCH\r\n                                                                SET NOCOUNT OFF\r\n                                                                SET @sErrorMsg = ISNULL(@sErrorMsg, '''+ '' +''') + '''+ 'pGST_GetCustData_'+cast(@iYearId as varchar(3))+'' +'''\r\n                                                                SET @sErrorMsg = @sErrorMsg + '''+ '[ErrorNo: ' +''' + CAST(ERROR_NUMBER() as varchar(10)) + '''+'] Error Message: '+''' + ERROR_MESSAGE()\r\n                                                                SET @iErrorNo = ERROR_NUMBER()\r\n                                                            END CATCH\r\n                                                        END'\r\n                                                        Print @nSqlString\r\n                                                        EXEC sp_executesql @nSqlString\r\n                                                    END";
                // The lookup procedure for the target year. ''GSTR1'' becomes the literal 'GSTR1'
                // in the created text, and TOP(1) returns at most one bCustField value.
                iExe = objval.GetExecute(sqr1, ref Errormessage, iCompId);

                FConvert.LogFile("GSTYearend.log", DateTime.Now.ToString() + " GST year wise procedure successfully created");
                return "";
            }
            catch (Exception ex)
            {
                // Logged under the same label as the year-end procedure step, so the statement
                // text, with its year id, is what tells the two apart.
                FConvert.LogFile("GSTYearend.log", DateTime.Now.ToString() + " ProcedureCreationYearWise : " + sqr1);
                FConvert.LogFile("GSTYearend.log", DateTime.Now.ToString() + " ProcedureCreationYearWise : " + ex.Message);
                return ex.Message;
            }
        }

        /// <summary>
        /// The new-company version of ViewsCreationYearWise for iCurrentYearid. Errors are logged
        /// only, and an empty string is always returned.
        /// </summary>
        public string ViewsCreationYearWise_Newcompany(int iLastYearId, string sComcode, int iCompId, int iCurrentYearid)
        {
            string sqr1 = string.Empty;
            string sqr22 = string.Empty;
            // Created outside the try block, as in the procedure method, so a failure while
            // constructing it reaches the caller instead of the log.
            DradeVel.BL.BL_Registry objval = new BL_Registry();
            try
            {
                // Passed by reference to each GetExecute call in this method. It is local to the
                // try block, so the catch cannot see its value.
                string Errormessage = string.Empty;


                sqr22 = "IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.VIEWS WHERE TABLE_NAME =";
                sqr22 = sqr22 + "'vGST_MasterTags_" + iCurrentYearid.ToString() + "')";
                sqr22 += " BEGIN\r\n                                        DECLARE @SQLString NVARCHAR(MAX)                                        \r\n                                        Set @SQLString = 'create view ";
                sqr22 = sqr22 + "vGST_MasterTags_" + iCurrentYearid.ToString();
                sqr22 += " as\r\n                                    select 0 iMasterTypeId,'''' sCaption\r\n\t                                UNION \r\n\t                                select distinct iMasterTypeId,sCaption from v_MasterDef WHERE sModule=''Core''";
                // The filter reads cCore_PreferenceVal for the target year, so that table must
                // exist before this call. Otherwise the CREATE VIEW fails.
                sqr22 = sqr22 + " and iMasterTypeId NOT IN (select iValue from cCore_PreferenceVal_" + iCurrentYearid.ToString() + " where iCategory = 0 and (iFieldId = 0 or iFieldId=1)) and iLanguageId=0'";
                sqr22 += " EXEC(@SQLString)\r\n                                    END";
                // As in the tables method, whether a failed CREATE stops the later views depends
                // on whether GetExecute throws. If it throws, the catch skips the remaining three
                // statements.
                int iExe = objval.GetExecute(sqr22, ref Errormessage, iCompId);

                //FA-tags
                sqr22 = "IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.VIEWS WHERE TABLE_NAME =";
                sqr22 = sqr22 + "'vGST_FAInvTags_" + iCurrentYearid.ToString() + "')";
                sqr22 += " BEGIN\r\n                                        DECLARE @SQLString NVARCHAR(MAX)                                        \r\n                                        Set @SQLString = 'create view ";
                sqr22 = sqr22 + "vGST_FAInvTags_" + iCurrentYearid.ToString();
                sqr22 = sqr22 + " as\r\n                                     select Pref.iValue,cCore_MasterDef.sMasterName,Pref.iFieldId from cCore_PreferenceVal_" + iCurrentYearid.ToString();
                sqr22 += " Pref JOIN cCore_MasterDef ON cCore_MasterDef.iMasterTypeId = Pref.iValue where iCategory = 0 and iFieldId IN (0,1)\r\n                                     UNION\r\n\t\t\t\t\t\t\t\t\t select iMasterId iValue,sName sMasterName,iMasterId iFieldId from vmCore_Account where iMasterId=0'";
                sqr22 += " EXEC(@SQLString)\r\n                                    END";
                iExe = objval.GetExecute(sqr22, ref Errormessage, iCompId);

                // As in the year-end version, the view is always altered to the caption-based
                // definition after it is ensured to exist.
                sqr22 = "IF EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.VIEWS WHERE TABLE_NAME =";
                sqr22 = sqr22 + "'vGST_FAInvTags_" + iCurrentYearid.ToString() + "')";
                sqr22 += " BEGIN\r\n                                        DECLARE @SQLString NVARCHAR(MAX)                                        \r\n                                        Set @SQLString = 'alter view ";
                sqr22 = sqr22 + "vGST_FAInvTags_" + iCurrentYearid.ToString();
                sqr22 = sqr22 + " as\r\n                                     select Pref.iValue,cCore_MasterView.sCaption sMasterName,Pref.iFieldId from cCore_PreferenceVal_" + iCurrentYearid.ToString();
                sqr22 += " Pref JOIN cCore_MasterDef ON cCore_MasterDef.iMasterTypeId = Pref.iValue JOIN cCore_MasterView ON cCore_MasterView.iMasterId = cCore_MasterDef.iMasterTypeId where iCategory = 0 and iFieldId IN (0,1)\r\n                                     UNION\r\n\t\t\t\t\t\t\t\t\t select iMasterId iValue,sName sMasterName,iMasterId iFieldId from vmCore_Account where iMasterId=0'";
                sqr22 += " EXEC(@SQLString)\r\n                                    END";
                // The ALTER replaces whatever the create produced with the caption-based text
                // joined to cCore_MasterView, as in the year-end version. It runs on every call,
                // even when the view already existed.
                iExe = objval.GetExecute(sqr22, ref Errormessage, iCompId);

                sqr22 = "IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.VIEWS WHERE TABLE_NAME =";
                sqr22 = sqr22 + "'vGST_Vouchers_" + iCurrentYearid.ToString() + "')";
                sqr22 += " BEGIN\r\n                                        DECLARE @SQLString NVARCHAR(MAX)                                        \r\n                                        Set @SQLString = 'create view ";
                sqr22 = sqr22 + "vGST_Vouchers_" + iCurrentYearid.ToString();
                sqr22 = sqr22 + " as\r\n                                        select iMasterId iVoucherType,sName,sName sAbbr from vmCore_Account where iMasterId=0\r\n\t                                    UNION \r\n\t                                    select iVoucherType,sName,sAbbr from cCore_Vouchers_" + iCurrentYearid.ToString();
                // Same voucher filter as the year-end view. The high byte of iVoucherType must be
                // one of the listed masked values, and type 4097 is excluded on its own.
                sqr22 += " where (iVoucherType&0xff00) IN (768,1280,2560,6400,2304,3328,1792,5632,7424,3840,4096,4608,4864,6144,6912,7936,8192,2048) and iVoucherType not in (4097)'";
                sqr22 += " EXEC(@SQLString)\r\n                                    END";
                iExe = objval.GetExecute(sqr22, ref Errormessage, iCompId);


                FConvert.LogFile("GSTYearend.log", DateTime.Now.ToString() + " GST year wise Views successfully created");
                return string.Empty;
            }
            catch (Exception ex)
            {

                // Logged under the year-end method's label, so failures of the two view steps
                // share one name in GSTYearend.log. The logged statement shows which year id was
                // being built.
                FConvert.LogFile("GSTYearend.log", DateTime.Now.ToString() + " ViewsCreationYearWise : " + sqr22);
                FConvert.LogFile("GSTYearend.log", DateTime.Now.ToString() + " ViewsCreationYearWise : " + ex.Message);
                // An empty string comes back even after a failure, so a caller that checks the
                // result cannot tell success from failure. Only the log records the error.
                return string.Empty;
            }
        }
    }
}
