/*
 * Holds one criteria row of a free-item scheme: which criteria and product selection apply,
 * quantity and value bounds, the item tree, the free groups it hands out and the mandatory items.
 * Most setters raise OnPropertyChanged with their own name so a bound view refreshes;
 * CombineWithOtherSchemes, the two lists, StatusId and the trailing auto-properties do not. Bounds
 * are kept twice, as strings and as numbers, and the class never converts between the two forms.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    /// <summary>
    /// Every property carries [DataMember], so all of them are written by data-contract
    /// serialization, including those that raise no change notification.
    /// </summary>
    [Serializable]
    [DataContract]
    public class SchemesFreeCriteriaDtls : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Fields start at 0, false or null; the two lists stay null until assigned.
        /// </summary>
        int _id;
        int _freeschemeheaderid;
        short _criteriaid;
        short _prodselcriteriaid;
        string _criteria;
        string _minqty;
        string _maxqty;
        string _minvalue;
        string _maxvalue;
        int _TreeID;
        string _prodselcriteria;
        bool _bCombineWithOtherSchemes;
        string _TreeName;
        string _criteriaitemids;
        double _minqtyd;
        double _maxqtyd;
        double? _minvalued;
        double? _maxvalued;
        List<SchemesFreeGroupDtls> freeSchemesGrpDtlsList;
        List<Schemes_Body2> _MandatoryItemsList;
        short _iStatusId;

        [DataMember]
        public int Id
        {
            get { return _id; }
            set { _id = value;
            // The name passed to OnPropertyChanged is a literal string, so renaming a property
            // means changing this text too, or listeners keyed on the old name stop being told.
            OnPropertyChanged("Id");
            }
        }

        [DataMember]
        public int FreeSchemeHeaderId
        {
            get { return _freeschemeheaderid; }
            set { _freeschemeheaderid = value;
            OnPropertyChanged("FreeSchemeHeaderId");
            }
        }

        [DataMember]
        public short CriteriaId
        {
            get { return _criteriaid; }
            set { _criteriaid = value;
            OnPropertyChanged("CriteriaId");
            }
        }

        [DataMember]
        public short ProdSelCriteriaId
        {
            get { return _prodselcriteriaid; }
            set { _prodselcriteriaid = value;
            OnPropertyChanged("ProdSelCriteriaId");
            }
        }

        [DataMember]
        public string Criteria
        {
            get { return _criteria; }
            set { _criteria = value;
            OnPropertyChanged("Criteria");
            }
        }

        /// <summary>
        /// MinQty, MaxQty, MinValue and MaxValue are strings stored as given; setting "10" here
        /// leaves MinQtyI at whatever it held, since nothing parses one into the other.
        /// </summary>
        [DataMember]
        public string MinQty
        {
            get { return _minqty; }
            set { _minqty = value;
            OnPropertyChanged("MinQty");
            }
        }

        [DataMember]
        public string MaxQty
        {
            get { return _maxqty; }
            set { _maxqty = value;
            OnPropertyChanged("MaxQty");
            }
        }

        [DataMember]
        public string MinValue
        {
            get { return _minvalue; }
            set { _minvalue = value;
            OnPropertyChanged("MinValue");
            }
        }

        [DataMember]
        public string MaxValue
        {
            get { return _maxvalue; }
            set { _maxvalue = value;
            OnPropertyChanged("MaxValue");
            }
        }

        [DataMember]
        public int TreeID
        {
            get { return _TreeID; }
            set { _TreeID = value;
            OnPropertyChanged("TreeID");
            }
        }

        [DataMember]
        public string ProdSelCriteria
        {
            get { return _prodselcriteria; }
            set { _prodselcriteria = value;
            OnPropertyChanged("ProdSelCriteria");
            }
        }
        [DataMember]
        public bool CombineWithOtherSchemes
        {
            // This setter and StatusId's raise no notification, unlike their neighbours.
            get { return _bCombineWithOtherSchemes; }
            set { _bCombineWithOtherSchemes = value; }
        }

        [DataMember]
        public string TreeName
        {
            get { return _TreeName; }
            set { _TreeName = value;
            OnPropertyChanged("TreeName");
            }
        }

        /// <summary>
        /// CriteriaItemIds is a single string whose layout this class does not define.
        /// </summary>
        [DataMember]
        public string CriteriaItemIds
        {
            get { return _criteriaitemids; }
            set { _criteriaitemids = value;
            OnPropertyChanged("CriteriaItemIds");
            }
        }

        /// <summary>
        /// The quantity bounds are plain doubles, so 0 and unset look alike, while MinValueD and
        /// MaxValueD are nullable and can mark an absent bound as null.
        /// </summary>
        [DataMember]
        public double MinQtyI
        {
            get { return _minqtyd; }
            set { 
                _minqtyd = value;
                OnPropertyChanged("MinQtyI");
            }
        }

        [DataMember]
        public double MaxQtyI
        {
            get { return _maxqtyd; }
            set { 
                _maxqtyd = value;
                OnPropertyChanged("MaxQtyI");
            }
        }

        [DataMember]
        public double? MinValueD
        {
            get { return _minvalued; }
            set { 
                _minvalued = value;
                OnPropertyChanged("MinValueD");
            }
        }

        [DataMember]
        public double? MaxValueD
        {
            get { return _maxvalued; }
            set { 
                _maxvalued = value;
                OnPropertyChanged("MaxValueD");
            }
        }

        /// <summary>
        /// Replacing either list is not announced, and changes made inside a list raise no events
        /// of their own.
        /// </summary>
        [DataMember]
        public List<SchemesFreeGroupDtls> FreeSchemesGrpDtlsList
        {
            get { return freeSchemesGrpDtlsList; }
            set { freeSchemesGrpDtlsList = value; }
        }

        [DataMember]
        public List<Schemes_Body2> MandatoryItemsList
        {
            get { return _MandatoryItemsList; }
            set { _MandatoryItemsList = value; }
        }
        [DataMember]
        public short StatusId
        {
            get { return _iStatusId; }
            set { _iStatusId = value; }
        }
        [DataMember]
        public int UnitId { get; set; }
        [DataMember]
        public int BaseUnitId { get; set; }
        /// <summary>
        /// UnitPair and UnitIdNamePair are two separate lists of unit pairs; neither is filled from
        /// the other.
        /// </summary>
        [DataMember]
        public List<Focus.Common.DataStructs.IdNamePair> UnitPair { get; set; }
        [DataMember]
        public List<CustUnitIdNamePair> UnitIdNamePair { get; set; }
        [DataMember]
        public bool ApplyToNewlyCreatedProducts { get; set; }
        [DataMember]
        public string Groupidspresent { get; set; }
    }
}
