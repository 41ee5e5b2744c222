/*
 * Two plain serializable records that carry points settings: CriteriaDefinition holds a value
 * range with the points it earns, tied to a body id, and ProductWisePoints holds a points value
 * for one product or product group.
 */
using System;
using System.Runtime.Serialization;


namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class CriteriaDefinition
    {
        [DataMember]
        public int MemberPointsDefBodyId { get; set; }
        [DataMember]
        public double MinValue { get; set; }
        /// <summary>
        /// No check keeps MaxValue at or above MinValue; both default to 0.
        /// </summary>
        [DataMember]
        public double MaxValue { get; set; }
        [DataMember]
        public double AccumulatePoints { get; set; }
    }

    [Serializable]
    [DataContract]
    public class ProductWisePoints
    {
        [DataMember]
        public int ProductId { get; set; }
        [DataMember]
        public Boolean IsProductGroup { get; set; }
        [DataMember]
        public double PointsAccumulateValue { get; set; }
    }
}
