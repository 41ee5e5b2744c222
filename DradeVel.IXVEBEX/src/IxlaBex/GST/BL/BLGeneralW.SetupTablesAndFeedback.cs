/*
 * Brings the GST schema up to date and serves small lookups built on it. The setup method sends a
 * fixed sequence of T-SQL batches through objBLreg.GetExecute. Each batch checks
 * INFORMATION_SCHEMA before it creates a table, adds a column or alters a procedure, so running it
 * again leaves existing objects alone. Year-scoped tables take iYearId as a name suffix. The
 * feedback methods create, fill and read one table addressed by a three-part name, passing the
 * company id through to objBLreg, while the other methods read a company name or the voucher list
 * for the YearId field, or build fixed id-name lists. The methods with a try block log exceptions
 * to one log file and do not rethrow; the shared strError field receives errors from objBLreg.
 */
namespace IxlaBex.GST.BL
{
    using DradeVel.BL;
    using DradeVel.DataStructs;
    using FControls;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using Focus.Common.DataStructs;
    using VoucherType = DradeVel.DataStructs.VoucherType;
    public partial class BLGeneralW
    {
        #region Methods
        /// <summary>
        /// Runs every setup batch in order and returns true only when strError is null or empty
        /// after the last batch. Order matters: the cGST_Enable_Corepreferences columns need the
        /// CREATE of that table at the top, the year-scoped columns need the year tables created
        /// here, and the procedure rewrite at the end uses columns added by the batches before it.
        /// </summary>
        public bool CreateTbl_cGST_Enable_Lytepreferences(int iYearId)
        {
            // bReq is never changed, so it is the false value returned when strError holds an
            // error.
            bool bReq = false;
            string strSQLQuery = string.Empty;
            // The NOT EXISTS guard skips the CREATE when the table is already there, so the method
            // can run again without error. iYearId is a tinyint column here, so any stored year id
            // must fit between 0 and 255.
            strSQLQuery = @"DECLARE @SQLString NVARCHAR(MAX)
                             IF  NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'cGST_Enable_Corepreferences')
                             BEGIN
                                 Set @SQLString = 'CREATE TABLE cGST_Enable_Corepreferences ([iYearId] [tinyint] NOT NULL,[bBillwise] [bit] NOT NULL,[bBatch] [bit] NOT NULL,[bSMS] [bit] NOT NULL,[bEmail] [bit] NOT NULL,[bTAG] [bit] NOT NULL,sTagname [nvarchar](100) NULL,bNegativestock [bit] NOT NULL)'
                                 EXEC(@SQLString)
                             END";
            // Every setup batch passes 0 as the last argument, while the feedback methods pass the
            // company id instead.
            int i = objBLreg.GetExecute(strSQLQuery, ref strError, 0);

            // tGST_SMSCount has no key or constraints, so nothing here stops two rows for the same
            // voucher type.
            strSQLQuery = @"DECLARE @SQLString NVARCHAR(MAX)
                             IF  NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'tGST_SMSCount')
                             BEGIN
                                 Set @SQLString = 'CREATE TABLE tGST_SMSCount ([iVoucherType] [int],[iSMSCount] [int])'
                                 EXEC(@SQLString)
                             END";
            i = objBLreg.GetExecute(strSQLQuery, ref strError, 0);

            // The year table name is built in C#. With iYearId 3 the batch checks for and creates
            // cGST_Enable_CoreVouchersettings_3, whose foreign key
            // FK_Enable_CoreVouchersettings_3_iVoucherType points at
            // cCore_Vouchers_3.iVoucherType, so that voucher table must already exist or the
            // CREATE fails. The pieces are joined with no spaces, and this still parses because
            // each join falls next to a quote or a parenthesis.
            strSQLQuery = "DECLARE @SQLString NVARCHAR(MAX) IF  NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'cGST_Enable_CoreVouchersettings_" + iYearId.ToString() + "') BEGIN " +
               "Set @SQLString = 'CREATE TABLE cGST_Enable_CoreVouchersettings_" + iYearId.ToString() + "" +
               "([iVoucherType] [int] NOT NULL, [bEmail] [bit] NOT NULL,[iEmailTemplateId] [int] NOT NULL, [bSMS] [bit] NOT NULL, [iSMSTemplateId] [int] NOT NULL, " +
               "[bAutoInvoiceNo] [bit] NOT NULL, [sAutoInvoiceNo] [nvarchar](60)," +
               "[sTermsandConditions] [nvarchar](500) NOT NULL CONSTRAINT FK_Enable_CoreVouchersettings_" + iYearId.ToString() + "_iVoucherType FOREIGN KEY(iVoucherType) REFERENCES cCore_Vouchers_" + iYearId.ToString() + "(iVoucherType))'" +
               "EXEC(@SQLString)" +
               "END";
            i = objBLreg.GetExecute(strSQLQuery, ref strError, 0);

