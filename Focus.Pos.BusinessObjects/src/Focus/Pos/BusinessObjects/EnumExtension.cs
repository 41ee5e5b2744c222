/*
 * Extension method that returns an enum value's DescriptionAttribute text, or its member name when
 * none is present.
 */
using System;
using System.ComponentModel;
namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    public static class EnumExtension
    {
        public static string ToDescription(this Enum val)
        {
            string strEnum = val.ToString();
            // Looks up the field named by the value and collects only attributes declared directly
            // on it.
            DescriptionAttribute[] attributes = (DescriptionAttribute[])val.GetType().GetField(strEnum).GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attributes.Length == 0)
            {
                return strEnum;
            }
            else
                return attributes[0].Description;
        }
    }
}
