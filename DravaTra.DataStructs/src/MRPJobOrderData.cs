/*
 * Declares MRPJobOrderData, an empty class without members or serialization attributes.
 */
namespace DravaTra.DataStructs
{
    public class MRPJobOrderData
    {
        public MRPJobOrderData()
        { }
    }
}
