/*
 * Gives each POS action a fixed id, with None at 0; the ids are set one by one and are not in line
 * order, so only each number counts.
 */
namespace Focus.Pos.BusinessObjects
{
    public enum PosActionIds
    {
        None = 0,
        VoidTransaction = 119,
        ChangeQuantity = 114,
        DiscountLineItem = 115,
        CreditSale = 220,
        RestSplitBill = 231,
        RestMergeBill = 232,
        VoidItem = 233,
        Complimentary = 234,
        ChangePrice = 257,
        PreOrder = 148,
        PreOrderCollection = 149,
        RaiseKOT = 306,
        KOTandPrintBill = 307,
        ValidateAveragePurchasePrice = 1000,
        ValidateBatchPrice=1001
    }
}
