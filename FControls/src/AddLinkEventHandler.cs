/*
 * Signature for handlers told that a link was added, given LinkArgs.
 */
namespace FControls
{
	public delegate void AddLinkEventHandler(object link, LinkArgs e);
}
