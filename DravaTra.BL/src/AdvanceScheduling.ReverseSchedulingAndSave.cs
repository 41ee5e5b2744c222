/*
 * Schedules the nodes of one manufacturing routing for a quantity against a given date and stores
 * the result as allocation rows. ReverseScheduleIt checks the routing with a stored procedure and
 * loads its working data through InitializeList and LoadRoutingDetail. It then calls
 * ReverseAllotThisNode for each path edge, adds zero-capacity placeholders for nodes flagged not
 * to be scheduled, and packs the instance lists Allocations, arrCapacitiesAlloc and FinishedList
 * into a _ScheduleResult with an earliest finish and a latest start. SaveSchedule and
 * SaveScheduleShiftWise take such a result and insert one header row plus one detail row per time
 * slot, and the shift-wise variant also writes shift rows. Both savers can run on the caller's
 * connection and transaction or open their own, and ReverseScheduleIt empties the static calendar
 * lists of CalendarStaticMethods after every call.
 */
using Focus.Common.DataStructs;
using DravaTra.DataStructs;
using DravaTra.DataStructs.Utilities;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

using DravaTra.BL;

namespace DravaTra.BL
{
    public partial class AdvanceScheduling
    {
        /// <summary>
        /// Returns a _ScheduleResult for iRoutingId at quantity dQty against date dt. Problems
        /// found while validating or loading come back as bError with strErrorText set; they are
        /// not thrown. Exceptions from the placeholder loop or the result packing still propagate
        /// after the finally block runs.
        /// </summary>
        public _ScheduleResult ReverseScheduleIt(int iRoutingId, FDateTime dt, double dQty, int iCompanyId)
        {
            // Preferences are loaded only on the first call on this instance. Later calls reuse
            // them even when iCompanyId differs.
            if (m_objMrpPref == null)
            {
                var objMrpPref = new MRPPreferences();
                m_objMrpPref = objMrpPref.GetPreferencesData(iCompanyId);
            }

            try
            {
                // The instance field dtStart takes the requested date, and the placeholder
                // FinishedList entries below are stamped with it.
                dtStart = dt;
                Database objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                var objRes = new _ScheduleResult() { bError = false };

                string sQry = string.Empty;

                #region Check if Routing is contains any Error

                // pMRP_VerifyRouting reports problems through two output strings of up to 512
                // characters. A non-empty node list means the routing cannot be scheduled.
                DbCommand objCom = objDB.GetStoredProcCommand("pMRP_VerifyRouting");
                objDB.AddInParameter(objCom, "@iRoutingId", DbType.Int32, iRoutingId);
                objDB.AddOutParameter(objCom, "@sReason", DbType.String, 512);
                objDB.AddOutParameter(objCom, "@sNodes", DbType.String, 512);

                try
                {
                    objDB.ExecuteNonQuery(objCom);
                    var Reason = objDB.GetParameterValue(objCom, "@sReason").ToString();
                    var nodeno = objDB.GetParameterValue(objCom, "@sNodes").ToString();

                    if (nodeno != "")
                    {
                        objRes.bError = true;
                        objRes.strErrorText = Reason + " " + nodeno;
                        // The last two characters of the joined text are cut off. For example, a
                        // node list "3, 5, " gives "Reason 3, 5, ", which becomes "Reason 3, 5".
                        objRes.strErrorText = objRes.strErrorText.Substring(0, objRes.strErrorText.Length - 2);
                        // On a failed check, the routing code, main output product and BOM name
                        // are read so the caller can show which routing failed. The joins keep
                        // only the main output row of the BOM (bMainOutPut = 1, bInput = 0) and
                        // products with iTreeId 0.
                        sQry =
                            string.Format(
                                @"Select isnull(RoutingHeader.sCode,'') RoutingCode,isnull(vmCore_Product.sCode,'') ProductCode,isnull(vmCore_Product.sName,'') ProductName,isnull(mMRP_BomHeader.sName,'') BOMName From mMRP_RoutingHeader RoutingHeader
                                inner join mMRP_BomVariantHeader  on mMRP_BomVariantHeader.iVariantId =RoutingHeader.iBomId
                                inner join mMRP_BOMBody  on mMRP_BOMBody.iVariantId = mMRP_BomVariantHeader.iVariantId And mMRP_BOMBody.bMainOutPut = 1 And bInput = 0
                                Inner Join mMRP_BomHeader On mMRP_BomHeader.iBomId= mMRP_BomVariantHeader.iBomId
                                Inner Join vmCore_Product On mMRP_BOMBody.iProductId= vmCore_Product.iMasterId And vmCore_Product.iTreeId = 0
                                where iRoutingId =  {0}", iRoutingId);
                        IDataReader idrParent = objDB.ExecuteReader(CommandType.Text, sQry);
                        if (idrParent.Read())
                        {
                            objRes.strBOMName = Convert.ToString(idrParent["BOMName"]);
                            objRes.strRoutingCode = Convert.ToString(idrParent["RoutingCode"]);
                            objRes.strProduct = Convert.ToString(idrParent["ProductName"]);
                            objRes.strProductCode = Convert.ToString(idrParent["ProductCode"]);
                        }
                        idrParent.Close();
                        return objRes;
                    }
                }
                catch (Exception ex)
                {
                    // An exception from the check or the lookup is only logged. Scheduling then
                    // goes on as if the routing had passed.
                    LOGClass.LogMessage(0, GetType().FullName, ex.Message, ex.Source);
                }
                #endregion

                var dtnow = new FDateTime(DateTime.Now, CalendarType.Gregorian);

                // Gets today's date with the time set to midnight, the requested date, and the
                // routing. A false return stops the run with an error result before any node is
                // scheduled.
                if (!InitializeList(new FDateTime(new DateTime(dtnow.Year, dtnow.Month, dtnow.Day, 0, 0, 0), CalendarType.Gregorian),
                                        dt,
                                        iRoutingId,
                                        0,
                                        objDB,
                                        iCompanyId,
                                        false))
                {
                    objRes.bError = true;
                    objRes.strErrorText = "Unable to load allocation data";
                    return objRes;
                }

                RoutingInfo routingInfo = null;

                // The routing is loaded with its path edges (lstPath) and node details
                // (lstRoutingDet), and every later step reads them. A null result ends the run
                // with an error.
                if ((routingInfo = LoadRoutingDetail(iRoutingId, true, iCompanyId)) == null)
                {
                    objRes.bError = true;
                    objRes.strErrorText = "Unable to load routing";
                    return objRes;
                }

                int iOutsource = 0;
                TimeSpan dt1 = new TimeSpan();
                FinishedDetails finObj = null;

                // A routing with one edge whose iTo is 0 has a single node. The outsourcing flag
                // and vendor of that node's work center are copied into the result.
                if (routingInfo.lstPath.Count == 1)
                {
                    if (routingInfo.lstPath[0].iTo == 0)
                    {
                        sQry =
                            string.Format(
                                @"select isnull(bOutsource, 0) bOutsourced, isnull(iVendor, 0) iVendor from vMrp_WorkCenter 
                        where iMasterId = 
                        (select iWorkCenterId from mMRP_RoutingNodes where iHeaderId = {0} and iNodeSeq = {1})", iRoutingId,
                                routingInfo.lstPath[0].iFrom);
                        IDataReader idrParent = null;

                        try
                        {
                            idrParent = objDB.ExecuteReader(CommandType.Text, sQry);
                            if (idrParent.Read())
                            {
                                // Both columns are read as text and then parsed. A parse or query
                                // failure sets bError and the message, but the scheduling below
                                // still runs.
                                objRes.bOutsourced = Convert.ToBoolean(idrParent["bOutsourced"].ToString());
                                objRes.iVendor = Convert.ToInt32(idrParent["iVendor"].ToString());
                            }
                            if (!idrParent.IsClosed)
                                idrParent.Close();
                        }
                        catch (Exception)
                        {
                            objRes.bError = true;
                            objRes.strErrorText = "Error while loading outsourcing details";
                        }
                        finally
                        {
                        }
                    }
                }

                #region do for all nodes
                // Each edge is handled in lstPath order. Its predecessor iFrom is allotted with
                // the flag true, and its successor iTo with false. A node number of 0 means there
                // is no node at that end.
                for (int i = 0; i < routingInfo.lstPath.Count; i++)
                {
                    var path = routingInfo.lstPath[i];

                    // A predecessor is allotted only if it is not already in the finished set and
                    // the routing marks it for scheduling.
                    if (path.iFrom != 0 && !IsFinished(path.iFrom) && ToBeScheduled(routingInfo.lstRoutingDet, path.iFrom))
                    {
                        if (iOutsource != 0 && path.iFrom == iOutsource)
                        {
                            ReverseAllotThisNode(iRoutingId, routingInfo, dQty, i, path, true,
                                                        finObj.dtStart - dt1, objDB, iCompanyId);
                        }
                        else
                        {
                            ReverseAllotThisNode(iRoutingId, routingInfo, dQty, i, path, true,
                                                new FDateTime(CalendarType.Gregorian).MinValue, objDB, iCompanyId);
                        }
                    }
                    // The successor is allotted under the same tests. ToBeSCheduled counts a node
                    // that has no routing detail as schedulable.
                    if (path.iTo != 0 && !IsFinished(path.iTo) && ToBeSCheduled(routingInfo, path.iTo))
                    {
                        ReverseAllotThisNode(iRoutingId, routingInfo, dQty, i, path, false,
                                                new FDateTime(CalendarType.Gregorian).MinValue, objDB, iCompanyId);
                    }
                    // A node flagged not to be scheduled still gets one zero-capacity allocation and
                    // one FinishedList entry at the due date. Without them the node would be missing
                    // from the saved allocations and from the finish and start dates.
                    // bFirst selects which end of the path is the unscheduled node. If both
                    // ends are unscheduled and not yet finished, only the predecessor gets the
                    // placeholder on this pass.
                    var bFirst = !ToBeSCheduled(routingInfo, path.iFrom) && !IsFinished(path.iFrom);
                    if (bFirst || (!ToBeSCheduled(routingInfo, path.iTo) && !IsFinished(path.iTo)))
                    {
                        // The placeholder holds a single time slot from dt to dt with zero
                        // capacity value and the full quantity dQty. It therefore takes no time
                        // but still carries the quantity.
                        var objAlloc = new Allocations { arrData = new AllocationData[1] };

                        objAlloc.arrData[0] = new AllocationData();

                        var objData = new TimeData()
                        {
                            dtStart = dt,
                            dtEnd = dt,
                            dtEndMat = dt,
                            fCapValue = 0,
                            fQty = Convert.ToDecimal(dQty)
                        };

                        objAlloc.arrData[0].arrTimeData.Add(objData);

                        // The loop does not stop at the first hit. If several details share the
                        // node number, the last one sets the work center and calendar, and each
                        // matching detail must have at least one work center.
                        for (var i1 = 0; i1 < routingInfo.lstRoutingDet.Count; i1++)
                        {
                            if (routingInfo.lstRoutingDet[i1].iNodeNo == (bFirst ? path.iFrom : path.iTo))
                            {
                                objAlloc.iWorkCenter = routingInfo.lstRoutingDet[i1].arrWorkCenters[0].iWorkCenter;
                                objAlloc.iCalId = routingInfo.lstRoutingDet[i1].arrWorkCenters[0].iCal;
                            }
                        }

                        int iCapacityId = 0;
                        int iCalendar = 0;

                        // The first capacity row of the work center and its calendar are taken. If
                        // none exists, both stay 0 and are stored that way.
                        sQry = string.Format(@"Select Top 1 c.iMasterId iCapacityId, iCalender From muMrp_WorkCenter_Capacity_Details w
                                         Inner Join muMrp_Capacity c On w.iCapcity = c.iMasterId where w.iMasterId = {0}", objAlloc.iWorkCenter);

                        var idrParent = objDB.ExecuteReader(CommandType.Text, sQry);
                        if (idrParent.Read())
                        {
                            iCapacityId = Convert.ToInt32(idrParent[0]);
                            iCalendar = Convert.ToInt32(idrParent[1]);
                        }
                        idrParent.Close();

                        Allocations.Add(objAlloc);

                        // Adding the node to FinishedList with start and finish at dtStart lets
                        // the finished test skip it on later edges. That keeps it from getting a
                        // second placeholder.
                        FinishedList.Add(new FinishedDetails() { dStartAfter = 0, dtFinished = dtStart, dtStart = dtStart, iNode = (bFirst ? path.iFrom : path.iTo) });
                        var objArr = new NodeCapacitiesData();

                        var arrTimeData = new[] { objData };

                        // The one capacity entry reuses the same TimeData object as the
                        // allocation, with all time and usage values at zero and dMinQty 1.
                        // SaveScheduleShiftWise writes no shift rows for it because dUsage is 0.
                        objArr.arrCapacities = new List<CapacitiesData>
                            {
                                new CapacitiesData   
                                    { 
                                        arrTimeData = arrTimeData, 
                                        dMinQty = 1, 
                                        dSetupTime = 0,
                                        dSingleTime = 0,
                                        dTeardownTime = 0,
                                        dUsage = 0,
                                        dUsageMat = 0,
                                        iCalendar = iCalendar,
                                        iCapacity = iCapacityId,
                                        iCategory = 0,
                                        iNodeNo = (bFirst ? path.iFrom : path.iTo),
                                        iWorkCenter = objAlloc.iWorkCenter
                                    }
                            };

                        objArr.iNodeId = (bFirst ? path.iFrom : path.iTo);
                        arrCapacitiesAlloc.Add(objArr);
                    }
                }

                #endregion

                // The finish date is the earliest dtFinished over all finished entries, starting
                // from the maximum date. For example, entries finishing at 10:00 and 14:00 give
                // 10:00. An empty list leaves MaxValue.
                var dtFinish = new FDateTime(CalendarType.Gregorian).MaxValue;
                for (var n = 0; n < FinishedList.Count; n++)
                {
                    var fin = FinishedList[n];
                    if (fin.dtFinished < dtFinish)
                        dtFinish = fin.dtFinished;
                }

                // dtOther is the latest dtStart over the entries, starting from the minimum date.
                // For example, starts at 08:00 and 12:00 give 12:00. An empty list leaves
                // MinValue.
                var dtOther = new FDateTime(CalendarType.Gregorian).MinValue;
                for (var n = 0; n < FinishedList.Count; n++)
                {
                    var fin = FinishedList[n];
                    if (fin.dtStart > dtOther)
                        dtOther = fin.dtStart;
                }

                // The instance lists are copied as they stand after the loop, so the arrays hold
                // every allocation gathered on this instance, the placeholders included.
                objRes.AllocArray = Allocations.ToArray();
                objRes.CapAlloc = arrCapacitiesAlloc.ToArray();
                objRes.dtFinish = dtFinish;
                objRes.dtOther = dtOther;

                var strLog = string.Format("RETURN DATE = {0}", dtFinish);
                objRes.iRoutingId = iRoutingId;
                objRes.strRoutingCode = routingInfo.strCode;

                // Product name and code are read through fMRP_Product(0) joined on the routing's
                // BOM. When that read throws, the name is set to N/A and the result is still
                // returned.
                sQry =
                    string.Format(
                        @"select szName, a.szCode from dbo.fMRP_Product(0) a join mMRP_RoutingHeader on a.iBomId =  mMRP_RoutingHeader.iBomId where mMRP_RoutingHeader.iRoutingId  = {0}",
                        iRoutingId);

                try
                {
                    var idrParent = objDB.ExecuteReader(CommandType.Text, sQry);
                    if (idrParent.Read())
                    {
                        objRes.strProduct = Convert.ToString(idrParent[0]);
                        objRes.strProductCode = Convert.ToString(idrParent[1]);
                    }
                    idrParent.Close();
                }
                catch (Exception)
                {
                    objRes.strProduct = "N/A";
                }

                return objRes;
            }
            finally
            {
                // The static calendar lists are shared by all callers of CalendarStaticMethods.
                // They are emptied on every exit, whether by return or by exception, so their
                // contents do not carry into a later run.
                CalendarStaticMethods.m_lstAllShiftList.Clear();
                CalendarStaticMethods.m_lstWorkCenterRestrictions.Clear();
                CalendarStaticMethods.m_lstWorkWeekRestrictions.Clear();
                CalendarStaticMethods.m_lstHoliDays.Clear();
                CalendarStaticMethods.m_lstBreakTimings.Clear();
            }
        }

        /// <summary>
        /// Returns false only when a routing detail with this node number has bDontSchedule set. An
        /// unknown node, including node 0 when no detail uses that number, counts as schedulable.
        /// </summary>
        private bool ToBeSCheduled(RoutingInfo objRouting, int iNodeNo)
        {
            for (int i = 0; i < objRouting.lstRoutingDet.Count; i++)
            {
                if (objRouting.lstRoutingDet[i].iNodeNo == iNodeNo)
                    return !objRouting.lstRoutingDet[i].bDontSchedule;
            }

            return true;
        }

        /// <summary>
        /// Returns the first routing detail with the given node number, or null when no detail has
        /// it.
        /// </summary>
        private RoutingDetail GetRoutingData(RoutingInfo objRouting, int iNodeNo)
        {
            for (int i = 0; i < objRouting.lstRoutingDet.Count; i++)
                if (objRouting.lstRoutingDet[i].iNodeNo == iNodeNo)
                {
                    return objRouting.lstRoutingDet[i];
                }
            return null;
        }

        /// <summary>
        /// Writes a schedule result and returns the new header id, or 0 when the result is null,
        /// the header insert yields no id, or the write fails on a transaction this method began.
        /// </summary>
        public long SaveSchedule(_ScheduleResult objRes,
                                 int iLoginId,
                                 int iCompanyId,
                                 Database objDB = null,
                                 DbConnection objCon = null,
                                 DbTransaction objTran = null,
                                 int iProcessType = 0)
        {
            if (objRes == null)
                return 0;

            DbCommand objCom = null;

            var bCommit = false;
            // With no Database given, the method opens its own database and connection. A caller
            // that passes objDB must also pass the matching connection or transaction.
            if (objDB == null)
            {
                objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                objCon = objDB.CreateConnection();
                objCon.Open();
            }

            // bCommit records that this method began the transaction. That flag alone decides
            // whether it commits, rolls back and closes the connection, or leaves all of that to
            // the caller.
            if (objTran == null)
            {
                objTran = objCon.BeginTransaction();
                bCommit = true;
            }

            long iScheduleId = 0;
            try
            {
                // The header and detail tables get a per-company suffix. The @@identity select in
                // the same batch returns the new header id, and today's date and the current time
                // are stored as numeric values.
                string strQry = string.Format(@"insert into tMrp_AllocHeader{4}(iRoutingId, iDate, iTime, iLoginId) 
										values({0}, {1}, {2}, {3});
                                                select @@identity", 
                    objRes.iRoutingId,
                    new Date().GetToday(CalendarType.Gregorian).Value,
                    Time.Now.Value,
                    iLoginId,
                    FConvert.GetSuffix(iCompanyId));

                objCom = objDB.GetSqlStringCommand(strQry);
                iScheduleId = Convert.ToInt32(objDB.ExecuteScalar(objCom, objTran));

                if (iScheduleId < 1)
                    return 0;
                // One detail row is written per time slot, for each capacity of each node.
                // Capacities with a null arrTimeData add nothing.
                foreach (var objCap in objRes.CapAlloc)
                {
                    foreach (var capacity in objCap.arrCapacities)
                    {
                        for (var i = 0; capacity.arrTimeData != null && i < capacity.arrTimeData.Length; i++)
                        {

                            // The mold id and process type columns are filled only for capacities
                            // with a positive iMold. Every row is inserted with bConfirmed set to
                            // 1.
                            if (capacity.iMold <= 0)
                            {
                                strQry = string.Format(@"insert into tMrp_AllocDetails{10}(iScheduleId, iWorkCenter, iNodeNo, iCapacity, iStartDate, iEndDate, iEndDateMat, fCapValue, fQty, iCal, bConfirmed) 
								              values({0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8},{9},1)",
                                iScheduleId,
                                capacity.iWorkCenter,
                                objCap.iNodeId,
                                capacity.iCapacity,
                                capacity.arrTimeData[i].dtStart.Value,
                                capacity.arrTimeData[i].dtEnd.Value,
                                capacity.arrTimeData[i].dtEndMat.Value,
                                capacity.arrTimeData[i].fCapValue,
                                capacity.arrTimeData[i].fQty,
                                capacity.iCalendar,
                                FConvert.GetSuffix(iCompanyId));
                            }
                            else
                            {
                                strQry = string.Format(@"insert into tMrp_AllocDetails{10}(iScheduleId, iWorkCenter, iNodeNo, iCapacity, iStartDate, iEndDate, iEndDateMat, fCapValue, fQty, iCal, bConfirmed,iMoldId,iProcessType) 
								              values({0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8},{9},1,{11},{12})",
                                iScheduleId,
                                capacity.iWorkCenter,
                                objCap.iNodeId,
                                capacity.iCapacity,
                                capacity.arrTimeData[i].dtStart.Value,
                                capacity.arrTimeData[i].dtEnd.Value,
                                capacity.arrTimeData[i].dtEndMat.Value,
                                capacity.arrTimeData[i].fCapValue,
                                capacity.arrTimeData[i].fQty,
                                capacity.iCalendar,
                                FConvert.GetSuffix(iCompanyId),
                                capacity.iMold,
                                iProcessType);
                            }

                            objCom = objDB.GetSqlStringCommand(strQry);
                            objDB.ExecuteNonQuery(objCom, objTran);
                        }
                    }
                }
                // Only a transaction begun here is committed. With the caller's transaction, the
                // rows stay uncommitted until the caller commits.
                if (bCommit)
                    objTran.Commit();
            }
            catch (Exception ex)
            {
                LOGClass.LogMessage(0, GetType().FullName, ex.Message, ex.Source);
                // Every insert runs on the same transaction, so a failure undoes the header and
                // all details written so far. When the caller's transaction is used, the
                // exception is passed on so the caller rolls back its own transaction.
                if (!bCommit)
                    throw;
                // On its own transaction the method rolls back and returns 0 instead of throwing.
                objTran.Rollback();
                iScheduleId = 0;
            }
            finally
            {

                // The connection is closed whenever this method began the transaction. That
                // includes a connection the caller passed in without a transaction.
                if (bCommit)
                    objCon.Close();

            }

            return iScheduleId;
        }

        /// <summary>
        /// Same as SaveSchedule, with the same connection, transaction and return rules. It can
        /// also write per-shift allocation rows for each time slot through SaveShiftsAllocs.
        /// </summary>
        public long SaveScheduleShiftWise(_ScheduleResult objRes,
                                  int iLoginId,
                                  int iCompanyId,
                                  Database objDB = null,
                                  DbConnection objCon = null,
                                  DbTransaction objTran = null,
                                  int iProcessType = 0, bool bShiftWise = true)
        {
            if (objRes == null)
                return 0;

            DbCommand objCom = null;

            var bCommit = false;
            if (objDB == null)
            {
                objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                objCon = objDB.CreateConnection();
                objCon.Open();
            }

            if (objTran == null)
            {
                objTran = objCon.BeginTransaction();
                bCommit = true;
            }

            long iScheduleId = 0;
            try
            {
                string strQry = string.Format(@"insert into tMrp_AllocHeader{4}(iRoutingId, iDate, iTime, iLoginId) 
										values({0}, {1}, {2}, {3});
                                                select @@identity", 
                    objRes.iRoutingId,
                    new Date().GetToday(CalendarType.Gregorian).Value,
                    Time.Now.Value,
                    iLoginId,
                    FConvert.GetSuffix(iCompanyId));

                objCom = objDB.GetSqlStringCommand(strQry);
                iScheduleId = Convert.ToInt32(objDB.ExecuteScalar(objCom, objTran));

                if (iScheduleId < 1)
                    return 0;
                foreach (var objCap in objRes.CapAlloc)
                {
                    foreach (var capacity in objCap.arrCapacities)
                    {
                        for (var i = 0; capacity.arrTimeData != null && i < capacity.arrTimeData.Length; i++)
                        {

                            if (capacity.iMold <= 0)
                            {
                                strQry = string.Format(@"insert into tMrp_AllocDetails{10}(iScheduleId, iWorkCenter, iNodeNo, iCapacity, iStartDate, iEndDate, iEndDateMat, fCapValue, fQty, iCal, bConfirmed) 
								              values({0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8},{9},1)",
                                    iScheduleId,
                                    capacity.iWorkCenter,
                                    objCap.iNodeId,
                                    capacity.iCapacity,
                                    capacity.arrTimeData[i].dtStart.Value,
                                    capacity.arrTimeData[i].dtEnd.Value,
                                    capacity.arrTimeData[i].dtEndMat.Value,
                                    capacity.arrTimeData[i].fCapValue,
                                    capacity.arrTimeData[i].fQty,
                                    capacity.iCalendar,
                                    FConvert.GetSuffix(iCompanyId));
                            }
                            else
                            {
                                strQry = string.Format(@"insert into tMrp_AllocDetails{10}(iScheduleId, iWorkCenter, iNodeNo, iCapacity, iStartDate, iEndDate, iEndDateMat, fCapValue, fQty, iCal, bConfirmed,iMoldId,iProcessType) 
								              values({0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8},{9},1,{11},{12})",
                                    iScheduleId,
                                    capacity.iWorkCenter,
                                    objCap.iNodeId,
                                    capacity.iCapacity,
                                    capacity.arrTimeData[i].dtStart.Value,
                                    capacity.arrTimeData[i].dtEnd.Value,
                                    capacity.arrTimeData[i].dtEndMat.Value,
                                    capacity.arrTimeData[i].fCapValue,
                                    capacity.arrTimeData[i].fQty,
                                    capacity.iCalendar,
                                    FConvert.GetSuffix(iCompanyId),
                                    capacity.iMold,
                                    iProcessType);
                            }
                            // Shift rows are written only when bShiftWise is set and the capacity
                            // has positive usage. They go on the same transaction, before the
                            // detail row for that time slot.
                            if (bShiftWise)
                            {
                                if (capacity.dUsage > 0)
                                    SaveShiftsAllocs(capacity, i, iCompanyId, objCom, objDB, objTran, iScheduleId);
                            }

                            // The detail command is built from the query text after the shift rows
                            // are written, and it runs on the same transaction.
                            objCom = objDB.GetSqlStringCommand(strQry);
                            objDB.ExecuteNonQuery(objCom, objTran);
                        }
                    }
                }
                if (bCommit)
                    objTran.Commit();
            }
            catch (Exception ex)
            {
                LOGClass.LogMessage(0, GetType().FullName, ex.Message, ex.Source);
                // A rollback here also undoes any shift rows already written on this transaction.
                // When the caller's transaction is used, the exception is passed on instead.
                if (!bCommit)
                    throw;
                objTran.Rollback();
                iScheduleId = 0;
            }
            finally
            {

                if (bCommit)
                    objCon.Close();

            }

            return iScheduleId;
        }

    }
}
