// Stand-in for the TDS module's database set-up: no part holds its tables or procedures, so enabling it refuses.
using System;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Focus.Tds.BL
{
    /// <summary>
    /// Creates a company's TDS database objects (Preference.SaveTDSWizard calls it before it
    /// writes the module flags). The module's database objects are not in the source, so it
    /// refuses; the wizard returns the refusal's message with ID -1 and writes no module flag.
    /// </summary>
    public class TdsDBCreation
    {
        public void EnableTDS(int iCompId, Database objDB)
        {
            throw new NotSupportedException("The TDS module's database objects are not part of this installation.");
        }
    }
}
