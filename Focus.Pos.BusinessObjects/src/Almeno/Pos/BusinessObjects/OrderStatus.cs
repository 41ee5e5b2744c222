/*
 * Order states 0 to 4; only Bill and Settlement carry Description captions.
 */
using System;
using System.ComponentModel;

namespace Focus.Pos.BusinessObjects
{
    public enum OrderStatus
    {
        None=0,
        [Description("Billed")]
        Bill=1,
        [Description("Settled")]
        Settlement=2,
        Void=3,
        Merge=4
    }
}
