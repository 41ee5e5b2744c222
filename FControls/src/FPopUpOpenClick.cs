/*
 * Signature for popup open-click handlers that receive an int tag and RoutedEventArgs.
 */
using System.Windows;

namespace FControls
{
	public delegate void FPopUpOpenClick(int iTag, RoutedEventArgs e);
}
