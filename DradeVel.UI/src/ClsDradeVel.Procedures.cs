/*
 * Upgrades GST-related stored procedures in a company database from the client side. A single
 * method builds T-SQL text as C# strings and passes each of four batches in turn to
 * objBLReg.GetExecute, together with the company id. Every batch puts a dynamic CREATE or ALTER
 * inside a catalog check and runs it through sp_executesql. This is needed because CREATE and
 * ALTER PROCEDURE must be the only statement in their batch and cannot sit directly inside an IF.
 * The class field sError is shared by all four calls and by the catch handler. Since the method
 * returns nothing, its outcome shows up only in that field and in the log file.
 */
using System;
using System.Windows.Forms;
using System.Windows;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using FJSchema = TelsaRix.Schema;
using System.Net.NetworkInformation;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Microsoft.CSharp;
using System.IO.Compression;
using System.Web;

namespace DradeVel.UI
{
    public partial class ClsDradeVel
    {
        /// <summary>
        /// Brings the per-year section procedure and the shared preferences procedure to the
        /// parameter shape this build expects, by running four T-SQL batches in order against the
        /// company's database. Each batch checks the catalog first, so on an up-to-date database a
        /// repeat call alters only the section procedure, which the second batch rewrites whenever
        /// it exists. iYearId picks the procedure and table suffix; for example, 12 gives
        /// pGST_Sections_12 and cGST_Sections_12. iCompId is only passed through to GetExecute.
        /// </summary>
        public void ReIndexProcedure(int iCompId, int iYearId)
        {
            // An exception while running any batch stops the remaining ones. The catch below logs
            // it and copies its message into sError.
            try
            {
                // sSql holds one batch at a time and is overwritten before each GetExecute call,
                // so its empty start value is never sent. The only C# value spliced into the text
                // is iYearId.ToString(). From there the year lives in the server-side @iYearId
                // variable, which is why the procedure and table names are built with cast(...)
                // inside the nested literal rather than in C#. The \r\n breaks are kept in the
                // dynamic text. As a result, the stored procedure definition, and the Print output
                // of the batches that print it, keep the line layout written here.
                string sSql = string.Empty;
                // First batch: runs only when pGST_Sections_<year> has no @bEWaybill parameter,
                // and replaces it with a version taking @bEWaybill and @bValidateGSTIN. The year
                // is set as an int variable and cast to varchar(3) on the server, so the name
                // suffix allows up to three digits. The procedure body is itself a string literal,
                // so every quote meant for the stored text is doubled. '''+ 'insert' +''' ends up
                // as IF(@sOperation = 'insert') and '''+ '' +''' ends up as ''. ALTER keeps the
                // procedure's existing permissions, which drop-and-create would not.
                sSql = "Declare @iYearId int set @iYearId = " + iYearId.ToString() + " IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.PARAMETERS where SPECIFIC_NAME='pGST_Sections_'+cast(@iYearId as varchar(3))+'' and (PARAMETER_NAME='@bEWaybill'))\r\n" +
                "                BEGIN\r\n" +
                "                    Declare @nSqlString nvarchar(max)\r\n" +
                "                    Set @nSqlString = 'ALTER PROCEDURE [dbo].[pGST_Sections_'+cast(@iYearId as varchar(3))+']\r\n" +
                "                    (\r\n" +
                "                    @sOperation             nvarchar(100),                    \r\n" +
                "                    @iSId\t\t\t\t\tint,\r\n" +
                "                    @sRetrunName            nvarchar(50),\r\n" +
                "                    @sSectionName           nvarchar(100),\r\n" +
                "                    @iNatureOfDocument      int,\r\n" +
                "                    @iVoucherType           int,\r\n" +
                "                    @bBTypeselection        bit,\r\n" +
                "                    @bCreateExtrafieldsIndiffTab bit,\r\n" +
                "                    @bEWaybill bit,\r\n" +
                "                    @bValidateGSTIN bit,\r\n" +
                "                    @iErrorNo               INT = 0 OUTPUT,\r\n" +
                "                    @sErrorMsg              VARCHAR(500) OUTPUT\r\n" +
                "                    )\r\n" +
                "                    AS\r\n" +
                "                    BEGIN\r\n" +
                "                        BEGIN TRY\r\n" +
                "                            BEGIN\r\n" +
                "                                IF(@sOperation = '''+ 'insert' +''')\r\n" +
                "                                BEGIN\r\n" +
                "                                    INSERT INTO cGST_Sections_'+cast(@iYearId as varchar(3))+'\r\n" +
                "                                     (iSId,sRetrunName,sSectionName,iNatureOfDocument,iVoucherType,bBTypeselection,bCreateExtrafieldsIndiffTab,bEWaybill,bValidateGSTIN)\r\n" +
                "                                    VALUES\r\n" +
                "                                     (@iSId,@sRetrunName,@sSectionName,@iNatureOfDocument,@iVoucherType,@bBTypeselection,@bCreateExtrafieldsIndiffTab,@bEWaybill,@bValidateGSTIN)\r\n" +
                "                                    IF @@ERROR = 0\r\n" +
                "                                    BEGIN\r\n" +
                "                                        SET @iSId =@@IDENTITY\r\n" +
                "                                    END\r\n" +
                "                                END\r\n" +
                "                                ELSE IF(@sOperation = '''+ 'update' +''')\r\n" +
                "                                BEGIN\r\n" +
                "                                    UPDATE cGST_Sections_'+cast(@iYearId as varchar(3))+'\r\n" +
                "                                    SET\r\n" +
                "\t\t\t\t\t\t\t\t\tsRetrunName=@sRetrunName, sSectionName=@sSectionName,iNatureOfDocument=@iNatureOfDocument, iVoucherType=@iVoucherType, bBTypeselection=@bBTypeselection, \r\n" +
                "                                    bCreateExtrafieldsIndiffTab=@bCreateExtrafieldsIndiffTab,bEWaybill=@bEWaybill,bValidateGSTIN=@bValidateGSTIN where iSId = @iSId\r\n" +
                "                                END\r\n" +
                "                            END\r\n" +
                "                        END TRY\r\n" +
                "                        BEGIN CATCH\r\n" +
                "                            SET NOCOUNT OFF\r\n" +
                "                            SET @sErrorMsg = ISNULL(@sErrorMsg, '''+ '' +''') + '''+ 'pGST_Sections_'+cast(@iYearId as varchar(3))+'' +'''\r\n" +
                "                            SET @sErrorMsg = @sErrorMsg + '''+ '[ErrorNo: ' +''' + CAST(ERROR_NUMBER() as varchar(10)) + '''+'] Error Message: '+''' + ERROR_MESSAGE()\r\n" +
                "                            SET @iErrorNo = ERROR_NUMBER()\r\n" +
                "                        END CATCH\r\n" +
                "                    END'\r\n" +
                "                    Print @nSqlString\r\n" +
                "                    EXEC sp_executesql @nSqlString\r\n" +
                "                END";
                // Once this batch has run, the procedure has @bEWaybill, so later calls skip the
                // first batch and rely on the second.
                int iRowsAffected = objBLReg.GetExecute(sSql, ref sError, iCompId);
                
                // Second batch: runs whenever the year's procedure exists, whatever its parameters
                // are, and writes the same definition again. Its text is what the procedure holds
                // after this method returns. A change to the section procedure therefore has to be
                // made here as well as in the first batch, or this batch undoes it. Like the
                // others, the generated procedure catches its own errors and returns them through
                // @iErrorNo and @sErrorMsg instead of raising them, so callers must read those
                // outputs. For example, error 547 with @sErrorMsg passed as NULL gives @iErrorNo
                // 547 and a message starting "pGST_Sections_12[ErrorNo: 547] Error Message: ".
                // That message is cut to 500 characters by the VARCHAR(500) parameter.
                sSql = "Declare @iYearId int set @iYearId = " + iYearId.ToString() + " IF EXISTS(SELECT 1 FROM sys.procedures WHERE object_id = OBJECT_ID(N'dbo.pGST_Sections_'+cast(@iYearId as varchar(3))+''))\r\n" +
                           "                           BEGIN\r\n" +
                           "                               Declare @nSqlString nvarchar(max)\r\n" +
                           "                               Set @nSqlString = 'ALTER PROCEDURE [dbo].[pGST_Sections_'+cast(@iYearId as varchar(3))+']\r\n" +
                           "                               (\r\n" +
                           "                               @sOperation             nvarchar(100),                    \r\n" +
                           "                               @iSId\t\t\t\t\tint,\r\n" +
                           "                               @sRetrunName            nvarchar(50),\r\n" +
                           "                               @sSectionName           nvarchar(100),\r\n" +
                           "                               @iNatureOfDocument      int,\r\n" +
                           "                               @iVoucherType           int,\r\n" +
                           "                               @bBTypeselection        bit,\r\n" +
                           "                               @bCreateExtrafieldsIndiffTab bit,\r\n" +
                           "                               @bEWaybill bit,\r\n" +
                           "                               @bValidateGSTIN bit,\r\n" +
                           "                               @iErrorNo               INT = 0 OUTPUT,\r\n" +
                           "                               @sErrorMsg              VARCHAR(500) OUTPUT\r\n" +
                           "                               )\r\n" +
                           "                               AS\r\n" +
                           "                               BEGIN\r\n" +
                           "                                   BEGIN TRY\r\n" +
                           "                                       BEGIN\r\n" +
                           "                                           IF(@sOperation = '''+ 'insert' +''')\r\n" +
                           "                                           BEGIN\r\n" +
                           "                                               INSERT INTO cGST_Sections_'+cast(@iYearId as varchar(3))+'\r\n" +
                           "                                                (iSId,sRetrunName,sSectionName,iNatureOfDocument,iVoucherType,bBTypeselection,bCreateExtrafieldsIndiffTab,bEWaybill,bValidateGSTIN)\r\n" +
                           "                                               VALUES\r\n" +
                           "                                                (@iSId,@sRetrunName,@sSectionName,@iNatureOfDocument,@iVoucherType,@bBTypeselection,@bCreateExtrafieldsIndiffTab,@bEWaybill,@bValidateGSTIN)\r\n" +
                           "                                               IF @@ERROR = 0\r\n" +
                           "                                               BEGIN\r\n" +
                           "                                                   SET @iSId =@@IDENTITY\r\n" +
                           "                                               END\r\n" +
                           "                                           END\r\n" +
                           "                                           ELSE IF(@sOperation = '''+ 'update' +''')\r\n" +
                           "                                           BEGIN\r\n" +
                           "                                               UPDATE cGST_Sections_'+cast(@iYearId as varchar(3))+'\r\n" +
                           "                                               SET\r\n" +
                           "                \t\t\t\tsRetrunName=@sRetrunName, sSectionName=@sSectionName,iNatureOfDocument=@iNatureOfDocument, iVoucherType=@iVoucherType, bBTypeselection=@bBTypeselection, \r\n" +
                           "                                               bCreateExtrafieldsIndiffTab=@bCreateExtrafieldsIndiffTab,bEWaybill=@bEWaybill,bValidateGSTIN=@bValidateGSTIN where iSId = @iSId\r\n" +
                           "                                           END\r\n" +
                           "                                       END\r\n" +
                           "                                   END TRY\r\n" +
                           "                                   BEGIN CATCH\r\n" +
                           "                                       SET NOCOUNT OFF\r\n" +
                           "                                       SET @sErrorMsg = ISNULL(@sErrorMsg, '''+ '' +''') + '''+ 'pGST_Sections_'+cast(@iYearId as varchar(3))+'' +'''\r\n" +
                           "                                       SET @sErrorMsg = @sErrorMsg + '''+ '[ErrorNo: ' +''' + CAST(ERROR_NUMBER() as varchar(10)) + '''+'] Error Message: '+''' + ERROR_MESSAGE()\r\n" +
                           "                                       SET @iErrorNo = ERROR_NUMBER()\r\n" +
                           "                                   END CATCH\r\n" +
                           "                               END'\r\n" +
                           "                               Print @nSqlString\r\n" +
                           "                               EXEC sp_executesql @nSqlString\r\n" +
                           "                           END";
                // Each batch decides from the catalog on its own, so this runs whether or not the
                // earlier batches changed anything.
                iRowsAffected = objBLReg.GetExecute(sSql, ref sError, iCompId);

                // Third batch: creates pGST_SavePreferences. With no PARAMETER_NAME filter, the
                // check matches only when the catalog lists no parameters under that name, which
                // is the case when the procedure does not exist yet. This batch must run before
                // the fourth one, whose ALTER needs an existing procedure.
                sSql = "IF Not EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.PARAMETERS where SPECIFIC_NAME='pGST_SavePreferences')\r\n" +
                "                BEGIN\r\n" +
                "                    Declare @nSqlString nvarchar(max)\r\n" +
                "                    Set @nSqlString = 'Create PROCEDURE [dbo].[pGST_SavePreferences]\r\n" +
                "                     (\r\n" +
                "                    @sOperation             nvarchar(100),                    \r\n" +
                "                    @iCDId                  int,\r\n" +
                "                    @iCompanyId             int,\r\n" +
                "                    @sCompanyCode           nvarchar(6),\r\n" +
                "                    @sCompanyName           nvarchar(100),\r\n" +
                "                    @sAccountingYear        nvarchar(10),\r\n" +
                "                    @iYearId                tinyint,\t\r\n" +
                "\t\t\t\t\t@iTag           \t\tint,\t\t\t\t\t\t\r\n" +
                "\t\t\t\t\t@sGSTIN\t\t\t\t\tnvarchar(20), \r\n" +
                "                    @iGSTRegistrationDate   bigint,\r\n" +
                "\t\t\t\t\t@sTIN                   nvarchar(11),\r\n" +
                "\t\t\t\t\t@iStateName\t\t\t\tint,\r\n" +
                "\t\t\t\t\t@sStateCode\t\t\t\tnvarchar(6),\t\t\t\t\r\n" +
                "\t\t\t\t\t@fAggregateTurnOverLFY\tfloat, \r\n" +
                "                    @fAggregateTurnOverAprJun float, \r\n" +
                "                    @sCompDtlsPAN           nvarchar(20), \r\n" +
                "                    @iTypeofTaxpayers       int,\r\n" +
                "                    @iShippingDetails\t\tint,  \r\n" +
                "\t\t\t\t\t@iShipAddIsASeperateMaster\t\tint,\r\n" +
                "\t\t\t\t\t@bTypeofSignature\t\tint,\r\n" +
                "\t\t\t\t\t@sPAN\t\t\t\t\tnvarchar(20), \r\n" +
                "\t\t\t\t\t@iAadharNo\t\t\t\tbigint,                    \r\n" +
                "                    @iProductVersion        int,\r\n" +
                "                    @bITConCapitalGoods     int,\r\n" +
                "                    @bEcom_etin             int,\r\n" +
                "                    @iEComOperatorAsASeparateMaster        int,\r\n" +
                "                    @bB2CData               int,\r\n" +
                "                    @sEtinAsExtraField      nvarchar(20),\r\n" +
                "                    @sNameoftheBank         nvarchar(50),\r\n" +
                "                    @sBranch                nvarchar(50),\r\n" +
                "                    @iAccountNo             nvarchar(50),\r\n" +
                "                    @bTaxRatesPopup\t\t    int,\r\n" +
                "                    @iCreatedDate           bigint,\r\n" +
                "                    @iModifiedDate          bigint,\r\n" +
                "                    @sPatchVersion          nvarchar(50),\r\n" +
                "                    @sAutoUpdateTime        nvarchar(10),\r\n" +
                "                    @bRCMcalculate\t\t    int,\r\n" +
                "                    @bSelfInvoicesPosted\tint,\r\n" +
                "                    @bRCMMonthlycalculate   int,\r\n" +
                "                    @bMonthlySelfInvoicesPosted int,\r\n" +
                "                    @iRCMMonthlyAppDate     bigint,\r\n" +
                "                    @sPIN                   nvarchar(10),\r\n" +
                "                    @bReportUOM \t\t    int,\r\n" +
                "                    @bInvNoValidate         int,\r\n" +
                "                    @bISD                   int,\r\n" +
                "                    @sISDNo                 nvarchar(20),\r\n" +
                "                    @iErrorNo               INT = 0 OUTPUT,\r\n" +
                "                    @sErrorMsg              VARCHAR(500) OUTPUT\r\n" +
                "                    )\r\n" +
                "                    AS\r\n" +
                "                    BEGIN\r\n" +
                "                        BEGIN TRY\r\n" +
                "                            BEGIN\r\n" +
                "                                IF(@sOperation = '''+ 'insert' +''')\r\n" +
                "                                BEGIN\r\n" +
                "                                    INSERT INTO cGST_Preferences\r\n" +
                "                                     (iCDId, iCompanyId, sCompanyCode, sCompanyName, sAccountingYear, iYearId, iTag, sGSTIN, iGSTRegistrationDate, sTIN, \r\n" +
                "                                      iStateName, sStateCode, sCompDtlsPAN, iTypeofTaxpayers, iShippingDetails,iShipAddIsASeperateMaster, \r\n" +
                "                                      bTypeofSignature, sPAN, iAadharNo,iProductVersion, bITConCapitalGoods,bEcom_etin,iEComOperatorAsASeparateMaster,bB2CData, \r\n" +
                "                                      sEtinAsExtraField,sNameoftheBank,sBranch,iAccountNo,bTaxRatesPopup,iCreatedDate, iModifiedDate, sPatchVersion,sAutoUpdateTime, fAggregateTurnOverLFY, fAggregateTurnOverAprJun,bRCMcalculate,bSelfInvoicesPosted,bRCMMonthlycalculate,bMonthlySelfInvoicesPosted,iRCMMonthlyAppDate,sPIN,bReportUOM,bInvNoValidate,bISD,sISDNo)\r\n" +
                "                                    VALUES\r\n" +
                "                                      (@iCDId, @iCompanyId, @sCompanyCode, @sCompanyName, @sAccountingYear, @iYearId , @iTag, @sGSTIN, @iGSTRegistrationDate, @sTIN, \r\n" +
                "                                       @iStateName, @sStateCode, @sCompDtlsPAN, @iTypeofTaxpayers,@iShippingDetails,@iShipAddIsASeperateMaster , \r\n" +
                "                                       @bTypeofSignature, @sPAN, @iAadharNo, @iProductVersion, @bITConCapitalGoods,@bEcom_etin,@iEComOperatorAsASeparateMaster,@bB2CData,\r\n" +
                "                                       @sEtinAsExtraField,@sNameoftheBank,@sBranch,@iAccountNo,@bTaxRatesPopup,@iCreatedDate, @iModifiedDate, @sPatchVersion,@sAutoUpdateTime, @fAggregateTurnOverLFY, @fAggregateTurnOverAprJun,@bRCMcalculate,@bSelfInvoicesPosted,@bRCMMonthlycalculate,@bMonthlySelfInvoicesPosted,@iRCMMonthlyAppDate,@sPIN,@bReportUOM,@bInvNoValidate,@bISD,@sISDNo)\r\n" +
                "                                    IF @@ERROR = 0\r\n" +
                "                                    BEGIN\r\n" +
                "                                        SET @iCDId =@@IDENTITY\r\n" +
                "                                    END\r\n" +
                "                                END\r\n" +
                "                                ELSE IF(@sOperation = '''+ 'update' +''')\r\n" +
                "                                BEGIN\r\n" +
                "                                    UPDATE cGST_Preferences\r\n" +
                "                                    SET\r\n" +
                "                                sCompanyCode = @sCompanyCode, sCompanyName = @sCompanyName, sAccountingYear = @sAccountingYear, iYearId = @iYearId, iTag=@iTag,\r\n" +
                "\t\t\t\t\t\t\t\tsGSTIN = @sGSTIN, iGSTRegistrationDate = @iGSTRegistrationDate, sTIN = @sTIN, iStateName=@iStateName, sStateCode=@sStateCode , fAggregateTurnOverLFY = @fAggregateTurnOverLFY,fAggregateTurnOverAprJun = @fAggregateTurnOverAprJun,\r\n" +
                "                                sCompDtlsPAN=@sCompDtlsPAN, iTypeofTaxpayers=@iTypeofTaxpayers,iShippingDetails= @iShippingDetails, iShipAddIsASeperateMaster = @iShipAddIsASeperateMaster , \r\n" +
                "                                bTypeofSignature = @bTypeofSignature, sPAN = @sPAN, iAadharNo = @iAadharNo, iProductVersion = @iProductVersion, \r\n" +
                "                                bITConCapitalGoods=@bITConCapitalGoods,bEcom_etin=@bEcom_etin,iEComOperatorAsASeparateMaster=@iEComOperatorAsASeparateMaster,bB2CData=@bB2CData,\r\n" +
                "                                sEtinAsExtraField=@sEtinAsExtraField,sNameoftheBank=@sNameoftheBank,sBranch=@sBranch,iAccountNo=@iAccountNo,bTaxRatesPopup=@bTaxRatesPopup,\r\n" +
                "                                iModifiedDate = @iModifiedDate,sPatchVersion=@sPatchVersion,sAutoUpdateTime=@sAutoUpdateTime,bRCMcalculate=@bRCMcalculate,bSelfInvoicesPosted=@bSelfInvoicesPosted,bRCMMonthlycalculate=@bRCMMonthlycalculate,bMonthlySelfInvoicesPosted=@bMonthlySelfInvoicesPosted,iRCMMonthlyAppDate=@iRCMMonthlyAppDate,sPIN=@sPIN,bReportUOM=@bReportUOM,bInvNoValidate=@bInvNoValidate,bISD=@bISD,sISDNo=@sISDNo where iCompanyId = @iCompanyId and iCDId = @iCDId\r\n" +
                "                                END\r\n" +
                "                            END\r\n" +
                "                        END TRY\r\n" +
                "                        BEGIN CATCH\r\n" +
                "                            SET NOCOUNT OFF\r\n" +
                "                            SET @sErrorMsg = ISNULL(@sErrorMsg, '''+ '' +''') + '''+ 'pGST_SavePreferences' +'''\r\n" +
                "                            SET @sErrorMsg = @sErrorMsg + '''+ '[ErrorNo: ' +''' + CAST(ERROR_NUMBER() as varchar(10)) + '''+'] Error Message: '+''' + ERROR_MESSAGE()\r\n" +
                "                            SET @iErrorNo = ERROR_NUMBER()\r\n" +
                "                        END CATCH\r\n" +
                "                    END'\r\n" +
                "                    Print @nSqlString\r\n" +
                "                    EXEC sp_executesql @nSqlString\r\n" +
                "                END";
                // A freshly created procedure has no @bEnableBlockedGSTIN parameter, so in that
                // case the next batch alters it in the same call.
                iRowsAffected = objBLReg.GetExecute(sSql, ref sError, iCompId);

                // Fourth batch: upgrades pGST_SavePreferences when it has no @bEnableBlockedGSTIN
                // parameter, which serves as the marker for this shape. When parameters are added
                // later, the check has to name the newest one, or databases already past this
                // marker are never altered. The text is built in three pieces appended to
                // @nSqlString. Each piece that follows a closing BEGIN' starts with a space so the
                // keywords stay apart in the joined text, giving "BEGIN INSERT" and "BEGIN
                // UPDATE".
                sSql = "IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.PARAMETERS where SPECIFIC_NAME='pGST_SavePreferences' and (PARAMETER_NAME='@bEnableBlockedGSTIN'))\r\n" +
                "                BEGIN\r\n" +
                "                     Declare @nSqlString nvarchar(max)\r\n" +
                "                    Set @nSqlString = 'ALTER PROCEDURE [dbo].[pGST_SavePreferences]\r\n" +
                "                    (\r\n" +
                "                    @sOperation             nvarchar(100),                    \r\n" +
                "                    @iCDId                  int,\r\n" +
                "                    @iCompanyId             int,\r\n" +
                "                    @sCompanyCode           nvarchar(6),\r\n" +
                "                    @sCompanyName           nvarchar(100),\r\n" +
                "                    @sLegalName             nvarchar(100),\r\n" +
                "                    @sAccountingYear        nvarchar(10),\r\n" +
                "                    @iYearId                tinyint,\t\r\n" +
                "\t\t\t\t\t@iTag           \t\tint,\t\t\t\t\t\t\r\n" +
                "\t\t\t\t\t@sGSTIN\t\t\t\t\tnvarchar(20), \r\n" +
                "                    @iGSTRegistrationDate   bigint,\r\n" +
                "\t\t\t\t\t@sTIN                   nvarchar(11),\r\n" +
                "\t\t\t\t\t@iStateName\t\t\t\tint,\r\n" +
                "\t\t\t\t\t@sStateCode\t\t\t\tnvarchar(6),\t\t\t\t\r\n" +
                "\t\t\t\t\t@fAggregateTurnOverLFY\tfloat, \r\n" +
                "                    @fAggregateTurnOverAprJun float, \r\n" +
                "                    @sCompDtlsPAN           nvarchar(20), \r\n" +
                "                    @iTypeofTaxpayers       int,\r\n" +
                "                    @iShippingDetails\t\tint,  \r\n" +
                "\t\t\t\t\t@iShipAddIsASeperateMaster\t\tint,\r\n" +
                "\t\t\t\t\t@bTypeofSignature\t\tint,\r\n" +
                "\t\t\t\t\t@sPAN\t\t\t\t\tnvarchar(20), \r\n" +
                "\t\t\t\t\t@iAadharNo\t\t\t\tbigint,                    \r\n" +
                "                    @iProductVersion        int,\r\n" +
                "                    @bITConCapitalGoods     int,\r\n" +
                "                    @bEcom_etin             int,\r\n" +
                "                    @iEComOperatorAsASeparateMaster        int,\r\n" +
                "                    @bB2CData               int,\r\n" +
                "                    @sEtinAsExtraField      nvarchar(20),\r\n" +
                "                    @sNameoftheBank         nvarchar(50),\r\n" +
                "                    @sBranch                nvarchar(50),\r\n" +
                "                    @iAccountNo             nvarchar(50),\r\n" +
                "                    @bTaxRatesPopup\t\t    int,\r\n" +
                "                    @iCreatedDate           bigint,\r\n" +
                "                    @iModifiedDate          bigint,\r\n" +
                "                    @sPatchVersion          nvarchar(50),\r\n" +
                "                    @sAutoUpdateTime        nvarchar(10),\r\n" +
                "                    @bRCMcalculate\t\t    int,\r\n" +
                "                    @bSelfInvoicesPosted\tint,\r\n" +
                "                    @bRCMMonthlycalculate   int,\r\n" +
                "                    @bMonthlySelfInvoicesPosted int,\r\n" +
                "                    @iRCMMonthlyAppDate     bigint,\r\n" +
                "                    @sPIN                   nvarchar(10),\r\n" +
                "                    @bReportUOM \t\t    int,\r\n" +
                "                    @bInvNoValidate         int,\r\n" +
                "                    @bValidations           int,\r\n" +
                "                    @bGSTINValidate         int,\r\n" +
                "                    @bShipMasterValidateGSTIN   int,\r\n" +
                "                    @bISD                   int,\r\n" +
                "                    @sISDNo                 nvarchar(20),\r\n" +
                "                    @sOLDGSTIN              nvarchar(40),\r\n" +
                "                    @iOLDStateName          int,\r\n" +
                "                    @sOLDStateCode          nvarchar(12),\r\n" +
                "                    @iEmailJSON             int,\r\n" +
                "                    @iCNDNdelinkdate        bigint,\r\n" +
                "                    @beInvHSNWise           int,\r\n" +
                "                    @bEWBValuesFromEINV     int,\r\n" +
                "                    @bQRCodeforB2C          int,\r\n" +
                "                    @sBranchIFSC            nvarchar(30),\r\n" +
                "                    @sUPIID                 nvarchar(100),\r\n" +
                "                    @bItemtypeHSNcode       int,\r\n" +
                "                    @bSubLedger             int = 0,\r\n" +
                "                    @bReportTransCurrency   int = 0,\r\n" +
                "                    @bEnableSectionNineFive int = 0,\r\n" +
                "                    @bEnableBlockedGSTIN    int = 0,\r\n" +
                "                    @iNotFilingMonths       int,\r\n" +
                "                    @iBlockedGSTINAction    int,\r\n" +
                "                    @iErrorNo               INT = 0 OUTPUT,\r\n" +
                "                    @sErrorMsg              VARCHAR(500) OUTPUT\r\n" +
                "                    )\r\n" +
                "                    AS\r\n" +
                "                    BEGIN\r\n" +
                "                        BEGIN TRY\r\n" +
                "                            BEGIN\r\n" +
                "                                IF(@sOperation = '''+ 'insert' +''')\r\n" +
                "                                BEGIN'\r\n" +
                "\t\t\t\t\tSet @nSqlString =  @nSqlString + ' INSERT INTO cGST_Preferences\r\n" +
                "                                     (iCDId, iCompanyId, sCompanyCode, sCompanyName, sAccountingYear, iYearId, iTag, sGSTIN, iGSTRegistrationDate, sTIN, \r\n" +
                "                                      iStateName, sStateCode, sCompDtlsPAN, iTypeofTaxpayers, iShippingDetails,iShipAddIsASeperateMaster, \r\n" +
                "                                      bTypeofSignature, sPAN, iAadharNo,iProductVersion, bITConCapitalGoods,bEcom_etin,iEComOperatorAsASeparateMaster,bB2CData, \r\n" +
                "                                      sEtinAsExtraField,sNameoftheBank,sBranch,iAccountNo,bTaxRatesPopup,iCreatedDate, iModifiedDate, sPatchVersion,sAutoUpdateTime, fAggregateTurnOverLFY, fAggregateTurnOverAprJun,bRCMcalculate,bSelfInvoicesPosted,bRCMMonthlycalculate,bMonthlySelfInvoicesPosted,iRCMMonthlyAppDate,sPIN,bReportUOM,bInvNoValidate,bValidations,bISD,sISDNo,bGSTINValidate,sLegalName,bShipMasterValidateGSTIN,sOLDGSTIN,iOLDStateName,sOLDStateCode,iEmailJSON,iCNDNdelinkdate,beInvHSNWise,bEWBValuesFromEINV,bQRCodeforB2C,sBranchIFSC,sUPIID,bItemtypeHSNcode,bSubLedger,bReportTransCurrency,bEnableSectionNineFive,bEnableBlockedGSTIN,iNotFilingMonths,iBlockedGSTINAction)\r\n" +
                "                                    VALUES\r\n" +
                "                                      (@iCDId, @iCompanyId, @sCompanyCode, @sCompanyName, @sAccountingYear, @iYearId , @iTag, @sGSTIN, @iGSTRegistrationDate, @sTIN, \r\n" +
                "                                       @iStateName, @sStateCode, @sCompDtlsPAN, @iTypeofTaxpayers,@iShippingDetails,@iShipAddIsASeperateMaster , \r\n" +
                "                                       @bTypeofSignature, @sPAN, @iAadharNo, @iProductVersion, @bITConCapitalGoods,@bEcom_etin,@iEComOperatorAsASeparateMaster,@bB2CData,\r\n" +
                "                                       @sEtinAsExtraField,@sNameoftheBank,@sBranch,@iAccountNo,@bTaxRatesPopup,@iCreatedDate, @iModifiedDate, @sPatchVersion,@sAutoUpdateTime, @fAggregateTurnOverLFY, @fAggregateTurnOverAprJun,@bRCMcalculate,@bSelfInvoicesPosted,@bRCMMonthlycalculate,@bMonthlySelfInvoicesPosted,@iRCMMonthlyAppDate,@sPIN,@bReportUOM,@bInvNoValidate,@bValidations,@bISD,@sISDNo,@bGSTINValidate,@sLegalName,@bShipMasterValidateGSTIN,@sOLDGSTIN,@iOLDStateName,@sOLDStateCode,@iEmailJSON,@iCNDNdelinkdate,@beInvHSNWise,@bEWBValuesFromEINV,@bQRCodeforB2C,@sBranchIFSC,@sUPIID,@bItemtypeHSNcode,@bSubLedger,@bReportTransCurrency,@bEnableSectionNineFive,@bEnableBlockedGSTIN,@iNotFilingMonths,@iBlockedGSTINAction)\r\n" +
                "                                    IF @@ERROR = 0\r\n" +
                "                                    BEGIN\r\n" +
                "                                        SET @iCDId =@@IDENTITY\r\n" +
                "                                    END\r\n" +
                "                                END\r\n" +
                "                                ELSE IF(@sOperation = '''+ 'update' +''')\r\n" +
                "                                BEGIN'\r\n" +
                "\t\t\t\t    Set @nSqlString =  @nSqlString + ' UPDATE cGST_Preferences\r\n" +
                "                                    SET\r\n" +
                "                                    sCompanyCode = @sCompanyCode, sCompanyName = @sCompanyName, sAccountingYear = @sAccountingYear, iYearId = @iYearId, iTag=@iTag,\r\n" +
                "\t\t\t\t\t\t\t\t    sGSTIN = @sGSTIN, iGSTRegistrationDate = @iGSTRegistrationDate, sTIN = @sTIN, iStateName=@iStateName, sStateCode=@sStateCode , fAggregateTurnOverLFY = @fAggregateTurnOverLFY,fAggregateTurnOverAprJun = @fAggregateTurnOverAprJun,\r\n" +
                "                                    sCompDtlsPAN=@sCompDtlsPAN, iTypeofTaxpayers=@iTypeofTaxpayers,iShippingDetails= @iShippingDetails, iShipAddIsASeperateMaster = @iShipAddIsASeperateMaster , \r\n" +
                "                                    bTypeofSignature = @bTypeofSignature, sPAN = @sPAN, iAadharNo = @iAadharNo, iProductVersion = @iProductVersion, \r\n" +
                "                                    bITConCapitalGoods=@bITConCapitalGoods,bEcom_etin=@bEcom_etin,iEComOperatorAsASeparateMaster=@iEComOperatorAsASeparateMaster,bB2CData=@bB2CData,\r\n" +
                "                                    sEtinAsExtraField=@sEtinAsExtraField,sNameoftheBank=@sNameoftheBank,sBranch=@sBranch,iAccountNo=@iAccountNo,bTaxRatesPopup=@bTaxRatesPopup,\r\n" +
                "                                    iModifiedDate = @iModifiedDate,sPatchVersion=@sPatchVersion,sAutoUpdateTime=@sAutoUpdateTime,bRCMcalculate=@bRCMcalculate,bSelfInvoicesPosted=@bSelfInvoicesPosted,bRCMMonthlycalculate=@bRCMMonthlycalculate,bMonthlySelfInvoicesPosted=@bMonthlySelfInvoicesPosted,iRCMMonthlyAppDate=@iRCMMonthlyAppDate,sPIN=@sPIN,bReportUOM=@bReportUOM,bInvNoValidate=@bInvNoValidate,bValidations=@bValidations,bISD=@bISD,sISDNo=@sISDNo,bGSTINValidate=@bGSTINValidate,sLegalName=@sLegalName,bShipMasterValidateGSTIN=@bShipMasterValidateGSTIN,sOLDGSTIN=@sOLDGSTIN,iOLDStateName=@iOLDStateName,sOLDStateCode=@sOLDStateCode,iEmailJSON=@iEmailJSON,iCNDNdelinkdate=@iCNDNdelinkdate,beInvHSNWise=@beInvHSNWise,bEWBValuesFromEINV=@bEWBValuesFromEINV,bQRCodeforB2C=@bQRCodeforB2C,sBranchIFSC=@sBranchIFSC,sUPIID=@sUPIID,bItemtypeHSNcode=@bItemtypeHSNcode,bSubLedger=@bSubLedger,bReportTransCurrency=@bReportTransCurrency,bEnableSectionNineFive=@bEnableSectionNineFive,bEnableBlockedGSTIN=@bEnableBlockedGSTIN,iNotFilingMonths=@iNotFilingMonths,iBlockedGSTINAction=@iBlockedGSTINAction where iCompanyId = @iCompanyId and iCDId = @iCDId\r\n" +
                "                               END\r\n" +
                "                            END\r\n" +
                "                        END TRY\r\n" +
                "                        BEGIN CATCH\r\n" +
                "                            SET NOCOUNT OFF\r\n" +
                "                            SET @sErrorMsg = ISNULL(@sErrorMsg, '''+ '' +''') + '''+ 'pGST_SavePreferences' +'''\r\n" +
                "                            SET @sErrorMsg = @sErrorMsg + '''+ '[ErrorNo: ' +''' + CAST(ERROR_NUMBER() as varchar(10)) + '''+'] Error Message: '+''' + ERROR_MESSAGE()\r\n" +
                "                            SET @iErrorNo = ERROR_NUMBER()\r\n" +
                "                        END CATCH\r\n" +
                "                    END'\r\n" +
                "                    EXEC sp_executesql @nSqlString\r\n" +
                "                END";
                // In the procedure installed by this batch, @bSubLedger, @bReportTransCurrency,
                // @bEnableSectionNineFive and @bEnableBlockedGSTIN default to 0, so a call may
                // leave them out. @iNotFilingMonths, @iBlockedGSTINAction and @sErrorMsg have no
                // default and must always be supplied. Unlike the earlier batches, this one has no
                // Print of the generated text.
                iRowsAffected = objBLReg.GetExecute(sSql, ref sError, iCompId);

                // This line is written whenever no exception reaches this method, regardless of
                // what the batches left in sError.
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [ClsDradeVel] : Procedures reindexed.");
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, prefixed with the local time and the
                // method name.
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [ClsDradeVel] ReIndexProcedure : " + ex.Message);
                // sError is the same field each batch passes to GetExecute by ref. Here it ends up
                // holding the exception text, replacing whatever an earlier batch left there.
                sError = ex.Message;
            }
        }
    }
}
