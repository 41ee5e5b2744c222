/*
 * A horizontal row that, on every mouse move, scales the child under the mouse up by Magnification
 * and all the others back to normal size. When the mouse leaves, every child is reset to normal
 * size.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace FControls
{
    /// <summary>
    /// A row of buttons where the one under the mouse is drawn larger.
    /// </summary>
    public class FishEyePanel : StackPanel
    {
        private const double Magnification = 1.3;

        public FishEyePanel()
        {
            Orientation = Orientation.Horizontal;
            MouseMove += FishEyePanel_MouseMove;
            MouseLeave += (s, e) => Magnify(null);
        }

        private void FishEyePanel_MouseMove(object sender, MouseEventArgs e)
        {
            UIElement objOver = null;
            foreach (UIElement objChild in Children)
            {
                // If several children report the mouse over them, the last one in Children wins.
                if (objChild.IsMouseOver)
                    objOver = objChild;
            }
            Magnify(objOver);
        }

        private void Magnify(UIElement objOver)
        {
            foreach (UIElement objChild in Children)
            {
                double dScale = objChild == objOver ? Magnification : 1.0;
                // Scaling is a render transform around the centre, so the child grows evenly on
                // all sides without changing layout, and it may overlap its neighbours.
                objChild.RenderTransformOrigin = new Point(0.5, 0.5);
                objChild.RenderTransform = new ScaleTransform(dScale, dScale);
            }
        }
    }
}
