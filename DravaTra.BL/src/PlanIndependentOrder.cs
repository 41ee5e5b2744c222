using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DravaTra.DataStructs;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Microsoft.Practices.EnterpriseLibrary.Data;
using static Focus.DatabaseFactory.ParameterizedSql;

namespace DravaTra.BL
{
    /// <summary>
    /// Planned independent orders (PIO) of MRP: a document (tMrp_PIO: iPIOId, sDocNo, iDate,
    /// iDueDate, iAuthStatus) of products wanted by a due date in a warehouse (tMrp_PIODetails:
    /// iId, iPIOId, iProductId, fQuantity, fQuantityInBase, iUnit, iInvTag, iFaTag, iDueDate,
    /// iProdOrderId the production order planned for the row, bStatus, bRePlanRequired) with
    /// tags per row (tMrp_PIOTags), as the transaction service's PIO screen saves, pages and
    /// searches them. The MRP suffix of the company names the tables.
    /// </summary>
    public class PlanIndependentOrder
    {
        /// <summary>Rows a page of the PIO list holds.</summary>
        public const int PAGE_SIZE = 50;

        private static List<MRPPIO> Read(Database db, string strWhere, string s, params object[] arrValues)
        {
            List<MRPPIO> lstPIO = new List<MRPPIO>();
            foreach (DataRow dr in Table(db, null, "select iPIOId, sDocNo, iDate, isnull(iDueDate, 0) iDueDate, isnull(iAuthStatus, 0) iAuthStatus, isnull(iUserId, 0) iUserId from tMrp_PIO" + s + " " + strWhere, arrValues).Rows)
            {
                int iPIOId = ToInt(dr["iPIOId"]);
                MRPPIO objPIO = new MRPPIO
                {
                    header = new MRPPIOHeader { iPIOId = iPIOId, sDocNo = Convert.ToString(dr["sDocNo"]), iDate = ToInt(dr["iDate"]), iDocumentDuedate = ToInt(dr["iDueDate"]), iAuthStatus = ToInt(dr["iAuthStatus"]), arrTagsValues = new List<PIOTags>() },
                    iUserId = ToInt(dr["iUserId"]),
                    lstBody = new List<MRPPIOBody>()
                };
                foreach (DataRow b in Table(db, null, "select D.iId, D.iProductId, D.fQuantity, D.fQuantityInBase, D.iUnit, D.iInvTag, isnull(D.iFaTag, 0) iFaTag, D.iDueDate, isnull(D.iProdOrderId, 0) iProdOrderId, isnull(D.bStatus, 0) bStatus, isnull(D.bRePlanRequired, 0) bRePlanRequired, isnull(P.sCode, '') sCode, isnull(P.sName, '') sName" +
                    " from tMrp_PIODetails" + s + " D left join mCore_Product P on P.iMasterId = D.iProductId where D.iPIOId = @p0 order by D.iId", iPIOId).Rows)
                {
                    int iDetailId = ToInt(b["iId"]);
                    objPIO.lstBody.Add(new MRPPIOBody
                    {
                        iDetailId = iDetailId, iPIOId = iPIOId, iProductId = ToInt(b["iProductId"]), dQuantity = ToDec(b["fQuantity"]), dQuantityInBase = ToDec(b["fQuantityInBase"]), iUnit = ToInt(b["iUnit"]), iInvTag = ToInt(b["iInvTag"]),
                        iFaTag = ToInt(b["iFaTag"]), iDueDate = ToInt(b["iDueDate"]), iProdOrderId = Convert.ToInt64(b["iProdOrderId"]), bStatus = ToInt(b["bStatus"]), bRePlanRequired = Convert.ToBoolean(b["bRePlanRequired"]),
                        IsPlanned = Convert.ToInt64(b["iProdOrderId"]) > 0, ItemCode = Convert.ToString(b["sCode"]), ItemName = Convert.ToString(b["sName"]),
                        arrPIOTags = Table(db, null, "select iTagId, iTagValue from tMrp_PIOTags" + s + " where iPIODetailId = @p0", iDetailId).Rows.Cast<DataRow>().Select(t => new PIOTags { iDetailId = iDetailId, iTagId = ToInt(t[0]), iTagValue = ToInt(t[1]) }).ToList()
                    });
                }
                lstPIO.Add(objPIO);
            }
            return lstPIO;
        }

