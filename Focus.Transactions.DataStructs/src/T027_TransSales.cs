/*
 * Defines the serializable data contracts for a sales voucher: a header, its item lines with
 * bin-level quantities, authorization and escalation packets, and the results returned after a
 * post or delete. Most types only hold state. The logic lives in the TransHeader and TransSales
 * constructors, the Reset method, the Quantity setter of TransSales and the FieldId ordering of
 * FooterData. Cloning works through copy constructors. TransHeader and TransSales copy chosen
 * fields, rebuild some nested objects through their own constructors and share others by
 * reference, so a clone is only partly independent of its source.
 */
using System;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;


namespace Focus.Transactions.DataStructs
{

  /// <summary>
  /// Adds two account numbers to the inherited screen field data. Implementing IComparable lets
  /// arrays and lists of these be sorted with Array.Sort or List.Sort by the inherited FieldId.
  /// </summary>
  [Serializable]
  [DataContract]
  public class FooterData : ScreenData, IComparable
  {
    #region Data Members
    private int m_iAcct1;
    private int m_iAcct2;

    [DataMember]
    public int Account1
    {
      get { return m_iAcct1; }
      set { m_iAcct1 = value; }
    }

    [DataMember]
    public int Account2
    {
      get { return m_iAcct2; }
      set { m_iAcct2 = value; }
    }
    #endregion
    /// <summary>
    /// Sorting FooterDatas according to FieldIds
    /// </summary>
    public int CompareTo(object data2)
    {
      try
      {
        // A null argument passes this cast but throws on reading FieldId, and an object of another
        // type fails the cast itself; both cases end in the catch below.
        FooterData TLD2 = (FooterData)data2;
        int Id = FieldId;
        int Id2 = TLD2.FieldId;
        // Plain int comparison: FieldId 3 against 7 gives -1, 7 against 3 gives 1, and equal ids
        // give 0.
        return Id.CompareTo(Id2);
      }
      catch
      {
        // Any failure reports this instance as the smaller one, so a null or foreign argument
        // never throws from this side and is ordered after this instance.
        return -1;
      }
    }
  }

  /// <summary>
  /// Lists attached to a post result: id/name pairs, task schedules and escalation rules. All three
  /// are auto-properties and start null unless a caller sets them.
  /// </summary>
  [Serializable]
  [DataContract]
  public class EscalationData
  {
    [DataMember]
    public System.Collections.Generic.List<IdNamePair> lstAuthIds { get; set;}

    [DataMember]
    public System.Collections.Generic.List<TaskSchedule>  lstSchedules { get; set; }

    [DataMember]
    public System.Collections.Generic.List<Focus.Masters.DataStructs.AuthorizationEscalation> lstEscalate { get; set; }
  }

  /// <summary>
  /// Packet for an authorization check: the line-wise switch, the authorization entries, escalation
  /// rules, and a Reason string with its ReasonField number. The lists start null.
  /// </summary>
  [Serializable]
  [DataContract]
  public class CheckAuthData
  {
    [DataMember]
    public bool bLinewise { get; set; }

    [DataMember]
    public System.Collections.Generic.List<AuthData> lstAuthData { get; set; }

    [DataMember]
    public System.Collections.Generic.List<Focus.Masters.DataStructs.AuthorizationEscalation> lstEscalation { get; set; }

    [DataMember]
    public int ReasonField { get; set; }

    [DataMember]
    public string Reason { get; set; }
  }


  /// <summary>
  /// One authorization entry tied to a node id and body id, with status bytes, a user list and
  /// remark settings. Whether remarks are asked for and whether they are mandatory are held as
  /// separate flags for approval and rejection.
  /// </summary>
  [Serializable]
  [DataContract]
  public class AuthData
  {
    #region Data Members
    private int m_iId;
    private bool m_bLinewise;
    private int m_iNodeId;
    private int m_iBodyId;
    /// <summary>
    /// Status and KeepUnposted are single bytes, so any value stored in them must fit 0 to 255.
    /// </summary>
    private byte m_iStatus;
    private byte m_iKeepUnposted;
    /// <summary>
    /// Starts null, so code reading Users must cope with a missing array as well as an empty one.
    /// </summary>
    private AuthUsers[] m_arrUsers;

