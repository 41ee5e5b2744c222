/*
 * Payment modes with fixed numbers from AllModes at 0 to UPIBharatQR at 11; 5 is skipped between
 * Wallets and BrandEMI.
 */
namespace Focus.Pos.BusinessObjects
{
    public enum PlutusPaymentMode
    {
        AllModes = 0,
        Card = 1,
        Cash = 2,
        Points = 3,
        Wallets = 4,
        BrandEMI = 6,
        Sodexo = 7,
        PhonePe = 8,
        UPIPayTM = 9,
        UPISale = 10,
        UPIBharatQR = 11
    }
}
