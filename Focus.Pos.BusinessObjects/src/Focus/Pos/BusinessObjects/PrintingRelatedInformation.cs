/*
 * Bundles master field info and data, line-wise and header extra field templates, header extra
 * fields, a BillPrinting object, and the format, outlet and decimal-count settings. Each value is
 * set by the caller, and NumberOfDecimal defaults to 0.
 */
using Focus.Common.DataStructs;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class PrintingRelatedInformation
    {
        /// <summary>
        /// Typed as object[], so the data contract serializer can only write elements whose runtime
        /// types are registered as known types.
        /// </summary>
        [DataMember]
        public object[] MasterFieldInfo { get; set; }
        [DataMember]
        public object[] MasterFieldData { get; set; }
        [DataMember]
        public List<TemplateFields> LineWiseExtraFieldInfo { get; set; }
        [DataMember]
        public List<TemplateFields> HeaderExtraFieldInfo { get; set; }
        [DataMember]
        public List<HeaderExtraFields> HeaderExtraFieldList { get; set; }
        [DataMember]
        public BillPrinting BillPrinting { get; set; }
        [DataMember]
        public int PrintFormatId { get; set; }
        [DataMember]
        public int OutletId { get; set; }
        [DataMember]
        public int NumberOfDecimal { get; set; }
    }
}
