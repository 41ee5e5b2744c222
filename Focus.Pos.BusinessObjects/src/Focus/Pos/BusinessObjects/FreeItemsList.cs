/*
 * Carries one free-item line together with the base lines that earned it, the scheme and scheme
 * body ids, and the line-level scheme records for both sides; it only holds data and computes
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class FreeItemsList
    {
        public CustLineWise FreeItem { get; set; }
        public List<CustLineWise> BaseItems { get; set; }
        public Int32 SchemeId { get; set; }
        public Int32 SchemeBodyId { get; set; }
        public short FromScreen { get; set; }
        public PromoTypes PromoType { get; set; }
        public SchemeImplementedType SchemeImplType { get; set; }
        public CustLineWiseScheme FreeItemScheme { get; set; }
        public List<CustLineWiseScheme> BaseItemsSchemes { get; set; }
    }
}
