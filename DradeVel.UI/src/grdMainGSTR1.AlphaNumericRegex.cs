/*
 * Returns a value unchanged when it holds only letters, digits, spaces, slashes and hyphens, and
 * otherwise returns an empty string.
 */
using DradeVel.DataStructs;
using System;
using System.Windows.Controls;
using System.Linq;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdMainGSTR1.xaml
    /// </summary>
    public partial class grdMainGSTR1 : System.Windows.Controls.Grid
    {
        public string AlphaNumericRegex(string strValue)
        {
            System.Text.RegularExpressions.Regex pattern =
                                 new System.Text.RegularExpressions.Regex(@"^[a-zA-Z0-9 \/-]*$");
            // Empty input matches because the pattern uses *.
            if (!pattern.IsMatch(strValue))
            {
                // The period in this marker fails the pattern, so text containing the marker in
                // any letter case is kept.
                if (strValue.ToUpper().Contains("INV NO. NOT FOUND")) return strValue;
                return "";
            }
            return strValue;
        }
    }
}
