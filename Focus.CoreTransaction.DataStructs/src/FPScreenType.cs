/*
 * Lists the screens in order, AddCorporate as 0 through GenKey as 5.
 */
using System;

namespace Focus.CoreTransaction.DataStructs
{
     [Serializable]
     public enum FPScreenType
     {
         AddCorporate,
         AddBenef,
         AddAccountForCorp,
         AddAccountForBenef,
         Payment,
         GenKey
     }
}
