using System.ComponentModel;

namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// What the day-in and day-end screens show of the outlet's preferences (their cash groups
    /// bind to it): whether cash is counted by denomination, whether several currencies are taken,
    /// and the amount column's caption (with the currency name).
    /// </summary>
    public class DayInPreferences : INotifyPropertyChanged
    {
        private bool m_bEnableDenomination;
        private bool m_bEnableMultiCurrency;
        private string m_strHeaderText;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool EnableDenomination
        {
            get { return m_bEnableDenomination; }
            set { m_bEnableDenomination = value; OnPropertyChanged("EnableDenomination"); }
        }

        public bool EnableMultiCurrency
        {
            get { return m_bEnableMultiCurrency; }
            set { m_bEnableMultiCurrency = value; OnPropertyChanged("EnableMultiCurrency"); }
        }

        public string HeaderText
        {
            get { return m_strHeaderText; }
            set { m_strHeaderText = value; OnPropertyChanged("HeaderText"); }
        }

        private void OnPropertyChanged(string strProperty)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(strProperty));
        }
    }
}
