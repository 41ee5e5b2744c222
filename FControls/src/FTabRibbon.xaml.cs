/*
 * Hosts a tab control in which each tab carries its own ucFRibbon, and forwards ribbon operations
 * to those ribbons. AddTab creates the tab and its ribbon and relays the ribbon's button clicks
 * through the OnClick event. Content-building calls such as AddGroup and the Add*Button methods
 * then target one ribbon by tab index, while queries and bulk updates loop over every tab. Tab
 * indexes are the values AddTab returns, so AddTab must be called before any method taking
 * iTabIndex, and Maximize and Minimize read tab 0 directly. The collapse toggle keeps this
 * control's own height in step with the ribbons' state.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Markup;
using System.IO;
using Focus.Common.DataStructs;

namespace FControls
{
    /// <summary>
    /// Interaction logic for ftabribbon.xaml
    /// </summary>

    public partial class FTabRibbon : UserControl
    {
        /// <summary>
        /// Holds the ribbon most recently created by AddTab; the forwarding methods fetch ribbons
        /// from the tab items instead, so this field only refers to the last tab's ribbon.
        /// </summary>
        ucFRibbon objFRibbon;
        /// <summary>
        /// Defaults to false and is read when AddGroup, Maximize and the toggle handlers decide on
        /// a ribbon's ScrollGrid.
        /// </summary>
        public static readonly DependencyProperty ShowScrollBarProperty = DependencyProperty.Register("ShowScrollBar", typeof(bool), typeof(FTabRibbon), new PropertyMetadata(false));
        /// <summary>
        /// Title is stored through this property so that the change callback can copy it into
        /// txtTitle.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(FTabRibbon), new PropertyMetadata(string.Empty, OnTitlePropertyChanged));
        
        protected static void OnTitlePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            FTabRibbon source = sender as FTabRibbon;

            // A null title clears the text box instead of writing null into it.
            if (e.NewValue != null)
                source.txtTitle.Text = e.NewValue.ToString();
            else
                source.txtTitle.Text = string.Empty;
        }

        public bool ShowScrollBar
        {
            get { return (bool)this.GetValue(FTabRibbon.ShowScrollBarProperty); }
            set { this.SetValue(FTabRibbon.ShowScrollBarProperty, value); }
        }

        public string Title
        {
            // The getter reads txtTitle.Text, not the dependency property, so it returns whatever
            // the text box currently shows.
            get { return this.txtTitle.Text; }
            set { this.SetValue(FTabRibbon.TitleProperty, value); }
        }
        

        /// <summary>
        /// Raised with the original button and mouse arguments whenever any tab's ribbon reports a
        /// button click.
        /// </summary>
        public event OnRBtnClick OnClick;
        public FTabRibbon()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns the new tab's index from Items.Add, which is the value later passed as
        /// iTabIndex; on an empty control the first call returns 0 and the next returns 1.
        /// </summary>
        public int AddTab(string strTabName)
        {
            int iSize = 0;

            //Create Tab Item
            TabItem item = new TabItem();
            item.Header = strTabName;
            item.Style = this.TryFindResource("RibonCtrlTabItem") as Style;

            //Add Tab Item
            iSize = tabCtrl.Items.Add(item);

            //Create Ribbon Control
            objFRibbon = new ucFRibbon();
            
            // Every ribbon is wired to the same relay, so OnClick subscribers see clicks from all
            // tabs without being told which tab raised them.
            objFRibbon.OnBtnClick += new OnButtonClick(obj_OnBtnClick);

            //Add to Tab Control
            ((TabItem)tabCtrl.Items[iSize]).Content = objFRibbon;
            // Each call reselects the first tab and resets ShowScrollBar to false, so a
            // ShowScrollBar value set before the last AddTab is lost. It has to be set after
            // adding tabs and before AddGroup for scroll grids to show.
            tabCtrl.SelectedIndex = 0;
            ShowScrollBar = false;
            // The control's height is taken from the first tab's ribbon, not from the tab just
            // added.
            this.Height = (((TabItem)tabCtrl.Items[0]).Content as ucFRibbon).dUserControlHeight;

            return iSize;
        }

        /// <summary>
        /// Event Raised by Ribbon Group
        /// </summary>
        /// <param name="sender">Reference to the button which raised the event</param>
        /// <param name="e">Mouse Event Args</param>
        private void obj_OnBtnClick(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Checks for subscribers so a click with no handlers attached does nothing.
            if (OnClick != null)
                OnClick(sender, e);
        }

        /// <summary>
        /// Add Ribbon Group
        /// </summary>
        /// <param name="GroupName">Name of the Group</param>
        /// <param name="Rows">Number of Rows</param>
        /// <param name="Columns">Number of Columns</param>
        /// <returns>GroupId</returns>
        public int AddGroup(string GroupName, int Rows, int Columns, bool bIsCustomizable,int iTabIndex)
        {
            // Stays 0 when the tab content is not a ucFRibbon, otherwise holds the id returned by
            // the ribbon. After adding, that ribbon's ScrollGrid is shown or collapsed according
            // to ShowScrollBar at the time of this call.
            int iGroupId = 0;
            
            if ((((TabItem)tabCtrl.Items[iTabIndex]).Content) is ucFRibbon)
            {
                iGroupId = (((TabItem)tabCtrl.Items[iTabIndex]).Content as ucFRibbon).AddGroup(GroupName, Rows, Columns, bIsCustomizable);
            }
            (((TabItem)tabCtrl.Items[iTabIndex]).Content as ucFRibbon).ScrollGrid.Visibility = ShowScrollBar == false ? Visibility.Collapsed : Visibility.Visible;
            return iGroupId;
        }

        /// <summary>
        /// Add Image Button to the Ribbon Group
        /// </summary>
        /// <param name="GroupID">GroupId</param>
        /// <param name="ButtonName">Name of the Button</param>
        /// <param name="ImagePath">Path of the Image</param>
        /// <param name="ImageHeight">Height of the Image</param>
        /// <param name="Row">Row Index to Add in the Group</param>
        /// <param name="Column">Column Index to Add in the Group</param>
        /// <param name="RowSpan">Number of Rows to Span from the Begining</param>
        /// <param name="ColumnSpan">Number of Columns to Span from the Begining</param>
        public void AddImageButton(int GroupID, string ButtonName, string ImagePath, int ImageHeight, int Row, int Column, int RowSpan, int ColumnSpan, bool CalledFromXML, int iTabIndex)
        {
            // As in the other per-tab methods, an index outside the tab range throws from
            // Items[iTabIndex], and a tab whose content is not a ucFRibbon is skipped without any
            // error.
            if ((((TabItem)tabCtrl.Items[iTabIndex]).Content) is ucFRibbon)
            {
                (((TabItem)tabCtrl.Items[iTabIndex]).Content as ucFRibbon).AddImageButton(GroupID, ButtonName, ImagePath, ImageHeight, Row, Column, RowSpan, ColumnSpan, CalledFromXML);
            }
                
        }

        /// <summary>
        /// Add Image and Text Button to the Ribbon Group
        /// </summary>
        /// <param name="ButtonText">Text of the Button</param>
        /// <param name="ButtonName">Name of the Button</param>
        /// <param name="GroupID">GroupId</param>
        /// <param name="ImagePath">Path of the Image</param>
        /// <param name="Row">Row Index to Add in the Group</param>
        /// <param name="Column">Column Index to Add in the Group</param>
        /// <param name="RowSpan">Number of Rows to Span from the Begining</param>
        /// <param name="ColumnSpan">Number of Columns to Span from the Begining</param>
        /// <param name="ImageHeight">Height of the Image</param>
        /// <param name="TextImageRelation">Text Image Relation Enum</param>
        public void AddImageandTextButton(string ButtonText, string ButtonName, int GroupID, string ImagePath, 
                                            int Row, int Column, int RowSpan, int ColumnSpan, int ImageHeight,
                                            enumTextImageRelation TextImageRelation, bool CalledFromXML, bool bAddDisabled, int iTabIndex)
        {
            // All arguments pass through unchanged to the ribbon on tab iTabIndex; this wrapper
            // adds no checks of its own.
            if ((((TabItem)tabCtrl.Items[iTabIndex]).Content) is ucFRibbon)
            {
                (((TabItem)tabCtrl.Items[iTabIndex]).Content as ucFRibbon).AddImageandTextButton(ButtonText, ButtonName, GroupID, ImagePath, Row, Column, RowSpan, ColumnSpan, 
                                                                                                ImageHeight, TextImageRelation, CalledFromXML, bAddDisabled);
            }
                
        }

        /// <summary>
        /// The shortest overload gives only text and group id, leaving placement to the ribbon's
        /// AddButton.
        /// </summary>
        public void AddButton(string ButtonText,int GroupID, int iTabIndex)
        {
            if ((((TabItem)tabCtrl.Items[iTabIndex]).Content) is ucFRibbon)
            {
                (((TabItem)tabCtrl.Items[iTabIndex]).Content as ucFRibbon).AddButton(ButtonText, GroupID);
            }
        }
        
        public void AddButton(string ButtonText ,string ButtonName ,int GroupID, int Row, int Column, int RowSpan, int ColumnSpan, HorizontalAlignment Center, bool CalledFromXML, int iTabIndex)
        {
            if ((((TabItem)tabCtrl.Items[iTabIndex]).Content) is ucFRibbon)
            {
                (((TabItem)tabCtrl.Items[iTabIndex]).Content as ucFRibbon).AddButton(ButtonText, ButtonName, GroupID, Row, Column, RowSpan, ColumnSpan, Center, CalledFromXML);
            }
                
        }

        /// <summary>
        /// This overload identifies the group by GroupName rather than by the id AddGroup returned.
        /// </summary>
        public void AddButton(string ButtonText, string ButtonName, string GroupName, int Row, int Column, int RowSpan, int ColumnSpan, bool CalledFromXML, int iTabIndex)
        {
            if ((((TabItem)tabCtrl.Items[iTabIndex]).Content) is ucFRibbon)
            {
                (((TabItem)tabCtrl.Items[iTabIndex]).Content as ucFRibbon).AddButton(ButtonText, ButtonName, GroupName, Row, Column, RowSpan, ColumnSpan, CalledFromXML);
            }
        }

        /// <summary>
        /// control is typed as object and handed to the ribbon as is.
        /// </summary>
        public void AddCustomControl(string ButtonText, string ControlName, object control, int GroupID, string ImagePath,
                                           int Row, int Column, int RowSpan, int ColumnSpan, int ImageHeight,
                                            enumTextImageRelation TextImageRelation, int iTabIndex)
        {
            if ((((TabItem)tabCtrl.Items[iTabIndex]).Content) is ucFRibbon)
            {
                (((TabItem)tabCtrl.Items[iTabIndex]).Content as ucFRibbon).AddCustomControl(ButtonText, ControlName, control, GroupID, ImagePath, Row, Column, RowSpan, ColumnSpan, ImageHeight, TextImageRelation);
            }
        }

        public bool GetRibbonStructure(string strFormName, int iUserId, int iCompanyId)
        {
            // Every ribbon is called, but b is overwritten each time, so the result is the last
            // ribbon's answer. With two tabs where the first succeeds and the second fails, it
            // returns false, and with no tabs it returns false.
            bool b = false;
            for (int iTabIndex = 0; iTabIndex < tabCtrl.Items.Count; iTabIndex++)
            {
                if ((((TabItem)tabCtrl.Items[iTabIndex]).Content) is ucFRibbon)
                {
                    b = (((TabItem)tabCtrl.Items[iTabIndex]).Content as ucFRibbon).GetRibbonStructure(strFormName, iUserId, iCompanyId);
                }
            }
            return b;
        }
        /// <summary>
        /// Save Ribbon Structure
        /// </summary>
        /// <param name="iUserID">User ID for who the Customization is saved</param>
        /// <param name="WindowName">Name of Window to which the Ribbon is attached</param>
        /// <returns>true if successful else false</returns>
        public bool SaveRibbon(int iUserID, string WindowName)
        {
            // Same pattern as GetRibbonStructure: every ribbon is saved, and only the last
            // ribbon's result is returned.
            bool b = false;
            for (int iTabIndex = 0; iTabIndex < tabCtrl.Items.Count; iTabIndex++)
            {
                if ((((TabItem)tabCtrl.Items[iTabIndex]).Content) is ucFRibbon)
                {
                    b = (((TabItem)tabCtrl.Items[iTabIndex]).Content as ucFRibbon).SaveRibbon(iUserID, WindowName);
                }
            }
            return b;
        }

        /// <summary>
        /// Convert Ribbon to a WPF Toolbar.
        /// </summary>
        public void ConvertToToolBar()
        {
            // Converts every tab's ribbon, not only the selected one.
            for (int iTabIndex = 0; iTabIndex < tabCtrl.Items.Count; iTabIndex++)
            {
                if ((((TabItem)tabCtrl.Items[iTabIndex]).Content) is ucFRibbon)
                {
                    (((TabItem)tabCtrl.Items[iTabIndex]).Content as ucFRibbon).ConvertToToolBar();
                }
            }
        }

        /// <summary>
        /// Create Ribbon from Data Table
        /// </summary>
        /// <param name="Username">Username for whom the structure will be created</param>
        /// <param name="WindowName">Name of the Form for which it will be created</param>
        public void CreateFromDataTable(string Username, string WindowName, int iTabIndex)
        {
            // Returns nothing, unlike CreateFromXML below, which reports the ribbon's result or
            // false if the tab holds no ribbon.
            if ((((TabItem)tabCtrl.Items[iTabIndex]).Content) is ucFRibbon)
            {
                (((TabItem)tabCtrl.Items[iTabIndex]).Content as ucFRibbon).CreateFromDataTable(Username, WindowName);
            }
        }

        /// <summary>
        /// Create Ribbon from XML
        /// </summary>
        /// <param name="Username">Uusername for whom the structure will be created</param>
        /// <param name="WindowName">Name of the Form for which it will be created</param>
        public bool CreateFromXML(string Username, string WindowName, int iTabIndex)
        {
            bool b = false;
            if ((((TabItem)tabCtrl.Items[iTabIndex]).Content) is ucFRibbon)
            {
                b = (((TabItem)tabCtrl.Items[iTabIndex]).Content as ucFRibbon).CreateFromXML(Username, WindowName);
            }
            return b;
        }

        public bool DisableButton(string strButton)
        {
            // Every tab is asked to disable the button, so a name present on several tabs is
            // disabled on all of them; the return value is the last tab's result only.
            bool b = false;
            for (int iTabIndex = 0; iTabIndex < tabCtrl.Items.Count; iTabIndex++)
            {
                if ((((TabItem)tabCtrl.Items[iTabIndex]).Content) is ucFRibbon)
                {
                    b = (((TabItem)tabCtrl.Items[iTabIndex]).Content as ucFRibbon).DisableButton(strButton);
                }
            }
            return b;
        }

        public bool EnableButton(string strButton)
        {
            // As with DisableButton, enabling applies to all tabs and returns the last tab's
            // result.
            bool b = false;
            for (int iTabIndex = 0; iTabIndex < tabCtrl.Items.Count; iTabIndex++)
            {
                if ((((TabItem)tabCtrl.Items[iTabIndex]).Content) is ucFRibbon)
                {
                    b = (((TabItem)tabCtrl.Items[iTabIndex]).Content as ucFRibbon).EnableButton(strButton);
                }
            }
            return b;
        }

        public bool SetButtonText(string strButton, string strText)
        {
            // Sets the text on every tab's ribbon; the returned flag comes from the last tab.
            bool b = false;
            for (int iTabIndex = 0; iTabIndex < tabCtrl.Items.Count; iTabIndex++)
            {
                if ((((TabItem)tabCtrl.Items[iTabIndex]).Content) is ucFRibbon)
                {
                    b = (((TabItem)tabCtrl.Items[iTabIndex]).Content as ucFRibbon).SetButtonText(strButton, strText);
                }
            }
            return b;
        }

        public bool IsButtonEnabled(string strButton)
        {
            bool b = false;
            // Unlike the loops above, this stops at the first tab whose ribbon sets success and
            // returns that tab's answer. If no ribbon sets success, it returns whatever the last
            // ribbon put in b.
            bool success = false;            
            for (int iTabIndex = 0; iTabIndex < tabCtrl.Items.Count; iTabIndex++)
            {
                if ((((TabItem)tabCtrl.Items[iTabIndex]).Content) is ucFRibbon)
                {
                    b = (((TabItem)tabCtrl.Items[iTabIndex]).Content as ucFRibbon).IsButtonEnabled(strButton, ref success);
                    if (success)
                        break;
                }
            }
            return b;
        }

        /// <summary>
        /// The same texts and the same group id are applied to every tab's ribbon.
        /// </summary>
        public void RemoveButton(string[] ButtonTextToRemove,int iGroupID)
        {
            for (int iTabIndex = 0; iTabIndex < tabCtrl.Items.Count; iTabIndex++)
            {
                if ((((TabItem)tabCtrl.Items[iTabIndex]).Content) is ucFRibbon)
                {
                    (((TabItem)tabCtrl.Items[iTabIndex]).Content as ucFRibbon).RemoveButton(ButtonTextToRemove, iGroupID);
                }
            }
        }

        /// <summary>
        /// rData applies to group iGroupID of one tab only.
        /// </summary>
        public void SetCustomizationData(int iGroupID, RibbonData[] rData, int iTabIndex)
        {
            if ((((TabItem)tabCtrl.Items[iTabIndex]).Content) is ucFRibbon)
            {
                (((TabItem)tabCtrl.Items[iTabIndex]).Content as ucFRibbon).SetCustomizationData(iGroupID, rData);
            }
        }

        public void SortButtons(int iGroupID, int iTabIndex)
        {
            if ((((TabItem)tabCtrl.Items[iTabIndex]).Content) is ucFRibbon)
            {
                (((TabItem)tabCtrl.Items[iTabIndex]).Content as ucFRibbon).SortButtons(iGroupID);
            }
        }

        /// <summary>
        /// Only the first tab's ribbon is maximized, with ShowScrollBar passed along; with no tabs,
        /// Items[0] throws.
        /// </summary>
        public void Maximize()
        {
            if ((((TabItem)tabCtrl.Items[0]).Content) is ucFRibbon)
            {
                (((TabItem)tabCtrl.Items[0]).Content as ucFRibbon).Maximize(ShowScrollBar);
            }
        }

        /// <summary>
        /// Only the first tab's ribbon is minimized, and with no tabs Items[0] throws.
        /// </summary>
        public void Minimize()
        {
            if ((((TabItem)tabCtrl.Items[0]).Content) is ucFRibbon)
            {
                (((TabItem)tabCtrl.Items[0]).Content as ucFRibbon).Minimize();
            }
        }

        /// <summary>
        /// Applies to every tab's ribbon in order.
        /// </summary>
        public void UpdateClickValuesForForm()
        {
            for (int iTabIndex = 0; iTabIndex < tabCtrl.Items.Count; iTabIndex++)
            {
                if ((((TabItem)tabCtrl.Items[iTabIndex]).Content) is ucFRibbon)
                {
                    (((TabItem)tabCtrl.Items[iTabIndex]).Content as ucFRibbon).UpdateClickValuesForForm();
                }
            }
        }

    
        /// <summary>
        /// Each tab's ribbon is flipped separately through its own toggle, and this control's
        /// height and button content end up following the last tab processed. If that ribbon's
        /// MainGrid was collapsed before toggling, the button shows "5", the height becomes the
        /// ribbon's dUserControlHeight and its ScrollGrid follows ShowScrollBar. Otherwise the
        /// button shows "6", the height drops to 65 and the ScrollGrid is hidden.
        /// </summary>
        private void btnToggle_Click(object sender, RoutedEventArgs e)
        {
            if (tabCtrl.Items.Count >= 1)
            {
                for (int iTabIndex = 0; iTabIndex < tabCtrl.Items.Count; iTabIndex++)
                {
                    // The state is read before the ribbon's toggle runs, so this branch chooses
                    // the height and content for a ribbon whose MainGrid was collapsed.
                    if ((((TabItem)tabCtrl.Items[iTabIndex]).Content as ucFRibbon).MainGrid.Visibility == Visibility.Collapsed)
                    {
                        (((TabItem)tabCtrl.Items[iTabIndex]).Content as ucFRibbon).btnToggle_Click(null, null);
                        btnToggle.Content = "5";
                        this.Height = (((TabItem)tabCtrl.Items[iTabIndex]).Content as ucFRibbon).dUserControlHeight;
                        (((TabItem)tabCtrl.Items[iTabIndex]).Content as ucFRibbon).ScrollGrid.Visibility = ShowScrollBar == false ? Visibility.Collapsed : Visibility.Visible;
                    }
                    else
                    {
                        (((TabItem)tabCtrl.Items[iTabIndex]).Content as ucFRibbon).btnToggle_Click(null, null);
                        btnToggle.Content = "6";
                        this.Height = 65;
                        (((TabItem)tabCtrl.Items[iTabIndex]).Content as ucFRibbon).ScrollGrid.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        /// <summary>
        /// Performs the same steps as btnToggle_Click, so either handler flips every ribbon and
        /// sets the same height and button content.
        /// </summary>
        private void btnToggle_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (tabCtrl.Items.Count >= 1)
            {
                for (int iTabIndex = 0; iTabIndex < tabCtrl.Items.Count; iTabIndex++)
                {
                    if ((((TabItem)tabCtrl.Items[iTabIndex]).Content as ucFRibbon).MainGrid.Visibility == Visibility.Collapsed)
                    {
                        (((TabItem)tabCtrl.Items[iTabIndex]).Content as ucFRibbon).btnToggle_Click(null, null);
                        btnToggle.Content = "5";
                        this.Height = (((TabItem)tabCtrl.Items[iTabIndex]).Content as ucFRibbon).dUserControlHeight;
                        (((TabItem)tabCtrl.Items[iTabIndex]).Content as ucFRibbon).ScrollGrid.Visibility = ShowScrollBar == false ? Visibility.Collapsed : Visibility.Visible;
                    }
                    else
                    {
                        (((TabItem)tabCtrl.Items[iTabIndex]).Content as ucFRibbon).btnToggle_Click(null, null);
                        btnToggle.Content = "6";
                        this.Height = 65;
                        (((TabItem)tabCtrl.Items[iTabIndex]).Content as ucFRibbon).ScrollGrid.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }
    }
}
