/*
 * Bit flags for drawing image list items, so values can be combined with OR; ILD_NORMAL is zero
 * and sets no bit.
 */
using System;

namespace FControls
{
	/// <summary>
	/// const variables of IImageList
	/// </summary>
	[Flags]
	public enum ImageListDrawItemConstants
	{
		ILD_NORMAL = 0x00000000,
		ILD_TRANSPARENT = 0x00000001,
		ILD_BLEND25 = 0x00000002,
		ILD_SELECTED = 0x00000004,
		ILD_MASK = 0x00000010,
		ILD_IMAGE = 0x00000020,
		ILD_ROP = 0x00000040,
		ILD_PRESERVEALPHA = 0x00001000,
		ILD_SCALE = 0x00002000,
		ILD_DPISCALE = 0x00004000
	}
}
