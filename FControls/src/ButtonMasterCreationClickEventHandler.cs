/*
 * Signature for handlers of a master creation button click, given OptionArgs.
 */
namespace FControls
{
	public delegate void ButtonMasterCreationClickEventHandler(object sender, OptionArgs o);
}
