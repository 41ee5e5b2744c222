/*
 * Carries an old GSTIN with its state name and state code.
 */
namespace DradeVel.DataStructs
{
    public class OLDGSTINDetails
    {
        public string oldgstin { get; set; }
        public string oldstatename { get; set; }
        public string oldstatecd { get; set; }
    }
}
