/*
 * Builds a row of labelled text boxes, one column per caption, and reads or writes their texts as
 * a string array. CreateControl must run first: it rebuilds grdContainer so that column i holds a
 * two-row Grid with the caption Label above a TextBox. The Text property then walks those column
 * grids in order. The getter reads each TextBox, and the setter writes value i into column i, so
 * array positions line up with the captions passed to CreateControl.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace FControls
{
    /// <summary>
    /// Interaction logic for FMultipleTextBox.xaml
    /// </summary>
    public partial class FMultipleTextBox : UserControl
    {
        public FMultipleTextBox()
        {
            InitializeComponent();
        }
        

        /// <summary>
        /// Gets one string per TextBox in column order, or null when no columns exist; assigning
        /// null is ignored and leaves the boxes unchanged.
        /// </summary>
        public string[] Text
        {
            get { return GetText(); }
            set
            {
                if (value != null)
                {
                    FillControl(value);
                }
            }
        }

        private void FillControl(string[] strValue)
        {
            try
            {
                // Fills columns 0 to Length-1 only, and any extra columns keep their text. If the
                // array is longer than the number of columns, grdContainer.Children[i] throws and
                // the catch below logs the message. The values past the last column are dropped,
                // while earlier ones stay written.
                for (int i = 0; i < strValue.Length; i++)
                {
                    foreach (FrameworkElement objChild in ((Grid)grdContainer.Children[i]).Children)
                    {
                        // The exact type check skips the Label in row 0 and would also skip any
                        // TextBox subclass.
                        if (objChild.GetType() == typeof(TextBox))
                        {
                            ((TextBox)objChild).Text = strValue[i];
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }
        }

        private string[] GetText()
        {
            List<string> arrOutput = new List<string>();
            // Visits every column Grid in child order, so with captions {"A","B"} and typed texts
            // "x" and "y" the result is {"x","y"}.
            for (int i = 0; i < grdContainer.Children.Count; i++)
            {
                foreach (FrameworkElement objChild in ((Grid)grdContainer.Children[i]).Children)
                {
                    if (objChild.GetType() == typeof(TextBox))
                    {
                        arrOutput.Add(((TextBox)objChild).Text);
                    }
                }
            }

            // An empty list becomes null rather than an empty array, so callers must check for
            // null before reading Length.
            if (arrOutput.Count > 0)
                return arrOutput.ToArray();
            else
                return null;
        }

        /// <summary>
        /// Replaces any earlier layout: the old columns and their texts are discarded, and each
        /// caption in arrInput gets a new default-width column. Passing an empty array leaves the
        /// control empty, and GetText then returns null.
        /// </summary>
        public void CreateControl(string[] arrInput)
        {
            grdContainer.Children.Clear();
            grdContainer.ColumnDefinitions.Clear();
            for (int i = 0; i < arrInput.Length; i++)
            {
                //Create ColumnDefinition
                ColumnDefinition col = new ColumnDefinition();

                //Add Grid in Each Column
                //Create Label
                Label lbl = new Label();
                lbl.Content = arrInput[i];
                lbl.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                lbl.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                lbl.VerticalContentAlignment = System.Windows.VerticalAlignment.Top;
                lbl.FontSize = 8;
                // The label is fixed at 100 units high and aligned to the top of row 0.
                lbl.Height = 100;


                //Create Grids inside a column
                Grid grd = new Grid();
                // Every column gets the same Name values, so FillControl and GetText find elements
                // by position and type, not by name.
                grd.Name = "objGrid";
                RowDefinition objRow = new RowDefinition();
                grd.RowDefinitions.Add(objRow);

                objRow = new RowDefinition();                
                grd.RowDefinitions.Add(objRow);


                Grid.SetRow(lbl, 0);
                Grid.SetColumn(lbl, 0);
                grd.Children.Add(lbl);

                //Create a TextBox
                TextBox txtBox = new TextBox();
                txtBox.VerticalContentAlignment = System.Windows.VerticalAlignment.Top;
                txtBox.FontSize = 8;
                txtBox.Name = "txtControl";
                // Tag holds the column index, which matches this box's position in the Text array.
                txtBox.Tag = i;
                Grid.SetRow(txtBox, 1);
                Grid.SetColumn(txtBox, 0);                
                grd.Children.Add(txtBox);
                
                //Add ColumnDefinition and Grid

                grdContainer.ColumnDefinitions.Add(col);

                Grid.SetRow(grd, 0);
                // FillControl and GetText reach column i through Children[i], which works because
                // each Grid is added in the same order as its column.
                Grid.SetColumn(grd, i);
                grdContainer.Children.Add(grd);
                
            }
        }


        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            
        }
    }
}
