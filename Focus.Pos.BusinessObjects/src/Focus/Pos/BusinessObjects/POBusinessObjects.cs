/*
 * Holds plain data carriers for point-of-sale member features: member card import and export,
 * journal entry references, loyalty points earned and redeemed, master field customization, and
 * member KYC values. Every member is a get/set property over a private or auto-implemented field,
 * with no validation, computation or cross-member logic, so the objects only carry state between
 * layers. Data travels by nesting: a MemberPoints object bundles earning, redemption and
 * calculated-redemption records, and a MasterCustomization owns its body rows. MemberKycBinding
 * keeps KYC values in numbered slots, while MemberKycTable keeps one value per row. The
 * serialization attributes fix the wire shape, so adding, renaming or removing a marked member
 * changes what callers send and receive.
 */
namespace Focus.Pos.BusinessObjects
{
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Runtime.Serialization;
    using System.Windows;
    using Focus.Common.DataStructs;
    using Focus.Transactions.DataStructs;
    using Focus.TranSettings.DataStructs;
    using Focus.Masters.DataStructs;
    using Focus.MRP.DataStructs;
    using Focus.CoreMasters.DataStructs;
    using Focus.RD.DataStructs;

    #region Datastructs

    #region Introduced classes
      /// <summary>
      /// Adds four contract members to whatever ImportExportBase carries. With [DataContract],
      /// serialization is opt-in and only [DataMember] properties are written. Every list starts
      /// null and stays null until assigned, so readers must check before iterating.
      /// </summary>
      [Serializable()]
        [DataContract]
        public class MemberCardImportExport : ImportExportBase
        {
            [DataMember]
            public List<MemberCardSeries> MemberCardRegistration { get; set; }
            [DataMember]
            public List<IdNameList> MemberList { get; set; }
            /// <summary>
            /// Plain ints kept exactly as assigned, duplicates and order included; nothing here
            /// ties these ids to MemberCardRegistration or MemberList entries.
            /// </summary>
            [DataMember]
            public List<int> MemberCardDefId { get; set; }
            /// <summary>
            /// A single string rather than a list; it is null until set and is not parsed or
            /// checked here.
            /// </summary>
            [DataMember]
            public string MasterFromMemberCard { get; set; }
        }

        /// <summary>
        /// Each setter only stores the value in its private field and does no other work, whatever
        /// the NotifyPropertyChangedBase base offers. [DataContract] makes DataContractSerializer
        /// and Json.NET opt-in to the [DataMember] properties. Formatters that follow
        /// [Serializable] write the private fields instead, so both shapes depend on these members.
        /// </summary>
        [Serializable]
        [DataContract]
        public class JournalEntries : NotifyPropertyChangedBase
        {
            #region Fields

            /// <summary>
            /// DebuggerBrowsable Never hides the raw fields from debugger variable windows, so
            /// inspecting an instance shows each value once, through its property; the same
            /// attribute does this in the other classes.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            short _id;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            int _VoucherType;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            string _name;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            string _VT;
          
            #endregion

            #region Properties

            /// <summary>
            /// Id is a short, so it holds only −32768 to 32767. Assigning a wider integer needs an
            /// explicit cast, which wraps in an unchecked context: (short)40000 becomes −25536.
            /// </summary>
            [DataMember]
            public short Id
            {
                get
                {
                    return _id;
                }
                set
                {
                    _id = value;
                }
            }
            /// <summary>
            /// VoucherType and VT are stored independently; setting one leaves the other untouched,
            /// so callers must keep them consistent themselves.
            /// </summary>
            [DataMember]
            public int VoucherType
            {
                get
                {
                    return _VoucherType;
                }
                set
                {
                    _VoucherType = value;
                }
            }
            [DataMember]
            public string Name
            {
                get
                {
                    return _name;
                }
                set
                {
                    _name = value;

                }
            }
            [DataMember]
            public string VT
            {
                get
                {
                    return _VT;
                }
                set
                {
                    _VT = value;

                }
            }

