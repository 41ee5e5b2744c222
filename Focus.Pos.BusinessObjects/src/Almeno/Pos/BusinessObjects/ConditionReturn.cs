/*
 * Lists outcome codes numbered by declaration order, from Success at 0 to
 * DoNotAllowUserOnDifferentMachinePreferenceReadFailed at 5, so inserting a member renumbers every
 * member after it.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [DataContract]
    [Serializable]
    public enum ConditionReturn
    {
        /// <summary>
        /// Success is 0 and therefore the default.
        /// </summary>
        Success,
        Error,
        EODApplieTo,
        EODApplieToPreferenceReadFailed,
        DoNotAllowUserOnDifferentMachine,
        DoNotAllowUserOnDifferentMachinePreferenceReadFailed
    }
}
