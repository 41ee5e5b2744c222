using System.Collections.Generic;

namespace DradeVel.UI
{
    /// <summary>
    /// The grouping key the GST return screens build from a row (PlaceofSupply, Rate, SupplyType):
    /// two keys are equal when every member is, so GroupBy/Distinct gather the rows that agree on all of them.
    /// </summary>
    public sealed class PlaceRateSupplyKey<TPlaceofSupply, TRate, TSupplyType>
    {
        public TPlaceofSupply PlaceofSupply { get; }
        public TRate Rate { get; }
        public TSupplyType SupplyType { get; }

        public PlaceRateSupplyKey(TPlaceofSupply placeofSupplyValue, TRate rateValue, TSupplyType supplyTypeValue)
        {
            PlaceofSupply = placeofSupplyValue;
            Rate = rateValue;
            SupplyType = supplyTypeValue;
        }

        public override bool Equals(object obj)
        {
            var other = obj as PlaceRateSupplyKey<TPlaceofSupply, TRate, TSupplyType>;
            return other != null
                && EqualityComparer<TPlaceofSupply>.Default.Equals(PlaceofSupply, other.PlaceofSupply)
                && EqualityComparer<TRate>.Default.Equals(Rate, other.Rate)
                && EqualityComparer<TSupplyType>.Default.Equals(SupplyType, other.SupplyType);
        }

        public override int GetHashCode()
        {
            int hash = 17;
            hash = hash * 31 + EqualityComparer<TPlaceofSupply>.Default.GetHashCode(PlaceofSupply);
            hash = hash * 31 + EqualityComparer<TRate>.Default.GetHashCode(Rate);
            hash = hash * 31 + EqualityComparer<TSupplyType>.Default.GetHashCode(SupplyType);
            return hash;
        }
    }
}
