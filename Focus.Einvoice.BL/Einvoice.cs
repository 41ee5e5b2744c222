// Stand-in for the e-invoicing module's database set-up: no part holds its tables or procedures, so enabling it refuses.
using System;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Focus.Einvoice.BL
{
    /// <summary>
    /// Prepares a company's database for e-invoicing (Preference.EnableEInvoice calls it before
    /// it sets the module bit and adds the VAT QR code fields). The module's database objects
    /// are not in the source, so it refuses: the preference then reports that e-invoicing could
    /// not be enabled and writes nothing.
    /// </summary>
    public class Einvoice
    {
        public void EnableEinvoice(int iCompId, Database objDB)
        {
            throw new NotSupportedException("The e-invoicing module's database objects are not part of this installation.");
        }
    }
}
