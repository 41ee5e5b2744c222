using System;
using System.ServiceModel.Description;
using Focus.Common.DataStructs;
using Focus.Security.BL;
using Focus.Security.DataStructs;
using Xunit;

namespace Focus.Tests.Security
{
    public class LoginTests
    {
        static LoginTests()
        {
            // Under Mono a WCF host or HttpUtility in another test can swap in the web configuration,
            // which lacks the tests' RedisServer; Users' session store must not abort for the missing server.
            if (System.Configuration.ConfigurationManager.AppSettings["RedisServer"] == null)
                System.Configuration.ConfigurationManager.AppSettings["RedisServer"] = "127.0.0.1:6379,abortConnect=false,connectTimeout=5000";
        }

        [Fact]
        public void DomainLoginWithoutDomainOrMachineIsRefusedBeforeTheDatabase()
        {
            bool bLastAttempt = false;
            int iLoginId = 0;
            LoginStruct objResult = new Users().LoginFromDomain(" ", "PC1", DateTime.Now, "127.0.0.1", null, ref bLastAttempt, ref iLoginId, 72);
            Assert.Equal(LoginStatus.DomainException, objResult.Status);
            Assert.Equal("", objResult.SessionId);
        }

        [Fact]
        public void PasswordCipherIsStableSoStoredAndTypedPasswordsCompare()
        {
            // The login compares the stored cipher with the cipher of the typed password.
            string strCipher = Encryption.Encrypt("Secret#1".ToCharArray());
            Assert.Equal(strCipher, Encryption.Encrypt("Secret#1".ToCharArray()));
            Assert.NotEqual(strCipher, Encryption.Encrypt("secret#1".ToCharArray()));
            Assert.Equal("Secret#1", Encryption.Decrypt(strCipher));
        }

        [Fact]
        public void UsersServiceContractLoadsWithBothGetUserNamesOperations()
        {
            // A WCF host or channel for IUsers reads this description; two operations of one
            // name would make it throw.
            ContractDescription objContract = ContractDescription.GetContract(typeof(IUsers));
            Assert.NotNull(objContract.Operations.Find("GetUserNames"));
            Assert.NotNull(objContract.Operations.Find("GetUserNamesByCompany"));
        }
    }
}
