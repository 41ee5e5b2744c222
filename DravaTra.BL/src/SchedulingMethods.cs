/*
 * Wraps the scheduling engine behind one entry class: each public method builds a fresh
 * AdvanceScheduling, or a SchedulingCalendar for shift lookup, and forwards to it, so no state is
 * kept between calls. The save variants first compute a schedule, then persist it through
 * SaveSchedule and copy selected fields into a ScheduleResult for the caller. The insert variants
 * return one result array per hierarchy and fill the caller's hierarchy list by reference; their
 * longer overloads set the production order id and hold flag on that fresh instance before the
 * single call. A small ordering enum sits alongside.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.SqlClient;
using Focus.MRP.DataStructs;
using System.Xml.Xsl;

namespace DravaTra.BL
{
    public class SchedulingMethods
    {
        /// <summary>
        /// Forward schedules a stored routing without saving it; a routing id of 0 returns null
        /// before any scheduler is created, and null is passed for the engine's fourth argument.
        /// </summary>
        public DataStructs._ScheduleResult Schedule(int iRoutingId, Focus.Common.DataStructs.FDateTime dtStart, double dQty, int iCoId)
        {
            if (iRoutingId==0)
                return null;
            AdvanceScheduling obj = new AdvanceScheduling();

            return obj.FwdScheduleIt(iRoutingId, dtStart, dQty, null, iCoId);
        }

        /// <summary>
        /// Schedules from a routing header held in memory rather than a routing id, then saves the
        /// result and writes the new schedule id back into the same result object before returning
        /// it.
        /// </summary>
        public DataStructs._ScheduleResult ScheduleWithParam(DataStructs.RoutingHeader objRouting, Focus.Common.DataStructs.FDateTime dtStart, double dQty, int iUserId, int iCoId)
        {
            if (objRouting == null)
                return null;
            AdvanceScheduling obj = new AdvanceScheduling();
            DataStructs._ScheduleResult objRes;
            objRes = obj.ScheduleWithParam(objRouting, dtStart, dQty, iCoId);
            objRes.iScheduleId = obj.SaveSchedule(objRes, iUserId, iCoId, null, null, null, 0);
            return objRes;
        }

        /// <summary>
        /// Forward schedules and saves, returning the slimmer ScheduleResult; null is returned both
        /// for routing id 0 and when the engine yields no result, in which case nothing is saved.
        /// </summary>
        public DataStructs.ScheduleResult ScheduleAndSave(int iRoutingId, Focus.Common.DataStructs.FDateTime dtStart, double dQty,
            int iUserId, int iCoId)
        {
            if (iRoutingId == 0)
                return null;
            DataStructs._ScheduleResult objRes = new DataStructs._ScheduleResult();
            AdvanceScheduling obj = new AdvanceScheduling();
            objRes = obj.FwdScheduleIt(iRoutingId, dtStart, dQty, null, iCoId);

            if (objRes == null)
                return null;

            DataStructs.ScheduleResult ret = new DataStructs.ScheduleResult();
            ret.iScheduleId = obj.SaveSchedule(objRes, iUserId, iCoId, null, null, null, 0);

            // For a forward run the finish time becomes the end and dtOther becomes the start; the
            // reverse methods below swap this mapping, so dtFinish and dtOther trade roles with
            // the direction of scheduling.
            ret.dtEnd = objRes.dtFinish;
            ret.dtStart = objRes.dtOther;
            ret.bOutsourced = objRes.bOutsourced;
            ret.iVendor = objRes.iVendor;

            return ret;
        }

        /// <summary>
        /// Backward schedules a stored routing from the given date without saving; routing id 0
        /// returns null.
        /// </summary>
        public DataStructs._ScheduleResult ReverseSchedule(int iRoutingId, Focus.Common.DataStructs.FDateTime dtStart,
        double dQty, int iCoId)
        {
            if (iRoutingId == 0)
                return null;

            return ( new AdvanceScheduling()).ReverseScheduleIt(iRoutingId, dtStart, dQty, iCoId);
        }

        /// <summary>
        /// The raw engine result is handed back through objRes by reference, so the caller gets it
        /// even when the returned summary carries an error, and objRes is null when the engine
        /// gives no result.
        /// </summary>
        public DataStructs.ScheduleResult ReverseScheduleAndSave(ref DataStructs._ScheduleResult objRes, int iRoutingId, Focus.Common.DataStructs.FDateTime dtStart,
            double dQty,
            int iUserId, int iCoId)
        {
            if (iRoutingId == 0)
                return null;
            AdvanceScheduling obj = new AdvanceScheduling();
            objRes = obj.ReverseScheduleIt(iRoutingId, dtStart, dQty, iCoId);

            if (objRes == null)
                return null;
            DataStructs.ScheduleResult ret = new DataStructs.ScheduleResult();

            // Only an error-free result is saved; with bError set no SaveSchedule call is made and
            // the schedule id stays 0.
            if (!objRes.bError)
            {
                ret.iScheduleId = obj.SaveSchedule(objRes, iUserId, iCoId, null, null, null, 0);
                ret.dtEnd = objRes.dtOther;
                ret.dtStart = objRes.dtFinish;
                ret.bOutsourced = objRes.bOutsourced;
                ret.iVendor = objRes.iVendor;
            }
            else
            {
                // The error branch copies the BOM, product and routing identifiers and the error
                // text so the caller can report which item failed.
                ret.iScheduleId = 0;
                ret.strBOMName = objRes.strBOMName;
                ret.strProductCode = objRes.strProductCode;
                ret.strRoutingCode = objRes.strRoutingCode;
                ret.strProduct = objRes.strProduct;
                ret.strErrorText = objRes.strErrorText;
                ret.bError = objRes.bError;
                // Both dates collapse to the requested date, giving a zero-length span, and the
                // outsourcing fields are cleared.
                ret.dtEnd = dtStart;
                ret.dtStart = dtStart;
                ret.bOutsourced = false;
                ret.iVendor = 0;
            }

            return ret;
        }

       
        /// <summary>
        /// Schedules a whole hierarchy in one engine call; bSave is passed through and the engine's
        /// last flag is fixed to false.
        /// </summary>
        private DataStructs._ScheduleResult ScheduleTheHierarchy(DataStructs.Hierarchy[] arr, Focus.Common.DataStructs.FDateTime dtStart, int iCoId,
            bool bSave)
        {
            return (new AdvanceScheduling()).ScheduleTheHierarchy(arr, dtStart, iCoId, bSave, false);
        }

        /// <summary>
        /// Inserts the hierarchy after the given id and fills lstHierarchyObject with one hierarchy
        /// array per returned result array; it calls the same engine overload as
        /// InsertScheduleTemp.
        /// </summary>
        public List<DataStructs._ScheduleResult[]> InsertSchedule(DataStructs.Hierarchy[] arr, long iInsertAfterId, int iCoId,ref List<DataStructs.Hierarchy[]> lstHierarchyObject)
        {
            return (new AdvanceScheduling()).InsertScheduleTemporary(arr, iInsertAfterId, iCoId,ref lstHierarchyObject);
        }

        /// <summary>
        /// Inserts without an anchor id or time, leaving placement to the engine overload that
        /// takes only the hierarchy and company.
        /// </summary>
        public List<DataStructs._ScheduleResult[]> InsertScheduleNoneTemp(DataStructs.Hierarchy[] arr, int iCoId,ref List<DataStructs.Hierarchy[]> lstHierarchyObject)
        {
            return (new AdvanceScheduling()).InsertScheduleTemporary(arr,  iCoId, ref lstHierarchyObject);
        }

        public List<DataStructs._ScheduleResult[]> InsertScheduleNoneTemp(DataStructs.Hierarchy[] arr, int iCoId, ref List<DataStructs.Hierarchy[]> lstHierarchyObject,long iProductionOrderId, bool bAllowUserToHoldProces)
        {
            AdvanceScheduling objScheduling = new AdvanceScheduling();
            
            // These two fields are set on an instance created in this call, so no other caller's
            // scheduling sees them.
            objScheduling.m_iProcessWisePO = iProductionOrderId;
            objScheduling.m_bAllowUserToHoldProces = bAllowUserToHoldProces;

            return objScheduling.InsertScheduleTemporary(arr, iCoId, ref lstHierarchyObject);
        }
        
        public List<DataStructs._ScheduleResult[]> InsertScheduleTemp(DataStructs.Hierarchy[] arr, long iInsertAfterScheduleId, int iCoId,ref List<DataStructs.Hierarchy[]> lstHierarchyObject)
        {
            return (new AdvanceScheduling()).InsertScheduleTemporary(arr,  iInsertAfterScheduleId, iCoId,ref lstHierarchyObject);
        }

        public List<DataStructs._ScheduleResult[]> InsertScheduleTemp(DataStructs.Hierarchy[] arr, long iInsertAfterScheduleId, int iCoId, ref List<DataStructs.Hierarchy[]> lstHierarchyObject, long iProductionOrderId, bool bAllowUserToHoldProces)
        {
            AdvanceScheduling objScheduling = new AdvanceScheduling();

            objScheduling.m_iProcessWisePO = iProductionOrderId;
            objScheduling.m_bAllowUserToHoldProces = bAllowUserToHoldProces;

            return objScheduling.InsertScheduleTemporary(arr, iInsertAfterScheduleId, iCoId, ref lstHierarchyObject);
        }
        
        /// <summary>
        /// Anchors the insertion at a point in time rather than after an existing schedule id.
        /// </summary>
        public List<DataStructs._ScheduleResult[]> InsertScheduleByTimeTemp(DataStructs.Hierarchy[] arr, Focus.Common.DataStructs.FDateTime InsertAfterDateTime, int iCoId,ref List<DataStructs.Hierarchy[]> lstHierarchyObject)
        {
            return (new AdvanceScheduling()).InsertScheduleTemporary(arr,  InsertAfterDateTime, iCoId,ref lstHierarchyObject);
        }

        public List<DataStructs._ScheduleResult[]> InsertScheduleByTimeTemp(DataStructs.Hierarchy[] arr, Focus.Common.DataStructs.FDateTime InsertAfterDateTime, int iCoId, ref List<DataStructs.Hierarchy[]> lstHierarchyObject, long iProductionOrderId, bool bAllowUserToHoldProces)
        {
            AdvanceScheduling objScheduling = new AdvanceScheduling();

            objScheduling.m_iProcessWisePO = iProductionOrderId;
            objScheduling.m_bAllowUserToHoldProces = bAllowUserToHoldProces;
            return objScheduling.InsertScheduleTemporary(arr, InsertAfterDateTime, iCoId, ref lstHierarchyObject);
        }

        /// <summary>
        /// Rework variant of the id-anchored insertion, using the engine's separate rework routine.
        /// </summary>
        public List<DataStructs._ScheduleResult[]> InsertScheduleTempForRework(DataStructs.Hierarchy[] arr, long iInsertAfterScheduleId, int iCoId,ref List<DataStructs.Hierarchy[]> lstHierarchyObject)
        {
            return (new AdvanceScheduling()).InsertScheduleTemporaryForRework(arr, iInsertAfterScheduleId, iCoId,ref lstHierarchyObject);
        }
      
        public bool DeleteSchedule(long iScheduleId,int iCoId)
        {
            return (new AdvanceScheduling()).DeleteSchedule(iScheduleId,iCoId);
        }

        public DataStructs._ScheduleResult LoadSchedule(long iScheduleId,int iCoId)
        {
            return (new AdvanceScheduling()).LoadSchedule(iScheduleId,iCoId);
        }
        /// <summary>
        /// Takes the same pair of types the insert methods return and fill, a list of result arrays
        /// and a list of hierarchy arrays; the hold flag defaults to false and the engine's final
        /// flag is always false.
        /// </summary>
        public bool SaveReSchedule(List<DataStructs._ScheduleResult[]> objRes, List<DataStructs.Hierarchy[]> arr, int iLoginId,
            bool bFromReschedule, int iCompId, string sRemarks,bool bAllowUserToHoldProdOrder = false)
        {
             return (new AdvanceScheduling()).SaveReSchedule(objRes, arr, iLoginId,
                                            bFromReschedule, iCompId, sRemarks, bAllowUserToHoldProdOrder, false);
        }

        /// <summary>
        /// Saves a rework reschedule; arrScheduleObject is passed by reference so the engine can
        /// hand objects back to the caller, and the final engine flag is fixed to false.
        /// </summary>
        public bool SaveReScheduleReWork(List<DataStructs._ScheduleResult[]> objRes, List<DataStructs.Hierarchy[]> arr, int iLoginId,
            int iCompId, string sRemarks,ref object[] arrScheduleObject)
        {

            return (new AdvanceScheduling()).SaveReScheduleReWork(objRes, arr, iLoginId,
                                           iCompId, sRemarks, ref arrScheduleObject, false);
        }

        /// <summary>
        /// Checks a forward replan from the given time against the schedule list string, returning
        /// one result and filling lst_ScheduleResult by reference.
        /// </summary>
        public DataStructs._ScheduleResult RePlanOrderCheckScheduleFwd(DataStructs.Hierarchy[] arr, Focus.Common.DataStructs.FDateTime InsertAfterDateTime, int iCoId, string strScheduleList, ref List<DataStructs._ScheduleResult> lst_ScheduleResult)
        {
            return new AdvanceScheduling().RePlanOrderCheckScheduleFwd(arr, InsertAfterDateTime, iCoId, strScheduleList,ref lst_ScheduleResult);
        }

        /// <summary>
        /// Replan insertion; with the defaults bFromReplan is false and both list strings are
        /// empty, and bSave is passed through to the engine.
        /// </summary>
        public List<DataStructs._ScheduleResult[]> InsertScheduleRePlanOrder(DataStructs.Hierarchy[] arr, Focus.Common.DataStructs.FDateTime InsertAfterDateTime, int iCoId, bool bSave, ref List<DataStructs.Hierarchy[]> lstHierarchyObject, bool bFromReplan = false, string strProductionOrderList = "", string strScheduleList = "")
        {
            return (new AdvanceScheduling()).InsertScheduleRePlanOrder(arr, InsertAfterDateTime, iCoId, bSave, ref lstHierarchyObject, bFromReplan, strProductionOrderList, strScheduleList);
        }

        /// <summary>
        /// Takes an FDateTime and returns a System.DateTime from the calendar for the given work
        /// center, calendar and company.
        /// </summary>
        public DateTime GetAvailableShiftOnDate(Focus.Common.DataStructs.FDateTime dt, int iWorkCenter, int iCalender, int iCompanyId)
        {
            return (new SchedulingCalendar()).GetAvailableShiftOnDate(dt, iWorkCenter, iCalender, iCompanyId);
        }

        /// <summary>
        /// Checks a batch of routings in one call, returning an array of results from the engine.
        /// </summary>
        public DataStructs._ScheduleResult[] VerifyRouting(int[] arrRoutingId, int iCompanyId)
        {
            return (new AdvanceScheduling()).VerifyRouting(arrRoutingId, iCompanyId);
        }
    }

    /// <summary>
    /// Explicit values 0 to 3; All is 0 and so is the default value of an uninitialised
    /// RecordOrder.
    /// </summary>
    public enum RecordOrder
    {
        All = 0,
        Previous = 1,
        Current = 2,
        Next = 3
    }
}
