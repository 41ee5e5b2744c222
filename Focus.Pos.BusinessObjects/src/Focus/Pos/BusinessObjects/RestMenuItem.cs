/*
 * Menu item record that inherits every formatting, audit and sync property of RestMenuFormat and
 * adds links to a menu and a product, an abbreviation and price/quantity display flags.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [DataContract]
    [Serializable]
    public class RestMenuItem:RestMenuFormat
    {
        [DataMember]
        public int MenuItemId { get; set; }

        [DataMember]
        public int RestMenuId { get; set; }

        [DataMember]
        public int ProductId { get; set; }

        [DataMember]
        public string Abbreviation { get; set; }

        [DataMember]
        public bool ShowPrice { get; set; }

        [DataMember]
        public bool ShowQuantity { get; set; }
        [DataMember]
        public int ProductMake { get; set; }
    }
}
