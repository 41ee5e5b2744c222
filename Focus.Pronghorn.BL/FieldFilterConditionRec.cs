// Record type of the Pronghorn socket server's cache (stand-in, see ProngHorn.cs).
namespace Focus.Pronghorn.BL
{
    public class FieldFilterConditionRec
    {

        public int Conjunction { get; set; }

        public int FilterOnColumn { get; set; }

        public string FilterOnColumnName { get; set; }

        public int Operator { get; set; }

        public int CompareWith { get; set; }

        public string LinkField { get; set; }

        public string FilterField { get; set; }
    }
}