        /// <summary>
        /// A page of PIO documents (or the one asked: by id or number, and with eOrder the one
        /// before or after it); only those whose rows wait for re-planning with bReplanReq.
        /// iTotalRecords the count of documents, strErrorMsg the error.
        /// </summary>
        public List<MRPPIO> GetPIODetails(int iPIOID, string strDocNo, ref string strErrorMsg, RecordOrderPIO eOrder, int PageId, bool bReplanReq, ref int iTotalRecords, int iCompanyId)
        {
            try
            {
                Database db = DatabaseWrapper.GetDatabase(iCompanyId);
                string s = FConvert.GetSuffix(iCompanyId);
                string strReplan = bReplanReq ? " and exists (select 1 from tMrp_PIODetails" + s + " D where D.iPIOId = tMrp_PIO" + s + ".iPIOId and D.bRePlanRequired = 1)" : "";
                iTotalRecords = ToInt(Scalar(db, null, "select count(*) from tMrp_PIO" + s + " where 1 = 1" + strReplan));
                if (eOrder == RecordOrderPIO.All)
                {
                    return Read(db, "where 1 = 1" + strReplan + " order by iPIOId offset " + (Math.Max(1, PageId) - 1) * PAGE_SIZE + " rows fetch next " + PAGE_SIZE + " rows only", s);
                }
                int iId = iPIOID > 0 ? iPIOID : ToInt(Scalar(db, null, "select isnull(max(iPIOId), 0) from tMrp_PIO" + s + " where sDocNo = @p0", strDocNo ?? ""));
                string strWhere = eOrder == RecordOrderPIO.Previous ? "where iPIOId = (select max(iPIOId) from tMrp_PIO" + s + " where iPIOId < @p0" + strReplan + ")"
                    : eOrder == RecordOrderPIO.Next ? "where iPIOId = (select min(iPIOId) from tMrp_PIO" + s + " where iPIOId > @p0" + strReplan + ")" : "where iPIOId = @p0";
                return Read(db, strWhere, s, iId);
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return new List<MRPPIO>();
            }
        }

        /// <summary>The number the next PIO document takes: the one after the last (after the given number when none was saved).</summary>
        public string GetMaxPIO(string strVoucherNO, int iCompanyID)
        {
            string strLast = Convert.ToString(Scalar(DatabaseWrapper.GetDatabase(iCompanyID), null, "select top 1 sDocNo from tMrp_PIO" + FConvert.GetSuffix(iCompanyID) + " order by iPIOId desc"));
            return FConvert.GetNextNo(string.IsNullOrEmpty(strLast) ? (string.IsNullOrEmpty(strVoucherNO) ? "0" : strVoucherNO) : strLast);
        }

        /// <summary>The PIO document by id, else by number.</summary>
        public List<MRPPIO> GetPIOData(int iPIOId, string sDocNo, int iCompanyID)
        {
            string s = FConvert.GetSuffix(iCompanyID);
            return iPIOId > 0 ? Read(DatabaseWrapper.GetDatabase(iCompanyID), "where iPIOId = @p0", s, iPIOId) : Read(DatabaseWrapper.GetDatabase(iCompanyID), "where sDocNo = @p0", s, sDocNo ?? "");
        }

