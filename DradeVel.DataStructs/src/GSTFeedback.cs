/*
 * Feedback keyed by id, year and company: five generic int columns, free-text comments, and the
 * date as a long, not a DateTime.
 */
namespace DradeVel.DataStructs
{
    public class GSTFeedback
    {
        public int iId { get; set; }
        public int iYearId { get; set; }
        public int iCompId { get; set; }
        public int iColumn1 { get; set; }
        public int iColumn2 { get; set; }
        public int iColumn3 { get; set; }
        public int iColumn4 { get; set; }
        public int iColumn5 { get; set; }
        public string sComments { get; set; }
        public long dFeedbackDate { get; set; }
    }
}
