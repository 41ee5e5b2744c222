namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// A voucher field's input settings; the GST field creation reads only its formula behaviours.
    /// </summary>
    public class FInputItemTag
    {
        /// <summary>
        /// How a field's formula acts (FormulaBehaviour): None is 0, as the pieces that write the
        /// number give the fields without a formula.
        /// </summary>
        public enum FormulaBehaviourTypes
        {
            None = 0
        }
    }
}
