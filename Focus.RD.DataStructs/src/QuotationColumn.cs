/*
 * Declares an empty type marked for both binary and data-contract serialization.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.RD.DataStructs
{
    [Serializable, DataContract]
    public class QuotationColumn
    {
    }
}
