/*
 * Rounding modes 0 to 3 with Description text; the names and numbers match RoundOffs, so a cast
 * between the two keeps the mode.
 */
using System;
using System.ComponentModel;


namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    public enum RoundOffType
    {
        [Description("No RoundOff")]
        NoRoundOff = 0,
        [Description("Nearest")]
        Nearest = 1,
        [Description("Up")]
        Up = 2,
        [Description("Down")]
        Down = 3
    }
}
