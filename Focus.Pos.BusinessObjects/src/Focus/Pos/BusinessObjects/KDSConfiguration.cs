/*
 * Describes kitchen display configuration. A KDSConfiguration row ties an outlet, a location and a
 * ProductId with an IsGroup flag to a list of KDSProperties. Each KDSProperties entry gives one
 * display's id and name, an image, Top and Left coordinates, a preparation time, an alignment code
 * and a list of KdsBody1 links, each naming a FromKDSId. The types nest from configuration to
 * properties to KdsBody1, and every list is null until assigned.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows;

namespace Focus.Pos.BusinessObjects
{
    [DataContract()]
    public class KDSConfiguration
    {
        [DataMember()]
        public Int32 Id { get; set; }
        [DataMember()]
        public int Outlet { get; set; }
        [DataMember()]
        public bool IsGroup { get; set; }
        [DataMember()]
        public int ProductId { get; set; }
        [DataMember()]
        public int LocationId { get; set; }      
        [DataMember()]
        public int CreatedBy { get; set; }
        [DataMember()]
        public int ModifiedBy { get; set; }   
        [DataMember()]
        public int Status { get; set; }
        [DataMember()]
        public List<KDSProperties> KdsProperties { get; set; }
    }

    [DataContract()]
    public class KDSProperties
    {
        /// <summary>
        /// This is a plain backing field for ItemImage. The property hands out this same array, so
        /// edits made through a returned reference change the stored image.
        /// </summary>
        byte[] _itemImage;
        [DataMember()]
        public int Id { get; set; }
        [DataMember()]
        public int HeaderId { get; set; }
        [DataMember()]
        public int KDSId { get; set; }
        [DataMember()]
        public string KDSName { get; set; }      
        [DataMember()]
        public byte[] ItemImage { get { return _itemImage; } set { _itemImage = value; } }
        [DataMember()]
        public double Top { get; set; }
        [DataMember()]
        public double Left { get; set; }
        [DataMember()]
        public string AppearAs { get; set; }      
        [DataMember()]
        public decimal PreparationTime { get; set; }
        [DataMember()]
        public string Description { get; set; }
        [DataMember()]
        public int AlignmentType { get; set; }
        /// <summary>
        /// Each entry links a body id to a FromKDSId; the list is null until assigned.
        /// </summary>
        [DataMember()]
        public List<KdsBody1> FromKds { get; set; }
        [DataMember()]
        public bool IsDefault { get; set; }
    }

    public class KdsBody1
    {
        [DataMember()]
        public int BodyId { get; set; }
        [DataMember()]
        public int FromKDSId { get; set; }
    }
}
