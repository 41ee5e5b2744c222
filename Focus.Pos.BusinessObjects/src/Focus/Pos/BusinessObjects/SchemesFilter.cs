/*
 * Carries the criteria sent to look up schemes: the moment of the request (date, time and
 * weekday), the outlet, product and screen, numeric ranges and discount settings, and lists of
 * scheme records a caller already holds so a lookup can be narrowed. ExistingSchemeData,
 * MemberSchemeFilter and Filter are small contract types used as members of SchemesFilter. Every
 * property is a plain get/set with no validation, so ids and bounds left unset stay at 0, false or
 * null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class SchemesFilter
    {
        /// <summary>
        /// CurrentTime has a backing field while CurrentDateInt and CurrentTimeInt are
        /// auto-properties; none of the three is computed from another.
        /// </summary>
        private TimeSpan _currentTime;  
        private int _outletId;
        private int _schemeId;
        private int _productId;
        private string _weekday;
        private bool _filterSchemesByProduct;
        private string _SchemeName;
        private short _FromScreen;
        private short _TypeID;
        private int _FreeQty;
        private bool _IsCombined;
        private int _BodyId;
        private short _CriteriaID;
        private double _MinValue;
        private double _MaxValue;
        private int _MinQty;
        private int _MaxQty;
        private short _DiscountTypeID;
        private double _Discount;
        private short _DiscountOn;
        private short _SchemeOn;

        /// <summary>
        /// Current date in the format YYYYMMDD
        /// </summary>
        [DataMember]
        public int CurrentDateInt { get; set; }

        /// <summary>
        /// Current Time
        /// </summary>
        [DataMember]
        public TimeSpan CurrentTime {
            // Setting CurrentTime does not update CurrentTimeInt, so a caller that fills both must
            // keep them in step, for example 14:05:30 as a TimeSpan and 140530 as the HHMMSS
            // integer.
            get { return _currentTime; }
            set { _currentTime = value; }
        }

        /// <summary>
        /// Current Time in the format HHMMSS in 24 hrs format
        /// </summary>
        [DataMember]
        public int CurrentTimeInt { get; set; }

        /// <summary>
        /// Outlet Id for which the records are to be filtered
        /// </summary>
        [DataMember]
        public int OutletId {
            get { return _outletId; }
            set { _outletId = value; }
        }

        /// <summary>
        /// Weekday for which the filters are to be applied eg. Monday etc
        /// </summary>
        [DataMember]
        public string Weekday { 
            // Weekday is a free string; nothing here checks it against day names or against
            // CurrentDateInt.
            get { return _weekday; }
            set { _weekday = value; }
        }

        /// <summary>
        /// Scheme Id, if the records need to be filtered for a particular scheme
        /// </summary>
        [DataMember]
        public int SchemeId
        {
            // A SchemeId of 0 cannot be told apart from an unset one, since the field is a plain
            // int.
            get { return _schemeId; }
            set { _schemeId = value; }
        }

        [DataMember()]
        public string SchemeName
        {
            get { return _SchemeName; }
            set { _SchemeName = value; }
        }

        /// <summary>
        /// Screen from which the filter is requested
        /// </summary>
        [DataMember()]
        public short FromScreen
        {
            // FromScreen is a short while Filter.ScreenId below is an int, so copying one into the
            // other needs an explicit cast, and an int above 32767 would not survive it.
            get { return _FromScreen; }
            set { _FromScreen = value; }
        }

        /// <summary>
        /// Type of the scheme, whether it is an offer or a promo
        /// </summary>
        [DataMember()]
        public short TypeID
        {
            get { return _TypeID; }
            set { _TypeID = value; }
        }

        [DataMember]
        public int ProductId
        {
            get { return _productId; }
            // The setter only stores the id; it does not turn FilterSchemesByProduct on, so the
            // two are set independently.
            set 
            {
                _productId = value;
            }
        }

        [DataMember()]
        public int FreeQty
        {
            get { return _FreeQty; }
            set { _FreeQty = value; }
        }

        [DataMember()]
        public bool IsCombined
        {
            get { return _IsCombined; }
            set { _IsCombined = value; }
        }

        [DataMember()]
        public int BodyId
        {
            get { return _BodyId; }
            set { _BodyId = value; }
        }

        [DataMember()]
        public short CriteriaID
        {
            get { return _CriteriaID; }
            set { _CriteriaID = value; }
        }

        /// <summary>
        /// MinValue/MaxValue and MinQty/MaxQty are stored without any check that the minimum is at
        /// most the maximum.
        /// </summary>
        [DataMember()]
        public double MinValue
        {
            get { return _MinValue; }
            set { _MinValue = value; }
        }

        [DataMember()]
        public double MaxValue
        {
            get { return _MaxValue; }
            set { _MaxValue = value; }
        }

        [DataMember()]
        public int MinQty
        {
            get { return _MinQty; }
            set { _MinQty = value; }
        }

        [DataMember()]
        public int MaxQty
        {
            get { return _MaxQty; }
            set { _MaxQty = value; }
        }

        [DataMember()]
        public short DiscountTypeID
        {
            get { return _DiscountTypeID; }
            set { _DiscountTypeID = value; }
        }

        [DataMember()]
        public double Discount
        {
            get { return _Discount; }
            set { _Discount = value; }
        }

        [DataMember()]
        public short DiscountOn
        {
            get { return _DiscountOn; }
            set { _DiscountOn = value; }
        }

        [DataMember()]
        public short SchemeOn
        {
            get { return _SchemeOn; }
            set { _SchemeOn = value; }
        }

        /// <summary>
        /// SchemeIdsList is a public field, not a property; [DataMember] still serializes it, and
        /// it stays null until a caller assigns a list.
        /// </summary>
        [DataMember()]
        public List<KeyValuePair<short, int>> SchemeIdsList;   

        [DataMember()]
        public bool FilterSchemesByProduct
        {
            get { return _filterSchemesByProduct; }
            set { _filterSchemesByProduct = value; }
        }

        [DataMember()]
        public int LangId { get; set; }

        [DataMember()]
        public int AltLangId { get; set; }
        [DataMember()]
        public bool PreOrderSchemes { get; set; }
        /// <summary>
        /// The property shares its name with the Filter class declared at the end of this file;
        /// each entry pairs a screen id with a scheme id.
        /// </summary>
        [DataMember()]
        public List<Filter> Filter { get; set; }
       
        /// <summary>
        /// To get the schemes data based on the PriceBook Param Data
        /// </summary>
        [DataMember()]
        public PriceBookParams PriceBookParamsData { get; set; }

        /// <summary>
        /// TO get the scheme Data based on the Existing Given Schemedata
        /// </summary>
        [DataMember()]
        public List<ExistingSchemeData> SchemesData { get; set; }

        /// <summary>
        /// To get the Free Scehemes Based ON Existing FreeScehems data
        /// </summary>
        [DataMember()]
        public List<ExistingSchemeData> FreeSchemesData { get; set; }

        /// <summary>
        /// TO Get the Scheme Discoutn Based On ExistingDiscount Data
        /// </summary>
        [DataMember()]
        public List<ExistingSchemeData> SchemeDiscountsData { get; set; }
        /// <summary>
        /// Data For Member Based Schemes
        /// </summary>
        [DataMember()]
        public MemberSchemeFilter MemberSchemeFilter { get; set; }

        /// <summary>
        /// From here on the settings are independent bool and int values; the class applies none of
        /// them itself.
        /// </summary>
        [DataMember()]
        public bool FromErp { get; set; }

        [DataMember()]
        public int SchemeTagId { get; set; }

        [DataMember()]
        public int CustomerId { get; set; }
        /// <summary>
        /// SchemeDate is a separate int from CurrentDateInt, and nothing here ties the two
        /// together.
        /// </summary>
        [DataMember()]
        public int SchemeDate { get; set; }
        
        [DataMember()]
        public bool SchmesImplOnDefinedUnitInCriteria { get; set; }

        [DataMember()]
        public bool PurchaseSchemes { get; set; }
        [DataMember()]
        public int SchemeTagMasterTypeId { get; set; }
        [DataMember()]
        public bool ConsiderDefinedDateTimeToApplySchemes { get; set; }
        [DataMember()]
        public bool FromApp { get; set; }
        [DataMember()]
        public bool InputUnitsInTransaction { get; set; }
        [DataMember()]
        public bool UnitsLoaded { get; set; }
    }

    /// <summary>
    /// Pairs a record id with a modification stamp held as a long; the three lists above use it to
    /// describe records a caller already holds.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ExistingSchemeData
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public long ModifiedDate { get; set; }
    }

    /// <summary>
    /// Get is a plain flag stored beside the member id and member type id; the class does not check
    /// it against either.
    /// </summary>
    [Serializable]
    [DataContract]
    public class MemberSchemeFilter
    {
        [DataMember]
        public bool Get { get; set; }

        [DataMember]
        public int MemberId { get; set; }

        [DataMember]
        public int MemberTypeId { get; set; }
    }
    /// <summary>
    /// ScreenId and SchemesId are independent ints with no validation.
    /// </summary>
    [Serializable]
    [DataContract]
    public class Filter
    {
        [DataMember()]
        public int ScreenId { get; set; }

        [DataMember()]
        public int SchemesId { get; set; }
    }
}
