/*
 * Exposes the session values as static read-only properties. Language ids and resource texts pass
 * straight through to FControls.GlobalPref, and the other values are read from
 * Application.Current.Properties on every access, with nothing cached, so a value the login
 * changes shows on the next read. Through Convert, a missing key gives 0 for numbers and an empty
 * string for texts.
 */
using System;
using System.Windows;
using FControls;
using Focus.Common.DataStructs;

namespace Focus.Conn
{
    /// <summary>
    /// The session values the company windows read through GlobalPref, from the application
    /// properties that the login sets, and the localised texts (FControls' resource lookup).
    /// </summary>
    public static partial class GlobalPref
    {
        public static string GetResourceValueResx(string strKey)
        {
            return FControls.GlobalPref.GetResourceValueResx(strKey);
        }

        public static int LanguageId
        {
            get { return FControls.GlobalPref.LanguageId; }
        }

        public static int AlternateLanguageId
        {
            get { return FControls.GlobalPref.AlternateLanguageId; }
        }

        public static int UserId
        {
            get { return Convert.ToInt32(Application.Current.Properties["UserId"]); }
        }

        public static int LogId
        {
            get { return Convert.ToInt32(Application.Current.Properties["LogId"]); }
        }

        public static string CompName
        {
            get { return Convert.ToString(Application.Current.Properties["CompName"]); }
        }

        /// <summary>
        /// The code of the open company (its id written in base 36).
        /// </summary>
        public static string CompanyCode
        {
            // Computed anew from CompId on every read, so it follows any change to the company id.
            get { return FConvert.CompanyCodeFromId(CompId); }
        }

        public static int CounterID
        {
            get { return Convert.ToInt32(Application.Current.Properties["CounterID"]); }
        }

        public static int OutletID
        {
            get { return Convert.ToInt32(Application.Current.Properties["OutletID"]); }
        }

        public static int LocationId
        {
            get { return Convert.ToInt32(Application.Current.Properties["LocationId"]); }
        }

        public static int OrgRegId
        {
            // The key is spelled OrgRegID, and Properties keys are case-sensitive, so whoever
            // writes it must use that exact spelling.
            get { return Convert.ToInt32(Application.Current.Properties["OrgRegID"]); }
        }

        public static CalendarType CalenderType
        {
            // The stored value goes through a byte first, so a number above 255 throws
            // OverflowException, and a missing key gives (CalendarType)0.
            get { return (CalendarType)Convert.ToByte(Application.Current.Properties["CalendarType"]); }
        }

        /// <summary>
        /// The address of the POS service (the POSServer setting).
        /// </summary>
        public static string PosEndPoint
        {
            get { return Convert.ToString(Application.Current.Properties["POSServer"]); }
        }

        public static FStatusControl StatusBar
        {
            // A direct cast: a missing entry gives null, and an object of another type throws
            // InvalidCastException.
            get { return (FStatusControl)Application.Current.Properties["StatusBar"]; }
        }

        public static AppEvents AppEvents
        {
            get { return (AppEvents)Application.Current.Properties["EventObject"]; }
        }
    }
}
