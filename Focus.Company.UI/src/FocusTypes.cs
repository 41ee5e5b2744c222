/*
 * Declares callback delegate shapes for sign-in, language, theme and company-code login events, an
 * enum of two migration window kinds, and kernel32 bindings for reading the user's geographic
 * location.
 */
using System;
using System.Text;

namespace Focus.Company.UI
{
    public delegate void SignInClicked();
    public delegate void LanguageChange(int iLanguageId);
    public delegate void OnThemeChange(int iThemeId);
    public delegate void OpenLoginFromPOSLogin(string CompanyCode);

    public enum MigWindowType
    {
        DuplicateAbbr,
        CurrencyCount
    }

    public static class GeoTools
    {
        /// <summary>
        /// The geo class of nations (Win32 GEOCLASS_NATION), for GetUserGeoID.
        /// </summary>
        public const int GEOCLASS_NATION = 16;
        /// <summary>
        /// Returns the user's geo ID for the given geo class; pass GEOCLASS_NATION to get the
        /// nation-level ID.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
        public static extern int GetUserGeoID(int GeoClass);
        /// <summary>
        /// Writes the requested geo property of Location into GeoData, up to Length UTF-16
        /// characters; SetLastError lets Marshal.GetLastWin32Error report why a call failed.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
        public static extern int GetGeoInfo(
          int Location,
          uint GeoType,
          System.Text.StringBuilder GeoData,
          int Length,
          UInt16 LangID);
    }
}
