/*
 * Holds the shared state of a mouse drag: capture and resize flags, the element being moved, its
 * bounds, a pointer offset and a screen point.
 */
using FControls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Input;
using System.Windows.Threading;

namespace FControls
{
    #region Mouse Capture
    public class MouseCapture
    {
        public Boolean bCapture, bResizeLocation, bResizeSize;
        public FrameworkElement Ctrl;
        public Rect rectBounds = Rect.Empty;
        public Point ptOffset = new Point(0, 0);
        public Point ptScr = new Point(0, 0);
        public int iLinkHeight;

        public MouseCapture() { }
        /// <summary>
        /// Clear resets the flags, the element, the bounds and the offset, but leaves ptScr and
        /// iLinkHeight unchanged.
        /// </summary>
        public void Clear()
        {
            bCapture = bResizeLocation = bResizeSize = false;
            Ctrl = null;
            rectBounds = Rect.Empty;
            ptOffset.X = ptOffset.Y = 0;
        }
    }
    #endregion
}
