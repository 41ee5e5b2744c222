using System;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Outcome of a settings save. SavePreference reports a saved company preference as
    /// Successfull, which 006's settings import checks as PreferenceSaved; Success is the same
    /// outcome as 011's letter of credit returns it. Ids nothing gives are numbered in order.
    /// </summary>
    public enum ReturnStatus
    {
        Successfull = 0,
        Success = Successfull,
        PreferenceSaved = Successfull,
        Unsuccessfull = 1,
        Failure = 2,
        NotComplete = 3
    }
}