            // cGST_SMSInfo is shared by all years; iSMSId is an identity primary key that starts
            // at 1 and steps by 1, so inserts leave it out.
            strSQLQuery = "DECLARE @SQLString NVARCHAR(MAX) IF  NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'cGST_SMSInfo') BEGIN Set @SQLString = 'CREATE TABLE cGST_SMSInfo" +
                "([iSMSId] [int] IDENTITY(1, 1) PRIMARY KEY, [iNoofSMS_Released] [int],[iReleasedDate] [bigint], [bUsed] [bit])' EXEC(@SQLString)END";
            i = objBLreg.GetExecute(strSQLQuery, ref strError, 0);

            // Same year-suffix pattern as the voucher settings table. With iYearId 3 it creates
            // cGST_VoucherCustomfields_3 with a foreign key to cCore_Vouchers_3, so every
            // custom-field row must name a voucher type that exists in that year.
            strSQLQuery = "DECLARE @SQLString NVARCHAR(MAX) IF  NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'cGST_VoucherCustomfields_" + iYearId.ToString() + "') " +
               "BEGIN Set @SQLString = 'CREATE TABLE cGST_VoucherCustomfields_" + iYearId.ToString() + " ([iVoucherType] [int] NOT NULL, [sName] [nvarchar](60),[sFieldName][nvarchar](60),[sCaption] [nvarchar] (60) NOT NULL,[iFieldId][int]," +
               "[iDataTypeId] [int] NOT NULL, [iPositionId] [int] NOT NULL, [iStatusId] [int] NOT NULL,CONSTRAINT FK_cGST_VoucherCustomfields_" + iYearId.ToString() + "_iVoucherType FOREIGN KEY(iVoucherType) REFERENCES cCore_Vouchers_" + iYearId.ToString() + "(iVoucherType))'EXEC(@SQLString)END";
            i = objBLreg.GetExecute(strSQLQuery, ref strError, 0);

