/*
 * Saves re-planned production schedules and supports the re-planning step that produces them.
 * SaveReSchedule and SaveReScheduleReWork walk lists of schedule-result arrays paired by index
 * with hierarchy arrays, all inside one transaction per call. A result with no schedule id yet is
 * created through SaveSchedule or SaveScheduleShiftWise; an existing one has its allocation header
 * stamped and its allocation details rewritten, and production order rows get routing, dates and
 * due-date overrun flags. RePlanOrderCheckScheduleFwd sets static flags on CalendarStaticMethods
 * around ScheduleTheHierarchy, then deletes the schedules it collected and hands back the
 * collected results with work center names filled in. VerifyRouting checks routings through a
 * stored procedure, and GetProcesWiseNodeStatus compares a production order's routing nodes with
 * the nodes held in the temp allocation table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.Practices.EnterpriseLibrary.Data;
using  Focus.DatabaseFactory;
using  Focus.Common.DataStructs;
using DravaTra.DataStructs;
using DravaTra.DataStructs.Utilities;
using System.Data.SqlClient;
using Focus.MRP.DataStructs;
using Focus.QC.BL;
using Focus.TranSettings.DataStructs;
using static DravaTra.BL.MRPBL;


namespace DravaTra.BL
{
    #region :---- Advance Scheduling ----:

     /// <summary>
     /// Class AdvanceScheduling
     /// </summary>
    public partial class AdvanceScheduling
    {

        /// <summary>
        /// Saves the re schedule.
        /// </summary>
        /// <param name="lst_ScheduleResult">The LST schedule result.</param>
        /// <param name="lstHierarchy">The LST hierarchy.</param>
        /// <param name="iLoginId">The i login id.</param>
        /// <param name="bFromInsertSchedule">if set to <c>true</c> [b from insert schedule].</param>
        /// <param name="iCompanyId">The i company id.</param>
        /// <param name="sRemarks">The s remarks.</param>
        /// <param name="bAllowUserToHoldProdOrder">if set to <c>true</c> [b allow user to hold prod order].</param>
        /// <param name="bShiftWise">if set to <c>true</c> [b shift wise].</param>
        /// <returns><c>true</c> if the schedules are saved, <c>false</c> otherwise.</returns>
        public bool SaveReSchedule(List<_ScheduleResult[]> lst_ScheduleResult, List<Hierarchy[]> lstHierarchy, int iLoginId, bool bFromInsertSchedule, int iCompanyId, string sRemarks, bool bAllowUserToHoldProdOrder, bool bShiftWise = false)
        {
            // A null list returns false before any connection is opened. lstHierarchy is read at
            // the same index as lst_ScheduleResult, so it needs at least as many entries.
            if (lst_ScheduleResult == null)
                return false;

            Database oDatabase = null;
            DbTransaction trans = null;
            DbCommand cmd = null;
            DbConnection connection = null;

            // The connection is opened and the transaction begun before the try block, so a
            // failure here reaches the caller as an exception instead of a false result.
            oDatabase = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            connection = oDatabase.CreateConnection();
            connection.Open();
            trans = connection.BeginTransaction();
            int i_RowsAfftected = 0;
            Int64 iScheduleID = 0;

            try
            {
                string sCommand = string.Empty;
                string sNodes = string.Empty;
                _ScheduleResult[] oScheduleResult = null;
                Hierarchy[] oHierarchy = null;

                // The outer loop walks the groups and the inner loop walks each schedule result in
                // a group. The group's hierarchy array is read again for every result, so all
                // results of one group see the same hierarchy.
                for (int iScheduleCountObject = 0; iScheduleCountObject < lst_ScheduleResult.Count; iScheduleCountObject++)
                {
                    for (int iScheduleCount = 0; iScheduleCount < lst_ScheduleResult[iScheduleCountObject].Length; iScheduleCount++)
                    {
                        bool bExceeds = false;
                        i_RowsAfftected = 0;

                        oScheduleResult = lst_ScheduleResult[iScheduleCountObject];
                        oHierarchy = lstHierarchy[iScheduleCountObject];

                        iScheduleID = oScheduleResult[iScheduleCount].iScheduleId;

                        // An id below 1 means the result has not been stored yet (add mode). Any
                        // id of 1 or more takes the edit path below.
                        if (iScheduleID < 1)
                        {
                            //Add Mode
                            Int64 iRet = 0;
                            // bShiftWise picks which saver creates the schedule. The id it returns
                            // is written into the matching production orders as their iScheduleId.
                            if( !bShiftWise)
                                iRet = SaveSchedule(oScheduleResult[iScheduleCount], iLoginId, iCompanyId, null, null, null);
                            else
                                iRet = SaveScheduleShiftWise(oScheduleResult[iScheduleCount], iLoginId, iCompanyId, null, null, null);


                            #region Update Routing in Prod Order and Schedule ID also
                            // Every hierarchy entry is visited, but only entries whose production
                            // order matches the current result are updated. This gives one UPDATE
                            // per matching entry.
                            for (int iCount = 0; iCount < oHierarchy.Length; iCount++)
                            {
                                bExceeds = false;


                                if (oScheduleResult[iScheduleCount].iProdOrderId != oHierarchy[iCount].iProdOrderId)
                                    continue;

                                #region Schedule Exceed Due date
                                // Only root entries (iParentRoutingId of 0) are checked against
                                // their due date. Child entries always get bScheduleExceed = 0.
                                if (oHierarchy[iCount].iParentRoutingId == 0)
                                {
                                    // The planned end and the due date are both compared as
                                    // FDateTime values, with the due date taken in the Gregorian
                                    // calendar.
                                    if (oHierarchy[iCount].dtEnd.Value > new FDateTime(oHierarchy[iCount].DueDate, CalendarType.Gregorian).Value)
                                        bExceeds = true;
                                }
                                #endregion

                                // Remarks reach the row only through the @sRemarks parameter,
                                // because argument {1} is never placed in the text. The CASE only
                                // overwrites iDueDate for child entries. For example, with
                                // iParentRoutingId = 7 and DueDate equal to DateTime.MinValue,
                                // iDueDate becomes the integer date of dtStart, while a root entry
                                // keeps its stored due date. bRescheduled is set to 0 in add mode.
                                // iStartDate and iEndDate come from the result's dtOther and
                                // dtFinish, and {9} is the company suffix of the table name.
                                sCommand = string.Format(
                                @"Update tMrp_ProdOrder{9} Set iRoutingId = {0},sRemarks = @sRemarks ,bRescheduled = 0
                                , bScheduleExceed = {2}
                                ,iDueDate=Case when {5}> 0 then {6} Else iDueDate End,iScheduleId = {8},iLastOrderStartDate = {3},
                                iLastOrderEndDate ={4},iStartDate={10},iEndDate={11} where iProdOrderId = {7}",
                            oHierarchy[iCount].iRoutingId,
                            sRemarks,
                            bExceeds ? 1 : 0,
                            oHierarchy[iCount].dtStart.Value, oHierarchy[iCount].dtEnd.Value,oHierarchy[iCount].iParentRoutingId,
                            Date.DateToInt(oHierarchy[iCount].DueDate == DateTime.MinValue ? oHierarchy[iCount].dtStart.DateTime : oHierarchy[iCount].DueDate),
                            oHierarchy[iCount].iProdOrderId, iRet,FConvert.GetSuffix(iCompanyId),
                            oScheduleResult[iScheduleCount].dtOther.Value, oScheduleResult[iScheduleCount].dtFinish.Value);

                                cmd = oDatabase.GetSqlStringCommand(sCommand);
                                // Each iteration builds a new command, so the parameter is added
                                // each time. A null remark is stored as an empty string.
                                oDatabase.AddInParameter(cmd, "@sRemarks", DbType.String, sRemarks ?? string.Empty);
                                // The update runs inside the shared transaction, so it is undone
                                // if any later step fails.
                                i_RowsAfftected = Convert.ToInt32(oDatabase.ExecuteNonQuery(cmd, trans));
                            }
                            #endregion
                        }
                        else
                        {
                            // Edit mode: the allocation header is stamped with the result's
                            // routing, today's Gregorian date, the current time and the login.
                            sCommand = string.Format("Update tMrp_AllocHeader{5} Set iRoutingId = {0}, iDate = {1}, iTime={2}, iLoginId={3} where iScheduleId={4}", oScheduleResult[iScheduleCount].iRoutingId, new Date().GetToday(CalendarType.Gregorian).Value, Time.Now.Value, iLoginId, iScheduleID, FConvert.GetSuffix(iCompanyId));
                            cmd = oDatabase.GetSqlStringCommand(sCommand);
                            i_RowsAfftected = Convert.ToInt32(oDatabase.ExecuteNonQuery(cmd, trans));

                            // The hold path is taken only when the flag is on and only for the
                            // first group. Results of every other group take the else branch and
                            // have their details fully replaced.
                            if (bAllowUserToHoldProdOrder && iScheduleCountObject==0)
                            {
                                //frist get the nodes which need to be saved or use contains with temp table
                                sCommand = string.Format(@"select iNodeNo from tMrp_AllocDetailsTemp where iScheduleId={0}", iScheduleID);

                                cmd = oDatabase.GetSqlStringCommand(sCommand);
                                // Reads the node numbers recorded for this schedule in
                                // tMrp_AllocDetailsTemp. Below, only allocations for nodes in this
                                // list are inserted.
                                IDataReader oReader = oDatabase.ExecuteReader(cmd);
                                List<int> oTemp = new List<int>();
                                while (oReader.Read())
                                {
                                    oTemp.Add(Convert.ToInt32(oReader[0]));
                                }
                                oReader.Close();
                                if (iScheduleID < 1)
                                {
                                    break;
                                }
                                // Nothing is deleted from tMrp_AllocDetails on this path, so
                                // inserted rows are added to whatever the schedule already holds.
                                // Each node, capacity and time slot whose node appears in oTemp
                                // produces one row, marked bConfirmed = 1.
                                foreach (NodeCapacitiesData Cap in oScheduleResult[iScheduleCount].CapAlloc)
                                {
                                    foreach (CapacitiesData Capacity in Cap.arrCapacities)
                                    {
                                        for (int iCount = 0; iCount < Capacity.arrTimeData.Length; iCount++)
                                        {
                                            if (oTemp.Contains(Cap.iNodeId))
                                            {
                                                sCommand = string.Format(
                                                    @"insert into tMrp_AllocDetails{10}(iScheduleId, iWorkCenter, iNodeNo, iCapacity, iStartDate, iEndDate, iEndDateMat, fCapValue, fQty, iCal, bConfirmed) 
								                                              values({0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8},{9},1)",
                                                iScheduleID, Capacity.iWorkCenter, Cap.iNodeId, Capacity.iCapacity, Capacity.arrTimeData[iCount].dtStart.Value, Capacity.arrTimeData[iCount].dtEnd.Value, Capacity.arrTimeData[iCount].dtEndMat.Value,
                                                Capacity.arrTimeData[iCount].fCapValue, Capacity.arrTimeData[iCount].fQty, Capacity.iCalendar,FConvert.GetSuffix(iCompanyId));

                                                cmd = oDatabase.GetSqlStringCommand(sCommand);
                                                oDatabase.ExecuteNonQuery(cmd, trans);
                                            }
                                        }
                                    }
                                }
                                if (bAllowUserToHoldProdOrder )
                                {//temporary added for production order with user to hold saving in scheduling
                                    // A single text batch removes the schedule's temp rows and
                                    // clears bHold on the production order and on its time-tracker
                                    // rows. Both use the production order id of the current
                                    // result.
                                    sCommand = string.Format(
                                    @"Delete From tMrp_AllocDetailsTemp where iScheduleId={0}
                                                           update M_ProductionOrder set bHold=0 where ID={1}
                                                           update mExt_ProcessTimeTracker  set bHold=0 where iProductionOrderId={1} ",
                                   iScheduleID,oScheduleResult[iScheduleCount].iProdOrderId);

                                    cmd = oDatabase.GetSqlStringCommand(sCommand);
                                    i_RowsAfftected = Convert.ToInt32(oDatabase.ExecuteNonQuery(cmd, trans));
                                }
                            }
                            else
                            {                                
                                // Every detail row of the schedule is deleted first and then
                                // rebuilt from CapAlloc, so the stored details end up matching
                                // this result exactly.
                                sCommand = string.Format(@"Delete From tMrp_AllocDetails{1} where iScheduleId={0}", iScheduleID,FConvert.GetSuffix(iCompanyId));

                                cmd = oDatabase.GetSqlStringCommand(sCommand);
                                i_RowsAfftected = Convert.ToInt32(oDatabase.ExecuteNonQuery(cmd, trans));                           
                                if (iScheduleID < 1)
                                {
                                    break;
                                }
                                // Writes one row per time slot. For example, two nodes with one
                                // capacity each and three slots per capacity give six inserted
                                // rows, all marked bConfirmed = 1.
                                foreach (NodeCapacitiesData Cap in oScheduleResult[iScheduleCount].CapAlloc)
                                {
                                    foreach (CapacitiesData Capacity in Cap.arrCapacities)
                                    {
                                        for (int iCount = 0; iCount < Capacity.arrTimeData.Length; iCount++)
                                        {
                                            sCommand = string.Format(
                                                @"insert into tMrp_AllocDetails{10}(iScheduleId, iWorkCenter, iNodeNo, iCapacity, iStartDate, iEndDate, iEndDateMat, fCapValue, fQty, iCal, bConfirmed) 
								                                              values({0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8},{9},1)",
                                            iScheduleID, Capacity.iWorkCenter, Cap.iNodeId, Capacity.iCapacity, Capacity.arrTimeData[iCount].dtStart.Value, Capacity.arrTimeData[iCount].dtEnd.Value,
                                            Capacity.arrTimeData[iCount].dtEndMat.Value, Capacity.arrTimeData[iCount].fCapValue, Capacity.arrTimeData[iCount].fQty,
                                            Capacity.iCalendar,FConvert.GetSuffix(iCompanyId));

                                            cmd = oDatabase.GetSqlStringCommand(sCommand);
                                            oDatabase.ExecuteNonQuery(cmd, trans);
                                        }
                                    }
                                }
                            }

                            #region  Update in Prod Order Headers
                            bExceeds = false;
                            // Entries are matched by schedule id here, not by production order.
                            // The UPDATE's WHERE clause also filters on iScheduleId, so every
                            // production order on that schedule is written for each matching
                            // entry. When several entries share the schedule, the last one's
                            // values remain.
                            for (int iCount = 0; iCount < oHierarchy.Length; iCount++)
                            {
                                bExceeds = false;

                                if (iScheduleID != oHierarchy[iCount].iScheduleId)
                                    continue;

                                #region Schedule Exceed Due date
                                if (oHierarchy[iCount].iParentRoutingId == 0)
                                {
                                    if (oHierarchy[iCount].dtEnd.Value > new FDateTime(oHierarchy[iCount].DueDate, CalendarType.Gregorian).Value)
                                        bExceeds = true;
                                }
                                #endregion

                                // Unlike add mode, bRescheduled is set to 1. iStartDate and
                                // iEndDate come from the hierarchy's dtStart and dtEnd. The
                                // previous dates (oldStartDate and oldEndDate) are kept as quoted
                                // values in iLastOrderStartDate and iLastOrderEndDate. The
                                // due-date CASE and the overrun flag behave as in add mode.
                                sCommand = string.Format(
                                @"Update tMrp_ProdOrder{10} Set iRoutingId = {0},sRemarks = @sRemarks ,bRescheduled = 1
                                , bScheduleExceed = {2}, iStartDate={3},iEndDate={4}
                                ,iDueDate=Case when {5}> 0 then {6} Else iDueDate End,iLastOrderStartDate = '{8}',iLastOrderEndDate ='{9}' where iScheduleId = {7}",
                                oHierarchy[iCount].iRoutingId,
                                sRemarks,
                                bExceeds ? 1 : 0,
                                oHierarchy[iCount].dtStart.Value, oHierarchy[iCount].dtEnd.Value,oHierarchy[iCount].iParentRoutingId,
                                Date.DateToInt(oHierarchy[iCount].DueDate == DateTime.MinValue ? oHierarchy[iCount].dtStart.DateTime : oHierarchy[iCount].DueDate), iScheduleID,
                                new FDateTime(oHierarchy[iCount].oldStartDate, CalendarType.Gregorian).Value,
                                new FDateTime(oHierarchy[iCount].oldEndDate, CalendarType.Gregorian).Value,FConvert.GetSuffix(iCompanyId));

                                cmd = oDatabase.GetSqlStringCommand(sCommand);
                                oDatabase.AddInParameter(cmd, "@sRemarks", DbType.String, sRemarks ?? string.Empty);
                                i_RowsAfftected = Convert.ToInt32(oDatabase.ExecuteNonQuery(cmd, trans));
                            }

                            #endregion
                        }//else
                    }
                }
                // The commit happens only after every group has been processed, so one failing
                // statement rolls back the whole batch.
                trans.Commit();
            }
            catch (SqlException sqlex)
            {
                // SQL errors and other exceptions are handled the same way: the message is logged,
                // the transaction is rolled back and false is returned.
                LOGClass.LogMessage(0, GetType().FullName, sqlex.Message, sqlex.Source);
                trans.Rollback();
                return false;
            }
            catch (Exception ex)
            {
                LOGClass.LogMessage(0, GetType().FullName, ex.Message, ex.Source);
                trans.Rollback();
                return false;
            }
            finally
            {
                // The connection is closed on every path, including after a rollback or an early
                // return from a catch block.
                connection.Close();
            }
            return true;
        }//SaveReSchedule()


        /// <summary>
        /// Saves the re schedule re work.
        /// </summary>
        /// <param name="lst_ScheduleResult">The LST schedule result.</param>
        /// <param name="lstHierarchy">The LST hierarchy.</param>
        /// <param name="iLoginId">The i login id.</param>
        /// <param name="iCompanyId">The i company id.</param>
        /// <param name="sRemarks">The s remarks.</param>
        /// <param name="arrScheduleObject">The arr schedule object.</param>
        /// <param name="bShiftWise">if set to <c>true</c> [b shift wise].</param>
        /// <returns><c>true</c> if the schedules are saved, <c>false</c> otherwise.</returns>
        public bool SaveReScheduleReWork(List<_ScheduleResult[]> lst_ScheduleResult, List<Hierarchy[]> lstHierarchy, int iLoginId, int iCompanyId, string sRemarks, ref object[] arrScheduleObject, bool bShiftWise = false)
        {
            // Same guard as SaveReSchedule. lstHierarchy is indexed alongside the results,
            // although its entries are not used further here.
            if (lst_ScheduleResult == null)
                return false;

            Database oDatabase = null;
            DbTransaction trans = null;
            DbCommand cmd = null;
            DbConnection connection = null;

            oDatabase = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            connection = oDatabase.CreateConnection();
            connection.Open();
            trans = connection.BeginTransaction();
            Int64 iScheduleID = 0;

            try
            {
                string sCommand = string.Empty;
                string sNodes = string.Empty;
                _ScheduleResult[] oScheduleResult = null;
                Hierarchy[] oHierarchy = null;

                // Within each group, only the first result decides the mode and supplies the data.
                // An empty group array throws at index 0, which rolls back the transaction and
                // returns false.
                for (int iScheduleCountObject = 0; iScheduleCountObject < lst_ScheduleResult.Count; iScheduleCountObject++)
                {
                    oScheduleResult = lst_ScheduleResult[iScheduleCountObject];
                    oHierarchy = lstHierarchy[iScheduleCountObject];

                    iScheduleID = oScheduleResult[0].iScheduleId;
                    int iCount = -1;
                    // In add mode the loop always stops after the first result, so only one
                    // schedule is created per group. Its id, start (dtOther), finish (dtFinish)
                    // and routing go into slots 0 to 3 of arrScheduleObject. The array must
                    // therefore hold at least four items, and a later group overwrites the values
                    // of an earlier one. No production order rows are updated in this method.
                    if (iScheduleID < 1)
                    {
                        //Add Mode
                        for (int iScheduleCount = 0; iScheduleCount < oScheduleResult.Length; iScheduleCount++)
                        {
                            Int64 iRet = 0;
                             if( !bShiftWise)
                                 iRet = SaveSchedule(oScheduleResult[iScheduleCount], iLoginId, iCompanyId, null, null, null);
                             else
                                 iRet = SaveScheduleShiftWise(oScheduleResult[iScheduleCount], iLoginId, iCompanyId, null, null, null);

                            iScheduleID = iRet;
                            arrScheduleObject[0] = iRet;
                            arrScheduleObject[1] = oScheduleResult[iScheduleCount].dtOther.Value;
                            arrScheduleObject[2] = oScheduleResult[iScheduleCount].dtFinish.Value;
                            arrScheduleObject[3] = oScheduleResult[iScheduleCount].iRoutingId;
                            break;
                        }
                    }
                    else
                    {
                        // As in SaveReSchedule, these statements use the company-suffixed table names.
                        sCommand = string.Format("Update tMrp_AllocHeader{5} Set iRoutingId = {0}, iDate = {1}, iTime={2}, iLoginId={3} where iScheduleId={4}", oScheduleResult[0].iRoutingId, new Date().GetToday(CalendarType.Gregorian).Value, Time.Now.Value, iLoginId, iScheduleID, FConvert.GetSuffix(iCompanyId));
                        cmd = oDatabase.GetSqlStringCommand(sCommand);
                        iCount = Convert.ToInt32(oDatabase.ExecuteNonQuery(cmd, trans));


                        // The existing allocation details are removed and then rebuilt from the
                        // first result's CapAlloc, with one row per time slot, as in
                        // SaveReSchedule.
                        sCommand = string.Format("Delete From tMrp_AllocDetails{1} where iScheduleId={0}", iScheduleID, FConvert.GetSuffix(iCompanyId));
                        cmd = oDatabase.GetSqlStringCommand(sCommand);
                        iCount = Convert.ToInt32(oDatabase.ExecuteNonQuery(cmd, trans));

                        if (iScheduleID < 1)
                        {
                            break;
                        }
                        foreach (NodeCapacitiesData Cap in oScheduleResult[0].CapAlloc)
                        {
                            foreach (CapacitiesData Capacity in Cap.arrCapacities)
                            {
                                for (int i = 0; i < Capacity.arrTimeData.Length; i++)
                                {
                                    sCommand = string.Format(
                                            @"insert into tMrp_AllocDetails{10}(iScheduleId, iWorkCenter, iNodeNo, iCapacity, iStartDate, iEndDate, iEndDateMat, fCapValue, fQty, iCal, bConfirmed) 
								                                              values({0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8},{9},1)",
                                        iScheduleID, Capacity.iWorkCenter, Cap.iNodeId, Capacity.iCapacity, Capacity.arrTimeData[i].dtStart.Value, Capacity.arrTimeData[i].dtEnd.Value, Capacity.arrTimeData[i].dtEndMat.Value,
                                        Capacity.arrTimeData[i].fCapValue, Capacity.arrTimeData[i].fQty, Capacity.iCalendar, FConvert.GetSuffix(iCompanyId));

                                    cmd = oDatabase.GetSqlStringCommand(sCommand);
                                    oDatabase.ExecuteNonQuery(cmd, trans);
                                }
                            }
                        }
                    }
                }
                // One commit covers every group. Any exception rolls everything back.
                trans.Commit();
            }
            catch (SqlException sqlex)
            {
                LOGClass.LogMessage(0, GetType().FullName, sqlex.Message, sqlex.Source);
                trans.Rollback();
                return false;
            }
            catch (Exception ex)
            {
                LOGClass.LogMessage(0, GetType().FullName, ex.Message, ex.Source);
                trans.Rollback();
                return false;
            }
            finally
            {
                connection.Close();
            }
            return true;
        }//SaveReScheduleReWork() 

        /// <summary>
        /// Fills the name of the work center.
        /// </summary>
        /// <param name="lst_ScheduleResult">The LST schedule result.</param>
        /// <param name="iCompanyId">The i company id.</param>
        private void FillWorkCenterName(ref List<_ScheduleResult> lst_ScheduleResult, int iCompanyId)
        { 
            // Runs one scalar query per capacity entry, looking up the name by iWorkCenter. A
            // missing row becomes an empty string through Convert.ToString. Exceptions are
            // swallowed, so names filled before a failure stay set and the rest stay unchanged.
            try
            {
                Database oDatabase = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);

                for (int i = 0; i < lst_ScheduleResult.Count; i++)
                {
                    for (int j = 0; j < lst_ScheduleResult[i].CapAlloc.Length; j++)
                    {
                        for (int k = 0; k < lst_ScheduleResult[i].CapAlloc[j].arrCapacities.Count; k++)
                        {
                            lst_ScheduleResult[i].CapAlloc[j].arrCapacities[k].sWorkCenterName = Convert.ToString(
                                oDatabase.ExecuteScalar(CommandType.Text,
                                string.Format("Select sName From mMRP_WorkCenter where iMasterId = {0}", lst_ScheduleResult[i].CapAlloc[j].arrCapacities[k].iWorkCenter)));
                        }
                    }
                }
            }
            catch(Exception ex) 
            {
            }
        }


        /// <summary>
        /// Re-Plans the order check schedule FWD.
        /// </summary>
        /// <param name="arr">The arr.</param>
        /// <param name="InsertAfterDateTime">The insert after date time.</param>
        /// <param name="iCoId">The i co id.</param>
        /// <param name="strScheduleList">The string schedule list.</param>
        /// <param name="lst_ScheduleResult">The LST schedule result.</param>
        /// <returns>_ScheduleResult.</returns>
        public _ScheduleResult RePlanOrderCheckScheduleFwd(Hierarchy[] arr, Focus.Common.DataStructs.FDateTime InsertAfterDateTime, int iCoId, string strScheduleList, ref List<_ScheduleResult> lst_ScheduleResult)
        {
            try
            {
                
                // These static fields are read by the calendar code while ScheduleTheHierarchy
                // runs. They are shared by every caller in the process, so they are reset right
                // after the call and again in the catch block.
                DravaTra.DataStructs.CalendarStaticMethods.m_bFromReplan = true;
                DravaTra.DataStructs.CalendarStaticMethods.m_strScheduleList = strScheduleList;

                _ScheduleResult arr_ScheduleResult = ScheduleTheHierarchy(arr, InsertAfterDateTime, iCoId, true, false);

                DravaTra.DataStructs.CalendarStaticMethods.m_bFromReplan = false;
                DravaTra.DataStructs.CalendarStaticMethods.m_strScheduleList = "";

                // Each schedule id that the calendar code collected during the run is deleted one
                // by one for this company.
                if (DravaTra.DataStructs.CalendarStaticMethods.m_lstSchedules.Count > 0)
                {
                    for (int iCount = 0; iCount < DravaTra.DataStructs.CalendarStaticMethods.m_lstSchedules.Count; iCount++)
                    {
                        DeleteSchedule(DravaTra.DataStructs.CalendarStaticMethods.m_lstSchedules[iCount], iCoId);
                    }
                }

                // The collected results are appended to the caller's list rather than replacing
                // it. The static lists are then cleared so the next run starts empty.
                lst_ScheduleResult.AddRange(DravaTra.DataStructs.CalendarStaticMethods.m_lst_ScheduleResult);
                DravaTra.DataStructs.CalendarStaticMethods.m_lstSchedules.Clear();
                DravaTra.DataStructs.CalendarStaticMethods.m_lst_ScheduleResult.Clear();
                // Names are filled for the whole list, including entries that were already in it
                // before this call.
                FillWorkCenterName(ref lst_ScheduleResult, iCoId);
                return arr_ScheduleResult;

            }
            catch (Exception ex)
            {
                DravaTra.DataStructs.CalendarStaticMethods.m_bFromReplan = false;
                DravaTra.DataStructs.CalendarStaticMethods.m_strScheduleList = "";
                // On failure it logs the error, clears the static lists and returns null.
                LOGClass.LogMessage(0, GetType().FullName, ex.Message, ex.Source);
                DravaTra.DataStructs.CalendarStaticMethods.m_lstSchedules.Clear();
                DravaTra.DataStructs.CalendarStaticMethods.m_lst_ScheduleResult.Clear();
                return null;
            }
        }


        /// <summary>
        /// Verifies the routing.
        /// </summary>
        /// <param name="arrRouting">The arr routing.</param>
        /// <param name="iCompanyId">The i company id.</param>
        /// <returns>_ScheduleResult[].</returns>
        public _ScheduleResult[] VerifyRouting(int[] arrRouting, int iCompanyId)
        {
            // Collects one combined message for all failing routings, which is stored on the first
            // returned entry at the end.
            string sErrReason = string.Empty;

            Database oDatabase = DatabaseWrapper.GetDatabase(iCompanyId);
            List<_ScheduleResult> lstError = new List<_ScheduleResult>();
            for (int iCount = 0; iCount < arrRouting.Length; iCount++)
            {
                _ScheduleResult oScheduleResult = new _ScheduleResult();
                oScheduleResult.bError = false;
                string sSql = string.Empty;
                // A new stored-procedure command is built for each routing. Both output parameters
                // are sized to 512.
                DbCommand oCommand = oDatabase.GetStoredProcCommand("msp_prod_VerifyRouting");
                oDatabase.AddInParameter(oCommand, "@iRoutingId", DbType.Int32, arrRouting[iCount]);
                oDatabase.AddOutParameter(oCommand, "@szReason", DbType.String, 512);
                oDatabase.AddOutParameter(oCommand, "@szNodes", DbType.String, 512);
                try
                {
                    oDatabase.ExecuteNonQuery(oCommand);
                    string ErrReason = oDatabase.GetParameterValue(oCommand, "@szReason").ToString();
                    string ErrNode = oDatabase.GetParameterValue(oCommand, "@szNodes").ToString();
                    // A non-empty node output marks the routing as failed. A routing with an empty
                    // node output is not added to the result at all.
                    if (ErrNode != "")
                    {
                        oScheduleResult.bError = true;
                        if (iCount > 0) sErrReason += " and "; //for display error reason as single message
                        sErrReason += ErrReason + " " + ErrNode;
                        // Drops the last two characters of the whole accumulated text. For
                        // example, "Reason AB" becomes "Reason ".
                        sErrReason = sErrReason.Substring(0, sErrReason.Length - 2);
                        // Follows the routing to its BOM variant, the BOM, the BOM's main output
                        // line (bMainOutPut = 1, bInput = 0) and the product with iTreeId 0.
                        // isnull turns missing names into empty strings.
                        sSql = string.Format(@"Select isnull(RoutingHeader.szCode,'') RoutingCode,isnull(sCode,'') ProductCode,isnull(sName,'') ProductName,isnull(BomHeader.szName,'') BOMName From RoutingHeader
                                        Inner Join BomVariantHeader On BomVariantHeader.iVariantId = RoutingHeader.iBomId
                                        Inner Join BomVariantMapping On BomVariantHeader.iVariantId = BomVariantMapping.iVariantId
                                        Inner Join BomHeader On BomVariantHeader.iBomId= BomHeader.iBomId
                                        Inner Join BomBody On BomBody.iBomId =  BomHeader.iBomId And BomBody.iBomItemId = BomVariantMapping.iBomItemId And bMainOutPut = 1 And bInput = 0
                                        Inner Join vmCore_Product On BomBody.iProduct= vmCore_Product.iMasterId And vmCore_Product.iTreeId = 0
                                        where iRoutingId =  {0}", arrRouting[iCount]);

                        IDataReader oReader = oDatabase.ExecuteReader(CommandType.Text, sSql);
                        // Only the first row is used. A failed routing with no matching row is
                        // left out of the result even though its text is already in sErrReason.
                        if (oReader.Read())
                        {
                            oScheduleResult.strBOMName = Convert.ToString(oReader["BOMName"]);
                            oScheduleResult.strRoutingCode = Convert.ToString(oReader["RoutingCode"]);
                            oScheduleResult.strProduct = Convert.ToString(oReader["ProductName"]);
                            oScheduleResult.strProductCode = Convert.ToString(oReader["ProductCode"]);
                            lstError.Add(oScheduleResult);
                        }
                        oReader.Close();
                    }                        
                }
                catch (Exception ex)
                {
                    LOGClass.LogMessage(0, GetType().FullName, ex.Message, ex.Source);
                    // An exception stops the loop and returns the entries gathered so far. In that
                    // case the combined message is not stored.
                    return lstError.ToArray();
                }
            }
            // The combined text goes only on the first entry. An empty array means every routing
            // passed or none was checked.
            if (lstError.Count >= 1) lstError[0].strErrorText = sErrReason;
            return lstError.ToArray();
        }

        /// <summary>
        /// to fill the node information for the batch schedule option
        /// </summary>
        /// <param name="iProductionOrderId">The i production order id.</param>
        /// <param name="iCompanyId">The i company id.</param>
        /// <returns>ScheduleNodes.</returns>
        public ScheduleNodes GetProcesWiseNodeStatus(long iProductionOrderId, int iCompanyId)
        {
            string sSql = string.Empty;
            ScheduleNodes valScheduleNodes = new ScheduleNodes();
            List<IdNamePair> lstPONodes = new List<IdNamePair>();//Total Nodes           
            List<IdNamePair> lstFinishedNodes = new List<IdNamePair>();//Nodes Which are not to be scheduled
            List<IdNamePair> lstNodesYetToBeSchedule = new List<IdNamePair>();//Nodes To be scheduled
            DbCommand oCommand = null;
            Database oDatabase = DatabaseWrapper.GetDatabase(iCompanyId);
            try
            {                
                // Lists the routing nodes of the order's routing in sequence order. ID holds
                // iBodyID, Name holds the process name and Tag holds iNodeSeq as a string.
                sSql = string.Format(@"select iBodyID, szProcessName sProcessName,iNodeSeq from routingnodes r Inner Join m_ProductionOrder m on r.iHeaderId=m.iRoutingId Where ID={0} Order by iNodeSeq ", iProductionOrderId);
                oCommand = oDatabase.GetSqlStringCommand(sSql);
                IDataReader oReader = oDatabase.ExecuteReader(oCommand);
                while (oReader.Read())
                {
                    lstPONodes.Add(new IdNamePair { ID = Convert.ToInt32(oReader[0]), Name = Convert.ToString(oReader[1]), Tag = Convert.ToString(oReader[2]) });
                }
                oReader.Close();

                valScheduleNodes.lstPONodes = lstPONodes;//totalNodes
                // When the routing has no nodes, only lstPONodes is set and the other two lists on
                // the result stay unassigned.
                if (lstPONodes.Count > 0)
                {
                    // The batch takes the largest iScheduleID from the same join for this order,
                    // then returns the node numbers stored for that schedule in
                    // tMrp_AllocDetailsTemp. Each is kept as an int Tag.
                    sSql = string.Format(@"declare @iScheduleId int 
                                               select @iScheduleId=max(iScheduleID) from routingnodes r Inner Join m_ProductionOrder m on r.iHeaderId=m.iRoutingId Where ID={0} --Order by iNodeSeq
                                               select iScheduleId,iNodeNo from tMrp_AllocDetailsTemp where iScheduleId=@iScheduleId", iProductionOrderId);
                    oCommand = oDatabase.GetSqlStringCommand(sSql);
                    oReader = oDatabase.ExecuteReader(oCommand);
                    while (oReader.Read())
                    {
                        lstFinishedNodes.Add(new IdNamePair { Tag = Convert.ToInt32(oReader[1])});
                    }
                    oReader.Close();
                    //Logic defined to show the number of nodes to be scheduled and also to be done.
                    bool bFound = true;
                    // Routing nodes are matched to temp entries by comparing sequence with node
                    // number, with both Tags converted to int. For example, with sequences 1, 2
                    // and 3 and a temp entry for 2, that entry gets node 2's name and body ID, and
                    // nodes 1 and 3 go into lstNodesYetToBeSchedule.
                    for (int i = 0; i < lstPONodes.Count; i++)
                    {
                        bFound = false;
                        for (int j = 0; j < lstFinishedNodes.Count; j++)
                        {
                            if (Convert.ToInt32(lstPONodes[i].Tag) == Convert.ToInt32(lstFinishedNodes[j].Tag))
                            {
                                bFound = true;    
                                lstFinishedNodes[j].Name =lstPONodes[i].Name;
                                lstFinishedNodes[j].ID =lstPONodes[i].ID;
                                break;
                            }
                        }
                        if (!bFound)
                        {
                            lstNodesYetToBeSchedule.Add(lstPONodes[i]);
                        }

                    }
                    // The unmatched routing nodes are stored in lstFinishedProcess and the matched
                    // temp-table nodes in lstTobeScheduleProcess. Callers read them under these
                    // property names.
                    valScheduleNodes.lstFinishedProcess = lstNodesYetToBeSchedule;
                    valScheduleNodes.lstTobeScheduleProcess = lstFinishedNodes;
                }                
                return valScheduleNodes;
            }
            catch (Exception ex)
            {
                // Any failure returns null, so callers have to handle null as well as empty lists.
                return null;
            }
        }//GetProcesWiseNodeStatus

    }
    #endregion
}
