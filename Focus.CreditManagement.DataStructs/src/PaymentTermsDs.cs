using System;
using System.Runtime.Serialization;

namespace Focus.CreditManagement.DataStructs
{
    /// <summary>
    /// A payment term as IPaymentTerms saves and lists it; no caller sets or reads a member of it.
    /// </summary>
    [Serializable, DataContract]
    public class PaymentTermsDs
    {
    }
}
