/*
 * Hosts a caller-supplied element in a popup opened by a button whose title and image come from a
 * ResizerItems object. The constructor or the PopUpControl setter calls CreatePopUp, which moves
 * the element into grdCtrlHost aligned to the top. The button toggles m_objPopUp and raises
 * FPopUpOpenClick with the item's Tag. Closing the popup detaches the element and raises
 * FPopUpClosing. ClearPopUpControl lets a caller detach the element without closing the popup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace FControls
{
  
    public partial class ucResizerPopUp : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Raised after each toggle from either button, with the ResizerItems Tag as the sender
        /// rather than this control.
        /// </summary>
        public event FPopUpOpenClick FPopUpOpenClick;
        public event FPopUpClosing FPopUpClosing;
        /// <summary>
        /// An element can have only one visual parent, so each path removes it from grdCtrlHost
        /// before adding it again.
        /// </summary>
        private FrameworkElement m_Control;
        private ResizerItems m_objResizerItems;
        private Grid m_grdCtrlHost = new Grid();
        private bool m_RemoveChildControl;

        public ucResizerPopUp()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets only the button's image and title; the element is stored but not added to
        /// grdCtrlHost until PopUpControl is assigned.
        /// </summary>
        public ucResizerPopUp(ResizerItems objResizerItems, ref FrameworkElement fePopUp)
        {
            try
            {
                InitializeComponent();
                m_Control = fePopUp;
                m_objResizerItems = objResizerItems;
                if (m_objResizerItems.Source != null)
                {
                    ApplyImageSource(m_objResizerItems.Source.ToString());
                }
                btnOpenPopUp.Title = m_objResizerItems.Header;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// A malformed string throws here, and both constructors catch that and show it in a
        /// message box.
        /// </summary>
        private void ApplyImageSource(string strImageSource)
        {
            Uri uriSource = new Uri(strImageSource, UriKind.RelativeOrAbsolute);
            btnOpenPopUp.ImageSource = new BitmapImage(uriSource); 
        }

        public ucResizerPopUp(ResizerItems objResizerItems,FrameworkElement fePopUp)
        {
            try
            {
                InitializeComponent();
                m_Control = fePopUp;
                m_objResizerItems = objResizerItems;
                CreatePopUp();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }


        /// <summary>
        /// Setting a new element first detaches the previous one, then rebuilds the popup through
        /// CreatePopUp.
        /// </summary>
        public FrameworkElement PopUpControl
        {
            get { return m_Control; }
            set
            {
                if (m_Control != null && grdCtrlHost.Children.Contains(m_Control))
                    grdCtrlHost.Children.Remove(m_Control);
                m_Control = value;

                if (m_Control == null)
                {
                    m_grdCtrlHost.Children.Clear();
                    return;
                }
                CreatePopUp();
            }
        }

        /// <summary>
        /// Write-only; true detaches the current element but keeps the reference, so a later
        /// CreatePopUp can add it again.
        /// </summary>
        public bool ClearPopUpControl
        {
            set
            {
                m_RemoveChildControl = value;

                if (m_RemoveChildControl == true)
                { 
                  if (m_Control != null && this.grdCtrlHost.Children.Contains(m_Control))
                      this.grdCtrlHost.Children.Remove(m_Control);
                }


            }
        }


        /// <summary>
        /// Needs m_objResizerItems and m_Control to be set; a null m_Control throws at
        /// VerticalAlignment, and that exception is traced, not rethrown.
        /// </summary>
        private void CreatePopUp()
        {
            try
            {
                if (m_objResizerItems.Source != null)
                {
                    ApplyImageSource(m_objResizerItems.Source.ToString());
                }
                btnOpenPopUp.Title = m_objResizerItems.Header;
                // WPF throws if an element is added twice to the same panel, so any earlier copy
                // is removed first.
                if (grdCtrlHost.Children.Contains(m_Control))
                    grdCtrlHost.Children.Remove(m_Control);
                m_Control.VerticalAlignment = VerticalAlignment.Top;
                grdCtrlHost.Children.Add(m_Control);
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }
        }


        /// <summary>
        /// Toggles rather than only opening, so a second click closes the popup.
        /// </summary>
        private void btnOpenPopUp_Click(object sender, RoutedEventArgs e)
        {
           
            if(m_objPopUp.IsOpen)
                m_objPopUp.IsOpen = false;
            else
                m_objPopUp.IsOpen = true;

                  
                try
                {
                    if (this.FPopUpOpenClick != null)
                    {
                        this.FPopUpOpenClick(m_objResizerItems.Tag, e);
                    }
                }
                catch (Exception ex)
                {
                    General.TraceError(ex.Message);
                }
           
        }

        /// <summary>
        /// The element is detached only when FPopUpClosing has a subscriber; otherwise it stays in
        /// grdCtrlHost.
        /// </summary>
        private void m_objPopUp_Closed(object sender, EventArgs e)
        {
            try
            {
                
                if (this.FPopUpClosing != null)
                {
                    if (grdCtrlHost.Children.Contains(m_Control))
                        grdCtrlHost.Children.Remove(m_Control);

                    this.FPopUpClosing(m_objResizerItems.Tag, e);
                }
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }
        }

        /// <summary>
        /// Behaves the same as the open button: it toggles the popup and raises FPopUpOpenClick.
        /// </summary>
        private void btnClosePopUp_Click(object sender, RoutedEventArgs e)
        {
            if (m_objPopUp.IsOpen)
                m_objPopUp.IsOpen = false;
            else
                m_objPopUp.IsOpen = true;

            try
            {
                if (this.FPopUpOpenClick != null)
                {
                    this.FPopUpOpenClick(m_objResizerItems.Tag, e);
                }
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }
        }
    }
}
