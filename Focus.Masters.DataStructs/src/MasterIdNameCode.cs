using System;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A master of a masters export (MastersData): its id and name.
    /// </summary>
    [Serializable]
    public class MasterIdNameCode
    {
        public int iMasterId { get; set; }
        public string Name { get; set; }
    }
}
