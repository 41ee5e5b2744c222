/*
 * E-payment record kinds; Summary is zero, then PreOrder, Sales and SalesReturn at one to three.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [DataContract]
    [Serializable]
    public enum EPaymentType
    {
        Summary=0,
        PreOrder=1,
        Sales=2,
        SalesReturn=3
    }
}
