/*
 * Turns the authorisation records of one QC or production document into display lines for an
 * approval history. The screen type picks one of several SQL statements that share a single shape.
 * Each statement joins the per-user level rows of the QC or production auth tables to the
 * document's header, adds one synthetic creation row at level -1 with UNION ALL, and orders the
 * result by date and time. The reader loop reads each row by column name and builds an
 * ApprovalHistoryDetail whose User, Date, Status and Remarks strings depend on its level and
 * status. Dates are formatted with the class's m_objCalType, and exceptions raised while querying
 * or reading are returned as an entry in the list instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Focus.Common.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;

using Approval = Focus.RD.DataStructs;
using Focus.QC.DataStructs;
using Focus.TranSettings.BL;
using Focus.Common.BL;
using FocusCommon = Focus.Common.DataStructs;
using System.Data.Common;
using Focus.DatabaseFactory;

namespace Focus.QC.BL
{
    public partial class QCSettings
    {
        /// <summary>
        /// Builds the approval history for one document. The creation entry comes first, followed
        /// by modification and level entries in date and time order. The document is found through
        /// iDocumentId and iCompanyId, and the table is picked by QCScreenType. When
        /// objProductionScreen is not None, it picks the table instead and QCScreenType is ignored.
        /// A failure appears in the result as a single entry with level -2.
        /// </summary>
        public Approval::ApprovalHistoryDetail[] GetAuthorizeHistory(int iDocumentId, int iCompanyId, QCScreen QCScreenType, ProductionScreen objProductionScreen = ProductionScreen.None)
        {
            // Gregorian date integer that becomes placeholder {3}. It is taken in the Gregorian
            // calendar whatever m_objCalType is, and only the display formatting further down uses
            // the instance's calendar.
            int today = 0;
            // Integer time from Time(DateTime.Now).Value that becomes placeholder {4}. It fills
            // the iAuthTime column of status 0 rows, where it only decides their order against
            // acted-on rows of the same date.
            int iTime = 0;
            // Stays null until one switch case assigns its statement. Exactly one statement is run
            // per call.
            string fetchQryString = null;
            // Starts empty and is overwritten on every row before it is used, so no entry ever
            // shows this initial value.
            string sLoginName = string.Empty;
            // The Enterprise Library Database for the company. ExecuteReader is called on it with
            // no transaction argument, so this read does not join any transaction a caller may
            // hold.
            Database dbReader = null;
            // Opened by ExecuteReader and closed either right after the read loop or in the
            // finally block.
            IDataReader objDataReader = null;
            // Created only after the query has run, so a failure while building or executing the
            // query never touches the converter.
            Approval::RDConversion objConv = null;
            // Each loop pass assigns a new instance, so entries already added to the list are not
            // changed when the next row is read.
            Approval::ApprovalHistoryDetail objHistoryDetail = null;
            // Holds the entries in display order. Insert puts the creation entry at index 0, and
            // Add appends every other row in the order the query returns them.
            List<Approval::ApprovalHistoryDetail> HistoryDetailList = null;
            // The list is created before the try block so the catch can always append the error
            // entry to it.
            HistoryDetailList = new List<Approval::ApprovalHistoryDetail>();
                // The try covers the database lookup, the choice of statement, its execution and
                // the reading. A bad company id, an SQL error and a failed column conversion all
                // end in the same level -2 entry rather than an exception for the caller.
                try
                {
                    // The current date and time are put into the query for levels whose status is
                    // 0. Those rows then sort by "now", which places them after every level that
                    // has already been acted on.
                    today = (int)new Date().GetToday(CalendarType.Gregorian);
                    iTime = new Time(DateTime.Now).Value;
                    // A fresh Database for the company is fetched on every call. Nothing in this
                    // method reads or assigns m_objDB.
                    dbReader = DatabaseWrapper.GetDatabase(iCompanyId);
                    
                    // QC screens are used only when no production screen is given. A production
                    // screen always takes precedence over QCScreenType.
                    if (objProductionScreen == ProductionScreen.None)
                    {
                        // Each QC case differs only in the header table, its key column and the
                        // iQualityControlScreenTypeId value. That value limits the auth rows to
                        // the matching kind of document, since iDocumentId alone is shared across
                        // screen types.
                        switch (QCScreenType)
                        {
                            // FingerTesting reads mQC_TestDefinitionHeader keyed by
                            // iTestDefHeaderId and keeps auth rows whose screen type id is 1. In
                            // the verbatim SQL, each -- comments out only the rest of its own
                            // line, so the screen-type condition on the next line stays part of
                            // the JOIN.
                            case QCScreen.FingerTesting:
                                // The format arguments are used as follows: {1} is the document
                                // id, {2} the rejected status to exclude, and {3} and {4} today's
                                // date and time for status 0 rows. Argument {0} is not referenced
                                // in the text.
                                fetchQryString = string.Format(@" select  iLevel , [sUserName], [iAuthDate], [iAuthTime], [sRemarks], iStatus 
                        from (
                                SELECT iLevel ,CASE WHEN bRole = 0 THEN ISNULL(sUserName,sLoginName) ELSE sRoleName END [sUserName],
                                case when tCore_QualityControlAuthUser.iStatus = 0 then {3} else iAuthDate end [iAuthDate], 
                                case when tCore_QualityControlAuthUser.iStatus = 0 then {4} else iAuthTime end [iAuthTime],
                                tCore_QualityControlAuthUser.sReason [sRemarks], tCore_QualityControlAuthUser.iStatus
                                FROM tCore_QualityControlAuthUser WITH (READUNCOMMITTED) 
                                JOIN tCore_QualityControlAuth WITH (READUNCOMMITTED) ON tCore_QualityControlAuthUser.iAuthId = tCore_QualityControlAuth.iAuthId
                                JOIN mQC_TestDefinitionHeader  WITH (READUNCOMMITTED) ON mQC_TestDefinitionHeader.iTestDefHeaderId=tCore_QualityControlAuth.iDocumentId --and isnull(mQC_TestDefinitionHeader.iStatus,0)=0
                                and tCore_QualityControlAuth.iQualityControlScreenTypeId = 1
                                join (select * from mQC_TestDefinitionHeader  WITH (READUNCOMMITTED) 
                                where mQC_TestDefinitionHeader.iTestDefHeaderId = {1}
                                ) A on mQC_TestDefinitionHeader.iTestDefHeaderId = A.iTestDefHeaderId 
                                LEFT JOIN mSec_Users WITH (READUNCOMMITTED) ON tCore_QualityControlAuthUser.iRoleOrUserId = mSec_Users.iUserId and bRole = 0
                                LEFT JOIN mSec_RoleHeader WITH (READUNCOMMITTED) ON tCore_QualityControlAuthUser.iRoleOrUserId = mSec_RoleHeader.iRoleId and bRole = 1
                                LEFT JOIN mCore_AuthorizationDetails_0 WITH (READUNCOMMITTED) ON tCore_QualityControlAuth.iAuthNodeId  = mCore_AuthorizationDetails_0.iAuthorizationDetailId
                                WHERE mQC_TestDefinitionHeader.iTestDefHeaderId = {1} AND tCore_QualityControlAuthUser.iStatus <> {2} 
                            UNION ALL
                                SELECT -1, ISNULL(sUserName,sLoginName), mQC_TestDefinitionHeader.iDate,0 iCreatedTime,'',-1
                                FROM mQC_TestDefinitionHeader WITH (READUNCOMMITTED) 
                                JOIN mSec_Users WITH (READUNCOMMITTED) ON mQC_TestDefinitionHeader.iuserid = mSec_Users.iUserId --and isnull(mQC_TestDefinitionHeader.iStatus,0)=0
                                WHERE mQC_TestDefinitionHeader.iTestDefHeaderId = {1}

                        ) A
                        order by iAuthDate , iAuthTime ", (int)ApprovalStatus.LEVEL, iDocumentId, (int)ApprovalStatus.REJECTED, today, iTime);
                                // The statement text goes through string.Format, so braces are
                                // placeholders. Any SQL added to these statements must double a
                                // literal { or }, or Format throws a FormatException and the
                                // method returns only the error entry.
                                break;

                            // GeneralTesting reads tQC_TestingHeader_0 keyed by iTestHeaderId and
                            // keeps auth rows with screen type id 4. The layout and the format
                            // arguments match FingerTesting, so {0} is again not referenced.
                            case QCScreen.GeneralTesting:
                                // The ON clause of the header join holds both the id match and the
                                // screen-type filter. Because the join is an inner join, auth rows
                                // of another screen type that share the document id drop out
                                // rather than appearing with NULL header columns.
                                fetchQryString = string.Format(@"
                            select  iLevel , [sUserName], [iAuthDate], [iAuthTime], [sRemarks], iStatus 
                            from (
                                    SELECT iLevel ,CASE WHEN bRole = 0 THEN ISNULL(sUserName,sLoginName) ELSE sRoleName END [sUserName],
                                    case when tCore_QualityControlAuthUser.iStatus = 0 then {3} else iAuthDate end [iAuthDate], 
                                    case when tCore_QualityControlAuthUser.iStatus = 0 then {4} else iAuthTime end [iAuthTime],
                                    tCore_QualityControlAuthUser.sReason [sRemarks], tCore_QualityControlAuthUser.iStatus
                                    FROM tCore_QualityControlAuthUser WITH (READUNCOMMITTED) 
                                    JOIN tCore_QualityControlAuth WITH (READUNCOMMITTED) ON tCore_QualityControlAuthUser.iAuthId = tCore_QualityControlAuth.iAuthId
                                    JOIN tQC_TestingHeader_0  WITH (READUNCOMMITTED) ON tQC_TestingHeader_0.iTestHeaderId=tCore_QualityControlAuth.iDocumentId --and isnull(tQC_TestingHeader_0.iStatus,0)=0
                                    and tCore_QualityControlAuth.iQualityControlScreenTypeId = 4
                                    join (select * from tQC_TestingHeader_0  WITH (READUNCOMMITTED) 
                                    where tQC_TestingHeader_0.iTestHeaderId = {1}
                                    ) A on tQC_TestingHeader_0.iTestHeaderId = A.iTestHeaderId 
                                    LEFT JOIN mSec_Users WITH (READUNCOMMITTED) ON tCore_QualityControlAuthUser.iRoleOrUserId = mSec_Users.iUserId and bRole = 0
                                    LEFT JOIN mSec_RoleHeader WITH (READUNCOMMITTED) ON tCore_QualityControlAuthUser.iRoleOrUserId = mSec_RoleHeader.iRoleId and bRole = 1
                                    LEFT JOIN mCore_AuthorizationDetails_0 WITH (READUNCOMMITTED) ON tCore_QualityControlAuth.iAuthNodeId  = mCore_AuthorizationDetails_0.iAuthorizationDetailId
                                    WHERE tQC_TestingHeader_0.iTestHeaderId = {1} AND tCore_QualityControlAuthUser.iStatus <> {2} 
                                   UNION ALL
                                    SELECT -1, ISNULL(sUserName,sLoginName), tQC_TestingHeader_0.iDate,0 iCreatedTime,'',-1
                                    FROM tQC_TestingHeader_0 WITH (READUNCOMMITTED) 
                                    JOIN mSec_Users WITH (READUNCOMMITTED) ON tQC_TestingHeader_0.iuserid = mSec_Users.iUserId 
                                    WHERE tQC_TestingHeader_0.iTestHeaderId = {1}

                        ) A
                        order by iAuthDate , iAuthTime", (int)ApprovalStatus.LEVEL, iDocumentId, (int)ApprovalStatus.REJECTED, today, iTime);
                                break;
                            // FingerNo reads tQC_RequisitionHeader_0 keyed by iReqHeaderId and
                            // keeps auth rows with screen type id 3.
                            case QCScreen.FingerNo:
                                // The creation half joins mSec_Users with an inner join. A
                                // document whose iuserid has no user row therefore yields no level
                                // -1 row, and the history then has no creation entry at all.
                                fetchQryString = string.Format(@"
                        select  iLevel , [sUserName], [iAuthDate], [iAuthTime], [sRemarks], iStatus 
                        from (
                            SELECT iLevel ,CASE WHEN bRole = 0 THEN ISNULL(sUserName,sLoginName) ELSE sRoleName END [sUserName],
                            case when tCore_QualityControlAuthUser.iStatus = 0 then {3} else iAuthDate end [iAuthDate], 
                            case when tCore_QualityControlAuthUser.iStatus = 0 then {4} else iAuthTime end [iAuthTime],
                            tCore_QualityControlAuthUser.sReason [sRemarks], tCore_QualityControlAuthUser.iStatus
                            FROM tCore_QualityControlAuthUser WITH (READUNCOMMITTED) 
                            JOIN tCore_QualityControlAuth WITH (READUNCOMMITTED) ON tCore_QualityControlAuthUser.iAuthId = tCore_QualityControlAuth.iAuthId
                            JOIN tQC_RequisitionHeader_0  WITH (READUNCOMMITTED) ON tQC_RequisitionHeader_0.iReqHeaderId=tCore_QualityControlAuth.iDocumentId --and isnull(tQC_TestingHeader_0.iStatus,0)=0
                            and tCore_QualityControlAuth.iQualityControlScreenTypeId = 3
                            join (select * from tQC_RequisitionHeader_0  WITH (READUNCOMMITTED) 
                            where tQC_RequisitionHeader_0.iReqHeaderId = {1}
                            ) A on tQC_RequisitionHeader_0.iReqHeaderId = A.iReqHeaderId 
                            LEFT JOIN mSec_Users WITH (READUNCOMMITTED) ON tCore_QualityControlAuthUser.iRoleOrUserId = mSec_Users.iUserId and bRole = 0
                            LEFT JOIN mSec_RoleHeader WITH (READUNCOMMITTED) ON tCore_QualityControlAuthUser.iRoleOrUserId = mSec_RoleHeader.iRoleId and bRole = 1
                            LEFT JOIN mCore_AuthorizationDetails_0 WITH (READUNCOMMITTED) ON tCore_QualityControlAuth.iAuthNodeId  = mCore_AuthorizationDetails_0.iAuthorizationDetailId
                            WHERE tQC_RequisitionHeader_0.iReqHeaderId = {1} AND tCore_QualityControlAuthUser.iStatus <> {2} 
                            UNION ALL
                            SELECT -1, ISNULL(sUserName,sLoginName), tQC_RequisitionHeader_0.iDate,0 iCreatedTime,'',-1
                            FROM tQC_RequisitionHeader_0 WITH (READUNCOMMITTED) 
                            JOIN mSec_Users WITH (READUNCOMMITTED) ON tQC_RequisitionHeader_0.iuserid = mSec_Users.iUserId 
                            WHERE tQC_RequisitionHeader_0.iReqHeaderId = {1}

                        ) A
                          order by iAuthDate , iAuthTime", (int)ApprovalStatus.LEVEL, iDocumentId, (int)ApprovalStatus.REJECTED, today, iTime);
                                break;
                            // TotalTesting reads tQC_TotalTestHeader_0 keyed by iTotalTestHeaderId
                            // and keeps auth rows with screen type id 6.
                            case QCScreen.TotalTesting:
                                // UNION ALL keeps every row. A level with several user or role
                                // rows therefore yields one entry per row, and each of those
                                // entries carries the same level number.
                                fetchQryString = string.Format(@"
                            select  iLevel , [sUserName], [iAuthDate], [iAuthTime], [sRemarks], iStatus 
                            from (
                                    SELECT iLevel ,CASE WHEN bRole = 0 THEN ISNULL(sUserName,sLoginName) ELSE sRoleName END [sUserName],
                                    case when tCore_QualityControlAuthUser.iStatus = 0 then {3} else iAuthDate end [iAuthDate], 
                                    case when tCore_QualityControlAuthUser.iStatus = 0 then {4} else iAuthTime end [iAuthTime],
                                    tCore_QualityControlAuthUser.sReason [sRemarks], tCore_QualityControlAuthUser.iStatus
                                    FROM tCore_QualityControlAuthUser WITH (READUNCOMMITTED) 
                                    JOIN tCore_QualityControlAuth WITH (READUNCOMMITTED) ON tCore_QualityControlAuthUser.iAuthId = tCore_QualityControlAuth.iAuthId
                                    JOIN tQC_TotalTestHeader_0  WITH (READUNCOMMITTED) ON tQC_TotalTestHeader_0.iTotalTestHeaderId=tCore_QualityControlAuth.iDocumentId --and isnull(tQC_TestingHeader_0.iStatus,0)=0
                                    and tCore_QualityControlAuth.iQualityControlScreenTypeId = 6
                                    join (select * from tQC_TotalTestHeader_0  WITH (READUNCOMMITTED) 
                                    where tQC_TotalTestHeader_0.iTotalTestHeaderId = {1}
                                    ) A on tQC_TotalTestHeader_0.iTotalTestHeaderId = A.iTotalTestHeaderId 
                                    LEFT JOIN mSec_Users WITH (READUNCOMMITTED) ON tCore_QualityControlAuthUser.iRoleOrUserId = mSec_Users.iUserId and bRole = 0
                                    LEFT JOIN mSec_RoleHeader WITH (READUNCOMMITTED) ON tCore_QualityControlAuthUser.iRoleOrUserId = mSec_RoleHeader.iRoleId and bRole = 1
                                    LEFT JOIN mCore_AuthorizationDetails_0 WITH (READUNCOMMITTED) ON tCore_QualityControlAuth.iAuthNodeId  = mCore_AuthorizationDetails_0.iAuthorizationDetailId
                                    WHERE tQC_TotalTestHeader_0.iTotalTestHeaderId = {1} AND tCore_QualityControlAuthUser.iStatus <> {2} 
                                    UNION ALL
                                    SELECT -1, ISNULL(sUserName,sLoginName), tQC_TotalTestHeader_0.iDate,0 iCreatedTime,'',-1
                                    FROM tQC_TotalTestHeader_0 WITH (READUNCOMMITTED) 
                                    JOIN mSec_Users WITH (READUNCOMMITTED) ON tQC_TotalTestHeader_0.iuserid = mSec_Users.iUserId 
                                    WHERE tQC_TotalTestHeader_0.iTotalTestHeaderId = {1}

                        ) A
                            order by iAuthDate , iAuthTime", (int)ApprovalStatus.LEVEL, iDocumentId, (int)ApprovalStatus.REJECTED, today, iTime);
                                break;
                            // FingerNoBreakup reads tQC_QuantityBreakupHeader_0 keyed by
                            // iBreakUpId and keeps auth rows with screen type id 7.
                            case QCScreen.FingerNoBreakup:
                                // For bRole 0 the name is sUserName, falling back to sLoginName
                                // when it is NULL, and for bRole 1 it is sRoleName. Each LEFT JOIN
                                // is conditioned on bRole, so a row matches at most one of them. A
                                // role row with no mSec_RoleHeader match gives a NULL name, which
                                // Convert.ToString turns into an empty string, so it prints as
                                // "Level 2 : " with nothing after the colon.
                                fetchQryString = string.Format(@"
                            select  iLevel , [sUserName], [iAuthDate], [iAuthTime], [sRemarks], iStatus 
                            from (
                                SELECT iLevel ,CASE WHEN bRole = 0 THEN ISNULL(sUserName,sLoginName) ELSE sRoleName END [sUserName],
                                case when tCore_QualityControlAuthUser.iStatus = 0 then {3} else iAuthDate end [iAuthDate], 
                                case when tCore_QualityControlAuthUser.iStatus = 0 then {4} else iAuthTime end [iAuthTime],
                                tCore_QualityControlAuthUser.sReason [sRemarks], tCore_QualityControlAuthUser.iStatus
                                FROM tCore_QualityControlAuthUser WITH (READUNCOMMITTED) 
                                JOIN tCore_QualityControlAuth WITH (READUNCOMMITTED) ON tCore_QualityControlAuthUser.iAuthId = tCore_QualityControlAuth.iAuthId
                                JOIN tQC_QuantityBreakupHeader_0  WITH (READUNCOMMITTED) ON tQC_QuantityBreakupHeader_0.iBreakUpId=tCore_QualityControlAuth.iDocumentId --and isnull(tQC_TestingHeader_0.iStatus,0)=0
                                and tCore_QualityControlAuth.iQualityControlScreenTypeId = 7
                                join (select * from tQC_QuantityBreakupHeader_0  WITH (READUNCOMMITTED) 
                                where tQC_QuantityBreakupHeader_0.iBreakUpId = {1}
                                ) A on tQC_QuantityBreakupHeader_0.iBreakUpId = A.iBreakUpId 
                                LEFT JOIN mSec_Users WITH (READUNCOMMITTED) ON tCore_QualityControlAuthUser.iRoleOrUserId = mSec_Users.iUserId and bRole = 0
                                LEFT JOIN mSec_RoleHeader WITH (READUNCOMMITTED) ON tCore_QualityControlAuthUser.iRoleOrUserId = mSec_RoleHeader.iRoleId and bRole = 1
                                LEFT JOIN mCore_AuthorizationDetails_0 WITH (READUNCOMMITTED) ON tCore_QualityControlAuth.iAuthNodeId  = mCore_AuthorizationDetails_0.iAuthorizationDetailId
                                WHERE tQC_QuantityBreakupHeader_0.iBreakUpId = {1} AND tCore_QualityControlAuthUser.iStatus <> {2} 
                                UNION ALL
                                SELECT -1, ISNULL(sUserName,sLoginName), tQC_QuantityBreakupHeader_0.iDate,0 iCreatedTime,'',-1
                                FROM tQC_QuantityBreakupHeader_0 WITH (READUNCOMMITTED) 
                                JOIN mSec_Users WITH (READUNCOMMITTED) ON tQC_QuantityBreakupHeader_0.iuserid = mSec_Users.iUserId 
                                WHERE tQC_QuantityBreakupHeader_0.iBreakUpId = {1}

                             ) A
                                  order by iAuthDate , iAuthTime ", (int)ApprovalStatus.LEVEL, iDocumentId, (int)ApprovalStatus.REJECTED, today, iTime);
                                break;
                            // ModifyResult reads tQC_ModifyResult_0, whose key column is id, and
                            // keeps auth rows with screen type id 5.
                            case QCScreen.ModifyResult:
                                // As in every statement, the document id enters the text three
                                // times through {1}: in the derived table A, in the WHERE clause
                                // of the auth half and in the WHERE clause of the creation half.
                                fetchQryString = string.Format(@"
                            select  iLevel , [sUserName], [iAuthDate], [iAuthTime], [sRemarks], iStatus 
                            from (
                                SELECT iLevel ,CASE WHEN bRole = 0 THEN ISNULL(sUserName,sLoginName) ELSE sRoleName END [sUserName],
                                case when tCore_QualityControlAuthUser.iStatus = 0 then {3} else iAuthDate end [iAuthDate], 
                                case when tCore_QualityControlAuthUser.iStatus = 0 then {4} else iAuthTime end [iAuthTime],
                                tCore_QualityControlAuthUser.sReason [sRemarks], tCore_QualityControlAuthUser.iStatus
                                FROM tCore_QualityControlAuthUser WITH (READUNCOMMITTED) 
                                JOIN tCore_QualityControlAuth WITH (READUNCOMMITTED) ON tCore_QualityControlAuthUser.iAuthId = tCore_QualityControlAuth.iAuthId
                                JOIN tQC_ModifyResult_0  WITH (READUNCOMMITTED) ON tQC_ModifyResult_0.id=tCore_QualityControlAuth.iDocumentId --and isnull(tQC_TestingHeader_0.iStatus,0)=0
                                and tCore_QualityControlAuth.iQualityControlScreenTypeId = 5
                                join (select * from tQC_ModifyResult_0  WITH (READUNCOMMITTED) 
                                where tQC_ModifyResult_0.id = {1} 
                                ) A on tQC_ModifyResult_0.id = A.id 
                                LEFT JOIN mSec_Users WITH (READUNCOMMITTED) ON tCore_QualityControlAuthUser.iRoleOrUserId = mSec_Users.iUserId and bRole = 0
                                LEFT JOIN mSec_RoleHeader WITH (READUNCOMMITTED) ON tCore_QualityControlAuthUser.iRoleOrUserId = mSec_RoleHeader.iRoleId and bRole = 1
                                LEFT JOIN mCore_AuthorizationDetails_0 WITH (READUNCOMMITTED) ON tCore_QualityControlAuth.iAuthNodeId  = mCore_AuthorizationDetails_0.iAuthorizationDetailId
                                WHERE tQC_ModifyResult_0.id = {1} AND tCore_QualityControlAuthUser.iStatus <> {2} 
                                UNION ALL
                                SELECT -1, ISNULL(sUserName,sLoginName), tQC_ModifyResult_0.iDate,0 iCreatedTime,'',-1
                                FROM tQC_ModifyResult_0 WITH (READUNCOMMITTED) 
                                JOIN mSec_Users WITH (READUNCOMMITTED) ON tQC_ModifyResult_0.iuserid = mSec_Users.iUserId 
                                WHERE tQC_ModifyResult_0.id = {1}

                        ) A
                            order by iAuthDate , iAuthTime", (int)ApprovalStatus.LEVEL, iDocumentId, (int)ApprovalStatus.REJECTED, today, iTime);
                                break;
                        }
                    }
                    else
                    {
                        // Production cases read tCore_ProductionAuth and tCore_productionAuthUser
                        // instead of the QC auth tables. They filter on iProductionScreenTypeId
                        // rather than the QC screen type.
                        switch (objProductionScreen)
                        {
                            // PIOProduction reads tMrp_PIO_0 keyed by iPIOId and keeps production
                            // auth rows whose iProductionScreenTypeId is 14.
                            case ProductionScreen.PIOProduction:
                                // The production statements keep the column aliases and the {1} to
                                // {4} placeholders of the QC statements, so the one reader loop
                                // below handles both kinds of document unchanged.
                                fetchQryString = string.Format(@" select  iLevel , [sUserName], [iAuthDate], [iAuthTime], [sRemarks], iStatus 
                                            from (
                                            SELECT iLevel ,CASE WHEN bRole = 0 THEN ISNULL(sUserName,sLoginName) ELSE sRoleName END [sUserName],
                                            case when tCore_productionAuthUser.iStatus = 0 then {3} else iAuthDate end [iAuthDate], 
                                            case when tCore_productionAuthUser.iStatus = 0 then {4} else iAuthTime end [iAuthTime],
                                            tCore_productionAuthUser.sReason [sRemarks], tCore_productionAuthUser.iStatus
                                            FROM tCore_productionAuthUser WITH (READUNCOMMITTED) 
                                            JOIN tCore_ProductionAuth WITH (READUNCOMMITTED) ON tCore_productionAuthUser.iAuthId = tCore_ProductionAuth.iAuthId
                                            JOIN tMrp_PIO_0  WITH (READUNCOMMITTED) ON tMrp_PIO_0.iPIOId=tCore_ProductionAuth.iDocumentId 
                                            and tCore_ProductionAuth.iProductionScreenTypeId = 14
                                            join (select * from tMrp_PIO_0  WITH (READUNCOMMITTED) 
                                            where tMrp_PIO_0.iPIOId = {1}
                                            ) A on tMrp_PIO_0.iPIOId = A.iPIOId 
                                            LEFT JOIN mSec_Users WITH (READUNCOMMITTED) ON tCore_productionAuthUser.iRoleOrUserId = mSec_Users.iUserId and bRole = 0
                                            LEFT JOIN mSec_RoleHeader WITH (READUNCOMMITTED) ON tCore_productionAuthUser.iRoleOrUserId = mSec_RoleHeader.iRoleId and bRole = 1
                                            LEFT JOIN mCore_AuthorizationDetails_0 WITH (READUNCOMMITTED) ON tCore_ProductionAuth.iAuthNodeId  = mCore_AuthorizationDetails_0.iAuthorizationDetailId
                                            WHERE tMrp_PIO_0.iPIOId = {1} AND tCore_productionAuthUser.iStatus <> {2} 
                                            UNION ALL
                                            SELECT -1, ISNULL(sUserName,sLoginName), tMrp_PIO_0.iDate,0 iCreatedTime,'',-1
                                            FROM tMrp_PIO_0 WITH (READUNCOMMITTED) 
                                            JOIN mSec_Users WITH (READUNCOMMITTED) ON tMrp_PIO_0.iuserid = mSec_Users.iUserId 
                                            WHERE tMrp_PIO_0.iPIOId = {1}

                                            ) A
                                            order by iAuthDate , iAuthTime ", (int)ApprovalStatus.LEVEL, iDocumentId, (int)ApprovalStatus.REJECTED, today, iTime);
                                break;
                            // BOM reads mMRP_BomHeader keyed by iBomId and keeps production auth
                            // rows with screen type id 11.
                            case ProductionScreen.BOM:
                                // For BOM, the creation row takes its date from iCreatedDate
                                // rather than iDate.
                                fetchQryString = string.Format(@"select  iLevel , [sUserName], [iAuthDate], [iAuthTime], [sRemarks], iStatus 
                                            from (
                                            SELECT iLevel ,CASE WHEN bRole = 0 THEN ISNULL(sUserName,sLoginName) ELSE sRoleName END [sUserName],
                                            case when tCore_productionAuthUser.iStatus = 0 then {3} else iAuthDate end [iAuthDate], 
                                            case when tCore_productionAuthUser.iStatus = 0 then {4} else iAuthTime end [iAuthTime],
                                            tCore_productionAuthUser.sReason [sRemarks], tCore_productionAuthUser.iStatus
                                            FROM tCore_productionAuthUser WITH (READUNCOMMITTED) 
                                            JOIN tCore_ProductionAuth WITH (READUNCOMMITTED) ON tCore_productionAuthUser.iAuthId = tCore_ProductionAuth.iAuthId
                                            JOIN mMRP_BomHeader  WITH (READUNCOMMITTED) ON mMRP_BomHeader.iBomId=tCore_ProductionAuth.iDocumentId 
                                            and tCore_ProductionAuth.iProductionScreenTypeId = 11
                                            join (select * from mMRP_BomHeader  WITH (READUNCOMMITTED) 
                                            where mMRP_BomHeader.iBomId = {1}
                                            ) A on mMRP_BomHeader.iBomId = A.iBomId 
                                            LEFT JOIN mSec_Users WITH (READUNCOMMITTED) ON tCore_productionAuthUser.iRoleOrUserId = mSec_Users.iUserId and bRole = 0
                                            LEFT JOIN mSec_RoleHeader WITH (READUNCOMMITTED) ON tCore_productionAuthUser.iRoleOrUserId = mSec_RoleHeader.iRoleId and bRole = 1
                                            LEFT JOIN mCore_AuthorizationDetails_0 WITH (READUNCOMMITTED) ON tCore_ProductionAuth.iAuthNodeId  = mCore_AuthorizationDetails_0.iAuthorizationDetailId
                                            WHERE mMRP_BomHeader.iBomId = {1} AND tCore_productionAuthUser.iStatus <> {2} 
                                            UNION ALL
                                            SELECT -1, ISNULL(sUserName,sLoginName), mMRP_BomHeader.iCreatedDate iDate,0 iCreatedTime,'',-1
                                            FROM mMRP_BomHeader WITH (READUNCOMMITTED) 
                                            JOIN mSec_Users WITH (READUNCOMMITTED) ON mMRP_BomHeader.iuserid = mSec_Users.iUserId 
                                            WHERE mMRP_BomHeader.iBomId = {1}

                                            ) A
                                            order by iAuthDate , iAuthTime", (int)ApprovalStatus.LEVEL, iDocumentId, (int)ApprovalStatus.REJECTED, today, iTime);
                                break;
                            // Routing reads mMRP_RoutingHeader keyed by iRoutingId and keeps
                            // production auth rows with screen type id 21.
                            case ProductionScreen.Routing:
                                // For routing, the creation row takes its date from iCreatedDate,
                                // as for BOM.
                                fetchQryString = string.Format(@"select  iLevel , [sUserName], [iAuthDate], [iAuthTime], [sRemarks], iStatus 
                                            from (
                                            SELECT iLevel ,CASE WHEN bRole = 0 THEN ISNULL(sUserName,sLoginName) ELSE sRoleName END [sUserName],
                                            case when tCore_productionAuthUser.iStatus = 0 then {3} else iAuthDate end [iAuthDate], 
                                            case when tCore_productionAuthUser.iStatus = 0 then {4} else iAuthTime end [iAuthTime],
                                            tCore_productionAuthUser.sReason [sRemarks], tCore_productionAuthUser.iStatus
                                            FROM tCore_productionAuthUser WITH (READUNCOMMITTED) 
                                            JOIN tCore_ProductionAuth WITH (READUNCOMMITTED) ON tCore_productionAuthUser.iAuthId = tCore_ProductionAuth.iAuthId
                                            JOIN mMRP_RoutingHeader  WITH (READUNCOMMITTED) ON mMRP_RoutingHeader.iRoutingId=tCore_ProductionAuth.iDocumentId 
                                            and tCore_ProductionAuth.iProductionScreenTypeId = 21
                                            join (select * from mMRP_RoutingHeader  WITH (READUNCOMMITTED) 
                                            where mMRP_RoutingHeader.iRoutingId = {1}
                                            ) A on mMRP_RoutingHeader.iRoutingId = A.iRoutingId 
                                            LEFT JOIN mSec_Users WITH (READUNCOMMITTED) ON tCore_productionAuthUser.iRoleOrUserId = mSec_Users.iUserId and bRole = 0
                                            LEFT JOIN mSec_RoleHeader WITH (READUNCOMMITTED) ON tCore_productionAuthUser.iRoleOrUserId = mSec_RoleHeader.iRoleId and bRole = 1
                                            LEFT JOIN mCore_AuthorizationDetails_0 WITH (READUNCOMMITTED) ON tCore_ProductionAuth.iAuthNodeId  = mCore_AuthorizationDetails_0.iAuthorizationDetailId
                                            WHERE mMRP_RoutingHeader.iRoutingId = {1} AND tCore_productionAuthUser.iStatus <> {2} 
                                            UNION ALL
                                            SELECT -1, ISNULL(sUserName,sLoginName), mMRP_RoutingHeader.iCreatedDate iDate,0 iCreatedTime,'',-1
                                            FROM mMRP_RoutingHeader WITH (READUNCOMMITTED) 
                                            JOIN mSec_Users WITH (READUNCOMMITTED) ON mMRP_RoutingHeader.iuserid = mSec_Users.iUserId 
                                            WHERE mMRP_RoutingHeader.iRoutingId = {1}

                                            ) A
                                            order by iAuthDate , iAuthTime ", (int)ApprovalStatus.LEVEL, iDocumentId, (int)ApprovalStatus.REJECTED, today, iTime);
                                break;
                            // ProductionOrder reads tMrp_ProdOrder_0 keyed by iProdOrderId and
                            // keeps production auth rows with screen type id 8. Its creation row
                            // uses iDate, as the QC cases do.
                            case ProductionScreen.ProductionOrder:
                                // READUNCOMMITTED lets these reads see rows that another
                                // transaction has written but not yet committed, and they take no
                                // shared locks. A history can therefore show a level change that
                                // is later rolled back.
                                fetchQryString = string.Format(@"select  iLevel , [sUserName], [iAuthDate], [iAuthTime], [sRemarks], iStatus 
                                            from (
                                            SELECT iLevel ,CASE WHEN bRole = 0 THEN ISNULL(sUserName,sLoginName) ELSE sRoleName END [sUserName],
                                            case when tCore_productionAuthUser.iStatus = 0 then {3} else iAuthDate end [iAuthDate], 
                                            case when tCore_productionAuthUser.iStatus = 0 then {4} else iAuthTime end [iAuthTime],
                                            tCore_productionAuthUser.sReason [sRemarks], tCore_productionAuthUser.iStatus
                                            FROM tCore_productionAuthUser WITH (READUNCOMMITTED) 
                                            JOIN tCore_ProductionAuth WITH (READUNCOMMITTED) ON tCore_productionAuthUser.iAuthId = tCore_ProductionAuth.iAuthId
                                            JOIN tMrp_ProdOrder_0  WITH (READUNCOMMITTED) ON tMrp_ProdOrder_0.iProdOrderId=tCore_ProductionAuth.iDocumentId 
                                            and tCore_ProductionAuth.iProductionScreenTypeId = 8
                                            join (select * from tMrp_ProdOrder_0  WITH (READUNCOMMITTED) 
                                            where tMrp_ProdOrder_0.iProdOrderId = {1}
                                            ) A on tMrp_ProdOrder_0.iProdOrderId = A.iProdOrderId 
                                            LEFT JOIN mSec_Users WITH (READUNCOMMITTED) ON tCore_productionAuthUser.iRoleOrUserId = mSec_Users.iUserId and bRole = 0
                                            LEFT JOIN mSec_RoleHeader WITH (READUNCOMMITTED) ON tCore_productionAuthUser.iRoleOrUserId = mSec_RoleHeader.iRoleId and bRole = 1
                                            LEFT JOIN mCore_AuthorizationDetails_0 WITH (READUNCOMMITTED) ON tCore_ProductionAuth.iAuthNodeId  = mCore_AuthorizationDetails_0.iAuthorizationDetailId
                                            WHERE tMrp_ProdOrder_0.iProdOrderId = {1} AND tCore_productionAuthUser.iStatus <> {2} 
                                            UNION ALL
                                            SELECT -1, ISNULL(sUserName,sLoginName), tMrp_ProdOrder_0.iDate,0 iCreatedTime,'',-1
                                            FROM tMrp_ProdOrder_0 WITH (READUNCOMMITTED) 
                                            JOIN mSec_Users WITH (READUNCOMMITTED) ON tMrp_ProdOrder_0.iuserid = mSec_Users.iUserId 
                                            WHERE tMrp_ProdOrder_0.iProdOrderId = {1}

                                            ) A
                                            order by iAuthDate , iAuthTime ", (int)ApprovalStatus.LEVEL, iDocumentId, (int)ApprovalStatus.REJECTED, today, iTime);
                                break;
                        }
                    }                    
                
                    
                    // If neither switch matched a case, fetchQryString is still null when it
                    // reaches this call. Any exception that results is reported through the catch
                    // as an error entry.
                    objDataReader = dbReader.ExecuteReader(CommandType.Text, fetchQryString);
                    // The converter uses m_objCalType, so dates are formatted in the instance's
                    // configured calendar.
                    objConv = new Approval::RDConversion(m_objCalType);
                    // The columns are read by name, so every query text must keep the aliases
                    // iLevel, sUserName, iAuthDate, iAuthTime, sRemarks and iStatus.
                    while (objDataReader.Read())
                    {

                        // Every row read produces exactly one entry. The branches below only
                        // decide its labels and where it goes in the list.
                        objHistoryDetail = new Approval::ApprovalHistoryDetail();
                        // A NULL iLevel makes Convert.ToInt32 throw, which ends the read through
                        // the catch. The caller then gets the entries read so far plus the error
                        // entry.
                        objHistoryDetail.Level = Convert.ToInt32(objDataReader["iLevel"]);
                        // sLoginName here holds the formatted authorisation date, not a login
                        // name. Every branch below reuses it as the date text.
                        sLoginName = objConv.SetDateFormat(Approval::StandardDataFormat.OBJECT_DETAILS, Convert.ToInt32(objDataReader["iAuthDate"]));
                        // Level -1 marks the creation row built by the second half of each UNION
                        // ALL. That half also returns status -1 and time 0, so no creation time is
                        // shown.
                        if (objHistoryDetail.Level == -1)
                        {
                            // The creation entry sets only User and Date. Its Status and Remarks
                            // stay at the defaults of ApprovalHistoryDetail.
                            objHistoryDetail.User = string.Format("Created name : {0}", Convert.ToString(objDataReader["sUserName"]));
                            // Both prefixes are fixed English text built here, so the wording of
                            // these lines is decided in this method, not by the caller. The name
                            // comes from the inner join in the creation half.
                            objHistoryDetail.Date = string.Format("Created date : {0}", sLoginName);
                            // The creation entry is inserted at index 0 whatever its place in the
                            // sorted result. It always shows first, even if an approval row
                            // carries an earlier date.
                            HistoryDetailList.Insert(0, objHistoryDetail);
                        }
                        else
                        {
                            // This check runs before the status is cast to the approval enum, so
                            // modification rows never get a Status value set.
                            if (Convert.ToInt32(objDataReader["iStatus"]) == (int)ApprovalStatus.PENDING_MODIFY)
                            {
                                // A modification row is relabelled to level -1 so it displays like
                                // the creation entry. It is still appended in sorted order, not
                                // moved to the front.
                                objHistoryDetail.Level = -1;
                                // For example, a PENDING_MODIFY row at stored level 2 is shown as
                                // level -1 with User "Modified by : " followed by the name. Its
                                // stored level number is not kept in the entry.
                                objHistoryDetail.User = string.Format("Modified by : {0}", Convert.ToString(objDataReader["sUserName"]));
                                // iAuthTime is an integer time that is converted with
                                // Time.IntToTime before it is shown as a short time string.
                                objHistoryDetail.Date = string.Format("Modifed date : {0} {1}", sLoginName, FocusCommon.Time.IntToTime(Convert.ToInt32(objDataReader["iAuthTime"])).ToShortTimeString());
                            }
                            else
                            {
                                // Stored levels start at 0 and are shown starting at 1. A stored
                                // iLevel of 0 prints as "Level 1 : name".
                                objHistoryDetail.User = string.Format("Level {0} : {1}", objHistoryDetail.Level + 1, Convert.ToString(objDataReader["sUserName"]));
                                // The SQL filters use ApprovalStatus, while this cast uses
                                // AprrovalStatus from the Approval alias. An integer with no
                                // matching member keeps its plain value, and since it is neither
                                // DENIED nor PENDING it falls into the approval-date branch below.
                                objHistoryDetail.Status = (Approval::AprrovalStatus)Convert.ToInt32(objDataReader["iStatus"]);
                                // A remark line is added only when sReason is non-empty. A
                                // database NULL converts to an empty string, so it gets no remark
                                // line either.
                                if (!string.IsNullOrEmpty(Convert.ToString(objDataReader["sRemarks"])))
                                {
                                    // For example, an sReason of "wrong batch" becomes Remarks
                                    // "Remarks : wrong batch". A remark is kept for approved,
                                    // rejected and pending levels alike, because this step runs
                                    // before the status check.
                                    objHistoryDetail.Remarks = string.Format("Remarks : {0}", Convert.ToString(objDataReader["sRemarks"]));
                                }
                                // Only acted-on levels get a date line. A denied level shows a
                                // rejected date, any other non-pending status shows an approval
                                // date, and a pending level gets no date at all.
                                if (objHistoryDetail.Status == Approval::AprrovalStatus.DENIED)
                                {
                                    // Rejected and approval lines both use the formatted day plus
                                    // the short time from iAuthTime. For an acted-on level these
                                    // come from the stored authorisation, not from the "now"
                                    // values, which only status 0 rows receive.
                                    objHistoryDetail.Date = string.Format("Rejected date : {0} {1}", sLoginName, FocusCommon.Time.IntToTime(Convert.ToInt32(objDataReader["iAuthTime"])).ToShortTimeString());
                                }
                                else if (objHistoryDetail.Status != Approval::AprrovalStatus.PENDING)
                                {
                                    // ToShortTimeString follows the current thread culture. The
                                    // time part of these lines can therefore differ between
                                    // machines even when the date format from m_objCalType is the
                                    // same.
                                    objHistoryDetail.Date = string.Format("Approval date : {0} {1}", sLoginName, FocusCommon.Time.IntToTime(Convert.ToInt32(objDataReader["iAuthTime"])).ToShortTimeString());
                                }
                            }
                            // Modification entries and level entries both go to the end of the
                            // list, so their relative order is the ORDER BY order of the query.
                            HistoryDetailList.Add(objHistoryDetail);
                        }

                    }
                    objDataReader.Close();
                }
                catch (Exception excep)
                {
                    // Entries read before the exception stay in the list. The caller can receive
                    // part of the history followed by the level -2 error entry, whose Remarks
                    // holds the exception message.
                    objHistoryDetail = new Approval::ApprovalHistoryDetail();
                    // Level -2 differs from the -1 used for creation and modification entries and
                    // from the stored levels, so a caller can pick out the error entry by its
                    // level alone.
                    objHistoryDetail.Level = -2;
                    // Only the message is kept; the exception type and stack trace are dropped.
                    // User, Date and Status of this entry stay at their defaults.
                    objHistoryDetail.Remarks = excep.Message;
                    // Add rather than Insert puts the error entry after any partial history, so it
                    // is the last element of the returned array.
                    HistoryDetailList.Add(objHistoryDetail);
                }
                finally
                {
                    // This closes the reader when an exception skipped the Close inside the try.
                    // On the normal path the reader is already closed and is left alone.
                    if (objDataReader != null && !objDataReader.IsClosed)
                    {
                        objDataReader.Close();
                    }
                    // Clearing these locals releases no resources by itself. The Close calls above
                    // are what release the reader.
                    objDataReader = null;
                    dbReader = null;
                    objHistoryDetail = null;
                }
            // An unmatched document with no auth rows and no creator returns an empty array, not
            // null.
            return HistoryDetailList.ToArray();
        }
    }
}
