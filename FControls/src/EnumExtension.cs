/*
 * Turns an enum value into its DescriptionAttribute text by reflecting on the field named after
 * the value, and falls back to that member name when no description is set.
 */
using System;
using System.ComponentModel;

namespace FControls
{
    public static class EnumExtension
    {
        public static string ToDescription(this Enum val)
        {
            System.Reflection.FieldInfo field = val.GetType().GetField(val.ToString());
            DescriptionAttribute[] attributes = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attributes.Length == 0)
                return val.ToString();
            return attributes[0].Description;
        }
    }
}
