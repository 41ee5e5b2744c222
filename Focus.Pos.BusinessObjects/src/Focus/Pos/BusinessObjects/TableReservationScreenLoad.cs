/*
 * Plain holder with no serialization attributes for a constant number, an outlet id, a long
 * date-time, a short occupancy time and a short role id.
 */
namespace Focus.Pos.BusinessObjects
{
    public class TableReservationScreenLoad
    {
        public int ConstNumber { get; set; }
        public int OutletId { get; set; }
        public long SelectDateAndTime { get; set; }
        public short OccupencyTime { get; set; }
        public short ERPRoleId { get; set; }
    }
}
