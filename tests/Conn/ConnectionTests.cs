/*
 * Pins Connection.GetBindingName, which maps a service type and a secure flag to a configured
 * binding name. Several service types share one binding family; for example, Company and
 * FocusAuditTrails both use the master-services binding. The secure flag only changes wsHttp to
 * wsHttps.
 */
using Focus.Common.DataStructs;
using Focus.Conn;
using Xunit;

namespace Focus.Tests.Conn
{
    public class ConnectionTests
    {
        [Theory]
        [InlineData(ServiceType.Transaction, "wsHttpTrans", "wsHttpsTrans")]
        [InlineData(ServiceType.Company, "wsHttpMasterServices", "wsHttpsMasterServices")]
        [InlineData(ServiceType.FocusAuditTrails, "wsHttpMasterServices", "wsHttpsMasterServices")]
        [InlineData(ServiceType.Security, "wsHttpSecurity", "wsHttpsSecurity")]
        [InlineData(ServiceType.POS, "wsHttpPos", "wsHttpsPos")]
        [InlineData(ServiceType.Option, "wsHttpCommon", "wsHttpsCommon")]
        public void EachServiceTypeGetsItsFamilysHttpOrHttpsBinding(ServiceType type, string strHttp, string strHttps)
        {
            // Passing false selects the plain HTTP binding, and passing true selects its HTTPS
            // twin from the same family.
            Assert.Equal(strHttp, Connection.GetBindingName(false, type));
            Assert.Equal(strHttps, Connection.GetBindingName(true, type));
        }
    }
}