            #endregion

        }
       /// <summary>
       /// Groups one earning record, one redemption record, one calculated redemption and a list of
       /// calculated redemptions, together with location, user, document and opening-balance data.
       /// Every reference member starts null, and the class has no base type.
       /// </summary>
       [DataContract]
       [Serializable]
       public class MemberPoints
       {
           [DebuggerBrowsable(DebuggerBrowsableState.Never)]
           MemberPointsAcquired memberPointsAcquired;
           [DebuggerBrowsable(DebuggerBrowsableState.Never)]
           MemberPointsRedemption memberPointsRedemption;
           [DebuggerBrowsable(DebuggerBrowsableState.Never)]
           MemberPointsRedempCal memberPointsRedemptionCalculate;
           /// <summary>
           /// The list and the single MemberPointsRedemptionCalculated value sit in separate
           /// fields; assigning one never adds to or replaces the other.
           /// </summary>
           [DebuggerBrowsable(DebuggerBrowsableState.Never)]
           List<MemberPointsRedempCal> memberPointRedmpCalList;
           /// <summary>
           /// A byte, so the range is 0 to 255; narrowing a wider value wraps, e.g. (byte)256 is 0
           /// in an unchecked context.
           /// </summary>
           [DataMember]
           public byte ProductWisePointAllcationType { get; set; }
           [DataMember]
           public List<MemberPointsRedempCal> MemberPointsRedempCalList
           {
               get { return memberPointRedmpCalList; }
               set { memberPointRedmpCalList = value; }
           }
           [DataMember]
           public MemberPointsAcquired MemberPointsAcquired
           {
               get
               {
                   return memberPointsAcquired;
               }
               set
               {
                   memberPointsAcquired = value;
               }
           }
           [DataMember]
           public MemberPointsRedemption MemberPointsRedemption
           {
               get
               {
                   return memberPointsRedemption;
               }
               set
               {
                   memberPointsRedemption = value;
               }
           }
           [DataMember]
           public MemberPointsRedempCal MemberPointsRedemptionCalculated
           {
               get { return memberPointsRedemptionCalculate; }
               set { memberPointsRedemptionCalculate = value; }
           } 
           /// <summary>
           /// This LocationId is separate from MemberPointsAcquired.LocationId, and nothing copies
           /// one into the other.
           /// </summary>
           [DataMember]
           public int LocationId { get; set; }
           [DataMember]
           public int ModifiedBy { get; set; }

           /// <summary>
           /// Document entries as IdNamePairPos items; null until assigned.
           /// </summary>
           [DataMember]
           public List<IdNamePairPos> DocumentList { get; set; }

           /// <summary>
           /// Opening-balance rows as MemberPointsBalBody items; null until assigned, not an empty
           /// list.
           /// </summary>
           [DataMember]
           public List<MemberPointsBalBody> OpeningBalBody { get; set; }

           /// <summary>
           /// Byte flag with range 0 to 255; the similar PointAwardedOnSpecialDay on
           /// MemberPointsAcquired is stored separately and never synced with it.
           /// </summary>
           [DataMember]
           public byte PointAllocatedOnSpecialDay { get; set; }
       }

       /// <summary>
       /// One points-earning entry: member, transaction, points, expiry, audit fields and sale
       /// amounts. [DataContract] makes contract serializers opt-in, so they write only the
       /// [DataMember] properties.
       /// </summary>
       [DataContract]
       [Serializable]
       public class MemberPointsAcquired
       {
           #region Fields
           /// <summary>
           /// Id and TransactionId are long while MemberId is int, so a member key above
           /// int.MaxValue (2147483647) cannot go into MemberId without an explicit, wrapping cast.
           /// </summary>
           [DebuggerBrowsable(DebuggerBrowsableState.Never)]
           long iId;
           [DebuggerBrowsable(DebuggerBrowsableState.Never)]
           int iMemberId;
           [DebuggerBrowsable(DebuggerBrowsableState.Never)]
           long iTransactionId;
           /// <summary>
           /// Points is a double, so fractional points survive but sums can show binary rounding:
           /// 0.1 + 0.2 yields 0.30000000000000004.
           /// </summary>
           [DebuggerBrowsable(DebuggerBrowsableState.Never)]
           double iPoints;
           /// <summary>
           /// ExpiryDate is an int while CreatedDate and ModifiedDate are longs, and none is a
           /// DateTime. No conversion happens in this class, so any comparison between them is a
           /// plain integer comparison of whatever encoding the writer chose.
           /// </summary>
           [DebuggerBrowsable(DebuggerBrowsableState.Never)]
           int iExpiryDate;
           #endregion