            // The ALTER batches on cGST_Preferences test only for the column, so that table must
            // already exist. Each NOT NULL column carries a named DEFAULT(0), so SQL Server fills
            // existing rows with 0. A NOT NULL column without a default cannot be added to a table
            // that already has rows.
            strSQLQuery = @"DECLARE @SQLString NVARCHAR(MAX)
                        IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME = 'bRCMMonthlycalculate' and TABLE_NAME = 'cGST_Preferences')
                        BEGIN
                            Set @SQLString = 'ALTER TABLE cGST_Preferences ADD [bRCMMonthlycalculate] [bit] NOT NULL CONSTRAINT DF_cGST_Preferences_bRCMMonthlycalculate DEFAULT(0)'
                            EXEC(@SQLString)
                        END";
            i = objBLreg.GetExecute(strSQLQuery, ref strError, 0);

            strSQLQuery = @"DECLARE @SQLString NVARCHAR(MAX)  
                        IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME = 'bMonthlySelfInvoicesPosted' and TABLE_NAME = 'cGST_Preferences')
                        BEGIN
                            Set @SQLString = 'ALTER TABLE cGST_Preferences ADD [bMonthlySelfInvoicesPosted] [bit] NOT NULL CONSTRAINT DF_cGST_Preferences_bMonthlySelfInvoicesPosted DEFAULT(0)'
                            EXEC(@SQLString)
                        END";
            i = objBLreg.GetExecute(strSQLQuery, ref strError, 0);

            // iRCMMonthlyAppDate is a bigint that defaults to 0, matching the bigint parameter of
            // the same name in the procedure altered at the end.
            strSQLQuery = @"DECLARE @SQLString NVARCHAR(MAX)     
                          IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME = 'iRCMMonthlyAppDate' and TABLE_NAME = 'cGST_Preferences')
                          BEGIN
                              Set @SQLString = 'ALTER TABLE cGST_Preferences ADD [iRCMMonthlyAppDate] [bigint] NOT NULL CONSTRAINT DF_cGST_Preferences_iRCMMonthlyAppDate DEFAULT(0)'
                              EXEC(@SQLString)
                          END";
            i = objBLreg.GetExecute(strSQLQuery, ref strError, 0);

            strSQLQuery = @"DECLARE @SQLString NVARCHAR(MAX)
                       IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME = 'bValidations' and TABLE_NAME = 'cGST_Preferences')
                       BEGIN
                       Set @SQLString = 'ALTER TABLE cGST_Preferences ADD [bValidations] [bit] NOT NULL CONSTRAINT DF_cGST_Preferences_bValidations DEFAULT(0)'
                       EXEC(@SQLString)
                       END";
            i = objBLreg.GetExecute(strSQLQuery, ref strError, 0);

            // Covers a year table that exists but lacks sTermsandConditions. The column added here
            // is nullable and has no default, unlike the NOT NULL column in the CREATE above, so
            // existing rows get NULL.
            strSQLQuery = "DECLARE @SQLString NVARCHAR(MAX) IF  NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME = 'sTermsandConditions' and TABLE_NAME = 'cGST_Enable_CoreVouchersettings_" + iYearId.ToString() + "') BEGIN Set @SQLString = 'ALTER TABLE cGST_Enable_CoreVouchersettings_" + iYearId.ToString() + " ADD [sTermsandConditions] [nvarchar] (500)' EXEC(@SQLString)END";
            i = objBLreg.GetExecute(strSQLQuery, ref strError, 0);

            // This batch and the next two alter cGST_Enable_Corepreferences, which the first batch
            // of this method creates, so they must stay after it.
            strSQLQuery = @"DECLARE @SQLString NVARCHAR(MAX)
                       IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME = 'bMultiTAG' and TABLE_NAME = 'cGST_Enable_Corepreferences')
                       BEGIN
                       Set @SQLString = 'ALTER TABLE cGST_Enable_Corepreferences ADD [bMultiTAG] [bit] NOT NULL CONSTRAINT DF_cGST_Enable_Corepreferences_bMultiTAG DEFAULT(0)'
                       EXEC(@SQLString)
                       END";
            i = objBLreg.GetExecute(strSQLQuery, ref strError, 0);

            strSQLQuery = @"DECLARE @SQLString NVARCHAR(MAX)
                       IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME = 'bEnablePOS' and TABLE_NAME = 'cGST_Enable_Corepreferences')
                       BEGIN
                       Set @SQLString = 'ALTER TABLE cGST_Enable_Corepreferences ADD [bEnablePOS] [bit] NOT NULL CONSTRAINT DF_cGST_Enable_Corepreferences_bEnablePOS DEFAULT(0)'
                       EXEC(@SQLString)
                       END";
            i = objBLreg.GetExecute(strSQLQuery, ref strError, 0);

            // iEmailSendType is an int rather than a bit, and existing rows get 0 through its
            // default.
            strSQLQuery = @"DECLARE @SQLString NVARCHAR(MAX)
                       IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME = 'iEmailSendType' and TABLE_NAME = 'cGST_Enable_Corepreferences')
                       BEGIN
                       Set @SQLString = 'ALTER TABLE cGST_Enable_Corepreferences ADD [iEmailSendType] [int] NOT NULL CONSTRAINT DF_cGST_Enable_Corepreferences_iEmailSendType DEFAULT(0)'
                       EXEC(@SQLString)
                       END";
            i = objBLreg.GetExecute(strSQLQuery, ref strError, 0);

            // sSMSUrl is added as a nullable column to the year table named with iYearId, so it
            // relies on the year table created earlier in this method.
            strSQLQuery = "DECLARE @SQLString NVARCHAR(MAX) IF  NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME = 'sSMSUrl' and TABLE_NAME = 'cGST_Enable_CoreVouchersettings_" + iYearId.ToString() + "') BEGIN Set @SQLString = 'ALTER TABLE cGST_Enable_CoreVouchersettings_" + iYearId.ToString() + " ADD [sSMSUrl] [nvarchar] (1000)' EXEC(@SQLString)END";
            i = objBLreg.GetExecute(strSQLQuery, ref strError, 0);

            // cGST_BasicCustomers is not year-scoped. Every column except iDate_EmailSent is NOT
            // NULL with no default, so inserts must supply each of them.
            strSQLQuery = "DECLARE @SQLString NVARCHAR(MAX) " +
                "IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'cGST_BasicCustomers') BEGIN Set @SQLString = " +
                        "'CREATE TABLE cGST_BasicCustomers ([iCompanyId] [int] NOT NULL,[bTurnoverExceed] [bit] NOT NULL,[iDate] [int] NOT NULL,[bEmail] [bit] NOT NULL," +
                        "[iDays] [int] NOT NULL,[iDate_EmailSent] [int] NULL)' " +
                    "EXEC(@SQLString)" +
                "END";
            i = objBLreg.GetExecute(strSQLQuery, ref strError, 0);

            strSQLQuery = @"DECLARE @SQLString NVARCHAR(MAX)
                            IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME = 'bISD' and  TABLE_NAME = 'cGST_Preferences')
                            BEGIN
                            Set @SQLString = 'ALTER TABLE cGST_Preferences ADD [bISD] [bit] NOT NULL CONSTRAINT DF_cGST_Preferences_bISD DEFAULT(0)'
                            EXEC(@SQLString)
                            END";
            i = objBLreg.GetExecute(strSQLQuery, ref strError, 0);
            // sISDNo is nullable, so unlike the bit columns above it needs no default to be added
            // to a table that has rows.
            strSQLQuery = @"DECLARE @SQLString NVARCHAR(MAX)
                            IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME = 'sISDNo' and TABLE_NAME = 'cGST_Preferences')
                            BEGIN
                            Set @SQLString = 'ALTER TABLE cGST_Preferences ADD [sISDNo] nvarchar(20) NULL'
                            EXEC(@SQLString)
                            END";
            i = objBLreg.GetExecute(strSQLQuery, ref strError, 0);

            // Rewrites pGST_SavePreferences so it accepts, inserts and updates bISD and sISDNo.
            // The guard skips the ALTER when either parameter already exists, and ALTER PROCEDURE
            // needs the procedure to be present. In the body, ''' + 'insert' + ''' ends and
            // reopens the outer literal, so the stored procedure compares @sOperation with
            // 'insert' or 'update'. Insert adds a row, update changes the row matching iCompanyId
            // and iCDId, and any other value does nothing. Errors are caught and returned through
            // @iErrorNo and @sErrorMsg.
            strSQLQuery = @"IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.PARAMETERS where SPECIFIC_NAME='pGST_SavePreferences' and (PARAMETER_NAME in ('@bISD','@sISDNo')))
                BEGIN
                    Declare @nSqlString nvarchar(max)
                    Set @nSqlString = 'ALTER PROCEDURE [dbo].[pGST_SavePreferences]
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
                    @bValidations           int,
                    @bISD                   int,
                    @sISDNo                 nvarchar(20),
                    @iErrorNo               INT = 0 OUTPUT,
                    @sErrorMsg              VARCHAR(500) OUTPUT
                    )
                    AS
                    BEGIN
                        BEGIN TRY
                            BEGIN
                                IF(@sOperation = '''+ 'insert' +''')
                                BEGIN
                                    INSERT INTO cGST_Preferences
                                     (iCDId, iCompanyId, sCompanyCode, sCompanyName, sAccountingYear, iYearId, iTag, sGSTIN, iGSTRegistrationDate, sTIN, 
                                      iStateName, sStateCode, sCompDtlsPAN, iTypeofTaxpayers, iShippingDetails,iShipAddIsASeperateMaster, 
                                      bTypeofSignature, sPAN, iAadharNo,iProductVersion, bITConCapitalGoods,bEcom_etin,iEComOperatorAsASeparateMaster,bB2CData, 
                                      sEtinAsExtraField,sNameoftheBank,sBranch,iAccountNo,bTaxRatesPopup,iCreatedDate, iModifiedDate, sPatchVersion,sAutoUpdateTime, fAggregateTurnOverLFY, fAggregateTurnOverAprJun,bRCMcalculate,bSelfInvoicesPosted,bRCMMonthlycalculate,bMonthlySelfInvoicesPosted,iRCMMonthlyAppDate,sPIN,bReportUOM,bInvNoValidate,bValidations,bISD,sISDNo)
                                    VALUES
                                      (@iCDId, @iCompanyId, @sCompanyCode, @sCompanyName, @sAccountingYear, @iYearId , @iTag, @sGSTIN, @iGSTRegistrationDate, @sTIN, 
                                       @iStateName, @sStateCode, @sCompDtlsPAN, @iTypeofTaxpayers,@iShippingDetails,@iShipAddIsASeperateMaster , 
                                       @bTypeofSignature, @sPAN, @iAadharNo, @iProductVersion, @bITConCapitalGoods,@bEcom_etin,@iEComOperatorAsASeparateMaster,@bB2CData,
                                       @sEtinAsExtraField,@sNameoftheBank,@sBranch,@iAccountNo,@bTaxRatesPopup,@iCreatedDate, @iModifiedDate, @sPatchVersion,@sAutoUpdateTime, @fAggregateTurnOverLFY, @fAggregateTurnOverAprJun,@bRCMcalculate,@bSelfInvoicesPosted,@bRCMMonthlycalculate,@bMonthlySelfInvoicesPosted,@iRCMMonthlyAppDate,@sPIN,@bReportUOM,@bInvNoValidate,@bValidations,@bISD,@sISDNo)
                                    IF @@ERROR = 0
                                    BEGIN
                                        SET @iCDId =@@IDENTITY
                                    END
                                END
                                ELSE IF(@sOperation = '''+ 'update' +''')
                                BEGIN
                                    UPDATE cGST_Preferences
                                    SET
                                sCompanyCode = @sCompanyCode, sCompanyName = @sCompanyName, sAccountingYear = @sAccountingYear, iYearId = @iYearId, iTag=@iTag,
								sGSTIN = @sGSTIN, iGSTRegistrationDate = @iGSTRegistrationDate, sTIN = @sTIN, iStateName=@iStateName, sStateCode=@sStateCode , fAggregateTurnOverLFY = @fAggregateTurnOverLFY,fAggregateTurnOverAprJun = @fAggregateTurnOverAprJun,
                                sCompDtlsPAN=@sCompDtlsPAN, iTypeofTaxpayers=@iTypeofTaxpayers,iShippingDetails= @iShippingDetails, iShipAddIsASeperateMaster = @iShipAddIsASeperateMaster , 
                                bTypeofSignature = @bTypeofSignature, sPAN = @sPAN, iAadharNo = @iAadharNo, iProductVersion = @iProductVersion, 
                                bITConCapitalGoods=@bITConCapitalGoods,bEcom_etin=@bEcom_etin,iEComOperatorAsASeparateMaster=@iEComOperatorAsASeparateMaster,bB2CData=@bB2CData,
                                sEtinAsExtraField=@sEtinAsExtraField,sNameoftheBank=@sNameoftheBank,sBranch=@sBranch,iAccountNo=@iAccountNo,bTaxRatesPopup=@bTaxRatesPopup,
                                iModifiedDate = @iModifiedDate,sPatchVersion=@sPatchVersion,sAutoUpdateTime=@sAutoUpdateTime,bRCMcalculate=@bRCMcalculate,bSelfInvoicesPosted=@bSelfInvoicesPosted,bRCMMonthlycalculate=@bRCMMonthlycalculate,bMonthlySelfInvoicesPosted=@bMonthlySelfInvoicesPosted,iRCMMonthlyAppDate=@iRCMMonthlyAppDate,sPIN=@sPIN,bReportUOM=@bReportUOM,bInvNoValidate=@bInvNoValidate,bValidations=@bValidations,bISD=@bISD,sISDNo=@sISDNo where iCompanyId = @iCompanyId and iCDId = @iCDId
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
            i = objBLreg.GetExecute(strSQLQuery, ref strError, 0);
            // The result depends only on strError; the row counts stored in i play no part in it.
            if (!string.IsNullOrEmpty(strError))
                return bReq;
            return true;
        }

        /// <summary>
        /// Creates the feedback table once in the Almeno8Erp database, whichever company id is
        /// passed. OBJECT_ID with type 'U' checks for a user table under that full name.
        /// </summary>
        public void CreateFeedbackTable(int iCompId)
        {
            // Besides the key, the table holds five int columns defaulting to 0, an optional
            // comment of up to 500 characters and a bigint date. iId is an identity primary key,
            // so callers never supply it.
            string StrSQLQuery = "DECLARE @SQLString NVARCHAR(MAX) IF OBJECT_ID(N'Almeno8Erp.dbo.cGST_Feedback', N'U') IS NULL BEGIN SET @SQLString = " +
                "'CREATE TABLE Almeno8Erp.[dbo].[cGST_Feedback]" +
                    "([iId] [int] IDENTITY (1, 1) NOT NULL," +
                    "[iYearId][int] NOT NULL, " +
                    "[iCompId][int] NOT NULL, " +
                    "[iColumn1][int] NOT NULL DEFAULT(0)," +
                    "[iColumn2][int] NOT NULL DEFAULT(0)," +
                    "[iColumn3][int] NOT NULL DEFAULT(0)," +
                    "[iColumn4][int] NOT NULL DEFAULT(0)," +
                    "[iColumn5][int] NOT NULL DEFAULT(0)," +
                    "[sComments][nvarchar](500)," +
                    "[dFeedbackDate] [bigint] NOT NULL," +
                    "CONSTRAINT PK_cGST_Feedback_iId PRIMARY KEY(iId))' " +
                "EXEC(@SQLString)" +
                "END";
            // Here the company id is passed instead of the 0 used by the setup batches. The
            // returned count is not checked, so the method reports nothing to its caller itself.
            int i = objBLreg.GetExecute(StrSQLQuery, ref strError, iCompId);
        }

        /// <summary>
        /// Inserts one feedback row. The iCompId argument goes to objBLreg, while the stored
        /// company id comes from _GSTFeedback.iCompId, so the two can differ. Exceptions are logged
        /// and swallowed, so the caller cannot tell from this method whether the row was written.
        /// </summary>
        public void SaveFeedbackForm(int iCompId, GSTFeedback _GSTFeedback)
        {
            try
            {
                // Numbers are written with ToString, and the comment is the only quoted value. A
                // null comment becomes an empty string and each single quote is doubled, so the
                // comment it's is sent as 'it''s'. iId is left out for the identity column to
                // fill.
                var res = "INSERT INTO [Almeno8Erp].[dbo].cGST_Feedback(iYearId,iCompId,iColumn1,iColumn2,iColumn3,iColumn4,iColumn5,sComments,dFeedbackDate) " +
                    "VALUES(" + _GSTFeedback.iYearId.ToString() + "," + _GSTFeedback.iCompId.ToString() + "," +
                    _GSTFeedback.iColumn1.ToString() + "," + _GSTFeedback.iColumn2.ToString() + "," + _GSTFeedback.iColumn3.ToString() + "," +
                    _GSTFeedback.iColumn4.ToString() + "," + _GSTFeedback.iColumn5.ToString() + ",'" + (_GSTFeedback.sComments ?? string.Empty).Replace("'", "''") + "'," +
                    _GSTFeedback.dFeedbackDate.ToString() + ")";

                var count = objBLreg.GetExecute(res, ref strError, iCompId);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, prefixed with the local time and the
                // method name; the stack trace is not kept.
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " BLGeneralW SaveFeedbackForm: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns every feedback row for one year and company, in whatever order the query yields,
        /// since it has no ORDER BY. If an exception occurs partway, the rows already converted
        /// stay in the list and it is returned as is, so an empty list can mean no rows or an early
        /// failure.
        /// </summary>
        public List<GSTFeedback> GetFeedbackValues(int iYearId, int iCompId)
        {
            var objfeedback = new List<GSTFeedback>();
            try
            {
                // ISNULL turns NULL columns into 0 or an empty string, so the Convert calls below
                // never see DBNull for those fields, which would make Convert.ToInt32 throw.
                string sqlQuery = "select iId,ISNULL(iYearId, 0) iYearId,"+
                    "ISNULL(iCompId, 0) iCompId,ISNULL(iColumn1, 0) iColumn1,ISNULL(iColumn2, 0) iColumn2,ISNULL(iColumn3, 0) iColumn3,ISNULL(iColumn4, 0) iColumn4,"+
                    "ISNULL(iColumn5, 0) iColumn5,ISNULL(sComments, '') sComments,ISNULL(dFeedbackDate,0) dFeedbackDate "+
                    "FROM [Almeno8Erp].[dbo].cGST_Feedback WHERE iYearId = " + iYearId.ToString() + " AND  iCompId = " + iCompId.ToString();

                // The company id both filters the rows and goes to objBLreg. If the result has no
                // first table, indexing Tables[0] throws and the catch returns the empty list.
                var ds = objBLreg.GetData(sqlQuery, ref strError, iCompId);

                GSTFeedback _gstfeedback;
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    _gstfeedback = new GSTFeedback();
                    _gstfeedback.iId = Convert.ToInt32(ds.Tables[0].Rows[i]["iId"]);
                    _gstfeedback.iYearId = Convert.ToInt32(ds.Tables[0].Rows[i]["iYearId"]);
                    _gstfeedback.iCompId = Convert.ToInt32(ds.Tables[0].Rows[i]["iCompId"]);
                    _gstfeedback.iColumn1 = Convert.ToInt32(ds.Tables[0].Rows[i]["iColumn1"]);
                    _gstfeedback.iColumn2 = Convert.ToInt32(ds.Tables[0].Rows[i]["iColumn2"]);
                    _gstfeedback.iColumn3 = Convert.ToInt32(ds.Tables[0].Rows[i]["iColumn3"]);
                    _gstfeedback.iColumn4 = Convert.ToInt32(ds.Tables[0].Rows[i]["iColumn4"]);
                    _gstfeedback.iColumn5 = Convert.ToInt32(ds.Tables[0].Rows[i]["iColumn5"]);
                    _gstfeedback.sComments = Convert.ToString(ds.Tables[0].Rows[i]["sComments"]);
                    // dFeedbackDate is read as Int64 to match the bigint column.
                    _gstfeedback.dFeedbackDate = Convert.ToInt64(ds.Tables[0].Rows[i]["dFeedbackDate"]);
                    objfeedback.Add(_gstfeedback);
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " BLGeneralW GetFeedbackValues: " + ex.Message);
            }
            return objfeedback;
        }
        #endregion

        /// <summary>
        /// Reads the company with the given id and returns its name. With no rows the
        /// result is an empty string.
        /// </summary>
        public string GetCompanyName(int Companyid)
        {
            string iname = string.Empty;
            try
            {
                // The id is sent as the parameter @iCompanyId rather than pasted into the text,
                // and 0 goes as the company argument, as in the setup batches. If several rows
                // match, each pass of the loop overwrites iname, so the name from the last row is
                // returned.
                DataSet ds = objBLreg.GetData("select iCompanyId,sCompanyName from mCore_Company where iCompanyId = @iCompanyId", ref strError, 0, "@iCompanyId", Companyid);
                for (int j = 0; j < ds.Tables[0].Rows.Count; j++)
                {
                    // A DBNull name turns into an empty string through ToString.
                    iname = Convert.ToString(ds.Tables[0].Rows[j]["sCompanyName"].ToString());
                }
                return iname;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " BLGeneralW GetCompanyName: " + ex.Message);
                return iname;
            }

        }

        /// <summary>
        /// Reads every voucher type of the year held in the YearId field rather than a parameter,
        /// so that field must be set first. The rows are returned wrapped in a new VoucherType
        /// through its vouchertinfo member.
        /// </summary>
        public VoucherType GetVoucher()
        {
            VoucherType voucherty = new VoucherType();
            try
            {
                // With YearId 3 the query reads cCore_Vouchers_3, the same table the year-scoped
                // foreign keys point at.
                DataSet ds = objBLreg.GetData("select iVoucherType,sName,sAbbr from cCore_Vouchers_" + YearId.ToString(), ref strError, 0);
                List<VoucherType> vtyinfo = new List<VoucherType>();
                for (int j = 0; j < ds.Tables[0].Rows.Count; j++)
                {
                    VoucherType vty = new VoucherType();
                    // iVoucherType goes through ToString before Convert.ToInt32, so a DBNull value
                    // becomes an empty string, the conversion throws, and control ends in the
                    // catch below.
                    vty.iVoucherType = Convert.ToInt32(ds.Tables[0].Rows[j]["iVoucherType"].ToString());
                    vty.sName = ds.Tables[0].Rows[j]["sName"].ToString();
                    vty.sAbbr = ds.Tables[0].Rows[j]["sAbbr"].ToString();
                    vtyinfo.Add(vty);
                }
                voucherty.vouchertinfo = vtyinfo;
                return voucherty;
            }
            catch (Exception ex)
            {
                // vouchertinfo is set only after the loop, so on failure the returned object keeps
                // whatever that member held after construction and carries none of the rows read.
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " BLGeneralW : GetVoucher: " + ex.Message);
                return voucherty;
            }

        }


        /// <summary>
        /// With bEdit true the argument is replaced by a new list of twelve entries, ids 0 to 11,
        /// with id 0 as a blank first choice. With bEdit false the list passed in is returned
        /// unchanged, even if it is null. The parameter is a reference passed by value, so callers
        /// see the new list only through the return value.
        /// </summary>
        public List<IdNamePair> BindBusinessTypes(List<IdNamePair> lstBtypes, bool bEdit)
        {
            try
            {
                if (bEdit == true)
                {
                    lstBtypes = new List<IdNamePair>();
                    lstBtypes.Add(new IdNamePair() { ID = 0, Name = "" });
                    lstBtypes.Add(new IdNamePair() { ID = 1, Name = "B2B" });
                    lstBtypes.Add(new IdNamePair() { ID = 2, Name = "B2C" });
                    lstBtypes.Add(new IdNamePair() { ID = 3, Name = "EXP" });
                    lstBtypes.Add(new IdNamePair() { ID = 4, Name = "IMP" });
                    lstBtypes.Add(new IdNamePair() { ID = 5, Name = "CN-Purchase" });
                    lstBtypes.Add(new IdNamePair() { ID = 6, Name = "DN-Purchase" });
                    lstBtypes.Add(new IdNamePair() { ID = 7, Name = "CN-Sales" });
                    lstBtypes.Add(new IdNamePair() { ID = 8, Name = "DN-Sales" });
                    lstBtypes.Add(new IdNamePair() { ID = 9, Name = "Advanced Tax" });
                    lstBtypes.Add(new IdNamePair() { ID = 10, Name = "Reverse Charge (UR Dealer)" });
                    lstBtypes.Add(new IdNamePair() { ID = 11, Name = "Refund Voucher" });
                }
            }
            catch (Exception ex)
            {
                // The exception message is both logged and copied into the shared strError, and
                // whatever lstBtypes holds at that point is still returned.
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " BLGeneralW :BindBusinessTypes: " + ex.Message);
                strError = ex.Message;
            }
            return lstBtypes;
        }

        /// <summary>
        /// Builds a new list on each call with eight entries, ids -1 to 6. The blank entry uses -1
        /// here, unlike the business-type list where the blank is 0, since id 0 already names a
        /// purchase type.
        /// </summary>
        public List<IdNamePair> BindTypeofPurchase()
        {
            var lstTypeofpurchase = new List<IdNamePair>();
            try
            {
                lstTypeofpurchase.Add(new IdNamePair() { ID = -1, Name = "" });
                lstTypeofpurchase.Add(new IdNamePair() { ID = 0, Name = "Non Business(T1)" });
                lstTypeofpurchase.Add(new IdNamePair() { ID = 1, Name = "Exempt Supply(T2)" });
                lstTypeofpurchase.Add(new IdNamePair() { ID = 2, Name = "CR not available(T3)" });
                lstTypeofpurchase.Add(new IdNamePair() { ID = 3, Name = "Taxable Supply(T4)" });
                lstTypeofpurchase.Add(new IdNamePair() { ID = 4, Name = "CC Non Business" });
                lstTypeofpurchase.Add(new IdNamePair() { ID = 5, Name = "CC Exempt Supply" });
                lstTypeofpurchase.Add(new IdNamePair() { ID = 6, Name = "Ineligible Credit Section 17(5)" });
            }
            catch (Exception ex)
            {
                // If an Add throws, the message is logged and copied to strError, and the entries
                // added before the failure are returned.
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " BLGeneralW :BindTypeofPurchase: " + ex.Message);
                strError = ex.Message;
            }
            return lstTypeofpurchase;
        }
    }
}
