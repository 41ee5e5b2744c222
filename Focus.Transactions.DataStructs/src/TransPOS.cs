/*
 * TransPOS wraps a single ModifierId in a data contract. It starts at 0 under both constructors,
 * and the copy constructor carries it over from a source when one is given.
 */
namespace Focus.Transactions.DataStructs
{
    using System;
    using System.Runtime.Serialization;

    [Serializable, DataContract]
    public class TransPOS
    {
        // Fields
        private int m_iModifierId = 0;

        // Methods
        public TransPOS()
        {
            this.m_iModifierId = 0;
        }

        /// <summary>
        /// A null objData is accepted and leaves ModifierId at its initial value of 0, instead of
        /// throwing.
        /// </summary>
        public TransPOS(TransPOS objData)
        {
            if (objData != null)
            {
                this.m_iModifierId = objData.ModifierId;
            }
        }

        // Properties
        [DataMember]
        public int ModifierId
        {
            get
            {
                return this.m_iModifierId;
            }
            set
            {
                this.m_iModifierId = value;
            }
        }
      
}
}
