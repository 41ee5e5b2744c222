namespace Focus.Common.DataStructs
{
    public enum CalendarType
    {
        Gregorian,
        BS
    }
}
