using System;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// The masters of one type that a masters export carries (an ArrayOfMastersData element of
    /// the XML the price book's manual import logs from): the type and its masters' ids and names.
    /// </summary>
    [Serializable]
    public class MastersData
    {
        public int iMasterTypeId { get; set; }
        public MasterIdNameCode[] arrMasterIdNameCode { get; set; }
    }
}
