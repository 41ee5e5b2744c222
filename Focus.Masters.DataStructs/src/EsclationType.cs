using System;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// Whom an authorization escalation goes to (users or groups, an authorization level, an
    /// organization level), or that the document waits indefinitely or is rejected.
    /// Nothing gives the values: numbered in order.
    /// </summary>
    public enum EsclationType
    {
        UserGroupSelection,
        AuthorizationLevelSelection,
        OrganizationLevelSelection,
        Indefinitely,
        Reject,
        /// <summary>The document is held; numbered on.</summary>
        Hold
    }
}
