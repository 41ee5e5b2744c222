/*
 * Signature for progress handlers that take the sender and plain EventArgs.
 */
using System;

namespace FControls
{
	public delegate void FProgress(object sender, EventArgs e);
}