           #region Properties

           [DataMember]
           public long Id
           {
               get { return iId; }
               set { iId = value; }
           }
           [DataMember]
           public int MemberId
           {
               get { return iMemberId; }
               set { iMemberId = value; }
           }
       
           [DataMember]
           public long TransactionId
           {
               get { return iTransactionId; }
               set { iTransactionId = value; }
           }
           [DataMember]
           public double Points
           {
               get { return iPoints; }
               set { iPoints = value; }
           }
           [DataMember]
           public int ExpiryDate
           {
               get { return iExpiryDate; }
               set { iExpiryDate = value; }
           }
           /// <summary>
           /// A short rather than a bool, so the flag can hold more than two states.
           /// </summary>
           [DataMember]
           public short ImportedFlag { get; set; }
           [DataMember]
           public int ModifiedBy { get; set; }

           [DataMember]
           public int CreatedBy { get; set; }
           [DataMember]
           public int Status { get; set; }
           [DataMember]
           public bool EditedFrom { get; set; }

           [DataMember]
           public int SourceId { get; set; }

           [DataMember]
           public int LocationId { get; set; }

           [DataMember]
           public long CreatedDate { get; set; }

           [DataMember]
           public long ModifiedDate { get; set; }

           [DataMember]
           public int EditingLocation { get; set; }

           [DataMember]
           public int PreviousYearId { get; set; }

           /// <summary>
           /// Lacks [DataMember], so DataContractSerializer and Json.NET skip it on this opt-in
           /// contract and a receiver gets null. Formatters that follow [Serializable] still write
           /// it.
           /// </summary>
           public List<MemberPointsRedemption> MemberPointsRedemptionData { get; set; }
           [DataMember]
           public int OutletId { get; set; }
           [DataMember]
           public string POSVoucherNo { get; set; }
           /// <summary>
           /// GrossAmt is double and NetAmt decimal. C# has no implicit conversion between the two,
           /// so comparing or subtracting them needs an explicit cast such as (decimal)GrossAmt −
           /// NetAmt, and the double side may carry binary rounding.
           /// </summary>
           [DataMember]
           public double GrossAmt { get; set; }
           [DataMember]
           public decimal NetAmt { get; set; }

           [DataMember]
           public byte PointAwardedOnSpecialDay { get; set; }
           /// <summary>
           /// An Int16 here but a byte in MemberPoints.ProductWisePointAllcationType; copying
           /// across needs a cast, and values above 255 wrap when narrowed to byte.
           /// </summary>
           [DataMember]
           public Int16 ProductWisePointCalculationType { get; set; }

           /// <summary>
           /// Int32 key with no link enforced to any definition record; 0 when unset.
           /// </summary>
           [DataMember]
           public Int32 MemberPointDefinitionId { get; set; }

           /// <summary>
           /// Returned products as IdNamePairPos items; null until assigned.
           /// </summary>
           [DataMember]
           public List<IdNamePairPos> ReturnProductList { get; set; }
           #endregion

          

       }

       /// <summary>
       /// One redemption entry. It points to its earning record only through the
       /// MemberPointAcquiredId number, a long like MemberPointsAcquired.Id, and holds no object
       /// reference to that record.
       /// </summary>
       [DataContract]
       [Serializable]
       public class MemberPointsRedemption
       {
           #region Fields
           [DebuggerBrowsable(DebuggerBrowsableState.Never)]
           long iId;
           [DebuggerBrowsable(DebuggerBrowsableState.Never)]
           long iMemberPointsAcquiredId;
           [DebuggerBrowsable(DebuggerBrowsableState.Never)]
           double iPoints;
           [DebuggerBrowsable(DebuggerBrowsableState.Never)]
           int iRedemptionDate;
           #endregion

           #region Properties

