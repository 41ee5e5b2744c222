/*
 * Models tables and guests for merging. MergeTransaction is a checkable entry whose MergeGuest
 * list holds further MergeTransaction items, so one entry can carry nested children of the same
 * type; only IsChecked raises change notification. MergeTableGuest is a flat row with table,
 * voucher, guest, paxes and status fields and no notification.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [DataContract()]
    [Serializable]
    public class MergeTransaction :NotifyPropertyChangedBase
    {
        [DataMember()]
        public int Id { get; set; }
        [DataMember()]
        public string Name { get; set; }
        [DataMember()]
        public string VoucherNo { get; set; }
        /// <summary>
        /// This field is not a DataMember; the data contract serializer writes the checked state
        /// through IsChecked.
        /// </summary>
        private bool isChecked;
        [DataMember()]
        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }
        [DataMember()]
        public string Paxes { get; set; }

        /// <summary>
        /// A self-referencing list of the same type allows nesting to any depth, so code that walks
        /// it should handle children that have their own MergeGuest lists. The list is null until
        /// assigned.
        /// </summary>
        [DataMember()]
        public List<MergeTransaction> MergeGuest { get; set; }
        [DataMember()]
        public int TransStatus { get; set; }
    }
   
    [DataContract()]
    [Serializable]
    public class MergeTableGuest
    {
        [DataMember()]
        public int TableId { get; set; }
        [DataMember()]
        public string TableName { get; set; }
        [DataMember()]
        public string VoucherNo { get; set; }
        [DataMember()]
        public int GuestId { get; set; }
        [DataMember()]
        public string GuestName { get; set; }
        [DataMember()]
        public string Paxes { get; set; }
        [DataMember()]
        public int TransStatus { get; set; }
    }
}