    [DataMember]
    public int Id
    {
      get { return m_iId; }
      set { m_iId = value; }
    }

    [DataMember]
    public int NodeId
    {
      get { return m_iNodeId; }
      set { m_iNodeId = value; }
    }

    [DataMember]
    public int BodyId
    {
      get { return m_iBodyId; }
      set { m_iBodyId = value; }
    }

    [DataMember]
    public byte Status
    {
      get { return m_iStatus; }
      set { m_iStatus = value; }
    }

    [DataMember]
    public byte KeepUnposted
    {
      get { return m_iKeepUnposted; }
      set { m_iKeepUnposted = value; }
    }

    [DataMember]
    public AuthUsers[] Users
    {
      get { return m_arrUsers; }
      set { m_arrUsers = value; }
    }

    [DataMember]
    public bool Linewise
    {
      get { return m_bLinewise; }
      set { m_bLinewise = value; }
    }

    [DataMember]
    public string Remarks { get; set; }

    [DataMember]
    public bool RemarksOnAuth { get; set; }

    [DataMember]
    public bool RemarksOnRej { get; set; }

    [DataMember]
    public bool ApprovalRemarksMandatory { get; set; }

    [DataMember]
    public bool RejectionRemarksMandatory { get; set; }
    #endregion
  }

  /// <summary>
  /// Pairs a user id with its UserType, so one Users array can hold ids of different kinds without
  /// ambiguity.
  /// </summary>
  [Serializable]
  [DataContract]
  public class AuthUsers
  {
    #region Data Members
    private int m_iUser;
    private UserType m_Type;

    [DataMember]
    public int UserId
    {
      get { return m_iUser; }
      set { m_iUser = value; }
    }

    [DataMember]
    public UserType UserType
    {
      get { return m_Type; }
      set { m_Type = value; }
    }
    #endregion
  }

  /// <summary>
  /// Result of posting a voucher: the Posted flag, voucher number, header and line ids, errors,
  /// escalation data, mail lists, saved time and UI messages.
  /// </summary>
  [Serializable]
  [DataContract]
  public class VoucherPostStatus
  {
    #region Data Members
    private bool m_bPosted;
    private string m_strVoucherNo;
    private int m_iHeaderId;
    private long[] m_arrTransId;
    private int[] m_arrBodyId;
    private VoucherErrors[] m_arrErrors;
    private EscalationData m_objEscalation;
    private IdNamePair[] m_arrSendMail;

    /// <summary>
    /// Messages is a public field rather than a property, but its [DataMember] still includes it in
    /// the contract.
    /// </summary>
    [DataMember]
    public MessagesToUI[] Messages;
    private int[] m_arrAllBodyId;
    private IdNamePair[] m_arrAuthMails;
    private int m_iSavedTime;

    /// <summary>
    /// This property has no [DataMember]. Because the class carries [DataContract],
    /// DataContractSerializer leaves it out, and a receiver sees false.
    /// </summary>
    public bool Authorized { get; set; }

    [DataMember]
    public bool Posted
    {
      get { return m_bPosted; }
      set { m_bPosted = value; }
    }

    [DataMember]
    public string VoucherNo
    {
      get { return m_strVoucherNo; }
      set { m_strVoucherNo = value; }
    }

    [DataMember]
    public int HeaderId
    {
      get { return m_iHeaderId; }
      set { m_iHeaderId = value; }
    }

    [DataMember]
    public int[] BodyIds
    {
      get { return m_arrBodyId; }
      set { m_arrBodyId = value; }
    }

    [DataMember]
    public long[] TransIds
    {
      get { return m_arrTransId; }
      set { m_arrTransId = value; }
    }

    /// <summary>
    /// DefTransIds is an auto-property, unlike its neighbours, so it has no named backing field and
    /// starts null.
    /// </summary>
    [DataMember]
    public long[] DefTransIds { get; set; }

