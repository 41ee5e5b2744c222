/*
 * Bundles form and view definitions. Unlike ImportExportForm, its Views are full FormDetail
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    [Serializable, DataContract]
    public class FormImportExportData
    {
        [DataMember]
        public FormDetail[] Forms { get; set; }

        [DataMember]
        public FormDetail[] Views { get; set; }
    }
}
