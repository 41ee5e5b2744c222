using System.Collections.Generic;
using Focus.Common.DataStructs;

namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// A popup's OK hands its choices to the screen that opened it: the screen and menu it acts
    /// for and the values by name (the PDC conversion's reassignment).
    /// </summary>
    public delegate void OnOkClick(int iScreenId, int iMenuId, List<IdNamePair> lstParam);
}
