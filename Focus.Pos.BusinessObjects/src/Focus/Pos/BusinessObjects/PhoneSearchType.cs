/*
 * Chooses which phone number a search matches: all, mobile, residence or office, numbered 0 to 3.
 */
namespace Focus.Pos.BusinessObjects
{
    public enum PhoneSearchType
    {
        ByAll,
        ByMobile,
        ByResidence,
        ByOffice
    }
}
