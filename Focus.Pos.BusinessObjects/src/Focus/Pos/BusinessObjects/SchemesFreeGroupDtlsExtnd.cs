/*
 * Wraps one free-scheme group with a discount amount, a list of prompts and a quantity-multiply
 * flag; it is a plain holder that raises no change notifications, since it does not derive from
 * NotifyPropertyChangedBase.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    public class SchemesFreeGroupDtlsExtnd
    {
        private double _DiscountAmount;
        private List<SchemesPrompt> _SchemePrompts;
        private SchemesFreeGroupDtls _FSGroup;
        private bool isQtyMulitplyValue;

        /// <summary>
        /// DiscountAmount is stored as given; it is not computed from FSGroup.
        /// </summary>
        [DataMember]
        public double DiscountAmount
        {
            get { return _DiscountAmount; }
            set { _DiscountAmount = value; }
        }

        [DataMember]
        public List<SchemesPrompt> SchemePrompts
        {
            get { return _SchemePrompts; }
            set { _SchemePrompts = value; }
        }

        /// <summary>
        /// Free Scheme Group Details
        /// </summary>
        [DataMember]
        public SchemesFreeGroupDtls FSGroup
        {
            get { return _FSGroup; }
            set { _FSGroup = value; }
        }

        [DataMember]
        public bool IsQtyMulitplyValue
        {
            get { return isQtyMulitplyValue; }
            set { isQtyMulitplyValue = value; }
        }
    }
}
