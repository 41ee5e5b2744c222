/*
 * Serializable column alignment choices: left, centre and right, numbered 0 to 2.
 */
using System;

namespace FControls
{
	[Serializable]
	public enum CColAlign
	{
		DT_LEFT,
		DT_CENTER,
		DT_RIGHT,
	}
}
