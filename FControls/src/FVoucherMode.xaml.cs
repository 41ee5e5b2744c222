/*
 * Shows a voucher's mode as an image and caption, and keeps a popup of detail rows that opens when
 * the badge is clicked. Setting VoucherMode runs StatusTypeChanged, which calls CreateControl to
 * rebuild the badge and attach the click handler. Each write-only string property calls
 * SetProperties, which stores the text in m_arrProperties under a fixed id and has
 * CreatePropertyValue rebuild every popup row, creating the popup on first use. A click on the
 * badge opens the popup in some modes, and clicking the bill row raises BillStatusClicked. Several
 * captions depend on the mode current when a property is set, so setting the mode before the
 * properties gives the expected captions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Focus.Common.DataStructs;

namespace FControls
{
    public partial class FVoucherMode : UserControl
    {
        #region PopUp Variables Defintions

        /// <summary>
        /// Stays null until the first property set, which is why the click handler checks it before
        /// opening.
        /// </summary>
        Popup m_popOption;
        /// <summary>
        /// Holds the popup rows. A null value here is the signal for CreatePropertyValue to build
        /// the popup first.
        /// </summary>
        Grid m_grdPopup;

        /// <summary>
        /// Entries are keyed by the ids 0–9 that the write-only setters below use. List order is
        /// the order in which each id was first set, and the popup rows follow that order.
        /// </summary>
        List<IdNamePair> m_arrProperties = new List<IdNamePair>();

        #endregion

        #region Public Dependency Property
        /// <summary>
        /// Assigned in the static constructor and registered under the name "VoucherMode", which is
        /// the name bindings and styles must use.
        /// </summary>
        public static readonly DependencyProperty TypeProperty;
        #endregion

        #region Constructor
        public FVoucherMode()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Registered without a default, so the property starts at the enum's default value.
        /// Setting that same value raises no change and leaves the badge empty.
        /// </summary>
        static FVoucherMode()
        {
            // Only a change callback is given, with no flags, so bindings to this property are
            // one-way by default.
            FrameworkPropertyMetadata metadata = new FrameworkPropertyMetadata(StatusTypeChanged);
            TypeProperty = DependencyProperty.Register("VoucherMode", typeof(VoucherMode), typeof(FVoucherMode), metadata);
        }
        #endregion

        #region Public Properties
        public VoucherMode VoucherMode
        {
            get { return (VoucherMode)GetValue(TypeProperty); }
            set
            {
                SetValue(TypeProperty, value);
            }
        }

        /// <summary>
        /// These setters cannot be read back. Setting a value, even the same one again, clears and
        /// rebuilds all popup rows.
        /// </summary>
        public string Createdby
        {
            set
            {
                SetProperties(0, value);
            }
        }

        public string Createdtime
        {
            set
            {
                SetProperties(1, value);
            }
        }

        public string Editedby
        {
            set
            {
                SetProperties(2, value);
            }
        }

        public string Editedtime
        {
            set
            {
                SetProperties(3, value);
            }
        }

        public string Mode
        {
            set
            {
                SetProperties(4, value);
            }
        }

        public string NextAuth
        {
            set
            {
                SetProperties(5, value);
            }
        }

        public string PrintCount
        {
            set
            {
                SetProperties(6, value);
            }
        }

        public string BillStatus
        {
            set
            {
                SetProperties(7, value);
            }
        }
        
        public string PrevAuth
        {
            set
            {
                SetProperties(8, value);
            }
        }

        public string Source
        {
            set
            {
                SetProperties(9, value);
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// The property is registered with FVoucherMode as owner, so the cast to this class
        /// succeeds for every change.
        /// </summary>
        private static void StatusTypeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            FVoucherMode ObjVoucherMode = sender as FVoucherMode;
            if (e.NewValue != null)
            {
                ObjVoucherMode.CreateControl((VoucherMode)e.NewValue);
                return;
            }
        }

        /// <summary>
        /// Rebuilds the badge each time. Clearing grdmain leaves only the newest inner grid with
        /// its own click handler. The switch reads VoucherMode, which already holds the new value
        /// here, and modes it does not list get no image and no caption.
        /// </summary>
        void CreateControl(VoucherMode objStatus)
        {
            string strPath = string.Empty;
            // The badge is a fresh grid on every mode change, not a reused one.
            Grid m_grdInner = new Grid();
            m_grdInner.RowDefinitions.Clear();
            m_grdInner.Children.Clear();
            // Removing the previous inner grid also drops the click handler attached to it, so
            // handlers never pile up.
            grdmain.Children.Clear();
            RowDefinition m_def = new RowDefinition();
            // The image and caption rows split the height 8.5 : 1.5, clamped to 20–60 and 15–40
            // pixels.
            m_def.Height = new GridLength(8.5, GridUnitType.Star);
            m_def.MinHeight = 20;
            m_def.MaxHeight = 60;
            m_grdInner.RowDefinitions.Add(m_def);
            m_def = new RowDefinition();
            m_def.Height = new GridLength(1.5, GridUnitType.Star);
            m_def.MinHeight = 15;
            m_def.MaxHeight = 40;
            m_grdInner.RowDefinitions.Add(m_def);
            Image m_img = new Image();
            m_img.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            m_grdInner.Children.Add(m_img);
            Grid.SetRow(m_img, 0);

            TextBlock m_txt = new TextBlock();
            m_txt.FontSize = 11;
            m_grdInner.Children.Add(m_txt);
            Grid.SetRow(m_txt, 1);
            switch (VoucherMode)
            {
                // Approved and Partial share one icon and differ only in caption.
                case VoucherMode.Approved:
                case VoucherMode.Partial:
                    // The pack URI names a resource built into the FControls assembly. Each case
                    // repeats this conversion and changes only the file name.
                    strPath = "pack://application:,,,/FControls;component/Resources/Authorize.png";
                    m_img.Source = new ImageSourceConverter().ConvertFromString(strPath) as ImageSource;
                    m_txt.Text = (VoucherMode == VoucherMode.Approved) ? "Approved" : "Partial";
                    break;
                case VoucherMode.Suspended:
                    strPath = "pack://application:,,,/FControls;component/Resources/Suspend.png";
                    m_img.Source = new ImageSourceConverter().ConvertFromString(strPath) as ImageSource;
                    m_txt.Text = "Suspended";
                    break;
                case VoucherMode.Pending:
                    strPath = "pack://application:,,,/FControls;component/Resources/Pending.png";
                    m_img.Source = new ImageSourceConverter().ConvertFromString(strPath) as ImageSource;
                    m_txt.Text = "Pending";
                    break;
                // Rejected shows Cancel.png and Stopped shows Reject.png, so the file names do not
                // match the captions.
                case VoucherMode.Rejected:
                    strPath = "pack://application:,,,/FControls;component/Resources/Cancel.png";
                    m_img.Source = new ImageSourceConverter().ConvertFromString(strPath) as ImageSource;
                    m_txt.Text = "Rejected";
                    break;
                case VoucherMode.Stopped:
                    strPath = "pack://application:,,,/FControls;component/Resources/Reject.png";
                    m_img.Source = new ImageSourceConverter().ConvertFromString(strPath) as ImageSource;
                    m_txt.Text = "Stopped";
                    break;
                case VoucherMode.Draft:
                    strPath = "pack://application:,,,/FControls;component/Resources/Draft.png";
                    m_img.Source = new ImageSourceConverter().ConvertFromString(strPath) as ImageSource;
                    m_txt.Text = "Draft";
                    break;
            }
            m_txt.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            grdmain.Children.Add(m_grdInner);
            // The inner grid has no background, so WPF hit-testing lets only the image and caption
            // receive this click, not the empty space around them.
            m_grdInner.MouseLeftButtonUp += new MouseButtonEventHandler(stk_MouseLeftButtonUp);

        }

        /// <summary>
        /// The popup is built on the first property set, so until then a click on the badge does
        /// nothing. With StaysOpen false it closes on any click outside it.
        /// </summary>
        void CreatePopup()
        {
            m_popOption = new Popup();
            // The popup is only ever opened by code. With StaysOpen false, WPF closes it on any
            // outside click, so nothing here closes it.
            m_popOption.StaysOpen = false;
            m_popOption.IsOpen = false;
            m_popOption.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            m_popOption.Placement = PlacementMode.Bottom;
            m_popOption.PopupAnimation = PopupAnimation.Scroll;
            // The popup opens directly below grdmain, the container of the badge.
            m_popOption.PlacementTarget = grdmain;
            Grid.SetRow(m_popOption, 1);
            Border m_brdr = new Border();
            // TryFindResource returns null when the key is missing, which leaves the popup without
            // a fill. Border and fill use the same brush, so the one-pixel border blends into the
            // background.
            m_brdr.Background = TryFindResource("FGrdHeader") as Brush;
            m_brdr.BorderBrush = TryFindResource("FGrdHeader") as Brush; ;
            m_brdr.BorderThickness = new Thickness(1, 1, 1, 1);
            m_brdr.Padding = new Thickness(2);
            Grid.SetRow(m_brdr, 1);
            m_grdPopup = new Grid();
            m_grdPopup.Background = TryFindResource("FGrdHeader") as Brush;
            m_brdr.Child = m_grdPopup;
            m_popOption.Child = m_brdr;
        }

        /// <summary>
        /// Updates the entry with this id or appends a new one, then rebuilds every popup row.
        /// </summary>
        void SetProperties(int id, string strProperties)
        {
            // The loop leaves i below Count only when it breaks on a match. For stored ids 3 and
            // 7, setting id 7 stops at i = 1 and overwrites that entry. Setting id 0 runs i up to
            // 2, equal to Count, so a new entry is appended.
            int i = 0;
            for (i = 0; i < m_arrProperties.Count; i++)
            {
                if (m_arrProperties[i].ID == id)
                {
                    m_arrProperties[i].Name = strProperties;
                    break;
                }
            }
            if (i >= m_arrProperties.Count)
            {
                m_arrProperties.Add(new IdNamePair { ID = id, Name = strProperties});
            }
            // The rebuild happens on every call, even when the text is unchanged.
            CreatePropertyValue();
        }

        /// <summary>
        /// Captions depend on VoucherMode at the moment a property is set. Changing the mode later
        /// does not rebuild these rows, so the Suspended or Edited captions follow the mode in
        /// force at the last property set.
        /// </summary>
        void CreatePropertyValue()
        {
            // Every id the setters use has a case that assigns strValue, so no text carries over
            // from the previous entry.
            string strValue = "";
            if (m_grdPopup == null)
                CreatePopup();

            // Rows and their definitions are both cleared so that row numbers start again from 0.
            m_grdPopup.Children.Clear();
            m_grdPopup.RowDefinitions.Clear();
            
            for (int i = 0; i < m_arrProperties.Count; i++)
            {
                switch (m_arrProperties[i].ID)
                {
                    case 0:
                        // Ids 0, 1 and 4 always produce a row, even when their text is empty.
                        strValue = string.Format("Created by\t: {0}", m_arrProperties[i].Name );
                        break;
                    case 1:
                        strValue = string.Format("Created time\t: {0}", m_arrProperties[i].Name);
                        break;
                    case 2:
                        // In Suspended mode the edit fields are relabelled and shown even when
                        // empty.
                        if (VoucherMode == VoucherMode.Suspended)
                        {
                            strValue = string.Format("Suspended by\t: {0}", m_arrProperties[i].Name);
                        }
                        else if (m_arrProperties[i].Name != string.Empty)
                        {
                            strValue = string.Format("Edited by\t: {0}", m_arrProperties[i].Name);
                        }
                        else
                        {
                            strValue = string.Empty;
                        }
                        break;
                    case 3:
                        if (VoucherMode == VoucherMode.Suspended)
                        {
                            strValue = string.Format("Suspended time\t: {0}", m_arrProperties[i].Name);
                        }
                        else if (m_arrProperties[i].Name != string.Empty)
                        {
                            strValue = string.Format("Edited time\t: {0}", m_arrProperties[i].Name);
                        }
                        else
                        {
                            strValue = string.Empty;
                        }
                        break;
                    case 4:
                        strValue = string.Format("Mode\t\t: {0}", m_arrProperties[i].Name);
                        break;
                    case 5:
                        if (!string.IsNullOrEmpty(m_arrProperties[i].Name))
                        {
                            strValue = string.Format("Next to Auth\t: {0}", m_arrProperties[i].Name);
                        }
                        else
                        {
                            strValue = string.Empty;
                        }
                        break;
                    case 6:
                        // Null, empty or non-numeric text counts as 0 and adds no row.
                        int iCount;
                        // With "3" the row reads "Printed" followed by 3. With "0", "-1" or "abc"
                        // no row is added.
                        if (int.TryParse(m_arrProperties[i].Name, out iCount) && iCount > 0)
                        {
                            strValue = string.Format("Printed\t\t: {0}", m_arrProperties[i].Name);
                        }
                        else
                        {
                            strValue = string.Empty;
                        }
                        break;
                    case 7:
                        // The bill text goes into a link rather than a plain text row, so it is
                        // the only row with a click action.
                        if (m_arrProperties[i].Name != string.Empty) strValue = string.Format("Bill\t\t: {0}", m_arrProperties[i].Name); else strValue = string.Empty;
                        break;
                    case 8:
                        if (m_arrProperties[i].Name != string.Empty) strValue = string.Format("Authorized by\t: {0}", m_arrProperties[i].Name); else strValue = string.Empty;
                        break;
                    case 9:
                        if (m_arrProperties[i].Name != string.Empty) strValue = string.Format("Source\t\t: {0}", m_arrProperties[i].Name); else strValue = string.Empty;
                        break;

                }
                // Empty results add no row, so the rows stack at 24 pixels each with no gaps.
                if (strValue != string.Empty)
                {
                    RowDefinition m_def = new RowDefinition();
                    m_def.Height = new GridLength(24, GridUnitType.Pixel);
                    m_grdPopup.RowDefinitions.Add(m_def);
                    // The new row's index is the last definition. With two rows already shown,
                    // this entry goes in row 2.
                    int iRow = m_grdPopup.RowDefinitions.Count - 1;
                    // The bill row is a link whose click raises BillStatusClicked.
                    if (m_arrProperties[i].ID == 7)
                    {
                        FLinkLabel m_llLnk = new FLinkLabel();
                        // Each rebuild creates a new link with its own handler, and the old link
                        // is discarded by the Children.Clear above.
                        m_llLnk.Click += new RoutedEventHandler(BillStatus_Click);
                        m_llLnk.Content = strValue;
                        Grid.SetRow(m_llLnk, iRow);
                        m_grdPopup.Children.Add(m_llLnk);
                    }
                    else
                    {
                        TextBlock m_txt = new TextBlock();
                        m_txt.Text = strValue;
                        Grid.SetRow(m_txt, iRow);
                        m_grdPopup.Children.Add(m_txt);
                    }
                }
            }

        }

        #endregion
        #region Events
        /// <summary>
        /// Subscribers receive the control as sender, never the link that was clicked.
        /// </summary>
        public delegate void BillStatusEventHandler(object sender, EventArgs e);

        public event BillStatusEventHandler BillStatusClicked;
        /// <summary>
        /// Both raisers swallow subscriber exceptions. A throwing subscriber also stops the ones
        /// after it in the invocation list.
        /// </summary>
        public void OnBillStatusClicked(EventArgs e)
        {
            if (BillStatusClicked != null)
            {
                try
                {
                    BillStatusClicked(this, e);
                }
                catch (Exception)
                {
                }
            }
        }

        private void BillStatus_Click(object sender, RoutedEventArgs e)
        {
            if (BillStatusClicked != null)
            {
                try
                {
                    // The routed event arguments are passed on as plain EventArgs, and the sender
                    // is this control rather than the link.
                    BillStatusClicked(this, e);
                }
                catch (Exception)
                {
                }
            }
        }

        private void stk_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Before any property has been set there is no popup, so the click is ignored in every
            // mode.
            if (m_popOption != null)
            {
                // Only these four modes open the popup; Partial, Stopped and Draft ignore the
                // click.
                switch (VoucherMode)
                {
                    case VoucherMode.Approved:
                    case VoucherMode.Suspended:
                    case VoucherMode.Pending:
                    case VoucherMode.Rejected:
                        m_popOption.IsOpen = true;
                        break;
                    default:
                    break;
                }
            }
        }

        #endregion
    }
}