    [DataMember]
    public VoucherErrors[] Errors
    {
      get { return m_arrErrors; }
      set { m_arrErrors = value; }
    }

    [DataMember]
    public EscalationData Escalations
    {
      get { return m_objEscalation; }
      set { m_objEscalation = value; }
    }

    [DataMember]
    public IdNamePair[] SendMail
    {
      get { return m_arrSendMail; }
      set { m_arrSendMail = value; }
    }

    [DataMember]
    public int[] AllBodyIds
    {
      get { return m_arrAllBodyId; }
      set { m_arrAllBodyId = value; }
    }

    [DataMember]
    public IdNamePair[] AuthMails
    {
      get { return m_arrAuthMails; }
      set { m_arrAuthMails = value; }
    }

    [DataMember]
    public int SavedTime
    {
      get { return m_iSavedTime; }
      set { m_iSavedTime = value; }
    }

    #endregion

    /// <summary>
    /// These two public fields also lack [DataMember]. Like Authorized, DataContractSerializer
    /// drops them, so they only travel in process or through a formatter that follows
    /// [Serializable] and writes all fields.
    /// </summary>
    public MessagesToUI TriggerMessage;
    public bool TriggerDocSuspended;
  }

  /// <summary>
  /// Result of deleting a voucher: the Deleted flag, any exception message held as plain text,
  /// errors and UI messages. All reference members start null.
  /// </summary>
  [Serializable]
  [DataContract]
  public class VoucherDeleteStatus
  {
    #region Data Members
    private bool m_bDeleted;
    private string strException;
    private VoucherErrors[] m_arrErrors;
    private MessagesToUI[] m_arrMsgs;

    [DataMember]
    public string Exception
    {
      get { return strException; }
      set { strException = value; }
    }

    [DataMember]
    public bool Deleted
    {
      get { return m_bDeleted; }
      set { m_bDeleted = value; }
    }

    [DataMember]
    public VoucherErrors[] Errors
    {
      get { return m_arrErrors; }
      set { m_arrErrors = value; }
    }

    [DataMember]
    public MessagesToUI[] Messages
    {
      get { return m_arrMsgs; }
      set { m_arrMsgs = value; }
    }
    #endregion
  }
  /// <summary>
  /// Structure to store Transaction New Version Header Information
  /// </summary>
  [Serializable]
  [DataContract]
  public class TransHeader
  {
    #region Data Members
    private int m_iHeaderId;
    private int m_iVoucherType;
    private string m_strDocNo;
    /// <summary>
    /// Dates and times are stored as int. The default constructor fills Date from the Date helper,
    /// while Time and the created/modified stamps stay 0 until set.
    /// </summary>
    private int m_iDate;
    private int m_iTime;
    private VoucherFlags m_objFlags;
    private int m_iEnteredBy;
    private int m_iModifiedBy;
    private int m_iCreatedDate;
    private int m_iCreatedTime;
    private int m_iModifiedDate;
    private int m_iModifiedTime;
    private int m_iLC;
    private int m_iPmtTerm;
    private short m_iPrintCount;
    private bool m_bModifiedDiffLoc;
    private int m_iEditingLocation;
    private long m_iSyncReceivedDateTime;
    private long m_iProdOrderId;
    private decimal m_dProductionSize;
    private string m_iCreatedByUser;
    private string m_iModifiedByUser;
    private int[] m_arrVersions;
    private BillStatus m_objBillStatus;
    private LinkStatus m_objLinkStatus;
    private int m_iTriggerBaseHeaderId;
    private short m_iEmailCount;
    private VoucherSource m_Source;
    private int m_iProcessId;
    private decimal m_dNet;
    private decimal m_dTransNet;
    private int m_iRepostId;

    [DataMember]
    public int HeaderId
    {
      get { return m_iHeaderId; }
      set { m_iHeaderId = value; }
    }

    [DataMember]
    public long ProdOrderId
    {
      get { return m_iProdOrderId; }
      set { m_iProdOrderId = value; }
    }

