/*
 * Plain data record describing one item to place on a grid: its cell, spans, margin, display and
 * tooltip text and a free-form payload. The constructors differ only in which of these they fill;
 * anything not passed keeps its field default.
 */
using System;
using System.Windows;
using Microsoft.Win32;
using System.Windows.Controls;

namespace FControls
{
    [Serializable]
    public class CWPFDrawStruct
    {
        public int iRowSpan;
        public int iColSpan;
        /// <summary>
        /// -1 marks row and column as unset; only the parameterless constructor leaves them so.
        /// </summary>
        public int iRow = -1;
        public int iCol = -1;
        public string [] information;
        public Thickness margin = new Thickness(0,0,0,0);
        public string[] strTimes;
        /// <summary>
        /// iType starts at -1 and no constructor sets it.
        /// </summary>
        public short iType = -1;
        public object Tag;
        public string strTooltip;//For Displaying Tooltip
        public string strDisplay;//For Displaying in Timeline.
        public bool bMovable, bResizable;

        public CWPFDrawStruct()
        {
        }

        public CWPFDrawStruct(int irow, int icol)
        {
            iRow = irow;
            iCol = icol;
        }

        public CWPFDrawStruct(int irow, int icol, Thickness mar)
        {
            iRow = irow;
            iCol = icol;
            margin = mar;
        }

        public CWPFDrawStruct(int irow, int icol, int ispan, bool bCol)
        {
            iRow = irow;
            iCol = icol;

            // Only one span is set, iColSpan when bCol is true and iRowSpan otherwise; the other
            // stays 0.
            if (bCol)
                iColSpan = ispan;
            else
                iRowSpan = ispan;
        }

        public CWPFDrawStruct(int irow, int icol, int ispan, bool bCol,Thickness mar)
        {
            iRow = irow;
            iCol = icol;

            if (bCol)
                iColSpan = ispan;
            else
                iRowSpan = ispan;
            margin = mar;
        }

        public CWPFDrawStruct(int irow, int icol, int icspan, int irspan)
        {
            iRow = irow;
            iCol = icol;
            iColSpan = icspan;
            iRowSpan = irspan;
        }

        public CWPFDrawStruct(int irow, int icol, int icspan, int irspan, Thickness mar)
        {
            iRow = irow;
            iCol = icol;
            iColSpan = icspan;
            iRowSpan = irspan;
            margin = mar;
        }
    }
}
