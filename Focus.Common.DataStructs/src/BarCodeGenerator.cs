using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// A barcode template with its layout: the initial string, and either the pack fields
    /// (PackData, field ids) or the body fields with their widths (BodyData), and the products it
    /// is for.
    /// </summary>
    [Serializable, DataContract]
    public class BarCodeGenerator
    {
        [DataMember]
        public char TemplateId { get; set; }

        [DataMember]
        public string TemplateName { get; set; }

        [DataMember]
        public string InitialString { get; set; }

        [DataMember]
        public bool IsPackData { get; set; }

        [DataMember]
        public bool Default { get; set; }

        [DataMember]
        public int[] PackData { get; set; }

        [DataMember]
        public BarCodeBody[] BodyData { get; set; }

        [DataMember]
        public int[] Products { get; set; }
    }
}