    [DataMember]
    public int VoucherType
    {
      get { return m_iVoucherType; }
      set { m_iVoucherType = value; }
    }

    [DataMember]
    public string DocNo
    {
      get { return m_strDocNo; }
      set { m_strDocNo = value; }
    }

    [DataMember]
    public int Date
    {
      get { return m_iDate; }
      set { m_iDate = value; }
    }

    [DataMember]
    public int Time
    {
      get { return m_iTime; }
      set { m_iTime = value; }
    }

    [DataMember]
    public int CreatedDate
    {
      get { return m_iCreatedDate; }
      set { m_iCreatedDate = value; }
    }

    [DataMember]
    public int CreatedTime
    {
      get { return m_iCreatedTime; }
      set { m_iCreatedTime = value; }
    }

    [DataMember]
    public int ModifiedDate
    {
      get { return m_iModifiedDate; }
      set { m_iModifiedDate = value; }
    }

    [DataMember]
    public int ModifiedTime
    {
      get { return m_iModifiedTime; }
      set { m_iModifiedTime = value; }
    }

    [DataMember]
    public VoucherFlags Flags
    {
      get { return m_objFlags; }
      set { m_objFlags = value; }
    }

    [DataMember]
    public int EnteredBy
    {
      get { return m_iEnteredBy; }
      set { m_iEnteredBy = value; }
    }

    [DataMember]
    public int ModifiedBy
    {
      get { return m_iModifiedBy; }
      set { m_iModifiedBy = value; }
    }

    [DataMember]
    public string CreatedByUser
    {
      get { return m_iCreatedByUser; }
      set { m_iCreatedByUser = value; }
    }

    [DataMember]
    public string ModifiedByUser
    {
      get { return m_iModifiedByUser; }
      set { m_iModifiedByUser = value; }
    }

    [DataMember]
    public int LC
    {
      get { return m_iLC; }
      set { m_iLC = value; }
    }

    [DataMember]
    public int PmtTerm
    {
      get { return m_iPmtTerm; }
      set { m_iPmtTerm = value; }
    }

    [DataMember]
    public short PrintCount
    {
      get { return m_iPrintCount; }
      set { m_iPrintCount = value; }
    }

    [DataMember]
    public bool ModifiedDiffLoc
    {
      get { return m_bModifiedDiffLoc; }
      set { m_bModifiedDiffLoc = value; }
    }

    [DataMember]
    public int EditingLocation
    {
      get { return m_iEditingLocation; }
      set { m_iEditingLocation = value; }
    }

    [DataMember]
    public long SyncDateTime
    {
      get { return m_iSyncReceivedDateTime; }
      set { m_iSyncReceivedDateTime = value; }
    }

    [DataMember]
    public decimal ProductionSize
    {
      get { return m_dProductionSize; }
      set { m_dProductionSize = value; }
    }

    [DataMember]
    public int[] Versions
    {
      get { return m_arrVersions; }
      set { m_arrVersions = value; }
    }

    [DataMember]
    public BillStatus BillStatus
    {
      get { return m_objBillStatus; }
      set { m_objBillStatus = value; }
    }

    [DataMember]
    public LinkStatus LinkStatus
    {
      get { return m_objLinkStatus; }
      set { m_objLinkStatus = value; }
    }

    [DataMember]
    public int TriggerBaseHeaderId
    {
      get { return m_iTriggerBaseHeaderId; }
      set { m_iTriggerBaseHeaderId = value; }
    }

    [DataMember]
    public short EmailCount
    {
      get { return m_iEmailCount; }
      set { m_iEmailCount = value; }
    }

    [DataMember]
    public VoucherSource Source
    {
      get { return m_Source; }
      set { m_Source = value; }
    }

    [DataMember]
    public int ProcessId
    {
      get { return m_iProcessId; }
      set { m_iProcessId = value; }
    }

    [DataMember]
    public decimal Net
    {
      get { return m_dNet; }
      set { m_dNet = value; }
    }

