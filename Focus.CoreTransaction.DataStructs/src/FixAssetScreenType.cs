/*
 * Gives each fixed-asset screen a set number; the values are out of order and no member takes 2.
 */
using System;

namespace Focus.CoreTransaction.DataStructs
{
    [Serializable]
    public enum FixAssetScreenType
    {
        AssetUsage=1,
        AddAssetValue=5,
        ReduceAssetValue=6,
        CapitalizationOfAsset=7,
        TransferOfAsset = 3,
        DisposalOfAsset = 4
    }
}
