namespace Focus.Common.DataStructs
{
    /// <summary>
    /// A variable of a formula: its name (Var), the parameters a screen reads it with (Params, an
    /// inventory tag, a row key) and the value the one who resolves it gives back (Value, through
    /// FFormula.ValueNeeded).
    /// </summary>
    public class VariablePar
    {
        public string Var { get; set; }

        public decimal[] Params { get; set; }

        public object Value { get; set; }
    }
}
