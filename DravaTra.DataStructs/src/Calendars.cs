/*
 * Declares the in-memory data for shift calendars, work-center restrictions, holidays,
 * production-order hierarchies and reservations. It also declares one static class whose public
 * static lists act as a process-wide cache. Every caller in the process reads and writes the same
 * list instances in that cache. Field initializers make each cached list start empty rather than
 * null, but because the fields are not readonly any caller can replace them outright. The
 * remaining classes hold no behaviour: they are plain property or field bags, and only the ones
 * marked with data-contract attributes take part in data-contract serialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Focus.Common.DataStructs;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    /// <summary>
    /// Holds only static members, so there is one copy of each list and flag per process, shared by
    /// every schedule run until some caller clears or reassigns it.
    /// </summary>
    public static class CalendarStaticMethods
    {
        
        //These are required for Caching the data various methods will get data from here to avoid multiple DB calls..    	    	
    	public static List<AllShiftList> m_lstAllShiftList = new List<AllShiftList>();    
    	public static List<WorkCenterRestrictions> m_lstWorkCenterRestrictions = new List<WorkCenterRestrictions>();       	
    	public static List<WorkWeekRestrictions> m_lstWorkWeekRestrictions = new List<WorkWeekRestrictions>();       	                           
        /// <summary>
        /// Holiday rows cached per calendar, using the serializable holiday type declared further
        /// down.
        /// </summary>
        public static List <ListofHolidaysForSchedule> m_lstHoliDays = new List<ListofHolidaysForSchedule>();
        public static List <BreakTimings> m_lstBreakTimings = new List<BreakTimings>();

        /// <summary>
        /// Starts false, so a fresh process treats a run as not coming from a replan until a caller
        /// sets it.
        /// </summary>
        public static bool m_bFromReplan = false;               /// Key Variable used to block the update to Work Hours for each cycle
        /// from next cycle onwards ReUse Existing Schedules
        public static string m_strScheduleList = "";           /// List of Existing Schedules, ReUse these for next cycle
        /// <summary>
        /// Schedule ids are kept here as longs, while the field above holds schedules as one
        /// string; the shown code does not keep the two in step.
        /// </summary>
        public static List<long> m_lstSchedules = new List<long>();
    	public static List<Allocations> m_lstAllocations = new List<Allocations>();    	       	
    	/// <summary>
    	/// Holds the schedule result type from the scheduling data, not the ScheduleResult class
    	/// declared below in this file.
    	/// </summary>
    	public static List<_ScheduleResult> m_lst_ScheduleResult = new List<_ScheduleResult>();          /// For Showing Scheduling Result List Box Captions        
    }    
    
    /// <summary>
    /// One shift interval, with working and break durations held as TimeSpan next to absolute start
    /// and end DateTimes; it carries separate break records for the slot and for the whole shift.
    /// </summary>
    public class Shifts
    {
        public DateTime dtStartTime { get; set; }
        public DateTime dtEndTime { get; set; }
        public int iShiftId { get; set; }
        public int iDayId { get; set; }        
        public int iShiftType { get; set; }                 // (Non Clock,Clock)
        public TimeSpan tsSlotTimeWorking { get; set; }     // Total Time Working
        public TimeSpan tsSlotTimeBreak { get; set; }       // Total Time Break
        public BreakTimings SlotBreakTimings { get; set; }
        public BreakTimings ShiftBreakTimings { get; set; }    
        public bool bRoundClockShift { get; set; }
    }

    /// <summary>
    /// A single break window on one work center, bounded by two DateTimes.
    /// </summary>
    public class BreakTimings
    {
        public int iWorkcenterId { get; set; }
        public DateTime dtStart { get; set; }
        public DateTime dtEnd { get; set; }       
    }

    /// <summary>
    /// iDay is a byte, so it holds 0 to 255; iFrom and iTo are plain ints whose unit the shown code
    /// does not fix.
    /// </summary>
    public class AllShiftList
    {
        public int iCalId { get; set; }
        public byte iDay { get; set; }
        public int iFrom { get; set; }
        public int iTo { get; set; }
        public int iShiftId { get; set; }
    }

    /// <summary>
    /// Dates here are ints, not DateTime, so range checks compare integer values directly.
    /// </summary>
    public class WorkCenterRestrictions
    {
        public int iCalId { get; set; }
        public int iStartDate { get; set; }
        public int iEnddate { get; set; }
        public int iWorkCenterId { get; set; }
    }

    /// <summary>
    /// Same integer date range as the work-center restriction, but it points at a work week id
    /// instead.
    /// </summary>
    public class WorkWeekRestrictions
    {
        public int iCalId { get; set; }
        public int iStartDate { get; set; }
        public int iEnddate { get; set; }
        public int iWorkWeekId { get; set; }
    }

    public class HoliDays
    {
        public int iCalId { get; set; }
    }

    /// <summary>
    /// Splits shifts into the current day and another day, each list with its own clock flag;
    /// neither list is initialised here, so both stay null until assigned.
    /// </summary>
    public class ShiftData
    {
        public bool bCurrentDayClock { get; set; }
        public List<Shifts> CurrentDayShifts { get; set; }

        public bool bOtherDayClock { get; set; }
        public List<Shifts> OtherDayShifts { get; set; }
    }

    /// <summary>
    /// Only members marked as data members are serialized by the data-contract serializer;
    /// HolidayDate to ToHolidayDate gives a range rather than a single day.
    /// </summary>
    [Serializable]
    [DataContractAttribute()]
    public class ListofHolidaysForSchedule
    {
        [DataMemberAttribute()]
        public Date HolidayDate { get; set; }

        [DataMemberAttribute()]
        public Date ToHolidayDate { get; set; }

        [DataMemberAttribute()]
        public bool IsHoliday { get; set; }

        [DataMemberAttribute()]
        public int CalId { get; set; }

        /// <summary>
        /// An array that is never initialised here, so it is null unless the sender filled it.
        /// </summary>
        [DataMemberAttribute()]
        public int[] ShiftIds { get; set; }
    }

    /// <summary>
    /// Uses public fields rather than properties; lstHierarchy starts null and must be assigned
    /// before it is enumerated.
    /// </summary>
    public class RootLevelProductionOrders
    {
        public long iProdOrderId;
        public long iScheduleId;
        public DateTime dtStartDate;
        public int iOrderStatus;
        public List<HierarchyScheduleChildPO> lstHierarchy;
    }

    /// <summary>
    /// Keeps the previous due, start and end dates next to DueDate, so a caller can compare old and
    /// new values after rescheduling.
    /// </summary>
    public class HierarchyScheduleChildPO
    {
        public double dQuantity;        /// Input quantity        
        public int iParentRoutingId;       /// For Getting Schedule        
        public int iRoutingId;           /// For Getting ParentInfo        
        public long iProdOrderId;       /// For getting Children for ProdOrderId
        public long iScheduleId;        /// For calling Schedule Methods
        public int iProduct;            /// Product Required
        public string sProductCode; // product code
        public string sProductName; // product name

        //Hierarchy
        public string sProductionOrderNo;
        public DateTime DueDate;
        public DateTime oldDueDate;
        public DateTime oldStartDate;
        public DateTime oldEndDate;
        public _ScheduleResult objSchedule;
    }
    /// <summary>
    /// Marked Serializable but not as a data contract, so it suits serializers that walk all public
    /// and private fields; FDateTime comes from the common data structures.
    /// </summary>
    [Serializable]
    public class ScheduleResult
    {
        public FDateTime dtStart;
        public FDateTime dtEnd;
        public long iScheduleId;

        /// SubContracting for Scheduling
        public bool bOutsourced;
        public int iVendor;
        public string strRoutingCode;
        public string strProduct;
        public string strProductCode;
        public string strBOMName;
        /// <summary>
        /// bError is paired with strErrorText, so callers check the flag before reading the text.
        /// </summary>
        public bool bError;
        public string strErrorText;
    }

    /// <summary>
    /// Header of a calendar work-center restriction; StartDate and EndDate are ints like the cached
    /// restriction classes, and both child lists are null until set.
    /// </summary>
    [Serializable]
    [DataContractAttribute()]
    public class CalWCRestrictHeader
    {
        [DataMemberAttribute()]
        public int RestrictId{get;set;} // restrictId = hHeaderId
        
        [DataMemberAttribute()]
        public string RestrictName{get;set;}
                
        [DataMemberAttribute()]
        public int CalId{get;set;}
                
        [DataMemberAttribute()]
        public int StartDate{get;set;}
        
        [DataMemberAttribute()]
        public int EndDate { get; set;}

        [DataMemberAttribute()]
        public List<CalWCRestrictDetails> lstCalWCRestrictDetails { get; set; }

        [DataMemberAttribute()]
        public List<CalWCMapping> lstCalWCMapping { get; set; }

    }

    [Serializable]
    [DataContractAttribute()]
    public class CalWCRestrictDetails
    {
        [DataMemberAttribute()]
        public int DetailId { get; set; }

        /// <summary>
        /// RestrictId here links a detail row back to its header's RestrictId.
        /// </summary>
        [DataMemberAttribute()]
        public int RestrictId {get;set;} // cal restrict id or body restrict id or mapping id
        
        [DataMemberAttribute()]
        public int ShiftId {get;set;}
        
    }

    /// <summary>
    /// One mapping row linking a restriction header, a body id, a shift and a work center.
    /// </summary>
    [Serializable]
    [DataContractAttribute()]
    public class CalWCMapping
    {
        [DataMemberAttribute()]
        public int MapId { get; set; }

        [DataMemberAttribute()]
        public int RestrictId{get;set;}
        
        [DataMemberAttribute()]
        public int BodyId{get;set;}
        
        [DataMemberAttribute()]
        public int ShiftId{get;set;}
        
        [DataMemberAttribute()]
        public int WorkcenterId{get;set;}        
    }
    /// <summary>
    /// Bundles shift and work-center pick lists for one restriction.
    /// </summary>
    [Serializable]
    [DataContractAttribute()]
    public class ShiftWCDetails
    {
        [DataMemberAttribute()]
        public List<IdNameTag> lstShifts { get; set; }
        
        [DataMemberAttribute()]
        public List<IdNameTag> lstWorkcenters { get; set; }

        /// <summary>
        /// Has no data-member attribute, so the data-contract serializer leaves it out and the
        /// receiver sees it as null.
        /// </summary>
        public CalWCRestrictHeader objCalWCRestrictHeader { get; set; }
    }
  
    //Class For Reservations
    public class AllocDetailsData
    {
        public long iScheduleId { get; set; }    
        public int iWorkCenter { get; set; }
        /// <summary>
        /// Start, end and material-end are longs rather than DateTime; iEndDateMat gives a separate
        /// end point for material next to iEndDate.
        /// </summary>
        public long  iStartDate { get; set; }
        public long iEndDate { get; set; }
        public long iEndDateMat { get; set; }        
        public int iCal { get; set; }
        public int iCapacity { get; set; }
        public decimal fTotalALtQty { get; set; } // tot alt qty
        public List<AllocDetailsQtyData> lstAllocDetailsQtyData { get; set; }
    }
    //Class For Reservations
    public class AllocDetailsQtyData
    {
        /// <summary>
        /// One quantity line of a reservation, keyed by variant and routing, carrying the quantity
        /// and capacity value as decimals.
        /// </summary>
        public int iVaraintId { get; set; }
        public int iRoutingId { get; set; }
        public decimal fQty { get; set; }
        public decimal fCapValue { get; set; }
    }     	

}
