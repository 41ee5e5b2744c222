/*
 * Width of a check flag: none, byte, int or long, numbered 0 to 3.
 */
namespace FControls
{
	public enum CheckFlagType
	{
		NONE,
		BYTE,
		INT,
		LONG
	}
}
