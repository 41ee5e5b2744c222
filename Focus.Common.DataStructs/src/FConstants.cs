namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The constants GSTTriggersController.GSTReturnsCheck names: the business types of an account as
    /// DradeVel.BL's BL_General.GetAccountMasterDetails gives them (B2B, B2C, EXP), and the log file
    /// its errors go to, the web GST controllers' Focus8GSTWUI (no source gives its name).
    /// </summary>
    public static class FConstants
    {
        public const string CONST_B2B = "B2B";
        public const string CONST_B2C = "B2C";
        public const string CONST_EXP = "EXP";
        public const string CONST_LOGFILENAME = "Focus8GSTWUI";
    }
}
