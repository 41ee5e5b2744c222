using System;

namespace Focus.Pronghorn.BL
{
    /// <summary>
    /// The caches the Pronghorn server keeps for a company.
    /// </summary>
    public class InitFlags
    {
        public bool MastersEnabled { get; set; }
    }
}
