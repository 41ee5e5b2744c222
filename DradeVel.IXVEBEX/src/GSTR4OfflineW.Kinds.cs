namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// The kinds GSTR4OfflineW.JsonExcelRowUpdates compares its rows' text with, by the names it gives them (nested,
    /// so DradeVel.DataStructs' ProductCategory enum keeps its meaning elsewhere): each enum's
    /// ToString() is the text the rows carry; the product categories are the rows' own texts
    /// ("Non-GST", as .4's other checks write them), the taxpayer types the numbers GSTR1OfflineW's
    /// FillB2CData tells apart (13 unregistered persons, 10 exports, 8 SEZ as TypeofTaxpayer
    /// has it, 14 the other type of that branch). Its Businesstype is DradeVel.DataStructs'
    /// SelectBusinessTypes (an alias line in .4).
    /// </summary>
    public partial class GSTR4OfflineW
    {
        public static class ProductCategory
        {
            public const string Normal = "Normal";
            public const string Exempted = "Exempted";
            public const string NonGST = "Non-GST";
            public const string Nil = "Nil";
        }

        public static class VoucherTypeTaxPayers
        {
            public const int SEZ = 8;
            public const int Exports = 10;
            public const int UnregisteredPersons = 13;
            public const int Composition = 14;
        }

        public enum BillType { Amendment }

        public enum SupplyType { InterState }

        public enum NoteType { NA }

        public enum Doc_type { Bill_of_supply }

        public enum Section { CDNR }

        public enum ReturnType { GSTR4 }
    }
}
