namespace Focus.Common.DataStructs
{
<<<<<<< HEAD
    /// <summary>
    /// The calendar in which dates are shown and entered.
    /// </summary>
=======
>>>>>>> main
    public enum CalendarType
    {
        Gregorian
    }
}
