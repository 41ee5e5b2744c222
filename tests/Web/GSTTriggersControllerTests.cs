using System.Web.Mvc;
using NorvaRa.Controllers;
using Xunit;

namespace Focus.Tests.Web
{
    public class GSTTriggersControllerTests
    {
        // The e-invoice account check asks the GST access point whether credits can be bought
        // online; when the access point does not say yes (here it can't be reached, or its
        // stand-in refuses) the account counts as active and the credits are not read.
        [Fact]
        public void EInvoiceAccountActiveWhenAccessPointRefuses()
        {
            JsonResult objResult = (JsonResult)new GSTTriggersController().GetGetTaxPayerAPIData(1, 42);
            Assert.Equal(true, objResult.Data.GetType().GetProperty("IsaccountActive").GetValue(objResult.Data, null));
        }
    }
}
