/*
 * A data-contract row for one header of a scheme set: rate, discount and apply settings plus the
 * products it covers, with change notifications raised only for Discount and BodyList.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    /// <summary>
    /// Every property below carries [DataMember], so all of them, including Currency, go through
    /// data-contract serialization.
    /// </summary>
    [Serializable]
    [DataContract]
    public class SchemeSetsBodyHeader : NotifyPropertyChangedBase
    {
        int _headerId;
        short _rateType;
        short _discType;
        double _discount;
        short _prodSelTypeId;
        short _applyType;
        string _applyTypeName;
        short _iStatusId;
        int _treeID;
        double _fixedAmt;
        List<Product> _bodylist;
        bool _bCombineWithOtherSchemes;

        [DataMember]
        public int HeaderId
        {
            get { return _headerId; }
            set { _headerId = value; }
        }

        [DataMember]
        public short RateType
        {
            get { return _rateType; }
            set { _rateType = value; }
        }

        [DataMember]
        public short DiscType
        {
            get { return _discType; }
            set { _discType = value; }
        }

        /// <summary>
        /// Only this setter and BodyList call OnPropertyChanged; a bound view sees edits to any
        /// other property only when it reads that property again.
        /// </summary>
        [DataMember]
        public double Discount
        {
            get { return _discount; }
            set { 
                _discount = value;
                OnPropertyChanged("Discount");
            }
        }

        [DataMember]
        public short ProdSelTypeId
        {
            get { return _prodSelTypeId; }
            set { _prodSelTypeId = value; }
        }

        [DataMember]
        public short ApplyType
        {
            get { return _applyType; }
            set { _applyType = value; }
        }

        [DataMember]
        public string ApplyTypeName
        {
            get { return _applyTypeName; }
            set { _applyTypeName = value; }
        }

        [DataMember]
        public short StatusId
        {
            get { return _iStatusId; }
            set { _iStatusId = value; }
        }

        [DataMember]
        public int TreeID
        {
            get { return _treeID; }
            set { _treeID = value; }
        }

        [DataMember]
        public double FixedAmt
        {
            get { return _fixedAmt; }
            set { _fixedAmt = value; }
        }

        [DataMember]
        public bool CombineWithOtherSchemes
        {
            get { return _bCombineWithOtherSchemes; }
            set { _bCombineWithOtherSchemes = value; }
        }

        /// <summary>
        /// The notification fires when a new list is assigned, not when products are added to or
        /// removed from the existing List&lt;Product&gt;, which raises no events of its own; the
        /// list starts out null.
        /// </summary>
        [DataMember]
        public List<Product> BodyList
        {
            get { return _bodylist; }
            set 
            {
                _bodylist = value;
                OnPropertyChanged("BodyList");
            }
        }
        /// <summary>
        /// Currency is an auto-property with no backing field above and no change notification.
        /// </summary>
        [DataMember]
        public int Currency { get; set; }
    }

}
