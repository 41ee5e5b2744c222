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
        andOwnerandBelow,
        // Whom a master authorization tells when a level approves or rejects (018's Authorization):
        // no one (as None), the level below the current one, all levels below it, the first
        // level, the creator, or those together; numbered on, no source gives them.
        NoNotification = None,
        BelowCurrentLevel = andOwnerandBelow + 1,
        AllAboveCurrentLevel,
        FirstLevel,
        Transacter,
        BelowCurrentLevel_And_Transacter,
        FirstLevel_And_Transacter,
        // Whom a QC authorization tells (023's QCSettings): no one, the previous level, all
        // previous levels and the creator, the current level, the creator, the first level and
        // the creator; numbered on, no source gives them.
        NotAssigned,
        PreviousLevel,
        AllPreviousLevelsExceptUser,
        CurrentLevel,
        User,
        AllLevels
    }
}
