/*
 * On the grid's first size change, sets the child panel pnRouting to the grid's size minus 10, and
 * after that only ever enlarges it.
 */
using System.Windows;
using System.Windows.Controls;

namespace FControls
{
    /// <summary>
    /// Interaction logic for RoutingGrid.xaml
    /// </summary>
    public partial class RoutingGrid : Grid
    {
        bool bFirstTime = false;
        public RoutingGrid()
        {
            InitializeComponent();
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            //resizing the routing panel to fit the available space

            Size szNew = sizeInfo.NewSize;
            // Example: a first size of 500 by 300 gives 490 by 290; shrinking to 400 wide keeps
            // 490, growing to 600 wide gives 590.
            if (!bFirstTime)
            {
                pnRouting.Width = szNew.Width - 10;
                pnRouting.Height = szNew.Height - 10;
                bFirstTime = true;
                return;
            }
            if (pnRouting.Width < szNew.Width - 10)
                pnRouting.Width = szNew.Width - 10;
            if (pnRouting.Height < szNew.Height - 10)
                pnRouting.Height = szNew.Height - 10;
        }
    }
}
