using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using Focus.CoreTransaction.UI.PosService;
using Xunit;

namespace Focus.Tests.CoreTransactionUI
{
    // The screens ask the POS service for preferences with RequestPreferences and keep the answer
    // only when it comes back acknowledged Success; no service runs here, so the messages are
    // checked in the form the service reads and writes them.
    public class PosServiceTests
    {
        private const string Messages = "http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages";

        [Fact]
        public void PreferenceRequestCarriesCompanyAndAnAcknowledgedReplyReadsAsSuccess()
        {
            StringBuilder sb = new StringBuilder();
            using (XmlWriter w = XmlWriter.Create(sb))
                new DataContractSerializer(typeof(RequestPreferences)).WriteObject(w, new RequestPreferences { AccessToken = string.Empty, CompanyID = 7 });
            Assert.Contains("<CompanyID>7</CompanyID>", sb.ToString());
            Assert.Contains("xmlns=\"" + Messages + "\"", sb.ToString());

            string strReply = "<ResponsePreferences xmlns=\"" + Messages + "\"><Acknowledge>Success</Acknowledge></ResponsePreferences>";
            using (XmlReader r = XmlReader.Create(new StringReader(strReply)))
                Assert.Equal(AcknowledgeType.Success, ((ResponsePreferences)new DataContractSerializer(typeof(ResponsePreferences)).ReadObject(r)).Acknowledge);
            Assert.NotEqual(AcknowledgeType.Success, new ResponsePreferences().Acknowledge);
        }
    }
}
