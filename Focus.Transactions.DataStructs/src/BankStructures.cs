/*
 * Defines three serializable id-and-name pairs, for exchange accounts, banks and products, each
 * exposing both values as data members so they can cross data-contract or binary serialization.
 */
using System;
using System.Runtime.Serialization;
namespace Focus.Transactions.DataStructs
{
    [Serializable]
    [DataContract]
    public class ExchangeAccount
    {
        /// <summary>
        /// This is the only constructor here, as in the other two classes, so code creating these
        /// objects must supply both the id and the name; the properties stay settable afterwards.
        /// </summary>
        public ExchangeAccount(int ExchangeAcctID, string ExchangeAcct)
        {
            iExchangeAccountId = ExchangeAcctID;
            sExchangeAccount = ExchangeAcct;
        }

        [DataMember]
        public int iExchangeAccountId { get; set; }

        [DataMember]
        public string sExchangeAccount { get; set; }        
    }

    [Serializable]
    [DataContract]
    public class BankStruct
    {
        public BankStruct(int BankId, string BankName)
        {
            iBankId = BankId;
            sBankName = BankName;
        }

        [DataMember]
        public int iBankId { get; set; }

        [DataMember]
        public string sBankName { get; set; }        
    }

    [Serializable]
    [DataContract]
    public class ProductStruct
    {
        public ProductStruct(int ProdcutID, string ProdcutName)
        {
            iProductId = ProdcutID;
            sProductName = ProdcutName;
        }

        [DataMember]
        public int iProductId { get; set; }

        [DataMember]
        public string sProductName { get; set; }
    }
}
