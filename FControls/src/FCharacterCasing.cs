namespace FControls
{
    /// <summary>
    /// The casing stored for a grid column (GridColumnDetails.CharacterCasing).
    /// </summary>
    public static class FCharacterCasing
    {
        public const byte Normal = 0;
        public const byte Upper = 1;
        public const byte Lower = 2;
        public const byte Proper = 3;
        public const byte Sentence = 4;
    }
}
