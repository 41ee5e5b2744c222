using DradeVel.BL;
using Xunit;

namespace Focus.Tests.DradeVelBL
{
    public class EWayBillTransTypeTests
    {
        // The e-way bill's transaction type read back from the voucher's eTrans Type combo (the
        // ids of the combo the e-way bill fields are created with), without the short code;
        // an id outside the combo gives nothing.
        [Fact]
        public void ComboIdsGiveTheirCaptions()
        {
            string sError = "";
            BLPreferences objPref = new BLPreferences();
            Assert.Equal(new[] { "NA", "Outward Export", "Inward Others", "" },
                new[] { objPref.GetETransTypeDesc(0, ref sError), objPref.GetETransTypeDesc(2, ref sError), objPref.GetETransTypeDesc(16, ref sError), objPref.GetETransTypeDesc(17, ref sError) });
        }
    }
}
