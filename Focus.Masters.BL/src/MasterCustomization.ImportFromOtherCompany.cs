/*
 * Prepares a new company database and fills it with master definitions copied from an existing
 * company. ImportMastersFromOtherCompany works in a fixed order: one batch creates the payroll
 * tables and their foreign keys, ten separate commands create views over them, and only then are
 * the source company's masters listed, exported and imported into iComp. Four views list
 * components per pay group from the latest pay group revision, one lists monthly-input components,
 * and five are slices of tPay_ListMaster by type id. The DDL goes through the shared m_db handle
 * with no transaction, while the three master calls share strErrorMessage, whose emptiness decides
 * the result.
 */
using Focus.Common.BL;
using Focus.Common.DataStructs;
using System;
using System.Collections.Generic;
using System.Linq;
using DbCommand = System.Data.Common.DbCommand;
using Focus.DatabaseFactory;
using Focus.Masters.DataStructs;

namespace Focus.Masters.BL
{
    /// <summary>
    /// To apply any special Customization of company before creating the Company Database
    /// </summary>
    public partial class MasterCustomization
    {
        /// <summary>
        /// Creates the payroll tables and the summary views in the company database for iComp, then
        /// copies every master definition, with its settings and views but without authorization,
        /// from the company whose code is sOldComapnyCode. Returns true only when strErrorMessage
        /// is still empty at the end. The DDL steps have no IF NOT EXISTS guard, so calling this a
        /// second time against the same database throws on the first CREATE TABLE; the whole method
        /// must run once per new company database.
        /// </summary>
        public bool ImportMastersFromOtherCompany(string sOldComapnyCode, int iComp, int ilang, int iAltLang, int iUser, ref string strErrorMessage)
        {
            // The tables and views below go to whatever database m_db already points at, while the
            // import at the end is told iComp explicitly; the two match only when m_db was null on
            // entry or was already bound to iComp.
            if (m_db == null)
            {
                // m_db is created lazily and then reused by every later call on this instance, so
                // once set it stays bound to that company even if a different iComp is passed
                // later.
                m_db = DatabaseWrapper.GetDatabase(iComp, -1, false);
            }
            // One command variable is reused for each batch; each assignment replaces the previous
            // command without disposing it.
            DbCommand cmd = null;
            //script add required table into database
            string strSQL = string.Format(@"
            CREATE TABLE [dbo].[cPay_AirTicket]
            (
	              [iAirTicketId] INT NOT NULL IDENTITY(1,1)
	            , [sName] NVARCHAR(255) COLLATE SQL_Latin1_General_CP1_CS_AS NULL
	            , [sRemarks] NVARCHAR(500) COLLATE SQL_Latin1_General_CP1_CS_AS NULL
	            , CONSTRAINT [PK_cPay_AirTicket] PRIMARY KEY ([iAirTicketId] ASC)
            )

            CREATE TABLE [dbo].[cPay_Leave]
            (
	              [iTemplateId] INT NOT NULL IDENTITY(1,1)
	            , [sName] NVARCHAR(255) COLLATE SQL_Latin1_General_CP1_CS_AS NOT NULL
	            , [sDescription] NVARCHAR(255) COLLATE SQL_Latin1_General_CP1_CS_AS NULL
	            , [IsDefault] BIT NULL
	            , CONSTRAINT [PK_cPay_Leave] PRIMARY KEY ([iTemplateId] ASC)
            )

            CREATE TABLE [dbo].[cPay_PayGroup]
            (
	              [iPayGroupId] INT NOT NULL IDENTITY(1,1)
	            , [sName] NVARCHAR(255) COLLATE SQL_Latin1_General_CP1_CS_AS NULL
	            , [sDescription] NVARCHAR(255) COLLATE SQL_Latin1_General_CP1_CS_AS NULL
	            , CONSTRAINT [PK_cPay_PayGroup] PRIMARY KEY ([iPayGroupId] ASC)
            )

            CREATE TABLE [dbo].[tPay_JobDescription]
            (
	              [iTransId] INT NOT NULL IDENTITY(1,1)
	            , [sName] NVARCHAR(200) COLLATE SQL_Latin1_General_CP1_CS_AS NULL
	            , [sDescription] NVARCHAR(MAX) COLLATE SQL_Latin1_General_CP1_CS_AS NULL
	            , [fMinimumExperence] DECIMAL(18,2) NULL
	            , [iGrade] INT NULL
	            , CONSTRAINT [PK_tPay_JobDescription] PRIMARY KEY ([iTransId] ASC)
            )

            CREATE TABLE [dbo].[tPay_SelectionCycle]
            (
	              [iTransId] INT NOT NULL IDENTITY(1,1)
	            , [sName] NVARCHAR(200) COLLATE SQL_Latin1_General_CP1_CS_AS NULL
	            , [sDescription] NVARCHAR(MAX) COLLATE SQL_Latin1_General_CP1_CS_AS NULL
	            , [sCode] NVARCHAR(200) COLLATE SQL_Latin1_General_CP1_CS_AS NULL
	            , [iCompletionTime] DECIMAL(18,4) NULL
	            , [iCreatedDate] BIGINT NULL
	            , [iScheduleAllRound] BIT NULL
	            , [iCutOffMarks] INT NULL
	            , [iConsiderAllRounds] INT NULL
	            , CONSTRAINT [PK_tPay_SelectionCycle] PRIMARY KEY ([iTransId] ASC)
            )

            CREATE TABLE [dbo].[cPay_PriorityOrder]
            (
	              [sName] NVARCHAR(255) COLLATE SQL_Latin1_General_CP1_CS_AS NULL
	            , [dDate] BIGINT NULL
	            , [sRemarks] NVARCHAR(MAX) COLLATE SQL_Latin1_General_CP1_CS_AS NULL
	            , [iPriorityId] INT NOT NULL IDENTITY(1,1)
	            , CONSTRAINT [PK_cPay_PriorityOrder] PRIMARY KEY ([iPriorityId] ASC)
            )

            CREATE TABLE [dbo].[cPay_PayFrequency]
            (
	              [iPayFrequencyId] INT NOT NULL IDENTITY(1,1)
	            , [sName] NVARCHAR(255) COLLATE SQL_Latin1_General_CP1_CS_AS NULL
	            , [sDescription] NVARCHAR(255) COLLATE SQL_Latin1_General_CP1_CS_AS NULL
	            , [IsDefault] BIT NULL
	            , CONSTRAINT [PK_cPay_PayFrequency] PRIMARY KEY ([iPayFrequencyId] ASC)
            )

            CREATE TABLE [dbo].[cPay_Components]
            (
	              [iComponentId] INT NOT NULL IDENTITY(1,1)
	            , [sName] NVARCHAR(255) COLLATE SQL_Latin1_General_CP1_CS_AS NOT NULL
	            , [sAbbreviation] NVARCHAR(255) COLLATE SQL_Latin1_General_CP1_CS_AS NULL
	            , [iColorCode] INT NULL
	            , [iType] INT NOT NULL
	            , [iSequenceId] INT NULL
	            , CONSTRAINT [PK_cPay_Components] PRIMARY KEY ([iComponentId] ASC)
            )


            CREATE TABLE [dbo].[cPay_PayGroup_Details]
            (
	              [iPayGroupDetailsId] INT NOT NULL IDENTITY(1,1)
	            , [iPayGroupId] INT NULL
	            , [sDescription] NVARCHAR(255) COLLATE SQL_Latin1_General_CP1_CS_AS NULL
	            , [dDateofRevision] BIGINT NULL
	            , [dDateofApplicable] BIGINT NULL
	            , [iPayFrequencyId] INT NULL
	            , [iPaymentBasis] SMALLINT NULL
	            , [iDailyInputId] INT NULL
	            , [iMonthlyInputId] INT NULL
	            , [iEarningId] INT NULL
	            , [iDeductionId] INT NULL
	            , [iLoanId] INT NULL
	            , [iLeaveId] INT NULL
	            , [iOTId] INT NULL
	            , [iHOTId] INT NULL
	            , [iAirTicketId] INT NULL
	            , [iSalaryDistributionId] INT NULL
	            , [iSalaryDistributionCurrency] INT NULL
	            , [iTagBasedPreferences] INT NULL
	            , [iPayTagId] INT NULL
	            , [iVoucherNumber] INT NULL
	            , [iSalaryAccount] INT NULL
	            , [iPayableAccount] INT NULL
	            , [bIsDefault] BIT NULL
	            , [iCalendarId] INT NULL
	            , [iPriorityId] INT NULL
	            , [iPostingType] INT NULL
	            , [iWorkingHours] INT NULL
	            , [dLeavePeriodStartDate] BIGINT NULL
	            , [dLeavePeriodEndDate] BIGINT NULL
	            , [bPerDayRate] BIT NULL
	            , CONSTRAINT [PK_cPay_PayGroup_Details] PRIMARY KEY ([iPayGroupDetailsId] ASC)
            )

            ALTER TABLE [dbo].[cPay_PayGroup_Details] WITH CHECK ADD CONSTRAINT [FK_iPayGroupId_cPay_PayGroup_Details] FOREIGN KEY([iPayGroupId]) REFERENCES [dbo].[cPay_PayGroup] ([iPayGroupId])
            ALTER TABLE [dbo].[cPay_PayGroup_Details] CHECK CONSTRAINT [FK_iPayGroupId_cPay_PayGroup_Details]

            ALTER TABLE [dbo].[cPay_PayGroup_Details] WITH CHECK ADD CONSTRAINT [FK_iPayFrequencyId_cPay_PayGroup_Details] FOREIGN KEY([iPayFrequencyId]) REFERENCES [dbo].[cPay_PayFrequency] ([iPayFrequencyId])
            ALTER TABLE [dbo].[cPay_PayGroup_Details] CHECK CONSTRAINT [FK_iPayFrequencyId_cPay_PayGroup_Details]

            ALTER TABLE [dbo].[cPay_PayGroup_Details] WITH NOCHECK ADD CONSTRAINT [FK_iPriorityId_cPay_PayGroup_Details] FOREIGN KEY([iPriorityId]) REFERENCES [dbo].[cPay_PriorityOrder] ([iPriorityId])
            ALTER TABLE [dbo].[cPay_PayGroup_Details] CHECK CONSTRAINT [FK_iPriorityId_cPay_PayGroup_Details]

            CREATE TABLE [dbo].[cPay_Deduction]
            (
	              [iTemplateId] INT NOT NULL IDENTITY(1,1)
	            , [sName] NVARCHAR(255) COLLATE SQL_Latin1_General_CP1_CS_AS NOT NULL
	            , [sDescription] NVARCHAR(255) COLLATE SQL_Latin1_General_CP1_CS_AS NULL
	            , [IsDefault] BIT NULL
	            , CONSTRAINT [PK_cPay_Deduction] PRIMARY KEY ([iTemplateId] ASC)
            )

            CREATE TABLE [dbo].[cPay_Deduction_Details]
            (
	              [iDeductionDetailsId] INT NOT NULL IDENTITY(1,1)
	            , [iTemplateId] INT NOT NULL
	            , [dDateOfRevision] BIGINT NULL
	            , [dDateOfApplicable] BIGINT NULL
	            , [bIsDateRestriction] BIT NULL
	            , [dFromDate] BIGINT NULL
	            , [dToDate] BIGINT NULL
	            , [iCalculationFrequency] INT NULL
	            , [iCalcSelectedMonths] INT NULL
	            , [iCalcAdvFreqType] SMALLINT NULL
	            , [fCalcAdvFreqVal] DECIMAL(18,4) NULL
	            , [iPaymentFrequency] INT NULL
	            , [iPaymentFreqSelectedMonths] INT NULL
	            , [iPaymentAdvFreqType] SMALLINT NULL
	            , [fPaymentAdvFreqVal] DECIMAL(18,4) NULL
	            , [iCalculationType] SMALLINT NULL
	            , [iSlabInputType] SMALLINT NULL
	            , [iEarningDeductionId] INT NULL
	            , [sFormula] NVARCHAR(4000) COLLATE SQL_Latin1_General_CP1_CS_AS NULL
	            , [iSysParameterId] INT NULL
	            , [iDrAccount] INT NULL
	            , [iCrAccount] INT NULL
	            , [iMiscellaneous] INT NULL
	            , [iEvaluteSiteType] SMALLINT NULL
	            , [iRounding] SMALLINT NULL
	            , [iRoundingTo] SMALLINT NULL
	            , [fRoundingValue] DECIMAL(18,4) NULL
	            , [iComponentId] INT NULL
	            , [iIsActive] SMALLINT NULL
	            , [iCurrency] INT NULL
	            , [sRemarks] NVARCHAR(4000) COLLATE SQL_Latin1_General_CP1_CS_AS NULL
	            , [iExternalSourceId] INT NULL
	            , CONSTRAINT [PK_cPay_Deduction_Details] PRIMARY KEY ([iDeductionDetailsId] ASC)
            )

            ALTER TABLE [dbo].[cPay_Deduction_Details] WITH CHECK ADD CONSTRAINT [FK_iComponentId_cPay_Deduction_Details] FOREIGN KEY([iComponentId]) REFERENCES [dbo].[cPay_Components] ([iComponentId])
            ALTER TABLE [dbo].[cPay_Deduction_Details] CHECK CONSTRAINT [FK_iComponentId_cPay_Deduction_Details]

            ALTER TABLE [dbo].[cPay_Deduction_Details] WITH CHECK ADD CONSTRAINT [FK_iTemplateId_cPay_Deduction_Details] FOREIGN KEY([iTemplateId]) REFERENCES [dbo].[cPay_Deduction] ([iTemplateId])
            ALTER TABLE [dbo].[cPay_Deduction_Details] CHECK CONSTRAINT [FK_iTemplateId_cPay_Deduction_Details]

            CREATE TABLE [dbo].[cPay_Earning]
            (
	              [iTemplateId] INT NOT NULL IDENTITY(1,1)
	            , [sName] NVARCHAR(255) COLLATE SQL_Latin1_General_CP1_CS_AS NOT NULL
	            , [sDescription] NVARCHAR(500) COLLATE SQL_Latin1_General_CP1_CS_AS NULL
	            , [IsDefault] BIT NULL
	            , CONSTRAINT [PK_cPay_Earning] PRIMARY KEY ([iTemplateId] ASC)
            )

            CREATE TABLE [dbo].[cPay_Earning_Details]
            (
	              [iEarningDetailsId] INT NOT NULL IDENTITY(1,1)
	            , [iTemplateId] INT NOT NULL
	            , [dDateOfRevision] BIGINT NULL
	            , [dDateOfApplicable] BIGINT NULL
	            , [bIsDateRestriction] BIT NULL
	            , [dFromDate] BIGINT NULL
	            , [dToDate] BIGINT NULL
	            , [iCalculationFrequency] INT NULL
	            , [iCalcSelectedMonths] INT NULL
	            , [iCalcAdvFreqType] SMALLINT NULL
	            , [fCalcAdvFreqVal] DECIMAL(18,4) NULL
	            , [iPaymentFrequency] INT NULL
	            , [iPaymentFreqSelectedMonths] INT NULL
	            , [iPaymentAdvFreqType] SMALLINT NULL
	            , [fPaymentAdvFreqVal] DECIMAL(18,4) NULL
	            , [iCalculationType] SMALLINT NULL
	            , [iSlabInputType] SMALLINT NULL
	            , [iEarningDeductionId] INT NULL
	            , [sFormula] NVARCHAR(4000) COLLATE SQL_Latin1_General_CP1_CS_AS NULL
	            , [iSysParameterId] INT NULL
	            , [iDrAccount] INT NULL
	            , [iCrAccount] INT NULL
	            , [iMiscellaneous] INT NULL
	            , [iEvaluteSiteType] INT NULL
	            , [iRounding] SMALLINT NULL
	            , [iRoundingTo] SMALLINT NULL
	            , [fRoundingValue] DECIMAL(18,4) NULL
	            , [iComponentId] INT NULL
	            , [iIsActive] SMALLINT NULL
	            , [sRemarks] NVARCHAR(4000) COLLATE SQL_Latin1_General_CP1_CS_AS NULL
	            , [iCurrency] INT NULL
	            , [iExternalSourceId] INT NULL
	            , CONSTRAINT [PK_cPay_Earning_Details] PRIMARY KEY ([iEarningDetailsId] ASC)
            )

            ALTER TABLE [dbo].[cPay_Earning_Details] WITH CHECK ADD CONSTRAINT [FK_iComponentId_cPay_Earning_Details] FOREIGN KEY([iComponentId]) REFERENCES [dbo].[cPay_Components] ([iComponentId])
            ALTER TABLE [dbo].[cPay_Earning_Details] CHECK CONSTRAINT [FK_iComponentId_cPay_Earning_Details]

         
            CREATE TABLE [dbo].[cPay_Leave_Details]
            (
	              [dDateOfRevision] BIGINT NULL
	            , [dDateOfApplicable] BIGINT NULL
	            , [iLeaveApplicableTo] BIGINT NULL
	            , [iGender] SMALLINT NULL
	            , [iExperianceType] SMALLINT NULL
	            , [fMinExpToAvailLeave] DECIMAL(18,4) NULL
	            , [iLeaveEligibilityType] SMALLINT NULL
	            , [fLeaveEntitlement] DECIMAL(18,4) NULL
	            , [iServicePeriodType] SMALLINT NULL
	            , [iCutoffDay] SMALLINT NULL
	            , [fServicePeriodVal] DECIMAL(18,4) NULL
	            , [bServicePeriodBasedOn] BIT NULL
	            , [iWorkedDayRules] SMALLINT NULL
	            , [iSysParameterId] INT NULL
	            , [sLeaveEligibilityFormula] NVARCHAR(4000) COLLATE SQL_Latin1_General_CP1_CS_AS NULL
	            , [iLeaveSalaryType] SMALLINT NULL
	            , [fLeaveFixedAmountVal] DECIMAL(18,4) NULL
	            , [bPayGroupType] BIT NULL
	            , [iLeaveSalPayCode] INT NULL
	            , [sLeaveSalFormula] NVARCHAR(4000) COLLATE SQL_Latin1_General_CP1_CS_AS NULL
	            , [iCountHolidayRules] INT NULL
	            , [fMaxAccumulatableToNextPeriod] DECIMAL(18,4) NULL
	            , [fMaxAccumulatableToNextYear] DECIMAL(18,4) NULL
	            , [iElapsePeriod] SMALLINT NULL
	            , [fElapsePeriodVal] DECIMAL(18,4) NULL
	            , [bEncashExcessLeaves] BIT NULL
	            , [bEncashable] BIT NULL
	            , [iCalcAmountBasedOn] SMALLINT NULL
	            , [iEncashLeaveSalPayGroup] INT NULL
	            , [fWorkingDays] DECIMAL(18,4) NULL
	            , [fMaxEncashable] DECIMAL(18,4) NULL
	            , [fMinEncashable] DECIMAL(18,4) NULL
	            , [iMaxNoTimesInService] SMALLINT NULL
	            , [fMinLeavesAtTime] DECIMAL(18,4) NULL
	            , [fMaxLeavesAtTime] DECIMAL(18,4) NULL
	            , [iMiscellaneous] INT NULL
	            , [iLapseTimeType] SMALLINT NULL
	            , [fLapseTime] DECIMAL(18,4) NULL
	            , [iTemplateId] INT NULL
	            , [iLeaveDetailsId] INT NOT NULL IDENTITY(1,1)
	            , [iComponentId] INT NULL
	            , [sEncashFormula] VARCHAR(MAX) COLLATE SQL_Latin1_General_CP1_CS_AS NULL
	            , [iEncashablePayGroupBasedOn] INT NULL
	            , [iEarlyRetFromLeaveFlag] INT NULL
	            , [iEncashLeaveSalPayGroupId] INT NULL
	            , [bInclude] BIT NULL
	            , [sDescription] NVARCHAR(MAX) COLLATE SQL_Latin1_General_CP1_CS_AS NULL
	            , [bMaxAccumulatableToNextPeriod] BIT NULL
	            , [bElapsePeriod] BIT NULL
	            , [bMaxAccumulatableToNextYear] BIT NULL
	            , [bElapseYear] BIT NULL
	            , [iElapseYear] INT NULL
	            , [bEncashExcessLeavesYear] BIT NULL
	            , [fElapseYearVal] DECIMAL(18,4) NULL
	            , [bAccumulatable] BIT NULL
	            , [iExcludeWeeklyOffs] BIT NULL
	            , [iExcludeWeeklyOffs_ForPaidLeaves] BIT NULL
	            , [iExcludePublicHolidays] BIT NULL
	            , [iExcludePublicHolidays_ForPaidLeaves] BIT NULL
	            , [bAnnualLeave] BIT NULL
	            , [iIsActive] SMALLINT NULL
	            , [sLeaveGroupName] NVARCHAR(50) COLLATE SQL_Latin1_General_CP1_CS_AS NULL
	            , [bPaymentType] SMALLINT NULL
	            , [bAllowNegativeLeaves] INT NULL
	            , [bAllowAdvanceLeaves] INT NULL
	            , [bCalculateEligibilityDate] INT NULL
	            , [bConsiderLastLeaveType] INT NULL
	            , [iLeaveEntitlementPeriod] INT NULL
	            , CONSTRAINT [PK_cPay_Leave_Details] PRIMARY KEY ([iLeaveDetailsId] ASC)
            )

            ALTER TABLE [dbo].[cPay_Leave_Details] WITH CHECK ADD CONSTRAINT [FK_iTemplateId_cPay_Leave_Details] FOREIGN KEY([iTemplateId]) REFERENCES [dbo].[cPay_Leave] ([iTemplateId])
            ALTER TABLE [dbo].[cPay_Leave_Details] CHECK CONSTRAINT [FK_iTemplateId_cPay_Leave_Details]

            ALTER TABLE [dbo].[cPay_Leave_Details] WITH CHECK ADD CONSTRAINT [FK_iComponentId_cPay_Leave_Details] FOREIGN KEY([iComponentId]) REFERENCES [dbo].[cPay_Components] ([iComponentId])
            ALTER TABLE [dbo].[cPay_Leave_Details] CHECK CONSTRAINT [FK_iComponentId_cPay_Leave_Details]

            CREATE TABLE [dbo].[cPay_Loan]
            (
	              [iTemplateId] INT NOT NULL IDENTITY(1,1)
	            , [sName] NVARCHAR(255) COLLATE SQL_Latin1_General_CP1_CS_AS NOT NULL
	            , [sDescription] NVARCHAR(255) COLLATE SQL_Latin1_General_CP1_CS_AS NULL
	            , [sMaxRepaymentAllLoans] NVARCHAR(4000) COLLATE SQL_Latin1_General_CP1_CS_AS NULL
	            , [bAllowMultipleLoans] BIT NULL
	            , [IsDefault] BIT NULL
	            , CONSTRAINT [PK_cPay_Loan] PRIMARY KEY ([iTemplateId] ASC)
            )

            CREATE TABLE [dbo].[cPay_Loan_Details]
            (
	              [dDateOfRevision] BIGINT NULL
	            , [dDateOfApplicable] BIGINT NULL
	            , [iLoanApplicableTo] SMALLINT NULL
	            , [sMaxInstallmentAmt] NVARCHAR(4000) COLLATE SQL_Latin1_General_CP1_CS_AS NULL
	            , [sMaxLoanAmt] NVARCHAR(4000) COLLATE SQL_Latin1_General_CP1_CS_AS NULL
	            , [iMaxNoOfInstallments] SMALLINT NULL
	            , [iMaxNoOfTimes] SMALLINT NULL
	            , [bLoanAvailFor] BIT NULL
	            , [fYears] DECIMAL(18,4) NULL
	            , [iInterestType] SMALLINT NULL
	            , [fInterestRate] DECIMAL(18,4) NULL
	            , [iRepaymentFirstPeriod] SMALLINT NULL
	            , [fRepaymentFirstPeriodVal] DECIMAL(18,4) NULL
	            , [iRepaymentRecurrence] SMALLINT NULL
	            , [fRepaymentRecurrenceVal] DECIMAL(18,4) NULL
	            , [iRepaymentDrAcc] INT NULL
	            , [iRepaymentCrAcc] INT NULL
	            , [iMiscellaneous] INT NULL
	            , [bMissedInstallments] BIT NULL
	            , [iTemplateId] INT NULL
	            , [iLoanDetailsId] INT NOT NULL IDENTITY(1,1)
	            , [iComponentId] INT NULL
	            , [iIsActive] SMALLINT NULL
	            , [iDrAccountId] INT NULL
	            , [iCrAccountId] INT NULL
	            , [bPostLoanSettlmentToFA] INT NULL
	            , [bPostLoanApprovalToFA] INT NULL
	            , CONSTRAINT [PK_cPay_Loan_Details] PRIMARY KEY ([iLoanDetailsId] ASC)
            )

            ALTER TABLE [dbo].[cPay_Loan_Details] WITH CHECK ADD CONSTRAINT [FK_iComponentId_cPay_Loan_Details] FOREIGN KEY([iComponentId]) REFERENCES [dbo].[cPay_Components] ([iComponentId])
            ALTER TABLE [dbo].[cPay_Loan_Details] CHECK CONSTRAINT [FK_iComponentId_cPay_Loan_Details]

            ALTER TABLE [dbo].[cPay_Loan_Details] WITH CHECK ADD CONSTRAINT [FK_iTemplateId_cPay_Loan_Details] FOREIGN KEY([iTemplateId]) REFERENCES [dbo].[cPay_Loan] ([iTemplateId])
            ALTER TABLE [dbo].[cPay_Loan_Details] CHECK CONSTRAINT [FK_iTemplateId_cPay_Loan_Details]

            CREATE TABLE [dbo].[cPay_ModuleTypes]
            (
	              [iTypeId] INT NOT NULL
	            , [sModuleName] VARCHAR(50) COLLATE SQL_Latin1_General_CP1_CS_AS NULL
	            , [iActivityType] TINYINT NULL
	            , [bAllowExtend] BIT NULL
	            , [sAPIName] VARCHAR(50) COLLATE SQL_Latin1_General_CP1_CS_AS NULL
	            , [sDescription] NVARCHAR(200) COLLATE SQL_Latin1_General_CP1_CS_AS NULL
	            , [bAllowReports] BIT NULL
	            , [bAllowActivitis] BIT NULL
	            , [bAllowAuditTrial] BIT NULL
	            , [iDeploymentStatus] TINYINT NULL
	            , [bAddNotes] BIT NULL
	            , [bAllowDuplicates] BIT NULL
	            , [bSearchBy] BIT NULL
	            , [bERPModule] BIT NULL
	            , [iERPModuleId] INT NULL
	            , [bISShowinAttendance] INT NULL
	            , [sStandardName] NVARCHAR(50) COLLATE SQL_Latin1_General_CP1_CS_AS NULL
	            , [bMaintainRevisions] BIT NULL
	            , CONSTRAINT [PK_cPay_ModuleTypes] PRIMARY KEY ([iTypeId] ASC)
            )

            CREATE TABLE [dbo].[tPay_ListMaster]
            (
	              [iTransId] INT NOT NULL IDENTITY(1,1)
	            , [iTypeId] INT NULL
	            , [sName] NVARCHAR(100) COLLATE SQL_Latin1_General_CP1_CS_AS NULL
	            , [sCode] NVARCHAR(100) COLLATE SQL_Latin1_General_CP1_CS_AS NULL
	            , [sDescription] NVARCHAR(300) COLLATE SQL_Latin1_General_CP1_CS_AS NULL
	            , [bInActive] BIT NULL
	            , [bStandard] BIT NULL
	            , [bCannotModify] BIT NULL
	            , [bCannotDelete] BIT NULL
	            , [iCreatedBy] INT NULL
	            , [iModifiedBy] INT NULL
	            , [iCreatedDate] BIGINT NULL
	            , [iModifiedDate] BIGINT NULL
	            , [iApprovalStatus] INT NULL
	            , [iApprovedBy] INT NULL
	            , [iApprovalDate] BIGINT NULL
	            , [bOtherthan80C] BIT NULL
	            , [bIsMetroCity] BIT NULL
	            , [bUndetChapterVIA] BIT NULL
	            , [iReferenceValue] INT NULL
	            , [sColorCode] VARCHAR(50) COLLATE SQL_Latin1_General_CP1_CS_AS NULL
	            , [sFormulae] NVARCHAR(4000) COLLATE SQL_Latin1_General_CP1_CS_AS NULL
	            , [iFromDate] INT NULL
	            , [iToDate] INT NULL
	            , [sFinancialyear] VARCHAR(100) COLLATE SQL_Latin1_General_CP1_CS_AS NULL
	            , [iValueType] INT NULL
	            , [iFixed] INT NULL
	            , [iPickFromEmployeeMaster] INT NULL
	            , [iPeriod] INT NULL
	            , [iMonthlyInputId] INT NULL
	            , CONSTRAINT [PK_tPay_ListMaster] PRIMARY KEY ([iTransId] ASC)
            )

            ALTER TABLE [dbo].[tPay_ListMaster] WITH NOCHECK ADD CONSTRAINT [FK_iCreatedBy_tPay_ListMaster] FOREIGN KEY([iCreatedBy]) REFERENCES [dbo].[mSec_Users] ([iUserId])
            ALTER TABLE [dbo].[tPay_ListMaster] CHECK CONSTRAINT [FK_iCreatedBy_tPay_ListMaster]

            ALTER TABLE [dbo].[tPay_ListMaster] WITH NOCHECK ADD CONSTRAINT [FK_iModifiedBy_tPay_ListMaster] FOREIGN KEY([iModifiedBy]) REFERENCES [dbo].[mSec_Users] ([iUserId])
            ALTER TABLE [dbo].[tPay_ListMaster] CHECK CONSTRAINT [FK_iModifiedBy_tPay_ListMaster]

            ALTER TABLE [dbo].[tPay_ListMaster] WITH NOCHECK ADD CONSTRAINT [FK_iTypeId_tPay_ListMaster] FOREIGN KEY([iTypeId]) REFERENCES [dbo].[cPay_ModuleTypes] ([iTypeId])
            ALTER TABLE [dbo].[tPay_ListMaster] CHECK CONSTRAINT [FK_iTypeId_tPay_ListMaster]");
            // All tables and foreign keys run as one batch and before any view, because every view
            // below selects from these tables and a CREATE VIEW against a missing table fails. An
            // exception here is not caught, so it reaches the caller rather than being written
            // into strErrorMessage, and tables created before the failing statement stay in place.
            // The foreign keys on tPay_ListMaster reference mSec_Users, which this batch does not
            // create, so that table must already exist in the database.
            cmd = m_db.GetSqlStringCommand(strSQL);
            // Statement order inside the batch satisfies every foreign key: cPay_PayGroup,
            // cPay_PayFrequency and cPay_PriorityOrder come before cPay_PayGroup_Details,
            // cPay_Components before the four detail tables, and cPay_ModuleTypes before
            // tPay_ListMaster, so moving a CREATE TABLE below an ALTER that names it makes that
            // ALTER fail. WITH NOCHECK skips checking existing rows, which new tables do not have,
            // and the CHECK CONSTRAINT after each key enables it, so every key here is enforced on
            // later inserts and updates whichever form was used.
            m_db.ExecuteNonQuery(cmd);

            //Create All Views
            strSQL = string.Format(@"CREATE VIEW vPay_DeductionNames
            AS
            SELECT P.iComponentId, P.sName, G.iPayGroupId
            FROM cPay_PayGroup G  WITH (READUNCOMMITTED) 
            INNER JOIN cPay_PayGroup_Details GC   WITH (READUNCOMMITTED) ON G.iPayGroupId = GC.iPayGroupId
            INNER JOIN cPay_Deduction E   WITH (READUNCOMMITTED) ON E.iTemplateId = GC.iDeductionId
            INNER JOIN cPay_Deduction_Details EC   WITH (READUNCOMMITTED) ON E.iTemplateId = EC.iTemplateId
            INNER JOIN cPay_Components P   WITH (READUNCOMMITTED) ON P.iComponentId = EC.iComponentId
            WHERE P.iType = 3
	            AND iIsActive = 1
	            AND EC.dDateOfApplicable = (
		            SELECT max(dDateOfApplicable)
		            FROM cPay_Deduction_Details  WITH (READUNCOMMITTED) 
		            WHERE iDeductionDetailsId = EC.iDeductionDetailsId
		            )
	            AND GC.dDateofApplicable = (
		            SELECT max(dDateofApplicable)
		            FROM cPay_PayGroup_Details  WITH (READUNCOMMITTED) 
		            WHERE iPayGroupId = GC.iPayGroupId
		            )
             
            ");
            // The two correlated MAX subqueries keep only the revision rows whose applicable date
            // is the latest for that detail id and for that pay group, so a pay group revised
            // twice contributes only its newest deduction set. P.iType 3 marks deduction
            // components in this view.
            cmd = m_db.GetSqlStringCommand(strSQL);
            // SQL Server requires CREATE VIEW to be the first statement in its batch, which is why
            // every view is sent as its own command; two view scripts joined into one string would
            // fail on the second. The unqualified iIsActive resolves to EC, since
            // cPay_Deduction_Details is the only joined table with that column; adding an
            // iIsActive column to any other joined table would make the name ambiguous and this
            // CREATE VIEW would fail.
            m_db.ExecuteNonQuery(cmd);

            // Same shape as the deduction view, but joins through iEarningId and keeps components
            // with iType 2.
            strSQL = string.Format(@"
             CREATE VIEW vPay_EarningNames
            AS
            SELECT P.iComponentId, P.sName, G.iPayGroupId
            FROM cPay_PayGroup G  WITH (READUNCOMMITTED) 
            INNER JOIN cPay_PayGroup_Details GC   WITH (READUNCOMMITTED) ON G.iPayGroupId = GC.iPayGroupId
            INNER JOIN cPay_Earning E   WITH (READUNCOMMITTED) ON E.iTemplateId = GC.iEarningId
            INNER JOIN cPay_Earning_Details EC   WITH (READUNCOMMITTED) ON E.iTemplateId = EC.iTemplateId
            INNER JOIN cPay_Components P   WITH (READUNCOMMITTED) ON P.iComponentId = EC.iComponentId
            WHERE P.iType = 2
	            AND iIsActive = 1
	            AND EC.dDateOfApplicable = (
		            SELECT max(dDateOfApplicable)
		            FROM cPay_Earning_Details  WITH (READUNCOMMITTED) 
		            WHERE iEarningDetailsId = EC.iEarningDetailsId
		            )
	            AND GC.dDateofApplicable = (
		            SELECT max(dDateofApplicable)
		            FROM cPay_PayGroup_Details  WITH (READUNCOMMITTED) 
		            WHERE iPayGroupId = GC.iPayGroupId
		            )
             
           ");
            // Every script goes through string.Format with no arguments, so none may contain a
            // brace: a literal { or } or a placeholder such as {0} throws FormatException before
            // the command is built. Nothing from the parameters is placed into any of these
            // scripts.
            cmd = m_db.GetSqlStringCommand(strSQL);
            // In this and the other pay group views a NULL date drops rows: when every details row
            // of a pay group has a NULL dDateofApplicable, MAX returns NULL, the equality is never
            // true, and that group contributes nothing; a details row with a NULL
            // dDateOfApplicable is dropped the same way, so a group with revisions dated 100 and
            // NULL keeps only the 100 row.
            m_db.ExecuteNonQuery(cmd);

            // Filters the shared list table to one fixed iTypeId; the value must match the type id
            // stored when list rows of this kind are saved, or the view returns no rows.
            strSQL = string.Format(@"
            CREATE VIEW [dbo].[vPay_EmployeeStatus]
            AS
            SELECT iTransId, iTypeId, sName, sCode, sDescription, bInActive, bStandard, bCannotModify, bCannotDelete, iCreatedBy, iModifiedBy, iCreatedDate, iModifiedDate, iApprovalStatus, iApprovedBy, iApprovalDate, bOtherthan80C, bIsMetroCity, bUndetChapterVIA, iReferenceValue, sColorCode, sFormulae, iFromDate, iToDate, sFinancialyear
            FROM tPay_ListMaster With (ReadUncommitted) 
            WHERE iTypeId = 9074

");
            // tPay_ListMaster.iTypeId has an enabled foreign key to cPay_ModuleTypes, whose
            // iTypeId, unlike every other key created above, is not IDENTITY and must be given
            // explicitly. This view returns rows only once cPay_ModuleTypes holds a row with the
            // id filtered on here and list rows of that type are stored; both tables start empty
            // when the batch above creates them.
            cmd = m_db.GetSqlStringCommand(strSQL);
            // All text columns use a case-sensitive collation, so list names that differ only in
            // case, such as Active and active, are separate rows in this and the other list views
            // and compare as unequal in joins and filters.
            m_db.ExecuteNonQuery(cmd);

            // Same shape as the deduction view, joining through iLeaveId and keeping components
            // with iType 5.
            strSQL = string.Format(@"
            CREATE VIEW vPay_LeaveNames
            AS
            SELECT P.iComponentId, P.sName, G.iPayGroupId
            FROM cPay_PayGroup G  WITH (READUNCOMMITTED) 
            INNER JOIN cPay_PayGroup_Details GC   WITH (READUNCOMMITTED) ON G.iPayGroupId = GC.iPayGroupId
            INNER JOIN cPay_Leave E   WITH (READUNCOMMITTED) ON E.iTemplateId = GC.iLeaveId
            INNER JOIN cPay_Leave_Details EC   WITH (READUNCOMMITTED) ON E.iTemplateId = EC.iTemplateId
            INNER JOIN cPay_Components P   WITH (READUNCOMMITTED) ON P.iComponentId = EC.iComponentId
            WHERE P.iType = 5
	            AND iIsActive = 1
	            AND EC.dDateOfApplicable = (
		            SELECT max(dDateOfApplicable)
		            FROM cPay_Leave_Details  WITH (READUNCOMMITTED) 
		            WHERE iLeaveDetailsId = EC.iLeaveDetailsId
		            )
	            AND GC.dDateofApplicable = (
		            SELECT max(dDateofApplicable)
		            FROM cPay_PayGroup_Details  WITH (READUNCOMMITTED) 
		            WHERE iPayGroupId = GC.iPayGroupId
		            )
");
            // cPay_Leave_Details.iTemplateId is nullable, and the inner join on it drops details
            // rows with no template, so such rows never appear here even when active. Its IDENTITY
            // key iLeaveDetailsId sits in the middle of the column list, as iLoanDetailsId does in
            // cPay_Loan_Details; position does not affect the key, but an INSERT without a column
            // list must follow this order and leave out the identity column.
            cmd = m_db.GetSqlStringCommand(strSQL);
            // If this command fails, the tables and the three views already created stay in the
            // database and the six views after it are never created, because nothing here catches
            // the exception.
            m_db.ExecuteNonQuery(cmd);

            // Same shape as the deduction view, joining through iLoanId and keeping components
            // with iType 4.
            strSQL = string.Format(@"
             CREATE VIEW vPay_LoanNames
            AS
            SELECT P.iComponentId, P.sName, G.iPayGroupId
            FROM cPay_PayGroup G  WITH (READUNCOMMITTED) 
            INNER JOIN cPay_PayGroup_Details GC   WITH (READUNCOMMITTED) ON G.iPayGroupId = GC.iPayGroupId
            INNER JOIN cPay_Loan E   WITH (READUNCOMMITTED) ON E.iTemplateId = GC.iLoanId
            INNER JOIN cPay_Loan_Details EC   WITH (READUNCOMMITTED) ON E.iTemplateId = EC.iTemplateId
            INNER JOIN cPay_Components P  WITH (READUNCOMMITTED)  ON P.iComponentId = EC.iComponentId
            WHERE P.iType = 4
	            AND iIsActive = 1
	            AND EC.dDateOfApplicable = (
		            SELECT max(dDateOfApplicable)
		            FROM cPay_Loan_Details  WITH (READUNCOMMITTED) 
		            WHERE iLoanDetailsId = EC.iLoanDetailsId
		            )
	            AND GC.dDateofApplicable = (
		            SELECT max(dDateofApplicable)
		            FROM cPay_PayGroup_Details  WITH (READUNCOMMITTED) 
		            WHERE iPayGroupId = GC.iPayGroupId
		            )
");
            // No DISTINCT is applied, so a loan component appears once per matching active details
            // row: a component used by two details rows of the same loan template shows twice for
            // that pay group. The same holds in the other three pay group views.
            cmd = m_db.GetSqlStringCommand(strSQL);
            // A pay group appears here only when its latest details row has an iLoanId matching a
            // cPay_Loan template with at least one qualifying details row; a latest revision with
            // iLoanId NULL yields no loan rows for that group even if older revisions had one.
            m_db.ExecuteNonQuery(cmd);

            // Unlike the other component views, this one has no pay group join and no date filter,
            // so it lists every component with iType 1.
            strSQL = string.Format(@"
             CREATE VIEW vPay_MonthlyInputNames
            AS
            SELECT P.iComponentId, P.sName
            FROM cPay_Components P With (ReadUncommitted) 
            WHERE P.iType = 1
");
            // Because there is no join, a component with iType 1 is listed even when no pay group
            // or details row refers to it, and each such component appears exactly once, as
            // iComponentId is the primary key.
            cmd = m_db.GetSqlStringCommand(strSQL);
            // This view reads only cPay_Components and depends on no earlier view; its position
            // decides only which views already exist if a later command fails.
            m_db.ExecuteNonQuery(cmd);

            // Another slice of tPay_ListMaster by a fixed iTypeId; the column list matches
            // vPay_EmployeeStatus and leaves out the last five list columns.
            strSQL = string.Format(@"

            CREATE VIEW [dbo].[vPay_PaymentType]
            AS
            SELECT iTransId, iTypeId, sName, sCode, sDescription, bInActive, bStandard, bCannotModify, bCannotDelete, iCreatedBy, iModifiedBy, iCreatedDate, iModifiedDate, iApprovalStatus, iApprovedBy, iApprovalDate, bOtherthan80C, bIsMetroCity, bUndetChapterVIA, iReferenceValue, sColorCode, sFormulae, iFromDate, iToDate, sFinancialyear
            FROM tPay_ListMaster With (ReadUncommitted) 
            WHERE iTypeId = 9143

");
            // The iTypeId literal is the only difference between the five list views, so each must
            // keep a distinct value; two views with the same value would return the same rows.
            cmd = m_db.GetSqlStringCommand(strSQL);
            // The list views expose iCreatedBy and iModifiedBy, whose foreign keys to mSec_Users
            // are enabled after creation, so any non-null value in them must be an existing user
            // id.
            m_db.ExecuteNonQuery(cmd);

            // List slice for one fixed iTypeId, with the same column set as the other list views.
            strSQL = string.Format(@"
            CREATE VIEW vPay_PeriodType
            AS
            SELECT iTransId, iTypeId, sName, sCode, sDescription, bInActive, bStandard, bCannotModify, bCannotDelete, iCreatedBy, iModifiedBy, iCreatedDate, iModifiedDate, iApprovalStatus, iApprovedBy, iApprovalDate, bOtherthan80C, bIsMetroCity, bUndetChapterVIA, iReferenceValue, sColorCode, sFormulae, iFromDate, iToDate, sFinancialyear
            FROM tPay_ListMaster With (ReadUncommitted) 
            WHERE iTypeId = 6063

");
            // The five tPay_ListMaster columns not exposed by the list views are iValueType,
            // iFixed, iPickFromEmployeeMaster, iPeriod and iMonthlyInputId; callers of these views
            // cannot filter on or read them.
            cmd = m_db.GetSqlStringCommand(strSQL);
            // iFromDate and iToDate are INT while iCreatedDate and the other date-like columns are
            // BIGINT, so values above 2,147,483,647 cannot be stored in those two columns.
            m_db.ExecuteNonQuery(cmd);

            // List slice for one fixed iTypeId, with the same column set as the other list views.
            strSQL = string.Format(@"
            CREATE VIEW vPay_TrainingChargesType
            AS
            SELECT iTransId, iTypeId, sName, sCode, sDescription, bInActive, bStandard, bCannotModify, bCannotDelete, iCreatedBy, iModifiedBy, iCreatedDate, iModifiedDate, iApprovalStatus, iApprovedBy, iApprovalDate, bOtherthan80C, bIsMetroCity, bUndetChapterVIA, iReferenceValue, sColorCode, sFormulae, iFromDate, iToDate, sFinancialyear
            FROM tPay_ListMaster With (ReadUncommitted) 
            WHERE iTypeId = 6077
");
            // READUNCOMMITTED on every view means readers take no shared locks and may see rows
            // from transactions that have not committed yet, including rows later rolled back.
            cmd = m_db.GetSqlStringCommand(strSQL);
            // The views are bound to their tables by name only, without SCHEMABINDING, so
            // tPay_ListMaster can later be altered without touching them, and a dropped referenced
            // column makes a view fail when it is queried.
            m_db.ExecuteNonQuery(cmd);

            // This is the last view; everything after it copies data, so every object the import
            // writes to must exist by this point.
            strSQL = string.Format(@"
            CREATE VIEW vPay_TrainingPoints
            AS
            SELECT iTransId, iTypeId, sName, sCode, sDescription, bInActive, bStandard, bCannotModify, bCannotDelete, iCreatedBy, iModifiedBy, iCreatedDate, iModifiedDate, iApprovalStatus, iApprovedBy, iApprovalDate, bOtherthan80C, bIsMetroCity, bUndetChapterVIA, iReferenceValue, sColorCode, sFormulae, iFromDate, iToDate, sFinancialyear
            FROM tPay_ListMaster With (ReadUncommitted) 
            WHERE iTypeId = 6062

            ");
            cmd = m_db.GetSqlStringCommand(strSQL);
            // After this command all schema work is done; every failure so far has thrown to the
            // caller, so from here on strErrorMessage, together with any text it held on entry, is
            // the only failure signal.
            m_db.ExecuteNonQuery(cmd);
           
            // The master list comes from the source company, identified by converting its code to
            // an id, not from iComp; the new database has no masters yet.
            IdNamePair[] pairMasters = GetMastersIdName(FConvert.CompanyIdFromCode(sOldComapnyCode), ilang, ref strErrorMessage);
            // GetMastersIdName may write to strErrorMessage without stopping the method, and that
            // text survives to the final check and makes the result false even if the import
            // succeeds. pairMasters must be non-null, since its Length is read directly. ilang
            // goes to the listing and the export, iAltLang only to the import, and iUser to both
            // export and import.
            List<MasterExport> setExp = new List<MasterExport>();
            // If pairMasters is empty, setExp stays empty and the export and import below run with
            // nothing to copy.
            for (int i = 0; i < pairMasters.Length; i++)
            {
                // Each master is exported with its settings and views but with authorization left
                // out.
                MasterExport mExp = new MasterExport()
                {
                    IsAutherization = false,
                    IsMasterSetting = true,
                    IsViews = true,
                    MasterTypeID = pairMasters[i].ID
                };
                // Entries keep the order of pairMasters: masters with ids 5, 7 and 9 yield three
                // MasterExport entries with MasterTypeID 5, 7 and 9, and ToArray passes an array
                // of the same length and order to the export.
                setExp.Add(mExp);
            }

            // The source company id is computed again here from the same code as above. The export
            // and the import share strErrorMessage, so an error from the export is still present
            // when the check below runs.
            MasterImportExportData importedData = GetMastersExport(iUser, setExp.ToArray(), ilang,FConvert.CompanyIdFromCode(sOldComapnyCode), ref strErrorMessage,false);

            // The return value is only kept, never read; success is judged solely by
            // strErrorMessage being empty afterwards, so an import that reports a count but sets
            // no message counts as success, and a message left by any earlier step also makes this
            // return false.
            int imported = ImportComplateMasters(importedData, iUser, ilang, iAltLang, iComp, 0, ref strErrorMessage,false);
            // strErrorMessage must not be null here, or Length throws; callers should pass an
            // empty string in, because any text already present when the method starts also yields
            // false.
            if (strErrorMessage.Length == 0)
                return true;
            else
                return false;
        }
    }
}
