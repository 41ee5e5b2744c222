namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// Enums the field readers name under FocusEnums.Misc.
    /// </summary>
    public static class FocusEnums
    {
        public static class Misc
        {
            /// <summary>
            /// The same behaviour ids as Focus.Masters.DataStructs.FieldBehaviour.
            /// </summary>
            public enum FieldBehaviour
            {
                INCREMENT = DataStructs.FieldBehaviour.Increment
            }
        }
    }
}
