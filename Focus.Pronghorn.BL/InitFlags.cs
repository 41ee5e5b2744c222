using System;

namespace Focus.Pronghorn.BL
{
    /// <summary>
    /// The caches the Pronghorn server keeps for a company. Asking the server to start, a cache
    /// whose preference is off is set to 2 (not kept); the *Enabled flags are the server's answer.
    /// </summary>
    public class InitFlags
    {
        public int Batches { get; set; }
        public int Links { get; set; }
        public int Masters { get; set; }
        public int Preferences { get; set; }
        public int Pricebooks { get; set; }
        public int Reservations { get; set; }
        public int IBals { get; set; }
        public int VoucherWizard { get; set; }

        public bool MastersEnabled { get; set; }
        public bool PreferenceEnabled { get; set; }
        public bool PriceBookEnabled { get; set; }
        public bool LinkEnabled { get; set; }
        public bool VoucherWizardEnabled { get; set; }
    }
}
