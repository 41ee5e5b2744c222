/*
 * Two apply styles: Ribbon has the value 0 and Normal has the value 1.
 */
namespace FControls
{
	public enum ApplyStyle
	{
		Ribbon,
		Normal
	}
}
