/*
 * Two serializable enums for how a charge affects the net amount, with Description captions; the
 * POS one starts at PleaseSelect.
 */
using System;
using System.ComponentModel;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    public enum EffectOnNetPOS
    {
        [Description("Please Select")]
        PleaseSelect,
        [Description("Add")]
        Add,
        [Description("Deduct")]
        Deduct,
        [Description("Assume Inclusive")]
        AssumeInclusive
    }

    /// <summary>
    /// The ERP variant has no placeholder, so Add is its zero default; its values do not line up
    /// with EffectOnNetPOS, where Add is one.
    /// </summary>
    [Serializable]
    public enum EffectOnNetERP 
    {
        [Description("Add")]
        Add,
        [Description("Deduct")]
        Deduct,
        [Description("Not Applicable")]
        NotApplicable
    }
}
