/*
 * Bundles scheme-discount definitions for import or export on top of ImportExportBase, with a flag
 * and an XML string carried alongside.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class SchemesDiscountsImportExport : ImportExportBase
    {
        private List<SchemesDiscountDef> _schemesDiscounts;
        private bool _isSchemeDiscountsExist;
        private string _sGVMastersXMLString;

        [DataMember]
        public List<SchemesDiscountDef> SchemesDiscounts
        {
            get { return _schemesDiscounts; }
            set { _schemesDiscounts = value; }
        }

        /// <summary>
        /// The flag is stored as set; nothing here derives it from SchemesDiscounts, so the two can
        /// disagree if only one is updated.
        /// </summary>
        [DataMember]
        public bool IsSchemeDiscountsExist
        {
            get { return _isSchemeDiscountsExist; }
            set { _isSchemeDiscountsExist = value; }
        }

        [DataMember]
        public string GVMastersXMLString
        {
            get { return _sGVMastersXMLString; }
            set { _sGVMastersXMLString = value; }
        }  
    }

}