    [DataMember]
    public decimal TransNet
    {
      get { return m_dTransNet; }
      set { m_dTransNet = value; }
    }

    [DataMember]
    public int RepostId
    {
      get { return m_iRepostId; }
      set { m_iRepostId = value; }
    }

    [DataMember]
    public _AuthStatus AuthStatus { get; set; }

    #endregion

    /// <summary>
    /// Builds the header for a new voucher. It creates the flags object, sets Date to today, then
    /// calls Reset. Every other member keeps its zero or null default.
    /// </summary>
    public TransHeader()
    {
      // This must run before Reset, which writes straight into m_objFlags and would throw
      // NullReferenceException if the object were missing.
      m_objFlags = new VoucherFlags();
      // GetToday's result for CalendarType.BS is cast to int, so Date holds today's value in
      // whatever int form GetToday produces.
      m_iDate = (int) new Date().GetToday(CalendarType.BS);
      Reset();
    }

    /// <summary>
    /// Invoked while cloning documents
    /// Doesn't clone all fields; ignores Header id, timestamps, docNo, userdetails
    /// </summary>
    /// <param name="objHeader"></param>
    public TransHeader(TransHeader objHeader)
    {
      m_objFlags = new VoucherFlags();

      // Unlike the default constructor, Date is taken from the source rather than today. Reset is
      // also not called, so DocNo stays null instead of empty and the check flags come only from
      // the copied flags.
      m_iDate = objHeader.Date;
      ProdOrderId = objHeader.ProdOrderId;
      VoucherType = objHeader.VoucherType;
      // Flags is rebuilt through the VoucherFlags constructor that takes objHeader.Flags, while
      // BillStatus and AuthStatus below are assigned directly from the source.
      Flags = new VoucherFlags(objHeader.Flags);
      LC = objHeader.LC;
      PmtTerm = objHeader.PmtTerm;
      // Private fields of the source are read directly, which C# allows because both objects are
      // TransHeader.
      m_objBillStatus = objHeader.m_objBillStatus;
      m_iEmailCount = objHeader.m_iEmailCount;
      Source = objHeader.Source;
      PrintCount = objHeader.PrintCount;
      Net = objHeader.Net;
      TransNet = objHeader.TransNet;
      // Time, LinkStatus, Versions, TriggerBaseHeaderId, ProcessId, RepostId, EditingLocation,
      // SyncDateTime, ProductionSize and ModifiedDiffLoc are not copied either and keep their
      // defaults in the clone.
      AuthStatus = objHeader.AuthStatus;
    }

    /// <summary>
    /// Turns on the six validation checks and sets DocNo to an empty string. It leaves every other
    /// flag and field as it is, and it needs m_objFlags to be non-null, so it can be called again
    /// later to restore the checks.
    /// </summary>
    public void Reset()
    {
      m_objFlags.CheckNegativeCash = true;
      m_objFlags.CheckCreditLimit = true;
      m_objFlags.CheckNegativeStock = true;
      m_objFlags.CheckOverdueBills = true;
      m_objFlags.CheckNegativeBudget = true;
      m_objFlags.CheckReorderLevel = true;
      m_strDocNo = String.Empty;
    }
  }

  /// <summary>
  /// Quantity of one item held in one bin for a line, with batch, lot, dates, unit, capacity, skid
  /// and allocation details, plus a bit-flag field.
  /// </summary>
  [Serializable]
  [DataContract]
  public class BinsQuantity
  {
    /// <summary>
    /// Declaring the copy constructor removes the implicit parameterless one, so this restores it
    /// for code that creates an empty instance.
    /// </summary>
    public BinsQuantity() { }

