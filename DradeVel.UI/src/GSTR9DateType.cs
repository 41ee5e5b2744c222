namespace DradeVel.UI
{
    /// <summary>
    /// The period options of the statutory returns screen: the date-option combo's items (date
    /// range, monthly, quarterly, yearly) and the four quarters after them, which the screen
    /// reaches by the quarter's position plus 4.
    /// </summary>
    public enum GSTR9DateType
    {
        DateRange,
        Monthly,
        Quaterly,
        Yearly,
        Qua1,
        Qua2,
        Qua3,
        Qua4
    }
}
