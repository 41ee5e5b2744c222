/*
 * The same four rounding modes and numbers as RoundOffType, without Descriptions.
 */
using System;

namespace Focus.Pos.BusinessObjects
{
	[Serializable]
	public enum RoundOffs
	{
		NoRoundOff=0,
		Nearest=1,
		Up=2,
		Down=3
	}
}
