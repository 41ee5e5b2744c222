/*
 * Default transaction grid headers, each with its Description caption; values run from zero in
 * declared order except at Nett.
 */
using System.ComponentModel;

namespace Focus.Pos.BusinessObjects
{
    public enum DefaultTransHeaders
    {
        [Description("ItemId")]
        ItemId,
        [Description("Sl.No")]
        ItemSerialNo,
        [Description("ItemCode")]
        ItemCode,
        [Description("Item")]
        Item,
        [Description("Unit")]
        Unit,
        [Description("Quantity")]
        Quantity,
        [Description("Rate")]
        Rate,
        [Description("Gross")]
        Gross,
        /// <summary>
        /// Nett is pinned to 9, so 8 is unused and Batch through Barcode follow as 10 to 15.
        /// </summary>
        [Description("Nett")]
        Nett = 9,
        [Description("Batch")]
        Batch,
        [Description("Narration")]
        Narration,
        [Description("RMA")]
        RMA,
        [Description("Salesman")]
        Salesman,
        [Description("Member")]
        Member,
        [Description("Barcode")]
        Barcode,
    }
}
