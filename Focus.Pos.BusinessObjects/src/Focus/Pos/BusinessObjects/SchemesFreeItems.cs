/*
 * Extends SchemeHeader with optional bill-amount bounds, a flag for whether the bill amount
 * counts, and the single criteria row of a free-item scheme.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class SchemesFreeItems : SchemeHeader
    {
        /// <summary>
        /// The bounds are nullable, so null can mark an absent limit apart from 0; nothing checks
        /// that MinAmt is at most MaxAmt.
        /// </summary>
        double? _minamt;
        double? _maxamt;
        bool _bConsiderBillAmt;
        [DataMember]
        public double? MinAmt
        {
            get { return _minamt; }
            set { _minamt = value;
            OnPropertyChanged("MinAmt");
            }
        }

        [DataMember]
        public double? MaxAmt
        {
            get { return _maxamt; }
            set { _maxamt = value;
            OnPropertyChanged("MaxAmt");
            }
        }

        [DataMember]
        public bool ConsiderBillAmt
        {
            get { return _bConsiderBillAmt; }
            set { _bConsiderBillAmt = value; }
        }
        SchemesFreeCriteriaDtls _Criteria;
        [DataMember]
        public SchemesFreeCriteriaDtls Criteria
        {
            get
            {
                return _Criteria;
            }
            set
            {
                _Criteria = value;
               OnPropertyChanged("Criteria");
            }
        }
    }
}
