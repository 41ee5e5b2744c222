using System.Collections.Generic;
using Focus.Common.DataStructs;
using System;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    /// <summary>
    /// Capacity allocated to one work center or mold on one calendar, with its dated slices in Data
    /// or arrData.
    /// </summary>
    [Serializable]
    public class Allocations
    {
        public int iWorkCenter;              /// Work center
        public int iMoldId;                  /// Mold
        public int iCalId;                   // calender
        public string sWorkCenter;           /// Work center Name
        public string sMold;                 /// Mold name
        public int iCavity;                  /// Cavity Qty
        public decimal dCycleTime;           /// CycleTime
        /// <summary>
        /// The constructor always creates Data. arrData is left null unless the caller fills it.
        /// </summary>
        public List<AllocationData> Data;
           
        public AllocationData[] arrData;

        public string sCapacityTagName;
        public int iCapacityTagId;
        /// <summary>
        /// Min and max bounds for capacity tagged by iCapacityTagId. dConsumptionCapacity is the
        /// amount used against them.
        /// </summary>
        public decimal dMinCapacity;
        public decimal dMaxCapacity;
        public decimal dConsumptionCapacity;

        public ProcessType SchProcessType;     /// Process Type of the Work Center
        public bool bInExistingSchedule;      /// InExistingSchedule flag for Individual schedule or step by sfep schedule
        public int iRoutingId; 
        public int iVariantId;
        public Allocations()
        {
            Data = new List<AllocationData>();
        }        
    }

    /// <summary>
    /// One scheduled slice for a node. Instances sort by the start of their first time entry.
    /// </summary>
    [Serializable]
    public class AllocationData: IComparable
    {
        public long iScheduleId;
        /// <summary>
        /// The code does not check this value, so anything that relies on the 100s convention for
        /// material events must keep it.
        /// </summary>
        public int iNode;                   //equal to 100s for Materail events         
        public int iWorkCenter;
        public int iMold;
        public List<TimeData> arrTimeData;          /// fcapvalue is calculated for this work center or Mold
        public bool bConfirmed;
        public ProcessType SchProcessType;     /// Process Type of the Work Center        
        public bool bInExistingSchedule;      /// InExistingSchedule flag for Individual schedule or step by sfep schedule
        public int iCapacityTagId;
        public decimal dMinCapacity;
        public decimal dMaxCapacity;
        public decimal dConsumptionCapacity;

        public AllocationData()
        {
            // A zero iScheduleId means no schedule has been assigned yet.
            iScheduleId = iNode = 0;
            bConfirmed = false;
            arrTimeData = new List<TimeData>();
        }

        /// <summary>
        /// Throws InvalidCastException if data2 is not an AllocationData. Also fails when either
        /// arrTimeData is empty or the first dtStart has no value, so every element must hold at
        /// least one time entry before it is sorted.
        /// </summary>
        public virtual int CompareTo(object data2)
        {
            AllocationData obj = (AllocationData)data2;
            return arrTimeData[0].dtStart.Value.CompareTo(obj.arrTimeData[0].dtStart.Value);
        }
    }

    /// <summary>
    /// One time interval. dtEndMat is a separate end used for material, next to dtEnd.
    /// </summary>
    [Serializable]
    public class TimeData
    {
        public FDateTime dtStart;
        public FDateTime dtEnd;
        public FDateTime dtEndMat;
        public decimal fQty;             //This is required only for Productive Workcenters
        public double fCapValue;
    }

    public class FinishedDetails
    {
        public int iNode;
        public double dStartAfter;
        public FDateTime dtStart;
        public FDateTime dtFinished;
        public FDateTime dtFinishedMat;
    }

    public class Pending
    {
        public int iFrom;
        public int iTo;
    }

    /// <summary>
    /// Capacities for one routing node. Instances sort by iNodeId in ascending order.
    /// </summary>
    [Serializable]
    public class NodeCapacitiesData: IComparable
    {
        public int iNodeId;
        public bool bCheckForMold;       /// Used to Indicate if there is MAx Windows Count = 1
        /// Indicates more than 1 Process is Operated an Mold
        /// Then Check has to be made for Mold Capacity as well
        public CapacitiesData[] Capacities;
        /// <summary>
        /// List form of Capacities. Nothing here creates either one, so both may be null.
        /// </summary>
        public List<CapacitiesData> arrCapacities;        // Added for Work Hours for the Resource 

        public virtual int CompareTo(object data2)
        {
            NodeCapacitiesData obj = (NodeCapacitiesData)data2;
            return iNodeId.CompareTo(obj.iNodeId);
        }
    }

    /// <summary>
    /// Usage and timing data for one work center or mold on one node. iCategory says which of the
    /// two it is.
    /// </summary>
    [Serializable]
    public class CapacitiesData
    {
        public int iNodeNo;
        public int iCapacity;
        public int iWorkCenter;
        public int iMold;
        public string  sWorkCenterName;
        public int iCalendar;
        public int iCategory;                /// 1: Work Center 2: Mold
        public TimeData[] arrTimeData;          /// This contains work hours and shift Id for the interval

        public double dUsage;
        public double dUsageMat;
        public double dSetupTime;
        public double dSingleTime;
        public double dMinQty;
        public double dTeardownTime; 
    }

    /// <summary>
    /// One routing variant, with its nodes (lstRoutingDet) and the links between them (lstPath).
    /// Both lists are created empty.
    /// </summary>
    public class RoutingInfo
    {
        public int iVariantId;
        public int iRoutingId;
        public List<RoutingDetail> lstRoutingDet;
        public List<Path> lstPath;
        public double dFromLotSize;
        public double dToLotSize;
        public string strCode;
        public int iMainProduct;
        public RoutingInfo()
        {
            lstRoutingDet = new List<RoutingDetail>();
            lstPath = new List<Path>();
        }
    }

    public class RoutingDetail
    {
        public int iNodeNo;
        public int iRBodyId;
        public bool bDontSchedule;
        public ProcessType enProcessType;
        public WCData[] arrWorkCenters;
    }

    /// <summary>
    /// A link from node iFrom to node iTo. dQtyAfter is the quantity after which iTo may start.
    /// </summary>
    public class Path
    {
        public int iFrom;
        public int iTo;
        public double dQtyAfter;
    }

    /// <summary>
    /// Work-center settings used to schedule a routing node.
    /// </summary>
    [Serializable]
    public class WCData
    {
        public int iWorkCenter;          /// WorkCenter Id
        public int iCal;                /// Calendar Id
        public decimal dBaseQty;             //Base Quantity
        public decimal dMinQty;              // Min Qty for Capacity Usage
        /// <summary>
        /// This is a percentage, so 10 means 10%.
        /// </summary>
        public double dOverload;            //Overload Percentage        
        public bool bStartNext;              /// Start Next Work Hours after Time Limit
        public long iTimeLimit;             /// TimeLimit for Start next
        public decimal[] arrStdVals;             //JobCard Standard Values

        public decimal MinCapacity;
        public decimal MaxCapacity;
    }

    public class GeneralMethods
    {
        /// <summary>
        /// Builds a three-character variable name from the character codes 84, 69 + iSeq/26 and 65
        /// + iSeq%26. For example, iSeq 27 gives the codes 84, 70 and 66. A negative iSeq, or one
        /// large enough to push a code past char range, gives unexpected characters or throws.
        /// </summary>
        public static string GenerateProductVariable(int iSeq)
        {
            return string.Format("{0}{1}{2}", Convert.ToChar(84), Convert.ToChar(69 + iSeq / 26), Convert.ToChar(65 + (iSeq % 26)));
        }

        /// <summary>
        /// Builds a column name from a caption and appends "YH".
        /// </summary>
        public static string GenerateColName(string strCaption)
        {
            bool bFirst = true;
            System.Text.StringBuilder strName = new System.Text.StringBuilder("");
            for (int i = 0; i < strCaption.Length; i++)
            {
                if (!Char.IsLetterOrDigit(strCaption[i]) && strCaption[i] != '_' && strCaption[i] < 128)
                {
                    strCaption.Remove(i, 1);
                }
                else
                {
                    // A leading digit is mapped to a letter, so 0 becomes A and 3 becomes D, and
                    // the name never starts with a digit.
                    if (bFirst && Char.IsDigit(strCaption[i]))
                    {
                        strName.Append(Convert.ToChar(strCaption[i] - '0' + 'A'));
                    }
                    else
                    {
                        strName.Append(strCaption[i]);
                    }
                    bFirst = false;
                }
            }
            strName.Append("YH");
            
            return strName.ToString();
        }
    }

    /// <summary>
    /// Result of scheduling one routing. When bError is true, strErrorText holds the message. Only
    /// the class carries DataContract and no member has DataMember, so none of these fields are
    /// written by DataContractSerializer.
    /// </summary>
    [Serializable]
    [DataContractAttribute()]
    public class _ScheduleResult
    {
        public FDateTime dtFinish;
        public FDateTime dtOther;
        public int iRoutingId;
        public string strRoutingCode;
        public string strProduct;
        public string strProductCode;
        public string strBOMName;
        public int iCalId;
        public Allocations[] AllocArray;
        public NodeCapacitiesData[] CapAlloc;
        public bool bError;
        public string strErrorText;

        /// SubContracting for Scheduling
        public bool bOutsourced;
        public int iVendor;
        public long iScheduleId;
        public long iProdOrderId;
    }


    /// <summary>
    /// One production order in a hierarchy, with the data needed to reschedule it and its children.
    /// The old dates keep the earlier values so they can be compared.
    /// </summary>
    [Serializable]
    [DataContractAttribute()]
    public class Hierarchy
    {
        public long iProdOrderId;       /// For getting Children for ProdOrderId
        public int iRoutingId;           /// For Getting ParentInfo        
        public int iParentRoutingId;       /// For Getting Schedule        
        public int iVendorId;
        public bool bOutSourced;
        public double dQty;              /// Input quantity        
        public FDateTime dtStart;         /// For Getting children Start and End Dates
        public FDateTime dtEnd;

        public long iScheduleId;        /// For calling Schedule Methods
        public bool bDontSchedule;       /// Should not be scheduled set to 1
        public int iProduct;            /// Product Required
        public string sProductCode; // product code
        public string sProductName; // product name

        public string strBOMName;
        public string strRoutingCode;

        //Hierarchy
        public string sProductionOrderNo;
        public DateTime DueDate;
        public DateTime oldDueDate;
        public DateTime oldStartDate;
        public DateTime oldEndDate;
        public bool bError;
        public string strErrorText;
    }

    /// <summary>
    /// Allocation result of one scheduling run. It has the same shape as _ScheduleResult but
    /// without the schedule id, product code or BOM name.
    /// </summary>
    [Serializable]
    public class AllocResult
    {
        public FDateTime dtFinish;
        public FDateTime dtOther;
        public int iRoutingId;
        public string strRoutingCode;
        public string strProduct;
        public Allocations[] AllocArray;
        public NodeCapacitiesData[] CapAlloc;
        public bool bError;
        public string strErrorText;

        /// SubContracting for Scheduling
        public bool bOutsourced;
        public int iVendor;
        public long iProdOrderId;
    }
}

namespace DravaTra.DataStructs.Utilities
{
    public class Variable
    {
        public string strVar;
        public double dVal;
    }
}
