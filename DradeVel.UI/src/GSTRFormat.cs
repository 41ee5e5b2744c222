namespace DradeVel.UI
{
    /// <summary>
    /// The statutory return's form, in the order of the screen's type-of-return combo (Normal,
    /// Sahaj, Sugam).
    /// </summary>
    public enum GSTRFormat
    {
        NormalForm,
        SahajForm,
        SugamForm
    }
}
