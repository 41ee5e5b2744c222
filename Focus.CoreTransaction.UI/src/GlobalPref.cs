using System;
using Focus.Common.DataStructs;
using System.Windows;
using Focus.TranSettings.DataStructs;
using Focus.Common;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Windows.Data;
using FControls;
namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// Static accessors over Application.Current.Properties, filled at login. Int getters return 0
    /// when a key is absent, because Convert maps null to 0. String getters call ToString on the
    /// stored value and throw when the key is absent.
    /// </summary>
    public class GlobalPref
    {
        /// <summary>
        /// This function gets the value assigned against a resource key
        /// </summary>
        /// <param name="strKey">Resource key</param>
        /// <returns>Value assigned against resource key</returns>
        public static string GetResourceValueResx(string strKey)
        {
            try
            {
                // The key is bound as a property path on the "Resource" object from the
                // application resources, so lookups follow the same binding path as the XAML text.
                Binding objlabel = new Binding(strKey)
                {
                    Source = Application.Current.TryFindResource("Resource")
                };

                // One shared static TextBlock is rebound on every call, so this method is not
                // reentrant and must run on the UI thread that owns the TextBlock.
                resourceText.SetBinding(TextBlock.TextProperty, objlabel);

                // An empty result means the key was not resolved; the key itself is returned so
                // the UI shows something readable.
                if (resourceText.Text.Length > 0)
                    return resourceText.Text.ToString();
                else
                {
                    System.Type ObjType = typeof(GlobalPref);
                    // The missing key is written to a log file only when logging is enabled.
                    if (FConvert.ContainsLog())
                    {
                        FConvert.LogFile("MissingResource.txt", ObjType.ToString() + " :: " + strKey.ToString());
                    }
                    return strKey;
                }
            }
            catch (Exception)
            {
                // Any failure, such as no current Application, falls back to returning the key
                // itself.
                return strKey;
            }
        }
        private GlobalPref()
        {
        }
        /// <summary>
        /// Static field initialisers run before the static method's first use, so the TextBlock
        /// exists when GetResourceValueResx first binds to it.
        /// </summary>
        static TextBlock resourceText = new TextBlock();

        public static CalendarType CalenderType
        {
            // The stored value is converted through a byte, so the CalendarType values must fit in
            // 0 to 255; an absent key gives the zero value.
            get { return (CalendarType)Convert.ToByte(Application.Current.Properties["CalendarType"]); }
        }

        #region LOGIN PARAMETERS

        public static int UserId
        {
            get { return Convert.ToInt32(Application.Current.Properties["UserId"]); }
        }

        public static int AccountingDate
        {
            get { return Convert.ToInt32(Application.Current.Properties["AccountingDate"]); }
        }

        public static int CompId
        {
            get { return Convert.ToInt32(Application.Current.Properties["CompId"]); }
        }

        public static int LocationId
        {
            get { return Convert.ToInt32(Application.Current.Properties["LocationId"]); }
        }

        public static int LanguageId
        {
            get { return Convert.ToInt32(Application.Current.Properties["LanguageId"]); }
        }

        public static string CompName
        {
            get { return Application.Current.Properties["CompName"].ToString(); }
        }

        public static string UserName
        {
            get { return Application.Current.Properties["UserName"].ToString(); }
        }

        public static string SessionId
        {
            get { return Application.Current.Properties["SessionId"].ToString(); }
        }

        /// <summary>
        /// Settable so code such as day end can switch counter or outlet within a running session.
        /// </summary>
        public static int CounterID
        {
            get { return Convert.ToInt32(Application.Current.Properties["CounterID"]); }
            set { Application.Current.Properties["CounterID"] = value; }
        }
        public static int OutletID
        {
            get { return Convert.ToInt32(Application.Current.Properties["OutletID"]); }
            set { Application.Current.Properties["OutletID"] = value; }
        }
 
        /// <summary>
        /// Property to get Log id of user
        /// </summary>
        public static int LogId
        {
            get { return Convert.ToInt32(Application.Current.Properties["LogId"]); }
        }

        #endregion

        #region SERVERS

        /// <summary>
        /// returns the transetting server details
        /// </summary>
        public static string TranSettingServer
        {
            get
            {
                return Application.Current.Properties["TranSettingsServer"].ToString();
            }
        }

        /// <summary>
        /// returns the Transactions server details
        /// </summary>
        public static string TransactionServer
        {
            get
            {
                return Application.Current.Properties["TransactionServer"].ToString();
            }
        }

        /// <summary>
        /// returns the calendar server details
        /// </summary>
        public static string CalendarServer
        {
            get
            {
                return Application.Current.Properties["CalendarServer"].ToString();
            }
        }

        /// <summary>
        /// returns the master server details
        /// </summary>
        public static string MasterServer
        {
            get
            {
                return Application.Current.Properties["MasterServer"].ToString();
            }
        }

        /// <summary>
        /// returns the Company server details
        /// </summary>
        public static string CompanyServer
        {
            get
            {
                return Application.Current.Properties["CompanyServer"].ToString();
            }
        }

        /// <summary>
        /// returns the Common server details
        /// </summary>
        public static string CommonServer
        {
            get
            {
                return Application.Current.Properties["CommonServer"].ToString();
            }
        }

        /// <summary>
        /// returns the Credit server details
        /// </summary>
        public static string CreditManagementServer
        {
            get
            {
                return Application.Current.Properties["CreditManagementServer"].ToString();
            }
        }

        /// <summary>
        /// returns the Home server details
        /// </summary>
        public static string HomeServer
        {
            get
            {
                return Application.Current.Properties["HomeServer"].ToString();
            }
        }

        /// <summary>
        /// Property to get Core Master server End Point
        /// </summary>
        public static string CoreMasterServer
        {
            get { return Application.Current.Properties["CoreMasterServer"].ToString(); }
        }

        /// <summary>
        /// returns the Security server details
        /// </summary>
        public static string SecurityServer
        {
            get
            {
                return Application.Current.Properties["SecurityServer"].ToString();
            }
        }

        /// <summary>
        /// returns the DBMnt server details
        /// </summary>
        public static string DBMntServer
        {
            get
            {
                return Application.Current.Properties["DBMntServer"].ToString();
            }
        }

        /// <summary>
        /// returns the Payroll server details
        /// </summary>
        public static string PayrollServer
        {
            get
            {
                return Application.Current.Properties["PayrollServer"].ToString();
            }
        }

        /// <summary>
        /// returns the RD server details
        /// </summary>
        public static string RDServer
        {
            get
            {
                return Application.Current.Properties["RDServer"].ToString();
            }
        }

        /// <summary>
        /// Property to get Core Transaction server End Point
        /// </summary>
        public static string CoreTransactionServer
        {
            get { return Application.Current.Properties["CoreTransactionServer"].ToString(); }
        }
        #endregion

        #region GENERAL PREFERENCE

        /// <summary>
        /// Returns the General preference of the company
        /// </summary>
        public static GeneralPreference Pref
        {
            get
            {
                // Direct cast: returns null when the key is missing and throws if a different type
                // was stored.
                return (GeneralPreference)Application.Current.Properties["Pref"];
            }
        }

        #endregion

        #region TRANSACTION PREFERENCE

        public static CompanyPreferences Preferences
        {
            get
            {
                return (CompanyPreferences)Application.Current.Properties["Preference"];
            }
        }

        #endregion

        #region MASTERS

        /// <summary>
        /// Returns the master cached during login
        /// </summary>
        public static IdNamePair[] Master
        {
            get
            {
                return (IdNamePair[])Application.Current.Properties["Masters"];
            }
        }

        #endregion

        #region SCHEDULER END POINT

        /// <summary>
        /// Scheduler End Point
        /// </summary>
        public static string SchedulerEndPoint
        {
            // The endpoint names are fixed configuration names, while the matching server
            // addresses come from the session properties.
            get { return "wsSchedulerHttp"; }
        }
        #endregion

        #region SCHEDULER SERVER

        /// <summary>
        /// Scheduler Server
        /// </summary>
        public static string SchedulerServer
        {
            get { return Application.Current.Properties["SchedulerServer"].ToString(); }
        }

        #endregion

        #region DBMNT ENDPOINT

        /// <summary>
        /// Property to get End Point of Master Server
        /// </summary>
        public static string DBMntEndPoint
        {
            
            get { return "wsHttpMasterServices"; }
        }
        #endregion

        #region TempServer
        /// <summary>
        /// DataManagement Endpoint
        /// </summary>
        public static string DataManagementEndPoint
        {
            get { return "wsDMHttp"; }
        }

        /// <summary>
        /// DataManagement Server
        /// </summary>
        public static string DataManagementServer
        {
            // The property key "DataManagement" differs from the member name, so keep both in step
            // when renaming.
            get { return Application.Current.Properties["DataManagement"].ToString(); }
        }

        public static string PosEndPoint
        {
            // Despite its name this reads the "POSServer" entry, the server address, not an
            // endpoint name.
            get { return Application.Current.Properties["POSServer"].ToString(); }
        }
        #endregion 

        #region DEFAULT CURRENCY

        /// <summary>
        /// Property to get the default currency set for the company
        /// </summary>
        public static DefaultCurrency DefCurrency
        {
            get { return (DefaultCurrency)Application.Current.Properties["DefaultCurrency"]; }
        }

        #endregion

        #region StatusBar

        /// <summary>
        /// Property holds status bar. The StatusBar handle returns the active status bar.
        /// </summary>
        public static FStatusControl StatusBar
        {
            get
            {
                return (FStatusControl)Application.Current.Properties["StatusBar"];
            }
        }

        #endregion
    }
}
