using System.Collections.Generic;

namespace DradeVel.UI
{
    /// <summary>
    /// The grouping key the GST return screens build from a row (PlaceofSupply, EcomType, Rate, EcomTIN, Document):
    /// two keys are equal when every member is, so GroupBy/Distinct gather the rows that agree on all of them.
    /// </summary>
    public sealed class cq<TPlaceofSupply, TEcomType, TRate, TEcomTIN, TDocument>
    {
        public TPlaceofSupply PlaceofSupply { get; }
        public TEcomType EcomType { get; }
        public TRate Rate { get; }
        public TEcomTIN EcomTIN { get; }
        public TDocument Document { get; }

        public cq(TPlaceofSupply placeofSupplyValue, TEcomType ecomTypeValue, TRate rateValue, TEcomTIN ecomTINValue, TDocument documentValue)
        {
            PlaceofSupply = placeofSupplyValue;
            EcomType = ecomTypeValue;
            Rate = rateValue;
            EcomTIN = ecomTINValue;
            Document = documentValue;
        }

        public override bool Equals(object obj)
        {
            var other = obj as cq<TPlaceofSupply, TEcomType, TRate, TEcomTIN, TDocument>;
            return other != null
                && EqualityComparer<TPlaceofSupply>.Default.Equals(PlaceofSupply, other.PlaceofSupply)
                && EqualityComparer<TEcomType>.Default.Equals(EcomType, other.EcomType)
                && EqualityComparer<TRate>.Default.Equals(Rate, other.Rate)
                && EqualityComparer<TEcomTIN>.Default.Equals(EcomTIN, other.EcomTIN)
                && EqualityComparer<TDocument>.Default.Equals(Document, other.Document);
        }

        public override int GetHashCode()
        {
            int hash = 17;
            hash = hash * 31 + EqualityComparer<TPlaceofSupply>.Default.GetHashCode(PlaceofSupply);
            hash = hash * 31 + EqualityComparer<TEcomType>.Default.GetHashCode(EcomType);
            hash = hash * 31 + EqualityComparer<TRate>.Default.GetHashCode(Rate);
            hash = hash * 31 + EqualityComparer<TEcomTIN>.Default.GetHashCode(EcomTIN);
            hash = hash * 31 + EqualityComparer<TDocument>.Default.GetHashCode(Document);
            return hash;
        }
    }
}
