/*
 * Signature for handlers told of a node deletion, given plain EventArgs.
 */
using System;

namespace FControls
{
	public delegate void DeleteNodeEventHandler(object node, EventArgs e);
}
