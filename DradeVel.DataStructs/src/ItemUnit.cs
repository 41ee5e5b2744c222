/*
 * Pairs an item id and name with a unit id and name.
 */
namespace DradeVel.DataStructs
{
    public class ItemUnit
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int UnitId { get; set; }
        public string UnitName { get; set; }
    }
}