        /// <summary>
        /// Saves a PIO document (new without an id, else in place of its rows; a row already
        /// planned keeps its production order and, when its quantity or due date changed, is
        /// marked for re-planning with bReplanReq). Returns the document's id, 0 when it failed.
        /// </summary>
        public int SavePIO(MRPPIO objMRPPIO, bool bReplanReq, int iCompanyID)
        {
            Database db = DatabaseWrapper.GetDatabase(iCompanyID);
            string s = FConvert.GetSuffix(iCompanyID);
            MRPPIOHeader objHeader = objMRPPIO.header;
            int iId = objHeader.iPIOId;
            string strError = InTransaction(db, t =>
            {
                Dictionary<int, DataRow> dicOld = new Dictionary<int, DataRow>();
                if (iId > 0)
                {
                    foreach (DataRow dr in Table(db, t, "select iId, fQuantity, iDueDate, isnull(iProdOrderId, 0) iProdOrderId from tMrp_PIODetails" + s + " where iPIOId = @p0", iId).Rows)
                    {
                        dicOld[ToInt(dr["iId"])] = dr;
                    }
                    Execute(db, t, "update tMrp_PIO" + s + " set sDocNo = @p1, iDate = @p2, iDueDate = @p3, iUserId = @p4 where iPIOId = @p0", iId, objHeader.sDocNo ?? "", objHeader.iDate, objHeader.iDocumentDuedate, objMRPPIO.iUserId);
                    Execute(db, t, "delete from tMrp_PIOTags" + s + " where iPIODetailId in (select iId from tMrp_PIODetails" + s + " where iPIOId = @p0)", iId);
                    Execute(db, t, "delete from tMrp_PIODetails" + s + " where iPIOId = @p0", iId);
                }
                else
                {
                    iId = ToInt(Scalar(db, t, "insert into tMrp_PIO" + s + " (sDocNo, iDate, iDueDate, iAuthStatus, iUserId) output inserted.iPIOId values (@p0, @p1, @p2, @p3, @p4)", objHeader.sDocNo ?? "", objHeader.iDate, objHeader.iDocumentDuedate, objHeader.iAuthStatus, objMRPPIO.iUserId));
                }
                foreach (MRPPIOBody objRow in objMRPPIO.lstBody ?? new List<MRPPIOBody>())
                {
                    DataRow drOld;
                    dicOld.TryGetValue(objRow.iDetailId, out drOld);
                    long iProdOrder = drOld == null ? objRow.iProdOrderId : Convert.ToInt64(drOld["iProdOrderId"]);
                    bool bReplan = bReplanReq && ReplanNeeded(drOld == null ? (decimal?)null : ToDec(drOld["fQuantity"]), drOld == null ? 0 : ToInt(drOld["iDueDate"]), iProdOrder, objRow.dQuantity, objRow.iDueDate);
                    int iDetailId = ToInt(Scalar(db, t, "insert into tMrp_PIODetails" + s + " (iPIOId, iProductId, fQuantity, fQuantityInBase, iUnit, iInvTag, iFaTag, iDueDate, iProdOrderId, bStatus, bRePlanRequired) output inserted.iId values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10)",
                        iId, objRow.iProductId, objRow.dQuantity, objRow.dQuantityInBase, objRow.iUnit, objRow.iInvTag, objRow.iFaTag, objRow.iDueDate, iProdOrder, objRow.bStatus, bReplan || objRow.bRePlanRequired));
                    foreach (PIOTags objTag in objRow.arrPIOTags ?? new List<PIOTags>())
                    {
                        Execute(db, t, "insert into tMrp_PIOTags" + s + " (iPIODetailId, iTagId, iTagValue) values (@p0, @p1, @p2)", iDetailId, objTag.iTagId, objTag.iTagValue);
                    }
                }
            });
            return strError == "" ? iId : 0;
        }

        /// <summary>A planned row (one with a production order) needs re-planning when its quantity or due date changed.</summary>
        public static bool ReplanNeeded(decimal? dOldQty, int iOldDueDate, long iProdOrder, decimal dNewQty, int iNewDueDate)
        {
            return dOldQty != null && iProdOrder > 0 && (dOldQty.Value != dNewQty || iOldDueDate != iNewDueDate);
        }

