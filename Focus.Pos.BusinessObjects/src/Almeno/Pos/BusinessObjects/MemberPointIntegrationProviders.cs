/*
 * Member-point integration providers; None holds zero, the default value.
 */
namespace Focus.Pos.BusinessObjects
{
    public enum MemberPointIntegrationProviders
    {
        None = 0,
        eWard = 1,
        Froogal = 2,
        Zithara = 3
    }
}
