using System.Collections;
using System.Windows.Controls;

namespace FControls
{
    public class PowerIndexComparer : IComparer
    {
        /// <summary>
        /// Orders FButtons by grid row, with null before everything. Equal rows return 0, and the
        /// sort does not keep order within a row stable.
        /// </summary>
        public int Compare(object first, object second)
        {
            if (first == null && second == null)
            {
                // equal
                return 0;
            }
            if (first == null)
            {
                // null is less than
                return -1;
            }
            if (second == null)
            {
                // anything else is more than null
                return 1;
            }
           int iRowFirst = Grid.GetRow((FButton)first);
           int iRowSecond = Grid.GetRow((FButton)second);

            return iRowFirst.CompareTo(iRowSecond);
        }
    }
}
