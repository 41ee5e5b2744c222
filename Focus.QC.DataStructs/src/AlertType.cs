namespace Focus.QC.DataStructs
{
    /// <summary>
    /// Alert kinds: the module and screen of a total check's (machine) test alerts, as the total
    /// check's delete removes them (module 25, screen <see cref="QCScreen.TotalCheck"/>, 6, the
    /// screen the requisition raises a total test's alert under); and <see cref="AlertTypes"/>.
    /// </summary>
    public class AlertType
    {
        public const int QCTotalChkHardware = (int)AlertModule.Quality;
        public const int QCTotalChkHardwareUser = (int)QCScreen.TotalCheck;

        /// <summary>
        /// The BOM authorization's alerts, by the status the variants were given: these share
        /// DravaTra.DataStructs.BomAuthorizeStatus' numbers (Reject 2); Propose, which it does not
        /// name, is numbered on (4).
        /// </summary>
        public enum AlertTypes
        {
            Reject = 2,
            Propose = 4
        }
    }
}
