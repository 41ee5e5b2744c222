namespace Focus.Transactions.UI
{
    public partial class General
    {
        /// <summary>
        /// The keys of the values the login keeps in Application.Current.Properties (their names):
        /// the open company's CompanyStruct under "Company".
        /// </summary>
        public enum ApplicationData
        {
            Company
        }
    }
}
