namespace Focus.GSTN.API.Models.EWayBill
{
    /// <summary>
    /// The e-way bill portal's details of a GSTIN (the answer's data), which the GSTIN pop-up hands
    /// to its view; no code reads a member of it (the views are not shipped), so it names none.
    /// </summary>
    public class GetGSTINDetails
    {
    }
}
