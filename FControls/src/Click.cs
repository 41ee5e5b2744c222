/*
 * Signature for click handlers that take the sender and plain EventArgs.
 */
using System;

namespace FControls
{
	public delegate void Click(object Sender, EventArgs e);
}
