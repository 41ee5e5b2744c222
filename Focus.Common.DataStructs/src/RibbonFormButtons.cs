/*
 * Positions a button in its group's grid by Row and Column and spans RowSpan by ColumnSpan cells.
 * It also carries the button's text, image paths, image height, text-image layout code, a Tag flag
 * and a click count.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// One button of a ribbon group: its cell in the group's grid and its look.
    /// </summary>
    [Serializable, DataContract]
    public class RibbonFormButtons
    {
        [DataMember]
        public int GroupID { get; set; }

        [DataMember]
        public string ButtonName { get; set; }

        [DataMember]
        public string Content { get; set; }

        [DataMember]
        public int Row { get; set; }

        [DataMember]
        public int Column { get; set; }

        /// <summary>
        /// A span of 1 covers a single cell. For example, Column 2 with ColumnSpan 2 covers columns
        /// 2 and 3 of the same row.
        /// </summary>
        [DataMember]
        public int RowSpan { get; set; }

        [DataMember]
        public int ColumnSpan { get; set; }

        [DataMember]
        public int ImageHeight { get; set; }

        [DataMember]
        public int TextImageRelation { get; set; }

        [DataMember]
        public string BGImageSource { get; set; }

        [DataMember]
        public string ImageSource { get; set; }

        [DataMember]
        public bool Tag { get; set; }

        [DataMember]
        public int Clicks { get; set; }
    }
}
