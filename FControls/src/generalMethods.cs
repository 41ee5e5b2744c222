using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Media;

namespace FControls
{
    /// <summary>
    /// Helpers the controls share: colours stored as ARGB integers, the field list of a record
    /// bound to a grid, and visual-tree look-ups.
    /// </summary>
    public static class generalMethods
    {
        /// <summary>
        /// A colour kept as an ARGB integer (as in FontClass.Foreground, -16777216 is black).
        /// </summary>
        public static Color ConvertToColor(int iColor)
        {
            return Color.FromArgb((byte)(iColor >> 24), (byte)(iColor >> 16), (byte)(iColor >> 8), (byte)iColor);
        }

        public static int ConvertToInt(Color color)
        {
            return (color.A << 24) | (color.R << 16) | (color.G << 8) | color.B;
        }

        /// <summary>
        /// A colour given by name ("Black") or as "#AARRGGBB"; an unknown name gives 0.
        /// </summary>
        public static int ConvertToInt(string strColor)
        {
            object objColor = ColorConverter.ConvertFromString(strColor);
            return objColor == null ? 0 : ConvertToInt((Color)objColor);
        }

        /// <summary>
        /// A custom colour written as "R,G,B" or "A,R,G,B", as the custom colour window gives it
        /// ("0x007,128,255").
        /// </summary>
        public static int ConvertToIntCustom(string strColor)
        {
            string[] arrParts = (strColor.StartsWith("0x") ? strColor.Substring(2) : strColor).Split(',');
            byte[] arrArgb = new byte[4] { 255, 0, 0, 0 };
            int iStart = 4 - arrParts.Length;
            for (int i = 0; i < arrParts.Length; i++)
                arrArgb[iStart + i] = Convert.ToByte(arrParts[i].Trim());
            return ConvertToInt(Color.FromArgb(arrArgb[0], arrArgb[1], arrArgb[2], arrArgb[3]));
        }

        /// <summary>
        /// The public fields and then the public properties of a record, each with its name, type
        /// and the record's value, in the order the class declares them.
        /// </summary>
        public static ClassFieldInfo[] GetEnumarateClass(object objRecord)
        {
            List<ClassFieldInfo> lstFields = new List<ClassFieldInfo>();
            Type type = objRecord.GetType();
            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
                lstFields.Add(new ClassFieldInfo(field.Name, field.FieldType, field.GetValue(objRecord)));
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.CanRead && property.GetIndexParameters().Length == 0)
                    lstFields.Add(new ClassFieldInfo(property.Name, property.PropertyType, property.GetValue(objRecord, null)));
            }
            return lstFields.ToArray();
        }

        /// <summary>
        /// The rectangle between two corner points, whichever way round they are given.
        /// </summary>
        public static Rect GetNormalizedRect(double dX1, double dY1, double dX2, double dY2)
        {
            return new Rect(new Point(dX1, dY1), new Point(dX2, dY2));
        }

        /// <summary>
        /// The first element of type T below objParent in the visual tree (depth first), or null.
        /// </summary>
        public static T FindVisualDescendantByType<T>(DependencyObject objParent) where T : DependencyObject
        {
            if (objParent == null)
                return null;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(objParent); i++)
            {
                DependencyObject objChild = VisualTreeHelper.GetChild(objParent, i);
                T objFound = objChild as T ?? FindVisualDescendantByType<T>(objChild);
                if (objFound != null)
                    return objFound;
            }
            return null;
        }
    }
}