           [DataMember]
           public long Id
           {
               get { return iId; }
               set { iId = value; }
           }
           [DataMember]
           public long MemberPointAcquiredId
           {
               get { return iMemberPointsAcquiredId; }
               set { iMemberPointsAcquiredId = value; }
           }
           [DataMember]
           public double Points
           {
               get { return iPoints; }
               set { iPoints = value; }
           }
           /// <summary>
           /// The redemption moment is held three ways: RedemptionDate and RedemptionTime as ints
           /// and RedemptionDateTime as a string. Setting one never updates the others.
           /// </summary>
           [DataMember]
           public int RedemptionDate
           {
               get { return iRedemptionDate; }
               set { iRedemptionDate = value; }
           }
           [DataMember]
           public long TransactionId
           {
               get; set;
           }

           [DataMember]
           public int RedemptionTime
           {
               get; set;
           }
           [DataMember]
           public string RedemptionDateTime { get; set; }
           #endregion

       }

        /// <summary>
        /// Marked [Serializable] without [DataContract]. DataContractSerializer therefore
        /// serializes every field, private ones included, and the [DataMember] marks on the
        /// properties do not decide the shape.
        /// </summary>
        [Serializable]
        public class MasterCustomization
        {
            #region Fields
            /// <summary>
            /// Serialization of this type goes by fields, so these private names are part of the
            /// stored or sent form. Renaming one stops data written under the old name from mapping
            /// back.
            /// </summary>
            private int _iId;
            private string _sFieldName;
            private string _sFieldType;
            private int _iFieldType;
            private bool _bVisibilite;
            private List<MasterCustomizationBoby> _MasterCustBody;
            private string _sCombinedItems;


            #endregion

            #region

            [DataMember]
            public int Id
            {
                get
                {
                    return _iId;
                }
                set
                {
                    _iId = value;
                }
            }

            [DataMember]
            public string FieldName
            {
                get
                {
                    return _sFieldName;
                }
                set
                {
                    _sFieldName = value;
                }
            }

            /// <summary>
            /// FieldTypeString and FieldTypeInt are two independent fields; nothing derives one
            /// from the other or keeps them consistent.
            /// </summary>
            [DataMember]
            public string FieldTypeString
            {
                get
                {
                    return _sFieldType;
                }
                set
                {
                    _sFieldType = value;
                }
            }

            [DataMember]
            public int FieldTypeInt
            {
                get
                {
                    return _iFieldType;
                }
                set
                {
                    _iFieldType = value;
                }
            }

            /// <summary>
            /// Backed by _bVisibilite; under field-based serialization that field name, not
            /// Visibility, is what appears in the data.
            /// </summary>
            [DataMember]
            public bool Visibility
            {
                get
                {
                    return _bVisibilite;
                }
                set
                {
                    _bVisibilite = value;
                }
            }

            /// <summary>
            /// Null until assigned. Each body row carries its own CustMasterId, which this list
            /// never sets or checks against Id.
            /// </summary>
            [DataMember]
            public List<MasterCustomizationBoby> MasterCustBodyList
            {
                get
                {
                    return _MasterCustBody;
                }
                set
                {
                    _MasterCustBody = value;
                }
            }

            /// <summary>
            /// A single string; nothing in the class splits or validates its contents.
            /// </summary>
            [DataMember]
            public string CombinedItems
            {
                get
                {
                    return _sCombinedItems;
                }
                set
                {
                    _sCombinedItems = value;
                }
            }
            #endregion
        }

        /// <summary>
        /// Follows the same rules as MasterCustomization: [Serializable] without [DataContract], so
        /// its three private fields carry the data. CustMasterId is an int, the same type as
        /// MasterCustomization.Id.
        /// </summary>
        [Serializable]
        public class MasterCustomizationBoby
        {
            #region Fields

            private int _iId;
            private int _CustMasterId;
            private string _sItemName;

            #endregion

            #region Properties

            [DataMember]
            public int Id
            {
                get
                {
                    return _iId;
                }
                set
                {
                    _iId = value;
                }
            }

            [DataMember]
            public int CustMasterId
            {
                get
                {
                    return _CustMasterId;
                }
                set
                {
                    _CustMasterId = value;
                }
            }

