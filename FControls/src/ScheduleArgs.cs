/*
 * Serializable event arguments carrying a mouse event, an element, four DateTime values and an
 * untyped object.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace FControls
{
    [Serializable]
    public class ScheduleArgs : EventArgs
    {
        public MouseButtonEventArgs mouse;
        public FrameworkElement Ctrl;
        public DateTime dt;
        public DateTime dt1;
        public DateTime dtStart;
        public DateTime dtEnd;
        public object objBreaks;

        /// <summary>
        /// Cancel starts as true and iType starts as -1 unless a handler changes them.
        /// </summary>
        bool eCancel = true;
        public bool Cancel {
            get { return eCancel; }
            set { eCancel = value; }
        }
        public short iType = -1;
    }
}
