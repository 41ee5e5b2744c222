namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The field groups of a label layout (a HeaderGroup's MasterId): the item group (2, as the
    /// product labels, the skid definition and the carton RFID labels set it).
    /// </summary>
    public enum TemplateFieldGroups
    {
        ITEA = 2
    }
}
