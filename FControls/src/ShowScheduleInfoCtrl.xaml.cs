/*
 * Shows four schedule details from a string array in labels and slides the panel in or out with
 * storyboards. Callers set Information and then call Show, while Hide clears the labels.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace FControls
{
    public partial class ShowScheduleInfoCtrl : UserControl
    {
        private string[] strinfo;
        /// <summary>
        /// Tracks whether the show storyboard has run, so each animation plays only when the state
        /// changes.
        /// </summary>
        private bool bVisible = false;

        public ShowScheduleInfoCtrl()
        {
            InitializeComponent();
        }

        public string[] Information
        {
            get { return strinfo; }
            set { strinfo = (string[])value; }
        }

        public void Show()
        {
            if (strinfo != null)
            {
                // Index 0 is skipped, so the array needs at least five entries.
                cntProdNo.Content = strinfo[1];
                cntProduct.Content = strinfo[2];
                cntRouting.Content = strinfo[3];
                cntDuedate.Content = strinfo[4];

                if (!bVisible)
                {
                    (this.FindResource("Storyboard1") as Storyboard).Begin();
                    bVisible = true;
                }
            }
        }

        public void Hide()
        {
            // The labels are cleared even when the panel is already hidden or was never shown.
            cntProdNo.Content = string.Empty;
            cntProduct.Content = string.Empty;
            cntRouting.Content = string.Empty;
            cntDuedate.Content = string.Empty;
            if (bVisible)
            {
                (this.FindResource("Storyboard_Copy1") as Storyboard).Begin();
                bVisible = false;
            }
        }

    }
}
