namespace DradeVel.UI
{
    /// <summary>
    /// Where an e-invoice mapping's value is read (iHBSFM): 5 a master (081's enmHBSFM.Column), its master type in sColumn.
    /// </summary>
    public enum HBSFM_Types
    {
        IDMaster = 5
    }
}
