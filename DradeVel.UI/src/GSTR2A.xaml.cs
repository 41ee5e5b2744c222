/*
 * Two predicates each compare a VoucherMapping with the first entry of lstGST1AFilter, one on
 * section name against BusinessType, the other on voucher type.
 */
using FControls;
using DradeVel.BL;
using DradeVel.DataStructs;
using TelsaRix.Schema;
using System.IO.Compression;
using System.Windows;
using System.Windows.Controls;

namespace DradeVel.UI
{
    /// <summary>
    /// This is the UI for GSTR2A
    /// </summary>
    public partial class grdMainGSTR2A : Grid
    {
        private bool MatchesSelectedSection(VoucherMapping x)
        {
            // lstGST1AFilter must hold at least one entry; only index 0 is read and any later
            // entries are ignored.
            return x.sSectionName == lstGST1AFilter[0].BusinessType;
        }

        private bool MatchesSelectedVoucherType(VoucherMapping x)
        {
            return x.iVoucherType == lstGST1AFilter[0].VoucherType;
        }
    }
}
