/*
 * Signature for popup closing handlers that receive an int tag and EventArgs.
 */
using System;
namespace FControls
{
	public delegate void FPopUpClosing(int iTag, EventArgs e);
}
