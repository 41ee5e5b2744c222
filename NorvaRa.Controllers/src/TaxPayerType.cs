namespace NorvaRa.Controllers
{
    /// <summary>
    /// An account's type of taxpayer (TypeofTaxpayers) as the e-invoice checks read it: the SEZ unit
    /// 8, SEZ developer 14 and exporter 10 are taken as exports, as the desktop's same check (015's
    /// ClsDradeVel.EInvoiceGeneration) lists them; no source gives Exempted, numbered on after the taxpayer types the
    /// masters list (0-17).
    /// </summary>
    public enum TaxPayerType
    {
        SEZSupplier = 8,
        Deemed = 10,
        SEZDeveloper = 14,
        Exempted = 18
    }
}
