/*
 * Signed-byte enums for payment integration providers and payment types, each with Description
 * captions; Innoviti and CreditDebitCards are the zero defaults.
 */
using System.ComponentModel;

namespace Focus.Pos.BusinessObjects
{
    public enum PaymentIntegrationProvider:sbyte
    {
        [Description("Innoviti")]
        Innoviti = 0,
        [Description("Pine Labs")]
        PineLabs = 1,
        [Description("STC Pay")]
        STCPay = 2,
        [Description("M-Pesa")]
        MPesa = 3,
        [Description("MADA")]
        MADA = 4,
        [Description("Others")]
        Others = 5
    }

    /// <summary>
    /// Payment types run 0 to 2, from cards to GPay.
    /// </summary>
    public enum PaymentIntegrationType : sbyte
    {
        [Description("Credit / Debit Cards")]
        CreditDebitCards = 0,
        [Description("UPI")]
        UPI = 1,
        [Description("GPay")]
        GPay = 2,
    }
}
