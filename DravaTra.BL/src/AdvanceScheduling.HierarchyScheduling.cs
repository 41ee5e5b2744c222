/*
 * Forward-schedules manufacturing routings against booked work-center capacity and gathers the
 * resulting allocations and start and finish dates. ScheduleTheHierarchy walks an array of
 * routings from its end to its start. It starts each routing at the latest finish of the entries
 * that name it as parent, runs FwdScheduleIt on a separate AdvanceScheduling object and can save
 * each result. ScheduleWithParam converts a given routing into m_objRouting, reads existing
 * bookings for its child work centers and passes them to FwdScheduleIt with routing id -2, which
 * makes FwdScheduleIt use m_objRouting instead of loading a routing. FwdScheduleIt verifies the
 * routing, loads or takes allocation data, books each path's nodes and reports the latest finish
 * and earliest start in FinishedList, with the fields Allocations, FinishedList,
 * arrCapacitiesAlloc and this.dtStart carrying state between steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using System.Data;
using System.Data.OleDb;
using DravaTra.DataStructs;
using Focus.Common.DataStructs;
using DravaTra.DataStructs.Utilities;
using Focus.DatabaseFactory;
using System.Globalization;

namespace DravaTra.BL
{
    public partial class AdvanceScheduling
    {
        
        #region Private Members

        /// <summary>
        /// Finds a node's finished record by a linear scan of FinishedList; the first match wins if
        /// a node appears twice, and null means the node has no record yet.
        /// </summary>
        FinishedDetails GetFinishedData(int iNode)
        {
            for (int i = 0; i < FinishedList.Count; i++)
                if (FinishedList[i].iNode == iNode)
                    return FinishedList[i];

            return null;
        }

        #endregion

        /// <summary>
        /// Schedules the input hierarchy array of routings
        /// </summary>
        /// <param name="arr">Hierarchy array</param>
        /// <param name="dtStart">Start date of the hierarchy</param>
        /// <returns>Returns the schedule result of the last routing scheduled</returns>
        public _ScheduleResult ScheduleTheHierarchy(Hierarchy[] arr, FDateTime dtStart, int iCoId, bool bSave, bool bShiftWise = false)
        {
            FDateTime dtPrev = dtStart;
            // The loop ends at index 0, so the result returned is the one for arr[0], unless an
            // error or null stops the loop early.
            _ScheduleResult objResult = null;
            List<FDateTime> arrEnd = new List<FDateTime>();

            //This is in reverse order so that we can gurantee that we save the first routing's data last
            for (int i = arr.Length - 1; i >= 0; --i)
            {
                // arrEnd is reused for every routing, so it is cleared to hold only the end dates
                // of this routing's own children.
                arrEnd.Clear();

                int j = arr.Length - 1;
                // Only entries after i are searched, so a child must sit later in the array than
                // its parent; those children were handled in earlier iterations and already have
                // dtEnd set. After this loop j always equals i, so the test below depends only on
                // whether arrEnd is empty.
                for (; j > i; --j)
                {
                    //If the current routing is used as an input to another routing, record its end date
                    if (arr[j].iParentRoutingId == arr[i].iRoutingId)
                    {
                        // Each child also records its end in arrEnd; this start is replaced below
                        // by the latest of those ends.
                        arr[i].dtStart = arr[j].dtEnd;
                        arrEnd.Add(arr[j].dtEnd);
                    }
                }

                //If this is the last routing in the list it has no child so just schedule it
                if (j == i && arrEnd.Count == 0)
                    arr[i].dtStart = dtStart;
                else if (arrEnd.Count > 0)
                {
                    //latest finish out of all its siblings - this will be the start date of this routing so that all siblings are done before this one starts
                    FDateTime dtMax = new FDateTime(Focus.Common.DataStructs.CalendarType.Regular).MinValue;
                    // Example: children ending on day 5 and day 8 move dtMax from MinValue to day
                    // 5, then to day 8, so the parent starts on day 8 and begins only after both
                    // are done.
                    for (int k = 0; k < arrEnd.Count; ++k)
                    {
                        if (arrEnd[k] > dtMax)
                            dtMax = arrEnd[k];
                    }

                    arr[i].dtStart = dtMax;
                }

                //schedule the routing
                AdvanceScheduling objAdvanceScheudling = new AdvanceScheduling();
                // A new object runs each routing with no allocation result, so that object loads
                // bookings itself through InitializeList when its m_bInserting is false.
                // FwdScheduleIt appends to FinishedList and arrCapacitiesAlloc without clearing
                // them, and this keeps each routing's lists apart from this object's.
                objResult = objAdvanceScheudling.FwdScheduleIt(arr[i].iRoutingId, arr[i].dtStart, arr[i].dQty, null, iCoId);

                // FwdScheduleIt returns null when the routing detail can't be loaded; the whole
                // hierarchy then returns null, while routings handled before (and, with bSave,
                // saved) stay as they are.
                if (objResult == null)
                    return null;

                // A verification or loading error stops the hierarchy at this routing and hands
                // its result, with the error text and any product names, to the caller.
                if (objResult.bError)
                    return objResult;

                //update the end date
                arr[i].dtEnd = objResult.dtFinish;
                // The start becomes dtOther, the earliest node start that FwdScheduleIt found,
                // which need not equal the requested start.
                arr[i].dtStart = objResult.dtOther;
                arr[i].bOutSourced = objResult.bOutsourced;
                arr[i].iVendorId = objResult.iVendor;
                arr[i].bError = objResult.bError;
                arr[i].strErrorText = objResult.strErrorText;
                //For MO
                arr[i].sProductName = objResult.strProduct;
                arr[i].sProductCode = objResult.strProductCode;
                arr[i].strBOMName = objResult.strBOMName;
                arr[i].strRoutingCode = objResult.strRoutingCode;

                // In replan mode the id is recorded before saving, still the value the entry came
                // with, along with the result. It is recorded again after the save block, so each
                // routing adds two ids to m_lstSchedules and one result to m_lst_ScheduleResult.
                if (CalendarStaticMethods.m_bFromReplan)
                {
                    CalendarStaticMethods.m_lstSchedules.Add(arr[i].iScheduleId);
                    CalendarStaticMethods.m_lst_ScheduleResult.Add(objResult);
                }
                if (bSave)
                {
                    // The id returned by the save call is written back onto the hierarchy entry.
                    if (!bShiftWise)
                        arr[i].iScheduleId = SaveSchedule(objResult, 1, iCoId, null, null, null, 0);
                    else
                        arr[i].iScheduleId = SaveScheduleShiftWise(objResult, 1, iCoId, null, null, null, 0, true);

                    // Index 0 is processed last, so only the first routing's saved id is put on
                    // the result this method returns.
                    if (i == 0)
                        objResult.iScheduleId = arr[i].iScheduleId;
                }

                if (CalendarStaticMethods.m_bFromReplan)
                {
                    CalendarStaticMethods.m_lstSchedules.Add(arr[i].iScheduleId);
                }

                //Make sure all allocations that are 0 are set to -1
                for (int k = 0; k < Allocations.Count; ++k)
                {
                    // These passes work on this object's Allocations, not on the per-routing
                    // object's. After each routing, ids of 0 are marked -1, and the pass after the
                    // loop turns every id of 0 or below back to 0.
                    Allocations objAlloc = Allocations[k];
                    for (int n = 0; n < objAlloc.Data.Count; ++n)
                        if (objAlloc.Data[n].iScheduleId == 0)
                            objAlloc.Data[n].iScheduleId = -1;
                }
            }

            //Make sure all allocations that are not saved are set to 0
            for (int k = 0; k < Allocations.Count; ++k)
            {
                // Example: ids 17, 0 and -1 end as 17, 0 and 0; positive ids are kept.
                Allocations objAlloc = Allocations[k];
                for (int n = 0; n < objAlloc.Data.Count; ++n)
                    if (objAlloc.Data[n].iScheduleId <= 0)
                        objAlloc.Data[n].iScheduleId = 0;
            }


            return objResult;
        }


        /// <summary>
        /// Schedules a routing efficiently using a given routing precedence
        /// </summary>
        /// <param name="objRoutingData">Routing precedence (one that has already been computed by BD, for example)</param>
        /// <param name="dtStart">Start date of schedule</param>
        /// <param name="dQty">Desired quantity</param>
        /// <returns>Returns a _ScheduleResullt object with all of the schedule's results</returns>
        public _ScheduleResult ScheduleWithParam(RoutingHeader objRoutingData, FDateTime dtStart, double dQty, int iCompanyId)
        {

            // The converted routing is kept in m_objRouting because FwdScheduleIt reads it instead
            // of loading one when given id -2, which this method always passes.
            m_objRouting = ConvertRoutingStructure(objRoutingData, false);

            Database db = DatabaseWrapper.GetDatabase(iCompanyId);

            List<int> arrWC = new List<int>();

            // Gathers every work center of every routing detail, with repeats when nodes share a
            // work center.
            for (int i = 0; i < m_objRouting.lstRoutingDet.Count; i++)
            {
                for (int j = 0; j < m_objRouting.lstRoutingDet[i].arrWorkCenters.Length; j++)
                {
                    arrWC.Add(m_objRouting.lstRoutingDet[i].arrWorkCenters[j].iWorkCenter);
                }
            }
            string strWC = string.Empty;

            // Each work center is expanded through msp_prod_GetChildWC, and each returned id is
            // appended as an invariant-culture integer followed by a comma; for example, children
            // 4 and 9 give "4,9,".
            for (int i = 0; i < arrWC.Count; i++)
            {
                DbCommand dbCmd = db.GetStoredProcCommand("msp_prod_GetChildWC");
                db.AddInParameter(dbCmd, "@ID", DbType.Int32, Convert.ToInt32(arrWC[i]));
                IDataReader drChildWC = db.ExecuteReader(dbCmd);
                while (drChildWC.Read())
                {
                    strWC = strWC + Convert.ToInt32(drChildWC[0]).ToString(CultureInfo.InvariantCulture) + ",";
                }
                drChildWC.Close();
            }
            // Only the date of dtNow is used: bookings are read from midnight today onward.
            FDateTime dtNow = new FDateTime(System.DateTime.Now, CalendarType.Regular);
            // With no child work centers there are no bookings to load, and the routing is
            // scheduled on empty allocations.
            if (strWC.Length == 0)
                return FwdScheduleIt(-2, dtStart, dQty, new AllocResult { AllocArray = new Allocations[0] }, iCompanyId);
            // This drops the trailing comma.
            strWC = strWC.Substring(0, strWC.Length - 1);
            // The id list is spliced into the IN clause, while the date bounds go through
            // parameters. Rows whose start or end falls in the range are read under
            // ReadUncommitted and sorted by work center, start and schedule id.
            string strSelect = string.Format("SELECT iWorkCenter, iNodeNo, iScheduleId, iStartDate, iEndDate, iEndDateMat, bConfirmed, fQty, iCal\r\n\t        " +
                                                        "FROM tMrp_AllocDetails with (ReadUncommitted) \r\n            JOIN Utb_mCapacity_General ON iCapacity = Utb_mCapacity_General.pkn_iMasterId  \t\t\r\n\t        WHERE iWorkCenter in ({0}) \r\n\t        " +
                                                        "and ((iStartDate between @dtFrom AND @dtTo)or (iEndDate between @dtFrom AND @dtTo ))  \r\n            ORDER BY iWorkCenter, iStartDate, iScheduleId", strWC);

            DbCommand selectCmd = db.GetSqlStringCommand(strSelect);
            db.AddInParameter(selectCmd, "@dtFrom", DbType.Int64, new FDateTime(new System.DateTime(dtNow.Year, dtNow.Month, dtNow.Day, 0, 0, 0), CalendarType.Regular).Value);
            // The upper bound is the FDateTime maximum, so later bookings are never cut off.
            db.AddInParameter(selectCmd, "@dtTo", DbType.Int64, new FDateTime(CalendarType.Regular).MaxValue.Value);
            IDataReader dr = db.ExecuteReader(selectCmd);

            int iCurCapacity = 0;
            int iCurCal = 0;
            
            List<TimeData> arrTemp = new List<TimeData>();

            List<Allocations> arrAllocations = new List<Allocations>();

            // Each row becomes one TimeData and is grouped first by work center into Allocations,
            // then by node number and schedule id into AllocationData. Two rows for node 3 of
            // schedule 12 on work center 5 yield one AllocationData holding two TimeData entries.
            while (dr.Read())
            {
                AllocationData data = new AllocationData();

                iCurCapacity = Convert.ToInt32(dr["iWorkCenter"].ToString());
                iCurCal = Convert.ToInt32(dr["iCal"].ToString());
            
                data.iNode = Convert.ToInt32(dr["iNodeNo"].ToString());
                data.iScheduleId = Convert.ToInt64(dr["iScheduleId"].ToString());

                TimeData tdata = new TimeData();
                tdata.dtStart = new FDateTime(Convert.ToInt64(dr["iStartDate"]),CalendarType.Regular);
                tdata.dtEnd = new FDateTime(Convert.ToInt64(dr["iEndDate"]), CalendarType.Regular);
                tdata.dtEndMat = new FDateTime(Convert.ToInt64(dr["iEndDateMat"]), CalendarType.Regular);
                tdata.fQty = Convert.ToDecimal(dr["fQty"]);

                arrTemp.Add(tdata);

                data.bConfirmed = Convert.ToBoolean(dr["bConfirmed"]);

                // This new AllocationData already holds the row's slice; if a matching node and
                // schedule pair exists below, the slice goes to that entry and this object is
                // dropped.
                data.arrTimeData.Add(tdata);

                int j;
                for (j = 0; j < arrAllocations.Count; ++j)
                {
                    if (arrAllocations[j].iWorkCenter == iCurCapacity)
                    {
                        int iDataIndex = 0;
                        for (iDataIndex = 0; iDataIndex < arrAllocations[j].Data.Count; ++iDataIndex)
                        {
                            if (arrAllocations[j].Data[iDataIndex].iNode == 
                                data.iNode && arrAllocations[j].Data[iDataIndex].iScheduleId == data.iScheduleId)
                            {
                                arrAllocations[j].Data[iDataIndex].arrTimeData.Add(tdata);
                                break;
                            }
                        }

                        // Reaching the end of Data means no entry has this node and schedule pair,
                        // so the row's AllocationData becomes a new entry.
                        if (iDataIndex == arrAllocations[j].Data.Count)
                            arrAllocations[j].Data.Add(data);

                        break;
                    }
                }

                //If there isn't a record for this capacity in the routing's details
                //then add the capacity to the details
                if (j == arrAllocations.Count)
                {
                    // No Allocations exists yet for this work center, so one is created; its
                    // calendar id comes from this first row, and later rows for the same work
                    // center don't change it.
                    Allocations objAlloc = new Allocations();
                    objAlloc.Data = new List<AllocationData>();
                    objAlloc.iWorkCenter = iCurCapacity;
                    objAlloc.iCalId = iCurCal;
                    objAlloc.Data.Add(data);

                    arrAllocations.Add(objAlloc);
                }
            }

            dr.Close();

            AllocResult objRes = new AllocResult();
            objRes.AllocArray = arrAllocations.ToArray();

            // With id -2, FwdScheduleIt schedules m_objRouting and, unless inserting, replaces
            // Allocations with the array built here.
            return FwdScheduleIt(-2, dtStart, dQty, objRes, iCompanyId);
        }

        /// <summary>
        /// Performs a forward schedule on a given routing starting at the given date
        /// </summary>
        /// <param name="iRoutingId">Routing ID to schedule</param>
        /// <param name="dtStart">Start Date</param>
        /// <param name="dQty">Quantity desired</param>
        /// <returns>Returns a _ScheduleResult object with all of the schedule data</returns>
        public _ScheduleResult FwdScheduleIt(int iRoutingId, FDateTime dtStart, double dQty, AllocResult objRes, int iCompanyId)
        {
            // Preferences are loaded once per object and reused by later calls.
            if (m_objMrpPref == null)
            {
                MRPPreferences objMrpPref = new MRPPreferences();
                m_objMrpPref = objMrpPref.GetPreferencesData(iCompanyId);
            }

            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            _ScheduleResult objResult = new _ScheduleResult();

            objResult.bError = false;
            string strSql = string.Empty;
            // The procedure reports problems through two output strings of up to 512 characters; a
            // non-empty node list means the routing failed verification.
            DbCommand verifyCommand = db.GetStoredProcCommand("pMRP_VerifyRouting");
            db.AddInParameter(verifyCommand, "@iRoutingId", DbType.Int32, iRoutingId);
            db.AddOutParameter(verifyCommand, "@sReason", DbType.String, 512);
            db.AddOutParameter(verifyCommand, "@sNodes", DbType.String, 512);
            try
            {
                db.ExecuteNonQuery(verifyCommand);

                string strError = db.GetParameterValue(verifyCommand, "@sReason").ToString();
                string strNodeList = db.GetParameterValue(verifyCommand, "@sNodes").ToString();

                if (strNodeList != "")
                {
                    objResult.bError = true;
                    objResult.strErrorText = strError + " " + strNodeList;
                    // The last two characters of the combined reason and node text are dropped.
                    objResult.strErrorText = objResult.strErrorText.Substring(0, objResult.strErrorText.Length - 2);
                    // These names are read only to label the error result; the BOM body row that
                    // is the main output and not an input picks the product.
                    strSql = "Select isnull(RoutingHeader.sCode,'') RoutingCode," +
                                            "isnull(vmCore_Product.sCode,'') ProductCode,isnull(vmCore_Product.sName,'') ProductName," +
                                            "isnull(mMRP_BomHeader.sName,'') BOMName From mMRP_RoutingHeader RoutingHeader\r\n                                " +
                                            "inner join mMRP_BomVariantHeader  on mMRP_BomVariantHeader.iVariantId =RoutingHeader.iBomId\r\n                                " +
                                            "inner join mMRP_BOMBody  on mMRP_BOMBody.iVariantId = mMRP_BomVariantHeader.iVariantId And mMRP_BOMBody.bMainOutPut = 1 And bInput = 0\r\n                                " +
                                            "Inner Join mMRP_BomHeader On mMRP_BomHeader.iBomId= mMRP_BomVariantHeader.iBomId\r\n                                " +
                                            "Inner Join vmCore_Product On mMRP_BOMBody.iProductId= vmCore_Product.iMasterId And vmCore_Product.iTreeId = 0\r\n                                " +
                                            "where iRoutingId =  @iRoutingId";
                    DbCommand errorCmd = db.GetSqlStringCommand(strSql);
                    db.AddInParameter(errorCmd, "@iRoutingId", DbType.Int32, iRoutingId);
                    IDataReader dr = db.ExecuteReader(errorCmd);

                    if (dr.Read())
                    {
                        objResult.strBOMName = Convert.ToString(dr["BOMName"]);
                        objResult.strRoutingCode = Convert.ToString(dr["RoutingCode"]);
                        objResult.strProduct = Convert.ToString(dr["ProductName"]);
                        objResult.strProductCode = Convert.ToString(dr["ProductCode"]);
                    }
                    dr.Close();
                    // A failed verification returns before any allocation data is loaded or any
                    // node is booked.
                    return objResult;
                }
            }

            catch (Exception e)
            {
                // A failure here is only logged and scheduling carries on; bError keeps whatever
                // value it had when the exception was thrown.
                LOGClass.LogMessage(0, this.GetType().FullName, e.Message, e.Source);
            }

            //If we're not inserting, load past allocation data into the Allocations array

            if (!m_bInserting)
            {
                //if result data was not passed, use the whole allocation table
                if (objRes == null)
                {
                    // The load window starts at midnight of the earlier of now and dtStart, so a
                    // start in the past still sees that day's bookings, and it has no upper end.
                    FDateTime dtLow = new FDateTime(DateTime.Now, CalendarType.Regular);

                    if (dtStart < dtLow)
                        dtLow = dtStart;

                    if (!InitializeList(new FDateTime(new DateTime(dtLow.Year, dtLow.Month, dtLow.Day, 0, 0, 0),
                                            CalendarType.Regular), new FDateTime(CalendarType.Regular).MaxValue, iRoutingId, 0, db, iCompanyId,false))
                    {
                        objResult.bError = true;
                        objResult.strErrorText = "Unable to load allocation data";
                        return objResult;
                    }
                }
                //if it was, load each node's data into the allocation array
                else if (objRes.AllocArray != null)
                {
                    // A passed AllocArray replaces all allocations this object held; an objRes
                    // whose AllocArray is null leaves Allocations untouched.
                    Allocations.Clear();

                    for (int i = 0; i < objRes.AllocArray.Length; ++i)
                        Allocations.Add(objRes.AllocArray[i]);
                }
            }

            //Get rounting's details
            RoutingInfo objProd = null;

            // If we're doing a full schedule on already loaded data
            if (iRoutingId == -2)
                objProd = m_objRouting;
            else
            {
                // A routing that can't be loaded gives a null result, not an error result.
                if ((objProd = LoadRoutingDetail(iRoutingId, false, iCompanyId)) == null)
                    return null;
            }
            // Kept on the object because the placeholder bookings and finished records below are
            // placed at this.dtStart.
            this.dtStart = dtStart;

            //Check if the first node is OSR

            if (objProd.lstPath.Count == 1)
            {
                Path objP = objProd.lstPath[0];

                // Outsourcing is looked up only for a routing with exactly one path whose from
                // node is 1, using the work center of node sequence 1.
                if (objP.iFrom == 1)
                {
                    strSql = "select isnull(bOutsource, 0) bOutsourced, isnull(iVendor, 0) iVendor from vMrp_WorkCenter \r\n                        where iMasterId = \r\n                        (select iWorkCenterId from mMRP_RoutingNodes where iHeaderId = @iRoutingId and iNodeSeq = @iNodeSeq)";
                    try
                    {
                        DbCommand outsourceCmd = db.GetSqlStringCommand(strSql);
                        db.AddInParameter(outsourceCmd, "@iRoutingId", DbType.Int32, iRoutingId);
                        db.AddInParameter(outsourceCmd, "@iNodeSeq", DbType.Int32, objP.iFrom);
                        IDataReader dr = db.ExecuteReader(outsourceCmd);
                        if (dr.Read())
                        {
                            objResult.bOutsourced = Convert.ToBoolean(dr["bOutsourced"].ToString());
                            objResult.iVendor = Convert.ToInt32(dr["iVendor"].ToString());

                        }

                        if (!dr.IsClosed)
                            dr.Close();

                    }
                    catch (Exception)
                    {
                        // A lookup failure marks the result as an error but scheduling still goes
                        // on, and the flag stays on the returned result.
                        objResult.bError = true;
                        objResult.strErrorText = "Error while loading outsourcing details";
                    }
                
                }
            }

            // Paths are walked in list order, and each end node is booked through AllotThisNode
            // only if it is non-zero, IsFinished doesn't report it and ToBeScheduled accepts it.
            for (int i = 0; i < objProd.lstPath.Count; ++i)
            {
                Path objP = objProd.lstPath[i];

                //Schedule the from node
                if (objP.iFrom != 0 && !IsFinished(objP.iFrom) && ToBeScheduled(objProd.lstRoutingDet,objP.iFrom))
                {
                    AllocationData data = AllotThisNode(iRoutingId, objProd, dQty, i, objP, true, new FDateTime(CalendarType.Regular).MinValue, db, iCompanyId);
                }

                //Schedule the to node
                if (objP.iTo != 0 && !IsFinished(objP.iTo) && ToBeScheduled(objProd.lstRoutingDet,objP.iTo))
                {
                    AllocationData data = AllotThisNode(iRoutingId, objProd, dQty, i, objP, false, new FDateTime(CalendarType.Regular).MinValue, db, iCompanyId);
                }

                //Check if first or last nodes are OSR, if they are put it as the finished node
                //We'll see below if there are more than one finished nodes
                // When both ends are rejected and not yet finished, only the from node is
                // booked for this path.
                bool blFrom = !ToBeSCheduled(objProd, objP.iFrom) && !IsFinished(objP.iFrom);
                // A node that ToBeSCheduled rejects and that isn't finished gets a zero-length
                // placeholder booking: start, end and material end all equal this.dtStart, with
                // capacity value 0 and the full quantity.
                if (blFrom || (!ToBeSCheduled(objProd, objP.iTo) && !IsFinished(objP.iTo)))
                {
                    Allocations data = new Allocations();
                    data.arrData = new AllocationData[1];
                    data.arrData[0] = new AllocationData();

                    TimeData time = new TimeData
                    {
                        dtStart = this.dtStart,
                        dtEnd = this.dtStart,
                        dtEndMat = this.dtStart,
                        fCapValue = 0,
                        fQty = Convert.ToDecimal(dQty)
                    };

                    data.arrData[0].arrTimeData.Add(time);

                    for (int j = 0; j < objProd.lstRoutingDet.Count; ++j)
                    {
                        // Work center and calendar come from the first work center of the node's
                        // routing detail; if several details share the node number, the last one
                        // wins.
                        if (objProd.lstRoutingDet[j].iNodeNo == (blFrom ? objP.iFrom : objP.iTo))
                        {
                            data.iWorkCenter = objProd.lstRoutingDet[j].arrWorkCenters[0].iWorkCenter;
                            data.iCalId = objProd.lstRoutingDet[j].arrWorkCenters[0].iCal;
                        }
                    }
                    int iCapacity = 0;
                    int iCalender = 0;

                    // The capacity and its calendar come from the first row found for the work
                    // center; with no row both stay 0.
                    strSql = "Select Top 1 c.iMasterId iCapacityId, iCalender From muMrp_WorkCenter_Capacity_Details w\r\n                                         Inner Join muMrp_Capacity c On w.iCapcity = c.iMasterId where w.iMasterId = @iWorkCenter";
                    DbCommand capacityCmd = db.GetSqlStringCommand(strSql);
                    db.AddInParameter(capacityCmd, "@iWorkCenter", DbType.Int32, data.iWorkCenter);
                    IDataReader dr = db.ExecuteReader(capacityCmd);

                    if (dr.Read())
                    {
                        iCapacity = Convert.ToInt32(dr[0]);
                        iCalender = Convert.ToInt32(dr[1]);
                    }
                        

                    dr.Close();

                    Allocations.Add(data);

                    // The placeholder's finished record, with start and finish both at
                    // this.dtStart, takes part in the finish and start dates computed after the
                    // loop.
                    FinishedList.Add(new FinishedDetails()
                    {
                        dStartAfter = 0,
                        dtFinished = this.dtStart,
                        dtStart = this.dtStart,
                        iNode = blFrom ? objP.iFrom : objP.iTo
                    
                    });

                    // A matching capacity entry with zero times and usage goes to
                    // arrCapacitiesAlloc, so the result carries capacity data for the placeholder
                    // node too.
                    NodeCapacitiesData caps = new NodeCapacitiesData();
                    TimeData[] arrTimes = new TimeData[] { time };

                    caps.arrCapacities = new List<CapacitiesData>() { new CapacitiesData()
                    {
                        arrTimeData = arrTimes,
                        dMinQty = 1,
                        dSetupTime = 0,
                        dSingleTime = 0,
                        dTeardownTime = 0,
                        dUsage = 0,
                        dUsageMat = 0,
                        iCalendar = iCalender,
                        iCapacity = iCapacity,
                        iCategory = 0,
                        iNodeNo = blFrom ? objP.iFrom : objP.iTo,
                        iWorkCenter = data.iWorkCenter
                    } };

                    caps.iNodeId = blFrom ? objP.iFrom : objP.iTo;

                    arrCapacitiesAlloc.Add(caps);
                }

            }

            // The schedule's finish is the latest dtFinished in FinishedList; with an empty list
            // it stays MinValue.
            FDateTime dtEnd = new FDateTime(Focus.Common.DataStructs.CalendarType.Regular).MinValue;

            for (int i = 0; i < FinishedList.Count; ++i)
            {
                FinishedDetails objDet = FinishedList[i];

                if (objDet.dtFinished > dtEnd)
                    dtEnd = objDet.dtFinished;
            }

            // The first start is the earliest dtStart, or MaxValue for an empty list. Example:
            // nodes starting on day 2 and day 4 and finishing on day 6 and day 9 give start day 2
            // and finish day 9.
            FDateTime dtFirstStart = new FDateTime(Focus.Common.DataStructs.CalendarType.Regular).MaxValue;

            for (int i = 0; i < FinishedList.Count; ++i)
            {
                FinishedDetails objDet = FinishedList[i];

                if (objDet.dtStart < dtFirstStart)
                    dtFirstStart = objDet.dtStart;
            }

            // The arrays are taken from this object's lists as they stand, including entries left
            // from earlier calls on the same object.
            objResult.AllocArray = Allocations.ToArray();
            objResult.CapAlloc = arrCapacitiesAlloc.ToArray();
            objResult.dtFinish = dtEnd;
            objResult.dtOther = dtFirstStart;
            objResult.iRoutingId = iRoutingId;
            objResult.strRoutingCode = objProd.strCode;

            strSql = "select szName, a.szCode from dbo.fMRP_Product(0) a join mMRP_RoutingHeader on a.iBomId =  mMRP_RoutingHeader.iBomId where mMRP_RoutingHeader.iRoutingId  = @iRoutingId";
            try
            {
                DbCommand productCmd = db.GetSqlStringCommand(strSql);
                db.AddInParameter(productCmd, "@iRoutingId", DbType.Int32, iRoutingId);
                IDataReader dr = db.ExecuteReader(productCmd);
                if (dr.Read())
                {
                    objResult.strProduct = Convert.ToString(dr[0]);
                    objResult.strProductCode = Convert.ToString(dr[1]);
                }
                dr.Close();

            }

            catch (Exception)
            {
                // Only the product name becomes "N/A" on failure; the product code keeps its
                // earlier value.
                objResult.strProduct = "N/A";
            }

            return objResult;
        }
    }
}
