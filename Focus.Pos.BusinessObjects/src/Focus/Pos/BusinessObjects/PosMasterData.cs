/*
 * Pairs a master type with a master id; it carries no serialization attributes.
 */
namespace Focus.Pos.BusinessObjects
{
    public class PosMasterData
    {
        public int MasterType { get; set; }
        public int MasterId { get; set; }
    }
}