            /// <summary>
            /// Backed by _sItemName, so field-based serialization uses that name rather than
            /// ItemsName.
            /// </summary>
            [DataMember]
            public string ItemsName
            {
                get
                {
                    return _sItemName;
                }
                set
                {
                    _sItemName = value;
                }
            }

            #endregion
        }

        /// <summary>
        /// Fixed-slot holder of 25 string, 10 bool, 3 DateTime and 3 string-list values, numbered
        /// from 1, plus member and master ids, a deletion-id string and an items name and id pair.
        /// The slots have no built-in meaning; the code that fills an instance decides which value
        /// goes where. The class is opt-in, so a new slot needs both a field and a [DataMember]
        /// property.
        /// </summary>
        [Serializable]
        [DataContract]
        public class MemberKycBinding
        {
            #region Fields

            /// <summary>
            /// iId is exposed as MemberID rather than as an Id property, so a contract payload
            /// carries it under MemberID.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            int iId;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            int imasterid;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            string sdelids;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            string _defaultValue1;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            string _defaultValue2;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            string _defaultValue3;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            string _defaultValue4;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            string _defaultValue5;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            string _defaultValue6;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            string _defaultValue7;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            string _defaultValue8;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            string _defaultValue9;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            string _defaultValue10;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            string _defaultValue11;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            string _defaultValue12;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            string _defaultValue13;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            string _defaultValue14;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            string _defaultValue15;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            string _defaultValue16;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            string _defaultValue17;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            string _defaultValue18;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            string _defaultValue19;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            string _defaultValue20;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            string _defaultValue21;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            string _defaultValue22;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            string _defaultValue23;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            string _defaultValue24;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            string _defaultValue25;

            /// <summary>
            /// Bool slots default to false, so an unset slot cannot be told apart from one
            /// explicitly set to false.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            bool _defaultValueBool1;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            bool _defaultValueBool2;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            bool _defaultValueBool3;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            bool _defaultValueBool4;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            bool _defaultValueBool5;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            bool _defaultValueBool6;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            bool _defaultValueBool7;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            bool _defaultValueBool8;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            bool _defaultValueBool9;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            bool _defaultValueBool10;

            /// <summary>
            /// DateTime is a value type, so an unset date slot reads as DateTime.MinValue, not
            /// null, and cannot be told apart from that value being set.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            DateTime _defaultValueDate1;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            DateTime _defaultValueDate2;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            DateTime _defaultValueDate3;

            /// <summary>
            /// List slots start null, not empty, so readers must check before adding or iterating.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            List<string> _defaultValueList1;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            List<string> _defaultValueList2;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            List<string> _defaultValueList3;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            string _itemsName;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            string _itemsId;

            #endregion

            #region Properties

            [DataMember]
            public int MemberID
            {
                get
                {
                    return iId;
                }
                set
                {
                    iId = value;
                }
            }

            [DataMember]
            public int MasterID
            {
                get
                {
                    return imasterid;
                }
                set
                {
                    imasterid = value;
                }
            }

            /// <summary>
            /// Deletion ids are kept as one string; nothing here splits or parses it.
            /// </summary>
            [DataMember]
            public string DelIDs
            {
                get
                {
                    return sdelids;
                }
                set
                {
                    sdelids = value;
                }
            }

            /// <summary>
            /// String slots start null, and contract serializers send a null slot as null, so
            /// receivers cannot assume an empty string.
            /// </summary>
            [DataMember]
            public string DefaultValue1
            {
                get
                {
                    return _defaultValue1;
                }
                set
                {
                    _defaultValue1 = value;
                }
            }

            [DataMember]
            public string DefaultValue2
            {
                get
                {
                    return _defaultValue2;
                }
                set
                {
                    _defaultValue2 = value;
                }
            }

            [DataMember]
            public string DefaultValue3
            {
                get
                {
                    return _defaultValue3;
                }
                set
                {
                    _defaultValue3 = value;
                }
            }

            [DataMember]
            public string DefaultValue4
            {
                get
                {
                    return _defaultValue4;
                }
                set
                {
                    _defaultValue4 = value;
                }
            }

            [DataMember]
            public string DefaultValue5
            {
                get
                {
                    return _defaultValue5;
                }
                set
                {
                    _defaultValue5 = value;
                }
            }

