/*
 * Pairs a nature and place of supply with an IGST amount only.
 */
namespace DradeVel.DataStructs
{
    public class Cls3BInterURCompositionUINSupplies
    {
        public string NatureofSupplies { get; set; }
        public string PlaceofSupply { get; set; }
        public double IGSTAmount { get; set; }
    }
}
