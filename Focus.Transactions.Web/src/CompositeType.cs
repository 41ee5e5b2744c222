/*
 * Data contract type for WCF messages that carries one boolean and one string, each exposed
 * through a get/set property marked as a data member.
 */
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Activation;
using DravaTra.BL;
using Focus.Common.DataStructs;

namespace Focus.Transactions.Web
{
    [DataContract]
    public class CompositeType
    {
        /// <summary>
        /// New instances start as true and "Hello " until a caller sets other values.
        /// </summary>
        bool boolValue = true;
        string stringValue = "Hello ";

        [DataMember]
        public bool BoolValue
        {
            get { return boolValue; }
            set { boolValue = value; }
        }

        [DataMember]
        public string StringValue
        {
            get { return stringValue; }
            set { stringValue = value; }
        }
    }
}
