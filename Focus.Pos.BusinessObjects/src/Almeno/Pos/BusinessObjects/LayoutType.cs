/*
 * Serializable screen layouts with Description captions, numbered from one, so a zero value
 * matches none of them.
 */
using System;
using System.ComponentModel;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    public enum LayoutType
    {
        [Description("Desktop")]
        Desktop = 1,
        [Description("10 Inch")]
        Inch10Tab = 2,
        [Description("7 Inch")]
        Inch7Tab = 3,
        [Description("Smartphone")]
        SmartPhone = 4
    }
}
