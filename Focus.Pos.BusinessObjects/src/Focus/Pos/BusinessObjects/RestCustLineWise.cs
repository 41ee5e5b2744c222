/*
 * Extends CustLineWise with modifier, serve-priority, KOT-status, void-remark and product-status
 * values, a kitchen request image, and print and display flags, reusing the base line's
 * notification and copy behaviour.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class RestCustLineWise : CustLineWise
    {

        public RestCustLineWise()
        {

        }

        /// <summary>
        /// This constructor chains implicitly to the parameterless base constructor, so
        /// ActionsApprovedBy first gets a fresh list; the loop then replaces it with the source's
        /// list, or leaves it as is when LineItem is null. Properties declared on this class are
        /// copied only when LineItem is itself a RestCustLineWise; otherwise they keep their
        /// defaults.
        /// </summary>
        public RestCustLineWise(CustLineWise LineItem)
        {
            foreach (PropertyDescriptor prop in TypeDescriptor.GetProperties(this))
            {
                if (!prop.ComponentType.IsInstanceOfType(LineItem))
                    continue;
                // Push the value of the property from the source object to the destination object
                prop.SetValue(this, prop.GetValue(LineItem));
            }
        }

        [DataMember()]
        public int ModifierType { get; set; }

        [DataMember()]
        public int ModifierTypeIndex { get; set; }

        /// <summary>
        /// KitchenRequestImage has no DataMember, so DataContract transfers drop it; the same holds
        /// for the two flags at the end of the class.
        /// </summary>
        public byte[] KitchenRequestImage { get; set; }

        ServePriority servePriorityType;

        [DataMember()]
        public ServePriority ServePriorityType
        {
            get { return servePriorityType; }
            set
            {
                servePriorityType = value;
                OnPropertyChanged("ServePriorityType");
            }
        }

        KOTStatus itemKOTStatus;

        [DataMember()]
        public KOTStatus ItemKOTStatus
        {
            get { return itemKOTStatus; }
            set
            {
                itemKOTStatus = value;
                OnPropertyChanged("ItemKOTStatus");
                // Also raises a notification under the name ItemKotStatusValue, so anything bound
                // to that name refreshes whenever the status changes.
                OnPropertyChanged("ItemKotStatusValue");
            }
        }

        [DataMember()]
        public int VoidRemarksId { get; set; }

        ProductStatus productStatus;

        [DataMember()]
        public ProductStatus ProductStatus
        {
            get { return productStatus; }
            set
            {
                productStatus = value;
                OnPropertyChanged("ProductStatus");
            }
        }

        public bool DoNotPrintProductToOrder { get; set; }

        public bool DoNotDisplaykitchen { get; set; }
    }
}
