using System;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Which users of an authorization's levels are told.
    /// </summary>
    public enum UserLevelTypes
    {
        None,
        All,
        andAbove,
        andBelow,
        Owner,
        andOwner,
        andOwnerandBelow
    }
}