            [DataMember]
            public string DefaultValue6
            {
                get
                {
                    return _defaultValue6;
                }
                set
                {
                    _defaultValue6 = value;
                }
            }

            [DataMember]
            public string DefaultValue7
            {
                get
                {
                    return _defaultValue7;
                }
                set
                {
                    _defaultValue7 = value;
                }
            }

            [DataMember]
            public string DefaultValue8
            {
                get
                {
                    return _defaultValue8;
                }
                set
                {
                    _defaultValue8 = value;
                }
            }

            [DataMember]
            public string DefaultValue9
            {
                get
                {
                    return _defaultValue9;
                }
                set
                {
                    _defaultValue9 = value;
                }
            }

            [DataMember]
            public string DefaultValue10
            {
                get
                {
                    return _defaultValue10;
                }
                set
                {
                    _defaultValue10 = value;
                }
            }

            [DataMember]
            public string DefaultValue11
            {
                get
                {
                    return _defaultValue11;
                }
                set
                {
                    _defaultValue11 = value;
                }
            }

            [DataMember]
            public string DefaultValue12
            {
                get
                {
                    return _defaultValue12;
                }
                set
                {
                    _defaultValue12 = value;
                }
            }

            [DataMember]
            public string DefaultValue13
            {
                get
                {
                    return _defaultValue13;
                }
                set
                {
                    _defaultValue13 = value;
                }
            }

            [DataMember]
            public string DefaultValue14
            {
                get
                {
                    return _defaultValue14;
                }
                set
                {
                    _defaultValue14 = value;
                }
            }

            [DataMember]
            public string DefaultValue15
            {
                get
                {
                    return _defaultValue15;
                }
                set
                {
                    _defaultValue15 = value;
                }
            }

            [DataMember]
            public string DefaultValue16
            {
                get
                {
                    return _defaultValue16;
                }
                set
                {
                    _defaultValue16 = value;
                }
            }

            [DataMember]
            public string DefaultValue17
            {
                get
                {
                    return _defaultValue17;
                }
                set
                {
                    _defaultValue17 = value;
                }
            }

            [DataMember]
            public string DefaultValue18
            {
                get
                {
                    return _defaultValue18;
                }
                set
                {
                    _defaultValue18 = value;
                }
            }

            [DataMember]
            public string DefaultValue19
            {
                get
                {
                    return _defaultValue19;
                }
                set
                {
                    _defaultValue19 = value;
                }
            }

            [DataMember]
            public string DefaultValue20
            {
                get
                {
                    return _defaultValue20;
                }
                set
                {
                    _defaultValue20 = value;
                }
            }

            [DataMember]
            public string DefaultValue21
            {
                get
                {
                    return _defaultValue21;
                }
                set
                {
                    _defaultValue21 = value;
                }
            }

            [DataMember]
            public string DefaultValue22
            {
                get
                {
                    return _defaultValue22;
                }
                set
                {
                    _defaultValue22 = value;
                }
            }

            [DataMember]
            public string DefaultValue23
            {
                get
                {
                    return _defaultValue23;
                }
                set
                {
                    _defaultValue23 = value;
                }
            }

            [DataMember]
            public string DefaultValue24
            {
                get
                {
                    return _defaultValue24;
                }
                set
                {
                    _defaultValue24 = value;
                }
            }

            [DataMember]
            public string DefaultValue25
            {
                get
                {
                    return _defaultValue25;
                }
                set
                {
                    _defaultValue25 = value;
                }
            }

            [DataMember]
            public bool DefaultValueBool1
            {
                get
                {
                    return _defaultValueBool1;
                }
                set
                {
                    _defaultValueBool1 = value;
                }
            }

            [DataMember]
            public bool DefaultValueBool2
            {
                get
                {
                    return _defaultValueBool2;
                }
                set
                {
                    _defaultValueBool2 = value;
                }
            }

            [DataMember]
            public bool DefaultValueBool3
            {
                get
                {
                    return _defaultValueBool3;
                }
                set
                {
                    _defaultValueBool3 = value;
                }
            }

            [DataMember]
            public bool DefaultValueBool4
            {
                get
                {
                    return _defaultValueBool4;
                }
                set
                {
                    _defaultValueBool4 = value;
                }
            }

