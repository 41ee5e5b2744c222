/*
 * Three rate settings, each with None at 0: how a rate applies, whether a discount is a percentage
 * or a value, and pick or fixed rate.
 */
namespace Focus.Pos.BusinessObjects
{
    public enum PosRateApplyType
    { 
        None,
        ToSet,
        Individually,
        Equal,
        Proportionate
    }

    public enum PosRateDisountType
    { 
        None,
        Percentage,
        Value
    }

    public enum PosRateType
    { 
        None,
        PickRate,
        FixedRate
    }
}
