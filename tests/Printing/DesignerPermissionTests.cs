/*
 * Checks that CheckInvoiceDesignerPermission keeps the designer rights only when the licence
 * info's FA rights have PrintExport set. Otherwise it cuts the array down to full access alone.
 */
using Focus.Common.DataStructs;
using Focus.RD.DataStructs;
using Xunit;

namespace Focus.Tests.Printing
{
    public class DesignerPermissionTests
    {
        private static readonly int[] s_arrRights = { (int)MenuActions.FULL_ACCESS, (int)MenuActions.PRINT_DESIGNER, (int)MenuActions.DESIGN_MODIFY };

        [Fact]
        public void BarcodeDesignerRights_StayOnlyWhenTheLicenceGrantsPrintExport()
        {
            // Each case gets its own copy, because the method takes the array by ref and may
            // replace it.
            int[] arrNoLicence = (int[])s_arrRights.Clone();
            // No licence info at all removes the two designer rights, just as a false flag does.
            new RDDefault().CheckInvoiceDesignerPermission(null, ref arrNoLicence);
            Assert.Equal(new[] { (int)MenuActions.FULL_ACCESS }, arrNoLicence);

            int[] arrNotGranted = (int[])s_arrRights.Clone();
            new RDDefault().CheckInvoiceDesignerPermission(new CDID { ModulesRights = new CDIDRights { FARights = new _FARights() } }, ref arrNotGranted);
            Assert.Equal(new[] { (int)MenuActions.FULL_ACCESS }, arrNotGranted);

            int[] arrGranted = (int[])s_arrRights.Clone();
            new RDDefault().CheckInvoiceDesignerPermission(new CDID { ModulesRights = new CDIDRights { FARights = new _FARights { PrintExport = true } } }, ref arrGranted);
            Assert.Equal(s_arrRights, arrGranted);
        }
    }
}