            [DataMember]
            public bool DefaultValueBool5
            {
                get
                {
                    return _defaultValueBool5;
                }
                set
                {
                    _defaultValueBool5 = value;
                }
            }

            [DataMember]
            public bool DefaultValueBool6
            {
                get
                {
                    return _defaultValueBool6;
                }
                set
                {
                    _defaultValueBool6 = value;
                }
            }

            [DataMember]
            public bool DefaultValueBool7
            {
                get
                {
                    return _defaultValueBool7;
                }
                set
                {
                    _defaultValueBool7 = value;
                }
            }

            [DataMember]
            public bool DefaultValueBool8
            {
                get
                {
                    return _defaultValueBool8;
                }
                set
                {
                    _defaultValueBool8 = value;
                }
            }

            [DataMember]
            public bool DefaultValueBool9
            {
                get
                {
                    return _defaultValueBool9;
                }
                set
                {
                    _defaultValueBool9 = value;
                }
            }

            [DataMember]
            public bool DefaultValueBool10
            {
                get
                {
                    return _defaultValueBool10;
                }
                set
                {
                    _defaultValueBool10 = value;
                }
            }

            /// <summary>
            /// Holds DateTime.MinValue until assigned, as do DefaultValueDate2 and
            /// DefaultValueDate3.
            /// </summary>
            [DataMember]
            public DateTime DefaultValueDate1
            {
                get
                {
                    return _defaultValueDate1;
                }
                set
                {
                    _defaultValueDate1 = value;
                }
            }

            [DataMember]
            public DateTime DefaultValueDate2
            {
                get
                {
                    return _defaultValueDate2;
                }
                set
                {
                    _defaultValueDate2 = value;
                }
            }

            [DataMember]
            public DateTime DefaultValueDate3
            {
                get
                {
                    return _defaultValueDate3;
                }
                set
                {
                    _defaultValueDate3 = value;
                }
            }

            /// <summary>
            /// Holds whatever list instance the caller assigns, and the slot starts null, as
            /// DefaultValueList2 and DefaultValueList3 also do.
            /// </summary>
            [DataMember]
            public List<string> DefaultValueList1
            {
                get
                {
                    return _defaultValueList1;
                }
                set
                {
                    _defaultValueList1 = value;
                }
            }

            [DataMember]
            public List<string> DefaultValueList2
            {
                get
                {
                    return _defaultValueList2;
                }
                set
                {
                    _defaultValueList2 = value;
                }
            }

            [DataMember]
            public List<string> DefaultValueList3
            {
                get
                {
                    return _defaultValueList3;
                }
                set
                {
                    _defaultValueList3 = value;
                }
            }

            /// <summary>
            /// ItemsName and ItemsId are two independent strings; nothing checks that they describe
            /// the same items or have the same count of entries.
            /// </summary>
            [DataMember]
            public string ItemsName
            {
                get
                {
                    return _itemsName;
                }
                set
                {
                    _itemsName = value;
                }
            }

            [DataMember]
            public string ItemsId
            {
                get
                {
                    return _itemsId;
                }
                set
                {
                    _itemsId = value;
                }
            }

            #endregion
        }

        /// <summary>
        /// Row form of KYC data: each instance holds one FieldValue string for one FieldType of one
        /// MemberId, numbered by RecordNo. Every value travels as text, so bools, dates and lists
        /// must be turned into strings before they can be stored here.
        /// </summary>
        [Serializable]
        [DataContract]
        public class MemberKycTable
        {

            [DataMember]
            public int Id { get; set; }
            [DataMember]
            public int MemberId { get; set; }
            [DataMember]
            public int FieldType { get; set; }
            [DataMember]
            public string FieldValue { get; set; }
            /// <summary>
            /// An int with no uniqueness enforced here; two rows may share a RecordNo.
            /// </summary>
            [DataMember]
            public int RecordNo { get; set; }
            /// <summary>
            /// The contract name is sDelIds, which differs in case and spelling from
            /// MemberKycBinding.DelIDs, so the two do not map onto each other by name.
            /// </summary>
            [DataMember]
            public string sDelIds { get; set; }
        }   
    #endregion

    #endregion


}
