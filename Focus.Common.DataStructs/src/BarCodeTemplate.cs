using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// A barcode template as listed (tCore_BarCodeHeader); id '!' carries an error in the name.
    /// </summary>
    [Serializable, DataContract]
    public class BarCodeTemplate
    {
        [DataMember]
        public char TemplateId { get; set; }

        [DataMember]
        public string TemplateName { get; set; }

        [DataMember]
        public bool Default { get; set; }
    }
}
