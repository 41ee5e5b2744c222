/*
 * Loads existing machine allocations from the database into the in-memory Allocations or
 * AllocationsMold lists, then searches those lists for a time slot where a new operation of a
 * given length fits on a work center. InitializeList groups rows by work center and, inside each
 * group, by node and schedule id; it reads rows in start order, so each group's entries form a
 * timeline. SearchForContinuousSlot walks that timeline from gap to gap, while
 * SearchForContinuousSlotManual keeps moving one candidate past any overlapping piece. Both size
 * the candidate with SchedulingCalendar.ForwardSchedule and add a cooldown to get the material
 * end. IsFinished and ToBeScheduled are node-number lookups in FinishedList and in routing rows.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using DravaTra.DataStructs;
using DravaTra.DataStructs.Utilities;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace DravaTra.BL
{
    public partial class AdvanceScheduling
    {
        /// <summary>
        /// Fills Allocations, or AllocationsMold when bCheckForMold is set, with allocation pieces
        /// whose start or end falls between dtFrom and dtTo, merging them into whatever the lists
        /// already hold. Returns false when either date value is not positive or a SqlException is
        /// caught, and true otherwise, including when a routing yields no work centers. In mold
        /// mode the iWorkCenterId argument is used as the mold id filter and iRoutingId is not
        /// read.
        /// </summary>
        bool InitializeList(FDateTime dtFrom, FDateTime dtTo, int iRoutingId, int iWorkCenterId, Database objDB, int iCompanyId, bool bCheckForMold = false)
        {
            try
            {
                string strSQL = "";
                string strScheduleList = "";
                // During a replan, the schedules named in m_strScheduleList are excluded from the
                // query, so their current pieces are not loaded as occupied time.
                if (CalendarStaticMethods.m_bFromReplan)
                {
                    strScheduleList = string.Format(" And iScheduleId Not in ({0})", CalendarStaticMethods.m_strScheduleList);
                }
                // A null handle is replaced by one for iCompanyId; because objDB is passed by
                // value, the caller's variable still holds null.
                if (objDB == null)
                    objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

                string strWorkClause = string.Empty;
                DbCommand sqlCmd;
                int iTemp = 0;
                IDataReader reader;
                int iWC = 0, iCal = 0, iMold = 0;
                List<TimeData> lstTimeDataAllocation = new List<TimeData>();
                string sWC;
                string[] arrAllIds;
                // Both bounds must be positive; otherwise nothing is queried and the method
                // returns false.
                if (dtFrom.Value > 0 && dtTo.Value > 0)
                {
                    if (!bCheckForMold)
                    {
                        // A routing with no explicit work center makes the query cover every work
                        // center the routing uses; any other combination filters on the single
                        // iWorkCenterId.
                        if (iRoutingId > 0 && iWorkCenterId == 0)
                        {
                            sWC = "";
                            // Without multi-work-center routing, each routing node carries one
                            // work center. Their ids come back as a comma-ended list, and
                            // pMRP_GetChildWC is called once per id. Each row it returns adds its
                            // first column and a comma to sWC.
                            if (!m_objMrpPref.bAllowMultipleWorkCenterSelectionInRouting)
                            {
                                strWorkClause = string.Format(@"declare @Ids varchar(max) 
														            set @Ids = '' 
														            select @Ids = @Ids + cast(iWorkCenterId as varchar) + ',' from mMRP_RoutingNodes where iHeaderId = {0} 
														            select @Ids", iRoutingId);

                                // The T-SQL concatenates the work center of every node in the
                                // routing into one comma-ended string and returns it as a scalar.
                                strWorkClause = objDB.ExecuteScalar(CommandType.Text, strWorkClause).ToString();
                                if (!string.IsNullOrEmpty(strWorkClause))
                                {
                                    // Drops the trailing comma before splitting: "3,5," becomes
                                    // "3,5" and then the array ["3", "5"].
                                    strWorkClause = strWorkClause.Substring(0, strWorkClause.Length - 1);
                                    arrAllIds = strWorkClause.Split(',');
                                    for (iTemp = 0; iTemp < arrAllIds.Length; iTemp++)
                                    {
                                        sqlCmd = objDB.GetStoredProcCommand("pMRP_GetChildWC");
                                        objDB.AddInParameter(sqlCmd, "@ID", DbType.Int32, Convert.ToInt32(arrAllIds[iTemp]));
                                        reader = objDB.ExecuteReader(sqlCmd);
                                        while (reader.Read())
                                        {
                                            sWC += reader[0].ToString() + ",";
                                        }
                                        reader.Close();
                                    }
                                }
                            }
                            else
                            {
                                // With several work centers per routing node, the ids come from
                                // the node detail rows, already as a comma-ended list, and no
                                // child lookup is made.
                                strWorkClause = string.Format(@"declare @Ids varchar(max) 
                                                          set @Ids = '' 
                                                          select @Ids = @Ids +  cast(rd.iWorkCenterId as varchar) + ',' from mMRP_RoutingNodesDetails rd WITH (READUNCOMMITTED)
                                                          JOIN mMRP_RoutingNodes r WITH (READUNCOMMITTED) on r.iBodyId = rd.iBodyId
                                                          where iHeaderId =  {0} select @Ids", iRoutingId);

                                sWC = objDB.ExecuteScalar(CommandType.Text, strWorkClause).ToString();
                            }
                            // An empty list means there is nothing to load, and the method
                            // returns true without touching the lists.
                            if (string.IsNullOrEmpty(sWC))
                                return true;
                            // Removes the trailing comma so the list fits the IN clause.
                            sWC = sWC.Substring(0, sWC.Length - 1);
                            // Reads pieces for the routing's work centers from the
                            // company-suffixed tables. It keeps only orders with status below 4
                            // that are neither cancelled nor rolled back, and only capacities in
                            // tree 0 with status below 5. A piece qualifies when its start or its
                            // end lies between the bounds. Ordering by work center, then start,
                            // then schedule id is what leaves each group's entries in start order
                            // below.
                            strSQL = string.Format(@"SELECT iWorkCenter, iNodeNo, tMrp_AllocDetails{4}.iScheduleId, tMrp_AllocDetails{4}.iStartDate, 
                                                tMrp_AllocDetails{4}.iEndDate, iEndDateMat, bConfirmed, fQty, iCal
                                                FROM tMrp_AllocDetails{4} with(ReadUncommitted)
                                                join tMrp_ProdOrder{4} with(ReadUncommitted) on tMrp_ProdOrder{4}.iScheduleId = tMrp_AllocDetails{4}.iScheduleId
                                                JOIN mMrp_Capacity  on tMrp_AllocDetails{4}.iCapacity = mMrp_Capacity.iMasterId
                                                inner join muMrp_Capacity on mMrp_Capacity.iMasterId = muMrp_Capacity.iMasterId
                                                inner join mMrp_CapacityTreeDetails  on mMrp_Capacity.iMasterId = mMrp_CapacityTreeDetails.iMasterId
                                                and mMrp_CapacityTreeDetails.iTreeId = 0 And iStatus < 5
                                                WHERE
                                                tMrp_ProdOrder{4}.iOrderStatus < 4 And isnull(bCancelled, 0) = 0 And isnull(bRollBack, 0) = 0 And
                                                iWorkCenter in ({2})
                                                and ((tMrp_AllocDetails{4}.iStartDate between {0} AND {1}) or 
                                                (tMrp_AllocDetails{4}.iEndDate between {0} AND {1} )) {3}  
                                                ORDER BY iWorkCenter, tMrp_AllocDetails{4}.iStartDate, tMrp_AllocDetails{4}.iScheduleId", dtFrom.Value, dtTo.Value, sWC, strScheduleList,
                                                FConvert.GetSuffix(iCompanyId));
                        }
                        else
                        {
                            // The same order filters for one work center, without the capacity
                            // joins.
                            strSQL = string.Format(@"SELECT iWorkCenter, iNodeNo, tMrp_AllocDetails{4}.iScheduleId, tMrp_AllocDetails{4}.iStartDate, tMrp_AllocDetails{4}.iEndDate, iEndDateMat, bConfirmed, fQty, iCal 
				                        FROM tMrp_AllocDetails{4} with (ReadUncommitted) 
                                        join tMrp_ProdOrder{4} with(ReadUncommitted) on tMrp_ProdOrder{4}.iScheduleId = tMrp_AllocDetails{4}.iScheduleId
                                        WHERE                         
                                        tMrp_ProdOrder{4}.iOrderStatus < 4 And isnull(bCancelled, 0) = 0 And isnull(bRollBack, 0) = 0 And
                                        iWorkCenter = {2}
                                        and ((tMrp_AllocDetails{4}.iStartDate between {0} AND {1}) or 
                                        (tMrp_AllocDetails{4}.iEndDate between {0} AND {1} )) {3}  
                                        ORDER BY iWorkCenter, tMrp_AllocDetails{4}.iStartDate, tMrp_AllocDetails{4}.iScheduleId", dtFrom.Value, dtTo.Value, iWorkCenterId, strScheduleList,
                                                FConvert.GetSuffix(iCompanyId));
                        }
                    }
                    else
                    {
                        // Mold mode filters on iMoldId instead of the work center and also returns
                        // iMoldId; rows are still grouped by work center below.
                        strSQL = string.Format(@"SELECT iWorkCenter, iNodeNo, tMrp_AllocDetails{4}.iScheduleId, tMrp_AllocDetails{4}.iStartDate, tMrp_AllocDetails{4}.iEndDate, iEndDateMat, bConfirmed, fQty, iCal,iMoldId 
				                        FROM tMrp_AllocDetails{4} with (ReadUncommitted) 
                                        join tMrp_ProdOrder{4} with(ReadUncommitted) on tMrp_ProdOrder{4}.iScheduleId = tMrp_AllocDetails{4}.iScheduleId
                                        WHERE                         
                                        tMrp_ProdOrder{4}.iOrderStatus < 4 And isnull(bCancelled, 0) = 0 And isnull(bRollBack, 0) = 0 And
                                        iMoldId = {2}
                                        and ((tMrp_AllocDetails{4}.iStartDate between {0} AND {1}) or 
                                        (tMrp_AllocDetails{4}.iEndDate between {0} AND {1} )) {3}  
                                        ORDER BY iWorkCenter, tMrp_AllocDetails{4}.iStartDate, tMrp_AllocDetails{4}.iScheduleId", dtFrom.Value, dtTo.Value, iWorkCenterId, strScheduleList,
                                                FConvert.GetSuffix(iCompanyId));
                    }
                }
                else
                    return false;

                // Rows are consumed in query order, and each is merged into the target list.
                reader = objDB.ExecuteReader(CommandType.Text, strSQL);
                iWC = 0;
                iCal = 0;
                iMold = 0;
                iTemp = 0;
                while (reader.Read())
                {
                    // Each row becomes one time piece. objData only enters a list when its work
                    // center group has no entry for the same node and schedule id.
                    AllocationData objData = new AllocationData();
                    iWC = Convert.ToInt32(reader["iWorkCenter"].ToString());
                    if (bCheckForMold)
                        iMold = Convert.ToInt32(reader["iMoldId"].ToString());
                    iCal = Convert.ToInt32(reader["iCal"].ToString());
                    objData.iNode = Convert.ToInt32(reader["iNodeNo"].ToString());
                    objData.iScheduleId = Convert.ToInt64(reader["iScheduleId"].ToString());
                    TimeData thisTimedata = new TimeData();
                    // Start, end and material end are built as Mixed-calendar FDateTime values
                    // from the stored numbers.
                    thisTimedata.dtStart = new FDateTime(Convert.ToInt64(reader["iStartDate"]), CalendarType.Mixed);
                    thisTimedata.dtEnd = new FDateTime(Convert.ToInt64(reader["iEndDate"]), CalendarType.Mixed);
                    thisTimedata.dtEndMat = new FDateTime(Convert.ToInt64(reader["iEndDateMat"]), CalendarType.Mixed);
                    thisTimedata.fQty = Convert.ToDecimal(reader["fQty"]);
                    lstTimeDataAllocation.Add(thisTimedata);
                    objData.bConfirmed = Convert.ToBoolean(reader["bConfirmed"]);
                    objData.arrTimeData.Add(thisTimedata);
                    if (bCheckForMold)
                    {
                        // Finds the group for this work center, then the entry with the same node
                        // and schedule id. A match gets the piece appended, so an operation split
                        // into several pieces stays one entry holding several TimeData items.
                        for (iTemp = 0; iTemp < AllocationsMold.Count; iTemp++)
                        {
                            if (AllocationsMold[iTemp].iWorkCenter == iWC)
                            {
                                int iTemp1 = 0;

                                for (iTemp1 = 0; iTemp1 < AllocationsMold[iTemp].Data.Count; iTemp1++)
                                {
                                    if (AllocationsMold[iTemp].Data[iTemp1].iNode == objData.iNode && AllocationsMold[iTemp].Data[iTemp1].iScheduleId == objData.iScheduleId)
                                    {
                                        AllocationsMold[iTemp].Data[iTemp1].arrTimeData.Add(thisTimedata);
                                        break;
                                    }
                                }
                                // The inner loop only reaches Count when no entry matched.
                                if (iTemp1 == AllocationsMold[iTemp].Data.Count)
                                    AllocationsMold[iTemp].Data.Add(objData);
                                break;
                            }
                        }
                    }
                    else
                    {
                        for (iTemp = 0; iTemp < Allocations.Count; iTemp++)
                        {
                            if (Allocations[iTemp].iWorkCenter == iWC)
                            {
                                int iTemp1 = 0;

                                for (iTemp1 = 0; iTemp1 < Allocations[iTemp].Data.Count; iTemp1++)
                                {
                                    if (Allocations[iTemp].Data[iTemp1].iNode == objData.iNode && Allocations[iTemp].Data[iTemp1].iScheduleId == objData.iScheduleId)
                                    {
                                        Allocations[iTemp].Data[iTemp1].arrTimeData.Add(thisTimedata);
                                        break;
                                    }
                                }
                                if (iTemp1 == Allocations[iTemp].Data.Count)
                                    Allocations[iTemp].Data.Add(objData);
                                break;
                            }
                        }
                    }
                    // iTemp equals the list size only when the group search ran to the end without
                    // a break, meaning no group exists yet for this work center; this also holds
                    // for an empty list, where the loop never runs. With groups for work centers 2
                    // and 4, a row for 7 leaves iTemp at 2 and adds a third group.
                    if (iTemp == (bCheckForMold ? AllocationsMold.Count : Allocations.Count))
                    {
                        // A new group takes its calendar and mold id from the first row seen for
                        // its work center; later rows do not change them.
                        Allocations allocatetmp = new Allocations();
                        allocatetmp.Data = new List<AllocationData>();
                        allocatetmp.iWorkCenter = iWC;
                        allocatetmp.iCalId = iCal;
                        allocatetmp.iMoldId = iMold;
                        allocatetmp.Data.Add(objData);
                        if (bCheckForMold)
                            AllocationsMold.Add(allocatetmp);
                        else
                            Allocations.Add(allocatetmp);
                    }
                }
                // Closes the reader once every row has been merged.
                if (!reader.IsClosed)
                    reader.Close();
            }
            catch (SqlException ex)
            {
                // Database errors are logged and reported as false; rows read before the error
                // stay in the lists.
                LOGClass.LogMessage(LOGLEVEL.ERROR, this.GetType().FullName, ex.Message, ex.Source);
                Console.WriteLine("The following error occurred: {0}", ex.Message);
                return false;
            }
            finally
            {

            }
            return true;
        }

        bool IsFinished(int iNode)
        {
            // Linear scan that returns true at the first entry with the given node number.
            for (int i = 0; i < FinishedList.Count; i++)
            {
                FinishedDetails objFin = FinishedList[i];
                if (objFin.iNode == iNode)
                    return true;
            }
            return false;
        }

        /// <summary>
        ///  this function returns true, if 
        ///  this operation is need to schedule
        /// </summary>
        bool ToBeScheduled(List<RoutingDetail> lstRoutingData, int iNodeNo)
        {
            // Only the first routing row with the node number decides; a node that appears in no
            // row is scheduled.
            foreach (RoutingDetail rDetail in lstRoutingData)
            {
                if (rDetail.iNodeNo == iNodeNo)
                {
                    if (rDetail.bDontSchedule == true)
                        return false;
                    else
                        return true;
                }
            }
            return true;
        }

        /// <summary>
        /// This function returns the available slot in which the current operation fits 
        /// in the already overlapping operations time slots
        /// </summary>
        AllocationData SearchForContinuousSlotManual(int iWorkCenter, decimal dTotalQty, int iNode, int iCal, List<CapacitiesData> arrCapacities, FDateTime dtStartAfter, ref double dCooldown, double dGap, int iCompanyId)
        {
            // Searches forward from dtStartAfter for the first start where a candidate of dPre
            // hours overlaps no piece in Allocations. The candidate goes into no list, and its
            // node and schedule id are left unset. The dtStart it moves is a class field, so the
            // last start tried stays there after return.
            AllocationData finalData;
            double dPre = 0, dMaterialHrs = 0;
            // A category 0 row always overwrites usage and material hours; a category 1 row only
            // fills a value that is still zero; other categories are ignored. Rows [category 1
            // usage 4, category 0 usage 2] give 2, while [category 0 usage 0, category 1 usage 4]
            // give 4.
            foreach (CapacitiesData data in arrCapacities)
            {
                switch (data.iCategory)
                {
                    case 0:
                        dPre = data.dUsage;
                        dMaterialHrs = data.dUsageMat;
                        break;
                    case 1:
                        dPre = dPre == 0 ? data.dUsage : dPre;
                        dMaterialHrs = dMaterialHrs == 0 ? data.dUsageMat : dMaterialHrs;
                        break;
                }
            }
            // The cooldown is material hours minus usage hours, handed back through the ref
            // parameter.
            dCooldown = dMaterialHrs - dPre;
            // Hours times 3,600,000 milliseconds times 10,000 ticks per millisecond gives TimeSpan
            // ticks, so a 1.5-hour cooldown is 54,000,000,000 ticks.
            Int64 lCoolDown = (Int64)(dCooldown * 60 * 60 * 1000 * 10000);
            TimeSpan cd = new TimeSpan(lCoolDown);
            bool bFin = false;
            bool bEffectiveDateExit = false;
            SchedulingCalendar calObj = new SchedulingCalendar(iCompanyId, iCal);
            dtStart = dtStartAfter;
            #region schedule forward
            while (!bFin)
            {
                finalData = new AllocationData();
                finalData.arrTimeData.Add(new TimeData());
                finalData.iWorkCenter = iWorkCenter;
                // With m_bStaticHrs set, the quantity is the planned quantity instead of
                // dTotalQty.
                finalData.arrTimeData[0].fQty = (m_bStaticHrs) ? Convert.ToDecimal(this.dPlannedQty) : dTotalQty;
                finalData.arrTimeData[0].fCapValue = dPre;
                finalData.arrTimeData[0].dtStart = dtStart;
                // The start was stored before this call, and ForwardSchedule receives dtStart by
                // ref, so a change it makes to dtStart does not reach the candidate's start.
                finalData.arrTimeData[0].dtEnd = calObj.ForwardSchedule(iWorkCenter, ref dtStart, dPre, iCal, ref bEffectiveDateExit, iCompanyId);
                finalData.arrTimeData[0].dtEndMat = finalData.arrTimeData[0].dtEnd + cd;
                //check if there exixts any time that is already scheduled for this capacity in this time gap
                #region CalculateCapacityDetails
                foreach (TimeData objTime in finalData.arrTimeData)
                {
                    // Every group and entry in Allocations is scanned, whatever its work center. A
                    // null list exits with no conflict, so the first candidate is returned.
                    bFin = false;
                    if (Allocations == null)
                    {
                        break;
                    }
                    for (int j = 0; j < Allocations.Count; j++)
                    {
                        for (int k = 0; k < Allocations[j].Data.Count; k++)
                        {
                            for (int iTemp = 0; iTemp < Allocations[j].Data[k].arrTimeData.Count; iTemp++)
                            {
                                // An existing piece counts as overlapping when its start lies in
                                // [start, end), its end lies in (start, end], or it fully
                                // contains the candidate.
                                if ((Allocations[j].Data[k].arrTimeData[iTemp].dtStart >= objTime.dtStart &&
                                Allocations[j].Data[k].arrTimeData[iTemp].dtStart < objTime.dtEnd) ||
                                (Allocations[j].Data[k].arrTimeData[iTemp].dtEnd > objTime.dtStart
                                && Allocations[j].Data[k].arrTimeData[iTemp].dtEnd <= objTime.dtEnd) ||
                                (Allocations[j].Data[k].arrTimeData[iTemp].dtStart < objTime.dtStart
                                && Allocations[j].Data[k].arrTimeData[iTemp].dtEnd > objTime.dtEnd))
                                {
                                    // On a conflict, the next attempt starts at the overlapping
                                    // piece's end. A candidate of 10:00–12:00 against a piece of
                                    // 11:00–13:00 restarts at 13:00. Pieces of 09:00–10:00 or
                                    // 12:00–13:00 only touch it and do not conflict.
                                    dtStart = Allocations[j].Data[k].arrTimeData[iTemp].dtEnd;
                                    bFin = true;
                                    break;
                                }
                            }
                            if (bFin)
                            {
                                break;
                            }
                        }
                        if (bFin)
                        {
                            break;
                        }
                    }
                    if (bFin)
                    {
                        break;
                    }
                }
                #endregion
                // Inverts the flag: a conflict (true) becomes false so the loop runs again, and no
                // conflict becomes true so the candidate is returned.
                if (bFin)
                    bFin = false;
                else
                    bFin = true;

                if (bFin)
                {

                    return finalData;
                }
            }
            #endregion

            return null;
        }

        /// <summary>
        /// Finds where an operation of dPre hours fits among the loaded entries of iWorkCenter.
        /// Unless bAllowCapacityOrMachinePlanningManually is set, it also writes the new entry into
        /// that timeline, and the caller receives the same object. Only the first TimeData of each
        /// entry is compared. It tries before the first entry, then after a lone entry, then each
        /// gap between neighbours, and finally after the last entry. A work center with no
        /// populated group gets a new group holding only the candidate.
        /// </summary>
        AllocationData SearchForContinuousSlot(int iWorkCenter, decimal dTotalQty, int iNode, int iCal, List<CapacitiesData> arrCapacities, FDateTime dtStartAfter, ref double dCooldown, double dGap, int iCompanyId)
        {
            double dMaterialHrs = 0;
            Allocations allocation;
            AllocationData finalData = new AllocationData();
            AllocationData tempAlloc, tempAlloc1;
            bool bFinished = false;
            bool bAssign = false;
            FDateTime dtLstEndTime = new FDateTime(CalendarType.Mixed).MinValue;
            FDateTime dtLstTime = new FDateTime(CalendarType.Mixed).MinValue;
            FDateTime dtInitial, dtStartAfterOrg;
            int iTemp;
            double dPre = 0;
            // Usage and material hours follow the same category rule as the manual search:
            // category 0 overrides, and category 1 only fills zeros.
            foreach (CapacitiesData data in arrCapacities)
            {
                switch (data.iCategory)
                {
                    case 0:
                        dPre = data.dUsage;
                        dMaterialHrs = data.dUsageMat;
                        break;
                    case 1:
                        dPre = dPre == 0 ? data.dUsage : dPre;
                        dMaterialHrs = dMaterialHrs == 0 ? data.dUsageMat : dMaterialHrs;
                        break;
                }
            }
            dCooldown = dMaterialHrs - dPre;
            // Converts the cooldown hours to ticks (36,000,000,000 per hour); the result is the
            // span from end to material end.
            Int64 lCoolDown = (Int64)(dCooldown * 60 * 60 * 1000 * 10000);
            TimeSpan cd = new TimeSpan(lCoolDown);
            #region forward
            SchedulingCalendar objCalendar = new SchedulingCalendar(iCompanyId, iCal);

            // Only groups for the requested work center are examined. The first such group with
            // entries decides the result, because every branch inside it returns.
            for (int i = 0; i < Allocations.Count; i++)
            {
                allocation = Allocations[i];
                if (allocation.iWorkCenter != iWorkCenter)
                {
                    continue;
                }

                if (allocation.Data != null && allocation.Data.Count > 0)
                {
                    bFinished = true;
                    dtInitial = new FDateTime(CalendarType.Mixed).MinValue;
                    // Keeps a copy of the requested start, because ForwardSchedule takes
                    // dtStartAfter by ref and the next placement must begin from the original
                    // value.
                    dtStartAfterOrg = new FDateTime(dtStartAfter.Value, CalendarType.Mixed);

                    #region schedule before the first datapoint
                    finalData = new AllocationData();
                    finalData.arrTimeData.Add(new TimeData());
                    finalData.iWorkCenter = iWorkCenter;
                    finalData.arrTimeData[0].fQty = (m_bStaticHrs) ? Convert.ToDecimal(this.dPlannedQty) : dTotalQty;
                    finalData.arrTimeData[0].fCapValue = dPre;
                    finalData.arrTimeData[0].dtStart = dtStartAfter;
                    finalData.arrTimeData[0].dtEnd = objCalendar.ForwardSchedule(iWorkCenter, ref dtStartAfter, dPre, iCal, ref bAssign, iCompanyId);
                    finalData.arrTimeData[0].dtEndMat = finalData.arrTimeData[0].dtEnd + cd;
                    dtLstTime = new FDateTime(CalendarType.Mixed).MinValue;
                    // dtInitial and dtLstTime were both just set to MinValue, so this picks
                    // dtStartAfter, read after ForwardSchedule may have moved it.
                    finalData.arrTimeData[0].dtStart = dtInitial != new FDateTime(CalendarType.Mixed).MinValue ? dtInitial :
                        dtLstTime != new FDateTime(CalendarType.Mixed).MinValue ? dtLstTime : dtStartAfter;
                    finalData.iScheduleId = 0;
                    finalData.iNode = iNode;
                    if (!m_objMrpPref.bAllowCapacityOrMachinePlanningManually)
                    {
                        // If the operation ends by the time the first entry starts, it goes in
                        // front. This test is skipped when manual capacity planning is allowed.
                        if (finalData.arrTimeData[0].dtEnd <= allocation.Data[0].arrTimeData[0].dtStart)
                        {
                            allocation.Data.Insert(0, finalData);
                            Allocations.Add(allocation);
                            return finalData;
                        }
                    }
                    // Restores the requested start before the next placement is tried.
                    dtStartAfter = dtStartAfterOrg;
                    #endregion

                    #region when there is only one datapoint
                    // With a single entry, the front placement is tested again, now regardless of
                    // the manual-planning setting. Otherwise the operation starts at the later of
                    // the entry's end and the requested start, and goes after it.
                    if (allocation.Data.Count == 1)
                    {
                        tempAlloc = allocation.Data[0];
                        dtInitial = new FDateTime(CalendarType.Mixed).MinValue;
                        dtLstEndTime = objCalendar.ForwardSchedule(iWorkCenter, ref dtStartAfter, dPre, iCal, ref bAssign, iCompanyId);
                        if (dtLstEndTime <= tempAlloc.arrTimeData[0].dtStart)
                        {
                            finalData = new AllocationData();
                            finalData.arrTimeData.Add(new TimeData());
                            finalData.iWorkCenter = iWorkCenter;
                            finalData.arrTimeData[0].fQty = (m_bStaticHrs) ? Convert.ToDecimal(this.dPlannedQty) : dTotalQty;
                            finalData.arrTimeData[0].fCapValue = dPre;
                            finalData.arrTimeData[0].dtStart = dtStartAfter;
                            finalData.arrTimeData[0].dtEnd = dtLstEndTime;
                            finalData.arrTimeData[0].dtEndMat = finalData.arrTimeData[0].dtEnd + cd;
                            finalData.iScheduleId = 0;
                            finalData.iNode = iNode;
                            if (!m_objMrpPref.bAllowCapacityOrMachinePlanningManually)
                                allocation.Data.Insert(0, finalData);
                            return finalData;
                        }

                        dtStartAfter = tempAlloc.arrTimeData[0].dtEnd > dtStartAfter ? tempAlloc.arrTimeData[0].dtEnd : dtStartAfter;
                        finalData = new AllocationData();
                        finalData.arrTimeData.Add(new TimeData());
                        finalData.iWorkCenter = iWorkCenter;
                        finalData.arrTimeData[0].fQty = (m_bStaticHrs) ? Convert.ToDecimal(this.dPlannedQty) : dTotalQty;
                        finalData.arrTimeData[0].fCapValue = dPre;
                        finalData.arrTimeData[0].dtStart = tempAlloc.arrTimeData[0].dtEnd > dtStartAfter ? tempAlloc.arrTimeData[0].dtEnd : dtStartAfter;
                        finalData.arrTimeData[0].dtEnd = objCalendar.ForwardSchedule(iWorkCenter, ref dtStartAfter, dPre, iCal, ref bAssign, iCompanyId);
                        finalData.arrTimeData[0].dtEndMat = finalData.arrTimeData[0].dtEnd + cd;
                        // The start is taken again after ForwardSchedule, which receives
                        // dtStartAfter by ref.
                        finalData.arrTimeData[0].dtStart = dtStartAfter;
                        finalData.iScheduleId = 0;
                        finalData.iNode = iNode;
                        if (!m_objMrpPref.bAllowCapacityOrMachinePlanningManually)
                            allocation.Data.Add(finalData);
                        return finalData;
                    }
                    #endregion

                    #region when there is more then one datapoint
                    // Walks neighbouring pairs, raising the start to at least the current entry's
                    // end, and inserts between the pair when the end is no later than the next
                    // entry's start. With entries of 08:00–10:00 and 12:00–14:00 and one hour
                    // needed from 09:00, the start becomes 10:00; if ForwardSchedule returns
                    // 11:00, the entry goes in at index 1.
                    for (iTemp = 0; iTemp < allocation.Data.Count - 1; ++iTemp)
                    {
                        tempAlloc = allocation.Data[iTemp];
                        tempAlloc1 = allocation.Data[iTemp + 1];
                        dtStartAfter = ((dtStartAfter > tempAlloc.arrTimeData[0].dtEnd) ? dtStartAfter : tempAlloc.arrTimeData[0].dtEnd);
                        dtLstEndTime = objCalendar.ForwardSchedule(iWorkCenter, ref dtStartAfter, dPre, iCal, ref bAssign, iCompanyId);
                        dtLstTime = new FDateTime(CalendarType.Mixed).MinValue;
                        if (dtLstEndTime <= tempAlloc1.arrTimeData[0].dtStart)
                        {
                            finalData = new AllocationData();
                            finalData.arrTimeData.Add(new TimeData());
                            finalData.iWorkCenter = iWorkCenter;
                            finalData.arrTimeData[0].fQty = (m_bStaticHrs) ? Convert.ToDecimal(this.dPlannedQty) : dTotalQty;
                            finalData.arrTimeData[0].fCapValue = dPre;
                            finalData.arrTimeData[0].dtStart = dtStartAfter;
                            finalData.arrTimeData[0].dtEnd = dtLstEndTime;
                            finalData.arrTimeData[0].dtEndMat = finalData.arrTimeData[0].dtEnd + cd;
                            finalData.iScheduleId = 0;
                            finalData.iNode = iNode;
                            if (!m_objMrpPref.bAllowCapacityOrMachinePlanningManually)
                                allocation.Data.Insert(iTemp + 1, finalData);
                            return finalData;
                        }

                        #region schedul at the last
                        // On the last pair with no gap found, a start lying inside the last entry
                        // moves to that entry's end, and the operation is appended. This branch
                        // reuses the candidate object built for the front placement and overwrites
                        // its fields.
                        if (iTemp == allocation.Data.Count - 2)
                        {
                            if (dtStartAfter >= tempAlloc1.arrTimeData[0].dtStart && dtStartAfter <= tempAlloc1.arrTimeData[0].dtEnd)
                                dtStartAfter = tempAlloc1.arrTimeData[0].dtEnd;
                            dtLstEndTime = objCalendar.ForwardSchedule(iWorkCenter, ref dtStartAfter, dPre, iCal, ref bAssign, iCompanyId);
                            finalData.iWorkCenter = iWorkCenter;
                            finalData.arrTimeData[0].fQty = (m_bStaticHrs) ? Convert.ToDecimal(this.dPlannedQty) : dTotalQty;
                            finalData.arrTimeData[0].fCapValue = dPre;
                            finalData.arrTimeData[0].dtEnd = dtLstEndTime;
                            finalData.arrTimeData[0].dtEndMat = finalData.arrTimeData[0].dtEnd + cd;
                            finalData.arrTimeData[0].dtStart = dtStartAfter;
                            finalData.iScheduleId = 0;
                            finalData.iNode = iNode;
                            // The entry goes in after the last existing entry.
                            if (!m_objMrpPref.bAllowCapacityOrMachinePlanningManually)
                                allocation.Data.Add(finalData);
                            return finalData;
                        }
                        #endregion
                    }
                    #endregion
                }
            }
            #endregion

            #region create new capacity timings
            // Reached when no group for the work center had entries. A new group holding only this
            // candidate is built and kept in Allocations unless manual planning is allowed; its
            // calendar and mold ids are not set here.
            if (Allocations.Count == 0 || bFinished == false)
            {
                Allocations tAlloc = new Allocations();
                tAlloc.iWorkCenter = iWorkCenter;
                tAlloc.Data = new List<AllocationData>();
                finalData = new AllocationData();
                finalData.arrTimeData.Add(new TimeData());
                finalData.iWorkCenter = iWorkCenter;
                finalData.arrTimeData[0].dtStart = dtStartAfter;
                finalData.arrTimeData[0].dtEnd = objCalendar.ForwardSchedule(iWorkCenter, ref dtStartAfter, dPre, iCal, ref bAssign, iCompanyId);
                finalData.arrTimeData[0].dtEndMat = finalData.arrTimeData[0].dtEnd + cd;
                finalData.arrTimeData[0].fQty = (m_bStaticHrs) ? Convert.ToDecimal(this.dPlannedQty) : dTotalQty;
                finalData.arrTimeData[0].fCapValue = dPre;
                finalData.arrTimeData[0].dtStart = dtStartAfter;
                finalData.iScheduleId = 0;
                finalData.iNode = iNode;
                tAlloc.Data.Add(finalData);
                if (!m_objMrpPref.bAllowCapacityOrMachinePlanningManually)
                    Allocations.Add(tAlloc);
                return finalData;
            }
            #endregion
            return null;
        }

    }
}