    /// <summary>
    /// Clone BinsQuantity
    /// </summary>
    /// <param name="obj"></param>
    public BinsQuantity(BinsQuantity obj)
    {
      // Copies all 17 properties one by one, so a property added to the class must also be added
      // here or clones will lose it. A null obj throws NullReferenceException at this first read.
      BodyId = obj.BodyId;
      Item = obj.Item;
      BinId = obj.BinId;
      BinName = obj.BinName;
      Quantity = obj.Quantity;
      MfgDate = obj.MfgDate;
      ExpDate = obj.ExpDate;
      Batch = obj.Batch;
      BatchId = obj.BatchId;
      Distance = obj.Distance;
      Level = obj.Level;
      UnitId = obj.UnitId;
      ItemCapacity = obj.ItemCapacity;
      SkidId = obj.SkidId;
      AllocTag = obj.AllocTag;
      Flag = obj.Flag;
      LotNo = obj.LotNo;
    }

    [DataMember]
    public int BodyId { get; set; }

    [DataMember]
    public int Item { get; set; }

    [DataMember]
    public int BinId { get; set; }

    [DataMember]
    public string BinName { get; set; }

    [DataMember]
    public decimal Quantity { get; set; }

    [DataMember]
    public int MfgDate { get; set; }

    [DataMember]
    public int ExpDate { get; set; }

    [DataMember]
    public string Batch { get; set; }

    [DataMember]
    public long BatchId { get; set; }

    [DataMember]
    public int Distance { get; set; }

    [DataMember]
    public int Level { get; set; }

    [DataMember]
    public int UnitId { get; set; }

    [DataMember]
    public decimal ItemCapacity { get; set; }

    [DataMember]
    public int SkidId { get; set; }

    [DataMember]
    public int AllocTag { get; set; }

    //[1]=Uploaded, [2]=Details/Item/Sale, [4]=BaseQty, [8]=PickingList, [16]=Editing/AutoPickingList,[32]=IN, [64]=Deleted, [128]=Modified,[256]=NoAlloc Bin,
    // [512]=WMSRequest, [1024]=ItemBatchQty in different warehouse or bins
    [DataMember]
    public short Flag { get; set; }

    [DataMember]
    public long LotNo { get; set; }
  }

  // Packet to Passed to Bins-Popup dialog to decide whether to show
  // redundant Binsq Quantity in row
  [Serializable]
  public class BinPopupInput
  {
    /// <summary>
    /// The class has no [DataContract], so serialization follows [Serializable] rules and writes
    /// every field, including the auto-property backing fields. It only carries inputs; nothing
    /// here is computed.
    /// </summary>
    public bool InwardBin { get; set; }

    public bool SingleSelection { get; set; }

    public int HeaderId { get; set; }

    public int ProductId { get; set; }

    public int BingroupId { get; set; }

    public int WarehouseId { get; set; }

    public int UnitId { get; set; }

    public int VoucherType { get; set; }

    public int AllocationTag { get; set; }

    public long BatchId { get; set; }

    public long WMSReqTransId { get; set; }

    public decimal Quantity { get; set; }

    public decimal ProductCapacity { get; set; }

    public string Batch { get; set; }

    // It will hold the default bin Id for Reversed Picked Qty
    public int[] DefaultBinId { get; set; }

    // To exclude the Record in QtyRecords from the selected binSQ(s)
    public int[] ExcludedBins { get; set; } // BinsQ TransIds

    // Previous Quantity
    public BinsQuantity[] PreviousQuantity { get; set; }

    //Old Allocations
    public IdNamePair[] OldAllocations { get; set; }

    public long TransactionId { get; set; }

    public long RefId { get; set; }

    public string UnitName { get; set; }

    public decimal UnitConv { get; set; }
  }

  /// <summary>
  /// A base transaction id with a quantity to release against it. TransSales clones share this
  /// instance with their source rather than duplicating it.
  /// </summary>
  [Serializable]
  [DataContract]
  public class StockToRelease
  {
    [DataMember]
    public long BaseTransactionId { get; set; }

    [DataMember]
    public decimal Quantity { get; set; }
  }

