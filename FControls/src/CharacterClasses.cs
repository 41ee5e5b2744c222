/*
 * Kinds of character class, numbered from Anything (0) to Specified (6).
 */
namespace FControls
{
	public enum CharacterClasses
	{
		Anything,
		Alphanumeric,
		Digit,
		Whitespace,
		Specific,
		Named,
		Specified
	}
}
