/*
 * Represents one product's entry for a kitchen, with kitchen, configuration, product, outlet,
 * group and sort details. It derives from NotifyPropertyChangedBase, and only IsChecked and
 * KitchenProductStatusToChange raise notifications when set, so bindings refresh only for those
 * two. All other members are plain auto-properties.
 */
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [DataContract]
    public class KitchenProductStatus : NotifyPropertyChangedBase
    {
        [DataMember] public int Id { get; set; }
        [DataMember] public int KitchenId { get; set; }
        [DataMember] public int KdsConfigId { get; set; }
        [DataMember] public string KitchenName { get; set; }
        [DataMember] public int ProductId { get; set; }
        [DataMember] public string ProductName { get; set; }
        [DataMember] public string ProductCode { get; set; }
        [DataMember] public bool IsProductGroup { get; set; }
        /// <summary>
        /// This field is not a DataMember; the checked state is serialized through IsChecked.
        /// </summary>
        private bool bIsChecked;
        [DataMember]
        public bool IsChecked
        {
            get { return bIsChecked; }
            set
            {
                bIsChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }
        /// <summary>
        /// Replacing the whole object notifies, but changes made to its own members do not go
        /// through this setter and raise nothing here.
        /// </summary>
        KitchenProductStatusToChange kitchenProductStatusToChange;
        [DataMember] public KitchenProductStatusToChange KitchenProductStatusToChange
        {
            get { return kitchenProductStatusToChange; }
            set
            {
                kitchenProductStatusToChange = value;
                OnPropertyChanged("KitchenProductStatusToChange");
            }
        }
        [DataMember] public int OutletId { get; set; }
        [DataMember] public string GroupName { get; set; }
        [DataMember] public short SortType { get; set; }
    }
}