        /// <summary>
        /// Deletes the PIO documents none of whose rows was planned into a production order;
        /// returns how many were deleted, strMesg names the others.
        /// </summary>
        public int DeletePIO(int[] arrPIOId, ref string strMesg, int iCompanyID)
        {
            Database db = DatabaseWrapper.GetDatabase(iCompanyID);
            string s = FConvert.GetSuffix(iCompanyID);
            int iDeleted = 0;
            List<int> lstRefused = new List<int>();
            foreach (int iPIOId in arrPIOId ?? new int[0])
            {
                if (ToInt(Scalar(db, null, "select count(*) from tMrp_PIODetails" + s + " where iPIOId = @p0 and isnull(iProdOrderId, 0) > 0", iPIOId)) > 0)
                {
                    lstRefused.Add(iPIOId);
                    continue;
                }
                if (InTransaction(db, t =>
                {
                    Execute(db, t, "delete from tMrp_PIOTags" + s + " where iPIODetailId in (select iId from tMrp_PIODetails" + s + " where iPIOId = @p0)", iPIOId);
                    Execute(db, t, "delete from tMrp_PIODetails" + s + " where iPIOId = @p0", iPIOId);
                    Execute(db, t, "delete from tMrp_PIO" + s + " where iPIOId = @p0", iPIOId);
                }) == "")
                {
                    iDeleted++;
                }
                else
                {
                    lstRefused.Add(iPIOId);
                }
            }
            if (lstRefused.Count > 0)
            {
                strMesg = "Planned into production orders: " + string.Join(", ", lstRefused);
            }
            return iDeleted;
        }

        /// <summary>Whether the PIO row was planned into a production order; dDoneQty what that order made.</summary>
        public bool GetPIOPlannedStatus(int iDetaildId, ref decimal dDoneQty, int iCompanyID)
        {
            Database db = DatabaseWrapper.GetDatabase(iCompanyID);
            string s = FConvert.GetSuffix(iCompanyID);
            long iProdOrder = Convert.ToInt64(Scalar(db, null, "select isnull(max(iProdOrderId), 0) from tMrp_PIODetails" + s + " where iId = @p0", iDetaildId));
            dDoneQty = iProdOrder > 0 ? ToDec(Scalar(db, null, "select isnull(sum(fQtyProduced), 0) from tMrp_ProdOrderBody" + s + " where iProdOrderId = @p0 and bMainProduct = 1", iProdOrder)) : 0;
            return iProdOrder > 0;
        }

        /// <summary>A page of PIO rows of the product (0 all) due on or before the date (0 any), with the count of all in iTotalRecords.</summary>
        public List<SearchPIOData> GetSearchPIOData(int iProductid, int iduedocdate, int iPageid, ref int iTotalRecords, int iCompanyID)
        {
            Database db = DatabaseWrapper.GetDatabase(iCompanyID);
            string s = FConvert.GetSuffix(iCompanyID);
            string strWhere = " from tMrp_PIODetails" + s + " D join tMrp_PIO" + s + " H on H.iPIOId = D.iPIOId left join mCore_Product P on P.iMasterId = D.iProductId where (@p0 = 0 or D.iProductId = @p0) and (@p1 = 0 or D.iDueDate <= @p1)";
            iTotalRecords = ToInt(Scalar(db, null, "select count(*)" + strWhere, iProductid, iduedocdate));
            int iTotal = iTotalRecords;
            return Table(db, null, "select H.sDocNo, isnull(P.sName, '') sName, isnull(P.sCode, '') sCode, D.fQuantity, H.iDate, D.iDueDate" + strWhere + " order by D.iDueDate, D.iId offset " + (Math.Max(1, iPageid) - 1) * PAGE_SIZE + " rows fetch next " + PAGE_SIZE + " rows only", iProductid, iduedocdate)
                .Rows.Cast<DataRow>().Select(dr => new SearchPIOData
                {
                    sDocNo = Convert.ToString(dr["sDocNo"]), sProductName = Convert.ToString(dr["sName"]), sProductCode = Convert.ToString(dr["sCode"]), dQuantity = ToDec(dr["fQuantity"]),
                    DocumentDate = (DateTime)new Date(ToInt(dr["iDate"]), CalendarType.Gregorian), DocumentDueDate = (DateTime)new Date(ToInt(dr["iDueDate"]), CalendarType.Gregorian), iTotalRecord = iTotal
                }).ToList();
        }
    }
}
