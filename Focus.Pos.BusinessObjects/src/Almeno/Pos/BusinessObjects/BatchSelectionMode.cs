/*
 * Ways a batch is chosen for an item, numbered from zero.
 */
namespace Focus.Pos.BusinessObjects
{
    public enum BatchSelectionMode
    {
        PopUp,
        DropDown,
        UserInput,
        BatchPickFIFOsettingfromPOSSales
    }
}
