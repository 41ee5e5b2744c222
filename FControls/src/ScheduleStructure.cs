/*
 * Serializable record of one rectangle: a type code, position, size, info strings and move and
 * resize flags. Each constructor overload fills a larger subset of these fields. A copy
 * constructor duplicates another instance. Bounds turns the position and size into one Rect and
 * splits a Rect back into them.
 */
using System;
using System.Windows;

namespace FControls
{
    [Serializable]
    public class ScheduleStructure
    {
        /// <summary>
        /// Stays -1 when a constructor without a type argument is used.
        /// </summary>
        public short iRectType = -1;
        public Point ptRect = new Point(0.0, 0.0);
        public Size szRect = new Size(0.0, 0.0);
        public string[] strImfomation;
        public bool bMouseMove;
        public bool bResizable;

        public ScheduleStructure() 
        {
        }
        public ScheduleStructure(Point pt, Size sz)
        {
            ptRect = pt; szRect = sz;
        }
        public ScheduleStructure(short irect, Point pt, Size sz)
        {
            iRectType = irect; ptRect = pt; szRect = sz;
        }
        public ScheduleStructure(short irect, Point pt, Size sz, string[] info)
        {
            iRectType = irect; ptRect = pt; strImfomation = info; szRect = sz;
        }
        public ScheduleStructure(short irect, Point pt, Size sz, string[] info, bool bmove)
        {
            iRectType = irect; ptRect = pt; strImfomation = info;
            szRect = sz; bMouseMove = bmove;
        }
        public ScheduleStructure(short irect, Point pt, Size sz, string[] info, bool bmove, bool bresize)
        {
            iRectType = irect; ptRect = pt; strImfomation = info;
            szRect = sz; bMouseMove = bmove; bResizable = bresize;
        }
        /// <summary>
        /// Point and Size are structs, so they are copied, but strImfomation is an array reference,
        /// so both instances share the same string array.
        /// </summary>
        public ScheduleStructure(ScheduleStructure temp)
        {
            iRectType = temp.iRectType; ptRect = temp.ptRect;
            strImfomation = temp.strImfomation;
            szRect = temp.szRect; bMouseMove = temp.bMouseMove;
            bResizable = temp.bResizable;
        }
        public Rect Bounds
        {
            get
            {
                return new Rect(ptRect, szRect);
            }
            // The setter splits the Rect into its top-left corner and its size, so a later Bounds
            // read rebuilds the same rectangle.
            set
            {
                ptRect = value.TopLeft;
                szRect = value.Size;
            }
        }
    }
}