  /// <summary>
  /// One item line: product, quantity in entered, base and alternate terms, stock value, rates and
  /// gross amounts, batch, bins, RMA numbers, scheme, POS and reservation data. Only the Quantity
  /// setter carries logic.
  /// </summary>
  [Serializable]
  [DataContract]
  public class TransSales
  {
    #region Data Members
    private int m_iProduct;
    private decimal m_dQuantity;
    private decimal m_dQtyInBase;
    private decimal m_dAlternateQuantity;
    private decimal m_dStockValue;
    private decimal m_dRate;
    private decimal m_dOrigRate;
    private decimal m_dGross;
    private decimal m_dOrigGross;
    private decimal m_dLocalGross;
    private StockAllocation m_objRelAllocation;
    private BatchData m_objBatchNo;
    private BinsQuantity[] m_arrBins;
    private string m_strBinDisp;
    private string[] m_arrRMANo;
    private string m_strRFID;
    private int m_iSkid;
    private int m_iUnit;
    private int m_iSetId;
    private int m_iComboId;
    private int m_iSchemeId;
    private int m_iSchemeSource;
    private int m_iSchemeBodyId;
    private TransPOS m_objPOS;
    private ScreenData[] m_arrScreen;
    private Reservations m_objReservation;
    private StockToRelease m_objRelease;
    private short m_iQCStatus;

    [DataMember]
    public int Product
    {
      get { return m_iProduct; }
      set { m_iProduct = value; }
    }

    [DataMember]
    public decimal Quantity
    {
      get { return m_dQuantity; }
      set
      {
        // After storing the quantity, OrigGross is derived when OrigRate is already set and
        // OrigGross is still zero. For example, OrigRate 12.5 with Quantity 4 gives OrigGross 50.
        m_dQuantity = value;
        // This runs only while OrigGross is zero, so later quantity changes do not recompute it.
        // Nothing is derived if OrigRate is set after Quantity, and assigning Gross or OrigRate
        // never touches OrigGross.
        if (m_dOrigRate != 0 && m_dOrigGross == 0)
        {
          m_dOrigGross = m_dOrigRate * m_dQuantity;
        }
      }
    }

    [DataMember]
    public decimal BaseQuantity
    {
      get { return m_dQtyInBase; }
      set { m_dQtyInBase = value; }
    }

    [DataMember]
    public decimal AlternateQuantity
    {
      get { return m_dAlternateQuantity; }
      set { m_dAlternateQuantity = value; }
    }


    [DataMember]
    public int Unit
    {
      get { return m_iUnit; }
      set { m_iUnit = value; }
    }

    [DataMember]
    public decimal StockValue
    {
      get { return m_dStockValue; }
      set { m_dStockValue = value; }
    }

    [DataMember]
    public decimal Rate
    {
      get { return m_dRate; }
      set { m_dRate = value; }
    }

    [DataMember]
    public BatchData BatchNo
    {
      get { return m_objBatchNo; }
      set { m_objBatchNo = value; }
    }

    [DataMember]
    public string[] RMANos
    {
      get { return m_arrRMANo; }
      set { m_arrRMANo = value; }
    }

    [DataMember]
    public BinsQuantity[] BinsData
    {
      get { return m_arrBins; }
      set { m_arrBins = value; }
    }

    [DataMember]
    public string BinDisplay
    {
      get { return m_strBinDisp; }
      set { m_strBinDisp = value; }
    }

    [DataMember]
    public decimal OrigRate
    {
      get { return m_dOrigRate; }
      set { m_dOrigRate = value; }
    }

    [DataMember]
    public decimal Gross
    {
      get { return m_dGross; }
      set { m_dGross = value; }
    }

    [DataMember]
    public decimal OrigGross
    {
      get { return m_dOrigGross; }
      set { m_dOrigGross = value; }
    }

    [DataMember]
    public decimal LocalGross
    {
      get { return m_dLocalGross; }
      set { m_dLocalGross = value; }
    }

    [DataMember]
    public ScreenData[] ScreenData
    {
      get { return m_arrScreen; }
      set { m_arrScreen = value; }
    }

    [DataMember]
    public int SetId
    {
      get { return m_iSetId; }
      set { m_iSetId = value; }
    }

    [DataMember]
    public int ComboId
    {
      get { return m_iComboId; }
      set { m_iComboId = value; }
    }

