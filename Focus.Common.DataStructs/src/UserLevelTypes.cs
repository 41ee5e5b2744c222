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
        AllLevels,
        // Whom a price book authorization level names (006's PriceBookAuthorization): the users named
        // one by one (as None: a user selection's flag 0 is a user, as 018's Authorization stores it),
        // the previous level (as 023's PreviousLevel above), all previous levels, the first level;
        // numbered on.
        Explicit = None,
        PreviousLevels = AllLevels + 1,
        SameLevel,
        // 008's budget authorization: whom a level's alert goes to (no one as None, the level before, the
        // user's own level, a given level, the creator, the users to post to); numbered on.
        NONE = None,
        PREVIOUSLEVEL = SameLevel + 1,
        SELFLEVEL,
        SPECIFICLEVEL,
        USERWHOCREATEDQUOTE,
        PostToUsers
    }
}
