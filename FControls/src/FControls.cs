/*
 * Provides two WPF helpers. One places an error-marker control beside a given element inside that
 * element's parent panel and records it under the element's Name. An empty message later removes
 * the marker, and ClearAll removes every recorded marker. The other is a user control whose combo
 * box lists every property name of Brushes plus a custom entry. Choosing the custom entry opens a
 * dialog for an RGB value, and the selection converts to and from an integer, a Color or a name,
 * with combo selection changes relayed through the control's own event.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;

namespace FControls
{
    #region class FErrorProvider
    /// <summary>
    /// Markers are linked to elements only through the element's Name string, so removal affects
    /// every marker recorded under the same name.
    /// </summary>
    public class FErrorProvider
    {
        FErrorProviderChild objFErrorProviderChild;
        TagValues objTagValues;
        List<TagValues> lstChildrens = new List<TagValues>();
        public void SetError(FrameworkElement fe, string strErrorMessege)
        {
            try
            {
                // Each non-empty message adds one more marker; a null message throws here and ends
                // in the message box below.
                if (strErrorMessege.Length > 0)
                {

                    objTagValues = new TagValues();
                    objFErrorProviderChild = new FErrorProviderChild();
                    objTagValues.Element = objFErrorProviderChild;
                    objTagValues.ElementName = fe.Name;
                         
                    Panel myP = fe.Parent as Panel;
                    // Only in a Grid is the marker given fe's row and a column; in other panels it
                    // is simply appended.
                    if (myP is Grid)
                    {
                        if (Grid.GetColumnSpan(fe) > 1)
                        {
                            // When fe spans several columns, the span count itself becomes the
                            // column index, so a span of 3 puts the marker in column 3.
                            Grid.SetColumn(objFErrorProviderChild, Grid.GetColumnSpan(fe));
                        }
                        else
                        {
                            Grid.SetColumn(objFErrorProviderChild, Grid.GetColumn(fe));
                        }
                        Grid.SetRow(objFErrorProviderChild, Grid.GetRow(fe));
                    }
        
                    objFErrorProviderChild.HorizontalAlignment = HorizontalAlignment.Left;
                    // Left alignment with a -14 left margin draws the marker 14 device-independent
                    // units left of its cell's left edge.
                    objFErrorProviderChild.Margin = new Thickness(-14, 0, 0, 0);

                    // fe.Parent must be a Panel; otherwise myP is null, this Add throws, and the
                    // catch shows the message.
                    myP.Children.Add(objFErrorProviderChild);

                    objFErrorProviderChild.tbToolTip.Text = strErrorMessege;
                    lstChildrens.Add(objTagValues);
                }
                else
                {
                    // An empty message takes every marker recorded under fe.Name out of the panel,
                    // but the entries stay in lstChildrens.
                    for (int i = 0; i < lstChildrens.Count; i++)
                    {
                        if (lstChildrens[i].ElementName == fe.Name)
                        {
                            Panel myP = fe.Parent as Panel;
                            strErrorMessege = "";
                            myP.Children.Remove(lstChildrens[i].Element);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions are shown to the user in a message box and do not propagate to the
                // caller.
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Pairs a marker control with the Name of the element it was created for.
        /// </summary>
        public class TagValues
        {
            FrameworkElement fe;
            string strName;
            public FrameworkElement Element
            {
                get
                {
                    return fe;
                }
                set
                {
                    fe = value;
                }
            }
            public string ElementName
            {
                get
                {
                    return strName;
                }
                set
                {
                    strName = value;
                }
            }
        }

        /// <summary>
        /// Removes each recorded marker from whatever Panel holds it. The empty catch skips markers
        /// whose Parent is no longer a Panel, such as ones already removed, before the list is
        /// emptied.
        /// </summary>
        public void ClearAll()
        {
            for (int i = 0; i < lstChildrens.Count; i++)
            {
                try
                {
                    (lstChildrens[i].Element.Parent as Panel).Children.Remove(lstChildrens[i].Element);
                }
                catch
                {
                }
            }
            lstChildrens.Clear();
        }
    }
    #endregion

    #region class FColorCombo
    public partial class FColorCombo : UserControl
    {
        /// <summary>
        /// Custom colour text in the form "0x" followed by three comma-separated three-digit
        /// components, such as 0x255,128,000; null or empty means none chosen yet.
        /// </summary>
        string m_strCustomColor;
        /// <summary>
        /// Label of the last combo item; a selected item starting with it means the colour comes
        /// from m_strCustomColor.
        /// </summary>
        string CUSTOM_RGB = "Custom...";
        public FColorCombo()
        {
            InitializeComponent();
            //Assigning the brushes Colors to combobox FColorCombo
            cmbColor.Items.Clear();
            // One item per static Brushes property name, so every item except the custom one can
            // be parsed back by BrushConverter in GetColorName.
            foreach (var v in typeof(Brushes).GetProperties())
            {
                cmbColor.Items.Add(((System.Reflection.PropertyInfo)(v)).Name);
            }
            cmbColor.Items.Add(CUSTOM_RGB);
        }
        
        //SelectionChanged Event
        public event SelectionChangedEventHandler SelectionChanged;
        private void cmbColor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The dialog opens on selection only while no custom colour is stored; after that, a
            // double-click reopens it.
            if ((sender as ComboBox).SelectedItem != null && Convert.ToString((sender as ComboBox).SelectedItem).StartsWith(CUSTOM_RGB) && string.IsNullOrEmpty(m_strCustomColor))
            {
                CallCustomWindow();    
            }
         
            if (SelectionChanged != null)
            {
                try
                {
                    SelectionChanged(this, e);
                }
                catch
                {
                }
            }
        }
        private void cmbColor_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The event is raised here with null arguments, and only when the dialog closes with
            // true.
            if ((sender as ComboBox).SelectedItem != null && Convert.ToString((sender as ComboBox).SelectedItem).StartsWith(CUSTOM_RGB) )
                if(CallCustomWindow())
                    if (SelectionChanged != null)
                    {
                        try
                        {
                            SelectionChanged(this, null);
                        }
                        catch
                        {
                        }
                    }
        }
        /// <summary>
        /// Seeds the dialog with the current custom value, keeps the dialog's value only on a true
        /// result, and reports whether it did.
        /// </summary>
        private bool CallCustomWindow()
        {
            bool bReturn = false;
            wndCustomColor wndColor = new wndCustomColor();
            wndColor.RGBColor = m_strCustomColor;
            if (wndColor.ShowDialog() == true)
            {
                m_strCustomColor = wndColor.RGBColor;
                bReturn = true;
            }
            return bReturn;
        }
        //Property IsEditable
        public bool IsEditable
        {
            get { return cmbColor.IsEditable; }
            set { cmbColor.IsEditable = value; }
        }
        public int IntColor
        {
            get
            {
                // Returns -1 with no selection, the stored custom value when the custom item is
                // selected and one exists, and otherwise the selected name converted by
                // generalMethods.ConvertToInt.
                if (cmbColor.SelectedItem == null) return -1;
                if (!string.IsNullOrEmpty(m_strCustomColor))
                {
                    if (cmbColor.SelectedItem.ToString().StartsWith(CUSTOM_RGB))
                        return generalMethods.ConvertToIntCustom(m_strCustomColor);
                }
                return generalMethods.ConvertToInt(cmbColor.SelectedItem.ToString());
            }
            set
            {
                // GetColorName(int) may also overwrite m_strCustomColor before the item is
                // selected.
                string s = GetColorName(value);
                cmbColor.SelectedItem = s;
            }
        }
        public int CustomIntColor
        {
            get
            {
                // Same lookup as IntColor, so both properties always return the same value.
                if (cmbColor.SelectedItem == null) return -1;
                if (!string.IsNullOrEmpty(m_strCustomColor))
                {
                    if (cmbColor.SelectedItem.ToString().StartsWith(CUSTOM_RGB))
                        return generalMethods.ConvertToIntCustom(m_strCustomColor);
                }
                return generalMethods.ConvertToInt(cmbColor.SelectedItem.ToString());
            }
            set
            {
                string s = GetColorName(value);
                cmbColor.SelectedItem = s;
            }
        }
        public Color SelectedColor
        {
            get
            {
                if (cmbColor.SelectedItem == null) return Colors.Transparent;
                // Goes through IntColor, so the custom value applies here too.
                return generalMethods.ConvertToColor(IntColor);
            }
            set
            {
                // The Color overload returns string.Empty rather than the custom label when no
                // name matches, and it leaves m_strCustomColor unchanged.
                string s = GetColorName(value);
                cmbColor.SelectedItem = s;
            }
        }
        public string StringColor
        {
            get
            {
                // With nothing selected, this returns Transparent's text form rather than an item
                // name.
                if (cmbColor.SelectedItem == null) return Colors.Transparent.ToString();
                return cmbColor.SelectedItem.ToString();
            }
            set
            {
                cmbColor.SelectedItem = value;
            }
        }
        /// <summary>
        /// Get the color name based on the custom named color Known Colors
        /// and assigns the assigned RGB value to m_strCustomColor
        /// </summary>
        /// <param name="iColor"> assigned RGB value</param>
        /// <returns>would return the color name</returns>
        private string GetColorName(int iColor)
        {
            SolidColorBrush b = new SolidColorBrush();
            b.Color = generalMethods.ConvertToColor(iColor);
            // A zero-alpha colour skips the name search and is stored as custom, so the
            // Transparent item is never matched from an integer.
            if (b.Color.A == 0)
            {
                // For example, R=255, G=0, B=10 gives "0x255,000,010"; alpha is not kept.
                m_strCustomColor = string.Format("0x{0,3},{1,3},{2,3}", b.Color.R.ToString("D3"), b.Color.G.ToString("D3"), b.Color.B.ToString("D3"));
            }
            else
            {
                BrushConverter converter = new BrushConverter();
                for (int i = 0; i < cmbColor.Items.Count; i++)
                {
                    if (cmbColor.Items[i].ToString() != CUSTOM_RGB)
                    {
                        // Color.ToString compares all four channels, including alpha. When two
                        // names share a value, the first one in item order wins.
                        if ((converter.ConvertFromString(cmbColor.Items[i].ToString()) as SolidColorBrush).Color.ToString() == b.Color.ToString())
                        {
                            return cmbColor.Items[i].ToString();
                            
                        }
                    }
                }
                // With no named match, the value becomes the custom colour and the custom label is
                // returned.
                m_strCustomColor = string.Format("0x{0,3},{1,3},{2,3}", b.Color.R.ToString("D3"), b.Color.G.ToString("D3"), b.Color.B.ToString("D3"));
            }
            return CUSTOM_RGB;
        }
        /// <summary>
        /// Get the color name based on the custom named color Known Colors
        /// </summary>
        /// <param name="clr">Color Struct</param>
        /// <returns>returns the color name</returns>
        private string GetColorName(Color clr)
        {
            BrushConverter converter = new BrushConverter();
            for (int i = 0; i < cmbColor.Items.Count; i++)
            {
                if (cmbColor.Items[i].ToString() != CUSTOM_RGB)
                {
                    // Same four-channel text comparison as the int overload, with the first match
                    // in item order returned.
                    if ((converter.ConvertFromString(cmbColor.Items[i].ToString()) as SolidColorBrush

).Color.ToString() == clr.ToString())
                    {
                        return cmbColor.Items[i].ToString();
            
                    }
                }
            }
            return string.Empty;
        }
    }
    #endregion
}