    [DataMember]
    public Reservations Reservation
    {
      get { return m_objReservation; }
      set { m_objReservation = value; }
    }

    [DataMember]
    public StockToRelease StockToRelease
    {
      get { return m_objRelease; }
      set { m_objRelease = value; }
    }

    [DataMember]
    public TransPOS POSData
    {
      get { return m_objPOS; }
      set { m_objPOS = value; }
    }

    [DataMember]
    public string RFID
    {
      get { return m_strRFID; }
      set { m_strRFID = value; }
    }

    [DataMember]
    public int Skid
    {
      get { return m_iSkid; }
      set { m_iSkid = value; }
    }

    [DataMember]
    public short QCStatus
    {
      get { return m_iQCStatus; }
      set { m_iQCStatus = value; }
    }

    [DataMember]
    public int SchemeId
    {
      get { return m_iSchemeId; }
      set { m_iSchemeId = value; }
    }

    [DataMember]
    public int SchemeSource
    {
      get { return m_iSchemeSource; }
      set { m_iSchemeSource = value; }
    }

    [DataMember]
    public int SchemeBodyId
    {
      get { return m_iSchemeBodyId; }
      set { m_iSchemeBodyId = value; }
    }

    [DataMember]
    public StockAllocation RelAllocation
    {
      get { return m_objRelAllocation; }
      set { m_objRelAllocation = value; }
    }
    #endregion


    /// <summary>
    /// Creates an empty line: all amounts are zero and all references null, including BinsData and
    /// ScreenData.
    /// </summary>
    public TransSales() { }
    /// <summary>
    /// Invoked while Clone Voucher
    /// </summary>
    /// <param name="obj"></param>
    public TransSales(TransSales obj)
    {
      // A null source leaves the new line empty instead of throwing.
      if (obj == null) return;

      Product = obj.Product;
      // Quantity is set here before OrigRate, so the setter sees OrigRate 0 and derives nothing.
      // OrigGross is copied as is a few lines below.
      Quantity = obj.Quantity;
      BaseQuantity = obj.BaseQuantity;
      AlternateQuantity = obj.AlternateQuantity;
      Unit = obj.Unit;
      StockValue = obj.StockValue;
      Rate = obj.Rate;
      // BatchNo is rebuilt through its copy constructor only when the source has one; otherwise it
      // stays null.
      if (obj.BatchNo!=null) BatchNo = new BatchData(obj.BatchNo);
      OrigRate = obj.OrigRate;
      Gross = obj.Gross;
      OrigGross = obj.OrigGross;
      // ScreenData and RMANos are arrays assigned by reference, so the clone and its source share
      // the same array instances and see each other's element changes.
      ScreenData = obj.ScreenData;
      // The TransPOS and StockAllocation constructors receive the source objects even when those
      // are null.
      m_objPOS = new TransPOS(obj.m_objPOS);
      
      RMANos = obj.RMANos;
      // Bins are copied element by element into a new array, so changing a clone's bin leaves the
      // source's bin untouched. A null element would throw inside the BinsQuantity copy
      // constructor.
      if (obj.BinsData != null)
      {
        BinsData = new BinsQuantity[obj.BinsData.Length];
        for (int i = 0; i < obj.BinsData.Length; i++)
        {
          BinsData[i] = new BinsQuantity(obj.BinsData[i]);
        }
      }
      BinDisplay = obj.BinDisplay;
      // Reservation and StockToRelease are assigned by reference and shared with the source.
      Reservation = obj.Reservation;
      StockToRelease = obj.StockToRelease;
      RFID = obj.RFID;
      Skid = obj.Skid;
      SchemeId = obj.SchemeId;
      SchemeSource = obj.SchemeSource;
      SchemeBodyId = obj.SchemeBodyId;
      SetId = obj.SetId;
      ComboId = obj.ComboId;
      QCStatus = obj.QCStatus;
      // LocalGross is not copied and stays 0 in the clone, unlike Gross and OrigGross.
      RelAllocation = new StockAllocation(obj.RelAllocation);
    }
  }
}
