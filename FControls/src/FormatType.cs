/*
 * Font styles numbered from Normal (1) to BoldItalic (4), so the default value 0 matches no
 * member.
 */
namespace FControls
{
	public enum FormatType
	{
		Normal = 1,
		Italic = 2,
		Bold = 3,
		BoldItalic = 4
	}
}
