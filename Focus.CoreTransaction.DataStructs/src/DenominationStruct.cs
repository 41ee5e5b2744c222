using System;
using System.ComponentModel;

namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// One denomination (note or coin) of a currency and, while cash is counted, how many there
    /// are and their total; the count screen edits Count and shows Total as it changes. The
    /// day-in and day-end screens use it as a currency's row too: its name, whether it is the
    /// base currency, the denominations counted for it (ID, Name the face value, Tag the count)
    /// and their Total.
    /// </summary>
    [Serializable]
    public class DenominationStruct : INotifyPropertyChanged
    {
        private int m_iCount;
        private decimal m_dTotal;

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public int SNo { get; set; }
        public int DenominationId { get; set; }
        public int CurrencyId { get; set; }
        public string DCode { get; set; }
        public decimal DenominationValue { get; set; }
        /// <summary>The cashier's remark on the count (saved with the day-in/day-out denominations).</summary>
        public string Remarks { get; set; }
        public string Currencyname { get; set; }
        public bool IsBaseCurrency { get; set; }
        public Focus.Common.DataStructs.IdNamePair[] SelectedDenominations { get; set; }

        public int Count
        {
            get { return m_iCount; }
            set { m_iCount = value; OnPropertyChanged("Count"); }
        }

        public decimal Total
        {
            get { return m_dTotal; }
            set { m_dTotal = value; OnPropertyChanged("Total"); }
        }

        private void OnPropertyChanged(string strProperty)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(strProperty));
        }
    }
}
