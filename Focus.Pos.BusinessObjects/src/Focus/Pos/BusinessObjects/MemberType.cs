/*
 * Describes one member type's loyalty rules: purchase and point thresholds, accumulation and
 * redemption values, time periods and expiry. It is a data contract that also tells listeners
 * about changes through NotifyPropertyChangedBase. Most setters store the value and then call
 * OnPropertyChanged with the property's name. Name, Code and TypeIDs only store the value, so a
 * view bound to them does not learn of changes made after binding.
 */
using System;
using System.Diagnostics;

using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class MemberType : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Fields are hidden from the debugger, so only the properties show. Binary serialization
        /// through [Serializable] writes these fields under their own names.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _ID;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _Name;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _Code;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _Description;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _MinimumPurchaseValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _MinimumPointsEarned;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _ConversionTimePeriod;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _PointsAccumulationValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _PointsRedemptionValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _PointsExpiryInDays;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _MemberTypeExpiryInMonths;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _MinimumPurchaseToRetainMemberType;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _MinimumPointsToRetainMemberType;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _RedemptionTimePeriod;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _MemberTypeIDs;

        [DataMember]
        public int ID
        {
            get { return _ID; }
            // The name passed to OnPropertyChanged is a literal string that must match the
            // property name exactly. If the property is renamed but the string is not, listeners
            // keep waiting on the old name.
            set { _ID = value; OnPropertyChanged("ID"); }
        }
        [DataMember]
        public string Name
        {
            get { return _Name; }
            // No notification is raised here: setting Name stores the value silently, unlike
            // Description below. Code behaves the same way.
            set { _Name = value; }
        }
        [DataMember]
        public string Code
        {
            get { return _Code; }
            set { _Code = value; }
        }
        [DataMember]
        public string Description
        {
            get { return _Description; }
            // There is no equality check, so assigning the same value again still calls
            // OnPropertyChanged.
            set { _Description = value; OnPropertyChanged("Description"); }
        }
        [DataMember]
        public decimal MinimumPurchaseValue
        {
            get { return _MinimumPurchaseValue; }
            // DataContractSerializer fills data members through their setters. Deserializing a
            // MemberType therefore calls OnPropertyChanged once for each notifying property.
            set { _MinimumPurchaseValue = value; OnPropertyChanged("MinimumPurchaseValue"); }
        }
        [DataMember]
        public decimal MinimumPointsEarned
        {
            get { return _MinimumPointsEarned; }
            set { _MinimumPointsEarned = value; OnPropertyChanged("MinimumPointsEarned"); }
        }
        [DataMember]
        public int ConversionTimePeriod
        {
            get { return _ConversionTimePeriod; }
            set { _ConversionTimePeriod = value; OnPropertyChanged("ConversionTimePeriod"); }
        }
        [DataMember]
        public decimal PointsAccumulationValue
        {
            get { return _PointsAccumulationValue; }
            set { _PointsAccumulationValue = value; OnPropertyChanged("PointsAccumulationValue"); }
        }
        [DataMember]
        public decimal PointsRedemptionValue
        {
            get { return _PointsRedemptionValue; }
            set { _PointsRedemptionValue = value; OnPropertyChanged("PointsRedemptionValue"); }
        }
        [DataMember]
        public int PointsExpiryInDays
        {
            get { return _PointsExpiryInDays; }
            set { _PointsExpiryInDays = value; OnPropertyChanged("PointsExpiryInDays"); }
        }
        [DataMember]
        public int MemberTypeExpiryInMonths
        {
            get { return _MemberTypeExpiryInMonths; }
            set { _MemberTypeExpiryInMonths = value; OnPropertyChanged("MemberTypeExpiryInMonths"); }
        }
        [DataMember]
        public decimal MinimumPurchaseToRetainMemberType
        {
            get { return _MinimumPurchaseToRetainMemberType; }
            set { _MinimumPurchaseToRetainMemberType = value; OnPropertyChanged("MinimumPurchaseToRetainMemberType"); }
        }
        [DataMember]
        public int MinimumPointsToRetainMemberType
        {
            get { return _MinimumPointsToRetainMemberType; }
            // MinimumPointsToRetainMemberType is int while MinimumPointsEarned is decimal. A
            // comparison widens the int to decimal, and only the decimal side can hold fractional
            // points.
            set { _MinimumPointsToRetainMemberType = value; OnPropertyChanged("MinimumPointsToRetainMemberType"); }
        }
        [DataMember]
        public int RedemptionTimePeriod
        {
            get { return _RedemptionTimePeriod; }
            set { _RedemptionTimePeriod = value; OnPropertyChanged("RedemptionTimePeriod"); }
        }
        /// <summary>
        /// TypeIDs keeps _MemberTypeIDs as one string and raises no change notification. Its format
        /// is left to the code that fills it.
        /// </summary>
        [DataMember]
        public string TypeIDs 
        {
            get { return _MemberTypeIDs; }
            set { _MemberTypeIDs = value; }
        }
    }
}
