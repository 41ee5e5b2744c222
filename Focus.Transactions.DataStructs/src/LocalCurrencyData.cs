/*
 * LocalCurrencyData extends LocalCurrency with a currency id, an exchange rate, a two-slot Amounts
 * array and a separate Amount3. The parameterless constructor starts with rate 1, both amounts 0
 * and Amount3 0. The copy constructor copies the two amount elements into a fresh array, so the
 * copy never shares the source's array.
 */
namespace Focus.Transactions.DataStructs
{
    using System;
    using System.Runtime.Serialization;

    [Serializable, DataContract]
    public class LocalCurrencyData : Focus.Common.DataStructs.LocalCurrency
    {
        // Fields
        private int m_iCurrencyId;
        private decimal m_dExchangeRate;
        private decimal[] m_arrAmount;
        private decimal m_dAmount3;

        // Methods
        public LocalCurrencyData()
        {
            this.m_arrAmount = new decimal[2];
            this.m_dExchangeRate = decimal.One;
            this.m_dAmount3 = 0;
        }

        public LocalCurrencyData(LocalCurrencyData obj)
        {
            this.m_arrAmount = new decimal[2];
            // For a null source only the two amounts are zeroed. The exchange rate stays at the
            // decimal default of 0, not 1 as in the parameterless constructor.
            if (obj != null)
            {
                this.m_arrAmount = new decimal[2];
                // Only indexes 0 and 1 are read, so a source whose Amounts was set to null or to a
                // shorter array throws here. Any extra elements are dropped.
                this.m_arrAmount[0] = obj.Amounts[0];
                this.m_arrAmount[1] = obj.Amounts[1];
                this.m_dExchangeRate = obj.ExchangeRate;
                this.m_iCurrencyId = obj.CurrencyId;
                this.m_dAmount3 = obj.m_dAmount3;
            }
            else
            {
                this.m_arrAmount[0] = 0;
                this.m_arrAmount[1] = 0;
            }
        }

        // Properties
        [DataMember]
        public int CurrencyId
        {
            get
            {
                return this.m_iCurrencyId;
            }
            set
            {
                this.m_iCurrencyId = value;
            }
        }

        [DataMember]
        public decimal ExchangeRate
        {
            get
            {
                return this.m_dExchangeRate;
            }
            set
            {
                this.m_dExchangeRate = value;
            }
        }

        /// <summary>
        /// The setter stores the caller's array without copying it or checking its length.
        /// DataContractSerializer does not run constructors, so after deserialization this holds
        /// whatever array arrived, or null.
        /// </summary>
        [DataMember]
        public decimal[] Amounts
        {
            get
            {
                return this.m_arrAmount;
            }
            set
            {
                this.m_arrAmount = value;
            }
        }

        [DataMember]
        public decimal Amount3
        {
            get
            {
                return this.m_dAmount3;
            }
            set
            {
                this.m_dAmount3 = value;
            }
        }

       
} 

}
