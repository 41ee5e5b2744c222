/*
 * Lets the user rearrange a grid's child elements by dragging them with the left mouse button. A
 * press on a child records it in dragSource, saves the grab offsets, raises its z-index and
 * captures the mouse. Each move then shifts the child by a TranslateTransform that follows the
 * pointer. On release, the cell under the control's top-left corner is found and snapped to an odd
 * row and column. The child is swapped with any element already there, and both new positions are
 * written to the MyGroupStruct held in Tag.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace FControls
{
  public class CRibbonCustomizationGrid : Grid
    {
        #region member variables

      /// <summary>
      /// Non-null only between a press and the matching release, and every handler checks it to
      /// tell whether a drag is in progress.
      /// </summary>
      private FrameworkElement dragSource = null;
      int icol = 0;
      int irow = 0;
      int ZIndex;
      private Point dragPoint = new Point(0,0);
      private Point ctrlPoint = new Point(0, 0);
      private Size ctrlSize = new Size(0, 0);

        #endregion
        #region methods

      public CRibbonCustomizationGrid()
      {        
      }

      protected override void OnPreviewMouseMove(MouseEventArgs e)
      {
         if (dragSource != null)
         {
            Point ptCurrent = e.GetPosition(this);
            // The offset is measured from the press point, so the control moves by exactly the
            // distance the pointer has moved.
            TranslateTransform trans = new TranslateTransform(ptCurrent.X - dragPoint.X, ptCurrent.Y - dragPoint.Y);
         
            dragSource.RenderTransform = trans;
         }
          base.OnPreviewMouseMove(e);
      }

      protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
      {
       
         if (dragSource != null)
         {
            Point measurePoint = e.GetPosition(this);
            // Subtracting the grab offset inside the control gives the control's top-left corner,
            // and the extra pixel places the probe inside the cell rather than on its edge.
            measurePoint.Offset(-ctrlPoint.X, -ctrlPoint.Y);
            measurePoint.Offset(1, 1);
            Rect measureRect = new Rect(measurePoint, new Size(1, 1));
            Rect rect = new Rect(0,0,0,0);		
            bool isDrop = false;
            Thickness thick = new Thickness();
            int column = 0;
            int row =0;
         
            // rect.X adds up column widths while rect.Y restarts for each column, so rect always
            // covers the cell at (irow, icol).
            for (icol = 0; !isDrop && icol < ColumnDefinitions.Count; icol++)
            {
               rect.Y = 0;		
               for (irow = 0; irow < RowDefinitions.Count; irow++)  
               {
                  rect.Size = new Size(ColumnDefinitions[icol].ActualWidth, RowDefinitions[irow].ActualHeight);    
                  if (!isDrop && measureRect.IntersectsWith(rect))
                  {
                     thick.Left = measureRect.X - rect.X;
                     thick.Top = measureRect.Y - rect.Y;               
                    
                     isDrop = true;
                     column = icol;
                     row = irow;
                     break; 
                  }              
                  rect.Y += rect.Height;
               }
               if (isDrop)
               {
                     break; 
               }
               rect.X += ColumnDefinitions[icol].ActualWidth;
            } 
            // Drops snap to odd indices: column 0 becomes 1, column 1 stays 1, and column 2
            // becomes 3.
            column = column + (((column % 2) != 0) ? 0 : 1);
            row = row + (((row % 2) != 0) ? 0 : 1);
            int iPrevRow = Grid.GetRow(dragSource);
            int iPrevCol = Grid.GetColumn(dragSource);
            // Tag must hold a MyGroupStruct, or this cast throws.
            MyGroupStruct objT = (MyGroupStruct)this.Tag;
            foreach (FrameworkElement fE in this.Children)
            {
               // The element found here takes the dragged control's old cell, so the two controls
               // trade places.
               if (Grid.GetRow(fE) == row && Grid.GetColumn(fE) == column)
               {                                                
                  Grid.SetColumn(fE, iPrevCol);
                  Grid.SetRow(fE, iPrevRow);
                  objT.UpdateInfo(fE, iPrevRow, iPrevCol);
                  break;
               }
            }
            Grid.SetColumn(dragSource, column);
            Grid.SetRow(dragSource, row);
            objT.UpdateInfo(dragSource,row, column);
            // Restores the z-index saved on press, which was raised to 100 so the control drew
            // above its neighbours while dragged.
            Panel.SetZIndex(dragSource, ZIndex);
            dragSource.RenderTransform = null;
            this.Cursor = Cursors.Arrow;
            this.ReleaseMouseCapture();
            dragSource = null;
         }
         base.OnPreviewMouseLeftButtonDown(e);
     }
        
      protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
      {
         if (dragSource == null && e.Source != this)
         {
            dragPoint = e.GetPosition(this);
            dragSource = e.Source as FrameworkElement;
            // An FButton in Button mode is not dragged, so its click goes through as usual.
            if (dragSource != null && e.Source is FButton)
            {
               FButton cms = (FButton)e.Source;
               if (cms.Mode == SplitButtonMode.Button)
               {
                  dragSource = null;
                  return;
               }
            }
            if (dragSource == null)
            {
               base.OnPreviewMouseLeftButtonDown(e);
               return;
            }
            ctrlPoint = e.GetPosition(dragSource);
            ctrlSize.Height = dragSource.ActualHeight;
            ctrlSize.Width = dragSource.ActualWidth;
            this.Cursor = Cursors.SizeAll;
            ZIndex = Panel.GetZIndex(dragSource);
            Panel.SetZIndex(dragSource, 100);
            // Capture makes moves and the release reach this grid even when the pointer leaves it.
            this.CaptureMouse();
         }
         base.OnPreviewMouseLeftButtonDown(e);
      
      }
        #endregion

    }
}
