/*
 * Signature for handlers of a cancel button click, given plain EventArgs.
 */
using System;
using System.Windows;

namespace FControls
{
	public delegate void CancelButtonClickEventHandler(object sender, EventArgs e);
}
