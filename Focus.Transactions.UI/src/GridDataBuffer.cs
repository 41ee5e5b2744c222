/*
 * Holds one grid field detail and a page index, as plain public fields with no behaviour.
 */
using FControls;
using Focus.Transactions.DataStructs;
using Focus.Common.DataStructs ;
using Focus.Common;
using System.Windows.Controls;
using System.Windows;






namespace Focus.Transactions.UI
{
    public class GridDataBuffer
    {
        public GridFieldDetail  arrGridFieldDetail;
        public int iPageIndex;
    }
}
