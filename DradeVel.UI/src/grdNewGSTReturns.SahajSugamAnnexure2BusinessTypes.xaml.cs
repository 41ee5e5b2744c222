/*
 * Maps a business-type index to its code string; index 0 gives "PurB2B".
 */
using System.Windows;
using System.Windows.Controls;

namespace DradeVel.UI {
    public partial class grdNewGSTReturns : Grid {

        private string GetBusinessTypeByIndexSahajSugamAnn2(int iType) {
            // Any index other than 0, including negatives, falls through the switch and returns
            // this empty default.
            string sBusinessType = string.Empty;
            
            switch (iType) {
                case 0:
                    sBusinessType = "PurB2B";
                    break;
            }

            return sBusinessType;
        }
    }
}
