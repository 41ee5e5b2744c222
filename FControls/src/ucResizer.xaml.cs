/*
 * Builds a sidebar that slides between a maximum and a minimum width. The constructor turns each
 * FResizer item into two views paired by the item's Tag: an inline ucReiszerChild row in grdHost
 * and a ucResizerPopUp in stkClose. Opening a popup moves the item's element from its row into the
 * popup, and closing it moves the element back. The open/close button swaps grdOpen and grdClose
 * and rebuilds the shared storyboard. When the width animation ends, sb_Completed reads m_bClose
 * to finish the layout and the button glyph.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace FControls
{
    /// <summary>
    /// Interaction logic for ucResizer.xaml
    /// </summary>
    public partial class ucResizer : UserControl
    {
        /// <summary>
        /// Docking side, which picks the button's column and its glyph characters.
        /// </summary>
        HorizontalAlignment m_HA;
        FResizer m_FResizer;
        /// <summary>
        /// True once a collapse has begun; it is flipped right after the animation starts, so
        /// sb_Completed sees the new state.
        /// </summary>
        bool m_bClose = false;
        bool m_IsPopupOpen = false;
        /// <summary>
        /// One storyboard reused for every toggle; each constructor attaches its Completed handler
        /// once.
        /// </summary>
        Storyboard m_sb = new Storyboard();
        bool m_IsSidebarVisible = true;
        /// <summary>
        /// Write-only: assigning false while expanded collapses the panel through the click handler
        /// with null arguments, while assigning true only stores the value and does not expand.
        /// </summary>
        public bool IsSidebarVisible
        {
            set
            {
                m_IsSidebarVisible = value;
                if(!m_IsSidebarVisible && !m_bClose)
                {
                    btnOpenClose_Click(null, null);
                }
            }
        }
        public ucResizer()
        {
            InitializeComponent();
            m_sb.Completed += new EventHandler(sb_Completed);
        }
        /// <summary>
        /// Only this constructor sets m_FResizer, which AddControls, both toggle handlers and the
        /// popup handlers read. Width starts at MaxWidth, so the panel opens expanded.
        /// </summary>
        public ucResizer(HorizontalAlignment HA, FResizer fr)
        {
            InitializeComponent();
            m_HA = HA;
            this.HorizontalAlignment = HA;
            grdMain.Width = fr.MaxWidth;
            grdMain.HorizontalAlignment = HA;
            m_sb.Completed += new EventHandler(sb_Completed);
            tbTittle.Text = fr.Tittle;
            brdMain.HorizontalAlignment = m_HA;
            m_FResizer = fr;
            AddControls();
            this.Width = fr.MaxWidth;
            // When docked right, the button moves to column 0 and the title to column 1 with its
            // margin on the right, mirroring the left layout.
            if (HA == HorizontalAlignment.Right)
            {
                btnOpenClose.Text = "8";
                btnOpenClose.HorizontalAlignment = HorizontalAlignment.Left;
                tbTittle.Margin = new Thickness(0, 2, 5, 2);
                Grid.SetColumn(btnOpenClose, 0);
                Grid.SetColumn(tbTittle, 1);
            }
        }
        /// <summary>
        /// Each item yields a row in grdHost and a popup in stkClose, both tagged with the item's
        /// Tag and both given the same Control reference. Null or empty ResizerItems adds nothing.
        /// </summary>
        private void AddControls()
        {
          if (m_FResizer != null && m_FResizer.ResizerItems != null && m_FResizer.ResizerItems.Length > 0)
            {
                for (int iResizerItemCount = 0; iResizerItemCount < m_FResizer.ResizerItems.Length; iResizerItemCount++)
                {
                    FrameworkElement objElement = m_FResizer.ResizerItems[iResizerItemCount].Control;
                    ucReiszerChild objucReiszerChild = new ucReiszerChild(m_FResizer.ResizerItems[iResizerItemCount], m_FResizer.MaxWidth,ref objElement);
                    objucReiszerChild.Tag = m_FResizer.ResizerItems[iResizerItemCount].Tag;
                    ucResizerPopUp objucResizerPopUp = new ucResizerPopUp(m_FResizer.ResizerItems[iResizerItemCount], ref objElement);
                    objucResizerPopUp.tbTittle.Text = m_FResizer.Tittle;
                    objucResizerPopUp.Tag = m_FResizer.ResizerItems[iResizerItemCount].Tag;
                    objucResizerPopUp.FPopUpOpenClick +=new FPopUpOpenClick(objucResizerPopUp_FPopUpOpenClick);
                    objucResizerPopUp.FPopUpClosing += new FPopUpClosing(objucResizerPopUp_FPopUpClosing);
                    objucResizerPopUp.Margin = new Thickness(2);
                    stkClose.Children.Add(objucResizerPopUp);
                    
                    // Item i gets an Auto-height row i, so with three items rows 0, 1 and 2 each
                    // size to their content.
                    RowDefinition objRowDef = new RowDefinition();
                    objRowDef.Height = new GridLength(1, GridUnitType.Auto);
                    grdHost.RowDefinitions.Add(objRowDef);
                    Grid.SetRow(objucReiszerChild, iResizerItemCount);
                    grdHost.Children.Add(objucReiszerChild);                    
                }
            }
        }

        /// <summary>
        /// Hands the element back to the inline row whose Tag matches. First() throws
        /// InvalidOperationException if no item has the tag, and with duplicate tags the first item
        /// wins; nothing here catches the exception.
        /// </summary>
        private void objucResizerPopUp_FPopUpClosing(int iTag, EventArgs e)
        {
            IsPopupOpen = false;
            FrameworkElement objElement = m_FResizer.ResizerItems.Where(p => p.Tag == iTag).Select(p => p.Control).First();
            for (int iCount = 0; iCount < grdHost.Children.Count; iCount++)
            {
                if (grdHost.Children[iCount] is ucReiszerChild)
                {
                    if (Convert.ToInt32((grdHost.Children[iCount] as ucReiszerChild).Tag) == iTag)
                    {
                        (grdHost.Children[iCount] as ucReiszerChild).ChildControl = objElement;
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Builds only the inline rows, with the same Tag-to-row layout as AddControls and no
        /// popups. It has no null check on m_FResizer.
        /// </summary>
        private void AddTempCtrls()
        {
            if (m_FResizer.ResizerItems != null && m_FResizer.ResizerItems.Length > 0)
            {
                for (int iResizerItemCount = 0; iResizerItemCount < m_FResizer.ResizerItems.Length; iResizerItemCount++)
                {
                    FrameworkElement objElement = m_FResizer.ResizerItems[iResizerItemCount].Control;
                    ucReiszerChild objucReiszerChild = new ucReiszerChild(m_FResizer.ResizerItems[iResizerItemCount], m_FResizer.MaxWidth,ref objElement);
                    objucReiszerChild.Tag = m_FResizer.ResizerItems[iResizerItemCount].Tag;

                    RowDefinition objRowDef = new RowDefinition();
                    objRowDef.Height = new GridLength(1, GridUnitType.Auto);
                    grdHost.RowDefinitions.Add(objRowDef);
                    Grid.SetRow(objucReiszerChild, iResizerItemCount);
                    grdHost.Children.Add(objucReiszerChild);
                }
            }
        }

        /// <summary>
        /// Set true by the open-click handler and false by the closing handler.
        /// </summary>
        public bool IsPopupOpen
        {
            get
            {
                return m_IsPopupOpen;
            }
            set
            {
                m_IsPopupOpen = value;
            }
        }
        /// <summary>
        /// Moves the tagged item's element out of its inline row and into the matching popup. The
        /// row gives up the element through RemoveChildControl before the popup receives it,
        /// because a WPF element can have only one parent at a time. Any exception, including
        /// First() finding no tag, is shown in a message box.
        /// </summary>
        private void objucResizerPopUp_FPopUpOpenClick(int iTag, RoutedEventArgs e)
        {
            int iTagg = iTag;
            try
            {
                IsPopupOpen = true;
                for (int iCount = 0; iCount < grdHost.Children.Count; iCount++)
                {
                    if (grdHost.Children[iCount] is ucReiszerChild)
                    {
                        // The null check matters because Convert.ToInt32 turns a null Tag into 0,
                        // which would match an item tagged 0.
                        if ((grdHost.Children[iCount] as ucReiszerChild).Tag != null && Convert.ToInt32((grdHost.Children[iCount] as ucReiszerChild).Tag) == iTagg)
                        {
                            FrameworkElement objElement = m_FResizer.ResizerItems.Where(p => p.Tag == iTagg).Select(p => p.Control).First();
                            (grdHost.Children[iCount] as ucReiszerChild).RemoveChildControl = objElement;
                            for (int jCount = 0; jCount < stkClose.Children.Count; jCount++)
                            {
                                if (stkClose.Children[jCount] is ucResizerPopUp)
                                {
                                    if (Convert.ToInt32((stkClose.Children[jCount] as ucResizerPopUp).Tag) == iTagg)
                                    {
                                        (stkClose.Children[jCount] as ucResizerPopUp).PopUpControl = objElement;
                                        break;
                                    }
                                }
                            }
                            break;
                        }
                    }
                }

            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// The expand branch here switches views at once and then animates the width, like the
        /// mouse handler below.
        /// </summary>
        private void btnOpenClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Every popup is closed before either direction starts.
                CloseAllPopUps();
                // Collapse: with MaxWidth 250 and MinWidth 30 this calls CreateStoryBoard(250,
                // 30). grdOpen stays visible during the animation, and sb_Completed swaps to
                // grdClose afterward.
                if (!m_bClose)
                {
                    grdOpen.Visibility = Visibility.Visible;
                    grdClose.Visibility = Visibility.Collapsed;
                    CreateStoryBoard(m_FResizer.MaxWidth, m_FResizer.MinWidth);
                    m_sb.Begin(this);
                    m_bClose = true;
                }
                else
                {
                    tbTittle.Visibility = Visibility.Visible;
                    grdOpen.Visibility = Visibility.Visible;
                    grdClose.Visibility = Visibility.Collapsed;
                    CreateStoryBoard(m_FResizer.MinWidth, m_FResizer.MaxWidth);
                    m_sb.Begin(this);
                    m_bClose = false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Sets IsOpen to false on each popup's m_objPopUp in stkClose and skips other children.
        /// </summary>
        public void CloseAllPopUps()
        {
            for (int iCount = 0; iCount < stkClose.Children.Count; iCount++)
            {
                if (stkClose.Children[iCount] is ucResizerPopUp)
                {
                    (stkClose.Children[iCount] as ucResizerPopUp).m_objPopUp.IsOpen = false;
                }
            }
        }
        /// <summary>
        /// Adds two 0.2 s DoubleAnimations to the shared m_sb, both aimed at this control's Width.
        /// The first gets To = dFrom and the second To = dTo, so dFrom serves as a target and not a
        /// start value. Neither sets From, so each starts from the current Width.
        /// </summary>
        private void CreateStoryBoard(double dFrom, double dTo)
        {
            try
            {
                // The storyboard is stored under one resource key. Removing it first keeps
                // ResourceDictionary.Add from throwing on a duplicate key on the second toggle.
                this.Resources.Remove("unique_id");
                Duration objDuration = new Duration(TimeSpan.FromSeconds(0.2));
                DoubleAnimation objDoubleAnimationExpansion = new DoubleAnimation();
                DoubleAnimation objDoubleAnimationHeader = new DoubleAnimation();
                objDoubleAnimationExpansion.Duration = objDuration;
                objDoubleAnimationHeader.Duration = objDuration;
                m_sb.Duration = objDuration;
                m_sb.Children.Add(objDoubleAnimationExpansion);
                m_sb.Children.Add(objDoubleAnimationHeader);
                Storyboard.SetTarget(objDoubleAnimationExpansion, this);
                Storyboard.SetTarget(objDoubleAnimationHeader, this);
                Storyboard.SetTargetProperty(objDoubleAnimationExpansion, new PropertyPath("(FrameworkElement.Width)"));
                Storyboard.SetTargetProperty(objDoubleAnimationHeader, new PropertyPath("(FrameworkElement.Width)"));
                objDoubleAnimationExpansion.To = dFrom;
                objDoubleAnimationHeader.To = dTo;

                this.Resources.Add("unique_id", m_sb);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Runs after the width animation. When collapsed, only grdClose stays visible and the
        /// title is hidden. Left- and right-docked panels show opposite glyph characters in each
        /// state.
        /// </summary>
        void sb_Completed(object sender, EventArgs e)
        {
            try
            {
                if (m_bClose)
                {
                    tbTittle.Visibility = Visibility.Collapsed;
                    grdOpen.Visibility = Visibility.Collapsed;
                    grdClose.Visibility = Visibility.Visible;
                    if (m_HA == HorizontalAlignment.Right)
                    {
                        btnOpenClose.Text = "7";
                    }
                    else
                    {
                        btnOpenClose.Text = "8";
                    }
                }
                else
                {
                    if (m_HA == HorizontalAlignment.Right)
                    {
                        btnOpenClose.Text = "8";
                    }
                    else
                    {
                        btnOpenClose.Text = "7";
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }

        /// <summary>
        /// Runs the same toggle as btnOpenClose_Click when the left mouse button is released over
        /// the button.
        /// </summary>
        private void btnOpenClose_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                CloseAllPopUps();
                if (!m_bClose)
                {
                    grdOpen.Visibility = Visibility.Visible;
                    grdClose.Visibility = Visibility.Collapsed;
                    CreateStoryBoard(m_FResizer.MaxWidth, m_FResizer.MinWidth);
                    m_sb.Begin(this);
                    m_bClose = true;
                }
                else
                {
                    tbTittle.Visibility = Visibility.Visible;
                    grdOpen.Visibility = Visibility.Visible;
                    grdClose.Visibility = Visibility.Collapsed;
                    CreateStoryBoard(m_FResizer.MinWidth, m_FResizer.MaxWidth);
                    m_sb.Begin(this);
                    m_bClose = false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }
    }
}
