/*
 * Defines menu data for a course. RestCourse holds limits and selection state plus three child
 * lists: layouts, items, and RestCourseBody entries that carry their own sequence, limits and item
 * list. ComboId is repeated on all three types, but no code here checks that nested rows agree
 * with their parent.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class RestCourse : RestMenuFormat
    {
        #region Properties

        [DataMember]
        public int MasterId { get; set; }

        [DataMember]
        public int ComboId { get; set; }

        [DataMember]
        public string Abbreviation { get; set; }

        [DataMember]
        public int MaxVarieties { get; set; }

        [DataMember]
        public int MaxQty { get; set; }

        /// <summary>
        /// IsSelected is a plain auto-property with no change notification, unlike
        /// ReprintBill.IsSelForPrint.
        /// </summary>
        [DataMember]
        public bool IsSelected { get; set; }
        #endregion
        #region Child Properties
        /// <summary>
        /// The child lists have no initializer, so they start as null. They also stay null after
        /// deserialization when the member is absent, so callers should check them before
        /// iterating.
        /// </summary>
        [DataMember]
        public List<RestMenuLayout> CourseLayout { get; set; }

        [DataMember]
        public List<RestItems> CourseItems { get; set; }

        [DataMember]
        public List<RestCourseBody> CourseBodyList { get; set; }

        #endregion
    }
    [Serializable]
    [DataContract]
    public class RestItems : RestMenuFormat
    {
        #region Properties

        [DataMember]
        public int MenuItemId { get; set; }

        [DataMember]
        public int ComboId { get; set; }

        [DataMember]
        public int CourseId { get; set; }

        [DataMember]
        public int ProductId { get; set; }

        [DataMember]
        public string ProductName { get; set; }

        [DataMember]
        public string Abbreviation { get; set; }

        /// <summary>
        /// Quantity and Price are double, so sums over them use binary floating point rather than
        /// the decimal used for bill amounts elsewhere.
        /// </summary>
        [DataMember]
        public double Quantity { get; set; }

        [DataMember]
        public bool IsUpsell { get; set; }
        
        [DataMember]
        public int UnitId { get; set; }

        [DataMember]
        public double Price { get; set; }

        [DataMember]
        public bool ShowPrice { get; set; }

        [DataMember]
        public bool ShowQuantity { get; set; }

        [DataMember]
        public bool HasModifiers { get; set; }

        [DataMember]
        public bool DonotMaintainStockbyBatch { get; set; }

        [DataMember]
        public bool IgnoreFractionInQty { get; set; }

        [DataMember]
        public bool CheckforWeightfromWeighingScale { get; set; }


        #endregion
    }

    /// <summary>
    /// This type sits in a List on RestCourse and is marked [Serializable] like its container.
    /// </summary>
    [Serializable]
    [DataContract]
    public class RestCourseBody
    {
        [DataMember]
        public int MasterId { get; set; }

        [DataMember]
        public int ComboId { get; set; }

        [DataMember]
        public int Sequence { get; set; }

        [DataMember]
        public int MaxVarieties { get; set; }

        [DataMember]
        public int MaxQty { get; set; }

        /// <summary>
        /// Items may appear both here and in RestCourse.CourseItems, and nothing in these types
        /// keeps the two lists in step.
        /// </summary>
        [DataMember]
        public List<RestItems> CourseItems { get; set; }
    }
}
