/*
 * Records where member points were saved from, fixed from PosSale at 0 to GiftVoucherSale at 3.
 */
namespace Focus.Pos.BusinessObjects
{
  public  enum PointsSavingFrom
    {
        PosSale = 0,
        ImportExcel = 1,
        ManualEntry = 2,
        GiftVoucherSale=3

    }
}
