/*
 * Signature for handlers that receive a document's changed text as a string.
 */
namespace FControls
{
	public delegate void DocumentChanged(string DocText);
}
