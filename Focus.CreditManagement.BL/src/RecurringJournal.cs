/*
 * Stores recurring journal templates and definitions, and turns each schedule line into dated due
 * postings that are later listed, confirmed and marked as posted. Every write goes through
 * InTransaction, so a save that touches several tables commits or rolls back as a whole, and
 * failures come back through the ref error number and message. The static schedule rules compute
 * the posting dates, split a line's amount across them and price each template line.
 * SaveRJIntermedeateTableDetails combines these rules with a loaded template and WriteLines to
 * fill tCore_PostRecurringJournal and its details. Saving a definition writes no postings; they
 * appear only once SaveRJIntermedeateTableDetails runs for the line, and
 * UpdatePostRecurringJournal later marks them posted, lowest id first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.CreditManagement.DataStructs;
using Focus.DatabaseFactory;
using Microsoft.Practices.EnterpriseLibrary.Data;
using static Focus.DatabaseFactory.ParameterizedSql;

namespace Focus.CreditManagement.BL
{
    /// <summary>
    /// Recurring journals: templates (mCore_RJTemplate, its lines and tags), definitions
    /// (mCore_RecurringJournal and its schedule lines) and the due postings each line gives
    /// (tCore_PostRecurringJournal, one per posting date, with its lines).
    /// </summary>
    public class RecurringJournal : IRecurringJournal
    {
        /// <summary>Frequency types of a schedule line: every N days, weeks, months or years.</summary>
        public const int FREQ_DAILY = 1, FREQ_WEEKLY = 2, FREQ_MONTHLY = 3, FREQ_YEARLY = 4;

        /// <summary>PostingValue / ValueId 1: the template's values are percentages of the amount.</summary>
        public const int VALUE_AS_PERCENT = 1;

        public CalendarType m_objCalType;

        #region helpers

        /// <summary>
        /// Runs the work in one database transaction; a failure rolls it back and is reported as
        /// error -1 with its message.
        /// </summary>
        private static T InTransaction<T>(int iCompanyId, ref int iErrorNo, ref string strErrorMsg, T objFailed, Func<Database, DbTransaction, T> funcWork)
        {
            // The company id picks the database, and the using block disposes the connection
            // whether the work succeeds or fails.
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            using (DbConnection objCon = objDb.CreateConnection())
            {
                objCon.Open();
                // The work gets the same Database and this transaction, and every statement in it
                // is handed objTran so that all of them commit or roll back together.
                DbTransaction objTran = objCon.BeginTransaction();
                try
                {
                    T objResult = funcWork(objDb, objTran);
                    // Commit comes only after the whole work has returned, so a throw in any
                    // statement leaves none of its writes in place.
                    objTran.Commit();
                    return objResult;
                }
                catch (Exception ex)
                {
                    // Any exception stops here: the caller sees only objFailed, error -1 and the
                    // message, so callers test the return value or iErrorNo rather than catching.
                    objTran.Rollback();
                    iErrorNo = -1;
                    strErrorMsg = ex.Message;
                    return objFailed;
                }
            }
        }

        #endregion

        #region Schedule rules

        /// <summary>
        /// The posting dates of a schedule line: from the starting date every iEvery days, weeks,
        /// months or years up to the ending date (both packed Date ints). A monthly or yearly step
        /// keeps the starting day, falling back to the month's last day where the month is shorter.
        /// </summary>
        public static List<int> GetPostingDates(int iStartingDate, int iEndingDate, int iFreqTypeId, int iEvery)
        {
            List<int> lstDates = new List<int>();
            // A non-positive start, or an end before the start, gives no dates; an end equal to
            // the start gives just the starting date.
            if (iStartingDate <= 0 || iEndingDate < iStartingDate)
            {
                return lstDates;
            }
            Date objDate = new Date();
            DateTime dtStart = objDate.IntToDate(iStartingDate);
            DateTime dtEnd = objDate.IntToDate(iEndingDate);
            // An iEvery of zero or less is treated as 1, so each pass moves forward; for example,
            // weekly with iEvery 2 steps 14 days at a time.
            int iStep = Math.Max(iEvery, 1);
            // Each date is computed from the start with i steps, not from the previous date, so a
            // month-end clipped in a short month does not carry forward: monthly from the 31st of
            // January gives the 28th or 29th of February, then the 31st of March, then the 30th of
            // April.
            for (int i = 0; ; i++)
            {
                DateTime dtNext;
                switch (iFreqTypeId)
                {
                    case FREQ_DAILY: dtNext = dtStart.AddDays(i * iStep); break;
                    case FREQ_WEEKLY: dtNext = dtStart.AddDays(7 * i * iStep); break;
                    case FREQ_YEARLY: dtNext = dtStart.AddYears(i * iStep); break;
                    // Any frequency type other than daily, weekly or yearly is stepped as monthly.
                    default: dtNext = dtStart.AddMonths(i * iStep); break;
                }
                // The ending date is inclusive; the first date past it ends the loop.
                if (dtNext > dtEnd)
                {
                    break;
                }
                lstDates.Add(Date.DateToInt(dtNext));
            }
            return lstDates;
        }

        /// <summary>
        /// The amount of each posting when the line's amount is spread over its posting dates:
        /// equal parts rounded to the places, the last part taking what rounding left over, so the
        /// parts add up to the amount.
        /// </summary>
        public static decimal[] SpreadAmount(decimal dAmount, int iPostings, int iPlaces)
        {
            // Zero or negative postings give an empty array, so a caller looping over the dates
            // has nothing to write.
            if (iPostings <= 0)
            {
                return new decimal[0];
            }
            decimal[] arrParts = new decimal[iPostings];
            // Each equal part is rounded half away from zero at iPlaces places; for example, 100
            // over 3 postings at 2 places gives 33.33.
            decimal dPart = Math.Round(dAmount / iPostings, iPlaces, MidpointRounding.AwayFromZero);
            for (int i = 0; i < iPostings - 1; i++)
            {
                arrParts[i] = dPart;
            }
            // The last part takes the rounding remainder: 100 - 33.33 * 2 = 33.34, so 100 over 3
            // becomes 33.33, 33.33, 33.34 and the parts add up exactly. With a single posting,
            // that one part is the whole amount.
            arrParts[iPostings - 1] = dAmount - dPart * (iPostings - 1);
            return arrParts;
        }

        /// <summary>
        /// A template line's amount: with values as percentages, that percentage of the posted
        /// amount (rounded to 2 places), else the line's own value.
        /// </summary>
        public static decimal LineAmount(decimal dAmount, decimal dValue, bool bValueAsPercent)
        {
            // Example: an amount of 1250 with a value of 12.5 as percent gives 156.25; the same
            // value without percent stays 12.5, whatever the amount.
            return bValueAsPercent ? Math.Round(dAmount * dValue / 100m, 2, MidpointRounding.AwayFromZero) : dValue;
        }

        #endregion

        #region Definitions

        /// <summary>
        /// Upserts a definition and its schedule lines in one transaction. Ids above zero are
        /// updated; the others are inserted, and their new identities are written back onto the
        /// same objects. Lines missing from RJDetails stay in the table, and no postings are
        /// written. The same object is returned on success and on failure.
        /// </summary>
        public RecurringJournalHeader SaveRecurringJournalDetails(int iCompanyId, RecurringJournalHeader objRecurringJournal, ref int iErrorNo, ref string strErrorMsg)
        {
            return InTransaction(iCompanyId, ref iErrorNo, ref strErrorMsg, objRecurringJournal, (objDb, objTran) =>
            {
                if (objRecurringJournal.RJId > 0)
                {
                    Execute(objDb, objTran, "update mCore_RecurringJournal set sRJCode = @p1 where iRJId = @p0", objRecurringJournal.RJId, objRecurringJournal.RJCode);
                }
                else
                {
                    // Scope_Identity returns the id made by this insert in the same batch, and the
                    // new lines then use it as their iRJId.
                    objRecurringJournal.RJId = ToInt(Scalar(objDb, objTran, "insert into mCore_RecurringJournal (sRJCode) values (@p0); select Scope_Identity()", objRecurringJournal.RJCode));
                }
                // A null RJDetails is treated as no lines, so only the header is saved.
                foreach (RecurringJournalDetails objLine in objRecurringJournal.RJDetails ?? new RecurringJournalDetails[0])
                {
                    if (objLine.RJDetailsId > 0)
                    {
                        Execute(objDb, objTran, "update mCore_RecurringJournalDetails set iStartingDate = @p1, iEndingDate = @p2, iPostingValue = @p3, iRecFreqTypeId = @p4, iRecFreqTypeValue = @p5, iReverse = @p6, iVoucherType = @p7, iTemplateId = @p8, mAmount = @p9, bConfirmBeforePosting = @p10 where iRJDetailsId = @p0",
                            objLine.RJDetailsId, objLine.StartingDate, objLine.EndingDate, objLine.PostingValue, objLine.RecurringFreqTypeId, objLine.RecurringFreqTypeValue, objLine.ReverseId, objLine.VoucherType, objLine.TemplateId, objLine.Amount, objLine.ConfirmBeforePosting);
                    }
                    else
                    {
                        objLine.RJDetailsId = ToInt(Scalar(objDb, objTran, "insert into mCore_RecurringJournalDetails (iRJId, iStartingDate, iEndingDate, iPostingValue, iRecFreqTypeId, iRecFreqTypeValue, iReverse, iVoucherType, iTemplateId, mAmount, bConfirmBeforePosting) values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10); select Scope_Identity()",
                            objRecurringJournal.RJId, objLine.StartingDate, objLine.EndingDate, objLine.PostingValue, objLine.RecurringFreqTypeId, objLine.RecurringFreqTypeValue, objLine.ReverseId, objLine.VoucherType, objLine.TemplateId, objLine.Amount, objLine.ConfirmBeforePosting));
                    }
                }
                return objRecurringJournal;
            });
        }

        /// <summary>
        /// Reads a definition and its schedule lines outside any transaction. It returns null when
        /// the header row is missing, and the lines come back in id order.
        /// </summary>
        public RecurringJournalHeader LoadRecurringJournalDetails(int iCompanyId, int iRecurringJournalId)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            DataTable dtHeader = Table(objDb, null, "select iRJId, sRJCode from mCore_RecurringJournal where iRJId = @p0", iRecurringJournalId);
            if (dtHeader.Rows.Count == 0)
            {
                return null;
            }
            DataTable dt = Table(objDb, null, "select * from mCore_RecurringJournalDetails where iRJId = @p0 order by iRJDetailsId", iRecurringJournalId);
            return new RecurringJournalHeader
            {
                RJId = iRecurringJournalId,
                RJCode = Convert.ToString(dtHeader.Rows[0]["sRJCode"]),
                RJDetails = dt.Rows.Cast<DataRow>().Select(dr => new RecurringJournalDetails
                {
                    RJDetailsId = ToInt(dr["iRJDetailsId"]),
                    StartingDate = ToInt(dr["iStartingDate"]),
                    EndingDate = ToInt(dr["iEndingDate"]),
                    PostingValue = ToInt(dr["iPostingValue"]),
                    RecurringFreqTypeId = ToInt(dr["iRecFreqTypeId"]),
                    RecurringFreqTypeValue = ToInt(dr["iRecFreqTypeValue"]),
                    ReverseId = ToInt(dr["iReverse"]),
                    VoucherType = ToInt(dr["iVoucherType"]),
                    TemplateId = ToInt(dr["iTemplateId"]),
                    Amount = ToDec(dr["mAmount"]),
                    ConfirmBeforePosting = Convert.ToBoolean(dr["bConfirmBeforePosting"])
                }).ToArray()
            };
        }

        /// <summary>
        /// Deletes the listed schedule lines (comma separated ids) or, with none listed, the whole
        /// definition; postings not yet made go with them. Returns the rows deleted.
        /// </summary>
        public int DeleteRecurringJournalDetails(int iCompanyId, int iRecurringJournalId, string RJDetailsId, ref int iErrorNo, ref string strErrorMsg)
        {
            // The ids are parsed before the transaction opens, so a non-numeric entry throws out
            // of Convert.ToInt32 to the caller instead of returning error -1. A null or empty
            // string selects the whole definition.
            int[] arrIds = (RJDetailsId ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => Convert.ToInt32(s.Trim())).ToArray();
            return InTransaction(iCompanyId, ref iErrorNo, ref strErrorMsg, 0, (objDb, objTran) =>
            {
                // One condition serves all three deletes: either the listed line ids, or every
                // line of iRecurringJournalId through @p0, which is passed to each statement
                // either way.
                string strLines = arrIds.Length > 0 ? "iRJDetailsId in (" + string.Join(",", arrIds) + ")" : "iRJId = @p0";
                // Children are deleted first: posting lines, then unposted postings, then schedule
                // lines. Postings already made (bPosted 1) are kept and still point at their line
                // id.
                Execute(objDb, objTran, "delete from tCore_PostRecurringJournalDetails where iPRJHeaderId in (select iPRJHeaderId from tCore_PostRecurringJournal where bPosted = 0 and iRJDetailsId in (select iRJDetailsId from mCore_RecurringJournalDetails where " + strLines + "))", iRecurringJournalId);
                Execute(objDb, objTran, "delete from tCore_PostRecurringJournal where bPosted = 0 and iRJDetailsId in (select iRJDetailsId from mCore_RecurringJournalDetails where " + strLines + ")", iRecurringJournalId);
                int iRows = Execute(objDb, objTran, "delete from mCore_RecurringJournalDetails where " + strLines, iRecurringJournalId);
                // The header row is removed only when no ids were listed, and its count is added
                // to the rows returned.
                if (arrIds.Length == 0)
                {
                    iRows += Execute(objDb, objTran, "delete from mCore_RecurringJournal where iRJId = @p0", iRecurringJournalId);
                }
                return iRows;
            });
        }

        #endregion

        #region Templates

        /// <summary>
        /// Saves a template in one transaction and returns its id, or -1 on failure. On update, the
        /// header is rewritten and all its lines and tags are deleted and inserted afresh from the
        /// object, so the object must carry the complete set.
        /// </summary>
        public int SaveCreateTemplateDetails(int iCompanyId, CreateTemplate objCreateTemplate, ref int iErrorNo, ref string strErrorMsg)
        {
            return InTransaction(iCompanyId, ref iErrorNo, ref strErrorMsg, -1, (objDb, objTran) =>
            {
                if (objCreateTemplate.TemplateId > 0)
                {
                    Execute(objDb, objTran, "update mCore_RJTemplate set sTemplateNo = @p1, iVoucherType = @p2, iValueId = @p3, iAccountId = @p4, iContraAccountId = @p5 where iTemplateId = @p0",
                        objCreateTemplate.TemplateId, objCreateTemplate.TemplateNo, objCreateTemplate.VoucherTypeId, objCreateTemplate.ValueId, objCreateTemplate.AccountId, objCreateTemplate.ContraAccountId);
                    Execute(objDb, objTran, "delete from mCore_RJTemplateDetails where iTemplateId = @p0; delete from mCore_RJTemplateTags where iTemplateId = @p0", objCreateTemplate.TemplateId);
                }
                else
                {
                    // A new template gets its identity back on the object before its lines and
                    // tags are inserted under that id.
                    objCreateTemplate.TemplateId = ToInt(Scalar(objDb, objTran, "insert into mCore_RJTemplate (sTemplateNo, iVoucherType, iValueId, iAccountId, iContraAccountId) values (@p0, @p1, @p2, @p3, @p4); select Scope_Identity()",
                        objCreateTemplate.TemplateNo, objCreateTemplate.VoucherTypeId, objCreateTemplate.ValueId, objCreateTemplate.AccountId, objCreateTemplate.ContraAccountId));
                }
                foreach (CreateTemplateDetails objLine in objCreateTemplate.CreateTemplateDetails ?? new CreateTemplateDetails[0])
                {
                    Execute(objDb, objTran, "insert into mCore_RJTemplateDetails (iTemplateId, iAccountId, iAccountTagId, fValue, iPostingType, mCredit) values (@p0, @p1, @p2, @p3, @p4, @p5)",
                        objCreateTemplate.TemplateId, objLine.AccountId, objLine.AccountTagId, objLine.Value, objLine.PostingType, objLine.Credit);
                }
                foreach (CTTags objTag in objCreateTemplate.CTTags ?? new List<CTTags>())
                {
                    // Header tags are stored with iRow -1, which is how LoadCreateTemplateDetails
                    // tells them apart from body tags.
                    Execute(objDb, objTran, "insert into mCore_RJTemplateTags (iTemplateId, iRow, iFieldId, iTagType, iFieldValue) values (@p0, -1, @p1, @p2, @p3)", objCreateTemplate.TemplateId, objTag.FieldId, (int)objTag.TagType, objTag.FieldValue);
                }
                List<CTTags[]> lstBody = objCreateTemplate.CTBodyTags ?? new List<CTTags[]>();
                // Body tags are stored under their row's index in CTBodyTags, starting at 0; null
                // entries within a row are skipped.
                for (int iRow = 0; iRow < lstBody.Count; iRow++)
                {
                    foreach (CTTags objTag in lstBody[iRow].Where(t => t != null))
                    {
                        Execute(objDb, objTran, "insert into mCore_RJTemplateTags (iTemplateId, iRow, iFieldId, iTagType, iFieldValue) values (@p0, @p1, @p2, @p3, @p4)", objCreateTemplate.TemplateId, iRow, objTag.FieldId, (int)objTag.TagType, objTag.FieldValue);
                    }
                }
                return objCreateTemplate.TemplateId;
            });
        }

        /// <summary>
        /// Rebuilds a template from three reads with no transaction, and returns null when the
        /// header row is missing. Tags are split by iRow: negative rows become CTTags, and the
        /// others are grouped per row into CTBodyTags in ascending row order.
        /// </summary>
        public CreateTemplate LoadCreateTemplateDetails(int iCompanyId, int iCreateTemplateId)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            DataTable dt = Table(objDb, null, "select * from mCore_RJTemplate where iTemplateId = @p0", iCreateTemplateId);
            if (dt.Rows.Count == 0)
            {
                return null;
            }
            DataRow dr = dt.Rows[0];
            DataTable dtTags = Table(objDb, null, "select iRow, iFieldId, iTagType, iFieldValue from mCore_RJTemplateTags where iTemplateId = @p0 order by iRow", iCreateTemplateId);
            // One mapper serves both header and body tag rows; iTagType is narrowed to a byte.
            Func<DataRow, CTTags> toTag = t => new CTTags { FieldId = ToInt(t["iFieldId"]), TagType = (byte)ToInt(t["iTagType"]), FieldValue = ToInt(t["iFieldValue"]) };
            return new CreateTemplate
            {
                TemplateId = iCreateTemplateId,
                TemplateNo = Convert.ToString(dr["sTemplateNo"]),
                VoucherTypeId = ToInt(dr["iVoucherType"]),
                ValueId = ToInt(dr["iValueId"]),
                AccountId = ToInt(dr["iAccountId"]),
                ContraAccountId = ToInt(dr["iContraAccountId"]),
                CTTags = dtTags.Rows.Cast<DataRow>().Where(t => ToInt(t["iRow"]) < 0).Select(toTag).ToList(),
                CTBodyTags = dtTags.Rows.Cast<DataRow>().Where(t => ToInt(t["iRow"]) >= 0).GroupBy(t => ToInt(t["iRow"])).Select(g => g.Select(toTag).ToArray()).ToList(),
                CreateTemplateDetails = Table(objDb, null, "select * from mCore_RJTemplateDetails where iTemplateId = @p0", iCreateTemplateId).Rows.Cast<DataRow>().Select(l => new CreateTemplateDetails
                {
                    AccountId = ToInt(l["iAccountId"]),
                    AccountTagId = ToInt(l["iAccountTagId"]),
                    Value = ToDec(l["fValue"]),
                    PostingType = ToInt(l["iPostingType"]),
                    Credit = ToDec(l["mCredit"])
                }).ToArray()
            };
        }

        /// <summary>
        /// Deletes a template unless a recurring journal line still uses it (error -2).
        /// </summary>
        public int DeleteCreateTemplateDetails(int iCompanyId, int iCreateTemplateId, ref int iErrorNo, ref string strErrorMsg)
        {
            // The usage check runs before the delete transaction and outside it.
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            if (ToInt(Scalar(objDb, null, "select count(*) from mCore_RecurringJournalDetails where iTemplateId = @p0", iCreateTemplateId)) > 0)
            {
                iErrorNo = -2;
                strErrorMsg = "The template is used by a recurring journal";
                return 0;
            }
            // Returns the sum of the two Execute results (details and tags, then header), or 0
            // with error -1 on failure.
            return InTransaction(iCompanyId, ref iErrorNo, ref strErrorMsg, 0, (db, objTran) =>
                Execute(db, objTran, "delete from mCore_RJTemplateDetails where iTemplateId = @p0; delete from mCore_RJTemplateTags where iTemplateId = @p0", iCreateTemplateId)
                + Execute(db, objTran, "delete from mCore_RJTemplate where iTemplateId = @p0", iCreateTemplateId));
        }

        #endregion

        #region Postings

        /// <summary>
        /// Writes the due postings of a schedule line (intermediate table): one per posting date,
        /// the line's amount spread over them, each with the template's lines (percentages of the
        /// posting with ValueId 1). Postings not yet made are written anew; with bInActive they are
        /// only removed.
        /// </summary>
        public bool SaveRJIntermedeateTableDetails(int iCompanyId, int iRJDetailsId, int iLogId, int iLoginId, bool bIsCallFromSync = false, bool bInActive = false)
        {
            // The error number and message are local, so a failure shows only as a false return.
            int iErrorNo = 0;
            string strErrorMsg = "";
            Database objDbRead = DatabaseWrapper.GetDatabase(iCompanyId);
            // The schedule line is read before the transaction opens; an unknown id leaves dtLines
            // empty, and the call still returns true.
            DataTable dtLines = Table(objDbRead, null, "select * from mCore_RecurringJournalDetails where iRJDetailsId = @p0", iRJDetailsId);
            return InTransaction(iCompanyId, ref iErrorNo, ref strErrorMsg, false, (objDb, objTran) =>
            {
                foreach (DataRow dr in dtLines.Rows)
                {
                    int iLineId = ToInt(dr["iRJDetailsId"]);
                    // All unposted postings of the line, and their lines, are removed first, so a
                    // repeated call replaces them rather than duplicating them; posted ones stay.
                    Execute(objDb, objTran, "delete from tCore_PostRecurringJournalDetails where iPRJHeaderId in (select iPRJHeaderId from tCore_PostRecurringJournal where iRJDetailsId = @p0 and bPosted = 0); delete from tCore_PostRecurringJournal where iRJDetailsId = @p0 and bPosted = 0", iLineId);
                    if (bInActive)
                    {
                        continue;
                    }
                    // The latest posted date, or 0 when nothing is posted, marks where new
                    // postings may begin.
                    int iPostedUpTo = ToInt(Scalar(objDb, objTran, "select isnull(max(iPostingDate), 0) from tCore_PostRecurringJournal where iRJDetailsId = @p0 and bPosted = 1", iLineId));
                    List<int> lstDates = GetPostingDates(ToInt(dr["iStartingDate"]), ToInt(dr["iEndingDate"]), ToInt(dr["iRecFreqTypeId"]), ToInt(dr["iRecFreqTypeValue"]));
                    // The amount is spread over all dates, posted ones included, so arrAmounts[i]
                    // belongs to lstDates[i]. With 4 dates of which 2 are posted, only parts 3 and
                    // 4 are written again.
                    decimal[] arrAmounts = SpreadAmount(ToDec(dr["mAmount"]), lstDates.Count, 2);
                    // The template is loaded through its own read, not within objTran; a missing
                    // template gives postings without lines.
                    CreateTemplate objTemplate = LoadCreateTemplateDetails(iCompanyId, ToInt(dr["iTemplateId"]));
                    for (int i = 0; i < lstDates.Count; i++)
                    {
                        // Dates on or before the last posted date are skipped, so a date already
                        // posted is not written again.
                        if (lstDates[i] <= iPostedUpTo)
                        {
                            continue;
                        }
                        int iPRJHeaderId = ToInt(Scalar(objDb, objTran, "insert into tCore_PostRecurringJournal (iRJDetailsId, iPostingDate, mAmount, bPosted, iLoginId) values (@p0, @p1, @p2, 0, @p3); select Scope_Identity()", iLineId, lstDates[i], arrAmounts[i], iLoginId));
                        WriteLines(objDb, objTran, iPRJHeaderId, objTemplate, arrAmounts[i]);
                    }
                }
                return true;
            });
        }

        /// <summary>
        /// Writes one detail row per template line for a posting. Each row takes the template's
        /// contra account and an amount from LineAmount: a percentage of dAmount when ValueId is 1,
        /// otherwise the line's fixed value. A null template writes nothing.
        /// </summary>
        private static void WriteLines(Database objDb, DbTransaction objTran, int iPRJHeaderId, CreateTemplate objTemplate, decimal dAmount)
        {
            if (objTemplate == null)
            {
                return;
            }
            foreach (CreateTemplateDetails objLine in objTemplate.CreateTemplateDetails)
            {
                Execute(objDb, objTran, "insert into tCore_PostRecurringJournalDetails (iPRJHeaderId, iAccountId, iContraAccountId, iAccountTagId, mAmount) values (@p0, @p1, @p2, @p3, @p4)",
                    iPRJHeaderId, objLine.AccountId, objTemplate.ContraAccountId, objLine.AccountTagId, LineAmount(dAmount, objLine.Value, objTemplate.ValueId == VALUE_AS_PERCENT));
            }
        }

        /// <summary>
        /// The due postings: to confirm (bIsConfirm: lines that wait for confirmation) or to post,
        /// not yet posted (bPostingDataType 0) or posted (1), in the filter's dates and voucher
        /// type, 50 a page when paged (iTotalPages gets the page count).
        /// </summary>
        public List<PostRecurringJournal> LoadPostRecurringJournal(int iCompanyId, bool bIsConfirm, Byte bPostingDataType, uint iPageNo, bool bApplyPaging, ref int iTotalPages, int iAlertId, int iUSerId, PostRJFilter objPostRJFilter)
        {
            // The page size is fixed here. iTotalPages rounds up, so 101 matching rows give 3
            // pages, and it is set even when paging is off.
            const int PAGE_SIZE = 50;
            PostRJFilter objFilter = objPostRJFilter ?? new PostRJFilter();
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            // This FROM and WHERE text is shared by both queries. A filter value of 0 turns off
            // its date or voucher type bound; bPostingDataType 1 selects posted rows, and any
            // other value selects unposted ones.
            string strWhere = " from tCore_PostRecurringJournal P join mCore_RecurringJournalDetails D on D.iRJDetailsId = P.iRJDetailsId join mCore_RecurringJournal R on R.iRJId = D.iRJId where D.bConfirmBeforePosting = @p0 and P.bPosted = @p1 and (@p2 = 0 or P.iPostingDate >= @p2) and (@p3 = 0 or P.iPostingDate <= @p3) and (@p4 = 0 or D.iVoucherType = @p4)";
            // Arguments bind in order as @p0 to @p6. Page 0 is treated as page 1, and @p5 is the
            // zero-based page index, so page 3 skips 2 * 50 = 100 rows.
            object[] arrArgs = { bIsConfirm, bPostingDataType == 1, objFilter.FromDate, objFilter.ToDate, objFilter.VoucherType, (int)Math.Max(iPageNo, 1u) - 1, PAGE_SIZE };
            // The count passes only the first five arguments, the ones its text refers to.
            int iRows = ToInt(Scalar(objDb, null, "select count(*)" + strWhere, arrArgs.Take(5).ToArray()));
            iTotalPages = (iRows + PAGE_SIZE - 1) / PAGE_SIZE;
            string strPage = bApplyPaging ? " offset @p5 * @p6 rows fetch next @p6 rows only" : "";
            // Rows are ordered by posting date, then id, which gives OFFSET/FETCH a fixed order
            // for its pages; without paging, all matching rows are returned.
            DataTable dt = Table(objDb, null, "select P.iPRJHeaderId, P.iRJDetailsId, R.sRJCode, P.iPostingDate, D.iVoucherType, D.iTemplateId, P.mAmount, D.bConfirmBeforePosting, P.bPosted, isnull(P.sVoucherNo, '') sVoucherNo" + strWhere + " order by P.iPostingDate, P.iPRJHeaderId" + strPage, bApplyPaging ? arrArgs : arrArgs.Take(5).ToArray());
            return dt.Rows.Cast<DataRow>().Select(dr => new PostRecurringJournal
            {
                PRJHeaderId = ToInt(dr["iPRJHeaderId"]),
                RJDetailsId = ToInt(dr["iRJDetailsId"]),
                RJCode = Convert.ToString(dr["sRJCode"]),
                PostingDate = ToInt(dr["iPostingDate"]),
                VoucherType = ToInt(dr["iVoucherType"]),
                TemplateId = ToInt(dr["iTemplateId"]),
                Amount = ToDec(dr["mAmount"]),
                ConfirmBeforePosting = Convert.ToBoolean(dr["bConfirmBeforePosting"]),
                Posted = Convert.ToBoolean(dr["bPosted"]),
                VoucherNo = Convert.ToString(dr["sVoucherNo"])
            }).ToList();
        }

        /// <summary>
        /// Returns the lines of the listed postings (comma-separated ids), each with its posting's
        /// line id and date, ordered by posting id. A null or empty list gives an empty result
        /// without a query, and a non-numeric id throws from Convert.ToInt32.
        /// </summary>
        public List<PostRecurringJournalDetails> LoadPostRecurringJournalDetails(int iCompanyId, bool bIsConfirm, string strHeaderId)
        {
            int[] arrIds = (strHeaderId ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => Convert.ToInt32(s.Trim())).ToArray();
            if (arrIds.Length == 0)
            {
                return new List<PostRecurringJournalDetails>();
            }
            DataTable dt = Table(DatabaseWrapper.GetDatabase(iCompanyId), null, "select L.*, P.iRJDetailsId, P.iPostingDate from tCore_PostRecurringJournalDetails L join tCore_PostRecurringJournal P on P.iPRJHeaderId = L.iPRJHeaderId where L.iPRJHeaderId in (" + string.Join(",", arrIds) + ") order by L.iPRJHeaderId");
            return dt.Rows.Cast<DataRow>().Select(dr => new PostRecurringJournalDetails
            {
                PRJHeaderId = ToInt(dr["iPRJHeaderId"]),
                RJDetailsId = ToInt(dr["iRJDetailsId"]),
                AccountId = ToInt(dr["iAccountId"]),
                ContraAccountId = ToInt(dr["iContraAccountId"]),
                AccountTagId = ToInt(dr["iAccountTagId"]),
                Amount = ToDec(dr["mAmount"]),
                PostingDate = ToInt(dr["iPostingDate"])
            }).ToList();
        }

        /// <summary>
        /// Marks the postings of the listed lines made by the voucher (its number and header id).
        /// </summary>
        public bool UpdatePostRecurringJournal(int iCompanyId, string sVoucherNo, int iHeaderId, List<RJDetailsIdWithTransId> lstRJDetailsIdWithTransId, ref int iErrorNo, ref string strErrorMsg)
        {
            // Each entry marks the lowest-id unposted posting of its schedule line as posted, with
            // the voucher number, header id and the entry's own transaction id. Two entries for
            // one line mark its next two postings, and a line with nothing unposted updates no
            // row.
            return InTransaction(iCompanyId, ref iErrorNo, ref strErrorMsg, false, (objDb, objTran) =>
            {
                foreach (RJDetailsIdWithTransId objLine in lstRJDetailsIdWithTransId)
                {
                    Execute(objDb, objTran, "update tCore_PostRecurringJournal set bPosted = 1, sVoucherNo = @p1, iHeaderId = @p2, iTransactionId = @p3 where iPRJHeaderId = (select min(iPRJHeaderId) from tCore_PostRecurringJournal where iRJDetailsId = @p0 and bPosted = 0)",
                        objLine.RJDetailsId, sVoucherNo, iHeaderId, objLine.TransactionId);
                }
                return true;
            });
        }

        /// <summary>
        /// Sets a due posting to the amount and its lines to the template's percentages of it.
        /// </summary>
        public List<PostRecurringJournalDetails> UpdateAmtsOfPRJrnlForValAsPercent(int iCompanyId, int iPRJHeaderId, int iTemplateId, decimal Amount, ref int iErrorNo, ref string strErrorMsg)
        {
            // The template is read before the transaction opens; if it is missing, the posting
            // keeps the new amount but loses all its lines.
            CreateTemplate objTemplate = LoadCreateTemplateDetails(iCompanyId, iTemplateId);
            bool bDone = InTransaction(iCompanyId, ref iErrorNo, ref strErrorMsg, false, (objDb, objTran) =>
            {
                // The amount is set and the old lines are removed in one batch, then WriteLines
                // writes new ones in the same transaction. The new lines follow the template's
                // ValueId: only with ValueId 1 are they percentages of Amount; otherwise they are
                // the template's fixed values.
                Execute(objDb, objTran, "update tCore_PostRecurringJournal set mAmount = @p1 where iPRJHeaderId = @p0; delete from tCore_PostRecurringJournalDetails where iPRJHeaderId = @p0", iPRJHeaderId, Amount);
                WriteLines(objDb, objTran, iPRJHeaderId, objTemplate, Amount);
                return true;
            });
            // On success, the newly written lines are read back through
            // LoadPostRecurringJournalDetails; on failure, an empty list is returned with the
            // error set.
            return bDone ? LoadPostRecurringJournalDetails(iCompanyId, false, iPRJHeaderId.ToString()) : new List<PostRecurringJournalDetails>();
        }

        #endregion
    }
}
