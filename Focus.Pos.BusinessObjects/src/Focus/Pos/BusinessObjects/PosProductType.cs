/*
 * Line kinds: Normal is 0, ItemExchange 1 with Description text, Spoilage 2 and Complimentary 3.
 */
using System;
using System.ComponentModel;

namespace Focus.Pos.BusinessObjects
{
	[Serializable]
	public enum PosProductType
	{
        Normal,
        [Description("Item exchange")]
        ItemExchange,
        Spoilage,
        Complimentary
	}
}
