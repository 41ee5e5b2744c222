/*
 * A TextBlock that shows an integer with a solid black underline and a hand cursor, and can be
 * marked selected. The constructor records the starting font size, and IsSelected rebuilds weight
 * and size from that recorded value each time it is set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace FControls
{
    /// <summary>
    /// FNumberLabel.xaml 的交互逻辑
    /// </summary>
    public partial class FNumberLabel : TextBlock
    {
        public FNumberLabel()
        {
            InitializeComponent();
            this.Text = "NumberLabel";

            TextDecoration td = new TextDecoration();
            Pen pen = new Pen();
            pen.Brush = Brushes.Black;
            pen.Thickness = 1;
            pen.DashStyle = DashStyles.Solid;
            td.Pen = pen;
            // Pixel unit keeps the underline one pixel thick at any font size, including the
            // enlarged selected size.
            td.PenThicknessUnit = TextDecorationUnit.Pixel;
            TextDecorationCollection tdc = new TextDecorationCollection();
            tdc.Add(td);
            this.TextDecorations = tdc;
            // Taken after InitializeComponent; IsSelected always restores this value, so a
            // FontSize set later is overwritten on the next selection change.
            fontsize = FontSize;

            this.Cursor = System.Windows.Input.Cursors.Hand;
            this.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            this.VerticalAlignment = System.Windows.VerticalAlignment.Center;
        }

        #region 成员
        private double fontsize;
        private int m_Number;
        private bool m_IsSelected = false;
        #endregion
        #region 属性
        /// <summary>
        /// 位置标识
        /// </summary>
        public int Place { get; set; }

        public int Number
        {
            get { return m_Number; }
            set
            {
                m_Number = value;
                // Replaces the placeholder text, so 42 displays as "42".
                this.Text = m_Number.ToString();
            }
        }

        public bool IsSelected
        {
            get { return m_IsSelected; }
            set
            {
                m_IsSelected = value;
                // Resetting first keeps repeated true assignments from compounding: a base of 12
                // gives 15 each time, never 18.
                this.FontWeight = FontWeights.Normal;
                this.FontSize = fontsize;
                if (m_IsSelected)
                {
                    this.FontWeight = FontWeights.Bold;
                    this.FontSize = this.FontSize + 3;
                }
            }
        }
        #endregion

    }
}
