/*
 * Signature for handlers that receive progress as an int percentage.
 */
namespace FControls
{
	public delegate void FUpdateProgress(int ProgressPercent);
}
