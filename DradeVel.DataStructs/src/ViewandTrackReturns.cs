using System.Collections.Generic;

namespace DradeVel.DataStructs
{
    /// <summary>
    /// The GST portal's view-and-track-returns answer: the returns a GSTIN filed (EFiledlist), as
    /// GSTTriggersController.GSTReturnsCheck's vendor returns check reads it.
    /// </summary>
    public class ViewandTrackReturns
    {
        public List<EFiledlist> EFiledlist { get; set; }
    }
}
