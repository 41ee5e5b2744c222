/*
 * Serializable category levels; SubCategory holds zero, so it is the default value.
 */
using System;
namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    public enum CategoryType
    {
       
        Category=1,
        SubCategory=0,
        Products=2
    }
}
