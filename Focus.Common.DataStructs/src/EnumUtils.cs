using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Enum members as lists for combo boxes and logs: the value as id, the Description attribute
    /// (or the member's name) as name.
    /// </summary>
    public static class EnumUtils
    {
        /// <summary>
        /// Every member of the enum type of eValue, in the order of their values. With
        /// bDescription the names are the members' descriptions, else their names.
        /// </summary>
        public static IdNamePair[] GetEnumMembers(this Enum eValue, bool bDescription)
        {
            Type typEnum = eValue.GetType();
            List<IdNamePair> lstMembers = new List<IdNamePair>();
            foreach (Enum eMember in Enum.GetValues(typEnum))
            {
                lstMembers.Add(new IdNamePair(Convert.ToInt32(eMember), bDescription ? DescriptionOf(eMember) : eMember.ToString()));
            }
            return lstMembers.ToArray();
        }

        /// <summary>
        /// The member's caption (028's grdAdjustExchange lists the account types by it).
        /// </summary>
        public static string Description(this Enum eValue)
        {
            return DescriptionOf(eValue);
        }

        /// <summary>
        /// The member's Description attribute, its name when it has none.
        /// </summary>
        public static string DescriptionOf(Enum eValue)
        {
            FieldInfo objField = eValue.GetType().GetField(eValue.ToString());
            if (objField != null)
            {
                DescriptionAttribute objDesc = (DescriptionAttribute)Attribute.GetCustomAttribute(objField, typeof(DescriptionAttribute));
                if (objDesc != null)
                    return objDesc.Description;
            }
            return eValue.ToString();
        }
    }
}
