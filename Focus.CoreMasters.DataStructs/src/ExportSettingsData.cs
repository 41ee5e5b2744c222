namespace Focus.CoreMasters.DataStructs
{
    /// <summary>
    /// The settings data of an export. The template import (TemplateCompany.ImportSettings)
    /// creates one and reads none of its members.
    /// </summary>
    public class ExportSettingsData
    {
    }
}
